/*
 * Writes the current channel's measured data as Touchstone-style text, and picks which file writer
 * to run. SaveMXPFile dispatches on the requested file type, and every listed type except M2P is
 * refused unless the external-ports test set is on. ProcessS2PFile and ProcessM4PTwoDiffFile
 * follow the same steps. Each reads the channel's point count, frequency list, calibration state
 * and display settings, writes an optional comment header and the '#' option line, then writes one
 * text block per frequency point. The S2P writer picks four S-parameter buffers through
 * GetAppropriatePostProcessParam for the chosen port pair, while the mixed-mode writer hands
 * sixteen buffers to PerformM4PTwoDiffCalc. Both writers swap the stream's line terminator while
 * they write, and they log their exceptions instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using ObneTec.VNAException;
using ObneTec.PostProcessing;
using CenterSpace.NMath.Core;
using System.Windows.Forms;


namespace VallaLio.Impl
{
    /// <summary>
    ///
    /// Class implmentation of the TransmisionReflection interface that inherits from the
    /// ApplicationBase class.
    /// </summary>
    partial class TransmisionReflection : ApplicationBase, ITransmissionReflection
    {
        /// <summary>
        /// Writes the mixed-mode block: 16 values per frequency point, laid out as four lines of
        /// four. The StreamWriter stays with the caller; this method writes to it but never flushes
        /// or closes it. fname is used only for the optional header line.
        /// </summary>
        public void ProcessM4PTwoDiffFile(System.IO.StreamWriter sw, string fname)
        {
            try
            {
                MTEnum.ChannelEnum channel = this.ChannelComponents.ChanNum;
                // NumPoints is cast to int and bounds every loop below. The frequency list must
                // hold at least that many entries, because each point reads freqList at its own
                // index.
                int numPoints = (int)this.ChannelComponents.ChannelData.NumPoints;
                MTEnum.ApplicationEnum appName = this.ChannelComponents.ApplicationConfiguration.AppName;

                List<int> freqIndexes = new List<int>();
                List<double> freqList = new List<double>();

                // In a power sweep the frequency does not change, so every point gets the same
                // value, the display frequency at PwrSwpFreqIndex, and the index list is just
                // 0..numPoints-1. For numPoints = 3 that gives indexes {0,1,2} and three equal
                // frequencies.
                if (!this.ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)
                {
                    freqIndexes = this.ChannelComponents.FrequencyIndexes;
                    freqList = this.ChannelComponents.FrequencySweep.FreqListDisplay;
                }
                else
                {
                    IPostProcessingParam post_Param = this.ChannelComponents.PostProcessingParam;
                    for (int i = 0; i < numPoints; ++i)
                    {
                        freqIndexes.Add(i);
                        freqList.Add(this.ChannelComponents.FrequencySweep.FreqListDisplay[post_Param.PwrSwpFreqIndex]);
                    }
                }

                //if we have a calibrator, get the status
                IRFCalibrator calibrator = this.ChannelComponents.TrCalibrator;
                // CalStatus only chooses the header tag, CORRECTED.DATA when true and RAW.DATA
                // when false. It does not change which values are written.
                bool calStatus = calibrator.CalStatus;

                ISparamDataCollection _sparamData = this.ChannelComponents.SparamData;

                int i_cnt = 0;
                String res = "";
                String spec = "";
                // One buffer per mixed-mode term, keyed by the term, so the output loop can fetch
                // values by name rather than by position. Dictionary.Add throws on a repeated key,
                // so each term can appear only once.
                IDictionary<MTEnum.MixedModeEnum, List<FloatComplex>> dataIdentiferBuffer = new Dictionary<MTEnum.MixedModeEnum, List<FloatComplex>>();
                MTEnum.FreqMode currentUnit = SysCtrl.FreqDispMode;
                MTEnum.ConvMode currentConvMode = SysCtrl.SparamConvMode;
                bool IncludeHeader = SysCtrl.IncludeOptionalHeaderForDataFile;

                // The twelve s-prefixed terms come first, in sd, sb and sc groups of four. Each
                // list starts with capacity numPoints but zero elements.
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.sdda, new List<FloatComplex>(numPoints));
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.sddb, new List<FloatComplex>(numPoints));
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.sdcc, new List<FloatComplex>(numPoints));
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.sddd, new List<FloatComplex>(numPoints));
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.sbda, new List<FloatComplex>(numPoints));
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.sbdb, new List<FloatComplex>(numPoints));
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.sbcc, new List<FloatComplex>(numPoints));
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.sbdd, new List<FloatComplex>(numPoints));
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.scda, new List<FloatComplex>(numPoints));
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.scdb, new List<FloatComplex>(numPoints));
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.sccc, new List<FloatComplex>(numPoints));
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.scdd, new List<FloatComplex>(numPoints));

                // The four l-prefixed terms make up the fourth output row of each point.
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.ldda, new List<FloatComplex>(numPoints));
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.lddb, new List<FloatComplex>(numPoints));
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.ldcc, new List<FloatComplex>(numPoints));
                dataIdentiferBuffer.Add(MTEnum.MixedModeEnum.lddd, new List<FloatComplex>(numPoints));

                foreach (KeyValuePair<MTEnum.MixedModeEnum, List<FloatComplex>> pair in dataIdentiferBuffer)
                {
                    // Each list is handed to the helper with numPoints before the calculation
                    // runs. The output loop later reads indexes 0..numPoints-1 from every list, so
                    // by then each list must hold at least numPoints elements.
                    HelperFunctions.CreateNewFloatComplexList(pair.Value, numPoints);
                }

                // Saves the caller's line terminator and uses the platform one for every line
                // written here. It is put back after the last data line, so the caller's later
                // writes are unaffected.
                String oldStr = sw.NewLine;
                sw.NewLine = Environment.NewLine;
                // The optional header is a run of '!' lines, which Touchstone readers skip as
                // comments: timestamp, upper-cased file name, channel summary, application and
                // calibration state.
                if (IncludeHeader)
                {
                    sw.WriteLine("! {0}", DateTime.Now.ToString());
                    // An empty fname skips only the name line; the other header lines are still
                    // written.
                    if (fname != "")
                    {
                        sw.WriteLine("! {0}", fname.ToUpper());
                    }
                    //summary of channel type, port config, power level
                    sw.WriteLine("! {0}", this.buildchannel(channel));
                    //application used
                    sw.WriteLine("! {0}", this.buildapp(appName));
                    //if cal on
                    if (calStatus)
                    {
                        sw.WriteLine("! {0}", "CORRECTED.DATA");
                    }
                    else
                    {
                        sw.WriteLine("! {0}", "RAW.DATA");
                    }
                }
                // Maps the display unit to the keyword used in the option line and header. Any
                // unit not listed falls through to HZ.
                switch (currentUnit)
                {
                    case MTEnum.FreqMode.GHZ:
                        res = "GHZ";
                        break;
                    case MTEnum.FreqMode.MHZ:
                        res = "MHZ";
                        break;
                    case MTEnum.FreqMode.KHZ:
                        res = "KHZ";
                        break;
                    case MTEnum.FreqMode.HZ:
                    default:
                        res = "HZ";
                        // HZ is one character shorter than GHZ, MHZ or KHZ, so one extra space
                        // keeps the header labels aligned: '! FREQ.HZ ' and '! FREQ.GHZ' have the
                        // same width.
                        spec = " ";
                        break;
                }
                // The conversion mode picks the format token in the option line and the matching
                // column labels. The same mode is passed to buildsxx for each value below, so the
                // header and the data agree.
                switch (currentConvMode)
                {
                    case MTEnum.ConvMode.MagPhase:
                        // The option line reads '# <unit> S <format> R 50.0', meaning S-parameters
                        // referenced to 50 ohms. It is written whether or not the header is on,
                        // because readers need it to interpret the data.
                        sw.WriteLine("# " + res + " S MA R 50.0");
                        if (IncludeHeader)
                        {
                            // Four comment lines, one per output row. The first carries the
                            // frequency label; the others start with tabs so their labels sit over
                            // the value columns.
                            sw.WriteLine("! FREQ." + res + spec + "     " +
                                            "SD1D1M          SD1D1A     " +
                                            "SD1D2M           SD1D2A      " +
                                            "SD1C1M        SD1C1A      " +
                                            "SD1C2M          SD1C2A      ");
                            sw.WriteLine("!\t\t   " +
                                            "SD2D1M          SD2D1A     " +
                                            "SD2D2M           SD2D2A      " +
                                            "SD2C1M        SD2C1A      " +
                                            "SD2C2M          SD2C2A        ");
                            sw.WriteLine("!\t\t   " +
                                            "SC1D1M          SC1D1A     " +
                                            "SD2D2M           SC1D2A      " +
                                            "SC1C1M        SC1C1A      " +
                                            "SC1C1M          SC1C1A        ");
                            sw.WriteLine("!\t\t   " +
                                            "SC2D1M          SC2D1A     " +
                                            "SC2D2M           SC2D2A      " +
                                            "SC2C1M        SC2C1A      " +
                                            "SC2C2M          SC2C2A        ");
                        }
                        break;
                    case MTEnum.ConvMode.DB:
                        sw.WriteLine("# " + res + " S DB R 50.0");
                        if (IncludeHeader)
                        {
                            sw.WriteLine("! FREQ." + res + spec + "        " +
                                                                                "SD1D1DB      SD1D1A    " +
                                                                                "      SD1D2DB     SD1D2A    " +
                                                                                "     SD1C1DB       SD1C1A    " +
                                                                                "  SD1C2DB       SSD1C2A ");
                            sw.WriteLine("!" + "\t\t" + "      " +
                                                                                "SD2D1DB      SD2D1A    " +
                                                                                "      SD2D2DB     SD2D2A    " +
                                                                                "     SD2C1DB       SD2C1A    " +
                                                                                "  SD2C2DB      SD2C2A ");
                            sw.WriteLine("!" + "\t\t" + "      " +
                                                                                "SC1D1DB      SC1D1A    " +
                                                                                "      SC1D2B      SC1D2A    " +
                                                                                "     SC1C1DB       SC1C1A    " +
                                                                                "  SC1C2DB      SC1C2A ");
                            sw.WriteLine("!" + "\t\t" + "      " +
                                                                                "SC2D1DB      SC2D1A    " +
                                                                                "      SC2D2B      SC2D2A    " +
                                                                                "     SC2C1DB       SC2C1A    " +
                                                                                "  SC2C2DB      SC2C2A ");
                        }
                        break;
                    case MTEnum.ConvMode.RealImag:
                    default:
                        sw.WriteLine("# " + res + " S RI R 50.0");
                        if (IncludeHeader)
                        {
                            sw.WriteLine("! FREQ." + res + spec + "         " +
                                                                                "SD1D1RE      SD1D1IM    " +
                                                                                "   SD1D2RE      SD1D2IM    " +
                                                                                "   SD1C1RE      SD1C1IM    " +
                                                                                "   SD1C2RE        SD1C2IM         ");
                            sw.WriteLine("!" + "\t\t" + "       " +
                                                                                "SD2D1RE      SD2D1IM    " +
                                                                                "   SD2D2RE      SD2D2IM    " +
                                                                                "   SD2C1RE      SD2C2IM    " +
                                                                                "   SD2C2RE        SD2C2IM         ");
                            sw.WriteLine("!" + "\t\t" + "       " +
                                                                                "SC1D1RE      SC1D1IM    " +
                                                                                "   SC1D2RE      SC1D2IM    " +
                                                                                "   SC1C1RE      SC1C1IM    " +
                                                                                "   SC1C2RE        SC1C2IM         ");
                            sw.WriteLine("!" + "\t\t" + "       " +
                                                                                "SC2D1RE      SC2D1IM    " +
                                                                                "   SC2D2RE      SC2D2IM    " +
                                                                                "   SC2C1RE      SC2C1IM    " +
                                                                                "   SC2C2RE        SC2C2IM         ");
                        }
                        break;
                }
                // Receives all sixteen buffers, with 0 and numPoints, before any data line is
                // written. The output loop reads the buffers only after this call returns.
                PerformM4PTwoDiffCalc(dataIdentiferBuffer, 0, numPoints);
                // Each point becomes four lines: the frequency plus the sd row, then the sb, sc
                // and l rows, indented and without a frequency.
                for (i_cnt = 0; i_cnt < numPoints; ++i_cnt)
                {
                    String freqStr = "";
                    switch (currentUnit)
                    {
                        case MTEnum.FreqMode.GHZ:
                            // Each unit keeps 1 Hz resolution: 9 decimals in GHz, 6 in MHz, 3 in
                            // kHz and 0 in Hz. In MHZ mode, 2.4e9 Hz becomes 2400.000000.
                            // Invariant culture keeps the decimal separator a period whatever the
                            // system locale.
                            freqStr = this.padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F9}", freqList[i_cnt] / 1.0e9));
                            break;
                        case MTEnum.FreqMode.MHZ:
                            freqStr = this.padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F6}", freqList[i_cnt] / 1.0e6));
                            break;
                        case MTEnum.FreqMode.KHZ:
                            freqStr = this.padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F3}", freqList[i_cnt] / 1.0e3));
                            break;
                        case MTEnum.FreqMode.HZ:
                        default:
                            freqStr = this.padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F0}", freqList[i_cnt]));
                            break;
                    }
                    // A new string dictionary for each point holds every buffer's value at i_cnt
                    // as text in the current conversion mode. The WriteLine calls pick the texts
                    // by key, so dictionary order does not affect the layout.
                    IDictionary<MTEnum.MixedModeEnum, String> dataIdentiferStringBuffer = new Dictionary<MTEnum.MixedModeEnum, String>();
                    foreach (KeyValuePair<MTEnum.MixedModeEnum, List<FloatComplex>> pair in dataIdentiferBuffer)
                    {
                        dataIdentiferStringBuffer.Add(pair.Key, this.buildsxx((FloatComplex)pair.Value[i_cnt], currentConvMode));
                    }
                    // The four rows come out in the same order as the four header rows, and only
                    // the first carries the frequency.
                    sw.WriteLine(" {0} {1} {2} {3} {4}", freqStr, dataIdentiferStringBuffer[MTEnum.MixedModeEnum.sdda], dataIdentiferStringBuffer[MTEnum.MixedModeEnum.sddb],
                                                                dataIdentiferStringBuffer[MTEnum.MixedModeEnum.sdcc], dataIdentiferStringBuffer[MTEnum.MixedModeEnum.sddd]);
                    // Continuation rows begin with a space, two tabs and three spaces in place of
                    // a frequency, the same width as the '!' plus two tabs and three spaces in the
                    // header's continuation lines.
                    sw.WriteLine(" " + "\t\t" + "   " + "{0} {1} {2} {3}", dataIdentiferStringBuffer[MTEnum.MixedModeEnum.sbda], dataIdentiferStringBuffer[MTEnum.MixedModeEnum.sbdb],
                      dataIdentiferStringBuffer[MTEnum.MixedModeEnum.sbcc], dataIdentiferStringBuffer[MTEnum.MixedModeEnum.sbdd]);
                    sw.WriteLine(" " + "\t\t" + "   " + "{0} {1} {2} {3}", dataIdentiferStringBuffer[MTEnum.MixedModeEnum.scda], dataIdentiferStringBuffer[MTEnum.MixedModeEnum.scdb],
                      dataIdentiferStringBuffer[MTEnum.MixedModeEnum.sccc], dataIdentiferStringBuffer[MTEnum.MixedModeEnum.scdd]);
                    sw.WriteLine(" " + "\t\t" + "   " + "{0} {1} {2} {3}", dataIdentiferStringBuffer[MTEnum.MixedModeEnum.ldda], dataIdentiferStringBuffer[MTEnum.MixedModeEnum.lddb],
                      dataIdentiferStringBuffer[MTEnum.MixedModeEnum.ldcc], dataIdentiferStringBuffer[MTEnum.MixedModeEnum.lddd]);
                }

                // Restores the caller's terminator once all points are written.
                sw.NewLine = oldStr;
            }
            catch (Exception e)
            {
                // Any exception is logged to the event log and not rethrown. The caller sees a
                // normal return, and the stream may already hold part of the output.
                MtELWrapper.WriteErrorToEventLog("Exception caught in trying to save s3p file.", e);
            }
        }
        /// <summary>
        /// Chooses the writer for the requested file type. M2P is written with no check; M3P, M4P
        /// and M4P_TWO_PORT_DIFF need the external-ports test set and otherwise raise
        /// VNAArgumentException with INVALIDSCPICOMMAND. A type not listed in the switch writes
        /// nothing.
        /// </summary>
        public override void SaveMXPFile(string fileName, MTEnum.MXPFileType type)
        {
            try
            {
                switch (type)
                {
                    case MTEnum.MXPFileType.M2P:
                        {
                            this.SaveM2PFile(fileName);
                            break;
                        }
                    case MTEnum.MXPFileType.M3P:
                        {
                            // The test-set flag is read at save time, so the same request can
                            // succeed or fail depending on the current SysConfig state.
                            if (SysConfig.IsExternalPortsTestSetOn)
                            {
                                this.SaveM3PFile(fileName);
                            }
                            else
                            {
                                throw new VNAArgumentException(ExceptionEnum.INVALIDSCPICOMMAND, "Ext. Test Set need for this operation.", "Not Available.");
                            }
                            break;
                        }
                    case MTEnum.MXPFileType.M4P:
                        {
                            if (SysConfig.IsExternalPortsTestSetOn)
                            {
                                this.SaveM4PPFileOneDiff(fileName);
                            }
                            else
                            {
                                throw new VNAArgumentException(ExceptionEnum.INVALIDSCPICOMMAND, "Ext. Test Set need for this operation.", "Not Available.");
                            }
                            break;
                        }
                    case MTEnum.MXPFileType.M4P_TWO_PORT_DIFF:
                        {
                            if (SysConfig.IsExternalPortsTestSetOn)
                            {
                                this.SaveM4PFileTwoDiff(fileName);
                            }
                            else
                            {
                                throw new VNAArgumentException(ExceptionEnum.INVALIDSCPICOMMAND, "Ext. Test Set need for this operation.", "Not Available.");
                            }
                            break;
                        }
                }
            }
            catch (VNAArgumentException e)
            {
                // Argument errors, including the test-set refusals above, go back to the caller so
                // it can report them. Other failures are only logged below.
                throw e;
            }
            catch (Exception e)
            {
                // Other exceptions from the writers are logged and swallowed, so the caller cannot
                // tell that the save failed.
                MtELWrapper.WriteErrorToEventLog("Exception caught in SaveSXPFile.", e);
            }
        }
        /// <summary>
        /// Maps an SnP term to the S-parameter table key used to fetch its data buffer: the two-port
        /// terms are the post-processed tables of the S11, S12, S21 and S22 traces. Any value not
        /// listed falls back to S21.
        /// </summary>
        private MTEnum.SparamTableEnum GetAppropriatePostProcessParam(MTEnum.SparamSXPEnum val)
        {
            MTEnum.SparamTableEnum paramType = MTEnum.SparamTableEnum.S21;
            switch (val)
            {
                // Only the four two-port terms use Table_ keys, and not in term order: Term1_2
                // maps to Table_10 and Term2_1 maps to Table_9.
                case MTEnum.SparamSXPEnum.Device11_Term1_1:
                    paramType = MTEnum.SparamTableEnum.Table_8;
                    break;
                case MTEnum.SparamSXPEnum.Device21_Term1_2:
                    paramType = MTEnum.SparamTableEnum.Table_10;
                    break;
                case MTEnum.SparamSXPEnum.Device21_Term1_3:
                    // The other twelve terms use plain S keys with the port pair reversed. TermA_B
                    // maps to S with B first, so Term1_3 gives S31 and Term4_2 gives S24.
                    paramType = MTEnum.SparamTableEnum.S31;
                    break;
                case MTEnum.SparamSXPEnum.Device21_Term1_4:
                    paramType = MTEnum.SparamTableEnum.S41;
                    break;
                case MTEnum.SparamSXPEnum.Device12_Term2_1:
                    paramType = MTEnum.SparamTableEnum.Table_9;
                    break;
                case MTEnum.SparamSXPEnum.Device22_Term2_2:
                    paramType = MTEnum.SparamTableEnum.Table_11;
                    break;
                case MTEnum.SparamSXPEnum.Device21_Term2_3:
                    paramType = MTEnum.SparamTableEnum.S32;
                    break;
                case MTEnum.SparamSXPEnum.Device21_Term2_4:
                    paramType = MTEnum.SparamTableEnum.S42;
                    break;
                case MTEnum.SparamSXPEnum.Device12_Term3_1:
                    paramType = MTEnum.SparamTableEnum.S13;
                    break;
                case MTEnum.SparamSXPEnum.Device12_Term3_2:
                    paramType = MTEnum.SparamTableEnum.S23;
                    break;
                case MTEnum.SparamSXPEnum.Device22_Term3_3:
                    paramType = MTEnum.SparamTableEnum.S33;
                    break;
                case MTEnum.SparamSXPEnum.Device21_Term3_4:
                    paramType = MTEnum.SparamTableEnum.S43;
                    break;
                case MTEnum.SparamSXPEnum.Device12_Term4_1:
                    paramType = MTEnum.SparamTableEnum.S14;
                    break;
                case MTEnum.SparamSXPEnum.Device12_Term4_2:
                    paramType = MTEnum.SparamTableEnum.S24;
                    break;
                case MTEnum.SparamSXPEnum.Device12_Term4_3:
                    paramType = MTEnum.SparamTableEnum.S34;
                    break;
                case MTEnum.SparamSXPEnum.Device22_Term4_4:
                    paramType = MTEnum.SparamTableEnum.S44;
                    break;
            }
            return paramType;
        }
        /// <summary>
        /// Writes a two-port file for one port pair, with four values per point on a single line in
        /// the order set by portSelection. With the external-ports test set on, the pair comes from
        /// SnPSetups.S2PPort; otherwise it is always ports 1 and 2. The stream and fname are
        /// handled as in ProcessM4PTwoDiffFile.
        /// </summary>
        public void ProcessS2PFile(System.IO.StreamWriter sw, string fname)
        {
            try
            {
                MTEnum.ChannelEnum channel = this.ChannelComponents.ChanNum;
                int numPoints = (int)this.ChannelComponents.ChannelData.NumPoints;
                MTEnum.ApplicationEnum appName = this.ChannelComponents.ApplicationConfiguration.AppName;
                
                List<int> freqIndexes = new List<int>();
                List<double> freqList = new List<double>();

                // Same frequency choice as the mixed-mode writer: the display list as it stands,
                // or, in a power sweep, one repeated frequency per point.
                if (!this.ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)
                {
                    freqIndexes = this.ChannelComponents.FrequencyIndexes;
                    freqList = this.ChannelComponents.FrequencySweep.FreqListDisplay;
                }
                else
                {
                    IPostProcessingParam post_Param = this.ChannelComponents.PostProcessingParam;
                    for (int i = 0; i < numPoints; ++i)
                    {
                        freqIndexes.Add(i);
                        freqList.Add(this.ChannelComponents.FrequencySweep.FreqListDisplay[post_Param.PwrSwpFreqIndex]);
                    }
                }

                //if we have a calibrator, get the status
                IRFCalibrator calibrator = this.ChannelComponents.TrCalibrator;
                bool calStatus = calibrator.CalStatus;
                
                ISparamDataCollection _sparamData = this.ChannelComponents.SparamData;

                int i_cnt = 0;
                String res = "";
                // Defaults to Port_12. Each port case below overwrites it with the chosen pair's
                // name, which ends up in the '!; PortSelection:' line.
                string portSelectionString = "Port_12";
                String spec = "";

                IDictionary<MTEnum.SparamSXPEnum, List<FloatComplex>> dataIdentiferBuffer = new Dictionary<MTEnum.SparamSXPEnum, List<FloatComplex>>();
                MTEnum.FreqMode currentUnit = SysCtrl.FreqDispMode;
                MTEnum.ConvMode currentConvMode = SysCtrl.SparamConvMode;
                bool IncludeHeader = SysCtrl.IncludeOptionalHeaderForDataFile;

                // Keys 0..3 fix the column order, Touchstone's two-port order: reflection at the
                // first port, the forward term, the reverse term, then reflection at the second
                // port. For Port_13 that gives S11, S31, S13, S33.
                IDictionary<int, MTEnum.SparamSXPEnum> portSelection = new Dictionary<int, MTEnum.SparamSXPEnum>();

                if (SysConfig.IsExternalPortsTestSetOn)
                {
                    switch (this.SnPSetups.S2PPort)
                    {
                        case MTEnum.S2PPortEnum.Port_12:
                            portSelectionString = "Port_12";
                            portSelection.Add(0, MTEnum.SparamSXPEnum.Device11_Term1_1);
                            portSelection.Add(1, MTEnum.SparamSXPEnum.Device21_Term1_2);
                            portSelection.Add(2, MTEnum.SparamSXPEnum.Device12_Term2_1);
                            portSelection.Add(3, MTEnum.SparamSXPEnum.Device22_Term2_2);
                            break;
                        case MTEnum.S2PPortEnum.Port_13:
                            portSelectionString = "Port_13";
                            portSelection.Add(0, MTEnum.SparamSXPEnum.Device11_Term1_1);
                            portSelection.Add(1, MTEnum.SparamSXPEnum.Device21_Term1_3);
                            portSelection.Add(2, MTEnum.SparamSXPEnum.Device12_Term3_1);
                            portSelection.Add(3, MTEnum.SparamSXPEnum.Device22_Term3_3);
                            break;
                        case MTEnum.S2PPortEnum.Port_14:
                            portSelectionString = "Port_14";
                            portSelection.Add(0, MTEnum.SparamSXPEnum.Device11_Term1_1);
                            portSelection.Add(1, MTEnum.SparamSXPEnum.Device21_Term1_4);
                            portSelection.Add(2, MTEnum.SparamSXPEnum.Device12_Term4_1);
                            portSelection.Add(3, MTEnum.SparamSXPEnum.Device22_Term4_4);
                            break;
                        case MTEnum.S2PPortEnum.Port_23:
                            portSelectionString = "Port_23";
                            // Pairs that start at port 2 or 3 take their first reflection term
                            // from the Device22 group as well as the last one. Only the term's
                            // port numbers differ, e.g. Device22_Term2_2 and then Device22_Term3_3
                            // for Port_23.
                            portSelection.Add(0, MTEnum.SparamSXPEnum.Device22_Term2_2);
                            portSelection.Add(1, MTEnum.SparamSXPEnum.Device21_Term2_3);
                            portSelection.Add(2, MTEnum.SparamSXPEnum.Device12_Term3_2);
                            portSelection.Add(3, MTEnum.SparamSXPEnum.Device22_Term3_3);
                            break;
                        case MTEnum.S2PPortEnum.Port_24:
                            portSelectionString = "Port_24";
                            portSelection.Add(0, MTEnum.SparamSXPEnum.Device22_Term2_2);
                            portSelection.Add(1, MTEnum.SparamSXPEnum.Device21_Term2_4);
                            portSelection.Add(2, MTEnum.SparamSXPEnum.Device12_Term4_2);
                            portSelection.Add(3, MTEnum.SparamSXPEnum.Device22_Term4_4);
                            break;
                        case MTEnum.S2PPortEnum.Port_34:
                            portSelectionString = "Port_34";
                            portSelection.Add(0, MTEnum.SparamSXPEnum.Device22_Term3_3);
                            portSelection.Add(1, MTEnum.SparamSXPEnum.Device21_Term3_4);
                            portSelection.Add(2, MTEnum.SparamSXPEnum.Device12_Term4_3);
                            portSelection.Add(3, MTEnum.SparamSXPEnum.Device22_Term4_4);
                            break;
                    }
                }
                else
                {
                    // Without the test set, the S2PPort setting is ignored and ports 1 and 2 are
                    // written, using the same four terms as the Port_12 case.
                    portSelectionString = "Port_12";
                    portSelection.Add(0, MTEnum.SparamSXPEnum.Device11_Term1_1);
                    portSelection.Add(1, MTEnum.SparamSXPEnum.Device21_Term1_2);
                    portSelection.Add(2, MTEnum.SparamSXPEnum.Device12_Term2_1);
                    portSelection.Add(3, MTEnum.SparamSXPEnum.Device22_Term2_2);
                }

                foreach (KeyValuePair<int, MTEnum.SparamSXPEnum> pair in portSelection)
                {
                    // Each term is mapped to its table key, and that table's DataBuffer is stored
                    // under the term. For Device21_Term1_3 the buffer comes from table S31. No
                    // port case repeats a term, so these Add calls never collide.
                    dataIdentiferBuffer.Add(pair.Value, _sparamData[GetAppropriatePostProcessParam(pair.Value)].DataBuffer);
                }

                // Suffixes appended to each term name in the header line. When the header is on,
                // every conversion mode replaces these single-letter defaults with padded ones.
                String m, a;
                m = "M";
                a = "A";
                // Same terminator swap as the mixed-mode writer, restored after the last point.
                String oldStr = sw.NewLine;
                sw.NewLine = Environment.NewLine;
                if (IncludeHeader)
                {
                    sw.WriteLine("! {0}", DateTime.Now.ToString());
                    if (fname != "")
                    {
                        sw.WriteLine("! {0}", fname.ToUpper());
                    }
                    //summary of channel type, port config, power level
                    sw.WriteLine("! {0}", this.buildchannel(channel));
                    //application used
                    sw.WriteLine("! {0}", this.buildapp(appName));
                    //if cal on
                    if (calStatus)
                    {
                        sw.WriteLine("! {0}", "CORRECTED.DATA");
                    }
                    else
                    {
                        sw.WriteLine("! {0}", "RAW.DATA");
                    }
                }
                // Unit keyword for the option line and header, falling through to HZ for any
                // unlisted unit. HZ gets the extra alignment space.
                switch (currentUnit)
                {
                    case MTEnum.FreqMode.GHZ:
                        res = "GHZ";
                        break;
                    case MTEnum.FreqMode.MHZ:
                        res = "MHZ";
                        break;
                    case MTEnum.FreqMode.KHZ:
                        res = "KHZ";
                        break;
                    case MTEnum.FreqMode.HZ:
                    default:
                        res = "HZ";
                        spec = " ";
                        break;
                }
                // The option line is written in every mode. The header suffixes are set only when
                // the header will actually be printed.
                switch (currentConvMode)
                {
                    case MTEnum.ConvMode.MagPhase:
                        sw.WriteLine("# " + res + " S MA R 50.0");
                        if (IncludeHeader)
                        {
                            // The padded suffixes space the labels into columns. In MA mode, term
                            // 0 of Port_12 yields 'Device11_Term1_1M            Device11_Term1_1A
                            // '.
                            m = "M            ";
                            a = "A       ";
                        }
                        break;
                    case MTEnum.ConvMode.DB:
                        sw.WriteLine("# " + res + " S DB R 50.0");
                        if (IncludeHeader)
                        {
                            m = "DB            ";
                            a = "A          ";
                        }
                        break;
                    case MTEnum.ConvMode.RealImag:
                    default:
                        sw.WriteLine("# " + res + " S RI R 50.0");
                        if (IncludeHeader)
                        {
                            m = "RE         ";
                            a = "IM         ";
                        }
                        break;
                }
                if (IncludeHeader)
                {
                    // Column labels are the enum member names of the four selected terms, each
                    // followed by both suffixes, in the same order the values are written.
                    sw.WriteLine("! FREQ." + res + spec + "         " +
                                  portSelection[0].ToString() + m + portSelection[0].ToString() + a +
                                  portSelection[1].ToString() + m + portSelection[1].ToString() + a +
                                  portSelection[2].ToString() + m + portSelection[2].ToString() + a +
                                  portSelection[3].ToString() + m + portSelection[3].ToString() + a);
                }
                // Always written, header or not. The leading '!' makes it a comment line to
                // Touchstone readers while recording which pair the file holds.
                sw.WriteLine("!; PortSelection: " + portSelectionString);
                for (i_cnt = 0; i_cnt < numPoints; ++i_cnt)
                {
                    String freq="";
                    switch (currentUnit)
                    {
                        case MTEnum.FreqMode.GHZ:
                            // Same 1 Hz resolution per unit as the mixed-mode writer; in KHZ mode,
                            // 1.5e9 Hz becomes 1500000.000.
                            freq = this.padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F9}", freqList[i_cnt]/1.0e9));
                            break;
                        case MTEnum.FreqMode.MHZ:
                            freq = this.padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F6}", freqList[i_cnt]/1.0e6));
                            break;
                        case MTEnum.FreqMode.KHZ:
                            freq = this.padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F3}", freqList[i_cnt]/1.0e3));
                            break;
                        case MTEnum.FreqMode.HZ:
                        default:
                            freq = this.padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F0}", freqList[i_cnt]));
                            break;
                    }
                    // Formats the selected term's value at this point for each key 0..3, so the
                    // line can be assembled in portSelection order.
                    IDictionary<int, String> formattedStringPortSelection = new Dictionary<int, String>();
                    foreach (KeyValuePair<int, MTEnum.SparamSXPEnum> pair in portSelection)
                    {
                        formattedStringPortSelection.Add(pair.Key, this.buildsxx(dataIdentiferBuffer[pair.Value][i_cnt], currentConvMode));
                    }
                    // One line per point: a leading space, the frequency, the four formatted terms
                    // and a trailing space.
                    sw.WriteLine(" {0} {1} {2} {3} {4} ", 
                        freq,
                        formattedStringPortSelection[0],
                        formattedStringPortSelection[1],
                        formattedStringPortSelection[2],
                        formattedStringPortSelection[3]);

                }
                // Puts back the caller's line terminator after the last point.
                sw.NewLine = oldStr;
            }
            catch (Exception e)
            {
                // Any exception is logged and not rethrown, so the caller returns normally with
                // the stream possibly holding partial output.
                MtELWrapper.WriteErrorToEventLog("Exception caught in trying to save s2p file.", e);
            }
        }
    }
}
