/*
 * Declares a player that lists items, opens one, and then plays, pauses or stops it. It reports
 * State and raises StateChanged and CaptionChanged. Time can be read and set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyvanix.Dornetro
{
	public interface IMediaPlayer
	{
		String Name { get; }

		IMediaAwaiter<IEnumerable<IMediaItem>> GetItems(MediaSearchOption option);

		void Open(IMediaItem item);

		void Close();

		void Play();

		void Pause();

		void Stop();

		float Time { get; set; }

		MediaPlayerState State { get; }

		event Action StateChanged;

		event Action CaptionChanged;

		void GetSpectrumData(float[] samples, int channel);

		IMediaAwaiter<DanceSetting> EvaluateDanceSetting();

		/// <summary>
		/// True when a listing under way should stop.
		/// </summary>
		bool Cancel { get; }
	}
}
