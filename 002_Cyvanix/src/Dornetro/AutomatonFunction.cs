namespace Cyvanix.Dornetro
{
	/// <summary>
	/// Automatonの条件比較タイプの列挙型
	/// </summary>
	public enum AutomatonFunction
	{
		/// <summary>
		/// 指定値よりも大きい
		/// </summary>
		GreaterThan,
		/// <summary>
		/// 指定値よりも小さい
		/// </summary>
		LessThan,
		/// <summary>
		/// 指定値以上
		/// </summary>
		GreaterEqual,
		/// <summary>
		/// 指定値以下
		/// </summary>
		LessEqual,
	}
}
