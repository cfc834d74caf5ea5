// Stand-in for the outside calibration engine (Rendalor.Calibration): trace post-processing (smoothing, group delay, time domain, transforms).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using CenterSpace.NMath.Core;

namespace Rendalor.Calibration
{
    /// <summary>Trace post-processing of the calibration engine.</summary>
    public partial class BaseCal
    {
        #region Fields

        private readonly Dictionary<int, double[]> gates = new Dictionary<int, double[]>();
        private readonly Dictionary<int, Complex> portImpedances = new Dictionary<int, Complex>();

        #endregion

        #region Smoothing and group delay

        /// <summary>Moving average over the trace's smoothing aperture, from input to output.</summary>
        public void PerformSmoothing(int trace, ref int displayStart, ref int displayStop, int start, int stop, List<FloatComplex> input, List<FloatComplex> output)
        {
            int points = (int)CalObjects.Number(CalObjects.Get(Trace(trace), "Smoothing"), "SmoothingPoints", 1);
            Complex[] x = CalObjects.ToArray(input);
            Complex[] y = (Complex[])x.Clone();
            int half = Math.Max(0, points / 2);
            stop = Math.Min(stop, x.Length - 1);
            for (int i = start; i <= stop; i++)
            {
                int a = Math.Max(start, i - half), b = Math.Min(stop, i + half);
                Complex s = Complex.Zero;
                for (int k = a; k <= b; k++)
                {
                    s += x[k];
                }
                y[i] = s / (b - a + 1);
            }
            CalObjects.Write(output, y);
            displayStart = start;
            displayStop = stop;
        }

        /// <summary>Smooths the trace's own data in place.</summary>
        public void PerformSmoothing(int trace, ref int displayStart, ref int displayStop, int start, int stop, bool groupDelayFirst)
        {
            List<FloatComplex> data = TraceData(trace, groupDelayFirst);
            PerformSmoothing(trace, ref displayStart, ref displayStop, start, stop, data, data);
        }

        /// <summary>Group delay -dphi/(2 pi df) over the trace's aperture (its group delay points), written as real values.</summary>
        public void PerformGroupDelay(int trace, ref int displayStart, ref int displayStop, int start, int stop, List<FloatComplex> input, List<FloatComplex> output)
        {
            int points = (int)CalObjects.Number(CalObjects.Get(Trace(trace), "GroupDelay"), "GroupDelayPoints", 2);
            List<double> f = ChannelFrequencies();
            Complex[] x = CalObjects.ToArray(input);
            stop = Math.Min(stop, Math.Min(x.Length, f.Count) - 1);
            Complex[] y = (Complex[])x.Clone();
            int half = Math.Max(1, points / 2);
            double[] phase = new double[x.Length];
            for (int i = start; i <= stop; i++)
            {
                phase[i] = x[i].Phase;
                if (i > start)
                {
                    double d = phase[i] - phase[i - 1];
                    phase[i] -= 2 * Math.PI * Math.Round(d / (2 * Math.PI));
                }
            }
            for (int i = start; i <= stop; i++)
            {
                int a = Math.Max(start, i - half), b = Math.Min(stop, i + half);
                double df = b > a ? f[b] - f[a] : 0;
                y[i] = df == 0 ? Complex.Zero : new Complex(-(phase[b] - phase[a]) / (2 * Math.PI * df), 0);
            }
            CalObjects.Write(output, y);
            displayStart = start;
            displayStop = stop;
        }

        /// <summary>Group delay of the trace's own data in place.</summary>
        public void PerformGroupDelay(int trace, ref int displayStart, ref int displayStop, int start, int stop)
        {
            List<FloatComplex> data = TraceData(trace, false);
            PerformGroupDelay(trace, ref displayStart, ref displayStop, start, stop, data, data);
        }

        #endregion

        #region Time domain

        /// <summary>Prepares the time-domain transform of a trace.</summary>
        public void CreateTdInit(object timeDomain, Enum tripDefinition, int trace)
        {
            gates.Remove(trace);
        }

        /// <summary>Takes the gate (start, stop, notch) of a trace.</summary>
        public void CreateTdGate(object timeDomain, Enum tripDefinition, int trace)
        {
            object gate = CalObjects.Get(timeDomain, "GateSetup");
            string function = Convert.ToString(CalObjects.Get(gate, "Function"));
            if (gate == null || function == "Off" || function == "None")
            {
                gates.Remove(trace);
                return;
            }
            bool notch = Convert.ToBoolean(CalObjects.Get(gate, "Notch") ?? false);
            gates[trace] = new[] { CalObjects.Number(gate, "Start", 0), CalObjects.Number(gate, "Stop", 0), notch ? 1.0 : 0.0, TripFactor(tripDefinition) };
        }

        /// <summary>Gates the trace's frequency data; rawGateData receives the gated data.</summary>
        public void PerformTdGate(object timeDomain, Enum tripDefinition, int trace, out List<FloatComplex> rawGateData)
        {
            rawGateData = new List<FloatComplex>();
            CalObjects.Write(rawGateData, Gate(trace, CalObjects.ToArray(TraceData(trace, false))));
        }

        /// <summary>Transforms the trace to time (gated when a gate is set); rawGateData receives the gated frequency data.</summary>
        public void PerformTd(object timeDomain, Enum tripDefinition, int trace, out List<FloatComplex> rawGateData)
        {
            List<FloatComplex> data = TraceData(trace, false);
            Complex[] gated = Gate(trace, CalObjects.ToArray(data));
            rawGateData = new List<FloatComplex>();
            CalObjects.Write(rawGateData, gated);
            CalObjects.Write(data, Transform(timeDomain, tripDefinition, gated));
        }

        /// <summary>Transforms the trace's own data to time.</summary>
        public void PerformTd(object timeDomain, Enum tripDefinition, int trace)
        {
            List<FloatComplex> raw;
            PerformTd(timeDomain, tripDefinition, trace, out raw);
        }

        /// <summary>Transforms input to time into output.</summary>
        public void PerformTd(object timeDomain, Enum tripDefinition, int trace, List<FloatComplex> input, List<FloatComplex> output)
        {
            CalObjects.Write(output, Transform(timeDomain, tripDefinition, Gate(trace, CalObjects.ToArray(input))));
        }

        /// <summary>Windowed inverse DFT onto the range's time list (or start..stop).</summary>
        private Complex[] Transform(object timeDomain, Enum tripDefinition, Complex[] x)
        {
            List<double> f = ChannelFrequencies();
            int n = Math.Min(x.Length, f.Count);
            object range = CalObjects.Get(timeDomain, "RangeSetup");
            List<double> times = CalObjects.Get(range, "TimeList") as List<double>;
            if (times == null || times.Count != x.Length)
            {
                double t0 = CalObjects.Number(range, "Start", 0), t1 = CalObjects.Number(range, "Stop", 0);
                times = new List<double>();
                for (int i = 0; i < x.Length; i++)
                {
                    times.Add(x.Length > 1 ? t0 + (t1 - t0) * i / (x.Length - 1) : t0);
                }
            }
            bool rectangular = Convert.ToString(CalObjects.Get(range, "Shape")).IndexOf("Rect", StringComparison.OrdinalIgnoreCase) >= 0;
            double trip = TripFactor(tripDefinition);
            Complex[] y = new Complex[x.Length];
            for (int k = 0; k < times.Count && k < y.Length; k++)
            {
                Complex s = Complex.Zero;
                for (int i = 0; i < n; i++)
                {
                    double w = rectangular || n < 2 ? 1.0 : 0.54 + 0.46 * Math.Cos(Math.PI * i / (n - 1));
                    s += w * x[i] * Complex.Exp(new Complex(0, 2 * Math.PI * f[i] * times[k] * trip));
                }
                y[k] = n > 0 ? s / n : Complex.Zero;
            }
            return y;
        }

        /// <summary>Gate in time: inverse DFT on the alias-free grid, gate window, forward DFT.</summary>
        private Complex[] Gate(int trace, Complex[] x)
        {
            double[] g;
            List<double> f = ChannelFrequencies();
            int n = Math.Min(x.Length, f.Count);
            if (!gates.TryGetValue(trace, out g) || n < 2)
            {
                return x;
            }
            double df = (f[n - 1] - f[0]) / (n - 1), trip = g[3];
            Complex[] t = new Complex[n];
            for (int k = 0; k < n; k++)
            {
                for (int i = 0; i < n; i++)
                {
                    t[k] += x[i] * Complex.Exp(new Complex(0, 2 * Math.PI * i * k / n));
                }
                double time = k / (n * df) / trip;
                bool inside = time >= g[0] && time <= g[1];
                t[k] = inside != (g[2] != 0) ? t[k] / n : Complex.Zero;
            }
            Complex[] y = (Complex[])x.Clone();
            for (int i = 0; i < n; i++)
            {
                Complex s = Complex.Zero;
                for (int k = 0; k < n; k++)
                {
                    s += t[k] * Complex.Exp(new Complex(0, -2 * Math.PI * i * k / n));
                }
                y[i] = s;
            }
            return y;
        }

        /// <summary>Round trip shows half the time of a one-way (finite) definition.</summary>
        private static double TripFactor(Enum tripDefinition)
        {
            return tripDefinition != null && tripDefinition.ToString().IndexOf("Round", StringComparison.OrdinalIgnoreCase) >= 0 ? 0.5 : 1.0;
        }

        #endregion

        #region Reference plane, impedance, mixed mode, embedding

        /// <summary>Takes the port extensions of the reference plane.</summary>
        public void RotatationSet(object referencePlane)
        {
            settings["RefPlane"] = referencePlane;
        }

        /// <summary>Port extension distance (m, in the plane's dielectric) that removes the linear phase of the trace's data (half of it on a reflection).</summary>
        public double RotatationAutoLength(object referencePlane, int trace, List<FloatComplex> data)
        {
            List<double> f = ChannelFrequencies();
            Complex[] x = CalObjects.ToArray(data);
            int n = Math.Min((int)CalObjects.Number(Trace(trace), "NumPoints", x.Length), Math.Min(x.Length, f.Count));
            if (n < 2 || f[n - 1] == f[0])
            {
                return 0;
            }
            double phase = 0;
            for (int i = 1; i < n; i++)
            {
                phase += (x[i] * Complex.Conjugate(x[i - 1])).Phase;
            }
            int trips = CalObjects.Ports(CalObjects.Get(CalObjects.Get(Trace(trace), "Response"), "ParamName")).Count == 1 ? 2 : 1;
            return -phase / (2 * Math.PI * (f[n - 1] - f[0])) / trips * SpeedOfLight / Math.Sqrt(CalObjects.Number(referencePlane, "DielectricVal", 1));
        }

        /// <summary>Applies the port extensions (time and loss) to the channel's S-parameters.</summary>
        public void RotationTransform(object sparamData)
        {
            for (int k = 0; k < 4; k++)
            {
                Rotate(Table(k + 4), (k / 2) + 1, (k % 2) + 1);
            }
        }

        /// <summary>Applies the port extensions to one trace.</summary>
        public void RotationTransform(int trace)
        {
            string name = Convert.ToString(CalObjects.Get(CalObjects.Get(Trace(trace), "Response"), "ParamName"));
            List<int> p = CalObjects.Ports(name);
            if (p.Count > 0)
            {
                Rotate(TraceData(trace, false), p[0], p.Count > 1 ? p[p.Count - 1] : p[0]);
            }
        }

        private void Rotate(List<FloatComplex> data, int i, int j)
        {
            object rp;
            settings.TryGetValue("RefPlane", out rp);
            object ports = CalObjects.Get(rp, "ReferencePortCollection");
            double time = CalObjects.Number(CalObjects.Item(ports, i - 1), "Time", 0) + CalObjects.Number(CalObjects.Item(ports, j - 1), "Time", 0);
            List<double> f = ChannelFrequencies();
            if (data == null || time == 0)
            {
                return;
            }
            Complex[] x = CalObjects.ToArray(data);
            for (int k = 0; k < x.Length && k < f.Count; k++)
            {
                x[k] *= Complex.Exp(new Complex(0, 2 * Math.PI * f[k] * time));
            }
            CalObjects.Write(data, x);
        }

        /// <summary>Sets the arbitrary reference impedance R + jX of a port (port enum value 0 is port 1).</summary>
        public void ArbitraryImpedancePortSetting(Enum port, double resistive, double reactive)
        {
            portImpedances[Convert.ToInt32(port) + 1] = new Complex(resistive, reactive);
        }

        /// <summary>Renormalizes the post-processed two-port S-parameters (tables 8..11) to the port impedances (S' = A^-1 (S - G*)(I - G S)^-1 A).</summary>
        public void ArbitraryImpedanceTransform(object sparamData)
        {
            double z0 = RefImpedance > 0 ? RefImpedance : 50.0;
            Complex[] r = new Complex[2], a = new Complex[2];
            for (int p = 0; p < 2; p++)
            {
                Complex z;
                if (!portImpedances.TryGetValue(p + 1, out z))
                {
                    z = z0;
                }
                r[p] = (z - z0) / (z + z0);
                a[p] = (1 - r[p]) * Math.Sqrt(1 - r[p].Magnitude * r[p].Magnitude) / (1 - r[p]).Magnitude;
            }
            Complex[][] s = new Complex[4][];
            for (int k = 0; k < 4; k++)
            {
                s[k] = CalObjects.ToArray(Table(k + 8));
            }
            for (int i = 0; i < s[0].Length && i < s[3].Length; i++)
            {
                Complex s11 = s[0][i], s12 = s[1][i], s21 = s[2][i], s22 = s[3][i];
                Complex m11 = 1 - r[0] * s11, m12 = -r[0] * s12, m21 = -r[1] * s21, m22 = 1 - r[1] * s22;
                Complex det = m11 * m22 - m12 * m21;
                Complex i11 = m22 / det, i12 = -m12 / det, i21 = -m21 / det, i22 = m11 / det;
                Complex n11 = s11 - Complex.Conjugate(r[0]), n12 = s12, n21 = s21, n22 = s22 - Complex.Conjugate(r[1]);
                s[0][i] = n11 * i11 + n12 * i21;
                s[1][i] = (n11 * i12 + n12 * i22) * a[1] / a[0];
                s[2][i] = (n21 * i11 + n22 * i21) * a[0] / a[1];
                s[3][i] = n21 * i12 + n22 * i22;
            }
            for (int k = 0; k < 4; k++)
            {
                CalObjects.Write(Table(k + 8), s[k]);
            }
        }

        /// <summary>Prepares the mixed-mode transform of a trace.</summary>
        public void PerformMixedModeInit(int trace)
        {
            settings["MixedMode@" + trace] = true;
        }

        /// <summary>Writes the trace's mixed-mode parameter (Sdd, Scc, Sdc, Scd) from the corrected single-ended S-parameters.</summary>
        public void PerformMixedModeTransform(int trace)
        {
            object t = Trace(trace);
            string name = Convert.ToString(CalObjects.Get(CalObjects.Get(t, "Response"), "ParamName")).ToLowerInvariant();
            List<FloatComplex> output = CalObjects.Get(t, "InOutData") as List<FloatComplex>;
            Complex[][] s = new Complex[4][];
            for (int k = 0; k < 4; k++)
            {
                s[k] = CalObjects.ToArray(Table(k + 4));
            }
            if (output == null || name.Length < 3)
            {
                return;
            }
            Complex[] y = CalObjects.ToArray(output);
            for (int i = 0; i < y.Length && i < s[0].Length && i < s[3].Length; i++)
            {
                Complex a = s[0][i], b = s[1][i], c = s[2][i], d = s[3][i];
                if (name.Contains("dd"))
                {
                    y[i] = (a - b - c + d) / 2;
                }
                else if (name.Contains("cc"))
                {
                    y[i] = (a + b + c + d) / 2;
                }
                else if (name.Contains("dc"))
                {
                    y[i] = (a + b - c - d) / 2;
                }
                else if (name.Contains("cd"))
                {
                    y[i] = (a - b + c - d) / 2;
                }
            }
            CalObjects.Write(output, y);
        }

        /// <summary>
        /// Embeds (embed type eSeries, a new circuit's) or de-embeds (none) a two-port network (its port 1 facing the instrument)
        /// at a port by changing the error terms: de-embedding cascades the port's error adapter with the network, embedding
        /// with its inverse; the terms are then written to the channel's coefficients.
        /// </summary>
        public void PerformEmbedDeembed(Enum embedType, Enum calType, Enum port, object networkData)
        {
            Complex[][] n = TwoPortMath.Read(networkData);
            bool embed = embedType != null && CalObjects.NameOf(embedType, "none") != "none";
            List<int> ports = CalObjects.Ports(port);
            bool second = ports.Count > 0 && ports[0] == 2;
            // Directivity, source match and reflection tracking of the port, then its load match, the tracking of the
            // signal leaving it and of the signal arriving at it (terms OC1..OC12: Ed, Es, Er, Ex, El, Et forward, then reverse).
            int b = second ? 6 : 0, loadMatch = second ? 5 : 11, outgoing = second ? 12 : 6, incoming = second ? 6 : 12;
            double z0 = RefImpedance > 0 ? RefImpedance : 50.0;
            for (int i = 0; i < n[0].Length; i++)
            {
                Complex[] s = TwoPortMath.At(n, i);
                if (embed)
                {
                    s = TwoPortMath.ToS(TwoPortMath.Inverse(TwoPortMath.FromS(s, z0)), z0);
                }
                Complex es = Term(b + 2, i), d = 1 - es * s[0];
                SetTerm(b + 1, i, Term(b + 1, i) + Term(b + 3, i, Complex.One) * s[0] / d);
                SetTerm(b + 3, i, Term(b + 3, i, Complex.One) * s[1] * s[2] / (d * d));
                SetTerm(b + 2, i, s[3] + s[1] * s[2] * es / d);
                SetTerm(outgoing, i, Term(outgoing, i) * s[2] / d);
                Complex el = Term(loadMatch, i), dl = 1 - el * s[0];
                SetTerm(loadMatch, i, s[3] + s[1] * s[2] * el / dl);
                SetTerm(incoming, i, Term(incoming, i) * s[1] / dl);
            }
            WriteTerms(CalObjects.Get(CalObjects.Get(channel, "TrCalibrator"), "CoefficientsCollection"));

            // Sets point i of an engine term that the calibration has.
            void SetTerm(int oc, int i, Complex value)
            {
                Complex[] t;
                if (terms.TryGetValue("OC" + oc, out t) && i < t.Length)
                {
                    t[i] = value;
                }
            }
        }

        #endregion

        #region Trace access

        private object Trace(int trace)
        {
            return CalObjects.Item(CalObjects.Get(channel, "TraceCollection"), trace);
        }

        private List<FloatComplex> TraceData(int trace, bool afterGainCompression)
        {
            object t = Trace(trace);
            return (afterGainCompression ? CalObjects.Get(t, "InOutDataAfterMFGC") as List<FloatComplex> : null) ?? CalObjects.Get(t, "InOutData") as List<FloatComplex> ?? new List<FloatComplex>();
        }

        #endregion
    }
}
