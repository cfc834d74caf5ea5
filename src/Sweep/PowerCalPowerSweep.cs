using System.Collections.Generic;
using ObneTec;
using Mobius_USB_Interface;
using static Mobius_USB_Interface.HardwareConfiguration;

namespace VallaLio.Impl.Sweep
{
    /// <summary>
    /// Linearity power calibration: measures the port power at each step of a CW power sweep and
    /// stores the offset from the target power of that step.
    /// </summary>
    internal class PowerCalPowerSweep : PowerMeterCalibration
    {
        #region Data

        private readonly List<FREQ_POWER_POWEROFFSET> cwFrequencyPowerOffsetList = new List<FREQ_POWER_POWEROFFSET>();

        #endregion

        #region Constructors

        /// <summary>Creates an empty calibration, used to hold loaded offsets.</summary>
        public PowerCalPowerSweep()
        {
        }

        /// <summary>Creates a calibration that measures with the given meter within the given power range.</summary>
        public PowerCalPowerSweep(IPowerMeterControl powerMeter, ITimeStamp timeStamp, MTEnum.PortNumberEnum portNumber, float minimumPower, float maximumPower,
            List<POWER_DAC> alcPowerDacList, List<FREQ_POWER_POWEROFFSET> alcFrequencyPowerOffsetList)
            : base(powerMeter, timeStamp, portNumber, minimumPower, maximumPower)
        {
        }

        #endregion

        #region Properties

        /// <summary>Gets or sets the first target power in dBm.</summary>
        public float TargetStartPower { get; set; }

        /// <summary>Gets or sets the last target power in dBm.</summary>
        public float TargetStopPower { get; set; }

        /// <summary>Gets or sets the first source power in dBm.</summary>
        public float StartPower { get; set; }

        /// <summary>Gets or sets the last source power in dBm.</summary>
        public float StopPower { get; set; }

        /// <summary>Gets or sets the CW frequency in Hz.</summary>
        public double CWFrequency { get; set; }

        /// <summary>Gets or sets the number of power steps.</summary>
        public int NumberOfPowerPoints { get; set; }

        /// <summary>Gets or sets the source attenuation in dB.</summary>
        public float SourceAttenuation { get; set; }

        /// <summary>Gets or sets the number of frequency points.</summary>
        public uint NumberOfPoints { get; set; }

        /// <summary>Gets or sets the power offset of the port in dB.</summary>
        public float PowerOffset { get; set; }

        /// <summary>Gets or sets the source power of each step.</summary>
        public List<float> SrcPowerList { get; set; }

        /// <summary>Gets or sets the target power of each step.</summary>
        public List<float> TargetPowerList { get; set; }

        /// <summary>Gets or sets the ALC bands of the instrument.</summary>
        public List<FREQ_BANDS> ALCBandList { get; set; }

        /// <summary>Gets or sets which internal sources are active.</summary>
        public InternalSourceStatus InternalSourceStatus { get; set; }

        /// <summary>Gets or sets the multiple-source frequency equations.</summary>
        public MultipleSourceEquationData MultipleSourceEquationData { get; set; }

        /// <summary>Gets the measured offsets, one per power step.</summary>
        public List<FREQ_POWER_POWEROFFSET> CWFrequencyPowerOffsetList
        {
            get { return cwFrequencyPowerOffsetList; }
        }

        /// <summary>Gets the number of power steps to measure.</summary>
        protected override int PointCount
        {
            get { return TargetPowerList == null ? 0 : System.Math.Min(NumberOfPowerPoints, TargetPowerList.Count); }
        }

        #endregion

        #region Methods

        /// <summary>Loads the offsets of a saved power cal file; false when it cannot be read.</summary>
        public bool LoadPowerCalFrequencyOffsetData(string fileName)
        {
            return LoadOffsets(fileName, cwFrequencyPowerOffsetList);
        }

        /// <summary>Every step is measured at the CW frequency.</summary>
        protected override double PointFrequency(int index)
        {
            return CWFrequency;
        }

        /// <summary>Clears the offsets of an earlier run.</summary>
        protected override void Clear()
        {
            cwFrequencyPowerOffsetList.Clear();
        }

        /// <summary>Stores the offset of the step's target power from the power measured.</summary>
        protected override void Store(int index, double frequency, float measured)
        {
            FREQ_POWER_POWEROFFSET offset = new FREQ_POWER_POWEROFFSET();
            offset.port = PortIndex;
            offset.band = BandOf(frequency, ALCBandList);
            offset.frequency = frequency;
            offset.powerOffset = TargetPowerList[index] - measured;
            cwFrequencyPowerOffsetList.Add(offset);
        }

        #endregion
    }
}
