using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// The favourites: one folder listing the favoured tracks of the other back-ends of its
    /// UniversalMediaPlayer, in the user's order, kept in PlayerPrefs by player name and uri (or
    /// title). The tracks play through their own players, so this player plays nothing itself.
    /// </summary>
    public class FavoriteMediaPlayer : MonoBehaviour, IMediaPlayer
    {
        public string Key = "FavoriteMediaPlayer.Items";
        public string Title = "Favorites";
        public Sprite Thumbnail;

        private List<string> keys;

        public event Action StateChanged;
        public event Action CaptionChanged;

        public string Name { get { return "FavoriteMediaPlayer"; } }
        public bool Cancel { get { return false; } }
        public MediaPlayerState State { get { return MediaPlayerState.Close; } }
        public float Time { get { return 0; } set { } }

        public void Open(IMediaItem item) { }
        public void Close() { }
        public void Play() { }
        public void Pause() { }
        public void Stop() { }
        public void GetSpectrumData(float[] samples, int channel) { }

        public IMediaAwaiter<DanceSetting> EvaluateDanceSetting()
        {
            return DanceSettingAwaiter.WholeRange(null);
        }

        private List<string> Keys
        {
            get { return keys ?? (keys = PlayerPrefs.GetString(Key, "").Split('\n').Where(i => i.Length > 0).ToList()); }
        }

        private static string KeyOf(IMediaItem item)
        {
            return item.PlayerName + "\t" + (item.Uri ?? item.Title);
        }

        private void Save()
        {
            PlayerPrefs.SetString(Key, string.Join("\n", Keys.ToArray()));
            PlayerPrefs.Save();
        }

        public bool Contains(IMediaItem item)
        {
            return Keys.Contains(KeyOf(item));
        }

        public void Add(IMediaItem item)
        {
            if (Contains(item)) return;
            Keys.Add(KeyOf(item));
            Save();
        }

        public void Remove(IMediaItem item)
        {
            if (Keys.Remove(KeyOf(item))) Save();
        }

        public bool Move(IMediaItem item, int delta)
        {
            var index = Keys.IndexOf(KeyOf(item));
            if (index < 0 || !Keys.Swap(index, index + delta)) return false;
            Save();
            return true;
        }

        /// <summary>
        /// None gives the favourites folder; Flatten gives the favoured tracks.
        /// </summary>
        public IMediaAwaiter<IEnumerable<IMediaItem>> GetItems(MediaSearchOption option)
        {
            if (option == MediaSearchOption.None) return new MediaItemsAwaiterImmediate(new IMediaItem[] { new Folder { owner = this } });
            var awaiter = new MediaItemsAwaiter();
            StartCoroutine(CoroutineGetItems(awaiter));
            return awaiter;
        }

        private IEnumerator CoroutineGetItems(MediaItemsAwaiter awaiter)
        {
            var sources = GetComponentInParent<UniversalMediaPlayer>().Players.Where(i => i != (IMediaPlayer)this)
                .Select(i => i.GetItems(MediaSearchOption.Flatten)).ToList();
            while (!sources.All(i => i.IsCompleted))
            {
                if (awaiter.canceled) yield break;
                yield return null;
            }
            var items = new Dictionary<string, IMediaItem>();
            foreach (var i in sources.SelectMany(i => i.GetResult() ?? Enumerable.Empty<IMediaItem>()))
            {
                items[KeyOf(i)] = i;
            }
            awaiter.result = Keys.Where(items.ContainsKey).Select(i => items[i]).ToList();
            awaiter.progress = 1;
            awaiter.isCompleted = true;
        }

        private class Folder : IMediaItem
        {
            public FavoriteMediaPlayer owner;
            public bool IsFolder { get { return true; } }
            public IMediaAwaiter<IEnumerable<IMediaItem>> GetItems() { return owner.GetItems(MediaSearchOption.Flatten); }
            public float Duration { get { return 0; } }
            public string Title { get { return owner.Title; } }
            public string Artist { get { return null; } }
            public string Description { get { return null; } }
            public string Uri { get { return null; } }
            public string MoviePageUri { get { return null; } }
            public object Clip { get { return null; } }
            public IMediaAwaiter<Sprite> GetThumbnail() { return new ThumbnailAwaiterImmediate(owner.Thumbnail); }
            public IMediaPlayer Player { get { return owner; } }
            public string PlayerName { get { return owner.Name; } }
            public bool CanPlayDirect { get { return true; } }
            public bool CanAddToFavorite { get { return false; } }
            public bool CanRemoveFromFavorite { get { return false; } }
            public DanceSetting CurrentDanceSetting { get; set; }
        }
    }
}
