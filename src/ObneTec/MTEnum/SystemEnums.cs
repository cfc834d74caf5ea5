namespace ObneTec.MTEnum
{
    #region System state, options, applications and setups

    /// <summary>The action needed bits values.</summary>
    public enum ActionNeededBits
    {
        /// <summary>CalChanged.</summary>
        CalChanged
    }

    /// <summary>The app config type values.</summary>
    public enum AppConfigType
    {
        /// <summary>STANDARD, the configuration an application starts in (the field's default).</summary>
        STANDARD,
        /// <summary>Standard.</summary>
        Standard = STANDARD,
        /// <summary>PortConfig, the configuration preset selects.</summary>
        PortConfig = STANDARD,
        /// <summary>BB.</summary>
        BB,
        /// <summary>BBmm.</summary>
        BBmm,
        /// <summary>BmmWave.</summary>
        BmmWave,
        /// <summary>Broadband.</summary>
        Broadband,
        /// <summary>EXTERNAL_A_INPUT.</summary>
        EXTERNAL_A_INPUT,
        /// <summary>FixedFrequencyWizard.</summary>
        FixedFrequencyWizard,
        /// <summary>Frequency.</summary>
        Frequency,
        /// <summary>HarmonicPower.</summary>
        HarmonicPower,
        /// <summary>HighPower.</summary>
        HighPower,
        /// <summary>ImpedanceStandTrans.</summary>
        ImpedanceStandTrans,
        /// <summary>IQDODIS.</summary>
        IQDODIS,
        /// <summary>MMWAVE.</summary>
        MMWAVE,
        /// <summary>ModularBroadband.</summary>
        ModularBroadband,
        /// <summary>Multiple.</summary>
        Multiple,
        /// <summary>MULTIPLE_SOURCE.</summary>
        MULTIPLE_SOURCE,
        /// <summary>MultipleSource.</summary>
        MultipleSource,
        /// <summary>MultipleSrcConfig.</summary>
        MultipleSrcConfig,
        /// <summary>Normal.</summary>
        Normal,
        /// <summary>NormalPower.</summary>
        NormalPower,
        /// <summary>Offset.</summary>
        Offset,
        /// <summary>OneTestPort.</summary>
        OneTestPort,
        /// <summary>PanoramaConfig.</summary>
        PanoramaConfig,
        /// <summary>Power.</summary>
        Power,
        /// <summary>RecevierDeltaToA.</summary>
        RecevierDeltaToA,
        /// <summary>S_IMD.</summary>
        S_IMD,
        /// <summary>S_MIXER.</summary>
        S_MIXER,
        /// <summary>S_PARAMS.</summary>
        S_PARAMS,
        /// <summary>SweepMode.</summary>
        SweepMode,
        /// <summary>TransAndRefl.</summary>
        TransAndRefl,
        /// <summary>Unknown.</summary>
        Unknown,
        /// <summary>VNA_Multiple_Src.</summary>
        VNA_Multiple_Src,
        /// <summary>TransmissionOnly, the configuration troubleshooting switches to (the standard one, the only one allowed there).</summary>
        TransmissionOnly = STANDARD,
        /// <summary>NormalTestSetConfig, the name the cal merge reads for the configuration an application starts in.</summary>
        NormalTestSetConfig = STANDARD,
        /// <summary>S2PConfig, the receiver configuration a cal records on the models (ThreePortModel, FivePortModel): the one an application starts in.</summary>
        S2PConfig = STANDARD
    }

    /// <summary>The application values.</summary>
    public enum ApplicationEnum
    {
        /// <summary>TransmissionReflection.</summary>
        TransmissionReflection,
        /// <summary>TRANSMISSION_REFLECTION.</summary>
        TRANSMISSION_REFLECTION = TransmissionReflection,
        /// <summary>TransmissonReflection.</summary>
        TransmissonReflection = TransmissionReflection,
        /// <summary>TRANSMISSION, the key of the transmission/reflection post-processing set.</summary>
        TRANSMISSION = TransmissionReflection,
        /// <summary>VNA_SParam, the S-parameter application (same as TransmissionReflection).</summary>
        VNA_SParam = TransmissionReflection,
        /// <summary>Transmission, the application preset selects.</summary>
        Transmission = TransmissionReflection,
        /// <summary>ReflTransm, the application troubleshooting switches to.</summary>
        ReflTransm = TransmissionReflection,
        /// <summary>SParameter, the application the trace processing order is built for.</summary>
        SParameter = TransmissionReflection,
        /// <summary>Standard, the application the marker tables are kept for.</summary>
        Standard = TransmissionReflection,
        /// <summary>Actual.</summary>
        Actual,
        /// <summary>Attenuator.</summary>
        Attenuator,
        /// <summary>BOTH_APPS.</summary>
        BOTH_APPS,
        /// <summary>ChannelParameter.</summary>
        ChannelParameter,
        /// <summary>ExternalSCR.</summary>
        ExternalSCR,
        /// <summary>GainCompression.</summary>
        GainCompression,
        /// <summary>GROUP_DELAY.</summary>
        GROUP_DELAY,
        /// <summary>Harmonic.</summary>
        Harmonic,
        /// <summary>HARMONIC.</summary>
        HARMONIC,
        /// <summary>HARMONICS.</summary>
        HARMONICS,
        /// <summary>IMD.</summary>
        IMD,
        /// <summary>IMDApplication.</summary>
        IMDApplication,
        /// <summary>InternalSCR.</summary>
        InternalSCR,
        /// <summary>InValid.</summary>
        InValid,
        /// <summary>kGainCompression.</summary>
        kGainCompression,
        /// <summary>Mixer.</summary>
        Mixer,
        /// <summary>MtDotNet.</summary>
        MtDotNet,
        /// <summary>Network.</summary>
        Network,
        /// <summary>NETWORK_ANALYZER.</summary>
        NETWORK_ANALYZER,
        /// <summary>NIVNA.</summary>
        NIVNA,
        /// <summary>NoiseFigure.</summary>
        NoiseFigure,
        /// <summary>Public.</summary>
        Public,
        /// <summary>SPARAMETER.</summary>
        SPARAMETER,
        /// <summary>System.</summary>
        System,
        /// <summary>THIRD_ORDER_MODULATION.</summary>
        THIRD_ORDER_MODULATION,
        /// <summary>transmission.</summary>
        transmission,
        /// <summary>Unknown.</summary>
        Unknown,
        /// <summary>VallaTix.</summary>
        VallaTix,
        /// <summary>VNA.</summary>
        VNA,
        /// <summary>kHarmonicMeasurement, the harmonic measurement, as the trace data file header names it (the application HarmonicApp sets).</summary>
        kHarmonicMeasurement = Harmonic,
        /// <summary>kIntermodulationMeasurement, the intermodulation measurement, as the trace data file header names it (the application IMDApp sets).</summary>
        kIntermodulationMeasurement = IMD,
        /// <summary>kTransmissionReflection, the transmission/reflection measurement, as the trace data file header names it.</summary>
        kTransmissionReflection = TransmissionReflection
    }

    /// <summary>The preset setup values.</summary>
    public enum PresetSetupEnum
    {
        /// <summary>All.</summary>
        All,
        /// <summary>Default.</summary>
        Default,
        /// <summary>DefaultSetup.</summary>
        DefaultSetup,
        /// <summary>LastUsedSetup.</summary>
        LastUsedSetup,
        /// <summary>S_PARAMETER.</summary>
        S_PARAMETER,
        /// <summary>Standard.</summary>
        Standard,
        /// <summary>USER.</summary>
        USER,
        /// <summary>UserSavedSetup.</summary>
        UserSavedSetup
    }

    /// <summary>The preset state values.</summary>
    public enum PresetStateEnum
    {
        /// <summary>Complete.</summary>
        Complete,
        /// <summary>Unknown.</summary>
        Unknown
    }

    /// <summary>The query status values.</summary>
    public enum QueryStatus
    {
        /// <summary>Error.</summary>
        Error,
        /// <summary>NotFoundStatus.</summary>
        NotFoundStatus,
        /// <summary>NotInstalled.</summary>
        NotInstalled,
        /// <summary>OkStatus.</summary>
        OkStatus,
        /// <summary>PotInvalidStatus.</summary>
        PotInvalidStatus,
        /// <summary>Success.</summary>
        Success,
        /// <summary>Unknown.</summary>
        Unknown
    }

    /// <summary>The recall type values.</summary>
    public enum RecallType
    {
        /// <summary>AllChannels.</summary>
        AllChannels,
        /// <summary>SingleChannel.</summary>
        SingleChannel
    }

    /// <summary>The remote language sel values.</summary>
    public enum RemoteLanguageSel
    {
        /// <summary>SCPI.</summary>
        SCPI
    }

    /// <summary>The success fail status values.</summary>
    public enum SuccessFailStatus
    {
        /// <summary>Fail.</summary>
        Fail,
        /// <summary>Pass.</summary>
        Pass
    }

    /// <summary>The system option bit mask values.</summary>
    public enum SystemOptionBitMask
    {
        /// <summary>FastDiskMeas.</summary>
        FastDiskMeas,
        /// <summary>None.</summary>
        None
    }

    /// <summary>The system option values.</summary>
    public enum SystemOptionEnum
    {
        /// <summary>FirstOptionEnum.</summary>
        FirstOptionEnum,
        /// <summary>RackMount_001.</summary>
        RackMount_001,
        /// <summary>TimeDomain_002.</summary>
        TimeDomain_002,
        /// <summary>AdditionalSata_004.</summary>
        AdditionalSata_004,
        /// <summary>ReceiverOffset_007.</summary>
        ReceiverOffset_007,
        /// <summary>DirectAccessLoops_051.</summary>
        DirectAccessLoops_051,
        /// <summary>ActiveMeasurementSuite_061.</summary>
        ActiveMeasurementSuite_061,
        /// <summary>ActiveMeasurementSuite_062.</summary>
        ActiveMeasurementSuite_062,
        /// <summary>LowEndFrequencyExtenstion_070.</summary>
        LowEndFrequencyExtenstion_070,
        /// <summary>ModularBB_080.</summary>
        ModularBB_080,
        /// <summary>MaxOptionEnum.</summary>
        MaxOptionEnum
    }

    /// <summary>The system state values.</summary>
    public enum SystemStateEnum
    {
        /// <summary>ABORTING_CAL.</summary>
        ABORTING_CAL,
        /// <summary>Active.</summary>
        Active,
        /// <summary>AdjustIF.</summary>
        AdjustIF,
        /// <summary>AutomaticIFCalInProgress.</summary>
        AutomaticIFCalInProgress,
        /// <summary>Autoscaling.</summary>
        Autoscaling,
        /// <summary>Cal100MHz.</summary>
        Cal100MHz,
        /// <summary>CalculateCoefficients.</summary>
        CalculateCoefficients,
        /// <summary>CalibratePowerSensors.</summary>
        CalibratePowerSensors,
        /// <summary>Calibrating.</summary>
        Calibrating,
        /// <summary>CalState.</summary>
        CalState,
        /// <summary>ChangingIF.</summary>
        ChangingIF,
        /// <summary>Error.</summary>
        Error,
        /// <summary>FactoryCalState.</summary>
        FactoryCalState,
        /// <summary>FactoryRcvrCal.</summary>
        FactoryRcvrCal,
        /// <summary>FactoryResponseRecip.</summary>
        FactoryResponseRecip,
        /// <summary>FrequencyBlanking.</summary>
        FrequencyBlanking,
        /// <summary>FrequencyListCalInProgress.</summary>
        FrequencyListCalInProgress,
        /// <summary>HardwareCalibration.</summary>
        HardwareCalibration,
        /// <summary>IF_ALIGNING.</summary>
        IF_ALIGNING,
        /// <summary>IFABORTING.</summary>
        IFABORTING,
        /// <summary>IFCalState.</summary>
        IFCalState,
        /// <summary>IFNormalization.</summary>
        IFNormalization,
        /// <summary>Incomplete.</summary>
        Incomplete,
        /// <summary>InteractiveCalculateCoefficients.</summary>
        InteractiveCalculateCoefficients,
        /// <summary>InternalIFCal.</summary>
        InternalIFCal,
        /// <summary>MainAppInProcess.</summary>
        MainAppInProcess,
        /// <summary>MANUAL_CAL.</summary>
        MANUAL_CAL,
        /// <summary>MANUAL_CALIBRATION.</summary>
        MANUAL_CALIBRATION,
        /// <summary>Measurement.</summary>
        Measurement,
        /// <summary>MechanicalCalibration.</summary>
        MechanicalCalibration,
        /// <summary>OFFLINE.</summary>
        OFFLINE,
        /// <summary>ONLINE.</summary>
        ONLINE,
        /// <summary>PowerCalInProgress.</summary>
        PowerCalInProgress,
        /// <summary>PowerOnSelfTest.</summary>
        PowerOnSelfTest,
        /// <summary>PresetState.</summary>
        PresetState,
        /// <summary>RcvrPowerCalibration.</summary>
        RcvrPowerCalibration,
        /// <summary>ReadBackEdgeOccurred.</summary>
        ReadBackEdgeOccurred,
        /// <summary>ReceiverCalibration.</summary>
        ReceiverCalibration,
        /// <summary>Shutdown.</summary>
        Shutdown,
        /// <summary>SHUTTING_DOWN.</summary>
        SHUTTING_DOWN,
        /// <summary>Startup.</summary>
        Startup,
        /// <summary>SWEEPING.</summary>
        SWEEPING,
        /// <summary>SweepState.</summary>
        SweepState,
        /// <summary>SyncState.</summary>
        SyncState,
        /// <summary>SystemStatePreCal.</summary>
        SystemStatePreCal,
        /// <summary>Troubleshooting.</summary>
        Troubleshooting,
        /// <summary>TwoPortCalState.</summary>
        TwoPortCalState,
        /// <summary>UserSelfTest.</summary>
        UserSelfTest,
        /// <summary>The measurement state under another name.</summary>
        MEAS = Measurement,
        /// <summary>The measurement state under another name.</summary>
        Normal = Measurement,
        /// <summary>The measurement state under another name.</summary>
        NormalMeasurement = Measurement,
        /// <summary>The measurement state under another name.</summary>
        Running = Measurement,
        /// <summary>The measurement state as the factory receiver cal's entry and exit name it.</summary>
        Standby = Measurement,
        /// <summary>Idle, the state the system measures in between other activities (the cals return to it).</summary>
        Idle = Measurement,
        /// <summary>The idle state under another name.</summary>
        IDLE = Idle,
        /// <summary>The idle state under another name.</summary>
        IdleState = Idle,
        /// <summary>The troubleshooting state under another name.</summary>
        TROUBLE_SHOOT = Troubleshooting,
        /// <summary>The troubleshooting state under another name.</summary>
        TROUBLE_SHOOTING = Troubleshooting,
        /// <summary>The troubleshooting state under another name.</summary>
        TROUBLESHOOTING = Troubleshooting,
        /// <summary>The troubleshooting state under another name.</summary>
        TroubleShooting = Troubleshooting,
        /// <summary>The user self-test state under another name.</summary>
        USER_SELF_TEST = UserSelfTest,
        /// <summary>The user self-test state under another name.</summary>
        SelfTest = UserSelfTest,
        /// <summary>The power-on self-test state under another name.</summary>
        PWR_UP_SELF_TEST = PowerOnSelfTest,
        /// <summary>The user hardware-cal state (HardwareCal.Perform) as the start-function check reads it.</summary>
        USER_CAL = CalculateCoefficients,
        /// <summary>The user hardware-cal state (USER_CAL) as BaseHardwareCal.AbortCal reads it.</summary>
        IN_CAL_HP = CalculateCoefficients,
        /// <summary>The IF-aligning state (IF_ALIGNING) as BaseHardwareCal.AbortCal reads it.</summary>
        IN_CAL_ECAL_NOT_READY = IF_ALIGNING,
        /// <summary>The troubleshooting state (TROUBLE_SHOOT) as BaseHardwareCal.AbortCal reads it.</summary>
        IN_AMBIENT_CAL = Troubleshooting
    }

    /// <summary>The user notification message values.</summary>
    public enum UserNotificationMessage
    {
    }

    #endregion
}
