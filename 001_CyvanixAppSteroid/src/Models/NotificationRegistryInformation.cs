/*
 * Reads the server's record of a device registration from one JSON object through
 * ListMeta.ParseJsonItem, with ParseNotificationRegistryInformationDict as the reader.
 */
using System;
using System.Collections;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// The server's record of this device registered for remote notifications.
    /// </summary>
    public class NotificationRegistryInformation
    {
        public string Id { get; protected set; }
        public string DeviceToken { get; protected set; }
        public string Platform { get; protected set; }

        public static NotificationRegistryInformation ParseJson(string json, out Error error)
        {
            return ListMeta.ParseJsonItem<NotificationRegistryInformation>(json, ParseNotificationRegistryInformationDict, out error);
        }

        /// <summary>
        /// Copies id, device_token and platform only when they are present and leaves the others
        /// null. Platform is kept as the raw string the server sent, with no check against known
        /// values. A value that is not a string fails its cast, and the result is null with an
        /// InvalidJson error.
        /// </summary>
        public static NotificationRegistryInformation ParseNotificationRegistryInformationDict(IDictionary dict, out Error error)
        {
            NotificationRegistryInformation information = new NotificationRegistryInformation();
            try
            {
                if (dict.Contains("id"))
                {
                    information.Id = (string)dict["id"];
                }
                if (dict.Contains("device_token"))
                {
                    information.DeviceToken = (string)dict["device_token"];
                }
                if (dict.Contains("platform"))
                {
                    information.Platform = (string)dict["platform"];
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return information;
        }
    }
}
