/*
 * Reads leaderboards from JSON, either alone or as a paged list under "leaderboards".
 * ParseLeaderboardDictionary fills the scalar fields, then builds Scores by passing each entry of
 * the "scores" array to Score.ParseScoreDict. One call therefore returns a leaderboard together
 * with its ranked scores.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// A leaderboard of the app; ScoreType says which of a user's scores ranks (the best or the
    /// latest), and Scores holds the asked page of its whole ranking when the server sends it.
    /// </summary>
    public class Leaderboard
    {
        /// <summary>
        /// BestScore is the default value, so a leaderboard whose JSON has no "score_type" key
        /// reads as BestScore.
        /// </summary>
        public enum UsedScoreTypes
        {
            BestScore,
            LatestScore
        }

        public string Id { get; protected set; }
        public string Name { get; protected set; }
        public UsedScoreTypes ScoreType { get; protected set; }
        public IList<Score> Scores { get; protected set; }

        public static Leaderboard ParseJson(string json, out Error error)
        {
            return ListMeta.ParseJsonItem<Leaderboard>(json, ParseLeaderboardDictionary, out error);
        }

        public static bool ParseJsonLeaderboardList(string json, out IList<Leaderboard> leaderboards, out ListMeta meta, out Error error)
        {
            return ListMeta.ParseJsonList<Leaderboard>(json, "leaderboards", ParseLeaderboardDictionary, out leaderboards, out meta, out error);
        }

        public static Leaderboard ParseLeaderboardDictionary(IDictionary dict, out Error error)
        {
            Leaderboard leaderboard = new Leaderboard();
            try
            {
                if (dict.Contains("id"))
                {
                    leaderboard.Id = (string)dict["id"];
                }
                if (dict.Contains("name"))
                {
                    leaderboard.Name = (string)dict["name"];
                }
                if (dict.Contains("score_type"))
                {
                    // Underscores are removed and case is ignored, so "latest_score" becomes
                    // "latestscore", which matches LatestScore. An unknown name throws and ends as
                    // InvalidJson.
                    leaderboard.ScoreType = (UsedScoreTypes)Enum.Parse(typeof(UsedScoreTypes), ((string)dict["score_type"]).Replace("_", string.Empty), true);
                }
                // Scores is always a list, and stays empty when the key is missing, so callers can
                // loop over it without checking for null.
                leaderboard.Scores = new List<Score>();
                if (dict.Contains("scores"))
                {
                    // If "scores" is not an array, or one of its entries is not an object, the
                    // cast fails and the result is reported as InvalidJson.
                    foreach (IDictionary scoreDict in (IList)dict["scores"])
                    {
                        // The first score that fails stops the whole parse: the leaderboard is
                        // dropped and that score's error goes out through the same out parameter.
                        Score score = Score.ParseScoreDict(scoreDict, out error);
                        if (error != null)
                        {
                            return null;
                        }
                        leaderboard.Scores.Add(score);
                    }
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return leaderboard;
        }
    }
}
