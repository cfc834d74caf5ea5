/*
 * Drives an automatic RF calibration run for one channel, from the first match test through the
 * base calibration and on into the stepped calibration sequence. BeginCalibration selects the
 * NONE_NORMAL configuration, builds the step object for the current calibration type, runs the
 * initial match test and, on success, hands off to Calibrate. CalComplete later loads
 * characterization data, performs the base calibration, repeats the match test, switches to the
 * THRU configuration or refreshes the single-port port, and calls Calibrate again. Settings flow
 * from the auto-cal configuration collection into this object's fields and then into the step
 * object's data, so SetActiveConfig must run before those fields are used. Calibrate saves port
 * source power and may lower it for low start frequencies; RecoverSourcePwr writes the saved
 * values back, and calcommitted lets each Calibrate pass run only once until it is cleared.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using ObneTec.VNAException;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    internal partial class RFCalAC : RFCalBase, IACCal, IRFCalBase, ISerializable
	{
        #region additional fields from rfcal.cs

        /// <summary>
        /// Finishes the base part of a calibration and starts the next step. For single-port modes
        /// m_ePortA points at the single-port calibration port only while LoadupCharacterization
        /// runs, and is then reset from the active configuration's PortA, so later code sees the
        /// configured port again.
        /// </summary>
        public void CalComplete(bool bComplete)
        {
            bool loaded = false;
            try
            {
                //Workaround to allow calibration to be perform on the malibu
                // in this function we are ok to change the port.
                if (m_eCalMode == CalMode.SINGLE_PORT_TEST_SET_EQUIP || m_eCalMode == CalMode.SINGLE_PORT_NO_TEST_SET_EQUIP)
                {
                    m_ePortA = m_eSinglePortCalPort;
                }

                loaded = LoadupCharacterization();
                //This might be a bug..revert the port back.
                if (m_eCalMode == CalMode.SINGLE_PORT_TEST_SET_EQUIP || m_eCalMode == CalMode.SINGLE_PORT_NO_TEST_SET_EQUIP)
                {
                    m_ePortA = ChannelComponents.TrCalibrator.AutoCalConfigColl[m_eActiveCalConfig].PortA;
                }

                if (!loaded)
                {
                    // The client is notified and the calibration aborted before the exception is
                    // raised, so the caller never continues with unloaded characterization data.
                    this.ACSendEvent(ACEnum.ac_ERROR_CALFORMAT_NO_MATCH, 0);
                    this.ACCalAbort(true);
                    throw new ObneTec.VNAException.VNASystemException(ObneTec.VNAException.ExceptionEnum.RFCALOUTOFMEMORY, "Bad Characterization Data", null);
                }

				// Generate indexers for power, segment and other calibration kit cal log indices
				if (m_eCalMode == CalMode.SINGLE_PORT_TEST_SET_EQUIP || m_eCalMode == CalMode.SINGLE_PORT_NO_TEST_SET_EQUIP)
					CommonRFStructures.GenerateCalLists(CalType, HelperFunctions.ConvertPortNumToCalPort(m_eSinglePortCalPort));				
				else
					CommonRFStructures.GenerateCalLists(ConvertToCalType(ChannelComponents.TrCalibrator.AutoCalConfigColl[m_eActiveCalConfig].CalType), HelperFunctions.ConvertTransmissionPortToCalPort(m_eActiveTransmissionPorts));

                // Perform BaseCal
                SetupCalKit(this.BaseCal);
				// The cal lists are generated before the kit is set up and the base cal performed.
				// Single-port modes key them on the single-port calibration port; other modes use
				// the active configuration's cal type, converted by ConvertToCalType, together
				// with the active transmission ports.
				BaseCal.PerformCal();

				// do the Initial Match Test	
				loaded = initialTestForMatch(ref ACBoxType);

                // The result of the repeated match test becomes the status passed to Calibrate, so
                // a failed match ends the pass there. Single-port runs keep their configuration
                // and only refresh the port, while other runs switch to THRU, which reloads the
                // port fields and the step data.
                if (m_eCalMode == CalMode.SINGLE_PORT_TEST_SET_EQUIP || m_eCalMode == CalMode.SINGLE_PORT_NO_TEST_SET_EQUIP)
                    PopulateSinglePortCalPort();
                else
                    SetActiveConfig(CalXConfig.THRU);

				// Advancing the step and clearing calcommitted lets Calibrate, whose body runs
				// only while calcommitted is false, start a fresh pass for the next step.
				currentcalstep++;
				calcommitted = false;
				Calibrate(ref loaded);				
			}
			catch (Exception e)
			{ 
				// The failure is logged and the exception passed on to the caller.
				ACWriteErrorMessage("Exception in Autocal=>CalComplete!"); 
				throw e;
			}
		}

		/// <summary>
		/// Copies the calibration settings held in this object into the shared step-data object and
		/// attaches that object to the active step object. Nothing happens if either m_CalStepsData
		/// or m_ActiveCal is null, so this has effect only after FetchCalStepsObject has created a
		/// step object. AdapterRemoval is left unchanged for single-port calibrations.
		/// </summary>
		private void PortOverDataToCalSteps()
		{
			if (m_CalStepsData != null && m_ActiveCal!=null)
			{
				// The cal type is taken from the active configuration entry through
				// ConvertToCalType, not from the calibrator's own CalType.
				m_CalStepsData.CalType = ConvertToCalType(ChannelComponents.TrCalibrator.AutoCalConfigColl[m_eActiveCalConfig].CalType);
				m_CalStepsData.UseTrueThru = useTrueThru;
				m_CalStepsData.AutoSense = useAutoSense;
				
                if (ChannelComponents.TrCalibrator.CalType != CalType.SINGLEPORT)
				    m_CalStepsData.AdapterRemoval = isAdapterRemoval;
                
                m_CalStepsData.ACType = ACBoxType;
				m_CalStepsData.ACBoxBackwards = ACBoxBackwards;
                
                m_CalStepsData.CalMethod = CalMethod;
                
                m_CalStepsData.PortSelection = m_singlePortCalSelection; 
				m_CalStepsData.UseCalB = m_bUseCalB;
				m_CalStepsData.CalMode = m_eCalMode;
				m_ActiveCal.CalStepsData = m_CalStepsData;
			}
		}

		/// <summary>
		/// Replaces m_ActiveCal with a step object chosen from the calibrator's CalType and the
		/// external-ports test-set flag, then copies the current settings into it. m_ActiveCal is
		/// reset to null first, so it stays null when the configuration collection is null or the
		/// cal type has no case below.
		/// </summary>
		private void FetchCalStepsObject()
		{
			AutoCalConfigCollection AutoCalConfigColl = (AutoCalConfigCollection)ChannelComponents.TrCalibrator.AutoCalConfigColl;
			bool bnotestsetequip = CommonRFStructures.SysConfig.IsExternalPortsTestSetOn;
			CalType eCalType = ChannelComponents.TrCalibrator.CalType;
			m_ActiveCal = null;

			if (AutoCalConfigColl != null)
			{
				switch (eCalType)
				{
					case CalType.SINGLEPORT:
						// A true IsExternalPortsTestSetOn selects the with-test-set variant in
						// every branch that has one.
						if (bnotestsetequip == true)
							 m_ActiveCal = new CalStepsSinglePortWithTestSet(this);
						else
							m_ActiveCal = new CalStepsSinglePortNoTestSet(this);
						PopulateSelectedSinglePortCalPorts();
						break;

					// Two-port and four-port types initialise the thru transmission-port
					// collection before their step object is built; single-port types instead fill
					// the selected single-port calibration ports after it is built. Only the
					// no-test-set two-port variant receives the instrument model.
					case CalType.ONEPATH2PORT:
					case CalType.FULLTWOPORT:
					case CalType.TRLTWOPORT:
						InitThruTxPortCollection();
						if (bnotestsetequip == true)
							m_ActiveCal = new CalStepsTwoPortWithTestSet(this);
						else
							m_ActiveCal = new CalStepsTwoPortNoTestSet(this, SysCtrl.NIVNAModel);
						break;

					case CalType.FOURPORT:
						InitThruTxPortCollection();
						m_ActiveCal = new CalStepsFourPort(this);
						break;

					default:
						ACWriteErrorMessage("Unable to detemine the calibration mode. AutoCalibration will not proceed.");
						break;
				}

				// Runs even when no step object was created; with m_ActiveCal null it does
				// nothing.
				PortOverDataToCalSteps();
			}
		}
	
		/// <summary>
		/// Set the appropriate port 
		/// </summary>
		/// <param name="ePortNum"></param>
		internal void SetPort(PortNumberEnum ePortNum)
		{
			m_ePortA = ePortNum;
		}

        /// <summary>
        /// Maps a calibration type plus the test-set flag to a CalMode. Single-port and the three
        /// two-port types split on IsExternalPortsTestSetOn, FOURPORT ignores the flag, and any
        /// other type, such as UNDEFINED, returns NOT_SET.
        /// </summary>
        private CalMode GetCalMode(CalType eCalType)
        {
            CalMode eCalMode = CalMode.NOT_SET;
            bool bnotestsetequip = CommonRFStructures.SysConfig.IsExternalPortsTestSetOn;

            switch (eCalType)
            {
                case CalType.SINGLEPORT:
                    if (bnotestsetequip == true) eCalMode = CalMode.SINGLE_PORT_TEST_SET_EQUIP;
                    else eCalMode = CalMode.SINGLE_PORT_NO_TEST_SET_EQUIP;
                    break;

                case CalType.ONEPATH2PORT:
                case CalType.FULLTWOPORT:
                case CalType.TRLTWOPORT:
                    if (bnotestsetequip == true) eCalMode = CalMode.TWO_PORT_TEST_SET_EQUIP;
                    else eCalMode = CalMode.TWO_PORT_NO_TEST_SET_EQUIP;
                    break;

                case CalType.FOURPORT:
                    eCalMode = CalMode.FOUR_PORT;
                    break;
            }

            return eCalMode;
        }

		/// <summary>
		/// Port parameters over from INTAutoCalConfigColl to IAutoCalParams
		/// </summary>
		private void PortOverAutoCalConfigDataToCalBase()
		{
			// Reads the entry for m_eActiveCalConfig and loads port, thru, adapter and
			// transmission-port settings into this object's fields. Nothing is read when the
			// collection or entry is null, or when the active configuration is CAL_B, so in those
			// cases the fields keep their previous values.
			AutoCalConfigCollection AutoCalConfigColl = (AutoCalConfigCollection)ChannelComponents.TrCalibrator.AutoCalConfigColl;
			AutoCalParams tmpParams = null;
            // calPort is overwritten by GetTransmissionPortsForCharacterization before it is used
            // to look up ACBoxBackwards.
            CalPort calPort = CalPort.THREADA_DOWNTHREADB;

			if (AutoCalConfigColl != null)
			{
				tmpParams = (AutoCalParams)AutoCalConfigColl[m_eActiveCalConfig];
									
				if (tmpParams != null && m_eActiveCalConfig != CalXConfig.CAL_B)
				{
					// PortA and PortB are derived from the entry's active transmission port and
					// written back into the entry, so the entry and this object agree on the port
					// pair.
					HelperFunctions.GetPortEnumPairFromTransmissionPort(ref m_ePortA, ref m_ePortB, tmpParams.ActiveTransmissionPort);
					tmpParams.PortA = m_ePortA;
					tmpParams.PortB = m_ePortB;
					
					//Setup third Thru because we are in True Thru configuration
					useTrueThru = ((tmpParams.TrueReciprocalSetup == TrueReciprocal.TrueThru) ? true : false);
					if (ChannelComponents.TrCalibrator.CalType != CalType.SINGLEPORT)
						AdapterToLeft = ((tmpParams.AdapterRemovalPortOrientation == PortOrientation.ADAPTERTOLEFT) ? true : false);
                   
					//Get Calibration Port
					m_bUseCalB = AutoCalConfigColl[CalXConfig.THRU].CalUsed;
                    // The calibration-port flag comes from the THRU entry and the single-port
                    // selection from the NONE_NORMAL entry, whichever configuration is active.
                    m_singlePortCalSelection = AutoCalConfigColl[CalXConfig.NONE_NORMAL].CalPortSelection;
                    
					//Get Transmission Ports
					m_eActiveTransmissionPorts = tmpParams.ActiveTransmissionPort;
					// The calPort returned here selects which AC box orientation is read from the
					// entry below.
					GetTransmissionPortsForCharacterization(m_eActiveTransmissionPorts, out calPort);
				    // The true-thru choice also decides whether the active transmission port is
				    // included in the TransmissionPorts collection.
				    if (useTrueThru)
						TransmissionPorts[m_eActiveTransmissionPorts].IsIncluded = true;
					else
						TransmissionPorts[m_eActiveTransmissionPorts].IsIncluded = false;
					ACBoxBackwards = tmpParams.GetACBoxBackwards(calPort);

					//Set Calibration mode
                    m_eCalMode = tmpParams.CalibrationMode = GetCalMode(CalType);

					// Adapter-removal mode and length are read only for non-single-port
					// calibrations, and the adapter-removal setup call is made only inside this
					// branch.
					if (ChannelComponents.TrCalibrator.CalType != CalType.SINGLEPORT)
					{
						isAdapterRemoval = tmpParams.IsAdapterRemovalMode;
						
						if (isadapterremoval)
							SetupAdapterRemoval();
						
						adapterLength = tmpParams.Length;
					}
				}
			}
		}

		/// <summary>
		/// Convert AutoCalType to CalType, only intended for backward compatibility
		/// </summary>
		/// <param name="autoCalType"></param>
		/// <returns></returns>
		private CalType ConvertToCalType(AutoCalType autoCalType)
		{
			// The TRL auto-cal type maps to ONEPATH2PORT, not to TRLTWOPORT; any value without a
			// case becomes UNDEFINED, which GetCalMode turns into NOT_SET.
			CalType calType;
			switch (autoCalType)
			{
				case AutoCalType.SINGLEPORT:
					calType = CalType.SINGLEPORT;
					break;
				case AutoCalType.TRL:
					calType = CalType.ONEPATH2PORT;
					break;
				case AutoCalType.TRLTWOPORT:
					calType = CalType.TRLTWOPORT;
					break;
				case AutoCalType.TWOPORT:
					calType = CalType.FULLTWOPORT;
					break;
				default:
					calType = CalType.UNDEFINED;
					break;
			}

			return calType;
		}

		/// <summary>
		/// Convert AutoCalType to TwoPortCalType, only intended for backward compatibility
		/// </summary>
		/// <param name="autoCalType"></param>
		/// <returns></returns>
		private TwoPortCalType ConvertToTwoPortCalType(AutoCalType autoCalType)
		{
			// Starts at TRL, so SINGLEPORT or any other unmatched value yields TRL.
			TwoPortCalType twoPortCalType = TwoPortCalType.TRL;
			switch (autoCalType)
			{
				case AutoCalType.TRLTWOPORT:
					twoPortCalType = TwoPortCalType.TRLTWOPORT;
					break;
				case AutoCalType.TWOPORT:
					twoPortCalType = TwoPortCalType.TWOPORT;
					break;
				case AutoCalType.TRL:
					twoPortCalType = TwoPortCalType.TRL;
					break;
			}

			return twoPortCalType;
		}

		/// <summary>
		/// Returns m_eActiveCalConfig, which SetActiveConfig assigns.
		/// </summary>
		public CalXConfig ActiveCalConfig
		{
			get
			{
				return m_eActiveCalConfig;
			}
		}

		/// <summary>
		/// Switches the active configuration and reloads dependent state in a fixed order: the
		/// configuration entry into this object's fields first, then those fields into the step
		/// data, since PortOverDataToCalSteps copies whatever the fields hold at that moment.
		/// </summary>
		public void SetActiveConfig(CalXConfig eActiveConfig) 
		{
			m_eActiveCalConfig = eActiveConfig;
			PortOverAutoCalConfigDataToCalBase();
			PortOverDataToCalSteps();
		}

		#endregion additional fields from rfcal.cs


		/// <summary>
		/// Start the calibration
		/// Called after the do initial match test  returns true
		/// or if the user elects to proceed in spite of a failure
		/// to reach the sensitivity limits of the AC modules
		/// </summary>
		/// <param name="status"></param>
		public void Calibrate(ref bool status)
		{
            ChannelComponents.TrCalibrator.InRFCalState = true; // this is calibration is occurring
 
			// The body runs once per pass; repeat calls do nothing until calcommitted is cleared
			// by CalComplete, by a failed status or exception below, or by
			// PreAutoCalibrationPowerLevelCheck.
			if (!calcommitted)
			{
				calcommitted = true;
				accalstatus = ACEnum.ac_NONE;
				// The completion event is reset at the start of each pass and set again on failure
				// under NI device control, so a remote caller waiting on it is released.
				ACCalCompleteAutoEvent.Reset();
				acstoredata = true;

				//initialize the step counters
                accalbusy = false;
				doingorientation = false;
				isGpibControl=CommonRFStructures.SysCtrl.IsNiDeviceCtrl ;
                
				// A true status (the match test passed) picks the method from the AC box type:
				// sample adapter and airline use SOLT, and every other type, including AC1 to AC3,
				// uses TRL. With auto-sense on, a sample adapter or airline is reported as an
				// undefined response and status turns false, so the calibration does not start.
				if (status)
				{
					performassurance = true;
					switch (ACBoxType) 
					{case ACType.SAMPLEADAPTER:
					 case ACType.SAMPLEAIRLINE:
						 BaseCalMethod = calmethod = CalMethod.cmSOLT;
						 if (useAutoSense)
						 {
                                accalstatus = ACEnum.ac_ACRESPONSE_UNDEFINED;
							    ACSendEvent(ACEnum.ac_ACRESPONSE_UNDEFINED, 0);
							    status = false;
						 }
						 break;
					 case ACType.AC1:
					 case ACType.AC2:
					 case ACType.AC3:
					 default:
						 BaseCalMethod = calmethod = CalMethod.cmTRL;
						 break;
					}
				}
                // Checked again because the switch above can clear status.
                if (status)
				{
					// Assurance is switched on above for any passing status and switched off here
					// only for the sample adapter.
					if (ACBoxType == ACType.SAMPLEADAPTER) performassurance = false;

					// verify whether setups are to been blown away
					ChannelComponents.TrCalibrator.ACCalCheckSetupSaved();

					// Adapter-removal buffers are prepared only for non-single-port calibrations
					// during a segmented sweep.
					if (this.isAdapterRemoval && ChannelComponents.TrCalibrator.CalType != CalType.SINGLEPORT && CommonRFStructures.IsInSegSweep())
					{
						SetupCalBuffForAdapterRemoval();
					}

                    // The hold function, source power, AC box orientation and IFBW are all
                    // captured before the calibration power is applied.
                    HoldStateBeforeCal = SysCtrl.HoldSetup[ChannelComponents.ChanNum].Function;
					  
					// SaveSourcePwr must run before SetPortPowerLevelsForCalibration, because
					// SetSourcePwr only rewrites ports and segments that were flagged as saved.
					this.SaveSourcePwr();
                    saveACBoxBackwards = ACBoxBackwards;
                    this.saveIFBW = CommonRFStructures.SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.IFBW;
					this.SetPortPowerLevelsForCalibration();
                    ChannelComponents.ForceCommit();

					//initialize steps
                    this.InStepCount = 0;
					this.InStepTarget = DefaultStepTarget;

					// If the step throws, power is restored, calcommitted is cleared so a later
					// Calibrate can run, NI-controlled callers are released through the event, and
					// the exception is rethrown.
					try
					{
						doCalStep(currentcalstep);
					}
					catch
					{
						status = false;
						calcommitted = false;
						this.RecoverSourcePwr();
						if (isGpibControl) ACCalCompleteAutoEvent.Set();
						throw;
					}

				}

				// Any pass that ends with status false clears calcommitted so that a later call
				// can start again.
				if (!status)
				{
					calcommitted = false;
				}
				if ( !status && isGpibControl ) ACCalCompleteAutoEvent.Set();
			}
	
				

		}

        /// <summary>
        /// Checks port source powers before an auto-calibration and reports the result both as an
        /// event and as an exception code. With maxpower at 0, the first port whose SourcePower is
        /// above 0 sends ac_HIGHINPUT_POWER, clears calcommitted and throws an
        /// INFORMATIONAL_MESSAGES exception; if no port is above 0 it sends ac_HIGHINPUT_POWER_OKAY
        /// and throws INFORMATIONAL_MESSAGES_NOT_REQUIRED. Both paths log and rethrow, so callers
        /// tell the cases apart by the exception code and accalstatus. Example: powers -5 and 3
        /// stop at the second port; -5 and 0 give the not-required exception.
        /// </summary>
        public bool PreAutoCalibrationPowerLevelCheck()
        {
            float maxpower = 0f;
            bool ret = true;
            bool alreadycal = false;
            try
            {

                ObneTec.IPortPowerCollection portpwrColl = ChannelComponents.LinearFrequencySweep.PortPowerCollection;
                foreach (ObneTec.IPortPower item in portpwrColl)
                {
                    if (item.SourcePower > maxpower)
                    {
                        alreadycal = true;
                        calcommitted = false;
                        ACSendEvent(ObneTec.MTEnum.ACEnum.ac_HIGHINPUT_POWER, 0);
                        accalstatus = ObneTec.MTEnum.ACEnum.ac_HIGHINPUT_POWER;
                        throw new ObneTec.VNAException.VNASystemException(ObneTec.VNAException.ExceptionEnum.INFORMATIONAL_MESSAGES, "AutoCal Power level advisory message", null);
                    }
                }
                if (!alreadycal) //advisory message not necessary go ahead and complete the cal
                {
                    ACSendEvent(ObneTec.MTEnum.ACEnum.ac_HIGHINPUT_POWER_OKAY, 0);
                    accalstatus = ObneTec.MTEnum.ACEnum.ac_HIGHINPUT_POWER_OKAY;
                    throw new ObneTec.VNAException.VNASystemException(ObneTec.VNAException.ExceptionEnum.INFORMATIONAL_MESSAGES_NOT_REQUIRED, "AutoCal Power level advisory not required message", null);
                }
            }
            catch (Exception ex)
            {
                ACWriteErrorMessage("Exception in AutoCal=>PreAutoCalibrationPowerLevelCheck!");
                ret = false;
                throw ex;
            }
            return ret;
        }

		/// <summary>
		/// Starts a new calibration from step 0. NONE_NORMAL is loaded before FetchCalStepsObject
		/// so the new step object receives current settings, and the initial match test may then
		/// update ACBoxType by reference. On a passed test the detected box type goes into the step
		/// data, the steps are set up and Calibrate runs from step 1; on a failed test
		/// NI-controlled callers are released through the completion event and false is returned.
		/// </summary>
		public bool  BeginCalibration()
		{
			bool beginCalRetVal = false;
			currentcalstep = 0;
			abortCal = false;
			try
			{
				isGpibControl=CommonRFStructures.SysCtrl.IsNiDeviceCtrl ;
				SetActiveConfig(CalXConfig.NONE_NORMAL);
                FetchCalStepsObject();
				beginCalRetVal = initialTestForMatch(ref ACBoxType);

				// make tasty call                        
				if (beginCalRetVal == true)
				{
					m_ActiveCal.CalStepsData.ACType = ACBoxType;
					setupCalSteps();
					currentcalstep = 1;
					Calibrate(ref beginCalRetVal);
				}
				else if (isGpibControl) ACCalCompleteAutoEvent.Set();

				return beginCalRetVal;
			} 
			catch (Exception e)
			{ 
				ACWriteErrorMessage("Exception in AutoCal=>BeginCalibration!"); 
				throw e;
			}
		}

		/// <summary>
		/// Calcualte the source power for the port when the effective power is given
		/// </summary>
		/// <param name="effectivePwr"></param>
		/// <param name="portNum"></param>
		/// <returns></returns>
		private float CalculateSourcePower(float effectivePwr, PortNumberEnum portNum)
		{
            // Converts a wanted effective power into a source power setting for one port. Without
            // flatness calibration the reference attenuation is simply added: refAtten 10 and
            // effective 0 give 10. Flatness data is checked only for linear, log and segmented
            // sweeps, and then shifts the result: effective 0, target -5, source 3, refAtten 10
            // and source attenuation 8 give 0 + 5 + 3 + 2 = 10.
            float ret = 0.0f;
            bool isFlatnessCal = false;
            float refAtten = CommonRFStructures.SysCtrl.SystemPortCollection[portNum].Attenuation.RefAttenuator;
            ObneTec.IPortPowerCollection portpwrColl = ChannelComponents.LinearFrequencySweep.PortPowerCollection;
            IFPCCalData fpcCalData = null;

            switch(ChannelComponents.ApplicationConfiguration.ActiveSweepType)
            {
                case ObneTec.MTEnum.SweepTypeEnum.stLINEARFREQUENCY:
                case ObneTec.MTEnum.SweepTypeEnum.stLOGFREQUENCY:
                case ObneTec.MTEnum.SweepTypeEnum.stLINEARSEGMENTED:
                case ObneTec.MTEnum.SweepTypeEnum.stLOGSEGMENTED:
                    isFlatnessCal = portpwrColl[portNum].IsFlatnessCal;
                    if(isFlatnessCal)
                    {
                        fpcCalData = ((FlatTestPortCalibration)portpwrColl[portNum].FlatTestPort).loadDataForEffectivePower();
                    }
                    break;
                default:
                    break;
            }

            if(!isFlatnessCal)
            {
                ret = refAtten + effectivePwr;
            }
            else
            {
                ret = effectivePwr - fpcCalData.TargetPwr + fpcCalData.SourcePwr + (refAtten - fpcCalData.SourceAtten);
            }

            return ret;
        }

		/// <summary>
		/// Set the source power for the current sweep, and reflect the value to precompute list.
		/// </summary>
		/// <param name="effectivePwr"></param>
		private void SetSourcePwr(float effectivePwr)
		{
            // Applies one effective power to every port or segment entry recorded by
            // SaveSourcePwr, so nothing that was not saved first is changed. In linear and log
            // frequency sweeps only ports flagged in isSourcePwrSaved are rewritten, and with
            // coupled power only the first port item is visited. Segmented sweeps use the saved
            // segment and port index lists; other sweep types are left alone.
            ObneTec.IPortPowerCollection portpwrColl = ChannelComponents.LinearFrequencySweep.PortPowerCollection;
            switch(ChannelComponents.ApplicationConfiguration.ActiveSweepType)
            {
                case ObneTec.MTEnum.SweepTypeEnum.stLINEARFREQUENCY:
                case ObneTec.MTEnum.SweepTypeEnum.stLOGFREQUENCY:
                    foreach (ObneTec.IPortPower item in portpwrColl)
                    {
                        if (isSourcePwrSaved[(int)item.PortNum])
                        {
                            item.SourcePower = CalculateSourcePower(effectivePwr, item.PortNum);
                        }

                        if (saveIsCoupled) break;
                    }
                    break;
                case ObneTec.MTEnum.SweepTypeEnum.stLINEARSEGMENTED:
                    ObneTec.Sweep.IFreqBasedSegmentedSweep segFrq = ChannelComponents.LinearSegmentedSweep.FreqBased;
                    for (int i = 0; i < savedSegNums.Count; ++i)
                    {
                        ObneTec.Sweep.ISegPortPower segPortPwr = segFrq.Segments[savedSegNums[i]].PowerCollections[(ObneTec.MTEnum.PortNumberEnum)savedSegPortNums[i]];
                        segPortPwr.SrcPower = CalculateSourcePower(effectivePwr, (ObneTec.MTEnum.PortNumberEnum)savedSegPortNums[i]);
                    }
                    break;
                case ObneTec.MTEnum.SweepTypeEnum.stLOGSEGMENTED:
                    ObneTec.Sweep.IIndexBasedSegmentedSweep segIndex = ChannelComponents.LinearSegmentedSweep.IndexBased;
                    for (int i = 0; i < savedSegNums.Count; ++i)
                    {
                        ObneTec.Sweep.ISegPortPower segPortPwr = segIndex.Segments[savedSegNums[i]].PowerCollections[(ObneTec.MTEnum.PortNumberEnum)savedSegPortNums[i]];
                        segPortPwr.SrcPower = CalculateSourcePower(effectivePwr, (ObneTec.MTEnum.PortNumberEnum)savedSegPortNums[i]);
                    }
                    break;
                default:
                    break;
             }
			
		}

		// This is in respond to CAR 832, We only set the source power to a fixed value
		// when we do autocal, and when the start frequency is lower than 100MHz.
		// the values are saved. 
		private void SetPortPowerLevelsForCalibration()
		{
			// Only linear and log frequency sweeps are changed; segmented sweeps keep their power.
			// If a visited port's effective power is above 0, the saved ports are set to an
			// effective 0 through SetSourcePwr, and with coupled power only the first port is
			// checked. Example: a 50 MHz start with port powers -3 and 5 sets the saved ports to 0
			// effective; a start at 100 MHz or above changes nothing.
			const float high_power = 0f;
			if(100e6>ChannelComponents.LinearFrequencySweep.Frequency.StartFreq)
			{
                switch (ChannelComponents.ApplicationConfiguration.ActiveSweepType)
                {
                    case ObneTec.MTEnum.SweepTypeEnum.stLINEARSEGMENTED:
                    case ObneTec.MTEnum.SweepTypeEnum.stLOGSEGMENTED:
                        break;
                    case ObneTec.MTEnum.SweepTypeEnum.stLINEARFREQUENCY:
                    case ObneTec.MTEnum.SweepTypeEnum.stLOGFREQUENCY:
                        ObneTec.IPortPowerCollection portpwrColl = ChannelComponents.LinearFrequencySweep.PortPowerCollection;
                        saveIsCoupled = portpwrColl.CouplePwrItems;

                        foreach (ObneTec.IPortPower portpwr in portpwrColl)
                        {
                            if (portpwr.EffectivePower > high_power)
                            {
                                SetSourcePwr(high_power);
                            }

                            if (saveIsCoupled) break;
                        }
                        break;
                    default:
                        break;
                }
			}	
		}

		//save port power settings.
		private void SaveSourcePwr()
		{
            // Records the source powers that SetSourcePwr and RecoverSourcePwr later rewrite. In
            // frequency sweeps a port is saved and flagged when its effective power exceeds
            // defaultEffectivePwr, and the coupled flag captured here also limits the later loops
            // to the first port. In segmented sweeps the three lists are rebuilt on each call and
            // hold, at the same index, the segment number, port index and source power of each
            // entry whose SrcPower exceeds defaultEffectivePwr; only port indexes 0 and 1 of each
            // segment are examined.
            switch (ChannelComponents.ApplicationConfiguration.ActiveSweepType)
            {
                case ObneTec.MTEnum.SweepTypeEnum.stLINEARFREQUENCY:
                case ObneTec.MTEnum.SweepTypeEnum.stLOGFREQUENCY:
                    ObneTec.IPortPowerCollection portpwrColl = ChannelComponents.LinearFrequencySweep.PortPowerCollection;
                    saveIsCoupled = portpwrColl.CouplePwrItems;
                    foreach (ObneTec.IPortPower item in portpwrColl)
                    {
                        if (item.EffectivePower > defaultEffectivePwr)
                        {
                            savedSourcePwr[(int)item.PortNum] = item.SourcePower;
                            isSourcePwrSaved[(int)item.PortNum] = true;
                        }

                        if (saveIsCoupled) break;
                    }
                    break;
                case ObneTec.MTEnum.SweepTypeEnum.stLINEARSEGMENTED:
                    savedSegNums = new System.Collections.Generic.List<int>();
                    savedSegPortNums = new System.Collections.Generic.List<int>();
                    savedSegSrcPwrs = new System.Collections.Generic.List<float>();
                    ObneTec.Sweep.IFreqBasedSegmentedSweep segFrq = ChannelComponents.LinearSegmentedSweep.FreqBased;
                    for (int i = 0; i < segFrq.Segments.Count; ++i )
                    {
                        for (int port = 0; port < 2; ++port )
                        {
                            float segSrcPwr = segFrq.Segments[i].PowerCollections[(ObneTec.MTEnum.PortNumberEnum)port].SrcPower;
                            if (segSrcPwr > defaultEffectivePwr)
                            {
                                isSegSrcPwrSaved = true;
                                savedSegNums.Add(i);
                                savedSegPortNums.Add(port);
                                savedSegSrcPwrs.Add(segSrcPwr);
                            }
                        }
                    }
                    break;
                case ObneTec.MTEnum.SweepTypeEnum.stLOGSEGMENTED:
                    savedSegNums = new System.Collections.Generic.List<int>();
                    savedSegPortNums = new System.Collections.Generic.List<int>();
                    savedSegSrcPwrs = new System.Collections.Generic.List<float>();
                    ObneTec.Sweep.IIndexBasedSegmentedSweep segIndex = ChannelComponents.LinearSegmentedSweep.IndexBased;
                    for (int i = 0; i < segIndex.Segments.Count; ++i)
                    {
                        for (int port = 0; port < 2; ++port)
                        {
                            float segSrcPwr = segIndex.Segments[i].PowerCollections[(ObneTec.MTEnum.PortNumberEnum)port].SrcPower;
                            if (segSrcPwr > defaultEffectivePwr)
                            {
                                isSegSrcPwrSaved = true;
                                savedSegNums.Add(i);
                                savedSegPortNums.Add(port);
                                savedSegSrcPwrs.Add(segSrcPwr);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
			
		}

		//Return the port power values. 
		// this is in respond to CAR 832.
		private void RecoverSourcePwr()
		{
            // Writes the saved source powers back and clears the saved flags. Frequency sweeps
            // restore only flagged ports, and only the first port when power is coupled. Segmented
            // sweeps restore each list entry by index when isSegSrcPwrSaved is set; the lists
            // themselves remain until the next SaveSourcePwr rebuilds them.
            ObneTec.IPortPowerCollection portpwrColl = ChannelComponents.LinearFrequencySweep.PortPowerCollection;
            switch(ChannelComponents.ApplicationConfiguration.ActiveSweepType)
            {
                case ObneTec.MTEnum.SweepTypeEnum.stLINEARFREQUENCY:
                case ObneTec.MTEnum.SweepTypeEnum.stLOGFREQUENCY:
                    foreach (ObneTec.IPortPower item in portpwrColl)
                    {
                        if (isSourcePwrSaved[(int)item.PortNum])
                        {
                            item.SourcePower = savedSourcePwr[(int)item.PortNum];
                            isSourcePwrSaved[(int)item.PortNum] = false;
                        }

                        if (saveIsCoupled) break;
                    }
                    break;
                case ObneTec.MTEnum.SweepTypeEnum.stLINEARSEGMENTED:
                    if (!isSegSrcPwrSaved)
                        break;
                    ObneTec.Sweep.IFreqBasedSegmentedSweep segFrq = ChannelComponents.LinearSegmentedSweep.FreqBased;
                    for (int i = 0; i < savedSegNums.Count; ++i)
                    {
                        segFrq.Segments[savedSegNums[i]].PowerCollections[(ObneTec.MTEnum.PortNumberEnum)savedSegPortNums[i]].SrcPower = savedSegSrcPwrs[i];
                        isSegSrcPwrSaved = false;
                    }

                    break;
                case ObneTec.MTEnum.SweepTypeEnum.stLOGSEGMENTED:
                    if (isSegSrcPwrSaved)
                    {
                        ObneTec.Sweep.IIndexBasedSegmentedSweep segIndex = ChannelComponents.LinearSegmentedSweep.IndexBased;
                        for(int i = 0; i < savedSegNums.Count; ++i)
                        {
                            segIndex.Segments[savedSegNums[i]].PowerCollections[(ObneTec.MTEnum.PortNumberEnum)savedSegPortNums[i]].SrcPower = savedSegSrcPwrs[i];
                            isSegSrcPwrSaved = false;
                        }
                    }
                    break;
                default:
                    break;
            }
			
		}

		/// <summary>
		/// Delegates directly to NextCalStepSub.
		/// </summary>
		public void doNextCalStep()
		{
			NextCalStepSub();
		}

		/// <summary>
		/// Looks ahead in doCalSteps: for step 0 it reads entry 0, and for any later step the entry
		/// after the current one, so currentcalstep 2 reads doCalSteps[3]. Returns false when that
		/// entry is no step, post-orientation, done or too many, and true for every other step.
		/// </summary>
		private bool forceThreadSwitch()
		{
			bool ret = true;
			int indxstep = currentcalstep;
			if (indxstep > 0) indxstep++;
			switch (doCalSteps[indxstep])
			{
				case ACDoSteps.doNoStep:
				case ACDoSteps.doPostOrient:
				case ACDoSteps.DoneCalSteps:
				case ACDoSteps.TooMany:
					ret = false;
					break;
				default:
					ret = true;
					break;
			};
			return ret;
		}
	}
}
