// Stand-in for the instrument's DSP type library (AC_ManagedDspTypes): the DSP's enums, constants and message structs.
using System;
using System.Runtime.InteropServices;

namespace AC_ManagedDspTypes
{
    /// <summary>Constants, enumerations and message structures of the DSP.</summary>
    public class DspConst
    {
        /// <summary>Only derived constant sets are created.</summary>
        protected DspConst()
        {
        }

        #region Limits
        /// <summary>Maximum frequency points of a power-sweep power cal.</summary>
        public static int GetMaxPwrSwpCalFreqPts()
        {
            return 201;
        }

        /// <summary>Maximum power points per frequency of a power-sweep power cal.</summary>
        public static int GetMaxPwrSwpCalPwrPts()
        {
            return 200;
        }
        #endregion

        #region Enumerations
        /// <summary>ALC bands of the standard module, in the order of the ALC cal tables.</summary>
        public enum ALC_BAND_TYPE
        {
            /// <summary>Band 1.</summary>
            ALC_1,
            /// <summary>Band 2.</summary>
            ALC_2,
            /// <summary>Band 3.</summary>
            ALC_3,
            /// <summary>Band 4.</summary>
            ALC_4,
            /// <summary>Band 5.</summary>
            ALC_5,
            /// <summary>Band 6.</summary>
            ALC_6,
            /// <summary>Band 7.</summary>
            ALC_7,
            /// <summary>Band 8.</summary>
            ALC_8,
            /// <summary>Band 9.</summary>
            ALC_9,
            /// <summary>Band 10.</summary>
            ALC_10,
            /// <summary>Band 11.</summary>
            ALC_11,
            /// <summary>Band 12.</summary>
            ALC_12,
            /// <summary>Band 13.</summary>
            ALC_13,
            /// <summary>Band 14.</summary>
            ALC_14,
            /// <summary>Band 15.</summary>
            ALC_15,
            /// <summary>Band 16.</summary>
            ALC_16,
            /// <summary>Band 17.</summary>
            ALC_17,
            /// <summary>Band 18.</summary>
            ALC_18,
            /// <summary>Band 19.</summary>
            ALC_19,
            /// <summary>Band 20.</summary>
            ALC_20,
            /// <summary>Band 21.</summary>
            ALC_21,
            /// <summary>Band 22.</summary>
            ALC_22,
            /// <summary>Band 23.</summary>
            ALC_23,
            /// <summary>Band 24.</summary>
            ALC_24,
            /// <summary>Band 25.</summary>
            ALC_25,
            /// <summary>Band 26.</summary>
            ALC_26
        }

        /// <summary>ALC bands of the modular baseband module, in the order of the ALC cal tables.</summary>
        public enum ALC_MODULAR_BB_BAND_TYPE
        {
            /// <summary>Modular baseband band 1.</summary>
            ALC_MODBB_1,
            /// <summary>Modular baseband band 2.</summary>
            ALC_MODBB_2,
            /// <summary>Modular baseband band 3.</summary>
            ALC_MODBB_3,
            /// <summary>Modular baseband band 4.</summary>
            ALC_MODBB_4,
            /// <summary>Modular baseband band 5.</summary>
            ALC_MODBB_5,
            /// <summary>Modular baseband band 6.</summary>
            ALC_MODBB_6,
            /// <summary>Modular baseband band 7.</summary>
            ALC_MODBB_7,
            /// <summary>Modular baseband band 8.</summary>
            ALC_MODBB_8,
            /// <summary>Modular baseband band 9.</summary>
            ALC_MODBB_9,
            /// <summary>Modular baseband band 10.</summary>
            ALC_MODBB_10,
            /// <summary>Modular baseband band 11.</summary>
            ALC_MODBB_11,
            /// <summary>Modular baseband band 12.</summary>
            ALC_MODBB_12,
            /// <summary>Modular baseband band 13.</summary>
            ALC_MODBB_13
        }

        /// <summary>DSP enumeration ALC_CHANNEL_TYPE.</summary>
        public enum ALC_CHANNEL_TYPE
        {
        }

        /// <summary>DSP enumeration ACTIVE_CHANNEL.</summary>
        public enum ACTIVE_CHANNEL
        {
            CHANNEL1
        }

        /// <summary>DSP enumeration ALC_FIXED_GAIN_TYPE.</summary>
        public enum ALC_FIXED_GAIN_TYPE
        {
            OFF = 0,
            ON = 1
        }

        /// <summary>DSP enumeration ALC_STEP_TYPE.</summary>
        public enum ALC_STEP_TYPE
        {
            APPLY_COEFFS,
            BUILD_ALC_COEFFS,
            COLLECT_POWER_SENSOR_READINGS,
            POWER_LEVEL_ACCURACY_STEP,
            RECEIVER_OFFSET_STEP,
            SAVE_ALC_COEFFS,
            STEP_PLC_GEN,
            VERIFY_ALC_RESULTS_STEP
        }

        /// <summary>DSP enumeration CHANNEL_TYPE.</summary>
        public enum CHANNEL_TYPE
        {
            CHANNEL_1,
            CHAN_NP
        }

        /// <summary>DSP enumeration DC_TYPE.</summary>
        public enum DC_TYPE
        {
            DC_TYPE_AB_AUX,
            DC_TYPE_A_AUX,
            DC_TYPE_B_AUX,
            DC_TYPE_NONE,
            OFF
        }

        /// <summary>DSP enumeration DIF_INFO_DISPLAY_ID.</summary>
        public enum DIF_INFO_DISPLAY_ID
        {
            CH_OVERVIEW,
            DIFFRACTION_INFO,
            DIF_INFO_DISP_CHAN1,
            DIF_INFO_DISP_CHAN2,
            DIF_INFO_DISP_CHAN3,
            DIF_INFO_DISP_CHAN4,
            DSI_FZRO,
            DSI_FZRO_INCAL,
            DSI_LCKFAIL,
            DSI_OPC_CMD,
            DSI_OPC_CMD_INCAL,
            DSI_PW,
            DSI_PW_INCAL,
            DSI_USER_SWITCH,
            DSI_USER_SWITCH_INCAL,
            HARDWARE_CAL,
            SCAN_DATA_OVERVIEW
        }

        /// <summary>DSP enumeration DIF_QUERY_ID.</summary>
        public enum DIF_QUERY_ID
        {
            ALC_OFFSET,
            ALC_TARGET_OPEN_LOOP,
            ANALOG,
            HUNDRED_MHZ,
            IF_FLATNESS,
            PARAMETERIC_POWER,
            SSG,
            SSG_FLATNESS,
            TEN_MHZ
        }

        /// <summary>DSP enumeration DSP_DATA_TYPE.</summary>
        public enum DSP_DATA_TYPE
        {
            TYPE_DOUBLE,
            TYPE_FLOAT,
            TYPE_INT,
            TYPE_VOID
        }

        /// <summary>DSP enumeration DSP_ERROR_CODE.</summary>
        public enum DSP_ERROR_CODE
        {
            NO_ERROR = 0
        }

        /// <summary>DSP enumeration ERRORS.</summary>
        public enum ERRORS
        {
            NOERROR = 0
        }

        /// <summary>DSP enumeration EXTERNAL_SRCS.</summary>
        public enum EXTERNAL_SRCS
        {
            SRCA,
            SRCB,
            SRCC,
            SRCD
        }

        /// <summary>DSP enumeration EXTTRIG_PXI_LINE.</summary>
        public enum EXTTRIG_PXI_LINE
        {
            PXI_TRIG_LINE0,
            PXI_TRIG_LINE1,
            PXI_TRIG_LINE2,
            PXI_TRIG_LINE3,
            PXI_TRIG_LINE4,
            PXI_TRIG_LINE5,
            PXI_TRIG_LINE6,
            PXI_TRIG_LINE7,
            PXI_TRIG_LINE9,
            PXI_TRIG_STAR
        }

        /// <summary>DSP enumeration EXT_ANALOG_OUT_MODE.</summary>
        public enum EXT_ANALOG_OUT_MODE
        {
            DrivenPort,
            OFF,
            Stepped,
            Swept
        }

        /// <summary>DSP enumeration EXT_TRIG_EDGE_TYPE.</summary>
        public enum EXT_TRIG_EDGE_TYPE
        {
            NEGATIVE,
            POSITIVE
        }

        /// <summary>DSP enumeration EXT_TRIG_TYPE.</summary>
        public enum EXT_TRIG_TYPE
        {
            BUSYSENDING,
            ENDOFSEGMENT,
            PORTSWAPCOMPLETE,
            SWEEPCOMPLETE,
            TAKESWEEP
        }

        /// <summary>DSP enumeration FIRMWARE_TYPE.</summary>
        public enum FIRMWARE_TYPE
        {
            FPGAFIRMWARE,
            NIOSFIRMWARE
        }

        /// <summary>DSP enumeration FREQ_TYPE.</summary>
        public enum FREQ_TYPE
        {
            HIGH_BAND,
            HIGH_BAND_FREQ,
            HIGH_FREQ,
            LOW_BAND,
            LOW_BAND_FREQ,
            LOW_FREQ
        }

        /// <summary>DSP enumeration HARDWARE_MODULE_TYPE: one module or a mask of them (the bits of the library's
        /// module table: source, receiver, local oscillator, DSP), none for all modules.</summary>
        public enum HARDWARE_MODULE_TYPE
        {
            ALL_MODULES = 0,
            FREQ_CONTROL_MODULE = 4,
            OVERALL_MODULE = 8,
            RECEIVER_MODULE = 2,
            SOURCE_MODULE = 1
        }

        /// <summary>DSP enumeration HOLD_FUNCTION.</summary>
        public enum HOLD_FUNCTION
        {
            Hold_OFF,
            Hold_Single,
            OFF = Hold_OFF,
            SINGLE_SWEEP = Hold_Single
        }

        /// <summary>DSP enumeration IF_AD_FREQ_TYPE.</summary>
        public enum IF_AD_FREQ_TYPE
        {
            AUTO_35M35M,
            AUTO_50M50M,
            AUTO_70M35M,
            AUTO_70M70M,
            FIX_35M35M,
            FIX_70M35M
        }

        /// <summary>DSP enumeration IF_MEAS_BAND_TYPE.</summary>
        public enum IF_MEAS_BAND_TYPE
        {
            IF_MEAS_BAND_MEDI,
            IF_MEAS_BAND_NARROW,
            IF_MEAS_BAND_WIDE
        }

        /// <summary>DSP enumeration LO_CAL_MODULE_TYPE.</summary>
        public enum LO_CAL_MODULE_TYPE
        {
            MICROWAVE,
            MODULAR_BASEBAND
        }

        /// <summary>DSP enumeration LO_CAL_POWER_METER_CHANNEL_TYPE.</summary>
        public enum LO_CAL_POWER_METER_CHANNEL_TYPE
        {
            AReline,
            AReline_MODULAR_BASEBAND,
            LO_CAL_SQM_PM_CHAN,
            LO_HIGH_SENSOR_1,
            LO_HIGH_SENSOR_2,
            LO_LOW_SENSOR_1,
            LO_LOW_SENSOR_2
        }

        /// <summary>DSP enumeration MEASUREMENT_DIRECTION.</summary>
        public enum MEASUREMENT_DIRECTION
        {
            BIDIR,
            FORWARD,
            FWD,
            M1,
            M2,
            M3,
            REV,
            /// <summary>Reverse only, as the trace scan names it.</summary>
            REVERSE = REV,
            /// <summary>Both directions, as the trace scan names traces that drive both ports.</summary>
            NONE = BIDIR
        }

        /// <summary>DSP enumeration MEASUREMENT_MODE.</summary>
        public enum MEASUREMENT_MODE
        {
            SINGLE_MODE
        }

        /// <summary>DSP enumeration MEAS_PARAM.</summary>
        public enum MEAS_PARAM
        {
            Sparam0 = 0,
            AD_A = 4,
            BD_A = 7,
            BADIV_A = 10,
            AB_A_D1,
            AB_A_D2,
            AB_A_D3,
            AB_A_D4,
            AB_A_D5,
            AB_A_D6,
            AD_A_D1,
            AD_A_D2,
            AD_A_D3,
            AD_A_D4,
            AD_A_D5,
            AD_A_D6,
            AD_A_FP1,
            AD_A_FP2,
            BADIV_A_AUX,
            BADIV_A_D1,
            BADIV_A_D2,
            BADIV_A_D3,
            BADIV_A_D4,
            BADIV_A_D5,
            BADIV_A_D6,
            BADIV_A_FP1,
            BADIV_A_FP2,
            BD_A_D1,
            BD_A_D2,
            BD_A_D3,
            BD_A_D4,
            BD_A_D5,
            BD_A_D6,
            BD_A_FP1,
            BD_A_FP2,
            CW,
            D1_AUX,
            S11_A,
            S11_A_D1,
            S11_A_D2,
            S11_A_D3,
            S11_A_D4,
            S11_A_D5,
            S11_A_D6,
            S12_A_D1,
            S12_A_D2,
            S12_A_D3,
            S12_A_D4,
            S12_A_D5,
            S12_A_D6,
            S21_A_D1,
            S21_A_D2,
            S21_A_D3,
            S21_A_D4,
            S21_A_D5,
            S21_A_D6,
            S22_A_D1,
            S22_A_D2,
            S22_A_D3,
            S22_A_D4,
            S22_A_D5,
            S22_A_D6
        }

        /// <summary>DSP enumeration MODEL_TYPE.</summary>
        public enum MODEL_TYPE
        {
            DRANCY_MODEL,
            EXT_DC_MODEL,
            KRAKATOA_MODEL,
            MBLUCRETIA_MODEL
        }

        /// <summary>DSP enumeration MP_QUERY_TYPE.</summary>
        public enum MP_QUERY_TYPE
        {
            MP_QUERY_ID
        }

        /// <summary>DSP enumeration OFF_ON.</summary>
        public enum OFF_ON
        {
            OFF = 0,
            ON = 1
        }

        /// <summary>DSP enumeration PASS_THROUGH_ENUM.</summary>
        public enum PASS_THROUGH_ENUM
        {
            READ_REQUEST,
            WRITE_REQUEST
        }

        /// <summary>DSP enumeration PORT_NUM_TYPE.</summary>
        public enum PORT_NUM_TYPE
        {
            PORT1 = 0,
            PORT2 = 1,
            PORT3 = 2,
            PORT4 = 3,
            A = PORT1,
            B = PORT2,
            C = PORT3,
            D = PORT4,
            PORT_1 = PORT1
        }

        /// <summary>DSP enumeration POWER_METER_CHANNEL_TYPE.</summary>
        public enum POWER_METER_CHANNEL_TYPE
        {
            CHANNEL_2,
            CHAN_B,
            HIGH_SENSOR_1,
            HIGH_SENSOR_2,
            LOW_SENSOR_1,
            LOW_SENSOR_2
        }

        /// <summary>DSP enumeration POWER_METER_TYPE.</summary>
        public enum POWER_METER_TYPE
        {
            INTERNAL,
            SENSOR_1,
            SENSOR_2,
            UNKNOWN
        }

        /// <summary>DSP enumeration QUERY_DATA_RESPONSE.</summary>
        public enum QUERY_DATA_RESPONSE
        {
            DATA_VALID
        }

        /// <summary>DSP enumeration RF_BANDSWITCH_TYPE.</summary>
        public enum RF_BANDSWITCH_TYPE
        {
            SWITCH_AUTO,
            SWITCH_FORCE_HIGH_BAND,
            SWITCH_FORCE_LOW_BAND,
            SWITCH_MUTED
        }

        /// <summary>DSP enumeration START_FUNCTION.</summary>
        public enum START_FUNCTION
        {
            ALCOFFSET_CAL,
            ALC_CAL,
            AUTOIF_CAL,
            AUTO_IF_CAL,
            AUTO_IF_CAL_GAIN,
            AUTO_IF_FILTER_CAL,
            CAL_IF_POWER,
            CAL_TR_IF,
            COLLECT_GARBAGE,
            DSP_RUN_NORMAL,
            EXT_ANALOG_IN_CAL,
            E_ALC_CAL_CMD,
            FIXTURE_SELF_TEST,
            FLATTNESS_CAL,
            HUNDREDMHZ_CAL_AUTO,
            HUNDREDMHZ_CAL_MANUAL,
            IF_CAL_STEP1,
            LINEARITY_CAL,
            LO_CAL,
            NONE,
            PEDESTAL_CALC,
            POWER_ON_SELF_TEST,
            PRETUNE_CAL,
            PRE_INSTALLED_IF_CAL_STEP1,
            SCPI_START_TB_SINGLE_POINT_MEASURE_ALC_VERIFY,
            SELF_TEST,
            SF_NOMINAL,
            SQM_MAX_POW,
            SQM_POWER_CAL,
            SQM_USER_TRIG_CAL,
            STANDARD,
            START_ALC_MEAS_CAL,
            START_ALC_OFFSET_CAL,
            START_LO_CAL_SQM_POWER_METER_ENUM,
            STOP_IMMEDIATELY,
            StartHardwareCal,
            StartQuickSelfTest,
            StartSweep,
            TBS,
            TENMHZ_CAL_AUTO,
            TENMHZ_CAL_MANUAL,
            TROUBLESHOOT,
            USERTRG_IF_CAL,
            USER_SELF_TEST,
            USER_TRIG_IF_CAL,
            VIPER_ALC_SWEEP,
            VIPER_LO_SWEEP,
            VNA_SWEPT_START_IMMEDIATE,
            /// <summary>The power-on self-test as the power-up request names it.</summary>
            TRIGGER_SELFTEST = POWER_ON_SELF_TEST,
            /// <summary>The user self-test as the channel's start request names it.</summary>
            StartFullSelfTest = USER_SELF_TEST,
            /// <summary>The automatic 10 MHz reference cal as the auto front end names it.</summary>
            DO_VSG_CAL = TENMHZ_CAL_AUTO,
            /// <summary>The automatic 100 MHz reference cal as the auto front end names it.</summary>
            INTERNAL_CAL_HUNDRED_MHZ = HUNDREDMHZ_CAL_AUTO,
            /// <summary>The manual 10 MHz reference cal as the manual front end names it.</summary>
            MANUAL_10MHZ_CAL = TENMHZ_CAL_MANUAL,
            /// <summary>The manual 100 MHz reference cal as the manual front end names it.</summary>
            CALIBRATE_100MHZ = HUNDREDMHZ_CAL_MANUAL,
            /// <summary>The flatness power cal as the flat test port cal names it.</summary>
            SF_CAL_FLATNESS = FLATTNESS_CAL,
            /// <summary>The flatness power cal as the hardware cal controller names it when it builds the power meter sweep.</summary>
            VIPER_FREQUENCY_POWER_SWEEP = FLATTNESS_CAL,
            /// <summary>The linearity power cal as the linear power cal names it.</summary>
            PRF_LINEAR_CAL = LINEARITY_CAL,
            /// <summary>The linearity power cal as the hardware cal controller names it when it builds the power meter sweep.</summary>
            VIPER_POWER_SWEEP = LINEARITY_CAL,
            /// <summary>The pretune cal as the source cal names it.</summary>
            SOURCE_CAL = PRETUNE_CAL,
            /// <summary>The ALC cal as the ALC cal names it.</summary>
            E_ALC_ALC_MODE_CMD = ALC_CAL
        }

        /// <summary>DSP enumeration STATUS_TYPE.</summary>
        public enum STATUS_TYPE
        {
            ALC_WARNING,
            CURRENT_MAXERR_ALC_CURVE,
            CURRENT_MAXERR_FPC,
            CURRENT_MAXERR_HUNDRED_MHZREF,
            CURRENT_MAXERR_LPC,
            CURRENT_MAXERR_TEN_MHZREF,
            // Numbered apart from the display ids.
            DSP_RCVD_CAL_ABORT = 64,
            DSP_SELFTEST_FAILED = 7,
            DSP_SELFTEST_INFO_INDIVIDUAL,
            DSP_SELFTEST_PASSED,
            EXT_SRC_FAST_TRIGGER_NOT_LOCKED,
            EXT_SRC_FAST_TRIGGER_NO_RESPONSE,
            EXT_SRC_FPC_DONE,
            EXT_SRC_MODE_SETTING_FAIL,
            EXT_SRC_PULSE_GEN_SET_UP_FAIL,
            EXT_SRC_RX_CAL_DONE,
            EXT_SRC_SWEEP_MODE_DONE,
            FLASH_SEGMENT_OVERFLOW,
            FPC_FAILURE,
            FREQ_COUNTER_FETCH_DATA_FAIL,
            HW_CAL_FAILED,
            HW_CAL_IN_PROGRESS,
            IF_CAL_FAILURE,
            IF_FAILURE,
            IF_FPC_FAILURE,
            LOWER_RCVR_FLATNESS_TONE_BANDWIDTH_ERROR,
            LOWER_RCVR_IF_FLATNESS_TONE_BANDWIDTH_ERROR,
            NO_RESPONSE_FROM_SWITCH_TO_EXT_TEST_SET,
            NotInstalled,
            OK,
            PC_RCVE_CAL_TYPE_INFO,
            PC_RCVE_CAL_TYPE_START,
            PC_RECEIVED_TRANSFER_CAL_DATA_MESSAGE,
            PC_SEND_START_SWEEP_CH17,
            PLC_REDUNDANT_GOOD_POINTS,
            POWER_METER_FETCH_DATA_FAIL,
            POWER_METER_READING_TIMEOUT,
            SCAN_RESULTS_RETURNED,
            SELF_TEST_POWER_UP_PERCENTAGE,
            SOURCE_FLATNESS_TONE_BANDWIDTH_ERROR,
            START_10MHZ_REF_EXTERNAL,
            START_ALC_STEP_SCAN_DONE,
            START_ALC_TUNING,
            START_GETING_POINT_SCANS_EXT_SRC_DATA,
            START_GETING_SEGMENT_SCANS_EXT_SRC_DATA,
            START_TRANSFER_EXT_SRC_SOURCE_POWER_LIN,
            STATUS_CALSELFTEST,
            STATUS_CALSELFTEST_INCAL,
            STATUS_INFO_DISP,
            STATUS_INFO_DISP_INCAL,
            STATUS_MULTI_PORT_READ_SUCCESS,
            STATUS_NO_MULTI_PORT_RESPONSE,
            STATUS_SWEEP_TIME_INFO,
            STATUS_VERIFYALC,
            STAT_PASS_THROUGH_FAILED,
            STAT_PASS_THROUGH_SUCCESSFUL,
            SWITCH_TO_EXT_TEST_SET_FAIL,
            SYSTEM_STATUS,
            Success,
            TRANSFER_EXT_SRC_POWER_AMP_ERROR_DONE,
            TRANSFER_EXT_SRC_SOURCE_POWER_LIN_DONE,
            TRIGGER_TOO_FAST,
            UPPER_RCVR_FLATNESS_TONE_BANDWIDTH_ERROR,
            UPPER_RCVR_IF_FLATNESS_TONE_BANDWIDTH_ERROR
        }

        /// <summary>DSP enumeration STOP_FUNCTION.</summary>
        public enum STOP_FUNCTION
        {
            ABORT,
            ABORT_SELF_TEST,
            AbortCal,
            DSP_HALTED,
            DSP_HALT_NULL,
            FORCEOUTOF_100MHZCAL,
            FORCEOUTOF_10MHZCAL,
            SF_FREQSETTING,
            STOP,
            STOPFREQ_CAL,
            STOPTRIGGER_SELFTEST,
            STOP_10MHZCAL,
            STOP_IF_AUTO_CAL,
            STOP_IF_CAL,
            STOP_SWEEP,
            STOP_TSRC_LVLDAC_SWEEP,
            StopSweep,
            VNA_SWEPT_STOP_IMMEDIATE
        }

        /// <summary>DSP enumeration SUB_STATUS_TYPE.</summary>
        public enum SUB_STATUS_TYPE
        {
            ALL_SUB_STATUS,
            GEN_INFO_INT,
            STATUS_INFORMATIONAL,
            UNCACHED_TIME_INFO
        }

        /// <summary>DSP enumeration SWEEP_DELAY_TYPE.</summary>
        public enum SWEEP_DELAY_TYPE
        {
            DELAY_ONLY,
            DELAY_RAMP,
            NONE,
            RAMP_ONLY
        }

        /// <summary>DSP enumeration SWEEP_NUM_TYPE.</summary>
        public enum SWEEP_NUM_TYPE
        {
            NORMAL_NON_MIXING,
            SPARAM_CACHE_CLEAN_UP,
            SWP_NUM_0,
            SWP_NUM_1,
            SWP_NUM_10,
            SWP_NUM_11,
            SWP_NUM_12,
            SWP_NUM_13,
            SWP_NUM_14,
            SWP_NUM_15,
            SWP_NUM_2,
            SWP_NUM_3,
            SWP_NUM_4,
            SWP_NUM_5,
            SWP_NUM_6,
            SWP_NUM_7,
            SWP_NUM_8,
            SWP_NUM_9
        }

        /// <summary>DSP enumeration SWEEP_TYPE.</summary>
        public enum SWEEP_TYPE
        {
            Freq_Sweep = 0,
            LINEAR_SWEEP = Freq_Sweep,
            STANDARD_SWEEP = Freq_Sweep,
            Log_Freq_Sweep = 1,
            LOG_SWEEP = Log_Freq_Sweep,
            SEG_Freq_Sweep = 2,
            SEGMENTED_SWEEP = SEG_Freq_Sweep,
            SEGMENTED_SWEEP_FREQ_BASED = SEG_Freq_Sweep,
            LINEARSEG_FREQ = SEG_Freq_Sweep,
            SEG_IDX_Sweep = 3,
            SEGMENTED_SWEEP_INDEX_BASED = SEG_IDX_Sweep,
            Power_Sweep = 4,
            POWER_SWEEP = Power_Sweep,
            LINEAR_POWER = Power_Sweep,
            CW_Sweep = 5,
            CW_SWEEP = CW_Sweep,
            LIST_SWEEP = 6
        }

        /// <summary>DSP enumeration TBS_MODE.</summary>
        public enum TBS_MODE
        {
            FLEX_FPGA_REGISTER_MONITORING,
            FPGA_FAIL_TEST,
            GET_DSP_VERSION,
            GET_LAST_RESET_TYPE,
            PERFORM_RESET,
            PERFORM_RESET_ALL,
            READ_A_RF_FRONTEND_ALC_STROBE_SWITCH,
            READ_A_RF_FRONTEND_ALC_STROBE_SWITCH_ALIAS,
            READ_BACK_EDGE_OCCURRED_FLAGS,
            READ_B_RF_FRONTEND_ALC_STROBE_SWITCH,
            READ_B_RF_FRONTEND_ALC_STROBE_SWITCH_ALIAS,
            READ_C_RF_FRONTEND_ALC_STROBE_SWITCH,
            READ_C_RF_FRONTEND_ALC_STROBE_SWITCH_ALIAS,
            READ_INPUT_PORT_HMC_LOGIC_CONTROL_VALUE,
            READ_INPUT_PORT_VALUE,
            READ_LO1_FRONTEND_ALC_LEVEL_DAC__SWITCH,
            READ_LO1_FRONTEND_ALC_LEVEL_DAC__SWITCH_ALIAS,
            READ_LO1_FRONTEND_ALC_STROBE_SWITCH,
            READ_LO1_FRONTEND_ALC_STROBE_SWITCH_ALIAS,
            READ_LO2_FRONTEND_ALC_LEVEL_DAC__SWITCH,
            READ_LO2_FRONTEND_ALC_LEVEL_DAC__SWITCH_ALIAS,
            READ_LO2_FRONTEND_ALC_STROBE_SWITCH,
            READ_LO2_FRONTEND_ALC_STROBE_SWITCH_ALIAS,
            READ_LO_FRONTEND_ALC_PSD,
            READ_LO_FRONTEND_VOLTAGE_STATUS,
            READ_SAMPLER_TEMPERATURE,
            RESET_COUNTER_WITH_SEC_PERIODIC_EVENT,
            RX_LOOP_THROUGH_TEST,
            SET_GUARDED_TRUCK_TEST_NON_VOLATILE,
            SET_GUARDED_TRUCK_TEST_VOLATILE,
            TBS_NONE,
            TX_LOOP_THROUGH_TEST,
            WRITE_A_RF_LOGIC_CONTROL_SWITCH,
            WRITE_A_RF_LOGIC_CONTROL_SWITCH_ALIAS,
            WRITE_B_RF_LOGIC_CONTROL_SWITCH,
            WRITE_B_RF_LOGIC_CONTROL_SWITCH_ALIAS,
            WRITE_C_RF_LOGIC_CONTROL_SWITCH,
            WRITE_C_RF_LOGIC_CONTROL_SWITCH_ALIAS,
            WRITE_LO1_FRONTEND_ALC_LEVEL_DAC__SWITCH,
            WRITE_LO1_FRONTEND_ALC_LEVEL_DAC__SWITCH_ALIAS,
            WRITE_LO1_LOGIC_CONTROL_SWITCH,
            WRITE_LO1_LOGIC_CONTROL_SWITCH_ALIAS,
            WRITE_LO2_FRONTEND_ALC_LEVEL_DAC__SWITCH,
            WRITE_LO2_FRONTEND_ALC_LEVEL_DAC__SWITCH_ALIAS,
            WRITE_LO2_LOGIC_CONTROL_SWITCH,
            WRITE_LO2_LOGIC_CONTROL_SWITCH_ALIAS,
            WRITE_LO_FRONTEND_ALC_PSD,
            WRITE_LO_FRONTEND_VOLTAGE_STATUS
        }

        /// <summary>DSP enumeration TBS_READ_LATCH_ADDR_TYPE.</summary>
        public enum TBS_READ_LATCH_ADDR_TYPE
        {
            ADDR_0,
            ADDR_1,
            ADDR_2,
            ADDR_3,
            ADDR_4,
            ADDR_5,
            ADDR_6,
            ADDR_7,
            ADDR_8
        }

        /// <summary>DSP enumeration TBS_WRITE_LATCH_ADDR_TYPE.</summary>
        public enum TBS_WRITE_LATCH_ADDR_TYPE
        {
            ADDR_1,
            ADDR_11,
            ADDR_12,
            ADDR_13,
            ADDR_14,
            ADDR_15,
            ADDR_16,
            ADDR_17,
            ADDR_18,
            ADDR_19,
            ADDR_2,
            ADDR_20,
            ADDR_21,
            ADDR_22,
            ADDR_23,
            ADDR_24,
            ADDR_25,
            ADDR_26,
            ADDR_27,
            ADDR_28,
            ADDR_29,
            ADDR_3,
            ADDR_30,
            ADDR_4,
            ADDR_5,
            ADDR_6,
            ADDR_7,
            ADDR_8,
            ADDR_9
        }

        /// <summary>DSP enumeration TRIGGER_MODE.</summary>
        public enum TRIGGER_MODE
        {
            CONTINUOUS,
            EXTERNAL,
            INTERNALBUSPXIE,
            MANUAL,
            POINTTRIGGER,
            PXIE
        }

        /// <summary>DSP enumeration TRIGGER_TYPE.</summary>
        public enum TRIGGER_TYPE
        {
            NOTHING,
            POINTONLY,
            SMART,
            SWEEPANDOINT,
            SWEEPONLY
        }

        /// <summary>DSP enumeration TTL_LEVEL.</summary>
        public enum TTL_LEVEL
        {
            Falling_Edge,
            High,
            Low,
            Rising_Edge
        }

        /// <summary>DSP enumeration UNHOLD_FUNCTION.</summary>
        public enum UNHOLD_FUNCTION
        {
            OFF = 0,
            ON = 1
        }
        #endregion

        #region Message structures
        /// <summary>Complex receiver value.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct CMPLX
        {
            /// <summary>Real part.</summary>
            public float real;
            /// <summary>Imaginary part.</summary>
            public float imag;
        }

        /// <summary>Header in front of every message the DSP sends to the PC.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct PCMSG_HEADER
        {
            /// <summary>Status (STATUS_TYPE value).</summary>
            public uint m_Status;
            /// <summary>Sub status (SUB_STATUS_TYPE value).</summary>
            public uint m_SubStatus;
            /// <summary>Second sub status.</summary>
            public uint m_SubStatus2;
            /// <summary>Display id (DIF_INFO_DISPLAY_ID value).</summary>
            public uint m_Id;
            /// <summary>DSP channel number.</summary>
            public uint m_channel_Num;
            /// <summary>Type of m_Value.</summary>
            public DSP_DATA_TYPE m_Value_Type;
            /// <summary>Value carried in the header.</summary>
            public float m_Value;
        }

        /// <summary>Header of one block of trace data.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct TRACE_HEAD
        {
            /// <summary>Driving (reference) port.</summary>
            public PORT_NUM_TYPE Refchannel;
            /// <summary>First point index in this block.</summary>
            public uint TraceStartIndex;
            /// <summary>Last point index in this block (inclusive).</summary>
            public uint TraceStopIndex;
            /// <summary>Non-zero when the display is synchronized.</summary>
            public uint Synchronize_Display;
            /// <summary>Frequency index of a power sweep.</summary>
            public uint PwrSwp_FreqIdx;
            /// <summary>Point count.</summary>
            public uint spare1;
            /// <summary>Measurement translation.</summary>
            public MEAS_PARAM MeasTranslationParam;
            /// <summary>DC measurement type.</summary>
            public DC_TYPE DC_Param;
            /// <summary>Sweep counter.</summary>
            public uint SweepCount;
        }

        /// <summary>Receiver data of one trace point.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct TRACE_PER_POINT
        {
            /// <summary>Port 1 incident wave.</summary>
            public CMPLX a1;
            /// <summary>Port 2 incident wave.</summary>
            public CMPLX a2;
            /// <summary>Port 1 received wave.</summary>
            public CMPLX b1;
            /// <summary>Port 2 received wave.</summary>
            public CMPLX b2;
            /// <summary>DC input 1.</summary>
            public float dc1;
            /// <summary>DC input 2.</summary>
            public float dc2;
            /// <summary>Measurement direction.</summary>
            public ushort measurementDirection;
            /// <summary>Gain setting bits.</summary>
            public ushort gainSettingBitmap;
        }

        /// <summary>General info payload of a display message.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct GENERAL_INFO
        {
            /// <summary>Integer values.</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public int[] intVal;
            /// <summary>Float values.</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] floatVal;
            /// <summary>Double values.</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public double[] doubleVal;
        }

        /// <summary>Payload of an ALC verify failure message.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct ALC_VERIFY_FAIL_INFO
        {
            /// <summary>meas_pwr.</summary>
            public float meas_pwr;
            /// <summary>expect_pwr.</summary>
            public float expect_pwr;
            /// <summary>verify_freq.</summary>
            public double verify_freq;
        }

        /// <summary>Payload of a self-test result message.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
        public struct SELFTEST_INFO
        {
            /// <summary>Tested module.</summary>
            public HARDWARE_MODULE_TYPE hw_type;
            /// <summary>Test name.</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string test_name;
            /// <summary>Measured value.</summary>
            public float selftest_val;
            /// <summary>Second measured value.</summary>
            public float selftest_val2;
            /// <summary>Third measured value.</summary>
            public float selftest_val3;
            /// <summary>Fourth measured value.</summary>
            public float selftest_val4;
            /// <summary>Upper limit.</summary>
            public float max_high;
            /// <summary>Lower limit.</summary>
            public float max_low;
        }

        /// <summary>Payload of a lock failure message.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct LOCK_ERROR_INFO
        {
            /// <summary>Driving_Port.</summary>
            public PORT_NUM_TYPE Driving_Port;
            /// <summary>src1_power.</summary>
            public double src1_power;
            /// <summary>src1_freq.</summary>
            public double src1_freq;
            /// <summary>src1_main_freq.</summary>
            public double src1_main_freq;
            /// <summary>src1_ofst_freq.</summary>
            public double src1_ofst_freq;
            /// <summary>src1_dds_freq.</summary>
            public double src1_dds_freq;
            /// <summary>src1_het_freq.</summary>
            public double src1_het_freq;
            /// <summary>src1_pretune_dac.</summary>
            public uint src1_pretune_dac;
            /// <summary>src1_level_dac.</summary>
            public uint src1_level_dac;
            /// <summary>src1_shaper_dac.</summary>
            public uint src1_shaper_dac;
            /// <summary>lo1_freq.</summary>
            public double lo1_freq;
            /// <summary>lo1_main_freq.</summary>
            public double lo1_main_freq;
            /// <summary>lo1_ofst_freq.</summary>
            public double lo1_ofst_freq;
            /// <summary>lo1_dds_freq.</summary>
            public double lo1_dds_freq;
            /// <summary>lo1_het_freq.</summary>
            public double lo1_het_freq;
            /// <summary>lo1_pretune_dac.</summary>
            public uint lo1_pretune_dac;
            /// <summary>lo1_level_dac.</summary>
            public uint lo1_level_dac;
            /// <summary>common_offset.</summary>
            public uint common_offset;
            /// <summary>a0_bs1_control_bits.</summary>
            public uint a0_bs1_control_bits;
            /// <summary>IF_freq.</summary>
            public double IF_freq;
            /// <summary>a4_bs1.</summary>
            public uint a4_bs1;
            /// <summary>a6_bs1.</summary>
            public uint a6_bs1;
            /// <summary>a7_bs1.</summary>
            public uint a7_bs1;
            /// <summary>a16_bs1.</summary>
            public uint a16_bs1;
            /// <summary>a17_bs1.</summary>
            public uint a17_bs1;
            /// <summary>a18_bs1.</summary>
            public uint a18_bs1;
            /// <summary>lock_err_bits.</summary>
            public uint lock_err_bits;
        }

        /// <summary>DSP structure ACTIVE_CHANNEL_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct ACTIVE_CHANNEL_CONFIG
        {
            /// <summary>ActiveChannel.</summary>
            public uint[] ActiveChannel;
        }

        /// <summary>DSP structure ALC_CAL_COEFFICIENTS.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct ALC_CAL_COEFFICIENTS
        {
            /// <summary>Alc_Cal.</summary>
            public ALC_CAL_DATA[] Alc_Cal;
            /// <summary>Alc_Ver.</summary>
            public uint Alc_Ver;
            /// <summary>Checksum.</summary>
            public int Checksum;
            /// <summary>time_stamp.</summary>
            public TIME_STAMP_STRUCT time_stamp;
            /// <summary>Shaper_Dac.</summary>
            public uint[] Shaper_Dac;
            /// <summary>dac.</summary>
            public uint[] dac;
            /// <summary>voltage.</summary>
            public float[] voltage;
        }

        /// <summary>DSP structure ALC_CAL_DATA.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct ALC_CAL_DATA
        {
            /// <summary>PwrCalDataPnts.</summary>
            public uint PwrCalDataPnts;
            /// <summary>LvlCalDataPnts.</summary>
            public uint LvlCalDataPnts;
            /// <summary>Freq.</summary>
            public double[] Freq;
            /// <summary>Dac.</summary>
            public uint[] Dac;
            /// <summary>Pwr.</summary>
            public float[] Pwr;
            /// <summary>LvlPwrOfst.</summary>
            public float[] LvlPwrOfst;
        }

        /// <summary>DSP structure ALC_OFFSET_CAL_COEFF.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct ALC_OFFSET_CAL_COEFF
        {
            /// <summary>time_stamp.</summary>
            public TIME_STAMP_STRUCT time_stamp;
            /// <summary>Checksum.</summary>
            public int Checksum;
            /// <summary>dac.</summary>
            public uint[] dac;
            /// <summary>voltage.</summary>
            public float[] voltage;
        }

        /// <summary>DSP structure APPLY_HW_CAL_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct APPLY_HW_CAL_CONFIG
        {
            /// <summary>Apply_ALC_Cal.</summary>
            public uint Apply_ALC_Cal;
        }

        /// <summary>DSP structure AUX_IO_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct AUX_IO_CONFIG
        {
            /// <summary>LimitPassFailEnable.</summary>
            public uint LimitPassFailEnable;
            /// <summary>LimitPassFail.</summary>
            public uint LimitPassFail;
        }

        /// <summary>DSP structure DATA_POINT_ATTRIBUTES.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct DATA_POINT_ATTRIBUTES
        {
            /// <summary>PwrSweepPoints.</summary>
            public uint PwrSweepPoints;
            /// <summary>SinglePwr_Mode.</summary>
            public byte[] SinglePwr_Mode;
            /// <summary>CW_Mode.</summary>
            public byte CW_Mode;
            /// <summary>FreqSweepPoints.</summary>
            public uint FreqSweepPoints;
            /// <summary>FreqTotalPoints.</summary>
            public uint FreqTotalPoints;
            /// <summary>PwrTotalPoints.</summary>
            public uint PwrTotalPoints;
        }

        /// <summary>DSP structure DSP_EQNINFO.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct DSP_EQNINFO
        {
            /// <summary>cw_flag.</summary>
            public uint cw_flag;
            /// <summary>mult.</summary>
            public double mult;
            /// <summary>div.</summary>
            public double div;
            /// <summary>offset.</summary>
            public double offset;
        }

        /// <summary>DSP structure BB_MMWAVE_EQNINFO.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct BB_MMWAVE_EQNINFO
        {
            /// <summary>rcvr_freq.</summary>
            public double rcvr_freq;
            /// <summary>RF.</summary>
            public DSP_EQNINFO RF;
            /// <summary>LO.</summary>
            public DSP_EQNINFO LO;
        }

        /// <summary>DSP structure DSP_MSBAND.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct DSP_MSBAND
        {
            /// <summary>strtFreq.</summary>
            public double strtFreq;
            /// <summary>stpFreq.</summary>
            public double stpFreq;
            /// <summary>Ext_mmWave_En.</summary>
            public uint Ext_mmWave_En;
            /// <summary>ExtSrc1.</summary>
            public DSP_EQNINFO ExtSrc1;
            /// <summary>ExtSrc2.</summary>
            public DSP_EQNINFO ExtSrc2;
            /// <summary>ExtSrc3.</summary>
            public DSP_EQNINFO ExtSrc3;
            /// <summary>ExtSrc4.</summary>
            public DSP_EQNINFO ExtSrc4;
            /// <summary>intSrc1.</summary>
            public DSP_EQNINFO intSrc1;
            /// <summary>rcvr.</summary>
            public DSP_EQNINFO rcvr;
            /// <summary>rcvr_src.</summary>
            public DSP_EQNINFO rcvr_src;
        }

        /// <summary>DSP structure EXT_ANALOG_OUT_INPUT_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct EXT_ANALOG_OUT_INPUT_CONFIG
        {
            /// <summary>Voltage.</summary>
            public float[] Voltage;
            /// <summary>ttl_level.</summary>
            public TTL_LEVEL[] ttl_level;
            /// <summary>StartV.</summary>
            public float StartV;
            /// <summary>StopV.</summary>
            public float StopV;
            /// <summary>ttl_pulse_width.</summary>
            public float ttl_pulse_width;
            /// <summary>mode.</summary>
            public EXT_ANALOG_OUT_MODE mode;
        }

        /// <summary>DSP structure EXT_SOURCE_ID.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct EXT_SOURCE_ID
        {
            /// <summary>SrcName.</summary>
            public uint[] SrcName;
            /// <summary>HighFreq.</summary>
            public double HighFreq;
            /// <summary>LowFreq.</summary>
            public double LowFreq;
            /// <summary>HighPwr.</summary>
            public float HighPwr;
            /// <summary>LowPwr.</summary>
            public float LowPwr;
            /// <summary>MaxNumPoint.</summary>
            public uint MaxNumPoint;
            /// <summary>VerID.</summary>
            public uint VerID;
        }

        /// <summary>DSP structure EXT_TRIGGER_STRUCT.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct EXT_TRIGGER_STRUCT
        {
            /// <summary>ExtTrigLine.</summary>
            public byte ExtTrigLine;
            /// <summary>ExtTrigType.</summary>
            public byte ExtTrigType;
        }

        /// <summary>DSP structure FLAT_PWR_CAL_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct FLAT_PWR_CAL_CONFIG
        {
            /// <summary>time_stamp.</summary>
            public TIME_STAMP_STRUCT time_stamp;
            /// <summary>fpc_Ver.</summary>
            public uint fpc_Ver;
            /// <summary>dataPoint.</summary>
            public uint dataPoint;
            /// <summary>freq.</summary>
            public double[] freq;
            /// <summary>pwr_offset_tbl.</summary>
            public float[] pwr_offset_tbl;
            /// <summary>Checksum.</summary>
            public int Checksum;
        }

        /// <summary>DSP structure FREQ_INDEX.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct FREQ_INDEX
        {
            /// <summary>Attr.</summary>
            public FREQ_INDEX_ATTR Attr;
            /// <summary>Index.</summary>
            public int[] Index;
        }

        /// <summary>DSP structure FREQ_INDEX_ATTR.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct FREQ_INDEX_ATTR
        {
            /// <summary>CwMode.</summary>
            public uint CwMode;
            /// <summary>DataPoints.</summary>
            public uint DataPoints;
        }

        /// <summary>DSP structure FREQ_LIST.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct FREQ_LIST
        {
            /// <summary>Freq.</summary>
            public double[] Freq;
        }

        /// <summary>DSP structure GEN_CHANNEL_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct GEN_CHANNEL_CONFIG
        {
            /// <summary>AutoIfNormalization.</summary>
            public bool AutoIfNormalization;
            /// <summary>SweepDelay.</summary>
            public float SweepDelay;
            /// <summary>EnableDelayPerPoint.</summary>
            public bool EnableDelayPerPoint;
            /// <summary>SweepDelayType.</summary>
            public SWEEP_DELAY_TYPE SweepDelayType;
            /// <summary>SweepTimeEnable.</summary>
            public uint SweepTimeEnable;
            /// <summary>AutoSweepTimeMode.</summary>
            public uint AutoSweepTimeMode;
            /// <summary>ExtSrcFastTrigMode.</summary>
            public uint ExtSrcFastTrigMode;
            /// <summary>ManualSweepTime.</summary>
            public float ManualSweepTime;
            /// <summary>PointCollectNeeded.</summary>
            public uint PointCollectNeeded;
        }

        /// <summary>DSP structure HWC_100MHZ_CAL_COEFF.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct HWC_100MHZ_CAL_COEFF
        {
            /// <summary>Checksum.</summary>
            public int Checksum;
            /// <summary>time_stamp.</summary>
            public TIME_STAMP_STRUCT time_stamp;
            /// <summary>dac.</summary>
            public uint dac;
            /// <summary>TemperatureSensor.</summary>
            public float TemperatureSensor;
        }

        /// <summary>DSP structure HWC_10MHZ_CAL_COEFF.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct HWC_10MHZ_CAL_COEFF
        {
            /// <summary>Checksum.</summary>
            public int Checksum;
            /// <summary>time_stamp.</summary>
            public TIME_STAMP_STRUCT time_stamp;
            /// <summary>dac.</summary>
            public ushort dac;
            /// <summary>TemperatureSensor.</summary>
            public float TemperatureSensor;
        }

        /// <summary>DSP structure HW_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct HW_CONFIG
        {
            /// <summary>atten.</summary>
            public uint[] atten;
            /// <summary>BiasTee.</summary>
            public uint BiasTee;
            /// <summary>Force_BiasTee_Off.</summary>
            public uint Force_BiasTee_Off;
            /// <summary>RF.</summary>
            public uint RF;
            /// <summary>Force_RF_Off.</summary>
            public uint Force_RF_Off;
            /// <summary>Hold_Src1_Power.</summary>
            public float Hold_Src1_Power;
        }

        /// <summary>DSP structure IF_GR_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct IF_GR_CONFIG
        {
            /// <summary>IF_atten_value.</summary>
            public uint[] IF_atten_value;
            /// <summary>IF_GR_value.</summary>
            public uint[] IF_GR_value;
            /// <summary>auto_IF_GR.</summary>
            public uint auto_IF_GR;
            /// <summary>GR_Type.</summary>
            public uint GR_Type;
        }

        /// <summary>DSP structure INSTRUMENT_SETTINGS.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct INSTRUMENT_SETTINGS
        {
            /// <summary>Serial_num.</summary>
            public uint[] Serial_num;
            /// <summary>System_Model.</summary>
            public uint[] System_Model;
            /// <summary>Inst_pswd.</summary>
            public uint[] Inst_pswd;
            /// <summary>Admin_pswd.</summary>
            public uint[] Admin_pswd;
            /// <summary>KeyOne.</summary>
            public uint[] KeyOne;
            /// <summary>KeyTwo.</summary>
            public uint[] KeyTwo;
            /// <summary>Scramble.</summary>
            public uint[] Scramble;
            /// <summary>Option_str.</summary>
            public uint[] Option_str;
        }

        /// <summary>DSP structure LINEAR_CAL_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct LINEAR_CAL_CONFIG
        {
            /// <summary>numFreqPts.</summary>
            public int numFreqPts;
            /// <summary>power_Pts.</summary>
            public int power_Pts;
            /// <summary>power_start.</summary>
            public float power_start;
            /// <summary>power_stop.</summary>
            public float power_stop;
            /// <summary>time_stamp.</summary>
            public TIME_STAMP_STRUCT time_stamp;
            /// <summary>lpc_Ver.</summary>
            public uint lpc_Ver;
            /// <summary>datafreq.</summary>
            public double[] datafreq;
            /// <summary>pwr_offset_tbl.</summary>
            public float[] pwr_offset_tbl;
            /// <summary>Checksum.</summary>
            public int Checksum;
        }

        /// <summary>DSP structure MEAS_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct MEAS_CONFIG
        {
            /// <summary>SweepType.</summary>
            public SWEEP_TYPE SweepType;
            /// <summary>IFBWVal.</summary>
            public uint IFBWVal;
            /// <summary>Average.</summary>
            public uint Average;
            /// <summary>power.</summary>
            public float[] power;
            /// <summary>Measure_Direction.</summary>
            public MEASUREMENT_DIRECTION Measure_Direction;
            /// <summary>application.</summary>
            public uint application;
            /// <summary>En_Flatness_Cal.</summary>
            public int[] En_Flatness_Cal;
            /// <summary>En_Linear_Cal.</summary>
            public int[] En_Linear_Cal;
            /// <summary>Pwr_Offset.</summary>
            public float[] Pwr_Offset;
            /// <summary>Ext_Src_Enable.</summary>
            public uint[] Ext_Src_Enable;
            /// <summary>IFBW.</summary>
            public uint IFBW;
            /// <summary>Measure_Mode.</summary>
            public MEASUREMENT_MODE Measure_Mode;
            /// <summary>InRFCalibration.</summary>
            public bool InRFCalibration;
            /// <summary>InternalMeasChannels.</summary>
            public uint InternalMeasChannels;
            /// <summary>PlainSParam.</summary>
            public uint PlainSParam;
            /// <summary>PwrSlope_En.</summary>
            public float PwrSlope_En;
            /// <summary>MltSrcEqn.</summary>
            public DSP_MSBAND[] MltSrcEqn;
            /// <summary>MltSrc_Enable.</summary>
            public uint MltSrc_Enable;
            /// <summary>MltSrc_Ext_mmWave_En.</summary>
            public uint MltSrc_Ext_mmWave_En;
            /// <summary>NumBands.</summary>
            public uint NumBands;
            /// <summary>BB_mmWave_En.</summary>
            public uint BB_mmWave_En;
            /// <summary>BB_mmWave_extended.</summary>
            public uint BB_mmWave_extended;
            /// <summary>BB_mmWave_extended_break_freq.</summary>
            public uint BB_mmWave_extended_break_freq;
            /// <summary>BB_mmWaveEqn.</summary>
            public BB_MMWAVE_EQNINFO BB_mmWaveEqn;
        }

        /// <summary>DSP structure MEAS_CONFIGURATION.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct MEAS_CONFIGURATION
        {
            /// <summary>En_Flatness_Cal.</summary>
            public int[] En_Flatness_Cal;
            /// <summary>Application.</summary>
            public uint Application;
            /// <summary>SweepType.</summary>
            public uint SweepType;
            /// <summary>CurrentPowerCalPowerSweepPortNumber.</summary>
            public int CurrentPowerCalPowerSweepPortNumber;
            /// <summary>SinglePwr_Mode.</summary>
            public uint[] SinglePwr_Mode;
            /// <summary>En_Linear_Cal.</summary>
            public int[] En_Linear_Cal;
            /// <summary>SourceStartPower.</summary>
            public float SourceStartPower;
            /// <summary>SourceStopPower.</summary>
            public float SourceStopPower;
            /// <summary>Single_Src_Power.</summary>
            public float[] Single_Src_Power;
            /// <summary>Start_Src_Power.</summary>
            public float[] Start_Src_Power;
            /// <summary>Stop_Src_Power.</summary>
            public float[] Stop_Src_Power;
            /// <summary>MulipleSrcType_fwd.</summary>
            public int MulipleSrcType_fwd;
            /// <summary>MulipleSrcType_rev.</summary>
            public int MulipleSrcType_rev;
            /// <summary>Number_Points.</summary>
            public uint Number_Points;
            /// <summary>PointsToCollect.</summary>
            public uint PointsToCollect;
            /// <summary>CW_Mode.</summary>
            public uint CW_Mode;
            /// <summary>CW_Freq.</summary>
            public double CW_Freq;
            /// <summary>Start_Freq.</summary>
            public double Start_Freq;
            /// <summary>Stop_Freq.</summary>
            public double Stop_Freq;
            /// <summary>Number_Avg.</summary>
            public uint Number_Avg;
            /// <summary>IFBW.</summary>
            public uint IFBW;
            /// <summary>Single_Sweep.</summary>
            public uint Single_Sweep;
            /// <summary>Measuremt_Direction.</summary>
            public uint Measuremt_Direction;
            /// <summary>Total_Number_Points.</summary>
            public uint Total_Number_Points;
            /// <summary>Delay_Per_Point_usec.</summary>
            public int Delay_Per_Point_usec;
            /// <summary>Delay_Per_Point_En.</summary>
            public short Delay_Per_Point_En;
            /// <summary>CurrentPowerCalFrequencySweepPortNumber.</summary>
            public int CurrentPowerCalFrequencySweepPortNumber;
            /// <summary>TargetStartPower.</summary>
            public float TargetStartPower;
            /// <summary>TargetStopPower.</summary>
            public float TargetStopPower;
        }

        /// <summary>DSP structure MEAS_TRANSLATION_TABLE.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct MEAS_TRANSLATION_TABLE
        {
            /// <summary>Meas_trans_tbl.</summary>
            public MEAS_PARAM[] Meas_trans_tbl;
            /// <summary>Ext_Analog_In.</summary>
            public DC_TYPE[] Ext_Analog_In;
            /// <summary>Sweep_Count.</summary>
            public uint[] Sweep_Count;
            /// <summary>Sweep_Count_p3p4_mp.</summary>
            public uint[] Sweep_Count_p3p4_mp;
            /// <summary>Ext_Analog_In_p3p4_mp.</summary>
            public DC_TYPE[] Ext_Analog_In_p3p4_mp;
            /// <summary>Meas_trans_tbl_p3p4_mp.</summary>
            public MEAS_PARAM[] Meas_trans_tbl_p3p4_mp;
            /// <summary>SamplerBounceEn.</summary>
            public uint SamplerBounceEn;
        }

        /// <summary>DSP structure MP_ID.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct MP_ID
        {
            /// <summary>MP_Name.</summary>
            public uint[] MP_Name;
            /// <summary>RevID.</summary>
            public uint[] RevID;
            /// <summary>VerID.</summary>
            public uint[] VerID;
        }

        /// <summary>DSP structure PASS_THROUGH_ATTRIBUTES.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct PASS_THROUGH_ATTRIBUTES
        {
            /// <summary>GPIB_addr.</summary>
            public uint GPIB_addr;
        }

        /// <summary>DSP structure PASS_THROUGH_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct PASS_THROUGH_CONFIG
        {
            /// <summary>attr.</summary>
            public PASS_THROUGH_ATTRIBUTES attr;
            /// <summary>ascii_data.</summary>
            public uint[] ascii_data;
        }

        /// <summary>DSP structure POWER_ATTRIBUTES.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct POWER_ATTRIBUTES
        {
            /// <summary>Single_Pwr_Mode.</summary>
            public uint Single_Pwr_Mode;
            /// <summary>PwrDataPoints.</summary>
            public uint PwrDataPoints;
        }

        /// <summary>DSP structure POWER_INDEX.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct POWER_INDEX
        {
            /// <summary>pwr_attr.</summary>
            public POWER_ATTRIBUTES pwr_attr;
            /// <summary>PwrIndex.</summary>
            public int[] PwrIndex;
        }

        /// <summary>DSP structure POWER_LIST.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct POWER_LIST
        {
            /// <summary>PwrList.</summary>
            public float[] PwrList;
        }

        /// <summary>DSP structure PRETUNE_CAL_COEFFICIENTS.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct PRETUNE_CAL_COEFFICIENTS
        {
            /// <summary>PTC_src_coeffs.</summary>
            public double[] PTC_src_coeffs;
            /// <summary>PTC_lo_coeffs.</summary>
            public double[] PTC_lo_coeffs;
            /// <summary>Checksum.</summary>
            public int Checksum;
            /// <summary>time_stamp.</summary>
            public TIME_STAMP_STRUCT time_stamp;
        }

        /// <summary>DSP structure QDATA_CAL_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct QDATA_CAL_CONFIG
        {
            /// <summary>CalEnabled.</summary>
            public uint CalEnabled;
        }

        /// <summary>DSP structure SEGMENT_PARAMS.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct SEGMENT_PARAMS
        {
            /// <summary>SegAvg.</summary>
            public uint SegAvg;
            /// <summary>SegIFBW.</summary>
            public uint SegIFBW;
            /// <summary>Int_SegPwr.</summary>
            public float[] Int_SegPwr;
            /// <summary>Ext_SegPwr.</summary>
            public float[] Ext_SegPwr;
        }

        /// <summary>DSP structure SEGMENT_SWEEP_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct SEGMENT_SWEEP_CONFIG
        {
            /// <summary>SegmentParam.</summary>
            public SEGMENT_PARAMS[] SegmentParam;
            /// <summary>SegmentPts.</summary>
            public int[] SegmentPts;
            /// <summary>PointsToCollect.</summary>
            public uint[] PointsToCollect;
        }

        /// <summary>DSP structure SYSTEM_MEAS_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct SYSTEM_MEAS_CONFIG
        {
            /// <summary>LowRcvrFreq.</summary>
            public double LowRcvrFreq;
            /// <summary>HighRcvrFreq.</summary>
            public double HighRcvrFreq;
            /// <summary>LowSrcFreq.</summary>
            public double LowSrcFreq;
            /// <summary>HighSrcFreq.</summary>
            public double HighSrcFreq;
            /// <summary>LowSysPwr.</summary>
            public float LowSysPwr;
            /// <summary>HighSysPwr.</summary>
            public float HighSysPwr;
            /// <summary>Lvl_Status_En.</summary>
            public uint Lvl_Status_En;
            /// <summary>TriggerMode.</summary>
            public TRIGGER_MODE TriggerMode;
            /// <summary>TriggerType.</summary>
            public TRIGGER_TYPE TriggerType;
            /// <summary>PXIeLineSelection.</summary>
            public uint PXIeLineSelection;
            /// <summary>Ext_Trig_Edge.</summary>
            public EXT_TRIG_EDGE_TYPE Ext_Trig_Edge;
            /// <summary>Trig_Delay.</summary>
            public float Trig_Delay;
            /// <summary>GainRangingEn.</summary>
            public uint GainRangingEn;
            /// <summary>IFBW_Enhance_En.</summary>
            public uint IFBW_Enhance_En;
            /// <summary>Clock_Reference.</summary>
            public uint Clock_Reference;
            /// <summary>InternalTriggerSource.</summary>
            public uint InternalTriggerSource;
            /// <summary>Ext_Trigger.</summary>
            public EXT_TRIGGER_STRUCT[] Ext_Trigger;
        }

        /// <summary>DSP structure TBS_ALC_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct TBS_ALC_CONFIG
        {
            /// <summary>fix_gain_mode.</summary>
            public ALC_FIXED_GAIN_TYPE fix_gain_mode;
            /// <summary>port_num.</summary>
            public PORT_NUM_TYPE port_num;
        }

        /// <summary>DSP structure TBS_DAC_NUMBER_LIST.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct TBS_DAC_NUMBER_LIST
        {
            /// <summary>dac_num.</summary>
            public uint[] dac_num;
        }

        /// <summary>DSP structure TBS_FREQ_TABLE.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct TBS_FREQ_TABLE
        {
            /// <summary>A1_30DB_SEL_en.</summary>
            public uint A1_30DB_SEL_en;
            /// <summary>A1_SEL_en.</summary>
            public uint A1_SEL_en;
            /// <summary>A1B_10DB_L_en.</summary>
            public uint A1B_10DB_L_en;
            /// <summary>A1B_20DB_L_en.</summary>
            public uint A1B_20DB_L_en;
            /// <summary>B1_B_10DB_L_en.</summary>
            public uint B1_B_10DB_L_en;
            /// <summary>B1_B_20DB_L_en.</summary>
            public uint B1_B_20DB_L_en;
            /// <summary>B1_30DB_SEL_en.</summary>
            public uint B1_30DB_SEL_en;
            /// <summary>B1_SEL_en.</summary>
            public uint B1_SEL_en;
            /// <summary>B2_30DB_SEL_en.</summary>
            public uint B2_30DB_SEL_en;
            /// <summary>B2_B_10DB_L_en.</summary>
            public uint B2_B_10DB_L_en;
            /// <summary>B2_B_20DB_L_en.</summary>
            public uint B2_B_20DB_L_en;
            /// <summary>B2_SEL_en.</summary>
            public uint B2_SEL_en;
            /// <summary>DBLR_EN_en.</summary>
            public uint DBLR_EN_en;
            /// <summary>DIV1_DIS_en.</summary>
            public uint DIV1_DIS_en;
            /// <summary>DIVC_EN_en.</summary>
            public uint DIVC_EN_en;
            /// <summary>DIVA_EN_en.</summary>
            public uint DIVA_EN_en;
            /// <summary>DIVB_EN_en.</summary>
            public uint DIVB_EN_en;
            /// <summary>DIVB_SW1_en.</summary>
            public uint DIVB_SW1_en;
            /// <summary>DIVA_SW1_en.</summary>
            public uint DIVA_SW1_en;
            /// <summary>HIPWR_EN_en.</summary>
            public float HIPWR_EN_en;
            /// <summary>MEDPWR_EN_en.</summary>
            public float MEDPWR_EN_en;
            /// <summary>OUTGT1pt5G_en.</summary>
            public uint OUTGT1pt5G_en;
            /// <summary>OUTGT4G_en.</summary>
            public uint OUTGT4G_en;
            /// <summary>PLLDAC_SH_LO_en.</summary>
            public uint PLLDAC_SH_LO_en;
            /// <summary>PLLDAC_SH_RF_en.</summary>
            public uint PLLDAC_SH_RF_en;
            /// <summary>REF_TUNE_SEL0_en.</summary>
            public uint REF_TUNE_SEL0_en;
            /// <summary>REF_TUNE_SEL1_en.</summary>
            public uint REF_TUNE_SEL1_en;
            /// <summary>Src_PLL_Reg_0.</summary>
            public uint Src_PLL_Reg_0;
            /// <summary>Src_PLL_Reg_1.</summary>
            public uint Src_PLL_Reg_1;
            /// <summary>Src_PLL_Reg_2.</summary>
            public uint Src_PLL_Reg_2;
            /// <summary>Src_PLL_Reg_3.</summary>
            public uint Src_PLL_Reg_3;
            /// <summary>Src_PLL_Reg_4.</summary>
            public uint Src_PLL_Reg_4;
            /// <summary>Src_PLL_Reg_5.</summary>
            public uint Src_PLL_Reg_5;
            /// <summary>Src_PLL_Reg_6.</summary>
            public uint Src_PLL_Reg_6;
            /// <summary>Src_PLL_Reg_7.</summary>
            public uint Src_PLL_Reg_7;
            /// <summary>LO_PLL_Reg_0.</summary>
            public uint LO_PLL_Reg_0;
            /// <summary>LO_PLL_Reg_1.</summary>
            public uint LO_PLL_Reg_1;
            /// <summary>LO_PLL_Reg_2.</summary>
            public uint LO_PLL_Reg_2;
            /// <summary>LO_PLL_Reg_3.</summary>
            public uint LO_PLL_Reg_3;
            /// <summary>LO_PLL_Reg_4.</summary>
            public uint LO_PLL_Reg_4;
            /// <summary>LO_PLL_Reg_5.</summary>
            public uint LO_PLL_Reg_5;
            /// <summary>LO_PLL_Reg_6.</summary>
            public uint LO_PLL_Reg_6;
            /// <summary>LO_PLL_Reg_7.</summary>
            public uint LO_PLL_Reg_7;
            /// <summary>Src_Ouput_Atten_Val.</summary>
            public float Src_Ouput_Atten_Val;
            /// <summary>Src_Preester_DAC_Val.</summary>
            public uint Src_Preester_DAC_Val;
            /// <summary>LO_Preester_DAC_Val.</summary>
            public uint LO_Preester_DAC_Val;
            /// <summary>A1_IF_DAC_Val.</summary>
            public uint A1_IF_DAC_Val;
            /// <summary>B1_IF_DAC_Val.</summary>
            public uint B1_IF_DAC_Val;
            /// <summary>B2_IF_DAC_Val.</summary>
            public uint B2_IF_DAC_Val;
            /// <summary>Ref_Pretune_DAC_Val.</summary>
            public uint Ref_Pretune_DAC_Val;
            /// <summary>Src_PLD_Div_Val.</summary>
            public uint Src_PLD_Div_Val;
            /// <summary>LO_PLD_Div_Val.</summary>
            public uint LO_PLD_Div_Val;
        }

        /// <summary>DSP structure TBS_INIT_FREQ_TABLE.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct TBS_INIT_FREQ_TABLE
        {
            /// <summary>FreqTable0.</summary>
            public uint[] FreqTable0;
            /// <summary>FreqTable1.</summary>
            public uint[] FreqTable1;
            /// <summary>FreqTable2.</summary>
            public uint[] FreqTable2;
            /// <summary>VcxoTable0.</summary>
            public uint[] VcxoTable0;
            /// <summary>VcxoTable1.</summary>
            public uint[] VcxoTable1;
            /// <summary>VcxoTable2.</summary>
            public uint[] VcxoTable2;
            /// <summary>VcxoTable3.</summary>
            public uint[] VcxoTable3;
        }

        /// <summary>DSP structure TIME_STAMP_STRUCT.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct TIME_STAMP_STRUCT
        {
            /// <summary>Year.</summary>
            public uint Year;
            /// <summary>Month.</summary>
            public uint Month;
            /// <summary>Date.</summary>
            public uint Date;
            /// <summary>Hour.</summary>
            public uint Hour;
            /// <summary>Minute.</summary>
            public uint Minute;
            /// <summary>Second.</summary>
            public uint Second;
            /// <summary>Day.</summary>
            public int Day;
        }

        /// <summary>DSP structure LO_CAL_STRUCT.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct LO_CAL_STRUCT
        {
            /// <summary>time_stamp.</summary>
            public TIME_STAMP_STRUCT time_stamp;
            /// <summary>Checksum.</summary>
            public int Checksum;
            /// <summary>Dac_Num.</summary>
            public uint[] Dac_Num;
            /// <summary>freq.</summary>
            public double[] freq;
            /// <summary>Lo_Ver.</summary>
            public uint Lo_Ver;
            /// <summary>DacPts.</summary>
            public uint DacPts;
        }

        /// <summary>DSP structure SQM_CAL_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct SQM_CAL_CONFIG
        {
            /// <summary>time_stamp.</summary>
            public TIME_STAMP_STRUCT time_stamp;
            /// <summary>Checksum.</summary>
            public int Checksum;
            /// <summary>Dac_Num.</summary>
            public uint[] Dac_Num;
            /// <summary>freq.</summary>
            public double[] freq;
            /// <summary>SQM_cal_Ver.</summary>
            public uint SQM_cal_Ver;
            /// <summary>Number_Of_Band_Use.</summary>
            public uint Number_Of_Band_Use;
        }

        /// <summary>DSP structure ANALOG_IN_CAL_CONFIG.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct ANALOG_IN_CAL_CONFIG
        {
            /// <summary>Checksum.</summary>
            public int Checksum;
            /// <summary>time_stamp.</summary>
            public TIME_STAMP_STRUCT time_stamp;
            /// <summary>slope.</summary>
            public float slope;
            /// <summary>anlg_in_0v.</summary>
            public float anlg_in_0v;
        }

        #endregion
    }
}
