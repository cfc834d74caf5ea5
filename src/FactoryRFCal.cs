/*
 * Runs a factory RF calibration on channel 1. Setting CalStarted to true (through StartCal) saves
 * the current setup and sets the channel to a transmission/reflection frequency sweep over the
 * source's full frequency range. It also puts the system in the factory-cal state and subscribes
 * to the channel's RF calibrator events. The Measure methods then pass open, short, load and
 * transmission measurements to that calibrator, and the calibrator's events are raised again to
 * this object's listeners. SetCalComplete copies the calibrator's coefficients into this object
 * before ending the cal, while AbortCal ends it without copying; both end by restoring the message
 * flags, returning to the sync state and recalling the last setup.
 */
using System;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using ObneTec.PostProcessing;
using ObneTec.VNAException;
using VallaLio.Impl.PostProcessing;
using VallaLio.Impl.PostProcessing.Calibration;

using CenterSpace.NMath.Core;

namespace VallaLio.Impl
{
    /// <summary>
    /// Wraps the channel's RF calibrator with the setup, state switching and event relaying that a
    /// factory cal needs; the calibrator itself is looked up again through channel 1 on every use.
    /// </summary>
    [Serializable()]
    class FactoryRFCal :
        MTObjectsWithSystemControl,
        IFactoryRFCal
    {
        /// <summary>
        /// Receives a copy of the calibrator's coefficients in SetCalComplete; CalInfo and CalExist
        /// read their answer from it, so assigning a new collection through CoefficientsCollection
        /// changes what they report.
        /// </summary>
        private IRFCalCoefficientCollection coefficientsCollection;

        /// <summary>
        /// Gates every Measure method. ConfigureSettingOnEntering sets it true directly and the
        /// done branch of the CalStarted setter clears it.
        /// </summary>
        private bool calStarted = false;
        /// <summary>
        /// Created on first read by TempHoldCondition; DefaultSetupOnEntering copies the system's
        /// RF, bias tee and DUT hold values into it before changing any of them.
        /// </summary>
        private IHoldCondition tempHoldCondition;

        /// <summary>
        /// Exposed read-only through ResponsePorts; no assignment to it appears in this class.
        /// </summary>
        private IFactoryRFCalPortCollection ports;
        /// <summary>
        /// DefaultCalibrationSetup reads the Port1to2 thru model from this collection (through
        /// Thrus) and copies it into the calibrator's transmission parameters.
        /// </summary>
        private IFactoryRFCalThruModelCollection thrus;

        /// <summary>
        /// Used for the coefficient collection, the action collection lookup, the hold setup and
        /// ForceCommit. ChannelToUse and the serialize call name Channel1 directly instead of
        /// reading this field.
        /// </summary>
        private ChannelEnum channelNumToUse = ChannelEnum.Channel1;

        /// <summary>
        /// Raised by the ApplyCal setter with the new value.
        /// </summary>
        public event EventHandler<OneParamEventArg<bool>> ApplyCalChangedEvent;
        /// <summary>
        /// Relays the calibrator's measure-table event, carrying only its ParamValue.
        /// </summary>
        public event EventHandler<OneParamEventArg<CalMeasurementEventArgs>> CalMeasureTableEvent;
        /// <summary>
        /// Relays the calibrator's completion event with the bool taken from its three-parameter
        /// arguments.
        /// </summary>
        public event EventHandler<OneParamEventArg<bool>> CompleteNeededMeasurementEvent;

        #region Serialization

        /// <summary>
        /// Field initializers run before this body, so the coefficient collection is built for
        /// Channel1.
        /// </summary>
        internal FactoryRFCal(PortNumberEnum maxPorts, ISystemControl sysCtrl)
            : base (sysCtrl)
        {
            this.coefficientsCollection = new RFCalCoefficientCollection(this.channelNumToUse);
        }

        protected FactoryRFCal(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        { }

        internal void InitializeFromClone(IFactoryRFCal clone)
        {
        }

        internal void DefaultSetup()
        {

        }

        #endregion Serialization

        /// <summary>
        /// Read by SetCalComplete as the copy target.
        /// </summary>
        public IRFCalCoefficientCollection CoefficientsCollection
        {
            get { return this.coefficientsCollection; }
            set { this.coefficientsCollection = value; }
        }

        public IFactoryRFCalPortCollection ResponsePorts
        {
            get { return this.ports; }
        }

        public IFactoryRFCalThruModelCollection Thrus
        {
            get { return this.thrus; }
        }

        #region RF Cal

        private bool applyCal = true;

        public void MeasureOpenOrShort(PortNumberEnum port, FactoryRFCalResponseType type)
        {
            // Every Measure method follows one pattern: VNASystemException, including the
            // not-started guard, reaches the caller, and any other exception is written to the
            // event log and then reaches the caller too.
            try
            {
                if (!this.calStarted)
                {
                    throw new VNASystemException(ExceptionEnum.ExceptionOccurredInProtectedObject,
                        "Attempting to start measuring without starting cal.",
                        "Not Allowed.");
                }

                // Any type other than Open is measured as a short.
                if (type == FactoryRFCalResponseType.Open)
                {
                    Calibrator.MeasureOpen(port);
                }
                else
                {
                    Calibrator.MeasureShort(port);
                }
            }
            catch (VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in MeasureTransmission of FactoryRFCal.", e);
                throw;
            }
        }

        public void MeasureLoad(PortNumberEnum port)
        {
            try
            {
                if (!this.calStarted)
                {
                    throw new VNASystemException(ExceptionEnum.ExceptionOccurredInProtectedObject,
                        "Attempting to start measuring without starting cal.",
                        "Not Allowed.");
                }

                Calibrator.MeasureLoad(port);
            }
            catch (VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in MeasureTransmission of FactoryRFCal.", e);
                throw;
            }
        }

        public void MeasureOpen(PortNumberEnum port)
        {
            try
            {
                if (!this.calStarted)
                {
                    throw new VNASystemException(ExceptionEnum.ExceptionOccurredInProtectedObject,
                        "Attempting to start measuring without starting cal.",
                        "Not Allowed.");
                }
                Calibrator.MeasureOpen(port);
            }
            catch (VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in MeasureTransmission of FactoryRFCal.", e);
                throw;
            }
        }

        public void MeasureShort(PortNumberEnum port)
        {
            try
            {
                if (!this.calStarted)
                {
                    throw new VNASystemException(ExceptionEnum.ExceptionOccurredInProtectedObject,
                        "Attempting to start measuring without starting cal.",
                        "Not Allowed.");
                }
                Calibrator.MeasureShort(port);
            }
            catch (VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in MeasureTransmission of FactoryRFCal.", e);
                throw;
            }
        }

        public void MeasureTransmission(TransmissionPort port)
        {
            try
            {
                if (!this.calStarted)
                {
                    throw new VNASystemException(ExceptionEnum.ExceptionOccurredInProtectedObject,
                        "Attempting to start measuring without starting cal.",
                        "Not Allowed.");
                }

                Calibrator.MeasureTransmission(port);
            }
            catch (VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in MeasureTransmission of FactoryRFCal.", e);
                throw;
            }
        }

        /// <summary>
        /// The calibrator is aborted first, then the CalStarted setter unsubscribes the events,
        /// restores the flags, returns to the sync state and recalls the last setup; if no cal is
        /// running, the setter leaves everything as it is.
        /// </summary>
        public void AbortCal()
        {
            this.Calibrator.AbortCal();
            this.CalStarted = false;
        }

        /// <summary>
        /// Always reads channel 1 from the system's channel collection, on every access.
        /// </summary>
        public ObneTec.IChannel ChannelToUse
        {
            get { return this.SysCtrl.ChannelCollection[ChannelEnum.Channel1]; }
        }

        /// <summary>
        /// Created on first read against the current SysCtrl. Assigning null makes the next read
        /// create a new one.
        /// </summary>
        private IHoldCondition TempHoldCondition
        {
            get
            {
                if (tempHoldCondition == null)
                {
                    tempHoldCondition = new VallaLio.Impl.Sweep.HoldCondition((ObneTec.ISystemControl)SysCtrl);
                }

                return tempHoldCondition;

            }
            set { tempHoldCondition = value; }
        }

        /// <summary>
        /// The calibrator belongs to the channel's transmission/reflection application. Other
        /// members cast it to RFCalibrator, so they rely on that concrete type.
        /// </summary>
        private IRFCalibrator Calibrator
        {
            get { return this.ChannelToUse.TransmisionReflection.RFCalibrator; }
        }

        /// <summary>
        /// Sets the sweep to the full source range that the system configuration reports, after
        /// turning off correction and CW mode.
        /// </summary>
        private void SetSystemMaxMinFreq()
        {
            double sysMinFreq = ((SystemConfiguration)(this.SysConfig)).GetLowSrcFreq();
            double sysMaxFreq = ((SystemConfiguration)(this.SysConfig)).GetHighSrcFreq();

            //First forcefully unit correction
            //Front panel effctively
            this.ChannelToUse.TransmisionReflection.RFCalibrator.CalStatus = false;
            this.ChannelToUse.TransmisionReflection.LinearFrequencySweep.CwMode.IsCwOn = false;

            // The active application action is given the system's lowest and highest source
            // frequencies, and the sweep is then fixed at 1601 points.
            this.SysCtrl.ActionCollectionInstance[channelNumToUse].ActiveAppActionObj.AdjustFreqs(sysMinFreq, sysMaxFreq);
            this.ChannelToUse.TransmisionReflection.LinearFrequencySweep.Frequency.NumPoints = 1601;
        }

        /// <summary>
        /// Resets the calibrator to its defaults and copies the Port1to2 thru model into it. It
        /// turns off time domain on every trace that supports it, then subscribes to the
        /// calibrator's events. It runs only from ConfigureSettingOnEntering, after calStarted is
        /// already true.
        /// </summary>
        private void DefaultCalibrationSetup()
        {
            ((RFCalibrator)(this.Calibrator)).DefaultSetup();
            this.Calibrator.SolxParams.TransmissionPorts[TransmissionPort.Port1to2].Length = this.Thrus[TransmissionPort.Port1to2].Length;
            this.Calibrator.SolxParams.TransmissionPorts[TransmissionPort.Port1to2].LineLoss = this.Thrus[TransmissionPort.Port1to2].LineLoss;
            this.Calibrator.SolxParams.TransmissionPorts[TransmissionPort.Port1to2].RefFrequency = this.Thrus[TransmissionPort.Port1to2].RefFrequency;
            this.Calibrator.SolxParams.TransmissionPorts[TransmissionPort.Port1to2].Impedance = this.Thrus[TransmissionPort.Port1to2].Impedance;

            foreach (ITrace aTrace in this.ChannelToUse.TransmisionReflection.TraceCollection)
            {
                if (aTrace.TimeDomainOptionsAvailable)
                {
                    if (aTrace.TimeDomain.DomainType != TDModeEnum.Off)
                    {
                        aTrace.TimeDomain.DomainType = TDModeEnum.Off;
                    }
                }
            }

            //Subscribe to the event
            this.SubscribeToCalEvents(true);
        }

        /// <summary>
        /// Saves the last-setup files and turns off automatic IF cal. It then forces the
        /// transmission/reflection application, single-channel layout and internal triggering,
        /// takes a snapshot of the hold condition, and turns RF on and the bias tee off.
        /// </summary>
        private void DefaultSetupOnEntering()
        {
            SysCtrl.CreateLastSetupZipFiles(false);
            SysCtrl.Diagnostics.HardwareCal.IFCal.EnableAutomaticIFCal = false;
         
            if (this.ChannelToUse.ApplicationType != ApplicationEnum.TransmissionReflection)
            {
                this.ChannelToUse.ApplicationType = ApplicationEnum.TransmissionReflection;
            }

            this.SysCtrl.ChannelCollection.ChannelLayout = ChannelSubChannelLayoutEnum.SingleChannelMode;

            if(this.SysCtrl.Trigger.TriggerMode != TriggerMode.Internal)
            {
               this.SysCtrl.Trigger.TriggerMode = TriggerMode.Internal;
            }

            //Turn RF On and Bias Tee Off
            this.TempHoldCondition.BiasTee = SysCtrl.HoldSetup.HoldCondition.BiasTee;
            this.TempHoldCondition.RF = SysCtrl.HoldSetup.HoldCondition.RF;
            this.TempHoldCondition.DutAut = SysCtrl.HoldSetup.HoldCondition.DutAut;

            // The snapshot above was taken before these changes, so TempHoldCondition keeps the RF
            // and bias tee states from before entering the cal.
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
        /// Returns false only when the current sweep type is already FrequencySweep; every other
        /// sweep type needs switching.
        /// </summary>
        private bool NeedToDefaultSweepType()
        {
            bool retValue = true;
            SweepTypeEnum sweepType = this.ChannelToUse.CurrentApplication.SweepType;

            if (sweepType == SweepTypeEnum.FrequencySweep)
            {
                retValue = false;
            }
            else
            {
                retValue = true;
            }

            return retValue;
        }
        /// <summary>
        /// The order is fixed. Leave the hold state, apply the entry defaults, and force a
        /// frequency sweep, the fixed-frequency wizard config and power slope off. Then set the
        /// frequency range and commit the channel. Only after that is the cal marked started, the
        /// system put in the factory-cal state and the calibrator set up, and finally the channel
        /// is marked Uninitialized.
        /// </summary>
        private void ConfigureSettingOnEntering()
        {
            // A held channel is taken out of hold with HoldChannel before any settings change.
            if (SysCtrl.HoldSetup[channelNumToUse].Function == HoldFunctionEnum.Held)
            {
                SysCtrl.HoldSetup[channelNumToUse].HoldChannel();
            }

            DefaultSetupOnEntering();

            if (NeedToDefaultSweepType())
            {
                this.SysCtrl.InformClientOfDisplayMessage("Switching to FrequencySweep when entering Factory RFCal.", DisplayInfoType.Notice);
                this.ChannelToUse.CurrentApplication.SweepType = SweepTypeEnum.FrequencySweep;
            }

            if (this.ChannelToUse.TransmisionReflection.AppConfigType != AppConfigType.FixedFrequencyWizard)
            {
                this.ChannelToUse.TransmisionReflection.AppConfigType = AppConfigType.FixedFrequencyWizard;
            }

            if (ChannelToUse.CurrentApplication.LinearFrequencySweep.PortPowerCollection.IsPowerSlopeOn)
            {
                ChannelToUse.CurrentApplication.LinearFrequencySweep.PortPowerCollection.IsPowerSlopeOn = false;
            }

            SetSystemMaxMinFreq();
            this.SysCtrl.ForceCommit(channelNumToUse);
            // Assigned to the field directly, not through the CalStarted setter, so the setter's
            // start branch does not run again.
            this.calStarted = true;

            this.SysCtrl.SystemState = SystemStateEnum.FactoryCalState;

            DefaultCalibrationSetup();
            ((RFCalibrator)(this.Calibrator)).SetActionNeeded(RFCalCalculationActionNeeded.StartCalProcess);
            ((Channel)(ChannelToUse)).ChannelState = ChannelStateEnum.Uninitialized;
        }


        /// <summary>
        /// Removal works with newly created delegates because delegate equality compares the target
        /// and the method; subscribe and unsubscribe calls must be paired to avoid double relaying.
        /// </summary>
        private void SubscribeToCalEvents(bool subscribe)
        {
            if (subscribe)
            {
                this.Calibrator.CompleteNeededMeasurementEvent += new EventHandler(Calibrator_CompleteNeededMeasurementEvent);
                this.Calibrator.CalMeasureTableEvent += new EventHandler<ThreeParamEventArgs<CalMeasurementEventArgs>>(Calibrator_CalMeasureTableEvent);
            }
            else
            {
                this.Calibrator.CompleteNeededMeasurementEvent -= new EventHandler(Calibrator_CompleteNeededMeasurementEvent);
                this.Calibrator.CalMeasureTableEvent -= new EventHandler<ThreeParamEventArgs<CalMeasurementEventArgs>>(Calibrator_CalMeasureTableEvent);
            }
        }

        /// <summary>
        /// Only e.ParamValue is forwarded; any other values in the three-parameter arguments are
        /// dropped.
        /// </summary>
        private void Calibrator_CalMeasureTableEvent(object sender, ThreeParamEventArgs<CalMeasurementEventArgs> e)
        {
            if (CalMeasureTableEvent != null)
            {
                CalMeasureTableEvent(this, new OneParamEventArg<CalMeasurementEventArgs>(e.ParamValue));
            }
        }

        private void Calibrator_CompleteNeededMeasurementEvent(object sender, EventArgs e)
        {
            // The cast expects the calibrator to raise ThreeParamEventArgs<bool>. Any other
            // argument type throws InvalidCastException inside this handler.
            ThreeParamEventArgs<bool> realEventArgs = (ThreeParamEventArgs<bool>)e;
            if (CompleteNeededMeasurementEvent != null)
            {
                CompleteNeededMeasurementEvent(this, new OneParamEventArg<bool>(realEventArgs.ParamValue));
            }
        }

        /// <summary>
        /// Setting the current value again does nothing. True runs the entry sequence, and false
        /// ends a running cal and recalls the last setup.
        /// </summary>
        public bool CalStarted
        {
            get
            {
                return this.calStarted;
            }

            internal set
            {
                try
                {
                    if (value != this.calStarted)
                    {
                        //Start cal
                        if (value)
                        {
                            // Both suppression flags are saved before being forced on. The done
                            // branch and the refused-state branch put the saved values back.
                            savedSuppressGCMsg = SysCtrl.DoNotSendGCSystemMsg;
                            SysCtrl.DoNotSendGCSystemMsg = true;

                            this.SysCtrl.InformClientOfDisplayMessage("Saving Setup and defaulting to appropriate value. Please Wait....", DisplayInfoType.Notice, true);
                            savedSuppressSystemMsg = this.SysCtrl.SuppressStatusMessage;
                            this.SysCtrl.SuppressStatusMessage = true;

                            // A channel left Uninitialized (as ConfigureSettingOnEntering leaves
                            // it) is set ready without raising an event. Its calibrator is aborted
                            // and channel 1 is serialized before the new cal is configured.
                            if (this.ChannelToUse.ChannelState == ChannelStateEnum.Uninitialized)
                            {
                                ((Channel)(this.ChannelToUse)).SetChannelStateWithoutEvent(ChannelStateEnum.ReadyToMeasure);
                                ((RFCalibrator)(this.ChannelToUse.TransmisionReflection.RFCalibrator)).AbortCal(false);
                                this.SysCtrl.SerializeSingleChannel(ChannelEnum.Channel1);
                            }


                            // Entry is allowed only from the sync state, or from the IF cal state
                            // when a customer IF cal is running, which is aborted first. Every
                            // other state throws VNAArgumentException.
                            SystemStateEnum sysState = SysCtrl.SystemState;
                            IFCal thisIfCal = (IFCal)(SysCtrl.Diagnostics.HardwareCal.IFCal);
                            if (sysState == SystemStateEnum.SyncState)
                            {
                                ConfigureSettingOnEntering();
                            }
                            else if (sysState == SystemStateEnum.IFCalState && thisIfCal.CalType == IFCalType.CustomerIFCal)
                            {
                                thisIfCal.AbortCal();
                                ConfigureSettingOnEntering();
                            }
                            else
                            {
                                // The message suppression flags were already changed above and are
                                // restored before this throw.
                                this.SysCtrl.SuppressStatusMessage = this.savedSuppressSystemMsg;
                                SysCtrl.DoNotSendGCSystemMsg = savedSuppressGCMsg;
                                throw new VNAArgumentException(ExceptionEnum.ExceptionOccurredInProtectedObject, "Not allow in current state.", "Not Allowed");
                            }
                        }
                        //Done Cal
                        else
                        {
                            // The order here is: restore the flags, clear calStarted, unsubscribe,
                            // return to the sync state, mark the channel ready, then recall the
                            // last setup.
                            if (this.calStarted)
                            {
                                //Restore back the setting to the original state
                                this.SysCtrl.SuppressStatusMessage = this.savedSuppressSystemMsg;
                                SysCtrl.DoNotSendGCSystemMsg = savedSuppressGCMsg;
                                this.calStarted = value;
                                this.SubscribeToCalEvents(false);

                                this.SysCtrl.SystemState = SystemStateEnum.SyncState;
                                ((Channel)(this.ChannelToUse)).ChannelState = ChannelStateEnum.ReadyToMeasure;
                                this.SysCtrl.RecallLastSetup();
                            }
                            else
                            {
                                throw new VNAArgumentException(ExceptionEnum.ExceptionOccurredInProtectedObject, "Invalid state", "Bad State");
                            }
                        }
                    }
                }
                catch (VNAArgumentException e)
                {
                    throw e;
                }
            }
        }

        public void StartCal()
        {
            this.CalStarted = true;
        }

        /// <summary>
        /// The calibrator handles completion before its coefficients are copied into this object's
        /// collection and saved. Only then is the cal ended, which also recalls the last setup.
        /// </summary>
        public void SetCalComplete()
        {
            ((RFCalibrator)(this.Calibrator)).HandleFactoryCalComplete();
            RFCalCoefficientCollection.CopyRFCalCollection(this.CoefficientsCollection,
                this.Calibrator.CoefficientsCollection);
            this.SaveCoefficients();
            this.CalStarted = false;
        }

        /// <summary>
        /// Returns false when CalInfo is null and otherwise reports CalInfo.CalExist.
        /// </summary>
        public bool CalExist
        {
            get
            {
                bool retCal = false;
                
                if (this.CalInfo != null)
                {
                    if (this.CalInfo.CalExist)
                    {
                        retCal = true;
                    }
                }
                return retCal;
            }
        }

        public bool ApplyCal
        {
            get { return this.applyCal; }
            // The event is raised on every set, even when the value does not change.
            set
            {
                this.applyCal = value;
                if (this.ApplyCalChangedEvent != null)
                {
                    this.ApplyCalChangedEvent(this, new OneParamEventArg<bool>(this.applyCal));
                }
            }
        }
        #endregion RF Cal

        #region Cal Coefficients Serialization

        internal void SaveCoefficients()
        {
        }

        internal static void CopyFilesIfNeeded(ISystemControl sysCtrl)
        {
        }

        internal void RecallCoefficients()
        {
        }

        /// <summary>
        /// Two-dimensional arrays of splines for magnitude and phase. They stay null until assigned
        /// through FC_SMag and FC_SPhase.
        /// </summary>
        private NaturalCubicSpline[,] fc_smag = null;
        private NaturalCubicSpline[,] fc_sphase = null;

        public NaturalCubicSpline[,] FC_SMag
        {
            get { return this.fc_smag; }
            set { this.fc_smag = value; }
        }

        public NaturalCubicSpline[,] FC_SPhase
        {
            get { return this.fc_sphase; }
            set { this.fc_sphase = value; }
        }

        /// <summary>
        /// Values of SuppressStatusMessage and DoNotSendGCSystemMsg saved when the cal starts, and
        /// written back when it ends or entry is refused.
        /// </summary>
        private bool savedSuppressSystemMsg = false;
        private bool savedSuppressGCMsg = false;

        /// <summary>
        /// Passes the call on to the current coefficient collection, so it reflects whatever
        /// collection was last assigned.
        /// </summary>
        public IHardwareCalStatus CalInfo
        {
            get { return this.CoefficientsCollection.CalInfo; }
        }
        #endregion Cal Coefficients Serialization

    }
}
