// The ObneTec types that the instrument's interfaces carry in their signatures; the device layer is built below VallaLio, so they are declared with it and VallaLio uses them from here.
using System;

namespace ObneTec
{
    /// <summary>
    /// Event data carrying one value.
    /// </summary>
    public class OneParamEventArg<T> : EventArgs
    {
        private T arg1;

        /// <summary>
        /// Creates the event data with its value.
        /// </summary>
        public OneParamEventArg(T arg1)
        {
            this.arg1 = arg1;
        }

        /// <summary>
        /// The value.
        /// </summary>
        public T Arg1
        {
            get { return arg1; }
        }
    }

    /// <summary>
    /// Event data carrying two values.
    /// </summary>
    public class TwoParamEventArgs<T1, T2> : EventArgs
    {
        private T1 arg1;
        private T2 arg2;

        /// <summary>
        /// Creates the event data with its values.
        /// </summary>
        public TwoParamEventArgs(T1 arg1, T2 arg2)
        {
            this.arg1 = arg1;
            this.arg2 = arg2;
        }

        /// <summary>
        /// The first value.
        /// </summary>
        public T1 Arg1
        {
            get { return arg1; }
        }

        /// <summary>
        /// The second value.
        /// </summary>
        public T2 Arg2
        {
            get { return arg2; }
        }
    }

    /// <summary>
    /// Event data carrying three values.
    /// </summary>
    public class ThreeParamEventArgs<T1, T2, T3> : EventArgs
    {
        private T1 arg1;
        private T2 arg2;
        private T3 arg3;

        /// <summary>
        /// Creates the event data with its values.
        /// </summary>
        public ThreeParamEventArgs(T1 arg1, T2 arg2, T3 arg3)
        {
            this.arg1 = arg1;
            this.arg2 = arg2;
            this.arg3 = arg3;
        }

        /// <summary>
        /// The first value.
        /// </summary>
        public T1 Arg1
        {
            get { return arg1; }
        }

        /// <summary>
        /// The second value.
        /// </summary>
        public T2 Arg2
        {
            get { return arg2; }
        }

        /// <summary>
        /// The third value.
        /// </summary>
        public T3 Arg3
        {
            get { return arg3; }
        }
    }
}

namespace ObneTec
{
    /// <summary>Phase lock error read from the instrument.</summary>
    public interface IVesuviusLockedError
    {
        /// <summary>True when any lock failed.</summary>
        bool IsAnyError { get; }
        /// <summary>Lock failure bits of the Vesuvius model.</summary>
        ushort LockFail { get; }
        /// <summary>Lock failure bits of the Krakatoa model.</summary>
        uint LockFailStatus { get; }
        /// <summary>Description of the error.</summary>
        string Message { get; }
        /// <summary>Sweep point at which the lock failed.</summary>
        uint PointNumber { get; }
        /// <summary>Time the error was read.</summary>
        DateTime Time { get; }
    }

    /// <summary>A power meter used for power calibrations.</summary>
    public interface IPowerMeterControl
    {
        /// <summary>Reads the power in dBm, corrected for frequency in Hz (0 keeps the meter's setting).</summary>
        float ReadPower(double frequency);
    }
}

namespace ObneTec.MTEnum
{
    /// <summary>The niosquery status values.</summary>
    public enum NIOSQueryStatus
    {
        /// <summary>Passed.</summary>
        Passed,
        /// <summary>Pending.</summary>
        Pending,
        /// <summary>Unknown.</summary>
        Unknown
    }

    /// <summary>The update firmware status values.</summary>
    public enum UpdateFirmwareStatus
    {
        /// <summary>Passed.</summary>
        Passed,
        /// <summary>Pending.</summary>
        Pending,
        /// <summary>Failed.</summary>
        Failed
    }

    /// <summary>The cal status values.</summary>
    public enum CalStatus
    {
        /// <summary>Abort.</summary>
        Abort,
        /// <summary>Aborted.</summary>
        Aborted,
        /// <summary>ADVANCED_RCVR_CAL_DONE.</summary>
        ADVANCED_RCVR_CAL_DONE,
        /// <summary>Bad.</summary>
        Bad,
        /// <summary>CAL_IN_PROGRESS_GOOD.</summary>
        CAL_IN_PROGRESS_GOOD,
        /// <summary>CalAbort.</summary>
        CalAbort,
        /// <summary>CalComp.</summary>
        CalComp,
        /// <summary>CALFileNotSaved.</summary>
        CALFileNotSaved,
        /// <summary>CALNotValid.</summary>
        CALNotValid,
        /// <summary>Complete.</summary>
        Complete,
        /// <summary>Error.</summary>
        Error,
        /// <summary>EXT_PHASE_CAL_DONE.</summary>
        EXT_PHASE_CAL_DONE,
        /// <summary>FAIL.</summary>
        FAIL,
        /// <summary>Fail.</summary>
        Fail,
        /// <summary>Failed.</summary>
        Failed,
        /// <summary>FAILED.</summary>
        FAILED,
        /// <summary>FAILED_POWER_METER_ERROR.</summary>
        FAILED_POWER_METER_ERROR,
        /// <summary>Good.</summary>
        Good,
        /// <summary>HW_CAL_STARTED.</summary>
        HW_CAL_STARTED,
        /// <summary>Idle.</summary>
        Idle,
        /// <summary>LoadCalFailed.</summary>
        LoadCalFailed,
        /// <summary>Loaded.</summary>
        Loaded,
        /// <summary>NotPerformed.</summary>
        NotPerformed,
        /// <summary>Ok.</summary>
        Ok,
        /// <summary>PASS.</summary>
        PASS,
        /// <summary>Pass.</summary>
        Pass,
        /// <summary>Passed.</summary>
        Passed,
        /// <summary>ProcessCalData.</summary>
        ProcessCalData,
        /// <summary>RecalledWithTheSameCorrections.</summary>
        RecalledWithTheSameCorrections,
        /// <summary>SUCCESS.</summary>
        SUCCESS,
        /// <summary>A finished hardware cal (reported as SUCCESS) as the 10 MHz reference cal logs it.</summary>
        DONE = SUCCESS,
        /// <summary>A finished hardware cal (reported as SUCCESS) as the 100 MHz reference cal logs it.</summary>
        OK = SUCCESS,
        /// <summary>The instrument's answer to a loaded cal (reported as HW_CAL_STARTED) as the 10 MHz reference cal's load reads it.</summary>
        WARNING = HW_CAL_STARTED,
        /// <summary>The instrument's answer to a loaded cal (reported as HW_CAL_STARTED) as the 100 MHz reference cal's load reads it.</summary>
        BoardMisMatched = HW_CAL_STARTED,
        /// <summary>A finished power meter cal (reported as Complete) as the flat test port cal logs it.</summary>
        Successful = Complete,
        /// <summary>A finished power meter cal (reported as Complete) as the linear power cal logs it.</summary>
        Success = Complete,
        /// <summary>A finished hardware cal (reported as SUCCESS) as the source (pretune) cal logs it.</summary>
        UNINITIALIZED = SUCCESS,
        /// <summary>The instrument's answer to a loaded cal (reported as HW_CAL_STARTED) as the source cal's load reads it.</summary>
        COMPLETE = HW_CAL_STARTED,
        /// <summary>The instrument's answer to a loaded cal (reported as HW_CAL_STARTED) as the ALC cal's load reads it.</summary>
        LoadCalOperationSucceessful = HW_CAL_STARTED,
        /// <summary>The instrument's answer to a loaded cal (reported as HW_CAL_STARTED) as the LO cal's load reads it.</summary>
        OutOfBoundsWarning = HW_CAL_STARTED,
        /// <summary>A finished power meter cal (reported as Complete) as the LO cal logs it.</summary>
        Completed = Complete,
        /// <summary>A finished power meter cal (reported as Complete) as the ALC cal logs it.</summary>
        OperationSucceessful = Complete,
        /// <summary>A finished power meter cal (reported as Complete) as the ALC port logs its band.</summary>
        TaskCompletedSuccessfully = Complete
    }

    /// <summary>The display info type values.</summary>
    public enum DisplayInfoType
    {
        /// <summary>DC.</summary>
        DC,
        /// <summary>DisplayInStatusBar.</summary>
        DisplayInStatusBar,
        /// <summary>DisplayMessageError.</summary>
        DisplayMessageError,
        /// <summary>DisplayMessageInformational.</summary>
        DisplayMessageInformational,
        /// <summary>DisplayMessageWarning.</summary>
        DisplayMessageWarning,
        /// <summary>ERR.</summary>
        ERR,
        /// <summary>Error.</summary>
        Error,
        /// <summary>ERROR.</summary>
        ERROR,
        /// <summary>ERROR_INFO.</summary>
        ERROR_INFO,
        /// <summary>EXTERNAL_TOO_FAST.</summary>
        EXTERNAL_TOO_FAST,
        /// <summary>INFO.</summary>
        INFO,
        /// <summary>Info.</summary>
        Info,
        /// <summary>INFO_CASE_2.</summary>
        INFO_CASE_2,
        /// <summary>Information.</summary>
        Information,
        /// <summary>Informational.</summary>
        Informational,
        /// <summary>InformationMessage.</summary>
        InformationMessage,
        /// <summary>InMessageBoxWithYNButton.</summary>
        InMessageBoxWithYNButton,
        /// <summary>LongProcessingStart.</summary>
        LongProcessingStart,
        /// <summary>MAX_ERR_INFO.</summary>
        MAX_ERR_INFO,
        /// <summary>Message.</summary>
        Message,
        /// <summary>MESSAGE.</summary>
        MESSAGE,
        /// <summary>MSG.</summary>
        MSG,
        /// <summary>MSG_TYPE_MSG.</summary>
        MSG_TYPE_MSG,
        /// <summary>NoAction.</summary>
        NoAction,
        /// <summary>Notice.</summary>
        Notice,
        /// <summary>PHASE_LOCK_TYPE.</summary>
        PHASE_LOCK_TYPE,
        /// <summary>PreBuildCheck.</summary>
        PreBuildCheck,
        /// <summary>RP.</summary>
        RP,
        /// <summary>SP.</summary>
        SP,
        /// <summary>Status.</summary>
        Status,
        /// <summary>STATUS.</summary>
        STATUS,
        /// <summary>TempErrorDisplay.</summary>
        TempErrorDisplay,
        /// <summary>TitleBar_MessageFromProgram.</summary>
        TitleBar_MessageFromProgram,
        /// <summary>UNSETTLED_MEASUREMENT_INFO.</summary>
        UNSETTLED_MEASUREMENT_INFO,
        /// <summary>WARNINFO.</summary>
        WARNINFO,
        /// <summary>Warning.</summary>
        Warning,
        /// <summary>warning.</summary>
        warning,
        /// <summary>WARNING.</summary>
        WARNING,
        /// <summary>WARNING_INFO.</summary>
        WARNING_INFO,
        /// <summary>WrnMsgDisplayOnToolbar.</summary>
        WrnMsgDisplayOnToolbar
    }
}
