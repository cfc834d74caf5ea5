/*
 * Restores an existing calibration onto a channel, copies measured S-parameter data between tables
 * and trace buffers, and rolls back or resets the calibrator's state. AssignExistingCal writes
 * sweep points, port count, CW state, line parameters and receiver configuration into
 * CommonRFAccess. It then hands CommonRFAccess to ExistingCal and rebuilds the coefficient
 * frequency list and trace impedance. AbortCal and DefaultSetup roll state back and raise flags in
 * CalActionNeeded, and CheckNeededAction consumes those flags in a fixed order. SetToDefault
 * raises similar flags but leaves them pending. SetRFCalState records the cal status that AbortCal
 * later restores.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization.Formatters.Soap;

using VallaLio.Impl;
using VallaLio.Impl.PostProcessing.Calibration;
using VallaLio.Impl.ActionClass;
using ObneTec;
using ObneTec.Sweep;
using ObneTec.VNAException;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using CenterSpace.NMath.Core;

namespace VallaLio.Impl.PostProcessing
{
    //*******************************************************************************
    internal partial class RFCalibrator : PostProcessingControlBase, IRFCalibrator
    {
        //*******************************************************************************
        void AssignPostProcessBuffSparam()
        {
            /*
             * this was done is TR mode only.
             */
            try
            {

                // Get the needed S-param for the test sets.
                ushort sParamNeeded = ResponseHelper.DetermineSParamNeededInTR(ChannelComponents.TrCalibrator);

                // A zero mask means no S-parameter is needed, so no table is copied.
                if (sParamNeeded != 0)
                {
                    // Each block below tests a fixed mask with AllOn, so it runs only when every
                    // bit of that mask is set in need. The tests are independent of one another,
                    // so several blocks can run in one call.
                    ResponseTableBitField need = new ResponseTableBitField(sParamNeeded);

                    // StartIndex is used as is, while the stop value is raised by one. For
                    // StartIndex 0 and StopIndex 200, CopyList receives 0 and 201.
                    int startIndex = ProcessingParams.StartIndex;
                    int stopIndex = ProcessingParams.StopIndex + 1;
                    // These initial lists serve only the first block. Every later block repoints
                    // both variables before its copy, so each block names its own pair of tables.
                    List<FloatComplex> buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.AmA11].DataBuffer;
                    List<FloatComplex> preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.B11_Measurement].DataBuffer;
                    if (need.AllOn((ushort)17))
                    {
                        // preCalBuff is always passed first and buff second, so a table's role in
                        // the copy depends on which variable it is assigned to.
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                    if (need.AllOn((ushort)18))
                    {
                        buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.AmA21].DataBuffer;
                        preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.B21_Measurement].DataBuffer;
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                    if (need.AllOn((ushort)33))
                    {
                        buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.AmA12].DataBuffer;
                        preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.B12_Measurement].DataBuffer;
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                    if (need.AllOn((ushort)34))
                    {
                        buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.AmA22].DataBuffer;
                        preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.B22_Measurement].DataBuffer;
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                    if (need.AllOn((ushort)68))
                    {
                        buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.Gamma11Tp1].DataBuffer;
                        preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaS11].DataBuffer;
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                    if (need.AllOn((ushort)136))
                    {
                        buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.Gamma21Tp2].DataBuffer;
                        preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaS21].DataBuffer;
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                    if (need.AllOn((ushort)20))
                    {
                        buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.Gamma12Tp1].DataBuffer;
                        preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaS12].DataBuffer;
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                    if (need.AllOn((ushort)24))
                    {
                        buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.Gamma22Tp2].DataBuffer;
                        preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaS22].DataBuffer;
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                    // From here the pairing is reversed compared with the Gamma blocks above. The
                    // GammaS..._1 tables go in buff and the Gamma..._1 tables go in preCalBuff.
                    if (need.AllOn((ushort)36))
                    {
                        buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaS11_1].DataBuffer;
                        preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.Gamma11_1].DataBuffer;
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                    if (need.AllOn((ushort)40))
                    {
                        buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaS12_1].DataBuffer;
                        preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.Gamma12_1].DataBuffer;
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                    if (need.AllOn((ushort)66))
                    {
                        buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaS21_1].DataBuffer;
                        preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.Gamma21_1].DataBuffer;
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                    if (need.AllOn((ushort)72))
                    {
                        buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaS22_1].DataBuffer;
                        preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.Gamma22_1].DataBuffer;
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                    // The last four blocks pair a GammaS...Tl table in buff with a GammaMS..._1
                    // table in preCalBuff.
                    if (need.AllOn((ushort)65))
                    {
                        buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaS11Tl1].DataBuffer;
                        preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaMS11_1].DataBuffer;
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                    if (need.AllOn((ushort)129))
                    {
                        buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaS22Tl2].DataBuffer;
                        preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaMS22_1].DataBuffer;
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                    if (need.AllOn((ushort)130))
                    {
                        buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaS21Tl1].DataBuffer;
                        preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaMS21_1].DataBuffer;
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                    if (need.AllOn((ushort)132))
                    {
                        buff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaS12Tl2].DataBuffer;
                        preCalBuff = ChannelComponents.SparamData[MTEnum.SparamTableEnum.GammaMS12_1].DataBuffer;
                        ActionHelper.CopyList(preCalBuff, buff, startIndex, stopIndex);
                    }
                }
            }
            catch (Exception excep)
            {
                // The failure is logged and thrown again, so the caller still sees it. Copies made
                // by blocks before the failing one stay in place.
                MtELWrapper.WriteInfoToEventLog("Exception in RFCalibrator.AssignPostProcessBuffSparam: ", excep);
                throw excep;
            }
        }

        //*******************************************************************************
        /// <summary>
        /// This is needed for RFCalibrator pattern here s21 is  S21/S12 in reality.
        /// </summary>
        void AssignInOutBuffer()
        {
            // Copies each displayed S-parameter trace's corrected data into its InOutData list and
            // into its response's post-process buffer, over StartIndex..StopIndex inclusive.
            try
            {
                ITraceCollection traces = TraceCollection;
                /*
                * for calibrators
                * Hold on PostProcessDataInterface buffer in
                * S-param !!! NOT IN COLLECTION.
                */
                for (int i = 0; i < traces.NumberOfDisplayTrace; ++i)
                {
                    // Hidden traces are left untouched, and so are responses that are not
                    // SParameter.
                    if (traces[i].IsDisplay)
                    {
                            // The Response lock is taken before the InOutData lock. Keeping that
                            // order wherever both are held avoids two threads each holding one
                            // lock and waiting on the other.
                            lock (traces[i].Response)
                            {
                                if (traces[i].Response is SParameter)
                                {
                                    // rs and the cast used in the loop refer to the same response
                                    // object. Both writes read element j of
                                    // CorrectedDataInterface.DataBuffer, so InOutData and the
                                    // post-process buffer end with equal values at every copied
                                    // index.
                                    SParameter rs = (SParameter)traces[i].Response;
                                    lock (traces[i].InOutData)
                                    {
                                        // The loop below writes up to StopIndex inclusive, so the
                                        // list must hold more than StopIndex items to pass this
                                        // check.
                                        if (traces[i].InOutData.Count > ProcessingParams.StopIndex)
                                        {
                                            int j;
                                            // For StartIndex 10 and StopIndex 12, the loop writes
                                            // j = 10, 11 and 12. Entries outside that range are
                                            // not changed.
                                            for (j = ProcessingParams.StartIndex;
                                                j <= ProcessingParams.StopIndex;
                                                ++j)
                                            {
                                                traces[i].InOutData[j] =
                                                    ((SParameter)traces[i].Response).CorrectedDataInterface.DataBuffer[j];
                                                rs.PostProcessDataInterface.DataBuffer[j] = rs.CorrectedDataInterface.DataBuffer[j];
                                            }
                                        }
                                        else
                                        {
                                            // When the list is too short, nothing is written for
                                            // this trace and only an error is logged. The loop
                                            // then moves on to the next trace.
                                            MtELWrapper.WriteErrorToEventLog(
                                                "Error, InoutData count is less than stopIndex -- RFCalibrator.");
                                        }
                                    }
                                }
                            }                        
                    }
                    // This runs once per loop pass, for displayed and hidden traces alike. It does
                    // not run at all when NumberOfDisplayTrace is zero.
                    AssignAllPostProcessSparamBufferIfNeeded();
                }
            }
            catch (Exception excep)
            {
                // The error is logged and rethrown. Traces handled before the failure keep their
                // new data.
                MtELWrapper.WriteInfoToEventLog("Exception in RFCalibrator.AssignInOutBuffer: ", excep);
                throw excep;
            }
        }

        //*******************************************************************************
        void AssignAllPostProcessSparamBufferIfNeeded()
        {
            // Only a LinearPower sweep changes anything here; other sweep types leave the tables
            // as they are.
            if (ChannelComponents.ApplicationConfiguration.ActiveSweepType ==
                      MTEnum.SweepTypeEnum.LinearPower)
            {
                // Walks every enum value from S11_2 to S22_2 inclusive and sets its DataBuffer
                // from the entry whose value is four lower. For example, an entry with value n
                // takes the buffer of entry n - 4, so this relies on the enum keeping that
                // spacing.
                for (int i = ((int)MTEnum.SparamTableEnum.S11_2); i <= ((int)MTEnum.SparamTableEnum.S22_2); ++i)
                {
                    ChannelComponents.SparamData[(MTEnum.SparamTableEnum)i].DataBuffer =
                        ChannelComponents.SparamData[(MTEnum.SparamTableEnum)(i - 4)].DataBuffer;
                }
            }
        }

        //*******************************************************************************
        public void SetCalMethodToPrev()
        {
            // An IFAutoCal previous method is kept only for a one-port CalType. For any other
            // CalType, PrevCalMethod is first overwritten with None, so CalMethod ends up None as
            // well.
            if ((PrevCalMethod == MTEnum.CalMethod.IFAutoCal)
            && (CalType != MTEnum.CalType.OnePort))
            {
                PrevCalMethod = MTEnum.CalMethod.None;
            }

            CalMethod = PrevCalMethod;
        }

        //*******************************************************************************
        int GetAppropriateNumPoints()
        {
            // Sweep types not listed in the switch keep this starting value of 1.
            int numPts = 1;
            switch (ChannelSweepType)
            {
                case MTEnum.SweepTypeEnum.Linear:
                case MTEnum.SweepTypeEnum.Logarithmic:
                case MTEnum.SweepTypeEnum.LinearPower:
                    // In CW mode, a linear, logarithmic or linear power sweep counts as one point.
                    // CW state is read from LinearFrequencySweep.CwMode, while the point count
                    // comes from FrequencySweep.NumPoints.
                    if (ChannelComponents.LinearFrequencySweep.CwMode.IsCwOn)
                    {
                        numPts = 1;
                    }
                    else
                    {
                        numPts = ChannelComponents.FrequencySweep.NumPoints;
                    }
                    break;
                // Segmented sweeps use total display points: the frequency-based total for
                // LinearSegmented and the index-based total for ListFrequency.
                case MTEnum.SweepTypeEnum.LinearSegmented:
                    numPts = ChannelComponents.LinearSegmentedSweep.FreqBased.TotalDisplayPoints;
                    break;
                case MTEnum.SweepTypeEnum.ListFrequency:
                    numPts = ChannelComponents.LinearSegmentedSweep.IndexBased.TotalDisplayPoints;
                    break;
                case MTEnum.SweepTypeEnum.Power:
                    numPts = ChannelComponents.LinearPowerSweep.NumPoints;
                    break;
            }
            return numPts;
        }

        //*******************************************************************************
        /// <summary>
        /// This is called from touchstone and other setting when freq changes etc.
        /// </summary>
        internal void AssignExistingCal()
        {
            // For an IF autocal, the method is rolled back first, so the setup below runs under
            // the previous method. The flag then triggers the base cal recall and completion at
            // the end.
            bool isIFAutocal = false;
            if (CheckIFAutocal(CalMethod))
            {
                SetCalMethodToPrev();
                isIFAutocal = true;
            }
            int numPts = GetAppropriateNumPoints();
            
            // Everything written to CommonRFAccess from here up to the
            // ExistingCal.AssignExistingCal call is what that call receives. Any new setting must
            // therefore be written before that call.
            CommonRFAccess.CalPoints = numPts;
            // Three- and five-port models always report two ports. Other models report four ports
            // only when the external ports test set is on.
            if ((SysCtrl.NIVNAModel == MTEnum.NIVNAModel.ThreePortModel)
            ||  (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.FivePortModel))
            {
                CommonRFAccess.AvailablePorts = 2;
            }
            else
            {
                if (SysConfig.IsExternalPortsTestSetOn == true)
                    CommonRFAccess.AvailablePorts = 4;
                else
                    CommonRFAccess.AvailablePorts = 2;
            }

            SetCommonParams();
            // CW frequency and state are copied only for a log or linear frequency display. Any
            // other display forces CwMode off.
            if (IsLogOrLinearFreqDisplay())
            {   
                CommonRFAccess.CwFrequency = ChannelComponents.CwMode.CwFrequency;
                CommonRFAccess.CwMode = ChannelComponents.CwMode.IsCwOn;
            }
            else 
            {
                CommonRFAccess.CwMode = false;
            }
            // Three- and five-port models take a short path: the reference plane gets the line
            // type and the receiver config is fixed to S2PConfig. The multiple-source, test-set,
            // power sweep and line parameter setup below is skipped for them.
            if ((SysCtrl.NIVNAModel == MTEnum.NIVNAModel.ThreePortModel)
            ||  (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.FivePortModel))
            {
                ChannelComponents.ReferencePlane.LineType = LineType;
                CommonRFAccess.RcvrConfig = MTEnum.AppConfigType.S2PConfig;
            }
            else
            {
                IMultipleSourceControl mssc;
                ITestSetControl tsc;

                // A failure in either AssignValues call is only logged, so the power sweep, line
                // type and receiver config steps still run. If the first call throws, the BBWave
                // values are not assigned.
                try
                {
                    mssc = this.channelComponents.MultipleSourceControl;
                    ((MsCalSetup)CommonRFAccess.MultipleSrcSetup).AssignValues(
                                                            mssc.IsMultipleSourceOn,
                                                            mssc.StartFreq, 
                                                            mssc.StopFreq);

                    tsc = this.channelComponents.TestSetControl;
                    ((BBWaveCalSetup)CommonRFAccess.BBWaveSetup).AssignValues(
                                                            tsc.IsMMWavePanorama,
                                                            tsc.BandStartFreq,
                                                            tsc.BandStopFreq,
                                                            tsc.BBBreakFreq,
                                                            tsc.BandId,
                                                            tsc.IsPanorama);

                }
                catch (Exception vex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error trying to AssignValues for Multiple Source, BBWaveSetup.", vex);
                }

                // Power sweep port settings are assigned only for a Power sweep, using the
                // channel's frequency indexes and the non-single power points.
                if (ChannelSweepType == MTEnum.SweepTypeEnum.Power)
                {
                    ((RFPowerSweepPortPowerCollection)CommonRFAccess.PowerSweepSetup).AssignValues(
                                                    PowerSweep, 
                                                    ChannelComponents.FrequencyIndexes,
                                                    CommonRFAccess, 
                                                    CommonRFAccess.NonSinglePwrPoints);
                }
                // For waveguide and microstrip, the line parameters are assigned before the
                // reference plane's LineType. Every branch ends by setting LineType.
                if (LineType == MTEnum.LineType.Waveguide)
                {
                    AssignWaveGuideParams();
                    ChannelComponents.ReferencePlane.LineType = LineType;
                }
                else if (LineType == MTEnum.LineType.MicroStrip)
                {
                    ((ReferencePlane)ChannelComponents.ReferencePlane).AssignMicroStripParams(MicrostripParam);
                    ChannelComponents.ReferencePlane.LineType = LineType;
                }
                else
                {
                    ChannelComponents.ReferencePlane.LineType = LineType;
                }
                // Other models take the receiver config from the channel's current application.
                MTEnum.AppConfigType rcvrConfig = SysCtrl.ChannelCollection[ChanNum].CurrentApplication.AppConfigType;
                CommonRFAccess.RcvrConfig = rcvrConfig;
            }
            ((IICommonRFCalParamAccess)ExistingCal).AssignExistingCal(CommonRFAccess);
            // A full-term cal is what the flexible cal may be turned on over (and picks its terms from).
            ((FlexCal)FlexibleCal).AllowToBeTurnOn = RFCalibratorHelper.IsFullTermCal(ExistingCal.CalType);
            // The frequency list is rebuilt only after ExistingCal has been assigned. Trace
            // impedance then comes from ExistingCal.RefImpedance, narrowed to float.
            AssignFreqListToCoeff(CoefficientsCollection);
            ((TraceCollection)TraceCollection).SetAllTracesImpedance((float)ExistingCal.RefImpedance);
            // Completes the IF autocal path begun at the top: the base cal is recalled and
            // calComplete is set after setup ran under the previous method.
            if (isIFAutocal)
            {
                RecallBaseCal();
                calComplete = true;
            }
        }

        void AssignWaveGuideParams()
        {
            // Cut-off and dielectric stay 0 when the cal is not LRX and CalMethod matches none of
            // the cases below.
            double cutOff = 0;
            double diel = 0;
            // An LRX cal takes priority over CalMethod when choosing the parameter set.
            if (isLRXCal())
            {
                cutOff = LRXParams.WaveGuideParams.CutOffFreq;
                diel = LRXParams.WaveGuideParams.Dieletric;
            }
            else
            {
                switch (CalMethod)
                {
                    // None shares the SOLX parameter set.
                    case MTEnum.CalMethod.None:
                    case MTEnum.CalMethod.SOLX:
                        cutOff = SolxParams.WaveGuideParams.CutOffFreq;
                        diel = SolxParams.WaveGuideParams.Dieletric;
                        break;
                    case MTEnum.CalMethod.SSLT:
                        cutOff = SSLTParams.WaveGuideParams.CutOffFreq;
                        diel = SSLTParams.WaveGuideParams.Dieletric;
                        break;
                    case MTEnum.CalMethod.SSST:
                        cutOff = SSSTParams.WaveGuideParams.CutOffFreq;
                        diel = SSSTParams.WaveGuideParams.Dieletric;
                        break;
                }
            }

            // The same two values go to CommonRFAccess and to the reference plane, so both hold
            // the same waveguide setup.
            CommonRFAccess.WaveGuideParams.Dielectric = diel;
            CommonRFAccess.WaveGuideParams.CutOffFrequency = cutOff;
            ((ReferencePlane)ChannelComponents.ReferencePlane).AssignWaveGuideParams(diel, cutOff);
        }
        //*******************************************************************************
        internal void AssignFreqListToCoeff(IRFCalCoefficientCollection col)
        {
            // Chooses a point count and a frequency list and passes both to CreateFreqList on the
            // collection, which is cast to RFCalCoefficientCollection.
            List<double> dLst = null;
            int numPts;
            if (IsLogOrLinearFreqDisplay())
            {
                // In CW mode, the list holds one frequency: FrequencyList[FrequencyIndexes[0]].
                // For example, if FrequencyIndexes[0] is 5, the list is { FrequencyList[5] }.
                if (ChannelComponents.CwMode.IsCwOn)
                {
                    numPts = 1;
                    dLst = new List<double>(1);
                    for (int i = 0; i < numPts; ++i)
                    {
                        dLst.Add(ChannelComponents.FrequencyList[ChannelComponents.FrequencyIndexes[i]]);
                    }
                }
                else
                {
                    // Outside CW mode, the whole FrequencyList is passed, with
                    // FrequencySweep.NumPoints as the count.
                    numPts = ChannelComponents.FrequencySweep.NumPoints;
                    dLst = ChannelComponents.FrequencyList;
                }
            }
            else
            {
                // Other displays use the sweep-type count from GetAppropriateNumPoints together
                // with the full list.
                numPts = GetAppropriateNumPoints();
                dLst = ChannelComponents.FrequencyList;
            }
            (col as RFCalCoefficientCollection).CreateFreqList(numPts, dLst);
        }
        //*******************************************************************************
        internal void AbortCal(bool recoverSetup)
        {
            try
            {
                // Hybrid cal is left first, and its thru measurement is disabled.
                if (inHybridCal)
                {
                    this.inHybridCal = false;
                    ((HybridCal)HybridCal).CanMeasureThru = false;
                }
                /*
                 * 1. for now keep it simple.
                 */
                CommonRFAccess.InRFCalState = false;
                // Both cal state flags are cleared before anything is recovered.
                this.InRFCalMeasurementState = false;

                // Coefficients are recovered before the Q data is deserialized and the base cal is
                // recalled.
                CommonRFAccess.RecoverCoefficientAfterAbort();

                /*
                 * 2 In troubleshooting, this can be undone later
                 */
                DeserializeQData();
                /*
                 * 3 recallBaseCal
                 */
                RecallBaseCal();
                /*
                 * 4. Recover setup.
                 */
                if (recoverSetup)
                {
                    // With recoverSetup, the isolation state and display setup are restored.
                    // Without it, only SetupAlreadySave is cleared.
                    CommonRFAccess.SetIsolMeasuredOnAbort();
                    CommonRFAccess.RecoverDisplaySetup(true);
                }
                else
                {
                    CommonRFAccess.SetupAlreadySave = false;
                }
                /*
                 * 5. Recover reciprocal ports
                 */
                if (this.savedReciprocalStatus)
                {
                    // The saved port gets UseReciprocal back once. Clearing the saved flag keeps a
                    // second abort from applying it again.
                    this.TransmissionPorts[savedReciprocalPort].UseReciprocal = true;
                    savedReciprocalStatus = false;
                }
                /*
                 * 6. Recover Cal Status
                 */
                CalStatus = CommonRFAccess.CalStatusBeforeCalStart;
                // CalStatus has just returned to the value SetRFCalState saved on entering cal
                // state. These flags reconfigure the needed bits and clear the completion,
                // measurement table, needed-bit and initiated state. CheckNeededAction then
                // applies them at once.
                this.CalActionNeeded.SetOn(CalActionBitField.ActionFlag.ConfigureBitsNeeded |
                                            CalActionBitField.ActionFlag.ClearCalMeasurementTable |
                                            CalActionBitField.ActionFlag.ClearBitCompletedFlags |
                                            CalActionBitField.ActionFlag.ClearBitNeededFlags |
                                            CalActionBitField.ActionFlag.ClearCalInitiated);
                CheckNeededAction();
            }
            catch (Exception excep)
            {
                // Errors are logged and not rethrown. Steps after the failing one do not run.
                MtELWrapper.WriteErrorToEventLog("Error in RFCalibrator AbortCal. ", excep);
            }
        }
        public void AbortCal()
        {
            // The public overload always restores the display setup.
            AbortCal(true);
        }
        //*******************************************************************************
        internal MTEnum.CalPort CurrentMeasuredPort
        {
            // Both accessors pass straight through to CommonRFAccess; no value is stored in this
            // class.
            get { return CommonRFAccess.CurrentMeasuredPort; }
            set { CommonRFAccess.CurrentMeasuredPort = value; }
        }
        //*******************************************************************************
        public void CheckNeededAction()
        {
            try
            {
                // Each branch handles one pending flag and then turns it off. The branches run in
                // this fixed order: None, ClearCalInitiated, InformCalFreqChange,
                // ClearBitCompletedFlags, ClearCalMeasurementTable, ConfigureBitsNeeded,
                // ClearBitNeededFlags, ClearTransmissionPorts, ValidateCompleteNeededBits. A
                // branch that throws leaves its own flag and all later flags set for the next
                // call.
                if (CalActionNeeded.AnyOn())
                {
                    /*
                     * 0, 只做一次， 最快
                     */
                    if (CalActionNeeded.AnyOn(CalActionBitField.ActionFlag.None))
                    {
                        // ClearField is called before any other flag is examined.
                        CalActionNeeded.ClearField();
                    }
                    if (CalActionNeeded.AnyOn(CalActionBitField.ActionFlag.ClearCalInitiated))
                    {
                        this.CalInitiated = false;
                        /*
                         * clearing all can cause some thru not measure if it is measured with calmethod=None.
                         * resulting in not complete. for example,
                         * thru1 -- calmethod = None ... with cal initiated
                         * thru3 -- calmethod = fulltwoport ... with cal initiated
                         * going back to thru1 with calmethod = fulltwoport will have one thru missing.
                         */
                        measurementCompleteBitField.ClearAllFields();
                        transMeasurementCompleteBitField.ClearAllFields();
                        CalActionNeeded.SetOff(CalActionBitField.ActionFlag.ClearCalInitiated);
                    }
                    if (CalActionNeeded.AnyOn(CalActionBitField.ActionFlag.InformCalFreqChange))
                    {
                        // During a thru update, the initiated state and completion data survive
                        // the frequency change. Otherwise CalInitiated is cleared before
                        // InformCalOfFreqChange, and all completion bits and the measurement table
                        // are cleared after it.
                        if (this.inThruUpdate == false)
                        {
                            if (this.CalInitiated == true)
                            {
                                this.CalInitiated = false;
                            }
                        }
                        InformCalOfFreqChange();

                        if (this.inThruUpdate == false)
                        {
                            measurementCompleteBitField.ClearAllFields();
                            transMeasurementCompleteBitField.ClearAllFields();
                            ClearCalMeasurementComplete();
                        }
                        CalActionNeeded.SetOff(CalActionBitField.ActionFlag.InformCalFreqChange);
                    }
                    if (CalActionNeeded.AnyOn(CalActionBitField.ActionFlag.ClearBitCompletedFlags))
                    {
                        measurementCompleteBitField.ClearAllFields();
                        transMeasurementCompleteBitField.ClearAllFields();
                        // CompleteNeededMeasurement is reset along with the completion bits.
                        this.CompleteNeededMeasurement = false;
                        CalActionNeeded.SetOff(CalActionBitField.ActionFlag.ClearBitCompletedFlags);
                    }

                    if (CalActionNeeded.AnyOn(CalActionBitField.ActionFlag.ClearCalMeasurementTable))
                    {
                        ClearCalMeasurementComplete();
                        CalActionNeeded.SetOff(CalActionBitField.ActionFlag.ClearCalMeasurementTable);
                    }

                    if (CalActionNeeded.AnyOn(CalActionBitField.ActionFlag.ConfigureBitsNeeded))
                    {
                        // Needed bits are rebuilt from MainCalType and the current CalMethod, so
                        // CalMethod must already be set when this flag is handled.
                        this.SetNeededBits(MainCalType, CalMethod);
                        CalActionNeeded.SetOff(CalActionBitField.ActionFlag.ConfigureBitsNeeded);
                    }
                    if (CalActionNeeded.AnyOn(CalActionBitField.ActionFlag.ClearBitNeededFlags))
                    {
                        measurementNeededBitField.ClearAllFields();
                        transMeasurementNeededBitField.ClearAllFields();
                        CalActionNeeded.SetOff(CalActionBitField.ActionFlag.ClearBitNeededFlags);
                    }

                    if (CalActionNeeded.AnyOn(CalActionBitField.ActionFlag.ClearTransmissionPorts))
                    {
                        // Every transmission port is excluded without reconfiguring bits, so this
                        // branch does not rebuild the needed bits.
                        foreach (KeyValuePair<MTEnum.TransmissionPort, IThruRecipModel> item in TransmissionPorts)
                        {
                            IThruRecipModel port = item.Value;
                            ((ThruRecipModel)port).SetIsIncludeWithOutConfiguringBits(false);
                        }
                        CalActionNeeded.SetOff(CalActionBitField.ActionFlag.ClearTransmissionPorts);
                    }
                    if (CalActionNeeded.AnyOn(CalActionBitField.ActionFlag.ValidateCompleteNeededBits))
                    {
                        // CompleteNeededMeasurement simply mirrors the validation result.
                        if (ValidateCompleteNeededMeasurement() == true)
                        {
                            this.CompleteNeededMeasurement = true;
                        }
                        else
                        {
                            this.CompleteNeededMeasurement = false;
                        }
                        CalActionNeeded.SetOff(CalActionBitField.ActionFlag.ValidateCompleteNeededBits);
                    }
                }
            }
            catch (Exception excep)
            {
                // The error is logged and rethrown to the caller.
                MtELWrapper.WriteInfoToEventLog("Exception in RFCalibrator.CheckNeededAction: ", excep);
                throw excep;
            }
        }

        //*******************************************************************************
        internal void DefaultSetup()
        {
            // Resets the calibrator to a coax, no-method state. Unlike SetToDefault, it clears
            // SetupAlreadySave, resets RefImpedance to 50, adds ClearCalInitiated and runs
            // CheckNeededAction at once.
            try
            {
                CommonRFAccess.SetupAlreadySave = false;
                // A stop/start sweep is requested and SettingChanges is called before the cal
                // state is reset.
                this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStopStartSweep);
                this.ActionClass.SettingChanges();
                calExist = false;
                applyCal = false;

                this.InRFCalMeasurementState = false;
                this.InRFCalState = false;
                CalMethod = MTEnum.CalMethod.None;
                // CalType changes only for three- and five-port models; other models keep their
                // current CalType.
                if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.ThreePortModel)
                {
                    CalType = MTEnum.CalType.FullA;
                }
                else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.FivePortModel)
                {
                    CalType = MTEnum.CalType.OnePort;
                }
                LineType = MTEnum.LineType.Coax;
                CalInitiated = false;
                DisplayCalStatus = false;
                IncludeIsolation = false;
                Interpolation = false;
                IsolationMeasured = false;
                this.RefImpedance = 50;
                CalActionNeeded.SetOn(
                                      CalActionBitField.ActionFlag.ConfigureBitsNeeded
                                      | CalActionBitField.ActionFlag.ClearCalMeasurementTable
                                      | CalActionBitField.ActionFlag.ClearBitCompletedFlags
                                      | CalActionBitField.ActionFlag.ClearBitNeededFlags
                                      | CalActionBitField.ActionFlag.ClearCalInitiated);
                // HybridCal may be null here, so its thru flag is cleared only when one exists.
                if (this.HybridCal != null)
                {
                    ((HybridCal)HybridCal).CanMeasureThru = false;
                }
                HighSensitivityMode = false;

                CheckNeededAction();
            }
            catch (Exception excep)
            {
                // Errors are logged and not rethrown.
                MtELWrapper.WriteErrorToEventLog("Exception in call to RFCalibrator.SetToDefault ", excep);
            }
        }
        //*******************************************************************************
        public void SetToDefault()
        {
            // Resets to the same base state as DefaultSetup, with three additions. It caps max
            // points by model, reports the disabled cal through CalStatusEvent, and clears
            // true-reciprocal setup on the two- and three-port autocal configs.
            try
            {
                this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStopStartSweep);
                this.ActionClass.SettingChanges();
                calExist = false;
                if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.ThreePortModel)
                {
                    // The max point limit is chosen by model: one value for three-port, one for
                    // five-port, and one for every other model.
                    this.ActionClass.AdjustMaxPoints(3201);
                }
                else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.FivePortModel)
                {
                    this.ActionClass.AdjustMaxPoints(20001);
                }
                else
                {
                    this.ActionClass.AdjustMaxPoints(25000);
                }
                applyCal = false;
                // The event carries applyCal, already false, along with the channel number and
                // application name. It is skipped when there are no subscribers.
                if (this.CalStatusEvent != null)
                {
                    CalStatusEvent(this, new ThreeParamEventArgs<bool>(applyCal, ChanNum, AppName));
                }

                this.InRFCalMeasurementState = false;
                this.InRFCalState = false;
                CalMethod = MTEnum.CalMethod.None;
                if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.ThreePortModel)
                {
                    CalType = MTEnum.CalType.FullA;
                }
                else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.FivePortModel)
                {
                    CalType = MTEnum.CalType.OnePort;
                }

                // Both autocal configs lose their true-reciprocal setup; DefaultSetup leaves these
                // unchanged.
                AutoCalConfigColl[MTEnum.CalXConfig.twoPort].TrueReciprocalSetup = MTEnum.TrueReciprocal.None;
                AutoCalConfigColl[MTEnum.CalXConfig.threePort].TrueReciprocalSetup = MTEnum.TrueReciprocal.None;

                LineType = MTEnum.LineType.Coax;
                CalInitiated = false;
                DisplayCalStatus = false;
                IncludeIsolation = false;
                IsolationMeasured = false;

                Interpolation = false;
                HighSensitivityMode = false;

                // These flags stay pending until the next CheckNeededAction call.
                // ClearCalInitiated is not among them, because CalInitiated was set false directly
                // above.
                CalActionNeeded.SetOn(CalActionBitField.ActionFlag.ConfigureBitsNeeded
                                    | CalActionBitField.ActionFlag.ClearCalMeasurementTable
                                    | CalActionBitField.ActionFlag.ClearBitCompletedFlags
                                    | CalActionBitField.ActionFlag.ClearBitNeededFlags);
            }
            catch (Exception excep)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in call to RFCalibrator.SetToDefault ", excep);
            }
        }
        //*******************************************************************************
        public void  SetRFCalState(bool set)
        {
            try
            {
                // Changing the cal state is refused in troubleshooting mode with a
                // VNAArgumentException.
                if (SysCtrl.Diagnostics.TroubleShooting.InTroubleShootingMode)
                {
                    throw new VNAArgumentException(ExceptionEnum.InValidRequest, "Not Allow in Troubleshooting.",
                        "Not Allowed In Troubleshooting.");
                }
                // A request equal to the current state is ignored without error, and so is any
                // change while a cal is initiated.
                if (set != InRFCalState)
                {
                    if (!CalInitiated)
                    {
                        if (set)
                        {
                            // Entering cal state saves the current CalStatus, which AbortCal later
                            // restores.
                            this.CommonRFAccess.CalStatusBeforeCalStart = CalStatus;
                        }
                        InRFCalState = set;
                    }
                }
            }
            catch (VNAArgumentException vvrex)
            {
                // Only VNAArgumentException is caught here, and it is rethrown; other exceptions
                // propagate uncaught.
                throw vvrex;
            }
        }
    }
}
