/*
 * Turns the server's JSON for custom messages into CustomMessage objects, either one at a time or
 * as a paged list under "custom_messages". Both entry points leave the shared envelope handling to
 * ListMeta and pass ParseCustomMessageDict as the reader for each item. That reader fills only the
 * fields whose keys are present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// A message the app sent on one of its channels: the action it names, its parameters and
    /// subject, and when it was sent.
    /// </summary>
    public class CustomMessage
    {
        public string Id { get; protected set; }
        public string ChannelName { get; protected set; }
        public string Action { get; protected set; }
        public string Parameters { get; protected set; }
        public string Subject { get; protected set; }
        public DateTime CreatedAt { get; protected set; }

        public static CustomMessage ParseJson(string json, out Error error)
        {
            return ListMeta.ParseJsonItem<CustomMessage>(json, ParseCustomMessageDict, out error);
        }

        public static bool ParseJsonCustomMessageList(string json, out IList<CustomMessage> messages, out ListMeta meta, out Error error)
        {
            return ListMeta.ParseJsonList<CustomMessage>(json, "custom_messages", ParseCustomMessageDict, out messages, out meta, out error);
        }

        /// <summary>
        /// Keys are tested with Contains, so a missing key leaves its property at its default: null
        /// for the strings and DateTime.MinValue for CreatedAt. A value of the wrong JSON type
        /// fails its cast and is caught. The method then returns null with an InvalidJson error,
        /// and the partly filled object is dropped.
        /// </summary>
        public static CustomMessage ParseCustomMessageDict(IDictionary dict, out Error error)
        {
            CustomMessage message = new CustomMessage();
            try
            {
                if (dict.Contains("id"))
                {
                    message.Id = (string)dict["id"];
                }
                if (dict.Contains("channel_name"))
                {
                    message.ChannelName = (string)dict["channel_name"];
                }
                if (dict.Contains("action"))
                {
                    message.Action = (string)dict["action"];
                }
                if (dict.Contains("parameters"))
                {
                    message.Parameters = (string)dict["parameters"];
                }
                if (dict.Contains("subject"))
                {
                    message.Subject = (string)dict["subject"];
                }
                if (dict.Contains("created_at"))
                {
                    // Parsed with the invariant culture, and RoundtripKind keeps the zone the text
                    // carries: a trailing Z gives a Utc value, and text without a zone gives an
                    // Unspecified one.
                    message.CreatedAt = DateTime.Parse((string)dict["created_at"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return message;
        }
    }
}
