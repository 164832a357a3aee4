/*
 * Holds one camera stroke as two end points, each with a tangent, and samples points on it by
 * passing a 0 to 1 amount to Helper.Hermite.
 */
using System.Linq;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    public struct CameraStroke
    {
        public Vector3 Position1;
        public Vector3 Tangent1;
        public Vector3 Position2;
        public Vector3 Tangent2;

        /// <summary>
        /// ストロークを、線形の比率に従って評価する。
        /// </summary>
        /// <param name="amount">0 から 1 の比率。</param>
        /// <returns>評価値。</returns>
        public Vector3 Evaluate(float amount)
        {
            var result = new Vector3();
            // The four fields are passed by ref, and Helper.Hermite writes the sampled point into
            // result.
            Helper.Hermite(ref Position1, ref Tangent1, ref Position2, ref Tangent2, amount, ref result);
            return result;
        }

        public Vector3 this[float amount] => Evaluate(amount);

        /// <summary>
        /// ストロークを、指定された回数分評価する。
        /// </summary>
        /// <param name="count">評価する回数。</param>
        /// <param name="minAmount">始点の比率。</param>
        /// <param name="maxAmount">終点の比率。</param>
        /// <returns><paramref name="count"/> 件の評価値</returns>
        public System.Collections.Generic.IEnumerable<Vector3> ToPoints(int count, float minAmount = 0, float maxAmount = 1)
        {
            // Spaces count amounts evenly from minAmount to maxAmount. For example, count 3 over 0
            // to 1 gives scale 0.5 and amounts 0, 0.5 and 1. The points are computed lazily while
            // the sequence is enumerated, and they come from a copy of this stroke.
            var scale = 1.0f / (count - 1);
            return Enumerable.Repeat(this, count).Select((i, index) => i.Evaluate(Mathf.Lerp(minAmount, maxAmount, scale * index)));
        }
    }
}
