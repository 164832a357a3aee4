using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Skinned vertex: up to four bones; the fourth weight is 1 minus the three in BoneWeights.
    /// </summary>
    public class Vertex
    {
        public Vector3 Position { get; set; }
        public Vector3 Normal { get; set; }
        public Vector2 TextureCoordinate { get; set; }
        public Vector3 BoneWeights { get; set; }
        public Short4 BoneIndices { get; set; }
        public float Dummy { get; set; }
    }

    /// <summary>
    /// Four signed 16-bit values.
    /// </summary>
    public struct Short4
    {
        public short X;
        public short Y;
        public short Z;
        public short W;

        public Short4(short x, short y, short z, short w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public Vector4 ToVector4()
        {
            return new Vector4(X, Y, Z, W);
        }
    }
}
