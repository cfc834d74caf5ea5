namespace ObneTec.VNAException
{
    /// <summary>The error codes carried by the analyzer exceptions.</summary>
    public enum ExceptionEnum
    {
        /// <summary>AC_E_GENRANGE.</summary>
        AC_E_GENRANGE,
        /// <summary>AC_E_INVALIDARG.</summary>
        AC_E_INVALIDARG,
        /// <summary>ACT_SERIAL_PORT_ALREADY_OPEN.</summary>
        ACT_SERIAL_PORT_ALREADY_OPEN,
        /// <summary>ActionPriorityError.</summary>
        ActionPriorityError,
        /// <summary>ALC_CAL_NO_POWER_METER.</summary>
        ALC_CAL_NO_POWER_METER,
        /// <summary>ALG_InvalidPASParameter.</summary>
        ALG_InvalidPASParameter,
        /// <summary>ApplicationChanNotActive.</summary>
        ApplicationChanNotActive,
        /// <summary>ArgFail.</summary>
        ArgFail,
        /// <summary>ArgOutOfRange.</summary>
        ArgOutOfRange,
        /// <summary>ArgOutsideRangeLimits.</summary>
        ArgOutsideRangeLimits,
        /// <summary>ArgOutsideRegion.</summary>
        ArgOutsideRegion,
        /// <summary>ArgumentInvalid.</summary>
        ArgumentInvalid,
        /// <summary>ArgumentOutOfAllowableRange.</summary>
        ArgumentOutOfAllowableRange,
        /// <summary>argumentOutOfRange.</summary>
        argumentOutOfRange,
        /// <summary>ArgumentOutOfRangeException.</summary>
        ArgumentOutOfRangeException,
        /// <summary>AUTOCAL_CANNOT_DETERMINE_BOX_TYPE.</summary>
        AUTOCAL_CANNOT_DETERMINE_BOX_TYPE,
        /// <summary>AUTOCAL_MODULE_ORIENTATION_INDETERMINATE.</summary>
        AUTOCAL_MODULE_ORIENTATION_INDETERMINATE,
        /// <summary>AUTOCAL_NO_CHARACTERIZATION_FILE_FOUND.</summary>
        AUTOCAL_NO_CHARACTERIZATION_FILE_FOUND,
        /// <summary>BAD_STATE.</summary>
        BAD_STATE,
        /// <summary>BadArgument.</summary>
        BadArgument,
        /// <summary>FunctionAborted.</summary>
        FunctionAborted = 20,
        /// <summary>BadArgument22.</summary>
        BadArgument22,
        /// <summary>BadFreqRange.</summary>
        BadFreqRange,
        /// <summary>BadParameter.</summary>
        BadParameter,
        /// <summary>BadRangeError.</summary>
        BadRangeError,
        /// <summary>BadState.</summary>
        BadState,
        /// <summary>BadStateException.</summary>
        BadStateException,
        /// <summary>BOTH_ILLEGAL_COMBINATION.</summary>
        BOTH_ILLEGAL_COMBINATION,
        /// <summary>CAL_FILE_INVALID.</summary>
        CAL_FILE_INVALID,
        /// <summary>CalFileDoesnotExist.</summary>
        CalFileDoesnotExist,
        /// <summary>CalKitArgumentFreqOutOfRange.</summary>
        CalKitArgumentFreqOutOfRange,
        /// <summary>CalNotAvailable.</summary>
        CalNotAvailable,
        /// <summary>CANNOT_PERFORM_NEXT_STEP.</summary>
        CANNOT_PERFORM_NEXT_STEP,
        /// <summary>CommandNotExecutable.</summary>
        CommandNotExecutable,
        /// <summary>ConfigFileSerializationVersionMismatch.</summary>
        ConfigFileSerializationVersionMismatch,
        /// <summary>CouldNotInitializeCalibration.</summary>
        CouldNotInitializeCalibration,
        /// <summary>CwInvalidTD.</summary>
        CwInvalidTD,
        /// <summary>DriverNotSupported.</summary>
        DriverNotSupported,
        /// <summary>DspNoResponseException.</summary>
        DspNoResponseException,
        /// <summary>E_UNKNOWN_REASON_EXCEPTION.</summary>
        E_UNKNOWN_REASON_EXCEPTION,
        /// <summary>eCalNotExist.</summary>
        eCalNotExist,
        /// <summary>eFeatureNotApplicable.</summary>
        eFeatureNotApplicable,
        /// <summary>eFeatureNotAvailable.</summary>
        eFeatureNotAvailable,
        /// <summary>eInvalidFile.</summary>
        eInvalidFile,
        /// <summary>ExceptionOccurredInProtectedObject.</summary>
        ExceptionOccurredInProtectedObject,
        /// <summary>FailedPrecondition.</summary>
        FailedPrecondition,
        /// <summary>FailedToGetPowerMeterUSB.</summary>
        FailedToGetPowerMeterUSB,
        /// <summary>FILE_NOT_VALID.</summary>
        FILE_NOT_VALID,
        /// <summary>FileDoesNotExist05.</summary>
        FileDoesNotExist05,
        /// <summary>FileFormatError.</summary>
        FileFormatError,
        /// <summary>FileIOerror.</summary>
        FileIOerror,
        /// <summary>FileNotFound.</summary>
        FileNotFound,
        /// <summary>FunctionCallNotAllowed.</summary>
        FunctionCallNotAllowed,
        /// <summary>Gate_InvalidWindowShape.</summary>
        Gate_InvalidWindowShape,
        /// <summary>GeneralException.</summary>
        GeneralException,
        /// <summary>GenRange.</summary>
        GenRange,
        /// <summary>GenRangeError.</summary>
        GenRangeError,
        /// <summary>GenRangeStartGreaterThanStop.</summary>
        GenRangeStartGreaterThanStop,
        /// <summary>GenRangeStartStopValue.</summary>
        GenRangeStartStopValue,
        /// <summary>HarmonicSweepNeededForLowpass.</summary>
        HarmonicSweepNeededForLowpass,
        /// <summary>HWController_InvalidCal.</summary>
        HWController_InvalidCal,
        /// <summary>HWController_MissingCal.</summary>
        HWController_MissingCal,
        /// <summary>HybridOperationNotAllowed.</summary>
        HybridOperationNotAllowed,
        /// <summary>IAMethodCallDoesntMakeSense.</summary>
        IAMethodCallDoesntMakeSense,
        /// <summary>IArgumentError.</summary>
        IArgumentError,
        /// <summary>IFrequencyError.</summary>
        IFrequencyError,
        /// <summary>ILLEGAL_ARGUMENT.</summary>
        ILLEGAL_ARGUMENT,
        /// <summary>InCompatibleVersion.</summary>
        InCompatibleVersion,
        /// <summary>INFORMATIONAL_MESSAGES.</summary>
        INFORMATIONAL_MESSAGES,
        /// <summary>INFORMATIONAL_MESSAGES_NOT_REQUIRED.</summary>
        INFORMATIONAL_MESSAGES_NOT_REQUIRED,
        /// <summary>INVALID_AREA_FOR_OPERATION.</summary>
        INVALID_AREA_FOR_OPERATION,
        /// <summary>INVALID_ARGUMENT.</summary>
        INVALID_ARGUMENT,
        /// <summary>Invalid_Argument.</summary>
        Invalid_Argument,
        /// <summary>INVALID_CAL_FILE_FOR_MT.</summary>
        INVALID_CAL_FILE_FOR_MT,
        /// <summary>INVALID_CALTYPE.</summary>
        INVALID_CALTYPE,
        /// <summary>INVALID_HW_CONFIGURATION.</summary>
        INVALID_HW_CONFIGURATION,
        /// <summary>INVALID_OPERATION.</summary>
        INVALID_OPERATION,
        /// <summary>INVALID_PARAMETER.</summary>
        INVALID_PARAMETER,
        /// <summary>INVALID_STATE.</summary>
        INVALID_STATE,
        /// <summary>InvalidAction.</summary>
        InvalidAction,
        /// <summary>InvalidArgument.</summary>
        InvalidArgument,
        /// <summary>InvalidCalFile.</summary>
        InvalidCalFile,
        /// <summary>InvalidCalKitHeader.</summary>
        InvalidCalKitHeader,
        /// <summary>InvalidCalType.</summary>
        InvalidCalType,
        /// <summary>InvalidDiskFileType.</summary>
        InvalidDiskFileType,
        /// <summary>InvalidFile.</summary>
        InvalidFile,
        /// <summary>InvalidFileName.</summary>
        InvalidFileName,
        /// <summary>InvalidGivenValue.</summary>
        InvalidGivenValue,
        /// <summary>InvalidOperation.</summary>
        InvalidOperation,
        /// <summary>InvalidParameterOrArgument.</summary>
        InvalidParameterOrArgument,
        /// <summary>InValidRequest.</summary>
        InValidRequest,
        /// <summary>INVALIDSCPICOMMAND.</summary>
        INVALIDSCPICOMMAND,
        /// <summary>InvalidStepSizeForGroupDelay.</summary>
        InvalidStepSizeForGroupDelay,
        /// <summary>InvalidTDGD.</summary>
        InvalidTDGD,
        /// <summary>InvalidTDPowerSweep.</summary>
        InvalidTDPowerSweep,
        /// <summary>InvStg.</summary>
        InvStg,
        /// <summary>InvVal.</summary>
        InvVal,
        /// <summary>IOException.</summary>
        IOException,
        /// <summary>KeyAlreadyInUse.</summary>
        KeyAlreadyInUse,
        /// <summary>LowerThanMinus20Db.</summary>
        LowerThanMinus20Db,
        /// <summary>LowPassNotAvailableWithLineType.</summary>
        LowPassNotAvailableWithLineType,
        /// <summary>LPCNotCompleted.</summary>
        LPCNotCompleted,
        /// <summary>MarkerSetTooFarFromDatapoints.</summary>
        MarkerSetTooFarFromDatapoints,
        /// <summary>MODEL_RELATED_EXCEPTION.</summary>
        MODEL_RELATED_EXCEPTION,
        /// <summary>MSEqnError.</summary>
        MSEqnError,
        /// <summary>MsEqnOutOfRange.</summary>
        MsEqnOutOfRange,
        /// <summary>MSInternalSrcEqnError.</summary>
        MSInternalSrcEqnError,
        /// <summary>MSReceiverEqnError.</summary>
        MSReceiverEqnError,
        /// <summary>MSSrcReceiverEqnError.</summary>
        MSSrcReceiverEqnError,
        /// <summary>MTLinearCalMissing.</summary>
        MTLinearCalMissing,
        /// <summary>NO_CALIBRATION_DATA.</summary>
        NO_CALIBRATION_DATA,
        /// <summary>NoCal.</summary>
        NoCal,
        /// <summary>NoCalibration.</summary>
        NoCalibration,
        /// <summary>NoCalibrationError.</summary>
        NoCalibrationError,
        /// <summary>NoException_CodeGuard.</summary>
        NoException_CodeGuard,
        /// <summary>NoPermission.</summary>
        NoPermission,
        /// <summary>NoRangeError.</summary>
        NoRangeError,
        /// <summary>NOT_ALLOWED.</summary>
        NOT_ALLOWED,
        /// <summary>Not_Available.</summary>
        Not_Available,
        /// <summary>NOT_SUPPORTED_MODE.</summary>
        NOT_SUPPORTED_MODE,
        /// <summary>NotAuthorized.</summary>
        NotAuthorized,
        /// <summary>NotAvailable.</summary>
        NotAvailable,
        /// <summary>NotReady.</summary>
        NotReady,
        /// <summary>NotSupported.</summary>
        NotSupported,
        /// <summary>NotSupportedOrSpecialFormatException.</summary>
        NotSupportedOrSpecialFormatException,
        /// <summary>OperationFailure.</summary>
        OperationFailure,
        /// <summary>OperationNotAllowed.</summary>
        OperationNotAllowed,
        /// <summary>OUT_OF_RANGE.</summary>
        OUT_OF_RANGE,
        /// <summary>OutOfRange.</summary>
        OutOfRange,
        /// <summary>OutOfRange_Err.</summary>
        OutOfRange_Err,
        /// <summary>ParameterNotAllowed.</summary>
        ParameterNotAllowed,
        /// <summary>ParameterOutOfRange.</summary>
        ParameterOutOfRange,
        /// <summary>POWER_METER_INIT_FAILED.</summary>
        POWER_METER_INIT_FAILED,
        /// <summary>PowerMeterProblem.</summary>
        PowerMeterProblem,
        /// <summary>ProductNotSupported.</summary>
        ProductNotSupported,
        /// <summary>RANGE_ERROR.</summary>
        RANGE_ERROR,
        /// <summary>RangeValue_OutOfRange.</summary>
        RangeValue_OutOfRange,
        /// <summary>ReadFileError.</summary>
        ReadFileError,
        /// <summary>RECALL_NUM_POINTS_EXCEED_MAX.</summary>
        RECALL_NUM_POINTS_EXCEED_MAX,
        /// <summary>RecallSetupFailed.</summary>
        RecallSetupFailed,
        /// <summary>RFCALOUTOFMEMORY.</summary>
        RFCALOUTOFMEMORY,
        /// <summary>S11_CancelCalProhibited.</summary>
        S11_CancelCalProhibited,
        /// <summary>SaveSetupFailed.</summary>
        SaveSetupFailed,
        /// <summary>SettingNotAllowed.</summary>
        SettingNotAllowed,
        /// <summary>SourceNotActive.</summary>
        SourceNotActive,
        /// <summary>SweepDelayMaxLimitCrossed.</summary>
        SweepDelayMaxLimitCrossed,
        /// <summary>SYSTEM_NUM_PORTS_CHANGE_ERROR.</summary>
        SYSTEM_NUM_PORTS_CHANGE_ERROR,
        /// <summary>SystemControllerNoSet.</summary>
        SystemControllerNoSet,
        /// <summary>SystemError.</summary>
        SystemError,
        /// <summary>SystemNotReady.</summary>
        SystemNotReady,
        /// <summary>TD_GateTooBig.</summary>
        TD_GateTooBig,
        /// <summary>TimeDomainNotAllowed.</summary>
        TimeDomainNotAllowed,
        /// <summary>TOO_MANY_POINTS_ERROR.</summary>
        TOO_MANY_POINTS_ERROR,
        /// <summary>TRIGGER_CONFIGURATION_ERROR.</summary>
        TRIGGER_CONFIGURATION_ERROR,
        /// <summary>UNINSTALLED_OPTION.</summary>
        UNINSTALLED_OPTION,
        /// <summary>ValueIsOutOfRange.</summary>
        ValueIsOutOfRange,
        /// <summary>VaNotReady.</summary>
        VaNotReady,
        /// <summary>VariableUnavailable.</summary>
        VariableUnavailable,
        /// <summary>VaStartStop.</summary>
        VaStartStop,
        /// <summary>VaUnknownProblem.</summary>
        VaUnknownProblem,
        /// <summary>VN_ARGUMENT_EXCEPTION_ENUM_GENERIC_ERROR_INVALID_FILE.</summary>
        VN_ARGUMENT_EXCEPTION_ENUM_GENERIC_ERROR_INVALID_FILE,
        /// <summary>VN_ARGUMENT_EXCEPTION_ENUM_GENERIC_ERROR_NOT_ALLOWED.</summary>
        VN_ARGUMENT_EXCEPTION_ENUM_GENERIC_ERROR_NOT_ALLOWED,
        /// <summary>VN_ARGUMENT_EXCEPTION_ENUM_GENERIC_ERROR_RANGE.</summary>
        VN_ARGUMENT_EXCEPTION_ENUM_GENERIC_ERROR_RANGE,
        /// <summary>VNA_Invalid_Argument_Exception.</summary>
        VNA_Invalid_Argument_Exception,
        /// <summary>VNA_InvalidFileName.</summary>
        VNA_InvalidFileName,
        /// <summary>VNA_InvalidFilePath.</summary>
        VNA_InvalidFilePath,
        /// <summary>VNA_NotAllowedWithExternalTestSet.</summary>
        VNA_NotAllowedWithExternalTestSet,
        /// <summary>VNA_SYSTEM_AUTO_BOX_NOT_FOUND.</summary>
        VNA_SYSTEM_AUTO_BOX_NOT_FOUND,
        /// <summary>VNA_SYSTEM_BAD_CAL_FREQUENCY_RANGE.</summary>
        VNA_SYSTEM_BAD_CAL_FREQUENCY_RANGE,
        /// <summary>VNA_SYSTEM_CAL_NO_TWELVE_TERM.</summary>
        VNA_SYSTEM_CAL_NO_TWELVE_TERM,
        /// <summary>VNA_SYSTEM_NO_HW_SUPPORT.</summary>
        VNA_SYSTEM_NO_HW_SUPPORT,
        /// <summary>VNAArgument_ValueOutOfRange.</summary>
        VNAArgument_ValueOutOfRange,
        /// <summary>VNAArgumentError.</summary>
        VNAArgumentError,
        /// <summary>VNAArgumentException.</summary>
        VNAArgumentException,
        /// <summary>VNAArgumentException_INVALID_ARG.</summary>
        VNAArgumentException_INVALID_ARG,
        /// <summary>VNAArgumentException_OutOfRange.</summary>
        VNAArgumentException_OutOfRange,
        /// <summary>VNAArgumentWrongPort.</summary>
        VNAArgumentWrongPort,
        /// <summary>VNAException_InvalidArgumentException.</summary>
        VNAException_InvalidArgumentException,
        /// <summary>VNAPropertyValueOutOfRange.</summary>
        VNAPropertyValueOutOfRange,
        /// <summary>VNArgumentInputNotAllowed.</summary>
        VNArgumentInputNotAllowed,
        /// <summary>VNASEQ_FILE_ERROR.</summary>
        VNASEQ_FILE_ERROR,
        /// <summary>VNASYS_OUT_OF_BOUND.</summary>
        VNASYS_OUT_OF_BOUND,
        /// <summary>VNASystemUnrecoverableError.</summary>
        VNASystemUnrecoverableError,
        /// <summary>VNOPMS9000018.</summary>
        VNOPMS9000018,
        /// <summary>WindowSizeNotAvailable.</summary>
        WindowSizeNotAvailable,
        /// <summary>WrongCalType.</summary>
        WrongCalType
    }
}
