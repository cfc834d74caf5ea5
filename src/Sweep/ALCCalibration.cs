using System.Collections.Generic;
using ObneTec;
using AC_ManagedDspTypes;
using static Mobius_USB_Interface.HardwareConfiguration;

namespace VallaLio.Impl.Sweep
{
    /// <summary>
    /// ALC power calibration: steps the level DAC across the power range, measures the port power
    /// at each step and stores the power per DAC value and the offset from the level asked for.
    /// </summary>
    internal class ALCCalibration : PowerMeterCalibration
    {
        #region Data

        private readonly float minimumPower;
        private readonly float maximumPower;
        private readonly List<FREQ_POWER_POWEROFFSET> frequencyPowerOffsetList = new List<FREQ_POWER_POWEROFFSET>();
        private readonly List<POWER_DAC> powerDacList = new List<POWER_DAC>();
        private readonly List<FREQ_BANDS> alcBandList = new List<FREQ_BANDS>();
        private readonly TIME_TEMP_INFO[] alcTimeTempInfo = new TIME_TEMP_INFO[2];

        #endregion

        #region Constructors

        /// <summary>Creates a calibration that measures with the given meter over the given power range, one DAC step per dB.</summary>
        public ALCCalibration(IPowerMeterControl powerMeter, ITimeStamp timeStamp, MTEnum.PortNumberEnum portNumber, float minimumPower, float maximumPower)
            : base(powerMeter, timeStamp, portNumber, minimumPower - 1f, maximumPower + 1f)
        {
            this.minimumPower = minimumPower;
            this.maximumPower = maximumPower;
        }

        #endregion

        #region Properties

        /// <summary>Gets or sets the ALC channel calibrated.</summary>
        public DspConst.ALC_CHANNEL_TYPE ALCCalChannel { get; set; }

        /// <summary>Gets or sets the serial number of the instrument.</summary>
        public string SerialNumber { get; set; }

        /// <summary>Gets or sets the bus address of the power meter.</summary>
        public int PowerMeterAddress { get; set; }

        /// <summary>Gets the offset from the level asked for at each DAC step.</summary>
        public List<FREQ_POWER_POWEROFFSET> FrequencyPowerOffsetList
        {
            get { return frequencyPowerOffsetList; }
        }

        /// <summary>Gets the power measured at each DAC step.</summary>
        public List<POWER_DAC> PowerDacList
        {
            get { return powerDacList; }
        }

        /// <summary>Gets the ALC band calibrated, with the DAC range used.</summary>
        public List<FREQ_BANDS> AlcBandList
        {
            get { return alcBandList; }
        }

        /// <summary>Gets the time and temperature of the cal, per port.</summary>
        public TIME_TEMP_INFO[] AlcTimeTempInfo
        {
            get { return alcTimeTempInfo; }
        }

        /// <summary>Gets the number of DAC steps.</summary>
        protected override int PointCount
        {
            get { return (int)(maximumPower - minimumPower) + 1; }
        }

        #endregion

        #region Methods

        /// <summary>The meter keeps its own frequency setting.</summary>
        protected override double PointFrequency(int index)
        {
            return 0.0;
        }

        /// <summary>Clears the results of an earlier run and stamps this one.</summary>
        protected override void Clear()
        {
            frequencyPowerOffsetList.Clear();
            powerDacList.Clear();
            alcBandList.Clear();
            alcTimeTempInfo[PortIndex] = TimeTemperature();
        }

        /// <summary>Stores the power measured at DAC step index and its offset from the level asked for.</summary>
        protected override void Store(int index, double frequency, float measured)
        {
            POWER_DAC powerDac = new POWER_DAC();
            powerDac.port = PortIndex;
            powerDac.power = measured;
            powerDac.dac = index;
            powerDacList.Add(powerDac);

            FREQ_POWER_POWEROFFSET offset = new FREQ_POWER_POWEROFFSET();
            offset.port = PortIndex;
            offset.frequency = frequency;
            offset.powerOffset = minimumPower + index - measured;
            frequencyPowerOffsetList.Add(offset);

            if (index == PointCount - 1)
            {
                FREQ_BANDS band = new FREQ_BANDS();
                band.ALCMode = AlcMode.CLOSED_LOOP;
                band.AlcDacLimit.Min = 0;
                band.AlcDacLimit.Max = index;
                alcBandList.Add(band);
            }
        }

        #endregion
    }
}
