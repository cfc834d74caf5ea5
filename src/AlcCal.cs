/*
 * Plans, runs, saves and loads ALC calibrations: one offset calibration plus a low-band and a
 * high-band table per port. The entries that plan a run clear the step list, check ports (and
 * sometimes power meter channels) when two ports are involved, queue IAlcSequence steps (an offset
 * step first when one is needed, band table steps, sometimes a connection change pause), attach
 * DisplayInfoUtil handlers and start the first step through HardwareController.Perform.
 * SetCalCompletStatus receives each step's result, logs it through PrevSequence, and then starts
 * the next step, waits for ContinueNextStep at a pause, or ends the run and detaches the handlers.
 * Saving queries coefficients from DSP channel 1 and writes them as XML. Loading parses that XML
 * into the loaded-cal structs and, outside simulation, hands each part to
 * HardwareController.LoadCalFile.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using AC_ManagedDspTypes;

using ObneTec;
using ObneTec.Utilities;
using ObneTec.VNAException;


namespace VallaLio.Impl
{
    /// <summary>
    /// Members such as SysCtrl, HardwareController, ActionClass, CalInfo and InternalCalInfo are
    /// not declared here and come from BaseHardwareCal or its bases. LogStatus and
    /// LogLoadedAlcOffsetCal keep the offset result in InternalCalInfo, while each AlcPort keeps
    /// its own low and high band status and its coefficient structs.
    /// </summary>
    class AlcCal: BaseHardwareCal, IAlcCal
    {

        /// <summary>
        /// Per-port holders of band status and coefficients, built for ports up to maxPort and
        /// indexed by PortNumberEnum. The writers, readers and logging code cast entries to AlcPort
        /// to reach the saved and loaded coefficient structs, so the collection must hold AlcPort
        /// objects.
        /// </summary>
        private IAlcCalPortCollection portCollections;
        /// <summary>
        /// Port of the step being run. PerformCal copies it from the step's PortUse.
        /// GenerateAlcVerifyError prints it, and the verify failure event reports it in place of
        /// any port the DSP event carried.
        /// </summary>
        private MTEnum.PortNumberEnum currentALCPortPerform;
        /// <summary>
        /// Standard or ModularBB. It picks the XML header and CalType name, the band count written
        /// and read (26 or 13), the band element prefix, the cal name handed to LoadCalFile, and
        /// whether an offset step can be queued at all.
        /// </summary>
        private MTEnum.ModuleType moduleType;

        /// <summary>
        /// Ordered steps of the current run. currentStepNum indexes it, CurrentAlcSequence reads
        /// through it, and ClearAlcSequenceList empties it before a new plan is built, so steps
        /// from an earlier run are not mixed in.
        /// </summary>
        private List<IAlcSequence> alcSequenceNeeded;
        /// <summary>
        /// Overall type of the run. GetReadyForNewCal sets it through AlcTypePerform so that
        /// OverallAlcTypePerformEvent fires.
        /// </summary>
        private MTEnum.ALCPartialType alcTypePerform = MTEnum.ALCPartialType.AlcFullCal;
        /// <summary>
        /// Type of the step the DSP reports as current. DisplayInfoUtil_AlcStepEvent updates it
        /// through the CurrentAlcStep setter.
        /// </summary>
        private MTEnum.ALCPartialType currentAlcTypePerform = MTEnum.ALCPartialType.AlcOffSetDetectorCalOnly;
       
        /// <summary>
        /// Channel and power meter address for the current step. PerformCal overwrites both from
        /// the step before writing them into ActionClass.StartFunction, so these initial values
        /// matter only if no step was ever current.
        /// </summary>
        private MTEnum.PowerMeterChannel currentChannelPerform = MTEnum.PowerMeterChannel.Channel1;
        private int currentPowerMeterAddressPerform = 13;

        /// <summary>
        /// Set only by plans that queue a ChangePortPowMeterConnect step: the both-band
        /// PerformBothPorts, and the full-band builders when swap is true.
        /// </summary>
        private bool allowContinueStep = false;
        /// <summary>
        /// Index of the running step. SetCalCompletStatus and ContinueNextStep each add one to it.
        /// When it reaches the list count, CurrentAlcSequence returns null.
        /// </summary>
        private int currentStepNum = 0;

        /// <summary>
        /// Carries the chosen start function in its Status. PerformCal sets Status to ALCOFFSET_CAL
        /// for an offset step and to E_ALC_ALC_MODE_CMD otherwise, then copies it to StartFunction.
        /// </summary>
        private ActionClass.GenericStartThreeParam<DspConst.START_FUNCTION, DspConst.PORT_NUM_TYPE,
            DspConst.POWER_METER_CHANNEL_TYPE> genericStart;

        /// <summary>
        /// Step that PerformCal started last. SetCalCompletStatus moves currentStepNum forward
        /// before logging, so LogStatus reads this field rather than CurrentAlcSequence to learn
        /// which step just finished.
        /// </summary>
        private IAlcSequence prevSequence = null;
        
        /// <summary>
        /// Start function handed to HardwareController.Perform. PerformCal replaces this initial
        /// value before every start.
        /// </summary>
        private DspConst.START_FUNCTION startFunction = 
            DspConst.START_FUNCTION.E_ALC_CAL_CMD;

        /// <summary>
        /// Static, so one flag serves every AlcCal instance. ListenToEvent uses it to attach the
        /// DisplayInfoUtil handlers only when detached and to detach them only when attached. The
        /// constructor resets it to false.
        /// </summary>
        private static bool alreadyListening = false;

        /// <summary>
        /// Offset coefficients for saving. GetAlcOffsetCal reads them from the DSP, or the save
        /// methods fill them with fixed values in simulation; GenerateAlcOffsetFileToSave then
        /// writes them.
        /// </summary>
        private DspConst.ALC_OFFSET_CAL_COEFF alcOffsetSavedCal;
        /// <summary>
        /// Offset coefficients parsed from a file by ReadAlcOffsetDetail and its helpers. Each load
        /// path first replaces this with a fresh struct, so values from an earlier file do not
        /// remain.
        /// </summary>
        private DspConst.ALC_OFFSET_CAL_COEFF alcOffsetLoadedCal;
        /// <summary>
        /// True once an AlcOffset element has been parsed. The load paths hand the offset to
        /// LoadCalFile only when this is set.
        /// </summary>
        private bool loadAlcOffsetRead;

        /// <summary>
        /// Starts with an empty plan, no pending continue, and a GenericStart preset to
        /// E_ALC_ALC_MODE_CMD on channel 2 with a default port. Resetting the static
        /// alreadyListening here means the first run of a new instance attaches its handlers even
        /// if another instance left the flag set.
        /// </summary>
        public AlcCal(IIHardwareCalController ctrl, MTEnum.PortNumberEnum maxPort, MTEnum.ModuleType type)
            : base(ctrl)
        {
            moduleType = type;
            portCollections = new AlcCalPortCollection(maxPort);
            alcSequenceNeeded = new List<IAlcSequence>();
            allowContinueStep = false;
            GenericStart = new ActionClass.GenericStartThreeParam<DspConst.START_FUNCTION, DspConst.PORT_NUM_TYPE,
                DspConst.POWER_METER_CHANNEL_TYPE>(DspConst.START_FUNCTION.E_ALC_ALC_MODE_CMD,
                default(DspConst.PORT_NUM_TYPE), DspConst.POWER_METER_CHANNEL_TYPE.CHANNEL_2);
            alreadyListening = false;
        }
       
        internal MTEnum.ModuleType ModuleType
        {
            get
            {
                return moduleType;
            }
            set
            {
                moduleType = value;
            }
        }

        internal IAlcSequence PrevSequence
        {
            get
            {
                return prevSequence;
            }
            set
            {
                prevSequence = value;
            }
        }

        #region IAlcCal Members
		/// <summary>
		/// Raised by DisplayInfoUtil_AlcVerifyInfoEvent after the current cal has been aborted. It
		/// carries the port of the current step.
		/// </summary>
		public event EventHandler<AlcVerifyEventArgs> AlcVerifyFailStatusEvent;
		/// <summary>
		/// Raised from the CurrentAlcStep setter with the port and band of the current step
		/// whenever the DSP reports a new step type.
		/// </summary>
		public event EventHandler<AlcStepEventArgs> CurrentAlcStepChangeEvent;
        /// <summary>
        /// Raised with null args when the next queued step is a connection change. The run stays
        /// paused until the listener calls ContinueNextStep.
        /// </summary>
        public event EventHandler InformUserInteractionNeededEvent;
        /// <summary>
        /// Raised by InformPowerMeterErrors with the error and its display type.
        /// </summary>
        public event EventHandler<TwoParamEventArgs<MTEnum.PowerMeterError, 
                        MTEnum.DisplayInfoType>> PowerMeterErrorEvent;
        /// <summary>
        /// Overrides of base events. SendProccessCalStatus raises ProcessCalDataEvent and
        /// SendPercentageStatus raises PercentageCompleteChangeEvent. SetCalCompletStatus raises
        /// CalStatusEvent for every step. CalAbortCompleteEvent is raised when SystemAction's
        /// m_alcCal reports an abort.
        /// </summary>
        public override event EventHandler<EventArgs> ProcessCalDataEvent;
        public override event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalStatusEvent;
        public override event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalAbortCompleteEvent;
        public override event EventHandler<OneParamEventArg<float>> PercentageCompleteChangeEvent;
        /// <summary>
        /// Forwarded from DisplayInfoUtil after the maximum error has been logged. The run is not
        /// aborted.
        /// </summary>
        public event EventHandler<TwoParamEventArgs<float,
            MTEnum.DisplayInfoType>> AlcMaxErrEvent;
        /// <summary>
        /// Forwarded after the current cal has been aborted for a power level band error.
        /// </summary>
        public event EventHandler<TwoParamEventArgs<MTEnum.ALCBandEnum,
            MTEnum.DisplayInfoType>> AlcPwrLevelBandEvent;
        /// <summary>
        /// Forwarded for every ALC warning. Only the power gap warning is also written to the
        /// service log.
        /// </summary>
        public event EventHandler<TwoParamEventArgs<MTEnum.ALCWarningInfo,
            MTEnum.DisplayInfoType>> AlcWarningEvent;
        /// <summary>
        /// Raised each time AlcTypePerform is set, even when the value does not change.
        /// </summary>
        public event EventHandler<OneParamEventArg<MTEnum.ALCPartialType>> OverallAlcTypePerformEvent;
        /// <summary>
        /// Carries both DSP status messages that have a frequency and unsettled measurement
        /// notices.
        /// </summary>
        public event EventHandler<DisplayInfoOneParamEventArgs<double>> AlcDisplayInfoWithDoubleValueEvent;

        /// <summary>
        /// Attaches or detaches the seven DisplayInfoUtil handlers as one group. Detaching with
        /// freshly created delegates works because delegate removal matches on target and method.
        /// The alreadyListening guard turns repeated calls with the same argument into no-ops, so
        /// GetReadyForNewCal can ask to listen on every run, and both SetAbortCalStatus and
        /// HandleCalEnded can ask to stop.
        /// </summary>
        private void ListenToEvent(bool listen)
        {
            SystemControl ctrl = SysCtrl;
            if ((listen == true) && (!alreadyListening))
            {
                ctrl.DisplayInfoUtil.AlcVerifyInfoEvent += 
                    new EventHandler<AlcVerifyEventArgs>(DisplayInfoUtil_AlcVerifyInfoEvent);
                ctrl.DisplayInfoUtil.AlcStepEvent += new EventHandler<
                    OneParamEventArg<MTEnum.ALCPartialType>>(DisplayInfoUtil_AlcStepEvent);
                ctrl.DisplayInfoUtil.AlcMaxErrEvent += new EventHandler <TwoParamEventArgs<float,
                    MTEnum.DisplayInfoType>>(DisplayInfoUtil_AlcMaxErrEvent);
                ctrl.DisplayInfoUtil.AlcPwrLvlBandErrEvent += new EventHandler<TwoParamEventArgs<MTEnum.ALCBandEnum,
                    MTEnum.DisplayInfoType>>(DisplayInfoUtil_AlcPwrLvlBandErrEvent);
                ctrl.DisplayInfoUtil.UnsettledMeasurementFoundEvent += 
                    new EventHandler<DisplayInfoOneParamEventArgs<double>>(DisplayInfoUtil_UnsettledMeasurementFoundEvent);
                ctrl.DisplayInfoUtil.AlcRelatedEvent += new EventHandler<TwoParamEventArgs<
                    MTEnum.ALCWarningInfo, MTEnum.DisplayInfoType>>(DisplayInfoUtil_AlcRelatedEvent);
                ctrl.DisplayInfoUtil.DisplayInfoWithDoubleEvent += new EventHandler<DisplayInfoOneParamEventArgs<double>>(DisplayInfoUtil_DisplayInfoWithDoubleEvent);
                // Set only after all handlers are attached, so the next call with true is skipped.
                alreadyListening = true;
            }
            else if ((listen == false) && (alreadyListening))
            {
                ctrl.DisplayInfoUtil.AlcVerifyInfoEvent -=
                    new EventHandler<AlcVerifyEventArgs>(DisplayInfoUtil_AlcVerifyInfoEvent);
                ctrl.DisplayInfoUtil.AlcStepEvent -= new EventHandler<
                    OneParamEventArg<MTEnum.ALCPartialType>>(DisplayInfoUtil_AlcStepEvent);
                ctrl.DisplayInfoUtil.AlcMaxErrEvent -= new EventHandler<TwoParamEventArgs<float,
                    MTEnum.DisplayInfoType>>(DisplayInfoUtil_AlcMaxErrEvent);
                ctrl.DisplayInfoUtil.AlcPwrLvlBandErrEvent -= new EventHandler<TwoParamEventArgs<MTEnum.ALCBandEnum,
                    MTEnum.DisplayInfoType>>(DisplayInfoUtil_AlcPwrLvlBandErrEvent);
                ctrl.DisplayInfoUtil.UnsettledMeasurementFoundEvent -=
                    new EventHandler<DisplayInfoOneParamEventArgs<double>>(DisplayInfoUtil_UnsettledMeasurementFoundEvent);
                ctrl.DisplayInfoUtil.AlcRelatedEvent -= new EventHandler<TwoParamEventArgs<
                    MTEnum.ALCWarningInfo, MTEnum.DisplayInfoType>>(DisplayInfoUtil_AlcRelatedEvent);
                ctrl.DisplayInfoUtil.DisplayInfoWithDoubleEvent -= new EventHandler<DisplayInfoOneParamEventArgs<double>>(DisplayInfoUtil_DisplayInfoWithDoubleEvent);
                alreadyListening = false;
            }
        }

        /// <summary>
        /// Builds a message from the status and the frequency. A Fail_ALC status is logged as an
        /// error and aborts the current cal before listeners hear of it; any other status is only
        /// logged as information. The text is written into e.Msg only when someone subscribes, and
        /// the same args object is then forwarded. Example: DspWarning_UnsettledMeasurement gives
        /// 'Measured power is unsettled at freq:', then a space and the frequency in display units.
        /// </summary>
        void DisplayInfoUtil_DisplayInfoWithDoubleEvent(object sender, DisplayInfoOneParamEventArgs<double> e)
        {
            string msg = "";
            msg = GetMsgString(e.StatusType, e.Arg1);
            if (e.StatusType == MTEnum.DspStatusType.Fail_ALC)
            {
                MtELWrapper.WriteErrorToServiceLog("Alc Cal Msg: " + msg);
                HardwareController.AbortCurrentCal();
            }    
            else
            {
                MtELWrapper.WriteInfoToServiceLog("Alc Cal Msg: " + msg);
            }

            if (AlcDisplayInfoWithDoubleValueEvent != null)
            {
                e.Msg = msg;
                AlcDisplayInfoWithDoubleValueEvent(this, e);
            }

        }

        /// <summary>
        /// Maps a DSP status to fixed text followed by the value. The value is formatted as a
        /// frequency with trailing zeros trimmed, with a space in front. A status without a case
        /// gives an empty string, and the callers then log only their own prefix.
        /// </summary>
        private string GetMsgString(MTEnum.DspStatusType statusType, double e)
        {
            string msg = "";
            string valueString = " " +
                UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(e,
                Terminator.TerminatorType.Freq);
            switch (statusType)
            {
                case (MTEnum.DspStatusType.DspWarning_AlcNonMonoLvl):
                    msg = "Measured Power is not proportional to the level DAC number at freq:" +
                        valueString;
                    break;
                case (MTEnum.DspStatusType.DspWarning_AlcVerify):
                    msg = "ALC verification error is greater than the spec. at freq:" +
                        valueString;
                    break;
                case (MTEnum.DspStatusType.DspWarning_MinPwrMeasurementAboveREQPwr):
                    msg = "Minimum power measurement is above the spec. at freq:" +
                        valueString;
                    break;
                case (MTEnum.DspStatusType.DspWarning_MinPwrMeasurementAboveSpec):
                    msg = "Minimum power measurement is above default power at freq: " 
                        + valueString;
                    break;
			    case (MTEnum.DspStatusType.DspWarning_MaxPwrMeasurementUnderSpec):
                    msg = "Maximum power measurement is below default power at freq: "
                        + valueString;
                break;
                case (MTEnum.DspStatusType.DspWarning_UnsettledMeasurement):
                    msg = "Measured power is unsettled at freq:" + valueString;
                    break;
                case (MTEnum.DspStatusType.Fail_ALC):
                    msg = "Power measurement out of range at freq:" + valueString;
                    break;
                default:
                    break;
            }
            return msg;
        }

        /// <summary>
        /// Always uses the unsettled text, whatever e.StatusType holds, and logs it as information
        /// without aborting. Unlike DisplayInfoUtil_DisplayInfoWithDoubleEvent, it forwards e
        /// without filling in e.Msg.
        /// </summary>
        void DisplayInfoUtil_UnsettledMeasurementFoundEvent(object sender, DisplayInfoOneParamEventArgs<double> e)
        {
            string msg = "";
            msg = GetMsgString(MTEnum.DspStatusType.DspWarning_UnsettledMeasurement, e.Arg1);
            MtELWrapper.WriteInfoToServiceLog("Alc Cal Msg: " + msg);
            if (AlcDisplayInfoWithDoubleValueEvent != null)
            {
                AlcDisplayInfoWithDoubleValueEvent(this, e); 
            }
        }

        /// <summary>
        /// Only AlcWarning_GapInPwr is written to the service log, and it is logged as an error.
        /// Every warning is forwarded, and none of them stops the run.
        /// </summary>
        void DisplayInfoUtil_AlcRelatedEvent(object sender, 
            TwoParamEventArgs<MTEnum.ALCWarningInfo, MTEnum.DisplayInfoType> e)
        {
            if (e.Arg1 == MTEnum.ALCWarningInfo.AlcWarning_GapInPwr)
            {
                MtELWrapper.WriteErrorToServiceLog("ALC -- power gap in alc cal.");
            }
            if (AlcWarningEvent != null)
            {
                AlcWarningEvent(this, e);
            }
        }

        /// <summary>
        /// A power level band error is logged and then aborts the current cal. Listeners are told
        /// only after the abort has been requested.
        /// </summary>
        void DisplayInfoUtil_AlcPwrLvlBandErrEvent(object sender,
            TwoParamEventArgs<MTEnum.ALCBandEnum, MTEnum.DisplayInfoType> e)
        {
            MtELWrapper.WriteInfoToServiceLog(GeneratePwrLvlBandError(e.Arg1));
            HardwareController.AbortCurrentCal();
            if (AlcPwrLevelBandEvent != null)
            {
                AlcPwrLevelBandEvent(this, e);
            }
        }

        /// <summary>
        /// Logs the maximum error in magnitude units without dB and forwards it. The run goes on.
        /// </summary>
        void DisplayInfoUtil_AlcMaxErrEvent(object sender,
            TwoParamEventArgs<float, MTEnum.DisplayInfoType> e)
        {
            MtELWrapper.WriteInfoToServiceLog(GenerateAlcMaxError(e.Arg1));
            if (AlcMaxErrEvent != null)
            {
                AlcMaxErrEvent(this, e);
            }
        }

        /// <summary>
        /// Goes through the CurrentAlcStep setter so that the step change event is raised with the
        /// port and band of the current step.
        /// </summary>
        private void DisplayInfoUtil_AlcStepEvent(object sender, OneParamEventArg<MTEnum.ALCPartialType> e)
        {
            this.CurrentAlcStep = e.Arg1;
        }

        /// <summary>
        /// Set by the constructor. PerformCal changes only its Status before each start.
        /// </summary>
        public ActionClass.GenericStartThreeParam<
            DspConst.START_FUNCTION, DspConst.PORT_NUM_TYPE, DspConst.POWER_METER_CHANNEL_TYPE> GenericStart
        {
            get
            {
                return genericStart;
            }
            set
            {
                genericStart = value;
            }
        }

        /// <summary>
        /// Holds the start function last handed to HardwareController.Perform. PerformCal sets it
        /// from genericStart.Status just before that call.
        /// </summary>
        public DspConst.START_FUNCTION StartFunction
        {
            get
            {
                return startFunction;
            }
            set
            {
                startFunction = value;
            }
        }

        #endregion

        /// <summary>
        /// Builds a service log entry with a time stamp and a dashed rule. The band's numeric value
        /// indexes DiagnosticConstants.AlcBandString, so that table needs an entry for every band
        /// value that can arrive; a band with value 3 prints entry 3.
        /// </summary>
        private string GeneratePwrLvlBandError(MTEnum.ALCBandEnum band)
        {
            string CRLF = "\r\n";

            string s = "Alc Pwr Lvl Band Error at " + System.DateTime.Now.ToString() +
                CRLF;
            s += "-------------------------------------------" + CRLF;
            s += "Fail " + DiagnosticConstants.AlcBandString[(int)band];
            return s;
        }

        /// <summary>
        /// One-line entry with the value in magnitude units without dB, ended by CRLF.
        /// </summary>
        private string GenerateAlcMaxError(float value)
        {
            string CRLF = "\r\n";
            string s = "Alc Max Error: " + 
                UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(value, 
                    Terminator.TerminatorType.MagUnitWithoutdB) + CRLF;
            return s;
        }

        /// <summary>
        /// Service log entry for a verify failure. The port comes from CurrentPortPerform, the port
        /// of the step now running. The expected power, measured power and frequency come from the
        /// event.
        /// </summary>
        private string GenerateAlcVerifyError(AlcVerifyEventArgs e)
        {
            string CRLF = "\r\n";
            string s = "Alc Verification Fail at " + System.DateTime.Now.ToString() + CRLF;
            s += "-------------------------------------------" + CRLF;
            s += "Port: " + CurrentPortPerform.ToString();
            s += "Expected Pwr: " +
                UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(
                e.ExpectedPwr, Terminator.TerminatorType.MagUnitWithoutdB) + CRLF;
            s += "Measured Pwr: " +
                UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(
                e.MeasuredPwr, Terminator.TerminatorType.MagUnitWithoutdB) + CRLF;
            s += "Verify Freq: " +
                UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(
                e.VerifyFreq, Terminator.TerminatorType.Freq) + CRLF;
            return s;
        }

        /// <summary>
        /// Logs the failure as an error and aborts the current cal. It then raises a new args
        /// object that pairs this class's current port with the DSP's measured power, expected
        /// power and frequency.
        /// </summary>
        private void DisplayInfoUtil_AlcVerifyInfoEvent(object sender, AlcVerifyEventArgs e)
        {
            MtELWrapper.WriteErrorToServiceLog(GenerateAlcVerifyError(e));
            HardwareController.AbortCurrentCal();
            if (AlcVerifyFailStatusEvent != null)
            {
                AlcVerifyFailStatusEvent(this, new AlcVerifyEventArgs(this.currentALCPortPerform, 
                    e.MeasuredPwr, e.ExpectedPwr, e.VerifyFreq));
            }
        }

        /// <summary>
        /// Returns the step at currentStepNum, or null when there is no list or the index has
        /// passed the end. Example: with three queued steps, indices 0 to 2 return steps and index
        /// 3 returns null; callers that check for null see the end of a run this way.
        /// </summary>
        private IAlcSequence CurrentAlcSequence
        {
            get
            {
                IAlcSequence retSeq = null;
                if ((AlcSequenceNeeded != null) && (currentStepNum < AlcSequenceNeeded.Count))
                {
                    retSeq = AlcSequenceNeeded[currentStepNum];
                }
                return retSeq;
            }
        }

        internal List<IAlcSequence> AlcSequenceNeeded
        {
            get
            {
                return alcSequenceNeeded;
            }
            set
            {
                alcSequenceNeeded = value;
            }
        }

        /// <summary>
        /// Turns the flag on and then calls ActionClass.SettingChanges. CalComplete uses it to
        /// request SendStartSweep when a run ends.
        /// </summary>
        private void SetActionFlag(ActionClass.ActionBitField.Flag flag)
        {
            ActionClass.ActionFlag.SetOn(flag);
            ActionClass.SettingChanges();
        }

        /// <summary>
        /// Passes processed cal data status on to ProcessCalDataEvent listeners.
        /// </summary>
        public override void SendProccessCalStatus(EventArgs arg)
        {
            if (ProcessCalDataEvent != null)
            {
                ProcessCalDataEvent(this, arg);
            }
        }

        public override void SendPercentageStatus(OneParamEventArg<float> arg)
        {
            if (PercentageCompleteChangeEvent != null)
            {
                PercentageCompleteChangeEvent(this, arg);
            }
        }

        /// <summary>
        /// Worked example for an AlcFullCal plan of [offset, Port1 low, Port2 low]. The offset step
        /// reports SUCCESS, currentStepNum goes from 0 to 1, LogStatus records the offset through
        /// PrevSequence, and PerformCal starts Port1 low. After Port2 low reports, currentStepNum
        /// is 3, equal to the count, so CalComplete and HandleCalEnded close the run. Both SUCCESS
        /// and OperationSucceessful count as success here. CalStatusEvent has already been raised
        /// for the step before any of this happens.
        /// </summary>
        public override void SetCalCompletStatus(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            if (CalStatusEvent != null)
            {
                CalStatusEvent(this, arg);
            }
            // A step that succeeded with steps left logs itself and starts the next one, or waits
            // at a connection change step for ContinueNextStep; a failure or the last step ends
            // the whole sequence.
            currentStepNum++;
            if (((arg.Arg1 == MTEnum.CalStatus.SUCCESS) || (arg.Arg1 == MTEnum.CalStatus.OperationSucceessful)) &&
                (currentStepNum < AlcSequenceNeeded.Count))
            {
                LogStatus(arg.Arg1);
                // Tells the controller that more cals follow before the next one starts.
                HardwareController.InMultipleCals = true;
                if (CurrentAlcSequence.Step != MTEnum.ALCSequenceType.ChangePortPowMeterConnect)
                {
                    // No step is started while the system is sweeping. The method still returns
                    // here, leaving the run at this step.
                    if (SysCtrl.SystemState != MTEnum.SystemStateEnum.SWEEPING)
                    {
                        PerformCal();
                        // Commits the active application after the start, as CalComplete and
                        // ContinueNextStep also do.
                        this.SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
                    }
                }
                else if (InformUserInteractionNeededEvent != null)
                {
                    InformUserInteractionNeededEvent(this, null);
                }
                return;
            }
            // A failed step or the last step ends the run. CalComplete logs the final result, and
            // HandleCalEnded detaches the handlers.
            CalComplete(arg);
            HandleCalEnded();
        }

        /// <summary>
        /// Clears CalInProgress, requests a sweep start, commits the active application and logs
        /// the last step. LogStatus runs last and reads PrevSequence, which still points at the
        /// finished step.
        /// </summary>
        private void CalComplete(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            HardwareController.CalInProgress = false;
            SetActionFlag(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStartSweep);
            this.SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
            LogStatus(arg.Arg1);
        }

        /// <summary>
        /// Passes an abort reported by SystemAction's m_alcCal on as CalAbortCompleteEvent.
        /// PerformCal subscribes this handler.
        /// </summary>
        private void m_alcCal_CalAbortEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            this.CalAbortCompleteEvent(this, e);
        }

        /// <summary>
        /// Port entry for the port of the running step.
        /// </summary>
        internal IAlcPort ActivePortPerform
        {
            get
            {
                return (AlcCalPorts[currentALCPortPerform]);
            }
        }

        #region IAlcCal Members

        public IAlcCalPortCollection AlcCalPorts
        {
            get
            {
                return portCollections;
            }
            internal set
            {
                portCollections = value;
            }
        }

        /// <summary>
        /// Status of the offset cal, backed by the base CalInfo. Its CalExist decides whether an
        /// offset step is queued and whether a save may go ahead.
        /// </summary>
        public IHardwareCalStatus AlcOffsetCalInfo
        {
            get
            {
                return this.CalInfo;
            }
            internal set
            {
                CalInfo = value;
            }
        }

        /// <summary>
        /// The setter raises OverallAlcTypePerformEvent with the new value, so listeners learn the
        /// run type when GetReadyForNewCal sets it.
        /// </summary>
        public MTEnum.ALCPartialType AlcTypePerform
        {
            get
            {
                return alcTypePerform;
            }
            internal set
            {
                alcTypePerform = value;
                if (OverallAlcTypePerformEvent != null)
                {
                    OverallAlcTypePerformEvent(this, new OneParamEventArg<MTEnum.ALCPartialType>(alcTypePerform));
                }
            }
        }

        /// <summary>
        /// Every Perform* entry calls this first, so each run builds its sequence from scratch and
        /// starts at its first step. It also resets allowContinueStep, which only a full-band or
        /// both-band plan with a connection change turns back on.
        /// </summary>
        private void ClearAlcSequenceList()
        {
            this.allowContinueStep = false;
            this.currentStepNum = 0;
            this.AlcSequenceNeeded.Clear();
        }

        private void CheckPowerMeterIfNeeded(MTEnum.ALCPartialType type)
        {
            if (type != MTEnum.ALCPartialType.AlcOffSetDetectorCalOnly)
            {
                CheckPowerMeter();
            }
        }

        private void CheckPowerMeter()
        {
        }

        private IApplication CurrentApp
        {
            get
            {
                return this.SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication;
            }
        }
       

        /// <summary>
        /// Runs after the plan is built and before PerformCal. It publishes the run type and
        /// attaches the DisplayInfoUtil handlers, so DSP events from the first step already reach
        /// this class.
        /// </summary>
        private void GetReadyForNewCal(MTEnum.ALCPartialType type)
        {
            AlcTypePerform = type;
            CheckPowerMeterIfNeeded(type);
            ListenToEvent(true);
        }

        /// <summary>
        /// This moves past the connection change step the sequence waits at and starts the next
        /// step. It is allowed once per plan that holds such a step.
        /// </summary>
        public void ContinueNextStep()
        {
            if (allowContinueStep)
            {
                allowContinueStep = false;
                // The pause step itself is never performed, only skipped. For an AlcFullCal
                // both-band plan [offset, Port1 low, Port2 high, pause, Port1 high, Port2 low],
                // SetCalCompletStatus stops at index 3 and raises the interaction event. This
                // increment makes the index 4, so PerformCal starts Port1 high.
                currentStepNum++;
                PerformCal();
                this.SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
            }
            else
            {
                // Reached when no pause is pending. Nothing is started, and the caller gets
                // CANNOT_PERFORM_NEXT_STEP.
                throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.CANNOT_PERFORM_NEXT_STEP,
                    "Cannot call ContinueNextStep, no step to follow", "Not Allowed.");
            }
        }


        /// <summary>
        /// The setter stores the step type first, then raises CurrentAlcStepChangeEvent with the
        /// current step's port and band. With no current step it logs an error instead of raising
        /// the event. Any exception, including one thrown by a listener, is caught and logged here,
        /// so it does not travel back into the DisplayInfoUtil event that set the value.
        /// </summary>
        public MTEnum.ALCPartialType CurrentAlcStep
        {
            get
            {
                return currentAlcTypePerform;
            }
            internal set
            {
                try
                {
                    currentAlcTypePerform = value;
                    if (CurrentAlcStepChangeEvent != null)
                    {
                        if (CurrentAlcSequence != null)
                        {
                            CurrentAlcStepChangeEvent(this, new AlcStepEventArgs(CurrentAlcSequence.PortUse,
                                currentAlcTypePerform, CurrentAlcSequence.BandType));
                        }
                        else
                        {
                            MtELWrapper.WriteErrorToEventLog("Alc Sequence is null.");
                        }
                    }
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog(
                        "Exception occurs in CurrentAlcStep in AlcCal.cs", e);
                }
            }

        }

        /// <summary>
        /// The setter also copies the current step's band into that port's BandPerform, except for
        /// offset and connection change steps, which carry no band of their own. It reads
        /// CurrentAlcSequence, so it must be set only while a step is current; PerformCal sets it
        /// inside its null check.
        /// </summary>
        public MTEnum.PortNumberEnum CurrentPortPerform
        {
            get
            {
                return currentALCPortPerform;
            }
            internal set
            {
                currentALCPortPerform = value;
                if ((CurrentAlcSequence.Step != MTEnum.ALCSequenceType.CalALCOffset) &&
                    (CurrentAlcSequence.Step != MTEnum.ALCSequenceType.ChangePortPowMeterConnect))
                {
                    ((AlcPort)portCollections[currentALCPortPerform]).BandPerform = 
                        CurrentAlcSequence.BandType;
                }
            }
        }

        public MTEnum.PowerMeterChannel CurrentChannelPerform
        {
            get
            {
                return currentChannelPerform;
            }
            internal set
            {
                currentChannelPerform = value;
            }
        }

        public int CurrentPowerMeterAddressPerform
        {
            get
            {
                return currentPowerMeterAddressPerform;
            }
            internal set
            {
                currentPowerMeterAddressPerform = value;
            }
        }

        /// <summary>
        /// Rejects a pair of equal ports with ALG_InvalidPASParameter.
        /// </summary>
        private void ValidateProperPorts(MTEnum.PortNumberEnum firstPort, MTEnum.PortNumberEnum secondPort)
        {
            if (firstPort == secondPort)
            {
                throw new VNAException.VNAArgumentException(
                    VNAException.ExceptionEnum.ALG_InvalidPASParameter,
                    "First port is equal to Second Port, Not Allowed", "Bad Parameter");
            }
        }

        /// <summary>
        /// Rejects two equal power meter channels. It is used so that two ports measured in the
        /// same phase read different channels.
        /// </summary>
        private void ValidateProperPowerMeterChannel(MTEnum.PowerMeterChannel pA, MTEnum.PowerMeterChannel pB)
        {
            if (pA == pB)
            {
                throw new VNAException.VNAArgumentException(
                    VNAException.ExceptionEnum.ALG_InvalidPASParameter,
                    "Invalid power meter channel.", "Bad Parameter");
            }
        }

        /// <summary>
        /// Looks up the power meter channel each port uses for its requested band and rejects the
        /// pair when both would read the same channel. Example: if Port1's high band and Port2's
        /// low band are both on Channel1, asking for Port1 high with Port2 low throws. The port
        /// check runs first and catches equal ports.
        /// </summary>
        private void ValidateProperParamForTwoPort(MTEnum.PortNumberEnum firstPort, MTEnum.LowHighCalBand firstPortBand,
            MTEnum.PortNumberEnum secondPort, MTEnum.LowHighCalBand secondPortBand)
        {
            ValidateProperPorts(firstPort, secondPort);

            MTEnum.PowerMeterChannel pm1;
            if (firstPortBand == MTEnum.LowHighCalBand.High)
            {
                pm1 = portCollections[firstPort].HighBandPowerMeterChannel;
            }
            else
            {
                pm1 = portCollections[firstPort].LowBandPowerMeterChannel;
            }
            MTEnum.PowerMeterChannel pm2;
            if (secondPortBand == MTEnum.LowHighCalBand.High)
            {
                pm2 = portCollections[secondPort].HighBandPowerMeterChannel;
            }
            else
            {
                pm2 = portCollections[secondPort].LowBandPowerMeterChannel;
            }
            if (pm1 == pm2)
            {
                throw new VNAException.VNAArgumentException(
                   VNAException.ExceptionEnum.ALG_InvalidPASParameter,
                   "Invalid power meter channel.", "Bad Parameter");
            }
        }
     
        /// <summary>
        /// Appends the steps for one port and band, storing the channel and power meter address on
        /// the steps. AlcOffSetDetectorCalOnly adds only an offset step and ignores port and band.
        /// AlcFullCal adds an offset step when includeAlcOffset is true, then a GenerateCalTable
        /// step. Any other type is cast straight to ALCSequenceType, so those ALCPartialType
        /// members must share their numeric values with ALCSequenceType. Example: AlcFullCal,
        /// Port2, High, true gives [CalALCOffset, GenerateCalTable for Port2 high].
        /// </summary>
        private void GenerateALCSequence(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum port, 
                                         MTEnum.LowHighCalBand band, bool includeAlcOffset,
                                         MTEnum.PowerMeterChannel channel, int powerMeterAddress)
        {
            try
            {
                IAlcSequence alcCalExtended = null;
                switch (type)
                {
                    case MTEnum.ALCPartialType.AlcOffSetDetectorCalOnly:
                        alcCalExtended = new AlcSequence(MTEnum.ALCSequenceType.CalALCOffset, channel);
                        AlcSequenceNeeded.Add(alcCalExtended);
                        break;
                    case MTEnum.ALCPartialType.AlcFullCal:
                        //we need to make sure that each block of sequence start with offset.
                        if (includeAlcOffset)
                        {
                            alcCalExtended = new AlcSequence(MTEnum.ALCSequenceType.CalALCOffset, channel);
                            AlcSequenceNeeded.Add(alcCalExtended);
                        }
                        alcCalExtended = new AlcSequence(MTEnum.ALCSequenceType.GenerateCalTable,
                            band, port, channel, powerMeterAddress);
                        AlcSequenceNeeded.Add(alcCalExtended);
                        break;
                    default:
                        alcCalExtended = new AlcSequence((MTEnum.ALCSequenceType)type, band, port, channel, powerMeterAddress);
                        AlcSequenceNeeded.Add(alcCalExtended);
                        break;
                }
            }
            catch (Exception e)
            {
                // Logged and rethrown, so the calling entry sees the exception.
                MtELWrapper.WriteErrorToEventLog("Error in GenerateAlcSequence in Alc.cs", e);
                throw e;
            }
        }

        /// <summary>
        /// Same plan as the overload above, but the steps get no channel or power meter address and
        /// keep whatever AlcSequence gives by default. Some callers then set these on the first
        /// step themselves.
        /// </summary>
        private void GenerateALCSequence(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum port,
                                         MTEnum.LowHighCalBand band, bool includeAlcOffset)
        {
            try
            {
                IAlcSequence alcCalExtended = null;
                switch (type)
                {
                    case MTEnum.ALCPartialType.AlcOffSetDetectorCalOnly:
                        alcCalExtended = new AlcSequence(MTEnum.ALCSequenceType.CalALCOffset);
                        AlcSequenceNeeded.Add(alcCalExtended);
                        break;
                    case MTEnum.ALCPartialType.AlcFullCal:
                        //we need to make sure that each block of sequence start with offset.
                        if (includeAlcOffset)
                        {
                            alcCalExtended = new AlcSequence(MTEnum.ALCSequenceType.CalALCOffset);
                            AlcSequenceNeeded.Add(alcCalExtended);
                        }
                        alcCalExtended = new AlcSequence(MTEnum.ALCSequenceType.GenerateCalTable,
                            band, port);
                        AlcSequenceNeeded.Add(alcCalExtended);
                        break;
                    default:
                        alcCalExtended = new AlcSequence((MTEnum.ALCSequenceType)type, band, port);
                        AlcSequenceNeeded.Add(alcCalExtended);
                        break;
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GenerateAlcSequence in Alc.cs", e);
                throw e;
            }
        }

        public bool PerformALCOffset()
        {
            bool ret = true;
            return ret;
        }

        /// <summary>
        /// Stamps the present time on the status the current step will fill: the offset status for
        /// an offset step, otherwise the matching band status of the step's port.
        /// GetAppropriateDspTimeStamp reads these back when LogStatus records a band. It needs a
        /// current step.
        /// </summary>
        public override void GenerateDSPTimeStamp()
        {
            if (CurrentAlcSequence.Step == MTEnum.ALCSequenceType.CalALCOffset)
            {
                ((HardwareCalStatus)AlcOffsetCalInfo).DspTimeStamp = new TimeStamp(System.DateTime.Now);
            }
            else
            {
                AlcPort p = (AlcPort)portCollections[CurrentAlcSequence.PortUse];
                if (CurrentAlcSequence.BandType == MTEnum.LowHighCalBand.High)
                {
                    ((HardwareCalStatus)p.HighBandCalInfo).DspTimeStamp = new TimeStamp(System.DateTime.Now);
                }
                else
                {
                    ((HardwareCalStatus)p.LowBandCalInfo).DspTimeStamp = new TimeStamp(System.DateTime.Now);
                }
            }
        }

        /// <summary>
        /// Starts the step at currentStepNum. When a current step exists, it becomes PrevSequence
        /// and its port, channel and address become current; when none exists, the previous values
        /// are reused. Port, channel and address are written into ActionClass.StartFunction before
        /// HardwareController.Perform. Argument and system exceptions propagate to the caller; any
        /// other exception is only logged and not passed on.
        /// </summary>
        private void PerformCal()
        {
            try
            {
                // When the action class is a SystemAction with an m_alcCal, its abort event is
                // hooked so that aborts come back as CalAbortCompleteEvent.
                if (this.ActionClass is ActionClass.SystemAction)
                {
                    ActionClass.SystemAction sysAction = this.ActionClass as ActionClass.SystemAction;
                    if (sysAction.m_alcCal != null)
                    {
                        sysAction.m_alcCal.CalAbortEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(m_alcCal_CalAbortEvent);
                    }
                }

                if (CurrentAlcSequence != null)
                {
                    PrevSequence = CurrentAlcSequence;
                    CurrentPortPerform = CurrentAlcSequence.PortUse;
                    CurrentChannelPerform = CurrentAlcSequence.Channel;
                    CurrentPowerMeterAddressPerform = CurrentAlcSequence.PowerMeterAddress;
                }

                // PrevSequence was just set to the current step, so this test is about the step
                // being started: ALCOFFSET_CAL for an offset step, E_ALC_ALC_MODE_CMD for a band
                // step.
                genericStart.Status = PrevSequence != null && PrevSequence.Step == MTEnum.ALCSequenceType.CalALCOffset
                    ? DspConst.START_FUNCTION.ALCOFFSET_CAL : DspConst.START_FUNCTION.E_ALC_ALC_MODE_CMD;
                // The enums are stored as their numeric values in the start function.
                this.ActionClass.StartFunction.Port = (int)CurrentPortPerform;
                this.ActionClass.StartFunction.ALCChannelNum = (int)CurrentChannelPerform;
                this.ActionClass.StartFunction.PowerMeterAddress = Convert.ToInt32(
                    CurrentPowerMeterAddressPerform);
                StartFunction = genericStart.Status;
                HardwareController.Perform(StartFunction, this, MTEnum.HardwareCalEnum.ALCCal);
            }
            catch (VNAException.VNAArgumentException e)
            {
                throw e;
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in PerformCal in AlcCal.cs", e);
            }
        }

        /// <summary>
        /// An offset step is needed only when no offset cal exists yet and the module is not
        /// ModularBB. Cases: Standard without an offset cal gives true, Standard with one gives
        /// false, and ModularBB gives false either way.
        /// </summary>
        private bool DetermineIfNeedToDoALCOffset()
        {
            bool ret = true;
            if (AlcOffsetCalInfo.CalExist)
            {
                ret = false;
            }
            if (moduleType == MTEnum.ModuleType.ModularBB)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Queues the first port's band, preceded by an offset step if one is needed, then the
        /// second port's band, and starts the first step. The checks run after the list is cleared,
        /// so a rejected call leaves an empty plan. Argument and system exceptions are rethrown;
        /// other exceptions are logged and give false. Example with AlcFullCal and no offset cal
        /// yet: [offset, first port band, second port band].
        /// </summary>
        public bool PerformBothPorts(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum firstPort, 
            MTEnum.LowHighCalBand firstPortBand, MTEnum.PortNumberEnum secondPort, 
            MTEnum.LowHighCalBand secondPortBand)
        {
            bool ret = true;
            try
            {
                ClearAlcSequenceList();
                ValidateProperParamForTwoPort(firstPort, firstPortBand, secondPort, secondPortBand);
                // Only the first block may carry the offset step. Later blocks pass false, so the
                // offset runs at most once per run.
                GenerateALCSequence(type, firstPort, firstPortBand, DetermineIfNeedToDoALCOffset());
                GenerateALCSequence(type, secondPort, secondPortBand, false);
                GetReadyForNewCal(type);
                PerformCal();
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            catch (VNAException.VNAArgumentException e)
            {
                ret = false;
                throw e;
            }
            catch (Exception e)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in PerformBothPorts in AlcCal.cs", e);
            }
            return ret;
        }

        /// <summary>
        /// BothBand splits the run into two phases around a connection change pause: the first port
        /// low with the second port high, then the first port high with the second port low. The
        /// two channel checks make sure the two ports read different channels in each phase. Any
        /// other band value calibrates the same band on both ports with no pause; only HighBand
        /// selects the high band, and every other value selects the low band.
        /// </summary>
        public bool PerformBothPorts(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum firstPort, 
                                     MTEnum.PortNumberEnum secondPort,
                                     MTEnum.HardwareCalBand band)
        {
            bool ret = true;
            try
            {
                ClearAlcSequenceList();
                ValidateProperPorts(firstPort, secondPort);

                if (band == MTEnum.HardwareCalBand.BothBand)
                {
                    ValidateProperPowerMeterChannel(
                        portCollections[firstPort].LowBandPowerMeterChannel,
                        portCollections[secondPort].HighBandPowerMeterChannel);

                    ValidateProperPowerMeterChannel(
                        portCollections[firstPort].HighBandPowerMeterChannel,
                        portCollections[secondPort].LowBandPowerMeterChannel);
                    GenerateALCSequence(type, firstPort, MTEnum.LowHighCalBand.Low,
                        DetermineIfNeedToDoALCOffset());
                    GenerateALCSequence(type, secondPort, MTEnum.LowHighCalBand.High, false);
                    AlcSequenceNeeded.Add(new AlcSequence(MTEnum.ALCSequenceType.ChangePortPowMeterConnect));
                    allowContinueStep = true;
                    GenerateALCSequence(type, firstPort, MTEnum.LowHighCalBand.High, false);
                    GenerateALCSequence(type, secondPort, MTEnum.LowHighCalBand.Low, false);
                }
                else
                {
                    MTEnum.LowHighCalBand theBand = MTEnum.LowHighCalBand.Low;
                    if (band == MTEnum.HardwareCalBand.HighBand)
                    {
                        theBand = MTEnum.LowHighCalBand.High;
                    }
                    GenerateALCSequence(type, firstPort, theBand, DetermineIfNeedToDoALCOffset());
                    GenerateALCSequence(type, secondPort, theBand, false);
                }
                GetReadyForNewCal(type);
                PerformCal();
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            catch (VNAException.VNAArgumentException e)
            {
                ret = false;
                throw e;
            }
            catch (Exception e)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in PerformBothPorts in AlcCal.cs", e);
            }
            return ret;
        }

        /// <summary>
        /// Measures both bands on two ports in two phases: the first port in the first band with
        /// the second port in the other band, then the bands reversed. With bandToPerformFirst High
        /// and swap true, the plan is [offset if needed, port A high, port B low, pause, port A
        /// low, port B high]. With swap false, the four band steps run straight through.
        /// </summary>
        internal bool PerformBothPortsFullBand(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum firstPort,
            MTEnum.PortNumberEnum secondPort, MTEnum.LowHighCalBand bandToPerformFirst, 
            bool swap, int powerMeterAddress)
        {
            bool ret = true;
            try
            {
                ClearAlcSequenceList();
                ValidateProperPorts(firstPort, secondPort);

                MTEnum.LowHighCalBand firstBand = MTEnum.LowHighCalBand.Low;
                MTEnum.LowHighCalBand secondBand = MTEnum.LowHighCalBand.High;
                if (bandToPerformFirst == MTEnum.LowHighCalBand.High)
                {
                    firstBand = MTEnum.LowHighCalBand.High;
                    secondBand = MTEnum.LowHighCalBand.Low;
                }

                GenerateALCSequence(type, firstPort, firstBand, DetermineIfNeedToDoALCOffset());
                GenerateALCSequence(type, secondPort, secondBand, false);
                if (swap)
                {
                    AlcSequenceNeeded.Add(new AlcSequence(MTEnum.ALCSequenceType.ChangePortPowMeterConnect));
                    allowContinueStep = true;
                }
                GenerateALCSequence(type, firstPort, secondBand, false);
                GenerateALCSequence(type, secondPort, firstBand, false);

                // This overwrites the first queued step, which may be the offset step, so that it
                // uses the first port, Channel1 and the given address before PerformCal reads them.
                if (CurrentAlcSequence != null)
                {
                    CurrentAlcSequence.PortUse = firstPort;
                    CurrentAlcSequence.Channel = MTEnum.PowerMeterChannel.Channel1;
                    CurrentAlcSequence.PowerMeterAddress = powerMeterAddress;
                }

                GetReadyForNewCal(type);
                PerformCal();
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            catch (VNAException.VNAArgumentException e)
            {
                ret = false;
                throw e;
            }
            catch (Exception e)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in PerformBothPorts in AlcCal.cs", e);
            }
            return ret;

        }

        /// <summary>
        /// Two-port full-band plan with swap false, so no pause is queued between the phases.
        /// </summary>
        public bool PerformBothPortsFullBandWithFullRangePowerMeter(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum firstPort,
            MTEnum.PortNumberEnum secondPort, MTEnum.LowHighCalBand bandToPerformFirst, int powerMeterAddress)
        {
            bool ret = true;
            ret = PerformBothPortsFullBand(type, firstPort, secondPort, bandToPerformFirst, false,
                powerMeterAddress);         
            return ret;

        }

        /// <summary>
        /// Two-port full-band plan with swap true, so the run pauses at a connection change between
        /// the two phases.
        /// </summary>
        public bool PerformBothPortsFullBand(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum firstPort,
            MTEnum.PortNumberEnum secondPort, MTEnum.LowHighCalBand bandToPerformFirst,
            int powerMeterAddress)
        {
            bool ret = true;            
            ret = PerformBothPortsFullBand(type, firstPort, secondPort, bandToPerformFirst, true,
                powerMeterAddress); 
            return ret;
        }

        /// <summary>
        /// Same band on both ports, with no pause. Only the ports are compared here; the power
        /// meter channels are not checked.
        /// </summary>
        public bool PerformBothPortsLowOrHighBand(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum firstPort,
            MTEnum.PortNumberEnum secondPort, MTEnum.LowHighCalBand band)
        {
            bool ret = true;
            try
            {
                ClearAlcSequenceList();
                ValidateProperPorts(firstPort, secondPort);
                GenerateALCSequence(type, firstPort, band, DetermineIfNeedToDoALCOffset());
                GenerateALCSequence(type, secondPort, band, false);
                GetReadyForNewCal(type);
                PerformCal();
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            catch (VNAException.VNAArgumentException e)
            {
                ret = false;
                throw e;
            }
            catch (Exception e)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in PerformBothPortsLowHighBand in AlcCal.cs", e);
            }
            return ret;
        }

        /// <summary>
        /// One-port full-band plan with swap false, so both bands run without a pause, using the
        /// given channel and address on the first step.
        /// </summary>
        public bool PerformOnePortFullBandWithFullRangePowerMeter(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum portNum, MTEnum.LowHighCalBand bandPerformFirst,
            MTEnum.PowerMeterChannel channel, int powerMeterAddress)
        {
            bool ret = true;

            ret = PerformOnePortFullBand(type, portNum, bandPerformFirst, false,
                channel, powerMeterAddress);
            return ret;
        }

        public bool PerformOnePortFullBandWithFullRangePowerMeter(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum portNum, MTEnum.LowHighCalBand bandPerformFirst)
        {
            bool ret = true;
            return ret;
        }

        /// <summary>
        /// Queues the port's first band, an optional pause, then its second band. It then puts the
        /// port, the address and the caller's channel on the first queued step, which is the offset
        /// step when one was needed. The two-port full-band builder forces Channel1 at this point
        /// instead.
        /// </summary>
        internal bool PerformOnePortFullBand(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum portNum, MTEnum.LowHighCalBand bandPerformFirst,
            bool swap, MTEnum.PowerMeterChannel channel, int PowerMeterAddress)
        {
            bool ret = true;
            try
            {
                ClearAlcSequenceList();
                MTEnum.LowHighCalBand firstBand = MTEnum.LowHighCalBand.Low;
                MTEnum.LowHighCalBand secondBand = MTEnum.LowHighCalBand.High;
                if (bandPerformFirst == MTEnum.LowHighCalBand.High)
                {
                    firstBand = MTEnum.LowHighCalBand.High;
                    secondBand = MTEnum.LowHighCalBand.Low;
                }
                GenerateALCSequence(type, portNum, firstBand, DetermineIfNeedToDoALCOffset());
                if (swap)
                {
                    AlcSequenceNeeded.Add(new AlcSequence(MTEnum.ALCSequenceType.ChangePortPowMeterConnect));
                    allowContinueStep = true;
                }
                GenerateALCSequence(type, portNum, secondBand, false);
                if (CurrentAlcSequence != null)
                {
                    CurrentAlcSequence.PortUse = portNum;
                    CurrentAlcSequence.PowerMeterAddress = PowerMeterAddress;
                    CurrentAlcSequence.Channel = channel;
                }
                GetReadyForNewCal(type);
                PerformCal();
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            catch (VNAException.VNAArgumentException e)
            {
                ret = false;
                throw e;
            }
            catch (Exception e)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in PerformBothPorts in AlcCal.cs", e);
            }
            return ret;
        }

        /// <summary>
        /// Same plan as the overload above, but the first step keeps the default channel and
        /// address from the four-argument GenerateALCSequence.
        /// </summary>
        internal bool PerformOnePortFullBand(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum portNum, MTEnum.LowHighCalBand bandPerformFirst,
            bool swap)
        {
            bool ret = true;
            try
            {
                ClearAlcSequenceList();
                MTEnum.LowHighCalBand firstBand = MTEnum.LowHighCalBand.Low;
                MTEnum.LowHighCalBand secondBand = MTEnum.LowHighCalBand.High;
                if (bandPerformFirst == MTEnum.LowHighCalBand.High)
                {
                    firstBand = MTEnum.LowHighCalBand.High;
                    secondBand = MTEnum.LowHighCalBand.Low;
                }
                GenerateALCSequence(type, portNum, firstBand, DetermineIfNeedToDoALCOffset());
                if (swap)
                {
                    AlcSequenceNeeded.Add(new AlcSequence(MTEnum.ALCSequenceType.ChangePortPowMeterConnect));
                    allowContinueStep = true;
                }
                GenerateALCSequence(type, portNum, secondBand, false);
                GetReadyForNewCal(type);
                PerformCal();
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            catch (VNAException.VNAArgumentException e)
            {
                ret = false;
                throw e;
            }
            catch (Exception e)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in PerformBothPorts in AlcCal.cs", e);
            }
            return ret;
        }

        /// <summary>
        /// Public one-port full-band entry. It passes swap true, so a connection change pause sits
        /// between the two bands.
        /// </summary>
        public bool PerformOnePortFullBand(MTEnum.ALCPartialType type, 
            MTEnum.PortNumberEnum portNum, MTEnum.LowHighCalBand bandPerformFirst)
        {
            bool ret = true;
            ret = PerformOnePortFullBand(type, portNum, bandPerformFirst, true);
            return ret;
        }

        public bool PerformOnePortLowOrHighBand(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum portNum, MTEnum.LowHighCalBand band)
        {
            bool ret = true;
            return ret;
        }

        /// <summary>
        /// Queues one band on one port. The steps already carry the caller's channel and address
        /// from the six-argument GenerateALCSequence, and the first step is then forced to
        /// Channel1. Example with AlcFullCal and an offset needed: the offset step ends up on
        /// Channel1 and the table step keeps the caller's channel.
        /// </summary>
        public bool PerformOnePortLowOrHighBand(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum portNum, MTEnum.LowHighCalBand band,
            MTEnum.PowerMeterChannel channel, int PowerMeterAddress)
        {
            bool ret = true;
            try
            {
                ClearAlcSequenceList();
                // Any band other than High is treated as Low.
                if (band == MTEnum.LowHighCalBand.High)
                {
                    GenerateALCSequence(type, portNum, MTEnum.LowHighCalBand.High,
                        DetermineIfNeedToDoALCOffset(), channel, PowerMeterAddress);
                }
                else
                {
                    GenerateALCSequence(type, portNum, MTEnum.LowHighCalBand.Low,
                        DetermineIfNeedToDoALCOffset(), channel, PowerMeterAddress);
                }
                if (CurrentAlcSequence != null)
                {
                    CurrentAlcSequence.PortUse = portNum;
                    CurrentAlcSequence.Channel = MTEnum.PowerMeterChannel.Channel1;
                    CurrentAlcSequence.PowerMeterAddress = PowerMeterAddress;
                }
                GetReadyForNewCal(type);
                PerformCal();
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            catch (VNAException.VNAArgumentException e)
            {
                ret = false;
                throw e;
            }
            catch (Exception e)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in PerformBothPorts in AlcCal.cs", e);
            }
            return ret;
        }

        public override void Perform()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        /// <summary>
        /// Text used in service log lines. Every value other than High prints as Low Band.
        /// </summary>
        public static string GetBandString(MTEnum.LowHighCalBand band)
        {
            if (band == MTEnum.LowHighCalBand.High)
            {
                return "High Band";
            }
            return "Low Band";
        }

        /// <summary>
        /// Picks the DSP time stamp that belongs to a step: the base InternalCalInfo stamp for an
        /// offset step, otherwise the band status of the step's port, which GenerateDSPTimeStamp
        /// filled.
        /// </summary>
        private ITimeStamp GetAppropriateDspTimeStamp(IAlcSequence sequence)
        {
            ITimeStamp stamp = InternalCalInfo.DspTimeStamp;
            if (sequence.Step == MTEnum.ALCSequenceType.CalALCOffset)
            {
                return stamp;
            }
            else
            {
                if (sequence.BandType == MTEnum.LowHighCalBand.High)
                {
                    stamp = ((HardwareCalStatus)portCollections[sequence.PortUse].HighBandCalInfo).DspTimeStamp;
                }
                else
                {
                    stamp = ((HardwareCalStatus)portCollections[sequence.PortUse].LowBandCalInfo).DspTimeStamp;
                }
            }
            return stamp;
        }

        /// <summary>
        /// Records the result of the step held in PrevSequence. For an offset step the status is
        /// stored, and only SUCCESS marks the offset cal as existing, time stamps it and rewrites
        /// the stored status to OperationSucceessful. For a band step only OperationSucceessful
        /// marks that band as done on its AlcPort. Any other status, SUCCESS included, is logged as
        /// a failed attempt.
        /// </summary>
        public override void LogStatus(MTEnum.CalStatus status)
        {
            if (this.PrevSequence != null)
            {
                IHardwareCalStatus InternalInfo;
                string theCal;
                if (this.PrevSequence.Step == MTEnum.ALCSequenceType.CalALCOffset)
                {
                    InternalCalInfo.LastCalPerformStatus = status;
                    if (status == MTEnum.CalStatus.SUCCESS)
                    {
                        AssignTimeStampToDSPTimeStamp();
                        InternalCalInfo.CalExist = true;
                        InternalCalInfo.LastCalPerformStatus = MTEnum.CalStatus.OperationSucceessful;
                        MtELWrapper.WriteInfoToServiceLog("Alc Offset Cal Completed on " +
                            InternalCalInfo.TimeStamp.ToString());
                    }
                    else
                    {
                        MtELWrapper.WriteInfoToServiceLog("Alc Offset Cal Fail, attempted on " +
                                 System.DateTime.Now.ToString());
                    }
                }
                else
                {
                    InternalInfo = null;

                    if (this.PrevSequence.BandType == MTEnum.LowHighCalBand.High)
                    {
                        InternalInfo = portCollections[this.PrevSequence.PortUse].HighBandCalInfo;
                    }
                    else
                    {
                        InternalInfo = portCollections[this.PrevSequence.PortUse].LowBandCalInfo;
                    }
                    theCal = "Alc Cal for ";
                    if (moduleType == MTEnum.ModuleType.ModularBB)
                    {
                        theCal = "Modular-BB Alc Cal for ";
                    }

                    if (status == MTEnum.CalStatus.OperationSucceessful)
                    {
                        ((AlcPort)portCollections[this.PrevSequence.PortUse]).AssignBandStatus(true, 
                            status, this.PrevSequence.BandType, GetAppropriateDspTimeStamp(this.PrevSequence));
                        MtELWrapper.WriteInfoToServiceLog(theCal + this.PrevSequence.PortUse.ToString()
                            + " " + GetBandString(this.PrevSequence.BandType)
                            + " Completed on " + InternalInfo.TimeStamp.ToString());
                    }
                    else
                    {
                        MtELWrapper.WriteInfoToServiceLog(theCal + this.PrevSequence.PortUse.ToString()
                           + " " + GetBandString(this.PrevSequence.BandType)
                           + " Fail, attempted on " + System.DateTime.Now.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Lets the base class handle the abort first, then detaches the DisplayInfoUtil handlers.
        /// </summary>
        public override void SetAbortCalStatus(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            base.SetAbortCalStatus(arg);
            ListenToEvent(false);
        }

        /// <summary>
        /// Base handling runs first, then the handlers are detached so this run stops receiving DSP
        /// events.
        /// </summary>
        public override void HandleCalEnded()
        {
            base.HandleCalEnded();
            ListenToEvent(false);
        }

        /// <summary>
        /// Passes power meter errors on to PowerMeterErrorEvent listeners.
        /// </summary>
        public override void InformPowerMeterErrors(MTEnum.PowerMeterError error, 
            MTEnum.DisplayInfoType displayType)
        {
            if (PowerMeterErrorEvent != null)
            {
                PowerMeterErrorEvent(this, new TwoParamEventArgs<MTEnum.PowerMeterError, MTEnum.DisplayInfoType>(error, displayType));
            }
        }

        #region File Related

        internal DspConst.ALC_OFFSET_CAL_COEFF AlcOffsetSavedCalSetup
        {
            get
            {
                return alcOffsetSavedCal;
            }
            set
            {
                alcOffsetSavedCal = value;
            }
        }

        internal DspConst.ALC_OFFSET_CAL_COEFF AlcOffsetLoadedCalSetup
        {
            get
            {
                return alcOffsetLoadedCal;
            }
            set
            {
                alcOffsetLoadedCal = value;
            }
        }

        /// <summary>
        /// Writes the header named AlcCal for Standard and ModularBBAlcCal otherwise, the same
        /// names LoadCal(string) expects in CalType. It returns true in every case.
        /// </summary>
        private bool GenerateALCHeader(XmlTextWriter w)
        {
            bool ret = true;
            if (moduleType == MTEnum.ModuleType.Standard)
            {
                this.GenerateHeader("AlcCal", w);
            }
            else
            {
                this.GenerateHeader("ModularBBAlcCal", w);
            }            
            return ret;
        }

        /// <summary>
        /// Writes the header and an AlcOffset element from alcOffsetSavedCal: CalVersion, the
        /// checksum, the time stamp, and Dac and Voltage groups with one Port_1 and one Port_2
        /// entry each. It closes AlcOffset only; the caller writes the end element that follows the
        /// header.
        /// </summary>
        private bool GenerateAlcOffsetFileToSave(XmlTextWriter w)
        {
            bool ret = true;
            GenerateALCHeader(w);
            DspConst.ALC_OFFSET_CAL_COEFF alcOffsetCalCoeff = alcOffsetSavedCal;
            w.WriteStartElement("AlcOffset");

            // Written as 1 here. ReadAlcOffsetDetail reads it back but does not keep it.
            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
            XMLHelper.WriteXMLElementInt("CheckSum", alcOffsetCalCoeff.Checksum, w);

            XMLHelper.WriteTimeStampStruct("TimeStamp", alcOffsetCalCoeff.time_stamp, w);
            w.WriteStartElement("Dac");
            // Two entries, matching the two-element arrays that CreateNewAlcOffsetCalStruct makes.
            for (int i = 0; i < 2; i++)
            {
                XMLHelper.WriteXMLElementUInt("Port_" + (i + 1).ToString(),
                    alcOffsetCalCoeff.dac[i], w);
            }
            w.WriteEndElement();
            w.WriteStartElement("Voltage");
            for (int i = 0; i < 2; i++)
            {
                XMLHelper.WriteXMLElementFloat("Port_" + (i + 1).ToString(),
                    alcOffsetCalCoeff.voltage[i], w);
            }
            w.WriteEndElement();
            w.WriteEndElement();
            return ret;
        }

        /// <summary>
        /// Stand-alone offset file: after the content it closes the last open element and ends the
        /// document. The writer is closed in finally even on failure. System exceptions are
        /// rethrown; others are logged and give false.
        /// </summary>
        private bool GenerateAlcOffsetFileToSave(string pathName)
        {
            bool ret = true;
            XmlTextWriter w = null;
            try
            {
                w = XMLHelper.CreateXMLFile(pathName);
                GenerateAlcOffsetFileToSave(w);
                w.WriteEndElement();
                w.WriteEndDocument();
                w.Flush();
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GenerateAlcOffsetFileToSave.", e);
                ret = false;
            }
            finally
            {
                if (w != null)
                {
                    w.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes all 26 bands of a Standard coefficient struct. Each element name is the
        /// ALC_BAND_TYPE name with Band inserted at index 3, so a name ALC_X becomes ALCBand_X, the
        /// prefix ReadAlcCalDataElement looks for. Each point is written as Point_j holding
        /// 'dac;power' or 'freq;level', and the stored counts decide how many points are written.
        /// Example: two power points with dac 100 and 200 and power -10 and -5 become Point_0
        /// '100;-10' and Point_1 '200;-5'. Numbers use current culture formatting, as Convert does
        /// when reading.
        /// </summary>
        private bool SaveVSAlcFile(XmlTextWriter w, ref DspConst.ALC_CAL_COEFFICIENTS coeff,
            DspConst.PORT_NUM_TYPE port, DspConst.FREQ_TYPE freqType)
        {
            bool ret = true;
            for (int i = 0; i < 26; i++)
            {
                string s = ((DspConst.ALC_BAND_TYPE)i).ToString();
                s = s.Insert(3, "Band");
                w.WriteStartElement(s);
                w.WriteStartElement("PowerCal");
                XMLHelper.WriteXMLElementUInt("PwrCalDataPoints", coeff.Alc_Cal[i].PwrCalDataPnts, w);
                w.WriteComment("Dac;PwrValue");
                // For structs from CreateNewAlcCoefficientCalStruct, the count must stay within
                // 200 power points and 45 level points.
                int num = (int)coeff.Alc_Cal[i].PwrCalDataPnts;
                for (int j = 0; j < num; j++)
                {
                    string s1 = coeff.Alc_Cal[i].Dac[j].ToString() + ";"
                        + coeff.Alc_Cal[i].Pwr[j].ToString();
                    XMLHelper.WriteXMLElementString("Point_" + j.ToString(), s1, w);
                }
                w.WriteEndElement();
                w.WriteStartElement("LevelCal");
                XMLHelper.WriteXMLElementUInt("LevelCalDataPoints", coeff.Alc_Cal[i].LvlCalDataPnts, w);
                w.WriteComment("freq;level");
                num = (int)coeff.Alc_Cal[i].LvlCalDataPnts;
                for (int j = 0; j < num; j++)
                {
                    string s1 = coeff.Alc_Cal[i].Freq[j].ToString() + ";"
                        + coeff.Alc_Cal[i].LvlPwrOfst[j].ToString();
                    XMLHelper.WriteXMLElementString("Point_" + j.ToString(), s1, w);
                }
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return ret;
        }

        /// <summary>
        /// Same layout as SaveVSAlcFile, but over 13 bands named from ALC_MODULAR_BB_BAND_TYPE.
        /// Once Band is inserted, the reader expects these names to contain ALCBand_MODBB_.
        /// </summary>
        private bool SaveModularBBAlcFile(XmlTextWriter w, ref DspConst.ALC_CAL_COEFFICIENTS coeff,
            DspConst.PORT_NUM_TYPE port, DspConst.FREQ_TYPE freqType)
        {
            bool ret = true;
            for (int i = 0; i < 13; i++)
            {
                string s = ((DspConst.ALC_MODULAR_BB_BAND_TYPE)i).ToString();
                s = s.Insert(3, "Band");
                w.WriteStartElement(s);
                w.WriteStartElement("PowerCal");
                XMLHelper.WriteXMLElementUInt("PwrCalDataPoints", coeff.Alc_Cal[i].PwrCalDataPnts, w);
                w.WriteComment("Dac;PwrValue");
                int num = (int)coeff.Alc_Cal[i].PwrCalDataPnts;
                for (int j = 0; j < num; j++)
                {
                    string s1 = coeff.Alc_Cal[i].Dac[j].ToString() + ";"
                        + coeff.Alc_Cal[i].Pwr[j].ToString();
                    XMLHelper.WriteXMLElementString("Point_" + j.ToString(), s1, w);
                }
                w.WriteEndElement();
                w.WriteStartElement("LevelCal");
                XMLHelper.WriteXMLElementUInt("LevelCalDataPoints", coeff.Alc_Cal[i].LvlCalDataPnts, w);
                w.WriteComment("freq;level");
                num = (int)coeff.Alc_Cal[i].LvlCalDataPnts;
                for (int j = 0; j < num; j++)
                {
                    string s1 = coeff.Alc_Cal[i].Freq[j].ToString() + ";"
                        + coeff.Alc_Cal[i].LvlPwrOfst[j].ToString();
                    XMLHelper.WriteXMLElementString("Point_" + j.ToString(), s1, w);
                }
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return ret;
        }

        /// <summary>
        /// Writes one band half of a port. It opens an element named after the FREQ_TYPE value
        /// (HIGH_FREQ or LOW_FREQ, the names ReadAlcCalPortDetail matches), then writes version,
        /// checksum, time stamp, two shaper DAC values named Band_0 and Band_1, and the band tables
        /// chosen by module type.
        /// </summary>
        private bool GenerateAlcCalFileToSave(XmlTextWriter w, ref DspConst.ALC_CAL_COEFFICIENTS coeff,
            DspConst.PORT_NUM_TYPE port, DspConst.FREQ_TYPE freqType)
        {
            bool ret = true;
            w.WriteStartElement(freqType.ToString());
            // Version, checksum and time stamp are written as held in the struct, and
            // ReadAlcCalCoeffDetail reads them back into the loaded struct.
            XMLHelper.WriteXMLElementUInt("CalVersion", coeff.Alc_Ver, w);
            XMLHelper.WriteXMLElementInt("CheckSum", coeff.Checksum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", coeff.time_stamp, w);
            w.WriteStartElement("ShaperDac");
            for (int i = 0; i < 2; i++)
            {
                XMLHelper.WriteXMLElementUInt("Band_" + i.ToString(),
                    coeff.Shaper_Dac[i], w);
            }
            w.WriteEndElement();
            w.WriteStartElement("AlcCalData");
            if (moduleType == MTEnum.ModuleType.Standard)
            {
                ret = SaveVSAlcFile(w, ref coeff, port, freqType);
            }
            else
            {
                ret = SaveModularBBAlcFile(w, ref coeff, port, freqType);
            }
            w.WriteEndElement();
            w.WriteEndElement();
            return ret;
        }

        /// <summary>
        /// Full cal file. WriteContentToFile closes its own outer element, so only the document end
        /// is written here. The writer is closed in finally. System exceptions are rethrown; others
        /// are logged and turned into false.
        /// </summary>
        private bool GenerateFileToSave(string pathName)
        {
            bool ret = true;
            XmlTextWriter w = null;
            try
            {
                w = XMLHelper.CreateXMLFile(pathName);
                WriteContentToFile(w);
                w.WriteEndDocument();
                w.Flush();
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SaveCal.", e);
                ret = false;
            }
            finally
            {
                if (w != null)
                {
                    w.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Standard files start with the header and the offset block; ModularBB files start with
        /// the header only. In simulation every port gets both bands. Otherwise a port appears only
        /// when it has a band cal, and only its existing bands are written. Port elements are named
        /// from PortNum plus _AlcCal, the suffix ReadCalDetail looks for. It returns true in every
        /// case.
        /// </summary>
        private bool WriteContentToFile(XmlTextWriter w)
        {
            if (moduleType == MTEnum.ModuleType.Standard)
            {
                GenerateAlcOffsetFileToSave(w);
            }
            else
            {
                GenerateALCHeader(w);
            }

            if (SysCtrl.IsSimulationMode)
            {
                foreach (IAlcPort a in AlcCalPorts)
                {
                    w.WriteStartElement(a.PortNum.ToString() + "_AlcCal");
                    DspConst.ALC_CAL_COEFFICIENTS coeff = ((AlcPort)a).HighBandSavedCal;
                    DspConst.ALC_CAL_COEFFICIENTS coeff2 = ((AlcPort)a).LowBandSavedCal;
                    GenerateAlcCalFileToSave(w, ref coeff, (DspConst.PORT_NUM_TYPE)a.PortNum, DspConst.FREQ_TYPE.HIGH_FREQ);
                    GenerateAlcCalFileToSave(w, ref coeff2, (DspConst.PORT_NUM_TYPE)a.PortNum, DspConst.FREQ_TYPE.LOW_FREQ);
                    w.WriteEndElement();
                }
            }
            else
            {
                foreach (IAlcPort a in AlcCalPorts)
                {
                    //only export existing parts
                    if ((a.HighBandCalInfo.CalExist) || (a.LowBandCalInfo.CalExist))
                    {
                        w.WriteStartElement(a.PortNum.ToString() + "_AlcCal");
                        if (a.HighBandCalInfo.CalExist)
                        {
                            DspConst.ALC_CAL_COEFFICIENTS coeff = ((AlcPort)a).HighBandSavedCal;
                            GenerateAlcCalFileToSave(w, ref coeff, (DspConst.PORT_NUM_TYPE)a.PortNum, DspConst.FREQ_TYPE.HIGH_FREQ);
                        }
                        if (a.LowBandCalInfo.CalExist)
                        {
                            DspConst.ALC_CAL_COEFFICIENTS coeff2 = ((AlcPort)a).LowBandSavedCal;
                            GenerateAlcCalFileToSave(w, ref coeff2, (DspConst.PORT_NUM_TYPE)a.PortNum, DspConst.FREQ_TYPE.LOW_FREQ);
                        }
                        w.WriteEndElement();
                    }
                }
            }
            w.WriteEndElement();
            return true;
        }

        /// <summary>
        /// True when an offset cal exists. For ModularBB, a band cal on any port also counts. For
        /// Standard only the offset cal is checked, so band cals without an offset give false.
        /// </summary>
        public bool AnyAlcCalExists()
        {
            bool retVal = false;
            if (AlcOffsetCalInfo.CalExist)
            {
                retVal = true;
            }
            if (!retVal && (moduleType == MTEnum.ModuleType.ModularBB))
            {
                foreach (IAlcPort a in AlcCalPorts)
                {
                    if ((a.HighBandCalInfo.CalExist) || (a.LowBandCalInfo.CalExist))
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Fresh offset struct with a time stamp and two-element dac and voltage arrays, the sizes
        /// the writer and readers index.
        /// </summary>
        private DspConst.ALC_OFFSET_CAL_COEFF CreateNewAlcOffsetCalStruct()
        {
            DspConst.ALC_OFFSET_CAL_COEFF coeff = new DspConst.ALC_OFFSET_CAL_COEFF();
            coeff.time_stamp = new DspConst.TIME_STAMP_STRUCT();
            coeff.dac = new uint[2];
            coeff.voltage = new float[2];
            return coeff;
        }

        /// <summary>
        /// Fresh coefficient struct sized for 26 bands even for ModularBB, which uses the first 13,
        /// with 200 power points and 45 level points per band. The band readers fill these arrays
        /// by index, so a file with more points or bands makes the reader that indexes past the end
        /// throw, log the error and return false.
        /// </summary>
        private DspConst.ALC_CAL_COEFFICIENTS CreateNewAlcCoefficientCalStruct()
        {
            DspConst.ALC_CAL_COEFFICIENTS coeff = new DspConst.ALC_CAL_COEFFICIENTS();
            coeff.time_stamp = new DspConst.TIME_STAMP_STRUCT();
            coeff.Shaper_Dac = new uint[2];
            coeff.Alc_Cal = new DspConst.ALC_CAL_DATA[26];

            for (int b = 0; b < 26; b++)
            {
                coeff.Alc_Cal[b] =
                    new DspConst.ALC_CAL_DATA();
                coeff.Alc_Cal[b].Dac = new uint[200];
                coeff.Alc_Cal[b].Pwr = new float[200];
                coeff.Alc_Cal[b].Freq = new double[45];
                coeff.Alc_Cal[b].LvlPwrOfst = new float[45];
            }
            return coeff;
        }

        /// <summary>
        /// Refreshes the saved structs from the DSP before a save: the offset when one exists, and
        /// for each port only the bands that exist, each in a fresh struct. In simulation nothing
        /// is read, and the saved structs stay as the caller set them.
        /// </summary>
        protected override void GetCal()
        {
            if (this.SysCtrl.IsSimulationMode)
            {
                return;
            }

            if (AlcOffsetCalInfo.CalExist)
            {
                GetAlcOffsetCal();
            }
            foreach (IAlcPort a in AlcCalPorts)
            {
                if (a.HighBandCalInfo.CalExist)
                {
                    DspConst.ALC_CAL_COEFFICIENTS coeff = CreateNewAlcCoefficientCalStruct();
                    GetAlcCal((DspConst.PORT_NUM_TYPE)a.PortNum, DspConst.FREQ_TYPE.HIGH_FREQ, ref coeff);
                    ((AlcPort)a).HighBandSavedCal = coeff;
                }
                if (a.LowBandCalInfo.CalExist)
                {
                    DspConst.ALC_CAL_COEFFICIENTS coeff = CreateNewAlcCoefficientCalStruct();
                    GetAlcCal((DspConst.PORT_NUM_TYPE)a.PortNum, DspConst.FREQ_TYPE.LOW_FREQ, ref coeff);
                    ((AlcPort)a).LowBandSavedCal = coeff;
                }
            }
        }

        /// <summary>
        /// Reads the offset coefficients from DSP channel 1 into a fresh alcOffsetSavedCal.
        /// </summary>
        private void GetAlcOffsetCal()
        {
            //simulation mode is not ready for write to the struct at this moment
            if (this.SysCtrl.IsSimulationMode)
            {
                return;
            }
            AC_IntCommonInterfaces.IDspChannelCollection dspChannels = this.SysCtrl.HamClass.DspChannelCollection;
            AC_IntCommonInterfaces.IDspChannel dspChannel = dspChannels.GetChannel(1);
            alcOffsetSavedCal = CreateNewAlcOffsetCalStruct();
            dspChannel.Query.GetAlcOffsetCal(ref alcOffsetSavedCal);
        }

        /// <summary>
        /// Replaces the caller's struct with a fresh one and fills it from DSP channel 1 for the
        /// given port, frequency half and module type.
        /// </summary>
        private void GetAlcCal(DspConst.PORT_NUM_TYPE port, DspConst.FREQ_TYPE freqType,
            ref DspConst.ALC_CAL_COEFFICIENTS coeffStruct)
        {
            if (this.SysCtrl.IsSimulationMode)
            {
                return;
            }
            AC_IntCommonInterfaces.IDspChannelCollection dspChannels = this.SysCtrl.HamClass.DspChannelCollection;
            AC_IntCommonInterfaces.IDspChannel dspChannel = dspChannels.GetChannel(1);
            coeffStruct = CreateNewAlcCoefficientCalStruct();
            dspChannel.Query.GetAlcCal(ref coeffStruct, port, freqType, moduleType);
        }

        #region IAlcCal Members

        /// <summary>
        /// Writes only the offset part. In simulation it writes a fresh struct stamped with the
        /// current time and fixed numbers (checksum 100, first dac 5, first voltage 5). Otherwise
        /// an offset cal must exist or HWController_MissingCal is thrown, and the data are
        /// refreshed from the DSP first. The file is marked read-only in finally, whether or not
        /// writing worked.
        /// </summary>
        public bool SaveAlcOffsetCal(string fileName)
        {
            bool retVal = true;
            try
            {
                if (SysCtrl.IsSimulationMode)
                {
                    alcOffsetSavedCal = CreateNewAlcOffsetCalStruct();
                    this.AssignTimeStampToNow(ref alcOffsetSavedCal.time_stamp);
                    alcOffsetSavedCal.Checksum = 100;
                    alcOffsetSavedCal.dac[0] = 5;
                    alcOffsetSavedCal.voltage[0] = (float)5;
                    retVal = GenerateAlcOffsetFileToSave(fileName);
                }
                else
                {
                    if (!AlcOffsetCalInfo.CalExist)
                    {
                        retVal = false;
                        throw new VNAException.VNASystemException(
                            VNAException.ExceptionEnum.HWController_MissingCal, "Cal does not exists.",
                            "No Calibration.");
                    }
                    GetCal();
                    retVal = GenerateAlcOffsetFileToSave(fileName);
                }
            }
            catch (VNAException.VNASystemException e)
            {
                retVal = false;
                throw e;
            }
            finally
            {
                SetFileReadOnly(fileName);
            }
            return retVal;
        }

        /// <summary>
        /// Writes into a writer the caller owns. In simulation all saved structs are replaced by
        /// fresh ones, and only the high band struct gets the current time. Otherwise
        /// AnyAlcCalExists must hold, and the DSP data are read before writing.
        /// </summary>
        public override bool SaveCal(XmlTextWriter w)
        {
            bool retVal = true;
            try
            {
                if (SysCtrl.IsSimulationMode)
                {
                    alcOffsetSavedCal = CreateNewAlcOffsetCalStruct();
                    this.AssignTimeStampToNow(ref alcOffsetSavedCal.time_stamp);
                    alcOffsetSavedCal.Checksum = 100;
                    foreach (IAlcPort a in AlcCalPorts)
                    {
                        DspConst.ALC_CAL_COEFFICIENTS coeff = 
                            CreateNewAlcCoefficientCalStruct();
                        AssignTimeStampToNow(ref coeff.time_stamp);
                        ((AlcPort)a).HighBandSavedCal = coeff;

                        coeff = CreateNewAlcCoefficientCalStruct();
                        ((AlcPort)a).LowBandSavedCal = coeff;
                        
                    }
                    retVal = WriteContentToFile(w);
                }
                else
                {
                    if (!AnyAlcCalExists())
                    {
                        retVal = false;
                        throw new VNAException.VNASystemException(
                            VNAException.ExceptionEnum.HWController_MissingCal, "Cal does not exists.",
                            "No Calibration.");
                    }

                    GetCal();                   
                    retVal = WriteContentToFile(w);
                }
            }
            catch (VNAException.VNASystemException e)
            {
                retVal = false;
                throw e;
            }
            return retVal;
        }

        /// <summary>
        /// File save. Standard modules need an offset cal and ModularBB modules need any cal, or
        /// HWController_MissingCal is thrown. In simulation fresh structs are filled as
        /// SaveCal(XmlTextWriter) does. The file is set read-only in finally, also after a throw.
        /// </summary>
        public override bool SaveCal(string fileName)
        {
            bool retVal = true;
            try
            {
                if (SysCtrl.IsSimulationMode)
                {
                    alcOffsetSavedCal = CreateNewAlcOffsetCalStruct();
                    this.AssignTimeStampToNow(ref alcOffsetSavedCal.time_stamp);
                    alcOffsetSavedCal.Checksum = 100;
                    foreach (IAlcPort a in AlcCalPorts)
                    {
                        DspConst.ALC_CAL_COEFFICIENTS coeff = CreateNewAlcCoefficientCalStruct();
                        AssignTimeStampToNow(ref coeff.time_stamp);
                        ((AlcPort)a).HighBandSavedCal = coeff;

                        coeff = CreateNewAlcCoefficientCalStruct();
                        ((AlcPort)a).LowBandSavedCal = coeff;
                    }
                    retVal = GenerateFileToSave(fileName);
                }
                else
                {
                    if (moduleType == MTEnum.ModuleType.Standard)
                    {
                        if (!AlcOffsetCalInfo.CalExist)
                        {
                            retVal = false;
                            throw new VNAException.VNASystemException(
                                VNAException.ExceptionEnum.HWController_MissingCal, "Cal does not exists.",
                                "No Calibration.");
                        }
                        GetCal();
                        retVal = GenerateFileToSave(fileName);
                    }
                    else
                    {
                        if (!AnyAlcCalExists())
                        {
                            retVal = false;
                            throw new VNAException.VNASystemException(
                                VNAException.ExceptionEnum.HWController_MissingCal, "Cal does not exists.",
                                "No Calibration.");
                        }
                        GetCal();
                        retVal = GenerateFileToSave(fileName);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                retVal = false;
                throw e;
            }    
            finally
            {
                SetFileReadOnly(fileName);
            }
            return retVal;
        }

        #endregion


        #region Load Related

        /// <summary>
        /// Called with the reader on the Dac start tag. Each Port_ child is read as an integer into
        /// dac in document order, starting at index 0, and the first end element the loop sees ends
        /// it. A third Port_ entry would index past the two-element array; that exception is logged
        /// and false is returned.
        /// </summary>
        private bool ReadAlcOffsetDacNumElement(XmlTextReader r)
        {
            bool retVal = true;
            string elementName = "";
            bool foundEndCalCoeffElement = false;
            int dacIndex = 0;
            try
            {
                while (!foundEndCalCoeffElement || dacIndex > 2)
                {
                    r.Read();

                    switch (r.NodeType)
                    {

                        case XmlNodeType.Element:
                            elementName = r.Name;
                            if (elementName.Contains("Port_"))
                            {
                                alcOffsetLoadedCal.dac[dacIndex] = (uint)r.ReadElementContentAsInt();
                                dacIndex++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            foundEndCalCoeffElement = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcOffsetDacNumElement of AlcCal.cs", e);
            }
            return retVal;
        }

        /// <summary>
        /// Same walk as the Dac reader, filling voltage from Port_ children read as floats.
        /// </summary>
        private bool ReadAlcOffsetVoltageElement(XmlTextReader r)
        {
            bool retVal = true;
            string elementName = "";
            bool foundEndCalCoeffElement = false;
            int voltageIndex = 0;
            try
            {
                while (!foundEndCalCoeffElement || voltageIndex > 2)
                {
                    r.Read();

                    switch (r.NodeType)
                    {

                        case XmlNodeType.Element:
                            elementName = r.Name;
                            if (elementName.Contains("Port_"))
                            {
                                alcOffsetLoadedCal.voltage[voltageIndex] = (float)r.ReadElementContentAsFloat();
                                voltageIndex++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            foundEndCalCoeffElement = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcOffsetVoltageElement of AlcCal.cs", e);
            }
            return retVal;
        }

        /// <summary>
        /// Reads the children of an offset block into alcOffsetLoadedCal. CalVersion is read and
        /// discarded. The loop ends at the first end element it sees, and it returns false if the
        /// stream ends first. LoadAlcOffsetCal calls it while the reader is on HardwareCal, so
        /// there the AlcOffset start tag matches no case and its children are read as if they were
        /// direct.
        /// </summary>
        private bool ReadAlcOffsetDetail(XmlTextReader r)
        {
            bool retVal = true;
            string elementName = "";
            bool foundEndCalCoeffElement = false;
            try
            {
                while (!foundEndCalCoeffElement)
                {
                    if (!r.Read())
                    {
                        retVal = false;
                        break;
                    }

                    switch (r.NodeType)
                    {

                        case XmlNodeType.Element:
                            elementName = r.Name;
                            switch (elementName)
                            {
                                case "CalVersion":
                                    r.ReadElementContentAsInt();
                                    break;
                                case "CheckSum":
                                    alcOffsetLoadedCal.Checksum = r.ReadElementContentAsInt();
                                    break;
                                case "TimeStamp":
                                    ReadTimeElement(r, ref alcOffsetLoadedCal.time_stamp);
                                    break;
                                case "Dac":
                                    ReadAlcOffsetDacNumElement(r);
                                    break;
                                case "Voltage":
                                    ReadAlcOffsetVoltageElement(r);
                                    break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            foundEndCalCoeffElement = true;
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
        /// Reads Band_ children into Shaper_Dac from index 0, in the order Band_0 and Band_1 were
        /// written.
        /// </summary>
        private bool ReadAlcShaperDacElement(XmlTextReader r,
            ref DspConst.ALC_CAL_COEFFICIENTS coeffs)
        {
            bool retVal = true;
            string elementName = "";
            bool foundEndCalCoeffElement = false;
            int shaperIndex = 0;
            try
            {
                while (!foundEndCalCoeffElement || shaperIndex > 2)
                {
                    r.Read();

                    switch (r.NodeType)
                    {

                        case XmlNodeType.Element:
                            elementName = r.Name;
                            if (elementName.Contains("Band_"))
                            {
                                coeffs.Shaper_Dac[shaperIndex] =
                                    (uint)r.ReadElementContentAsInt();
                                shaperIndex++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            foundEndCalCoeffElement = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcOffsetDacNumElement of AlcCal.cs", e);
            }
            return retVal;
        }

        #region Level Cal Band

        /// <summary>
        /// Reads one LevelCal block for the given band index. LevelCalDataPoints, matched by exact
        /// name, sets the count. Each Point_ value is split on ';' into Freq and LvlPwrOfst at the
        /// next free index, so points fill from 0 in document order whatever number the name
        /// carries. Example: '2000000;0.25' as the first point sets Freq[0] to 2000000 and
        /// LvlPwrOfst[0] to 0.25.
        /// </summary>
        private bool ReadAlcLevelCalBandElement(XmlTextReader r,
            ref DspConst.ALC_CAL_COEFFICIENTS coeffs, int band)
        {
            bool retVal = true;
            string elementName = "";
            bool foundEndCalCoeffElement = false;
            int pointsCount = 0;
            try
            {
                while (!foundEndCalCoeffElement)
                {
                    r.Read();

                    switch (r.NodeType)
                    {

                        case XmlNodeType.Element:
                            elementName = r.Name;
                            if (elementName.CompareTo("LevelCalDataPoints") == 0)
                            {
                                coeffs.Alc_Cal[band].LvlCalDataPnts = (uint)r.ReadElementContentAsInt();
                            }
                            else if (elementName.Contains("Point_"))
                            {
                                string elementString = r.ReadElementContentAsString();

                                string[] stringArray = elementString.Split(new char[] { ';' });
                                coeffs.Alc_Cal[band].Freq[pointsCount] =
                                   Convert.ToDouble(stringArray[0]);
                                coeffs.Alc_Cal[band].LvlPwrOfst[pointsCount] =
                                   Convert.ToSingle(stringArray[1]);
                                pointsCount++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            foundEndCalCoeffElement = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of ReadAlcLevelCalBandElement.cs", e);
            }
            return retVal;
        }
        #endregion

        #region Power Cal Band

        /// <summary>
        /// Same walk for a PowerCal block: PwrCalDataPoints sets the count, and each 'dac;power'
        /// pair fills Dac and Pwr. Convert.ToUInt32 rejects a negative or non-numeric dac, and that
        /// exception is logged and gives false.
        /// </summary>
        private bool ReadAlcPowerCalBandElement(XmlTextReader r,
            ref DspConst.ALC_CAL_COEFFICIENTS coeffs, int band)
        {
            bool retVal = true;
            string elementName = "";
            bool foundEndCalCoeffElement = false;
            int pointsCount = 0;
            try
            {
                while (!foundEndCalCoeffElement)
                {
                    r.Read();

                    switch (r.NodeType)
                    {

                        case XmlNodeType.Element:
                            elementName = r.Name;
                            if (elementName.CompareTo("PwrCalDataPoints") == 0)
                            {
                                coeffs.Alc_Cal[band].PwrCalDataPnts = (uint)r.ReadElementContentAsInt();
                            }
                            else if (elementName.Contains("Point_"))
                            {
                                string elementString = r.ReadElementContentAsString();

                                string[] stringArray = elementString.Split(new char[] { ';' });
                                coeffs.Alc_Cal[band].Dac[pointsCount] =
                                   Convert.ToUInt32(stringArray[0]);
                                coeffs.Alc_Cal[band].Pwr[pointsCount] =
                                   Convert.ToSingle(stringArray[1]);
                                pointsCount++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            foundEndCalCoeffElement = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcPowerCalBandElement of AlcCal.cs", e);
            }
            return retVal;
        }
        #endregion

        #region Alc Band Cal
        /// <summary>
        /// Dispatches a band element's PowerCal and LevelCal children to their readers with the
        /// same band index. The readers fill the caller's struct in place through ref.
        /// </summary>
        private bool ReadAlcBandElementDetail(XmlTextReader r,
            ref DspConst.ALC_CAL_COEFFICIENTS coeffs, int bandNum)
        {
            bool retVal = true;
            string elementName = "";
            bool foundEndCalCoeffElement = false;
            try
            {
                while (!foundEndCalCoeffElement)
                {
                    r.Read();

                    switch (r.NodeType)
                    {

                        case XmlNodeType.Element:
                            elementName = r.Name;
                            switch (elementName)
                            {
                                case "PowerCal":
                                    ReadAlcPowerCalBandElement(r, ref coeffs, bandNum);
                                    break;
                                case "LevelCal":
                                    ReadAlcLevelCalBandElement(r, ref coeffs, bandNum);
                                    break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            foundEndCalCoeffElement = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcBandElementDetail of AlcCal.cs", e);
            }
            return retVal;
        }
        #endregion

        /// <summary>
        /// Assigns band indices by the order of band elements, not by the name after the prefix:
        /// the third element that contains the prefix fills Alc_Cal[2]. The prefix is ALCBand_ for
        /// Standard and ALCBand_MODBB_ for ModularBB, matching what the writers produce.
        /// </summary>
        private bool ReadAlcCalDataElement(XmlTextReader r,
            ref DspConst.ALC_CAL_COEFFICIENTS coeffs)
        {
            
            bool retVal = true;
            string elementName = "";
            bool foundEndCalCoeffElement = false;
            int bandNum = 0;

            string bandPrefix = "ALCBand_";
            if (moduleType == MTEnum.ModuleType.ModularBB)
            {
                bandPrefix = "ALCBand_MODBB_";
            }                

            int maxBand = 26;
            if (moduleType == MTEnum.ModuleType.ModularBB)
            {
                maxBand = 13;
            }
            try
            {
                while (!foundEndCalCoeffElement || bandNum > maxBand)
                {
                    r.Read();

                    switch (r.NodeType)
                    {

                        case XmlNodeType.Element:
                            elementName = r.Name;
                            if (elementName.Contains(bandPrefix))
                            {
                                ReadAlcBandElementDetail(r, ref coeffs, bandNum);
                                bandNum++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            foundEndCalCoeffElement = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcCalDataElement of AlcCal.cs", e);
            }
            return retVal;
        }

        /// <summary>
        /// Reads one HIGH_FREQ or LOW_FREQ block into a fresh struct and stores it as the port's
        /// loaded cal for that half. The store runs after the catch, so a block that failed partway
        /// is still stored with whatever was read.
        /// </summary>
        private bool ReadAlcCalCoeffDetail(XmlTextReader r,
            DspConst.FREQ_TYPE freqType, AlcPort p)
        {
            bool retVal = true;
            string elementName = "";
            bool foundEndCalCoeffElement = false;
            DspConst.ALC_CAL_COEFFICIENTS coeffs = CreateNewAlcCoefficientCalStruct();
            
            try
            {
                while (!foundEndCalCoeffElement)
                {
                    r.Read();

                    switch (r.NodeType)
                    {

                        case XmlNodeType.Element:
                            elementName = r.Name;
                            switch (elementName)
                            {
                                case "CalVersion":
                                    coeffs.Alc_Ver = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "CheckSum":
                                    coeffs.Checksum = r.ReadElementContentAsInt();
                                    break;
                                case "TimeStamp":
                                    ReadTimeElement(r, ref coeffs.time_stamp);
                                    break;
                                case "ShaperDac":
                                    ReadAlcShaperDacElement(r, ref coeffs);
                                    break;
                                case "AlcCalData":
                                    ReadAlcCalDataElement(r, ref coeffs);
                                    break;                           
                            }
                            break;
                        case XmlNodeType.EndElement:
                            foundEndCalCoeffElement = true;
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
            if (freqType == DspConst.FREQ_TYPE.LOW_FREQ)
            {
                p.LowBandLoadedCal = coeffs;
            }
            else
            {
                p.HighBandLoadedCal = coeffs;
            }
            return retVal;
        }

        /// <summary>
        /// Reads one port element, reading each HIGH_FREQ and LOW_FREQ child and marking that half
        /// as read. The load methods later hand only marked halves to LoadCalFile.
        /// </summary>
        private bool ReadAlcCalPortDetail(XmlTextReader r,
            MTEnum.PortNumberEnum portNum)
        {
            bool retVal = true;
            string elementName = "";
            bool foundEndCalCoeffElement = false;
            try
            {
                AlcPort p = (AlcPort)AlcCalPorts[portNum];
                while (!foundEndCalCoeffElement)
                {
                    r.Read();

                    switch (r.NodeType)
                    {
                        
                        case XmlNodeType.Element:
                            elementName = r.Name;
                            switch (elementName)
                            {
                                case "HIGH_FREQ":
                                    ReadAlcCalCoeffDetail(r, DspConst.FREQ_TYPE.HIGH_FREQ, p);
                                    // The flag is set after the child is read, whatever that read
                                    // returned.
                                    p.HighBandLoadedCalRead = true;
                                    break;
                                case "LOW_FREQ":
                                    ReadAlcCalCoeffDetail(r, DspConst.FREQ_TYPE.LOW_FREQ, p);
                                    p.LowBandLoadedCalRead = true;
                                    break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            foundEndCalCoeffElement = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcCalDetail of AlcCal.cs", e);
            }
            return retVal;
        }

        /// <summary>
        /// Walks the top level of a cal file. AlcOffset goes to ReadAlcOffsetDetail and sets
        /// loadAlcOffsetRead, and each element whose name contains _AlcCal goes to
        /// ReadAlcCalPortDetail. It returns false when the stream ends before the closing end
        /// element.
        /// </summary>
        private bool ReadCalDetail(XmlTextReader r)
        {
            bool retVal = true;
            string elementName = "";
            bool foundEndCalCoeffElement = false;
            try
            {
                while (!foundEndCalCoeffElement)
                {
                    if (!r.Read())
                    {
                        retVal = false;
                        break;
                    }

                    switch (r.NodeType)
                    {

                        case XmlNodeType.Element:
                            elementName = r.Name;
                            if (elementName.CompareTo("AlcOffset") == 0)
                            {
                                ReadAlcOffsetDetail(r);
                                loadAlcOffsetRead = true;
                            }
                            else if (elementName.Contains("_AlcCal"))
                            {
                                // The port is taken from the element name by testing Port1 to
                                // Port4 in turn, so Port3_AlcCal maps to Port3. A name that
                                // matches none falls back to Port1.
                                MTEnum.PortNumberEnum port = MTEnum.PortNumberEnum.Port1;
                                if (elementName.Contains(MTEnum.PortNumberEnum.Port1.ToString()))
                                {
                                    port = MTEnum.PortNumberEnum.Port1;
                                }
                                else if (elementName.Contains(MTEnum.PortNumberEnum.Port2.ToString()))
                                {
                                    port = MTEnum.PortNumberEnum.Port2;
                                }
                                else if (elementName.Contains(MTEnum.PortNumberEnum.Port3.ToString()))
                                {
                                    port = MTEnum.PortNumberEnum.Port3;
                                }
                                else if (elementName.Contains(MTEnum.PortNumberEnum.Port4.ToString()))
                                {
                                    port = MTEnum.PortNumberEnum.Port4;
                                }
                                ReadAlcCalPortDetail(r, port);
                            }
                            break;
                        case XmlNodeType.EndElement:
                            foundEndCalCoeffElement = true;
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
        /// Loads only the offset part, from a file whose CalType is AlcCal. If HardwareCal or
        /// CalType is missing, calType is null, and the exception from CompareTo is logged and
        /// gives false. A wrong CalType throws HWController_InvalidCal to the caller. After a good
        /// parse the offset goes to LoadCalFile; on success a sweep start is requested, channel 1
        /// is committed and the front panel is enabled again. This path has no simulation mode
        /// check.
        /// </summary>
        public bool LoadAlcOffsetCal(string pathName)
        {
            bool retVal = true;          
            try
            {
                string calType;
                XmlTextReader r = new XmlTextReader(pathName);
                // Keeps the reader from resolving external DTDs or entities named in the file.
                r.XmlResolver = null;
                try
                {
                    alcOffsetLoadedCal = CreateNewAlcOffsetCalStruct();
                    r.ReadToFollowing("HardwareCal");
                    calType = r.GetAttribute("CalType");
                    if (calType.CompareTo("AlcCal") != 0)
                    {
                        retVal = false;
                        throw new VNAException.VNASystemException(
                       VNAException.ExceptionEnum.HWController_InvalidCal,
                       "File not valid for this cal.", "Invalid File");
                    }
                    retVal = ReadAlcOffsetDetail(r);
                    loadAlcOffsetRead = retVal;
                    if (retVal)
                    {
                        MTEnum.CalStatus readStatus = MTEnum.CalStatus.LoadCalFailed;
                        if (loadAlcOffsetRead)
                        {
                            HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.ALCOffset;
                            HardwareController.LoadCalFile(this);
                            readStatus = HardwareController.CurrentLoadCal.Status;
                            // Records the offset status and the file's time stamp before the
                            // result is checked. A failed load returns false at once and skips the
                            // sweep request.
                            LogLoadedAlcOffsetCal(readStatus);
                            if (readStatus != MTEnum.CalStatus.LoadCalOperationSucceessful)
                            {
                                retVal = false;
                                return retVal;
                            }

                            this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStartSweep);
                            SysCtrl.ForceCommit(MTEnum.ChannelEnum.Channel1);
                            this.SysCtrl.DisableFrontPanel(false);
                        }
                    }
                }
                finally
                {
                    if (r != null)
                    {
                        r.Close();
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AlcCal.cs", e);
            }
            return retVal;
        }

        /// <summary>
        /// This stream overload records per-band load failures only in the log, so it still returns
        /// true when a band fails. It returns false only when parsing or the offset load fails, or
        /// when the load throws.
        /// </summary>
        internal override bool LoadCal(XmlTextReader r)
        {
            bool retVal = true;
            try
            {
                // clear out existing loaded cal
                alcOffsetLoadedCal = CreateNewAlcOffsetCalStruct();
                loadAlcOffsetRead = false;

                // The read flags are cleared too, so only halves found in this stream are loaded.
                foreach (IAlcPort a in portCollections)
                {
                    ((AlcPort)a).LowBandLoadedCalRead = false;
                    ((AlcPort)a).HighBandLoadedCalRead = false;
                }

                retVal = ReadCalDetail(r);
                if (retVal)
                {
                    // In simulation only parsing happens, and nothing is handed to the hardware
                    // controller.
                    if (!SysCtrl.IsSimulationMode)
                    {
                        MTEnum.CalStatus readStatus = MTEnum.CalStatus.LoadCalFailed;
                        // Preset to failed, so a status left over from an earlier load cannot be
                        // read as success.
                        HardwareController.CurrentLoadCal.Status = MTEnum.CalStatus.LoadCalFailed;
                        if (loadAlcOffsetRead)
                        {
                            HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.ALCOffset;
                            HardwareController.LoadCalFile(this);
                            readStatus = HardwareController.CurrentLoadCal.Status;
                            LogLoadedAlcOffsetCal(readStatus);
                            if (readStatus != MTEnum.CalStatus.LoadCalOperationSucceessful)
                            {
                                retVal = false;
                                return retVal;
                            }
                        }
                        // Low half, then high half, for each port. CurrentLoadCal gets the cal
                        // name, frequency half and port before each LoadCalFile call.
                        foreach (IAlcPort a in portCollections)
                        {
                            if (((AlcPort)a).LowBandLoadedCalRead)
                            {
                                if (moduleType == MTEnum.ModuleType.Standard)
                                {
                                    HardwareController.CurrentLoadCal.CurrentCalName
                                        = MTEnum.HardwareCalEnum.ALCStandard;
                                }
                                else
                                {
                                    HardwareController.CurrentLoadCal.CurrentCalName
                                        = MTEnum.HardwareCalEnum.ModularBBAlcCal;
                                }
                                HardwareController.CurrentLoadCal.FreqType = DspConst.FREQ_TYPE.LOW_FREQ;
                                HardwareController.CurrentLoadCal.Port = (DspConst.PORT_NUM_TYPE)a.PortNum;
                                HardwareController.LoadCalFile(this);
                                readStatus = HardwareController.CurrentLoadCal.Status;
                                LogLoadedCal(MTEnum.HardwareCalBand.LowBand, readStatus, (AlcPort)a);
                            }

                            if (((AlcPort)a).HighBandLoadedCalRead)
                            {
                                if (moduleType == MTEnum.ModuleType.Standard)
                                {
                                    HardwareController.CurrentLoadCal.CurrentCalName
                                        = MTEnum.HardwareCalEnum.ALCStandard;
                                }
                                else
                                {
                                    HardwareController.CurrentLoadCal.CurrentCalName
                                        = MTEnum.HardwareCalEnum.ModularBBAlcCal;
                                }

                                HardwareController.CurrentLoadCal.FreqType = DspConst.FREQ_TYPE.HIGH_FREQ;
                                HardwareController.CurrentLoadCal.Port = (DspConst.PORT_NUM_TYPE)a.PortNum;
                                HardwareController.LoadCalFile(this);
                                readStatus = HardwareController.CurrentLoadCal.Status;
                                LogLoadedCal(MTEnum.HardwareCalBand.HighBand, readStatus, (AlcPort)a);
                            }
                        }
                        // After the loads a sweep start is requested, channel 1 is committed and
                        // the front panel is enabled again.
                        this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStartSweep);
                        SysCtrl.ForceCommit(MTEnum.ChannelEnum.Channel1);
                        this.SysCtrl.DisableFrontPanel(false);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AlcCal.cs", e);
            }
            return retVal;
        }

        /// <summary>
        /// File load that first checks CalType against AlcCal or ModularBBAlcCal, by module type; a
        /// mismatch throws HWController_InvalidCal. Outside simulation, a failed offset load
        /// returns false at once. A failed band load only sets false, and the remaining bands are
        /// still loaded and the sweep still requested. Example: Port1 low loads, Port1 high fails,
        /// then Port2 loads; the method returns false with Port1 low and Port2 in place.
        /// </summary>
        public override bool LoadCal(string pathName)
        {
            bool retVal = true;
            try
            {
                XmlTextReader r = new XmlTextReader(pathName);
                r.XmlResolver = null;
                try
                {
                    string calType;
                    alcOffsetLoadedCal = CreateNewAlcOffsetCalStruct();
                    r.ReadToFollowing("HardwareCal");
                    calType = r.GetAttribute("CalType");

                    string modeCheck = "AlcCal";

                    if (moduleType == MTEnum.ModuleType.ModularBB)
                    {
                        modeCheck = "ModularBBAlcCal";
                    }
                    if (calType.CompareTo(modeCheck) != 0)
                    {
                        retVal = false;
                        throw new VNAException.VNASystemException(
                       VNAException.ExceptionEnum.HWController_InvalidCal,
                       "File not valid for this cal.", 
                       "Invalid File");
                    }

                    loadAlcOffsetRead = false;
                    foreach (IAlcPort a in portCollections)
                    {
                        ((AlcPort)a).LowBandLoadedCalRead = false;
                        ((AlcPort)a).HighBandLoadedCalRead = false;
                    }

                    retVal = ReadCalDetail(r);
                    if (retVal)
                    {
                        if (!SysCtrl.IsSimulationMode)
                        {
                            MTEnum.CalStatus readStatus = MTEnum.CalStatus.LoadCalFailed;
                            HardwareController.CurrentLoadCal.Status = MTEnum.CalStatus.LoadCalFailed;
                            if (loadAlcOffsetRead)
                            {
                                HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.ALCOffset;
                                HardwareController.LoadCalFile(this);
                                readStatus = HardwareController.CurrentLoadCal.Status;
                                LogLoadedAlcOffsetCal(readStatus);
                                if (readStatus != MTEnum.CalStatus.LoadCalOperationSucceessful)
                                {
                                    retVal = false;
                                    return retVal;
                                }
                            }
                            foreach (IAlcPort a in portCollections)
                            {
                                if (((AlcPort)a).LowBandLoadedCalRead)
                                {
                                    if (moduleType == MTEnum.ModuleType.Standard)
                                    {
                                        HardwareController.CurrentLoadCal.CurrentCalName = 
                                            MTEnum.HardwareCalEnum.ALCStandard;
                                    }
                                    else
                                    {
                                        HardwareController.CurrentLoadCal.CurrentCalName = 
                                            MTEnum.HardwareCalEnum.ModularBBAlcCal;
                                    }
                                    HardwareController.CurrentLoadCal.FreqType = DspConst.FREQ_TYPE.LOW_FREQ;
                                    HardwareController.CurrentLoadCal.Port = (DspConst.PORT_NUM_TYPE)a.PortNum;
                                    HardwareController.LoadCalFile(this);
                                    readStatus = HardwareController.CurrentLoadCal.Status;
                                    LogLoadedCal(MTEnum.HardwareCalBand.LowBand, readStatus, (AlcPort)a);
                                    if (readStatus != MTEnum.CalStatus.LoadCalOperationSucceessful)
                                    {
                                        retVal = false;
                                    }
                                }

                                if (((AlcPort)a).HighBandLoadedCalRead)
                                {
                                    if (moduleType == MTEnum.ModuleType.Standard)
                                    {
                                        HardwareController.CurrentLoadCal.CurrentCalName
                                            = MTEnum.HardwareCalEnum.ALCStandard;
                                    }
                                    else
                                    {
                                        HardwareController.CurrentLoadCal.CurrentCalName
                                            = MTEnum.HardwareCalEnum.ModularBBAlcCal;
                                    }

                                    HardwareController.CurrentLoadCal.FreqType = DspConst.FREQ_TYPE.HIGH_FREQ;
                                    HardwareController.CurrentLoadCal.Port = (DspConst.PORT_NUM_TYPE)a.PortNum;
                                    HardwareController.LoadCalFile(this);
                                    readStatus = HardwareController.CurrentLoadCal.Status;
                                    LogLoadedCal(MTEnum.HardwareCalBand.HighBand, readStatus, (AlcPort)a);
                                    if (readStatus != MTEnum.CalStatus.LoadCalOperationSucceessful)
                                    {
                                        retVal = false;
                                    }
                                }
                            }
                            this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStartSweep);
                            SysCtrl.ForceCommit(MTEnum.ChannelEnum.Channel1);
                            this.SysCtrl.DisableFrontPanel(false);
                        }
                    }
                }
                finally
                {
                    if (r != null)
                    {
                        r.Close();
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AlcCal.cs", e);
            }
            return retVal;
        }

        /// <summary>
        /// On success, turns the file's time stamp fields into the offset status TimeStamp and
        /// marks the offset cal as existing; other statuses change nothing. A field out of range,
        /// such as month 13, makes the DateTime constructor throw, and the calling load method logs
        /// that before returning false.
        /// </summary>
        private void LogLoadedAlcOffsetCal(MTEnum.CalStatus status)
        {
            if ((status == MTEnum.CalStatus.OperationSucceessful) ||
                (status == MTEnum.CalStatus.LoadCalOperationSucceessful))
            {
                DspConst.TIME_STAMP_STRUCT stamp = alcOffsetLoadedCal.time_stamp;
                InternalCalInfo.TimeStamp =
                            new DateTime((int)stamp.Year, (int)stamp.Month, (int)stamp.Date,
                            (int)stamp.Hour, (int)stamp.Minute, (int)stamp.Second);
                InternalCalInfo.CalExist = true;
                MtELWrapper.WriteInfoToServiceLog("Alc Offset Cal Recalled. Cal completed on  " +
                    InternalCalInfo.TimeStamp.ToString());
            }
        }

        /// <summary>
        /// On success, sets the chosen band's status TimeStamp from the loaded struct's time stamp,
        /// marks the band as existing and logs it; other statuses change nothing. The local
        /// InternalCalInfo hides the inherited member. Both branches reassign it and calCoeffs
        /// before use, so the offset status is never written here.
        /// </summary>
        private void LogLoadedCal(MTEnum.HardwareCalBand bandType, 
            MTEnum.CalStatus status, AlcPort port)
        {
            
            HardwareCalStatus InternalCalInfo = this.InternalCalInfo;
            DspConst.ALC_CAL_COEFFICIENTS calCoeffs = port.HighBandLoadedCal;
            string theCal = "Alc Cal for ";
            if (moduleType == MTEnum.ModuleType.ModularBB)
            {
                theCal = "Modular-BB Alc Cal for ";
            }
            if ((status == MTEnum.CalStatus.OperationSucceessful) ||
                (status == MTEnum.CalStatus.LoadCalOperationSucceessful))
            {
                DspConst.TIME_STAMP_STRUCT stamp;
                if (bandType == MTEnum.HardwareCalBand.LowBand)
                {
                    calCoeffs = port.LowBandLoadedCal;
                    InternalCalInfo = (HardwareCalStatus)port.LowBandCalInfo;
                    stamp = calCoeffs.time_stamp;
                    InternalCalInfo.TimeStamp =
                                new DateTime((int)stamp.Year, (int)stamp.Month, (int)stamp.Date,
                                (int)stamp.Hour, (int)stamp.Minute, (int)stamp.Second);
                    InternalCalInfo.CalExist = true;
                    MtELWrapper.WriteInfoToServiceLog(theCal + port.PortNum.ToString()
                        + " LowBand Recalled.Cal Completed on " + InternalCalInfo.TimeStamp.ToString());
                }
                else
                {
                    InternalCalInfo = (HardwareCalStatus)port.HighBandCalInfo;
                    calCoeffs = port.HighBandLoadedCal;
                    stamp = calCoeffs.time_stamp;
                    InternalCalInfo.TimeStamp =
                                new DateTime((int)stamp.Year, (int)stamp.Month, (int)stamp.Date,
                                (int)stamp.Hour, (int)stamp.Minute, (int)stamp.Second);
                    InternalCalInfo.CalExist = true;
                    MtELWrapper.WriteInfoToServiceLog(theCal + port.PortNum.ToString()
                    + " HighBand Recalled.Cal Completed on " + InternalCalInfo.TimeStamp.ToString());
                }
            }
        }

        #endregion

        #endregion
    }   // class
}
