/*
 * Finds the audible span of a decompressed clip: a coroutine scans sample blocks forward for the
 * first sample whose magnitude reaches threshold, then backward for the last, sharing one buffer
 * and one HitTestData with HitTest. It writes progress into the awaiter, checks its cancel flag
 * before each block and pauses WaitForSecondsPerStep after each silent one; a canceled scan never
 * completes.
 */
using System;
using UnityEngine;

namespace Cyvanix.Dornetro {
	public class EmbeddedAudioDanceSettingEvaluator : MonoBehaviour {
		private class HitTestData {
			public EmbeddedAudioItem item;
			public float ticks;
		}

		public int SamplesPerBlock = 32768;
		private float[] samples = new float[0];

		public float threshold = 0.1f;

		public float WaitForSecondsPerStep;
		private Coroutine coroutine;

		private DanceSettingAwaiter awaiter;

		private void OnDestroy() {
			if (coroutine != null) {
				StopCoroutine(coroutine);
			}
		}

		public DanceSettingAwaiter Evaluate(EmbeddedAudioItem item) {
			// Only DecompressOnLoad clips are scanned; a missing clip or any other load type
			// returns the whole clip range at once.
			if (item.clip == null || item.clip.loadType != AudioClipLoadType.DecompressOnLoad) {
				return DanceSettingAwaiter.WholeRange(item);
			}

			awaiter = new DanceSettingAwaiter();
			coroutine = StartCoroutine(Coroutine(item, awaiter));

			return awaiter;
		}

		private void ClearSamples() {
			for (var i = 0; i < samples.Length; i++) {
				samples[i] = 0;
			}
		}

		private System.Collections.IEnumerator Coroutine(EmbeddedAudioItem item, DanceSettingAwaiter awaiter) {
			Array.Resize(ref samples, Mathf.Max(1, SamplesPerBlock) * item.clip.channels);

			var ticks = item.clip.samples;
			// The buffer holds interleaved values; a step moves by the frames it holds.
			var block = samples.Length / item.clip.channels;
			var ticksToSeconds = 1f / item.clip.frequency;

			Debug.LogFormat("frequency = {0}, samples = {1}, channels = {2}, length = {3}", item.clip.frequency, item.clip.samples, item.clip.channels, item.clip.length);

			// Each pass spans half the progress: with 44100 frames, the forward pass at i = 22050
			// reports 0.25.
			var progressScale = 0.5f / ticks;
			var result = new DanceSetting { End = item.clip.length };

			var data = new HitTestData { item = item };
			ClearSamples();
			for (var i = 0; i < ticks; i += block) {
				if (awaiter.isCanceled) {
					yield break;
				}
				awaiter.progress = i * progressScale;
				// HitTest yields no values, so this runs it within the current frame and only sets
				// data.ticks.
				foreach (var x in HitTest(i, data, false)) yield return x;
				if (data.ticks >= 0) {
					result.Start = data.ticks * ticksToSeconds;
					break;
				} else {
					yield return new WaitForSeconds(WaitForSecondsPerStep);
				}
			}

			ClearSamples();
			// E.g. 100000 frames in 32768-frame blocks test starts 67232, 34464 and 1696; a clip
			// shorter than one block skips this pass, keeping End at the clip length.
			for (var i = ticks - block; i >= 0; i -= block) {
				if (awaiter.isCanceled) {
					yield break;
				}
				awaiter.progress = 1f - i * progressScale;
				foreach (var x in HitTest(i, data, true)) yield return x;
				if (data.ticks >= 0) {
					result.End = data.ticks * ticksToSeconds;
					break;
				} else {
					yield return new WaitForSeconds(WaitForSecondsPerStep);
				}
			}

			awaiter.progress = 1f;
			awaiter.Result = result;
			awaiter.isCompleted = true;
		}

		private System.Collections.IEnumerable HitTest(int startTicks, HitTestData result, bool last) {
			// Clamps to the interleaved values left, e.g. 1000 frames in stereo give 2000.
			var length = Mathf.Min(samples.Length, (result.item.clip.samples - startTicks) * result.item.clip.channels);

			result.item.clip.GetData(samples, startTicks);

			// The backward scan tests the block from its end, so it finds the block's last loud sample.
			for (var n = 0; n < length; n++) {
				var x = last ? length - 1 - n : n;
				if (Mathf.Abs(samples[x]) >= threshold) {
					// Integer division maps an interleaved index to a frame: index 5 in stereo is
					// frame startTicks + 2.
					result.ticks = startTicks + x / result.item.clip.channels;
					yield break;
				}
			}

			result.ticks = -1;
		}
	}
}
