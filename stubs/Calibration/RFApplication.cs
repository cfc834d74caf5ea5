// Stand-in for the outside calibration engine (Rendalor.Calibration): measurement applications (three-device N-by-N solve).
using System;
using System.Collections.Generic;
using System.Numerics;

namespace Rendalor.Calibration
{
    /// <summary>Kinds of application.</summary>
    public enum AppType
    {
        /// <summary>Solves three devices from their three pairwise measurements.</summary>
        NbyN
    }

    /// <summary>What a SetParameter call sets.</summary>
    public enum ApplicationParam
    {
        /// <summary>Measured two-port data of a device pair.</summary>
        Off,
        /// <summary>Electrical length (m) of a device, used to pick the transmission phase.</summary>
        Length,
        /// <summary>Fixture two-port data to de-embed from every pair.</summary>
        On,
        /// <summary>Target that receives the fixture-corrected pair 1-2 measurement.</summary>
        MeasurementThru,
        /// <summary>Target that receives the solved device.</summary>
        Output,
        /// <summary>Side of the fixture (forward: at port 2).</summary>
        Direction
    }

    /// <summary>Devices, device pairs and the fixture of an application.</summary>
    public enum AppDevice
    {
        /// <summary>Device 1.</summary>
        Device1,
        /// <summary>Device 2.</summary>
        Device2,
        /// <summary>Device 3.</summary>
        Device3,
        /// <summary>Devices 1 then 2.</summary>
        Pair12,
        /// <summary>Devices 1 then 3.</summary>
        Pair13,
        /// <summary>Devices 2 then 3.</summary>
        Pair23,
        /// <summary>The fixture (IF path).</summary>
        ECALFIXTURE
    }

    /// <summary>Creates applications.</summary>
    public class RFApplicationFactory
    {
        /// <summary>Orders an application of a type for a number of points.</summary>
        public RFApplication orderApplication(AppType type, int numPoints)
        {
            return new RFApplication(numPoints);
        }
    }

    /// <summary>Three-device solve: |S21|^2 of a device from the three pair transmissions, phase branch from its length.</summary>
    public class RFApplication
    {
        private readonly int numPoints;
        private readonly Dictionary<AppDevice, object> pairs = new Dictionary<AppDevice, object>();
        private readonly Dictionary<AppDevice, double> lengths = new Dictionary<AppDevice, double>();
        private object fixture;
        private object output;
        private AppDevice outputDevice;
        private bool measurementThru;
        private bool fixtureAtPort2 = true;

        /// <summary>Creates the application for a number of points.</summary>
        internal RFApplication(int numPoints)
        {
            this.numPoints = numPoints;
        }

        /// <summary>Sets data, a length or an output target for a device, pair or the fixture.</summary>
        public void SetParameter(ApplicationParam parameter, AppDevice device, object value)
        {
            switch (parameter)
            {
                case ApplicationParam.Off:
                    pairs[device] = value;
                    break;
                case ApplicationParam.Length:
                    lengths[device] = Convert.ToDouble(value);
                    break;
                case ApplicationParam.On:
                    fixture = value;
                    break;
                case ApplicationParam.MeasurementThru:
                case ApplicationParam.Output:
                    output = value;
                    outputDevice = device;
                    measurementThru = parameter == ApplicationParam.MeasurementThru;
                    break;
            }
        }

        /// <summary>Sets the direction (side of the fixture).</summary>
        public void SetParameter(ApplicationParam parameter, Enum direction)
        {
            if (parameter == ApplicationParam.Direction && direction != null)
            {
                fixtureAtPort2 = direction.ToString().IndexOf("Reverse", StringComparison.OrdinalIgnoreCase) < 0;
            }
        }

        /// <summary>Solves and writes the output target.</summary>
        public void DoIt()
        {
            object p12, p13, p23;
            if (output == null || !pairs.TryGetValue(AppDevice.Pair12, out p12) || !pairs.TryGetValue(AppDevice.Pair13, out p13) || !pairs.TryGetValue(AppDevice.Pair23, out p23))
            {
                return;
            }
            List<double> f = CalObjects.Get(p12, "FreqList") as List<double> ?? new List<double>();
            Complex[][] m12 = TwoPortMath.Read(p12), m13 = TwoPortMath.Read(p13), m23 = TwoPortMath.Read(p23);
            Complex[][] fx = fixture == null ? null : TwoPortMath.Read(fixture);
            int n = Math.Min(Math.Min(numPoints, f.Count), Math.Min(m12[0].Length, Math.Min(m13[0].Length, m23[0].Length)));
            Complex[][] r = { new Complex[n], new Complex[n], new Complex[n], new Complex[n] };
            for (int i = 0; i < n; i++)
            {
                Complex[] fi = fx == null || fx[0].Length == 0 ? null : TwoPortMath.At(fx, fx[0].Length == n ? i : 0);
                Complex[] a = Corrected(TwoPortMath.At(m12, i), fi), b = Corrected(TwoPortMath.At(m13, i), fi), c = Corrected(TwoPortMath.At(m23, i), fi);
                Complex[] s = measurementThru ? a : Device(a, b, c, f[i]);
                for (int k = 0; k < 4; k++)
                {
                    r[k][i] = s[k];
                }
            }
            TwoPortMath.Write(output, r);
        }

        /// <summary>Pair data with the fixture removed from its side.</summary>
        private Complex[] Corrected(Complex[] m, Complex[] fixtureS)
        {
            if (fixtureS == null)
            {
                return m;
            }
            Complex[] t = TwoPortMath.FromS(m, 1.0), inv = TwoPortMath.Inverse(TwoPortMath.FromS(fixtureS, 1.0));
            return TwoPortMath.ToS(fixtureAtPort2 ? TwoPortMath.Chain(t, inv) : TwoPortMath.Chain(inv, t), 1.0);
        }

        /// <summary>S-parameters of the output device; a port never seen directly by the analyzer is taken as matched.</summary>
        private Complex[] Device(Complex[] a, Complex[] b, Complex[] c, double f)
        {
            double length;
            lengths.TryGetValue(outputDevice, out length);
            Complex expected = Complex.Exp(new Complex(0, -2 * Math.PI * f * length / TwoPortMath.SpeedOfLight));
            switch (outputDevice)
            {
                case AppDevice.Device2:
                    return new[] { c[0], Root(a[1] * c[1] / b[1], expected), Root(a[2] * c[2] / b[2], expected), a[3] };
                case AppDevice.Device3:
                    return new[] { Complex.Zero, Root(b[1] * c[1] / a[1], expected), Root(b[2] * c[2] / a[2], expected), (b[3] + c[3]) / 2 };
                default:
                    return new[] { (a[0] + b[0]) / 2, Root(a[1] * b[1] / c[1], expected), Root(a[2] * b[2] / c[2], expected), Complex.Zero };
            }
        }

        /// <summary>Square root on the branch nearest the expected phase.</summary>
        private static Complex Root(Complex square, Complex expected)
        {
            Complex r = Complex.Sqrt(square);
            return (r * Complex.Conjugate(expected)).Real < 0 ? -r : r;
        }
    }
}
