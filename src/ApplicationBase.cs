/*
 * Provides the shared core of one measurement application on one channel: it holds the sweep,
 * trace, configuration, source and test-set objects, persists them through custom serialization,
 * and exposes settings whose setters write to the shared configuration, raise flags on the
 * application's action class, call SettingChanges and fire typed change events. Channel-wide
 * objects come from the access point passed in through the action class, so the constructor must
 * run with an action class whose ChannelComponents and SysControl are already set. Run copies the
 * reference port's display parameters into the shared post-processing parameters under their lock,
 * commits pending trace changes, and otherwise executes the post-processing chain. Commit,
 * CommitImmediately and CommitWithoutChecking turn the raised action flags into queued actions and
 * notify commit listeners.
 */
using System;

using ObneTec;
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.Sweep;
using ObneTec.VNAException;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.Validation;
using VallaLio.Impl.Sweep;
using VallaLio.Impl.PostProcessing;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace VallaLio.Impl
{
    #region Do not modify
    /// <summary>
    /// Serialization is custom: GetObjectData writes named entries and the protected constructor
    /// reads them back by the same names, so a key renamed in one must be renamed in the other.
    /// Fields not written there (action class, access point, post-processing controller, events)
    /// start out null after deserialization.
    /// </summary>
    [Serializable]
    internal abstract class ApplicationBase : 	IIApplicationBase,	ISerializable,  IDisposable
    {
        #region Protected Variables

        /// <summary>
        /// Reached only through the ChannelLimitController property and never serialized, so it is
        /// null after deserialization until someone assigns it.
        /// </summary>
        private                         ChannelLimitController                              channelLimitController;
        /// <summary>
        /// Channel-wide access point used for nearly every lookup (system control, segmented and
        /// power sweeps, trace collection, post-processing parameters). SysCtrl and SysConfig read
        /// through it on every call, so it must be set before any of them is used.
        /// </summary>
        protected                       IIApplicationAccessPoint                            channelComponents;
        protected                       ILinearFrequencySweep                               linearFrequencySweep;
        protected                       ILinearPowerSweep                                   linearPowerSweep;
        /// <summary>
        /// Set only through AppActionClass, which hooks actionClass_OnSettingChanges onto it;
        /// Dispose removes that hook. Every setter here that raises an action flag does so on this
        /// object.
        /// </summary>
        protected                       IIActionClass                                       appAction;
        /// <summary>
        /// Backing store for IFBW, sweep time, averaging, data points and the active sweep type;
        /// the matching properties here pass straight through to it, so it must be present before
        /// any of them is touched.
        /// </summary>
        protected                       IICommonAppConfig                                   appConfig;
        protected                       Validator<ChannelEnum>                              channelNumberValidator;
        protected                       ApplicationEnum                                     appName;
        protected                       ChannelEnum                                         channelNumber;
        /// <summary>
        /// The trace collection restored from serialized data; GroupDelayPriority and the
        /// trace-indexed loop in SweepType go through this field, while marker, limit and
        /// sweep-type trace loops go through ChannelComponents.TraceCollection instead.
        /// </summary>
        protected                       ITraceCollection                                    traceCollection;
        /// <summary>
        /// Written only by the PostProcessingPriority setter after the processing chain has been
        /// relinked, and restored from an optional serialized entry.
        /// </summary>
        protected                       PostProcessingTypeEnum                              postProcessingOrder;
        /// <summary>
        /// The MultipleSource getter hides this behind the receiver offset option, but the
        /// AppConfigType setter and SetLocalVariable cast and use the field directly.
        /// </summary>
        protected                       IMultipleSourceControl                              multipleSrcControl;
        /// <summary>
        /// The TestSet getter hides this behind the same option; the AppConfigType setter uses the
        /// field directly when turning panorama off and the gated property when turning it on.
        /// </summary>
        protected                       ITestSetControl                                     testSetControl;
        protected                       IPostProcessingController                           postProcessingController;
        #endregion

        #region private variables

        #region ActionBitField
        private                         ChannelSubChannelLayoutEnum                         subChannelLayout;
        private                         IRcvrCalModule                                      rcvrCalModule;
        /// <summary>
        /// Changed only through SetAppConfigType, so the deserializer and the rollback paths can
        /// store a value without running the side effects of the AppConfigType setter.
        /// </summary>
        private                         AppConfigType                                       appConfigType;
        protected                       IReferencePlane                                     referencePlane;
        /// <summary>
        /// Keeps this default when the serialized data has no GroupDelayOrder entry, because the
        /// constructor swallows the missing-key failure.
        /// </summary>
        protected                       GroupDelayOrderTypeEnum                             groupDelayProcesingOrder = GroupDelayOrderTypeEnum.PP_BEFORE_CALCULATION;
        private                         IGainRanging                                        gainRanging;
        protected                       TracesPostProcessing                                tracesPostProcessing;
        protected                       SParameterProcessing                                sparameterProcessing;
        private                         INByN                                               nByNApp;
        private                         IMXPSetups                                          mxpSetups;
        private                         ISnPSetups                                          snpSetups;
        /// <summary>
        /// Fallback for IsRcvrOffsetOptionAvail when no system configuration is reachable; it is
        /// only ever assigned by the deserializer.
        /// </summary>
        private                         bool                                                rcvrOffsetOptionAvail = false;
        /// <summary>
        /// Scratch limits rewritten from the model on every DecIncIFBW call; no other member reads
        /// them.
        /// </summary>
        private                         int IFBWmax;
        private                         int IFBWmin;
        /// <summary>
        /// Captured from the action class's access point in the constructor and restored by the
        /// deserializer; MultipleSource and TestSet read this field rather than SysCtrl.
        /// </summary>
        private                         ISystemControl                                      systemControl;
        #endregion

        #endregion

        /// <summary>
        /// Derived classes rebuild PostProcessingController.ProcessingList for the requested
        /// ordering; the PostProcessingPriority setter then links the entries of that list into a
        /// chain, so the list must hold at least one block.
        /// </summary>
        internal abstract void GenerateProcessingList(PostProcessingTypeEnum type);
        internal abstract void Allocate4PortsParams();

        #region Constructors
        /// <summary>
        /// Order matters: the action class is stored first so its settings-change event is relayed,
        /// and ChannelComponents must be set before SysCtrl is read for the model, because SysCtrl
        /// reads through ChannelComponents.
        /// </summary>
        public ApplicationBase(ApplicationEnum name, IIActionClass actionClass, ChannelEnum chanNum)
        {
            appName = name;
            AppActionClass = actionClass;
            channelNumber = chanNum;
            ChannelComponents = actionClass.ChannelComponents;
            systemControl = actionClass.ChannelComponents.SysControl;
            // The gain ranging object gets this application, the action class, the channel and the
            // instrument model converted to the other model enum by underlying value; it is then
            // shared with the access point so channel code uses the same instance.
            this.GainRanging = new GainRanging(this, actionClass, chanNum, (MTEnum.NIVNAModel)SysCtrl.RENROTIXModel);
            ChannelComponents.GainRanging = this.GainRanging;
            // The MXP and SnP setup holders are built from the channel's system control, and are
            // also restored from serialized data when a stream is read.
            this.MXPSetups = new MXPSetups(ChannelComponents.SysControl);
            this.SnPSetups = new SnPSetups(ChannelComponents.SysControl);
        }

        /// <summary>
        /// Two nested try blocks make later entries optional: GetValue throws
        /// SerializationException for a missing name, the inner catch swallows it, and every field
        /// after the failing key in that block keeps its default. For example, a stream without
        /// GainRanging also leaves the MXP and SnP setups, the option flag and system control
        /// unset.
        /// </summary>
        protected ApplicationBase(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The concrete casts mean a stored object of another type raises
                // InvalidCastException, which the outer catch rethrows, so deserialization fails
                // as a whole for these required entries.
                linearFrequencySweep = (LinearFrequencySweep)info.GetValue("LinearFrequencySweep", typeof(LinearFrequencySweep));
                linearPowerSweep = (LinearPowerSweep)info.GetValue("LinearPowerSweep", typeof(LinearPowerSweep));
                traceCollection = (TraceCollection)info.GetValue("TraceCollection", typeof(TraceCollection));
                subChannelLayout = (ChannelSubChannelLayoutEnum)info.GetValue("SubChannelLayout", typeof(ChannelSubChannelLayoutEnum));
                appConfig = (IICommonAppConfig)info.GetValue("AppConfig", typeof(IICommonAppConfig));
                // Goes through SetAppConfigType rather than the property, so no troubleshooting
                // check, source or test-set switching, limits or events run while loading.
                SetAppConfigType((AppConfigType)info.GetValue("AppConfigType", typeof(AppConfigType)));
                multipleSrcControl = (IMultipleSourceControl)info.GetValue("MultipleSrcControl", typeof(IMultipleSourceControl));
                testSetControl = (ITestSetControl)info.GetValue("TestSetControl", typeof(ITestSetControl));
                referencePlane = (IReferencePlane)info.GetValue("ReferencePlane", typeof(IReferencePlane));
                try
                {
                    postProcessingOrder = (PostProcessingTypeEnum)info.GetValue("PostProcessingOrder", typeof(PostProcessingTypeEnum));
                    groupDelayProcesingOrder = (GroupDelayOrderTypeEnum)info.GetValue("GroupDelayOrder", typeof(GroupDelayOrderTypeEnum));
                }
                catch (Exception)
                {
                }
                try
                {
                    nByNApp = (INByN)info.GetValue("NByNApp", typeof(INByN));
                    gainRanging = (IGainRanging)info.GetValue("GainRanging", typeof(IGainRanging));
                    mxpSetups = (IMXPSetups)info.GetValue("MXPSetups", typeof(IMXPSetups));
                    snpSetups = (ISnPSetups)info.GetValue("SnPSetups", typeof(ISnPSetups));
                    // Restores the stored option flag; after loading, IsRcvrOffsetOptionAvail uses
                    // it only while no system configuration can be reached.
                    rcvrOffsetOptionAvail = info.GetBoolean("RcvrOffsetOptions");
                    systemControl = (ISystemControl)info.GetValue("SystemControl", typeof(ISystemControl));
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes the same keys the protected constructor reads; the two try groups mirror the
        /// optional groups there, so a failure while adding one of them stops the rest of that
        /// group without failing the save.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("TraceCollection", traceCollection);
            info.AddValue("LinearFrequencySweep", linearFrequencySweep);
            info.AddValue("LinearPowerSweep", linearPowerSweep);
            info.AddValue("SubChannelLayout", subChannelLayout);
            info.AddValue("AppConfig", appConfig);
            info.AddValue("MultipleSrcControl", multipleSrcControl);
            info.AddValue("TestSetControl", testSetControl);
            info.AddValue("AppConfigType", appConfigType);
            info.AddValue("ReferencePlane", referencePlane);
            try
            {
                info.AddValue("PostProcessingOrder", postProcessingOrder);
                info.AddValue("GroupDelayOrder", groupDelayProcesingOrder);
            }
            catch (Exception)
            {
            }
            try
            {
                info.AddValue("NByNApp", nByNApp);
                info.AddValue("GainRanging", gainRanging);
                info.AddValue("MXPSetups", mxpSetups);
                info.AddValue("SnPSetups", snpSetups);
                // Stores the property, not the field, so the saved flag reflects the live system
                // option whenever a configuration is reachable and the previously loaded flag
                // otherwise.
                info.AddValue("RcvrOffsetOptions", IsRcvrOffsetOptionAvail);
                info.AddValue("SystemControl", systemControl);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region PUBLIC METHODS


        #region PUBLIC ABSTRACT METHODS

        #region Save/Recall
        public abstract void WSaveBMPFile(string fileName);
        public abstract void WSavePNGFile(string fileName);
        public abstract void WSaveJPGFile(string fileName);
        public abstract void SaveBMPFile(string fileName);
        public abstract void SavePNGFile(string fileName);
        public abstract void SaveJPGFile(string fileName);

        public abstract void SaveS2PFile(string fileName);
        public abstract void RecallS2PFile(string fileName);
        public abstract void SaveSXPFile(string fileName, SXPFileType type);
        public abstract void RecallSXPFile(string fileName, SXPFileType type);
        public abstract void SaveMXPFile(string fileName, MXPFileType type);
        public abstract void SaveTXTFile(string fileName, bool tabflag);
        public abstract void SaveTXTFile(string fileName, TXTformat txtformat);
        #endregion


        public abstract GraphDither GetGraphDither(int tracenum);


        #endregion

        #region Dispose
        /// <summary>
        /// Standard dispose pattern: the managed cleanup runs once, and the finalizer is suppressed
        /// because that cleanup has already happened.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only an explicit Dispose unhooks from the action class; the finalizer path skips it
        /// because other managed objects may already be finalized. The disposed flag is set on both
        /// paths, so a later call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (appAction != null)
                    {
                        // Removing a newly built delegate works because delegate equality compares
                        // target and method, so it matches the handler added in AppActionClass.
                        appAction.OnSettingChanges -= new EventHandler(actionClass_OnSettingChanges);
                    }
                }
            }
            disposed = true;
        }
        #endregion
	
        #endregion

        #region Dispose Pattern
        private	bool disposed;
	
        /// <summary>
        /// Runs only when Dispose was never called, and then does no managed cleanup.
        /// </summary>
        ~ApplicationBase()
        {
            Dispose(false);
        }
        #endregion

        #region Events

        /// <summary>
        /// Event backing fields are marked NonSerialized, so subscribers are not written with the
        /// object and every event starts with no listeners after deserialization.
        /// </summary>
        [NonSerialized] private EventHandler<ThreeParamEventArgs<IFBWEnum>> IFBWChanged;
        [NonSerialized] private EventHandler<ThreeParamEventArgs<double>> IFBWValueChanged;
        [NonSerialized] private EventHandler<ThreeParamEventArgs<PostProcessingTypeEnum>> PostProcessingOrderChanged;
        [NonSerialized] private EventHandler<ThreeParamEventArgs<GroupDelayOrderTypeEnum>> GroupDelayOrderChanged;
        [NonSerialized] private EventHandler<ThreeParamEventArgs<ChannelSubChannelLayoutEnum>> SubChannelLayoutChanged;
        [NonSerialized] private EventHandler<ThreeParamEventArgs<SweepTypeEnum>> SweepTypeChanged;
        [NonSerialized] private EventHandler AppDevTypeChanged;
        [NonSerialized] private EventHandler UpdateXAxisValues;

        [NonSerialized] private EventHandler<ThreeParamEventArgs<int>> dataPointsChanged;
        private EventHandler<ThreeParamEventArgs<int>> displayDataPointsChanged;

        #region Events
        /// <summary>
        /// This event will be triggered whenever IFBW changed
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<IFBWEnum>> IFBWEvent
        {
            add
            {
                IFBWChanged += value;
            }
            remove
            {
                IFBWChanged -= value;
            }
        }

        /// <summary>
        /// Raised together with IFBWEvent by InformIFBWChange, carrying the numeric bandwidth that
        /// the configuration holds rather than the enum step.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<double>> IFBWValEvent
        {
            add
            {
                IFBWValueChanged += value;
            }
            remove
            {
                IFBWValueChanged -= value;
            }
        }
        /// <summary>
        /// Raised by the PostProcessingPriority setter only after the processing chain has been
        /// relinked and the new order stored.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<PostProcessingTypeEnum>> PostProcessingPriorityEvent
        {
            add
            {
                PostProcessingOrderChanged += value;
            }
            remove
            {
                PostProcessingOrderChanged -= value;
            }
        }
        /// <summary>
        /// Raised from a finally block, so listeners hear about the requested order even when
        /// updating a trace failed and was only logged.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<GroupDelayOrderTypeEnum>> GroupDelayPriorityEvent
        {
            add
            {
                GroupDelayOrderChanged += value;
            }
            remove
            {
                GroupDelayOrderChanged -= value;
            }
        }
        /// <summary>
        /// Raised on every assignment of SubChannelLayout, including one that repeats the current
        /// layout.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<ChannelSubChannelLayoutEnum>> SubChannelLayoutEvent
        {
            add
            {
                SubChannelLayoutChanged += value;
            }
            remove
            {
                SubChannelLayoutChanged -= value;
            }
        }
        /// <summary>
        /// Raised from the setter's finally block with the sweep type actually in effect, which is
        /// the original one when a change was rolled back.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<SweepTypeEnum>> SweepTypeChangeEvent
        {
            add
            {
                SweepTypeChanged += value;
            }
            remove
            {
                SweepTypeChanged -= value;
            }
        }
        /// <summary>
        /// Although declared as plain EventHandler, the setter passes a ThreeParamEventArgs of
        /// AppConfigType, so listeners can cast the arguments to read the resulting configuration
        /// type, channel and application.
        /// </summary>
        public event EventHandler AppDevTypeChangeEvent
        {
            add
            {
                AppDevTypeChanged += value;
            }
            remove
            {
                AppDevTypeChanged -= value;
            }
        }

        /// <summary>
        /// Raised by InformListenerXAxisChangeEvent with null event arguments, so handlers must not
        /// read them.
        /// </summary>
        public event EventHandler UpdateXAxisEvent
        {
            add
            {
                UpdateXAxisValues += value;
            }
            remove
            {
                UpdateXAxisValues -= value;
            }
        }

        /// <summary>
        /// This event will be triggered whenever the number of data points changes.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<int>> DataPointsChangedEvent
        {
            add
            {
                dataPointsChanged += value;
            }
            remove
            {
                dataPointsChanged -= value;
            }
        }
        /// <summary>
        /// Raised when DisplayDataPoints is set and when InformParentOfDisplayDataPointsChanged is
        /// called.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<int>> DisplayDataPointsChangedEvent
        {
            add
            {
                displayDataPointsChanged += value;
            }
            remove
            {
                displayDataPointsChanged -= value;
            }
        }

        #endregion Events
        #endregion Events
        #region Properties
        /// <summary>
        /// Resolved through ChannelComponents on every access, so it follows a replaced access
        /// point; with no access point set it throws NullReferenceException.
        /// </summary>
        protected ISystemControl SysCtrl { get { return ChannelComponents.SysControl; } }
        protected ISystemConfiguration SysConfig { get { return SysCtrl.Configuration; } }
        #region PROTECTED PROPERTIES
        protected Validator<ChannelEnum> ChannelNumberValidator
        {
            get { return channelNumberValidator; }
            set { channelNumberValidator = value; }
        }
        #endregion
        public ChannelLimitController ChannelLimitController
        {
            get { return channelLimitController; }
            set { channelLimitController = value; }
        }
        /// <summary>
        /// Replacing the access point redirects SysCtrl, SysConfig and every sweep and trace
        /// lookup, but not the systemControl field captured in the constructor.
        /// </summary>
        public IIApplicationAccessPoint ChannelComponents
        {
            get { return channelComponents; }
            set { channelComponents = value; }
        }
        public IICommonAppConfig AppConfig
        {
            get { return appConfig; }
            set { appConfig = value; }
        }

        #region IFBW Settings
        /// <summary>
        /// Both events read their values back from the configuration, so listeners see what the
        /// configuration holds after its own validation or rounding, not the raw assigned value.
        /// </summary>
        void InformIFBWChange()
        {
            if (IFBWChanged != null)
            {
                IFBWChanged(this,
                            new ThreeParamEventArgs<IFBWEnum>(
                                appConfig.IFBW,
                                ChannelNumber,
                                appName));
            }
            if (IFBWValueChanged != null)
            {
                IFBWValueChanged(this,
                                new ThreeParamEventArgs<double>(
                                    appConfig.IFBWVal,
                                    ChannelNumber,
                                    appName));
            }
        }
        /// <summary>
        /// Setting the enum raises the action flag named by the numeric validator's spec and
        /// notifies listeners, but unlike IFBWVal it does not call SettingChanges.
        /// </summary>
        public IFBWEnum IFBW
        {
            get { return appConfig.IFBW; }
            set
            {
                appConfig.IFBW = value;
                // The flag to raise comes from the validation spec of the numeric bandwidth, so
                // both IFBW setters drive the same action.
                AppActionClass.ActionFlag.SetOn(appConfig.IFBWValValidator.ValidationSpec.ActionNeeded);
                InformIFBWChange();
            }
        }
        /// <summary>
        /// Two paths: in a frequency-segmented sweep whose first segment is discrete, the value
        /// goes to that segment's bandwidth only, with no flag, SettingChanges or event from here;
        /// otherwise it goes to the configuration and the finally block always flags, reports and
        /// notifies.
        /// </summary>
        public double IFBWVal
        {
            get { return appConfig.IFBWVal; }
            set
            {
                // Only segment zero is inspected and written, so a discrete first segment routes
                // the value away from the channel configuration entirely.
                if (ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.FREQ_SEGMENTED 
                    && ((ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.FreqBased)[0].IsDiscrete == true)
                {
                    try
                    {
                        ((ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.FreqBased)[0].SegmentIFBW = value;
                    }
                    catch (VNAArgumentException ex)
                    {
                        throw ex;
                    }
                }
                else
                {
                    try
                    {
                        appConfig.IFBWVal = value;
                    }
                    catch (VNAArgumentException ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        //Even throw exception, need to refresh the action and IFBW setting.
                        AppActionClass.ActionFlag.SetOn(appConfig.IFBWValValidator.ValidationSpec.ActionNeeded);
                        // SettingChanges makes the action class raise OnSettingChanges, which
                        // actionClass_OnSettingChanges relays to this object's OnSettingChange
                        // listeners.
                        AppActionClass.SettingChanges();
                        InformIFBWChange();
                    }
                }
            }

        }
        /// <summary>
        /// The index limits come from the model: 2 to 9 on RENROTIX_17GHZ, 0 to 23 on RENROTIX_9GHZ,
        /// and 0 to 12 otherwise. The IFBW enum value is used directly as the position in IFBWList.
        /// Only steps of -2, -1, 1 and 2 move the setting. Other steps only act when the setting is
        /// already at a limit. Every change goes through IFBWVal, so validation, action flags and
        /// events apply.
        /// </summary>
        public void DecIncIFBW(int step)
        {
            //get max IFBW index
            if (SysCtrl.RENROTIXModel == RENROTIXModel.RENROTIX_17GHZ) { IFBWmax = 9; IFBWmin = 2; }
            else if (SysCtrl.RENROTIXModel == RENROTIXModel.RENROTIX_9GHZ) { IFBWmax = 23; IFBWmin = 0; }
            else { IFBWmax = 12; IFBWmin = 0; }

            // A step of zero falls into the increment branch and therefore only acts when the
            // setting is already at the top index.
            if (step < 0) //Decrement or Bottom
            {
                // At the minimum, any negative step reassigns the minimum bandwidth, which still
                // passes through IFBWVal and so still raises the action flag and the change
                // events.
                if ((int)(IFBWmin) == (int)IFBW)
                {
                    IFBWVal = IntMTConstants.IFBWList[IFBWmin];
                    return;
                }
                if (step == -1)//decrement by 1
                {
                    // Example: at index 5, a step of -1 assigns IFBWList[4]; the enum value of the
                    // current setting is used directly as the list position.
                    IFBWVal = IntMTConstants.IFBWList[(int)IFBW - 1];
                    return;
                }
                else if (step == -2)//Second decrement by 1
                {
                    // Example on RENROTIX_17GHZ at index 3: 3 - 2 = 1 is below 2, so the result
                    // clamps to index 2.
                    if (((int)IFBW - 2) < IFBWmin)
                    {
                        IFBWVal = IntMTConstants.IFBWList[IFBWmin];
                        return;
                    }
                    IFBWVal = IntMTConstants.IFBWList[(int)IFBW - 2];
                    return;
                }
            }
            else  //Increment or Top
            {
                // At the maximum, any non-negative step reassigns the top bandwidth through
                // IFBWVal, refreshing the action and events without moving the setting.
                if (((int)IFBW) == IFBWmax)
                {
                    IFBWVal = IntMTConstants.IFBWList[IFBWmax];
                    return;
                }
                else if (step == 1) //Increment by 1
                {
                    IFBWVal = IntMTConstants.IFBWList[(int)IFBW + 1];
                    return;
                }
                else if (step == 2) //Next Increment by 1
                {
                    // Example on RENROTIX_17GHZ at index 8: 8 + 2 = 10 exceeds the maximum 9, so
                    // the result clamps to IFBWList[9].
                    if (((int)IFBW + 2) > IFBWmax)
                    {
                        IFBWVal = IntMTConstants.IFBWList[IFBWmax];
                        return;
                    }
                    IFBWVal = IntMTConstants.IFBWList[(int)IFBW + 2];
                    return;
                }
            }
        }
        #endregion

        #region ChannelNumber
        /// <summary>
        /// The channel number keys WorkingChan, the marker lookup and every event argument, so
        /// changing it redirects all of them at once.
        /// </summary>
        public ChannelEnum ChannelNumber
        {
            get { return channelNumber; }
            set { channelNumber = value; }
        }
        #endregion

        #region Sweep Time
        /// <summary>
        /// Pass-through to the configuration; no action flag or event is raised here.
        /// </summary>
        public ISweepTime SweepTime
        {
            get { return this.AppConfig.SweepTime; }
            set { this.AppConfig.SweepTime = value; }
        }
        #endregion

        #region Multiple Source
        /// <summary>
        /// The stored control is handed out only when the receiver offset option is installed or
        /// the system is still initializing; otherwise callers get null and must handle it.
        /// </summary>
        public IMultipleSourceControl MultipleSource
        {
            get 
            { 
                if(systemControl != null)  // this is the case when the system is in its initialization phase.
                {
                    // During initialization the multiple source control is still returned
                    // to avoid OTA port null control.
                    if (systemControl.Configuration.OptionsAvailable.ReceiverOffset_007||systemControl.InitializationPhase)
                    {
                        return multipleSrcControl;                        
                    }
                    return null;                    
                }
                else // when the application object is initialized, system control is not set.
                {
                    if (systemControl.Configuration.OptionsAvailable.ReceiverOffset_007)
                    {
                        return multipleSrcControl;
                    }
                    return null;
                }
            }
            // The setter stores unconditionally; the option gate applies only to reading through
            // this property.
            set { multipleSrcControl = value; }
        }
        #endregion  
        #region Test Set
        /// <summary>
        /// Same gating as MultipleSource: null is returned unless the receiver offset option is
        /// present or initialization is in progress.
        /// </summary>
        public ITestSetControl TestSet
        {
            get 
            {
                if (systemControl != null)  // this is the case when the system is in its initialization phase.
                {
                    if (systemControl.Configuration.OptionsAvailable.ReceiverOffset_007||systemControl.InitializationPhase) 
                    {
                        return testSetControl;
                    }
                    return null;
                }
                else // when the application object is initialized, system control is not set.
                {
                    if (systemControl.Configuration.OptionsAvailable.ReceiverOffset_007)
                    {
                        return testSetControl;
                    }
                    return null;
                }
            }
            set { testSetControl = value; }
        }
        #endregion

        #region Averaging
        /// <summary>
        /// Pass-through to the configuration, which owns the averaging object.
        /// </summary>
        public IAveraging Averaging
        {
            get { return appConfig.Averaging; }
            set { appConfig.Averaging = value; }
        }
        #endregion

        #region Traces
        public ITraceCollection TraceCollection
        {
            get { return traceCollection; }
            set { traceCollection = value; }
        }
        #endregion

        #region PostProcessingPriority
        /// <summary>
        /// The setter relies on GenerateProcessingList to rebuild the list, then links each block
        /// to the next and ends the chain with null. Example with three blocks: the loop links 0 to
        /// 1 and 1 to 2, exits with index 2, and block 2 gets null. An empty list throws at
        /// list[0].
        /// </summary>
        public PostProcessingTypeEnum PostProcessingPriority
        {
            get { return postProcessingOrder; }
            set
            {
                //Re-Arrange post processing order, not affecting the deriver classes.
                GenerateProcessingList(value);
                List<IIPostProcessingControl> list = PostProcessingController.ProcessingList;

                int index = 0;
                for(index  = 0; index < list.Count - 1; index ++)
                {
                    list[index].NextProcessingBlock = list[index + 1];
                }
                list[index].NextProcessingBlock = null;
                // The new order is stored only after linking succeeds, so an exception while
                // rebuilding or linking leaves the previous value and fires no event.
                postProcessingOrder = value;
                if (PostProcessingOrderChanged != null)
                {
                    PostProcessingOrderChanged(this
                                                , new ThreeParamEventArgs<PostProcessingTypeEnum>(
                                                value,
                                                    ChannelNumber,
                                                    appName));
                }
            }
        }
        #endregion

        #region GroupDelayPriority
        /// <summary>
        /// The field is written before the trace loop, so if a trace fails midway the stored order
        /// is new while only the earlier traces were updated; the failure is logged, not thrown.
        /// </summary>
        public GroupDelayOrderTypeEnum GroupDelayPriority
        {
            get { return groupDelayProcesingOrder; }
            set
            {
                try
                {
                    groupDelayProcesingOrder = value;
                    foreach (ITrace trace in TraceCollection)
                    {
                        ((Trace)trace).SetTraceProcessingList(groupDelayProcesingOrder);
                    }
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting GroupDelayProcessingOrder of applicationBase.cs.", e);
                }
                finally
                {
                    if (GroupDelayOrderChanged != null)
                    {
                        GroupDelayOrderChanged(this
                                                , new ThreeParamEventArgs<GroupDelayOrderTypeEnum>(value,
                                                    ChannelNumber,
                                                    appName));
                    }
                }
            }
        }
        #endregion
        #endregion

        #region private variables
        /// <summary>
        /// Commit listeners are NonSerialized like the other events, so a deserialized application
        /// starts with none.
        /// </summary>
        [NonSerialized] private EventHandler onCommit;
        [NonSerialized] private EventHandler onSettingChange;
        [NonSerialized] private EventHandler onImmediateCommit;
        #endregion

        #region Event Implementation
        /// <summary>
        /// Relays the action class's settings-change event, replacing the sender with this
        /// application and adding the channel and application so listeners can tell which one
        /// changed.
        /// </summary>
        protected void actionClass_OnSettingChanges(object sender, EventArgs e)
        {
            if (onSettingChange != null)
            {
                onSettingChange(this,
                    new TwoParamEventArgs<ChannelEnum, ApplicationEnum>(
                    channelNumber,
                    appName));
            }
        }
        /// <summary>
        /// Raised by Commit on every call and by CommitWithoutChecking, in both cases with the
        /// channel and application as arguments.
        /// </summary>
        public event EventHandler OnCommit
        {
            add
            {
                onCommit += value;
            }
            remove
            {
                onCommit -= value;
            }
        }
        public event EventHandler OnSettingChange
        {
            add
            {
                onSettingChange += value;
            }
            remove
            {
                onSettingChange -= value;
            }
        }
        /// <summary>
        /// Raised only by CommitImmediately, and only when at least one queue was actually
        /// enqueued.
        /// </summary>
        public event EventHandler OnImmediateCommit
        {
            add
            {
                onImmediateCommit += value;
            }
            remove
            {
                onImmediateCommit -= value;
            }
        }

        #endregion
        /// <summary>
        /// Chooses the point source by sweep type: linear and log frequency use the CW point count
        /// when CW mode is on and the frequency count otherwise, segmented types use total display
        /// points, and power types use the access point's power sweep. Any other type returns 0.
        /// </summary>
        public int GetActiveSweepNumPoints()
        {
            int activeSweepNumPoints = 0;
            switch (this.SweepType)   
            {
                case SweepTypeEnum.FREQ_LINEAR:
                case SweepTypeEnum.FREQ_LOG:
                    if (this.LinearFrequencySweep.CwMode.IsCwOn)
                        activeSweepNumPoints = this.LinearFrequencySweep.CwMode.NumPoints;
                    else
                        activeSweepNumPoints = this.LinearFrequencySweep.Frequency.NumPoints;	
                    break;

                case SweepTypeEnum.FREQ_SEGMENTED:
                    activeSweepNumPoints = ((ISegmentedSweep)this.ChannelComponents.LinearSegmentedSweep.FreqBased).TotalDisplayPoints;
                    break;
                case SweepTypeEnum.INDEX_SEGMENTED:
                    activeSweepNumPoints = ((ISegmentedSweep)this.ChannelComponents.LinearSegmentedSweep.IndexBased).TotalDisplayPoints;
                    break;
                case SweepTypeEnum.POWER_LINEAR:
                case SweepTypeEnum.POWER_LOG:
                    activeSweepNumPoints = this.ChannelComponents.LinearPowerSweep.NumPoints;
                    break;
            }
            return activeSweepNumPoints;
        }

        /// <summary>
        /// Differs from the active count only for POWER_LOG, which reports the frequency sweep's
        /// points instead. Example: POWER_LOG with 201 frequency points and 51 power points
        /// displays 201 while the application count is 51.
        /// </summary>
        private int GetDisplayNumPoints()
        {
            int displayNumPoints = 0;
            if (this.SweepType != SweepTypeEnum.POWER_LOG)   
            {
                displayNumPoints = GetActiveSweepNumPoints();
            }
            else
            {
                if (this.LinearFrequencySweep.CwMode.IsCwOn)
                    displayNumPoints = this.LinearFrequencySweep.CwMode.NumPoints;
                else
                    displayNumPoints = this.LinearFrequencySweep.Frequency.NumPoints;
            }
            return displayNumPoints;
        }

        /// Make sure this method can handle the mult-thread call when modifying it.
        public void Run()
        {
            // The parameter object is shared through the access point and locked on its own sync
            // object, so concurrent Run calls using the same object fill and consume it one at a
            // time.
            IPostProcessingParam processingParams = ChannelComponents.PostProcessingParam;
            lock (processingParams.SynchObject)
            {
                try
                {
                    #region Gather Parameters and Plug in values
                    ChannelData channelData = ChannelComponents.ChannelData;

                    // The reference port selects which entry of the DSP parameter table supplies
                    // the indices, counts and settings copied below.
                    PortNumberEnum refChan = channelData.RefChannel;	//ChannelEnum correspond to VNAPorts index


                    // Once the DSP reports a synchronized display, checking is switched off, so
                    // SynchronizeDisplay stays true on later runs without being read again.
                    if (processingParams.CheckSynchronized)
                    {
                        processingParams.SynchronizeDisplay = channelData.DspParams[refChan].SynchronizeDisplay;
                        if (processingParams.SynchronizeDisplay == true)
                        {
                            processingParams.CheckSynchronized = false;
                        }
                    }

                    processingParams.CurrentDrivingPort = channelData.RefChannel;
                    processingParams.StartIndex =
                        (int)channelData.DspParams[refChan].TraceStartIndex;
                    processingParams.StopIndex =
                        (int)channelData.DspParams[refChan].TraceStopIndex;
                    // An inclusive count: start 10 and stop 20 give 11 points, before any clamping
                    // below.
                    processingParams.TotalNumPoints =
                        (int)(channelData.DspParams[refChan].TraceStopIndex -
                        channelData.DspParams[refChan].TraceStartIndex) + 1;
                    int appNumPoints = this.GetActiveSweepNumPoints();
                    processingParams.ApplicationNumPoints = appNumPoints;
                    processingParams.DisplayNumPoints = this.GetDisplayNumPoints();

                    // Example: with 101 display points, a DSP frequency index of 150 is past the
                    // last valid index 100 and becomes 0; simulation mode always forces 0.
                    int pwrSwpFreqIndex = (int)channelData.DspParams[refChan].PwrSwp_FreqIndex;
                    if ((pwrSwpFreqIndex > processingParams.DisplayNumPoints - 1) ||
                        SysCtrl.IsSimulationMode)
                    {
                        pwrSwpFreqIndex = 0;
                    }
                    processingParams.PwrSwpFreqIndex = pwrSwpFreqIndex;

                    // The current point count from the DSP is clamped the same way as the
                    // power-sweep index, against the display point count.
                    int pntIndex = channelData.DspParams[refChan].PointCount;
                    if ((pntIndex > processingParams.DisplayNumPoints - 1) || SysCtrl.IsSimulationMode)
                    {
                        pntIndex = 0;
                    }
                    processingParams.PointIndex = pntIndex;
                    
                    //
                    //Validate the start index and stop index.
                    //Whenever you change the sweep type and the points are different
                    //than the above setting, you may set invalid start index and stop index. So following code
                    //is to prevent those set to garbage. 
                    //
                    if (processingParams.StartIndex > appNumPoints)
                    {
                        // Only a negative stop can be below the start once the start is 0, and
                        // that case is forced to 1.
                        processingParams.StartIndex = 0;
                        if(processingParams.StopIndex < processingParams.StartIndex)
                            processingParams.StopIndex = 1;
                    }
                    // Example with 51 application points: a stop of 100 becomes 50, and a start of
                    // 60 then exceeds it and also becomes 50. A start equal to the point count
                    // passes the first check but is caught here the same way.
                    if (processingParams.StopIndex > appNumPoints - 1)
                    {
                        processingParams.StopIndex = appNumPoints - 1;
                        if (processingParams.StartIndex > processingParams.StopIndex)
                            processingParams.StartIndex = appNumPoints - 1;
                    }
                    // With a single point the start/stop indices have to be set back to 0.
                    if (appNumPoints == 1)
                    {
                        processingParams.StartIndex = 0;
                        processingParams.StopIndex = 0;
                    }

                    // This recomputes the count when the start plus the DSP count runs past the
                    // sweep. Example: start 0, stop 100, DSP count 201, 101 points gives 101.
                    if (processingParams.TotalNumPoints + processingParams.StartIndex > appNumPoints)
                    {
                        // Otherwise the DSP-derived count is kept as computed earlier, even when
                        // the start or stop index was clamped above.
                        processingParams.TotalNumPoints = processingParams.StopIndex - processingParams.StartIndex + 1;
                    }

                    // The RENROTIX_17GHZ and RENROTIX_9GHZ models, and simulation mode, always use
                    // the fixed translation and DC settings. Only other models take them from the
                    // DSP parameters.
                    if (SysCtrl.RENROTIXModel == RENROTIXModel.RENROTIX_17GHZ || SysCtrl.RENROTIXModel == RENROTIXModel.RENROTIX_9GHZ)
                    {
                        processingParams.MeasTranslationParam = MTMeasParam.NONE_SWITCH_A_R1;
                        processingParams.DCParam = MTDC_Type.NONE;

                    }
                    else
                    {
                        if (SysCtrl.IsSimulationMode)
                        {
                            processingParams.MeasTranslationParam = MTMeasParam.NONE_SWITCH_A_R1;
                            processingParams.DCParam = MTDC_Type.NONE;
                        }
                        else
                        {
                            processingParams.MeasTranslationParam =
                                (MTMeasParam)channelData.DspParams[refChan].MeasTranslationParam;
                            processingParams.DCParam = (MTDC_Type)channelData.DspParams[refChan].DCParam;
                        }
                    }
                    #endregion

                    // Access 1: check whether committing pending changes or not, and commit it 
                    // if yes. 
                    bool execute = CheckAndExecutePendingChanges(processingParams);

                    if (execute == true)
                    {
                        // execute the processing process.
                        postProcessingController.Execute();
                    }
                }
                catch (Exception e)
                {
                    // Any failure while gathering or executing is logged and swallowed, so the
                    // caller never sees it and the lock is released normally.
                    MtELWrapper.WriteErrorToEventLog("Exception caught in Run of applicationBase.", e);
                }
            }
        }




        /// <summary>
        /// Acts only when the processed range starts at index 0. It drains the whole pending queue;
        /// each trace whose pending S-parameter change reports true triggers its own Commit and
        /// turns execution off for this run. Example: two such traces give two commits and no
        /// execution.
        /// </summary>
        private bool CheckAndExecutePendingChanges(
                                                  IPostProcessingParam processingParams)
        {
            bool execute = true;
            if (processingParams.StartIndex == 0)
            {
                ITraceCollection traceCollectionList = this.TraceCollection;
                // The queue is emptied completely even after the first trace asks for a commit, so
                // later pending traces are processed in the same run.
                if (traceCollectionList.PendingActionTraces.Count > 0)
                {
                    while (traceCollectionList.PendingActionTraces.Count > 0)
                    {
                        Trace trace = (Trace)traceCollectionList.PendingActionTraces.Dequeue();
                        if (trace.ProcessingPendingSParameterChanges() == true)
                        {
                            // since onlyl change the index back to old, need to commit it.
                            this.Commit();
                            execute = false;
                        }
                    }
                }
            }
            return execute;
        }

        /// <summary>
        /// Casts the system control to its concrete class to reach the system-level action class;
        /// another implementation of the interface would raise InvalidCastException.
        /// </summary>
        private IIActionClass SysCtrlAction
        {
            get
            {
                return ((SystemControl)SysCtrl).ActionClass;
            }
        }
        #region Public Methods

        /// <summary>
        /// The system queue is enqueued only when one of its flags is on, but the application queue
        /// is always enqueued and send is forced true, so OnCommit fires on every call that has a
        /// listener.
        /// </summary>
        public virtual void Commit()
        {
            //not to broadcast Channel/App event if no action enqueued.
            bool send = false;

            if (SysCtrlAction.ActionFlag.AnyOn())
            {
                send = true;
                SysCtrlAction.Enqueue();
            }

            //Put the action queue even if no action
            //Necessary for channel/application to fire
            send = true;
            AppActionClass.Enqueue();

            if (send && onCommit != null)
            {
                onCommit(this,
                    new TwoParamEventArgs<ChannelEnum, ApplicationEnum>(
                    channelNumber,
                    appName));
            }
        }

        /// <summary>
        /// Unlike Commit, each queue is enqueued only when its own flags are on, and the event
        /// fires only if at least one of them was enqueued.
        /// </summary>
        public virtual void CommitImmediately()
        {
            bool send = false;

            if (SysCtrlAction.ActionFlag.AnyOn())
            {
                send = true;
                SysCtrlAction.Enqueue();
            }

            if (AppActionClass.ActionFlag.AnyOn())
            {
                send = true;
                AppActionClass.Enqueue();

            }

            if (send && onImmediateCommit != null)
            {
                onImmediateCommit(this,
                    new TwoParamEventArgs<ChannelEnum, ApplicationEnum>(
                    channelNumber,
                    appName));
            }
        }

        /// <summary>
        /// Notifies commit listeners without enqueuing anything on either action class.
        /// </summary>
        public void CommitWithoutChecking()
        {
            {
                if (onCommit != null)
                {
                    onCommit(this,
                        new TwoParamEventArgs<ChannelEnum, ApplicationEnum>(
                        channelNumber,
                        appName));
                }
            }
        }
        #endregion
        /// <summary>
        /// Get or set the number of traces that are display.  This call the NumberOfDisplayTrace
        /// which check against the number of SAs available for measurements and other conditions
        /// to determine whether it can allow more traces to be displayed in the given screen
        /// resolution.  
        /// </summary>
        public int NumberOfDisplayTrace
        {
            // Casts to the concrete TraceCollection, so a different implementation would raise
            // InvalidCastException on both get and set.
            get { return ((TraceCollection)this.TraceCollection).NumberOfDisplayTrace; }
            set { ((TraceCollection)this.TraceCollection).NumberOfDisplayTrace = value; }
        }

        /// <summary>
        /// Walks the access point's trace collection and casts each marker collection to its
        /// concrete type before telling it the marker mode changed.
        /// </summary>
        public void InformMarkerModeChange()
        {

            foreach(ITrace trace in this.ChannelComponents.TraceCollection)
            {
                ((MarkerCollection)trace.MarkerCollection).InformMarkerModeChange();
            }

        }
        /// <summary>
        /// Tells each trace's limit controller in the access point's collection that the limit mode
        /// changed.
        /// </summary>
        public void InformLimitModeChange()
        {
            foreach(ITrace trace in this.ChannelComponents.TraceCollection)
            {
                trace.LimitController.InformLimitModeChange();
            }
        }
        /// <summary>
        /// Outside troubleshooting every type is allowed; inside it, FREQ_LOG and both power sweep
        /// types are refused and all other types pass.
        /// </summary>
        private bool CheckAllowIfInTSMode(SweepTypeEnum type)
        {
            bool allow = true;
            if (SysCtrl.IsInTroubleshootingState)
            {
                switch (type)
                {
                    case SweepTypeEnum.FREQ_LOG:
                    case SweepTypeEnum.POWER_LINEAR:
                    case SweepTypeEnum.POWER_LOG:
                        allow = false;
                        break;
                    default:
                        break;
                }
            }
            return allow;
        }
        public virtual SweepTypeEnum SweepType
        {
            get
            {
                return this.AppConfig.ActiveSweepType;
            }
            set
            {
                // The original type is captured before any work so both catch blocks can restore
                // it.
                SweepTypeEnum origValue = this.AppConfig.ActiveSweepType;
                try
                {
                    // Assigning the current type skips all type-specific work, but the model
                    // flags, SettingChanges and the change event below still run.
                    if (value != this.AppConfig.ActiveSweepType)
                    {
                        // The exception thrown here is caught by the VNAArgumentException handler
                        // below, which restores the type and limits and then rethrows it.
                        if (!CheckAllowIfInTSMode(value))
                        {
                            throw new VNAArgumentException(ExceptionEnum.INVALID_OPERATION,
                                "Sweep type not allowed in Troubleshooting.",
                                "Not Allowed.");
                        }

                        switch (value)
                        {
                            // With multiple sources and the option, the segmented sweep is checked
                            // against the source start and stop; with MMWAVE, against the test-set
                            // band, whose start becomes the low source frequency in panorama mode.
                            // Any exception from these checks reaches the catch blocks, which
                            // restore the original type.
                            case SweepTypeEnum.FREQ_SEGMENTED:
                            case SweepTypeEnum.INDEX_SEGMENTED:
                                if (this.AppConfigType == AppConfigType.MULTIPLE_SOURCE && IsRcvrOffsetOptionAvail)
                                {
                                    if (value == SweepTypeEnum.FREQ_SEGMENTED)
                                    {
                                        ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.FreqBased).CheckSweepAllowWithMS(ChannelComponents.MultipleSourceControl.StartFreq, ChannelComponents.MultipleSourceControl.StopFreq);
                                    }
                                    else
                                    {
                                        ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.IndexBased).CheckSweepAllowWithMS(ChannelComponents.MultipleSourceControl.StartFreq, ChannelComponents.MultipleSourceControl.StopFreq);
                                    }
                                }
                                else if (this.AppConfigType == AppConfigType.MMWAVE && IsRcvrOffsetOptionAvail)
                                {
                                    double startfreq = this.ChannelComponents.TestSetControl.BandStartFreq;
                                    if (this.ChannelComponents.TestSetControl.IsPanorama)
                                    {
                                        startfreq = this.SysConfig.LowSrcFreq;
                                    }
                                    if (value == SweepTypeEnum.FREQ_SEGMENTED)
                                    {
                                        ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.FreqBased).CheckSweepAllowWithMS(startfreq, ChannelComponents.TestSetControl.BandStopFreq);
                                    }
                                    else
                                    {
                                        ((SegmentedSweepBase)this.ChannelComponents.LinearSegmentedSweep.IndexBased).CheckSweepAllowWithMS(startfreq, ChannelComponents.TestSetControl.BandStopFreq);
                                    }
                                }
                                // Only the frequency-based segmented sweep gets the harmonic
                                // setup; the index-based one does not.
                                if (value == SweepTypeEnum.FREQ_SEGMENTED)
                                {
                                    ((FrequencyBaseSegmentedSweep)this.ChannelComponents.LinearSegmentedSweep.FreqBased).SetHarmonicSweep();
                                }
                                bool notAllow = false;
                                string str = "";
                                // For INDEX_SEGMENTED, every trace with time domain applied and a
                                // non-FREQ domain is forced back to FREQ; str is overwritten each
                                // time, so the message names only the last such trace. Example: a
                                // low pass trace then a band pass trace produce a Time Band Pass
                                // message.
                                foreach(ITrace trace in this.ChannelComponents.TraceCollection)
                                {
                                    if(trace.TimeDomainIsApply)
                                    {
                                        TDModeEnum mode = trace.TimeDomain.DomainType;
                                        if (value == SweepTypeEnum.INDEX_SEGMENTED && mode != TDModeEnum.FREQ)
                                        {
                                            notAllow = true;
                                            trace.TimeDomain.DomainType = TDModeEnum.FREQ;
                                            switch(mode)
                                            {
                                                    case (TDModeEnum.LOW_PASS_IMP):
                                                    str = "Time Low Pass";
                                                    break;
                                                    case (TDModeEnum.BAND_PASS):
                                                    str = "Time Band Pass";
                                                    break;
                                                    // Any non-FREQ mode other than low pass impulse and
                                                    // band pass is reported as frequency with time gate.
                                                    default:
                                                    str = "Freq with Time Gate";
                                                    break;
                                            }
                                        }
                                    }
                                }
                                if(notAllow)
                                {
                                    this.ChannelComponents.InformClientOfDisplayMessage(str + 
                                        " not allowed in index-based segmented sweep.", 
                                        DisplayInfoType.INFO_CASE_2);
                                }
                                break;
                            // Entering linear power sweep raises the DSP power index flag, marks
                            // every port power to resend its power list and index, clears
                            // AutoSense when a calibrator exists, forces time-domain traces back
                            // to FREQ and turns Smith charts into linear magnitude.
                            case SweepTypeEnum.POWER_LINEAR:
                                this.AppActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPPowerIndexConfig);
                                foreach ( IPowerSweepPortPower item in this.ChannelComponents.PowerSweepPortPowerCollection)
                                {
                                    ((PowerSweepPortPower)item).NeedToSendPowerList = true;
                                    ((PowerSweepPortPower)item).NeedToSendPowerIndex = true;
                                }
                                // Power Sweep switch is mutually exclusive to AutoSense
                                if ((this.ChannelComponents.TrCalibrator != null) && (this.ChannelComponents.TrCalibrator.ACParams.useAutoSense == true))
                                {
                                    this.ChannelComponents.TrCalibrator.ACParams.useAutoSense = false;
                                }
                                bool tDomainOpenFlag = false;
                                foreach (ITrace trace in this.ChannelComponents.TraceCollection)
                                {
                                    if (trace.TimeDomainIsApply == true)
                                    {
                                        tDomainOpenFlag = true;
                                        trace.TimeDomain.DomainType = TDModeEnum.FREQ;
                                    }
                                }
                                foreach (ITrace trace in this.ChannelComponents.TraceCollection)
                                {
                                    if (trace.GraphType == GraphTypeEnum.SMITH)
                                    {
                                        trace.GraphType = GraphTypeEnum.LIN_MAG;
                                    }
                                }
                                if (tDomainOpenFlag)
                                {
                                    this.ChannelComponents.InformClientOfDisplayMessage(
                                        "Time domain traces are turned off when changing to power sweep.",
                                        DisplayInfoType.INFO_CASE_2);
                                }
                                break;
                            // Same preparation as linear power sweep except that AutoSense is left
                            // alone and MFGC is switched on for every trace, whether or not time
                            // domain was applied.
                            case SweepTypeEnum.POWER_LOG:
                                this.AppActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPPowerIndexConfig);
                                foreach (IPowerSweepPortPower item in this.ChannelComponents.PowerSweepPortPowerCollection)
                                {
                                    ((PowerSweepPortPower)item).NeedToSendPowerList = true;
                                    ((PowerSweepPortPower)item).NeedToSendPowerIndex = true;
                                }

                                tDomainOpenFlag = false;
                                foreach (ITrace trace in this.ChannelComponents.TraceCollection)
                                {
                                    if (trace.TimeDomainIsApply == true)
                                    {
                                        tDomainOpenFlag = true;
                                        trace.TimeDomain.DomainType = TDModeEnum.FREQ;
                                    }
                                    ((MFGC)trace.MFGC).IsOn = true;
                                }
                                foreach (ITrace trace in this.ChannelComponents.TraceCollection)
                                {
                                    if (trace.GraphType == GraphTypeEnum.SMITH)
                                    {
                                        trace.GraphType = GraphTypeEnum.LIN_MAG;
                                    }
                                }
                                if (tDomainOpenFlag)
                                {
                                    this.ChannelComponents.InformClientOfDisplayMessage(
                                        "Time domain traces are turned off in this mode",
                                        DisplayInfoType.INFO_CASE_2);
                                }
                                break;
                        }

                        //Reset MFGC
                        if (value != SweepTypeEnum.POWER_LOG)
                        {
                            // On these two models, any type other than POWER_LOG turns MFGC off on
                            // every trace; other models leave MFGC as it is.
                            if (SysCtrl.RENROTIXModel == RENROTIXModel.RENROTIX_17GHZ || SysCtrl.RENROTIXModel == RENROTIXModel.RENROTIX_9GHZ)
                            {
                                foreach (ITrace trace in this.ChannelComponents.TraceCollection)
                                {
                                    ((MFGC)trace.MFGC).IsOn = false;
                                }
                            }
                        }

                        //Set the SweepType
                        this.AppConfig.ActiveSweepType = value;

                        //For Mobius
                        if (SysCtrl.RENROTIXModel == RENROTIXModel.RENROTIX_17GHZ || SysCtrl.RENROTIXModel == RENROTIXModel.RENROTIX_9GHZ)
                        {
                            // Only the first N traces are visited: 12 on RENROTIX_9GHZ and 4 on
                            // RENROTIX_17GHZ. TraceCollection must hold at least that many.
                            int tracesAllowed = 11;
                            if (SysCtrl.RENROTIXModel == RENROTIXModel.RENROTIX_9GHZ) { tracesAllowed = 12; }
                            else if (SysCtrl.RENROTIXModel == RENROTIXModel.RENROTIX_17GHZ) { tracesAllowed = 4; }

                            // The gain compression indicator is turned on only for POWER_LINEAR
                            // and off for every other type, on each trace visited.
                            for (int i = 0; i < tracesAllowed; i++)
                            {
                                if (value != SweepTypeEnum.POWER_LINEAR)
                                {
                                    ((GainCompression)this.TraceCollection[i].GainCompression).SetGainCompressionIndicatorOffIfNeeded();
                                }
                                else
                                {
                                    ((GainCompression)this.TraceCollection[i].GainCompression).SetGainCompressionIndicatorOnIfNeeded();
                                }
                            }
                        }
                        // Some of the sweep may affect max number of points, so update them
                        AdjustMinMaxItems();
                        ((Channel)SysCtrl.ChannelCollection[channelNumber]).UpdateHorizontalSweepType();
                        
                        //Some sweep need more action for frequency change
                        this.AppActionClass.ActionFlag.SetOn(ActionBitField.Flag.SegSweepFreqAction);
                    }
                    //Necessary for channel/application to fire
                    if ( SysCtrl.RENROTIXModel == RENROTIXModel.RENROTIX_17GHZ)
                    {
                        // These model-specific flags are raised even when the type did not change,
                        // so the following SettingChanges always has a measurement configuration
                        // action behind it on these models.
                        this.AppActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasConfig);
                    }
                    else if ( SysCtrl.RENROTIXModel == RENROTIXModel.RENROTIX_9GHZ)
                    {
                        this.AppActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendMeasurementConfigAction);
                    }
                    
                    // Reported on every successful pass, including an unchanged type, so
                    // OnSettingChange listeners hear about each assignment.
                    this.AppActionClass.SettingChanges();
                }
                catch (VNAArgumentException ex)
                {
                    // Only the configuration's sweep type and the limits are restored; trace
                    // domain, graph type, MFGC and flag changes made before the failure stay in
                    // place.
                    this.AppConfig.ActiveSweepType = origValue;
                    this.AdjustMinMaxItems();
                    throw ex;
                }
                catch (Exception e)
                {
                    // Unexpected failures are logged and swallowed after the same restore, so the
                    // caller sees no exception and learns the outcome only from the event in
                    // finally.
                    this.AppConfig.ActiveSweepType = origValue;
                    this.AdjustMinMaxItems();
                    MtELWrapper.WriteErrorToEventLog("Exception caught in SweepType change of applicationBase.cs.", e);
                }
                finally
                {
                    if (SweepTypeChanged != null)
                    {
                        SweepTypeChanged(this,
                                new ThreeParamEventArgs<SweepTypeEnum>(
                                    this.AppConfig.ActiveSweepType,
                                    ChannelNumber,
                                    appName));
                    }
                }
            }
        }

        /// <summary>
        /// Looked up by channel number on every access, so it follows the current ChannelNumber.
        /// </summary>
        private IChannel WorkingChan
        {
            get { return SysCtrl.ChannelCollection[channelNumber]; }
        }

        /// <summary>
        /// Pushes the working channel's point and frequency limits into the action class; it runs
        /// after a type change and after a rollback, so the limits always match the type left in
        /// the configuration.
        /// </summary>
        private void AdjustMinMaxItems()
        {
            this.AppActionClass.AdjustMaxPoints(WorkingChan.MaxPointsAllow);
            this.AppActionClass.AdjustMinMaxFreqs (WorkingChan.MinFreqAllow, WorkingChan.MaxFreqAllow);
        }

        /// <summary>
        /// The power limits are -30 to 5 on RENROTIX_17GHZ and -30 to 30 on all other models.
        /// EXTERNAL_A_INPUT lowers the minimum to -60 on every model. The same range is applied to
        /// both the frequency-sweep and the power-sweep port powers.
        /// </summary>
        private void SetPowerValidationSpec( AppConfigType type ) 
        {
            float minPower; 
            float maxPower;
            if (SysCtrl.RENROTIXModel == RENROTIXModel.RENROTIX_17GHZ)
            {
                minPower = -30;
                maxPower = 5;
            }
            else if (SysCtrl.RENROTIXModel == RENROTIXModel.RENROTIX_9GHZ)
            {
                minPower = -30;
                maxPower = 30;
            }
            else
            {//Currently it is same for all non Mobius model
                minPower = -30;
                maxPower = 30;
            }
            // Example: EXTERNAL_A_INPUT on RENROTIX_17GHZ gives -60 to 5, and on any other model
            // -60 to 30.
            if( type == AppConfigType.EXTERNAL_A_INPUT ) 
            {
                minPower = -60;
            }
            ((PortPowerCollection)this.ChannelComponents.LinearFrequencySweep.PortPowerCollection).SetPowerValidationSpec(
                 minPower, maxPower );
            ((PowerSweepPortPowerCollection)this.ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection).SetValidatorSpec(
                minPower, maxPower);
        }

        /// <summary>
        /// The live system option wins whenever a system configuration is reachable; the
        /// deserialized field is used only when none is.
        /// </summary>
        private bool IsRcvrOffsetOptionAvail
        {
            get
            {
                bool opValue = rcvrOffsetOptionAvail;
                if(SysConfig != null)
                {
                    opValue = SysConfig.OptionsAvailable.ReceiverOffset_007;
                }
                return opValue;

                
            }
        }

        #region AppConfigType
        /// <summary>
        /// The setter stores the new type first, then switches the source and test-set modes,
        /// applies option checks and power limits, updates frequency and point limits and flags a
        /// measurement configuration action. Failures restore the type and its source and panorama
        /// state; VNA exceptions are rethrown, others logged, and the event always fires.
        /// </summary>
        public AppConfigType AppConfigType
        {
            get { return appConfigType; }
            set
            {
                AppConfigType originalSetting = appConfigType;
                try
                {
                    // An unchanged type skips everything except the change event in finally.
                    if (appConfigType != value)
                    {
                        // The message is shown before the throw, and the catch below then restores
                        // the previous type and source state before rethrowing.
                        if (SysCtrl.SystemState == SystemStateEnum.TROUBLESHOOTING && value != AppConfigType.STANDARD)
                        {
                            this.ChannelComponents.InformClientOfDisplayMessage(
                                "Not Allowed in Troubleshooting, only Standard allowed.",
                                DisplayInfoType.ERROR);
                            throw new VNAArgumentException(
                                ExceptionEnum.INVALID_OPERATION,"Not Allowed in Troubleshooting -- only Standard allowed.",
                                "Not Allowed.");
                        }
                        SetAppConfigType(value);
                        if (value == AppConfigType.MULTIPLE_SOURCE)
                        {
                            if (IsRcvrOffsetOptionAvail)
                            {
                                // During initialization a failed switch to multiple sources
                                // silently falls back to STANDARD with no exception, and the rest
                                // of the setter continues with STANDARD in effect.
                                if (SysCtrl.InitializationPhase == true)
                                {
                                    bool eColl = ((MultipleSourceControl)multipleSrcControl).SetMultipleSrcModeOnInitialization();
                                    if (!eColl)
                                    {
                                        SetAppConfigType(AppConfigType.STANDARD);
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        ((MultipleSourceControl)multipleSrcControl).IsMultipleSourceOn = true;
                                    }
                                    catch (VNAArgumentException eArg)
                                    {
                                        // The inner handlers restore the type and rethrow; the
                                        // outer handlers then restore it again and also restore
                                        // the source and panorama state with SetLocalVariable.
                                        SetAppConfigType(originalSetting);
                                        throw eArg;
                                    }
                                    catch (Exception e)
                                    {
                                        SetAppConfigType(originalSetting);
                                        throw e;
                                    }
                                }
                            }
                            else
                            {
                                // Missing option: an informational log entry is written, then the
                                // thrown exception reaches the outer handler, which restores the
                                // previous configuration and rethrows it.
                                MtELWrapper.WriteInfoToEventLog(
                                    "Exception being thrown in AppConfigType.");
                                throw new VNASystemException(ExceptionEnum.UNINSTALLED_OPTION,
                                "Option not installed.",
                                "Not Installed.");
                            }
                        }
                        else
                        {
                            ((MultipleSourceControl)multipleSrcControl).IsMultipleSourceOn = false;
                        }

                        // Reads the stored type rather than value, which differs only after the
                        // initialization fallback to STANDARD, in which case panorama is turned
                        // off.
                        if (AppConfigType == AppConfigType.MMWAVE)
                        {
                            if (IsRcvrOffsetOptionAvail)
                            {
                                try
                                {
                                    ((TestSetControl)this.TestSet).IsMMWavePanorama = true;
                                }
                                catch (VNAArgumentException eArg)
                                {
                                    SetAppConfigType(originalSetting);
                                    throw eArg;
                                }
                                catch (Exception e)
                                {
                                    SetAppConfigType(originalSetting);
                                    throw e;
                                }
                            }
                            else
                            {
                                throw new VNASystemException(ExceptionEnum.UNINSTALLED_OPTION,
                                    "Option not installed.", "Not Installed."); 
                            }
                        }
                        else
                        {
                            // The test set itself: the TestSet property hands it only to callers with option 007.
                            ((TestSetControl)this.testSetControl).IsMMWavePanorama = false;
                        }
                        // External input needs the ModularBB_080 option and forces the external
                        // analog output off, telling the user when it was on.
                        if (AppConfigType == AppConfigType.EXTERNAL_A_INPUT)
                        {
                            if (SysConfig.OptionsAvailable.ModularBB_080)
                            {

                                try
                                {
                                    if (ChannelComponents.ExtAnalogOut.IsAnalogOutOn)
                                    {
                                        ChannelComponents.ExtAnalogOut.IsAnalogOutOn = false;
                                        ChannelComponents.InformClientOfDisplayMessage(
                                            "Set external analog out to off.",
                                            DisplayInfoType.INFO_CASE_2);
                                    }
                                }
                                catch (VNAArgumentException eArg)
                                {
                                    SetAppConfigType(originalSetting);
                                    throw eArg;
                                }
                                catch (Exception e)
                                {
                                    SetAppConfigType(originalSetting);
                                    throw e;
                                }
                            }
                            else
                            {
                                throw new VNASystemException(ExceptionEnum.UNINSTALLED_OPTION,
                                    "Option not installed.", "Not Installed."); 
                            
                            }
                        }
                        // Do any responses for the change in the appconfig type
                        SetPowerValidationSpec(AppConfigType);

                        // Frequency and point limits depend on the configuration type, so they are
                        // pushed to the action class after every successful change.
                        AppActionClass.AdjustMinMaxFreqs(
                            WorkingChan.MinFreqAllow,
                            WorkingChan.MaxFreqAllow);
                        AppActionClass.AdjustMaxPoints(WorkingChan.MaxPointsAllow);

                        this.AppActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasConfig);
                        // SettingChanges relays through OnSettingChanges to this object's
                        // OnSettingChange listeners.
                        this.AppActionClass.SettingChanges();
                    }
                }
                catch (VNAArgumentException ea)
                {
                    this.SetAppConfigType(originalSetting);
                    // Reinstates the multiple-source and panorama state that belongs to the
                    // original type, undoing the switches made before the failure.
                    this.SetLocalVariable(originalSetting);
                    throw ea;
                }
                catch (VNASystemException es)
                {
                    this.SetAppConfigType(originalSetting);
                    this.SetLocalVariable(originalSetting);
                    throw es;
                }
                catch (Exception e)
                {
                    this.SetAppConfigType(originalSetting);
                    this.SetLocalVariable(originalSetting);
                    // Unexpected failures are logged and swallowed after the restore, so the
                    // caller learns the outcome only from the event.
                    MtELWrapper.WriteErrorToEventLog(
                        "Unexpected exception occurs when trying to change AppConfigType.", e);
                }
                finally
                {
                    if (AppDevTypeChanged != null)
                    {
                        // The arguments carry appConfigType as it stands after any fallback or
                        // rollback, not the requested value.
                        AppDevTypeChanged(this
                                      , new ThreeParamEventArgs<AppConfigType>(appConfigType,
                                            ChannelNumber,
                                            appName));
                    }
                }
            }
        }


        /// <summary>
        /// Raw store with no checks or side effects, used by the deserializer and by the rollback
        /// paths.
        /// </summary>
        private void SetAppConfigType(AppConfigType enumAppConfigType)
        {
            appConfigType = enumAppConfigType;
        }

        #region Local Variable Setting
        /// <summary>
        /// Multiple-source types turn the source mode on and leave panorama alone, MMWAVE turns
        /// panorama on through the gated TestSet property, and every other type turns both off.
        /// </summary>
        private void SetLocalVariable(AppConfigType config)
        {
            AppConfigType type = config;
            switch (type)
            {
                case AppConfigType.MULTIPLE_SOURCE:
                    ((MultipleSourceControl)multipleSrcControl).IsMultipleSourceOn = true;
                    break;
                case AppConfigType.MMWAVE:
                    ((TestSetControl)this.TestSet).IsMMWavePanorama = true;
                    break;
                default:
                    ((MultipleSourceControl)multipleSrcControl).IsMultipleSourceOn = false;
                    ((TestSetControl)this.testSetControl).IsMMWavePanorama = false;
                    break;
            }
        }
        #endregion
        #endregion
        #region GainRanging
        public IRcvrCalModule RcvrCalModule
        {
            get { return rcvrCalModule; }
            internal set { rcvrCalModule = value; }
        }
        #endregion

        #region SubChannelLayout
        /// <summary>
        /// Every assignment, including the current layout, raises the pass-through flag, reports
        /// the change and fires the event.
        /// </summary>
        public ChannelSubChannelLayoutEnum SubChannelLayout
        {
            get { return subChannelLayout; }
            set
            {
                subChannelLayout = value;
                AppActionClass.ActionFlag.SetOn(ActionBitField.Flag.LocalPassThru);
                AppActionClass.SettingChanges();
                if (SubChannelLayoutChanged != null)
                {
                    SubChannelLayoutChanged(this, new ThreeParamEventArgs<ChannelSubChannelLayoutEnum>(
                                                subChannelLayout,
                                                ChannelNumber,
                                                appName));
                }
            }
        }
        #endregion

        #region SparameterProcessing
        public SParameterProcessing SparameterProcessing
        {
            get { return sparameterProcessing; }
            set { sparameterProcessing = value; }
        }
        #endregion

        #region TracesPostProcessing
        public TracesPostProcessing TracesPostProcessing
        {
            get { return tracesPostProcessing; }
            set { tracesPostProcessing = value; }
        }
        #endregion


        #region ReferencePlane
        public IReferencePlane ReferencePlane
        {
            get { return referencePlane; }
            set { referencePlane = value; }
        }
        #endregion

        #region PostProcessingController
        /// <summary>
        /// Run executes this controller, and the PostProcessingPriority setter links the blocks in
        /// its processing list.
        /// </summary>
        public IPostProcessingController PostProcessingController
        {
            get { return postProcessingController; }
            set { postProcessingController = value; }
        }
        #endregion
        // Add public methods
        /// <summary>
        /// Inform the Channel collection to update the x axis data.
        /// </summary>
        public void InformListenerXAxisChangeEvent()
        {
            // Passes null arguments, so handlers can use only the sender.
            if (UpdateXAxisValues != null)
            {
                UpdateXAxisValues(this, null);
            }
        }
        /// <summary>
        /// Segmented types report the display start of their own sweep, so INDEX_SEGMENTED returns
        /// an index as a double; every other type, power sweeps included, reads the start of this
        /// class's linear frequency sweep.
        /// </summary>
        public virtual double StartRange
        {
            get
            {
                double startRange = 0;
                switch (this.SweepType)
                {
                    case SweepTypeEnum.FREQ_SEGMENTED:
                        startRange = this.channelComponents.LinearSegmentedSweep.FreqBased.DisplayStartFreq;
                        break;
                    case SweepTypeEnum.INDEX_SEGMENTED:
                        startRange =
                            this.channelComponents.LinearSegmentedSweep.IndexBased.DisplayStartIndex;
                        break;
                    default:
                        startRange = ((ISweep)linearFrequencySweep).Start;
                        break;
                }

                return startRange;
            }
        }

        /// <summary>
        /// Mirrors StartRange: segmented types use their display stop, all others the stop of the
        /// linear frequency sweep field.
        /// </summary>
        public virtual double StopRange
        {
            get
            {
                double stopRange = 0;
                switch (this.SweepType)
                {
                    case SweepTypeEnum.FREQ_SEGMENTED:
                        stopRange = this.channelComponents.LinearSegmentedSweep.FreqBased.DisplayStopFreq;
                        break;
                    case SweepTypeEnum.INDEX_SEGMENTED:
                        stopRange =
                            this.channelComponents.LinearSegmentedSweep.IndexBased.DisplayStopIndex;
                        break;
                    default:
                        stopRange = ((ISweep)linearFrequencySweep).Stop;
                        break;
                }

                return stopRange;
            }
        }
        public IIActionClass AppActionClass
        {
            get { return appAction; }
            // The handler is removed before being added, so assigning the same action class again
            // leaves one subscription; the value must not be null, since the add at the end
            // dereferences it unconditionally.
            set
            {
                appAction = value;
                if (appAction != null)
                {
                    appAction.OnSettingChanges -= new EventHandler(actionClass_OnSettingChanges);
                }
                appAction.OnSettingChanges += new EventHandler(actionClass_OnSettingChanges);
            }
        }
        #region LinearFrequencySweep
        public virtual ILinearFrequencySweep LinearFrequencySweep
        {
            get { return linearFrequencySweep; }
            set { linearFrequencySweep = value; }
        }

        #endregion
        /// <summary>
        /// Exposes the same access point under the channel-level interface through a cast, which
        /// fails if the object does not implement it.
        /// </summary>
        public IChannelAccessPoint AppAccessPoint
        {
            get { return (IChannelAccessPoint)ChannelComponents; }
        }

        #region GainRanging
        public IGainRanging GainRanging
        {
            get { return gainRanging; }
            internal set { gainRanging = value; }
        }
        #endregion

        #region Markers
        /// <summary>
        /// Looked up by application name, then by channel number as an integer index into that
        /// application's marker list.
        /// </summary>
        public IChanMarker Markers
        {
            get
            {
                return ((MarkerController)SysCtrl.MarkerController).AppMrkrList[appName][(int)channelNumber];
            }
        }
        #endregion

        #region MXPSetups
        public IMXPSetups MXPSetups
        {
            get { return mxpSetups; }
            internal set { mxpSetups = value; }
        }
        #endregion

        #region SnPSetups
        public ISnPSetups SnPSetups
        {
            get { return snpSetups; }
            internal set { snpSetups = value; }
        }
        #endregion

        #region PhaseInversionApplied
        // This is the single property giving true/false for when phase inversion is applied through
        // either MMWave w/ Panorama OR Multiple Source w/ invert phase configured

        public bool PhaseInversionApplied
        {
            get
            {
                bool phaseInversionApplied = false;
                // MMWAVE always counts as inverted, multiple sources count only when the source
                // control's invert phase is set, and any other type returns false.
                if (AppConfigType == AppConfigType.MMWAVE)
                {
                    phaseInversionApplied = true;
                }
                else if (AppConfigType == AppConfigType.MULTIPLE_SOURCE)
                {
                    // Goes through the gated MultipleSource property, which returns null without
                    // the receiver offset option outside initialization.
                    if (MultipleSource.InvertPhase)
                    {
                        phaseInversionApplied = true;
                    }
                }

                return phaseInversionApplied;
            }
        }
        #endregion

        #region DataPoints
        /// <summary>
        /// The event reports the value read back from the configuration, so listeners see any
        /// adjustment it made.
        /// </summary>
        public int DataPoints
        {
            get
            {
                return appConfig.DataPoints;
            }
            set
            {
                appConfig.DataPoints = value;
                if (dataPointsChanged != null)
                {
                    dataPointsChanged(this, new ThreeParamEventArgs<int>(
                        appConfig.DataPoints,
                        channelNumber,
                        appName));
                }
            }
        }
        /// <summary>
        /// Like DataPoints, the event carries the display count as the configuration holds it after
        /// the assignment.
        /// </summary>
        public int DisplayDataPoints
        {
            get { return appConfig.DisplayDataPoints; }
            set {
                appConfig.DisplayDataPoints = value;
                if (displayDataPointsChanged != null)
                {
                    displayDataPointsChanged(this, new ThreeParamEventArgs<int>(
                        appConfig.DisplayDataPoints,
                        channelNumber,
                        appName));
                }
            }
        }

        /// <summary>
        /// Raises the data-points event without assigning anything, for code that changed the
        /// configuration directly and needs listeners told.
        /// </summary>
        internal void InformParentOfDataPointsChanged()
        {
            if (dataPointsChanged != null)
            {
                dataPointsChanged(this, new ThreeParamEventArgs<int>(
                    appConfig.DataPoints,
                    channelNumber,
                    appName));
            }
        }

        /// <summary>
        /// Same as InformParentOfDataPointsChanged, for the display point count.
        /// </summary>
        internal void InformParentOfDisplayDataPointsChanged()
        {
            if (displayDataPointsChanged != null)
            {
                displayDataPointsChanged(this, new ThreeParamEventArgs<int>(
                    appConfig.DisplayDataPoints,
                    channelNumber,
                    appName));
            }
        }
        #endregion DataPoints

        #region NByN
        /// <summary>
        /// Serialized as an optional entry, so it may be null after loading older data that lacks
        /// it.
        /// </summary>
        public INByN NByNApp
        {
            get { return nByNApp; }
            set { nByNApp = value; }
        }
        #endregion

        #endregion
    }
}
