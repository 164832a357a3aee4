using System;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Pixels of a texture, rows from the top; Rgba32 holds 4 bytes a pixel.
    /// </summary>
    public class Image : Element
    {
        public Format Format { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float GammaValue { get; set; }
        public byte[] Data { get; set; }

        public int DataBytes { get { return Width * Height * 4; } }

        public Image()
        {
            GammaValue = 1;
        }

        public Image(int width, int height) : this()
        {
            Format = Format.Rgba32;
            Width = width;
            Height = height;
            Data = new byte[DataBytes];
        }

        public void GetDataRgba32(Color32[] colors)
        {
            GetDataRgba32(colors, 1);
        }

        /// <summary>
        /// Copies the pixels, each colour channel raised to the power gamma.
        /// </summary>
        public void GetDataRgba32(Color32[] colors, float gamma)
        {
            if (Format != Format.Rgba32)
            {
                throw new NotSupportedException(Format.ToString());
            }
            var table = new byte[256];
            for (var i = 0; i < table.Length; i++)
            {
                table[i] = (byte)Math.Round(255 * Math.Pow(i / 255.0, gamma));
            }
            for (int i = 0, n = Math.Min(colors.Length, Data.Length / 4); i < n; i++)
            {
                colors[i] = new Color32(table[Data[i * 4]], table[Data[i * 4 + 1]], table[Data[i * 4 + 2]], Data[i * 4 + 3]);
            }
        }
    }

    /// <summary>
    /// Data format of an image or of a vertex element in a Layout.
    /// </summary>
    public enum Format
    {
        Rgba32,
        Single,
        Vector2,
        Vector3,
        Vector4,
        Short4,
        Int32,
    }
}
