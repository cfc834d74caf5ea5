/*
 * Keeps a list of channel objects and tracks three linked settings: the active channel, the number
 * of displayed channels and the screen layout. Setting a layout marks its first N channels
 * displayed and hides the rest. It also updates the count, lowers the active-channel validator's
 * upper bound and pulls the active channel back inside that bound. Setting a count instead rounds
 * it to a size that has a layout and picks a matching layout, which runs the same path. Each
 * change raises its own event, and only the active channel number and the layout are written out
 * when serialized.
 */
namespace VallaLio.Impl
{
    using VallaLio.Impl.Validation;
    using ObneTec;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;

    /// <summary>
    /// Both validators must be assigned through their internal properties before ChannelLayout,
    /// NumOfDisplayChannels or ActiveChannelNumber are set, because those setters call them without
    /// checking for null.
    /// </summary>
    [Serializable]
    internal class ChannelCollection : MTObjectsWithSystemControl, IChannelCollection, IIChannelCollection, ISerializable
    {
        // Fields

        private List<IChannel> channelList;
        /// <summary>
        /// Starts at None, which GetNumChanInLayout counts as one channel. So setting the count to
        /// 1 while the layout is still None leaves the layout at None.
        /// </summary>
        private MTEnum.ChannelSubChannelLayoutEnum channelLayout = MTEnum.ChannelSubChannelLayoutEnum.None;
        /// <summary>
        /// Used directly as the list index in ActiveChannel, so its int value must stay below the
        /// list count.
        /// </summary>
        private MTEnum.ChannelEnum activeChannelNumber;
        private SystemRangeValidator<MTEnum.ChannelSubChannelLayoutEnum> channelLayoutValidator;
        private Validator<MTEnum.ChannelEnum> activeChannelNumberValidator;
        /// <summary>
        /// Starts at zero until a layout or count is set. SetIsDisplay uses it as the first index
        /// to hide.
        /// </summary>
        private int numberOfDisplayChannels;
        /// <summary>
        /// The three handler fields are NonSerialized, so subscribers are not written out with the
        /// collection, and after deserialization they start empty.
        /// </summary>
        [NonSerialized]
        private EventHandler ActiveChannelChange;
        [NonSerialized]
        private EventHandler ChannelLayoutChange;
        [NonSerialized]
        private EventHandler NumberOfChanDisplayChange;
        /// <summary>
        /// Only the two values written by GetObjectData are read back. The channel list, validators
        /// and display count keep their default values, and the base class's parameterless
        /// constructor runs.
        /// </summary>
        private ChannelCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The enum type passed to GetValue comes from the current default field value, so
                // the stored entry is converted to that enum. A missing key throws
                // SerializationException, which is logged and rethrown.
                this.activeChannelNumber = (MTEnum.ChannelEnum)info.GetValue("ActiveChannelNumber", this.ActiveChannelNumber.GetType());
                this.channelLayout = (MTEnum.ChannelSubChannelLayoutEnum)info.GetValue("ChannelLayout", this.ChannelLayout.GetType());
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of ChannelCollection.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Writes the same two keys the deserialization constructor reads. Renaming either key on
        /// one side stops the other side from finding it.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("ActiveChannelNumber", this.activeChannelNumber);
                info.AddValue("ChannelLayout", this.channelLayout);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of ChannelCollection.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Each of the three events wraps a private delegate field. Synchronized on add and remove
        /// locks on the instance, so concurrent subscriptions are serialized; the raise sites read
        /// the field without that lock.
        /// </summary>
        public event EventHandler ActiveChannelChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.ActiveChannelChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.ActiveChannelChange -= value;
            }
        }

        public event EventHandler ChannelLayoutEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.ChannelLayoutChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.ChannelLayoutChange -= value;
            }
        }
        public event EventHandler NumberOfChanDisplayEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.NumberOfChanDisplayChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.NumberOfChanDisplayChange -= value;
            }
        }

        // Constructors

        internal ChannelCollection(int numberOfChannel, ISystemControl sysCtrl)
            : base(sysCtrl)
        {
            // Each Channel receives this collection as its owner plus the shared system control.
            // SetNewLayout later indexes up to position 15, so a layout needing more channels than
            // were created here throws ArgumentOutOfRangeException.
            this.ChannelList = new List<IChannel>();
            for (int i = 0; i < numberOfChannel; i++)
            {
                this.ChannelList.Add(new Channel(this, sysCtrl));
            }
        }


        // Properties

        public List<IChannel> ChannelList
        {
            get
            {
                return this.channelList;
            }
            set
            {
                this.channelList = value;
            }
        }

        /// <summary>
        /// Its ValidationSpec.ActionNeeded is what SetNewLayout raises on the action flag after
        /// every layout change.
        /// </summary>
        internal SystemRangeValidator<MTEnum.ChannelSubChannelLayoutEnum> ChannelLayoutValidator
        {
            get
            {
                return this.channelLayoutValidator;
            }
            set
            {
                this.channelLayoutValidator = value;
            }
        }

        /// <summary>
        /// SetNewLayout rewrites ValidationSpec.Max on this validator, so the accepted
        /// active-channel range follows the current layout.
        /// </summary>
        internal Validator<MTEnum.ChannelEnum> ActiveChannelNumberValidator
        {
            get
            {
                return this.activeChannelNumberValidator;
            }
            set
            {
                this.activeChannelNumberValidator = value;
            }
        }


        /// <summary>
        /// The active channel enum is cast straight to an int index, with no bounds check here.
        /// </summary>
        public IChannel ActiveChannel
        {
            get
            {
                return this.ChannelList[(int)this.activeChannelNumber];
            }
        }

        /// <summary>
        /// The key is unboxed to int, so it must hold an int or an int-based enum value; any other
        /// type throws InvalidCastException. The setter replaces the list entry without touching
        /// display flags, count or layout.
        /// </summary>
        IChannel IChannelCollection.this[object key]
        {
            get
            {
                return this.ChannelList[(int)key];
            }
            set
            {
                this.ChannelList[(int)key] = value;
            }
        }

        public MTEnum.ChannelEnum ActiveChannelNumber
        {
            get
            {
                return this.activeChannelNumber;
            }
            set
            {
                // Starts from the current channel; Validate may replace bestGuessChannel through
                // the ref argument with the value to use.
                MTEnum.ChannelEnum bestGuessChannel = this.activeChannelNumber;
                try
                {
                    try
                    {
                        // If Validate throws, the finally block below still applies
                        // bestGuessChannel and raises the event before the exception leaves the
                        // setter.
                        this.ActiveChannelNumberValidator.Validate(value, ref bestGuessChannel);
                    }
                    catch (ObneTec.VNAException.VNAArgumentException ex)
                    {
                        throw ex;
                    }
                }
                finally
                {
                    // A displayed channel is accepted as is.
                    if (this.ChannelList[(int)bestGuessChannel].IsDisplay)
                    {
                        this.activeChannelNumber = bestGuessChannel;
                    }
                    else
                    {
                        // The loop stops at the first hidden index, and one less than that is the
                        // last channel of the leading displayed run. Example: channels 0 to 3
                        // shown and bestGuessChannel 6: the loop breaks at 4, lastDisplayed
                        // becomes 3, and the active channel is set to 3.
                        int start = 0;
                        int end = this.ChannelList.Count;
                        int lastDisplayed = start;
                        for (int i = start; i < end; i++)
                        {
                            lastDisplayed = i;
                            if (!this.ChannelList[i].IsDisplay)
                            {
                                break;
                            }
                        }
                        lastDisplayed--;
                        // When the hidden guess lies at or below the end of the leading displayed
                        // run, the active channel keeps its previous value.
                        if (((int)bestGuessChannel) > lastDisplayed)
                        {
                            this.activeChannelNumber = (MTEnum.ChannelEnum)lastDisplayed;
                        }
                    }
                    // Fires on every call to this setter, including when the number did not change
                    // or validation threw, and carries the resulting number.
                    if (this.ActiveChannelChange != null)
                    {
                        this.ActiveChannelChange(this, new ObneTec.OneParamEventArg<MTEnum.ChannelEnum>(this.activeChannelNumber));
                    }
                }
            }
        }

        /// <summary>
        /// Counts every channel in the list, not only displayed ones; NumOfDisplayChannels gives
        /// the shown count.
        /// </summary>
        public int Count
        {
            get
            {
                return this.ChannelList.Count;
            }
        }

        /// <summary>
        /// Clears IsDisplay from index start to the end of the list. SetNewLayout passes the new
        /// display count, so everything after the first N channels is hidden.
        /// </summary>
        private void SetIsDisplay(int start)
        {
            for (int i = start; i < this.ChannelList.Count; i++)
            {
                ((IIChannel)this.ChannelList[i]).IsDisplay = false;
            }
        }

        /// <summary>
        /// Maps a displayed-channel count to the first variant of the matching layout. Counts with
        /// no layout, such as 0, 5, 14 or 20, fall to the default and get C16.
        /// </summary>
        private MTEnum.ChannelSubChannelLayoutEnum findProperLayout(int num)
        {
            MTEnum.ChannelSubChannelLayoutEnum layoutToUse = MTEnum.ChannelSubChannelLayoutEnum.C1;
            switch (num)
            {
                case 1:
                    layoutToUse = MTEnum.ChannelSubChannelLayoutEnum.C1;
                    break;
                case 2:
                    layoutToUse = MTEnum.ChannelSubChannelLayoutEnum.C2a;
                    break;
                case 3:
                    layoutToUse = MTEnum.ChannelSubChannelLayoutEnum.C3a;
                    break;
                case 4:
                    layoutToUse = MTEnum.ChannelSubChannelLayoutEnum.C4a;
                    break;
                case 6:
                    layoutToUse = MTEnum.ChannelSubChannelLayoutEnum.C6a;
                    break;
                case 8:
                    layoutToUse = MTEnum.ChannelSubChannelLayoutEnum.C8a;
                    break;
                case 9:
                    layoutToUse = MTEnum.ChannelSubChannelLayoutEnum.C9a;
                    break;
                case 10:
                    layoutToUse = MTEnum.ChannelSubChannelLayoutEnum.C10a;
                    break;
                case 12:
                    layoutToUse = MTEnum.ChannelSubChannelLayoutEnum.C12a;
                    break;
                case 16:
                    layoutToUse = MTEnum.ChannelSubChannelLayoutEnum.C16;
                    break;
                default:
                    layoutToUse = MTEnum.ChannelSubChannelLayoutEnum.C16;
                    break;
            }
            return layoutToUse;
        }

        /// <summary>
        /// Reverses findProperLayout over all variants; None and any layout not listed return 1.
        /// </summary>
        private int GetNumChanInLayout(MTEnum.ChannelSubChannelLayoutEnum layout)
        {
            int result = 1;
            switch (layout)
            {
                case MTEnum.ChannelSubChannelLayoutEnum.C1:
                    result = 1;
                    break;
                case MTEnum.ChannelSubChannelLayoutEnum.C2a:
                case MTEnum.ChannelSubChannelLayoutEnum.C2b:
                    result = 2;
                    break;
                case MTEnum.ChannelSubChannelLayoutEnum.C3a:
                case MTEnum.ChannelSubChannelLayoutEnum.C3b:
                case MTEnum.ChannelSubChannelLayoutEnum.C3c:
                case MTEnum.ChannelSubChannelLayoutEnum.C3d:
                case MTEnum.ChannelSubChannelLayoutEnum.C3e:
                case MTEnum.ChannelSubChannelLayoutEnum.C3f:
                    result = 3;
                    break;
                case MTEnum.ChannelSubChannelLayoutEnum.C4a:
                case MTEnum.ChannelSubChannelLayoutEnum.C4b:
                case MTEnum.ChannelSubChannelLayoutEnum.C4c:
                    result = 4;
                    break;
                case MTEnum.ChannelSubChannelLayoutEnum.C6a:
                case MTEnum.ChannelSubChannelLayoutEnum.C6b:
                    result = 6;
                    break;
                case MTEnum.ChannelSubChannelLayoutEnum.C8a:
                case MTEnum.ChannelSubChannelLayoutEnum.C8b:
                    result = 8;
                    break;
                case MTEnum.ChannelSubChannelLayoutEnum.C9a:
                    result = 9;
                    break;
                case MTEnum.ChannelSubChannelLayoutEnum.C10a:
                case MTEnum.ChannelSubChannelLayoutEnum.C10b:
                    result = 10;
                    break;
                case MTEnum.ChannelSubChannelLayoutEnum.C12a:
                case MTEnum.ChannelSubChannelLayoutEnum.C12b:
                    result = 12;
                    break;
                case MTEnum.ChannelSubChannelLayoutEnum.C16:
                    result = 16;
                    break;
            }
            return result;
        }

        public MTEnum.ChannelSubChannelLayoutEnum ChannelLayout
        {
            get
            {
                return this.channelLayout;
            }
            set
            {
                // result starts as the current layout and may be replaced by the validator through
                // the ref argument before it is applied. Assigning the current layout does
                // nothing, so no event fires.
                MTEnum.ChannelSubChannelLayoutEnum result = this.channelLayout;
                if (value != this.channelLayout)
                {
                    try
                    {
                        // In the troubleshooting state only C1 is accepted. Any other layout
                        // throws before the validator runs, and the layout stays unchanged.
                        if (this.SysCtrl.SystemState == MTEnum.SystemStateEnum.Troubleshooting)
                            if (value != MTEnum.ChannelSubChannelLayoutEnum.C1)
                                throw new ObneTec.VNAException.VNAArgumentException(ObneTec.VNAException.ExceptionEnum.VNAArgumentError,
                                    "Only 1 channel allow in Troubleshooting", "ChannelLayout");

                        this.ChannelLayoutValidator.Validate(value, ref result);
                        // Runs even when the validator returned the current layout, which repeats
                        // the display update and its events.
                        this.SetNewLayout(result);
                    }
                    catch (ObneTec.VNAException.VNAArgumentException ex)
                    {
                        throw ex;
                    }

                }
            }
        }

        /// <summary>
        /// Marks the layout's first N channels displayed and hides the rest. It sets the display
        /// count and the active-channel upper bound, then raises the layout event and moves the
        /// active channel back inside the new bound if needed. Last, it flags the change with the
        /// system control. The list must hold at least N channels.
        /// </summary>
        private void SetNewLayout(MTEnum.ChannelSubChannelLayoutEnum result)
        {
            // Starts as the current active channel, so a layout with no case here, such as None,
            // never moves the active channel.
            MTEnum.ChannelEnum 	bestNumberOfActiveChan= this.ActiveChannelNumber;

            // The field is updated before NumOfDisplayChannels is set below. That setter then
            // finds the count already matches the new layout and does not call back into
            // ChannelLayout.
            this.channelLayout = result;

            switch (result)
            {
                case MTEnum.ChannelSubChannelLayoutEnum.C1:
                    ((IIChannel)this.ChannelList[0]).IsDisplay = true;
                    // Going through the property raises NumberOfChanDisplayEvent; for the counts
                    // used in these cases its rounding returns the same number.
                    this.NumOfDisplayChannels = 1;
                    bestNumberOfActiveChan = MTEnum.ChannelEnum.Ch1;
                    // Hides channels from index 1 onward.
                    this.SetIsDisplay(this.numberOfDisplayChannels);
                    // Ch1 becomes the highest channel the active-channel validator accepts while
                    // this layout is shown.
                    this.ActiveChannelNumberValidator.ValidationSpec.Max = bestNumberOfActiveChan;
                    break;
                case MTEnum.ChannelSubChannelLayoutEnum.C2a:
                case MTEnum.ChannelSubChannelLayoutEnum.C2b:
                    ((IIChannel)this.ChannelList[0]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[1]).IsDisplay = true;
                    this.NumOfDisplayChannels = 2;
                    this.SetIsDisplay(this.numberOfDisplayChannels);
                    bestNumberOfActiveChan = MTEnum.ChannelEnum.Ch2;
                    this.ActiveChannelNumberValidator.ValidationSpec.Max = bestNumberOfActiveChan;
                    break;
                case MTEnum.ChannelSubChannelLayoutEnum.C3a:
                case MTEnum.ChannelSubChannelLayoutEnum.C3b:
                case MTEnum.ChannelSubChannelLayoutEnum.C3c:
                case MTEnum.ChannelSubChannelLayoutEnum.C3d:
                case MTEnum.ChannelSubChannelLayoutEnum.C3e:
                case MTEnum.ChannelSubChannelLayoutEnum.C3f:
                    ((IIChannel)this.ChannelList[0]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[1]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[2]).IsDisplay = true;
                    this.NumOfDisplayChannels = 3;
                    this.SetIsDisplay(this.numberOfDisplayChannels);
                    bestNumberOfActiveChan = MTEnum.ChannelEnum.Ch3;
                    this.ActiveChannelNumberValidator.ValidationSpec.Max = bestNumberOfActiveChan;
                    break;

                case MTEnum.ChannelSubChannelLayoutEnum.C4a:
                case MTEnum.ChannelSubChannelLayoutEnum.C4b:
                case MTEnum.ChannelSubChannelLayoutEnum.C4c:
                    ((IIChannel)this.ChannelList[0]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[1]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[2]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[3]).IsDisplay = true;
                    // Example for C4a, C4b or C4c: channels 0 to 3 are shown, the count becomes 4,
                    // channels from index 4 are hidden and the maximum becomes Ch4. An active Ch9
                    // is then moved to Ch4 further down.
                    this.NumOfDisplayChannels = 4;
                    this.SetIsDisplay(this.numberOfDisplayChannels);
                    bestNumberOfActiveChan = MTEnum.ChannelEnum.Ch4;
                    this.ActiveChannelNumberValidator.ValidationSpec.Max = bestNumberOfActiveChan;
                    break;

                case MTEnum.ChannelSubChannelLayoutEnum.C6a:
                case MTEnum.ChannelSubChannelLayoutEnum.C6b:
                    ((IIChannel)this.ChannelList[0]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[1]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[2]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[3]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[4]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[5]).IsDisplay = true;
                    this.NumOfDisplayChannels = 6;
                    this.SetIsDisplay(this.numberOfDisplayChannels);
                    bestNumberOfActiveChan = MTEnum.ChannelEnum.Ch6;
                    this.ActiveChannelNumberValidator.ValidationSpec.Max = bestNumberOfActiveChan;
                    break;

                case MTEnum.ChannelSubChannelLayoutEnum.C8a:
                case MTEnum.ChannelSubChannelLayoutEnum.C8b:
                    ((IIChannel)this.ChannelList[0]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[1]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[2]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[3]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[4]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[5]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[6]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[7]).IsDisplay = true;
                    this.NumOfDisplayChannels = 8;
                    this.SetIsDisplay(this.numberOfDisplayChannels);
                    bestNumberOfActiveChan = MTEnum.ChannelEnum.Ch8;
                    this.ActiveChannelNumberValidator.ValidationSpec.Max = bestNumberOfActiveChan;
                    break;

                case MTEnum.ChannelSubChannelLayoutEnum.C9a:
                    ((IIChannel)this.ChannelList[0]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[1]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[2]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[3]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[4]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[5]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[6]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[7]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[8]).IsDisplay = true;
                    this.NumOfDisplayChannels = 9;
                    this.SetIsDisplay(this.numberOfDisplayChannels);
                    bestNumberOfActiveChan = MTEnum.ChannelEnum.Ch9;
                    this.ActiveChannelNumberValidator.ValidationSpec.Max = bestNumberOfActiveChan;
                    break;

                case MTEnum.ChannelSubChannelLayoutEnum.C10a:
                case MTEnum.ChannelSubChannelLayoutEnum.C10b:
                    ((IIChannel)this.ChannelList[0]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[1]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[2]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[3]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[4]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[5]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[6]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[7]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[8]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[9]).IsDisplay = true;
                    this.NumOfDisplayChannels = 10;
                    this.SetIsDisplay(this.numberOfDisplayChannels);
                    bestNumberOfActiveChan = MTEnum.ChannelEnum.Ch10;
                    this.ActiveChannelNumberValidator.ValidationSpec.Max = bestNumberOfActiveChan;
                    break;

                case MTEnum.ChannelSubChannelLayoutEnum.C12a:
                case MTEnum.ChannelSubChannelLayoutEnum.C12b:
                    ((IIChannel)this.ChannelList[0]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[1]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[2]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[3]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[4]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[5]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[6]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[7]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[8]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[9]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[10]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[11]).IsDisplay = true;
                    this.NumOfDisplayChannels = 12;
                    this.SetIsDisplay(this.numberOfDisplayChannels);
                    bestNumberOfActiveChan = MTEnum.ChannelEnum.Ch12;
                    this.ActiveChannelNumberValidator.ValidationSpec.Max = bestNumberOfActiveChan;
                    break;

                case MTEnum.ChannelSubChannelLayoutEnum.C16:
                    ((IIChannel)this.ChannelList[0]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[1]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[2]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[3]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[4]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[5]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[6]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[7]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[8]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[9]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[10]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[11]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[12]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[13]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[14]).IsDisplay = true;
                    ((IIChannel)this.ChannelList[15]).IsDisplay = true;
                    // All sixteen listed channels were just marked shown, so this case does not
                    // call SetIsDisplay.
                    this.NumOfDisplayChannels = 16;
                    bestNumberOfActiveChan = MTEnum.ChannelEnum.Ch16;
                    this.ActiveChannelNumberValidator.ValidationSpec.Max = bestNumberOfActiveChan;
                    break;
                default:
                    break;
            }
            // Raised before the active channel is clamped, so handlers see the new layout while
            // ActiveChannelNumber may still exceed the new maximum.
            if (this.ChannelLayoutChange != null)
            {
                this.ChannelLayoutChange(this, new ObneTec.OneParamEventArg<MTEnum.ChannelSubChannelLayoutEnum>(channelLayout));
            }

            // Compares in enum order. The clamp goes through the ActiveChannelNumber setter, which
            // validates against the new maximum and raises its own event.
            if (this.ActiveChannelNumber > bestNumberOfActiveChan)
            {
                this.ActiveChannelNumber = bestNumberOfActiveChan;
            }

            // The action bits come from the layout validator's spec, not the active-channel one.
            // SettingChanges is called last, after every event of this change.
            this.SysCtrl.ActionClass.ActionFlag.SetOn(this.channelLayoutValidator.ValidationSpec.ActionNeeded);
            this.SysCtrl.ActionClass.SettingChanges();
        }

        /// <summary>
        /// Enumerates all channels, shown or hidden, in list order. Adding to or removing from
        /// ChannelList during enumeration makes the enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerator<IChannel> GetEnumerator()
        {
            return this.ChannelList.GetEnumerator();
        }

        /// <summary>
        /// Rounds a requested count up when growing: 5 gives 6, 7 gives 8 and 11 gives 12. The
        /// values 13, 14 and 15 become 14, 15 and 16. Anything else not listed, such as 0 or 20,
        /// gives 1.
        /// </summary>
        private int GetAllowableNumChannels(int numChan)
        {
            int resultNum=1;
            switch (numChan)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 6:
                case 8:
                case 9:
                case 10:
                case 12:
                case 16:
                    resultNum = numChan;
                    break;

                case 5:
                case 7:
                case 11:
                case 13:
                case 14:
                case 15:
                    resultNum = numChan + 1;
                    break;

                default:
                    break;
            }
            return resultNum;
        }

       /// <summary>
       /// Rounds a requested count down when shrinking: 5 gives 4, 7 gives 6 and 11 gives 10, while
       /// 13, 14 and 15 all give 12. Counts without a case give 1.
       /// </summary>
       private int GetMinAllowableNumChannels(int numChan)
        {
            int resultNum=1;
            switch (numChan)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 6:
                case 8:
                case 9:
                case 10:
                case 12:
                case 16:
                    resultNum = numChan;
                    break;

                case 5:
                case 7:
                case 11:
                case 13:
                    resultNum = numChan - 1;
                    break;

                case 14:
                    resultNum = numChan - 2;
                    break;

                case 15:
                    resultNum = numChan - 3;
                    break;

                default:
                    break;
            }
            return resultNum;
        }


        /// <summary>
        /// Setting the count rounds it and then changes ChannelLayout when the current layout holds
        /// a different number of channels. SetNewLayout then sets this property again with the
        /// layout's own count.
        /// </summary>
        public int NumOfDisplayChannels
        {
            get
            {
                return this.numberOfDisplayChannels;
            }
            set
            {
                // Assigning the current count does nothing and raises no event.
                if (value != this.numberOfDisplayChannels)
                {
                    try
                    {
                        // Troubleshooting allows only one channel. A rejected value leaves the
                        // count unchanged, though the finally block below still raises the event.
                        if (this.SysCtrl.SystemState == MTEnum.SystemStateEnum.Troubleshooting)
                            if (value != 1)
                                throw new ObneTec.VNAException.VNAArgumentException(ObneTec.VNAException.ExceptionEnum.VNAArgumentError,
                                    "Only 1 channel allow in Troubleshooting", "ChannelLayout");

                        if (value > 1 && this.SysCtrl.SystemState == MTEnum.SystemStateEnum.Troubleshooting)
                        {
                            this.numberOfDisplayChannels= 1;
                            throw new ObneTec.VNAException.VNAArgumentException(ObneTec.VNAException.ExceptionEnum.VNAArgumentError,
                                "Only 1 channel allow in Troubleshooting", "ChannelLayout");
                        }

                        // Negative values become 1. Otherwise shrinking rounds down and growing
                        // rounds up, so the direction of change decides the result: from 8,
                        // setting 7 gives 6, while from 4, setting 7 gives 8.
                        if (value < 0)
                        {
                            this.numberOfDisplayChannels = 1;
                        }
                        else if (value < this.numberOfDisplayChannels)
                        {
                            this.numberOfDisplayChannels = this.GetMinAllowableNumChannels(value);
                        }
                        else
                        {
                            this.numberOfDisplayChannels = this.GetAllowableNumChannels(value);
                        }

                        //We try to select an appropiate layout
                        if (this.numberOfDisplayChannels != this.GetNumChanInLayout(this.ChannelLayout))
                        {
                            // Example: from C4a, setting 13 rounds to 14, and findProperLayout(14)
                            // falls to C16. SetNewLayout then sets this property again to 16, so
                            // the final count is 16 and the event is raised twice, both times with
                            // 16.
                            this.ChannelLayout = this.findProperLayout(this.numberOfDisplayChannels);
                        }
                    }
                    catch (ObneTec.VNAException.VNAArgumentException ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // Raised after every attempt that differs from the current count,
                        // including failed ones, and carries the count in effect at that point.
                        if (this.NumberOfChanDisplayChange != null)
                        {
                            this.NumberOfChanDisplayChange(this, new ObneTec.OneParamEventArg<int>(this.numberOfDisplayChannels));
                        }
                    }
                }
            }
        }

        #region Internal/IIChannelCollection Members
        /// <summary>
        /// Steps forward through the displayed channels and wraps to Ch1 after the last one. The
        /// comparison treats the displayed channels as the first NumOfDisplayChannels entries of
        /// the list.
        /// </summary>
        public void NextChanActive()
        {
            if ((int)this.activeChannelNumber < this.NumOfDisplayChannels - 1)
            {
                this.ActiveChannelNumber = this.ActiveChannelNumber + 1;
            }
            else
            {
                this.ActiveChannelNumber = MTEnum.ChannelEnum.Ch1;
            }
        }

        public void PrevChanActive()
        {
            // At the lowest channel the request wraps to Ch16. The ActiveChannelNumber setter's
            // validation and display check then decide which channel actually becomes active.
            if (this.activeChannelNumber > 0)
            {
                this.ActiveChannelNumber = this.ActiveChannelNumber - 1;
            }
            else
            {
                this.ActiveChannelNumber = MTEnum.ChannelEnum.Ch16;
            }
        }

        #endregion




        public void InformEndOfFinalData(MTEnum.ChannelEnum chanNum)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Copies the active channel's division count to every channel in the list, hidden ones and
        /// the active one included.
        /// </summary>
        public void SetActiveChannelDivToAllChan()
        {
            ushort divNum = this.ActiveChannel.NumberOfDivision;
            foreach (IChannel chan in this.ChannelList)
            {
                chan.NumberOfDivision = divNum;
            }
        }
    }
}
