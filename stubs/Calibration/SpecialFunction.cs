// Stand-in for the outside calibration engine (Rendalor.Calibration): special math functions used by the time-domain windows.
using System;

namespace Rendalor.Calibration
{
    /// <summary>Special math functions.</summary>
    public static class SpecialFunction
    {
        /// <summary>Inverse hyperbolic cosine; x below 1 is outside the domain.</summary>
        public static double acosh(double x)
        {
            if (x < 1.0)
            {
                throw new ArithmeticException("acosh argument below 1");
            }
            return Math.Log(x + Math.Sqrt(x * x - 1.0));
        }
    }
}
