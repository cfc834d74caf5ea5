/*
 * Holds a polar chart's chart mode and start and stop angles for one channel, and raises a
 * per-property change event carrying the new value and the channel whenever one of them is set
 * through its property. Angles pass through a range validator built for -360 to 360. Serialization
 * saves and restores only the three values under fixed keys. InitializeFromClone and SetToDefault
 * go through the properties, so validation and events apply to them.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using ObneTec;
using VallaLio.Impl.Validation;

namespace VallaLio.Impl
{
    /// <summary>
    /// This class hold the polar chart display parameters.
    /// </summary>
    [Serializable()]
    internal class PolarSetup : IPolarSetup, ISerializable
    {
        /// <summary>
        /// Handlers are not written by GetObjectData, so a deserialized instance starts with no
        /// subscribers.
        /// </summary>
        public event EventHandler StopAngleChangeEvent;
        public event EventHandler ChartTypeChangeEvent;
        public event EventHandler StartAngleChangeEvent;

        /// <summary>
        /// The channel keeps its default enum value here, and that is the channel reported in every
        /// change event.
        /// </summary>
        internal PolarSetup()
        {
            // no serialization
        }
        /// <summary>
        /// Fields are written directly, so a restored setup raises no events and its angles are not
        /// revalidated; chanNum is not stored and keeps its default, while field initializers still
        /// set up the validator.
        /// </summary>
        private PolarSetup(SerializationInfo info, StreamingContext context)
        {
            try
            {
                startAngle = info.GetDouble("StartAngle");
                stopAngle = info.GetDouble("StopAngle");
                chartType = (MTEnum.PolarChartMode)info.GetValue("ChartType",
                    typeof(MTEnum.PolarChartMode));
            }
            catch (Exception e)
            {
                // A read failure is logged and then rethrown, so the whole load fails instead of
                // yielding a partly filled setup.
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of PolarSetup.", e);
                throw e;
            }
        }

        /// <summary>
        /// The key strings must match the ones the deserialization constructor reads.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("StartAngle", startAngle);
                info.AddValue("StopAngle", stopAngle);
                info.AddValue("ChartType", chartType);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of PolarSetup.", e);
                throw e;
            }
        }

        /// <summary>
        /// Copies through the properties, chart type first, so each assignment raises its event and
        /// both angles are validated; if StartAngle is rejected, StopAngle is not copied.
        /// </summary>
        internal void InitializeFromClone(IPolarSetup clone)
        {
            try
            {
                ChartType = clone.ChartType;
                StartAngle = clone.StartAngle;
                StopAngle = clone.StopAngle;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of PolarSetup.", e);
                throw e;
            }
        }
        /// <summary>
        /// Start 0 and stop 360 give a full circle; each assignment raises its change event.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                this.ChartType = MTEnum.PolarChartMode.SMITH_CHART;
                this.StartAngle = 0;
                this.StopAngle = 360;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of PolarSetup.", e);
                throw e;
            }
        }

        private double stopAngle = 360;
        /// <summary>
        /// Shared by both angle setters; replacing it through AngleValidator affects both of them
        /// from then on.
        /// </summary>
        private RangeValidator<Double> angleValidator = new RangeValidator<double>(new ValidationSpec<Double>(-360, 360));
        private MTEnum.PolarChartMode chartType;
        private double startAngle;
        private MTEnum.ChannelEnum chanNum;

        internal RangeValidator<Double> AngleValidator
        {
            set { angleValidator = value; }
            get { return angleValidator; }
        }

        public PolarSetup(MTEnum.ChannelEnum chNum)
        {
            this.chanNum = chNum;
        }

        /// <summary>
        /// Controls the type of chart used to place points in polar charts
        /// </summary>
        public MTEnum.PolarChartMode ChartType
        {
            set
            {
                chartType = value;
                if (ChartTypeChangeEvent != null)
                    ChartTypeChangeEvent(this,
                        new ThreeParamEventArgs<MTEnum.PolarChartMode>(chartType, chanNum, MTEnum.ApplicationEnum.BOTH_APPS));
            }
            get { return chartType; }
        }

        /// <summary>
        /// Start value of polar charts angle.
        /// </summary>
        public double StartAngle
        {
            set
            {
                // newAngle starts as the current angle and is what gets stored; the finally block
                // stores it and raises StartAngleChangeEvent even when Validate throws, and the
                // exception then still reaches the caller.
                double newAngle = startAngle;

                try
                {
                    AngleValidator.Validate(value, ref newAngle);
                }
                catch (VNAException.VNAArgumentOutOfRangeException e)
                {
                    throw e; // re throw it to notify the app
                }
                finally
                {
                    if (startAngle != newAngle)
                    {
                        startAngle = newAngle;
                    }
                    if (StartAngleChangeEvent != null)
                        StartAngleChangeEvent(this,
                                new ThreeParamEventArgs<double>(startAngle, chanNum, MTEnum.ApplicationEnum.BOTH_APPS));
                }
            }
            get { return startAngle; }
        }

        /// <summary>
        /// End value of polar charts angle.
        /// </summary>
        public double StopAngle
        {
            set
            {
                // Same steps as StartAngle: the event fires with the stored stop angle whether or
                // not the new value was accepted.
                double newAngle = stopAngle;
                try
                {
                    AngleValidator.Validate(value, ref newAngle);
                }
                catch (VNAException.VNAArgumentOutOfRangeException e)
                {
                    throw e; // re throw it to notify the app
                }
                finally
                {
                    if (stopAngle != newAngle)
                    {
                        stopAngle = newAngle;
                    }
                    if (StopAngleChangeEvent != null)
                        StopAngleChangeEvent(this,
                            new ThreeParamEventArgs<double>(stopAngle, chanNum, MTEnum.ApplicationEnum.BOTH_APPS));
                }
            }
            get { return stopAngle; }
        }
    }
}
