/*
 * Runs the instrument self test, either at power-on or when a user triggers it, and reports
 * progress, each test's outcome and the overall result through events, logs and a completion wait
 * handle. Perform(type) picks the route by model: for Vesuvius and Krakatoa it sends
 * start-function flags through an action class, for other models it calls
 * HardwareController.Perform, and in simulation mode a timer fakes progress. A Krakatoa triggered
 * test first saves channel 1's sweep setup, swaps in the self-test sweep and restores the setup
 * when the end-sweep event arrives. InformFinalTestResult finishes a run by reading the per-test
 * entries held in the model's SelfTestConfig.
 */
using ObneTec;
using System;
using System.Collections.Generic;
using System.Threading;
using ObneTec.MTEnum;
using RalleRa;
using VallaLio.Impl.ActionClass;

namespace VallaLio.Impl
{
    class SelfTest : BaseHardwareCal, ISelfTest
    {
        /// <summary>
        /// Enable flag per hardware module. GetHardwareModuleType turns the enabled set into the
        /// sub-status sent with a triggered test, and HardwareModuleTable exposes it so callers can
        /// narrow the test.
        /// </summary>
        IDictionary<HardwareModuleTypeEnum, bool> hardwareModule;
        /// <summary>
        /// Start function and module sub-status sent to the hardware; the SelfTestType setter keeps
        /// its Status in step with the test type.
        /// </summary>
        GenericStart<DspConst.START_FUNCTION, DspConst.HARDWARE_MODULE_TYPE> genericStart;
        SelfTestType testType;
        System.Timers.Timer simulationTimer;
        /// <summary>
        /// Number of simulated progress steps taken so far; the timer handler finishes the
        /// simulated test when it reaches 5.
        /// </summary>
        int simulatedTestsCount;
        /// <summary>
        /// The constructor creates only the result set matching the model in use; the other stays
        /// null.
        /// </summary>
        ISelfTestConfig vesuviusTestResults;
        ISelfTestConfig krakatoaTestResults;
        /// <summary>
        /// Channel 1 settings captured by SaveDisplaySetup before a triggered test and written back
        /// by RecoverDisplaySetup; setupSaved says whether the snapshot is valid.
        /// </summary>
        bool savedCwMode;
        int savedNumPoints;
        float savedPort1Power;
        float savedPort2Power;
        bool savedCalStatus;
        double savedStartFreq;
        double savedStopFreq;
        bool setupSaved;
        /// <summary>
        /// Hold mode captured with the setup; on recovery it chooses hold, continuous or single
        /// sweep.
        /// </summary>
        HoldFunctionEnum holdState;
        /// <summary>
        /// Together with listenToStartEvent, tracks the sweep-restart handler: StartCounting false
        /// attaches it, and the restart event sets StartCounting back to true, which detaches it.
        /// </summary>
        bool startCounting;
        bool listenToStartEvent;
        /// <summary>
        /// True while PostProcessingParam_FinalDataEndSweepEvent is attached to channel 1's
        /// end-of-sweep event.
        /// </summary>
        bool listenToEndSweepEvent;
        /// <summary>
        /// Reads Fail until InformFinalTestResult stores a real outcome.
        /// </summary>
        CalStatus testResult = CalStatus.Fail;

        public event EventHandler<SelfTestEventArgs> IndividualTestStatusEvent;
        public event EventHandler<OneParamEventArg<CalStatus>> FinalSelfTestResultEvent;
        public event EventHandler<OneParamEventArg<float>> PwrUpPercentageCompleteChangeEvent;

        public SelfTest(IIHardwareCalController ctrl)
            : base(ctrl)
        {
            hardwareModule = new Dictionary<HardwareModuleTypeEnum, bool>();
            // Increments through the enum from Source to Dsp, so every module value in that range
            // starts enabled. GetHardwareModuleType indexes Source, Receiver, LocalOscillator and
            // Dsp and would throw KeyNotFoundException if any of them lay outside this range.
            for (HardwareModuleTypeEnum module = HardwareModuleTypeEnum.Source;
                 module <= HardwareModuleTypeEnum.Dsp; module++)
            {
                hardwareModule.Add(module, true);
            }
            genericStart = new GenericStart<DspConst.START_FUNCTION, DspConst.HARDWARE_MODULE_TYPE>(
                DspConst.START_FUNCTION.POWER_ON_SELF_TEST, DspConst.HARDWARE_MODULE_TYPE.ALL_MODULES);
            // Must come after genericStart is created, because the SelfTestType setter writes
            // GenericStart.Status.
            SelfTestType = SelfTestType.PowerOn;
            genericStart.SubStatus = DspConst.HARDWARE_MODULE_TYPE.ALL_MODULES;
            // Only the result set for the current model is built, so SelfTestsResults is null on
            // Krakatoa and SelfTestsResultsK is null on Vesuvius.
            if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius)
            {
                vesuviusTestResults = new SelfTestConfig(SysCtrl.NIVNAModel);
            }
            else if (SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
            {
                krakatoaTestResults = new SelfTestConfig(SysCtrl.NIVNAModel);
            }
        }

        System.Timers.Timer SimulationTimer
        {
            get { return simulationTimer; }
            set { simulationTimer = value; }
        }

        public GenericStart<DspConst.START_FUNCTION, DspConst.HARDWARE_MODULE_TYPE> GenericStart
        {
            get { return genericStart; }
            set { genericStart = value; }
        }

        /// <summary>
        /// Backed by the base class's CalCompleteAutoEvent. Perform resets it, and it is set on
        /// completion: by InformFinalTestResult on Vesuvius, or by the end-sweep handler after a
        /// triggered test's setup is restored.
        /// </summary>
        public AutoResetEvent SelfTestCompleteEvent
        {
            get { return CalCompleteAutoEvent; }
            internal set { CalCompleteAutoEvent = value; }
        }

        public CalStatus TestResult
        {
            get { return testResult; }
            internal set { testResult = value; }
        }

        /// <summary>
        /// Builds the log line from the test type, the verdict and the current local time, e.g.
        /// "Trigger SelfTest Fail " followed by the time. Any status other than Fail prints Pass.
        /// It also calls LogStatus, so InternalCalInfo is updated only on the paths that generate
        /// this message.
        /// </summary>
        string GenerateFinalResultToLog(CalStatus status)
        {
            string message = "";
            if (SelfTestType == SelfTestType.PowerOn)
            {
                message += "Power On SelfTest ";
            }
            else
            {
                message += "Trigger SelfTest ";
            }
            if (status == CalStatus.Fail)
            {
                message += "Fail ";
            }
            else
            {
                message += "Pass ";
            }
            message += DateTime.Now.ToString();
            LogStatus(status);
            return message;
        }

        /// <summary>
        /// Ends a run. On Vesuvius a failure reports each failed test and then writes the summary
        /// to the service log. On Krakatoa every test entry is reported whatever its outcome
        /// (InformSelfTestInfo logs only failures), and the summary is logged only on failure.
        /// Other models always log, as an error on failure and as info otherwise. It then stores
        /// the status, raises FinalSelfTestResultEvent and clears the power-up flag on the system
        /// action class.
        /// </summary>
        public void InformFinalTestResult(CalStatus status)
        {
            if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius)
            {
                // Forcing 100 makes the progress event report completion even if earlier progress
                // stopped short of it.
                PercentageComplete = 100f;
                ((SelfTestConfig)SelfTestsResults).OverallPass = status;
                if (status == CalStatus.Fail)
                {
                    foreach (KeyValuePair<SelfTestNameEnum, SelfTestEventArgs> entry in SelfTestsResults.SelfTests)
                    {
                        if (entry.Value.TestResult == CalStatus.Fail)
                        {
                            InformSelfTestInfo(entry.Value);
                        }
                    }
                    MtELWrapper.WriteErrorToServiceLog(GenerateFinalResultToLog(status));
                }
            }
            else if (SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
            {
                PercentageComplete = 100f;
                ((SelfTestConfig)SelfTestsResultsK).OverallPass = status;
                foreach (KeyValuePair<SelfTestNameEnumKrakatoa, SelfTestEventArgs> entry in SelfTestsResultsK.SelfTestsK)
                {
                    InformSelfTestInfo(entry.Value);
                }
                if (status == CalStatus.Fail)
                {
                    MtELWrapper.WriteErrorToServiceLog(GenerateFinalResultToLog(status));
                }
            }
            else if (status == CalStatus.Fail)
            {
                MtELWrapper.WriteErrorToServiceLog(GenerateFinalResultToLog(status));
            }
            else
            {
                MtELWrapper.WriteInfoToEventLog(GenerateFinalResultToLog(status));
            }
            TestResult = status;
            // Only Vesuvius releases waiters here; on Krakatoa the end-sweep handler sets the wait
            // handle instead.
            if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius)
            {
                SelfTestCompleteEvent.Set();
            }
            if (FinalSelfTestResultEvent != null)
            {
                FinalSelfTestResultEvent(this, new OneParamEventArg<CalStatus>(status));
            }
            ((SystemAction)HardwareController.SysCtrl.ActionClass).InPwrUpSelfTest = false;
        }

        /// <summary>
        /// Formats a failed test as CRLF-separated lines: a header, the instrument identifier
        /// (Vesuvius and Krakatoa only), a dashed rule, the test name and current value, then the
        /// acceptable range. The name comes from indexing a string table by the enum value, so each
        /// test enum must map to a valid index. Example: value 3.2 with limits 2 and 3 ends with
        /// "Current value : 3.2." and "Acceptable range : 2 - 3". For other models there is no name
        /// or value line.
        /// </summary>
        string GenerateFailSelfTestInfo(SelfTestEventArgs args)
        {
            string newLine = "\r\n";
            string info = "SelfTest Error " + newLine;
            if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius || SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
            {
                info = info + SysCtrl.Identifier + newLine;
            }
            info = info + "---------------------------------" + newLine;
            if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius)
            {
                info = info + DiagnosticConstants.SelfTestString[(int)args.TestName] + " failed" + newLine;
                info = info + "Current value : " + args.TstValue.ToString() + "." + newLine;
            }
            else if (SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
            {
                info = info + DiagnosticConstants.SelfTestStringKrakatoa[(int)args.TestNameKrakatoa] + " test failed" + newLine;
                info = info + "Current value : " + args.TstValue.ToString() + "." + newLine;
            }
            info = info + "Acceptable range : " + args.MinimumValueTestedAgainst.ToString()
                + " - " + args.MaximumValueTestedAgainst.ToString();
            return info;
        }

        /// <summary>
        /// Writes failed results to the service log, as errors on Vesuvius and Krakatoa and as info
        /// on other models. Every result, passed or failed, is then raised through
        /// IndividualTestStatusEvent.
        /// </summary>
        public void InformSelfTestInfo(SelfTestEventArgs args)
        {
            try
            {
                if (args.TestResult == CalStatus.Fail)
                {
                    if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius || SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
                    {
                        MtELWrapper.WriteErrorToServiceLog(GenerateFailSelfTestInfo(args));
                    }
                    else
                    {
                        MtELWrapper.WriteInfoToServiceLog(GenerateFailSelfTestInfo(args));
                    }
                }
                if (IndividualTestStatusEvent != null)
                {
                    IndividualTestStatusEvent(this, args);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The setter stores the value in percentageComplete and raises
        /// PwrUpPercentageCompleteChangeEvent only when it differs from what
        /// base.PercentageComplete returns.
        /// </summary>
        public override float PercentageComplete
        {
            get { return base.PercentageComplete; }
            set
            {
                if (base.PercentageComplete != value)
                {
                    percentageComplete = value;
                    if (PwrUpPercentageCompleteChangeEvent != null)
                    {
                        PwrUpPercentageCompleteChangeEvent(this, new OneParamEventArg<float>(percentageComplete));
                    }
                }
            }
        }

        /// <summary>
        /// Sets one bit per enabled module (Source bit zero, Receiver bit one, LocalOscillator bit
        /// two, Dsp bit three) and casts the mask to the DSP module type. When AllOn reports the
        /// AllThreeBits flag set, ALL_MODULES is sent instead.
        /// </summary>
        DspConst.HARDWARE_MODULE_TYPE GetHardwareModuleType()
        {
            DspConst.HARDWARE_MODULE_TYPE moduleType = DspConst.HARDWARE_MODULE_TYPE.ALL_MODULES;
            BitFieldClass bits = new BitFieldClass(BitFieldClass.Flag.Clear);
            if (hardwareModule[HardwareModuleTypeEnum.Source])
            {
                bits.SetOn(BitFieldClass.Flag.BitZero);
            }
            if (hardwareModule[HardwareModuleTypeEnum.Receiver])
            {
                bits.SetOn(BitFieldClass.Flag.BitOne);
            }
            if (hardwareModule[HardwareModuleTypeEnum.LocalOscillator])
            {
                bits.SetOn(BitFieldClass.Flag.BitTwo);
            }
            if (hardwareModule[HardwareModuleTypeEnum.Dsp])
            {
                bits.SetOn(BitFieldClass.Flag.BitThree);
            }
            if (bits.AllOn(BitFieldClass.Flag.AllThreeBits))
            {
                moduleType = DspConst.HARDWARE_MODULE_TYPE.ALL_MODULES;
            }
            else
            {
                moduleType = (DspConst.HARDWARE_MODULE_TYPE)(int)bits.Mask;
            }
            return moduleType;
        }

        public IDictionary<HardwareModuleTypeEnum, bool> HardwareModuleTable
        {
            get { return hardwareModule; }
        }

        /// <summary>
        /// Channel 1's application action class, used for triggered tests and for the sweep event
        /// subscriptions.
        /// </summary>
        IIActionClass Ch1Action
        {
            get { return ((ApplicationBase)SysCtrl.ChannelCollection[0].TransmisionReflection).AppActionClass; }
        }

        /// <summary>
        /// Starts a triggered test for the enabled modules directly through the hardware
        /// controller, without the model branches of Perform(SelfTestType). Exceptions are logged,
        /// not thrown.
        /// </summary>
        public override void Perform()
        {
            try
            {
                SelfTestCompleteEvent.Reset();
                SelfTestType = SelfTestType.Triggered;
                GenericStart.Status = DspConst.START_FUNCTION.USER_SELF_TEST;
                GenericStart.SubStatus = GetHardwareModuleType();
                HardwareController.Perform(GenericStart.Status, this, HardwareCalEnum.SelfTest);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog(ex);
            }
        }

        /// <summary>
        /// Marks the system as in power-on self test with calibration in progress, then starts a
        /// 150 ms timer whose handler steps the fake progress. Each call creates and subscribes a
        /// new timer.
        /// </summary>
        void SetupSimulationTimer()
        {
            HardwareController.SysCtrl.SystemState = SystemStateEnum.PowerOnSelfTest;
            ((HardwareCal)HardwareController.SysCtrl.Diagnostics.HardwareCal).CalInProgress = true;
            simulatedTestsCount = 0;
            SimulationTimer = new System.Timers.Timer(150d);
            SimulationTimer.Elapsed += new System.Timers.ElapsedEventHandler(SimulationTimer_Elapsed);
            SimulationTimer.Start();
        }

        /// <summary>
        /// Stops the timer first so a slow handler cannot overlap the next tick, and restarts it
        /// only while steps remain. Counts 0 to 4 report 0, 20, 40, 60 and 80 percent. On the sixth
        /// tick the count is 5, so the handler reports 100, passes the test and restores Running
        /// state, roughly 900 ms after the start.
        /// </summary>
        void SimulationTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            SimulationTimer.Stop();
            if (simulatedTestsCount == 5)
            {
                PercentageComplete = 100f;
                Thread.Sleep(10);
                InformFinalTestResult(CalStatus.Pass);
                ((HardwareCal)HardwareController.SysCtrl.Diagnostics.HardwareCal).CalInProgress = false;
                HardwareController.SysCtrl.SystemState = SystemStateEnum.Running;
                return;
            }
            PercentageComplete = simulatedTestsCount * 20;
            simulatedTestsCount++;
            SimulationTimer.Start();
        }

        public bool SetupSaved
        {
            get { return setupSaved; }
            set { setupSaved = value; }
        }

        IIApplicationAccessPoint ChannelComponents
        {
            get { return (IIApplicationAccessPoint)HardwareController.SysCtrl.ChannelCollection[0].CurrentApplication.AppAccessPoint; }
        }

        /// <summary>
        /// Attaches the end-sweep handler only on a false-to-true change and detaches it only on
        /// true-to-false, so repeated sets never double-subscribe. Removal works with a new
        /// delegate because delegates compare by target and method.
        /// </summary>
        public bool ListenToEndSweepEvent
        {
            get { return listenToEndSweepEvent; }
            set
            {
                if (value)
                {
                    if (!listenToEndSweepEvent)
                    {
                        Ch1Action.ChannelComponents.PostProcessingParam.FinalDataEndSweepEvent +=
                            new EventHandler(PostProcessingParam_FinalDataEndSweepEvent);
                    }
                }
                else if (listenToEndSweepEvent)
                {
                    Ch1Action.ChannelComponents.PostProcessingParam.FinalDataEndSweepEvent -=
                        new EventHandler(PostProcessingParam_FinalDataEndSweepEvent);
                }
                listenToEndSweepEvent = value;
            }
        }

        /// <summary>
        /// Detaches itself first, so only the first end of sweep after the test is handled. It then
        /// restores the saved setup, tells the client, re-enables the front panel and signals
        /// completion for Vesuvius and Krakatoa.
        /// </summary>
        void PostProcessingParam_FinalDataEndSweepEvent(object sender, EventArgs e)
        {
            ListenToEndSweepEvent = false;
            RecoverDisplaySetup();
            SysCtrl.InformClientOfDisplayMessage("User triggered self test complete....", DisplayInfoType.Status);
            SysCtrl.DisableFrontPanel(false);
            if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius || SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
            {
                SelfTestCompleteEvent.Set();
            }
        }

        /// <summary>
        /// Setting false arms the sweep-restart listener; the restart event sets it true, which
        /// disarms the listener again.
        /// </summary>
        bool StartCounting
        {
            get { return startCounting; }
            set
            {
                startCounting = value;
                if (!value)
                {
                    ListenToStartEvent = true;
                    return;
                }
                ListenToStartEvent = false;
            }
        }

        /// <summary>
        /// Follows the same single-subscription rule as ListenToEndSweepEvent. Channel 1 is
        /// resynchronised with the DSP just before attaching, and only on a false-to-true change.
        /// </summary>
        bool ListenToStartEvent
        {
            get { return listenToStartEvent; }
            set
            {
                if (value)
                {
                    if (!listenToStartEvent)
                    {
                        Ch1Action.ResetChannelInSyncWithDSP();
                        Ch1Action.ChannelComponents.PostProcessingParam.SweepRestartEvent +=
                            new EventHandler(PostProcessingParam_SweepRestartEvent);
                    }
                }
                else if (listenToStartEvent)
                {
                    Ch1Action.ChannelComponents.PostProcessingParam.SweepRestartEvent -=
                        new EventHandler(PostProcessingParam_SweepRestartEvent);
                }
                listenToStartEvent = value;
            }
        }

        void PostProcessingParam_SweepRestartEvent(object sender, EventArgs e)
        {
            StartCounting = true;
        }

        /// <summary>
        /// Switches off CW and calibration, then sweeps channel 1 across the self-test frequency
        /// table: first entry as start, last as stop, one point per entry and both port powers at
        /// 10, then restarts the sweep. The table must not be empty, because indexing numPoints - 1
        /// would fail. Example: a table of 5 frequencies gives NumPoints 5.
        /// </summary>
        void InitializeSetupBeforeSelfTest()
        {
            if (ChannelComponents.CwMode.IsCwOn)
            {
                ChannelComponents.CwMode.IsCwOn = false;
            }
            if (ChannelComponents.TrCalibrator.CalStatus)
            {
                ChannelComponents.TrCalibrator.CalStatus = false;
            }
            ChannelComponents.FrequencySweep.StartFreq = SelfTestFrequencies.Frequencies[0];
            int numPoints = SelfTestFrequencies.Frequencies.Length;
            ChannelComponents.FrequencySweep.StopFreq = SelfTestFrequencies.Frequencies[numPoints - 1];
            ChannelComponents.LinearFrequencySweep.PortPowerCollection[PortNumberEnum.Port1].SourcePower = 10f;
            ChannelComponents.LinearFrequencySweep.PortPowerCollection[PortNumberEnum.Port2].SourcePower = 10f;
            ChannelComponents.FrequencySweep.NumPoints = numPoints;
            ChannelComponents.SysControl.ChannelCollection.ActiveChannel.Hold.RestartSweep();
        }

        /// <summary>
        /// Snapshots channel 1 settings for RecoverDisplaySetup. SetupSaved is set only after every
        /// read succeeds, so a failed read leaves it false and recovery then restores nothing.
        /// </summary>
        public void SaveDisplaySetup()
        {
            try
            {
                savedCalStatus = ChannelComponents.TrCalibrator.CalStatus;
                savedNumPoints = ChannelComponents.FrequencySweep.NumPoints;
                savedCwMode = ChannelComponents.CwMode.IsCwOn;
                savedStartFreq = ChannelComponents.FrequencySweep.StartFreq;
                savedStopFreq = ChannelComponents.FrequencySweep.StopFreq;
                savedPort1Power = ChannelComponents.LinearFrequencySweep.PortPowerCollection[PortNumberEnum.Port1].SourcePower;
                savedPort2Power = ChannelComponents.LinearFrequencySweep.PortPowerCollection[PortNumberEnum.Port2].SourcePower;
                holdState = ChannelComponents.SysControl.ChannelCollection.ActiveChannel.Hold.Function;
                SetupSaved = true;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("SelfTest.SaveDisplaySetup error", ex);
            }
        }

        /// <summary>
        /// Always returns the system to Running, but restores settings only if a snapshot exists.
        /// CW and calibration are written only when they differ. The hold mode reapplies hold,
        /// continuous or single sweep, and any other value leaves it unchanged. ForceCommit applies
        /// the changes, and clearing SetupSaved keeps a second call from reapplying them.
        /// </summary>
        public void RecoverDisplaySetup()
        {
            try
            {
                SysCtrl.SystemState = SystemStateEnum.Running;
                if (SetupSaved)
                {
                    if (ChannelComponents.CwMode.IsCwOn != savedCwMode)
                    {
                        ChannelComponents.CwMode.IsCwOn = savedCwMode;
                    }
                    ChannelComponents.FrequencySweep.StartFreq = savedStartFreq;
                    ChannelComponents.FrequencySweep.StopFreq = savedStopFreq;
                    ChannelComponents.FrequencySweep.NumPoints = savedNumPoints;
                    if (ChannelComponents.TrCalibrator.CalStatus != savedCalStatus)
                    {
                        ChannelComponents.TrCalibrator.CalStatus = savedCalStatus;
                    }
                    ChannelComponents.LinearFrequencySweep.PortPowerCollection[PortNumberEnum.Port1].SourcePower = savedPort1Power;
                    ChannelComponents.LinearFrequencySweep.PortPowerCollection[PortNumberEnum.Port2].SourcePower = savedPort2Power;
                    if (holdState == HoldFunctionEnum.Hold)
                    {
                        ChannelComponents.SysControl.ChannelCollection.ActiveChannel.Hold.HoldChannel();
                    }
                    else if (holdState == HoldFunctionEnum.Continuous)
                    {
                        ChannelComponents.SysControl.ChannelCollection.ActiveChannel.Hold.RestartSweep();
                    }
                    else if (holdState == HoldFunctionEnum.Single)
                    {
                        ChannelComponents.SysControl.ChannelCollection.ActiveChannel.Hold.SingleSweepHoldChannel();
                    }
                    ChannelComponents.ForceCommit();
                    SetupSaved = false;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("SelfTest.RecoverDisplaySetup error", ex);
            }
        }

        /// <summary>
        /// Sets the type and start function, resets the wait handle, then branches. On Vesuvius or
        /// Krakatoa, simulation uses the timer. Power-on sends stop sweep, start sweep and start
        /// function through this object's action class. A Krakatoa triggered test saves and
        /// replaces the setup before sending frequency and buffer commands on channel 1, and a
        /// Vesuvius triggered test sends the start commands on channel 1. Other models use the
        /// timer in simulation or HardwareController.Perform. Errors are logged, not thrown.
        /// </summary>
        public void Perform(SelfTestType type)
        {
            try
            {
                SelfTestType = type;
                SelfTestCompleteEvent.Reset();
                if (type == SelfTestType.PowerOn)
                {
                    GenericStart.Status = DspConst.START_FUNCTION.POWER_ON_SELF_TEST;
                    GenericStart.SubStatus = DspConst.HARDWARE_MODULE_TYPE.ALL_MODULES;
                }
                else
                {
                    GenericStart.Status = DspConst.START_FUNCTION.USER_SELF_TEST;
                    GenericStart.SubStatus = GetHardwareModuleType();
                }
                if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius || SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
                {
                    if (HardwareController.SysCtrl.IsSimulationMode)
                    {
                        SetupSimulationTimer();
                    }
                    else if (type == SelfTestType.PowerOn)
                    {
                        // Progress jumps to 50 once the power-on command is queued.
                        PercentageComplete = 50f;
                        this.ActionClass.StartFunction.Function = GenericStart.Status;
                        this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStopSweep
                            | ActionBitField.Flag.SendStartSweep
                            | ActionBitField.Flag.SendStartFunction);
                        this.ActionClass.SettingChanges();
                    }
                    else if (SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
                    {
                        // Setup failures are logged here, and the channel 1 commands below are
                        // still sent.
                        try
                        {
                            SysCtrl.SystemState = SystemStateEnum.UserSelfTest;
                            SetupSaved = false;
                            SysCtrl.InformClientOfDisplayMessage("Starting SelfTest....", DisplayInfoType.Status);
                            SysCtrl.DisableFrontPanel(true);
                            SaveDisplaySetup();
                            InitializeSetupBeforeSelfTest();
                            // Attaching the end-sweep handler is what later restores the setup and
                            // signals completion; StartCounting false arms the sweep-restart
                            // listener.
                            ListenToEndSweepEvent = true;
                            StartCounting = false;
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog("Exception caught in Perform user self test.", ex);
                        }
                        Ch1Action.StartFunction.Function = GenericStart.Status;
                        Ch1Action.ActionFlag.SetOn(ActionBitField.Flag.SendFreqList
                            | ActionBitField.Flag.SendStopSweep
                            | ActionBitField.Flag.SendFreqIndex
                            | ActionBitField.Flag.ClearDataBuffer
                            | ActionBitField.Flag.ReconfigureDataBuffer);
                        Ch1Action.SettingChanges();
                    }
                    else if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius)
                    {
                        Ch1Action.StartFunction.Function = GenericStart.Status;
                        Ch1Action.ActionFlag.SetOn(ActionBitField.Flag.SendStopSweep
                            | ActionBitField.Flag.SendStartSweep
                            | ActionBitField.Flag.SendStartFunction);
                        Ch1Action.SettingChanges();
                    }
                }
                else if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    SetupSimulationTimer();
                }
                else
                {
                    HardwareController.Perform(GenericStart.Status, this, HardwareCalEnum.SelfTest);
                }
                // Every power-on path, whatever the model, ends by committing channel 1.
                if (type == SelfTestType.PowerOn)
                {
                    HardwareController.SysCtrl.ForceCommit(ChannelEnum.Channel1);
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog(ex);
            }
        }

        /// <summary>
        /// The setter mirrors the type into GenericStart.Status: PowerOn maps to POWER_ON_SELF_TEST
        /// and any other type to USER_SELF_TEST.
        /// </summary>
        public SelfTestType SelfTestType
        {
            get { return testType; }
            internal set
            {
                testType = value;
                if (value == SelfTestType.PowerOn)
                {
                    GenericStart.Status = DspConst.START_FUNCTION.POWER_ON_SELF_TEST;
                    return;
                }
                GenericStart.Status = DspConst.START_FUNCTION.USER_SELF_TEST;
            }
        }

        /// <summary>
        /// Records the latest result with the current time in InternalCalInfo;
        /// GenerateFinalResultToLog calls it.
        /// </summary>
        public override void LogStatus(CalStatus status)
        {
            InternalCalInfo.LastCalPerformStatus = status;
            InternalCalInfo.TimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Re-enables all four modules before a triggered run, so an earlier narrowed selection in
        /// HardwareModuleTable is not carried over.
        /// </summary>
        public void PerformAllMod()
        {
            HardwareModuleTable[HardwareModuleTypeEnum.Dsp] = true;
            HardwareModuleTable[HardwareModuleTypeEnum.Receiver] = true;
            HardwareModuleTable[HardwareModuleTypeEnum.Source] = true;
            HardwareModuleTable[HardwareModuleTypeEnum.LocalOscillator] = true;
            Perform(SelfTestType.Triggered);
        }

        /// <summary>
        /// Vesuvius result set, null when the model is not Vesuvius. InformFinalTestResult casts it
        /// to SelfTestConfig to set OverallPass.
        /// </summary>
        public ISelfTestConfig SelfTestsResults
        {
            get { return vesuviusTestResults; }
            internal set { vesuviusTestResults = value; }
        }

        /// <summary>
        /// Krakatoa counterpart of SelfTestsResults, null on other models.
        /// </summary>
        public ISelfTestConfig SelfTestsResultsK
        {
            get { return krakatoaTestResults; }
            internal set { krakatoaTestResults = value; }
        }
    }
}
