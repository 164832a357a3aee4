using System;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Handle to an asynchronous media operation that can be polled each frame.
    /// </summary>
    public interface IMediaAwaiter<T>
    {
        float Progress { get; }

        /// <summary>
        /// Poll this before calling GetResult.
        /// </summary>
        bool IsCompleted { get; }

        T GetResult();

        /// <summary>
        /// Stops the pending operation, for example when its result is no longer needed.
        /// </summary>
        void Cancel();
    }

}
