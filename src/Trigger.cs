/*
 * Holds the system-wide measurement trigger settings (mode, per-mode trigger types, delay, edge
 * polarity, handshake and, when the model is VNAN1 or VNAN13, a backplane line) and pushes changes
 * to the measurement engine. A property setter that sees a new value stores it and raises its
 * change event. When the change matters for the current mode, it also sets the DSPSystemMeasConfig
 * action flag and calls SettingChanges on the shared SystemControl's action class. The TriggerMode
 * setter enforces calibration and troubleshooting rules, and on entering EXTERNAL with handshake
 * on it turns off external-source fast trigger on every channel. Settings are carried over through
 * ISerializable, InitializeFromClone and SetToDefault, while BackupTriggerModeIfNeeded and
 * RestoreTriggerModeIfNeeded bracket calibrations by forcing INTERNAL and later putting the saved
 * mode back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


using ObneTec;
namespace VallaLio.Impl
{
    [Serializable()]
    class Trigger : MTObjectsWithSystemControl, ObneTec.ITrigger, ISerializable
    {
        /// <summary>
        /// Property setters raise these with the value stored after the change. The TriggerMode
        /// setter is an exception: it raises its event on every assignment, even one that changes
        /// nothing or throws.
        /// </summary>
        public event EventHandler<OneParamEventArg<MTEnum.TriggerMode>> TriggerModeChangeEvent;
        public event EventHandler<OneParamEventArg<MTEnum.TriggerType>> ManualTriggerTypeChangeEvent;
        public event EventHandler<OneParamEventArg<MTEnum.TriggerType>> ExternalTriggerTypeChangeEvent;
        public event EventHandler<OneParamEventArg<MTEnum.TriggerType>> GPIBTriggerTypeChangeEvent;
        public event EventHandler<OneParamEventArg<float>> TriggerDelayChangeEvent;
        public event EventHandler<OneParamEventArg<bool>> TriggerHandshakeChangeEvent;
        public event EventHandler<OneParamEventArg<bool>> TriggerPostiveEdgeChangeEvent;
        public event EventHandler<OneParamEventArg<MTEnum.DisplayInfoType>> GPIBTriggerTooFastEvent;
        public event EventHandler<OneParamEventArg<MTEnum.BackPlaneTriggerLines>> BackPlaneSelectionEvent;

        public event EventHandler<OneParamEventArg<MTEnum.BackPlaneTriggerLines>> StartSweepTriggerLocationChanged;
        public event EventHandler<OneParamEventArg<MTEnum.BackPlaneTriggerLines>> StartStepTriggerLocationChanged;
        public event EventHandler<OneParamEventArg<MTEnum.BackPlaneTriggerLines>> ReadyforStartTriggerLocationChanged;
        public event EventHandler<OneParamEventArg<MTEnum.BackPlaneTriggerLines>> ReadyforStepSweepTriggerLocationChanged;
        public event EventHandler<OneParamEventArg<MTEnum.BackPlaneTriggerLines>> EndofSweepTriggerLocationChanged;
        public event EventHandler<OneParamEventArg<MTEnum.BackPlaneTriggerLines>> EndofStepTriggerLocationChanged;

        public event EventHandler<OneParamEventArg<MTEnum.TriggerPXILineType>> StartSweepTriggerLineTypeChanged;
        public event EventHandler<OneParamEventArg<MTEnum.TriggerPXILineType>> StartStepTriggerLineTypeChanged;
        public event EventHandler<OneParamEventArg<MTEnum.TriggerPXILineType>> ReadyforStartTriggerLineTypeChanged;
        public event EventHandler<OneParamEventArg<MTEnum.TriggerPXILineType>> ReadyforStepSweepTriggerLineTypeChanged;
        public event EventHandler<OneParamEventArg<MTEnum.TriggerPXILineType>> EndofSweepTriggerLineTypeChanged;
        public event EventHandler<OneParamEventArg<MTEnum.TriggerPXILineType>> EndofStepTriggerLineTypeChanged;
        public event EventHandler<TwoParamEventArgs<bool, MTEnum.Triggers>> HardwareCommitStatus;


        /// <summary>
        /// When on while the mode is EXTERNAL, channel external-source fast trigger is kept off by
        /// CheckAndSetChannelExtSrcFastTriggerToDisable.
        /// </summary>
        private bool isTriggerHandshakeOn;

        /// <summary>
        /// Stored only after validateTriggerDelay has rounded it and clamped it to the range
        /// minTriggerDelay..maxTriggerDelay, except when restored by deserialization or
        /// InitializeFromClone, which bypass the setter.
        /// </summary>
        private float delay;
        
        /// <summary>
        /// Lower clamp for the delay; nothing in this class assigns it, so it keeps its default of
        /// zero.
        /// </summary>
        private float minTriggerDelay;

        /// <summary>
        /// Mode saved by BackupTriggerModeIfNeeded so RestoreTriggerModeIfNeeded can reinstate it
        /// after a calibration; it is neither serialized nor cloned.
        /// </summary>
        private MTEnum.TriggerMode tempTriggerMode = MTEnum.TriggerMode.INTERNAL;
        /// <summary>
        /// Set only when a backup actually switched the mode, so a restore without a prior backup
        /// does nothing.
        /// </summary>
        private bool restoreTriggerModeNeeded;

        private MTEnum.TriggerMode TempTriggerMode
        {
            get { return tempTriggerMode; }
            set { tempTriggerMode = value; }
        }

        private bool RestoreTriggerModeNeeded
        {
            get { return restoreTriggerModeNeeded; }
            set { restoreTriggerModeNeeded = value; }
        }

      
        /// <summary>
        /// Returned as-is by BackPlaneTriggers; this class never fills it, so the getter yields
        /// whatever this field holds.
        /// </summary>
        private IDictionary<ObneTec.MTEnum.BackPlaneTriggerLines, IBackPlaneTriggers> backPlaneTrigger; 
       
        private MTEnum.TriggerType manualType = MTEnum.TriggerType.OFF;
        private MTEnum.TriggerType externalType = MTEnum.TriggerType.OFF;
        private MTEnum.TriggerType gpibType = MTEnum.TriggerType.OFF;

        private MTEnum.TriggerMode mode = MTEnum.TriggerMode.INTERNAL;

        /// <summary>
        /// Upper clamp for the delay; a request of 12.5 is stored as 10.
        /// </summary>
        float maxTriggerDelay = 10.0f;
        /// <summary>
        /// Number of decimal places kept when rounding a requested delay.
        /// </summary>
        int triggerDelayResolution = 9;
        bool triggerPostiveEdge=true;

        /// <summary>
        /// Persisted, cloned and reset only when the model is VNAN1 or VNAN13.
        /// </summary>
        private MTEnum.BackPlaneTriggerLines backplaneTriggerLineSelect;

        public Trigger(SystemControl sysControl)
            : base(sysControl)
        {
            // Relays the display utility's too-fast notices to the client, prefixed with the
            // current trigger source.
            SysCtrl.DisplayInfoUtil.TriggerTooFastEvent += new EventHandler<OneParamEventArg<MTEnum.DisplayInfoType>>(DisplayInfoUtil_TriggerTooFastEvent);
            if(SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.VNAN1 || SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.VNAN13)
            {
                this.backPlaneTrigger = null;
            }
        }

        private void DisplayInfoUtil_TriggerTooFastEvent(object sender, OneParamEventArg<MTEnum.DisplayInfoType> e)
        {
            // The display type passed to the client comes from the incoming event, not from the
            // mode.
            SysCtrl.InformClientOfDisplayMessage(configTriggerTooFastMessage(), e.Arg1);
        }

        /// <summary>
        /// Builds the message from the mode at the moment of the notice: EXTERNAL gives "External
        /// trigger too fast", while INTERNAL and any mode without a case give the bare text.
        /// </summary>
        private String configTriggerTooFastMessage()
        {
            String sourceStr = "trigger too fast";

            switch (TriggerMode)
            {
                case MTEnum.TriggerMode.EXTERNAL:
                    sourceStr = "External " + sourceStr;
                    break;
                case MTEnum.TriggerMode.GPIB:
                    sourceStr = "GPIB " + sourceStr;
                    // Building the GPIB message also raises GPIBTriggerTooFastEvent, always with
                    // EXTERNAL_TOO_FAST, whatever type the original notice carried.
                    if (this.GPIBTriggerTooFastEvent != null)
                    {
                        GPIBTriggerTooFastEvent(this, new OneParamEventArg<MTEnum.DisplayInfoType>(MTEnum.DisplayInfoType.EXTERNAL_TOO_FAST));
                    }
                    break;
                case MTEnum.TriggerMode.MANUAL:
                    sourceStr = "Manual " + sourceStr;
                    break;
            }
            return sourceStr;
        }

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected Trigger(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The keys read here must match those written in GetObjectData. Field initializers
            // still run for this constructor, so maxTriggerDelay, the resolution and the backup
            // state start at their declared values.
            try
            {
                manualType = (MTEnum.TriggerType)info.GetValue("ManualTriggerType", typeof(MTEnum.TriggerType));
                externalType = (MTEnum.TriggerType)info.GetValue("ExternalTriggerType", typeof(MTEnum.TriggerType));
                gpibType = (MTEnum.TriggerType)info.GetValue("GPIBTriggerType", typeof(MTEnum.TriggerType));
                mode = (MTEnum.TriggerMode)info.GetValue("TriggerMode", typeof(MTEnum.TriggerMode));

                // restore the trigger delay
                delay = (float)info.GetValue("TriggerDelay", typeof(float));
                triggerPostiveEdge = info.GetBoolean("TriggerPostiveEdge");
                isTriggerHandshakeOn = info.GetBoolean("IsTriggerHandshakeOn");
               
                // The backplane entry is read only for the two models that write it; if it is
                // absent or unreadable, the exception is swallowed and the field keeps its
                // default.
                try
                {
                    if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VNAN1 || SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VNAN13)
                    {
                        backplaneTriggerLineSelect = (MTEnum.BackPlaneTriggerLines)info.GetValue("BackPlaneLineSelection", typeof(MTEnum.BackPlaneTriggerLines));
                    }

                }
                catch (Exception)
                {
                }
            }
            catch (Exception exc)
            {
                // Any other read failure is logged and rethrown, so a Trigger is never built from
                // partial data.
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of Trigger.", exc);
                throw exc;
            }
        }


        /// <summary>
        /// Serialization method.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Any exception during writing is swallowed, so the stream may hold only the entries
            // added before the failure.
            try
            {
                base.GetObjectData(info, context);  // serialize base members before ours
                info.AddValue("TriggerMode", mode);
                info.AddValue("ManualTriggerType", manualType);
                info.AddValue("ExternalTriggerType", externalType);
                info.AddValue("GPIBTriggerType", gpibType);
                info.AddValue("TriggerDelay", delay);
                info.AddValue("TriggerPostiveEdge", triggerPostiveEdge);
                info.AddValue("IsTriggerHandshakeOn", isTriggerHandshakeOn);
                try
                {
                    // Must use the same model test as the deserialization constructor, or the
                    // backplane entry would be written but never read, or looked for and missing.
                    if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VNAN1 || SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VNAN13)
                    {
                        info.AddValue("BackPlaneLineSelection", backplaneTriggerLineSelect);
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies fields directly rather than through the setters. As a result there is no delay
        /// validation, no DSP flag, no calibration or troubleshooting check, and only the mode
        /// change event is raised.
        /// </summary>
        public void InitializeFromClone(ITrigger clone)
        {
            mode = clone.TriggerMode;
            if (TriggerModeChangeEvent != null)
            {
                // Raised before the remaining fields are copied, so handlers still see the old
                // types, delay, edge and handshake.
                TriggerModeChangeEvent(this, new OneParamEventArg<MTEnum.TriggerMode>(mode));
            }
            manualType = clone.ManualTriggerType;
            externalType = clone.ExternalTriggerType;
            gpibType = clone.GPIBTriggerType;
            delay = clone.TriggerDelay;
            triggerPostiveEdge = clone.TriggerPostiveEdge;
            isTriggerHandshakeOn = clone.IsTriggerHandshakeOn;
            if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VNAN1 || SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VNAN13)
            {
                backplaneTriggerLineSelect = clone.BackplaneLineSelection;
            }
        }

        /// <summary>
        /// Goes through the public setters, so each changed value raises its event. Because
        /// TriggerMode is set to INTERNAL first, the later type setters find no matching mode and
        /// do not set the DSP flag.
        /// </summary>
        public void SetToDefault()
        {
            // Setting INTERNAL never hits the throwing branches of the TriggerMode setter, which
            // reject only MANUAL during calibration and non-INTERNAL during troubleshooting.
            this.TriggerMode = MTEnum.TriggerMode.INTERNAL;
            this.ManualTriggerType = MTEnum.TriggerType.OFF;
            this.ExternalTriggerType = MTEnum.TriggerType.OFF;
            this.GPIBTriggerType = MTEnum.TriggerType.OFF;
            // Routed through validateTriggerDelay, so zero is clamped to at least minTriggerDelay.
            this.TriggerDelay = 0;
            this.TriggerPostiveEdge = true;
            this.IsTriggerHandshakeOn = false;
            if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VNAN1 || SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VNAN13)
            {
                this.BackplaneLineSelection = ObneTec.MTEnum.BackPlaneTriggerLines.Off;
            }
        }

		/// <summary>
		/// Returns true only when handshake is on and at least one channel has external-source fast
		/// trigger enabled. The loop stops at the first such channel; with handshake off, channels
		/// are not examined at all.
		/// </summary>
		private bool AnyChannelHasExtSrcFastTrigger()
		{
			bool needToInformClient = false;
			if (IsTriggerHandshakeOn)
			{
				foreach (IChannel iChannel in SysCtrl.ChannelCollection)
				{
					if (iChannel.ExternalSrcControl.IsFastTriggerMode)
					{
						needToInformClient = true;
						break;
					}
				}
			}
			return needToInformClient;
		}

        /// <summary>
        /// Acts only when the mode is EXTERNAL and handshake is on. Every channel with fast trigger
        /// on has it switched off and its current application committed one channel at a time, and
        /// the client gets a single message however many channels changed.
        /// </summary>
        private void CheckAndSetChannelExtSrcFastTriggerToDisable()
        {
            bool needToInformClient = false;
            // Reads TriggerMode, so the TriggerMode setter must store the new mode before calling
            // this, or entering EXTERNAL would skip the check.
            if (TriggerMode == MTEnum.TriggerMode.EXTERNAL && IsTriggerHandshakeOn)
            {
                foreach (IChannel iChannel in SysCtrl.ChannelCollection)
                {
                    if (iChannel.ExternalSrcControl.IsFastTriggerMode)
                    {
                        iChannel.ExternalSrcControl.IsFastTriggerMode = false;
                        needToInformClient = true;
                        iChannel.CurrentApplication.Commit();
                    }
                }
            }

            if (needToInformClient)
            {
                SysCtrl.InformClientOfDisplayMessage("Turning off Ext. Src Fast Trigger for all channels.", MTEnum.DisplayInfoType.INFO);
            }
        }
        
        public MTEnum.TriggerMode TriggerMode
        {
            get
            {
                return mode;
            }
            set
            {
                // setvalue starts as the current mode. Anything that throws before it is
                // reassigned therefore leaves the mode unchanged when the finally block runs.
                ObneTec.MTEnum.TriggerMode setvalue = mode;
                try
                {
                    if (mode != value)
                    {

                        // Example: outside troubleshooting, with a channel in RF calibration and a
                        // request for MANUAL, the setter throws, setvalue stays at the old mode,
                        // nothing changes, and the change event still fires with the old mode.
                        if (!SysCtrl.IsInTroubleshootingState)
                        {
                            if (SysCtrl.AnyChannelInRFCalState())
                            {
                                if (value == MTEnum.TriggerMode.MANUAL)
                                {
                                    throw new ObneTec.VNAException.VNASystemException(ObneTec.VNAException.ExceptionEnum.TRIGGER_CONFIGURATION_ERROR, "Not allow to change to Manual while in RFCalState.", "Not allowed.");
                                }
                                else
                                {
                                    setvalue = value;
                                }
                            }
                            else if (SysCtrl.AnyChannelInRcvrCalState())
                            {
                                if (value == MTEnum.TriggerMode.MANUAL)
                                {
                                    throw new ObneTec.VNAException.VNASystemException(ObneTec.VNAException.ExceptionEnum.TRIGGER_CONFIGURATION_ERROR, "Not allow to change to Manual during rcvr cal.", "Not allowed.");
                                }
                                else
                                {
                                    setvalue = value;
                                }
                            }
                            else
                            {
                                setvalue = value;
                            }
                        }
                        else
                        {
                            // In troubleshooting, setvalue is forced to INTERNAL before the check.
                            // A request for EXTERNAL therefore throws, yet the finally block still
                            // switches the mode to INTERNAL and raises the events.
                            setvalue = ObneTec.MTEnum.TriggerMode.INTERNAL;
                            if (value != ObneTec.MTEnum.TriggerMode.INTERNAL)
                            {
                                throw new ObneTec.VNAException.VNASystemException(ObneTec.VNAException.ExceptionEnum.TRIGGER_CONFIGURATION_ERROR, "Only Internal Trigger is allowed in Troubleshooting.", "Not allowed.");
                            }
                        }
                    }
                }
                catch (VNAException.VNASystemException vnaSysExp)
                {
                    // VNA system exceptions reach the caller; any other exception is only logged,
                    // and the finally block applies whatever setvalue holds.
                    throw vnaSysExp;
                }
                catch (Exception exc)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in trying to change triggerMode.", exc);
                }
                finally
                {
                    // The DSP flag and SettingChanges happen only when the stored mode really
                    // changes, while the change event below fires on every assignment.
                    if (mode != setvalue)
                    {
                        mode = setvalue;
                        if (mode == ObneTec.MTEnum.TriggerMode.EXTERNAL)
                        {
                            CheckAndSetChannelExtSrcFastTriggerToDisable();
                        }
                        SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSystemMeasConfig);
                        SysCtrl.ActionClass.SettingChanges();
                    }

                    if (this.TriggerModeChangeEvent != null)
                    {
                        TriggerModeChangeEvent(this, new OneParamEventArg<MTEnum.TriggerMode>(mode));
                    }
                }
            }
        }

        /// <summary>
        /// The DSP flag is set only when the mode is MANUAL, since the manual type is used in that
        /// mode; the change event fires whatever the mode.
        /// </summary>
        public MTEnum.TriggerType ManualTriggerType
        {
            get
            {
                return manualType;
            }
            set
            {
                if (manualType != value)
                {
                    manualType = value;
                    if (this.ManualTriggerTypeChangeEvent != null)
                    {
                        ManualTriggerTypeChangeEvent(this, new OneParamEventArg<MTEnum.TriggerType>(manualType));
                    }
                    if (TriggerMode == MTEnum.TriggerMode.MANUAL)
                    {
                        SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSystemMeasConfig);
                        SysCtrl.ActionClass.SettingChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as ManualTriggerType, with the DSP flag set only when the mode is EXTERNAL.
        /// </summary>
        public MTEnum.TriggerType ExternalTriggerType
        {
            get
            {
                return externalType;
            }
            set
            {
                if (externalType != value)
                {
                    externalType = value;
                    if (this.ExternalTriggerTypeChangeEvent != null)
                    {
                        ExternalTriggerTypeChangeEvent(this, new OneParamEventArg<MTEnum.TriggerType>(externalType));
                    }
                    if (TriggerMode == MTEnum.TriggerMode.EXTERNAL)
                    {
                        SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSystemMeasConfig);
                        SysCtrl.ActionClass.SettingChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as ManualTriggerType, with the DSP flag set only when the mode is GPIB.
        /// </summary>
        public MTEnum.TriggerType GPIBTriggerType
        {
            get
            {
                return gpibType;
            }
            set
            {
                if (gpibType != value)
                {
                    gpibType = value;
                    if (this.GPIBTriggerTypeChangeEvent != null)
                    {
                        GPIBTriggerTypeChangeEvent(this, new OneParamEventArg<MTEnum.TriggerType>(gpibType));
                    }
                    if (TriggerMode == MTEnum.TriggerMode.GPIB)
                    {
                        SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSystemMeasConfig);
                        SysCtrl.ActionClass.SettingChanges();
                    }
                }
            }
        }

        public float TriggerDelay
        {
            get
            {
                return delay;
            }
            set
            {
                // Compares the raw request, not the validated one. With the delay already at 10, a
                // request of 15 still passes this test, is clamped back to 10, and raises the
                // event with an unchanged value.
                if (delay != value)
                {
                    delay = validateTriggerDelay(value);
                    if (this.TriggerDelayChangeEvent != null)
                    {
                        TriggerDelayChangeEvent(this, new OneParamEventArg<float>(delay));
                    }
                    // The DSP flag is set only in EXTERNAL mode, so delay changes in other modes
                    // reach the hardware only with a later configuration push.
                    if (TriggerMode == MTEnum.TriggerMode.EXTERNAL)
                    {
                        SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSystemMeasConfig);
                        SysCtrl.ActionClass.SettingChanges();
                    }
                }
            }
        }

        public bool IsTriggerHandshakeOn
        {
            get
            {
                return isTriggerHandshakeOn;
            }
            set
            {
                // Setting the same value does nothing, not even raising the event.
                if (isTriggerHandshakeOn != value)
                {
                    isTriggerHandshakeOn = value;
                    //if fire off event if different.
                    if (this.TriggerHandshakeChangeEvent != null)
                    {
                        TriggerHandshakeChangeEvent(this, new OneParamEventArg<bool>(isTriggerHandshakeOn));
                    }
                    //if trigger type is external, signal DSP to turn on the correct setting flag.
                    if (TriggerMode == MTEnum.TriggerMode.EXTERNAL)
                    {
                        SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSystemMeasConfig);
                        SysCtrl.ActionClass.SettingChanges();
                        //if turning on hand shaking, we want to make sure no ext source turns using Fasttrigger hand shake
                        if (isTriggerHandshakeOn)
                        {
                            CheckAndSetChannelExtSrcFastTriggerToDisable();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Unlike the other per-mode settings, edge polarity sets the DSP flag in both EXTERNAL and
        /// BUS modes.
        /// </summary>
        public bool TriggerPostiveEdge
        {
            get
            {
                return triggerPostiveEdge;
            }
            set
            {
                if (triggerPostiveEdge != value)
                {
                    triggerPostiveEdge = value;
                    //if fire off event if different.
                    if (this.TriggerPostiveEdgeChangeEvent != null)
                    {
                        TriggerPostiveEdgeChangeEvent(this, new OneParamEventArg<bool>(triggerPostiveEdge));
                    }
                    //if trigger type is external or bus, signal DSP to turn on the correct setting flag.
                    if (TriggerMode == MTEnum.TriggerMode.EXTERNAL || TriggerMode == MTEnum.TriggerMode.BUS)
                    {
                        SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSystemMeasConfig);
                        SysCtrl.ActionClass.SettingChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Since trigger mode operate on system level, there is really no need for the start trigger function have an notion of channel
        /// number.  All channel trigger state will handle itself.
        /// </summary>
        public void StartTrigger()
        {
            /// add start sweep flag.
            SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendTriggerSweep);
            ///set DSPSettingChange flag.
            SysCtrl.ActionClass.SettingChanges();
        }
      

        #region Properties that is non-shared amongs Trigger instances.

        /// <summary>
        /// Rounds to triggerDelayResolution decimal places as a double, narrows to float, then
        /// clamps. For example, 0.0000000014 rounds to 0.000000001 and is returned as is, 12.5
        /// returns 10, and -1 returns minTriggerDelay.
        /// </summary>
        float validateTriggerDelay(float delay)
        {
            double temp = Math.Round((double)delay, triggerDelayResolution);
            delay = (float)temp;
            if (delay > maxTriggerDelay)
            {
                return maxTriggerDelay;
            }
            else if (delay < minTriggerDelay)
            {
                return minTriggerDelay;
            }
            else
            {
                return delay;
            }
        }
        #endregion


        /// <summary>
        /// called at the beginning of rfcal and receiver cal.
        /// </summary>
        public void BackupTriggerModeIfNeeded()
        {
            // Switching to INTERNAL goes through the TriggerMode setter, so it raises the change
            // event and, because the mode really changes, the DSP flag.
            if (this.TriggerMode != ObneTec.MTEnum.TriggerMode.INTERNAL)
            {
                // Already-INTERNAL modes are not saved, so the restore flag stays as it was.
                TempTriggerMode = TriggerMode;
                RestoreTriggerModeNeeded = true;
                TriggerMode = ObneTec.MTEnum.TriggerMode.INTERNAL;
            }
        }

        /// <summary>
        /// called at the end of rfcal and receiver cal.
        /// </summary>
        public void RestoreTriggerModeIfNeeded()
        {
            // The flag is cleared only after the assignment returns. If the setter throws, for
            // example when restoring MANUAL while a channel is still in RF calibration, the flag
            // stays set and a later call tries again.
            if (RestoreTriggerModeNeeded && TempTriggerMode != MTEnum.TriggerMode.INTERNAL)
            {
                TriggerMode = TempTriggerMode;
                restoreTriggerModeNeeded = false;
            }
        }
        /// <summary>
        /// checkRFState == true: we want to check if we are in RfCalState to determine if we need to do
        ///                       the setting.
        /// checkRFState == false: we just want to change to internal.
        /// </summary>
        /// <param name="checkRFState"></param>
        internal void CheckIfNeedToSetToInternal(bool checkRFState)
        {
            // Only MANUAL mode is ever changed here; every other mode is left as it is.
            if (this.TriggerMode == MTEnum.TriggerMode.MANUAL)
            {
                if (checkRFState)
                {
                    // With checkRFState true, the switch happens only while some channel is in RF
                    // calibration, and the client is told before the mode changes.
                    if (SysCtrl.AnyChannelInRFCalState())
                    {
                        SysCtrl.InformClientOfDisplayMessage("Changing trigger mode to Internal in RFCalState.", MTEnum.DisplayInfoType.INFO);
                        TriggerMode = ObneTec.MTEnum.TriggerMode.INTERNAL;
                    }
                }
                else
                {
                    SysCtrl.InformClientOfDisplayMessage("Changing trigger mode to Internal.", MTEnum.DisplayInfoType.INFO);
                    TriggerMode = ObneTec.MTEnum.TriggerMode.INTERNAL;
                }
            }
        }
  
        #region Vesuvius-specific methods and properties

        /// <summary>
        /// Returns false without reading its arguments or changing triggerAssignment.
        /// </summary>
        public  bool ValidateTriggerAssignmentandAddifSuccessful(MTEnum.TriggerLocationLineType locationLineType, ref TriggerAssignment triggerAssignment)
        {
            return false;
        }

        /// <summary>
        /// These setters and the configuration push have empty bodies, so calling them has no
        /// effect on trigger state or hardware.
        /// </summary>
        public void SetInputImmediate(MTEnum.Triggers trigger)
        {

        }
        public void SetOutputNotExported(MTEnum.Triggers trigger)
        {

        }
        public void SetAllInputsImmediate()
        {

        }

        public void SetAllOutputsNotExported()
        {

        }
        public void SendTriggeringConfigurationtoHardware()
        {

        }
        /// <summary>
        /// Returns false without examining any configuration.
        /// </summary>
        public bool ValidateTriggerConfigurationbeforeHardwareCommit()
        {
            return false;
        }

        /// <summary>
        /// Exposes the backPlaneTrigger field directly, so callers get the same dictionary object
        /// and no copy.
        /// </summary>
        public IDictionary<MTEnum.BackPlaneTriggerLines, IBackPlaneTriggers> BackPlaneTriggers
        {
            get { return this.backPlaneTrigger; }
        }

        /// <summary>
        /// The getter returns null and the setter always throws, so callers must not depend on a
        /// trigger assignment collection from this class.
        /// </summary>
        public IDictionary<MTEnum.Triggers, TriggerAssignment> TriggerAssignmentCollection
        {
            get
            {
                return null;
            }
            set
            {
                throw new Exception("Not applicable in the Vesuvius mode");
            }
        }

        /// <summary>
        /// Unlike the other setters, this one sets the DSP flag for any change, whatever the mode
        /// or model.
        /// </summary>
        public MTEnum.BackPlaneTriggerLines BackplaneLineSelection
        {
            get { return this.backplaneTriggerLineSelect; }
            set 
            {
                // Exceptions from the action class are logged and not rethrown. By that point the
                // new value has already been stored.
                try
                {
                    if (this.backplaneTriggerLineSelect != value)
                    {
                        this.backplaneTriggerLineSelect = value;

                        SysCtrl.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSystemMeasConfig);
                        SysCtrl.ActionClass.SettingChanges();
                    }
                }
                catch (Exception exp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception occurs in BackPlaneSelection.", exp);
                }
                finally
                {
                    // Runs in finally, so the selection event fires on every assignment, including
                    // unchanged values and failed DSP updates, and always carries the stored
                    // value.
                    if (BackPlaneSelectionEvent != null)
                    {
                        BackPlaneSelectionEvent(this, new OneParamEventArg<MTEnum.BackPlaneTriggerLines>(this.backplaneTriggerLineSelect));
                    }
                }
            }
        }
        #endregion
    }
}
