/*
 * Runs the group-delay stage of a trace's post-processing. It holds the on/off state, a smoothing
 * aperture given as a percentage of the parent trace's point count, and the number of points that
 * aperture spans. Changing the aperture recomputes the point count: the floor of points times the
 * percentage, made odd unless it is 2, and never below 2. Changing the aperture or the on state
 * requests a sweep restart through the action class, and each setter raises its change event with
 * the channel number and app name. PerformProcessing hands the math to the calibration module,
 * which updates the display start/stop range, and processes a regenerated memory trace before the
 * live data.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using CenterSpace.NMath.Core;
using System;
using ObneTec;
using ObneTec.VNAException;

namespace VallaLio.Impl.PostProcessing
{
    [Serializable]
    internal class GroupDelay : PostProcessingControlBase,
         ObneTec.PostProcessing.IGroupDelay,
         System.Runtime.Serialization.ISerializable
    {
        
        #region Private Variables

        /// <summary>
        /// Percent of the trace's points covered by the aperture; 1.0 means 1%.
        /// </summary>
        private float aperturePercentage = 1.0f;
        private int groupDelayPoints = 1;
        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<float>> smoothingAperturePercentageEvent;
        private EventHandler<ThreeParamEventArgs<Int32>> groupDelayPointsEvent;
        private EventHandler<ThreeParamEventArgs<Boolean>> groupDelayIsOnEvent;
        private Validation.Validator<float> percentageValidator;
        private bool groupDelayIsOn = false;
        private int displayStart = 0;
        private int displayStop = 0;
        private IIParentTrace parentTrace;
        private List<FloatComplex> groupDelayBuffer;
        /// <summary>
        /// Set by UpdateMinAllowableAperturePercentage to 100 / NumPoints, the percentage a single
        /// point represents.
        /// </summary>
        private float minAllowableAperturePercentage;

        #endregion

        #region Events
        public event EventHandler<ThreeParamEventArgs<float>> SmoothingAperturePercentageEvent
        {
            add { smoothingAperturePercentageEvent += value; }
            remove { smoothingAperturePercentageEvent -= value; }
        }

        public event EventHandler<ThreeParamEventArgs<Int32>> GroupDelayPointsChangedEvent
        {
            add { groupDelayPointsEvent += value; }
            remove { groupDelayPointsEvent -= value; }
        }

        public event EventHandler<ThreeParamEventArgs<Boolean>> GroupDelayIsOnChangedEvent
        {
            add { groupDelayIsOnEvent += value; }
            remove { groupDelayIsOnEvent -= value; }
        }
        #endregion

        #region Constructors
        public GroupDelay(ActionClass.IIActionClass action, IIParentTrace parentTrace)
            : base(action)
        {
            this.parentTrace = parentTrace;
            this.groupDelayBuffer = new List<FloatComplex>();
            this.IsATraceProcessing = true;
        }

        /// <summary>
        /// Only the on state, aperture and point count are restored. parentTrace, the validator and
        /// groupDelayBuffer stay null, so NumPoints and the aperture setter throw until Parent and
        /// PercentageValidator are assigned.
        /// </summary>
        private GroupDelay(SerializationInfo info, StreamingContext context)
        {
            try
            {
                this.groupDelayIsOn = info.GetBoolean("GroupDelayIsOn");
                this.aperturePercentage = info.GetSingle("AperturePercentage");
                this.groupDelayPoints = info.GetInt32("GroupDelayPoints");
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of GroupDelay.", e);
                throw e;
            }
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// Writes the same three keys the deserialization constructor reads; renaming a key on one
        /// side breaks restoring saved objects.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("GroupDelayIsOn", this.groupDelayIsOn);
                info.AddValue("AperturePercentage", this.aperturePercentage);
                info.AddValue("GroupDelayPoints", this.groupDelayPoints);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of GroupDelay.", e);
                throw e;
            }
        }

        #endregion
        /// <summary>
        /// Copies the clone's values straight into the fields, bypassing the setters, so no change
        /// events fire and no sweep restart is requested. Failures are logged and swallowed.
        /// </summary>
        internal void InitializeFromClone(ObneTec.PostProcessing.IGroupDelay clone)
        {
            try
            {
                this.groupDelayIsOn = clone.IsOn;
                this.aperturePercentage = clone.SmoothingAperturePercentage;
                this.groupDelayPoints = clone.GroupDelayPoints;
                this.ReallocateGroupDelayBuffer();
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of GroupDelay.", e);
            }
        }

        /// <summary>
        /// Order matters. The aperture is reset first through its setter (validation, point
        /// recalculation, event). The point count is then recomputed from that aperture and written
        /// to the field without an event. IsOn is turned off last. A failure in any step is logged,
        /// and the remaining steps are skipped.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                this.SmoothingAperturePercentage = 1.0f;
                this.groupDelayPoints = GetCalculateGroupDelayPoints();
                this.IsOn = false;
                this.GroupDelayBuffer.Clear();
                this.ReallocateGroupDelayBuffer();
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of GroupDelay.", e);
            }
        }

        #region Properties
        internal IIParentTrace Parent
        {
            get { return this.parentTrace; }
            set { this.parentTrace = value; }
        }

        public float MinAllowableAperturePercentage
        {
            set { this.minAllowableAperturePercentage = value; }
            get { return this.minAllowableAperturePercentage; }
        }

        internal Int32 NumPoints { get { return this.Parent.NumPoints; } }

        internal void UpdateMinAllowableAperturePercentage()
        {
            // Example: 201 points gives a minimum of about 0.4975%. The stored minimum is not
            // capped, but the value used to correct the aperture is capped at 20%.
            double minPerc = 100.0 / this.NumPoints;
            this.MinAllowableAperturePercentage = (float)minPerc;
            if (minPerc > 20.0)
                minPerc = 20.0;
            // An aperture below the minimum or above 20% is replaced through the setter, which
            // recalculates points, restarts the sweep and raises the event.
            if ((this.aperturePercentage < minPerc)
                    || (this.aperturePercentage > 20.0f))
                this.SmoothingAperturePercentage = (float)minPerc;
        }

        internal void NumPointsChanged()
        {
            // Nothing is recomputed while group delay is off. With a single point, the parent's
            // graph type is set to none instead of recomputing.
            if (this.IsOn)
            {
                if (this.NumPoints == 1)
                    this.Parent.GraphType = ObneTec.MTEnum.GraphTypeEnum.NoGraph_None;
                else
                {
                    this.UpdateMinAllowableAperturePercentage();
                    this.CalculateGroupDelayPoints();
                }
            }
        }

        private Int32 GetCalculateGroupDelayPoints()
        {
            // Same arithmetic as CalculateGroupDelayPoints, but it only returns the value. For
            // example, 1601 points at 1% floors to 16, which is even and so becomes 15. 201 points
            // at 1% gives 2, which is kept, and a result of 0 or 1 becomes 2.
            Int32 val = (Int32)Math.Floor((double)this.NumPoints
                                         * ((double)this.SmoothingAperturePercentage * 0.01));
            if (val != 2)
                if (this.IsNumEven(val))
                    if (val > 1)
                        val--;
            if (val < 2)
                val = 2;
            return val;
        }

        private void CalculateGroupDelayPoints()
        {
            // Assigns through GroupDelayPoints so the buffer is reallocated and the points event
            // fires. For example, 401 points at 5% gives floor(20.05) = 20, which is reduced to
            // 19.
            Int32 points = (Int32)Math.Floor((double)this.NumPoints
                                             * ((double)this.SmoothingAperturePercentage * 0.01));
            if (points != 2)
                if (this.IsNumEven(points))
                    if (points > 1)
                        points--;
            if (points < 2)
                points = 2;
            this.GroupDelayPoints = points;
        }

        internal Validation.Validator<float> PercentageValidator
        {
            get { return this.percentageValidator; }
            set { this.percentageValidator = value; }
        }

        public float SmoothingAperturePercentage
        {
            get { return this.aperturePercentage; }
            set
            {
                float val = this.aperturePercentage;
                try
                {
                    // A validator that throws anything other than VNAArgumentException skips the
                    // catch. In that case the finally block still runs with val still at the current aperture.
                    this.PercentageValidator.Validate(value, ref val);
                    // Whatever val holds after validation is checked against the minimum. A value
                    // below it is raised to the minimum, and with more than one point the setter
                    // also reports the error.
                    if (val < this.MinAllowableAperturePercentage)
                    {
                        val = this.MinAllowableAperturePercentage; // force valid value
                        if (NumPoints > 1)
                            throw new VNAArgumentException(ExceptionEnum.InvalidStepSizeForGroupDelay, "Stepsize too big.", "Stepsize too big.");
                    }
                }
                catch (VNAArgumentException e)
                {
                    // The error reaches the caller only when no local action is on; otherwise it
                    // is dropped. Either way, the finally block below applies the clamped val.
                    if (!this.ActionClass.LocalAction.AnyOn())
                        throw e;
                }
                finally
                {
                    // This runs even when the exception propagates, so a too-small aperture is
                    // still stored as the minimum. Points are recalculated and a sweep restart is
                    // requested only on an actual change, but the event fires every time with val.
                    if (this.aperturePercentage != val)
                    {
                        this.aperturePercentage = val;
                        this.CalculateGroupDelayPoints();
                        this.SetRestartSweep();
                    }
                    if (this.smoothingAperturePercentageEvent != null)
                        if (this.smoothingAperturePercentageEvent != null)
                            this.smoothingAperturePercentageEvent(this,
                                new ThreeParamEventArgs<float>(val, this.ChanNum, this.AppName));
                }
            }
        }

        public Int32 GroupDelayPoints
        {
            get { return this.groupDelayPoints; }
            internal set
            {
                try
                {
                    // The field is set before reallocation, and the finally block reports the
                    // field even if reallocation failed, so listeners see the stored count.
                    this.groupDelayPoints = value;
                    this.ReallocateGroupDelayBuffer();
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting GroupDelayPoints.", e);
                }
                finally
                {
                    if (this.groupDelayPointsEvent != null)
                        this.groupDelayPointsEvent(this, 
                            new ThreeParamEventArgs<Int32>(this.groupDelayPoints,
                            this.ChanNum, this.AppName));
                }
            }
        }

        private bool IsNumEven(int val)
        {
            bool retVal = false;
            if ((val % 2) == 0)
                retVal = true;
            return retVal;
        }

        #region IPostProcessing Members

        private void SetRestartSweep()
        {
            this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.RestartSweep);
            this.ActionClass.SettingChanges();
        }

        public override bool IsOn
        {
            get { return this.groupDelayIsOn; }
            set
            {
                try
                {
                    // Reallocation and sweep restart happen only on a real change. The finally
                    // block raises the event even when the value is unchanged or the update threw.
                    if (this.groupDelayIsOn != value)
                    {
                        this.groupDelayIsOn = value;
                        this.ReallocateGroupDelayBuffer();
                        this.SetRestartSweep();
                    }
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting IsOn in smoothing.", e);
                }
                finally
                {
                    if (this.groupDelayIsOnEvent != null)
                        this.groupDelayIsOnEvent(this,
                            new ThreeParamEventArgs<bool>(this.groupDelayIsOn,
                            this.ChanNum, this.AppName));
                }
            }
        }

        internal void ReallocateGroupDelayBuffer()
        {
        }

        public override int StartProcessIndex
        {
            get
            {
                int retVal = base.StartProcessIndex;
                // In the S21toS12ToS21 order with smoothing on, processing starts at the smoothing
                // stage's display start instead of the base start. StopProcessIndex applies the
                // same rule with DisplayStop.
                if ((this.Parent.GroupDelayOrder == ObneTec.MTEnum.GroupDelayOrderTypeEnum.S21toS12ToS21)
                    && this.parentTrace.Smoothing.IsOn)
                {
                    retVal = this.parentTrace.Smoothing.DisplayStart;
                }
                return retVal;
            }
        }

        public override int StopProcessIndex
        {
            get
            {
                int retVal = base.StopProcessIndex;
                if ((this.Parent.GroupDelayOrder == ObneTec.MTEnum.GroupDelayOrderTypeEnum.S21toS12ToS21)
                    && this.parentTrace.Smoothing.IsOn)
                {
                    retVal = this.parentTrace.Smoothing.DisplayStop;
                }
                return retVal;
            }
        }

        public override void PerformProcessing()
        {
            try
            {
            
                // With a regenerated memory trace, the memory buffer is processed before the live
                // data. Neither runs while group delay is off.
                if (this.groupDelayIsOn)
                {
                    if (this.Parent.RegenerateMemoryTrace)
                    {
                        this.PerformMemoryGroupDelay();
                        this.PerformGroupDelay();
                    }
                    else
                        this.PerformGroupDelay();
                }
            }
            catch (Exception e)
            {
                // Before rethrowing, a display range that falls at or past the current point count
                // is reset to the process range.
                if ((this.displayStart >= this.NumPoints)
                        || (this.displayStop >= this.NumPoints))
                {
                    this.displayStop = this.StopProcessIndex;
                    this.displayStart = this.StartProcessIndex;
                }
                MtELWrapper.WriteErrorToEventLog("Exception caught in PerformProcessing of GroupDelay.", e);
                throw e;
            }
        }

        private void PerformGroupDelay()
        {
            try
            {
                // unlike S21 delay and elec delay offset, group delay needs start/stop to be inclusive
                if (this.Parent.GroupDelayOrder == MTEnum.GroupDelayOrderTypeEnum.S21toS12ToS21)
                {
                    // In this order, the parent's InOutDataAfterMFGC buffer is passed as both
                    // input and output. The other overload receives no buffer, only the trace
                    // number and ranges.
                    ChannelComponents.BaseCalModule.PerformGroupDelay(
                        (int)this.Parent.TraceNum,
                        ref displayStart, ref displayStop,
                        this.StartProcessIndex, this.StopProcessIndex,
                        this.Parent.InOutDataAfterMFGC,
                        this.Parent.InOutDataAfterMFGC);
                }
                else
                    ChannelComponents.BaseCalModule.PerformGroupDelay(
                        (int)this.Parent.TraceNum,
                        ref displayStart, ref displayStop,
                        this.StartProcessIndex, this.StopProcessIndex);

                // The module may move displayStart or displayStop. An index at or past NumPoints,
                // for example 201 with 201 points, causes both to be replaced by the process
                // range.
                if ((this.displayStart >= this.NumPoints)
                        || (this.displayStop >= this.NumPoints))
                {
                    this.displayStop = this.StopProcessIndex;
                    this.displayStart = this.StartProcessIndex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void PerformMemoryGroupDelay()
        {
            try
            {
                
                // Local copies of the display range are passed, so the memory pass leaves the live
                // displayStart and displayStop untouched. The whole memory buffer, index 0 to
                // Count - 1, is used as both input and output.
                List<FloatComplex> memoryData = this.Parent.MemoryInOutBuf;
                int start = 0;
                int stop = memoryData.Count - 1;
                Int32 mStart = this.displayStart;
                Int32 mStop = this.displayStop;
                // Only the S21 order touches the memory trace; in any other order this method does
                // nothing.
                if (this.Parent.GroupDelayOrder == MTEnum.GroupDelayOrderTypeEnum.S21)
                {
                    ChannelComponents.BaseCalModule.PerformGroupDelay(
                        (int)this.Parent.TraceNum,
                        ref mStart, ref mStop,
                        start, stop, memoryData, memoryData);
                    

                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public int DisplayStart
        {
            get { return this.displayStart; }
            internal set { this.displayStart = value; }
        }

        public int DisplayStop
        {
            get { return this.displayStop; }
            internal set { this.displayStop = value; }
        }

        public List<FloatComplex> GroupDelayBuffer 
        {
            get { return this.groupDelayBuffer; }
            internal set { this.groupDelayBuffer = value; }
        }
        #endregion

        internal void SetGroupDelayMode(ObneTec.MTEnum.GraphTypeEnum type)
        {
            // Only GroupDly_A_Fwd turns group delay on; every other graph type turns it off
            // through IsOn, which restarts the sweep only if the state changes.
            if (type == ObneTec.MTEnum.GraphTypeEnum.GroupDly_A_Fwd)
                this.IsOn = true;
            else
                this.IsOn = false;
        }
        #endregion

    }
}
