/*
 * Awaiter whose result, progress, completion and cancel flags are public fields set by the
 * producer; Cancel only raises canceled, which the producer has to check itself.
 */
using System.Collections.Generic;

namespace Cyvanix.Dornetro {
	public class MediaItemsAwaiter : IMediaAwaiter<IEnumerable<IMediaItem>> {
		public IEnumerable<IMediaItem> result;
		public System.Func<IEnumerable<IMediaItem>, IEnumerable<IMediaItem>> Postprocess;
		public float progress;
		public bool isCompleted = false;
		public bool canceled = false;

		public float Progress { get { return progress; } }
		public bool IsCompleted { get { return isCompleted; } }

		public IEnumerable<IMediaItem> GetResult() {
			return Postprocess.@_(i => i(result), result);
		}

		public void Cancel() {
			canceled = true;
		}
	}
}
