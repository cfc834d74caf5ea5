/*
 * Holds the frequency-sweep state of one channel: the linear start, stop, center, span and point
 * count, plus a CW frequency and CW point count, and serializes eight of these values. Most value
 * setters follow one pattern. They adjust the request (snap it to calibration frequencies, keep
 * stop at least 20 above start, clamp it to validator limits), let a validator write the accepted
 * value into a proposal, and commit that proposal in a finally block. They then raise the matching
 * event and set action flags on ActionClass so the channel resyncs. Start, stop and the validators
 * are coupled: moving start or stop rewrites the other validators' bounds, and center and span are
 * recomputed from start and stop. In segmented or power sweep, getters defer to those sweep
 * objects and start/stop setters route to the segment sweep.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace VallaLio.Impl.Sweep
{

    /// <summary>
    /// Summary description for FrequencySweep.
    /// </summary>
    [Serializable]
    class FrequencySweep : ObneTec.Sweep.ICwMode,
        ObneTec.Sweep.IFrequencySweep, ISerializable
    {
        #region Fields
        /// <summary>
        /// Raw CW flag. The reported state (IsCwOn, CheckIfCwOn) forces CW off in segmented or
        /// power sweep without clearing this field, so leaving those modes restores CW.
        /// </summary>
        private bool isCwOn;
        private double startFrequency;
        /// <summary>
        /// The Min and Max of each frequency validator are rewritten at run time by
        /// ChangeStartSetValidatorAccordingly, ChangeStopSetValidatorAccordingly and
        /// ConfigureStartStopFreq, so the allowed range of one value follows the others. They must
        /// be assigned before any setter or range helper runs, because those dereference them
        /// without checks.
        /// </summary>
        private VallaLio.Impl.Validation.Validator<double> startFrequencyValidator;
        private double stopFrequency;
        private VallaLio.Impl.Validation.Validator<double> stopFrequencyValidator;
        /// <summary>
        /// centerFrequency and spanFrequency are derived from start and stop by
        /// SetValidSpanCntrFreq after most changes. Only the center/span setters and
        /// ConfigureCenterSpanFreq write them first and then rebuild start and stop from them.
        /// </summary>
        private double centerFrequency;
        private VallaLio.Impl.Validation.Validator<double> centerFrequencyValidator;
        private double spanFrequency;
        private VallaLio.Impl.Validation.Validator<double> spanFrequencyValidator;
        private double cwFrequency;
        private VallaLio.Impl.Validation.Validator<double> cwFrequencyValidator;
        private VallaLio.Impl.Validation.Validator<int> cwNumPointsValidator;
        private VallaLio.Impl.Validation.Validator<int> frequencyNumPointsValidator;
        /// <summary>
        /// Input to SetHarmonicSweep through the StepSize setter. ConfigureNewValues replaces an
        /// infinite step with zero before passing it on.
        /// </summary>
        private double stepSize;
        private VallaLio.Impl.Validation.Validator<double> offsetValidator;
        /// <summary>
        /// Source of the channel number, application name, action flags and every channel
        /// component. Most members dereference it directly, so it must be set before use. The
        /// IsIn... checks and InInitialization treat null as a linear sweep that is still
        /// initializing.
        /// </summary>
        private VallaLio.Impl.ActionClass.IIActionClass actionClass;
        private ObneTec.MTEnum.ApplicationEnum appName;
        private bool isHarmonicSweep;
        private double valMin;
        private double valMax;
        /// <summary>
        /// The CW and linear point counts are kept separately. The public NumPoints picks one by CW
        /// state, and ConfigureNewValues leaves frequencyNumPoints untouched while CW is on.
        /// </summary>
        private int cwNumPoints = 1;
        private int frequencyNumPoints = 201;
        /// <summary>
        /// Updated together with frequencyNumPoints when the IFrequencySweep.NumPoints setter
        /// commits a change. It is not serialized, so after deserialization it holds its
        /// initializer value.
        /// </summary>
        private int lastFrequencyNumPoints = 201;
        #endregion

        /// <summary>
        /// Default range and CW frequency depend on the model. Without ActionClass the model cannot
        /// be read, so the last set of defaults is used.
        /// </summary>
        internal FrequencySweep()
        {

            // The model is read through ActionClass, so the null test must come first; &&
            // short-circuits before SysCtrl is touched.
            if (ActionClass != null && SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.M5090A)
            {
                startFrequency = 50000.0;
                stopFrequency = 8500000000.0;
                cwFrequency = 50000.0;
            }
            else if (ActionClass != null && SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.M5080A)
            {
                startFrequency = 10000000.0;
                stopFrequency = 6000000000.0;
                cwFrequency = 10000000.0;
            }
            else
            {
                // Fallback when ActionClass is null or the model matches neither branch. Center
                // and span stay zero until SetValidSpanCntrFreq runs in some later setter.
                startFrequency = 70000.0;
                stopFrequency = 70000000000.0;
                cwFrequency = 70000.0;
            }

        }

        /// <summary>
        /// CW starts at the lower bound. Center, span and validators are left unset, so validators
        /// must be assigned before any setter is used.
        /// </summary>
        internal FrequencySweep(double min, double max)
        {

            startFrequency = min; stopFrequency = max; cwFrequency = min;

        }

        /// <summary>
        /// Deserialization constructor for the ISerializable pattern. Keys and types must match
        /// those written by GetObjectData; if a key is missing, GetValue throws, and the error is
        /// logged and rethrown. Only these eight values are restored. Validators, ActionClass,
        /// stepSize and the harmonic flag keep default values, lastFrequencyNumPoints keeps its
        /// initializer, and there are no event subscribers.
        /// </summary>
        private FrequencySweep(SerializationInfo info, StreamingContext context)
        {
            try
            {

                startFrequency = (double)info.GetValue("StartFreq", typeof(double));
                stopFrequency = (double)info.GetValue("StopFreq", typeof(double));
                centerFrequency = (double)info.GetValue("CenterFreq", typeof(double));
                spanFrequency = (double)info.GetValue("SpanFreq", typeof(double));
                frequencyNumPoints = (int)info.GetValue("NumPoints", typeof(int));

                // added for CWMode
                isCwOn = (bool)info.GetValue("IsCwOn", typeof(Boolean));
                cwFrequency = (double)info.GetValue("CwFrequency", typeof(double));
                cwNumPoints = (int)info.GetValue("CwNumPoints", typeof(int));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in deserialization of FrequencySweep.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Writes the eight persisted values. A new persisted field needs a matching read with the
        /// same key and type in the deserialization constructor, or a round trip loses or rejects
        /// it.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info,
                                                   StreamingContext context)
        {
            try
            {

                info.AddValue("StartFreq", startFrequency, typeof(double));
                info.AddValue("StopFreq", stopFrequency, typeof(double));
                info.AddValue("CenterFreq", centerFrequency, typeof(double));
                info.AddValue("SpanFreq", spanFrequency, typeof(double));
                info.AddValue("NumPoints", frequencyNumPoints, typeof(int));

                // added for CWMode
                info.AddValue("IsCwOn", isCwOn, typeof(Boolean));
                info.AddValue("CwFrequency", cwFrequency, typeof(double));
                info.AddValue("CwNumPoints", cwNumPoints, typeof(Int32));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of FrequencySweep.", ex);
                throw ex;
            }
        }

        internal void SetValSegMinMax(double min, double max)
        {
            valMin = min;
            valMax = max;
        }

        #region PublicProperties

        public ObneTec.MTEnum.ApplicationEnum App
        {
            get { return appName; }
            set { appName = value; }
        }

        /// <summary>
        /// Written by the IFrequencySweep.NumPoints setter with the prevPoint result of
        /// ValidateCalPoints, whenever the linear count actually changes.
        /// </summary>
        internal int LastFrequencyNumPoints
        {
            get { return lastFrequencyNumPoints; }
            set { lastFrequencyNumPoints = value; }
        }

        public ObneTec.MTEnum.ChannelEnum ChannelNumber
        {
            // Reads through ActionClass without a null test, so it throws NullReferenceException
            // before ActionClass is set.
            get { return ActionClass.ChannelNumber; }
        }

        internal VallaLio.Impl.ActionClass.IIActionClass ActionClass
        {
            get { return actionClass; }
            set { actionClass = value; }
        }

        internal VallaLio.Impl.Validation.Validator<double> StartFrequencyValidator
        {
            get { return startFrequencyValidator; }
            set { startFrequencyValidator = value; }
        }

        internal VallaLio.Impl.Validation.Validator<double> StopFrequencyValidator
        {
            get { return stopFrequencyValidator; }
            set { stopFrequencyValidator = value; }
        }

        internal VallaLio.Impl.Validation.Validator<double> CenterFrequencyValidator
        {
            get { return centerFrequencyValidator; }
            set { centerFrequencyValidator = value; }
        }

        internal VallaLio.Impl.Validation.Validator<double> SpanFrequencyValidator
        {
            get { return spanFrequencyValidator; }
            set { spanFrequencyValidator = value; }
        }

        internal VallaLio.Impl.Validation.Validator<double> CwFrequencyValidator
        {
            get { return cwFrequencyValidator; }
            set { cwFrequencyValidator = value; }
        }

        internal VallaLio.Impl.Validation.Validator<int> FrequencyNumPointsValidator
        {
            get { return frequencyNumPointsValidator; }
            set { frequencyNumPointsValidator = value; }
        }

        internal VallaLio.Impl.Validation.Validator<int> CwNumPointsValidator
        {
            get { return cwNumPointsValidator; }
            set { cwNumPointsValidator = value; }
        }

        internal VallaLio.Impl.Validation.Validator<double> OffsetValidator
        {
            get { return offsetValidator; }
            set { offsetValidator = value; }
        }

        #endregion



        #region Events
        /// <summary>
        /// Backing delegates for the events below. NonSerialized keeps subscribers out of
        /// serialized data. The add and remove accessors are Synchronized, so concurrent
        /// subscriptions lock on this instance. Raise sites are not locked: each tests the field
        /// for null and then invokes it.
        /// </summary>
        [NonSerializedAttribute()]
        private EventHandler<ObneTec.SweepRangeEventArgs<double>> sm;
        [NonSerializedAttribute()]
        private EventHandler<ObneTec.ThreeParamEventArgs<double>> sn;
        [NonSerializedAttribute()]
        private EventHandler<ObneTec.ThreeParamEventArgs<int>> so;
        [NonSerializedAttribute()]
        private EventHandler<ObneTec.ThreeParamEventArgs<int>> sq;
        [NonSerializedAttribute()]
        private EventHandler<ObneTec.ThreeParamEventArgs<bool>> sr;
        [NonSerializedAttribute()]
        private EventHandler<ObneTec.ThreeParamEventArgs<double>> ss;
        [NonSerializedAttribute()]
        private EventHandler<ObneTec.ThreeParamEventArgs<bool>> su;

        /// <summary>
        /// Carries start, stop, center and span after range changes. Raised from the start, stop,
        /// center and span setters, ConfigureStartStopFreq, ConfigureCenterSpanFreq,
        /// ConfigureNewValues and CreateHarmonicSweep.
        /// </summary>
        public event EventHandler<ObneTec.SweepRangeEventArgs<double>> FrequencySweepEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { sm += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { sm -= value; }
        }

        public event EventHandler<ObneTec.ThreeParamEventArgs<double>> CwFrequencyEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { sn += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { sn -= value; }
        }

        public event EventHandler<ObneTec.ThreeParamEventArgs<int>> CwNumPointsEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { so += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { so -= value; }
        }

        public event EventHandler<ObneTec.ThreeParamEventArgs<int>> FrequencySweepNumPointsEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { sq += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { sq -= value; }
        }


        /// <summary>
        /// Raised on every set of IsCwOn, and by CreateHarmonicSweep when it turns CW off.
        /// </summary>
        public event EventHandler<ObneTec.ThreeParamEventArgs<bool>> CwModeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { sr += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { sr -= value; }
        }

        public event EventHandler<ObneTec.ThreeParamEventArgs<double>> StepSizeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { ss += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { ss -= value; }
        }


        /// <summary>
        /// Raised whenever IsHarmonicSweep is assigned, which includes every StepSize set through
        /// SetHarmonicSweep.
        /// </summary>
        public event EventHandler<ObneTec.ThreeParamEventArgs<bool>> IsHarmonicSweepChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { su += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { su -= value; }
        }
        #endregion


        #region private methods
        /// <summary>
        /// Derives center and span from start and stop. Example: start 1,000,000 and stop 3,000,000
        /// give center 2,000,000 and span 2,000,000. When stop is not above start nothing is
        /// written, so center and span keep their previous values.
        /// </summary>
        private void SetValidSpanCntrFreq()
        {
            if (stopFrequency > startFrequency)
            {
                centerFrequency = (startFrequency + stopFrequency) / 2.0;
                spanFrequency = (stopFrequency - startFrequency);
            }
        }

        /// <summary>
        /// Rebuilds start and stop from center and span and clamps each to its own validator range.
        /// It then recomputes center and span from the clamped pair. Example: center 100 and span
        /// 50 give 75 and 125. If the start validator minimum were 90, start becomes 90, and the
        /// final step yields center 107.5 and span 35.
        /// </summary>
        private void SetValidStartStopFreq()
        {
            startFrequency = centerFrequency - spanFrequency / 2.0;

            if (startFrequency < StartFrequencyValidator.ValidationSpec.Min)
            {
                startFrequency = StartFrequencyValidator.ValidationSpec.Min;
            }
            else if (startFrequency > StartFrequencyValidator.ValidationSpec.Max)
            {
                startFrequency = StartFrequencyValidator.ValidationSpec.Max;
            }

            stopFrequency = centerFrequency + spanFrequency / 2.0;
            if (stopFrequency < StopFrequencyValidator.ValidationSpec.Min)
            {
                stopFrequency = StopFrequencyValidator.ValidationSpec.Min;
            }
            else if (stopFrequency > StopFrequencyValidator.ValidationSpec.Max)
            {
                stopFrequency = StopFrequencyValidator.ValidationSpec.Max;
            }

            SetValidSpanCntrFreq();
        }

        /// <summary>
        /// Applies a new span that is already stored in spanFrequency, while startFrequency and
        /// stopFrequency still hold the old range. The new span is compared with the old stop minus
        /// start to decide whether to shrink or grow. Limits are the start validator minimum and
        /// the stop validator maximum. Results go through the validator-bound updates and
        /// SetValidSpanCntrFreq, so whenever stop ends above start, center and span are recomputed
        /// from the new ends.
        /// </summary>
        private void SetValidStartStopFreqFromSpan()
        {
            bool RTN = true;
            double stopVal = StopFrequencyValidator.ValidationSpec.Max;
            double startVal = StartFrequencyValidator.ValidationSpec.Min;

            double modStart = startFrequency;
            double modStop = stopFrequency;
            double modCent = centerFrequency;
            double modSpan = spanFrequency;

            // currentSpan is the old span, taken from the still unchanged start and stop. modSpan
            // is the requested span.
            double currentSpan = modStop - modStart;            //span that we needed to set
            double spanLimit = stopVal - startVal + 0.1;        //span limit of the VNA
            // A span wider than the full range plus a 0.1 tolerance collapses to the whole range:
            // start at the lowest allowed value, stop at the highest.
            if (modSpan > spanLimit)															//newspan great than limit
            {
                modSpan = stopVal - startVal;
                modStop = stopVal; modStart = startVal; modCent = modSpan / 2.0;
            }
            else if (modSpan < 20)		//set to minspan
            {
                // Spans below 20 are raised to 20. Start and stop are placed 1 either side of the
                // center when both fit inside the limits; otherwise start and stop keep their old
                // values and the case is only logged.
                modSpan = 20;
                double try1 = modCent - 1.0;
                double try2 = modCent + 1.0;
                if ((try1 >= startVal) && (try2 <= stopVal))
                {
                    modStart = try1; modStop = try2;
                }
                else
                {
                    MtELWrapper.WriteErrorToEventLog("This case not taken care of in SetValidStartStopFromSpan");
                }
            }
            else
            {
                // change is half the difference between the old and new span and is applied to
                // each end. Example: start 2,000,000,000 and stop 4,000,000,000 with a requested
                // span of 1,000,000,000 give change 500,000,000, so the range narrows to
                // 2,500,000,000–3,500,000,000.
                double change = Math.Abs(modSpan - currentSpan) / 2.0;
                bool increase = false;

                // increase is true when the new span is smaller; in that branch both ends move
                // inward by change.
                if (modSpan < currentSpan)
                {
                    increase = true;
                }

                if (increase)
                {
                    modStart = modStart + change;
                    modStop = modStop - change;
                }
                else
                {
                    // Widening: each end first moves outward by change. If only one end would pass
                    // its limit, the center shifts away from that limit by change and the range is
                    // rebuilt around it with the full new span. If both ends would pass, the case
                    // is only logged, and the range is still rebuilt around the unchanged center.
                    bool exceedHigh = false;
                    bool exceedLow = false;
                    double tryStop = modStop + change;
                    double tryStart = modStart - change;
                    if (tryStop > stopVal) { exceedHigh = true; }
                    if (tryStart < startVal) { exceedLow = true; }

                    if (exceedHigh || exceedLow)
                    {
                        if ((exceedLow) && !(exceedHigh))
                        {
                            // Example: start 100,000,000, stop 300,000,000 and center 200,000,000
                            // with a new span of 400,000,000 give change 100,000,000. Start would
                            // fall to 0, below a minimum of 1,000,000, so the center moves to
                            // 300,000,000 and the range becomes 100,000,000–500,000,000.
                            modCent = modCent + change;
                            change = modSpan / 2.0;
                            tryStop = modCent + change;
                            // If the shifted range would then also pass the top and the span is at
                            // least the span validator maximum, the center is placed so that the
                            // range starts exactly at the lower limit.
                            if (tryStop > stopVal && modSpan >= SpanFrequencyValidator.ValidationSpec.Max)
                            {
                                modCent = startVal + change;
                            }
                        }
                        else if (!(exceedLow) && (exceedHigh))
                        {
                            modCent = modCent - change;
                            change = modSpan / 2.0;
                            tryStart = modCent - change;
                            // Mirror of the low case: if the shifted range would also pass the
                            // lower limit and the span is at least the span validator maximum, the
                            // range is anchored at the upper limit.
                            if (tryStart < startVal && modSpan >= SpanFrequencyValidator.ValidationSpec.Max)
                            {
                                modCent = stopVal - change;
                            }
                        }
                        else
                            MtELWrapper.WriteErrorToEventLog("This case not taken care of in SetValidStartStopFromSpan");

                        change = modSpan / 2.0;
                        modStart = modCent - change;
                        modStop = modCent + change;

                    }
                    else
                    {
                        // Both widened ends fit inside the limits, so they are used as they are.
                        modStop = tryStop;
                        modStart = tryStart;
                    }
                }

                // Provisional value only. SetValidSpanCntrFreq below recomputes the center from
                // start and stop whenever stop is above start.
                modCent = modSpan / 2.0;
            }

            if (RTN)
            {
                // Storing start and stop also rewrites the cross-validator bounds, so later
                // Validate calls judge against the new range.
                startFrequency = modStart; ChangeStartSetValidatorAccordingly(modStart);
                stopFrequency = modStop; ChangeStopSetValidatorAccordingly(modStop);
                centerFrequency = modCent;
                spanFrequency = modSpan;
                SetValidSpanCntrFreq();
            }
        }

        /// <summary>
        /// Rebuilds start and stop around a new center that is already stored in centerFrequency,
        /// keeping the current span when it fits. Each side that passes a limit by more than 0.1
        /// shrinks the half span to the distance from the center to that limit. Example with limits
        /// 1,000,000–10,000,000,000: center 9,000,000,000 and span 4,000,000,000 give a half span
        /// of 1,000,000,000, so start is 8,000,000,000, stop is 10,000,000,000 and span is
        /// 2,000,000,000.
        /// </summary>
        private void SetValidStartStopFreqFromCenter()
        {
            bool RTN = true;
            double stopVal = StopFrequencyValidator.ValidationSpec.Max;
            double startVal = StartFrequencyValidator.ValidationSpec.Min;

            double modStart = startFrequency;
            double modStop = stopFrequency;
            double modCent = centerFrequency;
            double modSpan = spanFrequency;

            double halfSpan = modSpan / 2.0;
            if (((modCent + halfSpan) > (stopVal + 0.1)))
            {
                halfSpan = stopVal - modCent;
                modSpan = 2.0 * halfSpan;
            }
            if ((modCent - halfSpan) < (startVal - 0.1))
            {
                halfSpan = modCent - startVal;
                modSpan = 2.0 * halfSpan;
            }

            modStart = modCent - halfSpan;
            modStop = modCent + halfSpan;
            // After the shrink an end can still lie outside the limits, within the 0.1 tolerance
            // or when the center itself is outside. Then a span of 20 centered on the requested
            // center is used, without further clamping.
            if ((modStart < startVal) || (modStop > stopVal))
            {
                modSpan = 20;
                modStart = modCent - 10.0;
                modStop = modCent + 10.0;
            }

            if (RTN)
            {
                startFrequency = modStart;
                ChangeStartSetValidatorAccordingly(modStart);
                stopFrequency = modStop;
                spanFrequency = modSpan;
                ChangeStopSetValidatorAccordingly(modStop);
                centerFrequency = modCent;
                SetValidSpanCntrFreq();
            }

        }

        /// <summary>
        /// Couples the validator bounds. A new start becomes the minimum for stop and CW, and a new
        /// stop becomes the maximum for start and CW. This keeps later stop validation above start
        /// and keeps CW inside the sweep. Code that changes start or stop directly must call these,
        /// or the validators keep stale bounds.
        /// </summary>
        private void ChangeStartSetValidatorAccordingly(double start)
        {
            CwFrequencyValidator.ValidationSpec.Min = start;
            StopFrequencyValidator.ValidationSpec.Min = start;
        }

        private void ChangeStopSetValidatorAccordingly(double stop)
        {
            StartFrequencyValidator.ValidationSpec.Max = stop;
            CwFrequencyValidator.ValidationSpec.Max = stop;
        }

        /// <summary>
        /// These accessors walk ActionClass.ChannelComponents without null tests, so they throw
        /// while ActionClass is unset.
        /// </summary>
        ObneTec.ISystemControl SysCtrl
        {
            get { return ActionClass.ChannelComponents.SysControl; }
        }

        ObneTec.ISystemConfiguration SysConfig
        {
            get { return SysCtrl.Configuration; }
        }

        IIApplicationAccessPoint ChannelComponents
        {
            get { return ActionClass.ChannelComponents; }
        }

        /// <summary>
        /// Channel selected by ChannelNumber from the system collection. It supplies MinFreqAllow,
        /// MaxFreqAllow and MaxPointsAllow, which serve as the hard limits in the segment checks,
        /// harmonic sweep and list input.
        /// </summary>
        ObneTec.IChannel WorkingChan
        {
            get { return SysCtrl.ChannelCollection[ChannelNumber]; }
        }

        ObneTec.IMultipleSourceControl WorkingChanMS
        {
            get { return ActionClass.ChannelComponents.MultipleSourceControl; }
        }

        /// <summary>
        /// Snaps a proposed frequency to the calibration frequency list when all of these hold: a
        /// calibration is active, the channel is not in power sweep, the list exists, and the
        /// calibration is neither CW nor interpolated. In every other case the proposal is returned
        /// unchanged. With limitStop, the search gets index bounds derived from the start validator
        /// minimum and from the current stop, or from the channel maximum for an oversized stop.
        /// </summary>
        private double ValidateCalFreq(double propose, bool limitStop, ObneTec.MTEnum.RangeType type)
        {
            double rtn = propose;
            if (Calibrator != null && !IsInPowerSweep() && Calibrator.CalStatus)
            {
                if (this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList == null)
                {
                    rtn = propose;
                }
                else
                {
                    if (!Calibrator.ExistingCal.CwMode && !Calibrator.Interpolation)
                    {
                        int index = 0;
                        double newVal = propose;
                        if (type == ObneTec.MTEnum.RangeType.STOP)
                        {
                            if (propose > WorkingChan.MaxFreqAllow)
                            {
                                newVal = WorkingChan.MaxFreqAllow;
                                rtn = GetClosestCalValue(newVal, true, ref index, WorkingChan.MaxFreqAllow);
                            }
                            else
                                rtn = GetClosestCalValue(newVal, limitStop, ref index);

                        }
                        else
                            rtn = GetClosestCalValue(newVal, limitStop, ref index);


                        // Keeps start and stop off the same calibration point. A start that snaps
                        // onto the current stop moves one calibration point down, and a stop that
                        // snaps onto the current start moves one point up. A stop above the
                        // channel maximum also steps down one point.
                        switch (type)
                        {
                            case ObneTec.MTEnum.RangeType.START:
                                if (rtn == stopFrequency)
                                {
                                    rtn = GetCalFreq(index - 1);
                                }
                                break;
                            case ObneTec.MTEnum.RangeType.STOP:
                                if (rtn > WorkingChan.MaxFreqAllow)
                                {
                                    rtn = GetCalFreq(index - 1);
                                }
                                if (rtn == startFrequency) rtn = GetCalFreq(index + 1);
                                break;
                        }

                        HandleCalMSRangeCheckMessage(propose, type, rtn);

                    }
                }
            }
            return rtn;
        }

        private void HandleCalMSRangeCheckMessage(double propose, ObneTec.MTEnum.RangeType type, double rtn)
        {
        }

        /// <summary>
        /// Reads the calibration frequency list by position. The caller must keep the index within
        /// 0..Count-1, because List indexing throws otherwise.
        /// </summary>
        private double GetCalFreq(int index)
        {
            List<double> list
                = this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList;
            return list[index];
        }

        /// <summary>
        /// Finds the calibration frequency nearest to propose through
        /// ActionHelper.FindClosestPositionalValue; it returns that frequency and passes its
        /// position back in rtnIndex. With limit set, the search gets a lower index one past the
        /// position matching the start validator minimum, and an upper index one past the position
        /// matching limitMax. Without limit, the search starts at position 0.
        /// </summary>
        private double GetClosestCalValue(double propose, bool limit, ref int rtnIndex, double limitMax)
        {
            double result = propose;
            List<double> list
                = this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList;
            int minIndex = 0;
            int includeLowIndex = 0;
            int index = 0; ;
            if (limit)
            {
                includeLowIndex = VallaLio.Impl.ActionClass.ActionHelper.FindClosestPositionalValue(StartFrequencyValidator.ValidationSpec.Min, list, 0);
                includeLowIndex++;
                minIndex = VallaLio.Impl.ActionClass.ActionHelper.FindClosestPositionalValue(limitMax, list, 0); minIndex++;
                index = VallaLio.Impl.ActionClass.ActionHelper.FindClosestPositionalValue(propose, list, includeLowIndex, minIndex);
            }
            else
            {
                index = VallaLio.Impl.ActionClass.ActionHelper.FindClosestPositionalValue(propose, list, minIndex);
            }

            result = list[index];
            rtnIndex = index;
            return result;
        }

        /// <summary>
        /// Same as the overload above, but the upper reference is the current stopFrequency instead
        /// of limitMax. All Incr/Decr properties call this form with limit true.
        /// </summary>
        private double GetClosestCalValue(double propose, bool limit, ref int rtnIndex)
        {
            double result = propose;
            List<double> list
                = this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList;
            int minIndex = 0;
            int includeLowIndex = 0;
            int index = 0; ;
            if (limit)
            {
                includeLowIndex = VallaLio.Impl.ActionClass.ActionHelper.FindClosestPositionalValue(StartFrequencyValidator.ValidationSpec.Min, list, 0);
                includeLowIndex++;
                minIndex = VallaLio.Impl.ActionClass.ActionHelper.FindClosestPositionalValue(stopFrequency, list, 0); minIndex++;
                index = VallaLio.Impl.ActionClass.ActionHelper.FindClosestPositionalValue(propose, list, includeLowIndex, minIndex);
            }
            else
            {
                index = VallaLio.Impl.ActionClass.ActionHelper.FindClosestPositionalValue(propose, list, minIndex);
            }

            result = list[index];
            rtnIndex = index;
            return result;
        }

        private ObneTec.PostProcessing.IRFCalibrator Calibrator
        {
            get { return ActionClass.ChannelComponents.TrCalibrator; }
        }

        private ObneTec.Sweep.ILinearSegmentedSweep SegSweep
        {
            get { return ActionClass.ChannelComponents.LinearSegmentedSweep; }
        }

        private ObneTec.Sweep.ILinearPowerSweep PowerSweep
        {
            get { return ActionClass.ChannelComponents.LinearPowerSweep; }
        }

        /// <summary>
        /// IsInSegmentedSweep, check if current measurement is in segmented sweep mode.
        ///   
        /// </summary>
        /// <returns>when bool is true, current measurement is in segmented sweep mode.</returns>
        private bool IsInSegmentedSweep()
        {
            // Both frequency-based and index-based segment sweeps count as segmented. A null
            // ActionClass counts as not segmented.
            bool isInSegSweep = false;

            if (this.ActionClass != null)
            {
                if (this.ActionClass.ChannelComponents.ApplicationConfiguration.ActiveSweepType == ObneTec.MTEnum.SweepTypeEnum.FreqBasedSegmentSweep ||
                    this.ActionClass.ChannelComponents.ApplicationConfiguration.ActiveSweepType == ObneTec.MTEnum.SweepTypeEnum.IndexBasedSegmentSweep)
                {
                    isInSegSweep = true;
                }
            }

            return isInSegSweep;
        }
        /// <summary>
        /// IsInPowerSweep, check if current measurement is in power sweep mode.
        ///   
        /// </summary>
        /// <returns>when bool is true, current measurement is in power sweep mode.</returns>
        private bool IsInPowerSweep()
        {
            // A null ActionClass counts as not in power sweep. ValidateCalFreq relies on this
            // check to skip calibration snapping during power sweep.
            bool isInPowerSweep = false;

            if (this.ActionClass != null)
            {
                if (this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepMode)
                {
                    isInPowerSweep = true;
                }
            }

            return isInPowerSweep;
        }

        /// <summary>
        /// The two segment kinds are told apart because frequency-based sweeps take frequencies
        /// while index-based sweeps take indices in the start/stop setters and
        /// FireFrequencySweepEvent.
        /// </summary>
        private bool IsInFreqBaseSegmentedSweep()
        {
            bool isInFreqSegSweep = false;

            if (this.ActionClass != null)
            {
                if (this.ActionClass.ChannelComponents.ApplicationConfiguration.ActiveSweepType == ObneTec.MTEnum.SweepTypeEnum.FreqBasedSegmentSweep)
                {
                    isInFreqSegSweep = true;
                }
            }
            return isInFreqSegSweep;
        }

        private bool IsInIndexBaseSegmentedSweep()
        {
            bool isInIndexSegSweep = false;

            if (this.ActionClass != null)
            {
                if (this.ActionClass.ChannelComponents.ApplicationConfiguration.ActiveSweepType == ObneTec.MTEnum.SweepTypeEnum.IndexBasedSegmentSweep)
                {
                    isInIndexSegSweep = true;
                }
            }
            return isInIndexSegSweep;
        }

        /// <summary>
        /// True when ActionClass is unset or the system reports its initialization phase. While
        /// true, the start and stop getters return the stored values and the setters skip the
        /// segmented-sweep routing.
        /// </summary>
        private bool InInitialization
        {
            get
            {
                bool RTN = true;
                if (this.ActionClass != null)
                    RTN = this.ActionClass.ChannelComponents.SysControl.InitializationPhase;
                return RTN;
            }
        }
        #endregion

        #region ObneTec.Sweep.IFrequencySweep Members

        /// <summary>
        /// Each Incr/Decr property snaps its current value to the nearest calibration frequency and
        /// returns the neighbor one position up or down, clamped to the ends of the list. Example:
        /// for a list 1,000,000, 2,000,000, 3,000,000 with start at 2,000,000, the index is 1, so
        /// Incr returns 3,000,000 and Decr returns 1,000,000. At the last index Incr returns the
        /// same entry again. These need a calibration list; nothing here tests it for null.
        /// </summary>
        double ObneTec.Sweep.IFrequencySweep.StartFreqIncr
        {
            get
            {
                int index = 0;
                // Only the position is used; the snapped frequency itself is discarded.
                double prop = GetClosestCalValue(startFrequency, true, ref index);
                index++;
                if (index > this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList.Count - 1)
                    index = (this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList.Count - 1);

                return this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList[index];
            }
        }

        double ObneTec.Sweep.IFrequencySweep.StartFreqDecr
        {
            get
            {
                int index = 0;
                double prop = GetClosestCalValue(startFrequency, true, ref index);
                index--;
                if (index < 0) index = 0;

                return this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList[index];
            }
        }

        double ObneTec.Sweep.IFrequencySweep.StopFreqIncr
        {
            get
            {
                int index = 0;
                double prop = GetClosestCalValue(stopFrequency, true, ref index);
                index++;
                if (index > this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList.Count - 1)
                    index = (this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList.Count - 1);

                return this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList[index];
            }
        }

        double ObneTec.Sweep.IFrequencySweep.StopFreqDecr
        {
            get
            {
                int index = 0;
                double prop = GetClosestCalValue(stopFrequency, true, ref index);
                index--;
                if (index < 0) index = 0;

                return this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList[index];
            }
        }

        double ObneTec.Sweep.IFrequencySweep.CenterFreqIncr
        {
            get
            {
                int index = 0;
                double prop = GetClosestCalValue(centerFrequency, true, ref index);
                index++;
                if (index > this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList.Count - 1)
                    index = (this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList.Count - 1);

                return this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList[index];
            }
        }

        double ObneTec.Sweep.IFrequencySweep.CenterFreqDecr
        {
            get
            {
                int index = 0;
                double prop = GetClosestCalValue(centerFrequency, true, ref index);
                index--;
                if (index < 0) index = 0;

                return this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList[index];
            }
        }

        /// <summary>
        /// The span is looked up in the same calibration frequency list as the absolute
        /// frequencies, so the neighbor returned is the calibration frequency next to the span
        /// value.
        /// </summary>
        double ObneTec.Sweep.IFrequencySweep.SpanFreqIncr
        {
            get
            {
                int index = 0;
                double prop = GetClosestCalValue(spanFrequency, true, ref index);
                index++;
                if (index > this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList.Count - 1)
                    index = (this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList.Count - 1);

                return this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList[index];
            }
        }

        double ObneTec.Sweep.IFrequencySweep.SpanFreqDecr
        {
            get
            {
                int index = 0;
                double prop = GetClosestCalValue(spanFrequency, true, ref index);
                index--;
                if (index < 0) index = 0;

                return this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList[index];
            }
        }
        double ObneTec.Sweep.IFrequencySweep.CWFreqIncr
        {
            get
            {
                int index = 0;
                double prop = GetClosestCalValue(cwFrequency, true, ref index);
                index++;
                if (index > this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList.Count - 1)
                    index = (this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList.Count - 1);

                return this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList[index];
            }
        }

        double ObneTec.Sweep.IFrequencySweep.CWFreqDecr
        {
            get
            {
                int index = 0;
                double prop = GetClosestCalValue(cwFrequency, true, ref index);
                index--;
                if (index < 0) index = 0;

                return this.ActionClass.ChannelComponents.TrCalibrator.CoefficientsCollection.FrequencyList[index];
            }
        }

        /// <summary>
        /// Proposes the next point count above NumPoints that the calibration point density allows.
        /// Candidates from NumPoints+1 up to below the validator maximum go through
        /// HelperFunctions.GetAppropNumPointWithDensity. The first result above the current count
        /// is accepted if feeding it back gives at least the same value; otherwise one is added to
        /// it. Without a calibrator the loop changes nothing, and the result is NumPoints+1.
        /// </summary>
        int ObneTec.Sweep.IFrequencySweep.NumPointsIncr
        {
            get
            {

                ObneTec.PostProcessing.IRFCalibrator calibrator = this.ActionClass.ChannelComponents.TrCalibrator;
                int oldPt = NumPoints;
                int rtn = NumPoints + 1;
                for (int i = oldPt + 1; i < FrequencyNumPointsValidator.ValidationSpec.Max; i++)
                {
                    if (calibrator != null)
                    {
                        rtn = HelperFunctions.GetAppropNumPointWithDensity(calibrator.ExistingCal.TempCalPoints, i);
                        if (rtn > oldPt)
                        {
                            int newrtn = HelperFunctions.GetAppropNumPointWithDensity(calibrator.ExistingCal.TempCalPoints, rtn);
                            if (newrtn >= rtn)
                                break;
                            else
                            {
                                rtn++;
                                break;
                            }
                        }

                    }
                }

                if (rtn == FrequencyNumPointsValidator.ValidationSpec.Max)
                    rtn++;
                return rtn;
            }
        }

        /// <summary>
        /// Counterpart of NumPointsIncr. It walks downward from NumPoints-1 to just above the
        /// validator minimum, and the first density-adjusted count below the current one ends the
        /// search. Without a calibrator the result is NumPoints-1.
        /// </summary>
        int ObneTec.Sweep.IFrequencySweep.NumPointsDecr
        {
            get
            {
                ObneTec.PostProcessing.IRFCalibrator calibrator = this.ActionClass.ChannelComponents.TrCalibrator;
                int oldPt = NumPoints;
                int rtn = NumPoints - 1;
                for (int i = oldPt - 1; i > FrequencyNumPointsValidator.ValidationSpec.Min; i--)
                {
                    if (calibrator != null)
                    {
                        rtn = HelperFunctions.GetAppropNumPointWithDensity(calibrator.ExistingCal.TempCalPoints, i);
                        if (rtn < oldPt)
                        {
                            int newrtn = HelperFunctions.GetAppropNumPointWithDensity(calibrator.ExistingCal.TempCalPoints, rtn);
                            if (newrtn >= rtn)
                                break;
                            else
                            {
                                rtn++;
                                break;
                            }
                        }

                    }
                }
                if (rtn == FrequencyNumPointsValidator.ValidationSpec.Min)
                    rtn--;

                return rtn;
            }
        }

        /// <summary>
        /// During initialization the stored start is returned even in segmented mode. Afterwards a
        /// segmented channel reports the segment sweep's start instead.
        /// </summary>
        double ObneTec.Sweep.IFrequencySweep.StartFreq
        {
            get
            {
                double rtn = startFrequency;
                if (!InInitialization)
                {
                    if (IsInSegmentedSweep())
                    {
                        rtn = ((ObneTec.Sweep.ISweep)SegSweep).Start;
                    }
                }
                return rtn;
            }
            // Routes by mode. Initialization and linear sweeps go through
            // SetStartFreqForLinearFreq. An index-based segment sweep receives the value truncated
            // to an int StartIndex, and a frequency-based one receives it as StartFreq, each after
            // validSegStart checks the existing segments. VNAArgumentException propagates, while
            // other exceptions are only logged. The finally block runs on every path, so the range
            // event and resync calls happen even when the set was rejected.
            set
            {
                try
                {
                    if (InInitialization)
                    {
                        value = SetStartFreqForLinearFreq(value);
                    }
                    else
                    {
                        if (IsInIndexBaseSegmentedSweep())
                        {
                            try
                            {
                                validSegStart(false);
                                SegSweep.IndexBased.StartIndex = (int)value;
                            }
                            catch (ObneTec.VNAException.VNAArgumentException ce)
                            {
                                throw ce;
                            }

                        }
                        else if (IsInFreqBaseSegmentedSweep())
                        {
                            try
                            {
                                validSegStart(true);
                                SegSweep.FreqBased.StartFreq = value;
                            }
                            catch (ObneTec.VNAException.VNAArgumentException ce)
                            {
                                throw ce;
                            }
                        }
                        else
                        {
                            value = SetStartFreqForLinearFreq(value);
                        }


                    }
                }
                catch (ObneTec.VNAException.VNAArgumentException ce)
                {
                    throw ce;
                }
                catch (Exception eee)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in setting startFreq.", eee);
                }
                finally
                {
                    FireFrequencySweepEvent();
                    this.ActionClass.ActionFlag.SetOn(startFrequencyValidator.ValidationSpec.ActionNeeded);
                    this.ActionClass.ResetChannelInSyncWithDSP();
                    this.ActionClass.SettingChanges();
                }

            }
        }

        /// <summary>
        /// Finds the smallest and largest entries of the segment sweep's frequency list. The loop
        /// stops before the last entry, and the list must hold at least one entry because index 0
        /// is read first. validSegStart uses only the minimum and validSegStop only the maximum.
        /// </summary>
        private void getMinMaxFreqforIndexBaseSegSweep(ref double minFreq, ref double maxFreq)
        {
            List<double> tmpFreqList = ((LinearSegSweep)SegSweep).FreqList;
            double minF = tmpFreqList[0];
            double maxF = minF;
            for (int i = 0; i < tmpFreqList.Count - 1; i++)
            {
                if (tmpFreqList[i] < minF)
                {
                    minF = tmpFreqList[i];
                }
                if (tmpFreqList[i] > maxF)
                {
                    maxF = tmpFreqList[i];
                }
            }
            minFreq = minF;
            maxFreq = maxF;
        }

        /// <summary>
        /// Checks that the lowest segment frequency lies between the channel minimum and the
        /// channel maximum less 10; one more unit is allowed when the last segment is CW. Otherwise
        /// a VNAArgumentException stops the segment update before it is applied. Frequency-based
        /// sweeps take the first segment's start, and index-based sweeps take the lowest entry of
        /// the frequency list.
        /// </summary>
        private void validSegStart(bool isFreqBase)
        {
            double minVal = WorkingChan.MinFreqAllow;
            double maxVal = WorkingChan.MaxFreqAllow - 10;
            double stop = 0;
            double start = 0;
            bool cwMode = false;
            if (isFreqBase)
            {
                ObneTec.Sweep.ISegmentedSweep freqBased = (ObneTec.Sweep.ISegmentedSweep)SegSweep.FreqBased;
                start = ((FrequencyBaseSegmentedSweep)SegSweep.FreqBased).StartFreqOfFirstSeg;
                cwMode = freqBased.Segments[freqBased.Segments.Count - 1].CwMode;
            }
            else
            {
                ObneTec.Sweep.ISegmentedSweep indexBased = (ObneTec.Sweep.ISegmentedSweep)SegSweep.IndexBased;
                getMinMaxFreqforIndexBaseSegSweep(ref start, ref stop);
                cwMode = indexBased.Segments[indexBased.Segments.Count - 1].CwMode;
            }
            if (cwMode)
            {
                if (start < minVal
                    || start > (maxVal + 1))
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.VaStartStop,
                        "One or more segment(s) will have invalid frequency range.",
                        "Not Allowed");
                }
            }
            else
            {
                if (start < minVal
                    || start > maxVal)
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.VaStartStop,
                        "One or more segment(s) will have invalid frequency range.",
                        "Not Allowed");
                }
            }
        }

        /// <summary>
        /// Mirror of validSegStart for the top end. The highest segment frequency must lie between
        /// the channel minimum plus 10 (one less when the first segment is CW) and the channel
        /// maximum. In preset state, a frequency-based stop above the maximum is first clamped to
        /// it, so it passes.
        /// </summary>
        private void validSegStop(bool isFreqBase)
        {
            double maxVal = WorkingChan.MaxFreqAllow;
            double minVal = WorkingChan.MinFreqAllow + 10;
            double start = 0;
            double stop = 0;
            bool cwMode = false;
            if (isFreqBase)
            {
                stop = ((FrequencyBaseSegmentedSweep)SegSweep.FreqBased).StopFreqOFLastSeg;
                if (((SystemControl)SysCtrl).IsInPresetState)
                    stop = (stop > maxVal) ? maxVal : ((FrequencyBaseSegmentedSweep)SegSweep.FreqBased).StopFreqOFLastSeg;
                cwMode = ((ObneTec.Sweep.ISegmentedSweep)SegSweep.FreqBased).Segments[0].CwMode;
            }
            else
            {
                getMinMaxFreqforIndexBaseSegSweep(ref start, ref stop);
                cwMode = ((ObneTec.Sweep.ISegmentedSweep)SegSweep.IndexBased).Segments[0].CwMode;
            }

            if (cwMode)
            {
                if (stop > maxVal
                    || stop < (minVal - 1))
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.VaStartStop,
                        "One or more segment(s) will have invalid frequency range.",
                        "Not Allowed");
                }
            }
            else
            {
                if (stop > maxVal
                    || stop < minVal)
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.VaStartStop,
                        "One or more segment(s) will have invalid frequency range.",
                        "Not Allowed");
                }
            }
        }


        /// <summary>
        /// On the two listed models, rounds the value to a multiple of 10 using the last character
        /// of its string form. Example: 1234567 has last digit 7, so 3 is added to give 1234570;
        /// 1234562 has last digit 2, which is subtracted to give 1234560.
        /// </summary>
        private void ValidateFrequencyResolution(ref double value)
        {
            if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.M5080A
                || SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.M5090A)
            {
                string num = value.ToString();
                string lastDigit = num.Substring(num.Length - 1, 1);
                Int32 last = Convert.ToInt32(lastDigit, System.Globalization.CultureInfo.InvariantCulture);
                if (last != 0)
                {
                    if (last >= 5)
                    {
                        value = value + (10 - last);
                    }
                    else
                        value = value - last;
                }
            }
        }


        /// <summary>
        /// Applies a start to the linear sweep and pushes stop up when needed so that stop stays at
        /// least 20 above start. The request is first capped at the stop maximum less 20 and
        /// snapped to calibration points. propose begins as the current start, and the finally
        /// block always commits propose, rewrites the validator bounds and recomputes center and
        /// span. Any stop adjustment made above stays even if validation throws. The adjusted
        /// request is returned, not the committed value.
        /// </summary>
        private double SetStartFreqForLinearFreq(double value)
        {
            double propose = startFrequency;
            try
            {
                if (value > StopFrequencyValidator.ValidationSpec.Max - 20.0)
                    value = StopFrequencyValidator.ValidationSpec.Max - 20.0;
                value = ValidateCalFreq(value, true, ObneTec.MTEnum.RangeType.START);

                // A request at or above stop moves stop to the request plus 20 when the request
                // lies inside the stop validator range. Otherwise the request is pulled to the
                // stop maximum less 20 and stop to that maximum.
                if (value >= stopFrequency)
                {
                    if ((value > stopFrequencyValidator.ValidationSpec.Min) &&
                        (value < stopFrequencyValidator.ValidationSpec.Max))
                    {
                        stopFrequency = value + 20.0;
                        ChangeStopSetValidatorAccordingly(stopFrequency);
                    }
                    else
                    {
                        value = StopFrequencyValidator.ValidationSpec.Max - 20.0;
                        stopFrequency = value + 20.0;
                        ChangeStopSetValidatorAccordingly(stopFrequency);
                    }
                }
                else if ((stopFrequency - value) < 20.0)
                {
                    // Example: with stop 2,000,000, a request of 1,999,990 leaves a gap of 10, so
                    // stop moves to 2,000,010. The stop bound update also raises the start
                    // validator maximum, so the Validate call below accepts the request.
                    stopFrequency = value + 20.0;
                    ChangeStopSetValidatorAccordingly(stopFrequency);
                }
                StartFrequencyValidator.Validate(value, ref propose);
            }
            catch (ObneTec.VNAException.VNAArgumentException ce)
            {
                throw ce;
            }
            finally
            {
                startFrequency = propose;
                ChangeStartSetValidatorAccordingly(propose);
                SetValidSpanCntrFreq();
            }

            return value;
        }

        /// <summary>
        /// Raises FrequencySweepEvent with the range the channel actually sweeps. When segmented it
        /// sends the segment start and stop (indices for index-based sweeps, frequencies for
        /// frequency-based ones); otherwise it sends the linear start and stop. Center and span are
        /// always the linear values.
        /// </summary>
        private void FireFrequencySweepEvent()
        {
            double tmpStart = startFrequency;
            double tmpStop = stopFrequency;

            //if the channel is in segmented sweep, start and stop frequency 
            //need to go through the segmented collection and find the min and max
            if (IsInIndexBaseSegmentedSweep())
            {
                try
                {
                    tmpStart = SegSweep.IndexBased.StartIndex;
                    tmpStop = SegSweep.IndexBased.StopIndex;
                }
                catch (ObneTec.VNAException.VNAArgumentException abException)
                {
                    throw abException;
                }
            }
            else if (IsInFreqBaseSegmentedSweep())
            {
                try
                {
                    tmpStart = SegSweep.FreqBased.StartFreq;
                    tmpStop = SegSweep.FreqBased.StopFreq;
                }
                catch (ObneTec.VNAException.VNAArgumentException abException)
                {
                    throw abException;
                }
            }
            if (sm != null)
            {
                sm(this, new ObneTec.SweepRangeEventArgs<double>(tmpStart, tmpStop,
                    centerFrequency, spanFrequency, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
            }
        }

        /// <summary>
        /// Raw access: no validation, no validator bound update, no center/span recompute and no
        /// event.
        /// </summary>
        internal double FrequencySweepStopFreq
        {
            get { return stopFrequency; }
            set { stopFrequency = value; }
        }
        internal double FrequencySweepStartFreq
        {
            get { return startFrequency; }
            set { startFrequency = value; }
        }

        double ObneTec.Sweep.IFrequencySweep.StopFreq
        {
            get
            {
                double rtn = stopFrequency;
                if (!InInitialization)
                {
                    if (IsInSegmentedSweep())
                    {
                        rtn = ((ObneTec.Sweep.ISweep)SegSweep).Stop;
                    }
                }
                return rtn;
            }
            // Same routing and finally behavior as the StartFreq setter, using validSegStop and
            // SetStopFreqForLinearFreq; an index-based value is truncated to an int StopIndex.
            // Only VNAArgumentException is caught here, so any other exception propagates after
            // the finally block.
            set
            {
                try
                {
                    if (InInitialization)
                    {
                        value = SetStopFreqForLinearFreq(value);
                    }
                    else
                    {
                        if (IsInSegmentedSweep())
                        {
                            try
                            {
                                if (IsInIndexBaseSegmentedSweep())
                                {
                                    try
                                    {
                                        validSegStop(false);
                                        SegSweep.IndexBased.StopIndex = (int)value;
                                    }
                                    catch (ObneTec.VNAException.VNAArgumentException ce)
                                    {
                                        throw ce;
                                    }
                                }
                                else if (IsInFreqBaseSegmentedSweep())
                                {
                                    try
                                    {
                                        validSegStop(true);
                                        SegSweep.FreqBased.StopFreq = value;
                                    }
                                    catch (ObneTec.VNAException.VNAArgumentException ce)
                                    {
                                        throw ce;
                                    }
                                }
                            }
                            catch (ObneTec.VNAException.VNAArgumentException ce)
                            {
                                throw ce;
                            }

                        }
                        else
                        {
                            value = SetStopFreqForLinearFreq(value);
                        }
                    }
                }
                catch (ObneTec.VNAException.VNAArgumentException ce)
                {
                    throw ce;
                }
                finally
                {
                    FireFrequencySweepEvent();
                    this.ActionClass.ActionFlag.SetOn(stopFrequencyValidator.ValidationSpec.ActionNeeded);
                    this.ActionClass.ResetChannelInSyncWithDSP();
                    this.ActionClass.SettingChanges();
                }
            }
        }

        /// <summary>
        /// Mirror of SetStartFreqForLinearFreq. The request is raised to at least the start minimum
        /// plus 20 and snapped to calibration points without the index limit, and start is pulled
        /// down so that it stays at least 20 below stop. Here other exceptions are logged and
        /// swallowed, and the finally block still commits propose. CreateHarmonicSweep calls this
        /// directly to place the last harmonic.
        /// </summary>
        private double SetStopFreqForLinearFreq(double value)
        {
            double propose = stopFrequency;
            try
            {
                if (value < StartFrequencyValidator.ValidationSpec.Min + 20.0)
                    value = StartFrequencyValidator.ValidationSpec.Min + 20.0;
                value = ValidateCalFreq(value, false, ObneTec.MTEnum.RangeType.STOP);

                // A request at or below start drags start to the request less 20, unless that
                // would go under the start minimum; then stop goes to the minimum plus 20 and
                // start to the minimum. Example of the small-gap case: with start 5,000,000, a
                // request of 5,000,010 moves start to 4,999,990, and the lowered stop validator
                // minimum lets the request validate.
                if (value <= startFrequency)
                {
                    if (value > (StartFrequencyValidator.ValidationSpec.Min + 20.0))
                    {
                        startFrequency = value - 20.0;
                        ChangeStartSetValidatorAccordingly(startFrequency);
                    }
                    else
                    {
                        value = StartFrequencyValidator.ValidationSpec.Min + 20.0;
                        startFrequency = value - 20.0;
                        ChangeStartSetValidatorAccordingly(startFrequency);
                    }
                }
                else if ((value - startFrequency) < 20.0)
                {
                    startFrequency = value - 20.0;
                    ChangeStartSetValidatorAccordingly(startFrequency);
                }
                StopFrequencyValidator.Validate(value, ref propose);
            }
            catch (ObneTec.VNAException.VNAArgumentException ce)
            {
                throw ce;
            }
            catch (Exception eee)
            {
                MtELWrapper.WriteErrorToEventLog("Error in setting stopFreq.", eee);
            }
            finally
            {
                stopFrequency = propose;
                ChangeStopSetValidatorAccordingly(propose);
                SetValidSpanCntrFreq();
            }

            return value;
        }

        /// <summary>
        /// The setter snaps and validates the request. In the finally block it stores the proposal
        /// and rebuilds start and stop around it with SetValidStartStopFreqFromCenter. The event is
        /// raised directly with the linear values rather than through FireFrequencySweepEvent, so
        /// segment ranges are not substituted.
        /// </summary>
        double ObneTec.Sweep.IFrequencySweep.CenterFreq
        {
            get
            {
                return centerFrequency;
            }
            set
            {
                double propose = 0.0;
                try
                {
                    value = ValidateCalFreq(value, true, ObneTec.MTEnum.RangeType.CENTER);
                    CenterFrequencyValidator.Validate(value, ref propose);
                }
                catch (ObneTec.VNAException.VNAArgumentException ce)
                {
                    throw ce;
                }
                finally
                {

                    centerFrequency = propose;
                    SetValidStartStopFreqFromCenter();
                    if (sm != null)
                    {
                        sm(this, new ObneTec.SweepRangeEventArgs<double>(
                            startFrequency, stopFrequency, centerFrequency, spanFrequency,
                            this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }
                    this.ActionClass.ActionFlag.SetOn(centerFrequencyValidator.ValidationSpec.ActionNeeded);
                    this.ActionClass.ResetChannelInSyncWithDSP();
                    this.ActionClass.SettingChanges();
                }
            }
        }

        /// <summary>
        /// The setter follows the CenterFreq flow but rebuilds the range through
        /// SetValidStartStopFreqFromSpan, which reads the old start and stop before overwriting
        /// them. The span is snapped against the calibration frequency list like an absolute
        /// frequency.
        /// </summary>
        double ObneTec.Sweep.IFrequencySweep.SpanFreq
        {
            get
            {
                return spanFrequency;
            }
            set
            {
                double propose = 0.0;
                try
                {
                    value = ValidateCalFreq(value, true, ObneTec.MTEnum.RangeType.SPAN);
                    SpanFrequencyValidator.Validate(value, ref propose);
                }
                catch (ObneTec.VNAException.VNAArgumentException ce)
                {
                    throw ce;
                }
                finally
                {
                    spanFrequency = propose;
                    SetValidStartStopFreqFromSpan();
                    if (sm != null)
                    {
                        sm(this, new ObneTec.SweepRangeEventArgs<double>(
                            startFrequency, stopFrequency, centerFrequency, spanFrequency,
                            this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }
                    this.ActionClass.ActionFlag.SetOn(centerFrequencyValidator.ValidationSpec.ActionNeeded);
                    this.ActionClass.ResetChannelInSyncWithDSP();
                    this.ActionClass.SettingChanges();
                }
            }
        }
        #endregion

        #region IFrequencySweep Members

        /// <summary>
        /// Turns the linear sweep into one whose points are whole multiples of the start frequency.
        /// Stop becomes the largest multiple below the current stop plus 10, and the point count
        /// becomes the number of multiples. CW is turned off first with a CwModeEvent, power and
        /// segmented sweeps are refused, and the method returns early if the sweep is already
        /// harmonic. Example: start 1,000,000 and stop 10,000,000 give 10 points and stop
        /// 10,000,000.
        /// </summary>
        public void CreateHarmonicSweep()
        {
            try
            {
                if (IsInPowerSweep() || IsInSegmentedSweep())
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.VaUnknownProblem,
                        "Not allowed in power sweep or segmented sweep.",
                        "Not Allowed.");
                }
                if (isCwOn)
                {
                    isCwOn = false;
                    if (sr != null)
                    {
                        sr(this, new ObneTec.ThreeParamEventArgs<bool>(isCwOn,
                            ChannelNumber, appName));
                    }
                }

                if (isHarmonicSweep) return;

                int newPoints = 0;
                double refStop = stopFrequency;
                double step = startFrequency;
                double initStep = step;
                // step walks through the multiples of start. The loop ends once a multiple passes
                // stop by 10 or more, or when the count reaches MaxPointsAllow-1. step is then
                // reset to the last multiple counted.
                while ((step - refStop) < 10.0 && (newPoints < (WorkingChan.MaxPointsAllow - 1)))
                {
                    step = step + startFrequency;
                    newPoints++;
                }
                step = initStep * (double)newPoints;

                // Fewer than two multiples fit, so one more multiple is added, provided it stays
                // below the channel maximum. Example: start 5,000,000 and stop 6,000,000 give one
                // multiple, so stop becomes 10,000,000 with 2 points. The remainder loop then
                // steps until step is an exact multiple of start; for this example it does not
                // run.
                if (newPoints < 2)
                {
                    step = step + initStep;
                    if (step >= WorkingChan.MaxFreqAllow)
                    {
                        throw new ObneTec.VNAException.VNAArgumentException(
                            ObneTec.VNAException.ExceptionEnum.VaStartStop,
                            "Not possible to create harmonic sweep with current start. Harmonic too big.",
                            "Harmonic too big.");
                    }
                    newPoints++;
                    double rem = Math.IEEERemainder(step, startFrequency);
                    while ((rem = Math.IEEERemainder(step, initStep)) != 0.0)
                    {
                        step = step + rem;
                        ++newPoints;
                    }
                }

                // Stop goes through the linear stop path, so the gap and calibration rules apply.
                // The count goes through the public NumPoints setter, which takes the linear path
                // because CW was turned off above.
                SetStopFreqForLinearFreq(step);
                NumPoints = newPoints;
            }
            catch (ObneTec.VNAException.VNAArgumentException ce)
            {
                throw ce;
            }
            catch (Exception eee)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in CreateHarmonicSweep.", eee);
            }
            finally
            {
                FireFrequencySweepEvent();
                this.ActionClass.ActionFlag.SetOn(stopFrequencyValidator.ValidationSpec.ActionNeeded);
                this.ActionClass.ResetChannelInSyncWithDSP();
                this.ActionClass.SettingChanges();
            }
        }

        /// <summary>
        /// Decides the harmonic flag from start and stepSize. With CW on the sweep is not harmonic;
        /// start equal to the step is harmonic; otherwise start must be an exact multiple of the
        /// step with a ratio below 10 or below 0.02 × NumPoints. Example: start 3,000,000 and step
        /// 1,000,000 give ratio 3, which is harmonic. Start 50,000,000 with the same step and 201
        /// points gives 50, which is neither below 10 nor below 4.02, so it is not harmonic.
        /// </summary>
        private void SetHarmonicSweep()
        {
            if (isCwOn)
            {
                IsHarmonicSweep = false;
            }
            else
            {
                if (startFrequency == stepSize)
                {
                    IsHarmonicSweep = true;
                }
                else
                {
                    double result;
                    double rem = Math.IEEERemainder(startFrequency, stepSize);

                    // Within 8 display units (0.02 * 400) is considered harmonic sweep.
                    if (rem == 0.0)
                    {
                        result = startFrequency / stepSize;
                        if (result < 10.0 || result < (0.02 * (double)NumPoints))
                        {
                            IsHarmonicSweep = true;
                            return;
                        }
                        IsHarmonicSweep = false;
                    }
                    else
                    {
                        IsHarmonicSweep = false;
                    }
                }
            }
        }

        //Stepsize matters only when Harmonic Sweep.
        public double StepSize
        {
            get { return stepSize; }
            // Stores the step first, then recomputes the harmonic flag from it. The step-size
            // event fires in the finally block even if that recompute throws.
            set
            {
                try
                {
                    stepSize = value;
                    SetHarmonicSweep();
                }
                catch (ObneTec.VNAException.VNAArgumentException ce)
                {
                    throw ce;
                }
                finally
                {
                    if (ss != null)
                    {
                        ss(this, new ObneTec.ThreeParamEventArgs<double>(stepSize,
                            ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }
                }
            }
        }

        /// <summary>
        /// Adjusts a point count to the calibration point density when the channel is not in power
        /// sweep and a non-CW, non-interpolated calibration is active. In the swept-frequency
        /// variant, 401 is passed to the helper as an extra argument. When a calibrator exists but
        /// those conditions fail, prevPoint receives the unadjusted count; in the other cases
        /// prevPoint keeps what the caller passed.
        /// </summary>
        private int ValidateCalPoints(int pt, ref int prevPoint)
        {
            int rtn = pt;
            if (!this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepMode)
            {
                ObneTec.PostProcessing.IRFCalibrator calibrator = this.ActionClass.ChannelComponents.TrCalibrator;
                if (calibrator != null)
                {
                    if (calibrator.CalStatus && !calibrator.ExistingCal.CwMode && !calibrator.Interpolation)
                    {
                        if (!(this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)) //No Sweepfreq
                            rtn = HelperFunctions.GetAppropNumPointWithDensity(calibrator.ExistingCal.TempCalPoints, pt);
                        else //Sweepfreq
                            rtn = HelperFunctions.GetAppropNumPointWithDensity(calibrator.ExistingCal.TempCalPoints, pt, 401);

                    }
                    else
                    {
                        prevPoint = rtn;
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// The getter returns the segment display points or the power sweep points in those modes,
        /// and the linear count otherwise. Unlike the public NumPoints, it never reports the CW
        /// count.
        /// </summary>
        int ObneTec.Sweep.IFrequencySweep.NumPoints
        {
            get
            {
                int rtn = frequencyNumPoints;
                if (IsInSegmentedSweep())
                {
                    rtn = SegSweep.TotalDisplayPoints;
                }
                else if (IsInPowerSweep())
                {
                    rtn = PowerSweep.NumPoints;
                }
                return rtn;
            }
            // A request equal to the stored count is ignored. The validator writes the accepted
            // count into rollBack. The finally block then applies the calibration density, and
            // only a real change updates the field, lastFrequencyNumPoints and the resync flags.
            // The point-count event fires after every request that differs from the stored count.
            set
            {
                if (value != frequencyNumPoints)
                {
                    int rollBack = 0;
                    try
                    {
                        ValidateMemoryAvailable(value, ref rollBack);
                        FrequencyNumPointsValidator.Validate(value, ref rollBack);
                    }
                    catch (ObneTec.VNAException.VNASystemException ce)
                    {
                        throw ce;
                    }
                    catch (ObneTec.VNAException.VNAArgumentException ce)
                    {
                        throw ce;
                    }
                    finally
                    {
                        int lastPt = rollBack;
                        rollBack = ValidateCalPoints(rollBack, ref lastPt);
                        if (frequencyNumPoints != rollBack)
                        {
                            frequencyNumPoints = rollBack;
                            lastFrequencyNumPoints = lastPt;
                            this.ActionClass.ActionFlag.SetOn(frequencyNumPointsValidator.ValidationSpec.ActionNeeded);
                            this.ActionClass.ResetChannelInSyncWithDSP();
                            this.ActionClass.SettingChanges();
                        }
                        if (sq != null)
                        {
                            sq(this, new ObneTec.ThreeParamEventArgs<int>(frequencyNumPoints,
                                this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                        }
                    }

                }

            }
        }

        /// <summary>
        /// Validates center and span as a pair, then builds start and stop by clamping each to its
        /// own validator range through SetValidStartStopFreq. Unlike the separate center and span
        /// setters, no calibration snapping and no 20-wide fallback are applied.
        /// </summary>
        void ObneTec.Sweep.IFrequencySweep.ConfigureCenterSpanFreq(double Center, double Span)
        {
            double propose1 = 0.0;
            double propose2 = 0.0;
            try
            {
                CenterFrequencyValidator.Validate(Center, ref propose1);
                SpanFrequencyValidator.Validate(Span, ref propose2);
            }
            catch (ObneTec.VNAException.VNAArgumentException ce)
            {
                throw ce;
            }
            finally
            {

                centerFrequency = propose1;
                spanFrequency = propose2;
                SetValidStartStopFreq();
                if (sm != null)
                {
                    sm(this, new ObneTec.SweepRangeEventArgs<double>(
                        startFrequency, stopFrequency, centerFrequency, spanFrequency,
                        this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
                this.ActionClass.ActionFlag.SetOn(centerFrequencyValidator.ValidationSpec.ActionNeeded);
                this.ActionClass.ResetChannelInSyncWithDSP();
                this.ActionClass.SettingChanges();
            }
        }

        /// <summary>
        /// Sets start and stop together. Start above stop is rejected before any state changes. The
        /// validators are first set to the new pair (stop minimum = Start, start maximum = Stop, CW
        /// bounds = Start..Stop), so neither request is judged against its old partner.
        /// </summary>
        void ObneTec.Sweep.IFrequencySweep.ConfigureStartStopFreq(double Start, double Stop)
        {
            double propose1 = startFrequency;
            double propose2 = stopFrequency;
            double fsStart = startFrequency;
            double fsStop = stopFrequency;
            try
            {
                if (Start > Stop)
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.VaStartStop,
                        "Start is greater than Stop",
                        "GenRange");
                }
                StopFrequencyValidator.ValidationSpec.Min = Start;
                StartFrequencyValidator.ValidationSpec.Max = Stop;
                CwFrequencyValidator.ValidationSpec.Min = Start;
                CwFrequencyValidator.ValidationSpec.Max = Stop;
                // During each Validate call, the partner field temporarily holds the new partner
                // value and is restored right after. The order of the two validations depends on
                // whether the new start lies below the current stop.
                if (Start < stopFrequency)
                {
                    this.stopFrequency = Stop;
                    StartFrequencyValidator.Validate(Start, ref propose1);
                    this.stopFrequency = fsStop;
                    this.startFrequency = Start;
                    StopFrequencyValidator.Validate(Stop, ref propose2);
                    this.startFrequency = fsStart;
                }
                else
                {
                    this.startFrequency = Start;
                    StopFrequencyValidator.Validate(Stop, ref propose2);
                    this.startFrequency = fsStart;
                    this.stopFrequency = Stop;
                    StartFrequencyValidator.Validate(Start, ref propose1);
                    this.stopFrequency = fsStop;
                }

            }
            catch (ObneTec.VNAException.VNAArgumentException ce)
            {
                throw ce;
            }
            finally
            {
                // The commit happens in the finally block: the proposals become start and stop,
                // and CW is clamped into the new range. Example: CW 5,000,000 with a new range of
                // 10,000,000–20,000,000 becomes 10,000,000.
                startFrequency = propose1;
                stopFrequency = propose2;
                if (cwFrequency < startFrequency)
                {
                    cwFrequency = startFrequency;
                }
                else if (cwFrequency > stopFrequency)
                {
                    cwFrequency = stopFrequency;
                }
                SetValidSpanCntrFreq();
                if (sm != null)
                {
                    sm(this, new ObneTec.SweepRangeEventArgs<double>(
                        startFrequency, stopFrequency, centerFrequency, spanFrequency,
                        this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
                this.ActionClass.ActionFlag.SetOn(startFrequencyValidator.ValidationSpec.ActionNeeded);
                this.ActionClass.ResetChannelInSyncWithDSP();
                this.ActionClass.SettingChanges();
            }
        }

        /// <summary>
        /// Spacing between linear points. Example: 1,000,000 to 3,000,000 with 201 points gives
        /// 2,000,000 / 200 = 10,000.
        /// </summary>
        public double GetFreqStepSize()
        {
            return (stopFrequency - startFrequency) / (frequencyNumPoints - 1);
        }
        #endregion

        #region ICwMode Members

        double ObneTec.Sweep.ICwMode.CwFrequency
        {
            get
            {
                return cwFrequency;
            }
            // Validation writes the accepted value into propose. Only a changed value is stored
            // and flagged, while the CW frequency event fires after every set.
            set
            {
                double propose = 0.0;
                try
                {
                    CwFrequencyValidator.Validate(value, ref propose);
                }
                catch (ObneTec.VNAException.VNAArgumentException ce)
                {
                    throw ce;
                }
                finally
                {
                    if (propose != cwFrequency)
                    {
                        cwFrequency = propose;
                        this.ActionClass.ActionFlag.SetOn(CwFrequencyValidator.ValidationSpec.ActionNeeded);
                        this.ActionClass.SettingChanges();
                    }
                    if (sn != null)
                    {
                        sn(this, new ObneTec.ThreeParamEventArgs<double>(cwFrequency,
                            this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }
                }
            }
        }

        int ObneTec.Sweep.ICwMode.NumPoints
        {
            get
            {
                return cwNumPoints;
            }
            // Follows the frequency point-count setter's flow but without calibration density
            // adjustment. Equal requests are ignored, and the CW point event fires after every
            // other request.
            set
            {
                if (value != cwNumPoints)
                {
                    int rollBack = 0;
                    try
                    {
                        ValidateMemoryAvailable(value, ref rollBack);
                        CwNumPointsValidator.Validate(value, ref rollBack);
                    }
                    catch (ObneTec.VNAException.VNASystemException ce)
                    {
                        throw ce;
                    }
                    catch (ObneTec.VNAException.VNAArgumentException ce)
                    {
                        throw ce;
                    }
                    finally
                    {
                        if (rollBack != cwNumPoints)
                        {
                            cwNumPoints = rollBack;
                            this.ActionClass.ActionFlag.SetOn(CwNumPointsValidator.ValidationSpec.ActionNeeded);
                            this.ActionClass.ResetChannelInSyncWithDSP();
                            this.ActionClass.SettingChanges();
                        }
                        if (so != null)
                        {
                            so(this, new ObneTec.ThreeParamEventArgs<int>(cwNumPoints,
                                this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reported CW state: it is forced false in segmented or power sweep while isCwOn itself is
        /// kept.
        /// </summary>
        private bool CheckIfCwOn()
        {
            bool cwOn = isCwOn;
            if (IsInSegmentedSweep() || IsInPowerSweep())
            {
                cwOn = false;
            }
            return cwOn;
        }

        bool ObneTec.Sweep.ICwMode.IsCwOn
        {
            get
            {
                return CheckIfCwOn();
            }
            set
            {
                if (isCwOn != value)
                {
                    // Turning CW off in the S-parameter application while a CW calibration is
                    // active switches calibration off before the flag changes. After any change,
                    // the current application is told that marker and limit modes changed.
                    if (appName == ObneTec.MTEnum.ApplicationEnum.SParameter
                        && this.ActionClass.ChannelComponents.TrCalibrator.CalStatus
                        && this.ActionClass.ChannelComponents.TrCalibrator.ExistingCal.CwMode
                        && !value)
                    {
                        this.ActionClass.ChannelComponents.TrCalibrator.CalStatus = false;
                    }
                    isCwOn = value;
                    ((ApplicationBase)SysCtrl.ChannelCollection[ChannelNumber].CurrentApplication).InformMarkerModeChange();
                    ((ApplicationBase)SysCtrl.ChannelCollection[ChannelNumber].CurrentApplication).InformLimitModeChange();
                }
                // The event and the action flags are sent on every set, even when the value did
                // not change. The event reports false while the channel is in segmented sweep.
                if (sr != null)
                {
                    bool cwOn = isCwOn;
                    if (IsInSegmentedSweep())
                    {
                        cwOn = false;
                    }
                    sr(this, new ObneTec.ThreeParamEventArgs<bool>(cwOn,
                        this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
                // The flag set depends on the model: the first list includes SendFreqList, and the
                // second has SendDataPointAttributes in its place. Other models get no flags here
                // but still get the resync and SettingChanges calls.
                if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.M5080A)
                {
                    this.ActionClass.ActionFlag.SetOn(
                        VallaLio.Impl.ActionClass.ActionBitField.Flag.UpdateFreqList
                        | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendFreqList
                        | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStopSweep
                        | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStartSweep
                        | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendFreqIndex
                        | VallaLio.Impl.ActionClass.ActionBitField.Flag.ClearDataBuffer
                        | VallaLio.Impl.ActionClass.ActionBitField.Flag.ReconfigureDataBuffer
                        | VallaLio.Impl.ActionClass.ActionBitField.Flag.UpdateRcvrFreqList);
                }
                else if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.M5090A)
                {
                    this.ActionClass.ActionFlag.SetOn(
                        VallaLio.Impl.ActionClass.ActionBitField.Flag.UpdateFreqList
                        | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStopSweep
                        | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStartSweep
                        | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendFreqIndex
                        | VallaLio.Impl.ActionClass.ActionBitField.Flag.ClearDataBuffer
                        | VallaLio.Impl.ActionClass.ActionBitField.Flag.ReconfigureDataBuffer
                        | VallaLio.Impl.ActionClass.ActionBitField.Flag.SendDataPointAttributes
                        | VallaLio.Impl.ActionClass.ActionBitField.Flag.UpdateRcvrFreqList);
                }
                this.ActionClass.ResetChannelInSyncWithDSP();
                this.ActionClass.SettingChanges();
            }
        }
        #endregion

        #region Points and frequency lists

        private void ValidateMemoryAvailable(int newPoint, ref int result)
        {
        }

        /// <summary>
        /// Estimates memory in units of 2^20 bytes. Each added point needs 1,024 data bytes, 28
        /// frequency bytes and 96 buffer bytes, and each point in totalPoints adds 512 bytes. The
        /// sum is shifted right by 20 and one is added, so the result is at least 1. Example: 1,000
        /// added and 1,000 total give 1,148,000 + 512,000 = 1,660,000 bytes, which is 1 after the
        /// shift, so 2.
        /// </summary>
        private int GetMemoryInMbNeeded(int pointAddition, int totalPoints)
        {
            int memoryMb = 0;
            long dataBytes = pointAddition * 16 * 4 * 2 * 8;
            long freqBytes = pointAddition * 8 * 3 + pointAddition * 4;
            long bufferBytes = pointAddition * 12 * 4 * 2;
            long totalBytes = dataBytes + freqBytes + bufferBytes;
            totalBytes += totalPoints * 16 * 4 * 2 * 4;
            memoryMb = (int)(1L + (totalBytes >> 20));
            return memoryMb;
        }

        /// <summary>
        /// True only when the value differs from the count of the active mode (CW or linear), so
        /// the public NumPoints setter skips repeats of the current value.
        /// </summary>
        private bool ContinueToSetNumPoints(int val)
        {
            bool rtn = false;
            if (isCwOn)
            {
                if (cwNumPoints != val)
                    rtn = true;
            }
            else if (frequencyNumPoints != val)
            {
                rtn = true;
            }
            return rtn;
        }

        /// <summary>
        /// Precedence is segmented sweep, then power sweep, then CW, then linear.
        /// </summary>
        public int NumPoints
        {
            get
            {
                int rtn = frequencyNumPoints;
                if (IsInSegmentedSweep())
                {
                    rtn = SegSweep.TotalDisplayPoints;
                }
                else if (IsInPowerSweep())
                {
                    rtn = PowerSweep.NumPoints;
                }
                else if (isCwOn)
                {
                    rtn = cwNumPoints;
                }
                else
                {
                    rtn = frequencyNumPoints;
                }
                return rtn;
            }
            // Validation and the commit go to the CW or the linear count according to isCwOn. The
            // linear path also resets DSP sync, while the CW path only flags. Neither path applies
            // calibration density, unlike the IFrequencySweep.NumPoints setter. The active mode's
            // point event fires for every request that is not a repeat.
            set
            {
                if (ContinueToSetNumPoints(value))
                {
                    int rollBack = 0;
                    try
                    {
                        ValidateMemoryAvailable(value, ref rollBack);
                        if (isCwOn)
                            CwNumPointsValidator.Validate(value, ref rollBack);
                        else
                            FrequencyNumPointsValidator.Validate(value, ref rollBack);
                    }
                    catch (ObneTec.VNAException.VNASystemException ce)
                    {
                        throw ce;
                    }
                    catch (ObneTec.VNAException.VNAArgumentException ce)
                    {
                        throw ce;
                    }
                    finally
                    {
                        if (isCwOn)
                        {
                            if (rollBack != cwNumPoints)
                            {
                                cwNumPoints = rollBack;
                                this.ActionClass.ActionFlag.SetOn(cwNumPointsValidator.ValidationSpec.ActionNeeded);
                                this.ActionClass.SettingChanges();
                            }
                            if (so != null)
                            {
                                so(this, new ObneTec.ThreeParamEventArgs<int>(cwNumPoints,
                                    this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                            }
                        }
                        else
                        {
                            if (rollBack != frequencyNumPoints)
                            {
                                frequencyNumPoints = rollBack;
                                this.ActionClass.ResetChannelInSyncWithDSP();
                                this.ActionClass.ActionFlag.SetOn(frequencyNumPointsValidator.ValidationSpec.ActionNeeded);
                                this.ActionClass.SettingChanges();
                            }
                            if (sq != null)
                            {
                                sq(this, new ObneTec.ThreeParamEventArgs<int>(frequencyNumPoints,
                                    this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In segmented sweep the frequency-based segment sweep's flag is reported. The setter
        /// always stores the local flag and raises its event.
        /// </summary>
        public bool IsHarmonicSweep
        {
            get
            {
                if (IsInSegmentedSweep())
                {
                    return this.ActionClass.ChannelComponents.LinearSegmentedSweep.FreqBased.IsHarmonicSweep;
                }
                return isHarmonicSweep;
            }
            set
            {
                isHarmonicSweep = value;
                if (su != null)
                {
                    su(this, new ObneTec.ThreeParamEventArgs<bool>(isHarmonicSweep,
                        this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Applies a complete range without validation, calibration snapping or resync flags. Start
        /// and stop are stored, the validator bounds follow them, center and span are derived, and
        /// the step size updates the harmonic flag. The range event here carries no channel or
        /// application. The point count is skipped in CW mode, and its event fires only when the
        /// count changes.
        /// </summary>
        internal void ConfigureNewValues(double start, double stop, double stepSize, int numPoints)
        {
            startFrequency = start;
            stopFrequency = stop;
            ChangeStartSetValidatorAccordingly(start);
            ChangeStopSetValidatorAccordingly(stop);
            SetValidSpanCntrFreq();
            // An infinite step becomes 0 before it reaches StepSize and SetHarmonicSweep.
            if (double.IsInfinity(stepSize))
            {
                stepSize = 0.0;
            }
            StepSize = stepSize;
            if (sm != null)
            {
                sm(this, new ObneTec.SweepRangeEventArgs<double>(
                    startFrequency, stopFrequency, centerFrequency, spanFrequency));
            }
            if (isCwOn)
                return;
            if (frequencyNumPoints != numPoints)
            {
                frequencyNumPoints = numPoints;
                if (sq != null)
                {
                    sq(this, new ObneTec.ThreeParamEventArgs<int>(frequencyNumPoints,
                        this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// False while the update flag for the active list (the power list in power sweep, the
        /// frequency list otherwise) is pending in either the action flags or the local actions.
        /// FreqListDisplay and FrequencyList throw in the frequency-list case instead of returning
        /// stale data.
        /// </summary>
        public bool FreqListReady
        {
            get
            {
                if (IsInPowerSweep())
                {
                    if (this.ActionClass.ActionFlag.AnyOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.UpdatePowerList)
                        || this.ActionClass.LocalAction.AnyOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.UpdatePowerList))
                    {
                        return false;
                    }
                    return true;
                }
                if (this.ActionClass.ActionFlag.AnyOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.UpdateFreqList)
                    || this.ActionClass.LocalAction.AnyOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.UpdateFreqList))
                {
                    return false;
                }
                return true;
            }
        }

        public List<int> FreqIndex
        {
            get { return this.ActionClass.ChannelComponents.FrequencyIndexes; }
        }

        public List<double> FreqList
        {
            get { return this.ActionClass.ChannelComponents.FrequencyList; }
        }

        /// <summary>
        /// Builds the displayed frequencies by mapping each of the first NumPoints indexes into the
        /// channel's full frequency list, then appends -1.0 as an end marker. Example: list 1, 2,
        /// 3, 4 with indexes 0, 2, 3 and 3 points gives 1, 3, 4, -1. The index list must hold at
        /// least NumPoints entries.
        /// </summary>
        public List<double> FreqListDisplay
        {
            get
            {
                if (this.ActionClass.ActionFlag.AnyOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.UpdateFreqList)
                    || this.ActionClass.LocalAction.AnyOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.UpdateFreqList))
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.VaNotReady,
                        "Not Ready",
                        "Invalid Frequency");
                }
                List<double> displayList = new List<double>();
                List<double> freqList = this.ActionClass.ChannelComponents.FrequencyList;
                List<int> freqIndexes = this.ActionClass.ChannelComponents.FrequencyIndexes;
                int points = NumPoints;
                for (int i = 0; i < points; i++)
                {
                    double freq = freqList[freqIndexes[i]];
                    displayList.Add(freq);
                }
                displayList.Add(-1.0);
                return displayList;
            }
        }

        /// <summary>
        /// Array form with the same -1.0 end marker. In the reported CW state it holds only the CW
        /// frequency and the marker, so its length is 2; otherwise it is NumPoints+1.
        /// </summary>
        public double[] FrequencyList
        {
            get
            {
                if (this.ActionClass.ActionFlag.AnyOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.UpdateFreqList)
                    || this.ActionClass.LocalAction.AnyOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.UpdateFreqList))
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.VaNotReady,
                        "Not Ready",
                        "Invalid Frequency");
                }
                double[] rtn;
                if (CheckIfCwOn())
                {
                    rtn = new double[2];
                    rtn[0] = cwFrequency;
                    rtn[1] = -1.0;
                }
                else
                {
                    rtn = new double[NumPoints + 1];
                    List<double> freqList = this.ActionClass.ChannelComponents.FrequencyList;
                    List<int> freqIndexes = this.ActionClass.ChannelComponents.FrequencyIndexes;
                    for (int i = 0; i < NumPoints; i++)
                    {
                        rtn[i] = freqList[freqIndexes[i]];
                    }
                    rtn[NumPoints] = -1.0;
                }
                return rtn;
            }
        }

        /// <summary>
        /// Replaces the sweep with a caller-supplied list of discrete frequencies. The result must
        /// have at most MaxPointsAllow entries, at least two unless the isSPGCA flag is set, and
        /// first and last entries inside the channel limits. Calibration is then switched off, and
        /// the list is handed to the frequency-based segment sweep. VNAArgumentException is the
        /// only exception rethrown here; any other propagates unchanged.
        /// </summary>
        public void InputFrequencyList(List<double> freqList)
        {
            try
            {
                List<double> newList = new List<double>();
                foreach (double freq in freqList)
                {
                    // -1.0 ends the input, matching the marker that FrequencyList and
                    // FreqListDisplay append, so a list read back from them can be passed in
                    // directly. Zero or negative entries are rejected.
                    if (freq == -1.0)
                        break;
                    if (freq <= 0.0)
                    {
                        throw new ObneTec.VNAException.VNAArgumentException(
                            ObneTec.VNAException.ExceptionEnum.VaUnknownProblem,
                            "Negative or 0 value frequency not Allowed.",
                            "Not Allowed.");
                    }
                    newList.Add(freq);
                }
                newList.Add(-1.0);
                // count is the number of real entries, excluding the appended marker. It is passed
                // by reference and read back as the number of entries to keep.
                int count = newList.Count - 1;
                HelperFunctions.SortAndDedupeFreqList(ref newList, ref count);
                // When count shrank, the entries from position count up to just before the final
                // marker are removed, leaving count values followed by -1.0. Example: five values
                // plus the marker with count 3 removes positions 3 and 4.
                if (count < newList.Count - 1)
                {
                    newList.RemoveRange(count, newList.Count - count - 1);
                }
                if (count > WorkingChan.MaxPointsAllow)
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.VaUnknownProblem,
                        "Points exceed maximum allow.",
                        "Not Allowed.");
                }
                if (count < 2 && !SysCtrl.gpibData.isSPGCA)
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.VaUnknownProblem,
                        "Minimum of two points required.",
                        "Not Allowed.");
                }
                // Start and stop are the first entry and the count-th entry, read after the sort
                // helper has run. With a single entry, which only the isSPGCA case allows, both
                // are that entry.
                double start = newList[0];
                double stop = 0.0;
                if (count >= 1)
                    stop = newList[count - 1];
                else
                    stop = newList[0];
                if (start < WorkingChan.MinFreqAllow)
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.VaUnknownProblem,
                        "Start is less than that allowed.",
                        "Not Allowed.");
                }
                if (stop > WorkingChan.MaxFreqAllow)
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.VaUnknownProblem,
                        "Stop is greater than that allowed.",
                        "Not Allowed.");
                }
                if (Calibrator.CalStatus)
                {
                    Calibrator.CalStatus = false;
                }
                // With the receiver-offset option and multiple sources on, a list that reaches
                // outside the multiple-source range switches this application's configuration back
                // to Standard.
                if (SysConfig.OptionsAvailable.ReceiverOffset_007 && this.ActionClass.ChannelComponents.MultipleSourceControl.IsMultipleSourceOn)
                {
                    bool outOfRange = false;
                    double msStart = this.ActionClass.ChannelComponents.MultipleSourceControl.StartFreq;
                    double msStop = this.ActionClass.ChannelComponents.MultipleSourceControl.StopFreq;
                    if (start < msStart)
                        outOfRange = true;
                    else if (stop > msStop)
                        outOfRange = true;
                    if (outOfRange)
                    {
                        SysCtrl.ChannelCollection[ChannelNumber].ApplicationObjects[this.ActionClass.AppName].AppConfigType
                            = ObneTec.MTEnum.AppConfigType.Standard;
                    }
                }
                ((FrequencyBaseSegmentedSweep)this.ActionClass.ChannelComponents.LinearSegmentedSweep.FreqBased).SetDiscreteFreqList(newList);
            }
            catch (ObneTec.VNAException.VNAArgumentException ce)
            {
                throw ce;
            }
        }
        #endregion
    }
}
