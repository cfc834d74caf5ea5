using System;
using ObneTec.MTEnum;

namespace ObneTec
{
    /// <summary>
    /// Event data for a calibration measurement that was done or cleared.
    /// </summary>
    public class CalMeasurementEventArgs : EventArgs
    {
        private bool isTableCleared;
        private CalMeasurementType measurementType;
        private CalPort calPort;
        private bool isDone;

        /// <summary>
        /// Creates the event data for the whole table: done, or cleared when false.
        /// </summary>
        public CalMeasurementEventArgs(bool isDone)
        {
            this.isTableCleared = !isDone;
            this.isDone = isDone;
        }

        /// <summary>
        /// Creates the event data for one measurement of a port.
        /// </summary>
        public CalMeasurementEventArgs(CalMeasurementType measurementType, CalPort calPort, bool isDone)
        {
            this.measurementType = measurementType;
            this.calPort = calPort;
            this.isDone = isDone;
        }

        /// <summary>
        /// Whether every measurement was cleared.
        /// </summary>
        public bool IsTableCleared
        {
            get { return isTableCleared; }
        }

        /// <summary>
        /// The measurement.
        /// </summary>
        public CalMeasurementType MeasurementType
        {
            get { return measurementType; }
        }

        /// <summary>
        /// The port.
        /// </summary>
        public CalPort CalPort
        {
            get { return calPort; }
        }

        /// <summary>
        /// Whether the measurement is done.
        /// </summary>
        public bool IsDone
        {
            get { return isDone; }
        }
    }
}
