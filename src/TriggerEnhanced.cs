/*
 * Keeps the trigger state: a trigger mode and a table that routes each of two backplane inputs and
 * four outputs to a backplane line with a line type. Mode changes go through a guarded setter that
 * allows only Internal during RF calibration, receiver calibration or troubleshooting. Each change
 * of the stored mode raises the DSPSystemMeasConfig flag on the shared SysCtrl.ActionClass and
 * then calls SettingChanges. Assignment edits pass a per-trigger line-type check and a
 * line-sharing check before the entry is written back and a matching location or line-type event
 * reaches the client. ValidateTriggerConfigurationbeforeHardwareCommit checks the whole table
 * before it goes to hardware, and the mode and table are carried through serialization and
 * InitializeFromClone.
 */
namespace VallaLio.Impl
{
	using System;
	using System.Collections.Generic;

	using ObneTec;
	using ObneTec.VNAException;
	using System.Runtime.Serialization;

	using ObneTec.MTEnum;

    //This class handles all parameters concerned with triggering.
	[Serializable]
    internal class TriggerEnhanced : MTObjectsWithSystemControl, ITrigger
	{
		// Begin local variables and setting their defaults.
		// These defaults correspond to the hardware's defaults.
		TriggerType manualType = TriggerType.Sweep;
		TriggerType externalType = TriggerType.Sweep;
		TriggerType gpibType = TriggerType.Sweep;
		TriggerMode mode = TriggerMode.Internal;
		bool isTriggerHandshakeOn;
		float delay;
		float minTriggerDelay;
		float maxTriggerDelay = 10.0f; // Some arbitrarily high number, huh?
		bool triggerPostiveEdge;
		bool restoreTriggerModeNeeded;
		int triggerDelayResolution = 9;
		// End local variables and their settings.

		//Begin Methods for new Trigger Parameters
		MTEnum.BackPlaneTriggerLines backplaneTriggerLineSelect = MTEnum.BackPlaneTriggerLines.Selectable;
        /// <summary>
        /// Keyed by trigger, with one entry each for BackPlaneTrigger0, BackPlaneTrigger1 and
        /// Output0 to Output3 once defaults are built. It stays null after construction when
        /// NIVNAModel is not its default value, until TriggerAssignmentCollection is first read.
        /// </summary>
        IDictionary<Triggers, TriggerAssignment> triggerAssignments;

		private bool RestoreTriggerModeNeeded
		{
			get
			{
				return this.restoreTriggerModeNeeded;
			}
			set
			{
				this.restoreTriggerModeNeeded = value;

			}
		}

		/// <summary>
		/// The too-fast subscription is made for every model, but the assignment table is built
		/// here only when NIVNAModel equals its default value; for other models the
		/// TriggerAssignmentCollection getter builds the same defaults on first read.
		/// </summary>
		public TriggerEnhanced(SystemControl sysControl): base(sysControl)
		{
            this.SysCtrl.DisplayInfoUtil.TriggerTooFastEvent += new EventHandler<OneParamEventArg<DisplayInfoType>>(this.DisplayInfoUtil_TriggerTooFastEvent);
            if (this.SysCtrl.NIVNAModel == default(NIVNAModel))
			{
				this.triggerAssignments = new Dictionary<Triggers, TriggerAssignment>();
				this.SetDefaults();
			}
		}
		/// <summary>
		/// The mode goes through the guarded setter, which takes Internal in calibration and
		/// troubleshooting states alike, before the assignments are reset.
		/// </summary>
		public void SetToDefault()
		{
			this.TriggerMode = TriggerMode.Internal;
            // Assignments are reset only under the same model condition the constructor uses, and
            // the reset goes through SetLocationandLineTypeinCollection, so the client gets a
            // location and a line-type event for each of the six triggers.
            if (this.SysCtrl.NIVNAModel == default(NIVNAModel))
            {

                SetAllInputsImmediate();
                SetAllOutputsNotExported();
            }                 
		}

		/// <summary>
		/// Adds the six default entries: both backplane inputs on line NA and all four outputs on
		/// line NC, each with line type NA and marked valid. Dictionary.Add throws on a key that is
		/// already present, so this runs only on a newly created table, as it does at every call
		/// site here.
		/// </summary>
		void SetDefaults()
		{
			TriggerAssignment assignment = new TriggerAssignment(true);
			if (triggerAssignments != null)
			{
				// Backplane Trigger 0
				assignment.Trigger = Triggers.BackPlaneTrigger0;
				assignment.TriggerLine = MTEnum.BackPlaneTriggerLines.NA;
				assignment.TriggerLineType = TriggerPXILineType.NA;
				assignment.IsTriggerAssignmentValid = ValidTriggerAssignment.Yes;
				triggerAssignments.Add(assignment.Trigger, assignment);
				// Backplane Trigger 1
				assignment.Trigger = Triggers.BackPlaneTrigger1;
				assignment.TriggerLine = MTEnum.BackPlaneTriggerLines.NA;
				assignment.TriggerLineType = TriggerPXILineType.NA;
				assignment.IsTriggerAssignmentValid = ValidTriggerAssignment.Yes;
				triggerAssignments.Add(assignment.Trigger, assignment);
				// Output 0
				assignment.Trigger = Triggers.Output0;
				assignment.TriggerLine = MTEnum.BackPlaneTriggerLines.NC;
				assignment.TriggerLineType = TriggerPXILineType.NA;
				assignment.IsTriggerAssignmentValid = ValidTriggerAssignment.Yes;
				triggerAssignments.Add(assignment.Trigger, assignment);
				// Output 1
				assignment.Trigger = Triggers.Output1;
				assignment.TriggerLine = MTEnum.BackPlaneTriggerLines.NC;
				assignment.TriggerLineType = TriggerPXILineType.NA;
				assignment.IsTriggerAssignmentValid = ValidTriggerAssignment.Yes;
				triggerAssignments.Add(assignment.Trigger, assignment);
				// Output 2
				assignment.Trigger = Triggers.Output2;
				assignment.TriggerLine = MTEnum.BackPlaneTriggerLines.NC;
				assignment.TriggerLineType = TriggerPXILineType.NA;
				assignment.IsTriggerAssignmentValid = ValidTriggerAssignment.Yes;
				triggerAssignments.Add(assignment.Trigger, assignment);
				// Output 3
				assignment.Trigger = Triggers.Output3;
				assignment.TriggerLine = MTEnum.BackPlaneTriggerLines.NC;
				assignment.TriggerLineType = TriggerPXILineType.NA;
				assignment.IsTriggerAssignmentValid = ValidTriggerAssignment.Yes;
				triggerAssignments.Add(assignment.Trigger, assignment);
			}
		}
		/// <summary>
		/// Forwards the too-fast notice to the client, with the severity taken from the event
		/// argument and the text from configTriggerTooFastMessage.
		/// </summary>
		private void DisplayInfoUtil_TriggerTooFastEvent(object sender, OneParamEventArg<DisplayInfoType> e)
		{
			this.SysCtrl.InformClientOfDisplayMessage(this.configTriggerTooFastMessage(), e.Arg1);
		}

		string configTriggerTooFastMessage()
		{
			string message = String.Empty;
			return message;
		}

		bool AnyChannelHasExtSrcFastTrigger()
		{
			return false;
		}

		void CheckAndSetChannelExtSrcFastTriggerToDisable()
		{
		}
		#region ITrigger Members

		public TriggerMode TriggerMode
		{
			get
			{
				return mode;
			}
			// oldMode ends up holding the mode to keep, and the finally block applies it. Example:
			// the mode is not Internal, the system is in troubleshooting and a non-Internal value
			// is requested; oldMode becomes Internal before the throw, so the finally block still
			// switches to Internal, raises the action flag and fires the event, and only then does
			// the exception reach the caller.
			set
			{
				TriggerMode oldMode = this.mode;
				try
				{
					// Requesting the current mode changes nothing, but the finally block still
					// fires TriggerModeChangeEvent with the unchanged mode.
					if (this.mode != value)
					{
						// Calibration states are checked only outside troubleshooting; in
						// troubleshooting only Internal is accepted, whatever the calibration
						// state.
						if (this.SysCtrl.IsInTroubleshootingState == false)
						{
							// During RF or receiver calibration, switching away from Internal is
							// refused. Switching to Internal is allowed.
							if (this.SysCtrl.AnyChannelInRFCalState())
							{
								if (value != TriggerMode.Internal)
								{
									throw new VNASystemException(VNAException.ExceptionEnum.SystemError, "Not allowed to change Trigger Mode while in RFCalState.", "Not allowed.");
								}
								else
								{
									oldMode = value;
								}
							}
							else
							{
                                if (SysCtrl.AnyChannelInRcvrCalState())
								{
									if (value != TriggerMode.Internal)
									{
										throw new VNASystemException(VNAException.ExceptionEnum.SystemError, "Not allowed to change Trigger Mode during rcvr cal.", "Not allowed.");
									}
									else
									{
										oldMode = value;
									}
								}
								else
								{
									oldMode = value;
								}
							}
						}
						else
						{
							oldMode = TriggerMode.Internal;
							if (value != TriggerMode.Internal)
							{
								throw new VNASystemException(VNAException.ExceptionEnum.SystemError, "Only Internal Trigger is allowed in Troubleshooting.", "Not allowed.");
							}
						}
					}
				}
				catch (VNASystemException vne)
				{ throw vne; }
				catch (Exception e)
				{
					MtELWrapper.WriteErrorToEventLog("Exception caught in trying to change triggerMode.", e);
				}
				finally
				{
					// Hardware is told to reconfigure only when the stored mode really changes,
					// and the mode is stored before the flag is raised and SettingChanges is
					// called.
					if (this.mode != oldMode)
					{
						mode = oldMode;
                        SysCtrl.ActionClass.ActionFlag.SetOn(ActionClass.ActionBitField.Flag.DSPSystemMeasConfig);                        
						SysCtrl.ActionClass.SettingChanges();
					}
					// This fires on every pass through the setter, including refused requests, so
					// listeners always receive the mode that is actually stored.
					if (this.TriggerModeChangeEvent != null)
					{
						this.TriggerModeChangeEvent(this, new OneParamEventArg<TriggerMode>(this.mode));
					}
				}
			}
		}

		public TriggerType ManualTriggerType
		{
			get
			{
				return manualType;
			}
			set
			{

			}
		}

		public TriggerType ExternalTriggerType
		{
			get
			{
				return externalType;
			}
			set
			{

			}
		}

		public TriggerType GPIBTriggerType
		{
			get
			{
				return gpibType;
			}
			set
			{
			}
		}

		public float TriggerDelay
		{
			get
			{
				return delay;
			}
			set
			{
			}
		}

		public bool IsTriggerHandshakeOn
		{
			get
			{
				return isTriggerHandshakeOn;
			}
			set
			{
			}
		}

		public bool TriggerPostiveEdge
		{
			get
			{
				return false; // We always use negative edge trigger.
			}
			set
			{
			}
		}

		public void StartTrigger()
		{
			// Asks for a triggered sweep the same way the mode setter asks for reconfiguration: it
			// raises the SendTriggerSweep flag on the shared ActionClass and then calls
			// SettingChanges.
			SysCtrl.ActionClass.ActionFlag.SetOn(ActionClass.ActionBitField.Flag.SendTriggerSweep);
			SysCtrl.ActionClass.SettingChanges();
		}

		public event EventHandler<OneParamEventArg<TriggerMode>> TriggerModeChangeEvent;
		public event EventHandler<OneParamEventArg<TriggerType>> ManualTriggerTypeChangeEvent;
		public event EventHandler<OneParamEventArg<TriggerType>> ExternalTriggerTypeChangeEvent;
		public event EventHandler<OneParamEventArg<TriggerType>> GPIBTriggerTypeChangeEvent;		
		public event EventHandler<OneParamEventArg<float>> TriggerDelayChangeEvent;
		public event EventHandler<OneParamEventArg<bool>> TriggerHandshakeChangeEvent;
		public event EventHandler<OneParamEventArg<bool>> TriggerPostiveEdgeChangeEvent;
		public event EventHandler<OneParamEventArg<DisplayInfoType>> GPIBTriggerTooFastEvent;

		public event EventHandler<OneParamEventArg<MTEnum.BackPlaneTriggerLines>> BackPlaneSelectionEvent;
		/// <summary>
		/// From here to EndofStepTriggerLineTypeChanged, each event belongs to one trigger:
		/// StartSweep to BackPlaneTrigger0, StartStep to BackPlaneTrigger1, ReadyforStart to
		/// Output0, ReadyforStepSweep to Output1, EndofSweep to Output2 and EndofStep to Output3.
		/// The Location events carry TriggerLine and the LineType events carry TriggerLineType.
		/// </summary>
		public event EventHandler<OneParamEventArg<MTEnum.BackPlaneTriggerLines>> StartSweepTriggerLocationChanged;
		public event EventHandler<OneParamEventArg<MTEnum.BackPlaneTriggerLines>> StartStepTriggerLocationChanged;
		public event EventHandler<OneParamEventArg<MTEnum.BackPlaneTriggerLines>> ReadyforStartTriggerLocationChanged;
		public event EventHandler<OneParamEventArg<MTEnum.BackPlaneTriggerLines>> ReadyforStepSweepTriggerLocationChanged;
		public event EventHandler<OneParamEventArg<MTEnum.BackPlaneTriggerLines>> EndofSweepTriggerLocationChanged;
		public event EventHandler<OneParamEventArg<MTEnum.BackPlaneTriggerLines>> EndofStepTriggerLocationChanged;
		public event EventHandler<OneParamEventArg<TriggerPXILineType>> StartSweepTriggerLineTypeChanged;
		public event EventHandler<OneParamEventArg<TriggerPXILineType>> StartStepTriggerLineTypeChanged;
		public event EventHandler<OneParamEventArg<TriggerPXILineType>> ReadyforStartTriggerLineTypeChanged;
		public event EventHandler<OneParamEventArg<TriggerPXILineType>> ReadyforStepSweepTriggerLineTypeChanged;
		public event EventHandler<OneParamEventArg<TriggerPXILineType>> EndofSweepTriggerLineTypeChanged;
		public event EventHandler<OneParamEventArg<TriggerPXILineType>> EndofStepTriggerLineTypeChanged;

		/// <summary>
		/// Raised by ValidateTriggerConfigurationbeforeHardwareCommit with false and the first
		/// trigger that failed; a passing check sends the configuration without raising it.
		/// </summary>
		public event EventHandler<TwoParamEventArgs<bool, Triggers>> HardwareCommitStatus;
        #endregion

		private float validateTriggerDelay(float delay)
		{
            float newDelay = 0.0f;
			return newDelay;
		}

		public void BackupTriggerModeIfNeeded()
		{
            
		}

		public void RestoreTriggerModeIfNeeded()
		{
			
		}

		/// <summary>
		/// With checkRFState true, the mode is forced to Internal only while a channel is in RF
		/// calibration; with false, it is forced whenever it is not already Internal. A warning
		/// reaches the client before the change, and the change goes through the guarded setter, so
		/// it raises the action flag and fires the mode event.
		/// </summary>
		internal void CheckIfNeedToSetToInternal(bool checkRFState)
		{
			if (this.TriggerMode != TriggerMode.Internal)
			{
				if (checkRFState == true)
				{
					if (this.SysCtrl.AnyChannelInRFCalState() == true)
					{
						this.SysCtrl.InformClientOfDisplayMessage("Changing trigger mode to Internal in RFCalState.", DisplayInfoType.Warning);
						this.TriggerMode = TriggerMode.Internal;
					}
				}
				else
				{
					this.SysCtrl.InformClientOfDisplayMessage("Changing trigger mode to Internal.", DisplayInfoType.Warning);
					this.TriggerMode = TriggerMode.Internal;
				}
			}
		}
        #region New Trigger Parameters
        public IDictionary<MTEnum.BackPlaneTriggerLines, IBackPlaneTriggers> BackPlaneTriggers => null;

        public IDictionary<Triggers, TriggerAssignment> TriggerAssignmentCollection
        {
            get
            {
                // Reading the collection never returns null: a missing table is created and filled
                // with the six defaults on first access.
                if (triggerAssignments == null)
                {
                    triggerAssignments = new Dictionary<Triggers, TriggerAssignment>();
                    SetDefaults();
                }
                return triggerAssignments;
            }
            // Stores the reference it is given, including null, in which case the next read
            // rebuilds the defaults.
            set { triggerAssignments = value; }
        }
        #endregion

        /// <summary>
        /// Only the two backplane inputs have client events; for any other trigger nothing is
        /// raised. The locationLineType argument chooses between the location event and the
        /// line-type event.
        /// </summary>
        void HandleSendingInputLocationLineTypeEvents(TriggerLocationLineType locationLineType,ref TriggerAssignment triggerAssignment)
		{
			if (locationLineType == TriggerLocationLineType.Location)
			{
				if (triggerAssignment.Trigger == Triggers.BackPlaneTrigger0)
				{
					if (this.StartSweepTriggerLocationChanged != null)
						this.StartSweepTriggerLocationChanged(this, new OneParamEventArg<MTEnum.BackPlaneTriggerLines>(triggerAssignment.TriggerLine));
				}
				else if (triggerAssignment.Trigger == Triggers.BackPlaneTrigger1)
				{
					if (this.StartStepTriggerLocationChanged != null)
						this.StartStepTriggerLocationChanged(this, new OneParamEventArg<MTEnum.BackPlaneTriggerLines>(triggerAssignment.TriggerLine));
				}
			}
			else if (locationLineType == TriggerLocationLineType.LineType)
			{
				if (triggerAssignment.Trigger == Triggers.BackPlaneTrigger0)
				{
					if (this.StartSweepTriggerLineTypeChanged != null)
						this.StartSweepTriggerLineTypeChanged(this, new OneParamEventArg<TriggerPXILineType>(triggerAssignment.TriggerLineType));
				}
				else if (triggerAssignment.Trigger == Triggers.BackPlaneTrigger1)
				{
					if (this.StartStepTriggerLineTypeChanged != null)
						this.StartStepTriggerLineTypeChanged(this, new OneParamEventArg<TriggerPXILineType>(triggerAssignment.TriggerLineType));
				}
			}
			
		}
		/// <summary>
		/// Raises the location event for the output held in the assignment; triggers that are not
		/// outputs raise nothing.
		/// </summary>
		void HandleSendingOutputLocationEvents(ref TriggerAssignment triggerAssignment)
		{
			if (triggerAssignment.Trigger == Triggers.Output0)
			{
				if (this.ReadyforStartTriggerLocationChanged != null)
					this.ReadyforStartTriggerLocationChanged(this, new OneParamEventArg<MTEnum.BackPlaneTriggerLines>(triggerAssignment.TriggerLine));
			}
			else if (triggerAssignment.Trigger == Triggers.Output1)
			{
				if (this.ReadyforStepSweepTriggerLocationChanged != null)
					this.ReadyforStepSweepTriggerLocationChanged(this, new OneParamEventArg<MTEnum.BackPlaneTriggerLines>(triggerAssignment.TriggerLine));
			}
			else if (triggerAssignment.Trigger == Triggers.Output2)
			{
				if (this.EndofSweepTriggerLocationChanged != null)
					this.EndofSweepTriggerLocationChanged(this, new OneParamEventArg<MTEnum.BackPlaneTriggerLines>(triggerAssignment.TriggerLine));
			}
			else if (triggerAssignment.Trigger == Triggers.Output3)
			{
				if (this.EndofStepTriggerLocationChanged != null)
					this.EndofStepTriggerLocationChanged(this, new OneParamEventArg<MTEnum.BackPlaneTriggerLines>(triggerAssignment.TriggerLine));
			}
		}
		/// <summary>
		/// Raises the line-type event for the output, following the same trigger-to-event mapping
		/// as HandleSendingOutputLocationEvents.
		/// </summary>
		void HandleSendingOutputLineTypeEvents(ref TriggerAssignment triggerAssignment)
		{
			if (triggerAssignment.Trigger == Triggers.Output0)
			{
				if (this.ReadyforStartTriggerLineTypeChanged != null)
					this.ReadyforStartTriggerLineTypeChanged(this, new OneParamEventArg<TriggerPXILineType>(triggerAssignment.TriggerLineType));
			}
			else if (triggerAssignment.Trigger == Triggers.Output1)
			{
				if (this.ReadyforStepSweepTriggerLineTypeChanged != null)
					this.ReadyforStepSweepTriggerLineTypeChanged(this, new OneParamEventArg<TriggerPXILineType>(triggerAssignment.TriggerLineType));
			}
			else if (triggerAssignment.Trigger == Triggers.Output2)
			{
				if (this.EndofSweepTriggerLineTypeChanged != null)
					this.EndofSweepTriggerLineTypeChanged(this, new OneParamEventArg<TriggerPXILineType>(triggerAssignment.TriggerLineType));
			}
			else if (triggerAssignment.Trigger == Triggers.Output3)
			{
				if (this.EndofStepTriggerLineTypeChanged != null)
					this.EndofStepTriggerLineTypeChanged(this, new OneParamEventArg<TriggerPXILineType>(triggerAssignment.TriggerLineType));
			}
		}
		/// <summary>
		/// A trigger routed to a real backplane line needs a line type before hardware can be
		/// configured; NA, NC and Selectable count as not routed, so their line type is not
		/// checked.
		/// </summary>
		public bool ValidateTriggerConfigurationbeforeHardwareCommit()
		{
			bool isValidConfig = true;
			// The field is read directly rather than through TriggerAssignmentCollection, so the
			// table must already exist when this is called.
			foreach (KeyValuePair<Triggers, TriggerAssignment> de in this.triggerAssignments)
			{
				if (de.Value.TriggerLine != MTEnum.BackPlaneTriggerLines.NA && de.Value.TriggerLine != MTEnum.BackPlaneTriggerLines.NC && de.Value.TriggerLine != MTEnum.BackPlaneTriggerLines.Selectable)
				{
					if (de.Value.TriggerLineType == TriggerPXILineType.NA)
					{
						isValidConfig = false;
						if (this.HardwareCommitStatus != null)
							this.HardwareCommitStatus(this, new TwoParamEventArgs<bool, Triggers>(false, de.Value.Trigger));
						// Only the first bad entry is reported; the loop stops there and nothing
						// is sent to hardware.
						break;
					}
				}
			}
			if (isValidConfig)
				this.SendTriggeringConfigurationtoHardware();

			return isValidConfig;
		}
		public void SendTriggeringConfigurationtoHardware()
		{
			// Uses the same reconfiguration flag as a change of trigger mode, so the assignment
			// table and the mode reach hardware on the same path.
			this.SysCtrl.ActionClass.ActionFlag.SetOn(Impl.ActionClass.ActionBitField.Flag.DSPSystemMeasConfig);
			this.SysCtrl.ActionClass.SettingChanges();
		}
		/// <summary>
		/// Runs two checks in order, the allowed line type for the trigger and then the
		/// line-sharing rule for its category, and writes the entry into the table only when both
		/// pass. Because the assignment is passed by ref, the IsTriggerAssignmentValid value set
		/// during the checks is returned to the caller even when the result is false.
		/// </summary>
		public bool ValidateTriggerAssignmentandAddifSuccessful(TriggerLocationLineType locationLineType, ref TriggerAssignment triggerAssignment)
		{
			bool IsSuccessful = false;
			if (ValidateTriggerConfig(ref triggerAssignment))
			{
				if (triggerAssignment.TriggerCategory == TriggerCategory.Input)
				{
					if (ApplyMultipleInputSignalsFromSingleTerminalRule(ref triggerAssignment))
					{
						// Remove then Add replaces the stored entry with the caller's values
						// without Add throwing on the existing key.
						this.triggerAssignments.Remove(triggerAssignment.Trigger);
						this.triggerAssignments.Add(triggerAssignment.Trigger, triggerAssignment);
						IsSuccessful = true;

						//fire the respective events based on the location and Line Type for the Client
						HandleSendingInputLocationLineTypeEvents(locationLineType,ref triggerAssignment);
					}
					else
						IsSuccessful = false;
				}
				else if (triggerAssignment.TriggerCategory == TriggerCategory.Output)
				{
					if (ApplyMultipleOutSignalsToSingleTerminalRule(ref triggerAssignment))
					{
						this.triggerAssignments.Remove(triggerAssignment.Trigger);
						this.triggerAssignments.Add(triggerAssignment.Trigger, triggerAssignment);
						IsSuccessful = true;
						
						
						//fire the respective events based on the location and Line Type for the Client
						if (locationLineType == TriggerLocationLineType.Location)
						{
							HandleSendingOutputLocationEvents(ref triggerAssignment);
						}
						else if (locationLineType == TriggerLocationLineType.LineType)
						{
							HandleSendingOutputLineTypeEvents(ref triggerAssignment);
						}
					}
					else
						IsSuccessful = false;
				}
				else
				{
					// An assignment whose category is neither Input nor Output is rejected and
					// leaves the table unchanged.
					IsSuccessful = false;
				}
			}
			else
				IsSuccessful = false;

			return IsSuccessful;
		}

		bool ApplyMultipleInputSignalsFromSingleTerminalRule(ref TriggerAssignment triggerAssignment)
		{
			bool assignmentPass=false;
			assignmentPass = ValidateCasesTwoandFour(ref triggerAssignment,TriggerCategory.Input);
			return assignmentPass;
		}
		bool ApplyMultipleOutSignalsToSingleTerminalRule(ref TriggerAssignment triggerAssignment)
		{
			bool assignmentPass = false;
			assignmentPass = ValidateCasesTwoandFour(ref triggerAssignment, TriggerCategory.Output);
			return assignmentPass;
		}
		bool ApplyInputandOutputSignalToSingleTerminalRule(ref TriggerAssignment triggerAssignment)
		{
			bool assignmentPass = false;

			return assignmentPass;
		}

		/// <summary>
		/// Decides whether the new assignment can share its backplane line with the entries already
		/// in the table. An entry on the same line for the same trigger is skipped. An entry of the
		/// other category, or an entry of this category with a conflicting line type, rejects the
		/// assignment. Example: two outputs on one line, one rising_edge and one falling_edge, are
		/// rejected; if both are rising_edge, or one is NA, the first such match accepts at once.
		/// </summary>
		bool ValidateCasesTwoandFour(ref TriggerAssignment triggerAssignment, TriggerCategory triggerCategory)
		{
			bool assignmentPass = false;
			if (triggerAssignments != null)
			{
				// An empty table accepts the assignment and adds it here; the caller then removes
				// and re-adds the same key, which leaves one entry.
				if (triggerAssignments.Count == 0)
				{
					triggerAssignment.IsTriggerAssignmentValid = ValidTriggerAssignment.No;
					this.triggerAssignments.Add(triggerAssignment.Trigger, triggerAssignment);
					return true;
				}
				foreach (KeyValuePair<Triggers, TriggerAssignment> kvp in this.triggerAssignments)
				{
					// An entry on a different line sets the result to pass. Once the loop ends,
					// the result reflects the last entry that was not skipped, because a match on
					// the same line either returns or breaks.
					if (kvp.Value.TriggerLine == triggerAssignment.TriggerLine)
					{
						//Skip the case if the two signals are the same trigger
						if (kvp.Value.Trigger == triggerAssignment.Trigger)
							continue;
						else if (kvp.Value.TriggerCategory == triggerCategory && triggerAssignment.TriggerCategory == triggerCategory)
						{
							if (triggerAssignment.TriggerLineType != TriggerPXILineType.NA && kvp.Value.TriggerLineType != TriggerPXILineType.NA && kvp.Value.TriggerLineType != triggerAssignment.TriggerLineType)
							{
								assignmentPass = false;
								break;
							}
							else
							{
								assignmentPass = true;
								triggerAssignment.IsTriggerAssignmentValid = ValidTriggerAssignment.No;
								return assignmentPass;
							}
						}
						else
						{
							assignmentPass = false;
							break;
						}
					}
					else
						assignmentPass = true;
				}
			}
			// An assignment without a line type is always marked Yes. Otherwise the mark is No
			// when sharing passed and Yes when it failed.
			if (triggerAssignment.TriggerLineType == TriggerPXILineType.NA)
				triggerAssignment.IsTriggerAssignmentValid = ValidTriggerAssignment.Yes;
			else
				triggerAssignment.IsTriggerAssignmentValid = assignmentPass ? ValidTriggerAssignment.No : ValidTriggerAssignment.Yes;
			return assignmentPass;
		}

		/// <summary>
		/// Output0 and Output1 accept Level, Pulse or NA. The backplane inputs and Output2 and
		/// Output3 accept rising_edge, falling_edge or NA. Any other pairing, or any other trigger,
		/// returns false with the mark left at Yes. On a pass the mark is Yes for NA and No for any
		/// other line type.
		/// </summary>
		bool ValidateTriggerConfig(ref TriggerAssignment triggerAssignment)
		{
			bool ConfigValidationPass=false;
			triggerAssignment.IsTriggerAssignmentValid = ValidTriggerAssignment.Yes;
			if (triggerAssignment.Trigger == Triggers.Output0 || triggerAssignment.Trigger == Triggers.Output1)
			{
				if (triggerAssignment.TriggerLineType == TriggerPXILineType.Level || triggerAssignment.TriggerLineType == TriggerPXILineType.Pulse || triggerAssignment.TriggerLineType == TriggerPXILineType.NA)
				{
					ConfigValidationPass = true;
					if (triggerAssignment.TriggerLineType == TriggerPXILineType.NA)
						triggerAssignment.IsTriggerAssignmentValid = ValidTriggerAssignment.Yes;
					else
						triggerAssignment.IsTriggerAssignmentValid = ValidTriggerAssignment.No;
				}
			}
			else if (triggerAssignment.Trigger == Triggers.BackPlaneTrigger0 || triggerAssignment.Trigger == Triggers.BackPlaneTrigger1 || triggerAssignment.Trigger == Triggers.Output2 || triggerAssignment.Trigger == Triggers.Output3)
			{
				if (triggerAssignment.TriggerLineType == TriggerPXILineType.rising_edge || triggerAssignment.TriggerLineType == TriggerPXILineType.falling_edge || triggerAssignment.TriggerLineType == TriggerPXILineType.NA)
				{
					ConfigValidationPass = true;
					if (triggerAssignment.TriggerLineType == TriggerPXILineType.NA)
						triggerAssignment.IsTriggerAssignmentValid = ValidTriggerAssignment.Yes;
					else
						triggerAssignment.IsTriggerAssignmentValid = ValidTriggerAssignment.No;

				}
			}
			return ConfigValidationPass;
		}
		//Make sure to fire the events to the Client and the one collected in the collection

		public void SetInputImmediate(Triggers trigger)
		{
			// An immediate input is stored as line NA with line type NA, the same values
			// SetDefaults uses for the backplane inputs.
			this.SetLocationandLineTypeinCollection(TriggerEventType.Input, trigger, MTEnum.BackPlaneTriggerLines.NA, TriggerPXILineType.NA);
		}

		public void SetOutputNotExported(Triggers trigger)
		{
			// A non-exported output is stored as line NC with line type NA, matching the output
			// defaults.
			this.SetLocationandLineTypeinCollection(TriggerEventType.Output, trigger, MTEnum.BackPlaneTriggerLines.NC, TriggerPXILineType.NA);
		}

		public void SetAllInputsImmediate()
		{
			this.SetLocationandLineTypeinCollection(TriggerEventType.Input, Triggers.BackPlaneTrigger0, MTEnum.BackPlaneTriggerLines.NA, TriggerPXILineType.NA);
			this.SetLocationandLineTypeinCollection(TriggerEventType.Input, Triggers.BackPlaneTrigger1, MTEnum.BackPlaneTriggerLines.NA, TriggerPXILineType.NA);
		}

		/// <summary>
		/// Writes a line and line type straight into the table without the validation in
		/// ValidateTriggerAssignmentandAddifSuccessful, then raises both the location event and the
		/// line-type event for the trigger. The value is read, changed and then stored again with
		/// Remove and Add, so the table always holds the updated assignment.
		/// </summary>
		void SetLocationandLineTypeinCollection(TriggerEventType triggerEventType, Triggers trigger, MTEnum.BackPlaneTriggerLines triggerLine, TriggerPXILineType lineType)
		{
			// The indexer throws KeyNotFoundException if the trigger has no entry, so the trigger
			// has to be one of the six keys SetDefaults adds.
			TriggerAssignment triggerAssignment = this.TriggerAssignmentCollection[trigger];
			triggerAssignment.TriggerLine = triggerLine;
			triggerAssignment.TriggerLineType = lineType;
			this.TriggerAssignmentCollection.Remove(trigger);
			this.TriggerAssignmentCollection.Add(trigger, triggerAssignment);
			if (triggerEventType == TriggerEventType.Input)
			{
				HandleSendingInputLocationLineTypeEvents(TriggerLocationLineType.Location, ref triggerAssignment);
				HandleSendingInputLocationLineTypeEvents(TriggerLocationLineType.LineType, ref triggerAssignment);
			}
			else if (triggerEventType == TriggerEventType.Output)
			{
				HandleSendingOutputLocationEvents(ref triggerAssignment);
				HandleSendingOutputLineTypeEvents(ref triggerAssignment);
			}
		}
		/// <summary>
		/// Resets Output0 to Output3 one by one, so the client receives two events per output,
		/// eight in total.
		/// </summary>
		public void SetAllOutputsNotExported()
		{
			this.SetLocationandLineTypeinCollection(TriggerEventType.Output, Triggers.Output0, MTEnum.BackPlaneTriggerLines.NC, TriggerPXILineType.NA);
			this.SetLocationandLineTypeinCollection(TriggerEventType.Output, Triggers.Output1, MTEnum.BackPlaneTriggerLines.NC, TriggerPXILineType.NA);
			this.SetLocationandLineTypeinCollection(TriggerEventType.Output, Triggers.Output2, MTEnum.BackPlaneTriggerLines.NC, TriggerPXILineType.NA);
			this.SetLocationandLineTypeinCollection(TriggerEventType.Output, Triggers.Output3, MTEnum.BackPlaneTriggerLines.NC, TriggerPXILineType.NA);
		}

		// Methods for New Hardware Config.
		public MTEnum.BackPlaneTriggerLines BackplaneLineSelection
		{
			get
			{
				return this.backplaneTriggerLineSelect;
			}
			set
			{
				return;
			}
		}

		/// <summary>
		/// Rebuilds the object from the values GetObjectData stores. The mode is written to the
		/// field directly, so the setter's calibration and troubleshooting guards, the action flags
		/// and the mode event are all bypassed.
		/// </summary>
		protected TriggerEnhanced(SerializationInfo info, StreamingContext context): base(info, context)
		{
			try
			{
				this.mode = (TriggerMode)info.GetValue("TriggerMode", typeof(TriggerMode));
				try
				{
					// The key has to match the one GetObjectData writes, character for character,
					// or the stored table is not found.
					this.TriggerAssignmentCollection=(IDictionary<Triggers,TriggerAssignment>)info.GetValue("TriggerAssignements",typeof(IDictionary<Triggers,TriggerAssignment>));
				}
				catch (Exception) {
					// Reading TriggerAssignmentCollection here creates and fills a default table
					// if the field is still null, so a missing or unreadable stored table leaves
					// the object with the six defaults.
					if (this.TriggerAssignmentCollection == null)
					{
						this.triggerAssignments = new Dictionary<Triggers, TriggerAssignment>();
						this.SetDefaults();
					}
				}
				
			}
			catch (Exception e)
			{

				// A failure to read the mode is logged and then rethrown, so deserialization
				// fails.
				MtELWrapper.WriteErrorToEventLog("Error in Serialization of Trigger.", e);
				throw e;
			}

		}
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			try
			{
				// Writes the base data first and then the mode and the assignment table under the
				// keys the deserializing constructor reads; any exception in this block is
				// swallowed.
				base.GetObjectData(info, context);
				info.AddValue("TriggerMode", this.mode);
				info.AddValue("TriggerAssignements",this.triggerAssignments);
			}
			catch
			{
			}

		}
		/// <summary>
		/// Copies the mode and the assignment table from another ITrigger. The mode is assigned to
		/// the field, so no guard runs and no action flag is raised. Only TriggerModeChangeEvent
		/// fires; no assignment events are sent.
		/// </summary>
		public void InitializeFromClone(ITrigger clone)
		{
			this.mode = clone.TriggerMode;
			try
			{
				// A failure while reading the clone's table is logged, and this object keeps its
				// current table.
				this.TriggerAssignmentCollection = clone.TriggerAssignmentCollection;
			}
			catch (Exception e) { MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of TriggerEnhanced.", e); }

			if (this.TriggerModeChangeEvent != null)
			{
				this.TriggerModeChangeEvent(this, new OneParamEventArg<TriggerMode>(this.mode));
			}

		}
	}
}
