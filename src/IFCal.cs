/*
 * Runs the IF calibration and the IF normalization sweep for channel 1; the timer start, interval
 * and elapsed members do nothing. Perform starts a hardware cal through the hardware controller,
 * chosen by CalMode, and LogStatus records the outcome. PerformIfNormalization saves channel 1's
 * sweep setup, replaces it with a span and point count built from IFNormalizationConstants, and
 * triggers the DSP. It then listens for a sweep restart and for the final-data end of sweep. The
 * first end of sweep after a restart restores the saved setup, returns the system to IDLE and
 * re-enables the front panel. The listen flags, StartCounting and the saved fields are the shared
 * state that ties these steps together.
 */
using System;
using System.Timers;
using System.Threading;

using AC_IntCommonInterfaces;
using ObneTec;
using ObneTec.VNAException;
using VallaLio.Impl.ActionClass;
using AC_ManagedDspTypes;

namespace VallaLio.Impl
{
    // This class is used for IFCal both 50 ohm and Filter

    internal class IFCal : BaseHardwareCal, IIFCalInterface 
    {

        /// <summary>
        /// Nothing in this class creates the timer, so it must be assigned through IfCalTimer
        /// before StopTimer or the Interval setter is used.
        /// </summary>
        private System.Timers.Timer ifCalTimer; // interval timer

        // events
        public event EventHandler<OneParamEventArg<bool>> AutomaticIFCalEnableChangeEvent;    // for enable AutomaticIFCal
        /// <summary>
        /// Raised by the PercentageComplete setter, only when the value actually changes and
        /// CalType is MANUAL.
        /// </summary>
        public override event EventHandler<OneParamEventArg<float>> PercentageCompleteChangeEvent;   // for IF norm.

        /// <summary>
        /// Created unsignalled in the constructor. As an AutoResetEvent it releases one waiter for
        /// each Set and then resets itself.
        /// </summary>
        public AutoResetEvent autoIFCalAbortEvent;          // shutdown the thread

        /// <summary>
        /// Only the AutoIfNormalization setter changes it. On models other than MODEL_ID_3041A and
        /// MODEL_ID_3045 it is forced to false.
        /// </summary>
        private bool autoIfNormalization = true;  // (only for 50 isoverwritten in filter class)
        // for IF normalization
        private bool startCounting = false;   // MU3
        /// <summary>
        /// True while PostProcessingParam_SweepRestartEvent is attached to channel 1. The
        /// ListenToStartEvent setter keeps this flag in step with the subscription, so the handler
        /// is never attached twice.
        /// </summary>
        private bool listenToStartEvent = false; // MU3
        /// <summary>
        /// Plays the same role for PostProcessingParam_FinalDataEndSweepEvent, kept in step by the
        /// ListenToEndSweepEvent setter.
        /// </summary>
        private bool listenToEndSweepEvent = false; // MU3

        /// <summary>
        /// The saved fields hold channel 1's setup from SaveDisplaySetup until RecoverDisplaySetup
        /// writes it back. They only mean something while setupAlreadySave is true.
        /// </summary>
        private bool savedCwMode = false;     // cw mode. in CalPage
        private int savedNumPoints = 0;     // frequency step count
        private float savedPower = 0;         // source power
        /// <summary>
        /// Set by a complete save and cleared after a successful restore. A restore called without
        /// a prior save therefore leaves the sweep setup untouched.
        /// </summary>
        private bool setupAlreadySave = false;
        private bool savedCalStatus = false; // calstatus
        private double savedStartFreq = 0;    // startfreq
        private double savedStopFreq = 0;     // stopfreq

        /// <summary>
        /// Replacing the event here means that later SetAutoIFCalAbortEvent calls signal the new
        /// instance.
        /// </summary>
        public AutoResetEvent AutoIFCalAbortEvent
        {
            get { return this.autoIFCalAbortEvent; }
            set { this.autoIFCalAbortEvent = value; }
        }

        /// <summary>
        /// Perform forces this to MANUAL. The PercentageComplete setter reads it to decide whether
        /// to raise progress events.
        /// </summary>
        public MTEnum.IFCalType CalType
        {
            get { return this.calType; }
            set { this.calType = value; }
        }

        public double Interval
        {
            get { return this.interval; }
            // The value goes both to the field and to IfCalTimer, so a timer must already be
            // assigned.
            set { this.interval = value; this.IfCalTimer.Interval = value; }
        }

        public MTEnum.IFCalMode CalMode
        {
            get { return this.calMode; }
            set { this.calMode = value; }
        }

        #region private attribute
        private bool enableAutomaticIFCal = true;
        /// <summary>
        /// Milliseconds, as System.Timers.Timer counts them: 900000 ms is 900 s, or 15 minutes. The
        /// value only reaches the timer when Interval is set.
        /// </summary>
        private double interval = 900000; // 900sec
        private MTEnum.IFCalType calType = MTEnum.IFCalType.AUTO;
        private MTEnum.IFCalMode calMode = MTEnum.IFCalMode.POWER_AND_IF;
        #endregion

        public IFCal (IIHardwareCalController ctrl) : base(ctrl)
        {
            // Starts unsignalled, so no waiter is released until SetAutoIFCalAbortEvent runs.
            this.autoIFCalAbortEvent = new AutoResetEvent(false);
        }

        public void StartTimer()
        {
            // no timer for this one!!!
        }  // start timer()
        
        public void StopTimer()
        {
            // Locks on the timer instance itself, so IfCalTimer must not be null; lock throws on a
            // null reference.
            lock (this.IfCalTimer)
            {
                  this.IfCalTimer.Stop();  // stop timer
            }

        }  // stopTimer.

        public void SetNextInterval()   // after norm cal.
        {
            // no timer for this one!!!
        } // SetNextInterval()

        //---- All private methods:----------------------------------------------------------------------

        // called by ifCalTimer_Elapsed to start perform.
        private bool CanPerformAutoIF()
        {
            // Starts as false, so any state not matched below reports that an automatic IF cal
            // cannot run.
            bool canPerformIf = false;

            // The model check comes first. On MODEL_ID_3041A or MODEL_ID_3045 the answer is false
            // whatever the system state.
            if ((this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.MODEL_ID_3041A) ||
                (this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.MODEL_ID_3045) ) // can only run on non - ANA_B
            {
                canPerformIf = false;
            }
            else if (HardwareController.SysCtrl.InitializationPhase || // not in init
                     HardwareController.SysCtrl.IsInPresetState)
            {
                canPerformIf = false;
            }
            else if ((HardwareController.SysCtrl.SystemState == MTEnum.SystemStateEnum.IDLE) &&
                     !HardwareController.SysCtrl.AnyChannelActionAndLocalActionOn() &&  // no sweep. RM, LCL
                     !HardwareController.SysCtrl.AnyChannelInCalState() )  // not in other cal
            {
                // True only when the system is IDLE, no channel has a sweep or local action
                // running, and no channel is calibrating.
                canPerformIf = true;
            }
            
            return canPerformIf;           
        }

        private void ifCalTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
				  // not used here.
        }

        public void AbortAutoIFCalAndWait()
        {
					// not used here
        }

        // must abort before performWrite
        internal void SetAutoIFCalAbortEvent()        
        {
            MtELWrapper.WriteErrorToEventLog("SetAutoIFCalAbortEvent called.");         
            // One waiting thread is released and the event resets. A request made while nobody
            // waits stays pending until the next wait.
            this.autoIFCalAbortEvent.Set();
        }

        #region PublicProperties
        public System.Timers.Timer IfCalTimer
        { get { return this.ifCalTimer; } set { this.ifCalTimer = value; } }

        public bool EnableAutomaticIFCal
        {
            get { return this.enableAutomaticIFCal; }
            set 
            {
                try
                {
                    // Only enabling is blocked in TROUBLE_SHOOTING. Setting false still goes
                    // through and still raises the change event.
                    if (value == true && 
                        HardwareController.SysCtrl.SystemState ==
                        MTEnum.SystemStateEnum.TROUBLE_SHOOTING)  // not allow to change in trouble shooting mode
                    {
                        throw new VNASystemException(VNAException.ExceptionEnum.NOT_ALLOWED,
                                                     "Not allowed to change in troubleshooting mode",
                                                     "Not allowed");
                    }
                    // SetEnableAutomaticIFCal does nothing, so enableAutomaticIFCal keeps its
                    // initial true.
                    this.SetEnableAutomaticIFCal(value);
                    // The event is skipped while the application is exiting and when nothing is
                    // subscribed.
                    if (this.AutomaticIFCalEnableChangeEvent != null && !HardwareController.SysCtrl.IsExitingApp )
                    {
                        // Reports the stored field rather than the requested value, so subscribers
                        // always receive true here.
                        this.AutomaticIFCalEnableChangeEvent(this,
                            new OneParamEventArg<bool>(this.enableAutomaticIFCal));
                    }
                }
                catch (VNASystemException exp)
                {
                    throw exp;
                }
            }
        }

        public void SetEnableAutomaticIFCal(bool value)
        { 
            // Do nothing here. it is not supported.
        }
        #endregion

        #region override
        public override float PercentageComplete
        {
            get { return base.PercentageComplete; }
            set
            {
                // Compares against the base getter and writes the base field, so a repeated equal
                // value raises nothing. For example, 40 then 40 then 60 raises two events.
                if (PercentageComplete != value)
                {
                    this.percentageComplete = value;  // some cal may not support this.
                    // Progress from automatic runs is stored but not announced. Perform sets
                    // CalType to MANUAL before it starts, so progress from its runs is announced.
                    if (CalType == MTEnum.IFCalType.MANUAL && this.PercentageCompleteChangeEvent != null)  // once for each cycle
                    {
                        this.PercentageCompleteChangeEvent(this,
                                                           new OneParamEventArg<float>(this.percentageComplete));
                    }            
                }
            }
        }

        // sync call return when complete or abort
        public override void Perform() 
        {
            // Only MODEL_ID_3041A runs the cal. On any other model Perform returns at once, with
            // no exception and no hardware call.
            if (this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.MODEL_ID_3041A)
            {
                // Only VNASystemException is caught and rethrown; any other exception from the
                // controller passes straight through.
                try
                {
                    // must be in idle mode
                    if (HardwareController.SysCtrl.SystemState != MTEnum.SystemStateEnum.IDLE)
                    {
                        MtELWrapper.WriteErrorToServiceLog("Cannot perform cal in current state");
                        throw new VNASystemException(
                            VNAException.ExceptionEnum.BAD_STATE,
                            "Cannot perform cal in current state :" + HardwareController.SysCtrl.SystemState.ToString(),
                            "Bad state");
                    }

                    // Set before the mode check, so progress events fire for this run even when
                    // the branch below then throws.
                    this.CalType = MTEnum.IFCalType.MANUAL;

                    // Simulation mode is refused with an exception rather than silently skipped.
                    if (!HardwareController.SysCtrl.IsSimulationMode)
                    {
                        // Cleared before starting, so a signal left over from an earlier run
                        // cannot count as this run's completion.
                        this.CalCompleteAutoEvent.Reset();

                        // POWER_AND_IF, the default mode, matches neither branch, so it is
                        // rejected with an error, as every other mode without a hardware cal is.
                        if (this.calMode == MTEnum.IFCalMode.POWER)
                        {
                            HardwareController.Perform(DspConst.START_FUNCTION.CAL_IF_POWER,
                                this, MTEnum.HardwareCalEnum.IF_POWER_CAL);
                        }
                        else if (this.calMode == MTEnum.IFCalMode.FILTER)
                        {
                            HardwareController.Perform(DspConst.START_FUNCTION.CAL_TR_IF,
                                this, MTEnum.HardwareCalEnum.TR_CAL_IF);
                        }
                        else
                        {
                            throw new VNASystemException(VNAException.ExceptionEnum.BAD_STATE,
                                                          "IF cal requires POWER or FILTER cal mode :" + this.calMode.ToString(),
                                                          "Bad state");
                        }
                    }
                    else
                    { 
                        throw new VNASystemException(VNAException.ExceptionEnum.BAD_STATE,
                                                      "IFCal not allowed in simulation mode.",
                                                      "Bad state");
                    }
                }
                catch (VNASystemException exp)
                {
                    throw exp;
                }
            }
        }

        public override void LogStatus(MTEnum.CalStatus status)
        {
            // The status is stored for every outcome, before any logging.
            this.InternalCalInfo.LastCalPerformStatus = status;

            // save to local event log
            if (status == MTEnum.CalStatus.SUCCESS)
            {
                this.InternalCalInfo.CalExist = true;
                // The DSP time stamp is assigned before the log line reads CalInfo.TimeStamp.
                AssignTimeStampToDSPTimeStamp();
                MtELWrapper.WriteInfoToServiceLog("IF cal Completed on " + this.CalInfo.TimeStamp.ToString());
            }
            else
            {                
                // A failure leaves CalExist as it was and logs the local clock time rather than a
                // DSP stamp.
                MtELWrapper.WriteInfoToServiceLog("IF cal Fail.  Last Trigger On  " + DateTime.Now.ToString());
            }

        }
        #endregion

        #region IF normalization
        private IIApplicationAccessPoint ChannelComponents
        {
            get 
            { 
                // Looked up again on every access from channel index 0's current application, so
                // the save and the restore act on whichever application is current at the time.
                return (IIApplicationAccessPoint) HardwareController.SysCtrl.ChannelCollection[0].CurrentApplication.
                                              AppAccessPoint;
            }
        }

        private IIActionClass Ch1Action
        {
            get
            {
                // Also looked up on every access. All subscribe and unsubscribe calls below go
                // through this object.
                return HardwareController.SysCtrl.ActionCollectionInstance[MTEnum.ChannelEnum.Channel1].ActiveAppActionObj;
            }
        }

        private bool ListenToStartEvent
        {
            get { return this.listenToStartEvent; }
            set
            {
                if (value == true)
                {
                    // Subscribes only when the flag changes from false to true, so setting true
                    // repeatedly never attaches the handler twice.
                    if (!this.listenToStartEvent) // turn on
                    {
                        Ch1Action.ResetChannelInSyncWithDSP(); // make sure we are listening to new setup
                        Ch1Action.ChannelComponents.PostProcessingParam.SweepRestartEvent += PostProcessingParam_SweepRestartEvent;
                    }
                }
                else
                {
                    if (this.listenToStartEvent) // turn off
                    {
                        Ch1Action.ChannelComponents.PostProcessingParam.SweepRestartEvent -= PostProcessingParam_SweepRestartEvent;
                    }
                }

                // Written after the subscription change. If that change throws, the flag keeps its
                // old value.
                this.listenToStartEvent = value;
            }
        }

        private void PostProcessingParam_SynchronizeDisplayEvent(object sender, EventArgs e)
        {
            this.StartCounting = true;               
        }

        // after first norm complete
        public bool ListenToEndSweepEvent
        {
            get { return this.listenToEndSweepEvent; }
            set 
            { 
                if (value == true)
                {
                    // Attached at most once. PerformIfNormalization turns this on, and the
                    // end-of-sweep handler turns it off.
                    if (!this.listenToEndSweepEvent)
                    {
                        Ch1Action.ChannelComponents.PostProcessingParam.FinalDataEndSweepEvent += PostProcessingParam_FinalDataEndSweepEvent;
                    }
                }
                else
                {
                    if (this.listenToEndSweepEvent) // turn off
                    {
                        Ch1Action.ChannelComponents.PostProcessingParam.FinalDataEndSweepEvent -= PostProcessingParam_FinalDataEndSweepEvent;
                    }
                }

                this.listenToEndSweepEvent = value;
            }
        }

        private bool StartCounting
        {
            get { return this.startCounting; }
            set 
            { 
                // False starts listening for a sweep restart and true stops it. For example,
                // PerformIfNormalization sets false so the restart handler is attached; the
                // restart handler then sets true, which detaches itself.
                this.startCounting = value;
                if (!value) // set true, not listening
                {                   
                    this.ListenToStartEvent = true;
                }
                else
                {
                    this.ListenToStartEvent = false;
                }
            }
        }

        // ChEndSweepEvent : remove one
        private void PostProcessingParam_SweepRestartEvent(object sender, EventArgs e)
        {
            // Fires when channel 1's sweep restarts after the DSP trigger. From then on, an end of
            // sweep counts as the end of the normalization sweep.
            this.StartCounting = true;
        }

        public bool AutoIfNormalization
        {
            get { return this.autoIfNormalization; }
            set 
            { 
                // allowed for ana b and slaves
                if ((this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.MODEL_ID_3041A) || 
                    (this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.MODEL_ID_3045) )
                {
                    // The value is kept locally and also sent to DSP channel 1 in a new
                    // GEN_CHANNEL_CONFIG on which only AutoIfNormalization is set here.
                    this.autoIfNormalization = value;

                    // set to DSP
                    IDspChannelCollection dspChannelCollection = this.SysCtrl.HamClass.DspChannelCollection;
                    IDspChannel dspCh = dspChannelCollection.GetChannel(1); // first channel
                    DspConst.GEN_CHANNEL_CONFIG gch = new DspConst.GEN_CHANNEL_CONFIG();
                    gch.AutoIfNormalization = value;                 
                    dspCh.Config.GenChannelConfig(gch);
                }
                else
                {
                    // Other models ignore the requested value, store false and do not contact the
                    // DSP.
                    this.autoIfNormalization = false;
                }
            }
        }

        private void PostProcessingParam_ChEndSweepEvent(object sender, EventArgs e)
        {
            if (this.StartCounting == true)
            {                
                this.RecoverDisplaySetup();
                // send message to server about norm completed
                this.SysCtrl.InformClientOfDisplayMessage("IF Normalization Completed....", MTEnum.DisplayInfoType.STATUS);
                this.SysCtrl.DisableFrontPanel(false); // set back to enable

                this.ListenToEndSweepEvent = false; // no more            
            }
        }

        private void PostProcessingParam_FinalDataEndSweepEvent(object sender, EventArgs e)
        {
            // Ends of sweep that arrive before a restart are ignored because StartCounting is
            // still false. The first one after the restart completes the run.
            if (this.StartCounting == true)
            {
                // Unsubscribes first, so later ends of sweep do not run the completion again.
                this.ListenToEndSweepEvent = false; // no more
                // Puts the saved setup back and returns the system state to IDLE.
                this.RecoverDisplaySetup();

                // send message to server about norm completed
                this.SysCtrl.InformClientOfDisplayMessage("IF Normalization Completed....", MTEnum.DisplayInfoType.STATUS);
                this.SysCtrl.DisableFrontPanel(false); // set back to enable
            }
        }

        #region IF norm support methods

        public bool SetupAlreadySave
        { get { return this.setupAlreadySave; } set { this.setupAlreadySave = value; } }

        public void SaveDisplaySetup()
        {
            // Any exception is logged and swallowed, so the caller carries on after a failed save.
            try
            {
                this.savedCalStatus = ChannelComponents.TrCalibrator.CalStatus;
                this.savedNumPoints = ChannelComponents.FrequencySweep.NumPoints;
                this.savedCwMode = ChannelComponents.CwMode.IsCwOn;
                this.savedStartFreq = ChannelComponents.FrequencySweep.StartFreq;
                this.savedStopFreq = ChannelComponents.FrequencySweep.StopFreq;
                this.savedPower = ChannelComponents.LinearFrequencySweep.
                                    PortPowerCollection[MTEnum.PortNumberEnum.PortA].SourcePower;
                // Set only after all six values have been read. A save that fails partway leaves
                // the flag as it was, which PerformIfNormalization has already cleared.
                this.SetupAlreadySave = true;
            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SaveDisplaySetup", exp);
            }

        }

        public void RecoverDisplaySetup()
        {
            try
            {
                // IDLE is set even when nothing was saved, so this is also the way back out of
                // MANUAL_CALIBRATION after a failure.
                SysCtrl.SystemState = MTEnum.SystemStateEnum.IDLE;  // set back to IDLE  only for norm.
                if (SetupAlreadySave)
                {
                    // CW mode and cal status are written only when they differ from the saved
                    // values. Frequencies, point count and power are always written.
                    if (ChannelComponents.CwMode.IsCwOn != this.savedCwMode)
                        ChannelComponents.CwMode.IsCwOn = this.savedCwMode;
                    ChannelComponents.FrequencySweep.StartFreq = this.savedStartFreq;
                    ChannelComponents.FrequencySweep.StopFreq = this.savedStopFreq;
                    ChannelComponents.FrequencySweep.NumPoints = this.savedNumPoints;

                    if (ChannelComponents.TrCalibrator.CalStatus != this.savedCalStatus)
                        ChannelComponents.TrCalibrator.CalStatus = this.savedCalStatus;
                    ChannelComponents.LinearFrequencySweep.
                        PortPowerCollection[MTEnum.PortNumberEnum.PortA].SourcePower = savedPower;

                    // The flag is cleared only if the commit succeeds, so a failed commit keeps
                    // the saved values for another restore.
                    ChannelComponents.ForceCommit();
                    SetupAlreadySave = false;
                }

            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in RecoverDisplaySetup", exp);
            }
        }

        private void InitializeSetupBeforeCal()
        {
            // CW mode and the cal are turned off so the sweep runs over the span set below with
            // the cal off.
            if (ChannelComponents.CwMode.IsCwOn)
            {
                ChannelComponents.CwMode.IsCwOn = false;
            }

            if (ChannelComponents.TrCalibrator.CalStatus)
            {
                ChannelComponents.TrCalibrator.CalStatus = false;
            }

            // for norm do all
            ChannelComponents.FrequencySweep.StartFreq = IFNormalizationConstants.StartFreqVal[0];
            // The span runs from the first start frequency to the last stop frequency in
            // IFNormalizationConstants, covering every segment in a single sweep.
            int lenStop = IFNormalizationConstants.StopFreqVal.Length - 1;
            ChannelComponents.FrequencySweep.StopFreq = IFNormalizationConstants.StopFreqVal[lenStop];
            // Port A source power is set to 5 for the sweep. The saved power comes back in
            // RecoverDisplaySetup.
            ChannelComponents.LinearFrequencySweep.PortPowerCollection[MTEnum.PortNumberEnum.PortA].SourcePower = 5;

            // calculate numPoint
            int totalNumPoint = 0;
            // Sums as many NumPoints entries as StopFreqVal has, so NumPoints must be at least
            // that long. For example, segments of 101, 201 and 51 points give 353.
            for (int i = 0; i <= lenStop; i++)
            {
                totalNumPoint = totalNumPoint + IFNormalizationConstants.NumPoints[i];
            }
            ChannelComponents.FrequencySweep.NumPoints = totalNumPoint;

        }

        public void PerformIfNormalization()
        {
            // Runs only on MODEL_ID_3041A and MODEL_ID_3045. On other models the call does
            // nothing.
            if ((this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.MODEL_ID_3041A) ||
                (this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.MODEL_ID_3045))
            {
                // On failure the saved setup is recovered, the state returns to IDLE and the front
                // panel is enabled again.
                try // if normalization not able to perform, keep regular cal
                {
                    // MANUAL_CALIBRATION marks the system busy until RecoverDisplaySetup sets it
                    // back to IDLE.
                    SysCtrl.SystemState = MTEnum.SystemStateEnum.MANUAL_CALIBRATION;
                    // Cleared first, so a save that fails leaves nothing for the restore to write
                    // back.
                    SetupAlreadySave = false;

                    this.SysCtrl.InformClientOfDisplayMessage("Starting IF Normalization....",
                                                MTEnum.DisplayInfoType.STATUS);
                    this.SysCtrl.
                                    DisableFrontPanel(true); // lock free IO. e.g frontpanel interface
                    // Saving must come before InitializeSetupBeforeCal, which overwrites the very
                    // values being saved.
                    this.SaveDisplaySetup();
                    this.InitializeSetupBeforeCal();

                    // Both listeners are armed before the DSP trigger, so the restart and the end
                    // of the normalization sweep cannot be missed.
                    this.ListenToEndSweepEvent = true;
                    // Setting false attaches the sweep-restart handler through the StartCounting
                    // setter.
                    this.StartCounting = false;

                    // ---- trigger the DSP
                    // must make acutal change to show the effect.  Or IC not incremented.
                    IIActionClass ctrrentAction = HardwareController.SysCtrl.ActionCollectionInstance
                                                              [MTEnum.ChannelEnum.Channel1].ActiveAppActionObj;
                    ctrrentAction.ActionFlag.SetOn(ActionBitField.Flag.DSPTriggerIfNormalization);
                    ctrrentAction.SettingChanges();
                }
                catch (Exception exp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in PerformIFNormalization.", exp); 
                    this.RecoverDisplaySetup();
                    this.SysCtrl.DisableFrontPanel(false); // set back to enable
                    // Both subscriptions are dropped so that no handler can complete a run that
                    // never started.
                    this.ListenToEndSweepEvent = false;
                    this.ListenToStartEvent = false;
                }
            }
        }        
        #endregion

        #endregion
    }  // class IfCal
}
