/*
 * Holds a single value, Character, which is zero.
 */
namespace Cyvanix.Dornetro
{
	public enum JointStyle
	{
		Character,
	}
}
