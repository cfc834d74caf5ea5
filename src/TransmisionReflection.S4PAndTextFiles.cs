/*
 * Writes a channel's measurement data to disk, either as Touchstone-style four-port and two-port
 * S-parameter files or as delimited text tables of trace readouts. The Touchstone writers read the
 * channel's unnormalized in-memory S-parameter buffers and its frequency list. They write optional
 * '!' comment lines and a '#' option line chosen by the system's frequency unit and conversion
 * mode, then one block per point formatted through buildsxx and padsize. The text writer is
 * reached through the SaveTXTFile overloads and opens its own file; for each group of traces it
 * writes header rows, column headings and per-point marker values taken from each trace's graph
 * conversion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.PostProcessing;

namespace VallaLio.Impl
{
    internal partial class TransmisionReflection : ApplicationBase, ITransmissionReflection, IApplication
    {
        #region API public overrides

        /// <summary>
        /// Writes a four-port file into a writer that the caller owns and keeps open. fname is used
        /// only for the optional header line, and an empty name leaves that line out.
        /// </summary>
        public void ProcessS4PFile(StreamWriter sw, string fname)
        {
            try
            {
                ChannelEnum ch = ChannelComponents.ChanNum;
                int pointnum = (int)ChannelComponents.ChannelData.NumPoints;
                ApplicationEnum app = ChannelComponents.ApplicationConfiguration.AppName;

                List<int> freqpnts = new List<int>();
                List<double> frqlst = new List<double>();
                // In a power sweep every point sits at one fixed frequency, so the list is built
                // from pointnum copies of the frequency at PwrSwpFreqIndex. Otherwise the
                // channel's displayed frequency list is used directly.
                if (ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq == false)
                {
                    freqpnts = ChannelComponents.FrequencyIndexes;
                    frqlst = ChannelComponents.FrequencySweep.FreqListDisplay;
                }
                else
                {
                    IPostProcessingParam pp = ChannelComponents.PostProcessingParam;
                    for (int i = 0; i <= pointnum - 1; i++)
                    {
                        freqpnts.Add(i);
                        frqlst.Add(ChannelComponents.FrequencySweep.FreqListDisplay[pp.PwrSwpFreqIndex]);
                    }
                }

                // Calibration status only decides whether the header says CORRECTED or RAW; the
                // buffers are written as they are either way.
                bool calstat = ChannelComponents.TrCalibrator.CalStatus;

                ISparamDataCollection sparamdat = ChannelComponents.SparamData;

                // Gathers the sixteen unnormalized buffers under their S-parameter keys so the
                // per-point loop can walk them by key. Each buffer and the frequency list must
                // hold at least pointnum values. If one is shorter, the indexing below throws, the
                // exception is logged, and the file is left only partly written.
                IDictionary<SparamSXPEnum, List<CenterSpace.NMath.Core.FloatComplex>> sxxdata =
                    new Dictionary<SparamSXPEnum, List<CenterSpace.NMath.Core.FloatComplex>>();

                // The frequency unit, conversion mode and optional-header flag come from the
                // system settings, not from the channel.
                FreqMode fdm = SysCtrl.FreqDispMode;
                ConvMode scm = SysCtrl.SparamConvMode;
                bool iofileflag = SysCtrl.IncludeOptionalHeaderForDataFile;

                // The port-selection comment is fixed text and is written whether or not the
                // optional header is on.
                string portsetupstr = "Port_1234";

                // Add as list
                sxxdata.Add(SparamSXPEnum.s11, sparamdat[SparamTableEnum.s11Unnormalized_inMemory].DataBuffer);
                sxxdata.Add(SparamSXPEnum.s12, sparamdat[SparamTableEnum.s12Unnormalized_inMemory].DataBuffer);
                sxxdata.Add(SparamSXPEnum.s13, sparamdat[SparamTableEnum.s13Unnormalized_inMemory].DataBuffer);
                sxxdata.Add(SparamSXPEnum.s14, sparamdat[SparamTableEnum.s14Unnormalized_inMemory].DataBuffer);
                sxxdata.Add(SparamSXPEnum.s21, sparamdat[SparamTableEnum.s21Unnormalized_inMemory].DataBuffer);
                sxxdata.Add(SparamSXPEnum.s22, sparamdat[SparamTableEnum.s22Unnormalized_inMemory].DataBuffer);
                sxxdata.Add(SparamSXPEnum.s23, sparamdat[SparamTableEnum.s23Unnormalized_inMemory].DataBuffer);
                sxxdata.Add(SparamSXPEnum.s24, sparamdat[SparamTableEnum.s24Unnormalized_inMemory].DataBuffer);
                sxxdata.Add(SparamSXPEnum.s31, sparamdat[SparamTableEnum.s31Unnormalized_inMemory].DataBuffer);
                sxxdata.Add(SparamSXPEnum.s32, sparamdat[SparamTableEnum.s32Unnormalized_inMemory].DataBuffer);
                sxxdata.Add(SparamSXPEnum.s33, sparamdat[SparamTableEnum.s33Unnormalized_inMemory].DataBuffer);
                sxxdata.Add(SparamSXPEnum.s34, sparamdat[SparamTableEnum.s34Unnormalized_inMemory].DataBuffer);
                sxxdata.Add(SparamSXPEnum.s41, sparamdat[SparamTableEnum.s41Unnormalized_inMemory].DataBuffer);
                sxxdata.Add(SparamSXPEnum.s42, sparamdat[SparamTableEnum.s42Unnormalized_inMemory].DataBuffer);
                sxxdata.Add(SparamSXPEnum.s43, sparamdat[SparamTableEnum.s43Unnormalized_inMemory].DataBuffer);
                sxxdata.Add(SparamSXPEnum.s44, sparamdat[SparamTableEnum.s44Unnormalized_inMemory].DataBuffer);

                // The caller's line ending is saved here and put back after the last point, so
                // lines in this file end with Environment.NewLine whatever the writer was set to.
                string ls = sw.NewLine;
                sw.NewLine = Environment.NewLine;
                if (iofileflag == true)
                {
                    // The optional header carries the current time, the upper-cased file name and
                    // the channel and application text. It ends with CORRECTED.DATA when
                    // calibration is on, or RAW.DATA when it is off.
                    sw.WriteLine("! {0}", DateTime.Now.ToString());
                    if (fname != "") { sw.WriteLine("! {0}", fname.ToUpper()); }
                    sw.WriteLine("! {0}", buildchannel(ch));
                    sw.WriteLine("! {0}", buildapp(app));
                    if (calstat == true)
                    {
                        sw.WriteLine("! CORRECTED.DATA");
                    }
                    else
                    {
                        sw.WriteLine("! RAW.DATA");
                    }
                }

                string strfreqmode = "";
                string spacestr = "";

                // The unit label goes into both the option line and the heading comments. Hz adds
                // one space because HZ is a letter shorter than GHZ, MHZ and KHZ, which keeps the
                // heading columns in line.
                switch (fdm)
                {
                    case FreqMode.GHz:
                        {
                            strfreqmode = "GHZ";
                            break;
                        }
                    case FreqMode.MHz:
                        {
                            strfreqmode = "MHZ";
                            break;
                        }
                    case FreqMode.kHz:
                        {
                            strfreqmode = "KHZ";
                            break;
                        }
                    case FreqMode.Hz:
                    default:
                        {
                            strfreqmode = "HZ";
                            spacestr = " ";
                            break;
                        }
                }

                // The option line names the unit, S parameters, the data format and a 50 ohm
                // reference. The format is MA for magnitude-angle, DB for dB-angle, or RI for
                // real-imaginary; any mode other than MagPhase or LogPhase falls to RI.
                switch (scm)
                {
                    case ConvMode.MagPhase:
                        {
                            sw.WriteLine("# " + strfreqmode + " S MA R 50.0");
                            // Each point spans four lines, one per row of the S matrix. The
                            // heading comments therefore list S11 to S14 on the first line, S21 to
                            // S24 on the next, and so on.
                            if (iofileflag == true)
                            { sw.WriteLine("! FREQ." + strfreqmode + spacestr + "     S11M            S11A       S12M            S12A       S13M            S13A       S14M            S14A      "); }
                            if (iofileflag == true)
                            { sw.WriteLine("!\t\t   S21M            S21A       S22M            S22A       S23M            S23A       S24M            S24A        "); }
                            if (iofileflag == true)
                            { sw.WriteLine("!\t\t   S31M            S31A       S32M            S32A       S33M            S33A       S34M            S34A        "); }
                            if (iofileflag == true)
                            { sw.WriteLine("!\t\t   S41M            S41A       S42M            S42A       S43M            S43A       S44M            S44A        "); }
                            break;
                        }
                    case ConvMode.LogPhase:
                        {
                            sw.WriteLine("# " + strfreqmode + " S DB R 50.0");
                            if (iofileflag == true)
                            { sw.WriteLine("! FREQ." + strfreqmode + spacestr + "        S11DB        S11A          S12DB        S12A          S13DB        S13A          S14DB        S14A "); }
                            if (iofileflag == true)
                            { sw.WriteLine("!\t\t      S21DB        S21A          S22DB        S22A          S23DB        S23A          S24DB        S24A "); }
                            if (iofileflag == true)
                            { sw.WriteLine("!\t\t      S31DB        S31A          S32DB        S32A          S33DB        S33A          S34DB        S34A "); }
                            if (iofileflag == true)
                            { sw.WriteLine("!\t\t      S41DB        S41A          S42DB        S42A          S43DB        S43A          S44DB        S44A "); }
                            break;
                        }
                    case ConvMode.RealImag:
                    default:
                        {
                            sw.WriteLine("# " + strfreqmode + " S RI R 50.0");
                            if (iofileflag == true)
                            { sw.WriteLine("! FREQ." + strfreqmode + spacestr + "         S11RE        S11IM         S12RE        S12IM         S13RE        S13IM         S14RE        S14IM         "); }
                            if (iofileflag == true)
                            { sw.WriteLine("!\t\t       S21RE        S21IM         S22RE        S22IM         S23RE        S23IM         S24RE        S24IM         "); }
                            if (iofileflag == true)
                            { sw.WriteLine("!\t\t       S31RE        S31IM         S32RE        S32IM         S33RE        S33IM         S34RE        S34IM         "); }
                            if (iofileflag == true)
                            { sw.WriteLine("!\t\t       S41RE        S41IM         S42RE        S42IM         S43RE        S43IM         S44RE        S44IM         "); }
                            break;
                        }
                }
                sw.WriteLine("!; PortSelection: " + portsetupstr);
                // Each point writes its frequency and then sixteen values, four per line in row
                // order. The three continuation lines start with a space and two tabs so they read
                // as part of the same point.
                for (int i = 0; i <= pointnum - 1; i++)
                {
                    string strfreq = "";

                    switch (fdm)
                    {
                        case FreqMode.GHz:
                            {
                                // Frequencies are stored in Hz and scaled to the chosen unit. They
                                // are formatted with the invariant culture, so the decimal mark is
                                // always a dot, and right-aligned to 13 characters. For example,
                                // 1.5e9 Hz in GHz gives 1.500000000, eleven characters, with two
                                // leading spaces.
                                strfreq = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F9}", frqlst[i] / 1E9));
                                break;
                            }
                        case FreqMode.MHz:
                            {
                                strfreq = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F6}", frqlst[i] / 1E6));
                                break;
                            }
                        case FreqMode.kHz:
                            {
                                strfreq = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F3}", frqlst[i] / 1000));
                                break;
                            }
                        case FreqMode.Hz:
                        default:
                            {
                                // In Hz the value is rounded to whole hertz by the F0 format, so
                                // 1234567.6 prints as 1234568.
                                strfreq = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F0}", frqlst[i] * 1));
                                break;
                            }
                    }

                    IDictionary<SparamSXPEnum, string> sparamstr = new Dictionary<SparamSXPEnum, string>();

                    // The loop steps through the enum from s11 to s44 by increment, so it expects
                    // exactly the sixteen keys added above to lie between those two values. Any
                    // other enum member in that range would have no entry, and the lookup would
                    // throw.
                    for (SparamSXPEnum j = SparamSXPEnum.s11; j <= SparamSXPEnum.s44; j++)
                    {
                        sparamstr.Add(j, buildsxx(sxxdata[j][i], scm));
                    }

                    sw.WriteLine(" {0} {1} {2} {3} {4} ", strfreq, sparamstr[SparamSXPEnum.s11], sparamstr[SparamSXPEnum.s12],
                        sparamstr[SparamSXPEnum.s13], sparamstr[SparamSXPEnum.s14]);
                    sw.WriteLine(" \t\t   {0} {1} {2} {3}", sparamstr[SparamSXPEnum.s21], sparamstr[SparamSXPEnum.s22],
                        sparamstr[SparamSXPEnum.s23], sparamstr[SparamSXPEnum.s24]);
                    sw.WriteLine(" \t\t   {0} {1} {2} {3}", sparamstr[SparamSXPEnum.s31], sparamstr[SparamSXPEnum.s32],
                        sparamstr[SparamSXPEnum.s33], sparamstr[SparamSXPEnum.s34]);
                    sw.WriteLine(" \t\t   {0} {1} {2} {3}", sparamstr[SparamSXPEnum.s41], sparamstr[SparamSXPEnum.s42],
                        sparamstr[SparamSXPEnum.s43], sparamstr[SparamSXPEnum.s44]);
                }
                sw.NewLine = ls;
            }
            catch (Exception ex)
            {
                // A failure is logged and not rethrown, so the method returns normally even when
                // writing stops partway.
                MtELWrapper.WriteErrorToEventLog("Exception caught in trying to save s4p file.", ex);
            }
        }

        /// <summary>
        /// Two-port counterpart of the writer above. It writes the same header and option line,
        /// then one line per point holding S11, S21, S12 and S22 in that order.
        /// </summary>
        public void ProcessS2PFileOld(StreamWriter sw, string fname)
        {
            try
            {
                ChannelEnum ch = ChannelComponents.ChanNum;
                int pointnum = (int)ChannelComponents.ChannelData.NumPoints;
                ApplicationEnum app = ChannelComponents.ApplicationConfiguration.AppName;

                List<int> freqpnts = new List<int>();
                List<double> frqlst = new List<double>();
                // Uses the same power-sweep handling as the four-port writer: one repeated
                // frequency per point.
                if (ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq == false)
                {
                    freqpnts = ChannelComponents.FrequencyIndexes;
                    frqlst = ChannelComponents.FrequencySweep.FreqListDisplay;
                }
                else
                {
                    IPostProcessingParam pp = ChannelComponents.PostProcessingParam;
                    for (int i = 0; i <= pointnum - 1; i++)
                    {
                        freqpnts.Add(i);
                        frqlst.Add(ChannelComponents.FrequencySweep.FreqListDisplay[pp.PwrSwpFreqIndex]);
                    }
                }

                bool calstat = ChannelComponents.TrCalibrator.CalStatus;

                ISparamDataCollection sparamdat = ChannelComponents.SparamData;

                string strfreq;
                string dataout1;
                string dataout2;
                string dataout3;
                string dataout4;

                List<CenterSpace.NMath.Core.FloatComplex> sxxdata11;
                List<CenterSpace.NMath.Core.FloatComplex> sxxdata21;
                List<CenterSpace.NMath.Core.FloatComplex> sxxdata12;
                List<CenterSpace.NMath.Core.FloatComplex> sxxdata22;

                FreqMode fdm = SysCtrl.FreqDispMode;
                ConvMode scm = SysCtrl.SparamConvMode;
                bool iofileflag = SysCtrl.IncludeOptionalHeaderForDataFile;

                // Only four buffers are read. The column order is set by the dataout assignments
                // in the loop, not by the order of these lines.
                sxxdata11 = sparamdat[SparamTableEnum.s11Unnormalized_inMemory].DataBuffer;
                sxxdata21 = sparamdat[SparamTableEnum.s21Unnormalized_inMemory].DataBuffer;
                sxxdata12 = sparamdat[SparamTableEnum.s12Unnormalized_inMemory].DataBuffer;
                sxxdata22 = sparamdat[SparamTableEnum.s22Unnormalized_inMemory].DataBuffer;

                string ls = sw.NewLine;
                sw.NewLine = Environment.NewLine;
                if (iofileflag == true)
                {
                    sw.WriteLine("! {0}", DateTime.Now.ToString());
                    if (fname != "") { sw.WriteLine("! {0}", fname.ToUpper()); }
                    sw.WriteLine("! {0}", buildchannel(ch));
                    sw.WriteLine("! {0}", buildapp(app));
                    if (calstat == true)
                    {
                        sw.WriteLine("! CORRECTED.DATA");
                    }
                    else
                    {
                        sw.WriteLine("! RAW.DATA");
                    }
                }

                string strfreqmode = "";
                string spacestr = "";

                switch (fdm)
                {
                    case FreqMode.GHz:
                        {
                            strfreqmode = "GHZ";
                            break;
                        }
                    case FreqMode.MHz:
                        {
                            strfreqmode = "MHZ";
                            break;
                        }
                    case FreqMode.kHz:
                        {
                            strfreqmode = "KHZ";
                            break;
                        }
                    case FreqMode.Hz:
                    default:
                        {
                            strfreqmode = "HZ";
                            spacestr = " ";
                            break;
                        }
                }

                switch (scm)
                {
                    case ConvMode.MagPhase:
                        {
                            sw.WriteLine("# " + strfreqmode + " S MA R 50.0");
                            // The heading lists the pairs as S11, S21, S12, S22, matching the
                            // order in which the values are written below.
                            if (iofileflag == true)
                            { sw.WriteLine("! FREQ." + strfreqmode + spacestr + "     S11M            S11A       S21M            S21A       S12M            S12A       S22M            S22A"); }
                            break;
                        }
                    case ConvMode.LogPhase:
                        {
                            sw.WriteLine("# " + strfreqmode + " S DB R 50.0");
                            if (iofileflag == true)
                            { sw.WriteLine("! FREQ." + strfreqmode + spacestr + "        S11DB        S11A          S21DB        S21A          S12DB        S12A          S22DB        S22A"); }
                            break;
                        }
                    case ConvMode.RealImag:
                    default:
                        {
                            sw.WriteLine("# " + strfreqmode + " S RI R 50.0");
                            if (iofileflag == true)
                            { sw.WriteLine("! FREQ." + strfreqmode + spacestr + "         S11RE        S11IM         S21RE        S21IM         S12RE        S12IM         S22RE        S22IM"); }
                            break;
                        }
                }
                for (int i = 0; i <= pointnum - 1; i++)
                {
                    switch (fdm)
                    {
                        case FreqMode.GHz:
                            {
                                strfreq = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F9}", frqlst[i] / 1E9));
                                break;
                            }
                        case FreqMode.MHz:
                            {
                                strfreq = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F6}", frqlst[i] / 1E6));
                                break;
                            }
                        case FreqMode.kHz:
                            {
                                strfreq = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F3}", frqlst[i] / 1000));
                                break;
                            }
                        case FreqMode.Hz:
                        default:
                            {
                                strfreq = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F0}", frqlst[i] * 1));
                                break;
                            }
                    }

                    dataout1 = buildsxx(sxxdata11[i], scm);
                    dataout2 = buildsxx(sxxdata21[i], scm);
                    dataout3 = buildsxx(sxxdata12[i], scm);
                    dataout4 = buildsxx(sxxdata22[i], scm);

                    // All four values for a point go on one line after the frequency, so a
                    // two-port row needs no continuation lines.
                    sw.WriteLine(" {0} {1} {2} {3} {4}", strfreq, dataout1, dataout2, dataout3, dataout4);
                }
                sw.NewLine = ls;
            }
            catch (Exception ex)
            {
                // As in the four-port writer, the failure is logged and the method returns
                // normally.
                MtELWrapper.WriteErrorToEventLog("Exception caught in trying to save s2p file.", ex);
            }
        }

        /// <summary>
        /// Formats one complex sample as two columns according to cvm. A mode other than the three
        /// handled returns an empty string.
        /// </summary>
        public string buildsxx(CenterSpace.NMath.Core.FloatComplex sxx, ConvMode cvm)
        {
            float dtreal = sxx.Real;
            float dtimag = sxx.Imag;

            string dtout = "";
            string s1t = "";
            string s2t = "";

            switch (cvm)
            {
                case ConvMode.MagPhase:
                    {
                        // The magnitude is the complex modulus in scientific notation and is not
                        // padded. The angle is atan2 converted from radians to degrees (57.295776
                        // is 180 over pi) and right-aligned to 13 characters. For example, 0.6 +
                        // 0.8i gives 1.000000E+000 and an angle of about 53.13.
                        s1t = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:E6}", CenterSpace.NMath.Core.NMathFunctions.Sqrt(((dtreal * dtreal) + (dtimag * dtimag))));
                        s2t = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F7}", 57.295776f * CenterSpace.NMath.Core.NMathFunctions.Atan2(dtimag, dtreal));
                        dtout = s1t + padsize(13, s2t);
                        break;
                    }
                case ConvMode.LogPhase:
                    {
                        // 10·log10 of the squared modulus equals 20·log10 of the modulus. So 0.6 +
                        // 0.8i gives 0 dB, and 0.1 + 0i gives -20 dB.
                        s1t = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F7}", 10 * CenterSpace.NMath.Core.NMathFunctions.Log10((dtreal * dtreal) + (dtimag * dtimag)));
                        s2t = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F7}", 57.295776f * CenterSpace.NMath.Core.NMathFunctions.Atan2(dtimag, dtreal));
                        dtout = padsize(13, s1t) + padsize(13, s2t);
                        break;
                    }
                case ConvMode.RealImag:
                    {
                        // Real and imaginary parts are printed with seven decimals, and each is
                        // right-aligned to 13 characters. For example, 0.5 becomes 0.5000000, nine
                        // characters, with four spaces in front.
                        s1t = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F7}", dtreal);
                        s2t = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F7}", dtimag);
                        dtout = padsize(13, s1t) + padsize(13, s2t);
                        break;
                    }
            }

            return dtout;
        }

        /// <summary>
        /// Left-pads with spaces up to pad characters. i starts at the current length, and one
        /// space is added for each value below pad, so a 9-character string with pad 13 gains 4
        /// spaces. A string that is already pad characters long or longer comes back unchanged.
        /// </summary>
        public string padsize(int pad, string unpad)
        {
            string pads = unpad;
            int i = pads.Length;
            while (i++ < pad)
            {
                pads = ' ' + pads;
            }
            return pads;
        }

        /// <summary>
        /// The bool overload maps true to tab-separated output and false to comma-separated output,
        /// then writes the file.
        /// </summary>
        public override void SaveTXTFile(string fileName, bool tabflag)
        {
            TXTformat tabvar = TXTformat.CSV;
            if (tabflag == true)
            {
                tabvar = TXTformat.TAB;
            }
            ProcessTXTFile(fileName, tabvar);
        }

        public override void SaveTXTFile(string fileName, TXTformat txtformat)
        {
            ProcessTXTFile(fileName, txtformat);
        }

        /// <summary>
        /// Returns the displayed effective power list of the port that drives this response.
        /// Power-sweep rows use it for their power cells.
        /// </summary>
        private List<float> GetAppropriatePowerList(IResponse r)
        {
            PortNumberEnum portNumber = ((IResponseSetting)r).DrivingPort;
            // n.b. error in PowerSweepPortPowerCollection[portnum] when using External Port
            if (SysConfig.IsExternalPortsTestSetOn)
            {
                if (portNumber == PortNumberEnum.PortOne || portNumber == PortNumberEnum.PortTwo)
                {
                    portNumber = PortNumberEnum.PortOne;
                }
                else
                {
                    portNumber = PortNumberEnum.PortTwo;
                }
            }
            return LinearPowerSweep.PowerSweepPortPowerCollection[portNumber].EffPowerListDisplay;
        }

        /// <summary>
        /// Creates or overwrites fileName and writes a text table of the channel's displayed
        /// traces. Any exception is logged and then rethrown to the caller.
        /// </summary>
        public void ProcessTXTFile(string fileName, TXTformat txtformat)
        {
            try
            {
                ChannelEnum ch = ChannelComponents.ChanNum;
                ApplicationEnum app = ChannelComponents.ApplicationConfiguration.AppName;
                List<int> freqpnts = ChannelComponents.FrequencyIndexes;
                SweepTypeEnum sweepType = this.SweepType;

                List<double> frqlst = null;
                // No frequency list is read for a power sweep. frqlst stays null and is only
                // indexed on the non-power-sweep path below.
                if (sweepType != SweepTypeEnum.PowerSweep)
                {
                    frqlst = ChannelComponents.FrequencySweep.FreqListDisplay;
                }

                int numpwrs = LinearPowerSweep.NumPoints;
                double pwrlstdisp = LinearPowerSweep.FrequencyUsed;

                bool calstat = ChannelComponents.TrCalibrator.CalStatus;
                CalType caltyp = ChannelComponents.TrCalibrator.CalType;
                bool avgsw = Averaging.AveragingIsOn;
                AveragingTypeEnum avgtyp = Averaging.Type;
                int avgfac = Averaging.AveragingFactor;
                int avgcnt = Averaging.AveragingSweepCount;

                IFBWEnum ifbw = this.IFBW;

                // numTrc is the count of displayed traces, and tc is indexed from 0 to numTrc - 1
                // across the block loops.
                int numTrc = this.NumberOfDisplayTrace;
                ITraceCollection tc = this.TraceCollection;

                // The data rows run over the display point count. That count also indexes the
                // frequency, power and time lists, so each must hold at least that many entries.
                int displaynumpoints = (int)ChannelComponents.ChannelData.DisplayNumPoints;

                int displayindex;
                string indx;
                string strOut;

                float x = 0;
                string strPwr;
                int endTrace;
                int numTraceInF; // number of traces in current loop

                float mrkr1 = 0f;
                float mrkr2 = 0f;

                bool TDavailable = SysConfig.OptionsAvailable.TimeDomain_002;
                // Converts time-domain times into distances using the speed of light in m/s
                // divided by the square root of the dielectric value. For example, a dielectric of
                // 4 gives 149896229 m/s, so 1 ns prints as about 0.1499 m.
                double distanceUnitType = 299792458.0 / Math.Sqrt(ChannelComponents.ReferencePlane.DielectricVal);

                bool IOfileflag = SysCtrl.IncludeOptionalHeaderForDataFile;

                bool BWtxt = false;
                bool XLS = false;
                string frormat = " ";
                string comment = "!";
                // TAB and CSV set the separator and mark the output as spreadsheet-style (XLS),
                // which lets all traces share one block. BW forces the header on and suppresses
                // the column headings and values. TSV, and any other value, keeps a space
                // separator with at most two traces per block.
                switch (txtformat)
                {
                    case TXTformat.TAB:
                        XLS = true;
                        frormat = "\t";
                        break;
                    case TXTformat.CSV:
                        XLS = true;
                        frormat = ",";
                        break;
                    case TXTformat.BW:
                        IOfileflag = true;
                        BWtxt = true;
                        break;
                    case TXTformat.TSV:
                        break;
                }

                // FileMode.Create replaces any existing file of that name, and FileShare.None
                // keeps other openers out until the writer is disposed. The using blocks close the
                // file even when a step throws.
                using (FileStream fileStreamObj = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                using (StreamWriter sw = new StreamWriter(fileStreamObj))
                {
                    string ls = sw.NewLine;
                    sw.NewLine = Environment.NewLine;
                    if (IOfileflag == true)
                    {
                        #region WRITE HEADER INFORMATION
                        strOut = DateTime.Now.ToString();
                        // Spaces in the timestamp become dots, like the other dotted header values
                        // such as RF.CORRECTION.OFF.
                        sw.WriteLine(comment + strOut.Replace(' ', '.'));
                        if (calstat == false)
                        {
                            sw.WriteLine(comment + "RF.CORRECTION.OFF");
                        }
                        else
                        {
                            sw.WriteLine(comment + "RF.CORRECTION: " + buildcaltype(caltyp));
                        }
                        if (avgsw == true)
                        {
                            // The averaging line shows the factor and then the averaging type's
                            // enum name.
                            sw.WriteLine(comment + "AVERAGING: " + avgfac.ToString() + " " + avgtyp.ToString());
                        }
                        else
                        {
                            sw.WriteLine(comment + "AVERAGING.OFF");
                        }
                        sw.WriteLine(comment + "IF.BANDWIDTH: " + buildifbw(ifbw));
                        sw.WriteLine(comment + "NUMBER.OF.TRACES: " + numTrc);

                        #endregion
                    }
                    // Splits the traces into blocks, each with its own header rows, headings and
                    // data rows. Spreadsheet formats put all traces in one block, and the others
                    // take at most two. Five traces therefore give blocks of traces 1-2, 3-4 and
                    // 5, and with no traces the loop does not run.
                    for (endTrace = 0, numTraceInF = numTrc; numTraceInF > 0; endTrace += numTraceInF, numTraceInF = numTrc - endTrace)
                    {
                        if (XLS == false && numTraceInF > 2)
                        {
                            numTraceInF = 2;
                        }
                        // f is one past the last trace index of this block, and every inner loop
                        // runs from endTrace to f.
                        int f = endTrace + numTraceInF;

                        if (IOfileflag == true)
                        {
                            #region WRITE OUT THE MEASUREMENTS HEADER INFORMATION
                            // Each header row starts with a 14-wide label, followed by one 18-wide
                            // cell per trace joined by the separator.
                            strOut = comment + "TRACE:";
                            if (XLS == false)
                            {
                                strOut = padright(14, strOut);
                            }
                            strOut = padright(14, strOut);
                            for (int p1 = endTrace; p1 < f; p1++)
                            {
                                string tmp;
                                tmp = buildtrace(tc[p1].TraceNum);
                                tmp = padright(18, tmp);
                                strOut = strOut + frormat + tmp;
                            }
                            sw.WriteLine(strOut);

                            strOut = comment + "PARAMETER:";
                            if (XLS == false)
                            {
                                strOut = padright(14, strOut);
                            }
                            strOut = padright(14, strOut);
                            for (int p1 = endTrace; p1 < f; p1++)
                            {
                                string tmp;
                                tmp = buildparameter(tc[p1].Response);
                                if (XLS == false)
                                {
                                    tmp = padright(18, tmp);
                                }
                                tmp = padright(18, tmp);
                                strOut = strOut + frormat + tmp;
                            }
                            sw.WriteLine(strOut);

                            strOut = comment + "GRAPH:";
                            if (XLS == false)
                            {
                                strOut = padright(14, strOut);
                            }
                            strOut = padright(14, strOut);
                            for (int p1 = endTrace; p1 < f; p1++)
                            {
                                graphdetails gd = new graphdetails(tc[p1].GraphType, p1 + 1);
                                string tmp = gd.strgraph;
                                if (XLS == false)
                                {
                                    tmp = padright(18, tmp);
                                }
                                tmp = padright(18, tmp);
                                strOut = strOut + frormat + tmp;
                            }
                            sw.WriteLine(strOut);

                            strOut = comment + "SMOOTHING:";
                            if (XLS == false)
                            {
                                strOut = padright(14, strOut);
                            }
                            strOut = padright(14, strOut);
                            for (int p1 = endTrace; p1 < f; p1++)
                            {
                                string tmp;
                                if (tc[p1].Smoothing.IsOn)
                                {
                                    tmp = string.Format("{0} %", tc[p1].Smoothing.Percentage);
                                }
                                else
                                {
                                    tmp = "OFF";
                                }
                                if (XLS == false)
                                {
                                    tmp = padright(18, tmp);
                                }
                                tmp = padright(18, tmp);
                                strOut = strOut + frormat + tmp;
                            }
                            sw.WriteLine(strOut);

                            strOut = comment + "TIMEDOMAIN:";
                            if (XLS == false)
                            {
                                strOut = padright(14, strOut);
                            }
                            strOut = padright(14, strOut);
                            for (int p1 = endTrace; p1 < f; p1++)
                            {
                                string tmp;
                                // Time-domain state is only reported when the time-domain option
                                // is installed. An applied transform that is not FrequencySweep
                                // shows BANDPASS for band-pass and LOWPASS for every other type.
                                if (TDavailable)
                                {
                                    ITimeDomain tdm = tc[p1].TimeDomain;
                                    if (tdm.IsApply && tdm.DomainType != TDModeEnum.FrequencySweep)
                                    {
                                        if (tdm.DomainType == TDModeEnum.BandPass)
                                        {
                                            tmp = "BANDPASS";
                                        }
                                        else
                                        {
                                            tmp = "LOWPASS";
                                        }
                                    }
                                    else
                                    {
                                        tmp = "OFF";
                                    }
                                }
                                else
                                {
                                    tmp = "NOT.INSTALLED";
                                }
                                tmp = padright(18, tmp);
                                strOut = strOut + frormat + tmp;
                            }
                            sw.WriteLine(strOut);
                            #endregion
                        }
                        // BW output stops after the header rows; headings and values are written
                        // only for the other formats.
                        if (BWtxt == false)
                        {
                            #region WRITE OUT COLUMN HEADINGS
                            // The heading row depends on the header flag, but the value rows below
                            // are written either way.
                            if (IOfileflag == true)
                            {
                                strOut = "";
                                indx = "PNT";

                                // Only the first trace in the block gets the PNT label, because
                                // indx is cleared after the first call. Each heading names the
                                // trace's x-axis column with its 1-based trace number, so the
                                // third trace gets FREQ3.GHZ, and in a power sweep the first
                                // heading gets three spaces in front.
                                for (int p1 = endTrace; p1 < f; p1++)
                                {
                                    string prefix = "";
                                    string freq = (p1 + 1).ToString();
                                    if (sweepType == SweepTypeEnum.PowerSweep)
                                    {
                                        if (p1 == endTrace)
                                        {
                                            prefix = "   ";
                                        }
                                        strPwr = "POWER" + freq + ".DBM";
                                    }
                                    else
                                    {
                                        strPwr = "FREQ" + freq + ".GHZ";
                                        // With the time-domain option installed and a transform
                                        // applied, the x column is labelled DISTANCE in metres or
                                        // TIME in seconds, matching the values written in each
                                        // row.
                                        if (TDavailable)
                                        {
                                            ITimeDomain tdm = tc[p1].TimeDomain;
                                            if (tdm.IsApply && tdm.DomainType != TDModeEnum.FrequencySweep)
                                            {
                                                if (tdm.DisplayUnitType == TDDisplayUnitEnum.Distance)
                                                {
                                                    strPwr = "DISTANCE" + freq + ".M";
                                                }
                                                else
                                                {
                                                    strPwr = "TIME" + freq + ".SEC";
                                                }
                                            }
                                        }
                                    }
                                    strOut = buildelementnames(indx, strOut, prefix, strPwr, tc[p1].GraphType, p1, XLS, frormat);
                                    indx = "";
                                }
                                sw.WriteLine(strOut);
                            }
                            #endregion WRITE OUT COLUMN HEADINGS

                            #region WRITE OUT THE VALUES

                            // Writes one row per displayed point. The row starts with the 1-based
                            // point number, passed only with the first trace, followed by each
                            // trace's x value and marker values.
                            for (int p1 = 0; p1 < displaynumpoints; p1++)
                            {
                                strOut = "";
                                indx = (p1 + 1).ToString(); // strFrequency
                                indx = indx.Trim();

                                for (displayindex = endTrace; displayindex < f; displayindex++)
                                {
                                    if (sweepType == SweepTypeEnum.PowerSweep)
                                    {
                                        // A response named DutApatten gets the text N/A in place
                                        // of a power. Other responses read the effective power at
                                        // this point from their driving port's list.
                                        if (((IResponseSetting)tc[displayindex].Response).ParamName == ResponseEnum.DutApatten)
                                        {
                                            strPwr = string.Format("{0,0:F6}", "N/A");
                                        }
                                        else
                                        {
                                            strPwr = string.Format("{0,0:F6}", GetAppropriatePowerList(tc[displayindex].Response)[p1]);
                                        }
                                    }
                                    else
                                    {
                                        // Frequencies print in GHz with nine decimals. With a
                                        // time-domain transform applied, the cell becomes the time
                                        // at this point, or that time multiplied by the
                                        // propagation speed for distance, both in scientific
                                        // notation. These formats use the current culture, unlike
                                        // the invariant one in the Touchstone writers.
                                        strPwr = string.Format("{0,0:F9}", frqlst[p1] / 1E9);
                                        if (TDavailable)
                                        {
                                            ITimeDomain tdm = tc[displayindex].TimeDomain;
                                            if (tdm.IsApply && tdm.DomainType != TDModeEnum.FrequencySweep)
                                            {
                                                if (tdm.DisplayUnitType == TDDisplayUnitEnum.Distance)
                                                {
                                                    strPwr = string.Format("{0,0:E6}", distanceUnitType * tdm.RangeSetup.TimeList[p1]);
                                                }
                                                else
                                                {
                                                    strPwr = string.Format("{0,0:E6}", tdm.RangeSetup.TimeList[p1]);
                                                }
                                            }
                                        }
                                    }
                                    // Memory-only traces write zeros. Other traces read the marker
                                    // values at index p1, with delta true for Data_over_Memory.
                                    if (tc[displayindex].ViewTraceMode == ViewTraceEnum.Memory)
                                    {
                                        mrkr1 = 0f;
                                        mrkr2 = 0f;
                                    }
                                    else
                                    {
                                        bool delta = false;
                                        if (tc[displayindex].ViewTraceMode == ViewTraceEnum.Data_over_Memory) delta = true;
                                        x = p1;
                                        PostProcessing.GraphTypeConversion gtc = ((Trace)tc[displayindex]).GraphTypeConversion;
                                        // x is handed in by reference, and the Smith conversions
                                        // below use its value after this call.
                                        gtc.GetMrkrValue(ref x, ref mrkr1, ref mrkr2, delta);
                                        // The Smith charts' readout gives the reflection's real part only; their columns
                                        // are the impedance (admittance) the marker code works out from the reflection.
                                        if (tc[displayindex].GraphType == GraphTypeEnum.Smith)
                                            gtc.GetSmithImpedanceMrkr(x, ref mrkr1, ref mrkr2, gtc.FinalData, delta);
                                        else if (tc[displayindex].GraphType == GraphTypeEnum.SmithY)
                                            gtc.GetSmithAdmittanceMrkr(x, ref mrkr1, ref mrkr2, gtc.FinalData, delta);
                                    }
                                    // The returned row text is passed back in for the next trace,
                                    // so the row grows one trace at a time.
                                    strOut = buildtracedata(indx, strOut, strPwr, tc[displayindex].GraphType, mrkr1, mrkr2, XLS, frormat);
                                    indx = "";
                                }
                                sw.WriteLine(strOut);
                            }
                            #endregion WRITE OUT THE VALUES
                        }
                    }
                    sw.NewLine = ls;
                }
            }
            catch (Exception ex)
            {
                // By the time this runs, the using blocks have already closed the file, so the
                // partly written file stays on disk.
                MtELWrapper.WriteErrorToEventLog("Exception caught in trying to save txt file.", ex);
                throw ex;
            }
        }

        #endregion
    }
}
