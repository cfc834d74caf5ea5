// Stand-in for the instrument's USB data interface (Mobius_USB_Interface): the data filter of the simulated device.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using AC_ManagedDspTypes;
using Mobius_USB_Interface;
using ObneTec;
using ObneTec.MTEnum;

namespace AC_Ham
{
    /// <summary>Data filter of the simulated device: keeps the cal data loaded into it and answers the NIOS queries.</summary>
    internal class MobiusDevice : IMobius
    {
        private readonly SimulatedDevice device;
        private readonly DateTime powerOn = DateTime.Now;
        private DateTime? firstUse;
        private ushort timeBaseDac = 2048;
        private ushort savedTimeBaseDac = 2048;
        private DspConst.HWC_100MHZ_CAL_COEFF timeBase100;
        private DspConst.HWC_10MHZ_CAL_COEFF timeBase10;
        private LOCalStruct_46Pts loCal;
        private ALCCalStruct alcCal;
        private VCOCalStruct vcoCal;
        private KFactorGainStruct kFactor;
        private FACTORY_IF_NORM_CONFIG ifNorm;
        private IF_FILTER_CAL_CONFIG ifFilter;
        private FlatPwrCalStruct flatPower;
        private DebugParameterStruct progFreq;
        private byte[] qData;
        private bool useQData;

        internal MobiusDevice(SimulatedDevice device)
        {
            this.device = device;
            TemperatureReadStatus = NIOSQueryStatus.Unknown;
            ReadyForTriggerReadStatus = NIOSQueryStatus.Unknown;
            TDSetKeyStatus = NIOSQueryStatus.Unknown;
            FirmwareUpgradeStatus = UpdateFirmwareStatus.Passed;
            // The instrument powers up released from hold: a sweep stopped for a cal transfer starts again after it.
            HoldSweepState = HoldState.eUnhold;
            // The factory cal tables start empty, in the sizes the instrument keeps them: 7 VCO tuning points, 4 IF filter
            // codes, 100 flatness frequencies and 3 power levels of 20 target powers each.
            vcoCal.LOVTFreq = new uint[7];
            vcoCal.LOVTDac = new uint[7];
            vcoCal.SrcVTFreq = new uint[7];
            vcoCal.SrcVTDac = new uint[7];
            ifFilter.Fine_BW_Code = new byte[4];
            flatPower.Freq = new uint[100];
            flatPower.PwrCal = new FlatPwrCal_Param[3];
            for (int i = 0; i < flatPower.PwrCal.Length; i++)
            {
                flatPower.PwrCal[i].TargetPwr = new short[20];
                flatPower.PwrCal[i].Pwr = new short[2000];
                flatPower.PwrCal[i].Atten = new ushort[2000];
            }
        }

        #region Events
        public event EventHandler<OneParamEventArg<IVesuviusLockedError>> LockErrorEvent;
        public event EventHandler<ThreeParamEventArgs<DspConst.START_FUNCTION, NIOSQueryStatus, CalStatus>> HardwareCalEvent;
        public event EventHandler<TwoParamEventArgs<string, DisplayInfoType>> DisplayStatusEvent;

        internal void RaiseHardwareCal(DspConst.START_FUNCTION function, CalStatus status)
        {
            EventHandler<ThreeParamEventArgs<DspConst.START_FUNCTION, NIOSQueryStatus, CalStatus>> handler = HardwareCalEvent;
            if (handler != null)
            {
                handler(this, new ThreeParamEventArgs<DspConst.START_FUNCTION, NIOSQueryStatus, CalStatus>(function, NIOSQueryStatus.Passed, status));
            }
        }
        #endregion

        #region Sweep
        public void StopSweep()
        {
            device.Stop();
        }

        public void StartSweepIfNeeded(bool force)
        {
            if (force || HoldSweepState == HoldState.eUnhold)
            {
                device.Start();
            }
        }

        public HoldState HoldSweepState { get; set; }

        public bool CanSendRepeatSweep { get; set; }

        public bool WriteSingleSweepFlag
        {
            get { return !device.IsSweeping; }
        }

        public void StartThread()
        {
        }

        public void AbortThread()
        {
            device.Stop();
        }

        public bool UseFakeMeasData { get; set; }

        public bool BypassPhaseLckCheck { get; set; }
        #endregion

        #region Queries
        public float LastReadTemperature { get; private set; }

        public NIOSQueryStatus TemperatureReadStatus { get; set; }

        internal void ReadTemperature(float temperature)
        {
            LastReadTemperature = temperature;
            TemperatureReadStatus = NIOSQueryStatus.Passed;
        }

        public bool LastReadyForTrigger { get; private set; }

        public NIOSQueryStatus ReadyForTriggerReadStatus { get; set; }

        public void GetReadyForTrigger()
        {
            LastReadyForTrigger = !device.IsSweeping;
            ReadyForTriggerReadStatus = NIOSQueryStatus.Passed;
        }

        public void SetTriggerReadyToFalse()
        {
            LastReadyForTrigger = false;
        }

        public UpdateFirmwareStatus FirmwareUpgradeStatus { get; set; }

        public DateTime FirstUseTimeStamp
        {
            get { return firstUse ?? powerOn; }
        }

        /// <summary>Keeps the stamp handed over (the library's time stamp: Year, Month, Date, Hour, Minute, Second); false for
        /// none or one that is no date.</summary>
        public bool SetGetFirstUseTimeStamp(object timeStamp)
        {
            if (timeStamp == null)
            {
                return false;
            }
            Func<string, int> part = name => Convert.ToInt32(timeStamp.GetType().GetProperty(name).GetValue(timeStamp, null));
            try
            {
                firstUse = new DateTime(part("Year"), part("Month"), part("Date"), part("Hour"), part("Minute"), part("Second"));
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
            return true;
        }

        /// <summary>Runs the self-test of the modules in the mask (a HARDWARE_MODULE_TYPE; any other type: all) and writes
        /// each result into the library's results object (its SelfTests or SelfTestsK table, whichever the model has).</summary>
        public void TriggerSelfTest(object results, Enum type)
        {
            Enum mask = type is DspConst.HARDWARE_MODULE_TYPE ? type : null;
            IDictionary table = null;
            foreach (string name in new[] { "SelfTests", "SelfTestsK" })
            {
                PropertyInfo property = results == null ? null : results.GetType().GetProperty(name);
                table = table ?? (property == null ? null : property.GetValue(results, null) as IDictionary);
            }
            if (table == null)
            {
                device.RunSelfTest(mask);
                return;
            }
            lock (table)
            {
                table.Clear();
            }
            Type[] types = table.GetType().GetGenericArguments();
            ConstructorInfo create = types[1].GetConstructors()[0];
            device.RunSelfTest(mask, (info, passed) =>
            {
                string module = info.hw_type == DspConst.HARDWARE_MODULE_TYPE.FREQ_CONTROL_MODULE ? "FREQUENCY_CONTROL"
                    : info.hw_type == DspConst.HARDWARE_MODULE_TYPE.OVERALL_MODULE ? "OVERALL_HARDWARE" : info.hw_type.ToString().Replace("_MODULE", "");
                object entry = create.Invoke(new object[] { Enum.Parse(create.GetParameters()[0].ParameterType, module), info.test_name,
                    passed ? CalStatus.Pass : CalStatus.Fail, (double)info.selftest_val, 0.0, 0.0, 0.0, (double)info.max_high, (double)info.max_low });
                lock (table)
                {
                    table[Enum.ToObject(types[0], table.Count)] = entry;
                }
            });
        }
        #endregion

        #region Options
        public bool TimeDomainEnabled { get; private set; }

        public bool CanQueryForTimeDomainOptionStatus
        {
            get { return true; }
        }

        public NIOSQueryStatus TDSetKeyStatus { get; set; }

        public void SetTDKey(string key, ref bool result)
        {
            result = false;
            TimeDomainEnabled = false;
            TDSetKeyStatus = NIOSQueryStatus.Passed;
        }

        public void DisableTimeDomainOptions()
        {
            TimeDomainEnabled = false;
        }
        #endregion

        #region Hardware cal data
        public void SaveCurrentTimeBaseDac()
        {
            savedTimeBaseDac = timeBaseDac;
        }

        public void RestoreTimeBaseDac(ref ushort dac)
        {
            timeBaseDac = savedTimeBaseDac;
            dac = timeBaseDac;
        }

        public void GetTimeBaseCalConfig(ref DspConst.HWC_100MHZ_CAL_COEFF cal)
        {
            cal = timeBase100;
        }

        public void GetTimeBaseCalConfig(ref DspConst.HWC_10MHZ_CAL_COEFF cal)
        {
            cal = timeBase10;
        }

        public void LoadTimeBaseCalConfig(DspConst.HWC_100MHZ_CAL_COEFF cal)
        {
            timeBase100 = cal;
        }

        public void LoadTimeBaseCalConfig(DspConst.HWC_10MHZ_CAL_COEFF cal)
        {
            timeBase10 = cal;
        }

        /// <summary>Keeps the result of a finished 10 MHz reference cal: its time stamp, the reference DAC and the temperature.</summary>
        internal void KeepTenMHzCal(DspConst.TIME_STAMP_STRUCT timeStamp, float temperature)
        {
            timeBase10.time_stamp = timeStamp;
            timeBase10.dac = timeBaseDac;
            timeBase10.TemperatureSensor = temperature;
        }

        /// <summary>Keeps the result of a finished 100 MHz reference cal: its time stamp, the reference DAC and the temperature.</summary>
        internal void KeepHundredMHzCal(DspConst.TIME_STAMP_STRUCT timeStamp, float temperature)
        {
            timeBase100.time_stamp = timeStamp;
            timeBase100.dac = timeBaseDac;
            timeBase100.TemperatureSensor = temperature;
        }

        public void LoadLOCalData(ref LOCalStruct_46Pts cal)
        {
            loCal = cal;
        }

        public void LoadALCCalData(ref ALCCalStruct cal)
        {
            alcCal = cal;
        }

        public void GetVCOCalData(ref VCOCalStruct cal)
        {
            cal = vcoCal;
        }

        public void LoadVCOCalData(ref VCOCalStruct cal)
        {
            vcoCal = cal;
        }

        public void GetRefChannelIFGainCorrections(ref KFactorGainStruct cal)
        {
            cal = kFactor;
        }

        public void LoadRefChannelIFGainCorrections(ref KFactorGainStruct cal)
        {
            kFactor = cal;
        }

        public void AssignKFactorCalCoefficient()
        {
        }

        public void PerformKFactorCal()
        {
            RaiseHardwareCal(default(DspConst.START_FUNCTION), CalStatus.Good);
        }

        public void GetIFNormalizationData(ref FACTORY_IF_NORM_CONFIG cal)
        {
            cal = ifNorm;
        }

        public void LoadIFNormalizationData(ref FACTORY_IF_NORM_CONFIG cal)
        {
            ifNorm = cal;
        }

        public void ReadIFFilterCalData(ref IF_FILTER_CAL_CONFIG cal)
        {
            cal = ifFilter;
        }

        public void SendIFFilterCalInformation(ref IF_FILTER_CAL_CONFIG cal)
        {
            ifFilter = cal;
        }

        public void GetFlatPowerCalData(ref FlatPwrCalStruct cal)
        {
            cal = flatPower;
        }

        public void LoadFlatPowerCalData(ref FlatPwrCalStruct cal)
        {
            flatPower = cal;
        }

        /// <summary>The version of the ALC cal the instrument holds.</summary>
        internal uint AlcCalVersion { get; set; }

        public void SendALCCalVersionInfo(int version)
        {
            AlcCalVersion = (uint)version;
        }

        public void SendLOCalVersionInfo(int version)
        {
        }
        #endregion

        #region Receiver cal data
        public bool QDataValid()
        {
            return qData != null;
        }

        public void SerializeQData(string path)
        {
            File.WriteAllBytes(path, qData ?? new byte[0]);
        }

        public void DeserializeQData(string path)
        {
            qData = File.ReadAllBytes(path);
        }

        public void EnableUseOfQData(bool enable)
        {
            useQData = enable && qData != null;
        }
        #endregion

        #region Troubleshooting
        public bool WriteRefTuning(byte value)
        {
            timeBaseDac = (ushort)(value << 4);
            return true;
        }

        public void SetTunningMode(bool on)
        {
            if (on)
            {
                device.Stop();
            }
        }

        public bool StartTSProgFreq()
        {
            return true;
        }

        public bool GetTSProgFreqInfo(ref DebugParameterStruct info)
        {
            info = progFreq;
            return true;
        }

        public bool SendTSProgFreqInfo(ref DebugParameterStruct info)
        {
            progFreq = info;
            return true;
        }

        public void StartTSDefault()
        {
        }

        public void StartTSLOVCOTuning()
        {
        }

        public void StartTSRefVCOTuning()
        {
        }

        public void StartTSSrcVCOTuning()
        {
        }
        #endregion
    }
}
