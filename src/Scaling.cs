/*
 * Holds a trace's axis scaling: one scale factor per graph type, plus cached copies of the active
 * type's reference line, reference value and resolution, for the upper and lower axis. Each setter
 * writes to the active type's factor and reads back what the factor kept, even when it throws. It
 * then mirrors the values into the paired single or combined graph types and raises an event
 * tagged with the channel number and application name taken from ActionClass. Changing
 * TraceGraphType replays the new type's stored values through those same setters. Only the factor
 * dictionary, phase offset and unwrapping mode are serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.Validation;
using ObneTec.VNAException;
using ObneTec;
using ObneTec.MTEnum;
using System.Runtime.CompilerServices;

namespace VallaLio.Impl
{
    [Serializable()]
    class Scaling : IScaling, ISerializable, IDisposable
    {
        /// <summary>
        /// Set on the first Dispose call, whether or not disposing, so later calls skip releasing
        /// the factors.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Cached upper reference value of the active graph type; the getters read the factor
        /// instead, while mirroring and events use this cache.
        /// </summary>
        private float refValue;
        /// <summary>
        /// Kept only here, not in any scale factor; it is serialized and copied by
        /// InitializeFromClone.
        /// </summary>
        private float phaseOffset;
        /// <summary>
        /// While false, every PhaseOffset change also triggers the parent trace's phase-offset
        /// action; it is serialized under the key "PhaseWrappingMode".
        /// </summary>
        private bool phaseUnWrappingMode;
        /// <summary>
        /// PhaseOffset calls Validate on this, so it must be assigned before PhaseOffset is set.
        /// </summary>
        private Validator<float> phaseOffsetValidator;

        /// <summary>
        /// GetObjectData never writes any handler list, so a deserialized instance starts with no
        /// subscribers.
        /// </summary>
        [NonSerialized]
        private EventHandler ResValueChanged;

        [NonSerialized]
        private EventHandler refValueChanged;

        [NonSerialized]
        private EventHandler phaseOffsetChanged;

        [NonSerialized]
        private EventHandler reflineChanged;

        [NonSerialized]
        private EventHandler<ThreeParamEventArgs<bool>> phaseUnWrappingModeChanged;

        /// <summary>
        /// Cached lower reference value; it is refreshed from the factor only when the active graph
        /// group is not None.
        /// </summary>
        private float lowerRefValue;

        [NonSerialized]
        private EventHandler lowerResValueChanged;

        [NonSerialized]
        private EventHandler lowerRefValueChanged;

        [NonSerialized]
        private EventHandler lowerReflineChanged;
        /// <summary>
        /// Supplies ChannelNumber and AppName for every raised event, so it must be set before any
        /// event fires while it has subscribers.
        /// </summary>
        private IIActionClass actionClass;

        /// <summary>
        /// Key into scaleFactors for every getter and setter, and the selector for the mirroring
        /// done in SetUpperLowerIfNeeded.
        /// </summary>
        private GraphTypeEnum traceGraphType;
        /// <summary>
        /// The loops run from LogMag up to but not including ChannelTable, so every graph type in
        /// that range needs an entry, and each entry must be a ScaleFactor for the casts to
        /// succeed.
        /// </summary>
        private IDictionary<GraphTypeEnum, IScaleFactor> scaleFactors;

        /// <summary>
        /// None marks a single-axis type, for which the lower reference line, value and resolution
        /// are not copied from the factor.
        /// </summary>
        private GraphTypeGroup activeGraphGroup;
        private IIParentTrace parentTrace;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The factors are released only on an explicit Dispose; null dictionary entries are
        /// skipped.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    ScaleFactor factor;
                    foreach (KeyValuePair<GraphTypeEnum, IScaleFactor> pair in ScaleFactors)
                    {
                        factor = (ScaleFactor)pair.Value;
                        if (factor != null)
                            factor.Dispose();
                    }
                }
            }
            disposed = true;
        }

        /// <summary>
        /// Passes false, so only the flag is set and no factor is touched from the finalizer.
        /// </summary>
        ~Scaling()
        {
            Dispose(false);
        }

        /// <summary>
        /// Synchronized accessors lock on this instance while handlers are added or removed.
        /// </summary>
        public event EventHandler ResolutionEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                ResValueChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                ResValueChanged -= value;
            }
        }

        public event EventHandler ReferenceValueEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                refValueChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                refValueChanged -= value;
            }
        }

        public event EventHandler PhaseOffsetEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                phaseOffsetChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                phaseOffsetChanged -= value;
            }
        }

        public event EventHandler ReferenceLineEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                reflineChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                reflineChanged -= value;
            }
        }

        public event EventHandler<ThreeParamEventArgs<bool>> PhaseUnWrappingModeEvent
        {

            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                phaseUnWrappingModeChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                phaseUnWrappingModeChanged -= value;
            }
        }

        public event EventHandler LowerResolutionEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                lowerResValueChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                lowerResValueChanged -= value;
            }
        }

        public event EventHandler LowerReferenceValueEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                lowerRefValueChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                lowerRefValueChanged -= value;
            }
        }

        public event EventHandler LowerReferenceLineEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                lowerReflineChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                lowerReflineChanged -= value;
            }
        }

        /// <summary>
        /// Used by PhaseOffset, PhaseUnWrappingMode and Autoscale, and by SetToDefault on two
        /// models, so it must be set before any of them runs.
        /// </summary>
        internal IIParentTrace ParentTrace
        {
            get
            {
                return parentTrace;
            }
            set
            {
                parentTrace = value;
            }
        }

        private GraphTypeGroup ActiveGraphGroup
        {
            get
            {
                return activeGraphGroup;
            }
            set
            {
                activeGraphGroup = value;
            }
        }

        /// <summary>
        /// Updates the maximum reference-line limit on every factor in range. It then compares the
        /// active factor's reference line before and after, and only if it changed does it refresh
        /// the cache, mirror the values and raise the reference-line event.
        /// </summary>
        internal void NumberOfDivisionChanged(ushort divisions)   // Not Interface, called by middle tier
        {
            int oldRefLine = scaleFactors[TraceGraphType].ReferenceLine;

            for (GraphTypeEnum c = GraphTypeEnum.LogMag; c < GraphTypeEnum.ChannelTable; ++c)
                ((ScaleFactor)scaleFactors[c]).SetMaxRefLineValidator(divisions);

            if (oldRefLine != scaleFactors[TraceGraphType].ReferenceLine)
            {
                this.refLine = scaleFactors[TraceGraphType].ReferenceLine;
                SetUpperLowerIfNeeded();
                if (reflineChanged != null)
                    reflineChanged(this, new ThreeParamEventArgs<int>(refLine, ActionClass.ChannelNumber, ActionClass.AppName));
            }
        }

        /// <summary>
        /// Reassigns the factor's own values through the public setters, so each one passes
        /// validation, refreshes its cache, mirrors and fires its event. The setters index by
        /// TraceGraphType, so type must already equal that field; the lower values are replayed
        /// only for combined graph groups.
        /// </summary>
        private void AssignActiveGraphTypeLocal(GraphTypeEnum type)
		{
            ReferenceLine = scaleFactors[type].ReferenceLine;
            ReferenceValue = scaleFactors[type].ReferenceValue;
            Resolution = scaleFactors[type].Resolution;
            if (activeGraphGroup != GraphTypeGroup.None)
            {
                LowerReferenceLine = scaleFactors[type].LowerReferenceLine;
                LowerReferenceValue = scaleFactors[type].LowerReferenceValue;
                LowerResolution = scaleFactors[type].LowerResolution;
            }
            SetUpperLowerIfNeeded();
        }

        /// <summary>
        /// Keeps single and combined graph types in step using the cached fields, so callers must
        /// refresh the cache first. A single magnitude or real type is copied into the upper half
        /// of its combined type. Phase is copied into the lower half of both magnitude-phase types,
        /// and Imaginary into the lower half of RealImaginary. A combined type copies its upper
        /// values to its single type and its lower values to Phase or Imaginary. Any other type
        /// mirrors nothing.
        /// </summary>
        private void SetUpperLowerIfNeeded()
        {
            switch (traceGraphType)
            {
                case GraphTypeEnum.LogMag:
                    {
                        ((ScaleFactor)scaleFactors[GraphTypeEnum.LogMagPhase]).SetUpperScaleFactors(refLine, resolution, refValue);
                        break;
                    }
                case GraphTypeEnum.LogMagPhase:
                    {
                        ((ScaleFactor)scaleFactors[GraphTypeEnum.LogMag]).SetUpperScaleFactors(refLine, resolution, refValue);
                        ((ScaleFactor)scaleFactors[GraphTypeEnum.Phase]).SetUpperScaleFactors(lowerRefLine, lowerResolution, lowerRefValue);
                        break;
                    }
                case GraphTypeEnum.Phase:
                    {
                        ((ScaleFactor)scaleFactors[GraphTypeEnum.LogMagPhase]).SetLowerScaleFactors(refLine, resolution, refValue);
                        ((ScaleFactor)scaleFactors[GraphTypeEnum.LinMagPhase]).SetLowerScaleFactors(refLine, resolution, refValue);
                        break;
                    }
                case GraphTypeEnum.LinMag:
                    {
                        ((ScaleFactor)scaleFactors[GraphTypeEnum.LinMagPhase]).SetUpperScaleFactors(refLine, resolution, refValue);
                        break;
                    }
                case GraphTypeEnum.LinMagPhase:
                    {
                        ((ScaleFactor)scaleFactors[GraphTypeEnum.LinMag]).SetUpperScaleFactors(refLine, resolution, refValue);
                        ((ScaleFactor)scaleFactors[GraphTypeEnum.Phase]).SetUpperScaleFactors(lowerRefLine, lowerResolution, lowerRefValue);
                        break;
                    }
                case GraphTypeEnum.Real:
                    {
                        ((ScaleFactor)scaleFactors[GraphTypeEnum.RealImaginary]).SetUpperScaleFactors(refLine, resolution, refValue);
                        break;
                    }
                case GraphTypeEnum.Imaginary:
                    {
                        ((ScaleFactor)scaleFactors[GraphTypeEnum.RealImaginary]).SetLowerScaleFactors(refLine, resolution, refValue);
                        break;
                    }
                case GraphTypeEnum.RealImaginary:
                    {
                        ((ScaleFactor)scaleFactors[GraphTypeEnum.Real]).SetUpperScaleFactors(refLine, resolution, refValue);
                        ((ScaleFactor)scaleFactors[GraphTypeEnum.Imaginary]).SetUpperScaleFactors(lowerRefLine, lowerResolution, lowerRefValue);
                        break;
                    }
            }
        }


  		/// <summary>
  		/// Setting the current value does nothing. The field and group are stored before
  		/// AssignActiveGraphTypeLocal because the setters it calls index by TraceGraphType and need
  		/// the group to decide whether to replay the lower values.
  		/// </summary>
  		public GraphTypeEnum TraceGraphType
		{
			get
			{
				return this.traceGraphType;
			}
			set
			{
				if (value != this.traceGraphType)
				{
					this.traceGraphType = value;
                    this.activeGraphGroup = HelperFunctions.GetGraphTypeGroup(this.traceGraphType);
					this.AssignActiveGraphTypeLocal(value);
				}
			}
		}

        internal Validator<float> PhaseOffsetValidator
        {
            get
            {
                return phaseOffsetValidator;
            }

            set
            {
                phaseOffsetValidator = value;
            }
        }

        #region Private member fields

        /// <summary>
        /// Initial cache values; the public constructor overrides both reference lines to 5.
        /// </summary>
        private float resolution = 10;
        private int refLine = 4;
        private float lowerResolution = 10;
        private int lowerRefLine = 4;

        #endregion

        /// <summary>
        /// Selects the extra resolution refresh in SetToDefault.
        /// </summary>
        private NIVNAModel m_NIVNAModel=NIVNAModel.PSAN;
        /// <summary>
        /// Does not create the factor dictionary, so ScaleFactors must be assigned before any
        /// scaling member is used.
        /// </summary>
        public Scaling(IIParentTrace parent,NIVNAModel enumNIVNAModel)
        {
            this.refLine = 5;
            this.resolution = 10;
            this.refValue = 0;
            this.lowerRefLine = 5;
            this.lowerResolution = 10;
            this.lowerRefValue = 0;
            this.parentTrace = parent;
            this.phaseUnWrappingMode = false;
            this.m_NIVNAModel=enumNIVNAModel;
        }

        /// <summary>
        /// Restores only the factors and phase offset, and the field initializers still supply the
        /// cached defaults. An older stream without the unwrapping key leaves the mode false,
        /// because the failed lookup is swallowed. ParentTrace, ActionClass and the validator stay
        /// null until assigned.
        /// </summary>
        private Scaling(SerializationInfo info, StreamingContext context)
        {
            try
            {
                scaleFactors = (IDictionary<GraphTypeEnum, IScaleFactor>) info.GetValue("ScaleFactors", typeof(IDictionary<GraphTypeEnum, IScaleFactor>));
                phaseOffset = info.GetSingle("PhaseOffset");
                try
                {
                    this.phaseUnWrappingMode = info.GetBoolean("PhaseWrappingMode");
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {
                // Any other failure is logged and rethrown, so deserialization of this object
                // fails.
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of Scaling.", e);
                throw e;
            }
        }

        /// <summary>
        /// The key names must match those read by the deserialization constructor.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("ScaleFactors", scaleFactors);
                info.AddValue("PhaseOffset", this.phaseOffset);
                try
                {
                    info.AddValue("PhaseWrappingMode", this.phaseUnWrappingMode);
                }
                catch (Exception) { }
            }
            catch (Exception exception)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of Scaling.", exception);
                throw exception;
            }
        }

        /// <summary>
        /// The clone must really be a Scaling, or the cast throws. Phase offset and each in-range
        /// factor are copied, and then the active type is replayed to refresh the caches and fire
        /// the events. The unwrapping mode is copied last, raising no event and triggering no
        /// parent action.
        /// </summary>
        internal void InitializeFromClone(IScaling clone)
        {
            this.phaseOffset = clone.PhaseOffset;
            Scaling temp = (Scaling)clone;
            for (GraphTypeEnum i = GraphTypeEnum.LogMag; i < GraphTypeEnum.ChannelTable; ++i)
                ((ScaleFactor)this.scaleFactors[i]).InitializeFromClone(temp.scaleFactors[i]);
			AssignActiveGraphTypeLocal(this.traceGraphType);
            this.phaseUnWrappingMode = clone.PhaseUnWrappingMode;
        }
        
        /// <summary>
        /// Resets every factor, applies per-type overrides, reloads the caches directly from the
        /// active factor without the setters, then raises every event and clears unwrapping. Any
        /// exception is logged and swallowed, so a failure can leave a partial reset.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                this.refLine = 5;
                this.resolution = 10;
                this.refValue = 0;
                this.lowerRefLine = 5;
                this.lowerResolution = 45;
                this.lowerRefValue = 0;

                for (GraphTypeEnum i = GraphTypeEnum.LogMag; i < GraphTypeEnum.ChannelTable; ++i)
                    ((ScaleFactor)scaleFactors[i]).SetToDefault();

                // Real and imaginary displays default to a resolution of 1 on both axes instead of
                // the factor default.
                scaleFactors[GraphTypeEnum.Real].Resolution = 1;
                scaleFactors[GraphTypeEnum.Real].LowerResolution = 1;
                scaleFactors[GraphTypeEnum.Imaginary].Resolution = 1;
                scaleFactors[GraphTypeEnum.Imaginary].LowerResolution = 1;
                scaleFactors[GraphTypeEnum.RealImaginary].Resolution = 1;
                scaleFactors[GraphTypeEnum.RealImaginary].LowerResolution = 1;

                // Phase axes default to 45 per division, including the phase half of both
                // magnitude-phase types.
                scaleFactors[GraphTypeEnum.Phase].Resolution = 45;
                scaleFactors[GraphTypeEnum.Phase].LowerResolution = 45;
                scaleFactors[GraphTypeEnum.LogMagPhase].LowerResolution = 45;
                scaleFactors[GraphTypeEnum.LinMagPhase].LowerResolution = 45;

                // A reference value of 5 with resolution 1 matches the 5-to-1 ratio that
                // HandleResolutionChange and HandleReferenceValueChange enforce for linear polar
                // displays.
                scaleFactors[GraphTypeEnum.LinearPolarPhase].ReferenceValue = 5;
                scaleFactors[GraphTypeEnum.LinearPolarMag].ReferenceValue = 5;
                scaleFactors[GraphTypeEnum.LinearPolarMag].Resolution =1;

                scaleFactors[GraphTypeEnum.GroupDelay].Resolution = 0.000001f;
                scaleFactors[GraphTypeEnum.GroupDelay].LowerResolution = 0.000001f;

                // The caches are read back from the active factor so that the events below carry
                // the values that were actually stored.
                this.refLine = scaleFactors[traceGraphType].ReferenceLine;
                this.resolution = scaleFactors[traceGraphType].Resolution;
                this.refValue = scaleFactors[traceGraphType].ReferenceValue;
                if (activeGraphGroup != GraphTypeGroup.None)
                {
                    this.lowerRefLine = scaleFactors[traceGraphType].LowerReferenceLine;
                    this.lowerResolution = scaleFactors[traceGraphType].LowerResolution;
                    this.lowerRefValue = scaleFactors[traceGraphType].LowerReferenceValue;
                }

                //Dummy assignment needed beacuse otherwise GUI Qury for Scale from ChanState will return IVRM
                if (m_NIVNAModel == NIVNAModel.PICOVNAQ2 || m_NIVNAModel == NIVNAModel.PICOVNAQ1)
                {
                    this.resolution = this.scaleFactors[ParentTrace.GraphType].Resolution;
                }
                // Listeners receive the cached values read back from the active type's factor.
                if (reflineChanged != null)
                    reflineChanged(this, new ThreeParamEventArgs<int>(refLine, ActionClass.ChannelNumber, ActionClass.AppName));
                if (lowerReflineChanged != null)
                    lowerReflineChanged(this, new ThreeParamEventArgs<int>(lowerRefLine, ActionClass.ChannelNumber, ActionClass.AppName));
                if (lowerRefValueChanged != null)
                    lowerRefValueChanged(this, new ThreeParamEventArgs<float>(lowerRefValue, ActionClass.ChannelNumber, ActionClass.AppName));
                if (refValueChanged != null)
                    refValueChanged(this, new ThreeParamEventArgs<float>(refValue, ActionClass.ChannelNumber, ActionClass.AppName));
                if (lowerResValueChanged != null)
                    lowerResValueChanged(this, new ThreeParamEventArgs<float>(lowerResolution, ActionClass.ChannelNumber, ActionClass.AppName));
                if (ResValueChanged != null)
                    ResValueChanged(this, new ThreeParamEventArgs<float>(resolution, ActionClass.ChannelNumber, ActionClass.AppName));

                // Cleared without the parent action that the PhaseUnWrappingMode setter would
                // trigger.
                phaseUnWrappingMode = false;
                if (phaseUnWrappingModeChanged != null)
                    phaseUnWrappingModeChanged(this, new ThreeParamEventArgs<bool>(phaseUnWrappingMode, ActionClass.ChannelNumber, ActionClass.AppName));

            }
            catch (Exception exception)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault() of Scale.cs.", exception);
            }
        }
         

        internal IIActionClass ActionClass
        {
            get
            {
                return this.actionClass;
            }
            set
            {
                this.actionClass = value;
            }
        }
        #region IScaling Members

        private bool IsLinearPolar(GraphTypeEnum type)
        {
            bool retVal = false;
            if (type == GraphTypeEnum.LinearPolarPhase || type == GraphTypeEnum.LinearPolarMag)
                retVal = true;
            return retVal;
        }

        /// <summary>
        /// For linear polar displays the reference value is held at five times the resolution; for
        /// example, a resolution of 0.2 gives 1.0. Factor and cache are written directly rather
        /// than through ReferenceValue, which would otherwise call back into
        /// HandleReferenceValueChange.
        /// </summary>
        private void HandleResolutionChange(float val)
        {
            if (IsLinearPolar(traceGraphType))
            {
                float newrefValue = val * 5;
                this.refValue = scaleFactors[traceGraphType].ReferenceValue = newrefValue;
                if (refValueChanged != null)
				    refValueChanged(this, new ThreeParamEventArgs<float>(newrefValue, ActionClass.ChannelNumber, ActionClass.AppName));
            }
        }

        /// <summary>
        /// Inverse of HandleResolutionChange: a reference value of 2 gives a resolution of 0.4,
        /// written directly to avoid calling the Resolution setter.
        /// </summary>
        private void HandleReferenceValueChange(float val)
        {
            if (IsLinearPolar(traceGraphType))
            {
                float newres = val / 5;
                this.resolution = scaleFactors[traceGraphType].Resolution = newres;
                if (ResValueChanged != null)
                    ResValueChanged(this, new ThreeParamEventArgs<float>(newres, ActionClass.ChannelNumber, ActionClass.AppName));
            }
        }

        /// <summary>
        /// The getter reads the factor rather than the cache.
        /// </summary>
        public float Resolution
        {
            get
            {
                return scaleFactors[TraceGraphType].Resolution;
            }
            set
            {
                // If the factor rejects the value, the finally block still runs, so listeners get
                // the value the factor kept and the exception then propagates.
                try
                {
                    this.scaleFactors[TraceGraphType].Resolution = value;
                }
                catch (VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    // Cache first, then the linear polar coupling, then mirroring, then the event;
                    // mirroring reads the cache, so this order matters.
                    this.resolution = this.scaleFactors[TraceGraphType].Resolution;
                    HandleResolutionChange(resolution);
                    SetUpperLowerIfNeeded();
                    if (ResValueChanged != null)
                        ResValueChanged(this, new ThreeParamEventArgs<float>(resolution, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Same flow as Resolution without the linear polar coupling.
        /// </summary>
        public float LowerResolution
        {
            get
            {
                return scaleFactors[TraceGraphType].LowerResolution;
            }
            set
            {
                try
                {
                    this.scaleFactors[TraceGraphType].LowerResolution = value;
                }
                catch (VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    this.lowerResolution = this.scaleFactors[TraceGraphType].LowerResolution;
                    SetUpperLowerIfNeeded();
                    if (lowerResValueChanged != null)
                        lowerResValueChanged(this, new ThreeParamEventArgs<float>(lowerResolution, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Same flow as Resolution, but the coupling goes from reference value to resolution.
        /// </summary>
        public float ReferenceValue
        {
            get
            {
                return scaleFactors[TraceGraphType].ReferenceValue;
            }
            set
            {
                try
                {
                    this.scaleFactors[TraceGraphType].ReferenceValue = value;
                }
                catch (VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    this.refValue = this.scaleFactors[TraceGraphType].ReferenceValue;
                    HandleReferenceValueChange(refValue);
                    SetUpperLowerIfNeeded();
                    if (refValueChanged != null)
                        refValueChanged(this, new ThreeParamEventArgs<float>(refValue, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Same flow as LowerResolution, for the lower reference value.
        /// </summary>
        public float LowerReferenceValue
        {
            get
            {
                return scaleFactors[TraceGraphType].LowerReferenceValue;
            }
            set
            {
                try
                {
                    this.scaleFactors[TraceGraphType].LowerReferenceValue = value;
                }
                catch (VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    this.lowerRefValue = this.scaleFactors[TraceGraphType].LowerReferenceValue;
                    SetUpperLowerIfNeeded();
                    if (lowerRefValueChanged != null)
                        lowerRefValueChanged(this, new ThreeParamEventArgs<float>(lowerRefValue, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Kept only in this object; the validator takes the candidate value and leaves the value
        /// to keep in oldVal.
        /// </summary>
        public float PhaseOffset
        {
            get
            {
                return this.phaseOffset;
            }
            set
            {
                float oldVal = this.phaseOffset;
                try
                {
                    phaseOffsetValidator.Validate(value, ref oldVal);
                }
                catch (VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    // Whether or not the validator threw, the offset takes what oldVal holds and
                    // the event fires with it.
                    if (phaseOffset != oldVal)
                        phaseOffset = oldVal;
                    if (phaseOffsetChanged != null)
                        phaseOffsetChanged(this, new ThreeParamEventArgs<float>(phaseOffset, ActionClass.ChannelNumber, ActionClass.AppName));
                    // The parent's phase action runs only while unwrapping is off.
                    if (!this.phaseUnWrappingMode) ParentTrace.PerformNeededActionForPhaseOffsetChange();
                }
            }
        }

        /// <summary>
        /// Same flow as the other setters; listeners get the line the factor kept even after a
        /// rejected value.
        /// </summary>
        public int ReferenceLine
        {
            get
            {
                return scaleFactors[TraceGraphType].ReferenceLine;
            }
            set
            {
                try
                {
                    this.scaleFactors[TraceGraphType].ReferenceLine = value;  // This API throws VNaArgumentValidation Exception
                }
                catch (VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    this.refLine = this.scaleFactors[TraceGraphType].ReferenceLine;
                    SetUpperLowerIfNeeded();
                    if (reflineChanged != null)
                        reflineChanged(this, new ThreeParamEventArgs<int>(refLine, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Reads the field directly, with the same effect as TraceGraphType, and otherwise follows
        /// ReferenceLine's flow for the lower axis.
        /// </summary>
        public int LowerReferenceLine
        {
            get
            {
                return scaleFactors[traceGraphType].LowerReferenceLine;
            }
            set
            {
                try {
                    this.scaleFactors[traceGraphType].LowerReferenceLine= value;
                }
                catch (VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    this.lowerRefLine = this.scaleFactors[traceGraphType].LowerReferenceLine;
                    SetUpperLowerIfNeeded();
                    if (lowerReflineChanged != null)
                        lowerReflineChanged(this, new ThreeParamEventArgs<int>(lowerRefLine, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// The parent trace must be a Trace for the cast to succeed.
        /// </summary>
        public void Autoscale()
        {
            ((Trace)ParentTrace).Autoscale();
        }

        /// <summary>
        /// Replacing the dictionary neither refreshes the caches nor disposes the old factors.
        /// </summary>
        public IDictionary<GraphTypeEnum, IScaleFactor> ScaleFactors
        {
            get
            {
                return scaleFactors;
            }
            set
            {
                this.scaleFactors = value;
            }
        }

        /// <summary>
        /// Unlike PhaseOffset, this setter always triggers the parent's phase action, whatever the
        /// new mode is.
        /// </summary>
        public bool PhaseUnWrappingMode
        {
            get
            {
                return this.phaseUnWrappingMode;
            }
            set
            {
                try
                {
                    this.phaseUnWrappingMode = value;
                }
                catch (VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    if (phaseUnWrappingModeChanged != null)
                        phaseUnWrappingModeChanged(this, new ThreeParamEventArgs<bool>(phaseUnWrappingMode, ActionClass.ChannelNumber, ActionClass.AppName));

                    ParentTrace.PerformNeededActionForPhaseOffsetChange();
                }
            }
        }

        #endregion
    }
}
