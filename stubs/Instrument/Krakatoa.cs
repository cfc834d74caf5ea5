// Stand-in for the instrument's model-specific DSP channel classes (Mobius_USB_Interface_Krakatoa, Mobius_USB_Interface_Vesuvius).
using System;
using System.Collections.Generic;
using AC_Ham;
using AC_IntCommonInterfaces;
using AC_ManagedDspTypes;
using Mobius_USB_Interface;
using static Mobius_USB_Interface.HardwareConfiguration;

namespace Mobius_USB_Interface_Krakatoa
{
    /// <summary>Channel configuration of the Krakatoa model.</summary>
    public class DspConfig : ChannelConfig
    {
        private readonly bool[] alcAvailable = new bool[2];
        private bool loAvailable;
        private DspConst.SEGMENT_SWEEP_CONFIG segmentedSweep;
        private DspConst.MEAS_CONFIGURATION measurement;
        private DspConst.DATA_POINT_ATTRIBUTES dataPoints;

        /// <summary>Time and temperature of the LO cal.</summary>
        public TIME_TEMP_INFO LoTimeTempInfo;

        internal DspConfig(SimulatedDevice device) : base(device)
        {
            AlcTimeTempInfo = new TIME_TEMP_INFO[2];
            LOFreqAndDACTable = new List<FREQ_DAC>();
            AlcBandList = new List<FREQ_BANDS>();
            ALCCalPowerDacList = new List<POWER_DAC>();
            ALCCalFrequencyPowerOffsetList = new List<FREQ_POWER_POWEROFFSET>();
            FrequencySweepPowerCalCoeffients = new Dictionary<int, object>();
            PowerSweepPowerCalCoeffients = new Dictionary<int, object>();
        }

        #region Cal tables
        /// <summary>Time and temperature of the ALC cal of each port.</summary>
        public TIME_TEMP_INFO[] AlcTimeTempInfo { get; set; }

        /// <summary>LO cal points.</summary>
        public List<FREQ_DAC> LOFreqAndDACTable { get; private set; }

        /// <summary>ALC bands.</summary>
        public List<FREQ_BANDS> AlcBandList { get; private set; }

        /// <summary>ALC cal power and DAC points.</summary>
        public List<POWER_DAC> ALCCalPowerDacList { get; private set; }

        /// <summary>ALC cal power offsets.</summary>
        public List<FREQ_POWER_POWEROFFSET> ALCCalFrequencyPowerOffsetList { get; private set; }

        /// <summary>Frequency-sweep power cal coefficients by port.</summary>
        public Dictionary<int, object> FrequencySweepPowerCalCoeffients { get; private set; }

        /// <summary>Power-sweep power cal coefficients by port.</summary>
        public Dictionary<int, object> PowerSweepPowerCalCoeffients { get; private set; }

        /// <summary>Version of the ALC cal.</summary>
        public uint ALCCalVersion
        {
            get { return Device.Mobius.AlcCalVersion; }
            set { Device.Mobius.AlcCalVersion = value; }
        }

        /// <summary>Version of the LO cal.</summary>
        public uint LOCalVersion { get; set; }

        /// <summary>Reads whether a port has an ALC cal.</summary>
        public void GetALCAvailable(int port, ref bool available)
        {
            available = alcAvailable[port];
        }

        /// <summary>Sets whether a port has an ALC cal.</summary>
        public void SetALCAvailable(int port, bool available)
        {
            alcAvailable[port] = available;
        }

        /// <summary>Sets whether an LO cal is present.</summary>
        public void SetLOAvailable(bool available)
        {
            loAvailable = available;
        }

        /// <summary>Writes the ALC cal of a port to the instrument.</summary>
        public void CompileALCCalibrationInformation(int port)
        {
            alcAvailable[port] = ALCCalPowerDacList.Exists(p => p.port == port);
            Device.KeepAlcCal(port, ALCCalPowerDacList.FindAll(p => p.port == port), ALCCalFrequencyPowerOffsetList.FindAll(p => p.port == port));
        }

        /// <summary>Writes the LO cal to the instrument.</summary>
        public void CompileLOCalibrationInformation()
        {
            loAvailable = LOFreqAndDACTable.Count > 0;
        }

        /// <summary>Reads the ALC cal from the instrument.</summary>
        public void ReceiveALCCalibrationInformationFromNIOS()
        {
            for (int port = 0; port < alcAvailable.Length; port++)
            {
                CompileALCCalibrationInformation(port);
            }
        }

        /// <summary>Reads the LO cal from the instrument.</summary>
        public void ReceiveLOInformationFromNIOS()
        {
            CompileLOCalibrationInformation();
        }

        /// <summary>Loads the stored power cal data.</summary>
        public void LoadPowerCalData()
        {
        }
        #endregion

        #region Sweep
        /// <summary>Segmented sweep sent with the next frequency list.</summary>
        public DspConst.SEGMENT_SWEEP_CONFIG SegmentedSweepConfiguration
        {
            get { return segmentedSweep; }
            set { segmentedSweep = value; }
        }

        /// <summary>Takes the measurement configuration the caller has filled in.</summary>
        public void MeasurementConfigurationInfo(ref DspConst.MEAS_CONFIGURATION config)
        {
            measurement = config;
        }

        /// <summary>Takes the data point attributes the caller has filled in.</summary>
        public void DataPointAttributeInfo(DspConst.SWEEP_TYPE sweepType, ref DspConst.DATA_POINT_ATTRIBUTES attributes)
        {
            dataPoints = attributes;
        }

        /// <summary>Sets the frequency list with the measurement settings.</summary>
        public DspConst.STATUS_TYPE FrequencyList(DspConst.FREQ_LIST list, DspConst.MEAS_CONFIGURATION config, DspConst.DATA_POINT_ATTRIBUTES attributes, bool send, bool[] flatnessCalOn, bool fixedGainMode, long dacValue, InternalSourceStatus sourceStatus, MultipleSourceEquationData equations)
        {
            measurement = config;
            dataPoints = attributes;
            MeasuremtDirection direction = (MeasuremtDirection)config.Measuremt_Direction;
            Device.SetDirection(direction != MeasuremtDirection.REV, direction != MeasuremtDirection.FWD);
            return FrequencyList(list);
        }

        /// <summary>Sets the power lists of the ports with the measurement settings.</summary>
        public DspConst.STATUS_TYPE PowerList(DspConst.POWER_LIST[] lists, int seekId, DspConst.MEAS_CONFIGURATION config, DspConst.DATA_POINT_ATTRIBUTES attributes, bool send, bool[] linearCalOn, bool fixedGainMode, long dacValue, InternalSourceStatus sourceStatus, MultipleSourceEquationData equations)
        {
            measurement = config;
            dataPoints = attributes;
            return DspConst.STATUS_TYPE.OK;
        }
        #endregion
    }

    /// <summary>Channel commands of the Krakatoa model.</summary>
    public class DspExec : ChannelExecute
    {
        internal DspExec(SimulatedDevice device) : base(device)
        {
        }

        /// <summary>Raised when an IF cal has finished.</summary>
        public event EventHandler<ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>> IFCalStatusEvent;

        internal override void OnCalFinished(DspConst.START_FUNCTION function, ObneTec.MTEnum.CalStatus status)
        {
            EventHandler<ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>> handler = IFCalStatusEvent;
            bool ifCal = function == DspConst.START_FUNCTION.USERTRG_IF_CAL || function == DspConst.START_FUNCTION.AUTO_IF_FILTER_CAL || function == DspConst.START_FUNCTION.AUTOIF_CAL;
            if (ifCal && handler != null)
            {
                handler(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>(status));
            }
        }
    }
}

namespace Mobius_USB_Interface_Vesuvius
{
    /// <summary>Channel configuration of the Vesuvius model.</summary>
    public class DspConfig : ChannelConfig
    {
        internal DspConfig(SimulatedDevice device) : base(device)
        {
        }
    }
}
