// Stand-in for the outside calibration engine (Rendalor.Calibration): reads the channel's own objects, which it receives untyped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using System.Reflection;
using CenterSpace.NMath.Core;

namespace Rendalor.Calibration
{
    /// <summary>Reads properties, indexers and buffers of the channel objects handed to the engine.</summary>
    internal static class CalObjects
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Value of a property or field (explicit interface implementations included), or null.</summary>
        internal static object Get(object target, string name)
        {
            for (Type t = target == null ? null : target.GetType(); t != null; t = t.BaseType)
            {
                foreach (PropertyInfo p in t.GetProperties(All))
                {
                    if ((p.Name == name || p.Name.EndsWith("." + name)) && p.GetIndexParameters().Length == 0)
                    {
                        try
                        {
                            return p.GetValue(target, null);
                        }
                        catch (TargetInvocationException)
                        {
                            return null;
                        }
                    }
                }
                FieldInfo f = t.GetField(name, All);
                if (f != null)
                {
                    return f.GetValue(target);
                }
            }
            return null;
        }

        /// <summary>Numeric value of a property, or the fallback.</summary>
        internal static double Number(object target, string name, double fallback)
        {
            object v = Get(target, name);
            return v is IConvertible && !(v is string) ? Convert.ToDouble(v) : fallback;
        }

        /// <summary>Element of a list or one-argument indexer (int or enum key), or null.</summary>
        internal static object Item(object target, object key)
        {
            if (target == null)
            {
                return null;
            }
            IList list = target as IList;
            if (list != null && key is int)
            {
                int i = (int)key;
                return i >= 0 && i < list.Count ? list[i] : null;
            }
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                foreach (PropertyInfo p in t.GetProperties(All))
                {
                    ParameterInfo[] ps = p.GetIndexParameters();
                    if (ps.Length != 1)
                    {
                        continue;
                    }
                    Type pt = ps[0].ParameterType;
                    object k = pt.IsInstanceOfType(key) ? key : pt.IsEnum ? Enum.ToObject(pt, Convert.ToInt64(key)) : null;
                    if (k != null)
                    {
                        try
                        {
                            return p.GetValue(target, new object[] { k });
                        }
                        catch (TargetInvocationException)
                        {
                            return null;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>Data buffer of a ratio-data object, or the object itself when it is a buffer.</summary>
        internal static List<FloatComplex> Buffer(object data)
        {
            return data as List<FloatComplex> ?? Get(data, "DataBuffer") as List<FloatComplex> ?? Get(data, "DataValue") as List<FloatComplex>;
        }

        /// <summary>Port numbers (1..4) named by a port enum value, e.g. S11 -> 1, Ports12 -> 1, 2.</summary>
        internal static List<int> Ports(object port)
        {
            List<int> ports = new List<int>();
            if (port == null)
            {
                return ports;
            }
            string s = port.ToString();
            foreach (char c in s)
            {
                if (c >= '1' && c <= '4' && !ports.Contains(c - '0'))
                {
                    ports.Add(c - '0');
                }
            }
            if (ports.Count == 0)
            {
                string[] words = { "One", "Two", "Three", "Four" };
                for (int i = 0; i < words.Length; i++)
                {
                    if (s.IndexOf(words[i], StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        ports.Add(i + 1);
                    }
                }
            }
            if (ports.Count == 0 && s.Length <= 4 && s.Trim('A', 'B', 'C', 'D').Length == 0)
            {
                foreach (char c in s)
                {
                    ports.Add(c - 'A' + 1);
                }
            }
            return ports;
        }

        /// <summary>The first of the given names that the value's enum defines for the same value (an alias hides it from ToString), else its own name.</summary>
        internal static string NameOf(Enum value, params string[] names)
        {
            foreach (string name in names)
            {
                if (Enum.IsDefined(value.GetType(), name) && Enum.Parse(value.GetType(), name).Equals(value))
                {
                    return name;
                }
            }
            return value.ToString();
        }

        /// <summary>Converts to a double-precision complex.</summary>
        internal static Complex ToComplex(FloatComplex c)
        {
            return new Complex(c.Real, c.Imag);
        }

        /// <summary>Converts to the single-precision complex of the channel buffers.</summary>
        internal static FloatComplex ToFloat(Complex c)
        {
            return new FloatComplex((float)c.Real, (float)c.Imaginary);
        }

        /// <summary>Copies a buffer into a complex array.</summary>
        internal static Complex[] ToArray(IList<FloatComplex> data)
        {
            Complex[] a = new Complex[data == null ? 0 : data.Count];
            for (int i = 0; i < a.Length; i++)
            {
                a[i] = ToComplex(data[i]);
            }
            return a;
        }

        /// <summary>Writes values into a buffer, growing it when shorter.</summary>
        internal static void Write(IList<FloatComplex> target, Complex[] values)
        {
            if (target == null || values == null)
            {
                return;
            }
            for (int i = 0; i < values.Length; i++)
            {
                if (i < target.Count)
                {
                    target[i] = ToFloat(values[i]);
                }
                else
                {
                    target.Add(ToFloat(values[i]));
                }
            }
        }
    }

    /// <summary>An enum value held by the engine that compares with the caller's enum.</summary>
    public struct EnumValue
    {
        private readonly Enum value;

        /// <summary>Wraps an enum value.</summary>
        public EnumValue(Enum value)
        {
            this.value = value;
        }

        /// <summary>True when both name the same enum value.</summary>
        public static bool operator ==(EnumValue a, Enum b)
        {
            return Equals(a.value, b);
        }

        /// <summary>True when the values differ.</summary>
        public static bool operator !=(EnumValue a, Enum b)
        {
            return !Equals(a.value, b);
        }

        /// <summary>Compares with an enum or another EnumValue.</summary>
        public override bool Equals(object obj)
        {
            return obj is EnumValue ? Equals(value, ((EnumValue)obj).value) : Equals(value, obj);
        }

        /// <summary>Hash of the held value.</summary>
        public override int GetHashCode()
        {
            return value == null ? 0 : value.GetHashCode();
        }

        /// <summary>Name of the held value.</summary>
        public override string ToString()
        {
            return value == null ? string.Empty : value.ToString();
        }
    }

    /// <summary>Spline interpolation of complex data.</summary>
    internal static class CubicSpline
    {
        /// <summary>Interpolates complex data (real and imaginary parts separately).</summary>
        internal static Complex[] Interpolate(IList<double> xs, Complex[] ys, IList<double> at)
        {
            double[] re = new double[ys.Length], im = new double[ys.Length];
            for (int i = 0; i < ys.Length; i++)
            {
                re[i] = ys[i].Real;
                im[i] = ys[i].Imaginary;
            }
            NaturalCubicSpline sr = new NaturalCubicSpline(xs, re), si = new NaturalCubicSpline(xs, im);
            Complex[] r = new Complex[at.Count];
            for (int i = 0; i < r.Length; i++)
            {
                r[i] = new Complex(sr.Evaluate(at[i]), si.Evaluate(at[i]));
            }
            return r;
        }
    }
}
