/*
 * Parses a sticker set and its nested stickers, either one set from JSON text or a list of sets
 * under the "sticker_sets" key of a list reply. Both entries hand ParseStickerSetDict to ListMeta
 * as the parser for each object, and it calls Sticker.ParseStickerDict for every nested sticker.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// A set of stickers a user owns.
    /// </summary>
    public class StickerSet
    {
        public string Id { get; protected set; }
        public string Name { get; protected set; }
        public IList<Sticker> Stickers { get; protected set; }

        public static StickerSet ParseJson(string json, out Error error)
        {
            return ListMeta.ParseJsonItem<StickerSet>(json, ParseStickerSetDict, out error);
        }

        public static bool ParseJsonStickerSetList(string json, out IList<StickerSet> stickerSets, out ListMeta meta, out Error error)
        {
            return ListMeta.ParseJsonList<StickerSet>(json, "sticker_sets", ParseStickerSetDict, out stickerSets, out meta, out error);
        }

        public static StickerSet ParseStickerSetDict(IDictionary dict, out Error error)
        {
            StickerSet stickerSet = new StickerSet();
            try
            {
                if (dict.Contains("id"))
                {
                    stickerSet.Id = (string)dict["id"];
                }
                if (dict.Contains("name"))
                {
                    stickerSet.Name = (string)dict["name"];
                }
                // Stickers is created before the key check, so a set without a "stickers" key
                // still has an empty, non-null list.
                stickerSet.Stickers = new List<Sticker>();
                if (dict.Contains("stickers"))
                {
                    // A "stickers" value that is null or not a list, or an element that is not a
                    // dictionary, throws here and reaches the catch below as InvalidJson.
                    foreach (IDictionary stickerDict in (IList)dict["stickers"])
                    {
                        Sticker sticker = Sticker.ParseStickerDict(stickerDict, out error);
                        // One bad sticker fails the whole set. error already holds that sticker's
                        // own error, and the stickers parsed so far are dropped.
                        if (error != null)
                        {
                            return null;
                        }
                        stickerSet.Stickers.Add(sticker);
                    }
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return stickerSet;
        }
    }
}
