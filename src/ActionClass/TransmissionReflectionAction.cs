/*
 * Runs the queued command work for one measurement channel. Execute takes the pending action bits
 * from the shared ActionFlag into localAction, then walks a fixed sequence of blocks; each block
 * tests one bit, sends the matching configuration to the DSP channel or the mobius2 data filter,
 * and clears that bit. Handlers report through a ref sendStart flag that a new sweep is needed,
 * and the start block near the end acts on it. Bits left unhandled go back to ActionFlag in the
 * finally block, which also signals the busy event. The other methods rebuild frequency, index,
 * time and distance lists, often fitted to an existing calibration's frequency grid.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using ObneTec;
using VallaLio.Impl.PostProcessing;
using VallaLio.Impl.Sweep;
using AC_ManagedDspTypes;
using static AC_ManagedDspTypes.DspConst;
using AC_IntCommonInterfaces;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using ObneTec.Utilities;
using ObneTec.PostProcessing;
using ObneTec.VNAException;
using Mobius_USB_Interface;
using Mobius_USB_Interface_Krakatoa;
using Mobius_USB_Interface_Vesuvius;
using VallaLio.Impl.PostProcessing.Calibration;


namespace VallaLio.Impl.ActionClass
{
    /// <summary>
    /// Serializable action object for one channel and application. Enqueue places it on that
    /// channel's DSP command queue and Execute later consumes the pending action bits. Between
    /// executions the instance keeps its own state only in sendFreqListRegardless and in the
    /// mobius2 reference obtained once at construction; the other members used here without a
    /// declaration in this class come from ApplicationActionBase.
    /// </summary>
    [Serializable()]
    class TransmissionReflectionAction : ApplicationActionBase
    {
        #region Constuctor
        /// <summary>
        /// Starts true, and CalculateFreqListOnInitialization sets it to true again after each
        /// calibrated list build. TurnSendingFreqListToDspOff resets it to false the first time it
        /// sees a pending SendFreqList bit with an unchanged list. Only while this field is false
        /// can that method drop the bit.
        /// </summary>
        bool sendFreqListRegardless = true;
        /// <summary>
        /// Handle to the data filter from the HAM factory, fetched once in the constructor. Execute
        /// tests it for null before most calls on it. When it is null, several of the related
        /// blocks skip the hardware call but still clear their action bits.
        /// </summary>
        Mobius_USB_Interface.IMobius mobius2;
        /// <summary>
        /// Passes the access point, channel number and application to the base class, then resolves
        /// mobius2; no other field is set here.
        /// </summary>
        public TransmissionReflectionAction(IIApplicationAccessPoint AppObjects, ChannelEnum chanNum, ApplicationEnum appName)
            : base(AppObjects, chanNum, appName)
        {
            // Nothing else in this class assigns mobius2, so if the factory chain returns null the
            // field stays null for the whole life of this instance.
            mobius2 = SysCtrl.HamClass.HamFactory.GetDifClass().GetDataFilter();
        }

        /// <summary>
        /// Returns true only for four exact values of the mask and false for every other value,
        /// including zero and any value that contains one of those four plus further bits. The test
        /// is whole-value equality, not a check of individual bits.
        /// </summary>
        private bool CanSetRepeatSweep(ulong mask)
        {
            bool rv = false;
            switch (mask)
            {
                case 67108960ul:
                case 67109088ul:
                case 335544544ul:
                case 72057594105037024ul:
                    rv = true;
                    break;
                default:
                    rv = false;
                    break;
            }
            return rv;
        }

        /// <summary>
        /// Processes one batch of pending action bits for this channel, and the order of the blocks
        /// matters. List updates run before the blocks that send those lists. AssignLocalVariables
        /// and the update handlers can turn on further bits, which later blocks handle in the same
        /// pass. Stop and clear come before configuration, and the start and regenerate steps come
        /// last. Exceptions are logged and rethrown, but the finally block always returns the
        /// leftover bits and releases the busy state.
        /// </summary>
        public override void Execute()
        {
            // Callers that lock the same busyObject never run a pass at the same time, so only one
            // pass works on localAction at once.
            lock (busyObject)
            {
                MtELWrapper.WriteInfoToEventLog("Entering TRAction.");
                try
                {
                    try
                    {
                        ((ActionBusyObject)BusyObject).IsBusy = true;
                        // The Busy event is reset before any work starts. Code that waits on it
                        // therefore blocks until the finally block calls Set again. IsBusy is
                        // raised just above for the same span.
                        BusyObject.Busy.Reset();
                        // GetAndClearField moves the pending bits out of the shared ActionFlag in
                        // one step. Bits that other code raises while this pass runs collect in
                        // ActionFlag for a later pass and never enter this one.
                        LocalAction.SetMask(ActionFlag.GetAndClearField());
                        // Handlers set this through their ref parameter when a configuration they
                        // sent needs a fresh sweep. The start block near the end then starts a
                        // sweep even if no SendStartSweep bit is on.
                        bool sendStart = false;
                        // Decides between StartRepeatSweep and Start in the final start block. It
                        // becomes true only in the exact-match branch below.
                        bool repeatSweep = false;

                        // Each IsEqual test needs the pending set to match one of these six
                        // combinations exactly, with no extra bits. Only then is a repeat sweep
                        // used, and only in single-hold mode, with a data filter that allows
                        // repeat sweeps and has its single-sweep flag written. For example,
                        // RestartSweep alone qualifies, but RestartSweep together with
                        // UpdateTimeList falls to the else branch.
                        if (LocalAction.IsEqual(ActionBitField.Flag.SendRepeatSweep) ||
                            LocalAction.IsEqual(ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendHoldSweep | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.RegeneratePCFromZero) ||
                            LocalAction.IsEqual(ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.RegeneratePCFromZero) ||
                            LocalAction.IsEqual(ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendHoldSweep | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.GetNIOSQuery) ||
                            LocalAction.IsEqual(ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.GetNIOSQuery) ||
                            LocalAction.IsEqual(ActionBitField.Flag.RestartSweep))
                        {
                            if ((HoldFunction == HOLD_FUNCTION.Hold_Single) && (mobius2 != null) && mobius2.CanSendRepeatSweep && mobius2.WriteSingleSweepFlag)
                            {
                                repeatSweep = true;
                            }
                        }
                        else if (LocalAction.AnyOn())
                        {
                            // When the only work besides starting is to regenerate post-processing
                            // (optionally after clearing buffers), the start bit is dropped and no
                            // new sweep is requested. The remaining sets are then
                            // RegeneratePCFromZero or ClearDataBuffer plus RegeneratePCFromZero,
                            // which the exemption list below matches, so CanSendRepeatSweep is
                            // kept for them.
                            if (localAction.IsEqual(ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.RegeneratePCFromZero) ||
                                localAction.IsEqual(ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.RegeneratePCFromZero))
                            {
                                localAction.SetOff(ActionBitField.Flag.SendStartSweep);
                            }
                            // Any other non-empty set of bits withdraws the data filter's
                            // permission to send a repeat sweep. Only a bare regenerate, a bare
                            // NIOS query, or clear plus regenerate leave it unchanged. Nothing in
                            // this class sets the permission back to true.
                            if (!localAction.IsEqual(ActionBitField.Flag.RegeneratePCFromZero) &&
                                !localAction.IsEqual(ActionBitField.Flag.GetNIOSQuery) &&
                                !localAction.IsEqual(ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.RegeneratePCFromZero) &&
                                (mobius2 != null))
                            {
                                mobius2.CanSendRepeatSweep = false;
                            }
                        }

                        // Enqueue also raises CommandPendingFlag, possibly from another thread.
                        // Raising it here for any pending bit makes the pass run. If Enqueue
                        // already raised it, the pass runs even when no bits are pending.
                        if (LocalAction.AnyOn() && (CommandPendingFlag == false))
                        {
                            CommandPendingFlag = true;
                        }

                        if (CommandPendingFlag == true)
                        {
                            // The flag is lowered before the work starts. If Enqueue raises it
                            // again while the pass runs, each later block guarded by
                            // !CommandPendingFlag is skipped. That block's bit stays in
                            // localAction and is handed back to ActionFlag in the finally block
                            // for the next execution to take.
                            CommandPendingFlag = false;
                            // Refreshes sweep type, point counts, IFBW, averaging and sweep timing
                            // from the application configuration. A change in the point count
                            // turns on extra bits, for example UpdateFreqList, SendFreqList and
                            // ReconfigureDataBuffer on NIVNAModel.Krakatoa. The blocks below pick
                            // these up in this same pass.
                            AssignLocalVariables();

                            // LocalPassThru is only cleared; no block below acts on it.
                            if (localAction.AnyOn(ActionBitField.Flag.LocalPassThru))
                            {
                                localAction.SetOff(ActionBitField.Flag.LocalPassThru);
                            }

                            // The bit is cleared whether the update succeeds or throws. A failing
                            // power list update is therefore logged once and not handed back for
                            // another try.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.UpdatePowerList))
                            {
                                try
                                {
                                    ((LinearPowerSweep)ChannelComponents.LinearPowerSweep).UpdatePowerList();
                                    localAction.SetOff(ActionBitField.Flag.UpdatePowerList);
                                }
                                catch (Exception ex)
                                {
                                    MtELWrapper.WriteErrorToEventLog("Exception occurred in UpdatePowerList of ActionClass.", ex);
                                    localAction.SetOff(ActionBitField.Flag.UpdatePowerList);
                                }
                            }

                            // The system state decides which list gets built. The IF normalization
                            // and self-test states have their own generators; any other state uses
                            // the normal handler. The normal handler can also add SendPowerList,
                            // UpdatePwrSlopeList and UpdateTimeList bits, which blocks further
                            // down handle in this pass. Each handler clears UpdateFreqList only on
                            // success, and the normal one only when list generation passed.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.UpdateFreqList))
                            {
                                if (SysCtrl.SystemState == SystemStateEnum.IFNormalization)
                                {
                                    handleUpdateFreqListActionForIFNormalization();
                                }
                                else if (SysCtrl.SystemState == SystemStateEnum.SelfTest)
                                {
                                    handleUpdateFreqListForSelfTestAction();
                                }
                                else
                                {
                                    handleUpdateFreqListAction();
                                }
                            }

                            // Regenerates the receiver frequency list; the handler clears this bit
                            // even when it fails.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.UpdateRcvrFreqList))
                            {
                                handleUpdateRcvrFreqListAction();
                            }

                            // Comes after the frequency list update, so a power slope list
                            // requested by handleUpdateFreqListAction is rebuilt in the same pass.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.UpdatePwrSlopeList))
                            {
                                ((LinearFrequencySweep)ChannelComponents.LinearFrequencySweep).UpdatePowerSlopeList();
                                localAction.SetOff(ActionBitField.Flag.UpdatePwrSlopeList);
                            }

                            // The stop goes out before any of the configuration blocks below in
                            // this pass.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendStopSweep))
                            {
                                DspChannel.Execute.Stop(STOP_FUNCTION.StopSweep);
                                localAction.SetOff(ActionBitField.Flag.SendStopSweep);
                                MtELWrapper.WriteInfoToEventLog("Send Channel Stop Sweep");
                            }
                            else if (!CommandPendingFlag && localAction.AnyOn() &&
                                !localAction.IsEqual(ActionBitField.Flag.RegeneratePCFromZero) &&
                                !localAction.IsEqual(ActionBitField.Flag.GetNIOSQuery) &&
                                !localAction.IsEqual(ActionBitField.Flag.ClearDataBuffer) &&
                                !localAction.IsEqual(ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.RegeneratePCFromZero) &&
                                !localAction.IsEqual(ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.RegeneratePCFromZero))
                            {
                                MtELWrapper.WriteInfoToEventLog("Send Channel Stop Sweep");
                            }

                            // CommandPendingFlag does not guard this tuning block or the three
                            // after it. Each needs a non-null mobius2; without it, the bit stays
                            // on. The inner catch logs a failure of the tuning call itself, and
                            // the bit is then still cleared and sendStart set. The outer catch
                            // only covers failures in those later steps.
                            if (localAction.AnyOn(ActionBitField.Flag.SendTBSInitSrcVCOTunning) && (mobius2 != null))
                            {
                                try
                                {
                                    try
                                    {
                                        mobius2.StartTSSrcVCOTuning();
                                    }
                                    catch (Exception ex)
                                    {
                                        MtELWrapper.WriteErrorToEventLog(ex.Message + ": Execute()->ActionBitField.Flag.SendTBSInitSrcVCOTunning");
                                    }
                                    localAction.SetOff(ActionBitField.Flag.SendTBSInitSrcVCOTunning);
                                    MtELWrapper.WriteInfoToEventLog("Send SRC VCO Tunning Mode to DSP.");
                                    sendStart = true;
                                }
                                catch (Exception ex)
                                {
                                    MtELWrapper.WriteErrorToEventLog("Exception caught in SendTBSInitSrcVCOTunning.", ex);
                                }
                            }

                            if (localAction.AnyOn(ActionBitField.Flag.SendTBSInitLOVCOTunning) && (mobius2 != null))
                            {
                                try
                                {
                                    try
                                    {
                                        mobius2.StartTSLOVCOTuning();
                                    }
                                    catch (Exception ex)
                                    {
                                        MtELWrapper.WriteErrorToEventLog(ex.Message + ": Execute()->ActionBitField.Flag.SendTBSInitLOVCOTunning");
                                    }
                                    localAction.SetOff(ActionBitField.Flag.SendTBSInitLOVCOTunning);
                                    MtELWrapper.WriteInfoToEventLog("Send LO VCO Tunning Mode to DSP.");
                                    sendStart = true;
                                }
                                catch (Exception ex)
                                {
                                    MtELWrapper.WriteErrorToEventLog("Exception caught in SendTBSInitLOVCOTunning.", ex);
                                }
                            }

                            if (localAction.AnyOn(ActionBitField.Flag.SendTBSInitRefVCOTunning) && (mobius2 != null))
                            {
                                try
                                {
                                    try
                                    {
                                        mobius2.StartTSRefVCOTuning();
                                    }
                                    catch (Exception ex)
                                    {
                                        MtELWrapper.WriteErrorToEventLog(ex.Message + ": Execute()->ActionBitField.Flag.SendTBSInitRefVCOTunning");
                                    }
                                    localAction.SetOff(ActionBitField.Flag.SendTBSInitRefVCOTunning);
                                    MtELWrapper.WriteInfoToEventLog("Send REF VCO Tunning Mode to DSP.");
                                    sendStart = true;
                                }
                                catch (Exception ex)
                                {
                                    MtELWrapper.WriteErrorToEventLog("Exception caught in SendTBSInitRefVCOTunning.", ex);
                                }
                            }

                            // When several tuning bits are on in one pass, the calls go out in the
                            // order source, LO, reference, default. Each one sets sendStart, and a
                            // single start follows at the end of the pass.
                            if (localAction.AnyOn(ActionBitField.Flag.SendTBSInitDefault) && (mobius2 != null))
                            {
                                try
                                {
                                    try
                                    {
                                        mobius2.StartTSDefault();
                                    }
                                    catch (Exception ex)
                                    {
                                        MtELWrapper.WriteErrorToEventLog(ex.Message + ": Execute()->ActionBitField.Flag.SendTBSInitDefault()");
                                    }
                                    localAction.SetOff(ActionBitField.Flag.SendTBSInitDefault);
                                    MtELWrapper.WriteInfoToEventLog("Send Default Tunning Mode to DSP.");
                                    sendStart = true;
                                }
                                catch (Exception ex)
                                {
                                    MtELWrapper.WriteErrorToEventLog("Exception caught in SendTBSInitDefault.", ex);
                                }
                            }

                            // Serves the NIOS query request from a snapshot of
                            // SysCtrl.NiosQueryBit. Bits 0, 1 and 3 are handled, and each is
                            // cleared on the shared field; its other bits stay set. The action bit
                            // itself is cleared even when no query bit was on.
                            if (localAction.AnyOn(ActionBitField.Flag.GetNIOSQuery))
                            {
                                // Because this is a copy, bits set in NiosQueryBit after this line
                                // wait for the next query pass, and clearing bits below does not
                                // change the tests on this snapshot.
                                UShortBitFieldClass niosQuery = new UShortBitFieldClass(SysCtrl.NiosQueryBit.Mask);
                                if (niosQuery.AnyOn(UShortBitFieldClass.Flag.Bit0))
                                {
                                    MtELWrapper.WriteInfoToEventLog("GetTemperature send");
                                    DspChannel.Query.GetTemperatureSensor();
                                    // Bit 0 is served without mobius2, because the temperature
                                    // query goes through DspChannel.
                                    SysCtrl.NiosQueryBit.SetOff(UShortBitFieldClass.Flag.Bit0);
                                }
                                if (niosQuery.AnyOn(UShortBitFieldClass.Flag.Bit1))
                                {
                                    if (mobius2 != null)
                                    {
                                        MtELWrapper.WriteInfoToEventLog("GetReadyForTrigger send");
                                        mobius2.GetReadyForTrigger();
                                    }
                                    // The bit is cleared even when mobius2 is null, so the request
                                    // is dropped rather than kept for later.
                                    SysCtrl.NiosQueryBit.SetOff(UShortBitFieldClass.Flag.Bit1);
                                }
                                if (niosQuery.AnyOn(UShortBitFieldClass.Flag.Bit3))
                                {
                                    if (mobius2 != null)
                                    {
                                        MtELWrapper.WriteInfoToEventLog("SetTDKey send");
                                        bool keyResult = false;
                                        mobius2.SetTDKey(SysCtrl.TdKey, ref keyResult);
                                    }
                                    SysCtrl.NiosQueryBit.SetOff(UShortBitFieldClass.Flag.Bit3);
                                }
                                localAction.SetOff(ActionBitField.Flag.GetNIOSQuery);
                            }

                            // The self-test is started here. For a self-test the start-function
                            // flag is cleared at the end of this block, so the combined start block
                            // further down does not see it in the same pass.
                            if (localAction.AnyOn(ActionBitField.Flag.SendStartFunction))
                            {
                                // Self-tests are triggered only through mobius2, using the results
                                // container that matches the model. Other models and other start
                                // functions make no call here. Failures are logged and do not stop
                                // the pass.
                                if (mobius2 != null)
                                {
                                    switch (StartFunction.Function)
                                    {
                                        // The quick test passes SelfTestType.Quick for both
                                        // models.
                                        case START_FUNCTION.StartQuickSelfTest:
                                            try
                                            {
                                                if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius)
                                                {
                                                    mobius2.TriggerSelfTest(SysCtrl.Diagnostics.SelfTest.SelfTestsResults, SelfTestType.Quick);
                                                }
                                                else if (SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
                                                {
                                                    mobius2.TriggerSelfTest(SysCtrl.Diagnostics.SelfTest.SelfTestsResultsK, SelfTestType.Quick);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                MtELWrapper.WriteErrorToEventLog(ex.Message + ": Execute in TransmissionReflectionActionVesuvius.cs");
                                            }
                                            break;
                                        case START_FUNCTION.StartFullSelfTest:
                                            // The user self-test hands on the module mask the self-test set (its sub-status).
                                            try
                                            {
                                                if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius)
                                                {
                                                    mobius2.TriggerSelfTest(SysCtrl.Diagnostics.SelfTest.SelfTestsResults, ((SelfTest)SysCtrl.Diagnostics.SelfTest).GenericStart.SubStatus);
                                                }
                                                else if (SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
                                                {
                                                    mobius2.TriggerSelfTest(SysCtrl.Diagnostics.SelfTest.SelfTestsResultsK, ((SelfTest)SysCtrl.Diagnostics.SelfTest).GenericStart.SubStatus);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                MtELWrapper.WriteErrorToEventLog(ex.Message + ": Execute in TransmissionReflectionActionVesuvius.cs");
                                            }
                                            break;
                                    }
                                }
                                // Only the two self-test functions clear SendStartFunction here.
                                // Any other start function keeps the bit, and
                                // ConfigureStartFunction handles it in the start block near the
                                // end of the pass.
                                if ((StartFunction.Function == START_FUNCTION.StartQuickSelfTest) || (StartFunction.Function == START_FUNCTION.StartFullSelfTest))
                                {
                                    localAction.SetOff(ActionBitField.Flag.SendStartFunction);
                                }
                                MtELWrapper.WriteInfoToEventLog("Send Start Function");
                            }

                            // ClearDataBuffers sets the sweep counters to zero under the
                            // post-processing lock and empties the HAM channel queue.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.ClearDataBuffer))
                            {
                                ClearDataBuffers();
                                localAction.SetOff(ActionBitField.Flag.ClearDataBuffer);
                                MtELWrapper.WriteInfoToEventLog("Clear Data Buffer");
                            }

                            // This block runs first and clears the bit. The hold inside the start
                            // block below therefore fires only when this block was skipped because
                            // CommandPendingFlag was raised again.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendHoldSweep))
                            {
                                DspChannel.Execute.Hold(HoldFunction);
                                localAction.SetOff(ActionBitField.Flag.SendHoldSweep);
                                MtELWrapper.WriteInfoToEventLog("Send Hold Sweep -- Channel.");
                            }

                            // A pending frequency list is sent before the IF normalization config.
                            // For the two supported models, handleSendFreqListAction clears
                            // SendFreqList, so the next block does not send the list a second
                            // time.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.PerformIFNormalization))
                            {
                                if (localAction.AnyOn(ActionBitField.Flag.SendFreqList))
                                {
                                    handleSendFreqListAction(ref sendStart);
                                }
                                IF_GR_CONFIG ifgrConfig = GetIFGRConfig();
                                DspChannel.Config.SetIfNormalize(ifgrConfig);
                                localAction.SetOff(ActionBitField.Flag.PerformIFNormalization);
                            }

                            // The bit is cleared before the handler runs, so a failure inside the
                            // handler does not leave it pending. During a self-test on
                            // NIVNAModel.Krakatoa, the self-test is triggered again after the new
                            // list, using the generic start sub-status.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendFreqList))
                            {
                                localAction.SetOff(ActionBitField.Flag.SendFreqList);
                                handleSendFreqListAction(ref sendStart);
                                if ((SysCtrl.SystemState == SystemStateEnum.SelfTest) && (SysCtrl.NIVNAModel == NIVNAModel.Krakatoa))
                                {
                                    mobius2.TriggerSelfTest(SysCtrl.Diagnostics.SelfTest.SelfTestsResultsK, ((SelfTest)SysCtrl.Diagnostics.SelfTest).GenericStart.SubStatus);
                                }
                            }

                            // The handler fills and sends a fresh attribute structure, clears the
                            // bit and sets sendStart. It does not catch its own exceptions, so a
                            // failure reaches the outer catch of this method and ends the pass.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendDataPointAttributes))
                            {
                                DATA_POINT_ATTRIBUTES dataPointAttributes = new DATA_POINT_ATTRIBUTES();
                                handleSendDataPointAttributeAction(ref dataPointAttributes, ref sendStart);
                            }

                            // Same as above for the measurement configuration. That handler sets
                            // sendStart only when HoldFunction is not Hold_OFF.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendMeasurementConfig))
                            {
                                MEAS_CONFIGURATION measurementConfiguration = new MEAS_CONFIGURATION();
                                handleSendMeasurementConfigurationAction(ref measurementConfiguration, ref sendStart);
                            }

                            // The bit is cleared before the handler, and the handler clears it
                            // again on every path.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendFreqIndex))
                            {
                                localAction.SetOff(ActionBitField.Flag.SendFreqIndex);
                                handleSendFreqIndexAction(ref sendStart);
                            }

                            // Resizes the channel data, DSP channel and traces to the Datapoints
                            // and DisplayDatapoints values that AssignLocalVariables or a list
                            // generator set earlier in this pass.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.ReconfigureDataBuffer))
                            {
                                handleReconfigureDataBufferAction();
                            }

                            // The sweep decides the list type: linear and log frequency sweeps
                            // send the power slope list, and all other sweep types send the plain
                            // power list. Both handlers also send a pending power index in their
                            // finally blocks. That is why the SendPowerIndex block below often
                            // finds its bit already cleared.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendPowerList))
                            {
                                localAction.SetOff(ActionBitField.Flag.SendPowerList);
                                if (IsLinearLogFreq() == false)
                                {
                                    handleSendPowerListAction(ref sendStart);
                                }
                                else
                                {
                                    handleSendPowerSlopeListAction(ref sendStart);
                                }
                            }

                            // Sends only the power index when no power list went out in this pass,
                            // split between plain and slope index in the same way.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendPowerIndex))
                            {
                                if (IsLinearLogFreq() == false)
                                {
                                    handlePowerIndexAction(ref sendStart);
                                }
                                else
                                {
                                    handlePowerSlopeIndexAction(ref sendStart);
                                }
                            }

                            // Runs after UpdateFreqList, so a time list request raised by
                            // handleUpdateFreqListAction for applied time-domain traces is served
                            // in the same pass.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.UpdateTimeList))
                            {
                                handleUpdateTimeListAction();
                            }

                            // This bit is cleared without any DSP command.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendAllFlatnessCalCoefficient))
                            {
                                localAction.SetOff(ActionBitField.Flag.SendAllFlatnessCalCoefficient);
                            }

                            // Sends the frequency list again with flatness correction settings,
                            // only to NIVNAModel.Krakatoa configurations. The measurement
                            // configuration and data point attributes go first, because their
                            // filled structures feed the FrequencyList call; En_Flatness_Cal
                            // supplies the per-port on/off flags. Afterwards, whether or not the
                            // send failed, the port 1 flat test port calibration of channel 0 is
                            // signalled complete and the recall is marked successful.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendFlatnessCalCoefficient))
                            {
                                // The list sent below is built from
                                // ChannelComponents.FrequencyList, not from the display list
                                // fetched here.
                                GetFrequencyListDisplay();
                                MEAS_CONFIGURATION measurementConfiguration = new MEAS_CONFIGURATION();
                                DATA_POINT_ATTRIBUTES dataPointAttributes = new DATA_POINT_ATTRIBUTES();
                                InternalSourceStatus internalSourceStatus = InternalSourceStatus.InternalSourceNotSet;
                                MultipleSourceEquationData multipleSourceEquationData = new MultipleSourceEquationData();
                                List<double> frequencyList = ChannelComponents.FrequencyList;
                                FREQ_LIST freqList = new FREQ_LIST();
                                convertFrequencyListtoFREQLIST(frequencyList, out freqList);
                                try
                                {
                                    if (DspChannel.Config is Mobius_USB_Interface_Krakatoa.DspConfig)
                                    {
                                        handleSendMeasurementConfigurationAction(ref measurementConfiguration, ref sendStart);
                                        handleSendDataPointAttributeAction(ref dataPointAttributes, ref sendStart);
                                        Mobius_USB_Interface_Krakatoa.DspConfig config = (Mobius_USB_Interface_Krakatoa.DspConfig)DspChannel.Config;
                                        bool[] FlatnessCalOn = new bool[2] {
                                            measurementConfiguration.En_Flatness_Cal[0] == 0 ? false : true,
                                            measurementConfiguration.En_Flatness_Cal[1] == 0 ? false : true };

                                        // Application is 1 for the multiple-source configuration,
                                        // which also needs the internal source status and the
                                        // equation data. With 0, the status stays
                                        // InternalSourceNotSet and the equation data keeps its
                                        // default values.
                                        if (measurementConfiguration.Application == 1)
                                        {
                                            getInternalSourceStatus(ref internalSourceStatus);
                                            multipleSourceEquationData = getMultipleSourceEquationData();
                                        }
                                        else if (measurementConfiguration.Application == 0)
                                        {
                                            internalSourceStatus = InternalSourceStatus.InternalSourceNotSet;
                                        }
                                        config.FrequencyList(freqList, measurementConfiguration, dataPointAttributes, true, FlatnessCalOn, this.Diagnostics.TroubleShooting.TSFixedGainMode, this.Diagnostics.TroubleShooting.TSDACValue, internalSourceStatus, multipleSourceEquationData);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MtELWrapper.WriteErrorToEventLog(ex.Message + ": handlesendfreqlistaction()");
                                }
                                localAction.SetOff(ActionBitField.Flag.SendFlatnessCalCoefficient);
                                // Completion is signalled on the port 1 object of channel 0,
                                // whatever this action's channel number is. LoadedCalCompleteEvent
                                // is set even when the send above failed, so anything waiting on
                                // it is released either way.
                                IFlatTestPortCalibration flatTestPort = ISysCtrl.ChannelCollection[0].CurrentApplication.LinearFrequencySweep.PortPowerCollection[PortNumberEnum.PORT1].FlatTestPort;
                                ((FlatTestPortCalibration)flatTestPort).LoadedCalCompleteEvent.Set();
                                ((FlatTestPortCalControl)SysCtrl.Diagnostics.HardwareCal.FlatTestPortCalCtrl).RecallSucceed = true;
                            }

                            // Sends the power list again with linear power calibration settings,
                            // only to NIVNAModel.Krakatoa configurations and only when the
                            // measurement configuration reports a power sweep. Both ports receive
                            // the same generated list, built from the calibration source start and
                            // stop powers of the current power-sweep port.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendLinearCalCoefficient))
                            {
                                POWER_LIST[] pwrList = new POWER_LIST[2];
                                MEAS_CONFIGURATION measurementConfiguration = new MEAS_CONFIGURATION();
                                DATA_POINT_ATTRIBUTES dataPointAttributes = new DATA_POINT_ATTRIBUTES();
                                List<float> powerList = new List<float>();
                                try
                                {
                                    if (DspChannel.Config is Mobius_USB_Interface_Krakatoa.DspConfig)
                                    {
                                        bool[] LinearCalon = new bool[2];
                                        InternalSourceStatus internalSourceStatus = InternalSourceStatus.InternalSourceNotSet;
                                        MultipleSourceEquationData multipleSourceEquationData = new MultipleSourceEquationData();
                                        handleSendMeasurementConfigurationAction(ref measurementConfiguration, ref sendStart);
                                        if (measurementConfiguration.SweepType == (uint)Mobius_USB_Interface.SweepType.PowerSweep)
                                        {
                                            handleSendDataPointAttributeAction(ref dataPointAttributes, ref sendStart);
                                            int calPort = measurementConfiguration.CurrentPowerCalPowerSweepPortNumber;
                                            bool isSinglePowerOn = measurementConfiguration.SinglePwr_Mode[calPort] == 0 ? false : true;
                                            Mobius_USB_Interface_Krakatoa.DspConfig config = (Mobius_USB_Interface_Krakatoa.DspConfig)DspChannel.Config;
                                            LinearCalon[0] = measurementConfiguration.En_Linear_Cal[0] == 0 ? false : true;
                                            LinearCalon[1] = measurementConfiguration.En_Linear_Cal[1] == 0 ? false : true;
                                            // Each array gets PwrSweepPoints + 1 entries; with an
                                            // 11-entry port 1 power list, PwrSweepPoints is 10 and
                                            // each array holds 11 floats. ConvertListToPWR_LIST
                                            // needs the generated list to fit in that length.
                                            pwrList[0].PwrList = new float[(int)dataPointAttributes.PwrSweepPoints + 1];
                                            pwrList[1].PwrList = new float[(int)dataPointAttributes.PwrSweepPoints + 1];
                                            ActionHelper.GenerateNormalPowerList((int)dataPointAttributes.PwrSweepPoints, measurementConfiguration.SourceStartPower, measurementConfiguration.SourceStopPower, isSinglePowerOn, measurementConfiguration.Single_Src_Power[calPort], ref powerList);
                                            ConvertListToPWR_LIST(powerList, ref pwrList[0]);
                                            ConvertListToPWR_LIST(powerList, ref pwrList[1]);

                                            if (measurementConfiguration.Application == 1)
                                            {
                                                getInternalSourceStatus(ref internalSourceStatus);
                                                multipleSourceEquationData = getMultipleSourceEquationData();
                                            }
                                            else if (measurementConfiguration.Application == 0)
                                            {
                                                internalSourceStatus = InternalSourceStatus.InternalSourceNotSet;
                                            }
                                            // This call passes 1 as the list count, where
                                            // handleSendPowerListAction passes the number of ports
                                            // it collected.
                                            config.PowerList(pwrList, 1, measurementConfiguration, dataPointAttributes, true, LinearCalon, this.Diagnostics.TroubleShooting.TSFixedGainMode, this.Diagnostics.TroubleShooting.TSDACValue, internalSourceStatus, multipleSourceEquationData);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MtELWrapper.WriteErrorToEventLog(ex.Message + ": handleSendPowerListAction()");
                                }
                                // The bit is cleared and the recall is marked successful whether
                                // the send succeeded, failed, or was skipped because the sweep was
                                // not a power sweep.
                                localAction.SetOff(ActionBitField.Flag.SendLinearCalCoefficient);
                                MtELWrapper.WriteInfoToEventLog("Send PowerList for ");
                                ((LinearPowerCalControl)SysCtrl.Diagnostics.HardwareCal.LinearPowerCalCtrl).RecallSucceed = true;
                            }

                            // Sends the measurement translation table. The handler can turn on
                            // ResetAvgCount, which the finally block acts on.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendMeasTranslationConfig))
                            {
                                handleSendMeasTranslationTableConfigAction(ref sendStart);
                            }

                            // The bit is cleared here on every model, even on models other than
                            // NIVNAModel.Vesuvius, where the handler sends nothing.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendMeasConfig))
                            {
                                handleSendMeasConfigAction(ref sendStart);
                                localAction.SetOff(ActionBitField.Flag.SendMeasConfig);
                            }

                            // Recomputes PtsToCollect before the general channel configuration is
                            // sent.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendGenChannelConfig))
                            {
                                handleSendGenChannelConfigAction(ref sendStart);
                            }

                            // The bit is cleared before the handler, so if the handler fails, its
                            // log entry is the only record and the request is not handed back.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendSegSweepConfig))
                            {
                                localAction.SetOff(ActionBitField.Flag.SendSegSweepConfig);
                                handleSendSegSweepConfigAction(ref sendStart);
                            }

                            // This bit and SendTriggerSweep below are only cleared; no command is
                            // sent for them.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendPassThrougMode))
                            {
                                localAction.SetOff(ActionBitField.Flag.SendPassThrougMode);
                            }

                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendTriggerSweep))
                            {
                                localAction.SetOff(ActionBitField.Flag.SendTriggerSweep);
                            }

                            // On NIVNAModel.Krakatoa the channel is released from hold with
                            // UnHoldFunction before the gain ranging configuration is sent.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendIFGainRangingConfig))
                            {
                                if (SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
                                {
                                    DspChannel.Execute.UnHold(UnHoldFunction);
                                }
                                handleSendIFGainRangingConfig(ref sendStart);
                            }

                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendTBSWriteLatchInfoConfig))
                            {
                                handleSendTBSWriteLatchInfoConfigAction(ref sendStart);
                            }

                            // Maps the 10 MHz reference setting to 0 for internal, 1 for external
                            // and 2 for auto; any other value keeps 0. A false return or an
                            // exception is only logged. The bit is cleared in every case,
                            // including when mobius2 is null.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendTenMhzReference))
                            {
                                if (mobius2 != null)
                                {
                                    int refTuning = 0;
                                    switch (SysCtrl.TenMHzRefConnection)
                                    {
                                        case TenMHzReference.Internal:
                                            refTuning = 0;
                                            break;
                                        case TenMHzReference.External:
                                            refTuning = 1;
                                            break;
                                        case TenMHzReference.Auto:
                                            refTuning = 2;
                                            break;
                                    }
                                    byte refTuningValue = Convert.ToByte(refTuning);
                                    try
                                    {
                                        if (!mobius2.WriteRefTuning(refTuningValue))
                                        {
                                            MtELWrapper.WriteErrorToEventLog("Error in call to WriteRefTuning.");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MtELWrapper.WriteErrorToEventLog(ex.Message + "Execute() in the TransmissionReflectionVesuvius.cs file");
                                    }
                                }
                                localAction.SetOff(ActionBitField.Flag.SendTenMhzReference);
                                MtELWrapper.WriteInfoToEventLog("Send TenMhzReference.");
                            }

                            // Applies the same mapping and the same WriteRefTuning call to the 100
                            // MHz reference setting.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendHundredMhzReference))
                            {
                                if (mobius2 != null)
                                {
                                    int refTuning = 0;
                                    switch (SysCtrl.HundredMHzRefConnection)
                                    {
                                        case HundredMHzReference.Internal:
                                            refTuning = 0;
                                            break;
                                        case HundredMHzReference.External:
                                            refTuning = 1;
                                            break;
                                        case HundredMHzReference.Auto:
                                            refTuning = 2;
                                            break;
                                    }
                                    byte refTuningValue = Convert.ToByte(refTuning);
                                    try
                                    {
                                        if (!mobius2.WriteRefTuning(refTuningValue))
                                        {
                                            MtELWrapper.WriteErrorToEventLog("Error in call to WriteRefTuning.");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MtELWrapper.WriteErrorToEventLog(ex.Message + "Execute() in the TransmissionReflectionVesuvius.cs file");
                                    }
                                }
                                localAction.SetOff(ActionBitField.Flag.SendHundredMhzReference);
                                MtELWrapper.WriteInfoToEventLog("Send HundredMhzReference.");
                            }

                            // Only a false result from SetGetFirstUseTimeStamp is logged. When
                            // mobius2 is null, the call is skipped without a log entry and the bit
                            // is still cleared.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SetGetFirstUseTimeStamp))
                            {
                                if ((mobius2 != null) && !mobius2.SetGetFirstUseTimeStamp(SysCtrl.FirstUseTimeStampToSet))
                                {
                                    MtELWrapper.WriteErrorToEventLog("Error in call to SetGetFirstUseTimeStamp.");
                                }
                                localAction.SetOff(ActionBitField.Flag.SetGetFirstUseTimeStamp);
                                MtELWrapper.WriteInfoToEventLog("SetGetfirstUseTimeStamp.");
                            }

                            // Builds the Q-data collection config and sends it without requesting
                            // a start. An exception here goes straight to the outer catch and ends
                            // the pass.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.CollectQData))
                            {
                                QDATA_CAL_CONFIG qdataCalConfig = GetQdataCalConfig();
                                DspChannel.Config.Collect_QData(qdataCalConfig);
                                localAction.SetOff(ActionBitField.Flag.CollectQData);
                            }

                            // CommandPendingFlag does not guard this block, so a stop function
                            // request is sent even when a newer command is pending. AbortCal is
                            // sent without a second argument and clears DSPStopFunction. Every
                            // other stop function is sent with 10 as the second argument and
                            // clears SendStopFunction.
                            if (localAction.AnyOn(ActionBitField.Flag.SendStopFunction))
                            {
                                if (StopFunction == STOP_FUNCTION.AbortCal)
                                {
                                    DspChannel.Execute.Stop(StopFunction);
                                    localAction.SetOff(ActionBitField.Flag.DSPStopFunction);
                                    MtELWrapper.WriteInfoToEventLog("Send abort cal state.");
                                }
                                else
                                {
                                    DspChannel.Execute.Stop(StopFunction, 10);
                                    localAction.SetOff(ActionBitField.Flag.SendStopFunction);
                                    MtELWrapper.WriteInfoToEventLog("Send channel Stop Function");
                                }
                            }

                            // Sends the external analog output configuration; no sweep start is
                            // requested for it.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendExtAnalogOutConfig))
                            {
                                DspChannel.Config.ExtAnalogOutInputConfig(GetExtAnalogOutConfig());
                                localAction.SetOff(ActionBitField.Flag.SendExtAnalogOutConfig);
                            }

                            // Entered for a pending start function or start sweep, or when any
                            // handler set sendStart; the sendStart route is taken even if
                            // CommandPendingFlag was raised again. A start function is configured
                            // first, and for a hardware calibration a still-pending hold goes out
                            // before it. A sweep then starts only outside the initialization
                            // phase, and only if no start function was sent in this pass.
                            if ((!CommandPendingFlag && (localAction.AnyOn(ActionBitField.Flag.SendStartFunction) || localAction.AnyOn(ActionBitField.Flag.SendStartSweep))) || sendStart)
                            {
                                bool startFunctionSent = false;
                                if (localAction.AnyOn(ActionBitField.Flag.SendStartFunction))
                                {
                                    if ((StartFunction.Function == START_FUNCTION.StartHardwareCal) && localAction.AnyOn(ActionBitField.Flag.SendHoldSweep))
                                    {
                                        DspChannel.Execute.Hold(HoldFunction);
                                        localAction.SetOff(ActionBitField.Flag.SendHoldSweep);
                                        MtELWrapper.WriteInfoToEventLog("Send Hold Sweep -- Channel.");
                                    }
                                    ConfigureStartFunction(StartFunction.Function, StartFunction.HardwareCalType);
                                    startFunctionSent = true;
                                    localAction.SetOff(ActionBitField.Flag.SendStartFunction);
                                    MtELWrapper.WriteInfoToEventLog("Send Start Function");
                                }

                                // Release from hold is skipped while all of the SendStopStartSweep
                                // bits are on, and SendUnHoldSweep then stays among the leftovers.
                                if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendUnHoldSweep) && !localAction.AllOn(ActionBitField.Flag.SendStopStartSweep))
                                {
                                    DspChannel.Execute.UnHold(UnHoldFunction);
                                    localAction.SetOff(ActionBitField.Flag.SendUnHoldSweep);
                                    MtELWrapper.WriteInfoToEventLog("SendUnHoldSweep -- Channel.");
                                }

                                if (!CommandPendingFlag)
                                {
                                    if (localAction.AnyOn(ActionBitField.Flag.SendStartSweep) || sendStart)
                                    {
                                        // When a start function went out, or during
                                        // initialization, no sweep start is sent. SendStartSweep
                                        // is still cleared below, so that request is dropped
                                        // rather than handed back.
                                        if ((ISysCtrl.InitializationPhase == false) && (startFunctionSent == false))
                                        {
                                            sendStart = false;
                                            // repeatSweep was fixed at the top of the pass from
                                            // the exact bit pattern and the data filter state.
                                            if (repeatSweep == true)
                                            {
                                                DspChannel.Execute.StartRepeatSweep(START_FUNCTION.StartSweep);
                                            }
                                            else
                                            {
                                                DspChannel.Execute.Start(START_FUNCTION.StartSweep);
                                            }
                                            MtELWrapper.WriteInfoToEventLog("Channel StartSweep Sent");
                                        }
                                        localAction.SetOff(ActionBitField.Flag.SendStartSweep);
                                    }
                                }
                            }

                            // Regenerates post-processing last, after any stop, clear,
                            // configuration and start above. It holds the post-processing
                            // SynchObject, the same lock ClearDataBuffers takes.
                            // RegenerateWholeSweep is reset afterwards, so each whole-sweep
                            // request is served once.
                            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.RegeneratePCFromZero))
                            {
                                lock (ChannelComponents.PostProcessingParam.SynchObject)
                                {
                                    PerformRegeneratePCFromZero();
                                }
                                RegenerateWholeSweep = false;
                                localAction.SetOff(ActionBitField.Flag.RegeneratePCFromZero);
                                MtELWrapper.WriteInfoToEventLog("RegeneratePCFromZero");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception that no block caught ends the pass here. It is logged and
                        // rethrown, and the finally block below still runs.
                        MtELWrapper.WriteErrorToEventLog("Error in Execute of Transmission.", ex);
                        throw ex;
                    }
                }
                finally
                {
                    // Runs after every pass, including one that threw. ResetAvgCount is handled
                    // here, so a reset raised by the translation-table handler, or left on by a
                    // failing pass, is still applied.
                    MtELWrapper.WriteInfoToEventLog("About to exit TRAction.");
                    if (localAction.AnyOn(ActionBitField.Flag.ResetAvgCount))
                    {
                        ((SParameterProcessing)ChannelComponents.ApplicationConfiguration.Averaging).SetNeedToResetAvgCount();
                        localAction.SetOff(ActionBitField.Flag.ResetAvgCount);
                    }
                    // SetMask returns every bit not cleared during the pass to ActionFlag, and
                    // GetAndClearField empties localAction, so the next pass starts from
                    // ActionFlag alone.
                    ActionFlag.SetMask(localAction.GetAndClearField());
                    ((ActionBusyObject)BusyObject).IsBusy = false;
                    // Waiters on Busy are released only after the leftover bits are back in
                    // ActionFlag.
                    BusyObject.Busy.Set();
                    // DspChannel.StartSweep is called near the end of the finally block, so it
                    // follows passes that did nothing and passes that threw.
                    DspChannel.StartSweep();
                    MtELWrapper.WriteInfoToEventLog("Exiting TRAction.");
                    // The channel is looked up by this action's channel number, and its pending
                    // abort is cleared as the last step.
                    Channel channel = (Channel)ISysCtrl.ChannelCollection[(int)ChannelNumber];
                    channel.ClearAbortPending();
                }
            }
        }

        /// <summary>
        /// Copies the list into the preallocated PwrList array element by element; a null or empty
        /// list leaves the array untouched. The array needs at least powerList.Count entries,
        /// otherwise the write past its end throws IndexOutOfRangeException.
        /// </summary>
        private void ConvertListToPWR_LIST(List<float> powerList, ref POWER_LIST pwrList)
        {
            if ((powerList != null) && (powerList.Count > 0))
            {
                int index = 0;
                foreach (float power in powerList)
                {
                    pwrList.PwrList[index++] = power;
                }
            }
        }

        /// <summary>
        /// Forces PerformTD on for time-domain processing that is applied but not yet set to run,
        /// and only when the TimeDomain_002 option is available. A start-trace block is handled
        /// through its parent trace's time domain, a TimeDomain block directly, and any other block
        /// type is left alone.
        /// </summary>
        private void SetPerformTDIfNeedTo(IIPostProcessingControl temp)
        {
            if (SysCtrl.Configuration.OptionsAvailable.TimeDomain_002 == true)
            {
                if (temp is StartTracePostProcessingBlock)
                {
                    IIParentTrace parentTrace = ((StartTracePostProcessingBlock)temp).ParentTrace;
                    if (parentTrace.TimeDomain.IsApply == true)
                    {
                        VallaLio.Impl.PostProcessing.TimeDomain timeDomain = (VallaLio.Impl.PostProcessing.TimeDomain)parentTrace.TimeDomain;
                        if (timeDomain.PerformTD == false)
                        {
                            timeDomain.PerformTD = true;
                        }
                    }
                }
                else if (temp is VallaLio.Impl.PostProcessing.TimeDomain)
                {
                    VallaLio.Impl.PostProcessing.TimeDomain timeDomain = (VallaLio.Impl.PostProcessing.TimeDomain)temp;
                    if ((timeDomain.IsApply == true) && (timeDomain.PerformTD == false))
                    {
                        timeDomain.PerformTD = true;
                    }
                }
            }
        }

        /// <summary>
        /// Empties ProcessingQueue and runs each control again. A control is recomputed over the
        /// whole range 0..Datapoints-1 when its last processed index is past the current point
        /// count, when the channel is on hold, or when RegenerateWholeSweep is set. With Datapoints
        /// 201 and LastProcessedIndex 250 it runs 0..200. Otherwise only 0..LastProcessedIndex is
        /// run again, and nothing runs during a recall. A group-delay trace restarts the sweep,
        /// once for each dequeued control that reaches that check.
        /// </summary>
        private void PerformRegeneratePCFromZero()
        {
            while (ProcessingQueue.Count > 0)
            {
                IIPostProcessingControl control = ProcessingQueue.Dequeue();
                // The control's IsAddToProcessingQueue flag is reset as it leaves the queue.
                control.IsAddToProcessingQueue = false;
                // The first dequeued control resets WaitForRegeneratePC.
                if (WaitForRegeneratePC == true)
                {
                    WaitForRegeneratePC = false;
                }

                if ((Datapoints < control.LastProcessedIndex) ||
                    (ISysCtrl.HoldSetup[ChannelNumber].Function == HoldFunctionEnum.Hold) ||
                    (RegenerateWholeSweep == true))
                {
                    SetPerformTDIfNeedTo(control);
                    control.Execute(0, Datapoints - 1);
                    if (AnyTraceInGroupDelay() == true)
                    {
                        SendRestartSweepAction(true);
                    }
                }
                else if (AnyTraceInGroupDelay() == true)
                {
                    SendRestartSweepAction(true);
                }
                else if (SysCtrl.InRecallState == false)
                {
                    control.Execute(0, control.LastProcessedIndex);
                }
            }
        }

        /// <summary>
        /// Sets Datapoints and DisplayDatapoints from the active sweep type (0 for types not
        /// listed), then builds the frequency list. With a calibration that is on and not
        /// interpolated, the list follows the calibration grid. In that case resetLastNumPoints
        /// first copies the calibration point count into the last point count of the power or
        /// frequency sweep; the frequency sweep's value feeds skipCounter in the log and linear
        /// generators. Otherwise the plain generator runs.
        /// </summary>
        public void CalculateFreqListOnInitialization(bool resetLastNumPoints)
        {
            RFCalibrator cal = (RFCalibrator)ChannelComponents.TrCalibrator;
            int numPts = 0;
            switch (AppConfiguration.ActiveSweepType)
            {
                case SweepTypeEnum.Linear:
                case SweepTypeEnum.LogFreq:
                    numPts = FreqSweep.NumPoints;
                    break;
                case SweepTypeEnum.SegLinear:
                    numPts = ((ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.FreqBased).TotalDisplayPoints;
                    break;
                case SweepTypeEnum.SegIndex:
                    numPts = ((ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.IndexBased).TotalDisplayPoints;
                    break;
                case SweepTypeEnum.LinPower:
                case SweepTypeEnum.LogPower:
                    numPts = ChannelComponents.LinearPowerSweep.NumPoints;
                    break;
            }
            Datapoints = numPts;
            DisplayDatapoints = numPts;

            if (cal.CalStatus == true && cal.Interpolation == false)
            {
                if (resetLastNumPoints == true)
                {
                    if (AppConfiguration.ActiveSweepType == SweepTypeEnum.LinPower)
                    {
                        ((LinearPowerSweep)ChannelComponents.LinearPowerSweep).LastNumPoints = cal.ExistingCal.CalPoints;
                    }
                    else
                    {
                        ((FrequencySweep)FreqSweep).LastFrequencyNumPoints = cal.ExistingCal.CalPoints;
                    }
                }
                bool isListDifferent = false;
                GenerateFreqListWithCal(cal, ref isListDifferent);
                // The field is set just before the call, so TurnSendingFreqListToDspOff never
                // drops SendFreqList here. With an unchanged list it only resets
                // sendFreqListRegardless to false, which leaves a later call free to drop the bit.
                sendFreqListRegardless = true;
                TurnSendingFreqListToDspOff(isListDifferent);
                setApplicationNumPoints();
                setDisplayNumPoints();
                // Calibration action 8 is requested after the calibrated rebuild; the plain branch
                // below makes no such request.
                cal.SetActionNeeded(8);
            }
            else
            {
                GenerateFreqList();
                setApplicationNumPoints();
                setDisplayNumPoints();
            }
        }

        /// <summary>
        /// True only for a linear or log frequency sweep whose port power collection has power
        /// slope on. handleUpdateFreqListAction uses it to decide whether a new frequency list
        /// needs a new power slope list.
        /// </summary>
        private bool ConfigureToUpdatePowerSlope()
        {
            bool rv = false;
            if ((IsLinearLogFreq() == true) && (ChannelComponents.LinearFrequencySweep.PortPowerCollection.IsPowerSlopeOn == true))
            {
                rv = true;
            }
            return rv;
        }

        /// <summary>
        /// True for Linear and LogFreq sweeps and false for every other sweep type. Callers use it
        /// to choose between plain power and power slope lists and indexes.
        /// </summary>
        private bool IsLinearLogFreq()
        {
            bool rv = false;
            switch (AppConfiguration.ActiveSweepType)
            {
                case SweepTypeEnum.LogFreq:
                case SweepTypeEnum.Linear:
                    rv = true;
                    break;

                default:
                    rv = false;
                    break;
            }
            return rv;
        }

        /// <summary>
        /// Returns true when either the all-flatness or the all-linear calibration coefficient bit
        /// is on in the given field, otherwise false.
        /// </summary>
        private bool StillNeedToSendAllFlatnessOrAllLinearCal(ActionBitField field)
        {
            bool rv = false;
            if ((field.AnyOn(ActionBitField.Flag.SendAllFlatnessCalCoefficient) == true) ||
                (field.AnyOn(ActionBitField.Flag.SendAllLinearCalCoefficient) == true))
            {
                return true;
            }
            return rv;
        }

        /// <summary>
        /// Returns at the first trace whose graph type is GroupDelayMeas; an empty trace collection
        /// gives false.
        /// </summary>
        private bool AnyTraceInGroupDelay()
        {
            bool rv = false;

            foreach (ITrace trace in ChannelComponents.TraceCollection)
            {
                if (trace.GraphType == GraphTypeEnum.GroupDelayMeas)
                {
                    rv = true;
                    break;
                }
            }
            return rv;
        }

        /// <summary>
        /// Stops, clears and restarts the channel sweep directly on the DSP, clearing the stop and
        /// clear-buffer bits in localAction as it goes. repeatSweep chooses StartRepeatSweep over
        /// Start; the caller in this class passes true.
        /// </summary>
        private void SendRestartSweepAction(bool repeatSweep)
        {
            DspChannel.Execute.Stop(STOP_FUNCTION.StopSweep);
            localAction.SetOff(ActionBitField.Flag.SendStopSweep);
            MtELWrapper.WriteInfoToEventLog("Send Channel Stop Sweep");

            ClearDataBuffers();
            localAction.SetOff(ActionBitField.Flag.ClearDataBuffer);
            MtELWrapper.WriteInfoToEventLog("Clear Data Buffer");

            if (repeatSweep == true)
            {
                DspChannel.Execute.StartRepeatSweep(AC_ManagedDspTypes.DspConst.START_FUNCTION.StartSweep);
            }
            else
            {
                DspChannel.Execute.Start(AC_ManagedDspTypes.DspConst.START_FUNCTION.StartSweep);
            }
            MtELWrapper.WriteInfoToEventLog("Channel StartSweep Sent");
        }
        #region utility functions
        /// <summary>
        /// Writes the troubleshooting latch value to the translated latch address through the
        /// system channel, not through this action's channel. The bit is cleared and sendStart set
        /// only when the write succeeds. After an exception the bit stays on and returns to
        /// ActionFlag at the end of the pass.
        /// </summary>
        private void handleSendTBSWriteLatchInfoConfigAction(ref bool SendStart)
        {
            try
            {
                TSLatchControl latchControl = (TSLatchControl)this.Diagnostics.TroubleShooting.LatchControl;
                DspSystemChannel.TbsConfig.WriteLatch(ActionHelper.GetDSPTBSWriteLatchAddress(latchControl.WriteLatchAddress), latchControl.WriteLatchValue);
                localAction.SetOff(ActionBitField.Flag.SendTBSWriteLatchInfoConfig);
                MtELWrapper.WriteInfoToEventLog("SendTBSWriteLatch to DSP");
                SendStart = true;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SendTBSWriteLatchInfoConfig.", ex);
            }
        }

        /// <summary>
        /// Same pattern for the troubleshooting frequency table, sent through the system channel
        /// together with the table control's frequency index.
        /// </summary>
        private void handleSendTBSFreqTableConfigAction(ref bool SendStart)
        {
            try
            {
                DspSystemChannel.TbsConfig.FrequencyTable(GetTBSFreqTableConfig(), this.Diagnostics.TroubleShooting.FreqTableControl.FreqIndex);
                localAction.SetOff(ActionBitField.Flag.SendTBSFreqTableConfig);
                MtELWrapper.WriteInfoToEventLog("Send TBSFreqTable to DSP.");
                SendStart = true;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SendTBSFreqTableConfig.", ex);
            }
        }

        /// <summary>
        /// Sends the IF gain ranging configuration. On success it clears the bit and requests a
        /// start; on failure it logs and leaves the bit on.
        /// </summary>
        private void handleSendIFGainRangingConfig(ref bool SendStart)
        {
            try
            {
                IF_GR_CONFIG config = GetIFGRConfig();
                DspChannel.Config.GainRanging(config);
                localAction.SetOff(ActionBitField.Flag.SendIFGainRangingConfig);
                MtELWrapper.WriteInfoToEventLog("Send IFGRConfig to DSP.");
                SendStart = true;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in send IFGRConfig.", ex);
            }
        }

        /// <summary>
        /// On success it clears the bit and requests a start. Execute has already cleared
        /// SendSegSweepConfig before calling, so a failure here is only logged and the request is
        /// not handed back.
        /// </summary>
        private void handleSendSegSweepConfigAction(ref bool SendStart)
        {
            try
            {
                AC_ManagedDspTypes.DspConst.SEGMENT_SWEEP_CONFIG segSweepConfig = GetSegmentSweepConfig();
                DspChannel.Config.ChannelSegSweepConfig(segSweepConfig);
                localAction.SetOff(ActionBitField.Flag.SendSegSweepConfig);
                SendStart = true;
                MtELWrapper.WriteInfoToEventLog("Send SegSweepConfig.");
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SendSegSweepConfig", ex);
            }
        }

        /// <summary>
        /// Sends a power index for each power-sweep port marked NeedToSendPowerIndex and clears
        /// that port's mark after its send. An exception stops the loop and leaves the later ports
        /// marked, but SendPowerIndex is cleared in every case.
        /// </summary>
        private void handlePowerIndexAction(ref bool SendStart)
        {
            try
            {
                PowerSweepPortPower portPower;
                foreach (IPowerSweepPortPower IPortPower in ChannelComponents.PowerSweepPortPowerCollection)
                {
                    portPower = (PowerSweepPortPower)IPortPower;
                    if (portPower.NeedToSendPowerIndex == true)
                    {
                        AC_ManagedDspTypes.DspConst.POWER_INDEX powerIndex = GetPowerIndex(portPower.PortNum);
                        DspChannel.Config.PowerIndex(powerIndex, ActionHelper.GetDSPPort(portPower.PortNum));
                        MtELWrapper.WriteInfoToEventLog("Send PowerIndexList for " + portPower.PortNum.ToString());
                        SendStart = true;
                        portPower.NeedToSendPowerIndex = false;
                    }
                }
            }
            catch (Exception ex_)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetPowerIndex : " + ex_.Message);
            }
            localAction.SetOff(ActionBitField.Flag.SendPowerIndex);
        }

        /// <summary>
        /// Sends the power slope index for each frequency-sweep port whose NeedToSendSlope() is
        /// true. No port mark is reset here and sendStart is left as it was; SendPowerIndex is
        /// cleared in every case.
        /// </summary>
        private void handlePowerSlopeIndexAction(ref bool SendStart)
        {
            try
            {
                PortPower portPower;
                foreach (IPortPower IPortPower in ChannelComponents.LinearFrequencySweep.PortPowerCollection)
                {
                    portPower = (PortPower)IPortPower;
                    if (portPower.NeedToSendSlope() == true)
                    {
                        AC_ManagedDspTypes.DspConst.POWER_INDEX powerIndex = GetPowerSlopeIndex(portPower.PortNum);
                        DspChannel.Config.PowerIndex(powerIndex, ActionHelper.GetDSPPort(portPower.PortNum));
                        MtELWrapper.WriteInfoToEventLog("Send PowerSlopeIndexList for " + portPower.PortNum.ToString());
                    }
                }
            }
            catch (Exception ex_)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetPowerSlopeIndex : " + ex_.Message);
            }
            localAction.SetOff(ActionBitField.Flag.SendPowerIndex);
        }

        /// <summary>
        /// Calls the worker once for each frequency-sweep port that needs a slope list. The worker
        /// builds and sends the lists for all power-sweep ports in one call, so with two ports
        /// needing a slope the full send happens twice.
        /// </summary>
        private void handleSendPowerSlopeListAction(ref bool SendStart)
        {
            try
            {
                // handleSendPowerSlopeListActionWorker(ref SendStart) can throw
                // an exception, which should be propagated up.  But regardless
                // of whether an exception is thrown, it is necessary to set
                // two command bits.
                foreach (IPortPower IPortPower in ChannelComponents.LinearFrequencySweep.PortPowerCollection)
                {
                    PortPower portPower = (PortPower)IPortPower;
                    if (portPower.NeedToSendSlope() == true)
                    {
                        handleSendPowerSlopeListActionWorker(ref SendStart);
                        MtELWrapper.WriteInfoToEventLog("Send PowerSlopeList for " + portPower.PortNum.ToString());
                    }
                }
                // SendPowerList is cleared here only after every worker call has returned; the
                // worker also clears it itself.
                localAction.SetOff(ActionBitField.Flag.SendPowerList);
            }
            catch (Exception ex_)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetPowerSlopeList", ex_);
                throw ex_;
            }
            finally
            {
                // One of the commands (SendPowerIndex) does not rely
                // on any predecessor command.  Therefore, the presence
                // of the action must cause the following code to execute,
                // whether or not this method has thrown an exception.
                try
                {
                    if (localAction.AnyOn(ActionBitField.Flag.SendPowerIndex) == true)
                    {
                        PortPower portPower;
                        foreach (IPortPower IPortPower in ChannelComponents.LinearFrequencySweep.PortPowerCollection)
                        {
                            portPower = (PortPower)IPortPower;
                            if (portPower.NeedToSendSlope() == true)
                            {
                                AC_ManagedDspTypes.DspConst.POWER_INDEX powerIndex = GetPowerSlopeIndex(portPower.PortNum);
                                DspChannel.Config.PowerIndex(powerIndex, ActionHelper.GetDSPPort(portPower.PortNum));
                                MtELWrapper.WriteInfoToEventLog("Send PowerSlopeIndexList for " + portPower.PortNum.ToString());
                            }
                        }
                        localAction.SetOff(ActionBitField.Flag.SendPowerIndex);
                    }

                    // sendStart is requested even when the list send threw, as long as the index
                    // step here did not throw.
                    SendStart = true;
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in GetPowerIndex : " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Collects one POWER_LIST per power-sweep port into a four-slot array, counting them in
        /// seekID, so at most four ports fit. On NIVNAModel.Krakatoa configurations it sends the
        /// measurement configuration and data point attributes, which clear their own bits, and
        /// then the power lists if the sweep is a power sweep. The NIVNAModel.Vesuvius branch
        /// throws, but the inner catch logs that exception. Only failures while building the lists
        /// reach the outer catch and are rethrown.
        /// </summary>
        private void handleSendPowerListAction(ref bool SendStart)
        {
            int seekID = 0;
            try
            {
                AC_ManagedDspTypes.DspConst.POWER_LIST[] pwrList = new AC_ManagedDspTypes.DspConst.POWER_LIST[4];
                AC_ManagedDspTypes.DspConst.MEAS_CONFIGURATION measurementConfiguration = new AC_ManagedDspTypes.DspConst.MEAS_CONFIGURATION();
                AC_ManagedDspTypes.DspConst.DATA_POINT_ATTRIBUTES dataPointAttributes = new AC_ManagedDspTypes.DspConst.DATA_POINT_ATTRIBUTES();
                PowerSweepPortPower portPower;
                foreach (IPowerSweepPortPower IPortPower in ChannelComponents.PowerSweepPortPowerCollection)
                {
                    portPower = (PowerSweepPortPower)IPortPower;
                    pwrList[seekID++] = GetPowerList(portPower.PortNum);
                }
                try
                {
                    if (DspChannel.Config is Mobius_USB_Interface_Krakatoa.DspConfig)
                    {
                        InternalSourceStatus internalSourceStatus = InternalSourceStatus.InternalSourceNotSet;
                        MultipleSourceEquationData multipleSourceEquationData = new MultipleSourceEquationData();
                        handleSendMeasurementConfigurationAction(ref measurementConfiguration, ref SendStart);
                        handleSendDataPointAttributeAction(ref dataPointAttributes, ref SendStart);
                        Mobius_USB_Interface_Krakatoa.DspConfig config = (Mobius_USB_Interface_Krakatoa.DspConfig)DspChannel.Config;
                        bool[] LinearCalon = new bool[2] {
                            measurementConfiguration.En_Linear_Cal[0] == 0 ? false : true,
                            measurementConfiguration.En_Linear_Cal[1] == 0 ? false : true };

                        if (measurementConfiguration.Application == 1)
                        {
                            getInternalSourceStatus(ref internalSourceStatus);
                            multipleSourceEquationData = getMultipleSourceEquationData();
                        }
                        else if (measurementConfiguration.Application == 0)
                        {
                            internalSourceStatus = InternalSourceStatus.InternalSourceNotSet;
                        }
                        // seekID now equals the number of ports filled above and is passed as the
                        // list count.
                        if ((uint)Mobius_USB_Interface.SweepType.PowerSweep == measurementConfiguration.SweepType) config.PowerList(pwrList, seekID, measurementConfiguration, dataPointAttributes, true, LinearCalon, this.Diagnostics.TroubleShooting.TSFixedGainMode, this.Diagnostics.TroubleShooting.TSDACValue, internalSourceStatus, multipleSourceEquationData);
                    }
                    else if (DspChannel.Config is Mobius_USB_Interface_Vesuvius.DspConfig)
                    {
                        throw new System.Exception("No support for PowerList() in Vesuvius!!)");
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex.Message + ": handleSendPowerListAction()");
                }
                MtELWrapper.WriteInfoToEventLog("Send PowerList for ");

                localAction.SetOff(ActionBitField.Flag.SendPowerList);
            }
            catch (Exception ex_)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetPowerList", ex_);
                throw ex_;
            }
            finally
            {
                // A pending power index is sent in the finally block whether or not the power list
                // step threw, and each port's NeedToSendPowerIndex is cleared after its send.
                try
                {
                    if (localAction.AnyOn(ActionBitField.Flag.SendPowerIndex) == true)
                    {
                        PowerSweepPortPower portPower;
                        foreach (IPowerSweepPortPower IPortPower in ChannelComponents.PowerSweepPortPowerCollection)
                        {
                            portPower = (PowerSweepPortPower)IPortPower;
                            if (portPower.NeedToSendPowerIndex == true)
                            {
                                AC_ManagedDspTypes.DspConst.POWER_INDEX powerIndex = GetPowerIndex(portPower.PortNum);
                                DspChannel.Config.PowerIndex(powerIndex, ActionHelper.GetDSPPort(portPower.PortNum));
                                MtELWrapper.WriteInfoToEventLog("Send PowerIndexList for " + portPower.PortNum.ToString());
                                portPower.NeedToSendPowerIndex = false;
                            }
                        }
                        localAction.SetOff(ActionBitField.Flag.SendPowerIndex);
                    }
                    SendStart = true;
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in GetPowerIndex : " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Fills dataPointAttributes for the DSP and, on NIVNAModel.Krakatoa configurations, passes
        /// it by reference to DataPointAttributeInfo. Point counts are list lengths minus one,
        /// matching the -1 terminator the generators in this class write after the last point. For
        /// example, a 202-entry display list gives FreqSweepPoints 201. CW mode takes the CW point
        /// count instead. A power sweep sets both frequency counts to 1 and CW_Mode to 1.
        /// Exceptions propagate to the caller.
        /// </summary>
        private void handleSendDataPointAttributeAction(ref DATA_POINT_ATTRIBUTES dataPointAttributes, ref bool SendStart)
        {
            try
            {
                AC_ManagedDspTypes.DspConst.FREQ_LIST frequencyListDisplay = GetFrequencyListDisplay();
                AC_ManagedDspTypes.DspConst.MEAS_CONFIG measurementConfig = GetMeasConfig();
                AC_ManagedDspTypes.DspConst.GEN_CHANNEL_CONFIG genChannelConfig = GetGenChannelConfig();
                RFCalibrator rfCal = (RFCalibrator)ChannelComponents.TrCalibrator;
                IPowerSweepPortPower portPowers1 = ChannelComponents.PowerSweepPortPowerCollection[PortNumberEnum.PORT1];
                IPowerSweepPortPower portPowers2 = ChannelComponents.PowerSweepPortPowerCollection[PortNumberEnum.PORT2];

                dataPointAttributes.SinglePwr_Mode = new byte[2];

                ICwMode cwMode = ChannelComponents.CwMode;
                dataPointAttributes.CW_Mode = (byte)((cwMode.IsCwOn == true) ? 1 : 0);

                dataPointAttributes.SinglePwr_Mode[0] = (byte)((portPowers1.IsSinglePowerOn == true) ? 1 : 0);
                dataPointAttributes.SinglePwr_Mode[1] = (byte)((portPowers2.IsSinglePowerOn == true) ? 1 : 0);

                if (dataPointAttributes.CW_Mode == 1)
                    dataPointAttributes.FreqSweepPoints = (uint)ChannelComponents.LinearFrequencySweep.CwMode.NumPoints;
                else
                    dataPointAttributes.FreqSweepPoints = (uint)(frequencyListDisplay.Freq.Length - 1);

                // FreqTotalPoints counts ChannelComponents.FrequencyList rather than the display
                // list. With a 401-point calibration, the calibrated generators leave that list at
                // 402 entries, so this is 401 even when the display has 101 points.
                dataPointAttributes.FreqTotalPoints = (uint)(ChannelComponents.FrequencyList.Count - 1);

                if (SweepType == AC_ManagedDspTypes.DspConst.SWEEP_TYPE.Power_Sweep)
                {
                    dataPointAttributes.FreqSweepPoints = 1;
                    dataPointAttributes.FreqTotalPoints = 1;
                    dataPointAttributes.CW_Mode = 1;
                }

                // The sweep count comes from port 1's power list, and the total from the current
                // port's list.
                dataPointAttributes.PwrSweepPoints = (uint)(portPowers1.PowerList.Count - 1);
                dataPointAttributes.PwrTotalPoints = (uint)(ChannelComponents.PowerSweepPortPowerCollection.CurrentPort.PowerList.Count - 1);
                if (DspChannel.Config is Mobius_USB_Interface_Krakatoa.DspConfig)
                {
                    Mobius_USB_Interface_Krakatoa.DspConfig config = (Mobius_USB_Interface_Krakatoa.DspConfig)DspChannel.Config;
                    config.DataPointAttributeInfo(SweepType, ref dataPointAttributes);
                }
                SendStart = true;
                localAction.SetOff(ActionBitField.Flag.SendDataPointAttributes);
            }
            catch (System.Exception )
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the full MEAS_CONFIGURATION from the measurement settings, the general channel
        /// settings, the display frequency list and both ports' power settings. On
        /// NIVNAModel.Krakatoa configurations it then passes the structure by reference to
        /// MeasurementConfigurationInfo. The caller keeps the filled structure, which is why the
        /// flatness, linear cal and power list senders call this first. SendMeasurementConfig is
        /// cleared, and sendStart is set unless HoldFunction is Hold_OFF. Exceptions propagate.
        /// </summary>
        private void handleSendMeasurementConfigurationAction(ref AC_ManagedDspTypes.DspConst.MEAS_CONFIGURATION measurementConfiguration, ref bool SendStart)
        {
            try
            {
                AC_ManagedDspTypes.DspConst.FREQ_LIST frequencyListDisplay = GetFrequencyListDisplay();
                AC_ManagedDspTypes.DspConst.MEAS_CONFIG measurementConfig = GetMeasConfig();
                AC_ManagedDspTypes.DspConst.GEN_CHANNEL_CONFIG genChannelConfig = GetGenChannelConfig();

                IPowerSweepPortPower portPowers1 = ChannelComponents.PowerSweepPortPowerCollection[PortNumberEnum.PORT1];
                IPowerSweepPortPower portPowers2 = ChannelComponents.PowerSweepPortPowerCollection[PortNumberEnum.PORT2];

                ICwMode cwMode = ChannelComponents.CwMode;
                Mobius_USB_Interface.InternalSourceStatus internalSourceStatus = InternalSourceStatus.InternalSourceNotSet;
                int numPointsToBeCollected = 0;

                IFBWEnum ifbwEnum_ = IFBWEnum.IFBW_1KHz;
                measurementConfiguration.Start_Src_Power = new float[2];
                measurementConfiguration.Stop_Src_Power = new float[2];
                measurementConfiguration.SinglePwr_Mode = new uint[2];
                measurementConfiguration.Single_Src_Power = new float[2];

                // Application is 1 only when the active channel's current application uses the
                // VNA_Multiple_Src configuration, whichever channel this action serves.
                measurementConfiguration.Application = (uint)((AppConfigType.VNA_Multiple_Src == SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.AppConfigType) ? 1 : 0);

                // These defaults, 1 forward and 2 reverse, stay for the single-source case and for
                // any status the switch below does not list.
                measurementConfiguration.MulipleSrcType_fwd = (int)1;
                measurementConfiguration.MulipleSrcType_rev = (int)2;
                // Example: with both RFLoCable and RF2Amp on auto, getInternalSourceStatus returns
                // Internal_RF1_AMP, which maps to forward 1 and reverse 2, the same as the
                // defaults.
                if (measurementConfiguration.Application == 1)
                {//External
                    getInternalSourceStatus(ref internalSourceStatus);
                    switch (internalSourceStatus)
                    {
                        case Mobius_USB_Interface.InternalSourceStatus.Internal_RF_LO_6G:
                            measurementConfiguration.MulipleSrcType_fwd = 0;
                            measurementConfiguration.MulipleSrcType_rev = 0;
                            break;
                        case Mobius_USB_Interface.InternalSourceStatus.Internal_RF1_3G:
                            measurementConfiguration.MulipleSrcType_fwd = 1;
                            measurementConfiguration.MulipleSrcType_rev = 1;
                            break;
                        case Mobius_USB_Interface.InternalSourceStatus.Internal_RF2_3G:
                            measurementConfiguration.MulipleSrcType_fwd = 2;
                            measurementConfiguration.MulipleSrcType_rev = 2;
                            break;
                        case Mobius_USB_Interface.InternalSourceStatus.Internal_RF_LO_3G:
                            measurementConfiguration.MulipleSrcType_fwd = 3;
                            measurementConfiguration.MulipleSrcType_rev = 3;
                            break;
                        case Mobius_USB_Interface.InternalSourceStatus.Internal_RF1_AMP:
                            measurementConfiguration.MulipleSrcType_fwd = 1;
                            measurementConfiguration.MulipleSrcType_rev = 2;
                            break;
                        case Mobius_USB_Interface.InternalSourceStatus.Internal_RF1_AMP_RF_LO_6G:
                            measurementConfiguration.MulipleSrcType_fwd = 1;
                            measurementConfiguration.MulipleSrcType_rev = 3;
                            break;
                        case Mobius_USB_Interface.InternalSourceStatus.Internal_RF2_AMP:
                            measurementConfiguration.MulipleSrcType_fwd = 0;
                            measurementConfiguration.MulipleSrcType_rev = 2;
                            break;
                        case Mobius_USB_Interface.InternalSourceStatus.Internal_RF2_AMP_RF_LO_6G:
                            measurementConfiguration.MulipleSrcType_fwd = 3;
                            measurementConfiguration.MulipleSrcType_rev = 2;
                            break;
                        case Mobius_USB_Interface.InternalSourceStatus.Internal_2_Src_RF_LO_3_6G:
                            measurementConfiguration.MulipleSrcType_fwd = 1;
                            measurementConfiguration.MulipleSrcType_rev = 0;
                            break;
                    }
                }

                // The points to collect come from the display list for frequency and segmented
                // sweeps, or from the CW point count when CW is on in a frequency sweep. A power
                // sweep uses port 1's power list. Unknown sweep types are treated as a frequency
                // sweep.
                switch (measurementConfig.SweepType)
                {
                    case AC_ManagedDspTypes.DspConst.SWEEP_TYPE.Freq_Sweep:
                        measurementConfiguration.SweepType = (uint)Mobius_USB_Interface.SweepType.FreqSweep;
                        numPointsToBeCollected = frequencyListDisplay.Freq.Length - 1;
                        if (cwMode.IsCwOn == true)
                            numPointsToBeCollected = ChannelComponents.LinearFrequencySweep.CwMode.NumPoints;
                        break;
                    case AC_ManagedDspTypes.DspConst.SWEEP_TYPE.Power_Sweep:
                        measurementConfiguration.SweepType = (uint)Mobius_USB_Interface.SweepType.PowerSweep;
                        numPointsToBeCollected = portPowers1.PowerList.Count - 1;
                        break;
                    case AC_ManagedDspTypes.DspConst.SWEEP_TYPE.SEG_Freq_Sweep:
                    case AC_ManagedDspTypes.DspConst.SWEEP_TYPE.SEG_IDX_Sweep:
                        measurementConfiguration.SweepType = (uint)Mobius_USB_Interface.SweepType.SegSweep;
                        numPointsToBeCollected = frequencyListDisplay.Freq.Length - 1;
                        break;
                    default:
                        measurementConfiguration.SweepType = (uint)Mobius_USB_Interface.SweepType.FreqSweep;
                        numPointsToBeCollected = frequencyListDisplay.Freq.Length - 1;
                        break;
                }
                // Number_Points is the display list length minus one for every sweep type, power
                // sweeps included.
                measurementConfiguration.Number_Points = (uint)(frequencyListDisplay.Freq.Length - 1);

                HelperFunctions.GetClosestIFBW(measurementConfig.IFBWVal, ref ifbwEnum_);
                // PointsToCollect is derived from the IFBW nearest to the configured value, the
                // averaging count and the point count, and is then capped at 50.
                measurementConfiguration.PointsToCollect = (uint)ActionHelper.CalcPointsToCollectKrakatoa(ifbwEnum_, (int)measurementConfig.Average, numPointsToBeCollected);
                if (measurementConfiguration.PointsToCollect > 50)
                    measurementConfiguration.PointsToCollect = 50;

                measurementConfiguration.CW_Mode = (uint)((cwMode.IsCwOn == true) ? 1 : 0);
                measurementConfiguration.CW_Freq = cwMode.CwFrequency;

                if(measurementConfiguration.SweepType ==(uint)Mobius_USB_Interface.SweepType.PowerSweep)
                {
                    measurementConfiguration.CW_Freq = ChannelComponents.LinearPowerSweep.FrequencyUsed;
                }

                measurementConfiguration.Start_Freq = frequencyListDisplay.Freq[0];
                // Stop_Freq reads entry Number_Points - 1, which is Freq[200] for a 202-entry
                // list. A list with fewer than two entries makes that index invalid, and the read
                // throws.
                measurementConfiguration.Stop_Freq = frequencyListDisplay.Freq[measurementConfiguration.Number_Points - 1];
                measurementConfiguration.SinglePwr_Mode[0] = (uint)((portPowers1.IsSinglePowerOn == true) ? 1 : 0);
                measurementConfiguration.SinglePwr_Mode[1] = (uint)((portPowers2.IsSinglePowerOn == true) ? 1 : 0);

                measurementConfiguration.Start_Src_Power[0] = portPowers1.PowerList[0];
                measurementConfiguration.Start_Src_Power[1] = portPowers2.PowerList[0];
                measurementConfiguration.Stop_Src_Power[0] = portPowers1.PowerList[portPowers1.PowerList.Count - 1];
                measurementConfiguration.Stop_Src_Power[1] = portPowers2.PowerList[portPowers2.PowerList.Count - 1];

                // In a power sweep with single power on, each port's single source power is the
                // port's SinglePowerValue. Otherwise it is the per-port power from the measurement
                // config.
                if (((measurementConfiguration.SweepType == (uint)Mobius_USB_Interface.SweepType.PowerSweep) && (measurementConfiguration.SinglePwr_Mode[0] == 1)))
                    measurementConfiguration.Single_Src_Power[0] = portPowers1.SinglePowerValue;
                else
                    measurementConfiguration.Single_Src_Power[0] = measurementConfig.power[0];

                if (((measurementConfiguration.SweepType == (uint)Mobius_USB_Interface.SweepType.PowerSweep) && (measurementConfiguration.SinglePwr_Mode[1] == 1)))
                    measurementConfiguration.Single_Src_Power[1] = portPowers2.SinglePowerValue;
                else
                    measurementConfiguration.Single_Src_Power[1] = measurementConfig.power[1];

                measurementConfiguration.Number_Avg = measurementConfig.Average;
                measurementConfiguration.IFBW = ((uint)measurementConfig.IFBWVal);
                // Single_Sweep is 1 only for HoldPerPoint on this action's channel; every other
                // hold function gives 0.
                measurementConfiguration.Single_Sweep = (uint)((SysCtrl.ChannelCollection[ChannelNumber].Hold.Function == HoldFunctionEnum.HoldPerPoint) ? 1 : 0);

                // Any direction not listed falls back to FWD.
                switch (measurementConfig.Measure_Direction)
                {
                    case DspConst.MEASUREMENT_DIRECTION.BIDIR:
                        measurementConfiguration.Measuremt_Direction = (uint)Mobius_USB_Interface.MeasuremtDirection.BIDIR;
                        break;
                    case DspConst.MEASUREMENT_DIRECTION.FWD:
                        measurementConfiguration.Measuremt_Direction = (uint)Mobius_USB_Interface.MeasuremtDirection.FWD;
                        break;
                    case DspConst.MEASUREMENT_DIRECTION.REV:
                        measurementConfiguration.Measuremt_Direction = (uint)Mobius_USB_Interface.MeasuremtDirection.REV;
                        break;
                    default:
                        measurementConfiguration.Measuremt_Direction = (uint)Mobius_USB_Interface.MeasuremtDirection.FWD;
                        break;
                }
                measurementConfiguration.Total_Number_Points = measurementConfiguration.Number_Points;

                // Converts seconds to microseconds and truncates toward zero: a delay of 0.0015 s
                // gives 1500, and 2.5e-6 s gives 2.
                measurementConfiguration.Delay_Per_Point_usec = (int)(genChannelConfig.SweepDelay * 1000000);

                measurementConfiguration.Delay_Per_Point_En = (short)((genChannelConfig.EnableDelayPerPoint == true) ? 1 : 0);

                // GetPortNumber converts the port enums to 0-based indexes.
                GetPortNumber(ChannelComponents.LinearFrequencySweep.PortPowerCollection.CurrentPortNum, out measurementConfiguration.CurrentPowerCalFrequencySweepPortNumber);
                GetPortNumber(ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection.CurrentPortNum, out measurementConfiguration.CurrentPowerCalPowerSweepPortNumber);
                measurementConfiguration.En_Flatness_Cal = new int[2];
                measurementConfiguration.En_Linear_Cal = new int[2];
                measurementConfiguration.En_Flatness_Cal[0] = (ChannelComponents.LinearFrequencySweep.PortPowerCollection[PortNumberEnum.PORT1].IsFlatnessCal) ? 1 : 0;
                measurementConfiguration.En_Flatness_Cal[1] = (ChannelComponents.LinearFrequencySweep.PortPowerCollection[PortNumberEnum.PORT2].IsFlatnessCal) ? 1 : 0;
                measurementConfiguration.En_Linear_Cal[0] = (ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[PortNumberEnum.PORT1].IsLinearCalOn) ? 1 : 0;
                measurementConfiguration.En_Linear_Cal[1] = (ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[PortNumberEnum.PORT2].IsLinearCalOn) ? 1 : 0;
                // The four power calibration values are read from the active channel's power sweep
                // port, selected by the current frequency-sweep port number.
                measurementConfiguration.TargetStartPower = SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[ChannelComponents.LinearFrequencySweep.PortPowerCollection.CurrentPortNum].LinearPowerCal.TargetStartPower;
                measurementConfiguration.TargetStopPower = SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[ChannelComponents.LinearFrequencySweep.PortPowerCollection.CurrentPortNum].LinearPowerCal.TargetStopPower;
                measurementConfiguration.SourceStartPower = SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[ChannelComponents.LinearFrequencySweep.PortPowerCollection.CurrentPortNum].LinearPowerCal.SourceStartPower;
                measurementConfiguration.SourceStopPower = SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[ChannelComponents.LinearFrequencySweep.PortPowerCollection.CurrentPortNum].LinearPowerCal.SourceStopPower;

                if (DspChannel.Config is Mobius_USB_Interface_Krakatoa.DspConfig)
                {
                    Mobius_USB_Interface_Krakatoa.DspConfig config = (Mobius_USB_Interface_Krakatoa.DspConfig)DspChannel.Config;
                    config.MeasurementConfigurationInfo(ref measurementConfiguration);
                }
                if (HoldFunction != HOLD_FUNCTION.Hold_OFF)
                {
                    SendStart = true;
                }
                localAction.SetOff(ActionBitField.Flag.SendMeasurementConfig);
            }
            catch (System.Exception )
            {
                throw;
            }
        }

        /// <summary>
        /// Maps PORT1 to 0 and PORT2 to 1; any other port value gives 0.
        /// </summary>
        private void GetPortNumber(ObneTec.MTEnum.PortNumberEnum portNumEnum, out int portNumber)
        {
            portNumber = 0;
            switch (portNumEnum)
            {
                case PortNumberEnum.PORT1:
                    portNumber = 0;
                    break;
                case PortNumberEnum.PORT2:
                    portNumber = 1;
                    break;
            }
        }

        /// <summary>
        /// Allocates an array the same length as the list and copies each value in order, so a
        /// trailing -1 terminator in the list is carried over.
        /// </summary>
        private void convertFrequencyListtoFREQLIST(List<double> frequencyList, out FREQ_LIST freqList)
        {
            int i = 0;
            freqList.Freq = new double[frequencyList.Count];
            if (frequencyList != null)
                foreach (double f in frequencyList)
                {
                    double freq = (double)f;
                    freqList.Freq[i++] = freq;
                }
        }

        /// <summary>
        /// Derives the internal source status from channel 0's RFLoCable and RF2Amp controls,
        /// whichever channel this action serves, and every combination assigns a value. Both on
        /// auto gives Internal_RF1_AMP. Only RF2Amp on auto gives Internal_RF1_AMP_RF_LO_6G if
        /// RFLoCable is active, else Internal_RF2_AMP. Only RFLoCable on auto gives
        /// Internal_RF2_AMP_RF_LO_6G if RF2Amp is active, else Internal_2_Src_RF_LO_3_6G.
        /// </summary>
        private void getInternalSourceStatus(ref InternalSourceStatus internalSourceStatus)
        {
            bool rfLO3G_Auto = false;
            bool rf1Amp_Auto = false;
            bool RLO = false;
            bool R1Amp = false;

            rfLO3G_Auto = SysCtrl.ChannelCollection[0].InternalSrcControl[IntSrcEnum.RFLoCable].IsAuto;
            rf1Amp_Auto = SysCtrl.ChannelCollection[0].InternalSrcControl[IntSrcEnum.RF2Amp].IsAuto;
            RLO = SysCtrl.ChannelCollection[0].InternalSrcControl[IntSrcEnum.RFLoCable].IsActive;
            R1Amp = SysCtrl.ChannelCollection[0].InternalSrcControl[IntSrcEnum.RF2Amp].IsActive;


            if (rfLO3G_Auto && rf1Amp_Auto)
            {
                internalSourceStatus = InternalSourceStatus.Internal_RF1_AMP;
                return;
            }
            if ((rfLO3G_Auto == false) && (rf1Amp_Auto == true))
            {
                if (RLO)
                {
                    internalSourceStatus = InternalSourceStatus.Internal_RF1_AMP_RF_LO_6G;
                    return;
                }
                else
                {
                    internalSourceStatus = InternalSourceStatus.Internal_RF2_AMP;
                    return;
                }
            }
            if ((rfLO3G_Auto == true) && (rf1Amp_Auto == false))
            {
                if (R1Amp)
                {
                    internalSourceStatus = InternalSourceStatus.Internal_RF2_AMP_RF_LO_6G;
                    return;
                }
                else
                {
                    internalSourceStatus = InternalSourceStatus.Internal_2_Src_RF_LO_3_6G;
                    return;
                }
            }
            // With neither on auto, the active flags decide: both active gives Internal_RF_LO_3G,
            // only RFLoCable gives Internal_RF1_3G, only RF2Amp gives Internal_RF2_3G, and neither
            // gives Internal_RF_LO_6G.
            if ((rfLO3G_Auto == false) && (rf1Amp_Auto == false))
            {
                if (RLO && R1Amp)
                {
                    internalSourceStatus = InternalSourceStatus.Internal_RF_LO_3G;
                    return;
                }
                else if (RLO)
                {
                    internalSourceStatus = InternalSourceStatus.Internal_RF1_3G;
                    return;
                }
                else if (R1Amp)
                {
                    internalSourceStatus = InternalSourceStatus.Internal_RF2_3G;
                    return;
                }
                else
                    internalSourceStatus = InternalSourceStatus.Internal_RF_LO_6G;
            }
        }

        /// <summary>
        /// Copies multiplier, divisor and offset for both power-reference sources and for the
        /// receiver from entry 0 of the active channel's multiple source control. The receiver
        /// values come from its RFA_Source equation. With no control, the returned structure keeps
        /// its default field values.
        /// </summary>
        private MultipleSourceEquationData getMultipleSourceEquationData()
        {
            MultipleSourceEquationData equationData = new MultipleSourceEquationData();

            IMultipleSourceControl multipleSourceControl = SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.MultipleSource;
            if (null != multipleSourceControl)
            {

                equationData.fSrc1Multiplier = (float)multipleSourceControl[0].MSEquations[MSEqnSrc.PowerReference][SrcEnum.RFA_Source].Multiplier;
                equationData.fSrc2Multiplier = (float)multipleSourceControl[0].MSEquations[MSEqnSrc.PowerReference][SrcEnum.RFB_Source].Multiplier;
                equationData.fReceiverMultiplier = (float)multipleSourceControl[0].MSEquations[MSEqnSrc.Receiver][SrcEnum.RFA_Source].Multiplier;

                equationData.fSrc1Divisor = multipleSourceControl[0].MSEquations[MSEqnSrc.PowerReference][SrcEnum.RFA_Source].Divisor;
                equationData.fSrc2Divisor = multipleSourceControl[0].MSEquations[MSEqnSrc.PowerReference][SrcEnum.RFB_Source].Divisor;
                equationData.fReceiverDivisor = multipleSourceControl[0].MSEquations[MSEqnSrc.Receiver][SrcEnum.RFA_Source].Divisor;

                equationData.fSrc1Offset = multipleSourceControl[0].MSEquations[MSEqnSrc.PowerReference][SrcEnum.RFA_Source].Offset;
                equationData.fSrc2Offset = multipleSourceControl[0].MSEquations[MSEqnSrc.PowerReference][SrcEnum.RFB_Source].Offset;
                equationData.fReceiverOffset = multipleSourceControl[0].MSEquations[MSEqnSrc.Receiver][SrcEnum.RFA_Source].Offset;
            }

            return equationData;
        }

        /// <summary>
        /// Sends the channel's frequency list, only for NIVNAModel.Vesuvius and
        /// NIVNAModel.Krakatoa. A Krakatoa configuration receives the full list with a freshly
        /// built measurement configuration, data point attributes, flatness flags, source data and,
        /// for a segmented sweep, the segment configuration. A Vesuvius configuration receives only
        /// the display list. After a send failure the bit is still cleared, a pending frequency
        /// index is sent and sendStart is set. Other models leave SendFreqList as it was.
        /// </summary>
        private void handleSendFreqListAction(ref bool SendStart)
        {
                if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius || SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
                {
                    try
                    {
                        AC_ManagedDspTypes.DspConst.FREQ_LIST frequencyListDisplay = GetFrequencyListDisplay();
                        List<double> frequencyList = ChannelComponents.FrequencyList;
                        MEAS_CONFIGURATION measurementConfiguration = new MEAS_CONFIGURATION();
                        DATA_POINT_ATTRIBUTES dataPointAttributes = new DATA_POINT_ATTRIBUTES();
                        try
                        {
                            if (DspChannel.Config is Mobius_USB_Interface_Krakatoa.DspConfig)
                            {
                                FREQ_LIST freqList = new FREQ_LIST();
                                InternalSourceStatus internalSourceStatus = InternalSourceStatus.InternalSourceNotSet;
                                MultipleSourceEquationData multipleSourceEquationData = new MultipleSourceEquationData();

                                convertFrequencyListtoFREQLIST(frequencyList, out freqList);
                                handleSendMeasurementConfigurationAction(ref measurementConfiguration, ref SendStart);
                                handleSendDataPointAttributeAction(ref dataPointAttributes, ref SendStart);
                                Mobius_USB_Interface_Krakatoa.DspConfig config = (Mobius_USB_Interface_Krakatoa.DspConfig)DspChannel.Config;
                                bool[] FlatnessCalOn = new bool[2] {
                                    measurementConfiguration.En_Flatness_Cal[0] == 0 ? false : true,
                                    measurementConfiguration.En_Flatness_Cal[1] == 0 ? false : true };

                                if (measurementConfiguration.Application == 1)
                                {
                                    getInternalSourceStatus(ref internalSourceStatus);
                                    multipleSourceEquationData = getMultipleSourceEquationData();
                                }
                                else if (measurementConfiguration.Application == 0)
                                {
                                    internalSourceStatus = InternalSourceStatus.InternalSourceNotSet;
                                }
                                // The segment configuration is stored on config before
                                // FrequencyList is called.
                                if (((uint)Mobius_USB_Interface.SweepType.SegSweep) == measurementConfiguration.SweepType)
                                {
                                    config.SegmentedSweepConfiguration = GetSegmentSweepConfig();
                                }
                                config.FrequencyList(freqList, measurementConfiguration, dataPointAttributes, true, FlatnessCalOn, this.Diagnostics.TroubleShooting.TSFixedGainMode, this.Diagnostics.TroubleShooting.TSDACValue, internalSourceStatus, multipleSourceEquationData);
                            }
                            else if (DspChannel.Config is Mobius_USB_Interface_Vesuvius.DspConfig)
                            {
                                DspChannel.Config.FrequencyList(frequencyListDisplay);
                            }
                        }

                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": handlesendfreqlistaction()");
                        }

                        localAction.SetOff(ActionBitField.Flag.SendFreqList);
                        MtELWrapper.WriteInfoToEventLog("Send Freqlist");

                        if (localAction.AnyOn(ActionBitField.Flag.SendFreqIndex))
                        {
                            AC_ManagedDspTypes.DspConst.FREQ_INDEX freqIndex = GetFrequencyIndex();
                            DspChannel.Config.FrequencyIndex(freqIndex);
                            localAction.SetOff(ActionBitField.Flag.SendFreqIndex);
                            MtELWrapper.WriteInfoToEventLog("SendFreqIndex to DSP");
                        }
                        SendStart = true;
                    }
                    catch (Exception ex)
                    {
                        MtELWrapper.WriteErrorToEventLog("Error in GetFrequencyIndex : " + ex.Message);
                    }
                }
        }

        /// <summary>
        /// Multiplies the sweep count by the averaging factor when sweep-type averaging is on, so 2
        /// sweeps at factor 4 give 8. With IFBW-type averaging, or with averaging off, the count is
        /// unchanged.
        /// </summary>
        private int AssignedSweepCountNeededPerCh(uint sweepNeeded)
        {
            int Sweepreturn = (int)sweepNeeded;

            IAveraging averaging = (IAveraging)ChannelComponents.AveragingControl;

            if (averaging.AveragingIsOn == true &&
                averaging.Type == ObneTec.MTEnum.AveragingTypeEnum.Sweep)
            {
                Sweepreturn *= (int)averaging.AveragingFactor;
            }

            return Sweepreturn;
        }

        /// <summary>
        /// Sends the measurement translation table. Without the external ports test set, it
        /// compares table positions 0, 1, 16 and 17 with the cached MeasParamSwp and
        /// ExtAnalogInParamSwp values and updates the caches. Any difference, or the test set being
        /// on, turns on ResetAvgCount. The sweep count needed is the sum of both Sweep_Count and
        /// both Sweep_Count_p3p4_mp entries, scaled by sweep averaging. On the two supported models
        /// the measurement configuration is then sent again, with a direction derived from the
        /// traces.
        /// </summary>
        private void handleSendMeasTranslationTableConfigAction(ref bool SendStart)
        {
            try
            {
                int totalTableEntries = 16;
                AC_ManagedDspTypes.DspConst.MEAS_TRANSLATION_TABLE measTranslationTable = GetMeasTranslationTableConfig();
                bool numberOfAverageSweepsRequiredChanged = false;
                uint numberOfSweepRequired = 0;
                if (ISysConfig.IsExternalPortsTestSetOn == false)
                {
                    for (int index = 0; index < 2; index++)
                    {
                        // For index 0 and 1 this compares positions 0 and 16; the + 1 comparisons
                        // below use positions 1 and 17.
                        if (MeasParamSwp1[index] != measTranslationTable.Meas_trans_tbl[index * totalTableEntries])
                        {
                            if (false == numberOfAverageSweepsRequiredChanged)
                            {
                                numberOfAverageSweepsRequiredChanged = true;
                            }
                            MeasParamSwp1[index] = measTranslationTable.Meas_trans_tbl[index * totalTableEntries];
                        }
                        if (ExtAnalogInParamSwp1[index] != measTranslationTable.Ext_Analog_In[index * totalTableEntries])
                        {
                            if (false == numberOfAverageSweepsRequiredChanged)
                            {
                                numberOfAverageSweepsRequiredChanged = true;
                            }
                            ExtAnalogInParamSwp1[index] = measTranslationTable.Ext_Analog_In[index * totalTableEntries];
                        }
                        if (MeasParamSwp2[index] != measTranslationTable.Meas_trans_tbl[index * totalTableEntries + 1])
                        {
                            if (false == numberOfAverageSweepsRequiredChanged)
                            {
                                numberOfAverageSweepsRequiredChanged = true;
                            }
                            MeasParamSwp2[index] = measTranslationTable.Meas_trans_tbl[index * totalTableEntries + 1];
                        }
                        if (ExtAnalogInParamSwp2[index] != measTranslationTable.Ext_Analog_In[index * totalTableEntries + 1])
                        {
                            if (false == numberOfAverageSweepsRequiredChanged)
                            {
                                numberOfAverageSweepsRequiredChanged = true;
                            }
                            ExtAnalogInParamSwp2[index] = measTranslationTable.Ext_Analog_In[index * totalTableEntries + 1];
                        }
                    }
                }
                else
                {
                    // numberOfAverageSweepsRequiredChanged should be 'true'.
                    if (false == numberOfAverageSweepsRequiredChanged)
                    {
                        numberOfAverageSweepsRequiredChanged = true;
                    }
                }

                for (int index = 0; index < 2; index++)
                {
                    // Example: Sweep_Count {1, 1} and Sweep_Count_p3p4_mp {0, 0} give 2, and with
                    // sweep averaging at factor 4 the stored value becomes 8.
                    numberOfSweepRequired += measTranslationTable.Sweep_Count[index];
                    numberOfSweepRequired += measTranslationTable.Sweep_Count_p3p4_mp[index];
                }

                if (numberOfAverageSweepsRequiredChanged == true)
                {
                    localAction.SetOn(ActionBitField.Flag.ResetAvgCount);
                }

                ChannelComponents.PostProcessingParam.ChSweepCountNeeded = (int)numberOfSweepRequired;
                // This second assignment is the value that stays.
                ChannelComponents.PostProcessingParam.ChSweepCountNeeded = AssignedSweepCountNeededPerCh(numberOfSweepRequired);
                DspChannel.Config.ChannelMeasureTranslation(measTranslationTable);
                localAction.SetOff(ActionBitField.Flag.SendMeasTranslationConfig);
                MtELWrapper.WriteInfoToEventLog("Send MeasTranslationConfig");
                SendStart = true;

                if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius || SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
                {
                    AC_ManagedDspTypes.DspConst.MEAS_CONFIG measConfig = GetMeasConfig();
                    measConfig.Measure_Direction = (AC_ManagedDspTypes.DspConst.MEASUREMENT_DIRECTION)ActionHelper.GetMeasurementDirection(ChannelComponents.TraceCollection);
                    DspChannel.Config.ChannelMeasurement(measConfig);
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in sending measurementTranslation config.ex", ex);
            }
        }

        /// <summary>
        /// Builds one power slope list per power-sweep port into a four-slot array. On
        /// NIVNAModel.Krakatoa configurations it sends them all with the measurement configuration
        /// and data point attributes, without checking the sweep type. The exception from a
        /// NIVNAModel.Vesuvius configuration is only logged. Failures while building the lists are
        /// logged and rethrown.
        /// </summary>
        private void handleSendPowerSlopeListActionWorker(ref bool SendStart)
        {
            int seekID = 0;
            try
            {
                AC_ManagedDspTypes.DspConst.POWER_LIST[] pwrList = new AC_ManagedDspTypes.DspConst.POWER_LIST[4];
                AC_ManagedDspTypes.DspConst.MEAS_CONFIGURATION measurementConfiguration = new AC_ManagedDspTypes.DspConst.MEAS_CONFIGURATION();
                AC_ManagedDspTypes.DspConst.DATA_POINT_ATTRIBUTES dataPointAttributes = new AC_ManagedDspTypes.DspConst.DATA_POINT_ATTRIBUTES();
                PowerSweepPortPower portPower;
                foreach (IPowerSweepPortPower IPortPower in ChannelComponents.PowerSweepPortPowerCollection)
                {
                    portPower = (PowerSweepPortPower)IPortPower;
                    pwrList[seekID++] = GetPowerSlopeList(portPower.PortNum);
                }
                try
                {
                    if (DspChannel.Config is Mobius_USB_Interface_Krakatoa.DspConfig)
                    {
                        InternalSourceStatus internalSourceStatus = InternalSourceStatus.InternalSourceNotSet;
                        MultipleSourceEquationData multipleSourceEquationData = new MultipleSourceEquationData();
                        handleSendMeasurementConfigurationAction(ref measurementConfiguration, ref SendStart);
                        handleSendDataPointAttributeAction(ref dataPointAttributes, ref SendStart);
                        Mobius_USB_Interface_Krakatoa.DspConfig config = (Mobius_USB_Interface_Krakatoa.DspConfig)DspChannel.Config;
                        bool[] LinearCalon = new bool[2] {
                            measurementConfiguration.En_Linear_Cal[0] == 0 ? false : true,
                            measurementConfiguration.En_Linear_Cal[1] == 0 ? false : true };

                        if (measurementConfiguration.Application == 1)
                        {
                            getInternalSourceStatus(ref internalSourceStatus);
                            multipleSourceEquationData = getMultipleSourceEquationData();
                        }
                        else if (measurementConfiguration.Application == 0)
                        {
                            internalSourceStatus = InternalSourceStatus.InternalSourceNotSet;
                        }

                        config.PowerList(pwrList, seekID, measurementConfiguration, dataPointAttributes, true, LinearCalon, this.Diagnostics.TroubleShooting.TSFixedGainMode, this.Diagnostics.TroubleShooting.TSDACValue, internalSourceStatus, multipleSourceEquationData);
                    }
                    else if (DspChannel.Config is Mobius_USB_Interface_Vesuvius.DspConfig)
                    {
                        throw new System.Exception("No support for PowerList() in Vesuvius!!)");
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex.Message + ": handleSendPowerListAction()");
                }
                MtELWrapper.WriteInfoToEventLog("Send PowerList for ");

                localAction.SetOff(ActionBitField.Flag.SendPowerList);
            }
            catch (Exception ex_)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetPowerList", ex_);
                throw ex_;
            }
        }

        /// <summary>
        /// Recomputes PtsToCollect with the model-specific calculation, caps it at Datapoints, then
        /// sends the general channel configuration. On a model other than the two named,
        /// PtsToCollect keeps its previous value before the cap. A failure leaves the bit on.
        /// </summary>
        private void handleSendGenChannelConfigAction(ref bool SendStart)
        {
            try
            {
                if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius)
                    PtsToCollect = ActionHelper.CalcPointsToCollect(IFBWEnum, Averaging, Datapoints);
                else if (SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
                    PtsToCollect = ActionHelper.CalcPointsToCollectKrakatoa(IFBWEnum, Averaging, Datapoints);

                if (PtsToCollect > Datapoints)
                    PtsToCollect = Datapoints;

                AC_ManagedDspTypes.DspConst.GEN_CHANNEL_CONFIG genChannelConfig = GetGenChannelConfig();
                DspChannel.Config.GenChannelConfig(genChannelConfig);

                localAction.SetOff(ActionBitField.Flag.SendGenChannelConfig);
                MtELWrapper.WriteInfoToEventLog("Send GeneralChannelConfig");
                SendStart = true;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in sending General channel config.ex", ex);
            }
        }

        /// <summary>
        /// Sends the channel measurement configuration only on NIVNAModel.Vesuvius. Other models
        /// send nothing here, and Execute clears the bit after the call.
        /// </summary>
        private void handleSendMeasConfigAction(ref bool SendStart)
        {
            try
            {
                if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius)
                {
                    AC_ManagedDspTypes.DspConst.MEAS_CONFIG measConfig = GetMeasConfig();
                    DspChannel.Config.ChannelMeasurement(measConfig);
                    localAction.SetOff(ActionBitField.Flag.SendMeasConfig);
                    MtELWrapper.WriteInfoToEventLog("Send MeasConfig");
                    SendStart = true;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in sending measurement config.ex", ex);
            }
        }

        /// <summary>
        /// Sends the frequency index. The bit is cleared even when the send throws, so a failed
        /// index is not handed back.
        /// </summary>
        private void handleSendFreqIndexAction(ref bool SendStart)
        {
            try
            {
                AC_ManagedDspTypes.DspConst.FREQ_INDEX freqIndex = GetFrequencyIndex();
                DspChannel.Config.FrequencyIndex(freqIndex);
                localAction.SetOff(ActionBitField.Flag.SendFreqIndex);
                MtELWrapper.WriteInfoToEventLog("SendFreqIndex to DSP");
                SendStart = true;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in sending freq index.", ex);
            }
            localAction.SetOff(ActionBitField.Flag.SendFreqIndex);
        }

        /// <summary>
        /// Uses the channel's reference plane dielectric value when a reference plane exists, and
        /// otherwise the fixed default 1.000649.
        /// </summary>
        private double GetDielectric(Trace trace)
        {
            if (trace.ActionClass.ChannelComponents.ReferencePlane != null)
            {
                return (double)trace.ActionClass.ChannelComponents.ReferencePlane.DielectricVal;
            }

            return 1.000649;
        }

        /// <summary>
        /// Converts a time position to a distance through UnitConversion, using the trace's
        /// dielectric.
        /// </summary>
        private double GetAppropriateDistancePosition(Trace trace, double position)
        {
            return UnitConversion.ConvertTimeToDistanceMKS(position, GetDielectric(trace));
        }

        /// <summary>
        /// Rebuilds range.DistanceList from the time list: every entry except the last becomes a
        /// distance, and -1 takes the place of the last. For a 5-entry time list, count is 3,
        /// entries 0 to 3 are converted and the result has 5 entries. A time list with fewer than
        /// two entries gives a negative capacity, which the List constructor rejects with
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void GenerateDistanceList(Trace trace, TimeDomainRange range)
        {
            const int minusONE = -1;

            int count = range.TimeList.Count - 2;

            List<double> calculatedDistanceList = new List<double>(count);
            for (int i = 0; i <= count; ++i)
            {
                double currentTime = range.TimeList[i];
                double currentDistance = GetAppropriateDistancePosition(trace, currentTime);
                calculatedDistanceList.Add(currentDistance);
            }
            calculatedDistanceList.Add((double)minusONE);

            range.DistanceList = calculatedDistanceList;
        }

        /// <summary>
        /// With the TimeDomain_002 option, each trace that has a time domain rebuilds its time and
        /// distance lists when its range asks for it, then resets that request. Markers and limits
        /// are updated once for each applied time domain. The x-axis change event is raised and the
        /// bit cleared even without the option.
        /// </summary>
        private void handleUpdateTimeListAction()
        {
            // Should not be enabled when unlicensed.
            if (ISysConfig.OptionsAvailable.TimeDomain_002 == true)
            {
                ITrace baseTrace;
                TimeDomainRange range;

                // Handle the time domain update at the channel level
                foreach (ITrace trace in ChannelComponents.TraceCollection)
                {
                    baseTrace = trace;
                    if (baseTrace.TimeDomain != null)
                    {
                        range = (TimeDomainRange)baseTrace.TimeDomain.RangeSetup;
                        if (range.UpdateTimeList == true)
                        {
                            GenerateTimeList(range);
                            GenerateDistanceList((Trace)baseTrace, range);
                            range.UpdateTimeList = false;
                        }

                        if (baseTrace.TimeDomain.IsApply)
                        {
                            UpdateMarkerAndLimits();
                        }
                    }
                }
            }

            ((IIApplicationBase)ISysCtrl.ChannelCollection[ChannelNumber].CurrentApplication).InformListenerXAxisChangeEvent();

            localAction.SetOff(ActionBitField.Flag.UpdateTimeList);
        }

        /// <summary>
        /// Resizes the data buffers. On channel 1 only, it then takes Datapoints and
        /// DisplayDatapoints back from the post-processing parameters and resizes the
        /// troubleshooting DAC list. If ConfigDataBuffers throws, the bit stays on; if a later step
        /// throws, the bit is already off.
        /// </summary>
        private void handleReconfigureDataBufferAction()
        {
            try
            {
                ConfigDataBuffers(DspChannel);
                localAction.SetOff(ActionBitField.Flag.ReconfigureDataBuffer);

                if (ChannelNumber == ChannelEnum.Channel1)
                {
                    // Run some safeguard in case the post processing param and channel data element
                    // number of elements is out of sync
                    Datapoints = ChannelComponents.PostProcessingParam.ApplicationNumPoints;
                    DisplayDatapoints = ChannelComponents.PostProcessingParam.DisplayNumPoints;

                    // Update the Trouble shooting data list
                    TSDacListControl tsDac = (TSDacListControl)Diagnostics.TroubleShooting.DacListControl;
                    tsDac.ReconfigureDacListSize(DisplayDatapoints);
                }

                MtELWrapper.WriteInfoToEventLog("ReconfigureDataBuffer");
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ReconfigureDataBuffer : " + ex.Message);
            }
        }

        /// <summary>
        /// Regenerates the receiver frequency list and, when a receiver calibration module exists,
        /// interpolates its calibration again for the new frequencies. The bit is cleared on both
        /// success and failure.
        /// </summary>
        private void handleUpdateRcvrFreqListAction()
        {
            try
            {
                // Updated rcvrfreqlist
                MtELWrapper.WriteInfoToEventLog("UpdateRcvrFreqList called, Datapoint is " + DisplayDatapoints.ToString());
                GenerateRcvrFreqList();
                if (ChannelComponents.RcvrCalModule != null)
                {
                    ((RcvrCalModule)ChannelComponents.RcvrCalModule).InterpolateRcvrCalDueToFreqChange();
                }

                localAction.SetOff(ActionBitField.Flag.UpdateRcvrFreqList);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Some problem occur when trying to update rcvrfreqlist.", ex);
                localAction.SetOff(ActionBitField.Flag.UpdateRcvrFreqList);
            }
        }

        /// <summary>
        /// When the post-processing point count differs from Datapoints, the count is updated and
        /// SendGenChannelConfig is turned on. During Execute, the general channel config block
        /// later in the same pass then sends it.
        /// </summary>
        private void setApplicationNumPoints()
        {
            int applicationDataPoint = ChannelComponents.PostProcessingParam.ApplicationNumPoints;

            if (applicationDataPoint != Datapoints)
            {
                if (!LocalAction.AllOn(ActionBitField.Flag.SendGenChannelConfig))
                {
                    // This flag is set to make sure the data point attributes get to the dsp.
                    LocalAction.SetOn(ActionBitField.Flag.SendGenChannelConfig);
                }
                // Set the post processing param data points for Krakatoa
                ChannelComponents.PostProcessingParam.ApplicationNumPoints = Datapoints;
            }
        }

        private void setDisplayNumPoints()
        {
            // Set the post processing param display points
            ChannelComponents.PostProcessingParam.DisplayNumPoints = DisplayDatapoints;
        }

        /// <summary>
        /// Acts only when the list is unchanged (turnOff false) and a SendFreqList bit is pending.
        /// The first such call resets sendFreqListRegardless and keeps the bit; later calls drop
        /// the bit while the field stays false. A changed list touches neither.
        /// </summary>
        private void TurnSendingFreqListToDspOff(bool turnOff)
        {
            if (false == turnOff)
            {
                // Unless the number of points or start/stop frequency has changed, we don't have to reconfigure the DSP.
                // The sendFreqListRegardless flag drives the DSP configuration with regard throughout the initialization phrase.
                // Therefore we can not turn it off during the initialization because we don't know whether the number of points
                // in the calibration file is the same as the user's selection.
                if (localAction.AnyOn(ActionBitField.Flag.SendFreqList))
                {
                    if (false == sendFreqListRegardless)
                    {
                        localAction.SetOff(ActionBitField.Flag.SendFreqList);
                    }
                    else
                    {
                        // turn off sendFreqListRegardless once we get out of the loop of multiple calls from the App's initialization.
                        sendFreqListRegardless = false;
                    }
                }
            }
        }

        /// <summary>
        /// Only NIVNAModel.Krakatoa rebuilds the self-test frequency list and the point counts; on
        /// other models the bit is just cleared. An exception leaves UpdateFreqList on.
        /// </summary>
        private void handleUpdateFreqListForSelfTestAction()
        {
            try
            {
                MtELWrapper.WriteInfoToEventLog("UpdateFreqList called, Datapoint is " + DisplayDatapoints.ToString());
                if (SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
                {
                    GenerateUserSelfTestFreqList();
                    setApplicationNumPoints();
                    setDisplayNumPoints();

                }
                localAction.SetOff(ActionBitField.Flag.UpdateFreqList);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Some problem occur when trying to update freqlist.", ex);
            }
        }

        /// <summary>
        /// Builds the IF normalization frequency list and the point counts on the two supported
        /// models. An exception leaves UpdateFreqList on.
        /// </summary>
        private void handleUpdateFreqListActionForIFNormalization()
        {
            try
            {
                MtELWrapper.WriteInfoToEventLog("UpdateFreqList called, Datapoint is " + DisplayDatapoints.ToString());
                if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius || SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
                {
                    GenerateIFNormalizationFreqList();
                    setApplicationNumPoints();
                    setDisplayNumPoints();

                }
                localAction.SetOff(ActionBitField.Flag.UpdateFreqList);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Some problem occur when trying to update freqlist.", ex);
            }
        }

        /// <summary>
        /// Rebuilds the frequency list after a sweep change. With a calibration that is on and not
        /// interpolated, the list follows the calibration grid and calibration action 8 is
        /// requested. Otherwise the plain generator runs, its result is compared with the last sent
        /// list, and the action is requested only on a difference. On success it may queue power
        /// slope work and clears UpdateFreqList. It then refreshes time-domain state, raises the
        /// x-axis change event and applies the reference plane rotation again.
        /// </summary>
        private void handleUpdateFreqListAction()
        {
            try
            {
                MtELWrapper.WriteInfoToEventLog("UpdateFreqList called, Datapoint is " + DisplayDatapoints.ToString());
                RFCalibrator cal = (RFCalibrator)ChannelComponents.TrCalibrator;
                bool pass = true;

                if (cal.CalStatus == true && cal.Interpolation == false)
                {
                    bool isListDifferent = false;
                    if (cal.Interpolation == false)
                    {
                        pass = GenerateFreqListWithCal(cal, ref isListDifferent);
                        setApplicationNumPoints();
                        setDisplayNumPoints();
                        cal.SetActionNeeded(8);
                    }
                }
                else
                {
                    List<double> frequencyList = ChannelComponents.FrequencyList;
                    List<double> lastSendFreqList = null;

                    // When no last sent list exists yet, a copy of the current frequency list,
                    // taken before GenerateFreqList runs, serves as the baseline for the
                    // comparison.
                    if (LastSendFreqList != null)
                    {
                        lastSendFreqList = LastSendFreqList;
                    }
                    else
                    {
                        lastSendFreqList = new List<double>();
                        const int INITIAL_CAPACITY_TO_RESERVE = 20;
                        // ComputeNewListSize reserves room for Count entries, with 20 as the
                        // initial reservation.
                        int pointsToReserve = frequencyList.Count - 1;
                        HelperFunctions.ComputeNewListSize(pointsToReserve + 1, lastSendFreqList, INITIAL_CAPACITY_TO_RESERVE);
                        ActionHelper.CopyList(lastSendFreqList, frequencyList);
                    }
                    pass = GenerateFreqList();
                    bool isListDifferent = HelperFunctions.IsListItemDifferent(lastSendFreqList, frequencyList, frequencyList.Count, lastSendFreqList.Count);
                    setApplicationNumPoints();
                    setDisplayNumPoints();

                    // Only a changed list restarts a cal under way (the cal turned off at its first standard re-fits the same sweep).
                    if (isListDifferent)
                    {
                        cal.SetActionNeeded(8);
                    }
                }
                // When list generation fails, UpdateFreqList stays on and is handed back to
                // ActionFlag. The time-domain, x-axis and reference plane steps below still run.
                if (pass == true)
                {
                    if (ConfigureToUpdatePowerSlope() == true)
                    {

                        // These bits make the later blocks of the same pass stop the sweep,
                        // rebuild and send the power slope list, clear and resize the buffers, and
                        // start again.
                        localAction.SetOn(ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendPowerList | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer | ActionBitField.Flag.UpdatePwrSlopeList);
                    }
                    localAction.SetOff(ActionBitField.Flag.UpdateFreqList);
                }

                #region Time Domain update
                // Refactored to manage time domain for multiple traces.
                if (ISysConfig.OptionsAvailable.TimeDomain_002 == true)
                {
                    bool needTimeDomainUpdate = false;

                    // Refreshes the time domains of trace indexes 0 to lastIndex. That is 12
                    // traces (0..11) by default and on NIVNAModel.Krakatoa, and 4 traces (0..3) on
                    // NIVNAModel.Vesuvius; the loop indexes that many entries of the trace
                    // collection.
                    int lastIndex = 11;
                    if (SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
                    {
                        lastIndex = 11;
                    }
                    else if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius)
                    {
                        lastIndex = 3;
                    }

                    for (int index = 0; index <= lastIndex; ++index)
                    {
                        ITimeDomain timeDomain = ChannelComponents.TraceCollection[index].TimeDomain;
                        if (null != timeDomain)
                        {
                            ((TimeDomain)timeDomain).PerformFreqChangeAction();
                            if (timeDomain.IsApply == true)
                            {
                                needTimeDomainUpdate = true;
                            }
                        }
                    }
                    // Any applied time domain turns on UpdateTimeList, which the time list block
                    // later in the same pass serves.
                    if (needTimeDomainUpdate == true)
                    {
                        localAction.SetOn(ActionBitField.Flag.UpdateTimeList);
                    }
                }
                #endregion

                ((IIApplicationBase)ISysCtrl.ChannelCollection[ChannelNumber].CurrentApplication).InformListenerXAxisChangeEvent();

                // If refplane is applied, we need to redo the refplane.
                ((ReferencePlane)ChannelComponents.ReferencePlane).CallRotationSet();
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Some problem occur when trying to update freqlist.", ex);
            }
        }

        public override void ClearDataBuffers()
        {
            // Not while the channel's processing runs (ApplicationBase.Run holds this lock): a sweep end it counted after
            // the reset would put the count of a two-direction sweep half a sweep ahead.
            lock (ChannelComponents.PostProcessingParam.SynchObject)
            {
                ChannelComponents.PostProcessingParam.SweepCount = 0;
                ChannelComponents.PostProcessingParam.FinalDataSweepCount = 0;
            }
            // The HAM channel queue is cleared after the lock is released.
            SysCtrl.HamClass.ClearChannelQueue(ChannelNumber);
        }

        /// <summary>
        /// Resizes the channel, DSP and trace buffers to Datapoints and DisplayDatapoints, empties
        /// the HAM channel queue and resets the processing range to 0..Datapoints-1. A full garbage
        /// collection runs at the end when the display point count drops by 5000 or more. Going
        /// from 10001 to 1001 points is a drop of 9000 and triggers it; going from 4001 to 1 is a
        /// drop of 4000 and does not.
        /// </summary>
        private void ConfigDataBuffers(IDspChannel dspChannel)
        {
            bool shallGarbageCollect = false;
            long lastNumPoints = ChannelComponents.ChannelData.NumPoints;

            // Garbage Collector
            if (DisplayDatapoints < lastNumPoints)
            {
                long decreasedPoints = lastNumPoints - DisplayDatapoints;
                if (decreasedPoints >= 5000)
                {
                    shallGarbageCollect = true;
                }
            }

            SysCtrl.HamClass.ClearChannelQueue(ChannelNumber);
            ChannelComponents.ChannelData.NumPoints = (uint)Datapoints;
            ChannelComponents.ChannelData.DisplayNumPoints = (uint)DisplayDatapoints;
            dspChannel.NumPoints = Datapoints;
            // S-parameter data is resized only for the VNA_SParam application.
            if (appName == ApplicationEnum.VNA_SParam)
            {
                ChannelComponents.SparamData.NumPoints = Datapoints;
            }

            foreach (ITrace itrace in ChannelComponents.TraceCollection)
            {
                #region "calling reconfigure dispayNumpoints"
                // Equal counts use the combined setter; different counts set the data and display
                // points separately.
                if (Datapoints == DisplayDatapoints)
                {
                    ((Trace)itrace).SetNumPointsWithDisplayPoints(Datapoints);
                }
                else
                {
                    ((Trace)itrace).NumPoints = Datapoints;
                    ((Trace)itrace).DisplayNumPoints = DisplayDatapoints;
                }

                // Displayed traces outside the initialization phase also notify their MFGC and run
                // graph type conversion again over the new display range.
                if ((itrace.IsDisplay == true) && (ISysCtrl.InitializationPhase == false))
                {
                    // Inform MFGC that display point changes, such that it can 
                    // update its data buffer size as needed. 
                    if (null != itrace.MFGC)
                    {
                        ((MFGC)itrace.MFGC).InformMFGCDisplayPointsChange();
                    }

                    ((Trace)itrace).GraphTypeConversion.Execute(0, DisplayDatapoints - 1);
                }
                #endregion "calling reconfigure dispayNumpoints"
            }
            ChannelComponents.PostProcessingParam.StartIndex = 0;
            ChannelComponents.PostProcessingParam.StopIndex = Datapoints - 1;

            if (shallGarbageCollect == true)
            {
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// CommandPendingFlag is raised before queueing, so a pass of Execute that is already
        /// running skips its remaining guarded blocks and leaves those bits to the queued
        /// execution. The per-channel queue is locked with a TimedLock of 5 seconds.
        /// </summary>
        public override void Enqueue()
        {
            CommandPendingFlag = true;
            using (TimedLock.Lock(DspCommandQueue[ChannelNumber], TimeSpan.FromSeconds(5)))
            {
                DspCommandQueue[ChannelNumber].Enqueue(this);
            }
        }
        #endregion
        #endregion Constuctor

        #region Assign local variable
        /// <summary>
        /// Refreshes the working copies of sweep type, frequencies, point counts, IFBW, averaging
        /// and sweep timing. Frequency and log sweeps use the CW point count when CW is on and the
        /// sweep's own points otherwise. Segmented sweeps use total display points, and power
        /// sweeps use the power sweep points. A change in Datapoints turns on the bits needed to
        /// send and resize again, chosen by CW state and model.
        /// </summary>
        private void AssignLocalVariables()
        {

            SweepType = ActionHelper.GetDSPSweepType(AppConfiguration.ActiveSweepType);
            StartFrequency = FreqSweep.StartFreq;
            StopFrequency = FreqSweep.StopFreq;
            int oldDataPoints = Datapoints;

            switch (SweepType)
            {
                case DspConst.SWEEP_TYPE.Freq_Sweep:
                case DspConst.SWEEP_TYPE.Log_Freq_Sweep:
                    if (CwSweep.IsCwOn == true)
                    {
                        IsCwOn = true;
                        Datapoints = CwSweep.NumPoints;
                    }
                    else
                    {
                        IsCwOn = false;
                        Datapoints = FreqSweep.NumPoints;
                    }
                    DisplayDatapoints = Datapoints;
                    break;
                case DspConst.SWEEP_TYPE.SEG_Freq_Sweep:
                    Datapoints = ((ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.FreqBased).TotalDisplayPoints;
                    DisplayDatapoints = Datapoints;
                    IsCwOn = false;
                    break;
                case DspConst.SWEEP_TYPE.SEG_IDX_Sweep:
                    Datapoints = ((ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.IndexBased).TotalDisplayPoints;
                    DisplayDatapoints = Datapoints;
                    IsCwOn = false;
                    break;
                case DspConst.SWEEP_TYPE.Power_Sweep:
                    Datapoints = ChannelComponents.LinearPowerSweep.NumPoints;
                    DisplayDatapoints = Datapoints;
                    IsCwOn = false;
                    break;
                // For the CW sweep type, Datapoints comes from the power sweep and
                // DisplayDatapoints from the CW or frequency sweep, so the two counts can differ.
                // Unlisted sweep types leave both counts unchanged.
                case DspConst.SWEEP_TYPE.CW_Sweep:
                    Datapoints = ChannelComponents.LinearPowerSweep.NumPoints;
                    if (CwSweep.IsCwOn == true)
                    {
                        IsCwOn = true;
                        DisplayDatapoints = CwSweep.NumPoints;
                    }
                    else
                    {
                        IsCwOn = false;
                        DisplayDatapoints = FreqSweep.NumPoints;
                    }
                    break;
                default:
                    break;
            }//switch

            // Example: a frequency sweep going from 201 to 401 points on NIVNAModel.Krakatoa with
            // CW off turns on the list, send, stop and start, index, buffer, data point, average
            // reset and receiver list bits. The blocks of the current Execute pass then handle
            // them. An unsupported model throws VNASystemException, which the Execute catch logs
            // and rethrows.
            if (oldDataPoints != Datapoints)
            {
                if (CwSweep.IsCwOn == true)
                {
                    // New bit added for ResetAvgCount
                    LocalAction.SetOn(ActionBitField.Flag.SendStopSweep |
                            ActionBitField.Flag.SendStartSweep |
                            ActionBitField.Flag.SendFreqIndex |
                            ActionBitField.Flag.ClearDataBuffer |
                            ActionBitField.Flag.ReconfigureDataBuffer |
                            ActionBitField.Flag.ResetAvgCount);
                }
                else if (SysCtrl.NIVNAModel == NIVNAModel.Vesuvius)
                {
                    LocalAction.SetOn(ActionBitField.Flag.SegSweepFreqAction);
                }
                else if (SysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
                {
                    LocalAction.SetOn(ActionBitField.Flag.UpdateFreqList |
                            ActionBitField.Flag.SendFreqList |
                            ActionBitField.Flag.SendStopSweep |
                            ActionBitField.Flag.SendStartSweep |
                            ActionBitField.Flag.SendFreqIndex |
                            ActionBitField.Flag.ClearDataBuffer |
                            ActionBitField.Flag.ReconfigureDataBuffer |
                            ActionBitField.Flag.SendDataPointAttributes |
                            ActionBitField.Flag.ResetAvgCount |
                            ActionBitField.Flag.UpdateRcvrFreqList);

                }
                else
                {
                    throw new VNASystemException(ExceptionEnum.VNASystemUnrecoverableError, "Unsupported NIVNA ProductId in the AssignLocalVariables method of the TransmissionReflectionAction class", "ProductID");
                }
            }

            // Assign IFBW
            IFBWEnum = AppConfiguration.IFBW;
            IFBWVal = AppConfiguration.IFBWVal;
            // Only IFBW-type averaging sets Averaging for the points-to-collect calculation; any
            // other state gives 1. Sweep-type averaging is applied to the sweep count in
            // AssignedSweepCountNeededPerCh instead.
            if ((AppConfiguration.Averaging.AveragingIsOn == true) &&
                (AppConfiguration.Averaging.Type == AveragingTypeEnum.IFBW))
            {
                Averaging = (int)AppConfiguration.Averaging.AveragingFactor;
            }
            else
            {
                Averaging = 1;
            }
            IFBWDSP = ActionHelper.GetDSPIFBW(IFBWEnum);

            // Assign Sweep Delay
            SweepDelay = AppConfiguration.SweepTime.SweepDelay;
            SweepTime = AppConfiguration.SweepTime.SweepTimeValue;
            SweepDelayType = ActionHelper.GetDSPSweepDelayType(AppConfiguration.SweepTime.SweepDelayType);
            SweepTimeMode = (uint)AppConfiguration.SweepTime.SweepTimeMode;
        }

        /// <summary>
        /// Stops this channel's DSP sweep before notifying observers and calling the base
        /// implementation. A null DSP channel makes StopSweep throw NullReferenceException, which
        /// is logged, and the notification still happens.
        /// </summary>
        public override void SettingChanges()
        {
            IDspChannelCollection dspChannelCollection = SysCtrl.HamClass.DspChannelCollection;
            IDspChannel dspChannel = dspChannelCollection.GetChannel((int)ChannelNumber);

            try
            {
                dspChannel.StopSweep();
            }
            catch (NullReferenceException nrex)
            {
                MtELWrapper.WriteErrorToEventLog("Ham Stop Sweep fail due to null DSP channel", nrex);
            }

            // inform all observer that someting changes
            if (this.OnSettingChanges != null)
            {
                OnSettingChanges(this, new EventArgs());
            }

            base.SettingChanges();
        }

        public override event EventHandler OnSettingChanges;

        /// <summary>
        /// Fills freqIndex with numPoints entries followed by a -1 terminator, so freqIndex must
        /// already hold numPoints + 1 elements. Without CW each entry is its own position, giving
        /// [0, 1, 2, -1] for 3 points. In CW mode every entry is the index of the calibration
        /// frequency closest to cwFrequency.
        /// </summary>
        public static void CalculateFreqIndexWithCal(int numPoints, List<double> dataFreq, List<int> freqIndex, bool cwMode, double cwFrequency)
        {
            int iter;
            if (cwMode == false)
            {
                for (iter = 0; iter < numPoints; iter++)
                {
                    freqIndex[iter] = iter;
                }
            }
            else
            {
                int lowFreqEntry = VallaLio.Impl.ActionClass.ActionHelper.FindClosestValue(cwFrequency, true, false, dataFreq, freqIndex);
                for (iter = 0; iter < numPoints; iter++)
                {
                    freqIndex[iter] = lowFreqEntry;
                }
            }
            freqIndex[numPoints] = -1;
        }

        /// <summary>
        /// Dispatches on the calibration's sweep type. Segmented types go to the segment generator,
        /// Linear and LogPower to the linear generator, LogFreq to the log generator and LinPower
        /// to the power generator. Any other type returns false without touching the lists. The
        /// flag passed by reference receives the callee's list comparison result.
        /// </summary>
        protected bool GenerateFreqListWithCal(RFCalibrator cal, ref bool isSameList)
        {
            bool pass = false;
            switch (cal.ExistingCal.CalSweepType)
            {
                case SweepTypeEnum.SegIndex:
                case SweepTypeEnum.SegLinear:
                    pass = GenerateSegSwpFreqListWithCal(cal, ref isSameList);
                    break;

                case SweepTypeEnum.Linear:
                case SweepTypeEnum.LogPower:
                    pass = GenerateLinearFreqListWithCal(cal, ref isSameList);
                    break;
                case SweepTypeEnum.LogFreq:
                    pass = GenerateLogFreqListWithCal(cal, ref isSameList); ;
                    break;

                case SweepTypeEnum.LinPower:
                    pass = GenerateLinearPowerFreqListWithCal(cal, ref isSameList);
                    break;
            }
            return pass;
        }

        /// <summary>
        /// Regenerates the power sweep's frequency and index lists, resizes the channel lists and
        /// records whether the frequency list changed. It then copies both lists in and sets both
        /// point counts to the index list length minus one. Returns true.
        /// </summary>
        private bool GenerateLinearPowerFreqListWithCal(RFCalibrator cal, ref bool isListDifferent)
        {
            bool pass = true;
            LinearPowerSweep sweep = (LinearPowerSweep)ChannelComponents.LinearPowerSweep;
            sweep.GeneratePowerFreqList();
            List<double> lastSendFreqList = ChannelComponents.FrequencyList;
            List<int> freqIndexList = ChannelComponents.FrequencyIndexes;
            ComputeNewFreqListSize(sweep.FreqList.Count);
            ComputeNewFreqIndexListSize(sweep.FreqIndexList.Count, true);
            isListDifferent = HelperFunctions.IsListItemDifferent(lastSendFreqList, sweep.FreqList, sweep.FreqList.Count);
            ActionHelper.CopyList(freqIndexList, sweep.FreqIndexList);
            ActionHelper.CopyList(lastSendFreqList, sweep.FreqList);
            DisplayDatapoints = Datapoints = freqIndexList.Count - 1;
            UpdateMarkerAndLimits();
            return pass;
        }


        /// <summary>
        /// Regenerates the segmented sweep lists and copies them into the channel lists. The change
        /// test covers only as many entries as the calibration frequency list holds. Both point
        /// counts become the index list length minus one.
        /// </summary>
        private bool GenerateSegSwpFreqListWithCal(RFCalibrator cal, ref bool isListDifferent)
        {
            // A segment sweep doesn't need a calibration. Thus always generate the list.
            bool pass = true;

            LinearSegSweep sweep = (LinearSegSweep)ChannelComponents.LinearSegmentedSweep;
            sweep.GenerateSegFreqList();
            List<double> lastSendFreqList = ChannelComponents.FrequencyList;
            List<int> freqIndexList = ChannelComponents.FrequencyIndexes;
            ComputeNewFreqListSize(sweep.FreqList.Count);
            ComputeNewFreqIndexListSize(sweep.FreqIndex.Count, true);
            isListDifferent = HelperFunctions.IsListItemDifferent(lastSendFreqList, sweep.FreqList, cal.CoefficientsCollection.FrequencyList.Count);
            ActionHelper.CopyList(freqIndexList, sweep.FreqIndex);
            ActionHelper.CopyList(lastSendFreqList, sweep.FreqList);
            DisplayDatapoints = Datapoints = freqIndexList.Count - 1;
            if (false == AnyTraceInTimeDomain())   // UpdateMarkerAndLimits() will invoke the update of time domain when necessary.
            {
                UpdateMarkerAndLimits();
            }
            return pass;
        }

        /// <summary>
        /// Builds the log-sweep index list over an existing calibration grid, and the frequency
        /// list becomes the calibration frequencies plus a -1 terminator. Outside CW, start and
        /// stop are matched to their nearest calibration entries and every skipCounter-th entry
        /// between them is used. In CW, every point uses the entry closest to the CW frequency. The
        /// CW frequency is then moved onto its chosen calibration frequency, and the sweep is
        /// configured with the new values.
        /// </summary>
        private bool GenerateLogFreqListWithCal(RFCalibrator cal, ref bool isListDifferent)
        {
            bool pass = false;
            double startFrequency, endFrequency, digThreshold;
            int skipCounter, iter, listEntry;
            List<double> calRefFrequency = cal.CoefficientsCollection.FrequencyList;
            int lowFreqEntry, hiFreqEntry;
            lowFreqEntry = hiFreqEntry = 0;
            skipCounter = 1;
            iter = cal.ExistingCal.CalPoints;
            if (IsCwOn == false) // Log freq sweep
            {
                lowFreqEntry = ActionHelper.FindClosestPositionalValue(StartFrequency, calRefFrequency, 0);
                hiFreqEntry = ActionHelper.FindClosestPositionalValue(StopFrequency, calRefFrequency, 0);
                if (lowFreqEntry == hiFreqEntry)
                    lowFreqEntry--;  // Cover at least two calibration frequency points when start and stop are the same.
                ((CommonRFCalParamAccess)cal.ExistingCal).TempCalPoints = hiFreqEntry - lowFreqEntry + 1;

                // The valid frequency range
                startFrequency = calRefFrequency[lowFreqEntry];
                endFrequency = calRefFrequency[hiFreqEntry];

                double pointCurCalFreq = cal.ExistingCal.TempCalPoints - 1;
                double pointCurRefFreq = ((FrequencySweep)FreqSweep).LastFrequencyNumPoints - 1;
                if (pointCurRefFreq <= 1)
                {
                    pointCurRefFreq = 2;
                }

                // skipCounter is the ratio of calibration intervals to requested intervals,
                // rounded. 200 calibration intervals and a last point count of 51 (50 intervals)
                // give 4, and a last point count of 2 or less counts as 2 intervals. Math.Round
                // rounds halves to even by default, so a ratio of 2.5 gives 2. Results below 1
                // become 1.
                skipCounter = Convert.ToInt16((double)System.Math.Round(pointCurCalFreq / pointCurRefFreq, 0));

                if (skipCounter < 1)
                {
                    skipCounter = 1;
                }
                // The threshold is one calibration step times skipCounter: a 1 GHz span over 201
                // calibration points is 5 MHz per step, and 20 MHz at skipCounter 4.
                digThreshold = (cal.ExistingCal.StopFrequency - cal.ExistingCal.StartFrequency) / (cal.ExistingCal.CalPoints - 1) * skipCounter;
            }
            else
            {
                digThreshold = 0f;
                startFrequency = StartFrequency;
                endFrequency = StopFrequency;
            }

            // Set up the begining point - start frequency point of the valid display range
            int startFreqList = lowFreqEntry;

            int numPoints = Datapoints;

            // ComputeNewFreqListSize is asked for CalPoints + 1 entries, making room for the
            // terminator. The index list is asked for the larger of Datapoints + 1 and CalPoints +
            // 1 before the final size is set below.
            ComputeNewFreqListSize(iter + 1);

            if (Datapoints > iter)
            {
                ComputeNewFreqIndexListSize(Datapoints + 1, true);
            }
            else
            {
                ComputeNewFreqIndexListSize(iter + 1, true);
            }

            List<double> lastSendFreqList = ChannelComponents.FrequencyList;
            List<int> freqIndexList = ChannelComponents.FrequencyIndexes;
            int freqIndexFinalEntry = 0;
            bool cwFrequencyChanged = false;
            isListDifferent = HelperFunctions.IsListItemDifferent(lastSendFreqList, cal.CoefficientsCollection.FrequencyList, cal.CoefficientsCollection.FrequencyList.Count);
            lock (ChannelComponents)
            {
                for (iter = 0; iter < cal.ExistingCal.CalPoints; iter++)
                {
                    lastSendFreqList[iter] = cal.CoefficientsCollection.FrequencyList[iter];
                }
                lastSendFreqList[cal.ExistingCal.CalPoints] = -1f;

                listEntry = 0;

                if (IsCwOn == false)
                {
                    // With low 0, high 200 and skipCounter 4, the loop writes 0, 4, ..., 200,
                    // which is 51 entries. With high 199 it stops at 196, and the line after the
                    // loop overwrites that last entry with 199 instead of adding one.
                    while (startFreqList <= hiFreqEntry)
                    {
                        freqIndexList[listEntry] = startFreqList;
                        startFreqList = startFreqList + skipCounter;
                        listEntry++;
                    }

                    // At least two entries are kept; if only one was written, slot 1 receives the
                    // high entry.
                    if (listEntry < 2)
                    {
                        listEntry = 2;
                    }

                    freqIndexList[listEntry - 1] = hiFreqEntry;
                    freqIndexFinalEntry = ActionHelper.FindClosestValue(CwSweep.CwFrequency, true, false, lastSendFreqList, freqIndexList);
                }
                else
                {
                    #region Cw range
                    freqIndexFinalEntry = ActionHelper.FindClosestValue(CwSweep.CwFrequency, true, false, lastSendFreqList, freqIndexList);
                    for (listEntry = 0; listEntry < Datapoints; listEntry++)
                    {
                        freqIndexList[listEntry] = freqIndexFinalEntry;
                    }
                    freqIndexList[listEntry - 1] = freqIndexFinalEntry;
                    #endregion
                }

                // Both point counts and numPoints become the number of entries written. The
                // terminator goes right after them, and the index list size is then set to that
                // count plus one.
                numPoints = DisplayDatapoints = Datapoints = listEntry;
                freqIndexList[listEntry] = -1;
                ComputeNewFreqIndexListSize(numPoints + 1, false);

                if (false == AnyTraceInTimeDomain())   // UpdateMarkerAndLimits() will invoke the update of time domain when necessary.
                {
                    UpdateMarkerAndLimits();
                }
            }

            pass = true;
            try
            {
                try // add try to ignore the repetition check exception
                {
                    // We modify the CW Frequency according to interpolated value
                    double dummyFrequency = lastSendFreqList[freqIndexFinalEntry];
                    // The CW frequency is replaced by the calibration frequency at the chosen
                    // index when the two differ. In this method ConfigureNewValues runs inside the
                    // same try, so it is skipped if that step throws.
                    if (dummyFrequency != CwSweep.CwFrequency)
                    {
                        CwSweep.CwFrequency = dummyFrequency;
                        cwFrequencyChanged = true;
                    }
                    ((FrequencySweep)FreqSweep).ConfigureNewValues(startFrequency, endFrequency, digThreshold, numPoints);
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                // When the CW frequency changed here, the bits listed in the CW frequency
                // validator's ActionNeeded are removed from ActionFlag.
                if (cwFrequencyChanged == true)
                {
                    ActionFlag.SetOff(((FrequencySweep)CwSweep).CwFrequencyValidator.ValidationSpec.ActionNeeded);
                }
            }
            return pass;

        }

        /// <summary>
        /// Builds the list the same way as GenerateLogFreqListWithCal, for linear sweeps over a
        /// calibration grid, with these differences. A missing calibration frequency list returns
        /// false before anything changes. The point count starts from DisplayDatapoints. In CW, the
        /// entry is searched only up to the entry nearest the stop frequency. Datapoints is kept
        /// for LogPower sweeps. ConfigureNewValues runs in the finally block, so it is called even
        /// when moving the CW frequency fails.
        /// </summary>
        private bool GenerateLinearFreqListWithCal(RFCalibrator cal, ref bool isListDifferent)
        {
            bool pass = false;
            double startFrequency, endFrequency, digThreshold;
            int skipCounter, iter, listEntry;
            List<double> calRefFrequency = cal.CoefficientsCollection.FrequencyList;
            int lowFreqEntry, hiFreqEntry;
            lowFreqEntry = hiFreqEntry = 0;
            skipCounter = 1;
            iter = cal.ExistingCal.CalPoints;
            if (calRefFrequency == null)
            {
                return pass;
            }
            if (IsCwOn == false)
            {
                lowFreqEntry = ActionHelper.FindClosestPositionalValue(StartFrequency, calRefFrequency, 0);
                hiFreqEntry = ActionHelper.FindClosestPositionalValue(StopFrequency, calRefFrequency, 0);
                if ((lowFreqEntry == hiFreqEntry) && lowFreqEntry < 0)
                {
                    lowFreqEntry--; // Be sure the range is cover at least two calibration frequency point!
                }
                ((CommonRFCalParamAccess)cal.ExistingCal).TempCalPoints = hiFreqEntry - lowFreqEntry + 1;

                // The valid frequency history
                startFrequency = calRefFrequency[lowFreqEntry];
                endFrequency = calRefFrequency[hiFreqEntry];

                double pointCurCalFreq = cal.ExistingCal.TempCalPoints - 1;
                double pointCurRefFreqList = ((FrequencySweep)FreqSweep).LastFrequencyNumPoints - 1;
                if (pointCurRefFreqList <= 1)
                {
                    pointCurRefFreqList = 2;
                }

                // Example: nearest calibration entries 10 and 110 give 101 TempCalPoints and 100
                // intervals. With a last point count of 26 (25 intervals), skipCounter is 4,
                // producing indexes 10, 14, ..., 110, which is 26 points.
                skipCounter = Convert.ToInt16((double)System.Math.Round(pointCurCalFreq / pointCurRefFreqList, 0));

                if (skipCounter < 1)
                {
                    skipCounter = 1;
                }

                digThreshold = (cal.ExistingCal.StopFrequency - cal.ExistingCal.StartFrequency)
                                / (cal.ExistingCal.CalPoints - 1)
                                * skipCounter;
            }
            else  // CW Mode
            {
                digThreshold = 0f;
                startFrequency = StartFrequency;
                endFrequency = StopFrequency;
            }

            // Set up the begining point - start frequency point of the valid display range
            int startFreqList = lowFreqEntry;

            int numPoints = DisplayDatapoints;

            ComputeNewFreqListSize(iter + 1);

            if (DisplayDatapoints > iter)
            {
                ComputeNewFreqIndexListSize(DisplayDatapoints + 1, true);
            }
            else
            {
                ComputeNewFreqIndexListSize(iter + 1, true);
            }

            List<double> lastSendFreqList = ChannelComponents.FrequencyList;
            List<int> freqIndexList = ChannelComponents.FrequencyIndexes;
            int freqIndexFinalEntry = 0;
            bool cwFrequencyChanged = false;

            isListDifferent = HelperFunctions.IsListItemDifferent(lastSendFreqList, cal.CoefficientsCollection.FrequencyList, cal.CoefficientsCollection.FrequencyList.Count);

            lock (ChannelComponents)
            {
                for (iter = 0; iter < cal.ExistingCal.CalPoints; iter++)
                {
                    lastSendFreqList[iter] = cal.CoefficientsCollection.FrequencyList[iter];
                }
                lastSendFreqList[cal.ExistingCal.CalPoints] = -1;

                listEntry = 0;

                if (IsCwOn == false)
                {
                    while (startFreqList <= hiFreqEntry)
                    {
                        freqIndexList[listEntry] = startFreqList;
                        startFreqList = startFreqList + skipCounter;
                        listEntry++;
                    }

                    if (listEntry < 2)
                    {
                        listEntry = 2;
                    }
                    freqIndexList[listEntry - 1] = hiFreqEntry;
                    // The CW index search is given lowFreqEntry and hiFreqEntry + 1 as its bounds,
                    // the sweep's own range.
                    freqIndexFinalEntry = ActionHelper.FindClosestPositionalValue(CwSweep.CwFrequency, lastSendFreqList, lowFreqEntry, hiFreqEntry + 1);
                }
                else
                {
                    // make sure the startFreqList is inside the valid cal range.
                    ActionHelper.FindClosestPositionalValue(startFrequency, lastSendFreqList, iter);
                    int maxFreqIndex = ActionHelper.FindClosestPositionalValue(endFrequency, lastSendFreqList, iter);
                    freqIndexFinalEntry = ActionHelper.FindClosestPositionalValue(CwSweep.CwFrequency,
                                                        lastSendFreqList, lowFreqEntry, maxFreqIndex + 1);


                    for (; listEntry < DisplayDatapoints;)
                    {
                        freqIndexList[listEntry] = freqIndexFinalEntry;
                        listEntry++;
                    }
                    freqIndexList[listEntry - 1] = freqIndexFinalEntry;
                }

                numPoints = DisplayDatapoints = listEntry;  //Data Point vs DisplayPoints
                // For LogPower sweeps only DisplayDatapoints follows the index list; Datapoints
                // keeps its power-sweep value.
                if (ChannelComponents.ApplicationConfiguration.ActiveSweepType != SweepTypeEnum.LogPower)
                {
                    Datapoints = DisplayDatapoints;
                }
                freqIndexList[listEntry] = -1;
                ComputeNewFreqIndexListSize(numPoints + 1, false);

                if (false == AnyTraceInTimeDomain())   // UpdateMarkerAndLimits() will invoke the update of time domain when necessary.
                {
                    UpdateMarkerAndLimits();
                }
            } // lock ChannelComponents

            pass = true;
            try
            {
                try // add try to ignore the repetition check exception
                {
                    double dummyFrequency = lastSendFreqList[freqIndexFinalEntry];
                    if (dummyFrequency != CwSweep.CwFrequency)
                    {
                        cwFrequencyChanged = true;
                        CwSweep.CwFrequency = dummyFrequency;
                    }
                }
                catch (Exception /* fEx */)
                {
                }
            }
            finally
            {
                ((FrequencySweep)FreqSweep).ConfigureNewValues(startFrequency, endFrequency, digThreshold, numPoints);
                if (cwFrequencyChanged == true)
                {
                    ActionFlag.SetOff(((FrequencySweep)CwSweep).CwFrequencyValidator.ValidationSpec.ActionNeeded);
                }
            }

            return pass;
        }

        /// <summary>
        /// Moves all markers first and then updates all limits. The calibrated segment, log and
        /// linear generators skip this call when a trace is in the time domain; the power generator
        /// always makes it.
        /// </summary>
        private void UpdateMarkerAndLimits()
        {
            // Since marker updating is really done here, the markers should be
            // moved anytime once the frequency is updated.

            ChanMarker marker = (ChanMarker)ChannelComponents.ChanMarkerControl;
            marker.UpdateAllMarker();
            ChannelComponents.ChannelLimitController.UpdateAllLimits();
        }
        #endregion
    }
}
