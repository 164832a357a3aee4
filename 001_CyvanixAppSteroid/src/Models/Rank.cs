/*
 * Reads a user's rank from one JSON object through ListMeta.ParseJsonItem. The nested "score"
 * object is read by Score.ParseScoreDict.
 */
using System;
using System.Collections;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// A user's place in a ranking: Position counts from 1, out of TotalCount ranked users, and
    /// Score is the score that ranks.
    /// </summary>
    public class Rank
    {
        public uint Position { get; protected set; }
        public uint TotalCount { get; protected set; }
        public Score Score { get; protected set; }

        public static Rank ParseJson(string json, out Error error)
        {
            return ListMeta.ParseJsonItem<Rank>(json, ParseRankDict, out error);
        }

        public static Rank ParseRankDict(IDictionary dict, out Error error)
        {
            Rank rank = new Rank();
            try
            {
                if (dict.Contains("rank"))
                {
                    // Read from the "rank" key. A missing key leaves 0, and a negative number
                    // throws and ends as InvalidJson.
                    rank.Position = Convert.ToUInt32(dict["rank"]);
                }
                if (dict.Contains("total_count"))
                {
                    rank.TotalCount = Convert.ToUInt32(dict["total_count"]);
                }
                // error is cleared before the score is read, so that when "score" is absent the
                // method still ends with a null error and returns the rank.
                error = null;
                if (dict.Contains("score"))
                {
                    rank.Score = Score.ParseScoreDict((IDictionary)dict["score"], out error);
                }
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            // When the nested score fails, the method returns null and passes Score's error out,
            // so a Rank is never returned with a broken Score.
            return error == null ? rank : null;
        }
    }
}
