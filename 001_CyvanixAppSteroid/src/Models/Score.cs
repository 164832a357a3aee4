/*
 * Reads scores from JSON, either singly or as a paged list under "scores". ParseScoreDict is also
 * the reader that Leaderboard and Rank use for their nested scores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// A score a user reported to a leaderboard; Rank is its place in the ranking it was listed in
    /// (0 outside a ranking).
    /// </summary>
    public class Score
    {
        public string Id { get; protected set; }
        public string LeaderboardId { get; protected set; }
        public string UserId { get; protected set; }
        public int Value { get; protected set; }
        public uint Rank { get; protected set; }
        public DateTime CreatedAt { get; protected set; }

        public static Score ParseJson(string json, out Error error)
        {
            return ListMeta.ParseJsonItem<Score>(json, ParseScoreDict, out error);
        }

        public static bool ParseJsonScoreList(string json, out IList<Score> scores, out ListMeta meta, out Error error)
        {
            return ListMeta.ParseJsonList<Score>(json, "scores", ParseScoreDict, out scores, out meta, out error);
        }

        /// <summary>
        /// Only the keys that are present are copied. Without their keys, Rank stays 0 and
        /// CreatedAt stays DateTime.MinValue.
        /// </summary>
        public static Score ParseScoreDict(IDictionary dict, out Error error)
        {
            Score score = new Score();
            try
            {
                if (dict.Contains("id"))
                {
                    score.Id = (string)dict["id"];
                }
                if (dict.Contains("leaderboard_id"))
                {
                    score.LeaderboardId = (string)dict["leaderboard_id"];
                }
                if (dict.Contains("user_id"))
                {
                    score.UserId = (string)dict["user_id"];
                }
                if (dict.Contains("value"))
                {
                    // Value is signed, so negative scores are kept. A number beyond the int range
                    // throws OverflowException and is caught as InvalidJson. Convert rounds a
                    // fractional number to the nearest integer, with ties going to the even one,
                    // so 2.5 becomes 2.
                    score.Value = Convert.ToInt32(dict["value"]);
                }
                if (dict.Contains("rank"))
                {
                    // Unlike Value, this field is unsigned, so a negative rank throws and ends as
                    // InvalidJson.
                    score.Rank = Convert.ToUInt32(dict["rank"]);
                }
                if (dict.Contains("created_at"))
                {
                    // RoundtripKind keeps the zone given in the text: a trailing Z gives a Utc
                    // value, and no zone gives an Unspecified one.
                    score.CreatedAt = DateTime.Parse((string)dict["created_at"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return score;
        }
    }
}
