using System;
using System.Collections.Generic;
using ObneTec;
using ObneTec.VNAException;
using ObneTec.MTEnum;
using System.Runtime.Serialization;
using ObneTec.PostProcessing;

namespace VallaLio.Impl.PostProcessing
{
    [Serializable]
    internal class TimeDomainRange : TimeDomainSetup, ITimeDomainRange
    {
        #region events

        /// <summary>
        /// An event to fire off when the DC Term nmb changes.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<TDDCTerm>> DCTermChangedEvent;

        /// <summary>
        /// An event to fire off when the phase impulse mode changes.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<bool>> PhaseImpulseModeChangedEvent;

        /// <summary>
        /// An event to fire off when the response changes.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<TDResponseEnum>> ResponseChangedEvent;

        /// <summary>
        /// An event to fire off when the window type changes.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<TDWindowShapeEnum>> WindowShapeChangedEvent;

        /// <summary>
        /// An event to fire off when the extrapolation method changes.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<TDExtrapolationMethodType>> ExtrapolationMethodChangedEvent;

        /// <summary>
        /// An event to fire off when the reflection coefficient changes.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<double>> ReflectionCoefficientChangedEvent;

        /// <summary>
        /// An event to fire off when the other value changes.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<double>> OtherValueChangedEvent;

        #endregion

        #region instance data

        /// <summary>
        /// Holds the window type...Can't be serialized, so can't be autoproperty.
        /// </summary>
        private TDWindowShapeEnum shape = TDWindowShapeEnum.Minimum;

        private bool isPhaseImpulse; //...Can't be autoproperty, because can't be serialized.

        private TDResponseEnum rangeResponse; //...Can't be autoproperty, because can't be serialized.

        /// <summary>
        /// Holds the DC term.
        /// </summary>
        private TDDCTerm dCTerm;

        /// <summary>
        /// Holds the extrapolation method type.
        /// </summary>
        private TDExtrapolationMethodType extrapolationMethod = TDExtrapolationMethodType.Arithmetic_progression_of_order_two_;

        /// <summary>
        /// Reflection coefficient value.
        /// </summary>
        private double reflectionCoefficient;

        /// <summary>
        /// Reference Impedance if the domains are impedance....Can't be autoproperty because can't be serialized.
        /// </summary>
        private double otherValue;

        /// <summary>
        /// Does the time list need to be updated when the data next arrives for the trace?
        /// </summary>
        private bool updateTimeList;

        /// <summary>
        /// Time domain points on of the gate selected.
        /// </summary>
        private List<double> timeList;

        /// <summary>
        /// Distance points of the gate selected.
        /// </summary>
        private List<double> distanceList;

        #endregion

        #region properties

        #region constructors

        /// <summary>
        /// Standard Constructor.
        /// </summary>
        /// <param name="tdParent">Parent Time domain.</param>
        public TimeDomainRange(IITimeDomain tdParent)
            : base(tdParent)
        {

        }

        /// <summary>
        ///  Deserialize a TimeDomainSetup Object.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected TimeDomainRange(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                // These key names and types must match the ones written in GetObjectData.
                this.shape = (TDWindowShapeEnum)info.GetValue("Shape", typeof(TDWindowShapeEnum));
                this.isPhaseImpulse = info.GetBoolean("IsPhaseImpulse");
                this.rangeResponse = (TDResponseEnum)info.GetValue("RangeResponse", typeof(TDResponseEnum));
                this.dCTerm = (TDDCTerm)info.GetValue("DCTerm", typeof(TDDCTerm));
                this.extrapolationMethod = (TDExtrapolationMethodType)info.GetValue("ExtrapMethod", typeof(TDExtrapolationMethodType));
                this.reflectionCoefficient = info.GetDouble("ReflectCoeff");
                this.otherValue = info.GetDouble("OtherVal");

                // When a parent is present, the coefficient read from the stream is replaced by
                // one recomputed from the parent's trace impedance and the restored otherValue.
                try
                {
                    // This must come after otherValue is restored, because the calculation reads
                    // it.
                    this.CalculateReflectionCoefficient();
                }
                catch (Exception)
                {
                    //Some exceptions might be thrown inside depending
                    //On state of the TDParent object.  We don't want to blow
                    //Deserialize because of this.
                }


            }
            catch (Exception ex)
            {
                // Any missing key or type mismatch is logged and rethrown, so deserialization
                // fails as a whole.
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of TimeDomainRange.", ex);
                throw ex;
            }
        }
        #endregion

        #region serialization

        /// <summary>
        /// Serialize a TimeDomainSetup Object.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The base fields are written first under their own keys. The keys below must not
                // collide with them.
                base.GetObjectData(info, context);

                info.AddValue("Shape", this.shape);
                info.AddValue("IsPhaseImpulse", this.isPhaseImpulse);
                info.AddValue("RangeResponse", this.rangeResponse);
                info.AddValue("DCTerm", this.dCTerm);
                info.AddValue("ExtrapMethod", this.extrapolationMethod);
                info.AddValue("ReflectCoeff", this.reflectionCoefficient);
                info.AddValue("OtherVal", this.otherValue);


            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of TimeDomainRange.", ex);
                throw ex;
            }
        }

        #endregion

        #region behavior


        internal void InitializeFromClone(ITimeDomainRange clone)
        {
            try
            {
                // The base part is copied first. The cast assumes the clone is a TimeDomainSetup.
                base.InitializeFromClone((TimeDomainSetup)clone);
                // Fields are assigned directly, so no change events are raised and the impulse
                // width is not recalculated.
                this.shape = clone.Shape;
                this.isPhaseImpulse = clone.IsPhaseImpulse;
                this.rangeResponse = clone.Response;
                this.dCTerm = clone.DCTerm;
                this.extrapolationMethod = clone.ExtrapolationMethod;
                this.reflectionCoefficient = clone.ReflectionCoefficient;
                this.otherValue = clone.OtherValue;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in calling InitializeFromClone of TimeDomainGate.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Sets object back to its default values.
        /// </summary>
        internal void SetToDefault()
        {
            InitDefaultVal(-1e-09,
                4e-09,
                1.5e-09,
                5e-09);
            // These go through the properties, so each one raises its change event. Shape also
            // validates against the gate and may throw if the parent's gate is Narrow or Normal.
            this.Shape = TDWindowShapeEnum.Minimum;
            this.IsPhaseImpulse = false;
            this.Response = TDResponseEnum.Transmission;
            this.DCTerm = TDDCTerm.ForceToZero;
            this.ExtrapolationMethod = TDExtrapolationMethodType.Arithmetic_progression_of_order_two_;
            this.ReflectionCoefficient = 0;
            // This assigns the field directly, so OtherValueChangedEvent is not raised and the
            // coefficient is not recomputed. That is why ReflectionCoefficient is reset to 0
            // explicitly just above.
            this.otherValue = 0;
        }


        /// <summary>
        /// Reconfigures the time list size.
        /// </summary>
        /// <param name="points">Number of points.</param>
        public void ReconfigureTimeListSize(int points)
        {
            if (this.TimeList == null)
            {
                // The capacity is pre-sized to the requested count, but the list starts empty, so
                // the growth branch below fills it.
                this.TimeList = new List<double>(points);
            }
            if (points > this.timeList.Count)
            {
                int difference = points - this.timeList.Count;
                // When the list grows, every existing entry is reset to -20 as well, not just the
                // new ones. The whole list then holds -20 until it is refreshed.
                for (int ctr = 0; ctr < this.timeList.Count; ctr++)
                {
                    this.timeList[ctr] = -20d;
                }
                for (int ctr = 0; ctr < difference; ctr++)
                {
                    this.timeList.Add(-20d);
                }
            }
            if (points < timeList.Count)
            {
                int difference = timeList.Count - points;
                int first = points - 1;
                timeList.RemoveRange(first, difference);
                // The capacity is shrunk only when the helper allows it. Capacity is then pinned
                // to Count.
                if (HelperFunctions.CallTrimExcess(timeList))
                {
                    timeList.TrimExcess();
                    this.timeList.Capacity = this.timeList.Count;
                }
            }
            // This is always raised, even when the size did not change, so the next data cycle
            // rebuilds the list.
            this.UpdateTimeList = true;
        }

        #endregion

        #region accessing

        /// <summary>
        /// Does the time list need to be updated in the next data cycle?
        /// </summary>
        public bool UpdateTimeList
        {
            get { return this.updateTimeList; }
            set
            {
                this.updateTimeList = value;
            }
        }

        public override double Start
        {
            get
            {
                return base.Start;
            }
            set
            {
                try
                {
                    // The value is re-read after the base setter runs, so the comparison uses what
                    // the base actually stored. Flags are raised only on a real change.
                    double curVal = base.Start;
                    base.Start = value;
                    if (base.Start != curVal)
                    {
                        UpdateTimeList = true;
                        // This marks the action the validator specifies and then notifies the
                        // channel. Both happen only after the value has changed.
                        ActionClass.ActionFlag.SetOn(StartValidator.ValidationSpec.ActionNeeded);
                        ActionClass.SettingChanges();
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public override double Stop
        {
            get
            {
                return base.Stop;
            }
            set
            {
                try
                {
                    double curVal = base.Stop;
                    // Same change check as Start, so an unchanged stop raises no action.
                    base.Stop = value;
                    if (base.Stop != curVal)
                    {
                        UpdateTimeList = true;
                        ActionClass.ActionFlag.SetOn(StopValidator.ValidationSpec.ActionNeeded);
                        ActionClass.SettingChanges();
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public override double Center
        {
            get
            {
                return base.Center;
            }
            set
            {
                try
                {
                    double curVal = base.Center;
                    // Same change check as Start.
                    base.Center = value;
                    if (base.Center != curVal)
                    {
                        UpdateTimeList = true;
                        ActionClass.ActionFlag.SetOn(CenterValidator.ValidationSpec.ActionNeeded);
                        ActionClass.SettingChanges();
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public override double Span
        {
            get
            {
                return base.Span;
            }
            set
            {
                try
                {
                    double curVal = base.Span;
                    // Same change check as Start.
                    base.Span = value;
                    if (base.Span != curVal)
                    {
                        UpdateTimeList = true;
                        ActionClass.ActionFlag.SetOn(SpanValidator.ValidationSpec.ActionNeeded);
                        ActionClass.SettingChanges();
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Does the setup desire phase impulse?
        /// </summary>
        public bool IsPhaseImpulse
        {
            get { return this.isPhaseImpulse; }
            set
            {
                this.isPhaseImpulse = value;
                // The event is raised on every assignment, even when the value is unchanged.
                if (PhaseImpulseModeChangedEvent != null)
                    PhaseImpulseModeChangedEvent(this, new ThreeParamEventArgs<bool>(isPhaseImpulse, ActionClass.ChannelNumber, ActionClass.AppName));     
            }
        }

        /// <summary>
        /// What response does TD expect?
        /// </summary>
        public TDResponseEnum Response
        {
            get { return this.rangeResponse; }
            set
            {
                // The event is raised on every assignment, even when the value is unchanged.
                this.rangeResponse = value;
                if (ResponseChangedEvent != null)
                    ResponseChangedEvent(this, new ThreeParamEventArgs<TDResponseEnum>(rangeResponse, ActionClass.ChannelNumber, ActionClass.AppName));
            }
        }

        /// <summary>
        /// What is the TDDCTerm?
        /// </summary>
        public TDDCTerm DCTerm
        {
            get { return this.dCTerm; }
            set
            {
                // The event is raised on every assignment, even when the value is unchanged.
                this.dCTerm = value;
                if (DCTermChangedEvent != null)
                    DCTermChangedEvent(this, new ThreeParamEventArgs<TDDCTerm>(this.dCTerm, ActionClass.ChannelNumber, ActionClass.AppName));
            }
        }

        /// <summary>
        /// Validates that the good Gate Shape is selected when the gate shape is default.
        /// This protects the GUI from showing the wrong button unselected when the window shape is
        /// not compatible with the gate shape.
        /// </summary>
        /// <returns>true if the window shape is compatible with the gate shape.</returns>
        private bool ValidateAppropriateGateSetup(TDWindowShapeEnum shape, ref TDGateShapeEnum gateShape)
        {
            bool result = true;
            // The incoming gateShape is always overwritten with the parent's current gate shape,
            // so the value passed by ref only matters as an output. It is left unchanged when the
            // result is true.
            gateShape = TdParent.GateSetup.Shape;

            // if the gate setup is narrow and the new window shape is compatible, then we can proceed.
            if (gateShape == TDGateShapeEnum.Narrow)
            {
                // With a Narrow gate, only Flat top forces Wide.
                if (shape == TDWindowShapeEnum.Flat_top_)
                {
                    result = false;
                    gateShape = TDGateShapeEnum.Wide;
                }
            }
            // if the gate setup is normal and the new window shape is compatible, then we can proceed.
            else if (gateShape == TDGateShapeEnum.Normal)
            {
                // With a Normal gate, both Kaiser-Bessel and Flat top force Wide. A Wide gate
                // accepts every window shape.
                if (shape == TDWindowShapeEnum.Kaiser_Bessel)
                {
                    result = false;
                    gateShape = TDGateShapeEnum.Wide;

                }
                else if (shape == TDWindowShapeEnum.Flat_top_)
                {
                    result = false;
                    gateShape = TDGateShapeEnum.Wide;
                }
            }
            return result;
        }
        public TDWindowShapeEnum Shape
        {
            get { return this.shape; }
            set
            {
                try
                {
                    try
                    {
                        // The gate is checked only when the shape actually changes. Setting the
                        // same shape skips validation, but the finally block still recalculates
                        // the impulse width and raises the event.
                        if (this.shape != value)
                        {
                            //here we validate that the window shape is appropriate with the gate setup.
                            TDGateShapeEnum gateShape = TdParent.GateSetup.Shape;
                            bool shapeOk = ValidateAppropriateGateSetup(value, ref gateShape);

                            //set the shape.
                            shape = value;

                            // if a problem occured in during the validation, we set the wide gate shape.
                            if (!shapeOk)
                            {
                                ActionClass.ChannelComponents.InformClientOfDisplayMessage("Gate Shape is changed to Wide.", DisplayInfoType.Warning);

                                //change the gate shape.
                                TdParent.GateSetup.Shape = gateShape;

                                // we throw the exception so that the GUI doesn't send a multiple gate shape on and off message to the middletier.
                                throw new VNAArgumentException(ExceptionEnum.IAMethodCallDoesntMakeSense, "Gate Shape is changed to Wide.", "Gate Shape");
                            }
                        }
                    }
                    catch (VNAArgumentException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is logged and swallowed. The setter then returns
                        // normally, and the finally block still runs.
                        MtELWrapper.WriteErrorToEventLog("Exception caught in trying to change Shape of TimeDomainRange.", ex);
                    }
                }
                finally
                {
                    // This runs on every path out of the setter, including the rethrown
                    // VNAArgumentException, so the parent's impulse width always reflects the
                    // stored shape.
                    TdParent.CalculateImpulseWidth();
                    if (WindowShapeChangedEvent != null)
                        WindowShapeChangedEvent(this, new ThreeParamEventArgs<TDWindowShapeEnum>(shape, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// What is the extrapolation method used?
        /// </summary>
        public TDExtrapolationMethodType ExtrapolationMethod
        {
            get { return this.extrapolationMethod; }
            set
            {
                if (value == TDExtrapolationMethodType.Arithmetic_progression_of_order_one_)
                {
                    value = this.extrapolationMethod;
                }
                this.extrapolationMethod = value;
                if (ExtrapolationMethodChangedEvent != null)
                    ExtrapolationMethodChangedEvent(this, new ThreeParamEventArgs<TDExtrapolationMethodType>(extrapolationMethod, ActionClass.ChannelNumber, ActionClass.AppName));
            }
        }

        /// <summary>
        /// What is the reflection coefficient relative to line impedance?
        /// </summary>
        public double ReflectionCoefficient
        {
            get { return this.reflectionCoefficient; }
            set
            {
                // This is stored as given, with no range check, and the event is raised on every
                // assignment.
                this.reflectionCoefficient = value;
                if (ReflectionCoefficientChangedEvent != null)
                    ReflectionCoefficientChangedEvent(this, new ThreeParamEventArgs<double>(this.reflectionCoefficient, ActionClass.ChannelNumber, ActionClass.AppName));
            }
        }
        internal void CalculateReflectionCoefficient()
        {
            // here we calculated the reflection coefficient as viewed from the analyzer (when the option "Characteristic" (low pass) is selected).
            if (TdParent != null)
            {
                float traceImpedance = TdParent.TraceImpedance;
                // This is the magnitude of (Zt - Zo)/(Zt + Zo). For example, Zt = 50 and Zo = 75
                // give |(-25)/125| = 0.2. If both are zero the result is NaN. The float trace
                // impedance is widened to double before the arithmetic. The value goes through the
                // property, so ReflectionCoefficientChangedEvent fires.
                this.ReflectionCoefficient = Math.Abs((traceImpedance - otherValue) / (traceImpedance + otherValue));
            }
        }

        /// <summary>
        /// What is the other value guy? ie. reference impedance if impedance responses are used, or
        /// port extension.
        /// </summary>
        public double OtherValue
        {
            get { return this.otherValue; }
            set
            {
                this.otherValue = value;
                // The coefficient is recomputed before OtherValueChangedEvent fires, so listeners
                // of that event already see the updated coefficient. Its own change event fires
                // first.
                this.CalculateReflectionCoefficient();
                if (OtherValueChangedEvent != null)
                    OtherValueChangedEvent(this, new ThreeParamEventArgs<double>(this.otherValue, ActionClass.ChannelNumber, ActionClass.AppName));
            }
        }

        public List<double> TimeList
        {
            get { return this.timeList; }
            set
            {
                // The list is stored by reference and not copied, so later changes made through
                // this class are visible to the caller that passed it in.
                this.timeList = value;
            }
        }

        public List<double> DistanceList
        {
            get { return this.distanceList; }
            set
            {
                this.distanceList = value;
            }
        }

        #endregion

        #region accessing with impact

        protected override void InformParentOfGammaChanged()
        {
            // Gamma only affects the impulse width for the Dolph-Chebyshev window, so other shapes
            // skip the recalculation.
            if (shape == TDWindowShapeEnum.Dolph_Chebyshev)
            {
                TdParent.CalculateImpulseWidth();
            }
        }

        protected override void InformParentOfBetaChanged()
        {
            // Beta only affects the impulse width for the Blackman window in this class.
            if (shape == TDWindowShapeEnum.Blackman)
            {
                TdParent.CalculateImpulseWidth();
            }
        }

        #endregion

        #endregion
    }
}
