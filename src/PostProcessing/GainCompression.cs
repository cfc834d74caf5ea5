/*
 * Finds gain-compression points on a power-sweep trace. It converts complex samples to log
 * magnitude and picks a reference point: the largest sample, the hold power, or a user input
 * power. It then searches outward from that reference for the fractional sweep index where the
 * level has dropped by GainCompressionPt dB. updateIndicator, run from PerformProcessing and the
 * property setters, uses this search to place the Reference and Compression indicators and their
 * readouts, while ProcessGainCompressionSearch returns an interpolated complex value from
 * caller-supplied plot data for one frequency. Both write shared state in a fixed order:
 * logMagData, then TempPort (which selects the PowerSweepPortPower entry), then refX and RefY1dBm,
 * which the compression search reads as its start index and target. The settings setters act only
 * on a changed value, raise a change event and refresh the indicators while they are on.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using CenterSpace.NMath.Core;
using ObneTec;
using VallaLio.Impl.ActionClass;
using ObneTec.PostProcessing;
using ObneTec.Utilities;
using ObneTec.MTEnum;

namespace VallaLio.Impl.PostProcessing
{
    /// <summary>
    /// Serialization goes through GetObjectData and the SerializationInfo constructor, which store
    /// only the reference mode, reference value, compression point, self-normalize flag, indicator
    /// flag and both indicator collections; channel, trace and parent links are not part of it.
    /// </summary>
    [Serializable]
    class GainCompression : PostProcessingControlBase, IGainCompression, ISerializable
    {
        #region Data Members
        /// <summary>
        /// Selects the reference that updateIndicator and ProcessGainCompressionSearch use:
        /// MaximumPout, Pset (the hold power) or GainCompressionValue (gainCompressionRefValue
        /// taken as an input power).
        /// </summary>
        private MTEnum.GainCompressionRef gainCompressRefEnum;
        /// <summary>
        /// Input power used as the reference only in GainCompressionValue mode; it must lie between
        /// the first and last entries of the effective power list.
        /// </summary>
        private float gainCompressionRefValue;
        /// <summary>
        /// Drop in dB below the reference level that defines the compression point; with the
        /// default 1, a reference of 10 dB gives a target of 9 dB.
        /// </summary>
        private float gainCompressionPt = 1;
        private bool selfNormalize;
        private bool isGCIndicatorOn;
        private IGCIndicatorCollection upperGcIndicators;
        private IGCIndicatorCollection lowerGcIndicators;
        /// <summary>
        /// Divisor for self normalization, taken from RawData[0]; it starts at 1, so dividing
        /// leaves samples unchanged until a pass includes index 0.
        /// </summary>
        private FloatComplex refData = 1;
        private MTEnum.ChannelEnum chanNum;
        private MTEnum.TraceEnum traceNum;
        private IIApplicationAccessPoint accessPoint;
        private IIParentTrace parent;
        /// <summary>
        /// Port whose power sweep settings PowerSweepPortPower returns; it is set from the driving
        /// port or measurement parameter before each search and otherwise keeps its last value.
        /// </summary>
        private MTEnum.PortNumberEnum tempPort;
        private IFinalData finalData;
        /// <summary>
        /// Reference level in dB on the log-magnitude trace; NaN marks an invalid reference in
        /// updateIndicator.
        /// </summary>
        private float refY1dBm;
        /// <summary>
        /// Log magnitude of the data being searched; rewritten by updateIndicator,
        /// ProcessGainCompressionSearch and GetInterpolatedGCValue.
        /// </summary>
        private List<float> logMagData;
        /// <summary>
        /// Reference position as a fractional sweep index with its two graph values; refX is also
        /// where the compression search starts.
        /// </summary>
        private float refX;
        private float refY1;
        private float refY2;
        /// <summary>
        /// Compression indicator position filled by findXdBCompressionPt; compressPtX is NaN when
        /// no crossing was found.
        /// </summary>
        private float compressPtX;
        private float compressPtY1;
        private float compressPtY2;
        /// <summary>
        /// Last state chosen through IsGCIndicatorOn, InitializeFromClone or SetToDefault;
        /// SetGainCompressionIndicatorOnIfNeeded restores the indicators from it.
        /// </summary>
        private bool previousIndicatorState;
        #endregion

        #region Public Properties
        /// <summary>
        /// Live sample list of this trace in the channel's trace collection; self normalization
        /// writes back into it in place, and PerformProcessing locks on it.
        /// </summary>
        public List<FloatComplex> RawData
        {
            get { return ChannelComponents.TraceCollection[(int)this.TraceNum].InOutDataAfterMFGC; }
        }

        public MTEnum.GainCompressionRef GainCompressRefEnum
        {
            get { return gainCompressRefEnum; }
            set
            {
                // Only a real change validates, notifies and redraws. MaximumPout needs no range
                // check; the other modes check their power against the effective power list of
                // TempPort, which holds whatever port the last search chose.
                if (gainCompressRefEnum != value)
                {
                    gainCompressRefEnum = value;
                    if (this.GainCompressRefEnum == GainCompressionRef.GainCompressionValue)
                    {
                        if (!validPowerInAgainstPowerRange(GainCompressionRefValue, this.PowerSweepPortPower.EffPowerList))
                            this.ChannelComponents.InformClientOfDisplayMessage(chanNum, "Invalid reference value", DisplayInfoType.Error);
                    }
                    else if (this.GainCompressRefEnum == GainCompressionRef.Pset)
                    {
                        if (!validPowerInAgainstPowerRange(this.SysCtrl.HoldSetup.HoldCondition.HoldPower,
                            this.PowerSweepPortPower.EffPowerList))
                            this.ChannelComponents.InformClientOfDisplayMessage(chanNum, "Invalid reference value", DisplayInfoType.Error);
                    }
                    // The event carries the current gainCompressionRefValue with the channel and
                    // application name, even though it is the mode that changed.
                    if (GainCompressionRefChangeEvent != null)
                        this.GainCompressionRefChangeEvent(this, new ThreeParamEventArgs<float>(gainCompressionRefValue, chanNum, ActionClass.AppName));
                    if (this.IsGCIndicatorOn)
                        this.updateIndicator();
                }
            }
        }
        public float GainCompressionRefValue
        {
            get { return gainCompressionRefValue; }
            set
            {
                if (gainCompressionRefValue != value)
                {
                    gainCompressionRefValue = value;
                    // Validation happens only while GainCompressionValue is the active mode; a
                    // valid value sends an empty error-type message instead of the warning.
                    if (this.GainCompressRefEnum == GainCompressionRef.GainCompressionValue)
                    {
                        if (!validPowerInAgainstPowerRange(GainCompressionRefValue, this.PowerSweepPortPower.EffPowerList))
                            this.ChannelComponents.InformClientOfDisplayMessage(chanNum, "Invalid reference value", DisplayInfoType.Error);
                        else
                            this.ChannelComponents.InformClientOfDisplayMessage(string.Empty, DisplayInfoType.Error);
                    }
                    if (GainCompressionRefChangeEvent != null)
                        this.GainCompressionRefChangeEvent(this, new ThreeParamEventArgs<float>(gainCompressionRefValue, chanNum, ActionClass.AppName));
                    if (this.IsGCIndicatorOn)
                        this.updateIndicator();
                }
            }
        }
        public float GainCompressionPt
        {
            get { return gainCompressionPt; }
            set
            {
                // Exact float comparison: setting the same value raises no event and does not
                // redraw.
                if (gainCompressionPt != value)
                {
                    gainCompressionPt = value;
                    if (GainCompressionPtChangeEvent != null)
                        this.GainCompressionPtChangeEvent(this, new ThreeParamEventArgs<float>(gainCompressionPt, chanNum, ActionClass.AppName));
                    if (this.IsGCIndicatorOn)
                        this.updateIndicator();
                }
            }
        }
        public bool SelfNormalize
        {
            get { return selfNormalize; }
            set
            {
                if (selfNormalize != value)
                {
                    selfNormalize = value;
                    if (SelfNormalizeChangeEvent != null)
                        SelfNormalizeChangeEvent(this, new ThreeParamEventArgs<bool>(selfNormalize, chanNum, ActionClass.AppName));
                    if (this.IsGCIndicatorOn)
                        this.updateIndicator();
                }
            }
        }

        public bool IsGCIndicatorOn
        {
            get { return isGCIndicatorOn; }
            set
            {
                if (isGCIndicatorOn != value)
                {
                    isGCIndicatorOn = value;
                    // Recorded as the user's choice so SetGainCompressionIndicatorOnIfNeeded can
                    // later restore it.
                    previousIndicatorState = isGCIndicatorOn;
                    if (value)
                    {
                        // Visibility is switched on first; updateIndicator then places both
                        // indicators and may hide either one again with a Not Found readout.
                        setIndicatorOn(true);                         
                        this.updateIndicator();
                    }
                    else
                        setIndicatorOn(false);
                    if (IsGCIndicatorOnChangeEvent != null)
                        IsGCIndicatorOnChangeEvent(this, new ThreeParamEventArgs<bool>(isGCIndicatorOn, chanNum, ActionClass.AppName));
                }
            }
        }
        public IGCIndicatorCollection UpperIndicators
        {
            get { return upperGcIndicators; }
            internal set { upperGcIndicators = value; }
        }
        public IGCIndicatorCollection LowerIndicators
        {
            get { return lowerGcIndicators; }
            internal set { lowerGcIndicators = value; }
        }
        /// <summary>
        /// The getter reads only the upper collection; the setter keeps both collections in the
        /// same color.
        /// </summary>
        public System.Drawing.Color GCIndicatorColor
        {
            get { return this.upperGcIndicators.GcIndicatorColor; }
            set
            {
                this.upperGcIndicators.GcIndicatorColor = value;
                this.lowerGcIndicators.GcIndicatorColor = value;
            }
        }
        #endregion

        #region Events
        public event EventHandler<ThreeParamEventArgs<bool>> IsGCIndicatorOnChangeEvent;
        public event EventHandler<ThreeParamEventArgs<float>> GainCompressionRefChangeEvent;
        public event EventHandler<ThreeParamEventArgs<float>> GainCompressionPtChangeEvent;
        public event EventHandler<ThreeParamEventArgs<bool>> SelfNormalizeChangeEvent;
        #endregion

        public IFinalData FinalData
        {
            get
            {
                return this.finalData;
            }
        }
        public MTEnum.TraceEnum TraceNum
        {
            get { return traceNum; }
            internal set { traceNum = value; }
        }
        private IIApplicationAccessPoint AccessPoint
        {
            get
            {
                // Falls back to ChannelComponents on first use and keeps that reference.
                if (accessPoint == null)
                    accessPoint = ChannelComponents;
                return accessPoint;
            }
        }
        private MTEnum.PortNumberEnum TempPort
        {
            get { return tempPort; }
            set { tempPort = value; }
        }
        private PowerSweepPortPower PowerSweepPortPower
        {
            // Depends on TempPort, so updateIndicator and ProcessGainCompressionSearch set
            // TempPort before reading it; the cast expects the collection entry to be a
            // PowerSweepPortPower.
            get { return (PowerSweepPortPower)AccessPoint.LinearPowerSweep.PowerSweepPortPowerCollection[TempPort]; }
        }
        private float RefY1dBm
        {
            get { return refY1dBm; }
            set { refY1dBm = value; }
        }
        private List<float> LogMagData
        {
            get { return logMagData; }
            set { logMagData = value; }
        }
        private IIParentTrace Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        #region Constructor
        /// <summary>
        /// Takes the trace number and the first final-data buffer from the parent and builds empty
        /// upper and lower indicator collections.
        /// </summary>
        public GainCompression(IIParentTrace parent, MTEnum.ChannelEnum chanNum, IIActionClass actionClass)
            : base(actionClass)
        {
            this.chanNum = chanNum;
            this.upperGcIndicators = new GCIndicatorCollection();
            this.lowerGcIndicators = new GCIndicatorCollection();
            this.traceNum = parent.TraceNum;
            this.finalData = parent.FinalDataBuffers[0];
            this.parent = parent;
            this.IsATraceProcessing = true;
        }
        #endregion

        /// <summary>
        /// Divides each sample from StartProcessIndex to StopProcessIndex by refData in place. When
        /// the range includes index 0, refData is taken from RawData[0] before that sample is
        /// divided, so samples (2,0) and (4,0) become (1,0) and (2,0). A range starting later
        /// reuses the refData of an earlier pass, or 1 at first.
        /// </summary>
        private void GenerateNormalizedData()
        {
            FloatComplex vectorTemp;
            try
            {
                for (int i = this.StartProcessIndex; i <= this.StopProcessIndex; i++)
                {
                    if (i == 0)
                        refData = RawData[0];

                    vectorTemp = RawData[i];
                    RawData[i] = vectorTemp / refData;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as an index past the end of RawData, is rethrown as a plain
                // Exception carrying only the original message.
                throw new Exception("Error in self normalization: " + ex.Message);
            }
        }

        #region Update Indicator
        /// <summary>
        /// Recomputes both indicators from RawData. Order matters: logMagData is rebuilt, TempPort
        /// is chosen from the trace's driving port, the reference search sets refX and RefY1dBm,
        /// and only then can the compression search start from refX. An invalid reference, or a
        /// single-power sweep, hides both indicators with Not Found readouts.
        /// </summary>
        void updateIndicator()
        {
            this.logMagData = convertRItoLogMag(this.RawData);
            #region Calculate Ref Value and Compression Pt
            // With the external ports test set, driving ports 1-2 map to Port1 and 3-4 to Port2;
            // without it, ports 1 and 2 map to themselves. Any other driving port leaves TempPort
            // as it was.
            if (SysConfig.IsExternalPortsTestSetOn)
            {
                switch (ChannelComponents.TraceCollection[(int)this.TraceNum].Response.DrivingPort)
                {
                    case PortNumberEnum.Port1:
                    case PortNumberEnum.Port2:
                        TempPort = PortNumberEnum.Port1;
                        break;
                    case PortNumberEnum.Port3:
                    case PortNumberEnum.Port4:
                        TempPort = PortNumberEnum.Port2;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (ChannelComponents.TraceCollection[(int)this.TraceNum].Response.DrivingPort)
                {
                    case PortNumberEnum.Port1:
                        TempPort = PortNumberEnum.Port1;
                        break;
                    case PortNumberEnum.Port2:
                        TempPort = PortNumberEnum.Port2;
                        break;
                    default:
                        break;
                }
            }
            // The search runs only when the port's sweep is not in single-power mode; otherwise
            // the outer else hides both indicators.
            if (!this.PowerSweepPortPower.IsSinglePowerOn)
            {
                switch (GainCompressRefEnum)
                {
                    case GainCompressionRef.MaximumPout:
                        // MaximumPout always yields a reference, so it needs no range check.
                        findMaxPout(ref refX, ref refY1, ref refY2);
                        break;
                    case GainCompressionRef.Pset:
                        if (validPowerInAgainstPowerRange(this.SysCtrl.HoldSetup.HoldCondition.HoldPower, this.PowerSweepPortPower.EffPowerList))
                            findPset(ref refX, ref refY1, ref refY2);
                        else
                        {
                            // NaN here sends control to the branch that hides both indicators.
                            this.RefY1dBm = float.NaN;
                            this.ChannelComponents.InformClientOfDisplayMessage(chanNum, "Invalid reference value", DisplayInfoType.Error);
                        }
                        break;
                    case GainCompressionRef.GainCompressionValue:
                        if (validPowerInAgainstPowerRange(GainCompressionRefValue, this.PowerSweepPortPower.EffPowerList))
                            findInputPower(GainCompressionRefValue, ref refX, ref refY1, ref refY2);
                        else
                        {
                            this.RefY1dBm = float.NaN;
                            this.ChannelComponents.InformClientOfDisplayMessage(chanNum, "Invalid reference value", DisplayInfoType.Error);
                        }
                        break;
                }

                if (!float.IsNaN(this.RefY1dBm))
                {
                    this.updateIndicator(MTEnum.GCIndicator.Reference, this.refX, this.refY1, this.refY2);

                    // The target RefY1dBm - GainCompressionPt must lie within the smallest and
                    // largest values of the whole log-magnitude trace; otherwise no crossing can
                    // exist and the Compression indicator is hidden.
                    if (validateCPtAgainstLogMagData(RefY1dBm - GainCompressionPt, this.LogMagData))
                    {
                        // findXdBCompressionPt already hides the indicator when it finds no
                        // crossing, so the NaN check below only avoids placing it.
                        findXdBCompressionPt(RefY1dBm, GainCompressionPt, ref compressPtX, ref compressPtY1, ref compressPtY2);
                        if (!float.IsNaN(compressPtX))
                        {
                            this.updateIndicator(MTEnum.GCIndicator.Compression, compressPtX, compressPtY1, compressPtY2);
                            this.UpdateCPtReadoutString(compressPtX);
                        }
                    }
                    else
                        this.setIndicatorOffWithReadoutString(MTEnum.GCIndicator.Compression);
                }
                else
                {
                    this.setIndicatorOffWithReadoutString(MTEnum.GCIndicator.Reference);
                    this.setIndicatorOffWithReadoutString(MTEnum.GCIndicator.Compression);
                }
            }
            else
            {
                this.setIndicatorOffWithReadoutString(MTEnum.GCIndicator.Reference);
                this.setIndicatorOffWithReadoutString(MTEnum.GCIndicator.Compression);
            }
            #endregion
        }
        /// <summary>
        /// Places one indicator by graph group. Polar sets X with Y1 on the upper and Y2 on the
        /// lower indicator. XY sets only the upper one and uses Y2 for VSWR and VSWRSmith graphs.
        /// Smith uses Y1 and Y2 as real and imaginary coordinates. Both upper and lower indicators
        /// are then shown whatever the group.
        /// </summary>
        void updateIndicator(MTEnum.GCIndicator indicatorType, float X, float Y1, float Y2)
        {
            MTEnum.GraphTypeGroup type = HelperFunctions.GetGraphTypeGroup(this.Parent.GraphType);
            switch (type)
            {
                case GraphTypeGroup.Polar:
                    ((GCIndicator)this.UpperIndicators[indicatorType]).IndicatorXPosition = X;
                    ((GCIndicator)this.UpperIndicators[indicatorType]).IndicatorYValue = Y1;
                    ((GCIndicator)this.UpperIndicators[indicatorType]).IndicatorLabel = getIndicatorLabel(indicatorType);

                    ((GCIndicator)this.LowerIndicators[indicatorType]).IndicatorXPosition = X;
                    ((GCIndicator)this.LowerIndicators[indicatorType]).IndicatorYValue = Y2;
                    ((GCIndicator)this.LowerIndicators[indicatorType]).IndicatorLabel = getIndicatorLabel(indicatorType);
                    break;
                case GraphTypeGroup.XY:
                    switch (this.Parent.GraphType)
                    {
                        case GraphTypeEnum.VSWR:
                        case GraphTypeEnum.VSWRSmith:
                            ((GCIndicator)this.UpperIndicators[indicatorType]).IndicatorYValue = Y2;
                            break;
                        default:
                            ((GCIndicator)this.UpperIndicators[indicatorType]).IndicatorYValue = Y1;
                            break;
                    }
                    ((GCIndicator)this.UpperIndicators[indicatorType]).IndicatorXPosition = X;
                    ((GCIndicator)this.UpperIndicators[indicatorType]).IndicatorLabel = getIndicatorLabel(indicatorType);
                    break;
                case GraphTypeGroup.Smith:
                    ((GCIndicator)this.UpperIndicators[indicatorType]).IndicatorXPosition = Y1; // Real
                    ((GCIndicator)this.UpperIndicators[indicatorType]).IndicatorYValue = Y2; // Imaginary
                    ((GCIndicator)this.UpperIndicators[indicatorType]).IndicatorLabel = getIndicatorLabel(indicatorType);
                    break;
            }
            ((GCIndicator)this.UpperIndicators[indicatorType]).IsOn = true;
            ((GCIndicator)this.LowerIndicators[indicatorType]).IsOn = true;
        }
        /// <summary>
        /// Readout and indicator label; any type other than Compression gets R.
        /// </summary>
        string getIndicatorLabel(MTEnum.GCIndicator indicatorType)
        {
            switch (indicatorType)
            {
                case MTEnum.GCIndicator.Reference:
                    return "R";
                case MTEnum.GCIndicator.Compression:
                    return "C";
                default:
                    return "R";
            }
        }
        /// <summary>
        /// Builds the Compression readout. XIndex is a fractional sweep index, turned into an input
        /// power by linear interpolation over EffPowerList; 3.75 over -10, -5, 0, 5, 10 dBm gives
        /// 8.75 dBm. GainCompressionPt in dB follows it. The interpolation and first conversion run
        /// before the try, so only failures while building and assigning the string are logged
        /// instead of thrown.
        /// </summary>
        private void UpdateCPtReadoutString(float XIndex)
        {
            string strResult = string.Empty;
            float mrkrValue = this.GetInterpolatedMrkrValue(XIndex, this.PowerSweepPortPower.EffPowerList);
            var strMrkrValue = UnitConversion.GetAppropDisplayValueAndUnitsTrimZero((double)mrkrValue, Terminator.TerminatorType.dBm);
            try
            {
                strResult = UnitConversion.GetAppropDisplayValueAndUnitsTrimZero((double)GainCompressionPt, Terminator.TerminatorType.dB);
                strResult = this.getIndicatorLabel(MTEnum.GCIndicator.Compression) + ": " + strMrkrValue + " (" + strResult + " pt)";
                ((GCIndicator)this.UpperIndicators[MTEnum.GCIndicator.Compression]).ReadoutString = strResult;
                ((GCIndicator)this.UpperIndicators[MTEnum.GCIndicator.Compression]).IsOn = true;
                ((GCIndicator)this.LowerIndicators[MTEnum.GCIndicator.Compression]).ReadoutString = strResult;
                ((GCIndicator)this.LowerIndicators[MTEnum.GCIndicator.Compression]).IsOn = true;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in UpdateReadoutString of GainCompressionIndicator", ex);
            }
        }
        /// <summary>
        /// Hides both indicators of one type and sets their readouts to the label followed by Not
        /// Found.
        /// </summary>
        private void setIndicatorOffWithReadoutString(MTEnum.GCIndicator indicatorType)
        {
            ((GCIndicator)this.UpperIndicators[indicatorType]).IsOn = false;
            ((GCIndicator)this.LowerIndicators[indicatorType]).IsOn = false;
            ((GCIndicator)this.UpperIndicators[indicatorType]).ReadoutString = this.getIndicatorLabel(indicatorType) + ": Not Found";
            ((GCIndicator)this.LowerIndicators[indicatorType]).ReadoutString = this.getIndicatorLabel(indicatorType) + ": Not Found";
        }
        /// <summary>
        /// Shows or hides all four indicators; the Reference readout text is always turned off, and
        /// only the Compression readout follows IsOn.
        /// </summary>
        private void setIndicatorOn(bool IsOn)
        {
            ((GCIndicator)this.UpperIndicators[MTEnum.GCIndicator.Reference]).IsReadoutStringOn = false;
            ((GCIndicator)this.LowerIndicators[MTEnum.GCIndicator.Reference]).IsReadoutStringOn = false;
            ((GCIndicator)this.UpperIndicators[MTEnum.GCIndicator.Compression]).IsReadoutStringOn = IsOn;
            ((GCIndicator)this.LowerIndicators[MTEnum.GCIndicator.Compression]).IsReadoutStringOn = IsOn;

            ((GCIndicator)this.UpperIndicators[MTEnum.GCIndicator.Reference]).IsOn = IsOn;
            ((GCIndicator)this.LowerIndicators[MTEnum.GCIndicator.Reference]).IsOn = IsOn;
            ((GCIndicator)this.UpperIndicators[MTEnum.GCIndicator.Compression]).IsOn = IsOn;
            ((GCIndicator)this.LowerIndicators[MTEnum.GCIndicator.Compression]).IsOn = IsOn;
        }
        #endregion

        #region Minor Function
        /// <summary>
        /// Returns 10·log10(re² + im²), the magnitude in dB; (3,4) gives 10·log10(25) ≈ 13.98. A
        /// zero sample gives negative infinity.
        /// </summary>
        private List<float> convertRItoLogMag(List<FloatComplex> data)
        {
            int conversionTemp = 10;
            List<float> result = new List<float>(data.Count);
            for (int i = 0; i < data.Count; i++)
            {
                result.Add((float)(conversionTemp * Math.Log10((double)((data[i].Real * data[i].Real) + (data[i].Imag * data[i].Imag)))));
            }
            return result;
        }
        /// <summary>
        /// Checks Pin against the first entry and the entry just before the first 9999 entry,
        /// scanning from index 1, so the list must hold that entry after at least one power. For
        /// -10, -5, 0, 9999 the range is -10 to 0: -5 passes, 2 fails, and a NaN Pin fails because
        /// both comparisons are false.
        /// </summary>
        private bool validPowerInAgainstPowerRange(float Pin, List<float> powerList)
        {
            bool isValid = true;
            int j = 0;
            while (powerList[++j] != 9999f)
            {

            }
            //powerList[j - 1] ending power;
            if (!(Pin >= powerList[0]) || !(Pin <= powerList[j - 1])) isValid = false;
            return isValid;
        }
        /// <summary>
        /// True when Cpt lies between the smallest and largest values of the whole list, ends
        /// included.
        /// </summary>
        private bool validateCPtAgainstLogMagData(float Cpt, List<float> LogMagData)
        {
            bool valid = true;
            float Y1Max = LogMagData[0];
            float Y1Min = LogMagData[0];
            for (int i = 0; i < LogMagData.Count; i++)
            {
                if (LogMagData[i] > Y1Max) Y1Max = LogMagData[i];
                if (LogMagData[i] < Y1Min) Y1Min = LogMagData[i];
            }

            if (Cpt < Y1Min || Cpt > Y1Max)
                valid = false;
            return valid;
        }
        /// <summary>
        /// Same check over the inclusive slice from startIndex to stopIndex, used to see whether
        /// the target can be crossed on one side of the reference.
        /// </summary>
        private bool validateCPtAgainstLogMagData(float Cpt, List<float> LogMagData, int startIndex, int stopIndex)
        {
            bool valid = true;
            float Y1Max = LogMagData[startIndex];
            float Y1Min = LogMagData[startIndex];
            for (int i = startIndex; i < stopIndex + 1; i++)
            {
                if (LogMagData[i] > Y1Max) Y1Max = LogMagData[i];
                if (LogMagData[i] < Y1Min) Y1Min = LogMagData[i];
            }

            if (Cpt < Y1Min || Cpt > Y1Max)
                valid = false;
            return valid;
        }
        /// <summary>
        /// Sets RefY1dBm and y1 to the largest log-magnitude value and x to its sample index.
        /// GetMrkrInterpolatedValue then receives x, y1 and y2, and its results become the
        /// Reference indicator coordinates.
        /// </summary>
        private void findMaxPout(ref float x, ref float y1, ref float y2)
        {
            float refIndex = 0;
            float refValue = this.LogMagData[(int)refIndex];
            try
            {
                // Every sample is looked at, including the final point.
                // On equal values the first one wins.
                for (int i = 0; i < LogMagData.Count; i++)
                {
                    if (LogMagData[i] > refValue)
                    {
                        refValue = LogMagData[i];
                        refIndex = i;
                    }
                }
                x = refIndex;
                this.RefY1dBm = refValue; y1 = refValue;
                Parent.GraphTypeConversion.GetMrkrInterpolatedValue(ref x, ref y1, ref y2);
            }
            catch (Exception ex)
            {
                throw new Exception("Error in searching for Max Pout: " + ex.Message);
            }
        }
        /// <summary>
        /// Turns the hold power into a fractional sweep index with FindClosestPowerValue; after
        /// GetMrkrInterpolatedValue has filled the coordinates, RefY1dBm is read from LogMagData at
        /// x by linear interpolation.
        /// </summary>
        private void findPset(ref float x, ref float y1, ref float y2)
        {
            try
            {
                x = this.FindClosestPowerValue(this.SysCtrl.HoldSetup.HoldCondition.HoldPower, this.PowerSweepPortPower.EffPowerList, this.PowerSweepPortPower.PowerIndexList);
                Parent.GraphTypeConversion.GetMrkrInterpolatedValue(ref x, ref y1, ref y2);
                this.RefY1dBm = this.GetInterpolatedMrkrValue(x, this.LogMagData);
            }
            catch (Exception ex)
            {
                throw new Exception("Error in searching for Pset: " + ex.Message);
            }
        }
        /// <summary>
        /// Same steps as findPset, but for the given input power.
        /// </summary>
        private void findInputPower(float inputPower, ref float x, ref float y1, ref float y2)
        {
            try
            {
                x = this.FindClosestPowerValue(inputPower, this.PowerSweepPortPower.EffPowerList, this.PowerSweepPortPower.PowerIndexList);
                Parent.GraphTypeConversion.GetMrkrInterpolatedValue(ref x, ref y1, ref y2);
                this.RefY1dBm = this.GetInterpolatedMrkrValue(x, this.LogMagData);
            }
            catch (Exception ex)
            {
                throw new Exception("Error in searching for input level: " + ex.Message);
            }
        }
        /// <summary>
        /// Looks for the index where LogMagData crosses refValue - XdB, nearest to refX. A NaN
        /// result hides the Compression indicator here; otherwise x, y1 and y2 go through
        /// GetMrkrInterpolatedValue.
        /// </summary>
        private void findXdBCompressionPt(float refValue, float XdB, ref float x, ref float y1, ref float y2)
        {
            try
            {
                x = this.FindClosestCPtPowerIndex(refValue - XdB, this.LogMagData, this.PowerSweepPortPower.PowerIndexList);
                if (float.IsNaN(x))
                    this.setIndicatorOffWithReadoutString(MTEnum.GCIndicator.Compression);
                else
                    Parent.GraphTypeConversion.GetMrkrInterpolatedValue(ref x, ref y1, ref y2);
            }
            catch (Exception ex)
            {
                throw new Exception("Error in searching for compression pt: " + ex.Message);
            }
        }

        /// <summary>
        /// Maps a power onto a fractional index in a power list that ascends up to a 9999 entry. A
        /// binary search finds an exact match or the nearer neighbour, then linear interpolation
        /// toward the entry across the value gives the fraction. For -10, -5, 0, 5 and -3, the
        /// search ends with left 2 and right 1 and picks index 1 (2 dB away versus 3). It returns
        /// (2·2 + 1·3)/5 = 1.4.
        /// </summary>
        public float FindClosestPowerValue(float powerValue, List<float> dataPower, List<int> powerIndex)
        {
            int returnIndex = 0;
            int count, left, right, middle, total;
            count = 0;
            int first = 0; // index of the first power in list
            int num = dataPower.Count;

            // count is the number of powers before the first 9999 entry or the end of the list.
            while ((count < num) && (dataPower[count] != 9999f)) { count++; }
            total = count - 1; //gets the last dataPower point

            left = first;
            right = total;
            bool hasNotBeenFound = true; // need to do a interpolation if power value is not found

            #region Binary Search
            while (left <= right)
            {
                middle = (left + right) / 2;
                if (powerValue < dataPower[middle])
                    right = middle - 1;
                else if (powerValue > dataPower[middle])
                    left = middle + 1;
                else
                {
                    hasNotBeenFound = false;
                    returnIndex = middle;
                    break;
                }
            }
            // Without an exact match, the loop leaves right just below and left just above the
            // value. Both are clamped to the list, so a power below the first entry maps to index
            // 0 and one above the last maps to the last index.
            if (hasNotBeenFound) //we will assume the value is between left and right
            {
                if (right < first) // out of range
                    right = first;
                if (left > (count - 1)) // out of range
                    left = count - 1;
                // On equal distances, left wins.
                returnIndex = ((dataPower[left] - powerValue) <= (powerValue - dataPower[right])) ? left : right;
            }
            #endregion

            #region Interpolation
            returnIndex = returnIndex - first;

            //calculate interpolated value
            float interpolatedValue = 0;
            int index1 = 0;
            // Interpolates toward the neighbour on the other side of the value; an exact match, or
            // a value beyond either end, returns the integer index unchanged.
            if ((dataPower[returnIndex] > powerValue) && (returnIndex - 1 >= 0))
            {
                index1 = returnIndex - 1; //index on the other side
                interpolatedValue = ((returnIndex * (powerValue - dataPower[index1])) + (index1 * (dataPower[returnIndex] - powerValue))) / ((powerValue - dataPower[index1]) + (dataPower[returnIndex] - powerValue));
            }
            else if ((dataPower[returnIndex] < powerValue) && (returnIndex + 1 < count))//count is exclusive
            {
                index1 = returnIndex + 1;//index on the other side
                interpolatedValue = ((index1 * (powerValue - dataPower[returnIndex])) + (returnIndex * (dataPower[index1] - powerValue))) / ((powerValue - dataPower[returnIndex]) + (dataPower[index1] - powerValue));
            }
            else
            {
                //its on the same point no need to do interpolation
                interpolatedValue = returnIndex;
            }
            //index1 is bounded by zero and count
            //no need to do interpolation if at the very 1st index or very last index
            return interpolatedValue;
            #endregion
        }
        /// <summary>
        /// Searches LogMagData, passed as dataPower, from refX toward higher indexes and toward
        /// index 0, searching each side only if that side's values contain the target.
        /// Convert.ToInt32 rounds refX to the nearest integer, with halves to even. The crossing
        /// closer to refX wins, and ties go to the higher side. NaN marks a side without a
        /// crossing, and NaN is returned when neither side has one.
        /// </summary>
        private float FindClosestCPtPowerIndex(float powerValue, List<float> dataPower, List<int> powerIndex)
        {
            int returnIndex = Convert.ToInt32(this.refX);
            int count = 0;
            float xMeasured = 0;
            float xLeft, xLeftDiff, xTemp;

            while ((count < dataPower.Count) && (dataPower[count] != 9999f)) { count++; }
            if (this.validateCPtAgainstLogMagData(powerValue, dataPower, returnIndex, dataPower.Count - 1))
                xMeasured = this.SearchCPt(true, powerValue, returnIndex, count - returnIndex, count, dataPower);
            else xMeasured = float.NaN;

            if (this.validateCPtAgainstLogMagData(powerValue, dataPower, 0, returnIndex))
                xLeft = this.SearchCPt(false, powerValue, returnIndex, returnIndex + 1, count, dataPower);
            else xLeft = float.NaN;
            
            // Math.Abs keeps NaN, so the two IsNaN checks below pick the other side whenever one
            // search was skipped.
            xTemp = Math.Abs(xMeasured - this.refX);
            xLeftDiff = Math.Abs(xLeft - this.refX);
            if (float.IsNaN(xLeftDiff)) return xMeasured;
            if (float.IsNaN(xTemp)) return xLeft;
            return (xLeftDiff < xTemp) ? xLeft : xMeasured;
        }
        /// <summary>
        /// Walks from powerArr one sample at a time, toward higher indexes when isSearchLeft is
        /// true and lower ones otherwise, and stops at the first adjacent pair that brackets
        /// powerValue. powerArr ends as the near sample of that pair, and the result is
        /// interpolated between the pair. From index 2 with 10, 9.6, 8.8 at indexes 2 to 4 and
        /// target 9, pair 3-4 brackets it, giving (4·(-0.6) + 3·(-0.2))/(-0.8) = 3.75.
        /// </summary>
        private float SearchCPt(bool isSearchLeft, float powerValue, int powerArr, int numData, int totalNumData, List<float> dataPower)
        {
            float interpolatedHDAndCPtValue = 0;
            int targetIndex = 0;
            int tempPowerArr = powerArr;
            // At most numData - 1 pairs are tried; the bounds checks skip a pair whose neighbour
            // would fall outside the data.
            for (int i = 1; i < numData; i++)
            {
                if (isSearchLeft)
                {
                    powerArr = tempPowerArr;
                    if (tempPowerArr + 1 < totalNumData)
                    {
                        if (this.checkIfContainThePowerValue(true, powerValue, tempPowerArr, dataPower))
                            break;
                    }
                    tempPowerArr++;
                }
                else
                {
                    powerArr = tempPowerArr;
                    if (tempPowerArr - 1 >= 0)
                    {
                        if (this.checkIfContainThePowerValue(false, powerValue, tempPowerArr, dataPower))
                            break;
                    }
                    tempPowerArr--;
                }
            }

            // An exact hit on the sample needs no interpolation.
            if (powerValue == dataPower[powerArr])
                interpolatedHDAndCPtValue = powerArr;
            else
            {
                if (isSearchLeft && powerArr + 1 < totalNumData)
                {
                    targetIndex = powerArr + 1;
                    interpolatedHDAndCPtValue = ((targetIndex * (powerValue - dataPower[powerArr])) + (powerArr * (dataPower[targetIndex] - powerValue))) / ((powerValue - dataPower[powerArr]) + (dataPower[targetIndex] - powerValue));
                }
                else if (!isSearchLeft && (powerArr - 1 >= 0))
                {
                    targetIndex = powerArr - 1;
                    interpolatedHDAndCPtValue = ((powerArr * (powerValue - dataPower[targetIndex])) + (targetIndex * (dataPower[powerArr] - powerValue))) / ((powerValue - dataPower[targetIndex]) + (dataPower[powerArr] - powerValue));
                }
                else
                    interpolatedHDAndCPtValue = powerArr;
            }
            return interpolatedHDAndCPtValue;
        }
        /// <summary>
        /// True when powerValue lies between dataPower[tempPowerArr] and its neighbour, ends
        /// included; the neighbour is the next index when isSearchLeft is true, else the previous
        /// one. Callers check that the neighbour is in range.
        /// </summary>
        private bool checkIfContainThePowerValue(bool isSearchLeft, float powerValue, int tempPowerArr, List<float> dataPower)
        {
            bool isContain = false;
            float max = dataPower[tempPowerArr];
            float min = dataPower[tempPowerArr];

            int target = tempPowerArr;
            if (isSearchLeft) target = tempPowerArr + 1;
            else target = tempPowerArr - 1;
            max = Math.Max((float)dataPower[target], max);
            min = Math.Min((float)dataPower[target], min);
            if (powerValue >= min && powerValue <= max)
                isContain = true;
            return isContain;
        }
        /// <summary>
        /// Linearly interpolates dataBuff at a fractional index between the samples around it; 2.25
        /// gives v[2] + 0.25·(v[3] - v[2]). A whole index n uses the pair n-1 and n with weight 1,
        /// returning v[n]. An index in (-1, 0] returns v[0].
        /// </summary>
        private float GetInterpolatedMrkrValue(float index, List<float> dataBuff)
        {
            float interValue = 0;

            double iCeiling = Math.Ceiling(index);
            double iFloor = iCeiling - 1;
            int cIndex = (int)iCeiling;
            float v1;
            float v2;
            double iTemp = index;
            double value = 0;
            if (cIndex != 0)
            {
                v1 = dataBuff[cIndex - 1];
                v2 = dataBuff[cIndex];
                value = v1 + (iTemp - iFloor) * ((v2 - v1) / (iCeiling - iFloor));
            }
            else
            {
                value = dataBuff[cIndex];
            }
            interValue = (float)value;
            return interValue;
        }

        #endregion

        #region Iterface Methods
        /// <summary>
        /// Per-frequency search. measData gives the log-magnitude curve used to find the reference
        /// and the compression index, and compPt receives plotData interpolated at that index, or
        /// NaN parts through setGainCompressToNotFound. Unlike updateIndicator, it does not check
        /// single-power mode and sets no indicator, but it overwrites the same refX, refY1, refY2
        /// and logMagData fields.
        /// </summary>
        public void ProcessGainCompressionSearch(List<FloatComplex> measData, List<FloatComplex> plotData, int freqIndex, ref FloatComplex compPt)
        {
            this.logMagData = convertRItoLogMag(measData);
            #region Calculate Ref Value and Compression Pt
            // TempPort comes from the MFGC measurement parameter. With the external test set, the
            // listed parameters use Port1 and all others Port2. Without it, S11 and S21 use Port1
            // and S12 and S22 use Port2; any other parameter keeps the previous TempPort.
            if (SysConfig.IsExternalPortsTestSetOn)
            {
                switch (ChannelComponents.TraceCollection[(int)this.TraceNum].MFGC.MeasurementParam)
                {
                    case ResponseEnum.S11:
                    case ResponseEnum.S12:
                    case ResponseEnum.S21:
                    case ResponseEnum.S22:
                    case ResponseEnum.A:
                    case ResponseEnum.R1:
                    case ResponseEnum.R3:
                    case ResponseEnum.R5:

                        TempPort = PortNumberEnum.Port1;

                        break;
                    default:
                        TempPort = PortNumberEnum.Port2;
                        break;
                }
            }
            else
            {
                switch (ChannelComponents.TraceCollection[(int)this.TraceNum].MFGC.MeasurementParam)
                {
                    case ResponseEnum.S11:
                    case ResponseEnum.S21:
                        TempPort = PortNumberEnum.Port1;
                        break;
                    case ResponseEnum.S12:
                    case ResponseEnum.S22:
                        TempPort = PortNumberEnum.Port2;
                        break;
                }
            }
            switch (GainCompressRefEnum)
            {
                case GainCompressionRef.MaximumPout:
                    // MaximumPout needs no range check before the search.
                    findMaxPout(ref refX, ref refY1, ref refY2);
                    if (validateCPtAgainstLogMagData(RefY1dBm - GainCompressionPt, this.LogMagData))
                        this.findXdBCompressionPtData(ref compPt, plotData, freqIndex);
                    else
                        this.setGainCompressToNotFound(freqIndex, ref compPt);
                    break;
                case GainCompressionRef.Pset:
                    if (validPowerInAgainstPowerRange(this.SysCtrl.HoldSetup.HoldCondition.HoldPower,
                        this.PowerSweepPortPower.EffPowerList))
                    {
                        findPset(ref refX, ref refY1, ref refY2);
                        // When the target is out of range for Pset or an input-power reference,
                        // compPt is marked as not found, as for MaximumPout.
                        if (validateCPtAgainstLogMagData(RefY1dBm - GainCompressionPt, this.LogMagData))
                            this.findXdBCompressionPtData(ref compPt, plotData, freqIndex);
                        else
                            this.setGainCompressToNotFound(freqIndex, ref compPt);
                    }
                    else
                    {
                        // An out-of-range reference power marks compPt as not found and reports
                        // the error.
                        this.setGainCompressToNotFound(freqIndex, ref compPt);
                        this.ChannelComponents.InformClientOfDisplayMessage(chanNum, "Invalid reference value", DisplayInfoType.Error);
                    }
                    break;
                case GainCompressionRef.GainCompressionValue:
                    if (validPowerInAgainstPowerRange(GainCompressionRefValue, this.PowerSweepPortPower.EffPowerList))
                    {
                        this.findInputPower(GainCompressionRefValue, ref refX, ref refY1, ref refY2);
                        if (validateCPtAgainstLogMagData(RefY1dBm - GainCompressionPt, this.LogMagData))
                            this.findXdBCompressionPtData(ref compPt, plotData, freqIndex);
                        else
                            this.setGainCompressToNotFound(freqIndex, ref compPt);
                    }
                    else
                    {
                        this.setGainCompressToNotFound(freqIndex, ref compPt);
                        this.ChannelComponents.InformClientOfDisplayMessage(chanNum, "Invalid reference value", DisplayInfoType.Error);
                    }
                    break;
            }
            #endregion
        }
        /// <summary>
        /// Sets compPt to NaN and may post a warning naming the channel, trace and frequency. With
        /// SuppressStatusMessage set, it does nothing, so compPt keeps its value. The warning is
        /// skipped when DoNotSendGCSystemMsg is set, during RF or receiver calibration of the
        /// active channel, or while autoscaling.
        /// </summary>
        private void setGainCompressToNotFound(int freqIndex, ref FloatComplex compPt)
        {
            if (!this.SysCtrl.SuppressStatusMessage)
            {
                compPt.Real = float.NaN;
                compPt.Imag = float.NaN;

                if (!SysCtrl.DoNotSendGCSystemMsg && !SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.RFCalibrator.InRFCalState
                        && !SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.RcvrCalModule.InRcvrCalState
                        && this.SysCtrl.SystemState != SystemStateEnum.Autoscaling)
                {

                    // freqIndex is mapped through FrequencyIndexes before FrequencyList is read.
                    double currentFreq = this.ChannelComponents.FrequencyList[this.ChannelComponents.FrequencyIndexes[freqIndex]];
                    string errStr = chanNum.ToString() + "-" + traceNum.ToString() + ": gain compression not found at " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(currentFreq, Terminator.TerminatorType.Hz);
                    this.ChannelComponents.InformClientOfDisplayMessage(errStr, DisplayInfoType.Warning);
                    // Just let it sleep for a while so that it's not repeating when dotted circle icon appeared
                    Thread.Sleep(1);
                }
            }
        }
        /// <summary>
        /// The index is found on LogMagData built from measData, but the value is taken from
        /// plotData; GetInterpolatedGCValue then replaces logMagData with plotData's log magnitude.
        /// </summary>
        private void findXdBCompressionPtData(ref FloatComplex compPt, List<FloatComplex> plotData, int freqIndex)
        {
            float index = this.FindClosestCPtPowerIndex(RefY1dBm - GainCompressionPt, this.LogMagData, this.PowerSweepPortPower.PowerIndexList);
            if (!float.IsNaN(index))
            {
                compPt = GetInterpolatedGCValue(index, plotData);
                if (float.IsNaN(compPt.Real) || float.IsNaN(compPt.Imag))
                    this.setGainCompressToNotFound(freqIndex, ref compPt);
            }
            else
                this.setGainCompressToNotFound(freqIndex, ref compPt);
        }
        #endregion

        #region helper Method
        /// <summary>
        /// Phase in degrees: Atan2 in radians times 180/π (57.29578).
        /// </summary>
        private List<float> ConvertRItoPhase(List<FloatComplex> data)
        {
            List<float> result = new List<float>(data.Count);
            for (int i = 0; i < data.Count; i++)
            {
                result.Add(57.29578f * NMathFunctions.Atan2(data[i].Imag, data[i].Real));
            }
            return result;
        }
        /// <summary>
        /// Interpolates magnitude in dB and phase in degrees separately at the fractional index,
        /// then rebuilds the complex value with magnitude 10^(dB/20); 6.02 dB at 90 degrees gives
        /// about (0, 2). As a side effect, logMagData now holds plotData's log magnitude.
        /// </summary>
        private FloatComplex GetInterpolatedGCValue(float index, List<FloatComplex> dataBuff)
        {
            List<float> phase = ConvertRItoPhase(dataBuff);
            this.logMagData = convertRItoLogMag(dataBuff);
            float dB = GetInterpolatedMrkrValue(index, this.logMagData);
            float deg = GetInterpolatedMrkrValue(index, phase);
            FloatComplex interValue = new FloatComplex(1);
            float real, imaginary;
            double tempdB = Math.Pow(10, dB / 20);
            double tempdeg = (double)deg * Math.PI / 180;

            real = (float)(tempdB * Math.Cos(tempdeg));// calculate real value
            imaginary = (float)(tempdB * Math.Sin(tempdeg));// calculate imaginary value

            interValue.Real = real;
            interValue.Imag = imaginary;
            return interValue;
        }
        #endregion

        #region Data Processing
        /// <summary>
        /// Runs only in power sweep mode, under a lock on the RawData list. Normalization runs
        /// first, so the indicators are computed from the normalized samples.
        /// </summary>
        public override void PerformProcessing()
        {
            lock (RawData)
            {
                if (this.ChannelComponents.ApplicationConfiguration.IsPowerSweepMode)
                {
                    if (SelfNormalize)
                        this.GenerateNormalizedData();
                    if (this.IsGCIndicatorOn)
                        this.updateIndicator();
                }
            }
        }
        #endregion

        #region Utility
        /// <summary>
        /// Hides the indicators and clears isGCIndicatorOn through the field, bypassing the setter.
        /// No event is raised, and previousIndicatorState is kept for
        /// SetGainCompressionIndicatorOnIfNeeded.
        /// </summary>
        public void SetGainCompressionIndicatorOffIfNeeded()
        {
            if (this.IsGCIndicatorOn)
            {
                this.setIndicatorOn(false);
                this.isGCIndicatorOn = false;
            }
        }
        /// <summary>
        /// Restores the indicators only if previousIndicatorState says they were chosen on;
        /// positions are not recomputed here, only on the next updateIndicator.
        /// </summary>
        public void SetGainCompressionIndicatorOnIfNeeded()
        {
            if (this.previousIndicatorState)
            {
                this.setIndicatorOn(true);
                this.isGCIndicatorOn = true;
            }
        }

        #endregion

        /// <summary>
        /// Reads the keys written by GetObjectData. Any failure is swallowed, so fields after the
        /// failing key keep their initial values, such as gainCompressionPt 1. Channel, trace,
        /// parent and previousIndicatorState are not restored, and no action class is passed to the
        /// base.
        /// </summary>
        public GainCompression(SerializationInfo info, StreamingContext context)
        {
            try
            {
                gainCompressRefEnum = (MTEnum.GainCompressionRef)info.GetValue("GainCompressionRefEnum", typeof(MTEnum.GainCompressionRef));
                gainCompressionRefValue =(float)info.GetValue("GainCompressionRefValue", typeof(float));
                gainCompressionPt = (float)info.GetValue("GainCompressionPt", typeof(float));
                selfNormalize = info.GetBoolean("SelfNormalize");
                isGCIndicatorOn = info.GetBoolean("GCIndicator");
                upperGcIndicators = (IGCIndicatorCollection)info.GetValue("UpperIndicators",typeof(IGCIndicatorCollection));
                lowerGcIndicators = (IGCIndicatorCollection)info.GetValue("LowerIndicators",typeof(IGCIndicatorCollection));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Key names must match those read by the serialization constructor; any failure is
        /// swallowed.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("GainCompressionRefEnum", this.gainCompressRefEnum);
                info.AddValue("GainCompressionRefValue", this.gainCompressionRefValue);
                info.AddValue("GainCompressionPt", this.gainCompressionPt);
                info.AddValue("SelfNormalize", this.selfNormalize);
                info.AddValue("GCIndicator", this.isGCIndicatorOn);
                info.AddValue("UpperIndicators", this.upperGcIndicators);
                info.AddValue("LowerIndicators", this.lowerGcIndicators);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Copies the settings straight into the fields, so no events are raised and no validation
        /// or updateIndicator runs. Indicators are shown only when the clone had them on and the
        /// channel is in power sweep mode. If the clone had them on outside that mode, visibility
        /// is left as it was.
        /// </summary>
        public void InitializeFromClone(IGainCompression clone)
        {
            this.gainCompressRefEnum = clone.GainCompressRefEnum;
            this.gainCompressionRefValue = clone.GainCompressionRefValue;
            this.gainCompressionPt = clone.GainCompressionPt;
            this.selfNormalize = clone.SelfNormalize;
            this.isGCIndicatorOn = clone.IsGCIndicatorOn;
            this.previousIndicatorState = this.isGCIndicatorOn;
            ((GCIndicatorCollection)this.UpperIndicators).InitializeFromClone(clone.UpperIndicators);
            ((GCIndicatorCollection)this.LowerIndicators).InitializeFromClone(clone.LowerIndicators);

            if (clone.IsGCIndicatorOn)
            { 
                if (this.ChannelComponents.ApplicationConfiguration.IsPowerSweepMode)
                     this.setIndicatorOn(true);
            }
            else
                this.setIndicatorOn(false);
        }
        /// <summary>
        /// Goes through the setters, so each changed value raises its event, and the earlier
        /// setters redraw the indicators while they are still on. previousIndicatorState is reset
        /// explicitly because the IsGCIndicatorOn setter does nothing when the flag is already
        /// false.
        /// </summary>
        public void SetToDefault()
        {
            this.GainCompressRefEnum = MTEnum.GainCompressionRef.MaximumPout;
            this.GainCompressionRefValue = 0;
            this.GainCompressionPt = 1;
            this.SelfNormalize = false;
            this.IsGCIndicatorOn = false;
            this.previousIndicatorState = false;
        }
    }
}
