using System;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Models;

/// <summary>
/// FAS direct message.
/// </summary>
namespace Cyvanix.AppSteroid
{
    /// <summary>
    /// FAS direct message.
    /// </summary>
    public class FASDirectMessage
    {
        /// <summary>
        /// Retrieve direct message list of currently logged-in user.
        /// </summary>
        /// <param name="page">Page.</param>
        /// <param name="unread">If set to <c>true</c> unread.</param>
        /// <param name="callback">Callback.</param>
        public static void GetDirectMessageList(uint page, bool unread, Action<IList<DirectMessage>, ListMeta, Error> callback)
        {
            // Depends on FAS.Instance having been created.
            FAS.Instance.Client.DirectMessageService.GetDirectMessageList(page, unread, callback);
        }

        /// <summary>
        /// Gets the direct message.
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="callback">Callback.</param>
        public static void GetDirectMessage(string id, Action<DirectMessage, Error> callback)
        {
            // Depends on FAS.Instance having been created; the message arrives through the
            // callback.
            FAS.Instance.Client.DirectMessageService.GetDirectMessage(id, callback);
        }

        /// <summary>
        /// Check all direct messages of current user as read.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void MarkAsReadAllDirectMessages(Action<Error> callback)
        {
            // Depends on FAS.Instance having been created; the callback receives only an error.
            FAS.Instance.Client.DirectMessageService.MarkAsReadAllDirectMessages(callback);
        }

    }
}
