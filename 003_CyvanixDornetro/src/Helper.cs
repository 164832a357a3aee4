using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Math in the row-vector layout of the documents (translation in m30..m32), list and text
    /// helpers, and the XML attribute helpers of the registry and settings files.
    /// </summary>
    public static partial class Helper
    {
        #region Math

        public static float Clamp(this float value, float min, float max)
        {
            value = (value > max) ? max : value;
            return (value < min) ? min : value;
        }

        public static int Clamp(this int value, int min, int max)
        {
            value = (value > max) ? max : value;
            return (value < min) ? min : value;
        }

        public static float Lerp(this float value1, float value2, float amount)
        {
            return value1 + (value2 - value1) * amount;
        }

        public static float ToDegrees(float radians)
        {
            return radians * (180f / Mathf.PI);
        }

        public static float ToRadians(float degrees)
        {
            return degrees * Mathf.Deg2Rad;
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            var temp = a;
            a = b;
            b = temp;
        }

        public static bool HasInRange<T>(this List<T> list, int index)
        {
            return index >= 0 && index < list.Count;
        }

        /// <summary>
        /// Maps value from [min, max] onto [0, 1] with the smooth 3t²-2t³ curve, flat outside.
        /// </summary>
        public static float SmoothStep2(float min, float max, float value)
        {
            var t = Clamp((value - min) / (max - min), 0f, 1f);
            return t * t * (3f - 2f * t);
        }

        /// <summary>
        /// 1/√(x²+y²+z²), the factor that normalises the vector; NaN for the zero vector.
        /// </summary>
        public static float ReciprocalLength(float x, float y, float z)
        {
            var lengthSquared = x * x + y * y + z * z;
            return lengthSquared > 0 ? 1f / (float)Math.Sqrt(lengthSquared) : float.NaN;
        }

        public static void Distance(ref Vector3 a, ref Vector3 b, out float result)
        {
            result = (a - b).magnitude;
        }

        public static void Subtract(ref Vector3 a, ref Vector3 b, out Vector3 result)
        {
            result = new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static void Add(ref Vector3 a, ref Vector3 b, out Vector3 result)
        {
            result = new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static void Multiply(ref Vector3 a, float scale, out Vector3 result)
        {
            result = new Vector3(a.x * scale, a.y * scale, a.z * scale);
        }

        public static void CatmullRom(ref Vector3 value1, ref Vector3 value2, ref Vector3 value3, ref Vector3 value4, float amount, out Vector3 result)
        {
            var a2 = amount * amount;
            var a3 = a2 * amount;
            result = 0.5f * (2f * value2 + (value3 - value1) * amount + (2f * value1 - 5f * value2 + 4f * value3 - value4) * a2 + (3f * value2 - value1 - 3f * value3 + value4) * a3);
        }

        public static void Hermite(ref Vector3 value1, ref Vector3 tangent1, ref Vector3 value2, ref Vector3 tangent2, float amount, ref Vector3 result)
        {
            var a2 = amount * amount;
            var a3 = a2 * amount;
            result = (2f * a3 - 3f * a2 + 1f) * value1 + (-2f * a3 + 3f * a2) * value2 + (a3 - 2f * a2 + amount) * tangent1 + (a3 - a2) * tangent2;
        }

        /// <summary>
        /// Translation row of a row-vector matrix.
        /// </summary>
        public static Vector3 Translation(this Matrix4x4 matrix)
        {
            return new Vector3(matrix.m30, matrix.m31, matrix.m32);
        }

        /// <summary>
        /// Arguments in row order: m11 is m00, m14 is m03, m41 is m30.
        /// </summary>
        public static Matrix4x4 CreateMatrix(
            float m11, float m12, float m13, float m14,
            float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34,
            float m41, float m42, float m43, float m44)
        {
            var result = new Matrix4x4();
            result.m00 = m11; result.m01 = m12; result.m02 = m13; result.m03 = m14;
            result.m10 = m21; result.m11 = m22; result.m12 = m23; result.m13 = m24;
            result.m20 = m31; result.m21 = m32; result.m22 = m33; result.m23 = m34;
            result.m30 = m41; result.m31 = m42; result.m32 = m43; result.m33 = m44;
            return result;
        }

        public static void CreateMatrixFromDualQuaternion(ref DualQuaternion value, out Matrix4x4 result)
        {
            var q = value.Real;
            var t = DualQuaternion.Translation(ref value);
            result = CreateMatrix(
                1f - 2f * (q.y * q.y + q.z * q.z), 2f * (q.x * q.y + q.z * q.w), 2f * (q.x * q.z - q.y * q.w), 0,
                2f * (q.x * q.y - q.z * q.w), 1f - 2f * (q.x * q.x + q.z * q.z), 2f * (q.y * q.z + q.x * q.w), 0,
                2f * (q.x * q.z + q.y * q.w), 2f * (q.y * q.z - q.x * q.w), 1f - 2f * (q.x * q.x + q.y * q.y), 0,
                t.x, t.y, t.z, 1);
        }

        /// <summary>
        /// Axis and angle in radians of a unit rotation; the identity gives axis zero, angle 0.
        /// </summary>
        public static void GetAxisAngle(ref Quaternion rotation, out Vector3 axis, out float angle)
        {
            var w = Clamp(rotation.w, -1f, 1f);
            angle = 2f * (float)Math.Acos(w);
            var s = (float)Math.Sqrt(1f - w * w);
            axis = s > 1e-6f ? new Vector3(rotation.x / s, rotation.y / s, rotation.z / s) : Vector3Helper.Zero;
        }

        #endregion

        #region Collections and text

        /// <summary>
        /// Deep copy: new morphs with new vertex lists.
        /// </summary>
        public static IEnumerable<Morph> Clone(this IEnumerable<Morph> morphs)
        {
            return morphs.Select(morph => new Morph
            {
                Names = morph.Names,
                Style = morph.Style,
                Weight = morph.Weight,
                Vertices = morph.Vertices.Select(vertex => new MorphVertex { Index = vertex.Index, Position = vertex.Position.Value }).ToList(),
            }).ToList();
        }

        /// <summary>
        /// Replaces the image with the same name, or adds it.
        /// </summary>
        public static void Merge(ObservableCollection<Image> images, Image image)
        {
            var index = images.FindIndex(i => i.Name == image.Name);
            if (index >= 0)
            {
                images[index] = image;
            }
            else
            {
                images.Add(image);
            }
        }

        /// <summary>
        /// The image of that name; null for no list or no name.
        /// </summary>
        public static Image Find(ObservableCollection<Image> images, string name)
        {
            if (images == null || string.IsNullOrEmpty(name))
            {
                return null;
            }
            return images.Find(i => i.Name == name);
        }

        /// <summary>
        /// Index of the image named "thumbnail" (any case, any extension), or -1.
        /// </summary>
        public static int FindThumbnailIndex(ObservableCollection<Image> images)
        {
            return images.FindIndex(i => i.Name != null && string.Equals(Path.GetFileNameWithoutExtension(i.Name), "thumbnail", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Joins with ',' and no quoting, the form DecodeCsvElements reads.
        /// </summary>
        public static string ToSimpleCsv(IEnumerable<string> items)
        {
            return string.Join(",", items.ToArray());
        }

        /// <summary>
        /// Makes Keywords name exactly the gender keyword of Gender (none for Gender.None), keeping
        /// the list sorted.
        /// </summary>
        public static void FixGenderKeyword(Tag tag)
        {
            var genders = new[] { Gender.Male, Gender.Female, Gender.Both }.Select(i => i.ToCsv()).ToArray();
            var keywords = tag.Keywords.DecodeCsvElements().Where(i => !genders.Contains(i));
            if (tag.Gender != Gender.None)
            {
                keywords = keywords.Concat(new[] { tag.Gender.ToCsv() });
            }
            tag.Keywords = ToSimpleCsv(keywords.Distinct().OrderBy(i => i));
        }

        #endregion

        #region XML

        static string Attribute(XmlElement element, string name)
        {
            return element.HasAttribute(name) ? element.GetAttribute(name) : null;
        }

        public static string ReadString(this XmlElement element, string name)
        {
            return Attribute(element, name);
        }

        /// <summary>
        /// A missing or unreadable Id gives a new Guid when asked, otherwise Guid.Empty.
        /// </summary>
        public static Guid ReadGuid(this XmlElement element, string name, bool createNewGuidIfNotExists)
        {
            Guid result;
            if (Guid.TryParse(Attribute(element, name), out result))
            {
                return result;
            }
            return createNewGuidIfNotExists ? Guid.NewGuid() : Guid.Empty;
        }

        public static bool ReadBoolean(this XmlElement element, string name, bool defaultValue)
        {
            bool result;
            return bool.TryParse(Attribute(element, name), out result) ? result : defaultValue;
        }

        /// <summary>
        /// An enum value by name (any case).
        /// </summary>
        public static T Read<T>(this XmlElement element, string name, T defaultValue) where T : struct
        {
            T result;
            return Enum.TryParse(Attribute(element, name), true, out result) ? result : defaultValue;
        }

        /// <summary>
        /// Reads the ticks AppendAttribute(long) writes; missing gives DateTime.MinValue.
        /// </summary>
        public static DateTime ReadDateTime(this XmlElement element, string name)
        {
            long ticks;
            return long.TryParse(Attribute(element, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks) ? new DateTime(ticks) : DateTime.MinValue;
        }

        public static int ReadInt32(this XmlElement element, string name, int defaultValue)
        {
            int result;
            return int.TryParse(Attribute(element, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static Version ReadVersion(this XmlElement element, string name, Version defaultValue)
        {
            Version result;
            return Version.TryParse(Attribute(element, name), out result) ? result : defaultValue;
        }

        /// <summary>
        /// Appends a new element to a document or element.
        /// </summary>
        public static XmlElement AppendChild(this XmlNode parent, string name)
        {
            var document = parent as XmlDocument ?? parent.OwnerDocument;
            return (XmlElement)parent.AppendChild(document.CreateElement(name));
        }

        /// <summary>
        /// A null value writes no attribute, so ReadString gives null back.
        /// </summary>
        public static void AppendAttribute(this XmlElement element, string name, string value)
        {
            if (value != null)
            {
                element.SetAttribute(name, value);
            }
        }

        public static void AppendAttribute(this XmlElement element, string name, bool value)
        {
            element.SetAttribute(name, value.ToString());
        }

        public static void AppendAttribute(this XmlElement element, string name, long value)
        {
            element.SetAttribute(name, value.ToString(CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
