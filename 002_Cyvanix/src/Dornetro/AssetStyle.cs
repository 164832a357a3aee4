namespace Cyvanix.Dornetro
{
	/// <summary>
	/// Where asset data is loaded from at runtime.
	/// </summary>
	public enum AssetStyle
	{
		/// <summary>
		/// Resources
		/// </summary>
		Resources,
		/// <summary>
		/// アセットを加えたStreamingAssets
		/// </summary>
		StreamingAssets,
	}
}
