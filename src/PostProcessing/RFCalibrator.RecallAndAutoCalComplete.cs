/*
 * Restores a channel's sweep and base calibration from a stored calibration record, exposes
 * calibration settings that live in a shared CommonRFAccess object, and finishes autocal and
 * factory-cal runs. RecallCalSetup picks a setup routine from ExistingCal.CalSweepType, raises
 * restart and recalculation flags, rebuilds the frequency list and ends in RecallBaseCal, which
 * gets a BaseCal from CalFactory and copies port, error model and impedance into it. Cal method,
 * type, line type, BaseCal, CalInitiated and InRFCalState all read and write through
 * CommonRFAccess, so every holder of that object sees the same values. The public setters raise
 * their change events from finally blocks, so listeners are told even when a step throws. Each
 * autocal completion handler sets InRFCalState to false before setting CalExist and committing the
 * channel's application.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using ObneTec.VNAException;
using VallaLio.Impl.Sweep;
using VallaLio.Impl.PostProcessing.Calibration;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using VallaLio.Impl.ActionClass;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using Rendalor.Calibration;


#endregion

namespace VallaLio.Impl.PostProcessing
{
	internal partial class RFCalibrator : PostProcessingControlBase, 
		ObneTec.PostProcessing.IRFCalibrator, IIPostProcessingControl, IIRFCalibratorCalAction, ISerializable, IDisposable
	{
		#region Properties

		#region Hybrid routines

        /// <summary>
        /// Rebuilds the power-sweep setup from the stored cal. It can cut the point count, turns
        /// interpolation off, matches port-power coupling to the cal, assigns the cal's ports and,
        /// last, caps the maximum point count.
        /// </summary>
        internal void HandleRecallCalSetupPowerSweep()
        {
            // The point count is cut only when the stored cal did not hold every valid port at one
            // power and the channel asks for more points than the cal holds. For example, 401
            // requested against a 201-point cal leaves a 201-point power sweep.
            if (!ExistingCal.PowerSweepSetup.AllValidPortInSinglePower &&
                ActionClass.Datapoints > ExistingCal.CalPoints)
            {
                ChannelComponents.LinearPowerSweep.NumPoints = ExistingCal.CalPoints;
            }
			// Interpolation is forced off here, and the point cap at the end of this method runs
			// only while it is off.
			if (Interpolation)
			{
				Interpolation = false;
			}

            // The ports used in cal sweep must be used in power sweep.
            IRFPowerSweepPortPowerCollection existCalPortPowerCollection = ExistingCal.PowerSweepSetup;
            // Coupling matters only when the cal used more than one port. With one port, the
            // frequency sweep's coupling flag is left as it is.
            if (existCalPortPowerCollection.NumPortUsedDuringCal > 1)
            {
                if(existCalPortPowerCollection.MustBeCoupled !=
                    ChannelComponents.LinearFrequencySweep.PortPowerCollection.CouplePwrItems)
                {
                    ChannelComponents.LinearFrequencySweep.PortPowerCollection.CouplePwrItems =
                        existCalPortPowerCollection.MustBeCoupled;
                }
            }

            // The cast to the concrete collection type is what reaches AssignCalibrationPorts, and
            // any other implementation would throw InvalidCastException here.
            IPowerSweepPortPowerCollection powerSweepPortPowerCollection =
                PowerSweep.PowerSweepPortPowerCollection;

            ((PowerSweepPortPowerCollection)powerSweepPortPowerCollection).
                AssignCalibrationPorts(existCalPortPowerCollection, true);

            // Caps the channel's maximum points at the cal's point count, so later point changes
            // cannot go beyond the data the cal holds.
            if (!Interpolation && !ExistingCal.PowerSweepSetup.AllValidPortInSinglePower)
            {
                ActionClass.AdjustMaxPoints(ExistingCal.CalPoints);
            }
        }

		/// <summary>
		/// Fills the two ref arguments with the sweep range for the current channel sweep type.
		/// Sweep types that are not listed fall to default and keep whatever values the caller
		/// passed in.
		/// </summary>
		private void GetAppropriateStartStopFreq(
			ref double inStart, ref double inStop)
		{
			switch(this.ChannelSweepType)
			{
				default:
					break;
				// Linear, list and segment sweeps read their range from the frequency sweep,
				// whether CW mode is on or off.
				case SweepTypeEnum.Linear:
				case SweepTypeEnum.List:
				case SweepTypeEnum.SSegment:
					if (ChannelComponents.CwMode.IsCwOn)
					{
						inStart = ChannelComponents.FrequencySweep.StartFreq;
						inStop = ChannelComponents.FrequencySweep.StopFreq;
					}
					else
					{
						inStart = ChannelComponents.FrequencySweep.StartFreq;
						inStop = ChannelComponents.FrequencySweep.StopFreq;
					}
					break;
				// Time and dwell-segment sweeps take their range from the segmented sweep.
				case SweepTypeEnum.Time:
				case SweepTypeEnum.DwellSeg:
					inStart = this.SegSweep.Start;
					inStop = this.SegSweep.Stop;
					break;
				// A power sweep runs at a single frequency, so start and stop get the same value.
				// A power sweep at 1 GHz returns 1 GHz for both.
				case SweepTypeEnum.Power:
					inStart = this.PowerSweep.FrequencyUsed;
					inStop = this.PowerSweep.FrequencyUsed;
					break;

			}
		}

		/// <summary>
		/// Reshapes the channel to match the stored cal only when applyCal is set. PortSelection is
		/// always copied and the base cal is always recalled. generateFreqOnInit is handed to the
		/// frequency-list calculation. Exceptions are logged and not rethrown, so a failure can
		/// leave only part of the setup applied.
		/// </summary>
		internal void RecallCalSetup(bool generateFreqOnInit)
		{
			try
			{
				if (this.applyCal)
				{
					// The channel's sweep type is switched to the cal's type here only when the
					// two are not interchangeable and the cal is not segmented. Time and DwellSeg
					// cals get their sweep type after the segmented setup has run.
					if (!IsCalInterchangable(ChannelSweepType, ExistingCal.CalSweepType) &&
						ExistingCal.CalSweepType != SweepTypeEnum.Time &&
						ExistingCal.CalSweepType != SweepTypeEnum.DwellSeg)
					{
						WorkingChan.CurrentApplication.SweepType = ExistingCal.CalSweepType;
					}
                    // Only linear, list, segment, time, dwell-segment and power cals get a sweep
                    // setup. Any other cal sweep type goes straight on to the flags below.
                    if (ExistingCal.CalSweepType == SweepTypeEnum.Linear ||
                        ExistingCal.CalSweepType == SweepTypeEnum.List ||
                        ExistingCal.CalSweepType == SweepTypeEnum.SSegment)
                    {
                        HandleRecallCalSetupLinearSweep();
                    }
                    else if (ExistingCal.CalSweepType == SweepTypeEnum.Time ||
                        ExistingCal.CalSweepType == SweepTypeEnum.DwellSeg)
                    {
                        HandleRecallCalSetupSegmentedSweep();
                        WorkingChan.CurrentApplication.SweepType = ExistingCal.CalSweepType;
                    }
                    else if (ExistingCal.CalSweepType == SweepTypeEnum.Power)
                    {
						HandleRecallCalSetupPowerSweep();
                    }

					// The frequency limits are clamped to the channel's allowed range after the
					// sweep setup has put the cal's range in place.
					this.ActionClass.AdjustMinMaxFreqs(WorkingChan.MinFreqAllow, WorkingChan.MaxFreqAllow);

					// Asks for a new perform-cal without regeneration and a sweep restart, then
					// computes the frequency list before the cal is told about the frequency
					// change.
					this.CalActionNeeded.SetOn(CalActionBitField.ActionFlag.Cal_NeedNewPerformCalWithNoGeneration);
					this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.RestartSweep);
					((TransmissionReflectionAction)this.ActionClass).CalculateFreqListOnInitialization(generateFreqOnInit);

					this.InformCalOfFreqChange();
					// Only these two instrument models deserialize the Q data on recall.
					if (SysCtrl.NIVNAModel == NIVNAModel.VNA37XXX || SysCtrl.NIVNAModel == NIVNAModel.VNA54XXX)
					{
						this.DeserializeQData();
					}
					this.CalStatus = true;
				}
				this.PortSelection = ExistingCal.PortSelection;

				// With interpolation on, the frequency list is computed again, which is a second
				// time when applyCal was set. Interpolated coefficients are made before the base
				// cal is recalled.
				if (Interpolation)
				{
					((TransmissionReflectionAction)this.ActionClass).CalculateFreqListOnInitialization(generateFreqOnInit);
					this.PerformInterpCalOnRecall();
					this.RecallBaseCal();
				}
				else
				{
					this.RecallBaseCal();
				}

				// Recall ends any hybrid cal and turns off its thru measurement. That also lifts
				// the hybrid check that would otherwise stop InRFCalState from being set to false.
				if (this.inHybridCal)
				{
					this.inHybridCal = false;
					if (this.hybridCal != null)
					{
						((HybridCal)this.HybridCal).CanMeasureThru = false;
					}
				}
			}
			catch (Exception ex)
			{
				MtELWrapper.WriteErrorToEventLog("Exception caught in RecallCalSetup of RFCalibrator.", ex);
			}

		}

		/// <summary>
		/// Copies the stored segments into the frequency-based or index-based segmented sweep, sets
		/// its total points and regenerates its frequency list. It returns the point total that
		/// CloneSegmentList adds up through the ref argument, or 0 when the cal sweep type is
		/// neither Time nor DwellSeg. Exceptions are logged and the total reached so far is
		/// returned.
		/// </summary>
		private int RecallSegmentedSweepCalSetup()
		{
			IISegSweepSetup segmentedSweepSetup = null;
			int totalNumPoints = 0;

			try
			{
				switch (ExistingCal.CalSweepType)
				{
					case SweepTypeEnum.Time:
						IFreqBasedSegmentedSweep freqSegmentedSweep = ChannelComponents.LinearSegmentedSweep.FreqBased;
						segmentedSweepSetup = ((IICommonRFCalParamAccess)ExistingCal).SegSetup;
						HelperFunctions.CloneSegmentList(segmentedSweepSetup.Segments,
							ChannelComponents.LinearSegmentedSweep.FreqBased.Segments,
							SegSweepType.Time, ref totalNumPoints, (SegmentedSweepBase)freqSegmentedSweep, SysCtrl.RENROTIXModel, ChannelComponents);
						((FrequencyBaseSegmentedSweep)ChannelComponents.LinearSegmentedSweep.FreqBased).TotalNumPoints = totalNumPoints;
						// The first segment alone decides the path. A discrete segment builds the
						// list from the coefficient collection's stored frequencies, and a
						// non-discrete one is flagged and generated from the segment definitions.
						// An empty segment list would throw here and be logged.
						if (((IICommonRFCalParamAccess)ExistingCal).SegSetup.Segments[0].IsDiscrete)
						{
							((LinearSegSweep)ChannelComponents.LinearSegmentedSweep).GenerateDiscreteFreqList(this.CoefficientsCollection.FrequencyList);
						}
						else
						{
							((FrequencyBaseSegmentedSweep)ChannelComponents.LinearSegmentedSweep.FreqBased).NeedToGenerateFreqList = true;
							((LinearSegSweep)(ChannelComponents.LinearSegmentedSweep)).GenerateSegFreqList();
						}
						break;

					// Index-based segments always regenerate their frequency list from the segment
					// definitions.
					case SweepTypeEnum.DwellSeg:
						IIndexBasedSegmentedSweep indexSegmentedSweep = ChannelComponents.LinearSegmentedSweep.IndexBased;
						segmentedSweepSetup = ((IICommonRFCalParamAccess)ExistingCal).SegSetup;
						HelperFunctions.CloneSegmentList(segmentedSweepSetup.Segments,
							ChannelComponents.LinearSegmentedSweep.IndexBased.Segments,
							SegSweepType.Index, ref totalNumPoints, (SegmentedSweepBase)indexSegmentedSweep,
							SysCtrl.RENROTIXModel, ChannelComponents);
						((IndexBaseSegmentedSweep)ChannelComponents.LinearSegmentedSweep.IndexBased).TotalNumPoints = totalNumPoints;
						((IndexBaseSegmentedSweep)ChannelComponents.LinearSegmentedSweep.IndexBased).NeedToGenerateFreqList = true;
						((LinearSegSweep)(ChannelComponents.LinearSegmentedSweep)).GenerateSegFreqList();
						break;
				} // end switch (ExistingCal.CalSweepType)

			}
			catch (Exception ex)
			{
				MtELWrapper.WriteErrorToEventLog("Exception caught in RecallSegmentedSweepCalSetup of RFCalibrator.", ex);
			}
			return totalNumPoints;
		}


		/// <summary>
		/// Does nothing when CalExist is false. Otherwise it adjusts the cal type for an
		/// external-ports test set, asks the factory for a fresh BaseCal, marks the cal initiated
		/// and copies error model, port selection and reference impedance from the stored cal.
		/// Failures are logged only.
		/// </summary>
		private void RecallBaseCal()
		{
			try
			{
				if (this.CalExist)
				{
					CalType calType = HelperFunctions.GetAppropriateCalTypeBaseOnExtTestSet(
						ExistingCal.CalType, SysCtrl.Configuration.IsExternalPortsTestSetOn, ExistingCal);

					BaseCal = CalFactory.RecallCal(calType, SysCtrl.NIVNAModel);
					CalInitiated = true;
					BaseCal.ErrorModel = calType;
					BaseCal.CalPort = ExistingCal.PortSelection;
					BaseCal.RefImpedance = ExistingCal.RefImpedance;
				}
			}
			catch (Exception ex)
			{
				MtELWrapper.WriteErrorToEventLog("Exception caught in RecallBaseCal() routine of RFCalibrator", ex);
			}
		}
		#endregion Hybrid routines

		#region private properties requiring passthrough

		/// <summary>Prev Cal Method</summary>
		private CalMethod PrevCalMethod
		{
			get
			{
				return this.CommonRFAccess.PrevNoACCalMethod;
			}
			set
			{
				this.CommonRFAccess.PrevNoACCalMethod = value;
			}
		}

        /// <summary>getter and setter for whether in CalMeasurementState - 
        /// set internal call to set</summary>
		public bool InRFCalMeasurementState
		{
			// The getter reports false when CommonRFAccess is null. The setter writes straight
			// through to it.
			get
			{
				return (CommonRFAccess != null) && CommonRFAccess.InRFCalMeasurementState;
			}
			set
			{
				this.CommonRFAccess.InRFCalMeasurementState = value;
			}
		}

		private bool DoneDataCollection
		{
			get
			{
				return this.CommonRFAccess.DoneDataCollection;
			}
			set
			{
				this.CommonRFAccess.DoneDataCollection = value;
			}
		}

		#endregion private properties requiring passthrough

		#region public properties

		/// <summary>
		/// True only when a hybrid cal object exists, the calibrator is in hybrid mode and that
		/// hybrid cal can still measure thru.
		/// </summary>
		private bool InHybridCalAndCanMeasureThru()
		{
			bool inHybridCalAndValid = false;
			if (this.hybridCal != null && this.InHybridCal && this.hybridCal.CanMeasureThru)
			{
				inHybridCalAndValid = true;
			}
			return inHybridCalAndValid;
		}

        /// <summary>Is In RF Cal/DataCollection State?
        /// also sets/resets calibration, affecting other calibration state parameters</summary>
		public bool InRFCalState
		{
			get
			{
				return CommonRFAccess != null && CommonRFAccess.InRFCalState;
			}
			set
			{
				// Entering cal state is refused in troubleshooting mode. Leaving it is refused
				// while a hybrid cal can still measure thru. Both cases throw before any state
				// changes.
				try
				{
					if (value && SysCtrl.Diagnostics.TroubleShooting.InTroubleShootingMode)
					{
						throw new VNAArgumentException(ExceptionEnum.CouldNotInitializeCalibration,
							 "Not Allowed in Troubleshooting.", "Not Allowed.");
					}
					if (!value && this.InHybridCalAndCanMeasureThru())
					{
						throw new VNAArgumentException(ExceptionEnum.HybridOperationNotAllowed,
							"Not Allowed.", "Not Allowed.");
					}

					// Recovery runs only on a real change from true to false. Setting false when
					// it is already false skips this block.
					bool prevState = CommonRFAccess.InRFCalState;
					CommonRFAccess.InRFCalState = value;
					if (prevState != CommonRFAccess.InRFCalState && CommonRFAccess.InRFCalState == false)
					{
						// With an external-ports test set, isolation measurements also count. The
						// previous coefficients are recovered and the base cal is recalled only
						// when a cal exists and no reflection, isolation or forward transmission
						// step finished, which is the case of a cal that was left before anything
						// was measured.
						if (SysConfig.IsExternalPortsTestSetOn)
						{
							if (this.CalExist &&
								!this.measurementCompleteBitField[(int)CalMeasurementBitFieldCollection.Index.FwdRef].AnyOn() &&
								!this.measurementCompleteBitField[(int)CalMeasurementBitFieldCollection.Index.RevRef].AnyOn() &&
								!this.measurementCompleteBitField[(int)CalMeasurementBitFieldCollection.Index.FwdIso].AnyOn() &&
								!this.measurementCompleteBitField[(int)CalMeasurementBitFieldCollection.Index.RevIso].AnyOn() &&
								!this.transMeasurementCompleteBitField[(int)CalTransMeasurementBitFieldCollection.Index.Fwd].AnyOn())
							{
								CommonRFAccess.RecoverCoefficientAfterAbort();
								this.RecallBaseCal(); // With the right cal, we reinitialize.
								// RecallBaseCal sets CalInitiated to true, so it is cleared again
								// and the recovered cal is not treated as a newly started one.
								if (this.CalInitiated)
								{
									this.CalInitiated = false;
								}
							}
						}
						else
						{
							if (this.CalExist &&
								!this.measurementCompleteBitField[(int)CalMeasurementBitFieldCollection.Index.FwdRef].AnyOn() &&
								!this.measurementCompleteBitField[(int)CalMeasurementBitFieldCollection.Index.RevRef].AnyOn() &&
								!this.transMeasurementCompleteBitField[(int)CalTransMeasurementBitFieldCollection.Index.Fwd].AnyOn())
							{
								CommonRFAccess.RecoverCoefficientAfterAbort();
								this.RecallBaseCal(); // With the right cal, we reinitialize.
								if (this.CalInitiated)
								{
									this.CalInitiated = false;
								}
							}
						}

						// Hybrid mode is dropped once its thru can no longer be measured.
						if (this.inHybridCal && !((HybridCal)this.HybridCal).CanMeasureThru)
						{
							this.inHybridCal = false;
						}
					}

					// CalStatus stays off while in cal state. On leaving, it goes back to the
					// status saved before the cal started, unless a completion handler has set
					// inProcessingCalComplete, because those handlers set CalStatus themselves.
					if (CommonRFAccess.InRFCalState)
					{
						this.CalStatus = false;
					}
					else if (this.CalExist && !this.inProcessingCalComplete)
					{
						this.CalStatus = CommonRFAccess.CalStatusBeforeCalStart;
					}
				}
				catch (VNAArgumentException ex)
				{
					throw ex;
				}
			}
		}

		/// <summary>
		/// A non-response cal type becomes response when isLRXCal(method) holds. Response types
		/// pass through unchanged.
		/// </summary>
		private CalType CheckAppropriateCalType(CalType type, CalMethod method)
		{
			CalType rplyType = type;
			if (type != CalType.CalType_RESPONSE &&
				isLRXCal(method))
			{
				rplyType = CalType.CalType_RESPONSE;
			}
			return rplyType;
		}
		/// <summary>
		/// Under the same condition as CheckAppropriateCalType, the method is replaced with LRM, so
		/// each method has a matching cal type.
		/// </summary>
		private CalMethod CheckAppropriateCalMethod(CalMethod method, CalType type)
		{
			CalMethod rplyMethod = method;

			if (type != CalType.CalType_RESPONSE &&
				isLRXCal(method))
			{
				rplyMethod = CalMethod.LRM;
			}
			return rplyMethod;
		}

		/// <summary>Cal Method</summary>
		public CalMethod CalMethod
		{
			get
			{
				return CommonRFAccess.CalMethod;
			}
			set
			{
				// Setting the current value again does nothing, and no CalMethodEvent is raised.
				if (value != CommonRFAccess.CalMethod)
				{
					try
					{
						// The previous method is saved only when it is not an autocal method, so
						// PrevCalMethod keeps the last manual method across autocal use.
						if (!CheckIFAutocal(CommonRFAccess.CalMethod))
						{
							PrevCalMethod = CommonRFAccess.CalMethod;
						}
						CommonRFAccess.CalMethod = value;
						this.CalActionNeeded.SetOn(CalActionBitField.ActionFlag.Cal_CalMethod |
							CalActionBitField.ActionFlag.Cal_ErrCorrectionAttn);
						this.CheckNeededAction();
						if (!IsAutoCal)
						{
							this.InternalActiveCal.UpdateConnectors();
						}
						// Now set the cal type.
						CalType tempType = this.InternalActiveCal.CheckAppropriateCalType();
						if (tempType != this.CalType)
						{
							this.CalType = tempType;
						}
						// A method change drops any cal already started or completed, so the next
						// cal starts from the beginning.
						this.CalInitiated = false;
						this.calComplete = false;
						if (!IsAutoCal)
						{
							this.InternalActiveCal.UpdateConnectors();
						}
					}
					catch (Exception ex)
					{
						MtELWrapper.WriteErrorToEventLog("Exception in RFCalibrator.CalMethod: ", ex);
						throw ex;
					}
					finally
					{
						// The event reports the method read back after the change, and it is
						// raised even when a step above threw.
						if (CalMethodEvent != null)
						{
							this.CalMethodEvent(this, new ThreeParamEventArgs<CalMethod>(this.CalMethod, ActionClass.ChannelNumber, ActionClass.AppName));
						}
					}
				}
			}
		}

		internal void UpdateConnectors()
		{
			this.InternalActiveCal.UpdateConnectors();
		}

		/// <summary> Line Type </summary>
		public LineType LineType
		{
			get
			{
				return CommonRFAccess.LineType;
			}
			set
			{
				try
				{
					// The connectors are updated after the line type is stored, so the cal kit
					// follows the new type.
					CommonRFAccess.LineType = value;

					// And may need to set the cal kit.
					this.InternalActiveCal.UpdateConnectors();

					// Now set the load type.
					if (value == LineType.MicroStrip)
					{
						this.LoadType = LoadType.FixedLoad;
					}

                    this.CalActionNeeded.SetOn(CalActionBitField.ActionFlag.Cal_LineType |
                        CalActionBitField.ActionFlag.Cal_ErrCorrectionAttn);

					this.CheckNeededAction();
				}
				catch (Exception ex)
				{
					MtELWrapper.WriteErrorToEventLog("Exception in RFCalibrator.LineType: ", ex);
					throw ex;
				}
				finally
				{
					// The event carries the requested value and is raised on every set, including
					// failed ones.
					if (this.LineTypeEvent != null)
					{
						this.LineTypeEvent(this,
							new ThreeParamEventArgs<LineType>(value, ActionClass.ChannelNumber, ActionClass.AppName));
					}
				}
			}
		}

		private CalType MainCalType
		{
			get
			{
				return CommonRFAccess.MainCalType;
			}
		}

		/// <summary> Cal Type </summary>
		public CalType CalType
		{
			get
			{
				return this.CommonRFAccess.CalType;
			}
			set
			{
				try
				{
					// This change flag does not decide whether the event fires, because the event
					// is raised in finally on every set. Together with a method mismatch, it only
					// decides whether the base cal is set up again below.
					bool throwEvent = false;
					if (value != CommonRFAccess.CalType)
					{
						throwEvent = true;
					}
					CommonRFAccess.CalType = value;
					this.CalActionNeeded.SetOn(CalActionBitField.ActionFlag.Cal_CalType);
					this.CheckNeededAction();

					// With no BaseCal, only the stored type, the flags and the event change.
					if (this.BaseCal != null)
					{
						if (this.BaseCal.calMethod != this.CalMethod || throwEvent)
						{
							// During a cal that has already started, the base cal is initialized
							// again and the kit is set up. Otherwise the error model is set to
							// MainCalType, the base cal is initialized if needed, and the kit
							// setup is skipped in preset state or inside cal options.
							if (this.InRFCalState && this.CommonRFAccess.CalInitiated)
							{
								this.CommonRFAccess.InitializeBaseCal();
								this.InternalActiveCal.SetupCalKit(this.BaseCal);
							}
							else
							{
								this.BaseCal.ErrorModel = MainCalType;
								if (!this.CommonRFAccess.CalInitiated)
								{
									this.CommonRFAccess.InitializeBaseCal();
								}
								// A failed kit setup is logged only, so the type change still
								// stands.
								try
								{
									if (!((SystemControl)this.SysCtrl).IsInPresetState && !this.inCalOptions)
									{
										this.InternalActiveCal.SetupCalKit(this.BaseCal);
									}
								}
								catch (Exception ex)
								{
									MtELWrapper.WriteErrorToEventLog("Exception caught when trying to SetupCalKit.", ex);
								}
							}
						}
						else
						{
							// With no change and a matching method, the same update runs: error
							// model set, base cal initialized if needed, and kit set up outside
							// preset and cal options.
							this.BaseCal.ErrorModel = MainCalType;
							if (!this.CommonRFAccess.CalInitiated)
							{
								this.CommonRFAccess.InitializeBaseCal();
							}
							try
							{
								if (!((SystemControl)this.SysCtrl).IsInPresetState && !this.inCalOptions)
								{
									this.InternalActiveCal.SetupCalKit(this.BaseCal);
								}
							}
							catch (Exception ex)
							{
								MtELWrapper.WriteErrorToEventLog("Exception caught when trying to SetupCalKit.", ex);
							}
						}
					}
				}
				catch (Exception ex)
				{
					MtELWrapper.WriteErrorToEventLog("Exception in RFCalibrator.Caltype: ", ex);
					throw ex;
				}
				finally
				{
					if (this.CalTypeEvent != null)
					{
						// The event reports the stored CalType read back after the set.
						this.CalTypeEvent(this,
							new ThreeParamEventArgs<CalType>(CalType, ActionClass.ChannelNumber, ActionClass.AppName));
					}
				}
			}
		}

		/// <summary>MicrostripKit</summary>
		public IMicroStripKit MicrostripParam
		{
			get
			{
				return CommonRFAccess.MicrostripParams;
			}
		}

		/// <summary> Microstrip Kit ID </summary>
		public CalKitConst.MicrostripKitId MicrostripKitId
		{
			get
			{
				return CommonRFAccess.MicrostripKitId;
			}
			set
			{
				CommonRFAccess.MicrostripKitId = value;
			}
		}

		/// <summary> Load Type </summary>
		public LoadType LoadType
		{
			get
			{
				return InternalActiveCal.LoadType;
			}
			set
			{
				try
				{
					// Only a real change is applied. Only Port1's sliding-load setting follows the
					// load type, and it is on only for SlidingLoad50OhmOnly.
					if (value != this.InternalActiveCal.LoadType)
					{
						this.InternalActiveCal.LoadType = value;
						if (this.BaseCal != null)
						{
							if (value == LoadType.SlidingLoad50OhmOnly)
							{
								this.BaseCal.setSlidingLoad(CalPort.Port1, true);
							}
							else
							{
								this.BaseCal.setSlidingLoad(CalPort.Port1, false);
							}
						}
					}
				}
				catch (Exception ex)
				{
					MtELWrapper.WriteErrorToEventLog("Exception in RFCalibrator.LoadType: ", ex);
					throw ex;
				}
				finally
				{
					// LoadTypeEvent is raised on every set, even one that changes nothing.
					if (this.LoadTypeEvent != null)
					{
						this.LoadTypeEvent(this,
							new ThreeParamEventArgs<LoadType>(this.LoadType, ActionClass.ChannelNumber, ActionClass.AppName));
					}
				}
			}
		}

		/// <summary> Reference Impedance </summary>
		public double RefImpedance
		{
			get
			{
				return CommonRFAccess.RefImpedance;
			}
			set
			{
				try
				{
					CommonRFAccess.RefImpedance = value;
				}
				catch (Exception ex)
				{
					MtELWrapper.WriteErrorToEventLog("Exception in RFCalibrator.RefImpedance: ", ex);
					throw ex;
				}
				finally
				{
					if (this.RefImpedanceEvent != null)
					{
						// The event carries the requested impedance, even when storing it threw.
						this.RefImpedanceEvent(this,
							new ThreeParamEventArgs<double>(value, ActionClass.ChannelNumber, ActionClass.AppName));
					}
				}
			}
		}
		#endregion public properties

		private bool CalInitiated
		{
			get
			{
				return CommonRFAccess.CalInitiated;
			}
			set
			{
				CommonRFAccess.CalInitiated = value;
			}
		}

		private Rendalor.Calibration.BaseCal BaseCal
		{
			get
			{
				return CommonRFAccess.BaseCal;
			}
			set
			{
				CommonRFAccess.BaseCal = value;
			}
		}
		private CalFactory CalFactory
		{
			get
			{
				return CommonRFAccess.CalFactory;
			}
			set
			{
				CommonRFAccess.CalFactory = value;
			}
		}

		/// <summary> Transmission Ports</summary>
		public IDictionary<TransmissionPort, IThruRecipModel> TransmissionPorts
		{
			get
			{
				// In hybrid mode the hybrid cal's transmission-port map is returned instead of the
				// shared one.
				if (inHybridCal)
				{
					return HybridCal.HybridCalTransmissionPorts;
				}
				return CommonRFAccess.TransmissionPorts;
			}
		}

		/// <summary> Include Isolation </summary>
		public bool IncludeIsolation
		{
			get
			{
				return CommonRFAccess.IncludeIsolation;

			}
			set
			{
				try
				{
					CommonRFAccess.IncludeIsolation = value;
					// The value is copied into BaseCal only when a cal exists and a BaseCal is
					// present. The event is raised on every set.
					if (this.CalExist && this.BaseCal != null)
					{
						this.BaseCal.IncludeIsolation = value;
					}
				}
				catch (Exception ex)
				{
					MtELWrapper.WriteErrorToEventLog("Exception in RFCalibrator.IncludeIsolation: ", ex);
					throw (ex);
				}
				finally
				{
					if (this.IncludeIsolationEvent != null)
						this.IncludeIsolationEvent(this,
							new ThreeParamEventArgs<bool>(value,
							ActionClass.ChannelNumber, ActionClass.AppName));
				}
			}
		}

		/// <summary> Calibration Action Needed </summary>
		public CalActionBitField CalActionNeeded
		{
			get
			{
				return calActionNeeded;
			}
			set
			{
				calActionNeeded = value;
			}
		}	

		/// <summary> Existing Cal </summary>
		public ICommonRFCalParams ExistingCal
		{
			get
			{
				return existingCalStructures;
			}
			set
			{
				this.existingCalStructures = value;
			}
		}

		/// <summary> Cal Exist </summary>
		public bool CalExist
		{
			get
			{
				return calExist;
			}
			set
			{
				// Clearing CalExist also clears IsolationMeasured and CalStatus. Setting it to
				// true changes nothing else.
				calExist = value;
				if (!value)
				{
					if (this.IsolationMeasured)
					{
						this.IsolationMeasured = false;
					}
					if (this.CalStatus)
					{
						this.CalStatus = false;
					}
				}
			}
		}


		#endregion

		#region autocal callback methods for assurance
		// Before assurance
		internal void HandleAutocalCompleteBeforeAssureance()
		{
			// Marks the cal complete and sets the Open measurement bit. On real hardware the kit
			// is set up and the cal is performed, while a simulated cal skips both.
			this.calComplete = true;
			this.measurementCompleteBitField[(int)CalMeasurementBitFieldCollection.Index.Open].
				SetOn(CalMeasurementBitField.Flag.Open);
			if (!this.isSimulatedCal)
			{
				this.InternalActiveCal.SetupCalKit(this.BaseCal);
				this.BaseCal.PerformCal();
			}
		}

		/// <summary>
		/// Goes through the IncludeIsolation setter, so BaseCal is updated when a cal exists and
		/// IncludeIsolationEvent is raised.
		/// </summary>
		internal void SetACIsolationMode(bool bMode)
		{
			IsolationMeasured = bMode;
			IncludeIsolation = bMode;
		}

		// After assurance
		internal void HandleAutocalCompleteAfterAssureance()
		{
			try
			{
				// While inProcessingCalComplete is set, the InRFCalState setter does not restore
				// the old CalStatus. The finally clears it again.
				this.inProcessingCalComplete = true;
				// InRFCalState is cleared before CalExist is set, so that setter's recovery check
				// sees the earlier CalExist value.
				this.InRFCalState = false; // Clears away temp coeff.
				this.CalExist = true;
				this.CommonRFAccess.ClearTempCoeff();

				// ExistingCal must exist before AssignExistingCal copies the finished cal into it.
				if (this.ExistingCal == null)
				{
					this.ExistingCal = new CommonRFCalParamAccess(this.ChannelComponents);
				}

				this.AssignExistingCal();

				if (!this.isSimulatedCal)
				{
					this.CalStatus = true;
					this.CommonRFAccess.RecoverDisplaySetup(false);
				}

				// Restore the hold function.
                HoldFunctionEnum state = ((RFCalAC)this.ACParams).HoldStateBeforeCal;
				if (state != SysCtrl.HoldSetup[this.ChanNum].Function)
				{
					// Reestablish state.
					switch (state)
					{
                        case HoldFunctionEnum.Hold:
							SysCtrl.HoldSetup[this.ChanNum].HoldChannel();
							break;
                        case HoldFunctionEnum.Continuous:
							SysCtrl.HoldSetup[this.ChanNum].ContinueChannel();
							break;
                        case HoldFunctionEnum.SingleSweep:
							SysCtrl.HoldSetup[this.ChanNum].SingleSweepHoldChannel();
							break;
					}
				}
				// The application is committed, then the cal-exist action flag is set, then
				// listeners are told the cal is complete.
				SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.Commit();
				this.CalActionNeeded.SetOn(CalActionBitField.ActionFlag.Cal_CalExist);
				if (this.CalCompleteEvent != null)
				{
					this.CalCompleteEvent(this,
						new ThreeParamEventArgs<bool>(this.calComplete, ActionClass.ChannelNumber, ActionClass.AppName));
				}
			}
			catch (Exception ex)
			{
				MtELWrapper.WriteErrorToEventLog("Exception caught in HandleAutocalCompleteAfterAssurance.", ex);
			}
			finally
			{
				this.inProcessingCalComplete = false;
			}
		}

		/// <summary>
		/// A shorter form of the after-assurance path. It does not assign the existing cal, restore
		/// the display or restore the hold state, and it commits before it makes sure ExistingCal
		/// exists.
		/// </summary>
		internal void HandleAutocalCompleteAfterAssureanceAndFirstAdapterRemoval()//autocalAPI listener for AC_COMPLETE_AFTER_ASSURANCE_AND_FIRST_ADAPTER_REMOVAL event.
		{
			try
			{
				this.inProcessingCalComplete = true;
				this.InRFCalState = false; // Clears away temp coeff.
				this.CalExist = true;
				this.CommonRFAccess.ClearTempCoeff();
				SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.Commit();

				if (this.ExistingCal == null)
				{
					this.ExistingCal = new CommonRFCalParamAccess(this.ChannelComponents);
				}

				this.CalActionNeeded.SetOn(CalActionBitField.ActionFlag.Cal_CalExist);
				if (this.CalCompleteEvent != null)
					this.CalCompleteEvent(this,
						new ThreeParamEventArgs<bool>(this.calComplete, ActionClass.ChannelNumber, ActionClass.AppName));
			}
			catch (Exception ex)
			{
				MtELWrapper.WriteErrorToEventLog("Exception caught in HandleAutocalCompleteAfterAssuranceAndFirstAdapterRemoval.", ex);
				this.inProcessingCalComplete = false;
			}
		}

		/// <summary>
		/// Runs the before-assurance and after-assurance steps as one pass. Exceptions are logged
		/// and rethrown, and CalCompleteEvent is raised in finally either way.
		/// inProcessingCalComplete is not set here, so the InRFCalState setter may restore the
		/// pre-cal CalStatus before it is set to true below.
		/// </summary>
		internal void HandleAutocalCalComplete()
		{
			try
			{
				this.calComplete = true;
				this.measurementCompleteBitField[(int)CalMeasurementBitFieldCollection.Index.Open].
					SetOn(CalMeasurementBitField.Flag.Open);
				if (!this.isSimulatedCal)
				{
					this.InternalActiveCal.SetupCalKit(this.BaseCal);
					this.BaseCal.PerformCal();
				}

				this.InRFCalState = false; // Clears away temp coeff.
				this.CalExist = true;

				this.AssignExistingCal();

				if (!this.isSimulatedCal)
				{
					this.CalStatus = true;
					this.CommonRFAccess.RecoverDisplaySetup(false);
				}

				SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.Commit();
				if (this.ExistingCal == null)
				{
					this.ExistingCal = new CommonRFCalParamAccess(this.ChannelComponents);
				}
			}
			catch (Exception ex)
			{
				MtELWrapper.WriteErrorToEventLog("Error in RFCalibrator.HandleAutocalCalComplete. ", ex);
				throw ex;
			}
			finally
			{
				if (this.CalCompleteEvent != null)
					this.CalCompleteEvent(this,
						new ThreeParamEventArgs<bool>(this.calComplete, ActionClass.ChannelNumber, ActionClass.AppName));
			}
		}

		#endregion

        /// <summary>
        /// Acts only while a factory cal is in progress. It sets up the kit, copies the frequency
        /// list into the coefficients, stamps them with the current time and performs the factory
        /// cal before the result is copied into ExistingCal. Failures are logged only.
        /// </summary>
        internal void HandleFactoryCalComplete()
        {
            try
            {
                if (FactoryCalInProgress())
                {

                    calComplete = true;
                    InternalActiveCal.SetupCalKit(this.BaseCal);
                    AssignFreqListToCoeff(CoefficientsCollection);
                    ((CalStatusWithoutDSPTimeStamp)CoefficientsCollection.CalInfo).SetTimeStamp(true, System.DateTime.Now);
                    this.BaseCal.PerformFactoryCal();
                    ((IICommonRFCalParamAccess)this.ExistingCal).AssignExistingCal(this.CommonRFAccess);
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in HandleFactoryCalComplete.", ex);
            }
        }
	}
}
