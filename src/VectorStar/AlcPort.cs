/*
 * Holds one port's ALC calibration state for the low and high bands. Each band has a status
 * object, a power meter channel (A for the low band and B for the high band by default), saved and
 * loaded coefficient sets, and a flag for whether loaded coefficients were read. The power meter
 * and band setters raise events with the new value, and AssignBandStatus updates the status of one
 * band.
 */
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;

using System;
using System.Runtime.CompilerServices;

using static AC_ManagedDspTypes.DspConst;

namespace VallaLio.Impl.VectorStar
{
    class AlcPort : IAlcPort
    {

        private PortNumberEnum portNum;
        private IHardwareCalStatus highBandCalInfo;
        private IHardwareCalStatus lowBandCalInfo;
        private PowerMeterChannel lowBandPowerMeterChannel = PowerMeterChannel.A;
        private PowerMeterChannel highBandPowerMeterChannel = PowerMeterChannel.B;
        private LowHighCalBand bandPerform;
        /// <summary>
        /// The read flags and the four coefficient sets are set and read only through the internal
        /// properties below.
        /// </summary>
        private Boolean highBandLoadedCalRead;
        private Boolean lowBandLoadedCalRead;
        ALC_CAL_COEFFICIENTS highBandSavedCal;
        ALC_CAL_COEFFICIENTS highBandLoadedCal;
        ALC_CAL_COEFFICIENTS lowBandSavedCal;
        ALC_CAL_COEFFICIENTS lowBandLoadedCal;

        public event EventHandler<OneParamEventArg<LowHighCalBand>> BandPerformEvent;
        public event EventHandler<OneParamEventArg<PowerMeterChannel>> HighBandPowerMeterChangeEvent;
        public event EventHandler<OneParamEventArg<PowerMeterChannel>> LowBandPowerMeterChangeEvent;


        public AlcPort(PortNumberEnum portNum)
        {
            this.portNum = portNum;
            // Both band statuses are created as HardwareCalStatus, the type that AssignBandStatus
            // casts them to.
            this.HighBandCalInfo = new HardwareCalStatus();
            this.LowBandCalInfo = new HardwareCalStatus();
        }

        #region IAlcCalPort Members


        public PortNumberEnum PortNum
        {
            get { return this.portNum; }
        }


        internal Boolean HighBandLoadedCalRead
        {
            get { return this.highBandLoadedCalRead; }
            set { this.highBandLoadedCalRead = value; }
        }

        internal Boolean LowBandLoadedCalRead
        {
            get { return this.lowBandLoadedCalRead; }
            set { this.lowBandLoadedCalRead = value; }
        }

        internal ALC_CAL_COEFFICIENTS LowBandLoadedCal
        {
            get { return this.lowBandLoadedCal; }
            set { this.lowBandLoadedCal = value; }
        }


        internal ALC_CAL_COEFFICIENTS LowBandSavedCal
        {
            get { return this.lowBandSavedCal; }
            set { this.lowBandSavedCal = value; }
        }

        internal ALC_CAL_COEFFICIENTS HighBandLoadedCal
        {
            get { return this.highBandLoadedCal; }
            set { this.highBandLoadedCal = value; }
        }

        internal ALC_CAL_COEFFICIENTS HighBandSavedCal
        {
            get { return this.highBandSavedCal; }
            set { this.highBandSavedCal = value; }
        }



        

        public IHardwareCalStatus HighBandCalInfo
        {
            get
            {
                return this.highBandCalInfo;
            }
            internal set
            {
                this.highBandCalInfo = value;
            }
        }

        public PowerMeterChannel HighBandPowerMeterChannel
        {
            get { return this.highBandPowerMeterChannel; }
            set 
            { 
                this.highBandPowerMeterChannel = value;
                // Raised on every set, even when the channel does not change.
                if (this.HighBandPowerMeterChangeEvent != null)
                {
                    this.HighBandPowerMeterChangeEvent(this, 
                        new OneParamEventArg<PowerMeterChannel>(this.highBandPowerMeterChannel));
                }
            }
        }

        public IHardwareCalStatus LowBandCalInfo
        {
            get
            {
                return this.lowBandCalInfo;
            }
            internal set
            {
                this.lowBandCalInfo = value;
            }
        }

        public PowerMeterChannel LowBandPowerMeterChannel
        {
            get { return this.lowBandPowerMeterChannel; }
            set 
            { 
                this.lowBandPowerMeterChannel = value;
                if (this.LowBandPowerMeterChangeEvent != null)
                {
                    this.LowBandPowerMeterChangeEvent(this, 
                        new OneParamEventArg<PowerMeterChannel>(this.lowBandPowerMeterChannel));
                }
            }
        }

        public LowHighCalBand BandPerform
        {
            get { return this.bandPerform; }
            // Setting this raises BandPerformEvent with the new band, including when it is
            // unchanged.
            internal set 
            { 
                this.bandPerform = value;
                if (this.BandPerformEvent != null)
                {
                    this.BandPerformEvent(this, new OneParamEventArg<LowHighCalBand>(bandPerform));
                }
            }
        }


        /// <summary>
        /// The low band is the default, and only HighBand selects the high band. CalExist is always
        /// updated, but the result and timestamp change only when the status is Passed; any other
        /// status leaves the previous LastCalPerformStatus and TimeStamp in place.
        /// </summary>
        public void AssignBandStatus(Boolean exist, CalStatus cStatus, LowHighCalBand band, ITimeStamp stamp)
        {            
            // The cast expects HardwareCalStatus; the internal setters could store another
            // implementation, which would throw InvalidCastException here.
            HardwareCalStatus temp = (HardwareCalStatus)(this.lowBandCalInfo);
            if (band == LowHighCalBand.HighBand)
            {
                temp = (HardwareCalStatus)(this.highBandCalInfo);
            }

            temp.CalExist = exist;
            if (cStatus == CalStatus.Passed)
            {
                temp.LastCalPerformStatus = CalStatus.Passed;
                // stamp.Date is used as the day of the month. DateTime throws
                // ArgumentOutOfRangeException if any field is out of range, such as month 13.
                temp.TimeStamp = new DateTime((int)stamp.Year, (int)stamp.Month, (int)stamp.Date, (int)stamp.Hour, (int)stamp.Minute, (int)stamp.Second);
            }          
        }

        #endregion IAlcCalPort Members
    }
}
