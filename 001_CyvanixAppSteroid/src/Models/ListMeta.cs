/*
 * Holds the paging data of list answers and the two generic routines that every model's ParseJson
 * and list parser go through. Each model supplies a ParseDict reader for one decoded object.
 * ParseJsonItem and ParseJsonList decode the text, look for a server error, run the reader once or
 * once per item, and turn any exception into an InvalidJson Error. A reader must return the item
 * with a null error, or null with the error set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Util;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// The paging of a list answer: the page given and the count over all pages.
    /// </summary>
    public class ListMeta
    {
        public delegate T ParseDict<T>(IDictionary dict, out Error error);

        public uint CurrentPage { get; protected set; }
        public uint TotalCount { get; protected set; }

        /// <summary>
        /// A missing key leaves 0. A negative or too large number throws OverflowException, and the
        /// method returns null with an InvalidJson error.
        /// </summary>
        public static ListMeta ParseMetaDictionary(IDictionary dict, out Error error)
        {
            ListMeta meta = new ListMeta();
            try
            {
                if (dict.Contains("current_page"))
                {
                    meta.CurrentPage = Convert.ToUInt32(dict["current_page"]);
                }
                if (dict.Contains("total_count"))
                {
                    meta.TotalCount = Convert.ToUInt32(dict["total_count"]);
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return meta;
        }

        /// <summary>
        /// The list parsers' common part, as App.ParseJsonAddAppList reads a list: an object holding
        /// "meta" and the list under listKey, or a bare array. Any item holding "error", or failing
        /// to parse, empties the list and returns false.
        /// </summary>
        public static bool ParseJsonList<T>(string json, string listKey, ParseDict<T> parseDict, out IList<T> items, out ListMeta meta, out Error error)
        {
            items = new List<T>();
            try
            {
                object body = Json.Deserialize(json);
                IList list = null;
                meta = null;

                // GetGenericTypeDefinition throws when the body is not of a generic type, for
                // example a string or a number, and the catch reports that as InvalidJson.
                Type t = body.GetType().GetGenericTypeDefinition();
                if (t == typeof(Dictionary<,>))
                {
                    IDictionary dict = (IDictionary)body;
                    if (dict.Contains("meta"))
                    {
                        meta = ParseMetaDictionary((IDictionary)dict["meta"], out error);
                        if (error != null)
                        {
                            return false;
                        }
                    }
                    if (dict.Contains(listKey))
                    {
                        list = (IList)dict[listKey];
                    }
                }
                else if (t == typeof(List<>))
                {
                    list = (IList)body;
                }

                // If the object had no listKey, or the body was neither a dictionary nor a list,
                // list is still null here. The loop then throws, so the answer ends as InvalidJson
                // with meta reset to null.
                foreach (IDictionary itemDict in list)
                {
                    // The test is for a non-null value under "error". When one is found, the Error
                    // is built from the whole response text, not from this item alone.
                    if (itemDict["error"] != null)
                    {
                        items.Clear();
                        error = Error.ParseJson(json);
                        return false;
                    }
                    T item = parseDict(itemDict, out error);
                    // On any failure the items read so far are cleared, so callers never see a
                    // partial list. Meta keeps whatever was read before the failure.
                    if (error != null)
                    {
                        items.Clear();
                        return false;
                    }
                    items.Add(item);
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                meta = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The single-item parsers' common part, as Eventboard.ParseJson reads one: a top-level
        /// "error" is the server's error, anything else is the item.
        /// </summary>
        public static T ParseJsonItem<T>(string json, ParseDict<T> parseDict, out Error error) where T : class
        {
            try
            {
                IDictionary dict = (IDictionary)Json.Deserialize(json);
                // The error check comes first, so an error answer never reaches the reader, even
                // if it also carries item fields.
                if (dict["error"] != null)
                {
                    error = Error.ParseJson(json);
                    return null;
                }
                T item = parseDict(dict, out error);
                if (error != null)
                {
                    // Only errors from the reader are logged here, and only when FASConfig's
                    // logLevel is at or below FAS.LogLevels.Error. Server errors and decoding
                    // failures return without a log.
                    if (FASConfig.Instance.logLevel <= FAS.LogLevels.Error)
                    {
                        UnityEngine.Debug.LogError(json);
                    }
                    return null;
                }
                return item;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
        }
    }
}
