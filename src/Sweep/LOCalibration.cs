using System.Collections.Generic;
using ObneTec;
using AC_ManagedDspTypes;
using static Mobius_USB_Interface.HardwareConfiguration;

namespace VallaLio.Impl.Sweep
{
    /// <summary>
    /// LO power calibration: measures the LO power at the upper frequency of each ALC band, at the
    /// DAC value the processor's LO table holds for it (the band's top DAC when none).
    /// </summary>
    internal class LOCalibration : PowerMeterCalibration
    {
        #region Data

        private readonly List<FREQ_DAC> frequencyDacList = new List<FREQ_DAC>();
        private readonly List<FREQ_DAC> table;
        private readonly List<FREQ_BANDS> bands;

        #endregion

        #region Constructors

        /// <summary>Creates a calibration that measures with the given meter at the frequencies of bands, reading DAC values from table.</summary>
        public LOCalibration(IPowerMeterControl powerMeter, ITimeStamp timeStamp, MTEnum.PortNumberEnum portNumber, float minimumPower, float maximumPower,
            List<FREQ_DAC> table, List<FREQ_BANDS> bands)
            : base(powerMeter, timeStamp, portNumber, minimumPower, maximumPower)
        {
            this.table = table;
            this.bands = bands;
        }

        #endregion

        #region Properties

        /// <summary>Gets or sets the channel calibrated.</summary>
        public DspConst.ALC_CHANNEL_TYPE LOCalChannel { get; set; }

        /// <summary>Gets or sets the serial number of the instrument.</summary>
        public string SerialNumber { get; set; }

        /// <summary>Gets or sets the bus address of the power meter.</summary>
        public int PowerMeterAddress { get; set; }

        /// <summary>Gets the measured LO frequency/DAC table.</summary>
        public List<FREQ_DAC> FrequencyDacList
        {
            get { return frequencyDacList; }
        }

        /// <summary>Gets the time and temperature of the last run.</summary>
        public TIME_TEMP_INFO LoTimeTempInfo { get; private set; }

        /// <summary>Gets the number of bands to measure.</summary>
        protected override int PointCount
        {
            get { return bands == null ? 0 : bands.Count; }
        }

        #endregion

        #region Methods

        /// <summary>Upper frequency of band index in Hz.</summary>
        protected override double PointFrequency(int index)
        {
            return bands[index].Frequency;
        }

        /// <summary>Clears the results of an earlier run and stamps this one.</summary>
        protected override void Clear()
        {
            frequencyDacList.Clear();
            LoTimeTempInfo = TimeTemperature();
        }

        /// <summary>Stores the power measured at the band's DAC value.</summary>
        protected override void Store(int index, double frequency, float measured)
        {
            FREQ_DAC entry = new FREQ_DAC();
            entry.Frequency = frequency;
            entry.Dac = bands[index].AlcDacLimit.Max;
            foreach (FREQ_DAC previous in table)
            {
                if (previous.Frequency == frequency)
                {
                    entry.Dac = previous.Dac;
                }
            }
            entry.Power = measured;
            frequencyDacList.Add(entry);
        }

        #endregion
    }
}
