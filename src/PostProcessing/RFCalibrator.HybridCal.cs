using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

using VallaLio.Impl.PostProcessing.Calibration;

using Rendalor.Calibration;

using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using ObneTec.VNAException;

namespace VallaLio.Impl.PostProcessing
{
    internal partial class RFCalibrator : PostProcessingControlBase, IRFCalibrator, IIPostProcessingControl, IIRFCalibratorCalAction, ISerializable, IDisposable
    {
        public bool CheckIfReflectiveMeasurementCompleteFor12TermLRX()
        {
            bool completeMeasurement = false;
            try
            {
                // Only a TRM calibration that isLRXCal() reports as LRX is accepted; any other
                // combination throws before the bit fields are read.
                if (!((CalType == CalType.TRM) && isLRXCal()))
                {
                    throw new VNAArgumentException(ExceptionEnum.ArgumentInvalid, "This method is only available for 2 port LRX calibration.", "Not Available.");
                }
              
                // Copies the needed-measurement masks for every port so that clearing the
                // line-match flags below leaves measurementNeededBitField itself untouched.
                CalMeasurementBitField[] LRXBound = new CalMeasurementBitField[SysConfig.MaxPortsAvailableWithExtTestSetIntVal];
                for (int i = 0; i < SysConfig.MaxPortsAvailableWithExtTestSetIntVal; i++)
                {
                    LRXBound[i] = new CalMeasurementBitField(measurementNeededBitField[i].Mask);
                }
                // Line-match measurements are removed from the required set on ports 1 and 2, so
                // the reflective check passes even when no LRX line-match standard has been
                // measured yet.
                LRXBound[0].SetOff(CalMeasurementBitField.Flag.AllLRXLineMatch);
                LRXBound[1].SetOff(CalMeasurementBitField.Flag.AllLRXLineMatch);
                // Both ports must have every remaining required flag set; one port complete and
                // the other missing a single reflective standard still returns false.
                if (measurementCompleteBitField[0].AllOn(LRXBound[0].Mask) && measurementCompleteBitField[1].AllOn(LRXBound[1].Mask))
                {
                    completeMeasurement = true;
                }
              
            }
            catch (VNAArgumentException e)
            {
                throw e;
            }
            return completeMeasurement;
        }

        public bool CheckIfHasAnyMeasurementDone()
        {
            bool hasMeasurements = false;
            // A null bit-field array counts as "no measurements" rather than raising an exception.
            // Only the first two ports are examined.
            if (measurementCompleteBitField != null)
            {
                if (measurementCompleteBitField[0].AnyOn() || measurementCompleteBitField[1].AnyOn())
                {
                    hasMeasurements = true;
                }
            }
            return hasMeasurements;
        }


        private bool IsNonStandardMode()
        {
            bool returnValue = false;
            // The channel's current application decides the mode; ChanNum is cast to int to index
            // the channel collection.
            AppConfigType curAppConfig = SysCtrl.ChannelCollection[(int)ChanNum].CurrentApplication.AppConfigType;
            switch (curAppConfig)
            {
                // These four application types are treated as non-standard, and the factory cal is
                // never reported as applied while one of them is active.
                case AppConfigType.HarmonicPower:
                case AppConfigType.HighPower:
                case AppConfigType.ImpedanceStandTrans:
                case AppConfigType.NormalPower:
                    {
                        returnValue = true;
                        break;
                    }
                default:
                    {
                        returnValue = false;
                        break;
                    }
            }

            return returnValue;
        }

        public bool IsRFFactoryCalBeingApplied
        {
            get
            {
                // These two models never report the factory cal as applied, whatever the factory
                // cal flags hold.
                if (((SysCtrl.NIVNAModel == NIVNAModel.VectorStar40)||(SysCtrl.NIVNAModel == NIVNAModel.ShockLine))) //No Factory Cal for VS4
                {
                    return false;
                }
                else
                {
                    bool returnVar = false;

                    if (IsNonStandardMode()) // case in which you are in Harmonic or other modes.
                    {
                        returnVar = false;
                    }
                    else if (SysCtrl.FactoryCal.RFCal.ApplyCal && SysCtrl.FactoryCal.RFCal.CalExist)
                    {
                        if (CalStatus)
                        {
                            returnVar = false;
                        }
                        else if (SysCtrl.FactoryCal.RFCal.CalExist)
                        {
                            returnVar = true;
                        }
                    }
                    else
                    {
                        returnVar = false;
                    }
                    return returnVar;

                }
            }
        }

        public ICalPortUsed IsPortUsedInCal // should not be updated when left calAction menu.
        {
            get
            {
                return CommonRFAccess.IsPortUsedInCal;
            }
        }

        public ITwoPortCalSubSetCollection TwoPortCalSubSet
        {
            get
            {
                return CommonRFAccess.TwoPortSubSets;
            }
        }
        public ITFRCalSubSetCollection TFRCalSubSet
        {
            get
            {
                return CommonRFAccess.TFRCalSubSets;
            }
        }

        public IDictionary<CalPort, CalType> CalLists
        {
            get
            {
                return CommonRFAccess.CalLists;
            }
        }

        public ILoadTypeSubSetCollection LoadTypeCollection
        {
            get
            {
                return CommonRFAccess.LoadTypeCollection;
            }
        }

        #region HYBRID CAL PUBLIC METHODS FOR SCPI AND DLL

        #region NEW FUNCTIONS FOR NEW HYBRID CAL

        /// <summary>
        /// Measures the transmission if set up appropriately when in hybrid cal mode.
        /// Throws VNAArgumentException if the module is not set up appropriately.
        /// </summary>
        /// <param name="port">The Transmission port to measure, using or, not using embedding.</param>
        public void MeasureHybridCalTransmission(TransmissionPort port)
        {
            try
            {
                // CanMeasureThru is set only once a valid hybrid setup file has been input, and it
                // is cleared again when the hybrid cal completes, so a thru cannot be measured
                // before setup or after completion.
                if (HybridCal.CanMeasureThru)
                {
                    // The sweep is brought back to the frequencies and point count of the last
                    // hybrid input before measuring, so the thru data lines up point for point
                    // with the file-based standards.
                    NeedToSetupForHybridCal();
                    MeasureTransmission(port);
                }
                else
                {
                    throw new VNAArgumentException(ExceptionEnum.ApplicationChanNotActive, "Not allowed when setup has not been set yet. Please input appropriate file before measuring.", "Not allowed at this time.");
                }
            }
            catch (VNAArgumentException VNAe)
            {
                throw VNAe;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in MeasureHybridCalTransmission.", e);
                throw e;
            }

        }

        /// <summary> 
        /// Input an ISD file for use in S-para measurements. Only files supported are:
        /// 1. single isd file, for use in full S, contains S11, S12, S21, S22 (2 port device calibration)
        /// 2. Dual isd files, one contains S11a, one contains S21a. for either full S forward or reverse measurement. (2 port device)
        /// 3. Dual isd files, one contains S22b, one contains S12b. for either full S forward or reverse measurement. (2 port device)
        /// 4. Single Isd file, contains S11a, for single 2-port or T/R measurements. (test port calibration)
        /// 5. Single Isd file, contains S22b, for single 2-port or T/R measurements. (test port calibration)
        /// </summary>
        /// <param name="calType">The type of calibration whether single or 2 port.</param>
        /// <param name="calPort">In the case of single port device cal, this is the test port, for 2 port device cal this is the cal output port.</param>
        /// <param name="numFiles">Number of file to input</param>
        /// <param name="file1Path">The absolute path of the first file. ALL ISD files MUST BE LOCATED IN "NIVNACalHybrids" DIRECTORY AND THE DIRECTORY STRUCTURE MUST BE PRESERVED.</param>
        /// <param name="file2Path">The absolute path of the second file.</param>
        /// <param name="file3Path">The absolute path of the first file.</param>
        /// <param name="file4Path">The absolute path of the second file.</param>
        public HybridCalInputStatus InputHybridCalSetup(HybridCalTypes calType, HybridCalResultantCalPorts calPort, int numFiles, string file1Path,
            string file2Path, string file3Path, string file4Path)
        {
            try
            {
                // The flag is set before the input call, so it stays set even if the input throws.
                // SetHybridCalComplete later depends on it being true.
                inHybridCal = true;

                return ((HybridCal)HybridCal).InputHybridCalSetup(this, calType, calPort, numFiles, file1Path, file2Path, file3Path, file4Path);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InputHybridCalSetup of RFCalibrator.", e);
                throw e;
            }
        }

        public HybridCalInputStatus InputHybridCalSetupForTwoPortToFourPort(HybridCalTypes calType,
            HybridCalResultantCalPorts calPort, int numFiles, TransmissionPort calAPort, string file1Path,
            string file2Path)
        {
            try
            {
                inHybridCal = true;
                return ((HybridCal)HybridCal).InputHybridCalSetupForTwoPortToFourPort(this, calType, calPort, numFiles, calAPort, file1Path, file2Path);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InputHybridCalSetup of RFCalibrator.", e);
                throw e;
            }
        }

        internal void NeedToSetupForHybridCal()
        {
            double startFreq = ((HybridCal)hybridCal).LastHybridInputStartFreq;
            double stopFreq = ((HybridCal)hybridCal).LastHybridInputStopFreq;
            int numPoints = ((HybridCal)hybridCal).LastHybridInputNumPoints;

            bool sendCommit = false;

            double startFreqNow = 0.0, stopFreqNow = 0.0;

            GetAppropriateStartStopFreq(ref startFreqNow, ref stopFreqNow);
            // Exact floating-point comparison; any difference reconfigures the sweep. ForceCommit
            // is sent only when something changed, so a matching setup costs no commit.
            if ((startFreqNow != startFreq) || (stopFreqNow != stopFreq)) // frequency not adjusted.
            {
                ChannelComponents.LinearFrequencySweep.Frequency.ConfigureStartStopFreq(startFreq, stopFreq);
                sendCommit = true;
            }
            int numPointsNow = GetAppropriateNumPoints();
            if (numPointsNow != numPoints)
            {
                // The point count is taken from the hybrid input again rather than from the local
                // numPoints; the two hold the same value.
                ChannelComponents.LinearFrequencySweep.Frequency.NumPoints = ((HybridCal)hybridCal).LastHybridInputNumPoints;
                sendCommit = true;
            }
            if (sendCommit)
            {
                ChannelComponents.ForceCommit(ChanNum);
            }
        }

        internal void SetUpForHybridCal(CalMethod method, CalType calType, CalPort portSelection, HybridCalMethod hM)
        {
            
            try
            {
                // The display setup is saved first so that SetHybridCalComplete can restore it
                // after the cal is assigned.
                CommonRFAccess.SaveDisplaySetup();

                // Sweep alignment happens before the calibration method, type and port are
                // assigned.
                NeedToSetupForHybridCal();
                
                CalMethod = method;
                CalType = calType;
                PortSelection = portSelection;
                switch (hM)
                {
                   case HybridCalMethod.Measurement2Port:
                        {
                            // A 2-port measurement hybrid uses only cal A, in the forward
                            // direction, on the selected port; cal B is switched off.
                            TwoPortCalSubSet.SetCalAPort(HelperFunctions.ConvertsCalPortToTransmissionPort(portSelection));
                            TwoPortCalSubSet[CalNum.CalNum1].CalType = TwoPortCalType.Forward;
                            TwoPortCalSubSet.SetCalBIsUsed(false);
                            break;
                        }
                   case HybridCalMethod.MeasurementMultipleOffsetShort:
                        {
                            break;
                        }
                   case HybridCalMethod.TFDualOffsetShortAdapterMeasurement:
                        {
                            break;
                        }
                   case HybridCalMethod.TFDualOffsetShortMeasurement:
                        {
                            break;
                        }
                   default:
                        {
                            break;
                        }
                }

            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetupForHybridCal.", e);
                throw e;
            }
        }

        private void ProcessHybridCalCalComplete()
        {
            try
            {
                inProcessingCalComplete = true;
                // CalExist is set and the temporary coefficients are cleared before the cal is
                // computed, so stale coefficients are never mixed into the result.
                CalExist = true;
                CommonRFAccess.ClearTempCoeff();

                // A simulated cal skips the isolation detection and the hybrid computation; only
                // the state bookkeeping below is run.
                if (!isSimulatedCal)
                {
                    // If any isolation standard was measured on port 1, isolation is both marked
                    // as measured and included in the cal; otherwise both flags are cleared.
                    if (transMeasurementCompleteBitField[0].AnyOn(CalTransMeasurementBitField.Flag.AllIsol))
                    // there is at least one isolation standard measured, thru positions has to be done. (processing which thru, is done later.
                    {
                        IsolationMeasured = true;
                        IncludeIsolation = true;
                    }
                    else
                    {
                        IsolationMeasured = false;
                        IncludeIsolation = false;
                    }
                    // The cal kit is set up on BaseCal before PerformHybridCal, which relies on
                    // it.
                    InternalActiveCal.SetupCalKit(BaseCal);
                    BaseCal.PerformHybridCal();
                }

                // Created lazily so that AssignExistingCal has a target after the first hybrid
                // cal.
                if (ExistingCal == null)
                {
                    ExistingCal = new CommonRFCalParamAccess(ChannelComponents);
                }
                if (inHybridCal)
                {
                    inHybridCal = false;
                    ((HybridCal)HybridCal).CanMeasureThru = false; // when done with the new hybrid cal, turn this back off.
                }
                // Marks the RF cal state as finished. The flags set next force interpolation and a
                // cal action set on the next check.
                InRFCalState = false;

                CalActionNeeded.SetOn(CalActionBitField.ActionFlag.InterpolateMeasureMath | CalActionBitField.ActionFlag.NeedInterpolateCal | CalActionBitField.ActionFlag.NeedCalActionSet); // if not in hybrid cal, calAction set is needed. if in hybrid cal, does not matter for action set is needed on the next time you come in calAction menu. Because you
                // HAVE to apply the cal that time.
                CheckNeededAction();   
            }
            catch (Exception e)
            {
                // On failure the hybrid state is still cleared so that a later thru measurement is
                // refused. The exception is logged and rethrown to the caller.
                if (inHybridCal)
                {
                    inHybridCal = false;
                    ((HybridCal)HybridCal).CanMeasureThru = false; // when done with the new hybrid cal, turn this back off.
                }
                MtELWrapper.WriteErrorToEventLog("Exception caught in processHybridCalCalComplete of RFCalibrator.", e);
                throw e;
            }
            finally
            {
                // Cleared on every path, including failure.
                inProcessingCalComplete = false;
            }
        }

        private void SetHybridCalComplete()
        {
            if (inHybridCal)
            {
                try
                {
                    // ProcessHybridCalCalComplete clears inHybridCal itself. The later assignment
                    // only repeats that, and the outer check has already been made.
                    ProcessHybridCalCalComplete();
                    // apply your cal only if it's hybrid CAL
                    AssignExistingCal();
                    // recover the displaySetup after setting up Existing Cal, so that it's not overwritten.
                    CommonRFAccess.RecoverDisplaySetup(false);
                    CalStatus = true;
                    inHybridCal = false;

                    if (ChannelComponents.EmbeddingDeembedding != null)
                    {
                        ChannelComponents.EmbeddingDeembedding.SaveNewCal();
                    }
                    // The base cal is recalled before the application commit, so the commit
                    // refreshes using the recalled cals.
                    RecallBaseCal();
                    SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.Commit(); // restore back to what it was. // this is done to refresh applications and recall the cals.
                    calComplete = true;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in SetHybridCalComplete.", e);
                    throw e;
                }
            }
            else
            {
                // Completing is refused unless an input call or SetInHybridCalState has put the
                // calibrator in hybrid cal mode.
                throw new VNAArgumentException(ExceptionEnum.ApplicationChanNotActive, "Function not available when not in hybrid cal.", "Not Allowed.");
            }
        }

        public void SetInHybridCalState(bool val)
        {
            inHybridCal = val;
        }

        #endregion

        #endregion

        public bool HighSensitivityMode
        {
            get
            {
                return commonRFCalAcces.HighSensitivity;
            }
            set
            {
                // Switching into high sensitivity requests re-interpolation of the cal and the
                // measurement math. Switching back out requests nothing, and setting the same
                // value does nothing.
                if (value != commonRFCalAcces.HighSensitivity)// came from standard mode
                {
                    if (value)// into high sensitivity Mode.
                    {
                        CalActionNeeded.SetOn(CalActionBitField.ActionFlag.NeedInterpolateCal | CalActionBitField.ActionFlag.InterpolateMeasureMath);
                        CheckNeededAction();
                    }
                }
                // The new mode is stored after CheckNeededAction has run, so that action sees the
                // previous HighSensitivity value.
                commonRFCalAcces.HighSensitivity = value; // the new value should overwrite whatever was in effect before.
            }
        }
    }
}
