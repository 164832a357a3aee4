/*
 * Tests whether two MoveContext flag values share at least one set bit.
 */
namespace Cyvanix.Dornetro
{
	public static class MoveContextHelper
	{
		public static bool HasFlag(this MoveContext x, MoveContext y)
		{
			return ((x & y) != 0);
		}
	}
}
