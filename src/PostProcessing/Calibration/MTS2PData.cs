/*
 * Holds two-port S-parameter data as a frequency list plus four parallel complex lists (S11, S12,
 * S21, S22), one entry per point, and moves it to and from two-port Touchstone-style text files.
 * Constructors fill the lists from caller lists, a keyed dictionary or another instance, or
 * zero-fill them on a frequency grid. The file constructor parses a file through LoadS2PFile,
 * which uses CrunchLine to normalise whitespace and ConvertSParam to turn each value pair into
 * real/imaginary form. writes2pfile goes the other way through ConvertSParamOut and formfloat,
 * writing frequency in GHz. All five lists must stay the same length, and loops run to NumPoints,
 * so NumPoints must not exceed their count.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.IO;
using System.Globalization;
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;
using ObneTec.PostProcessing;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    public class MTS2PData : IMTS2PData
    {
        /// <summary>
        /// Loop bound for the copy constructor and writes2pfile; the public setter does not resize
        /// the lists, so it can drift from their real length.
        /// </summary>
        private int numpoints;

        public int NumPoints
        {
            get { return numpoints; }
            set { numpoints = value; }
        }

        /// <summary>
        /// Frequencies in hertz after loading, because file values are multiplied by the unit
        /// factor from the option line.
        /// </summary>
        private List<double> freqlist;
        public List<double> FreqList
        {
            get { return freqlist; }
        }

        /// <summary>
        /// Stored as real/imaginary pairs whatever format the source used; index i belongs to
        /// FreqList[i].
        /// </summary>
        private List<FloatComplex> s11;
        public List<FloatComplex> S11
        {
            get { return s11; }
        }

        private List<FloatComplex> s12;
        public List<FloatComplex> S12
        {
            get { return s12; }
        }

        private List<FloatComplex> s21;
        public List<FloatComplex> S21
        {
            get { return s21; }
        }

        private List<FloatComplex> s22;
        public List<FloatComplex> S22
        {
            get { return s22; }
        }

        /// <summary>
        /// dzero seeds conversion results; fzero is the threshold for the all-zero test in
        /// ConvertSParamOut and the sign test in formfloat.
        /// </summary>
        private double dzero = (double)0.0;
        private double fzero = (double)0.0;

        /// <summary>
        /// File phases are in degrees while Math trigonometry works in radians, hence both
        /// conversion factors.
        /// </summary>
        private double KPID180 = Math.PI / (double)180.0;
        private double K180DPI = (double)180.0 / Math.PI;
        private double valten = (double)10.0;
        /// <summary>
        /// 0.05 is 1/20, so 10^(0.05*dB) turns decibels into a linear magnitude, e.g. 20 dB gives
        /// 10.
        /// </summary>
        private double onedtwenty = (double)0.05;
        private FloatComplex zeroval = new FloatComplex(0,0);

        /// <summary>
        /// Rejects inputs whose five lists differ in length, then copies the elements into new
        /// lists, so later adds or removals on the caller's lists leave this instance unchanged.
        /// </summary>
        public MTS2PData(List<double> Oflist, List<FloatComplex> OS11, List<FloatComplex> OS12, List<FloatComplex> OS21,List<FloatComplex> OS22)
        {
            int numpts = Oflist.Count;

            if ((numpts == OS11.Count) && (numpts == OS12.Count) && (numpts == OS21.Count) && (numpts == OS22.Count))
            { 
                freqlist = new List<double>();
                s11 = new List<FloatComplex>();
                s12 = new List<FloatComplex>();
                s21 = new List<FloatComplex>();
                s22 = new List<FloatComplex>();
            
                NumPoints = numpts;
                for (int i = 0; i < NumPoints;i++)
                {
                    FreqList.Add(Oflist[i]);
                    S11.Add(OS11[i]);
                    S12.Add(OS12[i]);
                    S21.Add(OS21[i]);
                    S22.Add(OS22[i]);
                }
            }
            else
            {
                throw new Exception("Element count mismatch in components to copy");
            }
        }

        /// <summary>
        /// The point count comes from the frequency list alone; each of the four keys must exist
        /// and its list hold at least that many items, or the indexer throws part way through the
        /// copy.
        /// </summary>
        public MTS2PData(IDictionary<SparamSXPEnum, List<FloatComplex>> list, List<double> Oflist)
        {
            int numpts = Oflist.Count;
            freqlist = new List<double>();
            s11 = new List<FloatComplex>();
            s12 = new List<FloatComplex>();
            s21 = new List<FloatComplex>();
            s22 = new List<FloatComplex>();

            NumPoints = numpts;
            for (int i = 0; i < NumPoints; i++)
            {
                FreqList.Add(Oflist[i]);
                S11.Add(list[SparamSXPEnum.S11][i]);
                S12.Add(list[SparamSXPEnum.S12][i]);
                S21.Add(list[SparamSXPEnum.S21][i]);
                S22.Add(list[SparamSXPEnum.S22][i]);
            }

        }

        /// <summary>
        /// Builds fresh lists and copies the first other.NumPoints entries of each, so the two
        /// instances share no list objects.
        /// </summary>
        public MTS2PData(MTS2PData other)
        {
            freqlist = new List<double>();
            s11 = new List<FloatComplex>();
            s12 = new List<FloatComplex>();
            s21 = new List<FloatComplex>();
            s22 = new List<FloatComplex>();

            NumPoints = other.NumPoints;
            for (int i = 0; i < NumPoints; i++)
            {
                FreqList.Add(other.FreqList[i]);
                S11.Add(other.S11[i]);
                S12.Add(other.S12[i]);
                S21.Add(other.S21[i]);
                S22.Add(other.S22[i]);
            }

        }

        /// <summary>
        /// Template on a given frequency grid: every S-parameter starts at 0+0i, ready to be filled
        /// by index.
        /// </summary>
        public MTS2PData(double[] Frequency)
        {
            NumPoints = Frequency.Length;
            freqlist = new List<double>(NumPoints);
            s11 = new List<FloatComplex>(NumPoints);
            s12 = new List<FloatComplex>(NumPoints);
            s21 = new List<FloatComplex>(NumPoints);
            s22 = new List<FloatComplex>(NumPoints);

            
            for (int i = 0; i < NumPoints; i++)
            {
                freqlist.Add(Frequency[i]);
                s11.Add(zeroval);
                s12.Add(zeroval);
                s21.Add(zeroval);
                s22.Add(zeroval);
            }

        }

        /// <summary>
        /// Lists are created before loading because LoadS2PFile appends through the properties. Any
        /// failure in the parse, including the empty-message format errors, is replaced by one
        /// exception naming the file and numstrs, the count of lines fully handled before the
        /// failing one.
        /// </summary>
        public MTS2PData(string filename)
        {
            int numstrs = 0;
            if (File.Exists(filename))
            {
                freqlist = new List<double>();
                s11 = new List<FloatComplex>();
                s12 = new List<FloatComplex>();
                s21 = new List<FloatComplex>();
                s22 = new List<FloatComplex>();
                
                try
                {
                    NumPoints = LoadS2PFile(filename,ref numstrs);
                }
                catch
                {
                    throw new Exception("S2P file " + filename + " line " + numstrs.ToString() + " is corrupted");
                }
            }
            else
            {
                throw new Exception("File " + filename + " not found");
            }
        }
        /// <summary>
        /// A trailing -1 acts as an end marker and is dropped, e.g. {1e9, 2e9, -1} gives two
        /// zero-filled points. An empty list throws, since the check indexes freqs[-1].
        /// </summary>
        public MTS2PData(List<double> freqs)
        {
            NumPoints = freqs.Count;
            if(freqs[numpoints - 1] == -1)
            {
                NumPoints = freqs.Count - 1;
            }
            freqlist = new List<double>(NumPoints);
            s11 = new List<FloatComplex>(NumPoints);
            s12 = new List<FloatComplex>(NumPoints);
            s21 = new List<FloatComplex>(NumPoints);
            s22 = new List<FloatComplex>(NumPoints);


            for (int i = 0; i < NumPoints; i++)
            {
                freqlist.Add(freqs[i]);
                s11.Add(zeroval);
                s12.Add(zeroval);
                s21.Add(zeroval);
                s22.Add(zeroval);
            }

        }

        /// <summary>
        /// Appends parsed points to the existing lists and returns the number of data lines. Lines
        /// are trimmed and upper-cased, so keywords match in any case. Lines starting with '!' or
        /// ';' and blank lines are skipped; a '#' line sets unit and format for the data lines
        /// after it, with GHz and magnitude/angle used until one appears. numstrings rises after
        /// every line so the caller can report where parsing stopped.
        /// </summary>
        public int LoadS2PFile(string filename,ref int numstrings)
        {
            int cnt = 0;
            
            using (StreamReader sr = new StreamReader(filename))
            {
                bool loopdone = false;
                string delimiter = " ";
                char[] delimitersingle = delimiter.ToCharArray();

                string[] dataitem = null;
                string st = null;
                double factor = 1e9;
                ConvMode convmode = ConvMode.MagPhase;

                while (!loopdone)
                {
                    st = sr.ReadLine();
                    if (st == null)
                    {
                        loopdone = true;
                        continue;
                    }
                    st = st.Trim().ToUpper();
                    if (st != "")
                    {
                        if (st[0] == '!' || st[0] == ';')
                        {
                            // comment goes here
                        }
                        else if (st[0] == '#')
                        {
                            // optional controls line goes here
                            st = st.Replace('#', ' ');
                            // Replacing '#' leaves a leading space, so token 0 is empty: "# GHZ S
                            // MA R 50" splits into {"", "GHZ", "S", "MA", "R", "50"}, putting the
                            // unit at index 1 and the format at index 3.
                            st = CrunchLine(st);
                            dataitem = st.Split(delimitersingle);

                            st = dataitem[1];

                            
                            if (st == "HZ")
                            {
                                factor = 1;
                            }
                            else if (st == "KHZ")
                            {
                                factor = 1000;
                            }
                            else if (st == "MHZ")
                            {
                                factor = 1e6;
                            }
                            else if (st == "GHZ")
                            {
                                factor = 1e9;
                            }
                            else
                            {
                                // Unknown units or formats throw with an empty message; the file
                                // constructor supplies the real one.
                                throw new Exception("");
                            }
                            st = dataitem[3];
                            if (st == "DB")
                            {
                                convmode = ConvMode.LogMagPhase;
                            }
                            else if (st == "MA")
                            {
                                convmode = ConvMode.MagPhase;
                            }
                            else if (st == "RI")
                            {
                                convmode = ConvMode.RealImag;
                            }
                            else
                            {
                                throw new Exception("");
                            }
                        }
                        else
                        {
                            cnt++;
                            // A data line needs exactly nine tokens: frequency, then four value
                            // pairs in file order S11, S21, S12, S22, with S21 before S12, which
                            // is why the pairs are routed to the lists below in that order.
                            st = CrunchLine(st);
                            
                            dataitem = st.Split(delimitersingle);
                            if(dataitem.Length != 9)
                            {
                                throw new Exception("");
                            }
                            FreqList.Add(factor * Convert.ToDouble(dataitem[0], CultureInfo.InvariantCulture));

                            S11.Add(ConvertSParam(convmode, dataitem[1], dataitem[2]));
                            S21.Add(ConvertSParam(convmode, dataitem[3], dataitem[4]));
                            S12.Add(ConvertSParam(convmode, dataitem[5], dataitem[6]));
                            S22.Add(ConvertSParam(convmode, dataitem[7], dataitem[8]));
                        }
                    }
                    else
                    {
                        // empty line goes here
                    }
                    numstrings = numstrings + 1;

                }

            }

            return cnt;
        }

        /// <summary>
        /// Turns tabs into spaces, then repeats a non-overlapping double-space replace until the
        /// length stops changing: four spaces become two, then one. Leading or trailing spaces
        /// shrink to one but stay.
        /// </summary>
        public string CrunchLine(string inputline)
        {
            inputline = inputline.Replace('\t', ' ');
            StringBuilder sb = new StringBuilder(inputline);
            int sb1;
            int sb2 = 0;
            
            while ((sb1 = sb.Length) != sb2)
            {
                sb2 = sb1;
                sb.Replace("  ", " ");
            } 

            return sb.ToString();
        }

        /// <summary>
        /// Parses with the invariant culture, so '.' is always the decimal mark. For DB, -6.0206 dB
        /// at 90 degrees gives magnitude 10^(0.05*-6.0206) ≈ 0.5, hence about 0+0.5i; MA skips the
        /// dB step and RI passes the values through.
        /// </summary>
        public FloatComplex ConvertSParam(ConvMode convmode,string sx,string sy)
        {
            double fr = dzero;
            double fi = dzero;
            
            double tx = Convert.ToDouble(sx, CultureInfo.InvariantCulture);
            double ty = Convert.ToDouble(sy, CultureInfo.InvariantCulture);

            ConvMode cm = convmode;

            switch (cm)
            {
                case ConvMode.LogMagPhase:
                    tx = Math.Pow(valten, onedtwenty * tx);
                    ty = ty * KPID180;
                    fr = tx * Math.Cos(ty);
                    fi = tx * Math.Sin(ty);
                    break;
                case ConvMode.MagPhase:
                    ty = ty * KPID180;
                    fr = tx * Math.Cos(ty);
                    fi = tx * Math.Sin(ty);
                    break;
                case ConvMode.RealImag:
                    fr = tx;
                    fi = ty;
                    break;
            }

            return new FloatComplex(fr,fi);
        }

        /// <summary>
        /// Overwrites the file with a '!' timestamp line, an option line fixing GHz and 50 ohm,
        /// then one row per point. convmode is cast straight to ConvMode. Frequencies are scaled
        /// from hertz by 1e-9, and pairs go out S11, S21, S12, S22, so LoadS2PFile reads them back
        /// into the same lists.
        /// </summary>
        public void writes2pfile(int convmode, string filename)
        {
            using (StreamWriter sw = new StreamWriter(filename))
            {
                string ostr = "";
                FloatComplex rei;
                double dt;
                double nscale = 1e-9;
                ConvMode cm = (ConvMode)convmode;
                sw.NewLine = Environment.NewLine;
                sw.WriteLine("! {0}",DateTime.Now.ToString());
                ConvMode scm = cm;
                switch (scm)
                {
                    case ConvMode.LogMagPhase:
                        ostr = "DB";
                        break;
                    case ConvMode.MagPhase:
                        ostr = "MA";
                        break;
                    case ConvMode.RealImag:
                        ostr = "RI";
                        break;
                }
                sw.WriteLine("# GHZ S {0} R 50.0", ostr);
                for (int i = 0; i < NumPoints;i++ )
                {
                    // The frequency has no leading separator; each value from formfloat brings its
                    // own leading spaces.
                    sw.Write(string.Format(CultureInfo.InvariantCulture, "{0,0:F12}",nscale*FreqList[i]));
                    rei = ConvertSParamOut(cm, S11[i]);
                    sw.Write(formfloat(rei.Real));
                    sw.Write(formfloat(rei.Imag));
                    rei = ConvertSParamOut(cm, S21[i]);
                    sw.Write(formfloat(rei.Real));
                    sw.Write(formfloat(rei.Imag));
                    rei = ConvertSParamOut(cm, S12[i]);
                    sw.Write(formfloat(rei.Real));
                    sw.Write(formfloat(rei.Imag));
                    rei = ConvertSParamOut(cm, S22[i]);
                    sw.Write(formfloat(rei.Real));
                    sw.WriteLine(formfloat(rei.Imag));
                }
            }
        }

        /// <summary>
        /// Non-negative values get one extra space so a minus sign takes that column and fields
        /// line up; E8 gives eight digits after the decimal point.
        /// </summary>
        public string formfloat(float n)
        {
            string outvalue = "";

            if(n < fzero)
            {
                outvalue = string.Format(CultureInfo.InvariantCulture, " {0,0:E8}",n);
            }
            else
            {
                outvalue = string.Format(CultureInfo.InvariantCulture, "  {0,0:E8}", n);
            }
                
             return outvalue;
        }

        /// <summary>
        /// Inverse of ConvertSParam. DB gives 10*log10(re²+im²), equal to 20*log10 of the
        /// magnitude: 0.5+0i becomes -6.02 dB at 0 degrees. Angles come from Atan2 in degrees, from
        /// -180 to 180. An exactly zero value stays 0,0 in every mode, which keeps log of zero out
        /// of DB output.
        /// </summary>
        public FloatComplex ConvertSParamOut(ConvMode convmode, FloatComplex rei)
        {
            double fr = dzero;
            double fi = dzero;

            double tx = rei.Real;
            double ty = rei.Imag;

            if((rei.Real == fzero) && (rei.Imag == fzero))
            {
                fr = tx;
                fi = ty;
            }
            else
            {
                ConvMode cm = convmode;

                switch (cm)
                {
                    case ConvMode.LogMagPhase:
                        fr = valten * Math.Log10(tx * tx + ty * ty);
                        fi = K180DPI * Math.Atan2(ty, tx);
                        break;
                    case ConvMode.MagPhase:
                        fr = Math.Sqrt(tx * tx + ty * ty);
                        fi = K180DPI * Math.Atan2(ty, tx);
                        break;
                    case ConvMode.RealImag:
                        fr = tx;
                        fi = ty;
                        break;
                }
            }

            return new FloatComplex(fr, fi);
        }

       
        /// <summary>
        /// Exchanges port roles: S11 with S22 and S12 with S21. Apart from a fresh copy of the old
        /// S11 that becomes S22, only list references move, so lists obtained earlier through the
        /// getters may now hold another parameter or no longer belong here.
        /// </summary>
        public void SwapS2PData()
        {
            List<FloatComplex> rei = new List<FloatComplex>(s11);
            s11 = s22;
            s22 = rei;
            rei = s12;
            s12 = s21;
            s21 = rei;
        }

    }
}
