// Stand-in for the outside calibration engine (Rendalor.Calibration): S-parameters of modelled embedding circuits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using CenterSpace.NMath.Core;

namespace Rendalor.Calibration
{
    /// <summary>Element values of a modelled circuit (ohms, farads, henries, metres, dB, hertz).</summary>
    public enum CircuitParam
    {
        /// <summary>Reference impedance of the ports.</summary>
        REF_IMP,
        /// <summary>Line length.</summary>
        LINE_LENGTH,
        /// <summary>Line loss in dB at REF_FREQ (even mode for coupled lines).</summary>
        LINE_LOSS,
        /// <summary>Frequency at which the loss is given.</summary>
        REF_FREQ,
        /// <summary>Line impedance (even mode for coupled lines).</summary>
        LINE_IMP,
        /// <summary>Relative permittivity (even mode for coupled lines).</summary>
        REL_DIELEC,
        /// <summary>Capacitance.</summary>
        CAP,
        /// <summary>Inductance.</summary>
        IND,
        /// <summary>Resistance.</summary>
        RES,
        /// <summary>Odd-mode loss in dB at REF_FREQ.</summary>
        LOSS_ODD,
        /// <summary>Odd-mode impedance.</summary>
        IMP_ODD,
        /// <summary>Odd-mode relative permittivity.</summary>
        REL_DIELEC_ODD
    }

    /// <summary>Creates circuit models that fill a data object with their S-parameters.</summary>
    public class CalCircuitFactory
    {
        /// <summary>Orders a two-port model writing into two-port data.</summary>
        public CalCircuitModel orderCircuit(Enum circuitType, object data)
        {
            return new CalCircuitModel(circuitType, data);
        }

        /// <summary>Orders a coupled-line model writing into four-port data for the given ports.</summary>
        public CalCircuitModel orderCircuit(Enum circuitType, object data, Enum calPort)
        {
            return new CalCircuitModel(circuitType, data);
        }
    }

    /// <summary>Circuit model: series R + jwL, shunt jwC, then a line; coupled lines by even and odd modes.</summary>
    public class CalCircuitModel
    {
        private readonly string type;
        private readonly object data;
        private readonly Dictionary<CircuitParam, double> values = new Dictionary<CircuitParam, double>();

        /// <summary>Creates the model of a circuit type writing into a data object.</summary>
        internal CalCircuitModel(Enum circuitType, object data)
        {
            type = circuitType == null ? string.Empty : circuitType.ToString();
            this.data = data;
        }

        /// <summary>Sets one element value.</summary>
        public void SetParameter(CircuitParam parameter, double value)
        {
            values[parameter] = value;
        }

        /// <summary>Computes the S-parameters at every frequency of the data object and writes them into it.</summary>
        public void createCircuit()
        {
            List<double> f = CalObjects.Get(data, "FreqList") as List<double> ?? new List<double>();
            double z0 = Value(CircuitParam.REF_IMP, 50.0);
            if (type.StartsWith("THREE_PORT", StringComparison.Ordinal))
            {
                WriteFourPort(f, z0);
                return;
            }
            Complex[][] s = { new Complex[f.Count], new Complex[f.Count], new Complex[f.Count], new Complex[f.Count] };
            for (int i = 0; i < f.Count; i++)
            {
                Complex[] t = Chain(f[i], z0);
                Complex[] p = TwoPortMath.ToS(t, z0);
                if (type == "REFLECT_LINE")
                {
                    Complex g = (t[1] / t[3] - z0) / (t[1] / t[3] + z0);
                    p = new[] { g, Complex.Zero, Complex.Zero, g };
                }
                for (int k = 0; k < 4; k++)
                {
                    s[k][i] = p[k];
                }
            }
            TwoPortMath.Write(data, s);
        }

        /// <summary>ABCD matrix of the two-port model at frequency f.</summary>
        private Complex[] Chain(double f, double z0)
        {
            Complex jw = new Complex(0, 2 * Math.PI * f);
            double r = Value(CircuitParam.RES, 0), c = Value(CircuitParam.CAP, 0), l = Value(CircuitParam.IND, 0);
            Complex zs = jw * l, yp = jw * c;
            if (type == "PARALLEL_RESISTANCE")
            {
                yp += r > 0 ? 1 / r : 0;
            }
            else if (type == "SERIES_RESISTANCE")
            {
                zs += r / (1 + jw * r * c);
                yp = Complex.Zero;
            }
            else
            {
                zs += r;
            }
            Complex gl = TwoPortMath.Propagation(f, Value(CircuitParam.LINE_LENGTH, 0), Value(CircuitParam.REL_DIELEC, 0), Value(CircuitParam.LINE_LOSS, 0), Value(CircuitParam.REF_FREQ, 0));
            Complex[] t = TwoPortMath.Chain(TwoPortMath.Series(zs), TwoPortMath.Shunt(yp));
            return TwoPortMath.Chain(t, TwoPortMath.Line(Value(CircuitParam.LINE_IMP, z0), gl));
        }

        /// <summary>Coupled lines (line A ports 1-2, line B ports 3-4) with the type's element bridging them at mid-length.</summary>
        private void WriteFourPort(List<double> f, double z0)
        {
            IDictionary sp = CalObjects.Get(data, "SparamData") as IDictionary;
            if (sp == null)
            {
                return;
            }
            double length = Value(CircuitParam.LINE_LENGTH, 0), refFreq = Value(CircuitParam.REF_FREQ, 0);
            double ze = Value(CircuitParam.LINE_IMP, z0), zo = Value(CircuitParam.IMP_ODD, ze);
            double ere = Value(CircuitParam.REL_DIELEC, 1), ero = Value(CircuitParam.REL_DIELEC_ODD, ere);
            Complex[,][] s = new Complex[4, 4][];
            for (int a = 0; a < 4; a++)
            {
                for (int b = 0; b < 4; b++)
                {
                    s[a, b] = new Complex[f.Count];
                }
            }
            for (int i = 0; i < f.Count; i++)
            {
                Complex[] even = TwoPortMath.ToS(TwoPortMath.Line(ze, TwoPortMath.Propagation(f[i], length, ere, Value(CircuitParam.LINE_LOSS, 0), refFreq)), z0);
                Complex[] half = TwoPortMath.Line(zo, TwoPortMath.Propagation(f[i], length / 2, ero, Value(CircuitParam.LOSS_ODD, 0) / 2, refFreq));
                Complex[] odd = TwoPortMath.ToS(TwoPortMath.Chain(TwoPortMath.Chain(half, TwoPortMath.Shunt(OddBridge(f[i]))), half), z0);
                for (int a = 0; a < 4; a++)
                {
                    for (int b = 0; b < 4; b++)
                    {
                        int k = a % 2 == b % 2 ? 0 : 2;
                        s[a, b][i] = a / 2 == b / 2 ? (even[k] + odd[k]) / 2 : (even[k] - odd[k]) / 2;
                    }
                }
            }
            foreach (DictionaryEntry e in sp)
            {
                int k = Convert.ToInt32(e.Key);
                if (k >= 0 && k < 16)
                {
                    CalObjects.Write(e.Value as List<FloatComplex>, s[k / 4, k % 4]);
                }
            }
        }

        /// <summary>Odd-mode shunt admittance of the element between the lines (twice its admittance).</summary>
        private Complex OddBridge(double f)
        {
            Complex jw = new Complex(0, 2 * Math.PI * f);
            switch (type)
            {
                case "THREE_PORT_SHORTCKT":
                    return 2 / Math.Max(Value(CircuitParam.RES, 0), 1e-6);
                case "THREE_PORT_COPLANAR_WAVEGUIDE":
                    return 2 * jw * Value(CircuitParam.CAP, 0);
                case "THREE_PORT_STRIPLINE":
                    double l = Value(CircuitParam.IND, 0);
                    return l > 0 && f != 0 ? 2 / (jw * l) : Complex.Zero;
                default:
                    return Complex.Zero;
            }
        }

        private double Value(CircuitParam parameter, double fallback)
        {
            double v;
            return values.TryGetValue(parameter, out v) && v != 0 ? v : fallback;
        }
    }
}
