/*
 * Keeps a time-domain range of start, stop, center and span, plus Kaiser-Bessel beta and
 * Dolph-Chebyshev gamma, for a subclass that adds its own settings. Setting start or stop clamps
 * it against its validator, moves the other end to keep a 1e-13 gap and recomputes center and span
 * from the ends. Setting center or span rebuilds the ends around it within the limits. The four
 * validators are assigned from outside and coupled: the stop validator's Min tracks start and the
 * start validator's Max tracks stop. Range changes end in RangeChangedEvent, and real beta or
 * gamma changes reach the subclass through the abstract Inform methods.
 */
using System;
using int8 = System.SByte;
using int16 = System.Int16;
using int32 = System.Int32;
using int64 = System.Int64;
using uint8 = System.Byte;
using uint16 = System.UInt16;
using uint32 = System.UInt32;
using uint64 = System.UInt64;

using System.Runtime.Serialization;

using VallaLio.Impl.Validation;
using VallaLio.Impl.ActionClass;

using ETR = ObneTec.VNAException;
using UTILS = ObneTec.Utilities;
using ENUMS = ObneTec.MTEnum;
using EventDelegates = ObneTec;


namespace VallaLio.Impl.PostProcessing
{
    /// <summary>
    /// Class TimeDomainSetup.
    /// </summary>
    [Serializable]
    internal abstract class TimeDomainSetup : ISerializable
    {
        /// <summary>
        /// Fallback returned by RefPlaneDielectric when there is no parent or the parent has no
        /// action class.
        /// </summary>
        protected const double dielectric = 1.000649;
        
        /// <summary>
        /// The start.
        /// </summary>
        protected double start;
        /// <summary>
        /// The start validator.
        /// </summary>
        private Validator<double> startValidator;
        /// <summary>
        /// The stop.
        /// </summary>
        protected double stop;
        /// <summary>
        /// The stop validator.
        /// </summary>
        private Validator<double> stopValidator;
        /// <summary>
        /// The center.
        /// </summary>
        protected double center;
        /// <summary>
        /// The center validator.
        /// </summary>
        private Validator<double> centerValidator;
        /// <summary>
        /// The span.
        /// </summary>
        protected double span;
        /// <summary>
        /// The span validator.
        /// </summary>
        private Validator<double> spanValidator;
        /// <summary>
        /// The kaiser bessel beta.
        /// </summary>
        protected double kaiserBesselBeta = 0.5;
        /// <summary>
        /// The dolph chebyshev gamma.
        /// </summary>
        protected double dolphChebyShevGamma = 40.0;


        /// <summary>
        /// The action class.
        /// </summary>
        private IIActionClass actionClass;
        /// <summary>
        /// The td parent.
        /// </summary>
        private IITimeDomain tdParent;


        /// <summary>
        /// Occurs when [range changed event].
        /// </summary>
        public event EventHandler<EventDelegates.SweepRangeEventArgs<double>> RangeChangedEvent;
        /// <summary>
        /// Backing delegate for KaiserBetaChangedEvent, invoked directly from the KaiserBesselBeta
        /// setter.
        /// </summary>
        private EventHandler<EventDelegates.ThreeParamEventArgs<double>> KaiserBetaChanged;
        public event EventHandler<EventDelegates.ThreeParamEventArgs<double>> KaiserBetaChangedEvent
        {
            add { KaiserBetaChanged += value; }
            remove { KaiserBetaChanged -= value; }
        }
        /// <summary>
        /// Backing delegate for DolphChebyshevGammaChangedEvent, invoked directly from the
        /// DolphChebyShevGamma setter.
        /// </summary>
        private EventHandler<EventDelegates.ThreeParamEventArgs<double>> DCGammaChanged;
        public event EventHandler<EventDelegates.ThreeParamEventArgs<double>> DolphChebyshevGammaChangedEvent
        {
            add { DCGammaChanged += value; }
            remove { DCGammaChanged -= value; }
        }

        /// <summary>
        /// Informs the parent of gamma changed.
        /// </summary>
        protected abstract void InformParentOfGammaChanged();
        /// <summary>
        /// Informs the parent of beta changed.
        /// </summary>
        protected abstract void InformParentOfBetaChanged();


        /// <summary>
        /// Initializes a new instance of the <see cref="TimeDomainSetup"/> class.
        /// </summary>
        public TimeDomainSetup()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeDomainSetup"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        protected TimeDomainSetup(SerializationInfo info, StreamingContext context)
        {
            // The four range entries are required, and a missing one is logged and rethrown; this
            // constructor does not restore the validators, parent or action class, which stay null
            // until assigned.
            try
            {
                start = info.GetDouble("Start");
                stop = info.GetDouble("Stop");
                center = info.GetDouble("Center");
                span = info.GetDouble("Span");
                // Beta and gamma are optional: a missing KaiserBeta leaves both at their
                // initializer values 0.5 and 40, and a missing DolphGamma keeps the beta just read
                // and gamma 40.
                try
                {
                    kaiserBesselBeta = info.GetDouble("KaiserBeta");
                    dolphChebyShevGamma = info.GetDouble("DolphGamma");
                }
                catch (Exception f)
                {
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of TimeDomainSetup.", e);
                throw e;
            }
        }

        /// <summary>
        /// Gets the object data.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the names the serialization constructor reads back; the subclass override
            // calls this first.
            try
            {
                info.AddValue("Start", start);
                info.AddValue("Stop", stop);
                info.AddValue("Center", center);
                info.AddValue("Span", span);
                try
                {
                    info.AddValue("KaiserBeta", kaiserBesselBeta);
                    info.AddValue("DolphGamma", dolphChebyShevGamma);
                }
                catch (Exception e)
                {
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of TimeDomainSetup.", e);
                throw e;
            }
        }


        /// <summary>
        /// Initializes from clone.
        /// </summary>
        /// <param name="clone">The clone.</param>
        internal void InitializeFromClone(TimeDomainSetup clone)
        {
            try
            {
                // Goes through the public setters, so each value is checked by this object's
                // validators and each assignment raises RangeChangedEvent. Start is set first, so
                // a start above the current stop pushes stop up before the Stop setter runs.
                this.Start = clone.Start;
                this.Stop = clone.stop;
                this.Center = clone.center;
                this.Span = clone.span;
                try
                {
                    // Beta and gamma go straight into the fields, so neither the subclass
                    // notification nor their change events fire.
                    this.dolphChebyShevGamma = clone.dolphChebyShevGamma;
                    this.kaiserBesselBeta = clone.kaiserBesselBeta;
                }
                catch (Exception e)
                {
                }
            }
            catch (Exception e)
            {
                // Logged but not rethrown, so a range copied only in part can remain.
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of TimeDomainSetup.", e);
            }
        }

        /// <summary>
        /// Gets or sets the td parent.
        /// </summary>
        /// <value>The td parent.</value>
        protected IITimeDomain TdParent
        {
            get { return tdParent; }
            set { tdParent = value; }
        }

        /// <summary>
        /// Gets or sets the action class.
        /// </summary>
        /// <value>The action class.</value>
        internal IIActionClass ActionClass
        {
            get { return actionClass; }
            set { actionClass = value; }
        }

        /// <summary>
        /// Initializes the default val.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="stop">The stop.</param>
        /// <param name="center">The center.</param>
        /// <param name="span">The span.</param>
        internal void InitDefaultVal(double start, double stop, double center, double span)
        {
            // Assigns the fields directly with no validation or events, so the caller must pass a
            // consistent set; the two validator updates make later stop values use this start as
            // their Min and later start values use this stop as their Max.
            this.start = start;
            this.stop = stop;
            this.StopValidator.ValidationSpec.Min = start; // update the stop validator min
            this.StartValidator.ValidationSpec.Max = stop;  // update the start validator max
            this.center = center;
            this.span = span;
            this.kaiserBesselBeta = 0.5;
            this.dolphChebyShevGamma = 40.0;
        }

        /// <summary>
        /// Gets the type of the display unit.
        /// </summary>
        /// <value>The type of the display unit.</value>
        private ENUMS.TDDisplayUnitEnum DisplayUnitType
        {
            // Reads the parent on every call, so a null parent throws here.
            get { return this.tdParent.DisplayUnitType; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeDomainSetup"/> class.
        /// </summary>
        /// <param name="tdParent">The td parent.</param>
        public TimeDomainSetup(IITimeDomain tdParent)
        {
            // Reads the action class from the parent first, so a null parent throws
            // NullReferenceException before anything is stored; the validators are not set here
            // and must be assigned before any range setter or InitDefaultVal runs.
            this.ActionClass = tdParent.ActionClass;
            this.tdParent = tdParent;
        }

        /// <summary>
        /// Gets or sets the start validator.
        /// </summary>
        /// <value>The start validator.</value>
        internal Validator<double> StartValidator
        {
            get { return startValidator; }
            set { startValidator = value; }
        }


        /// <summary>
        /// Gets or sets the stop validator.
        /// </summary>
        /// <value>The stop validator.</value>
        internal Validator<double> StopValidator
        {
            get { return stopValidator; }
            set { stopValidator = value; }
        }

        /// <summary>
        /// Gets or sets the center validator.
        /// </summary>
        /// <value>The center validator.</value>
        internal Validator<double> CenterValidator
        {
            get { return centerValidator; }
            set { centerValidator = value; }
        }

        /// <summary>
        /// Gets or sets the span validator.
        /// </summary>
        /// <value>The span validator.</value>
        internal Validator<double> SpanValidator
        {
            get { return spanValidator; }
            set { spanValidator = value; }
        }

        /// <summary>
        /// Kaisers the bessel betaThis property specifies Kaiser-Bessel window parameter.
        /// </summary>
        /// <value>The kaiser bessel beta.</value>
        public double KaiserBesselBeta
        {
            get { 
                return this.kaiserBesselBeta; 
            }
            set
            {
                // A negative value is clamped to 0, stored by the finally block and then reported
                // by the rethrown exception; e.g. -2 leaves beta at 0.0 and throws
                // RangeValue_OutOfRange. There is no upper limit.
                double val = value;
                try
                {
                    if (value < 0.0)
                    {
                        val = 0.0;
                        throw new ETR.VNAArgumentException(ETR.ExceptionEnum.RangeValue_OutOfRange,
                            "Betta must be greater than 0.", "Genrange");
                    }
                }

                catch (ETR.VNAArgumentException ve)
                {
                    throw ve;
                }
                finally
                {
                    // The subclass is told only when the stored value changes, but the event fires
                    // on every assignment, including clamped and unchanged ones.
                    if (this.kaiserBesselBeta != val)
                    {
                        this.kaiserBesselBeta = val;
                        this.InformParentOfBetaChanged();
                    }
                    if (this.KaiserBetaChanged != null)
                        KaiserBetaChanged(this,
                            new EventDelegates.ThreeParamEventArgs<double>(this.kaiserBesselBeta,
                                this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Dolphs the chebysheve gamma.Specifies Dolph-Chebyshev window parameter.
        /// </summary>
        /// <value>The dolph chebyshev gamma.</value>
        public double DolphChebyShevGamma
        {
            get { 
                return this.dolphChebyShevGamma; 
            }
            set
            {
                // The accepted range is 0 to 200 inclusive; input outside it is clamped to the
                // nearer limit and stored before the exception propagates, e.g. 250 stores 200 and
                // throws.
                double val = value;
                try
                {
                    if (value < 0.0)
                    {
                        val = 0.0;
                        throw new ETR.VNAArgumentException(ETR.ExceptionEnum.RangeValue_OutOfRange,
                            "Gamma must be greater than or equal to" + 0.0.ToString() + ".", "Genrange");
                    }
                    if (value > 200.0)
                    {
                        val = 200.0;
                        throw new ETR.VNAArgumentException(ETR.ExceptionEnum.RangeValue_OutOfRange,
                            "Gamma must be less than or equal to " + 200.0.ToString() + ".", "Genrange");
                    }
                }
                catch (ETR.VNAArgumentException ve)
                {
                    throw ve;
                }
                finally
                {
                    // As with beta, the subclass hears only of a real change while the event fires
                    // on every assignment.
                    if (this.dolphChebyShevGamma != val)
                    {
                        this.dolphChebyShevGamma = val;
                        this.InformParentOfGammaChanged();
                    }
                    if (this.DCGammaChanged != null)
                        DCGammaChanged(this,
                            new EventDelegates.ThreeParamEventArgs<double>(this.dolphChebyShevGamma,
                                this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Sets the valid span cntr.
        /// </summary>
        private void SetValidSpanCntr()
        {
            // Only a positive-width range updates center and span; e.g. start 1e-9 and stop 3e-9
            // give center 2e-9 and span 2e-9. If stop is not above start, the old center and span
            // stay.
            if (stop > start)
            {
                center = (start + stop) / 2.0;
                span = stop - start;
            }
        }

        /// <summary>
        /// Sets the valid start stop.
        /// </summary>
        private void SetValidStartStop()
        {
            // Rebuilds the ends from center and span and clamps each one to its own validator
            // range; clamping one end narrows the window, and SetValidSpanCntr then recomputes
            // center and span from the clamped ends.
            start = center - span / 2.0;
            if (start < this.StartValidator.ValidationSpec.Min)
                start = this.StartValidator.ValidationSpec.Min;
            else if (start > this.StartValidator.ValidationSpec.Max)
                start = this.StartValidator.ValidationSpec.Max;
            stop = center + span / 2.0;
            if (stop < this.StopValidator.ValidationSpec.Min)
                stop = this.StopValidator.ValidationSpec.Min;
            else if (stop > this.StopValidator.ValidationSpec.Max)
                stop = this.StopValidator.ValidationSpec.Max;
            SetValidSpanCntr();
        }

        /// <summary>
        /// Sets the valid start stop from span.
        /// </summary>
        private void SetValidStartStopFromSpan()
        {
            // Applies a new span that the Span setter has already stored in the span field,
            // working on temporaries that are copied back at the end.
            bool finalized = true;
            double maxOfStopValidator = this.StopValidator.ValidationSpec.Max;
            double minOfStartValidator = this.StartValidator.ValidationSpec.Min;
            double tmpStart = start;
            double tmpStop = stop;
            double tmpCenter = center;
            double tmpSpan = span;

            // The old span comes from the ends, not from the span field, because that field
            // already holds the new value.
            double oldSpan = tmpStop - tmpStart;
            double maxPossibleSpan = maxOfStopValidator - minOfStartValidator;

            // A span wider than the whole allowed range is cut to it, pinning start and stop to
            // the outer limits.
            if (tmpSpan > maxPossibleSpan)
            {
                tmpSpan = maxOfStopValidator - minOfStartValidator;
                tmpStop = maxOfStopValidator;
                tmpStart = minOfStartValidator;
                tmpCenter = tmpSpan / 2.0;

            }
            else if (tmpSpan < 1.0E-13)
            {
                // A span under 1e-13 is raised to 1e-13 and centered on the current center if that
                // fits the limits; otherwise the ends stay put, and SetValidSpanCntr later resets
                // span to their distance.
                tmpSpan = 1.0E-13;
                double tmpStart1 = tmpCenter - (tmpSpan / 2.0);
                double tmpStop1 = tmpCenter + (tmpSpan / 2.0);
                if (tmpStart1 >= minOfStartValidator && tmpStop1 <= maxOfStopValidator)
                {
                    tmpStart = tmpStart1;
                    tmpStop = tmpStop1;
                }
                else
                {
                    MtELWrapper.WriteErrorToEventLog("This case not taken care " +
                        "of in SetValidStartStopFromSpan -->timedomain");
                }
            }
            else
            {
                // diff is half the change in span, applied to each end. Shrinking moves both ends
                // inward and keeps the center: ends 1e-9 and 3e-9 with a new span of 1e-9 give
                // diff 0.5e-9 and ends 1.5e-9 and 2.5e-9.
                double diff = Math.Abs(tmpSpan - oldSpan) / 2.0;
                bool leaveCenter = false;

                if (tmpSpan < oldSpan)
                {
                    leaveCenter = true;
                }

                if (leaveCenter)
                {
                    tmpStart = tmpStart + diff;
                    tmpStop = tmpStop - diff;
                }
                else
                {
                    // Growing moves both ends outward by diff unless that crosses a limit.
                    bool stopOOB = false, startOOB = false;
                    double tmpStop1 = tmpStop + diff;
                    double tmpStart1 = tmpStart - diff;
                    if (tmpStop1 > maxOfStopValidator) stopOOB = true;
                    if (tmpStart1 < minOfStartValidator) startOOB = true;

                    // When a growing span would push only one end past its limit, the window is
                    // placed against that limit and rebuilt around the new center. If both ends
                    // would cross, only an event log entry is written and the window is rebuilt
                    // around the unshifted center.
                    if (stopOOB || startOOB)
                    {
                        // Example with stop limit 4e-9: ends 2.8e-9 and 3.8e-9 with a new span of
                        // 2e-9 would put stop at 4.3e-9, so the center becomes 4e-9 - 1e-9 = 3e-9
                        // and the ends 2e-9 and 4e-9.
                        if (startOOB && !stopOOB)
                            tmpCenter = minOfStartValidator + tmpSpan / 2.0;
                        else if (!startOOB && stopOOB)
                            tmpCenter = maxOfStopValidator - tmpSpan / 2.0;
                        else
                            MtELWrapper.WriteErrorToEventLog("This case not taken care " +
                            "of in SetValidStartStopFromSpan -->timedomain");

                        diff = tmpSpan / 2.0;
                        tmpStart = tmpCenter - diff;
                        tmpStop = tmpCenter + diff;
                    }
                    else
                    {
                        tmpStop = tmpStop1;
                        tmpStart = tmpStart1;
                    }
                }
                tmpCenter = tmpSpan / 2.0;
            }

            if (finalized)
            {
                // Each end is stored before its coupled validator limit moves. SetValidSpanCntr
                // then recomputes center and span from the stored ends, which replaces the
                // tmpCenter left by the branches above whenever stop is above start.
                start = tmpStart;
                this.ChangeStartSetValidatorAccordingly(tmpStart);
                stop = tmpStop;
                this.ChangeStopSetValidatorAccordingly(tmpStop);
                center = tmpCenter;
                span = tmpSpan;
                SetValidSpanCntr();
            }
        }

        /// <summary>
        /// Sets the valid start stop from center.
        /// </summary>
        private void SetValidStartStopFromCenter()
        {
            // Keeps the new center and narrows the half-span until both ends fit inside the
            // validator limits, then stores the result as the span path does.
            bool finalized = true;
            double maxOfStopValidator = this.StopValidator.ValidationSpec.Max;
            double minOfStartValidator = this.StartValidator.ValidationSpec.Min;
            double tmpStart = start;
            double tmpStop = stop;
            double tmpCenter = center;
            double tmpSpan = span;
            double tmpDiff = tmpSpan / 2.0;

            // Example with limits 0 and 4e-9, ends 1e-9 and 3e-9 and a new center of 3.5e-9: the
            // upper end 4.5e-9 is past 4e-9, so the half-span becomes 0.5e-9, the span 1e-9 and
            // the ends 3e-9 and 4e-9.
            if ((tmpCenter + tmpDiff) > maxOfStopValidator + 5e-16)
            {
                tmpDiff = maxOfStopValidator - tmpCenter;
                tmpSpan = 2.0 * tmpDiff;
            }
            if (tmpCenter - tmpDiff < minOfStartValidator - 5e-16)
            {
                tmpDiff = tmpCenter - minOfStartValidator;
                tmpSpan = 2.0 * tmpDiff;
            }
            tmpStart = tmpCenter - tmpDiff;
            tmpStop = tmpCenter + tmpDiff;
            // If an end still lies outside its limit, the range collapses to 1e-13 on each side of
            // the center, so SetValidSpanCntr records a span of 2e-13.
            if (tmpStart < minOfStartValidator || tmpStop > maxOfStopValidator)
            {
                tmpSpan = 1.0E-13;
                tmpStart = tmpCenter - 1.0E-13;
                tmpStop = tmpCenter + 1.0E-13;
            }
            if (finalized)
            {
                // Same store order as the span path: each end, then its coupled validator limit,
                // then center and span recomputed from the ends.
                start = tmpStart;
                this.ChangeStartSetValidatorAccordingly(tmpStart);
                stop = tmpStop;
                this.ChangeStopSetValidatorAccordingly(tmpStop);
                center = tmpCenter;
                span = tmpSpan;
                SetValidSpanCntr();
            }
        }

        /// <summary>
        /// Changes the start set validator accordingly.
        /// </summary>
        /// <param name="start">The start.</param>
        private void ChangeStartSetValidatorAccordingly(double start)
        {
            // Stop values are validated against the current start as their minimum.
            this.StopValidator.ValidationSpec.Min = start;
        }

        /// <summary>
        /// Changes the stop set validator accordingly.
        /// </summary>
        /// <param name="stop">The stop.</param>
        private void ChangeStopSetValidatorAccordingly(double stop)
        {
            // Start values are validated against the current stop as their maximum.
            this.StartValidator.ValidationSpec.Max = stop;
        }


        private double RefPlaneDielectric
        {
            get
            {
                // Uses the channel's reference-plane dielectric value when a parent with an action
                // class exists, and the dielectric constant otherwise.
                double val = dielectric;
                if (this.tdParent != null && this.tdParent.ActionClass != null)
                {
                    val = this.tdParent.ActionClass.ChannelComponents.ReferencePlane.DielectricVal;
                }
                return (val);
            }
        }

        /// <summary>
        /// Gets the appropriate display unit.
        /// </summary>
        /// <param name="timeVal">The time val.</param>
        /// <returns>System.Double.</returns>
        private double GetAppropDisplayUnit(double timeVal)
        {
            // Times are returned unchanged unless the parent displays distance in meters, in which
            // case the value is converted using the reference-plane dielectric.
            double tmpTimeVal = timeVal;
            if (this.DisplayUnitType == ENUMS.TDDisplayUnitEnum.DistanceMeters)
            {
                tmpTimeVal = UTILS.UnitConversion.ConvertTimeToDistanceMKS(timeVal, this.RefPlaneDielectric);
            }
            return (tmpTimeVal);
        }

        /// <summary>
        /// Sets the start for linear freq.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Double.</returns>
        private double SetStartForLinearFreq(double value)
        {
            // The request is clamped and room is made before validation. Capping the start 1e-13
            // below the stop limit leaves space for a stop 1e-13 above it. Example with stop limit
            // 5e-9 and range 1e-9 to 2e-9: setting 2.5e-9 reaches value >= stop, so stop moves to
            // 2.5e-9 + 1e-13 and the start limit follows before 2.5e-9 is validated.
            double tmpStart = start;

            try
            {
                if (value > this.StopValidator.ValidationSpec.Max - 1e-13)
                {
                    value = this.StopValidator.ValidationSpec.Max - 1e-13;
                }

                if (value >= stop)
                {
                    if ((value > stopValidator.ValidationSpec.Min) && value < (stopValidator.ValidationSpec.Max))
                    {
                        stop = value + 1.0E-13;
                        this.ChangeStopSetValidatorAccordingly(stop);
                    }
                    else
                    {
                        // When the value is not strictly inside the stop validator's range, start
                        // is pinned 1e-13 below the stop limit and stop is placed on that limit.
                        value = this.StopValidator.ValidationSpec.Max - 1e-13;
                        stop = value + 1.0E-13;
                        this.ChangeStopSetValidatorAccordingly(stop);
                    }
                }
                else if ((stop - value) < 1.0E-13)
                {
                    // A start below stop but closer than 1e-13 also pushes stop up to keep the
                    // minimum gap.
                    stop = value + 1.0E-13;
                    this.ChangeStopSetValidatorAccordingly(stop);
                }
                // The start validator now uses the updated stop as its Max; if validation throws,
                // the finally block still stores tmpStart and keeps any stop change made above.
                StartValidator.Validate(value, ref tmpStart);
            }
            catch (ETR.VNAArgumentException ve)
            {
                throw ve;
            }
            finally
            {
                start = tmpStart;
                this.ChangeStartSetValidatorAccordingly(tmpStart);
                SetValidSpanCntr();
            }

            // The returned value is the clamped request, which can differ from the stored start
            // when validation refused it.
            return (value);
        }

        /// <summary>
        /// Gets or sets the start.
        /// </summary>
        /// <value>The start.</value>
        public virtual double Start
        {
            get
            {
                double val = start;

                return (val);
            }
            set
            {
                try
                {
                    // Exceptions other than VNAArgumentException are logged and swallowed;
                    // FireRangeEvent runs in every case, including after a rethrown validation
                    // error.
                    value = SetStartForLinearFreq(value);
                }
                catch (ETR.VNAArgumentException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in setting start if timeDomainSetup.", e);
                }
                finally
                {
                    FireRangeEvent();
                }
            }
        }

        private void FireRangeEvent()
        {
            // For a gate the parent rechecks its alias-free range on every start or stop change,
            // whether the notch is on or not; the Center and Span setters raise RangeChangedEvent
            // themselves and skip this check.
            if (this is TimeDomainGate)
            {
                this.TdParent.CheckAliasFreeRangeWithNotch();
            }
            if (RangeChangedEvent != null)
                RangeChangedEvent(this,
                    new EventDelegates.SweepRangeEventArgs<double>(start, stop, center, span,
                        this.ActionClass.ChannelNumber, this.ActionClass.AppName));
        }

        /// <summary>
        /// Sets the stop for linear freq.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Double.</returns>
        private double SetStopForLinearFreq(double value)
        {
            // tmpStop starts at the current stop. The finally block stores it even if
            // Validate does not write to it.
            double tmpStop = stop;

            try
            {
                // Mirrors the start path: stop is kept at least 1e-13 above the start limit, and a
                // stop at or below the current start pulls start down 1e-13 below it. Example with
                // start limit 0 and range 2e-9 to 3e-9: setting 1.5e-9 moves start to 1.5e-9 -
                // 1e-13 and the stop limit follows before 1.5e-9 is validated.
                if (value < this.StartValidator.ValidationSpec.Min + 1.0E-13)
                {
                    value = this.StartValidator.ValidationSpec.Min + 1.0E-13;
                }

                if (value <= start)
                {
                    if ((value > this.StartValidator.ValidationSpec.Min + 1.0E-13))
                    {
                        start = value - 1.0E-13;
                        this.ChangeStartSetValidatorAccordingly(start);
                    }
                    else
                    {
                        // At the lower limit, stop is placed 1e-13 above the start limit and start
                        // on that limit.
                        value = this.StartValidator.ValidationSpec.Min + 1.0E-13;
                        start = value - 1.0E-13;
                        this.ChangeStartSetValidatorAccordingly(start);
                    }
                }
                else if ((value - start) < 1.0E-13)
                {
                    start = value - 1.0E-13;
                    this.ChangeStartSetValidatorAccordingly(start);
                }
                // The stop validator now uses the updated start as its Min.
                StopValidator.Validate(value, ref tmpStop);
            }
            catch (ETR.VNAArgumentException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in setting stopFreq.", e);
            }
            finally
            {
                // Stored even when validation threw, and any start change made above also stays.
                stop = tmpStop;
                this.ChangeStopSetValidatorAccordingly(tmpStop);
                SetValidSpanCntr();
            }

            return (value);
        }

        /// <summary>
        /// Gets or sets the stop.
        /// </summary>
        /// <value>The stop.</value>
        public virtual double Stop
        {
            get
            {
                double val = stop;

                return (val);
            }
            set
            {
                try
                {
                    // Same error handling as Start: only VNAArgumentException reaches the caller,
                    // and FireRangeEvent always runs.
                    value = SetStopForLinearFreq(value);
                }
                catch (ETR.VNAArgumentException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in setting stop if timeDomainSetup.",
                        e);
                }
                finally
                {
                    FireRangeEvent();
                }
            }
        }

        /// <summary>
        /// Gets or sets the center.
        /// </summary>
        /// <value>The center.</value>
        public virtual double Center
        {
            get
            {
                return (center);
            }
            set
            {
                // tmpCenter starts at the current center, so the finally block stores that center
                // if Validate leaves it unchanged.
                double tmpCenter = center;

                try
                {
                    this.CenterValidator.Validate(value, ref tmpCenter);
                }
                catch (ETR.VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    center = tmpCenter;
                    // Start and stop are rebuilt around the stored center even when validation
                    // threw, and the event then reports the result.
                    SetValidStartStopFromCenter();
                    if (RangeChangedEvent != null)
                        RangeChangedEvent(this,
                            new EventDelegates.SweepRangeEventArgs<double>(start, stop, center, span,
                                this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Gets or sets the span.
        /// </summary>
        /// <value>The span.</value>
        public virtual double Span
        {
            get
            {
                return (span);
            }
            set
            {
                // tmpSpan starts at the current span, so the finally block stores that span if
                // Validate leaves it unchanged.
                double tmpSpan = span;

                try
                {
                    this.SpanValidator.Validate(value, ref tmpSpan);
                }
                catch (ETR.VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    span = tmpSpan;
                    // The new span is already in the field here, so SetValidStartStopFromSpan
                    // reads the old span from stop minus start.
                    SetValidStartStopFromSpan();
                    if (RangeChangedEvent != null)
                        RangeChangedEvent(this,
                            new EventDelegates.SweepRangeEventArgs<double>(start, stop, center, span,
                                this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }
        /// <summary>
        /// Configures the center span range.
        /// </summary>
        /// <param name="Center">The center.</param>
        /// <param name="Span">The span.</param>
        /// <exception cref="System.Exception">The method or operation is not implemented.</exception>
        public virtual void ConfigureCenterSpanRange(double Center, double Span)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Configures the start stop range.
        /// </summary>
        /// <param name="Start">The start.</param>
        /// <param name="Stop">The stop.</param>
        public virtual void ConfigureStartStopRange(double Start, double Stop)
        {
            // Both temporaries start at the current values. If Start fails validation, Stop is never
            // validated, and the finally block still stores whatever the temporaries hold.
            double tmpStart = start;

            double tmpStop = stop;

            try
            {
                // StartValidator's Max is still the old stop here because the limits only move in
                // the finally block; the new stop is likewise validated against the old start as
                // its Min.
                StartValidator.Validate(Start, ref tmpStart);

                StopValidator.Validate(Stop, ref tmpStop);
            }
            catch (ETR.VNAArgumentException e)
            {
                throw e;
            }
            finally
            {
                // Start and stop are stored, then the validator limits, center and span follow them.
                start = tmpStart;
                this.ChangeStartSetValidatorAccordingly(tmpStart);

                stop = tmpStop;
                this.ChangeStopSetValidatorAccordingly(tmpStop);
                SetValidSpanCntr();

                // Raised directly, so unlike the Start and Stop setters no alias-free range check
                // is made for a gate.
                if (RangeChangedEvent != null)
                    RangeChangedEvent(this,
                        new EventDelegates.SweepRangeEventArgs<double>(start, stop, center, span,
                            this.ActionClass.ChannelNumber, this.ActionClass.AppName));
            }
        }

    }
}
