using System;

using AC_ManagedDspTypes;
using AC_Ham;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using ObneTec.VNAException;

using VallaLio.Impl.ActionClass;
using VallaLio.Impl.Sweep;
using VallaLio.Impl.Validation;
using VallaLio.Impl.PostProcessing;

namespace VallaLio.Impl
{
/// <summary>
/// TroubleShootingClass is an implementation to the ITroubleShooting Interface.
/// It is used to call functions to configure and send actions related to TroubleShootingClass.
/// </summary>
    internal class TroubleShooting : MTObjectsWithSystemControl, IITroubleShooting
    {
        private bool inTroubleShootingMode;
        private bool inProgramHardwareMode;

        private bool spurCheckEnabled = true;
        private bool antiAliasFilteringEnabled = true;
        private bool commOffsetEnabled = true;
        private bool autoIFADFreqEnabled = true;
        private bool autoIFMeasMuxInputEnabled = true;
        private bool iFMeasPathEnabled = true;
        private bool iFAmpLowGainEnabled = true;
        private ushort antiAliasingFilteringValue;
        private ITSProgramLatch latchControl;
        private IHoldCondition tempHoldCondition;
        private ITSFreqTableControl freqTableControl;
        private ITSSrcInitializationControl srcInitializationControl;
        private IFAnalogDigitalFreqEnum ifADFreqType = IFAnalogDigitalFreqEnum.AutoSelect;
        private IFMeasBandEnum ifMeasMuxInputMode = IFMeasBandEnum.AutoSelect;
        private TroubleShootingMode troubleShootingMode = TroubleShootingMode.Normal;
        private ChannelEnum channelToUse = ChannelEnum.Channel1;
        private bool isDacSweep = false;
        private ITSDacListControl dacListControl;
        private ITSAlcVerifyConfig alcVerifyControl;
        private GenericStart<DspConst.START_FUNCTION, DspConst.TBS_MODE> genericStart;
        private uint samplerBounceBit;
        private Validator<ushort> antiAliasFilterValidator;
        private IIActionClass actionClass;
        private long dacValue;
        private bool tsFixedGain;

        public TroubleShooting(SystemControl sysCtrl) : base(sysCtrl)
        {
            LatchControl = new TSLatchControl(sysCtrl);
            DacListControl = new TSDacListControl(this);
            FreqTableControl = new TSFreqTableControl(this);
            SrcInitializationControl = new TSSrcInitialationControl(this);

            isDacSweep = false;

            genericStart = new GenericStart<DspConst.START_FUNCTION, DspConst.TBS_MODE>(
                DspConst.START_FUNCTION.TBS, DspConst.TBS_MODE.TBS_NONE);
            
            // Anti-alias filter values are limited to the range 0 through 7.
            AntiAliasFilterValidator = new RangeValidator<ushort>(new ValidationSpec<ushort>(0, 7)); 
        }

        internal Validator<ushort> AntiAliasFilterValidator
        {
            get { return antiAliasFilterValidator; }
            set { antiAliasFilterValidator = value; }
        }

        /// <summary>
        /// ActionClass is the IIActionClass for TroubleShootingMode.
        /// </summary>
        public IIActionClass ActionClass
        {
            get
            {
                // The action class is looked up lazily from channel 1's transmission-reflection
                // application and then cached. It is not refreshed if that application is replaced
                // later.
                if (actionClass == null)
                {
                    actionClass = ((ApplicationBase)SysCtrl.ChannelCollection[ChannelEnum.Channel1].TransmisionReflection).AppActionClass;
                }
                return actionClass;
            }
        }

        /// <summary>
        /// GenericStart is an instance of GenericStart<DspConst.START_FUNCTION, DspConst.TBS_MODE>
        /// </summary>
        public GenericStart<DspConst.START_FUNCTION, DspConst.TBS_MODE> GenericStart
        {
            get { return genericStart; }
            set { genericStart = value; }
        }

        /// <summary>
        /// TSDACValue is a long integer used for internal Dac value fixed usage.
        /// </summary>
        public long TSDACValue
        {
            get { return dacValue; }
            set { dacValue = value; }
        }

        // This is used to track fixed gain
        /// <summary>
        /// TSFixedGainMode is a boolean used for internal fixed gain mode tracking.
        /// </summary>
        public bool TSFixedGainMode
        {
            get { return tsFixedGain; }
            set { tsFixedGain = value; }
        }

        private IHoldCondition TempHoldCondition
        {
            get
            {
                // The hold condition copy is created on first use, so the exit path can still read
                // it even if the entry path never ran.
                if (tempHoldCondition == null)
                {
                    tempHoldCondition = new HoldCondition(SysCtrl);
                }
                return tempHoldCondition;
            }

            set
            {
                tempHoldCondition = value;
            }
        }

        /// <summary>
        /// Channel is an object of IChannel type.
        /// </summary>
        public IChannel Channel
        {
            get { return SysCtrl.ChannelCollection[ChannelEnum.Channel1]; }
        }

        #region State variable Section

        private void SendSystemMeasConfig()
        {
            // Every setting in this class reaches the DSP by raising this flag and then calling
            // SettingChanges. Raising the flag without that call sends nothing.
            SysCtrl.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSystemMeasConfig);
            SysCtrl.ActionClass.SettingChanges();
        }

        /// <summary>
        /// SpurCheckEnabled is a boolean value used to specify enabling spur check.
        /// </summary>
        public bool SpurCheckEnabled
        {
            get
            {
                return spurCheckEnabled;
            }

            set
            {
                spurCheckEnabled = value;
                if (SpurCheckModeChange != null)
                    SpurCheckModeChange(this, new OneParamEventArg<bool>(spurCheckEnabled));
                SendSystemMeasConfig();
            }
        }

        /// <summary>
        /// This restores every IF and filter option to its default and turns on auto gain ranging.
        /// Each public setter here raises its change event and sends a system-meas config, so this
        /// sends several configs in a row.
        /// </summary>
        private void DefaultTSVariables()
        {
            // Going through the properties rather than the fields makes listeners see the reset.
            SpurCheckEnabled = true;
            CommonOffsetEnabled = true;
            AntiAliasFilteringEnabled = true;
            AntiAliasFilteringValue = 0;
            IFAnalogDigitalFreq = IFAnalogDigitalFreqEnum.AutoSelect;
            AutoIFMeasMuxInputEnabled = true;
            IFMeasMuxInputMode = IFMeasBandEnum.AutoSelect;
            IFMeasPathEnabled = true;
            IFAmpLowGainEnabled = true;
            ActionClass.ChannelComponents.GainRanging.AutoGainRangingEnabled = true;
        }

        /// <summary>
        /// DefaultSetupOnTroubleshootingEntrance will configure the system to default for entering troubleshooting mode.
        /// </summary>
        public void DefaultSetupOnTroubleshootingEntrance()
        {
            DefaultTSVariables();

            // The last-setup zip files are created before any troubleshooting changes, so
            // RecallLastSetup on exit has the pre-entry setup to return to.
            SysCtrl.CreateLastSetupZipFiles(false);
            // Automatic IF cal is switched off for the whole troubleshooting session. Nothing in
            // this class turns it back on when the mode is exited.
            SysCtrl.Diagnostics.HardwareCal.IFCal.EnableAutomaticIFCal = false;

            if (Channel.ApplicationType != ApplicationEnum.ReflTransm)
            {                
                Channel.ApplicationType = ApplicationEnum.ReflTransm;
            }

            SysCtrl.ChannelCollection.ChannelLayout = ChannelSubChannelLayoutEnum.SingleTraceRectangular;

            if (SysCtrl.Trigger.TriggerMode != TriggerMode.Internal)
            {
                SysCtrl.Trigger.TriggerMode = TriggerMode.Internal;
            }

            // The current BiasTee, RF and DutAut hold conditions are saved here before RF is
            // forced on and BiasTee is forced off below. ConfigureSettingOnExitingTroubleshooting
            // restores them from this copy, so the copy must be taken before those writes.
            TempHoldCondition.BiasTee = SysCtrl.HoldSetup.HoldCondition.BiasTee;
            TempHoldCondition.RF = SysCtrl.HoldSetup.HoldCondition.RF;
            TempHoldCondition.DutAut = SysCtrl.HoldSetup.HoldCondition.DutAut;

            if (!SysCtrl.HoldSetup.HoldCondition.RF)
            {
                SysCtrl.HoldSetup.HoldCondition.RF = true;
            }
            if (SysCtrl.HoldSetup.HoldCondition.BiasTee)
            {
                SysCtrl.HoldSetup.HoldCondition.BiasTee = false;
            }
        }
        
        /// <summary>
        /// SetTSDefaultDisplay will set the display panel for trouble shooting mode.
        /// </summary>
        public void SetTSDefaultDisplay()
        {
            ITraceCollection traceCol = Channel.CurrentApplication.TraceCollection;
            traceCol.NumberOfDisplayTrace = 4;
            Channel.CurrentApplication.SubChannelLayout = ChannelSubChannelLayoutEnum.FourTraceLinear;
        } 

        /// <summary>
        /// SetDefaultTraceConfigurations will configure the display panel to one trace.
        /// </summary>
        public void SetDefaultTraceConfigurations()
        {
            ITraceCollection traceCol = Channel.CurrentApplication.TraceCollection;
            traceCol.NumberOfDisplayTrace = 1;
            Channel.CurrentApplication.SubChannelLayout = ChannelSubChannelLayoutEnum.SingleTraceRectangular;
            traceCol.ActiveTrace.GraphType = GraphTypeEnum.ResponseMag;
            ((IResponseSetting)traceCol.ActiveTrace.UserDefine).DrivingPort = PortNumberEnum.PortA;
            ((IResponseSetting)traceCol.ActiveTrace.UserDefine).Numerator = ParamDefEnum.B1;
            ((IResponseSetting)traceCol.ActiveTrace.UserDefine).Denominator = ParamDefEnum.A1;
            traceCol.ActiveTrace.SetResponse(ResponseEnum.S11);
        }

        /// <summary>
        /// SetAlcCalDefaultTraceConfigurations set trace to one trace with phase response.
        /// </summary>
        public void SetAlcCalDefaultTraceConfigurations()
        {
            ITraceCollection traceCol = Channel.CurrentApplication.TraceCollection;
            traceCol.NumberOfDisplayTrace = 1;
            Channel.CurrentApplication.SubChannelLayout = ChannelSubChannelLayoutEnum.SingleTraceRectangular;
            traceCol.ActiveTrace.GraphType = GraphTypeEnum.ResponsePhase;
            ((IResponseSetting)traceCol.ActiveTrace.UserDefine).DrivingPort = PortNumberEnum.PortA;
            traceCol.ActiveTrace.SetResponse(ResponseEnum.S11);
        }

        private void CopyFile(string fileName)
        {
            string xmlfilePath = IntMTConstants.XMLfilePath;
            // The troubleshooting copy is written next to the source file, with "TS" added before
            // the ".xml" extension.
            string filePath = xmlfilePath + fileName + ".xml";
            string TSfileNamePath = xmlfilePath + fileName + "TS.xml";
            
            SerializerDeserializerFilesHandler.CopyFile(filePath, TSfileNamePath);
        }

        private void DeleteFile(string fileName)
        {
            string xmlfilePath = IntMTConstants.XMLfilePath;
            string filePath = xmlfilePath + fileName + ".xml";

            SerializerDeserializerFilesHandler.DeleteFile(filePath);
        }

        private void DeserializeChannelCollection(string fileName)
        {
            SerializerDeserializerFilesHandler.DeserializeChannelCollectionFile(fileName, SysCtrl.ChannelCollection);
            DeleteFile(fileName);
        }

        private void DeserializeChannelFile(string fileName)
        {
            // The allowed frequency range is widened to the channel limits before the file is
            // deserialized, so the saved frequencies fit. The file is deleted after it has been
            // loaded.
            SysCtrl.ActionCollectionInstance[ChannelEnum.Channel1].ActiveAppActionObj.AdjustFreqs(
                SysCtrl.ChannelCollection[ChannelEnum.Channel1].MinFreqAllow, SysCtrl.ChannelCollection[ChannelEnum.Channel1].MaxFreqAllow);
            SerializerDeserializerFilesHandler.DeserializeChannelFile(fileName, Channel);
            DeleteFile(fileName);
        }
        

        /// <summary>
        /// SetInstrumentOnHold method will put instrument on hold in trouble shooting mode when entering trouble shooting mode and leaving hold.
        /// </summary>
        public void SetInstrumentOnHold()
        {
            // The channel is held only when it is running freely or in trigger hold. Other hold
            // functions are left as they are.
            if (SysCtrl.HoldSetup[channelToUse].Function == HoldFunctionEnum.None
                ||SysCtrl.HoldSetup[channelToUse].Function == HoldFunctionEnum.TriggerHold)
            {
                SysCtrl.HoldSetup[channelToUse].HoldChannel();
            }
        }

        #endregion
        
        /// <summary>
        /// This function used internally to exit troubleshooting mode without deserialize system. Because
        /// DSP will initiate the exit for us.
        /// </summary>
        internal void ExitTroubleshootingWithoutDeserialization()
        {
            // This is used when the DSP has already started the exit, so unlike the
            // InTroubleShootingMode setter it does not recall the last setup and it raises no
            // InTroubleShootingModeChange event.
            inTroubleShootingMode = false;
            SysCtrl.SystemState = SystemStateEnum.Normal;
            ((Channel)Channel).ChannelState = ChannelStateEnum.Normal;
            if (IsDacSweep)
            {
                IsDacSweep = false;
            }

            SendExitTroubleshooting();
        }

        #region ITroubleShooting Public Methods

        /// <summary>
        /// InProgramHardwareMode is a boolean used to specify it is currently running Program Hardware Mode.
        /// </summary>
        public bool InProgramHardwareMode
        {
            get
            {
                return inProgramHardwareMode;
            }
            set
            {
                try
                {
                    // The change event fires only on a real change.
                    if (value != inProgramHardwareMode)
                    {
                        inProgramHardwareMode = value;

                        if (this.InProgramHardwareModeChange != null)
                            InProgramHardwareModeChange(this, new OneParamEventArg<bool>(inProgramHardwareMode));
                    }
                }
                catch (VNAArgumentException ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// InTroubleShootingMode is a boolean used to specify the system is in TroubleShootingMode or not.
        /// </summary>
        public bool InTroubleShootingMode
        {
            get { 
                return inTroubleShootingMode;
            }
            set
            {
                try
                {
                    if (value != inTroubleShootingMode)
                    {
                        if (value)// enter trouble shooting mode should go through the procecss as normal
                        {
                            // A channel that is calibrating is first set back to Normal without
                            // raising an event, then its RF cal is aborted and the channel is
                            // serialized. This runs before the system state check below, so a
                            // running channel cal never blocks entry.
                            if (Channel.ChannelState == ChannelStateEnum.Calibrating)
                            {
                                ((Channel)Channel).SetChannelStateWithoutEvent(ChannelStateEnum.Normal);
                                ((RFCalibrator)Channel.TransmisionReflection.RFCalibrator).AbortCal(false);
                                SysCtrl.SerializeSingleChannel(ChannelEnum.Channel1);
                            }

                            SystemStateEnum systemState = SysCtrl.SystemState;
                            IFCal ifCal = (IFCal)SysCtrl.Diagnostics.HardwareCal.IFCal;

                            if (systemState == SystemStateEnum.Normal)
                            {
                                ConfigureSettingOnEnteringTroubleshooting();
                            }
                            else if ((systemState == SystemStateEnum.Calibrating)
                                && (ifCal.CalType == IFCalType.ProgrammableGain))
                            {
                                ifCal.AbortCal();
                                ConfigureSettingOnEnteringTroubleshooting();
                            }
                            else
                            {
                                throw new VNAArgumentException(ExceptionEnum.NotAuthorized, "Not allow in current state.", "Not Allowed");
                            }
                        }
                        else // exit trouble shooting happens instantly, no need to go to DSP try to abort etc.
                        {
                            // Turning the mode off while it is already off reaches this branch
                            // only if the field and the value disagree, so this else can throw
                            // BadState only when the outer equality check is bypassed.
                            if (inTroubleShootingMode)
                            {
                                // Exit is immediate and skips the abort path that entry takes.
                                // State goes back to Normal first, then the exit is sent to the
                                // DSP, and the saved setup is recalled last so that it is applied
                                // on top of the restored hold conditions.
                                inTroubleShootingMode = value;
                                SysCtrl.SystemState = SystemStateEnum.Normal;
                                ((Channel)Channel).ChannelState = ChannelStateEnum.Normal;
                                if (IsDacSweep)
                                {
                                    IsDacSweep = false;
                                }
                                
                                SendExitTroubleshooting();
                                SysCtrl.RecallLastSetup();
                            }
                            else
                            {
                                throw new VNAArgumentException(ExceptionEnum.BadState, "Invalid state", "Bad State");
                            }

                        }

                        // The change event fires only when the value actually changed and entry or
                        // exit finished without throwing.
                        if (InTroubleShootingModeChange != null)
                            InTroubleShootingModeChange(this, new OneParamEventArg<bool>(inTroubleShootingMode));
                    }
                 }
                catch (VNAArgumentException ex)
                {
                    throw ex;
                }
            }
        }
        
        private void ConfigureSettingOnExitingTroubleshooting()
        {
            DefaultTSVariables();
            SysCtrl.HoldSetup.HoldCondition.DutAut = TempHoldCondition.DutAut;
            SysCtrl.HoldSetup.HoldCondition.BiasTee = TempHoldCondition.BiasTee;
            SysCtrl.HoldSetup.HoldCondition.RF = TempHoldCondition.RF;
        }

        private void ConfigureSettingOnEnteringTroubleshooting()
        {
            // Put on Hold if it is in hold break manually.
            if (SysCtrl.HoldSetup[channelToUse].Function == HoldFunctionEnum.TriggerHold)
            {
                SysCtrl.HoldSetup[channelToUse].HoldChannel();
            }

            DefaultSetupOnTroubleshootingEntrance();

            if (((IApplication)Channel.TransmisionReflection).AppConfigType != AppConfigType.TransmissionOnly)
            {
                ((IApplication)Channel.TransmisionReflection).AppConfigType = AppConfigType.TransmissionOnly;
            }

            // Power, CW-time and DC sweeps are switched to a frequency sweep on entry, and the
            // client is shown a warning when that happens.
            if (Channel.CurrentApplication.SweepType == SweepTypeEnum.PowerSweep
                   || Channel.CurrentApplication.SweepType == SweepTypeEnum.CwTimeSweep
                   || Channel.CurrentApplication.SweepType == SweepTypeEnum.DCTkSweep)
            {
                SysCtrl.InformClientOfDisplayMessage(
                    "Switching to FrequencySweep when entering troubleshooting.",
                    DisplayInfoType.Warning);
                Channel.CurrentApplication.SweepType = SweepTypeEnum.FrequencySweep;
            }

            // The flag is set before TroubleshootingMode is assigned. That assignment sends the
            // start action to the DSP, and the InTroubleShootingMode getter must already read true
            // by then.
            inTroubleShootingMode = true;
            // Assigning the mode runs HandleTroubleShootingModeChange, which applies the Normal
            // display and frequency limits and sends the start action.
            TroubleshootingMode = TroubleShootingMode.Normal;

            SysCtrl.SystemState = SystemStateEnum.Troubleshooting;
            ((Channel)Channel).ChannelState = ChannelStateEnum.Troubleshooting;
        }
        
        /// <summary>
        /// AntiAliasFilteringEnabled is used to specify to enable AntiAliasFiltering or not.
        /// </summary>
        public bool AntiAliasFilteringEnabled
        {
            get
            {
                return antiAliasFilteringEnabled;
            }

            set
            {
                antiAliasFilteringEnabled = value;

                if (AntiAliasFilteringEnabledChange != null)
                    AntiAliasFilteringEnabledChange(this, new OneParamEventArg<bool>(antiAliasFilteringEnabled));
                SendSystemMeasConfig();
            }
        }

        /// <summary>
        /// AntiAliasFilteringValue is used to specify the Anti-Aliasing Filter Value for the system.
        /// </summary>
        public ushort AntiAliasFilteringValue
        {
            get
            {
                return antiAliasingFilteringValue;
            }
            set
            {
                ushort val = value;
                try
                {
                    // The validator accepts 0 through 7. The finally block stores whatever val
                    // holds after validation, so the field is set, the event is raised and the DSP
                    // config is sent even when Validate throws. The exception is still rethrown
                    // afterwards.
                    AntiAliasFilterValidator.Validate(value, ref val);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    antiAliasingFilteringValue = val;

                    if (AntiAliasFilteringValueChange != null)
                        AntiAliasFilteringValueChange(this, new OneParamEventArg<ushort>(antiAliasingFilteringValue));
                    SendSystemMeasConfig();
                }
            }
        }

        /// <summary>
        /// AutoIFADFreqEnabled is a boolean to used to specify to enable AutoIFADFreq or not.
        /// </summary>
        public bool AutoIFADFreqEnabled
        {
            get
            {
                return autoIFADFreqEnabled;
            }
            set
            {
                autoIFADFreqEnabled = value;
                if (AutoIFADFreqEnabledChange != null)
                    AutoIFADFreqEnabledChange(this, new OneParamEventArg<bool>(autoIFADFreqEnabled));
                SendSystemMeasConfig();
            }
        }

        /// <summary>
        /// IFAmpLowGainEnabled is a boolean used to specify to enable IFAmpLowGain or not.
        /// </summary>
        public bool IFAmpLowGainEnabled
        {
            get
            {
                return iFAmpLowGainEnabled;
            }
            set
            {
                iFAmpLowGainEnabled = value;

                if (IFAmpLowGainEnabledChange != null)
                    IFAmpLowGainEnabledChange(this, new OneParamEventArg<bool>(iFAmpLowGainEnabled));
                SendSystemMeasConfig();
            }
        }

        /// <summary>
        /// IFAnalogDigitalFreq is an enumeration of type IFAnalogDigitalFreqEnum.  It is
        /// used to specify the intermediate frequency to use for the analog to digital converter.
        /// </summary>
        public IFAnalogDigitalFreqEnum IFAnalogDigitalFreq
        {
            get
            {
                return ifADFreqType;
            }
            set
            {
                // Choosing AutoSelect also turns the auto flag on, and any fixed frequency turns
                // it off, so both stay consistent. AutoIFADFreqEnabledChange is not raised by this
                // setter.
                if (value == IFAnalogDigitalFreqEnum.AutoSelect)
                {
                    autoIFADFreqEnabled = true;
                }
                else
                {
                    autoIFADFreqEnabled = false;
                }
                ifADFreqType = value;

                if (IFAnalogDigitalFreqChange != null)
                    IFAnalogDigitalFreqChange(this, new OneParamEventArg<IFAnalogDigitalFreqEnum>(ifADFreqType));
                SendSystemMeasConfig();
            }
        }

        /// <summary>
        /// IFMeasMuxInputMode is used to specify the Muxing Mode for the IF measurement
        /// </summary>
        public IFMeasBandEnum IFMeasMuxInputMode
        {
            get
            {
                return ifMeasMuxInputMode;
            }
            set
            {
                // Choosing AutoSelect turns the auto mux flag on, and any fixed band turns it off.
                // That flag has no event of its own.
                if (value == IFMeasBandEnum.AutoSelect)
                {
                    autoIFMeasMuxInputEnabled = true;
                }
                else
                {
                    autoIFMeasMuxInputEnabled = false;
                }
                ifMeasMuxInputMode = value;
                if (IFMeasMuxInputModeChange != null)
                    IFMeasMuxInputModeChange(this, new OneParamEventArg<IFMeasBandEnum>(ifMeasMuxInputMode));
                SendSystemMeasConfig();
            }
        }

        /// <summary>
        /// IFMeasPathEnabled is used to specify if the path is connected when measuring IF or not
        /// </summary>
        public bool IFMeasPathEnabled
        {
            get
            {
                return iFMeasPathEnabled;
            }
            set
            {
                iFMeasPathEnabled = value;

                if (IFMeasPathEnabledChange != null)
                    IFMeasPathEnabledChange(this, new OneParamEventArg<bool>(iFMeasPathEnabled));
                SendSystemMeasConfig();
            }
        }
      
        /// <summary>
        /// CommonOffsetEnabled is used to specify if the common offset is being used or not.
        /// </summary>
        public bool CommonOffsetEnabled
        {
            get
            {
                return commOffsetEnabled;
            }
            set
            {
                commOffsetEnabled = value;

                if (CommonOffsetEnabledChange != null)
                    CommonOffsetEnabledChange(this, new OneParamEventArg<bool>(commOffsetEnabled));
                SendSystemMeasConfig();
            }
        }

        private bool AutoIFMeasMuxInputEnabled
        {
            get
            {
                return autoIFMeasMuxInputEnabled;
            }
            set
            {
                autoIFMeasMuxInputEnabled = value;
            }
        }

        /// <summary>
        /// LatchControl is an object of type ITSProgramLatch.
        /// </summary>
        public ITSProgramLatch LatchControl
        {
            get { return latchControl; }
            internal set { latchControl = value; }
        }

        /// <summary>
        /// SetTroubleshootingMode instructs the system start the specified troubleshooting mode.
        /// If not in trouble shooting mode, it will change to trouble shooting mode first than start
        /// the specified mode of operating. 
        /// If in trouble shooting mode, than it will stop the current mode and start the new mode.
        /// </summary>
        /// <param name="mode"></param>
        public void SetTroubleshootingMode(TroubleShootingMode mode)
        {
            
            try
            {
                // Entering the mode first makes sure entry setup and state changes happen before
                // the requested mode is applied. Entry can throw a VNAArgumentException if the
                // current state does not allow it.
                if (!InTroubleShootingMode)
                {
                    InTroubleShootingMode = true; // this is to make sure all the settings are updated for the new mode.
                }
                
                TroubleshootingMode = mode;// modes are embedded in here
            }
            catch (VNASystemException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SetTroubleshootingMode.", ex);
                throw;
            }// all validated in subsequent calls.
        }

        /// <summary>
        /// SetBaseBandFreq is the helper function used to set base band freq for TS modes.
        /// </summary>
        /// <param name="start"></param>
        /// <param name="stop"></param>
        private void SetBaseBandFreq(double start, double stop)
        {
           SetNonCWModeIfNeeded();
            
            // The allowed frequency limits are adjusted before start and stop are configured, so
            // the new span is not rejected or clamped by the previous limits.
            SysCtrl.ActionCollectionInstance[ChannelEnum.Channel1].ActiveAppActionObj.AdjustFreqs(
                start, stop);
            Channel.CurrentApplication.LinearFrequencySweep.Frequency.ConfigureStartStopFreq(
                start, stop);
        }

        private void SetSystemMaxMinFreq()
        {
            // The allowed range is set from the source's lowest and highest frequencies, and only
            // the active application's action object is changed.
            double start = ((SystemConfiguration)SysCtrl.Configuration).GetLowSrcFreq();
            double stop = ((SystemConfiguration)SysCtrl.Configuration).GetHighSrcFreq();

            // only affect active app action.
            SysCtrl.ActionCollectionInstance[ChannelEnum.Channel1].ActiveAppActionObj.AdjustMinMaxFreqs(
                start, stop);
        }

        /// <summary>
        /// SetCwState is the helper function used to set CW State for TS modes.
        /// </summary>
        private void SetCwState()
        {
            // CW mode lives under the linear frequency sweep, so any other sweep type is switched
            // first and the client is warned.
            if (Channel.CurrentApplication.SweepType != SweepTypeEnum.FrequencySweep)
            {
                SysCtrl.InformClientOfDisplayMessage(
                  "Changing to Linear Freq Sweep to turn on CW Mode.",
                  DisplayInfoType.Warning);
                Channel.CurrentApplication.SweepType = SweepTypeEnum.FrequencySweep;
            }
            // The lower allowed limit is raised to 3.75 GHz before the CW frequency is set to that
            // same value, so the CW frequency is already inside the allowed range. The upper limit
            // stays at the channel maximum.
            ActionClass.AdjustMinMaxFreqs(
                3.75E9,
                Channel.MaxFreqAllow);
            
            Channel.CurrentApplication.LinearFrequencySweep.CwMode.CwFrequency = 3.75E9;
            Channel.CurrentApplication.LinearFrequencySweep.CwMode.IsCwOn = true;
        }

        private IHold TSChannelHold
        {
            get { return SysCtrl.HoldSetup[ChannelEnum.Channel1]; }
        }

        /// <summary>
        /// PutSystemOnHold is used to put the system on hold if is not in hold
        /// otherwise put system on continue.
        /// </summary>
        /// <param name="val"></param>
        public void PutSystemOnHold(bool val)
        {
            // A true value holds the channel unless it is already in manual hold. A false value
            // continues the channel unless the hold function is already None.
            if (val)
            {
                if (TSChannelHold.Function != HoldFunctionEnum.ManualHold)
                {
                    SysCtrl.HoldSetup[ChannelEnum.Channel1].HoldChannel();
                }
            }
            else
            {
                if (TSChannelHold.Function != HoldFunctionEnum.None)
                {
                    SysCtrl.HoldSetup[ChannelEnum.Channel1].ContinueChannel();
                }
            }
        }

        /// <summary>
        /// SetProperGenericStartTroubleshooting will set the GenericStart's status and substatus
        /// to Trouble Shooting and trouble shooting mode that specified by argument.
        /// </summary>
        /// <param name="mode"></param>
        public void SetProperGenericStartTroubleshooting(TroubleShootingMode mode)
        {
            // The action's start function takes GenericStart's status, which the constructor sets
            // to TBS. The mode is then mapped to its DSP TBS sub-mode.
            ActionClass.StartFunction.Function = GenericStart.Status;
            GenericStart.SubStatus = ActionHelper.GetDSPTBSMode(mode);
        }

        /// <summary>
        /// SendStartTroubleshooting method will send start troubleshooting action to start
        /// troubleshooting mode with the passed in mode.
        /// </summary>
        /// <param name="mode"></param>
        public void SendStartTroubleshooting(TroubleShootingMode mode)
        {
            // Sets the function and sub-mode before raising DSPStartFunction, so SettingChanges
            // sends the new mode and not the previous one.
            SetProperGenericStartTroubleshooting(mode);

            ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPStartFunction);
            ActionClass.SettingChanges();
        }

        /// <summary>
        /// SendExitTroubleshooting method is will send action to exit troubleshooting.
        /// It will turn all the settings back to the default settings.
        /// </summary>
        public void SendExitTroubleshooting()
        {
            // Defaults are applied and hold conditions are restored before the exit action is
            // flagged. Each default setter sends its own system-meas config.
            ConfigureSettingOnExitingTroubleshooting();
            // The sampler bounce bit is cleared on exit. That sends a system-meas config only when
            // the bit was nonzero.
            SamplerBounceBit = 0;
            // Setting the start function to NONE and raising DSPStartFunction is what stops the
            // troubleshooting mode on the DSP side.
            ActionClass.StartFunction.Function = DspConst.START_FUNCTION.NONE;

            ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPStartFunction);
            ActionClass.SettingChanges();
        }

        private bool isAlcVerifyMode(TroubleShootingMode mode)
        {
            bool retVal = false;
            if (mode == TroubleShootingMode.AlcSrcVerifyCustom ||
                mode == TroubleShootingMode.AlcSrcVerify)
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// IsInALCVerifyMode is a boolean used to check if it is ALC Verify mode or not.
        /// </summary>
        public bool IsInALCVerifyMode
        {
            get
            {
                return isAlcVerifyMode(TroubleshootingMode);
            }
        }

        private void HandleTroubleShootingModeChange(TroubleShootingMode mode)
        {
            // UserDefined returns before AssignIsDacSweep and before the start action. The mode
            // field is already set and the change event still fires, but no DSP start is sent and
            // IsDacSweep keeps its old value.
            if (mode == TroubleShootingMode.UserDefined) return;
            switch (mode)
            {
                case TroubleShootingMode.Normal:
                    SetTSDefaultDisplay();
                    SetSystemMaxMinFreq();
                    break;

                case TroubleShootingMode.DspAdcDataOutput:
                case TroubleShootingMode.SamplerOutput:
                case TroubleShootingMode.SamplerOutTimeDomain:
                case TroubleShootingMode.ASamplerDSPASrc:
                case TroubleShootingMode.DSPASrc:
                case TroubleShootingMode.SetSrcPLLLock:
                case TroubleShootingMode.AlcLinVerify:
                case TroubleShootingMode.BtoAPowerShift:
                case TroubleShootingMode.ALCCalLowFreq:
                case TroubleShootingMode.ALCCalHighFreq:
                case TroubleShootingMode.GenericRfSweepTest:
                case TroubleShootingMode.HammerCalLowFreq:
                case TroubleShootingMode.HammerCalHighFreq:
                case TroubleShootingMode.LinCalLow12:
                case TroubleShootingMode.LinCalLow13:
                case TroubleShootingMode.LinCalHigh12:
                case TroubleShootingMode.LinCalHigh13:
                case TroubleShootingMode.LinCalLow12POut:
                case TroubleShootingMode.LinCalLow13POut:
                case TroubleShootingMode.LinCalHigh13POut:
                case TroubleShootingMode.LinCalHigh12POut:
                case TroubleShootingMode.AdcApproachTest:
                case TroubleShootingMode.LinCalLow14:
                case TroubleShootingMode.LinCalLow23:
                case TroubleShootingMode.LinCalHigh23:
                case TroubleShootingMode.LinCalHigh24:
                case TroubleShootingMode.TempCompCalLow24:
                case TroubleShootingMode.TempCompCalHigh24:
                case TroubleShootingMode.RFMSwitchingSetting:
                case TroubleShootingMode.SALTMeasurement:
                case TroubleShootingMode.PowerLevelingLow:
                case TroubleShootingMode.PowerLevelingPMeter:
                    SetDefaultTraceConfigurations();
                    SetSystemMaxMinFreq();
                    break;
                case TroubleShootingMode.AlcSrcVerify:
                    SetAlcVerifySetup();
                    ((TSAlcVerifyControl)AlcVerifyControl).AlcVerifyType = TSALCVerifyTypeEnum.SrcVerify;
                    break;
                case TroubleShootingMode.CWTimeMode:
                case TroubleShootingMode.PowerLevelingHi:
                case TroubleShootingMode.PowerLevelingHighLightning:
                    SetDefaultTraceConfigurations();
                    // A 2.5 GHz to 5 GHz base band is used for the CW-time and high power leveling
                    // modes. SetBaseBandFreq first turns CW off, then widens the allowed range,
                    // then sets the start and stop frequencies.
                    SetBaseBandFreq(2.5E9, 5E9);
                    break;
                case TroubleShootingMode.PowerSweep:
                case TroubleShootingMode.MSTModeD:
                    SetDefaultTraceConfigurations();
                    // A 1 GHz to 2 GHz base band is used for the power sweep and MSTModeD modes.
                    SetBaseBandFreq(1E9, 2E9);
                    break;
                case TroubleShootingMode.DCBiasTraceCplotSweep:
                case TroubleShootingMode.DCBiasTkStepSweep:
                case TroubleShootingMode.DCBiasTkPowerSweep:
                case TroubleShootingMode.DCBiasTkRFSweep:
                case TroubleShootingMode.DCBiasTesterRFSweep:
                    SetDefaultTraceConfigurations();
                    break;
                case TroubleShootingMode.AlcSrcVerifyCustom:
                    SetAlcVerifySetup();
                    ((TSAlcVerifyControl)AlcVerifyControl).AlcVerifyType = TSALCVerifyTypeEnum.Custom;
                    break;
            }// end switch.
            // This runs for every listed mode, and for modes not named in the switch, so
            // IsDacSweep is reset to false unless the mode is one of the DC-bias sweeps or
            // AlcSrcVerifyCustom.
            AssignIsDacSweep(mode);
            
            // The ALC verify modes do not send a start action from here. The DSP start for them
            // has to come from somewhere else.
            if (!isAlcVerifyMode(mode))
            {
                SendStartTroubleshooting(mode);
            }
        }
        
        private void SetNonCWModeIfNeeded()
        {
            if(Channel.CurrentApplication.LinearFrequencySweep.CwMode.IsCwOn)
            {
                Channel.CurrentApplication.LinearFrequencySweep.CwMode.IsCwOn = false;
            }

        }
        /// <summary>
        /// SetAlcVerifySetup method will set up the system when entering ALC Verify.
        /// </summary>
        public void SetAlcVerifySetup()
        {
            // ALC verify starts with the channel continued, not held, and uses a single phase
            // trace.
            PutSystemOnHold(false);
            SetAlcCalDefaultTraceConfigurations();
            SetSystemMaxMinFreq();
        }

        private void AssignIsDacSweep(TroubleShootingMode mode)
        {
            bool val = false;
            switch (mode)
            {
                case TroubleShootingMode.DCBiasTraceCplotSweep:
                case TroubleShootingMode.DCBiasTkStepSweep:
                case TroubleShootingMode.DCBiasTkPowerSweep:
                case TroubleShootingMode.DCBiasTkRFSweep:
                case TroubleShootingMode.DCBiasTesterRFSweep:
                    val = true;
                    break;
                case TroubleShootingMode.AlcSrcVerifyCustom:
                    val = true;
                    // The same switch to a frequency sweep as in SetCwState is made here, because
                    // CW is enabled directly without SetCwState.
                    if (Channel.CurrentApplication.SweepType != SweepTypeEnum.FrequencySweep)
                    {
                        SysCtrl.InformClientOfDisplayMessage(
                            "Changing to Linear Freq Sweep to turn on CW Mode.",
                            DisplayInfoType.Warning);
                        Channel.CurrentApplication.SweepType = SweepTypeEnum.FrequencySweep;
                    }
                    Channel.CurrentApplication.LinearFrequencySweep.CwMode.IsCwOn = true;

                    break;
                default:
                    val = false;
                    break;
            }// end switch.

            IsDacSweep = val;
            // DC-bias DAC sweeps are put into CW at a fixed 3.75 GHz. AlcSrcVerifyCustom turns CW
            // on above but keeps the current CW frequency and limits.
            if (val && mode!= TroubleShootingMode.AlcSrcVerifyCustom)
            {
                SetCwState();
            }
        }
        
        /// <summary>
        /// TroubleshootingMode is an enum of type TroubleShootingMode.
        /// </summary>
        public TroubleShootingMode TroubleshootingMode
        {
            get
            {
                return troubleShootingMode;
            }

            internal set
            {
                troubleShootingMode = value;
                HandleTroubleShootingModeChange(value);

                if (TroubleShootingModeChange != null)
                    TroubleShootingModeChange(this, new OneParamEventArg<TroubleShootingMode>(troubleShootingMode));
            }
        }

        /// <summary>
        /// FreqTableControl is an object of type ITSFreqTableControl
        /// </summary>
        public ITSFreqTableControl FreqTableControl
        {
            get { return freqTableControl; }
            internal set { freqTableControl = value; }
        }
        
        /// <summary>
        /// SrcInitializationControl is an object of type ITSSrcInitializationControl
        /// </summary>
        public ITSSrcInitializationControl SrcInitializationControl
        {
            get { return srcInitializationControl; }
            internal set { srcInitializationControl = value; }
        }

        /// <summary>
        /// DacListControl is an object of type ITSDacListControl
        /// </summary>
        public ITSDacListControl DacListControl
        {
            get { return dacListControl; }
            internal set { dacListControl = value; }
        }
        
        /// <summary>
        /// AlcVerifyControl is an object of type ITSAlcVerifyConfig
        /// </summary>
        public ITSAlcVerifyConfig AlcVerifyControl
        {
            get { return alcVerifyControl; }
            internal set { alcVerifyControl = value; }
        }

        /// <summary>
        /// IsDacSweep is used to internally specify if the current sweep type is dac sweep or not.
        /// </summary>
        public bool IsDacSweep
        {
            get
            {
                return isDacSweep;
            }
            internal set
            {
                isDacSweep = value;
                ((ApplicationBase)SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication).InformMarkerModeChange();
                ((ApplicationBase)SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication).InformLimitModeChange();

                // The DAC list point count is checked only when a DAC sweep is being turned on.
                if (value)
                {
                    ((TSDacListControl)DacListControl).ValidateNumPoints();
                }

                if (IsDacSweepChange != null)
                    IsDacSweepChange(this, new OneParamEventArg<bool>(isDacSweep));
            }
        }

        /// <summary>
        /// GetRFBandSwitchValue(double,RFBandSwitchTypeEnum,ref int) is used to get the RFBand Switch value.
        /// @param frequency - frequency value in Hertz should register with DSP on the channel
        /// @param switchType - RF Band switch type
        /// @param value - value to be set for the RF Band switch to get the value of
        /// return a boolean indicating if the call is succeeding
        /// </summary>
        /// <param name="frequency"></param>
        /// <param name="switchType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool GetRFBandSwitchValue(double frequency, RFBandSwitchTypeEnum switchType, ref int value)
        {
            bool retVal = true;
            try
            {
                // Queries are refused while the DSP does not allow them. The exception is
                // rethrown, so the false return value set in the catch block is never seen by
                // callers.
                if (!SysCtrl.QueryDSPAllow)
                {
                    throw new VNASystemException(ExceptionEnum.NotAuthorized,
                       "Cannot Query at this point, in Middle of cal.",
                      "Not allowed.");
                }

                retVal = true;
                IDspSystemChannel dspSysChannel = SysCtrl.HamClass.DspSystemChannel;
                // The frequency is passed in hertz together with the switch type mapped to its DSP
                // form.
                value = dspSysChannel.TbsQuery.GetRfBandSwitchValue(frequency, ActionHelper.GetDSPRFBandswitchType(switchType));
            }
            catch(VNASystemException ex)
            {
                retVal = false;
                throw ex;
            }
            return retVal;
        }

        /// <summary>
        /// SamplerBounceBit is a uint32 to control the samplre bounce bit.
        /// </summary>
        public uint SamplerBounceBit
        {
            get { return samplerBounceBit; }
            set 
            { 
                // The DSP config is sent only on a real change, unlike the other settings in this
                // class, which send on every assignment.
                if(samplerBounceBit != value){
                    samplerBounceBit = value;
                    SendSystemMeasConfig();
                }
            }
        }

        /// <summary>
        /// InTroubleShootingModeChange is an event handler of type EventHandler
        /// </summary>
        public event System.EventHandler<OneParamEventArg<bool>> InTroubleShootingModeChange;

        /// <summary>
        /// InProgramHardwareModeChange is an event handler of type EventHandler
        /// </summary>
        public event System.EventHandler<OneParamEventArg<bool>> InProgramHardwareModeChange;

        /// <summary>
        /// SpurCheckModeChange is an event handler of type EventHandler
        /// </summary>
        public event System.EventHandler<OneParamEventArg<bool>> SpurCheckModeChange;

        /// <summary>
        /// AntiAliasFilteringEnabledChange is an event handler of type EventHandler
        /// </summary>
        public event System.EventHandler<OneParamEventArg<bool>> AntiAliasFilteringEnabledChange;

        /// <summary>
        /// AntiAliasFilteringValueChange is an event handler of type EventHandler
        /// </summary>
        public event System.EventHandler<OneParamEventArg<ushort>> AntiAliasFilteringValueChange;

        /// <summary>
        /// AutoIFADFreqEnabledChange is an event handler of type EventHandler
        /// </summary>
        public event System.EventHandler<OneParamEventArg<bool>> AutoIFADFreqEnabledChange;

        /// <summary>
        /// CommonOffsetEnabledChange is an event handler of type EventHandler
        /// </summary>
        public event System.EventHandler<OneParamEventArg<bool>> CommonOffsetEnabledChange;

        /// <summary>
        /// IFAmpLowGainEnabledChange is an event handler of type EventHandler
        /// </summary>
        public event System.EventHandler<OneParamEventArg<bool>> IFAmpLowGainEnabledChange;

        /// <summary>
        /// IFAnalogDigitalFreqChange is an event handler of type EventHandler
        /// </summary>
        public event System.EventHandler<OneParamEventArg<IFAnalogDigitalFreqEnum>> IFAnalogDigitalFreqChange;

        /// <summary>
        /// IFMeasMuxInputModeChange is an event handler of type EventHandler
        /// </summary>
        public event System.EventHandler<OneParamEventArg<IFMeasBandEnum>> IFMeasMuxInputModeChange;

        /// <summary>
        /// IFMeasPathEnabledChange is an event handler of type EventHandler
        /// </summary>
        public event System.EventHandler<OneParamEventArg<bool>> IFMeasPathEnabledChange;

        /// <summary>
        /// TroubleShootingModeChange is an event handler of type EventHandler
        /// </summary>
        public event System.EventHandler<OneParamEventArg<TroubleShootingMode>> TroubleShootingModeChange;

        /// <summary>
        /// IsDacSweepChange is an event handler of type EventHandler
        /// </summary>
        public event System.EventHandler<OneParamEventArg<bool>> IsDacSweepChange;

        #endregion
    }//end class
}//end namespace
