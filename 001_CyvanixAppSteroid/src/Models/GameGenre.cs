/*
 * Reads a game genre's id and name from one JSON object the caller has already decoded. Missing
 * keys stay null, and a value that is not a string makes the result null with an InvalidJson
 * error.
 */
using System;
using System.Collections;

namespace Cyvanix.AppSteroid.Models
{
    public class GameGenre
    {
        public string Id { get; protected set; }
        public string Name { get; protected set; }

        public static GameGenre ParseGenreDict(IDictionary dict, out Error error)
        {
            GameGenre gameGenre = new GameGenre();
            try
            {
                if (dict.Contains("id"))
                {
                    gameGenre.Id = (string)dict["id"];
                }
                if (dict.Contains("name"))
                {
                    gameGenre.Name = (string)dict["name"];
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return gameGenre;
        }
    }
}
