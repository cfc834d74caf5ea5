/*
 * Plain data holders for hardware-calibration state. TimeStamp copies year, month, day and time of
 * day from an ITimeStamp, a DateTime or a DSP TIME_STAMP_STRUCT, optionally with a temperature.
 * HardwareCalStatus keeps whether a calibration exists, when it was made and how the last run
 * ended. It raises CalExistChangeEvent when existence is set or cleared. CurrentLoadedCal records
 * which calibration is being loaded and the status that load ended with.
 */
using System;
using AC_IntCommonInterfaces;
using ObneTec;
using ObneTec.MTEnum;
using static AC_ManagedDspTypes.DspConst;

namespace VallaLio.Impl
{
    /// <summary>
    /// Constructors that take no temperature leave Temperature at 0; the ITimeStamp copy does not
    /// copy the source's temperature either.
    /// </summary>
    internal class TimeStamp : ITimeStamp
    {
        private uint year, day, month, hour, minute, second;
        private float temperature;

        #region Constructors
        public TimeStamp(ITimeStamp date)
        {
            year = date.Year;
            month = date.Month;
            day = date.Date;
            hour = date.Hour;
            // Minute and Second go through setters that store straight into their fields, so this
            // equals assigning the fields directly.
            Minute = date.Minute;
            Second = date.Second;
        }
        public TimeStamp(DateTime date)
        {
            // These casts are safe because DateTime parts are never negative.
            year = (uint)date.Year;
            month = (uint)date.Month;
            day = (uint)date.Day;
            hour = (uint)date.Hour;
            Minute = (uint)date.Minute;
            Second = (uint)date.Second;
        }
        public TimeStamp(DateTime date, float temp)
        {
            year = (uint)date.Year;
            month = (uint)date.Month;
            day = (uint)date.Day;
            hour = (uint)date.Hour;
            Minute = (uint)date.Minute;
            Second = (uint)date.Second;
            Temperature = temp;
        }
        public TimeStamp(TIME_STAMP_STRUCT st, float temperature)
        {
            year = st.Year;
            month = st.Month;
            day = st.Date;
            hour = st.Hour;
            Minute = st.Minute;
            Second = st.Second;
            Temperature = temperature;
        }
        public TimeStamp(TIME_STAMP_STRUCT st)
        {
            year = st.Year;
            month = st.Month;
            day = st.Date;
            hour = st.Hour;
            Minute = st.Minute;
            Second = st.Second;
        }
        public TimeStamp()
        {
        }
        #endregion

        #region ITimeStamp Members
        public uint Second
        {
            set { second = value; }
            get { return second; }
        }
        public uint Minute
        {
            set { minute = value; }
            get { return minute; }
        }
        public uint Hour
        {
            set { hour = value; }
            get { return hour; }
        }
        public uint Month
        {
            set { month = value; }
            get { return month; }
        }
        /// <summary>
        /// Holds the day of the month, stored in the field day.
        /// </summary>
        public uint Date
        {
            set { day = value; }
            get { return day; }
        }
        public uint Year
        {
            set { year = value; }
            get { return year; }
        }
        public float Temperature
        {
            set { temperature = value; }
            get { return temperature; }

        }
        #endregion
    }

    #region HardwareCalStatus
    internal class HardwareCalStatus : IHardwareCalStatus
    {
        #region Private Fields
        private bool calExist = false;
        private CalStatus lastCalStatus;
        /// <summary>
        /// Starts at zero ticks, the smallest DateTime, until a calibration time is assigned.
        /// </summary>
        private DateTime timeStamp = new DateTime(0);
        private ITimeStamp dspTimeStamp;
        private float temperature;
        #endregion

        #region Internal Properties
        internal ITimeStamp DspTimeStamp
        {
            get { return dspTimeStamp; }
            set { dspTimeStamp = value; }
        }
        #endregion

        #region IHardwareCalStatus Members
        public event EventHandler<OneParamEventArg<bool>> CalExistChangeEvent;
        /// <summary>
        /// Readable by anyone but settable only inside the assembly. Every set raises the event,
        /// even when the value is unchanged.
        /// </summary>
        public bool CalExist
        {
            get
            {
                return calExist;
            }
            internal set
            {
                calExist = value;
                if (CalExistChangeEvent != null)
                    CalExistChangeEvent(this, new OneParamEventArg<bool>(value));
            }
        }
        public DateTime TimeStamp
        {
            set { timeStamp = value; }
            get { return timeStamp; }
        }
        public CalStatus LastCalPerformStatus
        {
            get
            {
                return lastCalStatus;
            }
            internal set
            {
                lastCalStatus = value;
            }
        }
        /// <summary>
        /// Defaults to 0 and can only be assigned from inside the assembly.
        /// </summary>
        public float TemperatureInCelcuis
        {
            internal set { temperature = value; }
            get { return temperature; }
        }
        /// <summary>
        /// Same effect as setting CalExist to false, except that an exception thrown by an event
        /// handler is logged here instead of reaching the caller.
        /// </summary>
        internal void ClearCalExist()
        {
            try
            {
                calExist = false;
                if (CalExistChangeEvent != null)
                    CalExistChangeEvent(this, new OneParamEventArg<bool>(false));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ClearCalExist().", ex);
            }
        }
        #endregion
    }
    #endregion

    #region CurrentLoadedCal
    internal class CurrentLoadedCal : IICurrentLoadedCal
    {
        #region Private Fields
        /// <summary>
        /// These defaults mean no calibration is being loaded and no valid load status exists yet.
        /// </summary>
        private HardwareCalEnum calName = HardwareCalEnum.None;
        private CalStatus status = CalStatus.CALNotValid;
        private FREQ_TYPE freqType;
        private PORT_NUM_TYPE portNum;
        #endregion

        #region IICurrentLoadedCal Members
        public HardwareCalEnum CurrentCalName
        {
            set { calName = value; }
            get { return calName; }
        }
        public FREQ_TYPE FreqType
        {
            set { freqType = value; }
            get { return freqType; }
        }
        public PORT_NUM_TYPE Port
        {
            set { portNum = value; }
            get { return portNum; }
        }
        /// <summary>
        /// AnalogInCal reads this back after LoadCalFile and counts only CALFileNotSaved as a
        /// successful load.
        /// </summary>
        public CalStatus Status
        {
            set
            {
                status = value;
            }
            get { return status; }
        }
        #endregion
    }
    #endregion
}
