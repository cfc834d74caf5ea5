using System;


using ObneTec;
using RalleRa;
using static AC_ManagedDspTypes.DspConst;
using ObneTec.MTEnum;

namespace VallaLio.Impl
{
    /// <summary>
    /// Class represents all the calibration associated with an ALC port.
    /// </summary>
    class AlcPort : IAlcPort
    {
        /// <summary>
        /// A new port starts with the low band selected for cal. The high band reads power meter
        /// channel Sense1 and the low band reads Sense2.
        /// </summary>
        private LowHighCalBand bandPerform = LowHighCalBand.Low;

        /// <summary>
        /// Event raised when there is some change in the band type selection.
        /// </summary>
        public event EventHandler<OneParamEventArg<LowHighCalBand>> BandPerformEvent;
        public event EventHandler<OneParamEventArg<PowerMeterChannel>> HighBandPowerMeterChangeEvent;
        public event EventHandler<OneParamEventArg<PowerMeterChannel>> LowBandPowerMeterChangeEvent;
        
        private PortNumberEnum portNum;
        private IHardwareCalStatus highBandCalInfo;
        private IHardwareCalStatus lowBandCalInfo;
        private PowerMeterChannel highBandPowerMeterChannel = PowerMeterChannel.Sense1;
        private PowerMeterChannel lowBandPowerMeterChannel = PowerMeterChannel.Sense2;
        private ALC_CAL_COEFFICIENTS highBandSavedCal;
        private ALC_CAL_COEFFICIENTS highBandLoadedCal;
        private ALC_CAL_COEFFICIENTS lowBandSavedCal;
        private ALC_CAL_COEFFICIENTS lowBandLoadedCal;
        private bool highBandLoadedCalRead;
        private bool lowBandLoadedCalRead;
 
        /// <summary>
        /// construtor
        /// </summary>
        public AlcPort(PortNumberEnum portNum)
        {
            this.portNum = portNum;
            // Each band gets its own status object. AssignBandStatus casts these to
            // HardwareCalStatus, so any replacement assigned through the internal setters must be
            // that type too.
            HighBandCalInfo = new HardwareCalStatus();

            LowBandCalInfo = new HardwareCalStatus();

        }

        /// <summary>
        /// Gets port number
        /// </summary>
        public PortNumberEnum PortNum
        {
            get { return portNum; }
        }

        /// <summary>
        /// Gets or sets high band loaded cal read.
        /// </summary>
        internal bool HighBandLoadedCalRead
        {
            set { highBandLoadedCalRead = value; }
            get { return highBandLoadedCalRead; }
        }

        /// <summary>
        /// Gets or sets low band loaded cal read.
        /// </summary>
        internal bool LowBandLoadedCalRead
        {
            get { return lowBandLoadedCalRead; }
            set { lowBandLoadedCalRead = value; }
        }

        /// <summary>
        /// Gets or sets low band loaded cal
        /// </summary>
        internal RalleRa.DspConst.ALC_CAL_COEFFICIENTS LowBandLoadedCal
        {
            get { return lowBandLoadedCal; }
            set {   lowBandLoadedCal = value;  }
        }

        /// <summary>
        /// Gets or sets low band saved cal
        /// </summary>
        internal RalleRa.DspConst.ALC_CAL_COEFFICIENTS LowBandSavedCal
        {
            get { return lowBandSavedCal; }
            set { lowBandSavedCal = value; }
        }

        /// <summary>
        /// Gets or sets high band loaded cal
        /// </summary>
        internal RalleRa.DspConst.ALC_CAL_COEFFICIENTS HighBandLoadedCal
        {
            get { return highBandLoadedCal; }
            set {
                highBandLoadedCal = value;               
            }
        }

        /// <summary>
        /// Gets or sets high band saved cal
        /// </summary>
        internal RalleRa.DspConst.ALC_CAL_COEFFICIENTS HighBandSavedCal
        {
            get { return highBandSavedCal; }
            set { highBandSavedCal = value; }
        }

        /// <summary>
        /// Gets high band cal table
        /// </summary>
        public IHardwareCalStatus HighBandCalInfo
        {
            get { return highBandCalInfo; }
            internal set { highBandCalInfo = value; }
        }

        /// <summary>
        /// Gets or sets the power channel for the high band which is to be used for performing cal.
        /// </summary>
        public PowerMeterChannel HighBandPowerMeterChannel
        {
            get { return highBandPowerMeterChannel; }
            set 
            {
                // The field is updated before the event is raised, so handlers see the new channel
                // both in the event argument and through the property. The event fires on every
                // set, even when the value is unchanged.
                highBandPowerMeterChannel = value;
                if (HighBandPowerMeterChangeEvent != null)
                {
                    HighBandPowerMeterChangeEvent(this, new OneParamEventArg<PowerMeterChannel>(highBandPowerMeterChannel));
                }
            }
        }

        /// <summary>
        /// gets low band cal table
        /// </summary>
        public IHardwareCalStatus LowBandCalInfo
        {
            get { return lowBandCalInfo; }
            internal set { lowBandCalInfo = value; }
        }

        /// <summary>
        /// Gets or sets the power channel for the low band which is to be used for performing cal.
        /// </summary>
        public PowerMeterChannel LowBandPowerMeterChannel
        {
            get { return lowBandPowerMeterChannel; }
            set 
            { 
                // Same order and firing rule as HighBandPowerMeterChannel.
                lowBandPowerMeterChannel = value;
                if (LowBandPowerMeterChangeEvent != null)
                {
                    LowBandPowerMeterChangeEvent(this, new OneParamEventArg<PowerMeterChannel>(lowBandPowerMeterChannel));
                }
            }
        }

        /// <summary>
        /// Gets or sets the band for which cal is to be performed.
        /// </summary>
        public LowHighCalBand BandPerform
        {
            get { return bandPerform; }
            internal set
            {
                // Same order and firing rule as the power meter channel setters: the field is
                // updated first, and the event fires on every set.
                bandPerform = value;
                if (BandPerformEvent != null)
                {
                    BandPerformEvent(this, new OneParamEventArg<LowHighCalBand>(bandPerform));
                }
            }
        }

        /// <summary>
        /// Assigns the status under the given band.
        /// </summary>
        /// <param name="exist">Will tell you whether the cal exists or not.</param>
        /// <param name="cStatus">status of the cal</param>
        /// <param name="band">which band to assign</param>
        public void AssignBandStatus(bool exist, CalStatus cStatus, LowHighCalBand band, ITimeStamp stamp)
        {
            // Any band other than High writes to the low-band status.
            HardwareCalStatus hardwareCalInfo = (HardwareCalStatus)LowBandCalInfo;
            if (band == LowHighCalBand.High)
            {
                hardwareCalInfo = (HardwareCalStatus)HighBandCalInfo;
            }

            // CalExist is written for every outcome, but status and timestamp are written only on
            // success. After a failed cal, they still show the last successful run. stamp is read
            // only on success, so it may be null for any other status.
            hardwareCalInfo.CalExist = exist;
            //  If we want this timestamp to be set in case of Cal Failure as well , we have to remove
            //  the below if-condition.
            if (cStatus == CalStatus.TaskCompletedSuccessfully)
            {
                hardwareCalInfo.LastCalPerformStatus = cStatus;
                // stamp.Date supplies the day of the month. Out-of-range fields, such as a month
                // of 13, make the DateTime constructor throw ArgumentOutOfRangeException. In that
                // case LastCalPerformStatus has already been updated but TimeStamp keeps its old
                // value.
                hardwareCalInfo.TimeStamp = new DateTime((int)stamp.Year, (int)stamp.Month,
                                      (int)stamp.Date, (int)stamp.Hour,
                                      (int)stamp.Minute, (int)stamp.Second);


            }            
        }

    }
}
