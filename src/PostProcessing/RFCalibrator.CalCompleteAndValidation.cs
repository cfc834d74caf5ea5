using System;
using ObneTec;
using ObneTec.PostProcessing;
using ObneTec.VNAException;
using System.Collections.Generic;
using System.Windows.Forms;
using MTS = ObneTec.MTEnum.TransmissionPort;
using VallaLio.Impl.PostProcessing.Calibration;
using VallaLio.Impl.ActionClass;

namespace VallaLio.Impl.PostProcessing
{
    internal partial class RFCalibrator : PostProcessingControlBase, IRFCalibrator
    {
        #region IIPostProcessingControl Members
        public bool CalComplete
        {
            get
            {
                return calComplete;
            }
            set
            {
                // Runs the completion work when the flag becomes true. The finally block always
                // raises calCompleteEvent with the stored flag, so listeners hear about it even
                // when completion throws.
                bool cleanUpAnEvent = false;
                try
                {
                    // Read once per call so that ProcessCalComplete can tell a bus-driven
                    // completion from a UI-driven one. It is cleared in the finally block so the
                    // value never carries over to a later call.
                    inGpibCtrl = SysCtrl.IsNiDeviceCtrl;  //optimization to set this here
                    calComplete = value;
                    if (calComplete)
                    {
                        if (InHybridCal)
                        {
                            SetHybridCalComplete();  //hybrid calibration executes in multiple points; we determine cal complete after last point aquired
                        }
                        else
                        {
                            // The flag has to be captured before ProcessCalComplete runs, because
                            // that method clears inThruUpdate once the thru update has been
                            // performed.
                            bool newEnty = inThruUpdate;
                            ProcessCalComplete();

                            // These update methods rebuild the cal from an existing thru
                            // measurement. The existing cal is always reassigned for them, and the
                            // channel's application is committed afterwards.
                            if (CalMethod == MTEnum.CalMethod.ComplexRatioUpdateAlreadyTakenThru || CalMethod == MTEnum.CalMethod.ForwardOnlyUpdateAlreadyTakenThru)
                            {
                                AssignExistingCal();
                                if (!isSimulatedCal)
                                {
                                    // A simulated cal has no prior measurement to validate
                                    // against, so CalStatus is left unchanged and the display
                                    // setup is not recovered.
                                    CalStatus = true;  // cal only valid if preceded by some other measurement                                    
                                    CommonRFAccess.RecoverDisplaySetup(false);
                                }
                                SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.Commit();
                            }
                            else
                            {
                                // On a thru update the existing cal is kept as it is, so only a
                                // fresh cal replaces ExistingCal here.
                                if (!newEnty)
                                    AssignExistingCal();
                                if (!isSimulatedCal)
                                {
                                    // Recover the apps measurement that's set to etc. by the cal fns.
                                    // The user updates this w/  SetApplication for on-the-fly;
                                    // these changes are otherwise lost w/ the recover made here.
                                    CommonRFAccess.RecoverDisplaySetup(false);
                                    CalStatus = true;  // cal only valid if preceded by some other measurement
                                }
                            }
                            // Save new cal coefficients to disk
                            if (ChannelComponents.EmbeddingDeembedding != null)
                            {
                                ChannelComponents.EmbeddingDeembedding.SaveNewCal();  // restores port extensions for embed/de-embed
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // The flag is set here but not read anywhere in this method.
                    cleanUpAnEvent = true;
                    MtELWrapper.WriteErrorToEventLog("Error in RFCalibrator.CalComplete. ", exc);
                    ChannelComponents.InformClientOfDisplayMessage("Error occured when trying to SetCalComplete.", MTEnum.DisplayInfoType.DisplayMessageError);
                    // Rethrowing the caught object resets its stack trace. The finally block still
                    // raises the completion event before the exception leaves.
                    throw exc;
                }
                finally
                {
                    inGpibCtrl = false;

                    if (CalCompleteEvent != null)
                        CalCompleteEvent(this, new ThreeParamEventArgs<Boolean>(calComplete, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// True only for channel 1 while the system is in the factory-cal state. Any other channel,
        /// or any other state, gives false.
        /// </summary>
        private bool FactoryCalInProgress()
        {
            bool calInProgress = false;

            // we can not set ic mode on factory cal as some special settings
            // need to be done for factory cal.
            if (ChanNum == MTEnum.ChannelEnum.Channel1 && 
                SysCtrl.SystemState == MTEnum.SystemStateEnum.FactoryCalState)
                calInProgress = true;

            return calInProgress;
        }

        /// <summary>
        /// Does the coefficient computation for a completed cal. Exceptions are logged and
        /// rethrown here, so CalComplete does not go on with the assignment and saving after a
        /// failure at this step.
        /// </summary>
        private void ProcessCalComplete()
        {
            try
            {
                // inProcessingCalComplete is true only while this method runs. The finally block
                // resets it on both success and failure.
                inProcessingCalComplete = true;
                CalExist = true;
                // Temporary coefficients are cleared before any new computation, so stale
                // intermediate terms cannot mix with the new result.
                CommonRFAccess.ClearTempCoeff();
                if (!isSimulatedCal)
                {
                    // A thru update replaces only the thru terms of BaseCal, after the thru cal
                    // kit has been checked and set.
                    if (inThruUpdate)
                    {
                        // check/set current cal kit on thru update
                        InternalActiveCal.CheckAndSetThruCalKitForThruUpdate(BaseCal);
                        BaseCal.PerformThruUpdate();
                        inThruUpdate = false;

                        // Puts back the reciprocal setting saved for savedReciprocalPort. The
                        // saved flag is then cleared so the restore happens only once.
                        if (savedReciprocalStatus)
                        {
                            TransmissionPorts[savedReciprocalPort].UseReciprocal = true;
                            savedReciprocalStatus = false; // reset
                        }
                    }
                    else
                    {
                        // set-local sub channel based on resulting measurements
                        if (transMeasurementCompleteBitField[0].AnyOn(CalTransMeasurementBitField.Flag.AllIsol))
                        {
                            IsolationMeasured = true;
                            IncludeIsolation = true;
                        }
                        else
                        {
                            IsolationMeasured = false;
                            IncludeIsolation = false;
                        }

                        // set cal kit - here our pre-defined cal kit values are remapped into cal types
                        // the cal kit is dependent on the available hardware
                        if (isSuperLRM())
                        {
                            //We need this extra check because calComplete can be called by GPIB client that turned FCP on
                            //manually with GPIB commands.
                            if (inGpibCtrl)
                            {
                                InternalActiveCal.SetupCalKit(BaseCal);
                                BaseCal.PerformCal_Part_1();
                                BaseCal.PerformCal_Part_2();
                            }
                            else if (lrxCal != null)
                            {
                                lrxCal.ProcessCalCompleteForTwoStageALRM();
                            }
                        }
                        else
                        {
                            InternalActiveCal.SetupCalKit(BaseCal);
                            BaseCal.PerformCal();
                        }
                    }
                }

                // ExistingCal is created only when it is null, so an existing instance is reused
                // across completions.
                if (ExistingCal == null)
                    ExistingCal = new CommonRFCalParamAccess(ChannelComponents);

                InRFCalState = false;
                // Flags the follow-up actions that CheckNeededAction then processes. It runs after
                // InRFCalState is cleared, so those actions see the channel as out of cal state.
                CalActionNeeded.SetOn(CalActionBitField.ActionFlag.Action1 | CalActionBitField.ActionFlag.Action5 | CalActionBitField.ActionFlag.Action6);
                CheckNeededAction();
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in processCalComplete of RFCalibrator.", exc);
                throw;
            }
            finally
            {
                inProcessingCalComplete = false;
            }
        }

        /// <summary>
        /// To be called if only channel is effected and we need to update without 
        /// setting it to cal complete.
        /// </summary>
        public void CalculateCoefficients()
        {
            InternalActiveCal.SetupCalKit(BaseCal);
            BaseCal.PerformCal();
            AssignFreqListToCoeff(CoefficientsCollection);
        }

        /// <summary>
        /// Used when user need to finish up it's adapter removal [or temperature cal]. 
        /// This will record all data points taken when it's in ( cal is started by app software) adapter removal mode.
        /// </summary>
        public void FinishAdapterRemoval()
        {
            try
            {
                CalExist = true;
                calComplete = true;
                InRFCalState = false;
                AssignExistingCal();
                // Save new cal coefficients to disk
                if (ChannelComponents.EmbeddingDeembedding != null)
                {
                    ChannelComponents.EmbeddingDeembedding.SaveNewCal();  // restores port extensions for embed/de-embed
                }
                CalStatus = true;
            }
            catch (Exception exc)
            {
                MtELWrapper.WriteErrorToEventLog("Error in AdapterRemoval.CalComplete. ", exc);
                ChannelComponents.InformClientOfDisplayMessage("Error occured Finish Adapter Removal.", MTEnum.DisplayInfoType.DisplayMessageError);
                throw exc;
            }
            finally
            {
                if (CalCompleteEvent != null)
                    CalCompleteEvent(this, new ThreeParamEventArgs<Boolean>(calComplete, ActionClass.ChannelNumber, ActionClass.AppName));
            }
        }

        #endregion // IIPostProcessingControl Members

        #region IIRFCalAction

        /// <summary>
        /// Simulate a cal process
        /// Use for: factory cal, unit test verification
        /// External COPT routines can take +10 min. to run.  
        /// This allows us to verify theory of operation, and test COPT, in a shorter period for development,
        /// and unit test validation.
        /// This only works for unguided (API) cal procedures (e.g. port extension cal)
        /// </summary>
        /// <param name="caltype">Calibration Type</param>
        public void SimulateCalibration(MTEnum.CalType caltype)
        {
            // The simulation needs a single port. Any multi-port or other selection falls back to
            // Port1.
            MTEnum.CalPort port;

            if (PortSelection == MTEnum.CalPort.Port1 || PortSelection == MTEnum.CalPort.Port2)
                port = PortSelection;
            else
                port = MTEnum.CalPort.Port1;

            SimulateCalibration(caltype, port);
        }

        /// <summary>
        /// isSimulatedCal is true for the whole run, so CalComplete skips the hardware-based
        /// coefficient math and CalStatus. It is reset in finally even when validation throws.
        /// </summary>
        public void SimulateCalibration(MTEnum.CalType caltype, MTEnum.CalPort port)
        {
            try
            {
                isSimulatedCal = true;

                // Cal types not listed here use the current port selection and subsets without
                // change.
                switch (caltype)
                {
                    case MTEnum.CalType.UserCalc:
                        PortSelection = MTEnum.CalPort.Ports1234;  // need to do all ports
                        break;
                    case MTEnum.CalType.PortExtension:
                    case MTEnum.CalType.EmbeddingDeEmbedding:
                    case MTEnum.CalType.APCPortExtension:
                        // the port for these cal types can be only one of the ports (defined at the start of sim cal)
                        PortSelection = port;
                        break;
                    case MTEnum.CalType.TwoPortReflectTransNorm:
                    case MTEnum.CalType.TwoPortReflectRespIso:
                    case MTEnum.CalType.TwoPortReflectTrans:
                        // Two-port types need a port pair. A single port, or all four ports, is
                        // rejected before any subset is changed.
                        if (!validateSimulatedPortForTwoPort(port))
                        {
                            throw new VNAArgumentException(ExceptionEnum.INVALID_ARGUMENT, "Invalid port entered for two port cal.", "Invalid port entered.");
                        }
                        TwoPortCalSubSet.SetCalBIsUsed(false);
                        TwoPortCalSubSet.SetCalAPort(HelperFunctions.ConvertsCalPortToTransmissionPort(port));
                        // RefAReversePathBSetConnections is the default and is used for
                        // TwoPortReflectTransNorm.
                        MTEnum.TwoPortCalType twoPortType = MTEnum.TwoPortCalType.RefAReversePathBSetConnections;
                        if (caltype == MTEnum.CalType.TwoPortReflectRespIso)
                            twoPortType = MTEnum.TwoPortCalType.TransThruNormalization;
                        else if (caltype == MTEnum.CalType.TwoPortReflectTrans)
                            twoPortType = MTEnum.TwoPortCalType.ISS;
                        TwoPortCalSubSet[MTEnum.CalNum.CalA].CalType = twoPortType;
                        break;
                    case MTEnum.CalType.RRCFullTwoPortCalMatchA: //RRC
                    case MTEnum.CalType.RRCResponse2PortRMatchedReflectA: //RRC
                    case MTEnum.CalType.RRCResponse2PortRMatchedReflBToAPath:
                        if (!validateSimulatedPortForTwoPort(port))
                        {
                            throw new VNAArgumentException(ExceptionEnum.INVALID_ARGUMENT, "Invalid port entered for two port cal.", "Invalid port entered.");
                        }
                        // RRC_TFuncResp_RecPathCal is the default and is used for
                        // RRCResponse2PortRMatchedReflBToAPath.
                        MTEnum.TFRCalType tfrType = MTEnum.TFRCalType.RRC_TFuncResp_RecPathCal;
                        if (caltype == MTEnum.CalType.RRCResponse2PortRMatchedReflectA) 
                            tfrType = MTEnum.TFRCalType.RRC_4PortRef_ForPath_B_To_A;
                        else if (caltype == MTEnum.CalType.RRCFullTwoPortCalMatchA) 
                            tfrType = MTEnum.TFRCalType.RRC_4PortRef_ForPath_A_To_B;
                        TFRCalSubSet.SetPortToUseAndCalType(HelperFunctions.ConvertsCalPortToTransmissionPort(port), tfrType);
                        break;
                }

                CalType = caltype;
                InternalActiveCal.CalInit();
                // Setting the property, rather than the field, runs the full completion path,
                // including the event.
                CalComplete = true;
                InRFCalMeasurementState = false;
            }
            catch (VNAArgumentException)
            {
                // Rethrows argument errors with the stack trace intact. Other exceptions propagate
                // anyway, and the finally block still runs.
                throw;
            }
            finally
            {
                isSimulatedCal = false;
            }
        }

        /// <summary>
        /// Need to check if the port is valid for current channel mode.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private bool validateSimulatedPortForTwoPort(MTEnum.CalPort p)
        {
            bool success = false;
            switch (p)
            {
                case MTEnum.CalPort.Ports12:
                case MTEnum.CalPort.Ports13:
                case MTEnum.CalPort.Ports14:
                case MTEnum.CalPort.Ports23:
                case MTEnum.CalPort.Ports24:
                case MTEnum.CalPort.Ports34:
                    success = true;
                    break;
                default:
                    success = false;
                    break;
            }
            return success;
        }

        public bool CopyCalibrationTerm(MTEnum.ErrorTerms calterm, float[] termvalues)
        {
            return BaseCal.copyMTTermtoOCX(termvalues, calterm);
        }

        public bool CompleteNeededMeasurement
        {
            get { return completeNeededMeasurement; }
            set
            {
                try
                {
                    completeNeededMeasurement = value;
                }
                catch (Exception exc)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception in RFCalibrator.CompleteNeededMeasurement: " + exc.Message);
                    throw exc;
                }
                finally
                {
                    // The change is announced even when it is set to the same value.
                    if (CompleteNeededMeasurementEvent != null)
                        CompleteNeededMeasurementEvent(this, new ThreeParamEventArgs<bool>(completeNeededMeasurement, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }
        #endregion

        #region property

        //whether current calmethod is one of the autocal runs
        private bool IsAutoCal
        {
            get
            { return CheckIFAutocal(CalMethod); }
        }

        /// <summary>
        /// Only the two "update already taken thru" methods count as autocal here.
        /// </summary>
        private bool CheckIFAutocal(MTEnum.CalMethod method)
        {
            bool isAutoCal = false;
            if (method == MTEnum.CalMethod.ForwardOnlyUpdateAlreadyTakenThru ||
                method == MTEnum.CalMethod.ComplexRatioUpdateAlreadyTakenThru)
            {
                isAutoCal = true;
            }
            else
            {
                isAutoCal = false;
            }
            return isAutoCal;
        }

        /// <summary>
        /// This method has take advantage, that cal freq list
        /// are index with regular vna frequency list.  Than even 
        /// though it's not cal freq list, we access it by index which 
        /// are pass from getclosetvalue() which assume regular vna freq list
        /// are pass to it.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private double GetCalFreq(int index)
        {
            List<double> freqList = ActiveCoefficientsCollection.FrequencyList;
            return freqList[index];
        }

        /// <summary>
        /// Snaps a proposed frequency to the nearest cal point. For example, with cal points 1, 2
        /// and 3 GHz, 2.4 GHz becomes 2 GHz. The list is assumed to be non-empty.
        /// </summary>
        private double GetClosestCalValue(double propose)
        {
            double newFreqvalue = propose;
            List<double> freqList = ActiveCoefficientsCollection.FrequencyList;
            int closeLoc = 0;

            closeLoc = ActionHelper.FindClosestPositionalValue(propose, freqList, 0);

            newFreqvalue = freqList[closeLoc];
            return newFreqvalue;
        }

        /// <summary>
        /// Acts only when interpolation is turned off on a valid existing cal. Start and stop are
        /// then moved onto cal points, because without interpolation only measured cal frequencies
        /// can be corrected.
        /// </summary>
        private void HandleInterpolationOff(bool val)
        {
            if (val == false && CalExist && CalStatus)
            {
                double newStfreq, newSpfreq;
                double stfreq = ChannelComponents.FrequencySweep.StartFreq;
                double spfreq = ChannelComponents.FrequencySweep.StopFreq;
                newStfreq = GetClosestCalValue(stfreq);
                newSpfreq = GetClosestCalValue(spfreq);
                if (newStfreq != stfreq)
                { ChannelComponents.FrequencySweep.StartFreq = newStfreq; }
                if (newSpfreq != spfreq)
                { ChannelComponents.FrequencySweep.StopFreq = newSpfreq; }

                //re-calculate frequency lists
                RecallSegmentedSweepCalSetup();
                RecallBaseCal();
                //need to keep track of the freq setting to be able to re-cal
                ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SegSweepFreqAction);
                ActionClass.SettingChanges();
            }
        }

        public bool Interpolation
        {
            get
            {
                // Power sweep reports interpolation off, whatever is stored.
                if (ChannelComponents.ApplicationConfiguration.IsPowerSweepMode)
                {
                    return false;
                }
                else
                {
                    return interpolation;
                }
            }
            set
            {
                try
                {
                    // Side effects run only on a real change, but the event fires on every set.
                    if (interpolation != value)
                    {
                        interpolation = value;

                        HandleInterpolationOff(value);

                        // Turning interpolation on with a point count that differs from the
                        // channel's (or with none interpolated yet) requires the cal to be
                        // recalculated for the new frequency list.
                        if (interpolation && interpolativeCoefficientCollection.FrequencyList?.Count != ChannelComponents.FrequencyList.Count && CalStatus)
                        {
                            InformCalOfFreqChange();
                        }
                        // The number of allowed points depends on the interpolation state, so the
                        // maximum is re-applied.
                        ActionClass.AdjustMaxPoints(WorkingChan.MaxPointsAllow);
                    }
                }
                catch (Exception exc)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception in RFCalibrator.Interpolation: ", exc);
                    throw exc;
                }
                finally
                {
                    if (CalInterpolationEvent != null)
                        CalInterpolationEvent(this, new ThreeParamEventArgs<bool>(interpolation, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }


        private MTEnum.SweepTypeEnum ChannelSweepType
        {
            get
            {
                return ChannelComponents.ApplicationConfiguration.ActiveSweepType;
            }
        }

        /// <summary>
        /// Return the current channel that use this RFCalibrator.
        /// </summary>        
        private IChannel WorkingChan
        {
            get
            {
                return SysCtrl.ChannelCollection[ChanNum] as IChannel;
            }
        }

        /// <summary>
        /// Returns NoLongerValid when the cal was taken with multiple source on, or in
        /// mmwave/panorama mode, and that mode is now off. In every other case it returns NotValid,
        /// never Valid.
        /// </summary>
        internal MTEnum.RFCalApplyStatusEnum ValidateCalCorrectedStatus()
        {
            MTEnum.RFCalApplyStatusEnum returnStatus = MTEnum.RFCalApplyStatusEnum.NotValid;

            if (ExistingCal.MultipleSrcSetup.MsApplyInCal && !ChannelComponents.MultipleSourceControl.IsMultipleSourceOn)
            {
                returnStatus = MTEnum.RFCalApplyStatusEnum.NoLongerValid;
            }
            else if (ExistingCal.BBWaveSetup.ApplyInCal && !ChannelComponents.TestSetControl.IsMMWavePanorama)
            {
                returnStatus = MTEnum.RFCalApplyStatusEnum.NoLongerValid;
            }
            return returnStatus;
        }

        /// <summary>
        /// To Validate Power sweep setup.
        /// </summary>
        /// <returns></returns>
        private bool ValidatePowerSweepSetup()
        {
            bool isValidPowerSweepSetup = true;

            //Check source restore power offset in ExistingCal.PowerSweepSetup with current
            IRFPowerSweepPortPowerCollection calPowerSweepSetup = this.ExistingCal.PowerSweepSetup;
            IPowerSweepPortPowerCollection powerSweepPortPowerCollection = this.PowerSweep.PowerSweepPortPowerCollection;
            //Check power attenuator in ExistingCal.PowerSweepSetup with current
            

            IRFPowerSweepPort calPowerSweepSetupPort;
            // Only ports whose stored setup is ValidForCal are compared. The first mismatch in
            // offset, single-power state, single-power value or reference attenuator stops the
            // loop.
            foreach (IPowerSweepPortPower powerSweepPortPower in powerSweepPortPowerCollection)
            {
                // Assumes the stored collection has an entry for every current port number.
                calPowerSweepSetupPort = calPowerSweepSetup[powerSweepPortPower.PortNum];
                if (calPowerSweepSetupPort.ValidForCal)
                {
                    if (powerSweepPortPower.PowerOffset != calPowerSweepSetupPort.PowerOffset)
                    {
                        isValidPowerSweepSetup = false;
                        break;
                    }

                    if (powerSweepPortPower.IsSinglePowerOn != calPowerSweepSetupPort.IsSinglePowerOn)
                    {
                        isValidPowerSweepSetup = false;
                        break;
                    }

                    // The single power value matters only when single-power mode is on, since the
                    // modes are already known to match at this point.
                    if (powerSweepPortPower.IsSinglePowerOn)
                    {
                        if (powerSweepPortPower.SinglePowerValue != calPowerSweepSetupPort.SinglePowerValue)
                        {
                            isValidPowerSweepSetup = false;
                            break;
                        }
                    }

                    if (powerSweepPortPower.Attenuation.RefAttenuator != calPowerSweepSetupPort.RefAttenuator)
                    {
                        isValidPowerSweepSetup = false;
                        break;
                    }
                }
            }
            return isValidPowerSweepSetup;
        }

        /// <summary>
        /// This method check to afford a more robust audit.  If the cal under question is 
        /// for a special type of setting (multisrc on/bbwaveOn/special powersweepMode etc.) 
        /// make sure that the setting match with the setting wihen cal was calculated.
        /// 
        /// When we return true for Valid cal, we don't really mean the Cal Can be applied.  
        /// We only know that the setting of the Cal match the setting off when cal was taken.
        /// </summary>
        /// <returns></returns>
        private bool ValidateProperCalSetting()
        {
            bool calAppliedProperly = true;
            // A cal taken with multiple source needs it still on, with the same start and stop. A
            // cal taken without it is not checked here.
            if (ExistingCal.MultipleSrcSetup.MsApplyInCal)
            {
                if (ChannelComponents.MultipleSourceControl.IsMultipleSourceOn)
                {
                    if (ChannelComponents.MultipleSourceControl.StartFreq != ExistingCal.MultipleSrcSetup.StartFreq)
                    {
                        calAppliedProperly = false;
                    }
                    else if((ChannelComponents.MultipleSourceControl.StopFreq != ExistingCal.MultipleSrcSetup.StopFreq))
                    {
                        calAppliedProperly = false;
                    }
                }
                else
                {
                    calAppliedProperly = false;
                }
            }
            if (ExistingCal.BBWaveSetup.ApplyInCal)
            {
                if (ChannelComponents.TestSetControl.IsMMWavePanorama)
                {
                    if (ChannelComponents.TestSetControl.BandStartFreq != ExistingCal.BBWaveSetup.StartFreq)
                    {
                        calAppliedProperly = false;
                    }
                    else if (ChannelComponents.TestSetControl.BandStopFreq != ExistingCal.BBWaveSetup.StopFreq)
                    {
                        calAppliedProperly = false;
                    }
                }
                else
                {
                    calAppliedProperly = false;
                }
            }

            //Give power sweep mode a second change as power sweep is now special type of setup.
            if (calAppliedProperly)
            {
                switch (ChannelSweepType)
                {
                    case MTEnum.SweepTypeEnum.LogFrequencySweep:
                        break;
                    case MTEnum.SweepTypeEnum.LinearFrequencySweep:
                        break;
                    case MTEnum.SweepTypeEnum.LinearPowerSweep:
                        calAppliedProperly = ValidatePowerSweepSetup();
                        break;
                    case MTEnum.SweepTypeEnum.CWMode:
                        break;
                    case MTEnum.SweepTypeEnum.SegmentedSweep:
                        break;
                    default:
                        break;
                }
            }

            return calAppliedProperly;
        }

        //This method should be use internal ONLY, it in internal wouldn't and can't do share the same name 
        //and signature with interface, which VallaLioSrcInterface.dll does reference.
        internal void SetCalCorrectedStatus()
        {
            if (CalStatus)
            {
                if (ValidateProperCalSetting())
                {
                    CalCorrectedStatus = MTEnum.RFCalApplyStatusEnum.Valid;
                    return;
                }
                else
                {
                    CalCorrectedStatus = MTEnum.RFCalApplyStatusEnum.NoLongerValid;
                    return;
                }
            }
            else
            {
                CalCorrectedStatus = MTEnum.RFCalApplyStatusEnum.NotValid;
            }
        }

        public MTEnum.RFCalApplyStatusEnum CalCorrectedStatus
        {
            get
            {
                return calCorrectedStatus;
            }
            // The event fires on every assignment, even when the value is unchanged.
            internal set
            {
                calCorrectedStatus = value;
                if (RFCalCorrectedEvent != null)
                    RFCalCorrectedEvent(this, new ThreeParamEventArgs<MTEnum.RFCalApplyStatusEnum>(calCorrectedStatus, ChanNum, AppName));
            }
        }
        #endregion

        #region application meausre

        private bool IsLogOrLinearFreqDisplay()
        {
            if (ChannelSweepType == MTEnum.SweepTypeEnum.LinearFrequencySweep || ChannelSweepType == MTEnum.SweepTypeEnum.LogFrequencySweep || ChannelSweepType == MTEnum.SweepTypeEnum.CWMode)
                return true;
            else
                return false;

        }

        /// <summary> This method talk to mobuis2 to enable QData
        /// Basically, from API setup perspective, it wants it for all time when
        /// Q Data is present, maybe we can use this fnc to remove the call trace
        /// from the cal app to the enableUserOfQData call,  
        /// For Power sweep, we need special condition since we need full sweep on/off for power sweep.
        /// </summary>
        private void HandleCallToEnableQData(bool calStatus)
        {
            // Gain ranging and QData handling applies only to the PNA-X model. All other models
            // return without changes.
            if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA_X_VNA)
            {
                // Gain ranging is read from channel 0's application, whichever channel this is.
                IGainRanging gainRangingInterface = SysCtrl.ChannelCollection[0].CurrentApplication.GainRanging;
                //We should call to use Qdata if Qdata present.
                //From driver perspective, this is needed for Power sweep and CW mode.
                if (InRFCalMeasurementState)
                {
                    //Error event can only occur for THRU and THRU reflect type of cal
                    if (RFCalibratorHelper.RequireThruRecip(CalType) && QDataValid() && HighSensitivityMode)
                    {
                        if (!gainRangingInterface.AutoGainRangingEnabled)
                        {
                            // RRC need to always UseQData
                            gainRangingInterface.AutoGainRangingEnabled = true;  //valid only when QData valid
                            // Autocal update methods need the setting committed at once. Other
                            // methods go through the normal settings-change path.
                            if (IsAutoCal)  // needs to be committed first
                            {
                                ChannelComponents.ForceCommit(ChanNum);
                            }
                            else
                                ActionClass.SettingChanges();
                        }
                    }
                    else if (gainRangingInterface.AutoGainRangingEnabled) // Either case, we should not call to use Q-data.
                    {
                        gainRangingInterface.AutoGainRangingEnabled = false;
                        ActionClass.SettingChanges();
                    }
                }
                else if (QDataPresent())
                {
                    // Outside measurement, gain ranging and QData use follow calStatus, so they
                    // are on only when a valid cal exists.
                    if (!InRFCalMeasurementState)
                    {
                        gainRangingInterface.AutoGainRangingEnabled = calStatus; // calstatus indicates cal exist and valid.                        
                        ActionClass.SettingChanges();
                        if (mobius2 != null)
                        {
                            mobius2.EnableUseOfQData(calStatus);
                        }
                    }
                }
                else if (gainRangingInterface.AutoGainRangingEnabled) //else if no Q-Data and it's turn ON.
                {
                    gainRangingInterface.AutoGainRangingEnabled = false;
                    ActionClass.SettingChanges();
                }
            }
        }

        /// <summary>
        /// RcvrConfig validation is setup for 2.8.44 ( =100MHZ to 20GHZ) onwards.
        /// need to set a property how this will work with 2.4 release as well as 2.8 release as well.
        /// </summary>
        /// <param name="allowed">wheter this setup is allowed</param>
        private void ValidateRcvrConfig(ref bool allowed)
        {
            // Handle VNA in receiver mode for PNA-X
            if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA_X_VNA)
            {
                // PNA-X skips all range checks and always allows the cal.
                allowed = true;
                return;
            }

            if (SysConfig.OptionsAvailable.ReceiverOffset_007)
            {
                // Check range of MS band for cal
                if (ExistingCal.MultipleSrcSetup.MsApplyInCal || (ExistingCal.BBWaveSetup != null && ExistingCal.BBWaveSetup.ApplyInCal))
                {
                    // The cal range must overlap the channel's allowed range. A cal entirely below
                    // the minimum or above the maximum is rejected.
                    if (ExistingCal.StopFrequency < WorkingChan.MinFreqAllow)
                    {
                        allowed = false;
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Not Allowed.  Calibration freq is outside allowable Range.", MTEnum.DisplayInfoType.DisplayMessageWarning); 
                        throw new VNAException.VNAArgumentException(ExceptionEnum.INVALID_ARGUMENT, "Not Allowed. Range exceed allowable range.", "Not Allowed.");
                    }
                    else if (ExistingCal.StartFrequency > WorkingChan.MaxFreqAllow)
                    {
                        allowed = false;
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Not Allowed.  Calibration freq is outside allowable Range.", MTEnum.DisplayInfoType.DisplayMessageWarning); 
                        throw new VNAException.VNAArgumentException(ExceptionEnum.INVALID_ARGUMENT, "Not Allowed. Range exceed allowable range.", "Not Allowed.");
                    }

                    if (allowed)
                    {
                        //Check if range falls in MS band, if not inform client of message
                        //Cal is valid.
                        if (ExistingCal.MultipleSrcSetup.MsApplyInCal && !ChannelComponents.MultipleSourceControl.IsMultipleSourceOn)
                        {
                            ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Cal may be invalid.  Cal done with Multiple Src On.", MTEnum.DisplayInfoType.DisplayMessageInformational); 
                        }
                        if (ExistingCal.BBWaveSetup != null && ExistingCal.BBWaveSetup.ApplyInCal && !ChannelComponents.TestSetControl.IsMMWavePanorama)
                        {
                            ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Cal may be invalid.  Cal done in Panorama or MMWave mode.", MTEnum.DisplayInfoType.DisplayMessageInformational); 
                        }
                    }
                }

                //For the condition if user set the msBand after the cal or before the cal time.
                if (ChannelComponents.MultipleSourceControl.IsMultipleSourceOn)
                {
                    // The cal must overlap the multiple-source band. A start equal to the band
                    // stop leaves no usable overlap, so it is rejected as well. Partial overlap
                    // only gives a warning.
                    if (ExistingCal.StopFrequency < channelComponents.MultipleSourceControl.StartFreq)
                    {
                        allowed = false;
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Not Allowed.  Calibration freq is outside MS band.", MTEnum.DisplayInfoType.DisplayMessageWarning); 
                        throw new VNAException.VNAArgumentException(ExceptionEnum.INVALID_ARGUMENT, "Not Allowed. Range exceed multiple src band.", "Not Allowed.");
                    }
                    else if (ExistingCal.StartFrequency > ChannelComponents.MultipleSourceControl.StopFreq)
                    {
                        allowed = false;
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Not Allowed.  Calibration freq is outside MS band.", MTEnum.DisplayInfoType.DisplayMessageWarning); 
                        throw new VNAException.VNAArgumentException(ExceptionEnum.INVALID_ARGUMENT, "Not Allowed. Range exceed multiple src band.", "Not Allowed.");
                    }
                    else if (ExistingCal.StartFrequency == ChannelComponents.MultipleSourceControl.StopFreq)
                    {
                        allowed = false;
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Not Allowed.  Calibration start is same as band stopFreq.", MTEnum.DisplayInfoType.DisplayMessageWarning); 
                        throw new VNAException.VNAArgumentException(ExceptionEnum.INVALID_ARGUMENT, "Not Allowed. Range exceed multiple src band.", "Not Allowed.");
                    }

                    //Check if range falls in MS band, if not inform client of message.
                    else if (ExistingCal.StartFrequency < ChannelComponents.MultipleSourceControl.StartFreq)
                    {
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Cal may be invalid.  Calibration does not fall in MS Band.", MTEnum.DisplayInfoType.DisplayMessageInformational); 
                    }
                    else if (ExistingCal.StopFrequency > channelComponents.MultipleSourceControl.StopFreq)
                    {
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Cal may be invalid.  Calibration does not fall in MS Band.", MTEnum.DisplayInfoType.DisplayMessageInformational); 
                    }
                }

                //set up for BBWave/bbwave combined panorama mode.
                if (ChannelComponents.TestSetControl.IsMMWavePanorama)
                {
                    // Panorama uses the system's lowest source frequency as the lower bound
                    // instead of the band start.
                    double lowFreq = channelComponents.TestSetControl.BandStartFreq;
                    //when panorama, we want to use the lowest freq.
                    if (channelComponents.TestSetControl.IsPanorama)
                    {
                        lowFreq = ((SystemConfiguration)SysConfig).GetLowSrcFreq();
                    }

                    if (ExistingCal.StopFrequency < lowFreq)
                    {
                        allowed = false;
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Not Allowed.  Calibration freq is outside range.", MTEnum.DisplayInfoType.DisplayMessageWarning); 
                        throw new VNAException.VNAArgumentException(ExceptionEnum.INVALID_ARGUMENT, "Not Allowed. Range exceed min/max allowed.", "Not Allowed.");
                    }
                    else if (ExistingCal.StartFrequency > ChannelComponents.TestSetControl.BandStopFreq)
                    {
                        allowed = false;
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Not Allowed.  Calibration freq is outside range.", MTEnum.DisplayInfoType.DisplayMessageWarning); 
                        throw new VNAException.VNAArgumentException(ExceptionEnum.INVALID_ARGUMENT, "Not Allowed. Range exceed min/max allowed.", "Not Allowed.");
                    }
                    else if (ExistingCal.StartFrequency == ChannelComponents.TestSetControl.BandStopFreq)
                    {
                        allowed = false;
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Not Allowed.  Calibration start is equal to max. band stop freq.", MTEnum.DisplayInfoType.DisplayMessageWarning); 
                        throw new VNAException.VNAArgumentException(ExceptionEnum.INVALID_ARGUMENT, "Not Allowed. Range exceed min/max allowed.", "Not Allowed.");
                    }

                    // Partial overlap with the mmwave/panorama band is allowed with an
                    // informational message.
                    if (ExistingCal.StartFrequency < lowFreq)
                    {
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Cal may be invalid.  Calibration does not fall within range of mmwave/panorama band", MTEnum.DisplayInfoType.DisplayMessageInformational);
                    }
                    else if (ExistingCal.StopFrequency > channelComponents.TestSetControl.BandStopFreq)
                    {
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Cal may be invalid.  Calibration does not fall within range of mmwave/panorama", MTEnum.DisplayInfoType.DisplayMessageInformational);
                    }
                }
            }

            //Modular-bb case
            if ((allowed) && (ExistingCal.RcvrConfig == MTEnum.AppConfigType.RecevierDeltaToA))
            {
                // Without the modular-BB option, the cal still has to overlap the channel range
                // and always carries a warning. With the option, a warning appears only when the
                // current application is not in receiver delta-to-A mode.
                if (!SysCtrl.Configuration.OptionsAvailable.ModularBB_080)
                {
                    if (ExistingCal.StopFrequency < WorkingChan.MinFreqAllow)
                    {
                        allowed = false;
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Not Allowed.  Calibration freq is outside allowable Range.", MTEnum.DisplayInfoType.DisplayMessageWarning); 
                        throw new VNAException.VNAArgumentException(ExceptionEnum.INVALID_ARGUMENT, "Not Allowed. Range exceed allowable range.", "Not Allowed.");
                    }
                    else if (ExistingCal.StartFrequency > WorkingChan.MaxFreqAllow)
                    {
                        allowed = false;
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Not Allowed.  Calibration freq is outside allowable Range.", MTEnum.DisplayInfoType.DisplayMessageWarning); 
                        throw new VNAException.VNAArgumentException(ExceptionEnum.INVALID_ARGUMENT, "Not Allowed. Range exceed allowable range.", "Not Allowed.");
                    }
                    if (allowed)
                    {
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Cal may be invalid.  Cal done in Modular-BB mode.", MTEnum.DisplayInfoType.DisplayMessageInformational); 
                    }
                }
                else
                {
                    MTEnum.AppConfigType iCAppConfigType = SysCtrl.ChannelCollection[ChanNum].CurrentApplication.AppConfigType;
                    if (iCAppConfigType != MTEnum.AppConfigType.RecevierDeltaToA)
                    {
                        ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Cal may be invalid.  Cal done in Modular-BB mode.", MTEnum.DisplayInfoType.DisplayMessageInformational); 
                    }
                }
            }
        }

        #endregion // application measure
    }
}
