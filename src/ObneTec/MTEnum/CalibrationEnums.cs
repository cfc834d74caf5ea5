namespace ObneTec.MTEnum
{
    #region Calibration

    /// <summary>The ac values.</summary>
    public enum ACEnum
    {
        /// <summary>ac_ACRESPONSE_UNDEFINED.</summary>
        ac_ACRESPONSE_UNDEFINED,
        /// <summary>ac_ERROR_CALFORMAT_NO_MATCH.</summary>
        ac_ERROR_CALFORMAT_NO_MATCH,
        /// <summary>ac_HIGHINPUT_POWER.</summary>
        ac_HIGHINPUT_POWER,
        /// <summary>ac_HIGHINPUT_POWER_OKAY.</summary>
        ac_HIGHINPUT_POWER_OKAY,
        /// <summary>ac_NONE.</summary>
        ac_NONE,
        /// <summary>ACABORTED.</summary>
        ACABORTED,
        /// <summary>ACaborted.</summary>
        ACaborted,
        /// <summary>ACAbortedBecauseException.</summary>
        ACAbortedBecauseException,
        /// <summary>ACAssurenceFailed.</summary>
        ACAssurenceFailed,
        /// <summary>ACBUSY.</summary>
        ACBUSY,
        /// <summary>ACCalStepFailed.</summary>
        ACCalStepFailed,
        /// <summary>ACCharacterizationFailed.</summary>
        ACCharacterizationFailed,
        /// <summary>ACCharacterizationLoaded.</summary>
        ACCharacterizationLoaded,
        /// <summary>ACDONE.</summary>
        ACDONE,
        /// <summary>ACDONE_3.</summary>
        ACDONE_3,
        /// <summary>ACLoadedOnePort3.</summary>
        ACLoadedOnePort3,
        /// <summary>ACLoadedOnePort4.</summary>
        ACLoadedOnePort4,
        /// <summary>ACLoadedOnePortForward.</summary>
        ACLoadedOnePortForward,
        /// <summary>ACLoadedOnePortReverse.</summary>
        ACLoadedOnePortReverse,
        /// <summary>ACLoadedPartiallyComplete.</summary>
        ACLoadedPartiallyComplete,
        /// <summary>ACLoadedPartiallyComplete12.</summary>
        ACLoadedPartiallyComplete12,
        /// <summary>ACLoadedPartiallyComplete13.</summary>
        ACLoadedPartiallyComplete13,
        /// <summary>ACLoadedPartiallyComplete14.</summary>
        ACLoadedPartiallyComplete14,
        /// <summary>ACLoadedPartiallyComplete23.</summary>
        ACLoadedPartiallyComplete23,
        /// <summary>ACLoadedPartiallyComplete24.</summary>
        ACLoadedPartiallyComplete24,
        /// <summary>ACLoadedPartiallyComplete34.</summary>
        ACLoadedPartiallyComplete34,
        /// <summary>ACNoError.</summary>
        ACNoError,
        /// <summary>ACPromptMessage.</summary>
        ACPromptMessage,
        /// <summary>ACStatusUnknown.</summary>
        ACStatusUnknown,
        /// <summary>CHARAC_ABORT.</summary>
        CHARAC_ABORT,
        /// <summary>charac_fail.</summary>
        charac_fail,
        /// <summary>DOADDITPT12MEAS.</summary>
        DOADDITPT12MEAS,
        /// <summary>DOADDITPT13MEAS.</summary>
        DOADDITPT13MEAS,
        /// <summary>DOADDITPT14MEAS.</summary>
        DOADDITPT14MEAS,
        /// <summary>DOADDITPT23MEAS.</summary>
        DOADDITPT23MEAS,
        /// <summary>DOADDITPT24MEAS.</summary>
        DOADDITPT24MEAS,
        /// <summary>DOADDITPT34MEAS.</summary>
        DOADDITPT34MEAS,
        /// <summary>DOMEASISOLEXTERNAL.</summary>
        DOMEASISOLEXTERNAL,
        /// <summary>FREQRANGEFAIL.</summary>
        FREQRANGEFAIL,
        /// <summary>INCORRECT_FREQ_RANGE.</summary>
        INCORRECT_FREQ_RANGE,
        /// <summary>INCORRECT_FREQUENCY_RANGE_4.</summary>
        INCORRECT_FREQUENCY_RANGE_4,
        /// <summary>MODULETYPEMATCHFAIL.</summary>
        MODULETYPEMATCHFAIL,
        /// <summary>NO_BOX_DETECTED_AC_4.</summary>
        NO_BOX_DETECTED_AC_4,
        /// <summary>NO_CAL_AC_2.</summary>
        NO_CAL_AC_2,
        /// <summary>ORIENTATION.</summary>
        ORIENTATION,
        /// <summary>ORIENTED.</summary>
        ORIENTED,
        /// <summary>ORIENTFAIL.</summary>
        ORIENTFAIL,
        /// <summary>READHEADERFAIL.</summary>
        READHEADERFAIL,
        /// <summary>SERIALREADERROR.</summary>
        SERIALREADERROR,
        /// <summary>SERIALWRITEERROR.</summary>
        SERIALWRITEERROR,
        /// <summary>SIGCHG_CalStepPercentage.</summary>
        SIGCHG_CalStepPercentage
    }

    /// <summary>The acorient values.</summary>
    public enum ACOrient
    {
        /// <summary>ACOrient1.</summary>
        ACOrient1,
        /// <summary>ACOrient2.</summary>
        ACOrient2,
        /// <summary>ACOrientIndeterminate.</summary>
        ACOrientIndeterminate,
        /// <summary>CALBOXFORWARD.</summary>
        CALBOXFORWARD,
        /// <summary>FORWARD.</summary>
        FORWARD,
        /// <summary>REORIENT.</summary>
        REORIENT,
        /// <summary>REVERSE.</summary>
        REVERSE
    }

    /// <summary>The actype values.</summary>
    public enum ACType
    {
        /// <summary>AC1.</summary>
        AC1,
        /// <summary>AC2.</summary>
        AC2,
        /// <summary>AC3.</summary>
        AC3,
        /// <summary>ACL3_3651_ACBox.</summary>
        ACL3_3651_ACBox,
        /// <summary>ACVEGA_7550_ACBox.</summary>
        ACVEGA_7550_ACBox,
        /// <summary>ACVELA_7190_ACBox.</summary>
        ACVELA_7190_ACBox,
        /// <summary>ACVENUSTHRU_3650_ACBox.</summary>
        ACVENUSTHRU_3650_ACBox,
        /// <summary>ACWaveGuideBox.</summary>
        ACWaveGuideBox,
        /// <summary>FourPortCorrected.</summary>
        FourPortCorrected,
        /// <summary>MULTIPORT_20.</summary>
        MULTIPORT_20,
        /// <summary>MULTIPORT_40.</summary>
        MULTIPORT_40,
        /// <summary>N2503BST.</summary>
        N2503BST,
        /// <summary>NODEVICE.</summary>
        NODEVICE,
        /// <summary>PREMIER.</summary>
        PREMIER,
        /// <summary>PREMIER_II.</summary>
        PREMIER_II,
        /// <summary>SAMPLEADAPTER.</summary>
        SAMPLEADAPTER,
        /// <summary>SAMPLEAIRLINE.</summary>
        SAMPLEAIRLINE,
        /// <summary>TOP_SHELF_I.</summary>
        TOP_SHELF_I,
        /// <summary>TOP_SHELF_II.</summary>
        TOP_SHELF_II,
        /// <summary>TOPSHELF.</summary>
        TOPSHELF,
        /// <summary>TOPSHELF_20.</summary>
        TOPSHELF_20,
        /// <summary>TOPSHELF_40.</summary>
        TOPSHELF_40,
        /// <summary>TOPSHELF_70.</summary>
        TOPSHELF_70,
        /// <summary>UNKNOWN.</summary>
        UNKNOWN,
        /// <summary>TopShelf.</summary>
        TopShelf,
        /// <summary>TopShelfRevB.</summary>
        TopShelfRevB,
        /// <summary>RFxml.</summary>
        RFxml,
        /// <summary>TopShelfMF.</summary>
        TopShelfMF,
        /// <summary>TopShelfMFRevB.</summary>
        TopShelfMFRevB
    }

    /// <summary>The port the AutoCal adapter sits at, for adapter removal.</summary>
    public enum AdaptorPortSelEnum
    {
        /// <summary>adapteratPort1.</summary>
        adapteratPort1,
        /// <summary>adapteratPort2.</summary>
        adapteratPort2
    }

    /// <summary>The auto cal type values.</summary>
    public enum AutoCalType
    {
        /// <summary>AdapterRemoval.</summary>
        AdapterRemoval,
        /// <summary>ECal.</summary>
        ECal,
        /// <summary>EnhancedResponse.</summary>
        EnhancedResponse,
        /// <summary>EnhancedResponseAndIsolation.</summary>
        EnhancedResponseAndIsolation,
        /// <summary>Lrx.</summary>
        Lrx,
        /// <summary>Response.</summary>
        Response,
        /// <summary>SINGLEPORT.</summary>
        SINGLEPORT,
        /// <summary>Slt.</summary>
        Slt,
        /// <summary>Solx.</summary>
        Solx,
        /// <summary>Sst.</summary>
        Sst,
        /// <summary>TRL.</summary>
        TRL,
        /// <summary>TRLTWOPORT.</summary>
        TRLTWOPORT,
        /// <summary>TWOPORT, the full two-port AutoCal (the set's Response) as the AutoCal names it.</summary>
        TWOPORT = Response
    }

    /// <summary>The cal files error values.</summary>
    public enum CalFilesErrorEnum
    {
        /// <summary>ADAPTER_REMOVED.</summary>
        ADAPTER_REMOVED,
        /// <summary>CAL_NONEXIST.</summary>
        CAL_NONEXIST,
        /// <summary>CAL_NOT_FOUND.</summary>
        CAL_NOT_FOUND,
        /// <summary>DIFFERENT_FREQ_SETTING.</summary>
        DIFFERENT_FREQ_SETTING,
        /// <summary>FILE_NONEXIST.</summary>
        FILE_NONEXIST,
        /// <summary>FILE_NOT_FOUND.</summary>
        FILE_NOT_FOUND,
        /// <summary>FREQ_POINTS_MISSMATCH.</summary>
        FREQ_POINTS_MISSMATCH,
        /// <summary>INCOMPATIBLE_PORTS.</summary>
        INCOMPATIBLE_PORTS,
        /// <summary>INCOMPATIBLE_REVERSE_SWITCH.</summary>
        INCOMPATIBLE_REVERSE_SWITCH,
        /// <summary>INCONSISTENT.</summary>
        INCONSISTENT,
        /// <summary>MergeFirstFileNotExist.</summary>
        MergeFirstFileNotExist,
        /// <summary>NO_OF_PTS_MISSMATCH.</summary>
        NO_OF_PTS_MISSMATCH,
        /// <summary>NoError.</summary>
        NoError,
        /// <summary>POINTS_LESS_THAN_TWO.</summary>
        POINTS_LESS_THAN_TWO,
        /// <summary>POINTS_MORE_THAN_MAX.</summary>
        POINTS_MORE_THAN_MAX,
        /// <summary>PORT_NUMBER_MISSMATCH.</summary>
        PORT_NUMBER_MISSMATCH,
        /// <summary>RECEIVING_MODE_MISMATCH.</summary>
        RECEIVING_MODE_MISMATCH,
        /// <summary>WrongState.</summary>
        WrongState,
        /// <summary>NO_ERROR, the name adapter removal reports success under.</summary>
        NO_ERROR = NoError,
        /// <summary>PASS, the name the cal merge reports success under.</summary>
        PASS = NoError
    }

    /// <summary>The cal kit color values.</summary>
    public enum CalKitColor
    {
        /// <summary>BLACK.</summary>
        BLACK,
        /// <summary>Black.</summary>
        Black,
        /// <summary>GREEN.</summary>
        GREEN,
        /// <summary>UNKNOWN.</summary>
        UNKNOWN,
        /// <summary>Unknown.</summary>
        Unknown,
        /// <summary>USER.</summary>
        USER,
        /// <summary>WHITE.</summary>
        WHITE
    }

    /// <summary>The cal measurement type values.</summary>
    public enum CalMeasurementType
    {
        /// <summary>AfterSwap.</summary>
        AfterSwap,
        /// <summary>Assurance.</summary>
        Assurance,
        /// <summary>Device1Line.</summary>
        Device1Line,
        /// <summary>Device1Match.</summary>
        Device1Match,
        /// <summary>Device2Line.</summary>
        Device2Line,
        /// <summary>Device2Match.</summary>
        Device2Match,
        /// <summary>Device3Line.</summary>
        Device3Line,
        /// <summary>Device3Match.</summary>
        Device3Match,
        /// <summary>Device4Line.</summary>
        Device4Line,
        /// <summary>Device4Match.</summary>
        Device4Match,
        /// <summary>ForwardThruSmoothed.</summary>
        ForwardThruSmoothed,
        /// <summary>Get3TFRData.</summary>
        Get3TFRData,
        /// <summary>Isolation.</summary>
        Isolation,
        /// <summary>ISOLATION.</summary>
        ISOLATION,
        /// <summary>Line.</summary>
        Line,
        /// <summary>Load.</summary>
        Load,
        /// <summary>LOAD.</summary>
        LOAD,
        /// <summary>Load1S11A.</summary>
        Load1S11A,
        /// <summary>Load2.</summary>
        Load2,
        /// <summary>Load2S11A.</summary>
        Load2S11A,
        /// <summary>Load3.</summary>
        Load3,
        /// <summary>Load3S11A.</summary>
        Load3S11A,
        /// <summary>LRXMatch.</summary>
        LRXMatch,
        /// <summary>LRXOpen.</summary>
        LRXOpen,
        /// <summary>LRXShort.</summary>
        LRXShort,
        /// <summary>Match1.</summary>
        Match1,
        /// <summary>Match2.</summary>
        Match2,
        /// <summary>Match3.</summary>
        Match3,
        /// <summary>Match4.</summary>
        Match4,
        /// <summary>MeasDevice1Line.</summary>
        MeasDevice1Line,
        /// <summary>MeasDevice1Match.</summary>
        MeasDevice1Match,
        /// <summary>MeasDevice2Line.</summary>
        MeasDevice2Line,
        /// <summary>MeasDevice2Match.</summary>
        MeasDevice2Match,
        /// <summary>MeasDevice3Line.</summary>
        MeasDevice3Line,
        /// <summary>MeasRRaw.</summary>
        MeasRRaw,
        /// <summary>MeasXRaw.</summary>
        MeasXRaw,
        /// <summary>MixCalNoData3Port.</summary>
        MixCalNoData3Port,
        /// <summary>MixCalNoData4Port.</summary>
        MixCalNoData4Port,
        /// <summary>MixCalWithData4Port.</summary>
        MixCalWithData4Port,
        /// <summary>None.</summary>
        None,
        /// <summary>O.</summary>
        O,
        /// <summary>OffsetShort1.</summary>
        OffsetShort1,
        /// <summary>OffsetShort2.</summary>
        OffsetShort2,
        /// <summary>OffsetShort3.</summary>
        OffsetShort3,
        /// <summary>Open.</summary>
        Open,
        /// <summary>OPEN.</summary>
        OPEN,
        /// <summary>OpenS11A.</summary>
        OpenS11A,
        /// <summary>PseudoEvolveAction.</summary>
        PseudoEvolveAction,
        /// <summary>PseudoGoochAction.</summary>
        PseudoGoochAction,
        /// <summary>Q1.</summary>
        Q1,
        /// <summary>Q2.</summary>
        Q2,
        /// <summary>Q3.</summary>
        Q3,
        /// <summary>R2.</summary>
        R2,
        /// <summary>Reciprocal.</summary>
        Reciprocal,
        /// <summary>REFL_IN.</summary>
        REFL_IN,
        /// <summary>REFL_OUT.</summary>
        REFL_OUT,
        /// <summary>ReverseThruSmoothed.</summary>
        ReverseThruSmoothed,
        /// <summary>Short.</summary>
        Short,
        /// <summary>ShortS11A.</summary>
        ShortS11A,
        /// <summary>SlidingLoad1.</summary>
        SlidingLoad1,
        /// <summary>SlidingLoad2.</summary>
        SlidingLoad2,
        /// <summary>SlidingLoad3.</summary>
        SlidingLoad3,
        /// <summary>SlidingLoad4.</summary>
        SlidingLoad4,
        /// <summary>SlidingLoad5.</summary>
        SlidingLoad5,
        /// <summary>SlidingLoad6.</summary>
        SlidingLoad6,
        /// <summary>SOLR.</summary>
        SOLR,
        /// <summary>SOLT.</summary>
        SOLT,
        /// <summary>TFRFourPort2.</summary>
        TFRFourPort2,
        /// <summary>TFRFullExceptCorrecitonNoData.</summary>
        TFRFullExceptCorrecitonNoData,
        /// <summary>TFRFullExceptCorrection.</summary>
        TFRFullExceptCorrection,
        /// <summary>TFRFullFour.</summary>
        TFRFullFour,
        /// <summary>TFRFullOne.</summary>
        TFRFullOne,
        /// <summary>TFRFullThree.</summary>
        TFRFullThree,
        /// <summary>TFRFullTwo.</summary>
        TFRFullTwo,
        /// <summary>TFROnePort2.</summary>
        TFROnePort2,
        /// <summary>TFROnePort2Trans.</summary>
        TFROnePort2Trans,
        /// <summary>TFRThreePort2.</summary>
        TFRThreePort2,
        /// <summary>TFRThreePort2NoData.</summary>
        TFRThreePort2NoData,
        /// <summary>TFRThreePort2Trans.</summary>
        TFRThreePort2Trans,
        /// <summary>TFRTwoPort2.</summary>
        TFRTwoPort2,
        /// <summary>TFRTwoPort2Trans.</summary>
        TFRTwoPort2Trans,
        /// <summary>Through.</summary>
        Through,
        /// <summary>Through2.</summary>
        Through2,
        /// <summary>Through3.</summary>
        Through3,
        /// <summary>Through4.</summary>
        Through4,
        /// <summary>Thru11Forward.</summary>
        Thru11Forward,
        /// <summary>Thru22Forward.</summary>
        Thru22Forward,
        /// <summary>Thru33Forward.</summary>
        Thru33Forward,
        /// <summary>Thru44Forward.</summary>
        Thru44Forward,
        /// <summary>ThruSmoothed.</summary>
        ThruSmoothed,
        /// <summary>TRANS2.</summary>
        TRANS2,
        /// <summary>TRANS3.</summary>
        TRANS3,
        /// <summary>TRANS4.</summary>
        TRANS4,
        /// <summary>TransDirectCorrect.</summary>
        TransDirectCorrect,
        /// <summary>TransFwd.</summary>
        TransFwd,
        /// <summary>TRANSMISSION.</summary>
        TRANSMISSION,
        /// <summary>TransmissionCorrection.</summary>
        TransmissionCorrection,
        /// <summary>TrueThru.</summary>
        TrueThru,
        /// <summary>TruThrough.</summary>
        TruThrough,
        /// <summary>UnknownThru3Port.</summary>
        UnknownThru3Port,
        /// <summary>UnknownThru4Port.</summary>
        UnknownThru4Port,
        /// <summary>XTALK.</summary>
        XTALK,
        /// <summary>Thru, the name the completion bookkeeping reads for the thru a transmission measurement records as Through.</summary>
        Thru = Through,
        /// <summary>Transmission, the name the SOLX completed table keeps the thru under.</summary>
        Transmission = Through,
        /// <summary>SHORT_ALT1, the name the SSST completed table keeps offset short 1 under.</summary>
        SHORT_ALT1 = OffsetShort1,
        /// <summary>SHORT_ALT2, the name the SSST completed table keeps offset short 2 under.</summary>
        SHORT_ALT2 = OffsetShort2,
        /// <summary>SHORT_ALT3, the name the SSST completed table keeps offset short 3 under.</summary>
        SHORT_ALT3 = OffsetShort3,
        /// <summary>TRANS, the name the SSST completed table keeps the thru under.</summary>
        TRANS = Through,
        /// <summary>MeasSRaw, the name the SSLT completed table keeps offset short 1 under.</summary>
        MeasSRaw = OffsetShort1,
        /// <summary>MeasERaw, the name the SSLT completed table keeps offset short 2 under.</summary>
        MeasERaw = OffsetShort2,
        /// <summary>MeasLRaw, the name the SSLT completed table keeps the load under.</summary>
        MeasLRaw = Load,
        /// <summary>MeasTRaw, the name the SSLT completed table keeps the thru under.</summary>
        MeasTRaw = Through,
        /// <summary>MeasIsoRaw, the name the SSLT completed table keeps the isolation under.</summary>
        MeasIsoRaw = Isolation,
        /// <summary>Recip, the name the SOLX completed table keeps the reciprocal (unknown) thru under, which MeasureRecip records as TransFwd.</summary>
        Recip = TransFwd,
        /// <summary>ThruRecipThruOnly, the name the completion bookkeeping reads for the reciprocal thru (it sets the thru's reciprocal bit).</summary>
        ThruRecipThruOnly = TransFwd
    }

    /// <summary>The cal method values.</summary>
    public enum CalMethod
    {
        /// <summary>ACC1.</summary>
        ACC1,
        /// <summary>ACC2.</summary>
        ACC2,
        /// <summary>AutoCal.</summary>
        AutoCal,
        /// <summary>Cal_LRX.</summary>
        Cal_LRX,
        /// <summary>CalKit.</summary>
        CalKit,
        /// <summary>CMethod.</summary>
        CMethod,
        /// <summary>ComplexRatioUpdateAlreadyTakenThru.</summary>
        ComplexRatioUpdateAlreadyTakenThru,
        /// <summary>EnhancedCal.</summary>
        EnhancedCal,
        /// <summary>ForwardOnlyUpdateAlreadyTakenThru.</summary>
        ForwardOnlyUpdateAlreadyTakenThru,
        /// <summary>FULL3C2.</summary>
        FULL3C2,
        /// <summary>IFAutoCal.</summary>
        IFAutoCal,
        /// <summary>LMRBending.</summary>
        LMRBending,
        /// <summary>LRL.</summary>
        LRL,
        /// <summary>LRM.</summary>
        LRM,
        /// <summary>LRMAllmanOpen.</summary>
        LRMAllmanOpen,
        /// <summary>LRMMultiline.</summary>
        LRMMultiline,
        /// <summary>LRMVarReflect.</summary>
        LRMVarReflect,
        /// <summary>LRXSOLT.</summary>
        LRXSOLT,
        /// <summary>LRXSSST.</summary>
        LRXSSST,
        /// <summary>LRXTRLorU.</summary>
        LRXTRLorU,
        /// <summary>MechanicalSingleConnector.</summary>
        MechanicalSingleConnector,
        /// <summary>MechanicalSingleConnector_24Term.</summary>
        MechanicalSingleConnector_24Term,
        /// <summary>MethodThru.</summary>
        MethodThru,
        /// <summary>NoCal.</summary>
        NoCal,
        /// <summary>None.</summary>
        None,
        /// <summary>OptimalAutoCal.</summary>
        OptimalAutoCal,
        /// <summary>RESPONSE.</summary>
        RESPONSE,
        /// <summary>SelfCal.</summary>
        SelfCal,
        /// <summary>SLRM.</summary>
        SLRM,
        /// <summary>SOLR.</summary>
        SOLR,
        /// <summary>SOLT.</summary>
        SOLT,
        /// <summary>SOLX.</summary>
        SOLX,
        /// <summary>SSLT.</summary>
        SSLT,
        /// <summary>SSS.</summary>
        SSS,
        /// <summary>SSST.</summary>
        SSST,
        /// <summary>SSSY.</summary>
        SSSY,
        /// <summary>ThruErrBox.</summary>
        ThruErrBox,
        /// <summary>TOPSHELF2DEG.</summary>
        TOPSHELF2DEG,
        /// <summary>TopShelfCal.</summary>
        TopShelfCal,
        /// <summary>TradAutoCal.</summary>
        TradAutoCal,
        /// <summary>TRLBending.</summary>
        TRLBending,
        /// <summary>TRLOrient.</summary>
        TRLOrient,
        /// <summary>TRLorU.</summary>
        TRLorU,
        /// <summary>TRM.</summary>
        TRM,
        /// <summary>TrueThru.</summary>
        TrueThru,
        /// <summary>TunedSrc.</summary>
        TunedSrc,
        /// <summary>TwoPortsTwoStates.</summary>
        TwoPortsTwoStates,
        /// <summary>UnknownThru.</summary>
        UnknownThru,
        /// <summary>AC, the AutoCal as the cal-parameter checks name it.</summary>
        AC = AutoCal,
        /// <summary>ET, the AutoCal as the calibrator's choice of its active cal names it.</summary>
        ET = AutoCal,
        /// <summary>cmTRL, the AutoCal steps of a top shelf module as the cal's start names them.</summary>
        cmTRL = TOPSHELF2DEG,
        /// <summary>cmSOLT, the AutoCal steps of a sample adapter or airline as the cal's start names them (the traditional steps).</summary>
        cmSOLT = FULL3C2,
        /// <summary>TET, the top shelf AutoCal steps as the calibrator's choice of its active cal names them.</summary>
        TET = TOPSHELF2DEG
    }

    /// <summary>The cal mode values.</summary>
    public enum CalMode
    {
        /// <summary>CalBoth.</summary>
        CalBoth,
        /// <summary>CalSetGUIMode.</summary>
        CalSetGUIMode,
        /// <summary>eACAssistedCalForSpecifiedPortsOnly.</summary>
        eACAssistedCalForSpecifiedPortsOnly,
        /// <summary>FOUR_PORT.</summary>
        FOUR_PORT,
        /// <summary>NOT_SET.</summary>
        NOT_SET,
        /// <summary>ONE_WAY_A.</summary>
        ONE_WAY_A,
        /// <summary>ONE_WAY_SINGLE_PORT.</summary>
        ONE_WAY_SINGLE_PORT,
        /// <summary>REFLECTION.</summary>
        REFLECTION,
        /// <summary>SINGLE_PORT_NO_TEST_SET_EQUIP.</summary>
        SINGLE_PORT_NO_TEST_SET_EQUIP,
        /// <summary>SINGLE_PORT_TEST_SET_EQUIP.</summary>
        SINGLE_PORT_TEST_SET_EQUIP,
        /// <summary>TWO_PORT_NO_TEST_SET_EQUIP.</summary>
        TWO_PORT_NO_TEST_SET_EQUIP,
        /// <summary>TWO_PORT_TEST_SET_EQUIP.</summary>
        TWO_PORT_TEST_SET_EQUIP,
        /// <summary>UNDEFINED.</summary>
        UNDEFINED
    }

    /// <summary>The cal num values.</summary>
    public enum CalNum
    {
        /// <summary>A.</summary>
        A = 0,
        /// <summary>Cal0.</summary>
        Cal0 = 0,
        /// <summary>cal0.</summary>
        cal0 = 0,
        /// <summary>Cal_A.</summary>
        Cal_A = 0,
        /// <summary>CAL_ONE.</summary>
        CAL_ONE = 0,
        /// <summary>CALA.</summary>
        CALA = 0,
        /// <summary>CalA.</summary>
        CalA = 0,
        /// <summary>CalANum.</summary>
        CalANum = 0,
        /// <summary>CalNum_0.</summary>
        CalNum_0 = 0,
        /// <summary>CalNumA.</summary>
        CalNumA = 0,
        /// <summary>First.</summary>
        First = 0,
        /// <summary>One.</summary>
        One = 0,
        /// <summary>VBR1.</summary>
        VBR1 = 0,
        /// <summary>cal1, the first two-port subset as the subtype lookup counts from one.</summary>
        cal1 = 0,
        /// <summary>Cal1, the first two-port subset as the S-parameter and hybrid-cal code counts from one.</summary>
        Cal1 = 0,
        /// <summary>Cal_B.</summary>
        Cal_B = 1,
        /// <summary>CAL_TWO.</summary>
        CAL_TWO = 1,
        /// <summary>CALB.</summary>
        CALB = 1,
        /// <summary>CalB.</summary>
        CalB = 1,
        /// <summary>CalBNum.</summary>
        CalBNum = 1,
        /// <summary>CalNum1.</summary>
        CalNum1 = 1,
        /// <summary>CalNum_1.</summary>
        CalNum_1 = 1,
        /// <summary>CalNumB.</summary>
        CalNumB = 1,
        /// <summary>Second.</summary>
        Second = 1,
        /// <summary>Two.</summary>
        Two = 1,
        /// <summary>VBR2.</summary>
        VBR2 = 1,
        /// <summary>Cal2, the second two-port subset as the S-parameter and hybrid-cal code counts from one.</summary>
        Cal2 = 1,
        /// <summary>APP_LRX.</summary>
        APP_LRX = 3,
        /// <summary>Cal3Num.</summary>
        Cal3Num = 4
    }

    /// <summary>The cal port values.</summary>
    public enum CalPort
    {
        /// <summary>P1; single ports share their values with PortNumberEnum.</summary>
        P1 = 0,
        /// <summary>P2; single ports share their values with PortNumberEnum.</summary>
        P2 = 1,
        /// <summary>P3; single ports share their values with PortNumberEnum.</summary>
        P3 = 2,
        /// <summary>P4; single ports share their values with PortNumberEnum.</summary>
        P4 = 3,
        /// <summary>port1; single ports share their values with PortNumberEnum.</summary>
        port1 = 0,
        /// <summary>port2; single ports share their values with PortNumberEnum.</summary>
        port2 = 1,
        /// <summary>port3; single ports share their values with PortNumberEnum.</summary>
        port3 = 2,
        /// <summary>port4; single ports share their values with PortNumberEnum.</summary>
        port4 = 3,
        /// <summary>Port1; single ports share their values with PortNumberEnum.</summary>
        Port1 = 0,
        /// <summary>Port2; single ports share their values with PortNumberEnum.</summary>
        Port2 = 1,
        /// <summary>Port3; single ports share their values with PortNumberEnum.</summary>
        Port3 = 2,
        /// <summary>Port4; single ports share their values with PortNumberEnum.</summary>
        Port4 = 3,
        /// <summary>port12.</summary>
        port12,
        /// <summary>port13.</summary>
        port13,
        /// <summary>port14.</summary>
        port14,
        /// <summary>port23.</summary>
        port23,
        /// <summary>port24.</summary>
        port24,
        /// <summary>port34.</summary>
        port34,
        /// <summary>port123.</summary>
        port123,
        /// <summary>port124.</summary>
        port124,
        /// <summary>port134.</summary>
        port134,
        /// <summary>port234.</summary>
        port234,
        /// <summary>port1234.</summary>
        port1234,
        /// <summary>A.</summary>
        A,
        /// <summary>AB.</summary>
        AB,
        /// <summary>ABC.</summary>
        ABC,
        /// <summary>ABCD.</summary>
        ABCD,
        /// <summary>ABD.</summary>
        ABD,
        /// <summary>AC.</summary>
        AC,
        /// <summary>ACD.</summary>
        ACD,
        /// <summary>AD.</summary>
        AD,
        /// <summary>All.</summary>
        All,
        /// <summary>all.</summary>
        all,
        /// <summary>ALL_PORTS.</summary>
        ALL_PORTS,
        /// <summary>B.</summary>
        B,
        /// <summary>BC.</summary>
        BC,
        /// <summary>BCD.</summary>
        BCD,
        /// <summary>BD.</summary>
        BD,
        /// <summary>C.</summary>
        C,
        /// <summary>CD.</summary>
        CD,
        /// <summary>D.</summary>
        D,
        /// <summary>FourPort.</summary>
        FourPort,
        /// <summary>none.</summary>
        none,
        /// <summary>OneFour.</summary>
        OneFour,
        /// <summary>OnePort1.</summary>
        OnePort1,
        /// <summary>OnePort2.</summary>
        OnePort2,
        /// <summary>OneThree.</summary>
        OneThree,
        /// <summary>OneThreeFour.</summary>
        OneThreeFour,
        /// <summary>OneTwo.</summary>
        OneTwo,
        /// <summary>OneTwoFour.</summary>
        OneTwoFour,
        /// <summary>OneTwoThree.</summary>
        OneTwoThree,
        /// <summary>PORT_1.</summary>
        PORT_1,
        /// <summary>PORT_2.</summary>
        PORT_2,
        /// <summary>PORT_3.</summary>
        PORT_3,
        /// <summary>PortFour.</summary>
        PortFour,
        /// <summary>PortOne.</summary>
        PortOne,
        /// <summary>PORTS_1_2_AND_3.</summary>
        PORTS_1_2_AND_3,
        /// <summary>PORTS_1_2_AND_4.</summary>
        PORTS_1_2_AND_4,
        /// <summary>PORTS_1_3_AND_4.</summary>
        PORTS_1_3_AND_4,
        /// <summary>PORTS_1_AND_3.</summary>
        PORTS_1_AND_3,
        /// <summary>PORTS_1_AND_4.</summary>
        PORTS_1_AND_4,
        /// <summary>PORTS_2_3_AND_4.</summary>
        PORTS_2_3_AND_4,
        /// <summary>PORTS_2_AND_3.</summary>
        PORTS_2_AND_3,
        /// <summary>PORTS_2_AND_4.</summary>
        PORTS_2_AND_4,
        /// <summary>PORTS_3_AND_4.</summary>
        PORTS_3_AND_4,
        /// <summary>PortThree.</summary>
        PortThree,
        /// <summary>PortTwo.</summary>
        PortTwo,
        /// <summary>S13.</summary>
        S13,
        /// <summary>S14.</summary>
        S14,
        /// <summary>S23.</summary>
        S23,
        /// <summary>S24.</summary>
        S24,
        /// <summary>S34.</summary>
        S34,
        /// <summary>THREADA_DOWNTHREADB.</summary>
        THREADA_DOWNTHREADB,
        /// <summary>ThreeFour.</summary>
        ThreeFour,
        /// <summary>ThreePort123.</summary>
        ThreePort123,
        /// <summary>ThreePort124.</summary>
        ThreePort124,
        /// <summary>ThreePort134.</summary>
        ThreePort134,
        /// <summary>ThreePort234.</summary>
        ThreePort234,
        /// <summary>Thru12Port1RefPort2.</summary>
        Thru12Port1RefPort2,
        /// <summary>Thru13Port1RefPort3.</summary>
        Thru13Port1RefPort3,
        /// <summary>Thru14Port1RefPort4.</summary>
        Thru14Port1RefPort4,
        /// <summary>Thru23Port2RefPort3.</summary>
        Thru23Port2RefPort3,
        /// <summary>Thru24Port2RefPort4.</summary>
        Thru24Port2RefPort4,
        /// <summary>Thru34Port3RefPort4.</summary>
        Thru34Port3RefPort4,
        /// <summary>TwoFour.</summary>
        TwoFour,
        /// <summary>TwoThree.</summary>
        TwoThree,
        /// <summary>TwoThreeFour.</summary>
        TwoThreeFour,
        /// <summary>UNDEFINED.</summary>
        UNDEFINED,
        /// <summary>Undefined.</summary>
        Undefined,
        /// <summary>UNDEFINED0.</summary>
        UNDEFINED0,
        /// <summary>eRcvPort1.</summary>
        eRcvPort1,
        /// <summary>COMP_CAL_PORT_12.</summary>
        COMP_CAL_PORT_12 = port12,
        /// <summary>COMP_CAL_PORT_13.</summary>
        COMP_CAL_PORT_13 = port13,
        /// <summary>COMP_CAL_PORT_14.</summary>
        COMP_CAL_PORT_14 = port14,
        /// <summary>COMP_CAL_PORT_23.</summary>
        COMP_CAL_PORT_23 = port23,
        /// <summary>COMP_CAL_PORT_24.</summary>
        COMP_CAL_PORT_24 = port24,
        /// <summary>COMP_CAL_PORT_34.</summary>
        COMP_CAL_PORT_34 = port34,
        /// <summary>COMP_CAL_PORT_123.</summary>
        COMP_CAL_PORT_123 = port123,
        /// <summary>COMP_CAL_PORT_124.</summary>
        COMP_CAL_PORT_124 = port124,
        /// <summary>COMP_CAL_PORT_134.</summary>
        COMP_CAL_PORT_134 = port134,
        /// <summary>COMP_CAL_PORT_234.</summary>
        COMP_CAL_PORT_234 = port234,
        /// <summary>COMP_CAL_PORT_1234.</summary>
        COMP_CAL_PORT_1234 = port1234,
        /// <summary>Port12.</summary>
        Port12 = port12,
        /// <summary>Port13.</summary>
        Port13 = port13,
        /// <summary>Port14.</summary>
        Port14 = port14,
        /// <summary>Port23.</summary>
        Port23 = port23,
        /// <summary>Port24.</summary>
        Port24 = port24,
        /// <summary>Port34.</summary>
        Port34 = port34,
        /// <summary>Port123.</summary>
        Port123 = port123,
        /// <summary>Port124.</summary>
        Port124 = port124,
        /// <summary>Port134.</summary>
        Port134 = port134,
        /// <summary>Port234.</summary>
        Port234 = port234,
        /// <summary>Port1234.</summary>
        Port1234 = port1234,
        /// <summary>PORT_12.</summary>
        PORT_12 = port12,
        /// <summary>PORT_13.</summary>
        PORT_13 = port13,
        /// <summary>PORT_14.</summary>
        PORT_14 = port14,
        /// <summary>PORT_23.</summary>
        PORT_23 = port23,
        /// <summary>PORT_24.</summary>
        PORT_24 = port24,
        /// <summary>PORT_34.</summary>
        PORT_34 = port34,
        /// <summary>Ports12.</summary>
        Ports12 = port12,
        /// <summary>Ports13.</summary>
        Ports13 = port13,
        /// <summary>Ports14.</summary>
        Ports14 = port14,
        /// <summary>Ports23.</summary>
        Ports23 = port23,
        /// <summary>Ports24.</summary>
        Ports24 = port24,
        /// <summary>Ports34.</summary>
        Ports34 = port34,
        /// <summary>Ports123.</summary>
        Ports123 = port123,
        /// <summary>Ports124.</summary>
        Ports124 = port124,
        /// <summary>Ports134.</summary>
        Ports134 = port134,
        /// <summary>Ports234.</summary>
        Ports234 = port234,
        /// <summary>Ports1234.</summary>
        Ports1234 = port1234,
        /// <summary>PORTS_1_2.</summary>
        PORTS_1_2 = port12,
        /// <summary>PORTS_1_2_3.</summary>
        PORTS_1_2_3 = port123,
        /// <summary>PORTS_1_2_3_4.</summary>
        PORTS_1_2_3_4 = port1234,
        /// <summary>PORTS_1_2_4.</summary>
        PORTS_1_2_4 = port124,
        /// <summary>PORTS_1_3.</summary>
        PORTS_1_3 = port13,
        /// <summary>PORTS_1_3_4.</summary>
        PORTS_1_3_4 = port134,
        /// <summary>PORTS_1_4.</summary>
        PORTS_1_4 = port14,
        /// <summary>PORTS_2_3.</summary>
        PORTS_2_3 = port23,
        /// <summary>PORTS_2_3_4.</summary>
        PORTS_2_3_4 = port234,
        /// <summary>PORTS_2_4.</summary>
        PORTS_2_4 = port24,
        /// <summary>PORTS_1_AND_2, the flexible cal's name of ports 1 and 2.</summary>
        PORTS_1_AND_2 = port12,
        /// <summary>PORTS_3_4.</summary>
        PORTS_3_4 = port34,
        /// <summary>PORTS_12.</summary>
        PORTS_12 = port12,
        /// <summary>PORTS_13.</summary>
        PORTS_13 = port13,
        /// <summary>PORTS_14.</summary>
        PORTS_14 = port14,
        /// <summary>PORTS_23.</summary>
        PORTS_23 = port23,
        /// <summary>PORTS_24.</summary>
        PORTS_24 = port24,
        /// <summary>PORTS_34.</summary>
        PORTS_34 = port34,
        /// <summary>PORTS_123.</summary>
        PORTS_123 = port123,
        /// <summary>PORTS_124.</summary>
        PORTS_124 = port124,
        /// <summary>PORTS_134.</summary>
        PORTS_134 = port134,
        /// <summary>PORTS_234.</summary>
        PORTS_234 = port234,
        /// <summary>ptPort12.</summary>
        ptPort12 = port12,
        /// <summary>ptPort13.</summary>
        ptPort13 = port13,
        /// <summary>ptPort14.</summary>
        ptPort14 = port14,
        /// <summary>ptPort23.</summary>
        ptPort23 = port23,
        /// <summary>ptPort24.</summary>
        ptPort24 = port24,
        /// <summary>ptPort34.</summary>
        ptPort34 = port34,
        /// <summary>ptPort123.</summary>
        ptPort123 = port123,
        /// <summary>ptPort124.</summary>
        ptPort124 = port124,
        /// <summary>ptPort134.</summary>
        ptPort134 = port134,
        /// <summary>ptPort234.</summary>
        ptPort234 = port234,
        /// <summary>ptPort1234.</summary>
        ptPort1234 = port1234,
        /// <summary>VBR12.</summary>
        VBR12 = port12,
        /// <summary>VBR13.</summary>
        VBR13 = port13,
        /// <summary>VBR14.</summary>
        VBR14 = port14,
        /// <summary>VBR23.</summary>
        VBR23 = port23,
        /// <summary>VBR24.</summary>
        VBR24 = port24,
        /// <summary>VBR34.</summary>
        VBR34 = port34,
        /// <summary>COMP_CAL_PORT_1.</summary>
        COMP_CAL_PORT_1 = P1,
        /// <summary>COMP_CAL_PORT_2.</summary>
        COMP_CAL_PORT_2 = P2,
        /// <summary>COMP_CAL_PORT_3.</summary>
        COMP_CAL_PORT_3 = P3,
        /// <summary>COMP_CAL_PORT_4.</summary>
        COMP_CAL_PORT_4 = P4,
        /// <summary>ptPort1.</summary>
        ptPort1 = P1,
        /// <summary>ptPort2.</summary>
        ptPort2 = P2,
        /// <summary>ptPort3.</summary>
        ptPort3 = P3,
        /// <summary>ptPort4.</summary>
        ptPort4 = P4,
        /// <summary>SOLTPortFour.</summary>
        SOLTPortFour = P4,
        /// <summary>SOLTPortOne.</summary>
        SOLTPortOne = P1,
        /// <summary>SOLTPortOneToPortFour.</summary>
        SOLTPortOneToPortFour = port14,
        /// <summary>SOLTPortOneToPortThree.</summary>
        SOLTPortOneToPortThree = port13,
        /// <summary>SOLTPortOneToPortTwo.</summary>
        SOLTPortOneToPortTwo = port12,
        /// <summary>SOLTPortThree.</summary>
        SOLTPortThree = P3,
        /// <summary>SOLTPortThreeToPortFour.</summary>
        SOLTPortThreeToPortFour = port34,
        /// <summary>SOLTPortTwo.</summary>
        SOLTPortTwo = P2,
        /// <summary>SOLTPortTwoToPortFour.</summary>
        SOLTPortTwoToPortFour = port24,
        /// <summary>SOLTPortTwoToPortThree.</summary>
        SOLTPortTwoToPortThree = port23,
        /// <summary>S11, the reflection of port 1; used as the port's bit-field index.</summary>
        S11 = Port1,
        /// <summary>S22, the reflection of port 2.</summary>
        S22 = Port2,
        /// <summary>S33, the reflection of port 3.</summary>
        S33 = Port3,
        /// <summary>S44, the reflection of port 4.</summary>
        S44 = Port4,
        /// <summary>S12, the transmission path between ports 1 and 2 that a thru is recorded on.</summary>
        S12 = port12,
        /// <summary>One, port 1 as the AutoCal names it.</summary>
        One = P1,
        /// <summary>Two, port 2 as the AutoCal names it.</summary>
        Two = P2,
        /// <summary>Three, port 3 as the AutoCal names it.</summary>
        Three = P3,
        /// <summary>Four, port 4 as the AutoCal names it.</summary>
        Four = P4
    }

    /// <summary>The cal standard model values.</summary>
    public enum CalStandardModel
    {
        /// <summary>Load.</summary>
        Load,
        /// <summary>Match1.</summary>
        Match1,
        /// <summary>Match2.</summary>
        Match2,
        /// <summary>Match3.</summary>
        Match3,
        /// <summary>Match4.</summary>
        Match4,
        /// <summary>OffsetShort1.</summary>
        OffsetShort1,
        /// <summary>OffsetShort2.</summary>
        OffsetShort2,
        /// <summary>Open.</summary>
        Open,
        /// <summary>Short.</summary>
        Short,
        /// <summary>Short_Hard.</summary>
        Short_Hard,
        /// <summary>SlidingLoad1.</summary>
        SlidingLoad1,
        /// <summary>SlidingLoad2.</summary>
        SlidingLoad2,
        /// <summary>SlidingLoad3.</summary>
        SlidingLoad3,
        /// <summary>SlidingLoad4.</summary>
        SlidingLoad4,
        /// <summary>SlidingLoad5.</summary>
        SlidingLoad5,
        /// <summary>SlidingLoad6.</summary>
        SlidingLoad6,
        /// <summary>WideBandLoad.</summary>
        WideBandLoad,
        /// <summary>WideBandSlidingLoad.</summary>
        WideBandSlidingLoad
    }

    /// <summary>The cal type values.</summary>
    public enum CalType
    {
        /// <summary>ADAPTER_CAL.</summary>
        ADAPTER_CAL,
        /// <summary>AdapterRemoval.</summary>
        AdapterRemoval,
        /// <summary>ALRM_IMPROVED.</summary>
        ALRM_IMPROVED,
        /// <summary>APCPortExtension.</summary>
        APCPortExtension,
        /// <summary>ARRR.</summary>
        ARRR,
        /// <summary>ASOL.</summary>
        ASOL,
        /// <summary>ASOT.</summary>
        ASOT,
        /// <summary>ATRL.</summary>
        ATRL,
        /// <summary>ATRM.</summary>
        ATRM,
        /// <summary>ATRT.</summary>
        ATRT,
        /// <summary>ATTX.</summary>
        ATTX,
        /// <summary>ATXR.</summary>
        ATXR,
        /// <summary>ATXT.</summary>
        ATXT,
        /// <summary>AutoalignP4.</summary>
        AutoalignP4,
        /// <summary>AutoCal.</summary>
        AutoCal,
        /// <summary>AXXX.</summary>
        AXXX,
        /// <summary>CalKitEdit.</summary>
        CalKitEdit,
        /// <summary>CALTYPE_T_NOCAL.</summary>
        CALTYPE_T_NOCAL,
        /// <summary>CALTYPE_T_OPEN.</summary>
        CALTYPE_T_OPEN,
        /// <summary>CALTYPE_T_OSLT.</summary>
        CALTYPE_T_OSLT,
        /// <summary>CALTYPE_T_OSSLT.</summary>
        CALTYPE_T_OSSLT,
        /// <summary>CALTYPE_T_OSSLTTHRU.</summary>
        CALTYPE_T_OSSLTTHRU,
        /// <summary>CALTYPE_T_REFLECTION.</summary>
        CALTYPE_T_REFLECTION,
        /// <summary>CALTYPE_T_SHORT.</summary>
        CALTYPE_T_SHORT,
        /// <summary>CALTYPE_T_SOLT.</summary>
        CALTYPE_T_SOLT,
        /// <summary>CALTYPE_T_SSLT.</summary>
        CALTYPE_T_SSLT,
        /// <summary>CALTYPE_T_THRU.</summary>
        CALTYPE_T_THRU,
        /// <summary>CALTYPE_T_TRL.</summary>
        CALTYPE_T_TRL,
        /// <summary>ConfigureAdapterRemoval.</summary>
        ConfigureAdapterRemoval,
        /// <summary>ctFourPort.</summary>
        ctFourPort,
        /// <summary>ctFourPortReflectOnly.</summary>
        ctFourPortReflectOnly,
        /// <summary>ctFullTwoPort.</summary>
        ctFullTwoPort,
        /// <summary>ctFullTwoPort_R.</summary>
        ctFullTwoPort_R,
        /// <summary>ctFullTwoPort_RX.</summary>
        ctFullTwoPort_RX,
        /// <summary>ctIsolation.</summary>
        ctIsolation,
        /// <summary>ctLRC.</summary>
        ctLRC,
        /// <summary>ctLRC_R.</summary>
        ctLRC_R,
        /// <summary>ctLRC_RX.</summary>
        ctLRC_RX,
        /// <summary>ctOneOrTwoPort.</summary>
        ctOneOrTwoPort,
        /// <summary>ctThreePort.</summary>
        ctThreePort,
        /// <summary>ctTransmission.</summary>
        ctTransmission,
        /// <summary>ECal.</summary>
        ECal,
        /// <summary>EmbeddingDeEmbedding.</summary>
        EmbeddingDeEmbedding,
        /// <summary>FOUR_PORT.</summary>
        FOUR_PORT,
        /// <summary>FOURPORT.</summary>
        FOURPORT,
        /// <summary>Fourportcal.</summary>
        Fourportcal,
        /// <summary>FourPortCalTypeMTL.</summary>
        FourPortCalTypeMTL,
        /// <summary>FourPortCalTypeThreePort.</summary>
        FourPortCalTypeThreePort,
        /// <summary>FourPortOneTRTestSetFullTNE.</summary>
        FourPortOneTRTestSetFullTNE,
        /// <summary>FourPortOneTRTestSetIsolationTNE.</summary>
        FourPortOneTRTestSetIsolationTNE,
        /// <summary>FourPortOneTRTestSetSingleTNE.</summary>
        FourPortOneTRTestSetSingleTNE,
        /// <summary>FourPortResp.</summary>
        FourPortResp,
        /// <summary>FourPortThreePortLRXCal.</summary>
        FourPortThreePortLRXCal,
        /// <summary>FRCal.</summary>
        FRCal,
        /// <summary>FrequencyConv.</summary>
        FrequencyConv,
        /// <summary>FRLPlus.</summary>
        FRLPlus,
        /// <summary>Full2Port.</summary>
        Full2Port,
        /// <summary>FULL24.</summary>
        FULL24,
        /// <summary>FULL40.</summary>
        FULL40,
        /// <summary>FullA.</summary>
        FullA,
        /// <summary>FullEightTerm.</summary>
        FullEightTerm,
        /// <summary>FullOnePortWithAdapterRemoval.</summary>
        FullOnePortWithAdapterRemoval,
        /// <summary>FullPort1.</summary>
        FullPort1,
        /// <summary>FullReflection1Port.</summary>
        FullReflection1Port,
        /// <summary>FullReflection2Port.</summary>
        FullReflection2Port,
        /// <summary>FullTwoPort.</summary>
        FullTwoPort,
        /// <summary>FullTwoPortWithIsolation.</summary>
        FullTwoPortWithIsolation,
        /// <summary>FullTwoPortWithUnknownThru.</summary>
        FullTwoPortWithUnknownThru,
        /// <summary>Gain.</summary>
        Gain,
        /// <summary>kFOPForwardOpenShort.</summary>
        kFOPForwardOpenShort,
        /// <summary>kFOPOnePort3TSR.</summary>
        kFOPOnePort3TSR,
        /// <summary>kFOPOnePort5TSR.</summary>
        kFOPOnePort5TSR,
        /// <summary>kFOPOnePort7TSR.</summary>
        kFOPOnePort7TSR,
        /// <summary>kFS2Path2PortBothDividedByRef.</summary>
        kFS2Path2PortBothDividedByRef,
        /// <summary>kFS2Path2PortForward.</summary>
        kFS2Path2PortForward,
        /// <summary>kFS2Path2PortForwardDividedByRef.</summary>
        kFS2Path2PortForwardDividedByRef,
        /// <summary>kFS2Path2PortReverse.</summary>
        kFS2Path2PortReverse,
        /// <summary>kFS2Path2PortReverseDividedByRef.</summary>
        kFS2Path2PortReverseDividedByRef,
        /// <summary>kFS2Path3Port.</summary>
        kFS2Path3Port,
        /// <summary>kFSLRR8SR6RRR.</summary>
        kFSLRR8SR6RRR,
        /// <summary>kFSLRR8SR6RRR40TL.</summary>
        kFSLRR8SR6RRR40TL,
        /// <summary>LINEAR5.</summary>
        LINEAR5,
        /// <summary>LRLR.</summary>
        LRLR,
        /// <summary>LRLX.</summary>
        LRLX,
        /// <summary>LRRM.</summary>
        LRRM,
        /// <summary>LRRX.</summary>
        LRRX,
        /// <summary>LRX.</summary>
        LRX,
        /// <summary>LRX2Port.</summary>
        LRX2Port,
        /// <summary>LRX2PortT.</summary>
        LRX2PortT,
        /// <summary>LRX3OT.</summary>
        LRX3OT,
        /// <summary>LRX3Thru.</summary>
        LRX3Thru,
        /// <summary>LRXX.</summary>
        LRXX,
        /// <summary>MA_FullReflection2Port.</summary>
        MA_FullReflection2Port,
        /// <summary>MA_OSL.</summary>
        MA_OSL,
        /// <summary>MA_Reflection2Port.</summary>
        MA_Reflection2Port,
        /// <summary>MA_Transmission.</summary>
        MA_Transmission,
        /// <summary>MA_Twelveterm.</summary>
        MA_Twelveterm,
        /// <summary>MixedModeTwoPort.</summary>
        MixedModeTwoPort,
        /// <summary>MultiPort.</summary>
        MultiPort,
        /// <summary>NONE.</summary>
        NONE,
        /// <summary>NWayPower.</summary>
        NWayPower,
        /// <summary>NWayPowerCalFactorWithIso.</summary>
        NWayPowerCalFactorWithIso,
        /// <summary>NWayPowerExtended.</summary>
        NWayPowerExtended,
        /// <summary>NWayPowerExtendedWithIso.</summary>
        NWayPowerExtendedWithIso,
        /// <summary>NWayPowerWithCalFactor.</summary>
        NWayPowerWithCalFactor,
        /// <summary>NWayPowerWithIso.</summary>
        NWayPowerWithIso,
        /// <summary>ONE_PATH_2_PORT_FORWARD.</summary>
        ONE_PATH_2_PORT_FORWARD,
        /// <summary>ONE_PATH_2_PORT_REVERSE.</summary>
        ONE_PATH_2_PORT_REVERSE,
        /// <summary>ONE_PORT_ARRAY.</summary>
        ONE_PORT_ARRAY,
        /// <summary>ONE_PORT_CAGE.</summary>
        ONE_PORT_CAGE,
        /// <summary>ONE_PORT_ONLY.</summary>
        ONE_PORT_ONLY,
        /// <summary>ONE_PORT_POW_SWEPT.</summary>
        ONE_PORT_POW_SWEPT,
        /// <summary>OneDomain.</summary>
        OneDomain,
        /// <summary>OneDomainS11openS21thru.</summary>
        OneDomainS11openS21thru,
        /// <summary>OneDomainS11shortS21reverse.</summary>
        OneDomainS11shortS21reverse,
        /// <summary>OnePath.</summary>
        OnePath,
        /// <summary>ONEPATH2PORT.</summary>
        ONEPATH2PORT,
        /// <summary>OnePathTwoPortForward.</summary>
        OnePathTwoPortForward,
        /// <summary>OnePathTwoPortReverse.</summary>
        OnePathTwoPortReverse,
        /// <summary>OnePortNormalization.</summary>
        OnePortNormalization,
        /// <summary>OnePortS11.</summary>
        OnePortS11,
        /// <summary>OpenOnly.</summary>
        OpenOnly,
        /// <summary>OSL.</summary>
        OSL,
        /// <summary>PARTIAL_4_PORT.</summary>
        PARTIAL_4_PORT,
        /// <summary>PartialFourPort.</summary>
        PartialFourPort,
        /// <summary>PicoVNAFourPortWithIsoInT.</summary>
        PicoVNAFourPortWithIsoInT,
        /// <summary>PortExtension.</summary>
        PortExtension,
        /// <summary>POWER.</summary>
        POWER,
        /// <summary>ReceiverRefl.</summary>
        ReceiverRefl,
        /// <summary>ReceiverTrans.</summary>
        ReceiverTrans,
        /// <summary>Recip.</summary>
        Recip,
        /// <summary>REFLECTION.</summary>
        REFLECTION,
        /// <summary>Reflection1Port.</summary>
        Reflection1Port,
        /// <summary>Reflection2Port.</summary>
        Reflection2Port,
        /// <summary>REFLECTION_SHORT_OPEN_LOAD.</summary>
        REFLECTION_SHORT_OPEN_LOAD,
        /// <summary>RespAdapter.</summary>
        RespAdapter,
        /// <summary>RespFull1.</summary>
        RespFull1,
        /// <summary>RespFull2.</summary>
        RespFull2,
        /// <summary>RespFull3.</summary>
        RespFull3,
        /// <summary>RespFull4.</summary>
        RespFull4,
        /// <summary>RespIsolation.</summary>
        RespIsolation,
        /// <summary>RESPONSE.</summary>
        RESPONSE,
        /// <summary>Response.</summary>
        Response,
        /// <summary>RESPONSE2P.</summary>
        RESPONSE2P,
        /// <summary>RESPONSE_3PORT_LRX.</summary>
        RESPONSE_3PORT_LRX,
        /// <summary>RESPONSE_4PORT_LRX.</summary>
        RESPONSE_4PORT_LRX,
        /// <summary>Response_Isol.</summary>
        Response_Isol,
        /// <summary>Response_Recip.</summary>
        Response_Recip,
        /// <summary>RespOpen.</summary>
        RespOpen,
        /// <summary>RespPortExtension.</summary>
        RespPortExtension,
        /// <summary>RespShort.</summary>
        RespShort,
        /// <summary>RespThru.</summary>
        RespThru,
        /// <summary>RL2Port1Open.</summary>
        RL2Port1Open,
        /// <summary>RL2Port1Short.</summary>
        RL2Port1Short,
        /// <summary>RL2Port2Open.</summary>
        RL2Port2Open,
        /// <summary>RL2Port2Short.</summary>
        RL2Port2Short,
        /// <summary>RRCFullTwoPortCalMatchA.</summary>
        RRCFullTwoPortCalMatchA,
        /// <summary>RRCResponse2PortRMatchedReflBToAPath.</summary>
        RRCResponse2PortRMatchedReflBToAPath,
        /// <summary>RRCResponse2PortRMatchedReflectA.</summary>
        RRCResponse2PortRMatchedReflectA,
        /// <summary>RRRT.</summary>
        RRRT,
        /// <summary>RRSR.</summary>
        RRSR,
        /// <summary>RRST.</summary>
        RRST,
        /// <summary>RRXX.</summary>
        RRXX,
        /// <summary>SAME_CONFIG.</summary>
        SAME_CONFIG,
        /// <summary>Slt.</summary>
        Slt,
        /// <summary>SOLR.</summary>
        SOLR,
        /// <summary>SOLT.</summary>
        SOLT,
        /// <summary>SOLT1.</summary>
        SOLT1,
        /// <summary>SOLT2.</summary>
        SOLT2,
        /// <summary>Solx.</summary>
        Solx,
        /// <summary>SOLX.</summary>
        SOLX,
        /// <summary>SOLX1.</summary>
        SOLX1,
        /// <summary>SOTL.</summary>
        SOTL,
        /// <summary>SSST.</summary>
        SSST,
        /// <summary>SSST12.</summary>
        SSST12,
        /// <summary>SSST1234.</summary>
        SSST1234,
        /// <summary>Sst.</summary>
        Sst,
        /// <summary>Tarr.</summary>
        Tarr,
        /// <summary>Tarr2Port.</summary>
        Tarr2Port,
        /// <summary>TarrRespWithIsolation.</summary>
        TarrRespWithIsolation,
        /// <summary>TFRL.</summary>
        TFRL,
        /// <summary>THREE_PORT.</summary>
        THREE_PORT,
        /// <summary>ThreePort.</summary>
        ThreePort,
        /// <summary>THREEPORT_SPLITTER.</summary>
        THREEPORT_SPLITTER,
        /// <summary>Threeportcal.</summary>
        Threeportcal,
        /// <summary>ThreePortOT.</summary>
        ThreePortOT,
        /// <summary>ThreePortOTThruOnly.</summary>
        ThreePortOTThruOnly,
        /// <summary>ThreePortT.</summary>
        ThreePortT,
        /// <summary>Thru.</summary>
        Thru,
        /// <summary>ThruEnhancedResponse.</summary>
        ThruEnhancedResponse,
        /// <summary>ThruErrBox.</summary>
        ThruErrBox,
        /// <summary>ThruOnly.</summary>
        ThruOnly,
        /// <summary>ThruSubClassification.</summary>
        ThruSubClassification,
        /// <summary>ThruSubClassificationP3P4.</summary>
        ThruSubClassificationP3P4,
        /// <summary>TOSM1.</summary>
        TOSM1,
        /// <summary>TOSM2.</summary>
        TOSM2,
        /// <summary>TOSM3.</summary>
        TOSM3,
        /// <summary>TOSM4.</summary>
        TOSM4,
        /// <summary>TOSM5.</summary>
        TOSM5,
        /// <summary>TRANS.</summary>
        TRANS,
        /// <summary>TransAcqNBAF.</summary>
        TransAcqNBAF,
        /// <summary>TransAcqNBAR.</summary>
        TransAcqNBAR,
        /// <summary>TransAcqNRPR.</summary>
        TransAcqNRPR,
        /// <summary>Transmission.</summary>
        Transmission,
        /// <summary>TRANSMISSION_FREQUENCY_RESPONSE_BOTH.</summary>
        TRANSMISSION_FREQUENCY_RESPONSE_BOTH,
        /// <summary>TRANSMISSION_FREQUENCY_RESPONSE_FORWARD.</summary>
        TRANSMISSION_FREQUENCY_RESPONSE_FORWARD,
        /// <summary>TRANSMISSION_FREQUENCY_RESPONSE_REVERSE.</summary>
        TRANSMISSION_FREQUENCY_RESPONSE_REVERSE,
        /// <summary>TransRefl.</summary>
        TransRefl,
        /// <summary>Trl.</summary>
        Trl,
        /// <summary>TRL2.</summary>
        TRL2,
        /// <summary>Trl2.</summary>
        Trl2,
        /// <summary>Trl3.</summary>
        Trl3,
        /// <summary>Trl4.</summary>
        Trl4,
        /// <summary>TRLL.</summary>
        TRLL,
        /// <summary>TRLM.</summary>
        TRLM,
        /// <summary>TRLT.</summary>
        TRLT,
        /// <summary>TRLTWOPORT.</summary>
        TRLTWOPORT,
        /// <summary>TRLX.</summary>
        TRLX,
        /// <summary>TRM.</summary>
        TRM,
        /// <summary>TTST.</summary>
        TTST,
        /// <summary>TTTT.</summary>
        TTTT,
        /// <summary>TWELVE_TERM.</summary>
        TWELVE_TERM,
        /// <summary>Twelveterm.</summary>
        Twelveterm,
        /// <summary>TWO_PATH_3_PORT.</summary>
        TWO_PATH_3_PORT,
        /// <summary>TWO_PORT_ADAPTERS.</summary>
        TWO_PORT_ADAPTERS,
        /// <summary>TWO_PORT_ADAPTERS_ONE_PORT.</summary>
        TWO_PORT_ADAPTERS_ONE_PORT,
        /// <summary>TWO_PORT_ARRAY.</summary>
        TWO_PORT_ARRAY,
        /// <summary>TWO_PORT_CAGE.</summary>
        TWO_PORT_CAGE,
        /// <summary>TWO_PORT_NO_CAL.</summary>
        TWO_PORT_NO_CAL,
        /// <summary>TWO_PORT_POW_SWEPT.</summary>
        TWO_PORT_POW_SWEPT,
        /// <summary>TWO_SUB_TWO_PORT.</summary>
        TWO_SUB_TWO_PORT,
        /// <summary>TWO_SUB_TWO_PORT_POW_SWEPT.</summary>
        TWO_SUB_TWO_PORT_POW_SWEPT,
        /// <summary>TwoDomain.</summary>
        TwoDomain,
        /// <summary>TwoDomainS11openS12thru.</summary>
        TwoDomainS11openS12thru,
        /// <summary>TwoDomainS21forward.</summary>
        TwoDomainS21forward,
        /// <summary>TwoPortAllTNE.</summary>
        TwoPortAllTNE,
        /// <summary>TwoPortCalibration.</summary>
        TwoPortCalibration,
        /// <summary>TwoPortEightTermWithIsolation.</summary>
        TwoPortEightTermWithIsolation,
        /// <summary>TwoPortForward.</summary>
        TwoPortForward,
        /// <summary>TwoPortOT.</summary>
        TwoPortOT,
        /// <summary>TwoPortReflectRespIso.</summary>
        TwoPortReflectRespIso,
        /// <summary>TwoPortReflectTrans.</summary>
        TwoPortReflectTrans,
        /// <summary>TwoPortReflectTransNorm.</summary>
        TwoPortReflectTransNorm,
        /// <summary>TwoPortReverse.</summary>
        TwoPortReverse,
        /// <summary>TwoPortS11inS11outCoupler.</summary>
        TwoPortS11inS11outCoupler,
        /// <summary>TwoPortS11inS22outCoupler.</summary>
        TwoPortS11inS22outCoupler,
        /// <summary>TwoPortS11open.</summary>
        TwoPortS11open,
        /// <summary>TwoPortS11thru.</summary>
        TwoPortS11thru,
        /// <summary>TwoPortS22inS11outCoupler.</summary>
        TwoPortS22inS11outCoupler,
        /// <summary>TwoPortSOLT2.</summary>
        TwoPortSOLT2,
        /// <summary>TwoPortThru.</summary>
        TwoPortThru,
        /// <summary>UNDEFINED.</summary>
        UNDEFINED,
        /// <summary>UOSM1.</summary>
        UOSM1,
        /// <summary>UserCalc.</summary>
        UserCalc,
        /// <summary>USLR.</summary>
        USLR,
        /// <summary>USOLT.</summary>
        USOLT,
        /// <summary>CalType_RESPONSE.</summary>
        CalType_RESPONSE = RESPONSE,
        /// <summary>RRRR, the needed-bits name of the full one-port type.</summary>
        RRRR = FullPort1,
        /// <summary>UnknownThru, the completeness-check name of the full one-port type.</summary>
        UnknownThru = FullPort1,
        /// <summary>ONE_PORT, the embedding and full-term-check name of the full one-port type.</summary>
        ONE_PORT = FullPort1,
        /// <summary>RRSS, the needed-bits name of the full two-port type (standards on every cal port and the thru).</summary>
        RRSS = FullTwoPort,
        /// <summary>FourPortOT, the completeness-check name of the full two-port type (every cal port and the thru).</summary>
        FourPortOT = FullTwoPort,
        /// <summary>TwoPortT, the completeness-check name of the thru response type (judged on the thru only).</summary>
        TwoPortT = Response,
        /// <summary>CALIBRATION, the full two-port cal adapter removal takes as input.</summary>
        CALIBRATION = FullTwoPort,
        /// <summary>eTwelveTerm, the full two-port (12-term) cal as adapter removal and the 2-port reflection check name it.</summary>
        eTwelveTerm = FullTwoPort,
        /// <summary>TWO_PORT, the embedding and full-term-check name of the full two-port type.</summary>
        TWO_PORT = FullTwoPort,
        /// <summary>FULLTWOPORT, the full two-port cal as the AutoCal names it.</summary>
        FULLTWOPORT = FullTwoPort,
        /// <summary>SINGLEPORT, the one-port cal as the AutoCal names it.</summary>
        SINGLEPORT = FullPort1,
        /// <summary>TwoPort, the full two-port cal as the AutoCal steps name it.</summary>
        TwoPort = FullTwoPort,
        /// <summary>OnePort, the one-port cal as the AutoCal settings name it.</summary>
        OnePort = FullPort1,
        /// <summary>FullOnePort, the one-port cal as the AutoCal steps name it.</summary>
        FullOnePort = FullPort1,
        /// <summary>LRLM, the needed-bits name of the full two-port type under an LRX method (line, reflect, line or match).</summary>
        LRLM = FullTwoPort,
        /// <summary>Oneportcal, the one-port cal as the hybrid cal names it.</summary>
        Oneportcal = FullPort1,
        /// <summary>Twoportcal, the full two-port cal as the hybrid cal names it.</summary>
        Twoportcal = FullTwoPort,
        /// <summary>ONE_PORT_S22, the full two-port cal network extraction takes as input (both cals, or the active cal for type D).</summary>
        ONE_PORT_S22 = FullTwoPort,
        /// <summary>FULL12, the full two-port (12-term) cal as the channel text export labels it (12.TERM.CAL).</summary>
        FULL12 = FullTwoPort,
        /// <summary>kFSLRR, the full two-port (12-term) cal as the trace data file labels it (12.TERM.CAL).</summary>
        kFSLRR = FullTwoPort,
        /// <summary>REFLECTION_ONLY, the full one-port (reflection only) cal as the channel text export labels it (REFLECTION.ONLY).</summary>
        REFLECTION_ONLY = FullPort1,
        /// <summary>kFOPReflectionOnly, the full one-port (reflection only) cal as the trace data file labels it (REFLECTION.ONLY).</summary>
        kFOPReflectionOnly = FullPort1
    }

    /// <summary>The cal type sub set values.</summary>
    public enum CalTypeSubSet
    {
        /// <summary>cst1Port.</summary>
        cst1Port,
        /// <summary>cst2Port.</summary>
        cst2Port,
        /// <summary>cst3Port.</summary>
        cst3Port,
        /// <summary>cst4Port.</summary>
        cst4Port,
        /// <summary>cstIsolation.</summary>
        cstIsolation,
        /// <summary>cstLRC.</summary>
        cstLRC,
        /// <summary>cstTransmission.</summary>
        cstTransmission
    }

    /// <summary>The cal xconfig values.</summary>
    public enum CalXConfig
    {
        /// <summary>CalSetA, index 0 of the auto-cal configuration collection.</summary>
        CalSetA,
        /// <summary>CalSetB, index 1 of the auto-cal configuration collection.</summary>
        CalSetB,
        /// <summary>twoPort, the first set (A).</summary>
        twoPort = CalSetA,
        /// <summary>threePort, the second set (B).</summary>
        threePort = CalSetB,
        /// <summary>CAL_B.</summary>
        CAL_B,
        /// <summary>CalBoth.</summary>
        CalBoth,
        /// <summary>Config1.</summary>
        Config1,
        /// <summary>Config2.</summary>
        Config2,
        /// <summary>NONE_NORMAL, the set a normal (no true thru) AutoCal starts from: the first set (A).</summary>
        NONE_NORMAL = CalSetA,
        /// <summary>CalA, the first set (A).</summary>
        CalA = CalSetA,
        /// <summary>Pri, the primary set: the first set (A).</summary>
        Pri = CalSetA,
        /// <summary>PORT1, the set of a single-port AutoCal: the first set (A).</summary>
        PORT1 = CalSetA,
        /// <summary>PORT1PORT2, the set of a two-port AutoCal: the first set (A).</summary>
        PORT1PORT2 = CalSetA,
        /// <summary>THRU, the set of the thru that follows the first cal (its CalUsed says whether cal B is used): the second set (B).</summary>
        THRU = CalSetB
    }

    /// <summary>The circuit type values.</summary>
    public enum CircuitType
    {
        /// <summary>CAPACITANCE.</summary>
        CAPACITANCE,
        /// <summary>COPLANAR_WAVEGUIDE.</summary>
        COPLANAR_WAVEGUIDE,
        /// <summary>DELAY_LINE.</summary>
        DELAY_LINE,
        /// <summary>INDUCTANCE.</summary>
        INDUCTANCE,
        /// <summary>none.</summary>
        none,
        /// <summary>PARALLEL_RESISTANCE.</summary>
        PARALLEL_RESISTANCE,
        /// <summary>PHASE_SHIFT_LINE.</summary>
        PHASE_SHIFT_LINE,
        /// <summary>PHASE_SHIFT_LINE_2.</summary>
        PHASE_SHIFT_LINE_2,
        /// <summary>REFLECT_LINE.</summary>
        REFLECT_LINE,
        /// <summary>S2P_FILE.</summary>
        S2P_FILE,
        /// <summary>S4P_FILE.</summary>
        S4P_FILE,
        /// <summary>SERIES_RESISTANCE.</summary>
        SERIES_RESISTANCE,
        /// <summary>STRIPLINE.</summary>
        STRIPLINE,
        /// <summary>THREE_PORT_COPLANAR_WAVEGUIDE.</summary>
        THREE_PORT_COPLANAR_WAVEGUIDE,
        /// <summary>THREE_PORT_SHORTCKT.</summary>
        THREE_PORT_SHORTCKT,
        /// <summary>THREE_PORT_STRIPLINE.</summary>
        THREE_PORT_STRIPLINE,
        /// <summary>THREE_PORT_TRANSMISSION_LINE.</summary>
        THREE_PORT_TRANSMISSION_LINE,
        /// <summary>THRU_LINE.</summary>
        THRU_LINE,
        /// <summary>TRANSMISSION_LINE.</summary>
        TRANSMISSION_LINE,
        /// <summary>TRANSMISSION_LINE_2.</summary>
        TRANSMISSION_LINE_2,
        /// <summary>eResistor.</summary>
        eResistor,
        /// <summary>eBiasTeeHighVoltage.</summary>
        eBiasTeeHighVoltage,
        /// <summary>eBiasTeeLowVoltage.</summary>
        eBiasTeeLowVoltage,
        /// <summary>eModCrossover.</summary>
        eModCrossover,
        /// <summary>eFrequencyRatioTerm.</summary>
        eFrequencyRatioTerm,
        /// <summary>eFrequencyOffsetTerm.</summary>
        eFrequencyOffsetTerm,
        /// <summary>eConversionGainTerm.</summary>
        eConversionGainTerm,
        /// <summary>eCapacitorShunt.</summary>
        eCapacitorShunt,
        /// <summary>eCapacitorSeries.</summary>
        eCapacitorSeries,
        /// <summary>eCapacitorSeriesLc.</summary>
        eCapacitorSeriesLc,
        /// <summary>eIsoDual.</summary>
        eIsoDual,
        /// <summary>eSOLThru.</summary>
        eSOLThru,
        /// <summary>eLineSeries.</summary>
        eLineSeries,
        /// <summary>eInductorShunt.</summary>
        eInductorShunt,
        /// <summary>eInductorSeries.</summary>
        eInductorSeries,
        /// <summary>eModTestModulus.</summary>
        eModTestModulus,
        /// <summary>eMicrostrip.</summary>
        eMicrostrip,
        /// <summary>eILCoupler.</summary>
        eILCoupler,
        /// <summary>eStripline.</summary>
        eStripline,
        /// <summary>eGenCoupler.</summary>
        eGenCoupler,
        /// <summary>eS2PFile, the S2P file circuit.</summary>
        eS2PFile = S2P_FILE,
        /// <summary>eS4PFile, the S4P file circuit.</summary>
        eS4PFile = S4P_FILE
    }

    /// <summary>The connector sex values.</summary>
    public enum ConnectorSex
    {
        /// <summary>CONNECTOR_SEX_FEMALE.</summary>
        CONNECTOR_SEX_FEMALE,
        /// <summary>CONNECTOR_SEX_MALE.</summary>
        CONNECTOR_SEX_MALE,
        /// <summary>Female.</summary>
        Female = CONNECTOR_SEX_FEMALE,
        /// <summary>FEMALE.</summary>
        FEMALE = CONNECTOR_SEX_FEMALE,
        /// <summary>Male.</summary>
        Male = CONNECTOR_SEX_MALE,
        /// <summary>MALE.</summary>
        MALE = CONNECTOR_SEX_MALE,
        /// <summary>NEUTRAL.</summary>
        NEUTRAL = 6,
        /// <summary>None.</summary>
        None,
        /// <summary>NONE.</summary>
        NONE
    }

    /// <summary>The duttype values.</summary>
    public enum DUTType
    {
        /// <summary>DUT_FOUR_PORT.</summary>
        DUT_FOUR_PORT,
        /// <summary>DUT_ONE_PORT.</summary>
        DUT_ONE_PORT
    }

    /// <summary>The dielectric values.</summary>
    public enum DielectricEnum
    {
        /// <summary>AIR_1_00065.</summary>
        AIR_1_00065,
        /// <summary>MICROPOROUS_TEFLON_1_69.</summary>
        MICROPOROUS_TEFLON_1_69,
        /// <summary>OTHER.</summary>
        OTHER,
        /// <summary>POLYETHYLENE_2_26.</summary>
        POLYETHYLENE_2_26,
        /// <summary>TEFLON_2_10.</summary>
        TEFLON_2_10
    }

    /// <summary>The embed type values.</summary>
    public enum EmbedType
    {
        /// <summary>none.</summary>
        none,
        /// <summary>eSeries.</summary>
        eSeries
    }

    /// <summary>The error terms values.</summary>
    public enum ErrorTerms
    {
        /// <summary>CoeffOne.</summary>
        CoeffOne,
        /// <summary>CoeffTwo.</summary>
        CoeffTwo,
        /// <summary>CoeffThree.</summary>
        CoeffThree,
        /// <summary>CoeffFour.</summary>
        CoeffFour,
        /// <summary>CoeffFive.</summary>
        CoeffFive,
        /// <summary>CoeffSix.</summary>
        CoeffSix,
        /// <summary>CoeffSeven.</summary>
        CoeffSeven,
        /// <summary>CoeffEight.</summary>
        CoeffEight,
        /// <summary>CoeffNine.</summary>
        CoeffNine,
        /// <summary>CoeffTen.</summary>
        CoeffTen,
        /// <summary>CoeffEleven.</summary>
        CoeffEleven,
        /// <summary>CoeffTwelve.</summary>
        CoeffTwelve,
        /// <summary>CoeffThirteen.</summary>
        CoeffThirteen,
        /// <summary>CoeffFourteen.</summary>
        CoeffFourteen,
        /// <summary>CoeffFifteen.</summary>
        CoeffFifteen,
        /// <summary>CoeffSixteen.</summary>
        CoeffSixteen,
        /// <summary>CoeffSeventeen.</summary>
        CoeffSeventeen,
        /// <summary>CoeffEighteen.</summary>
        CoeffEighteen,
        /// <summary>CoeffNineteen.</summary>
        CoeffNineteen,
        /// <summary>CoeffTwenty.</summary>
        CoeffTwenty,
        /// <summary>CoeffTwentyOne.</summary>
        CoeffTwentyOne,
        /// <summary>CoeffTwentyTwo.</summary>
        CoeffTwentyTwo,
        /// <summary>CoeffTwentyThree.</summary>
        CoeffTwentyThree,
        /// <summary>CoeffTwentyFour.</summary>
        CoeffTwentyFour,
        /// <summary>CoeffTwentyFive.</summary>
        CoeffTwentyFive,
        /// <summary>CoeffTwentySix.</summary>
        CoeffTwentySix,
        /// <summary>CoeffTwentySeven.</summary>
        CoeffTwentySeven,
        /// <summary>CoeffTwentyEight.</summary>
        CoeffTwentyEight,
        /// <summary>CoeffTwentyNine.</summary>
        CoeffTwentyNine,
        /// <summary>CoeffThirty.</summary>
        CoeffThirty,
        /// <summary>CoeffThirtyOne.</summary>
        CoeffThirtyOne,
        /// <summary>CoeffThirtyTwo.</summary>
        CoeffThirtyTwo,
        /// <summary>CoeffThirtyThree.</summary>
        CoeffThirtyThree,
        /// <summary>CoeffThirtyFour.</summary>
        CoeffThirtyFour,
        /// <summary>CoeffThirtyFive.</summary>
        CoeffThirtyFive,
        /// <summary>CoeffThirtySix.</summary>
        CoeffThirtySix,
        /// <summary>CoeffThirtySeven.</summary>
        CoeffThirtySeven,
        /// <summary>CoeffThirtyEight.</summary>
        CoeffThirtyEight,
        /// <summary>CoeffThirtyNine.</summary>
        CoeffThirtyNine,
        /// <summary>CoeffForty.</summary>
        CoeffForty,
        /// <summary>DELTA_MATCH_S11E.</summary>
        DELTA_MATCH_S11E,
        /// <summary>DELTA_MATCH_S11R.</summary>
        DELTA_MATCH_S11R,
        /// <summary>DELTA_MATCH_S22E.</summary>
        DELTA_MATCH_S22E,
        /// <summary>DELTA_MATCH_S22R.</summary>
        DELTA_MATCH_S22R,
        /// <summary>DIRECT_MATCH.</summary>
        DIRECT_MATCH,
        /// <summary>E12T.</summary>
        E12T,
        /// <summary>E40T.</summary>
        E40T,
        /// <summary>FORWARD_MATCH.</summary>
        FORWARD_MATCH,
        /// <summary>FORWARD_TRANSMISSION_TRACKING.</summary>
        FORWARD_TRANSMISSION_TRACKING,
        /// <summary>LOAD.</summary>
        LOAD,
        /// <summary>LOAD_MATCH.</summary>
        LOAD_MATCH,
        /// <summary>OPEN.</summary>
        OPEN,
        /// <summary>REFLECTION_TRACKING.</summary>
        REFLECTION_TRACKING,
        /// <summary>REVERSE_MATCH.</summary>
        REVERSE_MATCH,
        /// <summary>REVERSE_TRANSMISSION_TRACKING.</summary>
        REVERSE_TRANSMISSION_TRACKING,
        /// <summary>SHORT.</summary>
        SHORT,
        /// <summary>SOURCE_MATCH.</summary>
        SOURCE_MATCH,
        /// <summary>TRANSMISSION_TRACKING.</summary>
        TRANSMISSION_TRACKING
    }

    /// <summary>The factory rfcal response type values.</summary>
    public enum FactoryRFCalResponseType
    {
        /// <summary>Open.</summary>
        Open
    }

    /// <summary>The flex cal method values.</summary>
    public enum FlexCalMethodEnum
    {
        /// <summary>APPLY_SELECTION.</summary>
        APPLY_SELECTION,
        /// <summary>P1_GREATER_THAN_P2.</summary>
        P1_GREATER_THAN_P2,
        /// <summary>P1_NOT_GREATER_THAN_P2.</summary>
        P1_NOT_GREATER_THAN_P2
    }

    /// <summary>The hybrid cal input status values.</summary>
    public enum HybridCalInputStatus
    {
        /// <summary>DataDoesNotMatchResultantCal.</summary>
        DataDoesNotMatchResultantCal,
        /// <summary>FreqInFilesNotSame.</summary>
        FreqInFilesNotSame,
        /// <summary>IncompatibleFile.</summary>
        IncompatibleFile,
        /// <summary>InvalidCalDataOrTypes.</summary>
        InvalidCalDataOrTypes,
        /// <summary>InvalidFileName.</summary>
        InvalidFileName,
        /// <summary>NoCalExist.</summary>
        NoCalExist,
        /// <summary>NotEnoughCal.</summary>
        NotEnoughCal,
        /// <summary>NotEnoughCalLoaded.</summary>
        NotEnoughCalLoaded,
        /// <summary>UnKnown.</summary>
        UnKnown,
        /// <summary>Valid.</summary>
        Valid
    }

    /// <summary>The hybrid cal method values.</summary>
    public enum HybridCalMethod
    {
        /// <summary>Measurement2Port.</summary>
        Measurement2Port,
        /// <summary>MeasurementMultipleOffsetShort.</summary>
        MeasurementMultipleOffsetShort,
        /// <summary>OnePortToFourPort.</summary>
        OnePortToFourPort,
        /// <summary>OnePortToThreePort.</summary>
        OnePortToThreePort,
        /// <summary>OnePortToTwoPort.</summary>
        OnePortToTwoPort,
        /// <summary>TFDualOffsetShortAdapterMeasurement.</summary>
        TFDualOffsetShortAdapterMeasurement,
        /// <summary>TFDualOffsetShortMeasurement.</summary>
        TFDualOffsetShortMeasurement,
        /// <summary>TwoPortsToFourPort.</summary>
        TwoPortsToFourPort
    }

    /// <summary>The hybrid cal resultant cal ports values.</summary>
    public enum HybridCalResultantCalPorts
    {
        /// <summary>AB.</summary>
        AB,
        /// <summary>ABC.</summary>
        ABC,
        /// <summary>ABCD.</summary>
        ABCD,
        /// <summary>ABD.</summary>
        ABD,
        /// <summary>AC.</summary>
        AC,
        /// <summary>ACD.</summary>
        ACD,
        /// <summary>AD.</summary>
        AD,
        /// <summary>BC.</summary>
        BC,
        /// <summary>BCD.</summary>
        BCD,
        /// <summary>BD.</summary>
        BD,
        /// <summary>CD.</summary>
        CD,
        /// <summary>port12.</summary>
        port12,
        /// <summary>port13.</summary>
        port13,
        /// <summary>port14.</summary>
        port14,
        /// <summary>port23.</summary>
        port23,
        /// <summary>port24.</summary>
        port24,
        /// <summary>port34.</summary>
        port34,
        /// <summary>port123.</summary>
        port123,
        /// <summary>port124.</summary>
        port124,
        /// <summary>port134.</summary>
        port134,
        /// <summary>port234.</summary>
        port234,
        /// <summary>port1234.</summary>
        port1234
    }

    /// <summary>The hybrid cal types values.</summary>
    public enum HybridCalTypes
    {
        /// <summary>Standard.</summary>
        Standard
    }

    /// <summary>The lrxdevice type values.</summary>
    public enum LRXDeviceType
    {
        /// <summary>DUTLine.</summary>
        DUTLine,
        /// <summary>DUTLoad.</summary>
        DUTLoad,
        /// <summary>DUTThru.</summary>
        DUTThru,
        /// <summary>GenericReflectDevice.</summary>
        GenericReflectDevice,
        /// <summary>Line.</summary>
        Line,
        /// <summary>LongThru.</summary>
        LongThru,
        /// <summary>Match.</summary>
        Match,
        /// <summary>O_Selfcal.</summary>
        O_Selfcal,
        /// <summary>Offset.</summary>
        Offset,
        /// <summary>PseudoEvolve.</summary>
        PseudoEvolve,
        /// <summary>PseudoGooch.</summary>
        PseudoGooch,
        /// <summary>Reflect.</summary>
        Reflect,
        /// <summary>ShortThru.</summary>
        ShortThru,
        /// <summary>Through.</summary>
        Through,
        /// <summary>ThruDevice.</summary>
        ThruDevice,
        /// <summary>Standard, the name the needed-bits setup reads for a line device (a device starts as a Line).</summary>
        Standard = Line,
        /// <summary>CalibrationLine, the name the LRX kit setup reads for a line device.</summary>
        CalibrationLine = Line
    }

    /// <summary>The lrxdevices num values.</summary>
    public enum LRXDevicesNum
    {
        /// <summary>Device1.</summary>
        Device1 = 0,
        /// <summary>LRXDevice1.</summary>
        LRXDevice1 = 0,
        /// <summary>One.</summary>
        One = 0,
        /// <summary>Device2.</summary>
        Device2 = 1,
        /// <summary>DeviceNum2.</summary>
        DeviceNum2 = 1,
        /// <summary>LRXDevice2.</summary>
        LRXDevice2 = 1,
        /// <summary>DeviceNum3.</summary>
        DeviceNum3 = 2,
        /// <summary>LRXDevice3.</summary>
        LRXDevice3 = 2,
        /// <summary>Reflect_Q3.</summary>
        Reflect_Q3 = 2,
        /// <summary>Three.</summary>
        Three = 2,
        /// <summary>Device4.</summary>
        Device4 = 3,
        /// <summary>Reflect_Q4.</summary>
        Reflect_Q4 = 3
    }

    /// <summary>The lrxmatch type values.</summary>
    public enum LRXMatchType
    {
        /// <summary>MatchOnPort2.</summary>
        MatchOnPort2,
        /// <summary>Port1.</summary>
        Port1
    }

    /// <summary>The lrxref plane location values.</summary>
    public enum LRXRefPlaneLocation
    {
        /// <summary>Center.</summary>
        Center,
        /// <summary>Connector.</summary>
        Connector
    }

    /// <summary>The lrxreflection type values.</summary>
    public enum LRXReflectionType
    {
        /// <summary>Open.</summary>
        Open,
        /// <summary>Short.</summary>
        Short
    }

    /// <summary>The lrxreflection type use values.</summary>
    public enum LRXReflectionTypeUse
    {
        /// <summary>Both.</summary>
        Both,
        /// <summary>Open.</summary>
        Open,
        /// <summary>OpenMatch.</summary>
        OpenMatch,
        /// <summary>SAME_REFLECTION_TYPE.</summary>
        SAME_REFLECTION_TYPE,
        /// <summary>Short.</summary>
        Short,
        /// <summary>OpenShort, the name the needed-bits setup reads for a reflect used as both open and short.</summary>
        OpenShort = Both
    }

    /// <summary>The lrxsingleton reflect type values.</summary>
    public enum LRXSingletonReflectType
    {
        /// <summary>Open.</summary>
        Open,
        /// <summary>R_Open.</summary>
        R_Open,
        /// <summary>Short.</summary>
        Short
    }

    /// <summary>The lrxsingleton thru location values.</summary>
    public enum LRXSingletonThruLocation
    {
        /// <summary>FIRST_DEVICE.</summary>
        FIRST_DEVICE
    }

    /// <summary>The lrxthree port cal type values.</summary>
    public enum LRXThreePortCalType
    {
        /// <summary>PRC.</summary>
        PRC,
        /// <summary>ThreePortSeparateCals.</summary>
        ThreePortSeparateCals,
        /// <summary>ThreePortSingletonCal.</summary>
        ThreePortSingletonCal,
        /// <summary>ThreePortTwoLRL.</summary>
        ThreePortTwoLRL,
        /// <summary>THROWAWAY.</summary>
        THROWAWAY,
        /// <summary>TwoLRLCal.</summary>
        TwoLRLCal
    }

    /// <summary>The line type values.</summary>
    public enum LineType
    {
        /// <summary>Coax.</summary>
        Coax,
        /// <summary>COAX.</summary>
        COAX,
        /// <summary>COAX_V1.</summary>
        COAX_V1,
        /// <summary>COAXIAL.</summary>
        COAXIAL,
        /// <summary>Coaxial.</summary>
        Coaxial,
        /// <summary>DC.</summary>
        DC,
        /// <summary>FemaleCoax.</summary>
        FemaleCoax,
        /// <summary>LINE.</summary>
        LINE,
        /// <summary>LINE_TYPE_COAX_F50.</summary>
        LINE_TYPE_COAX_F50,
        /// <summary>LINE_TYPE_COAX_F75.</summary>
        LINE_TYPE_COAX_F75,
        /// <summary>LINE_TYPE_MICROSTRIP.</summary>
        LINE_TYPE_MICROSTRIP,
        /// <summary>MaleCoax.</summary>
        MaleCoax,
        /// <summary>Micro.</summary>
        Micro,
        /// <summary>Microstrip.</summary>
        Microstrip,
        /// <summary>MicroStrip.</summary>
        MicroStrip,
        /// <summary>MICROSTRIP.</summary>
        MICROSTRIP,
        /// <summary>N50.</summary>
        N50,
        /// <summary>NON_DISPERSIVE.</summary>
        NON_DISPERSIVE,
        /// <summary>NormFreq.</summary>
        NormFreq,
        /// <summary>Semi.</summary>
        Semi,
        /// <summary>Stripline.</summary>
        Stripline,
        /// <summary>ThickFilmCoax.</summary>
        ThickFilmCoax,
        /// <summary>UNKNOWN.</summary>
        UNKNOWN,
        /// <summary>WaveGuide.</summary>
        WaveGuide,
        /// <summary>Waveguide.</summary>
        Waveguide,
        /// <summary>WAVEGUIDE.</summary>
        WAVEGUIDE
    }

    /// <summary>The line type parameters values.</summary>
    public enum LineTypeParameters
    {
        /// <summary>CuF.</summary>
        CuF,
        /// <summary>CutOffFreq.</summary>
        CutOffFreq,
        /// <summary>CutoffFrequency.</summary>
        CutoffFrequency,
        /// <summary>DIE.</summary>
        DIE,
        /// <summary>Dielctric.</summary>
        Dielctric,
        /// <summary>Dielectric.</summary>
        Dielectric,
        /// <summary>EfD.</summary>
        EfD,
        /// <summary>EffectiveDielectric.</summary>
        EffectiveDielectric,
        /// <summary>Imp.</summary>
        Imp,
        /// <summary>Impedance.</summary>
        Impedance,
        /// <summary>lineCutOffFreq.</summary>
        lineCutOffFreq,
        /// <summary>lineDielectric.</summary>
        lineDielectric,
        /// <summary>lineEffectiveDielectric.</summary>
        lineEffectiveDielectric,
        /// <summary>lineImpedance.</summary>
        lineImpedance,
        /// <summary>lineStripWidth.</summary>
        lineStripWidth,
        /// <summary>lineSubstrateDielectric.</summary>
        lineSubstrateDielectric,
        /// <summary>lineSubstrateThickness.</summary>
        lineSubstrateThickness,
        /// <summary>StripWidth.</summary>
        StripWidth,
        /// <summary>SubstrateDielectric.</summary>
        SubstrateDielectric,
        /// <summary>SubstrateThickness.</summary>
        SubstrateThickness,
        /// <summary>SuD.</summary>
        SuD,
        /// <summary>SuP.</summary>
        SuP,
        /// <summary>Wth.</summary>
        Wth
    }

    /// <summary>The load selection values.</summary>
    public enum LoadSelection
    {
        /// <summary>Load1.</summary>
        Load1,
        /// <summary>LoadTypeA.</summary>
        LoadTypeA,
        /// <summary>LoadTypeFixed.</summary>
        LoadTypeFixed,
        /// <summary>Medium.</summary>
        Medium,
        /// <summary>Thru.</summary>
        Thru
    }

    /// <summary>The load type values.</summary>
    public enum LoadType
    {
        /// <summary>Fixed.</summary>
        Fixed,
        /// <summary>SlidingLoad.</summary>
        SlidingLoad,
        /// <summary>SlidingLoad50OhmOnly.</summary>
        SlidingLoad50OhmOnly,
        /// <summary>FixedLoad.</summary>
        FixedLoad = Fixed
    }

    /// <summary>The low high cal band values.</summary>
    public enum LowHighCalBand
    {
        /// <summary>High.</summary>
        High,
        /// <summary>HighBand.</summary>
        HighBand,
        /// <summary>HighCalBand.</summary>
        HighCalBand,
        /// <summary>Low.</summary>
        Low,
        /// <summary>LowBand.</summary>
        LowBand,
        /// <summary>LowCalBand.</summary>
        LowCalBand
    }

    /// <summary>The ntwk extraction file type values.</summary>
    public enum NtwkExtractionFileType
    {
        /// <summary>S2P.</summary>
        S2P,
        /// <summary>S4P.</summary>
        S4P
    }

    /// <summary>The ntwk extraction status values.</summary>
    public enum NtwkExtractionStatus
    {
        /// <summary>CAL_NOT_CORRECT.</summary>
        CAL_NOT_CORRECT,
        /// <summary>CAL_NOT_EXIST.</summary>
        CAL_NOT_EXIST,
        /// <summary>CAL_VALID_PROCEED.</summary>
        CAL_VALID_PROCEED,
        /// <summary>FAILED.</summary>
        FAILED,
        /// <summary>FILES_ORDERING_WRONG.</summary>
        FILES_ORDERING_WRONG,
        /// <summary>FREQ_NOT_MATCH.</summary>
        FREQ_NOT_MATCH,
        /// <summary>INPUT_PORT_INVALID.</summary>
        INPUT_PORT_INVALID,
        /// <summary>NTWK_EXTRACT_FAILED.</summary>
        NTWK_EXTRACT_FAILED,
        /// <summary>SAVE_FILE_FAILED.</summary>
        SAVE_FILE_FAILED,
        /// <summary>SAVE_FILE_NOT_SET.</summary>
        SAVE_FILE_NOT_SET,
        /// <summary>SELECTED_CAL_NOT_EXIST.</summary>
        SELECTED_CAL_NOT_EXIST
    }

    /// <summary>The ntwk extraction type values.</summary>
    public enum NtwkExtractionType
    {
        /// <summary>NONE.</summary>
        NONE,
        /// <summary>TYPE_A.</summary>
        TYPE_A,
        /// <summary>TYPE_B.</summary>
        TYPE_B,
        /// <summary>TYPE_C.</summary>
        TYPE_C,
        /// <summary>TYPE_D.</summary>
        TYPE_D,
        /// <summary>TYPE_E.</summary>
        TYPE_E,
        /// <summary>TYPE_F.</summary>
        TYPE_F,
        /// <summary>TYPE_G.</summary>
        TYPE_G
    }

    /// <summary>The odd even type values.</summary>
    public enum OddEvenType
    {
        /// <summary>EVEN.</summary>
        EVEN,
        /// <summary>NONE.</summary>
        NONE,
        /// <summary>ODD.</summary>
        ODD
    }

    /// <summary>The port orientation values.</summary>
    public enum PortOrientation
    {
        /// <summary>ADAPTERTOLEFT.</summary>
        ADAPTERTOLEFT,
        /// <summary>Both.</summary>
        Both
    }

    /// <summary>The rfcal apply status values.</summary>
    public enum RFCalApplyStatusEnum
    {
        /// <summary>NoLongerValid.</summary>
        NoLongerValid,
        /// <summary>NotValid.</summary>
        NotValid,
        /// <summary>ON.</summary>
        ON,
        /// <summary>Valid.</summary>
        Valid
    }

    /// <summary>The response cal type values.</summary>
    public enum ResponseCalType
    {
        /// <summary>Both.</summary>
        Both,
        /// <summary>Enhanced.</summary>
        Enhanced,
        /// <summary>RESP_SSST.</summary>
        RESP_SSST,
        /// <summary>ResponseCalTypeSOL.</summary>
        ResponseCalTypeSOL,
        /// <summary>ResponseIsolation.</summary>
        ResponseIsolation,
        /// <summary>SOLT.</summary>
        SOLT,
        /// <summary>THRU.</summary>
        THRU
    }

    /// <summary>The std param values.</summary>
    public enum StdParam
    {
        /// <summary>C0.</summary>
        C0,
        /// <summary>C1.</summary>
        C1,
        /// <summary>C2.</summary>
        C2,
        /// <summary>C3.</summary>
        C3,
        /// <summary>Capacitance.</summary>
        Capacitance,
        /// <summary>Capacitance0.</summary>
        Capacitance0,
        /// <summary>Capacitance1.</summary>
        Capacitance1,
        /// <summary>Capacitance2.</summary>
        Capacitance2,
        /// <summary>Capacitance3.</summary>
        Capacitance3,
        /// <summary>CutOffFrequency.</summary>
        CutOffFrequency,
        /// <summary>Delay.</summary>
        Delay,
        /// <summary>Impedance.</summary>
        Impedance,
        /// <summary>InD0.</summary>
        InD0,
        /// <summary>InD1.</summary>
        InD1,
        /// <summary>InD2.</summary>
        InD2,
        /// <summary>InD3.</summary>
        InD3,
        /// <summary>Inductance.</summary>
        Inductance,
        /// <summary>Inductance0.</summary>
        Inductance0,
        /// <summary>Inductance1.</summary>
        Inductance1,
        /// <summary>Inductance2.</summary>
        Inductance2,
        /// <summary>Inductance3.</summary>
        Inductance3,
        /// <summary>L0.</summary>
        L0,
        /// <summary>L1.</summary>
        L1,
        /// <summary>L2.</summary>
        L2,
        /// <summary>L3.</summary>
        L3,
        /// <summary>Length.</summary>
        Length,
        /// <summary>Length1.</summary>
        Length1,
        /// <summary>Length2.</summary>
        Length2,
        /// <summary>Length3.</summary>
        Length3,
        /// <summary>LineImpedance.</summary>
        LineImpedance,
        /// <summary>LineLoss.</summary>
        LineLoss,
        /// <summary>LineLossConstant.</summary>
        LineLossConstant,
        /// <summary>ReferenceFrequency.</summary>
        ReferenceFrequency,
        /// <summary>RefFreq.</summary>
        RefFreq,
        /// <summary>RefFrequency.</summary>
        RefFrequency,
        /// <summary>Resistance.</summary>
        Resistance,
        /// <summary>ShortAngle.</summary>
        ShortAngle,
        /// <summary>SlidingFreqMin.</summary>
        SlidingFreqMin,
        /// <summary>StandardType.</summary>
        StandardType,
        /// <summary>Z0.</summary>
        Z0
    }

    /// <summary>The std type values.</summary>
    public enum StdType
    {
        /// <summary>External1.</summary>
        External1,
        /// <summary>External2.</summary>
        External2,
        /// <summary>External3.</summary>
        External3,
        /// <summary>LineDevice1.</summary>
        LineDevice1,
        /// <summary>LineDevice2.</summary>
        LineDevice2,
        /// <summary>Load.</summary>
        Load,
        /// <summary>LoadDevice1.</summary>
        LoadDevice1,
        /// <summary>LoadDevice4.</summary>
        LoadDevice4,
        /// <summary>LoadDevice5.</summary>
        LoadDevice5,
        /// <summary>OffsetShortOne.</summary>
        OffsetShortOne,
        /// <summary>OffsetShortTwo.</summary>
        OffsetShortTwo,
        /// <summary>Open.</summary>
        Open,
        /// <summary>ReflectOpen.</summary>
        ReflectOpen,
        /// <summary>ReflectShort.</summary>
        ReflectShort,
        /// <summary>Short.</summary>
        Short,
        /// <summary>ShortByFour.</summary>
        ShortByFour,
        /// <summary>ShortByTwo.</summary>
        ShortByTwo,
        /// <summary>Thru.</summary>
        Thru,
        /// <summary>Unknown.</summary>
        Unknown
    }

    /// <summary>The tfrcal type values.</summary>
    public enum TFRCalType
    {
        /// <summary>Both.</summary>
        Both,
        /// <summary>Coax.</summary>
        Coax,
        /// <summary>eTERM_1P1TH_CAL.</summary>
        eTERM_1P1TH_CAL,
        /// <summary>eTERM_FRL_PLUS.</summary>
        eTERM_FRL_PLUS,
        /// <summary>eTERM_TFRL.</summary>
        eTERM_TFRL,
        /// <summary>Forward.</summary>
        Forward,
        /// <summary>MicroStrip.</summary>
        MicroStrip,
        /// <summary>Normalization.</summary>
        Normalization,
        /// <summary>ReflectReverse.</summary>
        ReflectReverse,
        /// <summary>Response.</summary>
        Response,
        /// <summary>Reverse.</summary>
        Reverse,
        /// <summary>RRC_4PortRef_ForPath_A_To_B.</summary>
        RRC_4PortRef_ForPath_A_To_B,
        /// <summary>RRC_4PortRef_ForPath_B_To_A.</summary>
        RRC_4PortRef_ForPath_B_To_A,
        /// <summary>RRC_TFuncResp_RecPathCal.</summary>
        RRC_TFuncResp_RecPathCal,
        /// <summary>SolT.</summary>
        SolT,
        /// <summary>Unknown.</summary>
        Unknown,
        /// <summary>Waveguide.</summary>
        Waveguide
    }

    /// <summary>The true reciprocal values.</summary>
    public enum TrueReciprocal
    {
        /// <summary>None.</summary>
        None,
        /// <summary>NonReciprocal.</summary>
        NonReciprocal,
        /// <summary>ON.</summary>
        ON,
        /// <summary>TrueThru.</summary>
        TrueThru
    }

    /// <summary>The two port cal type values.</summary>
    public enum TwoPortCalType
    {
        /// <summary>Both.</summary>
        Both,
        /// <summary>EnhancedThruCal.</summary>
        EnhancedThruCal,
        /// <summary>eTWOPORT_CAL_ENHANCED_RESPONSE.</summary>
        eTWOPORT_CAL_ENHANCED_RESPONSE,
        /// <summary>eTWOPORT_CAL_OPEN_ONLY.</summary>
        eTWOPORT_CAL_OPEN_ONLY,
        /// <summary>eTWOPORT_CAL_OSL.</summary>
        eTWOPORT_CAL_OSL,
        /// <summary>Forward.</summary>
        Forward,
        /// <summary>FULL.</summary>
        FULL,
        /// <summary>Full1Port.</summary>
        Full1Port,
        /// <summary>Full2Port.</summary>
        Full2Port,
        /// <summary>Full3Port.</summary>
        Full3Port,
        /// <summary>FullCal.</summary>
        FullCal,
        /// <summary>ISS.</summary>
        ISS,
        /// <summary>NewResponseCal.</summary>
        NewResponseCal,
        /// <summary>RefAReversePathBSetConnections.</summary>
        RefAReversePathBSetConnections,
        /// <summary>Reverse.</summary>
        Reverse,
        /// <summary>RRSL.</summary>
        RRSL,
        /// <summary>S11inS11out.</summary>
        S11inS11out,
        /// <summary>S11inS21out.</summary>
        S11inS21out,
        /// <summary>S22inS12out.</summary>
        S22inS12out,
        /// <summary>SOLR.</summary>
        SOLR,
        /// <summary>Standard.</summary>
        Standard,
        /// <summary>ThruNormalization.</summary>
        ThruNormalization,
        /// <summary>TransmissionNormalization.</summary>
        TransmissionNormalization,
        /// <summary>TransThruNormalization.</summary>
        TransThruNormalization,
        /// <summary>TRL.</summary>
        TRL,
        /// <summary>TRLTWOPORT.</summary>
        TRLTWOPORT,
        /// <summary>TWOPORT.</summary>
        TWOPORT
    }

    #endregion
}
