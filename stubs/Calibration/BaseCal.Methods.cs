// Stand-in for the outside calibration engine (Rendalor.Calibration): method-specific inputs and the calibrations this stand-in does not model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using CenterSpace.NMath.Core;

namespace Rendalor.Calibration
{
    /// <summary>Method-specific members of the calibration engine.</summary>
    public partial class BaseCal
    {
        #region LRX and ALRM settings

        /// <summary>Whether the first short is used on a port.</summary>
        public void UseShort_Port(Enum port, bool use)
        {
            settings["UseShort@" + port] = use;
        }

        /// <summary>Whether the second short is used on a port.</summary>
        public void UseShort2_Port(Enum port, bool use)
        {
            settings["UseShort2@" + port] = use;
        }

        /// <summary>Band break-point frequency of a port.</summary>
        public void BreakPoint_Port(Enum port, double frequency)
        {
            settings["BreakPoint@" + port] = frequency;
        }

        /// <summary>Reference-plane location of a port.</summary>
        public void RefPlane_Port(Enum port, Enum location)
        {
            settings["RefPlane@" + port] = location;
        }

        /// <summary>Cal method of a port in band 1.</summary>
        public void addPortMethod(Enum port, Enum method)
        {
            settings["Method1@" + port] = method;
        }

        /// <summary>Cal method of a port in band 2.</summary>
        public void addPortMethod2(Enum port, Enum method)
        {
            settings["Method2@" + port] = method;
        }

        /// <summary>Not computed by this stand-in (ALRM match modelling): the kit's match length of the port, else 0.</summary>
        public double getLengthZALRM(Enum port, Enum band)
        {
            return MatchValue(port, "Length");
        }

        /// <summary>Not computed by this stand-in (ALRM match modelling): the kit's match line impedance, else the reference impedance.</summary>
        public double getLINEIMPALRM(Enum port, Enum band)
        {
            double z = MatchValue(port, "Impedance");
            return z == 0 ? RefImpedance : z;
        }

        /// <summary>Not computed by this stand-in (ALRM match modelling): the kit's match inductance, else 0.</summary>
        public double getIndZALRM(Enum port, Enum band)
        {
            return MatchValue(port, "L0");
        }

        private double MatchValue(Enum port, string parameter)
        {
            foreach (KeyValuePair<string, Dictionary<string, double>> pair in kit)
            {
                List<int> p = CalObjects.Ports(port);
                if (pair.Key.StartsWith("LoadDevice") && p.Count > 0 && pair.Key.EndsWith("@" + p[0]) && pair.Value.ContainsKey(parameter))
                {
                    return pair.Value[parameter];
                }
            }
            return 0;
        }

        #endregion

        #region AutoCal

        /// <summary>Stores the AutoCal module's characterization data of a standard.</summary>
        public void SetCharData(Enum measurement, Enum port, object data)
        {
            settings["Char@" + measurement + "@" + port] = data;
        }

        /// <summary>Stores the AutoCal module's characterization data of a thru path.</summary>
        public void SetCharData(Enum measurement, Enum port, Enum response, object data)
        {
            settings["Char@" + measurement + "@" + port + "@" + response] = data;
        }

        /// <summary>Stores the model data of a named standard.</summary>
        public void SetCalStandardModelInterpData(string name, object data)
        {
            settings["Model@" + name] = data;
        }

        /// <summary>Not computed by this stand-in (characterization frequency interpolation): keeps the data as given.</summary>
        public void interpTSFreq()
        {
        }

        /// <summary>Not computed by this stand-in (AutoCal orientation test): returns 0, the caller's first orientation value.</summary>
        public int TestOrientation()
        {
            return 0;
        }

        /// <summary>Not computed by this stand-in (AutoCal assurance): returns 0, the caller's first status value.</summary>
        public int PerformAssurance()
        {
            return 0;
        }

        #endregion

        #region Cal merging, adapter removal, hybrid cal

        /// <summary>Merges two cals' bands: the result holds the points of both in frequency order, the first's where both have a frequency.</summary>
        public void MergeCal(object first, object second, object result)
        {
            SortedDictionary<double, KeyValuePair<IList, int>> points = new SortedDictionary<double, KeyValuePair<IList, int>>();
            foreach (object cal in new[] { first, second })
            {
                List<double> f = CalObjects.Get(cal, "FrequencyList") as List<double>;
                for (int i = 0; f != null && i < f.Count; i++)
                {
                    if (!points.ContainsKey(f[i]))
                    {
                        points[f[i]] = new KeyValuePair<IList, int>(CalObjects.Get(cal, "Coefficients") as IList, i);
                    }
                }
            }
            result.GetType().GetMethod("Resize").Invoke(result, new object[] { points.Count });
            List<double> freq = CalObjects.Get(result, "FrequencyList") as List<double>;
            IList terms = CalObjects.Get(result, "Coefficients") as IList;
            int n = 0;
            foreach (KeyValuePair<double, KeyValuePair<IList, int>> point in points)
            {
                freq[n] = point.Key;
                for (int k = 0; k < Math.Min(terms.Count, point.Value.Key.Count); k++)
                {
                    CalObjects.Buffer(terms[k])[n] = CalObjects.Buffer(point.Value.Key[k])[point.Value.Value];
                }
                n++;
            }
        }

        /// <summary>
        /// Not computed by this stand-in (adapter removal; the adapter is not modelled): the result takes the forward terms
        /// (port 1 and the path from it, OC1-OC6) of the first cal and the reverse terms (OC7-OC12) of the second.
        /// </summary>
        public void AdapterRemoval_Manual(object first, object second, object result, double electricalLength)
        {
            CopyCoefficients(first, result);
            IList b = CalObjects.Get(second, "Coefficients") as IList;
            IList r = CalObjects.Get(result, "Coefficients") as IList;
            for (int k = 6; b != null && r != null && k < Math.Min(12, Math.Min(b.Count, r.Count)); k++)
            {
                CalObjects.Write(CalObjects.Buffer(r[k]), CalObjects.ToArray(CalObjects.Buffer(b[k])));
            }
        }

        /// <summary>Not computed by this stand-in (adapter removal): as the overload without a port.</summary>
        public void AdapterRemoval_Manual(object first, object second, object result, double electricalLength, Enum port)
        {
            AdapterRemoval_Manual(first, second, result, electricalLength);
        }

        /// <summary>Not computed by this stand-in (AutoCal adapter removal): copies the first cal's terms into the result.</summary>
        public void AdapterRemoval_AC(object first, object second, object result, double adapterLength, Enum port)
        {
            CopyCoefficients(first, result);
        }

        /// <summary>Loads a port's Ed, Es and Er from a saved cal's terms (OC1..3 for port 1, OC7..9 for port 2) for a hybrid cal.</summary>
        public void LoadHybridCal(object collection, Enum calType, Enum port)
        {
            IList list = CalObjects.Get(collection, "Coefficients") as IList;
            List<int> ports = CalObjects.Ports(port);
            int b = ports.Count > 0 && ports[0] == 2 ? 6 : 0;
            for (int k = 0; list != null && b + k < list.Count && k < 3; k++)
            {
                terms["OC" + (b + k + 1)] = CalObjects.ToArray(CalObjects.Buffer(list[b + k]));
            }
        }

        /// <summary>Hybrid cal: the loaded port terms and the measured thru give the full two-port terms (the known-thru solve).</summary>
        public void PerformHybridCal()
        {
            PerformCal();
        }

        private static void CopyCoefficients(object from, object to)
        {
            IList a = CalObjects.Get(from, "Coefficients") as IList;
            IList b = CalObjects.Get(to, "Coefficients") as IList;
            for (int k = 0; a != null && b != null && k < Math.Min(a.Count, b.Count); k++)
            {
                CalObjects.Write(CalObjects.Buffer(b[k]), CalObjects.ToArray(CalObjects.Buffer(a[k])));
            }
        }

        #endregion

        #region Network extraction

        /// <summary>
        /// Network extraction, plainest (marked): the network between the outer cal's plane (calA) and the inner cal's (calB)
        /// at port 1 goes to xFile, at port 2 to yFile, its port 1 on the outer side; only points both cals hold (no
        /// interpolation). From each cal's reflection terms of the port as M = [[Er - Ed Es, Ed], [-Es, 1]], the network is
        /// Mouter^-1 Minner; S21 = S12, the root of S21 S12 that is the principal one at the first point and continuous after
        /// it (no electrical length is given).
        /// </summary>
        public void NetworkExtraction(object calA, object calB, object xFile, object yFile)
        {
            ExtractPortNetwork(calA, calB, xFile, 0, 0);
            ExtractPortNetwork(calA, calB, yFile, 6, 0);
        }

        /// <summary>
        /// Network extraction type A, plainest (marked): the network at portB between the outer cal's plane (calA) and the
        /// inner cal's (calB) goes to xFile, as the network extraction computes it for that port (reflection terms only);
        /// S21 = S12 is the root of S21 S12 nearer exp(-j 2 pi f length / c) at the first point (length: the network's
        /// electrical length in metres) and continuous after it. portA, the other port of the inner cal, is not read.
        /// </summary>
        public void NetworkExtraction_TypeA(object calA, object calB, object xFile, double length, Enum portA, Enum portB)
        {
            List<double> f = (List<double>)CalObjects.Get(xFile, "FreqList");
            Complex hint = f.Count > 0 ? Complex.Exp(new Complex(0, -2 * Math.PI * f[0] * length / 299792458.0)) : Complex.One;
            ExtractPortNetwork(calA, calB, xFile, 6 * Convert.ToInt32(portB), hint);
        }

        /// <summary>
        /// The network between two cals' planes at the port whose reflection terms start at term k, into file: S21 = S12 is
        /// the root of S21 S12 nearer hint at the first point (the principal one for a hint of 0) and continuous after it.
        /// </summary>
        private static void ExtractPortNetwork(object calA, object calB, object file, int k, Complex hint)
        {
            IList a = CalObjects.Get(calA, "Coefficients") as IList, b = CalObjects.Get(calB, "Coefficients") as IList;
            List<double> fa = CalObjects.Get(calA, "FrequencyList") as List<double>, fb = CalObjects.Get(calB, "FrequencyList") as List<double>;
            Func<IList, int, int, Complex> term = (list, n, i) => CalObjects.ToComplex(CalObjects.Buffer(list[n])[i]);
            List<double> f = (List<double>)CalObjects.Get(file, "FreqList");
            Complex root = hint;
            for (int i = 0; i < f.Count; i++)
            {
                int ia = fa.IndexOf(f[i]), ib = fb.IndexOf(f[i]);
                if (ia < 0 || ib < 0)
                {
                    continue;
                }
                Complex ed = term(a, k, ia), es = term(a, k + 1, ia), m = term(a, k + 2, ia) - ed * es;
                Complex ed2 = term(b, k, ib), es2 = term(b, k + 1, ib), n = term(b, k + 2, ib) - ed2 * es2;
                Complex d = es * ed2 + m, s11 = (ed2 - ed) / d, s22 = (m * es2 - es * n) / d;
                Complex t = Complex.Sqrt((n + ed * es2) / d + s11 * s22);
                root = (t - root).Magnitude > (t + root).Magnitude ? -t : t;
                Complex[] s = { s11, root, root, s22 };
                string[] names = { "S11", "S21", "S12", "S22" };
                for (int j = 0; j < 4; j++)
                {
                    ((List<FloatComplex>)CalObjects.Get(file, names[j]))[i] = CalObjects.ToFloat(s[j]);
                }
            }
        }

        /// <summary>Not computed by this stand-in (network extraction type B).</summary>
        public void NetworkExtraction_TypeB(object calA, object calB, object xFile, double length, Enum port)
        {
        }

        /// <summary>Not computed by this stand-in (network extraction type C).</summary>
        public void NetworkExtraction_TypeC(object calA, object calB, object xFile, object yFile, Enum portA, Enum portB)
        {
        }

        /// <summary>
        /// Not computed by this stand-in (network extraction type D, the split of the two-port measured in xFile into its
        /// halves): both halves are taken matched and alike, yFile the one at the first port and zFile the other; each passes
        /// the root of the measured S21 (S21 = S12) nearer exp(-j 2 pi f length / c) at the first point (length: a half's
        /// electrical length in metres) and continuous after it.
        /// </summary>
        public void NetworkExtraction_TypeD(object xFile, object yFile, object zFile, double length)
        {
            List<double> f = (List<double>)CalObjects.Get(xFile, "FreqList");
            List<FloatComplex> s21 = (List<FloatComplex>)CalObjects.Get(xFile, "S21");
            Complex root = f.Count > 0 ? Complex.Exp(new Complex(0, -2 * Math.PI * f[0] * length / 299792458.0)) : Complex.One;
            string[] names = { "S11", "S21", "S12", "S22" };
            for (int i = 0; i < f.Count && i < s21.Count; i++)
            {
                Complex t = Complex.Sqrt(CalObjects.ToComplex(s21[i]));
                root = (t - root).Magnitude > (t + root).Magnitude ? -t : t;
                Complex[] s = { Complex.Zero, root, root, Complex.Zero };
                foreach (object half in new[] { yFile, zFile })
                {
                    for (int j = 0; j < 4; j++)
                    {
                        ((List<FloatComplex>)CalObjects.Get(half, names[j]))[i] = CalObjects.ToFloat(s[j]);
                    }
                }
            }
        }

        /// <summary>Not computed by this stand-in (network extraction type E).</summary>
        public void NetworkExtraction_TypeE(object calA, object calB, object pxFile, object pyFile, object pzFile, object pwFile, double length1, double length2, double length3, double length4)
        {
        }

        /// <summary>Not computed by this stand-in (network extraction type F).</summary>
        public void NetworkExtraction_TypeF(object xFile, object pxFile, object pyFile, object pzFile, object pwFile, double length1, double length2)
        {
        }

        /// <summary>Not computed by this stand-in (network extraction type G).</summary>
        public void NetworkExtraction_TypeG(object xFile, object pxFile, object pyFile)
        {
        }

        #endregion
    }
}
