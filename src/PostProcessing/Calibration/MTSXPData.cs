using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// Base of the Touchstone (SnP) data sets: a frequency list in Hz and one list per S-parameter.
    /// </summary>
    internal abstract class MTSXPData : IMTSXPData
    {
        #region Fields
        protected int numpoints;
        protected List<double> freqlist;
        protected Dictionary<SparamSXPEnum, List<FloatComplex>> list;
        protected FloatComplex zeroval = new FloatComplex(0, 0);
        private const double KPID180 = Math.PI / 180.0;
        private const double K180DPI = 180.0 / Math.PI;
        #endregion

        #region Properties
        /// <summary>Number of frequency points.</summary>
        public int NumPoints
        {
            get { return numpoints; }
            set { numpoints = value; }
        }

        /// <summary>Frequencies in Hz.</summary>
        public List<double> FreqList
        {
            get { return freqlist; }
        }

        /// <summary>The S-parameter lists by parameter.</summary>
        public IDictionary<SparamSXPEnum, List<FloatComplex>> SparamData
        {
            get { return list; }
        }

        /// <summary>S11 Parameter</summary>
        public List<FloatComplex> S11
        {
            get { return list[SparamSXPEnum.eS11]; }
            internal set { list[SparamSXPEnum.eS11] = value; }
        }

        /// <summary>S12 Parameter</summary>
        public List<FloatComplex> S12
        {
            get { return list[SparamSXPEnum.eS12]; }
            internal set { list[SparamSXPEnum.eS12] = value; }
        }

        /// <summary>S21 Parameter</summary>
        public List<FloatComplex> S21
        {
            get { return list[SparamSXPEnum.eS21]; }
            internal set { list[SparamSXPEnum.eS21] = value; }
        }

        /// <summary>S22 Parameter</summary>
        public List<FloatComplex> S22
        {
            get { return list[SparamSXPEnum.eS22]; }
            internal set { list[SparamSXPEnum.eS22] = value; }
        }
        #endregion

        #region Construction helpers
        /// <summary>
        /// Creates empty lists for the given parameters and one zero per frequency; a trailing -1
        /// frequency is an end marker and is dropped.
        /// </summary>
        protected void InitZero(List<double> freqs, SparamSXPEnum[] terms)
        {
            NumPoints = freqs.Count;
            if (NumPoints > 0 && freqs[NumPoints - 1] == -1)
            {
                NumPoints--;
            }
            freqlist = new List<double>(NumPoints);
            list = new Dictionary<SparamSXPEnum, List<FloatComplex>>();
            foreach (SparamSXPEnum term in terms)
            {
                list.Add(term, new List<FloatComplex>(NumPoints));
            }
            for (int i = 0; i < NumPoints; i++)
            {
                freqlist.Add(freqs[i]);
                foreach (List<FloatComplex> values in list.Values)
                {
                    values.Add(zeroval);
                }
            }
        }

        /// <summary>
        /// Reads a file into empty lists of the given parameters; errors name the file and line.
        /// </summary>
        protected void InitFromFile(string filename, SparamSXPEnum[] terms, string kind)
        {
            if (!File.Exists(filename))
            {
                throw new Exception("File " + filename + " not found");
            }
            freqlist = new List<double>();
            list = new Dictionary<SparamSXPEnum, List<FloatComplex>>();
            foreach (SparamSXPEnum term in terms)
            {
                list.Add(term, new List<FloatComplex>());
            }
            int numstrings = 0;
            try
            {
                NumPoints = LoadFile(filename, ref numstrings);
            }
            catch
            {
                throw new Exception(kind + " file " + filename + " line " + numstrings.ToString() + " is corrupted");
            }
        }
        #endregion

        #region Cleanup
        /// <summary>Empties every S-parameter list and the frequency list.</summary>
        public void CleanAndClear()
        {
            foreach (List<FloatComplex> values in list.Values)
            {
                values.Clear();
            }
            list.Clear();
            freqlist.Clear();
            numpoints = 0;
        }
        #endregion

        #region File reading
        /// <summary>Loads a file and gives the number of frequency points read.</summary>
        public abstract int LoadFile(string filename, ref int numstrings);

        /// <summary>
        /// Reads a Touchstone file whose points hold the given parameters in file order, spread
        /// over any number of lines; gives the number of points.
        /// </summary>
        protected int LoadTouchstone(string filename, SparamSXPEnum[] fileOrder, ref int numstrings)
        {
            int points = 0;
            double freqmult = 1e9;
            ConvMode mode = ConvMode.MagPhase;
            int expected = 1 + 2 * fileOrder.Length;
            List<string> pending = new List<string>(expected);

            using (StreamReader sr = new StreamReader(filename))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    numstrings++;
                    line = line.Trim().ToUpper();
                    int comment = line.IndexOf('!');
                    if (comment >= 0)
                    {
                        line = line.Substring(0, comment).Trim();
                    }
                    if (line.Length == 0 || line[0] == ';')
                    {
                        continue;
                    }
                    string[] parts = CrunchLine(line.Replace('#', ' ')).Trim().Split(' ');
                    if (line[0] == '#')
                    {
                        ReadOptions(parts, ref freqmult, ref mode);
                        continue;
                    }
                    pending.AddRange(parts);
                    if (pending.Count > expected)
                    {
                        throw new Exception("Too many values");
                    }
                    if (pending.Count == expected)
                    {
                        freqlist.Add(freqmult * Convert.ToDouble(pending[0], CultureInfo.InvariantCulture));
                        for (int i = 0; i < fileOrder.Length; i++)
                        {
                            list[fileOrder[i]].Add(ConvertSParam(mode, pending[1 + 2 * i], pending[2 + 2 * i]));
                        }
                        pending.Clear();
                        points++;
                    }
                }
            }
            if (pending.Count != 0)
            {
                throw new Exception("Incomplete point");
            }
            return points;
        }

        /// <summary>
        /// Reads the frequency unit and data format of the option line.
        /// </summary>
        private static void ReadOptions(string[] parts, ref double freqmult, ref ConvMode mode)
        {
            foreach (string part in parts)
            {
                switch (part)
                {
                    case "HZ": freqmult = 1.0; break;
                    case "KHZ": freqmult = 1e3; break;
                    case "MHZ": freqmult = 1e6; break;
                    case "GHZ": freqmult = 1e9; break;
                    case "DB": mode = ConvMode.LogMagPhase; break;
                    case "MA": mode = ConvMode.MagPhase; break;
                    case "RI": mode = ConvMode.RealImag; break;
                }
            }
        }

        /// <summary>
        /// Turns tabs into spaces and runs of spaces into one.
        /// </summary>
        public string CrunchLine(string inputline)
        {
            StringBuilder sb = new StringBuilder(inputline.Replace('\t', ' '));
            int before;
            do
            {
                before = sb.Length;
                sb.Replace("  ", " ");
            }
            while (sb.Length != before);
            return sb.ToString();
        }

        /// <summary>
        /// Converts a value pair in the file format (dB/angle, magnitude/angle or real/imaginary) to complex.
        /// </summary>
        public FloatComplex ConvertSParam(ConvMode convmode, string sx, string sy)
        {
            double tx = Convert.ToDouble(sx, CultureInfo.InvariantCulture);
            double ty = Convert.ToDouble(sy, CultureInfo.InvariantCulture);
            switch (convmode)
            {
                case ConvMode.LogMagPhase:
                    tx = Math.Pow(10.0, 0.05 * tx);
                    ty *= KPID180;
                    return new FloatComplex(tx * Math.Cos(ty), tx * Math.Sin(ty));
                case ConvMode.MagPhase:
                    ty *= KPID180;
                    return new FloatComplex(tx * Math.Cos(ty), tx * Math.Sin(ty));
                default:
                    return new FloatComplex(tx, ty);
            }
        }
        #endregion

        #region File writing
        /// <summary>
        /// Writes the data as a Touchstone file in GHz with a 50 ohm reference.
        /// </summary>
        public void WriteFile(int convmode, string filename)
        {
            ConvMode mode = (ConvMode)convmode;
            using (StreamWriter sw = new StreamWriter(filename))
            {
                sw.WriteLine("! {0}", DateTime.Now.ToString());
                string format = mode == ConvMode.LogMagPhase ? "DB" : (mode == ConvMode.MagPhase ? "MA" : "RI");
                sw.WriteLine("# GHZ S {0} R 50.0", format);
                writeValues(sw, 1e-9, mode);
            }
        }

        /// <summary>Writes the data lines of every point.</summary>
        protected abstract void writeValues(StreamWriter sw, double multiplier, ConvMode cnvmode);

        /// <summary>
        /// Converts a complex value to the file format; zero stays zero.
        /// </summary>
        public FloatComplex ConvertSParamOut(ConvMode convmode, FloatComplex rei)
        {
            double tx = rei.Real;
            double ty = rei.Imag;
            if (tx == 0.0 && ty == 0.0)
            {
                return rei;
            }
            switch (convmode)
            {
                case ConvMode.LogMagPhase:
                    return new FloatComplex(10.0 * Math.Log10(tx * tx + ty * ty), K180DPI * Math.Atan2(ty, tx));
                case ConvMode.MagPhase:
                    return new FloatComplex(Math.Sqrt(tx * tx + ty * ty), K180DPI * Math.Atan2(ty, tx));
                default:
                    return rei;
            }
        }

        /// <summary>
        /// Formats a number in exponent form, with an extra space before non-negative values.
        /// </summary>
        public string formfloat(float n)
        {
            return n < 0 ? string.Format(CultureInfo.InvariantCulture, " {0,0:E8}", n) : string.Format(CultureInfo.InvariantCulture, "  {0,0:E8}", n);
        }

        /// <summary>
        /// Writes the frequency and the given parameters of each point, one line per row of the matrix.
        /// </summary>
        protected void WriteRows(StreamWriter sw, double multiplier, ConvMode cnvmode, SparamSXPEnum[] fileOrder, int perLine)
        {
            for (int i = 0; i < NumPoints; i++)
            {
                sw.Write(string.Format(CultureInfo.InvariantCulture, "{0,0:F12}", multiplier * FreqList[i]));
                for (int t = 0; t < fileOrder.Length; t++)
                {
                    FloatComplex value = ConvertSParamOut(cnvmode, list[fileOrder[t]][i]);
                    sw.Write(formfloat(value.Real));
                    sw.Write(formfloat(value.Imag));
                    if ((t + 1) % perLine == 0)
                    {
                        sw.WriteLine();
                    }
                }
            }
        }
        #endregion
    }
}
