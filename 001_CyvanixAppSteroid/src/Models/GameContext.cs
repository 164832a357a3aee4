/*
 * Reads a match's stored game context from a single JSON object through ListMeta.ParseJsonItem;
 * there is no list form.
 */
using System;
using System.Collections;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// The shared state of a match: the JSON text the players store, whose turn is next, and how
    /// many updates it has had.
    /// </summary>
    public class GameContext
    {
        public string Json { get; protected set; }
        public string NextPlayerId { get; protected set; }
        public uint UpdatedCount { get; protected set; }

        public static GameContext ParseJson(string json, out Error error)
        {
            return ListMeta.ParseJsonItem<GameContext>(json, ParseGameContextDict, out error);
        }

        public static GameContext ParseGameContextDict(IDictionary dict, out Error error)
        {
            GameContext context = new GameContext();
            try
            {
                if (dict.Contains("game_context"))
                {
                    // The stored state arrives as a string and is kept as that raw text; nothing
                    // here parses it further.
                    context.Json = (string)dict["game_context"];
                }
                if (dict.Contains("next_player_id"))
                {
                    context.NextPlayerId = (string)dict["next_player_id"];
                }
                if (dict.Contains("updated_count"))
                {
                    // Convert accepts any numeric JSON value. A negative count, or one above
                    // uint.MaxValue, throws OverflowException and ends as InvalidJson. A missing
                    // key leaves 0.
                    context.UpdatedCount = Convert.ToUInt32(dict["updated_count"]);
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return context;
        }
    }
}
