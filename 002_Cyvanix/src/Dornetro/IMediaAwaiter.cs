/*
 * Contract for polled media results: progress, completion, result and cancellation.
 */
namespace Cyvanix.Dornetro {
	public interface IMediaAwaiter<out TResult> {
		float Progress { get; }

		bool IsCompleted { get; }

		TResult Result { get { return GetResult(); } }

		TResult GetResult();

		void Cancel();
	}
}
