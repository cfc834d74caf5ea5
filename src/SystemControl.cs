/*
 * Holds the instrument's system-wide settings and links the hardware to subscribers. Settings
 * reach the DSP by turning on action flags and calling SettingChanges, and data-filter (mobius2)
 * and display-info events come back out as this object's own events. Preset, DefaultSetup and
 * InitializeFromClone walk every channel from Channel1 up to NumberChannelMax, reset or copy its
 * parts and force a commit. Save and recall move state through XML files under
 * SystemPath.SerializationPath, packed into zips. A NIOS read takes two calls: a request marks the
 * data filter's status Pending and queues a channel-1 action, then a later Get polls that status
 * with the shared m_stopwatch. Behaviour branches on m_NIVNAModel, which is fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Runtime.Serialization;

using AC_ManagedDspTypes;
using AC_IntCommonInterfaces;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.StateMachine;
using VallaLio.Impl.HardwareAbstraction;
using VallaLio.Impl.Sweep;
using ObneTec.Utilities;
using VallaLio.Impl.PostProcessing;
using ObneTec;
using ObneTec.Sweep;
using ObneTec.VNAException;

namespace VallaLio.Impl
{
    /// <summary>
    /// Settings persist through the ISerializable pair GetObjectData and the private deserializing
    /// constructor, keyed by strings. A key must be spelled the same on both sides or that value
    /// does not round-trip. Every event is marked so its backing field is never serialized. The
    /// deserializing constructor resets the remote, lockout and initialization flags instead of
    /// restoring them.
    /// </summary>
    [Serializable]
    internal class SystemControl : MTSerializable, ISystemControl, ISerializable
    {
        /// <summary>
        /// Poll limit in milliseconds for the temperature and trigger-ready status waits.
        /// ForceCommit also uses it for its busy-object waits and as the iteration cap of its spin
        /// loop.
        /// </summary>
        private const int NIOS_READ_TIMEOUT = 1000;
        /// <summary>
        /// Poll limit in milliseconds for the time-domain key status wait in
        /// GetLastReadTDOptionEnabled. The pass-through routines also use it as the length of their
        /// uint data buffer, 10000 entries.
        /// </summary>
        private const int NIOS_READ_TIMEOUT_TD_OPTION = 10000;
        private bool isGaining;
        /// <summary>
        /// Set by the constructor from the model: 3201 for Mobius, 20001 for FPI and 25000
        /// otherwise. It is persisted under MaxNumPoints.
        /// </summary>
        private int maxNumPoints;
        private ISystemPortCollection systemPortCollection;
        /// <summary>
        /// Once true, IsBlankFrequency refuses any further change. It is still written and read
        /// under IsFrequencyBlanking by the ISerializable pair.
        /// </summary>
        [NonSerialized]
        private bool isFrequencyBlanking;
        private bool isDisplayFreqLabel = true;
        private bool isIFBWEnhancer = true;
        private IChannelCollection channelCollection;
        private IIActionClass systemAction;
        private MTEnum.PortNumberEnum sweepingPort;
        private ITrigger trigger;
        private ISystemConfiguration systemConfiguration;
        private ISystemColorConfig colorConfiguration;
        private IGPIBConfiguration gpibSetup;
        private INetworkConfiguration networkSetup;
        private IUSBConfiguration usbSetup;
        private IHoldConfiguration holdSetup;
        ChannelPostProcessingCollection postProcessingCollection;
        private bool rfRetrace;
        /// <summary>
        /// Receives the last exception other than VNASystemException that a Serialize...Zip routine
        /// caught and did not rethrow.
        /// </summary>
        Exception m_DummyExceptionBucket;

        /// <summary>
        /// Last instrument serial number taken from the DSP. SetSystemControlSerialNumber only
        /// rebuilds the serial string when a new value differs from this one, so starting at 0
        /// means a reported 0 is never converted.
        /// </summary>
        uint serialNum = 0;

        /// <summary>
        /// Data filter obtained from the hardware factory. Every NIOS query, lock-error feed and
        /// time-domain call goes through it and is skipped when it is null. It is fetched in the
        /// constructor and fetched again when InitializationPhase is set false for Mobius and FPI.
        /// </summary>
        Mobius_USB_Interface.IMobius mobius2=null;
        /// <summary>
        /// Instance key. It is appended to the temporary zip folder path and passed to
        /// ObjectFactory.Instance.Shutdown when the application shuts down.
        /// </summary>
        string key = "0";
        /// <summary>
        /// For the Mobius model, mobius2_LockErrorEvent ORs lock-failure bits into this field. They
        /// stay until ReadAndClearVesuviusLockErrorBits returns and clears them; Preset also clears
        /// them.
        /// </summary>
        ObneTec.Utilities.UShortBitFieldClass vesuviusLockErrorBit
            = new ObneTec.Utilities.UShortBitFieldClass((ushort)0);

        /// <summary>
        /// The 32-bit counterpart for the FPI model, filled from LockFailStatus and read and
        /// cleared by ReadAndClearKrakatoaLockErrorBits.
        /// </summary>
        ObneTec.Utilities.UIntBitFieldClass krakatoaLockErrorBit
            = new ObneTec.Utilities.UIntBitFieldClass(0);

        /// <summary>
        /// Built by SetSystemControlSerialNumber from the serial number and slot, and passed to the
        /// lock-error parsers with each error they parse.
        /// </summary>
        private string identifier = "";

        private IHardwareAbstraction hamClass;
        private SystemScheduler sysScheduler;
        private MTEnum.FirmwareType firmwareType;
        /// <summary>
        /// Paths queued by the three-path UpdateFirmware overload, in the order firmware, FPGA,
        /// option. The list is cleared before each new request.
        /// </summary>
        private List<string> firmwareUpdateFiles = new List<string>();

        /// <summary>
        /// Raised with a TwoParamEventArgs holding channel None and the active channel's
        /// application type whenever the system action class reports setting changes.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler OnSettingChange;
        /// <summary>
        /// Raised with a ThreeParamEventArgs&lt;bool&gt; carrying the blanking state, channel None
        /// and application Unknown. The blanking setter, SetToDefault, InitializeFromClone and
        /// DefaultSetup raise it.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler BlankFrequencyEvent;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<bool>> DisplayFrequencyLabelEvent;
        [field: NonSerialized]
        public event EventHandler RemoteStateChangeEvent;
        [field: NonSerialized]
        public event EventHandler GpibRemoteStateChangeEvent;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<string>> LockErrEvent;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<bool>> AlcUnlevelOccuredEvent;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<MTEnum.SystemStateEnum>> SystemStateChangeEvent;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<string>> ChangeActiveMenuEvent;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<bool>> TouchScreenEnableChangedEvent;
        [field: NonSerialized]
        public event EventHandler<ExtSrcDispInfoEventArg> ExternalSrcInfoEvent;
        [field: NonSerialized]
        public event EventHandler<TwoParamEventArgs<MTEnum.DisplayInfoType, string>> SystemMessageEvent;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<MTEnum.PresetStateEnum>> PresetStateChangeEvent;
        [field: NonSerialized]
        public event EventHandler ExitApplicationRequest;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<MTEnum.FreqMode>> FreqDispmodeChangedEvent;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<MTEnum.ConvMode>> SparamConvModeChangedEvent;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<bool>> IncludeOptionalHeaderChangedEvent;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<bool>> IsIFBWEnhancerChangeEvent;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<MTEnum.ChannelEnum>> RecallRequestedEventHandle;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<MTEnum.TenMHzReference>> TenMHzReferenceConnectedEvent;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<MTEnum.HundredMHzReference>> HundredMHzReferenceConnectedEvent;
        [field: NonSerialized]
        public event EventHandler<TwoParamEventArgs<MTEnum.ChannelEnum, MTEnum.PowerCalType>> PowerCalInitiatedViaGPIBEvent;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<bool>> AppGetUnlevenabledEvent;
        [field: NonSerialized]
        public event EventHandler<OneParamEventArg<bool>> TDOptionChangedEvent;

        /// <summary>
        /// Bits naming which NIOS queries are outstanding. The request methods set TDOptionSetKey,
        /// TemperatureRead or ReadyForTrigger here before queueing the channel-1 action that sends
        /// them.
        /// </summary>
        internal ObneTec.Utilities.UShortBitFieldClass NiosQueryBit
        {
            get { return niosQueryBit; }
            set { niosQueryBit = value; }
        }
        ObneTec.Utilities.UShortBitFieldClass niosQueryBit
            = new ObneTec.Utilities.UShortBitFieldClass((ushort)0);
        /// <summary>
        /// Shared by the three NIOS Get methods to time their polls. Each call resets and restarts
        /// it, so two such calls running at the same time would cut each other's timeout.
        /// </summary>
        System.Diagnostics.Stopwatch m_stopwatch = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// Read and written through SystemState, whose setter also updates the hold condition and
        /// raises SystemStateChangeEvent.
        /// </summary>
        private MTEnum.SystemStateEnum systemState = MTEnum.SystemStateEnum.Measurement;
        private ActionClass.ActionsCollection actionCollectionInstance;
        private ISystemPath systemPath = new SystemPath();
        /// <summary>
        /// True from construction until InitializationPhase is set false. While it is true,
        /// AllowSendingChannelInfoToDSP returns false.
        /// </summary>
        private bool initializationPhase;
        /// <summary>
        /// Set by SetInRecallStateTrue at the start of each recall and cleared in that recall's
        /// finally block. WaitBeforeCommit does not wait while it is set.
        /// </summary>
        private bool inRecallState;
        private bool inRemote;
        /// <summary>
        /// GPIB remote state. While it is true, the front panel stays locked even when
        /// DisableFrontPanel(false) is called, and changes to InRemote no longer drive the lockout.
        /// </summary>
        private bool gpibInRemote;
        private bool frontPanelLockedOut;
        private bool isNIDeviceCtrl;
        private bool touchScreenEnable = true;
        /// <summary>
        /// True when no preset is running. Preset proceeds only when this is true and clears it for
        /// the duration, so an overlapping Preset call skips the preset work.
        /// </summary>
        private bool resetComplete = true;
        private IExternalSrcCollection externalSources;
        private IInternalSrcCollection internalSources;
        private IDiagnostics diagnostic;
        VallaLio.Impl.ParseDisplayInfo displayInfoUtil;
        VallaLio.Impl.LockErrorHandler lockErrHandler;
        VallaLio.Impl.LockErrorHandlerKrakatoa lockErrHandlerKrakatoa;
        IMarkerController markerController;
        ChannelBitFieldClass rfCalStateBit;
        IPowerMeter powerMeterControl;
        /// <summary>
        /// Reset when a preset begins and set in Preset's finally block, so a thread waiting on it
        /// resumes once the preset ends, whether it succeeded or not.
        /// </summary>
        [NonSerialized]
        AutoResetEvent resetCompleteEvent;
        SystemLimitController systemLimitController;
        MTEnum.FreqMode freqdispmode = MTEnum.FreqMode.Prim;
        MTEnum.ConvMode sparamconvmode = MTEnum.ConvMode.Low;
        bool includeHeaderForDataFile = true;
        bool enableAutomaticIFCal = true;
        ObneTec.PostProcessing.Calibration.ICalKitAccessPoint calKitAccess;
        IPowerOnSetup powerOnSetting;
        IPresetSetup presetSetting;
        /// <summary>
        /// True only inside Preset. It makes NeedToSetCalKit and its siblings consult
        /// PresetSetting.Type, and it stops WaitBeforeCommit from waiting.
        /// </summary>
        bool isInPresetState = false;
        MTEnum.TenMHzReference tenMhzRefConnection = MTEnum.TenMHzReference.Internal;
        MTEnum.HundredMHzReference hundredMhzRefConnection = MTEnum.HundredMHzReference.Internal;
        IFactoryCal factoryCal;
        IGpibData gpibdata;
        /// <summary>
        /// Model chosen at construction. Nearly every model-specific branch in this class tests
        /// this field.
        /// </summary>
        public ObneTec.MTEnum.NIVNAModel m_NIVNAModel = ObneTec.MTEnum.NIVNAModel.None;

        public string Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

        /// <summary>
        /// Only code inside the assembly can set it. It names the temporary zip folder and the
        /// factory objects shut down on exit.
        /// </summary>
        public string Key
        {
            get { return key; }
            internal set { key = value; }
        }

        /// <summary>
        /// Per-channel action objects, indexed by channel. The pending-action checks and
        /// ForceCommit read each channel's ActiveAppActionObj from here.
        /// </summary>
        internal ActionClass.ActionsCollection ActionCollectionInstance
        {
            get { return actionCollectionInstance; }
            set { actionCollectionInstance = value; }
        }

        internal SystemScheduler SysScheduler
        {
            get { return sysScheduler; }
            set { sysScheduler = value; }
        }

        internal IHardwareAbstraction HamClass
        {
            get { return hamClass; }
            set { hamClass = value; }
        }

        /// <summary>
        /// Set to null in ShutDownApplication's finally block.
        /// </summary>
        internal ChannelPostProcessingCollection PostProcessingCollection
        {
            get { return postProcessingCollection; }
            set { postProcessingCollection = value; }
        }

        /// <summary>
        /// Raises PowerCalInitiatedViaGPIBEvent with the active channel number, but only while
        /// IsNiDeviceCtrl is true. The deserializing constructor always resets that flag to false.
        /// </summary>
        internal void FirePowerCalInitiatedEventIfNeeded(MTEnum.PowerCalType type)
        {
            if (IsNiDeviceCtrl && PowerCalInitiatedViaGPIBEvent != null)
            {
                PowerCalInitiatedViaGPIBEvent(this, new TwoParamEventArgs<MTEnum.ChannelEnum, MTEnum.PowerCalType>(
                    ChannelCollection.ActiveChannelNumber, type));
            }
        }

        /// <summary>
        /// Set by both UpdateFirmware overloads together with the file paths.
        /// </summary>
        internal ObneTec.MTEnum.FirmwareType FirmwareType
        {
            get { return firmwareType; }
            set { firmwareType = value; }
        }
        /// <summary>
        /// Callers set this around a DSP query. While it is true, AllowSendingChannelInfoToDSP
        /// returns false, so channel settings are held back.
        /// </summary>
        private bool inMiddleOfQuery = false;
        Characterization characterization;
        internal bool InMiddleOfQuery
        {
            get { return inMiddleOfQuery; }
            set { inMiddleOfQuery = value; }
        }
        private bool suppressStatusMsg = false;
        private bool inSendingSystemStatus = false;
        private bool doNotSendGCSystemMsg = false;
        /// <summary>
        /// Static, so every SystemControl instance shares it. ClearCommandQueue raises it while
        /// emptying the DSP queues.
        /// </summary>
        private static bool isPresetPending = false;
        /// <summary>
        /// Kind of recall in progress, set together with inRecallState by SetInRecallStateTrue. It
        /// keeps its last value after the recall ends.
        /// </summary>
        ObneTec.MTEnum.RecallType recallType;
        internal uint LastSendSerialNum
        {
            get { return lastSendSerialNum; }
            set { lastSendSerialNum = value; }
        }
        /// <summary>
        /// Serial number most recently encoded by WriteSerialNumber, stored before the DSP write is
        /// queued.
        /// </summary>
        uint lastSendSerialNum = 0;
        public ObneTec.MTEnum.NIVNAModel NIVNAModel
        {
            get { return m_NIVNAModel; }
        }

        /// <summary>
        /// The model the factory was asked to build; it shares its values with NIVNAModel.
        /// </summary>
        public MTEnum.RENROTIXModel RENROTIXModel
        {
            get { return (MTEnum.RENROTIXModel)m_NIVNAModel; }
        }
        /// <summary>
        /// The constructor also passes this flag and the phase-lock bypass flag to the FPI data
        /// filter.
        /// </summary>
        bool m_UseFakeMeasData;
        internal ObneTec.MTEnum.RecallType GetRecallType()
        {
            return recallType;
        }
        private void SetRecallType(ObneTec.MTEnum.RecallType type)
        {
            recallType = type;
        }
        /// <summary>
        /// Every recall entry point calls this first. Each one clears inRecallState in its finally
        /// block but leaves recallType as set.
        /// </summary>
        private void SetInRecallStateTrue(ObneTec.MTEnum.RecallType type)
        {
            inRecallState = true;
            recallType = type;
        }
        public bool UseFakeMeasData
        {
            get
            {
                return m_UseFakeMeasData;
            }
        }
        bool m_BypassPhaseLckCheck;
        public bool BypassPhaseLckCheck { get { return m_BypassPhaseLckCheck; } }
        /// <summary>
        /// Turns time domain off on every trace of every channel, commits channel 1 so those
        /// changes reach the DSP, then clears the option bits. On hardware the
        /// DisableTimeDomainOptions call runs with the sweep stopped. In simulation, or when the
        /// data filter cannot report option status, only the software option bits are cleared.
        /// TDOptionChangedEvent is always raised with false.
        /// </summary>
        public void DisableTimeDomainOption()
        {
            foreach (IChannel Channel in ChannelCollection)
            {
                foreach (ITrace tr in Channel.TransmisionReflection.TraceCollection)// sweeps will stop in IChannelCollection_OnOffChange() once reset mode changes
                {
                    if (tr.TimeDomain.DomainType != MTEnum.TDModeEnum.Off)
                        tr.TimeDomain.DomainType = MTEnum.TDModeEnum.Off;
                }
            }
            // ForceCommit waits for pending channel-1 work before committing, so the trace changes
            // above are applied before the option itself is turned off.
            ForceCommit(MTEnum.ChannelEnum.Channel1);

            if (SysCtrl.IsSimulationMode || !CanQueryForTimeDomainOptionStatus)
            {
                ((AvailableOptions)Configuration.OptionsAvailable).SetAvailableOptions(MTEnum.SystemOptionBitMask.None);
            }
            else if (mobius2 != null)
            {
                // The sweep is stopped before the option is disabled and resumed afterward through
                // StartSweepIfNeeded(false).
                mobius2.StopSweep();
                mobius2.DisableTimeDomainOptions();
                mobius2.StartSweepIfNeeded(false);
                ((AvailableOptions)Configuration.OptionsAvailable).SetAvailableOptions(MTEnum.SystemOptionBitMask.None);
            }
            if (TDOptionChangedEvent != null)
            {
                TDOptionChangedEvent(this, new OneParamEventArg<bool>(false));
            }
        }
        /// <summary>
        /// Holds the key that SetTDOptionKey queued for the channel-1 action to send.
        /// </summary>
        internal string TdKey
        {
            get { return tdKey; }
            set { tdKey = value; }
        }
        string tdKey = "";

        /// <summary>
        /// Queues a time-domain key write. A key of exactly 16 characters is stored in TdKey, the
        /// data filter's key status is set Pending, the TDOptionSetKey query bit and channel 1's
        /// GetNIOSQuery action flag are set, and SettingChanges dispatches them. In simulation, or
        /// when status cannot be queried (including when there is no data filter), it returns true
        /// and does nothing. Any other length returns false. Read the outcome later with
        /// GetLastReadTDOptionEnabled.
        /// </summary>
        public bool SetTDOptionKey(string key)
        {
            bool result = false;
            if (SysCtrl.IsSimulationMode || !CanQueryForTimeDomainOptionStatus)
            {
                return true;
            }
            if (mobius2 != null)
            {
                if (key.Length == 16)
                {
                    TdKey = key;
                    mobius2.TDSetKeyStatus = MTEnum.NIOSQueryStatus.Pending;
                    niosQueryBit.SetOn(ObneTec.Utilities.UShortBitFieldClass.Flag.TDOptionSetKey);
                    Ch1Action.ActionFlag.SetOn(ActionBitField.Flag.GetNIOSQuery);
                    Ch1Action.SettingChanges();
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// False when there is no data filter; otherwise the data filter decides.
        /// </summary>
        public bool CanQueryForTimeDomainOptionStatus
        {
            get { return mobius2 == null ? false : mobius2.CanQueryForTimeDomainOptionStatus; }
        }
        /// <summary>
        /// Second half of the key write. While TDSetKeyStatus is Pending it polls every millisecond
        /// for up to 10000 ms, then reads TimeDomainEnabled, even after a timeout. An Unknown
        /// status throws. Simulation, or no status support, gives true. Example: prior false and
        /// hardware reports enabled after 40 ms, so the FastDiskMeas bits are set, the event fires
        /// with true and the method returns true.
        /// </summary>
        public bool GetLastReadTDOptionEnabled()
        {
            MTEnum.NIOSQueryStatus status = ObneTec.MTEnum.NIOSQueryStatus.Passed;
            bool tdOptionLastReadValue = false;
            bool priorvalue = Configuration.OptionsAvailable.TimeDomain_002;
            if (SysCtrl.IsSimulationMode || !CanQueryForTimeDomainOptionStatus)
            {
                tdOptionLastReadValue = true;//just force to true
            }
            else
            {
                try
                {
                    m_stopwatch.Reset();
                    m_stopwatch.Start();
                    if (mobius2 != null)
                    {
                        status = mobius2.TDSetKeyStatus;
                        if (status == MTEnum.NIOSQueryStatus.Unknown) //should never happen
                        {
                            throw new VNAArgumentException(VNAException.ExceptionEnum.ParameterNotAllowed,
                            "Need to read flag before accessing it.", "Not Available");
                        }
                        while (status == MTEnum.NIOSQueryStatus.Pending &&
                            NIOS_READ_TIMEOUT_TD_OPTION > m_stopwatch.ElapsedMilliseconds)
                        {
                            status = mobius2.TDSetKeyStatus;
                            if (status == MTEnum.NIOSQueryStatus.Pending)
                                System.Threading.Thread.Sleep(1);
                        }
                        tdOptionLastReadValue = mobius2.TimeDomainEnabled;
                    }
                }
                catch (Exception e)
                {
                    throw e; //pass the exception
                }
            }
            // Only an off-to-on change sets option bits; a change to off raises the event but
            // leaves the bits as they are.
            if (tdOptionLastReadValue && !priorvalue)
            {
                ((AvailableOptions)Configuration.OptionsAvailable).SetAvailableOptions(MTEnum.SystemOptionBitMask.FastDiskMeas);
            }
            if (tdOptionLastReadValue != priorvalue)
            {
                if (TDOptionChangedEvent != null)
                {
                    TDOptionChangedEvent(this, new OneParamEventArg<bool>(tdOptionLastReadValue));
                }
            }
            m_stopwatch.Stop();
            return tdOptionLastReadValue;
        }

        /// <summary>
        /// Attaches or detaches the three data-filter handlers, and does nothing when there is no
        /// data filter. Removal works with new delegate instances because delegates built from the
        /// same method and target compare equal. Subscribing also sets the FastDiskMeas option bits
        /// when time domain is already enabled in hardware.
        /// </summary>
        internal void ListenToMobiusEvent(bool subscribe)
        {
            if (mobius2 != null)
            {
                if (subscribe)
                {
                    mobius2.LockErrorEvent += new EventHandler<OneParamEventArg<IVesuviusLockedError>>(mobius2_LockErrorEvent);
                    mobius2.HardwareCalEvent += new EventHandler<ThreeParamEventArgs<DspConst.START_FUNCTION, MTEnum.NIOSQueryStatus, MTEnum.CalStatus>>(mobius2_HardwareCalEvent);
                    mobius2.DisplayStatusEvent += new EventHandler<TwoParamEventArgs<string, MTEnum.DisplayInfoType>>(mobius2_DisplayStatusEvent);

                    bool timeDomainEnabled = mobius2.TimeDomainEnabled;
                    if (timeDomainEnabled)
                    {
                        ((AvailableOptions)Configuration.OptionsAvailable).SetAvailableOptions(MTEnum.SystemOptionBitMask.FastDiskMeas);
                    }
                }
                else
                {
                    mobius2.LockErrorEvent -= new EventHandler<OneParamEventArg<IVesuviusLockedError>>(mobius2_LockErrorEvent);
                    mobius2.HardwareCalEvent -= new EventHandler<ThreeParamEventArgs<DspConst.START_FUNCTION, MTEnum.NIOSQueryStatus, MTEnum.CalStatus>>(mobius2_HardwareCalEvent);
                    mobius2.DisplayStatusEvent -= new EventHandler<TwoParamEventArgs<string, MTEnum.DisplayInfoType>>(mobius2_DisplayStatusEvent);
                }
            }
        }

        /// <summary>
        /// Forwards data-filter status text through InformClientOfDisplayMessage. The text is
        /// therefore dropped while status messages are suppressed or while another message is being
        /// sent.
        /// </summary>
        void mobius2_DisplayStatusEvent(object sender, TwoParamEventArgs<string, MTEnum.DisplayInfoType> e)
        {
            InformClientOfDisplayMessage(e.Arg1, e.Arg2);
        }

        /// <summary>
        /// Routes hardware cal completions by start function. The IF cal step-1 variants report the
        /// final result to the self test. The automatic IF cal variants report Passed or Failed
        /// through SendCalStatusEvent and Aborted or Error through SendHardwareCalStatusEvent.
        /// Other start functions and statuses are ignored.
        /// </summary>
        void mobius2_HardwareCalEvent(object sender, ThreeParamEventArgs<DspConst.START_FUNCTION, MTEnum.NIOSQueryStatus, MTEnum.CalStatus> e)
        {
            switch (e.Arg1)
            {
                case DspConst.START_FUNCTION.IF_CAL_STEP1:
                case DspConst.START_FUNCTION.PRE_INSTALLED_IF_CAL_STEP1:
                    {
                        ((SelfTest)Diagnostics.SelfTest).InformFinalTestResult(e.Arg3);
                        break;
                    }
                case DspConst.START_FUNCTION.AUTO_IF_CAL:
                case DspConst.START_FUNCTION.AUTO_IF_CAL_GAIN:
                    switch (e.Arg3)
                    {
                        case MTEnum.CalStatus.Passed:
                        case MTEnum.CalStatus.Failed:
                            DisplayInfoUtil.SendCalStatusEvent(e.Arg3);
                            break;
                        case MTEnum.CalStatus.Aborted:
                        case MTEnum.CalStatus.Error:
                            DisplayInfoUtil.SendHardwareCalStatusEvent(e.Arg3);
                            break;
                        default:
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles a lock error from the data filter. The static parsingLckErrors flag drops any
        /// report that arrives while another one is being parsed, here or in
        /// displayInfoUtil_LockErrorChangeEvent. The failure bits are ORed into the accumulator for
        /// the model. The error is parsed and LockErrEvent raised only when channel 1's frequency
        /// list is ready.
        /// </summary>
        void mobius2_LockErrorEvent(object sender, OneParamEventArg<IVesuviusLockedError> e)
        {
            if (!parsingLckErrors)
            {
                parsingLckErrors = true;
                try
                {
                if (e.Arg1.IsAnyError)
                {
                    if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius)
                    {
                        // ORing keeps earlier bits: after masks 0x0001 and 0x0004 arrive, the
                        // accumulator reads 0x0005 until it is read and cleared.
                        vesuviusLockErrorBit.Mask |= e.Arg1.LockFail;
                    }
                    else if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        krakatoaLockErrorBit.Mask |= e.Arg1.LockFailStatus;
                    }
                    string mesg = e.Arg1.Message;
                    // Without a ready frequency list no point can be looked up. The bits stay
                    // recorded, but no message is parsed and no event is raised.
                    if (ChannelCollection[(int)MTEnum.ChannelEnum.Channel1].CurrentApplication.AppAccessPoint.FrequencySweep.FreqListReady == true)
                    {
                        // PointNumber indexes the display frequency list directly. Channel 1's
                        // Src1 sweep power and the last temperature, 0 without a data filter, go
                        // to the parser along with it.
                        double freq = ChannelCollection[(int)MTEnum.ChannelEnum.Channel1].CurrentApplication.
                            AppAccessPoint.FrequencySweep.FreqListDisplay[(int)e.Arg1.PointNumber];
                        float swpPow = ChannelCollection[(int)MTEnum.ChannelEnum.Channel1].CurrentApplication.
                            LinearFrequencySweep.PortPowerCollection[MTEnum.PortNumberEnum.Src1].SourcePower;
                        float temp = 0.0f;
                        if (mobius2 != null)
                        {
                            temp = mobius2.LastReadTemperature;
                        }
                        if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius)
                        {
                            LockErrHandler.ParseVesuviusLockErrors(e.Arg1, freq, swpPow, temp, Identifier);
                        }
                        else if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                        {
                            LockErrHandlerKrakatoa.ParseVesuviusLockErrors(e.Arg1, freq, swpPow, temp, Identifier);
                        }

                        if (LockErrEvent != null)
                        {
                            LockErrEvent(this, new OneParamEventArg<string>(mesg));
                        }
                    }
                }
                }
                finally
                {
                    // The flag is cleared on every path, so a failed parse does not block later
                    // reports.
                    parsingLckErrors = false;
                }
            }
        }


        /// <summary>
        /// Static re-entry guard for both lock-error handlers, shared across instances. Each
        /// handler sets it while working and clears it in its finally block.
        /// </summary>
        static bool parsingLckErrors = false;
        bool isenableunlevel;
        /// <summary>
        /// Reading the getter raises AppGetUnlevenabledEvent first, so subscribers run before the
        /// stored value is returned. displayInfoUtil_LockErrorChangeEvent reads it on every
        /// lock-error change.
        /// </summary>
        public bool isEnableUnlevel
        {
            get
            {
                if (AppGetUnlevenabledEvent != null)
                {
                    AppGetUnlevenabledEvent(this, new OneParamEventArg<bool>(true));
                }
                return isenableunlevel;
            }
            set { isenableunlevel = value; }
        }

        /// <summary>
        /// Set at construction, read back from the InitialTurnon key on deserialization and copied
        /// from the clone in InitializeFromClone.
        /// </summary>
        DateTime initialturnontime;
        public DateTime InitialTurnonTime { get { return initialturnontime; } }

        [NonSerialized]
        DateTime lastturnontime = DateTime.MinValue;
        public DateTime LastTurnonTime { get { return lastturnontime; } }

        ulong elapsedseconds = 0;
        /// <summary>
        /// Seconds carried over from saved data under the Elapsed key; 0 after the public
        /// constructor.
        /// </summary>
        [NonSerialized]
        ulong elapsedtime = 0;
        /// <summary>Seconds on since this turn-on, plus those the saved data this object was read from had counted.</summary>
        public ulong ElapsedSeconds { get { return elapsedtime + (ulong)(DateTime.Now - lastturnontime).TotalSeconds; } }

        /// <summary>
        /// Backed by the static isPresetPending, so every instance sees the same value.
        /// </summary>
        public bool IsPresetPending { get { return isPresetPending; } set { isPresetPending = value; } }

        /// <summary>
        /// Static, so this one object is shared by all instances.
        /// </summary>
        public static object CommonAccessLock = new object();
        private object systemLock = new object();
        public object SystemLock { get { return systemLock; } }

        internal bool EnableAutomaticIFCal
        {
            get { return enableAutomaticIFCal; }
            set { enableAutomaticIFCal = value; }
        }
        internal void SetEnableAutomaticIFCal(bool val)
        {
            enableAutomaticIFCal = val;
        }

        /// <summary>
        /// The setter raises FreqDispmodeChangedEvent on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public MTEnum.FreqMode FreqDispMode
        {
            get
            {
                return freqdispmode;
            }
            set
            {
                freqdispmode = value;
                if (FreqDispmodeChangedEvent != null)
                {
                    FreqDispmodeChangedEvent(this, new OneParamEventArg<MTEnum.FreqMode>(freqdispmode));
                }
            }
        }
        /// <summary>
        /// As with FreqDispMode, every assignment raises SparamConvModeChangedEvent.
        /// </summary>
        public MTEnum.ConvMode SparamConvMode
        {
            get
            {
                return sparamconvmode;
            }
            set
            {
                sparamconvmode = value;
                if (SparamConvModeChangedEvent != null)
                {
                    SparamConvModeChangedEvent(this, new OneParamEventArg<MTEnum.ConvMode>(sparamconvmode));
                }
            }
        }
        /// <summary>
        /// Every assignment raises IncludeOptionalHeaderChangedEvent with the stored value.
        /// </summary>
        public bool IncludeOptionalHeaderForDataFile
        {
            get
            {
                return includeHeaderForDataFile;
            }
            set
            {
                includeHeaderForDataFile = value;
                if (IncludeOptionalHeaderChangedEvent != null)
                {
                    IncludeOptionalHeaderChangedEvent(this, new OneParamEventArg<bool>(includeHeaderForDataFile));
                }
            }
        }

        #region Construction and Initialization
        /// <summary>
        /// Builds the system for one model. Plain defaults are assigned, helper objects that take
        /// this instance are created, and the data filter is fetched from the hardware factory.
        /// Mobius and FPI subscribe to the data filter's events, and FPI also passes it the
        /// fake-data and phase-lock bypass flags. Other models only get a larger point limit.
        /// </summary>
        public SystemControl(IHardwareAbstraction hamClass, MTEnum.NIVNAModel nivnamodel, bool usefakemeasdata, bool bypassphaselckcheck)
        {
            m_NIVNAModel = nivnamodel;
            m_UseFakeMeasData = usefakemeasdata;
            m_BypassPhaseLckCheck = bypassphaselckcheck;
            HamClass = hamClass;
            // Assigned through the property so its setter hooks SerialNumChangeEvent and
            // SystemPortConnectorChangeEvent before the helpers below are created.
            Configuration = new SystemConfiguration(this);
            isFrequencyBlanking = false;
            isDisplayFreqLabel = true;
            isIFBWEnhancer = true;
            initializationPhase = true;
            inRemote = false;
            gpibInRemote = false;
            isNIDeviceCtrl = false;
            frontPanelLockedOut = false;
            LockErrHandler = new LockErrorHandler();
            lockErrHandlerKrakatoa = new LockErrorHandlerKrakatoa();
            RfCalStateBit = new ChannelBitFieldClass(ChannelBitFieldClass.Flag.Clear);
            PowerMeterControl = new PowerMeter(this);
            ResetCompleteEvent = new AutoResetEvent(false);
            TouchScreenEnable = true;
            PowerOnSetting = new PowerOnSetup();
            PresetSetting = new PresetSetup(nivnamodel);
            freqdispmode = MTEnum.FreqMode.StartStop;
            sparamconvmode = MTEnum.ConvMode.Low;
            includeHeaderForDataFile = true;
            enableAutomaticIFCal = true;
            // Both turn-on times start at the same moment and elapsedtime starts at 0, so
            // ElapsedSeconds counts only this session.
            lastturnontime = DateTime.Now;
            initialturnontime = lastturnontime;
            elapsedtime = 0;
            factoryCal = new FactoryCal(this);
            gpibdata = new GpibData(true);
            tenMhzRefConnection = MTEnum.TenMHzReference.Internal;
            hundredMhzRefConnection = MTEnum.HundredMHzReference.Internal;
            suppressStatusMsg = false;
            inSendingSystemStatus = false;
            doNotSendGCSystemMsg = false;
            rfRetrace = false;
            SetSysCtrl(this);
            // May be null; every later use checks for that.
            mobius2 = HamClass.HamFactory.GetDifClass().GetDataFilter();
            if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius)
            {
                maxNumPoints = 3201;
                ListenToMobiusEvent(true);
            }
            else if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
            {
                maxNumPoints = 20001;
                ListenToMobiusEvent(true);
                if (mobius2 != null)
                {
                    mobius2.UseFakeMeasData = usefakemeasdata;
                    mobius2.BypassPhaseLckCheck = bypassphaselckcheck;
                }
            }
            else
            {
                maxNumPoints = 25000;
            }
        }

        /// <summary>
        /// Deserializing constructor. Keys outside the inner try are required: if one is missing,
        /// the error is logged and rethrown. The inner block holds keys that saved data may lack.
        /// The first missing one skips the rest of that block and leaves those fields at their
        /// initial values. The remote, lockout and NI-control flags are forced back to their
        /// start-up values whatever was saved.
        /// </summary>
        private SystemControl(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                isGaining = info.GetBoolean("IsGaining");
                maxNumPoints = info.GetInt32("MaxNumPoints");
                systemPortCollection = (ISystemPortCollection)info.GetValue("SystemPortCollection",
                                                                            typeof (ISystemPortCollection));
                isFrequencyBlanking = info.GetBoolean("IsFrequencyBlanking");
                calKitAccess = (ObneTec.PostProcessing.Calibration.ICalKitAccessPoint)info.GetValue("CalKitAccess", typeof(ObneTec.PostProcessing.Calibration.ICalKitAccessPoint));
                trigger = (ITrigger)info.GetValue("Trigger", typeof (ITrigger));
                systemConfiguration = (ISystemConfiguration)info.GetValue("SystemConfiguration",
                                                                           typeof (ISystemConfiguration));
                holdSetup = (IHoldConfiguration)info.GetValue("HoldSetup", typeof (IHoldConfiguration));
                isNIDeviceCtrl = info.GetBoolean("IsNIDeviceCtrl");
                markerController = (IMarkerController)info.GetValue("MarkerController", typeof (IMarkerController));
                touchScreenEnable = info.GetBoolean("TouchScreenEnable");
                presetSetting = (IPresetSetup)info.GetValue("PresetSetting", typeof(IPresetSetup));
                powerOnSetting = (IPowerOnSetup)info.GetValue("PowerOnSettting", typeof(IPowerOnSetup));
                freqdispmode = (MTEnum.FreqMode)info.GetValue("FreqDispMode", typeof(MTEnum.FreqMode));
                sparamconvmode = (MTEnum.ConvMode)info.GetValue("SparamConvMode", typeof(MTEnum.ConvMode));
                includeHeaderForDataFile = info.GetBoolean("IncludeHeader");
                isFrequencyBlanking = info.GetBoolean("IsFrequencyBlanking");
                try
                {
                    enableAutomaticIFCal = info.GetBoolean("EnableAutomaticIFCal");
                    isDisplayFreqLabel = info.GetBoolean("DisplayFreqLabel");
                    isIFBWEnhancer = info.GetBoolean("IFBWEnhancer");
                    rfRetrace = info.GetBoolean("RFRetrace");
                    hundredMhzRefConnection =
                        (MTEnum.HundredMHzReference)info.GetValue("HundredMHzRefFreq", typeof(MTEnum.HundredMHzReference));
                    colorConfiguration = (ISystemColorConfig)info.GetValue("ColorConfig", typeof(ISystemColorConfig));
                }
                catch (Exception)
                {
                }
                initialturnontime = info.GetDateTime("InitialTurnon");
                elapsedtime = info.GetUInt64("Elapsed");

                // Restarts in the initialization phase, so nothing is sent to the DSP until
                // InitializationPhase is cleared.
                initializationPhase = true;
                inRemote = false;
                gpibInRemote = false;
                isNIDeviceCtrl = false;
                frontPanelLockedOut = false;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SystemControl.", e);
                throw e;
            }
            finally
            {
                suppressStatusMsg = false;
                inSendingSystemStatus = false;
                doNotSendGCSystemMsg = false;
            }
        }

        #region ISerializable Members

        /// <summary>
        /// Writes the keys the deserializing constructor reads. Names such as PowerOnSettting must
        /// stay spelled the same on both sides. Elapsed stores ElapsedSeconds, so the saved time
        /// includes the current session. A failure in the inner block (RFRetrace, HundredMHzRefFreq
        /// and the base data) is swallowed; any other failure is logged and rethrown.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("IsGaining", isGaining);
                info.AddValue("MaxNumPoints", maxNumPoints);
                info.AddValue("SystemPortCollection", systemPortCollection);
                info.AddValue("IsFrequencyBlanking", isFrequencyBlanking);
                info.AddValue("CalKitAccess", calKitAccess);
                info.AddValue("Trigger", trigger);
                info.AddValue("SystemConfiguration", systemConfiguration);
                info.AddValue("HoldSetup", holdSetup);
                info.AddValue("IsNIDeviceCtrl", isNIDeviceCtrl);
                info.AddValue("MarkerController", markerController);
                info.AddValue("TouchScreenEnable", touchScreenEnable);
                info.AddValue("PresetSetting", presetSetting);
                info.AddValue("PowerOnSettting", powerOnSetting);
                info.AddValue("FreqDispMode", freqdispmode);
                info.AddValue("SparamConvMode", sparamconvmode);
                info.AddValue("IncludeHeader", includeHeaderForDataFile);
                info.AddValue("EnableAutomaticIFCal", enableAutomaticIFCal);
                info.AddValue("InitialTurnon", initialturnontime);
                info.AddValue("Elapsed", ElapsedSeconds);
                info.AddValue("DisplayFreqLabel", isDisplayFreqLabel);
                info.AddValue("IFBWEnhancer", isIFBWEnhancer);
                info.AddValue("ColorConfig", colorConfiguration);
                try
                {
                    info.AddValue("RFRetrace", rfRetrace);
                    info.AddValue("HundredMHzRefFreq", hundredMhzRefConnection);
                    base.GetObjectData(info, context);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SystemControl.", e);
                throw e;
            }
        }

        #endregion

        /// <summary>
        /// NeedToSetExtSrcAddress, NeedToSetCalKit and NeedToSetGPIBSetup share one rule. They
        /// return true outside a preset, and during a preset only when PresetSetting.Type is
        /// Default or All. Example: a preset of any other type gives false.
        /// </summary>
        private bool NeedToSetExtSrcAddress()
        {
            bool needExtSrcAddr = false;
            if (!IsInPresetState) //the system is on so set the ext. source address.
            {
                needExtSrcAddr = true;
            }
            else if (PresetSetting.Type == MTEnum.PresetSetupEnum.Default ||
                PresetSetting.Type == MTEnum.PresetSetupEnum.All)
            {
                needExtSrcAddr = true;
            }
            return needExtSrcAddr;
        }

        /// <summary>
        /// InitializeFromClone uses this to decide whether the cal kits are replaced from the
        /// clone.
        /// </summary>
        private bool NeedToSetCalKit()
        {
            bool needCalkit = false;

            if (!IsInPresetState)
            {
                needCalkit = true;
            }
            else if (PresetSetting.Type == MTEnum.PresetSetupEnum.Default ||
                PresetSetting.Type == MTEnum.PresetSetupEnum.All)
            {
                needCalkit = true;
            }
            return needCalkit;
        }

        private bool NeedToSetGPIBSetup()
        {
            bool needGpibSetup = false;
            if (!IsInPresetState)
            {
                needGpibSetup = true;
            }
            else if (PresetSetting.Type == MTEnum.PresetSetupEnum.Default ||
                PresetSetting.Type == MTEnum.PresetSetupEnum.All)
            {
                needGpibSetup = true;
            }
            return needGpibSetup;
        }

        /// <summary>
        /// Resets the system-wide settings and flags DSPSystemMeasConfig so the measurement config
        /// is sent again. The settings are reference, touch screen, display and conversion modes,
        /// blanking, frequency label, IFBW enhancer, automatic IF cal and retrace. For Mobius and
        /// FPI the configuration first recomputes its values from model and options. The label and
        /// blanking events are raised explicitly because those fields are assigned directly, not
        /// through their setters.
        /// </summary>
        internal void SetToDefault()
        {
            if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
            {
                ((SystemConfiguration)systemConfiguration).SetValueBaseOnModelAndOptions();
            }
            HundredMHzRefConnection = MTEnum.HundredMHzReference.Internal;
            TouchScreenEnable = true;
            IsGaining = true;
            FreqDispMode = MTEnum.FreqMode.Prim;
            SparamConvMode = MTEnum.ConvMode.Low;
            IncludeOptionalHeaderForDataFile = true;
            isFrequencyBlanking = false;
            isDisplayFreqLabel = true;
            isIFBWEnhancer = true;
            ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSystemMeasConfig);
            if (DisplayFrequencyLabelEvent != null)
            {
                DisplayFrequencyLabelEvent(this, new OneParamEventArg<bool>(isDisplayFreqLabel));
            }
            if (BlankFrequencyEvent != null)
                BlankFrequencyEvent(this, new ThreeParamEventArgs<bool>(isFrequencyBlanking,
                    MTEnum.ChannelEnum.None, MTEnum.ApplicationEnum.Unknown));
            EnableAutomaticIFCal = true;
            suppressStatusMsg = false;
            rfRetrace = false;// always off
        }

        /// <summary>
        /// Copies system settings from a clone. Each group sits in its own try, so a failing group
        /// is logged and the rest still run. Cal kits are replaced only when NeedToSetCalKit
        /// allows, and the trigger is copied through the trigger type of the model. Configuration
        /// is not copied from the clone; in simulation the instrument setting file is recalled and
        /// the values recomputed instead. The status-message flags are reset on every path.
        /// </summary>
        internal void InitializeFromClone(ISystemControl clone, int numPorts)
        {
            try // should only fail due to trying to set parameters not available to be set.
            {
                HundredMHzRefConnection = clone.HundredMHzRefConnection;
                IsGaining = clone.IsGaining;
                FreqDispMode = clone.FreqDispMode;
                SparamConvMode = clone.SparamConvMode;
                isDisplayFreqLabel = clone.IsDisplayFrequencyLabel;
                if (DisplayFrequencyLabelEvent != null)
                {
                    DisplayFrequencyLabelEvent(this, new OneParamEventArg<bool>(isDisplayFreqLabel));
                }

                isFrequencyBlanking = clone.IsBlankFrequency;
                if (BlankFrequencyEvent != null)
                {
                    BlankFrequencyEvent(this, new ThreeParamEventArgs<bool>(isFrequencyBlanking,
                        MTEnum.ChannelEnum.None, MTEnum.ApplicationEnum.Unknown));
                }
                IsIFBWEnhancer = clone.IsIFBWEnhancer;
                ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSystemMeasConfig);
                IncludeOptionalHeaderForDataFile = clone.IncludeOptionalHeaderForDataFile;
                try
                {
                    ISystemConfiguration tempGcConfig = clone.Configuration;
                    ISystemConfiguration Gf_Config = Configuration;
                    if (IsSimulationMode == true)
                    {
                        ((SystemConfiguration)Gf_Config).RecallInstrumentSettingFile(IntMTConstants.InstrumentSettingFilePath);
                        ((SystemConfiguration)Gf_Config).SetValueBaseOnModelAndOptions();
                    }

                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of systemcontrol while recalling instrumentsetting file with simulation.", ex);
                }
                try
                {
                    ((HoldConfiguration)HoldSetup).InitializeFromClone(clone.HoldSetup);
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in systemControl InitializeFromClone while recalling holdsetup.", ex);
                }
                try
                {
                    if (NeedToSetCalKit()) // okay to set because it is not preset or its regular preset
                    {   // do not recall calkit setups with instr config type presets
                        VallaLio.Impl.PostProcessing.Calibration.CalKitAccessPoint calKitAccessPoint =
                            (VallaLio.Impl.PostProcessing.Calibration.CalKitAccessPoint)CalKitAccess;
                        // CleanUpObjects runs before any kit collection is refilled from the
                        // clone.
                        calKitAccessPoint.CleanUpObjects();
                        ((PostProcessing.Calibration.MicrostripKitCollection)calKitAccessPoint.MicrostripKits).InitializeFromClone(clone.CalKitAccess.MicrostripKits);

                        ((PostProcessing.Calibration.SOLXMicrostripRefModelKitCollection)calKitAccessPoint.SOLXMicrostripKits).InitializeFromClone(
                            clone.CalKitAccess.SOLXMicrostripKits);
                        ((PostProcessing.Calibration.SOLXCoaxRefModelKitCollection)calKitAccessPoint.SOLXCoaxKits).InitializeFromClone(clone.CalKitAccess.SOLXCoaxKits);
                        ((PostProcessing.Calibration.SOLXWaveGuideKitCollection)calKitAccessPoint.SOLXWaveGuideKits).InitializeFromClone(
                            clone.CalKitAccess.SOLXWaveGuideKits);

                        ((PostProcessing.Calibration.SSSTMicrostripRefModelKitCollection)calKitAccessPoint.SSSTMicrostripKits).InitializeFromClone(clone.CalKitAccess.SSSTMicrostripKits);
                        ((PostProcessing.Calibration.SSSTCoaxRefModelKitCollection)calKitAccessPoint.SSSTCoaxKits).InitializeFromClone(clone.CalKitAccess.SSSTCoaxKits);
                        ((PostProcessing.Calibration.SSSTWaveGuideKitCollection)calKitAccessPoint.SSSTWaveGuideKits).InitializeFromClone(clone.CalKitAccess.SSSTWaveGuideKits);

                        ((PostProcessing.Calibration.SSLTMicrostripRefModelKitCollection)calKitAccessPoint.SSLTMicrostripKits).InitializeFromClone(clone.CalKitAccess.SSLTMicrostripKits);
                        ((PostProcessing.Calibration.SSLTCoaxRefModelKitCollection)calKitAccessPoint.SSLTCoaxKits).InitializeFromClone(clone.CalKitAccess.SSLTCoaxKits);
                        ((PostProcessing.Calibration.SSLTWaveGuideKitCollection)calKitAccessPoint.SSLTWaveGuideKits).InitializeFromClone(clone.CalKitAccess.SSLTWaveGuideKits);
                        ((PostProcessing.Calibration.LRXWaveGuideKitCollection)calKitAccessPoint.LRXWaveGuideKits).InitializeFromClone(clone.CalKitAccess.LRXWaveGuideKits);
                        ((PostProcessing.Calibration.W1RefModelKit)calKitAccessPoint.W1Kit).InitializeFromClone(clone.CalKitAccess.W1Kit);

                        try
                        {
                            // The AC kit sets are assigned from the clone as they are. A failure
                            // here is ignored and the kits already copied above stay.
                            calKitAccessPoint.ACCoaxKits = clone.CalKitAccess.ACCoaxKits;
                            calKitAccessPoint.ACMicrostripKits = clone.CalKitAccess.ACMicrostripKits;
                            calKitAccessPoint.ACWaveGuideKits = clone.CalKitAccess.ACWaveGuideKits;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception e2)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of systemcontrol.cs while setting up calkit.", e2);
                }
                if (m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.FPI)
                    ((TriggerEnhanced)Trigger).InitializeFromClone(clone.Trigger);
                else if (m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.Mobius)
                    ((Trigger)Trigger).InitializeFromClone(clone.Trigger);

                MarkerController.MarkerTable = clone.MarkerController.MarkerTable;

                ((SystemColorConfig)ColorConfig).InitializeFromClone(clone.ColorConfig, SystemLimitController);
                TouchScreenEnable = clone.TouchScreenEnable;
                // The clone's first turn-on time replaces this instance's, so InitialTurnonTime
                // survives a rebuild from a clone.
                initialturnontime = clone.InitialTurnonTime;
                try
                {
                    // Reading EnableAutomaticIFCal requires the clone to be a SystemControl; any
                    // other type throws, and the setting is skipped.
                    Diagnostics.HardwareCal.IFCal.EnableAutomaticIFCal = ((SystemControl)clone).EnableAutomaticIFCal;
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e2)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromclone of systemcontrol when trying to clone factoryCal.", e2);
            }
            finally
            {
                suppressStatusMsg = false;
                inSendingSystemStatus = false;
                doNotSendGCSystemMsg = false;
            }
        }
        #endregion Construction and Initialization

        /// <summary>
        /// Asks subscribers to switch to the named menu. Preset and the recall methods call it with
        /// MainMenu.
        /// </summary>
        internal void ChangeActiveMenu(string menuName)
        {
            if (ChangeActiveMenuEvent != null)
                ChangeActiveMenuEvent(this, new OneParamEventArg<string>(menuName));
        }

        #region Reference Dependent items
        internal ChannelBitFieldClass RfCalStateBit
        {
            get { return rfCalStateBit; }
            set { rfCalStateBit = value; }
        }
        internal bool IsInPresetState
        {
            get { return isInPresetState; }
            set { isInPresetState = value; }
        }
        internal LockErrorHandler LockErrHandler
        {
            get { return lockErrHandler; }
            set { lockErrHandler = value; }
        }

        internal LockErrorHandlerKrakatoa LockErrHandlerKrakatoa
        {
            get { return lockErrHandlerKrakatoa; }
            set { lockErrHandlerKrakatoa = value; }
        }

        /// <summary>
        /// Setting a non-null parser subscribes the lock-error, external-source and sweep-time
        /// handlers and connects the power meter. FPI listens for 100 MHz reference changes; every
        /// other model listens for 10 MHz changes.
        /// </summary>
        internal ParseDisplayInfo DisplayInfoUtil
        {
            get { return displayInfoUtil; }
            set
            {
                displayInfoUtil = value;
                if (displayInfoUtil != null)
                {
                    displayInfoUtil.LockErrorChangeEvent +=
                        displayInfoUtil_LockErrorChangeEvent;
                    displayInfoUtil.ExtSrcDisplayInfoEvent +=
                        displayInfoUtil_ExtSrcDisplayInfoEvent;
                    ((PowerMeter)PowerMeterControl).ConnectEvent();
                    if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        displayInfoUtil.HundredMHzReferenceChangeEvent += displayInfoUtil_HundredMHzReferenceChangeEvent;
                    }
                    else
                    {
                        displayInfoUtil.TenMHzReferenceChangeEvent += displayInfoUtil_TenMHzReferenceChangeEvent;
                    }
                    displayInfoUtil.SweepTimeInfoEvent += displayInfoUtil_SweepTimeInfoEvent;
                }
            }
        }

        /// <summary>
        /// Passes sweep-time updates to the channel named in the event.
        /// </summary>
        void displayInfoUtil_SweepTimeInfoEvent(object sender, SweepTimeDisplayInfoEventArg e)
        {
            ((SweepTime)ChannelCollection[(int)e.ChanNum].SweepTime).UpdateSweepTime(e.SweepTimeVal, e.UpdateForManualDisplay);
        }

        void displayInfoUtil_TenMHzReferenceChangeEvent(object sender, OneParamEventArg<MTEnum.TenMHzReference> e)
        {
            TenMHzRefConnection = e.Arg1;
        }

        void displayInfoUtil_HundredMHzReferenceChangeEvent(object sender, OneParamEventArg<MTEnum.HundredMHzReference> e)
        {
            HundredMHzRefConnection = e.Arg1;
        }

        /// <summary>
        /// Builds a readable message for an external-source event and forwards it with the event's
        /// info type. Known types get a fixed text plus " for Ext. &lt;src&gt; in Channel
        /// &lt;chan&gt;". Any other type sends only the channel number followed by a colon. The
        /// sweep-failure text also includes the next frequency formatted with its units.
        /// </summary>
        void ParsedExternalSrcInfo(ExtSrcDispInfoEventArg arg)
        {
            string chanSrcNum = arg.ChanNum.ToString() + ":";
            string snip = " for Ext. " + arg.SrcNum.ToString() + " in Channel " + arg.ChanNum.ToString();
            switch (arg.TypeEnum)
            {
                case MTEnum.ExtSrcInfoEnum.ExtSrcSweepFail:
                    chanSrcNum = "Program next freq "
                        + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(arg.NextFreq, Terminator.TerminatorType.Coma)
                        + " fails" + snip;
                    break;

                case MTEnum.ExtSrcInfoEnum.ExtSrcListFail:
                    chanSrcNum = "Program freq list fail" + snip;
                    break;

                case MTEnum.ExtSrcInfoEnum.ExtSrcNotLocked:
                    chanSrcNum = "Ext. Src not locked" + snip;
                    break;

                case MTEnum.ExtSrcInfoEnum.ExtSrcNotResponding:
                    chanSrcNum = "Ext. Src not responding" + snip;
                    break;

                case MTEnum.ExtSrcInfoEnum.ExtSrcPwrSettingFail:
                    chanSrcNum = "Programming power fail" + snip;
                    break;

                case MTEnum.ExtSrcInfoEnum.ExtSrcRFOffFail:
                    chanSrcNum = "Ext. Src RF Off fails" + snip;
                    break;

                case MTEnum.ExtSrcInfoEnum.ExtSrcRFOnFail:
                    chanSrcNum = "Ext. Src RF On Fails" + snip;
                    break;

                case MTEnum.ExtSrcInfoEnum.ExtSrcSweepInProgress:
                    chanSrcNum = "Programming ext source(s) in progress" + snip;
                    break;

                default:
                    break;
            }
            InformClientOfDisplayMessage(chanSrcNum, arg.InfoType);
        }

        /// <summary>
        /// The raw event goes out first, then the parsed message.
        /// </summary>
        void displayInfoUtil_ExtSrcDisplayInfoEvent(object sender, ExtSrcDispInfoEventArg e)
        {
            if (ExternalSrcInfoEvent != null)
            {
                ExternalSrcInfoEvent(this, e);
            }

            ParsedExternalSrcInfo(e);
        }

        /// <summary>
        /// Handles DSP lock-error changes only when isEnableUnlevel, read after its query event, is
        /// true and no other lock-error parse is running. The parser for the model builds the
        /// message and reports whether ALC unlevel occurred. AlcUnlevelOccuredEvent fires only in
        /// that case. LockErrEvent fires every time, with an empty message for models other than
        /// Mobius and FPI.
        /// </summary>
        void displayInfoUtil_LockErrorChangeEvent(object sender, OneParamEventArg<DspConst.LOCK_ERROR_INFO> e)
        {
            if (isEnableUnlevel)
            {
                if (!parsingLckErrors)
                {
                    parsingLckErrors = true;
                    try
                    {
                    bool unLevelOccurred = false;
                    string mesg = "";
                    if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius)
                    {
                        mesg = LockErrHandler.ParseLockErrorsWOTime(e.Arg1, ref unLevelOccurred);
                    }
                    else if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        mesg = LockErrHandlerKrakatoa.ParseLockErrorsWOTime(e.Arg1, ref unLevelOccurred);
                    }
                    if (unLevelOccurred && AlcUnlevelOccuredEvent != null)
                    {
                        AlcUnlevelOccuredEvent(this, new OneParamEventArg<bool>(unLevelOccurred));
                    }
                    if (LockErrEvent != null)
                    {
                        LockErrEvent(this, new OneParamEventArg<string>(mesg));
                    }
                    }
                    finally
                    {
                        parsingLckErrors = false;
                    }
                }
            }
        }

        /// <summary>
        /// Singleton accessors, fetched on every use.
        /// </summary>
        private AC_EventLog.ManagedEventLog EventLog
        {
            get
            {
                return AC_EventLog.ManagedEventLog.GetInstance();
            }
        }

        private AC_EventLog.ManagedServiceLog ServiceLog
        {
            get { return AC_EventLog.ManagedServiceLog.GetInstance(); }
        }

        public IDiagnostics Diagnostics
        {
            get { return diagnostic; }
            internal set { diagnostic = value; }
        }

        /// <summary>
        /// Read from the hardware layer on every access.
        /// </summary>
        public bool IsSimulationMode
        {
            get { return HamClass.isSimulationMode; }
        }

        public bool InRecallState
        {
            get { return inRecallState; }
            set { inRecallState = value; }
        }
        /// <summary>
        /// Each assignment raises SystemStateChangeEvent. The hold condition is told of the new
        /// state first, except in simulation when the state is HardwareCalibration or AdjustIF.
        /// </summary>
        public MTEnum.SystemStateEnum SystemState
        {
            get { return systemState; }
            internal set
            {
                if (HamClass.isSimulationMode && (value == ObneTec.MTEnum.SystemStateEnum.HardwareCalibration || value == ObneTec.MTEnum.SystemStateEnum.AdjustIF))
                {
                    systemState = ObneTec.MTEnum.SystemStateEnum.Measurement;
                }
                else
                {
                    ((HoldCondition)HoldSetup.HoldCondition).SetValueBaseOnSystemChange(value);
                }
                systemState = value;
                if (SystemStateChangeEvent != null)
                {
                    SystemStateChangeEvent(this, new OneParamEventArg<MTEnum.SystemStateEnum>(systemState));
                }
            }
        }
        public IMarkerController MarkerController
        {
            get { return markerController; }
            internal set { markerController = value; }
        }
        public IPowerMeter PowerMeterControl
        {
            get { return powerMeterControl; }
            internal set { powerMeterControl = value; }
        }
        public AutoResetEvent ResetCompleteEvent
        {
            get { return resetCompleteEvent; }
            internal set { resetCompleteEvent = value; }
        }
        public bool IsInTroubleshootingState
        {
            get
            {
                if (SystemState == MTEnum.SystemStateEnum.Troubleshooting)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Stored through an as-cast, so an object that is not a SystemLimitController is stored as
        /// null.
        /// </summary>
        public ISystemLimitController SystemLimitController
        {
            get { return systemLimitController; }
            set { systemLimitController = value as SystemLimitController; }
        }
        public ISystemPath SystemPath
        {
            get { return systemPath; }
        }

        /// <summary>
        /// True when the system action class has work pending or a displayed channel does. A
        /// channel's action flags only count when its DSP command queue is not empty; a local
        /// action always counts.
        /// </summary>
        public bool IsAnyActionPending()
        {
            bool actionPending = false;
            // Whenever there is a pending action, even the ones from localActions of channels will return true.
            if (AnySystemActionPending() || AnyChannelActionPending())
                actionPending = true;

            return actionPending;
        }

        /// <summary>
        /// Checks both the system action flags and the system local actions.
        /// </summary>
        private bool AnySystemActionPending()
        {
            bool actionPending = false;
            if (ActionClass.ActionFlag.AnyOn() || ActionClass.LocalAction.AnyOn())
            {
                actionPending = true;
            }
            return actionPending;
        }

        private bool AnyChannelActionPending()
        {// this is needed so that commands are saved until needed, but any channel action
            // locks out a display of a message because of zero command passing.
            return AnyChannelActionAndLocalActionOn();
        }

        /// <summary>
        /// checks if any localAction is on
        /// </summary>
        /// <returns> false if no local action defined for the channle
        ///  true if aany one action is pending, localAction or CommandReady flag
        /// </returns>
        public bool AnyChannelActionAndLocalActionOn()
        {
            bool actionPending = false;
            if (AnyChannelActionOn() || AnyChannelLocalActionOn())
                actionPending = true;

            return actionPending;
        }
        /// <summary>
        /// Scans Channel1 up to NumberChannelMax, skips channels that are not displayed, and stops
        /// at the first active application with a local action on.
        /// </summary>
        public bool AnyChannelLocalActionOn()
        {
            bool any_action = false;
            for (MTEnum.ChannelEnum i = MTEnum.ChannelEnum.Channel1;
                i < MTEnum.ChannelEnum.NumberChannelMax;
                i++)
            {
                if (channelCollection[(int)i].IsDisplay && ActionCollectionInstance[i].ActiveAppActionObj.LocalAction.AnyOn())
                {
                    any_action = true;
                    break;
                }
            }
            return any_action;
        }
        /// <summary>
        /// Same scan as AnyChannelLocalActionOn, but it first returns true when the system action
        /// class has a local action on. Only the system local actions are checked, not its action
        /// flags.
        /// </summary>
        public bool AnyChannelLocalActionOnOrSystemAction()
        {
            bool any_action = false;
            if (ActionClass.LocalAction.AnyOn())
            {
                any_action = true;
                return any_action;
            }
            for (MTEnum.ChannelEnum i = MTEnum.ChannelEnum.Channel1;
                i < MTEnum.ChannelEnum.NumberChannelMax;
                i++)
            {
                if (channelCollection[(int)i].IsDisplay && ActionCollectionInstance[i].ActiveAppActionObj.LocalAction.AnyOn())
                {
                    any_action = true;
                    break;
                }
            }
            return any_action;
        }

        /// <summary>
        /// Same scan without the IsDisplay filter, so hidden channels count too.
        /// </summary>
        public bool AnyChannelLocalActionOnWithoutIsDisplay()
        {
            bool any_action = false;
            for (MTEnum.ChannelEnum i = MTEnum.ChannelEnum.Channel1;
                i < MTEnum.ChannelEnum.NumberChannelMax;
                i++)
            {
                if (ActionCollectionInstance[i].ActiveAppActionObj.LocalAction.AnyOn())
                {
                    any_action = true;
                    break;
                }
            }
            return any_action;
        }

        /// <summary>
        /// Only tests, changes nothing: true when the channel is displayed and its active
        /// application has any action flag on.
        /// </summary>
        private bool ProcessChannelQueue(MTEnum.ChannelEnum ch)
        {
            bool result = false;
            if ((channelCollection[(int)ch].IsDisplay) && (ActionCollectionInstance[ch].ActiveAppActionObj.ActionFlag.AnyOn()))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// A displayed channel counts only when it has action flags on and its DSP command queue
        /// holds at least one entry. Example: flags on with an empty queue gives false for that
        /// channel.
        /// </summary>
        public bool AnyChannelActionOn()
        {
            bool result = false;
            for (MTEnum.ChannelEnum i = MTEnum.ChannelEnum.Channel1;
                i < MTEnum.ChannelEnum.NumberChannelMax;
                i++)
            {
                if (ProcessChannelQueue(i) == true) // either display or hidden, cons hidden can still have some set.
                {
                    if (DspCommandQueue[i].Count > 0)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Waits, within limits, for channel work to drain. It waits up to 500 ms on the system
        /// busy object. Then, if the displayed channel has flags or local actions on, it loops
        /// while that channel has a command pending or is busy, and leaves once about 500 ms have
        /// passed. It always returns true and only logs errors.
        /// </summary>
        public bool CheckSystemAndActiveChanLocalActionAndWait(MTEnum.ChannelEnum chanNum)
        {
            try
            {
                // A local stopwatch, so the shared m_stopwatch of the NIOS polls is not reset.
                System.Diagnostics.Stopwatch m_stopwatch = new System.Diagnostics.Stopwatch();

                if (ActionClass.BusyObject.IsBusy)
                    ActionClass.BusyObject.Busy.WaitOne(500, true);

                m_stopwatch.Start();
                if( (channelCollection[(int)chanNum].IsDisplay == true) 
                &&  (ActionCollectionInstance[chanNum].ActiveAppActionObj.ActionFlag.AnyOn() ||
                     ActionCollectionInstance[chanNum].ActiveAppActionObj.LocalAction.AnyOn()))
                {
                    while((ActionCollectionInstance[chanNum].ActiveAppActionObj.CommandPendingFlag ||
                            ActionCollectionInstance[chanNum].ActiveAppActionObj.BusyObject.IsBusy))
                    {
                        if (ActionCollectionInstance[chanNum].ActiveAppActionObj.BusyObject.IsBusy)
                        {
                            ActionCollectionInstance[chanNum].ActiveAppActionObj.BusyObject.Busy.WaitOne(500, true);
                        }
                        else
                        {
                            Thread.Sleep(0);
                        }
                        if (m_stopwatch.ElapsedMilliseconds > 500)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ec)
            {
                MtELWrapper.WriteErrorToEventLog("Error in checkSystemAndActiveChanLocalActionAndWait", ec);
            }
            return true;
        }

        /// <summary>
        /// only used in the NIOS testAction - stop DSP immediatly 
        /// </summary>
        internal void SendSystemStopImmediately()
        {
            IDspChannelCollection dspChanelCollection = HamClass.DspChannelCollection;
            IDspChannel dsp = dspChanelCollection.GetChannel(1);

            // Spins with Sleep(0), with no time limit, until no system or displayed-channel local
            // action is on. Then it stops DSP channel 1 immediately and logs that.
            while (AnyChannelLocalActionOnOrSystemAction())
            {
                System.Threading.Thread.Sleep(0);
            }
            dsp.Execute.Stop(DspConst.STOP_FUNCTION.VNA_SWEPT_STOP_IMMEDIATE);
            MtELWrapper.WriteErrorToEventLog("send Immediate Stop");
        }

        /// <summary>
        /// only used in the NIOS testAction
        /// </summary>
        internal void SendSystemStartImmediately()
        {
            IDspChannelCollection dspChanelCollection = HamClass.DspChannelCollection;
            IDspChannel dsp = dspChanelCollection.GetChannel(1);

            // Same wait as the stop routine, then an immediate start on DSP channel 1.
            while (AnyChannelLocalActionOnOrSystemAction())
            {
                System.Threading.Thread.Sleep(0);
            }
            dsp.Execute.Start(DspConst.START_FUNCTION.VNA_SWEPT_START_IMMEDIATE);
            MtELWrapper.WriteErrorToEventLog("send Immediate Start");
        }
        

        /// <summary>
        /// Makes a channel's pending settings take effect now; ChannelNone maps to Channel1. It
        /// waits up to 1000 ms on each busy object that has local actions pending. Then it spins up
        /// to 1000 Sleep(0) passes while WaitBeforeCommit is true, and finally commits the current
        /// application. The spin counts passes, not milliseconds.
        /// </summary>
        internal void ForceCommit(MTEnum.ChannelEnum chanNum)
        {
            if (chanNum == MTEnum.ChannelEnum.ChannelNone)
            {
                chanNum = MTEnum.ChannelEnum.Channel1;
            }
            const int waitTimeMiliSec = NIOS_READ_TIMEOUT;
            if (ActionClass.LocalAction.AnyOn())
            {
                // this is for NIOS local action waiting.
                if (ActionClass.BusyObject.IsBusy)
                    ActionClass.BusyObject.Busy.WaitOne(waitTimeMiliSec, true);
            }
            // this is for dsp local action waiting
            if (ActionCollectionInstance[chanNum].ActiveAppActionObj.LocalAction.AnyOn() &&
                ActionCollectionInstance[chanNum].ActiveAppActionObj.BusyObject.IsBusy)
            {
                ActionCollectionInstance[chanNum].ActiveAppActionObj.BusyObject.Busy.WaitOne(waitTimeMiliSec, true);
            }
            for (int i = 0; i < waitTimeMiliSec && WaitBeforeCommit(); i++)
            {
                Thread.Sleep(0);
            }
            ChannelCollection[chanNum].CurrentApplication.CommitImmediately();
        }

        /// <summary>
        /// True while a status message is being sent, but never during a preset or recall, so
        /// ForceCommit does not wait in those cases.
        /// </summary>
        private bool WaitBeforeCommit()
        {
            bool wait = false;
            if (InSendingSystemStatusMsg && !IsInPresetState && !InRecallState)
            {
                wait = true;
            }
            return wait;
        }


        internal HoldCondition GetHoldCondition()
        {
            return (HoldCondition)HoldSetup.HoldCondition;
        }

        internal bool AnyChannelInRFCalState()
        {
            if (RfCalStateBit.AnyOn())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Check if any of the channels are in any state of Cal, 
        /// such as RF Cal, Confidence check or Receiver Cal
        /// </summary>
        /// <returns>true if any one of the cal states rue</returns>
        internal bool AnyChannelInCalState()
        {
            bool result = false;
            if (AnyChannelInRFCalState() || AnyChannelInRcvrCalState())
                return true;

            foreach (IChannel ch in ChannelCollection)
            {
                if (ch.ChannelState == MTEnum.ChannelStateEnum.CalConfidenceCheck)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false in every case, so AnyChannelInCalState depends only on the RF cal bits and
        /// on channels in CalConfidenceCheck.
        /// </summary>
        internal bool AnyChannelInRcvrCalState()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Marks one channel in or out of RF cal by setting its bit and its channel state (Cal1Port
        /// or Measurement). The hold condition's ForceBiasTee is then kept equal to whether any
        /// channel's bit is on. Example: Channel1 and Channel2 are in RF cal and Channel1 is
        /// cleared; Channel2's bit keeps ForceBiasTee true.
        /// </summary>
        internal void SetRfCalStateBit(MTEnum.ChannelEnum chanNum, bool set)
        {
            ChannelBitFieldClass.Flag chan = RfCalStateBit.GetAssociatedFlag(chanNum);
            if (set)
            {
                RfCalStateBit.SetOn(chan);
                ((Channel)this.ChannelCollection[chanNum]).ChannelState = MTEnum.ChannelStateEnum.Cal1Port;
            }
            else
            {
                RfCalStateBit.SetOff(chan);
                ((Channel)this.ChannelCollection[chanNum]).ChannelState = MTEnum.ChannelStateEnum.Measurement;
            }

            if (RfCalStateBit.AnyOn() && !GetHoldCondition().ForceBiasTee)
            {
                GetHoldCondition().ForceBiasTee = true;
            }
            else if (GetHoldCondition().ForceBiasTee && !RfCalStateBit.AnyOn())
            {
                GetHoldCondition().ForceBiasTee = false;
            }
        }
        /// <summary>
        /// Copies the configuration serial number into the USB setup. The private overload hooks it
        /// to SerialNumChangeEvent.
        /// </summary>
        internal void ChangeUsbSerialNum()
        {
            if (USBSetup != null)
            {
                ((USBConfiguration)USBSetup).SerialNum = Configuration.SerialNum;
            }
        }
        private void ChangeUsbSerialNum(object sender, EventArgs e)
        {
            ChangeUsbSerialNum();
        }

        private string GetWildCard(MTEnum.ChannelEnum chanNum)
        {
            string wildCard;
            wildCard = chanNum.ToString() + "*.xml";
            return wildCard;
        }

        /// <summary>
        /// Every save routine calls through this, so it has to be set before any of them runs.
        /// </summary>
        internal IStateController StateController { get; set; }

        /// <summary>
        /// Saves one channel's setup as a zip. The state controller writes the channel XML files,
        /// and FPI also writes its receiver cal. The files are copied into a temp folder named
        /// after Key and zipped. Source and destination lists are built in the same order because
        /// the copy pairs them by index. Nothing is zipped when the working path does not exist. A
        /// zip failure becomes SaveSetupFailed; other non-VNASystemException errors are swallowed.
        /// </summary>
        public void SerializeAndCreateZipSetupForSingleChannel(MTEnum.ChannelEnum chanNum,
            string workingPath, string fullFilePathName)
        {
            try
            {
                StateController.SerializeChannel(chanNum);
                IChannel chan = ChannelCollection[(int)chanNum];
                if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.FPI)
                {
                    ((RcvrCalModule)chan.TransmisionReflection.RcvrCalModule).SerializeRcvrCal(); // all channels always serialized!
                }
                if (Directory.Exists(workingPath))
                {
                    string tempWorkingPath = IntMTConstants.TempZipFiles + SysCtrl.Key;
                    if (!Directory.Exists(tempWorkingPath))
                    {
                        Directory.CreateDirectory(tempWorkingPath);
                    }
                    List<string> srcfileNames = new List<string>();
                    List<string> destfileNames = new List<string>();
                    srcfileNames.Add(workingPath + chanNum.ToString() + ".xml");// Channel xml
                    srcfileNames.Add(workingPath + chanNum.ToString() + "Marker.xml"); // Marker xml
                    if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        srcfileNames.Add(workingPath + chanNum.ToString() + "RCVRCal.xml"); // RCVR Cal xml
                    }
                    srcfileNames.Add(workingPath + chanNum.ToString() + "Limit.xml"); // limit Line xml
                    if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        srcfileNames.Add(workingPath + chanNum.ToString() + "RFCalibrator.xml");
                    }
                    // Destination names drop the channel name, so the zip entries are the same
                    // whichever channel was saved.
                    destfileNames.Add(tempWorkingPath + "\\" + "Ch.xml");
                    destfileNames.Add(tempWorkingPath + "\\" + "ChMarker.xml");
                    if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        destfileNames.Add(tempWorkingPath + "\\" + "ChRCVRCal.xml");
                    }
                    destfileNames.Add(tempWorkingPath + "\\" + "ChLimit.xml");
                    if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        destfileNames.Add(tempWorkingPath + "\\" + "ChRFCalibrator.xml");
                    }
                    int i;
                    for (i = 0; i < srcfileNames.Count; i++)
                    {
                        SerializerDeserializerFilesHandler.CopyFile(srcfileNames[i], destfileNames[i]);
                    }
                    string[] files = destfileNames.ToArray();
                    try
                    {
                        ZipWrap.ZipFiles(tempWorkingPath, fullFilePathName, files);
                    }
                    catch (Exception e)
                    {
                        throw new VNASystemException(VNAException.ExceptionEnum.SaveSetupFailed,
                            e.Message, e.Message);
                    }
                }
            }
            catch (VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                m_DummyExceptionBucket = e;
            }
        }

        /// <summary>
        /// Like the setup-only zip, but it first serializes the system control. It adds the RF
        /// calibrator file and, when the existing cal is high-sensitivity, a QData file that
        /// exists. FPI also adds the flatness and linear power cal files of ports 0 and 1 when
        /// present. Troubleshooting mode is cleared after serializing, and the temp folder is
        /// deleted after zipping.
        /// </summary>
        public void SerializeAndCreateZipSetupAndCalForSingleChannel(MTEnum.ChannelEnum chanNum,
            string workingPath, string fullFilePathName)
        {
            try
            {
                SystemConfigurationManager.SerializeSystemControl("", this);
                StateController.SerializeChannel(chanNum);
                IChannel chan = ChannelCollection[(int)chanNum];
                if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.FPI)
                {
                    ((RcvrCalModule)chan.TransmisionReflection.RcvrCalModule).SerializeRcvrCal(); // all channels always serialized!
                }
                if (this.Diagnostics != null && this.Diagnostics.TroubleShooting.InTroubleShootingMode) // prior exited.
                {
                    this.Diagnostics.TroubleShooting.InTroubleShootingMode = false; // now all the ts cal setups are serialied
                }
                if (Directory.Exists(workingPath))
                {
                    string tempWorkingPath = IntMTConstants.TempZipFiles + SysCtrl.Key;
                    if (!Directory.Exists(tempWorkingPath))
                    {
                        Directory.CreateDirectory(tempWorkingPath);
                    }
                    List<string> srcfileNames = new List<string>();
                    List<string> destfileNames = new List<string>();
                    srcfileNames.Add(workingPath + chanNum.ToString() + ".xml");// Channel xml
                    srcfileNames.Add(workingPath + chanNum.ToString() + "Marker.xml"); // Marker xml
                    if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        srcfileNames.Add(workingPath + chanNum.ToString() + "RCVRCal.xml"); // RCVR Cal xml
                    }
                    // Here the RF calibrator comes before Limit. The destination list below
                    // follows the same order, which the index-paired copy needs.
                    srcfileNames.Add(workingPath + chanNum.ToString() + "RFCalibrator.xml");
                    srcfileNames.Add(workingPath + chanNum.ToString() + "Limit.xml"); // limit Line xml
                    bool HSfileExists = false;
                    if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        string tempSaveFile = workingPath + chanNum.ToString() + "QData.xml";
                        if (File.Exists(tempSaveFile))
                        {
                            if (((PostProcessing.Calibration.IICommonRFCalParamAccess)chan.TransmisionReflection.RFCalibrator.ExistingCal).HighSensitivity)
                            {
                                srcfileNames.Add(tempSaveFile);
                                HSfileExists = true;
                            }
                        }
                    }
                    destfileNames.Add(tempWorkingPath + "\\" + "Ch.xml");
                    destfileNames.Add(tempWorkingPath + "\\" + "ChMarker.xml");
                    if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        destfileNames.Add(tempWorkingPath + "\\" + "ChRCVRCal.xml");
                    }
                    destfileNames.Add(tempWorkingPath + "\\" + "ChRFCalibrator.xml");
                    destfileNames.Add(tempWorkingPath + "\\" + "ChLimit.xml");
                    if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        if (HSfileExists)
                        {
                            destfileNames.Add(tempWorkingPath + "\\" + "ChQData.xml");//Channel QData(outputtemplate) for single halfport
                        }
                    }
                    // Each optional file adds its source and its destination together, so the two
                    // lists stay paired.
                    if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        for (int port = 0; port < 2; port++)
                        {
                            // Example: port 0 of Channel1 gives a source of Channel1 plus an
                            // underscore, port 0's enum name and FlatnessCal.xml, stored in the
                            // zip under Ch instead of Channel1.
                            string sourcefileflat = "_" + Convert.ToString((MTEnum.PortNumberEnum)port) + "FlatnessCal.xml";
                            string filepathflat = chanNum.ToString() + sourcefileflat;
                            if (File.Exists(workingPath + filepathflat))
                            {
                                srcfileNames.Add(workingPath + filepathflat);
                                destfileNames.Add(tempWorkingPath + "\\" + "Ch" + sourcefileflat);
                            }
                            string sourcefilelin = "_" + Convert.ToString((MTEnum.PortNumberEnum)port) + "LinearCal.xml";
                            string filepathlin = chanNum.ToString() + sourcefilelin;
                            if (File.Exists(workingPath + filepathlin))
                            {
                                srcfileNames.Add(workingPath + filepathlin);
                                destfileNames.Add(tempWorkingPath + "\\" + "Ch" + sourcefilelin);
                            }
                        }
                    }
                    int i;
                    for (i = 0; i < srcfileNames.Count; i++)
                    {
                        SerializerDeserializerFilesHandler.CopyFile(srcfileNames[i], destfileNames[i]);
                    }
                    string[] files = destfileNames.ToArray();
                    try
                    {
                        ZipWrap.ZipFiles(tempWorkingPath, fullFilePathName, files);
                    }
                    catch (Exception e)
                    {
                        throw new VNASystemException(VNAException.ExceptionEnum.SaveSetupFailed,
                            e.Message, e.Message);
                    }
                    if (Directory.Exists(tempWorkingPath))
                    {
                        Directory.Delete(tempWorkingPath, true);
                    }
                }
            }
            catch (VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                m_DummyExceptionBucket = e;
            }
        }

        /// <summary>
        /// Serializes the system and all channels and clears troubleshooting mode. Then it zips,
        /// straight from the working path without a temp copy, each channel's XML, marker and, for
        /// FPI, receiver cal files that exist.
        /// </summary>
        internal void SerializeAndCreateZipSetupForAllChannels(string workingPath, string fullFilePathName)
        {
            try
            {
                SystemConfigurationManager.SerializeSystemControl("", this);
                StateController.SerializeAllChannels("");
                if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                {
                    foreach (IChannel chan in ChannelCollection)
                    {
                        ((RcvrCalModule)chan.TransmisionReflection.RcvrCalModule).SerializeRcvrCal();
                    }
                }
                if (this.Diagnostics.TroubleShooting.InTroubleShootingMode) // prior exited.
                {
                    this.Diagnostics.TroubleShooting.InTroubleShootingMode = false; // now all the ts cal setups are serialied
                }

                if (Directory.Exists(workingPath))
                {
                    List<string> destFileNames = new List<string>();
                    for (MTEnum.ChannelEnum chan = MTEnum.ChannelEnum.Channel1;
                        chan < MTEnum.ChannelEnum.NumberChannelMax;
                        chan++)
                    {
                        string filesName = workingPath + chan.ToString() + ".xml";
                        if (File.Exists(filesName))
                            destFileNames.Add(filesName);
                        filesName = workingPath + chan.ToString() + "Marker.xml";
                        if (File.Exists(filesName))
                            destFileNames.Add(filesName);
                        if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                        {
                            filesName = workingPath + chan.ToString() + "RCVRCal.xml";
                            if (File.Exists(filesName))
                                destFileNames.Add(filesName);
                        }
                    }
                    string[] files = destFileNames.ToArray();
                    try
                    {
                        ZipWrap.ZipFiles(workingPath, fullFilePathName, files);
                    }
                    catch (Exception e)
                    {
                        throw new VNASystemException(VNAException.ExceptionEnum.SaveSetupFailed,
                            e.Message, e.Message);
                    }
                }
            }
            catch (VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                m_DummyExceptionBucket = e;
            }
        }

        /// <summary>
        /// Writes the whole state to one zip, starting with the system control. On shutdown, any RF
        /// cal in progress is aborted before the channels are serialized, and the scheduler is
        /// stopped before zipping. FPI receiver cal is serialized too. Every file in the working
        /// path goes into the zip.
        /// </summary>
        internal void SerializeAndCreateZipSetupAndCalForAllChannels(bool isShutdown, string workingPath, string fullFilePathName)
        {
            try
            {
                SystemConfigurationManager.SerializeSystemControl("", this);
                if (isShutdown)
                {
                    foreach (IChannel chan in ChannelCollection)
                    {
                        if (chan.TransmisionReflection.RFCalibrator.InRFCalState)
                            chan.TransmisionReflection.RFCalibrator.AbortCal();
                    }
                }
                StateController.SerializeAllChannels("");

                if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                {
                    foreach (IChannel chan in ChannelCollection)
                    {
                        ((RcvrCalModule)chan.TransmisionReflection.RcvrCalModule).SerializeRcvrCal();
                    }
                }
                if (this.Diagnostics.TroubleShooting.InTroubleShootingMode) // prior exited.
                {
                    this.Diagnostics.TroubleShooting.InTroubleShootingMode = false; // now all the ts cal setups are serialied
                }
                if (isShutdown)
                    SysScheduler.Stop();

                if (Directory.Exists(workingPath))
                {
                    try
                    {
                        ZipWrap.ZipFiles(workingPath, fullFilePathName);
                    }
                    catch (Exception e)
                    {
                        throw new VNASystemException(VNAException.ExceptionEnum.SaveSetupFailed,
                            e.Message, e.Message);
                    }

                }
            }
            catch (VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                m_DummyExceptionBucket = e;
            }
        }

        /// <summary>
        /// This shutdown is done without delay. iT will NOT contact the server.
        /// </summary>
        public void ShutDownApplication()
        {
            // Steps run in order inside one try. Lock-error events are detached and status
            // messages suppressed. Any IF or hardware cal is aborted, hold settings are reset, the
            // source powers of the active channel are lowered and committed, and the RF
            // calibrators are cleaned up. Then the data-filter events are detached and its thread
            // aborted. A failure skips the remaining steps, but factory cal and the factory
            // objects under Key are always shut down.
            try
            {
                if (mobius2 != null)
                    mobius2.LockErrorEvent -= mobius2_LockErrorEvent;
                suppressStatusMsg = true;
                IsExitingApp = true;

                if (SystemState != MTEnum.SystemStateEnum.Measurement)
                {
                    if (SystemState == MTEnum.SystemStateEnum.AdjustIF)
                    {
                        ((IFCal)Diagnostics.HardwareCal.IFCal).AbortAutoIFCalAndWait();
                    }
                    else if (Diagnostics.HardwareCal.CalInProgress)
                    {
                        ((HardwareCal)Diagnostics.HardwareCal).AbortCurrentHardwareCal();
                    }
                }
                // bring all the hold settings back to default before shutting down so that 
                // the serialized dependence file is super clean.
                ((HoldConfiguration)HoldSetup).SetToDefault();

                // set the source power to minimum so that the dependence file has low source power and thus safe.
                ChannelCollection.ActiveChannel.CurrentApplication.AppAccessPoint.LinearFrequencySweep.PortPowerCollection[MTEnum.PortNumberEnum.Src1].SourcePower = -30f;
                ChannelCollection.ActiveChannel.CurrentApplication.AppAccessPoint.LinearFrequencySweep.PortPowerCollection[MTEnum.PortNumberEnum.Src2].SourcePower = -30f;
                ChannelCollection.ActiveChannel.CurrentApplication.AppAccessPoint.LinearPowerSweep.PowerSweepPortPowerCollection[MTEnum.PortNumberEnum.Src1].StartPower = -30f;
                ChannelCollection.ActiveChannel.CurrentApplication.AppAccessPoint.LinearPowerSweep.PowerSweepPortPowerCollection[MTEnum.PortNumberEnum.Src1].StopPower = -29f;
                // This commit sends the lowered powers (Src1 and Src2 at -30, the Src1 power sweep
                // from -30 to -29) before the RF calibrators are cleaned up.
                ForceCommit(MTEnum.ChannelEnum.Channel1);
                foreach (IChannel chan in ChannelCollection)
                {
                    chan.TransmisionReflection.RFCalibrator.Cleanup();
                }
                if (mobius2 != null)
                {
                    ListenToMobiusEvent(false);
                    mobius2.AbortThread();
                }
            }
            catch (Exception ex2)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in shutting down app.", ex2);
            }
            finally
            {
                FactoryCal = null;
                // Factory objects registered under this instance's key are shut down, the scheduler first.
                ObjectFactory.Instance.Shutdown(key);
                PostProcessingCollection = null;
                diagnostic = null;
            }
        }

        /// <summary>
        /// Saves the last setup to the one fixed LastSetupFilePath, the same zip RecallLastSetup
        /// reads.
        /// </summary>
        internal void CreateLastSetupZipFiles(bool isShutdown)
        {
            string workingpath = SystemPath.SerializationPath; // save all the setups in this place.
            string zipFilePathName = IntMTConstants.LastSetupFilePath; // only 1 lastsetup possible
            SerializeAndCreateZipSetupAndCalForAllChannels(isShutdown, workingpath, zipFilePathName);
        }

        public void SerializeSingleChannel(MTEnum.ChannelEnum num)
        {
            StateController.SerializeChannel(num);
        }

        /// <summary>
        /// Fetched from the hardware layer on every access and indexed by channel.
        /// </summary>
        private ICommandQueue DspCommandQueue
        {
            get { return HamClass.GetDspCommandQueue(); }
        }

        /// <summary>
        /// Empties every channel's DSP command queue under a timed lock while IsPresetPending is
        /// raised. Channel2 is locked first with a 5-second limit, and a timeout there is not
        /// caught in this method. Then each channel is tried with a 10-second limit; a timeout
        /// shows a message box and moves on to the next channel.
        /// </summary>
        private void ClearCommandQueue()
        {
            IsPresetPending = true;
            using (TimedLock.Lock(DspCommandQueue[MTEnum.ChannelEnum.Channel2], TimeSpan.FromSeconds(5.0)))
            {
                DspCommandQueue[MTEnum.ChannelEnum.Channel2].Clear();
            }
            for (MTEnum.ChannelEnum i = MTEnum.ChannelEnum.Channel1;
                i < MTEnum.ChannelEnum.NumberChannelMax; i++)
            {
                try
                {
                    using (TimedLock.Lock(DspCommandQueue[i], TimeSpan.FromSeconds(10.0f)))
                    {
                        DspCommandQueue[i].Clear();
                    }
                }
                catch (LockTimeoutException)
                {
                    System.Windows.Forms.MessageBox.Show("Fail to lock command queue");
                }
                finally
                {
                    IsPresetPending = false;
                }
            }
            IsPresetPending = false;
        }

        /// <summary>
        /// Shrinks every channel to 201 points before the preset defaults are applied. Sweep counts
        /// are zeroed and the channel's DSP queue is cleared. Channel data, DSP, S-parameter
        /// (Transmission only) and trace point counts go to 201 with index range 0 to 200. A full
        /// garbage collection follows when 5000 or more points were dropped. Any error silently
        /// ends the loop.
        /// </summary>
        private void ClearBuffersForPreset()
        {
            try
            {
                for (MTEnum.ChannelEnum i = MTEnum.ChannelEnum.Channel1;
                    i < MTEnum.ChannelEnum.NumberChannelMax; i++)
                {
                    IIApplicationAccessPoint appAccess = (IIApplicationAccessPoint)ChannelCollection[i].CurrentApplication.AppAccessPoint;
                    appAccess.PostProcessingParam.SweepCount = 0;
                    appAccess.PostProcessingParam.FinalDataSweepCount = 0;
                    HamClass.ClearChannelQueue(i);
                    bool largeReduction = false;
                    long numPoints = appAccess.ChannelData.NumPoints;
                    // Example: 20001 points drop by 19800, enough to trigger a collection; 3201
                    // points drop by 3000, so no collection runs.
                    if (201 < numPoints)
                    {
                        long reduction = numPoints - 201;
                        if (reduction >= 5000)
                        {
                            largeReduction = true;
                        }
                    }
                    HamClass.ClearChannelQueue(i);
                    appAccess.ChannelData.NumPoints = 201;
                    appAccess.ChannelData.DisplayNumPoints = 201;
                    IDspChannel dsp = HamClass.DspChannelCollection.GetChannel((int)i);
                    dsp.NumPoints = 201;
                    if (appAccess.ApplicationConfiguration.AppName == MTEnum.ApplicationEnum.Transmission)
                    {
                        appAccess.SparamData.NumPoints = 201;
                    }
                    foreach (ITrace tr in appAccess.TraceCollection)
                    {
                        ((Trace)tr).NumPoints = 201;
                        ((Trace)tr).DisplayNumPoints = 201;
                    }
                    appAccess.PostProcessingParam.StartIndex = 0;
                    appAccess.PostProcessingParam.StopIndex = 200;
                    if (largeReduction)
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Full preset. Traces are disposed first, even when another preset is running. The rest
        /// runs only when ResetCompleteFlag is true and clears that flag for the duration. It
        /// clears the command queues, shrinks buffers, aborts running cals, resets limits, applies
        /// the Mobius/FPI defaults, resets power cal for Default presets and defaults the receiver
        /// cal modules. The finally block always signals ResetCompleteEvent, restores the flag and
        /// collects garbage.
        /// </summary>
        public void Preset()
        {
            Dispose();
            if (ResetCompleteFlag == true)
            {
                try
                {
                    MtELWrapper.WriteErrorToEventLog("Preset called.");
                    ClearCommandQueue();
                    // this may occur while in the midle of sending status because that takes a while
                    while (inSendingSystemStatus)
                    {
                        // The break means the body runs at most once. A message being sent only
                        // turns on status suppression, which stays on until something such as
                        // SetToDefault clears it.
                        System.Threading.Thread.Sleep(0);
                        suppressStatusMsg = true;
                        break;
                    }
                    ResetCompleteFlag = false;
                    IsInPresetState = true;
                    ResetCompleteEvent.Reset();
                    ChangeActiveMenu("MainMenu");
                    ClearBuffersForPreset();
                    if (SystemState != MTEnum.SystemStateEnum.Measurement)
                    {
                        if (SystemState == MTEnum.SystemStateEnum.AdjustIF)
                        {
                            ((IFCal)Diagnostics.HardwareCal.IFCal).AbortAutoIFCalAndWait();
                        }
                        else if (Diagnostics.HardwareCal.CalInProgress)
                        {
                            ((HardwareCal)Diagnostics.HardwareCal).AbortCurrentHardwareCal();
                        }
                    }
                    if (Diagnostics.TroubleShooting.InTroubleShootingMode)
                    {
                        ((TroubleShooting)Diagnostics.TroubleShooting).ExitTroubleshootingWithoutDeserialization();
                    }
                    foreach (IChannel chan in ChannelCollection)
                    {
                        if (chan.TransmisionReflection.RFCalibrator.InRFCalState)
                        {
                            if (chan.TransmisionReflection.RFCalibrator.CalMethod == MTEnum.CalMethod.ACC1 ||
                                chan.TransmisionReflection.RFCalibrator.CalMethod == MTEnum.CalMethod.ACC2)
                            {
                                ((PostProcessing.Calibration.RFCalAC)chan.TransmisionReflection.RFCalibrator.ACParams).ACCalAbort(true);
                            }
                            else
                            {
                                chan.TransmisionReflection.RFCalibrator.AbortCal();
                            }
                        }
                    }
                    DefaultLimitLines();
                    if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius ||
                        m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        // For these models the preset type is forced to Default, so ResetPowerCal
                        // below always runs for them.
                        if (PresetSetting.Type != MTEnum.PresetSetupEnum.Default)
                        {
                            PresetSetting.Type = MTEnum.PresetSetupEnum.Default;
                        }
                        vesuviusLockErrorBit.ClearField();
                        DefaultSetup();
                    }
                    if (PresetSetting.Type == MTEnum.PresetSetupEnum.Default)
                    {
                        ResetPowerCal();
                    }
                    foreach (IChannel chan in ChannelCollection)
                    {
                        if (chan.TransmisionReflection.RcvrCalModule != null)
                        {
                            ((RcvrCalModule)chan.TransmisionReflection.RcvrCalModule).SetToDefault();
                        }
                    }
                }
                catch (Exception ec)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception occurs in Preset.", ec);
                }
                finally
                {
                    ResetCompleteEvent.Set();
                    ResetCompleteFlag = true;
                    IsInPresetState = false;
                    ChangeActiveMenu("MainMenu");
                    MtELWrapper.WriteErrorToEventLog("ResetComplete event set called.");
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
        }

        /// <summary>
        /// Deletes the flat and linear power cal files of all channels, clears their exist flags
        /// and removes power cal files from the serialization folder. Each step logs its own
        /// failure, and the next step still runs.
        /// </summary>
        private void ResetPowerCal()
        {
            try
            {
                DeleteFlatTestPortPowerCalFiles();
                DeleteLinearPowerCalFiles();
                DeletePowerCalFilesFromSerializationFolder();
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ResetPowerCal.", e);
            }
        }

        private void DeletePowerCalFilesFromSerializationFolder()
        {
            try
            {
                SystemPath sysPath = (SystemPath)this.SystemPath;
                string workingPath = sysPath.SerializationPath;
                SerializerDeserializerFilesHandler.DeletePowerCalFilesFromSerializationFolder(workingPath);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception occured in DeletePowerCalFilesFromSerializationFolder.", e);
            }
        }

        private void DeleteFlatTestPortPowerCalFiles()
        {
            try
            {
                SystemPath sysPath = (SystemPath)this.SystemPath;
                string dependenciesPath = sysPath.DependenciesFolderPath;
                string workingPath = dependenciesPath + "\\FlatPowerCal";
                SerializerDeserializerFilesHandler.DeleteAllFilesInDirectory(workingPath);
                foreach (IChannel ch in ChannelCollection)
                {
                    Channel ch2 = (Channel)ch;
                    foreach (IPortPower pp in ch2.CurrentApplication.AppAccessPoint.LinearFrequencySweep.PortPowerCollection)
                    {
                        PortPower pp2 = (PortPower)pp;
                        pp2.ClearFlatCalExistFlag();
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception occured in DeleteFlatTestPortPowerCalFiles.", e);
            }
        }

        private void DeleteLinearPowerCalFiles()
        {
            try
            {
                SystemPath sysPath = (SystemPath)this.SystemPath;
                string dependenciesPath = sysPath.DependenciesFolderPath;
                string workingPath = dependenciesPath + "\\LinearPowerCal";
                SerializerDeserializerFilesHandler.DeleteAllFilesInDirectory(workingPath);
                foreach (IChannel ch in ChannelCollection)
                {
                    Channel ch2 = (Channel)ch;
                    foreach (IPowerSweepPortPower pp in ch2.CurrentApplication.AppAccessPoint.LinearPowerSweep.PowerSweepPortPowerCollection)
                    {
                        PowerSweepPortPower pp2 = (PowerSweepPortPower)pp;
                        pp2.ClearLinearCalExistFlag();
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception occured in DeleteLinearPowerCalFiles.", e);
            }
        }

        /// <summary>
        /// Channel variant: it deletes only files that match the channel's name and clears only
        /// that channel's flags. The serialization folder is left alone.
        /// </summary>
        internal void ResetPowerCal(MTEnum.ChannelEnum chanNum)
        {
            try
            {
                DeleteFlatTestPortPowerCalFiles(chanNum);
                DeleteLinearPowerCalFiles(chanNum);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ResetPowerCal.", e);
            }
        }

        private void DeleteFlatTestPortPowerCalFiles(MTEnum.ChannelEnum chanNum)
        {
            try
            {
                SystemPath sysPath = (SystemPath)this.SystemPath;
                string dependenciesPath = sysPath.DependenciesFolderPath;
                string workingPath = dependenciesPath + "\\FlatPowerCal";
                SerializerDeserializerFilesHandler.DeleteAllFilesInDirectory(workingPath, chanNum.ToString());
                Channel ch = (Channel)ChannelCollection[chanNum];
                foreach (IPortPower pp in ch.CurrentApplication.AppAccessPoint.LinearFrequencySweep.PortPowerCollection)
                {
                    PortPower pp2 = (PortPower)pp;
                    pp2.ClearFlatCalExistFlag();
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception occured in DeleteFlatTestPortPowerCalFiles.", e);
            }
        }

        private void DeleteLinearPowerCalFiles(MTEnum.ChannelEnum chanNum)
        {
            try
            {
                SystemPath sysPath = (SystemPath)this.SystemPath;
                string dependenciesPath = sysPath.DependenciesFolderPath;
                string workingPath = dependenciesPath + "\\LinearPowerCal";
                SerializerDeserializerFilesHandler.DeleteAllFilesInDirectory(workingPath, chanNum.ToString());
                Channel ch = (Channel)ChannelCollection[chanNum];
                foreach (IPowerSweepPortPower pp in ch.CurrentApplication.AppAccessPoint.LinearPowerSweep.PowerSweepPortPowerCollection)
                {
                    PowerSweepPortPower pp2 = (PowerSweepPortPower)pp;
                    pp2.ClearLinearCalExistFlag();
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception occured in DeleteLinearPowerCalFiles.", e);
            }
        }

        /// <summary>
        /// Disposes every trace of each channel's current application. Preset calls it before
        /// anything else.
        /// </summary>
        private void Dispose()
        {
            foreach (Channel ch in ChannelCollection)
            {
                TraceCollection tc = (TraceCollection)ch.CurrentApplication.TraceCollection;
                foreach (Trace tr in tc)
                {
                    tr.Dispose();
                }
            }
        }
        /// <summary>
        /// Default setup used by Mobius and FPI presets. System defaults come first, then the
        /// layout is set to a single active Channel1. Each channel is then defaulted group by group
        /// and committed. Each group has its own try: a failure is logged and kept in threthown
        /// while the rest continue. Port attenuators go to 0, then the remaining system settings
        /// are set and the active channel is committed. The kept error is rethrown and caught by
        /// the outer catch, so it is only logged.
        /// </summary>
        private void DefaultSetup()
        {
            Exception threthown = null;
            try
            {
                MtELWrapper.WriteInfoToEventLog("Entering DefaultSetup.");
                try
                {
                    if (this.Diagnostics.TroubleShooting.InTroubleShootingMode) // prior exited.
                    {
                        ((TroubleShooting)this.Diagnostics.TroubleShooting).ExitTroubleshootingWithoutDeserialization();
                    }
                }
                catch (Exception e)
                {
                    threthown = e;
                    MtELWrapper.WriteErrorToEventLog("Exception caught in deserialization for troubleshooting in DefaultSetup.", e);
                }
                SetToDefault();

                //only need to set the active channel because other channels can be set or not.


                channelCollection.ChannelLayout = MTEnum.ChannelSubChannelLayoutEnum.Channel1;
                channelCollection.ActiveChannelNumber = MTEnum.ChannelEnum.Channel1;
                MtELWrapper.WriteInfoToEventLog("After SettingActiveChan DefaultSetup.");
                for (MTEnum.ChannelEnum i = MTEnum.ChannelEnum.Channel1; i < MTEnum.ChannelEnum.NumberChannelMax; i++)
                {
                    MtELWrapper.WriteInfoToEventLog("Entering ForChannel loop of DefaultSetup for ." + i.ToString());
                    ((Channel)channelCollection[i]).SetToDefault();
                    ((LinearSegSweep)channelCollection[i].TransmisionReflection.LinearSegmentedSweep).ClearAllSegmentsForPreset();
                    ((LinearSegSweep)channelCollection[i].TransmisionReflection.LinearSegmentedSweep).SetToDefault();
                    MtELWrapper.WriteInfoToEventLog("After Clearing for segmented Sweep DefaultSetup.");
                    channelCollection[i].ApplicationType = ObneTec.MTEnum.ApplicationEnum.Transmission; // must be before App defaultSetup first.
                    IApplication app = channelCollection[i].CurrentApplication;
                    channelCollection[i].TransmisionReflection.RFCalibrator.SetToDefault();
                    ((ReferencePlane)app.ReferencePlane).SetToDefault();
                    ((TraceCollection)app.TraceCollection).SetToDefault();
                    MtELWrapper.WriteInfoToEventLog("After setToDefault of traceCollection DefaultSetup.");
                    app.SubChannelLayout = MTEnum.ChannelSubChannelLayoutEnum.Composite;//s11s21s12s22
                    app.SweepType = MTEnum.SweepTypeEnum.Linear;
                    MtELWrapper.WriteInfoToEventLog("After Changing sweeptype.");
                    app.LinearFrequencySweep.CwMode.IsCwOn = false;
                    MtELWrapper.WriteInfoToEventLog("After Setting cwmode ot false DefaultSetup.");
                    app.LinearFrequencySweep.CwMode.NumPoints = 1;
                    try
                    {
                        if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                        {
                            // The current limits may reject a 10 MHz CW frequency. That
                            // VNAArgumentException is ignored, and the CW frequency is set again
                            // from the configuration below.
                            app.LinearFrequencySweep.CwMode.CwFrequency = 10.0e6;
                        }
                    }
                    catch (VNAArgumentException)
                    {
                    }
                    catch (Exception e)
                    {
                        MtELWrapper.WriteErrorToEventLog("Exception caught when trying to default MS in defaultSetup() routine during Preset.", e);
                    }
                    MtELWrapper.WriteInfoToEventLog("Setting AppConfigType DefaultSetup.");
                    app.AppConfigType = MTEnum.AppConfigType.PortConfig;
                    MtELWrapper.WriteInfoToEventLog("After AppConfigType DefaultSetup.");
                    if (NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        try
                        {
                            MtELWrapper.WriteInfoToEventLog("Getting ready for MS DefaultSetup.");
                            if (Configuration.OptionsAvailable.ReceiverOffset_007)
                                ((MultipleSourceControl)app.MultipleSource).SetToDefault();
                        }
                        catch (Exception e) // will fail if port2 has no setting.
                        {
                            MtELWrapper.WriteErrorToEventLog("Exception caught when trying to default MS in defaultSetup() routine.", e);
                            threthown = e;
                        }
                        finally
                        {
                            MtELWrapper.WriteInfoToEventLog("After default MS in default setup.");
                        }
                    }
                    try
                    {
                        FrequencySweep fSweep = (FrequencySweep)app.LinearFrequencySweep.Frequency;
                        // The validator limits are set first, so the start, stop and CW values
                        // that follow are checked against them.
                        fSweep.StartFrequencyValidator.ValidationSpec.Min = ((SystemConfiguration)Configuration).GetLowSrcFreqFudge();
                        fSweep.StopFrequencyValidator.ValidationSpec.Max = ((SystemConfiguration)Configuration).GetHighSrcFreqFudge();
                        app.LinearFrequencySweep.Frequency.StartFreq = ((SystemConfiguration)Configuration).GetLowSrcFreq();
                        app.LinearFrequencySweep.Frequency.StopFreq = ((SystemConfiguration)Configuration).GetHighSrcFreq();
                        app.LinearFrequencySweep.CwMode.CwFrequency = ((SystemConfiguration)Configuration).GetLowSrcFreq();
                        app.LinearFrequencySweep.Frequency.NumPoints = 201;
                    }
                    catch (Exception e)
                    {
                        MtELWrapper.WriteErrorToEventLog("Exception caught when trying to set freq related items in defaultSetup() routine.", e);
                        threthown = e;
                    }
                    finally
                    {
                        MtELWrapper.WriteInfoToEventLog("After setting freq. related items in defaultSetup routine.");
                    }
                    try
                    {
                        ((ChanMarker)((IMarkerTable)MarkerController)[i]).DefaultSetup();
                    }
                    catch (Exception e)
                    {
                        threthown = e;
                        MtELWrapper.WriteErrorToEventLog("Exception caught in default setup of Markers.", e);
                    }
                    finally
                    {
                        MtELWrapper.WriteInfoToEventLog("After setting markers related items in defaultSetup routine.");
                    }
                    if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        try
                        {
                            ((RcvrCalModule)app.RcvrCalModule).SetToDefault();
                        }
                        catch (Exception e)
                        {
                            threthown = e;
                            MtELWrapper.WriteErrorToEventLog("Exception caught in trying to set RcvrCalModule related items in defaultSetup routine.", e);
                        }
                        finally
                        {
                            MtELWrapper.WriteInfoToEventLog("After setting rcvr cal. related items in defaultSetup routine.");
                        }
                    }

                    try
                    {
                        // Limit lines are reset on every channel pass; Preset also calls
                        // DefaultLimitLines before DefaultSetup.
                        DefaultLimitLines();
                    }
                    catch (Exception e)
                    {
                        threthown = e;
                        MtELWrapper.WriteErrorToEventLog("Exception caught in default setup of limit lines.", e);
                    }
                    finally
                    {
                        MtELWrapper.WriteInfoToEventLog("After setting limit related items in defaultSetup routine.");
                    }
                    try
                    {
                        ((SParameterProcessing)app.Averaging).SetToDefault();
                        app.IFBWVal = 1000.0;//1kHz;
                        app.PostProcessingPriority = MTEnum.PostProcessingTypeEnum.None;
                        ((PortPowerCollection)app.LinearFrequencySweep.PortPowerCollection).SetToDefault();
                        ((SweepTime)app.SweepTime).SetToDefault();
                    }
                    catch (Exception e)
                    {
                        threthown = e;
                        MtELWrapper.WriteErrorToEventLog("Exception caught in defaulting averaging", e);
                    }
                    finally
                    {
                        MtELWrapper.WriteInfoToEventLog("After setting averaging and power related items in defaultSetup routine.");
                    }

                    try
                    {
                        ((LinearPowerSweep)channelCollection[i].TransmisionReflection.LinearPowerSweep).SetToDefault();
                    }
                    catch (Exception e)
                    {
                        threthown = e;
                        MtELWrapper.WriteErrorToEventLog("Exception caught in trying to set LinearPowerSweep related items in defaultSetup routine.", e);
                    }
                    finally
                    {
                        MtELWrapper.WriteInfoToEventLog("After setting linearpowersweep related items in defaultSetup routine.");
                    }

                    try
                    {
                        channelCollection[i].TransmisionReflection.PostProcessingPriority = MTEnum.PostProcessingTypeEnum.None;
                        channelCollection[i].TransmisionReflection.GroupDelayPriority = MTEnum.GroupDelayOrderTypeEnum.FirstOder;
                    }
                    catch (Exception e)
                    {
                        threthown = e;
                        MtELWrapper.WriteErrorToEventLog("Exception caught in trying to set postprocessing related items in defaultSetup routine.", e);
                    }
                    finally
                    {
                        MtELWrapper.WriteInfoToEventLog("After setting postprocessing related items in defaultSetup routine.");
                    }
                    try
                    {
                        ((GainRanging)app.GainRanging).SetToDefault();
                    }
                    catch (Exception e)
                    {
                        threthown = e;
                        MtELWrapper.WriteErrorToEventLog("Exception caught in defaulting GainRanging", e);
                    }
                    if (NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        try
                        {
                            ((EmbeddingDeembedding)channelCollection[i].TransmisionReflection.EmbeddingDeembedding).DefaultSetup();
                        }
                        catch (Exception e)
                        {
                            MtELWrapper.WriteErrorToEventLog("Exception caught in defaulting EmbeddingDeembedding", e);
                        }
                    }
                    // Each channel is committed as soon as its defaults are set.
                    ForceCommit(app.ChannelNumber);
                    MtELWrapper.WriteInfoToEventLog("After first force commit called in default setup.");
                }


                try
                {
                    // Every port from Src1 up to NumberPortsMax gets all four attenuators set to
                    // 0. A failure stops the remaining ports.
                    for (MTEnum.PortNumberEnum i = MTEnum.PortNumberEnum.Src1; i < MTEnum.PortNumberEnum.NumberPortsMax; i++)
                    {
                        // assume that portMin ia always saved in serialized file.

                        SystemPortCollection[i].Attenuation.TestAttenuator = 0;
                        SystemPortCollection[i].Attenuation.RefAttenuator = 0;
                        SystemPortCollection[i].Attenuation.Attenuator3 = 0;
                        SystemPortCollection[i].Attenuation.Attenuator4 = 0;
                    }
                }
                catch (Exception e)
                {
                    threthown = e;
                    MtELWrapper.WriteErrorToEventLog("Exception caught in trying to set attenuator related items in defaultSetup routine.", e);
                }
                finally
                {
                    MtELWrapper.WriteInfoToEventLog("After setting attenuations related items in defaultSetup routine.");
                }

                TouchScreenEnable = true;
                if (colorConfiguration != null)
                {
                    colorConfiguration.ResetColorToDefault();
                }
                Diagnostics.HardwareCal.IFCal.EnableAutomaticIFCal = true;
                MarkerController.MarkerTable = false;
                ((HoldConfiguration)HoldSetup).SetToDefault();
                if (GpibSetup != null)
                {
                    ((GPIBConfiguration)GpibSetup).DefaultSetup(false);
                }
                if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius)
                    ((Trigger)Trigger).SetToDefault();
                else if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    ((TriggerEnhanced)Trigger).SetToDefault();
                isDisplayFreqLabel = true;
                if (DisplayFrequencyLabelEvent != null)
                {
                    DisplayFrequencyLabelEvent(this, new OneParamEventArg<bool>(isDisplayFreqLabel));
                }
                isFrequencyBlanking = false;
                if (BlankFrequencyEvent != null)
                    BlankFrequencyEvent(this, new ThreeParamEventArgs<bool>(isFrequencyBlanking,
                        MTEnum.ChannelEnum.None, MTEnum.ApplicationEnum.Unknown));
                // Setting Measurement through the property updates the hold condition and raises
                // SystemStateChangeEvent.
                SystemState = MTEnum.SystemStateEnum.Measurement;
                ForceCommit(channelCollection.ActiveChannel.CurrentApplication.ChannelNumber);
                MtELWrapper.WriteInfoToEventLog("After 2nd Forcecommit in DefaultSetup.");
                if (threthown != null)
                {
                    throw threthown;
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Default setup of systemcontrol", e);
            }
            finally
            {
                MtELWrapper.WriteInfoToEventLog("Exiting DefaultSetup.");
            }
        }

        /// <summary>
        /// Sets the rear-panel output to its default and hides the fail sign. Then every limit
        /// controller of every channel is cleared, its test turned off and hidden.
        /// </summary>
        private void DefaultLimitLines()
        {
            #region limit line default
            // default limits
            SystemLimitController slc = (SystemLimitController)SystemLimitController;
            slc.SetRearPanelOutputToDefault();
            SystemLimitController.HideFailSign();
            foreach (IChannelLimitController ccont in SystemLimitController.ChannelLimitControllers)
            {
                foreach (ILimitController lcont in ccont)
                {
                    lcont.ClearAll();
                    lcont.TestOff();
                    lcont.Hide();
                }
            }
            #endregion
        }

        /// <summary>
        /// Saves the whole state (every channel's setup and cal and the system settings) as
        /// SaveAllChannelSetupAndCal does; a blank name is refused as a channel setup save refuses it.
        /// </summary>
        public void SaveState(string FileName)
        {
            if (HelperFunctions.IsValidFileName(FileName) == false)
            {
                throw new VNAArgumentException(VNAException.ExceptionEnum.VNA_InvalidFilePath, "Invalid file.", "Invalid File Name");
            }
            SaveAllChannelSetupAndCal(FileName);
        }

        /// <summary>
        /// Recalls a state SaveState wrote; a missing file is refused as a channel setup recall refuses it.
        /// </summary>
        public void RecallState(string FileName)
        {
            if (HelperFunctions.IsValidFile(FileName) == false)
            {
                throw new VNASystemException(VNAException.ExceptionEnum.VNA_InvalidFileName, "Invalid File", "Invalid file");
            }
            RecallAllChannelSetupAndCal(FileName);
        }

        /// <summary>
        /// The explicit interface members forward to the public methods, so both paths share the
        /// file-name checks.
        /// </summary>
        void ObneTec.ISystemControl.RecallState(string FileName)
        {
            RecallState(FileName);
        }

        void ObneTec.ISystemControl.SaveState(string FileName)
        {
            SaveState(FileName);
        }

        public bool IsGaining
        {
            get
            {
                return isGaining;
            }
            set
            {
                isGaining = value;
            }
        }

        /// <summary>
        /// Blanking can only be turned on. While the field is false any value is stored; once it is
        /// true every assignment throws OperationNotAllowed. The finally block still flags
        /// DSPSystemMeasConfig and raises BlankFrequencyEvent with the current state, even when the
        /// assignment throws. Example: false to true succeeds and the event carries true. A later
        /// assignment of false throws, and the event again carries true.
        /// </summary>
        public bool IsBlankFrequency
        {
            get
            {
                return isFrequencyBlanking;
            }
            set
            {
                try
                {
                    if (isFrequencyBlanking == false)
                    {
                        isFrequencyBlanking = value;
                    }
                    else
                    {
                        throw new VNASystemException(VNAException.ExceptionEnum.OperationNotAllowed,
                            "Must Reboot to change FrequencyBlanking", "IsFrequencyBlanking");
                    }
                }
                finally
                {
                    ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSystemMeasConfig);
                    if (BlankFrequencyEvent != null)
                        BlankFrequencyEvent(this, new ThreeParamEventArgs<bool>(isFrequencyBlanking,
                        MTEnum.ChannelEnum.None, MTEnum.ApplicationEnum.Unknown));
                }
            }
        }

        /// <summary>
        /// The event fires on every assignment, with the stored value.
        /// </summary>
        public bool IsDisplayFrequencyLabel
        {
            get
            {
                return isDisplayFreqLabel;
            }
            set
            {
                try
                {
                    isDisplayFreqLabel = value;
                }
                finally
                {
                    if (DisplayFrequencyLabelEvent != null)
                    {
                        DisplayFrequencyLabelEvent(this, new OneParamEventArg<bool>(isDisplayFreqLabel));
                    }
                }
            }
        }

        /// <summary>
        /// Every assignment flags DSPSystemMeasConfig and calls SettingChanges so the DSP receives
        /// it, then raises IsIFBWEnhancerChangeEvent.
        /// </summary>
        public bool IsIFBWEnhancer
        {
            get
            {
                return isIFBWEnhancer;
            }
            set
            {
                try
                {
                    isIFBWEnhancer = value;
                }
                finally
                {
                    ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSystemMeasConfig);
                    ActionClass.SettingChanges();
                    if (IsIFBWEnhancerChangeEvent != null)
                    {
                        IsIFBWEnhancerChangeEvent(this, new OneParamEventArg<bool>(isIFBWEnhancer));
                    }
                }
            }
        }

        public ISystemPortCollection SystemPortCollection
        {
            get { return systemPortCollection; }
            set { systemPortCollection = value; }
        }

        /// <summary>
        /// Created on first read with this instance as owner. A deserialized instance keeps the
        /// object read under CalKitAccess.
        /// </summary>
        public ObneTec.PostProcessing.Calibration.ICalKitAccessPoint CalKitAccess
        {
            get
            {
                if (calKitAccess == null)
                {
                    calKitAccess =
                        new VallaLio.Impl.PostProcessing.Calibration.CalKitAccessPoint(this);
                }
                return calKitAccess;
            }
        }
        /// <summary>
        /// Created on first read from the autocal and default-data paths.
        /// </summary>
        public ObneTec.Utilities.ICharacterization Characterization
        {
            get
            {
                if (characterization == null)
                {
                    characterization = new Characterization(
                        SystemPath.AutocalPath,
                        SystemPath.DefaultData,
                        SysCtrl);
                }
                return characterization;
            }
        }
        public IChannelCollection ChannelCollection
        {
            get { return channelCollection; }
            internal set
            {
                channelCollection = value;
            }
        }

        /// <summary>
        /// Assigning a non-null action class hooks its OnSettingChanges to raise this object's
        /// OnSettingChange.
        /// </summary>
        public IIActionClass ActionClass
        {
            get { return systemAction; }
            set
            {
                systemAction = value;
                if (systemAction != null)
                {
                    systemAction.OnSettingChanges += systemAction_OnSettingChanges;
                }
            }
        }

        /// <summary>
        /// Relays setting changes as OnSettingChange, with channel None and the application type of
        /// the active channel.
        /// </summary>
        void systemAction_OnSettingChanges(object sender, EventArgs e)
        {
            if (OnSettingChange != null)
                OnSettingChange(this, new TwoParamEventArgs<MTEnum.ChannelEnum, MTEnum.ApplicationEnum>(
                    MTEnum.ChannelEnum.None, ChannelCollection.ActiveChannel.ApplicationType));//  will need to fix this application number
        }

        public ITrigger Trigger
        {
            get { return trigger; }
            set { trigger = value; }
        }

        /// <summary>
        /// The setter removes this instance's handlers before adding them, so assigning the same
        /// configuration twice leaves one subscription of each.
        /// </summary>
        public ISystemConfiguration Configuration
        {
            get { return systemConfiguration; }
            set
            {
                systemConfiguration = value;
                if (systemConfiguration != null)
                {
                    systemConfiguration.SerialNumChangeEvent -= ChangeUsbSerialNum;
                    systemConfiguration.SystemPortConnectorChangeEvent -= systemConfiguration_SystemPortConnectorChangeEvent;
                }
                systemConfiguration.SerialNumChangeEvent += ChangeUsbSerialNum;
                systemConfiguration.SystemPortConnectorChangeEvent += systemConfiguration_SystemPortConnectorChangeEvent;
            }
        }

        public ISystemColorConfig ColorConfig
        {
            get { return colorConfiguration; }
            set { colorConfiguration = value; }
        }

        public MTEnum.PortNumberEnum SweepingPort
        {
            get { return sweepingPort; }
            set { sweepingPort = value; }
        }

        /// <summary>
        /// Maps the configuration's port connector to a cal-kit connector id and sex: Type N or
        /// Type N compression, female or male. The result is written to every port of every
        /// channel's SOLX parameters, and each RF calibrator updates its connectors. An unlisted
        /// connector keeps the starting value, compression male. Ports run from Src1 while their
        /// number is below MaxPortsAvailableWithExtTestSetIntVal.
        /// </summary>
        private void systemConfiguration_SystemPortConnectorChangeEvent(object sender, EventArgs e)
        {
            try
            {
                ObneTec.PostProcessing.Calibration.CalKitConst.SOLXConnectorId conId =
                     ObneTec.PostProcessing.Calibration.CalKitConst.SOLXConnectorId.TypeNCompression;
                MTEnum.ConnectorSex sex = MTEnum.ConnectorSex.Male;
                switch (Configuration.PortsConnector)
                {
                    case MTEnum.SystemConnector.TypeNFemale:
                        conId = ObneTec.PostProcessing.Calibration.CalKitConst.SOLXConnectorId.TypeN;
                        sex = MTEnum.ConnectorSex.Female;
                        break;
                    case MTEnum.SystemConnector.TypeNMale:
                        conId = ObneTec.PostProcessing.Calibration.CalKitConst.SOLXConnectorId.TypeN;
                        sex = MTEnum.ConnectorSex.Male;
                        break;
                    case MTEnum.SystemConnector.TypeNCompressionFemale:
                        conId = ObneTec.PostProcessing.Calibration.CalKitConst.SOLXConnectorId.TypeNCompression;
                        sex = MTEnum.ConnectorSex.Female;
                        break;
                    case MTEnum.SystemConnector.TypeNCompressionMale:
                        conId = ObneTec.PostProcessing.Calibration.CalKitConst.SOLXConnectorId.TypeNCompression;
                        sex = MTEnum.ConnectorSex.Male;
                        break;
                }
                foreach (IChannel ch in ChannelCollection)
                {
                    for (MTEnum.PortNumberEnum pn = MTEnum.PortNumberEnum.Src1;
                        (int)pn < Configuration.MaxPortsAvailableWithExtTestSetIntVal; pn++)
                    {
                        ch.TransmisionReflection.RFCalibrator.SolxParams.PortConnectors[pn].Connector.ConnectorType = conId;
                        ch.TransmisionReflection.RFCalibrator.SolxParams.PortConnectors[pn].Connector.ConnectorSex = sex;
                        ((RFCalibrator)ch.TransmisionReflection.RFCalibrator).UpdateConnectors();
                    }
                }
            }
            catch (Exception ec)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in systemConfiguration_SystemPortConnectorChangeEvent" + ec.Message);
            }
        }

        /// <summary>
        /// Returns null for Mobius and FPI whatever is stored, so DefaultSetup skips the GPIB
        /// defaults for them.
        /// </summary>
        public IGPIBConfiguration GpibSetup
        {
            get
            {
                // return null if it is Krakatoa or Mobius
                if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                {
                    return null;
                }
                return gpibSetup;
            }
            set { gpibSetup = value; }
        }

        public INetworkConfiguration NetworkSetup
        {
            get { return networkSetup; }
            set { networkSetup = value; }
        }

        public IUSBConfiguration USBSetup
        {
            get { return usbSetup; }
            set { usbSetup = value; }
        }

        public IHoldConfiguration HoldSetup
        {
            get { return holdSetup; }
            set { holdSetup = value; }
        }

        /// <summary>
        /// Clearing the phase ends start-up. The state goes to Measurement, and the first entry of
        /// ChannelActionsList gets SendStartSweep and dispatches it. For Mobius and FPI the data
        /// filter is then fetched again and its thread started. Setting true only moves the state
        /// to Startup.
        /// </summary>
        public bool InitializationPhase
        {
            get { return initializationPhase; }
            set
            {
                initializationPhase = value;
                if (!value)
                {
                    SystemState = MTEnum.SystemStateEnum.Measurement;
                    ActionCollectionInstance.ChannelActionsList[0].ActiveAppActionObj.ActionFlag.SetOn(ActionBitField.Flag.SendStartSweep);
                    ActionCollectionInstance.ChannelActionsList[0].ActiveAppActionObj.SettingChanges();

                    if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    {
                        mobius2 = HamClass.HamFactory.GetDifClass().GetDataFilter();
                        if (mobius2 != null)
                        {
                            mobius2.StartThread();
                        }
                    }

                }
                else
                {
                    SystemState = MTEnum.SystemStateEnum.Startup;
                }
            }
        }
        /// <summary>
        /// Start-up order: marks the state controller started, starts the scheduler, hooks DSP wait
        /// requests, then runs the power-on self test.
        /// </summary>
        public void StartSystem()
        {
            StateController.IsSystemStart = true;
            SysScheduler.Start();
            HamClass.DspWaitForPC += HamClass_DspWaitForPC;
            ((SelfTest)Diagnostics.SelfTest).Perform(MTEnum.SelfTestType.PowerOn);
        }

        /// <summary>
        /// Re-raises the hardware layer's wait request with this object as sender.
        /// </summary>
        void HamClass_DspWaitForPC(object sender, EventArgs e)
        {
            if (DspWaitForPC != null)
            {
                DspWaitForPC(this, new EventArgs());
            }
        }

        void SystemControl_DspWaitForPC(object sender, EventArgs e)
        {
            if (DspWaitForPC != null)
            {
                DspWaitForPC(this, new EventArgs());
            }
        }

        public event EventHandler DspWaitForPC;

        /// <summary>
        /// Sets the front-panel lockout and reports it. A request to unlock while GPIB is remote
        /// keeps the panel locked. Both remote-state events are raised on every call. Example:
        /// gpibInRemote true and disable false leaves frontPanelLockedOut true.
        /// </summary>
        public void DisableFrontPanel(bool disable)
        {
            if (disable == false && gpibInRemote == true)
            {
                frontPanelLockedOut = true;
            }
            else
            {
                frontPanelLockedOut = disable;
            }
            if (RemoteStateChangeEvent != null)
            {
                RemoteStateChangeEvent(this, new OneParamEventArg<bool>(frontPanelLockedOut));
            }
            if (GpibRemoteStateChangeEvent != null)
            {
                GpibRemoteStateChangeEvent(this, new OneParamEventArg<bool>(gpibInRemote));
            }

        }

        public bool FrontPanelLockedOut
        {
            get { return frontPanelLockedOut; }
            internal set { frontPanelLockedOut = value; }
        }
        /// <summary>
        /// Only a change has an effect. The front panel follows the change unless GPIB remote is on
        /// or the system is in a cal state; then only the flag changes.
        /// </summary>
        public bool InRemote
        {
            get { return inRemote; }
            set
            {
                if (inRemote != value)
                {
                    inRemote = value;
                    if (gpibInRemote == false && !InAnyCalState())
                    {
                        DisableFrontPanel(value);
                    }
                }
            }
        }

        /// <summary>
        /// Mechanical, receiver and receiver power calibration and frequency blanking count as cal
        /// states. AdjustIF counts only when the IF cal is manual.
        /// </summary>
        private bool InAnyCalState()
        {
            bool stateflag = false;
            switch (SystemState)
            {
                case MTEnum.SystemStateEnum.MechanicalCalibration:
                case MTEnum.SystemStateEnum.FrequencyBlanking:
                case MTEnum.SystemStateEnum.ReceiverCalibration:
                case MTEnum.SystemStateEnum.RcvrPowerCalibration:
                    stateflag = true;
                    break;
                case MTEnum.SystemStateEnum.AdjustIF:
                    if (Diagnostics.HardwareCal.IFCal.CalType == ObneTec.MTEnum.IFCalType.Manual)
                    {
                        stateflag = true;
                    }
                    break;
                default:
                    stateflag = false;
                    break;
            }
            return stateflag;
        }

        /// <summary>
        /// Only a change has an effect, and a change always drives the front-panel lockout.
        /// </summary>
        public bool GpibInRemote
        {
            get { return gpibInRemote; }
            set
            {
                if (gpibInRemote != value)
                {
                    gpibInRemote = value;
                    DisableFrontPanel(value);
                }
            }
        }

        /// <summary>
        /// Queues SendLimitResult on the system action class when one is set.
        /// </summary>
        public void SendLimitTestResult()
        {
            if (ActionClass != null) //!!! note locals do not have action class //ok
            {
                ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendLimitResult);
                ActionClass.SettingChanges();
            }
        }

        public void SerializeSystem()
        {
        }

        /// <summary>
        /// False only while a hardware cal is in progress; true when there is no diagnostics
        /// object.
        /// </summary>
        public bool QueryDSPAllow
        {
            get
            {
                if (this.Diagnostics != null)
                {
                    if (this.Diagnostics.HardwareCal.CalInProgress)
                    {
                        return false; // dont allow querying during cal!
                    }
                    return true;
                }
                return true;
            }
        }

        public bool IsNiDeviceCtrl
        {
            get { return isNIDeviceCtrl; }
            set { isNIDeviceCtrl = value; }
        }

        public IExternalSrcCollection ExternalSrcs
        {
            get { return externalSources; }
            internal set { externalSources = value; }
        }

        public IInternalSrcCollection InternalSrcs
        {
            get { return internalSources; }
            internal set { internalSources = value; }
        }

        /// <summary>
        /// While an automatic IF cal runs and channel work is queued for the DSP, this tells the
        /// user, aborts the cal and waits for it, then flags setting changes.
        /// </summary>
        internal void CheckForAutomaticIFCalAndAbort()
        {
            if (SystemState == MTEnum.SystemStateEnum.AdjustIF && Diagnostics.HardwareCal.IFCal.CalType == MTEnum.IFCalType.Automatic && AnyChannelActionOn())
            {
                InformClientOfDisplayMessage("Automatic IFCal in progress, please wait....Aborting", MTEnum.DisplayInfoType.Error);
                ((IFCal)Diagnostics.HardwareCal.IFCal).AbortAutoIFCalAndWait();
                ActionClass.SettingChanges();
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// False during initialization, while changing IF, during a hardware cal or in the middle
        /// of a query. During a hardware cal the getter also calls CheckForAutomaticIFCalAndAbort,
        /// so reading it can abort an automatic IF cal.
        /// </summary>
        public bool AllowSendingChannelInfoToDSP
        {
            get
            {
                bool result = true;
                // if InitializationPhase, the setting of all hardware/softwareare ignored as they are part of the 
                // powerup sequence and defaulted before then. Besides, there is no channel to get setting from!! :) 
                if (InitializationPhase || SystemState == MTEnum.SystemStateEnum.ChangingIF)
                {
                    result = false;
                }
                if (Diagnostics.HardwareCal.CalInProgress)
                {
                    result = false;
                    CheckForAutomaticIFCalAndAbort();
                }
                if (InMiddleOfQuery)
                {
                    result = false;
                }
                return result;
            }
        }

        /// <summary>
        /// Prefixes the channel name unless the channel is None, and raises SystemMessageEvent
        /// directly, without the suppression and busy checks of the two-argument overload.
        /// </summary>
        internal void InformClientOfDisplayMessage(MTEnum.ChannelEnum chan, string msg, MTEnum.DisplayInfoType type)
        {
            string final = msg;
            if (chan != MTEnum.ChannelEnum.None)
            {
                final = chan.ToString() + ": " + msg;
            }
            if (SystemMessageEvent != null)
            {
                SystemMessageEvent(this, new TwoParamEventArgs<MTEnum.DisplayInfoType, string>(type, final));
            }
        }

        public bool SuppressStatusMessage
        {
            get { return suppressStatusMsg; }
            set { suppressStatusMsg = value; }
        }
        internal bool InSendingSystemStatusMsg
        {
            get { return inSendingSystemStatus; }
            set
            {
                inSendingSystemStatus = value;
            }
        }

        public bool DoNotSendGCSystemMsg
        {
            get { return doNotSendGCSystemMsg; }
            set { doNotSendGCSystemMsg = value; }
        }

        /// <summary>
        /// Drops the message when messages are suppressed or another message is being sent.
        /// Otherwise it raises SystemMessageEvent with inSendingSystemStatus set, which also makes
        /// ForceCommit wait, and clears the flag in finally. Handler exceptions are only logged.
        /// </summary>
        internal void InformClientOfDisplayMessage(string msg, MTEnum.DisplayInfoType type)
        {
            if (!SuppressStatusMessage && !InSendingSystemStatusMsg)
            {
                if (SystemMessageEvent != null)
                {
                    try
                    {
                        inSendingSystemStatus = true;
                        SystemMessageEvent(this, new TwoParamEventArgs<MTEnum.DisplayInfoType, string>(type, msg));
                    }
                    catch (Exception e)
                    {
                        MtELWrapper.WriteErrorToEventLog("Exception occurs in InformClientOfDisplayMsg.", e);
                    }
                    finally
                    {
                        inSendingSystemStatus = false;
                    }
                }
            }
        }

        /// <summary>
        /// With wait set, it spins with no time limit until the current send ends, then goes
        /// through the normal checks.
        /// </summary>
        internal void InformClientOfDisplayMessage(string msg, MTEnum.DisplayInfoType type, bool wait)
        {
            if (wait)
            {
                while (inSendingSystemStatus)
                {
                    Thread.Sleep(0);
                }
                InformClientOfDisplayMessage(msg, type);
            }
            else
            {
                InformClientOfDisplayMessage(msg, type);
            }
        }

        public bool TouchScreenEnable
        {
            get { return touchScreenEnable; }
            set
            {
                try
                {
                    touchScreenEnable = value;
                }
                catch (Exception ec)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in trying to set touchscreen.", ec);
                }
                finally
                {
                    if (TouchScreenEnableChangedEvent != null)
                    {
                        TouchScreenEnableChangedEvent(this,
                            new OneParamEventArg<bool>(touchScreenEnable));
                    }
                }
            }
        }

        public IPresetSetup PresetSetting
        {
            get { return presetSetting; }
            internal set { presetSetting = value; }
        }
        public IPowerOnSetup PowerOnSetting
        {
            get { return powerOnSetting; }
            internal set { powerOnSetting = value; }
        }

        /// <summary>
        /// Raises PresetStateChangeEvent with Complete when set true and Unknown when set false.
        /// </summary>
        public bool ResetCompleteFlag
        {
            get { return resetComplete; }
            internal set
            {
                resetComplete = value;
                MTEnum.PresetStateEnum preset = MTEnum.PresetStateEnum.Unknown;
                if (resetComplete == true)
                {
                    preset = MTEnum.PresetStateEnum.Complete;
                }
                if (PresetStateChangeEvent != null)
                {
                    PresetStateChangeEvent(this,
                        new OneParamEventArg<MTEnum.PresetStateEnum>(preset));
                }
            }
        }

        bool isExitingApp;
        /// <summary>
        /// Raises ExitApplicationRequest with null event arguments.
        /// </summary>
        public void ExitApplication()
        {
            if (ExitApplicationRequest != null)
            {
                ExitApplicationRequest(this, null);
            }
        }

        /// <summary>
        /// Both single-channel save methods call the setup-and-cal routine, so both write the cal
        /// files too.
        /// </summary>
        internal void SaveSingleChannelSetupAndCal(string pathName, MTEnum.ChannelEnum chanNum)
        {
            SerializeAndCreateZipSetupAndCalForSingleChannel(chanNum, SystemPath.SerializationPath, pathName);
        }

        internal void SaveSingleChannelSetup(string pathName, MTEnum.ChannelEnum chanNum)
        {
            SerializeAndCreateZipSetupAndCalForSingleChannel(chanNum, SystemPath.SerializationPath, pathName);
        }

        public void SaveAllChannelSetupAndCal(string pathName)
        {
            SerializeAndCreateZipSetupAndCalForAllChannels(false, SystemPath.SerializationPath, pathName);
        }

        /// <summary>
        /// Like SaveAllChannelSetupAndCal, this writes the full setup-and-cal zip.
        /// </summary>
        public void SaveAllChannelSetup(string pathName)
        {
            SerializeAndCreateZipSetupAndCalForAllChannels(false, SystemPath.SerializationPath, pathName);
        }

        /// <summary>
        /// Marks an all-channel recall, deserializes front panel and cal, and clears inRecallState
        /// whatever happens. Unlike the other recalls, it raises no recall event and does not
        /// change the menu.
        /// </summary>
        internal void RecallLastSetup()
        {
            try
            {
                SetInRecallStateTrue(MTEnum.RecallType.AllChannels);
                string workingPath = SystemPath.SerializationPath;
                // Last setup is read from the zip CreateLastSetupZipFiles writes.
                string zipFilePathName = IntMTConstants.LastSetupFilePath;
                SerializerDeserializerFilesHandler.DeserializeAllChannelsFrontPanelAndCalSetup(workingPath, zipFilePathName, false, this);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                inRecallState = false;
            }
        }

        /// <summary>
        /// Recalls one channel's front-panel setup. Of the VNASystemExceptions, only
        /// RecallSetupFailed and FileNotFound propagate; other codes are swallowed. The finally
        /// block clears inRecallState, returns to MainMenu and raises RecallRequestedEventHandle
        /// with the channel.
        /// </summary>
        internal void RecallSingleChannelSetup(MTEnum.ChannelEnum chanNum, string pathName)
        {
            try
            {
                SetInRecallStateTrue(MTEnum.RecallType.SingleChannel);
                SerializerDeserializerFilesHandler.DeserializeSingleChannelFrontPanelSetup(SystemPath.SerializationPath, pathName,
                    ChannelCollection[(int)chanNum], this);
            }
            catch (VNASystemException e)
            {
                if (e.ErrorCode == VNAException.ExceptionEnum.RecallSetupFailed ||
                    e.ErrorCode == VNAException.ExceptionEnum.FileNotFound)
                {
                    throw e;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                inRecallState = false;
                ChangeActiveMenu("MainMenu");
                if (RecallRequestedEventHandle != null)
                {
                    RecallRequestedEventHandle(this, new OneParamEventArg<MTEnum.ChannelEnum>(chanNum));
                }
            }
        }

        /// <summary>
        /// Same flow as RecallSingleChannelSetup, but the deserializer also restores the channel's
        /// cal.
        /// </summary>
        internal void RecallSingleChannelSetupAndCal(MTEnum.ChannelEnum chanNum, string pathName)
        {
            try
            {
                SetInRecallStateTrue(MTEnum.RecallType.SingleChannel);
                SerializerDeserializerFilesHandler.DeserializeSingleChannelFrontPanelAndCalSetup(SystemPath.SerializationPath, pathName,
                    ChannelCollection[(int)chanNum], this);
            }
            catch (VNASystemException e)
            {
                if (e.ErrorCode == VNAException.ExceptionEnum.RecallSetupFailed ||
                    e.ErrorCode == VNAException.ExceptionEnum.FileNotFound)
                {
                    throw e;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                inRecallState = false;
                ChangeActiveMenu("MainMenu");
                if (RecallRequestedEventHandle != null)
                {
                    RecallRequestedEventHandle(this, new OneParamEventArg<MTEnum.ChannelEnum>(chanNum));
                }
            }
        }

        /// <summary>
        /// Loads power cal data into the DSP config of the channel named by the system action
        /// class's start function. The config is cast to the Krakatoa DSP config type.
        /// </summary>
        public void UpdateDspConfigVariables()
        {
            Mobius_USB_Interface_Krakatoa.DspConfig dspConfig = (Mobius_USB_Interface_Krakatoa.DspConfig)HamClass.DspChannelCollection.GetChannel(
                (int)ActionClass.StartFunction.DSPChannel).Config;
            dspConfig.LoadPowerCalData();
        }

        /// <summary>
        /// After a successful all-channel recall, the result is also saved as the last setup; the
        /// recall event carries channel None.
        /// </summary>
        public void RecallAllChannelSetupAndCal(string pathName)
        {
            try
            {
                SetInRecallStateTrue(MTEnum.RecallType.AllChannels);
                SerializerDeserializerFilesHandler.DeserializeAllChannelsFrontPanelAndCalSetup(SystemPath.SerializationPath, pathName, false, this);
                CreateLastSetupZipFiles(false);
            }
            catch (VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                inRecallState = false;
                ChangeActiveMenu("MainMenu");
                if (RecallRequestedEventHandle != null)
                {
                    RecallRequestedEventHandle(this, new OneParamEventArg<MTEnum.ChannelEnum>(MTEnum.ChannelEnum.None));
                }
            }
        }

        /// <summary>
        /// Setup-only counterpart of RecallAllChannelSetupAndCal, with the same last-setup save and
        /// event.
        /// </summary>
        public void RecallAllChannelSetup(string pathName)
        {
            try
            {
                SetInRecallStateTrue(MTEnum.RecallType.AllChannels);
                SerializerDeserializerFilesHandler.DeserializeAllChannelsFrontPanelSetup(SystemPath.SerializationPath, pathName, false, this);
                CreateLastSetupZipFiles(false);
            }
            catch (VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                inRecallState = false;
                ChangeActiveMenu("MainMenu");
                if (RecallRequestedEventHandle != null)
                {
                    RecallRequestedEventHandle(this, new OneParamEventArg<MTEnum.ChannelEnum>(MTEnum.ChannelEnum.None));
                }
            }
        }

        public IFactoryCal FactoryCal
        {
            get { return factoryCal; }
            internal set { factoryCal = value; }
        }

        public IGpibData gpibData
        {
            get { return gpibdata; }
            internal set { gpibdata = value; }
        }

        /// <summary>
        /// The setter raises TenMHzReferenceConnectedEvent. The parser's 10 MHz change events
        /// arrive through this setter.
        /// </summary>
        public MTEnum.TenMHzReference TenMHzRefConnection
        {
            get { return tenMhzRefConnection; }
            internal set
            {
                tenMhzRefConnection = value;
                if (TenMHzReferenceConnectedEvent != null)
                {
                    TenMHzReferenceConnectedEvent(this, new OneParamEventArg<MTEnum.TenMHzReference>(tenMhzRefConnection));
                }
            }
        }

        /// <summary>
        /// Mobius and FPI only: stores the reference and flags DSPSetTenMHzReference on channel 1's
        /// action class. Other models do nothing. Any failure is rethrown as a GeneralException
        /// VNASystemException.
        /// </summary>
        public void SetTenMHzReference(MTEnum.TenMHzReference type)
        {
            try
            {
                if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                {
                    TenMHzRefConnection = type;
                    Ch1Action.ActionFlag.SetOn(ActionBitField.Flag.DSPSetTenMHzReference);
                    Ch1Action.SettingChanges();
                }
            }
            catch (Exception)
            {
                throw new VNASystemException(VNAException.ExceptionEnum.GeneralException,
                    "Exception caught when trying to setTenMHzReference.", "Exception occurs.");
            }
        }

        public MTEnum.HundredMHzReference HundredMHzRefConnection
        {
            get { return hundredMhzRefConnection; }
            internal set
            {
                hundredMhzRefConnection = value;
                if (HundredMHzReferenceConnectedEvent != null)
                {
                    HundredMHzReferenceConnectedEvent(this, new OneParamEventArg<MTEnum.HundredMHzReference>(hundredMhzRefConnection));
                }
            }
        }

        /// <summary>
        /// FPI only; here the flag goes to the system action class rather than channel 1's.
        /// </summary>
        public void SetHundredMHzReference(MTEnum.HundredMHzReference type)
        {
            try
            {
                if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.FPI)
                {
                    HundredMHzRefConnection = type;
                    ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSetHundredMHzReference);
                    ActionClass.SettingChanges();
                }
            }
            catch (Exception)
            {
                throw new VNASystemException(VNAException.ExceptionEnum.GeneralException,
                    "Exception caught when trying to setHundredMHzReference.", "Exception occurs.");
            }
        }

        public bool IsExitingApp
        {
            get { return isExitingApp; }
            internal set { isExitingApp = true; }
        }

        /// <summary>
        /// Pass for GPIB addresses 1 to 31; for example 0 and 32 both fail.
        /// </summary>
        internal MTEnum.SuccessFailStatus ValidatePassThruAddress()
        {
            // return true for success. no error returned
            MTEnum.SuccessFailStatus status = MTEnum.SuccessFailStatus.Pass;
            if (gpibData.GpibAddress < 1 ||
                gpibData.GpibAddress > 31)
            {
                status = MTEnum.SuccessFailStatus.Fail;
            }
            return status;
        }

        /// <summary>
        /// Reads a GPIB pass-through response through DSP channel 1. It fails in simulation, for a
        /// bad address and during a hardware cal. On success the returned buffer becomes the
        /// response string, one character per entry, up to the first zero or 10000 entries.
        /// </summary>
        public MTEnum.SuccessFailStatus PassThruRead(uint size)
        {
            MTEnum.SuccessFailStatus status = MTEnum.SuccessFailStatus.Fail;
            IDspChannel stoppedDsp = null;
            try
            {
                status = ValidatePassThruAddress();
                if (status == MTEnum.SuccessFailStatus.Pass)
                {
                    if (IsSimulationMode)
                    {
                        return MTEnum.SuccessFailStatus.Fail;
                    }
                    else
                    {
                        if (QueryDSPAllow)
                        {
                            gpibdata.ResponseString = "";
                            IDspChannelCollection dspChanelCollection = HamClass.DspChannelCollection;
                            IDspChannel dsp = dspChanelCollection.GetChannel(1);
                            // The sweep is stopped before the pass-through transfer and restarted
                            // afterward in both the success and the failure branch. An exception
                            // in between is logged, the sweep is restarted and Fail is returned.
                            dsp.Execute.Stop(DspConst.STOP_FUNCTION.VNA_SWEPT_STOP_IMMEDIATE);
                            // Remembered so the catch can restart the sweep. It is cleared just
                            // before the normal restart, so the sweep is not started twice.
                            stoppedDsp = dsp;
                            DspConst.PASS_THROUGH_CONFIG tr = new DspConst.PASS_THROUGH_CONFIG();
                            tr.attr = new DspConst.PASS_THROUGH_ATTRIBUTES();
                            tr.attr.GPIB_addr = (uint)gpibdata.GpibAddress;
                            tr.ascii_data = new uint[NIOS_READ_TIMEOUT_TD_OPTION];
                            DspConst.STATUS_TYPE nStatus = dsp.Query.GetPassThroughMode(DspConst.PASS_THROUGH_ENUM.READ_REQUEST,
                                ref tr, size);
                            if (nStatus == DspConst.STATUS_TYPE.STAT_PASS_THROUGH_SUCCESSFUL)
                            {

                                status = MTEnum.SuccessFailStatus.Pass;
                                string response = "";
                                // Example: a buffer holding 0x4F, 0x4B, 0 gives the response OK.
                                for (int i = 0; i < NIOS_READ_TIMEOUT_TD_OPTION; i++)
                                {
                                    char c = (char)tr.ascii_data[i];
                                    if (c == '\0')
                                        break;
                                    response += c.ToString();
                                }
                                gpibdata.ResponseString = response;
                            }
                            else if (nStatus == DspConst.STATUS_TYPE.STAT_PASS_THROUGH_FAILED)
                            {
                                status = MTEnum.SuccessFailStatus.Fail;
                            }
                            stoppedDsp = null;
                            dsp.Execute.Start(DspConst.START_FUNCTION.VNA_SWEPT_START_IMMEDIATE);
                        }
                        else
                        {
                            status = MTEnum.SuccessFailStatus.Fail;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in PassThruRead.", e);
                status = MTEnum.SuccessFailStatus.Fail;
                if (stoppedDsp != null)
                {
                    try
                    {
                        stoppedDsp.Execute.Start(DspConst.START_FUNCTION.VNA_SWEPT_START_IMMEDIATE);
                    }
                    catch (Exception ex)
                    {
                        MtELWrapper.WriteErrorToEventLog("Exception caught restarting sweep in PassThruRead.", ex);
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Writes gpibData.CommandString through DSP channel 1. Each character code goes into the
        /// buffer, a zero follows, and the character count is sent as the size. A command of 10000
        /// or more characters throws on the buffer write; the catch restarts the sweep and returns
        /// Fail. Example: *IDN? fills entries 0 to 4, puts zero at entry 5 and sends size 5.
        /// </summary>
        public MTEnum.SuccessFailStatus PassThruWrite()
        {
            MTEnum.SuccessFailStatus status = MTEnum.SuccessFailStatus.Fail;
            IDspChannel stoppedDsp = null;
            try
            {
                status = ValidatePassThruAddress();
                if (status == MTEnum.SuccessFailStatus.Pass)
                {
                    if (IsSimulationMode)
                    {
                        return MTEnum.SuccessFailStatus.Fail;
                    }
                    else
                    {
                        if (QueryDSPAllow)
                        {
                            IDspChannelCollection dspChanelCollection = HamClass.DspChannelCollection;
                            IDspChannel dsp = dspChanelCollection.GetChannel(1);
                            dsp.Execute.Stop(DspConst.STOP_FUNCTION.VNA_SWEPT_STOP_IMMEDIATE);
                            stoppedDsp = dsp;
                            DspConst.PASS_THROUGH_CONFIG tr = new DspConst.PASS_THROUGH_CONFIG();
                            tr.attr = new DspConst.PASS_THROUGH_ATTRIBUTES();
                            tr.attr.GPIB_addr = (uint)gpibData.GpibAddress;
                            tr.ascii_data = new uint[NIOS_READ_TIMEOUT_TD_OPTION];
                            int i = 0;
                            {
                                for (i = 0; i < gpibData.CommandString.Length; i++)
                                {
                                    tr.ascii_data[i] = gpibData.CommandString[i];
                                }
                                tr.ascii_data[i] = (uint)'\0';
                            }
                            DspConst.STATUS_TYPE nStatus = dsp.Query.GetPassThroughMode(DspConst.PASS_THROUGH_ENUM.WRITE_REQUEST,
                                ref tr, (uint)i);
                            if (nStatus == DspConst.STATUS_TYPE.STAT_PASS_THROUGH_SUCCESSFUL)
                            {
                                status = MTEnum.SuccessFailStatus.Pass;
                            }
                            else if (nStatus == DspConst.STATUS_TYPE.STAT_PASS_THROUGH_FAILED)
                            {
                                status = MTEnum.SuccessFailStatus.Fail;
                            }
                            stoppedDsp = null;
                            dsp.Execute.Start(DspConst.START_FUNCTION.VNA_SWEPT_START_IMMEDIATE);
                        }
                        else
                        {
                            status = MTEnum.SuccessFailStatus.Fail;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in PassThruWrite.", e);
                status = MTEnum.SuccessFailStatus.Fail;
                if (stoppedDsp != null)
                {
                    try
                    {
                        stoppedDsp.Execute.Start(DspConst.START_FUNCTION.VNA_SWEPT_START_IMMEDIATE);
                    }
                    catch (Exception ex)
                    {
                        MtELWrapper.WriteErrorToEventLog("Exception caught restarting sweep in PassThruWrite.", ex);
                    }
                }
            }
            return status;
        }

        public event EventHandler<OneParamEventArg<bool>> RfRetraceChangedEvent;
        /// <summary>
        /// Only a change flags DSPSystemMeasConfig and calls SettingChanges; RfRetraceChangedEvent
        /// fires on every assignment. SetToDefault writes the field directly, so it raises nothing.
        /// </summary>
        public bool RfRetrace
        {
            get { return rfRetrace; }
            set
            {
                try
                {
                    if (value != rfRetrace)
                    {
                        rfRetrace = value;
                        ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSystemMeasConfig);
                        ActionClass.SettingChanges();
                    }
                }
                catch (Exception ec)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in RFRetrace.", ec);
                }
                finally
                {
                    if (RfRetraceChangedEvent != null)
                    {
                        RfRetraceChangedEvent(this, new OneParamEventArg<bool>(rfRetrace));
                    }
                }
            }
        }
        /// <summary>
        /// Action class of channel 1's transmission/reflection application. The NIOS requests and
        /// the 10 MHz reference are queued on it.
        /// </summary>
        private IIActionClass Ch1Action
        {
            get
            {
                return ((ApplicationBase)SysCtrl.ChannelCollection[(int)MTEnum.ChannelEnum.Channel1]
                        .TransmisionReflection).AppActionClass;
            }
        }

        /// <summary>
        /// First half of a temperature read for Mobius and FPI. It marks the data filter's status
        /// Pending, sets the TemperatureRead query bit and queues DSPGetNIOSQuery on channel 1. In
        /// simulation it does nothing.
        /// </summary>
        public void ReadTemperaturInCelcius()
        {
            if (SysCtrl.IsSimulationMode)
            {
                return;
            }
            if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
            {
                if (mobius2 != null)
                {
                    mobius2.TemperatureReadStatus = MTEnum.NIOSQueryStatus.Pending;
                }
                niosQueryBit.SetOn(ObneTec.Utilities.UShortBitFieldClass.Flag.TemperatureRead);
                Ch1Action.ActionFlag.SetOn(ActionBitField.Flag.DSPGetNIOSQuery);
                Ch1Action.SettingChanges();
            }
        }

        /// <summary>
        /// Second half. While TemperatureReadStatus is Pending it polls every millisecond for up to
        /// 1000 ms, then returns LastReadTemperature, even after a timeout. An Unknown status
        /// throws. Simulation, other models and a missing data filter return 0. Called without a
        /// prior request, it reads whatever status was left from before.
        /// </summary>
        public float GetLastReadTemperatureInCelcius()
        {
            MTEnum.NIOSQueryStatus status = ObneTec.MTEnum.NIOSQueryStatus.Passed;
            float temp = 0.0f;
            if (SysCtrl.IsSimulationMode)
            {
                temp = 0.0f;
            }
            else if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
            {
                try
                {
                    m_stopwatch.Reset();
                    m_stopwatch.Start();
                    if (mobius2 != null)
                    {
                        status = mobius2.TemperatureReadStatus;
                        if (status == MTEnum.NIOSQueryStatus.Unknown) //should never happen
                        {
                            throw new VNAArgumentException(VNAException.ExceptionEnum.ParameterNotAllowed,
                            "Need to read flag before accessing it.", "Not Available");
                        }
                        while (status == MTEnum.NIOSQueryStatus.Pending &&
                            NIOS_READ_TIMEOUT > m_stopwatch.ElapsedMilliseconds)
                        {
                            status = mobius2.TemperatureReadStatus;
                            if (status == MTEnum.NIOSQueryStatus.Pending)
                                System.Threading.Thread.Sleep(1);
                        }
                        temp = mobius2.LastReadTemperature;
                    }
                }
                catch (Exception ec)
                {
                    m_stopwatch.Stop();
                    throw ec; //pass the exception
                }
                m_stopwatch.Stop();
                return temp;
            }
            return temp;
        }

        /// <summary>
        /// Same as ReadTemperaturInCelcius but for the trigger-ready flag, queued with GetNIOSQuery
        /// instead of DSPGetNIOSQuery.
        /// </summary>
        public void ReadTriggerReadyFlag()
        {
            if (SysCtrl.IsSimulationMode)
            {
                return;
            }
            if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
            {
                if (mobius2 != null)
                {
                    mobius2.ReadyForTriggerReadStatus = MTEnum.NIOSQueryStatus.Pending;
                }
                niosQueryBit.SetOn(ObneTec.Utilities.UShortBitFieldClass.Flag.ReadyForTrigger);
                Ch1Action.ActionFlag.SetOn(ActionBitField.Flag.GetNIOSQuery);
                Ch1Action.SettingChanges();
            }
        }
        /// <summary>
        /// Polls ReadyForTriggerReadStatus the same way. Simulation returns true; other models
        /// return false.
        /// </summary>
        public bool GetLastReadTriggerReady()
        {
            MTEnum.NIOSQueryStatus status = ObneTec.MTEnum.NIOSQueryStatus.Passed;
            bool ready = false;
            if (SysCtrl.IsSimulationMode)
            {
                ready = true;
            }
            else if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
            {
                try
                {
                    m_stopwatch.Reset();
                    m_stopwatch.Start();
                    if (mobius2 != null)
                    {
                        status = mobius2.ReadyForTriggerReadStatus;
                        if (status == MTEnum.NIOSQueryStatus.Unknown) //should never happen
                        {
                            throw new VNAArgumentException(VNAException.ExceptionEnum.ParameterNotAllowed,
                            "Need to read flag before accessing it.", "Not Available");
                        }
                        while (status == MTEnum.NIOSQueryStatus.Pending &&
                            NIOS_READ_TIMEOUT > m_stopwatch.ElapsedMilliseconds)
                        {
                            status = mobius2.ReadyForTriggerReadStatus;
                            if (status == MTEnum.NIOSQueryStatus.Pending)
                                System.Threading.Thread.Sleep(1);
                        }
                        ready = mobius2.LastReadyForTrigger;
                    }
                }
                catch (Exception ec)
                {
                    m_stopwatch.Stop();
                    throw ec; //pass the exception
                }
                m_stopwatch.Stop();
                return ready;
            }
            return ready;
        }
        /// <summary>
        /// Returns the accumulated Mobius lock bits and clears them, so each bit is reported once.
        /// </summary>
        public ushort ReadAndClearVesuviusLockErrorBits()
        {
            ushort mask = vesuviusLockErrorBit.Mask;
            vesuviusLockErrorBit.ClearField();
            return mask;
        }

        public uint ReadAndClearKrakatoaLockErrorBits()
        {
            uint mask = krakatoaLockErrorBit.Mask;
            krakatoaLockErrorBit.ClearField();
            return mask;
        }
        /// <summary>
        /// The string is encoded first, so a malformed serial throws VNAArgumentException to the
        /// caller before anything is stored. It is then stored and DSPSendSerialNumber is flagged.
        /// Other errors are only logged.
        /// </summary>
        public void WriteSerialNumber(string serialNum)
        {
            try
            {
                lastSendSerialNum = ConvertSerialStringToUint(serialNum);
                Configuration.SerialNum = serialNum;
                ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendSerialNumber);
                ActionClass.SettingChanges();
            }
            catch (VNAArgumentException ec)
            {
                throw ec;
            }
            catch (Exception ec)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in WriteSerialNumber.", ec);
            }
        }

        /// <summary>
        /// Single-file firmware path, set by the two-argument UpdateFirmware overload.
        /// </summary>
        internal string NiosFPGAFirmwarePathname
        {
            get { return niosFPGAFirmwarepathName; }
            set { niosFPGAFirmwarepathName = value; }
        }
        string niosFPGAFirmwarepathName = "";
        internal List<string> FirmwareUpdateFiles
        {
            get { return firmwareUpdateFiles; }
            set { firmwareUpdateFiles = value; }
        }
        /// <summary>
        /// For Mobius and FPI, queues a three-file firmware update when all three files exist.
        /// Otherwise the InvalidFileName it throws is caught and only logged, so the caller sees no
        /// error. The data filter's status is set Pending for GetLastUpdateFirmwareStatus to wait
        /// on.
        /// </summary>
        public void UpdateFirmware(string firmwarePath, string fpgaPath, string optionPath, ObneTec.MTEnum.FirmwareType type)
        {
            if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
            {
                try
                {
                    if (File.Exists(firmwarePath) &&
                    File.Exists(fpgaPath) &&
                    File.Exists(optionPath))
                    {
                        if (mobius2 != null)
                        {
                            mobius2.FirmwareUpgradeStatus = MTEnum.UpdateFirmwareStatus.Pending;
                        }
                        firmwareUpdateFiles.Clear();
                        
                        firmwareUpdateFiles.Add(firmwarePath);
                        firmwareUpdateFiles.Add(fpgaPath);
                        firmwareUpdateFiles.Add(optionPath);

                        FirmwareType = type;
                        ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPUpdateFirmware);
                        ActionClass.SettingChanges();
                    }
                    else
                    {
                        throw new VNASystemException(VNAException.ExceptionEnum.InvalidFileName,
                        "File does not exist.", "Invalid File.");
                    }
                }
                catch (Exception ec)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in UpdateNIOSFirmware.", ec);
                }
            }
        }
        /// <summary>
        /// Single-file variant: stores the path in NiosFPGAFirmwarePathname instead of the list.
        /// </summary>
        public void UpdateFirmware(string pathname, ObneTec.MTEnum.FirmwareType type)
        {
            if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
            {
                try
                {
                    if (File.Exists(pathname))
                    {
                        if (mobius2 != null)
                        {
                            mobius2.FirmwareUpgradeStatus = MTEnum.UpdateFirmwareStatus.Pending;
                        }
                        NiosFPGAFirmwarePathname = pathname;
                        FirmwareType = type;
                        ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPUpdateFirmware);
                        ActionClass.SettingChanges();
                    }
                    else
                    {
                        throw new VNASystemException(VNAException.ExceptionEnum.InvalidFileName,
                        "File does not exist.", "Invalid File.");
                    }
                }
                catch (Exception ec)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in UpdateNIOSFirmware.", ec);
                }
            }
        }

        /// <summary>
        /// Waits in 20 ms steps, with no time limit, until the data filter's firmware status leaves
        /// Pending. Simulation sleeps 1200 ms and returns Passed. Other models and a missing data
        /// filter return Passed at once.
        /// </summary>
        public MTEnum.UpdateFirmwareStatus GetLastUpdateFirmwareStatus()
        {
            MTEnum.UpdateFirmwareStatus status = ObneTec.MTEnum.UpdateFirmwareStatus.Passed;
            if (IsSimulationMode)
            {
                System.Threading.Thread.Sleep(1200);
                return MTEnum.UpdateFirmwareStatus.Passed;
            }
            else if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
            {
                if (mobius2 != null)
                {
                    status = mobius2.FirmwareUpgradeStatus;
                    while (status == MTEnum.UpdateFirmwareStatus.Pending) // more waiting
                    {
                        System.Threading.Thread.Sleep(20);
                        status = mobius2.FirmwareUpgradeStatus;
                    }
                    return status;
                }
            }
            return status;
        }

        /// <summary>
        /// Packs a serial string of at least 9 characters into 32 bits. The first character's code
        /// is shifted left 25, characters 1–2 parsed as a number are shifted 20, characters 3–4
        /// shifted 14, and characters 5–8 are added unshifted. Characters past the ninth are
        /// ignored, and out-of-range or non-numeric fields throw. Example: K01020003 gives
        /// 2516582400 + 1048576 + 32768 + 3 = 2517663747.
        /// </summary>
        private uint ConvertSerialStringToUint(string val)
        {
            // val is a string of 9 max. characters. :): if(H)(AAA)(BB)(CCCC)
            // check format appropriate values

            uint num = 0;
            try
            {
                if (val.Length < 9)
                {
                    throw new VNAArgumentException(VNAException.ExceptionEnum.SaveSetupFailed,
                          "Minimum of 9 characters needed.",
                          "Bad parameter.");
                }
                List<string> parts = new List<string>();
                parts.Add(val.Substring(0, 1));
                parts.Add(val.Substring(1, 2));
                parts.Add(val.Substring(3, 2));
                parts.Add(val.Substring(5, 4));
                uint part1 = Convert.ToUInt32(parts[0][0]) << 25;
                if (parts[0][0] > (Math.Pow(2, 7)))
                {
                    throw new VNAArgumentException(VNAException.ExceptionEnum.SaveSetupFailed,
                        "prefix larger than max allows.", "Bad parameter.");
                }
                uint part2 = 0;
                part2 = uint.Parse(parts[1], NumberStyles.Any, CultureInfo.InvariantCulture);
                if (part2 > (Math.Pow(2, 5)))
                {
                    throw new VNAArgumentException(VNAException.ExceptionEnum.SaveSetupFailed,
                        "Year larger than max allows.", "Bad parameter.");
                }
                part2 = part2 << 20;
                uint part3 = 0;
                part3 = uint.Parse(parts[2], NumberStyles.Any, CultureInfo.InvariantCulture);
                if (part3 > (Math.Pow(2, 6)))
                {
                    throw new VNAArgumentException(VNAException.ExceptionEnum.SaveSetupFailed,
                        "Week larger than max allows.", "Bad parameter.");
                }
                part3 = part3 << 14;
                uint part4 = 0;
                part4 = uint.Parse(parts[3], NumberStyles.Any, CultureInfo.InvariantCulture);
                if (part4 > (Math.Pow(2, 14)))
                {
                    throw new VNAArgumentException(VNAException.ExceptionEnum.SaveSetupFailed,
                        "unit larger than max allows.", "Bad parameter.");
                }


                num = part1 + part2 + part3 + part4;
            }
            catch (Exception ec)
            {
                throw ec;
            }
            return num;
        }

        /// <summary>
        /// Unpacks what ConvertSerialStringToUint packs: the top 7 bits as a character, bits 20–24
        /// and then bits 14–19 as two digits each, and the low 14 bits as four digits. Example:
        /// 2517663747 gives K, 01, 02 and 0003, so K01020003 again. Simulation returns NA.
        /// </summary>
        private string ConvertUintSerialNumToString(uint num)
        {
            string val = "";
            if (IsSimulationMode == true)
            {
                val = "NA";
                return val;
            }
            try
            {
                uint part1, part2, part3, part4;

                part4 = num & 0x3FFF;
                part3 = (num & 0x1F00000) >> 20;
                part2 = (num & 0xFC000) >> 14;
                part1 = (num & 0xfe000000) >> 25;
                char c1 = Convert.ToChar(part1);
                string temp4 = part4.ToString("0000");
                string temp3 = part3.ToString("00");
                string temp2 = part2.ToString("00");
                val = c1.ToString() + temp3 + temp2 + temp4;
            }
            catch (Exception ec)
            {
                throw ec;
            }
            return val;
        }

        /// <summary>
        /// Method to set the system control serial number from the DSP.
        /// This serial number pertains to the instrument serial number and not
        /// the port extension kit serial numbers.
        /// done from a single DSP read.
        /// </summary>
        /// <param name="num"></param>
        public void SetSystemControlSerialNumber(uint num,uint slotNum)
        {
            // Acts only for Mobius and FPI, and only when the number changed. A conversion failure
            // stores Not Set. Identifier is rebuilt in either case as SerialNum/Slot:
            // <serial>/<slot>.
            if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius || m_NIVNAModel == MTEnum.NIVNAModel.FPI)
            {
                if (num != serialNum)
                {
                    serialNum = num;
                    try
                    {
                        this.Configuration.SerialNum = ConvertUintSerialNumToString(num);
                    }
                    catch (Exception)
                    {
                        this.Configuration.SerialNum = "Not Set";
                    }
                    finally
                    {
                        Identifier = "SerialNum/Slot: " + this.Configuration.SerialNum + "/" + slotNum.ToString();
                    }
                }
            }
        }

        public void ClearServiceLog()
        {
            MtELWrapper.ClearServiceLog();
        }

        /// <summary>
        /// Pauses the service log while counting the error-type entries of the MiddleTier view,
        /// then resumes it.
        /// </summary>
        public uint GetErrorCountFromServiceLog()
        {
            int errors = 0;
            AC_EventLog.ManagedServiceLog msl = AC_EventLog.ManagedServiceLog.GetInstance();

            msl.SuspendLog();

            AC_EventLog.ManagedLogView elog = AC_EventLog.ManagedServiceLog.GetInstance().OrderManagedServiceLog("MiddleTier");
            foreach (AC_EventLog.ManagedLogEntry entry in elog.Entries)
            {
                if (entry.EntryType == System.Diagnostics.EventLogEntryType.Error)
                {
                    errors++;
                }
            }
            msl.RestoreLog();
            return (uint)errors;
        }

        /// <summary>
        /// Creates or overwrites the file. It writes a header of time, model, version and serial
        /// number, then one timestamped line for every entry of the MiddleTier view, whatever its
        /// type. No Errors appears only when the view is empty.
        /// </summary>
        public void SaveServiceLogToFile(string path)
        {
            string finalMesg = "\n.";
            finalMesg.ToCharArray();
            string finalString = "";
            bool errorsFound = false;

            AC_EventLog.ManagedLogView elog = AC_EventLog.ManagedServiceLog.GetInstance().OrderManagedServiceLog("MiddleTier");

            string lastWriteTime = System.DateTime.Now.ToString("G");
            string fileName = path;
            FileStream fileSt = null;
            StreamWriter file = null;
            AC_EventLog.ManagedServiceLog msl = AC_EventLog.ManagedServiceLog.GetInstance();

            // open file
            fileSt = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            // The log is paused while it is copied, once the file is open: a refused name leaves it running.
            msl.SuspendLog();
            if (fileSt != null)
            {
                file = new StreamWriter(fileSt, System.Text.Encoding.ASCII);
                if (file != null)
                {
                    // write header
                    file.WriteLine(lastWriteTime);
                    file.WriteLine("MODEL: " + this.Configuration.ModelType.ToString());
                    file.WriteLine("SOFTWARE VER: " + this.Configuration.VersionNumber + "  SER NUM: " + this.Configuration.SerialNum);
                    file.WriteLine();
                    errorsFound = false;
                    foreach (AC_EventLog.ManagedLogEntry entry in elog.Entries)
                    {
                        DateTime dt = entry.TimeWritten;
                        finalString = (dt.ToString("G") + "  ");
                        //this writes the error to fle
                        file.WriteLine(finalString + entry.Message);
                        errorsFound = true;
                    }
                    if (!errorsFound)
                    {
                        file.WriteLine("No Errors");
                    }
                    file.Close();
                    file.Dispose();
                }
                fileSt.Close();
                fileSt.Dispose();
            }
            msl.RestoreLog();
        }

        /// <summary>
        /// Read from the hardware cal object of the model; null for other models.
        /// </summary>
        public ObneTec.ITimeStamp FirstUseTimeStamp
        {
            get
            {
                if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius)
                    return ((VesuviusCal)this.Diagnostics.HardwareCal.VesuviusCal).FirstUseTimeStamp;
                else if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    return ((KrakatoaCal)this.Diagnostics.HardwareCal.KrakatoaCal).FirstUseTimeStamp;
                return null;
            }
        }

        internal ObneTec.ITimeStamp FirstUseTimeStampToSet
        {
            get
            {
                if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius)
                    return ((VesuviusCal)this.Diagnostics.HardwareCal.VesuviusCal).FirstUseTimeStampToSet;
                else if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
                    return ((KrakatoaCal)this.Diagnostics.HardwareCal.KrakatoaCal).FirstUseTimeStampToSet;
                return null;
            }
        }

        /// <summary>
        /// Stores the time stamp in the hardware cal object of the model and flags
        /// DspSetGetFirstUseTimeStamp on channel 1. Other models throw.
        /// </summary>
        public void SetFirstUseTimeStamp(ObneTec.ITimeStamp tS)
        {
            if (m_NIVNAModel == MTEnum.NIVNAModel.Mobius)
            {
                ((VesuviusCal)this.Diagnostics.HardwareCal.VesuviusCal).SetFirstUseTimeStamp(tS);
                Ch1Action.ActionFlag.SetOn(ActionBitField.Flag.DspSetGetFirstUseTimeStamp);
            }
            else if (m_NIVNAModel == MTEnum.NIVNAModel.FPI)
            {
                ((KrakatoaCal)this.Diagnostics.HardwareCal.KrakatoaCal).SetFirstUseTimeStamp(tS);
                Ch1Action.ActionFlag.SetOn(ActionBitField.Flag.DspSetGetFirstUseTimeStamp);
            }
            else
                throw new System.Exception("The method or operation is not implemented.");

        }

        /// <summary>
        /// Returns a new empty time stamp; the overload below builds one from the stamp it is
        /// given.
        /// </summary>
        public ObneTec.ITimeStamp GetTimeStampStruct()
        {
            ObneTec.ITimeStamp timestamp = new TimeStamp();
            return timestamp;
        }

        public ObneTec.ITimeStamp GetTimeStampStruct(ObneTec.ITimeStamp st)
        {
            ObneTec.ITimeStamp timestampst = new TimeStamp(st);
            return timestampst;
        }
        #endregion
    }
}
