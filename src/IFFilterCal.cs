/*
 * Runs the IF filter calibration as a MANUAL-only hardware cal. The automatic-calibration and
 * normalization members are kept but either do nothing or are forced off. Perform starts the
 * TR_CAL_IF hardware cal only on MODEL_ID_3041A, in IDLE state, outside simulation mode and with
 * CalMode set to FILTER; LogStatus records the outcome. CalType, EnableAutomaticIFCal and
 * AutoIfNormalization ignore the value given and store MANUAL, false and false. The save, restore
 * and listener members work as in IFCal, but PerformIfNormalization is empty, so nothing in this
 * class arms the listeners.
 */
using System;
using System.Timers;
using System.Threading;

using AC_IntCommonInterfaces;
using ObneTec;
using ObneTec.VNAException;
using VallaLio.Impl.ActionClass;

namespace VallaLio.Impl
{  
    // This class is used for IFCal both 50 ohm and Filter
    internal class IFFilterCal : BaseHardwareCal, IIFCalInterface
    {

        /// <summary>
        /// Reached through IfCalTimer. The Interval setter writes to it, so a timer must be
        /// assigned before Interval is set.
        /// </summary>
        private System.Timers.Timer ifCalTimer; // interval timer

        // events
        public event EventHandler<OneParamEventArg<bool>> AutomaticIFCalEnableChangeEvent;    // for enable AutomaticIFCal
        /// <summary>
        /// Raised by PercentageComplete on each change of value, provided CalType reads MANUAL.
        /// </summary>
        public override event EventHandler<OneParamEventArg<float>> PercentageCompleteChangeEvent;   // for IF norm.


        /// <summary>
        /// Never created or signalled in this class, so it stays null unless assigned through
        /// AutoIFCalAbortEvent.
        /// </summary>
        public AutoResetEvent autoIFCalAbortEvent;          // shutdown the thread

        /// <summary>
        /// Has no initializer, so it holds the enum's default until the CalType setter runs. After
        /// that it is MANUAL.
        /// </summary>
        private MTEnum.IFCalType calType;

        /// <summary>
        /// Reads true until AutoIfNormalization is set, and false from then on.
        /// </summary>
        private bool autoIfNormalization = true;  // (only for 50 isoverwritten in filter class)
        // for IF normalization
        private bool startCounting = false;   // MU3
        /// <summary>
        /// The listen flags work as in IFCal, but nothing in this class turns them on, and the
        /// end-of-sweep handlers below are empty.
        /// </summary>
        private bool listenToStartEvent = false; // MU3
        private bool listenToEndSweepEvent = false; // MU3

        /// <summary>
        /// Filled by SaveDisplaySetup and written back by RecoverDisplaySetup while
        /// SetupAlreadySave is true.
        /// </summary>
        private bool savedCwMode = false;     // cw mode. in CalPage
        private int savedNumPoints = 0;     // frequency step count
        private float savedPower = 0;         // source power
        private bool setupAlreadySave = false;
        private bool savedCalStatus = false; // calstatus
        private double savedStartFreq = 0;    // startfreq
        private double savedStopFreq = 0;     // stopfreq

        public AutoResetEvent AutoIFCalAbortEvent
        {
            get { return this.autoIFCalAbortEvent; }
            set { this.autoIFCalAbortEvent = value; }
        }

        public MTEnum.IFCalType CalType
        {
            get { return this.calType; }
            set 
            { 
                this.calType = value;
                // Overwrites the incoming value at once, so any value, AUTO included, ends up
                // stored as MANUAL.
                this.calType = MTEnum.IFCalType.MANUAL; // no auto for filter
            }
        }

        public double Interval
        {
            get { return this.interval; }
            // Stores the value and pushes it to IfCalTimer, which must already be assigned.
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
        /// Milliseconds, as System.Timers.Timer counts them: 900000 ms is 900 s.
        /// </summary>
        private double interval = 900000; // 900sec
        private MTEnum.IFCalMode calMode = MTEnum.IFCalMode.POWER_AND_IF;
        #endregion

        /// <summary>
        /// Unlike IFCal, the constructor leaves the abort event null.
        /// </summary>
        public IFFilterCal(IIHardwareCalController ctrl)
            : base(ctrl)
        {
        }

        public void StartTimer()
        {
            // no timer for this one!!!
        }  // start timer()
        
        public void StopTimer()
        {
            // no timer for this one!!!
        }  // stopTimer.

        public void SetNextInterval()   // after norm cal.
        {
            // no timer for this one!!!
        } // SetNextInterval()

        //---- All private methods:----------------------------------------------------------------------

        // called by ifCalTimer_Elapsed to start perform.
        private bool CanPerformAutoIF()
        {
            // Always false, whatever the system state.
            bool canPerformIf = false;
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
                    // The requested value is ignored: the field becomes false and no change event
                    // is raised.
                    enableAutomaticIFCal = false;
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
                // Equal values are skipped. For example, 25, 25, 30 raises two events.
                if (PercentageComplete != value)
                {
                    this.percentageComplete = value;  // some cal may not support this.
                    // The MANUAL test passes once CalType has been set, which Perform does before
                    // it starts.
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
            // always valid for air solution
            if (this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.MODEL_ID_3041A)
            {
                // Any model other than MODEL_ID_3041A skips this block, so Perform returns without
                // starting anything and without throwing. Only VNASystemException is caught and
                // rethrown; other exceptions pass through.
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

                    // Set before the mode check, so progress events fire for this run.
                    this.CalType = MTEnum.IFCalType.MANUAL; // no auto for filter

                    // Simulation mode is refused with an exception rather than skipped.
                    if (!HardwareController.SysCtrl.IsSimulationMode)
                    {
                        // Reset before starting, so an earlier signal cannot count as this run's
                        // completion.
                        this.CalCompleteAutoEvent.Reset();

                        // Only FILTER mode starts hardware; POWER and the POWER_AND_IF default
                        // are rejected with an error.
                        if (this.calMode == MTEnum.IFCalMode.FILTER)
                        {
                            HardwareController.Perform(AC_ManagedDspTypes.DspConst.START_FUNCTION.CAL_TR_IF,
                                this, MTEnum.HardwareCalEnum.TR_CAL_IF);
                        }
                        else
                        {
                            throw new VNASystemException(VNAException.ExceptionEnum.BAD_STATE,
                                                          "IF filter cal requires FILTER cal mode :" + this.calMode.ToString(),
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
            // The status is stored for every outcome. Only SUCCESS marks the cal as existing and
            // stamps it.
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
                // A failure logs the local clock time and leaves CalExist unchanged.
                MtELWrapper.WriteInfoToServiceLog("IF Filter cal Fail.  Last Trigger On  " + DateTime.Now.ToString());
            }

        }
        #endregion

        #region IF normalization
        private IIApplicationAccessPoint ChannelComponents
        {
            get 
            { 
                // Looked up again on every access from channel index 0, so it follows whichever
                // application is current.
                return (IIApplicationAccessPoint) HardwareController.SysCtrl.ChannelCollection[0].CurrentApplication.
                                              AppAccessPoint;
            }
        }

        private IIActionClass Ch1Action
        {
            get
            {
                return HardwareController.SysCtrl.ActionCollectionInstance[MTEnum.ChannelEnum.Channel1].ActiveAppActionObj;
            }
        }

        private bool ListenToStartEvent
        {
            get { return this.listenToStartEvent; }
            set
            {
                // Subscribes or unsubscribes only when the flag changes, so the handler is
                // attached at most once. The flag is written after the change.
                if (value == true)
                {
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
                    if (!this.listenToEndSweepEvent)
                    {
                        // Attached at most once; the handler itself is empty in this class.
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
                // False starts listening for a sweep restart and true stops it.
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
            // After the first restart, counting is on and this handler detaches itself through the
            // StartCounting setter.
            this.StartCounting = true;
        }

        /// <summary>
        /// Any assignment stores false and sends nothing to the DSP, unlike IFCal on MODEL_ID_3041A
        /// and MODEL_ID_3045.
        /// </summary>
        public bool AutoIfNormalization
        {
            get { return this.autoIfNormalization; }
            set 
            { 
                // not supported for filter IF
                this.autoIfNormalization = false;
            }
        }

        private void PostProcessingParam_ChEndSweepEvent(object sender, EventArgs e)
        {
        }

        private void PostProcessingParam_FinalDataEndSweepEvent(object sender, EventArgs e)
        {
        }

        #region IF norm support methods

        public bool SetupAlreadySave
        { get { return this.setupAlreadySave; } set { this.setupAlreadySave = value; } }

        public void SaveDisplaySetup()
        {
            // Any exception is logged and swallowed.
            try
            {
                this.savedCalStatus = ChannelComponents.TrCalibrator.CalStatus;
                this.savedNumPoints = ChannelComponents.FrequencySweep.NumPoints;
                this.savedCwMode = ChannelComponents.CwMode.IsCwOn;
                this.savedStartFreq = ChannelComponents.FrequencySweep.StartFreq;
                this.savedStopFreq = ChannelComponents.FrequencySweep.StopFreq;
                this.savedPower = ChannelComponents.LinearFrequencySweep.
                                    PortPowerCollection[MTEnum.PortNumberEnum.PortA].SourcePower;
                // Set only after all six values have been read, so a save that fails partway
                // leaves the flag as it was.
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
                // The system state returns to IDLE whether or not a setup was saved.
                SysCtrl.SystemState = MTEnum.SystemStateEnum.IDLE;  // set back to IDLE  only for norm.
                if (SetupAlreadySave)
                {
                    // CW mode and cal status are written only when they differ from the saved
                    // values; the other values are always written.
                    if (ChannelComponents.CwMode.IsCwOn != this.savedCwMode)
                        ChannelComponents.CwMode.IsCwOn = this.savedCwMode;
                    ChannelComponents.FrequencySweep.StartFreq = this.savedStartFreq;
                    ChannelComponents.FrequencySweep.StopFreq = this.savedStopFreq;
                    ChannelComponents.FrequencySweep.NumPoints = this.savedNumPoints;

                    if (ChannelComponents.TrCalibrator.CalStatus != this.savedCalStatus)
                        ChannelComponents.TrCalibrator.CalStatus = this.savedCalStatus;
                    ChannelComponents.LinearFrequencySweep.
                        PortPowerCollection[MTEnum.PortNumberEnum.PortA].SourcePower = savedPower;

                    // The flag is cleared only after ForceCommit succeeds, so a failed commit
                    // keeps the saved values for a retry.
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
            // CW mode and the cal are turned off before the span and power are set.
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
            // The span runs from the first start value to the last stop value in
            // IFNormalizationConstants.
            int lenStop = IFNormalizationConstants.StopFreqVal.Length - 1;
            ChannelComponents.FrequencySweep.StopFreq = IFNormalizationConstants.StopFreqVal[lenStop];
            // Port A power is fixed at 5 here; the saved power is restored by RecoverDisplaySetup.
            ChannelComponents.LinearFrequencySweep.PortPowerCollection[MTEnum.PortNumberEnum.PortA].SourcePower = 5;

            // calculate numPoint
            int totalNumPoint = 0;
            // Sums as many NumPoints entries as StopFreqVal has. For example, segments of 50 and
            // 150 points give 200.
            for (int i = 0; i <= lenStop; i++)
            {
                totalNumPoint = totalNumPoint + IFNormalizationConstants.NumPoints[i];
            }
            ChannelComponents.FrequencySweep.NumPoints = totalNumPoint;

        }
        
        /// <summary>
        /// This is not used for filter IF.
        /// </summary>
        public void PerformIfNormalization()
        {
        }        
        #endregion

        #endregion
    }  // class IfCal
}
