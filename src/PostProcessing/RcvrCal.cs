/*
 * Holds one receiver's flatness calibration: measured frequency points, a magnitude coefficient
 * for each point, and the effective source power used at each point. It turns that data, or the
 * factory receiver cal when the user cal is not applied, into one correction coefficient per point
 * of the active sweep. Perform sizes the lists and records the sweep range and power.
 * SetCalCompletionStatus then enables the cal and sorts and de-duplicates the points. Setting
 * IsApply runs InterpolatedFlatnessCal, which fills interpolatedCoefficients and
 * currentCoefficients. Sweep state comes from the controller's ChannelComponents, and the cal
 * survives through ISerializable or through the XML writer and reader at the end of the class.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;
using System.Runtime.Serialization;
using CenterSpace.NMath.Core;

namespace VallaLio.Impl.PostProcessing
{   
    /// <summary>
    /// With Serializable plus ISerializable, the runtime stores the values listed in GetObjectData
    /// and rebuilds the object through the private SerializationInfo constructor. The controller
    /// reference and m_RENROTIXModel are not among the stored values, so a deserialized instance
    /// needs Controller set before any member that reaches ChannelComponents is used.
    /// </summary>
    [Serializable]
    internal class RcvrCal : IRcvrCal, ISerializable
    {
        #region Custom

        #region Private Data
        #region Receiver Cal Data
        /// <summary>
        /// Which receiver this cal corrects. MeasSource selects the reference-receiver factory data
        /// in FactoryCalCoeffList, and any other value selects the test-receiver data.
        /// </summary>
        private MeasChannelEnum rcvrType;
        /// <summary>
        /// Port that drove the stimulus during the cal. It starts as Port2 and is replaced by
        /// Perform, CopyRcvrCal, deserialization or a file's DrivingPort element.
        /// </summary>
        private PortNumberEnum drivingPort = PortNumberEnum.Port2;
        /// <summary>
        /// Start of the cal range in Hz. The constructor fills it from the model, Perform from the
        /// active sweep, and the recall path from the file's CalRange attributes.
        /// </summary>
        private double calStrtFreq;
        private double calStopFreq;
        /// <summary>
        /// Count of valid points in freqList, coefficients and calEffPwrUsed. Those lists are
        /// normally sized numFreq + 1, which leaves SortAndDedupeRcvrFreqListAndCoeff a slot for
        /// its -1 end marker.
        /// </summary>
        private int numFreq;
        private PortNumberEnum rcvrPort;
        /// <summary>
        /// Created as a CalStatusWithoutDSPTimeStamp, which is the type the InternalCalInfo cast
        /// depends on.
        /// </summary>
        private IHardwareCalStatus calInfo;
        /// <summary>
        /// Measured cal frequencies in Hz, index-paired with coefficients and calEffPwrUsed. They
        /// are in ascending order after SortAndDedupeRcvrFreqListAndCoeff, which GetResIndex's
        /// binary search needs.
        /// </summary>
        private List<double> freqList;
        /// <summary>
        /// Cal coefficient per frequency point, treated as a linear magnitude: the interpolation
        /// squares it and takes 10*log10 to get dB.
        /// </summary>
        private List<float> coefficients;
        /// <summary>
        /// Result of interpolating the cal onto the receiver frequency list, one entry per receiver
        /// point.
        /// </summary>
        private List<float> interpolatedCoefficients;
        /// <summary>
        /// Coefficients currently in effect. They are normally the interpolated list, but in a
        /// swept power sweep every point holds the single value chosen by
        /// InterpolatedFlatnessCalPowerSweepSweptFreq.
        /// </summary>
        private List<float> currentCoefficients;
        /// <summary>
        /// Effective source power for each cal point. In InterpolatedFlatnessCalPowerSweep it is
        /// the x axis in place of frequency.
        /// </summary>
        private List<float> calEffPwrUsed;
        /// <summary>
        /// Written as CalVersion by GenerateRcvrFileToSave and overwritten by the file and clone
        /// paths.
        /// </summary>
        private uint calVersionNum = 1;
        /// <summary>
        /// True when the user cal's coefficients are used. When false, InterpolatedFlatnessCal
        /// interpolates the factory cal instead.
        /// </summary>
        private bool isApply;
        private RENROTIXModel m_RENROTIXModel = RENROTIXModel.ModelM5080A;
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Builds an empty cal for one receiver and port. All lists start empty and CalExist is not
        /// set here, so IsApply cannot be turned on until a cal is completed, cloned or recalled.
        /// </summary>
        public RcvrCal(MeasChannelEnum rcvrType, PortNumberEnum rcvrPort, RcvrCalModule ctrl,
            RENROTIXModel enumRENROTIXModel)
        {
            this.controller = ctrl;
            this.rcvrType = rcvrType;
            ISystemConfiguration sysConfig = ctrl.ChannelComponents.SysControl.Configuration;

            // These config values are provisional, because every branch of the switch below,
            // default included, overwrites both range ends.
            calStrtFreq = sysConfig.LowRcvrFreq;
            calStopFreq = sysConfig.HighRcvrFreq;
            this.rcvrPort = rcvrPort;
            
            calInfo = new CalStatusWithoutDSPTimeStamp();
            freqList = new List<double>();
            coefficients = new List<float>();
            interpolatedCoefficients = new List<float>();
            currentCoefficients = new List<float>();
            calEffPwrUsed = new List<float>();

            m_RENROTIXModel = enumRENROTIXModel;
            // The range depends only on the model: ModelM5070B gives 50e3 to 8.5e9, ModelM5071B
            // gives 10e6 to 6e9, and every other value, including the default ModelM5080A, gives
            // 70e3 to 70e9.
            switch (m_RENROTIXModel)
            {
                case RENROTIXModel.ModelM5070B:
                    this.calStrtFreq = 50e3;
                    this.calStopFreq = 8.5e9;
                    break;
                case RENROTIXModel.ModelM5071B:
                    this.calStrtFreq = 10e6;
                    this.calStopFreq = 6e9;
                    break;
                default:
                    this.calStrtFreq = 70e3;
                    this.calStopFreq = 70e9;
                    break;
            }
        }
        #endregion

        #region Serialization Constructor and GetObjectData
        //*** This constructor is for desetializing data from
        //*** the class.
        private RcvrCal(SerializationInfo info, StreamingContext context)
        {
            // Reads back every key GetObjectData writes. Field initializers still run for this
            // constructor, so m_RENROTIXModel is ModelM5080A and controller is null afterwards.
            try
            {
                rcvrType = (MeasChannelEnum)info.GetValue("MeasChannel",
                typeof(MeasChannelEnum));

                drivingPort = (PortNumberEnum)info.GetValue("DrivingPort",
                typeof(PortNumberEnum));

                rcvrPort = (PortNumberEnum)info.GetValue("ReceiverPort",
                typeof(PortNumberEnum));

                calStrtFreq = info.GetDouble("StartFreq");

                calStopFreq = info.GetDouble("StopFreq");

                numFreq = info.GetInt32("NumFreq");

                calInfo = (IHardwareCalStatus)info.GetValue("CalInfo",
                typeof(IHardwareCalStatus));

                freqList = (List<double>)info.GetValue("FreqList",
                typeof(List<double>));

                coefficients = (List<float>)info.GetValue("Coefficients",
                typeof(List<float>));

                interpolatedCoefficients = (List<float>)info.GetValue("InterpolatedCoefficients",
                typeof(List<float>));

                currentCoefficients = (List<float>)info.GetValue("CurrentCoefficients",
                typeof(List<float>));

                calEffPwrUsed = (List<float>)info.GetValue("EffPwrUsed",
                typeof(List<float>));

                calVersionNum = info.GetUInt32("VersionNum");

                isApply = info.GetBoolean("IsApply");
            }
            catch (Exception e)
            {
                // The failure is logged before it is rethrown, so the caller still sees the
                // deserialization fail.
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of RcvrCal.", e);
                throw e;
            }
        }


        //*** This routine is used by the system to serialize the
        //*** data in this class.
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Key names must stay identical to those the deserialization constructor reads. A
            // renamed key makes GetValue throw and fails the whole object.
            try
            {
                info.AddValue("MeasChannel", rcvrType);

                info.AddValue("DrivingPort", drivingPort);

                info.AddValue("ReceiverPort", rcvrPort);

                info.AddValue("StartFreq", calStrtFreq);

                info.AddValue("StopFreq", calStopFreq);

                info.AddValue("NumFreq", numFreq);

                info.AddValue("CalInfo", calInfo);

                info.AddValue("FreqList", freqList);

                info.AddValue("Coefficients", coefficients);

                info.AddValue("InterpolatedCoefficients", interpolatedCoefficients);

                info.AddValue("CurrentCoefficients", currentCoefficients);

                info.AddValue("EffPwrUsed", calEffPwrUsed);

                info.AddValue("VersionNum", calVersionNum);

                info.AddValue("IsApply", isApply);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of RcvrCal.", e);
                throw e;
            }
        }
        #endregion

        #region Internal Property/Methods

        #region Private Data
        /// <summary>
        /// Source of ChannelComponents and SysControl for nearly every member. It is set by the
        /// public constructor or the Controller setter and is never serialized.
        /// </summary>
        private RcvrCalModule controller;
        #endregion

        internal RcvrCalModule Controller
        {
            get { return controller; }
            set { controller = value; }
        }

        /// <summary>
        /// Status is copied before IsApply is set because the IsApply setter throws when CalExist
        /// is false. The point data is copied first so the interpolation triggered by IsApply runs
        /// on the clone's data.
        /// </summary>
        internal void InitializeFromClone(IRcvrCal clone)
        {
            this.calVersionNum = clone.CalVersionNum;
            this.InternalCalInfo.InitializeFromClone(clone.Status);
            CopyRcvrCal(clone);
            this.IsApply = clone.IsApply;
        }

        /// <summary>
        /// Marks the cal as absent and unapplied by zeroing the point count. The list contents are
        /// left in place but are beyond numFreq.
        /// </summary>
        internal void SetToDefault()
        {
            isApply = false;
            numFreq = 0;
            InternalCalInfo.CalExist = false;            
        }
        #endregion

        #region IRcvrCal Members
        public MeasChannelEnum ReceiverType
        {
            get { return rcvrType; }
        }

        public bool IsCalExist
        {
            get { return this.calInfo.CalExist; }
        }

        public double CalStartFreq
        {
            get { return calStrtFreq; }
        }

        /// <summary>
        /// The factory properties read SysCtrl.FactoryCal on every access, so they follow the
        /// currently loaded factory cal rather than a stored copy.
        /// </summary>
        private double FactoryCalStartFreq
        {
            get { return this.FactoryRcvrCalPorts.CalStartFreq; }
        }

        public double CalStopFreq
        {
            get { return calStopFreq; }
        }

        private double FactoryCalStopFreq
        {
            get { return this.FactoryRcvrCalPorts.CalStopFreq; }
        }

        public int CalNumFreq
        {
            get { return numFreq; }
        }

        private int FactoryCalNumFreq
        {
            get { return this.FactoryRcvrCalPorts.CalNumFreq; }
        }

        public PortNumberEnum CalDrivingPort
        {
            get { return drivingPort; }
        }

        public PortNumberEnum CalReceiverPort
        {
            get { return rcvrPort; }
        }

        /// <summary>
        /// Prepares the cal for a new measurement from the active sweep. It sizes the lists,
        /// records the effective power, driving port and frequency range, and sets numFreq. The
        /// frequency and coefficient values themselves are not written here.
        /// </summary>
        public void Perform(PortNumberEnum drivingPort)
        {            
            SweepTypeEnum sweepType = Controller.ChannelComponents.ApplicationConfiguration.ActiveSweepType;

            // A plain power sweep measures at one frequency, so the cal holds one point whatever
            // NumPoints reports.
            int numPoints = GetAppropriateNumPoints();
            if( sweepType == SweepTypeEnum.PowerSweep)
            {
                numPoints = 1;
            }
            // The lists are sized one past numPoints with 0 as fill value. The extra slot is where
            // SortAndDedupeRcvrFreqListAndCoeff writes its -1 end marker.
            HelperFunctions.ComputeNewListSize<double>(numPoints + 1, freqList, 0);
            HelperFunctions.ComputeNewListSize<float>(numPoints + 1, coefficients, 0);
            float effPower = 0f;

            // Picks the driving port's power by sweep type. A segmented sweep takes the first
            // segment's power, a swept power sweep the start power, and types not listed, such as
            // SegmentedSweepNormal, leave effPower at 0.
            switch (sweepType)
            {
                case SweepTypeEnum.Normal:
                case SweepTypeEnum.LogFrequency:
                    effPower =
                        Controller.ChannelComponents.LinearFrequencySweep.PortPowerCollection[
                            drivingPort].EffectivePower;
                    break;
                case SweepTypeEnum.SegmentedSweep:
                    effPower =
                        Controller.ChannelComponents.LinearSegmentedSweep.FreqBased[0].
                            PowerCollections[
                                drivingPort].EffectivePower;
                    break;
                case SweepTypeEnum.PowerSweep:
                    effPower = Controller.ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[
                        drivingPort].SinglePowerValue;
                    break;
                case SweepTypeEnum.SweptPowerSweep:
                    effPower = Controller.ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[
                                            drivingPort].EffStartPower;
                    break;
            }

            // Every cal point gets the same effective power, e.g. 3 points at -10 give a power
            // list of -10, -10, -10, -10, counting the spare slot.
            HelperFunctions.ComputeNewListSize<float>(numPoints + 1, calEffPwrUsed, effPower);

            this.drivingPort = drivingPort;

            // A power sweep has a single CW frequency, so start and stop are the same value.
            if (sweepType == SweepTypeEnum.PowerSweep)
            {
                calStopFreq = controller.ChannelComponents.LinearPowerSweep.FrequencyUsed;
                calStrtFreq = controller.ChannelComponents.LinearPowerSweep.FrequencyUsed;
            }
            else
            {
                calStopFreq = controller.ChannelComponents.LinearFrequencySweep.Stop;
                calStrtFreq = controller.ChannelComponents.LinearFrequencySweep.Start;
            }

            numFreq = numPoints;
        }

        public IHardwareCalStatus Status
        {
            get { return calInfo; }
        }

        public List<float> CalEffPwrUsed
        {
            get { return calEffPwrUsed; }
            set { calEffPwrUsed = value; }
        }

        public List<double> CalFreqList
        {
            get { return freqList; }
        }

        internal List<double> FactoryCalFreqList
        {
            get { return this.FactoryRcvrCalPorts.CalFreqList; }
        }

        public List<float> CalCoeffList
        {
            get { return coefficients; }
        }

        ISystemControl SysCtrl
        {
            get
            {
                return Controller.ChannelComponents.SysControl;
            }
        }

        /// <summary>
        /// Test attenuator setting of the receiver port, read live from the system port collection
        /// each time.
        /// </summary>
        internal int AttenuatorVal
        {
            get { return SysCtrl.SystemPortCollection[rcvrPort].Attenuation.TestAttenuator; }
        }

        private AttenuationSteps GetAppropriateAttenuatorSteps()
        {
            // The setting is integer-divided by 10 to pick a factory coefficient set, e.g. a value
            // of 20 or 25 casts to the AttenuationSteps value 2.
            AttenuationSteps step = (AttenuationSteps)(AttenuatorVal / 10);
            return step;
        }

        internal List<float> FactoryCalCoeffList
        {
            // NOTE:  This routine follows the convention that
            // the Coeficients for the Rcvr Port correction are
            // stored in the index Port (i.e. Port1 has its data
            // in the first array in the collection as well as 
            // the second.)
            get
            {
                // Returns null when the port index has no factory entry.
                // InterpolateFactoryFlatnessCalFreqSweep treats null as "leave coefficients
                // unchanged".
                if ((int)rcvrPort >= FactoryRcvrCalPorts.Count)
                {
                    return null;
                }

                // The reference receiver always uses the Step0 factory set, and only the test
                // receiver follows the attenuator.
                if (rcvrType == MeasChannelEnum.MeasSource)
                {                    
                    return FactoryRcvrCalPorts[rcvrPort].RefRcvrCal.CoefficientCollections[
                        AttenuationSteps.Step0].CalCoeffList;                    
                }
                else // Test Receiver            
                {
                    return FactoryRcvrCalPorts[rcvrPort].TestRcvrCal.CoefficientCollections[
                        GetAppropriateAttenuatorSteps()].CalCoeffList;
                }                
            }
        }

        public List<float> InterpolatedCalCoeffList
        {
            get { return interpolatedCoefficients; }
            internal set { interpolatedCoefficients = value; }
        }

        public List<float> CurrentCoefficientsList
        {
            get { return currentCoefficients; }
            internal set { currentCoefficients = value; }
        }

        public uint CalVersionNum
        {
            get { return calVersionNum; }
        }

        internal CalStatusWithoutDSPTimeStamp InternalCalInfo
        {
            get { return (CalStatusWithoutDSPTimeStamp)calInfo; }
        }

        /// <summary>
        /// Setting it has side effects: it validates the range and re-interpolates, and the client
        /// is notified even when a step fails.
        /// </summary>
        public Boolean IsApply
        {
            get
            {
                return isApply;
            }
            set
            {
                try
                {
                    // Turning the cal on without a measured or recalled cal is refused with a
                    // VNAArgumentException, and isApply is left unchanged.
                    if (value && !IsCalExist)
                    {
                        throw new VNAArgumentException(ExceptionEnum.CommandNotExecutable, 
                            "Rcvr cal does not exist.", "No Calibration.");
                    }

                    // Stored before validation and interpolation because both read isApply to
                    // decide between user and factory cal.
                    isApply = value;

                    ValidateRcvrFreqInRange();

                    InterpolatedFlatnessCal();
                }
                catch (VNAArgumentException ex)
                {
                    // Only argument errors reach the caller. Any other exception is logged and
                    // swallowed, so isApply may be changed while the interpolation is incomplete.
                    throw ex;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting IsApply of rcvr cal.", e);
                }
                finally
                {
                    // Runs on every path, including the refused-argument case, so the client
                    // always rereads the apply state.
                    Controller.InformClientToUpdateIsApply();
                }
            }
        }

        /// <summary>
        /// Closes a measurement. It records existence, an Ok status and a timestamp, enables the
        /// cal when it exists, and orders the points.
        /// </summary>
        internal void SetCalCompletionStatus(Boolean calExist, DateTime date)
        {
            InternalCalInfo.CalExist = calExist;
            InternalCalInfo.LastCalPerformStatus = CalStatus.Ok;
            // Rebuilding the DateTime from its fields drops the sub-second part, so the stored
            // timestamp has whole-second resolution like the file format.
            InternalCalInfo.TimeStamp = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
            if (calExist)
            {
                // Goes through the IsApply setter, so interpolation runs here, before the sort
                // below reorders the points.
                IsApply = true;
            }

            // Don't want to do this for Power Sweep because the measurement
            // for the cal is NOT in ascending order.
            if (GetActiveSweepType != SweepTypeEnum.PowerSweep)
            {
                // Sorting and de-duplication may lower numFreq, which is passed by ref. The sizes
                // computed below use the reduced count.
                SortAndDedupeRcvrFreqListAndCoeff
                    (ref freqList, ref coefficients, calEffPwrUsed, ref numFreq);
            }

            // Both lists are sized one past CalNumFreq, and CopyList is then called in the same
            // order as the interpolation routines: the interpolated list, then the current list.
            HelperFunctions.ComputeNewListSize<float>(this.CalNumFreq+1, interpolatedCoefficients, 0);
            HelperFunctions.ComputeNewListSize<float>(this.CalNumFreq+1, currentCoefficients, 0);
            VallaLio.Impl.ActionClass.ActionHelper.CopyList<float>
                (this.InterpolatedCalCoeffList, CalCoeffList);
            VallaLio.Impl.ActionClass.ActionHelper.CopyList<float>
                (this.CurrentCoefficientsList, InterpolatedCalCoeffList);
        }

        private SweepTypeEnum GetActiveSweepType
        {
            get
            {
                return controller.ChannelComponents.ApplicationConfiguration.ActiveSweepType;
            }
        }

        /// <summary>
        /// Number of receiver points for the active sweep. CW mode uses its own point count, and
        /// sweep types not listed return 0.
        /// </summary>
        internal int GetAppropriateNumPoints()
        {
            int numPoints = 0;
            switch (GetActiveSweepType)
            {
                case SweepTypeEnum.PowerSweep:
                    numPoints = controller.ChannelComponents.LinearPowerSweep.NumPoints;
                    break;
                case SweepTypeEnum.SegmentedSweep:
                case SweepTypeEnum.SegmentedSweepNormal:
                    numPoints =
                        controller.ChannelComponents.LinearFrequencySweep.Frequency.NumPoints;
                    break;
                case SweepTypeEnum.Normal:
                case SweepTypeEnum.LogFrequency :
                case SweepTypeEnum.SweptPowerSweep :
                        if (controller.ChannelComponents.CwMode.IsCwOn)
                        {
                            numPoints = controller.ChannelComponents.CwMode.NumPoints;
                        }
                        else
                        {
                            numPoints = controller.ChannelComponents.LinearFrequencySweep.Frequency.NumPoints;
                        }
                    break;
            }
            return numPoints;
        }

        /// <summary>
        /// Chooses the coefficient source: the user cal when applied, then a range check, otherwise
        /// the factory cal. A swept power sweep then collapses the current list to one value.
        /// </summary>
        internal void InterpolatedFlatnessCal()
        {
            if (IsApply)
            {
                InterpolatedFlatnessCalFreqSweep();

                ValidateRcvrFreqInRange();
            }
            else
            {
                InterpolateFactoryFlatnessCalFreqSweep();
            }

            if (GetActiveSweepType == SweepTypeEnum.SweptPowerSweep)
            {
                InterpolatedFlatnessCalPowerSweepSweptFreq();
            }
        }

        /// <summary>
        /// Warns only when the cal range and the displayed range do not overlap at all. Partial
        /// overlap is accepted silently, and any exception, such as an index past a list's end, is
        /// logged, not thrown.
        /// </summary>
        private void ValidateRcvrFreqInRange()
        {
            try
            {
                if (isApply)
                {
                    // Last valid cal point, read at CalNumFreq - 1. The spare slot past it is
                    // excluded.
                    Double calEnd = CalFreqList[CalNumFreq - 1];

                    List<double> rcvrFreqList = controller.ChannelComponents.RcvrFrequencyList;

                    List<int> freqIndex = controller.ChannelComponents.LinearFrequencySweep.Frequency.FreqIndex;

                    List<int> powerSweepFreqIndex =
                        controller.ChannelComponents.ApplicationConfiguration.ActiveSweepType ==
                        SweepTypeEnum.PowerSweep
                            ? controller.ChannelComponents.LinearPowerSweep.FreqIndexList
                            : null;

                    Double rangeStart, rangeEnd;
                    

                    // The displayed range runs from the first receiver frequency to the one at
                    // DisplayDataPoints - 1.
                    rangeStart = rcvrFreqList[0];

                    rangeEnd = rcvrFreqList[controller.ChannelComponents.ApplicationConfiguration.
                        DisplayDataPoints - 1];

                    // Determine what the actual start and end
                    // are for the Calibration for this rcvr.
                    Double realStart = CalFreqList[0];
                    Double realEnd = calEnd;

                    // If the data is outside of the range, then
                    // Tell the client.
                    if ((realEnd < rangeStart || realStart > rangeEnd)
                        )
                    {
                        // Example: a cal from 1e9 to 2e9 with a display from 3e9 to 5e9 has
                        // realEnd < rangeStart, so the warning is shown.
                        Controller.ChannelComponents.InformClientOfDisplayMessage(
                            ReceiverType + " Rcvr Cal for " + rcvrPort + " range outside of currrent freq. range.",
                            DisplayInfoType.Warning);
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ValidateRcvrFreqInRange().", e);
            }
        }

        /// <summary>
        /// Factory receiver cal, one entry per port, indexed by PortNumberEnum.
        /// </summary>
        private IFactoryRcvrCalPortCollection FactoryRcvrCalPorts
        {
            get
            {
                return this.SysCtrl.FactoryCal.RcvrCalModule.Ports;
            }
        }

        // Note: This implementation allows one to call the routine
        // without regards to whether an interpolated calibration.
        internal void InterpolateFactoryFlatnessCalFreqSweep()
        {
            // Without a factory cal the interpolated and current lists are left exactly as they
            // were.
            if( ! this.SysCtrl.FactoryCal.RcvrCalModule.CalExist )
            {
                return;
            }

            int numPoints =  GetAppropriateNumPoints();

            HelperFunctions.ComputeNewListSize<float>(numPoints + 1, interpolatedCoefficients, 0);
            HelperFunctions.ComputeNewListSize<float>(numPoints + 1, currentCoefficients, 0);

            // Resizing happens before this null check, so a missing port entry still leaves the
            // lists sized for the sweep.
            List<float> calToBeUsed = FactoryCalCoeffList;
            if (calToBeUsed == null)
            {
                return;
            }

            int factoryCalNumFreq = FactoryCalNumFreq;

            int leftInd = 0, rightInd = 0;
            double x0, x1, newFreq;
            float y0, y1, newData;

            // Get the highest calibration point & Cal Data
            double calEnd = FactoryCalFreqList[factoryCalNumFreq - 1];
            // By default the interpolation stops at the last factory point and uses that point's
            // coefficient for an exact match.
            float calDataEnd = calToBeUsed[factoryCalNumFreq - 1];

            // Get the Receiver frequency
            List<double> rcvrFreqList = controller.ChannelComponents.RcvrFrequencyList;

            List<int> freqIndex = controller.ChannelComponents.LinearFrequencySweep.Frequency.FreqIndex;

            // In this case of the factory cal we don't need
            // to take into account the index lists, because
            // they just have the freqIndex cleverly squeezed 
            // out.
            List<int> powerSweepFreqIndex =
                controller.ChannelComponents.ApplicationConfiguration.ActiveSweepType ==
                SweepTypeEnum.PowerSweep
                    ? controller.ChannelComponents.LinearPowerSweep.FreqIndexList
                    : null;

            // In a transmission-and-reflection setup the cut-off moves. A test set where
            // IsPanorama is true cuts off at its BBBreakFreq, and any other test set uses 0.
            if (SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.AppConfigType ==
                AppConfigType.TransAndRefl)
            {
                ITestSetControl testSet =
                    this.SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.TestSet;
                if (testSet.IsPanorama)
                {
                    int foundIndex = 0;

                    // The end coefficient is replaced only when BBBreakFreq equals a factory cal
                    // frequency exactly. Otherwise the last factory coefficient stays as
                    // calDataEnd.
                    calEnd = testSet.BBBreakFreq;
                    if (this.IsBBFreqCaled(calEnd, ref foundIndex))
                    {
                        calDataEnd = FactoryCalCoeffList[foundIndex];
                    }
                }
                else
                {
                    // With calEnd at 0, every positive receiver frequency takes the branch that
                    // sets the coefficient to 1.
                    calEnd = 0.0;
                }
            }

            if( this.FactoryCalNumFreq > 0 )
            {
                // Fill in the values that fall between the Start and
                // Stop frequencies of the active channel.
                for (int i = 0; i < rcvrFreqList.Count - 1; i++)
                {
                    // Each receiver frequency below calEnd is interpolated, one equal to calEnd
                    // gets calDataEnd, and one above gets 1, which leaves the data unscaled.
                    newFreq = rcvrFreqList[i];

                    if (newFreq < calEnd)
                    {
                        // GetResIndex returns the left index of the bracketing cal pair, so the
                        // pair is leftInd and leftInd + 1.
                        leftInd = GetResIndex(0, newFreq, (short)FactoryCalNumFreq, FactoryCalFreqList);
                        rightInd = leftInd + 1;

                        x0 = FactoryCalFreqList[leftInd];
                        x1 = FactoryCalFreqList[rightInd];

                        // Fraction of the way from x0 to x1. When the two cal points coincide
                        // within 1e-20 Hz, the raw offset is used, which is 0 for an exact hit.
                        if (x1 - x0 > 0.00000000000000000001)
                        {
                            newData = (float)((newFreq - x0) / (x1 - x0));
                        }
                        else
                        {
                            newData = (float)(newFreq - x0);
                        }

                        // Interpolation is linear in dB: 10*log10(c*c) is 20*log10|c|, and the
                        // result is converted back with 10^(dB/20). Example: c0 = 1, c1 = 10 at
                        // fraction 0.5 gives 0 and 20 dB, 10 dB, and a coefficient of about 3.162.
                        y0 = 10 * NMathFunctions.Log10(calToBeUsed[leftInd] * calToBeUsed[leftInd]);
                        y1 = 10 * NMathFunctions.Log10(calToBeUsed[rightInd] * calToBeUsed[rightInd]);
                        interpolatedCoefficients[i] = (float)(System.Math.Pow(10, (y0 + (y1 - y0) * newData) / 20.0));
                    }
                    else if( newFreq == calEnd )
                    {
                        interpolatedCoefficients[i] = calDataEnd;
                    }
                    else
                    {
                        interpolatedCoefficients[i] = 1;
                    }
                }

                ActionClass.ActionHelper.CopyList<float>(this.CurrentCoefficientsList, this.interpolatedCoefficients);
            }
        }

        /// <summary>
        /// Linear search for an exact floating-point match with the break frequency. On a hit,
        /// index receives the position; otherwise it keeps the caller's value.
        /// </summary>
        private bool IsBBFreqCaled(double BBfreq, ref int index)
        {
            bool found = false;

            for (int i = 0; i < FactoryCalFreqList.Count - 1; i++)
            {
                if (FactoryCalFreqList[i] == BBfreq)
                {
                    found = true;
                    index = i;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Uses one cal value for every point of a swept power sweep. The value is taken from
        /// InterpolatedCalCoeffList at the power-sweep frequency index.
        /// </summary>
        internal void InterpolatedFlatnessCalPowerSweepSweptFreq()
        {
            int numPoints = controller.ChannelComponents.LinearPowerSweep.NumPoints;

            HelperFunctions.ComputeNewListSize<float>(numPoints + 1, CurrentCoefficientsList, 0);

            int calInd = controller.ChannelComponents.PostProcessingParam.PwrSwpFreqIndex;
            // An index beyond the interpolated list falls back to 0, the first receiver point.
            if (calInd > InterpolatedCalCoeffList.Count - 1)
            {
                calInd = 0;
            }

            for (int i = 0; i < numPoints; i++)
            {
                CurrentCoefficientsList[i] = InterpolatedCalCoeffList[calInd];
            }
        }

        /// <summary>
        /// Interpolates the user cal onto the receiver frequencies with the same dB-linear rule as
        /// the factory path, but with its own handling of the range ends.
        /// </summary>
        internal void InterpolatedFlatnessCalFreqSweep()
        {
            int numPoints = GetAppropriateNumPoints();

            HelperFunctions.ComputeNewListSize<float>(numPoints + 1, interpolatedCoefficients, 0);
            HelperFunctions.ComputeNewListSize<float>(numPoints + 1, CurrentCoefficientsList, 0);

            int leftInd = 0, rightInd = 0;
            double x0, x1, newFreq;
            float y0, y1, newData;

            // Get the highest calibration point & Cal Data
            double calEnd = CalFreqList[CalNumFreq - 1];
            // A receiver frequency at or above the last cal frequency takes this end coefficient
            // rather than being extrapolated.
            float calDataEnd = CalCoeffList[CalNumFreq - 1];

            // Get the Receiver frequency
            List<double> rcvrFreqList = controller.ChannelComponents.RcvrFrequencyList;

            List<int> freqIndex = controller.ChannelComponents.LinearFrequencySweep.Frequency.FreqIndex;

            List<int> powerSweepFreqIndex =
                controller.ChannelComponents.ApplicationConfiguration.ActiveSweepType ==
                SweepTypeEnum.PowerSweep
                    ? controller.ChannelComponents.LinearPowerSweep.FreqIndexList
                    : null;

            if (CalNumFreq > 0)
            {
                // Fill in the values that fall between the Start and
                // Stop frequencies of the active channel.
                for (int i = 0; i < rcvrFreqList.Count - 1; i++)
                {
                    newFreq = rcvrFreqList[i];

                    if (newFreq < calEnd)
                    {
                        // Below the first cal frequency, the first coefficient is held constant.
                        if (newFreq < CalFreqList[0])
                        {
                            interpolatedCoefficients[i] = coefficients[0];
                        }
                        else
                        {
                            leftInd = GetResIndex(0, newFreq, (short)CalNumFreq, CalFreqList);
                            rightInd = leftInd + 1;

                            // When the search lands on the last point, both ends of the pair
                            // collapse to it. The interpolation then yields that point's own
                            // coefficient, since y1 - y0 is 0.
                            if (rightInd >= CalNumFreq)
                            {
                                rightInd = leftInd;
                            }
                            x0 = CalFreqList[leftInd];
                            x1 = CalFreqList[rightInd];

                            if (x1 - x0 > 0.00000000000000000001)
                            {
                                newData = (float)((newFreq - x0) / (x1 - x0));
                            }
                            else
                            {
                                newData = (float)(newFreq - x0);
                            }

                            y0 = 10 * NMathFunctions.Log10(coefficients[leftInd] * coefficients[leftInd]);
                            y1 = 10 * NMathFunctions.Log10(coefficients[rightInd] * coefficients[rightInd]);
                            interpolatedCoefficients[i] = (float)(System.Math.Pow(10, (y0 + (y1 - y0) * newData) / 20.0));
                        }
                    }
                    else
                    {
                        interpolatedCoefficients[i] = calDataEnd;
                    }
                }

                ActionClass.ActionHelper.CopyList<float>
                    (this.CurrentCoefficientsList, this.interpolatedCoefficients);
            }
        }

        /// <summary>
        /// Same dB-linear interpolation, but over effective power rather than frequency. The cal
        /// powers are the x axis and the receiver port's power sweep list holds the target points.
        /// </summary>
        internal void InterpolatedFlatnessCalPowerSweep()
        {
            int numPoints = GetAppropriateNumPoints();

            HelperFunctions.ComputeNewListSize<float>(numPoints + 1, interpolatedCoefficients, 0);
            HelperFunctions.ComputeNewListSize<float>(numPoints + 1, CurrentCoefficientsList, 0);

            int leftInd = 0, rightInd = 0;
            float x0, x1, newPwr;
            float y0, y1, newData;

            // Get the highest calibration point & Cal Data
            float calEnd = CalEffPwrUsed[CalNumFreq - 1];
            // Power-axis counterpart of calEnd: targets at or above the last cal power take the
            // last coefficient.
            float calDataEnd = CalCoeffList[CalNumFreq - 1];

            // Get the Receiver frequency
            List<float> pwrSweepPwrList = controller.ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[
                rcvrPort].PowerList;

            List<int> pwrSweepPwrIndexList =
                controller.ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[
                    rcvrPort].PowerIndexList;

            if (CalNumFreq > 0)
            {
                // Fill in the values that fall between the Start and
                // Stop frequencies of the active channel.
                for (int i = 0; i < pwrSweepPwrList.Count - 1; i++)
                {
                    newPwr = pwrSweepPwrList[i];

                    if (newPwr < calEnd)
                    {
                        // Targets below the lowest cal power are clamped to the first coefficient.
                        if (newPwr < CalEffPwrUsed[0])
                        {
                            interpolatedCoefficients[i] = coefficients[0];
                        }
                        else
                        {
                            // The float overload of GetResIndex is chosen here because newPwr and
                            // CalEffPwrUsed are float.
                            leftInd = GetResIndex(0, newPwr, (short)CalNumFreq, CalEffPwrUsed);
                            rightInd = leftInd + 1;

                            x0 = CalEffPwrUsed[leftInd];
                            x1 = CalEffPwrUsed[rightInd];

                            if (x1 - x0 > 0.00000000000000000001)
                            {
                                newData = (float)((newPwr - x0) / (x1 - x0));
                            }
                            else
                            {
                                newData = (float)(newPwr - x0);
                            }

                            y0 = 10 * NMathFunctions.Log10(coefficients[leftInd] * coefficients[leftInd]);
                            y1 = 10 * NMathFunctions.Log10(coefficients[rightInd] * coefficients[rightInd]);
                            interpolatedCoefficients[i] = (float)(System.Math.Pow(10, (y0 + (y1 - y0) * newData) / 20.0));
                        }
                    }
                    else
                    {
                        interpolatedCoefficients[i] = calDataEnd;
                    }
                }

                ActionClass.ActionHelper.CopyList<float>
                    (this.CurrentCoefficientsList, this.interpolatedCoefficients);
            }
        }

        /// <summary>
        /// Sorts the cal points by frequency in place, carrying each point's coefficient and the
        /// calEffPwrUsed field along with it. It then removes repeated frequencies and returns the
        /// new count through numPoints. Exceptions are logged and leave the lists as far as they
        /// got.
        /// </summary>
        internal void SortAndDedupeRcvrFreqListAndCoeff(ref List<double> freqList, ref List<float> coeffList,
            List<float> pwrVal, ref int numPoints)
        {
            try
            {
                // Sort the Frequency and Data lists so that
                // the interpolation can be performed as required.
                bool move = true;
                double tempVal;
                float tempVal2;
                int moveIndex;

                // Bubble sort bound: after each pass, the last swap position becomes the new
                // limit, because everything past it is already in order.
                int i, ind = moveIndex = numPoints - 1;
                while (move)
                {
                    move = false;
                    for (i = 0; i < ind; i++)
                    {
                        // Example: frequencies 3, 1, 2 become 1, 3, 2 and then 1, 2, 3 within the
                        // first pass. A second pass with no swaps ends the loop.
                        if (freqList[i] > freqList[i + 1])
                        {
                            tempVal = freqList[i];
                            tempVal2 = coeffList[i];
                            float tempVal3 = calEffPwrUsed[i];
                            freqList[i] = freqList[i + 1];
                            coeffList[i] = coeffList[i + 1];
                            calEffPwrUsed[i] = calEffPwrUsed[i + 1];
                            freqList[i + 1] = tempVal;
                            coeffList[i + 1] = tempVal2;
                            calEffPwrUsed[i + 1] = tempVal3;
                            move = true;
                            moveIndex = i;
                        }
                    }
                    ind = moveIndex;
                }

                // Dedupe the list by eliminating any repeats.
                freqList[numPoints] = -1;
                // Each scan runs until the -1 marker written at index numPoints, so freqList needs
                // at least numPoints + 1 entries. That is why the callers size the lists one
                // larger.
                for (i = 0; freqList[i] != -1; i++)
                {
                    // A repeat is removed by shifting everything after it, up to and including the
                    // marker, one place left.
                    if (freqList[i + 1] == freqList[i])
                    {
                        ind = i;
                        for (; freqList[ind] != -1; ind++)
                        {
                            freqList[ind] = freqList[ind + 1];
                            coeffList[ind] = coeffList[ind + 1];
                        }
                        // Stepping back re-checks the same position, so a run such as 2, 2, 2
                        // collapses to a single 2.
                        i--;
                    }
                }
                // i now stands on the marker, so it equals the number of distinct points. Example:
                // 1, 3, 3 becomes 1, 3 with numPoints 2.
                numPoints = i;        // Shorten the list appropriately
                freqList[numPoints] = -1;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SortAndDedupeRcvrFreqListAndCoeff.", e);
            }
        }

        /// <summary>
        /// Binary search for the left index of the cal pair that brackets newFreq, searching from
        /// leftInd up to numRcvrFreq in a list that must be in ascending order.
        /// </summary>
        internal int GetResIndex(int leftInd, double newFreq, short numRcvrFreq, List<double> calFreq)
        {
            int index = 0;

            int rightInd = numRcvrFreq;

            int midInd;

            // Holds calFreq[leftInd] <= newFreq < calFreq[rightInd]. Example: for 1, 2, 3, 4 and
            // 2.5, the midpoint 2 moves right to 2 and the midpoint 1 moves left to 1, so the
            // result is 1.
            while ((rightInd - leftInd) > 1)
            {
                midInd = ((rightInd + leftInd) >> 1);
                if (newFreq >= calFreq[midInd])
                {
                    leftInd = midInd;
                }
                else
                {
                    rightInd = midInd;
                }
            }

            // Exact hits on the ends are special-cased. A match on the last point returns
            // numRcvrFreq - 2, so leftInd + 1 stays a valid index: for 1, 2, 3, 4 and 4, the
            // result is 2.
            if (newFreq == calFreq[0])
            {
                index = 0;
            }
            else if (newFreq == calFreq[numRcvrFreq - 1])
            {
                index = numRcvrFreq - 2;

            }
            else
            {
                index = leftInd;
            }

            return index;
        }

        /// <summary>
        /// Float copy of the frequency search, used for the power axis in
        /// InterpolatedFlatnessCalPowerSweep.
        /// </summary>
        internal int GetResIndex(int leftInd, float newPwr, short numRcvrFreq, List<float> calEffPwr)
        {
            int index = 0;

            int rightInd = numRcvrFreq;

            int midInd;

            while ((rightInd - leftInd) > 1)
            {
                midInd = ((rightInd + leftInd) >> 1);
                if (newPwr >= calEffPwr[midInd])
                {
                    leftInd = midInd;
                }
                else
                {
                    rightInd = midInd;
                }
            }

            if (newPwr == calEffPwr[0])
            {
                index = 0;
            }
            else if (newPwr == calEffPwr[numRcvrFreq - 1])
            {
                index = numRcvrFreq - 2;

            }
            else
            {
                index = leftInd;
            }

            return index;
        }

        /// <summary>
        /// Copies the source cal's count, range, driving port and point data. Status, version and
        /// apply state are handled by InitializeFromClone.
        /// </summary>
        internal void CopyRcvrCal(IRcvrCal fromirf)
        {
            int numRcvrFreq = fromirf.CalNumFreq;

            // Sized to exactly numRcvrFreq, with no spare slot for the sort marker.
            HelperFunctions.ComputeNewListSize<double>(numRcvrFreq, CalFreqList, 0);
            HelperFunctions.ComputeNewListSize<float>(numRcvrFreq, CalCoeffList, 0);
            HelperFunctions.ComputeNewListSize<float>(numRcvrFreq, CalEffPwrUsed, 0);

            this.drivingPort = fromirf.CalDrivingPort;
            this.numFreq = fromirf.CalNumFreq;
            this.calStrtFreq = fromirf.CalStartFreq;
            this.calStopFreq = fromirf.CalStopFreq;
            for (int i = 0; i < numRcvrFreq; i++)
            {
                this.CalFreqList[i] = fromirf.CalFreqList[i];
                this.CalCoeffList[i] = fromirf.CalCoeffList[i];
                this.CalEffPwrUsed[i] = fromirf.CalEffPwrUsed[i];
            }
        }

        /// <summary>
        /// Writes the cal as one element named after ReceiverType. It holds the version, timestamp,
        /// driving port, a CalRange element with start, stop and count attributes, and a CalData
        /// list of Point_i entries of the form "frequency;coefficient;power". It returns true in
        /// all shown paths.
        /// </summary>
        internal Boolean GenerateRcvrFileToSave(System.Xml.XmlTextWriter w)
        {
            Boolean done = true;

            w.WriteStartElement(ReceiverType.ToString());
            XMLHelper.WriteXMLElementUInt("CalVersion", CalVersionNum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", Status.TimeStamp, w);
            XMLHelper.WriteXMLElementString("DrivingPort", CalDrivingPort.ToString(), w);

            w.WriteStartElement("CalRange");
            w.WriteStartAttribute("StartRange");
            w.WriteValue(CalStartFreq);
            w.WriteEndAttribute();

            w.WriteStartAttribute("StopRange");
            w.WriteValue(CalStopFreq);
            w.WriteEndAttribute();

            w.WriteStartAttribute("NumFreq");
            w.WriteValue(CalNumFreq);
            w.WriteEndAttribute();

            w.WriteEndElement();
            
            // The comment names the three semicolon-separated fields in each Point_ entry, in the
            // order ReadRcvrCalElement splits them.
            w.WriteComment("Frequency(Hz);Power(dB);CalEffectivePower(dBm)");

            w.WriteStartElement("CalData");
            for (int i = 0; i < CalNumFreq; i++)
            {
                // Frequency uses the invariant culture, as the reader parses it; coefficient and
                // power use the current culture, as the reader parses them.
                String tmpStr = CalFreqList[i].ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" + CalCoeffList[i].ToString() + ";" +
                                CalEffPwrUsed[i].ToString();
                XMLHelper.WriteXMLElementString("Point_" + i.ToString(), tmpStr, w);
            }

            w.WriteEndElement(); // CalData

            w.WriteEndElement();
            return done;
        }

        #region Helper Routines
        /// <summary>
        /// Reads the Year to Second child elements of TimeStamp and sets the status timestamp at
        /// the closing tag. It returns false and logs when any read or the DateTime construction
        /// throws.
        /// </summary>
        protected bool ReadTimeElement(System.Xml.XmlTextReader r)
        {
            Boolean done = true;
            String elementStr = "";
            bool finTimeStamp = false;

            TimeStamp tmpStamp = new TimeStamp();
            bool consumed = false;

            try
            {
                while (!finTimeStamp)
                {
                    // ReadElementContentAsInt already moves the reader past the element it reads.
                    // Calling Read again would skip a node, so consumed suppresses the next Read.
                    if (!consumed)
                        r.Read();
                    consumed = false;
                    switch (r.NodeType)
                    {
                        case System.Xml.XmlNodeType.Element:
                            elementStr = r.Name;
                            consumed = true;

                            switch (elementStr)
                            {
                                case "Year":
                                    tmpStamp.Year = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Month":
                                    tmpStamp.Month = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Day":
                                    tmpStamp.Date = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Hour":
                                    tmpStamp.Hour = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Minute":
                                    tmpStamp.Minute = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Second":
                                    tmpStamp.Second = (uint)r.ReadElementContentAsInt();
                                    break;
                                default:
                                    // An unrecognised element has not been consumed, so the next
                                    // pass reads past it as usual.
                                    consumed = false;
                                    break;
                            }
                            break;

                        case System.Xml.XmlNodeType.EndElement:
                            // Missing fields stay at their TimeStamp defaults. If those form an
                            // invalid date, for example Year 0, the DateTime constructor throws
                            // and the method returns false.
                            InternalCalInfo.TimeStamp =             
                                new DateTime((int)tmpStamp.Year, (int)tmpStamp.Month, (int)tmpStamp.Date, 
                                (int)tmpStamp.Hour, (int)tmpStamp.Minute, (int)tmpStamp.Second);

                            finTimeStamp = true;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                done = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadTimeElement of RcvrCal.cs", e);
            }

            return done;
        }


        /// <summary>
        /// Fills the point lists from the Point_ elements, in document order, until the first
        /// closing tag. The lists must already be sized, and CalNumFreq set, by the CalRange
        /// element.
        /// </summary>
        private bool ReadRcvrCalElement(System.Xml.XmlTextReader r)
        {
            Boolean done = true;

            String elementStr = "";

            bool finCalData = false;
            int i = 0;
            try
            {
                while (!finCalData)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case System.Xml.XmlNodeType.Element:
                            elementStr = r.Name;

                            // Only the first CalNumFreq points are stored and any extra Point_
                            // elements are ignored. The number after Point_ plays no part in where
                            // a value goes.
                            if (elementStr.Contains("Point_") && i < this.CalNumFreq)
                            {
                                String testStr = r.ReadElementContentAsString();
                                String[] tokenStr = testStr.Split(new Char[] { ';' });

                                // Frequency is parsed with the invariant culture to match the
                                // writer. A line with fewer than three fields throws here and
                                // fails the whole read.
                                freqList[i] = Convert.ToDouble(tokenStr[0], System.Globalization.CultureInfo.InvariantCulture);
                                coefficients[i] = Convert.ToSingle(tokenStr[1]);
                                calEffPwrUsed[i] = Convert.ToSingle(tokenStr[2]);
                                i++;
                            }

                            break;

                        case System.Xml.XmlNodeType.EndElement:
                            // The loop stops at the first closing tag it reaches.
                            finCalData = true;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                done = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcPowerCalBandElement of AlcCal.cs", e);
            }

            return done;
        }

        #endregion
        #region Public Routines

        /// <summary>
        /// Reads one receiver cal written by GenerateRcvrFileToSave. On success the cal is marked
        /// as recalled and existing, interpolated, and applied.
        /// </summary>
        internal Boolean ReadRcvrCalCoeffDetail(System.Xml.XmlTextReader r)
        {
            Boolean done = true;
            String elementStr = "";
            string portStr;

            bool finCalCoeffReso = false;

            try
            {
                while (!finCalCoeffReso)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case System.Xml.XmlNodeType.Element:
                            elementStr = r.Name;

                            switch (elementStr)
                            {
                                case "CalVersion":
                                    // The file's version replaces the one held in memory.
                                    this.calVersionNum = (UInt32)r.ReadElementContentAsInt();
                                    break;
                                case "TimeStamp":
                                    done = ReadTimeElement(r);
                                    break;
                                case "DrivingPort":
                                    portStr = r.ReadElementContentAsString();
                                    // Only the exact strings Port1 and Port2 are recognised. Any
                                    // other value leaves the current driving port.
                                    if (portStr.CompareTo("Port1") == 0)
                                    {
                                        this.drivingPort = PortNumberEnum.Port1;
                                    }
                                    else if (portStr.CompareTo("Port2") == 0)
                                    {
                                        this.drivingPort = PortNumberEnum.Port2;
                                    }
                                    break;
                                // CalRange has to come before CalData, since it sets the point
                                // count and sizes the lists, with the spare slot, that
                                // ReadRcvrCalElement writes into.
                                case "CalRange":
                                    this.calStrtFreq = Convert.ToDouble(r.GetAttribute("StartRange"));
                                    this.calStopFreq = Convert.ToDouble(r.GetAttribute("StopRange"));
                                    this.numFreq = Convert.ToInt32(r.GetAttribute("NumFreq"));

                                    // A point count above the system maximum aborts the read. The
                                    // exception is caught below, so the method returns false
                                    // rather than throwing.
                                    if (this.numFreq > SysCtrl.Configuration.MaxNumPointAvailable)
                                    {
                                        throw new
                                            VNAArgumentOutOfRangeException(ExceptionEnum.ArgumentOutOfAllowableRange,
                                            "NumFreq in calibration exceeds maximum points allow with current setup.",
                                            "GenRange.");
                                    }

                                    HelperFunctions.ComputeNewListSize<double>(CalNumFreq + 1, freqList, 0);
                                    HelperFunctions.ComputeNewListSize<float>(CalNumFreq + 1, coefficients, 0);
                                    HelperFunctions.ComputeNewListSize<float>(CalNumFreq + 1, calEffPwrUsed, 0);
                                    break;
                                case "CalData":
                                    done = ReadRcvrCalElement(r);
                                    if (done)
                                    {
                                        // CalExist is set before the interpolation and before
                                        // IsApply below, because the IsApply setter refuses to
                                        // turn on a cal that does not exist.
                                        InternalCalInfo.CalExist = true;
                                        InternalCalInfo.LastCalPerformStatus = CalStatus.RecalledWithTheSameCorrections;
                                        InterpolatedFlatnessCal();
                                    }
                                    break;
                            }
                            break;

                        case System.Xml.XmlNodeType.EndElement:
                            finCalCoeffReso = true;
                            break;
                    }
                }
            }
            catch (VNAArgumentOutOfRangeException e)
            {
                // The exceeded maximum is logged with its message only, and the method then
                // reports failure.
                done = false;
                MtELWrapper.WriteErrorToEventLog("Maximum points in files exceed maximum points allow." + e.Message);
            }
            catch (Exception e)
            {
                done = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AlcCal.cs", e);
            }

            if (done)
            {
                // Applying goes through the setter, so the range check, another interpolation and
                // the client notification all happen here.
                IsApply = true;
                MtELWrapper.WriteInfoToServiceLog("Rcvr Cal for " + rcvrPort.ToString() + " " + ReceiverType.ToString()
                    + "Recalled on " + System.DateTime.Now.ToString());
            }

            return done;
        }
        #endregion

        #endregion

        #endregion
    }
}
