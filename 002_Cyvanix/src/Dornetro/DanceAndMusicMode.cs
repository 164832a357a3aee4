/*
 * Three modes, None, Dress and Dance, with None as zero.
 */
namespace Cyvanix.Dornetro
{
	public enum DanceAndMusicMode
	{
		None,
		Dress,
		Dance,
	}
}
