/*
 * Holds one channel's ExternalSrcChanConfig entries, indexed by source enum, plus the channel's
 * fast trigger flag, and acts as the Parent those entries report to. The Send…Event methods set
 * DSP action flags on the channel's action class when asked. When a source becomes active under
 * multiple source, they also run band validation. They then raise events carrying the value,
 * source, channel and active application name. Cloning and defaulting walk ExtSrc1 through ExtSrc4
 * in order. Serialization stores the list and the fast trigger flag and accepts data that lacks
 * the flag.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using VallaLio.Impl.ActionClass;
using System.Collections;
using ObneTec.Sweep;
using System.Runtime.Serialization;

using ISegmentedSweep = ObneTec.Sweep.ISegmentedSweep;
using Flag = VallaLio.Impl.ActionClass.ActionBitField.Flag;
using IChannel = ObneTec.IChannel;

namespace VallaLio.Impl
{
    [Serializable]
    class ExternalSrcChanConfigCollection : IExternalSrcChanConfigCollection, IIExternalSrcChanConfigCollection, ISerializable
    {
        /// <summary>
        /// The indexer casts the enum to int, so each list position must equal its source's enum
        /// value.
        /// </summary>
        List<IExternalSrcChanConfig> sources;
        MTEnum.ChannelEnum chanNum;
        bool isFastTriggerMode;

        /// <summary>
        /// Not restored by deserialization. ActionClass, SysCtrl and ChannelComponents all read
        /// through it.
        /// </summary>
        IIActionClass actionClass;

        #region Events
        
        public event EventHandler<ExternalSrcEventArg<bool>> FlatnessCalActiveModeChangedEvent;
        public event EventHandler<ExternalSrcEventArg<bool>> IsActiveModeChangedEvent;
        public event EventHandler<ThreeParamEventArgs<bool>> IsFastTriggerModeChangedEvent;
        #endregion

        public List<IExternalSrcChanConfig> Sources
        {
            get { return sources; }
            set { sources = value; }
        }

        public ExternalSrcChanConfigCollection(MTEnum.ChannelEnum chanNum, int maxSrc, IIActionClass aClass)
        {
            this.chanNum = chanNum;
            actionClass = aClass;
            // Only sets the capacity; entries must be added before the indexer is used.
            sources = new List<IExternalSrcChanConfig>(maxSrc);
        }

        #region Serialization
        private ExternalSrcChanConfigCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                sources = (List<IExternalSrcChanConfig>)info.GetValue("Sources", typeof(List<IExternalSrcChanConfig>));
                // A missing key leaves isFastTriggerMode at its default of false.
                try
                {
                    // IsFastTriggerMode is only used from v2.2 onwards...so it doesn't exists in v2.1... 
                    isFastTriggerMode = info.GetBoolean("IsFastTriggerMode");
                }
                catch (Exception)
                {
                    // retaining default value of false for IsFastTriggerMode as it doesn't
                    //  exist in the serialized data from 2.1
                }

            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of ExternalSrcChanConfigCollection", e);
                throw e;
            }
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("Sources", sources);
                try
                {
                    info.AddValue("IsFastTriggerMode", isFastTriggerMode);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of ExternalSrcChanConfigCollection.", e);
            }
        }
        #endregion

        #region IClonableSetting Methods

        internal void InitializeFromClone(IExternalSrcChanConfigCollection clone)
        {
            try
            {
                // Requires entries for ExtSrc1 through ExtSrc4 that are ExternalSrcChanConfig
                // instances. The first failure stops the loop and is rethrown.
                for (MTEnum.ExtSrcEnum en = MTEnum.ExtSrcEnum.ExtSrc1; en <= MTEnum.ExtSrcEnum.ExtSrc4; en++)
                    ((ExternalSrcChanConfig)this[en]).InitializeFromClone(clone[en]);

                isFastTriggerMode = clone.IsFastTriggerMode;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        internal void SetToDefault()
        {

            try
            {
                for (MTEnum.ExtSrcEnum en = MTEnum.ExtSrcEnum.ExtSrc1; en <= MTEnum.ExtSrcEnum.ExtSrc4; en++)
                    ((ExternalSrcChanConfig)this[en]).SetToDefault();

                // Goes through the setter, so a real change sets the DSP flag and every call
                // raises the event.
                IsFastTriggerMode = false;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #endregion

        #region ICollection<IExternalSrcConfig> Members
        
        public int Count
        {
            get { return Sources.Count; }
        }

        #endregion

        #region IEnumerable<IExternalSrcConfig> Members

        public IEnumerator<IExternalSrcChanConfig> GetEnumerator()
        {
            return Sources.GetEnumerator();
        }

        public IExternalSrcChanConfig this[MTEnum.ExtSrcEnum key]
        {
            get { return Sources[(int)key]; }
            internal set { Sources[(int)key] = value; }
        }

        #endregion

        public IIActionClass ActionClass
        {
            get { return actionClass; }
        }

        /// <summary>
        /// With informDSP true, the action flags are set and SettingChanges runs before the event
        /// is raised. The event argument reads the active application name through the
        /// SystemControl cast.
        /// </summary>
        public void SendFlatnessCalActiveModeChangedEvent(MTEnum.ExtSrcEnum srcNum, bool val, bool informDSP, Flag actions)
        {
            if (informDSP && ActionClass != null)
            {
                ActionClass.ActionFlag.SetOn(actions);
                ActionClass.SettingChanges();
            }
            if (FlatnessCalActiveModeChangedEvent != null)
                FlatnessCalActiveModeChangedEvent(this, new ExternalSrcEventArg<bool>(val, srcNum, chanNum,
                    ((SystemControl)SysCtrl).ActionCollectionInstance[chanNum].ActiveAppActionObj.AppName));
        }

        private IChannel WorkingChan
        {
            get
            {
                if (SysCtrl.ChannelCollection == null)
                    return null;
                return SysCtrl.ChannelCollection[chanNum];
            }
        }
        private IIApplicationAccessPoint ChannelComponents { get { return ActionClass.ChannelComponents; } }

        /// <summary>
        /// Validation runs only outside initialization, and only when activating while multiple
        /// source is on. A failed band check only posts an informational message; the channel's
        /// maximum points are then reapplied either way.
        /// </summary>
        public void SendActiveModeChangedEvent(MTEnum.ExtSrcEnum srcNum, bool val, bool informDSP, Flag actions)
        {
            if (ChannelComponents.SysControl.InitializationPhase == false)
            {
                if (val == true && ChannelComponents.MultipleSourceControl?.IsMultipleSourceOn == true)
                {
                    // Validate when turned on as well (MB.. just like flat & trig cal)
                    bool valid = true;
                    string invalidBand = " "; // blank space is so there is no comma directly after error message
                    valid = 
                        ((MultipleSourceControl)ActionClass.ChannelComponents.MultipleSourceControl).
                        ValidateCurrentExtSrcForAllBand(srcNum, ref invalidBand);

                    if (valid == false)
                    {
                        ChannelComponents.InformClientOfDisplayMessage(chanNum,
                                "Ext. Src equation may be invalid." + invalidBand, MTEnum.DisplayInfoType.Informational);
                    }
                    // Validate when turned ON only, i don't think validate when RBW change or n.a. port change
                    // is necessary cos they don't actually ge tinvalid
                    ActionClass.AdjustMaxPoints(WorkingChan.MaxPointsAllow);
                }
            }
            
            // Runs whatever the validation result, so the DSP is informed whenever the caller
            // asked for it.
            if (informDSP && ActionClass != null)
            {
                ActionClass.ActionFlag.SetOn(actions);
                ActionClass.SettingChanges();
            }
            if (IsActiveModeChangedEvent != null)
                IsActiveModeChangedEvent(this, new ExternalSrcEventArg<bool>(val, srcNum, chanNum,
                    ((SystemControl)SysCtrl).ActionCollectionInstance[chanNum].ActiveAppActionObj.AppName));
        }

        public ISystemControl SysCtrl
        {
            get { return ChannelComponents.SysControl; }
        }
        
        /// <summary>
        /// Acts only when the external trigger mode and handshake are both on: it turns the
        /// handshake off and posts a warning.
        /// </summary>
        private void CheckTriggerHandshake()
        {
            // because external trigger handshaking doesn't work ...
            if (SysCtrl.Trigger.TriggerMode == MTEnum.TriggerMode.UseExternalTrigger
                && SysCtrl.Trigger.IsTriggerHandshakeOn == true)
            {
                SysCtrl.Trigger.IsTriggerHandshakeOn = false;
                ChannelComponents.InformClientOfDisplayMessage("Turning off External trigger handshake.",
                    MTEnum.DisplayInfoType.Warning);
            }
        }

        /// <summary>
        /// The previous value is captured first and compared in the finally block. The DSP flag is
        /// set only on a real change, and the handshake check runs only when turning the mode on.
        /// The event is raised on every set, even when the value is unchanged.
        /// </summary>
        public bool IsFastTriggerMode
        {
            get { return isFastTriggerMode; }
            set
            {
                bool modified = isFastTriggerMode;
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
                    if (modified != isFastTriggerMode)
                    {
                        ActionClass.ActionFlag.SetOn(Flag.DSPGenChannelConfig);
                        ActionClass.SettingChanges();
                        if (isFastTriggerMode)
                            CheckTriggerHandshake();
                    }
                    if (IsFastTriggerModeChangedEvent != null)
                        IsFastTriggerModeChangedEvent(this, new ThreeParamEventArgs<bool>(isFastTriggerMode, chanNum,
                        ActionClass.AppName));
                }
            }
        }
    }
}
