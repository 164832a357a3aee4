/*
 * Models an eventboard, which pairs an id with a leaderboard and a game event, and builds it from
 * JSON text. ParseJson and ParseJsonEventboardList deserialize the text and pass each object to
 * ParseEventboardDict, which hands the nested parts to the Leaderboard and GameEvent parsers.
 * Every path reports failure through the Error out parameter with a null or false result, and
 * exceptions are caught and turned into InvalidJson.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Util;
using UnityEngine;

namespace Cyvanix.AppSteroid.Models
{
    public class Eventboard
    {
        /// <summary>
        /// Set only by ParseEventboardDict; the protected setter keeps outside code from changing
        /// it.
        /// </summary>
        public string Id { get; protected set; }
        public Leaderboard Leaderboard;
        public GameEvent Event;

        public Eventboard()
        {

        }

        /// <summary>
        /// Returns null with an error for a server error body, a failed nested parse or malformed
        /// text.
        /// </summary>
        public static Eventboard ParseJson(string json, out Error error)
        {
            Eventboard eventboard = null;

            try
            {
                // The non-generic IDictionary indexer returns null for a missing key, so a body
                // without "error" goes on; a body that is not a JSON object fails the cast and
                // becomes InvalidJson.
                IDictionary dict = (IDictionary)Json.Deserialize(json);

                if (dict["error"] != null)
                {
                    eventboard = null;
                    // The error is parsed from the whole text.
                    error = Error.ParseJson(json);
                    return null;
                }

                eventboard = ParseEventboardDict(dict, out error);

                if (error != null)
                {
                    // Logs the raw text at every log level except None.
                    if (FASConfig.Instance.logLevel <= FAS.LogLevels.Error)
                    {
                        Debug.LogError(json);
                    }
                    return null;
                }
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }

            return eventboard;
        }

        /// <summary>
        /// Every key is optional, so an empty dictionary gives an Eventboard with null Id,
        /// Leaderboard and Event. A value of the wrong type throws and comes back as InvalidJson,
        /// and a leaderboard or event that fails to parse fails the eventboard with its error.
        /// </summary>
        public static Eventboard ParseEventboardDict(IDictionary dict, out Error error)
        {
            Eventboard eventboard = new Eventboard();

            try
            {
                if (dict.Contains("id"))
                {
                    eventboard.Id = (string)dict["id"];
                }

                if (dict.Contains("leaderboard"))
                {
                    IDictionary leaderboardDict = (IDictionary)dict["leaderboard"];
                    eventboard.Leaderboard = Leaderboard.ParseLeaderboardDictionary(leaderboardDict, out error);
                    if (error != null)
                    {
                        return null;
                    }
                }

                if (dict.Contains("event"))
                {
                    IDictionary eventDict = (IDictionary)dict["event"];
                    eventboard.Event = GameEvent.ParseEventDict(eventDict, out error);
                    if (error != null)
                    {
                        return null;
                    }
                }

                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }

            return eventboard;
        }

        public static bool ParseJsonEventboardList(string json, out IList<Eventboard> eventboards, out ListMeta meta, out Error error)
        {
            // Assigned first so the out list is never null, even on failure.
            eventboards = new List<Eventboard>();

            try
            {
                object body = Json.Deserialize(json);
                IDictionary dict = null;
                IList eventboardList = null;
                meta = null;

                // GetGenericTypeDefinition throws for a non-generic body such as a string or
                // number, which ends in the catch as InvalidJson.
                Type t = body.GetType().GetGenericTypeDefinition();

                // An object body may carry "meta" and "eventboards"; an array body is the list
                // itself, with meta left null.
                if (t == typeof(Dictionary<,>))
                {
                    dict = (IDictionary)body;

                    if (dict.Contains("meta"))
                    {
                        meta = ListMeta.ParseMetaDictionary((IDictionary)dict["meta"], out error);
                        if (error != null)
                        {
                            return false;
                        }
                    }

                    if (dict.Contains("eventboards"))
                    {
                        eventboardList = (IList)dict["eventboards"];
                    }
                }
                else if (t == typeof(List<>))
                {
                    eventboardList = (IList)body;
                }

                // When no list was found, eventboardList is null and the foreach throws, so the
                // call returns false with InvalidJson.
                foreach (IDictionary eventboardDict in eventboardList)
                {
                    // An item that holds "error" fails the whole call: the list is emptied and the
                    // error is parsed from the full text rather than from the item.
                    if (eventboardDict["error"] != null)
                    {
                        eventboards.Clear();
                        error = Error.ParseJson(json);
                        return false;
                    }

                    // The first item that fails to parse empties the list, so a false result from
                    // this loop leaves no eventboards.
                    Eventboard eventboard = ParseEventboardDict(eventboardDict, out error);

                    if (error != null)
                    {
                        eventboards.Clear();
                        return false;
                    }

                    eventboards.Add(eventboard);
                }

                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                // Meta is reset here so a failure returns no metadata.
                meta = null;
                return false;
            }

            return true;
        }
    }
}
