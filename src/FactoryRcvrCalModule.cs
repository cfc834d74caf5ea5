/*
 * Runs a factory RcvrCal through the CH1 transmission/reflection channel, and saves, recalls and
 * serializes its coefficient tables. PerformCal enters the CalStarted state, which saves and
 * reconfigures the instrument. It sets up the traces and calls StartCal for Port1 at STEPS0. Each
 * later RcvrCalInformCalDone call turns the measured trace data into coefficients in TempHolder
 * and calls StartCal for the next step or port until both ports are done. SetCalComplete copies
 * TempHolder into ports and writes it to disk. Setting CalStarted false restores the saved setup,
 * which AbortCal also does.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.Sweep;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using ObneTec.VNAException;
using VallaLio.Impl.PostProcessing;

namespace VallaLio.Impl
{
    [Serializable]
    internal class FactoryRcvrCalModule : MTObjectsWithSystemControl, IFactoryRcvrCalModule
    {
        /// <summary>
        /// Coefficient tables that persist. The constructor creates them with one entry, and
        /// RecallCoefficients and SetCalComplete fill them.
        /// </summary>
        private IFactoryRcvrCalPortCollection ports;
        /// <summary>
        /// Set true by ConfigureSettingOnEntering. The CalStarted setter compares against it, so it
        /// stops the enter or leave sequence from running twice.
        /// </summary>
        private bool calStarted;
        /// <summary>
        /// Follows the cal file and the serialized state. The public CalExist getter does not read
        /// it; it reports from CalInfo instead.
        /// </summary>
        private bool calExist;
        /// <summary>
        /// Copy of the system hold condition, made on entering the cal. It is created lazily
        /// through TempHoldCondition.
        /// </summary>
        private IHoldCondition tempHoldCondition;
        private ChannelEnum channelNumToUse;
        /// <summary>
        /// Attenuation step being measured. SetAttenuationSteps sets it, and RcvrCalInformCalDone
        /// increments it to move to the next step.
        /// </summary>
        private AttenuationSteps currentSteps;
        /// <summary>
        /// Port whose receivers are being measured. GetTempCollection and SetAttenuationSteps both
        /// index by it, so it must be set before either runs.
        /// </summary>
        private PortNumberEnum currentRcvrPort;
        /// <summary>
        /// Working coefficient tables for one run. PerformCal allocates them with the maximum port
        /// count, and SetCalComplete copies them into ports.
        /// </summary>
        private IFactoryRcvrCalPortCollection tempHolder;
        /// <summary>
        /// Cleared by PerformCal so that the first StartCal of a run builds the coefficient tables
        /// exactly once.
        /// </summary>
        private bool tempCoefficientCreated;
        private bool applyCal = true;
        /// <summary>
        /// Highest test attenuation step measured per port. PerformCal recomputes it before each
        /// run, so this initial value holds only until then.
        /// </summary>
        private AttenuationSteps maxAttenStep = AttenuationSteps.STEPS60;
        
        /// <summary>
        /// The two suppression flags as they were before entering the cal. Leaving the cal, or a
        /// refused entry, puts them back.
        /// </summary>
        private bool savedSuppressSystemMsg;
        private bool savedSuppressGCMsg;

        private bool TempCoefficientCreated
        {
            get { return tempCoefficientCreated; }
            set { tempCoefficientCreated = value; }
        }

        private IFactoryRcvrCalPortCollection TempHolder
        {
            get { return tempHolder; }
            set { tempHolder = value; }
        }

        private PortNumberEnum CurrentRcvrPort
        {
            get { return currentRcvrPort;}
            set { currentRcvrPort = value; }
        }

        private AttenuationSteps CurrentSteps
        {
            get { return currentSteps;}
            set { currentSteps = value; }
        }
        
        /// <summary>
        /// Creates a one-entry port collection. It loads saved coefficients only when the factory
        /// RcvrCal file exists, so a fresh instrument starts with empty tables.
        /// </summary>
        internal FactoryRcvrCalModule(ISystemControl sysCtrl)
            : base(sysCtrl)
        {
            ports = new FactoryRcvrCalPortCollection(1, this);
            applyCal = true;
            calExist = false;

            // RecallCoefficients handles a corrupt file itself. It logs the error and deletes the
            // file rather than throwing out of the constructor.
            if (File.Exists(IntMTConstants.FactoryRcvrCalFilePath))
            {
                RecallCoefficients();
            }
        }

        /// <summary>
        /// Restores only the CalExist and ApplyCal flags. The coefficient tables are not part of
        /// this serialized data.
        /// </summary>
        private FactoryRcvrCalModule(SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            try
            {
                calExist = info.GetBoolean("CalExist");
                applyCal = info.GetBoolean("ApplyCal");

                // A serialized CalExist of true is overridden when the cal file is no longer on
                // disk.
                if (!File.Exists(IntMTConstants.FactoryRcvrCalFilePath))
                {
                    calExist = false;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of FactoryRcvrCalModule.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Writes the same two keys, "CalExist" and "ApplyCal", that the deserializing constructor
        /// reads. Both sides must be renamed together.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("CalExist", calExist);
                info.AddValue("ApplyCal", applyCal);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of FactoryRcvrCalPortCollection.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Copies ApplyCal from another module and resets calStarted.
        /// </summary>
        internal void InitializeFromClone(IFactoryRcvrCalModule clone)
        {
            try
            {
                calStarted = false;
               
                try
                {
                    calExist = clone.CalExist;
                }
                catch (Exception e)
                {
                    // If there is no ports in the PortCollection (e.g. GUIReceiverAccuracy mode), no cal exist.
                    calExist = false;
                }

                applyCal = clone.ApplyCal;

                // The final calExist depends only on whether the cal file exists, so the value
                // taken from clone.CalExist above is always replaced here.
                if (!File.Exists(IntMTConstants.FactoryRcvrCalFilePath))
                {
                    calExist = false;
                }
                else
                {
                    calExist = true;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in" +
                        " InitializeFromClone of FactoryRcvrCal.", ex);
            }
        }

        /// <summary>
        /// Resets to not started with the cal applied, and derives calExist from whether the cal
        /// file exists. Errors are logged, not thrown.
        /// </summary>
        internal void DefaultSetup()
        {
            try
            {
                calStarted = false;
                applyCal = true;

                if (!File.Exists(IntMTConstants.FactoryRcvrCalFilePath))
                {
                    calExist = false;
                }
                else
                {
                    calExist = true;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in" +
                        " DefaultSetup of FactoryRFCal.", ex);
            }
        }

        #region IFactoryRcvrCalAccess Members

        /// <summary>
        /// This event is raised whenever a Calibrator's ApplyCal property is set
        /// </summary>
        public event EventHandler<OneParamEventArg<bool>> ApplyCalChangedEvent;

        /// <summary>
        /// Reports progress. The string is the message and the bool is true only for the final "Cal
        /// completed." notice.
        /// </summary>
        public event EventHandler<TwoParamEventArgs<string, bool>> StepChangeEvent;

        /// <summary>
        /// Always channel CH1. Every setup and measurement step here acts on this channel.
        /// </summary>
        public IChannel ChannelToUse
        {
            get { return SysCtrl.ChannelCollection[ChannelEnum.CH1]; }
        }

        /// <summary>
        /// Created on first read against the current SysCtrl. After that, the same instance is
        /// reused until it is replaced through the setter.
        /// </summary>
        private IHoldCondition TempHoldCondition
        {
            get
            {
                if (tempHoldCondition==null)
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
        /// Turns off the RF cal status and CW mode first, then sets the sweep from the system's
        /// lowest to highest source frequency.
        /// </summary>
        private void SetSystemMaxMinFreq()
        {
            double minFreq = ((SystemConfiguration)SysConfig).GetLowSrcFreq();
            double maxFreq = ((SystemConfiguration)SysConfig).GetHighSrcFreq();

            ChannelToUse.TransmisionReflection.RFCalibrator.CalStatus = false;
            ChannelToUse.TransmisionReflection.LinearFrequencySweep.CwMode.IsCwOn = false;
            SysCtrl.ActionCollectionInstance[channelNumToUse].ActiveAppActionObj.AdjustFreqs(minFreq, maxFreq);
            // The count of 1601 points matches the 1601-entry loop in RcvrCalInformCalDone and the
            // table size passed to CreateCoefficientTable. Changing one means changing all three.
            ChannelToUse.TransmisionReflection.LinearFrequencySweep.Frequency.NumPoints = 1601;

        }

        /// <summary>
        /// Calls CreateLastSetupZipFiles before changing any settings. It then forces the state the
        /// cal needs: automatic IF cal off, transmission/reflection on CH1, continuous trigger, RF
        /// hold on, bias tee off, and a frequency sweep.
        /// </summary>
        private void DefaultSetupOnEntering()
        {
            SysCtrl.CreateLastSetupZipFiles(false);

            SysCtrl.Diagnostics.HardwareCal.IFCal.EnableAutomaticIFCal = false; 

            if (ChannelToUse.ApplicationType != ApplicationEnum.TransmissionReflection)
            {
                ChannelToUse.ApplicationType = ApplicationEnum.TransmissionReflection;
            }

            SysCtrl.ChannelCollection.ChannelLayout = ChannelSubChannelLayoutEnum.CH1;

            if (SysCtrl.Trigger.TriggerMode != TriggerMode.Continuous)
            {
                SysCtrl.Trigger.TriggerMode = TriggerMode.Continuous;
            }

            // Force HoldCondition.RF to be on during calibration
            TempHoldCondition.BiasTee = SysCtrl.HoldSetup.HoldCondition.BiasTee;
            // The hold condition values are copied before RF and BiasTee are changed below, so
            // TempHoldCondition keeps the user's settings.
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

            // If necessary, default SweepType to FrequencySweep
            if (NeedToDefaultSweepType())
            {
                SweepTypeEnum tempSweep = ChannelToUse.CurrentApplication.SweepType;

                SysCtrl.InformClientOfDisplayMessage("Switching to FrequencySweep when entering Factory RcvrCal.", DisplayInfoType.DisplayInStatusBar);

                ChannelToUse.CurrentApplication.SweepType = SweepTypeEnum.Frequency;

                // Waits 10 ms only when the previous sweep was Reflective_TDR, after the switch to
                // a frequency sweep.
                if (tempSweep == SweepTypeEnum.Reflective_TDR)
                {
                    Thread.Sleep(10);
                }
            }

        }
        
        private void SetChannelState(ChannelStateEnum state)
        {
            ((Channel) ChannelToUse).ChannelState = state;
        }

        /// <summary>
        /// Returns true for any sweep type other than Frequency.
        /// </summary>
        private bool NeedToDefaultSweepType()
        {
            bool retVal = true;

            SweepTypeEnum sweepType = ChannelToUse.CurrentApplication.SweepType;

            if (sweepType == SweepTypeEnum.Frequency)
            {
                retVal = false;
            }
            else
            {
                retVal = true;
            }
            
            return retVal;
        }

        /// <summary>
        /// Puts the hold into effect first if the hold function is Channel, then applies the
        /// defaults. The one-test-port configuration and frequency range are committed with
        /// ForceCommit before the system state becomes FactoryRcvrCal.
        /// </summary>
        private void ConfigureSettingOnEntering()
        {
            if (SysCtrl.HoldSetup[channelNumToUse].Function == HoldFunctionEnum.Channel)
            {
                SysCtrl.HoldSetup[channelNumToUse].HoldChannel();
            }

            DefaultSetupOnEntering();

            if (ChannelToUse.TransmisionReflection.AppConfigType != AppConfigType.OneTestPort)
            {
                ChannelToUse.TransmisionReflection.AppConfigType = AppConfigType.OneTestPort;
            }

            // With port power slope on, updating causes an error, so the port power slope is turned off when entering RcvrCal.
            if (ChannelToUse.CurrentApplication.LinearFrequencySweep.PortPowerCollection.IsPowerSlopeOn)
            {
                ChannelToUse.CurrentApplication.LinearFrequencySweep.PortPowerCollection.IsPowerSlopeOn = false;
            }

            SetSystemMaxMinFreq();
            SysCtrl.ForceCommit(channelNumToUse);
            
            // Setting the field here, inside the setter's entry path, means a later CalStarted =
            // false sees a started cal and runs the leave path.
            calStarted = true;
            SysCtrl.SystemState = SystemStateEnum.FactoryRcvrCal;
        }
        
        /// <summary>
        /// Setting true enters the cal; setting false leaves it and recalls the last setup. Setting
        /// the current value again does nothing.
        /// </summary>
        public bool CalStarted
        {
            get { return calStarted; }

            internal set
            {
                try
                {
                    if (value != calStarted)
                    {
                        if (value)
                        {
                            // Both suppression flags are saved before being forced on. The
                            // refused-entry branch and the leave path restore them from these
                            // saved values.
                            savedSuppressGCMsg = SysCtrl.DoNotSendGCSystemMsg;
                            SysCtrl.DoNotSendGCSystemMsg = true;
                            SysCtrl.InformClientOfDisplayMessage("Saving Setup and defaulting to appropriate value. Please Wait....", DisplayInfoType.DisplayInStatusBar);
                                
                            savedSuppressSystemMsg = SysCtrl.SuppressStatusMessage;
                            SysCtrl.SuppressStatusMessage = true;

                            // A sweeping channel is set to Holding without raising an event, any
                            // RF cal in progress is aborted, and CH1 is serialized before
                            // reconfiguring.
                            if (ChannelToUse.ChannelState == ChannelStateEnum.Sweeping)
                            {
                                ((Channel) ChannelToUse).SetChannelStateWithoutEvent(ChannelStateEnum.Holding);
                                ((RFCalibrator) ChannelToUse.TransmisionReflection.RFCalibrator).AbortCal(false);
                                SysCtrl.SerializeSingleChannel(ChannelEnum.CH1);
                            }

                            // Typically, a user will only be able to enter RcvrCal from Standby or IFCal
                            SystemStateEnum sysState = SysCtrl.SystemState;
                            IFCal tempIfCal = (IFCal)SysCtrl.Diagnostics.HardwareCal.IFCal;

                            // Entry is allowed only from Standby, or from InternalIFCal running a
                            // LocalIFCal, which is aborted first. Any other state restores the
                            // flags and throws VNAArgumentException.
                            if (sysState == SystemStateEnum.Standby)
                            {
                                ConfigureSettingOnEntering();
                            }
                            else if (sysState == SystemStateEnum.InternalIFCal && tempIfCal.CalType == IFCalType.LocalIFCal)
                            {
                                tempIfCal.AbortCal();
                                ConfigureSettingOnEntering();
                            }
                            else
                            {
                                SysCtrl.SuppressStatusMessage = savedSuppressSystemMsg;
                                SysCtrl.DoNotSendGCSystemMsg = savedSuppressGCMsg;
                                throw new VNAArgumentException(ExceptionEnum.VNAArgumentException_OutOfRange, "Not allow in current state.",
                                                               "Not Allowed");
                            }

                            // Runs only after a successful configuration, because the
                            // refused-entry branch has already thrown.
                            SetChannelState(ChannelStateEnum.CalInProgress);
                        }
                        else if (calStarted)
                        {
                            // Leave path: restores the suppression flags, returns the system to
                            // Standby and the channel to Holding, then recalls the last setup.
                            SysCtrl.SuppressStatusMessage = savedSuppressSystemMsg;
                            SysCtrl.DoNotSendGCSystemMsg = savedSuppressGCMsg;

                            calStarted = value;
                            SysCtrl.SystemState = SystemStateEnum.Standby;
                            SetChannelState(ChannelStateEnum.Holding);
                            SysCtrl.RecallLastSetup();
                        }
                    }
                }
                catch (VNAArgumentException ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns a trace index. Test with Port1 gives TRACE1, Test with any other port gives
        /// TRACE2, Reference with Port1 gives TRACE3, and Reference with any other port gives
        /// TRACE4. RcvrCalInformCalDone reads the data buffers at these indexes.
        /// </summary>
        private int GetAppropriateTraceNum(MeasChannelEnum rcvrType, PortNumberEnum port)
        {
            TraceEnum retVal = TraceEnum.TRACE1;

            if (rcvrType == MeasChannelEnum.Test)
            {
                if (port == PortNumberEnum.Port1)
                {
                    retVal = TraceEnum.TRACE1;
                }
                else
                {
                    retVal = TraceEnum.TRACE2;
                }
            }
            else
            {
                if (port == PortNumberEnum.Port1)
                {
                    retVal = TraceEnum.TRACE3;
                }
                else
                {
                    retVal = TraceEnum.TRACE4;
                }
            }

            return (int)retVal;
        }
        
        /// <summary>
        /// Same idea, but the port is ignored: Test gives TRACE1 and anything else gives TRACE2.
        /// </summary>
        private int GetAppropriateTraceNumAlt(MeasChannelEnum rcvrType, PortNumberEnum port)
        {
            TraceEnum retVal = TraceEnum.TRACE1;

            if (rcvrType == MeasChannelEnum.Test)
            {
                retVal = TraceEnum.TRACE1;
            }
            else
            {
                retVal = TraceEnum.TRACE2;
            }
            return (int)retVal;
        }
        
        private ITraceCollection TraceCollection
        {
            get { return ChannelToUse.CurrentApplication.TraceCollection; }
        }

        /// <summary>
        /// Shows four Log_Mag traces in a single CH1 layout. Each trace is a receiver over One, so
        /// it reads raw receiver magnitude: A driven by Port2, B driven by Port1, R1 driven by
        /// Port1, and R2 driven by Port2.
        /// </summary>
        internal void SetUserDefineTrace()
        {
            ITraceCollection traceColllection = TraceCollection;

            traceColllection.NumberOfDisplayTrace = 4;

            SysCtrl.ChannelCollection[ChannelEnum.CH1].CurrentApplication.SubChannelLayout =
                                        ChannelSubChannelLayoutEnum.CH1;

            for (int i = 0; i < 4; i++)
            {
                traceColllection[i].GraphType = GraphTypeEnum.Log_Mag;
                traceColllection[i].SetResponse(ResponseEnum.Log_Mag);
            }

            // Response on Port1
            IResponse response = traceColllection[GetAppropriateTraceNum(MeasChannelEnum.Test, PortNumberEnum.Port1)].Response;
            response.DrivingPort = PortNumberEnum.Port2;
            response.Numerator = ParamDefEnum.A;
            response.Denominator = ParamDefEnum.One;

            // Response on Port2
            response =  traceColllection[GetAppropriateTraceNum(MeasChannelEnum.Test, PortNumberEnum.Port2)].Response;
            response.DrivingPort = PortNumberEnum.Port1;
            response.Numerator = ParamDefEnum.B;
            response.Denominator = ParamDefEnum.One;

            // Receiver A
            IResponse refResponse = traceColllection[GetAppropriateTraceNum(MeasChannelEnum.Reference, PortNumberEnum.Port1)].Response;
            refResponse.DrivingPort = PortNumberEnum.Port1;
            refResponse.Numerator = ParamDefEnum.R1;
            refResponse.Denominator = ParamDefEnum.One;

            // Receiver B
            refResponse = traceColllection[GetAppropriateTraceNum(MeasChannelEnum.Reference, PortNumberEnum.Port2)].Response;
            refResponse.DrivingPort = PortNumberEnum.Port2;
            refResponse.Numerator = ParamDefEnum.R2;
            refResponse.Denominator = ParamDefEnum.One;
        }

        /// <summary>
        /// Shows two Log_Mag traces and configures only the pair for CurrentRcvrPort. For Port1
        /// that is B driven by Port1 with R1; for any other port it is A driven by Port2 with R2.
        /// </summary>
        internal void SetUserDefineTraceAlt()
        {
            ITraceCollection traceColllection = TraceCollection;

            traceColllection.NumberOfDisplayTrace = 2;

            SysCtrl.ChannelCollection[ChannelEnum.CH1].CurrentApplication.SubChannelLayout =
                                        ChannelSubChannelLayoutEnum.CH1;

            for (int i = 0; i < 2; i++)
            {
                traceColllection[i].GraphType = GraphTypeEnum.Log_Mag;
                traceColllection[i].SetResponse(ResponseEnum.Log_Mag);
            }

            if (CurrentRcvrPort == PortNumberEnum.Port1)
            {
                // Response on Port2
                IResponse response = traceColllection[GetAppropriateTraceNum(MeasChannelEnum.Test, PortNumberEnum.Port2)].Response;
                response.DrivingPort = PortNumberEnum.Port1;
                response.Numerator = ParamDefEnum.B;
                response.Denominator = ParamDefEnum.One;

                // Receiver A
                IResponse refResponse = traceColllection[GetAppropriateTraceNum(MeasChannelEnum.Reference, PortNumberEnum.Port1)].Response;
                refResponse.DrivingPort = PortNumberEnum.Port1;
                refResponse.Numerator = ParamDefEnum.R1;
                refResponse.Denominator = ParamDefEnum.One;
            }
            else
            {
                // Response on Port1
                IResponse response = traceColllection[GetAppropriateTraceNum(MeasChannelEnum.Test, PortNumberEnum.Port1)].Response;
                response.DrivingPort = PortNumberEnum.Port2;
                response.Numerator = ParamDefEnum.A;
                response.Denominator = ParamDefEnum.One;

                // Receiver B
                IResponse refResponse = traceColllection[GetAppropriateTraceNum(MeasChannelEnum.Reference, PortNumberEnum.Port2)].Response;
                refResponse.DrivingPort = PortNumberEnum.Port2;
                refResponse.Numerator = ParamDefEnum.R2;
                refResponse.Denominator = ParamDefEnum.One;
            }
        }

        private IIApplicationAccessPoint AccessPoint
        {
            get { return SysCtrl.ActionCollectionInstance[ChannelEnum.CH1].ActiveAppActionObj.ChannelComponents; }
        }

        private IRcvrCalModule RcvrCalModule
        {
            get { return AccessPoint.RcvrCalModule; }
        }

        /// <summary>
        /// Picks the test or reference coefficient collection for CurrentRcvrPort from tempHolder.
        /// It needs PerformCal to have allocated TempHolder.
        /// </summary>
        private IFactoryRcvrCalCoeffCollection GetTempCollection(MeasChannelEnum rcvrType)
        {
            if (rcvrType == MeasChannelEnum.Test)
            {
                return tempHolder[CurrentRcvrPort].TestRcvrCal.CoefficientCollections;
            }
            else
            {
                return tempHolder[CurrentRcvrPort].RefRcvrCal.CoefficientCollections;
            }
        }

        /// <summary>
        /// Returns the linear factor 10^(n/2) for the nth step from STEPS10 up. For example,
        /// STEPS10 gives about 3.162, STEPS20 gives 10 and STEPS60 gives 1000.
        /// </summary>
        private float getMultiplicationFactor(AttenuationSteps steps)
        {
            double retVal = 1;

            switch (steps)
            {
                case AttenuationSteps.STEPS10:
                    retVal = Math.Pow(10, 0.5);
                    break;

                case AttenuationSteps.STEPS20:
                    retVal = Math.Pow(10, 1.0);
                    break;

                case AttenuationSteps.STEPS30:
                    retVal = Math.Pow(10, 1.5);
                    break;

                case AttenuationSteps.STEPS40:
                    retVal = Math.Pow(10, 2.0);
                    break;

                case AttenuationSteps.STEPS50:
                    retVal = Math.Pow(10, 2.5);
                    break;

                case AttenuationSteps.STEPS60:
                    retVal = Math.Pow(10, 3.0);
                    break;

                case AttenuationSteps.STEPS70:
                    retVal = Math.Pow(10, 3.5);
                    break;

                // STEPS0, and any value not listed, keeps the factor at 1.
                case AttenuationSteps.STEPS0:
                    break;
            }

            return (float)retVal;
        }

        /// <summary>
        /// Stores one step's measurement, then starts the next. Port1 goes up to maxAttenStep, then
        /// Port2 starts at STEPS0 and goes up to maxAttenStep, after which the run is finished.
        /// Clearing InRcvrCalState first undoes what StartCal set.
        /// </summary>
        internal void RcvrCalInformCalDone()
        {
            ((RcvrCalModule)RcvrCalModule).InRcvrCalState = false;

            // The test-receiver coefficient entry for the current step. Each call writes only this
            // one step's row of 1601 values.
            IFactoryRcvrCalCoeff tempCollection = GetTempCollection(MeasChannelEnum.Test)[CurrentSteps];
            ITraceCollection traceCollection = TraceCollection;
            // Scales the reading by the step's factor, so data measured at higher attenuation is
            // scaled back up. At STEPS20, for example, each value is multiplied by 10.
            float amplitude = getMultiplicationFactor(currentSteps);

            for(int i = 0; i <  1601; i++)
            {
                float eff = tempCollection.CalEffPwrUsed;
                float val = HelperFunctions.CalculateMag(traceCollection[GetAppropriateTraceNum(MeasChannelEnum.Test, CurrentRcvrPort)].Response.DataBuffer[i]);
                // Divides the magnitude by exp(0.115129 × eff), where eff is the effective power
                // stored when the table was created. With eff 0 the divisor is 1, so the value is
                // unchanged.
                val = val/(float)Math.Exp(0.115129*eff);
                val = val * amplitude;

                // Values at or below 1e-06 are stored as 1e-06, so no coefficient is ever zero or
                // negative.
                if (val > 1e-06f)
                {
                    tempCollection.CalCoeffList[i] = val;
                }
                else
                {
                    tempCollection.CalCoeffList[i] = 1e-06f;    //set to minimum
                }

                // Reference coefficients are taken only at STEPS0, matching the single-step
                // reference tables that StartCal creates. They are normalized the same way but not
                // scaled by amplitude.
                if (CurrentSteps == AttenuationSteps.STEPS0)
                {
                    IFactoryRcvrCalCoeff refCollection = GetTempCollection(MeasChannelEnum.Reference)[CurrentSteps];
                    eff = refCollection.CalEffPwrUsed;
                    val = HelperFunctions.CalculateMag(traceCollection[GetAppropriateTraceNum(MeasChannelEnum.Reference, CurrentRcvrPort)].Response.DataBuffer[i]);
                    val = val / (float)Math.Exp(0.115129 * eff);

                    if (val > 1e-06f)
                    {
                        refCollection.CalCoeffList[i] = val;
                    }
                    else
                    {
                        refCollection.CalCoeffList[i] = 1e-06f;    //set to minimum
                    }
                }
            }

            switch (CurrentRcvrPort)
            {
                case PortNumberEnum.Port1:
                    // If maxAttenStep is STEPS0, which happens without either measurement-suite
                    // option, this is false immediately, so each port is measured only once.
                    if (CurrentSteps < maxAttenStep)
                    {
                        StartCal(PortNumberEnum.Port1,++CurrentSteps);
                    }
                    else
                    {
                        // CurrentRcvrPort is set before StartCal runs, so the attenuator and temp
                        // collection lookups use Port2.
                        CurrentRcvrPort = PortNumberEnum.Port2;
                        StartCal(PortNumberEnum.Port2, AttenuationSteps.STEPS0);
                    }
                    break;
                case PortNumberEnum.Port2:
                    if (CurrentSteps < maxAttenStep)
                    {
                        StartCal(PortNumberEnum.Port2, ++CurrentSteps);
                    }
                    else
                    {
                        // all done
                        HelperFunctions.ComputeNewListSize<double>(1602, TempHolder.CalFreqList, 0);
                        // Copies TempHolder's frequency list into the access point's receiver
                        // frequency list. The coefficients stay in TempHolder until SetCalComplete
                        // copies them into ports.
                        ActionHelper.CopyList<double>(TempHolder.CalFreqList, AccessPoint.RcvrFrequencyList);

                        // The bool true tells listeners that measuring has ended. Saving still
                        // waits for SetCalComplete.
                        if (StepChangeEvent != null)
                        {
                            StepChangeEvent(this, new TwoParamEventArgs<string, bool>("Cal completed.", true));
                        }
                    }
                   break;
            }
        }

        private IAttenuation P1Attenuators
        {
            get { return SysCtrl.SystemPortCollection[PortNumberEnum.Port1].Attenuation;}
        }

        private IAttenuation P2Attenuators
        {
            get { return SysCtrl.SystemPortCollection[PortNumberEnum.Port2].Attenuation; }
        }

        /// <summary>
        /// Any port other than Port2 falls back to the Port1 attenuators.
        /// </summary>
        private IAttenuation GetAppropriateAttenuators(PortNumberEnum port)
        {
            IAttenuation retVal = null;

            switch (port)
            {
                case PortNumberEnum.Port1:
                    retVal = P1Attenuators;
                    break;

                case PortNumberEnum.Port2:
                    retVal = P2Attenuators;
                    break;

                default:
                    retVal = P1Attenuators;
                    break;
            }

            return retVal;
        }

        private void SetCommit()
        {
            SysCtrl.ForceCommit(channelNumToUse);
        }

        /// <summary>
        /// Sets the test attenuator on CurrentRcvrPort, so callers must set the port first, as
        /// StartCal does. Then it commits.
        /// </summary>
        private void SetAttenuationSteps(AttenuationSteps step)
        {
            CurrentSteps = step;
            // Attenuation is the step's integer value times 10. For example, an underlying value
            // of 3 sets 30.
            int testAtten = (int)step*10;
            GetAppropriateAttenuators(CurrentRcvrPort).TestAttenuator = testAtten;
            SetCommit();
        }

        /// <summary>
        /// Raises the step message, selects the port and attenuation, builds the coefficient tables
        /// if needed, and then sets InRcvrCalState and commits.
        /// </summary>
        private void StartCal(PortNumberEnum rcvrPort, AttenuationSteps step)
        {
            int attenValue = (int) step*10;
            if (StepChangeEvent != null)
            {
                StepChangeEvent(this, new TwoParamEventArgs<string, bool>("Measuring RcvrPort: " + rcvrPort + 
                                    "@ Attenuation: " + attenValue + ".", false));
            }
            CurrentRcvrPort = rcvrPort;
            SetAttenuationSteps(step);

            // Tables are built once per run for every port in tempHolder. Test tables go up to
            // maxAttenStep and reference tables cover only STEPS0, each using its driving port's
            // effective power at this moment.
            if (!TempCoefficientCreated)
            {
                foreach (IFactoryRcvrCalPort factoryRcvrCalPort in tempHolder)
                {
                    ((FactoryRcvrCalCoeffCollection) factoryRcvrCalPort.TestRcvrCal.CoefficientCollections).
                        CreateCoefficientTable(maxAttenStep, 1601, 
                                               ChannelToUse.CurrentApplication.LinearFrequencySweep.PortPowerCollection
                                               [factoryRcvrCalPort.TestRcvrCal.CalDrivingPort].EffectivePower);

                    ((FactoryRcvrCalCoeffCollection) factoryRcvrCalPort.RefRcvrCal.CoefficientCollections).
                        CreateCoefficientTable(AttenuationSteps.STEPS0, 1601, 
                                               ChannelToUse.CurrentApplication.LinearFrequencySweep.PortPowerCollection
                                               [factoryRcvrCalPort.RefRcvrCal.CalDrivingPort].EffectivePower);
                }
                
                TempCoefficientCreated = true;
            }

            ((RcvrCalModule)RcvrCalModule).InRcvrCalState = true;
            // This second commit follows the change to InRcvrCalState; SetAttenuationSteps already
            // committed the attenuator.
            SetCommit();
        }

        /// <summary>
        /// Starts a full run. Any exception, including a refused entry from the CalStarted setter,
        /// is logged and not rethrown. After such a failure no measurement is started.
        /// </summary>
        public void PerformCal()
        {
            try
            {
                // Cleared before StartCal so that this run gets new tables sized to the new
                // maxAttenStep.
                TempCoefficientCreated = false;
                // Entering the cal state comes first. If this throws, TempHolder and maxAttenStep
                // are left as they were.
                CalStarted = true;
                TempHolder = new FactoryRcvrCalPortCollection(SysConfig.MaxPortsAvailableWithExtTestSetIntVal, this);

                // With either measurement-suite option, the maximum step is MaxAttenuation divided
                // by 10; otherwise it is STEPS0. For example, a MaxAttenuation of 60 gives the
                // step whose underlying value is 6.
                maxAttenStep = (AttenuationSteps)((SysConfig.OptionsAvailable.ActiveMeasurementSuite_061 || SysConfig.OptionsAvailable.ActiveMeasurementSuite_062) == true
                    ? SysConfig.MaxAttenuation / 10 : (int)AttenuationSteps.STEPS0);
                
                CurrentRcvrPort = PortNumberEnum.Port1;
                SetUserDefineTrace();
                // Port1 at STEPS0 is the first measurement. The rest are chained from
                // RcvrCalInformCalDone.
                StartCal(PortNumberEnum.Port1, AttenuationSteps.STEPS0);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in PerformCal of FactoryRcvrCalModule.", ex);
            }
        }

        /// <summary>
        /// Leaves the cal state without copying or saving anything, so TempHolder's results are
        /// discarded and the last setup is recalled.
        /// </summary>
        public void AbortCal()
        {
            CalStarted = false;
        }

        /// <summary>
        /// Copies TempHolder's tables, from STEPS0 to maxAttenStep, into ports.
        /// </summary>
        public void SetCalComplete()
        {
            ((FactoryRcvrCalPortCollection)Ports).CopyList(TempHolder, maxAttenStep, AttenuationSteps.STEPS0);
            
            // Coefficients are written before calExist is set.
            SaveCoefficients();
            calExist = true;
            // Leaving the cal state last restores the user's setup after the data is safe.
            CalStarted = false;
        }

        /// <summary>
        /// Serializes ports under the "FactoryRcvrCal" name and then mirrors the file. Errors are
        /// logged, not thrown, so a failed save does not stop SetCalComplete.
        /// </summary>
        internal void SaveCoefficients()
        {
            try
            {
                ((FactoryRcvrCalPortCollection)ports).SerializeCoefficientTable("FactoryRcvrCal");
                CopyFileIfNeeded(SysCtrl);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SaveCoefficients call of FactoryRFCal.", ex);
            }
        }

        /// <summary>
        /// Does nothing in simulation mode or when sysCtrl is null. Otherwise it overwrites the 25K
        /// file from the 100K file on a 100K setup, and the 100K file from the 25K file on any
        /// other setup, but only when the source file exists.
        /// </summary>
        internal static void CopyFileIfNeeded(ISystemControl sysCtrl)
        {
            if (sysCtrl != null && !sysCtrl.IsSimulationMode)
            {
                if (sysCtrl.Configuration.Is100KSetup)
                {
                    if (File.Exists(IntMTConstants.FactoryRcvrCalFilePath100KPath))
                    {
                        File.Copy(IntMTConstants.FactoryRcvrCalFilePath100KPath, IntMTConstants.FactoryRcvrCalFilePath25KPath, true);
                    }
                }
                else
                {
                    if (File.Exists(IntMTConstants.FactoryRcvrCalFilePath25KPath))
                    {
                        File.Copy(IntMTConstants.FactoryRcvrCalFilePath25KPath, IntMTConstants.FactoryRcvrCalFilePath100KPath, true);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the cal file into ports. A null result only clears calExist. An exception clears
        /// calExist, deletes the file and logs, so a bad file is not loaded again.
        /// </summary>
        internal void RecallCoefficients()
        {
            try
            {
                FactoryRcvrCalPortCollection portCollection = SerializerDeserializerFilesHandler.GetFactoryRcvrCalPortCollection(IntMTConstants.FactoryRcvrCalFilePath);
            
                if (portCollection != null)
                {
                    ((FactoryRcvrCalPortCollection)ports).InitializeFromClone(portCollection);
                }
                else
                {
                    calExist = false;
                }
            }
            catch (Exception ex)
            {
                calExist = false;
                SerializerDeserializerFilesHandler.DeleteFile(IntMTConstants.FactoryRcvrCalFilePath);
                MtELWrapper.WriteErrorToEventLog("Exception caught in RecallCoefficients call of FactoryRcvrCal.", ex);
            }
        }

        /// <summary>
        /// Reports existence from the port collection's CalInfo. It is false when there is no
        /// CalInfo, and it does not read the calExist field.
        /// </summary>
        public bool CalExist
        {
            get
            {
                if (CalInfo == null)
                {
                    return false;
                }
                else
                {
                    return CalInfo.CalExist;
                }
            }
        }

        /// <summary>
        /// The setter raises ApplyCalChangedEvent in a finally block. Listeners are notified on
        /// every assignment, even when the value does not change.
        /// </summary>
        public bool ApplyCal
        {
            get { return applyCal; }

            set
            {
                try
                {
                    applyCal = value;
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in FactoryRcvrCalModule when setting applyCal.", ex);
                }
                finally
                {
                    if (ApplyCalChangedEvent != null)
                    {
                        ApplyCalChangedEvent(this, new OneParamEventArg<bool>(applyCal));
                    }
                }
            }
        }

        public IFactoryRcvrCalPortCollection Ports
        {
            get { return ports; }
        }

        /// <summary>
        /// Null when there are no ports; otherwise the port collection's own status object.
        /// </summary>
        public IHardwareCalStatus CalInfo
        {
            get
            {
                if (Ports == null)
                {
                    return null;
                }
                else
                {
                    return ((FactoryRcvrCalPortCollection)Ports).CalInfo;
                }
            }
        }

        #endregion
    }
}
