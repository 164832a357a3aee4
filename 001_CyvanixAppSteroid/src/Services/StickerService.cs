/*
 * Each call is a GET through ServiceCall.Send, so an invalid session is renewed before the request
 * goes out, and each parses the body into its model. The list call passes an empty list and a null
 * meta on failure, while the single-item calls pass null. Parse errors are handed to the caller
 * together with whatever the parser returned.
 */
using System;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Util;

namespace Cyvanix.AppSteroid.Services
{
    /// <summary>
    /// The sticker sets and stickers the logged-in user owns.
    /// </summary>
    public class StickerService
    {
        protected FASClient client;

        public StickerService(FASClient client)
        {
            this.client = client;
        }

        public void GetStickerSetList(uint page, Action<IList<StickerSet>, ListMeta, Error> callback)
        {
            // The page is a uint, so its decimal form needs no escaping; page 0 is sent as page=0.
            ServiceCall.Send(client, WebClientRunner.Get, "/sticker_sets?page=" + page, null, (string text) =>
            {
                IList<StickerSet> stickerSets;
                ListMeta meta;
                Error error;
                StickerSet.ParseJsonStickerSetList(text, out stickerSets, out meta, out error);
                callback(stickerSets, meta, error);
            }, (Error error) => callback(new List<StickerSet>(), null, error));
        }

        public void GetStickerSet(string id, Action<StickerSet, Error> callback)
        {
            // The id is escaped as one segment, so a "/" in it becomes %2F and stays inside this
            // path; a null id becomes an empty segment.
            ServiceCall.Send(client, WebClientRunner.Get, "/sticker_sets/" + ServiceCall.Escape(id), null, (string text) =>
            {
                Error error;
                StickerSet stickerSet = StickerSet.ParseJson(text, out error);
                callback(stickerSet, error);
            }, (Error error) => callback(null, error));
        }

        public void GetSticker(string id, Action<Sticker, Error> callback)
        {
            // The id is escaped in the same way as in GetStickerSet.
            ServiceCall.Send(client, WebClientRunner.Get, "/stickers/" + ServiceCall.Escape(id), null, (string text) =>
            {
                Error error;
                Sticker sticker = Sticker.ParseJson(text, out error);
                callback(sticker, error);
            }, (Error error) => callback(null, error));
        }
    }
}
