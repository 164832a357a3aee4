/*
 * Constant vectors and a quaternion, plus matrix and quaternion builders on Unity types. Most
 * methods wrap Unity calls (TRS, inverse, AngleAxis). CreateLookAt and CreateFromRotationMatrix
 * compute their results by hand, with CreateLookAt relying on Helper.ReciprocalLength and
 * Helper.CreateMatrix.
 */
using System;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    public static class Vector2Helper
    {
        public static readonly Vector2 Zero = default(Vector2);
    }

    public static class Vector3Helper
    {
        public static readonly Vector3 UnitX = new Vector3(1, 0, 0);
        public static readonly Vector3 UnitY = new Vector3(0, 1, 0);
        public static readonly Vector3 UnitZ = new Vector3(0, 0, 1);
        public static readonly Vector3 Zero = default(Vector3);
        public static readonly Vector3 One = new Vector3(1, 1, 1);
        public static readonly Vector3 Up = new Vector3(0, 1, 0);
    }

    public static class Vector4Helper
    {
        public static readonly Vector4 Zero = default(Vector4);
        public static readonly Vector4 One = new Vector4(1, 1, 1, 1);
    }

    public static class MatrixHelper
    {
        public static void CreateFromQuaternion(ref Quaternion rotation, out Matrix4x4 result)
        {
            // Rotation only, with zero translation and unit scale.
            result = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);
        }

        public static void Invert(ref Matrix4x4 value, out Matrix4x4 result)
        {
            result = value.inverse;
        }

        /// <summary>
        /// Builds an orthonormal view basis: backward is the normalized position minus target,
        /// right is up × backward, and up is recomputed as backward × right. A NaN reciprocal
        /// length is treated as a zero-length vector and replaced by a fixed axis. Example:
        /// position (0,0,5), target at the origin and up (0,1,0) give right (1,0,0), up (0,1,0),
        /// backward (0,0,1) and translation terms (0,0,-5).
        /// </summary>
        public static void CreateLookAt(ref Vector3 cameraPosition, ref Vector3 cameraTarget, ref Vector3 cameraUpVector, out Matrix4x4 result)
        {
            var x0 = cameraPosition.x;
            var y0 = cameraPosition.y;
            var z0 = cameraPosition.z;

            var x2 = x0 - cameraTarget.x;
            var y2 = y0 - cameraTarget.y;
            var z2 = z0 - cameraTarget.z;
            var backwardScale = Helper.ReciprocalLength(x2, y2, z2);

            // A position equal to the target falls back to backward (0,0,-1).
            if (float.IsNaN(backwardScale))
            {
                x2 = 0;
                y2 = 0;
                z2 = -1;
            }
            else
            {
                x2 *= backwardScale;
                y2 *= backwardScale;
                z2 *= backwardScale;
            }

            var x1 = cameraUpVector.x;
            var y1 = cameraUpVector.y;
            var z1 = cameraUpVector.z;
            var upScale = Helper.ReciprocalLength(x1, y1, z1);

            if (float.IsNaN(upScale))
            {
                x1 = 0;
                y1 = 1;
                z1 = 0;
            }
            else
            {
                x1 *= upScale;
                y1 *= upScale;
                z1 *= upScale;
            }

            var x = y1*z2 - z1*y2;
            var y = z1*x2 - x1*z2;
            var z = x1*y2 - y1*x2;
            var rightScale = Helper.ReciprocalLength(x, y, z);

            // An up vector parallel to backward gives a zero cross product, and right then falls
            // back to (1,0,0).
            if (float.IsNaN(rightScale))
            {
                x = 1;
                y = 0;
                z = 0;
            }
            else
            {
                x *= rightScale;
                y *= rightScale;
                z *= rightScale;
            }

            x1 = y2*z - z2*y;
            y1 = z2*x - x2*z;
            z1 = x2*y - y2*x;
            // When right and backward are perpendicular unit vectors, this cross product already
            // has length 1, and the scale only trims rounding.
            upScale = Helper.ReciprocalLength(x1, y1, z1);

            x1 *= upScale;
            y1 *= upScale;
            z1 *= upScale;

            // The last four arguments hold the translation: minus the dot product of the camera
            // position with each axis.
            result = Helper.CreateMatrix(
                x, x1, x2, 0,
                y, y1, y2, 0,
                z, z1, z2, 0,
                (-x0*x - y0*y - z0*z), (-x0*x1 - y0*y1 - z0*z1), (-x0*x2 - y0*y2 - z0*z2), 1
                );
        }
    }

    public static class QuaternionHelper
    {
        public static readonly Quaternion Identity = new Quaternion(0, 0, 0, 1);

        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle)
        {
            Quaternion result;
            CreateFromAxisAngle(ref axis, angle, out result);
            return result;
        }

        public static void CreateFromAxisAngle(ref Vector3 axis, float angle, out Quaternion result)
        {
            // angle is in radians and is converted to the degrees AngleAxis expects.
            result = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis);
        }

        public static void CreateFromRotationMatrix(ref Matrix4x4 matrix, out Quaternion result)
        {
            var m00 = matrix.m00;
            var m01 = matrix.m01;
            var m02 = matrix.m02;
            var m10 = matrix.m10;
            var m11 = matrix.m11;
            var m12 = matrix.m12;
            var m20 = matrix.m20;
            var m21 = matrix.m21;
            var m22 = matrix.m22;

            var onePlusM00 = 1 + m00;
            var oneMinusM00 = 1 - m00;
            var m11PlusM22 = m11 + m22;
            var m11MinusM22 = m11 - m22;

            // Each component's magnitude comes from the diagonal, for example w =
            // sqrt(1+m00+m11+m22)/2, and Max(0) stops rounding from giving a negative square-root
            // argument. w is never negative. The identity matrix gives (0,0,0,1).
            result.w = Mathf.Sqrt(Mathf.Max(0f, onePlusM00 + m11PlusM22))*0.5f;
            // The x, y and z signs come from off-diagonal differences; Math.Sign returns 0 when
            // the two terms are equal, which zeroes that component.
            result.x = Mathf.Sqrt(Mathf.Max(0f, onePlusM00 - m11PlusM22))*0.5f*Math.Sign(m12 - m21);
            result.y = Mathf.Sqrt(Mathf.Max(0f, oneMinusM00 + m11MinusM22))*0.5f*Math.Sign(m20 - m02);
            result.z = Mathf.Sqrt(Mathf.Max(0f, oneMinusM00 - m11MinusM22))*0.5f*Math.Sign(m01 - m10);
        }
    }
}
