/*
 * Three repeat settings: disabled, one track, or all tracks.
 */
namespace Cyvanix.Dornetro
{
    public enum MediaRepeatStyle
    {
        Disabled,
        OneTrack,
        AllTracks,
    }
}
