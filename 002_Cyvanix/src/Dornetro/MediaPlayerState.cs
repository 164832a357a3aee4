namespace Cyvanix.Dornetro
{
	/// <summary>
	/// Playback state reported by IMediaPlayer.State.
	/// </summary>
	public enum MediaPlayerState
	{
		Stopped,
		Playing,
		Paused,
		/// <summary>
		/// No item is open.
		/// </summary>
		Close,
	}
}
