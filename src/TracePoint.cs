/*
 * Holds per-channel measurement storage and external analog output settings. ChannelData keeps one
 * list of TracePoint per receiver, all held at the same length by Init, plus per-port DspParam
 * settings in a DSPParamsList. ExtAnalogOut holds the mode, on/off state, voltage range and pulse
 * width, and owns a TTLLevelCollection and a DrivenPortVoltCollection. Its setters raise change
 * events and, mostly only while the output is on, set the DSPSendExtAnalogOutConfig flag on the
 * action class and call SettingChanges. ExtAnalogOut and both collections serialize themselves
 * under named keys; ActionClass and chanNum are not written, so a deserialized ExtAnalogOut keeps
 * their defaults until they are assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.HardwareAbstraction;
using ObneTec;
using ObneTec.VNAException;
using AC_ManagedDspTypes;
using CenterSpace.NMath.Core;


namespace VallaLio.Impl
{
    /// <summary>
    /// One measured point: four complex receiver values converted to FloatComplex, with two DC
    /// readings and extra per-point fields.
    /// </summary>
    [Serializable]
    class TracePoint
    {
        // DSP firmware sent one row of program data at a time
        // Each element of DC1 represents a program pass.
        public FloatComplex a1, a2, b1, b2;
        /// <summary>
        /// yValue, measurementDirection and gainSettingBitmap are not set by either constructor, so
        /// they start at zero.
        /// </summary>
        public float dc1, dc2, yValue;
        public ushort measurementDirection;
        public ushort gainSettingBitmap;

        /// <summary>
        /// Zeroed point; AddTracePoints uses this constructor to pad each receiver list.
        /// </summary>
        public TracePoint() { a1 = new FloatComplex(); a2 = new FloatComplex(); b1 = new FloatComplex(); b2 = new FloatComplex(); }
        /// <summary>
        /// Copies the real and imag parts of each DSP complex struct into a new FloatComplex.
        /// </summary>
        public TracePoint(DspConst.CMPLX a1, DspConst.CMPLX a2, DspConst.CMPLX b1, DspConst.CMPLX b2, float dc1, float dc2)
        {
            this.a1 = new FloatComplex(a1.real, a1.imag);
            this.a2 = new FloatComplex(a2.real, a2.imag);
            this.b1 = new FloatComplex(b1.real, b1.imag);
            this.b2 = new FloatComplex(b2.real, b2.imag);
            this.dc1 = dc1;
            this.dc2 = dc2;
        }
    }

    /// <summary>
    /// Plain bag of per-port DSP settings with no validation; every field starts at zero, false or
    /// the enum default.
    /// </summary>
    [Serializable]
    class DspParam
    {
        uint traceStartIndex;
        public uint TraceStartIndex
        {
            get { return traceStartIndex; }
            set { traceStartIndex = value; }
        }

        uint traceStopIndex;
        public uint TraceStopIndex
        {
            get { return traceStopIndex; }
            set { traceStopIndex = value; }
        }

        uint dspSweepCount;
        public uint DspSweepCount
        {
            get { return dspSweepCount; }
            set { dspSweepCount = value; }
        }

        bool synchronizeDisplay;
        public bool SynchronizeDisplay
        {
            get { return synchronizeDisplay; }
            set { synchronizeDisplay = value; }
        }

        uint mtSweepCount;
        public uint MtSweepCount
        {
            get { return mtSweepCount; }
            set { mtSweepCount = value; }
        }

        DspConst.MEAS_PARAM measTranslationParam;
        public DspConst.MEAS_PARAM MeasTranslationParam
        {
            get { return measTranslationParam; }
            set { measTranslationParam = value; }
        }

        uint pwrSwp_FreqIndex;
        public uint PwrSwp_FreqIndex
        {
            get { return pwrSwp_FreqIndex; }
            set { pwrSwp_FreqIndex = value; }
        }

        int pointCount;

        public int PointCount
        {
            get { return pointCount; }
            set { pointCount = value; }
        }
        DspConst.DC_TYPE dcParam;

        public DspConst.DC_TYPE DCParam
        {
            get { return dcParam; }
            set { dcParam = value; }
        }
    }

    /// <summary>
    /// To keep track of all DSP Parameter associaed with a paticular receiver.
    /// </summary>
    [Serializable]
    class DSPParamsList
    {
        /// <summary>
        /// One DspParam per port, addressed by the port enum's integer value.
        /// </summary>
        List<DspParam> dspParams;

        internal List<DspParam> DspParams
        {
            get { return dspParams; }
            set { dspParams = value; }
        }

        /// <summary>
        /// Casts the key to int, so a port whose value is not below the list count throws from
        /// List.
        /// </summary>
        internal DspParam this[MTEnum.PortNumberEnum key]
        {
            get { return DspParams[(int)key]; } 
            set { DspParams[(int)key] = value; }
        }

        /// <summary>
        /// Fills the list with numPorts fresh DspParam objects; zero ports gives an empty list.
        /// </summary>
        public DSPParamsList(int numPorts)
        {
            dspParams = new List<DspParam>(numPorts);
            for (int i = 0; i < numPorts; ++i)
            {
                DspParam dspParam = new DspParam();
                dspParams.Add(dspParam); 
            }
        }
    }

    /// <summary>
    /// Trace storage for one channel: per-receiver point lists, the reference receiver and per-port
    /// DSP parameters.
    /// </summary>
    [Serializable]
    class ChannelData
    {
        private DSPParamsList dspParams;

        public DSPParamsList DspParams
        {
            get { return dspParams; }
            set { dspParams = value; }
        }
        private MTEnum.PortNumberEnum refChannel;

        public MTEnum.PortNumberEnum RefChannel
        {
            get { return refChannel; }
            set { refChannel = value; }
        }

        /// <summary>
        /// One list per receiver from Receiver_A to Ext_B; Init keeps every list the same length,
        /// and the Receiver_A count stands for all of them.
        /// </summary>
        private Dictionary<MTEnum.PortNumberEnum, List<TracePoint>> tracePoints;

        /// <summary>
        /// Starts at the default count so the getter has a value before Init runs.
        /// </summary>
        private uint numPoints = DspInterfaceClass.DefaultDataPoints;
        public uint NumPoints 
        {
            get
            {
                // The getter and setter lock the same object, so a read cannot interleave with a
                // resize done through this property; TracePoints and the other members take no
                // lock.
                lock (this)
                {
                    return numPoints;
                }
            }
            set
            {
                lock (this)
                {
                    // Setting the value Init already has only repeats validation and changes no
                    // list.
                    this.Init(value);
                }
            }
        }

        /// <summary>
        /// Kept apart from numPoints; it is neither validated nor resized with the lists.
        /// </summary>
        private uint displayNumPoints = HardwareAbstraction.DspInterfaceClass.DefaultDataPoints;
        public uint DisplayNumPoints
        {
            get { return displayNumPoints; }
            set { displayNumPoints = value; }
        }
        /// <summary>
        /// Replaces the whole dictionary; a later Init compares its target against the Receiver_A
        /// list of whatever dictionary is stored here.
        /// </summary>
        public Dictionary<MTEnum.PortNumberEnum, List<TracePoint>> TracePoints
        {
            get { return tracePoints; }
            set { tracePoints = value; }
        }


        /// <summary>
        /// This class manages the space for TracePoint.
        /// </summary>
        public ChannelData(int numPorts)
        {
            // Init runs before the parameter list is created.
            this.Init(DspInterfaceClass.DefaultDataPoints);
            dspParams = new DSPParamsList(numPorts);
        }

        public ChannelData(uint numPoints, int numPorts)
        {
            // An out-of-range numPoints throws here, before DspParams is assigned.
            this.Init(numPoints);
            this.DspParams = new DSPParamsList(numPorts);
        }


        /// <summary>
        /// Accepts 1 to MaximumPoints, stores the count, creates the lists on first use, then grows
        /// or shrinks every list to match. For example, with lists of 201 points, Init(401) appends
        /// 200 points to each list and Init(101) removes the last 100 from each; an equal count
        /// changes nothing.
        /// </summary>
        private void Init(uint numPoints)
        {
            // Zero and anything above MaximumPoints are rejected before any field or list changes.
            if (numPoints == 0 || numPoints > DspInterfaceClass.MaximumPoints)
            {
                throw new ArgumentOutOfRangeException("Number of data point out of range");
            }
            this.numPoints = numPoints;
            CreateTracePoints();
            // Comparing only Receiver_A works because every path here changes all lists by the
            // same amount.
            if (numPoints > this.TracePoints[MTEnum.PortNumberEnum.Receiver_A].Count)
            {
                this.AddTracePoints(numPoints);
            }
            if (numPoints < this.TracePoints[MTEnum.PortNumberEnum.Receiver_A].Count)
            {
                this.ReduceTracePoints(numPoints);
            }
        }

        /// <summary>
        /// Runs its body only while the dictionary is null, so existing lists and their points
        /// survive a later Init.
        /// </summary>
        private void CreateTracePoints()
        {
            if (tracePoints == null)
            {
                tracePoints = new Dictionary<MTEnum.PortNumberEnum, List<TracePoint>>(
                    Enum.GetValues(typeof(MTEnum.PortNumberEnum)).Length);
                // Steps through the enum's integer values from Receiver_A to Ext_B inclusive; each
                // list starts empty with room for DefaultDataPoints + 1 entries.
                for (MTEnum.PortNumberEnum rcv = MTEnum.PortNumberEnum.Receiver_A; rcv <= MTEnum.PortNumberEnum.Ext_B; ++rcv)
                {
                    tracePoints[rcv] = new List<TracePoint>((int)DspInterfaceClass.DefaultDataPoints + 1);
                }
            }
        }

        /// <summary>
        /// The shortfall is measured once on Receiver_A and applied to every list; for example, 201
        /// existing points and numPoints 401 append 200 new points to each.
        /// </summary>
        private void AddTracePoints(uint numPoints)
        {
            int pointsToAdd = (int)numPoints - this.TracePoints[MTEnum.PortNumberEnum.Receiver_A].Count;
            for (MTEnum.PortNumberEnum rcv = MTEnum.PortNumberEnum.Receiver_A; rcv <= MTEnum.PortNumberEnum.Ext_B; ++rcv)
            {
                for (int i = 0; i < pointsToAdd; ++i)
                {
                    this.tracePoints[rcv].Add(new TracePoint());
                }
            }
        }

        /// <summary>
        /// Cuts each list back to numPoints by removing its tail; for example, 401 points and
        /// numPoints 201 give startIndex 201 and remove 200 entries.
        /// </summary>
        private void ReduceTracePoints(uint numPoints)
        {
            int pointsToRemove = this.TracePoints[MTEnum.PortNumberEnum.Receiver_A].Count - (int)numPoints;
            int startIndex = (int)numPoints;
            for (MTEnum.PortNumberEnum rcv = MTEnum.PortNumberEnum.Receiver_A; rcv <= MTEnum.PortNumberEnum.Ext_B; ++rcv)
            {
                this.tracePoints[rcv].RemoveRange(startIndex, pointsToRemove);

                //work around for SuSE Linux why major heap allocation at .NET3.5, reference http://msdn.microsoft.com/en-us/library/fy2tf07z%28v=VS.80%29.aspx
                if (HelperFunctions.CallTrimExcess(this.tracePoints[rcv]))
                {
                    // TrimExcess leaves capacity alone when the list fills about 90% of it, so
                    // assigning Capacity = Count afterwards forces the exact size; both run only
                    // when CallTrimExcess returns true.
                    this.tracePoints[rcv].TrimExcess();
                    this.tracePoints[rcv].Capacity = this.tracePoints[rcv].Count;
                }
            }
        }
    }

    /// <summary>
    /// Settings of one channel's external analog output. A changed value raises its event, and the
    /// DSP is told through the action class flag and SettingChanges.
    /// </summary>
    [Serializable]
    class ExtAnalogOut : IExtAnalogOut, ISerializable
    {
        /// <summary>
        /// A new instance starts in AnalogPulseOut mode, while SetToDefault uses ExtAlg.
        /// </summary>
        ObneTec.MTEnum.AnalogOutMode analogOutMode = ObneTec.MTEnum.AnalogOutMode.AnalogPulseOut;
        bool isAnalogOutOn;
        float startV, stopV, pulseWidth;
        internal ObneTec.MTEnum.ChannelEnum chanNum;
        ObneTec.ITTLLevelCollection ttlLevelCollection;
        ObneTec.IDrivenPortVoltCollection drivenPortVoltCollection;

        VallaLio.Impl.ActionClass.IIActionClass actionClass;
        internal VallaLio.Impl.ActionClass.IIActionClass ActionClass
        {
            get { return this.actionClass; }
            set { this.actionClass = value; }
        }

        /// <summary>
        /// Both per-port collections receive this instance as parent; no flag is set and
        /// SettingChanges is not called here, and the voltages and width start at zero.
        /// </summary>
        public ExtAnalogOut(ObneTec.MTEnum.ChannelEnum chanNum, VallaLio.Impl.ActionClass.IIActionClass actionClass, int maxPort)
        {
            this.ttlLevelCollection = new TTLLevelCollection(this, maxPort);
            this.drivenPortVoltCollection = new DrivenPortVoltCollection(this, maxPort);
            this.ActionClass = actionClass;
            this.chanNum = chanNum;
        }

        /// <summary>
        /// Reads the keys GetObjectData writes; any failure is logged to the event log and
        /// rethrown, and ActionClass and chanNum stay unset.
        /// </summary>
        public ExtAnalogOut(SerializationInfo info, StreamingContext context)
        {
            try
            {
                this.analogOutMode = (ObneTec.MTEnum.AnalogOutMode)info.GetValue("AnalogOutMode", typeof(ObneTec.MTEnum.AnalogOutMode));
                this.isAnalogOutOn = info.GetBoolean("IsAnalogOutOn");
                this.startV = (float)info.GetValue("StartV", typeof(float));
                this.stopV = (float)info.GetValue("StopV", typeof(float));
                this.pulseWidth = (float)info.GetValue("PulseWidth", typeof(float));
                this.ttlLevelCollection = (ObneTec.ITTLLevelCollection)info.GetValue("TTLLevelColl", typeof(ObneTec.ITTLLevelCollection));
                this.drivenPortVoltCollection = (ObneTec.IDrivenPortVoltCollection)info.GetValue("DrivenPortVoltColl", typeof(ObneTec.IDrivenPortVoltCollection));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of ExtAnalogOut", ex);
                throw ex;
            }
        }

        #region ISerializable Members

        /// <summary>
        /// A failure is logged but not rethrown, so serialization goes on with whatever values were
        /// already added.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("AnalogOutMode", this.analogOutMode);
                info.AddValue("IsAnalogOutOn", this.isAnalogOutOn);
                info.AddValue("StartV", this.startV);
                info.AddValue("StopV", this.stopV);
                info.AddValue("PulseWidth", this.pulseWidth);
                info.AddValue("TTLLevelColl", this.ttlLevelCollection);
                info.AddValue("DrivenPortVoltColl", this.drivenPortVoltCollection);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of ExtAnalogOut.", ex);
            }
        }
        #endregion

        /// <summary>
        /// Copies the scalar fields directly, with no range check or change event, then the
        /// per-port collections. It always flags the DSP config and calls SettingChanges, whether
        /// or not the output is on. The casts require the concrete collection types.
        /// </summary>
        public void InitializeFromClone(ObneTec.IExtAnalogOut clone)
        {
            this.analogOutMode = clone.AnalogOutMode;
            this.isAnalogOutOn = clone.IsAnalogOutOn;
            this.startV = clone.StartV;
            this.stopV = clone.StopV;
            this.pulseWidth = clone.PulseWidth;

            ((TTLLevelCollection)this.TTLLevelCollection).InitializeFromClone(clone.TTLLevelCollection);
            ((DrivenPortVoltCollection)this.DrivenPortVoltCollection).InitializeFromClone(clone.DrivenPortVoltCollection);

            this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSendExtAnalogOutConfig);
            this.ActionClass.SettingChanges();
        }

        /// <summary>
        /// Resets to ExtAlg mode, off, 0 V to 1 V and zero width, then always flags the DSP config,
        /// like InitializeFromClone.
        /// </summary>
        internal void SetToDefault()
        {
            this.analogOutMode = ObneTec.MTEnum.AnalogOutMode.ExtAlg;
            this.isAnalogOutOn = false;
            this.startV = 0f;
            this.stopV = 1f;
            this.pulseWidth = 0f;

            ((TTLLevelCollection)this.TTLLevelCollection).SetToDefault();
            ((DrivenPortVoltCollection)this.DrivenPortVoltCollection).SetToDefault();

            this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSendExtAnalogOutConfig);
            this.ActionClass.SettingChanges();
        }

        #region IExtAnalogOut Members

        /// <summary>
        /// Acts only on a real change; the mode event fires before the DSP flag, and the DSP is
        /// told only while the output is on.
        /// </summary>
        public ObneTec.MTEnum.AnalogOutMode AnalogOutMode
        {
            get { return this.analogOutMode; }
            set
            {
                if (this.analogOutMode != value)
                {
                    try
                    {
                        this.analogOutMode = value;
                        if (this.AnalogOutModeChangeEvent != null)
                        {
                            this.AnalogOutModeChangeEvent(this, new ObneTec.ThreeParamEventArgs<ObneTec.MTEnum.AnalogOutMode>(this.analogOutMode, this.chanNum, this.ActionClass.AppName));
                        }

                        if (this.IsAnalogOutOn)
                        {
                            this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSendExtAnalogOutConfig);
                            this.ActionClass.SettingChanges();
                        }
                    }
                    catch (Exception err)
                    {
                        throw err;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on a real change. Switching on is refused in ModularBroadband configuration,
        /// and the state stays unchanged in that case; switching off is always allowed.
        /// </summary>
        public bool IsAnalogOutOn
        {
            get { return this.isAnalogOutOn; }
            set
            {
                if (this.isAnalogOutOn != value)
                {
                    try
                    {
                       
                        // Only switching on checks the application config; its lookup goes through
                        // ActionClass, so ActionClass must be set.
                        if (value == true)
                        {
                            bool modularMode = this.ActionClass.ChannelComponents.SysControl.ChannelCollection[this.chanNum].CurrentApplication.AppConfigType == MTEnum.AppConfigType.ModularBroadband;
                            if (modularMode)
                            {
                                throw new VNAArgumentException(ExceptionEnum.VNA_Invalid_Argument_Exception, "Not allowed while in Modular-BB mode.", "Not Allowed.");
                            }
                        }
                        this.isAnalogOutOn = value;
                        if (this.AnalogOutChangeEvent != null)
                        {
                            this.AnalogOutChangeEvent(this, new ThreeParamEventArgs<bool>(this.isAnalogOutOn, this.chanNum, this.ActionClass.AppName));
                        }

                        // Unlike the other setters this flag is set whether the output turns on or
                        // off, since the on/off state itself must reach the DSP.
                        this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSendExtAnalogOutConfig);
                        this.ActionClass.SettingChanges();
                    }
                    catch (VNAArgumentException vnaArgEx)
                    {
                        throw vnaArgEx;
                    }
                    catch (Exception err)
                    {
                        throw err;

                    }

                }
            }
        }

        /// <summary>
        /// tmp starts as the old value and the validator overwrites it, with a clamped limit before
        /// it throws. The finally block therefore stores tmp, raises the event and informs the DSP
        /// even when the value was rejected. For example, setting 12 stores 10, raises
        /// StartVChangeEvent, then the caller gets the VNAArgumentException; setting 5 stores 5.
        /// </summary>
        public float StartV
        {
            get { return this.startV; }
            set
            {
                if (this.startV != value)
                {
                    float tmp = this.startV;
                    try
                    {
                        this.validateVoltageRange(value, ref tmp);
                    }
                    catch (Exception err)
                    {
                        throw err;
                    }
                    finally
                    {
                        this.startV = tmp;
                        if (this.StartVChangeEvent != null)
                        {
                            this.StartVChangeEvent(this, new ThreeParamEventArgs<float>(this.startV, this.chanNum, this.ActionClass.AppName));
                        }

                        if (this.IsAnalogOutOn)
                        {
                            this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSendExtAnalogOutConfig);
                            this.ActionClass.SettingChanges();
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Same clamp-then-throw flow as StartV; for example, -15 stores -10, raises the event,
        /// then throws.
        /// </summary>
        public float StopV
        {
            get { return this.stopV; }
            set
            {
                if (this.stopV != value)
                {
                    float tmp = this.stopV;
                    try
                    {
                        this.validateVoltageRange(value, ref tmp);
                    }
                    catch (Exception err)
                    {
                        throw err;
                    }
                    finally
                    {
                        this.stopV = tmp;
                        if (this.StopVChangeEvent != null)
                        {
                            this.StopVChangeEvent(this, new ThreeParamEventArgs<float>(this.stopV, this.chanNum, this.ActionClass.AppName));
                        }

                        if (this.IsAnalogOutOn)
                        {
                            this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSendExtAnalogOutConfig);
                            this.ActionClass.SettingChanges();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as StartV with the range 0 s to 10 s; for example, -1 stores 0, raises the
        /// event, then throws.
        /// </summary>
        public float PulseWidth
        {
            get { return this.pulseWidth; }
            set
            {
                if (this.pulseWidth != value)
                {
                    float tmp = this.pulseWidth;
                    try
                    {
                        this.validatePulseWidth(value, ref tmp);
                    }
                    catch (Exception err)
                    {
                        throw err;
                    }
                    finally
                    {
                        this.pulseWidth = tmp;
                        if (this.PulseWidthChangeEvent != null)
                        {
                            this.PulseWidthChangeEvent(this, new ThreeParamEventArgs<float>(this.pulseWidth, this.chanNum, this.ActionClass.AppName));
                        }
                        if (this.IsAnalogOutOn)
                        {
                            this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSendExtAnalogOutConfig);
                            this.ActionClass.SettingChanges();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A replacement must be the concrete TTLLevelCollection, because InitializeFromClone and
        /// SetToDefault cast to it.
        /// </summary>
        public ObneTec.ITTLLevelCollection TTLLevelCollection
        {
            get { return this.ttlLevelCollection; }
            set { this.ttlLevelCollection = value; }
        }


        /// <summary>
        /// A replacement must be the concrete DrivenPortVoltCollection, because InitializeFromClone
        /// and SetToDefault cast to it.
        /// </summary>
        public ObneTec.IDrivenPortVoltCollection DrivenPortVoltCollection
        {
            get { return this.drivenPortVoltCollection; }
            set { this.drivenPortVoltCollection = value; }
        }

        /// <summary>
        /// The sender is this instance and the arguments are ThreeParamEventArgs carrying the new
        /// value, the channel and the app name; the events are typed as plain EventHandler, so
        /// handlers must cast the arguments.
        /// </summary>
        public event EventHandler AnalogOutModeChangeEvent;

        public event EventHandler AnalogOutChangeEvent;

        public event EventHandler StartVChangeEvent;

        public event EventHandler StopVChangeEvent;

        public event EventHandler PulseWidthChangeEvent;

        /// <summary>
        /// Accepts -10 V to 10 V inclusive; outside that range it writes the nearest limit into
        /// rstValue before throwing, so the caller can still store a clamped value.
        /// </summary>
        private void validateVoltageRange(float volts, ref float rstValue)
        {
            if (volts > 10)
            {
                rstValue = 10;
                throw new VNAArgumentException(ExceptionEnum.VNA_Invalid_Argument_Exception, "Max voltage is 10V", "Not Allowed.");
            }
            else if (volts < -10)
            {
                rstValue = -10;
                throw new VNAArgumentException(ExceptionEnum.VNA_Invalid_Argument_Exception, "Min voltage is -10V", "Not Allowed.");
            }
            else
            {
                rstValue = volts;
            }
        }

        /// <summary>
        /// Accepts 0 s to 10 s inclusive; outside that range it writes the nearest limit into
        /// rstValue before throwing.
        /// </summary>
        private void validatePulseWidth(float seconds, ref float rstValue)
        {
            if (seconds > 10)
            {
                rstValue = 10f;
                throw new VNAArgumentException(ExceptionEnum.VNA_Invalid_Argument_Exception, "Max pulse width is 10s", "Not Allowed.");
            }
            else if (seconds < 0)
            {
                rstValue = 0;
                throw new VNAArgumentException(ExceptionEnum.VNA_Invalid_Argument_Exception, "Min pulse width is 0s", "Not Allowed.");
            }
            else
            {
                rstValue = seconds;
            }
        }
        #endregion

        /// <summary>
        /// This method get called when the value of one of the properties has changed.
        /// If informDSP is true and the analog output is on, the given action flag
        /// is set and the setting change is triggered.
        /// </summary>
        /// <param name="informDSP">Whether the DSP is to be informed of the change.</param>
        internal void InformClientOfChange(bool informDSP, VallaLio.Impl.ActionClass.ActionBitField.Flag flag)
        {
            // With informDSP false, or with the output off, nothing happens; otherwise the
            // caller's flag is used rather than DSPSendExtAnalogOutConfig.
            if (informDSP)
            {
                if (this.IsAnalogOutOn)
                {  
                    this.ActionClass.ActionFlag.SetOn(flag);
                    this.ActionClass.SettingChanges();
                }
            }
        }

    }


    /// <summary>
    /// Per-port TTL levels of one analog output, each created with the owning ExtAnalogOut as
    /// parent.
    /// </summary>
    [Serializable]
    class TTLLevelCollection : ObneTec.ITTLLevelCollection, ISerializable
    {

        List<ObneTec.ITTLLevel> ttlLevel;

        internal TTLLevelCollection(ExtAnalogOut parent, int maxPorts)
        {
            this.ttlLevel = new List<ITTLLevel>(maxPorts);

            // Creates entries for enum values from Receiver_A up to, but not including, the value
            // equal to maxPorts.
            for (MTEnum.PortNumberEnum i = MTEnum.PortNumberEnum.Receiver_A; i < (MTEnum.PortNumberEnum)maxPorts; ++i)
            {
                ITTLLevel ttl = new TTLLevel(i, parent);
                this.ttlLevel.Add(ttl);
            }
        }

        /// <summary>
        /// Restores the list stored under TTLLevels by GetObjectData.
        /// </summary>
        public TTLLevelCollection(SerializationInfo info, StreamingContext context)
        {
            this.ttlLevel = (List<ObneTec.ITTLLevel>)info.GetValue("TTLLevels", typeof(List<ObneTec.ITTLLevel>));
        }

        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("TTLLevels", this.ttlLevel);
        }
        #endregion

        /// <summary>
        /// Copies only the first two ports whatever maxPorts was; the clone is read by port enum
        /// and this list by position, and fewer than two entries throws.
        /// </summary>
        internal void InitializeFromClone(ObneTec.ITTLLevelCollection clone)
        {
            for (int portIdx = 0; portIdx < 2; portIdx++)
            {
                ((TTLLevel)this.ttlLevel[portIdx]).InitializeFromClone(clone[(ObneTec.MTEnum.PortNumberEnum)portIdx]);
            }
        }

        /// <summary>
        /// Resets only the first two entries.
        /// </summary>
        public void SetToDefault()
        {
            for (int portIdx = 0; portIdx < 2; portIdx++)
            {
                ((TTLLevel)this.ttlLevel[portIdx]).SetToDefault();
            }
        }

        #region ITTLLevelCollection Members

        /// <summary>
        /// Looks up by the enum's integer value, so the key must be below the list count.
        /// </summary>
        public ObneTec.ITTLLevel this[MTEnum.PortNumberEnum key]
        {
            get { return this.ttlLevel[(int)key]; }
            set { this.ttlLevel[(int)key] = value; }
        }

        public IEnumerator<ObneTec.ITTLLevel> GetEnumerator()
        {
            return this.ttlLevel.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// Per-port driven voltages of one analog output, built and serialized the same way as
    /// TTLLevelCollection.
    /// </summary>
    [Serializable]
    class DrivenPortVoltCollection : ObneTec.IDrivenPortVoltCollection, ISerializable
    {

        List<ObneTec.IDrivenPortVolt> drivenPortVolt;

        internal DrivenPortVoltCollection(ExtAnalogOut parent, int maxPorts)
        {
            this.drivenPortVolt = new List<IDrivenPortVolt>(maxPorts);

            // Creates entries for enum values from Receiver_A up to, but not including, the value
            // equal to maxPorts.
            for (MTEnum.PortNumberEnum i = MTEnum.PortNumberEnum.Receiver_A; i < (MTEnum.PortNumberEnum)maxPorts; ++i)
            {
                IDrivenPortVolt drivenPortVolt = new DrivenPortVolt(i, parent);
                this.drivenPortVolt.Add(drivenPortVolt);
            }
        }

        /// <summary>
        /// Restores the list stored under DrivenPortVolts by GetObjectData.
        /// </summary>
        public DrivenPortVoltCollection(SerializationInfo info, StreamingContext context)
        {
            this.drivenPortVolt = (List<ObneTec.IDrivenPortVolt>)info.GetValue("DrivenPortVolts", typeof(List<ObneTec.IDrivenPortVolt>));
        }

        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("DrivenPortVolts", this.drivenPortVolt);
        }
        #endregion

        /// <summary>
        /// Copies only the first two ports whatever maxPorts was; fewer than two entries throws.
        /// </summary>
        internal void InitializeFromClone(ObneTec.IDrivenPortVoltCollection clone)
        {
            for (int portIdx = 0; portIdx < 2; portIdx++)
            {
                ((DrivenPortVolt)this.drivenPortVolt[portIdx]).InitializeFromClone(clone[(ObneTec.MTEnum.PortNumberEnum)portIdx]);
            }
        }

        /// <summary>
        /// Resets only the first two entries.
        /// </summary>
        internal void SetToDefault()
        {
            for (int portIdx = 0; portIdx < 2; portIdx++)
            {
                ((DrivenPortVolt)this.drivenPortVolt[portIdx]).SetToDefault();
            }
        }

        #region IDrivenPortVoltCollection Members

        /// <summary>
        /// Looks up by the enum's integer value, so the key must be below the list count.
        /// </summary>
        public ObneTec.IDrivenPortVolt this[MTEnum.PortNumberEnum key]
        {
            get { return this.drivenPortVolt[(int)key]; }
            set { this.drivenPortVolt[(int)key] = value; }
        }

        public IEnumerator<ObneTec.IDrivenPortVolt> GetEnumerator()
        {
            return this.drivenPortVolt.GetEnumerator();
        }

        #endregion
    }

}
