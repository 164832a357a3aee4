using System.Collections.Generic;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// A shape key. The Absolute morph holds rest positions by model vertex index; the others hold
    /// offsets indexed into the Absolute morph's vertices, added times Weight.
    /// </summary>
    public class Morph
    {
        public Names Names { get; set; }
        public float Weight { get; set; }
        public MorphStyle Style { get; set; }
        public List<MorphVertex> Vertices { get; set; }

        public Morph()
        {
            Vertices = new List<MorphVertex>();
        }
    }

    public class MorphVertex
    {
        public int Index { get; set; }
        public RefVector3 Position { get; set; }
    }

    public enum MorphStyle
    {
        Absolute,
        Relative,
        Intact,
    }

    /// <summary>
    /// Morphed position of one vertex.
    /// </summary>
    public struct RuntimeMorphVertex
    {
        public Vector3 Position;
    }
}
