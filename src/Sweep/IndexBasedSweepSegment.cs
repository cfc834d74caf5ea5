/*
 * A segment variant whose start and stop are clamped only to the parent's MinFreq/MaxFreq, never
 * to its neighbours. Its step may be negative, so the segment can run downward. StartIndex and
 * StopIndex place its points directly after the previous segment's in one running index. Every
 * constructor except the deserialization one collapses start and stop onto cwFreq in CW mode and
 * copies the frequency count into the CW count. The count setters write both, so the two counts
 * stay equal. Start and CW mode edits first ask the parent to confirm calibration allows them.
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
    [Serializable]
    internal class IndexBasedSweepSegment : FrequencySweepSegment, ISerializable
    {
        #region Constructoring
        public IndexBasedSweepSegment(SegmentedSweepBase parent,
            uint num,
            MTEnum.NIVNAModel enumNIVNAModel,
            IIApplicationAccessPoint appAp)
            : base(parent, num, enumNIVNAModel, appAp)
        {
            // A CW segment sits at one frequency, so start and stop are both set to it. The copy
            // below makes the CW count match the frequency count.
            if (cwMode)
            {
                startFrequency = cwFreq;
                stopFrequency = cwFreq;
            }
            cwPoints = freqNumPoints;
        }

        public IndexBasedSweepSegment(SegmentedSweepBase parent,
            uint num,
            double start,
            double stop,
            int points,
            int maxPorts,
            MTEnum.NIVNAModel enumNIVNAModel,
            IIApplicationAccessPoint appAp)
            : base(parent, num, start, stop, points, maxPorts, enumNIVNAModel, appAp)
        {
            if (cwMode)
            {
                startFrequency = cwFreq;
                stopFrequency = cwFreq;
            }
            cwPoints = freqNumPoints;
        }

        public IndexBasedSweepSegment(SegmentedSweepBase parent,
            uint num,
            double start,
            double stop,
            int points,
            int maxPorts,
            FrequencySweepSegment prev,
            MTEnum.NIVNAModel enumNIVNAModel,
            IIApplicationAccessPoint appAp)
            : base(parent, num, start, stop, points, maxPorts, prev, enumNIVNAModel, appAp)
        {
            if (cwMode)
            {
                startFrequency = cwFreq;
                stopFrequency = cwFreq;
            }
            cwPoints = freqNumPoints;
        }

        public IndexBasedSweepSegment(SegmentedSweepBase parent, FrequencySweepSegment seg, int maxPorts,
          MTEnum.NIVNAModel enumNIVNAModel,
          IIApplicationAccessPoint appAp)
            : base(parent, seg, maxPorts, enumNIVNAModel, appAp)
        {
            if (cwMode)
            {
                startFrequency = cwFreq;
                stopFrequency = cwFreq;
            }
            cwPoints = freqNumPoints;
        }

        public IndexBasedSweepSegment(SegmentedSweepBase parent, FrequencySweepSegment seg, int maxPorts, IIApplicationAccessPoint appAp)
            : base(parent, seg, maxPorts, appAp)
        {
            if (cwMode)
            {
                startFrequency = cwFreq;
                stopFrequency = cwFreq;
            }
            cwPoints = freqNumPoints;
        }

        public IndexBasedSweepSegment(BlankFrequencySweepSegment seg, int maxPorts, float min, float max, MTEnum.NIVNAModel enumNIVNAModel, IIApplicationAccessPoint appAp)
            : base(seg, maxPorts, min, max, enumNIVNAModel, appAp)
        {
            if (cwMode)
            {
                startFrequency = cwFreq;
                stopFrequency = cwFreq;
            }
            cwPoints = freqNumPoints;
        }
        #endregion

        #region ISerializable Members
        /// <summary>
        /// Unlike the other constructors, this one leaves start, stop and the counts exactly as the
        /// base restored them.
        /// </summary>
        protected IndexBasedSweepSegment(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Any exception from the base is logged and not rethrown, so the caller does not see the
        /// failure.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of IndexBasedSweepSegment.cs", ex);
            }
        }
        #endregion

        #region FrequencySweepSegment Abstract Method Implementation

        /// <summary>
        /// The upper limit ignores any neighbour and runs from the start to the parent's MaxFreq.
        /// For example, start 100, MaxFreq 1100 and 11 points give 100. A nonzero range over one
        /// point gives infinity, which is reported as 0.
        /// </summary>
        protected override double GetMaxStepSize()
        {
            double start = startFrequency;
            double maxStop = Parent.MaxFreq;

            double stepSize = (maxStop - start) / (GetNumPoints() - 1);
            if (double.IsInfinity(stepSize))
            {
                stepSize = 0;
            }

            return stepSize;
        }

        /// <summary>
        /// One point is allowed whether or not CW mode is on.
        /// </summary>
        protected override int GetMinPoint()
        {
            return 1;
        }

        /// <summary>
        /// Indices chain through the previous segments. If the previous segment ends at index 9,
        /// this one starts at 10, and with 5 points StopIndex is 14. Each call walks back through
        /// every earlier segment.
        /// </summary>
        public override int StartIndex
        {
            get
            {
                if (prevSegment == null)
                {
                    return 0;
                }
                else
                {
                    return prevSegment.StopIndex + 1;
                }
            }
        }

        public override int StopIndex
        {
            get
            {
                return StartIndex + (NumPoints - 1);
            }
        }

        /// <summary>
        /// The step's magnitude is clamped between MinStepSize and MaxStepSize, and the sign is put
        /// back afterwards so downward sweeps survive. Example: -500 with MaxStepSize 200 becomes
        /// -200, and false is returned.
        /// </summary>
        protected override bool ValidateStepSize(double value, ref double stepSize)
        {
            bool retVal = true;

            bool isNeg = false;
            if (value < 0)
            {
                isNeg = true;
            }
            double absValue = Math.Abs(value);
            if (absValue < this.MinStepSize)
            {
                stepSize = MinStepSize;
                retVal = false;
            }
            else if (absValue > MaxStepSize)
            {
                stepSize = MaxStepSize;
                retVal = false;
            }
            else
            {
                stepSize = absValue;
            }

            if (isNeg)
            {
                stepSize = -1 * stepSize;
            }

            return retVal;
        }

        /// <summary>
        /// Clamps a frequency into [MinFreq, MaxFreq] and writes it to changeVar. Returns false
        /// whenever it had to clamp.
        /// </summary>
        internal bool ValidateStartStop(double value, ref double changeVar)
        {
            bool retVal = true;
            double tempStart = value;
            if (tempStart > Parent.MaxFreq)
            {
                tempStart = Parent.MaxFreq;
                retVal = false;
            }
            else
            {
                if (tempStart < Parent.MinFreq)
                {
                    tempStart = Parent.MinFreq;
                    retVal = false;
                }
            }
            changeVar = tempStart;

            return retVal;
        }

        /// <summary>
        /// Only the start is written. No ordering against the stop is enforced, so the start may
        /// end above the stop.
        /// </summary>
        protected override bool ValidateStart(double value, ref double start, ref double stop)
        {
            bool retVal = true;
            retVal = ValidateStartStop(value, ref start);
            return retVal;
        }

        /// <summary>
        /// Only the stop is written, so the stop may end below the start.
        /// </summary>
        protected override bool ValidateStop(double value, ref double start, ref double stop)
        {
            bool retVal = true;
            retVal = ValidateStartStop(value, ref stop);
            return retVal;
        }

        /// <summary>
        /// Signed step over the current span. Start 500, stop 100 and 5 points give (100 - 500) / 4
        /// = -100. A single point gives a step of 0.
        /// </summary>
        private void CalculateStepSize()
        {
            if (this.NumPoints == 1)
            {
                stepSize = 0;
                return;
            }

            stepSize = (StopFreq - StartFreq) / (NumPoints - 1);
        }

        /// <summary>
        /// The span comes from the StartFreq and StopFreq properties rather than the start and stop
        /// arguments. numPoints is read but never changed.
        /// </summary>
        protected override double CalculateStepSize(double start, double stop, ref int numPoints)
        {
            double value = 0;
            if (numPoints == 1)
            {
                return value;
            }

            return (StopFreq - StartFreq) / (numPoints - 1);
        }

        /// <summary>
        /// Validates the requested count and throws when it is out of range. The finally block then
        /// sets both counts to the validated value, recomputes the step from the current span,
        /// adjusts the parent's total by the difference and always sends full reconfiguration
        /// flags.
        /// </summary>
        protected override void SetNumPoints(int val)
        {
            bool retVal = true;
            // The difference given to the parent is measured from NumPoints, the count the segment
            // currently reports.
            int origVal = this.NumPoints;
            int tempVal = freqNumPoints;
            try
            {
                retVal = ValidateNumPoint(val, ref tempVal);

                if (retVal == false)
                {
                    throw new VNAArgumentException(ExceptionEnum.AC_E_INVALIDARG, "Point for segment exceed max or is less than min.", "Not Allowed.");
                }

                if (retVal == false)
                {
                    throw new VNAArgumentException(ExceptionEnum.AC_E_INVALIDARG, "Point for segment exceed max or is less than min.", "Not Allowed.");
                }
            }
            catch (VNAArgumentException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in numpoints of linearSegSweep.", ex);
            }
            finally
            {
                if (origVal != tempVal)
                {
                    int adj = tempVal - origVal;
                    cwPoints = freqNumPoints = tempVal;
                    CalculateStepSize();
                    Parent.AdjustTotalPoints(adj);
                }

                // indicate state change.
                InformParentOfChange(true, ActionBitField.Flag.UpdateFreqList | ActionBitField.Flag.SendFreqList |
        ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendSegSweepConfig |
        ActionBitField.Flag.SendFreqIndex | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer |
        ActionBitField.Flag.ResetAvgCount | ActionBitField.Flag.UpdateRcvrFreqList);
            }
        }

        /// <summary>
        /// The same MinFreq/MaxFreq clamp, applied in place to the argument.
        /// </summary>
        private bool ValidateMinMaxFreq(ref double value)
        {
            bool retVal = true;
            if (value > Parent.MaxFreq)
            {
                retVal = false;
                value = Parent.MaxFreq;
            }
            else if (value < Parent.MinFreq)
            {
                retVal = false;
                value = Parent.MinFreq;
            }
            return retVal;
        }

        /// <summary>
        /// The clamped value is stored before the throw, so out-of-range input still moves the CW
        /// frequency to the nearest limit. The parent is notified either way.
        /// </summary>
        internal override void SetCwFreq(double value)
        {
            try
            {
                bool retVal = ValidateMinMaxFreq(ref value);
                cwFreq = value;
                if (retVal == false)
                {
                    throw new VNAArgumentException(ExceptionEnum.AC_E_GENRANGE, "Value exceed min/max.", "Genrange");
                }
            }
            catch (VNAArgumentException ex)
            {
                throw ex;
            }
            finally
            {
                InformParentOfChange(true, ActionBitField.Flag.SegSweepFreqAction);
            }
        }

        /// <summary>
        /// Calibration is checked first and may throw before anything changes. In CW mode the value
        /// goes to CwFreq. Otherwise the start is clamped on its own, and the span mode decides
        /// whether the step or the stop adapts.
        /// </summary>
        protected override void SetStartFreq(double value)
        {
            try
            {
                Parent.CheckIfAllowWithCalAndThrowException();
                if (cwMode)
                {
                    this.CwFreq = value;
                }
                else
                {
                    bool retVal = true;
                    double origStart = this.startFrequency;
                    try
                    {
                        retVal = ValidateStart(value, ref startFrequency, ref stopFrequency);
                        if (VariableSpanType == MTEnum.VariableSpanTypeEnum.KeepSpan)
                        {
                            stepSize = CalculateStepSize(startFrequency, stopFrequency, ref freqNumPoints);
                        }
                        else
                        {
                            double tempStop = stopFrequency;
                            // KeepStepSize: the stop is (points - 1) * step past the new start; a
                            // clamp keeps the points that fit. Math.Abs keeps the count positive
                            // when the step is negative.
                            tempStop = (freqNumPoints - 1) * stepSize + startFrequency;


                            double newTempStop = tempStop;
                            retVal = ValidateStop(newTempStop, ref startFrequency, ref newTempStop);
                            if (newTempStop != tempStop)
                            {
                                // This setter writes both counts. Example: start 200, step -50 and
                                // 5 points give a stop of 0. With MinFreq 50 the stop clamps to
                                // 50, so |(50 - 200) / -50| + 1 = 4 points, the stop becomes 50,
                                // and the call then throws.
                                FreqNumPoints = Math.Abs((int)((newTempStop - startFrequency) / stepSize)) + 1;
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
                        if (startFrequency != origStart)
                        {
                            // indicate state change.
                            InformParentOfChange(true, ActionBitField.Flag.SegSweepFreqAction);
                        }
                    }
                }
            }
            catch (VNAArgumentException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Only the flag changes here. The point count and span are left as they are, unlike in the
        /// other segment class.
        /// </summary>
        internal override void SetCwMode(bool mode)
        {
            try
            {
                Parent.CheckIfAllowWithCalAndThrowException();
                if (cwMode != mode)
                {
                    cwMode = mode;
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

        /// <summary>
        /// Both count setters write the frequency count and the CW count together, so NumPoints is
        /// the same in either mode.
        /// </summary>
        public override int FreqNumPoints
        {
            get
            {
                return freqNumPoints;
            }
            internal set
            {
                freqNumPoints = cwPoints = value;
            }
        }

        public override int CwNumPoints
        {
            get
            {
                return cwPoints;
            }
            internal set
            {
                cwPoints = freqNumPoints = value;
            }
        }
        #endregion
    }
}
