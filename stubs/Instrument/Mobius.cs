// Stand-in for the instrument's USB data interface (Mobius_USB_Interface): the data-filter interface, its enums and cal structures.
using System;
using System.Runtime.InteropServices;
using AC_ManagedDspTypes;
using ObneTec;
using ObneTec.MTEnum;

namespace Mobius_USB_Interface
{
    #region Enumerations
    /// <summary>Hold state of the sweep.</summary>
    public enum HoldState
    {
        /// <summary>Not held.</summary>
        Off,
        /// <summary>Released from hold.</summary>
        eUnhold
    }

    /// <summary>Hold function the device applies to the sweep.</summary>
    public enum DspHoldFunction
    {
        /// <summary>Hold the sweep.</summary>
        HOLD_HOLD_SWEEP,
        /// <summary>Run one sweep, then hold.</summary>
        HOLD_SINGLE_SWEEP
    }

    /// <summary>Unhold function the device applies to the sweep.</summary>
    public enum DspUnHoldFunction
    {
        /// <summary>Resume continuous sweeping.</summary>
        UNHOLD_CONT_SWEEP,
        /// <summary>Release for a single sweep.</summary>
        UNHOLD_SINGLE_SWEEP
    }

    /// <summary>Sweep type sent in the measurement configuration.</summary>
    public enum SweepType
    {
        /// <summary>Not set.</summary>
        Uninitialized,
        /// <summary>Frequency sweep.</summary>
        FreqSweep,
        /// <summary>Power sweep.</summary>
        PowerSweep,
        /// <summary>Segmented sweep.</summary>
        SegSweep,
        /// <summary>Power cal over a segmented sweep.</summary>
        SegmentedCalibration,
        /// <summary>Power cal over a plain sweep.</summary>
        NonSegmentedCalibration
    }

    /// <summary>Measurement direction sent in the measurement configuration.</summary>
    public enum MeasuremtDirection
    {
        /// <summary>Forward.</summary>
        FWD,
        /// <summary>Reverse.</summary>
        REV,
        /// <summary>Both directions.</summary>
        BIDIR
    }

    /// <summary>Net IF gain of a K-factor cal entry.</summary>
    public enum NetIFGain
    {
        /// <summary>Not known.</summary>
        Unknown,
        /// <summary>10 dB.</summary>
        IF_10DB,
        /// <summary>20 dB.</summary>
        IF_20DB,
        /// <summary>30 dB.</summary>
        IF_30DB,
        /// <summary>Ratio 1:1.</summary>
        ONE_TO_ONE,
        /// <summary>Ratio 10:1.</summary>
        TEN_TO_ONE,
        /// <summary>Ratio 20:1.</summary>
        TWENTY_TO_ONE,
        /// <summary>Ratio 30:1.</summary>
        THIRTY_TO_ONE
    }

    /// <summary>Power level of a flat power cal table.</summary>
    public enum PwrLvlType
    {
        /// <summary>High level.</summary>
        PWR_LEVEL_HIGH = 0,
        /// <summary>Middle level.</summary>
        PWR_LEVEL_MID = 1,
        /// <summary>Low level.</summary>
        PWR_LEVEL_LOW = 2,
        /// <summary>Number of levels.</summary>
        PWR_LEVEL_NUM = 3,
        /// <summary>High level.</summary>
        High = PWR_LEVEL_HIGH,
        /// <summary>Middle level.</summary>
        Medium = PWR_LEVEL_MID,
        /// <summary>Low level.</summary>
        Low = PWR_LEVEL_LOW
    }

    /// <summary>State of the internal sources of a multiple-source measurement.</summary>
    public enum InternalSourceStatus
    {
        /// <summary>Not set.</summary>
        InternalSourceNotSet,
        /// <summary>No internal source in use.</summary>
        False,
        /// <summary>Source 1 active, source 2 inactive.</summary>
        Source1ActiveWithout2ndSourceActive,
        /// <summary>Both sources active.</summary>
        Source1AndSource2AllActive,
        /// <summary>Both sources inactive.</summary>
        Source1AndSource2AllInactive,
        /// <summary>Both sources automatic.</summary>
        Source1AndSource2Auto,
        /// <summary>Source 1 automatic, source 2 active.</summary>
        Source1AutoWith2ndSourceActive,
        /// <summary>Source 1 automatic, source 2 inactive.</summary>
        Source1AutoWithout2ndSourceActive,
        /// <summary>Source 2 active, source 1 inactive.</summary>
        Source2ActiveWithout1stSourceActive,
        /// <summary>Source 2 automatic, source 1 active.</summary>
        Source2AutoWith1stSourceActive,
        /// <summary>Source 2 automatic, source 1 inactive.</summary>
        Source2AutoWithout1stSourceActive,
        /// <summary>RF1 up to 3 GHz.</summary>
        Internal_RF1_3G,
        /// <summary>RF2 up to 3 GHz.</summary>
        Internal_RF2_3G,
        /// <summary>RF LO up to 3 GHz.</summary>
        Internal_RF_LO_3G,
        /// <summary>RF LO up to 6 GHz.</summary>
        Internal_RF_LO_6G,
        /// <summary>RF1 amplified.</summary>
        Internal_RF1_AMP,
        /// <summary>RF2 amplified.</summary>
        Internal_RF2_AMP,
        /// <summary>RF1 amplified with RF LO up to 6 GHz.</summary>
        Internal_RF1_AMP_RF_LO_6G,
        /// <summary>RF2 amplified with RF LO up to 6 GHz.</summary>
        Internal_RF2_AMP_RF_LO_6G,
        /// <summary>Two sources, RF LO 3 to 6 GHz.</summary>
        Internal_2_Src_RF_LO_3_6G
    }
    #endregion

    #region Structures
    /// <summary>Time stamp of a cal stored in the instrument.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TIME_STAMP_STRUCT
    {
        /// <summary>Year.</summary>
        public uint Year;
        /// <summary>Month.</summary>
        public uint Month;
        /// <summary>Day of month.</summary>
        public uint Date;
        /// <summary>Hour.</summary>
        public uint Hour;
        /// <summary>Minute.</summary>
        public uint Minute;
        /// <summary>Second.</summary>
        public uint Second;
    }

    /// <summary>Source and receiver equations of a multiple-source measurement.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MultipleSourceEquationData
    {
        /// <summary>fSrc1Multiplier.</summary>
        public float fSrc1Multiplier;
        /// <summary>fSrc2Multiplier.</summary>
        public float fSrc2Multiplier;
        /// <summary>fReceiverMultiplier.</summary>
        public float fReceiverMultiplier;
        /// <summary>fSrc1Divisor.</summary>
        public float fSrc1Divisor;
        /// <summary>fSrc2Divisor.</summary>
        public float fSrc2Divisor;
        /// <summary>fReceiverDivisor.</summary>
        public float fReceiverDivisor;
        /// <summary>fSrc1Offset.</summary>
        public double fSrc1Offset;
        /// <summary>fSrc2Offset.</summary>
        public double fSrc2Offset;
        /// <summary>fReceiverOffset.</summary>
        public double fReceiverOffset;
    }

    /// <summary>One segment of a power-cal sweep.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SegmentConfigInfo
    {
        /// <summary>m_dFrequency.</summary>
        public double m_dFrequency;
        /// <summary>m_IFBW.</summary>
        public uint m_IFBW;
        /// <summary>m_numAverages.</summary>
        public uint m_numAverages;
        /// <summary>m_fPort1SrcPower.</summary>
        public float m_fPort1SrcPower;
        /// <summary>m_fPort2SrcPower.</summary>
        public float m_fPort2SrcPower;
    }

    /// <summary>Troubleshooting programming data of one frequency.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DebugParameterStruct
    {
        /// <summary>VNA1ControlRegister.</summary>
        public uint VNA1ControlRegister;
        /// <summary>VNA2ControlRegister.</summary>
        public uint VNA2ControlRegister;
        /// <summary>VNA3ControlRegister.</summary>
        public uint VNA3ControlRegister;
        /// <summary>RFProgrammingData.</summary>
        public uint[] RFProgrammingData;
        /// <summary>LOProgrammingData.</summary>
        public uint[] LOProgrammingData;
        /// <summary>Attenuator.</summary>
        public ushort Attenuator;
        /// <summary>RFPresteerDAC.</summary>
        public ushort RFPresteerDAC;
        /// <summary>LOPresteerDAC.</summary>
        public ushort LOPresteerDAC;
        /// <summary>RefVCXOPresteerDac.</summary>
        public ushort RefVCXOPresteerDac;
        /// <summary>A1A2BIFLevelDAC.</summary>
        public ushort A1A2BIFLevelDAC;
        /// <summary>B1A1BIFLevelDAC.</summary>
        public ushort B1A1BIFLevelDAC;
        /// <summary>B2A2BIFLevelDAC.</summary>
        public ushort B2A2BIFLevelDAC;
        /// <summary>RFDividerBits.</summary>
        public ushort RFDividerBits;
        /// <summary>LODividerBits.</summary>
        public ushort LODividerBits;
    }

    /// <summary>VCO cal data.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VCOCalStruct
    {
        /// <summary>TemperatureSensor.</summary>
        public short TemperatureSensor;
        /// <summary>LOVTFreq.</summary>
        public uint[] LOVTFreq;
        /// <summary>LOVTDac.</summary>
        public uint[] LOVTDac;
        /// <summary>SrcVTFreq.</summary>
        public uint[] SrcVTFreq;
        /// <summary>SrcVTDac.</summary>
        public uint[] SrcVTDac;
    }

    /// <summary>K-factor (reference channel IF gain) cal data.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KFactorGainStruct
    {
        /// <summary>time_stamp.</summary>
        public TIME_STAMP_STRUCT time_stamp;
        /// <summary>Checksum.</summary>
        public int Checksum;
        /// <summary>TemperatureSensor.</summary>
        public short TemperatureSensor;
        /// <summary>cmplx_10dB_r.</summary>
        public float cmplx_10dB_r;
        /// <summary>cmplx_10dB_i.</summary>
        public float cmplx_10dB_i;
        /// <summary>cmplx_20dB_r.</summary>
        public float cmplx_20dB_r;
        /// <summary>cmplx_20dB_i.</summary>
        public float cmplx_20dB_i;
        /// <summary>cmplx_30dB_r.</summary>
        public float cmplx_30dB_r;
        /// <summary>cmplx_30dB_i.</summary>
        public float cmplx_30dB_i;
    }

    /// <summary>Flat power cal data of one power level.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FlatPwrCal_Param
    {
        /// <summary>PwrPoints.</summary>
        public ushort PwrPoints;
        /// <summary>TargetPwr.</summary>
        public short[] TargetPwr;
        /// <summary>Pwr.</summary>
        public short[] Pwr;
        /// <summary>Atten.</summary>
        public ushort[] Atten;
    }

    /// <summary>Flat power cal data.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FlatPwrCalStruct
    {
        /// <summary>time_stamp.</summary>
        public TIME_STAMP_STRUCT time_stamp;
        /// <summary>Checksum.</summary>
        public int Checksum;
        /// <summary>TemperatureSensor.</summary>
        public short TemperatureSensor;
        /// <summary>FreqPoints.</summary>
        public ushort FreqPoints;
        /// <summary>Freq.</summary>
        public uint[] Freq;
        /// <summary>PwrCal.</summary>
        public FlatPwrCal_Param[] PwrCal;
    }

    /// <summary>Factory IF normalization data.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FACTORY_IF_NORM_CONFIG
    {
        /// <summary>time_stamp.</summary>
        public TIME_STAMP_STRUCT time_stamp;
        /// <summary>Checksum.</summary>
        public int Checksum;
        /// <summary>TemperatureSensor.</summary>
        public short TemperatureSensor;
        /// <summary>DataPoints.</summary>
        public ushort DataPoints;
        /// <summary>Freq.</summary>
        public uint[] Freq;
        /// <summary>CalVal.</summary>
        public byte[] CalVal;
    }

    /// <summary>IF filter cal data.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IF_FILTER_CAL_CONFIG
    {
        /// <summary>time_stamp.</summary>
        public TIME_STAMP_STRUCT time_stamp;
        /// <summary>Checksum.</summary>
        public int Checksum;
        /// <summary>TemperatureSensor.</summary>
        public short TemperatureSensor;
        /// <summary>Reserved1.</summary>
        public short Reserved1;
        /// <summary>Fine_BW_Code.</summary>
        public byte[] Fine_BW_Code;
    }

    /// <summary>ALC cal data.</summary>
    public struct ALCCalStruct
    {
    }

    /// <summary>LO cal data of 46 points.</summary>
    public struct LOCalStruct_46Pts
    {
    }
    #endregion

    /// <summary>USB data interface of the instrument.</summary>
    public interface IMobius
    {
        #region Events
        /// <summary>Raised when a phase lock error is read.</summary>
        event EventHandler<OneParamEventArg<IVesuviusLockedError>> LockErrorEvent;
        /// <summary>Raised with the progress of a hardware cal.</summary>
        event EventHandler<ThreeParamEventArgs<DspConst.START_FUNCTION, NIOSQueryStatus, CalStatus>> HardwareCalEvent;
        /// <summary>Raised with a status message to display.</summary>
        event EventHandler<TwoParamEventArgs<string, DisplayInfoType>> DisplayStatusEvent;
        #endregion

        #region Sweep
        /// <summary>Stops the sweep.</summary>
        void StopSweep();
        /// <summary>Restarts the sweep if it was running.</summary>
        void StartSweepIfNeeded(bool force);
        /// <summary>Hold state of the sweep.</summary>
        HoldState HoldSweepState { get; set; }
        /// <summary>True when a repeat sweep may be sent.</summary>
        bool CanSendRepeatSweep { get; set; }
        /// <summary>True when the single-sweep flag is written to the device.</summary>
        bool WriteSingleSweepFlag { get; }
        /// <summary>Starts the reader thread.</summary>
        void StartThread();
        /// <summary>Stops the reader thread.</summary>
        void AbortThread();
        /// <summary>Data comes from the caller, not the receivers.</summary>
        bool UseFakeMeasData { get; set; }
        /// <summary>Phase lock is not checked.</summary>
        bool BypassPhaseLckCheck { get; set; }
        #endregion

        #region Queries
        /// <summary>Last temperature read in degrees C.</summary>
        float LastReadTemperature { get; }
        /// <summary>State of the temperature query.</summary>
        NIOSQueryStatus TemperatureReadStatus { get; set; }
        /// <summary>Last trigger-ready state read.</summary>
        bool LastReadyForTrigger { get; }
        /// <summary>State of the trigger-ready query.</summary>
        NIOSQueryStatus ReadyForTriggerReadStatus { get; set; }
        /// <summary>Queries trigger-ready.</summary>
        void GetReadyForTrigger();
        /// <summary>Clears the trigger-ready state.</summary>
        void SetTriggerReadyToFalse();
        /// <summary>State of the firmware upgrade.</summary>
        UpdateFirmwareStatus FirmwareUpgradeStatus { get; set; }
        /// <summary>Time of the instrument's first use.</summary>
        DateTime FirstUseTimeStamp { get; }
        /// <summary>Writes the first-use time handed over; true on success.</summary>
        bool SetGetFirstUseTimeStamp(object timeStamp);
        /// <summary>Runs the self-test of the modules in the mask, writes the results into the results object and reports through the info display data.</summary>
        void TriggerSelfTest(object results, Enum type);
        #endregion

        #region Options
        /// <summary>True when the time-domain option is enabled.</summary>
        bool TimeDomainEnabled { get; }
        /// <summary>True when the option status can be queried.</summary>
        bool CanQueryForTimeDomainOptionStatus { get; }
        /// <summary>State of the option key request.</summary>
        NIOSQueryStatus TDSetKeyStatus { get; set; }
        /// <summary>Sends a time-domain option key.</summary>
        void SetTDKey(string key, ref bool result);
        /// <summary>Disables the time-domain option.</summary>
        void DisableTimeDomainOptions();
        #endregion

        #region Hardware cal data
        /// <summary>Saves the time base DAC.</summary>
        void SaveCurrentTimeBaseDac();
        /// <summary>Restores the saved time base DAC.</summary>
        void RestoreTimeBaseDac(ref ushort dac);
        /// <summary>Reads the 100 MHz time base cal.</summary>
        void GetTimeBaseCalConfig(ref DspConst.HWC_100MHZ_CAL_COEFF cal);
        /// <summary>Reads the 10 MHz time base cal.</summary>
        void GetTimeBaseCalConfig(ref DspConst.HWC_10MHZ_CAL_COEFF cal);
        /// <summary>Loads the 100 MHz time base cal.</summary>
        void LoadTimeBaseCalConfig(DspConst.HWC_100MHZ_CAL_COEFF cal);
        /// <summary>Loads the 10 MHz time base cal.</summary>
        void LoadTimeBaseCalConfig(DspConst.HWC_10MHZ_CAL_COEFF cal);
        /// <summary>Loads the LO cal.</summary>
        void LoadLOCalData(ref LOCalStruct_46Pts cal);
        /// <summary>Loads the ALC cal.</summary>
        void LoadALCCalData(ref ALCCalStruct cal);
        /// <summary>Reads the VCO cal.</summary>
        void GetVCOCalData(ref VCOCalStruct cal);
        /// <summary>Loads the VCO cal.</summary>
        void LoadVCOCalData(ref VCOCalStruct cal);
        /// <summary>Reads the K-factor cal.</summary>
        void GetRefChannelIFGainCorrections(ref KFactorGainStruct cal);
        /// <summary>Loads the K-factor cal.</summary>
        void LoadRefChannelIFGainCorrections(ref KFactorGainStruct cal);
        /// <summary>Applies the loaded K-factor cal.</summary>
        void AssignKFactorCalCoefficient();
        /// <summary>Runs the K-factor cal.</summary>
        void PerformKFactorCal();
        /// <summary>Reads the IF normalization.</summary>
        void GetIFNormalizationData(ref FACTORY_IF_NORM_CONFIG cal);
        /// <summary>Loads the IF normalization.</summary>
        void LoadIFNormalizationData(ref FACTORY_IF_NORM_CONFIG cal);
        /// <summary>Reads the IF filter cal.</summary>
        void ReadIFFilterCalData(ref IF_FILTER_CAL_CONFIG cal);
        /// <summary>Loads the IF filter cal.</summary>
        void SendIFFilterCalInformation(ref IF_FILTER_CAL_CONFIG cal);
        /// <summary>Reads the flat power cal.</summary>
        void GetFlatPowerCalData(ref FlatPwrCalStruct cal);
        /// <summary>Loads the flat power cal.</summary>
        void LoadFlatPowerCalData(ref FlatPwrCalStruct cal);
        /// <summary>Sends the ALC cal version.</summary>
        void SendALCCalVersionInfo(int version);
        /// <summary>Sends the LO cal version.</summary>
        void SendLOCalVersionInfo(int version);
        #endregion

        #region Receiver cal data
        /// <summary>True when receiver cal data is stored.</summary>
        bool QDataValid();
        /// <summary>Writes the receiver cal data to a file.</summary>
        void SerializeQData(string path);
        /// <summary>Reads the receiver cal data from a file.</summary>
        void DeserializeQData(string path);
        /// <summary>Turns the use of the receiver cal data on or off.</summary>
        void EnableUseOfQData(bool enable);
        #endregion

        #region Troubleshooting
        /// <summary>Writes the reference tuning value; true on success.</summary>
        bool WriteRefTuning(byte value);
        /// <summary>Turns the tuning mode on or off.</summary>
        void SetTunningMode(bool on);
        /// <summary>Starts programmed-frequency mode; true on success.</summary>
        bool StartTSProgFreq();
        /// <summary>Reads the programming data; true on success.</summary>
        bool GetTSProgFreqInfo(ref DebugParameterStruct info);
        /// <summary>Writes the programming data; true on success.</summary>
        bool SendTSProgFreqInfo(ref DebugParameterStruct info);
        /// <summary>Returns to default tuning.</summary>
        void StartTSDefault();
        /// <summary>Tunes the LO VCO.</summary>
        void StartTSLOVCOTuning();
        /// <summary>Tunes the reference VCO.</summary>
        void StartTSRefVCOTuning();
        /// <summary>Tunes the source VCO.</summary>
        void StartTSSrcVCOTuning();
        #endregion
    }
}

namespace Mobius_USB_Interface
{
    /// <summary>Hardware configuration tables of the ALC and LO cals.</summary>
    public static class HardwareConfiguration
    {
        /// <summary>ALC loop mode of a band.</summary>
        public enum AlcMode
        {
            /// <summary>Closed loop.</summary>
            CLOSED_LOOP,
            /// <summary>Fixed gain.</summary>
            FIXED_GAIN_MODE
        }

        /// <summary>Frequency, power and power offset of an ALC cal point.</summary>
        public struct FREQ_POWER_POWEROFFSET
        {
            /// <summary>Port index.</summary>
            public int port;
            /// <summary>Band index.</summary>
            public int band;
            /// <summary>Frequency in Hz.</summary>
            public double frequency;
            /// <summary>Power offset in dB.</summary>
            public float powerOffset;
        }

        /// <summary>An ALC band.</summary>
        public struct FREQ_BANDS
        {
            /// <summary>Upper frequency of the band in Hz.</summary>
            public double Frequency;
            /// <summary>ALC loop mode.</summary>
            public AlcMode ALCMode;
            /// <summary>DAC limits.</summary>
            public DAC_LIMIT AlcDacLimit;
        }

        /// <summary>DAC limits of an ALC band.</summary>
        public struct DAC_LIMIT
        {
            /// <summary>Highest DAC value.</summary>
            public int Max;
            /// <summary>Lowest DAC value.</summary>
            public int Min;
        }

        /// <summary>Time and temperature of a stored cal.</summary>
        public struct TIME_TEMP_INFO
        {
            /// <summary>Temperature in degrees C.</summary>
            public float TemperatureSensor;
            /// <summary>Time of the cal.</summary>
            public TIME_STAMP_STRUCT TimeStamp;
        }

        /// <summary>Power and DAC value of an ALC cal point.</summary>
        public struct POWER_DAC
        {
            /// <summary>Port index.</summary>
            public int port;
            /// <summary>Band index.</summary>
            public int band;
            /// <summary>Power in dBm.</summary>
            public float power;
            /// <summary>DAC value.</summary>
            public int dac;
        }

        /// <summary>Frequency and DAC value of an LO cal point.</summary>
        public struct FREQ_DAC
        {
            /// <summary>Frequency in Hz.</summary>
            public double Frequency;
            /// <summary>DAC value.</summary>
            public int Dac;
            /// <summary>Power in dBm.</summary>
            public float Power;
        }
    }
}
