/*
 * Returns a known sprite, possibly null, as a finished awaiter with progress 1; Cancel has no
 * effect.
 */
using UnityEngine;

namespace Cyvanix.Dornetro {
	public class ThumbnailAwaiterImmediate : IMediaAwaiter<Sprite> {
		public ThumbnailAwaiterImmediate(Sprite result) {
			Result = result;
		}

		public Sprite Result { get; protected set; }

		public float Progress { get { return 1f; } }
		public bool IsCompleted { get { return true; } }

		public Sprite GetResult() {
			return Result;
		}

		public void Cancel() {
		}
	}
}
