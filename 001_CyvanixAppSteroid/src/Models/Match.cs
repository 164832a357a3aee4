/*
 * Reads matches from JSON, either singly or as a paged list under "matches". ParseMatchDict is the
 * reader for each item inside ListMeta's shared handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// A match formed by match-making: its players' user ids, in turn order, and its status.
    /// </summary>
    public class Match
    {
        /// <summary>
        /// Playing is the default value, so a match whose JSON has no "status" key reads as
        /// Playing.
        /// </summary>
        public enum MatchStatus
        {
            Playing,
            Completed,
            Disposed
        }

        public string Id { get; protected set; }
        public MatchStatus Status { get; protected set; }
        public IList<string> PlayerIds { get; protected set; }

        public static Match ParseJson(string json, out Error error)
        {
            return ListMeta.ParseJsonItem<Match>(json, ParseMatchDict, out error);
        }

        public static bool ParseJsonMatchList(string json, out IList<Match> matches, out ListMeta meta, out Error error)
        {
            return ListMeta.ParseJsonList<Match>(json, "matches", ParseMatchDict, out matches, out meta, out error);
        }

        public static Match ParseMatchDict(IDictionary dict, out Error error)
        {
            Match match = new Match();
            try
            {
                if (dict.Contains("id"))
                {
                    match.Id = (string)dict["id"];
                }
                if (dict.Contains("status"))
                {
                    // Case is ignored, so "completed" gives Completed. An unknown name throws and
                    // ends as InvalidJson.
                    match.Status = (MatchStatus)Enum.Parse(typeof(MatchStatus), (string)dict["status"], true);
                }
                // PlayerIds is always a list, left empty when there is no "player_ids" key, and it
                // keeps the order of the JSON array.
                match.PlayerIds = new List<string>();
                if (dict.Contains("player_ids"))
                {
                    foreach (object playerId in (IList)dict["player_ids"])
                    {
                        // An id that is not a string fails the cast and drops the whole match with
                        // InvalidJson. A JSON null is added as a null entry.
                        match.PlayerIds.Add((string)playerId);
                    }
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return match;
        }
    }
}
