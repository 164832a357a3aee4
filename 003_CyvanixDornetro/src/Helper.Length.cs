using UnityEngine;

namespace Cyvanix.Dornetro
{
	public static partial class Helper
	{
		/// <summary>
		/// Length of Vector
		/// </summary>
		/// <param name="a">Vector</param>
		/// <returns>Length of given Vector</returns>
		public static float Length(this Vector3 a)
		{
			return a.magnitude;
		}

		/// <summary>
		/// Squared length of given Vector
		/// </summary>
		/// <param name="a">Vector</param>
		/// <returns>Squared length of given Vector</returns>
		public static float LengthSquared(this Vector3 a)
		{
			return a.sqrMagnitude;
		}

		/// <summary>
		/// Squared length of given Quaternion
		/// </summary>
		/// <param name="a">Quaternion</param>
		/// <returns>Squared length of Quaternion</returns>
		public static float LengthSquared(this Quaternion a)
		{
			// Sum of the four squared components, computed directly from the fields; a unit
			// rotation gives 1, so this can be compared with 1 without taking a square root.
			return a.x * a.x + a.y * a.y + a.z * a.z + a.w * a.w;
		}
	}
}
