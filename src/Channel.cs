/*
 * Holds the settings and sweep coordination for one measurement channel. It stores the title,
 * title mode, division count, sampler bounce and the selected application, and raises a change
 * event for each through synchronized event accessors. ApplicationType picks one of three
 * application objects, and most actions then go through the current one. RestartSweep,
 * WaitFullSweepAndInformListener and two post-processing event handlers share the restartSent,
 * listen and count fields to count completed sweeps and then signal FinalDataEOS. The remaining
 * members work out point-count and frequency limits from the instrument model, options, external
 * sources and any existing calibration, and save or restore the channel through serialization.
 */
#region Using directives

using System;
using System.Runtime.Serialization;
using System.Threading;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using ObneTec;
using ObneTec.Sweep;
using VallaLio.Impl.Validation;


#endregion

namespace VallaLio.Impl
{
    // Interface describes the members that are being exposed for the GUI
    // access.
    [Serializable()]
    internal class Channel : MTSerializable, IIChannel, ISerializable
    {
        #region Private members
        /// <summary>
        /// Set only through the private AbortRequestPending property by AbortPostProcessingAndWait.
        /// It is cleared only by ClearAbortPending, and other code reads it through IsAbortPending.
        /// </summary>
        private bool abortRequestPending = false;
        /// <summary>
        /// Released by AcknowledgeAbortPending and waited on by AbortPostProcessingAndWait. Because
        /// it is auto-reset, each Set releases one wait and then the event returns to the
        /// unsignalled state.
        /// </summary>
        private AutoResetEvent AbortRequestAckEvent = new AutoResetEvent(false);
        /// <summary>
        /// Timeout in milliseconds for the abort acknowledgment wait. When it expires the wait
        /// returns whether or not an acknowledgment arrived.
        /// </summary>
        int waitTime = 300;//300 ms         

        public object SynObject = new object();

        /// <summary>
        /// The delegate fields are marked NonSerialized, so they are not written out, and a
        /// deserialized channel starts with no subscribers on any of its events.
        /// </summary>
        [NonSerialized]
        private EventHandler applicationChange;
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<ushort>> numberOfDivisionChange;
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<string>> channelTitleChange;
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<bool>> channelTitleModeChange;
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<MTEnum.ChannelEnum>> finalDataEndOfSweep;
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<MTEnum.ChannelStateEnum>> channelStateChange;
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<MTEnum.SegSweepType>> horizontalSweepTypeChange;
        /// <summary>
        /// The public constructor creates this event. The deserialization constructor does not, so
        /// on a deserialized instance it stays null until FinalDataEOS is assigned through the
        /// internal setter.
        /// </summary>
        [NonSerialized]
        private AutoResetEvent finalDataEos;       

        //properties
        string title;
        bool titlemode;
        /// <summary>
        /// The channel starts INITIALIZED, and InitializeFromClone and SetToDefault put it back in
        /// this state.
        /// </summary>
        MTEnum.ChannelStateEnum channelState = MTEnum.ChannelStateEnum.INITIALIZED;

        /// <summary>
        /// HorizontalSweepType and ChannelSynchObject index this dictionary with
        /// TRANSMISSION_REFLECTION, so that key must be present before either is read.
        /// </summary>
        IDictionary<MTEnum.ApplicationEnum, IApplication> applicationObjects;
        /// <summary>
        /// Only the ApplicationType setter changes this value, and that setter also switches the
        /// current application to match.
        /// </summary>
        MTEnum.ApplicationEnum applicationType;
        MTEnum.ChannelEnum channelNumber;
        /// <summary>
        /// The ApplicationType setter assigns this field together with currentApplicationInt, so
        /// both refer to the same application object through two interfaces.
        /// </summary>
        IApplication currentApplication;
        IExtAnalogOut extAnalogOut;
        ITransmissionReflection transmissionReflection;
        IHarmonic harmonic;
        IThirdOrderModulation iMD;

        bool isDisplay;
        IPortCollection portCollection;
        ushort numberOfDivision;

        /// <summary>
        /// Number of end-of-sweep events to count before the wait is signalled.
        /// HandleWFSAndInformListener sets it to either count or 2 * count.
        /// </summary>
        int fullSweepCountNeeded = 1;

        // Member objects
        Validator<ushort> numberOfDivisionValidator;

        /// <summary>
        /// The Function value of this hold object decides whether sweeps are triggered one at a
        /// time (SINGLE or SINGLE_HOLD) or restarted.
        /// </summary>
        ObneTec.Sweep.IHold hold;

        IIApplicationBase currentApplicationInt;

        IPolarSetup polarSetup;
        IExternalSrcChanConfigCollection extSrcChanConfigCollection;
        IInternalSrcChanConfigCollection intSrcChanConfigCollection;

        /// <summary>
        /// True exactly while PostProcessingParam_FinalDataEndSweepEvent is attached to the current
        /// application's FinalDataEndSweepEvent, because the ListenForFullSweep setter attaches or
        /// detaches the handler only when this value changes.
        /// </summary>
        bool listenForFullSweep = false;
        IIChannelCollection parent;

        /// <summary>
        /// RestartSweep sets this flag and the next HandleWFSAndInformListener call clears it. It
        /// decides whether that wait counts count sweeps or twice as many.
        /// </summary>
        bool restartSent = false;

        /// <summary>
        /// Incremented by the end-of-sweep handler and compared with fullSweepCountNeeded. Each new
        /// wait resets it to 0.
        /// </summary>
        int fullSweepCount = 0;

        /// <summary>
        /// True while the SweepRestartEvent handler is attached. While it is true, end-of-sweep
        /// events are not counted.
        /// </summary>
        private bool listenToStartEvent = false;
        /// <summary>
        /// Setting this through WfsSent to true also clears wfsCompleted, so a new wait never
        /// starts out reporting completion.
        /// </summary>
        private bool wfsSent = false;
        bool wfsCompleted = false;

        bool samplerBounce = false;

        /// <summary>
        /// Fallback value for IsRcvrOffsetOptionAvail, used when SysConfig is null. It is restored
        /// from the serialized "RcvrOffsetOptions" entry.
        /// </summary>
        private bool rcvrOffsetOptionsAvailable = false;
        #endregion

        #region Constructor
        /// <summary>
        /// Sets up only the parent, the completion event and the default of 10 divisions. The
        /// validator, hold, applications and the other collaborators are assigned later through the
        /// internal setters, and the NumberOfDivision setter needs both the validator and
        /// CurrentApplicationInt to be in place.
        /// </summary>
        public Channel(IIChannelCollection parent, ISystemControl sysCtrl)
            : base(sysCtrl)
        {
            Parent = parent;
            // Created unsignalled so that a waiter blocks until the end-of-sweep handler reaches
            // the needed count.
            FinalDataEOS = new AutoResetEvent(false);
            numberOfDivision = 10;
        }
        #endregion
        #region Serialization and Deserialization
        /// <summary>
        /// Restores the channel from the keys written by GetObjectData. Failures in the outer block
        /// are logged and rethrown. The inner block reads entries that may be missing: the first
        /// missing one ends the block quietly, so every later inner field keeps its default. For
        /// example, if "Hold" is absent, the title mode, the option flag and the internal source
        /// collection are not read either.
        /// </summary>
        private Channel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                title = info.GetString("Title");
                // GetType on the current field value only supplies the runtime type to GetValue,
                // here the enum type, so the value the field holds at this point does not matter.
                channelNumber = (MTEnum.ChannelEnum)info.GetValue("ChannelNumber", this.ChannelNumber.GetType());
                isDisplay = (bool)info.GetValue("IsDisplay", this.IsDisplay.GetType());
                numberOfDivision = (ushort)info.GetValue("NumberOfDivision", numberOfDivision.GetType());
                currentApplication = (IApplication)info.GetValue("CurrentApplication", typeof(TransmisionReflection));
                transmissionReflection = (TransmisionReflection)info.GetValue("TransmisionReflection", typeof(TransmisionReflection));
                applicationType = (MTEnum.ApplicationEnum)info.GetValue("ApplicationType", typeof(MTEnum.ApplicationEnum));
                try
                {
                    hold = (ObneTec.Sweep.IHold)info.GetValue("Hold", typeof(ObneTec.Sweep.IHold));
                    titlemode = info.GetBoolean("ChannelTitleMode");
                    rcvrOffsetOptionsAvailable = info.GetBoolean("RcvrOffsetOptions");
                    this.intSrcChanConfigCollection = (IInternalSrcChanConfigCollection)info.GetValue("InternalSourceChanColl", typeof(IInternalSrcChanConfigCollection));
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of Channel.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Writes the channel under the same keys the deserialization constructor reads. It reads
        /// currentApplication.SubChannelLayout, so currentApplication must not be null; otherwise
        /// the exception is logged and rethrown. A failure inside the inner block, including in
        /// base.GetObjectData, is swallowed, and the entries after it are left out.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("Title", title);
                info.AddValue("ChannelNumber", channelNumber);
                info.AddValue("IsDisplay", isDisplay);
                info.AddValue("NumberOfDivision", numberOfDivision);
                info.AddValue("SubChannelLayout", currentApplication.SubChannelLayout);
                info.AddValue("CurrentApplication", CurrentApplication);
                info.AddValue("TransmisionReflection", transmissionReflection);
                info.AddValue("ApplicationType", applicationType);
                try
                {
                    base.GetObjectData(info, context);
                    info.AddValue("Hold", this.hold);
                    info.AddValue("ChannelTitleMode", this.titlemode);
                    // Writes the live option value, taken from SysConfig when one is present,
                    // rather than the raw field, so the saved flag matches the configuration at
                    // save time.
                    info.AddValue("RcvrOffsetOptions", this.IsRcvrOffsetOptionAvail);
                    info.AddValue("InternalSourceChanColl", this.intSrcChanConfigCollection);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of Channel.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Copies the title, display flag, division count and title mode from another channel. All
        /// except IsDisplay go through their property setters, so validation runs and change events
        /// fire. Any exception is logged and not rethrown, which leaves the fields copied before
        /// the failure in place.
        /// </summary>
        internal void InitializeFromClone(IChannel clone)
        {
            try
            {
                ChannelTitle = clone.ChannelTitle;
                this.isDisplay = clone.IsDisplay;
                // The setter rounds an odd value to an even one and validates it. A
                // VNAArgumentException it throws ends this method through the catch below.
                NumberOfDivision = clone.NumberOfDivision;
                ChannelTitleMode = clone.ChannelTitleMode;
                // The state is only assigned when it differs, so listeners get no
                // ChannelStateChangeEvent when the channel is already INITIALIZED.
                if (ChannelState != MTEnum.ChannelStateEnum.INITIALIZED)
                {
                    ChannelState = MTEnum.ChannelStateEnum.INITIALIZED;
                }

            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of channel.", ex);
            }

        }

        internal void SetToDefault()
        {
           try
            {
                // The default title is the enum name of the channel number, as produced by
                // ToString.
                ChannelTitle = ChannelNumber.ToString();
                ChannelTitleMode = false;
                NumberOfDivision = 10;
                if (ChannelState != MTEnum.ChannelStateEnum.INITIALIZED)
                {
                    ChannelState = MTEnum.ChannelStateEnum.INITIALIZED;
                }
                // The SamplerBounce setter flags a DSP translation change and raises its event
                // even when the value is already false.
                SamplerBounce = false;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of channel.", ex);
            }

        }

        #endregion
        #region Internal properties
        internal IIChannelCollection Parent
        {
            get { return parent; }
            set
            {
                parent = value;
            }
        }

        internal Validator<ushort> NumberOfDivisionValidator
        {
            get { return numberOfDivisionValidator; }
            set
            {
                numberOfDivisionValidator = value;
            }
        }
        #endregion

        #region IChannel Members
        #region Public Properties

        public event EventHandler ApplicationChangeEvent
        {
            // MethodImplOptions.Synchronized on these instance accessors locks on this, which is
            // the same monitor WFSCompleted uses, so subscribing, unsubscribing and that setter
            // never run at the same time. The events themselves are raised without taking that
            // lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                applicationChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                applicationChange -= value;
            }
        }

        public event EventHandler<ThreeParamEventArgs<ushort>> NumberOfDivisionChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                numberOfDivisionChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                numberOfDivisionChange -= value;
            }
        }

        public event EventHandler<ThreeParamEventArgs<string>> ChannelTitleChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                channelTitleChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                channelTitleChange -= value;
            }
        }

        public event EventHandler<ThreeParamEventArgs<bool>> ChannelTitleModeChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                channelTitleModeChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                channelTitleModeChange -= value;
            }
        }

        public event EventHandler<ThreeParamEventArgs<MTEnum.ChannelEnum>> FinalDataEndOfSweepEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                finalDataEndOfSweep += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                finalDataEndOfSweep -= value;
            }
        }

        public event EventHandler<ThreeParamEventArgs<MTEnum.ChannelStateEnum>> ChannelStateChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                channelStateChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                channelStateChange -= value;
            }
        }

        public event EventHandler<ThreeParamEventArgs<MTEnum.SegSweepType>> HorizontalSweepTypeChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                horizontalSweepTypeChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                horizontalSweepTypeChange -= value;
            }
        }

        // Indicates that the sampler bounce mode has changed.
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<bool>> samplerBounceChange;

        public event EventHandler<ThreeParamEventArgs<bool>> SamplerBounceChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                samplerBounceChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                samplerBounceChange -= value;
            }
        }

        //The source PortMapping changes and external sampler settings
        //changes can lead to the receivers being moved to non existent ports, i.e. reassigned to 
        //ports for which no instance of RGTracker exists. This lead to crash. We now make the return
        //strength depend on the option and add valid default values of ports for all the receivers. If the Rcvr offset options is not available
        //simple return dsp strength value.
        private bool IsRcvrOffsetOptionAvail
        {
            // The live SysConfig option flag takes precedence. The field restored from
            // serialization is used only when no SysConfig is available.
            get
            {
                bool result = this.rcvrOffsetOptionsAvailable;
                if (this.SysConfig != null)
                {
                    result = this.SysConfig.OptionsAvailable.ReceiverOffset_007;
                }
                return result;
            }
        }
        

        /// <summary>
        /// Abort pending boolean variable .
        /// </summary>
        private bool AbortRequestPending
        {
            get { return abortRequestPending; }
            set { abortRequestPending = value; }        
        }

        public bool IsAbortPending { get { return abortRequestPending; } }

        public void ClearAbortPending() { AbortRequestPending = false; }

        /// <summary>
        /// Abort Pending and Wait
        /// </summary>
        public void AbortPostProcessingAndWait()
        {            
            // The abort handshake only runs in CONT hold mode, and in any other mode the method
            // returns at once. The event is reset before the flag is raised so that an older
            // acknowledgment cannot release the wait early. The wait ends on
            // AcknowledgeAbortPending or after waitTime (300 ms), and the pending flag stays set
            // until ClearAbortPending is called.
            if (this.Hold.Function == MTEnum.HoldFunctionEnum.CONT)
            {
                this.AbortRequestAckEvent.Reset();
                this.AbortRequestPending = true;
                this.AbortRequestAckEvent.WaitOne(waitTime);
            }            
        }

        /// <summary>
        /// Acknowledge Abort
        /// </summary>
        public void AcknowledgeAbortPending()
        {
            // Releases a caller blocked in AbortPostProcessingAndWait. If nobody is waiting, the
            // signal stays set until the next Reset there.
            AbortRequestAckEvent.Set();
        }
        /// <summary>
        /// Channel Title
        /// </summary>
        public string ChannelTitle
        {
            get { return title; }
            // Every assignment raises ChannelTitleChangeEvent, even when the title has not
            // changed. The event carries the new title, the channel number and the application
            // type.
            set
            {
                title = value;

                if (channelTitleChange != null)
                {
                    ThreeParamEventArgs<string> titleArgs = new ThreeParamEventArgs<string>(title, ChannelNumber, ApplicationType);
                    channelTitleChange(this, titleArgs);
                }
            }
        }

        public bool ChannelTitleMode
        {
            get { return titlemode; }
            set
            {
                titlemode = value;

                if (channelTitleModeChange != null)
                {
                    channelTitleModeChange(this, new ThreeParamEventArgs<bool>(titlemode, ChannelNumber, ApplicationType));
                }
            }
        }

        public MTEnum.ChannelEnum ChannelNumber
        {
            get { return channelNumber; }
            internal set { channelNumber = value; }
        }

        /// <summary>
        /// An odd request is pushed one step away from the current value before validation. With a
        /// current value of 10, a request of 11 becomes 12 and a request of 9 becomes 8, so a
        /// single step up or down moves by two. Validate returns the accepted value through
        /// outValue.
        /// </summary>
        public ushort NumberOfDivision
        {
            get { return numberOfDivision; }
            set
            {
                ushort outValue = 5;

                try
                {
                    int reminder = value % 2;
                    if (reminder > 0)
                    {
                        if (value > numberOfDivision)
                            value++;
                        else
                            value--;
                    }
                    numberOfDivisionValidator.Validate(value, ref outValue);
                }
                catch (VNAException.VNAArgumentException ex)
                {
                    throw ex;
                }
                finally
                {
                    // The finally block applies the result. A real change sets the LocalPassThru
                    // action flag, commits the settings and rescales every trace. During the
                    // initialization phase the traces are rescaled even when the value is
                    // unchanged. The change event is raised in every case, including when the
                    // validator throws.
                    if (numberOfDivision != outValue)
                    {
                        numberOfDivision = outValue;
                        this.CurrentApplicationInt.AppActionClass.ActionFlag.SetOn(ActionClass.ActionBitField.Flag.LocalPassThru);
                        this.CurrentApplicationInt.AppActionClass.SettingChanges();
                        
                        foreach(ITrace trace in CurrentApplication.TraceCollection)
                        {
                            ((Scaling)trace.Scaling).NumberOfDivisionChanged(numberOfDivision);
                        }
                    }
                    else if (SysCtrl.InitializationPhase)
                    {
                        foreach (ITrace trace in CurrentApplication.TraceCollection)
                        {
                            ((Scaling)trace.Scaling).NumberOfDivisionChanged(numberOfDivision);
                        }
                    }

                    if (numberOfDivisionChange != null)
                    {
                        ThreeParamEventArgs<ushort> nAgargs = new ThreeParamEventArgs<ushort>(numberOfDivision, ChannelNumber, ApplicationType);
                        numberOfDivisionChange(this, nAgargs);
                    }
                }
            }
        }

        // Method Deals with autoscaling for select guis,		
        public void AutoScale()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public MTEnum.ApplicationEnum ApplicationType
        {
            get { return applicationType; }

            set
            {
                // Change Current Application here  and notify
                applicationType = value;

                // Only these three application types switch the current application. Any other
                // enum value updates applicationType but leaves CurrentApplication and
                // CurrentApplicationInt as they were.
                switch (applicationType)
                {
                    case MTEnum.ApplicationEnum.TRANSMISSION_REFLECTION:
                        {
                            CurrentApplication = (IApplication)this.transmissionReflection;
                            this.CurrentApplicationInt = (IIApplicationBase)this.transmissionReflection;
                            break;
                        }
                    case MTEnum.ApplicationEnum.HARMONIC:
                        {
                            this.CurrentApplication = this.harmonic;
                            this.CurrentApplicationInt = (IIApplicationBase)this.harmonic;
                            break;
                        }
                    case MTEnum.ApplicationEnum.THIRD_ORDER_MODULATION:
                        {
                            CurrentApplication = this.iMD;
                            this.CurrentApplicationInt = (IIApplicationBase)this.iMD;
                            break;
                        }
                }

                // The event is raised after the switch, so handlers already see the new current
                // application. Its arguments use the application type as the value.
                if (applicationChange != null)
                {
                    applicationChange(this, new ThreeParamEventArgs<MTEnum.ApplicationEnum>(applicationType, ChannelNumber, ApplicationType));
                }

                // Flags the new current application for a DSP measurement configuration update and
                // commits it, so the switch reaches the measurement setup.
                this.CurrentApplicationInt.AppActionClass.ActionFlag.SetOn(ActionClass.ActionBitField.Flag.DSPChannelMeasConfig);
                this.CurrentApplicationInt.AppActionClass.SettingChanges();
            }
        }

        public IExtAnalogOut ExtAnalogOut
        {
            get { return extAnalogOut; }
            internal set { extAnalogOut = value; }
        }

        public ITransmissionReflection TransmisionReflection
        {
            get { return transmissionReflection; }
            internal set { transmissionReflection = value; }
        }

        public IHarmonic HarmonicApplication
        {
            get { return harmonic; }
            internal set { harmonic = value; }
        }
        public IThirdOrderModulation ImdApplication
        {
            get { return iMD; }
            internal set { iMD = value; }
        }

        public bool IsDisplay
        {
            get { return isDisplay; }
            set
            {
                isDisplay = value;
            }
        }

        #endregion
        #region Member objects
       
        public ObneTec.Sweep.IHold Hold
        {
            get
            { return hold; }
            internal set { hold = value; }
        }

        public IApplication CurrentApplication
        {
            get { return currentApplication; }
            internal set { currentApplication = value; }
        }
        public IIApplicationBase CurrentApplicationInt
        {
            get { return currentApplicationInt; }
            set { this.currentApplicationInt = value; }
        }

        public IPortCollection PortCollection
        {
            get { return portCollection; }
            internal set { portCollection = value; }
        }

        public ISweepTime SweepTime
        {
            // SweepTime is stored on the current application rather than on the channel, so
            // switching ApplicationType changes which sweep time this property returns.
            get { return CurrentApplicationInt.SweepTime; }
            internal set { CurrentApplicationInt.SweepTime = value; }
        }

        public System.Collections.Generic.IDictionary<MTEnum.ApplicationEnum, IApplication>
            ApplicationObjects
        {
            get { return applicationObjects; }
            internal set { applicationObjects = value; }
        }

        public IPolarSetup PolarSetup
        {
            get { return polarSetup; }
            set { polarSetup = value; }
        }

        public IExternalSrcChanConfigCollection ExternalSrcControl
        {
            get { return this.extSrcChanConfigCollection; }
            internal set { this.extSrcChanConfigCollection = value; }
        }

        public IInternalSrcChanConfigCollection InternalSrcControl
        {
            get { return this.intSrcChanConfigCollection; }
            internal set { this.intSrcChanConfigCollection = value; }
        }

        #endregion

        #region State functions

        public MTEnum.ChannelStateEnum ChannelState
        {
            get
            {
                return channelState;
            }

            internal set
            {
                // Every assignment through this setter raises ChannelStateChangeEvent.
                // SetChannelStateWithoutEvent changes the state without notifying.
                this.channelState = value;
                if (this.channelStateChange != null)
                {
                    this.channelStateChange(this, new ThreeParamEventArgs<MTEnum.ChannelStateEnum>(channelState, ChannelNumber, ApplicationType));
                }
            }

        }

        // used during dln loading.
        public void SetChannelStateWithoutEvent(MTEnum.ChannelStateEnum state)
        {
            // Writes the state directly and raises no ChannelStateChangeEvent, unlike the
            // ChannelState setter.
            this.channelState = state;
        }

        private bool ListenToStartEvent
        {
            get { return this.listenToStartEvent; }
            set
            {
                // Setting this to true always resets the in-sync-with-DSP state, but the restart
                // handler is subscribed only on a false-to-true change, so it is attached at most
                // once. Setting it to false detaches the handler only if it was attached. Removal
                // with a fresh delegate works because delegates with the same target and method
                // compare equal.
                if (value == true)
                {
                    this.CurrentApplicationInt.AppActionClass.ResetChannelInSyncWithDSP();

                    if (this.listenToStartEvent == false)
                    {
                        this.CurrentApplication.AppAccessPoint.PostProcessingParam.SweepRestartEvent +=
                         new EventHandler(PostProcessingParam_SweepRestartEvent);
                    }
                }
                else
                {
                    if (this.listenToStartEvent == true)
                    {
                        this.CurrentApplication.AppAccessPoint.PostProcessingParam.SweepRestartEvent -=
                         new EventHandler(PostProcessingParam_SweepRestartEvent);
                    }
                }

                this.listenToStartEvent = value;
            }

        }

        private bool WfsSent
        {
            get { return this.wfsSent; }
            set
            {
                this.wfsSent = value;
                // Starting a new wait clears WFSCompleted, so completion from an earlier wait is
                // not reported for this one.
                if (value == true)
                {
                    this.WFSCompleted = false;
                }
            }
        }

        private void PostProcessingParam_SweepRestartEvent(object sender, EventArgs e)
        {
            // The restart has now been seen. If a wait is pending, end-of-sweep counting starts
            // here, and then this handler detaches itself. Once listenToStartEvent is false, the
            // end-of-sweep handler starts counting.
            if (this.WfsSent)
            {
                this.ListenForFullSweep = true;
            }
            this.ListenToStartEvent = false;
        }
        internal int FullSweepCountNeeded
        {
            get { return this.fullSweepCountNeeded; }
            set { this.fullSweepCountNeeded = value; }
        }

        internal int FullSweepCount
        {
            get { return this.fullSweepCount; }
            set { this.fullSweepCount = value; }
        }

        public void RestartSweep()
        {
            // The handler is subscribed to the restart event before the hold is triggered, so the
            // restart notification cannot arrive before anything is listening for it. restartSent
            // tells the next wait that it only needs count sweeps.
            this.ListenToStartEvent = true;
            this.restartSent = true;
            this.WFSCompleted = false;
            // In SINGLE and SINGLE_HOLD modes a single sweep is triggered. In every other mode the
            // hold restarts sweeping.
            if (this.Hold.Function == MTEnum.HoldFunctionEnum.SINGLE ||
                this.Hold.Function == MTEnum.HoldFunctionEnum.SINGLE_HOLD)
            {
                this.Hold.SingleSweepHoldChannel();
            }
            else
            {
                this.Hold.RestartSweep();
            }
        }

        public void WaitFullSweepAndInformListener()
        {
            // Waits for one full sweep. This is the same as calling the count overload with 1.
            HandleWFSAndInformListener(1);
        }

        private void HandleWFSAndInformListener(int count)
        {
            // A count of zero or less is treated as 1, so the needed count is never 0.
            if (count <= 0) count = 1;

            int fullSweepCountNeeded = count;

            this.WfsSent = true;
            // The completion event is reset before listening starts, so a signal left over from an
            // earlier wait cannot satisfy this one.
            this.FinalDataEOS.Reset();

            // After RestartSweep the wait needs exactly count sweeps. The end-of-sweep handler
            // ignores events until the restart handler clears listenToStartEvent, so sweeps that
            // finish before the restart are not counted. Without a preceding restart the wait
            // needs twice as many: count 1 gives 2 and count 3 gives 6.
            if (this.restartSent == true)
            {
                this.FullSweepCountNeeded = fullSweepCountNeeded;
                if (this.ListenForFullSweep == false)
                {
                    this.ListenForFullSweep = true;
                }
                this.restartSent = false;
            }
            else
            {
                this.FullSweepCountNeeded = 2 * fullSweepCountNeeded;
                this.ListenForFullSweep = true;
            }
            // The counter is reset last, after the needed count and the listening state have been
            // set.
            this.FullSweepCount = 0;
        }

        public void WaitFullSweepAndInformListener(int count)
        {
            HandleWFSAndInformListener(count);
        }

        private bool ListenForFullSweep
        {
            get
            {
                return this.listenForFullSweep;
            }

            set
            {
                // The handler is attached on a change to true and detached on a change to false.
                // Assigning the current value does nothing, which keeps the handler from being
                // attached twice.
                if (this.listenForFullSweep != value)
                {
                    this.listenForFullSweep = value;
                    if (this.listenForFullSweep == true)
                    {
                        this.CurrentApplication.AppAccessPoint.PostProcessingParam.FinalDataEndSweepEvent +=
                            new EventHandler(PostProcessingParam_FinalDataEndSweepEvent);
                    }
                    else
                    {
                        this.CurrentApplication.AppAccessPoint.PostProcessingParam.FinalDataEndSweepEvent -=
                            new EventHandler(PostProcessingParam_FinalDataEndSweepEvent);
                    }
                }
            }
        }

        void PostProcessingParam_FinalDataEndSweepEvent(object sender, EventArgs e)
        {
        
            // A sweep is counted only while this channel is listening and no restart is still
            // awaited. The comparison below runs on every event, whether or not the counter moved.
            if (this.listenToStartEvent == false && this.listenForFullSweep == true)
            {
                this.FullSweepCount = this.FullSweepCount + 1;
            }
            // When the count is reached, the handler signals FinalDataEOS, marks the wait
            // completed, clears WfsSent, detaches itself and raises FinalDataEndOfSweepEvent with
            // the channel number as the value. Example without a restart and count 1: the needed
            // count is 2, the first event gives 1 and the second gives 2, which completes the
            // wait.
            if (this.FullSweepCount == this.FullSweepCountNeeded)
            {
                this.FinalDataEOS.Set();
                this.WFSCompleted = true;
                WfsSent = false;
                this.ListenForFullSweep = false;

                if (this.finalDataEndOfSweep != null)
                {
                    this.finalDataEndOfSweep(this, new ThreeParamEventArgs<MTEnum.ChannelEnum>(ChannelNumber, ChannelNumber, ApplicationType));
                }
            }
            else if (this.FullSweepCount < this.FullSweepCountNeeded)
            {
                // While more sweeps are needed in single-sweep modes, the next sweep is triggered
                // and committed here. In other hold modes the handler only counts.
                if (this.Hold.Function == MTEnum.HoldFunctionEnum.SINGLE ||
                    this.Hold.Function == MTEnum.HoldFunctionEnum.SINGLE_HOLD)
                {
                    this.Hold.SingleSweepHoldChannel();
                    this.CurrentApplicationInt.Commit();
                }
            }
        }
#endregion

        #region Synchronization
        /// <summary>
        /// Set by the end-of-sweep handler when the needed count is reached. As an AutoResetEvent
        /// it releases one waiter and then goes back to unsignalled.
        /// </summary>
        public AutoResetEvent FinalDataEOS
        {
            get
            {
                return finalDataEos;
            }
            internal set
            {
                finalDataEos = value;
            }
        }

        public bool ChannelInSyncWithDSP
        {
            get
            {
                // A power sweep is out of sync while UpdatePowerList is pending in either
                // ActionFlag or LocalAction. Every other sweep type checks UpdateFreqList the same
                // way. In both cases a false SynchronizeDisplay on the post-processing parameters
                // also makes the channel out of sync.
                bool inSync = true;
                // If the channel setup is changed we need to wait till all necessary steps are executed
                if (this.CurrentApplicationInt.AppAccessPoint.ActiveSweepType == MTEnum.SweepTypeEnum.POWER)
                {
                    if (this.CurrentApplicationInt.AppActionClass.ActionFlag.AnyOn(ActionClass.ActionBitField.Flag.UpdatePowerList)
                    ||
                    this.CurrentApplicationInt.AppActionClass.LocalAction.AnyOn(ActionClass.ActionBitField.Flag.UpdatePowerList))
                    {
                        inSync = false;
                    }
                }
                else
                {
                    if (this.CurrentApplicationInt.AppActionClass.ActionFlag.AnyOn(ActionClass.ActionBitField.Flag.UpdateFreqList)
                    ||
                    this.CurrentApplicationInt.AppActionClass.LocalAction.AnyOn(ActionClass.ActionBitField.Flag.UpdateFreqList))
                    {
                        inSync = false;
                    }
                }

                if (this.CurrentApplication.AppAccessPoint.PostProcessingParam.SynchronizeDisplay == false)
                {
                    inSync = false;
                }
                return inSync;
            }
        }
        #endregion

        #region WFS relatd

        public bool WFSCompleted
        {
            get {
                return this.wfsCompleted;
            }
            set {
                // Locks on the instance, the same monitor the Synchronized event accessors use.
                // The getter reads the field without taking the lock.
                lock (this)
                {
                    if (this.wfsCompleted != value)
                    {
                        this.wfsCompleted = value;
                    }
                }
            }
        }
        #endregion
        #region Horizontal Sweep type
        /// <summary>
        /// The current application must be an ApplicationBase for these casts to succeed. Marker
        /// and limit modes are told about the change before HorizontalSweepTypeChangeEvent fires.
        /// </summary>
        public void UpdateHorizontalSweepType()
        {
            ((ApplicationBase)CurrentApplication).InformMarkerModeChange();
            ((ApplicationBase)CurrentApplication).InformLimitModeChange();
            if (this.horizontalSweepTypeChange != null)
            {
                horizontalSweepTypeChange(this, new ThreeParamEventArgs<MTEnum.SegSweepType>(this.HorizontalSweepType));
            }
        }

        public MTEnum.SegSweepType HorizontalSweepType
        {
            get
            {               
                // The result is LOG only for an INTERNAL_LIST sweep whose transmission-reflection
                // segmented sweep is in frequency-based display mode. That object is read from
                // ApplicationObjects whatever the current application is. Every other case gives
                // LINEAR.
                MTEnum.SegSweepType sweepType = MTEnum.SegSweepType.LINEAR;
                if (this.CurrentApplication.SweepType == MTEnum.SweepTypeEnum.INTERNAL_LIST)
                {
                    if (((TransmisionReflection)ApplicationObjects[MTEnum.ApplicationEnum.TRANSMISSION_REFLECTION]).LinearSegmentedSweep.FreqBased.IsFrequencyBasedDisplayMode == true)
                    {
                        sweepType = MTEnum.SegSweepType.LOG;
                    }
                }
                return sweepType;
            }
        }
        #endregion

        // The UI synchronizes itself with this object by accessing the objects during setup.
        // This object make the UI to use the same objects from individual applications.
        public object ChannelSynchObject
        {
            get
            {
                // Always returns the synchronization object of the transmission-reflection
                // application, so every application on this channel hands the UI the same object.
                return ApplicationObjects[MTEnum.ApplicationEnum.TRANSMISSION_REFLECTION].AppAccessPoint.ChannelSynObject;
            }
        }

        /// <summary>
        /// Do not consider MS number points or calibration points to allow.
        /// </summary>
        /// <returns></returns>
        public int GetMaxPointsAllow(bool ignoreMS)
        {
            int maxVal;
            // The base limit depends on the model: 3201 for E5061, 20001 for PNA4 and 25000 for
            // any other model. An OFFSET active sweep replaces it with 401.
            if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.E5061)
            {
                maxVal = 3201;
            }
            else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA4)
            {
                maxVal = 20001;
            }
            else
            {//ENAX on NVA
                maxVal = 25000;
            }
            if (CurrentApplication.AppAccessPoint.ActiveSweepType == MTEnum.SweepTypeEnum.OFFSET)
            {
                maxVal = 401;
            }
            // With ignoreMS, the limit is always lowered to that of the active external sources.
            // Otherwise it is lowered only when the receiver offset option is available and
            // multiple source or mm-wave panorama is on.
            if (ignoreMS)
            {
                maxVal = findMaxPoint(maxVal); // consider only external sources
            }
            else
            {
                if (IsRcvrOffsetOptionAvail)
                {
                    if (CurrentApplication.MultipleSource.IsMultipleSourceOn || CurrentApplication.TestSet.IsMMWavePanorama)
                    {
                        maxVal = findMaxPoint(maxVal);
                    }
                }
            }
            // A transmission-reflection channel with calibration on and interpolation off is also
            // capped at the calibration point count. For example, an E5061 with a 201-point
            // calibration returns 201 instead of 3201.
            if (ApplicationType == MTEnum.ApplicationEnum.TRANSMISSION_REFLECTION &&
                this.TransmisionReflection.RFCalibrator.CalStatus &&
                !(this.TransmisionReflection.RFCalibrator.Interpolation))
            {
                if (this.TransmisionReflection.RFCalibrator.ExistingCal.CalPoints < maxVal)
                {
                    maxVal = this.TransmisionReflection.RFCalibrator.ExistingCal.CalPoints;
                }
            }
            return maxVal;
        }

        private int findMaxPoint(int max)
        {
            // Loops over the external source ids from A through D inclusive. A source counts only
            // if it is on in the system and active in this channel's external source control.
            for (MTEnum.ExtSrcEnum sourceId = MTEnum.ExtSrcEnum.A; sourceId <= MTEnum.ExtSrcEnum.D; sourceId++)
            {
                if (this.SysCtrl.ExternalSrcs[sourceId].IsOn && this.ExternalSrcControl[sourceId].IsActive == true)
                {
                    int srcMaxVal = this.SysCtrl.ExternalSrcs[sourceId].MaxPtsAllowForSrc;
                    // The limit moves down to any lower source limit, so the result is the minimum
                    // of the input and each counted source's MaxPtsAllowForSrc. If no source
                    // counts, the input is returned unchanged.
                    if (srcMaxVal < max)
                    {
                        max = srcMaxVal;
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// Max points for the channel taking into account the points that can be accessed by the FPGA sim
        /// </summary>
        public int MaxPointsAllow
        {
            get
            {                
                // Uses the same model and OFFSET base limits as GetMaxPointsAllow, without any
                // external-source limit.
                int maxVal;
                if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.E5061)
                {
                    maxVal = 3201;
                }
                else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA4)
                {
                    maxVal = 20001;
                }
                else
                {//ENAX on NVA
                    maxVal = 25000;
                }

                if (CurrentApplication.AppAccessPoint.ActiveSweepType == MTEnum.SweepTypeEnum.OFFSET)
                {
                    maxVal = 401;
                }
                if (ApplicationType == MTEnum.ApplicationEnum.TRANSMISSION_REFLECTION &&
                this.TransmisionReflection.RFCalibrator.CalStatus &&
                !(this.TransmisionReflection.RFCalibrator.Interpolation))
                {
                    // The calibration cap applies only when the calibration's sweep type matches
                    // the current transmission-reflection sweep type. For a POWER calibration it
                    // also needs AllValidPortInSinglePower to be false, and for other types CwMode
                    // must be false. When the sweep types differ, an OFFSET sweep gives 401.
                    if (this.TransmisionReflection.RFCalibrator.ExistingCal.CalSweepType == ((IApplication)this.TransmisionReflection).SweepType)
                    {
                        if (this.TransmisionReflection.RFCalibrator.ExistingCal.CalSweepType == MTEnum.SweepTypeEnum.POWER)
                        {
                            if (this.TransmisionReflection.RFCalibrator.ExistingCal.PowerSweepSetup.AllValidPortInSinglePower == false &&
                                this.TransmisionReflection.RFCalibrator.ExistingCal.CalPoints < maxVal)
                            {
                                maxVal = this.TransmisionReflection.RFCalibrator.ExistingCal.CalPoints;
                            }
                        }
                        else
                        {
                            if (this.TransmisionReflection.RFCalibrator.ExistingCal.CwMode == false &&
                                this.TransmisionReflection.RFCalibrator.ExistingCal.CalPoints < maxVal)
                            {
                                maxVal = this.TransmisionReflection.RFCalibrator.ExistingCal.CalPoints;
                            }
                        }
                    }
                    else
                    {
                        if (((IApplication)this.TransmisionReflection).SweepType == MTEnum.SweepTypeEnum.OFFSET)
                        {
                            maxVal = 401;
                        }
                    }

                }
                return maxVal;
            }
        }

        /// <summary>
        /// This property returns the number of points that could be put on the measurement as per the FPGA sim. Without considering receiver offsets
        /// that leads to ignoring multiple source and external panorama sweeps
        /// </summary>
        internal int MaxPointsAllowIgnoringCal
        {
            get
            {
                // Uses the same base limits and the same receiver-offset source limit as
                // GetMaxPointsAllow with ignoreMS false, but never looks at calibration points. A
                // transmission-reflection OFFSET sweep is clamped to at most 401.
                int maxVal;
                if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.E5061)
                {
                    maxVal = 3201;
                }
                else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA4)
                {
                    maxVal = 20001;
                }
                else
                {//ENAX on NVA
                    maxVal = 25000;
                }

                if (CurrentApplication.AppAccessPoint.ActiveSweepType == MTEnum.SweepTypeEnum.OFFSET)
                {
                    maxVal = 401;
                }
                if (IsRcvrOffsetOptionAvail)
                {
                    if (CurrentApplication.MultipleSource.IsMultipleSourceOn || CurrentApplication.TestSet.IsMMWavePanorama)
                    {
                        maxVal = findMaxPoint(maxVal); // consider only extern sources
                    }
                }

                if (ApplicationType == MTEnum.ApplicationEnum.TRANSMISSION_REFLECTION)
                {
                    if (((IApplication)this.TransmisionReflection).SweepType == MTEnum.SweepTypeEnum.OFFSET)
                    {
                        if (maxVal > 401)
                        {
                            maxVal = 401;
                        }
                    }
                }
                return maxVal;
            }
        }

        public double MinFreqAllow
        {
            get
            {
                // Starts from the system's low source frequency. With the receiver offset option,
                // the multiple source start replaces it, and so does the band start when only
                // mm-wave panorama (not plain panorama) is on. These replacements can lower the
                // value as well as raise it.
                double freq = this.SysConfig.LowSrcFreqFudge;

                if (IsRcvrOffsetOptionAvail)
                {
                    if (CurrentApplication.MultipleSource.IsMultipleSourceOn)
                    {
                        freq = CurrentApplication.MultipleSource.StartFreq;
                    }
                    if (CurrentApplication.TestSet.IsMMWavePanorama && !CurrentApplication.TestSet.IsPanorama)
                    {
                        //IF ONLY MM PANORAMA TO BE CALCULATED, NORMAL FREQ RANGE CHECK HAS TO  BE APPLIED
                        freq = CurrentApplication.TestSet.BandStartFreq;
                    }
                }
                // The external test set and a matching-sweep-type calibration can only raise the
                // lower bound, so the result is the highest of these floors.
                if (this.SysConfig.IsExternalPortsTestSetOn && this.SysConfig.ExtTestSetInfo.LowFreq > freq)
                {
                    freq = this.SysConfig.ExtTestSetInfo.LowFreq;
                }

                if (ApplicationType == MTEnum.ApplicationEnum.TRANSMISSION_REFLECTION &&
                    this.TransmisionReflection.RFCalibrator.CalStatus &&
                    (this.TransmisionReflection.RFCalibrator.ExistingCal.CalSweepType == ((IApplication)this.TransmisionReflection).SweepType) &&
                    this.TransmisionReflection.RFCalibrator.ExistingCal.StartFrequency > freq
                    )
                {
                    freq = this.TransmisionReflection.RFCalibrator.ExistingCal.StartFrequency;
                }
                return freq;
            }
        }

        public double MaxFreqAllow
        {
            get
            {
                // Starts from the system's high source frequency. The IQDODIS configuration uses a
                // fixed 1.2e+11 instead and skips the receiver offset overrides. Unlike
                // MinFreqAllow, mm-wave panorama overrides here whether or not plain panorama is
                // on, and it takes precedence over multiple source.
                double freq = this.SysConfig.HighSrcFreqFudge;
                if (CurrentApplication.AppConfigType == MTEnum.AppConfigType.IQDODIS)
                {
                    freq = 1.2e+11;
                }
                else if (IsRcvrOffsetOptionAvail)
                {
                    if (CurrentApplication.MultipleSource.IsMultipleSourceOn)
                    {
                        freq = CurrentApplication.MultipleSource.StopFreq;
                    }
                    if (CurrentApplication.TestSet.IsMMWavePanorama)
                    {
                        freq = CurrentApplication.TestSet.BandStopFreq;
                    }
                }
                // The external test set and a matching-sweep-type calibration can only lower the
                // upper bound, so the result is the lowest of these ceilings.
                if (this.SysConfig.IsExternalPortsTestSetOn && this.SysConfig.ExtTestSetInfo.HighFreq < freq)
                {
                    freq = this.SysConfig.ExtTestSetInfo.HighFreq;
                }

                if (ApplicationType == MTEnum.ApplicationEnum.TRANSMISSION_REFLECTION &&
                    this.TransmisionReflection.RFCalibrator.CalStatus &&
                    (this.TransmisionReflection.RFCalibrator.ExistingCal.CalSweepType == ((IApplication)this.TransmisionReflection).SweepType) &&
                    this.TransmisionReflection.RFCalibrator.ExistingCal.StopFrequency < freq
                    )
                {
                    freq = this.TransmisionReflection.RFCalibrator.ExistingCal.StopFrequency; 
                }
                return freq;
            }
        }

        public float ReferenceImpedance
        {
            get
            {
                // Uses the existing calibration's reference impedance when a calibration exists,
                // and falls back to 50 otherwise.
                if (this.TransmisionReflection.RFCalibrator.CalExist)
                {
                    return (float)(this.TransmisionReflection.RFCalibrator.ExistingCal.RefImpedance);
                }
                else
                {
                    return 50;
                }
            }
        }

        public void SaveChannelSetupAndCal(string pathName)
        {
            // The file name is checked before the save is handed to system control for this
            // channel number. A name that fails the check throws VNAArgumentException and nothing
            // is saved.
            if (HelperFunctions.IsValidFileName(pathName) == true)
            {
                SysCtrl.SaveSingleChannelSetupAndCal(pathName, channelNumber);
            }
            else
            {
                throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.VNA_InvalidFilePath, "Invalid file.", "Invalid File Name");
            }
        }

        public void RecallChannelSetupAndCal(string pathName)
        {
            try
            {
                // A path that fails the IsValidFile check throws VNASystemException before
                // anything is recalled. That exception and any other exception thrown by the
                // recall reach the caller.
                if (HelperFunctions.IsValidFile(pathName) == false)
                {
                    throw new VNAException.VNASystemException(
                        VNAException.ExceptionEnum.VNA_InvalidFileName, "Invalid File", "Invalid file");
                }
                SysCtrl.RecallSingleChannelSetupAndCal(channelNumber, pathName);

            }
            catch (VNAException.VNASystemException ex)
            {
                throw ex;
            }

        }
        public void SaveChannelSetup(string pathName)
        {
            // Same check and exception as SaveChannelSetupAndCal, but system control saves the
            // setup only.
            if (HelperFunctions.IsValidFileName(pathName) == true)
            {
                SysCtrl.SaveSingleChannelSetup(pathName, channelNumber);
            }
            else
            {
                throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.VNA_InvalidFilePath, "Invalid file.", "Invalid File Name");
            }
        }


        public void RecallChannelSetup(string pathName)
        {
            try
            {
                // Same check as RecallChannelSetupAndCal, but system control recalls the setup
                // only.
                if (HelperFunctions.IsValidFile(pathName) == false)
                {
                    throw new VNAException.VNASystemException(
                        VNAException.ExceptionEnum.VNA_InvalidFileName, "Invalid File", "Invalid file");
                }
                SysCtrl.RecallSingleChannelSetup(channelNumber, pathName);
            }
            catch (VNAException.VNASystemException ex)
            {
                throw ex;
            }

        }
        #endregion

        #region Sampler BOunce
        // Sampler bounce is independent of the dsp program.
        public bool SamplerBounce
        {
            get { return this.samplerBounce; }
            set
            {
                try
                {
                    // Only a real change is applied. Turning sampler bounce on is refused with a
                    // VNAArgumentException while the external ports test set is on, and that
                    // exception reaches the caller. Turning it off is always accepted. Any other
                    // exception is logged and swallowed.
                    if (value != this.samplerBounce)
                    {
                        if ((value == true) && this.SysConfig.IsExternalPortsTestSetOn)
                        {
                            throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.VNA_NotAllowedWithExternalTestSet, "Not allowed with External port test set.", "Not allowed.");
                        } 
                        else
                        {
                            this.samplerBounce = value;
                        }
                    }
                }
                catch (VNAException.VNAArgumentException ex)
                {
                    throw ex;
                }
                catch(Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting sampler bounce.", ex);
                }
                finally
                {
                    // The finally block runs on every assignment, including unchanged and rejected
                    // ones. It flags a DSP measurement translation change, commits it and raises
                    // SamplerBounceChangeEvent with the value actually stored, so after a
                    // rejection listeners still see the unchanged setting.
                    this.CurrentApplicationInt.AppActionClass.ActionFlag.SetOn(ActionClass.ActionBitField.Flag.DSPChannelMeasTranslationConfig);
                    this.CurrentApplicationInt.AppActionClass.SettingChanges();

                    if (this.samplerBounceChange != null)
                    {
                        this.samplerBounceChange(this, new ThreeParamEventArgs<bool>(this.samplerBounce, this.channelNumber, this.ApplicationType));
                    }
                }
            }
        }
        #endregion
        #region Internal methods

        /// <summary>
        /// Forwards to the current application, which must be an ApplicationBase for the cast to
        /// succeed.
        /// </summary>
        internal void HandleAllocate4PortParams()
        {
            ((ApplicationBase)CurrentApplication).Allocate4PortsParams();
        }
        #endregion
    }
}
