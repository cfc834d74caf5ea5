// Stand-in for the instrument itself: a simulated two-port device with a 6 dB attenuator on a 10 cm line between the ports, seen through the port couplers' errors.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Threading;
using AC_IntCommonInterfaces;
using AC_ManagedDspTypes;

namespace AC_Ham
{
    /// <summary>Simulated device: answers the DSP channels and raises trace data while sweeping.</summary>
    internal partial class SimulatedDevice : IDif, IDspChannelCollection, IDspSystemChannel, IDspChannel, IDspQuery, ITbsQuery, ITbsConfig
    {
        private readonly object sync = new object();
        private readonly object ticking = new object();
        private readonly MobiusDevice mobius;
        private readonly IDspExecute execute;
        private readonly IDspConfig config;
        private double[] frequencies = { 1e6, 6e9 };
        private int numPoints = 201;
        private bool sweeping;
        private bool armed;
        private bool held;
        private bool holdAfterSweep;
        private bool waitForTrigger;
        private bool triggered;
        private uint singleSweepsLeft;
        private Timer timer;
        private uint sweepCount;
        private uint stops;
        private int raising;
        private volatile uint lastLatchValue;
        private bool driveForward = true;
        private bool driveReverse = true;
        private DspConst.MEAS_TRANSLATION_TABLE translation;

        internal SimulatedDevice(bool krakatoa)
        {
            mobius = new MobiusDevice(this);
            execute = krakatoa ? (IDspExecute)new Mobius_USB_Interface_Krakatoa.DspExec(this) : new ChannelExecute(this);
            config = krakatoa ? (IDspConfig)new Mobius_USB_Interface_Krakatoa.DspConfig(this) : new Mobius_USB_Interface_Vesuvius.DspConfig(this);
        }

        public event EventHandler OnRawTraceData;
        public event EventHandler OnRawInfoDisplayData;

        internal void Open()
        {
        }

        public bool SetDeviceIdx(uint deviceIdx, bool useFakeMeasData)
        {
            return true;
        }

        public void Start()
        {
            lock (sync)
            {
                armed = true;
                Run();
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                armed = false;
                stops++;
                Pause();
                // As a board answers a stop only after the data it sent before: a trace being reported is delivered first.
                while (raising > 0)
                {
                    Monitor.Wait(sync);
                }
            }
        }

        /// <summary>Resumes the sweep if one was started and not stopped.</summary>
        internal void Resume()
        {
            lock (sync)
            {
                if (armed)
                {
                    Run();
                }
            }
        }

        private void Run()
        {
            lock (sync)
            {
                if (held || (waitForTrigger && !triggered))
                {
                    return;
                }
                sweeping = true;
                if (timer == null)
                {
                    timer = new Timer(Tick, null, 0, 50);
                }
            }
        }

        /// <summary>Holds the sweep: at once, or after one more channel sweep (the sweeps its translation table counts) when single is set; each sweep counts the traces it reports.</summary>
        internal void Hold(bool single)
        {
            lock (sync)
            {
                held = !single;
                holdAfterSweep = single;
                singleSweepsLeft = single ? ChannelSweeps() : 0;
                if (held)
                {
                    Pause();
                }
            }
        }

        /// <summary>Traces of one channel sweep: the sweeps its translation table counts, at least one.</summary>
        private uint ChannelSweeps()
        {
            uint count = 0;
            for (int i = 0; translation.Sweep_Count != null && i < translation.Sweep_Count.Length; i++)
            {
                count += translation.Sweep_Count[i] + (translation.Sweep_Count_p3p4_mp != null ? translation.Sweep_Count_p3p4_mp[i] : 0);
            }
            return Math.Max(1u, count);
        }

        /// <summary>Sets whether a sweep waits for a trigger (manual trigger) or runs freely (internal trigger).</summary>
        internal void SetWaitForTrigger(bool wait)
        {
            lock (sync)
            {
                waitForTrigger = wait;
                triggered = false;
                if (wait)
                {
                    Pause();
                }
                else
                {
                    Resume();
                }
            }
        }

        /// <summary>Releases the hold and sweeps on; the data filter reports the sweep released from hold.</summary>
        internal void UnHold()
        {
            lock (sync)
            {
                held = false;
                holdAfterSweep = false;
                mobius.HoldSweepState = Mobius_USB_Interface.HoldState.eUnhold;
                Start();
            }
        }

        /// <summary>Halts the sweep timer; a started sweep resumes on Resume.</summary>
        internal void Pause()
        {
            lock (sync)
            {
                sweeping = false;
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        public void InputFowardData(float[] a1, float[] b1, float[] b2, int numPoints)
        {
        }

        public void InputReverseData(float[] a2, float[] b1, float[] b2, int numPoints)
        {
        }

        public Mobius_USB_Interface.IMobius GetDataFilter()
        {
            return mobius;
        }

        internal MobiusDevice Mobius
        {
            get { return mobius; }
        }

        internal void SetFrequencies(double[] list)
        {
            if (list == null)
            {
                return;
            }
            int count = Array.FindIndex(list, f => f < 0);
            count = count < 0 ? list.Length : count;
            if (count > 0)
            {
                frequencies = new double[count];
                Array.Copy(list, frequencies, count);
                numPoints = count;
            }
        }

        /// <summary>Sets which ports the sweep drives.</summary>
        internal void SetDirection(bool forward, bool reverse)
        {
            driveForward = forward;
            driveReverse = reverse;
        }

        /// <summary>Keeps the measurement translation table that each trace header then reports.</summary>
        internal void SetTranslation(DspConst.MEAS_TRANSLATION_TABLE table)
        {
            translation = table;
        }

        internal bool IsSweeping
        {
            get { return sweeping; }
        }

        /// <summary>A trigger: while the sweep waits for one, takes one channel sweep.</summary>
        internal void SweepOnce()
        {
            lock (sync)
            {
                if (waitForTrigger)
                {
                    triggered = true;
                    singleSweepsLeft = ChannelSweeps();
                    Run();
                }
            }
        }

        private double FrequencyAt(int index)
        {
            double[] f = frequencies;
            if (f.Length == 0)
            {
                return 1e9;
            }
            if (index < f.Length && f.Length >= numPoints)
            {
                return f[index];
            }
            double start = f[0], stop = f[f.Length - 1];
            return numPoints > 1 ? start + (stop - start) * index / (numPoints - 1) : start;
        }

        /// <summary>A timer tick: sweeps unless the last tick's sweep is still being reported (the instrument takes one sweep at a time).</summary>
        private void Tick(object state)
        {
            if (Monitor.TryEnter(ticking))
            {
                try
                {
                    Sweep(state);
                }
                finally
                {
                    Monitor.Exit(ticking);
                }
            }
        }

        private void Sweep(object state)
        {
            bool last;
            uint stop;
            lock (sync)
            {
                bool counted = holdAfterSweep || triggered;
                if (!sweeping || (counted && singleSweepsLeft == 0))
                {
                    return;
                }
                uint traces = (driveForward ? 1u : 0u) + (driveReverse ? 1u : 0u);
                singleSweepsLeft = counted ? singleSweepsLeft - Math.Min(traces, singleSweepsLeft) : 0;
                last = counted && singleSweepsLeft == 0;
                stop = stops;
            }
            if (driveForward)
            {
                RaiseTrace(DspConst.PORT_NUM_TYPE.PORT1, stop);
            }
            if (driveReverse)
            {
                RaiseTrace(DspConst.PORT_NUM_TYPE.PORT2, stop);
            }
            sweepCount++;
            lock (sync)
            {
                // A single sweep holds when done, a triggered one waits for the next trigger, unless
                // a new one was asked for meanwhile.
                if (last && holdAfterSweep && singleSweepsLeft == 0)
                {
                    Hold(false);
                }
                else if (last && triggered && singleSweepsLeft == 0)
                {
                    triggered = false;
                    Pause();
                }
            }
        }

        /// <summary>Reports one direction of the sweep begun after the given number of stops, unless the sweep was stopped since.</summary>
        private void RaiseTrace(DspConst.PORT_NUM_TYPE port, uint stop)
        {
            int points = Math.Max(1, numPoints);
            MemoryStream m = new MemoryStream();
            DspConst.PCMSG_HEADER header = new DspConst.PCMSG_HEADER();
            DspConst.TRACE_HEAD head = new DspConst.TRACE_HEAD();
            head.Refchannel = port;
            head.TraceStartIndex = 0;
            head.TraceStopIndex = (uint)(points - 1);
            head.Synchronize_Display = 1;
            head.spare1 = (uint)points;
            head.SweepCount = sweepCount;
            int row = (port == DspConst.PORT_NUM_TYPE.PORT1 ? 0 : 1) * 16;
            if (translation.Meas_trans_tbl != null && translation.Ext_Analog_In != null)
            {
                head.MeasTranslationParam = translation.Meas_trans_tbl[row];
                head.DC_Param = translation.Ext_Analog_In[row];
            }
            Write(m, header);
            Write(m, head);
            PortTermination port1 = SimulatedBench.Port1;
            bool joined = port1 == PortTermination.Thru || port1 == PortTermination.Line;
            PortTermination port2 = joined ? port1 : SimulatedBench.Port2;
            double attenuation = joined ? 1 : port1 == PortTermination.Device && port2 == PortTermination.Device ? 0.5 : 0;      // 6 dB; nothing passes with a standard on a port
            double delay = port1 == PortTermination.Thru ? 0 : port1 == PortTermination.Line ? SimulatedBench.LineLength / SpeedOfLight : 0.1 / 3e8 / 0.7;
            for (int i = 0; i < points; i++)
            {
                double phase = -2 * Math.PI * FrequencyAt(i) * delay;
                Complex dut = Complex.FromPolarCoordinates(0.05 * Math.Sqrt(FrequencyAt(i) / 1e10), 2 * phase);
                Complex g = Termination(port == DspConst.PORT_NUM_TYPE.PORT1 ? port1 : port2, dut, FrequencyAt(i));
                DspConst.TRACE_PER_POINT p = new DspConst.TRACE_PER_POINT();
                DspConst.CMPLX incident = new DspConst.CMPLX { real = 1f, imag = 0f };
                // The wave leaving the device bounces between its input and the driving port's source match.
                DspConst.CMPLX through = Cmplx(Complex.FromPolarCoordinates(attenuation, phase) / (1 - SourceMatch * g));
                DspConst.CMPLX refl = Cmplx(PortErrors(g));
                if (port == DspConst.PORT_NUM_TYPE.PORT1)
                {
                    p.a1 = incident; p.b1 = refl; p.b2 = through;
                }
                else
                {
                    p.a2 = incident; p.b2 = refl; p.b1 = through;
                }
                p.measurementDirection = (ushort)(port == DspConst.PORT_NUM_TYPE.PORT1 ? 0 : 1);
                Write(m, p);
            }
            EventHandler handler = OnRawTraceData;
            lock (sync)
            {
                // A stopped sweep reports no more directions: the listener, which clears its data on a stop, would
                // take the rest for the start of the sweep that follows.
                if (stop != stops)
                {
                    return;
                }
                raising++;
            }
            try
            {
                if (handler != null)
                {
                    handler(this, new TraceDataEventArgs { channelIndex = default(DspConst.CHANNEL_TYPE), byteData = m.ToArray() });
                }
            }
            finally
            {
                lock (sync)
                {
                    raising--;
                    Monitor.PulseAll(sync);
                }
            }
        }

        /// <summary>Source match of a port's coupler.</summary>
        private static readonly Complex SourceMatch = new Complex(0.08, 0.05);

        /// <summary>Raw reflection a port reports for a true reflection g: directivity, source match and tracking of its coupler.</summary>
        private static Complex PortErrors(Complex g)
        {
            Complex ed = new Complex(0.03, -0.02), es = SourceMatch, er = new Complex(0.92, -0.15);
            return ed + er * g / (1 - es * g);
        }

        private const double SpeedOfLight = 299792458.0;

        /// <summary>True reflection at a port with the given termination at frequency f: the device shows its own, an offset short its line twice, a load, thru and line none.</summary>
        internal static Complex Termination(PortTermination termination, Complex dut, double f)
        {
            double offset = termination == PortTermination.OffsetShort1 ? SimulatedBench.OffsetShort1Length : SimulatedBench.OffsetShort2Length;
            return termination == PortTermination.Open ? Complex.One : termination == PortTermination.Short ? -Complex.One : termination == PortTermination.Device ? dut
                : termination == PortTermination.OffsetShort1 || termination == PortTermination.OffsetShort2 ? -Complex.Exp(new Complex(0, -4 * Math.PI * f * offset / SpeedOfLight)) : Complex.Zero;
        }

        private static DspConst.CMPLX Cmplx(Complex c)
        {
            return new DspConst.CMPLX { real = (float)c.Real, imag = (float)c.Imaginary };
        }

        private static void Write<T>(Stream s, T value) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] bytes = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(value, buffer, false);
                Marshal.Copy(buffer, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            s.Write(bytes, 0, size);
        }

        #region IDspChannelCollection / IDspChannel
        public IDspChannel GetChannel(int index)
        {
            return this;
        }

        public IDspExecute Execute
        {
            get { return execute; }
        }

        public IDspQuery Query
        {
            get { return this; }
        }

        public IDspConfig Config
        {
            get { return config; }
        }

        public int NumPoints
        {
            get { return numPoints; }
            set { numPoints = value; }
        }

        public void StopSweep()
        {
            Pause();
        }

        public void StartSweep()
        {
            Resume();
        }

        public ITbsQuery TbsQuery
        {
            get { return this; }
        }

        public ITbsConfig TbsConfig
        {
            get { return this; }
        }
        #endregion

        #region Query
        public uint GetCalStatus(ref DspConst.TIME_STAMP_STRUCT timeStamp, DspConst.DIF_QUERY_ID id)
        {
            DateTime now = calTime;
            timeStamp.Year = (uint)now.Year; timeStamp.Month = (uint)now.Month; timeStamp.Date = (uint)now.Day;
            timeStamp.Hour = (uint)now.Hour; timeStamp.Minute = (uint)now.Minute; timeStamp.Second = (uint)now.Second;
            return (uint)DspConst.DSP_ERROR_CODE.NO_ERROR;
        }

        public uint GetCalStatus(ref DspConst.TIME_STAMP_STRUCT timeStamp, DspConst.DIF_QUERY_ID id, DspConst.FREQ_TYPE freqType)
        {
            return GetCalStatus(ref timeStamp, id);
        }

        public uint GetCalStatus(ref DspConst.TIME_STAMP_STRUCT timeStamp, DspConst.DIF_QUERY_ID id, DspConst.FREQ_TYPE freqType, uint module)
        {
            return GetCalStatus(ref timeStamp, id);
        }

        public uint GetCalStatus(ref DspConst.TIME_STAMP_STRUCT timeStamp, DspConst.DIF_QUERY_ID id, Enum port, DspConst.FREQ_TYPE freqType)
        {
            return GetCalStatus(ref timeStamp, id);
        }

        public uint GetCalStatus(ref DspConst.TIME_STAMP_STRUCT timeStamp, DspConst.DIF_QUERY_ID id, Enum port, DspConst.FREQ_TYPE freqType, uint module)
        {
            return GetCalStatus(ref timeStamp, id);
        }

        public float GetTemperatureSensor()
        {
            float temperature = 35.0f + (float)(sweepCount % 10) * 0.01f;
            mobius.ReadTemperature(temperature);
            return temperature;
        }
        #endregion

        #region Troubleshooting
        public int GetRfBandSwitchValue(double frequency, DspConst.RF_BANDSWITCH_TYPE type)
        {
            return frequency > 3e9 ? 1 : 0;
        }

        /// <summary>Reads a latch: the simulated board's latches loop back the last value written to any write latch.</summary>
        public uint ReadLatchValue(DspConst.TBS_READ_LATCH_ADDR_TYPE address)
        {
            return lastLatchValue;
        }

        public DspConst.STATUS_TYPE FrequencyTable(DspConst.TBS_FREQ_TABLE table, int index)
        {
            return DspConst.STATUS_TYPE.OK;
        }

        /// <summary>Writes a latch.</summary>
        public DspConst.STATUS_TYPE WriteLatch(DspConst.TBS_WRITE_LATCH_ADDR_TYPE address, uint value)
        {
            lastLatchValue = value;
            return DspConst.STATUS_TYPE.OK;
        }
        #endregion
    }
}

namespace AC_IntCommonInterfaces
{
    /// <summary>The DSP channels of a board.</summary>
    public interface IDspChannelCollection
    {
        /// <summary>The channel with the given index.</summary>
        IDspChannel GetChannel(int index);
    }

    /// <summary>One DSP channel.</summary>
    public interface IDspChannel
    {
        /// <summary>Commands.</summary>
        IDspExecute Execute { get; }
        /// <summary>Queries.</summary>
        IDspQuery Query { get; }
        /// <summary>Configuration.</summary>
        IDspConfig Config { get; }
        /// <summary>Points per sweep.</summary>
        int NumPoints { get; set; }
        /// <summary>Stops the sweep.</summary>
        void StopSweep();
        /// <summary>Resumes the sweep that was running before StopSweep.</summary>
        void StartSweep();
    }

    /// <summary>Commands of a DSP channel.</summary>
    public interface IDspExecute
    {
        /// <summary>Starts a function.</summary>
        DspConst.STATUS_TYPE Start(DspConst.START_FUNCTION function);
        /// <summary>Stops a function.</summary>
        DspConst.STATUS_TYPE Stop(DspConst.STOP_FUNCTION function);
        /// <summary>Stops a function, waiting at most the given time for it.</summary>
        DspConst.STATUS_TYPE Stop(DspConst.STOP_FUNCTION function, int waitTime);
        /// <summary>Starts repeated sweeping.</summary>
        DspConst.STATUS_TYPE StartRepeatSweep(DspConst.START_FUNCTION function);
        /// <summary>Holds the sweep.</summary>
        DspConst.STATUS_TYPE Hold(DspConst.HOLD_FUNCTION function);
        /// <summary>Releases the hold.</summary>
        DspConst.STATUS_TYPE UnHold(DspConst.UNHOLD_FUNCTION function);
        /// <summary>Triggers one sweep.</summary>
        DspConst.STATUS_TYPE Trigger();
        /// <summary>Starts a hardware cal stamped with the given time.</summary>
        DspConst.STATUS_TYPE StartHardwareCal(DspConst.START_FUNCTION function, DspConst.TIME_STAMP_STRUCT timeStamp);
        /// <summary>Starts a function with a sub-function.</summary>
        DspConst.STATUS_TYPE StartGeneric<T, S>(T function, S subFunction);
        /// <summary>Starts a function with a sub-function and a value.</summary>
        DspConst.STATUS_TYPE StartGeneric<T, S>(T function, S subFunction, int value);
        /// <summary>Starts a function with a sub-function, stamped with the given time.</summary>
        DspConst.STATUS_TYPE StartGeneric<T, S>(T function, S subFunction, DspConst.TIME_STAMP_STRUCT timeStamp);
        /// <summary>Starts a 10 MHz reference cal at the given DAC number.</summary>
        DspConst.STATUS_TYPE StartTenMHz(DspConst.START_FUNCTION function, int dacNumber, DspConst.TIME_STAMP_STRUCT timeStamp);
        /// <summary>Starts a 100 MHz reference cal at the given DAC number.</summary>
        DspConst.STATUS_TYPE StartHundredMHz(DspConst.START_FUNCTION function, int dacNumber, DspConst.TIME_STAMP_STRUCT timeStamp);
        /// <summary>Keeps the 10 MHz reference DAC number.</summary>
        void Save10MHzDacNum(int dacNumber);
        /// <summary>Keeps the 100 MHz reference DAC number.</summary>
        void Save100MHzDacNum(int dacNumber);
        /// <summary>Loads a stored 10 MHz reference cal.</summary>
        void LoadedTenMHzCal(DspConst.HWC_10MHZ_CAL_COEFF cal);
        /// <summary>Loads a stored 100 MHz reference cal.</summary>
        void LoadedHundredMHzCal(DspConst.HWC_100MHZ_CAL_COEFF cal);
        /// <summary>Loads a stored pretune (source) cal.</summary>
        void LoadedPretuneCal(DspConst.PRETUNE_CAL_COEFFICIENTS cal);
        /// <summary>Loads a stored LO power cal of a band and module.</summary>
        void LoadedLOCal(DspConst.LO_CAL_STRUCT cal, DspConst.FREQ_TYPE freqType, DspConst.LO_CAL_MODULE_TYPE module);
        /// <summary>Loads a stored ALC cal of a port, band and module.</summary>
        void LoadedAlcCal(DspConst.ALC_CAL_COEFFICIENTS cal, DspConst.PORT_NUM_TYPE port, DspConst.FREQ_TYPE freqType, Enum module);
        /// <summary>Loads a stored ALC offset cal.</summary>
        void LoadedAlcOffsetCal(DspConst.ALC_OFFSET_CAL_COEFF cal);
    }

    /// <summary>Queries of a DSP channel.</summary>
    public interface IDspQuery
    {
        /// <summary>Time stamp of a hardware cal; returns a DSP_ERROR_CODE.</summary>
        uint GetCalStatus(ref DspConst.TIME_STAMP_STRUCT timeStamp, DspConst.DIF_QUERY_ID id);
        /// <summary>Time stamp of a hardware cal of a band.</summary>
        uint GetCalStatus(ref DspConst.TIME_STAMP_STRUCT timeStamp, DspConst.DIF_QUERY_ID id, DspConst.FREQ_TYPE freqType);
        /// <summary>Time stamp of a hardware cal of a band and module.</summary>
        uint GetCalStatus(ref DspConst.TIME_STAMP_STRUCT timeStamp, DspConst.DIF_QUERY_ID id, DspConst.FREQ_TYPE freqType, uint module);
        /// <summary>Time stamp of a hardware cal of a port and band.</summary>
        uint GetCalStatus(ref DspConst.TIME_STAMP_STRUCT timeStamp, DspConst.DIF_QUERY_ID id, Enum port, DspConst.FREQ_TYPE freqType);
        /// <summary>Time stamp of a hardware cal of a port, band and module.</summary>
        uint GetCalStatus(ref DspConst.TIME_STAMP_STRUCT timeStamp, DspConst.DIF_QUERY_ID id, Enum port, DspConst.FREQ_TYPE freqType, uint module);
        /// <summary>Instrument temperature in degrees C.</summary>
        float GetTemperatureSensor();
        /// <summary>Reads the stored ALC offset cal.</summary>
        void GetAlcOffsetCal(ref DspConst.ALC_OFFSET_CAL_COEFF cal);
        /// <summary>Reads the stored ALC cal of a port, band and module.</summary>
        void GetAlcCal(ref DspConst.ALC_CAL_COEFFICIENTS cal, DspConst.PORT_NUM_TYPE port, DspConst.FREQ_TYPE freqType, Enum module);
        /// <summary>Reads the stored analog input cal.</summary>
        void GetAnalogInCal(ref DspConst.ANALOG_IN_CAL_CONFIG cal);
        /// <summary>Reads the stored LO power cal of a band and module.</summary>
        void GetLOPowerCal(ref DspConst.LO_CAL_STRUCT cal, DspConst.FREQ_TYPE freqType, DspConst.LO_CAL_MODULE_TYPE module);
        /// <summary>Reads the stored source pretune cal.</summary>
        void GetPretuneCal(ref DspConst.PRETUNE_CAL_COEFFICIENTS cal);
        /// <summary>Reads the stored SQM power cal.</summary>
        void GetSQMPowerCal(ref DspConst.SQM_CAL_CONFIG cal);
        /// <summary>Reads the identity of an external source.</summary>
        DspConst.STATUS_TYPE GetExtSrcInfo(DspConst.EXTERNAL_SRCS source, ref DspConst.EXT_SOURCE_ID id);
        /// <summary>Reads the identity of an external multiport test set.</summary>
        DspConst.STATUS_TYPE GetMultiPortId(DspConst.MP_QUERY_TYPE type, ref DspConst.MP_ID id, ref int address);
        /// <summary>Reads from or writes to the GPIB pass-through bus.</summary>
        DspConst.STATUS_TYPE GetPassThroughMode(DspConst.PASS_THROUGH_ENUM request, ref DspConst.PASS_THROUGH_CONFIG config, uint size);
        /// <summary>Reads the type of the power meter attached to the DSP.</summary>
        DspConst.STATUS_TYPE GetPowerMeterType(ref DspConst.POWER_METER_TYPE type);
    }

    /// <summary>Configuration of a DSP channel.</summary>
    public interface IDspConfig
    {
        /// <summary>Sets the frequency list of the sweep.</summary>
        DspConst.STATUS_TYPE FrequencyList(DspConst.FREQ_LIST list);
        /// <summary>Sets the general channel configuration.</summary>
        DspConst.STATUS_TYPE GenChannelConfig(DspConst.GEN_CHANNEL_CONFIG config);
        /// <summary>Sets the active channels.</summary>
        DspConst.STATUS_TYPE ActiveChannel(DspConst.ACTIVE_CHANNEL_CONFIG config);
        /// <summary>Sets the system hardware configuration.</summary>
        DspConst.STATUS_TYPE SystemHardware(DspConst.HW_CONFIG config);
        /// <summary>Sets the system measurement configuration.</summary>
        DspConst.STATUS_TYPE SystemMeasurement(DspConst.SYSTEM_MEAS_CONFIG config);
        /// <summary>Sets the channel measurement.</summary>
        DspConst.STATUS_TYPE ChannelMeasurement(DspConst.MEAS_CONFIG config);
        /// <summary>Sets the measurement translation table.</summary>
        DspConst.STATUS_TYPE ChannelMeasureTranslation(DspConst.MEAS_TRANSLATION_TABLE table);
        /// <summary>Sets the segmented sweep.</summary>
        DspConst.STATUS_TYPE ChannelSegSweepConfig(DspConst.SEGMENT_SWEEP_CONFIG config);
        /// <summary>Starts collecting receiver cal data.</summary>
        DspConst.STATUS_TYPE Collect_QData(DspConst.QDATA_CAL_CONFIG config);
        /// <summary>Sets the external analog output.</summary>
        DspConst.STATUS_TYPE ExtAnalogOutInputConfig(DspConst.EXT_ANALOG_OUT_INPUT_CONFIG config);
        /// <summary>Sets the frequency index of the sweep.</summary>
        DspConst.STATUS_TYPE FrequencyIndex(DspConst.FREQ_INDEX index);
        /// <summary>Sets the IF gain ranging.</summary>
        DspConst.STATUS_TYPE GainRanging(DspConst.IF_GR_CONFIG config);
        /// <summary>Sets the IF normalization.</summary>
        DspConst.STATUS_TYPE SetIfNormalize(DspConst.IF_GR_CONFIG config);
        /// <summary>Sets the power index of a port.</summary>
        DspConst.STATUS_TYPE PowerIndex(DspConst.POWER_INDEX index, DspConst.PORT_NUM_TYPE port);
        /// <summary>Sends the instrument serial number.</summary>
        DspConst.STATUS_TYPE SendSerialNumber(uint serialNumber);
        /// <summary>Writes a firmware file.</summary>
        DspConst.STATUS_TYPE UpdateFirmware(string path, uint firmwareType);
        /// <summary>Writes firmware files.</summary>
        DspConst.STATUS_TYPE UpdateFirmware(List<string> paths, uint firmwareType);
    }
}
