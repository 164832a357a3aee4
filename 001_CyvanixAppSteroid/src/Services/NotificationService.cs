/*
 * Both Register overloads send the same POST through ServiceCall.Send, so an invalid session is
 * renewed before the request goes out. The body always carries the locally kept device token, plus
 * the platform's own fields. Unregister addresses the registration by that same token in the
 * DELETE path. The Action<Error> overload of Register drops the returned registry information.
 */
using System;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Util;
using UnityEngine;

namespace Cyvanix.AppSteroid.Services
{
    /// <summary>
    /// Registers this device for remote notifications (APNs on iOS, GCM on Android) and removes it.
    /// The device's push token is made once and kept in PlayerPrefs ("FASDeviceToken").
    /// </summary>
    public class NotificationService
    {
        protected FASClient client;

        public NotificationService(FASClient client)
        {
            this.client = client;
        }

        static string DeviceToken
        {
            get
            {
                // The first read creates the value, a new GUID in "N" form (32 hex digits, no
                // hyphens), and saves it at once so that later Register and Unregister calls send
                // the same token.
                if (!PlayerPrefs.HasKey("FASDeviceToken"))
                {
                    PlayerPrefs.SetString("FASDeviceToken", Guid.NewGuid().ToString("N"));
                    PlayerPrefs.Save();
                }
                return PlayerPrefs.GetString("FASDeviceToken");
            }
        }

        public void Register(Action<Error> callback)
        {
            Register((NotificationRegistryInformation information, Error error) => callback(error));
        }

        public void Register(Action<NotificationRegistryInformation, Error> callback)
        {
            Dictionary<string, object> body = new Dictionary<string, object> { { "device_token", DeviceToken } };
            // Every platform other than the iPhone player is sent as "android", the editor
            // included.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                body["platform"] = "ios";
                body["apns_environment"] = FASConfig.Instance.apnsEnvironment.ToString();
            }
            else
            {
                body["platform"] = "android";
                body["gcm_project_number"] = RemoteNotificationAndroid.ProjectNumber;
            }
            ServiceCall.Send(client, WebClientRunner.Post, "/notifications/registrations", body, (string text) =>
            {
                Error error;
                // A parse failure still reaches the caller, with whatever information ParseJson
                // returned next to the error.
                NotificationRegistryInformation information = NotificationRegistryInformation.ParseJson(text, out error);
                callback(information, error);
            }, (Error error) => callback(null, error));
        }

        public void Unregister(Action<Error> callback)
        {
            // The token is escaped as a single path segment; on success the answer body is ignored
            // and the callback gets a null error.
            ServiceCall.Send(client, WebClientRunner.Delete, "/notifications/registrations/" + ServiceCall.Escape(DeviceToken), null, (string text) => callback(null), callback);
        }
    }
}
