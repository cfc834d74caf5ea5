/*
 * Keeps one trace's time-domain settings (mode, gate and range setups, trip definition, zoom,
 * display unit) and turns them into work for the calibration module. Setters check mode changes
 * against the sweep state, and they derive impulse width from span and alias-free range from step
 * size. Three pending flags (PerformTDInit, CreateGate, PerformTD) are raised by setters, by
 * range-change events and by each end of sweep, and PerformProcessing consumes them in a fixed
 * order. Settings persist through ISerializable or are copied from another instance. Most setters
 * raise a change event carrying the new value, channel number and application name.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using System.Runtime.Serialization;
using ObneTec.PostProcessing;
using ObneTec.VNAException;
using Rendalor.Calibration;

using CenterSpace.NMath.Core;

namespace VallaLio.Impl.PostProcessing
{
    /// <summary>
    /// Custom serialization stores only gate, range, display unit, mode, trip definition, zoom
    /// mode, zoom impulses and the apply flag; impulse width, alias-free range, the parent trace,
    /// the pending flags and gate data are not saved.
    /// </summary>
    [Serializable()]
    internal class TimeDomain : PostProcessingControlBase, ITimeDomain, IITimeDomain, ISerializable
    {
        #region PrivateMembers

        /// <summary>
        /// Assigning through GateSetup hooks this gate's range-change event, but the
        /// deserialization constructor writes this field directly, so no hook is made there.
        /// </summary>
        ITimeDomainGate gateSetup;
        /// <summary>
        /// Same rule as gateSetup: only assignment through RangeSetup hooks the range-change event.
        /// </summary>
        ITimeDomainRange rangeSetup;
        /// <summary>
        /// Current transform mode; Off means no transform, and changes made through DomainType are
        /// validated first.
        /// </summary>
        MTEnum.TDModeEnum domainType;
        /// <summary>
        /// Backing value of IsApply, stored under the key "IsApply"; while it is false, PerformTD
        /// can never become true.
        /// </summary>
        bool timeDomainApply;
        MTEnum.TraceEnum traceId;
        MTEnum.TDDisplayUnitEnum displayUnitType = MTEnum.TDDisplayUnitEnum.Mark;
        bool timeZoomMode;
        int timeZoomImpulses;
        /// <summary>
        /// Mode the user selected; actualTripDefinition below is copied from it just before each
        /// calibration-module call, so it reflects the last processing pass.
        /// </summary>
        MTEnum.TDTripDefinitionEnum tripDefinition = MTEnum.TDTripDefinitionEnum.Infinite;
        /// <summary>
        /// Derived by CalculateImpulseWidth from the span, the domain mode and the window shape; it
        /// is zero outside Lowpass and Bandpass.
        /// </summary>
        double impulseWidth;
        /// <summary>
        /// Derived by CalculateAliasFreeRange from the sweep step size; the notch gate check
        /// compares the gate size against it.
        /// </summary>
        double aliasFreeRange;
        MTEnum.TDTripDefinitionEnum actualTripDefinition = MTEnum.TDTripDefinitionEnum.Infinite;
        /// <summary>
        /// Source of the trace number, buffers, markers, limits, graph type and impedance.
        /// </summary>
        private IIParentTrace parentTrace;
        private MTEnum.TDResponseEnum responseSentToModule;
        /// <summary>
        /// Pending request to run the transform; each end of sweep sets it, and PerformProcessing
        /// clears it after the transform.
        /// </summary>
        private bool performTD;
        /// <summary>
        /// Pending request to build the gate; CreateGateFunction sets it only for Band or BandStop
        /// gates while time domain is applied.
        /// </summary>
        private bool createGate;
        /// <summary>
        /// Pending request for CreateTdInit; CalculateImpulseWidth, InitTDFunction and
        /// SetPerformTDInitTrue set it.
        /// </summary>
        private bool performTDInit = false;
        /// <summary>
        /// Last line type LineTypeChanged saw; it starts at Coax, so the first switch to microstrip
        /// or waveguide counts as a change.
        /// </summary>
        MTEnum.LineType tempLineType = MTEnum.LineType.Coax;
        /// <summary>
        /// Gate data the calibration module returns through out parameters; it stays null until the
        /// first gate or lowpass/bandpass transform, and HasGateShown depends on whether it is
        /// null.
        /// </summary>
        private List<FloatComplex> rawGateData;

        #endregion

        #region EventDeclarations

        /// <summary>
        /// Each event below carries the new value plus channel number and application name, except
        /// in InitializeFromClone when no ActionClass exists.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<MTEnum.TDModeEnum>> DomainTypeChangedEvent;
        public event EventHandler<ThreeParamEventArgs<MTEnum.TDDisplayUnitEnum>> DisplayUnitTypeChangedEvent;
        public event EventHandler<ThreeParamEventArgs<bool>> TimeDomainIsOnChangedEvent;
        public event EventHandler<ThreeParamEventArgs<double>> AliasFreeRangeChangedEvent;
        public event EventHandler<ThreeParamEventArgs<double>> ImpulseWidthChangedEvent;
        public event EventHandler<ThreeParamEventArgs<bool>> TimeZoomModeChangedEvent;
        public event EventHandler<ThreeParamEventArgs<int>> TimeZoomImpulsesChangedEvent;
        public event EventHandler<ThreeParamEventArgs<MTEnum.TDTripDefinitionEnum>> TripDefinitionChangedEvent;
        public event EventHandler<ThreeParamEventArgs<bool>> CheckForIsTimeAxisChangedEvent;
        public event EventHandler<ThreeParamEventArgs<bool>> HasGateShownChangedEvent;
        #endregion

        /// <summary>
        /// The base gets the parent's action class, and the trace number is taken once at
        /// construction.
        /// </summary>
        public TimeDomain(IIParentTrace parent)
            : base(parent.ActionClass)
        {
            parentTrace = parent;
            traceId = parent.TraceNum;
            // Marks this processing step as working on a single trace rather than a whole channel.
            IsATraceProcessing = true;
        }

        #region SerializeTimeDomain

        /// <summary>
        /// parentTrace and traceId keep their defaults here and must be supplied later through
        /// ParentTrace and TraceId; gate and range are assigned to fields, so their range-change
        /// events are not hooked.
        /// </summary>
        private TimeDomain(SerializationInfo info, StreamingContext context)
        {
            try
            {

                // Key names must match the ones written in GetObjectData.
                gateSetup = (ITimeDomainGate)info.GetValue("GateSetup", typeof(ITimeDomainGate));
                rangeSetup = (ITimeDomainRange)info.GetValue("RangeSetup", typeof(ITimeDomainRange));
                displayUnitType = (MTEnum.TDDisplayUnitEnum)info.GetValue("DisplayUnitType", typeof(MTEnum.TDDisplayUnitEnum));
                domainType = (MTEnum.TDModeEnum)info.GetValue("DomainType", typeof(MTEnum.TDModeEnum));
                tripDefinition = (MTEnum.TDTripDefinitionEnum)info.GetValue("TripDefinition", typeof(MTEnum.TDTripDefinitionEnum));
                timeZoomMode = info.GetBoolean("TimeZoomMode");
                timeZoomImpulses = info.GetInt32("TimeZoomImpulses");
                timeDomainApply = info.GetBoolean("IsApply");
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown, so deserialization of the object fails.
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of TimeDomain.", ex);
                throw (ex);
            }
        }

        /// <summary>
        /// Writes the same eight keys that the deserialization constructor reads.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("GateSetup", gateSetup);
                info.AddValue("RangeSetup", rangeSetup);
                info.AddValue("DisplayUnitType", displayUnitType);
                info.AddValue("DomainType", domainType);
                info.AddValue("TripDefinition", tripDefinition);
                info.AddValue("TimeZoomMode", timeZoomMode);
                info.AddValue("TimeZoomImpulses", timeZoomImpulses);
                info.AddValue("IsApply", timeDomainApply);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of TimeDomain.", ex);
                throw (ex);
            }
        }

        #endregion

        #region InitializeFromClone
        /// <summary>
        /// Sets the apply field directly instead of going through IsApply, so no events fire and an
        /// Off mode is not coerced to Frequency; PerformTD is cleared first so no stale transform
        /// request survives.
        /// </summary>
        internal void SetTimeDomainApplyFromClone(bool value)
        {
            this.PerformTD = false;
            timeDomainApply = value;
            if (value)
            {
                // Impulse width is recomputed for the copied mode, which also sets PerformTDInit.
                this.CalculateImpulseWidth();
                this.InitTDFunction();
                // Each end of sweep will then set PerformTD while time domain stays applied.
                this.ProcessingParams.EndSweepEvent +=
                    new EventHandler(ProcessingParams_EndSweepEvent);
                // With Standard hold, the displayed data is copied into memory and a processing
                // pass is queued over it.
                if (SysCtrl.ChannelCollection[this.ChanNum].Hold.Function == MTEnum.HoldFunctionEnum.Standard)
                {
                    parentTrace.TraceBuffers.CopyFromTo(MTEnum.TraceDataBuffEnum.Displayed, MTEnum.TraceDataBuffEnum.Memory);
                    this.AddToProcessQueue(false);
                }
            }
        }

        /// <summary>
        /// The clone's mode is kept only if time domain is allowed here (not power sweep, segment
        /// sweep or CW); otherwise the mode becomes Off.
        /// </summary>
        internal void InitializeFromClone(ITimeDomain clone)
        {
            try
            {
                timeZoomImpulses = clone.TimeZoomImpulses;
                timeZoomMode = clone.TimeZoomMode;
                tripDefinition = clone.TripDefinition;
                if (clone.DomainType != MTEnum.TDModeEnum.Off)
                {
                    if (!this.IsTimeDomainAllowed())
                    {
                        domainType = MTEnum.TDModeEnum.Off;
                    }
                    else
                    {
                        domainType = clone.DomainType;
                    }
                }
                else
                {
                    domainType = clone.DomainType;
                }

                displayUnitType = clone.DisplayUnitType;
                ((TimeDomainRange)this.RangeSetup).InitializeFromClone(clone.RangeSetup);
                ((TimeDomainGate)this.GateSetup).InitializeFromClone(clone.GateSetup);

                // Example: the clone has Lowpass with IsApply true, but CW is on here; the mode
                // becomes Off, so apply is forced false rather than copied.
                if ((domainType == MTEnum.TDModeEnum.Off) && (clone.IsApply == true))
                {
                    this.SetTimeDomainApplyFromClone(false);
                }
                else
                {
                    this.SetTimeDomainApplyFromClone(clone.IsApply);
                }

                
                // This is the only change event InitializeFromClone raises; without an ActionClass
                // the arguments omit channel and application.
                if (DomainTypeChangedEvent != null)
                {
                    if (this.ActionClass != null)
                    {
                        DomainTypeChangedEvent(this, new ThreeParamEventArgs<MTEnum.TDModeEnum>(domainType, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }
                    else
                    {
                        DomainTypeChangedEvent(this, new ThreeParamEventArgs<MTEnum.TDModeEnum>(domainType));
                    }
                }

            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in call to InitializeFromClone of timeDomain.", ex);
                throw (ex);
            }
        }
        #endregion

        /// <summary>
        /// Every value goes through its public setter, so each side effect and event runs;
        /// TripDefinition triggers InitTDFunction, and setting DomainType to Off before IsApply
        /// lets the mode setter recompute while apply is still on.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                ((TimeDomainRange)this.RangeSetup).SetToDefault();
                ((TimeDomainGate)this.GateSetup).SetToDefault();
                this.TimeZoomImpulses = 0;
                this.TimeZoomMode = false;
                this.TripDefinition = MTEnum.TDTripDefinitionEnum.Infinite;
                this.DomainType = MTEnum.TDModeEnum.Off;
                this.DisplayUnitType = MTEnum.TDDisplayUnitEnum.Mark;
                this.IsApply = false;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in call to InitializeFromClone of timeDomain.", ex);
                throw (ex);
            }

        }
        /// <summary>
        /// The synchronized setter locks this instance, the same monitor CreateGateFunction takes
        /// with lock(this).
        /// </summary>
        private bool PerformTDInit
        {
            get 
            {
                return performTDInit;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                performTDInit = value;
            }
        }

        private bool CreateGate
        {
            get 
            {
                return createGate;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                createGate = value;
            }
        }

        /// <summary>
        /// True while either a gate build or a time-domain init is still waiting for
        /// PerformProcessing.
        /// </summary>
        internal bool CreateGateOrTDInit()
        {
            bool returnValue = false;
            if (CreateGate || PerformTDInit)
            {
                returnValue = true;
            }
            return returnValue;
        }

        public bool IsHarmonicSweep
        {
            get
            {
                return this.ChannelComponents.FrequencySweep.IsHarmonicSweep;
            }
        }

        /// <summary>
        /// Setting true is ignored unless IsApply is true; for example, an end-of-sweep event after
        /// apply is turned off leaves it false.
        /// </summary>
        public bool PerformTD
        {
            get
            {
                return performTD;
            }
            set
            {
                if (IsApply == true)
                {
                    performTD = value;
                }
                else
                {
                    performTD = false;
                }
            }
        }

        private MTEnum.TDResponseEnum ResponseSentToModule
        {
            get 
            { 
                return responseSentToModule; 
            }
            set 
            { 
                responseSentToModule = value; 
            }
        }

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

        /// <summary>
        /// Snapshot of TripDefinition taken before calibration calls; CalculateAliasFreeRange reads
        /// this snapshot, not the live setting.
        /// </summary>
        public MTEnum.TDTripDefinitionEnum ActualTripDefinition
        {
            get
            {
                return actualTripDefinition;
            }
            set
            {
                actualTripDefinition = value;
            }
        }

        public MTEnum.TraceEnum TraceId
        {
            get
            {
                return traceId;
            }
            set
            {
                traceId = value;
            }
        }

        private void SetActualTripDefinition()
        {
            ActualTripDefinition = TripDefinition;
        }

        /// <summary>
        /// Markers and limits are told of the unit change before the event fires, and the event
        /// fires even when the value is unchanged.
        /// </summary>
        public MTEnum.TDDisplayUnitEnum DisplayUnitType
        {
            get
            {
                return displayUnitType;
            }
            set
            {
                displayUnitType = value;
                ((MarkerCollection)this.ParentTrace.MarkerCollection).InformMarkerModeChange();
                ((LimitController)this.ParentTrace.LimitController).InformLimitModeChange();
                if (DisplayUnitTypeChangedEvent != null)
                {
                    DisplayUnitTypeChangedEvent(this, new ThreeParamEventArgs<MTEnum.TDDisplayUnitEnum>(displayUnitType, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Validation runs in a fixed order: time domain allowed at all, group delay switched to
        /// LogMag, lowpass needs a harmonic sweep, lowpass is refused on microstrip or waveguide.
        /// Any throw leaves domainType unchanged, and the finally block still raises the event with
        /// the current value.
        /// </summary>
        public MTEnum.TDModeEnum DomainType
        {
            get
            {
                return domainType;
            }
            set
            {
                try
                {
                    ExceptionEnum mtException = ExceptionEnum.TimeDomainNotAllowed;

                    // An unchanged value skips all work, but the finally block still raises
                    // DomainTypeChangedEvent.
                    if (domainType != value)
                    {
                        //check whether time domain is allowed
                        if ((value != MTEnum.TDModeEnum.Off) && (IsTimeDomainAllowed() == false))
                        {
                            //domain type invalid - must be off because time domain not allowed
                            string errorMessage = "Time domain not allowed in cw mode.";
                            // The CW message is the fallback; power sweep and then group delay
                            // replace it when they apply.
                            mtException = ExceptionEnum.CwInvalidTD;
                            if (ChannelComponents.ApplicationConfiguration.IsPowerSweepMode == true)
                            {
                                errorMessage = "Time domain not allowed in power sweep mode.";
                                mtException = ExceptionEnum.InvalidTDPowerSweep;
                            }
                            else if (ParentTrace.GraphType == MTEnum.GraphTypeEnum.GD)
                            {
                                // tell user we can not do group delay with TD
                                errorMessage = "Time domain not allowed with group delay.";
                                mtException = ExceptionEnum.InvalidTDGD;
                            }

                            throw new VNAArgumentException(mtException, errorMessage, "Not Allowed");
                        }
                        // Group delay graph is not allowed with TD, switch to log magnitude.
                        //---------------------------------------------------
                        if (ParentTrace.GraphType == MTEnum.GraphTypeEnum.GD)
                        {
                            // Reached only once time domain is allowed; the graph switch happens
                            // before the lowpass checks below.
                            ParentTrace.GraphType = MTEnum.GraphTypeEnum.LogMag;
                            ChannelComponents.InformClientOfDisplayMessage("Group Delay not allowed with TD. Switching to logMag.", MTEnum.DisplayInfoType.Error);
                        }
                        //---------------------------------------------------

                        //check whether harmonic sweep is on. If not low pass must be removed.
                        if (value == MTEnum.TDModeEnum.Lowpass && CheckIfLowPassAllowed() == false)
                        {
                            mtException = ExceptionEnum.HarmonicSweepNeededForLowpass;
                            throw new VNAArgumentException(mtException, "Harmonic Sweep Needed for LowPass", "Not Allowed");
                        }
                        //check whether lowpass is allowed with linetype.
                        if (value == MTEnum.TDModeEnum.Lowpass && CheckIfLowPassAllowWithLinetype() == false)
                        {
                            mtException = ExceptionEnum.LowPassNotAvailableWithLineType;
                            throw new VNAArgumentException(mtException, "LowPass not available with Waveguide or Microstrip lineType.", "Not Allowed");
                        }


                        //---------------------------------------------------
                        //the regular logic starts here
                        domainType = value;
                        //do appropriate functionality
                        //---------------------------------------------------
                        //get impulse width
                        this.CalculateImpulseWidth();
                        //---------------------------------------------------

                        //---------------------------------------------------
                        if (value == MTEnum.TDModeEnum.Off)
                        {
                            // A Band gate exists only together with the time domain, so it is
                            // switched off with the mode.
                            if (GateSetup.Function == MTEnum.TDGateFunctionEnum.Band)
                            {
                                //turn the band gate off together with time domain.
                                GateSetup.Function = MTEnum.TDGateFunctionEnum.Off;
                            }
                            this.RecomputeTimeDomainData();
                            //have to turn time domain off last because recompute functions won't
                            //do anything if it is off
                            this.IsApply = false;
                        }
                        else
                        {
                            // IsApply goes true before InitTDFunction, which does nothing
                            // otherwise; because domainType is already non-Off, the nested IsApply
                            // setter does not force Frequency.
                            this.IsApply = true;
                            this.InitTDFunction();
                            // Frequency mode always uses the Band gate, whatever gate was chosen.
                            if (value == MTEnum.TDModeEnum.Frequency && GateSetup.Function != MTEnum.TDGateFunctionEnum.Band)
                            {
                                //frequency with time gate uses the band gate.
                                GateSetup.Function = MTEnum.TDGateFunctionEnum.Band;
                            }
                            // Processing is queued, and RecomputeTimeDomainData may copy displayed
                            // data to memory and queue again when hold is GetNextSweep.
                            this.AddToProcessQueue(false);
                            RecomputeTimeDomainData();
                        } 
                    }
                }
                catch (VNAArgumentException)
                {
                    throw;
                }
                finally
                {
                    // Runs on success, on no change and after a rejected value; it relies on
                    // ActionClass being non-null.
                    if (DomainTypeChangedEvent != null)
                    {
                        DomainTypeChangedEvent(this, new ThreeParamEventArgs<MTEnum.TDModeEnum>(domainType, ActionClass.ChannelNumber, ActionClass.AppName));
                    }
                }
            }
        }

        /// <summary>
        /// Bandpass sends Reflection for a phase impulse and Impedance otherwise; Lowpass sends the
        /// range's response; other modes keep the previous value.
        /// </summary>
        private void SetProperResponseSentToCalModule()
        {
            if (DomainType == MTEnum.TDModeEnum.Bandpass)
            {
                if (this.RangeSetup.IsPhaseImpulse == true)
                {
                    this.ResponseSentToModule = MTEnum.TDResponseEnum.Reflection;
                }
                else
                {
                    this.ResponseSentToModule = MTEnum.TDResponseEnum.Impedance;
                }
            }
            else if (DomainType == MTEnum.TDModeEnum.Lowpass)
            {
                ResponseSentToModule = RangeSetup.Response;
            }
        }
        
        /// <summary>
        /// Picks the PerformTd overload that also returns gate data.
        /// </summary>
        private bool IsTimeLowPassOrBandpass()
        {
            bool returnValue = false;
            switch (domainType)
            {
                case MTEnum.TDModeEnum.Lowpass:
                case MTEnum.TDModeEnum.Bandpass:
                    returnValue = true;
                    break;
                default:
                    returnValue = false;
                    break;
            }

            return returnValue;
        }

        private BaseCal BaseCalModule
        {
            get
            {
                return this.ChannelComponents.BaseCalModule;
            }
        }

        /// <summary>
        /// Pending work runs in order: time-domain init, gate build, transform, memory
        /// regeneration, then gate-shown notice. Each flag is cleared only after its call returns,
        /// so if a call throws, its flag stays set for the next pass; exceptions are logged and not
        /// rethrown.
        /// </summary>
        public override void PerformProcessing()
        {
            try
            {
                if (IsApply == true)
                {
                    // Remembers whether gate data was missing at entry, so the notice at the end
                    // fires only the first time data appears.
                    bool returnRawData = false;
                    if (rawGateData == null)
                    {
                        returnRawData = true;
                    }

                    //next if time domain is turned on we need to call
                    //createTimeData
                    if (PerformTDInit == true)
                    {
                        SetActualTripDefinition();
                        BaseCalModule.CreateTdInit(this, ActualTripDefinition, (int)this.TraceId);
                        PerformTDInit = false;
                        // With GetNextSweep hold and no transform pending, a transform is
                        // requested so it runs later in this same call.
                        if (PerformTD == false)
                        {
                            if (SysCtrl.ChannelCollection[this.ActionClass.ChannelNumber].Hold.Function == MTEnum.HoldFunctionEnum.GetNextSweep)
                            {
                                PerformTD = true;
                            }
                        }
                    }
                    //next if the gate function is not off we need to call createGate
                    if (CreateGate == true)
                    {
                        SetActualTripDefinition();
                        BaseCalModule.CreateTdGate(this, ActualTripDefinition, (int)this.TraceId);
                        // PerformTdGate replaces rawGateData through its out parameter.
                        BaseCalModule.PerformTdGate(this, ActualTripDefinition, (int)traceId, out rawGateData);
                        CreateGate = false;
                        ParentTrace.CalculateTDGate = true;
                    }

                    //lastly if PerformTd is true ( which is set by only entering in time domain or
                    //   if trace is Memorized ) we need to do the FFT
                    if (PerformTD == true)
                    {
                        SetActualTripDefinition();
                        if (IsTimeLowPassOrBandpass() == true)
                        {
                            // Gate-shown state is sampled before the transform, and the event
                            // fires only if the state changed.
                            bool lastGateShown = HasGateShown;
                            BaseCalModule.PerformTd(this, ActualTripDefinition, (int)traceId, out rawGateData);
                            if ((lastGateShown != HasGateShown) && (HasGateShownChangedEvent != null))
                            {
                                HasGateShownChangedEvent(this, new ThreeParamEventArgs<bool>(HasGateShown, ActionClass.ChannelNumber, ActionClass.AppName));
                            }
                        }
                        else
                        {
                            // Frequency mode uses the overload without an out parameter, so
                            // rawGateData keeps its previous value.
                            BaseCalModule.PerformTd(this, ActualTripDefinition, (int)TraceId);
                        }
                        PerformTD = false;
                    }
                    //Added for memorized functionality
                    if (ParentTrace.RegenerateMemoryTrace == true)
                    {
                        // The memory buffer is both input and output, so the memory trace is
                        // transformed in place.
                        BaseCalModule.PerformTd(this, ActualTripDefinition, (int)traceId, ParentTrace.MemoryInOutBuf, ParentTrace.MemoryInOutBuf);
                    }
                    // Example: rawGateData was null at entry and PerformTdGate filled it, so
                    // GateFunctionChanged announces the newly shown gate.
                    if (returnRawData == true)
                    {
                        if (rawGateData != null)
                        {
                            this.GateFunctionChanged(GateSetup.Function);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Problem in Performing time domain", ex);
            }
        }

        /// <summary>
        /// Each assignment hooks the new gate's range-change event, so gate range edits re-run
        /// InitTDFunction.
        /// </summary>
        public ITimeDomainGate GateSetup
        {
            get
            {
                return gateSetup;
            }
            set
            {
                gateSetup = value;
                if (value != null)
                {
                    gateSetup.RangeChangedEvent += new EventHandler<SweepRangeEventArgs<double>>(RangeChangedEvent);
                }
            }
        }
        /// <summary>
        /// Shared by gate and range setups; any range change re-arms init and, for Band or BandStop
        /// gates, a gate build.
        /// </summary>
        void RangeChangedEvent(object sender, SweepRangeEventArgs<double> e)
        {
            this.InitTDFunction();
        }

        public ITimeDomainRange RangeSetup
        {
            get
            {
                return rangeSetup;
            }
            set
            {
                rangeSetup = value;
                if (value != null)
                {
                    rangeSetup.RangeChangedEvent += new EventHandler<SweepRangeEventArgs<double>>(RangeChangedEvent);
                }
            }
        }

        /// <summary>
        /// True when time domain is applied and the mode is not Frequency, which in practice means
        /// Lowpass or Bandpass.
        /// </summary>
        public bool IsInTimeAxis
        {
           get
           {
                if ((timeDomainApply == false) ||
                   (domainType == MTEnum.TDModeEnum.Frequency))
                {
                    return false;
                }
                else
                {
                    return true;
                }

            }
        }

        /// <summary>
        /// Side effects run even when the value is unchanged: markers and limits are informed, the
        /// pending transform is cleared, the end-of-sweep handler is attached or removed, two
        /// events fire and gate-shown is re-announced.
        /// </summary>
        public bool IsApply
        {
            get
            {
                return timeDomainApply;
            }
            set
            {
                if (value != timeDomainApply)
                {
                    timeDomainApply = value;
                }
                ((MarkerCollection)this.ParentTrace.MarkerCollection).InformMarkerModeChange();
                ((LimitController)this.ParentTrace.LimitController).InformLimitModeChange();
                // Clears any pending transform; the next end of sweep requests a new one.
                PerformTD = false;
                if (value == true)
                {
                    //update domain type so it is not off.
                    if (DomainType == MTEnum.TDModeEnum.Off)
                    {
                        try
                        {
                            // Turning apply on with mode Off selects Frequency; the DomainType
                            // setter then calls this setter again with true, and that nested call
                            // sees a non-Off mode.
                            DomainType = MTEnum.TDModeEnum.Frequency;
                        }
                        catch (VNAArgumentException)
                        {
                            // If Frequency is refused (for example in CW), apply is reverted,
                            // markers and limits are re-informed, and the exception propagates
                            // before any event fires.
                            timeDomainApply = false;
                            ((MarkerCollection)this.ParentTrace.MarkerCollection).InformMarkerModeChange();
                            ((LimitController)this.ParentTrace.LimitController).InformLimitModeChange();
                            throw;
                        }
                    }
                    this.ProcessingParams.EndSweepEvent += new EventHandler(ProcessingParams_EndSweepEvent);
                }
                else
                {
                    // Removal works with a new delegate instance because delegates compare equal
                    // by target and method.
                    this.ProcessingParams.EndSweepEvent -= new EventHandler(ProcessingParams_EndSweepEvent);
                }
                if (TimeDomainIsOnChangedEvent != null)
                {
                    TimeDomainIsOnChangedEvent(this, new ThreeParamEventArgs<bool>(timeDomainApply, ActionClass.ChannelNumber, ActionClass.AppName));
                }
                if (this.CheckForIsTimeAxisChangedEvent != null)
                {
                    this.CheckForIsTimeAxisChangedEvent(this, new ThreeParamEventArgs<bool>(IsInTimeAxis, ActionClass.ChannelNumber, ActionClass.AppName));
                }

                // Requires a non-null GateSetup.
                this.GateFunctionChanged(GateSetup.Function);
            }

        }

        /// <summary>
        /// Runs at each sweep end while apply is on; the PerformTD setter drops the request if
        /// apply was turned off meanwhile.
        /// </summary>
        void ProcessingParams_EndSweepEvent(object sender, EventArgs e)
        {
            PerformTD = true;
        }

        public int TimeZoomImpulses
        {
            get
            {
                return timeZoomImpulses;
            }
            set
            {
                timeZoomImpulses = value;
                if (TimeZoomImpulsesChangedEvent != null)
                {
                    TimeZoomImpulsesChangedEvent(this, new ThreeParamEventArgs<int>(timeZoomImpulses, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }

        public bool TimeZoomMode
        {
            get
            {
                return timeZoomMode;
            }
            set
            {
                timeZoomMode = value;
                if (TimeZoomModeChangedEvent != null)
                {
                    TimeZoomModeChangedEvent(this, new ThreeParamEventArgs<bool>(timeZoomMode, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Only an active notch gate is checked. Example: gate from 0 to 5 ns is 5 ns; an infinite
        /// trip at 200 MHz steps gives 1/(2×200e6) = 2.5 ns, so the warning is shown and
        /// TD_GateTooBig is thrown.
        /// </summary>
        public void CheckAliasFreeRangeWithNotch()
        {
            if ((IsApply == true) && (GateSetup.Notch == true) &&
                (GateSetup.Function != MTEnum.TDGateFunctionEnum.Off) &&
                (DomainType != MTEnum.TDModeEnum.Off))
            {
                double gateSize = GateSetup.Stop - GateSetup.Start;
                if (gateSize > AliasFreeRange)
                {
                    ChannelComponents.InformClientOfDisplayMessage("Gate size exceeds alias free range and errors may result.  Increase the points or reduce the step size to adjust alias free range.", MTEnum.DisplayInfoType.Warning);
                    throw new VNAArgumentException(ExceptionEnum.TD_GateTooBig, "Gate size exceeds alias free range and errors may result.  Increase the points or reduce the step size to adjust alias free range.", "GateSizeTooLarge");
                }
            }
        }

        public double AliasFreeRange
        {
            get
            {
                return aliasFreeRange;
            }
            set
            {
                // The new range is stored before the check, so it stays even when the check
                // throws, and the event fires either way.
                aliasFreeRange = value;
                try
                {
                    CheckAliasFreeRangeWithNotch();
                }
                catch (VNAArgumentException)
                {
                    throw;
                }
                finally
                {
                    if (AliasFreeRangeChangedEvent != null)
                    {
                        AliasFreeRangeChangedEvent(this, new ThreeParamEventArgs<double>(aliasFreeRange, ActionClass.ChannelNumber, ActionClass.AppName));
                    }
                }
            }
        }

        public double ImpulseWidth
        {
            get
            {
                return impulseWidth;
            }
            set
            {
                impulseWidth = value;
                if (ImpulseWidthChangedEvent != null)
                {
                    ImpulseWidthChangedEvent(this, new ThreeParamEventArgs<double>(impulseWidth, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Setting the trip definition re-arms init and gate only while applied; alias-free range
        /// follows it only after PerformProcessing refreshes ActualTripDefinition.
        /// </summary>
        public MTEnum.TDTripDefinitionEnum TripDefinition
        {
            get
            {
                return tripDefinition;
            }
            set
            {
                tripDefinition = value;
                InitTDFunction();
                if (TripDefinitionChangedEvent != null)
                {
                    TripDefinitionChangedEvent(this, new ThreeParamEventArgs<MTEnum.TDTripDefinitionEnum>(tripDefinition, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Time domain is refused in power sweep, segment sweep or CW mode, checked in that order.
        /// </summary>
        private bool IsTimeDomainAllowed()
        {
            bool returnValue = true;

            if (ChannelComponents.ApplicationConfiguration.IsPowerSweepMode == true)
            {
                returnValue = false;
            }
            else if (ChannelComponents.ApplicationConfiguration.ActiveSweepType == MTEnum.SweepTypeEnum.Segment)
            {
                returnValue = false;
            }
            else if (ChannelComponents.CwMode.IsCwOn == true)
            {
                returnValue = false;
            }
            return returnValue;
        }

        private bool CheckIfLowPassAllowed()
        {
            if (IsHarmonicSweep == true)
            {
                return true;
            } 
            return false;
        }

        /// <summary>
        /// Lowpass is refused only for microstrip and waveguide line types.
        /// </summary>
        private bool CheckIfLowPassAllowWithLinetype()
        {
            bool returnValue = true;
            if ((ChannelComponents.ReferencePlane.LineType == MTEnum.LineType.Microstrip) ||
                (ChannelComponents.ReferencePlane.LineType == MTEnum.LineType.Waveguide))
            {
                returnValue = false;
            }

            return returnValue;
        }


        /// <summary>
        /// Goes through the DomainType setter, so switching from Lowpass to Bandpass gets full
        /// validation and events.
        /// </summary>
        private void DetermineIfLowPassAllowed()
        {
            if(DomainType == MTEnum.TDModeEnum.Lowpass && (IsHarmonicSweep == false))
            {
                this.DomainType = MTEnum.TDModeEnum.Bandpass;
            }
        }

        #region FreqDepChanges

        /// <summary>
        /// Mode adjustments come first so impulse width uses the final mode; if the alias-free
        /// check throws, InitTDFunctionNoActionSet is skipped.
        /// </summary>
        public void PerformFreqChangeAction()
        {
            if ((IsTimeDomainAllowed() == false) && (DomainType != MTEnum.TDModeEnum.Off))
            {
                DomainType = MTEnum.TDModeEnum.Off;
            }
            DetermineIfLowPassAllowed();
            
            CalculateImpulseWidth();
            CalculateAliasFreeRange();
            this.InitTDFunctionNoActionSet();

        }

        /// <summary>
        /// Example: a 10 MHz step gives 1/1e7 = 100 ns for Finite and 1/(2×1e7) = 50 ns otherwise;
        /// a zero step gives 0 instead of dividing by zero.
        /// </summary>
        public void CalculateAliasFreeRange()
        {
            double tempAliasFreeRange = this.AliasFreeRange;
            if (this.ChannelComponents.FrequencySweep.StepSize == 0)
            {
                tempAliasFreeRange = 0;
            }
            else if (this.ActualTripDefinition == MTEnum.TDTripDefinitionEnum.Finite)
            {
                tempAliasFreeRange = 1.0 / this.ChannelComponents.FrequencySweep.StepSize;

            }
            else
            {
                tempAliasFreeRange = 1.0 / (2 * this.ChannelComponents.FrequencySweep.StepSize);
            }
            // Assigning through the property runs the notch check, which can throw out of this
            // method.
            this.AliasFreeRange = tempAliasFreeRange;
        }


        /// <summary>
        /// Example: Bandpass, Normal shape, 2 GHz span gives 0.646/2e9 = 323 ps; Off or Frequency
        /// gives 0. PerformTDInit is always set, though PerformProcessing acts on it only while
        /// applied.
        /// </summary>
        public void CalculateImpulseWidth()
        {
            double tempImpulseWidth = ImpulseWidth;

            double spanFreq = ChannelComponents.FrequencySweep.SpanFreq;
            switch (DomainType)
            {
                case MTEnum.TDModeEnum.Bandpass:
                    tempImpulseWidth = CalculateImpulseWidthForBP(RangeSetup.Shape, spanFreq);
                    break;

                case MTEnum.TDModeEnum.Lowpass:
                    tempImpulseWidth = CalculateImpulseWidthForLP(RangeSetup.Shape, spanFreq);
                    break;

                default:
                    tempImpulseWidth = 0;
                    break;
            }

            ImpulseWidth = tempImpulseWidth;
            PerformTDInit = true;
        }
        #endregion
        /// <summary>
        /// Processing is queued only when the flag goes from false to true, so repeated calls queue
        /// once.
        /// </summary>
        internal void SetPerformTDInitTrue()
        {
            if (PerformTDInit == false)
            {
                PerformTDInit = true;
                this.AddToProcessQueue(false);
            }
        }
        /// <summary>
        /// Only a switch to microstrip or waveguide re-arms init; other changes are just recorded.
        /// </summary>
        internal void LineTypeChanged()
        {
            MTEnum.LineType currentLineType = ChannelComponents.ReferencePlane.LineType;

            if (currentLineType != tempLineType)
            {
                if ((currentLineType == MTEnum.LineType.Microstrip) || (currentLineType == MTEnum.LineType.Waveguide))
                {
                    SetPerformTDInitTrue();
                }
                tempLineType = currentLineType;
            }
        }

        /// <summary>
        /// Unlike InitTDFunctionNoActionSet, this also raises the time-list update flag and reports
        /// a settings change.
        /// </summary>
        public void InitTDFunction()
        {
            if (IsApply == true)
            {
                PerformTDInit = true;
                this.CreateGateFunction();
                ActionClass.ActionFlag.SetOn(Impl.ActionClass.ActionBitField.Flag.UpdateTimeList);
                ActionClass.SettingChanges();
            }
        }

        /// <summary>
        /// Only with GetNextSweep hold are displayed data copied to memory and reprocessed.
        /// </summary>
        public void RecomputeTimeDomainData()
        {
            //only recompute if has trace and hold is on (if hold off, the data takes care of itself)
            if(this.IsApply && SysCtrl.ChannelCollection[this.ChanNum].Hold.Function == MTEnum.HoldFunctionEnum.GetNextSweep)
            {
                this.parentTrace.TraceBuffers.CopyFromTo(MTEnum.TraceDataBuffEnum.Displayed, MTEnum.TraceDataBuffEnum.Memory);
                this.AddToProcessQueue(false);
            }
        }

        public void InitTDFunctionNoActionSet()
        {
            if (IsApply == true)
            {
                PerformTDInit = true;
                this.CreateGateFunction();
            }
        }

        /// <summary>
        /// Locks the same monitor as the synchronized flag setters; any gate other than Band or
        /// BandStop clears a pending build.
        /// </summary>
        private void CreateGateFunction()
        {
            lock (this)
            {
                if ((IsApply == true) && ((GateSetup.Function == MTEnum.TDGateFunctionEnum.BandStop) ||
                    (GateSetup.Function == MTEnum.TDGateFunctionEnum.Band)))
                {
                    CreateGate = true;
                }
                else
                {
                    CreateGate = false;
                }
            }
        }

        // gamma is in dB
        private double GetSecondTermForChebyshev(double gamma)
        {
            double secondTerm = 0;

            try
            {
                // Gamma in dB becomes a linear ratio: 40 dB gives 100, acosh(100) ≈ 5.298, and its
                // square root ≈ 2.302. If an ArithmeticException is thrown, it is logged and 0 is
                // returned, which makes the impulse width 0.
                double gammaRatio = Math.Pow(10, gamma / 20);
                secondTerm = Math.Sqrt(SpecialFunction.acosh(gammaRatio));
            }
            catch (ArithmeticException ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in GetSecondTermForChebyshev.", ex);
            }

            return secondTerm;
        }

        //width is the Spanfreq
        private double CalculateImpulseWidthForLP(MTEnum.TDWindowShapeEnum shape, double width)
        {
            // Each shape divides a coefficient by the span; an unlisted shape gives 0, and a zero
            // span gives positive infinity from double division. Example: Normal at 1 GHz gives
            // 0.323/1e9 = 323 ps; Kaiser-Bessel with beta 6 gives (0.221+0.114)/1e9 = 335 ps.
            double impulseWidth = 0;
            double beta;
            double dolphChebyShevTerm, firstTerm;

            switch (shape)
            {
                case MTEnum.TDWindowShapeEnum.Minimum:
                    impulseWidth = 0.221 / width;
                    break;

                case MTEnum.TDWindowShapeEnum.Normal:
                    impulseWidth = 0.323 / width;
                    break;

                case MTEnum.TDWindowShapeEnum.Wide:
                    impulseWidth = 0.412/width;
                    break;

                case MTEnum.TDWindowShapeEnum.Maximum:
                    impulseWidth = 0.472 / width;
                    break;

                case MTEnum.TDWindowShapeEnum.KaiserBessel:
                    //impulse width = [0.221 + .019 (BETA)] / SPANFREQ
                    beta = RangeSetup.KaiserBesselBeta;
                    impulseWidth = (0.221 + 0.019 * beta) / width;
                    break;

                case MTEnum.TDWindowShapeEnum.ChebyShev:
                    dolphChebyShevTerm = GetSecondTermForChebyshev(RangeSetup.DolphChebyShevGamma);
                    //firstTerm = 1 / (7.68 x SPANFREQ)
                    firstTerm = 1 / (7.68 * width);
                    impulseWidth = firstTerm * dolphChebyShevTerm;
                    break;
            }
            return impulseWidth;
        }

        private double CalculateImpulseWidthForBP(MTEnum.TDWindowShapeEnum shape, double width)
        {
            // Every coefficient here is twice its lowpass counterpart (0.442 = 2×0.221, 3.84 =
            // 7.68/2), so for the same shape and span the bandpass width is exactly double.
            double impulseWidth = 0;
            double beta;
            double dolphChebyShevTerm, firstTerm;
            switch (shape)
            {
                case MTEnum.TDWindowShapeEnum.Minimum:
                    impulseWidth = 0.442 / width;
                    break;

                case MTEnum.TDWindowShapeEnum.Normal:
                    impulseWidth = 0.646 / width;
                    break;

                case MTEnum.TDWindowShapeEnum.Wide:
                    impulseWidth = 0.824 / width;
                    break;

                case MTEnum.TDWindowShapeEnum.Maximum:
                    impulseWidth = 0.944 / width;
                    break;

                case MTEnum.TDWindowShapeEnum.KaiserBessel:
                    //impulse width = [0.442 + .038 (BETA)] / SPANFREQ
                    beta = RangeSetup.KaiserBesselBeta;
                    impulseWidth = (0.442 + 0.038 * beta) / width;
                    break;

                case MTEnum.TDWindowShapeEnum.ChebyShev:
                    dolphChebyShevTerm = GetSecondTermForChebyshev(RangeSetup.DolphChebyShevGamma);
                    //firstTerm = 1 / (3.84 x SPANFREQ)
                    firstTerm = 1 / (3.84 * width);
                    impulseWidth = firstTerm * dolphChebyShevTerm;
                    break;
            }
            return impulseWidth;
        }

        /// <summary>
        /// True only on a time axis with a gate function other than Off and with gate data already
        /// returned.
        /// </summary>
        public bool HasGateShown
        {
            get
            {
                bool returnValue = false;
                if (this.IsInTimeAxis == true && (gateSetup.Function != MTEnum.TDGateFunctionEnum.Off) && (rawGateData != null))
                {
                    returnValue = true;
                }
                return returnValue;
            }
        }

        
            //returns null if no rawdata created adn need to return it so another object can do the right thing.
        public List<FloatComplex> RawGateData
        {
            get
            {
                return rawGateData;
            }
            internal set
            {
                rawGateData = value;
            }
        }
        /// <summary>
        /// Band or BandStop with gate data reports true even off the time axis; otherwise
        /// HasGateShown is reported. The event fires whenever there is a subscriber, even if the
        /// state is unchanged.
        /// </summary>
        public void GateFunctionChanged(MTEnum.TDGateFunctionEnum function)
        {
            //this function is really only used to determine and set HasGateShown
            if (HasGateShownChangedEvent != null)
            {
                if (((function == MTEnum.TDGateFunctionEnum.Band) || (function == MTEnum.TDGateFunctionEnum.BandStop)) && (rawGateData != null))
                {
                    HasGateShownChangedEvent(this, new ThreeParamEventArgs<bool>(true, ActionClass.ChannelNumber, ActionClass.AppName));
                }
                else
                {
                    HasGateShownChangedEvent(this, new ThreeParamEventArgs<bool>(HasGateShown, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }
        #region IITimeDomain Members


        /// <summary>
        /// Taken from the parent trace on each read.
        /// </summary>
        public float TraceImpedance
        {
            get
            {
                return ParentTrace.TraceImpedance;
            }
        }

        #endregion
    }
}
