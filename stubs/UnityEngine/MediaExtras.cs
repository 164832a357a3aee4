// Stand-in for the Unity engine (UnityEngine): the members the media player, the ads and the image effects call that
// the rest of the stand-in lacks: shader support, texel size, material vectors and
// matrices, and Graphics.Blit (a plain copy of the source's pixels; no shader runs).
using System;

namespace UnityEngine
{
    public sealed partial class Shader
    {
        public bool isSupported { get { return true; } }
    }

    public partial class Texture
    {
        public Vector2 texelSize { get { return new Vector2(width > 0 ? 1f / width : 0f, height > 0 ? 1f / height : 0f); } }
    }

    public partial class Material
    {
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetVector(string name, Vector4 value) { properties[name] = value; }
        public Vector4 GetVector(string name) { return Get<Vector4>(name); }
        public void SetMatrix(string name, Matrix4x4 value) { properties[name] = value; }
        public Matrix4x4 GetMatrix(string name) { return Get<Matrix4x4>(name); }
    }

    public static partial class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            var from = source as RenderTexture;
            if (from != null && dest != null && from.pixels.Length == dest.pixels.Length)
            {
                Array.Copy(from.pixels, dest.pixels, dest.pixels.Length);
            }
        }
    }
}
