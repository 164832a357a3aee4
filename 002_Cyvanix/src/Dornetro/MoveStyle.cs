/*
 * Two values, Physic and Kinematic, with Physic as zero.
 */
namespace Cyvanix.Dornetro
{
    public enum MoveStyle
    {
        Physic,
        Kinematic
    }
}
