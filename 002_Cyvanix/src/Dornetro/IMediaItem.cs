/*
 * Describes a media entry that is either a folder, whose children come from GetItems, or an item
 * with duration, text fields, clip and thumbnail. It also reports the IMediaPlayer for it and what
 * it allows. Slow results come back through IMediaAwaiter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    public interface IMediaItem
    {
        bool IsFolder { get; }

        IMediaAwaiter<IEnumerable<IMediaItem>> GetItems();

        float Duration { get; }

        String Title { get; }

        String Artist { get; }

        String Description { get; }

        string Uri { get; }

        string MoviePageUri { get; }

        object Clip { get; }

        IMediaAwaiter<Sprite> GetThumbnail();

        IMediaPlayer Player { get; }

        String PlayerName { get; }

        Boolean CanPlayDirect { get; }

        Boolean CanAddToFavorite { get; }

        Boolean CanRemoveFromFavorite { get; }

        /// <summary>
        /// This is the only settable member; every other property is read-only.
        /// </summary>
        DanceSetting CurrentDanceSetting { get; set; }
    }

    /// <summary>
    /// Passed to IMediaPlayer.GetItems; None is 0 and Flatten is 1.
    /// </summary>
    public enum MediaSearchOption
    {
        None = 0,
        Flatten = 1,
    }

}
