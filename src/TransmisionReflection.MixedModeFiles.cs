/*
 * Writes the current channel's mixed-mode S-parameter data to a text stream in the Touchstone
 * layout. One method writes the nine-term set as three lines per point; the other writes the
 * sixteen-term set as four lines per point. Each method first gathers the point count, a per-point
 * frequency list and the display settings from ChannelComponents and SysCtrl. It then writes
 * optional '!' comment headers, the '#' option line and column labels. After that it has
 * PerformM3PCalc or PerformM4POneDiffCalc fill complex vectors keyed by MixedModeEnum, writes each
 * point as a frequency followed by values formatted through buildsxx, and logs any exception
 * instead of rethrowing it.
 */
using CenterSpace.NMath.Core;
using ObneTec;

using System;
using System.IO;
using System.Collections.Generic;

using ChannelEnum = ObneTec.MTEnum.ChannelEnum;
using ApplicationEnum = ObneTec.MTEnum.ApplicationEnum;
using MixedModeEnum = ObneTec.MTEnum.MixedModeEnum;
using FreqMode = ObneTec.MTEnum.FreqMode;
using ConvMode = ObneTec.MTEnum.ConvMode;

namespace VallaLio.Impl
{
    /// <summary>
    /// The transmission/reflection middle tier implementation.
    /// </summary>
    internal partial class TransmisionReflection : ApplicationBase, ITransmissionReflection, IApplication 
    {
        /// <summary>
        /// Writes the nine mixed-mode terms for every point, three to a line, after the headers.
        /// The caller owns sw: this method neither opens nor closes it and only appends lines.
        /// fname is used only for a header line when the optional header is on. An empty name
        /// leaves that line out, while a null name makes ToUpper throw, which the catch below logs
        /// after the earlier lines were already written.
        /// </summary>
        public void ProcessM3PFile(StreamWriter sw, string fname)
        {
            try
            {
                #region sourcedata
                // The channel number and application name are cast to enums here only so that
                // buildchannel and buildapp can label the optional header.
                ChannelEnum chan = (ChannelEnum)ChannelComponents.ChanNum;

                // numpts sets the length of each vector, the number of power-sweep entries and the
                // number of data rows. Zero gives a file with headers and no data rows.
                int numpts = (int)ChannelComponents.ChannelData.NumPoints;

                ApplicationEnum app = (ApplicationEnum)ChannelComponents.ApplicationConfiguration.AppName;

                List<int> freqindex = new List<int>();

                List<double> freq = new List<double>();

                // In a frequency sweep the display list is used as it is. It must hold at least
                // numpts values, or freq[i1] throws in the row loop and the remaining rows are
                // lost to the catch.
                if (!ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)
                {

                    freqindex = ChannelComponents.FrequencyIndexes;

                    freq = ChannelComponents.FrequencySweep.FreqListDisplay;
                }
                else
                {

                    // PwrSwpFreqIndex must be a valid index into FreqListDisplay, or the first Add
                    // below throws before anything is written.
                    IPostProcessingParam pwr = ChannelComponents.PostProcessingParam;

                    for (int i = 0; i < numpts; i++)
                    {

                        freqindex.Add(i);

                        // In a power sweep every point gets the display frequency at
                        // PwrSwpFreqIndex and the index is simply the point number. The frequency
                        // column then repeats one value for all numpts rows.
                        freq.Add(ChannelComponents.FrequencySweep.FreqListDisplay[pwr.PwrSwpFreqIndex]);
                    }
                }
                // CalStatus only chooses between the CORRECTED.DATA and RAW.DATA header lines. The
                // values written come from PerformM3PCalc.
                bool calstat = ChannelComponents.TrCalibrator.CalStatus;

                var SparamData = ChannelComponents.SparamData;

                // Holds one vector per mixed-mode term, keyed by MixedModeEnum. The keys added
                // below must be distinct, because Dictionary.Add throws on a duplicate.
                var svectors = new Dictionary<MixedModeEnum, List<FloatComplex>>();


                // fmode picks both the unit in the option line and the scale and decimals of each
                // frequency. cmode picks MA, DB or RI in the option line and is passed to
                // buildsxx, so the written values match that format.
                FreqMode fmode = (SysCtrl.FreqDispMode);
                ConvMode cmode = SysCtrl.SparamConvMode;

                // When this is false, only the '#' option line and the data rows are written. The
                // timestamp, name, channel, application, calibration and column-label comment
                // lines are all skipped.
                bool include = SysCtrl.IncludeOptionalHeaderForDataFile;

                int i1;

                // Each list is created with capacity numpts, which reserves space but sets no
                // length. CreateNewFloatComplexList is then called on every list before the
                // calculation runs.
                svectors.Add(MixedModeEnum.SDDMCC, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDDMC1, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDDMC2, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDDMOO, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDD21, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDD12, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDD22, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDD1O, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDD2O, new List<FloatComplex>(numpts));

                foreach (var pair in svectors)
                {

                    HelperFunctions.CreateNewFloatComplexList(pair.Value, numpts);

                }
                #endregion sourcedata
                #region WriteFile 

                string FreqUnits = "";

                string FreqSpacer = "";
                // Saves the caller's NewLine so it can be restored at the end. Meanwhile every
                // line of this output uses Environment.NewLine, whatever the writer was set to.
                string newline = sw.NewLine;
                sw.NewLine = System.Environment.NewLine;

                IDictionary<MixedModeEnum, String>
                    svals;

                if (include)
                {
                    // The timestamp uses the current culture. The frequencies below use the
                    // invariant culture, so their decimal point never depends on the machine's
                    // settings.
                    sw.WriteLine("! {0}", DateTime.Now.ToString());

                    if (fname != "")
                    {
                        sw.WriteLine("! {0}", fname.ToUpper());
                    }

                    sw.WriteLine("! {0}", buildchannel(chan));
                    sw.WriteLine("! {0}", buildapp(app));

                    // Only one of the two calibration lines is ever written, and only inside the
                    // optional header.
                    if (calstat)
                    {
                        sw.WriteLine("! CORRECTED.DATA");
                    }
                    else
                    {
                        sw.WriteLine("! RAW.DATA");
                    }

                }

                // In HZ mode the unit is one letter shorter than GHZ, MHZ or KHZ. FreqSpacer
                // therefore adds one space after 'FREQ.HZ' so the label columns stay in the same
                // place.
                switch (fmode)
                {
                    case FreqMode.GHZ:
                        FreqUnits = "GHZ";
                        break;
                    case FreqMode.MHZ:
                        FreqUnits = "MHZ";
                        break;
                    case FreqMode.KHZ:
                        FreqUnits = "KHZ";
                        break;
                    default:
                        FreqUnits = "HZ";
                        FreqSpacer = " ";
                        break;
                }

                // The '#' line is the Touchstone option line: frequency unit, S parameters, value
                // format and a 50.0 ohm reference. Any ConvMode other than MagAngle or
                // DecibelAngle falls through to real/imaginary.
                switch (cmode)
                {
                    case ConvMode.MagAngle:

                        sw.WriteLine("# " + FreqUnits + " S MA R 50.0");

                        if (include)
                        {
                            // The three label lines lay out matrix rows X, D and C, matching the
                            // three lines written per point below. They start with '!', so
                            // Touchstone readers treat them as comments.
                            sw.WriteLine("! FREQ." + FreqUnits + (FreqSpacer) + "     SXXM            SXXA       SXDM            SXDA       SXCM            SXCA      ");

                            sw.WriteLine("!\t\t   SDXM            SDXA       SDDM            SDDA       SDCM            SDCA        ");
                            sw.WriteLine("!\t\t   SCXM            SCXA       SCDM            SCDA       SCCM            SCCA        ");
                        }
                        break;
                    case ConvMode.DecibelAngle:

                        sw.WriteLine("# " + FreqUnits + " S DB R 50.0");

                        if (include)
                        {
                            sw.WriteLine("! FREQ." + FreqUnits + (FreqSpacer) + "        SXXDB        SXXA          SXDDB        SXDA          SXCDB        SXCA ");

                            sw.WriteLine("!\t\t      SDXDB        SDXA          SDDDB        SDDA          SDCDB        SDCA ");
                            sw.WriteLine("!\t\t      SCXDB        SCXA          SCDDB        SCDA          SCCDB        SCCA ");
                        }
                        break;
                    default:
                        sw.WriteLine("# " + FreqUnits + " S RI R 50.0");

                        if (include)
                        {
                            sw.WriteLine("! FREQ." + FreqUnits + (FreqSpacer) + "         SXXRE        SXXIM         SXDRE        SXDIM         SXCRE        SXCIM         ");

                            sw.WriteLine("!\t\t       SDXRE        SDXIM         SDDRE        SDDIM         SDCRE        SDCIM         ");
                            sw.WriteLine("!\t\t       SCXRE        SCXIM         SCDRE        SCDIM         SCCRE        SCCIM         ");
                        }
                        break;

                }
                // Fills the vectors after the headers, from point 0 over numpts points. Each
                // vector must then hold at least numpts values, because the row loop indexes them
                // up to numpts - 1.
                PerformM3PCalc(svectors, 0, numpts);

                for (i1 = 0; i1 < numpts; i1++)
                {

                    string FreqStr = "";

                    switch (fmode)
                    {

                        case FreqMode.GHZ:
                            // Frequencies are held in hertz and scaled to the chosen unit, with
                            // enough decimals to keep hertz resolution. For example, 2.5e9 Hz
                            // prints as 2.500000000 in GHZ (F9), 2500.000000 in MHZ and
                            // 2500000.000 in KHZ. The alignment 0 adds no padding; the width 13 is
                            // handed to padsize.
                            FreqStr = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F9}", freq[i1] / 1000000000.0));
                            break;
                        case FreqMode.MHZ:
                            FreqStr = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F6}", freq[i1] / 1000000.0));
                            break;
                        case FreqMode.KHZ:
                            FreqStr = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F3}", freq[i1] / 1000.0));
                            break;
                        default:
                            // In HZ mode the raw value is rounded to a whole number, so 2.5e9
                            // prints as 2500000000.
                            FreqStr = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F0}", freq[i1]));
                            break;
                    }

                    // A fresh dictionary is needed for each point, because Add would throw on keys
                    // already added for the previous point.
                    svals = new Dictionary<MixedModeEnum, String>();

                    foreach (KeyValuePair<MixedModeEnum, List<FloatComplex>> pair in svectors)
                    {
                        // buildsxx turns each complex value into text according to cmode, so each
                        // pair matches the format named in the option line.
                        svals.Add(pair.Key, buildsxx(pair.Value[i1], cmode));
                    }
                    
                    // The nine terms go out in a fixed order, three per line. The first line
                    // starts with the frequency; the next two start with tabs, so they read as
                    // continuation rows of the same point. This order, not the dictionary's
                    // enumeration order, sets the column layout.
                    sw.WriteLine(" {0} {1} {2} {3} ",
                        FreqStr,
                        svals[MixedModeEnum.SDDMCC],
                        svals[MixedModeEnum.SDDMC1],
                        svals[MixedModeEnum.SDDMC2]);
                    sw.WriteLine(" \t\t   {0} {1} {2}",
                        svals[MixedModeEnum.SDDMOO],
                        svals[MixedModeEnum.SDD21],
                        svals[MixedModeEnum.SDD12]);
                    sw.WriteLine(" \t\t   {0} {1} {2}",
                        svals[MixedModeEnum.SDD22],
                        svals[MixedModeEnum.SDD1O],
                        svals[MixedModeEnum.SDD2O]);

                }
                // Restores the caller's newline setting so later writes through sw behave as
                // before. This line sits inside the try, so it runs only when every row was
                // written.
                sw.NewLine = newline;
                #endregion WriteFile

            }
            catch (Exception ex)
            {
                // Any failure, such as a bad index or a failing write, is logged and not rethrown.
                // The method then returns normally, and sw may already hold part of the output.
                MtELWrapper.WriteErrorToEventLog("Exception caught in trying to save s3p file.", ex);
            }
        }

        /// <summary>
        /// Follows the same flow as ProcessM3PFile, but for sixteen mixed-mode terms with label
        /// rows X, Y, D and C. Each point is written as four lines of four values, with the
        /// frequency leading the first line.
        /// </summary>
        public void ProcessM4POneDiffFile(StreamWriter sw, string fname) //Mixed Mode
        {
            try
            {
                #region sourcedata
                ChannelEnum chan = (ChannelEnum)ChannelComponents.ChanNum;

                int numpts = (int)ChannelComponents.ChannelData.NumPoints;

                ApplicationEnum app = (ApplicationEnum)ChannelComponents.ApplicationConfiguration.AppName;

                List<int> freqindex = new List<int>();

                List<double> freq = new List<double>();

                // As in ProcessM3PFile, a power sweep repeats the display frequency at
                // PwrSwpFreqIndex for every point, and the point number serves as the index.
                if (!ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)
                {

                    freqindex = ChannelComponents.FrequencyIndexes;

                    freq = ChannelComponents.FrequencySweep.FreqListDisplay;

                }
                else
                {

                    IPostProcessingParam pwr = ChannelComponents.PostProcessingParam;

                    for (int i = 0; i < numpts; i++)
                    {

                        freqindex.Add(i);

                        freq.Add(ChannelComponents.FrequencySweep.FreqListDisplay[pwr.PwrSwpFreqIndex]);

                    }

                }

                bool calstat = ChannelComponents.TrCalibrator.CalStatus;

                var SparamData = ChannelComponents.SparamData;

                var svectors = new Dictionary<MixedModeEnum, List<FloatComplex>>();

                FreqMode fmode = (SysCtrl.FreqDispMode);

                ConvMode cmode = SysCtrl.SparamConvMode;

                bool include = SysCtrl.IncludeOptionalHeaderForDataFile;

                int i1;

                // Sixteen vectors, one per term. All sixteen keys must be distinct for Add and
                // must match the keys read in the row loop, or the lookup there throws
                // KeyNotFoundException.
                svectors.Add(MixedModeEnum.SDPMCP, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDPMCD, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDPMC1, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDPMC2, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDPMDP, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDPMDD, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDPM1P, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDPM2P, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDPM1D, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDPM2D, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDP1P1, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDD2P2, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDP2P, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDD1D, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDP1D, new List<FloatComplex>(numpts));
                svectors.Add(MixedModeEnum.SDD2P, new List<FloatComplex>(numpts));

                // Every list goes through CreateNewFloatComplexList before PerformM4POneDiffCalc
                // runs, as in the three-row method.
                foreach (var pair in svectors)
                {

                    HelperFunctions.CreateNewFloatComplexList(pair.Value, numpts);

                }
                #endregion sourcedata
                #region WriteFile

                string FreqUnits = "";

                string FreqSpacer = "";
                // Saved and replaced as in ProcessM3PFile, and restored after the last row.
                string newline = sw.NewLine;
                sw.NewLine = System.Environment.NewLine;

                IDictionary<MixedModeEnum, String>
                    svals;

                if (include)
                {

                    sw.WriteLine("! {0}", DateTime.Now.ToString());

                    if (fname != "")
                    {

                        sw.WriteLine("! {0}", fname.ToUpper());

                    }

                    sw.WriteLine("! {0}", buildchannel(chan));

                    sw.WriteLine("! {0}", buildapp(app));

                    if (calstat)
                    {

                        sw.WriteLine("! CORRECTED.DATA");

                    }
                    else
                    {

                        sw.WriteLine("! RAW.DATA");

                    }

                }

                // FreqSpacer is set only in the default branch, so only HZ mode gets the extra
                // space in the label line.
                switch (fmode)
                {

                    case FreqMode.GHZ:

                        FreqUnits = "GHZ";

                        break;

                    case FreqMode.MHZ:

                        FreqUnits = "MHZ";

                        break;

                    case FreqMode.KHZ:

                        FreqUnits = "KHZ";

                        break;

                    default:

                        FreqUnits = "HZ";

                        FreqSpacer = " ";

                        break;

                }

                switch (cmode)
                {

                    case ConvMode.MagAngle:

                        // The option line is the same as in the three-row output. Only the label
                        // lines change, gaining the Y row and column.
                        sw.WriteLine("# " + FreqUnits + " S MA R 50.0");

                        if (include)
                        {

                            sw.WriteLine("! FREQ." + FreqUnits + (FreqSpacer) + "     SXXM            SXXA        SXYM            SXYA      SXDM            SXDA       SXCM            SXCA      ");

                            sw.WriteLine("!\t\t   SYXM            SYXA       SYYM            SYYA       SYDM            SYDA       SYCM            SYCA        ");

                            sw.WriteLine("!\t\t   SDXM            SDXA       SDYM            SDYA       SDDM            SDDA       SDCM            SDCA        ");

                            sw.WriteLine("!\t\t   SCXM            SCXA       SCYM            SCYA       SCDM            SCDA       SCCM            SCCA        ");

                        }

                        break;

                    case ConvMode.DecibelAngle:

                        sw.WriteLine("# " + FreqUnits + " S DB R 50.0");

                        if (include)
                        {

                            sw.WriteLine("! FREQ." + FreqUnits + (FreqSpacer) + "        SXXDB        SXXA          SXYDB        SXYA          SXDDB        SXDA          SXCDB        SXCA ");

                            sw.WriteLine("!\t\t      SYXDB        SYXA          SYYDB        SYYA           SYDDB        SYDA          SYCDB        SYCA ");

                            sw.WriteLine("!\t\t      SDXDB        SDXA          SDYDB        SDYA           SDDDB        SDDA          SDCDB        SDCA ");

                            sw.WriteLine("!\t\t      SCXDB        SCXA          SCYDB        SCYA           SCDDB        SCDA          SCCDB        SCCA ");

                        }

                        break;

                    default:

                        sw.WriteLine("# " + FreqUnits + " S RI R 50.0");

                        if (include)
                        {

                            sw.WriteLine("! FREQ." + FreqUnits + (FreqSpacer) + "         SXXRE        SXXIM         SXYRE        SXYIM         SXDRE        SXDIM         SXCRE        SXCIM         ");

                            sw.WriteLine("!\t\t       SYXRE        SYXIM         SYYRE        SYYIM         SYDRE        SYDIM         SYCRE        SYCIM         ");

                            sw.WriteLine("!\t\t       SDXRE        SDXIM         SDYRE        SDYIM         SDDRE        SDDIM         SDCRE        SDCIM         ");

                            sw.WriteLine("!\t\t       SCXRE        SCXIM         SCYRE        SCYIM         SCDRE        SCDIM         SCCRE        SCCIM         ");

                        }

                        break;
                }


                // Fills all sixteen vectors for points 0 to numpts - 1 before any data row is
                // written. Each vector must reach numpts entries for the indexing below.
                PerformM4POneDiffCalc(svectors, 0, numpts);

                for (i1 = 0; i1 < numpts; i1++)
                {

                    string FreqStr = "";

                    switch (fmode)
                    {

                        case FreqMode.GHZ:
                            {

                                // Uses the same scaling as ProcessM3PFile: hertz divided by 1e9,
                                // 1e6 or 1e3, printed with 9, 6 or 3 decimals.
                                FreqStr = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F9}", freq[i1] / 1000000000.0));

                                break;

                            }
                        case FreqMode.MHZ:
                            {

                                FreqStr = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F6}", freq[i1] / 1000000.0));

                                break;

                            }
                        case FreqMode.KHZ:
                            {

                                FreqStr = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F3}", freq[i1] / 1000.0));

                                break;

                            }

                        default:
                            {

                                FreqStr = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F0}", freq[i1]));

                                break;

                            }

                    }

                    // Rebuilt for each point, for the same duplicate-key reason as in
                    // ProcessM3PFile.
                    svals = new Dictionary<MixedModeEnum, String>();

                    foreach (KeyValuePair<MixedModeEnum, List<FloatComplex>> pair in svectors)
                    {

                        svals.Add(pair.Key, buildsxx(pair.Value[i1], cmode));

                    }
                    // The first line of a point holds the frequency and four terms. The three
                    // tab-led lines below carry four terms each, so all sixteen keys appear
                    // exactly once.
                    sw.WriteLine(" {0} {1} {2} {3} {4}",
                            FreqStr,
                            svals[MixedModeEnum.SDPMCP],
                            svals[MixedModeEnum.SDPMCD],
                            svals[MixedModeEnum.SDPMC1],
                            svals[MixedModeEnum.SDPMC2]);

                    sw.WriteLine(" \t\t   {0} {1} {2} {3}",
                        svals[MixedModeEnum.SDPMDP],
                        svals[MixedModeEnum.SDPMDD],
                        svals[MixedModeEnum.SDPM1P],
                        svals[MixedModeEnum.SDPM2P]);
                    sw.WriteLine(" \t\t   {0} {1} {2} {3}",
                        svals[MixedModeEnum.SDPM1D],
                        svals[MixedModeEnum.SDPM2D],
                        svals[MixedModeEnum.SDP1P1],
                        svals[MixedModeEnum.SDD2P2]);
                    // The last continuation line completes the point; the next point starts again
                    // with a frequency line.
                    sw.WriteLine(" \t\t   {0} {1} {2} {3}",
                        svals[MixedModeEnum.SDP2P],
                        svals[MixedModeEnum.SDD1D],
                        svals[MixedModeEnum.SDP1D],
                        svals[MixedModeEnum.SDD2P]);
                }
                // Restores the caller's NewLine. This is skipped if an exception leaves the try
                // early.
                sw.NewLine = newline;
                #endregion WriteFile

            }
            catch (Exception e)
            {
                // Logs and swallows any exception, as the three-row method does. Output written
                // before the failure stays in sw.
                MtELWrapper.WriteErrorToEventLog("Exception caught in trying to save s3p file.", e);
            }
        }



    }

}
