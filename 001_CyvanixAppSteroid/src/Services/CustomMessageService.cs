/*
 * Sends a custom message on a named channel and pages through the messages already sent. Each
 * method builds a JSON body or a query string and passes it to ServiceCall.Send with a success
 * handler and a failure handler, using the client given at construction. The success handler
 * parses the reply text into CustomMessage models. Both handlers end in the caller's callback, so
 * parse errors and transport errors reach the caller the same way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Util;

namespace Cyvanix.AppSteroid.Services
{
    /// <summary>
    /// Custom messages the app sends on its channels, and the list of those sent.
    /// </summary>
    public class CustomMessageService
    {
        protected FASClient client;

        public CustomMessageService(FASClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// A null channelParams, parameters, subject or sound is left out of the message.
        /// </summary>
        public void SendCustomMessage(string channelName, string action, string channelParams, string parameters, string subject, string sound, bool apnsEnabled, bool gcmEnabled, Action<CustomMessage, Error> callback)
        {
            // The four required fields are always sent. apnsEnabled and gcmEnabled are sent as
            // booleans whether they are true or false.
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                { "channel_name", channelName },
                { "action", action },
                { "apns_enabled", apnsEnabled },
                { "gcm_enabled", gcmEnabled }
            };
            if (channelParams != null)
            {
                body["channel_params"] = channelParams;
            }
            if (parameters != null)
            {
                body["parameters"] = parameters;
            }
            if (subject != null)
            {
                body["subject"] = subject;
            }
            if (sound != null)
            {
                body["sound"] = sound;
            }
            ServiceCall.Send(client, WebClientRunner.Post, "/custom_messages", body, (string text) =>
            {
                Error error;
                CustomMessage message = CustomMessage.ParseJson(text, out error);
                // If parsing fails, message is null and error is set, the same shape the failure
                // handler below gives for a transport error.
                callback(message, error);
            }, (Error error) => callback(null, error));
        }

        /// <summary>
        /// A null page leaves the page to the server; DateTime.MinValue lists from the first message.
        /// </summary>
        public void GetCustomMessageList(uint? page, DateTime startTime, Action<IList<CustomMessage>, ListMeta, Error> callback)
        {
            List<string> query = new List<string>();
            if (page.HasValue)
            {
                query.Add("page=" + page.Value);
            }
            // DateTime.MinValue means no start time. Any other value is converted to UTC, written
            // in the round-trip "o" form yyyy-MM-ddTHH:mm:ss.fffffffZ, and escaped.
            // ToUniversalTime treats a value of Unspecified kind as local time.
            if (startTime != DateTime.MinValue)
            {
                query.Add("start_time=" + ServiceCall.Escape(startTime.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)));
            }
            // Only the parts present are joined. Page 2 alone gives /custom_messages?page=2, and
            // with no page and no start time the path is just /custom_messages.
            ServiceCall.Send(client, WebClientRunner.Get, "/custom_messages" + (query.Count == 0 ? string.Empty : "?" + string.Join("&", query)), null, (string text) =>
            {
                IList<CustomMessage> messages;
                ListMeta meta;
                Error error;
                CustomMessage.ParseJsonCustomMessageList(text, out messages, out meta, out error);
                callback(messages, meta, error);
            }, (Error error) => callback(new List<CustomMessage>(), null, error));
        }
    }
}
