// Stand-in for the Unity engine (UnityEngine rendering): meshes, materials, shaders, textures with real pixel
// storage (mip levels, ReadPixels, a real PNG writer), sprites, renderers, cameras with real projection maths.
// Nothing is drawn: a camera's render sends OnPostRender and OnRenderImage.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace UnityEngine
{
    public partial struct BoneWeight
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public float weight0, weight1, weight2, weight3;
    }

    public sealed partial class Mesh : Object
    {
        readonly List<int[]> subMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Vector2[] uv2 = new Vector2[0];
        public BoneWeight[] boneWeights = new BoneWeight[0];
        public Matrix4x4[] bindposes = new Matrix4x4[0];
        public Bounds bounds;

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                while (subMeshes.Count < value)
                {
                    subMeshes.Add(new int[0]);
                }
                subMeshes.RemoveRange(value, subMeshes.Count - value);
            }
        }

        public int[] triangles
        {
            get { var all = new List<int>(); subMeshes.ForEach(all.AddRange); return all.ToArray(); }
            set { subMeshes.Clear(); subMeshes.Add(value ?? new int[0]); }
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            // Takes the index array without checking it against the vertex array, unlike Unity,
            // which rejects triangles that point past the last vertex and logs an error.
            subMeshes[submesh] = triangles ?? new int[0];
        }

        public void MarkDynamic()
        {
        }

        public void RecalculateBounds()
        {
            bounds = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
            foreach (var v in vertices)
            {
                bounds.Encapsulate(v);
            }
        }
    }

    public sealed partial class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        // One shader object per name, as the built shaders are.
        public static Shader Find(string name)
        {
            Shader s;
            if (!shaders.TryGetValue(name, out s))
            {
                // An unknown name makes and keeps a new shader, so Find never returns null here,
                // unlike Unity, which returns null for a shader it cannot find.
                shaders[name] = s = new Shader { name = name };
            }
            return s;
        }
    }

    public partial class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        T Get<T>(string name)
        {
            object v;
            return properties.TryGetValue(name, out v) && v is T ? (T)v : default(T);
        }

        public void SetFloat(string name, float value) { properties[name] = value; }
        public void SetColor(string name, Color value) { properties[name] = value; }
        public void SetTexture(string name, Texture value) { properties[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name); }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

    public enum RenderTextureReadWrite { Default, Linear, sRGB }

    public partial class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public sealed partial class Texture2D : Texture
    {
        Color[][] mips;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            // The format is only recorded: pixels are always kept as float Colors, so nothing is
            // rounded to 8 bits and an RGB24 or Alpha8 texture keeps all four channels, unlike
            // Unity, where such a texture drops the missing channels.
            this.format = format;
            Allocate(width, height, mipmap);
        }

        public TextureFormat format { get; private set; }
        public int mipmapCount { get { return mips.Length; } }

        void Allocate(int w, int h, bool mipmap)
        {
            width = w;
            height = h;
            var count = 1;
            if (mipmap)
            {
                for (var s = Mathf.Max(w, h); s > 1; s >>= 1)
                {
                    count++;
                }
            }
            mips = new Color[count][];
            for (var i = 0; i < count; i++)
            {
                mips[i] = new Color[Mathf.Max(1, w >> i) * Mathf.Max(1, h >> i)];
            }
        }

        int MipWidth(int level) { return Mathf.Max(1, width >> level); }

        public Color[] GetPixels(int miplevel = 0)
        {
            return (Color[])mips[miplevel].Clone();
        }

        public void SetPixels(Color[] colors, int miplevel = 0)
        {
            Array.Copy(colors, mips[miplevel], mips[miplevel].Length);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
        {
            var w = MipWidth(miplevel);
            for (var j = 0; j < blockHeight; j++)
            {
                Array.Copy(colors, j * blockWidth, mips[miplevel], (y + j) * w + x, blockWidth);
            }
        }

        public void SetPixels32(Color32[] colors, int miplevel = 0)
        {
            SetPixels(Array.ConvertAll(colors, c => (Color)c), miplevel);
        }

        public void SetPixel(int x, int y, Color color)
        {
            mips[0][y * width + x] = color;
        }

        // Rebuilds the mip chain from level 0 by box filtering when asked.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            // makeNoLongerReadable is ignored, so GetPixels and SetPixels still work afterwards,
            // unlike Unity, where that texture can no longer be read from script.
            if (!updateMipmaps)
            {
                return;
            }
            for (var i = 1; i < mips.Length; i++)
            {
                int sw = MipWidth(i - 1), sh = Mathf.Max(1, height >> (i - 1)), dw = MipWidth(i), dh = Mathf.Max(1, height >> i);
                for (var y = 0; y < dh; y++)
                {
                    for (var x = 0; x < dw; x++)
                    {
                        int x0 = Mathf.Min(x * 2, sw - 1), x1 = Mathf.Min(x * 2 + 1, sw - 1), y0 = Mathf.Min(y * 2, sh - 1), y1 = Mathf.Min(y * 2 + 1, sh - 1);
                        var s = mips[i - 1];
                        mips[i][y * dw + x] = (s[y0 * sw + x0] + s[y0 * sw + x1] + s[y1 * sw + x0] + s[y1 * sw + x1]) * 0.25f;
                    }
                }
            }
        }

        // Copies from RenderTexture.active (or the screen, which holds nothing: black) into this texture.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var rt = RenderTexture.active;
            for (var y = 0; y < (int)source.height; y++)
            {
                for (var x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (dx >= width || dy >= height)
                    {
                        continue;
                    }
                    mips[0][dy * width + dx] = rt != null && sx < rt.width && sy < rt.height ? rt.pixels[sy * rt.width + sx] : Color.black;
                }
            }
        }

        // A real PNG: 8-bit RGBA, rows from the top, zlib-compressed IDAT.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            var pixels = mips[0];
            for (var y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (var x = 0; x < width; x++)
                {
                    var c = (Color32)pixels[y * width + x];
                    raw.WriteByte(c.r);
                    raw.WriteByte(c.g);
                    raw.WriteByte(c.b);
                    raw.WriteByte(c.a);
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true))
            {
                raw.WriteTo(zs);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[data.Length + 12];
            BigEndian(b, 0, data.Length);
            for (var i = 0; i < 4; i++)
            {
                b[4 + i] = (byte)type[i];
            }
            Array.Copy(data, 0, b, 8, data.Length);
            var crc = 0xFFFFFFFFu;
            for (var i = 4; i < data.Length + 8; i++)
            {
                crc ^= b[i];
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            BigEndian(b, data.Length + 8, (int)~crc);
            s.Write(b, 0, b.Length);
        }
    }

    public partial class RenderTexture : Texture
    {
        public static RenderTexture active;

        internal Color[] pixels;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int antiAliasing = 1;
        public bool enableRandomWrite;

        public bool Create()
        {
            return true;
        }
    }

    public sealed partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot is dropped and only the texture and rect are stored, unlike Unity, which
            // keeps the pivot on the sprite.
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public partial class Renderer : Component
    {
        Material[] _sharedMaterials = new Material[0];
        Material[] _materials;

        public bool enabled = true;

        public Material[] sharedMaterials
        {
            get { return (Material[])_sharedMaterials.Clone(); }
            set { _sharedMaterials = (Material[])value.Clone(); _materials = null; }
        }

        // The renderer's own copies of the shared materials, made on first use as in Unity.
        public Material[] materials
        {
            get
            {
                if (_materials == null)
                {
                    _materials = Array.ConvertAll(_sharedMaterials, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
                    _sharedMaterials = (Material[])_materials.Clone();
                }
                return (Material[])_materials.Clone();
            }
            set { _materials = (Material[])value.Clone(); _sharedMaterials = (Material[])value.Clone(); }
        }

        public Material sharedMaterial
        {
            get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set { materials = new[] { value }; }
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public partial class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public bool updateWhenOffscreen;
    }

    public sealed partial class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            // Gives the shared mesh itself, unlike Unity, where reading mesh first makes a copy
            // owned by this filter, so changes made here reach every user of the shared mesh.
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }

    public sealed partial class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public int cullingMask = -1;
        public float depth;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        float? _aspect;

        public int pixelWidth { get { return (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width); } }
        public int pixelHeight { get { return (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height); } }

        public float aspect
        {
            get { return _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { _aspect = value; }
        }

        // Back to the aspect of the screen or target texture.
        public void ResetAspect()
        {
            _aspect = null;
        }

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            cullingMask = other.cullingMask;
            depth = other.depth;
            targetTexture = other.targetTexture;
            rect = other.rect;
            _aspect = other._aspect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        // A viewport point (0..1) and a distance along the view as a point in the camera's local space.
        Vector3 ViewportToLocal(Vector3 v)
        {
            var h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * v.z;
            return new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, v.z);
        }

        Vector3 ScreenToViewport(Vector3 p)
        {
            return new Vector3((p.x - rect.x * Screen.width) / pixelWidth, (p.y - rect.y * Screen.height) / pixelHeight, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var l = ViewportToLocal(position);
            return transform.position + transform.rotation * l;
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            var near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            var far = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, (far - near).normalized);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewport(position));
        }

        public static Camera[] allCameras { get { return Array.FindAll(FindObjectsOfType<Camera>(), c => c.isActiveAndEnabled); } }

        // Nothing is drawn: sends OnPostRender and OnRenderImage.
        public void Render()
        {
            // Only OnPostRender and OnRenderImage are sent: OnPreCull, OnPreRender and
            // OnWillRenderObject never arrive here, unlike Unity's built-in pipeline, which sends
            // them on each render.
            foreach (var b in GetComponents<MonoBehaviour>())
            {
                var m = b.enabled ? b.GetType().GetMethod("OnPostRender", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) : null;
                if (m != null)
                {
                    m.Invoke(b, null);
                }
            }
            // Image effects: OnRenderImage gets the rendered frame (one pixel: nothing is drawn) as source and the
            // target (null: the screen).
            foreach (var b in GetComponents<MonoBehaviour>())
            {
                var m = b.enabled ? b.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null) : null;
                if (m != null)
                {
                    m.Invoke(b, new object[] { new RenderTexture(1, 1, 24, RenderTextureFormat.Default, RenderTextureReadWrite.Default), targetTexture });
                }
            }
        }

        // The frame's rendering, called by the player loop after LateUpdate: every enabled camera, by depth.
        internal static void RenderAll()
        {
            var list = new List<Camera>(allCameras);
            list.Sort((a, b) => a.depth.CompareTo(b.depth));
            foreach (var c in list)
            {
                c.Render();
            }
        }
    }

    public static partial class QualitySettings
    {
        public static int antiAliasing;
        public static float shadowDistance = 150f;
    }

    // Legacy animation component: no clips are played here.
    public sealed partial class Animation : Behaviour
    {
        public bool Play()
        {
            return false;
        }

        public void Rewind()
        {
        }
    }

    public partial struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value, float inTangent = 0f, float outTangent = 0f)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public partial class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public int length { get { return keys.Length; } }

        // Hermite interpolation between the keys, clamped at both ends.
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (var i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    var a = keys[i - 1];
                    var b = keys[i];
                    var d = b.time - a.time;
                    var t = d > 0f ? (time - a.time) / d : 1f;
                    float t2 = t * t, t3 = t2 * t;
                    return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * d + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * d;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
