/*
 * Builds Sticker records from a server reply. It reads JSON text through ListMeta.ParseJsonItem or
 * an already decoded dictionary, and StickerSet uses the dictionary form for each sticker in a
 * set.
 */
using System;
using System.Collections;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// One sticker of a sticker set, with the address of its image.
    /// </summary>
    public class Sticker
    {
        public string Id { get; protected set; }
        public string StickerSetId { get; protected set; }
        public string Name { get; protected set; }
        public string ImageUrl { get; protected set; }

        public static Sticker ParseJson(string json, out Error error)
        {
            return ListMeta.ParseJsonItem<Sticker>(json, ParseStickerDict, out error);
        }

        /// <summary>
        /// Every key is optional, and a missing one leaves its property null. A value that is not a
        /// string makes the cast throw, so the caller gets null and an InvalidJson error wrapping
        /// the exception, never a half-filled sticker.
        /// </summary>
        public static Sticker ParseStickerDict(IDictionary dict, out Error error)
        {
            Sticker sticker = new Sticker();
            try
            {
                if (dict.Contains("id"))
                {
                    sticker.Id = (string)dict["id"];
                }
                if (dict.Contains("sticker_set_id"))
                {
                    sticker.StickerSetId = (string)dict["sticker_set_id"];
                }
                if (dict.Contains("name"))
                {
                    sticker.Name = (string)dict["name"];
                }
                if (dict.Contains("image_url"))
                {
                    sticker.ImageUrl = (string)dict["image_url"];
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return sticker;
        }
    }
}
