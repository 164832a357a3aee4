/*
 * Three shapes, Sphere, Box and Capsule, numbered zero to two.
 */
namespace Cyvanix.Dornetro
{
    public enum Shape
    {
        Sphere,
        Box,
        Capsule
    }
}
