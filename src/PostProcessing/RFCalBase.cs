/*
 * Sets up each step of an RF calibration: the Measure* methods assign display-trace responses for
 * a standard or a transmission pair and record the active measurement and port, and the
 * calibration-kit methods write standard and thru data into a cal object. Nearly all state lives
 * in the shared object behind CommonRFStructures, so every holder of that instance sees the same
 * values. Assigning CurrentMeasurement runs CalInit, which allocates buffers and the coefficient
 * table once and requests a sweep restart on every call. Two-stage transmission measurements call
 * PerformTwoMeasurements and then PerformTwoMeasurements2ndStage, which reads back
 * CurrentMeasuredPort.
 */
namespace VallaLio.Impl.PostProcessing
{
    using VallaLio.Impl.ActionClass;
    using VallaLio.Impl.PostProcessing.Calibration;
    using ObneTec;
    using ObneTec.MTEnum;
    using ObneTec.PostProcessing.Calibration;
    using ObneTec.Sweep;
    using CenterSpace.NMath.Core;
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [Serializable]
    internal abstract partial class RFCalBase : IRFCalBase, IIRFCalBase, IDisposable
    {
        /// <summary>
        /// Set by Dispose(bool); that method is also the only place that reads it.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Sweep type held by this object and serialized under "SweepType". It is separate from the
        /// channel's active sweep type, which ChannelSweepType and GetAppropriateNumPointsUsed read
        /// from the application configuration. The parameterized constructor sets it to Linear.
        /// </summary>
        protected SweepTypeEnum sweepType;
        /// <summary>
        /// Shared parameter object behind nearly every property of this class. It is not part of
        /// the serialized state, so after the serialization constructor it stays null until
        /// CommonRFStructures is assigned, and any forwarding property used before that throws.
        /// </summary>
        private VallaLio.Impl.PostProcessing.Calibration.IICommonRFCalParamAccess commonRFStructures;
        /// <summary>
        /// Table keyed by measurement type, each entry holding per-CalPort measurements that carry
        /// an IsDone flag. The thru-update setup reads it, CleanUpObjects empties its per-port
        /// dictionaries and ClearMeasurementCompletedTable resets their flags. It is serialized
        /// under "MeasurementTable".
        /// </summary>
        protected IDictionary<CalMeasurementType, ICalMeasurementCollection> measurementsCompleted;
        /// <summary>
        /// Backing store for ResponseCalType. Unlike most settings it lives on this object rather
        /// than in the shared one, so it is part of the serialized state under "ResponseCalType".
        /// </summary>
        private ResponseCalType responseCalType;

        /// <summary>
        /// Abstract hook given the number of ports; nothing in this class calls it.
        /// </summary>
        public abstract void CreateMeasurementCompletedTable(int numPorts);
        /// <summary>
        /// Called once per port by SetupOnePortCalKit, SetupFullCalCalKit and SetupTwoPortCalKit,
        /// with the CalPort that HelperFunctions.ConvertPortNumToCalPort gives for that port, to
        /// load that port's standard data into cal.
        /// </summary>
        public abstract void CalKitDataIn(Rendalor.Calibration.BaseCal cal, CalPort calPort, PortNumberEnum port);
        /// <summary>
        /// The parameterless UpdateConnectors calls this with the current shared LineType.
        /// </summary>
        public abstract void UpdateConnectors(LineType type);
        /// <summary>
        /// Abstract member that nothing in this class calls.
        /// </summary>
        public abstract CalType CheckAppropriateCalType();
        /// <summary>
        /// Called by SetupLineTypeParameters only when LineType is Microstrip.
        /// </summary>
        public abstract void SetupMicrostripParameter(Rendalor.Calibration.BaseCal cal);
        /// <summary>
        /// Called by SetupLineTypeParameters only when LineType is WaveGuide.
        /// </summary>
        public abstract void SetupWaiveGuideParameter(Rendalor.Calibration.BaseCal cal);

        /// <summary>
        /// Runs Dispose(true) and then suppresses finalization. The class declares no finalizer, so
        /// the suppress call only has an effect if a derived class adds one.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
            }

            this.disposed = true;
        }

        /// <summary>
        /// Each access goes through ChannelComponents, which is itself read from
        /// CommonRFStructures, so nothing is cached and the result follows whichever shared object
        /// is currently assigned.
        /// </summary>
        protected ISystemControl SysCtrl => ChannelComponents.SysControl;

        /// <summary>
        /// Used by SetSlidingLoad and PerformTwoMeasurements2ndStage to check whether the external
        /// ports test set is on.
        /// </summary>
        protected ISystemConfiguration SysConfig => SysCtrl.Configuration;

        protected ICalKitAccessPoint KitAccess => ChannelComponents.SysControl.CalKitAccess;

        /// <summary>
        /// Indicate if the reciprocal calibration method is good.
        /// </summary>
        /// <param name="type">calibration type</param>
        /// <returns>indicate if calibration is good for reciprocal</returns>
        protected Boolean ReciprocalAllow(CalType type)
        {
            // Receiver reflection, receiver transmission, one-port normalization and gain
            // calibrations return false. Every other CalType value falls to the default branch and
            // returns true.
            Boolean allow = true;
            switch (type)
            {
                case CalType.ReceiverRefl:
                case CalType.ReceiverTrans:
                case CalType.OnePortNormalization:
                case CalType.Gain:
                    allow = false;
                    break;
                default:
                    allow = true;
                    break;
            }

            return allow;
        }

        #region IRFCalBase Members

        /// <summary>
        /// Stored on this object rather than in CommonRFStructures, so it is part of the serialized
        /// state. It is virtual, so derived classes may override it.
        /// </summary>
        public virtual ResponseCalType ResponseCalType
        {
            get
            {
                return this.responseCalType;
            }

            set
            {
                this.responseCalType = value;
            }
        }

        /// <summary>
        /// Leaves CommonRFStructures null and sweepType at the enum's default value.
        /// CommonRFStructures must be assigned before any forwarding property or Measure* method is
        /// used, or the forwarding access throws.
        /// </summary>
        public RFCalBase()
        {
        }

        /// <summary>
        /// Sets the local sweep type to Linear and attaches the shared parameter object that every
        /// forwarding property then reads and writes.
        /// </summary>
        public RFCalBase(VallaLio.Impl.PostProcessing.Calibration.IICommonRFCalParamAccess commonRFStruc)
        {
            this.sweepType = SweepTypeEnum.Linear;
            this.CommonRFStructures = commonRFStruc;
        }

        /// <summary>
        /// Restores the three values that GetObjectData writes, using the same keys.
        /// CommonRFStructures is not restored, so the code that deserializes the object must assign
        /// it before any forwarding member is used.
        /// </summary>
        protected RFCalBase(SerializationInfo info, StreamingContext context)
        {
            try
            {
                this.sweepType = (SweepTypeEnum)info.GetValue("SweepType", typeof(SweepTypeEnum));
                this.responseCalType = (ResponseCalType)info.GetValue("ResponseCalType", typeof(ResponseCalType));
                this.measurementsCompleted = (IDictionary<CalMeasurementType, ICalMeasurementCollection>)info.GetValue("MeasurementTable", typeof(IDictionary<CalMeasurementType, ICalMeasurementCollection>));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Writes only the local sweep type, the response cal type and the measurement table;
        /// everything held in CommonRFStructures stays outside the serialized state. The key names
        /// must match the ones the serialization constructor reads.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("SweepType", this.sweepType);
            info.AddValue("ResponseCalType", this.responseCalType);
            info.AddValue("MeasurementTable", this.measurementsCompleted);
        }

        /// <summary>
        /// Empties every per-port measurement dictionary but keeps the table's type keys.
        /// ClearMeasurementCompletedTable differs: it only resets IsDone flags. Any exception here,
        /// for example a null table, is written to the event log and swallowed instead of reaching
        /// the caller.
        /// </summary>
        internal virtual void CleanUpObjects()
        {
            try
            {
                foreach (KeyValuePair<CalMeasurementType, ICalMeasurementCollection> pair in this.measurementsCompleted)
                {
                    pair.Value.Measurement.Clear();
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in DisposeMeasurementTable.", e);
            }
        }

        /// <summary>
        /// Gets reference to the CwMode Class object
        /// </summary>
        public virtual ICwMode CwFreq => ChannelComponents.CwMode;

        /// <summary>
        /// Gets  reference to the LinearPowerSweep Class object.
        /// </summary>
        public virtual ILinearPowerSweep PowerSweep => ChannelComponents.LinearPowerSweep;

        /// <summary>
        /// Gets or sets the calibration mode
        /// </summary>
        public virtual CalMethod CalMethod
        {
            get
            {
                // Reads and writes go straight to the shared object, so a change made here is what
                // CalInit, PerformTwoMeasurements2ndStage and the thru-update setup see when they
                // check for TRL or LMR bending.
                return this.CommonRFStructures.CalMethod;
            }

            set
            {
                this.CommonRFStructures.CalMethod = value;
            }
        }

        /// <summary>
        /// Gets or sets the calibration linetype
        /// </summary>
        public virtual LineType LineType
        {
            get
            {
                // Forwarded to the shared object. SetupCalKit copies this value into BaseCal, and
                // both SetupLineTypeParameters and the parameterless UpdateConnectors branch on
                // it.
                return this.CommonRFStructures.LineType;
            }

            set
            {
                this.CommonRFStructures.LineType = value;
            }
        }

        /// <summary>
        /// Gets or sets the calibration type
        /// </summary>
        public CalType CalType
        {
            get
            {
                // Forwarded to the shared object. Both SetupThruCalKit overloads write thru data
                // only when RFCalibratorHelper.RequireThruRecip accepts this value.
                return this.CommonRFStructures.CalType;
            }

            set
            {
                this.CommonRFStructures.CalType = value;
            }
        }

        /// <summary>
        /// Gets or sets the main calibration type
        /// </summary>
        public CalType MainCalType
        {
            get
            {
                // Forwarded to the shared object; nothing else in this class reads it.
                return this.CommonRFStructures.MainCalType;
            }

            set
            {
                this.CommonRFStructures.MainCalType = value;
            }
        }

        /// <summary>
        /// Gets or sets the calibration include isolation status
        /// </summary>
        public Boolean IncludeIsolation
        {
            get
            {
                // Forwarded to the shared object; nothing else in this class reads it.
                return this.CommonRFStructures.IncludeIsolation;
            }

            set
            {
                this.CommonRFStructures.IncludeIsolation = value;
            }
        }

        /// <summary>
        /// Gets the Number of points used by the calibration system
        /// </summary>
        public Int32 CalNumPoints => this.CommonRFStructures.CalPoints;

        /// <summary>
        /// Gets the trace collection
        /// </summary>
        private ITraceCollection TraceCollection => this.CommonRFStructures.TraceCollection;

        /// <summary>
        /// Gets or sets the flag "CalInitiated"
        /// </summary>
        protected bool CalInitiated
        {
            get
            {
                // Shared flag that limits the one-time part of CalInit to calls made while it is
                // false. Because it lives in the shared object, any holder that resets it makes
                // the next CalInit rebuild the buffers and the coefficient table.
                return this.CommonRFStructures.CalInitiated;
            }

            set
            {
                this.CommonRFStructures.CalInitiated = value;
            }
        }

        /// <summary>
        /// Gets or sets the actionclass
        /// </summary>
        protected IIActionClass ActionClass
        {
            get
            {
                // Shared action object. CalInit and several measurement setups raise flags on it;
                // CalInit, MeasureThrough and MeasureTrueThrough then call SettingChanges to apply
                // those flags.
                return this.CommonRFStructures.ActionClass;
            }

            set
            {
                this.CommonRFStructures.ActionClass = value;
            }
        }

        /// <summary>
        /// Gets or sets the flag "InRFCalMeasurementState"
        /// </summary>
        protected bool InRFCalMeasurementState
        {
            get
            {
                // Set true by CalInit for every method except TRL and LMR bending, and set true by
                // PerformTwoMeasurements2ndStage whatever the method. Nothing in this class sets
                // it false.
                return this.CommonRFStructures.InRFCalMeasurementState;
            }

            set
            {
                this.CommonRFStructures.InRFCalMeasurementState = value;
            }
        }

        /// <summary>
        /// Gets or sets the flag "StartCollection"
        /// </summary>
        protected bool StartDataCollection
        {
            get
            {
                return this.CommonRFStructures.DoneDataCollection;
            }

            set
            {
                this.CommonRFStructures.DoneDataCollection = false;
            }
        }

        /// <summary>
        /// Gets or sets the flag "InRFCalState"
        /// </summary>
        protected bool InRFCalState
        {
            get
            {
                // Set true by CalInit and by PerformTwoMeasurements2ndStage; nothing in this class
                // sets it false.
                return this.CommonRFStructures.InRFCalState;
            }

            set
            {
                this.CommonRFStructures.InRFCalState = value;
            }
        }

        /// <summary>
        /// Shared calibration object. SetupCalKit writes the reference impedance and line type into
        /// it, and CalInit initializes it through InitializeBaseCal on first use, except while a
        /// hybrid cal is in progress.
        /// </summary>
        internal Rendalor.Calibration.BaseCal BaseCal
        {
            get
            {
                return this.CommonRFStructures.BaseCal;
            }

            set
            {
                this.CommonRFStructures.BaseCal = value;
            }
        }

        internal Rendalor.Calibration.CalFactory CalFactory
        {
            get
            {
                return this.CommonRFStructures.CalFactory;
            }

            set
            {
                this.CommonRFStructures.CalFactory = value;
            }
        }

        /// <summary>
        /// Gets or sets the current selected port
        /// </summary>
        internal CalPort PortSelection
        {
            get
            {
                // The CalPort under which the single-argument SetupThruCalKit writes its thru
                // data.
                return this.CommonRFStructures.PortSelection;
            }

            set
            {
                this.CommonRFStructures.PortSelection = value;
            }
        }

        /// <summary>
        /// Resolved from CommonRFStructures on every access. The system control, S-parameter data,
        /// sweep objects, averaging and coefficient tables are all reached through it.
        /// </summary>
        internal IIApplicationAccessPoint ChannelComponents => this.CommonRFStructures.ChannelComponents;

        /// <summary>
        /// Virtual hook whose default delegates to the shared object. CalInit calls it only during
        /// first initialization, and only when IsInHybridCal is false.
        /// </summary>
        internal virtual void InitializeBaseCal()
        {
            this.CommonRFStructures.InitializeBaseCal();
        }

        /// <summary>
        /// Gets the channel number
        /// </summary>
        private ChannelEnum ChanNum => this.CommonRFStructures.ChanNum;

        /// <summary>
        /// Get the number of points used by calibration
        /// </summary>
        /// <returns>number of points used by cal</returns>
        private int GetAppropriateNumPointsUsed()
        {
            // The count sizes the coefficient table in CalInit. Linear and CW sweeps give 1 when
            // CW mode is on, otherwise the frequency sweep's count, e.g. 201 for a 201-point
            // sweep. Segmented sweeps use the total display points of the frequency- or
            // index-based segment list, and power and multiport sweeps use the power sweep's
            // count. Any other sweep type keeps the initial 1. The channel's active sweep type
            // decides, not the local sweepType field.
            SweepTypeEnum sweepType = this.ChannelComponents.ApplicationConfiguration.ActiveSweepType;
            int numPointsUsed = 1;

            switch (sweepType)
            {
                case SweepTypeEnum.Linear:
                case SweepTypeEnum.CW:
                    // CW mode is read here through LinearFrequencySweep.CwMode, while
                    // CheckForCWSinglePwrMode reads ChannelComponents.CwMode through CwFreq.
                    if (this.ChannelComponents.LinearFrequencySweep.CwMode.IsCwOn)
                    {
                        numPointsUsed = 1;
                    }
                    else
                    {
                        numPointsUsed = this.ChannelComponents.FrequencySweep.NumPoints;
                    }
                    break;
                case SweepTypeEnum.LinearSegmented:
                    numPointsUsed = this.ChannelComponents.LinearSegmentedSweep.FreqBased.TotalDisplayPoints;
                    break;
                case SweepTypeEnum.IndexSegmented:
                    numPointsUsed = this.ChannelComponents.LinearSegmentedSweep.IndexBased.TotalDisplayPoints;
                    break;
                case SweepTypeEnum.Power:
                case SweepTypeEnum.MultiPort:
                    numPointsUsed = this.ChannelComponents.LinearPowerSweep.NumPoints;
                    break;
            }

            return numPointsUsed;
        }

        /// <summary>
        /// Method to change the working buffer number when RF Cal is started
        /// </summary>
        public virtual void RFCalInit()
        {
            // Only delegates to CalInit, so it has the same one-time setup and the same per-call
            // sweep restart.
            this.CalInit();
        }

        internal bool IsInHybridCal
        {
            get
            {
                // True only when the parent is an RFCalibrator with a HybridCal, that HybridCal
                // reports CanMeasureThru, and the parent reports InHybridCal. A null parent gives
                // false; a non-null parent of another type makes the explicit cast throw
                // InvalidCastException.
                bool inHybridCal = false;
                RFCalibrator rfCal = (RFCalibrator)this.CommonRFStructures.Parent;
                if ((rfCal != null) && (rfCal.HybridCal != null))
                {
                    HybridCal hybridCalData = (HybridCal)rfCal.HybridCal;
                    if (hybridCalData.CanMeasureThru)
                    {
                        if (rfCal.InHybridCal)
                        {
                            inHybridCal = true;
                        }
                    }
                }

                return inHybridCal;
            }
        }

        /// <summary>
        /// Method to set up state
        /// </summary>
        public virtual void CalInit()
        {
            // This block runs only while CalInitiated is false. It resizes the corrected
            // S-parameter buffers, initializes BaseCal unless a hybrid cal is active, and creates
            // the non-interpolative coefficient table from the shared object's maximum error-term
            // count and the current point count. For example, a 201-point linear sweep with CW off
            // passes 201. Setting CalInitiated afterwards keeps later calls from rebuilding these.
            if (!this.CalInitiated)
            {
                this.AllocateCorrectedDataBuffers();

                if (!this.IsInHybridCal)
                {
                    this.InitializeBaseCal();
                }

                int pointsUsed = this.GetAppropriateNumPointsUsed();
                ((RFCalCoefficientCollection)this.ChannelComponents.RFCalNonInterpolativeCoefficientsTable).CreateCoefficientTable(this.CommonRFStructures.GetMaxErrorTermsNeeded(), pointsUsed);
                this.CalInitiated = true;
            }

            // The recorded hold state defaults to Off. If the channel has any hold function other
            // than Off, Single is recorded no matter which function it was, and ContinueChannel is
            // called on that channel.
            this.CommonRFStructures.HoldStateBeforeMeasurement = HoldFunctionEnum.Off;
            if (this.SysCtrl.HoldSetup[this.ChanNum].Function != HoldFunctionEnum.Off)
            {
                this.CommonRFStructures.HoldStateBeforeMeasurement = HoldFunctionEnum.Single;
                this.SysCtrl.HoldSetup[this.ChanNum].ContinueChannel();
            }

            // This and everything below run on every call, not only the first. Every Measure*
            // method that assigns a measurement type therefore requests a sweep restart and
            // applies settings after its traces are configured.
            this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.RestartSweep);

            this.ActionClass.SettingChanges();

            // TRL and LMR bending leave the measurement-state flag unchanged; every other method
            // sets it true.
            if ((this.CalMethod != CalMethod.TRLBending) && (this.CalMethod != CalMethod.LMRBending))
            {
                this.InRFCalMeasurementState = true;
            }

            this.InRFCalState = true;

            // Only epoch averaging that is switched on gets its count flagged for reset; other
            // averaging types are left as they are.
            IAveraging averaging = this.ChannelComponents.AveragingControl;
            if ((averaging.AveragingIsOn) && (averaging.Type == AveragingTypeEnum.Epoch))
            {
                ((SParameterProcessing)this.ChannelComponents.ApplicationConfiguration.Averaging).SetNeedToResetAvgCount();
            }

            // The shared sweep counter restarts at 0 for the new measurement.
            this.SweepCount = 0;
        }

        /// <summary>
        /// Allocating the corrected buffers for s-parameters and dual channel.
        /// </summary>
        internal void AllocateCorrectedDataBuffers()
        {
            // Every S-parameter table from S11cal through SCBcorrected is resized to the channel's
            // current point count. The loop increments the enum, so it relies on the values in
            // that range being contiguous.
            int numCount = this.ChannelComponents.SparamData.NumPoints;
            for (SparamTableEnum i = SparamTableEnum.S11cal; i <= SparamTableEnum.SCBcorrected; i++)
            {
                this.AllocateBuffers(numCount, i);
            }
        }

        /// <summary>
        /// Resizes one table's buffer while holding a lock on that table object. Growing appends
        /// entries of 1+0j; for example, going from 101 to 201 points adds 100 unity values.
        /// Shrinking removes buffer.Count minus numCount entries, so the count ends at numCount.
        /// The table's point count is then set, and its start and stop indexes are reset to 0.
        /// </summary>
        private void AllocateBuffers(int numCount, SparamTableEnum i)
        {
            lock (this.ChannelComponents.SparamData[i])
            {
                IRatioData ratio = this.ChannelComponents.SparamData[i];
                List<FloatComplex> buffer = ratio.DataBuffer;
                if (numCount > buffer.Count)
                {
                    int addCount = numCount - buffer.Count;
                    FloatComplex initChart = new FloatComplex(1.0f, 0);
                    for (int z = 0; z < addCount; z++)
                    {
                        buffer.Add(initChart);
                    }
                }

                if (numCount < buffer.Count)
                {
                    int removeCount = buffer.Count - numCount;
                    int startIndex = numCount - 1;
                    buffer.RemoveRange(startIndex, removeCount);
                    // HelperFunctions.CallTrimExcess decides whether the freed memory is also
                    // released; when it returns true, the capacity is set equal to the new count.
                    if (HelperFunctions.CallTrimExcess(buffer))
                    {
                        buffer.TrimExcess();
                        buffer.Capacity = buffer.Count;
                    }
                }

                ratio.NumPoints = numCount;
                ratio.StartIndex = 0;
                ratio.StopIndex = 0;
            }
        }

        /// <summary>
        /// Gets or sets the current measurement
        /// </summary>
        public virtual CalMeasurementType CurrentMeasurement
        {
            get
            {
                return this.CommonRFStructures.CurrentMeasurement;
            }

            set
            {
                this.CommonRFStructures.CurrentMeasurement = value;
                // Any value other than None also runs CalInit, so assigning the measurement type
                // triggers buffer and table setup on first use and a sweep restart on every use.
                // Assigning None only records the value.
                if (value != CalMeasurementType.None)
                {
                    this.CalInit();
                }
            }
        }

        /// <summary>
        /// Gets or sets the current working port
        /// </summary>
        protected CalPort CurrentMeasuredPort
        {
            get
            {
                // Every Measure* method sets this after CurrentMeasurement, so after CalInit has
                // run. PerformTwoMeasurements2ndStage reads it back to recover the port pair.
                return this.CommonRFStructures.CurrentMeasuredPort;
            }

            set
            {
                this.CommonRFStructures.CurrentMeasuredPort = value;
            }
        }

        /// <summary>
        /// Method to decode port for 1 port S-param.
        /// </summary>
        /// <param name="port">requested port</param>
        /// <returns>port</returns>
        protected CalPort DecodeCalPortReflection(PortNumberEnum port)
        {
            // Ports 1 to 4 map to S11, S22, S33 and S44. Empty, the auxiliary ports and any other
            // value fall through and return the initial S11.
            CalPort newPort = CalPort.S11;

            switch (port)
            {
                case PortNumberEnum.Port1:
                    newPort = CalPort.S11;
                    break;
                case PortNumberEnum.Port2:
                    newPort = CalPort.S22;
                    break;
                case PortNumberEnum.Port3:
                    newPort = CalPort.S33;
                    break;
                case PortNumberEnum.Port4:
                    newPort = CalPort.S44;
                    break;
                case PortNumberEnum.Empty:
                case PortNumberEnum.AuxPort1:
                case PortNumberEnum.AuxPort2:
                default:
                    break;
            }

            return newPort;
        }

        #region DecodeTwoPort methods
        /// <summary>
        /// Method to simplify getting requested port from port1HigherThanPort2 type.
        /// </summary>
        /// <param name="port">port type</param>
        /// <param name="portX">port number port X</param>
        /// <param name="portY">port number port Y</param>
        protected void DecodeTwoPort(CalPort port, out PortNumberEnum portX, out PortNumberEnum portY)
        {
            // Splits a transmission CalPort into its two port numbers, lower port first; for
            // example, S23 gives Port2 and Port3. Any other value yields Port1 and Port2 plus a
            // service-log entry rather than an exception, so both out values are always assigned.
            switch (port)
            {
                case CalPort.S12:
                    portX = PortNumberEnum.Port1;
                    portY = PortNumberEnum.Port2;
                    break;
                case CalPort.S13:
                    portX = PortNumberEnum.Port1;
                    portY = PortNumberEnum.Port3;
                    break;
                case CalPort.S14:
                    portX = PortNumberEnum.Port1;
                    portY = PortNumberEnum.Port4;
                    break;
                case CalPort.S23:
                    portX = PortNumberEnum.Port2;
                    portY = PortNumberEnum.Port3;
                    break;
                case CalPort.S24:
                    portX = PortNumberEnum.Port2;
                    portY = PortNumberEnum.Port4;
                    break;
                case CalPort.S34:
                    portX = PortNumberEnum.Port3;
                    portY = PortNumberEnum.Port4;
                    break;
                default:
                    portX = PortNumberEnum.Port1;
                    portY = PortNumberEnum.Port2;
                    MtELWrapper.WriteErrorToServiceLog("Wrong calport type for two port cal.");
                    break;
            }
        }

        /// <summary>
        /// Method to simplify getting requested port from transmission port.
        /// </summary>
        /// <param name="port">port type</param>
        /// <param name="portX">port number port X</param>
        /// <param name="portY">port number port Y</param>
        protected void DecodeTwoPort(TransmissionPort port, out CalPort portX, out CalPort portY)
        {
            // Maps a transmission pair to the reflection CalPorts of its two ports; for example,
            // S24 gives S22 and S44. An unmatched value gives S11 and S22 and writes a service-log
            // entry.
            switch (port)
            {
                case TransmissionPort.S12:
                    portX = CalPort.S11;
                    portY = CalPort.S22;
                    break;
                case TransmissionPort.S13:
                    portX = CalPort.S11;
                    portY = CalPort.S33;
                    break;
                case TransmissionPort.S14:
                    portX = CalPort.S11;
                    portY = CalPort.S44;
                    break;
                case TransmissionPort.S23:
                    portX = CalPort.S22;
                    portY = CalPort.S33;
                    break;
                case TransmissionPort.S24:
                    portX = CalPort.S22;
                    portY = CalPort.S44;
                    break;
                default:
                    portX = CalPort.S11;
                    portY = CalPort.S22;
                    MtELWrapper.WriteErrorToServiceLog("Wrong calport type for two port cal.");
                    break;
            }
        }

        /// <summary>
        /// Method to simplify getting requested port from transmission port.
        /// </summary>
        /// <param name="port">port type</param>
        /// <param name="portX">port number port X</param>
        /// <param name="portY">port number port Y</param>
        protected void DecodeTwoPort(CalPort port, out CalPort portX, out CalPort portY)
        {
            // Same mapping as the TransmissionPort overload, but it takes a transmission CalPort.
            // Unmatched values likewise fall back to S11 and S22 and write a service-log entry.
            switch (port)
            {
                case CalPort.S12:
                    portX = CalPort.S11;
                    portY = CalPort.S22;
                    break;
                case CalPort.S13:
                    portX = CalPort.S11;
                    portY = CalPort.S33;
                    break;
                case CalPort.S14:
                    portX = CalPort.S11;
                    portY = CalPort.S44;
                    break;
                case CalPort.S23:
                    portX = CalPort.S22;
                    portY = CalPort.S33;
                    break;
                case CalPort.S24:
                    portX = CalPort.S22;
                    portY = CalPort.S44;
                    break;
                default:
                    portX = CalPort.S11;
                    portY = CalPort.S22;
                    MtELWrapper.WriteErrorToServiceLog("Wrong calport type for two port cal.");
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Gets the calport based on the transmission port
        /// </summary>
        /// <param name="ports">transmission port of current measurement</param>
        /// <returns>calport</returns>
        protected CalPort DecodeCalPortTransmission(TransmissionPort ports)
        {
            // Converts each transmission pair to the CalPort of the same name. None and any
            // unmatched value become S12.
            CalPort newPort = CalPort.S12;
            switch (ports)
            {
                case TransmissionPort.S12:
                    newPort = CalPort.S12;
                    break;
                case TransmissionPort.S13:
                    newPort = CalPort.S13;
                    break;
                case TransmissionPort.S14:
                    newPort = CalPort.S14;
                    break;
                case TransmissionPort.S23:
                    newPort = CalPort.S23;
                    break;
                case TransmissionPort.S24:
                    newPort = CalPort.S24;
                    break;
                case TransmissionPort.S34:
                    newPort = CalPort.S34;
                    break;
                case TransmissionPort.None:
                default:
                    newPort = CalPort.S12;
                    break;
            }

            return newPort;
        }

        /// <summary>
        /// Gets the calport port based on the port number
        /// </summary>
        /// <param name="port">port number</param>
        /// <returns>cal port</returns>
        protected PortNumberEnum DecodePortNumber(CalPort port)
        {
            // Inverse of DecodeCalPortReflection for the four reflection ports. Transmission
            // CalPorts and any other value return Port1.
            PortNumberEnum newPort = PortNumberEnum.Port1;
            switch (port)
            {
                case CalPort.S11:
                    newPort = PortNumberEnum.Port1;
                    break;
                case CalPort.S22:
                    newPort = PortNumberEnum.Port2;
                    break;
                case CalPort.S33:
                    newPort = PortNumberEnum.Port3;
                    break;
                case CalPort.S44:
                    newPort = PortNumberEnum.Port4;
                    break;
                default:
                    break;
            }

            return newPort;
        }

        /// <summary>
        /// Method to find short cal standard used.
        /// </summary>
        /// <param name="port">port number</param>
        /// <param name="std">standard enum</param>
        /// <returns>measurement type</returns>
        private CalMeasurementType FindProperShortStandardMeasurement(PortNumberEnum port, CalStandardModel std)
        {
            // Ports 1 to 4 all use the same mapping: plain and hard shorts both give Short, and
            // each offset short gives its own type. A port outside 1 to 4, or a standard not
            // listed, keeps the initial Short.
            CalMeasurementType foundType = CalMeasurementType.Short;
            switch (port)
            {
                case PortNumberEnum.Port1:
                    switch (std)
                    {
                        case CalStandardModel.Short:
                        case CalStandardModel.Short_Hard:
                            foundType = CalMeasurementType.Short;
                            break;
                        case CalStandardModel.OffsetShort1:
                            foundType = CalMeasurementType.OffsetShort1;
                            break;
                        case CalStandardModel.OffsetShort2:
                            foundType = CalMeasurementType.OffsetShort2;
                            break;
                    }

                    break;
                case PortNumberEnum.Port2:
                    switch (std)
                    {
                        case CalStandardModel.Short:
                        case CalStandardModel.Short_Hard:
                            foundType = CalMeasurementType.Short;
                            break;
                        case CalStandardModel.OffsetShort1:
                            foundType = CalMeasurementType.OffsetShort1;
                            break;
                        case CalStandardModel.OffsetShort2:
                            foundType = CalMeasurementType.OffsetShort2;
                            break;
                    }

                    break;
                case PortNumberEnum.Port3:
                    switch (std)
                    {
                        case CalStandardModel.Short:
                        case CalStandardModel.Short_Hard:
                            foundType = CalMeasurementType.Short;
                            break;
                        case CalStandardModel.OffsetShort1:
                            foundType = CalMeasurementType.OffsetShort1;
                            break;
                        case CalStandardModel.OffsetShort2:
                            foundType = CalMeasurementType.OffsetShort2;
                            break;
                    }

                    break;
                case PortNumberEnum.Port4:
                    switch (std)
                    {
                        case CalStandardModel.Short:
                        case CalStandardModel.Short_Hard:
                            foundType = CalMeasurementType.Short;
                            break;
                        case CalStandardModel.OffsetShort1:
                            foundType = CalMeasurementType.OffsetShort1;
                            break;
                        case CalStandardModel.OffsetShort2:
                            foundType = CalMeasurementType.OffsetShort2;
                            break;
                    }

                    break;
            }

            return foundType;
        }

        /// <summary>
        /// Method to find open cal standard used.
        /// </summary>
        /// <param name="port">port number</param>
        /// <returns>measurement type</returns>
        private CalMeasurementType FindProperOpenStandardMeasurement(PortNumberEnum port)
        {
            // The port argument is not used; every call returns Open.
            CalMeasurementType foundType = CalMeasurementType.Open;

            return foundType;
        }

        /// <summary>
        /// Method to find load cal standard used.
        /// </summary>
        /// <param name="port">port number</param>
        /// <param name="std">standard enum</param>
        /// <returns>measurement type</returns>
        private CalMeasurementType FindProperLoadStandardMeasurement(PortNumberEnum port, CalStandardModel std)
        {
            // Ports 1, 3 and 4 and port 2 use identical mappings: Load gives Load, wideband load
            // gives Load2, wideband sliding load gives Load3, and sliding loads 1 to 6 give the
            // matching numbered types. An unlisted standard, or a port outside 1 to 4, returns
            // Load.
            CalMeasurementType foundType = CalMeasurementType.Load;
            switch (port)
            {
                case PortNumberEnum.Port1:
                case PortNumberEnum.Port3:
                case PortNumberEnum.Port4:
                    switch (std)
                    {
                        case CalStandardModel.Load:
                            foundType = CalMeasurementType.Load;
                            break;
                        case CalStandardModel.WideBandLoad:
                            foundType = CalMeasurementType.Load2;
                            break;
                        case CalStandardModel.WideBandSlidingLoad:
                            foundType = CalMeasurementType.Load3;
                            break;
                        case CalStandardModel.SlidingLoad1:
                            foundType = CalMeasurementType.SlidingLoad1;
                            break;
                        case CalStandardModel.SlidingLoad2:
                            foundType = CalMeasurementType.SlidingLoad2;
                            break;
                        case CalStandardModel.SlidingLoad3:
                            foundType = CalMeasurementType.SlidingLoad3;
                            break;
                        case CalStandardModel.SlidingLoad4:
                            foundType = CalMeasurementType.SlidingLoad4;
                            break;
                        case CalStandardModel.SlidingLoad5:
                            foundType = CalMeasurementType.SlidingLoad5;
                            break;
                        case CalStandardModel.SlidingLoad6:
                            foundType = CalMeasurementType.SlidingLoad6;
                            break;
                    }

                    break;

                case PortNumberEnum.Port2:
                    switch (std)
                    {
                        case CalStandardModel.Load:
                            foundType = CalMeasurementType.Load;
                            break;
                        case CalStandardModel.WideBandLoad:
                            foundType = CalMeasurementType.Load2;
                            break;
                        case CalStandardModel.WideBandSlidingLoad:
                            foundType = CalMeasurementType.Load3;
                            break;
                        case CalStandardModel.SlidingLoad1:
                            foundType = CalMeasurementType.SlidingLoad1;
                            break;
                        case CalStandardModel.SlidingLoad2:
                            foundType = CalMeasurementType.SlidingLoad2;
                            break;
                        case CalStandardModel.SlidingLoad3:
                            foundType = CalMeasurementType.SlidingLoad3;
                            break;
                        case CalStandardModel.SlidingLoad4:
                            foundType = CalMeasurementType.SlidingLoad4;
                            break;
                        case CalStandardModel.SlidingLoad5:
                            foundType = CalMeasurementType.SlidingLoad5;
                            break;
                        case CalStandardModel.SlidingLoad6:
                            foundType = CalMeasurementType.SlidingLoad6;
                            break;
                    }

                    break;
            }

            return foundType;
        }

        /// <summary>
        /// Method to find match cal standard used.
        /// </summary>
        /// <param name="port">port number</param>
        /// <param name="std">standard enum</param>
        /// <returns>measurement type</returns>
        private CalMeasurementType FindProperMatchStandardMeasurement(PortNumberEnum port, CalStandardModel std)
        {
            // The port is ignored. Match1 to Match4 map one to one, and any other standard returns
            // Match2.
            CalMeasurementType foundType = CalMeasurementType.Match2;
            switch (std)
            {
                case CalStandardModel.Match1:
                    foundType = CalMeasurementType.Match1;
                    break;
                case CalStandardModel.Match2:
                    foundType = CalMeasurementType.Match2;
                    break;
                case CalStandardModel.Match3:
                    foundType = CalMeasurementType.Match3;
                    break;
                case CalStandardModel.Match4:
                    foundType = CalMeasurementType.Match4;
                    break;
            }

            return foundType;
        }

        /// <summary>
        /// Method to find correct reflection meas.
        /// </summary>
        /// <param name="port">port number</param>
        /// <param name="std">standard enum</param>
        /// <returns>measurement type</returns>
        private CalMeasurementType FindProperReflectionMeasurement(PortNumberEnum port, CalStandardModel std)
        {
            // Sends the standard to the load, open, short or match helper according to its family.
            // Any standard not listed here returns Open.
            CalMeasurementType foundType = CalMeasurementType.Open;
            switch (std)
            {
                case CalStandardModel.Load:
                case CalStandardModel.WideBandLoad:
                case CalStandardModel.WideBandSlidingLoad:
                case CalStandardModel.SlidingLoad1:
                case CalStandardModel.SlidingLoad2:
                case CalStandardModel.SlidingLoad3:
                case CalStandardModel.SlidingLoad4:
                case CalStandardModel.SlidingLoad5:
                case CalStandardModel.SlidingLoad6:
                    foundType = this.FindProperLoadStandardMeasurement(port, std);
                    break;
                case CalStandardModel.Open:
                    foundType = this.FindProperOpenStandardMeasurement(port);
                    break;
                case CalStandardModel.Short:
                case CalStandardModel.OffsetShort1:
                case CalStandardModel.OffsetShort2:
                case CalStandardModel.Short_Hard:
                    foundType = this.FindProperShortStandardMeasurement(port, std);
                    break;
                case CalStandardModel.Match1:
                case CalStandardModel.Match2:
                case CalStandardModel.Match3:
                case CalStandardModel.Match4:
                    foundType = this.FindProperMatchStandardMeasurement(port, std);
                    break;
            }

            return foundType;
        }

        /// <summary>
        /// Method to find correct reflection SParam to measure for reflection
        /// </summary>
        /// <param name="port">port number</param>
        /// <returns>response enum</returns>
        private ResponseEnum FindProperReflectionSparam(PortNumberEnum port)
        {
            // Picks the response that repeats the port's digit; for example, Port3 gives B3r3. Any
            // other port returns B1r1.
            ResponseEnum response = ResponseEnum.B1r1;
            switch (port)
            {
                case PortNumberEnum.Port1:
                    response = ResponseEnum.B1r1;
                    break;
                case PortNumberEnum.Port2:
                    response = ResponseEnum.B2r2;
                    break;
                case PortNumberEnum.Port3:
                    response = ResponseEnum.B3r3;
                    break;
                case PortNumberEnum.Port4:
                    response = ResponseEnum.B4r4;
                    break;
            }

            return response;
        }

        /// <summary>
        /// Method to find correct transmission SParam to measure for transmission
        /// </summary>
        /// <param name="port">port number</param>
        /// <param name="tr1">numerator 1</param>
        /// <param name="tr2">numerator 2</param>
        /// <param name="tr3">numerator 3</param>
        /// <param name="tr4">numerator 4</param>
        private void FindProperTransmissionSparam(TransmissionPort port, out ResponseEnum tr1, out ResponseEnum tr2, out ResponseEnum tr3, out ResponseEnum tr4)
        {
            // All outputs start at B1r1, which is what None or any unmatched value returns. For
            // pair XY the results are tr1 = BXrX, tr2 = BXrY, tr3 = BYrX and tr4 = BYrY; for S23
            // that is B2r2, B2r3, B3r2 and B3r3.
            tr1 = tr2 = tr3 = tr4 = ResponseEnum.B1r1;

            switch (port)
            {
                case TransmissionPort.S12:
                    tr1 = ResponseEnum.B1r1;
                    tr2 = ResponseEnum.B1r2;
                    tr3 = ResponseEnum.B2r1;
                    tr4 = ResponseEnum.B2r2;
                    break;
                case TransmissionPort.S13:
                    tr1 = ResponseEnum.B1r1;
                    tr2 = ResponseEnum.B1r3;
                    tr3 = ResponseEnum.B3r1;
                    tr4 = ResponseEnum.B3r3;
                    break;
                case TransmissionPort.S14:
                    tr4 = ResponseEnum.B1r1;
                    tr2 = ResponseEnum.B1r4;
                    tr3 = ResponseEnum.B4r1;
                    tr4 = ResponseEnum.B4r4;
                    break;
                case TransmissionPort.S23:
                    tr1 = ResponseEnum.B2r2;
                    tr2 = ResponseEnum.B2r3;
                    tr3 = ResponseEnum.B3r2;
                    tr4 = ResponseEnum.B3r3;
                    break;
                case TransmissionPort.S24:
                    tr1 = ResponseEnum.B2r2;
                    tr2 = ResponseEnum.B2r4;
                    tr3 = ResponseEnum.B4r2;
                    tr4 = ResponseEnum.B4r4;
                    break;
                case TransmissionPort.S34:
                    tr1 = ResponseEnum.B3r3;
                    tr2 = ResponseEnum.B3r4;
                    tr3 = ResponseEnum.B4r3;
                    tr4 = ResponseEnum.B4r4;
                    break;
            }
        }

        /// <summary>
        /// Method to find correct transmission SParam to measure for transmission
        /// </summary>
        /// <param name="port">port number</param>
        /// <param name="tr1">numerator 1</param>
        /// <param name="tr2">numerator 2</param>
        /// <param name="tr3">numerator 3</param>
        /// <param name="tr4">numerator 4</param>
        private void FindProperTransmissionSparam(
            TransmissionPort port,
            out ResponseEnum tr1,
            out ResponseEnum tr2,
            out ResponseEnum tr3,
            out ResponseEnum tr4,
            out ResponseEnum tr5,
            out ResponseEnum tr6)
        {
            // The defaults are the S12 set rather than all B1r1, so an unmatched port yields the
            // S12 responses. tr5 and tr6 are None in every branch, and tr1 to tr4 follow the same
            // pattern as the four-output overload.
            tr1 = ResponseEnum.B1r1;
            tr2 = ResponseEnum.B1r2;
            tr3 = ResponseEnum.B2r1;
            tr4 = ResponseEnum.B2r2;
            tr5 = ResponseEnum.None;
            tr6 = ResponseEnum.None;

            switch (port)
            {
                case TransmissionPort.S12:
                    tr1 = ResponseEnum.B1r1;
                    tr2 = ResponseEnum.B1r2;
                    tr3 = ResponseEnum.B2r1;
                    tr4 = ResponseEnum.B2r2;
                    tr5 = ResponseEnum.None;
                    tr6 = ResponseEnum.None;
                    break;
                case TransmissionPort.S13:
                    tr1 = ResponseEnum.B1r1;
                    tr2 = ResponseEnum.B1r3;
                    tr3 = ResponseEnum.B3r1;
                    tr4 = ResponseEnum.B3r3;
                    tr5 = ResponseEnum.None;
                    tr6 = ResponseEnum.None;
                    break;
                case TransmissionPort.S14:
                    tr4 = ResponseEnum.B1r1;
                    tr2 = ResponseEnum.B1r4;
                    tr3 = ResponseEnum.B4r1;
                    tr4 = ResponseEnum.B4r4;
                    tr5 = ResponseEnum.None;
                    tr6 = ResponseEnum.None;
                    break;
                case TransmissionPort.S23:
                    tr1 = ResponseEnum.B2r2;
                    tr2 = ResponseEnum.B2r3;
                    tr3 = ResponseEnum.B3r2;
                    tr4 = ResponseEnum.B3r3;
                    tr5 = ResponseEnum.None;
                    tr6 = ResponseEnum.None;
                    break;
                case TransmissionPort.S24:
                    tr1 = ResponseEnum.B2r2;
                    tr2 = ResponseEnum.B2r4;
                    tr3 = ResponseEnum.B4r2;
                    tr4 = ResponseEnum.B4r4;
                    tr5 = ResponseEnum.None;
                    tr6 = ResponseEnum.None;
                    break;
                case TransmissionPort.S34:
                    tr1 = ResponseEnum.B3r3;
                    tr2 = ResponseEnum.B3r4;
                    tr3 = ResponseEnum.B4r3;
                    tr4 = ResponseEnum.B4r4;
                    tr5 = ResponseEnum.None;
                    tr6 = ResponseEnum.None;
                    break;
            }
        }

        /// <summary>
        /// Method to find correct transmission SParam to measure for transmission
        /// </summary>
        /// <param name="port">port number</param>
        /// <param name="tr1">numerator 1</param>
        /// <param name="tr2">numerator 2</param>
        private void FindProperTransmissionSparam(TransmissionPort port, ref ResponseEnum tr1, ref ResponseEnum tr2)
        {
            // Writes only the two cross responses, BXrY into tr1 and BYrX into tr2. An unmatched
            // port leaves whatever the caller passed in; MeasureIsolation passes B1r1 for both.
            switch (port)
            {
                case TransmissionPort.S12:
                    tr1 = ResponseEnum.B1r2;
                    tr2 = ResponseEnum.B2r1;
                    break;
                case TransmissionPort.S13:
                    tr1 = ResponseEnum.B1r3;
                    tr2 = ResponseEnum.B3r1;
                    break;
                case TransmissionPort.S14:
                    tr1 = ResponseEnum.B1r4;
                    tr2 = ResponseEnum.B4r1;
                    break;
                case TransmissionPort.S23:
                    tr1 = ResponseEnum.B2r3;
                    tr2 = ResponseEnum.B3r2;
                    break;
                case TransmissionPort.S24:
                    tr1 = ResponseEnum.B2r4;
                    tr2 = ResponseEnum.B4r2;
                    break;
                case TransmissionPort.S34:
                    tr1 = ResponseEnum.B3r4;
                    tr2 = ResponseEnum.B4r3;
                    break;
            }
        }

        /// <summary>
        /// Method to set user defined trace 1
        /// </summary>
        /// <param name="num">numerator</param>
        /// <param name="drivingPort">driving port</param>
        /// <param name="numer">first port</param>
        /// <param name="denom">second port</param>
        private void SetUserDefineTrace(TraceEnum num, PortNumberEnum drivingPort, ParamDefEnum numer, ParamDefEnum denom)
        {
            // The trace enum is cast to an int index into TraceCollection, and the driving port,
            // numerator and denominator are written onto that trace's response.
            IResponse response = this.TraceCollection[(int)num].Response;
            response.DrivingPort = drivingPort;
            response.Numerator = numer;
            response.Denominator = denom;
        }

        /// <summary>
        /// Method to check for SinglePowerMV in CW or Freq or Power Sweep
        /// </summary>
        private void CheckForCWSinglePwrMode()
        {
            // For CW, linear and power sweeps, CW mode with any point count other than 1 is forced
            // to 1 point and committed at once with ForceCommit, before the caller sets up traces.
            // Sweep types other than these and multiport are not touched.
            if ((this.ChannelSweepType == SweepTypeEnum.CW) || (this.ChannelSweepType == SweepTypeEnum.Linear) || (this.ChannelSweepType == SweepTypeEnum.Power))
            {
                if (this.CwFreq.IsCwOn && (this.CwFreq.NumPoints != 1))
                {
                    this.CwFreq.NumPoints = 1;
                    this.ChannelComponents.ForceCommit();
                }
            }
            else if (this.ChannelSweepType == SweepTypeEnum.MultiPort)
            {
                // For a multiport sweep with every port at single power, the current count is
                // saved in NonSinglePwrPoints before it is forced to 1; for example, a 51-point
                // power sweep stores 51 and becomes 1 point. The CW branch saves nothing.
                if (this.ChannelComponents.LinearPowerSweep.AllPortInSinglePower && (this.PowerSweep.NumPoints != 1))
                {
                    this.CommonRFStructures.NonSinglePwrPoints = this.PowerSweep.NumPoints;
                    this.PowerSweep.NumPoints = 1;
                    this.ChannelComponents.ForceCommit();
                }
            }
        }

        /// <summary>
        /// Configure the mux related parameters to support 1 port transmission measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">transmission port</param>
        public virtual void MeasureDevice1Line(TransmissionPort port)
        {
            // Runs the first stage of a two-stage transmission measurement with type Device1Line.
            this.PerformTwoMeasurements(port, CalMeasurementType.Device1Line);
        }

        /// <summary>
        /// Configure the mux related parameters to support 1 port transmission measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">transmission port</param>
        public virtual void MeasureDevice2Line(TransmissionPort port)
        {
            // Same as MeasureDevice1Line apart from recording Device2Line.
            this.PerformTwoMeasurements(port, CalMeasurementType.Device2Line);
        }

        /// <summary>
        /// Configure the mux related parameters to support 1 port transmission measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">transmission port</param>
        public virtual void MeasureDevice3Line(TransmissionPort port)
        {
            // Same as MeasureDevice1Line apart from recording Device3Line.
            this.PerformTwoMeasurements(port, CalMeasurementType.Device3Line);
        }

        /// <summary>
        /// Configure the mux related parameters to support 1 port transmission measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">transmission port</param>
        public virtual void MeasureDevice4Line(TransmissionPort port)
        {
            // Same as MeasureDevice1Line apart from recording Device4Line.
            this.PerformTwoMeasurements(port, CalMeasurementType.Device4Line);
        }

        /// <summary>
        /// Configure the mux related parameters to support 1 port measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureDevice1Match(PortNumberEnum port)
        {
            // Forces single-point mode if needed, then shows one reflection trace for the port.
            // The measurement type comes from the Match1 mapping, and assigning it runs CalInit
            // before the measured port is recorded.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));
            this.CurrentMeasurement = this.FindProperReflectionMeasurement(port, CalStandardModel.Match1);
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support 1 port measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureDevice2Match(PortNumberEnum port)
        {
            // Same steps with the Match2 standard, which records Match2.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));
            this.CurrentMeasurement = this.FindProperReflectionMeasurement(port, CalStandardModel.Match2);
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support 1 port measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureDevice3Match(PortNumberEnum port)
        {
            // Same steps with the Match3 standard, which records Match3.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));
            this.CurrentMeasurement = this.FindProperReflectionMeasurement(port, CalStandardModel.Match3);
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support 1 port measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureDevice4Match(PortNumberEnum port)
        {
            // Same steps with the Match4 standard, which records Match4.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));
            this.CurrentMeasurement = this.FindProperReflectionMeasurement(port, CalStandardModel.Match4);
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support 2 port transmission measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">transmission port</param>
        public virtual void MeasureRecip(TransmissionPort port)
        {
            // Reciprocal measurement through the two-stage path with type TransFwd.
            // CheckAndSetThruCalKitForThruUpdate later looks up TransFwd entries that are marked
            // done.
            this.PerformTwoMeasurements(port, CalMeasurementType.TransFwd);
        }

        /// <summary>
        /// Configure the mux related parameters to support 2 port transmission measurement for recall from instrument user action for stage 2
        /// where stage 2 does not include a VNA with test set switch.
        /// </summary>
        /// <param name="portX">port X</param>
        /// <param name="portY">port Y</param>
        private void PerformTwoMeasurements2ndStageNoTestSet(PortNumberEnum portX, PortNumberEnum portY)
        {
            // Tr1 and Tr2 are cleared to None and then redefined as user-defined ratios. Tr1 is
            // driven by portX, takes its numerator and denominator from GetProperUserDefineParam
            // for portY, and its data interface is stored in the reciprocal-orthogonal collection
            // as AyBy_XDriving.
            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(ResponseEnum.None);

            this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(ResponseEnum.None);

            ParamDefEnum firstNumer = ParamDefEnum.A1;
            ParamDefEnum firstDenom = ParamDefEnum.A1;
            GetProperUserDefineParam(portY, out firstNumer, out firstDenom);
            this.SetUserDefineTrace(TraceEnum.Tr1, portX, firstNumer, firstDenom);

            ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).AyBy_XDriving = this.TraceCollection[TraceEnum.Tr1].Response.DataInterface;

            // Mirror of the Tr1 setup: Tr2 is driven by portY, uses portX's parameters and is
            // stored as AxBx_YDriving.
            GetProperUserDefineParam(portX, out firstNumer, out firstDenom);
            this.SetUserDefineTrace(TraceEnum.Tr2, portY, firstNumer, firstDenom);

            ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).AxBx_YDriving = this.TraceCollection[TraceEnum.Tr2].Response.DataInterface;
        }

        /// <summary>
        /// Configure the mux related parameters to support 2 port transmission measurement for recall from instrument user action for stage 2
        /// where stage 2 includes a VNA with test set switch.
        /// </summary>
        /// <param name="portX">port X</param>
        /// <param name="portY">port Y</param>
        private void PerformTwoMeasurements2ndStageWithExtTestSet(PortNumberEnum portX, PortNumberEnum portY)
        {
            // Tr1 and Tr2 are set up exactly as without a test set; Tr3 to Tr6 are then cleared
            // and rebuilt from the transmission port that matches the pair.
            this.PerformTwoMeasurements2ndStageNoTestSet(portX, portY);

            this.TraceCollection[(int)TraceEnum.Tr3].SetResponse(ResponseEnum.None);

            this.TraceCollection[(int)TraceEnum.Tr4].SetResponse(ResponseEnum.None);

            this.TraceCollection[(int)TraceEnum.Tr5].SetResponse(ResponseEnum.None);

            this.TraceCollection[(int)TraceEnum.Tr6].SetResponse(ResponseEnum.None);

            // HelperFunctions resolves the pair to a transmission port. A pair with no case below
            // leaves Tr3 to Tr6 at None and the collection's four S entries unchanged.
            TransmissionPort port = HelperFunctions.ConvertTwoPortToTransmissionPort(portX, portY);

            switch (port)
            {
                case TransmissionPort.S12:
                    // Every case follows one pattern for pair XY: Tr3 is BRX over AX driven by X
                    // (SXX), Tr4 is BRX over AY driven by Y (SXY), Tr5 is BRY over AX driven by X
                    // (SYX), and Tr6 is BRY over AY driven by Y (SYY). Here X is 1 and Y is 2.
                    this.SetUserDefineTrace(TraceEnum.Tr3, portX, ParamDefEnum.BR1, ParamDefEnum.A1);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SXX = this.TraceCollection[TraceEnum.Tr3].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr4, portY, ParamDefEnum.BR1, ParamDefEnum.A2);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SXY = this.TraceCollection[TraceEnum.Tr4].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr5, portX, ParamDefEnum.BR2, ParamDefEnum.A1);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SYX = this.TraceCollection[TraceEnum.Tr5].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr6, portY, ParamDefEnum.BR2, ParamDefEnum.A2);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SYY = this.TraceCollection[TraceEnum.Tr6].Response.DataInterface;
                    break;
                case TransmissionPort.S13:
                    this.SetUserDefineTrace(TraceEnum.Tr3, portX, ParamDefEnum.BR1, ParamDefEnum.A1);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SXX = this.TraceCollection[TraceEnum.Tr3].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr4, portY, ParamDefEnum.BR1, ParamDefEnum.A3);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SXY = this.TraceCollection[TraceEnum.Tr4].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr5, portX, ParamDefEnum.BR3, ParamDefEnum.A1);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SYX = this.TraceCollection[TraceEnum.Tr5].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr6, portY, ParamDefEnum.BR3, ParamDefEnum.A3);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SYY = this.TraceCollection[TraceEnum.Tr6].Response.DataInterface;
                    break;
                case TransmissionPort.S14:
                    this.SetUserDefineTrace(TraceEnum.Tr3, portX, ParamDefEnum.BR1, ParamDefEnum.A1);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SXX = this.TraceCollection[TraceEnum.Tr3].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr4, portY, ParamDefEnum.BR1, ParamDefEnum.A4);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SXY = this.TraceCollection[TraceEnum.Tr4].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr5, portX, ParamDefEnum.BR4, ParamDefEnum.A1);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SYX = this.TraceCollection[TraceEnum.Tr5].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr6, portY, ParamDefEnum.BR4, ParamDefEnum.A4);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SYY = this.TraceCollection[TraceEnum.Tr6].Response.DataInterface;
                    break;
                case TransmissionPort.S23:
                    this.SetUserDefineTrace(TraceEnum.Tr3, portX, ParamDefEnum.BR2, ParamDefEnum.A2);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SXX = this.TraceCollection[TraceEnum.Tr3].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr4, portY, ParamDefEnum.BR2, ParamDefEnum.A3);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SXY = this.TraceCollection[TraceEnum.Tr4].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr5, portX, ParamDefEnum.BR3, ParamDefEnum.A2);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SYX = this.TraceCollection[TraceEnum.Tr5].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr6, portY, ParamDefEnum.BR3, ParamDefEnum.A3);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SYY = this.TraceCollection[TraceEnum.Tr6].Response.DataInterface;
                    break;
                case TransmissionPort.S24:
                    this.SetUserDefineTrace(TraceEnum.Tr3, portX, ParamDefEnum.BR2, ParamDefEnum.A2);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SXX = this.TraceCollection[TraceEnum.Tr3].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr4, portY, ParamDefEnum.BR2, ParamDefEnum.A4);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SXY = this.TraceCollection[TraceEnum.Tr4].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr5, portX, ParamDefEnum.BR4, ParamDefEnum.A2);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SYX = this.TraceCollection[TraceEnum.Tr5].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr6, portY, ParamDefEnum.BR4, ParamDefEnum.A4);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SYY = this.TraceCollection[TraceEnum.Tr6].Response.DataInterface;
                    break;
                case TransmissionPort.S34:
                    this.SetUserDefineTrace(TraceEnum.Tr3, portX, ParamDefEnum.BR3, ParamDefEnum.A3);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SXX = this.TraceCollection[TraceEnum.Tr3].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr4, portY, ParamDefEnum.BR3, ParamDefEnum.A4);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SXY = this.TraceCollection[TraceEnum.Tr4].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr5, portX, ParamDefEnum.BR4, ParamDefEnum.A3);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SYX = this.TraceCollection[TraceEnum.Tr5].Response.DataInterface;

                    this.SetUserDefineTrace(TraceEnum.Tr6, portY, ParamDefEnum.BR4, ParamDefEnum.A4);

                    ((RecipOrthoCollection)this.ChannelComponents.RecipOrthoData).SYY = this.TraceCollection[TraceEnum.Tr6].Response.DataInterface;
                    break;
            }
        }

        /// <summary>
        /// Method to setup second stage of measurements to multiplexing a physical port to two logical port.
        /// </summary>
        public void PerformTwoMeasurements2ndStage()
        {
            PortNumberEnum portX;
            PortNumberEnum portY;

            // The pair comes from CurrentMeasuredPort, which the first stage set through
            // DecodeCalPortTransmission. If it holds a non-transmission CalPort, DecodeTwoPort
            // logs this and falls back to ports 1 and 2.
            this.DecodeTwoPort(this.CurrentMeasuredPort, out portX, out portY);

            // With the external ports test set on, six traces are shown: the two ratio traces plus
            // the four S terms. Otherwise only the two ratio traces are shown.
            if (this.SysConfig.IsExternalPortsTestSetOn)
            {
                this.TraceCollection.NumberOfDisplayTrace = 6;
                this.PerformTwoMeasurements2ndStageWithExtTestSet(portX, portY);
            }
            else
            {
                this.TraceCollection.NumberOfDisplayTrace = 2;
                this.PerformTwoMeasurements2ndStageNoTestSet(portX, portY);
            }

            // Unlike CalInit, this stage sets the restart flag without calling SettingChanges and
            // commits through ForceCommit at the end. It leaves CalInitiated and the buffers alone
            // and sets both state flags whatever the CalMethod.
            this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.RestartSweep);

            this.InRFCalMeasurementState = true;
            this.InRFCalState = true;
            this.SweepCount = 0;

            this.ChannelComponents.ForceCommit();
        }

        /// <summary>
        /// Method to perform two measurements for transmission measurement.
        /// </summary>
        /// <param name="port">port</param>
        /// <param name="type">cal measurement type</param>
        private void PerformTwoMeasurements(TransmissionPort port, CalMeasurementType type)
        {
            // First stage shared by the device-line and reciprocal measurements. The six-output
            // lookup is used, but tr5 and tr6 are never given to a trace. A one-port model shows
            // two traces, BXrX and BXrY; every other model shows all four.
            this.CheckForCWSinglePwrMode();

            ResponseEnum tr1, tr2, tr3, tr4, tr5, tr6;
            this.FindProperTransmissionSparam(port, out tr1, out tr2, out tr3, out tr4, out tr5, out tr6);

            if (this.SysCtrl.NIVNAModel == NIVNAModel.niVNA1Port)
            {
                this.TraceCollection.NumberOfDisplayTrace = 2;
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(tr1);
                this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(tr2);
            }
            else
            {
                this.TraceCollection.NumberOfDisplayTrace = 4;
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(tr1);
                this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(tr2);
                this.TraceCollection[(int)TraceEnum.Tr3].SetResponse(tr3);
                this.TraceCollection[(int)TraceEnum.Tr4].SetResponse(tr4);
            }

            // Assigning the type runs CalInit. The port is recorded afterwards for
            // PerformTwoMeasurements2ndStage to read, and InTwoMeasurementsMode is set in the
            // shared object last.
            this.CurrentMeasurement = type;
            this.CurrentMeasuredPort = this.DecodeCalPortTransmission(port);
            this.CommonRFStructures.InTwoMeasurementsMode = true;
        }
       
       /// <summary>
        /// Configure the mux related parameters to support 2 port transmission measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">transmission port</param>
        public virtual void MeasureThrough(TransmissionPort port)
        {
            // Uses the four-output lookup, so S12 gives B1r1, B1r2, B2r1 and B2r2. Models other
            // than the one-port model place all four on Tr1 to Tr4.
            this.CheckForCWSinglePwrMode();

            ResponseEnum tr1, tr2, tr3, tr4;
            this.FindProperTransmissionSparam(port, out tr1, out tr2, out tr3, out tr4);

            if (this.SysCtrl.NIVNAModel == NIVNAModel.niVNA1Port)
            {
                this.TraceCollection.NumberOfDisplayTrace = 2;
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(tr1);
                // With two traces on a one-port model, Tr2 gets tr3, the forward transmission term
                // its one source port measures.
                this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(tr3);

                // In high-sensitivity mode, a stop-sweep and Q-data collection request is applied
                // through SettingChanges first. CalInit then runs from the CurrentMeasurement
                // setter, sets the restart flag and applies settings a second time.
                if (this.CommonRFStructures.HighSensitivity)
                {
                    this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.CollectQData);
                    this.ActionClass.SettingChanges();
                }
            }
            else
            {
                this.TraceCollection.NumberOfDisplayTrace = 4;
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(tr1);
                this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(tr2);
                this.TraceCollection[(int)TraceEnum.Tr3].SetResponse(tr3);
                this.TraceCollection[(int)TraceEnum.Tr4].SetResponse(tr4);
            }

            // CheckAndSetThruCalKitForThruUpdate looks up Through entries before TransFwd entries.
            this.CurrentMeasurement = CalMeasurementType.Through;
            this.CurrentMeasuredPort = this.DecodeCalPortTransmission(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support 2 port transmission measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">transmission port</param>
        public virtual void MeasureThrough2(TransmissionPort port)
        {
            // Same as MeasureThrough, except that a one-port model pairs tr1 with tr4 (BYrY)
            // instead of tr3 and raises no high-sensitivity flags. The recorded type is Through2.
            this.CheckForCWSinglePwrMode();
            ResponseEnum tr1, tr2, tr3, tr4;
            this.FindProperTransmissionSparam(port, out tr1, out tr2, out tr3, out tr4);
            if (this.SysCtrl.NIVNAModel == NIVNAModel.niVNA1Port)
            {
                this.TraceCollection.NumberOfDisplayTrace = 2;
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(tr1);
                this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(tr4);
            }
            else
            {
                this.TraceCollection.NumberOfDisplayTrace = 4;
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(tr1);
                this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(tr2);
                this.TraceCollection[(int)TraceEnum.Tr3].SetResponse(tr3);
                this.TraceCollection[(int)TraceEnum.Tr4].SetResponse(tr4);
            }
            this.CurrentMeasurement = CalMeasurementType.Through2;
            this.CurrentMeasuredPort = this.DecodeCalPortTransmission(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support 2 port transmission measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">transmission port</param>
        public virtual void MeasureThrough3(TransmissionPort port)
        {
            // Identical to MeasureThrough2 apart from recording Through3.
            this.CheckForCWSinglePwrMode();

            ResponseEnum tr1, tr2, tr3, tr4;
            this.FindProperTransmissionSparam(port, out tr1, out tr2, out tr3, out tr4);
            if (this.SysCtrl.NIVNAModel == NIVNAModel.niVNA1Port)
            {
                this.TraceCollection.NumberOfDisplayTrace = 2;
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(tr1);
                this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(tr4);
            }
            else
            {
                this.TraceCollection.NumberOfDisplayTrace = 4;
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(tr1);
                this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(tr2);
                this.TraceCollection[(int)TraceEnum.Tr3].SetResponse(tr3);
                this.TraceCollection[(int)TraceEnum.Tr4].SetResponse(tr4);
            }

            this.CurrentMeasurement = CalMeasurementType.Through3;
            this.CurrentMeasuredPort = this.DecodeCalPortTransmission(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support 2 port transmission measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">transmission port</param>
        public virtual void MeasureThrough4(TransmissionPort port)
        {
            // Identical to MeasureThrough2 apart from recording Through4.
            this.CheckForCWSinglePwrMode();
            ResponseEnum tr1, tr2, tr3, tr4;
            this.FindProperTransmissionSparam(port, out tr1, out tr2, out tr3, out tr4);
            if (this.SysCtrl.NIVNAModel == NIVNAModel.niVNA1Port)
            {
                this.TraceCollection.NumberOfDisplayTrace = 2;
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(tr1);
                this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(tr4);
            }
            else
            {
                this.TraceCollection.NumberOfDisplayTrace = 4;
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(tr1);
                this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(tr2);
                this.TraceCollection[(int)TraceEnum.Tr3].SetResponse(tr3);
                this.TraceCollection[(int)TraceEnum.Tr4].SetResponse(tr4);
            }

            this.CurrentMeasurement = CalMeasurementType.Through4;
            this.CurrentMeasuredPort = this.DecodeCalPortTransmission(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support 2 port transmission measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">transmission port</param>
        public virtual void MeasureAssurance(TransmissionPort port)
        {
            // The trace layout matches MeasureThrough2: tr1 and tr4 on a one-port model, all four
            // otherwise. The recorded type is Assurance.
            ResponseEnum tr1, tr2, tr3, tr4;
            this.FindProperTransmissionSparam(port, out tr1, out tr2, out tr3, out tr4);
            if (this.SysCtrl.NIVNAModel == NIVNAModel.niVNA1Port)
            {
                this.TraceCollection.NumberOfDisplayTrace = 2;
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(tr1);
                this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(tr4);
            }
            else
            {
                this.TraceCollection.NumberOfDisplayTrace = 4;
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(tr1);
                this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(tr2);
                this.TraceCollection[(int)TraceEnum.Tr3].SetResponse(tr3);
                this.TraceCollection[(int)TraceEnum.Tr4].SetResponse(tr4);
            }

            this.CurrentMeasurement = CalMeasurementType.Assurance;
            this.CurrentMeasuredPort = this.DecodeCalPortTransmission(port);
        }
      
        /// <summary>
        /// Configure the mux related parameters for measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port</param>
        public virtual void MeasureTransmission(TransmissionPort port)
        {
            // Forwards to the virtual MeasureThrough, so a derived override of MeasureThrough also
            // changes this call.
            this.MeasureThrough(port);
        }

        public virtual void MeasureTransmission2(TransmissionPort port)
        {
            // Forwards to MeasureThrough2; the 3 and 4 variants below forward to their matching
            // MeasureThrough methods in the same way.
            this.MeasureThrough2(port);
        }
        public virtual void MeasureTransmission3(TransmissionPort port)
        {
            this.MeasureThrough3(port);
        }
        public virtual void MeasureTransmission4(TransmissionPort port)
        {
            this.MeasureThrough4(port);
        }
        /// <summary>
        /// Configure the mux related parameters to support 2 port transmission measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">transmission port</param>
        public virtual void MeasureTrueThrough(TransmissionPort port)
        {
            // On a one-port model the layout is tr1 with tr4, as in MeasureThrough2, but it raises
            // the high-sensitivity stop-sweep and Q-data flags as MeasureThrough does. The
            // recorded type is TruThrough.
            this.CheckForCWSinglePwrMode();

            ResponseEnum tr1, tr2, tr3, tr4;
            this.FindProperTransmissionSparam(port, out tr1, out tr2, out tr3, out tr4);
            if (this.SysCtrl.NIVNAModel == NIVNAModel.niVNA1Port)
            {
                this.TraceCollection.NumberOfDisplayTrace = 2;
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(tr1);
                this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(tr4);

                if (this.CommonRFStructures.HighSensitivity)
                {
                    this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.CollectQData);
                    this.ActionClass.SettingChanges();
                }
            }
            else
            {
                this.TraceCollection.NumberOfDisplayTrace = 4;
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(tr1);
                this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(tr2);
                this.TraceCollection[(int)TraceEnum.Tr3].SetResponse(tr3);
                this.TraceCollection[(int)TraceEnum.Tr4].SetResponse(tr4);
            }

            this.CurrentMeasurement = CalMeasurementType.TruThrough;
            this.CurrentMeasuredPort = this.DecodeCalPortTransmission(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support reflection measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureOpen(PortNumberEnum port)
        {
            // One reflection trace for the port. The recorded type is Open for any port, because
            // FindProperOpenStandardMeasurement ignores its argument.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));

            this.CurrentMeasurement = this.FindProperReflectionMeasurement(port, CalStandardModel.Open);
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support reflection measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureShort(PortNumberEnum port)
        {
            // Passes the plain Short standard, so the recorded type is Short both for ports 1 to 4
            // and through the fallback for any other port.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));

            this.CurrentMeasurement = this.FindProperReflectionMeasurement(port, CalStandardModel.Short);
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support reflection measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureOffsetShort1(PortNumberEnum port)
        {
            // Records OffsetShort1 directly instead of going through the short mapping. For ports
            // outside 1 to 4 the mapping would have returned Short; this method records
            // OffsetShort1 whatever the port.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));

            this.CurrentMeasurement = CalMeasurementType.OffsetShort1;
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support reflection measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureOffsetShort2(PortNumberEnum port)
        {
            // Same as MeasureOffsetShort1, but it records OffsetShort2.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));

            this.CurrentMeasurement = CalMeasurementType.OffsetShort2;
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support reflection measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureOffsetShort3(PortNumberEnum port)
        {
            // Records OffsetShort3, a type the short mapping never produces, so within this class
            // this method is the only source of it.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));

            this.CurrentMeasurement = CalMeasurementType.OffsetShort3;
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support Isolation measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureIsolation(TransmissionPort port)
        {
            // On a one-port model a single trace is set to B2r1 whatever the port argument, and
            // the RegeneratePCFromZero action flag is cleared. Other models get two traces with
            // the pair's cross responses, e.g. S13 gives B1r3 and B3r1; an unmatched pair keeps
            // the initial B1r1 on both.
            this.CheckForCWSinglePwrMode();

            if (this.SysCtrl.NIVNAModel == NIVNAModel.niVNA1Port)
            {
                this.TraceCollection.NumberOfDisplayTrace = 1;

                ResponseEnum fwdtr = ResponseEnum.B2r1;
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(fwdtr);

                this.ActionClass.ActionFlag.SetOff(ActionBitField.Flag.RegeneratePCFromZero);
            }
            else
            {
                this.TraceCollection.NumberOfDisplayTrace = 2;

                ResponseEnum fwdtr1 = ResponseEnum.B1r1;
                ResponseEnum fwdtr2 = ResponseEnum.B1r1;
                this.FindProperTransmissionSparam(port, ref fwdtr1, ref fwdtr2);
                this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(fwdtr1);
                this.TraceCollection[(int)TraceEnum.Tr2].SetResponse(fwdtr2);
            }

            // The recorded port still follows the argument on the one-port path, where the trace
            // response does not.
            this.CurrentMeasurement = CalMeasurementType.Isolation;
            this.CurrentMeasuredPort = this.DecodeCalPortTransmission(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support reflection measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureLoad(PortNumberEnum port)
        {
            // The Load standard records CalMeasurementType.Load on every port.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));

            this.CurrentMeasurement = this.FindProperReflectionMeasurement(port, CalStandardModel.Load);
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support reflection measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureLoad2(PortNumberEnum port)
        {
            // The wideband load standard records Load2 for ports 1 to 4 and Load for any other
            // port.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));

            this.CurrentMeasurement = this.FindProperReflectionMeasurement(port, CalStandardModel.WideBandLoad);
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support reflection measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureLoad3(PortNumberEnum port)
        {
            // The wideband sliding load standard records Load3 for ports 1 to 4 and Load for any
            // other port.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));

            this.CurrentMeasurement = this.FindProperReflectionMeasurement(port, CalStandardModel.WideBandSlidingLoad);
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support Sliding load 1 reflection measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureSlidingLoad1(PortNumberEnum port)
        {
            // Each sliding-load method from 1 to 6 records the same-numbered measurement type for
            // ports 1 to 4; any other port records plain Load.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));

            this.CurrentMeasurement = this.FindProperReflectionMeasurement(port, CalStandardModel.SlidingLoad1);
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support Sliding load 2 reflection measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureSlidingLoad2(PortNumberEnum port)
        {
            // Same steps as MeasureSlidingLoad1 with the second sliding load.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));

            this.CurrentMeasurement = this.FindProperReflectionMeasurement(port, CalStandardModel.SlidingLoad2);
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support Sliding load 3 reflection measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureSlidingLoad3(PortNumberEnum port)
        {
            // Same steps as MeasureSlidingLoad1 with the third sliding load.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));

            this.CurrentMeasurement = this.FindProperReflectionMeasurement(port, CalStandardModel.SlidingLoad3);
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support Sliding load 4 reflection measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureSlidingLoad4(PortNumberEnum port)
        {
            // Same steps as MeasureSlidingLoad1 with the fourth sliding load.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));

            this.CurrentMeasurement = this.FindProperReflectionMeasurement(port, CalStandardModel.SlidingLoad4);
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support Sliding load 5 reflection measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureSlidingLoad5(PortNumberEnum port)
        {
            // Same steps as MeasureSlidingLoad1 with the fifth sliding load.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));

            this.CurrentMeasurement = this.FindProperReflectionMeasurement(port, CalStandardModel.SlidingLoad5);
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Configure the mux related parameters to support Sliding load 6 reflection measurement for recall from instrument user action.
        /// </summary>
        /// <param name="port">port number</param>
        public virtual void MeasureSlidingLoad6(PortNumberEnum port)
        {
            // Same steps as MeasureSlidingLoad1 with the sixth sliding load.
            this.CheckForCWSinglePwrMode();

            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)TraceEnum.Tr1].SetResponse(this.FindProperReflectionSparam(port));

            this.CurrentMeasurement = this.FindProperReflectionMeasurement(port, CalStandardModel.SlidingLoad6);
            this.CurrentMeasuredPort = this.DecodeCalPortReflection(port);
        }

        /// <summary>
        /// Method to set number of traces to 4
        /// </summary>
        public void setnumberoftraces4()
        {
            this.TraceCollection.NumberOfDisplayTrace = 4;
        }

        /// <summary>
        /// Gets or sets the calibration load type
        /// </summary>
        public virtual LoadType LoadType
        {
            get
            {
                return this.CommonRFStructures.LoadType;
            }

            set
            {
                this.CommonRFStructures.LoadType = value;
            }
        }

        /// <summary>
        /// Gets or sets the reference impedance of the cal
        /// </summary>
        public Double ReferenceImpedance
        {
            get
            {
                // SetupCalKit copies this value into BaseCal.RefImpedance.
                return this.CommonRFStructures.RefImpedance;
            }

            set
            {
                this.CommonRFStructures.RefImpedance = value;
            }
        }

        /// <summary>
        /// Gets or sets the sweep type
        /// </summary>
        public SweepTypeEnum SweepType
        {
            get
            {
                // Returns the local field, not the channel's active sweep type;
                // CheckForCWSinglePwrMode and GetAppropriateNumPointsUsed use the channel's value
                // instead.
                return this.sweepType;
            }

            set
            {
                this.sweepType = value;
            }
        }

        /// <summary>
        /// Gets the channel active sweep type
        /// </summary>
        private SweepTypeEnum ChannelSweepType => this.ChannelComponents.ApplicationConfiguration.ActiveSweepType;
        #endregion

        #region IRFCalParamAccess Members

        /// <summary>
        /// Gets or sets the common parent calclass
        /// </summary>
        public virtual VallaLio.Impl.PostProcessing.Calibration.IICommonRFCalParamAccess CommonRFStructures
        {
            get
            {
                // Virtual, so a derived class that overrides it redirects every forwarding
                // property at once.
                return this.commonRFStructures;
            }

            set
            {
                this.commonRFStructures = value;
            }
        }

        /// <summary>
        /// Gets the transmission ports
        /// </summary>
        public IDictionary<TransmissionPort, IThruRecipModel> TransmissionPorts => this.CommonRFStructures.TransmissionPorts;

        /// <summary>
        /// Gets the microstrip cal parameters
        /// </summary>
        public IMicroStripKit MicrostripParams => this.CommonRFStructures.MicrostripParams;

        /// <summary>
        /// Gets or sets the measurement table for calibration
        /// </summary>
        public IDictionary<CalMeasurementType, ICalMeasurementCollection> MeasurementsCompleted
        {
            get
            {
                // Exposes the field itself, so replacing it also changes what CleanUpObjects,
                // ClearMeasurementCompletedTable and the thru-update setup work on.
                return this.measurementsCompleted;
            }

            set
            {
                this.measurementsCompleted = value;
            }
        }

        /// <summary>
        /// Gets or sets the sweep count
        /// </summary>
        internal int SweepCount
        {
            get
            {
                // Reset to 0 by CalInit and by PerformTwoMeasurements2ndStage.
                return this.CommonRFStructures.SweepCount;
            }

            set
            {
                this.CommonRFStructures.SweepCount = value;
            }
        }
        #endregion

        /// <summary>
        /// Method to setup the calkit.
        /// </summary>
        /// <param name="cal">base cal</param>
        public virtual void SetupCalKit(Rendalor.Calibration.BaseCal cal)
        {
            // The impedance and line type go into the shared BaseCal, while the line-type setup is
            // applied to the cal argument; both land on the same object only when cal is BaseCal.
            this.BaseCal.RefImpedance = this.ReferenceImpedance;
            this.BaseCal.LineType = this.LineType;
            this.SetupLineTypeParameters(cal);
        }

        /// <summary>
        /// Assign calkit for sliding loads.
        /// </summary>
        /// <param name="cal">base cal</param>
        public virtual void SetSlidingLoad(Rendalor.Calibration.BaseCal cal)
        {
            // Sets sliding load to false for S11 and S22, and also for S33 and S44 only when the
            // external ports test set is on.
            bool flag = false;
            cal.setSlidingLoad(CalPort.S11, flag);
            cal.setSlidingLoad(CalPort.S22, flag);

            if (this.SysConfig.IsExternalPortsTestSetOn)
            {
                cal.setSlidingLoad(CalPort.S33, flag);
                cal.setSlidingLoad(CalPort.S44, flag);
            }
        }

        public virtual void UpdateConnectors()
        {
            // Passes the current shared LineType to the derived-class overload.
            this.UpdateConnectors(this.LineType);
        }

        private void SetupWaveGuideParameters(Rendalor.Calibration.BaseCal cal)
        {
        }

        public void SetupLineTypeParameters(Rendalor.Calibration.BaseCal cal)
        {
            // Microstrip and waveguide line types get their derived-class setup; any other line
            // type gets no call.
            if (this.LineType == LineType.Microstrip)
            {
                this.SetupMicrostripParameter(cal);
            }
            else if (this.LineType == LineType.WaveGuide)
            {
                this.SetupWaiveGuideParameter(cal);
            }
        }

        /// <summary>
        /// Method to setup 1-port calkit
        /// </summary>
        /// <param name="cal">base cal</param>
        public virtual void SetupOnePortCalKit(Rendalor.Calibration.BaseCal cal)
        {
            // Goes through the ports the shared object lists, in list order: it converts each to a
            // CalPort, stops the whole loop at the first port that HelperFunctions.IsPortValid
            // rejects, and otherwise loads kit data and registers the port as CalKitEdit. Ports
            // after an invalid one are skipped; a list whose second entry is invalid processes
            // only the first.
            List<int> portsUsed = this.CommonRFStructures.GetPortLists();

            foreach (int num in portsUsed)
            {
                PortNumberEnum port = (PortNumberEnum)num;
                CalPort calPort = HelperFunctions.ConvertPortNumToCalPort(port);
                if (!HelperFunctions.IsPortValid(port))
                {
                    break;
                }

                this.CalKitDataIn(cal, calPort, port);
                cal.addPortType(calPort, CalType.CalKitEdit);
            }
        }

        /// <summary>
        /// Method to setup the through/recip calkit.
        /// </summary>
        /// <param name="cal">CalKit specified</param>
        public virtual void CheckAndSetThruCalKit(Rendalor.Calibration.BaseCal cal)
        {
            // Only transmission ports whose model is marked included get thru data. The CalPort
            // comes from the model's PortId, while the dictionary key chooses which model's
            // length, frequency, impedance and loss are written.
            foreach (KeyValuePair<TransmissionPort, IThruRecipModel> pair in this.TransmissionPorts)
            {
                if (pair.Value.IsIncluded)
                {
                    this.SetupThruCalKit(cal, HelperFunctions.ConvertTransmissionPortToCalPort(pair.Value.PortId), pair.Key);
                }
            }
        }

        /// <summary>
        /// Method to setup the through/recip calkit for Through Update
        /// </summary>
        /// <param name="cal">CalKit specified</param>
        public virtual void CheckAndSetThruCalKitForThruUpdate(Rendalor.Calibration.BaseCal cal)
        {
            // Two passes with the same logic, first over Through and then over TransFwd
            // measurements; a type missing from the table is skipped. For each transmission port,
            // in dictionary order, the matching CalPort must exist in that measurement, and the
            // first one missing ends that pass.
            IDictionary<CalPort, ICalMeasurement> thruMeasurement = null;
            if (this.MeasurementsCompleted.ContainsKey(CalMeasurementType.Through))
            {
                thruMeasurement = this.MeasurementsCompleted[CalMeasurementType.Through].Measurement;
                foreach (KeyValuePair<TransmissionPort, IThruRecipModel> pair in this.TransmissionPorts)
                {
                    CalPort calPort = HelperFunctions.ConvertTransmissionPortToCalPort(pair.Key);
                    if (!thruMeasurement.ContainsKey(calPort))
                    {
                        break;
                    }

                    // A completed measurement gets its thru kit data. Under TRL or LMR bending its
                    // done flag is then cleared, so the next update call skips it unless it is
                    // measured again.
                    if (thruMeasurement[calPort].IsDone)
                    {
                        this.SetupThruCalKit(cal, calPort, pair.Key);

                        // For TRL r LRM it will be one measurement at a time
                        if ((this.CalMethod == CalMethod.TRLBending) || (this.CalMethod == CalMethod.LMRBending))
                        {
                            thruMeasurement[calPort].IsDone = false;
                        }
                    }
                }
            }

            if (this.MeasurementsCompleted.ContainsKey(CalMeasurementType.TransFwd))
            {
                // If both Through and TransFwd are marked done for a port, SetupThruCalKit runs
                // twice for it with the same arguments.
                thruMeasurement = this.MeasurementsCompleted[CalMeasurementType.TransFwd].Measurement;
                foreach (KeyValuePair<TransmissionPort, IThruRecipModel> pair in this.TransmissionPorts)
                {
                    CalPort calPort = HelperFunctions.ConvertTransmissionPortToCalPort(pair.Key);
                    if (!thruMeasurement.ContainsKey(calPort))
                    {
                        break;
                    }

                    if (thruMeasurement[calPort].IsDone)
                    {
                        this.SetupThruCalKit(cal, calPort, pair.Key);

                        // For TRL r LRM it will be one measurement at a time
                        if ((this.CalMethod == CalMethod.TRLBending) || (this.CalMethod == CalMethod.LMRBending))
                        {
                            thruMeasurement[calPort].IsDone = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method to setup full cal calkit.
        /// </summary>
        /// <param name="cal">Cal kit specified.</param>
        public virtual void SetupFullCalCalKit(Rendalor.Calibration.BaseCal cal)
        {
            // Same per-port loop as SetupOnePortCalKit, including the stop at the first invalid
            // port, but it does not register CalKitEdit. Thru data for the included transmission
            // ports follows the loop.
            List<int> portsUsed = this.CommonRFStructures.GetPortLists();
            foreach (int num in portsUsed)
            {
                PortNumberEnum port = (PortNumberEnum)num;
                CalPort calPort = HelperFunctions.ConvertPortNumToCalPort(port);
                if (!HelperFunctions.IsPortValid(port))
                {
                    break;
                }

                this.CalKitDataIn(cal, calPort, port);
            }

            this.CheckAndSetThruCalKit(cal);
        }

        /// <summary>
        /// Method to setup the through/recip calkit.
        /// </summary>
        /// <param name="cal">CalKit specified</param>
        public virtual void SetupThruCalKit(Rendalor.Calibration.BaseCal cal)
        {
            // Always reads the S12 model, whatever PortSelection holds, and writes its length,
            // reference frequency, impedance and line loss under PortSelection; the dictionary
            // indexer throws if there is no S12 entry. Nothing is written when the cal type needs
            // no thru or reciprocal standard.
            if (RFCalibratorHelper.RequireThruRecip(this.CalType))
            {
                cal.CalKitDataIn(StdType.Thru, StdParam.Length, this.PortSelection, this.TransmissionPorts[TransmissionPort.S12].Length);
                cal.CalKitDataIn(StdType.Thru, StdParam.RefFreq, this.PortSelection, this.TransmissionPorts[TransmissionPort.S12].RefFrequency);
                cal.CalKitDataIn(StdType.Thru, StdParam.Z0, this.PortSelection, this.TransmissionPorts[TransmissionPort.S12].Impedance);
                cal.CalKitDataIn(StdType.Thru, StdParam.LineLoss, this.PortSelection, this.TransmissionPorts[TransmissionPort.S12].LineLoss);
            }
        }

        /// <summary>
        /// Method to setup the through/recip calkit.
        /// </summary>
        /// <param name="cal">CalKit specified</param>
        /// <param name="portSelection">port selection</param>
        /// <param name="thruPort">thru transmission port</param>
        public virtual void SetupThruCalKit(Rendalor.Calibration.BaseCal cal, CalPort portSelection, TransmissionPort thruPort)
        {
            // Writes the same four thru parameters, but takes them from the thruPort model and
            // writes them under portSelection. CheckAndSetThruCalKit and the thru-update passes
            // use this form.
            if (RFCalibratorHelper.RequireThruRecip(this.CalType))
            {
                cal.CalKitDataIn(StdType.Thru, StdParam.Length, portSelection, this.TransmissionPorts[thruPort].Length);
                cal.CalKitDataIn(StdType.Thru, StdParam.RefFreq, portSelection, this.TransmissionPorts[thruPort].RefFrequency);
                cal.CalKitDataIn(StdType.Thru, StdParam.Z0, portSelection, this.TransmissionPorts[thruPort].Impedance);
                cal.CalKitDataIn(StdType.Thru, StdParam.LineLoss, portSelection, this.TransmissionPorts[thruPort].LineLoss);
            }
        }

        /// <summary>
        /// Method to setup 2port calkit
        /// </summary>
        /// <param name="cal">base cal</param>
        public virtual void SetupTwoPortCalKit(Rendalor.Calibration.BaseCal cal)
        {
            // Kit data is loaded for both ports of the first two-port subset; the second subset
            // adds its two ports only when marked used. portX and portY start from the shared
            // object's values and are passed by ref so the helper can set them from each subset's
            // selection. Thru data for the included ports follows.
            ITwoPortCalSubSet subset = this.CommonRFStructures.TwoPortSubSets[CalNum.First];
            PortNumberEnum portX = this.CommonRFStructures.PortX;
            PortNumberEnum portY = this.CommonRFStructures.PortY;

            HelperFunctions.GetPortEnumPairFromTransmissionPort(ref portX, ref portY, subset.PortSelection);
            this.CalKitDataIn(cal, HelperFunctions.ConvertPortNumToCalPort(portX), portX);
            this.CalKitDataIn(cal, HelperFunctions.ConvertPortNumToCalPort(portY), portY);

            subset = this.CommonRFStructures.TwoPortSubSets[CalNum.Second];

            if (subset.IsUsed)
            {
                HelperFunctions.GetPortEnumPairFromTransmissionPort(ref portX, ref portY, subset.PortSelection);
                this.CalKitDataIn(cal, HelperFunctions.ConvertPortNumToCalPort(portX), portX);
                this.CalKitDataIn(cal, HelperFunctions.ConvertPortNumToCalPort(portY), portY);
            }

            this.CheckAndSetThruCalKit(cal);
        }

        /// <summary>
        /// Method to setup TFR cal
        /// </summary>
        /// <param name="cal">base cal</param>
        public virtual void SetupTwoPortTFR(Rendalor.Calibration.BaseCal cal)
        {
            // Only thru data is written; no per-port reflection kit data is loaded here.
            this.CheckAndSetThruCalKit(cal);
        }

        /// <summary>
        /// Method to clear measurement row out
        /// </summary>
        public virtual void ClearMeasurementCompletedTable()
        {
            // A null table makes this a no-op. Entries are kept and only each per-port IsDone flag
            // is cleared, so the thru-update passes find nothing marked done afterwards.
            if (this.MeasurementsCompleted != null)
            {
                foreach (KeyValuePair<CalMeasurementType, ICalMeasurementCollection> table in this.MeasurementsCompleted)
                {
                    foreach (KeyValuePair<CalPort, ICalMeasurement> port in table.Value.Measurement)
                    {
                        port.Value.IsDone = false;
                    }
                }
            }
        }
    }
}
