/*
 * Builds the text shown for one marker: a position readout chosen by marker type, and upper and
 * lower value readouts formatted with units picked from the trace's graph type. The constructor
 * caches the channel/trace, marker number and delta-reference prefixes once from the parent
 * marker. MarkerReadoutString and TableReadoutString are computed on every read from the parent
 * marker's live state. TableReadoutString only reads the upper and lower strings, so
 * UpdateReadoutString must run first to refresh them; until then they are empty. In delta mode,
 * every marker except the reference marker shows delta values instead of its own.
 */
using System.Xml.Serialization;

using System;
using ObneTec;
using ObneTec.Utilities;

namespace VallaLio.Impl
{
    /// <summary>
    /// Used by marker writable control to display Marker Readouts
    /// </summary>
    internal class MarkerDisplayInfo : IMarkerDisplayInfo
    {
        /// <summary>
        /// Used by MarkerTableSetup to display Chan and Trace Column Info
        /// </summary>
        private string chanTraceString = "";
        /// <summary>
        /// String representing active flag (> or blank) and Marker number and semi-colon
        /// “> 1:”
        /// </summary>
        private string mrkrNumString = "";
        /// <summary>
        /// Upper Marker Readout String for Marker and MarkerTable
        /// </summary>
        private string upperMrkReadout = "";
        /// <summary>
        /// Lower Marker Readout String for Marker and MarkerTable
        /// </summary>
        private string lowerMrkReadout = "";
        /// <summary>
        /// String representing active flag (> or blank) and Marker number and semi-colon
        /// “> 1-R :”
        /// </summary>
        private string refMrkrNumString = "";

        /// <summary>
        /// Reference to parent marker
        /// </summary>
        private IIMarker parentMarker;
        /// <summary>
        /// Internal Parent Marker Reference
        /// </summary>
        internal IIMarker ParentMrkr
        {
            get { return parentMarker; }
            // Replacing the parent does not rebuild the prefix strings cached by the constructor;
            // they keep the old marker's number and trace.
            set { parentMarker = value; }
        }

        /// <summary>
        /// NIVNA Model Used
        /// </summary>
        private MTEnum.NIVNAModel m_NIVNAModel;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        public MarkerDisplayInfo(IIMarker parent, MTEnum.NIVNAModel enumNIVNAModel)
        {
            // The parent must be set before the lines below, because they read its trace and
            // marker number through ParentMrkr.
            ParentMrkr = parent;
            m_NIVNAModel = enumNIVNAModel;

            // For any other model value, chanTraceString stays empty, so table rows start with
            // just the separator space.
            if (m_NIVNAModel == MTEnum.NIVNAModel.NIVNAInt ||
                m_NIVNAModel == MTEnum.NIVNAModel.NIVNAExt)
            {
                // Trace number plus one trailing space, e.g. trace 2 gives "2 ".
                chanTraceString = ParentMrkr.Parent.TraceNum.ToString() + " ";
            }

            // Formatted once and shared by both prefixes, so the plain and delta-reference forms
            // always show the same marker number.
            string mkrNumString = HelperFunctions.GetMarkerNumString(ParentMrkr.MarkerNum);
            mrkrNumString = mkrNumString + " :   ";
            // If the helper returned "1", the two prefixes would be "1 :   " and "1-R :  ".
            refMrkrNumString = mkrNumString + "-R :  ";
        }

        /// <summary>
        /// Property used to determine whether or not the CW Mode is Active
        /// </summary>
        private bool CwMode
        {
            get
            {
                return ParentMrkr.Parent.ParentTrace.ActionClass.ChannelComponents.CwMode.IsCwOn;
            }
        }

        /// <summary>
        /// Marker Readout string. If active marker, starts with “>”, otherwise blank
        /// </summary>
        public string MarkerReadoutString
        {
            get
            {
                // Inactive markers get two spaces and the active marker gets ">";
                // MarkerReadoutString puts this in front of the cached prefix.
                string str = "  ";
                if (ParentMrkr.IsActive)
                {
                    str = ">";
                }

                // While the system is initializing, only the flag and marker number are returned
                // and PositionReadout is not read.
                if (ParentMrkr.SysCtrl.InitializationPhase)
                {
                    return str + mrkrNumString;
                }
                else if (ParentMrkr.Parent.DeltaRefMarker.IsOn && ParentMrkr.MarkerNum != MTEnum.MarkerEnum.RefMarker)
                {
                    // Delta-reference form: with marker 1 active, delta on and GetMarkerNumString
                    // returning "1", this gives ">1-R :  " followed by the position text.
                    return str + refMrkrNumString + PositionReadout;
                }
                else
                {
                    // Reached when delta is off or when this is the reference marker itself, which
                    // never gets the "-R" form.
                    return str + mrkrNumString + PositionReadout;
                }
            }
        }

        /// <summary>
        /// Readout string for a marker table row: channel/trace, response parameter,
        /// marker readout and the value readout(s) for the graph type
        /// </summary>
        public string TableReadoutString
        {
            get
            {
                MTEnum.GraphTypeEnum graphType = ParentMrkr.Parent.ParentTrace.GraphType;
                // Joins the channel/trace string, the response parameter name and the full marker
                // readout with single spaces, plus a trailing space before the values.
                string prefix = ChanTraceString + " " +
                    ParentMrkr.Parent.ParentTrace.Response.ParamName.ToString() + " " +
                    MarkerReadoutString + " ";

                // A rectangular graph shows a single value, so only one of the two cached readouts
                // is appended.
                if (HelperFunctions.GetGraphTypeGroup(graphType) == MTEnum.GraphTypeGroup.Rectangular)
                {
                    // The helper decides from the graph type whether the upper or the lower cached
                    // string is the one shown.
                    if (HelperFunctions.CheckIfUseUpperPerRectGraphType(graphType))
                    {
                        return prefix + UpperReadoutString;
                    }
                    return prefix + LowerReadoutString;
                }

                // All other graph groups show both cached values separated by a comma, e.g. prefix
                // + "upper,lower".
                return prefix + UpperReadoutString + "," + LowerReadoutString;
            }
        }

        /// <summary>
        /// Terminator Type for the Marker
        /// </summary>
        /// <returns></returns>
        private Terminator.TerminatorType GetAppropriateTerminatorType()
        {
            // Hz is the fallback for marker types the switch does not list, and it is also what is
            // returned if reading the marker type throws before a case runs.
            Terminator.TerminatorType tmType = Terminator.TerminatorType.Hz;
            try
            {
                switch (ParentMrkr.Parent.MarkerType)
                {
                    case MTEnum.MarkerTypeEnum.MarkerTypeCenter:
                    case MTEnum.MarkerTypeEnum.MarkerTypePeak:
                    case MTEnum.MarkerTypeEnum.MarkerTypeTarget:
                    case MTEnum.MarkerTypeEnum.MarkerTypeTrough:
                        {
                            // These four types are shown as point, index or DAC numbers in
                            // PositionReadout, so they get SecondaryParam rather than a physical
                            // unit.
                            tmType = Terminator.TerminatorType.SecondaryParam;
                            break;
                        }
                    case MTEnum.MarkerTypeEnum.MarkerTypeTime:
                        {
                            tmType = Terminator.TerminatorType.Sec;
                            break;
                        }
                    case MTEnum.MarkerTypeEnum.MarkerTypeSourcePower:
                        {
                            tmType = Terminator.TerminatorType.Dbm;
                            break;
                        }
                    case MTEnum.MarkerTypeEnum.MarkerTypeFrequency:
                        {
                            tmType = Terminator.TerminatorType.Hz;
                            break;
                        }
                    case MTEnum.MarkerTypeEnum.MarkerTypeOff:
                        {
                            // With markers off there is no unit to show.
                            tmType = Terminator.TerminatorType.NA;
                            break;
                        }
                }

                return tmType;
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so callers still get a terminator
                // type.
                MtELWrapper.WriteErrorToEventLog("Error in GetAppropriateTerminatorType of MarkerDisplayInfo", e);
                return tmType;
            }
        }

        /// <summary>
        /// Gets the Cable’s Dielectric Value, if not return Air’s Value
        /// </summary>
        /// <returns></returns>
        private double GetDielectric()
        {
            double dielectric = 0;
            // Uses the reference plane's dielectric when the channel has one; otherwise falls back
            // to the fixed constant below.
            if (ParentMrkr.Parent.ParentTrace.ActionClass.ChannelComponents.ReferencePlane != null)
            {
                dielectric = ParentMrkr.Parent.ParentTrace.ActionClass.ChannelComponents.ReferencePlane.DielectricVal;
            }
            else
            {
                dielectric = 1.000649; // Air Dielectric At 23 Deg C, 33% humidity
            }

            return dielectric;
        }
        
        /// <summary>
        /// Converts the time position to a distance in MKS units
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        private double GetAppropriateTimePosition(double position)
        {
            double timePos = position;

            // Converts the time position into a distance, using the dielectric chosen by
            // GetDielectric.
            return UnitConversion.ConvertTimeToDistanceMKS(timePos, GetDielectric());
        }

        /// <summary>
        /// The Marker Position Readout Based on the Marker Type
        /// </summary>
        public string PositionReadout
        {
            get
            {
                // Each case below sets this; a marker type that reaches no case body leaves it
                // empty.
                string readoutValue = "";
                // The raw marker position is the starting value; the Trough, Time and default
                // cases use it unless delta mode replaces it.
                double value = ParentMrkr.GetMarkerPosition;
                switch (ParentMrkr.Parent.MarkerType)
                {
                    case MTEnum.MarkerTypeEnum.MarkerTypeCenter:
                    case MTEnum.MarkerTypeEnum.MarkerTypeTarget:
                        {
                            // Center and Target markers show the data point value instead of the
                            // position, e.g. "Point " followed by the value with two decimals.
                            value = ParentMrkr.MarkerDataPointValue;
                            if (ParentMrkr.Parent.DeltaRefMode &&
                                ParentMrkr.MarkerNum != MTEnum.MarkerEnum.RefMarker)
                            {
                                // Non-reference markers in delta mode show the delta data point
                                // value; the reference marker keeps its own.
                                value = ParentMrkr.DeltaMarkerDataPointValue;
                            }
                            readoutValue = "Point " +
                                UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(value,
                                Terminator.TerminatorType.Unitless, 2);
                            break;
                        }
                    case MTEnum.MarkerTypeEnum.MarkerTypePeak:
                        {
                            // Peak markers pair a display index with a position, and in delta mode
                            // both are swapped together for their delta versions.
                            value = ParentMrkr.MarkerDisplayIndexValue;
                            double pos = ParentMrkr.MarkerPosition;
                            if (ParentMrkr.Parent.DeltaRefMode &&
                                ParentMrkr.MarkerNum != MTEnum.MarkerEnum.RefMarker)
                            {
                                value = ParentMrkr.DeltaMarkerDisplayIndexValue;
                                pos = ParentMrkr.DeltaMarkerPosition;
                            }

                            // When frequency is blanked, the index is still shown but the
                            // frequency after "@" is masked as "XXXX".
                            if (ParentMrkr.SysCtrl.IsBlankFrequency)
                            {
                                readoutValue = "Index " +
                                    UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(value,
                                    Terminator.TerminatorType.Unitless, 2) + "@XXXX";
                            }
                            else
                            {
                                // Index with two decimals, then "@" and the position formatted in
                                // Hz, e.g. "Index 5@" followed by the frequency.
                                readoutValue = "Index " +
                                    UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(value,
                                    Terminator.TerminatorType.Unitless, 2) + "@" +
                                    UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(pos,
                                    Terminator.TerminatorType.Hz);
                            }
                            break;
                        }
                    case MTEnum.MarkerTypeEnum.MarkerTypeTrough:
                        {
                            // Trough markers show the position value, or the delta position for
                            // non-reference markers in delta mode, labelled "Dac".
                            if (ParentMrkr.Parent.DeltaRefMode && 
                                ParentMrkr.MarkerNum != MTEnum.MarkerEnum.RefMarker)
                            {
                                value = ParentMrkr.DeltaMarkerPosition;
                            }
                            readoutValue = "Dac " +
                                UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(value,
                                Terminator.TerminatorType.Unitless, 2);
                            break;
                        }
                    case MTEnum.MarkerTypeEnum.MarkerTypeTime:
                        {
                            if (ParentMrkr.Parent.DeltaRefMode &&
                                ParentMrkr.MarkerNum != MTEnum.MarkerEnum.RefMarker)
                            {
                                value = ParentMrkr.DeltaMarkerPosition;
                            }
                            // The delta swap happens before the conversion, so a delta time is
                            // converted to a delta distance.
                            value = GetAppropriateTimePosition(value);
                            // Formatted as unitless and then suffixed with " m", because the
                            // converted value is a distance in metres.
                            readoutValue = 
                                UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(value, Terminator.TerminatorType.Unitless) + " m";
                            break;
                        }
                    default:
                        {
                            // Covers Frequency, SourcePower, Off and any unlisted type; the unit
                            // comes from GetAppropriateTerminatorType.
                            Terminator.TerminatorType tmType = GetAppropriateTerminatorType();
                            // Blanking only masks readouts whose unit is Hz; for example, a
                            // source-power readout in dBm is still shown.
                            if (ParentMrkr.SysCtrl.IsBlankFrequency &&
                                tmType == Terminator.TerminatorType.Hz)
                            {
                                readoutValue = "XXXX";
                            }
                            else
                            {
                                // The delta swap happens only when the value is not masked.
                                if (ParentMrkr.Parent.DeltaRefMode &&
                                    ParentMrkr.MarkerNum != MTEnum.MarkerEnum.RefMarker)
                                {
                                    value = ParentMrkr.DeltaMarkerPosition;
                                }
                                readoutValue =
                                    UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(value, tmType);
                            }
                            break;
                        }

                }

                return readoutValue;
            }
        }

        /// <summary>
        /// Property so that marker tables can get the upper marker readout string
        /// </summary>
        public string UpperReadoutString
        {
            get { return upperMrkReadout; }
            // Only this assembly sets the readout; UpdateReadoutString is the writer in this
            // class.
            internal set { upperMrkReadout = value; }
        }

        /// <summary>
        /// Property so that marker tables can get the lower marker readout string
        /// </summary>
        public string LowerReadoutString
        {
            get { return lowerMrkReadout; }
            // Only this assembly sets the readout; UpdateReadoutString is the writer in this
            // class.
            internal set { lowerMrkReadout = value; }
        }

        /// <summary>
        /// get and set The Channel And Trace String
        /// </summary>
        public string ChanTraceString
        {
            get { return chanTraceString; }
            // A public setter, so callers can replace the constructor's value; TableReadoutString
            // uses whatever is stored here.
            set { chanTraceString = value; }
        }

        /// <summary>
        /// This function gets the values for the Marker Readout Strings. Called in Marker WritableControl ShowSpecial
        /// </summary>
        public void UpdateReadoutString()
        {
            try
            {

                // These defaults stay in use only where the helpers below do not overwrite them
                // through their ref arguments.
                Terminator.TerminatorType upperTmType = Terminator.TerminatorType.dB;
                Terminator.TerminatorType lowerTmType = Terminator.TerminatorType.Deg;

                MTEnum.GraphTypeEnum graphType = ParentMrkr.Parent.ParentTrace.GraphType;
                bool isDeltaMode = ParentMrkr.Parent.DeltaRefMode;

                float upperVal = ParentMrkr.UpperMarkerValue;
                float lowerVal = ParentMrkr.LowerMarkerValue;

                // The delta values apply to every marker except the reference marker, just as in
                // PositionReadout.
                if (isDeltaMode && 
                    ParentMrkr.MarkerNum != MTEnum.MarkerEnum.RefMarker)
                {
                    upperVal = ParentMrkr.DeltaRefUpperMarkerValue;
                    lowerVal = ParentMrkr.DeltaRefLowerMarkerValue; 
                }

                // A graph group with no case here leaves both readout strings unchanged.
                switch (HelperFunctions.GetGraphTypeGroup(graphType))
                {
                    case MTEnum.GraphTypeGroup.Rectangular:
                    {
                        // The helper sets usePrimaryChannel through a ref argument; the initial
                        // true is only a placeholder for the compiler.
                        bool usePrimaryChannel = true;
                        // The helper returns the y-axis unit for the rectangular graph type; the
                        // volts check then runs on that unit.
                        upperTmType =
                            HelperFunctions.GetYAxisUnitPerRectGraphType(graphType, ref usePrimaryChannel);
                        upperTmType = CheckIfVoltsTerminatorNeeded(upperTmType, graphType);

                        // Only one string is written here, either upper with the upper value or
                        // lower with the lower value, and both use upperTmType; the other string
                        // keeps whatever it held before.
                        if (usePrimaryChannel)
                        {
                            UpperReadoutString = UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(
                                upperVal, upperTmType);
                        }
                        else
                        {
                            LowerReadoutString = UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(
                                lowerVal, upperTmType);
                        }

                        break;
                    }
                    case MTEnum.GraphTypeGroup.DoubleRectangular:
                    {
                        // The helper fills both units through ref; only the upper unit then goes
                        // through the volts check.
                        HelperFunctions.GetYAxisUnitPerDoubleRectGraphType(graphType,
                            ref upperTmType, ref lowerTmType);
                        upperTmType = CheckIfVoltsTerminatorNeeded(upperTmType, graphType);

                        UpperReadoutString = 
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(upperVal, upperTmType);
                        LowerReadoutString = 
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(lowerVal, lowerTmType);

                        break;
                    }
                    case MTEnum.GraphTypeGroup.Circular:
                    {
                        // Circular graphs use the units from the helper directly, with no volts
                        // check.
                        HelperFunctions.GetYAxisUnitPerCircularGraphType(graphType, ref upperTmType,
                            ref lowerTmType);
                        UpperReadoutString =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(upperVal, upperTmType);
                        LowerReadoutString = 
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(lowerVal, lowerTmType);

                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and swallowed, so any readout string already assigned in this
                // call keeps its new value and the rest keep their old ones.
                MtELWrapper.WriteErrorToEventLog("Error in UpdateReadoutString of MarkerDisplayInfo", exc);
            }
        }

        /// <summary>
        /// This function checks if need to use Volts terminator
        /// </summary>
        /// <returns></returns>
        private Terminator.TerminatorType CheckIfVoltsTerminatorNeeded(Terminator.TerminatorType upperTmType, 
            MTEnum.GraphTypeEnum graphType)
        {
            // For LogRectangular Magnitude For Source 1/2 In Forward Direction Need To Show Volts
            // Find IF of Trace Response == Return Magnitude And Source Port Is 1 And Devie State is PreCal
            if (graphType == MTEnum.GraphTypeEnum.RectLogMagnitude ||
                graphType == MTEnum.GraphTypeEnum.RectLogMagnitudeWPhase)
            {
                // Find IF of Trace Response == Return Magnitude And Source Port Is 1 And Devie State is PreCal
                IResponse res = ParentMrkr.Parent.ParentTrace.Response;
                // All three conditions must hold: a return-loss response, driven from port 1,
                // while the system is in the pre-cal state.
                if (res.ParamName == MTEnum.ResponseEnum.ReturnLoss &&
                    res.DrivingPort == MTEnum.PortNumberEnum.Port1 &&
                    ParentMrkr.SysCtrl.SystemState == MTEnum.SystemStateEnum.SystemStatePreCal)
                {
                    upperTmType = Terminator.TerminatorType.Volts;
                }
            }
            // Returns the incoming unit unchanged unless the graph is a log-magnitude type and
            // every condition above matched.
            return upperTmType;
        }
    }
}
