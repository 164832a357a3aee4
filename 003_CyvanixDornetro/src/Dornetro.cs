using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Ionic.Zip;
using System.Xml.Serialization;
using System.Diagnostics;
using Debug=UnityEngine.Debug;

/// <summary>
/// Observable data collection.
/// </summary>
/// <typeparam name="T">Type of an item.</typeparam>
public class ObservableCollection<T> : System.Collections.Generic.List<T>
{
}
namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Item metadata. The string properties hold '|'-joined keyword lists in alphabetical order.
    /// </summary>
    public class Tag
    {
        /// <summary>
        /// Semantic pitches, keywords connected with '|' and alphabetical order.
        /// </summary>
        public string Semantics { get; set; }

        /// <summary>
        /// Active keywords connected with '|' and alphabetical order.
        /// Do not set when making the Tag from semantic pitches.
        /// Set when making the query of SearchFolders().
        /// </summary>
        public string Keywords { get; set; }

        /// <summary>
        /// Keywords for search, connected with '|' and alphabetical order.
        /// This does not search for Keywords.
        /// </summary>
        public string SearchKeywords { get; set; }

        /// <summary>
        /// Gender of the tag. If gender contains Male, it shows in the search with female filter.
        /// </summary>
        public Gender Gender { get; set; }

        /// <summary>
        /// Required charisma to equip.
        /// </summary>
        public int Charisma { get; set; }

        /// <summary>
        /// Required charisma to get.
        /// </summary>
        public int CharismaRequiredToGet { get; set; }

        /// <summary>
        /// Distribution channels of item.
        /// </summary>
        public DistributionChannels DistributionChannels { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Tag"/> class.
        /// </summary>
        public Tag()
        {
            // By default both genders are allowed. CharismaRequiredToGet starts at int.MinValue,
            // below every other int value. DistributionChannels is never null after construction
            // and starts with every flag false.
            this.Gender = Gender.Both;
            this.CharismaRequiredToGet = int.MinValue;
            this.DistributionChannels = new DistributionChannels();
        }
    }

    /// <summary>
    /// Query for folder search.
    /// </summary>
    public class FolderQuery
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="FolderQuery"/> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool Enabled { get; set; }

        /// <summary>
        /// Includes keywords, connected with '|' and alphabetical order.
        /// Used to search folders.
        /// </summary>
        public string Keywords { get; set; }

        /// <summary>
        /// Excludes keywords, connected with '|' and alphabetical order.
        /// This property not equals to having keywords flipped.
        /// </summary>
        public string ExcludingKeywords { get; set; }

        /// <summary>
        /// Includes keywords for search.
        /// </summary>
        public string SearchKeywords { get; set; }

        /// <summary>
        /// Excludes keywords for search.
        /// </summary>
        public string ExcludingSearchKeywords { get; set; }
    }

    /// <summary>
    /// Distribution channels.
    /// </summary>
    public class DistributionChannels
    {
        /// <summary>
        /// Gets or sets a value indicating whether item is included by Starter distribution channel, the default item of the account.
        /// </summary>
        public bool Starter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether item is included by Marketplace.
        /// </summary>
        public bool Marketplace { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether item is included by Local Marketplace.
        /// </summary>
        public bool LocalMarketplace { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether item is included by Official Gift.
        /// </summary>
        public bool OfficialGift { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether item is included by Composite.
        /// </summary>
        public bool Composite { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether item is included by Random.
        /// </summary>
        public bool Random { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether item is included by Developers Game.
        /// </summary>
        public bool DevelopersGame { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether clothe is included by Realistic.
        /// </summary>
        public bool Realistic { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether clothe is included by unlocked by checked in.
        /// </summary>
        public bool UnlockedByCheckedIn { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether clothe is included by unlocked by quest completed.
        /// </summary>
        public bool UnlockedByQuestCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether clothe is included by Charisma.
        /// </summary>
        public bool UnlockedByCharisma { get; set; }
    }

    /// <summary>
    /// Times a using block. The clock starts in the constructor, and Dispose logs the elapsed
    /// milliseconds through Debug.Log. A null name is logged as empty text. A second Dispose logs
    /// again, because the stopwatch is never reset.
    /// </summary>
    public sealed class Benchmark : IDisposable
    {
        public readonly string Name;
        public readonly Stopwatch Stopwatch;

        public Benchmark(string name = null)
        {
            this.Name = name;
            this.Stopwatch = new Stopwatch();
            Stopwatch.Start();
        }

        public void Dispose()
        {
            Stopwatch.Stop();
            AvatarSetting.Log(String.Format("{0}: {1} ms", this.Name, Stopwatch.ElapsedMilliseconds));
        }
    }

    /// <summary>
    /// Has the same constructor and Dispose shape as Benchmark but does nothing. A using block can
    /// switch between the two by changing only the type. Being a struct, it needs no heap
    /// allocation.
    /// </summary>
    public struct BenchmarkVoid : IDisposable
    {
        public BenchmarkVoid(string name = null)
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Class wrapper around a Unity struct so the value can be shared and edited in place.
    /// XmlSerializer writes only the Value field; the component properties are [XmlIgnore] so
    /// nothing is written twice.
    /// </summary>
    public class RefVector2
    {
        public Vector2 Value;

        [XmlIgnore]
        public float X { get { return Value.x; } set { Value.x = value; } }
        [XmlIgnore]
        public float Y { get { return Value.y; } set { Value.y = value; } }

        /// <summary>
        /// Converting a null wrapper throws NullReferenceException. Converting the other way always
        /// creates a new wrapper, so two conversions of one vector do not share state.
        /// </summary>
        public static implicit operator Vector2(RefVector2 value) { return value.Value; }
        public static implicit operator RefVector2(Vector2 value) { return new RefVector2 { Value = value }; }
    }

    public class RefVector3
    {
        public Vector3 Value;

        [XmlIgnore]
        public float X { get { return Value.x; } set { Value.x = value; } }
        [XmlIgnore]
        public float Y { get { return Value.y; } set { Value.y = value; } }
        [XmlIgnore]
        public float Z { get { return Value.z; } set { Value.z = value; } }

        public static implicit operator Vector3(RefVector3 value) { return value.Value; }
        public static implicit operator RefVector3(Vector3 value) { return new RefVector3 { Value = value }; }
    }

    public class RefDualQuaternion
    {
        public DualQuaternion Value;

        [XmlIgnore]
        public float RX { get { return Value.Real.x; } set { Value.Real.x = value; } }
        [XmlIgnore]
        public float RY { get { return Value.Real.y; } set { Value.Real.y = value; } }
        [XmlIgnore]
        public float RZ { get { return Value.Real.z; } set { Value.Real.z = value; } }
        [XmlIgnore]
        public float RW { get { return Value.Real.w; } set { Value.Real.w = value; } }
        [XmlIgnore]
        public float DX { get { return Value.Dual.x; } set { Value.Dual.x = value; } }
        [XmlIgnore]
        public float DY { get { return Value.Dual.y; } set { Value.Dual.y = value; } }
        [XmlIgnore]
        public float DZ { get { return Value.Dual.z; } set { Value.Dual.z = value; } }
        [XmlIgnore]
        public float DW { get { return Value.Dual.w; } set { Value.Dual.w = value; } }

        /// <summary>
        /// Position is read from the matrix built from the dual quaternion. The setter keeps the
        /// current rotation (Real) and rebuilds Value with the new translation.
        /// </summary>
        [XmlIgnore]
        public Vector3 Position
        {
            get
            {
                Matrix4x4 matrix;
                Helper.CreateMatrixFromDualQuaternion(ref Value, out matrix);
                return Helper.Translation(matrix);
            }
            set
            {
                this.Value = DualQuaternion.CreateFromRotationPosition(this.Value.Real, value);
            }
        }
        [XmlIgnore]
        public Vector3 Rotation
        {
            // Returns the rotation as an axis-angle vector: the unit axis scaled by the angle in
            // radians. The angle is 2·acos(w); w = 0.7071 gives 1.5708 (90°). For the identity
            // rotation the axis is zero, so the result is zero.
            get
            {
                var axis = new Vector3(Value.Real.x, Value.Real.y, Value.Real.z);
                if (Helper.LengthSquared(axis) > 0)
                {
                    axis.Normalize();
                }
                // Clamping keeps rounding drift such as w = 1.0000001 inside acos's domain, which
                // would otherwise yield NaN.
                var angle = (float)Math.Acos(Helper.Clamp(Value.Real.w, -1, 1)) * 2;

                axis = axis * angle;
                return axis;
            }
            set
            {
                // The vector's length is the angle. A zero vector is left unnormalised and gives
                // angle 0. Position is read before Value is replaced, so the translation survives
                // the change.
                var angle = Helper.Length(value);
                if (angle > 0)
                {
                    value.Normalize();
                }

                this.Value = DualQuaternion.CreateFromRotationPosition(QuaternionHelper.CreateFromAxisAngle(value, angle), this.Position);
            }
        }
        /// <summary>
        /// Each component setter reads the whole value, changes one part and writes it back, a full
        /// conversion each time. Rotation components belong to the axis-angle vector, not Euler
        /// angles, so changing one also changes the total angle.
        /// </summary>
        [XmlIgnore]
        public float PositionX { get { return this.Position.x; } set { var position = this.Position; position.x = value; this.Position = position; } }
        [XmlIgnore]
        public float PositionY { get { return this.Position.y; } set { var position = this.Position; position.y = value; this.Position = position; } }
        [XmlIgnore]
        public float PositionZ { get { return this.Position.z; } set { var position = this.Position; position.z = value; this.Position = position; } }
        [XmlIgnore]
        public float RotationX { get { return this.Rotation.x; } set { var rot = this.Rotation; rot.x = value; this.Rotation = rot; } }
        [XmlIgnore]
        public float RotationY { get { return this.Rotation.y; } set { var rot = this.Rotation; rot.y = value; this.Rotation = rot; } }
        [XmlIgnore]
        public float RotationZ { get { return this.Rotation.z; } set { var rot = this.Rotation; rot.z = value; this.Rotation = rot; } }
        /// <summary>
        /// Degrees are only a view; the stored rotation stays in radians.
        /// </summary>
        [XmlIgnore]
        public float RotationXDegrees { get { return Helper.ToDegrees(this.Rotation.x); } set { var rot = this.Rotation; rot.x = Helper.ToRadians(value); this.Rotation = rot; } }
        [XmlIgnore]
        public float RotationYDegrees { get { return Helper.ToDegrees(this.Rotation.y); } set { var rot = this.Rotation; rot.y = Helper.ToRadians(value); this.Rotation = rot; } }
        [XmlIgnore]
        public float RotationZDegrees { get { return Helper.ToDegrees(this.Rotation.z); } set { var rot = this.Rotation; rot.z = Helper.ToRadians(value); this.Rotation = rot; } }

        public static implicit operator DualQuaternion(RefDualQuaternion value) { return value.Value; }
        public static implicit operator RefDualQuaternion(DualQuaternion value) { return new RefDualQuaternion { Value = value }; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Real part on the first line, dual part on the second, formatted with the current
            // culture.
            return String.Format("{0} {1} {2} {3}\n{4} {5} {6} {7}",
                Value.Real.x, Value.Real.y, Value.Real.z, Value.Real.w,
                Value.Dual.x, Value.Dual.y, Value.Dual.z, Value.Dual.w

                );
        }
    }

    public class RefVector4
    {
        public Vector4 Value;

        [XmlIgnore]
        public float X { get { return Value.x; } set { Value.x = value; } }
        [XmlIgnore]
        public float Y { get { return Value.y; } set { Value.y = value; } }
        [XmlIgnore]
        public float Z { get { return Value.z; } set { Value.z = value; } }
        [XmlIgnore]
        public float W { get { return Value.w; } set { Value.w = value; } }

        public static implicit operator Vector4(RefVector4 value) { return value.Value; }
        public static implicit operator RefVector4(Vector4 value) { return new RefVector4 { Value = value }; }
    }

    public class RefQuaternion
    {
        public Quaternion Value;

        [XmlIgnore]
        public float X { get { return Value.x; } set { Value.x = value; } }
        [XmlIgnore]
        public float Y { get { return Value.y; } set { Value.y = value; } }
        [XmlIgnore]
        public float Z { get { return Value.z; } set { Value.z = value; } }
        [XmlIgnore]
        public float W { get { return Value.w; } set { Value.w = value; } }

        public static implicit operator Quaternion(RefQuaternion value) { return value.Value; }
        public static implicit operator RefQuaternion(Quaternion value) { return new RefQuaternion { Value = value }; }
    }

    /// <summary>
    /// M41..M43 use one-based row and column names for the zero-based fields m30..m32. They lack
    /// [XmlIgnore], so XmlSerializer writes them as well as Value.
    /// </summary>
    public class RefMatrix
    {
        public Matrix4x4 Value;

        public float M41 { get { return Value.m30; } set { Value.m30 = value; } }
        public float M42 { get { return Value.m31; } set { Value.m31 = value; } }
        public float M43 { get { return Value.m32; } set { Value.m32 = value; } }

        public static implicit operator Matrix4x4(RefMatrix value) { return value.Value; }
        public static implicit operator RefMatrix(Matrix4x4 value) { return new RefMatrix { Value = value }; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Prints only the first three columns of each row; the fourth column is left out.
            return String.Format("{0} {1} {2}\n{3} {4} {5}\n{6} {7} {8}\n{9} {10} {11}",
                Value.m00, Value.m01, Value.m02,
                Value.m10, Value.m11, Value.m12,
                Value.m20, Value.m21, Value.m22,
                Value.m30, Value.m31, Value.m32
                );
        }
    }
}
