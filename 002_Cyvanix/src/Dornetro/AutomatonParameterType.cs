using System;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// Automatonのパラメータ型
	/// </summary>
	public enum AutomatonParameterType
	{
		/// <summary>
		/// ブール
		/// </summary>
		Boolean,
		/// <summary>
		/// 浮動小数点
		/// </summary>
		Float,
	}
}
