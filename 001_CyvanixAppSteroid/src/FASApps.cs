using System;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Util;
using UnityEngine;

/// <summary>
/// FAS apps.
/// </summary>
namespace Cyvanix.AppSteroid
{
    /// <summary>
    /// FAS apps.
    /// </summary>
    public class FASApps
    {

        /// <summary>
        /// Gets the app.
        /// </summary>
        /// <param name="appId">App identifier.</param>
        /// <param name="callback">Callback.</param>
        public static void GetApp(string appId, Action<App, Error> callback)
        {
            // Depends on FAS.Instance having been created; the results arrive through the
            // callback.
            FAS.Instance.Client.AppsService.GetApp(appId, callback);
        }

        /// <summary>
        /// Gets the thread list.
        /// </summary>
        /// <param name="page">The page number.</param>
        /// <param name="perPage">The count of results.</param>
        /// <param name="appId">App identifier.</param>
        /// <param name="callback">Callback.</param>
        public static void GetThreadList(uint page, uint? perPage, string appId, Action<IList<Thread>, ListMeta, Error> callback)
        {
            // A null perPage is handed on unchanged, and the service decides the page size.
            FAS.Instance.Client.AppsService.GetThreadList(page, perPage, appId, callback);
        }

        /// <summary>
        /// Gets the video list.
        /// </summary>
        /// <param name="appId">App identifier.</param>
        /// <param name="page">The page number.</param>
        /// <param name="perPage">The count of results.</param>
        /// <param name="query">The query.</param>
        /// <param name="callback">Callback.</param>
        public static void GetVideoList(string appId, uint page, uint? perPage, string query, Action<IList<Video>, ListMeta, Error> callback)
        {
            // Argument order differs from the other list calls here: appId comes first.
            FAS.Instance.Client.AppsService.GetVideoList(appId, page, perPage, query, callback);
        }

        /// <summary>
        /// Gets the event list.
        /// </summary>
        /// <param name="page">The page number.</param>
        /// <param name="perPage">The count of results.</param>
        /// <param name="appId">App identifier.</param>
        /// <param name="callback">Callback.</param>
        public static void GetEventList(uint page, uint? perPage, string appId, Action<IList<GameEvent>, ListMeta, Error> callback)
        {
            // Depends on FAS.Instance; page and perPage are handed on unchanged.
            FAS.Instance.Client.AppsService.GetEventList(page, perPage, appId, callback);
        }
    }
}
