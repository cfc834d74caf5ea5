/*
 * Turns the limit segments of a controller into polylines, with one helper for upper limits and
 * one for lower limits. GetLimitLines first fills a per-data-point boundary list with sentinel
 * values, then writes each matching segment's interpolated values over its index range, letting
 * the tighter value win where segments overlap. A second pass walks that list and cuts it into
 * runs of consecutive points that carry a limit, and each run becomes one list of points. The
 * subclasses supply the sentinel, the test type they accept and the meaning of tighter.
 * GetLimitLines_org does the same with plain index-based interpolation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using VallaLio.Impl;

namespace VallaLio.Impl
{
    /// <summary>
    /// Only the four abstract members differ between subclasses, so both limit directions share the
    /// interpolation and run-splitting code below.
    /// </summary>
    abstract class LimitHelper
    {
        /// <summary>
        /// SearchStart skips points without a limit until one is found; SearchStop keeps adding
        /// points until a point without a limit ends the run.
        /// </summary>
        internal enum LineProcessState
        {
            SearchStart,
            SearchStop,
        }

        abstract protected bool IsTargetTestType(ObneTec.ILimitSegment segment);
        abstract protected bool IsAboveBelowBoundaryPoint(PointF point);
        abstract protected bool IsExceedMinMaxLimit(PointF point, float y);
        /// <summary>
        /// Must return exactly numPoints entries holding the subclass sentinel, because segments
        /// write into it directly by data point index.
        /// </summary>
        abstract protected List<PointF> GetBoundaryPointsBuffer(int numPoints);

        /// <summary>
        /// Interpolates linearly in index space and ignores axis values. For example, StartIndex
        /// 10, StopIndex 14, Y1 -10 and Y2 -6 give steps 4 and step 1, so indexes 10 to 14 get -10,
        /// -9, -8, -7 and -6.
        /// </summary>
        virtual public List<List<PointF>> GetLimitLines_org(LimitController HostController)
        {
            List<List<PointF>> LimitLinelist = new List<List<PointF>>(51);
            List<PointF> boundaryPointList;
            int pointNumber = HostController.NumberOfDataPoint;
            boundaryPointList = GetBoundaryPointsBuffer(pointNumber);

            foreach (ObneTec.ILimitSegment segment in HostController.LimitCollection)
            {
                if (IsTargetTestType(segment))
                {
                    if (segment.StopIndex > segment.StartIndex)
                    {
                        int steps = (int)segment.StopIndex - (int)segment.StartIndex;
                        float step = ((segment.Y2 - segment.Y1) / steps);
                        float y = 0;

                        // StartIndex and StopIndex must lie within the boundary list, or the
                        // indexer throws ArgumentOutOfRangeException.
                        for (int i = (int)segment.StartIndex; i <= (int)segment.StopIndex; i++)
                        {
                            float newY = segment.Y1 + y;
                            if (this.IsExceedMinMaxLimit(boundaryPointList[i], newY))
                            {
                                boundaryPointList[i] = new PointF((float)i, newY);
                            }
                            y = y + step;
                        }
                    }
                    else
                    {
                        // A segment whose StopIndex is not above StartIndex writes only Y1 at its
                        // StartIndex.
                        float y = segment.Y1;
                        int start = (int)segment.StartIndex;
                        if (this.IsExceedMinMaxLimit(boundaryPointList[start], y))
                        {
                            boundaryPointList[start] = new PointF((float)start, y);
                        }
                    }
                }
            }

            LineProcessState state = LineProcessState.SearchStart;
            List<PointF> buffer = new List<PointF>(pointNumber);
            foreach (PointF point in boundaryPointList)
            {
                switch (state)
                {
                    case LineProcessState.SearchStart:
                        if (IsAboveBelowBoundaryPoint(point))
                        {
                            buffer = new List<PointF>(pointNumber);
                            buffer.Add(point);
                            state = LineProcessState.SearchStop;
                        }
                        break;
                    case LineProcessState.SearchStop:
                        if (IsAboveBelowBoundaryPoint(point))
                        {
                            buffer.Add(new PointF(point.X, point.Y));
                        }
                        else
                        {
                            // The point that ends a run belongs to no run; the finished buffer
                            // stays in the result list.
                            LimitLinelist.Add(buffer);
                            state = LineProcessState.SearchStart;
                        }
                        break;
                }
            }

            // A run that reaches the last data point has no closing point, so it is added here.
            if (state == LineProcessState.SearchStop)
            {
                LimitLinelist.Add(buffer);
            }

            // buffer still refers to the last run even after that run was added, so a one-point
            // final run gets a second point at X 0 with the same Y. Earlier one-point runs stay
            // single, and with no run at all buffer is empty and nothing changes.
            if (buffer.Count < 2 & buffer.Count > 0)
            {
                PointF firtPoint = buffer[0];
                PointF p = new PointF(0, firtPoint.Y);
                buffer.Add(p);
            }

            return LimitLinelist;
        }

        // new method that allows for testing in frequency mode.
        virtual public List<List<PointF>> GetLimitLines(LimitController HostController)
        {
            List<int> indexes = null;
            List<double> axisValues = null;

            // HostController must be a LimitControllerImp, or the cast throws
            // InvalidCastException. Power takes both its index list and its axis values from the
            // power sweep port; Time and Distance pair the frequency indexes with the time-domain
            // time or distance list.
            LimitController.LimitTestDataTypeEnum testDataType = ((LimitControllerImp)HostController).LimitTestDataType;
            switch (testDataType)
            {
                case LimitController.LimitTestDataTypeEnum.Power:
                    ObneTec.IPowerSweepPortPower psPort = ((LimitControllerImp)HostController).GetAppropriatePowerSweepPort;
                    indexes = psPort.PowerIndexList;
                    List<float> effPowerList = ((PowerSweepPortPower)psPort).EffPowerList;
                    // The power values are floats, so they are converted element by element to
                    // double to match axisValues.
                    axisValues = effPowerList.ConvertAll<double>(HelperFunctions.FloatToDouble);
                    break;
                case LimitController.LimitTestDataTypeEnum.Time:
                    indexes = HostController.ChannelComponent.FrequencyIndexes;
                    axisValues = ((LimitControllerImp)HostController).HostTrace.TimeDomain.RangeSetup.TimeList;
                    break;
                case LimitController.LimitTestDataTypeEnum.Distance:
                    indexes = HostController.ChannelComponent.FrequencyIndexes;
                    axisValues = ((LimitControllerImp)HostController).HostTrace.TimeDomain.RangeSetup.DistanceList;
                    break;
                default:
                    indexes = HostController.ChannelComponent.FrequencyIndexes;
                    axisValues = HostController.ChannelComponent.FrequencyList;
                    break;
            }

            List<List<PointF>> LimitLinelist = new List<List<PointF>>(51);
            int pointNumber = HostController.NumberOfDataPoint;
            List<PointF> boundaryPointList = GetBoundaryPointsBuffer(pointNumber);

            foreach (ObneTec.ILimitSegment segment in HostController.LimitCollection)
            {
                if (IsTargetTestType(segment))
                {
                    if (segment.StopIndex > segment.StartIndex)
                    {
                        // The axis value of data point n is axisValues[indexes[n]], so these are
                        // the axis values at the segment's first and last data points.
                        double stopFrequency = axisValues[indexes[(int)segment.StopIndex]];
                        double startFrequency = axisValues[indexes[(int)segment.StartIndex]];
                        // rawStep is the segment's slope per axis unit, and y1 and y2 are that
                        // line evaluated at the actual start and stop axis values. Example: X1
                        // 1e9, X2 3e9, Y1 -10 and Y2 -30 give a slope of -1e-8; a start of 1.5e9
                        // gives y1 -15, and a stop of 2.5e9 gives y2 -25.
                        float rawStep = GetRawStep(segment);
                        float y2 = GetResultantY2(segment, stopFrequency, rawStep);
                        float y1 = GetResultantY1(segment, startFrequency, rawStep);
                        // This is the slope recomputed from the clipped ends; for the example
                        // above it is (-25 - -15) / 1e9 = -1e-8.
                        float resultantStep = GetResultantSteps(stopFrequency, startFrequency, y2, y1);

                        // With a zero slope y stays 0, so every index in the range gets
                        // segment.Y1.
                        if (resultantStep == 0)
                        {
                            float y = 0;
                            float startY = segment.Y1;
                            for (int i = (int)segment.StartIndex; i <= (int)segment.StopIndex; i++)
                            {
                                float newY = startY + y;
                                if (this.IsExceedMinMaxLimit(boundaryPointList[i], newY))
                                {
                                    boundaryPointList[i] = new PointF((float)i, newY);
                                }
                                y = y + resultantStep;
                            }
                        }
                        else
                        {
                            // Starting from y1, each step adds the axis gap to the next data point
                            // times the slope, so the values follow uneven axis spacing rather
                            // than equal index steps.
                            float y = 0;
                            float startY = y1;
                            for (int i = (int)segment.StartIndex; i <= (int)segment.StopIndex; i++)
                            {
                                float newY = startY + y;
                                if (this.IsExceedMinMaxLimit(boundaryPointList[i], newY))
                                {
                                    boundaryPointList[i] = new PointF((float)i, newY);
                                }
                                // guard if we are up to the last point.
                                if ((i + 1) < indexes.Count) 
                                {
                                    // Get the linear frequencies for the next two points; Then get the change in Frequencies, then in Power; 
                                    double dCurrentFreq = axisValues[indexes[i + 1]];
                                    double dPreviousFreq = axisValues[indexes[i]];
                                    double df = dCurrentFreq - dPreviousFreq;
                                    float stepdYdX = (float)df * resultantStep;
                                    y = y + stepdYdX;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A segment whose StopIndex is not above StartIndex writes only Y1 at its
                        // StartIndex.
                        float y = segment.Y1;
                        int start = (int)segment.StartIndex;
                        if (this.IsExceedMinMaxLimit(boundaryPointList[start], y))
                        {
                            boundaryPointList[start] = new PointF((float)start, y);
                        }
                    }
                }
            }


            // This is the same run-splitting pass as in GetLimitLines_org.
            LineProcessState state = LineProcessState.SearchStart;
            List<PointF> buffer = new List<PointF>(pointNumber);
            
            foreach (PointF point in boundaryPointList)
            {
                switch (state)
                {
                    case LineProcessState.SearchStart:
                        if (IsAboveBelowBoundaryPoint(point))
                        {
                            buffer = new List<PointF>(pointNumber);
                            buffer.Add(point);
                            state = LineProcessState.SearchStop;
                        }
                        break;
                    case LineProcessState.SearchStop:
                        if (IsAboveBelowBoundaryPoint(point))
                        {
                            buffer.Add(new PointF(point.X, point.Y));
                        }
                        else
                        {
                            LimitLinelist.Add(buffer);
                            state = LineProcessState.SearchStart;
                        }
                        break;
                }
            }
           
            if (state == LineProcessState.SearchStop)
            {
                LimitLinelist.Add(buffer);
            }
            
            // Unlike GetLimitLines_org, the added point also copies the first point's X, so a
            // one-point final run becomes two identical points.
            if (buffer.Count < 2 & buffer.Count > 0)
            {
                PointF firtPoint = buffer[0];
                PointF p = new PointF(firtPoint.X, firtPoint.Y);
                buffer.Add(p);
            }

            return LimitLinelist;
        }

        /// <summary>
        /// Returns the change in Y over the change in axis value between the clipped segment's
        /// first and last data points.
        /// </summary>
        private float GetResultantSteps(double stopFrequency, double startFrequency, float y2, float y1)
        {
            double dDeltaF = stopFrequency - startFrequency;
            return System.Convert.ToSingle((y2 - y1) / dDeltaF);
        }

        /// <summary>
        /// Computes the segment's slope from its X1,Y1 and X2,Y2 end points in double, then narrows
        /// it to float.
        /// </summary>
        static private float GetRawStep(ObneTec.ILimitSegment segment)
        {
            double deltaX = (segment.X2 - segment.X1);
            return System.Convert.ToSingle((segment.Y2 - segment.Y1) / deltaX);
        }

        /// <summary>
        /// When the first data point lies after X1, Y1 is moved along the slope to startFrequency;
        /// otherwise Y1 is returned unchanged.
        /// </summary>
        static private float GetResultantY1(ObneTec.ILimitSegment segment, double startFrequency, float rawStep)
        {
            float resultantY1 = segment.Y1;
            if (startFrequency > segment.X1)
            {
                double deltaX1 = (startFrequency - segment.X1);
                float stepDa = System.Convert.ToSingle((deltaX1 * rawStep));
                if (rawStep < 0)
                {
                    resultantY1 = segment.Y1 + stepDa;
                }
                else
                {
                    resultantY1 = segment.Y1 + stepDa;
                }
            }
            return resultantY1;
        }

        /// <summary>
        /// When the last data point lies before X2, Y2 is moved back along the slope to
        /// stopFrequency; otherwise Y2 is returned unchanged.
        /// </summary>
        static private float GetResultantY2(ObneTec.ILimitSegment segment, double stopFrequency, float rawStep)
        {
            float resultantY2 = segment.Y2;
            if (stopFrequency < segment.X2)
            {
                double deltaX2 = (segment.X2 - stopFrequency);
                float stepDb = System.Convert.ToSingle((deltaX2 * rawStep));
                if (rawStep < 0)
                {
                    resultantY2 = segment.Y2 - stepDb;
                }
                else
                {
                    resultantY2 = segment.Y2 - stepDb;
                }
            }

            return resultantY2;
        }
    }

    class UpperLimitHelper : LimitHelper
    {
        protected override bool IsTargetTestType(ObneTec.ILimitSegment segment)
        {
            return segment.TestType == ObneTec.MTEnum.LimitTestType.Upper;
        }

        /// <summary>
        /// Y 1000 is the no-limit sentinel for upper limits, and X 0 marks an untouched point,
        /// since written points carry their index as X.
        /// </summary>
        protected override List<PointF> GetBoundaryPointsBuffer(int numPoints)
        {
            List<PointF> boundaryPointList = new List<PointF>(numPoints);
            for (int i = 0; i < numPoints; i++)
            {
                boundaryPointList.Add(new PointF(0, 1000));
            }
            return boundaryPointList;
        }

        /// <summary>
        /// A point carries a limit only when its Y is below the sentinel, so upper segment values
        /// of 1000 or more never appear in a run.
        /// </summary>
        protected override bool IsAboveBelowBoundaryPoint(PointF point)
        {
            return point.Y < 1000;
        }

        /// <summary>
        /// A new value replaces the stored one only when it is lower, so overlapping upper segments
        /// keep the lowest value.
        /// </summary>
        protected override bool IsExceedMinMaxLimit(PointF point, float y)
        {
            return (point.Y > y);
        }
    }

    class LowerLimitHelper : LimitHelper
    {
        protected override bool IsTargetTestType(ObneTec.ILimitSegment segment)
        {
            return segment.TestType == ObneTec.MTEnum.LimitTestType.Lower;
        }

        /// <summary>
        /// Y -1000 is the no-limit sentinel for lower limits, the mirror of the upper helper.
        /// </summary>
        protected override List<PointF> GetBoundaryPointsBuffer(int numPoints)
        {
            List<PointF> boundaryPointList = new List<PointF>(numPoints);
            for (int i = 0; i < numPoints; i++)
            {
                boundaryPointList.Add(new PointF(0, -1000));
            }
            return boundaryPointList;
        }

        /// <summary>
        /// A point carries a limit only when its Y is above the sentinel, so lower segment values
        /// of -1000 or less never appear in a run.
        /// </summary>
        protected override bool IsAboveBelowBoundaryPoint(PointF point)
        {
            return point.Y > -1000;
        }

        /// <summary>
        /// A new value replaces the stored one only when it is higher, so overlapping lower
        /// segments keep the highest value.
        /// </summary>
        protected override bool IsExceedMinMaxLimit(PointF point, float y)
        {
            return (point.Y < y);
        }
    }
}
