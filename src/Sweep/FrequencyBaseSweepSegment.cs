/*
 * Handles range-checked frequency editing for one segment of a segmented sweep, keeping a gap of
 * 10 between this segment and its neighbours and staying inside the parent's MinFreq/MaxFreq. The
 * Validate* methods work out corrected start, stop, step or CW values through ref parameters and
 * return false when they had to clamp. The Set* methods apply those corrected values to the shared
 * fields startFrequency, stopFrequency, stepSize, freqNumPoints and cwFreq. They keep the parent's
 * total point count in step and signal the parent through InformParentOfChange. Where a clamp
 * occurred they throw VNAArgumentException only after the clamped values are in place. A second
 * class holds plain segment values with no checks and can be passed to one of the constructors.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using ObneTec.Sweep;
using ObneTec;
using VallaLio.Impl.ActionClass;
using ObneTec.VNAException;

namespace VallaLio.Impl.Sweep
{
    /// <summary>
    /// A segment that may not overlap its neighbours: start, stop and CW frequency are pushed or
    /// capped against the previous segment's stop and the next segment's start.
    /// </summary>
    [Serializable]
    internal class FrequencyBaseSweepSegment : FrequencySweepSegment, ISerializable
    {
        /// <summary>
        /// Each constructor forwards its arguments unchanged to FrequencySweepSegment; this class
        /// adds no fields of its own.
        /// </summary>
        public FrequencyBaseSweepSegment(SegmentedSweepBase parent, uint num, MTEnum.NIVNAModel enumNIVNAModel, IIApplicationAccessPoint appAP)
            : base(parent, num, enumNIVNAModel, appAP)
        {
        }

        public FrequencyBaseSweepSegment(SegmentedSweepBase parent, uint num, double start, double stop, int points, int maxPorts, MTEnum.NIVNAModel enumNIVNAModel, IIApplicationAccessPoint appAP)
            : base(parent, num, start, stop, points, maxPorts, enumNIVNAModel, appAP)
        {
        }

        public FrequencyBaseSweepSegment(SegmentedSweepBase parent, uint num, double start, double stop, int points, int maxPorts, FrequencySweepSegment prev, MTEnum.NIVNAModel enumNIVNAModel, IIApplicationAccessPoint appAP)
            : base(parent, num, start, stop, points, maxPorts, prev, enumNIVNAModel, appAP)
        {
        }

        public FrequencyBaseSweepSegment(SegmentedSweepBase parent, FrequencySweepSegment seg, int maxPorts, MTEnum.NIVNAModel enumNIVNAModel, IIApplicationAccessPoint appAP)
            : base(parent, seg, maxPorts, enumNIVNAModel, appAP)
        {
        }

        public FrequencyBaseSweepSegment(BlankFrequencySweepSegment seg, int maxPorts, float min, float max, MTEnum.NIVNAModel enumNIVNAModel, IIApplicationAccessPoint appAP)
            : base(seg, maxPorts, min, max, enumNIVNAModel, appAP)
        {
        }

        /// <summary>
        /// Same as the copy constructor above, but without a model value.
        /// </summary>
        public FrequencyBaseSweepSegment(SegmentedSweepBase parent, FrequencySweepSegment seg, int maxPorts, IIApplicationAccessPoint appAp)
            : base(parent, seg, maxPorts, appAp)
        {
        }

        #region ISerializable Members
        /// <summary>
        /// Deserialization constructor; all state is restored by the base class.
        /// </summary>
        protected FrequencyBaseSweepSegment(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }


        /// <summary>
        /// Any exception from the base is written to the event log and not rethrown, so the caller
        /// of GetObjectData does not see the failure.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of FrequencyBaseSweepSegment.cs", ex);
            }
        }
        #endregion

        #region FrequencySweepSegment Abstract Method Implementation

        /// <summary>
        /// Largest step that still fits the current point count between the lowest and highest
        /// frequencies this segment may use. For example, with a previous stop of 100, a next start
        /// of 500 and 5 points: start = 110, maxStop = 490, step = (490 - 110) / 4 = 95. A nonzero
        /// range over one point divides by zero and gives infinity, which is reported as 0.
        /// </summary>
        protected override double GetMaxStepSize()
        {
            double start;
            if (prevSegment == null)
            {
                start = startFrequency;
            }
            else
            {
                // The lowest usable start keeps the same 10 gap above the previous segment that
                // ValidateStart enforces.
                start = PrevSegment.StopFreq + 10d;
            }
            double maxStop;
            if (nextSegment == null)
            {
                maxStop = Parent.MaxFreq;
            }
            else
            {
                // The highest usable stop stays 10 below the next segment's start.
                maxStop = NextSegment.StartFreq - 10d;
            }
            double stepSize = (maxStop - start) / (GetNumPoints() - 1);
            if (double.IsInfinity(stepSize))
            {
                stepSize = 0;
            }

            return stepSize;
        }

        /// <summary>
        /// Same upper bound as GetMaxStepSize, but measured from the current StartFreq. A step
        /// change therefore only moves the stop, never the start. ValidateStepSize uses it as the
        /// upper limit.
        /// </summary>
        protected double GetMaxStepSizeKeepingStart()
        {
            double start = StartFreq;
            double maxStop;
            if (nextSegment == null)
            {
                maxStop = Parent.MaxFreq;
            }
            else
            {
                maxStop = NextSegment.StartFreq - 10d;
            }
            double stepSize = (maxStop - start) / (GetNumPoints() - 1);
            if (double.IsInfinity(stepSize))
            {
                stepSize = 0;
            }
            return stepSize;
        }

        /// <summary>
        /// A CW segment sits at a single frequency, so one point is enough. A swept segment needs
        /// two points to span a start and a stop.
        /// </summary>
        protected override int GetMinPoint()
        {
            if (CwMode)
            {
                return 1;
            }

            return 2;            
        }

        /// <summary>
        /// Start rules: if the new start reaches or passes the current stop, the stop is pushed to
        /// start + 10, and the start is capped so that pushed stop still fits. Otherwise the start
        /// is raised to 10 above the previous segment's stop, or to MinFreq for a first segment.
        /// Example: stop 800, next start 1000, value 995; 995 &gt;= 990, so start becomes 980, stop
        /// 990, and false is returned.
        /// </summary>
        protected override bool ValidateStart(double value, ref double start, ref double stop)
        {
            double tempStart = value;
            bool retVal = true;
            if (tempStart >= stop)
            {
                if (nextSegment != null)
                {
                    if (tempStart >= nextSegment.ActualStartFreq - 10d)
                    {
                        // Capping at next start - 20 lets the pushed stop (start + 10) land
                        // exactly 10 below the next segment.
                        tempStart = nextSegment.ActualStartFreq - 20d;
                        retVal = false;
                    }

                    stop = tempStart + 10d;
                }
                else
                {
                    if (tempStart >= Parent.MaxFreq)
                    {
                        // For the last segment the start is capped at MaxFreq - 10, so the pushed
                        // stop lands exactly on MaxFreq.
                        tempStart = Parent.MaxFreq - 10d;
                        stop = tempStart + 10d;
                        retVal = false;
                    }
                    else
                    {
                        stop = tempStart + 10d;
                    }
                }
            }
            else
            {

                if (prevSegment != null)
                {
                    if (tempStart <= prevSegment.ActualStopFreq)
                    {
                        tempStart = prevSegment.ActualStopFreq + 10d;
                        retVal = false;
                    }
                }
                else
                {
                    // Raising the start to MinFreq does not set retVal to false, so the caller
                    // does not throw for this clamp.
                    if (tempStart < Parent.MinFreq)
                    {
                        tempStart = Parent.MinFreq;
                    }
                }
            }

            start = tempStart;
            return retVal;
        }

        /// <summary>
        /// Stop rules, the mirror of ValidateStart. If the new stop is at or below the current
        /// start, the start is pulled down to stop - 10, and the stop is floored at previous stop +
        /// 20 or MinFreq + 10. Otherwise the stop is capped at next start - 10, or silently at
        /// MaxFreq. Example: previous stop 100, start 300, value 105; 105 &lt;= 110, so stop
        /// becomes 120, start 110, and false is returned.
        /// </summary>
        protected override bool ValidateStop(double value, ref double start, ref double stop)
        {
            bool retVal = true;
            double tempStop = value;
            if (tempStop <= start)
            {
                if (prevSegment != null)
                {
                    if (tempStop <= prevSegment.ActualStopFreq + 10d)
                    {
                        tempStop = prevSegment.ActualStopFreq + 20d;
                        retVal = false;
                    }

                    start = tempStop - 10d;
                }
                else
                {
                    if (tempStop <= Parent.MinFreq)
                    {
                        tempStop = Parent.MinFreq + 10d;
                        start = tempStop - 10d;
                        retVal = false;
                    }
                    else
                    {
                        start = tempStop - 10d;
                    }
                }
            }
            else
            {

                if (NextSegment != null)
                {
                    if (tempStop >= NextSegment.ActualStartFreq)
                    {
                        tempStop = NextSegment.ActualStartFreq - 10d;
                        retVal = false;
                    }
                }
                else
                {
                    if (tempStop > Parent.MaxFreq)
                    {
                        tempStop = Parent.MaxFreq;
                    }
                }
            }

            stop = tempStop;
            // The CW frequency follows whatever start results. A stop edit that drags the start
            // down also moves cwFreq.
            if (cwFreq != start)
            {
                cwFreq = start;
            }

            return retVal;
        }

        /// <summary>
        /// Keeps the step between MinStepSize and the largest step that fits from the current start
        /// to the upper limit. Returns false and writes the bound whenever the request is outside
        /// that range.
        /// </summary>
        protected override bool ValidateStepSize(double value, ref double stepSize)
        {
            bool retVal = true;
            if (value < MinStepSize)
            {
                stepSize = MinStepSize;
                retVal = false;
            }
            else if (value > GetMaxStepSizeKeepingStart())
            {
                stepSize = GetMaxStepSizeKeepingStart();
                retVal = false;
            }
            else
            {
                stepSize = value;
            }

            return retVal;
        }

        /// <summary>
        /// Changes the point count. In CW mode only 1 is accepted. Otherwise ValidateNumPoint
        /// checks the request against the limits. In KeepStepSize mode the count is then cut to
        /// what fits at the current step, and the stop is moved. In KeepSpan mode the helper
        /// recomputes the step instead. The finally block applies the resulting count and notifies
        /// the parent with full reconfiguration flags, whether or not an exception was thrown.
        /// </summary>
        protected override void SetNumPoints(int value)
        {
            bool retVal = true;
            int origNumPoints = NumPoints;
            // Starting from the current count means the finally block makes no point adjustment
            // when nothing assigns a new count.
            int tempNumPoints = freqNumPoints;
            try
            {
                int myMaxPoints;
                // The model chooses the point ceiling: 3201 or 20001 for those two models, 25000
                // for any other.
                if (m_NIVNAModel == MTEnum.NIVNAModel.VNAType3201)
                {
                    myMaxPoints = 3201;
                }
                else if (m_NIVNAModel == MTEnum.NIVNAModel.VNAType20001)
                {
                    myMaxPoints = 20001;
                }
                else
                {
                    myMaxPoints = 25000;
                }

                if (cwMode)
                {
                    // The count is set to 1 before the check, so even a rejected request leaves a
                    // CW segment at one point once the finally block runs.
                    tempNumPoints = 1;
                    if (value != 1)
                    {
                        retVal = false;
                        if (retVal == false)
                        {
                            throw new VNAArgumentException(ExceptionEnum.AC_E_INVALIDARG, "1 point max in cw mode", "Not Allowed.");
                        }
                    }
                }
                else
                {
                    retVal = ValidateNumPoint(value, ref tempNumPoints);
                    // KeepStepSize: the step stays fixed and the stop moves with the count,
                    // limited by the next segment or the parent's MaxFreq.
                    if (VariableSpanType == MTEnum.VariableSpanTypeEnum.KeepStepSize)  // so keep step size
                    {
                        int maxPtsAvail = myMaxPoints;
                        
                        double temp = ActualStepSize;
                        double stop = stopFrequency;
                        if (nextSegment != null)
                        {
                            // Here the limit sits MinStepSize below the next segment's start,
                            // rather than the gap of 10 used by the validators.
                            stop = nextSegment.StartFreq - MinStepSize;
                        }
                        else
                        {
                            stop = Parent.MaxFreq;
                        }

                        // Number of points that fit at the current step. For example, start 100,
                        // limit 195 and step 10 give 95 / 10 + 1 = 10.5.
                        double tempStopPts = ((stop - startFrequency) / stepSize + 1);

                        // The ratio is truncated, so the last point stays at or below the limit. A
                        // zero step makes the ratio infinite or NaN, and the conversion then
                        // throws an OverflowException, which is logged rather than rethrown.
                        long ll1 = System.Convert.ToInt64(Math.Floor(tempStopPts));

                        // The model ceiling is only lowered by the fit calculation, never raised.
                        if (ll1 < myMaxPoints)
                        {
                            maxPtsAvail = System.Convert.ToInt32(ll1);
                        }

                        if (tempNumPoints > maxPtsAvail)
                        {
                            tempNumPoints = maxPtsAvail;
                            retVal = false;
                        }

                        // The stop is recomputed so the span is an exact multiple of the step. For
                        // example, 10 points at step 10 from 100 give a stop of 190.
                        stopFrequency = (tempNumPoints - 1) * stepSize + startFrequency;
                    }
                    else
                    {
                        // KeepSpan: start and stop stay fixed. tempNumPoints and stepSize are
                        // passed by ref, so the helper may change both.
                        ActionHelper.FindStepSize(startFrequency, stopFrequency, tempNumPoints - 1, ref tempNumPoints, ref stepSize);
                    }

                    if (retVal == false)
                    {
                        throw new VNAArgumentException(ExceptionEnum.AC_E_INVALIDARG, "Point for segment exceed max or is less than min.", "Not Allowed.");
                    }
                }
            }
            catch (VNAArgumentException ex)
            {
                // Argument errors go back to the caller, while other exceptions are only logged
                // below. Either way the finally block applies the count.
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in numpoints of linearSegSweep.", ex);
            }
            finally
            {
                if (freqNumPoints != tempNumPoints)
                {
                    // The parent receives only the difference. Going from 10 to 7 points adds -3
                    // to its total.
                    int adjPoints = tempNumPoints - freqNumPoints;
                    freqNumPoints = tempNumPoints;
                    Parent.AdjustTotalPoints(adjPoints);
                }
                // indicate state change.
                InformParentOfChange(true, ActionBitField.Flag.UpdateFreqList | ActionBitField.Flag.SendFreqList |
        ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendSegSweepConfig |
        ActionBitField.Flag.SendFreqIndex | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer |
        ActionBitField.Flag.ResetAvgCount | ActionBitField.Flag.UpdateRcvrFreqList);
            }
        }

        
        /// <summary>
        /// Works out where the segment must sit for a requested CW frequency. At or above the
        /// current stop, the frequency is capped at next start - 20 or MaxFreq - 10, and the
        /// segment becomes [cw, cw + 10]. At or below the start, it is raised to previous stop + 10
        /// or MinFreq. Unlike ValidateStart, the MinFreq clamp here returns false. Example: stop
        /// 500, no next segment, MaxFreq 1000, request 1200 gives 990, start 990, stop 1000, false.
        /// </summary>
        private bool ValidateCWFreq(ref double newCwFreq, ref double start, ref double stop)
        {
            double tempCwFreq = newCwFreq;
            bool retVal = true;
            if (tempCwFreq >= stopFrequency)
            {
                if (nextSegment != null)
                {
                    if (tempCwFreq >= nextSegment.ActualStartFreq - 10d)
                    {
                        tempCwFreq = nextSegment.ActualStartFreq - 20d;
                        retVal = false;
                    }
                }
                else
                {
                    if (tempCwFreq >= Parent.MaxFreq)
                    {
                        tempCwFreq = Parent.MaxFreq - 10d;
                        retVal = false;
                    }
                    else
                    {
                        retVal = true;
                    }
                }

                start = tempCwFreq;
                stop = tempCwFreq + 10d;
            }
            else
            {
                if (tempCwFreq <= startFrequency)
                {
                    if (prevSegment != null)
                    {
                        if (tempCwFreq < prevSegment.ActualStopFreq + 10d)
                        {
                            tempCwFreq = prevSegment.ActualStopFreq + 10d;
                            retVal = false;
                        }
                    }
                    else
                    {
                        if (tempCwFreq < Parent.MinFreq)
                        {
                            tempCwFreq = Parent.MinFreq;
                            retVal = false;
                        }
                        else
                        {
                            retVal = true;
                        }
                    }
                    start = tempCwFreq;
                    // Outside CW mode a low CW frequency only moves the start, so the segment
                    // keeps a span.
                    if (cwMode)
                    {
                        stop = tempCwFreq + 10d;
                    }
                }
                else
                {
                    retVal = true;
                    start = tempCwFreq;
                    if (cwMode)
                    {
                        stop = tempCwFreq + 10d;
                    }
                }
            }

            newCwFreq = tempCwFreq;
            return retVal;
        }

        /// <summary>
        /// Two paths, chosen by the parent's calibration check. When editing is allowed, the value
        /// is validated and out-of-range input throws after clamping. Otherwise the value is
        /// snapped to the nearest FreqList entry between the entries closest to the current start
        /// and stop, and the bounds stay unchanged. The finally block stores the result and
        /// notifies the parent in both cases.
        /// </summary>
        internal override void SetCwFreq(double value)
        {
            bool retVal = true;
            double start = startFrequency;
            double stop = stopFrequency;
            try
            {
                if (Parent.CheckIFAllowDueToCal() == true)
                {
                    retVal = ValidateCWFreq(ref value, ref start, ref stop);
                    if (retVal == false)
                    {
                        throw new VNAArgumentException(ExceptionEnum.AC_E_GENRANGE, "CW Freq entered exceed that allow within current segment.", "GenRange Error.");
                    }
                }
                else
                {
                    // find the nearest freq from freqlist.
                    int min = ActionHelper.FindClosestPositionalValue(startFrequency, Parent.FreqList, 0);
                    // max + 1 is passed as the upper bound so the entry nearest the stop is
                    // included in the search below.
                    int max = ActionHelper.FindClosestPositionalValue(stopFrequency, Parent.FreqList, 0);
                    ActionHelper.FindClosestPositionalValue(value, Parent.FreqList, min, max + 1);
                    double val =
                      Parent.FreqList[ActionHelper.FindClosestPositionalValue(value, Parent.FreqList, min, max + 1)];
                    value = val;
                }
            }
            catch (VNAArgumentException ex)
            {
                throw ex;
            }
            finally
            {
                if (cwFreq != value)
                {
                    cwFreq = value;
                }
                // Only bounds that actually changed are written, so an unchanged start or stop
                // triggers no further property logic.
                if (start != startFrequency)
                {
                    StartFreq = start;
                }
                if (stop != stopFrequency)
                {
                    StopFreq = stop;
                }
                InformParentOfChange(true, ActionBitField.Flag.SegSweepFreqAction);
            }
        }

        /// <summary>
        /// Moves the start. cwFreq follows the new value first. ValidateStart then writes straight
        /// into startFrequency and stopFrequency through the ref arguments. The span mode decides
        /// whether the step or the stop adapts. The parent is notified only if the start or the CW
        /// frequency changed.
        /// </summary>
        protected override void SetStartFreq(double value)
        {
            bool cwChange = false;
            if (cwFreq != value)
            {
                cwFreq = value;
                cwChange = true;
            }
            bool retVal = true;
            double origStart = startFrequency;

            try
            {
                // The fields are passed by ref, so they are already updated when the throw below
                // happens.
                retVal = ValidateStart(value, ref startFrequency, ref stopFrequency);
                if (VariableSpanType == MTEnum.VariableSpanTypeEnum.KeepSpan)
                {
                    stepSize = CalculateStepSize(startFrequency, stopFrequency, ref freqNumPoints);
                }
                else
                {
                    double tempStop = stopFrequency;
                    // KeepStepSize: the stop that keeps the step is (points - 1) * step past the
                    // new start. When that exceeds the limits, the point count is truncated to
                    // what still fits. For example, with a step of 10 and a start moved to 50 and
                    // a limit at 130, 12 points would reach 160; this is capped to 130, giving
                    // (130 - 50) / 10 + 1 = 9 points and a stop of 130.
                    tempStop = (freqNumPoints - 1) * stepSize + startFrequency;
                    double newTempStop = tempStop;
                    // ValidateStop can also lower startFrequency when the computed stop is not
                    // above it, and it resets cwFreq to the start.
                    retVal = ValidateStop(newTempStop, ref startFrequency, ref newTempStop);
                    if (newTempStop != tempStop)
                    {
                        // The cast truncates, so only whole steps that fit below the clamped stop
                        // are kept.
                        freqNumPoints = (int)((newTempStop - startFrequency) / stepSize) + 1;
                    }
                    stopFrequency = (freqNumPoints - 1) * stepSize + startFrequency;
                }
                if (retVal == false)
                {
                    throw new VNAArgumentException(ExceptionEnum.AC_E_GENRANGE, "Start entered is not valid.", "GenRange Error.");
                }
            }
            catch (VNAArgumentException ex)
            {
                throw ex;
            }
            finally
            {
                if (startFrequency != origStart || cwChange)
                {
                    InformParentOfChange(true, ActionBitField.Flag.SegSweepFreqAction);
                }
            }
        }

        /// <summary>
        /// Switches CW mode. On a change, the point count is forced to 1 or 2. If calibration
        /// allows it, entering CW also shrinks a wider span to 10 above the start. An unchanged
        /// mode still notifies the parent, with false as the first argument.
        /// </summary>
        internal override void SetCwMode(bool mode)
        {
            try
            {
                if (cwMode != mode)
                {
                    // The flag is set before SetNumPoints so that call takes the CW branch and
                    // accepts a count of 1.
                    cwMode = mode;
                    if (cwMode)
                    {
                        SetNumPoints(1);
                    }
                    else
                    {
                        // Leaving CW mode resets the count to 2, the minimum for a swept segment.
                        SetNumPoints(2);
                    }

                    if ((mode == true) && (Parent.CheckIFAllowDueToCal() == true) && (StopFreq - StartFreq > 10d))
                    {
                        StopFreq = StartFreq + 10d;
                    }

                    InformParentOfChange(true, ActionBitField.Flag.SegSweepFreqAction);
                }
                else
                {
                    InformParentOfChange(false, ActionBitField.Flag.SegSweepFreqAction);
                }
            }
            catch (VNAArgumentException ex)
            {
                throw ex;
            }
        }
        #endregion
    }

    /// <summary>
    /// Plain holder of segment values for IFrequencySweepSegment. Its setters store values as given
    /// with no range checks. It defaults to 15 frequency points, 1 CW point and KeepSpan. StepSize,
    /// and setting NumPoints, always throw.
    /// </summary>
    internal class BlankFrequencySweepSegment : IFrequencySweepSegment
    {
        bool cwMode;
        double start;
        double stop;
        double cwFreq;
        bool isActive;
        int avg;
        double ifbw;
        int numPoints = 15;
        uint segNum;
        int cwPoints = 1;
        ObneTec.MTEnum.VariableSpanTypeEnum spanType =
            ObneTec.MTEnum.VariableSpanTypeEnum.KeepSpan;
        ISegPortPowerCollection powerCollections;
        bool isDiscrete;

        /// <summary>
        /// Start, stop, CW frequency, averaging and IFBW start at zero; only the port power
        /// collection is sized here, from maxPorts.
        /// </summary>
        public BlankFrequencySweepSegment(uint num, int maxPorts)
        {
            this.segNum = num;
            this.powerCollections = new SegPortPowerCollection(maxPorts);
            this.isDiscrete = false;
        }

        public BlankFrequencySweepSegment(uint num, int maxPorts, float srcPwr, float min, float max)
        {
            this.segNum = num;
            this.powerCollections = new SegPortPowerCollection(maxPorts, srcPwr, min, max);
            this.isDiscrete = false;
        }
        #region IFrequencySweepSegment Members

        /// <summary>
        /// Reports the count that matches the current mode, cwPoints in CW mode and numPoints
        /// otherwise. The two counts are set through CwNumPoints and FreqNumPoints.
        /// </summary>
        public int NumPoints
        {
            get
            {
                if (cwMode)
                {
                    return cwPoints;
                }

                return this.numPoints;
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public double StartFreq
        {
            get
            {
                return this.start;
            }
            set
            {
                this.start = value;
            }
        }

        public double StopFreq
        {
            get
            {
                return this.stop;
            }
            set
            {
                this.stop = value;
            }
        }

        public double StepSize
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public double CwFreq
        {
            get
            {
                return this.cwFreq;
            }
            set
            {
                this.cwFreq = value;
            }
        }

        public bool CwMode
        {
            get
            {
                return this.cwMode;
            }
            set
            {
                this.cwMode = value;
            }
        }

        public bool IsOn
        {
            get
            {
                return this.isActive;
            }
            set
            {
                this.isActive = value;
            }
        }

        public int AveragingFactor
        {
            get
            {
                return this.avg;
            }
            set
            {
                this.avg = value;
            }
        }

        public double SegmentIFBW
        {
            get
            {
                return this.ifbw;
            }
            set
            {
                this.ifbw = value;
            }
        }

        public ObneTec.MTEnum.VariableSpanTypeEnum VariableSpanType
        {
            get
            {
                return this.spanType;
            }
            set
            {
                this.spanType = value;
            }
        }

        public uint SegmentNum
        {
            get
            {
                return this.segNum;
            }
        }

        public ISegPortPowerCollection PowerCollections
        {
            get
            {
                return this.powerCollections;
            }
        }

        /// <summary>
        /// Unlike NumPoints, this always returns the frequency count, whatever the mode.
        /// </summary>
        public int FreqNumPoints
        {
            get
            {
                return this.numPoints;
            }
            internal set
            {
                this.numPoints = value;
            }
        }

        public int CwNumPoints
        {
            get
            {
                return this.cwPoints;
            }
            internal set
            {
                this.cwPoints = value;
            }
        }

        public bool IsDiscrete
        {
            get
            {
                return this.isDiscrete;
            }
            internal set
            {
                this.isDiscrete = value;
            }
        }
        #endregion
    }
}
