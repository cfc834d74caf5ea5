/*
 * Runs a receiver calibration for one channel and applies the resulting per-port coefficients to
 * trace data during post-processing. A calibration starts in PerformCal, which saves the channel's
 * sweep, power and trace setup, reshapes Trace1 into a receiver ratio, starts the selected RcvrCal
 * and then enters InRcvrCalState, which restarts the sweep and subscribes to the sweep-restart
 * event. The restart handler switches to counting end-of-sweep events; when enough have arrived
 * DoneDataCollection is set, and the next PerformProcessing turns Trace1's data into coefficients,
 * leaves the cal state (restoring the saved setup) and signals CalCompleteAutoEvent. In the Idle
 * or NormalMeasurement system state, PerformProcessing instead divides or multiplies qualifying
 * traces by each port's user or factory coefficients. The port cals can also be written to and
 * read from an XML file, and five selection fields round-trip through binary serialization.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using CenterSpace.NMath.Core;

using VallaLio.Impl.ActionClass;

using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using ObneTec.VNAException;

namespace VallaLio.Impl.PostProcessing
{
	/// <summary>
	/// Serialized through ISerializable, so only the receiver selection, driving port, port
	/// collection and apply flag are in the stream; everything saved for restoring the display
	/// exists only in memory.
	/// </summary>
	[Serializable]
	internal class RcvrCalModule : PostProcessingControlBase, 
                                   IRcvrCalModule, System.Runtime.Serialization.ISerializable
       {

		#region ==============> Constructor

		/// <summary>
		/// The display snapshot is allocated once here and refilled by every SaveDisplaySetup;
		/// RecoverDisplaySetup reads it back.
		/// </summary>
		public RcvrCalModule(IIActionClass action) : 
			       base(action)
		{
			this.displaySetup = 
                new TraceColDisplaySetup(TraceEnum.Trace12);
		}

        #endregion

		#region ==============> Member Variables

        /// <summary>
        /// Selects Test or Reference receiver; ActiveRcvrCal and GetAppropriateNumerator branch on
        /// it.
        /// </summary>
        private MeasChannelEnum receiverType;
        /// <summary>
        /// Port whose source drives the cal sweep; it also picks Trace1's denominator (A2 for
        /// Port2, A1 otherwise) and which port's power settings are saved and restored.
        /// </summary>
        private MTEnum.PortNumberEnum drivingPort;
        /// <summary>
        /// Receiver port under calibration; Port2 by default, the same value SetToDefault writes.
        /// </summary>
        private PortNumberEnum receiverPort = PortNumberEnum.Port2;
        /// <summary>
        /// Per-port pair of Test and Reference receiver cals, indexed by PortNumberEnum; it must be
        /// attached through RcvrCalCoeffPorts before cal, processing or file methods run.
        /// </summary>
        private IRcvrCalPortCollection receiverCalPorts;

        /// <summary>
        /// True from the end of a successful PerformCal until PerformProcessing completes the cal;
        /// written only through InRcvrCalState so its hold, sweep and front-panel side effects stay
        /// paired.
        /// </summary>
        private bool inRcvrCalState = false;
        private MTEnum.HoldFunctionEnum holdState;
        /// <summary>
        /// Guards RecoverDisplaySetup, which restores only when SaveDisplaySetup reached its last
        /// line.
        /// </summary>
        private bool setupAlreadySave = false;
        private IITraceColDisplaySetup displaySetup;

        private bool savedAveragingFlag;
        /// <summary>
        /// Values without a suffix belong to the driving port, those ending in R to the receiver
        /// port; which ones are filled depends on the sweep type at save time.
        /// </summary>
        private float savedSinglePowerVal, savedStartPower, savedStopPower;
        private float savedSinglePowerValR, savedStartPowerR, savedStopPowerR;
        private SweepTypeEnum savedSweepType;
        /// <summary>
        /// savedCwMode holds the frequency CW flag for Auto and CW sweeps but the driving port's
        /// single-power flag for power sweeps; savedCwModeF holds the frequency CW flag in a power
        /// sweep.
        /// </summary>
        private bool savedCwMode, savedCwModeR, savedCwModeF;
        private AveragingTypeEnum savedAveragingType;
        private int savedAveragingFactor = 1;
        /// <summary>
        /// Point count of the sweep in use at save time; PerformProcessing computes this many
        /// coefficients for sweeps other than a power sweep. The 201 default stands until the first
        /// save.
        /// </summary>
        private int savedNumPoints = 201;
        /// <summary>
        /// Frequency-sweep point count captured in power-sweep mode; it sets how many sweeps a
        /// power-sweep cal collects and is written back to FrequencySweep.NumPoints on recovery.
        /// </summary>
        private int savedDisplayNumPoints = 201;
        private double savedIFBW = 100.0;

        /// <summary>
        /// Copy of the active cal made by SaveDisplaySetup when that cal already has data.
        /// </summary>
        private IRcvrCal tempRcvrCalSaved;

        /// <summary>
        /// Segment on-states and range captured before SaveDisplaySetup turns on every segment at
        /// full range; RecoverSegmentedSweep writes them back.
        /// </summary>
        private IISegSweepSetup segSetup;

        /// <summary>
        /// When true, CheckIfNeedToApplyRcvrCal also lets coefficients reach S-parameter responses;
        /// part of the serialized state.
        /// </summary>
        private bool applyRcvrCalToSparam = false;
 
        /// <summary>
        /// TR calibrator status before the cal, needed because InitializeSetupBeforeCal switches TR
        /// correction off for power sweeps.
        /// </summary>
        private bool savedCalStatus = false;

        private float savedSourcePower;

        /// <summary>
        /// Source-power coupling flag for power sweeps; it also decides in RecoverDisplaySetup
        /// whether receiver-port start and stop powers are written back.
        /// </summary>
        private bool savedIsCouple = false;

        /// <summary>
        /// Status-message suppression in force before PerformCal turned it on; RecoverDisplaySetup
        /// writes it back.
        /// </summary>
        private bool savedSuppressSystemMsg;

        /// <summary>
        /// Created unsignaled; PerformCal resets it and SetCalCompleteEvent signals it when a cal
        /// finishes or fails, so callers can block on CalCompleteAutoEvent.
        /// </summary>
        private ManualResetEvent calCompleteEvent = new ManualResetEvent(false);

        /// <summary>
        /// End-of-sweep events counted since InitializeSetupBeforeCal; during a power sweep it is
        /// also the point index handed to ProcessRcvrForMFGC.
        /// </summary>
        private int sweepCount = 0;
        /// <summary>
        /// Sweeps to collect before DoneDataCollection is set: 1, or the saved frequency point
        /// count for a power sweep.
        /// </summary>
        private int sweepCountNeeded = 1;
		#endregion 

		#region ==============> Public Events

		/// <summary>
		/// Each change event carries the new value, the channel number and the application name.
		/// </summary>
		public event EventHandler<ThreeParamEventArgs<MeasChannelEnum>> ReceiverTypeChangedEvent;

		public event EventHandler<ThreeParamEventArgs<PortNumberEnum>> ReceiverPortChangedEvent; 

		public event EventHandler<ThreeParamEventArgs<PortNumberEnum>> DrivingPortChangedEvent; 

		public event EventHandler<ThreeParamEventArgs<bool>> ApplyRcvrToSparamChangedEvent; 

		/// <summary>
		/// Raised by InformClientToUpdateIsApply with null event args.
		/// </summary>
		public event EventHandler UpdateRcvrCalApplyEvent;

		#endregion 

        #region ==============> Serialization

        /// <summary>
        /// Reads back exactly the five keys GetObjectData writes; a key renamed on one side makes
        /// deserialization throw, which is logged and rethrown. Fields not in the stream keep their
        /// declared initial values.
        /// </summary>
        private RcvrCalModule(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) 
        {
            try
            {
                this.receiverType = (MeasChannelEnum)info.GetValue("MeasChannel", typeof(MeasChannelEnum));
                this.drivingPort = (MTEnum.PortNumberEnum)info.GetValue("DrivingPort", typeof(MTEnum.PortNumberEnum));
                this.receiverPort = (PortNumberEnum)info.GetValue("ReceiverPort", typeof(PortNumberEnum));
                this.receiverCalPorts = (IRcvrCalPortCollection)info.GetValue("RcvrCalPorts", typeof(IRcvrCalPortCollection));
                this.applyRcvrCalToSparam = info.GetBoolean("ApplyRcvrToSparam");
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of RcvrCalModule.", e);
                throw e;
            }
        }

        /// <summary>
        /// Writes the five persisted values under fixed key names; the port collection is added as
        /// an object and serialized with this module.
        /// </summary>
        void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                info.AddValue("MeasChannel", this.receiverType);
                info.AddValue("DrivingPort", this.drivingPort);
                info.AddValue("ReceiverPort", this.receiverPort);
                info.AddValue("RcvrCalPorts", this.receiverCalPorts);
                info.AddValue("ApplyRcvrToSparam", this.applyRcvrCalToSparam);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of RcvrCalModule.", e);
                throw e;
            }
        }

        /// <summary>
        /// Copies the selection and apply flag from another module, then each port's Test and
        /// Reference coefficients. The loop uses enum values as collection indices from Count-1
        /// down to Port1, so the other module must have at least as many ports.
        /// </summary>
        internal void InitializeFromClone(IRcvrCalModule clone)
        {
            this.drivingPort = clone.DrivingPortSelected;
            this.receiverPort = clone.ReceiverPortSelected;
            this.receiverType = clone.ReceiverTypeSelected;
            this.applyRcvrCalToSparam = clone.ApplyRcvrToSparam;

            for (PortNumberEnum i = (PortNumberEnum)(receiverCalPorts.Count - 1); i >= PortNumberEnum.Port1; i--)
            {
                ((RcvrCal)receiverCalPorts[i].TestRcvrCal).InitializeFromClone(clone.RcvrCalCoeffPorts[i].TestRcvrCal);
                ((RcvrCal)receiverCalPorts[i].RefRcvrCal).InitializeFromClone(clone.RcvrCalCoeffPorts[i].RefRcvrCal);
            }
        }

        /// <summary>
        /// Returns to Port1 driving, Port2 receiving, Test receiver and apply off, then resets
        /// every port's cals; fields are written directly, so no change events are raised.
        /// </summary>
        internal void SetToDefault()
        {
            this.applyRcvrCalToSparam = false;
            this.drivingPort = PortNumberEnum.Port1;
            this.receiverPort = PortNumberEnum.Port2;
            this.receiverType = MeasChannelEnum.Test;

            foreach (IRcvrCalPort port in this.RcvrCalCoeffPorts)
            {
                ((RcvrCal)port.RefRcvrCal).SetToDefault();
                ((RcvrCal)port.TestRcvrCal).SetToDefault();
            }
        }

        /// <summary>
        /// Persists this module to a binary store named from the channel number plus "RCVRCal",
        /// only on the FPI model, under ChannelComponents.ChannelSynObject. Failures are logged and
        /// not thrown to the caller.
        /// </summary>
        internal void SerializeRcvrCal()
        {
            if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.FPI)
            {
                lock (ChannelComponents.ChannelSynObject)
                {
                    try
                    {
                        if (this.InRcvrCalState == true)
                        {
                            // when in rcvr cal, do not serialize.
                            return;
                        }
                        BinarySerializer<RcvrCalModule> s = new BinarySerializer<RcvrCalModule>(ChanNum.ToString() + "RCVRCal");
                        s.ToStream(this);
                    }
                    catch (Exception e)
                    {
                        MtELWrapper.WriteErrorToEventLog("Error in serialization of RcvrCal.", e);
                    }
                }
            }
        }
        #endregion ==============> Serialization

        #region ==============> Public Property

        /// <summary>
        /// PerformCal resets this event and SetCalCompleteEvent sets it, so a caller should wait on
        /// it only after PerformRcvrCal has returned; waiting earlier can see the signal left by
        /// the previous cal.
        /// </summary>
        public ManualResetEvent CalCompleteAutoEvent
        {
            get { return calCompleteEvent; }
            internal set { calCompleteEvent = value; }
        }

        /// <summary>
        /// The flag is stored before ApplyRcvrToSparamChangedEvent is raised; an exception from a
        /// handler is logged, not thrown, and the new value stays.
        /// </summary>
        public bool ApplyRcvrToSparam
        {
            get { return this.applyRcvrCalToSparam; }
            set
            {
                try
                {
                    this.applyRcvrCalToSparam = value;
                    if (ApplyRcvrToSparamChangedEvent != null)
                    {
                        this.ApplyRcvrToSparamChangedEvent(this,
                            new ThreeParamEventArgs<bool>(value, this.ChanNum, this.AppName));
                    }
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in changing ApplyRcvrToSparam.", e);
                }
            }
        }

        /// <summary>
        /// Lets clients refresh their apply state; nothing happens when no handler is attached.
        /// </summary>
        internal void InformClientToUpdateIsApply()
        {
            if (this.UpdateRcvrCalApplyEvent != null)
            {
                this.UpdateRcvrCalApplyEvent(this, null);
            }
        }

        internal IISegSweepSetup SegSetup
        {
            get { return this.segSetup; }
            set { this.segSetup = value; }
        }

        /// <summary>
        /// The change event is raised in finally, so it fires after every set, carrying the stored
        /// value; no validation happens here.
        /// </summary>
        public MeasChannelEnum ReceiverTypeSelected
        {
            set
            {
                try
                {
                    this.receiverType = value;
                }
                catch (VNAArgumentException vnaE)
                {
                    throw vnaE;
                }
                finally
                {
                    if (this.ReceiverTypeChangedEvent != null)
                    {
                        this.ReceiverTypeChangedEvent(this,
                            new ThreeParamEventArgs<MeasChannelEnum>(this.receiverType, ChanNum, AppName));
                    }
                }
            }
            get
            {
                return this.receiverType;
            }
        }

        /// <summary>
        /// Cal that a new measurement fills and PerformProcessing writes: the Test cal when the
        /// receiver type is Test, the Reference cal for any other type, always on the current
        /// receiver port.
        /// </summary>
        public IRcvrCal ActiveRcvrCal
        {
            get
            {
                if (this.receiverType == MeasChannelEnum.Test)
                {
                    return this.receiverCalPorts[this.receiverPort].TestRcvrCal;
                }
                else
                {
                    return this.receiverCalPorts[this.receiverPort].RefRcvrCal;
                }
            }
        }

        /// <summary>
        /// As with ReceiverTypeSelected, the change event fires in finally after every set.
        /// </summary>
        public PortNumberEnum ReceiverPortSelected
        {
            set
            {
                try
                {
                    this.receiverPort = value;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in ReceiverPortSelected.", e);
                }
                finally
                {
                    if (this.ReceiverPortChangedEvent != null)
                    {
                        this.ReceiverPortChangedEvent(this, new ThreeParamEventArgs<PortNumberEnum>(
                                                                this.receiverPort, this.ChanNum, this.AppName));
                    }
                }
            }
            get
            {
                return this.receiverPort;
            }
        }

        /// <summary>
        /// Driving-port changes also raise their event in finally; PerformCal writes the field
        /// directly, so starting a cal with new ports raises none of these events.
        /// </summary>
        public MTEnum.PortNumberEnum DrivingPortSelected
        {
            get { return this.drivingPort; }
            set
            {
                try
                {
                    this.drivingPort = value;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in DrivingPortSelected.", e);
                }
                finally
                {
                    if (this.DrivingPortChangedEvent != null)
                    {
                        this.DrivingPortChangedEvent(this, new ThreeParamEventArgs<MTEnum.PortNumberEnum>(
                                                                this.drivingPort, this.ChanNum, this.AppName));
                    }
                }
            }
        }

        public IRcvrCalPortCollection RcvrCalCoeffPorts
        {
            get { return this.receiverCalPorts; }
            internal set { this.receiverCalPorts = value; }
        }

        /// <summary>
        /// Shared receiver frequency list of the channel; PerformProcessing copies entries from it
        /// into each new cal's frequency list.
        /// </summary>
        public List<double> RcvrFreqList
        {
            get { return ChannelComponents.RcvrFrequencyList; }
        }

        #endregion 

        #region ==============> Cal File Member Functions

        /// <summary>
        /// Maps a port to its single reference receiver: Port1→A, Port2→B, Port3→C, Port4→D; any
        /// other value gives A.
        /// </summary>
        private ParamDefEnum GetAppropriateNumeratorRef(PortNumberEnum rcvrPort)
        {
            ParamDefEnum retVal = ParamDefEnum.A;

            switch (rcvrPort)
            {
                case PortNumberEnum.Port1:
                    retVal = ParamDefEnum.A;
                    break;

                case PortNumberEnum.Port2:
                    retVal = ParamDefEnum.B;
                    break;

                case PortNumberEnum.Port3:
                    retVal = ParamDefEnum.C;
                    break;

                case PortNumberEnum.Port4:
                    retVal = ParamDefEnum.D;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Maps a port to the ratio read on its test receiver, for example Port3→C2OverB2; unlisted
        /// values give B2OverA2. GetAppropriateRcvrPort inverts both this mapping and the reference
        /// one.
        /// </summary>
        private ParamDefEnum GetAppropriateNumeratorTest(PortNumberEnum rcvrPort)
        {
            ParamDefEnum retVal = ParamDefEnum.B2OverA2;

            switch (rcvrPort)
            {
                case PortNumberEnum.Port1:
                    retVal = ParamDefEnum.A2OverB2;
                    break;

                case PortNumberEnum.Port2:
                    retVal = ParamDefEnum.B2OverA2;
                    break;

                case PortNumberEnum.Port3:
                    retVal = ParamDefEnum.C2OverB2;
                    break;

                case PortNumberEnum.Port4:
                    retVal = ParamDefEnum.D2OverB2;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// A receiver type that is neither Reference nor Test falls back to B2OverA2.
        /// </summary>
        private ParamDefEnum GetAppropriateNumerator(PortNumberEnum rcvrPort, MeasChannelEnum receiverType)
        {
            ParamDefEnum retVal = ParamDefEnum.B2OverA2;

            if (receiverType == MeasChannelEnum.Reference)
            {
                retVal = this.GetAppropriateNumeratorRef(rcvrPort);
            }
            else if (receiverType == MeasChannelEnum.Test)
            {
                retVal = this.GetAppropriateNumeratorTest(rcvrPort);
            }

            return retVal;
        }

        /// <summary>
        /// Must run after SaveDisplaySetup, because the power-sweep branches read
        /// savedSinglePowerVal and savedDisplayNumPoints captured there, and RecoverDisplaySetup
        /// later undoes what they change.
        /// </summary>
        private void InitializeSetupBeforeCal(PortNumberEnum rcvrPort, PortNumberEnum drivingPort,
                                                    MeasChannelEnum rcvrType)
        {
            // Counters restart for every cal; only the power-sweep branch below raises the target
            // above one sweep.
            sweepCount = 0;
            sweepCountNeeded = 1;

            // Trace1 is set up as the ratio of the calibrated receiver over the driving port's
            // reference (A1 or A2). PerformProcessing and ProcessRcvrForMFGC read their
            // magnitudes from this trace.
            this.SetUserDefineTrace(TraceEnum.Trace1,
                                    this.drivingPort,
                                    this.GetAppropriateNumerator(rcvrPort, rcvrType),
                                    this.drivingPort == PortNumberEnum.Port2 ? ParamDefEnum.A2 : ParamDefEnum.A1);

            switch (ChannelComponents.ApplicationConfiguration.ActiveSweepType)
            {
                // Auto and CW sweeps have CW mode switched off and committed before the cal sweep
                // starts; RecoverDisplaySetup writes savedCwMode back.
                case SweepTypeEnum.CWSweep:
                case SweepTypeEnum.AutoSweep:
                    if (ChannelComponents.CwMode.IsCwOn)
                    {
                        ChannelComponents.CwMode.IsCwOn = false;
                    }
                    ChannelComponents.ForceCommit();
                    break;
                // TR correction is switched off, the saved single power value becomes the driving
                // port's start power, single power is enabled and the sweep shrinks to 2 points;
                // savedCalStatus and the saved power fields restore all of it.
                case SweepTypeEnum.SinglePowerSweep:
                    if (ChannelComponents.TrCalibrator.CalStatus == true)
                    {
                        ChannelComponents.TrCalibrator.CalStatus = false;
                    }
                    if (this.ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].StartPower != this.savedSinglePowerVal)
                    {
                        this.ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].StartPower = this.savedSinglePowerVal;
                    }
                    if (this.ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].IsSinglePowerOn == false)
                    {
                        this.ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].IsSinglePowerOn = true;
                        ChannelComponents.ForceCommit();
                    }
                    ChannelComponents.LinearPowerSweep.NumPoints = 2;
                    break;

                // Segmented sweeps need nothing here, because SaveDisplaySetup already turned on
                // every defined segment at maximum range.
                case SweepTypeEnum.SegSweep:

                case SweepTypeEnum.SegIndexSweep:
                    break;

                // A power sweep collects one sweep per saved frequency point: with 201 saved
                // points, 201 end-of-sweep events are counted and each is turned into a
                // coefficient by ProcessRcvrForMFGC.
                case SweepTypeEnum.PowerSweep:
                    this.sweepCountNeeded = this.savedDisplayNumPoints;
                    if (ChannelComponents.TrCalibrator.CalStatus == true)
                    {
                        ChannelComponents.TrCalibrator.CalStatus = false;
                    }
                    if (this.ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].StartPower != this.savedSinglePowerVal)
                    {
                        this.ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].StartPower = this.savedSinglePowerVal;
                    }
                    if (this.ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].IsSinglePowerOn == false)
                    {
                        this.ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].IsSinglePowerOn = true;
                        // Commits only this channel, while the other commits in this method pass
                        // no channel.
                        ChannelComponents.ForceCommit(this.ChanNum);
                    }
                    if (ChannelComponents.CwMode.IsCwOn == true)
                    {
                        ChannelComponents.CwMode.IsCwOn = false;
                        ChannelComponents.ForceCommit();
                    }
                    // The power sweep's point count is set to the same saved frequency point count
                    // that sweepCountNeeded uses.
                    ChannelComponents.LinearPowerSweep.NumPoints = this.savedDisplayNumPoints;
                    break;
            }

        }

        private void SetChannelState(ChannelStateEnum state)
        {
            ((Channel)SysCtrl.ChannelCollection[this.ChanNum]).ChannelState = state;
        }

        /// <summary>
        /// Waiters are released first, then the channel leaves CalibratingState for
        /// IntermediateState.
        /// </summary>
        private void SetCalCompleteEvent()
        {
            this.calCompleteEvent.Set();
            this.SetChannelState(ChannelStateEnum.IntermediateState);
        }

        /// <summary>
        /// Returns once the cal has been started; the coefficients arrive later through
        /// PerformProcessing, which signals CalCompleteAutoEvent.
        /// </summary>
        private void PerformCal(MeasChannelEnum rvrType, MTEnum.PortNumberEnum rcvrPort, MTEnum.PortNumberEnum srcPort)
        {
            try
            {
                MtELWrapper.WriteErrorToEventLog("-------starting PerformCal in Rcvr cal.");

                // The event is reset before any checks. Callers waiting on CalCompleteAutoEvent
                // then block until this cal completes or fails, and both failure paths call
                // SetCalCompleteEvent so they are released, except a request refused while a cal
                // runs, which leaves that cal's event and channel state alone.
                this.calCompleteEvent.Reset();

                // Only an idle system may start a cal; this refusal reaches the
                // VNAArgumentException handler while inRcvrCalState is false, so waiters are
                // released.
                if (SysCtrl.SystemState != SystemStateEnum.IdleState)
                {
                    throw new VNAArgumentException(ExceptionEnum.SystemNotReady,
                                                   "Not Allowed in current state - " + SysCtrl.SystemState.ToString(),
                                                   "Not Allowed.");
                }

                if (this.inRcvrCalState == true)
                {
                    throw new VNAArgumentException(ExceptionEnum.SystemNotReady,
                                                   "Not Allowed in current state - please try again later.",
                                                   "Not Allowed.");
                }

                MtELWrapper.WriteErrorToEventLog("-------allow to PerformCal in Rcvr cal.");

                // Status messages stay suppressed for the whole cal; RecoverDisplaySetup writes
                // the previous value back.
                this.savedSuppressSystemMsg = ((SystemControl)SysCtrl).SuppressStatusMessage;
                ((SystemControl)SysCtrl).SuppressStatusMessage = true;

                // The channel stays in CalibratingState until SetCalCompleteEvent runs at
                // completion or failure.
                this.SetChannelState(ChannelStateEnum.CalibratingState);

                // The selection is stored before SaveDisplaySetup, which saves the power settings
                // of these ports for RecoverDisplaySetup to put back on them, and before
                // InitializeSetupBeforeCal, which reads this.drivingPort to build Trace1 and pick
                // power-sweep port settings.
                this.receiverType = rvrType;
                this.receiverPort = rcvrPort;
                this.drivingPort = srcPort;

                // Cleared first so that a SaveDisplaySetup failing partway leaves nothing for
                // RecoverDisplaySetup to restore.
                this.SetupAlreadySave = false;
                this.SaveDisplaySetup();

                MtELWrapper.WriteErrorToEventLog("-------after SaveDisplaySetup() in Rcvr cal.");

                this.InitializeSetupBeforeCal(rcvrPort, drivingPort, rvrType);

                MtELWrapper.WriteErrorToEventLog("-------after InitializeSetupBeforeCal in Rcvr cal.");

                // Starts the selected receiver's cal with this.drivingPort; a type other than Test
                // starts the Reference cal, the same choice ActiveRcvrCal makes.
                if (rvrType == MeasChannelEnum.Test)
                {
                    ((RcvrCal)receiverCalPorts[rcvrPort].TestRcvrCal).Perform(this.drivingPort);
                }
                else
                {
                    ((RcvrCal)receiverCalPorts[rcvrPort].RefRcvrCal).Perform(this.drivingPort);
                }

                // Set last: entering the cal state restarts the sweep and starts listening for
                // sweep events, and the catch blocks rely on inRcvrCalState still being false to
                // know no cal is running.
                this.InRcvrCalState = true;
            }
            catch (VNAArgumentException e)
            {
                if (this.inRcvrCalState == false)
                {
                    // A failure after the setup was saved puts it back, as the end of a cal does.
                    if (this.SetupAlreadySave == true)
                    {
                        this.RecoverDisplaySetup();
                    }
                    this.SetCalCompleteEvent();
                }
                MtELWrapper.WriteErrorToEventLog("VNA exception thrown in performing rcvr cal.", e);
                throw e;
            }
            catch (Exception e)
            {
                // Any other failure recovers and signals unconditionally; RecoverDisplaySetup
                // itself skips the restore when SetupAlreadySave is false.
                this.RecoverDisplaySetup();
                this.SetCalCompleteEvent();
                MtELWrapper.WriteErrorToEventLog("Exception caught in performing rcvr cal.", e);
                throw;
            }
            MtELWrapper.WriteErrorToEventLog("-------returning from PerformCal in Rcvr cal. Starting cal");
        }

        /// <summary>
        /// Starts a cal with the current receiver type, receiver port and driving port.
        /// </summary>
        public void PerformRcvrCal()
        {
            try
            {
                this.PerformCal(this.receiverType, this.receiverPort, this.drivingPort);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Starts a cal with an explicit selection, which PerformCal stores as the current one.
        /// </summary>
        public void PerformRcvrCal(MeasChannelEnum rvrType, MTEnum.PortNumberEnum rcvrPort, MTEnum.PortNumberEnum srcPort)
        {
            try
            {
                this.PerformCal(rvrType, rcvrPort, srcPort);
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Inverse of the two numerator mappings: A or A2OverB2→Port1, B or B2OverA2→Port2, C or
        /// C2OverB2→Port3, D or D2OverB2→Port4; any other parameter gives Port1.
        /// </summary>
        internal PortNumberEnum GetAppropriateRcvrPort(ParamDefEnum param)
        {
            PortNumberEnum retVal = PortNumberEnum.Port1;

            switch (param)
            {
                case ParamDefEnum.A:
                case ParamDefEnum.A2OverB2:
                    retVal = PortNumberEnum.Port1;
                    break;

                case ParamDefEnum.B:
                case ParamDefEnum.B2OverA2:
                    retVal = PortNumberEnum.Port2;
                    break;

                case ParamDefEnum.C:
                case ParamDefEnum.C2OverB2:
                    retVal = PortNumberEnum.Port3;
                    break;

                case ParamDefEnum.D:
                case ParamDefEnum.D2OverB2:
                    retVal = PortNumberEnum.Port4;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Does nothing while a cal runs. Otherwise each port's Reference and Test cal is
        /// interpolated when it has its own data or a factory cal exists; exceptions are logged,
        /// not thrown.
        /// </summary>
        internal void InterpolateRcvrCalDueToFreqChange()
        {
            try
            {
                if (this.InRcvrCalState == false)
                {
                    bool isFac = SysCtrl.FactoryCal.RcvrCalModule.CalExist;
                    foreach (IRcvrCalPort r in this.RcvrCalCoeffPorts)
                    {
                        if (r.RefRcvrCal.IsCalExist || isFac)
                        {
                            ((RcvrCal)r.RefRcvrCal).InterpolatedFlatnessCal();
                        }

                        if (r.TestRcvrCal.IsCalExist || isFac)
                        {
                            ((RcvrCal)r.TestRcvrCal).InterpolatedFlatnessCal();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InterpolateRcvrCalDueToFreqChange.", e);
            }
        }

        /// <summary>
        /// Decides whether a trace receives receiver coefficients; Magnitude and Phase responses
        /// never do, whatever the other settings.
        /// </summary>
        private bool CheckIfNeedToApplyRcvrCal(ITrace traceItem)
        {
            bool retVal = false;
            ResponseEnum respEnum = traceItem.Response.ParamName;

            if (respEnum == ResponseEnum.Magnitude || respEnum == ResponseEnum.Phase)
            {
                return false;
            }

            // With S-param application on and TR cal or the trace's MFGC active, only OrigCJ1,
            // OrigCJ1Inv, OrigCJ2 and OrigCJ2Inv can qualify, each when the mask passes AllOn with
            // 17, 18, 33 or 34 respectively.
            if (this.ApplyRcvrToSparam == true)
            {
                if (ChannelComponents.TrCalibrator.CalStatus == true
                    || (traceItem.MFGC != null && traceItem.MFGC.IsOn == true))
                {
                    // The S-parameters needed by TR cal and by the trace's MFGC are OR-ed into one
                    // mask; a mask of 0 rejects the trace.
                    ushort sParam = ResponseHelper.DetermineSParamNeededInTR(ChannelComponents.TrCalibrator);
                    sParam |= ResponseHelper.DetermineSParamNeededInMFGC(traceItem.MFGC);

                    if (sParam != 0)
                    {
                        ResponseTableBitField field = new ResponseTableBitField(sParam);
                        if (field.AllOn(17)
                          && respEnum == ResponseEnum.OrigCJ1)
                        {
                            retVal = true;
                        }
                        if (field.AllOn(18)
                          && respEnum == ResponseEnum.OrigCJ1Inv)
                        {
                            retVal = true;
                        }
                        if (field.AllOn(33)
                          && respEnum == ResponseEnum.OrigCJ2)
                        {
                            retVal = true;
                        }
                        if (field.AllOn(34)
                          && respEnum == ResponseEnum.OrigCJ2Inv)
                        {
                            retVal = true;
                        }
                    }
                }
                else
                {
                    // With S-param application on but neither TR cal nor MFGC active, any
                    // displayed trace qualifies.
                    if (traceItem.IsDisplay)
                    {
                        retVal = true;
                    }
                }
            }
            else
            {
                // With S-param application off, only displayed ScalarRatio traces qualify, and
                // none while the TR calibrator is in its RF cal state.
                if (!traceItem.IsDisplay || ChannelComponents.TrCalibrator.InRFCalState)
                {
                    retVal = false;
                }
                else
                {
                    if (traceItem.Response.ParamName == ResponseEnum.ScalarRatio)
                    {
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        private void ProcessRcvrForMFGC(int cnt)
        {
            // During a power sweep this runs once per end-of-sweep event, with cnt as the point
            // index. Only buffer point 0 of Trace1 is read, because each sweep holds one power
            // step. The cnt bound stops writes past the points the receiver cal keeps (one, at the
            // power sweep's frequency), so the sweeps beyond them are only counted.
            if (this.InRcvrCalState == true && cnt < this.ActiveRcvrCal.CalNumFreq)
            {
                float effPower;

                // The driving port's effective start power for this step is recorded at point cnt
                // and then used as pwr below.
                effPower = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[drivingPort].EffStartPower;
                this.ActiveRcvrCal.CalEffPwrUsed[cnt] = effPower;

                float pwr = ((RcvrCal)ActiveRcvrCal).CalEffPwrUsed[cnt];
                float avg = HelperFunctions.CalculateMag(this.TraceCollection[TraceEnum.Trace1].Response.DataBuffer[0]);

                // The magnitude is divided by e^(0.115129·pwr): at pwr 0 it stays unchanged; at
                // pwr 20 the divisor is e^2.30258, about 10, so 0.5 becomes about 0.05. Results at
                // or below 1e-6 are stored as 1e-6, so a stored coefficient is never zero or
                // negative.
                avg = avg / (float)Math.Exp(0.115129 * pwr);
                if (avg > 1.0e-6f)
                {
                    ActiveRcvrCal.CalCoeffList[cnt] = avg;

                }
                else
                {
                    ActiveRcvrCal.CalCoeffList[cnt] = 1.0e-6f;
                }
                ActiveRcvrCal.CalFreqList[cnt] = ChannelComponents.RcvrFrequencyList[cnt];
            }
        }

        /// <summary>
        /// Runs on each post-processing pass. In the cal state it acts only once DoneDataCollection
        /// is set; in Idle or NormalMeasurement it applies coefficients; in any other system state
        /// it does nothing.
        /// </summary>
        public override void PerformProcessing()
        {
            if (this.InRcvrCalState == true)
            {
                 if (this.DoneDataCollection == true)
                {
                    int sweepsAveraged;

                    MtELWrapper.WriteErrorToEventLog("-------in PerformProcessing DonedataCollection Section in Rcvr cal.");

                    // The factory receiver cal (the state its module sets on entry) hands completion
                    // to the factory module, and InRcvrCalState stays set here.
                    if (SysCtrl.SystemState == SystemStateEnum.FactoryRcvrCal)
                    {
                        ((FactoryRcvrCalModule)SysCtrl.FactoryCal.RcvrCalModule).RcvrCalInformCalDone();
                        return;
                    }

                    // Number of coefficients to compute: the saved point count, or the saved
                    // frequency point count for a power sweep, whose coefficients were already
                    // written per sweep so the loop below is skipped.
                    sweepsAveraged = this.savedNumPoints;
                    if (this.savedSweepType == SweepTypeEnum.PowerSweep)
                    {
                        sweepsAveraged = this.savedDisplayNumPoints;
                    }
                    float pwr = 0;
                    bool calFlat = false;

                    // Fills CalEffPwrUsed where the sweep type needs it and sets calFlat for
                    // AutoSweep with CW on, SinglePowerSweep and PowerSweep; those cals are
                    // interpolated onto the frequency list after completion.
                    switch (this.savedSweepType)
                    {
                        case SweepTypeEnum.AutoSweep:
                            if (this.savedCwMode == true)
                            {
                                calFlat = true;
                            }
                            break;

                        // Each segment's effective power fills the points it covers: segments of 3
                        // and 2 points put segment 0's power at indices 0–2 and segment 1's at
                        // 3–4. cntTotal grows once per point, so it always holds the first index
                        // of the next segment.
                        case SweepTypeEnum.SegSweep:
                            pwr = ChannelComponents.LinearSegmentedSweep.FreqBased[0].PowerCollections[drivingPort].EffectivePower;
                            int cntTotal = 0;
                            for (int i = 0; i < this.ChannelComponents.LinearSegmentedSweep.FreqBased.NumSegments; i++)
                            {
                                int cnt2 = this.ChannelComponents.LinearSegmentedSweep.FreqBased[i].NumPoints + cntTotal;
                                float pwr2 = this.ChannelComponents.LinearSegmentedSweep.FreqBased[i].PowerCollections[drivingPort].EffectivePower;

                                for (int j = cntTotal; j < cnt2; j++)
                                {
                                    this.ActiveRcvrCal.CalEffPwrUsed[j] = pwr2;
                                    cntTotal++;
                                }
                            }
                            break;

                        // A single power sweep yields one coefficient, at index 0, from the
                        // driving port's effective single power.
                        case SweepTypeEnum.SinglePowerSweep:
                            float pwrEff = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[drivingPort].EffSinglePowerValue;
                            sweepsAveraged = 1;
                            for (int j = 0; j < sweepsAveraged; j++)
                            {
                                this.ActiveRcvrCal.CalEffPwrUsed[j] = pwrEff;
                            }
                            calFlat = true;
                            break;

                        case SweepTypeEnum.PowerSweep:
                            calFlat = true;
                            break;
                    }

                    MtELWrapper.WriteErrorToEventLog("-------before for loop starting PerformCal in Rcvr cal.");
                    // Coefficient k comes from Trace1 buffer point k, scaled and floored as in
                    // ProcessRcvrForMFGC, with frequency k of the receiver frequency list; the
                    // buffer and both cal lists must hold at least sweepsAveraged entries.
                    if (this.savedSweepType != SweepTypeEnum.PowerSweep)
                    {
                        for (int k = 0; k < sweepsAveraged; k++)
                        {
                            pwr = ((RcvrCal)ActiveRcvrCal).CalEffPwrUsed[k];
                            float avg = HelperFunctions.CalculateMag(this.TraceCollection[TraceEnum.Trace1].Response.DataBuffer[k]);

                            avg = avg / (float)Math.Exp(0.115129 * pwr);
                            if (avg > 1.0e-6f)
                            {
                                ActiveRcvrCal.CalCoeffList[k] = avg;
                            }
                            else
                            {
                                ActiveRcvrCal.CalCoeffList[k] = 1.0e-6f;
                            }
                            ActiveRcvrCal.CalFreqList[k] = ChannelComponents.RcvrFrequencyList[k];
                        }
                    }

                    // Leaving the cal state restores hold, sweep and display setup and may
                    // re-enable the front panel, all before the cal is marked complete.
                    this.InRcvrCalState = false;

                    ((RcvrCal)this.ActiveRcvrCal).SetCalCompletionStatus(true, DateTime.Now);

                    // Interpolation runs only after InRcvrCalState is false, because
                    // InterpolateRcvrCalDueToFreqChange does nothing during a cal.
                    if (calFlat)
                    {
                        this.InterpolateRcvrCalDueToFreqChange();
                    }

                    // Waiters are released last, once coefficients, completion status and the
                    // restored setup are all in place.
                    SetCalCompleteEvent();

                    MtELWrapper.WriteErrorToEventLog("-------after setting calCompleteEvent in PerformProcessing in Rcvr cal.");
                }

            }
            else if (SysCtrl.SystemState == SystemStateEnum.IdleState || 
                     SysCtrl.SystemState == SystemStateEnum.NormalMeasurement)
            {
                // In a held channel every trace's InOutData is first reloaded from its buffer, so
                // the in-place divisions and multiplications below work on the buffered values.
                this.SetValueIfInHold();

                // Per port, a user cal applied on either receiver sends the port through
                // handleUserRcvrCal; each receiver whose user cal is not applied falls back to the
                // factory cal, so one port can mix user Test and factory Reference correction.
                foreach (IRcvrCalPort r in this.RcvrCalCoeffPorts)
                {
                    if (r.RefRcvrCal.IsApply || r.TestRcvrCal.IsApply)
                    {
                        this.handleUserRcvrCal(r);
                    }

                    if (r.RefRcvrCal.IsApply == false)
                    {
                        this.handleFactoryRcvrCal(r, MeasChannelEnum.Reference);
                    }

                    if (r.TestRcvrCal.IsApply == false)
                    {
                        this.handleFactoryRcvrCal(r, MeasChannelEnum.Test);
                    }
                }
            }
        }

        /// <summary>
        /// Copies Response.DataBuffer into InOutData over StartProcessIndex..StopProcessIndex for
        /// every trace except HardwareParameters, only when the channel is held; exceptions are
        /// logged.
        /// </summary>
        private void SetValueIfInHold()
        {
            try
            {
                if (SysCtrl.ChannelCollection[this.ChanNum].Hold.Function == HoldFunctionEnum.HoldChannel)
                {
                    ITraceCollection traces = this.ActionClass.ChannelComponents.TraceCollection;

                    foreach (Trace t in traces)
                    {
                        if (t.Response.ParamName != ResponseEnum.HardwareParameters)
                        {
                            for (int i = this.StartProcessIndex; i <= this.StopProcessIndex; i++)
                            {
                                t.InOutData[i] = t.Response.DataBuffer[i];
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetValueInHold.", e);
            }
        }

        /// <summary>
        /// Single-trace form of SetValueIfInHold with the same hold and response conditions.
        /// </summary>
        private void SetValueInHold(Trace t)
        {
            try
            {
                if (SysCtrl.ChannelCollection[this.ChanNum].Hold.Function == HoldFunctionEnum.HoldChannel &&
                    t.Response.ParamName != ResponseEnum.HardwareParameters)
                {

                    for (int i = this.StartProcessIndex; i <= this.StopProcessIndex; i++)
                    {
                        t.InOutData[i] = t.Response.DataBuffer[i];
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetValueInHold.", e);
            }
        }

        /// <summary>
        /// For each qualifying trace, the numerator is divided by the matching coefficient and the
        /// denominator multiplied by it, point by point over the processing range. Example: a point
        /// of 4 with a numerator coefficient of 2 becomes 2, and with a denominator coefficient of
        /// 2 becomes 8.
        /// </summary>
        private void handleUserRcvrCal(IRcvrCalPort r)
        {
            float avg = 1.0e-6f;
            try
            {
                foreach (Trace t in this.TraceCollection)
                {
                    if (CheckIfNeedToApplyRcvrCal(t))
                    {
                        ParamDefEnum pd = t.Response.Numerator;
                        // The receiver port comes from the numerator and is also used for the
                        // denominator checks below; a cal applies only when its CalReceiverPort
                        // equals it.
                        PortNumberEnum rp = this.GetAppropriateRcvrPort(pd);

                        // In a power sweep the coefficients are interpolated again before use,
                        // once per qualifying trace.
                        if (ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.PowerSweep)
                        {
                            this.InterpolateRcvrCalDueToFreqChange();
                        }

                        // The int comparisons need A2OverB2..D2OverB2 and A..D each to be a
                        // contiguous run in ParamDefEnum: the first run selects the Test cal, the
                        // second the Reference cal.
                        if ((int)pd <= (int)ParamDefEnum.D2OverB2 && (int)pd >= (int)ParamDefEnum.A2OverB2
                        && r.TestRcvrCal.IsApply && rp == r.TestRcvrCal.CalReceiverPort)
                        {
                            for (int i = this.StartProcessIndex; i <= this.StopProcessIndex; i++)
                            {
                                avg = r.TestRcvrCal.CurrentCoefficientsList[i];
                                t.InOutData[i] = t.InOutData[i] / avg;
                            }
                        }
                        else if ((int)pd <= (int)ParamDefEnum.D && (int)pd >= (int)ParamDefEnum.A
                        && r.RefRcvrCal.IsApply && rp == r.RefRcvrCal.CalReceiverPort)
                        {
                            for (int i = this.StartProcessIndex; i <= this.StopProcessIndex; i++)
                            {
                                avg = r.RefRcvrCal.CurrentCoefficientsList[i];
                                t.InOutData[i] = t.InOutData[i] / avg;
                            }
                        }

                        // The denominator gets the same two range tests, with multiplication
                        // undoing the receiver's effect on the bottom of the ratio.
                        pd = t.Response.Denominator;
                        if ((int)pd <= (int)ParamDefEnum.D2OverB2 && (int)pd >= (int)ParamDefEnum.A2OverB2
                            && r.TestRcvrCal.IsApply && rp == r.TestRcvrCal.CalReceiverPort)
                        {
                            for (int i = this.StartProcessIndex; i <= this.StopProcessIndex; i++)
                            {
                                avg = r.TestRcvrCal.CurrentCoefficientsList[i];
                                t.InOutData[i] = t.InOutData[i] * avg;
                            }
                        }
                        else if ((int)pd <= (int)ParamDefEnum.D && (int)pd >= (int)ParamDefEnum.A
                            && r.RefRcvrCal.IsApply && rp == r.RefRcvrCal.CalReceiverPort)
                        {

                            for (int i = this.StartProcessIndex; i <= this.StopProcessIndex; i++)
                            {
                                avg = r.RefRcvrCal.CurrentCoefficientsList[i];
                                t.InOutData[i] = t.InOutData[i] * avg;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("-----Exception caught in handleUserRcvrCal." + e.Message, e);
            }
        }

        private IFactoryRcvrCalModule FactoryRcvrCalModule
        {
            get { return this.SysCtrl.FactoryCal.RcvrCalModule; }
        }

        /// <summary>
        /// Runs only when a factory cal exists and is applied, for the one receiver type passed in.
        /// Port checks use the factory cal's CalReceiverPort, while the values come from this
        /// port's own cals' CurrentCoefficientsList, which InterpolateRcvrCalDueToFreqChange
        /// interpolates whenever a factory cal exists.
        /// </summary>
        private void handleFactoryRcvrCal(IRcvrCalPort r, MeasChannelEnum rcvrType)
        {
            if (this.FactoryRcvrCalModule.CalExist == true &&
                this.FactoryRcvrCalModule.ApplyCal == true)
            {
                float avg = 1.0e-6f;
                IFactoryRcvrCal ratioTest = null;
                IFactoryRcvrCal ratioRef = null;

                PortNumberEnum rp = ((RcvrCalPort)r).PortNum;
                // Port values index the factory port collection, so a port at or past its count is
                // skipped.
                if ((int)rp >= (int)this.FactoryRcvrCalModule.Ports.Count)
                {
                    return;
                }
                ratioRef = this.FactoryRcvrCalModule.Ports[rp].RefRcvrCal;
                ratioTest = this.FactoryRcvrCalModule.Ports[rp].TestRcvrCal;

                foreach (Trace t in this.TraceCollection)
                {
                    if (CheckIfNeedToApplyRcvrCal(t))
                    {
                        ParamDefEnum pd = t.Response.Numerator;
                        PortNumberEnum rPort = this.GetAppropriateRcvrPort(pd);

                        if (ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.PowerSweep)
                        {
                            this.InterpolateRcvrCalDueToFreqChange();
                        }

                        // The same range tests as handleUserRcvrCal, plus the requested receiver
                        // type, so a Reference call never touches ratio numerators and a Test call
                        // never touches single receivers.
                        if (rcvrType == MeasChannelEnum.Test && (int)pd <= (int)ParamDefEnum.D2OverB2 && (int)pd >= (int)ParamDefEnum.A2OverB2
                            && rPort == ratioTest.CalReceiverPort)
                        {
                            for (int i = this.StartProcessIndex; i <= this.StopProcessIndex; i++)
                            {
                                avg = r.TestRcvrCal.CurrentCoefficientsList[i];
                                t.InOutData[i] = t.InOutData[i] / avg;
                            }
                        }
                        else if ((int)pd <= (int)ParamDefEnum.D && (int)pd >= (int)ParamDefEnum.A
                            && rcvrType == MeasChannelEnum.Reference && rPort == ratioRef.CalReceiverPort)
                        {
                            for (int i = this.StartProcessIndex; i <= this.StopProcessIndex; i++)
                            {
                                avg = r.RefRcvrCal.CurrentCoefficientsList[i];
                                t.InOutData[i] = t.InOutData[i] / avg;
                            }
                        }

                        pd = t.Response.Denominator;
                        if ((int)pd <= (int)ParamDefEnum.D2OverB2 && (int)pd >= (int)ParamDefEnum.A2OverB2
                            && rcvrType == MeasChannelEnum.Test && rPort == ratioTest.CalReceiverPort)
                        {
                            for (int i = this.StartProcessIndex; i <= this.StopProcessIndex; i++)
                            {
                                avg = r.TestRcvrCal.CurrentCoefficientsList[i];
                                t.InOutData[i] = t.InOutData[i] * avg;
                            }
                        }
                        else if ((int)pd <= (int)ParamDefEnum.D && (int)pd >= (int)ParamDefEnum.A
                            && rcvrType == MeasChannelEnum.Reference && rPort == ratioRef.CalReceiverPort)
                        {
                            for (int i = this.StartProcessIndex; i <= this.StopProcessIndex; i++)
                            {
                                avg = r.RefRcvrCal.CurrentCoefficientsList[i];
                                t.InOutData[i] = t.InOutData[i] * avg;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region ==============> In RCVR CAL state, or not ??

        /// <summary>
        /// Entering and leaving the cal state carry side effects on hold, sweep, front panel and
        /// display, so the backing flag is only changed through this setter.
        /// </summary>
        public bool InRcvrCalState
        {
            get { return this.inRcvrCalState; }
            internal set
            {
                // Cleared on both transitions, so a completion flag left from an earlier cal
                // cannot end the next one on its first processing pass.
                this.DoneDataCollection = false;

                if (value == true)
                {
                    // Any hold other than Continue is remembered as HoldChannel and the channel is
                    // switched to continuous sweeping so the cal's sweeps run; leaving the state
                    // puts the remembered hold back.
                    HoldStateBeforeMeasurement = HoldFunctionEnum.ContinueChannel;

                    if (SysCtrl.HoldSetup[ChanNum].Function != HoldFunctionEnum.ContinueChannel)
                    {
                        HoldStateBeforeMeasurement = HoldFunctionEnum.HoldChannel;
                        SysCtrl.HoldSetup[ChanNum].ContinueChannel();
                    }

                    //restart sweep in order to move to rcvrcal state right away.
                    this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.RestartSweep);

                    this.ActionClass.SettingChanges();

                    // Subscribes to the sweep-restart event, whose handler then switches to
                    // counting end-of-sweep events.
                    this.ListenToStart = true;
                    // The front panel stays disabled for the whole cal.
                    SysCtrl.DisableFrontPanel(true);
                    this.inRcvrCalState = true;
                }
                else
                {
                    // The remembered hold is reapplied, and the application committed, only when
                    // it differs from the current one.
                    if (this.HoldStateBeforeMeasurement != SysCtrl.HoldSetup[ChanNum].Function)
                    {
                        switch (HoldStateBeforeMeasurement)
                        {
                            case HoldFunctionEnum.HoldChannel:
                                SysCtrl.HoldSetup[ChanNum].HoldChannel();
                                break;
                            case HoldFunctionEnum.ContinueChannel:
                                SysCtrl.HoldSetup[ChanNum].ContinueChannel();
                                break;
                            case HoldFunctionEnum.SingleSweep:
                                SysCtrl.HoldSetup[ChanNum].SingleSweepHoldChannel();
                                break;
                            default:
                                break;
                        }
                        SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.Commit();
                    }
                    // The saved setup is restored while inRcvrCalState is still true, before the
                    // flag is cleared.
                    this.RecoverDisplaySetup();

                    this.inRcvrCalState = false;
                    // The front panel is re-enabled only when the instrument is not in GPIB
                    // remote.
                    if (SysCtrl.GpibInRemote == false)
                    {
                        SysCtrl.DisableFrontPanel(false);
                    }
                }
            }
        }

        #endregion

        #region ==============> Tempory Function

        /// <summary>
        /// Makes trace num the only displayed trace, in log magnitude, as a ScalarRatio of numer
        /// over denom driven from drivingPort; SaveDisplaySetup must have captured the previous
        /// traces first.
        /// </summary>
        internal void SetUserDefineTrace(TraceEnum num, MTEnum.PortNumberEnum drivingPort, 
                                 ParamDefEnum numer, ParamDefEnum denom)
        {
            this.TraceCollection.NumberOfDisplayTrace = 1;

            this.TraceCollection[(int)num].GraphType = GraphTypeEnum.LogMagnitude;
            this.TraceCollection[num].SetResponse(ResponseEnum.ScalarRatio);
            IResponse resp = this.TraceCollection[(int)num].Response;

            resp.DrivingPort = drivingPort;
            resp.Numerator = numer;
            resp.Denominator = denom;
        }

        #endregion

        #region ==============> Save display setup for display recover purpose

        public bool SetupAlreadySave
        {
            get { return this.setupAlreadySave; }
            set { this.setupAlreadySave = value; }
        }

        private IApplication ThisApp
        {
            get { return SysCtrl.ChannelCollection[ChanNum].CurrentApplication; }
        }

        public IITraceColDisplaySetup DisplaySetup
        {
            get { return this.displaySetup; }
        }

        /// <summary>
        /// Puts back what SaveDisplaySetup captured, by the sweep type saved then, followed by TR
        /// cal status, trace count, each trace's response and graph type, and segment ranges or an
        /// application commit. Suppression and SetupAlreadySave are reset even when nothing was
        /// saved; an exception is logged, so a restore can stop partway.
        /// </summary>
        public void RecoverDisplaySetup()
        {
            try
            {
                if (this.SetupAlreadySave == true)
                {
                    switch (this.savedSweepType)
                    {
                        case SweepTypeEnum.AutoSweep:

                        case SweepTypeEnum.CWSweep:
                            if (this.channelComponents.CwMode.IsCwOn != this.savedCwMode)
                            {
                                this.channelComponents.CwMode.IsCwOn = this.savedCwMode;
                            }
                            break;

                        case SweepTypeEnum.PowerSweep:

                        case SweepTypeEnum.SinglePowerSweep:
                            // Coupling is compared on the power-sweep collection but written on
                            // the frequency sweep's collection, the one SaveDisplaySetup read it
                            // from.
                            if (ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection.IntSrcPowerIsCoupled != this.savedIsCouple)
                            {
                                ChannelComponents.LinearFrequencySweep.PortPowerCollection.CouplePwrItems = this.savedIsCouple;
                            }

                            // Driving- and receiver-port values are written back to
                            // this.drivingPort and this.receiverPort, so those fields must still
                            // hold the ports in use at save time.
                            if (this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].StartPower != this.savedStartPower)
                            {
                                this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].StartPower = this.savedStartPower;
                            }
                            if (this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].StopPower != this.savedStopPower)
                            {
                                this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].StopPower = this.savedStopPower;
                            }
                            this.channelComponents.LinearPowerSweep.NumPoints = this.savedNumPoints;
                            
                            // Receiver-port start and stop powers are written only when source
                            // powers are uncoupled.
                            if (ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection.IntSrcPowerIsCoupled == false)
                            {
                                if (this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].StartPower != this.savedStartPowerR)
                                {
                                    this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].StartPower = this.savedStartPowerR;
                                }
                                if (this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].StopPower != this.savedStopPowerR)
                                {
                                    this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].StopPower = this.savedStopPowerR;
                                }
                            }

                            ((PowerSweepPortPower)this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort]).GeneratePowerList();

                            ((PowerSweepPortPower)this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort]).GeneratePowerList();

                            if (this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].SinglePowerValue != this.savedSinglePowerVal)
                            {
                                this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].SinglePowerValue = this.savedSinglePowerVal;
                            }
                            // In these cases savedCwMode is the driving port's single-power flag,
                            // not a frequency CW state.
                            if (this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].IsSinglePowerOn != this.savedCwMode)
                            {
                                this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].IsSinglePowerOn = this.savedCwMode;
                            }
                            if (this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].SinglePowerValue != this.savedSinglePowerValR)
                            {
                                this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].SinglePowerValue = this.savedSinglePowerValR;
                            }
                            if (this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].IsSinglePowerOn != this.savedCwModeR)
                            {
                                this.channelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].IsSinglePowerOn = this.savedCwModeR;
                            }
                            // Only a power sweep also had frequency CW mode and point count
                            // changed, so only it restores them.
                            if (this.savedSweepType == SweepTypeEnum.PowerSweep)
                            {
                                if (this.channelComponents.CwMode.IsCwOn != this.savedCwModeF)
                                {
                                    this.channelComponents.CwMode.IsCwOn = this.savedCwModeF;
                                }
                                this.channelComponents.FrequencySweep.NumPoints = this.savedDisplayNumPoints;
                            }
                            ChannelComponents.ForceCommit();
                            break;

                        default:
                            break;
                    }

                    // Written back after the sweep restore, undoing the TR correction switch-off
                    // done for power sweeps.
                    if(this.ChannelComponents.TrCalibrator.CalStatus != this.savedCalStatus)
                    {
                        this.ChannelComponents.TrCalibrator.CalStatus = this.savedCalStatus;
                    }

                    this.ThisApp.TraceCollection.NumberOfDisplayTrace = this.DisplaySetup.NumberOfTrace;

                    ITraceCollection traceCol = this.ThisApp.TraceCollection;
                    List<IITraceDisplaySetup> traceColSetup = this.DisplaySetup.Traces;
                    // The trace loop bound must match SaveDisplaySetup's: 11 by default and on
                    // Vesuvius, 3 on ZVAB, inclusive from Trace1.
                    int numTraces = 11;
                    if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.Vesuvius)
                    {
                        numTraces = 11;
                    }
                    else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.ZVAB)
                    {
                        numTraces = 3;
                    }

                    // A trace whose saved setup was active becomes the active trace; if several
                    // were, the last one in the loop wins.
                    for (int i = (int)TraceEnum.Trace1; i <= numTraces; i++)
                    {
                        if (traceColSetup[i].IsActive)
                        {
                            traceCol.ActiveTraceNum = (TraceEnum)i;
                        }

                        traceCol[(int)i].SetResponse(traceColSetup[i].Response.ParamName);
                        if (traceColSetup[i].Response.ParamName == ResponseEnum.ScalarRatio)
                        {
                            traceCol[(int)i].Response.Numerator = traceColSetup[i].Response.Numerator;
                            traceCol[(int)i].Response.Denominator = traceColSetup[i].Response.Denominator;
                            traceCol[(int)i].Response.DrivingPort = traceColSetup[i].Response.DrivingPort;
                        }
                        traceCol[(int)i].GraphType = traceColSetup[i].GraphType;
                    }
                    // Segmented sweeps restore segments and range, which ends in a commit; other
                    // sweeps commit the application directly.
                    if (this.IsInSegSweep() == true)
                    {
                        this.RecoverSegmentedSweep(this.SegSweepType, this.segSetup);
                    }
                    else
                    {
                        SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.Commit();
                    }
 
                }
                ((SystemControl)SysCtrl).SuppressStatusMessage = this.savedSuppressSystemMsg;
                this.SetupAlreadySave = false;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in RecoverDisplaySetup", e);
            }
        }
        /// <summary>
        /// Writes back each segment's on-state where it differs, then the stop value before the
        /// start value, and commits the channel. segSetup must come from a save of the same sweep
        /// kind with at least as many segments as the sweep has now.
        /// </summary>
        public void RecoverSegmentedSweep(SegSweepType type, IISegSweepSetup segSetup)
        {
            if (type == SegSweepType.IndexSweep)
            {
                IIndexBasedSegmentedSweep indxSeg = this.ChannelComponents.LinearSegmentedSweep.IndexBased;
                for (int i = 0; i < (indxSeg as ISegmentedSweep).NumSegments; i++)
                {
                    if (segSetup.Segments[i].IsOn != (indxSeg as ISegmentedSweep).Segments[i].IsOn)
                    {
                        (indxSeg as ISegmentedSweep).Segments[i].IsOn = segSetup.Segments[i].IsOn;
                    }
                }

                if (indxSeg.StopIndex != segSetup.StopIndex)
                {
                    indxSeg.StopIndex = segSetup.StopIndex;
                }
                if (indxSeg.StartIndex != segSetup.StartIndex)
                {
                    indxSeg.StartIndex = segSetup.StartIndex;
                }
            }
            else
            {
                IFreqBasedSegmentedSweep freqSeg = this.ChannelComponents.LinearSegmentedSweep.FreqBased;
                for (int i = 0; i < (freqSeg as ISegmentedSweep).NumSegments; i++)
                {
                    if (segSetup.Segments[i].IsOn != (freqSeg as ISegmentedSweep).Segments[i].IsOn)
                    {
                        (freqSeg as ISegmentedSweep).Segments[i].IsOn = segSetup.Segments[i].IsOn;
                    }
                }

                if (freqSeg.StopFreq != segSetup.StopFreq)
                {
                    freqSeg.StopFreq = segSetup.StopFreq;
                }
                if (freqSeg.StartFreq != segSetup.StartFreq)
                {
                    freqSeg.StartFreq = segSetup.StartFreq;
                }
            }
            ChannelComponents.ForceCommit(ChanNum);
        }

        /// <summary>
        /// Judged by the current application's sweep type: SegSweep or SegIndexSweep.
        /// </summary>
        private bool IsInSegSweep()
        {
            bool retVal = false;

            if (SysCtrl.ChannelCollection[ChanNum].CurrentApplication.SweepType == 
                SweepTypeEnum.SegSweep || SysCtrl.ChannelCollection[ChanNum].CurrentApplication.SweepType == 
                SweepTypeEnum.SegIndexSweep)
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// FreqSweep for SegSweep; any other sweep type, segmented or not, gives IndexSweep, so
        /// callers check IsInSegSweep first.
        /// </summary>
        private SegSweepType SegSweepType
        {
            get
            {
                SegSweepType type = SegSweepType.IndexSweep;
                if (this.ChannelComponents.SysControl.ChannelCollection[this.ChanNum].CurrentApplication.SweepType ==
                    SweepTypeEnum.SegSweep)
                {
                    type = SegSweepType.FreqSweep;
                }
                return type;
            }
        }

        /// <summary>
        /// Captures channel state for RecoverDisplaySetup and must run after drivingPort and
        /// receiverPort are set, since power settings are read per port. SetupAlreadySave becomes
        /// true only at the end; an exception is logged and leaves it false, so nothing is restored
        /// later.
        /// </summary>
        public void SaveDisplaySetup()
        {
            try
            {
                this.savedSweepType = ChannelComponents.ApplicationConfiguration.ActiveSweepType;
                // Cleared so sweep types that record no CW or single-power flag restore false.
                this.savedCwMode = false;
                this.savedCalStatus = ChannelComponents.TrCalibrator.CalStatus;

                switch (this.savedSweepType)
                {
                    case SweepTypeEnum.AutoSweep:

                    case SweepTypeEnum.CWSweep:
                        this.savedNumPoints = ChannelComponents.FrequencySweep.NumPoints;
                        this.savedCwMode = ChannelComponents.CwMode.IsCwOn;
                        break;

                    case SweepTypeEnum.SegSweep:
                        this.savedNumPoints = this.channelComponents.LinearSegmentedSweep.FreqBased.TotalNumPoints;
                        break;

                    case SweepTypeEnum.SegIndexSweep:
                        this.savedNumPoints = this.channelComponents.LinearSegmentedSweep.IndexBased.TotalNumPoints;
                        break;

                    // Single-power and full power sweeps record both ports' start, stop and single
                    // power with the single-power flag, plus the coupling flag and power-sweep
                    // point count.
                    case SweepTypeEnum.SinglePowerSweep:
                        this.savedStartPower = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].StartPower;
                        this.savedStopPower = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].StopPower;
                        this.savedSinglePowerVal = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].SinglePowerValue;
                        this.savedCwMode = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].IsSinglePowerOn;
                        this.savedStartPowerR = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].StartPower;
                        this.savedStopPowerR = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].StopPower;
                        this.savedSinglePowerValR = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].SinglePowerValue;
                        this.savedCwModeR = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].IsSinglePowerOn;
                        this.savedNumPoints = ChannelComponents.LinearPowerSweep.NumPoints;
                        this.savedIsCouple = ChannelComponents.LinearFrequencySweep.PortPowerCollection.CouplePwrItems;
                        break;

                    // A power sweep also records the frequency sweep's point count and CW flag,
                    // both of which InitializeSetupBeforeCal overrides.
                    case SweepTypeEnum.PowerSweep:
                        this.savedNumPoints = this.channelComponents.LinearPowerSweep.NumPoints;
                        this.savedDisplayNumPoints = this.channelComponents.FrequencySweep.NumPoints;
                        this.savedCwModeF = ChannelComponents.CwMode.IsCwOn;
                        this.savedIsCouple = ChannelComponents.LinearFrequencySweep.PortPowerCollection.CouplePwrItems;
                        this.savedSourcePower = ChannelComponents.LinearFrequencySweep.PortPowerCollection[this.drivingPort].SourcePower;
                        this.savedStartPower = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].StartPower;
                        this.savedStopPower = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].StopPower;
                        this.savedSinglePowerVal = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].SinglePowerValue;
                        this.savedCwMode = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.drivingPort].IsSinglePowerOn;
                        this.savedStartPowerR = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].StartPower;
                        this.savedStopPowerR = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].StopPower;
                        this.savedSinglePowerValR = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].SinglePowerValue;
                        this.savedCwModeR = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[this.receiverPort].IsSinglePowerOn;
                        break;
                    default:
                        break;
                }

                this.savedIFBW = ChannelComponents.ApplicationConfiguration.IFBWVal; 
                this.savedAveragingFactor = ChannelComponents.ApplicationConfiguration.Averaging.AveragingFactor; 
                this.savedAveragingFlag = this.channelComponents.ApplicationConfiguration.Averaging.AveragingIsOn; 
                this.savedAveragingType = this.channelComponents.ApplicationConfiguration.Averaging.Type; 

                this.DisplaySetup.TraceLayout = this.ThisApp.SubChannelLayout;
                this.DisplaySetup.NumberOfTrace = this.ThisApp.TraceCollection.NumberOfDisplayTrace;

                ITraceCollection traceCol = this.ThisApp.TraceCollection;
                List<IITraceDisplaySetup> traceColSetup = this.DisplaySetup.Traces;
                int numTraces = 11;

                if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.Vesuvius)
                {
                    numTraces = 11;
                }
                else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.ZVAB)
                {
                    numTraces = 3;
                }

                // Copies each trace's active and display flags, response fields and graph type
                // into the snapshot, over the same range RecoverDisplaySetup restores.
                for (int i = (int)TraceEnum.Trace1; i <= numTraces; i++)
                {
                    traceColSetup[i].IsActive = traceCol[i].IsActive;
                    traceColSetup[i].IsDisplay = traceCol[i].IsDisplay;
                    ((ResponseSetting)traceColSetup[i].Response).ParamName = traceCol[i].Response.ParamName;
                    traceColSetup[i].Response.Denominator = traceCol[i].Response.Denominator;
                    traceColSetup[i].Response.DrivingPort = traceCol[i].Response.DrivingPort;
                    traceColSetup[i].Response.Numerator = traceCol[i].Response.Numerator;

                    traceColSetup[i].GraphType = traceCol[i].GraphType;
                }

                // The active cal is copied only when it already holds data.
                if(this.ActiveRcvrCal.IsCalExist == true)
                {  
                    this.tempRcvrCalSaved = new RcvrCal(this.ActiveRcvrCal.ReceiverType, this.ActiveRcvrCal.CalReceiverPort,
                        this, SysCtrl.RENROTIXModel);
                    ((RcvrCal)this.tempRcvrCalSaved).CopyRcvrCal(this.ActiveRcvrCal);
                }

                // Segmented sweeps are snapshotted first, then every defined segment is turned on
                // at maximum range and committed; RecoverSegmentedSweep reverses this from
                // segSetup.
                if (this.IsInSegSweep() == true)
                {
                    if (this.SegSweepType == SegSweepType.IndexSweep)
                    {
                        this.segSetup = new SegSweepSetup(
                            ChannelComponents.LinearSegmentedSweep.IndexBased.StartIndex,
                            ChannelComponents.LinearSegmentedSweep.IndexBased.StopIndex, (ChannelComponents.LinearSegmentedSweep.IndexBased as ISegmentedSweep).Segments, ChannelComponents);
                        (ChannelComponents.LinearSegmentedSweep.IndexBased as ISegmentedSweep).TurnOnAllDefineSegments();
                        (ChannelComponents.LinearSegmentedSweep.IndexBased as ISegmentedSweep).SetRangeToMax();
                    }
                    else
                    {
                        this.segSetup = new SegSweepSetup(ChannelComponents.LinearSegmentedSweep.FreqBased.StartFreq,
                        ChannelComponents.LinearSegmentedSweep.FreqBased.StopFreq, (ChannelComponents.LinearSegmentedSweep.FreqBased as ISegmentedSweep).Segments, ChannelComponents);
                        (ChannelComponents.LinearSegmentedSweep.FreqBased as ISegmentedSweep).TurnOnAllDefineSegments();
                        (ChannelComponents.LinearSegmentedSweep.FreqBased as ISegmentedSweep).SetRangeToMax();
                    }

                    ChannelComponents.ForceCommit();
                }

                // The trigger object is cast by model: Trigger on ZVAB, TriggerEnhanced otherwise.
                if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.ZVAB)
                {
                    ((Trigger)SysCtrl.Trigger).CheckIfNeedToSetToInternal(false);
                }
                else
                {
                    ((TriggerEnhanced)SysCtrl.Trigger).CheckIfNeedToSetToInternal(false);
                }
                this.SetupAlreadySave = true;

            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SaveDisplaySetup", e);
            }
        }

        /// <summary>
        /// Hold function recorded on entering the cal state and reapplied on leaving it.
        /// </summary>
        public HoldFunctionEnum HoldStateBeforeMeasurement
        {
            get { return this.holdState; }
            set { this.holdState = value; }
        }

        #endregion

        #region ==============> Member Functions used in Post Processing

        /// <summary>
        /// Set by the end-of-sweep handler once enough sweeps are in; read by PerformProcessing and
        /// cleared by InRcvrCalState.
        /// </summary>
        private bool dataCollectionIsDone = false;

        public bool DoneDataCollection
        {
            get { return this.dataCollectionIsDone; }
            set { this.dataCollectionIsDone = value; }
        }

        private IPostProcessingParam ProcessingParam
        {
            get { return ChannelComponents.PostProcessingParam; }
        }

        private bool listenToStartEvent = false;
        /// <summary>
        /// Subscribes or unsubscribes only when the value changes, so the handler is never attached
        /// twice; turning it on also resets the channel's sync with the DSP before subscribing.
        /// </summary>
        public bool ListenToStart
        {
            get { return this.listenToStartEvent; }
            set
            {
                if (value == false)
                {
                    if (this.listenToStartEvent == true)
                    {
                        ProcessingParam.SweepRestartEvent -=
                            new EventHandler(ProcessingParam_SweepRestartEvent);
                    }
                }
                else
                {
                    if (this.listenToStartEvent == false)
                    {
                        this.ActionClass.ResetChannelInSyncWithDSP();
                        ProcessingParam.SweepRestartEvent +=
                            new EventHandler(ProcessingParam_SweepRestartEvent);
                    }
                }
                this.listenToStartEvent = value;
            }
        }

        private bool listenToEndSweepEvent = false;
        /// <summary>
        /// Same change-only subscription, for the final end-of-sweep event.
        /// </summary>
        public bool ListenForEnd
        {
            get { return this.listenToEndSweepEvent; }
            set
            {
                if (value == false)
                {
                    if (this.listenToEndSweepEvent == true)
                    {
                        ProcessingParam.FinalDataEndSweepEvent -=
                            new EventHandler(ProcessingParam_FinalDataEndSweepEvent);
                    }
                }
                else
                {
                    if (this.listenToEndSweepEvent == false)
                    {
                        ProcessingParam.FinalDataEndSweepEvent +=
                            new EventHandler(ProcessingParam_FinalDataEndSweepEvent);
                    }
                }
                this.listenToEndSweepEvent = value;
            }
        }

        /// <summary>
        /// Ignores events while the whole sweep is regenerated. For a power sweep each event
        /// becomes one coefficient at the current count; when the count reaches sweepCountNeeded
        /// (1, or for instance 201) listening stops and DoneDataCollection is set for
        /// PerformProcessing.
        /// </summary>
        private void ProcessingParam_FinalDataEndSweepEvent(object sender, EventArgs e)
        {
            if (this.ActionClass.RegenerateWholeSweep == false)
            {
                if (this.savedSweepType == SweepTypeEnum.PowerSweep)
                {
                    this.ProcessRcvrForMFGC(this.sweepCount);
                }

                this.sweepCount++;
                if (this.sweepCount >= this.sweepCountNeeded)
                {
                    this.ListenForEnd = false;
                    this.DoneDataCollection = true;
                }
            }
        }

        /// <summary>
        /// The first restart after entering the cal state ends restart listening and starts
        /// counting sweep ends, so end events from before the restart are never counted.
        /// </summary>
        private void ProcessingParam_SweepRestartEvent(object sender, EventArgs e)
        {
            this.ListenToStart = false;
            this.ListenForEnd = true;
        }

        /// <summary>
        /// Same counting as ProcessingParam_FinalDataEndSweepEvent.
        /// </summary>
        private void ProcessingParam_ChEndSweepEvent(object sender, EventArgs e)
        {
            if (this.ActionClass.RegenerateWholeSweep == false)
            {
                if (this.savedSweepType == SweepTypeEnum.PowerSweep)
                {
                    this.ProcessRcvrForMFGC(this.sweepCount);
                }
                this.sweepCount++;
                if (this.sweepCount >= this.sweepCountNeeded)
                {
                    this.ListenForEnd = false;
                    this.DoneDataCollection = true;
                }
            }
        }

        #endregion

        #region ==============> Save and Load from file
        /// <summary>
        /// True as soon as any port has a Test or Reference cal with data.
        /// </summary>
        private bool AnyCalExist()
        {
            bool retVal = false;

            foreach (IRcvrCalPort r in this.RcvrCalCoeffPorts)
            {
                if (r.RefRcvrCal.IsCalExist || r.TestRcvrCal.IsCalExist)
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Throws NoCalibrationError when no port has a cal. The finally marks the file read-only
        /// whenever it exists, including after a failed write.
        /// </summary>
        public bool SaveCal(string pathName)
        {
            bool bRet = true;

            try
            {
                if (AnyCalExist() == true)
                {
                    bRet = GenerateFileToSave(pathName);
                }
                else
                {
                    throw new VNASystemException(ExceptionEnum.NoCalibrationError, "Cal does not exists.", "No Calibration.");
                }
            }
            catch (VNASystemException e)
            {
                throw e;
            }
            finally
            {
                SetFileReadOnly(pathName);
            }
            return bRet;
        }

        protected void SetFileReadOnly(string pathName)
        {
            if (System.IO.File.Exists(pathName))
            {
                System.IO.File.SetAttributes(pathName, System.IO.FileAttributes.ReadOnly);
            }
        }

        /// <summary>
        /// Returns false for failures other than VNASystemException, which is rethrown; the writer
        /// is closed either way.
        /// </summary>
        private bool GenerateFileToSave(string pathName)
        {
            bool bRet = true;
            XmlTextWriter w = null;

            try
            {
                w = XMLHelper.CreateXMLFile(pathName);
                WriteContentToFile(w);
                w.WriteEndDocument();

                w.Flush();
            }
            catch (VNASystemException e)
            {
                bRet = false;
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SaveCal.", e);

                bRet = false;
            }
            finally
            {
                if (w != null)
                {
                    w.Close();
                }
            }
            return bRet;
        }

        /// <summary>
        /// Opens the RcvrCal root element with version attributes and leaves it open;
        /// WriteContentToFile closes it after the port elements.
        /// </summary>
        protected bool GenerateHeader(XmlTextWriter w)
        {
            bool bRet = true;

            w.WriteComment("Cal saved on: " + DateTime.Now.ToString());
            if (SysCtrl.IsSimulationMode)
            {
                w.WriteComment("Is in simulation mode.");
            }

            w.WriteStartElement("RcvrCal");
            w.WriteStartAttribute("PC_Version");
            w.WriteValue("2.0.0f1");
            w.WriteEndAttribute();
            w.WriteStartAttribute("DSP_Version");
            w.WriteValue(SysCtrl.Configuration.DSPVersionNumber);
            w.WriteEndAttribute();

            return bRet;
        }

        /// <summary>
        /// Writes one RcvrPort_n element per port that has any cal, Test before Reference. n counts
        /// every port from 1, including skipped ones, so Port3 is always RcvrPort_3 and
        /// ReadCalDetail can map names back.
        /// </summary>
        internal bool WriteContentToFile(XmlTextWriter w)
        {
            GenerateHeader(w);
            int i = 1;
            foreach (IRcvrCalPort r in this.RcvrCalCoeffPorts)
            {
                if (r.TestRcvrCal.IsCalExist || r.RefRcvrCal.IsCalExist)
                {
                    w.WriteStartElement("RcvrPort_" + i.ToString());
                    if (r.TestRcvrCal.IsCalExist)
                    {
                        ((RcvrCal)r.TestRcvrCal).GenerateRcvrFileToSave(w);
                    }

                    if (r.RefRcvrCal.IsCalExist)
                    {
                        ((RcvrCal)r.RefRcvrCal).GenerateRcvrFileToSave(w);
                    }
                    w.WriteEndElement();
                }
                i++;
            }
            w.WriteEndElement();

            return true;
        }

        /// <summary>
        /// Reads children of one RcvrPort_ element until the next end element. Test and Reference
        /// children are read by the matching cal; an out-of-range value fails only that receiver,
        /// is logged, and reading goes on. Any failure makes the result false.
        /// </summary>
        private bool ReadCalPortDetail(XmlTextReader r, PortNumberEnum portNum)
        {
            bool retVal = true;
            string nodeName = "";
            bool endSect = false;

            try
            {
                while (endSect == false)
                {
                    r.Read();
                    XmlNodeType nType = r.NodeType;
                    switch (nType)
                    {
                        case XmlNodeType.Element:
                            nodeName = r.Name;
                            switch (nodeName)
                            {
                                case "Test":
                                    try
                                    {
                                        ((RcvrCal)this.RcvrCalCoeffPorts[portNum].TestRcvrCal).ReadRcvrCalCoeffDetail(r);
                                    }
                                    catch (VNAArgumentOutOfRangeException e)
                                    {
                                        retVal = false;
                                        MtELWrapper.WriteErrorToServiceLog(e.Message + " for Test Rcvr cal.");
                                    }
                                    break;

                                case "Reference":
                                    try
                                    {
                                        ((RcvrCal)this.RcvrCalCoeffPorts[portNum].RefRcvrCal).ReadRcvrCalCoeffDetail(r);
                                    }
                                    catch (VNAArgumentOutOfRangeException e)
                                    {
                                        retVal = false;
                                        MtELWrapper.WriteErrorToServiceLog(e.Message + " for Reference Rcvr cal.");
                                    }
                                    break; ;

                                default:
                                    break;
                            }
                            break;

                        case XmlNodeType.EndElement:
                            endSect = true;
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalPortDetail of RcvrCalModule.cs", e);
            }
            return retVal;
        }

        /// <summary>
        /// Reads elements under RcvrCal until its end element or the end of the stream, which
        /// returns false; a port's own read failures do not change the result.
        /// </summary>
        private bool ReadCalDetail(XmlTextReader r)
        {
            bool retVal = true;
            string nodeName = "";
            bool endSect = false;

            try
            {
                while (endSect == false)
                {
                    if (!r.Read())
                    {
                        retVal = false;
                        break;
                    }
                    XmlNodeType nType = r.NodeType;
                    switch (nType)
                    {
                        case XmlNodeType.Element:
                            nodeName = r.Name;
                            // The port comes from the first of 1, 2, 3, 4 found in the name, Port1
                            // if none: RcvrPort_3 contains neither 1 nor 2, so it maps to Port3.
                            if (nodeName.Contains("RcvrPort_"))
                            {
                                PortNumberEnum portNum=PortNumberEnum.Port1;
                                if (nodeName.Contains("1"))
                                {
                                    portNum = PortNumberEnum.Port1;
                                }
                                else if(nodeName.Contains("2"))
                                {
                                    portNum = PortNumberEnum.Port2;
                                }
                                else if (nodeName.Contains("3"))
                                {
                                    portNum = PortNumberEnum.Port3;
                                }
                                else if (nodeName.Contains("4"))
                                {
                                    portNum = PortNumberEnum.Port4;
                                }
                                this.ReadCalPortDetail(r, portNum);
                            }
                            break;

                        case XmlNodeType.EndElement:
                            endSect = true;
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AlcCal.cs", e);
            }
            return retVal;
        }

        /// <summary>
        /// Reads a file written by SaveCal into this module's port cals, then flags a sweep restart
        /// and forces a commit.
        /// </summary>
        public bool LoadCal(string pathName)
        {
            bool retVal = true;

            try
            {
                using (XmlTextReader r = new XmlTextReader(pathName)) // XmlTextReader
                {
                    // The reader resolves no external resources while parsing.
                    r.XmlResolver = null;

                    // The front panel is disabled while loading. A load that throws enables it
                    // again in the catch below.
                    SysCtrl.DisableFrontPanel(true);

                    // A file without a RcvrCal element leaves the reader at its end, so
                    // ReadCalDetail returns false.
                    r.ReadToFollowing("RcvrCal");
                    retVal = this.ReadCalDetail(r);
                    ActionClass.ActionFlag.SetOn(ActionBitField.Flag.RestartSweep);
                    ChannelComponents.ForceCommit(ChannelEnum.Channel1);

                    SysCtrl.DisableFrontPanel(false);
                }
            }
            catch (VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                // Any other exception is logged, the front panel re-enabled and false returned.
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in LoadCal of RcvrCal.cs", e);
                SysCtrl.DisableFrontPanel(false);
            }
            return retVal;
        }
        #endregion
	}
}
