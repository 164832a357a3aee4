/*
 * Samples easing curves defined by two byte control points, and groups four of these curves for X,
 * Y and Z translation and for rotation. Sample treats each curve as a cubic Bézier from (0,0) to
 * (1,1). It finds the t where x(t) equals amount by Newton iteration, then evaluates y at that t.
 */
using UnityEngine;

namespace Cyvanix.Dornetro
{
    public class SingleCurve
    {
        byte x0;
        byte y0;
		byte x1;
        byte y1;

        /// <summary>
        /// Each byte control value is divided by Range, so 0..127 maps to 0..1. Bytes above 127
        /// give control coordinates greater than 1.
        /// </summary>
        private const int Range = 127;
        private const int Division = 3;
        private const float DivisionRange = 1f / Range;

        public byte X0 { get { return x0; } set { x0 = value; } }
        public byte Y0 { get { return y0; } set { y0 = value; } }
        public byte X1 { get { return x1; } set { x1 = value; } }
        public byte Y1 { get { return y1; } set { y1 = value; } }

        public SingleCurve(byte x0, byte y0, byte x1, byte y1)
        {
            this.x0 = x0;
            this.y0 = y0;
            this.x1 = x1;
            this.y1 = y1;
        }

        public float Sample(float amount)
        {
            var t = amount;
            // coefficient_b and coefficient_c are three times the x of the first and second
            // control points, giving x(t) = (1+b−c)t³ + (c−2b)t² + bt. For example, X0 = 20 gives
            // b = 20·3/127 ≈ 0.472.
            var coefficient_b = X0 * Division * DivisionRange;
            var coefficient_c = X1 * Division * DivisionRange;
    
            // Newton steps start from t = amount. They stop once x(t) is within 0.0001 of amount,
            // or when the derivative is exactly zero.
            while (true)
            {
                var t2 = t * t;
                var x = (1 + coefficient_b - coefficient_c) * t2 * t + (coefficient_c - (coefficient_b + coefficient_b)) * t2 + coefficient_b * t - amount;
    
                if (Mathf.Abs(x) < 0.0001f) { break; }
    
                var dx = 3 * (1 + coefficient_b - coefficient_c) * t2 + 2 * (coefficient_c - (coefficient_b + coefficient_b)) * t + coefficient_b;

                if (dx == 0) { break; }
    
                t -= x / dx;
            }

            // The same polynomial built from the Y control values gives the output at the solved
            // t.
            var coefficient_b2 = Y0 * Division * DivisionRange;
            var coefficient_c2 = Y1 * Division * DivisionRange;
            var tSquared = t * t;

            return (1 + coefficient_b2 - coefficient_c2) * tSquared * t + (coefficient_c2 - (coefficient_b2 + coefficient_b2)) * tSquared + coefficient_b2 * t;
        }
    }

    public class CurveQuad
    {
        public SingleCurve XTranslation { get; set; }
        public SingleCurve YTranslation { get; set; }
        public SingleCurve ZTranslation { get; set; }
        public SingleCurve Rotation { get; set; }

        /// <summary>
        /// The control points (20/127, 20/127) and (107/127, 107/127) lie on the diagonal, so the x
        /// and y polynomials match and Sample returns about amount itself.
        /// </summary>
        public static readonly CurveQuad Default = new CurveQuad
        {
            XTranslation = new SingleCurve(20, 20, 107, 107),
            YTranslation = new SingleCurve(20, 20, 107, 107),
            ZTranslation = new SingleCurve(20, 20, 107, 107),
            Rotation = new SingleCurve(20, 20, 107, 107),
        };
    }
}
