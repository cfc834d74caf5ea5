/*
 * Holds four-port S-parameter data as one list of complex values per term (eS11 through eS44) in
 * the shared `list` dictionary, alongside a frequency list, and reads and writes it in a
 * Touchstone-style text layout. The constructors build that dictionary either as zero-filled lists
 * for given frequencies, as copies from another term dictionary, or by parsing a file through
 * LoadFile. writeValues emits the same four-lines-per-point layout that LoadFile reads back. Every
 * term list is expected to hold one entry per frequency, indexed the same way as FreqList.
 * ReassignPorts permutes the terms through a port map, and SetTermsTo overwrites chosen terms with
 * constant values.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    //Supporting class for reading/writing S4P files
    internal class MTS4PData : MTSXPData, IS4PData
    {
        #region constructors
        /// <summary>
        /// Every term list gets one zeroval entry per frequency, so all lists match FreqList in
        /// length and can be indexed by frequency position straight away.
        /// </summary>
        public MTS4PData(double[] Frequency) //construct a data object for a certain set of frequencies; internal default values are zero
        {
            NumPoints = Frequency.Length;
            freqlist = new List<double>(NumPoints);
            list = new Dictionary<SparamSXPEnum, List<FloatComplex>>();

            // Each enum value from eS11 up to eS44 gets its own empty list, so later lookups by
            // any of those keys and the S-property getters find an entry.
            for (SparamSXPEnum eSP = SparamSXPEnum.eS11; eSP <= SparamSXPEnum.eS44; eSP++)
            {
                list.Add(eSP, new List<FloatComplex>());
            }

            // The frequencies are copied element by element, so later changes to the caller's
            // array do not reach FreqList.
            for (int i = 0; i < NumPoints; i++)
            {
                freqlist.Add(Frequency[i]);
                foreach (var obj in list)
                    obj.Value.Add(zeroval);
            }
        }
        /// <summary>
        /// Builds the same zero-filled structure as the array constructor, but from a list whose
        /// last entry may act as an end marker.
        /// </summary>
        public MTS4PData(List<double> freqs)
        {
            NumPoints = freqs.Count;
            // A value of -1 at the checked position lowers the point count by one, so that entry
            // is neither copied into FreqList nor given zero-filled S-parameter slots.
            if (freqs[numpoints - 1] == -1)
                NumPoints = freqs.Count - 1;

            freqlist = new List<double>(NumPoints);
            list = new Dictionary<SparamSXPEnum, List<FloatComplex>>();

            for (SparamSXPEnum eSP = SparamSXPEnum.eS11; eSP <= SparamSXPEnum.eS44; eSP++)
            {
                list.Add(eSP, new List<FloatComplex>(NumPoints));
            }

            for (int i = 0; i < NumPoints; i++)
            {
                freqlist.Add(freqs[i]);
                foreach (var obj in list)
                    obj.Value.Add(zeroval);
            }

        }
        /// <summary>
        /// An existing file is parsed into freshly created empty lists, and NumPoints becomes the
        /// number of data blocks that LoadFile read.
        /// </summary>
        public MTS4PData(string filename) //legacy constructor
        {
            int numstrings = 0;
            if (File.Exists(filename))
            {
                freqlist = new List<double>();
                list = new Dictionary<SparamSXPEnum, List<FloatComplex>>();
                for (SparamSXPEnum eSP = SparamSXPEnum.eS11; eSP <= SparamSXPEnum.eS44; eSP++)
                {
                    list.Add(eSP, new List<FloatComplex>());
                }


                try
                {
                    // numstrings is passed by ref so the catch below can report how far parsing
                    // had got; LoadFile counts each four-line data block as a single step.
                    NumPoints = LoadFile(filename, ref numstrings);
                }
                catch //Perhaps the file is corrupted
                {
                    // Every failure inside LoadFile, including the empty-message exceptions thrown
                    // for a bad unit, format or token count, is rethrown here as one generic
                    // exception naming the file.
                    throw new Exception("S4P file " + filename + " line " + numstrings.ToString() + " is corrupted");
                }
            }
            else //Could not find the file
                throw new Exception("File " + filename + " not found");
        }
        /// <summary>
        /// Copies the first Oflist.Count values of each term out of slist; slist needs an entry for
        /// every term from eS11 to eS44, and each of those lists needs at least that many values,
        /// or the lookups throw.
        /// </summary>
        public MTS4PData(IDictionary<SparamSXPEnum, List<FloatComplex>> slist, List<double> Oflist) //routine to convert a post correction- LIST to an S4P object
        {
            int numportsoriginal = Oflist.Count;

            // NumPoints is only updated further down, so this capacity uses whatever value
            // NumPoints holds at this point; it is just a sizing hint and does not affect the
            // contents.
            freqlist = new List<double>(NumPoints);
            list = new Dictionary<SparamSXPEnum, List<FloatComplex>>();
            for (SparamSXPEnum eSP = SparamSXPEnum.eS11; eSP <= SparamSXPEnum.eS44; eSP++)
            {
                list.Add(eSP, new List<FloatComplex>(NumPoints));
            }

            // The point count comes from the frequency list, not from slist, so any extra values
            // in slist are ignored.
            NumPoints = numportsoriginal;

            // The values are added through the S-properties, which return the live lists inside
            // `list`, so each Add lands directly in the stored data.
            for (int i = 0; i < NumPoints; i++)
            {
                FreqList.Add(Oflist[i]);

                S11.Add(slist[SparamSXPEnum.eS11][i]);
                S12.Add(slist[SparamSXPEnum.eS12][i]);
                S13.Add(slist[SparamSXPEnum.eS13][i]);
                S14.Add(slist[SparamSXPEnum.eS14][i]);
                S21.Add(slist[SparamSXPEnum.eS21][i]);
                S22.Add(slist[SparamSXPEnum.eS22][i]);
                S23.Add(slist[SparamSXPEnum.eS23][i]);
                S24.Add(slist[SparamSXPEnum.eS24][i]);
                S31.Add(slist[SparamSXPEnum.eS31][i]);
                S32.Add(slist[SparamSXPEnum.eS32][i]);
                S33.Add(slist[SparamSXPEnum.eS33][i]);
                S34.Add(slist[SparamSXPEnum.eS34][i]);
                S41.Add(slist[SparamSXPEnum.eS41][i]);
                S42.Add(slist[SparamSXPEnum.eS42][i]);
                S43.Add(slist[SparamSXPEnum.eS43][i]);
                S44.Add(slist[SparamSXPEnum.eS44][i]);
            }
        }
        #endregion

        /// <summary>
        /// 3-port parameter convenience members.
        /// </summary>

        ///<inheritdoc cref="ObneTec.PostProcessing.Calibration.IS3PData" />
        public List<FloatComplex> S13
        {
            // The getter returns the stored list itself, not a copy, so callers that add to it or
            // edit it change this object's data.
            get { return list[SparamSXPEnum.eS13]; }
            // The setter swaps in a different list object for the term; the new list should hold
            // one value per frequency so that writeValues and the indexers stay in range.
            internal set { list[SparamSXPEnum.eS13] = value; }
        }
        ///<inheritdoc cref="ObneTec.PostProcessing.Calibration.IS3PData" />
        public List<FloatComplex> S23
        {
            get { return list[SparamSXPEnum.eS23]; }
            internal set { list[SparamSXPEnum.eS23] = value; }
        }
        ///<inheritdoc cref="ObneTec.PostProcessing.Calibration.IS3PData" />
        public List<FloatComplex> S32
        {
            get { return list[SparamSXPEnum.eS32]; }
            internal set { list[SparamSXPEnum.eS32] = value; }
        }
        ///<inheritdoc cref="ObneTec.PostProcessing.Calibration.IS3PData" />
        public List<FloatComplex> S31
        {
            get { return list[SparamSXPEnum.eS31]; }
            internal set { list[SparamSXPEnum.eS31] = value; }
        }
        ///<inheritdoc cref="ObneTec.PostProcessing.Calibration.IS3PData" />
        public List<FloatComplex> S33
        {
            get { return list[SparamSXPEnum.eS33]; }
            internal set { list[SparamSXPEnum.eS33] = value; }
        }

        /// <summary>
        /// Additional 'S' terms for the 4-port case
        /// </summary>
        /// <summary>S14 Parameter</summary>
        public List<FloatComplex> S14
        {
            get { return list[SparamSXPEnum.eS14]; }
            internal set { list[SparamSXPEnum.eS14] = value; }
        }
        /// <summary>S41 Parameter</summary>
        public List<FloatComplex> S41
        {
            get { return list[SparamSXPEnum.eS41]; }
            internal set { list[SparamSXPEnum.eS41] = value; }

        }
        /// <summary>S24 Parameter</summary>
        public List<FloatComplex> S24
        {
            get { return list[SparamSXPEnum.eS24]; }
            internal set { list[SparamSXPEnum.eS24] = value; }

        }
        /// <summary>S42 Parameter</summary>
        public List<FloatComplex> S42
        {
            get { return list[SparamSXPEnum.eS42]; }
            internal set { list[SparamSXPEnum.eS42] = value; }

        }
        /// <summary>S34 Parameter</summary>
        public List<FloatComplex> S34
        {
            get { return list[SparamSXPEnum.eS34]; }
            internal set { list[SparamSXPEnum.eS34] = value; }

        }

        /// <summary>S43 Parameter</summary>
        public List<FloatComplex> S43
        {
            get { return list[SparamSXPEnum.eS43]; }
            internal set { list[SparamSXPEnum.eS43] = value; }

        }
        /// <summary>S44 Parameter</summary>
        public List<FloatComplex> S44
        {
            get { return list[SparamSXPEnum.eS44]; }
            internal set { list[SparamSXPEnum.eS44] = value; }

        }

        /// <summary>
        /// For each point, writes the scaled frequency followed by 16 real/imaginary pairs, four
        /// terms per line in row order (S11 to S14, then S21 to S24, and so on), which is the block
        /// layout LoadFile expects.
        /// </summary>
        protected override void writeValues(StreamWriter sw, double multiplier, ConvMode cnvmode)
        {
            for (int i = 0; i < NumPoints; i++)
            {
                // The frequency is multiplied before it is printed with 12 decimals in the
                // invariant culture; for example 2.5e9 with a multiplier of 1e-9 is written as
                // 2.500000000000.
                sw.Write(string.Format(CultureInfo.InvariantCulture, "{0,0:F12}", multiplier * FreqList[i]));
                FloatComplex tmp = ConvertSParamOut(cnvmode, S11[i]);
                sw.Write(formfloat(tmp.Real));
                sw.Write(formfloat(tmp.Imag));
                tmp = ConvertSParamOut(cnvmode, S12[i]);
                sw.Write(formfloat(tmp.Real));
                sw.Write(formfloat(tmp.Imag));
                tmp = ConvertSParamOut(cnvmode, S13[i]);
                sw.Write(formfloat(tmp.Real));
                sw.Write(formfloat(tmp.Imag));
                tmp = ConvertSParamOut(cnvmode, S14[i]);
                sw.Write(formfloat(tmp.Real));
                // WriteLine after every fourth term ends a row, so each frequency point takes
                // exactly four text lines.
                sw.WriteLine(formfloat(tmp.Imag));
                tmp = ConvertSParamOut(cnvmode, S21[i]);
                sw.Write(formfloat(tmp.Real));
                sw.Write(formfloat(tmp.Imag));
                tmp = ConvertSParamOut(cnvmode, S22[i]);
                sw.Write(formfloat(tmp.Real));
                sw.Write(formfloat(tmp.Imag));
                tmp = ConvertSParamOut(cnvmode, S23[i]);
                sw.Write(formfloat(tmp.Real));
                sw.Write(formfloat(tmp.Imag));
                tmp = ConvertSParamOut(cnvmode, S24[i]);
                sw.Write(formfloat(tmp.Real));
                sw.WriteLine(formfloat(tmp.Imag));
                tmp = ConvertSParamOut(cnvmode, S31[i]);
                sw.Write(formfloat(tmp.Real));
                sw.Write(formfloat(tmp.Imag));
                tmp = ConvertSParamOut(cnvmode, S32[i]);
                sw.Write(formfloat(tmp.Real));
                sw.Write(formfloat(tmp.Imag));
                tmp = ConvertSParamOut(cnvmode, S33[i]);
                sw.Write(formfloat(tmp.Real));
                sw.Write(formfloat(tmp.Imag));
                tmp = ConvertSParamOut(cnvmode, S34[i]);
                sw.Write(formfloat(tmp.Real));
                sw.WriteLine(formfloat(tmp.Imag));
                tmp = ConvertSParamOut(cnvmode, S41[i]);
                sw.Write(formfloat(tmp.Real));
                sw.Write(formfloat(tmp.Imag));
                tmp = ConvertSParamOut(cnvmode, S42[i]);
                sw.Write(formfloat(tmp.Real));
                sw.Write(formfloat(tmp.Imag));
                tmp = ConvertSParamOut(cnvmode, S43[i]);
                sw.Write(formfloat(tmp.Real));
                sw.Write(formfloat(tmp.Imag));
                tmp = ConvertSParamOut(cnvmode, S44[i]);
                sw.Write(formfloat(tmp.Real));
                sw.WriteLine(formfloat(tmp.Imag));
            }
        }

        /// <summary>
        /// Reads one continuation line of a data block and normalises it the way LoadFile
        /// normalises the first line. Blank or comment lines are not skipped here, so one of them
        /// inside a block changes the token count. At end of stream reader.ReadLine returns null,
        /// and the Trim call then throws.
        /// </summary>
        string ReadLine(StreamReader reader)
        {
            string tmp = reader.ReadLine();
            tmp = tmp.Trim().ToUpper();//ignoring lower case letters
            tmp = CrunchLine(tmp);
            // The leading space keeps this line's first number separate from the last number of
            // the text it is appended to.
            return " " + tmp;
        }
        //Load a file into this data structure 
        public override int LoadFile(string filename, ref int numstrings)
        {
            /* FORMAT OF THE FILE
           ! Comment [line -1]
           # Hz S DB R 50     [line 0]
           freq value_S11 [   ->   end_of_line_1]
                valueS12    [  ->   end_of_line_2]
                ... 
           freq value_S21
            
            */


            int numportsoriginal = 0;

            // Reads lines until end of stream. Option lines ('#') set the frequency unit and the
            // value format, and each other non-comment line starts a four-line data block. The
            // returned count is the number of blocks, one per frequency point.
            using (StreamReader sr = new StreamReader(filename))
            {
                bool done = false;
                string str = " ";
                char[] delimiters = new char[str.Length];
                delimiters = str.ToCharArray();
                string[] strparts = null;
                string linetext = null;
                // Without a preceding '#' line, frequencies are read as GHz and value pairs as
                // magnitude/phase; an option line only affects data blocks that come after it.
                double freqmult = 1000000000.0; //GHz

                //Default to Mag Phase type of data
                ConvMode sMode = ConvMode.MagPhase;

                while (!done)
                {
                    // Lines read by the helper ReadLine below are consumed inside a data block and
                    // never pass through this loop.
                    linetext = sr.ReadLine();

                    if (linetext == null)
                    {
                        done = true;
                    }
                    else
                    {
                        //Remove all spaces, tabs, newline characters...
                        linetext = linetext.Trim().ToUpper();

                        //Ignore blank lines and comment lines (lines starting with ';' or '!')
                        if ((linetext != "") && (linetext[0] != '!') && (linetext[0] != ';'))
                        {
                            // Take parts of this line if the first 
                            // character is '#'
                            if (linetext[0] == '#')
                            {
                                // For example "# GHZ S DB R 50" becomes " GHZ S DB R 50" and, with
                                // single spaces, splits into "", "GHZ", "S", "DB", "R", "50",
                                // which is why the unit is at index 1 and the format at index 3.
                                linetext = linetext.Replace('#', ' ');

                                //shrink 'DB R' to only 1 'space' between. Needed for the next split.
                                linetext = CrunchLine(linetext);

                                // Splitting on one space leaves empty tokens wherever several
                                // spaces remain in a row, so the fixed indices depend on
                                // CrunchLine having reduced each gap to a single space.
                                strparts = linetext.Split(delimiters);

                                // Only the unit and the format tokens are checked; the parameter
                                // type and the reference impedance tokens are read past without
                                // being used. A line with fewer than four tokens throws an index
                                // exception.
                                linetext = strparts[1];
                                if (linetext == "HZ")
                                {
                                    freqmult = 1.0;
                                }
                                else if (linetext == "KHZ")
                                {
                                    freqmult = 1000.0;
                                }
                                else if (linetext == "MHZ")
                                {
                                    freqmult = 1000000.0;
                                }
                                else if (linetext == "GHZ")
                                {
                                    freqmult = 1000000000.0;
                                }
                                else
                                {
                                    //Unknown frequency suffix 
                                    throw new System.Exception("");
                                }

                                // DB, MA and RI choose how each pair of numbers is turned into a
                                // complex value by ConvertSParam.
                                linetext = strparts[3];
                                if (linetext == "DB")
                                {
                                    sMode = ConvMode.LogMagPhase;
                                }
                                else if (linetext == "MA")
                                {
                                    sMode = ConvMode.MagPhase;
                                }
                                else if (linetext == "RI")
                                {
                                    sMode = ConvMode.RealImag;
                                }
                                else
                                {
                                    //Unknown s-parameter mode - Real and Imag
                                    // are not valid S-parameter modes in SNP files
                                    throw new System.Exception("");
                                }
                            }
                            else
                            {
                                //Each block of data is 4 lines long
                                //Loading first line of data of this block        
                                numportsoriginal++;
                                // The first line holds the frequency plus four pairs (9 tokens)
                                // and each of the next three lines holds four pairs (8 tokens),
                                // giving 9 + 24 = 33 tokens.
                                linetext = linetext + ReadLine(sr);

                                //Loading second line of data of this block
                                linetext = linetext + ReadLine(sr);

                                //Loading third line of data of this block
                                linetext = linetext + ReadLine(sr);

                                linetext = CrunchLine(linetext);

                                // The uppercasing done earlier does not affect numbers, since
                                // invariant-culture parsing accepts "1E-3" just as it accepts
                                // "1e-3".
                                strparts = linetext.Split(delimiters);

                                //We expect 33 numbers
                                if (strparts.Length != 33)
                                {
                                    throw new System.Exception("");
                                }
                                // Frequencies are stored in Hz; for example "2.5" under a MHZ
                                // option line is stored as 2.5e6.
                                FreqList.Add(freqmult * Convert.ToDouble(strparts[0], CultureInfo.InvariantCulture));

                                // Tokens are consumed in row order, with each term taking the two
                                // tokens after the previous one, so index pairs (1,2) through
                                // (31,32) map to S11 through S44.
                                S11.Add(ConvertSParam(sMode, strparts[1], strparts[2]));
                                S12.Add(ConvertSParam(sMode, strparts[3], strparts[4]));
                                S13.Add(ConvertSParam(sMode, strparts[5], strparts[6]));
                                S14.Add(ConvertSParam(sMode, strparts[7], strparts[8]));
                                S21.Add(ConvertSParam(sMode, strparts[9], strparts[10]));
                                S22.Add(ConvertSParam(sMode, strparts[11], strparts[12]));
                                S23.Add(ConvertSParam(sMode, strparts[13], strparts[14]));
                                S24.Add(ConvertSParam(sMode, strparts[15], strparts[16]));
                                S31.Add(ConvertSParam(sMode, strparts[17], strparts[18]));
                                S32.Add(ConvertSParam(sMode, strparts[19], strparts[20]));
                                S33.Add(ConvertSParam(sMode, strparts[21], strparts[22]));
                                S34.Add(ConvertSParam(sMode, strparts[23], strparts[24]));
                                S41.Add(ConvertSParam(sMode, strparts[25], strparts[26]));
                                S42.Add(ConvertSParam(sMode, strparts[27], strparts[28]));
                                S43.Add(ConvertSParam(sMode, strparts[29], strparts[30]));
                                S44.Add(ConvertSParam(sMode, strparts[31], strparts[32]));
                            }
                        }
                        // Counts every line handled by this loop, including comment, blank and
                        // option lines, but each data block only once.
                        numstrings++;
                    }
                }
            }
            // This block count becomes NumPoints in the filename constructor, and matches the
            // number of entries added to FreqList and to each term list.
            return numportsoriginal;
        }

        /// <summary>
        /// Splits a term into its ports: the first digit is the reference port and the second is
        /// the driving port, so eS12 gives driving port two and reference port one. A term with no
        /// matching case leaves both ref arguments as they were.
        /// </summary>
        private void GetPortsGivenSparam(ref PortNumberEnum driving, ref PortNumberEnum reference,
            SparamSXPEnum sparam)
        {
            switch (sparam)
            {
                case SparamSXPEnum.eS11:
                    driving = PortNumberEnum.ePortOne;
                    reference = PortNumberEnum.ePortOne;
                    break;

                case SparamSXPEnum.eS12:
                    driving = PortNumberEnum.ePortTwo;
                    reference = PortNumberEnum.ePortOne;
                    break;
                case SparamSXPEnum.eS13:
                    driving = PortNumberEnum.ePortThree;
                    reference = PortNumberEnum.ePortOne;
                    break;
                case SparamSXPEnum.eS14:
                    driving = PortNumberEnum.ePortFour;
                    reference = PortNumberEnum.ePortOne;
                    break;
                case SparamSXPEnum.eS21:
                    driving = PortNumberEnum.ePortOne;
                    reference = PortNumberEnum.ePortTwo;
                    break;
                case SparamSXPEnum.eS22:
                    driving = PortNumberEnum.ePortTwo;
                    reference = PortNumberEnum.ePortTwo;
                    break;
                case SparamSXPEnum.eS23:
                    driving = PortNumberEnum.ePortThree;
                    reference = PortNumberEnum.ePortTwo;
                    break;
                case SparamSXPEnum.eS24:
                    driving = PortNumberEnum.ePortFour;
                    reference = PortNumberEnum.ePortTwo;
                    break;
                case SparamSXPEnum.eS31:
                    driving = PortNumberEnum.ePortOne;
                    reference = PortNumberEnum.ePortThree;
                    break;
                case SparamSXPEnum.eS32:
                    driving = PortNumberEnum.ePortTwo;
                    reference = PortNumberEnum.ePortThree;
                    break;
                case SparamSXPEnum.eS33:
                    driving = PortNumberEnum.ePortThree;
                    reference = PortNumberEnum.ePortThree;
                    break;
                case SparamSXPEnum.eS34:
                    driving = PortNumberEnum.ePortFour;
                    reference = PortNumberEnum.ePortThree;
                    break;
                case SparamSXPEnum.eS41:
                    driving = PortNumberEnum.ePortOne;
                    reference = PortNumberEnum.ePortFour;
                    break;
                case SparamSXPEnum.eS42:
                    driving = PortNumberEnum.ePortTwo;
                    reference = PortNumberEnum.ePortFour;
                    break;
                case SparamSXPEnum.eS43:
                    driving = PortNumberEnum.ePortThree;
                    reference = PortNumberEnum.ePortFour;
                    break;
                case SparamSXPEnum.eS44:
                    driving = PortNumberEnum.ePortFour;
                    reference = PortNumberEnum.ePortFour;
                    break;

            }
        }
        /// <summary>
        /// Inverse of GetPortsGivenSparam: the reference port picks the row (the first digit) and
        /// the driving port picks the column, so driving three with reference two gives eS23.
        /// </summary>
        private SparamSXPEnum GetAppropriateSparam(PortNumberEnum driving, PortNumberEnum reference)
        {
            // eS11 is returned when either port matches no case.
            SparamSXPEnum retSparam = SparamSXPEnum.eS11; ;
            switch (reference)
            {
                case PortNumberEnum.ePortOne:
                    switch (driving)
                    {
                        case PortNumberEnum.ePortOne:
                            retSparam = SparamSXPEnum.eS11;
                            break;

                        case PortNumberEnum.ePortTwo:
                            retSparam = SparamSXPEnum.eS12;
                            break;

                        case PortNumberEnum.ePortThree:
                            retSparam = SparamSXPEnum.eS13;
                            break;
                        case PortNumberEnum.ePortFour:
                            retSparam = SparamSXPEnum.eS14;
                            break;
                    }
                    break;
                case PortNumberEnum.ePortTwo:
                    switch (driving)
                    {
                        case PortNumberEnum.ePortOne:
                            retSparam = SparamSXPEnum.eS21;
                            break;

                        case PortNumberEnum.ePortTwo:
                            retSparam = SparamSXPEnum.eS22;
                            break;
                        case PortNumberEnum.ePortThree:
                            retSparam = SparamSXPEnum.eS23;
                            break;

                        case PortNumberEnum.ePortFour:
                            retSparam = SparamSXPEnum.eS24;
                            break;

                    }
                    break;
                case PortNumberEnum.ePortThree:
                    switch (driving)
                    {
                        case PortNumberEnum.ePortOne:
                            retSparam = SparamSXPEnum.eS31;
                            break;

                        case PortNumberEnum.ePortTwo:
                            retSparam = SparamSXPEnum.eS32;
                            break;

                        case PortNumberEnum.ePortThree:
                            retSparam = SparamSXPEnum.eS33;
                            break;

                        case PortNumberEnum.ePortFour:
                            retSparam = SparamSXPEnum.eS34;
                            break;
                    }
                    break;

                case PortNumberEnum.ePortFour:
                    switch (driving)
                    {
                        case PortNumberEnum.ePortOne:
                            retSparam = SparamSXPEnum.eS41;
                            break;

                        case PortNumberEnum.ePortTwo:
                            retSparam = SparamSXPEnum.eS42;
                            break;

                        case PortNumberEnum.ePortThree:
                            retSparam = SparamSXPEnum.eS43;
                            break;

                        case PortNumberEnum.ePortFour:
                            retSparam = SparamSXPEnum.eS44;
                            break;
                    }
                    break;
            }

            return retSparam;
        }

        private void SwapPorts(List<FloatComplex> first, List<FloatComplex> second)
        {
            List<FloatComplex> temp = new List<FloatComplex>(first);
            first = second;
            second = temp;
        }

        /// <summary>
        /// Works out which original term feeds a given term after remapping: the term is split into
        /// ports, each port is passed through the map, and the term is rebuilt. With 1 and 2
        /// swapped, eS12 (driving two, reference one) becomes driving one, reference two, which is
        /// eS21.
        /// </summary>
        private SparamSXPEnum GetNeededSparam(IDictionary<PortNumberEnum,PortNumberEnum> portLists, SparamSXPEnum origSparam)
        {
            PortNumberEnum driving = PortNumberEnum.ePortOne;
            PortNumberEnum reference = PortNumberEnum.ePortOne;
            GetPortsGivenSparam(ref driving, ref reference, origSparam);

            // The map needs an entry for every port used by the term, or this lookup throws
            // KeyNotFoundException.
            driving = portLists[driving];
            reference = portLists[reference];

            return GetAppropriateSparam(driving, reference);
        }

        public void ReassignPorts(IDictionary<PortNumberEnum, PortNumberEnum> portList)
        {
            // All the source terms are resolved and every list is copied before anything is
            // replaced. Assigning in place would make later terms read lists that had already been
            // overwritten.
            IDictionary<SparamSXPEnum,SparamSXPEnum> neededSparams =new Dictionary<SparamSXPEnum,SparamSXPEnum>();
            IDictionary<SparamSXPEnum,List<FloatComplex>> tempSparamValues = new Dictionary<SparamSXPEnum,List<FloatComplex>>();
            for(SparamSXPEnum eSP = SparamSXPEnum.eS11; eSP <= SparamSXPEnum.eS44; eSP++)
            {
                neededSparams.Add(eSP, GetNeededSparam(portList, eSP));
                tempSparamValues.Add(eSP, new List<FloatComplex>(list[eSP]));
            }

            for (SparamSXPEnum eSP = SparamSXPEnum.eS11; eSP <= SparamSXPEnum.eS44; eSP++)
            {
                // Each term takes a copy of its source term's values, so with ports 1 and 2
                // swapped the new S11 holds the old S22 and the new S13 holds the old S23. If the
                // map sends two ports to the same port, several terms receive the same copied list
                // object.
                list[eSP] = tempSparamValues[neededSparams[eSP]];
            }
        }

        public void ReassignPorts(PortNumberEnum p1PortReassigned, PortNumberEnum p2PortReassigned,
            PortNumberEnum p3PortReassigned, PortNumberEnum p4PortReassigned)
        {
            // Builds a complete four-entry map, so GetNeededSparam finds every port it looks up.
            IDictionary<PortNumberEnum, PortNumberEnum> dict = new Dictionary<PortNumberEnum, PortNumberEnum>();
            dict.Add(PortNumberEnum.ePortOne, p1PortReassigned);
            dict.Add(PortNumberEnum.ePortTwo, p2PortReassigned);
            dict.Add(PortNumberEnum.ePortThree, p3PortReassigned);
            dict.Add(PortNumberEnum.ePortFour, p4PortReassigned);
            ReassignPorts(dict);
        }

        private void SetTermsTo(SparamSXPEnum term, FloatComplex val)
        {
            // Overwrites one term at every frequency index; the term's list must hold at least
            // FreqList.Count entries, or the indexer throws.
            for (int i = 0; i < FreqList.Count; i++)
            {
                list[term][i] = val;
            }
        }

        public void SetTermsTo(IDictionary<SparamSXPEnum, bool> terms, ushort transmissionTerms)
        {
            // Any non-zero transmissionTerms selects one and zero selects zero; the actual count
            // is not used beyond that test.
            FloatComplex val = IntMTConstants.OneComplex;
            if (transmissionTerms == 0)
            {
                val = IntMTConstants.ZeroComplex;
            }

            // Only terms marked true are changed, and terms that are absent or false keep their
            // values. For example, with transmissionTerms = 3 and {eS21: true, eS11: true}, eS21
            // becomes one at every point if IsTermTransmissive accepts it, and eS11 becomes zero
            // if it does not.
            foreach(var term in terms)
            {
                if (term.Value)
                {
                    // Terms that are not transmissive are set to zero whatever transmissionTerms
                    // is.
                    if (HelperFunctions.IsTermTransmissive(term.Key))
                    {
                        SetTermsTo(term.Key, val);
                    }
                    else
                    {
                        SetTermsTo(term.Key, IntMTConstants.ZeroComplex);
                    }
                }
            }
        }
    }
}
