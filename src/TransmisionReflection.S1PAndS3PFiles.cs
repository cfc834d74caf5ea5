/*
 * Writes the active channel's S-parameter sweep to a writer the caller supplies, as
 * Touchstone-style text: either a one-port S1P file or a three-port S3P file. Both methods follow
 * the same path. They pick the frequency list (the display sweep, or one frequency repeated for a
 * power sweep), map the selected ports to an ordered set of S-parameters, and fetch each
 * parameter's complex data buffer. They then write an optional header, the option line, the column
 * labels and one record per point. The writer's NewLine is swapped for the platform's during the
 * write, and any exception is logged rather than thrown.
 */
using System;
using System.IO;
using System.Collections.Generic;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.PostProcessing;

// VallaLio.Impl namespace
namespace VallaLio.Impl
{
    /*
     * TransmisionReflection: 
     * 
     * Implementation of the ITransmissionReflection interface.
     * 
     */
    internal partial class TransmisionReflection : ApplicationBase, ITransmissionReflection
    {
        #region Public methods

        /// <summary>
        /// Writes a one-port file in which each record holds one frequency and one reflection
        /// parameter, chosen by SnPSetups.S1PPort. The caller owns the writer and it is never
        /// closed here; fname only feeds an optional header line.
        /// </summary>
        public void ProcessS1PFile(StreamWriter sw, String fname)
        {
            try
            {
                MTEnum.ChannelEnum chan = ChannelComponents.ChanNum;
                // The channel's point count drives the record loop. The frequency list and each
                // data buffer must hold at least this many entries, or the index in the loop
                // throws and the call ends in the catch block.
                Int32 maxpt = (Int32)ChannelComponents.ChannelData.NumPoints;
                MTEnum.ApplicationEnum att = ChannelComponents.ApplicationConfiguration.AppName;
                List<Int32> indlist_2_use = new List<Int32>();
                List<Double> freqlist_2_use = new List<Double>();

                // In a normal frequency sweep the channel's own display frequencies are used
                // directly. In a swept-power sweep every point shares one frequency, so the list
                // gets maxpt copies of the display frequency at PwrSwpFreqIndex. For example, 3
                // points with index 5 give [f5, f5, f5].
                if (!ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)
                {
                    indlist_2_use = ChannelComponents.FrequencyIndexes;
                    freqlist_2_use = ChannelComponents.FrequencySweep.FreqListDisplay;
                }
                else
                {
                    IPostProcessingParam ppp = ChannelComponents.PostProcessingParam;
                    for (Int32 i = 0; i < maxpt; i++)
                    {
                        indlist_2_use.Add(i);
                        freqlist_2_use.Add(ChannelComponents.FrequencySweep.FreqListDisplay[(Int32)ppp.PwrSwpFreqIndex]);
                    }
                }

                // Calibration state is read before writing so the header can mark the data as
                // corrected or raw.
                IRFCalibrator caler = ChannelComponents.TrCalibrator;
                bool calstatus = caler.CalStatus;
                ISparamDataCollection sparams = ChannelComponents.SparamData;
                Int32 n;

                IDictionary<MTEnum.SparamSXPEnum, List<FloatComplex>> sspdct
                    = new Dictionary<MTEnum.SparamSXPEnum, List<FloatComplex>>();

                // Frequency unit, number format and header choice are read once here, so the
                // option line, the column labels and every record use the same values.
                MTEnum.FreqMode thedisplaymode = SysCtrl.FreqDispMode;
                MTEnum.ConvMode thedisplayformat = SysCtrl.SparamConvMode;
                Boolean headerneeded = SysCtrl.IncludeOptionalHeaderForDataFile;

                // find out which ports need to be saved.
                IDictionary<Int32, MTEnum.SparamSXPEnum> sprtsdct
                    = new Dictionary<Int32, MTEnum.SparamSXPEnum>();
                // saveports names the selection for the PortSelection comment line. sprtsdct maps
                // output column 0 to the single S-parameter to save.
                String saveports = "Port_1";      // default.
                // With the external port test set, ports 1 to 4 are offered, and each maps to its
                // own reflection term from S11 to S44. Any other value adds no entry and leaves
                // saveports at Port_1.
                if (SysConfig.IsExternalPortsTestSetOn)
                {
                    switch (SnPSetups.S1PPort)
                    {
                        case MTEnum.S1PPortEnum.Port_1:
                            saveports = "Port_1";
                            sprtsdct.Add(0, MTEnum.SparamSXPEnum.S11); // default.
                            break;
                        case MTEnum.S1PPortEnum.Port_2:
                            saveports = "Port_2";
                            sprtsdct.Add(0, MTEnum.SparamSXPEnum.S22);
                            break;
                        case MTEnum.S1PPortEnum.Port_3:
                            saveports = "Port_3";
                            sprtsdct.Add(0, MTEnum.SparamSXPEnum.S33);
                            break;
                        case MTEnum.S1PPortEnum.Port_4:
                            saveports = "Port_4";
                            sprtsdct.Add(0, MTEnum.SparamSXPEnum.S44);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Without the test set only ports 1 and 2 are handled, so any value other than
                    // Port_2 falls back to Port_1 and S11.
                    switch (SnPSetups.S1PPort)
                    {
                        case MTEnum.S1PPortEnum.Port_1:
                            saveports = "Port_1";
                            sprtsdct.Add(0, MTEnum.SparamSXPEnum.S11); // default.
                            break;
                        case MTEnum.S1PPortEnum.Port_2:
                            saveports = "Port_2";
                            sprtsdct.Add(0, MTEnum.SparamSXPEnum.S22);
                            break;
                        default:
                            saveports = "Port_1";
                            sprtsdct.Add(0, MTEnum.SparamSXPEnum.S11); // default.
                            break;
                    }
                }

                // Each chosen S-parameter is resolved once through GetAppropriatePostProcessParam,
                // and its DataBuffer list is stored keyed by that S-parameter. The record loop can
                // then index it per point without repeating the lookup.
                foreach (KeyValuePair<Int32, MTEnum.SparamSXPEnum> kvp in sprtsdct)
                {
                    sspdct.Add(kvp.Value, sparams[GetAppropriatePostProcessParam(kvp.Value)].DataBuffer);
                }

                // The caller's line terminator is saved and the platform's is set, so every line
                // of the file ends the same way. The caller's setting is put back after the last
                // record.
                String origSavefileNLsep = sw.NewLine;

                sw.NewLine = Environment.NewLine;

                // Every optional header line begins with '!', which Touchstone readers treat as a
                // comment. The lines hold a time stamp in the current culture, the file name in
                // upper case when it is not empty, the channel, the application and the
                // calibration state.
                if (headerneeded)
                {
                    sw.WriteLine("! {0}", DateTime.Now.ToString());
                    if (fname != "")
                        sw.WriteLine("! {0}", fname.ToUpper());
                    sw.WriteLine("! {0}", buildchannel(chan));
                    sw.WriteLine("! {0}", buildapp(att));
                    if (calstatus)
                        sw.WriteLine("! CORRECTED.DATA");
                    else
                        sw.WriteLine("! RAW.DATA");
                }

                String fustr = "";
                String hustr = "";

                // fustr is the unit keyword for the option line. hustr adds one space only for Hz,
                // because 'HZ' is one character shorter than 'KHZ', 'MHZ' and 'GHZ'; this keeps
                // the later label text in the same column. Any unknown mode is written as Hz.
                switch (thedisplaymode)
                {
                    case MTEnum.FreqMode.Hz:
                        fustr = "HZ";
                        hustr = " ";
                        break;
                    case MTEnum.FreqMode.kHz:
                        fustr = "KHZ";
                        break;
                    case MTEnum.FreqMode.MHz:
                        fustr = "MHZ";
                        break;
                    case MTEnum.FreqMode.GHz:
                        fustr = "GHZ";
                        break;
                    default:
                        fustr = "HZ";
                        hustr = " ";
                        break;
                }

                // m1 and a1 are suffixes for the column labels. They become padded fixed-width
                // text only when the header is on, which is the only case in which the label line
                // is written.
                String m1 = "M";
                String a1 = "A";

                // Writes the Touchstone option line '# unit S format R 50.0': S-parameters, stored
                // as RI, MA or DB pairs, with a 50 ohm reference resistance. Any other format gets
                // the RI option line, while the values still come from buildsxx with the same
                // format value.
                switch (thedisplayformat)
                {
                    case MTEnum.ConvMode.RealImaginary:
                        sw.WriteLine("# " + fustr + " S RI R 50.0");
                        if (headerneeded)
                        {
                            m1 = "RE         ";
                            a1 = "IM         ";
                        }
                        break;
                    case MTEnum.ConvMode.MagnitudeAngle:
                        sw.WriteLine("# " + fustr + " S MA R 50.0");
                        if (headerneeded)
                        {
                            m1 = "M            ";
                            a1 = "A       ";
                        }
                        break;
                    case MTEnum.ConvMode.LogMagnitudeAngle:
                        sw.WriteLine("# " + fustr + " S DB R 50.0");
                        if (headerneeded)
                        {
                            m1 = "DB            ";
                            a1 = "A          ";
                        }
                        break;
                    default:
                        sw.WriteLine("# " + fustr + " S RI R 50.0");
                        if (headerneeded)
                        {
                            m1 = "RE         ";
                            a1 = "IM         ";
                        }
                        break;
                }

                // In the column label line, enum ToString gives the parameter name. With GHz,
                // real/imaginary and Port_1, the line reads '! FREQ.GHZ', then padding, then
                // 'S11RE' and 'S11IM', each followed by its spaces.
                if (headerneeded)
                {
                    sw.WriteLine("! FREQ." + fustr + hustr + "         " +
                        sprtsdct[0].ToString() + m1 +
                        sprtsdct[0].ToString() + a1);
                }

                // The port selection is recorded in a '!' comment line, so it is written whether
                // or not the header is on.
                sw.WriteLine("!; PortSelection: " + saveports);

                // One record per point. The frequency is scaled to the chosen unit with enough
                // decimals to keep 1 Hz resolution. For 1.5 GHz that gives '1500000000' in Hz,
                // '1500.000000' in MHz and '1.500000000' in GHz. InvariantCulture keeps '.' as the
                // decimal separator in any locale, and the text then goes through padsize with
                // width 13.
                for (n = 0; n < maxpt; n++)
                {
                    String forstr = "";

                    switch (thedisplaymode)
                    {
                        case MTEnum.FreqMode.Hz:
                            forstr = padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F0}", freqlist_2_use[n]));
                            break;
                        case MTEnum.FreqMode.kHz:
                            forstr = padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F3}", freqlist_2_use[n] / 1e3));
                            break;
                        case MTEnum.FreqMode.MHz:
                            forstr = padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F6}", freqlist_2_use[n] / 1e6));
                            break;
                        case MTEnum.FreqMode.GHz:
                            forstr = padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F9}", freqlist_2_use[n] / 1e9));
                            break;
                        default:
                            forstr = padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F0}", freqlist_2_use[n]));
                            break;
                    }

                    // Formatted values are keyed by output column, so the write below places them
                    // by key and not by dictionary enumeration order.
                    IDictionary<Int32, String> soutdct = new Dictionary<Int32, String>();

                    foreach (KeyValuePair<Int32, MTEnum.SparamSXPEnum> kvp in sprtsdct)
                    {
                        // buildsxx turns the complex sample at point n of this parameter's buffer
                        // into text in the chosen display format.
                        soutdct.Add(kvp.Key, buildsxx(sspdct[kvp.Value][n], thedisplayformat));
                    }

                    // A record is a leading space, the frequency text, a space, the formatted
                    // value pair and two trailing spaces.
                    sw.WriteLine(" {0} {1}  ", forstr, soutdct[0]);
                }

                // restore
                sw.NewLine = origSavefileNLsep;
            }
            catch (Exception sfsa)
            {
                // Any failure, such as a data buffer shorter than maxpt, is logged and not
                // rethrown. The caller returns normally, and the writer keeps whatever lines were
                // already written.
                MtELWrapper.WriteErrorToEventLog(
                    "Exception caught in trying to save s1p file.", sfsa);
            }
        }

        /// <summary>
        /// Writes a three-port file with nine parameters per point. These form the full 3x3 matrix
        /// for the three ports chosen by SnPSetups.S3PPort, laid out row by row over three lines
        /// per frequency.
        /// </summary>
        public void ProcessS3PFile(StreamWriter sw, String fname)
        {
            try
            {
                MTEnum.ChannelEnum chan = ChannelComponents.ChanNum;
                Int32 maxpt = (Int32)ChannelComponents.ChannelData.NumPoints;
                MTEnum.ApplicationEnum att = ChannelComponents.ApplicationConfiguration.AppName;
                List<Int32> indlist_2_use = new List<Int32>();
                List<Double> freqlist_2_use = new List<Double>();

                // The frequency choice matches the S1P path: the display frequencies, or maxpt
                // copies of the single power-sweep frequency.
                if (!ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)
                {
                    indlist_2_use = ChannelComponents.FrequencyIndexes;
                    freqlist_2_use = ChannelComponents.FrequencySweep.FreqListDisplay;
                }
                else
                {
                    IPostProcessingParam ppp = ChannelComponents.PostProcessingParam;
                    for (Int32 i = 0; i < maxpt; i++)
                    {
                        indlist_2_use.Add(i);
                        freqlist_2_use.Add(ChannelComponents.FrequencySweep.FreqListDisplay[(Int32)ppp.PwrSwpFreqIndex]);
                    }
                }

                IRFCalibrator caler = ChannelComponents.TrCalibrator;
                bool calstatus = caler.CalStatus;
                ISparamDataCollection sparams = ChannelComponents.SparamData;
                Int32 n;

                String forstr;
                String origSavefileNLsep;

                IDictionary<MTEnum.SparamSXPEnum, List<FloatComplex>> sspdct
                    = new Dictionary<MTEnum.SparamSXPEnum, List<FloatComplex>>();

                MTEnum.FreqMode thedisplaymode = SysCtrl.FreqDispMode;
                MTEnum.ConvMode thedisplayformat = SysCtrl.SparamConvMode;
                Boolean headerneeded = SysCtrl.IncludeOptionalHeaderForDataFile;

                // find out which ports need to be saved.
                IDictionary<Int32, MTEnum.SparamSXPEnum> sprtsdct
                    = new Dictionary<Int32, MTEnum.SparamSXPEnum>();
                // sprtsdct keys 0 to 8 hold the matrix in row order: keys 0-2 are row one, 3-5 row
                // two and 6-8 row three. For Port_124, physical port 4 takes the third position,
                // so the rows are S11 S12 S14, S21 S22 S24 and S41 S42 S44.
                string saveports = "Port_123";    // default.
                // The test set offers four port triples, each listing its nine terms in the same
                // row order. An unlisted value adds no entries and leaves saveports at Port_123.
                if (SysConfig.IsExternalPortsTestSetOn)
                {
                    switch (SnPSetups.S3PPort)
                    {
                        case MTEnum.S3PPortEnum.Port_123:
                            saveports = "Port_123";
                            sprtsdct.Add(0, MTEnum.SparamSXPEnum.S11);
                            sprtsdct.Add(1, MTEnum.SparamSXPEnum.S12);
                            sprtsdct.Add(2, MTEnum.SparamSXPEnum.S13);
                            sprtsdct.Add(3, MTEnum.SparamSXPEnum.S21);
                            sprtsdct.Add(4, MTEnum.SparamSXPEnum.S22);
                            sprtsdct.Add(5, MTEnum.SparamSXPEnum.S23);
                            sprtsdct.Add(6, MTEnum.SparamSXPEnum.S31);
                            sprtsdct.Add(7, MTEnum.SparamSXPEnum.S32);
                            sprtsdct.Add(8, MTEnum.SparamSXPEnum.S33);
                            break;
                        case MTEnum.S3PPortEnum.Port_124:
                            saveports = "Port_124";
                            sprtsdct.Add(0, MTEnum.SparamSXPEnum.S11);
                            sprtsdct.Add(1, MTEnum.SparamSXPEnum.S12);
                            sprtsdct.Add(2, MTEnum.SparamSXPEnum.S14);
                            sprtsdct.Add(3, MTEnum.SparamSXPEnum.S21);
                            sprtsdct.Add(4, MTEnum.SparamSXPEnum.S22);
                            sprtsdct.Add(5, MTEnum.SparamSXPEnum.S24);
                            sprtsdct.Add(6, MTEnum.SparamSXPEnum.S41);
                            sprtsdct.Add(7, MTEnum.SparamSXPEnum.S42);
                            sprtsdct.Add(8, MTEnum.SparamSXPEnum.S44);
                            break;
                        case MTEnum.S3PPortEnum.Port_134:
                            saveports = "Port_134";
                            sprtsdct.Add(0, MTEnum.SparamSXPEnum.S11);
                            sprtsdct.Add(1, MTEnum.SparamSXPEnum.S13);
                            sprtsdct.Add(2, MTEnum.SparamSXPEnum.S14);
                            sprtsdct.Add(3, MTEnum.SparamSXPEnum.S31);
                            sprtsdct.Add(4, MTEnum.SparamSXPEnum.S33);
                            sprtsdct.Add(5, MTEnum.SparamSXPEnum.S34);
                            sprtsdct.Add(6, MTEnum.SparamSXPEnum.S41);
                            sprtsdct.Add(7, MTEnum.SparamSXPEnum.S43);
                            sprtsdct.Add(8, MTEnum.SparamSXPEnum.S44);
                            break;
                        case MTEnum.S3PPortEnum.Port_234:
                            saveports = "Port_234";
                            sprtsdct.Add(0, MTEnum.SparamSXPEnum.S22);
                            sprtsdct.Add(1, MTEnum.SparamSXPEnum.S23);
                            sprtsdct.Add(2, MTEnum.SparamSXPEnum.S24);
                            sprtsdct.Add(3, MTEnum.SparamSXPEnum.S32);
                            sprtsdct.Add(4, MTEnum.SparamSXPEnum.S33);
                            sprtsdct.Add(5, MTEnum.SparamSXPEnum.S34);
                            sprtsdct.Add(6, MTEnum.SparamSXPEnum.S42);
                            sprtsdct.Add(7, MTEnum.SparamSXPEnum.S43);
                            sprtsdct.Add(8, MTEnum.SparamSXPEnum.S44);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Without the test set only ports 1 to 3 are used, so the selection is always
                    // Port_123.
                    saveports = "Port_123";    // default.
                    sprtsdct.Add(0, MTEnum.SparamSXPEnum.S11);
                    sprtsdct.Add(1, MTEnum.SparamSXPEnum.S12);
                    sprtsdct.Add(2, MTEnum.SparamSXPEnum.S13);
                    sprtsdct.Add(3, MTEnum.SparamSXPEnum.S21);
                    sprtsdct.Add(4, MTEnum.SparamSXPEnum.S22);
                    sprtsdct.Add(5, MTEnum.SparamSXPEnum.S23);
                    sprtsdct.Add(6, MTEnum.SparamSXPEnum.S31);
                    sprtsdct.Add(7, MTEnum.SparamSXPEnum.S32);
                    sprtsdct.Add(8, MTEnum.SparamSXPEnum.S33);
                }

                // Buffers are fetched and stored by S-parameter exactly as in the S1P path, which
                // gives nine lists that are indexed per point below.
                foreach (KeyValuePair<Int32, MTEnum.SparamSXPEnum> kvp in sprtsdct)
                {
                    sspdct.Add(kvp.Value, sparams[GetAppropriatePostProcessParam(kvp.Value)].DataBuffer);
                }

                // The caller's NewLine is saved here and restored after the record loop, as in the
                // S1P path.
                origSavefileNLsep = sw.NewLine;

                sw.NewLine = Environment.NewLine;

                if (headerneeded)
                {
                    sw.WriteLine("! {0}", DateTime.Now.ToString());
                    if (fname != "")
                        sw.WriteLine("! {0}", fname.ToUpper());
                    sw.WriteLine("! {0}", buildchannel(chan));
                    sw.WriteLine("! {0}", buildapp(att));
                    if (calstatus)
                        sw.WriteLine("! CORRECTED.DATA");
                    else
                        sw.WriteLine("! RAW.DATA");
                }

                String fustr = "";
                String hustr = "";

                // The unit keyword and the extra Hz space are chosen with the same rules as the
                // S1P path.
                switch (thedisplaymode)
                {
                    case MTEnum.FreqMode.Hz:
                        fustr = "HZ";
                        hustr = " ";
                        break;
                    case MTEnum.FreqMode.kHz:
                        fustr = "KHZ";
                        break;
                    case MTEnum.FreqMode.MHz:
                        fustr = "MHZ";
                        break;
                    case MTEnum.FreqMode.GHz:
                        fustr = "GHZ";
                        break;
                    default:
                        fustr = "HZ";
                        hustr = " ";
                        break;
                }

                String m1 = "M";
                String a1 = "A";

                // The option line and the label suffixes follow the same per-format choices as the
                // S1P path, including the RI fallback.
                switch (thedisplayformat)
                {
                    case MTEnum.ConvMode.RealImaginary:
                        sw.WriteLine("# " + fustr + " S RI R 50.0");
                        if (headerneeded)
                        {
                            m1 = "RE         ";
                            a1 = "IM         ";
                        }
                        break;
                    case MTEnum.ConvMode.MagnitudeAngle:
                        sw.WriteLine("# " + fustr + " S MA R 50.0");
                        if (headerneeded)
                        {
                            m1 = "M            ";
                            a1 = "A       ";
                        }
                        break;
                    case MTEnum.ConvMode.LogMagnitudeAngle:
                        sw.WriteLine("# " + fustr + " S DB R 50.0");
                        if (headerneeded)
                        {
                            m1 = "DB            ";
                            a1 = "A          ";
                        }
                        break;
                    default:
                        sw.WriteLine("# " + fustr + " S RI R 50.0");
                        if (headerneeded)
                        {
                            m1 = "RE         ";
                            a1 = "IM         ";
                        }
                        break;
                }

                // The three label lines mirror the three data lines per point. The '!' and tabs
                // start the continuation lines under the first parameter column rather than under
                // the frequency.
                if (headerneeded)
                {
                    sw.WriteLine("! FREQ." + fustr + hustr + "         " +
                            sprtsdct[0].ToString() + m1 +
                            sprtsdct[0].ToString() + a1 +
                            sprtsdct[1].ToString() + m1 +
                            sprtsdct[1].ToString() + a1 +
                            sprtsdct[2].ToString() + m1 +
                            sprtsdct[2].ToString() + a1);
                    sw.WriteLine("!\t\t       " +
                            sprtsdct[3].ToString() + m1 +
                            sprtsdct[3].ToString() + a1 +
                            sprtsdct[4].ToString() + m1 +
                            sprtsdct[4].ToString() + a1 +
                            sprtsdct[5].ToString() + m1 +
                            sprtsdct[5].ToString() + a1);
                    sw.WriteLine("!\t\t       " +
                            sprtsdct[6].ToString() + m1 +
                            sprtsdct[6].ToString() + a1 +
                            sprtsdct[7].ToString() + m1 +
                            sprtsdct[7].ToString() + a1 +
                            sprtsdct[8].ToString() + m1 +
                            sprtsdct[8].ToString() + a1);
                }

                // The port triple is written as a '!' comment whether or not the header is on, so
                // a reader can tell which physical ports the three matrix rows came from.
                sw.WriteLine("!; PortSelection: " + saveports);

                // Each point produces three text lines, one per matrix row. The frequency is
                // scaled and formatted as in the S1P path.
                for (n = 0; n < maxpt; n++)
                {
                    forstr = "";

                    switch (thedisplaymode)
                    {
                        case MTEnum.FreqMode.Hz:
                            forstr = padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F0}", freqlist_2_use[n]));
                            break;
                        case MTEnum.FreqMode.kHz:
                            forstr = padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F3}", freqlist_2_use[n] / 1e3));
                            break;
                        case MTEnum.FreqMode.MHz:
                            forstr = padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F6}", freqlist_2_use[n] / 1e6));
                            break;
                        case MTEnum.FreqMode.GHz:
                            forstr = padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F9}", freqlist_2_use[n] / 1e9));
                            break;
                        default:
                            forstr = padsize(13, String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F0}", freqlist_2_use[n]));
                            break;
                    }

                    // All nine values for the point are formatted first and keyed 0 to 8, so each
                    // of the three lines below can pick its row by key.
                    IDictionary<Int32, String> soutdct = new Dictionary<Int32, String>();

                    foreach (KeyValuePair<Int32, MTEnum.SparamSXPEnum> kvp in sprtsdct)
                    {
                        soutdct.Add(kvp.Key, buildsxx(sspdct[kvp.Value][n], thedisplayformat));
                    }

                    // The first line holds the frequency and matrix row one. Its four values are
                    // passed as an explicit object array to the params overload of WriteLine.
                    sw.WriteLine(" {0} {1} {2} {3} ",
                        new Object[] { forstr, soutdct[0], soutdct[1], soutdct[2] });
                    // Rows two and three are continuation lines without a frequency, indented with
                    // tabs. Touchstone readers take the frequency from the first line of each
                    // three-line group.
                    sw.WriteLine(" \t\t   {0} {1} {2}",
                        soutdct[3], soutdct[4], soutdct[5]);
                    sw.WriteLine(" \t\t   {0} {1} {2}",
                        soutdct[6], soutdct[7], soutdct[8]);
                }

                // restore
                sw.NewLine = origSavefileNLsep;
            }
            catch (Exception sfsa)
            {
                // As in the S1P path, the exception is logged and not rethrown, so the caller
                // returns normally with a possibly partial file.
                MtELWrapper.WriteErrorToEventLog(
                    "Exception caught in trying to save s3p file.", sfsa);
            }
        }

        #endregion
    }
}
