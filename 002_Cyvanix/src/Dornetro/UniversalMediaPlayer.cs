using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// The media player the UI talks to. It lists the items of its back-ends (the IMediaPlayer
    /// components on it and below it) with a stack of opened folders, plays a track through the
    /// track's own player after evaluating the track's dance setting (the preprocess), goes on by
    /// the playlist's repeat style when a track ends, and keeps the favourites through the
    /// FavoriteMediaPlayer back-end.
    /// </summary>
    public class UniversalMediaPlayer : MonoBehaviour
    {
        public PlaylistTracker Playlist;

        /// <summary>
        /// Plays the first track of the root list once it is listed.
        /// </summary>
        public bool PlayOnStart;

        public event Action StateChanged;
        public event Action PlaylistChanged;
        public event Action PreprocessChanged;
        public event Action CaptionChanged;

        private readonly List<IMediaItem> folders = new List<IMediaItem>();
        private List<IMediaPlayer> players;
        private List<IMediaAwaiter<IEnumerable<IMediaItem>>> listing;
        private IMediaAwaiter<DanceSetting> preprocess;
        private bool playAfterPreprocess;

        /// <summary>
        /// True while the current track is meant to play, so a player that stops by itself has
        /// reached the end of the track.
        /// </summary>
        private bool playing;

        /// <summary>
        /// The opened folders, the innermost last; empty at the root.
        /// </summary>
        public List<IMediaItem> Folders { get { return folders; } }

        public bool CanGoBackFolder { get { return folders.Count > 0; } }

        public IMediaItem CurrentItem { get; private set; }

        public IMediaPlayer CurrentPlayer { get; private set; }

        public bool PreprocessingToPlay { get { return preprocess != null; } }

        /// <summary>
        /// Close while no track is open.
        /// </summary>
        public MediaPlayerState State { get { return CurrentPlayer == null ? MediaPlayerState.Close : CurrentPlayer.State; } }

        public float Time
        {
            get { return CurrentPlayer == null ? 0 : CurrentPlayer.Time; }
            set { if (CurrentPlayer != null) CurrentPlayer.Time = value; }
        }

        /// <summary>
        /// How far the current track has played, from 0 to 1.
        /// </summary>
        public float Progress
        {
            get
            {
                var duration = CurrentItem == null ? 0 : CurrentItem.Duration;
                return duration > 0 ? Mathf.Clamp01(Time / duration) : 0;
            }
        }

        public IEnumerable<IMediaPlayer> Players
        {
            get { return players ?? (players = GetComponentsInChildren<MonoBehaviour>(true).OfType<IMediaPlayer>().ToList()); }
        }

        private FavoriteMediaPlayer Favorites { get { return Players.OfType<FavoriteMediaPlayer>().FirstOrDefault(); } }

        private void Start()
        {
            ListFolder();
        }

        private void Update()
        {
            if (listing != null && listing.All(i => i.IsCompleted))
            {
                var items = listing.SelectMany(i => i.GetResult() ?? Enumerable.Empty<IMediaItem>()).ToList();
                listing = null;
                Playlist.Items = items;
                // Each listing makes new items: the current one is found again by its player and uri.
                Playlist.CurrentIndex = items.FindIndex(i => i == CurrentItem || CurrentItem != null && CurrentItem.Uri != null && i.Player == CurrentItem.Player && i.Uri == CurrentItem.Uri);
                PlaylistChanged._(i => i.Invoke());
                if (PlayOnStart && CurrentItem == null)
                {
                    PlayOnStart = false;
                    var first = items.FirstOrDefault(i => !i.IsFolder);
                    Playlist.CurrentIndex = items.IndexOf(first);
                    Open(first);
                }
            }
            if (preprocess != null && preprocess.IsCompleted)
            {
                CurrentItem.CurrentDanceSetting = preprocess.GetResult();
                preprocess = null;
                PreprocessChanged._(i => i.Invoke());
                if (playAfterPreprocess) Play();
            }
        }

        /// <summary>
        /// Lists the innermost opened folder, or the back-ends' own items at the root.
        /// </summary>
        private void ListFolder()
        {
            if (listing != null) listing.ForEach(i => i.Cancel());
            listing = folders.Count > 0
                ? new List<IMediaAwaiter<IEnumerable<IMediaItem>>> { folders[folders.Count - 1].GetItems() }
                : Players.Select(i => i.GetItems(MediaSearchOption.None)).ToList();
        }

        /// <summary>
        /// Opens a folder in the playlist, or a track to play.
        /// </summary>
        public void Open(IMediaItem item)
        {
            if (item == null) return;
            if (item.IsFolder)
            {
                folders.Add(item);
                ListFolder();
            }
            else
            {
                OpenTrack(item, true);
            }
        }

        public void GoBackFolder()
        {
            if (folders.Count == 0) return;
            folders.RemoveAt(folders.Count - 1);
            ListFolder();
        }

        private void OpenTrack(IMediaItem item, bool play)
        {
            StopPreprocess();
            playing = false;
            if (CurrentPlayer != item.Player)
            {
                if (CurrentPlayer != null)
                {
                    CurrentPlayer.StateChanged -= OnPlayerStateChanged;
                    CurrentPlayer.CaptionChanged -= OnPlayerCaptionChanged;
                    CurrentPlayer.Close();
                }
                CurrentPlayer = item.Player;
                CurrentPlayer.StateChanged += OnPlayerStateChanged;
                CurrentPlayer.CaptionChanged += OnPlayerCaptionChanged;
            }
            CurrentItem = item;
            CurrentPlayer.Open(item);
            playAfterPreprocess = play;
            preprocess = CurrentPlayer.EvaluateDanceSetting();
            PreprocessChanged._(i => i.Invoke());
        }

        private void CloseTrack()
        {
            StopPreprocess();
            playing = false;
            CurrentItem = null;
            if (CurrentPlayer != null) CurrentPlayer.Close();
            CaptionChanged._(i => i.Invoke());
        }

        private void OnPlayerCaptionChanged()
        {
            CaptionChanged._(i => i.Invoke());
        }

        private void OnPlayerStateChanged()
        {
            var ended = playing && CurrentPlayer.State == MediaPlayerState.Stopped;
            if (ended) playing = false;
            StateChanged._(i => i.Invoke());
            if (ended) MoveTrack(1, true, true);
        }

        /// <summary>
        /// Moves to another track of the playlist and opens it.
        /// </summary>
        /// <param name="step">Tracks to move; negative goes back.</param>
        /// <param name="byRepeatStyle">At the end of a track: OneTrack opens the same track again,
        /// Disabled closes the player after the last track.</param>
        /// <param name="play">Plays the track once it is preprocessed.</param>
        public void MoveTrack(int step, bool byRepeatStyle, bool play)
        {
            if (byRepeatStyle && Playlist.RepeatStyle == MediaRepeatStyle.OneTrack && CurrentItem != null)
            {
                OpenTrack(CurrentItem, play);
                return;
            }
            if (byRepeatStyle && Playlist.RepeatStyle == MediaRepeatStyle.Disabled
                && (Playlist.Items == null || !Playlist.Items.Skip(Playlist.CurrentIndex + 1).Any(i => !i.IsFolder)))
            {
                CloseTrack();
                return;
            }
            Playlist.Move(step);
            var item = Playlist.Current;
            if (item != null && !item.IsFolder) OpenTrack(item, play);
        }

        public void Play()
        {
            playing = CurrentPlayer != null && CurrentPlayer.State != MediaPlayerState.Close;
            if (CurrentPlayer != null) CurrentPlayer.Play();
        }

        public void Pause()
        {
            playing = false;
            if (CurrentPlayer != null) CurrentPlayer.Pause();
        }

        public void Stop()
        {
            StopPreprocess();
            playing = false;
            if (CurrentPlayer != null) CurrentPlayer.Stop();
        }

        public void StopPreprocess()
        {
            if (preprocess == null) return;
            preprocess.Cancel();
            preprocess = null;
            PreprocessChanged._(i => i.Invoke());
        }

        public bool IsFavored(IMediaItem item)
        {
            return Favorites != null && Favorites.Contains(item);
        }

        public void AddToFavorite(IMediaItem item)
        {
            Favorites.Add(item);
            RefreshFavorites();
        }

        public void RemoveFromFavorite(IMediaItem item)
        {
            Favorites.Remove(item);
            RefreshFavorites();
        }

        /// <summary>
        /// Moves a favourite up (negative delta) or down the favourites.
        /// </summary>
        public bool Move(IMediaItem item, int delta)
        {
            var moved = Favorites != null && Favorites.Move(item, delta);
            if (moved) RefreshFavorites();
            return moved;
        }

        /// <summary>
        /// Lists the favourites again when they are the opened folder.
        /// </summary>
        private void RefreshFavorites()
        {
            if (folders.Count > 0 && folders[folders.Count - 1].Player == (IMediaPlayer)Favorites) ListFolder();
        }
    }
}
