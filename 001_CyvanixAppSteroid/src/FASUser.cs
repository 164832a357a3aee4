using System;
using Cyvanix.AppSteroid.Models;

namespace Cyvanix.AppSteroid
{
    public class FASUser
    {
        public static bool IsLoggedIn()
        {
            return FAS.Instance.Client.UserServece.IsLoggedIn();
        }

        public static void GetOfficialUser(Action<User, Error> callback)
        {
            FAS.Instance.Client.UserServece.GetOfficialUser(callback);
        }

        public static void LogOut()
        {
            FAS.Instance.Client.UserServece.LogOut();
        }

        /// <summary>
        /// The logged-in user as the server has it; it also becomes FAS.CurrentUser.
        /// </summary>
        public static void GetAccount(Action<User, Error> callback)
        {
            FAS.Instance.Client.UserServece.GetAccount(callback);
        }

        /// <summary>
        /// Sets the server's launch count and play time (seconds) of the logged-in user to these totals.
        /// </summary>
        public static void SendStats(uint launchCount, uint launchTime, Action<User, Error> callback)
        {
            FAS.Instance.Client.UserServece.SendStats(launchCount, launchTime, callback);
        }

        public static void RelogIn(Action<Error> callback)
        {
            FAS.Instance.Client.UserServece.ReLogIn(callback);
        }
    }
}
