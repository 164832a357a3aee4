/*
 * Parses forum threads, each with an id and a title, from a list reply whose items sit under the
 * "threads" key. ParseThreadDict is the parser for each item that is handed to ListMeta.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// A forum thread of an app.
    /// </summary>
    public class Thread
    {
        public string Id { get; protected set; }
        public string Title { get; protected set; }

        public static bool ParseJsonThreadList(string json, out IList<Thread> threads, out ListMeta meta, out Error error)
        {
            return ListMeta.ParseJsonList<Thread>(json, "threads", ParseThreadDict, out threads, out meta, out error);
        }

        public static Thread ParseThreadDict(IDictionary dict, out Error error)
        {
            Thread thread = new Thread();
            try
            {
                // A missing key leaves Id or Title null. A value that is not a string throws and
                // is reported as an InvalidJson error with a null thread.
                if (dict.Contains("id"))
                {
                    thread.Id = (string)dict["id"];
                }
                if (dict.Contains("title"))
                {
                    thread.Title = (string)dict["title"];
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return thread;
        }
    }
}
