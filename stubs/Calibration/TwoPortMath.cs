// Stand-in for the outside calibration engine (Rendalor.Calibration): two-port chain (ABCD) algebra shared by the circuit models and applications.
using System;
using System.Collections.Generic;
using System.Numerics;
using CenterSpace.NMath.Core;

namespace Rendalor.Calibration
{
    /// <summary>ABCD matrices {A, B, C, D} and their conversion to and from S-parameters {S11, S12, S21, S22}.</summary>
    internal static class TwoPortMath
    {
        internal const double SpeedOfLight = 299792458.0;

        /// <summary>Product x * y (x followed by y).</summary>
        internal static Complex[] Chain(Complex[] x, Complex[] y)
        {
            return new[]
            {
                x[0] * y[0] + x[1] * y[2], x[0] * y[1] + x[1] * y[3],
                x[2] * y[0] + x[3] * y[2], x[2] * y[1] + x[3] * y[3]
            };
        }

        /// <summary>Inverse matrix.</summary>
        internal static Complex[] Inverse(Complex[] x)
        {
            Complex det = x[0] * x[3] - x[1] * x[2];
            return new[] { x[3] / det, -x[1] / det, -x[2] / det, x[0] / det };
        }

        /// <summary>Series impedance z.</summary>
        internal static Complex[] Series(Complex z)
        {
            return new[] { Complex.One, z, Complex.Zero, Complex.One };
        }

        /// <summary>Shunt admittance y.</summary>
        internal static Complex[] Shunt(Complex y)
        {
            return new[] { Complex.One, Complex.Zero, y, Complex.One };
        }

        /// <summary>Line of impedance zc with propagation gl = alpha*l + j*beta*l.</summary>
        internal static Complex[] Line(double zc, Complex gl)
        {
            Complex ch = Complex.Cosh(gl), sh = Complex.Sinh(gl);
            return new[] { ch, zc * sh, sh / zc, ch };
        }

        /// <summary>Propagation of a line: length (m), relative permittivity, loss (dB at refFreq, growing with the root of frequency).</summary>
        internal static Complex Propagation(double f, double length, double permittivity, double lossDb, double refFreq)
        {
            double er = permittivity > 0 ? permittivity : 1.0;
            double alpha = lossDb / (20 * Math.Log10(Math.E)) * (refFreq > 0 ? Math.Sqrt(Math.Abs(f) / refFreq) : 1.0);
            return new Complex(alpha, 2 * Math.PI * f * Math.Sqrt(er) * length / SpeedOfLight);
        }

        /// <summary>S-parameters of an ABCD matrix for reference impedance z0.</summary>
        internal static Complex[] ToS(Complex[] t, double z0)
        {
            Complex b = t[1] / z0, c = t[2] * z0;
            Complex den = t[0] + b + c + t[3];
            return new[] { (t[0] + b - c - t[3]) / den, 2 * (t[0] * t[3] - t[1] * t[2]) / den, 2 / den, (-t[0] + b - c + t[3]) / den };
        }

        /// <summary>ABCD matrix of S-parameters for reference impedance z0.</summary>
        internal static Complex[] FromS(Complex[] s, double z0)
        {
            Complex n = 2 * s[2], x = s[1] * s[2];
            return new[]
            {
                ((1 + s[0]) * (1 - s[3]) + x) / n, z0 * ((1 + s[0]) * (1 + s[3]) - x) / n,
                ((1 - s[0]) * (1 - s[3]) - x) / (n * z0), ((1 - s[0]) * (1 + s[3]) + x) / n
            };
        }

        /// <summary>Reads S11, S12, S21, S22 of a two-port data object.</summary>
        internal static Complex[][] Read(object data)
        {
            string[] names = { "S11", "S12", "S21", "S22" };
            Complex[][] s = new Complex[4][];
            for (int k = 0; k < 4; k++)
            {
                s[k] = CalObjects.ToArray(CalObjects.Get(data, names[k]) as List<FloatComplex>);
            }
            return s;
        }

        /// <summary>Writes S11, S12, S21, S22 into a two-port data object.</summary>
        internal static void Write(object data, Complex[][] s)
        {
            string[] names = { "S11", "S12", "S21", "S22" };
            for (int k = 0; k < 4; k++)
            {
                CalObjects.Write(CalObjects.Get(data, names[k]) as List<FloatComplex>, s[k]);
            }
        }

        /// <summary>S-parameters {S11, S12, S21, S22} of point i.</summary>
        internal static Complex[] At(Complex[][] s, int i)
        {
            return new[] { s[0][i], s[1][i], s[2][i], s[3][i] };
        }
    }
}
