using System;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Models;

/// <summary>
/// FAS advertisement.
/// </summary>
namespace Cyvanix.AppSteroid
{
    /// <summary>
    /// FAS advertisement.
    /// </summary>
    public class FASAdvertisement
    {
        /// <summary>
        /// Gets the app list.
        /// </summary>
        /// <param name="count">Count.</param>
        /// <param name="callback">Callback.</param>
        public static void GetAppList(uint count, Action<IList<App>, ListMeta, Error> callback)
        {
            // Needs Init to have created FAS.Instance first; before that, Instance is null and
            // this throws.
            FAS.Instance.Client.AdvertisementService.GetAppList(count, callback);
        }

        /// <summary>
        /// Gets the thread list.
        /// </summary>
        /// <param name="count">Count.</param>
        /// <param name="callback">Callback.</param>
        public static void GetThreadList(uint count, Action<IList<Thread>, ListMeta, Error> callback)
        {
            // Needs FAS.Instance like every wrapper in this class. count is handed on as given.
            FAS.Instance.Client.AdvertisementService.GetThreadList(count, callback);
        }

        /// <summary>
        /// Gets the video list.
        /// </summary>
        /// <param name="count">Count.</param>
        /// <param name="callback">Callback.</param>
        public static void GetVideoList(uint count, Action<IList<Video>, ListMeta, Error> callback)
        {
            // Depends on FAS.Instance having been created.
            FAS.Instance.Client.AdvertisementService.GetVideoList(count, callback);
        }

        /// <summary>
        /// Gets the event list.
        /// </summary>
        /// <param name="count">Count.</param>
        /// <param name="callback">Callback.</param>
        public static void GetEventList(uint count, Action<IList<GameEvent>, ListMeta, Error> callback)
        {
            // Depends on FAS.Instance having been created.
            FAS.Instance.Client.AdvertisementService.GetEventList(count, callback);
        }

    }
}
