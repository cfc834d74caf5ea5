/*
 * Holds a hardware calibration status: whether a calibration exists, when it was last taken (whole
 * seconds only), how the last one ended, and a temperature. Custom ISerializable support writes
 * and reads calExist, timeStamp and lastCalStatus under fixed key names. SetTimeStamp and the
 * CalExist setter are the internal paths that update the status, and changes to CalExist are
 * announced through CalExistChangeEvent.
 */
using System;
using ObneTec;
using System.Runtime.Serialization;
using System.Runtime.Remoting.Messaging;

namespace VallaLio.Impl.PostProcessing
{
    [Serializable()]
    internal class CalStatusWithoutDSPTimeStamp : IHardwareCalStatus, ISerializable
    {
        #region private fields
        private bool calExist;
        private DateTime timeStamp = new DateTime();
        private MTEnum.CalStatus lastCalStatus;
        private float temperature;
        #endregion Private fields
        #region Events
        public event EventHandler<OneParamEventArg<bool>> CalExistChangeEvent;
        #endregion

        #region Constructors/Serialization/Initialization
        internal CalStatusWithoutDSPTimeStamp()
        {

        }
        internal CalStatusWithoutDSPTimeStamp(DateTime date)
        {
            // Rebuilding from the date parts drops anything below a second, so 10:15:30.750 is
            // stored as 10:15:30, and the result has DateTimeKind.Unspecified.
            timeStamp = (new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second));
        }
        /// <summary>
        /// Deserialization constructor used by the formatter; its key names must match those
        /// written in GetObjectData or GetBoolean/GetValue will throw.
        /// </summary>
        private CalStatusWithoutDSPTimeStamp(SerializationInfo info, StreamingContext context)
        {
            try
            {
                calExist = info.GetBoolean("CalExist");
                timeStamp = info.GetDateTime("TimeStamp");
                lastCalStatus = (MTEnum.CalStatus)info.GetValue("LastCalStatus", typeof(MTEnum.CalStatus));
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of CalStatusWithoutDSPTimeStamp.", e);
                throw e; // rethrow so that serializer sees the exception
            }
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("CalExist", calExist);
                info.AddValue("TimeStamp", timeStamp);
                info.AddValue("LastCalStatus", lastCalStatus);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of CalStatusWithoutDSPTimeStamp.", e);
                throw e; // rethrow so that serializer sees the exception
            }
        }

        /// <summary>
        /// Copies the status of another IHardwareCalStatus, truncating its time stamp to whole
        /// seconds as the constructor does; unlike the CalExist setter, this raises no
        /// CalExistChangeEvent.
        /// </summary>
        internal void InitializeFromClone(IHardwareCalStatus clone)
        {
            calExist = clone.CalExist;
            lastCalStatus = clone.LastCalPerformStatus;
            timeStamp = new DateTime(clone.TimeStamp.Year, clone.TimeStamp.Month, clone.TimeStamp.Day,
                clone.TimeStamp.Hour, clone.TimeStamp.Minute, clone.TimeStamp.Second);
            temperature = clone.TemperatureInCelcuis;
        }
        #endregion 

        #region public methods/properties
        public bool CalExist
        {
            get
            {
                return calExist;
            }

            internal set
            {
                calExist = value;
                // Raised after the field is updated, so handlers that read CalExist see the new
                // value; it fires on every set, even when the value did not change.
                if (CalExistChangeEvent != null) CalExistChangeEvent(this, new OneParamEventArg<bool>(value));
            }
        }

        public DateTime TimeStamp
        {
            get
            {
                return timeStamp;
            }
            // Unlike the constructor and SetTimeStamp, this public setter stores the value as
            // given, including any fractional seconds.
            set
            {
                timeStamp = value;
            }
        }

        public MTEnum.CalStatus LastCalPerformStatus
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
        /// Goes through the properties so CalExistChangeEvent fires, always records Success as the
        /// last outcome, and stores the date truncated to seconds. An exception, for example from
        /// an event handler, is logged and not rethrown, so the fields set before it stay changed.
        /// </summary>
        internal void SetTimeStamp(bool calExist, DateTime date)
        {
            try
            {
                CalExist = calExist;
                LastCalPerformStatus = MTEnum.CalStatus.Success;
                this.TimeStamp = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetTimeStamp.", e);
            }
        }

        /// <summary>
        /// Read-only here; within this class only InitializeFromClone assigns the backing field.
        /// </summary>
        public float TemperatureInCelcuis
        {
            get { return temperature; }
        }
        #endregion	

    }
}
