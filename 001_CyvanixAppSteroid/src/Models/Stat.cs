/*
 * Turns one decoded JSON object, or a list of them fetched through ListMeta, into Stat records
 * with a user id, a launch count and a launch time in seconds. A bad field makes the parse return
 * an InvalidJson error instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// A user's play statistics: how often the app was launched and for how long (seconds) it was
    /// played.
    /// </summary>
    public class Stat
    {
        public string UserId { get; protected set; }
        public uint LaunchCount { get; protected set; }
        public uint LaunchTime { get; protected set; }

        /// <summary>
        /// Passes the text to ListMeta.ParseJsonList with the key "stats" and ParseStatDict as the
        /// parser for each item. stats, meta and error are whatever that call fills in.
        /// </summary>
        public static bool ParseJsonStatList(string json, out IList<Stat> stats, out ListMeta meta, out Error error)
        {
            return ListMeta.ParseJsonList<Stat>(json, "stats", ParseStatDict, out stats, out meta, out error);
        }

        public static Stat ParseStatDict(IDictionary dict, out Error error)
        {
            Stat stat = new Stat();
            try
            {
                if (dict.Contains("user_id"))
                {
                    stat.UserId = (string)dict["user_id"];
                }
                if (dict.Contains("launch_count"))
                {
                    // Convert.ToUInt32 takes any number or numeric string. A negative or too large
                    // value throws OverflowException, which the catch turns into an InvalidJson
                    // error with a null result.
                    stat.LaunchCount = Convert.ToUInt32(dict["launch_count"]);
                }
                if (dict.Contains("launch_time"))
                {
                    stat.LaunchTime = Convert.ToUInt32(dict["launch_time"]);
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return stat;
        }
    }
}
