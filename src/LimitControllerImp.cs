using System;
using System.Collections.Generic;
using ObneTec;

namespace VallaLio.Impl
{
    /// <summary>
    /// Limit controller bound to a trace and its channel: knows the axis the limit X values refer to
    /// and maps segments onto data points.
    /// </summary>
    [Serializable]
    internal abstract class LimitControllerImp : LimitController
    {
        [NonSerialized]
        private ITrace hostTrace;
        [NonSerialized]
        private IIApplicationAccessPoint channelComponent;

        /// <summary>Creates the controller for a trace of a channel.</summary>
        protected LimitControllerImp(ITrace hostTrace, IIApplicationAccessPoint channelComponent)
        {
            this.hostTrace = hostTrace;
            this.channelComponent = channelComponent;
        }

        /// <summary>The trace the limits are tested on.</summary>
        public override ITrace HostTrace
        {
            get { return hostTrace; }
            set { hostTrace = value; }
        }

        /// <summary>The channel the trace belongs to.</summary>
        public override IIApplicationAccessPoint ChannelComponent
        {
            get { return channelComponent; }
            set { channelComponent = value; }
        }

        /// <summary>
        /// Axis of the limit X values: time or distance when the time domain is applied, power in a
        /// power sweep, CW in CW mode, otherwise frequency.
        /// </summary>
        public LimitTestDataTypeEnum LimitTestDataType
        {
            get
            {
                Trace trace = hostTrace as Trace;
                if (trace != null && trace.TimeDomain != null && trace.TimeDomain.IsApply
                    && trace.TimeDomain.DomainType != MTEnum.TDModeEnum.FrequencySweep)
                {
                    return trace.TimeDomain.DisplayUnitType == MTEnum.TDDisplayUnitEnum.Distance
                        ? LimitTestDataTypeEnum.Distance : LimitTestDataTypeEnum.Time;
                }
                if (channelComponent != null)
                {
                    if (channelComponent.ApplicationConfiguration.IsPowerSweepMode)
                    {
                        return LimitTestDataTypeEnum.Power;
                    }
                    if (channelComponent.CwMode != null && channelComponent.CwMode.IsCwOn)
                    {
                        return LimitTestDataTypeEnum.CwMode;
                    }
                }
                return LimitTestDataTypeEnum.Frequency;
            }
        }

        /// <summary>The power sweep settings of the port that drives the host trace.</summary>
        public IPowerSweepPortPower GetAppropriatePowerSweepPort
        {
            get
            {
                MTEnum.PortNumberEnum port = ((IResponseSetting)hostTrace.Response).DrivingPort;
                return channelComponent.PowerSweepPortPowerCollection[port];
            }
        }

        /// <summary>True when the limit X values are distances.</summary>
        public override bool IsDistanceAxis
        {
            get { return LimitTestDataType == LimitTestDataTypeEnum.Distance; }
        }

        /// <summary>Number of displayed data points of the host trace.</summary>
        public override int NumberOfDataPoint
        {
            get { return ((Trace)hostTrace).ActionClass.DisplayDatapoints; }
        }

        /// <summary>
        /// Axis value of every data point, in the unit of LimitTestDataType.
        /// </summary>
        protected List<double> GetDataPointAxisValues()
        {
            List<int> indexes;
            List<double> axisValues;
            switch (LimitTestDataType)
            {
                case LimitTestDataTypeEnum.Power:
                    PowerSweepPortPower psPort = (PowerSweepPortPower)GetAppropriatePowerSweepPort;
                    indexes = psPort.PowerIndexList;
                    // Until the channel's pass builds the power list there are no power points; that pass updates the limits.
                    axisValues = psPort.UpdatePowerList ? new List<double>() : psPort.EffPowerList.ConvertAll<double>(HelperFunctions.FloatToDouble);
                    break;
                case LimitTestDataTypeEnum.Time:
                    indexes = channelComponent.FrequencyIndexes;
                    axisValues = hostTrace.TimeDomain.RangeSetup.TimeList;
                    break;
                case LimitTestDataTypeEnum.Distance:
                    indexes = channelComponent.FrequencyIndexes;
                    axisValues = hostTrace.TimeDomain.RangeSetup.DistanceList;
                    break;
                default:
                    indexes = channelComponent.FrequencyIndexes;
                    axisValues = channelComponent.FrequencyList;
                    break;
            }

            int count = Math.Min(NumberOfDataPoint, indexes.Count);
            List<double> result = new List<double>(count);
            for (int i = 0; i < count; i++)
            {
                int index = indexes[i];
                if (index < 0 || index >= axisValues.Count)
                {
                    break;
                }
                result.Add(axisValues[index]);
            }
            return result;
        }

        /// <summary>
        /// Gives the segment the data points whose axis value lies between its X1 and X2; when none
        /// does, the point nearest to the segment.
        /// </summary>
        protected static void AssignSegmentPoints(LimitSegment segment, List<double> axis)
        {
            if (axis.Count == 0)
            {
                return;
            }
            double low = Math.Min(segment.X1, segment.X2);
            double high = Math.Max(segment.X1, segment.X2);
            List<ILimitPoint> points = new List<ILimitPoint>();
            int nearest = 0;
            double nearestDistance = double.MaxValue;
            for (int i = 0; i < axis.Count; i++)
            {
                double x = axis[i];
                if (x >= low && x <= high)
                {
                    points.Add(new LimitPoint(i));
                }
                double distance = x < low ? low - x : (x > high ? x - high : 0.0);
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = i;
                }
            }
            if (points.Count == 0)
            {
                points.Add(new LimitPoint(nearest));
            }
            segment.SegmentIndexes = points;
        }
    }
}
