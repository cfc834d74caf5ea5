/*
 * Writes one trace of a channel to disk and reads it back. ProcessDataFile produces a padded, tab-
 * or comma-separated text table, and the XML path (GenerateTrace*DataFile, then
 * Generate*DataToSave, then Write*DataContentToFile) produces a DataFile element whose Values hold
 * Point_N elements of semicolon-joined stimulus and data values. Both writers read channel
 * settings through the ChannelComponents and Averaging properties, which reach through Parent, so
 * Parent must be set before any call. The build* methods turn enum settings into header labels,
 * while graphdetails supplies per-graph-type column names, formats, widths and the dither kind
 * that decides how many data columns appear. The Parse*DataFile methods read a file laid out by
 * the matching XML writer, cap the point count and hand the values to the trace or its memory.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.IO;
using System.Xml;
using ObneTec;
using ObneTec.MTEnum;
using CenterSpace.NMath.Core;
using ObneTec.PostProcessing;
using ObneTec.VNAException;

namespace VallaLio.Impl
{
    /// <summary>
    ///    This class is used to create a text file containing raw so11,s12,s21,s22 or A/B 
    ///    or  value depending on the current parameter setting.
    ///    Created 10/6/05
    /// </summary>
    class TraceHelper
    {                
        /// <summary>
        /// One name per graph type, indexed by its value (the enum also holds aliases).
        /// </summary>
        private static readonly string[] GraphTypeString = Enumerable.Range(0, Enum.GetValues(typeof(GraphTypeEnum)).Cast<int>().Max() + 1)
            .Select(v => Enum.GetName(typeof(GraphTypeEnum), v) ?? string.Empty).ToArray();

        /// <summary>
        /// Owning trace; every setting and every data value used by this class is reached through
        /// it, directly or via ChannelComponents.
        /// </summary>
        private Trace parent;
        internal Trace Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// A property to get the channel components.
        /// </summary>
        private IIApplicationAccessPoint ChannelComponents
        {
            get
            {
                // Chains Parent.ActionClass on each access, so every settings read depends on
                // Parent and its ActionClass being set at call time.
                return Parent.ActionClass.ChannelComponents;
            }
        }

        /// <summary>
        /// A property to get the Averaging property.
        /// </summary>
        private IAveraging Averaging
        {
            get
            {
                return ChannelComponents.AveragingControl;
            }
        }
        
        /// <summary>
        /// The tag used to create comments in the optional header.
        /// </summary>
        string commentTag = "!";

        /// <summary>
        /// Constructor for TraceHelper class.
        /// </summary>
        /// <param name="parent">Trace instance</param>
        public TraceHelper(Trace parent)
        {
            // Only the owning trace is stored; all settings are read when a file method runs, so
            // output reflects the trace's state at that moment.
            Parent = parent;
        }

        /// <summary>
        /// Create the optional header placed at the top of the txt file.
        /// </summary>
        /// <param name="fileName">The name of the file</param>
        /// <param name="index">The index of the channel</param>
        /// <param name="tabflag">Whether to use tab formatting or not</param>
        /// <param name="tabchar">The character to use to tab the text</param>
        /// <param name="sw">The streamwriter to actually write to the file</param>
        /// <param name="timedomainok">Whether the time domain settings are written</param>
        private void CreateOptionalHeader(String fileName, Int32 index, Boolean tabflag, String tabchar, StreamWriter sw, Boolean timedomainok)
        {
            String tstring, workstring1;

            // The channel, application, calibration, averaging and IF bandwidth settings are read
            // once, when the header is written.
            ChannelEnum ZChannelEnum = parent.ActionClass.ChannelNumber;
            ApplicationEnum ZApplicationEnum = parent.ActionClass.AppName;
            Boolean ZBool2 = ChannelComponents.TrCalibrator.CalStatus;
            CalType ZCalType = ChannelComponents.TrCalibrator.CalType;
            Boolean ZBool3 = Averaging.AveragingIsOn;
            AveragingTypeEnum ZAveragingTypeEnum = Averaging.Type;
            Int32 ZInt12 = Averaging.AveragingFactor;
            Int32 ZInt13 = Averaging.AveragingSweepCount;
            IFBWEnum ZIFBWEnum = ChannelComponents.ApplicationConfiguration.IFBW;
            
            // tabflag is the caller's bitflip, true for the tab and comma formats; those files
            // start with the upper-cased file name, while the padded space format starts with a
            // fixed label instead.
            if (tabflag)
            { 
                sw.WriteLine(commentTag + fileName.ToUpper());
            }
            else
            {
                sw.WriteLine(commentTag+"MS4647A"); 
            }
            // The local time stamp has its spaces turned into periods so it stays a single token
            // in a space-delimited file.
            tstring = DateTime.Now.ToString();
            sw.WriteLine(commentTag + tstring.Replace(' ', '.'));
            sw.WriteLine(commentTag + buildchannel(ZChannelEnum));
            sw.WriteLine(commentTag + buildapp(ZApplicationEnum));
            // The calibration type line appears only when correction is on, so a calibrated header
            // has one line more than an uncorrected one.
            if (!ZBool2)
                sw.WriteLine(commentTag + "RF.CORRECTION.OFF");
            else
            {
                sw.WriteLine(commentTag + "RF.CORRECTION.ON");
                sw.WriteLine(commentTag + buildcaltype(ZCalType));
                }
            // When averaging is on, the line carries only the averaging factor, e.g. a factor of
            // 16 gives !AVERAGING: 16; otherwise a fixed OFF line is written.
            if (ZBool3)
                sw.WriteLine(commentTag + "AVERAGING: " + ZInt12);
            else
                sw.WriteLine(commentTag + "AVERAGING.OFF");
            sw.WriteLine(commentTag + "IF.BANDWIDTH: " + buildifbw(ZIFBWEnum));
            tstring = commentTag + "TRACE Num:" +parent.TraceNum;
            sw.WriteLine(tstring);
            // In the padded format the label is right-padded to 14 characters and the value to 18,
            // so labels and values form fixed-width columns; e.g. !PARAMETER: is 11 characters,
            // gains 3 spaces, then the single-space tabchar and S21 padded to 18 follow.
            tstring = commentTag + "PARAMETER:";
            if (!tabflag)
                tstring = padright(14,tstring);
            workstring1 = buildparameter(parent.Response);
            if (!tabflag)
                workstring1 = padright(18,workstring1);
            tstring = tstring + tabchar + workstring1;
            sw.WriteLine(tstring);
            tstring = commentTag + "SMOOTHING:";
            if (!tabflag)
                tstring = padright(14,tstring);
            // Smoothing prints its percentage followed by a space and a percent sign, e.g. 5 %, or
            // OFF when smoothing is off.
            if (parent.Smoothing.IsOn)
                workstring1 = String.Format("{0} %",parent.Smoothing.Percentage);
            else
                workstring1 = "OFF";
            if (!tabflag)
                workstring1 = padright(18,workstring1);
            tstring = tstring + tabchar + workstring1;
            sw.WriteLine(tstring);
            ITimeDomain ZTimeDomain;
            // timedomainok is the trace's TimeDomainOptionsAvailable, so the TIMEDOMAIN line is
            // left out entirely when the option is not available.
            if (timedomainok)
            {
                tstring = commentTag + "TIMEDOMAIN:";
                if (!tabflag)
                    tstring = padright(14, tstring);
                ZTimeDomain = parent.TimeDomain;
                // An unapplied transform and reflection mode both report OFF; among the remaining
                // modes band pass is named, and every other mode is reported as LOWPASS.
                if (ZTimeDomain.IsApply && ZTimeDomain.DomainType != TDModeEnum.TDModeReflection)
                {
                    if (ZTimeDomain.DomainType == TDModeEnum.TDModeBandPass)
                        workstring1 = "BANDPASS";
                    else
                        workstring1 = "LOWPASS";
                }
                else
                    workstring1 = "OFF";
                if (!tabflag)
                    workstring1 = padright(18, workstring1);
                tstring = tstring + tabchar + workstring1;
                sw.WriteLine(tstring);
            }
        }

        /// <summary>
        /// Crunch a full string down into one that does not have double spaces between words.
        /// </summary>
        /// <param name="inputline">The string to crunch</param>
        /// <returns>The crunched string</returns>
        public string CrunchLine(String inputline)
        {
            // Collapses runs of spaces by repeating passes until the length stops changing,
            // because one StringBuilder.Replace pass only halves a run: a four-space run becomes
            // two spaces, then one, and a third pass changes nothing and ends the loop.
            StringBuilder sb = new StringBuilder( inputline);
            Int32 i,j;
            //Crunch the header down to one space between words.
            j = 0;
            // j holds the length seen before the last pass; starting it at 0 makes any non-empty
            // input run at least one pass, while an empty input skips the loop and comes back
            // unchanged.
            while ((i = sb.Length) != j)
            {
                j = i;
                sb.Replace("  "," ");
            }
            return sb.ToString();
        }
        /// <summary>
        /// SysConfig and SysCtrl both reach the system objects through Parent on every access, so
        /// they see the current configuration at call time.
        /// </summary>
        private ObneTec.ISystemConfiguration SysConfig
        {
            get
            {
                return SysCtrl.Configuration;
            }
        }
        private ObneTec.ISystemControl SysCtrl
        {
            get
            {
                return Parent.SysCtrl;
            }
        }
        /// <summary>
        /// Chooses the port whose power-sweep settings describe the trace's stimulus. With the
        /// external ports test set on, the driving port is folded onto two entries: ports one and
        /// two map to port one and any other port maps to port two, e.g. a trace driven from port
        /// three uses port two's power settings.
        /// </summary>
        private PortNumberEnum GetParentTraceDrivingPort()
        {
            PortNumberEnum portNumberEnum = Parent.Response.DrivingPort;
            if (SysConfig.IsExternalPortsTestSetOn)
            {
                if (portNumberEnum == PortNumberEnum.testPortOne ||
                    portNumberEnum == PortNumberEnum.testPortTwo)
                {
                    portNumberEnum = PortNumberEnum.testPortOne;
                }
                else
                {
                    portNumberEnum = PortNumberEnum.testPortTwo;
                }
            }
            return portNumberEnum;
        }

        /// <summary>
        /// Indexes the channel's power-sweep collection with the remapped port; callers cast the
        /// result to PowerSweepPortPower to reach its effective power list.
        /// </summary>
        private IPowerSweepPortPower GetAppropriatePowerSweepPort
        {
            get
            {
                return ChannelComponents.PowerSweepPortPowerCollection[GetParentTraceDrivingPort()];
            }
        }

        /// <summary>
        /// Create the actual txt file by iterating through all the display points of the trace
        /// and writing the stimulus value and the trace data of each point.
        /// </summary>
        /// <param name="fileName">The name of the file</param>
        /// <param name="txtformat">The file format of the txt file to produce</param>
        /// <param name="isMemoryTrace">Whether the memory data is saved instead of the trace data</param>
        internal void ProcessDataFile(String fileName,TXTformat txtformat, bool isMemoryTrace)
        {
            // Any exception raised while reading settings or writing is logged to the event log
            // and not rethrown; the caller receives no signal, and the file may already hold the
            // lines written before the failure.
            try
            {
                ChannelEnum ZChannelEnum = parent.ActionClass.ChannelNumber;
                ApplicationEnum ZApplicationEnum = parent.ActionClass.AppName;
                List<Int32> ZNMathList = ChannelComponents.FrequencyIndexes;
                List<double> ZNList = ChannelComponents.FrequencySweep.FreqListDisplay;
                Boolean ZBool2 = ChannelComponents.TrCalibrator.CalStatus;
                CalType ZCalType = ChannelComponents.TrCalibrator.CalType;
                Boolean ZBool3 = Averaging.AveragingIsOn;
                AveragingTypeEnum ZAveragingTypeEnum = Averaging.Type;
                Int32 ZInt12 = Averaging.AveragingFactor;
                Int32 ZInt13 = Averaging.AveragingSweepCount;
                IFBWEnum ZIFBWEnum = ChannelComponents.ApplicationConfiguration.IFBW;
                // Row count is the channel's displayed point count; when memory is saved it is
                // lowered to the memory data's point count, so rows stop at the shorter of the
                // two.
                Int32 ZInt52 = (int)ChannelComponents.ChannelData.DisplayNumPoints;
                if (isMemoryTrace)
                    ZInt52 = Math.Min(ZInt52, Parent.MemoryData.NumPoints);
                Int32 tracenum = 0;
                String tstring, filestring, ZString9, workstring, xstring;
                Single fTraceGetX, fTraceGetY;
                Boolean ZBool50 = Parent.TimeDomainOptionsAvailable;
                Double ZDouble21 = ChannelComponents.ReferencePlane.DielectricVal;
                // Propagation speed in the reference-plane medium: the speed of light in m/s
                // divided by the square root of the dielectric value. It converts time-domain
                // times to distances, e.g. a dielectric of 4 gives 1.49896229e8 m/s, so a time of
                // 2e-9 s prints as 2.997925E-001 metres.
                Double ZDouble32 = 2.99792458e+08 / Math.Sqrt((double)ZDouble21);
                Boolean ZBool38 = ChannelComponents.ApplicationConfiguration.IsPowerSweepMode;
                Boolean csvflip = false;
                Boolean bitflip = false;
                String tabchar = " ";
                ITimeDomain ZTimeDomain;

                // Tab and comma formats set bitflip, which turns off fixed-width padding and uses
                // the tab or comma as separator. The space-delimited format leaves both flags
                // false, giving a single-space separator with padding. The default format sets
                // csvflip, which skips the graph-type line, the column header and every data row,
                // leaving only the optional header.
                switch (txtformat)
                {
                    case TXTformat.TXT_IS_tsv_FORMAT:
                        bitflip = true;
                        tabchar = "\t";
                        break;
                    case TXTformat.TXT_IS_csv_FORMAT:
                        bitflip = true;
                        tabchar = ",";
                        break;
                    case TXTformat.TXT_IS_DEFAULT_FORMAT:
                        csvflip = true;
                        break;
                    case TXTformat.TXT_IS_SPACE_DELIMITED_FORMAT:
                        break;
                }
                // FileMode.Create truncates any existing file of that name, and FileShare.None
                // keeps other opens of it out while the file is being written.
                FileStream fs = new FileStream(fileName,FileMode.Create,FileAccess.Write,FileShare.None);
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    // The writer's own line ending is saved and set back before disposal; every
                    // line written in between ends with Environment.NewLine.
                    ZString9 = sw.NewLine;
                    sw.NewLine = Environment.NewLine;
                    // Whether the header appears is a system-wide setting, not a per-trace one; it
                    // is passed tracenum, which is still 0 at this point.
                    if (SysCtrl.IncludeOptionalHeaderForDataFile)
                    {
                        CreateOptionalHeader(fileName,tracenum,bitflip,tabchar,sw,ZBool50);
                    }     
                    if (!csvflip)
                    {
                        filestring = "#GRAPHTYPE:";
                        if (!bitflip)
                            filestring = padright(14, filestring);
                        graphdetails headgd = new graphdetails(parent.GraphType, tracenum + 1);
                        // The graph-type line uses the enum member's name as ToString returns it,
                        // padded to 18 characters in the space format.
                        tstring = parent.GraphType.ToString();
                        if (!bitflip)
                            tstring = padright(18, tstring);
                        filestring = filestring + tabchar + tstring;
                        sw.WriteLine(filestring);
                        filestring = "";
                        // Column header: the commented PNT label, then a stimulus name numbered
                        // with tracenum + 1 (always 1 here), e.g. FREQ1.GHZ, or Power1.DBM in
                        // power-sweep mode. An applied non-reflection time-domain transform
                        // replaces it with DISTANCE1.M or TIME1.SEC, matching the values the rows
                        // below print.
                        workstring = commentTag + "PNT";
                        xstring = (tracenum + 1).ToString();
                        if (ZBool38)
                            tstring = "Power" + xstring + ".DBM";
                        else
                            tstring = "FREQ" + xstring + ".GHZ";
                        if (ZBool50)
                        {
                            ZTimeDomain = parent.TimeDomain;
                            if (ZTimeDomain.IsApply && ZTimeDomain.DomainType != TDModeEnum.TDModeReflection)
                            {
                                if (ZTimeDomain.DisplayUnitType == TDDisplayUnitEnum.TDDUnitDistance)
                                    tstring = "DISTANCE" + xstring + ".M";
                                else
                                    tstring = "TIME" + xstring + ".SEC";
                            }
                        }
                        // buildelementnames appends the data column names for the current graph
                        // type; filestring is empty here, so the result holds only the header row.
                        filestring = buildelementnames(workstring, filestring, tstring, parent.GraphType, tracenum, bitflip, tabchar);
                        workstring = "";
                        sw.WriteLine(filestring);
                        // tracenum is reused as the zero-based point index; the row numbers
                        // written to the file are one-based.
                        tracenum = 0;
                        while (tracenum < ZInt52)
                        {
                            filestring = "";
                            workstring = (tracenum + 1).ToString();
                            workstring=workstring.Trim();
                            // Stimulus column: in power-sweep mode the effective power of the
                            // remapped driving port with six decimals, otherwise the displayed
                            // frequency converted from Hz to GHz with nine, e.g. 1.5e9 Hz becomes
                            // 1.500000000.
                            if (ZBool38)
                            {
                                List<float> effPowerListDisplay =
                                    ((PowerSweepPortPower) GetAppropriatePowerSweepPort).EffPowerListDisplay;
                                tstring = String.Format("{0,0:F6}", effPowerListDisplay[tracenum]);
                            }
                            else
                            {
                                tstring = String.Format("{0,0:F9}", ZNList[tracenum] / 1000000000.0);
                            }
                            // When a non-reflection time-domain transform is applied, the stimulus
                            // is replaced by the point's time in seconds, or by that time
                            // multiplied by the propagation speed when the display unit is
                            // distance, both in E6 notation.
                            if (ZBool50)
                            {
                                ZTimeDomain = parent.TimeDomain; 
                                if (ZTimeDomain.IsApply && ZTimeDomain.DomainType != TDModeEnum.TDModeReflection)
                                {
                                    if (ZTimeDomain.DisplayUnitType == TDDisplayUnitEnum.TDDUnitDistance)
                                        tstring = String.Format("{0,0:E6}", ZDouble32 * ZTimeDomain.RangeSetup.TimeList[tracenum]);
                                    else
                                        tstring = String.Format("{0,0:E6}", ZTimeDomain.RangeSetup.TimeList[tracenum]);
                                }
                            }
                            // Values come from the trace's final data or, when saving memory, from
                            // the memory data; X and Y are the two series that buildtracedata
                            // formats according to the graph type's dither kind.
                            if (!isMemoryTrace)
                            {
                                fTraceGetX = parent.FinalData[FinalDataEnum.FinalDataEnumDataXVal][tracenum];
                                fTraceGetY = parent.FinalData[FinalDataEnum.FinalDataEnumDataYVal][tracenum];
                            }
                            else
                            {
                                fTraceGetX = parent.MemoryData[FinalDataEnum.FinalDataEnumDataXVal][tracenum];
                                fTraceGetY = parent.MemoryData[FinalDataEnum.FinalDataEnumDataYVal][tracenum];
                            }
                            // current is empty, so each row starts with its one-based number, then
                            // the stimulus and the data fields.
                            filestring = buildtracedata(workstring, filestring, tstring, parent.GraphType, fTraceGetX, fTraceGetY, bitflip, tabchar);
                            workstring = "";
                            sw.WriteLine(filestring);
                            tracenum++;
                        }
                    }
                    sw.NewLine = ZString9;
                }
                fs.Close();
            }
            catch(Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in trying to save txt file.",ex);
            }
        }
        /// <summary>
        /// Build out the parameter comment based on the ParamDefEnum of the trace.
        /// </summary>
        /// <param name="irp">The IResponse instance</param>
        /// <returns>A string message of the current comment based on the input settings</returns>
        public String buildparameter(IResponse irp)
        {
            // S-parameters map straight to their names. A user-defined ratio becomes
            // numerator/denominator PORTn, e.g. B2 over A1 driven from port one gives B2/A1 PORT1.
            // An unlisted ParamName returns an empty string, and an unlisted numerator,
            // denominator or port just drops its part, e.g. /A1 PORT1.
            String returnval = "";
            switch (irp.ParamName)
            {
                case ResponseEnum.S11Parameter:
                    returnval = "S11";
                    break;
                case ResponseEnum.S12Parameter:
                    returnval = "S12";
                    break;
                case ResponseEnum.S21Parameter:
                    returnval = "S21";
                    break;
                case ResponseEnum.S22Parameter:
                    returnval = "S22";
                    break;
                case ResponseEnum.UserDesignedParameter:
                    ParamDefEnum numerator = irp.Numerator;
                    switch (numerator)
                    {
                        case ParamDefEnum.kParamA1:
                            returnval = "A1";
                            break;
                        case ParamDefEnum.kParamA2:
                            returnval = "A2";
                            break;
                        case ParamDefEnum.kParamA3:
                            returnval = "A3";
                            break;
                        case ParamDefEnum.kParamA4:
                            returnval = "A4";
                            break;
                        case ParamDefEnum.kParamB1:
                            returnval = "B1";
                            break;
                        case ParamDefEnum.kParamB2:
                            returnval = "B2";
                            break;
                        case ParamDefEnum.kParamB3:
                            returnval = "B3";
                            break;
                        case ParamDefEnum.kParamB4:
                            returnval = "B4";
                            break;
                        case ParamDefEnum.kParamOne:
                            returnval = "1";
                            break;
                    }
                    returnval = returnval + "/";
                    switch (irp.Denominator)
                    {
                        case ParamDefEnum.kParamA1:
                            returnval = returnval + "A1";
                            break;
                        case ParamDefEnum.kParamA2:
                            returnval = returnval + "A2";
                            break;
                        case ParamDefEnum.kParamA3:
                            returnval = returnval + "A3";
                            break;
                        case ParamDefEnum.kParamA4:
                            returnval = returnval + "A4";
                            break;
                        case ParamDefEnum.kParamB1:
                            returnval = returnval + "B1";
                            break;
                        case ParamDefEnum.kParamB2:
                            returnval = returnval + "B2";
                            break;
                        case ParamDefEnum.kParamB3:
                            returnval = returnval + "B3";
                            break;
                        case ParamDefEnum.kParamB4:
                            returnval = returnval + "B4";
                            break;
                        case ParamDefEnum.kParamOne:
                            returnval = returnval + "1";
                            break;
                    }
                    returnval = returnval + " PORT";
                    PortNumberEnum portnumber = irp.DrivingPort;
                    switch (portnumber)
                    {
                        case PortNumberEnum.testPortOne:
                            returnval = returnval + "1";
                            break;
                        case PortNumberEnum.testPortTwo:
                            returnval = returnval + "2";
                            break;
                        case PortNumberEnum.testPortThree:
                            returnval = returnval + "3";
                            break;
                        case PortNumberEnum.testPortFour:
                            returnval = returnval + "4";
                            break;
                    }
                    break;
            }
            return returnval;
        }
        
        /// <summary>
        /// Calculate the size of a margin when doing column padding.
        /// </summary>
        /// <param name="pad">The margin number</param>
        /// <param name="unpad">The string to be padded</param>
        /// <returns>A new string with the margin based on the pad parameter</returns>
        public String padsize(Int32 pad,String unpad)
        {
            // Left-pads with spaces so unpad is right-aligned in a field of pad characters; longer
            // strings come back unchanged and are never cut, e.g. padsize(14, "1.500000000") adds
            // three leading spaces.
            string returnString = unpad;
            Int32 index = returnString.Length;
            // The post-increment compares the old length, so exactly pad minus the length spaces
            // are added, and none when the string is already at least pad characters long.
            while (index++ < pad) 
            {
                returnString = ' ' + returnString;
            }
            return returnString;
        }
        /// <summary>
        /// Used to create the header elements of the data columns.
        /// </summary>
        /// <param name="countstring">The count of the element</param>
        /// <param name="current">The current string at the time</param>
        /// <param name="fstring">The formatted string to append depending on the graph type string.</param>
        /// <param name="gtype">The graph type</param>
        /// <param name="tracenum">The trace number (zero based)</param>
        /// <param name="tabflag">A tab formatting flag for padding the string</param>
        /// <param name="tabchar">A tab character</param>
        /// <returns> A new string with the element added on depending on the graph type</returns>
        public String buildelementnames(String countstring,String current, String fstring,GraphTypeEnum gtype, Int32 tracenum, Boolean tabflag, String tabchar)
        {
            // graphdetails, keyed by graph type and one-based trace number, supplies the two data
            // column names, their widths and the dither kind.
            graphdetails gd = new graphdetails(gtype,tracenum+1);
            String workstring1, workstring2;
            Int32 intfirstpad, intsecondpad;
            workstring1 = gd.firstname;
            workstring2 = gd.secondname;
            intfirstpad = gd.firstpad;
            intsecondpad = gd.secondpad;
            String cstring = countstring;
            // In the padded space format each name gets three leading spaces and is right-padded
            // to its width, the count label is padded to 4 (or replaced by two spaces when empty),
            // and the stimulus name is right-aligned in 14 characters.
            if (!tabflag)
            {
                workstring1 = padright(intfirstpad,"   "+workstring1);
                workstring2 = padright(intsecondpad,"   "+workstring2);
                if (countstring != "")
                    cstring = padright(4,countstring);
                else
                    cstring = "  ";
                fstring = padsize(14,fstring);
            }
            String filestring;
            // The dither kind decides which data columns are named: DITHER_R keeps only the second
            // name, DITHER_IQ keeps both joined by tabchar, REGULAR keeps the first. Any other
            // kind returns current unchanged, so ProcessDataFile writes an empty header line.
            switch(gd.dither)
            {
                case GraphDither.GD_DITHER_R:
                    workstring1 = workstring2;
                    filestring = current + cstring + tabchar + fstring + tabchar + workstring1;
                    break;
                case GraphDither.GD_DITHER_IQ:
                    workstring1 = workstring1 + tabchar + workstring2;
                    filestring = current + cstring + tabchar + fstring + tabchar + workstring1;
                    break;
                case GraphDither.GD_REGULAR:
                    filestring = current + cstring + tabchar + fstring + tabchar + workstring1;
                    break;
                default:
                    filestring = current;
                    break;
            }
            return filestring;
        }
        /// <summary>
        /// Given the (possibly) two data values to display build one or two display strings.
        /// </summary>
        /// <param name="countstring">The current countstring</param>
        /// <param name="current">The current file string</param>
        /// <param name="fstring">The formatting string</param>
        /// <param name="gt">The graph type instance</param>
        /// <param name="real">The real data value</param>
        /// <param name="imag">The imaginary data value</param>
        /// <param name="tabflag">Whether this is a tabflagged text file or not</param>
        /// <param name="tabchar">The character to use with the tab padding</param>
        /// <returns>A filestring which combines all the element values.</returns>
        public String buildtracedata(String countstring,String current, String fstring, GraphTypeEnum gt, Single real, Single imag, Boolean tabflag, String tabchar)
        {
            // Only the format strings, widths and dither kind are taken from graphdetails here, so
            // it is built with trace number 0.
            graphdetails gd = new graphdetails(gt, 0);
            String workstring1, workstring2;
            String firstformat, secondformat;
            Int32 intfirstpad, intsecondpad;
            firstformat = gd.firstformat;
            secondformat = gd.secondformat;
            intfirstpad = gd.firstpad;
            intsecondpad = gd.secondpad;
            workstring1 = "";
            workstring2 = "";
            String cstring=countstring;
            // In the padded format the row number is left-aligned in 6 characters and the stimulus
            // right-aligned in 14, so rows line up under the header built by buildelementnames.
            if (!tabflag)
            {
                if (countstring != "")
                    cstring = padright(6,countstring);
                else
                    cstring = "  ";                
                fstring = padsize(14, fstring);
            }
            // REGULAR prints the X value with the first format, DITHER_R prints the Y value with
            // the second format, and DITHER_IQ prints both, separated by tabchar. Any other kind
            // returns current with no row text, so ProcessDataFile writes an empty line for that
            // point.
            switch (gd.dither)
            {
                case GraphDither.GD_REGULAR:
                    workstring1 = String.Format(firstformat, real);
                    if (!tabflag)
                        workstring1 = padsize(intfirstpad,workstring1);
                    break;
                case GraphDither.GD_DITHER_R:
                    workstring1 = String.Format(secondformat, imag);
                    if (!tabflag)
                        workstring1 = padsize(intsecondpad, workstring1);
                    break;
                case GraphDither.GD_DITHER_IQ:
                    workstring1 = String.Format(firstformat, real);
                    workstring2 = String.Format(secondformat, imag);
                    if (!tabflag)
                    {
                        workstring1 = padsize(intfirstpad, workstring1);
                        workstring2 = padsize(intsecondpad, workstring2);
                    }
                    workstring1 = workstring1 + tabchar + workstring2;
                    break;
                default:
                    return current;
            }
            // Row layout is current, row number, separator, stimulus, separator, data; e.g. a
            // single-column graph in the comma format yields the row number, stimulus and value
            // joined by commas.
            String filestring = current + cstring + tabchar + fstring + tabchar + workstring1;
            return filestring;
        }
        /// <summary>
        /// Build the header string for the current ChannelEnum given as an input paramter
        /// </summary>
        /// <param name="channel">The ChannelEnum to create a string about</param>
        /// <returns>The constructed string which has information on the channel</returns>
        public string buildchannel(ChannelEnum channel)
        {
            // Maps the sixteen listed channel members to CHANNEL.1 through CHANNEL.16; any other
            // value yields NO.CHANNEL.
            string returnval;
            switch (channel)
            {
                case ChannelEnum.tsenmChannelOne:
                    returnval = "CHANNEL.1";
                    break;
                case ChannelEnum.tsenmChannelTwo:
                    returnval = "CHANNEL.2";
                    break;
                case ChannelEnum.tsenmChannelThree:
                    returnval = "CHANNEL.3";
                    break;
                case ChannelEnum.tsenmChannelFour:
                    returnval = "CHANNEL.4";
                    break;
                case ChannelEnum.tsenmChannelFive:
                    returnval = "CHANNEL.5";
                    break;
                case ChannelEnum.tsenmChannelSix:
                    returnval = "CHANNEL.6";
                    break;
                case ChannelEnum.tsenmChannelSeven:
                    returnval = "CHANNEL.7";
                    break;
                case ChannelEnum.tsenmChannelEight:
                    returnval = "CHANNEL.8";
                    break;
                case ChannelEnum.tsenmChannelNine:
                    returnval = "CHANNEL.9";
                    break;
                case ChannelEnum.tsenmChannelTen:
                    returnval = "CHANNEL.10";
                    break;
                case ChannelEnum.tsenmChannelEleven:
                    returnval = "CHANNEL.11";
                    break;
                case ChannelEnum.tsenmChannelTwelve:
                    returnval = "CHANNEL.12";
                    break;
                case ChannelEnum.tsenmChannelThirteen:
                    returnval = "CHANNEL.13";
                    break;
                case ChannelEnum.tsenmChannelFourteen:
                    returnval = "CHANNEL.14";
                    break;
                case ChannelEnum.tsenmChannelFifteen:
                    returnval = "CHANNEL.15";
                    break;
                case ChannelEnum.tsenmChannelSixteen:
                    returnval = "CHANNEL.16";
                    break;
                default:
                    returnval = "NO.CHANNEL";
                    break;
            }
            return returnval;
        }
        /// <summary>
        /// Build the header string for the current ApplicationEnum given as an input parameter
        /// </summary>
        /// <param name="appl">The ApplicationEnum we are trying to save for txt file.</param>
        /// <returns>The constructed string which has information on the application</returns>
        public string buildapp(ApplicationEnum appl)
        {
            // Each listed application member has a fixed label; every other value yields
            // NO.APPLICATION.
            string returnval;
            switch (appl)
            {
                case ApplicationEnum.kTransmissionReflection:
                    returnval = "TR.MEASUREMENT";
                    break;
                case ApplicationEnum.kHarmonicMeasurement:
                    returnval = "HARMONIC.MEASUREMENT";
                    break;
                case ApplicationEnum.kIntermodulationMeasurement:
                    returnval = "IMD.MEASUREMENT ";
                    break;
                case ApplicationEnum.kGainCompression:
                    returnval = "GROUP.DELAY.MEASUREMENT";
                    break;
                default:
                    returnval = "NO.APPLICATION";
                    break;
            }
            return returnval;
        }
        /// <summary>
        /// Build the header string for the current AveragingTypeEnum given as an input parameter
        /// </summary>
        /// <param name="iavtype">The AveragingTypeEnum we are trying to save</param>
        /// <returns>The constructed string which has information on the averaging type</returns>
        public string buildaveragingtype(AveragingTypeEnum iavtype)
        {
            // Point-by-point and sweep-by-sweep averaging have labels; any other averaging type
            // yields NO.AVERAGING.TYPE.
            string returnval;
            switch (iavtype)
            {
                case AveragingTypeEnum.kFRPP:
                    returnval = "AVERAGING.TYPE.POINT-BY-POINT";
                    break;
                case AveragingTypeEnum.kFRSS:
                    returnval = "AVERAGING.TYPE.SWEEP-BY-SWEEP";
                    break;
                default:
                    returnval = "NO.AVERAGING.TYPE";
                    break;
            }
            return returnval;
        }
        /// <summary>
        /// Build the header string for the current CalType given as an input parameter
        /// </summary>
        /// <param name="ct">The CalTyp enum we are trying to save</param>
        /// <returns>The constructed string which has information on the cal type</returns>
        public string buildcaltype(CalType ct)
        {
            // Several calibration types can share a label, as the reflection-only and forward
            // open-short types do, and unlisted types fall to NO.CAL. Both headers call this only
            // when correction is on.
            string returnval;
            switch (ct)
            {
                case CalType.kFOPReflectionOnly:
                case CalType.kFOPForwardOpenShort:
                    returnval = "REFLECTION.ONLY";
                    break;
                case CalType.kFOPOnePort5TSR:
                    returnval = "RESPONSE ONE PORT";
                    break;
                case CalType.kFOPOnePort7TSR:
                    returnval = "RESPONSE TWO PORT";
                    break;
                case CalType.kFOPOnePort3TSR:
                    returnval = "REFLECTION.BOTH.PORTS";
                    break;
                case CalType.kFS2Path2PortForward:
                    returnval = "ONE.PATH.TWO.PORT.FORWARD";
                    break;
                case CalType.kFS2Path2PortReverse:
                    returnval = "ONE.PATH.TWO.PORT.REVERSE";
                    break;
                case CalType.kFS2Path2PortForwardDividedByRef:
                    returnval = "TRANSMISSION.FREQUENCY.RESPONSE.FORWARD";
                    break;
                case CalType.kFS2Path2PortReverseDividedByRef:
                    returnval = "TRANSMISSION.FREQUENCY.RESPONSE.REVERSE";
                    break;
                case CalType.kFS2Path2PortBothDividedByRef:
                    returnval = "TRANSMISSION.FREQUENCY.RESPONSE.BOTH.PATHS";
                    break;
                case CalType.kFSLRR:
                    returnval = "12.TERM.CAL";
                    break;
                case CalType.kFSLRR8SR6RRR:
                    returnval = "24.TERM.CAL";
                    break;
                case CalType.kFS2Path3Port:
                    returnval = "TWO.PATH.THREE.PORT";
                    break;
                case CalType.kFSLRR8SR6RRR40TL:
                    returnval = "40.TERM.CAL";
                    break;
                default:
                    returnval = "NO.CAL";
                    break;
            }
            return returnval;
        }
        /// <summary>
        /// Build the header string for the current IFBWEnum given as an input parameter
        /// </summary>
        /// <param name="IFBW">The ifbw enum we are trying to save as txt file.</param>
        /// <returns>The constructed string which has information on the IF bandwidth</returns>
        public string buildifbw(IFBWEnum IFBW)
        {
            // Turns the IF bandwidth member into a readable label. Distinct members can share a
            // label, as three members yield 3HZ, and an unlisted member yields NO.IFBW.
            string returnval;
            switch (IFBW)
            {
                case IFBWEnum.kIFBW1:
                    returnval = "1HZ";
                    break;               
                case IFBWEnum.kIFBW3:
                    returnval = "3HZ";
                    break;
                case IFBWEnum.kISBW1_3labs:
                    returnval = "3HZ";
                    break;
                case IFBWEnum.kISBW2_3labs:
                    returnval = "3HZ";
                    break;
                case IFBWEnum.kIFBW10:
                    returnval = "10HZ";
                    break;
                case IFBWEnum.kIFBW30:
                    returnval = "30HZ";
                    break;
                case IFBWEnum.kIFBW50_10labs:
                    returnval = "50HZ";
                    break;
                 case IFBWEnum.kIFBW70_10labs:
                    returnval = "70HZ";
                    break;
                case IFBWEnum.kIFBW100:
                    returnval = "100HZ";
                    break;
                case IFBWEnum.kIFBW300:
                    returnval = "300HZ";
                    break;
                 case IFBWEnum.kIFBW500_10labs:
                    returnval = "500HZ";
                    break;
                 case IFBWEnum.kIFBW700_30labs:
                    returnval = "700HZ";
                    break;
                case IFBWEnum.kIFBW1KHZ:
                    returnval = "1KHZ";
                    break;
                case IFBWEnum.kIFBW3KHZ:
                    returnval = "3KHZ";
                    break;
                case IFBWEnum.kWBW5KHZ_3labs:
                    returnval = "5KHZ";
                    break;
                 case IFBWEnum.kWBW7KHZ_3labs:
                    returnval = "7KHZ";
                    break;
                case IFBWEnum.kWBW10KHZ:
                    returnval = "10KHZ";
                    break;
                case IFBWEnum.kWBW30KHZ:
                    returnval = "30KHZ";
                    break;
                 case IFBWEnum.kWBW50KHZ_10labs:
                    returnval = "50KHZ";
                    break;
                 case IFBWEnum.kWBW70KHZ_10labs:
                    returnval = "70KHZ";
                    break;
                case IFBWEnum.kWBW100KHZ:
                    returnval = "100KHZ";
                    break;
                case IFBWEnum.kWBW300KHZ:
                    returnval = "300KHZ";
                    break;
                 case IFBWEnum.kWBW500KHZ_10labs:
                    returnval = "500KHZ";
                    break;
                 case IFBWEnum.kWBW700KHZ_30labs:
                    returnval = "700KHZ";
                    break;
                case IFBWEnum.kWBW1MHZ:
                    returnval = "1MHZ";
                    break;
                default:
                    returnval = "NO.IFBW";
                    break;
            }
            return returnval;
        }
        
        /// <summary>
        /// Pad the string to the right.
        /// </summary>
        /// <param name="pad">The margin to pad to</param>
        /// <param name="unpad">The unpadded string</param>
        /// <returns>The padded string</returns>
        public string padright(Int32 pad, String unpad)
        {
            // Mirror of padsize: appends spaces until the string is pad characters long and leaves
            // longer strings intact, e.g. padright(4, "12") gives "12" followed by two spaces.
            string returnString = unpad;
            Int32 index = returnString.Length;
            while (index++ < pad)
            {
                returnString = returnString + ' ';
            }
            return returnString;
        }       

        #region Data Output Generation

        /// <summary>
        /// Create the optional header placed at the top of the xml file as comments.
        /// </summary>
        /// <param name="w">The xml writer of the file</param>
        /// <param name="index">The index of the channel</param>
        /// <param name="timedomainok">Whether the time domain settings are written</param>
        /// <param name="isFormatted">Whether the smoothing and time domain settings are written</param>
        private void CreateOptionalHeader(XmlTextWriter w, Int32 index, Boolean timedomainok, Boolean isFormatted)
        {
            String tstring, workstring1;

            ChannelEnum ZChannelEnum = parent.ActionClass.ChannelNumber;
            ApplicationEnum ZApplicationEnum = parent.ActionClass.AppName;
            Boolean ZBool2 = ChannelComponents.TrCalibrator.CalStatus;
            CalType ZCalType = ChannelComponents.TrCalibrator.CalType;
            Boolean ZBool3 = Averaging.AveragingIsOn;
            AveragingTypeEnum ZAveragingTypeEnum = Averaging.Type;
            Int32 ZInt12 = Averaging.AveragingFactor;
            Int32 ZInt13 = Averaging.AveragingSweepCount;
            IFBWEnum ZIFBWEnum = ChannelComponents.ApplicationConfiguration.IFBW;

            // Each setting becomes its own XML comment inside DataFile, ahead of Values; unlike
            // the text header the time stamp keeps its spaces, and there is no file-name or fixed
            // label line.
            w.WriteComment("File saved on: " + DateTime.Now.ToString());
            w.WriteComment(buildchannel(ZChannelEnum));
            w.WriteComment(buildapp(ZApplicationEnum));
            // As in the text header, the calibration type comment appears only when correction is
            // on.
            if (!ZBool2)
                w.WriteComment("RF.CORRECTION.OFF");
            else
            {
                w.WriteComment("RF.CORRECTION.ON");
                w.WriteComment(buildcaltype(ZCalType));
            }
                        
            if (ZBool3)
                w.WriteComment("AVERAGING: " + ZInt12);
            else
                w.WriteComment("AVERAGING.OFF");
            w.WriteComment("IF.BANDWIDTH: " + buildifbw(ZIFBWEnum));
            tstring = "TRACE Num:" + parent.TraceNum;
            w.WriteComment(tstring);

            tstring = "PARAMETER:";
            workstring1 = buildparameter(parent.Response);
            tstring = tstring + workstring1;
            w.WriteComment(tstring);

            // isFormatted is false for unformatted files, so the smoothing and time-domain
            // comments appear only in formatted files.
            if (isFormatted)
            {
                tstring = "SMOOTHING:";
                if (parent.Smoothing.IsOn)
                    workstring1 = String.Format("{0} %", parent.Smoothing.Percentage);
                else
                    workstring1 = "OFF";
                tstring = tstring + workstring1;
                w.WriteComment(tstring);
                ITimeDomain ZTimeDomain;
                if (timedomainok)
                {
                    tstring = "TIMEDOMAIN:";
                    ZTimeDomain = parent.TimeDomain;
                    // Same rule as the text header: an unapplied transform or reflection mode
                    // reports OFF, band pass is named, and any other mode is LOWPASS.
                    if (ZTimeDomain.IsApply && ZTimeDomain.DomainType != TDModeEnum.TDModeReflection)
                    {
                        if (ZTimeDomain.DomainType == TDModeEnum.TDModeBandPass)
                            workstring1 = "BANDPASS";
                        else
                            workstring1 = "LOWPASS";
                    }
                    else
                        workstring1 = "OFF";
                    tstring = tstring + workstring1;
                    w.WriteComment(tstring);
                }
            }
        }



        /// <summary>
        /// Formats one point's data part for the XML files: REGULAR gives the X value in the first
        /// format, DITHER_R one value in the second format, DITHER_IQ both values joined by a
        /// semicolon. Any other kind gives an empty string, so the Point element holds the stimulus
        /// followed by a lone semicolon. The semicolon is the separator the readers split on.
        /// </summary>
        public string buildtracedata(GraphTypeEnum gt, Single real, Single imag)
        {
            graphdetails gd = new graphdetails(gt, 0);
            String firstformat, secondformat;
            firstformat = gd.firstformat;
            secondformat = gd.secondformat;
            string returnValueString = "";
            string real_imag_string = "";
            switch (gd.dither)
            {
                case GraphDither.GD_REGULAR:
                        returnValueString = String.Format(firstformat, real);                    
                    break;
                case GraphDither.GD_DITHER_R:
                        // The one value of a second-column format (phase, group delay, imaginary) is the
                        // readout's upper (real-list) value.
                        returnValueString = String.Format(secondformat, real);
                    break;
                case GraphDither.GD_DITHER_IQ:
                        returnValueString = String.Format(firstformat, real);
                        real_imag_string = String.Format(secondformat, imag);                    
                    returnValueString = returnValueString + ";" + real_imag_string;
                    break;
            }
            return returnValueString;
        }

        /// <summary>
        /// Builds out the column description for the data file.  This value will be before the
        /// data itself.
        /// </summary>
        /// <param name="type">The graph type to parse for </param>
        /// <param name="isPowerSweep">Whether the stimulus is power instead of frequency</param>
        /// <returns>The formatted string which has the data</returns>
        private string GetFormatData(GraphTypeEnum type, Boolean isPowerSweep)
        {
            // Builds the XML comment that labels the Values columns: a stimulus label followed by
            // the graph type's column names, e.g. a log magnitude graph in frequency mode gives
            // Freq(GHz);Log Mag. Graph types not listed leave only the stimulus label.
            string dataString="Freq(GHz);";

            if (isPowerSweep)
            {
                dataString = "Power(DBm)";
            }

            switch (type)
            {
                case GraphTypeEnum.GRAPH_IS_AM_AM:
                    dataString = dataString + "Am Am";
                    break;
                case GraphTypeEnum.GRAPH_IS_AM_PM:
                    dataString = dataString + "Am Pm";
                    break;
                case GraphTypeEnum.GRAPH_IS_GROUPDELAY:
                    dataString = dataString + "Group Delay";
                    break;
                case GraphTypeEnum.GRAPH_IS_INVERSEGAMMA:
                    dataString = dataString + "Imaginary";
                    break;
                case GraphTypeEnum.GRAPH_IS_INVERSE_SMITH:
                    dataString = dataString + "Imaginary";
                    break;
                case GraphTypeEnum.GRAPH_IS_INVERSE_SMITH_ADMITTANCE:
                    dataString = dataString + "Magnitude";
                    break;
                case GraphTypeEnum.GRAPH_IS_INVERSE_SMITH_IMPEDANCE:
                    dataString = dataString + "Real";
                    break;
                case GraphTypeEnum.GRAPH_IS_INVERSE_SMITH_IMPEDANCE_COMPACT:
                    dataString = dataString + "Real;Imag";
                    break;
                case GraphTypeEnum.GRAPH_IS_LINEAR_BOTH_IQ:
                    dataString = dataString + "Real;Imag";
                    break;

                case GraphTypeEnum.GRAPH_IS_LINEAR_IQ:
                    dataString = dataString + "Real; Imag";
                    break;
                case GraphTypeEnum.GRAPH_IS_LINEAR_MAGNITUDE:
                    dataString = dataString + "Linear Mag";
                    break;

                // Several graph types share one label set, as SWR and polar coordinate are
                // labelled with linear magnitude and phase here.
                case GraphTypeEnum.GRAPH_IS_LINEAR_MAGNITUDE_AND_PHASE:
                case GraphTypeEnum.GRAPH_IS_SWR:
                case GraphTypeEnum.GRAPH_IS_POLARCOORDINATE:
                    dataString = dataString + "Linear Mag; Phase(Deg)";
                    break;

                case GraphTypeEnum.GRAPH_IS_LOGRITHMIC_MAGNITUDE:
                    dataString = dataString + "Log Mag";
                    break;
                case GraphTypeEnum.GRAPH_IS_LOGRITHMIC_MAGNITUDE_AND_PHASE:
                case GraphTypeEnum.GRAPH_IS_INVERSE_SMITH_ADMITTANCE_PHASE:
                case GraphTypeEnum.GRAPH_IS_INVERSE_SMITH_POLAR:
                    dataString = dataString + "Log Mag; Phase(Deg)";
                    break;
                case GraphTypeEnum.GRAPH_IS_MEMORY_NOLOSS_INVERSE_SMITH_COMPACT:
                case GraphTypeEnum.GRAPH_IS_MEMORY_NOLOSS_SMITH_COMPACT:
                    dataString = dataString + "Real; Imag";
                    break; 
                case GraphTypeEnum.GRAPH_IS_PHASE:
                    dataString = dataString + "Phase (Deg)";
                    break;
                case GraphTypeEnum.GRAPH_IS_POWER_IN:
                    dataString = dataString + "Power-In";
                    break;
                case GraphTypeEnum.GRAPH_IS_POWER_OUT:
                    dataString = dataString + "Power-Out";
                    break;
                case GraphTypeEnum.GRAPH_IS_REAL:
                    dataString = dataString + "Real";
                    break;
                case GraphTypeEnum.GRAPH_IS_SMITH:
                case GraphTypeEnum.GRAPH_IS_INVERSE_SMITH_ADMITTANCE_COMPACT:
                case GraphTypeEnum.GRAPH_IS_SMITH_ADMITTANCE:
                    dataString = dataString + "Real; Imag";
                    break;
                case GraphTypeEnum.GRAPH_IS_SMITH_ADMITTANCE_POLAR:
                    dataString = dataString + "Conductance; Susceptance";
                    break;
                case GraphTypeEnum.GRAPH_IS_SMITH_IMPEDANCE:
                    dataString = dataString + "Resistance; Reactance";
                    break;
                case GraphTypeEnum.GRAPH_IS_SMITH_POLAR:
                    dataString = dataString + "Real; Imag";
                    break;
            }
            return dataString;
        }
        
        /// <summary>
        /// Writes the header and trace data to file stream in unfomatted form
        /// </summary>
        /// <param name="w"></param>
        /// <param name="txtformat"></param>
        /// <param name="isMemory"></param>
        /// <returns></returns>
        private Boolean WriteUnFormattedDataContentToFile(XmlTextWriter w, TXTformat txtformat, Boolean isMemory)
        {
            Boolean isSuccessful = true;

            ChannelEnum ZChannelEnum = parent.ActionClass.ChannelNumber;
            ApplicationEnum ZApplicationEnum = parent.ActionClass.AppName;
            List<Int32> ZNMathList = ChannelComponents.FrequencyIndexes;
            // Unlike the text writer, this uses the full frequency list and picks each point's
            // entry through FrequencyIndexes, e.g. point 0 prints FreqList[FrequencyIndexes[0]] in
            // GHz.
            List<double> ZNList = ChannelComponents.FrequencySweep.FreqList;
            Boolean ZBool2 = ChannelComponents.TrCalibrator.CalStatus;
            CalType ZCalType = ChannelComponents.TrCalibrator.CalType;
            Boolean ZBool3 = Averaging.AveragingIsOn;
            AveragingTypeEnum ZAveragingTypeEnum = Averaging.Type;
            Int32 ZInt12 = Averaging.AveragingFactor;
            Int32 ZInt13 = Averaging.AveragingSweepCount;
            IFBWEnum ZIFBWEnum = ChannelComponents.ApplicationConfiguration.IFBW;
            // Point count is the displayed point count for trace data, or the trace's
            // MemoryTraceNumPoint for memory; it is also written as NumPoints, which the parser
            // later trusts for how many points to read.
            Int32 ZInt52 = (int)ChannelComponents.ChannelData.DisplayNumPoints;

            if (isMemory)
                ZInt52 = Parent.MemoryTraceNumPoint;

            String xString;
            Boolean ZBool38 = ChannelComponents.ApplicationConfiguration.IsPowerSweepMode;
            Single fTraceGetX, fTraceGetY;
            Boolean ZBool50 = Parent.TimeDomainOptionsAvailable;
            Double ZDouble21 = ChannelComponents.ReferencePlane.DielectricVal;
            Double ZDouble32 = 2.99792458e+08 / Math.Sqrt((double)ZDouble21);

            // Layout: DataFile with TypeSaved and NumPoints attributes, optional header comments,
            // then Values holding a column comment and one Point_N element per point. The
            // indentation mirrors the element nesting.
            w.WriteStartElement("DataFile");
                w.WriteStartAttribute("TypeSaved");
                if (isMemory)
                    w.WriteValue("UnFormattedMemory");
                else
                    w.WriteValue("UnFormattedData");
                w.WriteEndAttribute();
                w.WriteStartAttribute("NumPoints");
                w.WriteValue(ZInt52);
                w.WriteEndAttribute();
                if (SysCtrl.IncludeOptionalHeaderForDataFile)
                {
                    CreateOptionalHeader(w, 0, ZBool50, false);
                }
                w.WriteStartElement("Values");
                    // Unformatted data is labelled and formatted as GRAPH_IS_SMITH whatever the
                    // trace's graph type, so the column comment reads Real; Imag and
                    // ParseUnFormattedDataFile reads fields 1 and 2 of every point.
                    w.WriteComment(GetFormatData(GraphTypeEnum.GRAPH_IS_SMITH, ZBool38));

                    PowerSweepPortPower powerSweepPortPower = null;
                    List<float> list1 = null;
                    // The power list is fetched once before the loop, and only in power-sweep
                    // mode; otherwise list1 stays null and the loop never indexes it.
                    if (ZBool38)
                    {
                        powerSweepPortPower = (PowerSweepPortPower)GetAppropriatePowerSweepPort; 
                        list1 = powerSweepPortPower.EffPowerListDisplay;
                    }
                    Int32 index = 0;
                    while (index < ZInt52)
                    {
                        // Unformatted rows keep the frequency or power stimulus even when a
                        // time-domain transform is applied; only the formatted writer substitutes
                        // time or distance.
                        if (ZBool38)
                            xString = String.Format("{0,0:F6}",list1[index]);
                        else
                            xString = String.Format("{0,0:F9}",ZNList[ZNMathList[(int) index]]/1000000000.0);

                        // Trace data comes from InOutDataAfterMFGC when parent.MFGC is set and on,
                        // otherwise from the calibrated-data buffer; memory data comes from the
                        // raw memory buffer. Each source entry is complex and is split into its
                        // real and imaginary parts.
                        if (!isMemory)
                        {
                            if (parent.MFGC != null && parent.MFGC.IsOn)
                            {
                                fTraceGetX = parent.InOutDataAfterMFGC[index].Real;
                                fTraceGetY = parent.InOutDataAfterMFGC[index].Imag;
                            }
                            else
                            {
                                fTraceGetX = parent.TraceBuffers[TraceDataBuffEnum.TraceDataBuffEnumCalibratedData][index].Real;
                                fTraceGetY = parent.TraceBuffers[TraceDataBuffEnum.TraceDataBuffEnumCalibratedData][index].Imag;
                            }
                        }
                        else
                        {
                            fTraceGetX = parent.MemoryRawBuf[index].Real;
                            fTraceGetY = parent.MemoryRawBuf[index].Imag;
                        }

                        // Point text is the stimulus and data joined by semicolons; element names
                        // count from 1, e.g. the third point is Point_3.
                        String tstring = xString + ";"
                            + buildtracedata(GraphTypeEnum.GRAPH_IS_SMITH, fTraceGetX, fTraceGetY);


                        XMLHelper.WriteXMLElementString("Point_" + (index + 1).ToString(), tstring, w);
                        index++;
                    }
                 // The first WriteEndElement closes Values and the second closes DataFile; the
                 // caller then ends the document and flushes.
                 w.WriteEndElement();
            w.WriteEndElement();

            // isSuccessful is never changed, so this returns true; failures reach the Generate
            // methods as exceptions.
            return isSuccessful;
        }

        /// <summary>
        /// Check if the current graph type in question is a Smith chart type.
        /// </summary>
        /// <param name="type">The graph type to check</param>
        /// <returns>True if it is smith, false otherwise.</returns>
        private Boolean IsSmith(GraphTypeEnum type)
        {
            // Returns true for the eight graph types listed below and false for every other type.
            Boolean result = false;
            switch (type)
            {
                case GraphTypeEnum.GRAPH_IS_SWR:
                case GraphTypeEnum.GRAPH_IS_INVERSE_SMITH_ADMITTANCE_PHASE:
                case GraphTypeEnum.GRAPH_IS_INVERSE_SMITH_ADMITTANCE_COMPACT:
                case GraphTypeEnum.GRAPH_IS_SMITH_ADMITTANCE_POLAR:
                case GraphTypeEnum.GRAPH_IS_POLARCOORDINATE:
                case GraphTypeEnum.GRAPH_IS_INVERSE_SMITH_POLAR:
                case GraphTypeEnum.GRAPH_IS_SMITH_ADMITTANCE:
                case GraphTypeEnum.GRAPH_IS_SMITH_IMPEDANCE:
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Writes the header and trace data to file stream in formatted form
        /// </summary>
        /// <param name="w"></param>
        /// <param name="txtformat"></param>
        /// <param name="isMemory"></param>
        /// <returns></returns>
        private Boolean WriteFormattedDataContentToFile(XmlTextWriter w, TXTformat txtformat, Boolean isMemory)
        {
            Boolean isSuccessful = true;

            ChannelEnum ZChannelEnum = parent.ActionClass.ChannelNumber;
            ApplicationEnum ZApplicationEnum = parent.ActionClass.AppName;
            List<Int32> ZNMathList = ChannelComponents.FrequencyIndexes;
            List<double> ZNList = ChannelComponents.FrequencySweep.FreqList;
            Boolean ZBool2 = ChannelComponents.TrCalibrator.CalStatus;
            CalType ZCalType = ChannelComponents.TrCalibrator.CalType;
            Boolean ZBool3 = Averaging.AveragingIsOn;
            AveragingTypeEnum ZAveragingTypeEnum = Averaging.Type;
            Int32 ZInt12 = Averaging.AveragingFactor;
            Int32 ZInt13 = Averaging.AveragingSweepCount;
            IFBWEnum ZIFBWEnum = ChannelComponents.ApplicationConfiguration.IFBW;
            // For memory the count is the memory data's own point count, written into NumPoints so
            // the parser reads back the same number of points.
            Int32 ZInt52 = (int)ChannelComponents.ChannelData.DisplayNumPoints;

            if (isMemory)
                ZInt52 = Parent.MemoryData.NumPoints;

            Int32 tracenum = 0;
            String xString;
            Boolean ZBool38 = ChannelComponents.ApplicationConfiguration.IsPowerSweepMode;
            Single fTraceGetX =0,fTraceGetY=0;
            Boolean ZBool50 = Parent.TimeDomainOptionsAvailable;
            Double ZDouble21 = ChannelComponents.ReferencePlane.DielectricVal;
            Double ZDouble32 = 2.99792458e+08 / Math.Sqrt((double)ZDouble21);
            
            w.WriteStartElement("DataFile");
                w.WriteStartAttribute("TypeSaved");
                if (isMemory)
                    w.WriteValue("FormattedMemory");
                else
                    w.WriteValue("FormattedData");
                w.WriteEndAttribute();
                // The graph type is stored by name from GraphTypeString, indexed by the enum
                // value; ParseFormattedDataFile recovers the type by searching that array for this
                // name.
                w.WriteStartAttribute("Graphtype");
                w.WriteValue(GraphTypeString[(Int32)Parent.GraphType]);
                w.WriteEndAttribute();
                w.WriteStartAttribute("NumPoints");
                w.WriteValue(ZInt52);
                w.WriteEndAttribute();
                if (SysCtrl.IncludeOptionalHeaderForDataFile)
                {
                    CreateOptionalHeader(w, 0, ZBool50,true);
                }
                w.WriteStartElement("Values");
                // The column comment follows the trace's actual graph type, unlike the unformatted
                // writer, which always labels real and imaginary columns.
                w.WriteComment(GetFormatData(Parent.GraphType, ZBool38));

                PowerSweepPortPower powerSweepPortPower = null;
                List<float> list1 = null;
                if (ZBool38)
                {
                    powerSweepPortPower = (PowerSweepPortPower)GetAppropriatePowerSweepPort;
                    list1 = powerSweepPortPower.EffPowerListDisplay;
                }

                while (tracenum < ZInt52)
                {
                    if (ZBool38)
                        xString = String.Format("{0,0:F6}", list1[tracenum]);
                    else
                        xString = String.Format("{0,0:F9}", ZNList[ZNMathList[(int)tracenum]] / 1000000000.0);

                    // As in the text writer, an applied non-reflection transform replaces the
                    // stimulus with time in seconds, or distance through the propagation speed, in
                    // E6 notation.
                    if (ZBool50)
                    {
                        ITimeDomain itd = parent.TimeDomain; 
                        if (itd.IsApply && itd.DomainType != TDModeEnum.TDModeReflection)
                        {
                            if (itd.DisplayUnitType == TDDisplayUnitEnum.TDDUnitDistance)
                                xString = String.Format("{0,0:E6}", ZDouble32 * itd.RangeSetup.TimeList[tracenum]);
                            else
                                xString = String.Format("{0,0:E6}", itd.RangeSetup.TimeList[tracenum]);
                        }
                    }

                    // The point index goes in as a float by reference; the X and Y that
                    // GetMrkrValue leaves in fTraceGetX and fTraceGetY are what get formatted for
                    // this point, taken from memory when isMemory is set.
                    Single tracenumChar = (Single)tracenum;
                    parent.GraphTypeConversion.GetMrkrValue(ref tracenumChar, ref fTraceGetX, ref fTraceGetY,isMemory);

                    // Data is formatted with the trace's own graph type, so one or two data fields
                    // follow the stimulus depending on that type.
                    String tstring = xString + ";"
                        + buildtracedata(parent.GraphType, fTraceGetX, fTraceGetY);
                    XMLHelper.WriteXMLElementString("Point_" + (tracenum + 1).ToString(), tstring, w);
                    tracenum++;
                }
                // Closes Values, then DataFile, in the same order as the unformatted writer.
                w.WriteEndElement();
                w.WriteEndElement();

            return isSuccessful;
        }       

        /// <summary>
        /// Generate the unformatted trace data to save
        /// </summary>
        /// <param name="pathName"></param>
        /// <param name="txtformat"></param>
        /// <param name="isMemory"></param>
        /// <returns></returns>
        private Boolean GenerateUnFormattedDataToSave(String pathName, TXTformat txtformat, Boolean isMemory)
        {
            // Creates the XML file, writes its content, ends the document and flushes; the finally
            // block closes the writer on success and on failure, and w stays null when creation
            // itself throws.
            Boolean isSuccessful = true;
            XmlTextWriter w = null;            
            try
            {
                w = XMLHelper.CreateXMLFile(pathName);
                WriteUnFormattedDataContentToFile(w, txtformat, isMemory);
                w.WriteEndDocument();
                w.Flush();                
            }
            catch (VNASystemException vex)
            {
                isSuccessful = false;
                // VNASystemException is passed up to the caller. Any other failure is logged and
                // then passed up as well.
                throw vex;                
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GenerateUnFormattedDataToSave.", ex);
                isSuccessful = false;
                throw;
            }
            finally
            {
                if (w != null)
                    w.Close();
            }
            // Every failure path rethrows, so a value returned from here is always true.
            return isSuccessful;
        }

        /// <summary>
        /// Generate the formatted trace data to save
        /// </summary>
        /// <param name="pathName"></param>
        /// <param name="txtformat"></param>
        /// <param name="isMemory"></param>
        /// <returns></returns>
        private Boolean GenerateFormattedDataToSave(String pathName, TXTformat txtformat, Boolean isMemory)
        {
            // Same sequence as the unformatted generator with the formatted content writer: a
            // VNASystemException passes up unlogged, while any other exception is logged and
            // rethrown.
            Boolean isSuccessful = true;
            XmlTextWriter w = null;
            try
            {
                w = XMLHelper.CreateXMLFile(pathName);
                WriteFormattedDataContentToFile(w, txtformat, isMemory);
                w.WriteEndDocument();
                w.Flush();
            }
            catch(VNASystemException vex)
            {
                isSuccessful = false;
                throw vex;                
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GenerateFormattedDataToSave.", ex);
                isSuccessful = false;
                throw;
            }
            finally
            {
                if (w != null)
                    w.Close();
            }
            return isSuccessful;
        }        

        /// <summary>
        /// Generate formatted trace data file
        /// </summary>
        /// <param name="pathName"></param>
        /// <param name="txFormat"></param>
        /// <param name="isMemory"></param>
        internal void GenerateTraceFormattedDataFile(String pathName, TXTformat txFormat, Boolean isMemory)
        {
            // The success flag is discarded; failures reach the caller only as exceptions.
            GenerateFormattedDataToSave(pathName, txFormat, isMemory);
        }


        /// <summary>
        /// Generate unformatted trace data file
        /// </summary>
        /// <param name="pathName"></param>
        /// <param name="txFormat"></param>
        /// <param name="isMemory"></param>
        internal void GenerateTraceUnFormattedDataFile(String pathName, TXTformat txFormat, Boolean isMemory)
        {
            // As with the formatted variant, the result is discarded and failures arrive as
            // exceptions.
            GenerateUnFormattedDataToSave(pathName, txFormat, isMemory);
        }

        /// <summary>
        /// Read a single value per point.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="val"></param>
        /// <param name="numPoints"></param>
        /// <returns></returns>
        private Boolean ReadValuesSingle(XmlTextReader r, List<float> val, Int32 numPoints)
        {
            // Reads forward from the Values start element until numPoints Point_ elements are
            // taken, an end element is met, or the input runs out. Each Point_ text is split on
            // semicolons and field 1, the value after the stimulus, is converted and appended,
            // e.g. 1.500000000;-3.25 adds -3.25.
            Boolean isSuccessful = true;
            String attrVal = "";
            Boolean reachedEnd = false;
            Int32 ix = 0;

            try
            {
                // Reading stops once the file's NumPoints is reached, even if more Point_ elements
                // follow.
                while (!reachedEnd && ix < numPoints)
                {
                    // Running out of input before numPoints values returns false, with the values
                    // read so far left in the list.
                    if (!r.Read())
                    {
                        isSuccessful = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            attrVal = r.Name;
                            // Contains rather than equality accepts any element name holding
                            // Point_; other elements are passed over without reading a value.
                            if (attrVal.Contains("Point_"))
                            {
                                string nextPointValues = r.ReadElementContentAsString();
                                string[] valueAr = nextPointValues.Split(';');
                                val.Add(System.Convert.ToSingle(valueAr[1]));
                                ix++;
                            }
                            break;
                        // The first end element met outside a Point_ element, normally the closing
                        // Values tag, ends the read; ReadElementContentAsString consumes each
                        // Point_ end tag itself, so those do not stop the loop.
                        case XmlNodeType.EndElement:
                            reachedEnd = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Conversion and indexing errors, e.g. a point with no second field, are logged
                // and reported as false rather than thrown.
                isSuccessful = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcPowerCalBandElement of AlcCal.cs", ex);
            }
            return isSuccessful;
        }

        /// <summary>
        /// Read both real and imag values.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="realVal"></param>
        /// <param name="imagVal"></param>
        /// <param name="numPoints"></param>
        /// <returns></returns>
        private Boolean ReadValuesBoth(XmlTextReader r,List<float> realVal,List<float> imagVal, Int32 numPoints)
        {
            // Same loop as ReadValuesSingle, but each Point_ must carry at least three fields:
            // field 1 goes to realVal and field 2 to imagVal, e.g. 1.500000000;0.25;-0.5 adds 0.25
            // and -0.5.
            Boolean isSuccessful = true;
            String attrVal = "";
            Boolean reachedEnd = false;
            Int32 ix = 0;

            try
            {
                while (!reachedEnd && ix < numPoints)
                {
                    if (!r.Read())
                    {
                        isSuccessful = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            attrVal = r.Name;
                            if (attrVal.Contains("Point_"))
                            {    
                                string nextPointValues= r.ReadElementContentAsString();                                
                                string[] valueAr=nextPointValues.Split(';');
                                realVal.Add(System.Convert.ToSingle(valueAr[1]));
                                // A point with only two fields adds its real value before this
                                // index fails, leaving realVal one entry longer than imagVal when
                                // the error is logged.
                                imagVal.Add(System.Convert.ToSingle(valueAr[2]));
                                ix++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            reachedEnd = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                isSuccessful = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcPowerCalBandElement of AlcCal.cs", ex);
            }
            return isSuccessful;
        }

        /// <summary>
        /// Parse unformatted data to be displayed on the trace page
        /// </summary>
        /// <param name="pathName"></param>
        /// <param name="isIntoMemory"></param>
        /// <returns></returns>
        internal Boolean ParseUnFormattedDataFile(String pathName, Boolean isIntoMemory)
        {
            Int32 numPointsToRead = 0;
            Boolean isSuccessful = true;
            // One less than the index count, which holds one entry past the last point; it caps
            // the points loaded into the trace at the channel's point count.
            Int32 maxFreqIndexes = ChannelComponents.FrequencyIndexes.Count - 1;

            try
            {
                List<Single> realValues = null;
                List<Single> imagValues = null;

                // The using block disposes the reader once the values are read, before the trace
                // is updated.
                using (XmlTextReader reader = new XmlTextReader(pathName))
                {
                    // Clearing XmlResolver stops the reader from resolving external resources,
                    // such as a DTD, while the file is read.
                    reader.XmlResolver = null;
                    reader.ReadToFollowing("DataFile");
                    // NumPoints comes from the DataFile attribute written by the generator; a
                    // missing attribute gives null, which Convert.ToInt32 turns into 0, so no
                    // values are read.
                    numPointsToRead = System.Convert.ToInt32(reader.GetAttribute("NumPoints"));
                    
                    if (isIntoMemory)
                        maxFreqIndexes = numPointsToRead;

                    reader.ReadToFollowing("Values");
                    realValues = new List<Single>();
                    imagValues = new List<Single>();
                    // All NumPoints values are read even when the trace can take fewer; only
                    // actualNumPointsToRead of them are used downstream. The returned flag is not
                    // checked, so a short file simply yields shorter lists.
                    ReadValuesBoth(reader, realValues, imagValues, numPointsToRead);        
                    
                }
                // The trace case caps the count at FrequencyIndexes.Count - 1, the channel's point
                // count, so a file of that many points loads all of them. In the memory case the
                // cap equals NumPoints, so NumPoints is used as it stands.
                Int32 actualNumPointsToRead = maxFreqIndexes; 
                if (numPointsToRead > maxFreqIndexes)
                {
                    actualNumPointsToRead = maxFreqIndexes; 
                }
                else
                {
                    actualNumPointsToRead = numPointsToRead;
                }
                // Memory loads go to the raw memory data and trace loads replace the trace data;
                // both receive the full lists plus the count to use.
                if (isIntoMemory)
                {
                    parent.SetMemoryRawData(realValues,imagValues, actualNumPointsToRead);
                }
                else
                {
                    Parent.SetTraceData(realValues,imagValues,actualNumPointsToRead);
                }
               
            }
            catch (VNASystemException rsExc)
            {
                // VNASystemException passes up unlogged; any other exception is logged and
                // rethrown, so the false set in that branch is never returned.
                throw rsExc;
            }
            catch (Exception ex)
            {
                isSuccessful = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AlcCal.cs", ex);
                throw;
            }            
            return isSuccessful;
        }

        /// <summary>
        /// Parse formatted data to display on the trace page
        /// </summary>
        /// <param name="pathName"></param>
        /// <param name="isIntoMemory"></param>
        /// <returns></returns>
        internal Boolean ParseFormattedDataFile(String pathName, Boolean isIntoMemory)
        {
            
            GraphTypeEnum graphtype = GraphTypeEnum.GRAPH_IS_LOGRITHMIC_MAGNITUDE;
            Int32 numPointsToRead = 0;
            Boolean isSuccessful = true;
            DataUsage graphsDataUsage = DataUsage.GraphUsesBothData;
            // Same cap as the unformatted parser: one less than the frequency index count for
            // trace loads, replaced by the file's NumPoints for memory loads.
            Int32 maxFreqIndexes = ChannelComponents.FrequencyIndexes.Count - 1;
            
            try
            {
                List<Single> realValues = null;
                List<Single> imagValues = null;

                using (XmlTextReader reader = new XmlTextReader(pathName))
                {
                    reader.XmlResolver = null;
                    reader.ReadToFollowing("DataFile");
                    string gt =reader.GetAttribute("Graphtype");
                    int i;
                    // Linear search of GraphTypeString for the file's Graphtype name; the matching
                    // index is the enum value. A name that matches no entry, or a missing
                    // attribute, leaves i at the array length, one past the largest enum value.
                    for (i = 0; i < GraphTypeString.Length; i++)
                    {
                        if (GraphTypeString[i].CompareTo(gt) == 0)
                        {
                            break;
                        }
                    }
                    graphtype = (GraphTypeEnum)i;
                    numPointsToRead = System.Convert.ToInt32(reader.GetAttribute("NumPoints"));
                    
                    if (isIntoMemory)
                        maxFreqIndexes = numPointsToRead; 

                    reader.ReadToFollowing("Values");
                    // The graph type's data usage decides the values per point: both lists for
                    // two-value types, otherwise one list with the other left null and passed on
                    // as null. A usage not listed reads nothing and leaves both lists null.
                    graphsDataUsage = HelperFunctions.GetDataUsagePerGraphType(graphtype);

                    switch (graphsDataUsage)
                    {
                        case DataUsage.GraphUsesBothData:
                            realValues = new List<Single>();
                            imagValues = new List<Single>();
                            ReadValuesBoth(reader, realValues, imagValues, numPointsToRead);
                            break;
                        case DataUsage.GraphUsesRealData:
                            realValues = new List<Single>();
                            ReadValuesSingle(reader, realValues, numPointsToRead);
                            break;
                        case DataUsage.GraphUsesImagData:
                            imagValues = new List<Single>();
                            ReadValuesSingle(reader, imagValues, numPointsToRead);
                            break;
                    }                                      
                }
                Int32 actualNumPointsToRead = maxFreqIndexes;
                if (numPointsToRead > maxFreqIndexes)
                {
                    actualNumPointsToRead = maxFreqIndexes; 
                }
                else
                {
                    actualNumPointsToRead = numPointsToRead;
                }
                // The trace's graph type is switched to the file's before the channel commit and
                // before the values are stored.
                Parent.GraphType = graphtype;
                
                // Master Trace's do not call ActionClass.ForceCommit in ForceCommit. so, the following code is required
                ((SystemControl)SysCtrl).ForceCommit(Parent.ActionClass.ChannelNumber);
                                
                if (isIntoMemory)
                {
                    // Memory loads store the values straight into the memory final data together
                    // with their data usage.
                    parent.SetMemoryFinalData(realValues, imagValues, actualNumPointsToRead, graphsDataUsage);
                    // This will force a recalc of byte the display list the next time a display occurs
                    List<FloatComplex> zo = parent.MemoryBuffers[TraceMemoryBuffEnum.TraceMemoryBuffEnumMemoryInOutTL50CalData_ZO];
                    if (zo.Count > 0)
                    {                        
                        zo.RemoveRange(0, zo.Count);
                    }
                }
                else
                {
                    // Trace loads go through the trace's graph-type conversion object, which
                    // receives the same lists, count and data usage.
                    Parent.GraphTypeConversion.SetFinalData(realValues, imagValues, actualNumPointsToRead, graphsDataUsage);
                }
            }
            catch (VNASystemException rsExc)
            {
                // Error handling matches the unformatted parser: system exceptions pass up
                // unlogged, others are logged and rethrown.
                throw rsExc;
            }
            catch (Exception ex)
            {
                isSuccessful = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AlcCal.cs", ex);
                throw;
            }
            return isSuccessful;
        }

        #endregion
    }
}
