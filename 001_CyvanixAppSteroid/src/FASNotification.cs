/*
 * Static pass-throughs to the notification service on FAS.Instance.Client for registering and
 * unregistering remote notifications; outcomes arrive only through the callbacks.
 */
using System;
using Cyvanix.AppSteroid.Models;
using DEBUG = UnityEngine.Debug;

namespace Cyvanix.AppSteroid
{
    /// <summary>
    /// リモート・ローカル両Notification操作を提供するクラス
    /// </summary>
    public class FASNotification
    {
        #region Properties
        #endregion

        #region Public Method
        /// <summary>
        /// Notification登録を実施する
        /// </summary>
        /// <param name="callback"></param>
        public static void RegisterRemoteNotification(Action<Error> callback)
        {
            FAS.Instance.Client.NotificationService.Register(callback);
        }

        /// <summary>
        /// Same registration as above, but the callback also receives a
        /// NotificationRegistryInformation alongside the Error.
        /// </summary>
        public static void RegisterRemoteNotification(Action<NotificationRegistryInformation, Error> callback)
        {
            FAS.Instance.Client.NotificationService.Register(callback);
        }


        /// <summary>
        /// Notification登録解除を実施する
        /// </summary>
        /// <param name="callback"></param>
        public static void UnregisterRemoteNotification(Action<Error> callback)
        {
            // Unregistering reports only an Error.
            FAS.Instance.Client.NotificationService.Unregister(callback);
        }
        #endregion

        #region Private Method
        #endregion
    }
}
