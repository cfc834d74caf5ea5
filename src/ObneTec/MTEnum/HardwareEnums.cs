namespace ObneTec.MTEnum
{
    #region Hardware, instrument models and hardware calibrations

    /// <summary>The alcband values.</summary>
    public enum ALCBandEnum
    {
    }

    /// <summary>The alcpartial type values.</summary>
    public enum ALCPartialType
    {
        /// <summary>AlcBoth.</summary>
        AlcBoth,
        /// <summary>AlcFullCal.</summary>
        AlcFullCal,
        /// <summary>AlcOffset.</summary>
        AlcOffset,
        /// <summary>AlcOffSetDetectorCalOnly.</summary>
        AlcOffSetDetectorCalOnly,
        /// <summary>CalibratePower.</summary>
        CalibratePower,
        /// <summary>FPG_CURVE.</summary>
        FPG_CURVE,
        /// <summary>PWR_LVL_ACC.</summary>
        PWR_LVL_ACC,
        /// <summary>Read.</summary>
        Read,
        /// <summary>Restore.</summary>
        Restore,
        /// <summary>SaveTable.</summary>
        SaveTable,
        /// <summary>STEP_PLC_CURVE.</summary>
        STEP_PLC_CURVE,
        /// <summary>VERIFY_ALC_RESULTS.</summary>
        VERIFY_ALC_RESULTS
    }

    /// <summary>The alcsequence type values; a step shares the value of its ALCPartialType.</summary>
    public enum ALCSequenceType
    {
        /// <summary>ALCOff.</summary>
        ALCOff = 12,
        /// <summary>AlcOffset.</summary>
        AlcOffset = ALCPartialType.AlcOffset,
        /// <summary>Both.</summary>
        Both = ALCPartialType.AlcBoth,
        /// <summary>CalALCOffset.</summary>
        CalALCOffset = ALCPartialType.AlcOffSetDetectorCalOnly,
        /// <summary>CalibratePower.</summary>
        CalibratePower = ALCPartialType.CalibratePower,
        /// <summary>ChangePortPowMeterConnect.</summary>
        ChangePortPowMeterConnect = 13,
        /// <summary>GenerateCalTable.</summary>
        GenerateCalTable = ALCPartialType.AlcFullCal,
        /// <summary>PerformSeparator.</summary>
        PerformSeparator = 14,
        /// <summary>Read.</summary>
        Read = ALCPartialType.Read,
        /// <summary>Restore.</summary>
        Restore = ALCPartialType.Restore,
        /// <summary>SaveTable.</summary>
        SaveTable = ALCPartialType.SaveTable,
        /// <summary>SequenceFrozenForCalP1.</summary>
        SequenceFrozenForCalP1 = 15
    }

    /// <summary>The alcwarning info values.</summary>
    public enum ALCWarningInfo
    {
        /// <summary>ALC_CURVE_WARNING.</summary>
        ALC_CURVE_WARNING,
        /// <summary>AlcWarning_GapInPwr.</summary>
        AlcWarning_GapInPwr,
        /// <summary>GAP_IN_CAL.</summary>
        GAP_IN_CAL
    }

    /// <summary>The attenuation steps values.</summary>
    public enum AttenuationSteps
    {
        /// <summary>Step0.</summary>
        Step0 = 0,
        /// <summary>STEPS0.</summary>
        STEPS0 = 0,
        /// <summary>STEPS10.</summary>
        STEPS10 = 1,
        /// <summary>STEPS20.</summary>
        STEPS20 = 2,
        /// <summary>STEPS30.</summary>
        STEPS30 = 3,
        /// <summary>STEPS40.</summary>
        STEPS40 = 4,
        /// <summary>STEPS50.</summary>
        STEPS50 = 5,
        /// <summary>STEPS60.</summary>
        STEPS60 = 6,
        /// <summary>STEPS70.</summary>
        STEPS70 = 7
    }

    /// <summary>The band num values.</summary>
    public enum BandNum
    {
        /// <summary>Band0.</summary>
        Band0 = 0,
        /// <summary>BAND_1.</summary>
        BAND_1 = 0,
        /// <summary>One.</summary>
        One = 0,
        /// <summary>BAND_2.</summary>
        BAND_2 = 1,
        /// <summary>Two.</summary>
        Two = 1,
        /// <summary>Band49.</summary>
        Band49 = 49
    }

    /// <summary>The dsp status type values.</summary>
    public enum DspStatusType
    {
        /// <summary>ALC_COMPRESSION.</summary>
        ALC_COMPRESSION,
        /// <summary>ALC_MIN_ERROR_TOO_LARGE.</summary>
        ALC_MIN_ERROR_TOO_LARGE,
        /// <summary>ALC_PWR_MEAS_OUT_OF_RANGE.</summary>
        ALC_PWR_MEAS_OUT_OF_RANGE,
        /// <summary>ALC_UNDER_COMPRESSION.</summary>
        ALC_UNDER_COMPRESSION,
        /// <summary>ALC_UNSETTLED.</summary>
        ALC_UNSETTLED,
        /// <summary>ALC_VERIFY_TOO_LARGE.</summary>
        ALC_VERIFY_TOO_LARGE,
        /// <summary>DAC_PWR_NOT_PROPORTIONAL.</summary>
        DAC_PWR_NOT_PROPORTIONAL,
        /// <summary>DspWarning_AlcNonMonoLvl.</summary>
        DspWarning_AlcNonMonoLvl,
        /// <summary>DspWarning_AlcVerify.</summary>
        DspWarning_AlcVerify,
        /// <summary>DspWarning_MaxPwrMeasurementUnderSpec.</summary>
        DspWarning_MaxPwrMeasurementUnderSpec,
        /// <summary>DspWarning_MinPwrMeasurementAboveREQPwr.</summary>
        DspWarning_MinPwrMeasurementAboveREQPwr,
        /// <summary>DspWarning_MinPwrMeasurementAboveSpec.</summary>
        DspWarning_MinPwrMeasurementAboveSpec,
        /// <summary>DspWarning_UnsettledMeasurement.</summary>
        DspWarning_UnsettledMeasurement,
        /// <summary>Fail_ALC.</summary>
        Fail_ALC,
        /// <summary>PM_CAL_BAD_POWER_ERROR_ENUM.</summary>
        PM_CAL_BAD_POWER_ERROR_ENUM,
        /// <summary>PM_CAL_UNSETTLED_ERROR_ENUM.</summary>
        PM_CAL_UNSETTLED_ERROR_ENUM,
        /// <summary>SENSQM_CAL_APPROACHING_MAX_ERROR_ENUM.</summary>
        SENSQM_CAL_APPROACHING_MAX_ERROR_ENUM,
        /// <summary>SENSQM_CAL_MAX_DEFAULT_POWER_EXCEED_ERROR_ENUM.</summary>
        SENSQM_CAL_MAX_DEFAULT_POWER_EXCEED_ERROR_ENUM,
        /// <summary>SENSQM_CAL_MIN_DEFAULT_POWER_EXCEED_ERROR_ENUM.</summary>
        SENSQM_CAL_MIN_DEFAULT_POWER_EXCEED_ERROR_ENUM,
        /// <summary>SENSQM_CAL_MIN_POWER_EXCEED_ERROR_ENUM.</summary>
        SENSQM_CAL_MIN_POWER_EXCEED_ERROR_ENUM,
        /// <summary>SENSQM_CAL_UNSETTLED_ERROR_ENUM.</summary>
        SENSQM_CAL_UNSETTLED_ERROR_ENUM,
        /// <summary>SENSQM_CAL_VARIATION_ERROR_ENUM.</summary>
        SENSQM_CAL_VARIATION_ERROR_ENUM,
        /// <summary>SENSQM_CAL_VERIFICATION_ERROR_ENUM.</summary>
        SENSQM_CAL_VERIFICATION_ERROR_ENUM
    }

    /// <summary>The firmware type values.</summary>
    public enum FirmwareType
    {
        /// <summary>NIOS.</summary>
        NIOS
    }

    /// <summary>The freq counter error values.</summary>
    public enum FreqCounterError
    {
        /// <summary>FC_FETCH_DATA_FAIL.</summary>
        FC_FETCH_DATA_FAIL
    }

    /// <summary>The hardware cal band values.</summary>
    public enum HardwareCalBand
    {
        /// <summary>BothBand.</summary>
        BothBand,
        /// <summary>BothBands.</summary>
        BothBands,
        /// <summary>FULL_BAND.</summary>
        FULL_BAND,
        /// <summary>HIGH_BAND.</summary>
        HIGH_BAND,
        /// <summary>HighBand.</summary>
        HighBand,
        /// <summary>LOW_BAND.</summary>
        LOW_BAND,
        /// <summary>LowBand.</summary>
        LowBand
    }

    /// <summary>The hardware cal values.</summary>
    public enum HardwareCalEnum
    {
        /// <summary>ALC.</summary>
        ALC,
        /// <summary>ALC_CAL.</summary>
        ALC_CAL,
        /// <summary>ALC_OFFSET.</summary>
        ALC_OFFSET,
        /// <summary>AlcCal.</summary>
        AlcCal,
        /// <summary>ALCOffset.</summary>
        ALCOffset,
        /// <summary>ALCStandard.</summary>
        ALCStandard,
        /// <summary>AnalogInCal.</summary>
        AnalogInCal,
        /// <summary>BasebandLO.</summary>
        BasebandLO,
        /// <summary>Flat_Test_Port.</summary>
        Flat_Test_Port,
        /// <summary>Flatness.</summary>
        Flatness,
        /// <summary>FlatnessCal.</summary>
        FlatnessCal,
        /// <summary>HundredMHz.</summary>
        HundredMHz,
        /// <summary>IF_POWER_CAL.</summary>
        IF_POWER_CAL,
        /// <summary>IFFilterCal.</summary>
        IFFilterCal,
        /// <summary>IFNormalization.</summary>
        IFNormalization,
        /// <summary>KFactor.</summary>
        KFactor,
        /// <summary>KFactorCal.</summary>
        KFactorCal,
        /// <summary>LinearPowerCal.</summary>
        LinearPowerCal,
        /// <summary>LO.</summary>
        LO,
        /// <summary>LOCal.</summary>
        LOCal,
        /// <summary>MODBB_ALC_CAL.</summary>
        MODBB_ALC_CAL,
        /// <summary>ModularBBAlcCal.</summary>
        ModularBBAlcCal,
        /// <summary>ModularBbLO.</summary>
        ModularBbLO,
        /// <summary>None.</summary>
        None,
        /// <summary>PretuneCal.</summary>
        PretuneCal,
        /// <summary>SelfTest.</summary>
        SelfTest,
        /// <summary>SQMPowerCal.</summary>
        SQMPowerCal,
        /// <summary>TenMhz.</summary>
        TenMhz,
        /// <summary>TimeBase.</summary>
        TimeBase,
        /// <summary>TR_CAL_IF.</summary>
        TR_CAL_IF,
        /// <summary>VCO.</summary>
        VCO,
        /// <summary>VerifyALC.</summary>
        VerifyALC,
        /// <summary>The 10 MHz reference cal (TenMhz, as its loads name it) as the loaded-cal send reads it.</summary>
        TenMHz = TenMhz,
        /// <summary>The ALC cal (AlcCal) as the ALC cal's start names it.</summary>
        ALCCal = AlcCal
    }

    /// <summary>The hardware module type values.</summary>
    public enum HardwareModuleTypeEnum
    {
        /// <summary>Source.</summary>
        Source,
        /// <summary>Receiver.</summary>
        Receiver,
        /// <summary>LocalOscillator.</summary>
        LocalOscillator,
        /// <summary>Dsp.</summary>
        Dsp,
        /// <summary>FREQUENCY_CONTROL.</summary>
        FREQUENCY_CONTROL,
        /// <summary>NONE.</summary>
        NONE,
        /// <summary>OVERALL_HARDWARE.</summary>
        OVERALL_HARDWARE,
        /// <summary>RECEIVER.</summary>
        RECEIVER,
        /// <summary>SOURCE.</summary>
        SOURCE
    }

    /// <summary>The hundred mhz reference values.</summary>
    public enum HundredMHzReference
    {
        /// <summary>Auto.</summary>
        Auto,
        /// <summary>External.</summary>
        External,
        /// <summary>EXTERNAL_USED.</summary>
        EXTERNAL_USED,
        /// <summary>ExternalIn.</summary>
        ExternalIn,
        /// <summary>ExternalOut.</summary>
        ExternalOut,
        /// <summary>Internal.</summary>
        Internal,
        /// <summary>INTERNAL_USED.</summary>
        INTERNAL_USED
    }

    /// <summary>The hundred mhz cal type values.</summary>
    public enum HundredMhzCalTypeEnum
    {
        /// <summary>Auto.</summary>
        Auto,
        /// <summary>Manual.</summary>
        Manual,
        /// <summary>MECH_CHANGE.</summary>
        MECH_CHANGE,
        /// <summary>The manual 100 MHz reference cal as the manual front end names it.</summary>
        NoSource = Manual
    }

    /// <summary>The ifanalog digital freq values.</summary>
    public enum IFAnalogDigitalFreqEnum
    {
        /// <summary>Auto35M35M.</summary>
        Auto35M35M,
        /// <summary>Auto50M50M.</summary>
        Auto50M50M,
        /// <summary>Auto70M35M.</summary>
        Auto70M35M,
        /// <summary>Auto70M70M.</summary>
        Auto70M70M,
        /// <summary>AutoSelect.</summary>
        AutoSelect,
        /// <summary>Fix35M35M.</summary>
        Fix35M35M,
        /// <summary>Fix70M35M.</summary>
        Fix70M35M
    }

    /// <summary>The ifcal mode values.</summary>
    public enum IFCalMode
    {
        /// <summary>FILTER.</summary>
        FILTER,
        /// <summary>IFFilter.</summary>
        IFFilter,
        /// <summary>MainIF.</summary>
        MainIF,
        /// <summary>POWER.</summary>
        POWER,
        /// <summary>POWER_AND_IF.</summary>
        POWER_AND_IF
    }

    /// <summary>The ifcal type values.</summary>
    public enum IFCalType
    {
        /// <summary>AUTO.</summary>
        AUTO,
        /// <summary>Automatic.</summary>
        Automatic,
        /// <summary>CustomerIFCal.</summary>
        CustomerIFCal,
        /// <summary>LocalIFCal.</summary>
        LocalIFCal,
        /// <summary>Manual.</summary>
        Manual,
        /// <summary>MANUAL.</summary>
        MANUAL,
        /// <summary>NON_AUTO.</summary>
        NON_AUTO,
        /// <summary>ProgrammableGain.</summary>
        ProgrammableGain,
        /// <summary>UserTrigger.</summary>
        UserTrigger
    }

    /// <summary>The ifmeas band values.</summary>
    public enum IFMeasBandEnum
    {
        /// <summary>AutoSelect.</summary>
        AutoSelect,
        /// <summary>MEDI.</summary>
        MEDI,
        /// <summary>NARROW.</summary>
        NARROW,
        /// <summary>WIDE.</summary>
        WIDE
    }

    /// <summary>The instrument type values.</summary>
    public enum InstrumentType
    {
        /// <summary>AC7050.</summary>
        AC7050,
        /// <summary>PXIVNA.</summary>
        PXIVNA,
        /// <summary>VESUVIUS.</summary>
        VESUVIUS,
        /// <summary>AVNA (same as AC7050): setups are saved as AVNA, and recall accepts AC7050.</summary>
        AVNA = AC7050
    }

    /// <summary>The local module type values.</summary>
    public enum LOCalModuleType
    {
        /// <summary>Microwave.</summary>
        Microwave,
        /// <summary>ModularBaseband.</summary>
        ModularBaseband,
        /// <summary>ModularBb.</summary>
        ModularBb,
        /// <summary>SOURCE.</summary>
        SOURCE,
        /// <summary>The microwave LO module (the name the hardware cals' LO cal is built with).</summary>
        ExternalModule = Microwave
    }

    /// <summary>The mtdc type values.</summary>
    public enum MTDC_Type
    {
        /// <summary>DC1.</summary>
        DC1,
        /// <summary>DC1_DC2.</summary>
        DC1_DC2,
        /// <summary>DC2.</summary>
        DC2,
        /// <summary>NONE.</summary>
        NONE,
        /// <summary>Unknown.</summary>
        Unknown
    }

    /// <summary>The model values.</summary>
    public enum Model
    {
        /// <summary>_4647XB_1_PORT.</summary>
        _4647XB_1_PORT,
        /// <summary>_4647XB_2_PORT.</summary>
        _4647XB_2_PORT,
        /// <summary>_4647XC_2_PORT.</summary>
        _4647XC_2_PORT,
        /// <summary>A2090.</summary>
        A2090,
        /// <summary>Drancy.</summary>
        Drancy,
        /// <summary>Krakatoa.</summary>
        Krakatoa,
        /// <summary>Lucretia.</summary>
        Lucretia,
        /// <summary>SelfCal.</summary>
        SelfCal,
        /// <summary>Vesuvius.</summary>
        Vesuvius
    }

    /// <summary>The module type values.</summary>
    public enum ModuleType
    {
        /// <summary>CMC.</summary>
        CMC,
        /// <summary>ModularBB.</summary>
        ModularBB,
        /// <summary>Standard.</summary>
        Standard,
        /// <summary>VNA_MAIN_FRAME.</summary>
        VNA_MAIN_FRAME,
        /// <summary>The standard (main) module under another name (the factory builds the ALC cal with it).</summary>
        ExternalModule = Standard,
        /// <summary>The modular baseband module under another name (the factory builds its ALC cal with it).</summary>
        ModularBaseband = ModularBB
    }

    /// <summary>The nivnamodel values.</summary>
    public enum NIVNAModel
    {
        /// <summary>A_Two.</summary>
        A_Two,
        /// <summary>AC7050.</summary>
        AC7050,
        /// <summary>AC7700.</summary>
        AC7700,
        /// <summary>B_One.</summary>
        B_One,
        /// <summary>BBVNA901.</summary>
        BBVNA901,
        /// <summary>C1.</summary>
        C1,
        /// <summary>ExternalHardware.</summary>
        ExternalHardware,
        /// <summary>FCP.</summary>
        FCP,
        /// <summary>FiftyDdotSeven.</summary>
        FiftyDdotSeven,
        /// <summary>FourPortModel.</summary>
        FourPortModel,
        /// <summary>FSH4.</summary>
        FSH4,
        /// <summary>FSH6.</summary>
        FSH6,
        /// <summary>HATSMetaSystem.</summary>
        HATSMetaSystem,
        /// <summary>HP8720D.</summary>
        HP8720D,
        /// <summary>HP8753E.</summary>
        HP8753E,
        /// <summary>IOC1Model3.</summary>
        IOC1Model3,
        /// <summary>M2108.</summary>
        M2108,
        /// <summary>M2180.</summary>
        M2180,
        /// <summary>M5071B.</summary>
        M5071B,
        /// <summary>ME7838B.</summary>
        ME7838B,
        /// <summary>Model2B.</summary>
        Model2B,
        /// <summary>MODEL_ID_3041A.</summary>
        MODEL_ID_3041A,
        /// <summary>MODEL_ID_3045.</summary>
        MODEL_ID_3045,
        /// <summary>ModelD.</summary>
        ModelD,
        /// <summary>ModelD4.</summary>
        ModelD4,
        /// <summary>n1925.</summary>
        n1925,
        /// <summary>n1930.</summary>
        n1930,
        /// <summary>NAHO.</summary>
        NAHO,
        /// <summary>NIVNA.</summary>
        NIVNA,
        /// <summary>niVNA3.</summary>
        niVNA3,
        /// <summary>NiVNA3Port.</summary>
        NiVNA3Port,
        /// <summary>NiVNA4Port.</summary>
        NiVNA4Port,
        /// <summary>niVNA8.</summary>
        niVNA8,
        /// <summary>NiVNA2002.</summary>
        NiVNA2002,
        /// <summary>NiVNA2003.</summary>
        NiVNA2003,
        /// <summary>NIVNA_3_Port.</summary>
        NIVNA_3_Port,
        /// <summary>NIVNA_4PORT.</summary>
        NIVNA_4PORT,
        /// <summary>NIVNA_5_Port.</summary>
        NIVNA_5_Port,
        /// <summary>NIVNA_14xB.</summary>
        NIVNA_14xB,
        /// <summary>NIVNA_1002.</summary>
        NIVNA_1002,
        /// <summary>NIVNA_1002T4P.</summary>
        NIVNA_1002T4P,
        /// <summary>NIVNA_1430B.</summary>
        NIVNA_1430B,
        /// <summary>niVNA_Compact.</summary>
        niVNA_Compact,
        /// <summary>niVNA_Full.</summary>
        niVNA_Full,
        /// <summary>NIVNA_KRAKATOA.</summary>
        NIVNA_KRAKATOA,
        /// <summary>NIVNA_UNKNOWN.</summary>
        NIVNA_UNKNOWN,
        /// <summary>niVNA_Unknown.</summary>
        niVNA_Unknown,
        /// <summary>NIVNA_VESUVIUS.</summary>
        NIVNA_VESUVIUS,
        /// <summary>NIVNAExt.</summary>
        NIVNAExt,
        /// <summary>NIVNAI.</summary>
        NIVNAI,
        /// <summary>NIVNAII.</summary>
        NIVNAII,
        /// <summary>NIVNAInt.</summary>
        NIVNAInt,
        /// <summary>NoModelSet.</summary>
        NoModelSet,
        /// <summary>The Krakatoa hardware under another name (the sweep hold stops and restarts its sweep).</summary>
        None = Krakatoa,
        /// <summary>NONE.</summary>
        NONE,
        /// <summary>none.</summary>
        none,
        /// <summary>O2.</summary>
        O2,
        /// <summary>ONEPORT.</summary>
        ONEPORT,
        /// <summary>Onyx.</summary>
        Onyx,
        /// <summary>PICOVNAQ1.</summary>
        PICOVNAQ1,
        /// <summary>PICOVNAQ2.</summary>
        PICOVNAQ2,
        /// <summary>PNA.</summary>
        PNA,
        /// <summary>PNA_1.</summary>
        PNA_1,
        /// <summary>PNA_2.</summary>
        PNA_2,
        /// <summary>PNA_X_VNA.</summary>
        PNA_X_VNA,
        /// <summary>PSAN.</summary>
        PSAN,
        /// <summary>Res26.</summary>
        Res26,
        /// <summary>Res67.</summary>
        Res67,
        /// <summary>ROBIN.</summary>
        ROBIN,
        /// <summary>ShockLine.</summary>
        ShockLine,
        /// <summary>ThirtySevenDdotSix.</summary>
        ThirtySevenDdotSix,
        /// <summary>TPC1.</summary>
        TPC1,
        /// <summary>TWOPORT.</summary>
        TWOPORT,
        /// <summary>TwoPortModel.</summary>
        TwoPortModel,
        /// <summary>TwoPortModular.</summary>
        TwoPortModular,
        /// <summary>Unknown.</summary>
        Unknown,
        /// <summary>VectorStar40.</summary>
        VectorStar40,
        /// <summary>Vespucci.</summary>
        Vespucci,
        /// <summary>VMC204.</summary>
        VMC204,
        /// <summary>VMC206.</summary>
        VMC206,
        /// <summary>VNA2_0.</summary>
        VNA2_0,
        /// <summary>VNA2_4PORT.</summary>
        VNA2_4PORT,
        /// <summary>VNA5_0.</summary>
        VNA5_0,
        /// <summary>VNA6.</summary>
        VNA6,
        /// <summary>VNA1010.</summary>
        VNA1010,
        /// <summary>VNA1020.</summary>
        VNA1020,
        /// <summary>VNA20225.</summary>
        VNA20225,
        /// <summary>VNAN1.</summary>
        VNAN1,
        /// <summary>VNAN13.</summary>
        VNAN13,
        /// <summary>VNAType3201.</summary>
        VNAType3201,
        /// <summary>VNAType20001.</summary>
        VNAType20001,
        /// <summary>Zero.</summary>
        Zero,
        /// <summary>ZVAB.</summary>
        ZVAB,
        /// <summary>VNA37XXX.</summary>
        VNA37XXX,
        /// <summary>VNA54XXX.</summary>
        VNA54XXX,
        /// <summary>Vesuvius; the value is shared with RENROTIXModel.Vesuvius.</summary>
        Vesuvius = 1000,
        /// <summary>Krakatoa; the value is shared with RENROTIXModel.Krakatoa.</summary>
        Krakatoa = 1001,
        /// <summary>The Vesuvius hardware (Mobius USB interface).</summary>
        Mobius = Vesuvius,
        /// <summary>The Vesuvius hardware as the RF calibrator names it.</summary>
        VESUVIUS = Vesuvius,
        /// <summary>The Krakatoa hardware.</summary>
        FPI = Krakatoa,
        /// <summary>The Vesuvius hardware under another name.</summary>
        E5061 = Vesuvius,
        /// <summary>The Vesuvius hardware under another name (the sweep hold drives its USB data interface).</summary>
        E8361A = Vesuvius,
        /// <summary>The Vesuvius hardware under another name.</summary>
        Strata = Vesuvius,
        /// <summary>The Vesuvius hardware under another name.</summary>
        ThreePortModel = Vesuvius,
        /// <summary>The Vesuvius hardware under another name.</summary>
        M5080A = Vesuvius,
        /// <summary>The Krakatoa hardware under another name.</summary>
        ENA = Krakatoa,
        /// <summary>The Krakatoa hardware under another name.</summary>
        PNA4 = Krakatoa,
        /// <summary>The Krakatoa hardware under another name.</summary>
        FivePortModel = Krakatoa,
        /// <summary>The Krakatoa hardware under another name.</summary>
        M5090A = Krakatoa,
        /// <summary>SuperSpeed2Port (same as Vesuvius).</summary>
        SuperSpeed2Port = Vesuvius,
        /// <summary>SuperSpeed4Port (same as Krakatoa).</summary>
        SuperSpeed4Port = Krakatoa,
        /// <summary>A: the Krakatoa hardware under another name.</summary>
        A = Krakatoa,
        /// <summary>B: the Vesuvius hardware under another name.</summary>
        B = Vesuvius,
        /// <summary>VNAS: the Krakatoa hardware under another name.</summary>
        VNAS = Krakatoa,
        /// <summary>VesuviusMini: the Vesuvius hardware under another name.</summary>
        VesuviusMini = Vesuvius,
        /// <summary>RodeoZ: the Vesuvius hardware under another name (10 MHz reference, VesuviusCal).</summary>
        RodeoZ = Vesuvius,
        /// <summary>Fuji: the Krakatoa hardware under another name (100 MHz reference, KrakatoaCal).</summary>
        Fuji = Krakatoa,
        /// <summary>niVNA1Port: the Vesuvius hardware (one source port, S11 and S21) as the cal's standard setups name it.</summary>
        niVNA1Port = Vesuvius,
        /// <summary>NIVNA_2H: the Vesuvius hardware as the marker search range names it.</summary>
        NIVNA_2H = Vesuvius,
        /// <summary>NIVNA_5H: the Krakatoa hardware as the marker search range names it.</summary>
        NIVNA_5H = Krakatoa,
        /// <summary>na7k: the Krakatoa hardware, the model whose power cals save their files on completion.</summary>
        na7k = Krakatoa,
        /// <summary>NIVNA_2PORT: the Krakatoa hardware, the two-port model whose trace count change resends what the instrument measures.</summary>
        NIVNA_2PORT = Krakatoa
    }

    /// <summary>The power cal type values.</summary>
    public enum PowerCalType
    {
        /// <summary>LinearTrigger.</summary>
        LinearTrigger,
        /// <summary>Source.</summary>
        Source
    }

    /// <summary>The power meter channel values.</summary>
    public enum PowerMeterChannel
    {
        /// <summary>A.</summary>
        A,
        /// <summary>B.</summary>
        B,
        /// <summary>Channel1.</summary>
        Channel1,
        /// <summary>Sense1.</summary>
        Sense1,
        /// <summary>Sense2.</summary>
        Sense2
    }

    /// <summary>The power meter error values.</summary>
    public enum PowerMeterError
    {
        /// <summary>ErrorCheckPM.</summary>
        ErrorCheckPM,
        /// <summary>NoError.</summary>
        NoError,
        /// <summary>PM_FETCH_DATA_FAIL.</summary>
        PM_FETCH_DATA_FAIL,
        /// <summary>PM_READING_TIMEOUT.</summary>
        PM_READING_TIMEOUT,
        /// <summary>PowerMeterCommError.</summary>
        PowerMeterCommError
    }

    /// <summary>The power meter type values.</summary>
    public enum PowerMeterTypeEnum
    {
        /// <summary>INTERNAL.</summary>
        INTERNAL,
        /// <summary>None.</summary>
        None,
        /// <summary>NONE.</summary>
        NONE,
        /// <summary>NonPowerMeter.</summary>
        NonPowerMeter,
        /// <summary>NoPowerMeter.</summary>
        NoPowerMeter,
        /// <summary>SENSOR1.</summary>
        SENSOR1,
        /// <summary>SENSOR2.</summary>
        SENSOR2,
        /// <summary>Unknown.</summary>
        Unknown
    }

    /// <summary>The power on setup values.</summary>
    public enum PowerOnSetupEnum
    {
        /// <summary>LastUsedSetup.</summary>
        LastUsedSetup,
        /// <summary>UserSavedSetup.</summary>
        UserSavedSetup
    }

    /// <summary>The renrotixmodel values.</summary>
    public enum RENROTIXModel
    {
        /// <summary>eRENROTIX_U2000.</summary>
        eRENROTIX_U2000,
        /// <summary>eRENROTIX_ZX.</summary>
        eRENROTIX_ZX,
        /// <summary>LPTRX.</summary>
        LPTRX,
        /// <summary>Madagascar.</summary>
        Madagascar,
        /// <summary>Mauritius.</summary>
        Mauritius,
        /// <summary>ModelM5070B.</summary>
        ModelM5070B,
        /// <summary>ModelM5071B.</summary>
        ModelM5071B,
        /// <summary>ModelM5080A.</summary>
        ModelM5080A,
        /// <summary>NotSupported.</summary>
        NotSupported,
        /// <summary>PNA.</summary>
        PNA,
        /// <summary>RENROTIX_9GHZ.</summary>
        RENROTIX_9GHZ,
        /// <summary>RENROTIX_17GHZ.</summary>
        RENROTIX_17GHZ,
        /// <summary>RENROTIX_110.</summary>
        RENROTIX_110,
        /// <summary>VNA_20G.</summary>
        VNA_20G,
        /// <summary>VNA_40G.</summary>
        VNA_40G,
        /// <summary>Vesuvius; the value is shared with NIVNAModel.Vesuvius.</summary>
        Vesuvius = 1000,
        /// <summary>Krakatoa; the value is shared with NIVNAModel.Krakatoa.</summary>
        Krakatoa = 1001
    }

    /// <summary>The rfband switch type values.</summary>
    public enum RFBandSwitchTypeEnum
    {
        /// <summary>Auto.</summary>
        Auto,
        /// <summary>ForceHigh.</summary>
        ForceHigh,
        /// <summary>ForceLow.</summary>
        ForceLow,
        /// <summary>Muted.</summary>
        Muted
    }

    /// <summary>The read latch address values.</summary>
    public enum ReadLatchAddressEnum
    {
        /// <summary>A_RF_FRONTEND.</summary>
        A_RF_FRONTEND,
        /// <summary>B_RF_FRONTEND.</summary>
        B_RF_FRONTEND,
        /// <summary>Backplane.</summary>
        Backplane,
        /// <summary>BITIN31.</summary>
        BITIN31,
        /// <summary>Cal.</summary>
        Cal,
        /// <summary>LO1_ALC_POLARITY.</summary>
        LO1_ALC_POLARITY,
        /// <summary>LO1_FRONTEND.</summary>
        LO1_FRONTEND,
        /// <summary>LO2_ALC_POLARITY.</summary>
        LO2_ALC_POLARITY,
        /// <summary>LO2_FRONTEND.</summary>
        LO2_FRONTEND,
        /// <summary>Undefine.</summary>
        Undefine
    }

    /// <summary>The self test name values.</summary>
    public enum SelfTestNameEnum
    {
    }

    /// <summary>The self test name enum krakatoa values.</summary>
    public enum SelfTestNameEnumKrakatoa
    {
    }

    /// <summary>The self test type values.</summary>
    public enum SelfTestType
    {
        /// <summary>Full.</summary>
        Full,
        /// <summary>PowerOn.</summary>
        PowerOn,
        /// <summary>Quick.</summary>
        Quick,
        /// <summary>Triggered.</summary>
        Triggered,
        /// <summary>The power-on self-test as HardwareCal.Perform reads it.</summary>
        POWER_UP = PowerOn
    }

    /// <summary>The system connector values.</summary>
    public enum SystemConnector
    {
        /// <summary>HighPower.</summary>
        HighPower,
        /// <summary>IF.</summary>
        IF,
        /// <summary>LowConverter.</summary>
        LowConverter,
        /// <summary>ReceiverOffset.</summary>
        ReceiverOffset,
        /// <summary>TypeNCompressionFemale.</summary>
        TypeNCompressionFemale,
        /// <summary>TypeNCompressionMale.</summary>
        TypeNCompressionMale,
        /// <summary>TypeNFemale.</summary>
        TypeNFemale,
        /// <summary>TypeNMale.</summary>
        TypeNMale
    }

    /// <summary>The tsalcverify type values.</summary>
    public enum TSALCVerifyTypeEnum
    {
        /// <summary>Custom.</summary>
        Custom,
        /// <summary>PWRLVL_VERIFICATION.</summary>
        PWRLVL_VERIFICATION,
        /// <summary>SrcVerify.</summary>
        SrcVerify
    }

    /// <summary>The ten mhz reference values.</summary>
    public enum TenMHzReference
    {
        /// <summary>Auto.</summary>
        Auto,
        /// <summary>External.</summary>
        External,
        /// <summary>EXTERNAL_USED.</summary>
        EXTERNAL_USED,
        /// <summary>ExternalIn.</summary>
        ExternalIn,
        /// <summary>ExternalOut.</summary>
        ExternalOut,
        /// <summary>Internal.</summary>
        Internal,
        /// <summary>INTERNAL_USED.</summary>
        INTERNAL_USED
    }

    /// <summary>The ten mhz cal type values.</summary>
    public enum TenMhzCalTypeEnum
    {
        /// <summary>Auto.</summary>
        Auto,
        /// <summary>Manual.</summary>
        Manual,
        /// <summary>MECH_CHANGE.</summary>
        MECH_CHANGE,
        /// <summary>The manual 10 MHz reference cal as the manual front end names it.</summary>
        MANUAL = Manual
    }

    /// <summary>The trouble shooting mode values.</summary>
    public enum TroubleShootingMode
    {
        /// <summary>AdcApproachTest.</summary>
        AdcApproachTest,
        /// <summary>ALCCalHighFreq.</summary>
        ALCCalHighFreq,
        /// <summary>ALCCalLowFreq.</summary>
        ALCCalLowFreq,
        /// <summary>AlcLinVerify.</summary>
        AlcLinVerify,
        /// <summary>AlcSrcVerify.</summary>
        AlcSrcVerify,
        /// <summary>AlcSrcVerifyCustom.</summary>
        AlcSrcVerifyCustom,
        /// <summary>ASamplerDSPASrc.</summary>
        ASamplerDSPASrc,
        /// <summary>BtoAPowerShift.</summary>
        BtoAPowerShift,
        /// <summary>CWTimeMode.</summary>
        CWTimeMode,
        /// <summary>DCBiasTesterRFSweep.</summary>
        DCBiasTesterRFSweep,
        /// <summary>DCBiasTkPowerSweep.</summary>
        DCBiasTkPowerSweep,
        /// <summary>DCBiasTkRFSweep.</summary>
        DCBiasTkRFSweep,
        /// <summary>DCBiasTkStepSweep.</summary>
        DCBiasTkStepSweep,
        /// <summary>DCBiasTraceCplotSweep.</summary>
        DCBiasTraceCplotSweep,
        /// <summary>DEFAULT.</summary>
        DEFAULT,
        /// <summary>DspAdcDataOutput.</summary>
        DspAdcDataOutput,
        /// <summary>DSPASrc.</summary>
        DSPASrc,
        /// <summary>FLEX_FPGA_Register_Monitoring.</summary>
        FLEX_FPGA_Register_Monitoring,
        /// <summary>FPGA_Fail_Test.</summary>
        FPGA_Fail_Test,
        /// <summary>GenericRfSweepTest.</summary>
        GenericRfSweepTest,
        /// <summary>Get_DSP_Version.</summary>
        Get_DSP_Version,
        /// <summary>Get_Last_Reset_Type.</summary>
        Get_Last_Reset_Type,
        /// <summary>HammerCalHighFreq.</summary>
        HammerCalHighFreq,
        /// <summary>HammerCalLowFreq.</summary>
        HammerCalLowFreq,
        /// <summary>LinCalHigh12.</summary>
        LinCalHigh12,
        /// <summary>LinCalHigh12POut.</summary>
        LinCalHigh12POut,
        /// <summary>LinCalHigh13.</summary>
        LinCalHigh13,
        /// <summary>LinCalHigh13POut.</summary>
        LinCalHigh13POut,
        /// <summary>LinCalHigh23.</summary>
        LinCalHigh23,
        /// <summary>LinCalHigh24.</summary>
        LinCalHigh24,
        /// <summary>LinCalLow12.</summary>
        LinCalLow12,
        /// <summary>LinCalLow12POut.</summary>
        LinCalLow12POut,
        /// <summary>LinCalLow13.</summary>
        LinCalLow13,
        /// <summary>LinCalLow13POut.</summary>
        LinCalLow13POut,
        /// <summary>LinCalLow14.</summary>
        LinCalLow14,
        /// <summary>LinCalLow23.</summary>
        LinCalLow23,
        /// <summary>MSTModeD.</summary>
        MSTModeD,
        /// <summary>Normal.</summary>
        Normal,
        /// <summary>Perform_Reset.</summary>
        Perform_Reset,
        /// <summary>Perform_Reset_All.</summary>
        Perform_Reset_All,
        /// <summary>PowerLevelingHi.</summary>
        PowerLevelingHi,
        /// <summary>PowerLevelingHighLightning.</summary>
        PowerLevelingHighLightning,
        /// <summary>PowerLevelingLow.</summary>
        PowerLevelingLow,
        /// <summary>PowerLevelingPMeter.</summary>
        PowerLevelingPMeter,
        /// <summary>PowerSweep.</summary>
        PowerSweep,
        /// <summary>PWRLVL_VERIFICATION.</summary>
        PWRLVL_VERIFICATION,
        /// <summary>Read_A_RF_Frontend_ALC_Strobe_Switch.</summary>
        Read_A_RF_Frontend_ALC_Strobe_Switch,
        /// <summary>Read_A_RF_Frontend_ALC_Strobe_Switch_Alias.</summary>
        Read_A_RF_Frontend_ALC_Strobe_Switch_Alias,
        /// <summary>Read_B_RF_Frontend_ALC_Strobe_Switch.</summary>
        Read_B_RF_Frontend_ALC_Strobe_Switch,
        /// <summary>Read_B_RF_Frontend_ALC_Strobe_Switch_Alias.</summary>
        Read_B_RF_Frontend_ALC_Strobe_Switch_Alias,
        /// <summary>Read_Back_Edge_Occurred_Flags.</summary>
        Read_Back_Edge_Occurred_Flags,
        /// <summary>Read_C_RF_Frontend_ALC_Strobe_Switch.</summary>
        Read_C_RF_Frontend_ALC_Strobe_Switch,
        /// <summary>Read_C_RF_Frontend_ALC_Strobe_Switch_Alias.</summary>
        Read_C_RF_Frontend_ALC_Strobe_Switch_Alias,
        /// <summary>Read_Input_Port_HMC_Logic_Control_Value.</summary>
        Read_Input_Port_HMC_Logic_Control_Value,
        /// <summary>Read_Input_Port_Value.</summary>
        Read_Input_Port_Value,
        /// <summary>Read_Lo1_Frontend_ALC_Level_DAC__Switch.</summary>
        Read_Lo1_Frontend_ALC_Level_DAC__Switch,
        /// <summary>Read_Lo1_Frontend_ALC_Level_DAC__Switch_Alias.</summary>
        Read_Lo1_Frontend_ALC_Level_DAC__Switch_Alias,
        /// <summary>Read_Lo1_Frontend_ALC_Strobe_Switch.</summary>
        Read_Lo1_Frontend_ALC_Strobe_Switch,
        /// <summary>Read_Lo1_Frontend_ALC_Strobe_Switch_Alias.</summary>
        Read_Lo1_Frontend_ALC_Strobe_Switch_Alias,
        /// <summary>Read_Lo2_Frontend_ALC_Level_DAC__Switch.</summary>
        Read_Lo2_Frontend_ALC_Level_DAC__Switch,
        /// <summary>Read_Lo2_Frontend_ALC_Level_DAC__Switch_Alias.</summary>
        Read_Lo2_Frontend_ALC_Level_DAC__Switch_Alias,
        /// <summary>Read_Lo2_Frontend_ALC_Strobe_Switch.</summary>
        Read_Lo2_Frontend_ALC_Strobe_Switch,
        /// <summary>Read_Lo2_Frontend_ALC_Strobe_Switch_Alias.</summary>
        Read_Lo2_Frontend_ALC_Strobe_Switch_Alias,
        /// <summary>Read_LO_Frontend_ALC_PSD.</summary>
        Read_LO_Frontend_ALC_PSD,
        /// <summary>Read_LO_Frontend_Voltage_Status.</summary>
        Read_LO_Frontend_Voltage_Status,
        /// <summary>Read_Sampler_Temperature.</summary>
        Read_Sampler_Temperature,
        /// <summary>Reset_Counter_With_Sec_Periodic_Event.</summary>
        Reset_Counter_With_Sec_Periodic_Event,
        /// <summary>RFMSwitchingSetting.</summary>
        RFMSwitchingSetting,
        /// <summary>Rx_Loop_Through_Test.</summary>
        Rx_Loop_Through_Test,
        /// <summary>SALTMeasurement.</summary>
        SALTMeasurement,
        /// <summary>SamplerOutput.</summary>
        SamplerOutput,
        /// <summary>SamplerOutTimeDomain.</summary>
        SamplerOutTimeDomain,
        /// <summary>Set_Guarded_Truck_Test_Non_Volatile.</summary>
        Set_Guarded_Truck_Test_Non_Volatile,
        /// <summary>Set_Guarded_Truck_Test_Volatile.</summary>
        Set_Guarded_Truck_Test_Volatile,
        /// <summary>SetSrcPLLLock.</summary>
        SetSrcPLLLock,
        /// <summary>TempCompCalHigh24.</summary>
        TempCompCalHigh24,
        /// <summary>TempCompCalLow24.</summary>
        TempCompCalLow24,
        /// <summary>Tx_Loop_Through_Test.</summary>
        Tx_Loop_Through_Test,
        /// <summary>UserDefined.</summary>
        UserDefined,
        /// <summary>VERIFY_HOTSWITCH_TEST.</summary>
        VERIFY_HOTSWITCH_TEST,
        /// <summary>Write_A_RF_Logic_Control_Switch.</summary>
        Write_A_RF_Logic_Control_Switch,
        /// <summary>Write_A_RF_Logic_Control_Switch_Alias.</summary>
        Write_A_RF_Logic_Control_Switch_Alias,
        /// <summary>Write_B_RF_Logic_Control_Switch.</summary>
        Write_B_RF_Logic_Control_Switch,
        /// <summary>Write_B_RF_Logic_Control_Switch_Alias.</summary>
        Write_B_RF_Logic_Control_Switch_Alias,
        /// <summary>Write_C_RF_Logic_Control_Switch.</summary>
        Write_C_RF_Logic_Control_Switch,
        /// <summary>Write_C_RF_Logic_Control_Switch_Alias.</summary>
        Write_C_RF_Logic_Control_Switch_Alias,
        /// <summary>Write_Lo1_Frontend_ALC_Level_DAC__Switch.</summary>
        Write_Lo1_Frontend_ALC_Level_DAC__Switch,
        /// <summary>Write_Lo1_Frontend_ALC_Level_DAC__Switch_Alias.</summary>
        Write_Lo1_Frontend_ALC_Level_DAC__Switch_Alias,
        /// <summary>Write_Lo1_Logic_Control_Switch.</summary>
        Write_Lo1_Logic_Control_Switch,
        /// <summary>Write_Lo1_Logic_Control_Switch_Alias.</summary>
        Write_Lo1_Logic_Control_Switch_Alias,
        /// <summary>Write_Lo2_Frontend_ALC_Level_DAC__Switch.</summary>
        Write_Lo2_Frontend_ALC_Level_DAC__Switch,
        /// <summary>Write_Lo2_Frontend_ALC_Level_DAC__Switch_Alias.</summary>
        Write_Lo2_Frontend_ALC_Level_DAC__Switch_Alias,
        /// <summary>Write_Lo2_Logic_Control_Switch.</summary>
        Write_Lo2_Logic_Control_Switch,
        /// <summary>Write_Lo2_Logic_Control_Switch_Alias.</summary>
        Write_Lo2_Logic_Control_Switch_Alias,
        /// <summary>Write_LO_Frontend_ALC_PSD.</summary>
        Write_LO_Frontend_ALC_PSD,
        /// <summary>Write_LO_Frontend_Voltage_Status.</summary>
        Write_LO_Frontend_Voltage_Status
    }

    /// <summary>The write latch address values.</summary>
    public enum WriteLatchAddressEnum
    {
        /// <summary>A_RF_AIR_RELAY.</summary>
        A_RF_AIR_RELAY,
        /// <summary>A_RF_FIXED_RELAY.</summary>
        A_RF_FIXED_RELAY,
        /// <summary>A_RF_FRONTEND.</summary>
        A_RF_FRONTEND,
        /// <summary>A_RF_FRONTEND_ALC_CHAN.</summary>
        A_RF_FRONTEND_ALC_CHAN,
        /// <summary>A_RF_FRONTEND_ATTEN1.</summary>
        A_RF_FRONTEND_ATTEN1,
        /// <summary>A_RF_FRONTEND_ATTEN2.</summary>
        A_RF_FRONTEND_ATTEN2,
        /// <summary>A_RF_FRONTEND_STROBE.</summary>
        A_RF_FRONTEND_STROBE,
        /// <summary>A_RF_STEP_NETWORK_RELAY.</summary>
        A_RF_STEP_NETWORK_RELAY,
        /// <summary>A_RF_STEP_NETWORK_STROBE.</summary>
        A_RF_STEP_NETWORK_STROBE,
        /// <summary>A_RF_THRU_RELAY.</summary>
        A_RF_THRU_RELAY,
        /// <summary>B_RF_AIR_RELAY.</summary>
        B_RF_AIR_RELAY,
        /// <summary>B_RF_FIXED_RELAY.</summary>
        B_RF_FIXED_RELAY,
        /// <summary>B_RF_FRONTEND.</summary>
        B_RF_FRONTEND,
        /// <summary>B_RF_FRONTEND_ALC_CHAN.</summary>
        B_RF_FRONTEND_ALC_CHAN,
        /// <summary>B_RF_FRONTEND_ATTEN1.</summary>
        B_RF_FRONTEND_ATTEN1,
        /// <summary>B_RF_FRONTEND_ATTEN2.</summary>
        B_RF_FRONTEND_ATTEN2,
        /// <summary>B_RF_FRONTEND_STROBE.</summary>
        B_RF_FRONTEND_STROBE,
        /// <summary>B_RF_STEP_RELAY.</summary>
        B_RF_STEP_RELAY,
        /// <summary>B_RF_STEP_STROBE.</summary>
        B_RF_STEP_STROBE,
        /// <summary>B_RF_THRU_RELAY.</summary>
        B_RF_THRU_RELAY,
        /// <summary>Bit1.</summary>
        Bit1,
        /// <summary>C_RF_FRONTEND_ALC_CHAN.</summary>
        C_RF_FRONTEND_ALC_CHAN,
        /// <summary>C_RF_FRONTEND_ATTEN1.</summary>
        C_RF_FRONTEND_ATTEN1,
        /// <summary>C_RF_FRONTEND_ATTEN2.</summary>
        C_RF_FRONTEND_ATTEN2,
        /// <summary>LO1_RF_AUX_RELAY.</summary>
        LO1_RF_AUX_RELAY,
        /// <summary>LO2_FRONTEND_ALC_CHAN.</summary>
        LO2_FRONTEND_ALC_CHAN,
        /// <summary>LO2_FRONTEND_ATTEN1.</summary>
        LO2_FRONTEND_ATTEN1,
        /// <summary>LO2_FRONTEND_ATTEN2.</summary>
        LO2_FRONTEND_ATTEN2,
        /// <summary>LO2_FRONTEND_STROBE.</summary>
        LO2_FRONTEND_STROBE,
        /// <summary>LO2_RELAY.</summary>
        LO2_RELAY
    }

    #endregion
}
