/*
 * Reads a user record, made of an id, a launch count and a play time, from JSON text through
 * ListMeta.ParseJsonItem or from a decoded dictionary. Bad values become an InvalidJson error
 * rather than an exception.
 */
using System;
using System.Collections;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// A user of the server, with the launch count and play time (seconds) it has been told.
    /// </summary>
    public class User
    {
        public string Id { get; protected set; }
        public uint LaunchCount { get; protected set; }
        public uint LaunchTime { get; protected set; }

        public static User ParseJson(string json, out Error error)
        {
            return ListMeta.ParseJsonItem<User>(json, ParseUserDict, out error);
        }

        public static User ParseUserDict(IDictionary dict, out Error error)
        {
            User user = new User();
            try
            {
                if (dict.Contains("id"))
                {
                    user.Id = (string)dict["id"];
                }
                if (dict.Contains("launch_count"))
                {
                    // A missing count or time stays 0. Convert.ToUInt32 rounds a fractional number
                    // to the nearest integer with ties to even, so 2.5 gives 2, and a negative
                    // value overflows into the catch below.
                    user.LaunchCount = Convert.ToUInt32(dict["launch_count"]);
                }
                if (dict.Contains("launch_time"))
                {
                    user.LaunchTime = Convert.ToUInt32(dict["launch_time"]);
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return user;
        }
    }
}
