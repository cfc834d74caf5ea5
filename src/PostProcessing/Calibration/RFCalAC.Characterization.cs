/*
 * Drives an automatic-calibration characterization run as a chain of instrument sweeps. Each step
 * switches the calibration box to one standard's connection, shows four S-parameter traces and
 * starts a sweep on a background call; the channel's end-of-sweep event then saves that step's
 * data and starts the next one. The steps are read from doACSteps by the index currentcharstep,
 * and the box type picks one of two connection tables and one of two data-saving tables. Measured
 * buffers go into an ACD characterization file under standard names, with ACBoxBackwards swapping
 * which buffers feed the left and right names. When the list reaches DoneAcSteps, or a step
 * throws, the run is closed down, the channel is released and ACCalCompleteAutoEvent is set.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;
using ObneTec.Utilities;
using CenterSpace.NMath.Core;
using static VallaLio.Impl.MtELWrapper;
using static ObneTec.MTEnum.SparamTableEnum;
using static ObneTec.MTEnum.TraceEnum;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    internal partial class RFCalAC : RFCalBase, IACCal
    {
        /// <summary>
        /// Attaches or detaches EOSSweepEventHandler on the end-of-sweep event of this
        /// calibration's channel. It is attached just before each measurement commit and detached
        /// as soon as a sweep ends, so later sweeps do not re-enter the step chain until the next
        /// commit attaches it again.
        /// </summary>
        public void registerEOSevent(bool subscribe)
        {
            var chan = CommonRFStructures.SysCtrl.ChannelCollection[ChannelComponents.ChanNum];
            // The channel is looked up by ChanNum on every call, so attach and detach act on the
            // same channel as long as ChanNum does not change in between.
            if (subscribe)
                chan.FinalDataEndOfSweepEvent += EOSSweepEventHandler;
            else
                chan.FinalDataEndOfSweepEvent -= EOSSweepEventHandler;
        }

        /// <summary>
        /// Runs when the channel finishes a sweep after a commit. Its bool result is ignored; the
        /// end of the run is reported through ACCalCompleteAutoEvent instead.
        /// </summary>
        public void EOSSweepEventHandler(object sender, ThreeParamEventArgs<ChannelEnum> e)
        {
            // Detaching here means that between sweeps no sweep end reaches this class; the
            // handler is attached again only when doCharacterizationCommit runs for the next step
            // or for a repeat of the same step.
            registerEOSevent(false);
            donextcharacterizationstep();
        }

        /// <summary>
        /// Sends the step to the connection table for the box type. The three TopShelf-style types
        /// share one table and the two MF types use the lightning table. Any other box type throws,
        /// which donextcharacterizationstep catches and turns into a failed run.
        /// </summary>
        public void docharacterizationstep(int stepnumber)
        {
            switch (ACBoxType)
            {
                case ACType.TopShelf:
                case ACType.TopShelfRevB:
                case ACType.RFxml:
                    doTopShelfcharacterizationstep(stepnumber);
                    break;
                case ACType.TopShelfMF:
                case ACType.TopShelfMFRevB:
                    doTradcharacterizationstep(stepnumber);
                    break;
                default:
                    throw new Exception("bad case in characterization step");
            }
        }

        private void doTopShelfcharacterizationstep(int stepnumber)
        {
            // The commit waits for a full sweep, so it runs asynchronously through BeginInvoke,
            // and this method returns as soon as the box is switched and the traces are set.
            ACDelegate char_commit_action = delegate { doCharacterizationCommit(); };

            // Stored so that the end-of-sweep path knows which step's data to save and which index
            // to advance from.
            currentcharstep = stepnumber;

            // Each case switches the box to the standard for the step and then starts the
            // measurement. Different steps can share one physical connection: AcOPortB and
            // AcSPortA both use ACconnectShortOpen, and AcOPortA and AcSPortB both use
            // ACconnectOpenShort.
            switch (doACSteps[currentcharstep])
            {
                case ACCharSteps.AcL1PortA:
                    ACconnectLoad1Short();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcL1PortB:
                    ACconnectShortLoad1();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcOPortA:
                    ACconnectOpenShort();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcOPortB:
                    ACconnectShortOpen();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcSPortA:
                    ACconnectShortOpen();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcSPortB:
                    ACconnectOpenShort();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcTxx:
                    ACconnectThru1();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcL2PortA:
                    ACconnectLoad2Short();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcL2PortB:
                    ACconnectShortLoad2();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcL3PortA:
                    ACconnectLoad3Short();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcL3PortB:
                    ACconnectShortLoad3();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcT2xx:
                    ACconnectThru2();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcT3xx:
                    ACconnectThru3();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcT4xx:
                    ACconnectThru4();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                // Orientation steps set doingacorientation before their sweep starts;
                // donextcharacterizationstep clears it again when the sweep ends.
                case ACCharSteps.AcPreOrient:
                    AcPreOrientation();
                    doingacorientation = true;
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcOrient2:
                    ACconnectShortShort();
                    doingacorientation = true;
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcOrient3:
                    ACconnectShortLoad1();
                    doingacorientation = true;
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcOrient4:
                    ACconnectLoad2Short();
                    doingacorientation = true;
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                // When AcPostOrientation returns false, no commit is started and the handler stays
                // detached, so the chain does not advance from this step through the end-of-sweep
                // event.
                case ACCharSteps.AcPostOrient:
                    doingacorientation = false;
                    if (AcPostOrientation())
                    {
                        setup4Traces();
                        char_commit_action.BeginInvoke(null, null);
                    }
                    break;
                // Any step value without a case in this table throws, and the caller's catch ends
                // the run as failed.
                default:
                    throw new Exception("bad case in characterization step");
            }
        }

        /// <summary>
        /// Follows the same pattern as the TopShelf table, but the MF boxes have only five measured
        /// steps, and AcT4xx connects the assurance standard instead of a fourth thru.
        /// </summary>
        private void doTradcharacterizationstep(int stepnumber)
        {
            ACDelegate char_commit_action = delegate { doCharacterizationCommit(); };
            currentcharstep = stepnumber;
            switch (doACSteps[currentcharstep])
            {
                case ACCharSteps.AcOPortA:
                    ACconnectLightningOpen();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcSPortA:
                    ACconnectLightningShort();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcL1PortA:
                    ACconnectLightningLoad();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcTxx:
                    ACconnectLightningThru();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                case ACCharSteps.AcT4xx:
                    ACconnectLightningAssurance();
                    setup4Traces();
                    char_commit_action.BeginInvoke(null, null);
                    break;
                default:
                    throw new Exception("bad case in characterization step");
            }
        }

        /// <summary>
        /// Starts the measurement for the current step. The handler is attached only after the
        /// full-sweep wait returns, so sweep-end events raised during that wait are not handled
        /// here. The next end-of-sweep event raised after the subscription drives
        /// donextcharacterizationstep.
        /// </summary>
        public void doCharacterizationCommit()
        {
            var chan = CommonRFStructures.SysCtrl.ChannelCollection[ChannelComponents.ChanNum];
            chan.RestartSweep();
            chan.WaitFullSweepAndInformListener();
            registerEOSevent(true);
            chan.CurrentApplication.Commit();
        }

        /// <summary>
        /// Called before every commit, so each measured step shows the same layout: S11 as log
        /// magnitude with phase, and S21, S12 and S22 as log magnitude.
        /// </summary>
        public void setup4Traces()
        {
            ChannelComponents.TraceCollection.NumberOfDisplayTrace = 4;
            ChannelComponents.TraceCollection[Trace1].SetResponse(ResponseEnum.LogMagS11AndPhase);
            ChannelComponents.TraceCollection[Trace2].SetResponse(ResponseEnum.LogMagS21);
            ChannelComponents.TraceCollection[Trace3].SetResponse(ResponseEnum.LogMagS12);
            ChannelComponents.TraceCollection[Trace4].SetResponse(ResponseEnum.LogMagS22);
        }

        /// <summary>
        /// Advances the characterization after a sweep and returns true only when the run has
        /// ended, either complete or failed. False means a step was started again, the next step
        /// was started, or nothing was done. A call with step index 0, with an index at or past
        /// numberACsteps, or after abortCharac is set does nothing here, with no cleanup.
        /// </summary>
        public bool donextcharacterizationstep()
        {
            registerEOSevent(false);
            doingacorientation = false;
            var retval = false;
            if ((currentcharstep > 0) && (currentcharstep < numberACsteps) && !abortCharac)
            {
                // Repeats the current step InStepTarget extra times before saving. With
                // InStepTarget = 2 and InStepCount starting at 0, the first two sweeps raise the
                // count to 1 and then 2 and re-run the same step. The third sweep resets the count
                // to 0, saves that sweep's data and advances, so the saved data comes from the
                // last of three sweeps.
                if (InStepCount < InStepTarget)
                {
                    InStepCount++;
                }
                else
                {
                    // Data is saved before the index moves on, because postcharacterizationstep
                    // looks up doACSteps[currentcharstep] to choose what to write.
                    InStepCount = 0;
                    postcharacterizationstep();
                    currentcharstep++;
                    // Progress runs up to 90 during the steps, and the last 10 is added on
                    // completion. The result is truncated, for example step 5 of 20 gives 90 *
                    // 0.25 = 22.5, stored as 22.
                    PercentComplete = (int)(90f * ((float)currentcharstep / (float)numberACsteps));
                }

                // During a repeat the index is unchanged, so this checks the step that was just
                // measured again. After an advance it checks the new entry, and the run completes
                // only when that entry is DoneAcSteps.
                if (doACSteps[currentcharstep] == ACCharSteps.DoneAcSteps)
                {
                    // On completion the ACD file is closed and CurrentACD is pointed at
                    // Selected.acd before the reference is dropped. copyoverthetemp then replaces
                    // Selected.acd with Temp.acd.
                    characterization.closeacdfile();
                    SystemPath spath = (SystemPath)CommonRFStructures.SysCtrl.SystemPath;
                    characterization.CurrentACD = spath.AutocalPath + @"Selected.acd";
                    characterization = null;
                    copyoverthetemp();
                    SerialClose();
                    retval = true;
                    PercentComplete = 100;
                    isGpibControl = false;
                    // With autosense off, ACBoxBackwards is put back to saveACBoxBackwards; with
                    // autosense on, it keeps whatever value it has now.
                    if (!useAutoSense)
                    {
                        ACBoxBackwards = saveACBoxBackwards;
                    }
                    // Source power, display setup, the held channel and the RF-cal state bit are
                    // all restored before the event is set. A thread waiting on
                    // ACCalCompleteAutoEvent therefore wakes with the instrument already released.
                    RecoverSourcePwr();
                    ((RFCalibrator)ChannelComponents.TrCalibrator).AcRestoreDisplaySetup(false);
                    CommonRFStructures.SysCtrl.HoldSetup[ChannelComponents.ChanNum].ContinueChannel();
                    ((SystemControl)CommonRFStructures.SysCtrl).SetRfCalStateBit(ChannelComponents.ChanNum, false);
                    ChannelComponents.ForceCommit();
                    ACCalCompleteAutoEvent.Set();
                    doingcharacterization = false;
                }
                else
                {
                    // A throwing step ends the run as failed. This includes a box type or step
                    // value with no case.
                    try
                    {
                        docharacterizationstep(currentcharstep);
                    }
                    catch (Exception err)
                    {
                        // The failure cleanup mirrors completion, with these differences:
                        // accalstatus is set to charac_fail, the message is logged, the display is
                        // restored with true, and the channel application is committed directly.
                        // copyoverthetemp is not called, so Selected.acd is not replaced by
                        // Temp.acd, and PercentComplete stays where it was.
                        doingcharacterization = false;
                        retval = true;
                        isGpibControl = false;
                        accalstatus = ACEnum.charac_fail;
                        characterization.closeacdfile();
                        SystemPath spath = (SystemPath)CommonRFStructures.SysCtrl.SystemPath;
                        characterization.CurrentACD = spath.AutocalPath + @"Selected.acd";
                        characterization = null;
                        SerialClose();
                        WriteErrorToEventLog("AutoCal: Error in Characterization Step : " + err.Message);
                        if (!useAutoSense)
                        {
                            ACBoxBackwards = saveACBoxBackwards;
                        }
                        ((RFCalibrator)ChannelComponents.TrCalibrator).AcRestoreDisplaySetup(true);
                        CommonRFStructures.SysCtrl.HoldSetup[ChannelComponents.ChanNum].ContinueChannel();
                        CommonRFStructures.SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.Commit();
                        ((SystemControl)CommonRFStructures.SysCtrl).SetRfCalStateBit(ChannelComponents.ChanNum, false);
                        ACCalCompleteAutoEvent.Set();
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Replaces Selected.acd with Temp.acd when Temp.acd exists. Selected.acd is deleted first
        /// because File.Move throws if the destination exists. File.Delete does not throw for a
        /// missing file, so a first run with no Selected.acd still works. An IO error is only
        /// logged, and the files are left as the failed step left them.
        /// </summary>
        private void copyoverthetemp()
        {
            SystemPath spath = (SystemPath)CommonRFStructures.SysCtrl.SystemPath;
            var selectedpath = spath.AutocalPath + @"Selected.acd";
            var temppath = spath.AutocalPath + @"Temp.acd";
            if (System.IO.File.Exists(temppath))
            {
                try
                {
                    System.IO.File.Delete(selectedpath);
                    System.IO.File.Move(temppath, selectedpath);
                }
                catch (Exception err)
                {
                    WriteErrorToEventLog("AutoCal: Could Not Rename the Temp ACD file : " + err.Message);
                }
            }
        }

        /// <summary>
        /// Saves the data of the step just finished, using the same box-type grouping as
        /// docharacterizationstep. Unlike that method, an unknown box type does nothing here
        /// instead of throwing.
        /// </summary>
        public void postcharacterizationstep()
        {
            switch (ACBoxType)
            {
                case ACType.TopShelf:
                case ACType.TopShelfRevB:
                case ACType.RFxml:
                    doTopShelfpostcharacterizationstep();
                    break;
                case ACType.TopShelfMF:
                case ACType.TopShelfMFRevB:
                    doTradpostcharacterizationstep();
                    break;
            }
        }

        /// <summary>
        /// Writes the current sweep's buffers under the standard names for the finished step. Port
        /// A steps save one buffer under a .L name and port B steps under a .R name. When
        /// ACBoxBackwards is set, AC2 is read where AC1 would be, and AC1 where AC2 would be.
        /// </summary>
        private void doTopShelfpostcharacterizationstep()
        {
            switch (doACSteps[currentcharstep])
            {
                case ACCharSteps.AcL1PortA:
                    // StartCharFile is called only on this step in this table. It writes the ACD
                    // header from the current sweep settings before the first standard's data.
                    StartCharFile();
                    sparam = ACBoxBackwards ? ChannelComponents.SparamData[AC2].DataBuffer : ChannelComponents.SparamData[AC1].DataBuffer;
                    characterization.writestandarddata("Load1.L", sparam);
                    break;
                case ACCharSteps.AcL1PortB:
                    sparam = ACBoxBackwards ? ChannelComponents.SparamData[AC1].DataBuffer : ChannelComponents.SparamData[AC2].DataBuffer;
                    characterization.writestandarddata("Load1.R", sparam);
                    break;
                case ACCharSteps.AcOPortA:
                    sparam = ACBoxBackwards ? ChannelComponents.SparamData[AC2].DataBuffer : ChannelComponents.SparamData[AC1].DataBuffer;
                    characterization.writestandarddata("Open.L", sparam);
                    break;
                case ACCharSteps.AcOPortB:
                    sparam = ACBoxBackwards ? ChannelComponents.SparamData[AC1].DataBuffer : ChannelComponents.SparamData[AC2].DataBuffer;
                    characterization.writestandarddata("Open.R", sparam);
                    break;
                case ACCharSteps.AcSPortA:
                    sparam = ACBoxBackwards ? ChannelComponents.SparamData[AC2].DataBuffer : ChannelComponents.SparamData[AC1].DataBuffer;
                    characterization.writestandarddata("Short.L", sparam);
                    break;
                case ACCharSteps.AcSPortB:
                    sparam = ACBoxBackwards ? ChannelComponents.SparamData[AC1].DataBuffer : ChannelComponents.SparamData[AC2].DataBuffer;
                    characterization.writestandarddata("Short.R", sparam);
                    break;
                // Thru steps save all four buffers. In the normal orientation 11, 12, 21 and 22
                // come from AC1, AC4, AC3 and AC2. In the backwards orientation they come from
                // AC2, AC3, AC4 and AC1, which swaps 11 with 22 and 12 with 21 compared with
                // normal.
                case ACCharSteps.AcTxx:
                    if (ACBoxBackwards)
                    {
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Thru1.11", sparam);
                        sparam = ChannelComponents.SparamData[AC3].DataBuffer;
                        characterization.writestandarddata("Thru1.12", sparam);
                        sparam = ChannelComponents.SparamData[AC4].DataBuffer;
                        characterization.writestandarddata("Thru1.21", sparam);
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Thru1.22", sparam);
                    }
                    else
                    {
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Thru1.11", sparam);
                        sparam = ChannelComponents.SparamData[AC4].DataBuffer;
                        characterization.writestandarddata("Thru1.12", sparam);
                        sparam = ChannelComponents.SparamData[AC3].DataBuffer;
                        characterization.writestandarddata("Thru1.21", sparam);
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Thru1.22", sparam);
                    }
                    break;
                case ACCharSteps.AcL2PortA:
                    sparam = ACBoxBackwards ? ChannelComponents.SparamData[AC2].DataBuffer : ChannelComponents.SparamData[AC1].DataBuffer;
                    characterization.writestandarddata("Load2.L", sparam);
                    break;
                case ACCharSteps.AcL2PortB:
                    sparam = ACBoxBackwards ? ChannelComponents.SparamData[AC1].DataBuffer : ChannelComponents.SparamData[AC2].DataBuffer;
                    characterization.writestandarddata("Load2.R", sparam);
                    break;
                case ACCharSteps.AcL3PortA:
                    sparam = ACBoxBackwards ? ChannelComponents.SparamData[AC2].DataBuffer : ChannelComponents.SparamData[AC1].DataBuffer;
                    characterization.writestandarddata("Load3.L", sparam);
                    break;
                case ACCharSteps.AcL3PortB:
                    sparam = ACBoxBackwards ? ChannelComponents.SparamData[AC1].DataBuffer : ChannelComponents.SparamData[AC2].DataBuffer;
                    characterization.writestandarddata("Load3.R", sparam);
                    break;
                // Thru2, Thru3 and Thru4 use the same buffer mapping as Thru1.
                case ACCharSteps.AcT2xx:
                    if (ACBoxBackwards)
                    {
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Thru2.11", sparam);
                        sparam = ChannelComponents.SparamData[AC3].DataBuffer;
                        characterization.writestandarddata("Thru2.12", sparam);
                        sparam = ChannelComponents.SparamData[AC4].DataBuffer;
                        characterization.writestandarddata("Thru2.21", sparam);
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Thru2.22", sparam);
                    }
                    else
                    {
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Thru2.11", sparam);
                        sparam = ChannelComponents.SparamData[AC4].DataBuffer;
                        characterization.writestandarddata("Thru2.12", sparam);
                        sparam = ChannelComponents.SparamData[AC3].DataBuffer;
                        characterization.writestandarddata("Thru2.21", sparam);
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Thru2.22", sparam);
                    }
                    break;
                case ACCharSteps.AcT3xx:
                    if (ACBoxBackwards)
                    {
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Thru3.11", sparam);
                        sparam = ChannelComponents.SparamData[AC3].DataBuffer;
                        characterization.writestandarddata("Thru3.12", sparam);
                        sparam = ChannelComponents.SparamData[AC4].DataBuffer;
                        characterization.writestandarddata("Thru3.21", sparam);
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Thru3.22", sparam);
                    }
                    else
                    {
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Thru3.11", sparam);
                        sparam = ChannelComponents.SparamData[AC4].DataBuffer;
                        characterization.writestandarddata("Thru3.12", sparam);
                        sparam = ChannelComponents.SparamData[AC3].DataBuffer;
                        characterization.writestandarddata("Thru3.21", sparam);
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Thru3.22", sparam);
                    }
                    break;
                case ACCharSteps.AcT4xx:
                    if (ACBoxBackwards)
                    {
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Thru4.11", sparam);
                        sparam = ChannelComponents.SparamData[AC3].DataBuffer;
                        characterization.writestandarddata("Thru4.12", sparam);
                        sparam = ChannelComponents.SparamData[AC4].DataBuffer;
                        characterization.writestandarddata("Thru4.21", sparam);
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Thru4.22", sparam);
                    }
                    else
                    {
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Thru4.11", sparam);
                        sparam = ChannelComponents.SparamData[AC4].DataBuffer;
                        characterization.writestandarddata("Thru4.12", sparam);
                        sparam = ChannelComponents.SparamData[AC3].DataBuffer;
                        characterization.writestandarddata("Thru4.21", sparam);
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Thru4.22", sparam);
                    }
                    break;
                // Orientation steps write nothing to the file. Each copies the first three values
                // of the AC1 and AC2 buffers, with no backwards swap, into its own pair of arrays,
                // which must hold at least three elements. AcPreOrient and AcPostOrient have no
                // case, so nothing is saved for them.
                case ACCharSteps.AcOrient2:
                    sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                    sparam.CopyTo(0, sparam111, 0, 3);
                    sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                    sparam.CopyTo(0, sparam122, 0, 3);
                    break;
                case ACCharSteps.AcOrient3:
                    sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                    sparam.CopyTo(0, sparam211, 0, 3);
                    sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                    sparam.CopyTo(0, sparam222, 0, 3);
                    break;
                case ACCharSteps.AcOrient4:
                    sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                    sparam.CopyTo(0, sparam311, 0, 3);
                    sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                    sparam.CopyTo(0, sparam322, 0, 3);
                    break;
            }
        }

        /// <summary>
        /// In the MF table, open, short and load are each measured in one sweep, so the .L and .R
        /// names are both written in the same step from AC1 and AC2, swapped when the box is
        /// backwards.
        /// </summary>
        private void doTradpostcharacterizationstep()
        {
            switch (doACSteps[currentcharstep])
            {
                case ACCharSteps.AcOPortA:
                    if (ACBoxBackwards)
                    {
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Open.L", sparam);
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Open.R", sparam);
                    }
                    else
                    {
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Open.L", sparam);
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Open.R", sparam);
                    }
                    break;
                case ACCharSteps.AcSPortA:
                    if (ACBoxBackwards)
                    {
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Short.L", sparam);
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Short.R", sparam);
                    }
                    else
                    {
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Short.L", sparam);
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Short.R", sparam);
                    }
                    break;
                case ACCharSteps.AcL1PortA:
                    // The header is written on the load step here as well, before that step's
                    // data.
                    StartCharFile();
                    if (ACBoxBackwards)
                    {
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Load1.L", sparam);
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Load1.R", sparam);
                    }
                    else
                    {
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Load1.L", sparam);
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Load1.R", sparam);
                    }
                    break;
                // The thru uses the same four-buffer mapping as the TopShelf table.
                case ACCharSteps.AcTxx:
                    if (ACBoxBackwards)
                    {
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Thru1.11", sparam);
                        sparam = ChannelComponents.SparamData[AC3].DataBuffer;
                        characterization.writestandarddata("Thru1.12", sparam);
                        sparam = ChannelComponents.SparamData[AC4].DataBuffer;
                        characterization.writestandarddata("Thru1.21", sparam);
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Thru1.22", sparam);
                    }
                    else
                    {
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Thru1.11", sparam);
                        sparam = ChannelComponents.SparamData[AC4].DataBuffer;
                        characterization.writestandarddata("Thru1.12", sparam);
                        sparam = ChannelComponents.SparamData[AC3].DataBuffer;
                        characterization.writestandarddata("Thru1.21", sparam);
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Thru1.22", sparam);
                    }
                    break;
                // AcT4xx stores the assurance standard under Assurance names, with the same
                // four-buffer mapping as the thru.
                case ACCharSteps.AcT4xx:
                    if (ACBoxBackwards)
                    {
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Assurance.11", sparam);
                        sparam = ChannelComponents.SparamData[AC3].DataBuffer;
                        characterization.writestandarddata("Assurance.12", sparam);
                        sparam = ChannelComponents.SparamData[AC4].DataBuffer;
                        characterization.writestandarddata("Assurance.21", sparam);
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Assurance.22", sparam);
                    }
                    else
                    {
                        sparam = ChannelComponents.SparamData[AC1].DataBuffer;
                        characterization.writestandarddata("Assurance.11", sparam);
                        sparam = ChannelComponents.SparamData[AC4].DataBuffer;
                        characterization.writestandarddata("Assurance.12", sparam);
                        sparam = ChannelComponents.SparamData[AC3].DataBuffer;
                        characterization.writestandarddata("Assurance.21", sparam);
                        sparam = ChannelComponents.SparamData[AC2].DataBuffer;
                        characterization.writestandarddata("Assurance.22", sparam);
                    }
                    break;
            }
        }
        /// <summary>
        /// Fills the characterization header fields from the channel's sweep and writes the header.
        /// hasassurance is true only for TopShelfMF and false for every other type, including
        /// TopShelfMFRevB.
        /// </summary>
        public void StartCharFile()
        {
            if (ACBoxType == ACType.TopShelfMF)
            {
                characterization.hasassurance = true;
            }
            else
            {
                characterization.hasassurance = false;
            }
            // Start, stop, step size and point count come from LinearFrequencySweep, while the
            // frequency list passed to writeacdheader comes from FrequencySweep.
            characterization.startf = ChannelComponents.LinearFrequencySweep.Frequency.StartFreq;
            characterization.stopf = ChannelComponents.LinearFrequencySweep.Frequency.StopFreq;
            characterization.deltaf = ChannelComponents.LinearFrequencySweep.Frequency.StepSize;
            characterization.numpoints = ChannelComponents.LinearFrequencySweep.Frequency.NumPoints;
            characterization.writeacdheader(ChannelComponents.FrequencySweep.FreqListDisplay);
        }
    }
}
