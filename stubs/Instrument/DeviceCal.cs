// Stand-in for the instrument itself: the hardware cals, self-test and cal-table queries of the simulated device.
using System;
using System.IO;
using System.Numerics;
using System.Threading;
using AC_ManagedDspTypes;
using ObneTec.MTEnum;
using static Mobius_USB_Interface.HardwareConfiguration;

namespace AC_Ham
{
    internal partial class SimulatedDevice
    {
        private const float MaxTemperature = 70.0f;
        private const float MinTemperature = 0.0f;
        private DateTime calTime = DateTime.Now;
        private volatile object runningCal;
        /// <summary>The pretune cal loaded last, until a source cal runs (its coefficients are null then).</summary>
        private DspConst.PRETUNE_CAL_COEFFICIENTS pretuneCal;
        /// <summary>The LO and ALC cal tables loaded last, by cal function, band, port and module, until a cal of that function runs (an ALC offset cal keeps the table it measured; an ALC cal written for a port drops that port's).</summary>
        private readonly System.Collections.Generic.Dictionary<string, ValueType> loadedTables = new System.Collections.Generic.Dictionary<string, ValueType>();
        /// <summary>The ALC cal of each port written to the instrument last (by an ALC cal or a load of its tables): power at each DAC step and level offset at each frequency, by band.</summary>
        private readonly System.Collections.Generic.List<POWER_DAC>[] alcPowerDac = new System.Collections.Generic.List<POWER_DAC>[2];
        private readonly System.Collections.Generic.List<FREQ_POWER_POWEROFFSET>[] alcLevelOffset = new System.Collections.Generic.List<FREQ_POWER_POWEROFFSET>[2];

        #region Hardware cals
        /// <summary>Runs a hardware cal in the background: progress, cal data transfer, completion. A step takes 0.1 s, so a stop sent after a progress report finds the cal still running.</summary>
        internal void RunHardwareCal(DspConst.START_FUNCTION function, DspConst.TIME_STAMP_STRUCT timeStamp)
        {
            Pause();
            object run = new object();
            runningCal = run;
            ThreadPool.QueueUserWorkItem(delegate
            {
                for (int percent = 0; percent <= 100 && runningCal == run; percent += 25)
                {
                    SendInfo(DspConst.STATUS_TYPE.HW_CAL_IN_PROGRESS, DspConst.DIF_INFO_DISPLAY_ID.CH_OVERVIEW, DspConst.DSP_DATA_TYPE.TYPE_FLOAT, percent, null);
                    Thread.Sleep(100);
                }
                lock (sync)
                {
                    // A cal ended by a stop transfers no cal data.
                    if (runningCal != run)
                    {
                        Resume();
                        return;
                    }
                    runningCal = null;
                }
                calTime = ToDateTime(timeStamp);
                if (function == DspConst.START_FUNCTION.PRETUNE_CAL)
                {
                    pretuneCal = new DspConst.PRETUNE_CAL_COEFFICIENTS();
                }
                DropLoadedTables(function + " ");
                if (function == DspConst.START_FUNCTION.ALCOFFSET_CAL)
                {
                    KeepLoadedTable(MeasureAlcOffset(timeStamp), function);
                }
                if (function == DspConst.START_FUNCTION.TENMHZ_CAL_AUTO)
                {
                    mobius.KeepTenMHzCal(timeStamp, GetTemperatureSensor());
                }
                if (function == DspConst.START_FUNCTION.HUNDREDMHZ_CAL_AUTO)
                {
                    mobius.KeepHundredMHzCal(timeStamp, GetTemperatureSensor());
                }
                SendInfo(DspConst.STATUS_TYPE.PC_RECEIVED_TRANSFER_CAL_DATA_MESSAGE, DspConst.DIF_INFO_DISPLAY_ID.CH_OVERVIEW, DspConst.DSP_DATA_TYPE.TYPE_VOID, 0, null);
                mobius.RaiseHardwareCal(function, CalStatus.Passed);
                ChannelExecute exec = execute as ChannelExecute;
                if (exec != null)
                {
                    exec.OnCalFinished(function, CalStatus.Passed);
                }
                Resume();
            });
        }

        /// <summary>ALC offset cal of each port at the sweep's start frequency: the wave the source sends into the port's termination is
        /// 1 / (1 - source match x reflection) per unit drive; the DAC (12 bits, mid-scale for a unit wave) levels it to the unit wave and the
        /// square-law detector (0.5 V for a unit wave) reads it at mid-scale. The plainest leveling model, not the board's loop.</summary>
        private DspConst.ALC_OFFSET_CAL_COEFF MeasureAlcOffset(DspConst.TIME_STAMP_STRUCT timeStamp)
        {
            DspConst.ALC_OFFSET_CAL_COEFF cal = new DspConst.ALC_OFFSET_CAL_COEFF { time_stamp = timeStamp, dac = new uint[2], voltage = new float[2] };
            PortTermination[] ports = { SimulatedBench.Port1, SimulatedBench.Port2 };
            for (int port = 0; port < 2; port++)
            {
                double f = FrequencyAt(0);
                double wave = (1 / (1 - SourceMatch * Termination(ports[port], Complex.FromPolarCoordinates(0.05 * Math.Sqrt(f / 1e10), 0), f))).Magnitude;
                cal.dac[port] = (uint)Math.Round(2048 / wave);
                cal.voltage[port] = (float)(0.5 * wave * wave);
            }
            return cal;
        }

        /// <summary>Ends a running hardware cal, as a stop command does, and reports that the cal was aborted.</summary>
        internal void AbortHardwareCal()
        {
            lock (sync)
            {
                if (runningCal == null)
                {
                    return;
                }
                runningCal = null;
            }
            SendInfo(DspConst.STATUS_TYPE.DSP_RCVD_CAL_ABORT, DspConst.DIF_INFO_DISPLAY_ID.CH_OVERVIEW, DspConst.DSP_DATA_TYPE.TYPE_VOID, 0, null);
        }

        /// <summary>Answers a cal the PC loaded: the stop sent with it ends the automatic IF cal, which the data filter reports as aborted; that report is the answer the PC waits for.</summary>
        internal void AnswerLoadedCal()
        {
            mobius.RaiseHardwareCal(DspConst.START_FUNCTION.AUTO_IF_CAL, CalStatus.Aborted);
        }

        /// <summary>Runs the self-test of the modules in the mask (all when none), reports each result (to record too,
        /// when given) and the final result.</summary>
        internal void RunSelfTest(Enum module, Action<DspConst.SELFTEST_INFO, bool> record = null)
        {
            int mask = module == null ? 0 : Convert.ToInt32(module);
            ThreadPool.QueueUserWorkItem(delegate
            {
                bool passed = true;
                foreach (DspConst.HARDWARE_MODULE_TYPE m in Enum.GetValues(typeof(DspConst.HARDWARE_MODULE_TYPE)))
                {
                    if (m == DspConst.HARDWARE_MODULE_TYPE.ALL_MODULES || (mask != 0 && (mask & (int)m) == 0))
                    {
                        continue;
                    }
                    DspConst.SELFTEST_INFO info = new DspConst.SELFTEST_INFO();
                    info.hw_type = m;
                    info.test_name = m.ToString() + " temperature";
                    info.selftest_val = GetTemperatureSensor();
                    info.max_high = MaxTemperature;
                    info.max_low = MinTemperature;
                    bool ok = info.selftest_val <= info.max_high && info.selftest_val >= info.max_low;
                    passed &= ok;
                    if (record != null)
                    {
                        record(info, ok);
                    }
                    SendInfo(DspConst.STATUS_TYPE.STATUS_CALSELFTEST, DspConst.DIF_INFO_DISPLAY_ID.CH_OVERVIEW, DspConst.DSP_DATA_TYPE.TYPE_VOID, 0, info);
                }
                mobius.RaiseHardwareCal(DspConst.START_FUNCTION.IF_CAL_STEP1, passed ? CalStatus.Pass : CalStatus.Fail);
            });
        }

        private void SendInfo(DspConst.STATUS_TYPE status, DspConst.DIF_INFO_DISPLAY_ID id, DspConst.DSP_DATA_TYPE type, float value, object payload)
        {
            MemoryStream m = new MemoryStream();
            DspConst.PCMSG_HEADER header = new DspConst.PCMSG_HEADER();
            header.m_Status = (uint)status;
            header.m_Id = (uint)id;
            header.m_Value_Type = type;
            header.m_Value = value;
            Write(m, header);
            if (payload is DspConst.SELFTEST_INFO)
            {
                Write(m, (DspConst.SELFTEST_INFO)payload);
            }
            EventHandler handler = OnRawInfoDisplayData;
            if (handler != null)
            {
                handler(this, new DspInfoEventArgs { byteData = m.ToArray() });
            }
        }

        private static DateTime ToDateTime(DspConst.TIME_STAMP_STRUCT t)
        {
            try
            {
                return new DateTime((int)t.Year, (int)t.Month, (int)t.Date, (int)t.Hour, (int)t.Minute, (int)t.Second);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.Now;
            }
        }

        /// <summary>Time stamp of the last hardware cal.</summary>
        internal DspConst.TIME_STAMP_STRUCT CalTimeStamp()
        {
            DspConst.TIME_STAMP_STRUCT t = new DspConst.TIME_STAMP_STRUCT();
            GetCalStatus(ref t, default(DspConst.DIF_QUERY_ID));
            return t;
        }
        #endregion

        #region Cal table queries
        public void GetAlcOffsetCal(ref DspConst.ALC_OFFSET_CAL_COEFF cal)
        {
            cal.time_stamp = CalTimeStamp();
            GetLoadedTable(ref cal, DspConst.START_FUNCTION.ALCOFFSET_CAL);
        }

        /// <summary>Fills the bands of the caller's ALC cal with the port's ALC cal (one table of the port's ALC bands, whichever band type is asked), or hands back a table loaded for the port, band type and module since.</summary>
        public void GetAlcCal(ref DspConst.ALC_CAL_COEFFICIENTS cal, DspConst.PORT_NUM_TYPE port, DspConst.FREQ_TYPE freqType, Enum module)
        {
            cal.time_stamp = CalTimeStamp();
            if (alcPowerDac[(int)port] != null)
            {
                foreach (POWER_DAC point in alcPowerDac[(int)port])
                {
                    uint n = cal.Alc_Cal[point.band].PwrCalDataPnts++;
                    cal.Alc_Cal[point.band].Dac[n] = (uint)point.dac;
                    cal.Alc_Cal[point.band].Pwr[n] = point.power;
                }
                foreach (FREQ_POWER_POWEROFFSET point in alcLevelOffset[(int)port])
                {
                    uint n = cal.Alc_Cal[point.band].LvlCalDataPnts++;
                    cal.Alc_Cal[point.band].Freq[n] = point.frequency;
                    cal.Alc_Cal[point.band].LvlPwrOfst[n] = point.powerOffset;
                }
            }
            GetLoadedTable(ref cal, DspConst.START_FUNCTION.ALC_CAL, port, freqType, module);
        }

        /// <summary>Keeps the ALC cal a port's tables compile into the instrument; it replaces the port's loaded ALC tables.</summary>
        internal void KeepAlcCal(int port, System.Collections.Generic.List<POWER_DAC> powerDac, System.Collections.Generic.List<FREQ_POWER_POWEROFFSET> levelOffset)
        {
            alcPowerDac[port] = powerDac;
            alcLevelOffset[port] = levelOffset;
            DropLoadedTables(DspConst.START_FUNCTION.ALC_CAL + " " + (DspConst.PORT_NUM_TYPE)port + " ");
        }

        /// <summary>Drops the loaded tables whose key starts with the given cal function (and port).</summary>
        private void DropLoadedTables(string keyStart)
        {
            foreach (string key in new System.Collections.Generic.List<string>(loadedTables.Keys))
            {
                if (key.StartsWith(keyStart))
                {
                    loadedTables.Remove(key);
                }
            }
        }

        public void GetAnalogInCal(ref DspConst.ANALOG_IN_CAL_CONFIG cal)
        {
            cal.time_stamp = CalTimeStamp();
            cal.slope = 1.0f;
            cal.anlg_in_0v = 0.0f;
        }

        public void GetLOPowerCal(ref DspConst.LO_CAL_STRUCT cal, DspConst.FREQ_TYPE freqType, DspConst.LO_CAL_MODULE_TYPE module)
        {
            cal.time_stamp = CalTimeStamp();
            GetLoadedTable(ref cal, DspConst.START_FUNCTION.LO_CAL, freqType, module);
        }

        /// <summary>Keeps a loaded LO or ALC cal table under its cal function and the band, port and module it is for.</summary>
        internal void KeepLoadedTable(ValueType table, DspConst.START_FUNCTION function, params object[] keys)
        {
            loadedTables[function + " " + string.Join(" ", keys)] = table;
        }

        /// <summary>Hands back the table kept for the cal function, band, port and module, if one was loaded.</summary>
        private void GetLoadedTable<T>(ref T cal, DspConst.START_FUNCTION function, params object[] keys) where T : struct
        {
            ValueType table;
            if (loadedTables.TryGetValue(function + " " + string.Join(" ", keys), out table))
            {
                cal = (T)table;
            }
        }

        public void GetPretuneCal(ref DspConst.PRETUNE_CAL_COEFFICIENTS cal)
        {
            cal.time_stamp = CalTimeStamp();
            if (pretuneCal.PTC_src_coeffs != null)
            {
                cal.time_stamp = pretuneCal.time_stamp;
                cal.PTC_src_coeffs = (double[])pretuneCal.PTC_src_coeffs.Clone();
                cal.PTC_lo_coeffs = (double[])pretuneCal.PTC_lo_coeffs.Clone();
            }
        }

        /// <summary>Keeps a loaded pretune cal; a source cal run afterwards replaces it.</summary>
        internal void KeepPretuneCal(DspConst.PRETUNE_CAL_COEFFICIENTS cal)
        {
            pretuneCal = cal;
        }

        public void GetSQMPowerCal(ref DspConst.SQM_CAL_CONFIG cal)
        {
            cal.time_stamp = CalTimeStamp();
        }
        #endregion

        #region Peripherals
        /// <summary>Reads the identity of the external source connected at a source slot of the bench.</summary>
        public DspConst.STATUS_TYPE GetExtSrcInfo(DspConst.EXTERNAL_SRCS source, ref DspConst.EXT_SOURCE_ID id)
        {
            BenchSource connected = SimulatedBench.ExternalSources[(int)source];
            if (connected == null)
            {
                return DspConst.STATUS_TYPE.NotInstalled;
            }
            id.SrcName = new uint[20];
            for (int i = 0; i < Math.Min(connected.Model.Length, 20); i++)
            {
                id.SrcName[i] = connected.Model[i];
            }
            id.LowFreq = connected.LowFreq;
            id.HighFreq = connected.HighFreq;
            id.LowPwr = connected.LowPower;
            id.HighPwr = connected.HighPower;
            id.MaxNumPoint = connected.MaxPoints;
            return DspConst.STATUS_TYPE.Success;
        }

        public DspConst.STATUS_TYPE GetMultiPortId(DspConst.MP_QUERY_TYPE type, ref DspConst.MP_ID id, ref int address)
        {
            return DspConst.STATUS_TYPE.STATUS_NO_MULTI_PORT_RESPONSE;
        }

        public DspConst.STATUS_TYPE GetPassThroughMode(DspConst.PASS_THROUGH_ENUM request, ref DspConst.PASS_THROUGH_CONFIG config, uint size)
        {
            return DspConst.STATUS_TYPE.STAT_PASS_THROUGH_FAILED;
        }

        public DspConst.STATUS_TYPE GetPowerMeterType(ref DspConst.POWER_METER_TYPE type)
        {
            type = DspConst.POWER_METER_TYPE.UNKNOWN;
            return DspConst.STATUS_TYPE.NotInstalled;
        }
        #endregion
    }
}
