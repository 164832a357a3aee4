using System;
using Cyvanix.AppSteroid.Models;

namespace Cyvanix.AppSteroid
{
    /// <summary>
    /// Events the native push glue raises.
    /// </summary>
    public class FASEvent
    {
        public static event Action<DirectMessage> OnTapDirectMessageCreated;

        /// <summary>
        /// Called by the push glue with the JSON of the direct message whose notification was tapped.
        /// </summary>
        public static void TapDirectMessageCreated(string json)
        {
            Error error;
            DirectMessage directMessage = DirectMessage.ParseJson(json, out error);
            if (error == null && OnTapDirectMessageCreated != null)
            {
                OnTapDirectMessageCreated(directMessage);
            }
        }
    }
}
