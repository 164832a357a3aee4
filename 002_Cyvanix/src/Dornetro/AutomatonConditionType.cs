using System;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// Automatonのトリガーの種類の列挙型
	/// </summary>
	public enum AutomatonConditionType
	{
		/// <summary>
		/// Time
		/// </summary>
		Time,
		/// <summary>
		/// Boolean
		/// </summary>
		Boolean,
		/// <summary>
		/// Float
		/// </summary>
		Float,
	}
}
