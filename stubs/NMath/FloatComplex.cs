// Stand-in for the numerics library (CenterSpace.NMath.Core): single-precision complex number.
using System;

namespace CenterSpace.NMath.Core
{
    /// <summary>
    /// Single-precision complex number.
    /// </summary>
    [Serializable]
    public struct FloatComplex
    {
        /// <summary>Real part.</summary>
        public float Real;

        /// <summary>Imaginary part.</summary>
        public float Imag;

        #region Constructors

        /// <summary>Creates a real number.</summary>
        public FloatComplex(float real)
        {
            Real = real;
            Imag = 0f;
        }

        /// <summary>Creates a number from its parts.</summary>
        public FloatComplex(float real, float imag)
        {
            Real = real;
            Imag = imag;
        }

        /// <summary>Creates a number from double-precision parts.</summary>
        public FloatComplex(double real, double imag)
        {
            Real = (float)real;
            Imag = (float)imag;
        }

        #endregion

        #region Methods

        /// <summary>Divides a complex number by a real one.</summary>
        public static FloatComplex Divide(FloatComplex c, float f)
        {
            return c / f;
        }

        /// <summary>Text as (real,imag).</summary>
        public override string ToString()
        {
            return "(" + Real.ToString() + "," + Imag.ToString() + ")";
        }

        #endregion

        #region Operators

        /// <summary>A real number as a complex one.</summary>
        public static implicit operator FloatComplex(float f)
        {
            return new FloatComplex(f);
        }

        /// <summary>Negation.</summary>
        public static FloatComplex operator -(FloatComplex a)
        {
            return new FloatComplex(-a.Real, -a.Imag);
        }

        /// <summary>Sum.</summary>
        public static FloatComplex operator +(FloatComplex a, FloatComplex b)
        {
            return new FloatComplex(a.Real + b.Real, a.Imag + b.Imag);
        }

        /// <summary>Sum with a real number.</summary>
        public static FloatComplex operator +(FloatComplex a, float b)
        {
            return new FloatComplex(a.Real + b, a.Imag);
        }

        /// <summary>Sum with a real number.</summary>
        public static FloatComplex operator +(float a, FloatComplex b)
        {
            return new FloatComplex(a + b.Real, b.Imag);
        }

        /// <summary>Difference.</summary>
        public static FloatComplex operator -(FloatComplex a, FloatComplex b)
        {
            return new FloatComplex(a.Real - b.Real, a.Imag - b.Imag);
        }

        /// <summary>Difference with a real number.</summary>
        public static FloatComplex operator -(FloatComplex a, float b)
        {
            return new FloatComplex(a.Real - b, a.Imag);
        }

        /// <summary>Difference from a real number.</summary>
        public static FloatComplex operator -(float a, FloatComplex b)
        {
            return new FloatComplex(a - b.Real, -b.Imag);
        }

        /// <summary>Product.</summary>
        public static FloatComplex operator *(FloatComplex a, FloatComplex b)
        {
            return new FloatComplex(a.Real * b.Real - a.Imag * b.Imag, a.Real * b.Imag + a.Imag * b.Real);
        }

        /// <summary>Product with a real number.</summary>
        public static FloatComplex operator *(FloatComplex a, float b)
        {
            return new FloatComplex(a.Real * b, a.Imag * b);
        }

        /// <summary>Product with a real number.</summary>
        public static FloatComplex operator *(float a, FloatComplex b)
        {
            return new FloatComplex(a * b.Real, a * b.Imag);
        }

        /// <summary>Quotient.</summary>
        public static FloatComplex operator /(FloatComplex a, FloatComplex b)
        {
            float d = b.Real * b.Real + b.Imag * b.Imag;
            return new FloatComplex((a.Real * b.Real + a.Imag * b.Imag) / d, (a.Imag * b.Real - a.Real * b.Imag) / d);
        }

        /// <summary>Quotient by a real number.</summary>
        public static FloatComplex operator /(FloatComplex a, float b)
        {
            return new FloatComplex(a.Real / b, a.Imag / b);
        }

        /// <summary>Quotient of a real number.</summary>
        public static FloatComplex operator /(float a, FloatComplex b)
        {
            return new FloatComplex(a) / b;
        }

        #endregion
    }
}
