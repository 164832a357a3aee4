/*
 * Static wrappers that forward the sending and listing of custom messages to the client's custom
 * message service, so FAS.Init must have created the SDK object first.
 */
using System;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Models;

/// <summary>
/// FAS custom message.
/// </summary>
namespace Cyvanix.AppSteroid
{
    /// <summary>
    /// FAS custom message.
    /// </summary>
    public class FASCustomMessage
    {
        /// <summary>
        /// Page used by the short list overload.
        /// </summary>
        public static readonly uint DefaultPageNumber = 1;

        /// <summary>
        /// Sends with no channel params, parameters, subject or sound, and with both push flags set
        /// to true.
        /// </summary>
        public static void SendCustomMessage(string channelName, string action, Action<CustomMessage, Error> callback)
        {
            FAS.Instance.Client.CustomMessageService.SendCustomMessage(channelName, action, null, null, null, null, true, true, callback);
        }

        public static void SendCustomMessage(string channelName, string action, string channelParams, string parameters, string subject, string sound, bool apnsEnabled, bool gcmEnabled, Action<CustomMessage, Error> callback)
        {
            FAS.Instance.Client.CustomMessageService.SendCustomMessage(channelName, action, channelParams, parameters, subject, sound, apnsEnabled, gcmEnabled, callback);
        }

        public static void GetCustomMessageList(Action<IList<CustomMessage>, ListMeta, Error> callback)
        {
            // Asks for the first page and uses DateTime.MinValue as the start time.
            FAS.Instance.Client.CustomMessageService.GetCustomMessageList(DefaultPageNumber, DateTime.MinValue, callback);
        }

        public static void GetCustomMessageList(uint? page, DateTime startTime, Action<IList<CustomMessage>, ListMeta, Error> callback)
        {
            FAS.Instance.Client.CustomMessageService.GetCustomMessageList(page, startTime, callback);
        }

    }
}
