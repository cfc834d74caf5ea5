/*
 * Represents one external signal source known to the system. It holds the source's address, the
 * status of its last query, and the model, frequency, power and point limits that the DSP reports
 * for it. Changing Address first forces every channel out of external-module-control and BB/mm
 * wave modes. It then clamps the address, deactivates this source in every channel and sends a
 * system update through the parent collection. QueryExtSrcInfo asks DSP channel 1 for the source's
 * identity and copies the reply into the properties; any other status turns IsOn off and
 * deactivates the source in every channel. Only the number, address and power configuration are
 * serialized.
 */
using System;
using AC_IntCommonInterfaces;
using VallaLio.Impl.ActionClass;
using ObneTec;
using ObneTec.Sweep;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
namespace VallaLio.Impl
{
    using ISegmentedSweep = ObneTec.Sweep.ISegmentedSweep;
    using Flag = VallaLio.Impl.ActionClass.ActionBitField.Flag;
    using IChannel = ObneTec.IChannel;
    
    /// <summary>
    /// Serialization keeps only three fields, so a deserialized instance has default model, limits
    /// and query status, and no parent.
    /// </summary>
    [Serializable]
    class ExternalSrc : IExternalSrc, IBlankExtSrc, ISerializable
    {
        /// <summary>
        /// Key into each channel's ExternalSrcControl and into the system's external source table;
        /// it is also converted to the DSP's source enum for queries.
        /// </summary>
        MTEnum.ExtSrcEnum srcNum;
        /// <summary>
        /// The constructor stores its argument here unclamped; only the Address setter clamps to
        /// minAdr..maxAdr.
        /// </summary>
        int srcAddress;
        const int minAdr = 1;
        const int maxAdr = 30;
        /// <summary>
        /// Backing field for IsOn; ValidateExtSrcPower does nothing unless it is true.
        /// </summary>
        bool	isActive;
        /// <summary>
        /// The LowPwr and HighPwr setters update these limits and pull the shared power
        /// configuration into them.
        /// </summary>
        float lowPwr;
        float highPwr;

        /// <summary>
        /// The LowPwr, HighPwr and SrcPower members dereference this, so it must be assigned before
        /// a query succeeds.
        /// </summary>
        IExternalSrcPower srcPowerConfig;

        ExternalSrcCollection parent;
        internal ExternalSrcCollection Parent { get { return parent; } set { parent = value; } }

        /// <summary>
        /// These defaults stay in place until QueryExtSrcInfo succeeds and overwrites them.
        /// </summary>
        int maxPtsAllow = 1601;
        string model = "";
        double highFreq = 6e+9;
        double lowFreq = 10;
        float verID = 0.1F;

        /// <summary>
        /// Starts as Error, so a source that was never queried reads as failed.
        /// </summary>
        MTEnum.QueryStatus lastQueryStatus = MTEnum.QueryStatus.Error;

        /// <summary>
        /// Stores the address without clamping and sends no update or channel notification.
        /// </summary>
        public ExternalSrc(MTEnum.ExtSrcEnum srcNum, int srcAdr, ExternalSrcCollection parent)
        {
            this.srcNum = srcNum;
            this.parent = parent;
            this.srcAddress = srcAdr;
        }

        #region IExternalSrc Members

        public MTEnum.ExtSrcEnum SrcNum
        {
            get {
                return srcNum;
            }
        }

        /// <summary>
        /// Clamps instead of rejecting. With min 1 and max 30, 0 becomes 1, 45 becomes 30 and 12
        /// stays 12.
        /// </summary>
        private int ValidateAddress(int address, int min, int max)
        {
            int tempAddress = address;
            if (address < min)
                tempAddress = min;
            if (address > max)
                tempAddress = max;
            return tempAddress;
        }

        public int Address
        {
            get
            {
                return srcAddress;
            }
            internal set
            {
                // An unchanged value skips all of this and only sends an update with informDSP
                // false (see the else branch).
                if (srcAddress != value)
                {
                    // Set once a mode switch-off has already shown a message, so that the later
                    // per-channel "set to inactive" messages are suppressed.
                    bool preventDisplayMsgOfSrcInactive = false;
                    
                    // never allow source address to be changed when in external module control mode & BB/mm wave mode
                    // doing so during initialization is impossible as the channel collection can be 0 depending on the timming
                    // of channel creation and channel source address... this will actually never happen anyway...
                    // or if it does then at least it won't get checked...
                    if (Parent != null && Parent.SysCtrl.InitializationPhase == false)
                    {
                        // Records which mode was being dismantled, so a "Not Allowed" refusal from
                        // a channel can be reworded to name that mode.
                        string specificMode = string.Empty;
                        foreach (IChannel chan in Parent.SysCtrl.ChannelCollection)
                        {
                            try
                            {
                                if (chan.CurrentApplication.AppConfigType == MTEnum.AppConfigType.MultipleSource
                                    && chan.CurrentApplication.MultipleSource.AnyExtModuleBitOn())
                                {
                                    for (int i = 0; i < chan.CurrentApplication.MultipleSource.NumBands; i++)
                                    {
                                        if (chan.CurrentApplication.MultipleSource[i].ExtModuleCtrlBitEn == true)
                                        {
                                            specificMode = "Ext. Module Control in all channels";
                                            int bandNum = i+1;
                                            // Each enabled band is cleared and reported with a
                                            // 1-based number: band index 0 is shown as band 1.
                                            chan.CurrentApplication.MultipleSource[i].ExtModuleCtrlBitEn = false;
                                            Parent.SysCtrl.InformClientOfDisplayMessage(chan.ChannelNumber+": Ext Module Ctrl Bit for band "+bandNum+" turned off", MTEnum.DisplayInfoType.Informational);
                                            preventDisplayMsgOfSrcInactive = true;
                                        }
                                    }
                                }
                                if (chan.CurrentApplication.AppConfigType == MTEnum.AppConfigType.BBmm)
                                {
                                    specificMode = "BB/mm Wave Mode in all channels";
                                    // Leaving BB/mm wave mode means switching the channel back to
                                    // the Standard configuration.
                                    chan.CurrentApplication.AppConfigType = MTEnum.AppConfigType.Standard;
                                    Parent.SysCtrl.InformClientOfDisplayMessage(chan.ChannelNumber + ": BB/mm Wave mode turned off", MTEnum.DisplayInfoType.Informational);
                                    preventDisplayMsgOfSrcInactive = true;
                                }
                            }
                            catch (VNAException.VNAArgumentException exc)
                            {
                                // A refusal with ArgOutsideRangeLimits and "Not Allowed" becomes
                                // ArgOutsideRegion, telling the user to turn the mode off first;
                                // other argument exceptions propagate. Either way, the address
                                // keeps its old value, and channels handled earlier in the loop
                                // keep their changes.
                                if (exc.ErrorCode == VNAException.ExceptionEnum.ArgOutsideRangeLimits
                                    && exc.ParamName == "Not Allowed")
                                {
                                    specificMode = "Turn off " + specificMode + " before changing the address";
                                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.ArgOutsideRegion,
                                         specificMode,
                                        "Not Allowed");
                                }
                                else
                                    throw exc;
                            }
                        }
                        // calling ForceCommit at the the beginning of the commit phase here
                        // to clear up the stale All Chans actions which is causing problem when the group action actually invoked
                        Parent.SysCtrl.ForceCommit(MTEnum.ChannelEnum.Channel_1);
                    }

                    // only valid address between minAdr & maxAdr will be accepted
                    srcAddress = ValidateAddress(value, ExternalSrc.minAdr, ExternalSrc.maxAdr);

                    if (Parent != null)
                    {
                        // if the src has its ISActive flag turned off, then we only need to inform the client 
                        // in the case where the client actually turned it off first
                        if (Parent.SysCtrl.InitializationPhase == false)
                        {
                            foreach (IChannel chan in Parent.SysCtrl.ChannelCollection)
                            {
                                // Every channel that has this source active is switched to
                                // inactive, because the address has changed.
                                if (chan.ExternalSrcControl[srcNum].IsActive == true)
                                {
                                    chan.ExternalSrcControl[srcNum].IsActive = false;
                                    if (preventDisplayMsgOfSrcInactive == false)
                                        Parent.SysCtrl.InformClientOfDisplayMessage(chan.ChannelNumber + ": Ext. " + srcNum + " is set to inactive.", MTEnum.DisplayInfoType.Informational);
                                }
                            }
                            // Commits the deactivations. The flag is then reset, though it is
                            // local and goes out of scope right after.
                            Parent.SysCtrl.ForceCommit(MTEnum.ChannelEnum.Channel_1);
                            preventDisplayMsgOfSrcInactive = false;
                        }

                        // The update carries informDSP true whenever the address actually changed,
                        // including during initialization.
                        Parent.SendExternalSrcUpdateInfo(this, IntMTConstants.ActionType.System, true, Flag.DSPSystemMeasConfig);
                    }
                }
                else
                {
                    if (Parent != null)
                        Parent.SendExternalSrcUpdateInfo(this, IntMTConstants.ActionType.System, false, Flag.DSPSystemMeasConfig);
                }
            }
        }

        /// <summary>
        /// Setting this only records the state and sends a system update with informDSP false; it
        /// does not touch any channel's active bit.
        /// </summary>
        public bool IsOn
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
                if (Parent != null)
                    Parent.SendExternalSrcUpdateInfo(this, IntMTConstants.ActionType.System, false, Flag.DSPSystemMeasConfig);
            }
        }

        #endregion

        public int MaxPtsAllowForSrc
        {
            get { return maxPtsAllow; }
            internal set { maxPtsAllow = value; }
        }

        public string ModelStr
        {
            get { return model; }
            internal set { model = value; }
        }

        public double HighFreq
        {
            get { return highFreq; }
            internal set { highFreq = value; }
        }

        public double LowFreq
        {
            get { return lowFreq; }
            internal set { lowFreq = value; }
        }

        #region Serialization
        /// <summary>
        /// Parent stays null here. It must be assigned before QueryExtSrcInfo is used, because that
        /// method reads Parent without a null check.
        /// </summary>
        protected ExternalSrc(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // not retrieving many info. only those needed to do fake src config validation of the serialized application
                srcNum = (MTEnum.ExtSrcEnum)info.GetValue("SrcNum", typeof(MTEnum.ExtSrcEnum));
                srcAddress = info.GetInt32("SrcAddress");
                srcPowerConfig = (IExternalSrcPower)info.GetValue("ExtSrcPower", typeof(IExternalSrcPower));
            }
            catch (Exception e)
            {
                // Logs the message and rethrows with the original stack intact.
                MtELWrapper.WriteErrorToEventLog(e.Message);
                throw;
            }
        }

        /// <summary>
        /// The keys must match those read in the deserialization constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // only serialize these for now, as i'm going to use this class only to do
            // fake src config validation of a serialized application
            info.AddValue("SrcNum", srcNum);
            info.AddValue("SrcAddress", srcAddress);
            info.AddValue("ExtSrcPower", srcPowerConfig);
        }
        #endregion

        #region IIExternalSrc Members

        public IExternalSrcPower SrcPowerConfig
        {
            get { return srcPowerConfig; }
            internal set { srcPowerConfig = value; }
        }

        public float VerID
        {
            get { return verID; }
            internal set { verID = value; }
        }

        /// <summary>
        /// Raising the lower limit pulls the power up to it. For example, with power -10 and a new
        /// limit of -5, Power becomes -5; with power 0, it is left alone.
        /// </summary>
        public float LowPwr
        {
            get { return lowPwr; }
            internal set
            {
                lowPwr = value;
                if (SrcPowerConfig.Power < value)
                    SrcPowerConfig.Power = value;
            }
        }
        
        /// <summary>
        /// Lowering the upper limit pulls the power down to it. For example, with power 5 and a new
        /// limit of 0, Power becomes 0.
        /// </summary>
        public float HighPwr
        {
            get
            {
                return highPwr;
            }
            internal set
            {
                highPwr = value;
                if (SrcPowerConfig.Power > value)
                    SrcPowerConfig.Power = value;
            }
        }

        public void SetRF(bool on)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Casts to the concrete ExternalSrcPower, so SrcPowerConfig must be of that type whenever
        /// the source is on.
        /// </summary>
        void ValidateExtSrcPower()
        {
            // As a general rule whenever user query or turn on active external src, the power will be automatically changed
            // to be within the range of min-max level. Even though level is within range for other pts in a channel of different sweeptype
            // or src it remains unchanged.

            if (isActive)
            {
                ExternalSrcPower srcPower = (ExternalSrcPower)SrcPowerConfig;
                srcPower.ValidatePowerWhenSrcBecomeActive();
            }
        }

        /// <summary>
        /// In simulation mode nothing is queried or changed. When DSP queries are not allowed,
        /// nothing happens and no update is sent.
        /// </summary>
        public void QueryExtSrcInfo()
        {
            if (Parent.SysCtrl.IsSimulationMode == true)
                return;

            if (Parent.SysCtrl.QueryDSPAllow)
            {
                IDspChannelCollection dspCollection = Parent.SysCtrl.HamClass.DspChannelCollection;
                // The query always goes through DSP channel 1, whichever channel uses the source.
                IDspChannel dspChan = dspCollection.GetChannel(1);

                AC_ManagedDspTypes.DspConst.EXT_SOURCE_ID SrcID;
                SrcID = new AC_ManagedDspTypes.DspConst.EXT_SOURCE_ID();
                // The DSP fills this 20-element buffer with one character code per element.
                SrcID.SrcName = new uint[20];
                AC_ManagedDspTypes.DspConst.STATUS_TYPE SrcInfoStatus = dspChan.Query.GetExtSrcInfo(ActionHelper.GetDSPExtSrcEnum(srcNum), ref SrcID);

                if (SrcInfoStatus == AC_ManagedDspTypes.DspConst.STATUS_TYPE.Success)
                {
                    LastQueryStatus = MTEnum.QueryStatus.Success;

                    // convert unsigned int to string to get model number
                    string SrcName = "";
                    string SrcNameTemp;
                    // Reading stops at the first zero or after 20 elements. For example, codes for
                    // 'A', 'B' and 0 produce "AB".
                    for (int i = 0; i < 20; i++)
                    {
                        char ch = (char)SrcID.SrcName[i];
                        if (ch == '\0')
                            break;
                        SrcNameTemp = ch.ToString();
                        SrcName += SrcNameTemp;
                    }

                    // Setting IsOn sends its own update before the limits are copied. HighPwr is
                    // set before LowPwr, so if the reported limits cross, the lower limit decides
                    // the final power.
                    IsOn = true;
                    ModelStr = SrcName;
                    HighFreq = SrcID.HighFreq;
                    LowFreq = SrcID.LowFreq;
                    HighPwr = SrcID.HighPwr;
                    LowPwr = SrcID.LowPwr;
                    MaxPtsAllowForSrc = (int)SrcID.MaxNumPoint;
                    VerID = SrcID.VerID;

                    // Runs after the limits are stored, so the power is checked against the new
                    // range.
                    ValidateExtSrcPower();
                }
                else if (SrcInfoStatus == AC_ManagedDspTypes.DspConst.STATUS_TYPE.NotInstalled)
                {
                    // NotInstalled and the error case differ only in the LastQueryStatus recorded.
                    IsOn = false;
                    LastQueryStatus = MTEnum.QueryStatus.NotInstalled;
                    SetAllActiveExternalSrcInactive();
                }
                else
                {
                    IsOn = false;
                    LastQueryStatus = MTEnum.QueryStatus.Error;
                    SetAllActiveExternalSrcInactive();
                }

                if (Parent != null)
                {
                    // This final update always carries informDSP true, whatever the query status.
                    Parent.SendExternalSrcUpdateInfo(this, IntMTConstants.ActionType.System, true, Flag.DSPSystemMeasConfig);
                }
            }
        }
        
        /// <summary>
        /// Casts the loop counter to ChannelEnum, so this relies on channel enum values 0..Count-1
        /// naming the channels in the collection.
        /// </summary>
        void SetAllActiveExternalSrcInactive()
        {
            // Walks the channels the collection holds.
            for (int i = 0; i < Parent.SysCtrl.ChannelCollection.Count; i++)
                if (Parent.SysCtrl.ChannelCollection[(MTEnum.ChannelEnum)i].ExternalSrcControl[SrcNum].IsActive == true)
                    Parent.SysCtrl.ChannelCollection[(MTEnum.ChannelEnum)i].ExternalSrcControl[SrcNum].IsActive = false;
        }

        public MTEnum.QueryStatus LastQueryStatus
        {
            get { return lastQueryStatus; }
            internal set { lastQueryStatus = value; }
        }

        /// <summary>
        /// Reads through SrcPowerConfig, which must be assigned.
        /// </summary>
        public float SrcPower
        {
            get { return SrcPowerConfig.Power; }
        }

        #endregion
    }
}
