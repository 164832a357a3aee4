/*
 * Represents rigid motions as dual quaternions over Unity quaternions, with private Hamilton
 * product, add and scale helpers doing all the arithmetic. The constructors store Dual as half of
 * the position times the rotation, and Translation recovers the position as twice Dual times the
 * conjugate of Real. Multiply composes two motions and Invert undoes one. Slerp splits both inputs
 * into rotation and translation, blends each, and rebuilds the result. Matrix conversion is
 * delegated to QuaternionHelper and Helper.
 */
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Rigid transform as a unit dual quaternion: Real is the rotation, Dual is half the
    /// translation times the rotation. Multiply(a, b) applies b first, then a.
    /// </summary>
    public struct DualQuaternion
    {
        public Quaternion Real;
        public Quaternion Dual;

        /// <summary>
        /// A zero dual part means Translation of Identity yields (0,0,0).
        /// </summary>
        public static readonly DualQuaternion Identity = new DualQuaternion { Real = new Quaternion(0, 0, 0, 1), Dual = new Quaternion(0, 0, 0, 0) };

        public static DualQuaternion CreateFromRotationPosition(Quaternion rotation, Vector3 position)
        {
            // Example: position (2,0,0) with identity rotation gives Dual =
            // 0.5·(2,0,0,0)·(0,0,0,1) = (1,0,0,0), and Translation turns that back into (2,0,0).
            return new DualQuaternion { Real = rotation, Dual = Scale(Product(new Quaternion(position.x, position.y, position.z, 0), rotation), 0.5f) };
        }

        public static DualQuaternion CreateFromPosition(Vector3 position)
        {
            return CreateFromRotationPosition(Identity.Real, position);
        }

        public static DualQuaternion CreateFromRotation(Quaternion rotation)
        {
            // A zero dual part means no translation, whatever the rotation.
            return new DualQuaternion { Real = rotation, Dual = Identity.Dual };
        }

        /// <summary>
        /// Reads the rotation and the translation (m30..m32) of a row-vector matrix.
        /// </summary>
        public static DualQuaternion CreateFromMatrix(Matrix4x4 matrix)
        {
            Quaternion rotation;
            QuaternionHelper.CreateFromRotationMatrix(ref matrix, out rotation);
            return CreateFromRotationPosition(rotation, matrix.Translation());
        }

        /// <summary>
        /// Row-vector matrix: rotation in the upper 3x3, translation in m30..m32.
        /// </summary>
        public Matrix4x4 AsMatrix
        {
            get
            {
                Matrix4x4 result;
                Helper.CreateMatrixFromDualQuaternion(ref this, out result);
                return result;
            }
        }

        public static void Multiply(ref DualQuaternion a, ref DualQuaternion b, out DualQuaternion result)
        {
            // The composed translation is a's rotation applied to b's translation, plus a's
            // translation. Example: a = position (1,0,0) and b = position (0,2,0) give (1,2,0).
            var real = Product(a.Real, b.Real);
            var dual = Add(Product(a.Real, b.Dual), Product(a.Dual, b.Real));
            result.Real = real;
            result.Dual = dual;
        }

        public static DualQuaternion operator *(DualQuaternion a, DualQuaternion b)
        {
            DualQuaternion result;
            Multiply(ref a, ref b, out result);
            return result;
        }

        public static void Invert(ref DualQuaternion value, out DualQuaternion result)
        {
            // n is Real's squared length, 1 for a unit rotation. Dividing the conjugate by n also
            // inverts a scaled Real, while a zero Real makes 1/n infinite.
            var n = value.Real.x * value.Real.x + value.Real.y * value.Real.y + value.Real.z * value.Real.z + value.Real.w * value.Real.w;
            var real = Scale(new Quaternion(-value.Real.x, -value.Real.y, -value.Real.z, value.Real.w), 1 / n);
            // Dual becomes −(R⁻¹·Dual·R⁻¹), which is half the inverse translation times the
            // inverse rotation. Example: translation (2,0,0) with no rotation inverts to
            // translation (−2,0,0).
            result.Dual = Scale(Product(Product(real, value.Dual), real), -1);
            result.Real = real;
        }

        /// <summary>
        /// Rotation by spherical interpolation, translation by linear interpolation; amount 0 gives a,
        /// 1 gives b.
        /// </summary>
        public static void Slerp(ref DualQuaternion a, ref DualQuaternion b, float amount, out DualQuaternion result)
        {
            var ta = Translation(ref a);
            var tb = Translation(ref b);
            // The translations move on a straight line instead of blending the dual parts.
            // Example: amount 0.5 between positions (0,0,0) and (2,0,0) gives (1,0,0), whatever
            // the rotations.
            result = CreateFromRotationPosition(Quaternion.Slerp(a.Real, b.Real, amount), ta + (tb - ta) * amount);
        }

        /// <summary>
        /// The translation, 2·Dual·conjugate(Real).
        /// </summary>
        internal static Vector3 Translation(ref DualQuaternion value)
        {
            var t = Product(value.Dual, new Quaternion(-value.Real.x, -value.Real.y, -value.Real.z, value.Real.w));
            // Only the vector part is kept; t.w is dropped, and it is zero whenever Real and Dual
            // are orthogonal, as in a unit dual quaternion.
            return new Vector3(t.x * 2, t.y * 2, t.z * 2);
        }

        static Quaternion Product(Quaternion a, Quaternion b)
        {
            // Hamilton product a·b; when used as a rotation, b's part acts first.
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        static Quaternion Add(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
        }

        static Quaternion Scale(Quaternion a, float s)
        {
            return new Quaternion(a.x * s, a.y * s, a.z * s, a.w * s);
        }
    }
}
