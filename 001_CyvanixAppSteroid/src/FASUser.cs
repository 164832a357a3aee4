using System;
using Cyvanix.AppSteroid.Models;

namespace Cyvanix.AppSteroid
{
    public class FASUser
    {
        public static bool IsLoggedIn()
        {
            return FAS.Instance.Client.UserService.IsLoggedIn();
        }

        public static void GetOfficialUser(Action<User, Error> callback)
        {
            FAS.Instance.Client.UserService.GetOfficialUser(callback);
        }

        public static void LogOut()
        {
            FAS.Instance.Client.UserService.LogOut();
        }

        /// <summary>
        /// The logged-in user as the server has it; it also becomes FAS.CurrentUser.
        /// </summary>
        public static void GetAccount(Action<User, Error> callback)
        {
            FAS.Instance.Client.UserService.GetAccount(callback);
        }

        /// <summary>
        /// Sets the server's launch count and play time (seconds) of the logged-in user to these totals.
        /// </summary>
        public static void SendStats(uint launchCount, uint launchTime, Action<User, Error> callback)
        {
            FAS.Instance.Client.UserService.SendStats(launchCount, launchTime, callback);
        }

        public static void RelogIn(Action<Error> callback)
        {
            FAS.Instance.Client.UserService.ReLogIn(callback);
        }
    }
}
