/*
 * Switches RF error correction on and off for a channel, exposes the stored error terms and the
 * per-method calibration parameter objects, and routes each standard measurement to the active
 * calibration. The CalStatus setter is the main path. When the requested state differs from
 * applyCal, it validates the receiver setup and aligns the channel's sweep type, power-sweep ports
 * and point counts with ExistingCal. It then raises action flags and calls SettingChanges so the
 * channel is reconfigured. Errors along the way are kept in one local and rethrown at the end,
 * after the finally block has refreshed the corrected status and raised CalStatusEvent. Each
 * Measure method checks the port against the needed-measurement bit fields, then calls
 * CheckSetupSaved so the display setup is captured before InternalActiveCal measures.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using CenterSpace.NMath.Core;
using ActionBitField = VallaLio.Impl.ActionClass.ActionBitField;
using ExceptionEnum = ObneTec.VNAException.ExceptionEnum;
using VallaLio.Impl.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing
{
    /// <summary>Class containing the RF calibration.</summary>
    internal partial class RFCalibrator : PostProcessingControlBase, IRFCalibrator
    {
        /// <summary>
        /// Gets / sets the Calibration Corrected status of the measurements of this object
        /// </summary>
        public bool CalStatus
        {
            get
            {
                // Reports the applied state held in applyCal, which the setter changes only after
                // its checks have run.
                return applyCal;
            }

            set
            {
                // Stays true unless a turn-on request is refused because no calibration exists or
                // the channel is in RF cal state. The calibration-off branch near the end reads it
                // to decide whether to reapply the frequency and point limits.
                bool isRFCalOn = true;
                // Holds the error to report. Failures are deferred here instead of thrown at once,
                // so the action flags, SettingChanges and the finally block still run; it is
                // rethrown just before the outer catch blocks.
                Exception ex = null;
                try
                {
                    // Setting the current value again skips all reconfiguration, but the VESUVIUS
                    // check and the finally block still run, so CalStatusEvent is raised anyway.
                    if (applyCal != value)
                    {
                        // Marks the channel's measurement translation config for resend whenever
                        // the correction state actually changes.
                        ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasTranslationConfig);

                        // Trying to turn cal on.
                        if (value)
                        {                            
                            // Turning on needs an existing calibration and a channel that is not
                            // in RF cal state. Otherwise the else branch forces applyCal false and
                            // reports which of the two conditions failed.
                            if (CalExist && !InRFCalState)
                            {
                                // Becomes the new applyCal at the end of this branch. Any step
                                // below that refuses or throws clears it, so correction stays off.
                                bool isRFCalOnIntermediate = true;

                                try
                                {
                                    // ValidateRcvrConfig can clear the flag through the ref
                                    // parameter. An argument exception from it is only stored in
                                    // ex, so the next block still runs and decides by the flag.
                                    ValidateRcvrConfig(ref isRFCalOnIntermediate);
                                }
                                catch (VNAException.VNAArgumentException vexp) 
                                {
                                    ex = vexp;
                                }

                                try
                                {
                                    // Everything below runs only if receiver validation left the
                                    // flag true.
                                    if (isRFCalOnIntermediate)
                                    {
                                        // Only informs the client for a power-sweep calibration;
                                        // Interpolation is left unchanged here, unlike the
                                        // linear-power case below.
                                        if (ExistingCal.CalSweepType == MTEnum.SweepTypeEnum.PowerSweep && Interpolation)
                                        {
                                            ChannelComponents.InformClientOfDisplayMessage("Interpolation not apply in indexed base segmented sweep.", MTEnum.DisplayInfoType.MSG);
                                        }

                                        // On the PNA model with a linear-power calibration, the
                                        // application's power settings are made to match the
                                        // calibration before correction is applied.
                                        if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA && ExistingCal.CalSweepType == MTEnum.SweepTypeEnum.LinearPower)
                                        {
                                            var powerSweepPortPowercollection = ExistingCal.PowerSweepSetup;
                                            
                                            // If frequency sweep is not already set, i.e. coming from a cal file
                                            // then set based on ...PortPower.MustBeCoupled
                                            if (powerSweepPortPowercollection.NumPortUsedDuringCal > 1)
                                            {
                                                // The coupling flag is copied from the calibration
                                                // only when it used more than one port and the
                                                // current setting differs.
                                                if (powerSweepPortPowercollection.MustBeCoupled !=
                                                    ChannelComponents.LinearFrequencySweep.PortPowerCollection.CouplePwrItems)
                                                {
                                                    ChannelComponents.LinearFrequencySweep.PortPowerCollection.CouplePwrItems = 
                                                        powerSweepPortPowercollection.MustBeCoupled;
                                                }
                                            }

                                            // Check if cal is set as matched for all valid port, since linear power sweep and swept CW do not handle this
                                            if (powerSweepPortPowercollection.AllValidPortInSinglePower)
                                            {
                                                ((RFPowerSweepPortPowerCollection)powerSweepPortPowercollection).NonSinglePwrNumPoints =
                                                    PowerSweep.NumPoints;
                                            }

                                            // The application's power-sweep port collection takes
                                            // its port assignment from the calibration's
                                            // collection. MeasureThruUpdate makes the same call
                                            // with true as the second argument.
                                            var applicationPowerSweepPortPowerCollection = PowerSweep.PowerSweepPortPowerCollection;

                                            ((PowerSweepPortPowerCollection)applicationPowerSweepPortPowerCollection).AssignCalibrationPorts(powerSweepPortPowercollection, false);

                                            // Interpolation is switched off for a linear-power
                                            // calibration, and the client is told so.
                                            if (Interpolation)
                                            {
                                                ChannelComponents.InformClientOfDisplayMessage("Interpolation not apply in powerSweep.", MTEnum.DisplayInfoType.MSG);
                                                Interpolation = false;
                                            }
                                        }

                                        // If the channel's sweep type cannot reuse the
                                        // calibration, the channel is switched to the
                                        // calibration's sweep type. For example, a Linear channel
                                        // with an SCW calibration is left alone, but a Logarithmic
                                        // channel with a Linear calibration is switched.
                                        if (!IsCalInterchangable(ChannelSweepType, ExistingCal.CalSweepType))
                                        {
                                            try
                                            {
                                                // Changing the application's sweep type can throw an
                                                // argument exception; the catch below turns that
                                                // into a refusal.
                                                SysCtrl.ChannelCollection[ChanNum].CurrentApplication.SweepType = ExistingCal.CalSweepType;
                                                
                                                // Listeners are told about the sweep type switch
                                                // with true, the channel number and the application
                                                // name.
                                                if (PowerSweepTypeSwitch != null)
                                                {
                                                    PowerSweepTypeSwitch(this,
                                                                         new ThreeParamEventArgs<bool>(true,
                                                                                                       ChanNum,
                                                                                                       AppName
                                                                                                       ));
                                                }
                                            }
                                            catch (VNAException.VNAArgumentException vexp)
                                            {
                                                // The refusal clears the flag and throws. The outer
                                                // catch of this block stores the new exception in
                                                // ex, so applyCal ends up false.
                                                ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Not Allowed.  Cannot change sweeptype with current setup.", MTEnum.DisplayInfoType.ERR);
                                                isRFCalOnIntermediate = false;
                                                throw new VNAException.VNAArgumentException(ExceptionEnum.InvStg, "Not Allowed. Cannot change to sweep type with current setup. " + vexp.Message, "Not Allowed.");                                              
                                            }
                                        }

                                        // The segmented sweep setup of the calibration is recalled
                                        // only if nothing above refused correction.
                                        if (isRFCalOnIntermediate)
                                        {
                                            RecallSegmentedSweepCalSetup();
                                        }
                                    }
                                }
                                catch (Exception exp)
                                {
                                    // Any failure in the alignment steps leaves correction off and
                                    // is kept for rethrowing after the channel update.
                                    ex = exp;
                                    isRFCalOnIntermediate = false;
                                }

                                // The outcome of the turn-on attempt is committed here; a refused
                                // attempt still goes on to the flag and event steps below.
                                applyCal = isRFCalOnIntermediate;
                            }
                            else
                            {
                                try
                                {
                                    // Correction is forced off. On the PNA model,
                                    // embedding/deembedding is also switched off when it is on.
                                    applyCal = false;
                                    if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA
                                        && ((IPostProcessing)ChannelComponents.EmbeddingDeembedding).IsOn)
                                    {
                                        ((IPostProcessing)ChannelComponents.EmbeddingDeembedding).IsOn = false;
                                    }
                                    
                                    // The refusal names RF cal state first. Otherwise the cause
                                    // must be the missing calibration, so the error uses the NoCal
                                    // code.
                                    if (InRFCalState)
                                    {
                                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Not Allowed to turn on RF Cal while in RFCalState.", MTEnum.DisplayInfoType.ERR);
                                        // Clearing isRFCalOn stops the off-path from adjusting
                                        // frequency and point limits for a request that was
                                        // refused.
                                        isRFCalOn = false;
                                        throw new VNAException.VNAArgumentException(ExceptionEnum.InvStg, "Not Allowed to turn on RF Cal while in RFCalState.", "Not Allowed.");                                        
                                    }
                                    else
                                    {
                                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "RF Cal does not exist.", MTEnum.DisplayInfoType.ERR);
                                        isRFCalOn = false;
                                        throw new VNAException.VNAArgumentException(ExceptionEnum.NoCal, "RF Cal does not exist.", "No Calibration.");                                      
                                    }
                                }
                                catch (Exception exp) 
                                {
                                    // The refusal exception is only stored, so the flags and
                                    // events still run before it reaches the caller.
                                    ex = exp;
                                }
                            }
                        }
                        else // trying to turn cal off.
                        {
                            // bypass all this for 8MTs.
                            if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VESUVIUS)
                            {
                                // On VESUVIUS the flag is simply cleared, with no power-sweep or
                                // embedding changes.
                                applyCal = value;
                            }
                            else 
                            {
                                // On other models, turning off a linear-power calibration that
                                // left one point raises the power sweep to 2 points.
                                // Embedding/deembedding is also switched off if it is on.
                                applyCal = value;
                                if (ExistingCal.CalSweepType == MTEnum.SweepTypeEnum.LinearPower 
                                    && PowerSweep.NumPoints == 1)
                                {
                                    PowerSweep.NumPoints = 2;
                                }

                               if (((IPostProcessing)ChannelComponents.EmbeddingDeembedding).IsOn)
                               {
                                    ((IPostProcessing)ChannelComponents.EmbeddingDeembedding).IsOn = false;
                               }
                            }                                                   
                        }

                        // make the necessary adjustments (Max Points allowed, Min Frequency, Max Frequency)
                        if (applyCal)
                        {                                
                            //For TradAutCal or  TopShelfCal measurement
                            if (CalMethod == MTEnum.CalMethod.TradAutoCal || CalMethod == MTEnum.CalMethod.TopShelfCal)
                            {
                                // TradAutoCal and TopShelfCal calibrations only restart the sweep
                                // and notify the frequency change; no point or frequency limits
                                // are adjusted here.
                                try
                                {                                      
                                    this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.RestartSweep);
                                    InformCalOfFreqChange();
                                }
                                catch (Exception exp)
                                {
                                    // The failure is logged and kept in ex, so the remaining flags
                                    // and events are still sent.
                                    MtELWrapper.WriteErrorToEventLog("Exception occur when Cal method is trad.autocal or topshelf in trying to turn on calibration.", exp);
                                    ex = exp;
                                }
                            }
                            else // Not TradAutoCal or TopShelf Methods...
                            {
                                try
                                {
                                    // Point counts are clamped only for calibrations that are
                                    // neither CW nor single power on all valid ports; the else
                                    // branch handles those two cases.
                                    if (!ExistingCal.CwMode && 
                                         !ExistingCal.PowerSweepSetup.AllValidPortInSinglePower)
                                    {
                                        if (IsLogOrLinearFreqDisplay())
                                        {
                                            // Display points are lowered to the calibration's
                                            // points, capped by the channel maximum. For example,
                                            // 801 display points with a 401-point calibration and
                                            // a 1601 maximum give 401; with a 201 maximum they
                                            // give 201.
                                            if (this.ActionClass.DisplayDatapoints > ExistingCal.CalPoints)
                                            {
                                                int desiredPts = ExistingCal.CalPoints;
                                                if (WorkingChan.MaxPointsAllow < ExistingCal.CalPoints)
                                                {
                                                    desiredPts = WorkingChan.MaxPointsAllow;
                                                }

                                                ChannelComponents.LinearFrequencySweep.Frequency.NumPoints = desiredPts;
                                            }
                                            else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA && ChannelSweepType == MTEnum.SweepTypeEnum.SCW)
                                            {
                                                // For SCW on the PNA model, when display points do
                                                // not exceed the calibration, points change only
                                                // when the channel maximum is below the
                                                // calibration's point count.
                                                int desiredPts = ExistingCal.CalPoints;
                                                if (WorkingChan.MaxPointsAllow < ExistingCal.CalPoints)
                                                {
                                                    desiredPts = WorkingChan.MaxPointsAllow;
                                                    ChannelComponents.LinearFrequencySweep.Frequency.NumPoints = desiredPts;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // For non-frequency displays, only linear power sweeps
                                            // are clamped, using the same rule: calibration
                                            // points, limited to the channel maximum.
                                            if (ChannelSweepType == MTEnum.SweepTypeEnum.LinearPower)
                                            {
                                                if (this.ActionClass.Datapoints > ExistingCal.CalPoints)
                                                {
                                                    int desiredPts = ExistingCal.CalPoints;
                                                    if (WorkingChan.MaxPointsAllow < ExistingCal.CalPoints)
                                                    {
                                                        desiredPts = WorkingChan.MaxPointsAllow;
                                                    }

                                                    ChannelComponents.LinearPowerSweep.NumPoints = desiredPts;
                                                }
                                            }
                                        }

                                        // The channel's point limit is applied after the explicit
                                        // clamps above.
                                        this.ActionClass.AdjustMaxPoints(WorkingChan.MaxPointsAllow);
                                    }
                                    else //  CW Numpoints is fixed to 1.
                                    {
                                        // A single-power calibration on a linear power sweep
                                        // copies its own point count into the sweep. A CW
                                        // calibration leaves the count alone.
                                        if (ExistingCal.PowerSweepSetup.AllValidPortInSinglePower 
                                            && ChannelSweepType == MTEnum.SweepTypeEnum.LinearPower)
                                        {
                                            ChannelComponents.LinearPowerSweep.NumPoints = 
                                                ExistingCal.PowerSweepSetup.NumPoints;
                                        }
                                    }

                                    // Frequency limits of the working channel are applied on every
                                    // non-autocal turn-on, whatever the sweep type.
                                    this.ActionClass.AdjustMinMaxFreqs(WorkingChan.MinFreqAllow, WorkingChan.MaxFreqAllow);

                                    // A CW calibration shown on a log or linear frequency display
                                    // turns CW mode on at the calibration's CW frequency.
                                    if (IsLogOrLinearFreqDisplay() && ExistingCal.CwMode)
                                    {
                                        this.ActionClass.ChannelComponents.CwMode.IsCwOn = true;
                                        this.ActionClass.ChannelComponents.CwMode.CwFrequency = ExistingCal.CwFrequency;
                                    }

                                    // The sweep is restarted and the frequency change reported
                                    // after all point and frequency changes, so they take effect
                                    // together.
                                    this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.RestartSweep);
                                    InformCalOfFreqChange();

                                }
                                catch (Exception exp)
                                {
                                    // The failure is logged and kept in ex; applyCal stays true
                                    // even though the adjustments may be incomplete.
                                    MtELWrapper.WriteErrorToEventLog("Exception occurs when trying to adjust numpoints or freq when trying to turn calibration on." , exp);
                                    ex = exp;
                                }
                            }                                
                        }
                        else //Calibration is off.
                        {
                            try
                            {
                                // On a real turn-off, the channel's frequency and point limits are
                                // reapplied. After a refused turn-on, isRFCalOn is false and
                                // nothing is adjusted.
                                if (isRFCalOn)
                                {
                                    this.ActionClass.AdjustMinMaxFreqs(WorkingChan.MinFreqAllow, WorkingChan.MaxFreqAllow);
                                    this.ActionClass.AdjustMaxPoints(WorkingChan.MaxPointsAllow);
                                }
                            }
                            catch (Exception exp)
                            {
                                MtELWrapper.WriteErrorToEventLog("Exception occurs when trying to adjust numpoints or freq when trying to turn calibration on (2).", exp);
                                ex = exp;
                            }
                        }                            

                        // A state change always stops and restarts the sweep, clears the data
                        // buffer and resends channel and measurement configuration, even after an
                        // error was stored.
                        this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep
                                                          | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.SendGenChannelConfig
                                                          | ActionBitField.Flag.SendMeasurementConfig
                                                          );
                        // SettingChanges acts on the flags raised above, so it must come after all
                        // of them.
                        this.ActionClass.SettingChanges();
                    }

                    // On VESUVIUS this runs on every assignment, including one that does not
                    // change the state, and passes the current applied state.
                    if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VESUVIUS)
                    {
                        HandleCallToEnableQData(CalStatus);
                    }                                        

                    // A deferred error surfaces only after the channel was updated; since the
                    // catch below rethrows argument exceptions, the caller still sees it.
                    if (ex != null)
                    {
                        throw ex;
                    }
                }
                catch (VNAException.VNAArgumentException vexp)
                {
                    // Argument exceptions pass through without logging; any other exception is
                    // logged first by the next catch.
                    throw vexp;
                }
                catch (Exception exp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception in RFCalibrator.CalStatus: " + exp);
                    throw exp;
                }
                finally
                {
                    // This refresh runs even when the setter throws, so the corrected status and
                    // CalStatusEvent always show the applyCal value actually in force.
                    SetCalCorrectedStatus();
                    if (CalStatusEvent != null)
                    {
                        CalStatusEvent(this,
                                           new ThreeParamEventArgs<bool>(applyCal,
                                                                         this.ActionClass.ChannelNumber,
                                                                         this.ActionClass.AppName
                                                                         ));
                    }
                }
            }
        }

        /// <summary>
        /// Determine whether 2 Cal types are sweep type calibration which is interchangeable.  EG. LinearFrequency and Swept CW
        /// </summary>
        /// <param name="calA">calibration sweep type A</param>
        /// <param name="calB">calibration sweep type B</param>
        /// <returns></returns>
        public bool IsCalInterchangable(MTEnum.SweepTypeEnum calA, MTEnum.SweepTypeEnum calB)
        {            
            // Identical sweep types are always interchangeable. Beyond that, only the Linear and
            // SCW pair is accepted, in either order, so the result does not depend on argument
            // order.
            if (calA == calB)
            {
                return true;
            }
            
            // Linear against sweptCw cal set.
            if (calA == MTEnum.SweepTypeEnum.Linear)
            {
                if (calB == MTEnum.SweepTypeEnum.SCW)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // SCW against linear frequency cal set.
            if (calA == MTEnum.SweepTypeEnum.SCW)
            {
                if (calB == MTEnum.SweepTypeEnum.Linear)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }            
          
            // Every other pair of different sweep types needs the channel's sweep type changed
            // before the calibration can apply.
            return false;
        }
        
        /// <summary>
        /// Gets / Sets whether to display calibrated data or uncalibrated data if calibration exist and is on
        /// </summary>
        public bool DisplayCalStatus
        {
            get
            {
                return displayCalStatus;
            }

            set
            {
                try
                {
                    // Only the stored flag changes; nothing is recomputed, and the event below
                    // tells listeners.
                    if (displayCalStatus != value)
                    {
                        displayCalStatus = value;                        
                    }
                }
                catch (Exception exp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception in RFCalibrator.DisplayCalStatus: ", exp);
                    throw exp;
                }
                finally
                {
                    // The event is raised on every assignment, even when the value is unchanged,
                    // carrying the stored value with the channel number and application name.
                    if (DisplayCalStatusEvent != null)
                    {
                        DisplayCalStatusEvent(this,
                                            new ThreeParamEventArgs<bool>(displayCalStatus,
                                                                          this.ActionClass.ChannelNumber,
                                                                          this.ActionClass.AppName
                                                                          ));
                    }
                }
            }
        }


        /// <summary>
        /// returns a float comple vector with the specific error terms
        /// </summary>
        /// <param name="terms">calibrated error terms</param>
        /// <returns>float complex vector</returns>
        public System.Collections.Generic.List<FloatComplex> GetErrorTerms(MTEnum.ErrorTerms terms)
        {
            // Returns the list held by the coefficients table for the requested term, with no
            // range trimming; callers get that list object itself.
            return ChannelComponents.RFCalCoefficientsTable[terms].DataValue;
        }

        public void GetRFCalErrorTerms(float[] dataarray, MTEnum.ErrorTerms terms)
        {
            try
            {
                // Fills the caller's array with interleaved real and imaginary parts. Points are
                // limited to half the array length. For example, a 201-point sweep with a
                // 300-element array writes 150 points into all 300 slots.
                int numpoints = ChannelComponents.FrequencySweep.NumPoints;
                if (numpoints > dataarray.Length / 2)
                {
                    numpoints = dataarray.Length / 2;
                }

                // If this list holds fewer entries than numpoints, the indexer throws. The catch
                // below logs it, and the entries already written stay in the array.
                List<FloatComplex> rfRefErrTerm = ChannelComponents.RFCalCoefficientsTable[terms].DataValue;
                int counter = 0;
                for (int i = 0; i < numpoints; i++)
                {
                    dataarray[counter++] = rfRefErrTerm[i].Real;
                    dataarray[counter++] = rfRefErrTerm[i].Imag;
                }
            }
            catch (Exception exp)
            {
                // Errors are logged and not rethrown, so the caller gets no signal that the array
                // was left partly filled.
                MtELWrapper.WriteErrorToEventLog("Error in RFCalibrator.GetRFCalErrorTerms. ", exp);
            }


        }

        /// <summary>
        /// Gets a Calibration Kit access point which allows access to the cal kit.
        /// </summary>
        public ICalKitAccessPoint CalKitAccess
        {
            get
            {
                // The cal kit access is the system controller's, so every channel's calibrator
                // returns the same object.
                return SysCtrl.CalKitAccess;
            }
        }

        /// <summary>
        /// Gets/Sets external port that is being selected for the cal.  Only valid for Unguided calibration
        /// method, Solx/SSLT and LRX (external port, 3, 4 only)
        /// </summary>
        public MTEnum.CalPort PortSelection
        {
            get
            {
                // The port selection lives in the common RF access object, not in this class.
                return CommonRFAccess.PortSelection;
            }

            set
            {
                try
                {
                    // A failure from the common access object is logged and rethrown; the finally
                    // block still raises the event.
                    this.CommonRFAccess.PortSelection = value;
                }
                catch (Exception exp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception in RFCalibrator.PortSelection: ", exp);
                    throw exp;
                }
                finally
                {
                    if (CalPortSelectionEvent != null)
                    {
                        // The event carries the value read back through the getter, so after a
                        // failed set it reports the selection still in force.
                        CalPortSelectionEvent(this, new ThreeParamEventArgs<MTEnum.CalPort>(PortSelection,
                                                                                          this.ActionClass.ChannelNumber,
                                                                                          this.ActionClass.AppName));
                    }
                }
            }
        }


        /// <summary>
        /// Gets the measurement completed table
        /// </summary>
        public IDictionary<MTEnum.CalMeasurementType, ICalMeasurementCollection> MeasurementsCompletedTable
        {
            get
            {
                // Returns the completed-measurements table of whichever calibration method is
                // currently active.
                return InternalActiveCal.MeasurementsCompleted;
            }
        }


        /// <summary>
        /// Gets the cal parameters object for SOLX
        /// </summary>
        public ISolxCal SolxParams
        {
            get
            {
                return solxCal;
            }

            set
            {
                // Each parameter setter casts to the concrete calibration class, so an object of
                // another implementing class throws InvalidCastException, while null is stored as
                // null.
                solxCal = (Calibration.RFCalSolX)value;
            }
        }

        /// <summary>
        /// Gets or set the object that contains Two Port SSL/T methods.
        /// </summary>
        public ISSLTCal SSLTParams
        {
            get
            {
                return ssltCal;
            }

            set
            {
                // Same cast rule as SolxParams: only the concrete SSLT class or null is accepted.
                ssltCal = (Calibration.RFCalSSLT)value;
            }
        }

        /// <summary>
        /// Gets or set the object that contains Four Port SSLT methods.
        /// </summary>
        public ISSSTCal SSSTParams
        {
            get
            {
                return ssstCal;
            }

            set
            {
                // Same cast rule: only the concrete SSST class or null is accepted.
                ssstCal = (Calibration.RFCalSSST)value;
            }
        }

        /// <summary>
        /// Gets / sets the object that contains LRX methods
        /// </summary>
        public ILRXCal LRXParams
        {
            get
            {
                return lrxCal;
            }
            set
            {
              // Same cast rule: only the concrete LRX class or null is accepted.
              lrxCal = (Calibration.RFCalLRX)value;
            }
        }
        
        /// <summary>
        /// Gets / sets the object that contains AC methods
        /// </summary>
        public IACCal ACParams
        {
            get
            {
                return acCal;
            }

            set
            {
                // Same cast rule: only the concrete AC class or null is accepted.
                // ValidateProperPort compares the active calibration with this field.
                acCal = (Calibration.RFCalAC)value;
            }
        }

        /// <summary>
        /// Attempt to save the current setup upon any AC cal if is not yet.
        /// </summary>
        public void ACCalCheckSetupSaved()
        {
            // Uses the same save routine as the Measure methods, including entering RF cal state
            // under GPIB remote.
            CheckSetupSaved();
        }

        /// <summary>
        /// save the current display setup  
        /// </summary>      
        public void AcSaveDisplaySetup()
        {
            // no need if it is already been saved before        
            if (!CommonRFAccess.SetupAlreadySave)
            {
                // The display setup is saved only once; SetupAlreadySave guards against
                // overwriting an earlier saved setup.
                CommonRFAccess.SaveDisplaySetup();
            }                            
        }

        /// <summary>
        /// recover measurement settings as before measurement
        /// </summary>
        /// <param name="isaborting"></param>
        public void AcRestoreDisplaySetup(bool isaborting)
        {
            // The flag is passed to RecoverDisplaySetup, which restores the setup saved before
            // measuring.
            CommonRFAccess.RecoverDisplaySetup(isaborting);
        }

        /// <summary>
        /// Check if the calibration has already saved the setup, if not then save it, if yes, do nothing.
        /// </summary>
        /// <param name="setThruUpdate"></param>
        private void CheckSetupSaved(bool setThruUpdate)
        {         
            // Normal measurements pass true and clear inThruUpdate, so the next MeasureThruUpdate
            // starts again by recalling the base calibration. MeasureThruUpdate passes false to
            // keep it set.
            if (setThruUpdate)
            {
                inThruUpdate = false;
            }

            // This work runs only on the first measurement of a session: it saves the display
            // setup and resets IsolationMeasured.
            if (!CommonRFAccess.SetupAlreadySave)
            {
                CommonRFAccess.SaveDisplaySetup();
                IsolationMeasured = false;
                if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA || SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VESUVIUS)
                {
                    // For PNA or VESUVIUS, QData is written only when a thru update is possible,
                    // the existing calibration is high sensitivity and mobius2 exists.
                    if (CanMeasureThruUpdate() && ((Calibration.IICommonRFCalParamAccess)ExistingCal).HighSensitivity && mobius2 != null)
                    {
                        // The file name is the serialization folder, the channel number and
                        // "QData.XML"; channel 2 gives a name ending in "2QData.XML".
                        string path = Utlities.getPath(Utlities.PATHCONSTANTS.SERIALIZATION) + ChanNum.ToString() + "QData.XML";
                        mobius2.SerializeQData(path);                        
                    }
                }
            }
        }

        /// <summary>
        /// Validate the lrx port
        /// </summary>
        /// <param name="port">port number</param>
        private void ValidateProperLRXPort(MTEnum.TransmissionPort port)
        {
            // The check depends only on whether the current calibration is LRX; anything else gets
            // an InvVal argument exception.
            bool cond1 = isLRXCal();

            try
            {
                if (!cond1)
                {
                    throw new VNAException.VNAArgumentException(ExceptionEnum.InvVal, "This method is only available for LRX calibration.", "Not Available.");                
                }
            }
            catch (VNAException.VNAArgumentException vexp)
            {
                throw vexp;
            }
        }

        private void ValidateProperLRXPort(MTEnum.PortNumberEnum port)
        {
            // Same LRX-only check as the transmission-port overload, for a single port number.
            bool cond1 = isLRXCal();

            try
            {
                if (!cond1)
                {
                    throw new VNAException.VNAArgumentException(ExceptionEnum.InvVal, "This method is only available for LRX calibration.", "Not Available.");
                }
            }
            catch (VNAException.VNAArgumentException vexp)
            {
                throw vexp;
            }
        }

        /// <summary>
        /// Check if the given port is proper for the mask.  
        /// </summary>
        /// <param name="port">port number</param>
        /// <param name="mask">flag</param>
        private void ValidateProperPort(MTEnum.PortNumberEnum port, CalMeasurementBitField.Flag mask)
        {
            // No port validation for Autocal.
            if (InternalActiveCal == acCal)
            {
                // Autocal skips port validation entirely, so any port reaches its measure call.
                return;
            }

            try
            {
                // Without the external ports test set, Port3 and Port4 are refused before the
                // needed-measurement bits are checked.
                if (!SysConfig.IsExternalPortsTestSetOn)
                {
                    if (port == MTEnum.PortNumberEnum.Port3 || port == MTEnum.PortNumberEnum.Port4)
                    {
                        throw new VNAException.VNAArgumentException(ExceptionEnum.InvVal, "Invalid port selection.  Port not allowed without multiport test set.", "Not allowed.");
                    }
                }

                // The needed-measurement field is indexed by the port's integer value. If none of
                // the mask bits are needed at that port, the selection is refused, with one load
                // exception.
                if (!measurementNeededBitField[(int)port].AnyOn(mask))
                {
                    // Specialized condition for load, only use port1 for SSST.
                    bool validPort = true;
                    // A load request at a port that does not need one is still allowed for SSST12,
                    // SSST1234 and SOLX1 calibration types; any other mask or type is refused.
                    if ( mask == CalMeasurementBitField.Flag.Load )
                    {
                        switch (CalType)
                        {
                            case MTEnum.CalType.SSST12:                            
                            case MTEnum.CalType.SSST1234:
                            case MTEnum.CalType.SOLX1:                            
                                validPort = false;
                                break;

                            default:
                                break;                            
                        }
                    }

                    if (validPort)
                    {
                        // The InvStg code marks a port that is wrong for the calibration, unlike
                        // the InvVal code used for a port missing from the hardware.
                        throw new VNAException.VNAArgumentException(ExceptionEnum.InvStg, "Wrong port selection for current caltype or calmethod.", "Not Allowed.");                        
                    }
                }
            }
            catch (VNAException.VNAArgumentException vexp)
            {
                throw vexp;
            }
        }

        /// <summary>
        /// Check if the given port is proper for the mask.  The port given is determined.
        /// </summary>
        /// <param name="port">port number</param>
        /// <param name="mask">flag</param>
        private void ValidateProperPort(MTEnum.TransmissionPort port, CalTransMeasurementBitField.Flag mask)
        {
            // No port validation for Autocal.
            if (InternalActiveCal == acCal)
            {
                // As in the port-number overload, autocal skips transmission port validation.
                return;
            }

            try
            {
                if (!SysConfig.IsExternalPortsTestSetOn)
                {
                    // Without the external ports test set, only the Matrix transmission port is
                    // accepted.
                    if (port != MTEnum.TransmissionPort.Matrix)
                    {
                        throw new VNAException.VNAArgumentException(ExceptionEnum.InvVal, "Invalid transmission port selection.  Port not allowed without multiport test set.", "Not allowed.");
                    }
                }

                // Transmission needs are read from entry 0 alone, so the given port does not
                // choose which bits are checked.
                if (!transMeasurementNeededBitField[0].AnyOn(mask))
                {
					bool invalidPortSelection;
					
                    // When no mask bit is needed, isolation flags are still accepted; any other
                    // flag makes the selection invalid.
                    switch (mask)
					{
						case CalTransMeasurementBitField.Flag.Isol12:
						case CalTransMeasurementBitField.Flag.Isol13:
						case CalTransMeasurementBitField.Flag.Isol14:
						case CalTransMeasurementBitField.Flag.Isol23:
						case CalTransMeasurementBitField.Flag.Isol24:
						case CalTransMeasurementBitField.Flag.Isol34:
							invalidPortSelection = false;
							break;
						
						default:
							invalidPortSelection = true;
							break;
					}

					if (invalidPortSelection)
                    {
                        throw new VNAException.VNAArgumentException(ExceptionEnum.InvStg, "Wrong port selection for current caltype or calmethod.", "Not Allowed.");
                    }
                }
            }
            catch (VNAException.VNAArgumentException vexp)
            {
                throw vexp;
            }
        }

        private void CheckSetupSaved()
        {
            try
            {
                // Under GPIB remote, the first measurement puts the calibrator into RF cal state
                // automatically before the setup is saved.
                if (SysCtrl.GpibInRemote && !InRFCalState)
                {
                   SetRFCalState(true);
                }
                
                // True clears inThruUpdate, so a later thru update recalls the base calibration
                // again.
                CheckSetupSaved(true);
            }
            catch (Exception exp)
            {
                // Failures go back to the caller, which stops the measure call that follows.
                throw exp;
            }
        }

        /// <summary>
        /// Measure a single port load standard.
        /// </summary>
        /// <param name="port">port number to measure</param>
        public void MeasureLoad(MTEnum.PortNumberEnum port)
        {
            try
            {
                // Each Measure method keeps this order: validate the port, save the setup once,
                // then measure, so a refused port changes no state.
                ValidateProperPort(port, CalMeasurementBitField.Flag.Load);
                CheckSetupSaved();
                InternalActiveCal.MeasureLoad(port);
            }
            catch (VNAException.VNAArgumentException vexp)
            {
                throw vexp;
            }
        }

        /// <summary>
        /// Measure a single port load standard.
        /// </summary>
        /// <param name="port">port number to measure</param>
        public void MeasureLoad2(MTEnum.PortNumberEnum port)
        {
            try
            {
                // Uses the same validation and save order as MeasureLoad, then calls the second
                // load routine of the active calibration.
                ValidateProperPort(port, CalMeasurementBitField.Flag.Load);
                CheckSetupSaved();
                InternalActiveCal.MeasureLoad2(port);
            }
            catch (VNAException.VNAArgumentException vexp)
            {
                throw vexp;
            }
        }

        /// <summary>
        /// Measure a single port load standard.
        /// </summary>
        /// <param name="port">port number to measure</param>
        public void MeasureLoad3(MTEnum.PortNumberEnum port)
        {
            try
            {
                // Uses the same validation and save order as MeasureLoad, then calls the third
                // load routine of the active calibration.
                ValidateProperPort(port, CalMeasurementBitField.Flag.Load);
                CheckSetupSaved();
                InternalActiveCal.MeasureLoad3(port);
            }
            catch (VNAException.VNAArgumentException vexp)
            {
                throw vexp;
            }
        }

        /// <summary>
        /// Measure a transmission/isolation standard
        /// </summary>
        /// <param name="port">port number to measure</param>
        public void MeasureTransmission(MTEnum.TransmissionPort port)
        {
            try
            {
                // The flag to check comes from DetermineThruRecipBitToSet for this transmission
                // port.
                ValidateProperPort(port, DetermineThruRecipBitToSet(port));
                CheckSetupSaved();
                InternalActiveCal.MeasureTransmission(port);
            }
            catch (VNAException.VNAArgumentException vexp)
            {
                throw vexp;
            }
        }

        private bool CanMeasureThruUpdate()
        {
            bool canMeasThru = false;
            // A thru update needs an existing calibration whose type requires thru/reciprocal, and
            // whose sweep type matches the channel's exactly; interchangeable types do not count
            // here.
            if (CalExist && RFCalibratorHelper.RequireThruRecip(ExistingCal.CalType) && ExistingCal.CalSweepType == ChannelSweepType)
            {
                canMeasThru = true;
            }

            return canMeasThru;            
        }
        
        /// <summary>
        /// Measure a transmission/isolation standard
        /// </summary>
        /// <param name="port">port number to measure</param>
        /// <remarks>
        /// This API is for EPort compatibility.  It overrides any previous configuration when start freq might be lower than 300 kHz.  
        /// </remarks>
        public void MeasureThruUpdate(MTEnum.TransmissionPort port)
        {
            try
            {
                if (CanMeasureThruUpdate())
                {
                    // If the calibration method differs from the existing calibration's, it is
                    // copied over and thru config, include, sweep stop/start and data clear
                    // actions are raised.
                    if (commonRFCalAcces.CalMethod != ExistingCal.CalMethod)
                    {
						commonRFCalAcces.CalMethod = ExistingCal.CalMethod;
                        this.CalActionNeeded.SetOn(CalActionBitField.ActionFlag.SendThruConfig 
                                           | CalActionBitField.ActionFlag.SendIncl 
                                           | CalActionBitField.ActionFlag.StopSweep
                                           | CalActionBitField.ActionFlag.StartSweep 
                                           | CalActionBitField.ActionFlag.ClearData);                                       
                    
	                    // The raised actions are handled right away, before the method-change
	                    // event tells listeners.
	                    CheckNeededAction();

						if (CalMethodEvent != null)
						{
							CalMethodEvent(this,
                                        new ThreeParamEventArgs<MTEnum.CalMethod>(CalMethod, 
                                                                                  this.ActionClass.ChannelNumber,
                                                                                  this.ActionClass.AppName
                                                                                 )
                                       );
						}
                        
                    }
                  
                    // The channel is put back on the existing calibration's sweep settings before
                    // measuring, so the thru data lines up with the stored error terms.
                    switch (ChannelSweepType)
                    {
                        case MTEnum.SweepTypeEnum.Linear:
                        case MTEnum.SweepTypeEnum.Logarithmic:
                        case MTEnum.SweepTypeEnum.SCW:
                            {
                                // A CW calibration restores CW mode, the CW frequency and the CW
                                // point count, each only when it differs.
                                if (ExistingCal.CwMode)
                                {
                                    if (ChannelComponents.CwMode.IsCwOn != ExistingCal.CwMode)
                                    {
                                        ChannelComponents.CwMode.IsCwOn = ExistingCal.CwMode;
                                    }

                                    if (ChannelComponents.CwMode.CwFrequency != ExistingCal.CwFrequency)
                                    {
                                        ChannelComponents.CwMode.CwFrequency = ExistingCal.CwFrequency;
                                    }

                                    if (this.ActionClass.Datapoints != ExistingCal.CalPoints)
                                    {
                                        ChannelComponents.LinearFrequencySweep.CwMode.NumPoints = ExistingCal.CalPoints;                                        
                                    }
                                }

                                // Start and stop frequencies are restored for every frequency
                                // sweep type, even in CW mode.
                                ChannelComponents.FrequencySweep.ConfigureStartStopFreq(ExistingCal.StartFrequency, ExistingCal.StopFrequency);
                                // Without CW mode, the frequency sweep point count is set to the
                                // calibration's when it differs.
                                if (!ExistingCal.CwMode && this.ActionClass.Datapoints != ExistingCal.CalPoints)
                                {
                                    ChannelComponents.LinearFrequencySweep.Frequency.NumPoints = ExistingCal.CalPoints;                                    
                                }
                            }

                            break;

                        case MTEnum.SweepTypeEnum.PowerSweep:
                        case MTEnum.SweepTypeEnum.AmpSegment:
                            // Segmented sweeps recall their calibration setup and, without
                            // interpolation, limit the points to the calibration's count.
                            RecallSegmentedSweepCalSetup();
                                                        
                            if (!Interpolation)
                            {
                                this.ActionClass.AdjustMaxPoints(ExistingCal.CalPoints);
                            }                            
                            
                            break;

                        case MTEnum.SweepTypeEnum.LinearPower:
                            // Points are lowered only when the sweep has more than the calibration
                            // and the calibration is not single power on all ports.
                            if (!ExistingCal.PowerSweepSetup.AllValidPortInSinglePower  
                                && this.ActionClass.Datapoints > ExistingCal.CalPoints)
                            {                                
                                ChannelComponents.LinearPowerSweep.NumPoints = ExistingCal.CalPoints;    
                            }

                            if (Interpolation)
                            {
                                // Linear power sweeps always leave interpolation off for the thru
                                // update.
                                Interpolation = false;
                            }

                            // Port coupling is copied from the calibration when it used more than
                            // one port, as in the CalStatus setter.
                            var powerSweepPortPowercollection = ExistingCal.PowerSweepSetup;
                            // If frequency sweep is not already set, i.e. coming from a cal file
                            // then set based on ...PortPower.MustBeCoupled
                            if (powerSweepPortPowercollection.NumPortUsedDuringCal > 1)
                            {
                                if (powerSweepPortPowercollection.MustBeCoupled !=
                                    ChannelComponents.LinearFrequencySweep.PortPowerCollection.CouplePwrItems)
                                {
                                    ChannelComponents.LinearFrequencySweep.PortPowerCollection.CouplePwrItems = powerSweepPortPowercollection.MustBeCoupled;
                                }
                            }
                            
                            // The application's port collection takes the calibration's port
                            // assignment, here with true as the second argument.
                            var applicationPowerSweepPortPowerCollection = PowerSweep.PowerSweepPortPowerCollection;
                            ((PowerSweepPortPowerCollection)applicationPowerSweepPortPowerCollection).AssignCalibrationPorts(powerSweepPortPowercollection ,true);
                            
                            // The maximum-points limit becomes the calibration's point count under
                            // the same conditions as the point reduction above.
                            if (!Interpolation && !ExistingCal.PowerSweepSetup.AllValidPortInSinglePower)
                            {
                                this.ActionClass.AdjustMaxPoints(ExistingCal.CalPoints);
                            }

                            break;

                        default:
                            // Other sweep types measure with the channel settings unchanged.
                            break;
                    }

                    // If not external port then, port1 must be 1 and port2 must be 2
                    // preserve reciprocal status when switch port
                    if(!SysConfig.IsExternalPortsTestSetOn && TransmissionPorts[port].UseReciprocal)
                    {                        
                        // Without the external ports test set, the reciprocal state of this port
                        // is kept in these fields so it survives the port switch.
                        savedReciprocalStatus = true;
                        savedReciprocalPort = port;
                    }
                    
                    // False keeps inThruUpdate, so a thru update does not reset its own session
                    // state.
                    CheckSetupSaved(false);
                    
                    // The first thru update of a session commits the channel, recalls the base
                    // calibration and clears the include state of every transmission port without
                    // reconfiguring bits. Later updates only commit.
                    if (!inThruUpdate)
                    {
                        inThruUpdate = true;
                        // Commits with the channel number in the first update, while later updates
                        // use the call without it.
                        ChannelComponents.ForceCommit(ChanNum);
                        RecallBaseCal();
                        
                        foreach (KeyValuePair<MTEnum.TransmissionPort, IThruRecipModel> kvp in TransmissionPorts)
                        {
                            ((Calibration.ThruRecipModel)kvp.Value).SetIsIncludeWithOutConfiguringBits(false);
                        }
                    }
                    else
                    {
                        ChannelComponents.ForceCommit();
                    }

                    // Only the port being measured is included again, after the reset on the first
                    // update.
                    if (!TransmissionPorts[port].IsIncluded)
                    {
                        TransmissionPorts[port].IsIncluded = true;                      
                    }

                    // The thru measurement goes to the active calibration after all restore steps.
                    InternalActiveCal.MeasureTransmission(port);
                }
                else
                {
                    // Without a matching calibration, the caller gets a NoCal argument exception
                    // and no channel setting is changed.
                    throw new VNAException.VNAArgumentException(ExceptionEnum.NoCal,
                                                                "Incorrect Calibration or calibration not present.",
                                                                "NoCalibration"
                                                                );
                }
            }
            catch (VNAException.VNAArgumentException vexp)
            {
                throw vexp;
            }
        }


        /// <summary>
        /// Measure a transmission/isolation standard
        /// </summary>
        /// <param name="port">port number to measure</param>
        public void MeasureTransmission2(MTEnum.TransmissionPort port)
        {
            try
            {
                // MeasureTransmission2, 3 and 4 run no port validation; they only save the setup
                // once, then call the matching routine of the active calibration.
                CheckSetupSaved();
                InternalActiveCal.MeasureTransmission2(port);
            }
            catch (VNAException.VNAArgumentException vexp)
            {
                throw vexp;
            }
        }


        /// <summary>
        /// Measure a transmission/isolation standard
        /// </summary>
        /// <param name="port">port number to measure</param>
        public void MeasureTransmission3(MTEnum.TransmissionPort port)
        {
            try
            {
                CheckSetupSaved();
                // Same order as MeasureTransmission2: save once, then hand the port to the third
                // transmission routine.
                InternalActiveCal.MeasureTransmission3(port);
            }
            catch (VNAException.VNAArgumentException vexp)
            {
                throw vexp;
            }
        }

        /// <summary>
        /// Measure a transmission/isolation standard
        /// </summary>
        /// <param name="port">port number to measure</param>
        public void MeasureTransmission4(MTEnum.TransmissionPort port)
        {
            try
            {
                CheckSetupSaved();
                // Same order as MeasureTransmission2: save once, then hand the port to the fourth
                // transmission routine.
                InternalActiveCal.MeasureTransmission4(port);
            }
            catch (VNAException.VNAArgumentException vexp)
            {
                throw vexp;
            }
        }

        /// <summary>
        /// Measure a single port open standard.
        /// </summary>
        /// <param name="port">port number to measure</param>
        public void MeasureOpen(MTEnum.PortNumberEnum port)
        {
            try
            {
                // The flag to check comes from DetermineBitToSet for an open standard at this
                // port, so validation follows the current calibration type.
                ValidateProperPort(port, DetermineBitToSet(MTEnum.CalMeasurementType.Open, port));
                CheckSetupSaved();
                InternalActiveCal.MeasureOpen(port);
            }
            catch (VNAException.VNAArgumentException vexp)
            {
                throw vexp;
            }
        }
    }
   
}
