namespace Cyvanix.Dornetro
{
	/// <summary>
	/// モーフのコンポーネントの有効化と優先度
	/// </summary>
	public enum MorpherPriority
	{
		/// <summary>
		/// 無効化
		/// </summary>
		Disabled,
		/// <summary>
		/// 通常
		/// </summary>
		Enabled,
		/// <summary>
		/// 重要。他に重要な設定のコンポーネントがあると設定が反映されない。最重要。
		/// </summary>
		Important,
	}
}
