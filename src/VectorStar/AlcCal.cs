#region Using Directives

using System;
using AC_ManagedDspTypes;
using AC_IntCommonInterfaces;
using ObneTec;
using VallaLio.Impl.ActionClass;
using System.Collections.Generic;
using System.Xml;
using ObneTec.Utilities;

#endregion

namespace VallaLio.Impl.VectorStar
{
    /// <summary>
    /// Holds the ALC calibration state for one module: the per-port collection and step sequence
    /// used while performing, and the saved and loaded coefficient structures used for file
    /// transfer. It relays DisplayInfoUtil notifications as its own events and calls
    /// HardwareController.AbortCurrentCal on three of them: verification failures, power level band
    /// errors and out-of-range power readings.
    /// </summary>
    internal class AlcCal : BaseHardwareCal, IAlcCal
    {
        #region Private members
        /// <summary>
        /// Per-port data: the low and high band power meter channels, the band cal status objects,
        /// and the saved and loaded coefficients. It is created once in the constructor, sized by
        /// the maximum port.
        /// </summary>
        private IAlcCalPortCollection portCollections;
        /// <summary>
        /// Port set through CurrentPortPerform whenever the step index lands on a port/band step.
        /// The verify-failure event reports this port, and ActivePortPerform uses it as its index.
        /// </summary>
        private MTEnum.PortNumberEnum currentALCPortPerform;
        /// <summary>
        /// Ordered steps for the current run, indexed by currentStepNum. Every Perform entry point
        /// clears it through ClearAlcSequenceList and then appends to it, so nothing from an
        /// earlier run carries over.
        /// </summary>
        private List<IAlcSequence> alcSequenceNeeded;
        private MTEnum.ModuleType moduleType;
        /// <summary>
        /// Set to true only when a PerformSeparator step has been queued. ContinueNextStep consumes
        /// it once, and ClearAlcSequenceList resets it for every new run.
        /// </summary>
        private bool allowContinueStep;
        /// <summary>
        /// Index into alcSequenceNeeded. A value equal to the list's Count means every step has
        /// been handled, and CurrentAlcSequence then returns null.
        /// </summary>
        private int currentStepNum;

        /// <summary>
        /// Start parameters for band steps. Status holds the DSP start function, SubStatus the DSP
        /// port and MValue the power meter channel type; PerformCal rewrites SubStatus and MValue
        /// before every port/band step.
        /// </summary>
        private GenericStartThreeParam<DspConst.START_FUNCTION, DspConst.PORT_NUM_TYPE,
            DspConst.POWER_METER_CHANNEL_TYPE> genericStart;

        /// <summary>
        /// Offset coefficients that are written to file. They are filled by a DSP query in
        /// GetAlcOffsetCal, or with fixed values in simulation mode.
        /// </summary>
        private DspConst.ALC_OFFSET_CAL_COEFF alcOffsetSavedCal;
        /// <summary>
        /// Offset coefficients parsed from a file. Each load entry point replaces this with a fresh
        /// structure before parsing, so values from a previous file are not reused.
        /// </summary>
        private DspConst.ALC_OFFSET_CAL_COEFF alcOffsetLoadedCal;

        /// <summary>
        /// Copy of the step that was current just before CurrentStepNum last changed. LogStatus
        /// reports on this step because the index has already moved on when a completion arrives.
        /// </summary>
        private IAlcSequence prevSequence;
        /// <summary>
        /// Set when the parsed file contained an AlcOffset element; the load methods then send the
        /// offset cal to the hardware before any band cal.
        /// </summary>
        private bool loadAlcOffsetRead;

        /// <summary>
        /// Static, so it is shared by every AlcCal instance. It stops ListenToEvent from
        /// subscribing or unsubscribing twice, and the constructor sets it back to false.
        /// </summary>
        private static bool alreadyListening = false;
        /// <summary>
        /// Overall type requested by the last Perform call, published through AlcTypePerform's
        /// setter.
        /// </summary>
        private MTEnum.ALCPartialType alcTypePerform = MTEnum.ALCPartialType.AlcBoth;
        /// <summary>
        /// Backing value for CurrentAlcStep. It is updated by DSP step events, by PerformCal for
        /// offset steps, and by CurrentStepNum when an offset step finishes.
        /// </summary>
        private MTEnum.ALCPartialType currentAlcTypePerform = MTEnum.ALCPartialType.AlcOffset;
        /// <summary>
        /// Start function passed to HardwareController.Perform. PerformCal sets it for each offset
        /// step and each Both step before starting.
        /// </summary>
        private DspConst.START_FUNCTION startFunction = DspConst.START_FUNCTION.START_ALC_OFFSET_CAL;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the Alc verification fails
        /// </summary>
        public event EventHandler<AlcVerifyEventArgs> AlcVerifyFailStatusEvent;

        /// <summary>
        /// Raised when the current Alc step changes
        /// </summary>
        public event EventHandler<AlcStepEventArgs> CurrentAlcStepChangeEvent;

        /// <summary>
        /// Raised when the user has to act before the next step
        /// </summary>
        public event EventHandler InformUserInteractionNeededEvent;

        /// <summary>
        /// Raised on power meter errors
        /// </summary>
        public event EventHandler<TwoParamEventArgs<MTEnum.PowerMeterError, MTEnum.DisplayInfoType>> PowerMeterErrorEvent;

        /// <summary>
        /// Raised with the cal status
        /// </summary>
        public override event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalStatusEvent;

        /// <summary>
        /// Raised on the Alc max error
        /// </summary>
        public event EventHandler<TwoParamEventArgs<float, MTEnum.DisplayInfoType>> AlcMaxErrEvent;

        /// <summary>
        /// Raised on an Alc power level band error
        /// </summary>
        public event EventHandler<TwoParamEventArgs<MTEnum.ALCBandEnum, MTEnum.DisplayInfoType>> AlcPwrLevelBandEvent;

        /// <summary>
        /// Raised on Alc warnings
        /// </summary>
        public event EventHandler<TwoParamEventArgs<MTEnum.ALCWarningInfo, MTEnum.DisplayInfoType>> AlcWarningEvent;

        /// <summary>
        /// Raised when the overall type of Alc cal performed changes
        /// </summary>
        public event EventHandler<OneParamEventArg<MTEnum.ALCPartialType>> OverallAlcTypePerformEvent;

        /// <summary>
        /// Raised with Alc display info holding a double value
        /// </summary>
        public event EventHandler<DisplayInfoOneParamEventArgs<double>> AlcDisplayInfoWithDoubleValueEvent;

        #endregion

        #region General

        internal MTEnum.ModuleType ModuleType
        {
            get { return moduleType; }
            set { moduleType = value; }
        }

        /// <summary>
        /// Written by the CurrentStepNum setter with a fresh AlcSequence built from the step being
        /// left, and read by LogStatus.
        /// </summary>
        internal IAlcSequence PrevSequence
        {
            get { return prevSequence; }
            set { prevSequence = value; }
        }

        /// <summary>
        /// The constructor for the Alc. Cal class
        /// </summary>
        public AlcCal(IIHardwareCalController ctrl, MTEnum.PortNumberEnum maxPort, MTEnum.ModuleType type)
            : base(ctrl)
        {
            // The module type decides the hardware cal enum used, the file header name, the band
            // table size and whether an offset step is queued.
            moduleType = type;

            portCollections = new AlcCalPortCollection(maxPort);
            alcSequenceNeeded = new List<IAlcSequence>();

            allowContinueStep = false;

            // Defaults of START_ALC_MEAS_CAL, PORT_1 and CHAN_B. PerformCal overwrites the port
            // and channel before each band step, so these matter only until the first band step
            // starts.
            GenericStart = new GenericStartThreeParam<DspConst.START_FUNCTION, DspConst.PORT_NUM_TYPE, DspConst.POWER_METER_CHANNEL_TYPE>
                (DspConst.START_FUNCTION.START_ALC_MEAS_CAL,
                 DspConst.PORT_NUM_TYPE.PORT_1,
                 DspConst.POWER_METER_CHANNEL_TYPE.CHAN_B);

            // Resets the shared static flag, so a new instance subscribes afresh on its first
            // ListenToEvent(true).
            alreadyListening = false;
        }

        /// <summary>
        /// Whether to listen to event or not
        /// </summary>
        private void ListenToEvent(bool listen)
        {
            // With listen true and no subscription yet, attaches all seven handlers to
            // DisplayInfoUtil; with listen false and an active subscription, detaches them. The -=
            // lines work with newly created delegates because C# delegate equality compares the
            // target and the method, not the delegate instance. Any other combination does
            // nothing, so repeated calls are harmless. GetReadyForNewCal turns listening on, and
            // SetAbortCalStatus and HandleCalEnded turn it off.
            SystemControl sysCtrl = SysCtrl;
            if (listen && !alreadyListening)
            {
                sysCtrl.DisplayInfoUtil.AlcVerifyInfoEvent += new EventHandler<AlcVerifyEventArgs>(DisplayInfoUtil_AlcVerifyInfoEvent);
                sysCtrl.DisplayInfoUtil.AlcStepEvent += new EventHandler<OneParamEventArg<MTEnum.ALCPartialType>>
                    (DisplayInfoUtil_AlcStepEvent);
                sysCtrl.DisplayInfoUtil.AlcMaxErrEvent += new EventHandler<TwoParamEventArgs<float, MTEnum.DisplayInfoType>>(DisplayInfoUtil_AlcMaxErrEvent);
                sysCtrl.DisplayInfoUtil.AlcPwrLvlBandErrEvent += new EventHandler<TwoParamEventArgs<MTEnum.ALCBandEnum, MTEnum.DisplayInfoType>>
                   (DisplayInfoUtil_AlcPwrLvlBandErrEvent);
                sysCtrl.DisplayInfoUtil.UnsettledMeasurementFoundEvent += new EventHandler<DisplayInfoOneParamEventArgs<double>>
                    (DisplayInfoUtil_UnsettledMeasurementFoundEvent);
                sysCtrl.DisplayInfoUtil.AlcRelatedEvent += new EventHandler<TwoParamEventArgs<MTEnum.ALCWarningInfo, MTEnum.DisplayInfoType>>
                   (DisplayInfoUtil_AlcRelatedEvent);

                sysCtrl.DisplayInfoUtil.DisplayInfoWithDoubleEvent += new EventHandler<DisplayInfoOneParamEventArgs<double>>(DisplayInfoUtil_DisplayInfoWithDoubleEvent);

                // Recorded only after all seven handlers are attached, so the else branch below
                // detaches exactly the same set.
                alreadyListening = true;
            }
            else if (!listen && alreadyListening)
            {
                sysCtrl.DisplayInfoUtil.AlcVerifyInfoEvent -= new EventHandler<AlcVerifyEventArgs>(DisplayInfoUtil_AlcVerifyInfoEvent);
                sysCtrl.DisplayInfoUtil.AlcStepEvent -= new EventHandler<OneParamEventArg<MTEnum.ALCPartialType>>
                    (DisplayInfoUtil_AlcStepEvent);
                sysCtrl.DisplayInfoUtil.AlcMaxErrEvent -= new EventHandler<TwoParamEventArgs<float, MTEnum.DisplayInfoType>>(DisplayInfoUtil_AlcMaxErrEvent);
                sysCtrl.DisplayInfoUtil.AlcPwrLvlBandErrEvent -= new EventHandler<TwoParamEventArgs<MTEnum.ALCBandEnum, MTEnum.DisplayInfoType>>
                   (DisplayInfoUtil_AlcPwrLvlBandErrEvent);
                sysCtrl.DisplayInfoUtil.UnsettledMeasurementFoundEvent -= new EventHandler<DisplayInfoOneParamEventArgs<double>>
                    (DisplayInfoUtil_UnsettledMeasurementFoundEvent);
                sysCtrl.DisplayInfoUtil.AlcRelatedEvent -= new EventHandler<TwoParamEventArgs<MTEnum.ALCWarningInfo, MTEnum.DisplayInfoType>>
                   (DisplayInfoUtil_AlcRelatedEvent);

                sysCtrl.DisplayInfoUtil.DisplayInfoWithDoubleEvent -= new EventHandler<DisplayInfoOneParamEventArgs<double>>(DisplayInfoUtil_DisplayInfoWithDoubleEvent);

                alreadyListening = false;
            }
        }

        /// <summary>
        /// Builds text from the status type and the frequency in Arg1. ALC_PWR_MEAS_OUT_OF_RANGE is
        /// logged as an error and aborts the running cal; every other status is logged as info and
        /// the cal keeps running. The incoming args object is then forwarded to subscribers with
        /// its Msg filled in.
        /// </summary>
        void DisplayInfoUtil_DisplayInfoWithDoubleEvent(object sender, DisplayInfoOneParamEventArgs<double> e)
        {
            string str = "";
            str = GetMsgString(e.StatusType, e.Arg1);

            if (e.StatusType == MTEnum.DspStatusType.ALC_PWR_MEAS_OUT_OF_RANGE)
            {
                MtELWrapper.WriteErrorToServiceLog("Alc Cal Msg: " + str);
                HardwareController.AbortCurrentCal();
            }
            else
            {
                MtELWrapper.WriteInfoToServiceLog("Alc Cal Msg: " + str);
            }

            if (this.AlcDisplayInfoWithDoubleValueEvent != null)
            {
                // Msg is filled only when someone is subscribed, and the same object is forwarded
                // rather than a copy.
                e.Msg = str;
                this.AlcDisplayInfoWithDoubleValueEvent.Invoke(this, e);
            }
        }

        /// <summary>
        /// Formats the double as a frequency with units, then prefixes a message chosen by status
        /// type. Status types without a case leave result as the empty string, so callers get just
        /// an empty message for them.
        /// </summary>
        private string GetMsgString(MTEnum.DspStatusType statusType, double e)
        {
            string result = "";
            // The frequency text starts with a space and is computed before the switch, so it is
            // built even when the status has no matching case.
            string frequency = " " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero((double)e,
                      Terminator.TerminatorType.FREQ);

            switch (statusType)
            {
                case MTEnum.DspStatusType.DAC_PWR_NOT_PROPORTIONAL:
                    result = "Measured Power is not proportional to the level DAC number at freq:" + frequency;
                    break;
                case MTEnum.DspStatusType.ALC_VERIFY_TOO_LARGE:
                    result = "ALC verification error is greater than the spec. at freq:" + frequency;
                    break;
                case MTEnum.DspStatusType.ALC_MIN_ERROR_TOO_LARGE:
                    result = "Minimum power measurement is above the spec. at freq:" + frequency;
                    break;
                case MTEnum.DspStatusType.ALC_UNDER_COMPRESSION:
                    result = "Minimum power measurement is above default power at freq: " + frequency;
                    break;
                case MTEnum.DspStatusType.ALC_COMPRESSION:
                    result = "Maximum power measurement is below default power at freq: " + frequency;
                    break;
                case MTEnum.DspStatusType.ALC_UNSETTLED:
                    result = "Measured power is unsettled at freq:" + frequency;
                    break;
                case MTEnum.DspStatusType.ALC_PWR_MEAS_OUT_OF_RANGE:
                    result = "Power measurement out of range at freq:" + frequency;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Always uses the ALC_UNSETTLED wording for the service log, whatever status the args
        /// carry. The incoming args are forwarded unchanged, without setting Msg.
        /// </summary>
        void DisplayInfoUtil_UnsettledMeasurementFoundEvent(object sender, DisplayInfoOneParamEventArgs<double> e)
        {
            string str = "";
            str = GetMsgString(MTEnum.DspStatusType.ALC_UNSETTLED, e.Arg1);

            MtELWrapper.WriteInfoToServiceLog("Alc Cal Msg: " + str);

            if (this.AlcDisplayInfoWithDoubleValueEvent != null)
            {
                this.AlcDisplayInfoWithDoubleValueEvent.Invoke(this, e);
            }
        }

        /// <summary>
        /// Logs an error only for GAP_IN_CAL; every warning, including that one, is still forwarded
        /// to AlcWarningEvent. It does not abort the cal.
        /// </summary>
        void DisplayInfoUtil_AlcRelatedEvent(object sender, TwoParamEventArgs<MTEnum.ALCWarningInfo, MTEnum.DisplayInfoType> e)
        {
            if (e.Arg1 == MTEnum.ALCWarningInfo.GAP_IN_CAL)
            {
                MtELWrapper.WriteErrorToServiceLog("ALC -- power gap in alc cal.");
            }
            if (this.AlcWarningEvent != null)
            {
                this.AlcWarningEvent.Invoke(this, e);
            }
        }

        /// <summary>
        /// A band error is logged and the current cal is aborted before subscribers are told, so
        /// handlers of AlcPwrLevelBandEvent run after the abort request.
        /// </summary>
        void DisplayInfoUtil_AlcPwrLvlBandErrEvent(object sender, TwoParamEventArgs<MTEnum.ALCBandEnum, MTEnum.DisplayInfoType> e)
        {
            MtELWrapper.WriteInfoToServiceLog(GeneratePwrLvlBandError(e.Arg1));
            HardwareController.AbortCurrentCal();
            if (this.AlcPwrLevelBandEvent != null)
            {
                this.AlcPwrLevelBandEvent.Invoke(this, e);
            }
        }

        /// <summary>
        /// Unlike the band and verify handlers, a max-error report is only logged and forwarded;
        /// the cal is not aborted.
        /// </summary>
        void DisplayInfoUtil_AlcMaxErrEvent(object sender, TwoParamEventArgs<float, MTEnum.DisplayInfoType> e)
        {
            MtELWrapper.WriteInfoToServiceLog(GenerateAlcMaxError(e.Arg1));
            if (this.AlcMaxErrEvent != null)
            {
                this.AlcMaxErrEvent.Invoke(this, e);
            }
        }

        /// <summary>
        /// Goes through the CurrentAlcStep setter, so the DSP's step report also raises
        /// CurrentAlcStepChangeEvent with the current sequence's port and band.
        /// </summary>
        void DisplayInfoUtil_AlcStepEvent(object sender, OneParamEventArg<MTEnum.ALCPartialType> e)
        {
            this.CurrentAlcStep = e.Arg1;
        }

        #endregion

        #region GeneralSet

        /// <summary>
        /// Generic start members wrapper. Used to set the API flags for this class
        /// </summary>
        public GenericStartThreeParam<DspConst.START_FUNCTION, DspConst.PORT_NUM_TYPE,
            DspConst.POWER_METER_CHANNEL_TYPE> GenericStart
        {
            get { return genericStart; }
            set { genericStart = value; }
        }

        /// <summary>
        /// The start function for this class
        /// </summary>
        public DspConst.START_FUNCTION StartFunction { get { return startFunction; } set { startFunction = value; } }

        /// <summary>
        /// Builds a three-line service-log entry: a heading with the current time, a dashed
        /// separator, and "Fail " followed by the band text. The band's integer value indexes
        /// DiagnosticConstants.AlcBandString, so it must fall within that array.
        /// </summary>
        private string GeneratePwrLvlBandError(MTEnum.ALCBandEnum band)
        {
            string enter = "\r\n";
            string result = "Alc Pwr Lvl Band Error at " + DateTime.Now + enter;
            result += "-------------------------------------------" + enter;
            result += "Fail " + DiagnosticConstants.AlcBandString[(int)band];

            return result;
        }

        /// <summary>
        /// Formats the float with the GENERAL_1 terminator and ends it with a line break.
        /// </summary>
        private string GenerateAlcMaxError(float value)
        {
            string enter = "\r\n";
            string result = "Alc Max Error: " +(UnitConversion.GetAppropDisplayValueAndUnitsTrimZero((double)value, Terminator.TerminatorType.GENERAL_1)) + enter;

            return result;
        }

        /// <summary>
        /// Builds the verification report from the event's expected power, measured power and
        /// frequency, using the port held in CurrentPortPerform at the time of the failure.
        /// </summary>
        private string GenerateAlcVerifyError(AlcVerifyEventArgs e)
        {
            string enter = "\r\n";
            string result = "Alc Verification Fail at " + DateTime.Now + enter;
            result += "-------------------------------------------" + enter;
            result += "Port: " + CurrentPortPerform.ToString();
            result += "Expected Pwr: " + (UnitConversion.GetAppropDisplayValueAndUnitsTrimZero((double)e.ExpectedPwr, Terminator.TerminatorType.GENERAL_1)) + enter;
            result += "Measured Pwr: " + (UnitConversion.GetAppropDisplayValueAndUnitsTrimZero((double)e.MeasuredPwr, Terminator.TerminatorType.GENERAL_1)) + enter;
            result += "Verify Freq: " + (UnitConversion.GetAppropDisplayValueAndUnitsTrimZero((double)e.VerifyFreq, Terminator.TerminatorType.FREQ)) + enter;

            return result;
        }

        /// <summary>
        /// Logs, aborts the current cal, then raises a new AlcVerifyEventArgs that carries
        /// currentALCPortPerform together with the measured power, expected power and frequency
        /// from the DSP.
        /// </summary>
        void DisplayInfoUtil_AlcVerifyInfoEvent(object sender, AlcVerifyEventArgs e)
        {
            MtELWrapper.WriteErrorToServiceLog(GenerateAlcVerifyError(e));
            HardwareController.AbortCurrentCal();
            if (this.AlcVerifyFailStatusEvent != null)
            {
                this.AlcVerifyFailStatusEvent.Invoke(this, new AlcVerifyEventArgs(this.currentALCPortPerform, e.MeasuredPwr, e.ExpectedPwr, e.VerifyFreq));
            }
        }

        /// <summary>
        /// Gets or sets the current step this Alc Cal
        /// </summary>
        public int CurrentStepNum
        {
            get { return currentStepNum; }
            set
            {
                // Runs when the value changes or is 0, so the reset to 0 at the start of every run
                // always takes effect even if the index is already 0. The step being left is
                // copied into PrevSequence before the index moves.
                if (value != currentStepNum || value == 0)
                {
                    if (CurrentAlcSequence != null)
                    {
                        PrevSequence = new AlcSequence(CurrentAlcSequence.Step, CurrentAlcSequence.BandType, CurrentAlcSequence.PortUse);
                        // If the step just finished was an offset step and the DSP still reports
                        // the offset phase, the step value becomes AlcBoth, so later reads of
                        // CurrentAlcStep no longer show the offset phase.
                        if (CurrentAlcSequence.Step == MTEnum.ALCSequenceType.AlcOffset &&
                            CurrentAlcStep == MTEnum.ALCPartialType.AlcOffset)
                        {
                            this.currentAlcTypePerform = MTEnum.ALCPartialType.AlcBoth;
                        }
                    }
                    currentStepNum = value;
                    // After moving, a port/band step updates the active port and band. When the
                    // new index equals Count, CurrentAlcSequence is null and this is skipped.
                    // Example: with steps [Offset, Both P1 Low, Both P2 Low], going from 0 to 1
                    // sets PrevSequence to the offset step, then sets CurrentPortPerform to PORT_1
                    // and port 1's BandPerform to LowBand.
                    if (CurrentAlcSequence != null && CurrentAlcSequence.Step != MTEnum.ALCSequenceType.AlcOffset &&
                        CurrentAlcSequence.Step != MTEnum.ALCSequenceType.PerformSeparator)
                    {
                        CurrentPortPerform = CurrentAlcSequence.PortUse;
                    }
                }
            }
        }

        /// <summary>
        /// The step at currentStepNum, or null once the index has reached the end of the list.
        /// </summary>
        private IAlcSequence CurrentAlcSequence
        {
            get
            {
                if (AlcSequenceNeeded != null && currentStepNum < AlcSequenceNeeded.Count)
                {
                    return AlcSequenceNeeded[currentStepNum];
                }
                return null;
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
        /// Sets the action flag
        /// </summary>
        /// <param name="flag"></param>
        private void SetActionFlag(ActionBitField.Flag flag)
        {
            ActionClass.ActionFlag.SetOn(flag);
            ActionClass.SettingChanges();
        }

        /// <summary>
        /// Sets the Cal Completion status
        /// </summary>
        /// <param name="arg">Param containing the Cal Completion status</param>
        public override void SetCalCompletStatus(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            // raise the event
            if (this.CalStatusEvent != null)
            {
                // Subscribers see the status before the index moves, so CurrentAlcSequence still
                // refers to the step that just finished while they run.
                this.CalStatusEvent.Invoke(this, arg);
            }
            // Moving the index copies the finished step into PrevSequence, which is what LogStatus
            // and CalComplete then report on.
            CurrentStepNum++;
            // Continues only on success with the index not past the end. Example: with 3 steps,
            // after the third succeeds the index becomes 3, which equals Count, so the run goes to
            // CalComplete.
            if (arg.Arg1 == MTEnum.CalStatus.Success &&
                CurrentStepNum <= AlcSequenceNeeded.Count)
            {
                if (CurrentStepNum != AlcSequenceNeeded.Count)
                {
                    // Logs the step that just finished (PrevSequence) before anything else starts,
                    // so its status and time stamp are recorded first.
                    LogStatus(arg.Arg1);
                    HardwareController.InMultipleCals = true;
                    // While the system is sweeping, no next step is started here. At a
                    // PerformSeparator step, subscribers are told and the run waits for
                    // ContinueNextStep.
                    if (CurrentAlcSequence.Step != MTEnum.ALCSequenceType.PerformSeparator)
                    {
                        // continue
                        if (SysCtrl.SystemState != MTEnum.SystemStateEnum.SWEEPING)
                        {
                            PerformCal();
                            SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
                        }
                    }
                    else
                    {
                        if (this.InformUserInteractionNeededEvent != null)
                        {
                            this.InformUserInteractionNeededEvent.Invoke(this, null);
                        }
                    }
                }
                else
                {
                    // done with the alc cal tasks
                    CalComplete(arg);
                }
            }
            else
            {
                // Any failure, or an index past the end, ends the run; LogStatus then records the
                // failure against the step that just finished.
                CalComplete(arg);
            }
        }

        /// <summary>
        /// Clears the in-progress flag, asks for a sweep restart through SendStartSweep, commits
        /// the application, then logs the final step's status.
        /// </summary>
        private void CalComplete(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            HardwareController.CalInProgress = false;
            SetActionFlag(ActionBitField.Flag.SendStartSweep);
            SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
            LogStatus(arg.Arg1);
        }

        /// <summary>
        /// Gets the current active port being performed
        /// </summary>
        internal IAlcPort ActivePortPerform
        {
            get
            {
                // Indexes the port collection by the port that CurrentPortPerform last set.
                return AlcCalPorts[currentALCPortPerform];
            }
        }

        #endregion

        #region PublicReadOnly

        /// <summary>
        /// The Alc. Cal data for all ports
        /// </summary>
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
        /// Gets the Alc. Offset Cal Info
        /// </summary>
        public IHardwareCalStatus AlcOffsetCalInfo
        {
            get
            {
                // Exposes the base class's CalInfo, which holds the offset cal status.
                return CalInfo;
            }
            internal set
            {
                CalInfo = value;
            }
        }

        /// <summary>
        /// Gets the type of Alc. Cal being performed currently
        /// </summary>
        public MTEnum.ALCPartialType AlcTypePerform
        {
            get
            {
                return alcTypePerform;
            }
            // The event is raised on every assignment, including one that repeats the current
            // value.
            internal set
            {
                alcTypePerform = value;
                if (this.OverallAlcTypePerformEvent != null)
                {
                    this.OverallAlcTypePerformEvent.Invoke(this, new OneParamEventArg<MTEnum.ALCPartialType>(alcTypePerform));
                }
            }
        }

        #endregion

        #region Generic PreCalValidate and Initializer

        /// <summary>
        /// Resetting the flag together with the list means a separator queued by an earlier run
        /// cannot be continued into a new one.
        /// </summary>
        private void ClearAlcSequenceList()
        {
            allowContinueStep = false;
            AlcSequenceNeeded.Clear();
        }

        /// <summary>
        /// An offset-only run needs no power meter, so only other types check for one here.
        /// PerformCal checks again before every band step.
        /// </summary>
        private void CheckPowerMeterIfNeeded(MTEnum.ALCPartialType type)
        {
            if (type != MTEnum.ALCPartialType.AlcOffset)
            {
                CheckPowerMeter();
            }
        }

        /// <summary>
        /// Asks the PowerMeter control which meter is selected, and throws ALC_CAL_NO_POWER_METER
        /// when the answer is NONE.
        /// </summary>
        private void CheckPowerMeter()
        {
            MTEnum.PowerMeterTypeEnum selectedPowerMeter = ((PowerMeter)SysCtrl.PowerMeterControl).GetMeter();
            if (selectedPowerMeter == MTEnum.PowerMeterTypeEnum.NONE)
            {
                throw new VNAException.VNASystemException(VNAException.ExceptionEnum.ALC_CAL_NO_POWER_METER, "Power Meter not Available.", "Not Available.");
            }
        }

        private IApplication CurrentApp
        {
            get
            {
                return SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication;
            }
        }

        /// <summary>
        /// Prepares shared state for a run whose list is already built. The meter is checked before
        /// subscribing, so a missing meter throws without leaving handlers attached.
        /// </summary>
        private void GetReadyForNewCal(MTEnum.ALCPartialType type)
        {
            try
            {
                // Runs the setter even if the index is already 0. It copies step 0 into
                // PrevSequence, and if step 0 is a band step it sets the active port and band.
                // Example: for [Both P1 High, ...] this makes PORT_1 current with HighBand before
                // PerformCal starts.
                CurrentStepNum = 0;
                AlcTypePerform = type;
                CheckPowerMeterIfNeeded(type);
                ListenToEvent(true);
            }
            catch (VNAException.VNASystemException sysExp)
            {
                throw sysExp;
            }
            catch (VNAException.VNAArgumentException argExp)
            {
                throw argExp;
            }
        }

        /// <summary>
        /// Allow user to continue to next step of the Alc Sequence. This use carefully, need
        /// to comprehend the Alc Sequence.
        /// </summary>
        public void ContinueNextStep()
        {
            // Resumes a run paused at a separator: moves the index past the separator, starts that
            // step and commits. The flag is raised when the list is built, not when the separator
            // is reached, so this must be called only after InformUserInteractionNeededEvent.
            try
            {
                if (allowContinueStep)
                {
                    // The flag is cleared before advancing, so a second call throws
                    // CANNOT_PERFORM_NEXT_STEP.
                    allowContinueStep = false;
                    CurrentStepNum++;
                    PerformCal();
                    SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
                }
                else
                {
                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.CANNOT_PERFORM_NEXT_STEP,
                        "Cannot call ContinueNextStep, no step to follow", "Not Allowed.");
                }
            }
            catch (VNAException.VNAArgumentException arg)
            {
                throw arg;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets the step (offset, lowband, highband, etc.) currently performed
        /// </summary>
        public MTEnum.ALCPartialType CurrentAlcStep
        {
            get
            {
                return currentAlcTypePerform;
            }
            // The value is always stored. The change event is raised only when there is a current
            // sequence to supply port and band; without one, an error is logged instead.
            // Exceptions, including those from event handlers, are logged and not passed on to the
            // caller.
            internal set
            {
                try
                {
                    currentAlcTypePerform = value;
                    if (this.CurrentAlcStepChangeEvent != null)
                    {
                        if (CurrentAlcSequence != null)
                        {
                            this.CurrentAlcStepChangeEvent.Invoke(this, new AlcStepEventArgs(CurrentAlcSequence.PortUse,
                            currentAlcTypePerform, CurrentAlcSequence.BandType));
                        }
                        else
                        {
                            MtELWrapper.WriteErrorToEventLog("Alc Sequence is null.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception occurs in CurrentAlcStep in AlcCal.cs", ex);
                }
            }
        }

        /// <summary>
        /// Gets the current port that is performed
        /// </summary>
        public MTEnum.PortNumberEnum CurrentPortPerform
        {
            get
            {
                return currentALCPortPerform;
            }
            // Besides storing the port, it copies the current step's band into that port's
            // BandPerform for port/band steps. It reads CurrentAlcSequence without a null check,
            // so it needs a current step; the CurrentStepNum setter checks for one before calling
            // it.
            internal set
            {
                currentALCPortPerform = value;
                // set the band too
                if (CurrentAlcSequence.Step != MTEnum.ALCSequenceType.AlcOffset &&
                    CurrentAlcSequence.Step != MTEnum.ALCSequenceType.PerformSeparator)
                {
                    ((AlcPort)portCollections[currentALCPortPerform]).BandPerform =
                        CurrentAlcSequence.BandType;
                }
            }
        }

        /// <summary>
        /// Two-port runs need two different ports; equal ports throw ILLEGAL_ARGUMENT.
        /// </summary>
        private void ValidateProperPorts(MTEnum.PortNumberEnum firstPort,
            MTEnum.PortNumberEnum secondPort)
        {
             if (firstPort == secondPort)
             {
                 throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.ILLEGAL_ARGUMENT,
                     "First port is equal to Second Port, Not Allowed", "Bad Parameter");
             }
        }

        /// <summary>
        /// Rejects two equal power meter channels with ILLEGAL_ARGUMENT.
        /// </summary>
        private void ValidateProperPowerMeterChannel(MTEnum.PowerMeterChannel pA, MTEnum.PowerMeterChannel pB)
        {
             if (pA == pB)
             {
                 throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.ILLEGAL_ARGUMENT,
                    "Invalid power meter channel.", "Bad Parameter");
             }
        }

        /// <summary>
        /// Checks that the ports differ, then compares the channel each port uses for its chosen
        /// band. Example: if port 1's high band channel and port 2's low band channel are the same,
        /// a run with firstPortBand High and secondPortBand Low throws ILLEGAL_ARGUMENT.
        /// </summary>
        private void ValidateProperParamForTwoPort(MTEnum.PortNumberEnum firstPort,
            MTEnum.LowHighCalBand firstPortBand,
            MTEnum.PortNumberEnum secondPort,
            MTEnum.LowHighCalBand secondPortBand)
        {
            ValidateProperPorts(firstPort, secondPort);

            MTEnum.PowerMeterChannel pA;
            if (firstPortBand == MTEnum.LowHighCalBand.HighBand)
            {
                pA = this.portCollections[firstPort].HighBandPowerMeterChannel;
            }
            else
            {
                pA = this.portCollections[firstPort].LowBandPowerMeterChannel;
            }

            MTEnum.PowerMeterChannel pB;
            if (secondPortBand == MTEnum.LowHighCalBand.HighBand)
            {
                pB = this.portCollections[secondPort].HighBandPowerMeterChannel;
            }
            else
            {
                pB = this.portCollections[secondPort].LowBandPowerMeterChannel;
            }

            if (pA == pB)
            {
                throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.ILLEGAL_ARGUMENT,
                    "Invalid power meter channel.", "Bad Parameter");
            }
        }

        #endregion

        #region AlcSequenceGenerator

        /// <summary>
        /// Appends one port/band step, optionally after an offset step. An AlcOffset type always
        /// adds a single offset step and ignores port, band and includeAlcOffset. AlcBoth adds an
        /// offset step only when includeAlcOffset is true, then a Both step. Other types are cast
        /// by numeric value to ALCSequenceType, so both enums must share those values.
        /// </summary>
        private void GenerateALCSequence(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum port, MTEnum.LowHighCalBand band, bool includeAlcOffset)
        {
            try
            {
                IAlcSequence seq = null;
                switch (type)
                {
                    case MTEnum.ALCPartialType.AlcOffset:
                        seq = new AlcSequence(MTEnum.ALCSequenceType.AlcOffset);
                        AlcSequenceNeeded.Add(seq);
                        break;
                    case MTEnum.ALCPartialType.AlcBoth:
                        if (includeAlcOffset)
                        {
                            seq = new AlcSequence(MTEnum.ALCSequenceType.AlcOffset);
                            AlcSequenceNeeded.Add(seq);
                        }
                        seq = new AlcSequence(MTEnum.ALCSequenceType.Both, band, port);
                        AlcSequenceNeeded.Add(seq);
                        break;
                    default:
                        seq = new AlcSequence((MTEnum.ALCSequenceType)type, band, port);
                        AlcSequenceNeeded.Add(seq);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Logs and rethrows, so a failed append stops the calling Perform method.
                MtELWrapper.WriteErrorToEventLog("Error in GenerateAlcSequence in Alc.cs", ex);
                throw ex;
            }
        }

        #endregion

        #region PerformAlcCal


        /// <summary>
        /// Perform Alc Offset Cal
        /// </summary>
        /// <returns>Indicates whether alc cal offset is performing without any error.</returns>
        public bool PerformALCOffset()
        {
            // Queues a single offset step and starts it. A true result means the step started
            // without error; the cal's own outcome arrives later through SetCalCompletStatus.
            // Argument errors are rethrown, while other errors are logged and return false.
            bool bRtn = true;
            try
            {
                ClearAlcSequenceList();
                IAlcSequence seq = new AlcSequence(MTEnum.ALCSequenceType.AlcOffset);
                AlcSequenceNeeded.Add(seq);

                // The AlcOffset type makes GetReadyForNewCal skip the power meter check.
                GetReadyForNewCal(MTEnum.ALCPartialType.AlcOffset);
                PerformCal();
             }
            catch (VNAException.VNAArgumentException argExp)
            {
                bRtn = false;
                throw argExp;
            }
            catch (System.Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in PerformBothPorts in AlcCal.cs", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Generate DSP Time Stamp
        /// </summary>
        public override void GenerateDSPTimeStamp()
        {
            // Stamps the current time on the cal status of the current step: the offset cal info
            // for an offset step, otherwise the chosen port's high or low band cal info. It needs
            // a current step.
            if (CurrentAlcSequence.Step == MTEnum.ALCSequenceType.AlcOffset)
            {
                ((HardwareCalStatus)AlcOffsetCalInfo).DspTimeStamp = new TimeStamp(DateTime.Now);
            }
            else
            {
                AlcPort port = (AlcPort)portCollections[CurrentAlcSequence.PortUse];
                if (CurrentAlcSequence.BandType == MTEnum.LowHighCalBand.HighBand)
                {
                    ((HardwareCalStatus)port.HighBandCalInfo).DspTimeStamp = new TimeStamp(DateTime.Now);
                }
                else
                {
                    ((HardwareCalStatus)port.LowBandCalInfo).DspTimeStamp = new TimeStamp(DateTime.Now);
                }
            }
        }

        /// <summary>
        /// Perform cal
        /// </summary>
        private void PerformCal()
        {
            // Starts the current step. A separator step starts nothing. An offset step sets the
            // offset start function. A band step re-checks the power meter, then fills
            // genericStart with the DSP port and the band's power meter channel. The hardware cal
            // enum is ALC_OFFSET for offset steps, ALC_CAL on VNA_MAIN_FRAME, and MODBB_ALC_CAL
            // for other module types.
            try
            {
                if(CurrentAlcSequence.Step != MTEnum.ALCSequenceType.PerformSeparator)
                {
                    if (CurrentAlcSequence.Step == MTEnum.ALCSequenceType.AlcOffset)
                    {
                        CurrentAlcStep = MTEnum.ALCPartialType.AlcOffset;
                        StartFunction = DspConst.START_FUNCTION.START_ALC_OFFSET_CAL;
                    }
                    else
                    {
                        // Checked on every band step rather than once per run, so a meter that
                        // disappears mid-run stops the next step with a system exception.
                        CheckPowerMeter();

                        genericStart.SubStatus = ActionHelper.GetDSPPort(CurrentAlcSequence.PortUse);

                        IAlcPort port = this.portCollections[CurrentAlcSequence.PortUse];
                        if (CurrentAlcSequence.BandType == MTEnum.LowHighCalBand.HighBand)
                        {
                            // The channel follows the band: a HighBand step uses the port's high
                            // band channel, and any other band uses its low band channel.
                            genericStart.MValue = ActionHelper.GetDSPPowerMeterChannelType(port.HighBandPowerMeterChannel,
                                CurrentAlcSequence.BandType);
                        }
                        else
                        {
                            genericStart.MValue = ActionHelper.GetDSPPowerMeterChannelType(port.LowBandPowerMeterChannel,
                                CurrentAlcSequence.BandType);
                        }

                        // Only Both steps set genericStart.Status and StartFunction here; other
                        // band step types use whatever StartFunction already holds.
                        switch (CurrentAlcSequence.Step)
                        {
                            case MTEnum.ALCSequenceType.Both:
                                genericStart.Status = DspConst.START_FUNCTION.START_ALC_MEAS_CAL;
                                StartFunction = genericStart.Status;
                                break;
                        }
                    }

                    if (CurrentAlcSequence.Step == MTEnum.ALCSequenceType.AlcOffset)
                    {
                        HardwareController.Perform(StartFunction, this, MTEnum.HardwareCalEnum.ALC_OFFSET);
                    }
                    else if (moduleType == MTEnum.ModuleType.VNA_MAIN_FRAME)
                    {
                        HardwareController.Perform(StartFunction, this, MTEnum.HardwareCalEnum.ALC_CAL); 
                    }
                    else
                    {
                        HardwareController.Perform(StartFunction, this, MTEnum.HardwareCalEnum.MODBB_ALC_CAL);
                    }
                }
            }
            catch (VNAException.VNAArgumentException argExp)
            {
                throw argExp;
            }
            catch (VNAException.VNASystemException sysExp)
            {
                throw sysExp;
            }
            catch (System.Exception ex)
            {
                // Argument and system exceptions go to the caller, but any other exception is only
                // logged, so the caller sees no failure and no step is started.
                MtELWrapper.WriteErrorToEventLog("Exception in PerformCal in AlcCal.cs", ex);
            }
        }

        /// <summary>
        /// An offset step is wanted only when no offset cal exists and the module is not CMC.
        /// Example: offset cal missing on VNA_MAIN_FRAME gives true; offset cal missing on CMC
        /// gives false; offset cal present gives false either way.
        /// </summary>
        private bool DetermineIfNeedToDoALCOffset()
        {
            bool bRtn = true;
            if (AlcOffsetCalInfo.CalExist)
            {
                bRtn = false;
            }

            if (moduleType == MTEnum.ModuleType.CMC)
            {
                bRtn = false;
            }

            return bRtn;
        }

        /// <summary>
        /// Perform Both Ports Using the specified parameter for power meter calibration
        /// </summary>
        /// <param name="type">The type of Alc cal to perform</param>
        /// <param name="firstPort">The first port</param>
        /// <param name="firstPortBand">The first port's band</param>
        /// <param name="secondPort">The second port</param>
        /// <param name="secondPortBand">The second port's band</param>
        /// <returns>Indicates whether alc cal is performing without any error.</returns>
        public bool PerformBothPorts(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum firstPort,
            MTEnum.LowHighCalBand firstPortBand,
            MTEnum.PortNumberEnum secondPort,
            MTEnum.LowHighCalBand secondPortBand)
        {
            // Clears, validates ports and channels, queues the first port (with an offset step if
            // needed) and then the second port, prepares shared state and starts. Example: AlcBoth
            // on a VNA_MAIN_FRAME with no offset cal gives [Offset, Both P1 firstPortBand, Both P2
            // secondPortBand].
            bool bRtn = true;
            try
            {
                ClearAlcSequenceList();
                ValidateProperParamForTwoPort(firstPort, firstPortBand, secondPort, secondPortBand);

                // the first port should do an alc offset
                GenerateALCSequence(type, firstPort, firstPortBand, DetermineIfNeedToDoALCOffset());
                GenerateALCSequence(type, secondPort, secondPortBand, false);

                GetReadyForNewCal(type);
                PerformCal();
            }
            catch (VNAException.VNASystemException vnaEx)
            {
                bRtn = false;
                throw vnaEx;
            }
            catch (VNAException.VNAArgumentException argExp)
            {
                bRtn = false;
                throw argExp;
            }
            catch (System.Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in PerformBothPorts in AlcCal.cs", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Perform Both Ports Using the specified parameter for power meter calibration
        /// </summary>
        /// <param name="type">The type of Alc cal to perform</param>
        /// <param name="firstPort">The first port</param>
        /// <param name="secondPort">The second port</param>
        /// <param name="band">The band to perform</param>
        /// <returns>Indicates whether alc cal is performing without any error.</returns>
        public bool PerformBothPorts(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum firstPort,
            MTEnum.PortNumberEnum secondPort,
            MTEnum.HardwareCalBand band)
        {            
            // FULL_BAND queues two phases split by a separator. Any other band queues both ports
            // on one band: HIGH_BAND maps to HighBand and everything else to LowBand. In that
            // single-band case only the ports are validated, not the channels.
            bool bRtn = true;
            try
            {
                ClearAlcSequenceList();
                ValidateProperPorts(firstPort, secondPort);

                if (band == MTEnum.HardwareCalBand.FULL_BAND)
                {
                    // These two checks compare the channel pairs that the full-band list puts in
                    // the same phase: port 1 low with port 2 high, then port 1 high with port 2
                    // low.
                    ValidateProperPowerMeterChannel(this.portCollections[firstPort].LowBandPowerMeterChannel,
                        this.portCollections[secondPort].HighBandPowerMeterChannel);
                    ValidateProperPowerMeterChannel(this.portCollections[firstPort].HighBandPowerMeterChannel,
                        this.portCollections[secondPort].LowBandPowerMeterChannel);

                    // the first port should do an alc offset
                    GenerateALCSequence(type, firstPort,
                        MTEnum.LowHighCalBand.LowBand, DetermineIfNeedToDoALCOffset());
                    GenerateALCSequence(type, secondPort,
                            MTEnum.LowHighCalBand.HighBand, false);

                    // generate a separator
                    AlcSequenceNeeded.Add(new AlcSequence(MTEnum.ALCSequenceType.PerformSeparator));
                    // Example with an offset step needed: [Offset, Both P1 Low, Both P2 High,
                    // Separator, Both P1 High, Both P2 Low]. After index 2 completes, the index
                    // reaches 3 and the run waits for ContinueNextStep.
                    allowContinueStep = true;
                    GenerateALCSequence(type, firstPort,
                        MTEnum.LowHighCalBand.HighBand, false);
                    GenerateALCSequence(type, secondPort,
                            MTEnum.LowHighCalBand.LowBand, false);
                }
                else
                {
                    MTEnum.LowHighCalBand localBand = MTEnum.LowHighCalBand.LowBand;
                    if (band == MTEnum.HardwareCalBand.HIGH_BAND)
                    {
                        localBand = MTEnum.LowHighCalBand.HighBand;
                    }

                    // the first port should do an alc offset
                    GenerateALCSequence(type, firstPort, localBand, DetermineIfNeedToDoALCOffset());
                    GenerateALCSequence(type, secondPort, localBand, false);
                }
                GetReadyForNewCal(type);
                PerformCal();                
            }
            catch (VNAException.VNASystemException vnaEx)
            {
                bRtn = false;
                throw vnaEx;
            }
            catch (VNAException.VNAArgumentException argExp)
            {
                bRtn = false;
                throw argExp;
            }
            catch (System.Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in PerformBothPorts in AlcCal.cs", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Perform Both Ports for the specified band
        /// </summary>
        /// <param name="type">The type of Alc cal to perform</param>
        /// <param name="firstPort">The first port</param>
        /// <param name="secondPort">The second port</param>
        /// <param name="bandToPerformFirst">The band to perform first</param>
        /// <returns>Indicates whether alc cal is performing without any error.</returns>
        internal bool PerformBothPortsFullBand(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum firstPort,
            MTEnum.PortNumberEnum secondPort,
            MTEnum.LowHighCalBand bandToPerformFirst,
            bool swap,
            int PowerMterAddress)
        {
            // Queues port 1 on the first band and port 2 on the other, then, after a separator
            // when swap is true, port 1 on the other band and port 2 on the first. Only the ports
            // are validated. Example: HighBand first with swap true gives [Offset if needed, P1
            // High, P2 Low, Separator, P1 Low, P2 High].
            bool bRtn = true;
            try
            {
                ClearAlcSequenceList();
                ValidateProperPorts(firstPort, secondPort);

                MTEnum.LowHighCalBand localBand1 = MTEnum.LowHighCalBand.LowBand;
                MTEnum.LowHighCalBand localBand2 = MTEnum.LowHighCalBand.HighBand;

                // Any value other than HighBand keeps low band first.
                if (bandToPerformFirst == MTEnum.LowHighCalBand.HighBand)
                {
                    localBand1 = MTEnum.LowHighCalBand.HighBand;
                    localBand2 = MTEnum.LowHighCalBand.LowBand;
                }

                GenerateALCSequence(type, firstPort, localBand1, DetermineIfNeedToDoALCOffset());
                GenerateALCSequence(type, secondPort, localBand2, false);

                if (swap)
                {
                    AlcSequenceNeeded.Add(new AlcSequence(MTEnum.ALCSequenceType.PerformSeparator));
                    allowContinueStep = true;
                }
                GenerateALCSequence(type, firstPort, localBand2, false);
                GenerateALCSequence(type, secondPort, localBand1, false);
                
                GetReadyForNewCal(type);
                PerformCal();
            }
            catch (VNAException.VNASystemException vnaEx)
            {
                bRtn = false;
                throw vnaEx;
            }
            catch (VNAException.VNAArgumentException argExp)
            {
                bRtn = false;
                throw argExp;
            }
            catch (System.Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in PerformBothPorts in AlcCal.cs", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Perform Both Ports for Both band with a full range power meter
        /// </summary>
        /// <param name="type">The type of Alc cal to perform</param>
        /// <param name="firstPort">The first port</param>
        /// <param name="secondPort">The second port</param>
        /// <param name="bandToPerformFirst">The band to perform first</param>
        /// <returns>Indicates whether alc cal is performing without any error.</returns>
        public bool PerformBothPortsFullBandWithFullRangePowerMeter(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum firstPort,
            MTEnum.PortNumberEnum secondPort,
            MTEnum.LowHighCalBand bandToPerformFirst,
            int PowerMeterAddress
            )
        {
            // Passing swap false leaves out the separator, so all four band steps run back to back
            // without user action.
            bool bRtn = true;
            bRtn = PerformBothPortsFullBand(type, firstPort, secondPort, bandToPerformFirst, false, PowerMeterAddress); 
            return bRtn;
        }

        /// <summary>
        /// Perform Both Ports for Both band from 45MHz to 67GHz
        /// </summary>
        /// <param name="type">The type of Alc cal to perform</param>
        /// <param name="firstPort">The first port</param>
        /// <param name="secondPort">The second port</param>
        /// <param name="bandToPerformFirst">The band to perform first</param>
        /// <returns>Indicates whether alc cal is performing without any error.</returns>
        public bool PerformBothPortsFullBand(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum firstPort,
            MTEnum.PortNumberEnum secondPort,
            MTEnum.LowHighCalBand bandToPerformFirst,
            int PowerMeterAddress)
        {
            // Passing swap true adds the separator, so the run pauses halfway for
            // ContinueNextStep.
            bool bRtn = true;
            bRtn = PerformBothPortsFullBand(type, firstPort, secondPort, bandToPerformFirst, true, PowerMeterAddress);
            return bRtn;
        }

        /// <summary>
        /// Perform both ports with the specified band
        /// </summary>
        /// <param name="type">The type of Alc cal to perform</param>
        /// <param name="firstPort">The first port</param>
        /// <param name="secondPort">The second port</param>
        /// <param name="band">the band to perform</param>
        /// <returns></returns>
        public bool PerformBothPortsLowOrHighBand(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum firstPort,
            MTEnum.PortNumberEnum secondPort,
            MTEnum.LowHighCalBand band)
        {
            // Both ports use the same band, so only the ports are compared and the power meter
            // channels are not validated.
            bool bRtn = true;
            try
            {
                ClearAlcSequenceList();
                ValidateProperPorts(firstPort, secondPort);

                GenerateALCSequence(type, firstPort, band, DetermineIfNeedToDoALCOffset());
                GenerateALCSequence(type, secondPort, band, false);

                GetReadyForNewCal(type);
                PerformCal();
            }
            catch (VNAException.VNASystemException vnaEx)
            {
                bRtn = false;
                throw vnaEx;
            }
            catch (VNAException.VNAArgumentException argExp)
            {
                bRtn = false;
                throw argExp;
            }
            catch (System.Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in PerformBothPortsLowHighBand in AlcCal.cs", ex);
            }
            return bRtn;
        }
        /// <summary>
        /// Perform One port from 45MHz to 67GHz with the specified band using the 
        /// specified power meter channel.
        /// </summary>
        /// <param name="type">The type of Alc cal to perform</param>
        /// <param name="portNum">The port number</param>
        /// <param name="bandPerformFirst">The band to perform</param>
        /// <returns>Indicates whether alc cal is performing without any error.</returns>
        public bool PerformOnePortFullBandWithFullRangePowerMeter(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum portNum,
            MTEnum.LowHighCalBand bandPerformFirst)
        {
            // Passing swap false runs the first band and then the other with no pause.
            bool bRtn = true;
            bRtn = PerformOnePortFullBand(type, portNum, bandPerformFirst, false);
            return bRtn;
        }

        /// <summary>
        /// Perform One port from 45MHz to 67GHz with the specified band using the 
        /// specified power meter channel.
        /// </summary>
        /// <param name="type">The type of Alc cal to perform</param>
        /// <param name="portNum">The port number</param>
        /// <param name="bandPerformFirst">The band to perform</param>
        /// <param name="channel">The power meter channel</param>
        /// <returns>Indicates whether alc cal is performing without any error.</returns>
        public bool PerformOnePortFullBandWithFullRangePowerMeter(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum portNum,
            MTEnum.LowHighCalBand bandPerformFirst,
            MTEnum.PowerMeterChannel channel, int PowerMeterAddress)
        {
            bool bRtn = true;
            return bRtn;
        }

        internal bool PerformOnePortFullBand(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum portNum,
            MTEnum.LowHighCalBand bandPerformFirst,
            bool swap)
        {
            // Queues one port on bandPerformFirst and then on the other band, with a separator
            // between them when swap is true. Example: LowBand first, swap true, offset needed
            // gives [Offset, P1 Low, Separator, P1 High].
            bool bRtn = true;
            try
            {
                ClearAlcSequenceList();
                MTEnum.LowHighCalBand localBand1 = MTEnum.LowHighCalBand.LowBand;
                MTEnum.LowHighCalBand localBand2 = MTEnum.LowHighCalBand.HighBand;

                if (bandPerformFirst == MTEnum.LowHighCalBand.HighBand)
                {
                    localBand1 = MTEnum.LowHighCalBand.HighBand;
                    localBand2 = MTEnum.LowHighCalBand.LowBand;
                }

                GenerateALCSequence(type, portNum, localBand1, DetermineIfNeedToDoALCOffset());
                if (swap)
                {
                    AlcSequenceNeeded.Add(new AlcSequence(MTEnum.ALCSequenceType.PerformSeparator));
                    allowContinueStep = true;
                }
                GenerateALCSequence(type, portNum, localBand2, false);

                GetReadyForNewCal(type);
                PerformCal();
            }
            catch (VNAException.VNASystemException vnaEx)
            {
                bRtn = false;
                throw vnaEx;
            }
            catch (VNAException.VNAArgumentException argExp)
            {
                bRtn = false;
                throw argExp;
            }
            catch (System.Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in PerformBothPorts in AlcCal.cs", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Perform One port from 45MHz to 67GHz with the specified band using the 
        /// specified power meter channel.
        /// </summary>
        /// <param name="type">The type of Alc cal to perform</param>
        /// <param name="portNum">The port number</param>
        /// <param name="bandPerformFirst">The band to perform</param>
        /// <returns>Indicates whether alc cal is performing without any error.</returns>
        public bool PerformOnePortFullBand(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum portNum,
            MTEnum.LowHighCalBand bandPerformFirst)
        {
            // Passing swap true pauses between the two bands until ContinueNextStep is called.
            bool bRtn = true;
            bRtn = PerformOnePortFullBand(type, portNum, bandPerformFirst, true);
            return bRtn;
        }

        /// <summary>
        /// Perform One port with a specified band and power meter channel
        /// </summary>
        /// <param name="type">The type of Alc cal to perform</param>
        /// <param name="portNum">The port number</param>
        /// <param name="band">the band</param>
        /// <param name="channel">the power meter channel</param>
        /// <returns>Indicates whether alc cal is performing without any error.</returns>
        public bool PerformOnePortLowOrHighBand(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum portNum,
            MTEnum.LowHighCalBand band,
            MTEnum.PowerMeterChannel channel, int PowerMeterAddress)
        {
            bool bRtn = true;
            return bRtn;
        }

        /// <summary>
        /// Perform One port with the specified band
        /// </summary>
        /// <param name="type">The type of Alc cal to perform</param>
        /// <param name="portNum">The port number</param>
        /// <param name="band">the band</param>
        /// <returns>Indicates whether alc cal is performing without any error.</returns>
        public bool PerformOnePortLowOrHighBand(MTEnum.ALCPartialType type,
            MTEnum.PortNumberEnum portNum,
            MTEnum.LowHighCalBand band)
        {
            // Queues one port on a single band: HighBand selects the high band and any other value
            // the low band, with an offset step first when DetermineIfNeedToDoALCOffset says so.
            bool bRtn = true;
            try
            {
                ClearAlcSequenceList();
                if (band == MTEnum.LowHighCalBand.HighBand)
                {
                    GenerateALCSequence(type, portNum, MTEnum.LowHighCalBand.HighBand, DetermineIfNeedToDoALCOffset());
                }
                else
                {
                    GenerateALCSequence(type, portNum, MTEnum.LowHighCalBand.LowBand, DetermineIfNeedToDoALCOffset());
                }

                GetReadyForNewCal(type);
                PerformCal();
            }
            catch (VNAException.VNASystemException vnaEx)
            {
                bRtn = false;
                throw vnaEx;
            }
            catch (VNAException.VNAArgumentException argExp)
            {
                bRtn = false;
                throw argExp;
            }
            catch (System.Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in PerformBothPorts in AlcCal.cs", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Performs the Alc Cal. 
        /// </summary>
        public override void Perform()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Gets the band string.
        /// </summary>
        /// <param name="band"></param>
        /// <returns></returns>
        public static string GetBandString(MTEnum.LowHighCalBand band)
        {
            // Every value other than HighBand gives "Low Band".
            if (band == MTEnum.LowHighCalBand.HighBand)
            {
                return "High Band";
            }
            return "Low Band";
        }

        /// <summary>
        /// Returns the DSP time stamp that LogStatus assigns for a finished step. For an offset
        /// step that is the base InternalCalInfo stamp; otherwise it is the stamp
        /// GenerateDSPTimeStamp wrote on the port's high or low band cal info.
        /// </summary>
        private ITimeStamp GetAppropriateDspTimeStamp(IAlcSequence sequence)
        {
            ITimeStamp tempTS = InternalCalInfo.DspTimeStamp;
            if (sequence.Step == MTEnum.ALCSequenceType.AlcOffset)
            {
                return tempTS;
            }
            if (sequence.BandType == MTEnum.LowHighCalBand.HighBand)
            {
                tempTS = ((HardwareCalStatus)portCollections[sequence.PortUse].HighBandCalInfo).DspTimeStamp;
            }
            else
            {
                tempTS = ((HardwareCalStatus)portCollections[sequence.PortUse].LowBandCalInfo).DspTimeStamp;
            }
            return tempTS;
        }

        #endregion

        #region CalBaseMethod

        /// <summary>
        /// Log the status of the Cal Performed
        /// </summary>
        /// <param name="status"></param>
        public override void LogStatus(MTEnum.CalStatus status)
        {
            // get the correct log message
            if (PrevSequence != null)
            {
                // Reports on PrevSequence, the step that just finished, because
                // SetCalCompletStatus moves the index before logging. With no finished step it
                // does nothing.
                if (PrevSequence.Step == MTEnum.ALCSequenceType.AlcOffset)
                {
                    // The status is recorded whatever it is. Only on success is the time stamp
                    // assigned, the offset cal marked as existing, and the completion logged.
                    InternalCalInfo.LastCalPerformStatus = status;
                    if (status == MTEnum.CalStatus.Success)
                    {
                        AssignTimeStampToDSPTimeStamp();
                        InternalCalInfo.CalExist = true;
                        InternalCalInfo.LastCalPerformStatus = MTEnum.CalStatus.Success;
                        MtELWrapper.WriteInfoToServiceLog("Alc Offset Cal Completed on " + InternalCalInfo.TimeStamp.ToString());
                    }
                    else
                    {
                        MtELWrapper.WriteInfoToServiceLog("Alc Offset Cal Fail, attempted on " + DateTime.Now.ToString());
                    }
                }
                else
                {
                    // The band status object is looked up before AssignBandStatus runs, and it
                    // supplies the TimeStamp shown in the success message.
                    IHardwareCalStatus calInfo = null;
                    if (PrevSequence.BandType == MTEnum.LowHighCalBand.HighBand)
                    {
                        calInfo = portCollections[PrevSequence.PortUse].HighBandCalInfo;
                    }
                    else
                    {
                        calInfo = portCollections[PrevSequence.PortUse].LowBandCalInfo;
                    }

                    string baseString = "Alc Cal for ";
                    if (moduleType == MTEnum.ModuleType.CMC)
                    {
                        // CMC modules get a different prefix in their log text.
                        baseString = "Modular-BB Alc Cal for ";
                    }

                    if (status == MTEnum.CalStatus.Success)
                    {
                        // set the correct dsptimestamp
                        ((AlcPort)portCollections[PrevSequence.PortUse]).AssignBandStatus(true, status,
                            PrevSequence.BandType, GetAppropriateDspTimeStamp(PrevSequence));
                        MtELWrapper.WriteInfoToServiceLog(baseString + PrevSequence.PortUse + " " + GetBandString(PrevSequence.BandType) +
                            " Completed on " + calInfo.TimeStamp.ToString());
                    }
                    else
                    {
                        MtELWrapper.WriteInfoToServiceLog(baseString + PrevSequence.PortUse + " " + GetBandString(PrevSequence.BandType) +
                            " Fail, attempted on " + DateTime.Now.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Sets the cal status to abort
        /// </summary>
        /// <param name="arg">The param includes the status</param>
        public override void SetAbortCalStatus(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            // The base handles the abort status first, then the handlers are detached so later DSP
            // notifications no longer reach this instance.
            base.SetAbortCalStatus(arg);
            ListenToEvent(false);
        }

        /// <summary>
        /// Handle if the cal has ended
        /// </summary>
        public override void HandleCalEnded()
        {
            // Base end handling and unsubscribing happen only once the index has reached the end
            // of the list. An end reported while steps remain leaves the handlers attached.
            if (CurrentStepNum >= AlcSequenceNeeded.Count)
            {
                base.HandleCalEnded();
                ListenToEvent(false);
            }
        }

        /// <summary>
        /// Inform power meter errors to the middle tier
        /// </summary>
        /// <param name="error">The error enum</param>
        /// <param name="displayType">The display info type</param>
        public override void InformPowerMeterErrors(MTEnum.PowerMeterError error, MTEnum.DisplayInfoType displayType)
        {
            // Forwards the error and its display type unchanged to PowerMeterErrorEvent
            // subscribers.
            if (PowerMeterErrorEvent != null)
            {
                PowerMeterErrorEvent.Invoke(this, new TwoParamEventArgs<MTEnum.PowerMeterError, MTEnum.DisplayInfoType>(error, displayType));
            }
        }

        #endregion

        #region SaveCal

        internal DspConst.ALC_OFFSET_CAL_COEFF AlcOffsetSavedCalSetup
        {
            get { return alcOffsetSavedCal; }
            set { alcOffsetSavedCal = value; }
        }

        internal DspConst.ALC_OFFSET_CAL_COEFF AlcOffsetLoadedCalSetup
        {
            get { return alcOffsetLoadedCal; }
            set { alcOffsetLoadedCal = value; }
        }

        /// <summary>
        /// Writes the header named "AlcCal" for VNA_MAIN_FRAME and "ModularBBAlcCal" for every
        /// other module type; LoadCal(string) compares the file's CalType against these names. It
        /// always returns true.
        /// </summary>
        private bool GenerateALCHeader(XmlTextWriter w)
        {
            bool bRtn = true;

            if (moduleType == MTEnum.ModuleType.VNA_MAIN_FRAME)
            {
                GenerateHeader("AlcCal", w);
            }
            else
            {
                GenerateHeader("ModularBBAlcCal", w);
            }

            return bRtn;
        }

        /// <summary>
        /// Writes the header, then an AlcOffset element with CalVersion 1, the checksum, the time
        /// stamp, and Dac and Voltage groups holding Port_1 and Port_2. Only AlcOffset is closed
        /// here; the caller writes the end element that matches the header.
        /// </summary>
        private bool GenerateAlcOffsetFileToSave(XmlTextWriter w)
        {
            bool bRtn = true;

            GenerateALCHeader(w);

            w.WriteStartElement("AlcOffset");
            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
            XMLHelper.WriteXMLElementInt("CheckSum", alcOffsetSavedCal.Checksum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", alcOffsetSavedCal.time_stamp, w);

            w.WriteStartElement("Dac");
            // Two entries, matching the two-element dac and voltage arrays made by
            // CreateNewAlcOffsetCalStruct; i + 1 gives the names Port_1 and Port_2.
            for (int i = 0; i < 2; i++)
            {
                XMLHelper.WriteXMLElementUInt("Port_" + (i + 1).ToString(),
                    alcOffsetSavedCal.dac[i], w);
            }
            w.WriteEndElement();

            w.WriteStartElement("Voltage");
            for (int i = 0; i < 2; i++)
            {
                XMLHelper.WriteXMLElementFloat("Port_" + (i + 1).ToString(),
                    alcOffsetSavedCal.voltage[i], w);
            }
            w.WriteEndElement();

            w.WriteEndElement();

            return bRtn;
        }
        
        /// <summary>
        /// Creates the file, writes the offset content, closes the header element and the document,
        /// then flushes. System exceptions are rethrown; other exceptions are logged and give
        /// false. The writer is closed in every case.
        /// </summary>
        private bool GenerateAlcOffsetFileToSave(string pathName)
        {
            bool bRtn = true;
            XmlTextWriter w = null;
            try
            {
                w = XMLHelper.CreateXMLFile(pathName);

                GenerateAlcOffsetFileToSave(w);

                w.WriteEndElement();
                w.WriteEndDocument();

                w.Flush();
            }
            catch (VNAException.VNASystemException ex)
            {
                bRtn = false;
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GenerateAlcOffsetFileToSave.", ex);
                bRtn = false;
            }
            finally
            {
                if (w != null)
                {
                    w.Close();
                }                
            }
            return bRtn;
        }

        /// <summary>
        /// Writes 26 band elements from the coefficient table. Each holds a PowerCal group of
        /// "Dac;Pwr" points and a LevelCal group of "Freq;LvlPwrOfst" points, with each point count
        /// taken from the structure. Those counts must not exceed the array sizes set in
        /// CreateNewAlcCoefficientCalStruct.
        /// </summary>
        private bool SaveVSAlcFile(XmlTextWriter w, 
            ref DspConst.ALC_CAL_COEFFICIENTS coeff, 
            DspConst.PORT_NUM_TYPE port,
            DspConst.FREQ_TYPE freqType)
        {
            bool bRtn = true;

            for (int i = 0; i < 26; i++)
            {
                string baseStr = ((DspConst.ALC_BAND_TYPE)i).ToString();
                // Inserting "Band" at index 3 turns a name that starts with "ALC_" into one that
                // starts with "ALCBand_", the prefix ReadAlcCalDataElement looks for. Example:
                // "ALC_" followed by the rest becomes "ALCBand_" followed by the same rest.
                baseStr = baseStr.Insert(3, "Band");
                w.WriteStartElement(baseStr);

                w.WriteStartElement("PowerCal");
                XMLHelper.WriteXMLElementUInt("PwrCalDataPoints", 
                    coeff.Alc_Cal[i].PwrCalDataPnts, w);
                // The XML comment is a Comment node, which the readers' switch statements skip.
                w.WriteComment("Dac;PwrValue");
                int num = (int)coeff.Alc_Cal[i].PwrCalDataPnts;
                for (int j = 0; j < num; j++)
                {
                    string result = coeff.Alc_Cal[i].Dac[j].ToString() + ";" +
                        coeff.Alc_Cal[i].Pwr[j].ToString();
                    XMLHelper.WriteXMLElementString("Point_" + j.ToString(), result, w);
                }
                w.WriteEndElement();

                w.WriteStartElement("LevelCal");
                XMLHelper.WriteXMLElementUInt("LevelCalDataPoints",
                    coeff.Alc_Cal[i].LvlCalDataPnts, w);
                w.WriteComment("freq;level");
                num = (int)coeff.Alc_Cal[i].LvlCalDataPnts;
                for (int j = 0; j < num; j++)
                {
                    string result = coeff.Alc_Cal[i].Freq[j].ToString() + ";" +
                        coeff.Alc_Cal[i].LvlPwrOfst[j].ToString();
                    XMLHelper.WriteXMLElementString("Point_" + j.ToString(), result, w);
                }
                w.WriteEndElement();

                w.WriteEndElement();
            }

            return bRtn;
        }

        /// <summary>
        /// Same layout as SaveVSAlcFile but with 13 bands named from ALC_MODULAR_BB_BAND_TYPE. For
        /// CMC modules the reader expects the "ALCBand_MODBB_" prefix on these names.
        /// </summary>
        private bool SaveModularBBAlcFile(XmlTextWriter w,
            ref DspConst.ALC_CAL_COEFFICIENTS coeff,
            DspConst.PORT_NUM_TYPE port,
            DspConst.FREQ_TYPE freqType)
        {
            bool bRtn = true;

            for (int i = 0; i < 13; i++)
            {
                string baseStr = ((DspConst.ALC_MODULAR_BB_BAND_TYPE)i).ToString();
                baseStr = baseStr.Insert(3, "Band");
                w.WriteStartElement(baseStr);

                w.WriteStartElement("PowerCal");
                XMLHelper.WriteXMLElementUInt("PwrCalDataPoints",
                    coeff.Alc_Cal[i].PwrCalDataPnts, w);
                w.WriteComment("Dac;PwrValue");
                int num = (int)coeff.Alc_Cal[i].PwrCalDataPnts;
                for (int j = 0; j < num; j++)
                {
                    string result = coeff.Alc_Cal[i].Dac[j].ToString() + ";" +
                        coeff.Alc_Cal[i].Pwr[j].ToString();
                    XMLHelper.WriteXMLElementString("Point_" + j.ToString(), result, w);
                }
                w.WriteEndElement();

                w.WriteStartElement("LevelCal");
                XMLHelper.WriteXMLElementUInt("LevelCalDataPoints",
                    coeff.Alc_Cal[i].LvlCalDataPnts, w);
                w.WriteComment("freq;level");
                num = (int)coeff.Alc_Cal[i].LvlCalDataPnts;
                for (int j = 0; j < num; j++)
                {
                    string result = coeff.Alc_Cal[i].Freq[j].ToString() + ";" +
                        coeff.Alc_Cal[i].LvlPwrOfst[j].ToString();
                    XMLHelper.WriteXMLElementString("Point_" + j.ToString(), result, w);
                }
                w.WriteEndElement();

                w.WriteEndElement();
            }

            return bRtn;
        }

        /// <summary>
        /// Writes one element named after freqType, either HIGH_FREQ or LOW_FREQ, which
        /// ReadAlcCalPortDetail switches on. It holds the version, checksum, time stamp, ShaperDac
        /// entries Band_0 and Band_1, and the AlcCalData band table in the layout for the module
        /// type.
        /// </summary>
        private bool GenerateAlcCalFileToSave(XmlTextWriter w,
            ref DspConst.ALC_CAL_COEFFICIENTS coeff,
            DspConst.PORT_NUM_TYPE port,
            DspConst.FREQ_TYPE freqType)
        {
            bool bRtn = true;

            w.WriteStartElement(freqType.ToString());
            XMLHelper.WriteXMLElementUInt("CalVersion",
                coeff.Alc_Ver, w);
            XMLHelper.WriteXMLElementInt("CheckSum",
                coeff.Checksum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp",
                coeff.time_stamp, w);

            w.WriteStartElement("ShaperDac");
            // Names here count from 0 (Band_0, Band_1), unlike the offset file's Port_1 and
            // Port_2.
            for (int i = 0; i < 2; i++)
            {
                XMLHelper.WriteXMLElementUInt("Band_" + i.ToString(),
                    coeff.Shaper_Dac[i], w);
            }
            w.WriteEndElement();

            w.WriteStartElement("AlcCalData");

            if (moduleType == MTEnum.ModuleType.VNA_MAIN_FRAME)
            {
                bRtn = SaveVSAlcFile(w, ref coeff, port, freqType);
            }
            else
            {
                bRtn = SaveModularBBAlcFile(w, ref coeff, port, freqType);
            }

            w.WriteEndElement();

            w.WriteEndElement();

            return bRtn;
        }

        /// <summary>
        /// WriteContentToFile already closes the header element, so only the document end is
        /// written here. Error handling and closing follow GenerateAlcOffsetFileToSave(string).
        /// </summary>
        private bool GenerateFileToSave(string pathName)
        {
            bool bRtn = true;
            XmlTextWriter w = null;
            try
            {
                w = XMLHelper.CreateXMLFile(pathName);

                WriteContentToFile(w);

                w.WriteEndDocument();

                w.Flush();
            }
            catch (VNAException.VNASystemException ex)
            {
                bRtn = false;
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SaveCal.", ex);
                bRtn = false;
            }
            finally
            {
                if (w != null)
                {
                    w.Close();
                }                
            }
            return bRtn;
        }

        /// <summary>
        /// VNA_MAIN_FRAME files hold the header plus the offset block; other module types get only
        /// the header. In simulation mode every port writes both bands. Otherwise only ports with
        /// at least one band cal appear, and only the bands that exist. The final WriteEndElement
        /// closes the header element. It always returns true.
        /// </summary>
        private bool WriteContentToFile(XmlTextWriter w)
        {
            if (moduleType == MTEnum.ModuleType.VNA_MAIN_FRAME)
            {
                GenerateAlcOffsetFileToSave(w);
            }
            else
            {
                GenerateALCHeader(w);
            }

            if (SysCtrl.IsSimulationMode)
            {
                foreach (IAlcPort port in AlcCalPorts)
                {
                    // The element name is the port enum's name plus "_AlcCal", which ReadCalDetail
                    // maps back to a port by name.
                    w.WriteStartElement(port.PortNum.ToString() + "_AlcCal");

                    DspConst.ALC_CAL_COEFFICIENTS highBand = ((AlcPort)port).HighBandSavedCal;
                    DspConst.ALC_CAL_COEFFICIENTS lowBand = ((AlcPort)port).LowBandSavedCal;

                    GenerateAlcCalFileToSave(w, ref highBand, (DspConst.PORT_NUM_TYPE)port.PortNum, DspConst.FREQ_TYPE.HIGH_FREQ);
                    GenerateAlcCalFileToSave(w, ref lowBand, (DspConst.PORT_NUM_TYPE)port.PortNum, DspConst.FREQ_TYPE.LOW_FREQ);
                    w.WriteEndElement();
                }
            }
            else
            {
                foreach (IAlcPort port in AlcCalPorts)
                {
                    if (port.HighBandCalInfo.CalExist == true ||
                        port.LowBandCalInfo.CalExist == true)
                    {
                        w.WriteStartElement(port.PortNum.ToString() + "_AlcCal");
                        if (port.HighBandCalInfo.CalExist == true)
                        {
                            DspConst.ALC_CAL_COEFFICIENTS highBand = ((AlcPort)port).HighBandSavedCal;
                            GenerateAlcCalFileToSave(w, ref highBand, (DspConst.PORT_NUM_TYPE)port.PortNum, DspConst.FREQ_TYPE.HIGH_FREQ);
                        }
                        if (port.LowBandCalInfo.CalExist == true)
                        {
                            DspConst.ALC_CAL_COEFFICIENTS lowBand = ((AlcPort)port).LowBandSavedCal;
                            GenerateAlcCalFileToSave(w, ref lowBand, (DspConst.PORT_NUM_TYPE)port.PortNum, DspConst.FREQ_TYPE.LOW_FREQ);
                        }
                        w.WriteEndElement();
                    }
                }
            }

            w.WriteEndElement();

            return true;
        }

        /// <summary>
        /// Whether there is any Alc Cal exists
        /// </summary>
        /// <returns>A boolean indicating whether there is a Alc Cal exists</returns>
        public bool AnyAlcCalExists()
        {
            // True when the offset cal exists. Band cals are looked at only for CMC modules, so on
            // other module types a band-only cal gives false. Example: CMC with no offset cal but
            // a port 2 low band cal gives true.
            bool bRtn = false;
            if (AlcOffsetCalInfo.CalExist == true)
            {
                bRtn = true;
            }
            if (bRtn == false && moduleType == MTEnum.ModuleType.CMC)
            {
                foreach (IAlcPort port in AlcCalPorts)
                {
                    if (port.HighBandCalInfo.CalExist == true ||
                        port.LowBandCalInfo.CalExist == true)
                    {
                        bRtn = true;
                        break;
                    }
                }
            }
            return bRtn;
        }

        /// <summary>
        /// Allocates the two-entry dac and voltage arrays that the offset writer and readers index.
        /// </summary>
        private DspConst.ALC_OFFSET_CAL_COEFF CreateNewAlcOffsetCalStruct()
        {
            DspConst.ALC_OFFSET_CAL_COEFF alcOffsetCal = new DspConst.ALC_OFFSET_CAL_COEFF();
            alcOffsetCal.time_stamp = new DspConst.TIME_STAMP_STRUCT();
            alcOffsetCal.dac = new uint[2];
            alcOffsetCal.voltage = new float[2];

            return alcOffsetCal;
        }

        /// <summary>
        /// Every structure gets 26 band entries with room for 200 power points and 45 level points
        /// per band, whatever the module type; the modular writer uses only the first 13 entries.
        /// The readers fill these arrays by position, so a file with more points than that fails
        /// with an index exception that the reader logs.
        /// </summary>
        private DspConst.ALC_CAL_COEFFICIENTS CreateNewAlcCoefficientCalStruct()
        {
            DspConst.ALC_CAL_COEFFICIENTS coefficients = new DspConst.ALC_CAL_COEFFICIENTS();
            coefficients.time_stamp = new DspConst.TIME_STAMP_STRUCT();
            coefficients.Shaper_Dac = new uint[2];
            coefficients.Alc_Cal = new DspConst.ALC_CAL_DATA[26];
            for (int i = 0; i < 26; i++)
            {
                // always set them to max number
                coefficients.Alc_Cal[i] = new DspConst.ALC_CAL_DATA();
                coefficients.Alc_Cal[i].Dac = new uint[200];
                coefficients.Alc_Cal[i].Pwr = new float[200];
                coefficients.Alc_Cal[i].Freq = new double[45];
                coefficients.Alc_Cal[i].LvlPwrOfst = new float[45];
            }
            return coefficients;
        }

        /// <summary>
        /// Gets the cal from the DSP line
        /// </summary>
        protected override void GetCal()
        {
            // In simulation mode nothing is queried, and the saved structures keep whatever the
            // caller set. Otherwise the offset cal and each existing port band cal are fetched
            // from the DSP into the saved structures.
            if (SysCtrl.IsSimulationMode)
            {
                // don't get any cal here
                return;
            }

            if (AlcOffsetCalInfo.CalExist == true)
            {
                GetAlcOffsetCal();
            }

            foreach (IAlcPort port in AlcCalPorts)
            {
                if (port.HighBandCalInfo.CalExist == true)
                {
                    DspConst.ALC_CAL_COEFFICIENTS coefficients = CreateNewAlcCoefficientCalStruct();
                    GetAlcCal((DspConst.PORT_NUM_TYPE)port.PortNum,
                        DspConst.FREQ_TYPE.HIGH_FREQ, ref coefficients);
                    ((AlcPort)port).HighBandSavedCal = coefficients;
                }
                if (port.LowBandCalInfo.CalExist == true)
                {
                    DspConst.ALC_CAL_COEFFICIENTS coefficients = CreateNewAlcCoefficientCalStruct();
                    GetAlcCal((DspConst.PORT_NUM_TYPE)port.PortNum,
                        DspConst.FREQ_TYPE.LOW_FREQ, ref coefficients);
                    ((AlcPort)port).LowBandSavedCal = coefficients;
                }
            }
        }

        /// <summary>
        /// Queries DSP channel 1 into a freshly created structure, so arrays from an earlier save
        /// are not reused.
        /// </summary>
        private void GetAlcOffsetCal()
        {
            if (SysCtrl.IsSimulationMode)
            {
                return;
            }

            IDspChannelCollection dspChannelCollection = SysCtrl.HamClass.DspChannelCollection;
            IDspChannel channel = dspChannelCollection.GetChannel(1);
            alcOffsetSavedCal = CreateNewAlcOffsetCalStruct();

            channel.Query.GetAlcOffsetCal(ref alcOffsetSavedCal);
        }

        /// <summary>
        /// Replaces the caller's structure with a new one before querying DSP channel 1, passing
        /// the module type so the query can match the module's band table.
        /// </summary>
        private void GetAlcCal(DspConst.PORT_NUM_TYPE port,
            DspConst.FREQ_TYPE freqType,
            ref DspConst.ALC_CAL_COEFFICIENTS coeffStruct)
        {
            if (SysCtrl.IsSimulationMode)
            {
                return;
            }

            IDspChannelCollection dspChannelCollection = SysCtrl.HamClass.DspChannelCollection;
            IDspChannel channel = dspChannelCollection.GetChannel(1);
            coeffStruct = CreateNewAlcCoefficientCalStruct();

            channel.Query.GetAlcCal(ref coeffStruct, port, freqType, moduleType);
        }

        /// <summary>
        /// Saves the Alc. Offset Cal to the specified file
        /// </summary>
        /// <param name="fileName">The file name with full path</param>
        /// <returns>A boolean indicating whether Cal saved successfully</returns>
        public bool SaveAlcOffsetCal(string fileName)
        {
            // In simulation mode a fixed checksum of 100, one DAC value of 5 and one voltage of
            // 5.0 are written with the current time. Otherwise an existing offset cal is required,
            // and GetCal refreshes all saved data before the offset file is written.
            bool bRtn = true;
            try
            {
                if (SysCtrl.IsSimulationMode)
                {
                    alcOffsetSavedCal = CreateNewAlcOffsetCalStruct();
                    AssignTimeStampToNow(ref alcOffsetSavedCal.time_stamp);
                    alcOffsetSavedCal.Checksum = 100;
                    alcOffsetSavedCal.dac[0] = 5;
                    alcOffsetSavedCal.voltage[0] = 5.0f;

                    bRtn = GenerateAlcOffsetFileToSave(fileName);
                }
                else
                {
                    // Without an offset cal this throws NO_CALIBRATION_DATA; the finally block
                    // still passes the path to SetFileReadOnly.
                    if (AlcOffsetCalInfo.CalExist == false)
                    {
                        bRtn = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.NO_CALIBRATION_DATA,
                            "Cal does not exists.", "No Calibration.");
                    }
                    GetCal();
                    bRtn = GenerateAlcOffsetFileToSave(fileName);
                }
            }
            catch (VNAException.VNASystemException ex)
            {
                bRtn = false;
                throw ex;
            }
            finally
            {
                // Runs on every outcome, including the throw above and exceptions of other types,
                // which are not caught here.
                SetFileReadOnly(fileName);
            }
            return bRtn;
        }

        /// <summary>
        /// Saves the Cal to the specified XmlTextWriter
        /// </summary>
        /// <param name="w">The XmlTextWriter to save the Cal to</param>
        /// <returns>A boolean indicating whether Cal saved successfully</returns>
        public override bool SaveCal(XmlTextWriter w)
        {
            // Writes the full content onto the caller's writer without ending the document or
            // closing it. Simulation mode builds empty coefficient sets for every port,
            // time-stamping only the high band. The real path needs some ALC cal to exist and
            // refreshes it through GetCal first.
            bool bRtn = true;
            try
            {
                if (SysCtrl.IsSimulationMode)
                {
                    alcOffsetSavedCal = CreateNewAlcOffsetCalStruct();
                    AssignTimeStampToNow(ref alcOffsetSavedCal.time_stamp);
                    alcOffsetSavedCal.Checksum = 100;

                    foreach (IAlcPort port in AlcCalPorts)
                    {
                        DspConst.ALC_CAL_COEFFICIENTS highBand = CreateNewAlcCoefficientCalStruct();
                        AssignTimeStampToNow(ref highBand.time_stamp);
                        ((AlcPort)port).HighBandSavedCal = highBand;

                        DspConst.ALC_CAL_COEFFICIENTS lowBand = CreateNewAlcCoefficientCalStruct();
                        ((AlcPort)port).LowBandSavedCal = lowBand;
                    }

                    bRtn = WriteContentToFile(w);
                }
                else
                {
                    if (AnyAlcCalExists() == false)
                    {
                        bRtn = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.NO_CALIBRATION_DATA,
                            "Cal does not exists.", "No Calibration.");
                    }
                    GetCal();

                    bRtn = WriteContentToFile(w);
                }
            }
            catch (VNAException.VNASystemException ex)
            {
                bRtn = false;
                throw ex;
            }
            return bRtn;
        }

        /// <summary>
        /// Save Calibration to the specified file
        /// </summary>
        /// <param name="fileName">The file name with full path</param>
        /// <returns>A boolean indicating whether Cal saved successfully</returns>
        public override bool SaveCal(string fileName)
        {
            // Three cases. Simulation writes empty coefficient sets. VNA_MAIN_FRAME requires an
            // offset cal, so a band-only cal there throws NO_CALIBRATION_DATA. Other module types
            // need AnyAlcCalExists. Example: a CMC module with only a port 1 low band cal saves
            // normally.
            bool bRtn = true;
            try
            {
                if (SysCtrl.IsSimulationMode)
                {
                    alcOffsetSavedCal = CreateNewAlcOffsetCalStruct();
                    AssignTimeStampToNow(ref alcOffsetSavedCal.time_stamp);
                    alcOffsetSavedCal.Checksum = 100;

                    foreach (IAlcPort port in AlcCalPorts)
                    {
                        DspConst.ALC_CAL_COEFFICIENTS highBand = CreateNewAlcCoefficientCalStruct();
                        AssignTimeStampToNow(ref highBand.time_stamp);
                        ((AlcPort)port).HighBandSavedCal = highBand;

                        DspConst.ALC_CAL_COEFFICIENTS lowBand = CreateNewAlcCoefficientCalStruct();
                        ((AlcPort)port).LowBandSavedCal = lowBand;
                    }

                    bRtn = GenerateFileToSave(fileName);
                }
                else if(moduleType == MTEnum.ModuleType.VNA_MAIN_FRAME)
                {
                    if (AlcOffsetCalInfo.CalExist == false)
                    {
                        bRtn = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.NO_CALIBRATION_DATA,
                            "Cal does not exists.", "No Calibration.");
                    }
                    GetCal();

                    bRtn = GenerateFileToSave(fileName);
                }
                else
                {
                    if (AnyAlcCalExists() == false)
                    {
                        bRtn = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.NO_CALIBRATION_DATA,
                            "Cal does not exists.", "No Calibration.");
                    }
                    GetCal();

                    bRtn = GenerateFileToSave(fileName);
                }

            }
            catch (VNAException.VNASystemException ex)
            {
                bRtn = false;
                throw ex;
            }
            finally
            {
                // The path goes to SetFileReadOnly on every outcome, including the
                // NO_CALIBRATION_DATA throws.
                SetFileReadOnly(fileName);
            }
            return bRtn;
        }

        #endregion

        #region LoadCal
        
        /// <summary>
        /// Reads forward until the first end tag. ReadElementContentAsInt consumes each Port_
        /// element through its own end tag, so that first end tag is normally the parent Dac
        /// element's. Values go into dac in the order they appear, not by the number in the name.
        /// </summary>
        private bool ReadAlcOffsetDacNumElement(XmlTextReader r)
        {
            bool bRtn = true;
            string nodeName = "";
            bool done = false;
            int count = 0;
            try
            {
                while (!done || count > 2)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            nodeName = r.Name;
                            if (nodeName.Contains("Port_"))
                            {
                                alcOffsetLoadedCal.dac[count] = (uint)r.ReadElementContentAsInt();
                                count++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcOffsetDacNumElement of AlcCal.cs", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Same walk as the DAC reader, filling voltage with floats in file order until the Voltage
        /// element's end tag.
        /// </summary>
        private bool ReadAlcOffsetVoltageElement(XmlTextReader r)
        {
            bool bRtn = true;
            string nodeName = "";
            bool done = false;
            int count = 0;
            try
            {
                while (!done || count > 2)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            nodeName = r.Name;
                            if (nodeName.Contains("Port_"))
                            {
                                alcOffsetLoadedCal.voltage[count] = r.ReadElementContentAsFloat();
                                count++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcOffsetVoltageElement of AlcCal.cs", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Dispatches on child names until the first end tag that no sub-reader consumed.
        /// CalVersion is read and discarded, and names without a case are ignored. It returns false
        /// if the stream ends first. Called from the HardwareCal element, the AlcOffset start tag
        /// has no case and is passed over, and its end tag stops the loop.
        /// </summary>
        private bool ReadAlcOffsetDetail(XmlTextReader r)
        {
            bool bRtn = true;
            string nodeName = "";
            bool done = false;
            try
            {
                while (!done)
                {
                    if (!r.Read())
                    {
                        bRtn = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            nodeName = r.Name;
                            switch (nodeName)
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
                            done = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AlcCal.cs", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Fills Shaper_Dac from Band_ children in file order and stops at the ShaperDac element's
        /// end tag.
        /// </summary>
        private bool ReadAlcShaperDacElement(XmlTextReader r,
            ref DspConst.ALC_CAL_COEFFICIENTS coeffs)
        {
            bool bRtn = true;
            string nodeName = "";
            bool done = false;
            int count = 0;
            try
            {
                while (!done || count > 2)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            nodeName = r.Name;
                            if (nodeName.Contains("Band_"))
                            {
                                coeffs.Shaper_Dac[count] = (uint)r.ReadElementContentAsInt();
                                count++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcOffsetDacNumElement of AlcCal.cs", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// LevelCalDataPoints sets the declared count. Each Point_ value is split at ';' into Freq
        /// as a double and LvlPwrOfst as a float, stored at the next free index. Example:
        /// "1.5;-0.25" read under a culture that uses '.' gives Freq[k] = 1.5 and LvlPwrOfst[k] =
        /// -0.25.
        /// </summary>
        private bool ReadAlcLevelCalBandElement(XmlTextReader r,
            ref DspConst.ALC_CAL_COEFFICIENTS coeffs,
            int band)
        {
            bool bRtn = true;
            string nodeName = "";
            bool done = false;
            int count = 0;
            try
            {
                while (!done)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            nodeName = r.Name;
                            if (nodeName.CompareTo("LevelCalDataPoints") == 0)
                            {
                                coeffs.Alc_Cal[band].LvlCalDataPnts =
                                    (uint)r.ReadElementContentAsInt();
                            }
                            else if (nodeName.Contains("Point_"))
                            {
                                string data = r.ReadElementContentAsString();
                                string[] split = data.Split(';');
                                coeffs.Alc_Cal[band].Freq[count] = Convert.ToDouble(split[0]);
                                coeffs.Alc_Cal[band].LvlPwrOfst[count] = Convert.ToSingle(split[1]);
                                // The index counts points actually read, separately from the
                                // declared count field.
                                count++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of ReadAlcLevelCalBandElement.cs", ex);
            }

            return bRtn;
        }

        /// <summary>
        /// PwrCalDataPoints sets the declared count, and each "Dac;Pwr" point fills Dac as a uint
        /// and Pwr as a float at the next index. Example: "1200;-3.5" gives Dac[k] = 1200 and
        /// Pwr[k] = -3.5. A negative DAC text makes Convert.ToUInt32 throw, which is logged here.
        /// </summary>
        private bool ReadAlcPowerCalBandElement(XmlTextReader r,
            ref DspConst.ALC_CAL_COEFFICIENTS coeffs,
            int band)
        {
            bool bRtn = true;
            string nodeName = "";
            bool done = false;
            int count = 0;
            try
            {
                while (!done)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            nodeName = r.Name;
                            if (nodeName.CompareTo("PwrCalDataPoints") == 0)
                            {
                                coeffs.Alc_Cal[band].PwrCalDataPnts =
                                    (uint)r.ReadElementContentAsInt();
                            }
                            else if (nodeName.Contains("Point_"))
                            {
                                string data = r.ReadElementContentAsString();
                                string[] split = data.Split(';');
                                coeffs.Alc_Cal[band].Dac[count] = Convert.ToUInt32(split[0]);
                                coeffs.Alc_Cal[band].Pwr[count] = Convert.ToSingle(split[1]);
                                count++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcPowerCalBandElement of AlcCal.cs", ex);
            }

            return bRtn;
        }

        /// <summary>
        /// Routes the PowerCal and LevelCal groups of one band to their readers, and returns at the
        /// band element's end tag.
        /// </summary>
        private bool ReadAlcBandElementDetail(XmlTextReader r,
            ref DspConst.ALC_CAL_COEFFICIENTS coeffs,
            int bandNum)
        {
            bool bRtn = true;
            string nodeName = "";
            bool done = false;
            try
            {
                while (!done)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            nodeName = r.Name;
                            switch (nodeName)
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
                            done = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcBandElementDetail of AlcCal.cs", ex);
            }

            return bRtn;
        }

        /// <summary>
        /// Each child whose name contains the prefix fills the next band index, so band identity
        /// comes from file order rather than from the name. CMC modules match the "ALCBand_MODBB_"
        /// prefix and others match "ALCBand_".
        /// </summary>
        private bool ReadAlcCalDataElement(XmlTextReader r,
            ref DspConst.ALC_CAL_COEFFICIENTS coeffs)
        {
            bool bRtn = true;
            string nodeName = "";
            bool done = false;
            int count = 0;
            string match = "ALCBand_";
            if (moduleType == MTEnum.ModuleType.CMC)
            {
                match = "ALCBand_MODBB_";
            }
            int max = 26;
            if (moduleType == MTEnum.ModuleType.CMC)
            {
                max = 13;
            }
            try
            {
                while (!done || count > max)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            nodeName = r.Name;
                            if (nodeName.Contains(match))
                            {
                                ReadAlcBandElementDetail(r, ref coeffs, count);
                                count++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcCalDataElement of AlcCal.cs", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Parses one HIGH_FREQ or LOW_FREQ element into a fresh coefficient structure, then stores
        /// it as the port's loaded cal for that band. The store runs after the try block, so it
        /// still happens when parsing fails partway, holding whatever was read.
        /// </summary>
        private bool ReadAlcCalCoeffDetail(XmlTextReader r, 
            DspConst.FREQ_TYPE freqType,
            AlcPort p)
        {
            bool bRtn = true;
            string nodeName = "";
            bool done = false;
            DspConst.ALC_CAL_COEFFICIENTS coeffFile = CreateNewAlcCoefficientCalStruct();
            try
            {
                while (!done)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            nodeName = r.Name;
                            switch (nodeName)
                            {
                                case "CalVersion":
                                    coeffFile.Alc_Ver = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "CheckSum":
                                    coeffFile.Checksum = r.ReadElementContentAsInt();
                                    break;
                                case "TimeStamp":
                                    ReadTimeElement(r, ref coeffFile.time_stamp);
                                    break;
                                case "ShaperDac":
                                    ReadAlcShaperDacElement(r, ref coeffFile);
                                    break;
                                case "AlcCalData":
                                    ReadAlcCalDataElement(r, ref coeffFile);
                                    break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AlcCal.cs", ex);
            }

            if (freqType == DspConst.FREQ_TYPE.LOW_FREQ)
            {
                p.LowBandLoadedCal = coeffFile;
            }
            else
            {
                p.HighBandLoadedCal = coeffFile;
            }

            return bRtn;
        }

        /// <summary>
        /// Reads a port's HIGH_FREQ and LOW_FREQ elements and sets the matching read flag for each
        /// one found; the load methods send only bands whose flag is set.
        /// </summary>
        private bool ReadAlcCalPortDetail(XmlTextReader r, MTEnum.PortNumberEnum portNum)
        {
            bool bRtn = true;
            string nodeName = "";
            bool done = false;
            try
            {
                AlcPort p = (AlcPort)AlcCalPorts[portNum];
                while (!done)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            nodeName = r.Name;
                            switch (nodeName)
                            {
                                case "HIGH_FREQ":
                                    DspConst.ALC_CAL_COEFFICIENTS highBand = p.HighBandLoadedCal;
                                    ReadAlcCalCoeffDetail(r, DspConst.FREQ_TYPE.HIGH_FREQ, p);
                                    p.HighBandLoadedCalRead = true;
                                    break;
                                case "LOW_FREQ":
                                    DspConst.ALC_CAL_COEFFICIENTS lowBand = p.LowBandLoadedCal;
                                    ReadAlcCalCoeffDetail(r, DspConst.FREQ_TYPE.LOW_FREQ, p);
                                    p.LowBandLoadedCalRead = true;
                                    break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAlcCalDetail of AlcCal.cs", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Walks the top level of the cal file. AlcOffset goes to the offset reader and sets
        /// loadAlcOffsetRead, and any name containing "_AlcCal" goes to the port reader. It stops
        /// at the first unconsumed end tag and returns false if the stream ends first.
        /// </summary>
        private bool ReadCalDetail(XmlTextReader r)
        {
            bool bRtn = true;
            string nodeName = "";
            bool done = false;
            
            try
            {
                while (!done)
                {
                    if (!r.Read())
                    {
                        bRtn = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            nodeName = r.Name;
                            if (nodeName.CompareTo("AlcOffset") == 0)
                            {
                                ReadAlcOffsetDetail(r);
                                loadAlcOffsetRead = true;
                            }
                            else if (nodeName.Contains("_AlcCal"))
                            {
                                // The port is found by testing PORT_1 through PORT_4 in order
                                // against the name. Example: "PORT_2_AlcCal" maps to PORT_2; a
                                // name matching none of the four falls back to PORT_1.
                                MTEnum.PortNumberEnum portNum = MTEnum.PortNumberEnum.PORT_1;

                                if (nodeName.Contains(MTEnum.PortNumberEnum.PORT_1.ToString()))
                                {
                                    portNum = MTEnum.PortNumberEnum.PORT_1;
                                }
                                else if (nodeName.Contains(MTEnum.PortNumberEnum.PORT_2.ToString()))
                                {
                                    portNum = MTEnum.PortNumberEnum.PORT_2;
                                }
                                else if (nodeName.Contains(MTEnum.PortNumberEnum.PORT_3.ToString()))
                                {
                                    portNum = MTEnum.PortNumberEnum.PORT_3;
                                }
                                else if (nodeName.Contains(MTEnum.PortNumberEnum.PORT_4.ToString()))
                                {
                                    portNum = MTEnum.PortNumberEnum.PORT_4;
                                }

                                ReadAlcCalPortDetail(r, portNum);
                            }
                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AlcCal.cs", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Loads the Alc. Offset Cal from the specified filen
        /// </summary>
        /// <param name="pathName">The full pathname for the file</param>
        /// <returns>A boolean indicating whether the file loads properly</returns>
        public bool LoadAlcOffsetCal(string pathName)
        {
            // Accepts only a file whose HardwareCal CalType is "AlcCal". It parses the offset
            // block and sends it to the hardware as ALC_OFFSET. On a Loaded status it requests a
            // sweep restart, forces a commit and enables the front panel; any other status returns
            // false without those steps.
            bool bRtn = true;
            try
            {
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    alcOffsetLoadedCal = CreateNewAlcOffsetCalStruct();
                    
                    r.ReadToFollowing("HardwareCal");
                    // A missing element or attribute leaves this null, so the comparison throws
                    // NullReferenceException, which the general catch below logs and turns into
                    // false.
                    string calTypeInFile = r.GetAttribute("CalType");
                    if (calTypeInFile.CompareTo("AlcCal") != 0)
                    {
                        bRtn = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.CAL_FILE_INVALID,
                            "File not valid for this cal.", "Invalid File");
                    }

                    bRtn = ReadAlcOffsetDetail(r);
                    loadAlcOffsetRead = bRtn;

                    if (bRtn == true)
                    {
                        MTEnum.CalStatus status = MTEnum.CalStatus.NotPerformed;
                        if (loadAlcOffsetRead == true)
                        {
                            // CurrentLoadCal is shared by every load, so the cal name is set
                            // before LoadCalFile reads it.
                            HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.ALC_OFFSET;
                            HardwareController.LoadCalFile(this);
                            status = HardwareController.CurrentLoadCal.Status;
                            LogLoadedAlcOffsetCal(status);

                            if (status != MTEnum.CalStatus.Loaded)
                            {
                                bRtn = false;
                                return bRtn;
                            }

                            this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStartSweep);
                            SysCtrl.ForceCommit(MTEnum.ChannelEnum.UNAVAILABLE_CHANNEL);
                            SysCtrl.DisableFrontPanel(false);
                        }
                    }
                }
            }
            catch (VNAException.VNASystemException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AlcCal.cs", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Loads from a reader the caller has already positioned, with no CalType check. Loaded
        /// data and read flags are cleared first, so bands missing from this file are not sent. In
        /// simulation mode it only parses. Otherwise the offset cal goes first, and its failure
        /// stops before any band. Band statuses are logged but do not change the returned value.
        /// </summary>
        internal override bool LoadCal(XmlTextReader r)
        {
            bool bRtn = true;
            try
            {
                MTEnum.CalStatus status = MTEnum.CalStatus.NotPerformed;
                alcOffsetLoadedCal = CreateNewAlcOffsetCalStruct();
                loadAlcOffsetRead = false;

                foreach (AlcPort port in portCollections)
                {
                    port.LowBandLoadedCalRead = false;
                    port.HighBandLoadedCalRead = false;
                }

                bRtn = ReadCalDetail(r);

                if (bRtn == true && SysCtrl.IsSimulationMode == false)
                {
                    status = MTEnum.CalStatus.NotPerformed;
                    // The status is reset so a value left by an earlier load is not taken as this
                    // load's result.
                    HardwareController.CurrentLoadCal.Status = MTEnum.CalStatus.NotPerformed;

                    if (loadAlcOffsetRead == true)
                    {
                        HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.ALC_OFFSET;
                        HardwareController.LoadCalFile(this);
                        status = HardwareController.CurrentLoadCal.Status;
                        LogLoadedAlcOffsetCal(status);
                        if (status != MTEnum.CalStatus.Loaded)
                        {
                            bRtn = false;
                            return bRtn;
                        }
                    }

                    // For each port the low band is sent before the high band. The cal name,
                    // frequency type and port are all set on the shared CurrentLoadCal before each
                    // LoadCalFile call.
                    foreach (AlcPort p in portCollections)
                    {
                        if (p.LowBandLoadedCalRead == true)
                        {
                            if (moduleType == MTEnum.ModuleType.VNA_MAIN_FRAME)
                            {
                                HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.ALC_CAL;
                            }
                            else
                            {
                                HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.MODBB_ALC_CAL;
                            }

                            HardwareController.CurrentLoadCal.FreqType = DspConst.FREQ_TYPE.LOW_FREQ;
                            HardwareController.CurrentLoadCal.Port = (DspConst.PORT_NUM_TYPE)p.PortNum;
                            HardwareController.LoadCalFile(this);

                            status = HardwareController.CurrentLoadCal.Status;
                            LogLoadedCal(MTEnum.HardwareCalBand.LOW_BAND,
                                status, p);
                        }
                        if (p.HighBandLoadedCalRead == true)
                        {
                            if (moduleType == MTEnum.ModuleType.VNA_MAIN_FRAME)
                            {
                                HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.ALC_CAL;
                            }
                            else
                            {
                                HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.MODBB_ALC_CAL;
                            }

                            HardwareController.CurrentLoadCal.FreqType = DspConst.FREQ_TYPE.HIGH_FREQ;
                            HardwareController.CurrentLoadCal.Port = (DspConst.PORT_NUM_TYPE)p.PortNum;
                            HardwareController.LoadCalFile(this);

                            status = HardwareController.CurrentLoadCal.Status;
                            LogLoadedCal(MTEnum.HardwareCalBand.HIGH_BAND,
                                status, p);
                        }
                    }

                    this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStartSweep);
                    SysCtrl.ForceCommit(MTEnum.ChannelEnum.UNAVAILABLE_CHANNEL);
                    SysCtrl.DisableFrontPanel(false);
                }
            }
            catch (VNAException.VNASystemException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AlcCal.cs", ex);
            }
            return bRtn;
        }

        /// <summary>
        /// Loads the cal file from specified path
        /// </summary>
        /// <param name="pathName">the path name of the cal file</param>
        /// <returns>whether the cal file is loaded correctly</returns>
        public override bool LoadCal(string pathName)
        {
            // Same flow as LoadCal(XmlTextReader), but it opens the file itself and requires
            // CalType "ModularBBAlcCal" for CMC modules and "AlcCal" for all others. A band that
            // fails to load makes the result false but does not stop the remaining bands or the
            // final commit.
            bool bRtn = true;
            try
            {
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    MTEnum.CalStatus status = MTEnum.CalStatus.NotPerformed;
                    alcOffsetLoadedCal = CreateNewAlcOffsetCalStruct();

                    r.ReadToFollowing("HardwareCal");
                    string calTypeInFile = r.GetAttribute("CalType");
                    string compare = "AlcCal";
                    if (moduleType == MTEnum.ModuleType.CMC)
                    {
                        compare = "ModularBBAlcCal";
                    }
                    if (calTypeInFile.CompareTo(compare) != 0)
                    {
                        bRtn = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.CAL_FILE_INVALID,
                            "File not valid for this cal.", "Invalid File");
                    }

                    // Flags are reset after the CalType check, so a rejected file leaves the
                    // previous read flags untouched.
                    loadAlcOffsetRead = false;

                    foreach (AlcPort port in portCollections)
                    {
                        port.LowBandLoadedCalRead = false;
                        port.HighBandLoadedCalRead = false;
                    }

                    bRtn = ReadCalDetail(r);

                    if (bRtn == true && SysCtrl.IsSimulationMode == false)
                    {
                        status = MTEnum.CalStatus.NotPerformed;
                        HardwareController.CurrentLoadCal.Status = MTEnum.CalStatus.NotPerformed;

                        if (loadAlcOffsetRead == true)
                        {
                            HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.ALC_OFFSET;
                            HardwareController.LoadCalFile(this);
                            status = HardwareController.CurrentLoadCal.Status;
                            LogLoadedAlcOffsetCal(status);
                            if (status != MTEnum.CalStatus.Loaded)
                            {
                                bRtn = false;
                                return bRtn;
                            }
                        }

                        foreach (AlcPort p in portCollections)
                        {
                            if (p.LowBandLoadedCalRead == true)
                            {
                                if (moduleType == MTEnum.ModuleType.VNA_MAIN_FRAME)
                                {
                                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.ALC_CAL;
                                }
                                else
                                {
                                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.MODBB_ALC_CAL;
                                }

                                HardwareController.CurrentLoadCal.FreqType = DspConst.FREQ_TYPE.LOW_FREQ;
                                HardwareController.CurrentLoadCal.Port = (DspConst.PORT_NUM_TYPE)p.PortNum;
                                HardwareController.LoadCalFile(this);

                                status = HardwareController.CurrentLoadCal.Status;
                                LogLoadedCal(MTEnum.HardwareCalBand.LOW_BAND,
                                    status, p);

                                if (status != MTEnum.CalStatus.Loaded)
                                {
                                    bRtn = false;
                                }
                            }
                            if (p.HighBandLoadedCalRead == true)
                            {
                                if (moduleType == MTEnum.ModuleType.VNA_MAIN_FRAME)
                                {
                                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.ALC_CAL;
                                }
                                else
                                {
                                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.MODBB_ALC_CAL;
                                }

                                HardwareController.CurrentLoadCal.FreqType = DspConst.FREQ_TYPE.HIGH_FREQ;
                                HardwareController.CurrentLoadCal.Port = (DspConst.PORT_NUM_TYPE)p.PortNum;
                                HardwareController.LoadCalFile(this);

                                status = HardwareController.CurrentLoadCal.Status;
                                LogLoadedCal(MTEnum.HardwareCalBand.HIGH_BAND,
                                    status, p);

                                if (status != MTEnum.CalStatus.Loaded)
                                {
                                    bRtn = false;
                                }
                            }
                        }

                        this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStartSweep);
                        SysCtrl.ForceCommit(MTEnum.ChannelEnum.UNAVAILABLE_CHANNEL);
                        SysCtrl.DisableFrontPanel(false);
                    }
                }
            }
            catch (VNAException.VNASystemException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                bRtn = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AlcCal.cs", ex);
            }
            return bRtn;
        }
        
        /// <summary>
        /// For Success or Loaded, builds the offset cal time from the loaded structure's fields,
        /// with Date used as the day, marks the offset cal as existing and logs it. Fields outside
        /// DateTime's ranges, such as a month of 0, make the constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void LogLoadedAlcOffsetCal(MTEnum.CalStatus status)
        {
            if (MTEnum.CalStatus.Success == status ||
                MTEnum.CalStatus.Loaded == status)
            {
                DspConst.TIME_STAMP_STRUCT f = alcOffsetLoadedCal.time_stamp;
                InternalCalInfo.TimeStamp = new DateTime((int)f.Year, (int)f.Month, (int)f.Date, (int)f.Hour, (int)f.Minute, (int)f.Second);
                InternalCalInfo.CalExist = true;
                MtELWrapper.WriteInfoToServiceLog("Alc Offset Cal Recalled. Cal completed on  " + InternalCalInfo.TimeStamp.ToString());
            }
        }

        /// <summary>
        /// For Success or Loaded, chooses the port's low or high band status and loaded
        /// coefficients by bandType, copies the coefficients' time stamp into the status, marks the
        /// cal as existing and logs the recall. Any other status changes nothing.
        /// </summary>
        private void LogLoadedCal(MTEnum.HardwareCalBand bandType, MTEnum.CalStatus status, AlcPort port)
        {
            HardwareCalStatus calInfo = InternalCalInfo;
            DspConst.ALC_CAL_COEFFICIENTS loadedCal = port.HighBandLoadedCal;

            string baseString = "Alc Cal for ";
            if (moduleType == MTEnum.ModuleType.CMC)
            {
                baseString = "Modular-BB Alc Cal for ";
            }

            if (MTEnum.CalStatus.Loaded == status ||
                MTEnum.CalStatus.Success == status)
            {
                if (bandType == MTEnum.HardwareCalBand.LOW_BAND)
                {
                    loadedCal = port.LowBandLoadedCal;
                    calInfo = ((HardwareCalStatus)port.LowBandCalInfo);
                    DspConst.TIME_STAMP_STRUCT f = loadedCal.time_stamp;
                    calInfo.TimeStamp = new DateTime((int)f.Year, (int)f.Month, (int)f.Date, (int)f.Hour, (int)f.Minute, (int)f.Second);

                    calInfo.CalExist = true;
                    MtELWrapper.WriteInfoToServiceLog(baseString + port.PortNum +
                        " LowBand Recalled." + "Cal Completed on " + calInfo.TimeStamp.ToString());
                }
                else
                {
                    calInfo = (HardwareCalStatus)port.HighBandCalInfo;
                    loadedCal = port.HighBandLoadedCal;
                    DspConst.TIME_STAMP_STRUCT f = loadedCal.time_stamp;
                    calInfo.TimeStamp = new DateTime((int)f.Year, (int)f.Month, (int)f.Date, (int)f.Hour, (int)f.Minute, (int)f.Second);

                    calInfo.CalExist = true;
                    MtELWrapper.WriteInfoToServiceLog(baseString + port.PortNum +
                        " HighBand Recalled." + "Cal Completed on " + calInfo.TimeStamp.ToString());
                }
            }
        }

        #endregion
    }
}
