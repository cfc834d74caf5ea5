/*
 * Holds the gate settings of a time-domain setup (shape, function and notch) on top of the
 * inherited range and window parameters, and keeps the parent time domain in step with them. Each
 * setter stores its value, asks the parent to rebuild its time-domain function through
 * InitTDFunction and raises a change event carrying the value with ActionClass's channel number
 * and app name. Changing the shape can force the parent's range window to Rectangular. Changing
 * the function can flip the parent's domain type between reflection and transmission.
 * Serialization and cloning handle the three settings after the base class has handled the range.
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

using ObneTec.PostProcessing;

namespace VallaLio.Impl.PostProcessing
{
    /// <summary>
    /// Class TimeDomainGate.
    /// </summary>
    [Serializable]
    internal class TimeDomainGate : TimeDomainSetup, ITimeDomainGate
    {

        /// <summary>
        /// The shape.
        /// </summary>
        private ENUMS.TDGateShapeEnum shape;
        /// <summary>
        /// The function.
        /// </summary>
        private ENUMS.TDGateFunctionEnum function = ENUMS.TDGateFunctionEnum.Reflection;
        /// <summary>
        /// The notch.
        /// </summary>
        private bool notch = false;

        /// <summary>
        /// Backing delegate for GateFunctionChangedEvent; the explicit add/remove accessors let the
        /// class test it for null and invoke it directly, which happens both in the Function setter
        /// and in InitializeFromClone.
        /// </summary>
        private EventHandler<EventDelegates.ThreeParamEventArgs<ENUMS.TDGateFunctionEnum>> GateFunctionChanged;
        public event EventHandler<EventDelegates.ThreeParamEventArgs<ENUMS.TDGateFunctionEnum>> GateFunctionChangedEvent
        {
            add { GateFunctionChanged += value; }
            remove { GateFunctionChanged -= value; }
        }
        /// <summary>
        /// Invoked from the Shape setter's finally block, so subscribers hear of every assignment,
        /// including refused ones and ones that leave the shape unchanged.
        /// </summary>
        private EventHandler<EventDelegates.ThreeParamEventArgs<ENUMS.TDGateShapeEnum>> GateShapeChanged;
        public event EventHandler<EventDelegates.ThreeParamEventArgs<ENUMS.TDGateShapeEnum>> GateShapeChangedEvent
        {
            add { GateShapeChanged += value; }
            remove { GateShapeChanged -= value; }
        }
        /// <summary>
        /// Invoked at the end of every Notch assignment, whether or not the value changed.
        /// </summary>
        private EventHandler<EventDelegates.ThreeParamEventArgs<bool>> NotchChanged;
        public event EventHandler<EventDelegates.ThreeParamEventArgs<bool>> NotchChangedEvent
        {
            add { NotchChanged += value; }
            remove { NotchChanged -= value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeDomainGate"/> class.
        /// </summary>
        /// <param name="tdParent">The td parent.</param>
        public TimeDomainGate(IITimeDomain tdParent)
            : base(tdParent)
    	{
    	}

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeDomainGate"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        protected TimeDomainGate(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Runs after the base constructor has restored the range and window parameters; a
            // missing or mistyped entry is logged and the exception rethrown, so no object is
            // built.
            try
            {
                shape = (ENUMS.TDGateShapeEnum)info.GetValue("Shape", typeof(ENUMS.TDGateShapeEnum));
                function = (ENUMS.TDGateFunctionEnum)info.GetValue("Function", typeof(ENUMS.TDGateFunctionEnum));
                notch = info.GetBoolean("Notch");
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of TimeDomainGate.", e);
                throw e;
            }
        }

        /// <summary>
        /// Gets the object data.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Base entries are written first; the three gate entries use their own names,
                // which the serialization constructor reads back.
                base.GetObjectData(info, context);
                info.AddValue("Shape", this.shape);
                info.AddValue("Function", this.function);
                info.AddValue("Notch", this.notch);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of TimeDomainGate.", e);
                throw e;
            }
        }

        /// <summary>
        /// Initializes from clone.
        /// </summary>
        /// <param name="clone">The clone.</param>
        /// <exception cref="System.Exception">Rethrows the exception caught.</exception>
        internal void InitializeFromClone(ITimeDomainGate clone)
        {
            try
            {
                // The cast requires the clone to be a TimeDomainSetup, otherwise
                // InvalidCastException is logged and rethrown below; the base copy goes through
                // the range setters, so range events fire before any gate field changes.
                base.InitializeFromClone((TimeDomainSetup)clone);
                // Shape and function are copied into the fields, bypassing their setters, so no
                // window compatibility check, domain type switch or InitTDFunction call happens
                // for them here.
                this.shape = clone.Shape;
                this.function = clone.Function;

                // Only the function is announced, to subscribers and to the parent; the shape and
                // notch copies raise no event.
                if (this.GateFunctionChanged != null)
                    GateFunctionChanged(this,
                        new EventDelegates.ThreeParamEventArgs<ENUMS.TDGateFunctionEnum>
                            (this.function, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                if (this.TdParent != null)
                    this.TdParent.GateFunctionChanged(this.function);

                // Notch is copied last and straight into the field, so
                // CheckAliasFreeRangeWithNotch is not called as it is in the Notch setter.
                this.notch = clone.Notch;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in calling InitializeFromClone of TimeDomainGate.", e);
                throw e;
            }
        }

        /// <summary>
        /// Sets to default.
        /// </summary>
        internal void SetToDefault()
        {
            // Seeds the range directly, without validation: start 1e-9 and stop 2e-9 give center
            // (1e-9 + 2e-9) / 2 = 1.5e-9 and span 1e-9, matching the last two arguments; beta and
            // gamma are reset to 0.5 and 40 without events.
            this.InitDefaultVal(1e-9, 2e-9, 1.5e-9, 1e-9);
            // The three settings go through their setters, so each can rebuild the parent
            // function, adjust the window or domain type and raise its event; with a
            // Dolph-Chebyshev window the Normal shape is refused and this line throws.
            this.Shape = ENUMS.TDGateShapeEnum.Normal;
            this.Function = ENUMS.TDGateFunctionEnum.Reflection;
            this.Notch = false;
        }

        /// <summary>
        /// Validates the appropriate window setup.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="windowShape">The window shape.</param>
        /// <returns>System.Boolean.</returns>
        private bool ValidateAppropriateWindowSetup(ENUMS.TDGateShapeEnum shape,
                    ref ENUMS.TDWindowShapeEnum windowShape)
        {
            // The incoming windowShape is overwritten at once with the parent's current window, so
            // the caller's value is ignored. It comes back as Rectangular only when the pair is
            // refused. Example: a Kaiser window with gate Minimum returns false and Rectangular,
            // while a Kaiser window with gate Normal returns true and Kaiser.
            bool isContinue = true;
            windowShape = this.TdParent.RangeSetup.Shape;
            if (windowShape == ENUMS.TDWindowShapeEnum.Kaiser)
            {
                if (shape == ENUMS.TDGateShapeEnum.Minimum)
                {
                    isContinue = false;
                    windowShape = ENUMS.TDWindowShapeEnum.Rectangular;
                }
            }
            else if (windowShape == ENUMS.TDWindowShapeEnum.DolphChebyshev)
            {
                // A Dolph-Chebyshev window accepts neither Minimum nor Normal gates; window types
                // other than Kaiser and Dolph-Chebyshev accept every gate shape.
                if ((shape == ENUMS.TDGateShapeEnum.Minimum) ||
                    (shape == ENUMS.TDGateShapeEnum.Normal))
                {
                    isContinue = false;
                    windowShape = ENUMS.TDWindowShapeEnum.Rectangular;
                }
            }

            return (isContinue);
        }

        /// <summary>
        /// Gets or sets the shape.
        /// </summary>
        /// <value>The shape.</value>
        /// <exception cref="ObneTec.VNAException.VNAArgumentException">Window shape changed to Rectangular.</exception>
        public ENUMS.TDGateShapeEnum Shape
        {
            get { return (shape); }
            set
            {
                try
                {
                    // An unchanged value skips the compatibility check but still reaches the
                    // finally block below.
                    if (shape != value)
                    {
                        ENUMS.TDWindowShapeEnum windowShape = this.TdParent.RangeSetup.Shape;
                        bool windowContinue = ValidateAppropriateWindowSetup(value, ref windowShape); //change for compatibility for window setting.
                        // The new shape is stored before the check result is acted on, so a
                        // refused combination keeps the requested shape and changes the window to
                        // Rectangular instead.
                        shape = value;
                        if (!windowContinue)
                        {
                            this.ActionClass.ChannelComponents.InformClientOfDisplayMessage(
                                "Window shape changed to Rectangular.",
                                ENUMS.DisplayInfoType.Warning);
                            this.TdParent.RangeSetup.Shape = windowShape; //set window
                            // The exception tells the caller about the window change; the catch
                            // below rethrows it after the finally block has rebuilt the function
                            // and raised the shape event.
                            throw new ETR.VNAArgumentException(ETR.ExceptionEnum.Gate_InvalidWindowShape,
                                "Window shape changed to Rectangular.", "Gate Shape");
                        }
                    }
                }
                catch (ETR.VNAArgumentException)
                {
                    throw;
                }                
                catch (Exception e)
                {
                    // Any other exception is logged and not rethrown, so the setter returns
                    // normally.
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting Shape for TimeDomainGate.",
                        e);
                }
                finally
                {
                    // Runs on every assignment, changed or not and after any exception, so the
                    // parent's function is rebuilt from the stored shape each time.
                    this.TdParent.InitTDFunction();
                    if (this.GateShapeChanged != null)
                        GateShapeChanged(this,
                            new EventDelegates.ThreeParamEventArgs<ENUMS.TDGateShapeEnum>
                                (this.shape, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }
        /// <summary>
        /// Gets or sets the function.
        /// </summary>
        /// <value>The function.</value>
        public ENUMS.TDGateFunctionEnum Function
        {
            get { return (function); }
            set
            {
                if (function != value)
                {
                    // Function and domain type are kept paired: PassOrBandPass moves a Reflection
                    // domain to Transmission, and any other function moves a Transmission domain
                    // to Reflection, before the function is stored.
                    if (value == ENUMS.TDGateFunctionEnum.PassOrBandPass)
                    {
                        //value is BandPassFn. If currently reflection is selected, 
                        //switch to transmission(Bug#3342).
                        if (this.TdParent.DomainType == ENUMS.TDModeEnum.Reflection)
                        {
                            this.TdParent.DomainType = ENUMS.TDModeEnum.Transmission;
                        }
                    }
                    else
                    {
                        //value is ReflectionFn. If currently transmission is selected, 
                        //switch to reflection(Bug#3342)
                        if (this.TdParent.DomainType == ENUMS.TDModeEnum.Transmission)
                        {
                            this.TdParent.DomainType = ENUMS.TDModeEnum.Reflection;
                        }
                    }

                    // Stored only after the domain type switch; the parent then rebuilds its
                    // function and is told the new value.
                    function = value;
                    this.TdParent.InitTDFunction();                    
                    this.TdParent.GateFunctionChanged(this.function);
                }
                // Fires on every assignment, including one that leaves the function unchanged.
                if (this.GateFunctionChanged != null)
                    GateFunctionChanged(this,
                        new EventDelegates.ThreeParamEventArgs<ENUMS.TDGateFunctionEnum>
                            (this.function, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TimeDomainGate" /> is notch.
        /// </summary>
        /// <value><c>true</c> if notch; otherwise, <c>false</c>.</value>
        public bool Notch
        {
            get { return (notch); }
            set
            {
                if (notch != value)
                {
                    // After the function is rebuilt, enabling the notch also makes the parent
                    // recheck its alias-free range against it; disabling only rebuilds.
                    notch = value;
                    this.TdParent.InitTDFunction();
                    if (notch)
                    {
                        this.TdParent.CheckAliasFreeRangeWithNotch();
                    }
                }
                if (this.NotchChanged != null)
                    NotchChanged(this,
                        new EventDelegates.ThreeParamEventArgs<bool>
                            (this.notch, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
            }
        }

        /// <summary>
        /// Informs the parent of gamma changed.
        /// </summary>
        protected override void InformParentOfGammaChanged()
        {
            // Called by the base DolphChebyShevGamma setter when gamma actually changes; the
            // parent's function is rebuilt only while the gate shape is Kaiser.
            if (this.shape == ENUMS.TDGateShapeEnum.Kaiser)
            {
                this.TdParent.InitTDFunction();
            }
        }

        /// <summary>
        /// Informs the parent of beta changed.
        /// </summary>
        protected override void InformParentOfBetaChanged()
        {
            // Called by the base KaiserBesselBeta setter when beta actually changes; the parent's
            // function is rebuilt only while the gate shape is DChebyshev.
            if (this.shape == ENUMS.TDGateShapeEnum.DChebyshev)
            {
                this.TdParent.InitTDFunction();
            }
        }
    }
}
