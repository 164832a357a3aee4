/*
 * Lists, fetches and marks as read the direct messages of the logged-in user. Each method is one
 * ServiceCall.Send call whose reply text is parsed into DirectMessage models before the caller's
 * callback runs.
 */
using System;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Util;

namespace Cyvanix.AppSteroid.Services
{
    /// <summary>
    /// The direct messages sent to the logged-in user.
    /// </summary>
    public class DirectMessageService
    {
        protected FASClient client;

        public DirectMessageService(FASClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// With unread set, only the messages not read yet.
        /// </summary>
        public void GetDirectMessageList(uint page, bool unread, Action<IList<DirectMessage>, ListMeta, Error> callback)
        {
            // The page is always in the query, and unread adds &unread=true only when it is set,
            // so page 3 with unread gives /direct_messages?page=3&unread=true. On failure the
            // callback gets an empty list and null meta rather than a null list.
            ServiceCall.Send(client, WebClientRunner.Get, "/direct_messages?page=" + page + (unread ? "&unread=true" : string.Empty), null, (string text) =>
            {
                IList<DirectMessage> messages;
                ListMeta meta;
                Error error;
                DirectMessage.ParseJsonDirectMessageList(text, out messages, out meta, out error);
                callback(messages, meta, error);
            }, (Error error) => callback(new List<DirectMessage>(), null, error));
        }

        /// <summary>
        /// Reading a message marks it read.
        /// </summary>
        public void GetDirectMessage(string id, Action<DirectMessage, Error> callback)
        {
            // The id goes through ServiceCall.Escape before it is added to the path.
            ServiceCall.Send(client, WebClientRunner.Get, "/direct_messages/" + ServiceCall.Escape(id), null, (string text) =>
            {
                Error error;
                DirectMessage message = DirectMessage.ParseJson(text, out error);
                callback(message, error);
            }, (Error error) => callback(null, error));
        }

        public void MarkAsReadAllDirectMessages(Action<Error> callback)
        {
            // The reply body is ignored, so success reports a null error. The failure handler is
            // callback itself, so it receives the Error directly.
            ServiceCall.Send(client, WebClientRunner.Post, "/direct_messages/mark_as_read_all", null, (string text) => callback(null), callback);
        }
    }
}
