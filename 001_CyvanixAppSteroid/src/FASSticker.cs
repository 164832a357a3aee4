/*
 * Static wrappers around the sticker service on FAS.Instance.Client: a paged list of the user's
 * sticker sets, one set by id, and one sticker by id, each answered through its callback.
 */
using System;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Models;
using DEBUG = UnityEngine.Debug;

namespace Cyvanix.AppSteroid
{
    /// <summary>
    /// ステッカー機能を提供するクラス
    /// </summary>
    public class FASSticker
    {
        #region Properties
        #endregion

        #region Public Method

        /// <summary>
        /// ユーザーが保持している所持ステッカーセットのリストを取得します。
        /// </summary>
        public static void GetStickerSetList(uint page, Action<IList<StickerSet>, ListMeta, Error> callback)
        {
            // The page number is passed through unchanged, and the callback also receives ListMeta
            // for that page.
            FAS.Instance.Client.StickerService.GetStickerSetList(page, callback);
        }

        /// <summary>
        /// ユーザーが所持しているステッカーセットの詳細を取得します。
        /// </summary>
        /// <returns></returns>
        public static void GetStickerSet(string id, Action<StickerSet, Error> callback)
        {
            // Returns nothing itself; the set or an Error arrives through the callback.
            FAS.Instance.Client.StickerService.GetStickerSet(id, callback);
        }

        /// <summary>
        /// ユーザーが所持しているステッカーの詳細を取得します。
        /// </summary>
        /// <returns></returns>
        public static void GetSticker(string id, Action<Sticker, Error> callback)
        {
            FAS.Instance.Client.StickerService.GetSticker(id, callback);
        }
        #endregion

        #region Private Method
        #endregion
    }
}
