/*
 * Reads direct messages from the server's JSON, either alone or as a paged list under
 * "direct_messages". It relies on ListMeta's shared envelope handling, with ParseDirectMessageDict
 * as the reader for each item.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyvanix.AppSteroid.Models
{
    public class DirectMessage
    {
        public string Id { get; protected set; }
        public string Subject { get; protected set; }
        public string Text { get; protected set; }

        public static DirectMessage ParseJson(string json, out Error error)
        {
            return ListMeta.ParseJsonItem<DirectMessage>(json, ParseDirectMessageDict, out error);
        }

        public static bool ParseJsonDirectMessageList(string json, out IList<DirectMessage> directMessages, out ListMeta meta, out Error error)
        {
            return ListMeta.ParseJsonList<DirectMessage>(json, "direct_messages", ParseDirectMessageDict, out directMessages, out meta, out error);
        }

        /// <summary>
        /// Fills only the fields whose keys appear and leaves the rest null. A value that is not a
        /// string fails its cast and turns the whole result into null with an InvalidJson error, so
        /// callers check error rather than which fields are set.
        /// </summary>
        public static DirectMessage ParseDirectMessageDict(IDictionary dict, out Error error)
        {
            DirectMessage directMessage = new DirectMessage();
            try
            {
                if (dict.Contains("id"))
                {
                    directMessage.Id = (string)dict["id"];
                }
                if (dict.Contains("subject"))
                {
                    directMessage.Subject = (string)dict["subject"];
                }
                if (dict.Contains("text"))
                {
                    directMessage.Text = (string)dict["text"];
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return directMessage;
        }
    }
}
