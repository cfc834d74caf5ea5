// Stand-in for the instrument's hardware access module (AC_Ham, AC_IntCommonInterfaces): a plain simulated two-port device.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using AC_IntCommonInterfaces;
using AC_ManagedDspTypes;

namespace AC_Ham
{
    /// <summary>Raw trace data block raised by the board.</summary>
    public class TraceDataEventArgs : EventArgs
    {
        /// <summary>Channel the data belongs to.</summary>
        public DspConst.CHANNEL_TYPE channelIndex;
        /// <summary>PCMSG_HEADER, TRACE_HEAD and the points' receiver data.</summary>
        public byte[] byteData;
    }

    /// <summary>Raw info display message raised by the board.</summary>
    public class DspInfoEventArgs : EventArgs
    {
        /// <summary>PCMSG_HEADER and payload.</summary>
        public byte[] byteData;
    }

    /// <summary>Board interface of the DSP.</summary>
    public interface IDif
    {
        /// <summary>Raised with a TraceDataEventArgs for each block of trace data.</summary>
        event EventHandler OnRawTraceData;
        /// <summary>Raised with a DspInfoEventArgs for each info display message.</summary>
        event EventHandler OnRawInfoDisplayData;
        /// <summary>Opens the device with the given index.</summary>
        bool SetDeviceIdx(uint deviceIdx, bool useFakeMeasData);
        /// <summary>Starts sweeping.</summary>
        void Start();
        /// <summary>Stops sweeping.</summary>
        void Stop();
        /// <summary>Forward receiver data supplied by the caller.</summary>
        void InputFowardData(float[] a1, float[] b1, float[] b2, int numPoints);
        /// <summary>Reverse receiver data supplied by the caller.</summary>
        void InputReverseData(float[] a2, float[] b1, float[] b2, int numPoints);
        /// <summary>The USB data interface of the device.</summary>
        Mobius_USB_Interface.IMobius GetDataFilter();
    }

    /// <summary>System channel of the DSP (troubleshooting access).</summary>
    public interface IDspSystemChannel
    {
        /// <summary>Troubleshooting queries.</summary>
        ITbsQuery TbsQuery { get; }
        /// <summary>Troubleshooting configuration.</summary>
        ITbsConfig TbsConfig { get; }
    }

    /// <summary>Troubleshooting queries.</summary>
    public interface ITbsQuery
    {
        /// <summary>Reads a band switch value.</summary>
        int GetRfBandSwitchValue(double frequency, DspConst.RF_BANDSWITCH_TYPE type);
        /// <summary>Reads a latch.</summary>
        uint ReadLatchValue(DspConst.TBS_READ_LATCH_ADDR_TYPE address);
    }

    /// <summary>Troubleshooting configuration.</summary>
    public interface ITbsConfig
    {
        /// <summary>Writes a frequency table entry.</summary>
        DspConst.STATUS_TYPE FrequencyTable(DspConst.TBS_FREQ_TABLE table, int index);
        /// <summary>Writes a latch.</summary>
        DspConst.STATUS_TYPE WriteLatch(DspConst.TBS_WRITE_LATCH_ADDR_TYPE address, uint value);
    }

    /// <summary>Creates the board objects of one instrument model.</summary>
    public class CHamClassFactory
    {
        private readonly SimulatedDevice device;

        internal CHamClassFactory(bool krakatoa)
        {
            device = new SimulatedDevice(krakatoa);
        }

        /// <summary>The board interface.</summary>
        public IDif GetDifClass()
        {
            return device;
        }

        /// <summary>The DSP channels.</summary>
        public IDspChannelCollection GetDspChannelCollection()
        {
            return device;
        }

        /// <summary>The DSP system channel.</summary>
        public IDspSystemChannel GetDspSystemChannel()
        {
            return device;
        }

        /// <summary>Opens the message driver.</summary>
        public void GetMsgDriverInterface()
        {
            device.Open();
        }

        /// <summary>Initializes the board after the handlers are attached.</summary>
        public void InitializeCDifBoardDiffClass()
        {
            device.Open();
        }

        /// <summary>False: this is hardware, not the HAM's simulation.</summary>
        public bool IsSimulationMode()
        {
            return false;
        }

        /// <summary>False: data comes from the device.</summary>
        public bool IsFakeMeasData()
        {
            return false;
        }

        /// <summary>False: phase lock is checked.</summary>
        public bool IsBypassPhaseLckCheck()
        {
            return false;
        }

        /// <summary>Stops the device and releases it.</summary>
        public void Cleanup()
        {
            device.Stop();
        }
    }

    /// <summary>Factory of the Vesuvius model.</summary>
    public class HamClassFactoryVesuvius : CHamClassFactory
    {
        /// <summary>Creates the factory with its device.</summary>
        public HamClassFactoryVesuvius() : base(false)
        {
        }
    }

    /// <summary>Factory of the Krakatoa model.</summary>
    public class HamClassFactoryKrakatoa : CHamClassFactory
    {
        /// <summary>Creates the factory with its device.</summary>
        public HamClassFactoryKrakatoa() : base(true)
        {
        }
    }
}
