// Stand-in for the numerics library (CenterSpace.NMath.Core): double-precision complex number and vector.
namespace CenterSpace.NMath.Core
{
    /// <summary>
    /// Double-precision complex number.
    /// </summary>
    public struct DoubleComplex
    {
        /// <summary>Real part.</summary>
        public double Real;

        /// <summary>Imaginary part.</summary>
        public double Imag;
    }

    /// <summary>
    /// Fixed-length vector of double-precision complex numbers.
    /// </summary>
    public class DoubleComplexVector
    {
        private readonly DoubleComplex[] data;

        /// <summary>Creates a vector of the given length, all zero.</summary>
        public DoubleComplexVector(int length)
        {
            data = new DoubleComplex[length];
        }

        /// <summary>Element at the given index.</summary>
        public DoubleComplex this[int index]
        {
            get { return data[index]; }
            set { data[index] = value; }
        }
    }
}
