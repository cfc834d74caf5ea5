/*
 * Turns one channel's sweep, calibration, trouble-shooting and source settings into DSP
 * configuration structures, and keeps the channel's shared frequency and index lists in step with
 * those settings. The GenerateXxxList methods resize the lists held by ChannelComponents in place,
 * fill them and end them with a -1 terminator. The GetXxx methods copy those lists and the other
 * settings into the DspConst structures. The Adjust methods clamp sweep bounds, point counts and
 * validator ranges to the limits of the hardware or the caller. ConfigureStartFunction passes
 * start requests to the cached DSP channel. Subclasses supply Execute, Enqueue and
 * OnSettingChanges, and the constructor needs ChannelComponents.SysControl to resolve before the
 * object can be used.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using VallaLio.Impl.Sweep;
using VallaLio.Impl.PostProcessing.Calibration;
using ObneTec.Sweep;
using VallaLio.Impl.PostProcessing;
using AC_IntCommonInterfaces;
using DspIf = AC_ManagedDspTypes.DspConst;
using AC_ManagedDspTypes;
using AC_Ham;
using ObneTec.VNAException;
using System.Collections;

namespace VallaLio.Impl.ActionClass
{
    /// <summary>
    /// Abstract per-channel action base. The fields hold settings copied out of the application
    /// objects, and the protected helpers turn them into DSP structures. Each instance is bound to
    /// one channel number and one application value, both fixed at construction. Derived classes
    /// decide when to regenerate lists and when to send them, through Execute and Enqueue.
    /// </summary>
    [Serializable()]
    abstract class ApplicationActionBase : IIActionClass
    {
        /// <summary>
        /// Channel application common data is available through this object.
        /// </summary>
        IIApplicationAccessPoint channelComponents;
        /// <summary>
        /// Set by SettingChanges and exposed through InputPendingFlag. This class never clears it,
        /// so whoever consumes a pending input has to reset it.
        /// </summary>
        bool inputPendingFlag;
        /// <summary>
        /// The public field and the CommandPendingFlag property read and write the same storage, so
        /// a write through either one is seen by both.
        /// </summary>
        public bool commandPendingFlag;
        /// <summary>
        /// Starts as Clear. GenerateFreqList turns off the CW validator's ActionNeeded bits here
        /// after it moves the CW frequency itself.
        /// </summary>
        private ActionBitField actionBitFlag;
        /// <summary>
        /// Datapoints and DisplayDatapoints write through to this object, so it must be set (the
        /// constructor sets it) before either setter runs.
        /// </summary>
        IICommonAppConfig appConfiguration;
        ObneTec.MTEnum.ChannelEnum chanNum;
        protected ObneTec.MTEnum.ApplicationEnum appName;
        /// <summary>
        /// When true, GenerateFreqList may keep the existing frequency list, forces the stored step
        /// size to 0, and GetFrequencyIndex flags the index structure as CW mode.
        /// </summary>
        bool isCwOn;
        /// <summary>
        /// Its ChannelEnum and Port select which channel and port GetFlatPowerCalConfig and
        /// GetLinearPowerCalConfig load calibration data for.
        /// </summary>
        private HwCalStartFunction startFunction;
        /// <summary>
        /// For IF cal
        /// </summary>
        private DspIf.STOP_FUNCTION stopFunction;
        /// <summary>
        /// For IF cal & Self test
        /// </summary>
        private DspIf.HOLD_FUNCTION holdFunction;
        /// <summary>
        /// For self test
        /// </summary>
        private DspConst.UNHOLD_FUNCTION unHoldFunction;
        /// <summary>
        /// IF BW 
        /// </summary>
        ObneTec.MTEnum.IFBWEnum iFBWEnum;
        /// <summary>
        /// Cast to uint when copied into MEAS_CONFIG.IFBWVal, so any fractional part is dropped
        /// there.
        /// </summary>
        double iFBWVal;
        /// <summary>
        /// Sent unchanged as MEAS_CONFIG.IFBW by GetMeasConfig.
        /// </summary>
        int iFBWDSP;
        /// <summary>
        /// Number of averaged factor
        /// </summary>
        int averaging;
        /// <summary>
        /// Defaults to 5 and is sent as PointCollectNeeded by GetGenChannelConfig unless a subclass
        /// changes it through PtsToCollect.
        /// </summary>
        int ptsToCollect = 5;
        //Number of data points.
        int dataPoints;
        //Number of display data points.
        int displayDataPoints;
        //Sweep time
        DspConst.SWEEP_TYPE sweepType;
        /// <summary>
        /// StartFrequency and StopFrequency are the inputs to the linear and log list generation.
        /// The Adjust methods overwrite them with clamped or caller-given bounds.
        /// </summary>
        double startFrequency;
        double stopFrequency;
        double sweepTime;
        double sweepDelay;
        /// <summary>
        /// Copied into GEN_CHANNEL_CONFIG together with the sweep delay.
        /// </summary>
        DspConst.SWEEP_DELAY_TYPE sweepDelayType;
        uint sweepTimeMode;
        /// <summary>
        /// MinFreq and MaxFreq are the bounds set by the AdjustFreqs and AdjustMinMaxFreqs
        /// overloads. Those methods then clamp the sweep settings against them.
        /// </summary>
        double minFreq;
        double maxFreq;
        /// <summary>
        /// Lock object for ResetChannelInSyncWithDSP. C# interns string literals, so every instance
        /// and any other code that locks on this same literal text shares this single lock.
        /// </summary>
        string strLock = "DspSyncLock";
        /// <summary>
        /// Exposed through ProcessingQueue for post-processing controls. It starts empty.
        /// </summary>
        Queue<IIPostProcessingControl> processingQueue;
        /// <summary>
        /// Each of these four arrays has two entries, one per measurement slot of a sweep. In
        /// AssignSweepCountNeeded a zero MEAS_PARAM or a DC_TYPE.OFF counts as an unused slot.
        /// </summary>
        private DspConst.MEAS_PARAM[] measParamSwp1;
        private DspConst.DC_TYPE[] extAnalogInParamSwp1;
        private DspConst.MEAS_PARAM[] measParamSwp2;
        private DspConst.DC_TYPE[] extAnalogInParamSwp2;

        /// <summary>
        /// Second action bit field, separate from actionBitFlag. It also starts Clear.
        /// </summary>
        protected ActionBitField localAction;
        /// <summary>
        /// These three DSP handles are filled eagerly by the constructor and refilled lazily by
        /// their properties. ConfigureStartFunction uses the dspChannel field directly and relies
        /// on that eager fill.
        /// </summary>
        private IDspChannelCollection dspChannels;
        private IDspSystemChannel dspSystemChannel;
        private IDspChannel dspChannel;
        /// <summary>
        /// Public field and BusyObject property share this instance, which is created once in the
        /// constructor.
        /// </summary>
        public IIActionBusyObject busyObject;
        private bool waitForRegeneratePC = false;
        /// <summary>
        /// The setter of RegenerateWholeSweep also mirrors the value into the channel's
        /// TransmisionReflection object. This field keeps only the local copy returned by the
        /// getter.
        /// </summary>
        private bool regenerateWholeSweep;
        /// <summary>
        /// Kept only as storage for LastSendFreqList. This class never fills it.
        /// </summary>
        private List<double> lastSendFreqList;

        /// <summary>
        /// Raised by SetBeginCalState and SetEndCalState with empty EventArgs.
        /// </summary>
        public event EventHandler OnBeginCalState;
        public event EventHandler OnEndCalState;

        /// <summary>
        /// Derived classes implement the actual action and its queuing. This base only supplies the
        /// list and configuration helpers those implementations call.
        /// </summary>
        public abstract void Execute();
        public abstract void Enqueue();

        /// <summary>
        /// All system-level objects are reached through ChannelComponents, so ChannelComponents
        /// must be set before any of these properties is read. The constructor assigns it first for
        /// that reason.
        /// </summary>
        public ISystemControl ISysCtrl
        {
            get { return ChannelComponents.SysControl; }
        }


        public ISystemConfiguration ISysConfig
        {
            get
            {
                return ISysCtrl.Configuration;
            }
        }

        /// <summary>
        /// A hard cast: any ISysCtrl object that is not a SystemControl throws InvalidCastException
        /// here, and every DSP-handle lookup depends on this cast.
        /// </summary>
        public SystemControl SysCtrl
        {
            get { return ((SystemControl)(ISysCtrl)); }
        }


        public List<double> LastSendFreqList
        {
            get { return lastSendFreqList; }
            set { lastSendFreqList = value; }
        }

        /// <summary>
        /// Fetched from the hardware-access object on every read rather than cached.
        /// </summary>
        protected ICommandQueue DspCommandQueue
        {
            get
            {
                return (SysCtrl.HamClass.GetDspCommandQueue());
            }
        }

        /// <summary>
        /// When the collection is null, all three cached handles are refreshed together.
        /// ChannelNumber is cast to int and used as the channel index.
        /// </summary>
        public IDspChannelCollection DspChannels
        {
            get
            {
                if (dspChannels == null)
                {
                    this.dspChannels = SysCtrl.HamClass.DspChannelCollection;
                    this.dspChannel = dspChannels.GetChannel((int)ChannelNumber);
                    this.dspSystemChannel = SysCtrl.HamClass.DspSystemChannel;
                }
                return (this.dspChannels);
            }
        }



        /// <summary>
        /// Same refresh as DspChannels but triggered by a null channel handle. The collection and
        /// system channel are replaced as well.
        /// </summary>
        public IDspChannel DspChannel
        {
            get
            {
                if (dspChannel == null)
                {
                    this.dspChannels = SysCtrl.HamClass.DspChannelCollection;
                    this.dspChannel = dspChannels.GetChannel((int)ChannelNumber);
                    this.dspSystemChannel = SysCtrl.HamClass.DspSystemChannel;
                }
                return dspChannel;
            }
        }

        /// <summary>
        /// Unlike the two getters above, only the system channel is refreshed here.
        /// </summary>
        public IDspSystemChannel DspSystemChannel
        {
            get
            {
                if (dspSystemChannel == null)
                {
                    dspSystemChannel = SysCtrl.HamClass.DspSystemChannel;
                }
                return dspSystemChannel;
            }
        }

        public ActionBitField LocalAction
        {
            get { return localAction; }
            set { localAction = value; }
        }

        /// <summary>
        /// Action variables
        /// </summary>
        #region Local Action Package
        #region DC mode measurement variables

        public DspConst.DC_TYPE[] ExtAnalogInParamSwp1
        {
            // The per-sweep arrays are replaced whole by these setters. A replacement array
            // shorter than two entries would break the fixed [0] and [1] reads in
            // AssignSweepCountNeeded.
            get { return extAnalogInParamSwp1; }
            set { extAnalogInParamSwp1 = value; }
        }

        public DspConst.MEAS_PARAM[] MeasParamSwp1
        {
            get { return measParamSwp1; }
            set { measParamSwp1 = value; }
        }

        public DspConst.DC_TYPE[] ExtAnalogInParamSwp2
        {
            get { return extAnalogInParamSwp2; }
            set { extAnalogInParamSwp2 = value; }
        }

        public DspConst.MEAS_PARAM[] MeasParamSwp2
        {
            get { return measParamSwp2; }
            set { measParamSwp2 = value; }
        }

        #endregion

        public uint SweepTimeMode
        {
            get { return sweepTimeMode; }
            set { sweepTimeMode = value; }
        }

        public DspConst.SWEEP_DELAY_TYPE SweepDelayType
        {
            get { return sweepDelayType; }
            set { sweepDelayType = value; }
        }

        public double SweepTime
        {
            get { return sweepTime; }
            set { sweepTime = value; }
        }
        public double SweepDelay
        {
            get { return sweepDelay; }
            set { sweepDelay = value; }
        }

        public double StartFrequency
        {
            get { return startFrequency; }
            set { startFrequency = value; }
        }

        public double StopFrequency
        {
            get { return stopFrequency; }
            set { stopFrequency = value; }
        }

        public IFrequencySweep FreqSweep
        {
            get { return ChannelComponents.FrequencySweep; }
        }

        public ILinearPowerSweep PowerSweep
        {
            get { return ChannelComponents.LinearPowerSweep; }
        }

        public ICwMode CwSweep
        {
            get { return ChannelComponents.CwMode; }
        }

        /// <summary>
        /// Keeps the local count and the application configuration equal. The configuration is
        /// written only when its value differs, so setting the same value again leaves it
        /// untouched.
        /// </summary>
        public int Datapoints
        {
            get { return dataPoints; }
            set
            {
                dataPoints = value;
                if (appConfiguration.DataPoints != value)
                {
                    appConfiguration.DataPoints = value;
                }
            }
        }

        /// <summary>
        /// Same write-through rule as Datapoints, applied to the display point count.
        /// </summary>
        public int DisplayDatapoints
        {
            get { return displayDataPoints; }
            set
            {
                displayDataPoints = value;
                if (appConfiguration.DisplayDataPoints != value)
                {
                    appConfiguration.DisplayDataPoints = value;
                }
            }
        }

        /// <summary>
        /// Read by GenerateFreqList and GetFrequencyIndex, so changing it affects the next list
        /// generation and the next index structure sent.
        /// </summary>
        public bool IsCwOn
        {
            get { return isCwOn; }
            set { isCwOn = value; }
        }


        /// <summary>
        /// DSP IF bandwidth code, kept apart from the enum and the numeric value stored below.
        /// </summary>
        public int IFBWDSP
        {
            get { return iFBWDSP; }
            set { iFBWDSP = value; }
        }

        /// <summary>
        /// Decides power-sweep handling in IsPowerSweepMode and which segment list
        /// GetSegmentSweepConfig reads.
        /// </summary>
        public DspConst.SWEEP_TYPE SweepType
        {
            get { return sweepType; }
            set { sweepType = value; }
        }

        protected MTEnum.IFBWEnum IFBWEnum
        {
            get { return iFBWEnum; }
            set { iFBWEnum = value; }
        }
        /// <summary>
        /// Number of points to collect, sent through GetGenChannelConfig.
        /// </summary>
        protected int PtsToCollect
        {
            get { return ptsToCollect; }
            set { ptsToCollect = value; }
        }

        protected double IFBWVal
        {
            get { return iFBWVal; }
            set { iFBWVal = value; }
        }
        protected int Averaging
        {
            get { return averaging; }
            set { averaging = value; }
        }


        public DspConst.STOP_FUNCTION StopFunction
        {
            get { return stopFunction; }
            set { stopFunction = value; }
        }

        public HwCalStartFunction StartFunction
        {
            get { return startFunction; }
            set { startFunction = value; }
        }

        public DspConst.HOLD_FUNCTION HoldFunction
        {
            get { return holdFunction; }
            set { holdFunction = value; }
        }

        public DspConst.UNHOLD_FUNCTION UnHoldFunction
        {
            get { return unHoldFunction; }
            set { unHoldFunction = value; }
        }


        /// <summary>
        /// Also captured directly by the constructor from
        /// ChannelComponents.ApplicationConfiguration. Replacing ChannelComponents later does not
        /// update this reference.
        /// </summary>
        public IICommonAppConfig AppConfiguration
        {
            get { return appConfiguration; }
            set { appConfiguration = value; }
        }


        public IIApplicationAccessPoint ChannelComponents
        {
            get { return channelComponents; }
            set { channelComponents = value; }
        }
        /// <summary>
        /// Order matters here. channelComponents is assigned before appConfiguration is read from
        /// it and before SysCtrl is used, because SysCtrl goes through ChannelComponents. The DSP
        /// handles are resolved last, so a missing SysControl or HamClass fails construction.
        /// </summary>
        public ApplicationActionBase(IIApplicationAccessPoint AppObjects, MTEnum.ChannelEnum chanNum, ObneTec.MTEnum.ApplicationEnum appName)
        {
            // All four per-sweep parameter arrays start with two default entries, meaning zero
            // parameters and the default DC type.
            MeasParamSwp1 = new DspConst.MEAS_PARAM[2];
            ExtAnalogInParamSwp1 = new DspConst.DC_TYPE[2];
            MeasParamSwp2 = new DspConst.MEAS_PARAM[2];
            ExtAnalogInParamSwp2 = new DspConst.DC_TYPE[2];
            channelComponents = AppObjects;
            StartFunction = new HwCalStartFunction();
            this.appConfiguration = channelComponents.ApplicationConfiguration;
            this.chanNum = chanNum;
            this.appName = appName;
            // Both bit fields start with every flag cleared.
            this.actionBitFlag = new ActionBitField(ActionBitField.Flag.Clear);
            this.localAction = new ActionBitField(ActionBitField.Flag.Clear);
            this.processingQueue = new Queue<IIPostProcessingControl>();
            busyObject = new ActionBusyObject();
            // Eager lookup so that code using the dspChannel field directly, such as
            // ConfigureStartFunction, has a handle from the start.
            this.dspChannels = SysCtrl.HamClass.DspChannelCollection;
            this.dspChannel = dspChannels.GetChannel((int)ChannelNumber);
            this.dspSystemChannel = SysCtrl.HamClass.DspSystemChannel;
        }

        #endregion
        /// <summary>
        /// Should be invoked for setting changes
        /// </summary>
        public virtual void SettingChanges()
        {
            // Only marks input as pending. Overrides may add more work, but this base does nothing
            // else.
            InputPendingFlag = true;
        }

        public abstract event System.EventHandler OnSettingChanges;

        /// <summary>
        /// Set by SettingChanges and by external callers. This class never reads it.
        /// </summary>
        public bool InputPendingFlag
        {
            get { return inputPendingFlag; }
            set { inputPendingFlag = value; }
        }
        public bool CommandPendingFlag
        {
            get { return commandPendingFlag; }
            set { commandPendingFlag = value; }
        }
        public ActionBitField ActionFlag
        {
            get { return actionBitFlag; }
            set { actionBitFlag = value; }
        }

        /// <summary>
        /// Read-only and fixed at construction. It is used as the DSP channel index and to look up
        /// this channel in the system channel collection.
        /// </summary>
        public ObneTec.MTEnum.ChannelEnum ChannelNumber
        {
            get { return chanNum; }
        }
        /// <summary>
        /// Virtual so derived classes can report a different application. GetMeasConfig still sends
        /// the appName field, not this property.
        /// </summary>
        public virtual ObneTec.MTEnum.ApplicationEnum AppName
        {
            get { return appName; }
        }



        protected bool GenerateTimeList(TimeDomainRange range)
        {
            // Builds Datapoints evenly spaced times from range.Start to range.Stop and appends -1
            // as a terminator. Example: start 0, stop 1e-6, 5 points gives a step of 2.5e-7 and
            // the list 0, 2.5e-7, 5e-7, 7.5e-7, 1e-6, -1. The result is always false.
            bool errorFlag = false;
            double start, stop, stop1;
            int dataPoints = this.Datapoints;
            stop1 = 0;
            start = range.Start;
            stop = range.Stop;
            int numIntervals = dataPoints - 1;

            // Step between neighbouring times: the span divided by one less than the point count,
            // so that the first point equals Start and the last equals Stop.
            stop1 = (stop - start) / numIntervals;
            List<double> timeList = new List<double>(dataPoints + 1);
            for (int i = 0; i < dataPoints; i++)
            {
                timeList.Add(start + (i * stop1));
            }
            // The -1 terminator is why the list is created with capacity dataPoints + 1.
            timeList.Add(-1);
            // Only the reference swap is locked, so readers that also lock on range see either the
            // old list or the new one, never a list being filled.
            lock (range)
            {
                range.TimeList = timeList;
            }
            return errorFlag;
        }

        protected bool GenerateDacList(TSDacListControl dacCtrl)
        {
            // Fills dacCtrl.DacList with Datapoints DAC numbers spaced between StartDacNumber and
            // StopDacNumber, with no terminator. Example: start 100, stop 200, 4 points gives a
            // step of 33.33, then 100, 134, 167, and finally 200. With a single point the interval
            // count stays 1 and the one entry is replaced by the stop number.
            bool errorFlag = false;
            double start, stop, stepSize;
            double m;
            uint num;
            int dataPoints = this.Datapoints;
            int numIntervals = 1;
            if (dataPoints > 1)
            {
                numIntervals = dataPoints - 1;
            }
            stepSize = 0;
            start = dacCtrl.StartDacNumber;
            stop = dacCtrl.StopDacNumber;
            stepSize = (stop - start) / numIntervals;
            List<uint> dacNumberList = new List<uint>(dataPoints + 1);
            for (int i = 0; i < dataPoints; i++)
            {
                m = start + (i * stepSize);
                // Rounds each fractional step up to the next whole number, so 133.33 becomes 134.
                num = (uint)Math.Ceiling(m);
                // Caps each value at 65535 even though the list element type is uint.
                if (num > ushort.MaxValue)
                {
                    num = ushort.MaxValue;
                }
                dacNumberList.Add(num);
            }
            // Forces the last entry to the exact stop number, so rounding can never leave the end
            // short of it.
            dacNumberList[dataPoints - 1] = dacCtrl.StopDacNumber;
            // The list swap and the clearing of UpdateDacList happen together under the lock on
            // dacCtrl. Readers locking on the same object never see a new list with the flag still
            // set.
            lock (dacCtrl)
            {
                dacCtrl.DacList = dacNumberList;
                dacCtrl.UpdateDacList = false;
            }
            return errorFlag;
        }

        /// <summary>
        /// Casts each trace's marker collection to the concrete MarkerCollection type. A trace with
        /// another implementation would throw InvalidCastException here.
        /// </summary>
        protected void InformMarkerModeChange()
        {
            foreach (ObneTec.ITrace trace in ChannelComponents.TraceCollection)
            {
                ((MarkerCollection)trace.MarkerCollection).InformMarkerModeChange();
            }
        }

        /// <summary>
        /// Notifies every trace's limit controller in collection order.
        /// </summary>
        protected void InformLimitModeChange()
        {
            foreach (ObneTec.ITrace trace in ChannelComponents.TraceCollection)
            {
                trace.LimitController.InformLimitModeChange();
            }

        }

        protected void ComputeNewFreqIndexListSize(int size, bool init)
        {
            // Resizes the shared FrequencyIndexes list in place, locked on the list itself, so
            // every holder of the list reference sees the new size. Growing zeroes all existing
            // entries and appends zeros. Example: 5 entries resized to 8 gives 8 zeros. Shrinking
            // drops the tail and zeroes the rest only when init is true. Example: 8 entries
            // resized to 3 with init false keeps the first 3 values. An equal size leaves the
            // contents untouched.
            lock (channelComponents.FrequencyIndexes)
            {
                int newSize = size;
                List<int> freqList = channelComponents.FrequencyIndexes;
                if (newSize > freqList.Count)
                {
                    //Add items it.
                    int diff = newSize - freqList.Count;
                    // Growing always discards the old contents, whatever init says.
                    for (int i = 0; i < freqList.Count; i++)
                    {
                        //Resetting to zeros.
                        freqList[i] = 0;
                    }
                    //Increase the list size
                    for (int i = 0; i < diff; i++)
                    {
                        //The list will be expanded
                        freqList.Add(0);
                    }

                }
                if (newSize < freqList.Count)
                {

                    // RemoveRange takes a count, so this is the number of trailing entries removed
                    // from position newSize onward.
                    int catchRemoveRangeDifference = freqList.Count - newSize;
                    int fromPosition = newSize;
                    //Remove range of frequency index
                    freqList.RemoveRange(fromPosition, catchRemoveRangeDifference);
                    // Only the shrink path honours init. Growing has already zeroed everything.
                    if (init)
                    {
                        for (int i = 0; i < freqList.Count; i++)
                        {
                            //Resetting to zeros.
                            freqList[i] = 0;
                        }
                    }
                    //if the discrepency is too big then trim excess
                    if (HelperFunctions.CallTrimExcess(freqList))
                    {
                        // TrimExcess alone may keep spare capacity when the list is nearly full.
                        // Setting Capacity to Count then forces the backing array to match
                        // exactly.
                        freqList.TrimExcess();
                        freqList.Capacity = freqList.Count;
                    }
                }
            }
        }
        protected void ComputeNewFreqListSize(int size)
        {
            // Same in-place resize as ComputeNewFreqIndexListSize, applied to the shared
            // FrequencyList. It differs in one way: shrinking always zeroes the remaining entries.
            // Example: 10 entries resized to 6 gives 6 zeros. Only an unchanged size keeps the old
            // frequencies, and GenerateFreqList's CW shortcut depends on that.
            lock (channelComponents.FrequencyList)
            {
                int newSize = size;
                List<double> freqList = channelComponents.FrequencyList;
                if (newSize > freqList.Count)
                {
                    //Add items it.
                    int diff = newSize - freqList.Count;
                    for (int i = 0; i < freqList.Count; i++)
                    {
                        //Resetting to zeros.
                        freqList[i] = 0;
                    }
                    for (int i = 0; i < diff; i++)
                    {
                        //The list will be expanded
                        freqList.Add(0);
                    }

                }
                if (newSize < freqList.Count)
                {


                    int catchRemoveRangeDifference = freqList.Count - newSize;
                    int fromPosition = newSize;
                    //Remove range of frequency index
                    freqList.RemoveRange(fromPosition, catchRemoveRangeDifference);
                    for (int i = 0; i < freqList.Count; i++)
                    {
                        //Resetting to zeros.
                        freqList[i] = 0;
                    }

                    //if the discrepency is too big then trim excess
                    if (HelperFunctions.CallTrimExcess(freqList))
                    {
                        freqList.TrimExcess();
                        freqList.Capacity = freqList.Count;
                    }
                }
            }
        }

        private void ComputeRcvrFreqListWithMS(List<double> rcvrFreq, List<double> dataFreq, int numPoints)
        {
            // Fills receiver frequencies band by band through each band's e2/SrcEnum1 equation.
            // For each band it walks forward from k until a point exceeds the band's StopFreq,
            // then the next band resumes at that point. Example: band stops at 2e9 and 6e9 with
            // points 1e9, 3e9, 5e9. Point 0 uses band 0, point 1 breaks out with k = 1, and band 1
            // converts points 1 and 2. Points past the last band keep their previous values.
            MultipleSourceControl multSrc = (MultipleSourceControl)ChannelComponents.MultipleSourceControl;
            int numBands = multSrc.GetAppropriateNumBands;
            int k = 0;
            for (int j = 0; j < numBands; j++)
            {
                ObneTec.IMultipleSrcBand band = multSrc.GetAppropriateBandToUse(j);
                for (int i = k; i < numPoints; i++)
                {
                    double currpnt = dataFreq[i];
                    if (currpnt > band.StopFreq)
                    {
                        k = i;
                        break;
                    }
                    rcvrFreq[i] = HelperFunctions.GetFreqBaseOnUserEq(band.MSEquations[MTEnum.MSEqnSrc.e2][MTEnum.SrcEnum.SrcEnum1], currpnt);
                    k = i;
                }
            }
        }

        /// <summary>
        /// Writes the same constant into every one of the first numPoints receiver entries,
        /// whatever the data frequencies are.
        /// </summary>
        private void ComputeRcvrFreqListForBBMMWave(List<double> rcvrFreq, int numPoints)
        {

            for (int i = 0; i < numPoints; i++)
            {
                rcvrFreq[i] = 1.235e+07;
            }
        }

        public List<double> GetFreqListDisplay()
        {
            // Maps each index entry except the last to its frequency, then appends -1. The last
            // index entry is skipped because it is the -1 terminator. Example: FrequencyList [1e9,
            // 2e9, 3e9, -1] with indexes [0, 2, -1] gives [1e9, 3e9, -1]. An empty index list
            // gives just [-1]. An index of -1 anywhere before the last slot would throw.
            List<double> freqlistDisp = new List<double>();

            List<double> freqlist = channelComponents.FrequencyList;
            List<int> freqIndex = this.ChannelComponents.FrequencyIndexes;
            for (int i = 0; i < freqIndex.Count - 1; i++)
            {
                double freqValue = freqlist[freqIndex[i]];
                freqlistDisp.Add(freqValue);
            }
            freqlistDisp.Add(-1);
            return freqlistDisp;
        }

        protected bool GenerateRcvrFreqList()
        {
            try
            {
                // Sizes RcvrFrequencyList to match the display list, terminator slot included,
                // then fills it. When MultipleSourceControl is null the list is only resized and
                // nothing is converted. Any exception is logged and the method still returns true.
                List<double> posList;

                posList = GetFreqListDisplay();

                List<int> freqIndexList = this.ChannelComponents.FrequencyIndexes;
                List<double> rcvrFreq = this.ChannelComponents.RcvrFrequencyList;

                // Point count excludes the -1 terminator appended by GetFreqListDisplay.
                int numPoints = posList.Count - 1;
                double value = 0;
                HelperFunctions.ComputeNewListSize<double>(numPoints + 1, rcvrFreq, value);
                if (this.ChannelComponents.MultipleSourceControl != null)
                {
                    if (ChannelComponents.MultipleSourceControl.IsMultipleSourceOn == true)
                    {
                        // With multiple source on, frequencies go through the per-band receiver
                        // equations. Otherwise the receiver list is a plain copy of the display
                        // list, terminator included.
                        ComputeRcvrFreqListWithMS(rcvrFreq, posList, numPoints);
                    }
                    else
                    {
                        ActionHelper.CopyList<double>(rcvrFreq, posList);
                    }
                }


            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in GenerateRcvrFreqList.", ee);
            }



            return true;
        }

        protected bool GenerateUserSelfTestFreqList()
        {
            // Builds the frequency list from the fixed self-test frequency table and an index list
            // of DisplayDatapoints + 1 entries. Both sizes are set under ChannelSynObject.
            // errorFlag starts true, so the table fill always runs. The method then writes -1 at
            // position len, the table length, in both lists, and returns true.
            int len = 0;
            int len1 = 0;
            bool errorFlag = true;
            bool done = false;
            len1 = this.DisplayDatapoints;
            int j = ObneTec.SelfTestFrequencies.Frequencies.Length;
            len = ObneTec.SelfTestFrequencies.Frequencies.Length;
            // Both lists are resized under the channel lock so that other users of
            // ChannelSynObject never see one list resized and the other not.
            lock (ChannelComponents.ChannelSynObject)
            {
                ComputeNewFreqListSize(len + 1);
                ComputeNewFreqIndexListSize(len1 + 1, true);
            }
            List<double> listBuffer = ChannelComponents.FrequencyList;
            List<int> idxBuffer = ChannelComponents.FrequencyIndexes;
            int startIndex = 0;

            if (errorFlag == true)
            {
                ActionHelper.CalculateSelfTestFrequencyList(listBuffer);
            }
            ActionHelper.CalculateFreqIndexWithStrtIndex(len1, listBuffer, idxBuffer, startIndex);

            #region Assign the og,th,st.

            listBuffer[len] = -1.0;//One extra item for Og.
            idxBuffer[len] = -1;
            // In SelfTest sweep mode only the display count changes, so the configured Datapoints
            // survives the self-test list. Other modes set both counts to the index count minus
            // its terminator.
            if (this.AppConfiguration.ActiveSweepType != MTEnum.SweepTypeEnum.SelfTest)
            {
                this.Datapoints = this.DisplayDatapoints = idxBuffer.Count - 1;
            }
            else
            {
                DisplayDatapoints = idxBuffer.Count - 1;
            }
            done = true;
            #endregion

            return done;
        }

        /// <summary>
        /// Generates the IF Normalization List.
        /// </summary>
        protected bool GenerateIFNormalizationFreqList()
        {
            // Concatenates every IF normalization band into one frequency list. The total length
            // is the sum of the band point counts, plus one slot for -1. Example: bands of 3 and 4
            // points give 7 points. Band 0 fills positions 0 to 2, band 1 fills 3 to 6, and
            // position 7 becomes -1. The index list is sized from DisplayDatapoints. The method
            // always returns true.
            bool errorFlag = false;
            double start, stop, stepSize;
            int dataPoints;
            int numPoints;
            bool done = true;
            int tempNumber;

            dataPoints = DisplayDatapoints;
            numPoints = FreqSweep.NumPoints;
            stepSize = 0;


            int lastIndex = IFNormalizationConstants.StopFreqVal.Length - 1;
            numPoints = 0;
            for (int i = 0; i <= lastIndex; i++)
            {
                numPoints += IFNormalizationConstants.NumPoints[i];
            }
            lock (ChannelComponents.ChannelSynObject)
            {
                ComputeNewFreqListSize(numPoints + 1);
                ComputeNewFreqIndexListSize(dataPoints + 1, true);
            }
            List<double> listBuffer = ChannelComponents.FrequencyList;
            List<int> idxBuffer = ChannelComponents.FrequencyIndexes;
            int startIndex = 0;
            tempNumber = 0;
            // Each band writes its own segment starting at startIndex. The index calculation runs
            // once per band with the same display point count and that band's start position.
            for (int i = 0; i <= lastIndex; i++)
            {
                start = IFNormalizationConstants.StartFreqVal[i];
                stop = IFNormalizationConstants.StopFreqVal[i];
                tempNumber = IFNormalizationConstants.NumPoints[i];
                stepSize = IFNormalizationConstants.StepSizeVal[i];
                if (done == true)
                {
                    ActionHelper.CalculatePositionalListWithStrIndex(tempNumber, numPoints, start, stop, stepSize, listBuffer, startIndex);
                }
                ActionHelper.CalculateFreqIndexWithStrtIndex(dataPoints, listBuffer, idxBuffer, startIndex);
                // Advances by the band's point count so the next band begins right after this one.
                startIndex += IFNormalizationConstants.NumPoints[i];
            }
            // Writes the terminator at the summed point count, just past the last band's data, in
            // both lists.
            listBuffer[numPoints] = -1.0;//One extra item for OgTh.
            idxBuffer[numPoints] = -1;
            if (this.AppConfiguration.ActiveSweepType != MTEnum.SweepTypeEnum.SelfTest)
            {
                this.Datapoints = this.DisplayDatapoints = idxBuffer.Count - 1;
            }
            else
            {
                DisplayDatapoints = idxBuffer.Count - 1;
            }
            errorFlag = true;

            return errorFlag;
        }

        protected bool GenerateFreqList()
        {
            // Rebuilds the shared frequency and index lists for the active sweep type. Branches
            // are tried in this order: hybrid-cal replay, segmented/CW-time/discrete fill, power
            // sweep, log, then linear. Except for the hybrid branch, each ends by setting the
            // point counts from the index count minus its terminator and by refreshing markers and
            // limits unless a trace is in time domain. Every branch reaches a true result.
            bool errorFlag = false;
            double start, stop, stepSize;
            int numPoints;
            bool done = true;

            HybridCal hybridCal = (HybridCal)this.ChannelComponents.TrCalibrator.HybridCal;

            // Hybrid replay needs a hybrid calibrator that is active, can measure thru, and has
            // more than one stored input frequency. Otherwise the normal sweep branches run.
            if (hybridCal != null
                && this.ChannelComponents.TrCalibrator.InHybridCal
                && hybridCal.CanMeasureThru
                && hybridCal.LastHybridInputFreqList.Count > 1)
            {
                // The list references are taken before resizing. This still works because both
                // resize helpers change the lists in place instead of replacing them.
                List<double> copyList = this.ChannelComponents.FrequencyList;
                List<int> copyFreqIndexesList = this.ChannelComponents.FrequencyIndexes;
                // The frequency list is sized to exactly LastHybridInputFreqList.Count, with no
                // extra terminator slot as in the other branches.
                this.ComputeNewFreqListSize(hybridCal.LastHybridInputFreqList.Count);
                this.ComputeNewFreqIndexListSize(hybridCal.LastHybridInputNumPoints + 1, true);
                ActionHelper.CopyList<double>(copyList, hybridCal.LastHybridInputFreqList);

                // Indexes are the identity 0..n-1, so point i reads frequency i.
                for (int i = 0; i < hybridCal.LastHybridInputNumPoints; i++)
                    copyFreqIndexesList[i] = i;

                // Places -1 after the copied indexes, the same terminator the other branches
                // place after the data.
                copyFreqIndexesList[hybridCal.LastHybridInputNumPoints] = -1;

                // The early return skips the marker and limit refresh and leaves Datapoints and
                // DisplayDatapoints unchanged.
                return true;
            }
            else if (this.AppConfiguration.ActiveSweepType == MTEnum.SweepTypeEnum.CwTime
                || this.AppConfiguration.ActiveSweepType == MTEnum.SweepTypeEnum.LinearSeg
                || this.AppConfiguration.ActiveSweepType == MTEnum.SweepTypeEnum.INDEX_SEGMENTED
                || this.ISysCtrl.gpibData.AllowDiscreteFill)
            {
                // CwTime, both segmented sweep types and discrete fill all take their lists from
                // the segmented sweep object, which regenerates them first. Both counts follow the
                // copied index list.
                LinearSegSweep linearSegSweep = (LinearSegSweep)this.ChannelComponents.LinearSegmentedSweep;
                linearSegSweep.GenerateSegFreqList();
                List<double> freqlistBuffer = ChannelComponents.FrequencyList;
                List<int> dataIndexListBuffer = ChannelComponents.FrequencyIndexes;
                ComputeNewFreqListSize(linearSegSweep.FreqList.Count);
                ComputeNewFreqIndexListSize(linearSegSweep.FreqIndex.Count, true);
                ActionHelper.CopyList<int>(dataIndexListBuffer, linearSegSweep.FreqIndex);
                ActionHelper.CopyList<double>(freqlistBuffer, linearSegSweep.FreqList);
                this.DisplayDatapoints = this.Datapoints = dataIndexListBuffer.Count - 1;
                errorFlag = true;
            }
            else if (this.AppConfiguration.ActiveSweepType == MTEnum.SweepTypeEnum.LinearPowerSweep)
            {
                // Power sweep lists come from the power sweep object and are copied in the same
                // way as the segmented lists.
                LinearPowerSweep powerSweep = ((LinearPowerSweep)this.ChannelComponents.LinearPowerSweep);
                powerSweep.GeneratePowerFreqList();
                List<double> freqlistBuffer = ChannelComponents.FrequencyList;
                List<int> dataIndexListBuffer = ChannelComponents.FrequencyIndexes;
                ComputeNewFreqListSize(powerSweep.FreqList.Count);
                ComputeNewFreqIndexListSize(powerSweep.FreqIndexList.Count, true);
                ActionHelper.CopyList<int>(dataIndexListBuffer, powerSweep.FreqIndexList);
                ActionHelper.CopyList<double>(freqlistBuffer, powerSweep.FreqList);
                this.DisplayDatapoints = this.Datapoints = dataIndexListBuffer.Count - 1;
                errorFlag = true;
            }
            else if (this.AppConfiguration.ActiveSweepType == MTEnum.SweepTypeEnum.LogFrequency)
            {
                // The log branch sizes the index list from Datapoints. The linear branch below
                // uses DisplayDatapoints instead.
                int tempLen = this.Datapoints;
                int lenData = FreqSweep.NumPoints;
                int lenBB = CwSweep.NumPoints;
                stepSize = 0;
                start = this.StartFrequency;
                stop = this.StopFrequency;
                numPoints = lenData - 1;

                int numOfPntsForLogSpacing;
                numOfPntsForLogSpacing = lenData;

                // FindLogStepSize may change both the number of points used for spacing and the
                // step, through its ref arguments.
                ActionHelper.FindLogStepSize(start, stop, numPoints, ref numOfPntsForLogSpacing, ref stepSize);
                lock (ChannelComponents.ChannelSynObject)
                {
                    // Frequency slots: one per sweep point plus one. Index slots: one per data
                    // point plus one.
                    ComputeNewFreqListSize(lenData + 1);
                    ComputeNewFreqIndexListSize(tempLen + 1, true);
                }

                List<double> listBuffer = ChannelComponents.FrequencyList;
                List<int> idxBuffer = ChannelComponents.FrequencyIndexes;

                // In CW mode an unchanged list is kept when its first entry and its entry at
                // lenData - 1 already equal start and stop. Resizing to a new size zeroes the
                // list, so the shortcut only applies when the size was unchanged or the bounds are
                // zero.
                if (this.IsCwOn == true && start == listBuffer[0] && stop == listBuffer[(lenData - 1)])
                {
                    done = false;
                }

                if (done == true)
                {
                    ActionHelper.CalculateLogPositionalList(numOfPntsForLogSpacing, lenData, start, stop, stepSize, listBuffer);
                }

                // In CW mode the stored sweep step is zero whatever spacing the list was built
                // with.
                if (this.IsCwOn == true) stepSize = 0;
                ((FrequencySweep)this.FreqSweep).StepSize = stepSize;
                bool updateStuff = false;
                try
                {
                    // Moves the CW frequency onto the list entry that FindClosestPositionalValue
                    // picks between the start and stop positions. Example: list 1, 2, 3, 4 GHz
                    // with CW 2.4 GHz becomes 2 GHz if that entry is picked. A change marks
                    // updateStuff.
                    int startToUse = ActionHelper.FindClosestPositionalValue(start, listBuffer, lenData);
                    int endToUse = ActionHelper.FindClosestPositionalValue(stop, listBuffer, lenData);
                    double confirmedCwFreq = listBuffer[ActionHelper.FindClosestPositionalValue(this.CwSweep.CwFrequency, listBuffer, startToUse, endToUse + 1)];
                    if (confirmedCwFreq != this.CwSweep.CwFrequency)
                    {
                        updateStuff = true;
                        this.CwSweep.CwFrequency = confirmedCwFreq;
                    }
                }
                catch (VNAArgumentException) { }
                catch (Exception ee)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in GenerateFreqList.", ee);
                }
                finally
                {
                    // Clears the CW validator's ActionNeeded bits from ActionFlag when this code
                    // itself changed the CW frequency. During system initialization the flag is
                    // left as it is.
                    if (updateStuff == true && this.ISysCtrl.InitializationPhase == false)
                        this.ActionFlag.SetOff(((FrequencySweep)this.CwSweep).CwFrequencyValidator.ValidationSpec.ActionNeeded);
                }

                // The index list is built last, from the final CW frequency, so CW-mode indexes
                // point at the snapped value.
                ActionHelper.CalculateFreqIndex(tempLen, listBuffer, idxBuffer, this.IsCwOn, this.CwSweep.CwFrequency);
                this.Datapoints = idxBuffer.Count - 1;
                this.DisplayDatapoints = idxBuffer.Count - 1;
                errorFlag = true;
            }
            else
            {
                // The linear branch sizes the index list from DisplayDatapoints. The sweep's own
                // point count sizes the frequency list.
                int tempLen = this.DisplayDatapoints;
                int lenData = FreqSweep.NumPoints;
                int lenBB = CwSweep.NumPoints;
                stepSize = 0;

                start = this.StartFrequency;
                stop = this.StopFrequency;
                numPoints = lenData - 1;

                int numOfPntsForLinearSpacing;

                numOfPntsForLinearSpacing = lenData;
                // The step-size helper depends on NIVNAModel. One model value uses FindStepSize,
                // and every other value, including unknown ones, uses FindStepSizeKrakatoa.
                if (this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.Krakatoa)//or some other modifier
                {
                    ActionHelper.FindStepSizeKrakatoa(start, stop, numPoints, ref numOfPntsForLinearSpacing, ref stepSize);
                }
                else if (this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA)
                {
                    ActionHelper.FindStepSize(start, stop, numPoints, ref numOfPntsForLinearSpacing, ref stepSize);
                }
                else
                {
                    ActionHelper.FindStepSizeKrakatoa(start, stop, numPoints, ref numOfPntsForLinearSpacing, ref stepSize);
                }

                lock (ChannelComponents.ChannelSynObject)
                {
                    ComputeNewFreqListSize(lenData + 1);
                    ComputeNewFreqIndexListSize(tempLen + 1, true);
                }

                List<double> listBuffer = ChannelComponents.FrequencyList;
                List<int> idxBuffer = ChannelComponents.FrequencyIndexes;

                // Same CW shortcut as in the log branch: the list is kept only when its ends
                // already match start and stop after the resize.
                if (this.IsCwOn == true && start == listBuffer[0] && stop == listBuffer[(lenData - 1)])
                {
                    done = false;
                }

                if (done == true)
                {
                    //Generates actual Frequency List.
                    ActionHelper.CalculatePositionalList
                        (
                        numOfPntsForLinearSpacing,
                        lenData, start,
                        stop,
                        stepSize,
                        listBuffer
                        );
                }

                if (this.IsCwOn == true) stepSize = 0;
                ((FrequencySweep)this.FreqSweep).StepSize = stepSize;
                bool updateStuff = false;
                try
                {
                    int startToUse = ActionHelper.FindClosestPositionalValue(start, listBuffer, lenData);
                    int endToUse = ActionHelper.FindClosestPositionalValue(stop, listBuffer, lenData);
                    double confirmedCwFreq = listBuffer[ActionHelper.FindClosestPositionalValue(this.CwSweep.CwFrequency, listBuffer, startToUse, endToUse + 1)];
                    if (confirmedCwFreq != this.CwSweep.CwFrequency)
                    {
                        updateStuff = true;
                        // In trouble-shooting mode the CW frequency is not snapped onto the list.
                        // It is only raised to StartFrequency when it lies below it, yet
                        // updateStuff is still set.
                        if (this.Diagnostics.TroubleShooting.InTroubleShootingMode == false)
                        {
                            this.CwSweep.CwFrequency = confirmedCwFreq;
                        }
                        else if (this.CwSweep.CwFrequency < this.StartFrequency)
                        {
                            this.CwSweep.CwFrequency = this.StartFrequency;
                        }
                    }
                }
                catch (VNAArgumentException) { }
                catch (Exception ee)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in GenerateFreqList.", ee);
                }
                finally
                {
                    if (updateStuff == true && this.ISysCtrl.InitializationPhase == false)
                        this.ActionFlag.SetOff(((FrequencySweep)this.CwSweep).CwFrequencyValidator.ValidationSpec.ActionNeeded);
                }

                ActionHelper.CalculateFreqIndex(tempLen, listBuffer, idxBuffer, this.IsCwOn, this.CwSweep.CwFrequency);
                // As in the self-test generator, SelfTest mode updates only the display count.
                if (this.AppConfiguration.ActiveSweepType != MTEnum.SweepTypeEnum.SelfTest)
                {
                    this.Datapoints = this.DisplayDatapoints = idxBuffer.Count - 1;
                }
                else
                {
                    DisplayDatapoints = idxBuffer.Count - 1;
                }
                errorFlag = true;
            }
            // Time-domain traces are processed from raw data, so marker and limit updates are
            // skipped here when any trace applies time domain.
            if (!AnyTraceInTimeDomain()) UpdateMarkersAndLimits();

            return errorFlag;
        }

        /// <summary>
        /// Determines if any of the traces are in time domain.
        /// Time domain requires RAW data. So in the DataAcquire class the 
        /// markers and limit functions should not be updated to avoid the 
        /// double processing.
        /// </summary>
        /// <returns>returns true if any trace is in time domain</returns>
        public bool AnyTraceInTimeDomain()
        {
            // Without the time-domain option this is false whatever the traces hold. Otherwise it
            // stops at the first trace with a non-null, applied TimeDomain.
            bool timeDomain = false;

            if (this.ISysConfig.OptionsAvailable.TimeDomain_002)
            {
                foreach (ObneTec.ITrace trace in this.ChannelComponents.TraceCollection)
                {
                    if ((trace.TimeDomain != null) && (trace.TimeDomain.IsApply == true))
                    {
                        timeDomain = true;
                        break;
                    }
                }
            }

            return timeDomain;
        }

        /// <summary>
        /// Refreshes every marker through the concrete ChanMarker type, then every limit, in that
        /// order.
        /// </summary>
        private void UpdateMarkersAndLimits()
        {
            ((ChanMarker)this.ChannelComponents.ChanMarkerControl).UpdateAllMarker();
            this.ChannelComponents.ChannelLimitController.UpdateAllLimits();
        }

        public double MinFreq
        {
            get { return minFreq; }
            set { minFreq = value; }
        }
        public double MaxFreq
        {
            get { return maxFreq; }
            set { maxFreq = value; }
        }
        public IDiagnostics Diagnostics
        {
            get { return this.ISysCtrl.Diagnostics; }
        }


        protected DspConst.TBS_ALC_CONFIG GetTBSALCconfig()
        {
            // Builds the ALC trouble-shooting settings: fixed gain on or off from the verify
            // control, and the DSP port number translated from the control's port.
            DspConst.TBS_ALC_CONFIG tbsAlc;
            tbsAlc = new DspConst.TBS_ALC_CONFIG();
            ITSAlcVerifyConfig alcVerifyCtrl = this.Diagnostics.TroubleShooting.AlcVerifyControl;

            if (alcVerifyCtrl.EnableFixedGain == true)
            {
                tbsAlc.fix_gain_mode = DspIf.ALC_FIXED_GAIN_TYPE.ON;
            }
            else
            {
                tbsAlc.fix_gain_mode = DspIf.ALC_FIXED_GAIN_TYPE.OFF;
            }

            tbsAlc.port_num = ActionHelper.GetDSPPort(alcVerifyCtrl.PortUse);

            return tbsAlc;
        }

        /// <summary>
        /// Assigns and returns the TBS_INIT_FREQ_TABLE.
        /// </summary>
        /// <returns></returns>
        protected DspIf.TBS_INIT_FREQ_TABLE GetTBSInitFreqTableConfig()
        {
            // Copies the three frequency tables and four VCXO tables of the source-initialization
            // control into uint arrays. Each array is sized to its own collection, so an empty
            // collection sends a zero-length array.
            DspIf.TBS_INIT_FREQ_TABLE freqTable;
            freqTable = new DspIf.TBS_INIT_FREQ_TABLE();
            ITSSrcInitializationControl srcInitCtrl = this.Diagnostics.TroubleShooting.SrcInitializationControl;

            ISrcInitializationCollection freqTableCol = srcInitCtrl.FreqTables[MTEnum.FreqTableSrcInitEnum.Id0];
            freqTable.FreqTable0 = new uint[freqTableCol.Count];

            for (int i = 0; i < freqTableCol.Count; i++)
            {
                freqTable.FreqTable0[i] = freqTableCol[i].Value;
            }

            freqTableCol = srcInitCtrl.FreqTables[MTEnum.FreqTableSrcInitEnum.Id1];
            freqTable.FreqTable1 = new uint[freqTableCol.Count];

            for (int i = 0; i < freqTableCol.Count; i++)
            {
                freqTable.FreqTable1[i] = freqTableCol[i].Value;
            }

            freqTableCol = srcInitCtrl.FreqTables[MTEnum.FreqTableSrcInitEnum.Id2];
            freqTable.FreqTable2 = new uint[freqTableCol.Count];

            for (int i = 0; i < freqTableCol.Count; i++)
            {
                freqTable.FreqTable2[i] = freqTableCol[i].Value;
            }

            freqTableCol = srcInitCtrl.VCXOTables[MTEnum.VCXOTableSrcInitEnum.Id0];
            freqTable.VcxoTable0 = new uint[freqTableCol.Count];

            for (int i = 0; i < freqTableCol.Count; i++)
            {
                freqTable.VcxoTable0[i] = freqTableCol[i].Value;
            }

            freqTableCol = srcInitCtrl.VCXOTables[MTEnum.VCXOTableSrcInitEnum.Id1];
            freqTable.VcxoTable1 = new uint[freqTableCol.Count];

            for (int i = 0; i < freqTableCol.Count; i++)
            {
                freqTable.VcxoTable1[i] = freqTableCol[i].Value;
            }

            freqTableCol = srcInitCtrl.VCXOTables[MTEnum.VCXOTableSrcInitEnum.Id2];
            freqTable.VcxoTable2 = new uint[freqTableCol.Count];

            for (int i = 0; i < freqTableCol.Count; i++)
            {
                freqTable.VcxoTable2[i] = freqTableCol[i].Value;
            }

            freqTableCol = srcInitCtrl.VCXOTables[MTEnum.VCXOTableSrcInitEnum.Id3];
            freqTable.VcxoTable3 = new uint[freqTableCol.Count];

            for (int i = 0; i < freqTableCol.Count; i++)
            {
                freqTable.VcxoTable3[i] = freqTableCol[i].Value;
            }
            return freqTable;
        }

        protected DspIf.TBS_FREQ_TABLE[] GetAllTBSFreqTableConfigArray()
        {
            // Builds an array of Datapoints frequency tables, filling each element in place
            // through the ref overload. TempFreqTableList must hold at least Datapoints entries.
            // Unlike GetAllTBSFreqTableConfig, it leaves the list intact.
            DspIf.TBS_FREQ_TABLE[] freqTableArr = new DspIf.TBS_FREQ_TABLE[Datapoints];
            TSFreqTableControl freqTableCtrl = ((TSFreqTableControl)(this.Diagnostics.TroubleShooting.FreqTableControl));
            for (int i = 0; i < Datapoints; i++)
            {
                AssignIndividualFreqTable(ref freqTableArr[i], freqTableCtrl.TempFreqTableList[i]);
            }
            return freqTableArr;
        }
        protected List<DspIf.TBS_FREQ_TABLE> GetAllTBSFreqTableConfig()
        {
            // Converts every pending entry of TempFreqTableList, then clears the list. A second
            // call without new entries returns an empty list.
            List<DspIf.TBS_FREQ_TABLE> freqTableList = new List<DspIf.TBS_FREQ_TABLE>();
            TSFreqTableControl freqTableCtrl = ((TSFreqTableControl)(this.Diagnostics.TroubleShooting.FreqTableControl));
            for (int i = 0; i < freqTableCtrl.TempFreqTableList.Count; i++)
            {
                DspIf.TBS_FREQ_TABLE freqTable = AssignIndividualFreqTable(freqTableCtrl.TempFreqTableList[i]);
                freqTableList.Add(freqTable);
            }
            freqTableCtrl.TempFreqTableList.Clear();
            return freqTableList;
        }
        /// <summary>
        /// Assigns and retuens the  TBS_FREQ_TABLE.
        /// </summary>
        /// <returns></returns>
        protected DspIf.TBS_FREQ_TABLE GetTBSFreqTableConfig()
        {

            // Converts only the control's current single FreqTable entry.
            DspConst.TBS_FREQ_TABLE freqTable;
            ITSFreqTableControl freqTableCtrl = this.Diagnostics.TroubleShooting.FreqTableControl;
            ITSFreqTable freqDetails = freqTableCtrl.FreqTable;
            freqTable = AssignIndividualFreqTable(freqDetails);

            return freqTable;
        }


        /// <summary>
        /// Writes into an existing table passed by ref, such as an array element, instead of
        /// building a new one. Each boolean becomes 1 or 0 in the matching _en field. Any change to
        /// this mapping must be repeated in the value-returning overload below, which repeats the
        /// same assignments.
        /// </summary>
        private static void AssignIndividualFreqTable(ref DspConst.TBS_FREQ_TABLE freqTable, ITSFreqTable mtFreqTable)
        {
            if (mtFreqTable.EnableA1_30DB_SEL == true)
            {
                freqTable.A1_30DB_SEL_en = 1;
            }
            else
            {
                freqTable.A1_30DB_SEL_en = 0;
            }
            if (mtFreqTable.EnableA1_SEL == true)
            {
                freqTable.A1_SEL_en = 1;
            }
            else
            {
                freqTable.A1_SEL_en = 0;
            }
            if (mtFreqTable.EnableA1B_10DB_L == true)
            {
                freqTable.A1B_10DB_L_en = 1;
            }
            else
            {
                freqTable.A1B_10DB_L_en = 0;
            }
            if (mtFreqTable.EnableA1B_20DB_L == true)
            {
                freqTable.A1B_20DB_L_en = 1;
            }
            else
            {
                freqTable.A1B_20DB_L_en = 0;
            }
            if (mtFreqTable.EnableB1_B_10DB_L == true)
            {
                freqTable.B1_B_10DB_L_en = 1;
            }
            else
            {
                freqTable.B1_B_10DB_L_en = 0;
            }
            if (mtFreqTable.EnableB1_B_20DB_L == true)
            {
                freqTable.B1_B_20DB_L_en = 1;
            }
            else
            {
                freqTable.B1_B_20DB_L_en = 0;
            }
            if (mtFreqTable.EnableB1_30DB_SEL == true)
            {
                freqTable.B1_30DB_SEL_en = 1;
            }
            else
            {
                freqTable.B1_30DB_SEL_en = 0;
            }
            if (mtFreqTable.EnableB1_SEL == true)
            {
                freqTable.B1_SEL_en = 1;
            }
            else
            {
                freqTable.B1_SEL_en = 0;
            }
            if (mtFreqTable.EnableB2_30DB_SEL == true)
            {
                freqTable.B2_30DB_SEL_en = 1;
            }
            else
            {
                freqTable.B2_30DB_SEL_en = 0;
            }
            if (mtFreqTable.EnableB2_B_10DB_L == true)
            {
                freqTable.B2_B_10DB_L_en = 1;
            }
            else
            {
                freqTable.B2_B_10DB_L_en = 0;
            }
            if (mtFreqTable.EnableB2_B_20DB_L == true)
            {
                freqTable.B2_B_20DB_L_en = 1;
            }
            else
            {
                freqTable.B2_B_20DB_L_en = 0;
            }
            if (mtFreqTable.EnableB2_SEL == true)
            {
                freqTable.B2_SEL_en = 1;
            }
            else
            {
                freqTable.B2_SEL_en = 0;
            }
            if (mtFreqTable.EnableDBLR_EN == true)
            {
                freqTable.DBLR_EN_en = 1;
            }
            else
            {
                freqTable.DBLR_EN_en = 0;
            }
            if (mtFreqTable.EnableDIV1_DIS == true)
            {
                freqTable.DIV1_DIS_en = 1;
            }
            else
            {
                freqTable.DIV1_DIS_en = 0;
            }
            if (mtFreqTable.EnableDIVC_EN == true)
            {
                freqTable.DIVC_EN_en = 1;
            }
            else
            {
                freqTable.DIVC_EN_en = 0;
            }
            if (mtFreqTable.EnableDIVA_EN == true)
            {
                freqTable.DIVA_EN_en = 1;
            }
            else
            {
                freqTable.DIVA_EN_en = 0;
            }
            if (mtFreqTable.EnableDIVB_EN == true)
            {
                freqTable.DIVB_EN_en = 1;
            }
            else
            {
                freqTable.DIVB_EN_en = 0;
            }
            if (mtFreqTable.EnableDIVB_SW1 == true)
            {
                freqTable.DIVB_SW1_en = 1;
            }
            else
            {
                freqTable.DIVB_SW1_en = 0;
            }
            if (mtFreqTable.EnableDIVA_SW1 == true)
            {
                freqTable.DIVA_SW1_en = 1;
            }
            else
            {
                freqTable.DIVA_SW1_en = 0;
            }
            if (mtFreqTable.EnableHIPWR_EN == true)
            {
                freqTable.HIPWR_EN_en = 1;
            }
            else
            {
                freqTable.HIPWR_EN_en = 0;
            }
            if (mtFreqTable.EnableMEDPWR_EN == true)
            {
                freqTable.MEDPWR_EN_en = 1;
            }
            else
            {
                freqTable.MEDPWR_EN_en = 0;
            }
            if (mtFreqTable.EnableOUTGT1pt5G == true)
            {
                freqTable.OUTGT1pt5G_en = 1;
            }
            else
            {
                freqTable.OUTGT1pt5G_en = 0;
            }
            if (mtFreqTable.EnableOUTGT4G == true)
            {
                freqTable.OUTGT4G_en = 1;
            }
            else
            {
                freqTable.OUTGT4G_en = 0;
            }
            if (mtFreqTable.EnablePLLDAC_SH_LO == true)
            {
                freqTable.PLLDAC_SH_LO_en = 1;
            }
            else
            {
                freqTable.PLLDAC_SH_LO_en = 0;
            }
            if (mtFreqTable.EnablePLLDAC_SH_RF == true)
            {
                freqTable.PLLDAC_SH_RF_en = 1;
            }
            else
            {
                freqTable.PLLDAC_SH_RF_en = 0;
            }
            if (mtFreqTable.EnableREF_TUNE_SEL0 == true)
            {
                freqTable.REF_TUNE_SEL0_en = 1;
            }
            else
            {
                freqTable.REF_TUNE_SEL0_en = 0;
            }
            if (mtFreqTable.EnableREF_TUNE_SEL1 == true)
            {
                freqTable.REF_TUNE_SEL1_en = 1;
            }
            else
            {
                freqTable.REF_TUNE_SEL1_en = 0;
            }
            // PLL register values, DAC values and divider values are copied field by field after
            // the switch bits. Only the PLL registers and the reference pretune DAC go through a
            // uint cast.
            freqTable.Src_PLL_Reg_0 = (uint)mtFreqTable.SrcPLLReg0;
            freqTable.Src_PLL_Reg_1 = (uint)mtFreqTable.SrcPLLReg1;
            freqTable.Src_PLL_Reg_2 = (uint)mtFreqTable.SrcPLLReg2;
            freqTable.Src_PLL_Reg_3 = (uint)mtFreqTable.SrcPLLReg3;
            freqTable.Src_PLL_Reg_4 = (uint)mtFreqTable.SrcPLLReg4;
            freqTable.Src_PLL_Reg_5 = (uint)mtFreqTable.SrcPLLReg5;
            freqTable.Src_PLL_Reg_6 = (uint)mtFreqTable.SrcPLLReg6;
            freqTable.Src_PLL_Reg_7 = (uint)mtFreqTable.SrcPLLReg7;
            freqTable.LO_PLL_Reg_0 = (uint)mtFreqTable.LOPLLReg0;
            freqTable.LO_PLL_Reg_1 = (uint)mtFreqTable.LOPLLReg1;
            freqTable.LO_PLL_Reg_2 = (uint)mtFreqTable.LOPLLReg2;
            freqTable.LO_PLL_Reg_3 = (uint)mtFreqTable.LOPLLReg3;
            freqTable.LO_PLL_Reg_4 = (uint)mtFreqTable.LOPLLReg4;
            freqTable.LO_PLL_Reg_5 = (uint)mtFreqTable.LOPLLReg5;
            freqTable.LO_PLL_Reg_6 = (uint)mtFreqTable.LOPLLReg6;
            freqTable.LO_PLL_Reg_7 = (uint)mtFreqTable.LOPLLReg7;
            freqTable.Src_Ouput_Atten_Val = mtFreqTable.SrcOuputAttenVal;
            freqTable.Src_Preester_DAC_Val = mtFreqTable.SrcPreesterDACVal;
            freqTable.LO_Preester_DAC_Val = mtFreqTable.LOPreesterDACVal;
            freqTable.A1_IF_DAC_Val = mtFreqTable.A1IFDACVal;
            freqTable.B1_IF_DAC_Val = mtFreqTable.B1IFDACVal;
            freqTable.B2_IF_DAC_Val = mtFreqTable.B2IFDACVal;
            freqTable.Ref_Pretune_DAC_Val = (uint)mtFreqTable.RefPretuneDACVal;
            freqTable.Src_PLD_Div_Val = mtFreqTable.SrcPLDDivVal;
            freqTable.LO_PLD_Div_Val = mtFreqTable.LOPLDDivVal;
        }

        /// <summary>
        /// Same field mapping as the ref overload, applied to a fresh zeroed table that is then
        /// returned.
        /// </summary>
        private static DspConst.TBS_FREQ_TABLE AssignIndividualFreqTable(ITSFreqTable mtFreqTable)
        {
            DspConst.TBS_FREQ_TABLE freqTable;
            freqTable = new DspConst.TBS_FREQ_TABLE();
            if (mtFreqTable.EnableA1_30DB_SEL == true)
            {
                freqTable.A1_30DB_SEL_en = 1;
            }
            else
            {
                freqTable.A1_30DB_SEL_en = 0;
            }
            if (mtFreqTable.EnableA1_SEL == true)
            {
                freqTable.A1_SEL_en = 1;
            }
            else
            {
                freqTable.A1_SEL_en = 0;
            }
            if (mtFreqTable.EnableA1B_10DB_L == true)
            {
                freqTable.A1B_10DB_L_en = 1;
            }
            else
            {
                freqTable.A1B_10DB_L_en = 0;
            }
            if (mtFreqTable.EnableA1B_20DB_L == true)
            {
                freqTable.A1B_20DB_L_en = 1;
            }
            else
            {
                freqTable.A1B_20DB_L_en = 0;
            }
            if (mtFreqTable.EnableB1_B_10DB_L == true)
            {
                freqTable.B1_B_10DB_L_en = 1;
            }
            else
            {
                freqTable.B1_B_10DB_L_en = 0;
            }
            if (mtFreqTable.EnableB1_B_20DB_L == true)
            {
                freqTable.B1_B_20DB_L_en = 1;
            }
            else
            {
                freqTable.B1_B_20DB_L_en = 0;
            }
            if (mtFreqTable.EnableB1_30DB_SEL == true)
            {
                freqTable.B1_30DB_SEL_en = 1;
            }
            else
            {
                freqTable.B1_30DB_SEL_en = 0;
            }
            if (mtFreqTable.EnableB1_SEL == true)
            {
                freqTable.B1_SEL_en = 1;
            }
            else
            {
                freqTable.B1_SEL_en = 0;
            }
            if (mtFreqTable.EnableB2_30DB_SEL == true)
            {
                freqTable.B2_30DB_SEL_en = 1;
            }
            else
            {
                freqTable.B2_30DB_SEL_en = 0;
            }
            if (mtFreqTable.EnableB2_B_10DB_L == true)
            {
                freqTable.B2_B_10DB_L_en = 1;
            }
            else
            {
                freqTable.B2_B_10DB_L_en = 0;
            }
            if (mtFreqTable.EnableB2_B_20DB_L == true)
            {
                freqTable.B2_B_20DB_L_en = 1;
            }
            else
            {
                freqTable.B2_B_20DB_L_en = 0;
            }
            if (mtFreqTable.EnableB2_SEL == true)
            {
                freqTable.B2_SEL_en = 1;
            }
            else
            {
                freqTable.B2_SEL_en = 0;
            }
            if (mtFreqTable.EnableDBLR_EN == true)
            {
                freqTable.DBLR_EN_en = 1;
            }
            else
            {
                freqTable.DBLR_EN_en = 0;
            }
            if (mtFreqTable.EnableDIV1_DIS == true)
            {
                freqTable.DIV1_DIS_en = 1;
            }
            else
            {
                freqTable.DIV1_DIS_en = 0;
            }
            if (mtFreqTable.EnableDIVC_EN == true)
            {
                freqTable.DIVC_EN_en = 1;
            }
            else
            {
                freqTable.DIVC_EN_en = 0;
            }
            if (mtFreqTable.EnableDIVA_EN == true)
            {
                freqTable.DIVA_EN_en = 1;
            }
            else
            {
                freqTable.DIVA_EN_en = 0;
            }
            if (mtFreqTable.EnableDIVB_EN == true)
            {
                freqTable.DIVB_EN_en = 1;
            }
            else
            {
                freqTable.DIVB_EN_en = 0;
            }
            if (mtFreqTable.EnableDIVB_SW1 == true)
            {
                freqTable.DIVB_SW1_en = 1;
            }
            else
            {
                freqTable.DIVB_SW1_en = 0;
            }
            if (mtFreqTable.EnableDIVA_SW1 == true)
            {
                freqTable.DIVA_SW1_en = 1;
            }
            else
            {
                freqTable.DIVA_SW1_en = 0;
            }
            if (mtFreqTable.EnableHIPWR_EN == true)
            {
                freqTable.HIPWR_EN_en = 1;
            }
            else
            {
                freqTable.HIPWR_EN_en = 0;
            }
            if (mtFreqTable.EnableMEDPWR_EN == true)
            {
                freqTable.MEDPWR_EN_en = 1;
            }
            else
            {
                freqTable.MEDPWR_EN_en = 0;
            }
            if (mtFreqTable.EnableOUTGT1pt5G == true)
            {
                freqTable.OUTGT1pt5G_en = 1;
            }
            else
            {
                freqTable.OUTGT1pt5G_en = 0;
            }
            if (mtFreqTable.EnableOUTGT4G == true)
            {
                freqTable.OUTGT4G_en = 1;
            }
            else
            {
                freqTable.OUTGT4G_en = 0;
            }
            if (mtFreqTable.EnablePLLDAC_SH_LO == true)
            {
                freqTable.PLLDAC_SH_LO_en = 1;
            }
            else
            {
                freqTable.PLLDAC_SH_LO_en = 0;
            }
            if (mtFreqTable.EnablePLLDAC_SH_RF == true)
            {
                freqTable.PLLDAC_SH_RF_en = 1;
            }
            else
            {
                freqTable.PLLDAC_SH_RF_en = 0;
            }
            if (mtFreqTable.EnableREF_TUNE_SEL0 == true)
            {
                freqTable.REF_TUNE_SEL0_en = 1;
            }
            else
            {
                freqTable.REF_TUNE_SEL0_en = 0;
            }
            if (mtFreqTable.EnableREF_TUNE_SEL1 == true)
            {
                freqTable.REF_TUNE_SEL1_en = 1;
            }
            else
            {
                freqTable.REF_TUNE_SEL1_en = 0;
            }
            // Register and DAC copies, identical to the ref overload.
            freqTable.Src_PLL_Reg_0 = (uint)mtFreqTable.SrcPLLReg0;
            freqTable.Src_PLL_Reg_1 = (uint)mtFreqTable.SrcPLLReg1;
            freqTable.Src_PLL_Reg_2 = (uint)mtFreqTable.SrcPLLReg2;
            freqTable.Src_PLL_Reg_3 = (uint)mtFreqTable.SrcPLLReg3;
            freqTable.Src_PLL_Reg_4 = (uint)mtFreqTable.SrcPLLReg4;
            freqTable.Src_PLL_Reg_5 = (uint)mtFreqTable.SrcPLLReg5;
            freqTable.Src_PLL_Reg_6 = (uint)mtFreqTable.SrcPLLReg6;
            freqTable.Src_PLL_Reg_7 = (uint)mtFreqTable.SrcPLLReg7;
            freqTable.LO_PLL_Reg_0 = (uint)mtFreqTable.LOPLLReg0;
            freqTable.LO_PLL_Reg_1 = (uint)mtFreqTable.LOPLLReg1;
            freqTable.LO_PLL_Reg_2 = (uint)mtFreqTable.LOPLLReg2;
            freqTable.LO_PLL_Reg_3 = (uint)mtFreqTable.LOPLLReg3;
            freqTable.LO_PLL_Reg_4 = (uint)mtFreqTable.LOPLLReg4;
            freqTable.LO_PLL_Reg_5 = (uint)mtFreqTable.LOPLLReg5;
            freqTable.LO_PLL_Reg_6 = (uint)mtFreqTable.LOPLLReg6;
            freqTable.LO_PLL_Reg_7 = (uint)mtFreqTable.LOPLLReg7;
            freqTable.Src_Ouput_Atten_Val = mtFreqTable.SrcOuputAttenVal;
            freqTable.Src_Preester_DAC_Val = mtFreqTable.SrcPreesterDACVal;
            freqTable.LO_Preester_DAC_Val = mtFreqTable.LOPreesterDACVal;
            freqTable.A1_IF_DAC_Val = mtFreqTable.A1IFDACVal;
            freqTable.B1_IF_DAC_Val = mtFreqTable.B1IFDACVal;
            freqTable.B2_IF_DAC_Val = mtFreqTable.B2IFDACVal;
            freqTable.Ref_Pretune_DAC_Val = (uint)mtFreqTable.RefPretuneDACVal;
            freqTable.Src_PLD_Div_Val = mtFreqTable.SrcPLDDivVal;
            freqTable.LO_PLD_Div_Val = mtFreqTable.LOPLDDivVal;
            return freqTable;

        }
        protected DspConst.IF_GR_CONFIG GetIFGRConfig()
        {
            // IF gain-ranging settings. One model value encodes the mode in auto_IF_GR as 0 for
            // auto, 1 for default mode and 2 otherwise. Another encodes it in GR_Type as 1 auto, 2
            // default, 0 manual. Other models set neither field. The four attenuation and gain
            // values are copied only when auto ranging is off and the main application is running;
            // otherwise they stay zero.
            DspConst.IF_GR_CONFIG ifgrConfig;
            ifgrConfig = new DspConst.IF_GR_CONFIG();
            IGainRanging gainRangingCtrl = this.ChannelComponents.GainRanging;
            ifgrConfig.IF_atten_value = new uint[4];
            ifgrConfig.IF_GR_value = new uint[4];
            if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA)
            {
                if (gainRangingCtrl.AutoGainRangingEnabled == true)
                {
                    ifgrConfig.auto_IF_GR = 0;
                }
                else if (gainRangingCtrl.GainRangingMode == MTEnum.GainRangingModeEnum.Default)
                {
                    ifgrConfig.auto_IF_GR = 1;
                }
                else
                {
                    ifgrConfig.auto_IF_GR = 2;
                }
            }
            else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.Krakatoa)
            {
                if (gainRangingCtrl.AutoGainRangingEnabled == true)
                {
                    ifgrConfig.GR_Type = 1; //Auto
                }
                else if (gainRangingCtrl.DefaultGainRangingEnabled == true)
                {
                    ifgrConfig.GR_Type = 2;//Default
                }
                else
                {
                    ifgrConfig.GR_Type = 0;//Manual
                }
            }
            if ((gainRangingCtrl.AutoGainRangingEnabled == false) && (ISysCtrl.SystemState == MTEnum.SystemStateEnum.MainAppInProcess))
            {
                // The loop casts each channel enum to int and uses it as the array index, so the
                // four channels from RcvrA onward fill slots in enum order.
                for (MTEnum.GainRangingChannelEnum enIndex = MTEnum.GainRangingChannelEnum.RcvrA; (int)enIndex < 4; enIndex++)
                {
                    ifgrConfig.IF_atten_value[(int)enIndex] = gainRangingCtrl[enIndex].IFAttenValue;
                    ifgrConfig.IF_GR_value[(int)enIndex] = gainRangingCtrl[enIndex].IFGainRangingValue;
                }
            }
            return ifgrConfig;

        }
        protected DspConst.QDATA_CAL_CONFIG GetQdataCalConfig()
        {
            // Receiver calibration is always enabled in this configuration.
            DspConst.QDATA_CAL_CONFIG qDataConfig = new DspConst.QDATA_CAL_CONFIG();
            qDataConfig.CalEnabled = 1;
            return qDataConfig;
        }
        protected DspConst.SEGMENT_SWEEP_CONFIG GetSegmentSweepConfig()
        {
            // Fixed 50-slot segment table. Unused slots keep SegmentPts = -1 and zero parameters.
            // The frequency-based segment list is used for LINEARSEG_FREQ and the index-based list
            // otherwise. Each used segment sends its points, averaging, IFBW code and two internal
            // port powers. The four external power entries stay zero, and PointsToCollect stays
            // zero for models other than the two handled.
            DspConst.SEGMENT_SWEEP_CONFIG segConfig;
            segConfig = new DspConst.SEGMENT_SWEEP_CONFIG();
            segConfig.SegmentParam = new DspConst.SEGMENT_PARAMS[50];//Max 50 points for any sweep type
            segConfig.SegmentPts = new int[50];
            segConfig.PointsToCollect = new uint[50];
            for (int i = 0; i < 50; i++)
            {
                segConfig.SegmentPts[i] = -1;
            }
            List<IFrequencySweepSegment> segList;
            if (SweepType == DspConst.SWEEP_TYPE.LINEARSEG_FREQ)
            {
                segList = ((ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.FreqBased).Segments;
            }
            else
            {
                segList = ((ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.IndexBased).Segments;
            }
            for (int i = 0; i < segList.Count; i++)
            {
                segConfig.SegmentPts[i] = segList[i].NumPoints;
                segConfig.SegmentParam[i].SegAvg = (uint)segList[i].AveragingFactor;
                segConfig.SegmentParam[i].SegIFBW = (uint)ActionHelper.GetDSPIFBW(((FrequencySweepSegment)segList[i]).IFBWEnum);
                segConfig.SegmentParam[i].Int_SegPwr = new float[2];
                segConfig.SegmentParam[i].Ext_SegPwr = new float[4];
                for (int j = 0; j < 2; j++)
                {
                    segConfig.SegmentParam[i].Int_SegPwr[j] = segList[i].PowerCollections[(MTEnum.PortNumberEnum)j].SrcPower;
                }
                if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA)
                {
                    segConfig.PointsToCollect[i] = (uint)ActionHelper.CalcPointsToCollect(((FrequencySweepSegment)segList[i]).IFBWEnum, segList[i].AveragingFactor, segList[i].NumPoints);
                }
                else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.Krakatoa)
                {
                    segConfig.PointsToCollect[i] = (uint)ActionHelper.CalcPointsToCollectKrakatoa(((FrequencySweepSegment)segList[i]).IFBWEnum, segList[i].AveragingFactor, segList[i].NumPoints);
                }
            }
            return segConfig;
        }



        protected void checkForSpecialSparam()
        {
            Dictionary<MTEnum.SpecialParamCombo, bool> specialParamCombo = new Dictionary<MTEnum.SpecialParamCombo, bool>();
            for (MTEnum.SpecialParamCombo i = MTEnum.SpecialParamCombo.Sparam8;
                i < MTEnum.SpecialParamCombo.Count_SpecialParamCombo; i++)
            {
                specialParamCombo.Add(i, false);
            }
        }

        protected DspConst.MEAS_TRANSLATION_TABLE GetMeasTranslationTableConfig()
        {
            // Each port owns a block of 16 sweep slots, so slot (port, sweep) sits at port * 16 +
            // sweep. Example: port 1, sweep 0 is entry 16. All slots start as OFF and Sparam0.
            // Without an external test set, only sweep 0, or sweeps 0 and 1 with sampler bounce,
            // are filled per port. With an external test set the helper collections fill as many
            // slots as they report.
            int maxSweeps = 16;

            int num_of_chans = 2;
            int i, j;
            DspConst.MEAS_TRANSLATION_TABLE measTransTable;
            measTransTable = new DspConst.MEAS_TRANSLATION_TABLE();
            measTransTable.Sweep_Count = new uint[2];
            measTransTable.Sweep_Count_p3p4_mp = new uint[2];


            {
                measTransTable.Ext_Analog_In = new DspConst.DC_TYPE[(num_of_chans * maxSweeps)];
                measTransTable.Meas_trans_tbl = new DspConst.MEAS_PARAM[(num_of_chans * maxSweeps)];
                measTransTable.Ext_Analog_In_p3p4_mp = new DspConst.DC_TYPE[(num_of_chans * maxSweeps)];
                measTransTable.Meas_trans_tbl_p3p4_mp = new DspConst.MEAS_PARAM[(num_of_chans * maxSweeps)];
                for (i = 0; i < num_of_chans; i++)
                {
                    for (j = 0; j < maxSweeps; j++)
                    {
                        measTransTable.Ext_Analog_In[(i * maxSweeps) + j] = DspConst.DC_TYPE.OFF;
                        measTransTable.Ext_Analog_In_p3p4_mp[(i * maxSweeps) + j] = DspConst.DC_TYPE.OFF;
                        measTransTable.Meas_trans_tbl[(i * maxSweeps) + j] = DspConst.MEAS_PARAM.Sparam0;
                        measTransTable.Meas_trans_tbl_p3p4_mp[(i * maxSweeps) + j] =DspConst.MEAS_PARAM.Sparam0;
                    }
                }
                int sampler_bounce_num_of_measure_pairs = 1;
                if (ISysConfig.IsExternalPortsTestSetOn == false)
                {
                    if (SamplerBounce == false)
                    {
                        for (i = 0; i < num_of_chans; i++)
                        {
                            for (j = 0; j < sampler_bounce_num_of_measure_pairs; j++)
                            {
                                // One translated DC type and one S-parameter per port. The flag
                                // passed to TranslationTable is true only for the
                                // transmission/reflection application.
                                measTransTable.Ext_Analog_In[(i * maxSweeps) + j] =
                                    ActionHelper.TranslationDCTable((MTEnum.PortNumberEnum)i,
                                ChannelComponents.TraceCollection);
                                if (ChannelComponents.ApplicationConfiguration.AppName == MTEnum.ApplicationEnum.TransmissonReflection)
                                {
                                    measTransTable.Meas_trans_tbl[(i * maxSweeps) + j] =
                                  ActionHelper.TranslationTable((MTEnum.PortNumberEnum)i,
                                    ChannelComponents.TraceCollection,
                                    true,
                                    ChannelComponents.TrCalibrator);

                                }
                                else
                                {
                                    measTransTable.Meas_trans_tbl[(i * maxSweeps) + j] =
                                    ActionHelper.TranslationTable((MTEnum.PortNumberEnum)i,
                                    ChannelComponents.TraceCollection,
                                    false,
                                    ChannelComponents.TrCalibrator);
                                }

                            }
                            // A port counts as one sweep when its first slot holds a non-zero
                            // parameter or an active DC input.
                            if (measTransTable.Meas_trans_tbl[i * maxSweeps] != 0 ||
                            measTransTable.Ext_Analog_In[i * maxSweeps] != DspConst.DC_TYPE.OFF)
                            {
                                measTransTable.Sweep_Count[i] = 1;
                            }
                        }
                    }
                    else
                    {

                        // With sampler bounce, up to two parameters per port are packed into slots
                        // u1 and u2. Sweep_Count holds how many of them are non-zero. If only the
                        // second one is set, it moves into slot u1 and slot u2 keeps the default
                        // zero.
                        sampler_bounce_num_of_measure_pairs = 2;
                        for (int port1 = 0; port1 < num_of_chans; port1++)
                        {

                            int u1 = (int)port1 * maxSweeps;
                            int u2 = (u1 + 1);

                            DspConst.MEAS_PARAM sparam1 = 0;
                            DspConst.MEAS_PARAM sparam2 = 0;
                            DspConst.MEAS_PARAM[] tempSparams = new DspConst.MEAS_PARAM[sampler_bounce_num_of_measure_pairs];
                            ActionHelper.TranslationTableWithSamplerBounce(
                        (MTEnum.PortNumberEnum)port1,
                        ChannelComponents.TraceCollection,
                                true,
                        ChannelComponents.TrCalibrator,
                                ref sparam1,
                                ref sparam2
                        );
                            uint count = 0;
                            if (sparam1 != 0)
                            {
                                tempSparams[count] = sparam1;
                                count++;
                            }
                            if (sparam2 != 0)
                            {
                                tempSparams[count] = sparam2;
                                count++;
                            }
                            measTransTable.Sweep_Count[port1] = count;

                            measTransTable.Meas_trans_tbl[u1] = tempSparams[0];
                            measTransTable.Meas_trans_tbl[u2] = tempSparams[1];
                            DspConst.DC_TYPE temp = ActionHelper.TranslationDCTable((MTEnum.PortNumberEnum)port1, ChannelComponents.TraceCollection);

                            //if any sparam is defined then
                            if (sparam1 == 0)
                            {
                                measTransTable.Ext_Analog_In[u1] = DspConst.DC_TYPE.OFF;
                                measTransTable.Ext_Analog_In[u2] = temp;
                            }
                            else
                            {
                                measTransTable.Ext_Analog_In[u1] = temp;
                                measTransTable.Ext_Analog_In[u2] = DspConst.DC_TYPE.OFF;
                            }
                        }

                    }


                }
                else
                {
                    num_of_chans = 2;
                    for (i = 0; i < num_of_chans; i++)
                    {
                        IDSPMeasParamCollection newSparamCollection = new DSPMeasParamCollection(DspConst.SWEEP_NUM_TYPE.SPARAM_CACHE_CLEAN_UP);

                        //First fill teh index and then inset the sparam array.
                        if (ChannelComponents.ApplicationConfiguration.AppName == MTEnum.ApplicationEnum.TransmissonReflection)
                        {
                            ActionHelper.TranslationTableWithExtTestSet((MTEnum.PortNumberEnum)i,
                   ChannelComponents.TraceCollection,
                   true,
                   ChannelComponents.TrCalibrator,
                   newSparamCollection);
                        }
                        else
                        {
                            ActionHelper.TranslationTableWithExtTestSet((MTEnum.PortNumberEnum)i,
                            ChannelComponents.TraceCollection,
                            false,
                            ChannelComponents.TrCalibrator,
                            newSparamCollection);
                        }
                        // With the external test set, the collection's Index gives the number of
                        // parameters it filled. That many are copied into this port's block from
                        // slot 0.
                        measTransTable.Sweep_Count[i] = (uint)newSparamCollection.Index;
                        for (DspConst.SWEEP_NUM_TYPE iter =DspConst.SWEEP_NUM_TYPE.NORMAL_NON_MIXING;
                            iter < newSparamCollection.Index; iter++)
                        {
                            measTransTable.Meas_trans_tbl[(i * maxSweeps) + (int)iter] = newSparamCollection[iter];
                        }
                        sampler_bounce_num_of_measure_pairs = 1;
                        for (j = 0; j < sampler_bounce_num_of_measure_pairs; j++)
                        {
                            measTransTable.Ext_Analog_In[(i * maxSweeps) + j] =
                                ActionHelper.TranslationDCTable((MTEnum.PortNumberEnum)i,
                           ChannelComponents.TraceCollection);
                        }

                        // A port with no parameters but an active DC input still needs one sweep.
                        if (newSparamCollection.Index == DspConst.SWEEP_NUM_TYPE.NORMAL_NON_MIXING &&
                    measTransTable.Ext_Analog_In[i * maxSweeps] != DspConst.DC_TYPE.OFF)
                        {
                            measTransTable.Sweep_Count[i] = 1;
                        }
                    }

                    int numberOfPorts = 2;
                    int k = 2;
                    for (i = 0; i < numberOfPorts; i++)
                    {
                        // k becomes 2 for the first pass and 3 for the second, so the p3p4 tables
                        // are filled for port enum values 2 and 3. Their results are stored in
                        // slots i = 0 and 1.
                        k += i;
                        IDSPMeasParamCollection newSparamCollection = new DSPMeasParamCollection(DspConst.SWEEP_NUM_TYPE.SPARAM_CACHE_CLEAN_UP);

                        //First fill teh index and then inset the sparam array.
                        if (ChannelComponents.ApplicationConfiguration.AppName == MTEnum.ApplicationEnum.TransmissonReflection)
                        {
                            ActionHelper.TranslationTableWithExtTestSet((MTEnum.PortNumberEnum)k,
                                    ChannelComponents.TraceCollection,
                                    true,
                                    ChannelComponents.TrCalibrator,
                                    newSparamCollection);
                        }
                        else
                        {
                            ActionHelper.TranslationTableWithExtTestSet((MTEnum.PortNumberEnum)k,
                                    ChannelComponents.TraceCollection,
                                    false,
                                    ChannelComponents.TrCalibrator,
                                    newSparamCollection);
                        }
                        measTransTable.Sweep_Count_p3p4_mp[i] = (uint)newSparamCollection.Index;
                        for (DspConst.SWEEP_NUM_TYPE iter = DspConst.SWEEP_NUM_TYPE.NORMAL_NON_MIXING;
                            iter < newSparamCollection.Index; iter++)
                        {
                            measTransTable.Meas_trans_tbl_p3p4_mp[i * maxSweeps + (int)iter] = newSparamCollection[iter];
                        }
                        sampler_bounce_num_of_measure_pairs = 1;
                        for (j = 0; j < sampler_bounce_num_of_measure_pairs; j++)
                        {
                            measTransTable.Ext_Analog_In_p3p4_mp[i * maxSweeps + j] =
                                ActionHelper.TranslationDCTable((MTEnum.PortNumberEnum)k,
                           ChannelComponents.TraceCollection);
                        }

                        if (newSparamCollection.Index == DspConst.SWEEP_NUM_TYPE.NORMAL_NON_MIXING &&
                      measTransTable.Ext_Analog_In_p3p4_mp[i * maxSweeps] != DspConst.DC_TYPE.OFF)
                        {
                            measTransTable.Sweep_Count_p3p4_mp[i] = 1;
                        }
                    }
                }

            }

            // Read from the channel collection at call time, not from a cached value.
            bool samplerBounceValue = this.ISysCtrl.ChannelCollection[(int)this.ChannelNumber].SamplerBounce;
            if (samplerBounceValue)
            {
                measTransTable.SamplerBounceEn = 1;
            }
            else
            {
                measTransTable.SamplerBounceEn = 0;
            }
            // For one model, Sweep_Count is overwritten from entries 0 and 1, both inside port 0's
            // block. Only entry 0 set gives counts 1,0. Only entry 1 gives 0,1. Both give 1,1.
            // Neither leaves the earlier counts.
            if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA)
            {
                DspConst.MEASUREMENT_DIRECTION measDirection = 0;
                if (measTransTable.Meas_trans_tbl[0] != 0)
                {
                    measDirection = DspConst.MEASUREMENT_DIRECTION.M1;
                    measTransTable.Sweep_Count[0] = 1;
                    measTransTable.Sweep_Count[1] = 0;
                }
                if (measTransTable.Meas_trans_tbl[1] != 0)
                {
                    if (measDirection == 0)
                    {
                        measDirection = DspConst.MEASUREMENT_DIRECTION.M2;
                        measTransTable.Sweep_Count[0] = 0;
                        measTransTable.Sweep_Count[1] = 1;
                    }
                    else
                    {
                        measDirection = DspConst.MEASUREMENT_DIRECTION.M3;
                        measTransTable.Sweep_Count[0] = 1;
                        measTransTable.Sweep_Count[1] = 1;
                    }
                }
            }

            return measTransTable;
        }


        protected DspConst.GEN_CHANNEL_CONFIG GetGenChannelConfig()
        {
            // For the two models named in the condition, sweep-time and fast-trigger flags are
            // sent as zero and only the delay-per-point setting is copied. Other models take them
            // from the sweep-time settings and the channel's external source control.
            // ManualSweepTime is set only when the mode is not Auto.
            DspConst.GEN_CHANNEL_CONFIG genChanConfig;
            genChanConfig = new  DspConst.GEN_CHANNEL_CONFIG();
            genChanConfig.SweepDelay = (float)SweepDelay;
            genChanConfig.SweepDelayType = SweepDelayType;
            ISweepTime sweepTime = ChannelComponents.ApplicationConfiguration.SweepTime;
            if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA || SysCtrl.NIVNAModel == MTEnum.NIVNAModel.Krakatoa)
            {
                genChanConfig.SweepTimeEnable = 0;
                genChanConfig.AutoSweepTimeMode = 0;
                genChanConfig.ExtSrcFastTrigMode = 0;
                genChanConfig.EnableDelayPerPoint = sweepTime.EnableDelayPerPoint;
            }
            else
            {
                if (sweepTime.EnableSweepTime == true)
                {
                    genChanConfig.SweepTimeEnable = 1;
                }
                else
                {
                    genChanConfig.SweepTimeEnable = 0;
                }
                if (sweepTime.SweepTimeMode == MTEnum.SweepTimeType.Auto)
                {
                    genChanConfig.AutoSweepTimeMode = 1;
                }
                else
                {
                    genChanConfig.AutoSweepTimeMode = 0;
                    genChanConfig.ManualSweepTime = (float)sweepTime.SweepTimeValue;
                }
                if (ISysCtrl.ChannelCollection[(int)ChannelNumber].ExternalSrcControl.IsFastTriggerMode)
                {
                    genChanConfig.ExtSrcFastTrigMode = 1;
                }
                else
                {
                    genChanConfig.ExtSrcFastTrigMode = 0;
                }

            }

            genChanConfig.PointCollectNeeded = (uint)PtsToCollect;

            return genChanConfig;
        }

        /// <summary>
        /// Returns the measurement config.
        /// </summary>
        /// <returns></returns>
        protected DspConst.MEAS_CONFIG GetMeasConfig()
        {
            // Assembles the measurement configuration from averaging, per-port power offset and
            // source power, IFBW and measurement direction. The external-source enable array has
            // four zeroed entries. When a complete, applied two-port standard calibration is
            // active, M1 or M2 is widened to M3. Any other direction besides M3 throws in that
            // case.
            DspConst.MEAS_CONFIG measConfig;
            measConfig = new DspConst.MEAS_CONFIG();
            RFCalibrator rfcalibrator = this.ChannelComponents.TrCalibrator as RFCalibrator;

            measConfig.application = (uint)appName;
            measConfig.Average = (uint)this.Averaging;
            measConfig.En_Flatness_Cal = new int[2];
            measConfig.En_Linear_Cal = new int[2];
            measConfig.Pwr_Offset = new float[2];
            measConfig.power = new float[2];
            measConfig.Ext_Src_Enable = new uint[4]; //Initialize for 4 channels.

            for (int i = 0; i < 2; i++)
            {
                measConfig.En_Flatness_Cal[i] = 0;
                measConfig.En_Linear_Cal[i] = 0;
                measConfig.Pwr_Offset[i] = (float)this.ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[(MTEnum.PortNumberEnum)i].PowerOffset;
                measConfig.power[i] = (float)this.ChannelComponents.LinearFrequencySweep.PortPowerCollection[(MTEnum.PortNumberEnum)i].SourcePower;

            }
            // IFBW carries the DSP code and IFBWVal the numeric value, truncated to uint.
            measConfig.IFBW = (uint)IFBWDSP;
            measConfig.IFBWVal = (uint)IFBWVal;
            measConfig.Measure_Mode = DspConst.MEASUREMENT_MODE.SINGLE_MODE;
            measConfig.Measure_Direction = ActionHelper.GetMeasurementDirection(this.ChannelComponents.TraceCollection);

            if(rfcalibrator.CalType == MTEnum.CalType.TwoPort && 
                rfcalibrator.TwoPortCalSubSet[MTEnum.CalNum.Cal0].CalType == MTEnum.TwoPortCalType.Standard &&
                rfcalibrator.CalComplete == true && 
                rfcalibrator.CalCorrectedStatus == MTEnum.RFCalApplyStatusEnum.ON)
            {
                switch (measConfig.Measure_Direction)
                {
                    case DspConst.MEASUREMENT_DIRECTION.M3:
                        break;
                    case DspConst.MEASUREMENT_DIRECTION.M1:
                    case DspConst.MEASUREMENT_DIRECTION.M2:
                        measConfig.Measure_Direction = DspConst.MEASUREMENT_DIRECTION.M3;
                        break;
                    default:
                        throw new Exception("The method or operation is not implemented.");
                }
            }
            measConfig.InRFCalibration = this.ChannelComponents.TrCalibrator.InRFCalState; //For setting changes in a Cal
            measConfig.InternalMeasChannels = 44;
            measConfig.PlainSParam = 1;
            measConfig.SweepType = SweepType;	// For linear power sweep
            measConfig.PwrSlope_En = 0;	// Not supported yet

            return measConfig;
            
        }

        private DspConst.MEAS_CONFIG AssignDSPMultipleSrc(DspConst.MEAS_CONFIG measConf)
        {
            // Copies the multiple-source band equations into a fresh 50-entry array. The equations
            // map as follows: e0 sources 1 to 4 go to ExtSrc1 to ExtSrc4, e1 source 1 to intSrc1,
            // e2 to rcvr, and e3 to rcvr_src. Without the receiver-offset option only the empty
            // array is attached. The updated configuration is returned, so callers must use the
            // return value.
            measConf.MltSrcEqn = new DspConst.DSP_MSBAND[50];
            if (this.ISysConfig.OptionsAvailable.ReceiverOffset_007 == true)
            {
                if (ChannelComponents.MultipleSourceControl.IsMultipleSourceOn == true)
                {
                    measConf.MltSrc_Enable = 1;
                    if (ChannelComponents.MultipleSourceControl.AnyExtModuleBitOn() == true)
                    {
                        measConf.MltSrc_Ext_mmWave_En = 1;
                    }
                    else
                    {
                        measConf.MltSrc_Ext_mmWave_En = 0;
                    }
                }
                else
                {
                    measConf.MltSrc_Enable = 0;
                    measConf.MltSrc_Ext_mmWave_En = 0;
                }
                // The band count comes from GetValidNumBands, while the bands themselves are taken
                // through GetAppropriateBandToUse for indices 0 up to that count.
                measConf.NumBands = (uint)((MultipleSourceControl)(ChannelComponents.MultipleSourceControl)).GetValidNumBands();
                for (int i = 0; i < measConf.NumBands; i++)
                {
                    IMultipleSrcBand band = ((MultipleSourceControl)(ChannelComponents.MultipleSourceControl)).GetAppropriateBandToUse(i);
                    measConf.MltSrcEqn[i].strtFreq = band.StartFreq;
                    measConf.MltSrcEqn[i].stpFreq = band.StopFreq;
                    measConf.MltSrcEqn[i].Ext_mmWave_En = (uint)Convert.ToInt16(band.ExtModuleCtrlBitEn);
                    measConf.MltSrcEqn[i].ExtSrc1 = new DspConst.DSP_EQNINFO();
                    IMSEqnInfo ms1 = band.MSEquations[MTEnum.MSEqnSrc.e0][MTEnum.SrcEnum.SrcEnum1];
                    if (ms1.CwFlag == true)
                    {
                        measConf.MltSrcEqn[i].ExtSrc1.cw_flag = 1;
                    }
                    else
                    {
                        measConf.MltSrcEqn[i].ExtSrc1.cw_flag = 0;
                    }
                    measConf.MltSrcEqn[i].ExtSrc1.div = ms1.Divisor;
                    measConf.MltSrcEqn[i].ExtSrc1.mult = ms1.Multiplier;
                    measConf.MltSrcEqn[i].ExtSrc1.offset = ms1.Offset;

                    measConf.MltSrcEqn[i].ExtSrc2 = new DspConst.DSP_EQNINFO();
                    ms1 = band.MSEquations[MTEnum.MSEqnSrc.e0][MTEnum.SrcEnum.SrcEnum2];
                    if (ms1.CwFlag == true)
                    {
                        measConf.MltSrcEqn[i].ExtSrc2.cw_flag = 1;
                    }
                    else
                    {
                        measConf.MltSrcEqn[i].ExtSrc2.cw_flag = 0;
                    }
                    measConf.MltSrcEqn[i].ExtSrc2.div = ms1.Divisor;
                    measConf.MltSrcEqn[i].ExtSrc2.mult = ms1.Multiplier;
                    measConf.MltSrcEqn[i].ExtSrc2.offset = ms1.Offset;

                    measConf.MltSrcEqn[i].ExtSrc3 = new DspConst.DSP_EQNINFO();
                    ms1 = band.MSEquations[MTEnum.MSEqnSrc.e0][MTEnum.SrcEnum.SrcEnum3];
                    if (ms1.CwFlag == true)
                    {
                        measConf.MltSrcEqn[i].ExtSrc3.cw_flag = 1;
                    }
                    else
                    {
                        measConf.MltSrcEqn[i].ExtSrc3.cw_flag = 0;
                    }
                    measConf.MltSrcEqn[i].ExtSrc3.div = ms1.Divisor;
                    measConf.MltSrcEqn[i].ExtSrc3.mult = ms1.Multiplier;
                    measConf.MltSrcEqn[i].ExtSrc3.offset = ms1.Offset;

                    measConf.MltSrcEqn[i].ExtSrc4 = new DspConst.DSP_EQNINFO();
                    ms1 = band.MSEquations[MTEnum.MSEqnSrc.e0][MTEnum.SrcEnum.SrcEnum4];
                    if (ms1.CwFlag == true)
                    {
                        measConf.MltSrcEqn[i].ExtSrc4.cw_flag = 1;
                    }
                    else
                    {
                        measConf.MltSrcEqn[i].ExtSrc4.cw_flag = 0;
                    }
                    measConf.MltSrcEqn[i].ExtSrc4.div = ms1.Divisor;
                    measConf.MltSrcEqn[i].ExtSrc4.mult = ms1.Multiplier;
                    measConf.MltSrcEqn[i].ExtSrc4.offset = ms1.Offset;

                    measConf.MltSrcEqn[i].intSrc1 = new DspConst.DSP_EQNINFO();
                    ms1 = band.MSEquations[MTEnum.MSEqnSrc.e1][MTEnum.SrcEnum.SrcEnum1];
                    if (ms1.CwFlag == true)
                    {
                        measConf.MltSrcEqn[i].intSrc1.cw_flag = 1;
                    }
                    else
                    {
                        measConf.MltSrcEqn[i].intSrc1.cw_flag = 0;
                    }
                    measConf.MltSrcEqn[i].intSrc1.div = ms1.Divisor;
                    measConf.MltSrcEqn[i].intSrc1.mult = ms1.Multiplier;
                    measConf.MltSrcEqn[i].intSrc1.offset = ms1.Offset;

                    measConf.MltSrcEqn[i].rcvr = new DspConst.DSP_EQNINFO();
                    ms1 = band.MSEquations[MTEnum.MSEqnSrc.e2][MTEnum.SrcEnum.SrcEnum1];
                    if (ms1.CwFlag == true)
                    {
                        measConf.MltSrcEqn[i].rcvr.cw_flag = 1;
                    }
                    else
                    {
                        measConf.MltSrcEqn[i].rcvr.cw_flag = 0;
                    }
                    measConf.MltSrcEqn[i].rcvr.div = ms1.Divisor;
                    measConf.MltSrcEqn[i].rcvr.mult = ms1.Multiplier;
                    measConf.MltSrcEqn[i].rcvr.offset = ms1.Offset;

                    measConf.MltSrcEqn[i].rcvr_src = new DspConst.DSP_EQNINFO();
                    ms1 = band.MSEquations[MTEnum.MSEqnSrc.e3][MTEnum.SrcEnum.SrcEnum1];
                    if (ms1.CwFlag == true)
                    {
                        measConf.MltSrcEqn[i].rcvr_src.cw_flag = 1;
                    }
                    else
                    {
                        measConf.MltSrcEqn[i].rcvr_src.cw_flag = 0;
                    }
                    measConf.MltSrcEqn[i].rcvr_src.div = ms1.Divisor;
                    measConf.MltSrcEqn[i].rcvr_src.mult = ms1.Multiplier;
                    measConf.MltSrcEqn[i].rcvr_src.offset = ms1.Offset;
                }
            }
            return measConf;
        }
        private DspConst.MEAS_CONFIG AssignDSPBbMmWave(DspConst.MEAS_CONFIG measConf)
        {
            // Fills the broadband mmWave settings only when the receiver-offset option is
            // available. The extended break frequency is written only in panorama mode. The RF and
            // LO equations take their multipliers and divisors from the test-set control, with
            // fixed offsets. The modified configuration is returned.
            if (this.ISysConfig.OptionsAvailable.ReceiverOffset_007 == true)
            {
                if (ChannelComponents.TestSetControl.IsMMWavePanorama == true)
                {
                    measConf.BB_mmWave_En = 1;
                    if (ChannelComponents.TestSetControl.IsPanorama == true)
                    {
                        measConf.BB_mmWave_extended = 1;
                        measConf.BB_mmWave_extended_break_freq = (uint)channelComponents.TestSetControl.BBBreakFreq;
                    }
                    else
                    {
                        measConf.BB_mmWave_extended = 0;
                    }
                }
                else
                {
                    measConf.BB_mmWave_En = 0;
                }
                measConf.BB_mmWaveEqn.rcvr_freq = 1.235e+7;
                measConf.BB_mmWaveEqn.RF.cw_flag = 0;
                measConf.BB_mmWaveEqn.RF.div = channelComponents.TestSetControl.RFDiv;
                measConf.BB_mmWaveEqn.RF.mult = channelComponents.TestSetControl.RFMult;
                measConf.BB_mmWaveEqn.RF.offset = 0;
                measConf.BB_mmWaveEqn.LO.cw_flag = 0;
                measConf.BB_mmWaveEqn.LO.div = channelComponents.TestSetControl.LODiv;
                measConf.BB_mmWaveEqn.LO.mult = channelComponents.TestSetControl.LOMult;
                measConf.BB_mmWaveEqn.LO.offset = -1.235e+7;
            }

            return measConf;
        }
        /// <summary>
        /// Assigns and returns the FREQ_INDEX.
        /// </summary>
        /// <returns></returns>
        protected DspConst.FREQ_INDEX GetFrequencyIndex()
        {
            // Copies the index list without its terminator. Example: [0, 5, 9, -1] gives Index [0,
            // 5, 9] with DataPoints 3. Power sweep sends only the first index and flags CW mode.
            // On an exception the error is logged and a partly filled structure is returned.
            DspConst.FREQ_INDEX freqIndex;
            freqIndex = new DspConst.FREQ_INDEX();
            try
            {
                int tempLen = channelComponents.FrequencyIndexes.Count - 1;
                if (IsPowerSweepMode())
                {
                    tempLen = 1;
                    freqIndex.Attr.CwMode = 1;
                }
                else if (IsCwOn)
                {
                    freqIndex.Attr.CwMode = 1;
                }
                else
                {
                    freqIndex.Attr.CwMode = 0;
                }

                freqIndex.Index = new int[tempLen];
                for (int i = 0; i < tempLen; i++)
                {
                    freqIndex.Index[i] = channelComponents.FrequencyIndexes[i];
                }
                freqIndex.Attr.DataPoints = (uint)tempLen;
            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetFrequencyIndex : " + ee.Message);
            }
            return freqIndex;
        }
        /// <summary>
        /// Determines if this application is set for power mode.
        /// </summary>
        /// <returns></returns>
        private bool IsPowerSweepMode()
        {
            // Decided from SweepType, not from AppConfiguration.IsPowerSweepMode, which the Adjust
            // methods use.
            bool done = false;
            DspConst.SWEEP_TYPE localSweepType = this.SweepType;
            if (localSweepType == DspConst.SWEEP_TYPE.LINEAR_POWER)
            {
                done = true;
            }
            else
            {
                done = false;
            }
            return done;
        }

        protected DspConst.FREQ_LIST GetFrequencyListDisplay()
        {
            // Sends the display-resolved frequencies followed by -1. In trouble-shooting
            // program-hardware mode every point carries the CW frequency instead of its own. The
            // array is as long as the display list, so the terminator lands in the last slot.
            DspConst.FREQ_LIST freqList;
            freqList = new DspConst.FREQ_LIST();
            string cat = " ";
            string des = " ";
            try
            {
                List<double> freqlistDisp = GetFreqListDisplay();
                int tempLen = freqlistDisp.Count - 1;
                freqList.Freq = new double[tempLen + 1];
                if (this.Diagnostics.TroubleShooting.InTroubleShootingMode)
                {
                    if (((TroubleShooting)this.Diagnostics.TroubleShooting).InProgramHardwareMode)
                    {
                        for (int i = 0; i < tempLen; i++)
                        {
                            //This mode is a bit different. we want to pass the cw value to the dsp
                            freqList.Freq[i] = this.CwSweep.CwFrequency;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < tempLen; i++)
                        {
                            freqList.Freq[i] = freqlistDisp[i];
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < tempLen; i++)
                    {
                        freqList.Freq[i] = freqlistDisp[i];
                    }
                }
                freqList.Freq[tempLen] = -1; //Just add one more -1.0 as a terminator.
            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetFrequencyList : " + cat + "--" + des + " " + ee.Message);
            }
            return freqList;
        }
        /// <summary>
        /// Returns the frequency list.
        /// </summary>
        /// <returns></returns>
        protected DspConst.FREQ_LIST GetFrequencyList()
        {
            // Copies FrequencyList without its last entry and appends -1. A power sweep sends only
            // the first frequency. cat and des record the computed length and the list count, so
            // the error log shows the sizes involved.
            DspConst.FREQ_LIST freqList;
            freqList = new DspConst.FREQ_LIST();
            string cat = " ";
            string des = " ";
            try
            {
                int tempLen = channelComponents.FrequencyList.Count - 1;
                des = channelComponents.FrequencyList.Count.ToString();
                if (IsPowerSweepMode())
                {
                    tempLen = 1;
                }
                cat = tempLen.ToString();
                freqList.Freq = new double[tempLen + 1];
                for (int i = 0; i < tempLen; i++)
                {
                    freqList.Freq[i] = channelComponents.FrequencyList[i];
                }
                freqList.Freq[tempLen] = -1; //Just add one more -1.0 as a terminator.
            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetFrequencyList : " + cat + "--" + des + " " + ee.Message);
            }
            return freqList;
        }
        /// <summary>
        /// Returns the power index for power sweep.
        /// </summary>
        /// <returns></returns>
        protected DspConst.POWER_INDEX GetPowerIndex(MTEnum.PortNumberEnum port)
        {
            // Copies the port's power index list without its last entry and flags single-power
            // mode from the port setting. The exception handling and logging are the same as in
            // GetFrequencyIndex.
            DspConst.POWER_INDEX powerIndex;
            powerIndex = new DspConst.POWER_INDEX();
            try
            {
                IPowerSweepPortPower powerSweepCtrl = (ChannelComponents.PowerSweepPortPowerCollection)[port];
                int tempLen = powerSweepCtrl.PowerIndexList.Count - 1;
                powerIndex.pwr_attr = new DspConst.POWER_ATTRIBUTES();
                if (powerSweepCtrl.IsSinglePowerOn == true)
                {
                    powerIndex.pwr_attr.Single_Pwr_Mode = 1;
                }
                else
                {
                    powerIndex.pwr_attr.Single_Pwr_Mode = 0;
                }
                powerIndex.pwr_attr.PwrDataPoints = (uint)tempLen;
                powerIndex.PwrIndex = new int[tempLen];
                for (int i = 0; i < tempLen; i++)
                {
                    powerIndex.PwrIndex[i] = powerSweepCtrl.PowerIndexList[i];
                }
            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetPowerIndex : " + ee.Message);
            }
            return powerIndex;
        }

        protected DspConst.POWER_LIST GetPowerList(MTEnum.PortNumberEnum portNum)
        {
            // Copies the port's power list without its last entry and ends the array with 9999, as
            // the code's own comment says, rather than -1.
            DspConst.POWER_LIST powerList;
            powerList = new DspConst.POWER_LIST();
            string cat = " ";
            string des = " ";
            try
            {
                int tempLen = ChannelComponents.PowerSweepPortPowerCollection[portNum].PowerList.Count - 1;
                des = ChannelComponents.PowerSweepPortPowerCollection[portNum].PowerList.Count.ToString();
                cat = tempLen.ToString();
                powerList.PwrList = new float[tempLen + 1];
                List<float> powerListBuffer = ChannelComponents.PowerSweepPortPowerCollection[portNum].PowerList;
                for (int i = 0; i < tempLen; i++)
                {
                    powerList.PwrList[i] = powerListBuffer[i];
                }
                powerList.PwrList[tempLen] = 9999;//Just add one more item as a terminator.
            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetPowerList : " + cat + "--" + des + " " + ee.Message);
            }
            return powerList;
        }

        protected DspConst.POWER_INDEX GetPowerSlopeIndex(MTEnum.PortNumberEnum portNum)
        {
            // Same shape as GetPowerIndex, but uses the frequency-sweep port's power-slope indexes
            // and is never flagged as single power.
            DspConst.POWER_INDEX powerIndex;
            powerIndex = new DspConst.POWER_INDEX();
            try
            {
                PortPower portPowerCollData = (PortPower)ChannelComponents.LinearFrequencySweep.PortPowerCollection[portNum];
                int tempLen = portPowerCollData.PowerSlopeIndexList.Count - 1;
                powerIndex.pwr_attr = new DspConst.POWER_ATTRIBUTES();
                powerIndex.pwr_attr.Single_Pwr_Mode = 0;
                powerIndex.pwr_attr.PwrDataPoints = (uint)tempLen;
                powerIndex.PwrIndex = new int[tempLen];
                for (int i = 0; i < tempLen; i++)
                {
                    powerIndex.PwrIndex[i] = portPowerCollData.PowerSlopeIndexList[i];
                }
            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetPowerSlopeIndex : " + ee.Message);
            }
            return powerIndex;
        }

        protected DspConst.POWER_LIST GetPowerSlopeList(MTEnum.PortNumberEnum portNum)
        {
            // Power-slope counterpart of GetPowerList, with the same 9999 terminator.
            DspConst.POWER_LIST powerList;
            powerList = new DspConst.POWER_LIST();
            string cat = " ";
            string des = " ";
            try
            {
                PortPower portPowerCollData = (PortPower)ChannelComponents.LinearFrequencySweep.PortPowerCollection[portNum];
                int tempLen = portPowerCollData.PowerSlopeList.Count - 1;
                des = portPowerCollData.PowerSlopeList.Count.ToString();
                cat = tempLen.ToString();
                powerList.PwrList = new float[tempLen + 1];
                List<float> powerListBuffer = portPowerCollData.PowerSlopeList;
                for (int i = 0; i < tempLen; i++)
                {
                    powerList.PwrList[i] = powerListBuffer[i];
                }
                powerList.PwrList[tempLen] = 9999;//Just add one more item as a terminator.
            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetPowerSlopeList : " + cat + "--" + des + " " + ee.Message);
            }
            return powerList;
        }

        #region Capture Time Trouble shooting
        protected DspConst.TBS_DAC_NUMBER_LIST GetDacList()
        {
            // Copies exactly Datapoints DAC numbers with no terminator, matching the length that
            // GenerateDacList writes.
            DspConst.TBS_DAC_NUMBER_LIST dacList;
            dacList = new DspConst.TBS_DAC_NUMBER_LIST();
            try
            {
                int tempLen = this.Datapoints;
                dacList.dac_num = new uint[tempLen];
                for (int i = 0; i < tempLen; i++)
                {
                    dacList.dac_num[i] = this.Diagnostics.TroubleShooting.DacListControl.DacList[i];
                }
            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetFrequencyList : " + ee.Message);
            }
            return dacList;
        }
        protected DspConst.EXT_ANALOG_OUT_INPUT_CONFIG GetExtAnalogOutConfig()
        {
            
        // Two ports of voltages and TTL levels, plus start and stop voltage and pulse width. When
        // analog out is off the mode is OFF. Otherwise the mode is mapped from the three known
        // values, and any other value leaves the default mode.
        DspConst.EXT_ANALOG_OUT_INPUT_CONFIG extAnalogOut;
        extAnalogOut = new DspConst.EXT_ANALOG_OUT_INPUT_CONFIG();

            int numOfChans = 2;
            extAnalogOut.Voltage = new float[numOfChans];
            extAnalogOut.ttl_level = new DspIf.TTL_LEVEL[numOfChans];
            try
            {
                IExtAnalogOut extAnalogOutMT = this.ChannelComponents.ExtAnalogOut;
                extAnalogOut.StartV = extAnalogOutMT.StartV;
                extAnalogOut.StopV = extAnalogOutMT.StopV;

                for (int i = 0; i < numOfChans; i++)
                {
                    extAnalogOut.Voltage[i] = extAnalogOutMT.DrivenPortVoltCollection[(MTEnum.PortNumberEnum)i].DrivenPortVolt;
                    extAnalogOut.ttl_level[i] = decodeTTLEnum(extAnalogOutMT.TTLLevelCollection[(MTEnum.PortNumberEnum)i].TTLLevel);
                }
                extAnalogOut.ttl_pulse_width = extAnalogOutMT.PulseWidth;
                if (extAnalogOutMT.IsAnalogOutOn == false)
                {
                    extAnalogOut.mode = DspIf.EXT_ANALOG_OUT_MODE.OFF;
                }
                else
                {
                    switch (extAnalogOutMT.AnalogOutMode)
                    {
                        case MTEnum.AnalogOutMode.DrivenPort: extAnalogOut.mode = DspIf.EXT_ANALOG_OUT_MODE.DrivenPort;
                            break;
                        case MTEnum.AnalogOutMode.Stepped: extAnalogOut.mode = DspIf.EXT_ANALOG_OUT_MODE.Stepped;
                            break;
                        case MTEnum.AnalogOutMode.Swept: extAnalogOut.mode = DspIf.EXT_ANALOG_OUT_MODE.Swept;
                            break;
                    }

                }
            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetExtAnalogOutConfig : " + ee.Message);
            }
            return extAnalogOut;

        }
        protected DspConst.FLAT_PWR_CAL_CONFIG GetFlatPowerCalConfig(string filename)
        {
            // The channel and port come from StartFunction. The calibration file load runs before
            // the try, so its exceptions reach the caller. TempFPCCalData is read only after that
            // load. The tables are fixed at 25002 entries. A larger DataPoint throws inside the
            // try, which logs the error and returns the partly filled structure.
            DspConst.FLAT_PWR_CAL_CONFIG fpc;
            fpc = new DspConst.FLAT_PWR_CAL_CONFIG();
            IFlatTestPortCalibration flatTPCal = ((IApplication)this.ISysCtrl.ChannelCollection[(int)this.StartFunction.ChannelEnum].TransmisionReflection).LinearFrequencySweep.PortPowerCollection[(MTEnum.PortNumberEnum)this.StartFunction.Port].FlatTestPort;
            //Loads an individual calibration file.
            ((FlatTestPortCalibration)flatTPCal).loadSingleCalDataFileToDSP(filename);
            IFPCCalData tempFpcCalData = ((FlatTestPortCalControl)this.Diagnostics.HardwareCal.FlatTestPortCalCtrl).TempFPCCalData;
            try
            {
                //Fill the whole structure
                fpc.time_stamp.Year = (uint)tempFpcCalData.TimeStamp.Year;
                fpc.time_stamp.Month = (uint)tempFpcCalData.TimeStamp.Month;
                fpc.time_stamp.Date = (uint)tempFpcCalData.TimeStamp.Date;
                fpc.time_stamp.Hour = (uint)tempFpcCalData.TimeStamp.Hour;
                fpc.time_stamp.Minute = (uint)tempFpcCalData.TimeStamp.Minute;
                fpc.time_stamp.Second = (uint)tempFpcCalData.TimeStamp.Second;
                fpc.fpc_Ver = tempFpcCalData.Fpc_ver;
                fpc.dataPoint = (uint)tempFpcCalData.DataPoint;
                fpc.pwr_offset_tbl = new float[25002];
                fpc.freq = new double[25002];
                for (int i = 0; i < tempFpcCalData.DataPoint; i++)
                {
                    fpc.pwr_offset_tbl[i] = tempFpcCalData.Pwr_offset_tbl[i];//Each power point has this many points linear
                    fpc.freq[i] = tempFpcCalData.Freq[i];
                }
                fpc.Checksum = tempFpcCalData.CheckSum;
            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetFlatPowerCalConfig : " + ee.Message);
            }

            return fpc;
        }
        protected DspConst.LINEAR_CAL_CONFIG GetLinearPowerCalConfig(string filename)
        {
            // Unlike the flat version, the file load runs inside the try. The offset table is
            // flattened by frequency then power: entry (i, j) sits at j + PowerPoints * i.
            // Example: with 3 power points, frequency 2 and power 1 is entry 7.
            DspConst.LINEAR_CAL_CONFIG lpc;
            lpc = new DspConst.LINEAR_CAL_CONFIG();
            
            ILinearPowerCalibration linearPCal = this.ISysCtrl.ChannelCollection
                [(int)this.StartFunction.ChannelEnum].TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection
                [(MTEnum.PortNumberEnum)this.StartFunction.Port].LinearPowerCal;
            try
            {
                ((LinearPowerCal)linearPCal).loadSingleCalDataFileToDSP(filename);
                ILPCCalData tempLpcCalData = ((LinearPowerCalControl)this.Diagnostics.HardwareCal.LinearPowerCalCtrl).TempLPCCalData;
                //Fill the whole structure
                lpc.time_stamp.Year = (uint)tempLpcCalData.TimeStamp.Year;
                lpc.time_stamp.Month = (uint)tempLpcCalData.TimeStamp.Month;
                lpc.time_stamp.Date = (uint)tempLpcCalData.TimeStamp.Date;
                lpc.time_stamp.Hour = (uint)tempLpcCalData.TimeStamp.Hour;
                lpc.time_stamp.Minute = (uint)tempLpcCalData.TimeStamp.Minute;
                lpc.time_stamp.Second = (uint)tempLpcCalData.TimeStamp.Second;
                lpc.lpc_Ver = tempLpcCalData.Lpc_ver;
                lpc.numFreqPts = (int)tempLpcCalData.NumFreqPts;
                lpc.power_Pts = (int)tempLpcCalData.PowerPoints;
                lpc.power_start = tempLpcCalData.StartPower;
                lpc.power_stop = tempLpcCalData.StopPower;
                lpc.pwr_offset_tbl = new float[DspConst.GetMaxPwrSwpCalFreqPts() * DspConst.GetMaxPwrSwpCalPwrPts()];
                lpc.datafreq = new double[DspConst.GetMaxPwrSwpCalFreqPts()];
                for (int i = 0; i < tempLpcCalData.NumFreqPts; i++)
                {
                    lpc.datafreq[i] = tempLpcCalData.DataFreq[i];
                    for (int j = 0; j < tempLpcCalData.PowerPoints; j++)
                    {
                        lpc.pwr_offset_tbl[j + tempLpcCalData.PowerPoints * i] = tempLpcCalData.Pwr_offset_tbl[(int)(j + tempLpcCalData.PowerPoints * i)];
                    }
                }
                lpc.Checksum = tempLpcCalData.CheckSum;
            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetFlatPowerCalConfig : " + ee.Message);
            }
            return lpc;
        }
        protected bool decodePowerCalFileName(string name, ref int portNum, ref int chanNum)
        {
            // Splits the name on '_'. The channel is the number after the first two characters of
            // the first part, minus one. The port is the fifth character of the second part, minus
            // one. Example: "ch3_port2" gives channel 2 and port 1. Returns true only when the
            // channel is 0 to 15 and the port is 0 to MaxInternalPort. The ref values may already
            // be overwritten when false is returned.
            bool errFlag = false;
            try
            {
                string[] splitString = name.Split(new char[] { '_' });
                chanNum = Convert.ToInt16(splitString[0].Substring(2)) - 1;
                portNum = Convert.ToInt16(splitString[1].Substring(4, 1)) - 1;

                if (chanNum < 0 || chanNum > 15)
                {
                    errFlag = true;
                }
                if (portNum < 0 || portNum > (int)this.ISysConfig.MaxInternalPort)
                {
                    errFlag = true;
                }

            }
            catch (Exception)
            {
                errFlag = true;
            }
            return !errFlag;
        }

        DspIf.TTL_LEVEL decodeTTLEnum(MTEnum.TTLLevel ttlLevel)
        {
            // Maps the four TTL settings. Any other value falls back to Low.
            DspIf.TTL_LEVEL level = DspIf.TTL_LEVEL.Low;
            switch (ttlLevel)
            {
                case  MTEnum.TTLLevel.Off:
                    level = DspIf.TTL_LEVEL.Low;
                    break;
                case ObneTec.MTEnum.TTLLevel.On:
                    level = DspIf.TTL_LEVEL.High;
                    break;
                case ObneTec.MTEnum.TTLLevel.FallingEdge:
                    level = DspIf.TTL_LEVEL.Falling_Edge;
                    break;
                case ObneTec.MTEnum.TTLLevel.RisingEdge:
                    level = DspIf.TTL_LEVEL.Rising_Edge;
                    break;
            }
            return level;
        }

        #endregion
        /// <summary>
        /// Adjusts the frequency based on the system capability.
        /// </summary>
        public void AdjustFreqs()
        {
            // Picks frequency limits. With multiple source on, they are the first band's start and
            // the last band's stop. Without it, the option's limits are used, or the plain source
            // limits when the option is absent. Then it clamps the active sweep. Example: limits
            // 10e6 to 20e9 with start 5e6 give start 10e6. A start at or above 20e9 gives 20e9 -
            // 10. CW is checked against the start and stop read before clamping.
            if (this.ISysConfig.OptionsAvailable.ReceiverOffset_007 == true)
            {
                if (ChannelComponents.MultipleSourceControl.IsMultipleSourceOn == true)
                {
                    //No need to adjust for Multiple Source.
                    //(All freq limits have already been checked. e.g. numPoints,Freqstart, stop,span,center, and cw.)

                    MultipleSourceControl multSrcControl = ((MultipleSourceControl)this.ChannelComponents.MultipleSourceControl);
                    int nb = multSrcControl.GetAppropriateNumBands - 1;
                    this.MinFreq = multSrcControl.GetAppropriateBandToUse(0).StartFreq;
                    this.MaxFreq = multSrcControl.GetAppropriateBandToUse(nb).StopFreq;
                }
                else
                {
                    this.MinFreq = ((SystemConfiguration)(this.ISysConfig)).GetLowSrcFreqFudge();
                    this.MaxFreq = ((SystemConfiguration)(this.ISysConfig)).GetHighSrcFreqFudge();
                }
            }
            else
            {
                this.MinFreq = ((SystemConfiguration)(this.ISysConfig)).GetLowSrcFreq();
                this.MaxFreq = ((SystemConfiguration)(this.ISysConfig)).GetHighSrcFreq();
            }
            if (this.AppConfiguration.IsPowerSweepMode == false)
            {
                switch (this.ChannelComponents.ApplicationConfiguration.ActiveSweepType)
                {
                    case MTEnum.SweepTypeEnum.LinearFrequency://Linear
                    case MTEnum.SweepTypeEnum.LogFrequency://Log
                    case MTEnum.SweepTypeEnum.SelfTest://Self-test.
                        this.StartFrequency = FreqSweep.StartFreq;
                        this.StopFrequency = FreqSweep.StopFreq;
                        ((FrequencySweep)this.FreqSweep).StartFrequencyValidator.ValidationSpec.Min = this.MinFreq;
                        ((FrequencySweep)this.FreqSweep).StopFrequencyValidator.ValidationSpec.Max = this.MaxFreq;
                        if (this.StartFrequency < this.MinFreq)
                        {
                            FreqSweep.StartFreq = this.MinFreq;
                        }
                        else
                        {
                            if (this.StartFrequency >= this.MaxFreq)
                            {
                                FreqSweep.StartFreq = this.MaxFreq - 10;
                            }
                        }
                        if (this.StopFrequency > this.MaxFreq)
                        {
                            FreqSweep.StopFreq = this.MaxFreq;
                        }
                        else
                        {
                            if (this.StopFrequency <= this.MinFreq)
                            {
                                FreqSweep.StopFreq = this.MinFreq + 10;
                            }
                        }
                        // CW is pulled into the start–stop range, and the CW validator's range is
                        // set first so the new value is accepted.
                        if (this.CwSweep.CwFrequency < this.StartFrequency)
                        {
                            ((FrequencySweep)this.FreqSweep).CwFrequencyValidator.ValidationSpec.Min = this.StartFrequency;
                            ((FrequencySweep)this.FreqSweep).CwFrequencyValidator.ValidationSpec.Max = this.StopFrequency;
                            this.CwSweep.CwFrequency = this.StartFrequency;
                        }
                        else
                        {
                            if (this.CwSweep.CwFrequency > this.StopFrequency)
                            {
                                ((FrequencySweep)this.FreqSweep).CwFrequencyValidator.ValidationSpec.Min = this.StartFrequency;
                                ((FrequencySweep)this.FreqSweep).CwFrequencyValidator.ValidationSpec.Max = this.StopFrequency;
                                this.CwSweep.CwFrequency = this.StopFrequency;
                            }
                        }
                        break;
                    case MTEnum.SweepTypeEnum.CwTime:
                        this.StartFrequency = FreqSweep.StartFreq;
                        this.StopFrequency = FreqSweep.StopFreq;
                        if (this.StartFrequency < this.MinFreq)
                        {
                            FreqSweep.StartFreq = this.MinFreq;
                        }
                        else if (this.StartFrequency >= this.MaxFreq)
                        {
                            FreqSweep.StartFreq = this.MaxFreq - 10;
                        }
                        if (this.StopFrequency > this.MaxFreq)
                        {
                            FreqSweep.StopFreq = this.MaxFreq;
                        }
                        else if (this.StopFrequency <= this.MinFreq)
                        {
                            FreqSweep.StopFreq = this.MinFreq + 10;
                        }
                        break;
                    case MTEnum.SweepTypeEnum.LinearSeg:
                        {
                            // For segmented sweeps, the positions that FindClosestPositionalValue
                            // returns for the limits are written to StartFreq and StopFreq, not
                            // frequencies.
                            List<double> freqlist = ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.IndexBased).FreqList;
                            int startIndex1 = ActionHelper.FindClosestPositionalValue(this.MinFreq, ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.IndexBased).FreqList, 0);
                            int stopIndex1 = ActionHelper.FindClosestPositionalValue(this.MaxFreq, ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.IndexBased).FreqList, 0);
                            FreqSweep.StartFreq = startIndex1;
                            FreqSweep.StopFreq = stopIndex1;
                            break;
                        }
                }
            }
            else
            {
                ((LinearPowerSweep)PowerSweep).FrequencyUsedValidator.ValidationSpec.Min = this.MinFreq;
                ((LinearPowerSweep)PowerSweep).FrequencyUsedValidator.ValidationSpec.Max = this.MaxFreq;
                // In power-sweep mode only the fixed frequency used is clamped into the limits.
                if (PowerSweep.FrequencyUsed < this.MinFreq)
                {
                    PowerSweep.FrequencyUsed = this.MinFreq;
                }
                else
                {
                    if (PowerSweep.FrequencyUsed > this.MaxFreq)
                    {
                        PowerSweep.FrequencyUsed = this.MaxFreq;
                    }
                }
            }
        }
        
        public void AdjustMaxPoints(int maxPointsAllowed)
        {
            // Lowers the validator maximum and trims the current point count to it. A count
            // already below the maximum is never raised.
            if (this.AppConfiguration.IsPowerSweepMode == false)
            {
                ((FrequencySweep)this.FreqSweep).FrequencyNumPointsValidator.ValidationSpec.Max = maxPointsAllowed;
                if (this.FreqSweep.NumPoints > maxPointsAllowed)
                {
                    FreqSweep.NumPoints = maxPointsAllowed;
                }
            }
            else
            {
                ((LinearPowerSweep)this.PowerSweep).NumPointsValidator.ValidationSpec.Max = maxPointsAllowed;
                if (PowerSweep.NumPoints > maxPointsAllowed)
                {
                    PowerSweep.NumPoints = maxPointsAllowed;
                }
            }


        }
        /// <summary>
        /// Adjusted with settings limits.
        /// </summary>
        public void AdjustFreqs(double min, double max)
        {
            // Unlike the parameterless overload, this sets the sweep to the full given span
            // instead of clamping the current one. Validators become: start min..max-10, stop
            // min+10..max, span 20..max-min, center min+10..max-10. Example: min 1e6, max 1e9
            // gives a start ceiling of 999999990. In power mode only the used frequency is clamped
            // before returning.
            double tempMin = min;
            double tempMax = max;
            MinFreq = min;
            MaxFreq = max;
            if (AppConfiguration.IsPowerSweepMode == true)
            {
                ((LinearPowerSweep)PowerSweep).FrequencyUsedValidator.ValidationSpec.Min = MinFreq;
                ((LinearPowerSweep)PowerSweep).FrequencyUsedValidator.ValidationSpec.Max = MaxFreq;
                if (PowerSweep.FrequencyUsed < MinFreq)
                {
                    PowerSweep.FrequencyUsed = MinFreq;
                    return;
                }
                if (PowerSweep.FrequencyUsed > MaxFreq)
                {
                    PowerSweep.FrequencyUsed = MaxFreq;
                    return;
                }
            }
            else
            {
                switch (this.ChannelComponents.ApplicationConfiguration.ActiveSweepType)
                {
                    case MTEnum.SweepTypeEnum.LinearFrequency://Linear
                    case MTEnum.SweepTypeEnum.LogFrequency://Log
                    case MTEnum.SweepTypeEnum.SelfTest://Selftest
                        ((FrequencySweep)FreqSweep).StartFrequencyValidator.ValidationSpec.Min = min;
                        ((FrequencySweep)FreqSweep).StartFrequencyValidator.ValidationSpec.Max = max - 10;
                        ((FrequencySweep)FreqSweep).StopFrequencyValidator.ValidationSpec.Max = max;
                        ((FrequencySweep)FreqSweep).StopFrequencyValidator.ValidationSpec.Min = min + 10;
                        ((FrequencySweep)FreqSweep).SpanFrequencyValidator.ValidationSpec.Max = max - min;
                        ((FrequencySweep)FreqSweep).SpanFrequencyValidator.ValidationSpec.Min = 20;
                        ((FrequencySweep)FreqSweep).CenterFrequencyValidator.ValidationSpec.Max = max - 10;
                        ((FrequencySweep)FreqSweep).CenterFrequencyValidator.ValidationSpec.Min = min + 10;
                        ((FrequencySweep)FreqSweep).SetValSegMinMax(min, max);
                        StartFrequency = tempMin;
                        StopFrequency = tempMax;
                        // StopFreq is written before StartFreq.
                        FreqSweep.StopFreq = tempMax;
                        FreqSweep.StartFreq = tempMin;
                        if (CwSweep.CwFrequency < StartFrequency)
                        {
                            ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Min = StartFrequency;
                            ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Max = StopFrequency;
                            CwSweep.CwFrequency = StartFrequency;
                        }
                        else
                            if (CwSweep.CwFrequency > StopFrequency)
                            {
                                ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Min = StartFrequency;
                                ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Max = StopFrequency;
                                CwSweep.CwFrequency = StopFrequency;
                            }
                        break;

                    case MTEnum.SweepTypeEnum.CwTime:
                        StartFrequency = tempMin;
                        StopFrequency = tempMax;
                        FreqSweep.StopFreq = tempMax;
                        FreqSweep.StartFreq = tempMin;
                        break;
                    case MTEnum.SweepTypeEnum.LinearSeg:
                        List<double> freqlist = ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.IndexBased).FreqList;
                        int startIndex1 = ActionHelper.FindClosestPositionalValue(tempMin, ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.IndexBased).FreqList, 0);
                        int stopIndex1 = ActionHelper.FindClosestPositionalValue(tempMax, ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.IndexBased).FreqList, 0);
                        FreqSweep.StartFreq = startIndex1;
                        FreqSweep.StopFreq = stopIndex1;
                        break;
                }
                ((FrequencySweep)FreqSweep).SetValSegMinMax(min, max);
            }
        }
        /// <summary>
        /// Adjusted with settings limits.
        /// </summary>
        public void AdjustFreqs(double min, double max, double setMin, double setMax)
        {
            // Same as the two-limit overload, except that the validators and segment limits use
            // setMin and setMax while the sweep itself is set to min and max. In power mode the
            // validator also uses setMin and setMax, but the clamp uses min and max.
            double tempMin = min;
            double tempMax = max;
            MinFreq = min;
            MaxFreq = max;
            if (AppConfiguration.IsPowerSweepMode == true)
            {
                ((LinearPowerSweep)PowerSweep).FrequencyUsedValidator.ValidationSpec.Min = setMin;
                ((LinearPowerSweep)PowerSweep).FrequencyUsedValidator.ValidationSpec.Max = setMax;
                if (PowerSweep.FrequencyUsed < MinFreq)
                {
                    PowerSweep.FrequencyUsed = MinFreq;
                    return;
                }
                if (PowerSweep.FrequencyUsed > MaxFreq)
                {
                    PowerSweep.FrequencyUsed = MaxFreq;
                    return;
                }
            }
            else
            {
                switch (this.ChannelComponents.ApplicationConfiguration.ActiveSweepType)
                {
                    case MTEnum.SweepTypeEnum.LinearFrequency://Linear
                    case MTEnum.SweepTypeEnum.LogFrequency://Log
                    case MTEnum.SweepTypeEnum.SelfTest://Selftest
                        ((FrequencySweep)FreqSweep).StartFrequencyValidator.ValidationSpec.Min = setMin;
                        ((FrequencySweep)FreqSweep).StartFrequencyValidator.ValidationSpec.Max = setMax - 10;
                        ((FrequencySweep)FreqSweep).StopFrequencyValidator.ValidationSpec.Max = setMax;
                        ((FrequencySweep)FreqSweep).StopFrequencyValidator.ValidationSpec.Min = setMin + 10;
                        ((FrequencySweep)FreqSweep).SpanFrequencyValidator.ValidationSpec.Max = setMax - setMin;
                        ((FrequencySweep)FreqSweep).SpanFrequencyValidator.ValidationSpec.Min = 20;
                        ((FrequencySweep)FreqSweep).CenterFrequencyValidator.ValidationSpec.Max = setMax - 10;
                        ((FrequencySweep)FreqSweep).CenterFrequencyValidator.ValidationSpec.Min = setMin + 10;
                        ((FrequencySweep)FreqSweep).SetValSegMinMax(setMin, setMax);
                        StartFrequency = tempMin;
                        StopFrequency = tempMax;
                        FreqSweep.StopFreq = tempMax;
                        FreqSweep.StartFreq = tempMin;
                        if (CwSweep.CwFrequency < StartFrequency)
                        {
                            ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Min = StartFrequency;
                            ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Max = StopFrequency;
                            CwSweep.CwFrequency = StartFrequency;
                        }
                        else
                            if (CwSweep.CwFrequency > StopFrequency)
                            {
                                ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Min = StartFrequency;
                                ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Max = StopFrequency;
                                CwSweep.CwFrequency = StopFrequency;
                            }
                        break;

                    case MTEnum.SweepTypeEnum.CwTime:
                        StartFrequency = tempMin;
                        StopFrequency = tempMax;
                        FreqSweep.StopFreq = tempMax;
                        FreqSweep.StartFreq = tempMin;
                        break;
                    case MTEnum.SweepTypeEnum.LinearSeg:
                        List<double> freqlist = ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.IndexBased).FreqList;
                        int startIndex1 = ActionHelper.FindClosestPositionalValue(tempMin, ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.IndexBased).FreqList, 0);
                        int stopIndex1 = ActionHelper.FindClosestPositionalValue(tempMax, ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.IndexBased).FreqList, 0);
                        FreqSweep.StartFreq = startIndex1;
                        FreqSweep.StopFreq = stopIndex1;
                        break;
                }
                ((FrequencySweep)FreqSweep).SetValSegMinMax(setMin, setMax);
            }
        }

        public void AdjustMinMaxFreqs(double min, double max)
        {
            // Keeps the current start and stop but clamps them into min..max. Example: start 5e5
            // with min 1e6 becomes 1e6. Stop 2e9 with max 1e9 becomes 1e9. Validators are set from
            // min and max as in AdjustFreqs. CwTime reads its bounds from the frequency-based
            // segmented sweep instead of FreqSweep.
            MinFreq = min;
            MaxFreq = max;
            if (AppConfiguration.IsPowerSweepMode == true)
            {
                ((LinearPowerSweep)PowerSweep).FrequencyUsedValidator.ValidationSpec.Min = MinFreq;
                ((LinearPowerSweep)PowerSweep).FrequencyUsedValidator.ValidationSpec.Max = MaxFreq;
                if (PowerSweep.FrequencyUsed < MinFreq)
                {
                    PowerSweep.FrequencyUsed = MinFreq;
                    return;
                }
                if (PowerSweep.FrequencyUsed > MaxFreq)
                {
                    PowerSweep.FrequencyUsed = MaxFreq;
                    return;
                }
            }
            else
            {
                switch (this.AppConfiguration.ActiveSweepType)
                {
                    case MTEnum.SweepTypeEnum.LinearFrequency://Linear
                    case MTEnum.SweepTypeEnum.LogFrequency://Log
                    case MTEnum.SweepTypeEnum.SelfTest://Selftst
                        double localStartFreq = this.FreqSweep.StartFreq;
                        double localStopFreq = this.FreqSweep.StopFreq;
                        // A start at or above the maximum drops to 10 below it, and a stop at or
                        // below the minimum rises to 10 above it, so some span always remains.
                        if (localStartFreq < this.MinFreq)
                        {
                            localStartFreq = this.MinFreq;
                        }
                        else
                            if (localStartFreq >= this.MaxFreq)
                            {
                                localStartFreq = this.MaxFreq - 10;
                            }
                        if (localStopFreq > this.MaxFreq)
                        {
                            localStopFreq = this.MaxFreq;
                        }
                        else
                            if (localStopFreq <= this.MinFreq)
                            {
                                localStopFreq = this.MinFreq + 10;
                            }

                        ((FrequencySweep)FreqSweep).StartFrequencyValidator.ValidationSpec.Min = min;
                        ((FrequencySweep)FreqSweep).StartFrequencyValidator.ValidationSpec.Max = max - 10;
                        ((FrequencySweep)FreqSweep).StopFrequencyValidator.ValidationSpec.Max = max;
                        ((FrequencySweep)FreqSweep).StopFrequencyValidator.ValidationSpec.Min = min + 10;
                        ((FrequencySweep)FreqSweep).SpanFrequencyValidator.ValidationSpec.Max = max - min;
                        ((FrequencySweep)FreqSweep).SpanFrequencyValidator.ValidationSpec.Min = 20;
                        ((FrequencySweep)FreqSweep).CenterFrequencyValidator.ValidationSpec.Max = max - 10;
                        ((FrequencySweep)FreqSweep).CenterFrequencyValidator.ValidationSpec.Min = min + 10;

                        StartFrequency = localStartFreq;
                        StopFrequency = localStopFreq;
                        FreqSweep.StartFreq = localStartFreq;
                        FreqSweep.StopFreq = localStopFreq;

                        if (CwSweep.CwFrequency < StartFrequency)
                        {
                            ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Min = StartFrequency;
                            ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Max = StopFrequency;
                            CwSweep.CwFrequency = StartFrequency;
                        }
                        else if (CwSweep.CwFrequency > StopFrequency)
                        {
                            ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Min = StartFrequency;
                            ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Max = StopFrequency;
                            CwSweep.CwFrequency = StopFrequency;
                        }
                        break;

                    case MTEnum.SweepTypeEnum.CwTime:
                        double StartFrequency1 = this.ChannelComponents.LinearSegmentedSweep.FreqBased.StartFreq;
                        double StopFrequency1 = this.ChannelComponents.LinearSegmentedSweep.FreqBased.StopFreq;
                        if (StartFrequency1 < this.MinFreq)
                        {
                            StartFrequency1 = this.MinFreq;
                        }
                        else
                            if (StartFrequency1 >= this.MaxFreq)
                            {
                                StartFrequency1 = this.MaxFreq - 10;
                            }
                        if (StopFrequency1 > this.MaxFreq)
                        {
                            StopFrequency1 = this.MaxFreq;
                        }
                        else
                            if (StopFrequency1 <= this.MinFreq)
                            {
                                StopFrequency1 = this.MinFreq + 10;
                            }


                        StartFrequency = StartFrequency1;
                        StopFrequency = StopFrequency1;
                        FreqSweep.StartFreq = StartFrequency1;
                        FreqSweep.StopFreq = StopFrequency1;
                        break;
                    case MTEnum.SweepTypeEnum.LinearSeg:
                        List<double> freqlist = ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.IndexBased).FreqList;
                        double segMin = freqlist[this.ChannelComponents.LinearSegmentedSweep.IndexBased.
                            StartIndexOfFirstActiveSeg];
                        double segMax = freqlist[this.ChannelComponents.LinearSegmentedSweep.IndexBased.
                            StopIndexOfLastActiveSeg];
                        int startIndex1 = ActionHelper.FindClosestPositionalValue(segMin, ((SegmentedSweepBase)this.ChannelComponents.
                            LinearSegmentedSweep.IndexBased).FreqList, 0);
                        int stopIndex1 = ActionHelper.FindClosestPositionalValue(segMax, ((SegmentedSweepBase)this.ChannelComponents.
                            LinearSegmentedSweep.IndexBased).FreqList, 0);
                        break;
                }
                ((FrequencySweep)FreqSweep).SetValSegMinMax(min, max);
            }
        }

        public void AdjustMinMaxFreqs(double min, double max, double setMin, double setMax)
        {
            // Same clamping as the two-limit AdjustMinMaxFreqs, with the validators and power
            // validator bounded by setMin and setMax instead of min and max.
            MinFreq = min;
            MaxFreq = max;
            if (AppConfiguration.IsPowerSweepMode == true)
            {
                ((LinearPowerSweep)PowerSweep).FrequencyUsedValidator.ValidationSpec.Min = setMin;
                ((LinearPowerSweep)PowerSweep).FrequencyUsedValidator.ValidationSpec.Max = setMax;
                if (PowerSweep.FrequencyUsed < MinFreq)
                {
                    PowerSweep.FrequencyUsed = MinFreq;
                    return;
                }
                if (PowerSweep.FrequencyUsed > MaxFreq)
                {
                    PowerSweep.FrequencyUsed = MaxFreq;
                    return;
                }
            }
            else
            {
                switch (this.AppConfiguration.ActiveSweepType)
                {
                    case MTEnum.SweepTypeEnum.LinearFrequency://Linear
                    case MTEnum.SweepTypeEnum.LogFrequency://Log
                    case MTEnum.SweepTypeEnum.SelfTest://Selftst
                        double localStartFreq = this.FreqSweep.StartFreq;
                        double localStopFreq = this.FreqSweep.StopFreq;
                        if (localStartFreq < this.MinFreq)
                        {
                            localStartFreq = this.MinFreq;
                        }
                        else
                            if (localStartFreq >= this.MaxFreq)
                            {
                                localStartFreq = this.MaxFreq - 10;
                            }
                        if (localStopFreq > this.MaxFreq)
                        {
                            localStopFreq = this.MaxFreq;
                        }
                        else
                            if (localStopFreq <= this.MinFreq)
                            {
                                localStopFreq = this.MinFreq + 10;
                            }

                        ((FrequencySweep)FreqSweep).StartFrequencyValidator.ValidationSpec.Min = setMin;
                        ((FrequencySweep)FreqSweep).StartFrequencyValidator.ValidationSpec.Max = setMax - 10;
                        ((FrequencySweep)FreqSweep).StopFrequencyValidator.ValidationSpec.Max = setMax;
                        ((FrequencySweep)FreqSweep).StopFrequencyValidator.ValidationSpec.Min = setMin + 10;
                        ((FrequencySweep)FreqSweep).SpanFrequencyValidator.ValidationSpec.Max = setMax - setMin;
                        ((FrequencySweep)FreqSweep).SpanFrequencyValidator.ValidationSpec.Min = 20;
                        ((FrequencySweep)FreqSweep).CenterFrequencyValidator.ValidationSpec.Max = setMax - 10;
                        ((FrequencySweep)FreqSweep).CenterFrequencyValidator.ValidationSpec.Min = setMin + 10;

                        StartFrequency = localStartFreq;
                        StopFrequency = localStopFreq;
                        FreqSweep.StartFreq = localStartFreq;
                        FreqSweep.StopFreq = localStopFreq;

                        if (CwSweep.CwFrequency < StartFrequency)
                        {
                            ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Min = StartFrequency;
                            ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Max = StopFrequency;
                            CwSweep.CwFrequency = StartFrequency;
                        }
                        else if (CwSweep.CwFrequency > StopFrequency)
                        {
                            ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Min = StartFrequency;
                            ((FrequencySweep)FreqSweep).CwFrequencyValidator.ValidationSpec.Max = StopFrequency;
                            CwSweep.CwFrequency = StopFrequency;
                        }
                        break;

                    case MTEnum.SweepTypeEnum.CwTime:
                        double StartFrequency1 = this.ChannelComponents.LinearSegmentedSweep.FreqBased.StartFreq;
                        double StopFrequency1 = this.ChannelComponents.LinearSegmentedSweep.FreqBased.StopFreq;
                        if (StartFrequency1 < this.MinFreq)
                        {
                            StartFrequency1 = this.MinFreq;
                        }
                        else
                            if (StartFrequency1 >= this.MaxFreq)
                            {
                                StartFrequency1 = this.MaxFreq - 10;
                            }
                        if (StopFrequency1 > this.MaxFreq)
                        {
                            StopFrequency1 = this.MaxFreq;
                        }
                        else
                            if (StopFrequency1 <= this.MinFreq)
                            {
                                StopFrequency1 = this.MinFreq + 10;
                            }


                        StartFrequency = StartFrequency1;
                        StopFrequency = StopFrequency1;
                        FreqSweep.StartFreq = StartFrequency1;
                        FreqSweep.StopFreq = StopFrequency1;
                        break;
                    case MTEnum.SweepTypeEnum.LinearSeg:
                        List<double> freqlist = ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.IndexBased).FreqList;
                        double segMin = freqlist[this.ChannelComponents.LinearSegmentedSweep.IndexBased.
                            StartIndexOfFirstActiveSeg];
                        double segMax = freqlist[this.ChannelComponents.LinearSegmentedSweep.IndexBased.
                            StopIndexOfLastActiveSeg];
                        int startIndex1 = ActionHelper.FindClosestPositionalValue(segMin, ((SegmentedSweepBase)this.ChannelComponents.
                            LinearSegmentedSweep.IndexBased).FreqList, 0);
                        int stopIndex1 = ActionHelper.FindClosestPositionalValue(segMax, ((SegmentedSweepBase)this.ChannelComponents.
                            LinearSegmentedSweep.IndexBased).FreqList, 0);
                        break;
                }
                ((FrequencySweep)FreqSweep).SetValSegMinMax(min, max);
            }

        }

        public Queue<IIPostProcessingControl> ProcessingQueue
        {
            get { return processingQueue; }
            set { processingQueue = value; }
        }

        /// <summary>
        /// Read live from the system channel collection on every access.
        /// </summary>
        internal bool SamplerBounce
        {
            get
            {
                return (this.ISysCtrl.ChannelCollection[(int)this.ChannelNumber].SamplerBounce);
            }
        }

        protected int AssignSweepCountNeeded()
        {
            // Without sampler bounce, returns 0 when every sweep-1 slot is empty, 2 when both
            // parameters or both DC inputs are set, and 1 otherwise. Example: parameter {X, 0}
            // with DC {OFF, on} returns 1. With sampler bounce it counts each of the four slots
            // across both sweeps where a parameter or a DC input is set, for a result of 0 to 4.
            int numSwepCnt = 0;

            if (this.SamplerBounce == false)
            {
                if (this.MeasParamSwp1[0] == 0 && this.MeasParamSwp1[1] == 0 &&
                    this.ExtAnalogInParamSwp1[0] == DspIf.DC_TYPE.OFF && this.ExtAnalogInParamSwp1[1] == DspIf.DC_TYPE.OFF)
                {
                    numSwepCnt = 0;
                }
                else if ((this.MeasParamSwp1[0] != 0) && (this.MeasParamSwp1[1] != 0) ||
                    (this.ExtAnalogInParamSwp1[0] != DspIf.DC_TYPE.OFF) && (this.ExtAnalogInParamSwp1[1] != DspIf.DC_TYPE.OFF))
                {
                    numSwepCnt = 2;
                }
                else
                {
                    numSwepCnt = 1;
                }
            }
            else
            {
                numSwepCnt = 0;

                if (this.MeasParamSwp1[0] == 0 && this.MeasParamSwp1[1] == 0 &&
                    this.MeasParamSwp2[0] == 0 && this.MeasParamSwp2[1] == 0 &&
                    this.ExtAnalogInParamSwp1[0] == DspIf.DC_TYPE.OFF && this.ExtAnalogInParamSwp1[1] == DspIf.DC_TYPE.OFF &&
                    this.ExtAnalogInParamSwp2[0] == DspIf.DC_TYPE.OFF && this.ExtAnalogInParamSwp2[1] == DspIf.DC_TYPE.OFF)
                {
                    numSwepCnt = 0;
                }
                else
                {
                    if ((this.MeasParamSwp1[0] != 0) || (this.ExtAnalogInParamSwp1[0] != DspIf.DC_TYPE.OFF))
                    {
                        numSwepCnt++;
                    }
                    if ((this.MeasParamSwp1[1] != 0) || (this.ExtAnalogInParamSwp1[1] != DspIf.DC_TYPE.OFF))
                    {
                        numSwepCnt++;
                    }
                    if ((this.MeasParamSwp2[0] != 0) || (this.ExtAnalogInParamSwp2[0] != DspIf.DC_TYPE.OFF))
                    {
                        numSwepCnt++;
                    }
                    if ((this.MeasParamSwp2[1] != 0) || (this.ExtAnalogInParamSwp2[1] != DspIf.DC_TYPE.OFF))
                    {
                        numSwepCnt++;
                    }
                }
            }

            return numSwepCnt;
        }

        protected void ConfigureStartFunction(DspIf.START_FUNCTION function, ObneTec.MTEnum.HardwareCalEnum hwdWareCalType)
        {
            // During a hardware calibration nothing is sent in trouble-shooting or self-test
            // state, or when CheckIfValidHardwareCalState rejects the state. STOP_IMMEDIATELY and
            // SQM_MAX_POW send nothing either. Outside calibration, trouble-shooting state sends
            // its generic start and any other state sends the plain function. Every send uses the
            // dspChannel field cached by the constructor.
            ObneTec.MTEnum.SystemStateEnum systemState = this.ISysCtrl.SystemState;
            GenericStartThreeParam<DspIf.START_FUNCTION, DspIf.LO_CAL_POWER_METER_CHANNEL_TYPE, DspIf.LO_CAL_MODULE_TYPE> loCalGenericStart;
            GenericStart<DspIf.START_FUNCTION, DspIf.HARDWARE_MODULE_TYPE> selfTestGenericStart;
            GenericStart<DspIf.START_FUNCTION,DspConst.TBS_MODE> troubleShootingStart;
            if (this.Diagnostics.HardwareCal.CalInProgress == true)
            {
                if (systemState == MTEnum.SystemStateEnum.TroubleShooting ||
                        systemState == MTEnum.SystemStateEnum.SelfTest)
                {
                    return;
                }
                if (ActionHelper.CheckIfValidHardwareCalState(systemState))
                {
                    switch (function)
                    {
                        case DspIf.START_FUNCTION.STOP_IMMEDIATELY:
                        case DspIf.START_FUNCTION.SQM_MAX_POW:
                            break;

                        case DspIf.START_FUNCTION.LO_CAL:
                            // BasebandLO uses the Src1 LO calibration. Every other calibration
                            // type uses the modular calibration. Both send status, sub-status and
                            // MValue cast to int.
                            if (hwdWareCalType == MTEnum.HardwareCalEnum.BasebandLO)
                            {
                                LoCal loCalCtrl = (LoCal)this.Diagnostics.HardwareCal.LoCals[MTEnum.IntSrcEnum.Src1];
                                loCalGenericStart = loCalCtrl.GenericStart;
                                this.dspChannel.Execute.StartGeneric <DspIf.START_FUNCTION, DspIf.LO_CAL_POWER_METER_CHANNEL_TYPE>(
                                    loCalGenericStart.Status,
                                    loCalGenericStart.SubStatus,
                                    (int)loCalGenericStart.MValue
                                    );
                            }
                            else//Module LO Cal
                            {
                                LoCal loCalCtrl = (LoCal)this.Diagnostics.HardwareCal.ModularBBLoCal;
                                loCalGenericStart = loCalCtrl.GenericStart;
                                this.dspChannel.Execute.StartGeneric<DspIf.START_FUNCTION, DspIf.LO_CAL_POWER_METER_CHANNEL_TYPE>(
                                    loCalGenericStart.Status,
                                    loCalGenericStart.SubStatus,
                                    (int)loCalGenericStart.MValue
                                    );
                            }
                            MtELWrapper.WriteInfoToEventLog("Send channel LO Cal started.");
                            break;

                        case DspIf.START_FUNCTION.SQM_POWER_CAL:
                            this.dspChannel.Execute.Start(DspIf.START_FUNCTION.SQM_POWER_CAL);
                            MtELWrapper.WriteInfoToEventLog("Send channel SQM Power Cal started.");
                            break;

                        case DspIf.START_FUNCTION.AUTO_IF_CAL:
                            this.dspChannel.Execute.Start(DspIf.START_FUNCTION.AUTO_IF_CAL);
                            MtELWrapper.WriteInfoToEventLog("send channel Automatic IF Cal Started.");
                            break;

                        case DspIf.START_FUNCTION.USER_TRIG_IF_CAL:
                            this.dspChannel.Execute.Start(DspIf.START_FUNCTION.USER_TRIG_IF_CAL);
                            MtELWrapper.WriteInfoToEventLog("Send channel User trigger IF Cal Started.");
                            break;
                        case DspIf.START_FUNCTION.SQM_USER_TRIG_CAL:
                            this.dspChannel.Execute.Start(DspIf.START_FUNCTION.SQM_USER_TRIG_CAL);
                            MtELWrapper.WriteInfoToEventLog("Send channel trigger IF Filter Cal Started.");
                            break;
                        // Both self-test variants send the self-test object's generic start, not
                        // the function value itself.
                        case DspIf.START_FUNCTION.SELF_TEST:
                        case DspIf.START_FUNCTION.FIXTURE_SELF_TEST:
                            selfTestGenericStart = ((SelfTest)this.Diagnostics.SelfTest).GenericStart;
                            this.dspChannel.Execute.StartGeneric<DspIf.START_FUNCTION, DspIf.HARDWARE_MODULE_TYPE>(
                                selfTestGenericStart.Status,
                                selfTestGenericStart.SubStatus
                                );
                            MtELWrapper.WriteInfoToEventLog("send channel Start self-test send.");
                            break;
                        default:
                            this.dspChannel.Execute.Start(function);
                            MtELWrapper.WriteInfoToEventLog("channel - Send start function");
                            break;
                    }
                }
            }
            else
            {
                if (this.ISysCtrl.IsInTroubleshootingState)
                {
                    troubleShootingStart = ((TroubleShooting)this.Diagnostics.TroubleShooting).GenericStart;
                    this.dspChannel.Execute.StartGeneric<DspIf.START_FUNCTION, DspConst.TBS_MODE>(
                        troubleShootingStart.Status,
                        troubleShootingStart.SubStatus
                        );
                    MtELWrapper.WriteInfoToEventLog("channel - Send start troubleshooting state");
                }
                else 
                {
                    this.dspChannel.Execute.Start(function);
                    MtELWrapper.WriteInfoToEventLog("channel - Send start function");
                }
                
            }
        }


        /// <summary>
        /// Synch up the measurement point with DSP point in synch with Dsp device. 
        /// </summary>
        public void ResetChannelInSyncWithDSP()
        {
            // Only when post-processing exists and the channel's hold function is Off: it requests
            // a synchronization check and stops display synchronization until then.
            lock (this.strLock)
            {
                if (this.ChannelComponents.PostProcessingParam != null &&
                    this.SysCtrl.HoldSetup[this.ChannelNumber].Function == MTEnum.HoldFunctionEnum.Off)
                {
                    this.ChannelComponents.PostProcessingParam.CheckSynchronized = true;
                    this.ChannelComponents.PostProcessingParam.SynchronizeDisplay = false;
                }
            }
        }

        /// <summary>
        /// Raises the event only when there is a subscriber, with empty EventArgs.
        /// </summary>
        public void SetBeginCalState()
        {
            if (OnBeginCalState != null)
            {
                OnBeginCalState(this, new EventArgs());
            }
        }
        public void SetEndCalState()
        {
            if (OnEndCalState != null)
            {
                OnEndCalState(this, new EventArgs());
            }
        }
        public IIActionBusyObject BusyObject
        {
            get { return (busyObject); }
        }

        /// <summary>
        /// Plain flag storage. This class never reads it.
        /// </summary>
        public bool WaitForRegeneratePC
        {
            get { return waitForRegeneratePC; }
            set { waitForRegeneratePC = value; }
        }

        /// <summary>
        /// The setter mirrors the value into the channel's TransmisionReflection object, found
        /// through the channel collection by chanNum. The getter returns only the local copy.
        /// </summary>
        public bool RegenerateWholeSweep
        {
            get { return regenerateWholeSweep; }
            set
            {
                regenerateWholeSweep = value;
                ((TransmisionReflection)this.SysCtrl.ChannelCollection[this.chanNum].TransmisionReflection).RegenerateWholeSweep =
                    value;
            }
        }
        
        public virtual void ClearDataBuffers()
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
