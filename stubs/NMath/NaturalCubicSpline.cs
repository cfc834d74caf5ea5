// Stand-in for NMath's spline (CenterSpace.NMath.Core): natural cubic spline through tabulated points.
using System;
using System.Collections.Generic;

namespace CenterSpace.NMath.Core
{
    /// <summary>Natural cubic spline (second derivative zero at both ends).</summary>
    public class NaturalCubicSpline
    {
        private readonly double[] x;
        private readonly double[] y;
        private readonly double[] m;

        /// <summary>Fits the spline through (x, y); x must be ascending.</summary>
        public NaturalCubicSpline(IList<double> xs, IList<double> ys)
        {
            int n = Math.Min(xs.Count, ys.Count);
            x = new double[n];
            y = new double[n];
            m = new double[n];
            for (int i = 0; i < n; i++)
            {
                x[i] = xs[i];
                y[i] = ys[i];
            }
            if (n < 3)
            {
                return;
            }
            double[] c = new double[n];
            double[] d = new double[n];
            for (int i = 1; i < n - 1; i++)
            {
                double h0 = x[i] - x[i - 1], h1 = x[i + 1] - x[i];
                double r = 6 * ((y[i + 1] - y[i]) / h1 - (y[i] - y[i - 1]) / h0);
                double den = 2 * (h0 + h1) - h0 * c[i - 1];
                c[i] = h1 / den;
                d[i] = (r - h0 * d[i - 1]) / den;
            }
            for (int i = n - 2; i > 0; i--)
            {
                m[i] = d[i] - c[i] * m[i + 1];
            }
        }

        /// <summary>Value at xi (the end segments continue outside the range).</summary>
        public double Evaluate(double xi)
        {
            int n = x.Length;
            if (n == 0)
            {
                return 0;
            }
            if (n == 1)
            {
                return y[0];
            }
            int k = Array.BinarySearch(x, xi);
            k = k >= 0 ? Math.Min(k, n - 2) : Math.Max(0, Math.Min(~k - 1, n - 2));
            double h = x[k + 1] - x[k];
            double a = (x[k + 1] - xi) / h, b = (xi - x[k]) / h;
            return a * y[k] + b * y[k + 1] + ((a * a * a - a) * m[k] + (b * b * b - b) * m[k + 1]) * h * h / 6;
        }
    }
}
