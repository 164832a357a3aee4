/*
 * Reads leaderboard events from JSON, either singly or as a paged list under "events".
 * ParseEventDict is the reader for each item inside ListMeta's shared handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// A leaderboard event of an app; "status" is the Status name in lower case.
    /// </summary>
    public class GameEvent
    {
        /// <summary>
        /// The order matters: Upcoming is the default value, so an event whose JSON has no "status"
        /// key reads as Upcoming.
        /// </summary>
        public enum Status
        {
            Upcoming,
            Open,
            Closed
        }

        public string Id { get; protected set; }
        public string Title { get; protected set; }
        public Status EventStatus { get; protected set; }

        public static GameEvent ParseJson(string json, out Error error)
        {
            return ListMeta.ParseJsonItem<GameEvent>(json, ParseEventDict, out error);
        }

        public static bool ParseJsonEventList(string json, out IList<GameEvent> events, out ListMeta meta, out Error error)
        {
            return ListMeta.ParseJsonList<GameEvent>(json, "events", ParseEventDict, out events, out meta, out error);
        }

        public static GameEvent ParseEventDict(IDictionary dict, out Error error)
        {
            GameEvent gameEvent = new GameEvent();
            try
            {
                if (dict.Contains("id"))
                {
                    gameEvent.Id = (string)dict["id"];
                }
                if (dict.Contains("title"))
                {
                    gameEvent.Title = (string)dict["title"];
                }
                if (dict.Contains("status"))
                {
                    // Matching ignores case, so "closed" and "CLOSED" both give Closed. A name
                    // outside the enum throws ArgumentException, which is caught and reported as
                    // InvalidJson.
                    gameEvent.EventStatus = (Status)Enum.Parse(typeof(Status), (string)dict["status"], true);
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return gameEvent;
        }
    }
}
