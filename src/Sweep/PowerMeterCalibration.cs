using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using ObneTec;
using AC_ManagedDspTypes;
using Mobius_USB_Interface;
using static Mobius_USB_Interface.HardwareConfiguration;

namespace VallaLio.Impl.Sweep
{
    /// <summary>
    /// Common part of the power-meter calibrations: reads the meter at each point, reports
    /// progress and status, and stops on abort.
    /// </summary>
    internal abstract class PowerMeterCalibration : IPowerCalibration
    {
        #region Data

        private readonly IPowerMeterControl powerMeter;
        private readonly ITimeStamp timeStamp;
        private readonly float minimumPower;
        private readonly float maximumPower;
        private volatile bool abortRequested;

        /// <summary>Result of a run that did not complete.</summary>
        private const int PerformFailed = -1;

        #endregion

        #region Events

        /// <summary>Raised with the final status of a run.</summary>
        public event EventHandler<OneParamEventArg<MTEnum.CalStatus>> PowerCalStatusEvent;

        /// <summary>Raised with the percentage of points done.</summary>
        public event EventHandler<OneParamEventArg<float>> CalPercentageChangeEvent;

        /// <summary>Raised when all points are measured and the correction is computed.</summary>
        public event EventHandler<EventArgs> ProcessCalDataEvent;

        /// <summary>Raised when a run stops before its last point.</summary>
        public event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalAbortEvent;

        /// <summary>Raised once an abort has taken effect.</summary>
        public event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalAbortCompleteEvent;

        /// <summary>Raised with a message for the user.</summary>
        public event EventHandler<OneParamEventArg<MTEnum.UserNotificationMessage>> UserNotification;

        #endregion

        #region Constructors

        /// <summary>Creates an empty calibration, used to hold loaded coefficients.</summary>
        protected PowerMeterCalibration()
        {
            minimumPower = float.MinValue;
            maximumPower = float.MaxValue;
        }

        /// <summary>Creates a calibration that measures with the given meter.</summary>
        protected PowerMeterCalibration(IPowerMeterControl powerMeter, ITimeStamp timeStamp, MTEnum.PortNumberEnum portNumber, float minimumPower, float maximumPower)
        {
            this.powerMeter = powerMeter;
            this.timeStamp = timeStamp;
            this.minimumPower = minimumPower;
            this.maximumPower = maximumPower;
            PortNumber = portNumber;
        }

        #endregion

        #region Properties

        /// <summary>Gets or sets the port calibrated.</summary>
        public MTEnum.PortNumberEnum PortNumber { get; set; }

        /// <summary>Gets or sets the instrument layer of the channel calibrated.</summary>
        public IMobius MobiusLayer { get; set; }

        /// <summary>Gets the number of points to measure.</summary>
        protected abstract int PointCount { get; }

        /// <summary>Gets the DSP port index of the port calibrated.</summary>
        protected int PortIndex
        {
            get { return PortNumber == (MTEnum.PortNumberEnum)0 ? 0 : 1; }
        }

        #endregion

        #region Methods

        /// <summary>Measures every point and stores the corrections; returns a DSP error code.</summary>
        public int Perform()
        {
            abortRequested = false;
            if (powerMeter == null)
            {
                Raise(PowerCalStatusEvent, MTEnum.CalStatus.FAILED_POWER_METER_ERROR);
                return PerformFailed;
            }
            int count = PointCount;
            Clear();
            for (int i = 0; i < count; i++)
            {
                if (abortRequested)
                {
                    Raise(CalAbortEvent, MTEnum.CalStatus.Abort);
                    Raise(CalAbortCompleteEvent, MTEnum.CalStatus.Aborted);
                    return PerformFailed;
                }
                double frequency = PointFrequency(i);
                float measured = powerMeter.ReadPower(frequency);
                if (measured < minimumPower || measured > maximumPower)
                {
                    MtELWrapper.WriteInfoToEventLog("Power meter read " + measured.ToString(CultureInfo.InvariantCulture) + " dBm at " + frequency.ToString(CultureInfo.InvariantCulture) + " Hz, outside the cal range.");
                    Raise(PowerCalStatusEvent, MTEnum.CalStatus.FAILED_POWER_METER_ERROR);
                    return PerformFailed;
                }
                Store(i, frequency, measured);
                EventHandler<OneParamEventArg<float>> percentage = CalPercentageChangeEvent;
                if (percentage != null)
                {
                    percentage(this, new OneParamEventArg<float>(100f * (i + 1) / count));
                }
            }
            EventHandler<EventArgs> process = ProcessCalDataEvent;
            if (process != null)
            {
                process(this, EventArgs.Empty);
            }
            Raise(PowerCalStatusEvent, MTEnum.CalStatus.Complete);
            return (int)DspConst.ERRORS.NOERROR;
        }

        /// <summary>Stops a running calibration before its next point.</summary>
        public void AbortCal()
        {
            abortRequested = true;
        }

        /// <summary>Frequency in Hz of point index.</summary>
        protected abstract double PointFrequency(int index);

        /// <summary>Clears the results of an earlier run.</summary>
        protected abstract void Clear();

        /// <summary>Stores the correction for the power measured at point index.</summary>
        protected abstract void Store(int index, double frequency, float measured);

        /// <summary>Time and temperature of this calibration.</summary>
        protected TIME_TEMP_INFO TimeTemperature()
        {
            TIME_TEMP_INFO info = new TIME_TEMP_INFO();
            if (timeStamp != null)
            {
                info.TimeStamp.Year = timeStamp.Year;
                info.TimeStamp.Month = timeStamp.Month;
                info.TimeStamp.Date = timeStamp.Date;
                info.TimeStamp.Hour = timeStamp.Hour;
                info.TimeStamp.Minute = timeStamp.Minute;
                info.TimeStamp.Second = timeStamp.Second;
                info.TemperatureSensor = timeStamp.Temperature;
            }
            if (MobiusLayer != null)
            {
                info.TemperatureSensor = MobiusLayer.LastReadTemperature;
            }
            return info;
        }

        /// <summary>Reads the port and the "frequency, offset" rows of a power cal file (or the linear power cal's offset rows at its table's frequency) into list.</summary>
        protected static bool LoadOffsets(string fileName, List<FREQ_POWER_POWEROFFSET> list)
        {
            try
            {
                List<FREQ_POWER_POWEROFFSET> rows = new List<FREQ_POWER_POWEROFFSET>();
                int port = 0;
                double frequency = 0;
                using (XmlTextReader reader = new XmlTextReader(fileName))
                {
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        if (reader.Name == "PortNum")
                        {
                            port = reader.ReadElementContentAsInt() - 1;
                        }
                        else if (reader.Name == "PowerOffsetTable" && reader.GetAttribute("Freq") != null)
                        {
                            // The linear power cal's table carries its frequency; its PowerIndexN rows hold one offset each.
                            frequency = double.Parse(reader.GetAttribute("Freq"), CultureInfo.InvariantCulture);
                        }
                        else if (reader.Name.StartsWith("PowerIndex", StringComparison.Ordinal))
                        {
                            FREQ_POWER_POWEROFFSET row = new FREQ_POWER_POWEROFFSET();
                            row.port = port;
                            row.frequency = frequency;
                            row.powerOffset = float.Parse(reader.ReadElementContentAsString().Trim(), CultureInfo.InvariantCulture);
                            rows.Add(row);
                        }
                        else if (reader.Name.StartsWith("Index", StringComparison.Ordinal))
                        {
                            string[] split = reader.ReadElementContentAsString().Split(',');
                            FREQ_POWER_POWEROFFSET row = new FREQ_POWER_POWEROFFSET();
                            row.port = port;
                            row.frequency = double.Parse(split[0].Trim(), CultureInfo.InvariantCulture);
                            row.powerOffset = float.Parse(split[1].Trim(), CultureInfo.InvariantCulture);
                            rows.Add(row);
                        }
                    }
                }
                list.Clear();
                list.AddRange(rows);
                return true;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Failed to read power cal file " + fileName, ex);
                return false;
            }
        }

        /// <summary>Index of the ALC band holding frequency: the first band whose upper frequency reaches it.</summary>
        protected static int BandOf(double frequency, List<FREQ_BANDS> bands)
        {
            if (bands == null || bands.Count == 0)
            {
                return 0;
            }
            for (int i = 0; i < bands.Count; i++)
            {
                if (frequency <= bands[i].Frequency)
                {
                    return i;
                }
            }
            return bands.Count - 1;
        }

        private void Raise(EventHandler<OneParamEventArg<MTEnum.CalStatus>> handler, MTEnum.CalStatus status)
        {
            if (handler != null)
            {
                handler(this, new OneParamEventArg<MTEnum.CalStatus>(status));
            }
        }

        #endregion
    }
}
