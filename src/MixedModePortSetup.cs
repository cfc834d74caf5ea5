/*
 * Holds a trace's mixed-mode port selection and response type, saves and restores them through
 * ISerializable, and turns them into the trace's mixed-mode bit fields. The abstract base keeps
 * the first port pair, the response type and the owning trace. Assigning ResponseType through its
 * internal setter calls the subclass's CalculateBitMask and then raises ResponseTypeChangedEvent.
 * The three subclasses add a second pair or two single-ended ports. Their CalculateBitMask
 * resolves the selections to physical ports, clears the bit fields and sets reflection and
 * transmission bits chosen by response type, then raises a channel action flag and reports a
 * settings change.
 */
using VallaLio.Impl.ActionClass;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Utilities;
using System;
using System.Runtime.Serialization;


namespace VallaLio.Impl
{
    /// <summary>
    /// Subclasses supply CalculateBitMask, Type and PortLabel. The parent trace must be a concrete
    /// Trace, because the ChannelComponents and ActionClass helpers cast it to that type.
    /// </summary>
    [Serializable]
    internal abstract class MixedModePortSetup : IIMixedModePortSetup, IMixedModePortSetup, ISerializable
    {

        /// <summary>
        /// Raised from the ResponseType setter only after CalculateBitMask has run, and carries the
        /// new value. The public constructor and AssignPortSelection never raise it, because
        /// neither goes through that setter.
        /// </summary>
        public event EventHandler<OneParamEventArg<MixedModeEnum>> ResponseTypeChangedEvent;
        /// <summary>
        /// This initial value survives only when the serialization constructor fails to read
        /// ResponseType; the public constructor always overwrites it.
        /// </summary>
        private MixedModeEnum responseType = MixedModeEnum.SSCCSCSSDC;
        /// <summary>
        /// Only the public constructor assigns this here, so it stays null after deserialization.
        /// While it is null, CalculateBitMask does nothing, and TraceNum and the cast helpers
        /// throw.
        /// </summary>
        private ITrace parentTrace;
        private MixedModePortPairEnum pair1;


        /// <summary>
        /// Each subclass rebuilds the trace's mixed-mode bit fields from its ports and
        /// ResponseType. It runs on every ResponseType assignment and after every
        /// AssignPortSelection.
        /// </summary>
        internal abstract void CalculateBitMask();

        /// <summary>
        /// The response type is written to the field, not through the setter, so construction
        /// computes no mask and raises no event. The mask is first built when ResponseType is set
        /// or ports are assigned.
        /// </summary>
        public MixedModePortSetup(MixedModePortPairEnum p1, ITrace p, MixedModeEnum responseType)
        {
            Pair1 = p1;
            ParentTrace = p;
            this.responseType = responseType;

        }

        /// <summary>
        /// Pair1 and ResponseType are read in one try block. If Pair1 is missing, ResponseType is
        /// skipped and keeps its initial value, and the error is dropped. Setting ResponseType runs
        /// CalculateBitMask, which returns at once because ParentTrace is still null.
        /// </summary>
        protected MixedModePortSetup(SerializationInfo info, StreamingContext context)
        {
            try
            {
                Pair1 = (MixedModePortPairEnum)info.GetValue("Pair1", typeof(MixedModePortPairEnum));
                ResponseType = (MixedModeEnum)info.GetValue("ResponseType", typeof(MixedModeEnum));
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Writes the base values under the same keys the serialization constructor reads;
        /// subclasses call this first and then add their own keys.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Pair1", pair1);
            info.AddValue("ResponseType", responseType);
        }

        protected ITrace ParentTrace
        {
            get { return parentTrace; }
            set { parentTrace = value; }
        }

        /// <summary>
        /// Maps a port to the mode passed with its bit. PORT1 and PORT3 give MEASURE, PORT2 and
        /// PORT4 give SWEEP, and any other value keeps the MEASURE start value. Callers pass the
        /// first port of a transmission pair, so the (PORT1, PORT2) bit uses MEASURE.
        /// </summary>
        protected MeasureSweep GetAppropriateMeasureSweep(PortNumberEnum p)
        {
            MeasureSweep sweep = MeasureSweep.MEASURE;

            switch (p)
            {
                case PortNumberEnum.PORT1:
                case PortNumberEnum.PORT3:
                    sweep = MeasureSweep.MEASURE;
                    break;
                case PortNumberEnum.PORT2:
                case PortNumberEnum.PORT4:
                    sweep = MeasureSweep.SWEEP;
                    break;
            }

            return sweep;
        }

        /// <summary>
        /// Base default; each subclass here overrides it with its own value.
        /// </summary>
        public virtual MixedModeType Type
        {
            get
            {
                return MixedModeType.ONEDIFF;
            }
        }

        public MixedModePortPairEnum Pair1
        {
            get
            {
                return pair1;
            }
            set
            {
                pair1 = value;
            }
        }

        /// <summary>
        /// Each subclass here overrides this with a label built from HelperFunctions strings, so
        /// the throwing base getter is reached only through a subclass that does not.
        /// </summary>
        public virtual string PortLabel
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        /// <summary>
        /// Reads through ParentTrace, so it throws NullReferenceException when no parent trace is
        /// set, as after deserialization.
        /// </summary>
        public TraceEnum TraceNum
        {
            get
            {
                return ParentTrace.TraceNum;
            }
        }

        public MixedModeEnum ResponseType
        {
            get { return responseType; }

            // There is no equality check, so assigning the same value still clears and rebuilds
            // the mask, runs CalculateBitMask's finally-block work and raises the event. An
            // exception from that finally block escapes here and the event is not raised.
            internal set
            {
                responseType = value;
                CalculateBitMask();
                // Handlers run after the recomputation, so they see bit fields that already match
                // the new response type.
                if (ResponseTypeChangedEvent != null)
                {
                    ResponseTypeChangedEvent(this, new OneParamEventArg<MixedModeEnum>(responseType));
                }
            }
        }

        /// <summary>
        /// Casts ParentTrace to Trace. An ITrace of another type throws InvalidCastException, and a
        /// null parent throws NullReferenceException on the member access.
        /// </summary>
        protected IIApplicationAccessPoint ChannelComponents
        {
            get { return ((Trace)ParentTrace).ActionClass.ChannelComponents; }
        }

        /// <summary>
        /// Reached through ChannelComponents, so it has the same cast and null requirements.
        /// </summary>
        protected ISystemControl SysCtrl
        {
            get { return ChannelComponents.SysControl; }
        }

        protected ISystemConfiguration SysConfig
        {
            get { return SysCtrl.Configuration; }
        }

        protected IIActionClass ActionClass
        {
            get { return ((Trace)ParentTrace).ActionClass; }
        }


        /// <summary>
        /// Public route to the internal ResponseType setter, with the same recompute-and-notify
        /// effects.
        /// </summary>
        public void SetResponseType(MixedModeEnum responseType)
        {
            ResponseType = responseType;
        }

    }

    /// <summary>
    /// A single differential pair. Its CalculateBitMask never reads ResponseType and always sets
    /// the full reflection and transmission set of that pair with MEASURE. The constructor starts
    /// it at DIFFSTIMEDUAL.
    /// </summary>
    [Serializable]
    class MixedModeOneDiffPortSetup : MixedModePortSetup, IMixedModeOneDiffPortSetup
    {
        //  Constructors.

        public  MixedModeOneDiffPortSetup(MixedModePortPairEnum p1, ITrace p) : base(p1, p, MixedModeEnum.DIFFSTIMEDUAL) { }

        /// <summary>
        /// Adds no keys of its own; all state is restored by the base constructor.
        /// </summary>
        protected MixedModeOneDiffPortSetup(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        //  Serialization.

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // A failure while the base writes its values is swallowed, so the stream may lack them
            // and deserialization falls back to defaults.
            try
            {
                base.GetObjectData(info, context);
            }
            catch {  }
        }

        //  Internal/Private
        internal void InitializeFromClone(IMixedModeOneDiffPortSetup clone)
        {

            try
            {
                // Pair1 is copied before ResponseType because the ResponseType setter rebuilds the
                // mask from the current pair. In the other order, the mask would be built from the
                // old pair.
                this.Pair1 = clone.Pair1;
                this.ResponseType = clone.ResponseType;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitilizeFromClone of MixedModeOneDiffOneSingletonPortSetup.", e);
            }
        }

        internal void SetToDefault()
        {
            try
            {
                // Pair1 is set first so that the ResponseType assignment below rebuilds the mask
                // for PAIR1.
                this.Pair1 = MixedModePortPairEnum.PAIR1;
                this.ResponseType = MixedModeEnum.DIFFSTIMEDUAL;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitilizeFromClone of MixedModeOneDiffOneSingletonPortSetup.", e);
            }
        }

        //  Read-only Properties.

        public override MixedModeType Type
        {
            get
            {
                return MixedModeType.ONEDIFFONESINGLETON;
            }
        }
        public override string PortLabel
        {
            get
            {
                return HelperFunctions.GetMixModePortPairStr(Pair1);
            }
        }

        //   IMixedModeOneDiffPortSetup


        public void AssignPortSelection(MixedModePortPairEnum pair1)
        {
            // Only the pair changes; ResponseType is left as it is. The parent trace's port-update
            // event fires before CalculateBitMask, so its handlers see the new Pair1 with the
            // previous mask. If ParentTrace is null or not an IIParentTrace, the catch logs the
            // error and the mask is not rebuilt.
            try
            {
                this.Pair1 = pair1;

                ((IIParentTrace)ParentTrace).FireUpdateMixedModePortEvent();
                CalculateBitMask();
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in AssignPortSelection.", e);
            }

        }

        /// <summary>
        /// Returns without changes when there is no parent trace. Otherwise it sets four bits: a
        /// reflection bit on each port, and each transmission bit on the second port of its pair.
        /// With PORT1/PORT2, PORT1 gets its reflection and (PORT2, PORT1) bits, and PORT2 gets its
        /// reflection and (PORT1, PORT2) bits.
        /// </summary>
        internal override void CalculateBitMask()
        {
            if (ParentTrace != null)
            {
                try
                {
                    // Start values only; they are passed by ref and resolved from Pair1 below.
                    PortNumberEnum portA = PortNumberEnum.PORT1;
                    PortNumberEnum portB = PortNumberEnum.PORT2;
                    // The clear that follows removes bits left from any earlier selection, so only
                    // this pair's bits remain.
                    HelperClass.GetIndividualPortPair(ref portA, ref portB, Pair1);

                    ((MixedModeResponse)ParentTrace.MixedMode).ClearAllBitField();
                    ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portA, ResponseHelper.GetReflectionBit(portA), MeasureSweep.MEASURE);
                    ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portB, ResponseHelper.GetReflectionBit(portB), MeasureSweep.MEASURE);
                    ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portB, ResponseHelper.GetTransmissionBit(portA, portB), MeasureSweep.MEASURE);
                    ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portA, ResponseHelper.GetTransmissionBit(portB, portA), MeasureSweep.MEASURE);
                }
                catch (Exception e)
                {
                    // The error is only logged and the finally block still runs, so the trace is
                    // re-initialized and flagged even when the bit fields were left partly set.
                    MtELWrapper.WriteErrorToEventLog("Exception caught in calculateBitMask of MixedMode.", e);
                }
                finally
                {
                    // Calibration mixed-mode init is skipped during system initialization, but the
                    // action flag and the setting change below are raised either way. Exceptions
                    // thrown in this block are not caught by this method.
                    if (!SysCtrl.InitializationPhase)
                    {
                        this.ChannelComponents.BaseCalModule.PerformMixedModeInit((int)ParentTrace.TraceNum);
                    }
                    // if this modifies per trace setup info, raise Action Flag
                    this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasTranslationConfig);
                    this.ActionClass.SettingChanges();
                }
            }
        }

    }

    /// <summary>
    /// Two differential pairs: Pair1 resolves to ports A and B, and Pair2 to ports C and D. The
    /// constructor starts at SSCCSCSSDC, and pair2 holds PAIR3 until it is assigned.
    /// </summary>
    [Serializable]
    class MixedModeTwoDiffPairPortSetup : MixedModePortSetup, IMixedModeTwoDiffPairPortSetup
    {

        /// <summary>
        /// This initializer runs before the base serialization constructor, so PAIR3 is in place
        /// when that constructor sets ResponseType. It also remains when the Pair2 key cannot be
        /// read.
        /// </summary>
        private MixedModePortPairEnum pair2 = MixedModePortPairEnum.PAIR3;

        //  Serialization/Deserialization.

        protected  MixedModeTwoDiffPairPortSetup(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                Pair2 = (MixedModePortPairEnum)info.GetValue("Pair2", typeof(MixedModePortPairEnum));
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Pair2 is added only if the base call succeeded; either failure is swallowed.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("Pair2", pair2);
            }
            catch { }
        }

        //  Internal/Private
        internal void InitializeFromClone(IMixedModeTwoDiffPairPortSetup clone)
        {

            try
            {
                // Both pairs are copied before ResponseType, so the mask rebuilt by that
                // assignment uses the cloned pairs.
                this.Pair1 = clone.Pair1;
                this.Pair2 = clone.Pair2;
                this.ResponseType = clone.ResponseType;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitilizeFromClone of MixedModeOneDiffOneSingletonPortSetup.", e);
            }
        }

        internal void SetToDefault()
        {
            try
            {
                this.Pair1 = MixedModePortPairEnum.PAIR1;
                this.Pair2 = MixedModePortPairEnum.PAIR3;
                // SSCCSCSSDP is in the first group of CalculateBitMask, so the default mask covers
                // Pair1 alone.
                this.ResponseType = MixedModeEnum.SSCCSCSSDP;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitilizeFromClone of MixedModeOneDiffOneSingletonPortSetup.", e);
            }
        }

        //  Construction.

        public MixedModeTwoDiffPairPortSetup(MixedModePortPairEnum p1, MixedModePortPairEnum p2, ITrace p)
            : base(p1, p, MixedModeEnum.SSCCSCSSDC)
        {
            // The property setter only stores the value; no mask is computed here.
            Pair2 = p2;
        }



        //  IMixedModeTwoDiffPairPortSetup.

        public MixedModePortPairEnum Pair2
        {
            get
            {
                return pair2;
            }
            set
            {
                pair2 = value;
            }
        }
        public override MixedModeType Type
        {
            get
            {
                return MixedModeType.ONEDIFF;
            }
        }
        public override string PortLabel
        {
            get
            {
                return HelperFunctions.GetMixModePortPairStr(Pair1) + ":" + HelperFunctions.GetMixModePortPairStr(pair2);
            }
        }

        //   IMixedModeTwoDiffPairPortSetup


        public void AssignPortSelection(MixedModePortPairEnum pair1, MixedModePortPairEnum pair2)
        {
            try
            {
                // The fields are set first, and the mask is recomputed after the port-update event
                // has fired.
                this.Pair1 = pair1;
                this.pair2 = pair2;
                ((IIParentTrace)ParentTrace).FireUpdateMixedModePortEvent();
                // ResponseType is unchanged, so the new pairs are masked with the current response
                // type.
                CalculateBitMask();

            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in AssignPortSelection.", e);
            }

        }


        /// <summary>
        /// Returns without changes when there is no parent trace. Otherwise it clears all bit
        /// fields and sets four bits chosen by the ResponseType group. A response type outside the
        /// sixteen listed leaves the mask empty. Each bit's MeasureSweep comes from the first port
        /// of its transmission pair, or from the port itself for a reflection bit.
        /// </summary>
        internal override void CalculateBitMask()
        {
            if (ParentTrace != null)
            {
                try
                {
                    // Start values only; they are passed by ref and resolved from Pair1 and Pair2
                    // below.
                    PortNumberEnum portA = PortNumberEnum.PORT1;
                    PortNumberEnum portB = PortNumberEnum.PORT2;
                    PortNumberEnum portC = PortNumberEnum.PORT3;
                    PortNumberEnum portD = PortNumberEnum.PORT4;
                    HelperClass.GetIndividualPortPair(ref portA, ref portB, Pair1);
                    HelperClass.GetIndividualPortPair(ref portC, ref portD, Pair2);

                    ((MixedModeResponse)ParentTrace.MixedMode).ClearAllBitField();

                    // Example: Pair1 at PORT1/PORT2, Pair2 at PORT3/PORT4 and SSCCSDSPDC. PORT3
                    // gets the (PORT1, PORT3) bit with MEASURE and the (PORT2, PORT3) bit with
                    // SWEEP, and PORT4 gets the same two sources.
                    switch (ResponseType)
                    {
                        // Reflection on A and B plus both transmissions between them; Pair2 adds
                        // nothing.
                        case MixedModeEnum.SSCCSCSSDC:
                        case MixedModeEnum.SSCCSCSSDP:
                        case MixedModeEnum.SSCCSCSSPC:
                        case MixedModeEnum.SSCCSCSSPP:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portA, ResponseHelper.GetReflectionBit(portA), GetAppropriateMeasureSweep(portA));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portB, ResponseHelper.GetReflectionBit(portB), GetAppropriateMeasureSweep(portB));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portB, ResponseHelper.GetTransmissionBit(portA, portB), GetAppropriateMeasureSweep(portA));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portA, ResponseHelper.GetTransmissionBit(portB, portA), GetAppropriateMeasureSweep(portB));
                            break;
                        // Transmission bits with A or B first and C or D second, stored on C and
                        // D; no reflection bits are set.
                        case MixedModeEnum.SSCCSDSPDC:
                        case MixedModeEnum.SSCCSDSPDP:
                        case MixedModeEnum.SSCCSDSPPC:
                        case MixedModeEnum.SSCCSDSPPP:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portC, ResponseHelper.GetTransmissionBit(portA, portC), GetAppropriateMeasureSweep(portA));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portC, ResponseHelper.GetTransmissionBit(portB, portC), GetAppropriateMeasureSweep(portB));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portD, ResponseHelper.GetTransmissionBit(portA, portD), GetAppropriateMeasureSweep(portA));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portD, ResponseHelper.GetTransmissionBit(portB, portD), GetAppropriateMeasureSweep(portB));
                            break;
                        // The reverse pairing: C or D first and A or B second, stored on A and B.
                        case MixedModeEnum.SSCCSPSPDC:
                        case MixedModeEnum.SSCCSPSPDP:
                        case MixedModeEnum.SSCCSPSPPC:
                        case MixedModeEnum.SSCCSPSPPP:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portA, ResponseHelper.GetTransmissionBit(portC, portA), GetAppropriateMeasureSweep(portC));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portA, ResponseHelper.GetTransmissionBit(portD, portA), GetAppropriateMeasureSweep(portD));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portB, ResponseHelper.GetTransmissionBit(portC, portB), GetAppropriateMeasureSweep(portC));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portB, ResponseHelper.GetTransmissionBit(portD, portB), GetAppropriateMeasureSweep(portD));
                            break;
                        // Reflection on C and D plus both transmissions between them; Pair1 adds
                        // nothing.
                        case MixedModeEnum.SSCCSPSPDD:
                        case MixedModeEnum.SSCCSPSPDS:
                        case MixedModeEnum.SSCCSPSPPD:
                        case MixedModeEnum.SSCCSPSPPS:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portC, ResponseHelper.GetReflectionBit(portC), GetAppropriateMeasureSweep(portC));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portC, ResponseHelper.GetTransmissionBit(portD, portC), GetAppropriateMeasureSweep(portD));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portD, ResponseHelper.GetTransmissionBit(portC, portD), GetAppropriateMeasureSweep(portC));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portD, ResponseHelper.GetReflectionBit(portD), GetAppropriateMeasureSweep(portD));
                            break;
                    }

                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in CalculateBitMask of MixedMode.", e);
                }
                finally
                {
                    // Same tail as the single-pair mask. It runs on every call with a parent
                    // trace, including after a logged failure.
                    if (!SysCtrl.InitializationPhase)
                    {
                        this.ChannelComponents.BaseCalModule.PerformMixedModeInit((int)ParentTrace.TraceNum);
                    }
                    // if this modifies per trace setup info, raise Action Flag
                    this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasTranslationConfig);
                    this.ActionClass.SettingChanges();

                }
            }
        }
    }

    /// <summary>
    /// One differential pair (ports A and B) plus two single-ended ports resolved from
    /// singleEndedPort1 and singleEndedPort2. The constructor starts at SSCD, which sets only A's
    /// reflection bit.
    /// </summary>
    [Serializable]
    class MixedModeOneDiffTwoSingletonsPortSetup : MixedModePortSetup, IMixedModeOneDiffTwoSingletonsPortSetup
    {

        /// <summary>
        /// These initializers run before the base serialization constructor, and they remain when
        /// the SingleTon keys cannot be read.
        /// </summary>
        private MixedModeSingleEndedPortEnum singleEndedPort1 = MixedModeSingleEndedPortEnum.SDD21;
        private MixedModeSingleEndedPortEnum singleEndedPort2 = MixedModeSingleEndedPortEnum.SDD31;

        //  Serialization/Deserialization.

         private MixedModeOneDiffTwoSingletonsPortSetup(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Both keys are read in one try block: if SingleTon1 is missing, SingleTon2 is not
            // read either.
            try
            {
                SingleEndedPort1 = (MixedModeSingleEndedPortEnum)info.GetValue("SingleTon1", typeof(MixedModeSingleEndedPortEnum));
                SingleEndedPort2 = (MixedModeSingleEndedPortEnum)info.GetValue("SingleTon2", typeof(MixedModeSingleEndedPortEnum));
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Writes the single-ended ports under the SingleTon1 and SingleTon2 keys the serialization
        /// constructor reads; failures are swallowed.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("SingleTon1", singleEndedPort1);
                info.AddValue("SingleTon2", singleEndedPort2);
            }
            catch (Exception e) { }
        }


 
         //  Construction.

        public MixedModeOneDiffTwoSingletonsPortSetup(MixedModePortPairEnum p1, MixedModeSingleEndedPortEnum s1, MixedModeSingleEndedPortEnum s2, ITrace p)
            : base(p1, p, MixedModeEnum.SSCD)
        {
            // The property setters only store values; no mask is computed until ResponseType is
            // set or ports are assigned.
            SingleEndedPort1 = s1;
            SingleEndedPort2 = s2;
        }

        //  Internal/Private
        internal void InitializeFromClone(IMixedModeOneDiffTwoSingletonsPortSetup clone)
        {

            try
            {
                // All ports are copied before ResponseType, so the mask rebuilt by that assignment
                // reflects the clone's selection.
                this.SingleEndedPort1 = clone.SingleEndedPort1;
                this.SingleEndedPort2 = clone.SingleEndedPort2;
                this.Pair1 = clone.Pair1;
                this.ResponseType = clone.ResponseType;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitilizeFromClone of MixedModeOneDiffOneSingletonPortSetup.", e);
            }
        }

        internal void SetToDefault()
        {
            try
            {
                this.SingleEndedPort1 = MixedModeSingleEndedPortEnum.SDD21;
                this.SingleEndedPort2 = MixedModeSingleEndedPortEnum.SDD31;
                this.Pair1 = MixedModePortPairEnum.PAIR1;
                // SSCDSSCC matches no case in CalculateBitMask, so after this the bit fields are
                // cleared and none is set.
                this.ResponseType = MixedModeEnum.SSCDSSCC;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitilizeFromClone of MixedModeOneDiffOneSingletonPortSetup.", e);
            }
        }

        //  IMixedModeOneDiffTwoSingletonsPortSetup.

        public MixedModeSingleEndedPortEnum SingleEndedPort1
        {
            get
            {
                return singleEndedPort1;
            }
            set
            {
                singleEndedPort1 = value;
            }
        }
        public MixedModeSingleEndedPortEnum SingleEndedPort2
        {
            get
            {
                return singleEndedPort2;
            }
            set
            {
                singleEndedPort2 = value;
            }
        }
        public override MixedModeType Type
        {
            get
            {
                return MixedModeType.ONEDIFFTWOSINGLETONS;
            }
        }
        public override string PortLabel
        {
            get
            {
                return HelperFunctions.GetMixModePortPairStr(Pair1) + ":" + HelperFunctions.GetMixModeSingletonPortStr(singleEndedPort1) + ":" + HelperFunctions.GetMixModeSingletonPortStr(singleEndedPort2);
            }
        }

        //   IMixedModeOneDiffTwoSingletonsPortSetup

        public void AssignPortSelection(MixedModePortPairEnum pair1, MixedModeSingleEndedPortEnum s1, MixedModeSingleEndedPortEnum s2)
        {
            // Pair1 goes through its property and the single-ended ports straight to their fields.
            // As in the other setups, the port-update event fires before the mask is rebuilt with
            // the unchanged ResponseType.
            try
            {
                this.Pair1 = pair1;
                this.singleEndedPort1 = s1;
                this.singleEndedPort2 = s2;

                ((IIParentTrace)ParentTrace).FireUpdateMixedModePortEvent();
                CalculateBitMask();

            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in AssignPortSelection.", e);
            }

        }

        /// <summary>
        /// Returns without changes when there is no parent trace. Otherwise it resolves the pair to
        /// A and B and each single-ended selection to one port, clears the bit fields, and sets one
        /// to four bits by ResponseType. Unlisted types, including SSCDSSCC, set none. MeasureSweep
        /// follows the first port of each transmission pair.
        /// </summary>
        internal override void CalculateBitMask()
        {
            if (ParentTrace != null)
            {
                try
                {
                    PortNumberEnum portA = PortNumberEnum.PORT1;
                    PortNumberEnum portB = PortNumberEnum.PORT2;
                    // Start values; they are passed by ref to GetSingletonPortPair together with
                    // the single-ended selections.
                    PortNumberEnum singletonA = PortNumberEnum.PORT3;
                    PortNumberEnum singletonB = PortNumberEnum.PORT4;
                    HelperClass.GetIndividualPortPair(ref portA, ref portB, Pair1);
                    HelperClass.GetSingletonPortPair(ref singletonA, singleEndedPort1);
                    HelperClass.GetSingletonPortPair(ref singletonB, singleEndedPort2);

                    ((MixedModeResponse)ParentTrace.MixedMode).ClearAllBitField();

                    // Example: with A and B at PORT1/PORT2 and singletonA at PORT3, SSCDSCCD sets
                    // the (PORT3, PORT1) bit on PORT1 and the (PORT3, PORT2) bit on PORT2. Both
                    // use MEASURE, because PORT3 maps to MEASURE.
                    switch (ResponseType)
                    {
                        // singletonA first, A or B second, stored on A and B.
                        case MixedModeEnum.SSCDSCCD:
                        case MixedModeEnum.SSCDSDCD:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portA, ResponseHelper.GetTransmissionBit(singletonA, portA), GetAppropriateMeasureSweep(singletonA));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portB, ResponseHelper.GetTransmissionBit(singletonA, portB), GetAppropriateMeasureSweep(singletonA));
                            break;
                        // The same pattern with singletonB first.
                        case MixedModeEnum.SSCDSCDD:
                        case MixedModeEnum.SSCDSSDD:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portA, ResponseHelper.GetTransmissionBit(singletonB, portA), GetAppropriateMeasureSweep(singletonB));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portB, ResponseHelper.GetTransmissionBit(singletonB, portB), GetAppropriateMeasureSweep(singletonB));
                            break;
                        // A or B first, singletonA second, stored on singletonA.
                        case MixedModeEnum.SSCDSDCC:
                        case MixedModeEnum.SSCDSDSC:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(singletonA, ResponseHelper.GetTransmissionBit(portA, singletonA), GetAppropriateMeasureSweep(portA));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(singletonA, ResponseHelper.GetTransmissionBit(portB, singletonA), GetAppropriateMeasureSweep(portB));
                            break;
                        // The same pattern with singletonB second.
                        case MixedModeEnum.SSCDSSCD:
                        case MixedModeEnum.SSCDSSDC:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(singletonB, ResponseHelper.GetTransmissionBit(portA, singletonB), GetAppropriateMeasureSweep(portA));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(singletonB, ResponseHelper.GetTransmissionBit(portB, singletonB), GetAppropriateMeasureSweep(portB));
                            break;
                        // The full reflection and transmission set for the pair alone; neither
                        // single-ended port is used.
                        case MixedModeEnum.SSCDSDSS:
                        case MixedModeEnum.SSCDSDDD:
                        case MixedModeEnum.SSCDSDCS:
                        case MixedModeEnum.SSCDSSSS:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portA, ResponseHelper.GetReflectionBit(portA), GetAppropriateMeasureSweep(portA));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portB, ResponseHelper.GetReflectionBit(portB), GetAppropriateMeasureSweep(portB));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portB, ResponseHelper.GetTransmissionBit(portA, portB), GetAppropriateMeasureSweep(portA));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portA, ResponseHelper.GetTransmissionBit(portB, portA), GetAppropriateMeasureSweep(portB));
                            break;
                        // Four single-bit cases follow: A's reflection, B's reflection, and each
                        // one-way transmission within the pair.
                        case MixedModeEnum.SSCD:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portA, ResponseHelper.GetReflectionBit(portA), GetAppropriateMeasureSweep(portA));
                            break;
                        case MixedModeEnum.SSCDSCDC:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portB, ResponseHelper.GetReflectionBit(portB), GetAppropriateMeasureSweep(portB));
                            break;
                        case MixedModeEnum.SSCDSDSD:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portA, ResponseHelper.GetTransmissionBit(portB, portA), GetAppropriateMeasureSweep(portB));
                            break;
                        case MixedModeEnum.SSCDSCDS:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(portB, ResponseHelper.GetTransmissionBit(portA, portB), GetAppropriateMeasureSweep(portA));
                            break;
                    }
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in CalculateBitMask of MixedMode.", e);
                }
                finally
                {
                    // Same tail as the other setups, run even after a logged failure.
                    if (!SysCtrl.InitializationPhase)
                    {
                        this.ChannelComponents.BaseCalModule.PerformMixedModeInit((int)ParentTrace.TraceNum);
                    }
                    // if this modifies per trace setup info, raise Action Flag
                    this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasTranslationConfig);
                    this.ActionClass.SettingChanges();
                }
            }
        }
    }
}
