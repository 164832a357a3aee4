namespace Cyvanix.Dornetro {
	/// <summary>
	/// Common handle for media work that may finish later; callers poll IsCompleted and then read
	/// the result.
	/// </summary>
	public interface IMediaAwaiter<out TResult> {
		bool IsCompleted { get; }

		TResult Result { get; }

		TResult GetResult();

		void Cancel();
	}
}
