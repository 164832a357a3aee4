/*
 * Wraps an already known item list as a finished awaiter: progress is 1, IsCompleted is always
 * true, and Cancel does nothing.
 */
using System.Collections.Generic;

namespace Cyvanix.Dornetro {
	public class MediaItemsAwaiterImmediate : IMediaAwaiter<IEnumerable<IMediaItem>> {
		public MediaItemsAwaiterImmediate(IEnumerable<IMediaItem> result) {
			Result = result;
		}

		public float Progress { get { return 1f; } }
		public IEnumerable<IMediaItem> Result { get; set; }
		public bool IsCompleted { get { return true; } }

		public IEnumerable<IMediaItem> GetResult() {
			return Result;
		}

		public void Cancel() {
		}
	}
}
