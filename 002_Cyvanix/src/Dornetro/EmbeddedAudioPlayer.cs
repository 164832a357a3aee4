using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cyvanix.Dornetro.DanceAndMusic;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Plays EmbeddedAudioItem clips through its AudioSource. Its items are the Items given to it
    /// (folders among them list the SubItems that carry their keywords), or, with a MediaStore,
    /// the device's music, whose clips are imported when a track is opened.
    /// </summary>
    [RequireComponent(typeof(AudioSource), typeof(EmbeddedAudioDanceSettingEvaluator))]
    public class EmbeddedAudioPlayer : MonoBehaviour, IMediaPlayer, EmbeddedAudioPlayerSubItems
    {
        public List<EmbeddedAudioItem> Items = new List<EmbeddedAudioItem>();
        public List<EmbeddedAudioItem> SubItems = new List<EmbeddedAudioItem>();
        public AndroidMediaStore MediaStore;

        private AudioSource source;
        private EmbeddedAudioDanceSettingEvaluator evaluator;
        private EmbeddedAudioItem current;
        private MediaPlayerState state = MediaPlayerState.Close;
        private IMediaAwaiter<IEnumerable<IMediaItem>> listing;
        private bool stateChanged;

        public event Action StateChanged;
        public event Action CaptionChanged;

        public string Name { get { return name; } }

        /// <summary>
        /// True when the device listing under way was cancelled.
        /// </summary>
        public bool Cancel { get { return listing is MediaItemsAwaiter && ((MediaItemsAwaiter)listing).canceled; } }

        public MediaPlayerState State { get { return state; } }

        public float Time
        {
            get { return source.time; }
            set { if (source.clip != null) source.time = value; }
        }

        private void Awake()
        {
            source = GetComponent<AudioSource>();
            evaluator = GetComponent<EmbeddedAudioDanceSettingEvaluator>();
            foreach (var i in Items.Concat(SubItems))
            {
                i.Player = this;
            }
        }

        /// <summary>
        /// StateChanged is raised on the frame after a change, so a pointer handler that pauses and then seeks is
        /// not interrupted by the listeners.
        /// </summary>
        private void Update()
        {
            // A clip that has played to its end stops the source by itself.
            if (state == MediaPlayerState.Playing && !source.isPlaying) SetState(MediaPlayerState.Stopped);
            if (stateChanged)
            {
                stateChanged = false;
                if (StateChanged != null) StateChanged();
            }
        }

        private void SetState(MediaPlayerState value)
        {
            state = value;
            stateChanged = true;
        }

        public IMediaAwaiter<IEnumerable<IMediaItem>> GetItems(MediaSearchOption option)
        {
            if (option == MediaSearchOption.None && MediaStore == null) return new MediaItemsAwaiterImmediate(Items.Cast<IMediaItem>().ToList());
            return GetSubItems(i => Items.Where(x => !x.isFolder).Cast<IMediaItem>().Concat(i ?? Enumerable.Empty<IMediaItem>()).ToList());
        }

        public IMediaAwaiter<IEnumerable<IMediaItem>> GetSubItems(Func<IEnumerable<IMediaItem>, IEnumerable<IMediaItem>> postprocess)
        {
            if (MediaStore == null) return new MediaItemsAwaiterImmediate(postprocess(SubItems.Cast<IMediaItem>()));
            return listing = MediaStore.GetItems(postprocess, this);
        }

        public void Open(IMediaItem item)
        {
            Stop();
            current = (EmbeddedAudioItem)item;
            source.clip = current.clip;
            SetState(MediaPlayerState.Stopped);
            if (CaptionChanged != null) CaptionChanged();
        }

        public void Close()
        {
            Stop();
            current = null;
            source.clip = null;
            SetState(MediaPlayerState.Close);
        }

        public void Play()
        {
            if (source.clip == null) return;
            if (state == MediaPlayerState.Paused) source.UnPause();
            else source.Play();
            SetState(MediaPlayerState.Playing);
        }

        public void Pause()
        {
            if (state != MediaPlayerState.Playing) return;
            source.Pause();
            SetState(MediaPlayerState.Paused);
        }

        public void Stop()
        {
            source.Stop();
            if (state != MediaPlayerState.Close) SetState(MediaPlayerState.Stopped);
        }

        public void GetSpectrumData(float[] samples, int channel)
        {
            source.GetSpectrumData(samples, channel, FFTWindow.BlackmanHarris);
        }

        public IMediaAwaiter<DanceSetting> EvaluateDanceSetting()
        {
            var awaiter = new DanceSettingAwaiter();
            StartCoroutine(CoroutineEvaluate(current, awaiter));
            return awaiter;
        }

        /// <summary>
        /// Imports a device track's clip first, then finds where the music starts and ends.
        /// </summary>
        private IEnumerator CoroutineEvaluate(EmbeddedAudioItem item, DanceSettingAwaiter awaiter)
        {
            if (item.clip == null && MediaStore != null)
            {
                yield return StartCoroutine(MediaStore.CoroutineImportAsAudioClip(item));
                if (item == current) source.clip = item.clip;
            }
            var evaluation = evaluator.Evaluate(item);
            while (!evaluation.IsCompleted && !awaiter.isCanceled)
            {
                awaiter.progress = evaluation.Progress;
                yield return null;
            }
            if (awaiter.isCanceled)
            {
                evaluation.Cancel();
                yield break;
            }
            awaiter.Result = evaluation.Result;
            awaiter.progress = 1;
            awaiter.isCompleted = true;
        }
    }
}
