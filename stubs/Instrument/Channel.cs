// Stand-in for the instrument's hardware access module (AC_Ham): the commands and configuration of a DSP channel.
using System;
using System.Collections.Generic;
using AC_IntCommonInterfaces;
using AC_ManagedDspTypes;

namespace AC_Ham
{
    /// <summary>Commands of a DSP channel of the simulated device.</summary>
    public class ChannelExecute : IDspExecute
    {
        internal readonly SimulatedDevice Device;

        internal ChannelExecute(SimulatedDevice device)
        {
            Device = device;
        }

        /// <summary>Starts a function.</summary>
        public DspConst.STATUS_TYPE Start(DspConst.START_FUNCTION function)
        {
            if (function == DspConst.START_FUNCTION.USER_SELF_TEST || function == DspConst.START_FUNCTION.POWER_ON_SELF_TEST)
            {
                Device.RunSelfTest(null);
                return DspConst.STATUS_TYPE.OK;
            }
            Device.Start();
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Stops a function; a running hardware cal is aborted.</summary>
        public DspConst.STATUS_TYPE Stop(DspConst.STOP_FUNCTION function)
        {
            Device.Stop();
            Device.AbortHardwareCal();
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Stops a function, waiting at most the given time for it.</summary>
        public DspConst.STATUS_TYPE Stop(DspConst.STOP_FUNCTION function, int waitTime)
        {
            return Stop(function);
        }

        /// <summary>Starts repeated sweeping.</summary>
        public DspConst.STATUS_TYPE StartRepeatSweep(DspConst.START_FUNCTION function)
        {
            return Start(function);
        }

        /// <summary>Holds the sweep.</summary>
        public DspConst.STATUS_TYPE Hold(DspConst.HOLD_FUNCTION function)
        {
            Device.Hold(function == DspConst.HOLD_FUNCTION.Hold_Single);
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Releases the hold.</summary>
        public DspConst.STATUS_TYPE UnHold(DspConst.UNHOLD_FUNCTION function)
        {
            Device.UnHold();
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Triggers one sweep.</summary>
        public DspConst.STATUS_TYPE Trigger()
        {
            Device.SweepOnce();
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Starts a hardware cal stamped with the given time.</summary>
        public DspConst.STATUS_TYPE StartHardwareCal(DspConst.START_FUNCTION function, DspConst.TIME_STAMP_STRUCT timeStamp)
        {
            Device.RunHardwareCal(function, timeStamp);
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Starts a function with a sub-function.</summary>
        public DspConst.STATUS_TYPE StartGeneric<T, S>(T function, S subFunction)
        {
            return StartGeneric(function, subFunction, Device.CalTimeStamp());
        }

        /// <summary>Starts a function with a sub-function and a value.</summary>
        public DspConst.STATUS_TYPE StartGeneric<T, S>(T function, S subFunction, int value)
        {
            return StartGeneric(function, subFunction, Device.CalTimeStamp());
        }

        /// <summary>Starts a function with a sub-function, stamped with the given time.</summary>
        public DspConst.STATUS_TYPE StartGeneric<T, S>(T function, S subFunction, DspConst.TIME_STAMP_STRUCT timeStamp)
        {
            if (!(function is DspConst.START_FUNCTION))
            {
                return DspConst.STATUS_TYPE.NotInstalled;
            }
            DspConst.START_FUNCTION f = (DspConst.START_FUNCTION)(object)function;
            switch (f)
            {
                case DspConst.START_FUNCTION.SELF_TEST:
                case DspConst.START_FUNCTION.TRIGGER_SELFTEST:
                case DspConst.START_FUNCTION.FIXTURE_SELF_TEST:
                    Device.RunSelfTest(subFunction as Enum);
                    break;
                case DspConst.START_FUNCTION.TROUBLESHOOT:
                    Device.Pause();
                    break;
                default:
                    Device.RunHardwareCal(f, timeStamp);
                    break;
            }
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Starts a 10 MHz reference cal at the given DAC number.</summary>
        public DspConst.STATUS_TYPE StartTenMHz(DspConst.START_FUNCTION function, int dacNumber, DspConst.TIME_STAMP_STRUCT timeStamp)
        {
            Save10MHzDacNum(dacNumber);
            return StartHardwareCal(function, timeStamp);
        }

        /// <summary>Starts a 100 MHz reference cal at the given DAC number.</summary>
        public DspConst.STATUS_TYPE StartHundredMHz(DspConst.START_FUNCTION function, int dacNumber, DspConst.TIME_STAMP_STRUCT timeStamp)
        {
            Save100MHzDacNum(dacNumber);
            return StartHardwareCal(function, timeStamp);
        }

        /// <summary>Keeps the 10 MHz reference DAC number.</summary>
        public void Save10MHzDacNum(int dacNumber)
        {
            DspConst.HWC_10MHZ_CAL_COEFF cal = new DspConst.HWC_10MHZ_CAL_COEFF();
            cal.dac = (ushort)dacNumber;
            cal.time_stamp = Device.CalTimeStamp();
            cal.TemperatureSensor = Device.GetTemperatureSensor();
            Device.Mobius.LoadTimeBaseCalConfig(cal);
        }

        /// <summary>Keeps the 100 MHz reference DAC number.</summary>
        public void Save100MHzDacNum(int dacNumber)
        {
            DspConst.HWC_100MHZ_CAL_COEFF cal = new DspConst.HWC_100MHZ_CAL_COEFF();
            cal.dac = (uint)dacNumber;
            cal.time_stamp = Device.CalTimeStamp();
            cal.TemperatureSensor = Device.GetTemperatureSensor();
            Device.Mobius.LoadTimeBaseCalConfig(cal);
        }

        /// <summary>Loads a stored 10 MHz reference cal.</summary>
        public void LoadedTenMHzCal(DspConst.HWC_10MHZ_CAL_COEFF cal)
        {
            Device.Mobius.LoadTimeBaseCalConfig(cal);
            Device.AnswerLoadedCal();
        }

        /// <summary>Loads a stored 100 MHz reference cal.</summary>
        public void LoadedHundredMHzCal(DspConst.HWC_100MHZ_CAL_COEFF cal)
        {
            Device.Mobius.LoadTimeBaseCalConfig(cal);
            Device.AnswerLoadedCal();
        }

        /// <summary>Loads a stored pretune (source) cal.</summary>
        public void LoadedPretuneCal(DspConst.PRETUNE_CAL_COEFFICIENTS cal)
        {
            Device.KeepPretuneCal(cal);
            Device.AnswerLoadedCal();
        }

        /// <summary>Loads a stored LO power cal of a band and module.</summary>
        public void LoadedLOCal(DspConst.LO_CAL_STRUCT cal, DspConst.FREQ_TYPE freqType, DspConst.LO_CAL_MODULE_TYPE module)
        {
            Device.KeepLoadedTable(cal, DspConst.START_FUNCTION.LO_CAL, freqType, module);
            Device.AnswerLoadedCal();
        }

        /// <summary>Loads a stored ALC cal of a port, band and module.</summary>
        public void LoadedAlcCal(DspConst.ALC_CAL_COEFFICIENTS cal, DspConst.PORT_NUM_TYPE port, DspConst.FREQ_TYPE freqType, Enum module)
        {
            Device.KeepLoadedTable(cal, DspConst.START_FUNCTION.ALC_CAL, port, freqType, module);
            Device.AnswerLoadedCal();
        }

        /// <summary>Loads a stored ALC offset cal.</summary>
        public void LoadedAlcOffsetCal(DspConst.ALC_OFFSET_CAL_COEFF cal)
        {
            Device.KeepLoadedTable(cal, DspConst.START_FUNCTION.ALCOFFSET_CAL);
            Device.AnswerLoadedCal();
        }

        /// <summary>Called when a hardware cal has finished.</summary>
        internal virtual void OnCalFinished(DspConst.START_FUNCTION function, ObneTec.MTEnum.CalStatus status)
        {
        }

        /// <summary>The USB data interface the channel talks through.</summary>
        public Mobius_USB_Interface.IMobius MobiusLayer
        {
            get { return Device.Mobius; }
        }
    }

    /// <summary>Configuration of a DSP channel of the simulated device.</summary>
    public class ChannelConfig : IDspConfig
    {
        internal readonly SimulatedDevice Device;

        internal ChannelConfig(SimulatedDevice device)
        {
            Device = device;
        }

        /// <summary>Sets the frequency list of the sweep.</summary>
        public DspConst.STATUS_TYPE FrequencyList(DspConst.FREQ_LIST list)
        {
            Device.SetFrequencies(list.Freq);
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Sets the general channel configuration.</summary>
        public DspConst.STATUS_TYPE GenChannelConfig(DspConst.GEN_CHANNEL_CONFIG config)
        {
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Sets the active channels.</summary>
        public DspConst.STATUS_TYPE ActiveChannel(DspConst.ACTIVE_CHANNEL_CONFIG config)
        {
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Sets the system hardware configuration.</summary>
        public DspConst.STATUS_TYPE SystemHardware(DspConst.HW_CONFIG config)
        {
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Sets the system measurement configuration.</summary>
        public DspConst.STATUS_TYPE SystemMeasurement(DspConst.SYSTEM_MEAS_CONFIG config)
        {
            Device.SetWaitForTrigger(config.TriggerMode == DspConst.TRIGGER_MODE.MANUAL);
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>The channel measurement sent last.</summary>
        public DspConst.MEAS_CONFIG Measurement { get; private set; }

        /// <summary>Sets the channel measurement.</summary>
        public DspConst.STATUS_TYPE ChannelMeasurement(DspConst.MEAS_CONFIG config)
        {
            Measurement = config;
            bool forward = config.Measure_Direction == DspConst.MEASUREMENT_DIRECTION.FWD || config.Measure_Direction == DspConst.MEASUREMENT_DIRECTION.FORWARD;
            bool reverse = config.Measure_Direction == DspConst.MEASUREMENT_DIRECTION.REV || config.Measure_Direction == DspConst.MEASUREMENT_DIRECTION.REVERSE;
            Device.SetDirection(forward || !reverse, reverse || !forward);
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Sets the measurement translation table.</summary>
        public DspConst.STATUS_TYPE ChannelMeasureTranslation(DspConst.MEAS_TRANSLATION_TABLE table)
        {
            Device.SetTranslation(table);
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Sets the segmented sweep.</summary>
        public DspConst.STATUS_TYPE ChannelSegSweepConfig(DspConst.SEGMENT_SWEEP_CONFIG config)
        {
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Starts collecting receiver cal data.</summary>
        public DspConst.STATUS_TYPE Collect_QData(DspConst.QDATA_CAL_CONFIG config)
        {
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Sets the external analog output.</summary>
        public DspConst.STATUS_TYPE ExtAnalogOutInputConfig(DspConst.EXT_ANALOG_OUT_INPUT_CONFIG config)
        {
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Sets the frequency index of the sweep.</summary>
        public DspConst.STATUS_TYPE FrequencyIndex(DspConst.FREQ_INDEX index)
        {
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Sets the IF gain ranging.</summary>
        public DspConst.STATUS_TYPE GainRanging(DspConst.IF_GR_CONFIG config)
        {
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Sets the IF normalization.</summary>
        public DspConst.STATUS_TYPE SetIfNormalize(DspConst.IF_GR_CONFIG config)
        {
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Sets the power index of a port.</summary>
        public DspConst.STATUS_TYPE PowerIndex(DspConst.POWER_INDEX index, DspConst.PORT_NUM_TYPE port)
        {
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Sends the instrument serial number.</summary>
        public DspConst.STATUS_TYPE SendSerialNumber(uint serialNumber)
        {
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Writes a firmware file.</summary>
        public DspConst.STATUS_TYPE UpdateFirmware(string path, uint firmwareType)
        {
            return UpdateFirmware(new List<string> { path }, firmwareType);
        }

        /// <summary>Writes firmware files.</summary>
        public DspConst.STATUS_TYPE UpdateFirmware(List<string> paths, uint firmwareType)
        {
            bool found = paths != null && paths.Count > 0 && paths.TrueForAll(System.IO.File.Exists);
            Device.Mobius.FirmwareUpgradeStatus = found ? ObneTec.MTEnum.UpdateFirmwareStatus.Passed : ObneTec.MTEnum.UpdateFirmwareStatus.Failed;
            return found ? DspConst.STATUS_TYPE.OK : DspConst.STATUS_TYPE.NotInstalled;
        }
    }
}
