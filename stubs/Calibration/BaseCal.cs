// Stand-in for the outside calibration engine (Rendalor.Calibration): kit models, error-term solving (one-port, thru response, one-path and full 12-term) and correction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using CenterSpace.NMath.Core;

namespace Rendalor.Calibration
{
    /// <summary>Calibration engine of one channel; terms OC1..OC12 are Ed, Es, Er, Ex, El, Et forward then reverse.</summary>
    public partial class BaseCal
    {
        #region Fields

        private const double SpeedOfLight = 299792458.0;
        private readonly object channel;
        private readonly Dictionary<string, Dictionary<string, double>> kit = new Dictionary<string, Dictionary<string, double>>();
        private readonly Dictionary<string, Complex[]> measured = new Dictionary<string, Complex[]>();
        private readonly Dictionary<string, Complex[]> terms = new Dictionary<string, Complex[]>();
        private readonly Dictionary<string, object> settings = new Dictionary<string, object>();
        private List<double> termFrequencies;

        #endregion

        #region Construction

        /// <summary>Creates the engine for a channel with the given method, error model and instrument model.</summary>
        internal BaseCal(object channel, Enum method, Enum errorModel, Enum model)
        {
            this.channel = channel;
            calMethod = new EnumValue(method);
            ErrorModel = errorModel;
            Model = model;
            RefImpedance = 50.0;
        }

        #endregion

        #region Settings

        /// <summary>Calibration method the engine was ordered for.</summary>
        public EnumValue calMethod { get; private set; }

        /// <summary>Error model (cal type).</summary>
        public Enum ErrorModel { get; set; }

        /// <summary>Ports under calibration.</summary>
        public Enum CalPort { get; set; }

        /// <summary>Reference impedance in ohms.</summary>
        public double RefImpedance { get; set; }

        /// <summary>Line type of the standards.</summary>
        public Enum LineType { get; set; }

        /// <summary>Whether isolation terms are used.</summary>
        public bool IncludeIsolation { get; set; }

        /// <summary>Instrument model the engine was ordered for.</summary>
        internal Enum Model { get; private set; }

        #endregion

        #region Kit and data input

        /// <summary>Sets one parameter of a standard's model for a port.</summary>
        public void CalKitDataIn(Enum standard, Enum parameter, Enum port, double value)
        {
            foreach (int p in CalObjects.Ports(port))
            {
                KitOf(standard + "@" + p)[parameter.ToString()] = value;
            }
            if (CalObjects.Ports(port).Count == 0)
            {
                KitOf(standard + "@" + port)[parameter.ToString()] = value;
            }
        }

        /// <summary>Sets one parameter of the line type (microstrip, waveguide).</summary>
        public void CalKitDataIn(Enum lineType, Enum parameter, double value)
        {
            KitOf(lineType.ToString())[parameter.ToString()] = value;
        }

        /// <summary>Takes the channel's raw data of a measured standard for the given port(s).</summary>
        public void CalDataIn(Enum measurement, Enum port)
        {
            List<int> ports = CalObjects.Ports(port);
            string name = CalObjects.NameOf(measurement, "Open", "Short", "Load", "Thru", "TrueThru", "Recip", "Isolation", "OffsetShort1", "OffsetShort2", "OffsetShort3");
            if (ports.Count == 1)
            {
                measured[name + "@" + ports[0]] = CalObjects.ToArray(RawTable(ports[0], ports[0]));
            }
            else if (ports.Count >= 2)
            {
                int a = ports[0], b = ports[1];
                foreach (int i in new[] { a, b })
                {
                    foreach (int j in new[] { a, b })
                    {
                        measured[name + "@" + a + b + ":" + i + j] = CalObjects.ToArray(RawTable(i, j));
                    }
                }
            }
            termFrequencies = ChannelFrequencies();
        }

        /// <summary>Stores a named real data array (e.g. "FREQ").</summary>
        public void DataIn(string name, double[] values)
        {
            if (name == "FREQ")
            {
                termFrequencies = new List<double>(values);
            }
            Complex[] c = new Complex[values.Length];
            for (int i = 0; i < c.Length; i++)
            {
                c[i] = values[i];
            }
            measured[name] = c;
        }

        /// <summary>Loads a term from a coefficient collection into the named engine term.</summary>
        public void copyTermIn(string name, Enum term, object collection)
        {
            List<FloatComplex> data = CalObjects.Buffer(CalObjects.Item(collection, term));
            if (data != null)
            {
                terms[name] = CalObjects.ToArray(data);
            }
        }

        /// <summary>Loads a term given as interleaved real/imaginary values; true when stored.</summary>
        public bool copyMTTermtoOCX(float[] values, Enum term)
        {
            if (values == null || values.Length < 2)
            {
                return false;
            }
            Complex[] c = new Complex[values.Length / 2];
            for (int i = 0; i < c.Length; i++)
            {
                c[i] = new Complex(values[2 * i], values[2 * i + 1]);
            }
            terms["OC" + (Convert.ToInt32(term) + 1)] = c;
            return true;
        }

        /// <summary>Marks how a port was given its kit (kept for the solve).</summary>
        public void addPortType(Enum port, Enum type)
        {
            settings["PortType@" + port] = type;
        }

        /// <summary>Turns the sliding load on or off for a port.</summary>
        public void setSlidingLoad(Enum port, bool on)
        {
            settings["Sliding@" + port] = on;
        }

        #endregion

        #region Calibration

        /// <summary>
        /// Solves the error terms from the measured standards and writes them to the channel's coefficients. LRL, simplified
        /// (no TRL solve): the reflect is taken as the kit's open and short, the line at each port as a matched load (the kit's
        /// line is matched), the thru (first device) as a known thru, and the known-standard solve runs on them; LRM likewise,
        /// its match (second device) taken as the kit's load. Unknown thru
        /// (SOLR), plainest behaviour, marked (no unknown-thru solve): the reciprocal thru is taken as the kit's thru.
        /// </summary>
        public void PerformCal()
        {
            List<double> f = termFrequencies ?? ChannelFrequencies();
            foreach (string key in new List<string>(measured.Keys))
            {
                string pair = key.Substring(key.IndexOf(':') + 1);
                if (key.StartsWith("Device1Line@"))
                {
                    measured["Thru" + key.Substring(key.IndexOf('@'))] = measured[key];
                }
                else if (calMethod.ToString() == "LRL" && key.StartsWith("Device2Line@") && pair[0] == pair[1])
                {
                    measured["Load@" + pair[0]] = measured[key];
                }
                else if (key.StartsWith("Match2@"))
                {
                    measured["Load" + key.Substring(key.IndexOf('@'))] = measured[key];
                }
            }
            List<int> ports = CalObjects.Ports(CalPort);
            if (ports.Count == 0)
            {
                foreach (string key in measured.Keys)
                {
                    List<int> p = CalObjects.Ports(key.Substring(key.IndexOf('@') + 1, 1));
                    if (key.StartsWith("Open@") && p.Count == 1 && !ports.Contains(p[0]))
                    {
                        ports.Add(p[0]);
                    }
                }
            }
            foreach (int p in ports)
            {
                SolveOnePort(p, f);
            }
            if (ports.Count >= 2)
            {
                SolveThru(ports[0], ports[1], f);
            }
            WriteTerms(CalObjects.Get(CalObjects.Get(channel, "TrCalibrator"), "CoefficientsCollection"));
        }

        /// <summary>First stage of a two-stage cal: the reflection terms.</summary>
        public void PerformCal_Part_1()
        {
            List<double> f = termFrequencies ?? ChannelFrequencies();
            foreach (int p in CalObjects.Ports(CalPort))
            {
                SolveOnePort(p, f);
            }
        }

        /// <summary>Second stage of a two-stage cal: the full solve.</summary>
        public void PerformCal_Part_2()
        {
            PerformCal();
        }

        /// <summary>Re-solves the transmission terms from a new thru.</summary>
        public void PerformThruUpdate()
        {
            List<int> ports = CalObjects.Ports(CalPort);
            if (ports.Count >= 2)
            {
                SolveThru(ports[0], ports[1], termFrequencies ?? ChannelFrequencies());
                WriteTerms(CalObjects.Get(CalObjects.Get(channel, "TrCalibrator"), "CoefficientsCollection"));
            }
        }

        /// <summary>Solves a factory cal the same way as a user cal.</summary>
        public void PerformFactoryCal()
        {
            PerformCal();
        }

        /// <summary>Interpolates every coefficient of a collection onto the frequencies of another.</summary>
        public void PerformInterpCal(object source, object target)
        {
            List<double> fs = CalObjects.Get(source, "FrequencyList") as List<double>;
            List<double> ft = CalObjects.Get(target, "FrequencyList") as List<double>;
            IList src = CalObjects.Get(source, "Coefficients") as IList;
            IList dst = CalObjects.Get(target, "Coefficients") as IList;
            if (fs == null || ft == null || src == null || dst == null)
            {
                return;
            }
            for (int i = 0; i < Math.Min(src.Count, dst.Count); i++)
            {
                List<FloatComplex> a = CalObjects.Buffer(src[i]);
                List<FloatComplex> b = CalObjects.Buffer(dst[i]);
                if (a != null && b != null && a.Count == fs.Count && fs.Count > 0)
                {
                    CalObjects.Write(b, CubicSpline.Interpolate(fs, CalObjects.ToArray(a), ft));
                }
            }
        }

        /// <summary>Moves the engine's terms onto the channel's new frequency list.</summary>
        public void AppFreqChanged()
        {
            List<double> f = ChannelFrequencies();
            if (termFrequencies == null || f.Count == 0 || termFrequencies.Count < 2)
            {
                return;
            }
            foreach (string key in new List<string>(terms.Keys))
            {
                if (terms[key].Length == termFrequencies.Count)
                {
                    terms[key] = CubicSpline.Interpolate(termFrequencies, terms[key], f);
                }
            }
            termFrequencies = f;
        }

        /// <summary>Interpolates data given on one frequency list onto another (natural cubic spline).</summary>
        public void interpSpline(List<double> freq, List<double> interpFreq, List<FloatComplex> data, List<FloatComplex> interpData)
        {
            Complex[] r = CubicSpline.Interpolate(freq, CalObjects.ToArray(data), interpFreq);
            if (interpData.Count != r.Length)
            {
                interpData.Clear();
            }
            CalObjects.Write(interpData, r);
        }

        #endregion

        #region Correction

        /// <summary>Corrects the channel's raw S-parameters into its corrected tables.</summary>
        public void PerformCorrection()
        {
            int start, stop;
            Range(out start, out stop);
            // Two-port correction only where a thru was solved: terms copied back all zero (a one-port cal) do not count.
            bool full = terms.ContainsKey("OC6") && terms.ContainsKey("OC12")
                && Array.Exists(terms["OC6"], t => t != Complex.Zero) && Array.Exists(terms["OC12"], t => t != Complex.Zero);
            bool forward = terms.ContainsKey("OC6") && Array.Exists(terms["OC6"], t => t != Complex.Zero);
            Complex[][] raw = new Complex[4][];
            for (int k = 0; k < 4; k++)
            {
                raw[k] = CalObjects.ToArray(Table(k));
            }
            Complex[][] cor = new Complex[4][];
            for (int k = 0; k < 4; k++)
            {
                cor[k] = (Complex[])raw[k].Clone();
            }
            for (int i = start; i <= stop; i++)
            {
                if (full && i < raw[0].Length && i < raw[3].Length)
                {
                    Complex s11, s12, s21, s22;
                    CorrectTwoPort(i, raw[0][i], raw[1][i], raw[2][i], raw[3][i], out s11, out s12, out s21, out s22);
                    cor[0][i] = s11;
                    cor[1][i] = s12;
                    cor[2][i] = s21;
                    cor[3][i] = s22;
                }
                else
                {
                    if (i < raw[0].Length && terms.ContainsKey("OC3"))
                    {
                        cor[0][i] = CorrectOnePort(1, i, raw[0][i]);
                    }
                    if (i < raw[3].Length && terms.ContainsKey("OC9"))
                    {
                        cor[3][i] = CorrectOnePort(2, i, raw[3][i]);
                    }
                    // Forward path only (response or one-path two-port): S21 = N21 / (1 + Es N11), N21 = (M21 - Ex) / Et.
                    if (forward && i < raw[2].Length && i < raw[0].Length)
                    {
                        Complex n11 = (raw[0][i] - Term(1, i)) / Term(3, i, Complex.One);
                        cor[2][i] = (raw[2][i] - Term(4, i)) / Term(6, i, Complex.One) / (1 + Term(2, i) * n11);
                    }
                }
            }
            for (int k = 0; k < 4; k++)
            {
                CalObjects.Write(Table(k + 4), cor[k]);
            }
        }

        /// <summary>Corrects only the responses whose terms are applied (flexible cal): one whose term is off (Rcv1Response S11, Trans1Match S12, Rcv2Response S21, Trans2Match S22) keeps its raw data.</summary>
        public void PerformFlexCorrection(object termsApplied)
        {
            PerformCorrection();
            string[] names = { "Rcv1Response", "Trans1Match", "Rcv2Response", "Trans2Match" };
            foreach (DictionaryEntry term in (IDictionary)termsApplied)
            {
                int k = Array.IndexOf(names, term.Key.ToString());
                if (k >= 0 && !(bool)term.Value)
                {
                    CalObjects.Write(Table(k + 4), CalObjects.ToArray(Table(k)));
                }
            }
        }

        /// <summary>Applies the factory correction for one response.</summary>
        public void PerformFactoryCorrection(object response)
        {
            PerformCorrection();
        }

        /// <summary>One-port correction: S = N / (1 + Es N), N = (M - Ed) / Er.</summary>
        internal Complex CorrectOnePort(int port, int i, Complex m)
        {
            int b = port == 1 ? 0 : 6;
            Complex n = (m - Term(b + 1, i)) / Term(b + 3, i, Complex.One);
            return n / (1 + Term(b + 2, i) * n);
        }

        /// <summary>Full two-port (12-term) correction of one point.</summary>
        private void CorrectTwoPort(int i, Complex m11, Complex m12, Complex m21, Complex m22, out Complex s11, out Complex s12, out Complex s21, out Complex s22)
        {
            Complex n11 = (m11 - Term(1, i)) / Term(3, i, Complex.One);
            Complex n21 = (m21 - Term(4, i)) / Term(6, i, Complex.One);
            Complex n12 = (m12 - Term(10, i)) / Term(12, i, Complex.One);
            Complex n22 = (m22 - Term(7, i)) / Term(9, i, Complex.One);
            Complex es = Term(2, i), el = Term(5, i), esr = Term(8, i), elr = Term(11, i);
            Complex d = (1 + n11 * es) * (1 + n22 * esr) - n21 * n12 * el * elr;
            s11 = (n11 * (1 + n22 * esr) - el * n21 * n12) / d;
            s21 = n21 * (1 + n22 * (esr - el)) / d;
            s22 = (n22 * (1 + n11 * es) - elr * n21 * n12) / d;
            s12 = n12 * (1 + n11 * (es - elr)) / d;
        }

        #endregion

        #region Solving

        /// <summary>
        /// Three-term solve from three known reflections, M = Ed + Er G / (1 - Es G): open, short and load; for SSLT two
        /// offset shorts and the load; for SSST three offset shorts.
        /// </summary>
        private void SolveOnePort(int port, List<double> f)
        {
            string method = calMethod.ToString();
            string[] data = method == "SSST" ? new[] { "OffsetShort1", "OffsetShort2", "OffsetShort3" } : method == "SSLT" ? new[] { "OffsetShort1", "OffsetShort2", "Load" } : new[] { "Open", "Short", "Load" };
            string[] standards = method == "SSST" ? new[] { "External1", "External2", "External3" } : method == "SSLT" ? new[] { "OffsetShortOne", "OffsetShortTwo", "Load" } : data;
            Complex[] mo, ms, ml;
            bool open = measured.TryGetValue(data[0] + "@" + port, out mo), shortMeasured = measured.TryGetValue(data[1] + "@" + port, out ms);
            if (!measured.TryGetValue(data[2] + "@" + port, out ml))
            {
                if (data[0] == "Open")
                {
                    SolveResponse(port, f, mo, ms);
                }
                return;
            }
            if (!open || !shortMeasured)
            {
                return;
            }
            int n = Math.Min(mo.Length, Math.Min(ms.Length, ml.Length));
            Complex[] ed = new Complex[n], es = new Complex[n], er = new Complex[n];
            for (int i = 0; i < n; i++)
            {
                double fi = i < f.Count ? f[i] : 0;
                Complex[] g = { Standard(standards[0], port, fi), Standard(standards[1], port, fi), Standard(standards[2], port, fi) };
                Complex[] m = { mo[i], ms[i], ml[i] };
                // M = a + b (G M) - c G with a = Ed, b = Es, c = Ed Es - Er.
                Complex[,] A = new Complex[3, 3];
                Complex[] y = new Complex[3];
                for (int k = 0; k < 3; k++)
                {
                    A[k, 0] = 1;
                    A[k, 1] = g[k] * m[k];
                    A[k, 2] = -g[k];
                    y[k] = m[k];
                }
                Complex[] x = Solve(A, y);
                ed[i] = x[0];
                es[i] = x[1];
                er[i] = x[0] * x[1] - x[2];
            }
            int b = port == 1 ? 0 : 6;
            terms["OC" + (b + 1)] = ed;
            terms["OC" + (b + 2)] = es;
            terms["OC" + (b + 3)] = er;
        }

        /// <summary>Reflection response from the open and/or short alone: M = Ed + Er G from both, M = Er G from one; no source match.</summary>
        private void SolveResponse(int port, List<double> f, Complex[] mo, Complex[] ms)
        {
            Complex[] m = mo ?? ms;
            if (m == null)
            {
                return;
            }
            int n = mo != null && ms != null ? Math.Min(mo.Length, ms.Length) : m.Length;
            Complex[] ed = new Complex[n], es = new Complex[n], er = new Complex[n];
            for (int i = 0; i < n; i++)
            {
                double fi = i < f.Count ? f[i] : 0;
                Complex g = Standard(mo != null ? "Open" : "Short", port, fi);
                er[i] = mo != null && ms != null ? (mo[i] - ms[i]) / (g - Standard("Short", port, fi)) : m[i] / g;
                ed[i] = mo != null && ms != null ? mo[i] - er[i] * g : Complex.Zero;
            }
            int b = port == 1 ? 0 : 6;
            terms["OC" + (b + 1)] = ed;
            terms["OC" + (b + 2)] = es;
            terms["OC" + (b + 3)] = er;
        }

        /// <summary>Load match and transmission tracking (and isolation) from the thru between two ports.</summary>
        private void SolveThru(int a, int b, List<double> f)
        {
            Complex[] m11, m21, m12, m22;
            string k = "@" + a + b + ":";
            string thru = measured.ContainsKey("Thru" + k + a + a) ? "Thru" : measured.ContainsKey("TrueThru" + k + a + a) ? "TrueThru" : measured.ContainsKey("Recip" + k + a + a) ? "Recip" : null;
            if (thru == null)
            {
                return;
            }
            // Without the port terms of the driving port the thru gives a response (tracking only); the reverse terms need port b's.
            bool forwardFull = terms.ContainsKey("OC3"), reverse = terms.ContainsKey("OC9");
            measured.TryGetValue(thru + k + a + a, out m11);
            measured.TryGetValue(thru + k + b + a, out m21);
            measured.TryGetValue(thru + k + a + b, out m12);
            measured.TryGetValue(thru + k + b + b, out m22);
            Complex[] x21 = null, x12 = null;
            if (IncludeIsolation)
            {
                measured.TryGetValue("Isolation" + k + b + a, out x21);
                measured.TryGetValue("Isolation" + k + a + b, out x12);
            }
            int n = m11.Length;
            Complex[] el = new Complex[n], et = new Complex[n], elr = new Complex[n], etr = new Complex[n], ex = new Complex[n], exr = new Complex[n];
            Dictionary<string, double> model = KitOf("Thru@" + a);
            double length = model.ContainsKey("Length") ? model["Length"] : 0;
            for (int i = 0; i < n; i++)
            {
                double fi = i < f.Count ? f[i] : 0;
                Complex t = Complex.Exp(new Complex(0, -2 * Math.PI * fi * length / SpeedOfLight));
                ex[i] = x21 != null && i < x21.Length ? x21[i] : Complex.Zero;
                exr[i] = x12 != null && i < x12.Length ? x12[i] : Complex.Zero;
                Complex d1 = m11[i] - Term(1, i);
                el[i] = forwardFull ? d1 / (t * t * (Term(3, i, Complex.One) + Term(2, i) * d1)) : Complex.Zero;
                et[i] = (m21[i] - ex[i]) * (1 - Term(2, i) * el[i] * t * t) / t;
                if (reverse)
                {
                    Complex d2 = m22[i] - Term(7, i);
                    elr[i] = d2 / (t * t * (Term(9, i, Complex.One) + Term(8, i) * d2));
                    etr[i] = (m12[i] - exr[i]) * (1 - Term(8, i) * elr[i] * t * t) / t;
                }
            }
            terms["OC4"] = ex;
            terms["OC5"] = el;
            terms["OC6"] = et;
            if (reverse)
            {
                terms["OC10"] = exr;
                terms["OC11"] = elr;
                terms["OC12"] = etr;
            }
        }

        /// <summary>Reflection of a standard's kit model at a frequency (offset line, polynomial C or L, load R + jwL).</summary>
        internal Complex Standard(string name, int port, double f)
        {
            Dictionary<string, double> p = KitOf(name + "@" + port);
            double w = 2 * Math.PI * f;
            double z0 = RefImpedance > 0 ? RefImpedance : 50.0;
            double length = Value(p, "StandardType", Value(p, "Length", Value(p, "Delay", 0)));
            Complex z;
            if (name == "Open")
            {
                double c = Value(p, "Capacitance0", Value(p, "C0", 0)) + f * (Value(p, "Capacitance1", Value(p, "C1", 0)) + f * (Value(p, "Capacitance2", Value(p, "C2", 0)) + f * Value(p, "Capacitance3", Value(p, "C3", 0))));
                z = c == 0 || w == 0 ? Complex.Zero : 1 / new Complex(0, w * c);
            }
            else if (name != "Load")
            {
                // A short, offset short (SSLT) or external short (SSST).
                double l = Value(p, "Inductance0", Value(p, "InD0", Value(p, "L0", 0))) + f * (Value(p, "Inductance1", Value(p, "InD1", Value(p, "L1", 0))) + f * (Value(p, "Inductance2", Value(p, "InD2", Value(p, "L2", 0))) + f * Value(p, "Inductance3", Value(p, "InD3", Value(p, "L3", 0)))));
                z = new Complex(0, w * l);
            }
            else
            {
                z = new Complex(Value(p, "Resistance", z0), w * Value(p, "Inductance", 0));
            }
            Complex g = name == "Open" && z == Complex.Zero ? Complex.One : (z - z0) / (z + z0);
            return g * Complex.Exp(new Complex(0, -2 * w * length / SpeedOfLight));
        }

        /// <summary>Gaussian elimination with partial pivoting.</summary>
        internal static Complex[] Solve(Complex[,] a, Complex[] y)
        {
            int n = y.Length;
            for (int c = 0; c < n; c++)
            {
                int best = c;
                for (int r = c + 1; r < n; r++)
                {
                    if (a[r, c].Magnitude > a[best, c].Magnitude)
                    {
                        best = r;
                    }
                }
                for (int k = 0; k < n; k++)
                {
                    Complex tmp = a[c, k];
                    a[c, k] = a[best, k];
                    a[best, k] = tmp;
                }
                Complex ty = y[c];
                y[c] = y[best];
                y[best] = ty;
                for (int r = c + 1; r < n; r++)
                {
                    Complex fct = a[c, c] == Complex.Zero ? Complex.Zero : a[r, c] / a[c, c];
                    for (int k = c; k < n; k++)
                    {
                        a[r, k] -= fct * a[c, k];
                    }
                    y[r] -= fct * y[c];
                }
            }
            Complex[] x = new Complex[n];
            for (int r = n - 1; r >= 0; r--)
            {
                Complex s = y[r];
                for (int k = r + 1; k < n; k++)
                {
                    s -= a[r, k] * x[k];
                }
                x[r] = a[r, r] == Complex.Zero ? Complex.Zero : s / a[r, r];
            }
            return x;
        }

        #endregion

        #region Channel access

        /// <summary>Channel frequency list (Hz).</summary>
        internal List<double> ChannelFrequencies()
        {
            return CalObjects.Get(channel, "FrequencyList") as List<double> ?? new List<double>();
        }

        /// <summary>S-parameter table k of the channel (0..3 raw S11, S12, S21, S22; 4..7 corrected).</summary>
        internal List<FloatComplex> Table(int k)
        {
            IList tables = CalObjects.Get(CalObjects.Get(channel, "SparamData"), "SparamBuffer") as IList;
            return tables != null && k < tables.Count ? CalObjects.Buffer(tables[k]) : null;
        }

        /// <summary>Raw table of Sij on the two-port layout.</summary>
        private List<FloatComplex> RawTable(int i, int j)
        {
            return Table(((i - 1) % 2) * 2 + (j - 1) % 2);
        }

        /// <summary>Processing range of the channel.</summary>
        internal void Range(out int start, out int stop)
        {
            object pp = CalObjects.Get(channel, "PostProcessingParam");
            List<FloatComplex> t = Table(0);
            int last = t == null ? -1 : t.Count - 1;
            start = (int)CalObjects.Number(pp, "StartIndex", 0);
            stop = Math.Min((int)CalObjects.Number(pp, "StopIndex", last), last);
        }

        /// <summary>Writes the engine terms OC1..OCn into a coefficient collection.</summary>
        private void WriteTerms(object collection)
        {
            IList list = CalObjects.Get(collection, "Coefficients") as IList;
            if (list == null)
            {
                return;
            }
            for (int k = 0; k < list.Count; k++)
            {
                Complex[] t;
                if (terms.TryGetValue("OC" + (k + 1), out t))
                {
                    CalObjects.Write(CalObjects.Buffer(list[k]), t);
                }
            }
        }

        /// <summary>Loads the terms OC1..OCn a calibration left in a coefficient collection, on its frequencies; all-zero terms were not solved and are left out.</summary>
        internal void ReadTerms(object collection)
        {
            IList list = CalObjects.Get(collection, "Coefficients") as IList;
            List<double> f = CalObjects.Get(collection, "FrequencyList") as List<double>;
            if (list == null || f == null)
            {
                return;
            }
            for (int k = 0; k < list.Count; k++)
            {
                List<FloatComplex> data = CalObjects.Buffer(list[k]);
                if (data != null && data.Exists(c => c.Real != 0 || c.Imag != 0))
                {
                    terms["OC" + (k + 1)] = CalObjects.ToArray(data);
                }
            }
            termFrequencies = new List<double>(f);
        }

        private Complex Term(int oc, int i)
        {
            return Term(oc, i, Complex.Zero);
        }

        private Complex Term(int oc, int i, Complex fallback)
        {
            Complex[] t;
            return terms.TryGetValue("OC" + oc, out t) && i < t.Length ? t[i] : fallback;
        }

        private Dictionary<string, double> KitOf(string key)
        {
            Dictionary<string, double> d;
            if (!kit.TryGetValue(key, out d))
            {
                d = new Dictionary<string, double>();
                kit[key] = d;
            }
            return d;
        }

        private static double Value(Dictionary<string, double> p, string name, double fallback)
        {
            double v;
            return p.TryGetValue(name, out v) ? v : fallback;
        }

        #endregion
    }
}
