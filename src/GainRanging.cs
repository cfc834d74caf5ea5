/*
 * Holds IF attenuator and gain ranging values for each measurement channel, plus the auto gain
 * ranging flag, the default gain ranging flag and the mode for one ChannelEnum channel. Each
 * change is reported as an event and as a config flag on the owning action class. GainRanging
 * builds one GainRangingChannel per GainRangingChannelEnum value, and each of these points back to
 * it. A channel setter validates and stores its value, then calls FireAttenuatorChangeEvent or
 * FireGainRangingChangeEvent, which raise the event and then call SendGainRaingingConfig.
 * NIVNAModel picks the gain ranging validator range and the default auto or manual settings, and
 * custom serialization saves only the parent, high sensitivity flag, auto flag and mode.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using VallaLio.Impl.Validation;
using ObneTec;
using ObneTec.MTEnum;
using VallaLio.Impl.ActionClass;

namespace VallaLio.Impl
{
    /// <summary>
    /// One measurement channel's IF attenuator and gain ranging values; each value is run through
    /// its validator, stored, and then reported to the parent GainRanging.
    /// </summary>
    internal class GainRangingChannel : IGainRangingChannel
    {
        private ushort ifAttenValue;       // Atten Value setting
        private ushort ifGainRangingValue; // Gain Ranging setting
        private Validator<ushort> ifAttenValidator;        // validation of Atten
        private Validator<ushort> ifGainRangingValidator;  // validation of gain ranging setting
        private GainRangingChannelEnum measChannel;
        private IIGainRanging parent;

        /// <summary>
        /// Read only in the constructor, where it picks the gain ranging validator range.
        /// </summary>
        private MTEnum.NIVNAModel m_NIVNAModel = MTEnum.NIVNAModel.niVNA_Unknown;
        public GainRangingChannel(IIGainRanging parent, GainRangingChannelEnum measChan, MTEnum.NIVNAModel enumNIVNAModel)
        {
            Parent = parent;
            m_NIVNAModel = enumNIVNAModel;
            MeasChannel = measChan;
            // The attenuator accepts 0 to 1 whatever the model.
            IFAttenValidator = new RangeValidator<ushort>(new ValidationSpec<ushort>(0, 1));
            if (m_NIVNAModel == MTEnum.NIVNAModel.niVNA_Full)
            {
                // The Full model allows gain ranging values 0 to 255 and Compact (next branch)
                // allows 0 to 7; any other model leaves IFGainRangingValidator unassigned, so it
                // stays null.
                IFGainRangingValidator = new RangeValidator<ushort>(new ValidationSpec<ushort>(0, 255));
            }
            else if (m_NIVNAModel == MTEnum.NIVNAModel.niVNA_Compact)
            {
                IFGainRangingValidator = new RangeValidator<ushort>(new ValidationSpec<ushort>(0, 7));
            }
        }

        public ObneTec.MTEnum.GainRangingChannelEnum MeasChannel
        {
            get { return this.measChannel; }
            set { measChannel = value; }
        }

        #region IGainRangingChannel Members


        internal IIGainRanging Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        internal Validator<ushort> IFAttenValidator
        {
            get { return ifAttenValidator; }
            set { ifAttenValidator = value; }
        }

        internal Validator<ushort> IFGainRangingValidator
        {
            get { return ifGainRangingValidator; }
            set { ifGainRangingValidator = value; }
        }


        public ushort IFAttenValue
        {
            get { return ifAttenValue; }
            set
            {
                // Starts as the raw value so the finally block has something to store if Validate
                // throws before writing its ref parameter.
                ushort tempValue = value; // store version that might be validated... (i.e. logarithmic vs linear is two sets of data)
                // An unchanged value skips validation, storage, the change event and the config
                // flag.
                if(ifAttenValue != value)
                {
                    try
                    {
                        // Validate receives the raw value and may write a different one into
                        // tempValue, and tempValue is what gets stored.
                        IFAttenValidator.Validate(value, ref tempValue);
                    }
                    catch (Exception e)
                    {
                        // If exception occured....re-throw to next level
                        throw e;
                    }
                    finally
                    {
                        // The finally block runs even when Validate throws, so the value is stored
                        // and the parent is notified before the exception reaches the caller.
                        ifAttenValue = tempValue;                        
                        // Passing MeasChannel lets the parent find this channel in its list and
                        // send its stored value with the event.
                        this.Parent.FireAttenuatorChangeEvent(MeasChannel);
                    }
                }
            }
        }

        public ushort IFGainRangingValue
        {
            get { return ifGainRangingValue; }
            set
            {
                ushort tempValue = value; // store version that might be validated... (i.e. logarithmic vs linear is two sets of data)
                // Unlike IFAttenValue there is no equality check, so setting the same value again
                // still validates, stores, raises the event and sets the config flag.
                try
                {
                    IFGainRangingValidator.Validate(value, ref tempValue);
                }
                catch (Exception e)
                {
                    // If exception occured....re-throw to next level
                    throw e;
                }
                finally
                {
                    ifGainRangingValue = tempValue;
                    this.Parent.FireGainRangingChangeEvent(MeasChannel);
                }             
            }
        }
        #endregion
    }

    /// <summary>
    /// Custom ISerializable code writes only the parent, high sensitivity flag, auto flag and mode;
    /// the channel list is rebuilt by the deserializing constructor.
    /// </summary>
    [Serializable]
    internal class GainRanging : IGainRanging, IIGainRanging, ISerializable
    {
        private bool autoGainRangingEnable;
        private bool defaultGainRangingEnabled;
        private List<IGainRangingChannel> grChannels;
        private IIActionClass actionClass;
        private ChannelEnum chanNum;
        private IIApplicationBase m_Parent;
        /// <summary>
        /// The AutoGainRangingEnabled setter uses this as a second way for a Compact model to
        /// accept true; it is assigned only from serialized data.
        /// </summary>
        private bool m_HighSensitivityMode;

        public GainRanging(IIApplicationBase parent, IIActionClass actionClass, ChannelEnum chanNum, MTEnum.NIVNAModel enumNIVNAModel)
        {
            m_NIVNAModel = enumNIVNAModel;
            this.actionClass = actionClass;
            this.chanNum = chanNum;
            m_Parent = parent;
            grChannels = new List<IGainRangingChannel>();
            for (GainRangingChannelEnum channelIndex = GainRangingChannelEnum.GainChannel1;
                channelIndex <= GainRangingChannelEnum.GainChannel4; channelIndex++)
            {
                IGainRangingChannel grChan = new GainRangingChannel(this, channelIndex, enumNIVNAModel);
                grChannels.Add(grChan);
            }
            if (m_NIVNAModel == MTEnum.NIVNAModel.niVNA_Compact)
            {
                // For Compact the backing field is already false, so this set stores nothing new
                // and sends no config; the mode is written to the field, so no mode event or flag
                // follows.
                AutoGainRangingEnabled = false;
                gainRangingMode = GainRangingModeEnum.Manual;
            }
            else if (m_NIVNAModel == MTEnum.NIVNAModel.niVNA_Full)
            {
                // For Full the setter sees a change, which is why actionClass and m_Parent are
                // assigned above: it calls SendGainRaingingConfig and may read
                // m_Parent.AppAccessPoint.
                AutoGainRangingEnabled = true;
                gainRangingMode = GainRangingModeEnum.AutoGain;
            }
            else
            {
                // Any other model keeps auto gain ranging off and leaves the mode at its field
                // default, Manual.
                AutoGainRangingEnabled = false;
            }
        }
        /// <summary>
        /// This is the constructor to instantiate a GainRanging from serialization
        /// </summary>
        protected GainRanging(SerializationInfo info, StreamingContext context)
        {
            grChannels = new List<IGainRangingChannel>();
            // The model comes from RootFactory, not from the stream, and m_NIVNAModel is not
            // assigned on this path, so it keeps niVNA_Unknown and SetToDefault leaves a
            // deserialized instance unchanged.
            IObjectFactory channelFactory = RootFactory.Instance.GetFactory("");
            MTEnum.NIVNAModel channelModel = (MTEnum.NIVNAModel)channelFactory.GetRENROTIXModel();
            for (GainRangingChannelEnum channelIndex = GainRangingChannelEnum.GainChannel1;
                channelIndex <= GainRangingChannelEnum.GainChannel4; channelIndex++)
            {
                grChannels.Add(new GainRangingChannel(this, channelIndex, channelModel));
            }
            try
            {
                try
                {
                    try
                    {
                        // A missing or unreadable ApplicationBase is ignored, and m_Parent is then
                        // left null.
                        this.m_Parent = (IIApplicationBase)(info.GetValue("ApplicationBase", typeof(IIApplicationBase)));
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        this.m_HighSensitivityMode = info.GetBoolean("HighSensitivityMode");
                    }
                    catch (Exception)
                    {
                        // If AutoGainRanging is missing too, this GetBoolean throws to the outer
                        // catch, and the auto flag and mode keep their defaults.
                        if (info.GetBoolean("AutoGainRanging")) m_HighSensitivityMode = true; // Old code had highsensitivity bound with AutoGainRanging....just bring that over
                    }
                    // This goes through the property setter, so the model rule applies;
                    // actionClass is null on this path, so no config flag is sent.
                    this.AutoGainRangingEnabled = info.GetBoolean("AutoGainRanging");
                    // Written straight to the field, so no mode event or config flag follows.
                    this.gainRangingMode = (GainRangingModeEnum)(info.GetValue("GainRangingMode", typeof(GainRangingModeEnum)));
                }
                catch (Exception)
                {
                    // do nothing for all exception
                }
            }
            catch (Exception ex)
            {
                throw ex; // rethrow anything not caught above
            }

        }

        /// <summary>
        /// HighSensitivityMode is read from the live calibrator, not from m_HighSensitivityMode.
        /// The keys are added in order inside one try, so if that read throws, only ApplicationBase
        /// is saved and deserialization falls back to defaults for the rest.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("ApplicationBase", m_Parent);
                info.AddValue("HighSensitivityMode", m_Parent.AppAccessPoint.TrCalibrator.HighSensitivityMode);
                info.AddValue("AutoGainRanging", this.AutoGainRangingEnabled);
                info.AddValue("GainRangingMode", this.gainRangingMode);
            }
            catch (Exception)
            {
                // do nothing for all exception
            }
        }

        internal void InitializeFromClone(IGainRanging clone)
        {
            //Nothing to do here right now
        }
        /// <summary>
        /// Uses the properties, so on a Compact or Full model each set raises its event and may set
        /// the config flag; other models change nothing. Exceptions are logged, not thrown.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                if (m_NIVNAModel == MTEnum.NIVNAModel.niVNA_Compact)
                {
                    AutoGainRangingEnabled = false;
                    GainRangingMode = GainRangingModeEnum.Manual;
                }
                else if (m_NIVNAModel == MTEnum.NIVNAModel.niVNA_Full)
                {
                    AutoGainRangingEnabled = true;
                    GainRangingMode = GainRangingModeEnum.AutoGain;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault.", ex);
            }
        }
        #region Private Methods

        private List<IGainRangingChannel> GrChannels
        {
            get { return grChannels; }
            set { grChannels = value; }
        }

        /// <summary>
        /// With no action class nothing is sent; otherwise the DSPSendIFGainRangingConfig flag is
        /// raised and SettingChanges is called, and every setter here relies on this to push
        /// changes.
        /// </summary>
        private void SendGainRaingingConfig()
        {
            if (this.ActionClass != null)
            {
                ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendIFGainRangingConfig);
                ActionClass.SettingChanges();
            }
        }

        #endregion
        #region Public Interfaces
        #region IGainRanging Members

        public bool AutoGainRangingEnabled
        {
            get
            {
                return autoGainRangingEnable;
            }
            set
            {
                if (autoGainRangingEnable != value)
                {
                    // The model is read from RootFactory on each change, not taken from
                    // m_NIVNAModel.
                    IObjectFactory factory = RootFactory.Instance.GetFactory("");
                    MTEnum.NIVNAModel enumNIVNAModel = (MTEnum.NIVNAModel)factory.GetRENROTIXModel();
                    // && binds tighter than ||, so the value is stored when the model is Full (any
                    // value), or Compact with false, or Compact with true and high sensitivity
                    // reported by either the live calibrator or m_HighSensitivityMode. Example:
                    // Compact, no high sensitivity, set true: the field stays false.
                    if (enumNIVNAModel == MTEnum.NIVNAModel.niVNA_Compact && m_Parent.AppAccessPoint != null && m_Parent.AppAccessPoint.TrCalibrator.HighSensitivityMode && value != false ||
                        enumNIVNAModel == MTEnum.NIVNAModel.niVNA_Compact && m_HighSensitivityMode && value != false ||
                        enumNIVNAModel == MTEnum.NIVNAModel.niVNA_Full ||
                        enumNIVNAModel == MTEnum.NIVNAModel.niVNA_Compact && value == false)
                    {
                        autoGainRangingEnable = value;
                    }
                    // Runs whenever the requested value differs, even when the model rule rejected
                    // it, so the config flag is still sent.
                    SendGainRaingingConfig();
                }
                // Fires on every set, even with no change, and carries the stored value rather
                // than the requested one; it reads ActionClass.AppName, so when there are
                // subscribers the action class must be non-null.
                if (AutoGainRangingEnabledChangedEvent != null)
                {
                    AutoGainRangingEnabledChangedEvent(this, new ThreeParamEventArgs<bool>
                        (autoGainRangingEnable, ChanNum, this.ActionClass.AppName));
                }
            }
        }

        public bool DefaultGainRangingEnabled
        {
            get
            {
                return defaultGainRangingEnabled;
            }
            set
            {
                // No model rule applies here; any value is stored.
                if (defaultGainRangingEnabled != value)
                {
                    defaultGainRangingEnabled = value;
                    SendGainRaingingConfig();
                }
                // Like the auto flag, this event fires on every set and reports the stored value.
                if (DefaultGainRangingEnabledChangedEvent != null)
                {
                    DefaultGainRangingEnabledChangedEvent(this, new ThreeParamEventArgs<bool>
                        (defaultGainRangingEnabled, ChanNum, this.ActionClass.AppName));
                }
            }
        }

        public IEnumerator<IGainRangingChannel> GetEnumerator()
        {
            // Enumerates the live list in the order the channels were added.
            return GrChannels.GetEnumerator();
        }

        public IGainRangingChannel this[GainRangingChannelEnum key]
        {
            // The enum is cast to int and used as the list index, so each key's int value must be
            // its position in the list, which was filled from GainChannel1 upward.
            get { return GrChannels[(int)key]; }
        }

        public void FireAttenuatorChangeEvent(GainRangingChannelEnum num)
        {
            if (IFAttenuatorChangedEvent != null)
            {
                // The event carries the channel's current stored value and is raised before the
                // config flag is set.
                IFAttenuatorChangedEvent(this, new TwoParamEventArgs<ushort, GainRangingChannelEnum>
                    (GrChannels[(int)num].IFAttenValue, num));
            }
            SendGainRaingingConfig();
        }

        public void FireGainRangingChangeEvent(GainRangingChannelEnum num)
        {
            if (IFGainRangingValueChangedEvent != null)
            {
                IFGainRangingValueChangedEvent(this, new TwoParamEventArgs<ushort, GainRangingChannelEnum>
                    (GrChannels[(int)num].IFGainRangingValue, num));
            }
            SendGainRaingingConfig();
        }

        public ChannelEnum ChanNum
        {
            get { return this.chanNum; }
        }

        public IIActionClass ActionClass
        {
            get { return this.actionClass; }
        }

        #endregion
        #region IGainRanging Members

        /// <summary>
        /// Both defaults hold until a constructor assigns them.
        /// </summary>
        private GainRangingModeEnum gainRangingMode = GainRangingModeEnum.Manual;
        private MTEnum.NIVNAModel m_NIVNAModel = MTEnum.NIVNAModel.niVNA_Unknown;
        public GainRangingModeEnum GainRangingMode
        {
            get
            {
                return gainRangingMode;
            }
            set
            {
                if (gainRangingMode != value)
                {
                    gainRangingMode = value;
                    SendGainRaingingConfig();
                }
                if (GainRangingModeChangedEvent != null)
                {
                    GainRangingModeChangedEvent(this, new ThreeParamEventArgs<GainRangingModeEnum>
                        (gainRangingMode, ChanNum, this.ActionClass.AppName));
                }
            }
        }

        #endregion
        #region IGainRanging Members

              #region Event related
        /// <summary>
        /// NonSerialized keeps subscribers out of the stream, so a deserialized instance starts
        /// with no handlers.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ThreeParamEventArgs<bool>> AutoGainRangingEnabledChangedEvent;
        [field: NonSerialized]
        public event EventHandler<ThreeParamEventArgs<bool>> DefaultGainRangingEnabledChangedEvent;
        [field: NonSerialized]
        public event EventHandler<TwoParamEventArgs<ushort, MTEnum.GainRangingChannelEnum>> IFAttenuatorChangedEvent;
        [field: NonSerialized]
        public event EventHandler<TwoParamEventArgs<ushort, MTEnum.GainRangingChannelEnum>> IFGainRangingValueChangedEvent;
        [field: NonSerialized]
        public event EventHandler<ThreeParamEventArgs<ObneTec.MTEnum.GainRangingModeEnum>> GainRangingModeChangedEvent;
        #endregion
        #endregion //public interface
        #endregion
    }
}
