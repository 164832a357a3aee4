/*
 * Reads a game developer's id and name from one JSON object the caller has already decoded; it has
 * no entry point for JSON text or lists. Missing keys leave null fields, and a value that is not a
 * string gives null with an InvalidJson error.
 */
using System;
using System.Collections;

namespace Cyvanix.AppSteroid.Models
{
    public class GameDeveloper
    {
        public string Id { get; protected set; }
        public string Name { get; protected set; }

        public static GameDeveloper ParseGameDeveloperDict(IDictionary dict, out Error error)
        {
            GameDeveloper gameDeveloper = new GameDeveloper();
            try
            {
                if (dict.Contains("id"))
                {
                    gameDeveloper.Id = (string)dict["id"];
                }
                if (dict.Contains("name"))
                {
                    gameDeveloper.Name = (string)dict["name"];
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return gameDeveloper;
        }
    }
}
