using System;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// スキンメッシュへのモーフパラメータ入力
	/// </summary>
	[Serializable]
	public struct MorphWeight
	{
		/// <summary>
		/// モーフ名
		/// </summary>
		public string Morph;
		/// <summary>
		/// ブレンド値
		/// </summary>
		public float Weight;
	}
}
