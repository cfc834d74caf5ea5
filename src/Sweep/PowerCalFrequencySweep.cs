using System.Collections.Generic;
using ObneTec;
using Mobius_USB_Interface;
using static Mobius_USB_Interface.HardwareConfiguration;

namespace VallaLio.Impl.Sweep
{
    /// <summary>
    /// Flatness power calibration: measures the port power at each frequency of the sweep and
    /// stores the offset from the target power.
    /// </summary>
    internal class PowerCalFrequencySweep : PowerMeterCalibration
    {
        #region Data

        private readonly List<FREQ_POWER_POWEROFFSET> alcOffsets;
        private readonly List<FREQ_POWER_POWEROFFSET> frequencyPowerOffsetList = new List<FREQ_POWER_POWEROFFSET>();
        private readonly List<SegmentConfigInfo> segmentedFrequencyPowerList = new List<SegmentConfigInfo>();

        #endregion

        #region Constructors

        /// <summary>Creates an empty calibration, used to hold loaded offsets.</summary>
        public PowerCalFrequencySweep()
        {
        }

        /// <summary>Creates a calibration that measures with the given meter; the ALC cal offsets give the bands.</summary>
        public PowerCalFrequencySweep(IPowerMeterControl powerMeter, ITimeStamp timeStamp, MTEnum.PortNumberEnum portNumber, float minimumPower,
            List<POWER_DAC> alcPowerDacList, List<FREQ_POWER_POWEROFFSET> alcFrequencyPowerOffsetList)
            : base(powerMeter, timeStamp, portNumber, minimumPower, float.MaxValue)
        {
            alcOffsets = alcFrequencyPowerOffsetList;
        }

        #endregion

        #region Properties

        /// <summary>Gets or sets the sweep frequencies in Hz, followed by an end marker.</summary>
        public double[] FrequencyList { get; set; }

        /// <summary>Gets or sets whether the sweep is segmented.</summary>
        public SweepType SweepType { get; set; }

        /// <summary>Gets the points of a segmented sweep.</summary>
        public List<SegmentConfigInfo> SegmentedFrequencyPowerList
        {
            get { return segmentedFrequencyPowerList; }
        }

        /// <summary>Gets or sets the power wanted at the port in dBm.</summary>
        public float TargetPower { get; set; }

        /// <summary>Gets or sets the source power setting in dBm.</summary>
        public float SourcePower { get; set; }

        /// <summary>Gets or sets the source attenuation in dB.</summary>
        public float SourceAttenuation { get; set; }

        /// <summary>Gets or sets the number of sweep points.</summary>
        public uint NumberOfPoints { get; set; }

        /// <summary>Gets or sets the ALC bands of the instrument.</summary>
        public List<FREQ_BANDS> ALCBandList { get; set; }

        /// <summary>Gets or sets which internal sources are active.</summary>
        public InternalSourceStatus InternalSourceStatus { get; set; }

        /// <summary>Gets or sets the multiple-source frequency equations.</summary>
        public MultipleSourceEquationData MultipleSourceEquationData { get; set; }

        /// <summary>Gets the measured offsets, one per frequency.</summary>
        public List<FREQ_POWER_POWEROFFSET> FrequencyPowerOffsetList
        {
            get { return frequencyPowerOffsetList; }
        }

        /// <summary>Gets the number of points to measure.</summary>
        protected override int PointCount
        {
            get { return SweepType == SweepType.SegmentedCalibration ? segmentedFrequencyPowerList.Count : (int)NumberOfPoints; }
        }

        #endregion

        #region Methods

        /// <summary>Loads the offsets of a saved power cal file; false when it cannot be read.</summary>
        public bool LoadPowerCalFrequencyOffsetData(string fileName)
        {
            return LoadOffsets(fileName, frequencyPowerOffsetList);
        }

        /// <summary>Frequency in Hz of point index.</summary>
        protected override double PointFrequency(int index)
        {
            return SweepType == SweepType.SegmentedCalibration ? segmentedFrequencyPowerList[index].m_dFrequency : FrequencyList[index];
        }

        /// <summary>Clears the offsets of an earlier run.</summary>
        protected override void Clear()
        {
            frequencyPowerOffsetList.Clear();
        }

        /// <summary>Stores the offset of the target power from the power measured.</summary>
        protected override void Store(int index, double frequency, float measured)
        {
            FREQ_POWER_POWEROFFSET offset = new FREQ_POWER_POWEROFFSET();
            offset.port = PortIndex;
            offset.band = ALCBandList != null ? BandOf(frequency, ALCBandList) : AlcBand(frequency);
            offset.frequency = frequency;
            offset.powerOffset = TargetPower - measured;
            frequencyPowerOffsetList.Add(offset);
        }

        private int AlcBand(double frequency)
        {
            int band = 0;
            if (alcOffsets != null)
            {
                foreach (FREQ_POWER_POWEROFFSET entry in alcOffsets)
                {
                    if (entry.port == PortIndex && entry.frequency <= frequency)
                    {
                        band = entry.band;
                    }
                }
            }
            return band;
        }

        #endregion
    }
}
