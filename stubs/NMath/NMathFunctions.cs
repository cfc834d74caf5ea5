// Stand-in for the numerics library (CenterSpace.NMath.Core): elementary functions.
using System;

namespace CenterSpace.NMath.Core
{
    /// <summary>
    /// Elementary functions in single and double precision.
    /// </summary>
    public static class NMathFunctions
    {
        /// <summary>Absolute value of a single-precision number.</summary>
        public static readonly Func<float, float> FloatAbsFunction = Math.Abs;

        #region Single precision

        /// <summary>Square root.</summary>
        public static float Sqrt(float x)
        {
            return (float)Math.Sqrt(x);
        }

        /// <summary>Base-10 logarithm.</summary>
        public static float Log10(float x)
        {
            return (float)Math.Log10(x);
        }

        /// <summary>Angle of the point (x, y) in radians.</summary>
        public static float Atan2(float y, float x)
        {
            return (float)Math.Atan2(y, x);
        }

        /// <summary>Sine.</summary>
        public static float Sin(float x)
        {
            return (float)Math.Sin(x);
        }

        /// <summary>Cosine.</summary>
        public static float Cos(float x)
        {
            return (float)Math.Cos(x);
        }

        /// <summary>Phase angle of a complex number in radians.</summary>
        public static float Arg(FloatComplex c)
        {
            return (float)Math.Atan2(c.Imag, c.Real);
        }

        #endregion

        #region Double precision

        /// <summary>Base-10 logarithm.</summary>
        public static double Log10(double x)
        {
            return Math.Log10(x);
        }

        #endregion
    }
}
