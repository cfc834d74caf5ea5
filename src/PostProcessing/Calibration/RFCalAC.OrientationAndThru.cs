/*
 * Runs the calibrator orientation check and the bookkeeping around it. It parks the channel on a
 * short three-point sweep near 1 GHz, restores the user's sweep afterwards and turns the result
 * into ACBoxBackwards. The same code handles aborts, the per-port-pair measured flags for
 * additional thru steps, the fixed switch commands sent to the calibrator, and the header,
 * module-type and frequency-range check done before a calibration. PreOrientation stores the sweep
 * in fields (segSetup, segSetupDiscreteFreqList and the save* values) and OrientRestore reads them
 * back. PostOrientation then reports ORIENTED or aborts with ORIENTFAIL. If an abort arrives while
 * doingorientation is still set, ACCalAbort calls OrientRestore itself.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using ObneTec.VNAException;
using ObneTec.Utilities;
using ObneTec.PostProcessing.Calibration;
using VallaLio.Impl.Sweep;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    internal partial class RFCalAC : RFCalBase, IACCal
    {
        #region Public Helper Functions

        /// <summary>
        /// Saves the current sweep, replaces it with three points from 999,999,900 to 1,000,000,100
        /// Hz, clears the calibration status, marks the calibration busy and runs one dummy through
        /// step. Everything saved here is what OrientRestore writes back later.
        /// </summary>
        private void PreOrientation()
        {
            // Orientation steps run with acstoredata false. ACCalAbort sets it back to true on
            // abort.
            acstoredata = false;
            doingorientation = true;

            // With InStepCount equal to InStepTarget, CheckStoreData does not change acstoredata
            // during these steps.
            InStepCount = InStepTarget;    // Just dummy it up here...

            // REORIENT is the failure value. If OrientRestore does not replace it through
            // BaseCal.TestOrientation, PostOrientation reports ORIENTFAIL.
            testorientation = ACOrient.REORIENT;
            ACSendEvent(ACEnum.ORIENTATION, 0);

            // Jump to 1 GHz to check orientation.
            if (CommonRFStructures.IsInSegSweep())
            {
                // In SegSweep: Save segmented sweep setup
                double orientFreq = 1e9;
                // A margin of 100 Hz on each side of 1e9 gives 999,999,900 to 1,000,000,100 Hz.
                // With three points the step is 100 Hz.
                double orientMargin = 100;
                double orientStart = orientFreq - orientMargin;
                double orientStop = orientFreq + orientMargin;

                // Build the snapshot before ClearAllSegments, because OrientRestore passes
                // segSetup to RecoverSegmentedSweep to rebuild these segments.
                if (CommonRFStructures.SegSweepType == SegSweepType.INDEX_BASED)
                {
                    segSetup = new SegSweepSetup(ChannelComponents.LinearSegmentedSweep.IndexBased.StartIndex,
                        ChannelComponents.LinearSegmentedSweep.IndexBased.StopIndex, ChannelComponents.LinearSegmentedSweep.IndexBased.Segments,
                        CommonRFStructures.ChannelComponents);

                    // Clear up existing segments and start with a new one that covers orientation freqs
                    ChannelComponents.LinearSegmentedSweep.IndexBased.ClearAllSegments();

                    // After the clear, segment 0 alone is set to the orientation band with three
                    // points.
                    ChannelComponents.LinearSegmentedSweep.IndexBased[0].StartFreq = orientStart;
                    ChannelComponents.LinearSegmentedSweep.IndexBased[0].StopFreq = orientStop;
                    ChannelComponents.LinearSegmentedSweep.IndexBased[0].NumPoints = 3;
                    ChannelComponents.LinearSegmentedSweep.IndexBased[0].SegmentIFBW = 10e0;
                    // The new definition is switched on and the range reset, so the sweep follows
                    // segment 0.
                    ChannelComponents.LinearSegmentedSweep.IndexBased.TurnOnAllDefineSegments();
                    ChannelComponents.LinearSegmentedSweep.IndexBased.SetRangeToMax();
                }
                else
                {
                    // Frequency-based snapshot, recording the start and stop frequency instead of
                    // indexes.
                    segSetup = new SegSweepSetup(ChannelComponents.LinearSegmentedSweep.FreqBased.StartFreq,
                        ChannelComponents.LinearSegmentedSweep.FreqBased.StopFreq, ChannelComponents.LinearSegmentedSweep.FreqBased.Segments,
                        CommonRFStructures.ChannelComponents);

                    //Special case when we have discrete freq list, need to save it
                    if (segSetup.Segments[0].IsDiscrete)
                    {
                        // Count - 1 leaves out the last slot, the -1 end marker;
                        // RecoverSegmentedSweep rebuilds the discrete list from exactly these entries.
                        int count = ChannelComponents.FrequencyList.Count - 1;

                        // Example: a FrequencyList of five entries (four frequencies plus the
                        // marker) gives count 4, and four values are copied.
                        segSetupDiscreteFreqList = new List<double>(count);

                        for (int i = 0; i < count; i++)
                        {
                            segSetupDiscreteFreqList.Add(ChannelComponents.FrequencyList[i]);
                        }
                    }

                    // Clear up existing segments and start with a new one that covers orientation freqs
                    ChannelComponents.LinearSegmentedSweep.FreqBased.ClearAllSegments();

                    // Same single orientation segment as in the index-based branch.
                    ChannelComponents.LinearSegmentedSweep.FreqBased[0].StartFreq = orientStart;
                    ChannelComponents.LinearSegmentedSweep.FreqBased[0].StopFreq = orientStop;
                    ChannelComponents.LinearSegmentedSweep.FreqBased[0].NumPoints = 3;
                    ChannelComponents.LinearSegmentedSweep.FreqBased[0].SegmentIFBW = 10e0;
                    ChannelComponents.LinearSegmentedSweep.FreqBased.TurnOnAllDefineSegments();
                    ChannelComponents.LinearSegmentedSweep.FreqBased.SetRangeToMax();
                }
            }
            else
            {
                // In Regular sweep: Save standard sweep config and override minimum freqs, etc
                this.saveNumPoints = ChannelComponents.FrequencySweep.NumPoints;
                // CW state and frequency are saved because CW is switched off below. OrientRestore
                // puts both back.
                this.saveCWMode = ChannelComponents.CwMode.IsCwOn;
                this.saveCWFreq = ChannelComponents.CwMode.CwFrequency;
                this.saveStartFreq = ChannelComponents.FrequencySweep.StartFreq;
                this.saveStopFreq = ChannelComponents.FrequencySweep.StopFreq;
                // The allowed min and max frequencies are saved so OrientRestore can pass them
                // back to AdjustMinMaxFreqs. If both are still zero there, OrientRestore calls the
                // system configuration's source-frequency getters before that call.
                this.saveMinFreq = CommonRFStructures.SysCtrl.ChannelCollection[ChannelComponents.ChanNum].MinFreqAllow;
                this.saveMaxFreq = CommonRFStructures.SysCtrl.ChannelCollection[ChannelComponents.ChanNum].MaxFreqAllow;

                // CW is turned off before the start and stop writes below.
                ChannelComponents.CwMode.IsCwOn = false;

                // Jump to 1 GHz to check orientation.
                double orientFreq = 1e9;
                double orientMargin = 100;
                // minSweep is 0.01 Hz, used only in the ordering test below.
                double minSweep = 0.01;
                double stopFreq = saveStopFreq;
                double orientStart = orientFreq - orientMargin;
                double orientStop = orientFreq + orientMargin;
                ChannelComponents.FrequencySweep.NumPoints = 3;
                // The allowed limits move to the orientation band before any start or stop value
                // is written.
                this.ActionClass.AdjustMinMaxFreqs(orientStart, orientStop);
                // The write order keeps start from passing stop. Example: a saved sweep of 10 MHz
                // to 500 MHz has stopFreq - 0.01 below 999,999,900, so stop is raised first. With
                // a saved stop of 6 GHz, start is lowered first and stop then comes down to
                // 1,000,000,100.
                if (orientStart > stopFreq - minSweep)
                {
                    ChannelComponents.FrequencySweep.StopFreq = orientStop;
                    ChannelComponents.FrequencySweep.StartFreq = orientStart;
                }
                else
                {
                    ChannelComponents.FrequencySweep.StartFreq = orientStart;
                    ChannelComponents.FrequencySweep.StopFreq = orientStop;
                }

                // The orientation sweep runs at 100 Hz IFBW. OrientRestore and ACCalAbort write
                // saveIFBW back.
                CommonRFStructures.SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.IFBW = IFBWEnum.IFBW_100Hz;
            }

            ChannelComponents.TrCalibrator.CalStatus = false;   // Cannot do ACM with valid cal
            // Called once after all the sweep edits, before dodummystep measures with them.
            this.ActionClass.SettingChanges();
            // Cleared again by PostOrientation or ACCalAbort.
            this.accalbusy = true;

            dodummystep();
        }

        /// <summary>
        /// One non-stored step: it waits 250 ms on the calling thread, measures the active
        /// transmission port pair's through and commits. PreOrientation, OrientRestore and
        /// PostOrientation each end with it.
        /// </summary>
        private void dodummystep()
        {
            this.acstoredata = false;
            System.Threading.Thread.Sleep(250);
            MeasureThrough4(m_eActiveTransmissionPorts);
            sendCommit();
        }

        /// <summary>
        /// Puts a saved segmented sweep back. CloneSegmentList copies segSetup.Segments into the
        /// live list and fills currentNumPoints, which becomes TotalNumPoints. The frequency list
        /// is then regenerated (or the saved discrete list reloaded), and the saved start and stop
        /// are written. Any exception is logged and swallowed, so OrientRestore carries on either
        /// way.
        /// </summary>
        private void RecoverSegmentedSweep(SegSweepType type, IISegSweepSetup segSetup)
        {
            try
            {
                // Passed by ref to CloneSegmentList and then stored as the sweep's total point
                // count.
                int currentNumPoints = 0;

                if (type == SegSweepType.INDEX_BASED)
                {
                    IIndexBasedSegmentedSweep indexBased = ChannelComponents.LinearSegmentedSweep.IndexBased;

                    HelperFunctions.CloneSegmentList(segSetup.Segments, indexBased.Segments, SegSweepType.INDEX_BASED,
                        ref currentNumPoints, (SegmentedSweepBase)indexBased, this.SysCtrl.RENROTIXModel,
                        this.ChannelComponents);

                    (indexBased as IndexBaseSegmentedSweep).TotalNumPoints = currentNumPoints;

                    // Clear generate freqs flag so regenerate new ones from segment definition
                    (ChannelComponents.LinearSegmentedSweep.IndexBased as IndexBaseSegmentedSweep).NeedToGenerateFreqList = true;
                    (ChannelComponents.LinearSegmentedSweep as LinearSegSweep).GenerateSegFreqList();

                    (ChannelComponents.LinearSegmentedSweep.IndexBased as IndexBaseSegmentedSweep).StopIndex = segSetup.StopIndex;
                    (ChannelComponents.LinearSegmentedSweep.IndexBased as IndexBaseSegmentedSweep).StartIndex = segSetup.StartIndex;

                    //Need to notify VNA History so that we don't accidently preset the VNA
                    // and causing all the needed data to be lost
                    if (indexBased.StopIndex != segSetup.StopIndex)
                    {
                        indexBased.StopIndex = segSetup.StopIndex;
                    }
                    if (indexBased.StartIndex != segSetup.StartIndex)
                    {
                        indexBased.StartIndex = segSetup.StartIndex;
                    }
                }
                else
                {
                    IFreqBasedSegmentedSweep freqBased = ChannelComponents.LinearSegmentedSweep.FreqBased;

                    HelperFunctions.CloneSegmentList(segSetup.Segments, freqBased.Segments, SegSweepType.FREQ_BASED,
                        ref currentNumPoints, (SegmentedSweepBase)freqBased, this.SysCtrl.RENROTIXModel,
                        this.ChannelComponents);

                    (freqBased as FrequencyBaseSegmentedSweep).TotalNumPoints = currentNumPoints;

                    //Special case on, need to restore the discrete freq list
                    if (segSetup.Segments[0].IsDiscrete)
                    {
                        // The list exists only if PreOrientation saw a discrete first segment. It
                        // is set to null after use so a later restore cannot reload it.
                        if (segSetupDiscreteFreqList != null)
                        {
                            (ChannelComponents.LinearSegmentedSweep as LinearSegSweep).GenerateDiscreteFreqList(segSetupDiscreteFreqList);
                            segSetupDiscreteFreqList = null;
                        }
                    }
                    else
                    {
                        (ChannelComponents.LinearSegmentedSweep.FreqBased as FrequencyBaseSegmentedSweep).NeedToGenerateFreqList = true;
                        (ChannelComponents.LinearSegmentedSweep as LinearSegSweep).GenerateSegFreqList();
                    }

                    // Clear generate freqs flag so regenerate new ones from segment definition
                    (ChannelComponents.LinearSegmentedSweep.FreqBased as FrequencyBaseSegmentedSweep).StopFreq = segSetup.StopFreq;
                    (ChannelComponents.LinearSegmentedSweep.FreqBased as FrequencyBaseSegmentedSweep).StartFreq = segSetup.StartFreq;

                    //Need to notify VNA History so that we don't accidently preset the VNA
                    // and causing all the needed data to be lost
                    if (freqBased.StopFreq != segSetup.StopFreq)
                    {
                        freqBased.StopFreq = segSetup.StopFreq;
                    }
                    if (freqBased.StartFreq != segSetup.StartFreq)
                    {
                        freqBased.StartFreq = segSetup.StartFreq;
                    }
                }
                // The DSP segmented-sweep flag is raised after either branch has restored its
                // segments.
                ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSegSweepConfig);
            }
            catch (Exception e)
            {
                // Logged only. OrientRestore still clears segSetup afterwards and continues.
                MtELWrapper.WriteErrorToEventLog(
                    "Exception caught in RecoverSegmentedSweep of RFCalAC.cs.", e);
            }
        }

        /// <summary>
        /// Ends the orientation: resets the step target, reads the orientation result, restores the
        /// sweep saved by PreOrientation and runs one dummy step. ACCalAbort also calls it when
        /// aborting during orientation.
        /// </summary>
        private void OrientRestore()
        {
            acstoredata = false;
            doingorientation = true;
            // InStepCount follows the reset target, so CheckStoreData leaves acstoredata false
            // here.
            InStepTarget = DefaultStepTarget;
            InStepCount = InStepTarget;
            // The result is read before the sweep is restored. PostOrientation maps FORWARD and
            // REVERSE to ACBoxBackwards.
            testorientation = (ACOrient)BaseCal.TestOrientation();

            // Restore to previous setting
            if (CommonRFStructures.IsInSegSweep())
            {
                // A null segSetup means nothing is saved, so no restore runs. Clearing it after
                // use keeps a second call, such as from ACCalAbort, from applying the segments
                // again.
                if (segSetup != null)
                {
                    RecoverSegmentedSweep(CommonRFStructures.SegSweepType, segSetup);
                    segSetup = null;    // erase it
                }
            }
            else
            {
                // Expand before restoring back
                double minSweep = 0.01;
                double currentStart = this.ChannelComponents.FrequencySweep.StartFreq;
                double currentStop = this.ChannelComponents.FrequencySweep.StopFreq;
                double restoreStart = this.saveStartFreq;
                double restoreStop = this.saveStopFreq;

                // Both saved limits being zero is taken as no limits recorded yet. The
                // source-frequency getters on the system configuration are called in that case.
                if (0 == this.saveMaxFreq && 0 == this.saveMinFreq)
                {
                    // on first time, probably no such numbers yet.
                    (CommonRFStructures.SysConfig as SystemConfiguration).GetHighSrcFreq();
                    (CommonRFStructures.SysConfig as SystemConfiguration).GetLowSrcFreq();
                }

                // The allowed range is widened back to the saved limits before start and stop are
                // written.
                this.ActionClass.AdjustMinMaxFreqs(this.saveMinFreq, this.saveMaxFreq);

                // The same ordering rule as PreOrientation, mirrored. Example: current sweep
                // 999,999,900 to 1,000,000,100 and saved 2 GHz to 6 GHz: 2e9 is above currentStop
                // - 0.01, so stop goes to 6 GHz first, then start to 2 GHz. A saved sweep of 10
                // MHz to 500 MHz writes start first.
                if (restoreStart > (currentStop - minSweep))
                {
                    this.ChannelComponents.FrequencySweep.StopFreq = restoreStop;
                    this.ChannelComponents.FrequencySweep.StartFreq = restoreStart;
                }
                else
                {
                    this.ChannelComponents.FrequencySweep.StartFreq = restoreStart;
                    this.ChannelComponents.FrequencySweep.StopFreq = restoreStop;
                }
                // Point count and CW state go back after the range, so the saved values apply to
                // the saved span.
                this.ChannelComponents.FrequencySweep.NumPoints = this.saveNumPoints;
                this.ChannelComponents.CwMode.IsCwOn = this.saveCWMode;
                this.ChannelComponents.CwMode.CwFrequency = this.saveCWFreq;

                CommonRFStructures.SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.IFBW = this.saveIFBW;
            }

            // Applies the restored settings before the dummy step measures with them.
            this.ActionClass.SettingChanges();
            dodummystep();
        }

        /// <summary>
        /// Clears the orientation and busy flags and maps testorientation onto ACBoxBackwards.
        /// REORIENT aborts with ORIENTFAIL; otherwise one more dummy step runs and ORIENTED is
        /// sent.
        /// </summary>
        private void PostOrientation()
        {
            accalbusy = false;
            acstoredata = false;             // Now we are really done
            doingorientation = false;
            InStepCount = InStepTarget;     // another dummy step

            // FORWARD gives false and REVERSE gives true. Any other value leaves ACBoxBackwards as
            // it was, and REORIENT is handled below.
            switch (testorientation)
            {
                // Determine if we are forward or reverse from test results
                // and save the state in the VNA.
                case ACOrient.FORWARD:
                    ACBoxBackwards = false;
                    break;
                case ACOrient.REVERSE:
                    ACBoxBackwards = true;
                    break;
            }

            // Checked after the switch, so ACBoxBackwards is not touched in the failure case.
            if (testorientation == ACOrient.REORIENT)
            {
                accalstatus = ACEnum.ORIENTFAIL;
                // Abort runs before ORIENTFAIL is sent, so listeners get ACABORTED first and then
                // ORIENTFAIL; accalstatus is set before the abort and is not overwritten because
                // sayabort is false here.
                ACCalAbort(false);
                ACSendEvent(ACEnum.ORIENTFAIL, 0);
                return;
            }

            // The dummy step runs before listeners receive ORIENTED.
            dodummystep();
            ACSendEvent(ACEnum.ORIENTED, 0);
        }

        /// <summary>
        /// During characterization the abort goes to AbortCharacterization. Otherwise it only sets
        /// abortCal for the running calibration to act on. The shown code returns true in both
        /// cases.
        /// </summary>
        public bool AbortCalibration(bool sayabort)
        {
            bool ok = true;

            if (this.doingcharacterization)
            {
                this.AbortCharacterization(sayabort);
            }
            else
            {
                if (this.abortCal == false)
                {
                    this.abortCal = true;
                }
            }
            return ok;
        }

        /// <summary>
        /// Full abort. It sets abortCal, resets adapter-removal state where needed, releases the
        /// channel from hold, restores IFBW and commits. It then restores the orientation sweep if
        /// one is active, resets the step, busy and RF-cal flags, closes the serial link, restores
        /// direction and source power and aborts the calibrator. It returns false if any step in
        /// the try threw, keeping the exception in exx; the finally block runs either way.
        /// </summary>
        internal bool ACCalAbort(bool sayabort)
        {
            bool ok = true;

            // first, do accal specific..
            this.abortCal = true;

            // Abort on CAL A causes the state machine to get corrupted.
            // So lets reinit when this happens...
            if ( this.doingAdapterRemoval && ( ChannelComponents.TrCalibrator as RFCalibrator ).CalType != CalType.ConfigureAdapterRemoval )
            {
                // Adapter-removal state, including the calibA, calibB and calibC references, is
                // dropped only when the calibrator's CalType is not ConfigureAdapterRemoval.
                this.doingAdapterRemoval = false;   // end wacky state..
                this.doingCalA = false;
                this.calibA = null;
                this.calibB = null;
                this.calibC = null;
            }

            // then, bring out of Hold mode
            try
            {
                CommonRFStructures.SysCtrl.HoldSetup[ChannelComponents.ChanNum].ContinueChannel();
                // IFBW is restored and committed right after the channel leaves hold.
                CommonRFStructures.SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.IFBW = this.saveIFBW;

                CommonRFStructures.SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.Commit();

                // doingorientation is cleared before OrientRestore, and OrientRestore sets it true
                // again, so it is cleared once more after the restore.
                if (doingorientation)
                {
                    // clean up after orientation
                    doingorientation = false;
                    this.OrientRestore();       // Restore on abort back to previous sweep..
                    doingorientation = false;
                }
                // The step index goes back to 0 and the busy flag is cleared.
                this.currentcalstep = 0;

                this.accalbusy = false;
                this.acstoredata = true;    // as things are now, we want things reset
                SerialClose();
                this.InRFCalState = false;
                this.InRFCalMeasurementState = false;
                // Without auto sense, the direction saved as saveACBoxBackwards is put back. With
                // auto sense, ACBoxBackwards keeps its current value.
                if (!this.useAutoSense)
                {
                    this.ACBoxBackwards = this.saveACBoxBackwards; // if abort on backwards on, then make abort off.
                }

                this.RecoverSourcePwr();
                (ChannelComponents.TrCalibrator as RFCalibrator).AbortCal();

                (ChannelComponents.TrCalibrator as RFCalibrator).SetCalMethodToPrev(); // recover the previous methodology
                // The forced commit comes last, after the calibrator abort and the method restore.
                ChannelComponents.ForceCommit();     // fight the commit thingy
            }
            catch (Exception e)
            {
                // The exception is kept instead of thrown, so callers see only the false return.
                ok = false;
                this.exx = e;
            }
            finally
            {
                // accalstatus becomes ACABORTED only when sayabort is true. The ACABORTED event is
                // sent on every path, and under GPIB control the completion event is set.
                calcommitted = false;
                if (sayabort)
                {
                    accalstatus = ACEnum.ACABORTED;
                }
                ACSendEvent(ACEnum.ACABORTED, 0);
                if (isGpibControl)
                {
                    ACCalCompleteAutoEvent.Set();
                }
            }
            return ok;
        }

        /// <summary>
        /// Whenever a adapter removal measurement is done, user can choose to clear all the measurement 
        /// to have another adapter removal.
        /// </summary>
        public void ClearThruTransmissionPortCollection()
        {
            // A null dictionary makes this a no-op.
            if (null != m_dicTrueAdditionThruTransmissionPort)
                m_dicTrueAdditionThruTransmissionPort.Clear();
        }

        /// <summary>
        /// Returns the stored flag for the pair. Throws when the dictionary is null or the pair has
        /// no entry, for example before InitThruTxPortCollection has run.
        /// </summary>
        public bool GetTransmissionPortThruMeasuredStatus(TransmissionPort eTranmissionPort)
        {
            try
            {
                if (null != m_dicTrueAdditionThruTransmissionPort && true == m_dicTrueAdditionThruTransmissionPort.ContainsKey(eTranmissionPort))
                {
                    return m_dicTrueAdditionThruTransmissionPort[eTranmissionPort];
                }
                else
                    throw new Exception("The Measured status is not available for the thru between " + eTranmissionPort.ToString());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Works as insert-or-replace: an existing entry is removed before the add, so a repeated
        /// pair never throws a duplicate-key error. Nothing happens when the dictionary is null.
        /// </summary>
        public void SetTransmissionPortThruMeasuredStatus(TransmissionPort eTransmissionPort, bool bMeasured)
        {
            try
            {
                if (null != m_dicTrueAdditionThruTransmissionPort)
                {
                    if (true == m_dicTrueAdditionThruTransmissionPort.ContainsKey(eTransmissionPort))
                    {
                        m_dicTrueAdditionThruTransmissionPort.Remove(eTransmissionPort);
                    }
                    m_dicTrueAdditionThruTransmissionPort.Add(eTransmissionPort, bMeasured);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Picks the next additional-thru step. It walks TransmissionPorts in enumeration order and
        /// takes the first eligible pair whose flag is false. It maps that pair to its
        /// DOADDIT...MEAS status, marks it measured, clears useTrueThru and stops. Every eligible
        /// key must already be in the dictionary, because the indexer is used.
        /// </summary>
        private ACEnum DetermineACCalStatusForTrueAdditionalThruMeasurements()
        {
            // Returned when no eligible pair is unmeasured, including an empty TransmissionPorts.
            ACEnum statusState = ACEnum.ACABORTED;
            foreach (KeyValuePair<TransmissionPort,IThruRecipModel> keyValue in this.TransmissionPorts)
            {
                // useTrueThru makes every pair eligible. Otherwise only pairs with IsIncluded are
                // considered.
                if (this.useTrueThru || keyValue.Value.IsIncluded)
                {
                    if (true == m_dicTrueAdditionThruTransmissionPort[keyValue.Key])
                    {
                        continue;
                    }
                    else
                    {
                        // With useTrueThru and the active pair still unmeasured, the active pair
                        // wins over the current key. Example: active TP13 unmeasured, loop at TP12
                        // unmeasured: TP13 is chosen and DOADDITPT13MEAS returned, and TP12 stays
                        // false for the next call.
                        m_eAddThruPortPair = (useTrueThru && m_dicTrueAdditionThruTransmissionPort[m_eActiveTransmissionPorts] == false)
                            ? m_eActiveTransmissionPorts : keyValue.Key;
                        switch (m_eAddThruPortPair)
                        {
                            case TransmissionPort.TP12:
                                statusState = ACEnum.DOADDITPT12MEAS;
                                break;
                            case TransmissionPort.TP13:
                                statusState = ACEnum.DOADDITPT13MEAS;
                                break;
                            case TransmissionPort.TP14:
                                statusState = ACEnum.DOADDITPT14MEAS;
                                break;
                            case TransmissionPort.TP23:
                                statusState = ACEnum.DOADDITPT23MEAS;
                                break;
                            case TransmissionPort.TP24:
                                statusState = ACEnum.DOADDITPT24MEAS;
                                break;
                            case TransmissionPort.TP34:
                                statusState = ACEnum.DOADDITPT34MEAS;
                                break;
                            // TP35 and any pair not listed map to ACDONE.
                            case TransmissionPort.TP35:
                            default:
                                statusState = ACEnum.ACDONE;
                                break;
                        }
                        // The pair is marked measured when it is chosen, before its measurement,
                        // so the next call moves on to another pair.
                        SetTransmissionPortThruMeasuredStatus(m_eAddThruPortPair, true);
                        this.useTrueThru = false;
                        break;
                    }
                }
            }
            return statusState;
        }

        /// <summary>
        /// Enters false for the six pairs TP12 to TP34 through the insert-or-replace setter. Does
        /// nothing when the dictionary is null.
        /// </summary>
        private void InitThruTxPortCollection()
        {
            if (null != m_dicTrueAdditionThruTransmissionPort)
            {
                // Initialize all Thru measured status of the transmission port to false;
                SetTransmissionPortThruMeasuredStatus(TransmissionPort.TP12, false);
                SetTransmissionPortThruMeasuredStatus(TransmissionPort.TP13, false);
                SetTransmissionPortThruMeasuredStatus(TransmissionPort.TP14, false);
                SetTransmissionPortThruMeasuredStatus(TransmissionPort.TP23, false);
                SetTransmissionPortThruMeasuredStatus(TransmissionPort.TP24, false);
                SetTransmissionPortThruMeasuredStatus(TransmissionPort.TP34, false);
            }
        }

        //Measure True Thru Step 1
        public void preTrueThru()
        {
            // InStepCount matches the target, so CheckStoreData leaves acstoredata unchanged.
            InStepCount = InStepTarget;
            // This call also marks the chosen pair as measured.
            accalstatus = DetermineACCalStatusForTrueAdditionalThruMeasurements();
            // The completion event is set before the status event goes out.
            if (isGpibControl)
                ACCalCompleteAutoEvent.Set();

            ACSendEvent(accalstatus, 0);
        }

        //Measure True Thru Step 2
        public void MeasureTrueThru()
        {
            // isGpibControl is refreshed from IsNiDeviceCtrl before each step, so the next
            // pre-step method uses the current control mode.
            accalstatus = ACEnum.ACBUSY;
            this.isGpibControl = CommonRFStructures.SysCtrl.IsNiDeviceCtrl;

            // Set up and initiate the autocal step here...
            NextCalStepSub();
        }

        public void ContinueAdapterRemovalCalibration()
        {

            // Set up and initiate the autocal step here...
            this.isGpibControl = CommonRFStructures.SysCtrl.IsNiDeviceCtrl;
            NextCalStepSub();
        }

        public void preIsolation()
        {
            // Same pattern as preTrueThru, with a fixed status.
            accalstatus = ACEnum.DOMEASISOLEXTERNAL;
            if (isGpibControl)
                ACCalCompleteAutoEvent.Set();

            ACSendEvent(accalstatus, 0);
        }

        public void MeasureIsolationExternal()
        {
            // Set up and initiate the autocal step here...
            this.isGpibControl = CommonRFStructures.SysCtrl.IsNiDeviceCtrl;
            NextCalStepSub();
        }

        /// <summary>
        /// Passes the pair straight to MeasureThrough.
        /// </summary>
        public void MeasureAdditionalThru(TransmissionPort eTransmissionPort)
        {
            MeasureThrough(eTransmissionPort);
        }

        /// <summary>
        /// Can only force acstoredata to false, while fewer steps than InStepTarget have been
        /// counted. It never sets it to true.
        /// </summary>
        private void CheckStoreData()
        {
            if (this.InStepCount < this.InStepTarget)
            {
                this.acstoredata = false;            // Special dummy step for calibration box..
            }
        }

        /// <summary>
        /// Each ACconnect method sends one fixed string through sendSwitchCommand. A false return
        /// becomes a plain Exception with the same message in every method.
        /// </summary>
        public void ACconnectShortShort()
        {
            if (!sendSwitchCommand("so1o2o3o4"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectOpenShort()
        {
            if (!sendSwitchCommand("so2o3o4"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectShortOpen()
        {
            if (!sendSwitchCommand("so1o2o4"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectLoad1Short()
        {
            if (!sendSwitchCommand("so3o4"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectShortLoad1()
        {
            if (!sendSwitchCommand("so1o4"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectLoad2Short()
        {
            if (!sendSwitchCommand("so2o3"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectShortLoad2()
        {
            if (!sendSwitchCommand("so1o2"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectLoad3Short()
        {
            if (!sendSwitchCommand("so3"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectShortLoad3()
        {
            if (!sendSwitchCommand("so1"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectThru1()
        {
            if (!sendSwitchCommand("so2o4"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectThru2()
        {
            if (!sendSwitchCommand("so4"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectThru3()
        {
            if (!sendSwitchCommand("so2"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectThru4()
        {
            if (!sendSwitchCommand("s"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        /// <summary>
        /// The Lightning connect methods follow the same pattern with their own strings.
        /// </summary>
        public void ACconnectLightningThru()
        {
            if (!sendSwitchCommand("so1"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectLightningOpen()
        {
            if (!sendSwitchCommand("so2"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectLightningShort()
        {
            if (!sendSwitchCommand("so3"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectLightningLoad()
        {
            if (!sendSwitchCommand("so4"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        public void ACconnectLightningAssurance()
        {
            if (!sendSwitchCommand("so5o6"))
            {
                throw new Exception("Switch Connection Error in AutoCal.");
            }
        }

        /// <summary>
        /// Checks the calibrator before use. It finds the box type, simulated as TOPSHELF or read
        /// through initialBoxCommunication, then reads the characterization header. The serial
        /// number and module type must match the box, and the sweep must fit the characterized
        /// range. Each check that fails sends its event, sets accalstatus and throws
        /// VNASystemException. The method returns false only when box communication fails, and then
        /// no header is read.
        /// </summary>
        public bool initialTestForMatch(ref ACType ACBoxType)
        {
            bool ok = true;
            Characterization autochar = null;
            string tmpstring = "";
            string boxtype = "";
            string serialnum = "";
            string moduletype = "";
            double mindef = -1, maxdef = -1;


            // Get module type
            if (CommonRFStructures.SysCtrl.IsSimulationMode)
            {
                ACBoxType = ACType.TOPSHELF;
                boxtype = "TOPSHELF";
            }
            else
            {
                ACBoxType = ACType.UNKNOWN;
                // tmpstring is filled here and later compared with the header's serial number.
                ok = initialBoxCommunication(ref ACBoxType, out tmpstring);
                if (ok)
                {
                    // The name the characterization gives this module type (StartCharacterization).
                    boxtype = ACBoxType == ACType.TOPSHELF_20 ? "TOPSHELF" : ACBoxType == ACType.MULTIPORT_20 ? "LIGHTNING40"
                        : ACBoxType == ACType.MULTIPORT_40 ? "LIGHTNING20" : ACBoxType.ToString().Trim().ToUpper().Replace("_", "");
                }
            }

            if (ok)
            {
                // read in header character data
                serialnum = "";
                moduletype = "";
                autochar = (Characterization)CommonRFStructures.SysCtrl.Characterization;
                // The serial number, module type, assurance flag and frequency limits checked
                // below come from autochar after this read.
                ok = autochar.readHeaderInfo();

                if (ok)
                {
                    serialnum = autochar.serialnum.Trim().ToUpper();
                    if (serialnum == "")
                    {
                        ok = false;
                    }
                }
                if (ok)
                {
                    moduletype = autochar.moduletype.Trim().ToUpper();
                    if (moduletype == "")
                    {
                        ok = false;
                    }
                }
                if (ok)
                {
                    this.hasAssurance = autochar.hasassurance;
                    ok = true;
                }
                if (ok)
                {
                    mindef = Convert.ToDouble((autochar.startf).ToString().Trim());
                    maxdef = Convert.ToDouble((autochar.stopf).ToString().Trim());

                    if (mindef == -1 || maxdef == -1)
                    {
                        ok = false;
                    }
                }

                // Any header failure sends READHEADERFAIL before setting the status and throwing.
                if (!ok)
                {
                    this.ACSendEvent(ACEnum.READHEADERFAIL, 0);
                    this.accalstatus = ACEnum.READHEADERFAIL;
                    throw new VNASystemException(ExceptionEnum.AUTOCAL_NO_CHARACTERIZATION_FILE_FOUND, "No characterization file found during AutoCal");
                }
            }

            // Set up simQ case...
            if (CommonRFStructures.SysCtrl.IsSimulationMode)
            {
                // In simulation the compared values are copied from the header, so the match check
                // below always passes.
                tmpstring = serialnum;
                boxtype = moduletype;
            }

            if (ok)
            {
                // check for match between serial numbers and module types
                if (tmpstring != serialnum || boxtype != moduletype)
                {
                    ok = false;
                    this.ACSendEvent(ACEnum.MODULETYPEMATCHFAIL, 0);
                    this.accalstatus = ACEnum.MODULETYPEMATCHFAIL;
                    throw new VNASystemException(ExceptionEnum.AUTOCAL_CANNOT_DETERMINE_BOX_TYPE, "Unable to determine the module type");
                }
            }

            if (ok)
            {
                // check to ensure that freq range is within operating bounds
                double lo = 0, hi = 0;
                // Example: characterized range 10e6 to 20e9 and sweep 5e6 to 6e9 gives lo below
                // mindef, so FREQRANGEFAIL is raised.
                this.getSweepRange(ref lo, ref hi);
                if (lo < mindef || hi > maxdef)
                {
                    ok = false;
                    this.ACSendEvent(ACEnum.FREQRANGEFAIL, 0);
                    this.accalstatus = ACEnum.FREQRANGEFAIL;
                    throw new VNASystemException(ExceptionEnum.VNASYS_OUT_OF_BOUND, "Operating Frequency range is out of bounds of the characterized frequency range");
                }
            }

            return ok;
        }

        /// <summary>
        /// This function gets the lowest and highest freq currently measured by the VNA
        /// for determining the sweeprange for autocal tests, and to ensure
        /// that we are within the characterized frequency range of the calibrator.
        /// </summary>
        /// <param name="lowFreq"></param>
        /// <param name="highFreq"></param>
        private void getSweepRange(ref double lowFreq, ref double highFreq)
        {
            // The range depends on the active sweep type. A power sweep gives its single frequency
            // for both ends. A segmented sweep gives the first segment's start and the last
            // segment's stop, or their CW frequencies. A frequency list gives its minimum and
            // maximum, and any other type gives the CW frequency or start and stop.
            SweepTypeEnum eActiveSweepType = this.ChannelComponents.ApplicationConfiguration.ActiveSweepType;
            switch (eActiveSweepType)
            {
                case SweepTypeEnum.POWERSWEEP_RF_R_SEGM:
                    lowFreq = this.ChannelComponents.LinearPowerSweep.FrequencyUsed;
                    highFreq = this.ChannelComponents.LinearPowerSweep.FrequencyUsed;
                    break;
                case SweepTypeEnum.LIN_FREQ_SEGM:
                    IFreqBasedSegmentedSweep localFreqBasedSegmentedSweep = ChannelComponents.LinearSegmentedSweep.FreqBased;
                    // Only the first and last segments are read, so the result assumes segments in
                    // rising order.
                    if (localFreqBasedSegmentedSweep.Segments[0].CwMode == true)
                    {
                        lowFreq = localFreqBasedSegmentedSweep.Segments[0].CwFreq;
                    }
                    else
                    {
                        lowFreq = localFreqBasedSegmentedSweep.Segments[0].StartFreq;
                    }

                    if (localFreqBasedSegmentedSweep.Segments[localFreqBasedSegmentedSweep.Segments.Count - 1].CwMode == true)
                    {
                        highFreq = localFreqBasedSegmentedSweep.Segments[localFreqBasedSegmentedSweep.Segments.Count - 1].CwFreq;
                    }
                    else
                    {
                        highFreq = localFreqBasedSegmentedSweep.Segments[localFreqBasedSegmentedSweep.Segments.Count - 1].StopFreq;
                    }
                    break;
                case SweepTypeEnum.LIN_FREQ_LIST:
                    LinearSegSweep localLinearSegSweep = (LinearSegSweep)this.ChannelComponents.LinearSegmentedSweep;
                    lowFreq = localLinearSegSweep.FreqList[0];
                    // Example: FreqList 3e9, 1e9, 2e9, -1 gives low 1e9 and high 3e9.
                    highFreq = lowFreq;
                    // The loop stops at Count - 1: the last slot of FreqList is the -1 end marker,
                    // not a frequency; a one-point list returns that point for both.
                    for (int i = 0; i < localLinearSegSweep.FreqList.Count - 1; i++)
                    {
                        if (localLinearSegSweep.FreqList[i] < lowFreq)
                        {
                            lowFreq = localLinearSegSweep.FreqList[i];
                        }
                        if (localLinearSegSweep.FreqList[i] > highFreq)
                        {
                            highFreq = localLinearSegSweep.FreqList[i];
                        }
                    }
                    break;
                default:
                    if (this.ChannelComponents.CwMode.IsCwOn == true)
                    {
                        lowFreq = this.ChannelComponents.CwMode.CwFrequency;
                        highFreq = this.ChannelComponents.CwMode.CwFrequency;
                    }
                    else
                    {
                        lowFreq = this.ChannelComponents.FrequencySweep.StartFreq;
                        highFreq = this.ChannelComponents.FrequencySweep.StopFreq;
                    }
                    break;
            }
        }


        // This function is used to ensure that the autocal is not in any way in a bad state.
        private bool IsInBadAutocalState(ACEnum type)
        {
            bool bad = false;
            // Five failure statuses count as bad. Every other value returns false, including
            // ACABORTED and FREQRANGEFAIL.
            switch (type)
            {
                case ACEnum.READHEADERFAIL:
                case ACEnum.ORIENTFAIL:
                case ACEnum.MODULETYPEMATCHFAIL:
                case ACEnum.SERIALREADERROR:
                case ACEnum.SERIALWRITEERROR:
                    bad = true;
                    break;
                default:
                    bad = false;
                    break;
            }
            return bad;
        }

        private void setupCalSteps()
        {

            // With no active calibration, numbercalsteps and doCalSteps keep their old values.
            // Otherwise PrepareSteps fills doCalSteps by ref and returns the step count.
            if (m_ActiveCal != null)
            {
                numbercalsteps = m_ActiveCal.PrepareSteps(ref doCalSteps);
            }
        }
        #endregion
    }
}
