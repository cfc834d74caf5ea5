/*
 * Runs the AutoCal step sequence and the two-pass adapter-removal calibration. NextCalStepSub
 * moves currentcalstep through the doCalSteps table, repeating a step InStepTarget extra times,
 * and hands each step to doCalStep. doCalStep picks doTradCalStep or doTopShelfCalStep from
 * calmethod. When the table reaches DoneCalSteps, it restores channel settings, loads the
 * characterization, and then either finishes adapter removal or rebuilds the cal lists, with an
 * optional assurance check. For adapter removal, SetupAdapterRemoval allocates calibA, calibB and
 * calibC; AdapterRemovalAfterFirstCal saves the first cal into calibA and flips the box
 * orientation; AdapterRemovalAfterSecondCal saves calibB, combines the three collections and then
 * releases them.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// RFCalAC class, inherits from RFCalBase class, 
    /// Implements RFCalibration Autocal related methods and properties.
    /// </summary>
    internal partial class RFCalAC : RFCalBase, IACCal
    {
        /// <summary>
        /// Implements the run state logic 
        /// </summary>
        public void NextCalStepSub()
        {
            // Takes the result of LoadupCharacterization; when that is false the failure event is
            // sent and the cal is aborted.
            var transmitExceptionEvent = true;
            // With currentcalstep at zero or below, a call changes nothing, so a step pointer that
            // has not been started ignores NextStep requests.
            if (currentcalstep > 0)
            {
                acstoredata = true;
                doingorientation = false;
                // InStepCount repeats one step before moving on. With InStepTarget 2, a step
                // reached with the count reset to 0 runs again at counts 1 and 2, which is three
                // runs in all; the next call resets the count and advances. With InStepTarget 0,
                // every call advances.
                if (InStepCount < InStepTarget)
                {
                    ++InStepCount;
                }
                else
                {
                    InStepCount = 0;
                    ++currentcalstep;
                }
                // Running progress is scaled to 90 and is set to 100 only when the sequence is
                // done. For example, step 5 of 10 gives (int)(90 * 0.5) = 45. The float cast keeps
                // the ratio from being truncated to 0 by integer division.
                PercentComplete = (int)(90.0 * ((float)currentcalstep / numbercalsteps));
                // The table is read after the increment, so doCalSteps must hold an entry at every
                // index up to and including its DoneCalSteps marker.
                ACDoSteps state = doCalSteps[currentcalstep];
                if (state == ACDoSteps.DoneCalSteps)
                {
                    // The finishing path clears the busy flag, then releases the serial link and
                    // restores IFBW and source power before committing, so the cal lists and
                    // assurance below run with the channel's normal settings.
                    accalbusy = false;
                    acstoredata = true;
                    SerialClose();
                    // Puts back the IF bandwidth that was saved in saveIFBW before the calibration
                    // changed it.
                    CommonRFStructures.SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.IFBW = saveIFBW;   //restore IFBW
                    RecoverSourcePwr();
                    ChannelComponents.ForceCommit();
                    PercentComplete = 100;
                    // In the one-port modes, m_ePortA briefly becomes the single-port cal port so
                    // LoadupCharacterization works on that port. It is reset from the active
                    // config right after, so the displayed error coefficients go back to the
                    // config's port A.
                    if (m_eCalMode == CalMode.ONE_WAY_SINGLE_PORT || m_eCalMode == CalMode.ONE_WAY_A)
                    {
                        m_ePortA = m_eSinglePortCalPort;
                    }
                    transmitExceptionEvent = LoadupCharacterization();
                    //restore displayed error coefficients
                    if (m_eCalMode == CalMode.ONE_WAY_SINGLE_PORT || m_eCalMode == CalMode.ONE_WAY_A)
                    {
                        m_ePortA = ((RFCalibrator)ChannelComponents.TrCalibrator).AutoCalConfigColl[m_eActiveCalConfig].PortA;
                    }
                    // The loaded event is sent before the result is checked, so after a failed
                    // load listeners receive the loaded event and then the failed event.
                    ACSendEvent(ACEnum.ACCharacterizationLoaded, 0);
                    if (!transmitExceptionEvent)
                    {
                        ACSendEvent(ACEnum.ACCharacterizationFailed, 0);
                        ACCalAbort(true);
                        return;
                    }
                    else if (doingAdapterRemoval && ((RFCalibrator)ChannelComponents.TrCalibrator).CalType != CalType.NONE)
                    {
                        transmitExceptionEvent = AdapterRemovalAfterSecondCal();
                    }
                    else
                    {
                        // The cal lists are built for the type and ports just calibrated, and the
                        // before-assurance handling runs after that. The list build after
                        // assurance has no arguments and runs whether or not assurance did.
                        if (m_eCalMode == CalMode.ONE_WAY_SINGLE_PORT || m_eCalMode == CalMode.ONE_WAY_A)
                        {
                            CommonRFStructures.GenerateCalLists(CalType, HelperFunctions.ConvertPortNumToCalPort(m_eSinglePortCalPort));
                        }
                        else
                        {
                            CommonRFStructures.GenerateCalLists(ConvertToCalType(((RFCalibrator)ChannelComponents.TrCalibrator).AutoCalConfigColl[m_eActiveCalConfig].CalType), HelperFunctions.ConvertTransmissionPortToCalPort(m_eActiveTransmissionPorts));
                        }

                        ((RFCalibrator)ChannelComponents.TrCalibrator).HandleAutocalCompleteBeforeAssureance();
                        if (performassurance)
                        {
                            performassurancetesting();
                        }
                        CommonRFStructures.GenerateCalLists();  //try to restore lists
                        ((RFCalibrator)ChannelComponents.TrCalibrator).HandleAutocalCompleteAfterAssureance();
                    }
                    // AdapterRemovalAfterFirstCal flips ACBoxBackwards. Without auto-sense, the
                    // saved orientation is restored here so the next calibration starts from the
                    // user's setting.
                    if (!useAutoSense)
                    {
                        ACBoxBackwards = saveACBoxBackwards;
                    }
                    calcommitted = false;
                    if (SysCtrl.NIVNAModel == NIVNAModel.M5071B)
                    {
                        var ic = IncludeIsolation;
                    }
                    // Under GPIB control the remote caller waits on this event instead of on UI
                    // events.
                    if (isGpibControl)
                    {
                        ACCalCompleteAutoEvent.Set();
                    }
                }
                else
                {
                    // Any exception thrown by a step, including the "bad case" throws in the
                    // dispatchers, is caught below. The catch marks the cal uncommitted, restores
                    // the box orientation, logs the message, and aborts with
                    // ACAbortedBecauseException.
                    try
                    {
                        if (currentcalstep > 0)
                        {
                            doCalStep(currentcalstep);
                        }
                    }
                    catch (Exception ex)
                    {
                        calcommitted = false;
                        if (!useAutoSense)
                        {
                            ACBoxBackwards = saveACBoxBackwards;
                        }
                        MtELWrapper.WriteErrorToEventLog("AutoCal: Error in Cal Step : " + ex.Message);
                        accalstatus = ACEnum.ACAbortedBecauseException;
                        ACSendEvent(ACEnum.ACCalStepFailed, 0);
                        ACCalAbort(true);
                    }
                }
            }

        }

        /// <summary>
        /// Does the steps necessary to setup the adapter removal
        /// </summary>
        public void SetupAdapterRemoval()
        {
            // Sets the calibrator to SAME_CONFIG and marks the first of the two passes
            // (doingCalA). The coefficient buffers must exist before AdapterRemovalAfterFirstCal
            // copies into calibA.
            ChannelComponents.TrCalibrator.CalType = CalType.SAME_CONFIG;
            doingAdapterRemoval = true;
            doingCalA = true;
            SetupCalBuffForAdapterRemoval();
        }

        /// <summary>
        /// Each of the three collections is sized from the channel's current point count and the
        /// largest error-term count. CopyCalCoefficients writes fromirf.NumPoints entries into
        /// them, so the point count must not grow between this call and the copies.
        /// </summary>
        private void SetupCalBuffForAdapterRemoval()
        {
            var ncalpts = ChannelComponents.PostProcessingParam.ApplicationNumPoints;
            calibA = new RFCalCoefficientCollection(ChannelComponents.ChanNum);
            ((RFCalCoefficientCollection)calibA).CreateCoefficientTable(CommonRFStructures.GetMaxErrorTermsNeeded(), ncalpts);
            ((RFCalCoefficientCollection)calibA).CreateFreqList(ncalpts);
            calibB = new RFCalCoefficientCollection(ChannelComponents.ChanNum);
            ((RFCalCoefficientCollection)calibB).CreateCoefficientTable(CommonRFStructures.GetMaxErrorTermsNeeded(), ncalpts);
            ((RFCalCoefficientCollection)calibB).CreateFreqList(ncalpts);
            calibC = new RFCalCoefficientCollection(ChannelComponents.ChanNum);
            ((RFCalCoefficientCollection)calibC).CreateCoefficientTable(CommonRFStructures.GetMaxErrorTermsNeeded(), ncalpts);
            ((RFCalCoefficientCollection)calibC).CreateFreqList(ncalpts);
        }

        /// <summary>
        /// Continues the adapter removal cal, after the first cal is completed.
        /// </summary>
        public bool AdapterRemovalAfterFirstCal()
        {
            var success = true;
            // The initial true is replaced by the characterization result. The rest only runs when
            // loading succeeded and the cal was not aborted.
            success = LoadupCharacterization();
            if (success && (!abortCal))
            {
                ((RFCalibrator)ChannelComponents.TrCalibrator).HandleAutocalCompleteBeforeAssureance();
                if (performassurance)
                {
                    success = performassurancetesting();
                }
                //save calA
                CopyCalCoefficients(calibA, ChannelComponents.TrCalibrator.CoefficientsCollection, ChannelComponents.FrequencyList);
                ((RFCalibrator)ChannelComponents.TrCalibrator).HandleAutocalCompleteAfterAssureanceAndFirstAdapterRemoval();

                // Clearing doingCalA marks the second pass.
                doingCalA = false;
                // The second pass measures with the box orientation reversed, because every
                // connection helper chooses its order from ACBoxBackwards.
                ACBoxBackwards = !ACBoxBackwards;
                acstoredata = true;
                accalbusy = false;
                // Assurance is turned back on for the second pass, except for PREMIER_II, which
                // turns it off below.
                performassurance = true;
                // PREMIER and PREMIER_II select FULL3C2, which doCalStep sends to doTradCalStep.
                // TOP_SHELF types and any other value select TOPSHELF2DEG, which goes to
                // doTopShelfCalStep.
                switch (ACBoxType)
                {
                    case ACType.PREMIER:
                    case ACType.PREMIER_II:
                        BaseCalMethod = calmethod = CalMethod.FULL3C2;
                        break;
                    case ACType.TOP_SHELF_I:
                    case ACType.TOP_SHELF_II:
                    default:
                        BaseCalMethod = calmethod = CalMethod.TOPSHELF2DEG;
                        break;
                }
                if (ACBoxType == ACType.PREMIER_II)
                {
                    //no assurance
                    performassurance = false;
                }
                // CalInit runs after the method is chosen, so the reinitialised step sequence
                // matches the new calmethod.
                CalInit();
                accalstatus = ACEnum.ACLoadedPartiallyComplete;
                if (isGpibControl)
                {
                    ACCalCompleteAutoEvent.Set();
                }
                else
                {
                    ACSendEvent(ACEnum.ACLoadedPartiallyComplete, 0);
                }
            }
            else
            {
                // When the cal was aborted but characterization succeeded, no event is sent and
                // true is returned.
                if (!success)
                {
                    ACSendEvent(ACEnum.ACCharacterizationFailed, 0);
                }
                //carry on;
            }
            return success;
        }

        /// <summary>
        /// Implements calibration step dependencies for single port or multiport autocal
        /// </summary>
        private void ConnectAutoCalModuleToSpecifiedPorts()
        {
            // The status is stored in accalstatus and also sent as the event code. Under GPIB
            // control, the wait handle is signalled as well.
            if (m_eCalMode == CalMode.ONE_WAY_SINGLE_PORT || m_eCalMode == CalMode.ONE_WAY_A)
            {
                accalstatus = DetermineOnePortACCalStatus();
            }
            else
            {
                accalstatus = DetermineTwoFourPortACCalStatus();
            }
            if (isGpibControl)
            {
                ACCalCompleteAutoEvent.Set();
            }
            ACSendEvent( accalstatus, 0);

        }

        private ACEnum DetermineOnePortACCalStatus()
        {
            //Determine autocal status
            var ePortNum = PortNumberEnum.NONE;
            var eStatus = ACEnum.ACStatusUnknown;

            // Only the first selected port is used. A null or empty list leaves the port at NONE,
            // which maps to ACAbortedBecauseException, as does any port beyond PORT4.
            if (m_lstSelectedSingleCalPorts != null)
            {
                if (0 < m_lstSelectedSingleCalPorts.Count)
                {
                    ePortNum = m_lstSelectedSingleCalPorts[0];
                }
            }

            switch (ePortNum)
            {
                case PortNumberEnum.PORT1:
                    eStatus = ACEnum.ACLoadedOnePortForward;
                    break;
                case PortNumberEnum.PORT2:
                    eStatus = ACEnum.ACLoadedOnePortReverse;
                    break;
                case PortNumberEnum.PORT3:
                    eStatus = ACEnum.ACLoadedOnePort3;
                    break;
                case PortNumberEnum.PORT4:
                    eStatus = ACEnum.ACLoadedOnePort4;
                    break;
                default:
                    eStatus = ACEnum.ACAbortedBecauseException;
                    break;
            }

            return (eStatus);
        }

        /// <summary>
        /// Determines the current Autocal status of 1Wayfwd, 1Wayrev, or 2Way
        /// </summary>
        /// <returns></returns>
        private ACEnum DetermineTwoFourPortACCalStatus()
        {
            // The transmission port is always read from the PORT1PORT2 config, whatever
            // m_eActiveCalConfig holds.
            var eXmtnPort = ((RFCalibrator)ChannelComponents.TrCalibrator).AutoCalConfigColl[CalXConfig.PORT1PORT2].ActiveTransmissionPort;
            var eStatus = ACEnum.ACStatusUnknown;

            switch (eXmtnPort)
            {
                case TransmissionPort.XMTN12:
                    eStatus = ACEnum.ACLoadedPartiallyComplete12;
                    break;
                case TransmissionPort.XMTN13:
                    eStatus = ACEnum.ACLoadedPartiallyComplete13;
                    break;
                case TransmissionPort.XMTN14:
                    eStatus = ACEnum.ACLoadedPartiallyComplete14;
                    break;
                case TransmissionPort.XMTN23:
                    eStatus = ACEnum.ACLoadedPartiallyComplete23;
                    break;
                case TransmissionPort.XMTN24:
                    eStatus = ACEnum.ACLoadedPartiallyComplete24;
                    break;
                case TransmissionPort.XMTN34:
                    eStatus = ACEnum.ACLoadedPartiallyComplete34;
                    break;
                // Any transmission port not listed above reports the same status as XMTN34.
                default:
                    eStatus = ACEnum.ACLoadedPartiallyComplete34;
                    break;
            }

            return (eStatus);
        }

        /// <summary>
        /// Implements calibration step dependencies for single port autocal
        /// </summary>
        private void ConnectAutoCalModuleToSpecifiedPort()
        {

            // Chooses the measurement method the same way as AdapterRemovalAfterFirstCal, so the
            // steps after the prompt use the dispatcher that matches the box type.
            ACType acType = ACBoxType;
            switch (acType)
            {
                case ACType.PREMIER:
                case ACType.PREMIER_II:
                    BaseCalMethod = calmethod = CalMethod.FULL3C2;
                    break;
                case ACType.TOP_SHELF_I:
                case ACType.TOP_SHELF_II:
                default:
                    BaseCalMethod = calmethod = CalMethod.TOPSHELF2DEG;
                    break;
            }

            // The prompt names the first selected port when there is one, and otherwise falls back
            // to a generic "next port" message.
            string strMsg = null;
            if (m_lstSelectedSingleCalPorts != null && 0 < m_lstSelectedSingleCalPorts.Count)
            {
                strMsg = "Please connect the AutoCal Module to " + m_lstSelectedSingleCalPorts[0].ToString() + " and click OK when done";
            }
            else
            {
                strMsg = "Please connect the AutoCal Module to the next port and click OK when done";
            }

            // This step sends only a prompt with a string payload. Unlike doACModConnectionChange,
            // it makes no commit.
            ACSendEvent(ACEnum.ACPromptMessage, strMsg);
        }

        /// <summary>
        /// Copies the frequency and twelve named error terms, point by point, from fromirf into
        /// toirf; other terms are left untouched. fr and toirf must each have at least
        /// fromirf.NumPoints entries.
        /// </summary>
        public void CopyCalCoefficients(IRFCalCoefficientCollection toirf, IRFCalCoefficientCollection fromirf, List<double> fr)
        {
            // The loop bound comes from the source collection. With 201 source points, indices 0
            // to 200 are written in fr, toirf's frequency list and each of the twelve terms.
            var numpts = fromirf.NumPoints;
            for (var j = 0; j < numpts; j++)
            {
                toirf.FrequencyList[j] = fr[j];
                toirf[ErrorTerms.DIRECT_MATCH].DataValue[j] = fromirf[ErrorTerms.DIRECT_MATCH].DataValue[j];
                toirf[ErrorTerms.SOURCE_MATCH].DataValue[j] = fromirf[ErrorTerms.SOURCE_MATCH].DataValue[j];
                toirf[ErrorTerms.LOAD_MATCH].DataValue[j] = fromirf[ErrorTerms.LOAD_MATCH].DataValue[j];
                toirf[ErrorTerms.TRANSMISSION_TRACKING].DataValue[j] = fromirf[ErrorTerms.TRANSMISSION_TRACKING].DataValue[j];
                toirf[ErrorTerms.OPEN].DataValue[j] = fromirf[ErrorTerms.OPEN].DataValue[j];
                toirf[ErrorTerms.SHORT].DataValue[j] = fromirf[ErrorTerms.SHORT].DataValue[j];
                toirf[ErrorTerms.LOAD].DataValue[j] = fromirf[ErrorTerms.LOAD].DataValue[j];
                toirf[ErrorTerms.REFLECTION_TRACKING].DataValue[j] = fromirf[ErrorTerms.REFLECTION_TRACKING].DataValue[j];
                toirf[ErrorTerms.FORWARD_TRANSMISSION_TRACKING].DataValue[j] = fromirf[ErrorTerms.FORWARD_TRANSMISSION_TRACKING].DataValue[j];
                toirf[ErrorTerms.FORWARD_MATCH].DataValue[j] = fromirf[ErrorTerms.FORWARD_MATCH].DataValue[j];
                toirf[ErrorTerms.REVERSE_TRANSMISSION_TRACKING].DataValue[j] = fromirf[ErrorTerms.REVERSE_TRANSMISSION_TRACKING].DataValue[j];
                toirf[ErrorTerms.REVERSE_MATCH].DataValue[j] = fromirf[ErrorTerms.REVERSE_MATCH].DataValue[j];
            }
        }

        /// <summary>
        /// NextStep implementation for Notify
        /// </summary>
        public void NextStepAdapterRemoval()
        {
            // The status is reset and the GPIB flag is re-read from the device-control mode on
            // every call, before NextCalStepSub reads isGpibControl to decide whether to signal
            // the wait handle.
            accalstatus = ACEnum.ACNoError;
            if (CommonRFStructures.SysCtrl.IsNiDeviceCtrl)
                isGpibControl = true;
            else
                isGpibControl = false;

            NextCalStepSub();
        }

        /// <summary>
        /// Runs the same completion handlers as a normal cal around the optional assurance check.
        /// The second cal's coefficients go into calibB while the calibrator still holds them.
        /// </summary>
        public bool AdapterRemovalAfterSecondCal()
        {
            var success = true;
            ((RFCalibrator)ChannelComponents.TrCalibrator).HandleAutocalCompleteBeforeAssureance();
            if (performassurance)
            {
                success = performassurancetesting();
            }
            //save calB
            CopyCalCoefficients(calibB, ChannelComponents.TrCalibrator.CoefficientsCollection, ChannelComponents.FrequencyList);
            ((RFCalibrator)ChannelComponents.TrCalibrator).HandleAutocalCompleteAfterAssureance();
            //calc cal1
            AdaptorPortSelEnum p = AdaptorPortSelEnum.adapteratPort2;
            // The adapter is placed at port 1 when AdapterToLeft and ACBoxBackwards are equal
            // (both true or both false), and at port 2 when they differ.
            if ((AdapterToLeft && ACBoxBackwards) || (!AdapterToLeft && !ACBoxBackwards))
                p = AdaptorPortSelEnum.adapteratPort1;

            // Passes both saved cals, calibC and adapterLength to the base calibration's
            // adapter-removal routine.
            BaseCal.AdapterRemoval_AC(calibA, calibB, calibC, adapterLength, p);

            // All three collections are released right after the computation, so any use of
            // calibA, calibB or calibC has to happen within AdapterRemoval_AC. The returned value
            // reflects only the assurance step.
            doingAdapterRemoval = false;
            doingCalA = false;


            calibA = null;
            calibB = null;
            calibC = null;
            return success;
        }

        /// <summary>
        /// clears adapter removal structures
        /// </summary>
        public void ClearAdapterRemoval()
        {

            // Resets the same flags and buffers as the end of AdapterRemovalAfterSecondCal,
            // without computing anything. The calibrator's CalType is left unchanged.
            doingAdapterRemoval = false;
            doingCalA = false;

            calibA = null;
            calibB = null;
            calibC = null;
        }
        /// <summary>
        /// Aborts through the general calibration abort. sayabort is passed through unchanged.
        /// </summary>
        public void AbortAdapterRemoval(bool sayabort)
        {
            AbortCalibration(sayabort);
        }

        /// <summary>
        /// Performs the AutoCal Assurance Check
        /// </summary>
        private bool performassurancetesting()
        {
            // err starts at Fail, so an exception from PerformAssurance both returns false and
            // sends the assurance-failed event. A Fail result without an exception still returns
            // true; only accalstatus and the event record it.
            var success = true;
            var err = CalStatus.Fail;
            try
            {
                err = (CalStatus)BaseCal.PerformAssurance();
            }
            catch (Exception ex)
            {
                success = false;
                MtELWrapper.WriteErrorToEventLog("AutoCal: Error in Calibration Assurance Step : " + ex.Message);
            }

            if (err == CalStatus.Fail)
            {
                ACSendEvent(ACEnum.ACAssurenceFailed, 0);
                accalstatus = ACEnum.ACAssurenceFailed;
            }
            else
            {
                // Success is sent with a payload of 1, while the failure event uses 0.
                ACSendEvent(ACEnum.ACNoError, 1);
                accalstatus = ACEnum.ACNoError;
            }
            return success;
        }

        /// <summary>
        /// Selects the appropriate autocal step number
        /// </summary>
        /// <param name="number"></param>
        public void doCalStep(int number)
        {
            // Setting currentcalstep here means a direct call also moves the step pointer that
            // NextCalStepSub advances. A calmethod other than the two below throws, and
            // NextCalStepSub turns that into an abort.
            doingorientation = false;
            currentcalstep = number;
            switch (calmethod)
            {
                case CalMethod.FULL3C2:
                    doTradCalStep(number);
                    break;
                case CalMethod.TOPSHELF2DEG:
                    doTopShelfCalStep(number);
                    break;
                default:
                    throw new Exception("bad case in docalstep");
            }
        }


        /// <summary>
        /// used to measure the load step
        /// </summary>
        /// <param name="ePortNum"></param>
        void MeasLoad1(PortNumberEnum ePortNum)
        {
            // In the one-port modes the orientation comes from the PORT1 config's per-port setting
            // for the measured port. Otherwise the global ACBoxBackwards is used. When backwards,
            // short is connected before load.
            var currentState = ACBoxBackwards;
            if (m_eCalMode == CalMode.ONE_WAY_SINGLE_PORT || m_eCalMode == CalMode.ONE_WAY_A)
            {
                currentState = ChannelComponents.TrCalibrator.AutoCalConfigColl[CalXConfig.PORT1].GetACBoxBackwards(ConvertToCalPort(ePortNum));
            }
            if (currentState)
            {
                ACconnectShortLoad1();
            }
            else
            {
                ACconnectLoad1Short();
            }

            CheckStoreData();
            MeasureLoad(ePortNum);
            sendCommit();

        }

        /// <summary>
        /// used to measure the load step
        /// </summary>
        /// <param name="ePortNum"></param>
        void MeasLoad2(PortNumberEnum ePortNum)
        {
            // Uses the same orientation rule as MeasLoad1, with the second load standard.
            var currentState = ACBoxBackwards;
            if (m_eCalMode == CalMode.ONE_WAY_SINGLE_PORT || m_eCalMode == CalMode.ONE_WAY_A)
            {
                currentState = ChannelComponents.TrCalibrator.AutoCalConfigColl[CalXConfig.PORT1].GetACBoxBackwards(ConvertToCalPort(ePortNum));
            }
            if (currentState)
            {
                ACconnectShortLoad2();
            }
            else
            {
                ACconnectLoad2Short();
            }
            CheckStoreData();
            MeasureLoad2(ePortNum);
            sendCommit();


        }

        /// <summary>
        /// used to measure the load step
        /// </summary>
        /// <param name="ePortNum"></param>
        void MeasLoad3(PortNumberEnum ePortNum)
        {

            // Uses the same orientation rule as MeasLoad1, with the third load standard.
            var currentState = ACBoxBackwards;
            if (m_eCalMode == CalMode.ONE_WAY_SINGLE_PORT || m_eCalMode == CalMode.ONE_WAY_A)
            {
                currentState = ChannelComponents.TrCalibrator.AutoCalConfigColl[CalXConfig.PORT1].GetACBoxBackwards(ConvertToCalPort(ePortNum));
            }
            if (currentState)
            {
                ACconnectShortLoad3();
            }
            else
            {
                ACconnectLoad3Short();
            }
            CheckStoreData();
            MeasureLoad3(ePortNum);
            sendCommit();


        }


        /// <summary>
        /// Used to measure the Open step
        /// </summary>
        /// <param name="ePortNum"></param>
        void MeasOpen(PortNumberEnum ePortNum)
        {

            // Reversed orientation selects the short-open connection, the opposite of what
            // MeasShort selects, so the open standard ends up on the measured port either way.
            var currentState = ACBoxBackwards;
            if (m_eCalMode == CalMode.ONE_WAY_SINGLE_PORT || m_eCalMode == CalMode.ONE_WAY_A)
            {
                currentState = ChannelComponents.TrCalibrator.AutoCalConfigColl[CalXConfig.PORT1].GetACBoxBackwards(ConvertToCalPort(ePortNum));
            }
            if (currentState)
            {
                ACconnectShortOpen();

            }
            else
            {
                ACconnectOpenShort();
            }
            CheckStoreData();
            MeasureOpen(ePortNum);
            sendCommit();
        }

        /// <summary>
        /// Used to retrieve the currrent Autocal step.
        /// </summary>
        /// <returns></returns>
        internal ACDoSteps GetCurrentAutoCalStep()
        {
            // Returns NotInUse when no step is active, instead of indexing doCalSteps at 0.
            var ret = ACDoSteps.NotInUse;
            if (currentcalstep > 0)
            {
                ret = doCalSteps[currentcalstep];
            }
            return ret;
        }

        /// <summary>
        /// used to measure the short step
        /// </summary>
        /// <param name="ePortNum"></param>
        void MeasShort(PortNumberEnum ePortNum)
        {
            // The mapping is the mirror of MeasOpen: reversed orientation selects open-short.
            var currentState = ACBoxBackwards;
            if (m_eCalMode == CalMode.ONE_WAY_SINGLE_PORT || m_eCalMode == CalMode.ONE_WAY_A)
            {
                currentState = ChannelComponents.TrCalibrator.AutoCalConfigColl[CalXConfig.PORT1].GetACBoxBackwards(ConvertToCalPort(ePortNum));
            }
            if (currentState)
            {
                ACconnectOpenShort();
            }
            else
            {
                ACconnectShortOpen();

            }
            CheckStoreData();
            MeasureShort(ePortNum);
            sendCommit();
        }

        /// <summary>
        /// Runs one top-shelf step. Each measurement connects the module, calls CheckStoreData,
        /// measures and commits, in that order. Steps not listed, and doNoStep, throw.
        /// </summary>
        private void doTopShelfCalStep(int number)
        {
            switch (doCalSteps[number])
            {

                case ACDoSteps.doL1PortA:
                    MeasLoad1(m_ePortA);
                    break;
                case ACDoSteps.doL1SinglePortCal:
                    MeasLoad1(m_eSinglePortCalPort);
                    break;
                case ACDoSteps.doL2SinglePortCal:
                    MeasLoad2(m_eSinglePortCalPort);
                    break;
                case ACDoSteps.doL3SinglePortCal:
                    MeasLoad3(m_eSinglePortCalPort);
                    break;
                case ACDoSteps.doOpenSinglePortCal:
                    MeasOpen(m_eSinglePortCalPort);
                    break;
                case ACDoSteps.doShortSinglePortCal:
                    MeasShort(m_eSinglePortCalPort);
                    break;
                case ACDoSteps.doSetupSinglePortCalPort:
                    PopulateSinglePortCalPort();
                    break;
                // Port B uses the opposite connection order from port A: here reversed orientation
                // selects load-short. The same inversion applies to the open, short, L2 and L3
                // port-B cases.
                case ACDoSteps.doL1PortB:
                    if (ACBoxBackwards)
                    {
                        ACconnectLoad1Short();
                    }
                    else
                    {
                        ACconnectShortLoad1();
                    }
                    CheckStoreData();
                    MeasureLoad(m_ePortB);
                    sendCommit();
                    break;
                case ACDoSteps.doOPortA:
                    MeasOpen(m_ePortA);
                    break;
                case ACDoSteps.doOPortB:
                    if (ACBoxBackwards)
                    {
                        ACconnectOpenShort();
                    }
                    else
                    {
                        ACconnectShortOpen();
                    }
                    CheckStoreData();
                    MeasureOpen(m_ePortB);
                    sendCommit();
                    break;
                case ACDoSteps.doSPortA:
                    MeasShort(m_ePortA);
                    break;
                case ACDoSteps.doSPortB:
                    if (ACBoxBackwards)
                    {
                        ACconnectShortOpen();
                    }
                    else
                    {
                        ACconnectOpenShort();
                    }
                    CheckStoreData();
                    MeasureShort(m_ePortB);
                    sendCommit();
                    break;
                case ACDoSteps.doTxx:
                    ACconnectThru1();
                    CheckStoreData();
                    MeasureThrough(m_eActiveTransmissionPorts);
                    sendCommit();
                    break;

                case ACDoSteps.doL2PortA:
                    MeasLoad2(m_ePortA);
                    break;
                case ACDoSteps.doL2PortB:
                    if (ACBoxBackwards)
                    {
                        ACconnectLoad2Short();
                    }
                    else
                    {
                        ACconnectShortLoad2();
                    }
                    CheckStoreData();
                    MeasureLoad2(m_ePortB);
                    sendCommit();
                    break;
                case ACDoSteps.doL3PortA:
                    MeasLoad3(m_ePortA);
                    break;
                case ACDoSteps.doL3PortB:
                    if (ACBoxBackwards)
                    {
                        ACconnectLoad3Short();
                    }
                    else
                    {
                        ACconnectShortLoad3();
                    }
                    CheckStoreData();
                    MeasureLoad3(m_ePortB);
                    sendCommit();
                    break;
                case ACDoSteps.doT2xx:
                    ACconnectThru2();
                    CheckStoreData();
                    MeasureThrough2(m_eActiveTransmissionPorts);
                    sendCommit();
                    break;
                case ACDoSteps.doT3xx:
                    ACconnectThru3();
                    CheckStoreData();
                    MeasureThrough3(m_eActiveTransmissionPorts);
                    sendCommit();
                    break;
                case ACDoSteps.doT4xx:
                    ACconnectThru4();
                    CheckStoreData();
                    MeasureThrough4(m_eActiveTransmissionPorts);
                    sendCommit();
                    break;
                case ACDoSteps.doPreOrient:
                    //only done between start and 4x4 sw port.
                    //swport will generally be 1, but user option to change
                    PreOrientation();
                    break;

                // The orientation steps set doingorientation before measuring. NextCalStepSub and
                // doCalStep clear it again on the next step.
                case ACDoSteps.doOrient2: //use port1 and port2
                    ACconnectShortShort();
                    doingorientation = true;
                    CheckStoreData();
                    MeasureThrough(m_eActiveTransmissionPorts);
                    sendCommit();
                    break;
                case ACDoSteps.doOrient3:
                    ACconnectShortLoad1(); //use port2 and port3
                    doingorientation = true;
                    CheckStoreData();
                    MeasureThrough2(m_eActiveTransmissionPorts);
                    sendCommit();
                    break;
                case ACDoSteps.doOrient4:
                    ACconnectLoad2Short(); //use port3 and port4
                    doingorientation = true;
                    CheckStoreData();
                    MeasureThrough3(m_eActiveTransmissionPorts);
                    sendCommit();
                    break;
                case ACDoSteps.doOrientRest:
                    OrientRestore();
                    break;
                case ACDoSteps.doPostOrient:
                    //only done if swport=start.
                    PostOrientation();
                    break;


                case ACDoSteps.doPreTThru:
                    preTrueThru();
                    break;
                // The true-thru and additional-thru steps use m_eAddThruPortPair and make no
                // connection change. The other thru steps use m_eActiveTransmissionPorts.
                case ACDoSteps.doTrueThru:

                    CheckStoreData();
                    MeasureTrueThrough(m_eAddThruPortPair);
                    sendCommit();

                    break;

                // In the top-shelf path this step only runs AdapterRemovalAfterFirstCal. The
                // traditional path also measures a load on port A here.
                case ACDoSteps.doAfterFirstCal:
                    AdapterRemovalAfterFirstCal();
                    break;
                // Measures a port-A load without changing the connection or calling CheckStoreData
                // first.
                case ACDoSteps.continueAdapterRemovalCal:
                    MeasureLoad(m_ePortA);
                    sendCommit();
                    break;
                case ACDoSteps.doACModConnectionChange:
                    ConnectAutoCalModuleToSpecifiedPorts();
                    sendCommit();
                    break;
                case ACDoSteps.doACModConnChangeSinglePort:
                    ConnectAutoCalModuleToSpecifiedPort();
                    break;
                //used by thru process.
                case ACDoSteps.doContextSwitch:
                    CalComplete(true);
                    break;

                case ACDoSteps.doAdditionalThrus:

                    CheckStoreData();
                    MeasureAdditionalThru(m_eAddThruPortPair);
                    sendCommit();

                    break;

                case ACDoSteps.doPreIsolation:
                    preIsolation();
                    break;
                // Isolation mode is switched on in the calibrator after the isolation measurement
                // and before the commit.
                case ACDoSteps.doIsolation:
                    ACconnectShortShort();
                    CheckStoreData();
                    MeasureIsolation(m_eActiveTransmissionPorts);
                    ((RFCalibrator)ChannelComponents.TrCalibrator).SetACIsolationMode(true);
                    sendCommit();
                    break;

                case ACDoSteps.doNoStep:
                default:
                    throw new Exception("bad case in docalstep");
            }


        }

        /// <summary>
        /// used to execute ka/ka3 run step.
        /// </summary>
        /// <param name="number"></param>
        private void doTradCalStep(int number)
        {
            // Runs one traditional (FULL3C2) step using the single-call connect helpers. Unlike
            // the top-shelf path, no step calls CheckStoreData. DoneCalSteps and any unlisted step
            // throw.
            switch (doCalSteps[number])
            {

                case ACDoSteps.doOPortA:
                    ACconnectLightningOpen();
                    MeasureOpen(m_ePortA);
                    sendCommit();
                    break;
                case ACDoSteps.doOPortB:
                    ACconnectLightningOpen();
                    MeasureOpen(m_ePortB);
                    sendCommit();
                    break;
                case ACDoSteps.doSPortA:
                    ACconnectLightningShort();
                    MeasureShort(m_ePortA);
                    sendCommit();
                    break;
                case ACDoSteps.doSPortB:
                    ACconnectLightningShort();
                    MeasureShort(m_ePortB);
                    sendCommit();
                    break;
                case ACDoSteps.doL1PortA:
                    ACconnectLightningLoad();
                    MeasureLoad(m_ePortA);
                    sendCommit();
                    break;
                case ACDoSteps.doL1PortB:
                    ACconnectLightningLoad();
                    MeasureLoad(m_ePortB);
                    sendCommit();
                    break;
                case ACDoSteps.doTxx:
                    ACconnectLightningThru();
                    MeasureThrough(m_eActiveTransmissionPorts);
                    sendCommit();
                    break;
                // In this path the T4 step measures assurance instead of a fourth thru.
                case ACDoSteps.doT4xx:
                    ACconnectLightningAssurance();
                    MeasureAssurance(m_eActiveTransmissionPorts);
                    sendCommit();
                    break;
                case ACDoSteps.doPreTThru:
                    preTrueThru();
                    break;
                // The true thru is measured on the active transmission ports, not on
                // m_eAddThruPortPair as in the top-shelf path.
                case ACDoSteps.doTrueThru:
                    MeasureTrueThrough(m_eActiveTransmissionPorts);
                    sendCommit();
                    break;
                case ACDoSteps.doAfterFirstCal:
                    AdapterRemovalAfterFirstCal();
                    MeasureLoad(m_ePortA);
                    sendCommit();
                    break;



                case ACDoSteps.doNoStep:
                case ACDoSteps.doACModConnectionChange:
                case ACDoSteps.DoneCalSteps:
                default:
                    throw new Exception("bad case in docalstep");

            }
        }

        /// <summary>
        /// sends a hardware commit to tell pro about fresh datadump
        /// </summary>
        public void sendCommit()
        {
            // The commit comes before the flag, so InRFCalMeasurementState is set only after the
            // commit call returns.
            ChannelComponents.ForceCommit();
            InRFCalMeasurementState = true;
        }
    }
}
