/*
 * Result holder that a producer fills directly through its public fields; WholeRange returns one
 * already completed, with End at the item's duration, or 0 for a null item.
 */
namespace Cyvanix.Dornetro {
	public class DanceSettingAwaiter : IMediaAwaiter<DanceSetting> {
		public DanceSetting Result { get; set; }

		public bool isCompleted;
		public bool isCanceled;
		public float progress;

		public static DanceSettingAwaiter WholeRange(IMediaItem item) {
			return new DanceSettingAwaiter {
				isCompleted = true,
				Result = new DanceSetting {
					End = item == null ? 0 : item.Duration
				}
			};
		}

		public float Progress { get { return progress; } }
		public bool IsCompleted { get { return isCompleted; } }

		public DanceSetting GetResult() {
			return Result;
		}

		public void Cancel() {
			// Only raises a flag, which the producing scan checks before each block.
			isCanceled = true;
		}
	}
}
