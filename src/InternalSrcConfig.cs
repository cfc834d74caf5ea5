/*
 * Keeps each channel's settings for the internal sources (active, auto/manual, flatness cal) and
 * the system-wide list of internal source objects, and turns changes into DSP action flags and
 * events. An InternalSrcChanConfig holds one source's state for one channel and reports changes
 * through its parent InternalSrcChanConfigCollection, which sets flags on the channel's
 * ActionClass, calls SettingChanges and raises the matching event. That parent link is how a
 * config reaches SysCtrl and ActionClass, so it must be assigned before the setters and validators
 * run. InternalSrcCollection indexes the IInternalSrc objects by IntSrcEnum and queries their
 * info, stopping DSP channel 1 around the query and starting it again when asked. All three
 * classes serialize through ISerializable with named keys.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using VallaLio.Impl.ActionClass;
using System.Runtime.Serialization;
using ObneTec.MTEnum;
using ObneTec.VNAException;
using ObneTec.Sweep;

namespace VallaLio.Impl
{
    /// <summary>
    /// Settings of one internal source (srcNum) within one channel. Reads of system state and all
    /// notifications go through Parent, so a config made with the one-argument constructor or by
    /// deserialization needs Parent set before use.
    /// </summary>
    [Serializable]
    class InternalSrcChanConfig : IInternalSrcChanConfig, ISerializable
    {

        #region ISerializable Members

        /// <summary>
        /// Null after the one-argument constructor or deserialization. The setters' finally blocks
        /// test it, but IsActive, the validators, WorkingChan and SrcInfo dereference it directly.
        /// </summary>
        private IIInternalSrcChanConfigCollection parent;
        internal IIInternalSrcChanConfigCollection Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public InternalSrcChanConfig(IntSrcEnum srcNum, IIInternalSrcChanConfigCollection parent)
        {
            this.srcNum = srcNum;
            this.parent = parent;
        }

        public InternalSrcChanConfig(IntSrcEnum srcNum)
        {
            this.srcNum = srcNum;
        }

        /// <summary>
        /// Restores srcNum, isActive, flatnessCalActive and isAuto, but not the parent link. IsAuto
        /// has its own try, so a stream without that key still loads and isAuto keeps its field
        /// default of true. Any other failure is logged and rethrown.
        /// </summary>
        private InternalSrcChanConfig(SerializationInfo info, StreamingContext context)
        {
            try
            {
                srcNum = (IntSrcEnum)info.GetValue(
                    "SrcNum",
                    typeof(IntSrcEnum));

                isActive = info.GetBoolean("IsActive");
                flatnessCalActive = info.GetBoolean("FlatnessCalActive");
                try
                {
                    isAuto = info.GetBoolean("IsAuto");
                }
                catch (Exception e) { }

            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of InternalSrcChanConfig", ee);
                throw ee;
            }
        }
        /// <summary>
        /// Writes the same four keys the deserializing constructor reads. A failure is logged but
        /// not rethrown, so the stream can end up missing the keys after the failing one.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {

            try
            {
                info.AddValue("SrcNum", srcNum);
                info.AddValue("IsActive", isActive);
                info.AddValue("FlatnessCalActive", flatnessCalActive);
                info.AddValue("IsAuto", isAuto);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of InternalSrcChanConfig.", e);
            }
        }

        /// <summary>
        /// Copies the state through the public setters, so each step raises its event and runs its
        /// checks. The order matters: IsAuto overwrites isActive, so it runs first and IsActive
        /// then takes the clone's value.
        /// </summary>
        internal void InitializeFromClone(IInternalSrcChanConfig clone)
        {
            try
            {
                this.IsAuto = clone.IsAuto;
                this.IsActive = clone.IsActive;
                // A VNAArgumentException from any of these setters quietly ends the copy:
                // properties after the failing one keep their current values and the caller sees
                // no error. Other exceptions are logged and rethrown.
                this.FlatnessCalActive = clone.FlatnessCalActive;
            }
            catch (VNAArgumentException gg) { }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in trying to InitializeFromClone in InternalSrcChanConfig.", ee);
                throw(ee);
            }
        }

        /// <summary>
        /// IsActive goes first and raises its event with the value false. IsAuto = true then clears
        /// isActive again if it was manual. flatnessCalActive is written to the field directly, so
        /// no flatness check runs and no flatness event is sent.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                this.IsActive = false;
                this.IsAuto = true;
                this.flatnessCalActive = false;
            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in trying to SettoDefault in InternalSrcChanConfig.", ee);
                throw(ee);
            }
        }

        #endregion

        /// <summary>
        /// Starts as auto. The IsAuto setter keeps auto and active opposite when it changes: auto
        /// means not active, manual means active.
        /// </summary>
        private bool isAuto = true;

        private IntSrcEnum srcNum;
        public IntSrcEnum SrcNum
        {
            get { return srcNum; }
            set { srcNum = value; }
        }

        private bool flatnessCalActive;
        public bool FlatnessCalActive
        {
            get { return flatnessCalActive; }
            set 
            {
                try
                {
                    if (value != flatnessCalActive)
                    {
                        if (value)
                        {
                            throw new VNAArgumentException(ExceptionEnum.VNAArgumentException,
                                "Src is not turned on.", "Not Available");
                        }

                        if (value && !Parent.SysCtrl.InternalSrcs[srcNum].SrcPowerConfig.FlatnessCalExist())
                        {
                            throw new VNAArgumentException(ExceptionEnum.VNAArgumentException,
                                "Src does not have flatness cal.", "Not Available");
                        }

                        flatnessCalActive = value;
                    }


                }
                catch (VNAArgumentException ee)
                {
                    throw ee;
                }
                finally
                {
                    // Runs on every set, even with no change or after a throw, and reports the
                    // field's current value. informDSP is false, so only
                    // FlatnessCalActiveModeChangedEvent fires and no DSP action flag is set.
                    if (Parent != null)
                    {
                        Parent.SendFlatnessCalActiveModeChangedEvent(srcNum, flatnessCalActive, 
                            false, VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPFreqListConfig);
                    }
                }
            }
        }

        /// <summary>
        /// The channel picked by ActionClass.ChannelNumber. It is null when the system has no
        /// channel collection or the parent has no ActionClass, and both validators skip their
        /// checks in that case.
        /// </summary>
        private IChannel WorkingChan
        {
            get
            {
                if (Parent.SysCtrl.ChannelCollection == null) return null;
                if (Parent.ActionClass == null) return null;

                return Parent.SysCtrl.ChannelCollection[(int)Parent.ActionClass.ChannelNumber];
            }

        }

        bool isActive;
        /// <summary>
        /// The result is the outcome of validation. Turning on outside initialization first
        /// refreshes the source info from the DSP. Then ValidatePoints and, if that passed,
        /// ValidateRange can veto, and isActive ends equal to modified. Turning off is accepted
        /// without checks.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                bool modified = false;
                try
                {
                    if (value != isActive)
                    {
                        // During the initialization phase the DSP query is skipped and the value
                        // is taken as given, including true.
                        if (value && !Parent.SysCtrl.InitializationPhase)
                        {
                            SrcInfo.QueryIntSrcInfo();
                            modified = true;
                            isActive = true;
                        }
                        else
                        {
                            modified = true;
                            isActive = value;
                        }

                        // Example: a source allows 2001 points and the frequency sweep has 4001.
                        // ValidatePoints returns false, isActive drops back to false and
                        // ValidateRange is skipped, so modified stays false for the event below.
                        if (isActive)
                        {
                            modified = ValidatePoints(modified);
                            if (modified)
                            {
                                isActive = true;
                            }
                            else
                            {
                                isActive = false;
                            }
                        }

                        // Only reached if the points check passed. A failed range check turns the
                        // source back off and leaves modified false.
                        if(isActive)
                        {
                        modified = ValidateRange(modified);
                        if (modified)
                        {
                                isActive = true;
                        }
                        else
                        {
                                isActive = false;
                            }
                        }
                    }
                }
                catch(VNAArgumentException ee)
                {
                    throw ee;
                }
                finally
                {
                    // The event goes out even when the value was unchanged (modified false).
                    // Frequency, IndexBased and Segmented sweeps pass modified as informDSP with
                    // the frequency-list flag. Power always informs the DSP with the power-list
                    // flag. FullBand, IQ and any other sweep type send no active-mode event.
                    if (Parent != null)
                    {
                        if (Parent.ActionClass.ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.Frequency ||                            
                            Parent.ActionClass.ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.IndexBased ||
                            Parent.ActionClass.ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.Segmented)
                        {
                            Parent.SendActiveModeChangedEvent(srcNum, isActive, modified, VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPFreqListConfig);
                        }
                        else if (Parent.ActionClass.ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.Power)
                        {
                            Parent.SendActiveModeChangedEvent(srcNum, isActive, true, VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPPowerListConfig);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A change writes isActive directly, bypassing IsActive's DSP query, validation and event.
        /// For example, manual to auto sets isActive to false with no active-mode event. The
        /// auto/manual event, with informDSP true, is sent whenever Parent is set, even if the
        /// value did not change.
        /// </summary>
        public bool IsAuto
        {
            get { return isAuto; }
            set
            {
                bool informDSP = true;

                if (value != isAuto)
                {
                    isAuto = value;
                    this.isActive = isAuto ? false : true;
                }

                if (Parent != null)
                {
                    Parent.SendAutoManualModeChangedEvent(srcNum, isAuto, informDSP, VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPFreqListConfig);
                }
            }
        }

        /// <summary>
        /// Checks only when the ReceiverOffset_007 option exists and multiple-source control is on;
        /// otherwise the incoming flag is returned unchanged. When it does check, the result of
        /// ValidateCurrentIntSrcForAllBand replaces the incoming flag and a refusal shows a message
        /// on the channel.
        /// </summary>
        private bool ValidateRange(bool modified)
        {
            if (this.WorkingChan != null)
            {
                if (Parent.SysCtrl.Configuration.OptionsAvailable.ReceiverOffset_007 &&
                    Parent.ActionClass.ChannelComponents.MultipleSourceControl.IsMultipleSourceOn)
                {
                    string message = "";
                    modified = ((MultipleSourceControl)Parent.ActionClass.ChannelComponents.MultipleSourceControl).ValidateCurrentIntSrcForAllBand(srcNum, ref message);

                    if (!modified)
                    {
                        Parent.ActionClass.ChannelComponents.InformClientOfDisplayMessage(Parent.ActionClass.ChannelNumber,
                            "Not Allowed. Current range is out of src range", DisplayInfoType.Message);
                    }
                }
            }

            return modified;
        }

        /// <summary>
        /// Checks only with ReceiverOffset_007, multiple-source on, and a source point limit no
        /// larger than the channel's MaxPointsAllow. The current point count comes from the active
        /// sweep type, using the CW count when CW mode is on. Any sweep type not listed leaves the
        /// count at 0, which always passes.
        /// </summary>
        private bool ValidatePoints(bool modified)
        {
            if (this.WorkingChan != null)
            {

                if (Parent.SysCtrl.Configuration.OptionsAvailable.ReceiverOffset_007 &&
                    Parent.ActionClass.ChannelComponents.MultipleSourceControl.IsMultipleSourceOn &&
                    (this.SrcInfo.MaxPtsAllowForSrc <= (int)WorkingChan.MaxPointsAllow))
                {
                    SweepTypeEnum sweepType = Parent.ActionClass.ChannelComponents.ApplicationConfiguration.ActiveSweepType;
                    int numPointsPresent = 0;


                    switch (sweepType)
                    {
                        case SweepTypeEnum.Segmented:
                            numPointsPresent = Parent.ActionClass.ChannelComponents.LinearSegmentedSweep.FreqBased.TotalNumPoints;
                            break;

                        case SweepTypeEnum.IndexBased:
                            numPointsPresent = Parent.ActionClass.ChannelComponents.LinearSegmentedSweep.IndexBased.TotalNumPoints;
                            break;

                        case SweepTypeEnum.Frequency:
                        case SweepTypeEnum.FullBand:
                        case SweepTypeEnum.IQ:
                            if (Parent.ActionClass.ChannelComponents.LinearFrequencySweep.CwMode.IsCwOn)
                            {
                                numPointsPresent = Parent.ActionClass.ChannelComponents.LinearFrequencySweep.CwMode.NumPoints;
                            }
                            else
                            {
                                numPointsPresent = Parent.ActionClass.ChannelComponents.LinearFrequencySweep.Frequency.NumPoints;
                            }

                            break;

                        case SweepTypeEnum.Power:
                            numPointsPresent = Parent.ActionClass.ChannelComponents.LinearPowerSweep.NumPoints;
                            break;
                    }

                    // Too many points shows a message and forces false. A count equal to the limit
                    // passes; for example, 2001 points against a limit of 2001 is allowed.
                    if (numPointsPresent > SrcInfo.MaxPtsAllowForSrc)
                    {
                        Parent.ActionClass.ChannelComponents.InformClientOfDisplayMessage(Parent.ActionClass.ChannelNumber,
                            "Not Allowed. Pts present is bigger than that allow for this src.", DisplayInfoType.Message);
                        modified = false;
                    }
                }
            }

            return modified;
        }

        /// <summary>
        /// Looked up live from the system's InternalSrcs by srcNum through Parent, so it reflects
        /// the source object and is not stored here. The same holds for SrcIsOn and SrcInfo.
        /// </summary>
        public bool SrcFlatCalExist
        {
            get
            {
                return Parent.SysCtrl.InternalSrcs[srcNum].SrcPowerConfig.FlatnessCalExist();
            }
        }

        public bool SrcIsOn
        {
            get
            {
                return Parent.SysCtrl.InternalSrcs[srcNum].IsOn;
            }
        }

        public IInternalSrc SrcInfo
        {
            get
            {
                return Parent.SysCtrl.InternalSrcs[srcNum];
            }
        }

    }

    

    /// <summary>
    /// One channel's per-source configs, indexed by IntSrcEnum, plus that channel's fast-trigger
    /// flag. It relays changes from its configs to the channel's ActionClass and to subscribers.
    /// </summary>
    [Serializable]
    internal class InternalSrcChanConfigCollection : IInternalSrcChanConfigCollection, IIInternalSrcChanConfigCollection, ISerializable
    {
        /// <summary>
        /// The indexer reads by position (int)IntSrcEnum, so entries must be stored in enum order
        /// with both Src1 and Src2 present before InitializeFromClone or SetToDefault run.
        /// </summary>
        private List<IInternalSrcChanConfig> sources;
        public List<IInternalSrcChanConfig> Sources
        {
            get { return sources; }
            set { sources = value; }
        }

        private ChannelEnum chanNum;
        bool isFastTriggerMode;
        #region IInternalSrcChanConfigCollection Members
        #region ISerializable Members

        private IIActionClass actionClass;

        public InternalSrcChanConfigCollection(ChannelEnum chanNum, int maxSrc, IIActionClass aClass)
        {
            this.chanNum = chanNum;
            actionClass = aClass;
            // Creates an empty list with capacity maxSrc, so Count is 0. Entries have to be added
            // through Sources, because setting an index of an empty List throws
            // ArgumentOutOfRangeException.
            sources = new List<IInternalSrcChanConfig>(maxSrc);
        }

        /// <summary>
        /// chanNum and actionClass are not restored. IsFastTriggerMode is optional in the stream
        /// and stays false when it is absent.
        /// </summary>
        private InternalSrcChanConfigCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                sources = (List<IInternalSrcChanConfig>)info.GetValue(
                    "Sources", typeof(List<IInternalSrcChanConfig>));

                try
                {
                    isFastTriggerMode = info.GetBoolean("IsFastTriggerMode");
                }
                catch (Exception e) { }

            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of InternalSrcChanConfigCollection", ee);
                throw ee;
            }
        }
        /// <summary>
        /// The fast-trigger key is written in its own try, so a failure there still leaves Sources
        /// written. Outer failures are logged and not rethrown.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {

            try
            {
                info.AddValue("Sources", sources);
                try
                {
                    info.AddValue("IsFastTriggerMode", isFastTriggerMode);
                }
                catch (Exception e) { }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of InternalSrcChanConfigCollection.", e);
            }
        }

        internal void InitializeFromClone(IInternalSrcChanConfigCollection clone)
        {
            try
            {
                // Each entry is cast to InternalSrcChanConfig, so every stored item must be that
                // class or the cast throws.
                for (IntSrcEnum lp = IntSrcEnum.Src1; lp <= IntSrcEnum.Src2; lp++)
                {
                    ((InternalSrcChanConfig)this[lp]).InitializeFromClone(clone[lp]);
                }
                // Assigned to the field, not the property, so no DSP flag is set and no
                // fast-trigger event is raised when copying.
                isFastTriggerMode = clone.IsFastTriggerMode;
            }
            catch (Exception ee)
            {
                throw (ee);
            }
        }

        internal void SetToDefault()
        {
            try
            {
                for (IntSrcEnum lp = IntSrcEnum.Src1; lp <= IntSrcEnum.Src2; lp++)
                {
                    ((InternalSrcChanConfig)this[lp]).SetToDefault();
                }

                // Goes through the property, so a change sets the DSPGenChannelConfig flag, and
                // the fast-trigger event fires even when the flag was already false.
                this.IsFastTriggerMode = false;
            }
            catch (Exception ee)
            {
                throw (ee);
            }
        }

        #endregion

        #region IEnumerable<IInternalSrcChanConfig> Members

        public IEnumerator<IInternalSrcChanConfig> GetEnumerator()
        {
            return Sources.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Sources.GetEnumerator();
        }

        #endregion

        #endregion

        #region IInternalSrcChanConfigCollection Members


        public int Count
        {
            get { return Sources.Count; }
        }

        //---------------------------------------------------------------------------------------------
        public IInternalSrcChanConfig this[IntSrcEnum key]
        {
            // The enum value is used as the list position, so Src1 and Src2 map to positions by
            // their enum values.
            get { return Sources[(int)key]; }
            internal set { Sources[(int)key] = value; }
        }
        
        //-------------------------------------------------------------------------------------------

        #endregion

        #region IInternalSrcChanConfigCollection Members

        public event EventHandler<InternalSrcEventArg<bool>> FlatnessCalActiveModeChangedEvent;

        public IIActionClass ActionClass
        {
            get { return actionClass; }
        }

        
        /// <summary>
        /// With informDSP and an ActionClass, the requested flags are set before SettingChanges, so
        /// that call sees them. The event's app name comes from casting SysCtrl to SystemControl,
        /// so SysCtrl must be that class when there are subscribers.
        /// </summary>
        public void SendFlatnessCalActiveModeChangedEvent(IntSrcEnum srcNum, bool val, bool informDSP, 
            VallaLio.Impl.ActionClass.ActionBitField.Flag actions)
        {
            if (informDSP && this.ActionClass != null)
            {
                this.ActionClass.ActionFlag.SetOn(actions);
                this.ActionClass.SettingChanges();
            }

            if (FlatnessCalActiveModeChangedEvent != null)
            {
                FlatnessCalActiveModeChangedEvent(this,
                    new InternalSrcEventArg<bool>(val, srcNum, 
                        this.chanNum, 
                        ((SystemControl)this.SysCtrl).ActionCollectionInstance[chanNum].ActiveAppActionObj.AppName));
            }
        }

        public event EventHandler<InternalSrcEventArg<bool>> IsActiveModeChangedEvent;

        /// <summary>
        /// The channel this collection belongs to, found by chanNum; null only when the system has
        /// no channel collection.
        /// </summary>
        private IChannel WorkingChan
        {
            get
            {
                if (SysCtrl.ChannelCollection == null) return null;
                return SysCtrl.ChannelCollection[(int)chanNum];
            }

        }

        private IIApplicationAccessPoint ChannelComponents
        {
            get { return this.ActionClass.ChannelComponents; }
        }
        /// <summary>
        /// Outside initialization, turning a source on while multiple-source control is on
        /// re-validates it. A failure is only shown as an error message and does not undo the
        /// change. The channel's maximum points are then re-applied. After that come the DSP flags
        /// and the event.
        /// </summary>
        public void SendActiveModeChangedEvent(IntSrcEnum srcNum, bool val, 
            bool informDSP, VallaLio.Impl.ActionClass.ActionBitField.Flag actions)
        {

            if (!ChannelComponents.SysControl.InitializationPhase)
            {
                if (val && ChannelComponents.MultipleSourceControl.IsMultipleSourceOn)
                {
                    bool modified = true;
                    string message = " ";
                    modified =((MultipleSourceControl)this.ActionClass.ChannelComponents.MultipleSourceControl).ValidateCurrentIntSrcForAllBand(srcNum, ref message);

                    if (!modified)
                    {
                        ChannelComponents.InformClientOfDisplayMessage(chanNum,
                            "Int. Src equation may be invalid." + message, DisplayInfoType.Error);
                    }
                    this.ActionClass.AdjustMaxPoints(this.WorkingChan.MaxPointsAllow);
                }
            }

            if (informDSP && this.ActionClass != null)
            {
                this.ActionClass.ActionFlag.SetOn(actions);
                this.ActionClass.SettingChanges();
            }


            if (IsActiveModeChangedEvent != null)
            {
                IsActiveModeChangedEvent(this,
                    new InternalSrcEventArg<bool>(val, srcNum, this.chanNum, ((SystemControl)this.SysCtrl).ActionCollectionInstance[chanNum].ActiveAppActionObj.AppName));
            }
        }

        public event EventHandler<InternalSrcEventArg<bool>> IsAutoManualModeChangedEvent;
        /// <summary>
        /// Same flow as SendActiveModeChangedEvent, with val being the auto flag. The
        /// multiple-source check and max-points adjustment therefore run when a source switches to
        /// auto.
        /// </summary>
        public void SendAutoManualModeChangedEvent(IntSrcEnum srcNum, bool val, bool informDSP, 
            VallaLio.Impl.ActionClass.ActionBitField.Flag actions)
        {
            if (!ChannelComponents.SysControl.InitializationPhase)
            {
                if (val && ChannelComponents.MultipleSourceControl.IsMultipleSourceOn)
                {
                    bool modified = true;
                    string message = " ";
                    modified = ((MultipleSourceControl)this.ActionClass.ChannelComponents.MultipleSourceControl).ValidateCurrentIntSrcForAllBand(srcNum, ref message);

                    if (!modified)
                    {
                        ChannelComponents.InformClientOfDisplayMessage(chanNum,
                            "Int. Src equation may be invalid." + message, DisplayInfoType.Error);
                    }
                    this.ActionClass.AdjustMaxPoints(this.WorkingChan.MaxPointsAllow);
                }
            }

            if (informDSP && this.ActionClass != null)
            {
                this.ActionClass.ActionFlag.SetOn(actions);
                this.ActionClass.SettingChanges();
            }


            if (IsAutoManualModeChangedEvent != null)
            {
                IsAutoManualModeChangedEvent(this,
                    new InternalSrcEventArg<bool>(val, srcNum, this.chanNum, ((SystemControl)this.SysCtrl).ActionCollectionInstance[chanNum].ActiveAppActionObj.AppName));
            }
        }

        /// <summary>
        /// Reached through ChannelComponents, so ActionClass must be non-null for this and
        /// everything that uses it.
        /// </summary>
        public ISystemControl SysCtrl
        {
            get { return ChannelComponents.SysControl; }
        }

        /// <summary>
        /// Fast trigger and internal-trigger handshake are not left on together: the handshake is
        /// turned off and the user is warned.
        /// </summary>
        private void CheckTriggerHandshake()
        {
            if (SysCtrl.Trigger.TriggerMode == ObneTec.MTEnum.TriggerMode.Internal && SysCtrl.Trigger.IsTriggerHandshakeOn)
            {
                SysCtrl.Trigger.IsTriggerHandshakeOn = false;
                ChannelComponents.InformClientOfDisplayMessage("Turning off Internal trigger handshake.", DisplayInfoType.Warning);
            }
        }
        /// <summary>
        /// Compares the old and new value in finally. Only a real change sets DSPGenChannelConfig
        /// and calls SettingChanges, and only turning it on checks the trigger handshake. The
        /// changed event fires on every set, even when the value is unchanged.
        /// </summary>
        public bool IsFastTriggerMode
        {
            get { return isFastTriggerMode; }
            set
            {
                bool val = isFastTriggerMode;
                try
                {
                    isFastTriggerMode = value;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in IsFastTriggerMode.", e);
                }
                finally
                {
                    if (val != isFastTriggerMode)
                    {
                        this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPGenChannelConfig);
                        this.ActionClass.SettingChanges();

                        if (isFastTriggerMode)
                        {
                            CheckTriggerHandshake();
                        }
                    }

                    if (IsFastTriggerModeChangedEvent != null)
                    {
                        IsFastTriggerModeChangedEvent(this,
                            new ThreeParamEventArgs<bool>(isFastTriggerMode,
                            this.chanNum,
                            this.ActionClass.AppName));
                    }

                }
            }
        }
        public event EventHandler<ThreeParamEventArgs<bool>> IsFastTriggerModeChangedEvent;

        #endregion
    }

    /// <summary>
    /// System-wide list of internal source objects, indexed by IntSrcEnum. It queries their info
    /// from the DSP and announces updates. SysCtrl comes from the MTObjectsWithSystemControl base
    /// class.
    /// </summary>
    [Serializable]
    internal class InternalSrcCollection : MTObjectsWithSystemControl, IInternalSrcCollection
    {
        /// <summary>
        /// The constructor does not create this list, so it stays null until assigned through
        /// Sources or deserialization. Count, the indexer and the query methods need it set.
        /// </summary>
        private List<IInternalSrc> sources;
        internal List<IInternalSrc> Sources
        {
            get { return sources; }
            set { sources = value; }
        }

        internal InternalSrcCollection(ISystemControl sysCtrl)
            : base(sysCtrl)
        {}

        public event EventHandler<ObneTec.OneParamEventArg<IBlankIntSrc>> UpdateInternalSrcEvent;

        /// <summary>
        /// Restores the base state and then the list stored under the key "InternalSrc"; failures
        /// are logged and rethrown.
        /// </summary>
        private InternalSrcCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                sources = (List<IInternalSrc>)info.GetValue(
                    "InternalSrc", typeof(List<IInternalSrc>));

            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of InternalSrcCollection", ee);
                throw ee;
            }
        }
        /// <summary>
        /// Base data goes first, then the list. Any failure is swallowed without logging, which can
        /// leave a partial stream.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("InternalSrc", sources);
            }
            catch (Exception ee)
            {
                // do nothing
            }
        }

        #region IInternalSrcCollection Members

        //---------------------------------------------------------------------------------------------
        public int Count
        {
            get { return Sources.Count; }
        }

        //---------------------------------------------------------------------------------------------
        public IInternalSrc this[IntSrcEnum key]
        {
            get { return Sources[(int)key]; }
            set { Sources[(int)key] = value; }
        }

        //---------------------------------------------------------------------------------------------
        public IEnumerator<IInternalSrc> GetEnumerator()
        {
            return Sources.GetEnumerator();
        }

        /// <summary>
        /// Null during initialization or while no channel actions exist. The update methods then
        /// skip the DSP flags but still raise their event.
        /// </summary>
        internal IIActionClass SystemActionClass
        {
            get
            {
                if (this.SysCtrl.InitializationPhase ||
                    this.SysCtrl.ActionCollectionInstance.ChannelActionsList.Count == 0) return null;
                return SysCtrl.ActionClass;
            }
        }
        public void SendInternalSrcUpdateInfo(IBlankIntSrc src, IntMTConstants.ActionType type, 
            bool informDSP, VallaLio.Impl.ActionClass.ActionBitField.Flag actionNeeded)
        {
            if (informDSP && SystemActionClass != null)
            {
                SystemActionClass.ActionFlag.SetOn(actionNeeded);
                SystemActionClass.SettingChanges();
            }

            if (UpdateInternalSrcEvent != null)
            {
                UpdateInternalSrcEvent(this, new OneParamEventArg<IBlankIntSrc>(src));
            }
        }

        /// <summary>
        /// Same as the overload above, except the source is looked up by srcNum and cast to
        /// IBlankIntSrc for the event argument, so the stored object must implement that interface.
        /// </summary>
        public void SendInternalSrcUpdateInfo(IntSrcEnum srcNum, IntMTConstants.ActionType type,
            bool informDSP, VallaLio.Impl.ActionClass.ActionBitField.Flag actionNeeded)
        {
            if (informDSP && SystemActionClass != null)
            {
                SystemActionClass.ActionFlag.SetOn(actionNeeded);
                SystemActionClass.SettingChanges();
            }

            if (UpdateInternalSrcEvent != null)
            {
                UpdateInternalSrcEvent(this, new OneParamEventArg<IBlankIntSrc>((IBlankIntSrc)Sources[(int)srcNum]));
            }
        }

        /// <summary>
        /// Fills in the info of the sources.
        /// </summary>
        public void QueryAllSources()
        {            
            // Does nothing when QueryDSPAllow is false; otherwise it queries with the DSP stopped
            // and then started.
            if (this.SysCtrl.QueryDSPAllow)
            {
                QueryAllSources(true);
            }            
        }

        /// <summary>
        /// Fills in the internal Src1 and Src2 information.  Careful in
        /// using this since if the src is off, then the information
        /// saved in the DSP may not be accurate.
        /// </summary>
        /// <param name="setIntSrcRelatedConfig">Flag to indicate if the src related config should be set.</param>
        public void QueryIntSrc1and2(bool setIntSrcRelatedConfig)
        {
            // DSP channel 1 is the one stopped and started around the query. It is fetched outside
            // the try so the catch can restart it.
            AC_IntCommonInterfaces.IDspChannelCollection dspChanCollection = this.SysCtrl.HamClass.DspChannelCollection;
            AC_IntCommonInterfaces.IDspChannel dspChanScpi = dspChanCollection.GetChannel(1);

            // Query the source info.
            try
            {
                // With QueryDSPAllow false, nothing is stopped, queried or committed.
                if (this.SysCtrl.QueryDSPAllow)
                {
                    //Stop
                    dspChanScpi.Execute.Stop(AC_ManagedDspTypes.DspConst.STOP_FUNCTION.SF_FREQSETTING);

                    //Query all DSP config
                    IInternalSrc src1 = Sources[(int)IntSrcEnum.Src1];
                    IInternalSrc src2 = Sources[(int)IntSrcEnum.Src2];

                    src1.QueryIntSrcInfo();
                    src2.QueryIntSrcInfo();

                    if (setIntSrcRelatedConfig)
                    {
                        SetIntSrcRelatedConfig();
                    }
                    // The DSP restarts before Chan1's application is committed, so the commit runs
                    // with the DSP running.
                    dspChanScpi.Execute.Start(AC_ManagedDspTypes.DspConst.START_FUNCTION.SF_NOMINAL);
                    this.SysCtrl.ChannelCollection[ChannelEnum.Chan1].CurrentApplication.Commit();
                }
            }
            catch (Exception ee)
            {
                // Restarts the DSP so a failed query does not leave it stopped, then rethrows.
                dspChanScpi.Execute.Start(AC_ManagedDspTypes.DspConst.START_FUNCTION.SF_NOMINAL);
                throw ee;
            }
            
        }

        /// <summary>
        /// Fills in the info of the sources.
        /// </summary>
        internal void QueryAllSources(bool sendStopStart)
        {            
            // Unlike the public overload, this does not check QueryDSPAllow. With sendStopStart
            // false it only queries each source and applies SetIntSrcRelatedConfig, without
            // stopping, starting or committing.
            AC_IntCommonInterfaces.IDspChannelCollection dspChanCollection = this.SysCtrl.HamClass.DspChannelCollection;
            AC_IntCommonInterfaces.IDspChannel dspChanScpi = dspChanCollection.GetChannel(1);

            // Query the source info.
            try
            {
                if (sendStopStart)
                {
                    //Stop
                    dspChanScpi.Execute.Stop(AC_ManagedDspTypes.DspConst.STOP_FUNCTION.SF_FREQSETTING);

                    //Query all DSP config
                    foreach (IInternalSrc src in Sources)
                    {
                        src.QueryIntSrcInfo();
                    }
                    SetIntSrcRelatedConfig();

                    dspChanScpi.Execute.Start(AC_ManagedDspTypes.DspConst.START_FUNCTION.SF_NOMINAL);
                    this.SysCtrl.ChannelCollection[ChannelEnum.Chan1].CurrentApplication.Commit();
                }
                else
                {
                    foreach (IInternalSrc src in Sources)
                    {
                        src.QueryIntSrcInfo();
                    }

                    SetIntSrcRelatedConfig();
                }
            }
            catch (Exception ee)
            {
                // Start is only sent when Stop was sent in this call.
                if (sendStopStart)
                {
                    dspChanScpi.Execute.Start(AC_ManagedDspTypes.DspConst.START_FUNCTION.SF_NOMINAL);
                }
                throw ee;
            }
        }

        /// <summary>
        /// For channel index 0 only, an application using the BmmWave config is switched to the
        /// Frequency config; other config types are left as they are.
        /// </summary>
        private void SetAllBBmmWaveFromOnToOff()
        {
            for (int chanNum = 0; chanNum < 1; chanNum++)
            {
                if (this.SysCtrl.ChannelCollection[chanNum].CurrentApplication.AppConfigType == AppConfigType.BmmWave)
                {
                    this.SysCtrl.ChannelCollection[chanNum].CurrentApplication.AppConfigType = AppConfigType.Frequency;
                }

            }
        }
             
        private void SetAllInternalModuleControlBitToOff()
        {
        }

        /// <summary>
        /// Runs after each query. If either Src1 or Src2 reports off, BmmWave setups are switched
        /// off. For example, Src1 on and Src2 off triggers it; both on leaves everything unchanged.
        /// </summary>
        private void SetIntSrcRelatedConfig()
        {
            
            if (!Sources[(int)IntSrcEnum.Src1].IsOn ||
                !Sources[(int)IntSrcEnum.Src2].IsOn)
            {
                SetAllBBmmWaveFromOnToOff();
                SetAllInternalModuleControlBitToOff();
            }
        }


        
        #endregion
    }
}
