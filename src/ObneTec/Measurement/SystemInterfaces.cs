using System;
using System.Drawing;
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.Sweep;

namespace ObneTec
{
    /// <summary>The system control interface.</summary>
    public interface ISystemControl
    {
        /// <summary>Recall state.</summary>
        void RecallState(string FileName);

        /// <summary>Save state.</summary>
        void SaveState(string FileName);

        /// <summary>Any channel action and local action on.</summary>
        bool AnyChannelActionAndLocalActionOn();

        /// <summary>Gets the cal kit access.</summary>
        ObneTec.PostProcessing.Calibration.ICalKitAccessPoint CalKitAccess { get; }

        /// <summary>Gets the channel collection.</summary>
        IChannelCollection ChannelCollection { get; }

        /// <summary>Starts the scheduler: the system begins to sweep.</summary>
        void StartSystem();

        /// <summary>Gets the characterization.</summary>
        ObneTec.Utilities.ICharacterization Characterization { get; }

        /// <summary>Gets or sets the color config.</summary>
        ISystemColorConfig ColorConfig { get; set; }

        /// <summary>Gets or sets the configuration.</summary>
        ISystemConfiguration Configuration { get; set; }

        /// <summary>Gets the diagnostics.</summary>
        IDiagnostics Diagnostics { get; }

        /// <summary>Disable front panel.</summary>
        void DisableFrontPanel(bool disable);

        /// <summary>Gets or sets the do not send gc system msg.</summary>
        bool DoNotSendGCSystemMsg { get; set; }

        /// <summary>Gets the external srcs.</summary>
        IExternalSrcCollection ExternalSrcs { get; }

        /// <summary>Gets the factory cal.</summary>
        IFactoryCal FactoryCal { get; }

        /// <summary>Gets or sets the freq disp mode.</summary>
        FreqMode FreqDispMode { get; set; }

        /// <summary>Gets or sets the gpib in remote.</summary>
        bool GpibInRemote { get; set; }

        /// <summary>Gets or sets the hold setup.</summary>
        IHoldConfiguration HoldSetup { get; set; }

        /// <summary>Gets the hundred m hz ref connection.</summary>
        HundredMHzReference HundredMHzRefConnection { get; }

        /// <summary>Gets or sets the identifier.</summary>
        string Identifier { get; set; }

        /// <summary>Gets or sets the in recall state.</summary>
        bool InRecallState { get; set; }

        /// <summary>Gets or sets the include optional header for data file.</summary>
        bool IncludeOptionalHeaderForDataFile { get; set; }

        /// <summary>Gets the initial turnon time.</summary>
        DateTime InitialTurnonTime { get; }

        /// <summary>Gets or sets the initialization phase.</summary>
        bool InitializationPhase { get; set; }

        /// <summary>Gets the internal srcs.</summary>
        IInternalSrcCollection InternalSrcs { get; }

        /// <summary>Gets or sets the is blank frequency.</summary>
        bool IsBlankFrequency { get; set; }

        /// <summary>Gets or sets the is display frequency label.</summary>
        bool IsDisplayFrequencyLabel { get; set; }

        /// <summary>Gets the is exiting app.</summary>
        bool IsExitingApp { get; }

        /// <summary>Gets or sets the is gaining.</summary>
        bool IsGaining { get; set; }

        /// <summary>Gets or sets the is ifbw enhancer.</summary>
        bool IsIFBWEnhancer { get; set; }

        /// <summary>Gets the is in troubleshooting state.</summary>
        bool IsInTroubleshootingState { get; }

        /// <summary>Gets or sets the is ni device ctrl.</summary>
        bool IsNiDeviceCtrl { get; set; }

        /// <summary>Gets or sets the is preset pending.</summary>
        bool IsPresetPending { get; set; }

        /// <summary>Gets the is simulation mode.</summary>
        bool IsSimulationMode { get; }

        /// <summary>Gets the key.</summary>
        string Key { get; }

        /// <summary>Gets the marker controller.</summary>
        IMarkerController MarkerController { get; }

        /// <summary>Gets the nivna model.</summary>
        NIVNAModel NIVNAModel { get; }

        /// <summary>Raised on on setting change.</summary>
        event EventHandler OnSettingChange;

        /// <summary>Gets the power meter control.</summary>
        IPowerMeter PowerMeterControl { get; }

        /// <summary>Preset.</summary>
        void Preset();

        /// <summary>Gets the preset setting.</summary>
        IPresetSetup PresetSetting { get; }

        /// <summary>Gets the query dsp allow.</summary>
        bool QueryDSPAllow { get; }

        /// <summary>Send limit test result.</summary>
        void SendLimitTestResult();

        /// <summary>Serialize single channel.</summary>
        void SerializeSingleChannel(ChannelEnum num);

        /// <summary>Serialize system.</summary>
        void SerializeSystem();

        /// <summary>Gets or sets the sparam conv mode.</summary>
        ConvMode SparamConvMode { get; set; }

        /// <summary>Gets or sets the sweeping port.</summary>
        PortNumberEnum SweepingPort { get; set; }

        /// <summary>Gets or sets the system limit controller.</summary>
        ISystemLimitController SystemLimitController { get; set; }

        /// <summary>Gets the system lock.</summary>
        object SystemLock { get; }

        /// <summary>Gets the system path.</summary>
        ISystemPath SystemPath { get; }

        /// <summary>Gets or sets the system port collection.</summary>
        ISystemPortCollection SystemPortCollection { get; set; }

        /// <summary>Gets the system state.</summary>
        SystemStateEnum SystemState { get; }

        /// <summary>Gets the ten m hz ref connection.</summary>
        TenMHzReference TenMHzRefConnection { get; }

        /// <summary>Gets or sets the touch screen enable.</summary>
        bool TouchScreenEnable { get; set; }

        /// <summary>Gets or sets the trigger.</summary>
        ITrigger Trigger { get; set; }

        /// <summary>Gets the gpib data.</summary>
        IGpibData gpibData { get; }

        /// <summary>Gets the renrotix model.</summary>
        RENROTIXModel RENROTIXModel { get; }

        /// <summary>Gets or sets the suppress status message.</summary>
        bool SuppressStatusMessage { get; set; }

        /// <summary>Save all channel setup and cal.</summary>
        void SaveAllChannelSetupAndCal(string pathName);

        /// <summary>Save all channel setup.</summary>
        void SaveAllChannelSetup(string pathName);

        /// <summary>Recall all channel setup and cal.</summary>
        void RecallAllChannelSetupAndCal(string pathName);

        /// <summary>Recall all channel setup.</summary>
        void RecallAllChannelSetup(string pathName);

        /// <summary>Gets the elapsed seconds.</summary>
        ulong ElapsedSeconds { get; }

        /// <summary>Gets the last turnon time.</summary>
        DateTime LastTurnonTime { get; }

        /// <summary>Gets the first use time stamp.</summary>
        ITimeStamp FirstUseTimeStamp { get; }

        /// <summary>Set first use time stamp.</summary>
        void SetFirstUseTimeStamp(ITimeStamp tS);

        /// <summary>Gets or sets the network setup.</summary>
        INetworkConfiguration NetworkSetup { get; set; }

        /// <summary>Gets or sets the usb setup.</summary>
        IUSBConfiguration USBSetup { get; set; }

        /// <summary>Clear service log.</summary>
        void ClearServiceLog();

        /// <summary>Get error count from service log.</summary>
        uint GetErrorCountFromServiceLog();

        /// <summary>Save service log to file.</summary>
        void SaveServiceLogToFile(string path);

        /// <summary>Read temperatur in celcius.</summary>
        void ReadTemperaturInCelcius();

        /// <summary>Get last read temperature in celcius.</summary>
        float GetLastReadTemperatureInCelcius();

        /// <summary>Write serial number.</summary>
        void WriteSerialNumber(string serialNum);

        /// <summary>Update firmware.</summary>
        void UpdateFirmware(string pathname, FirmwareType type);

        /// <summary>Get last update firmware status.</summary>
        UpdateFirmwareStatus GetLastUpdateFirmwareStatus();

        /// <summary>Gets the front panel locked out.</summary>
        bool FrontPanelLockedOut { get; }

        /// <summary>Set td option key.</summary>
        bool SetTDOptionKey(string key);

        /// <summary>Get last read td option enabled.</summary>
        bool GetLastReadTDOptionEnabled();

        /// <summary>Sets the 10 MHz reference connection and sends it to the instrument.</summary>
        void SetTenMHzReference(TenMHzReference type);

        /// <summary>Sets the 100 MHz reference connection and sends it to the instrument.</summary>
        void SetHundredMHzReference(HundredMHzReference type);
    }

    /// <summary>The system path interface.</summary>
    public interface ISystemPath
    {
        /// <summary>Gets the autocal path.</summary>
        string AutocalPath { get; }

        /// <summary>Gets the default data.</summary>
        string DefaultData { get; }

        /// <summary>Gets the serialization path.</summary>
        string SerializationPath { get; }

        /// <summary>Gets the temp path.</summary>
        string TempPath { get; }
    }

    /// <summary>The system color config interface.</summary>
    public interface ISystemColorConfig
    {
        /// <summary>Gets or sets the background invert.</summary>
        System.Drawing.Color BackgroundInvert { get; set; }

        /// <summary>Gets or sets the background normal.</summary>
        System.Drawing.Color BackgroundNormal { get; set; }

        /// <summary>Gets or sets the gc indicator invert.</summary>
        System.Drawing.Color GCIndicatorInvert { get; set; }

        /// <summary>Gets or sets the gc indicator normal.</summary>
        System.Drawing.Color GCIndicatorNormal { get; set; }

        /// <summary>Gets or sets the graticule main invert.</summary>
        System.Drawing.Color GraticuleMainInvert { get; set; }

        /// <summary>Gets or sets the graticule main normal.</summary>
        System.Drawing.Color GraticuleMainNormal { get; set; }

        /// <summary>Gets or sets the graticule sub invert.</summary>
        System.Drawing.Color GraticuleSubInvert { get; set; }

        /// <summary>Gets or sets the graticule sub normal.</summary>
        System.Drawing.Color GraticuleSubNormal { get; set; }

        /// <summary>Gets or sets the is invert color.</summary>
        bool IsInvertColor { get; set; }

        /// <summary>Gets or sets the limit line invert.</summary>
        System.Drawing.Color LimitLineInvert { get; set; }

        /// <summary>Gets or sets the limit line normal.</summary>
        System.Drawing.Color LimitLineNormal { get; set; }

        /// <summary>Gets or sets the marker invert.</summary>
        System.Drawing.Color MarkerInvert { get; set; }

        /// <summary>Gets or sets the marker normal.</summary>
        System.Drawing.Color MarkerNormal { get; set; }

        /// <summary>Reset color to default.</summary>
        void ResetColorToDefault();

        /// <summary>Gets or sets the trace colors.</summary>
        ITraceColorCollection TraceColors { get; set; }

        /// <summary>Update limit line color.</summary>
        void updateLimitLineColor(ISystemLimitController limitController);
    }

    /// <summary>The trace color interface.</summary>
    public interface ITraceColor
    {
        /// <summary>Gets or sets the mem trace invert.</summary>
        System.Drawing.Color MemTraceInvert { get; set; }

        /// <summary>Gets or sets the mem trace normal.</summary>
        System.Drawing.Color MemTraceNormal { get; set; }

        /// <summary>Gets or sets the trace invert.</summary>
        System.Drawing.Color TraceInvert { get; set; }

        /// <summary>Gets or sets the trace normal.</summary>
        System.Drawing.Color TraceNormal { get; set; }
    }

    /// <summary>The trace color collection interface.</summary>
    public interface ITraceColorCollection
    {
        /// <summary>Gets or sets the item.</summary>
        ITraceColor this[object key] { get; set; }
    }

    /// <summary>The network configuration interface.</summary>
    public interface INetworkConfiguration
    {
        /// <summary>Gets or sets the instrument ip.</summary>
        string InstrumentIP { get; set; }

        /// <summary>Gets or sets the tcp port.</summary>
        int TcpPort { get; set; }
    }

    /// <summary>The usb configuration interface.</summary>
    public interface IUSBConfiguration
    {
        /// <summary>Gets or sets the serial num.</summary>
        string SerialNum { get; set; }
    }

    /// <summary>The gpib configuration interface.</summary>
    public interface IGPIBConfiguration
    {
    }

    /// <summary>The available options interface.</summary>
    public interface IAvailableOptions
    {
        /// <summary>Gets the active measurement suite_061.</summary>
        bool ActiveMeasurementSuite_061 { get; }

        /// <summary>Gets the active measurement suite_062.</summary>
        bool ActiveMeasurementSuite_062 { get; }

        /// <summary>Gets the modular bb_080.</summary>
        bool ModularBB_080 { get; }

        /// <summary>Gets the receiver offset_007.</summary>
        bool ReceiverOffset_007 { get; }

        /// <summary>Gets the time domain_002.</summary>
        bool TimeDomain_002 { get; }
    }

    /// <summary>The gpib data interface.</summary>
    public interface IGpibData
    {
        /// <summary>Gets or sets the allow discrete fill.</summary>
        bool AllowDiscreteFill { get; set; }

        /// <summary>Gets or sets the command string.</summary>
        string CommandString { get; set; }

        /// <summary>Gets or sets the gpib address.</summary>
        int GpibAddress { get; set; }

        /// <summary>Gets or sets the response string.</summary>
        string ResponseString { get; set; }

        /// <summary>Gets or sets the coeff active.</summary>
        FloatComplex coeffActive { get; set; }

        /// <summary>Gets or sets the gc correctionis ok.</summary>
        bool gcCorrectionisOK { get; set; }

        /// <summary>Gets or sets the is sm6449.</summary>
        bool isSM6449 { get; set; }

        /// <summary>Gets or sets the is spgca.</summary>
        bool isSPGCA { get; set; }
    }

    /// <summary>The preset setup interface.</summary>
    public interface IPresetSetup
    {
        /// <summary>Gets the has saved setup path.</summary>
        bool HasSavedSetupPath { get; }

        /// <summary>Gets or sets the type.</summary>
        PresetSetupEnum Type { get; set; }

        /// <summary>Gets the user saved setup path.</summary>
        string UserSavedSetupPath { get; }
    }

    /// <summary>The power on setup interface.</summary>
    public interface IPowerOnSetup
    {
        /// <summary>Gets the has saved setup path.</summary>
        bool HasSavedSetupPath { get; }

        /// <summary>Gets or sets the type.</summary>
        PowerOnSetupEnum Type { get; set; }

        /// <summary>Gets or sets the user saved setup path.</summary>
        string UserSavedSetupPath { get; set; }
    }

    /// <summary>The system port interface.</summary>
    public interface ISystemPort
    {
        /// <summary>Gets or sets the attenuation.</summary>
        IAttenuation Attenuation { get; set; }
    }

    /// <summary>The system port collection interface.</summary>
    public interface ISystemPortCollection
    {
        /// <summary>Gets or sets the item.</summary>
        ISystemPort this[PortNumberEnum key] { get; set; }
    }

    /// <summary>The port collection interface.</summary>
    public interface IPortCollection
    {
    }

    /// <summary>The utlities interface.</summary>
    public interface IUtlities
    {
    }

    /// <summary>The symmetric encryption cipher interface.</summary>
    public interface ISymmetricEncryptionCipher
    {
    }
}
