using System;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// 当たり判定と物理演算のグループ分け
	/// </summary>
	[Flags]
	public enum CollisionGroups
	{
		/// <summary>
		/// 0
		/// </summary>
		G00 = 0x1,
		/// <summary>
		/// 1
		/// </summary>
		G01 = 0x2,
		/// <summary>
		/// 2
		/// </summary>
		G02 = 0x4,
		/// <summary>
		/// 3
		/// </summary>
		G03 = 0x8,
		/// <summary>
		/// 4
		/// </summary>
		G04 = 0x10,
		/// <summary>
		/// 5
		/// </summary>
		G05 = 0x20,
		/// <summary>
		/// 6
		/// </summary>
		G06 = 0x40,
		/// <summary>
		/// 7
		/// </summary>
		G07 = 0x80,
		/// <summary>
		/// この値が自動的に使用される
		/// </summary>
		All = 0xFF,
	}
}
