/*
 * Turns system-level requests, held as bits in an ActionBitField, into DSP, Mobius and calibration
 * commands for the whole instrument. Enqueue puts the object on the Form1 DSP command queue and
 * sets CommandPendingFlag. Execute then moves the bits from ActionFlag into the localAction field
 * and runs one of three phases: the power-up self-test, a one-time initialization pass, or
 * PerformAction. Each phase clears a bit once it has handled it, checking the bits in a fixed
 * order, and Execute's finally block returns any remaining bits to ActionFlag for the next pass.
 * Start requests go through ConfigureStartFunction, which dispatches calibrations, self-test and
 * sweep starts.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using AC_EventLog;
using AC_IntCommonInterfaces;
using AC_ManagedDspTypes;
using VallaLio.Impl.PostProcessing;
using VallaLio.Impl.Sweep;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using ObneTec.Utilities;
using ObneTec.VNAException;
using Mobius_USB_Interface;
using Mobius_USB_Interface_Krakatoa;
using static Mobius_USB_Interface.HardwareConfiguration;

namespace VallaLio.Impl.ActionClass
{
    /// <summary>
    /// Serialization is written by hand. The private constructor and GetObjectData use the same
    /// seven keys, so renaming a key in one place means renaming it in the other. StartFunction,
    /// StopFunction, HoldFunction and UnHoldFunction are read by the phases only when the matching
    /// Send bit is set, so they must hold the wanted values before that bit is handled.
    /// </summary>
    [Serializable]
    class SystemAction
        : MTObjectsWithSystemControl, IIActionClass, ISerializable
    {
        #region Members

        /// <summary>
        /// Backing field of InputPendingFlag. It is persisted under the key InputPendingFlag by
        /// GetObjectData and the serialization constructor.
        /// </summary>
        private bool inputPendingFlag;
        /// <summary>
        /// Enqueue sets this flag and Execute clears it before any phase runs. Most checks in the
        /// phase methods skip a bit while the flag is set. A skipped bit stays in localAction and
        /// goes back to ActionFlag for a later pass.
        /// </summary>
        private bool commandPendingFlag;
        /// <summary>
        /// Backing delegates of the OnSettingChanges, OnBeginCalState and OnEndCalState events. The
        /// synchronized event accessors change them, and SettingChanges, SetBeginCalState and
        /// SetEndCalState raise them.
        /// </summary>
        private EventHandler OnSettingChangesEvent;
        private EventHandler OnBeginCalStateEvent;
        private EventHandler OnEndCalStateEvent;
        /// <summary>
        /// Subscribers of IFCalStatusEvent. dspExec_IFCalStatusEvent forwards DSP IF cal status to
        /// them, with this object as the sender.
        /// </summary>
        private EventHandler<OneParamEventArg<ObneTec.MTEnum.CalStatus>> IFCalStatusEventVar;

        /// <summary>
        /// Bits requested and not yet handled. Execute takes and clears them at entry and writes
        /// back whatever its phase left set. A request that could not be handled therefore survives
        /// to the next pass, even when the phase throws.
        /// </summary>
        private ActionBitField actionBitField;
        /// <summary>
        /// Start function plus its cal parameters: channel, port, DSP port and channel, target
        /// power, ALC channel and power meter address. ConfigureStartFunction and the power-cal
        /// loaders read these when a start is handled.
        /// </summary>
        private HwCalStartFunction startFunction;
        /// <summary>
        /// Starts as STOP. AbortIFCal and the IF cal branch of Execute reset it to STOP after
        /// sending the stop they held, so a later SendStopFunction bit does not resend the IF cal
        /// stop.
        /// </summary>
        private AC_ManagedDspTypes.DspConst.STOP_FUNCTION stopFunction = AC_ManagedDspTypes.DspConst.STOP_FUNCTION.STOP;
        /// <summary>
        /// Hold and unhold arguments. They are passed unchanged to DspChannel.Execute.Hold and
        /// UnHold when SendHoldSweep or SendUnHoldSweep is handled in either phase.
        /// </summary>
        private AC_ManagedDspTypes.DspConst.HOLD_FUNCTION holdFunction;
        private AC_ManagedDspTypes.DspConst.UNHOLD_FUNCTION unHoldFunction;

        /// <summary>
        /// Mobius interface from the HamFactory data filter, set by the public constructors. It may
        /// be null. The phase methods check it for null before using it for the self-test, trigger
        /// readiness and reference tuning calls.
        /// </summary>
        private IMobius mobius2;

        /// <summary>
        /// Object that implements the Singleton Pattern to manage whether a USB power meter exists.
        /// </summary>
        /// 
        public USBPowerSensorManager m_sensorManager;

        /// <summary>
        /// Object that implements the Singleton Pattern to manage whether a GPIB power meter exists.
        /// </summary>
        public GPIBPowerSensorManager m_gpibSensorManager;

        /// <summary>
        /// provides access to a power meter 
        /// </summary> 
        ///
        public IPowerMeterControl m_powerMeter;
        /// <summary>
        /// provides access to the powerCalibration interface to execute the PowerCalPowerSweep 
        /// command
        /// </summary>
        public IPowerCalibration m_powerCalPowerSweep;

        /// <summary>
        /// provides access to the powerCalibration interface to execute the PowerCalFrequencySweep 
        /// command.
        /// </summary> 
        public IPowerCalibration m_powerCalFrequencySweep;

        /// <summary>
        /// provides access to the powerCalibration interface to execute the powerCalibration for the ALC 
        /// command.
        /// </summary>
        public IPowerCalibration m_alcCal;

        ///<summary>
        /// Provides access to the powerCalibration interface to execute the powerCalibration for the LO
        ///command.
        ///</summary>
        public IPowerCalibration m_loCal;

        /// <summary>
        /// False until PerformActionInitializationPhase has run once. After the self-test phase,
        /// Execute uses it to choose between the initialization pass and PerformAction. It is not
        /// serialized, so a deserialized object starts false.
        /// </summary>
        private bool sendInit;

        /// <summary>
        /// True from construction until PerformPowerUpSelfTest handles a TRIGGER_SELFTEST start, or
        /// a caller clears it through the setter. While it is true, Execute runs only the self-test
        /// phase, and every other pending bit waits.
        /// </summary>
        private bool inPwrUpSelfTest = true;
        public bool InPwrUpSelfTest
        {
            get
            {
                return inPwrUpSelfTest;
            }
            set
            {
                inPwrUpSelfTest = value;
            }
        }


        /// <summary>
        /// Acts only on a pending TRIGGER_SELFTEST start. It stops the sweep and triggers the
        /// self-test with the result table that matches the model, RodeoZ or Fuji. It then reads
        /// the time-base cal structure of that model. A self-test exception is logged and does not
        /// prevent the time-base read. The phase ends even when mobius2 is null. Other bits wait
        /// for the next pass, except in simulation mode.
        /// </summary>
        private void PerformPowerUpSelfTest(ref ActionBitField localAction)
        {
            // Sends the start self-test before the Sweep Type since Rev C
            if (localAction.AnyOn(ActionBitField.Flag.SendStartFunction) && StartFunction.Function == DspConst.START_FUNCTION.TRIGGER_SELFTEST)
            {
                // Sends the stop trigger selftest before the start trigger self-test
                if (mobius2 != null)
                {
                    mobius2.StopSweep();
                    try
                    {
                        // Only RodeoZ and Fuji trigger a self-test. Any other model skips the
                        // trigger here and is logged at the time-base step below.
                        // default(SelfTestType) passes the zero value of that enum as the test
                        // type.
                        if (SysCtrl.NIVNAModel == NIVNAModel.RodeoZ)
                        {
                            mobius2.TriggerSelfTest(SysCtrl.Diagnostics.SelfTest.SelfTestsResults, default(SelfTestType));
                        }
                        else if (SysCtrl.NIVNAModel == NIVNAModel.Fuji)
                        {
                            mobius2.TriggerSelfTest(SysCtrl.Diagnostics.SelfTest.SelfTestsResultsK, default(SelfTestType));
                        }
                    }
                    catch (Exception ex)
                    {
                        MtELWrapper.WriteErrorToEventLog(ex.Message + ": PerformPowerUpSelfTest in SystemActionVesuvius.cs");
                    }

                    if (SysCtrl.NIVNAModel == NIVNAModel.RodeoZ)
                    {
                        // The explicit cast throws InvalidCastException if VesuviusCal holds
                        // another type. A null reference casts to null and is skipped by the check
                        // below.
                        VesuviusCal vesuviusCal = (VesuviusCal)SysCtrl.Diagnostics.HardwareCal.VesuviusCal;
                        if (vesuviusCal != null)
                        {
                            vesuviusCal.GetTimeBaseCalStruct();
                        }
                    }
                    else if (SysCtrl.NIVNAModel == NIVNAModel.Fuji)
                    {
                        KrakatoaCal krakatoaCal = (KrakatoaCal)SysCtrl.Diagnostics.HardwareCal.KrakatoaCal;
                        if (krakatoaCal != null)
                        {
                            krakatoaCal.GetTimeBaseCalStruct();
                        }
                    }
                    else
                    {
                        MtELWrapper.WriteInfoToEventLog("NIVNA model not recognized in the power on self test method");
                    }
                }
                // Cleared whether or not mobius2 existed, so the self-test phase is tried only
                // once. Because sendInit is still false, the next pass with pending work runs the
                // initialization phase.
                localAction.SetOff(ActionBitField.Flag.SendStartFunction);
                MtELWrapper.WriteInfoToEventLog("Send Start Function");
                this.InPwrUpSelfTest = false;
            }
            // In simulation mode every remaining bit is dropped here. Execute's finally block then
            // has nothing to return to ActionFlag, so requests made during the self-test are lost
            // rather than deferred.
            if (SysCtrl.IsSimulationMode)
            {
                localAction.ClearField();
            }
        }

        /// <summary>
        /// Runs once, on the first pass with pending work after the self-test phase, and sets
        /// sendInit at its end so that later passes use PerformAction. Order: stop, NIOS queries,
        /// active channel, measurement config, serial number, references, firmware, receiver list,
        /// NIOS ALC and LO reads, hold, unhold, trigger, start and stop functions. Unlike
        /// PerformAction, it never restarts a standard sweep by itself. The PwrDutAut, hardware
        /// config, instrument setting and start sweep bits are only cleared here.
        /// </summary>
        private void PerformActionInitializationPhase(ref ActionBitField localAction)
        {
            // Do the stop function first - in case we need to cancel another action.

            if (localAction.AnyOn(ActionBitField.Flag.SendPwrDutAut))
            {
                localAction.SetOff(ActionBitField.Flag.SendPwrDutAut);
                MtELWrapper.WriteInfoToEventLog("Send PwrDutAut Stop");
            }

            // An explicit stop request takes precedence. Otherwise any pending bit at all stops
            // the sweep, so the configuration commands below are sent after a stop in either case.
            if (localAction.AnyOn(ActionBitField.Flag.SendStopSweep))
            {
                DspChannel.Execute.Stop(DspConst.STOP_FUNCTION.STOP_SWEEP);
                localAction.SetOff(ActionBitField.Flag.SendStopSweep);
                MtELWrapper.WriteInfoToEventLog("Send System Stop");
            }
            else if (!CommandPendingFlag && localAction.AnyOn())
            {
                DspChannel.Execute.Stop(DspConst.STOP_FUNCTION.STOP_SWEEP);
                MtELWrapper.WriteInfoToEventLog("Send Channel Stop Sweep");
            }

            // The live NiosQueryBit mask is copied first. The copy decides which queries to send,
            // while each handled bit is cleared on the live field. The ready-for-trigger bit is
            // cleared even when mobius2 is null, so that query is dropped rather than retried.
            if (localAction.AnyOn(ActionBitField.Flag.GetNIOSQuery))
            {
                // Handles backwards compatibility.
                UShortBitFieldClass querys = new UShortBitFieldClass(SysCtrl.NiosQueryBit.Mask);

                if (querys.AnyOn(UShortBitFieldClass.Flag.GetTemperature))
                {
                    MtELWrapper.WriteInfoToEventLog("GetTemperature send");
                    // The temperature query goes through the cached DSP channel 1, the same
                    // channel as the other system-level configuration commands.
                    DspChannel.Query.GetTemperatureSensor();
                    SysCtrl.NiosQueryBit.SetOff(UShortBitFieldClass.Flag.GetTemperature);
                }
                if (querys.AnyOn(UShortBitFieldClass.Flag.GetReadyForTrigger))
                {
                    if (mobius2 != null)
                    {
                        MtELWrapper.WriteInfoToEventLog("GetReadyForTrigger send");
                        mobius2.GetReadyForTrigger();
                    }

                    SysCtrl.NiosQueryBit.SetOff(UShortBitFieldClass.Flag.GetReadyForTrigger);
                }
                localAction.SetOff(ActionBitField.Flag.GetNIOSQuery);
            }
            if (localAction.AnyOn(ActionBitField.Flag.SendActiveChanConfig))
            {
                DspChannel.Config.ActiveChannel(GetActiveChannelsConfig());
                localAction.SetOff(ActionBitField.Flag.SendActiveChanConfig);
                MtELWrapper.WriteInfoToEventLog("Send System Active Chan Config");
            }

            // A failure while building or sending the measurement config is logged, and the bit is
            // still cleared, so the config is not retried on the next pass.
            if (localAction.AnyOn(ActionBitField.Flag.SendSystemConfig))
            {
                try
                {
                    DspChannel.Config.SystemMeasurement(GetSystemMeasConfig());
                }
                catch (Exception ex)
                {
                    ManagedEventLog eventLog = ManagedEventLog.GetInstance();
                    eventLog.WriteErrorFromSource(ManagedEventLog.LogSources.MtObjectsSys,
                        ex.Message + ": PerformInitializationPhase in the SystemActionVesuvius.cs file");
                }
                localAction.SetOff(ActionBitField.Flag.SendSystemConfig);
                MtELWrapper.WriteInfoToEventLog("Send System Measure Config");
            }

            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendSerialNumber))
            {
                DspChannel.Config.SendSerialNumber(SysCtrl.LastSendSerialNum);
                localAction.SetOff(ActionBitField.Flag.SendSerialNumber);
                MtELWrapper.WriteInfoToEventLog("Send SerialNumber.");
            }

            // Maps the 10 MHz reference choice to a byte: Internal gives 0, ExternalIn 1,
            // ExternalOut 2, and any other value keeps 0. For example, ExternalIn sends
            // WriteRefTuning(1). A false return and an exception are both logged, and the bit is
            // cleared in every case.
            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendTenMhzReference))
            {
                if (mobius2 != null)
                {
                    int conNum = 0;
                    switch (SysCtrl.TenMHzRefConnection)
                    {
                        case ObneTec.MTEnum.TenMHzReference.Internal:
                            conNum = 0;
                            break;
                        case ObneTec.MTEnum.TenMHzReference.ExternalIn:
                            {
                                conNum = 1;
                                break;
                            }
                        case ObneTec.MTEnum.TenMHzReference.ExternalOut:
                            {
                                conNum = 2;
                                break;
                            }
                    }
                    byte conByte = Convert.ToByte(conNum);

                    try
                    {
                        if (!mobius2.WriteRefTuning(conByte))
                        {
                            MtELWrapper.WriteErrorToEventLog("Error in call to WriteRefTuning.");
                        }
                    }
                    catch (Exception e)
                    {
                        MtELWrapper.WriteErrorToEventLog(e.Message + ": PerformActionInitializationPhase in SystemActionVesuvius.cs");
                    }
                }
                localAction.SetOff(ActionBitField.Flag.SendTenMhzReference);
                MtELWrapper.WriteInfoToEventLog("Send TenMhzReference.");
            }

            // Same mapping and WriteRefTuning call as the 10 MHz block, but read from
            // HundredMHzRefConnection. With both bits pending, the 10 MHz value is written first
            // and the 100 MHz value last.
            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendHundredMhzReference))
            {
                if (mobius2 != null)
                {
                    int conNum = 0;
                    switch (SysCtrl.HundredMHzRefConnection)
                    {
                        case ObneTec.MTEnum.HundredMHzReference.Internal:
                            conNum = 0;
                            break;
                        case ObneTec.MTEnum.HundredMHzReference.ExternalIn:
                            {
                                conNum = 1;
                                break;
                            }
                        case ObneTec.MTEnum.HundredMHzReference.ExternalOut:
                            {
                                conNum = 2;
                                break;
                            }
                    }

                    byte conByte = Convert.ToByte(conNum);
                    try
                    {
                        if (!mobius2.WriteRefTuning(conByte))
                        {
                            MtELWrapper.WriteErrorToEventLog("Error in call to WriteRefTuning.");
                        }
                    }
                    catch (Exception e)
                    {
                        MtELWrapper.WriteErrorToEventLog(e.Message);
                    }
                }
                localAction.SetOff(ActionBitField.Flag.SendHundredMhzReference);
                MtELWrapper.WriteInfoToEventLog("Send HundredMhzReference.");
            }

            // The NIOS firmware type sends the single NIOS/FPGA pathname tagged NIOSFIRMWARE.
            // Every other type sends FirmwareUpdateFiles tagged FPGAFIRMWARE.
            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.UpdateFirmware))
            {
                if (SysCtrl.FirmwareType == ObneTec.MTEnum.FirmwareType.NIOS)
                {
                    DspChannel.Config.UpdateFirmware(SysCtrl.NiosFPGAFirmwarePathname, (uint)DspConst.FIRMWARE_TYPE.NIOSFIRMWARE);
                }
                else
                {
                    DspChannel.Config.UpdateFirmware(SysCtrl.FirmwareUpdateFiles, (uint)DspConst.FIRMWARE_TYPE.FPGAFIRMWARE);
                }

                localAction.SetOff(ActionBitField.Flag.UpdateFirmware);
                MtELWrapper.WriteInfoToEventLog("update firmware.");
            }

            if (localAction.AnyOn(ActionBitField.Flag.SendHardwareConfig))
            {
                localAction.SetOff(ActionBitField.Flag.SendHardwareConfig);
                MtELWrapper.WriteInfoToEventLog("Send System Hardware");
            }

            // handleUpdateRcvrFreqListAction clears this bit through the localAction field, which
            // is the same object passed here by ref. The SetOff that follows covers every other
            // model.
            if (localAction.AnyOn(ActionBitField.Flag.UpdateRcvrFreqList))
            {
                this.handleUpdateRcvrFreqListAction();
                localAction.SetOff(ActionBitField.Flag.UpdateRcvrFreqList);
            }

            // Reads back the ALC cal data, then the LO lists, that are kept by the NIOS. Each read
            // happens only when the active channel's config is the Krakatoa DspConfig; otherwise
            // the bit is just cleared.
            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendApplyHwCalConfig))
            {
                this.HandleALCFetchDataOnStartup();
                this.GetLORelatedListsOnStartup();
                localAction.SetOff(ActionBitField.Flag.SendApplyHwCalConfig);
            }

            if (localAction.AnyOn(ActionBitField.Flag.SendHoldSweep))
            {
                // HoldFunction and UnHoldFunction are read as they are at this moment. Hold is
                // sent before unhold, and both come before a trigger.
                DspChannel.Execute.Hold(HoldFunction);
                localAction.SetOff(ActionBitField.Flag.SendHoldSweep);
                MtELWrapper.WriteInfoToEventLog("Send System Hold");
            }

            if (localAction.AnyOn(ActionBitField.Flag.SendUnHoldSweep))
            {
                DspChannel.Execute.UnHold(UnHoldFunction);
                localAction.SetOff(ActionBitField.Flag.SendUnHoldSweep);
            }

            if (localAction.AnyOn(ActionBitField.Flag.SendTriggerSweep))
            {
                DspChannel.Execute.Trigger();
                localAction.SetOff(ActionBitField.Flag.SendTriggerSweep);
            }

            if (localAction.AnyOn(ActionBitField.Flag.SendInstrumentSetting))
            {
                localAction.SetOff(ActionBitField.Flag.SendInstrumentSetting);
            }

            // Dispatched through ConfigureStartFunction. During a calibration in a frequency-list
            // or power-cal state that method returns without sending anything, but the bit is
            // cleared here all the same.
            if (localAction.AnyOn(ActionBitField.Flag.SendStartFunction))
            {
                ConfigureStartFunction(StartFunction.Function, StartFunction.HardwareCalType);
                localAction.SetOff(ActionBitField.Flag.SendStartFunction);
                MtELWrapper.WriteInfoToEventLog("Send Start Function");
            }

            if (localAction.AnyOn(ActionBitField.Flag.SendStopFunction))
            {
                // STOPFREQ_CAL is sent with the one-argument Stop and clears DSPStopFunction.
                // Every other stop function uses the overload that also passes 10 and clears
                // SendStopFunction.
                if (this.StopFunction == DspConst.STOP_FUNCTION.STOPFREQ_CAL)
                {
                    DspChannel.Execute.Stop(StopFunction);
                    localAction.SetOff(ActionBitField.Flag.DSPStopFunction);
                }
                else
                {
                    DspChannel.Execute.Stop(StopFunction, 10);
                    localAction.SetOff(ActionBitField.Flag.SendStopFunction);
                }
                MtELWrapper.WriteInfoToEventLog("Send System Stop Function");
            }

            if (localAction.AnyOn(ActionBitField.Flag.SendStartSweep))
            {
                localAction.SetOff(ActionBitField.Flag.SendStartSweep);
            }

            // Set even when nothing above was pending. sendInit is never reset in this class, so
            // this pass runs at most once per instance.
            sendInit = true;
        }

        /// <summary>
        /// Handles the normal phase. Most checks also need CommandPendingFlag to be false. Execute
        /// clears the flag before calling, so the checks pass unless the flag is set again
        /// meanwhile. Any pending bit without an explicit stop request stops the sweep and
        /// schedules a restart. Example: with only SendHardwareConfig set, the pass sends
        /// Stop(STOP_SWEEP), then SystemHardware(GetHwConfig()), then Start(STANDARD) on the active
        /// channel.
        /// </summary>
        private void PerformAction(ref ActionBitField localAction)
        {

            // Set only by the implicit stop below. It makes the final block restart the sweep even
            // when no SendStartSweep bit was requested.
            bool sendStartSweepCmd = false;

            // The limit result and PwrDutAut bits are acknowledged without a hardware command in
            // this phase.
            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendLimitResult))
            {
                localAction.SetOff(ActionBitField.Flag.SendLimitResult);
            }

            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendPwrDutAut))
            {
                localAction.SetOff(ActionBitField.Flag.SendPwrDutAut);
                MtELWrapper.WriteInfoToEventLog("Send PwrDutAut Stop");
            }

            // Do the stop function first - in case we need to cancel another action.
            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendStopSweep))
            {
                DspChannel.Execute.Stop(DspConst.STOP_FUNCTION.STOP_SWEEP);
                localAction.SetOff(ActionBitField.Flag.SendStopSweep);
                MtELWrapper.WriteInfoToEventLog("Send System Stop");
            }
            else if (!CommandPendingFlag && localAction.AnyOn())
            {
                // A stop caused by some other bit schedules a restart. An explicit SendStopSweep
                // request does not, so the sweep then stays stopped unless SendStartSweep or a
                // start function is also pending.
                DspChannel.Execute.Stop(DspConst.STOP_FUNCTION.STOP_SWEEP);
                sendStartSweepCmd = true;    // only send a stop, but maybe a start too
                MtELWrapper.WriteInfoToEventLog("Send Channel Stop Sweep");
            }

            // Same snapshot-and-clear handling of NIOS queries as the initialization pass. Unlike
            // most blocks here, it runs even while CommandPendingFlag is set.
            if (localAction.AnyOn(ActionBitField.Flag.GetNIOSQuery))
            {
                // Handles backwards compatibility.
                UShortBitFieldClass querys = new UShortBitFieldClass(SysCtrl.NiosQueryBit.Mask);

                if (querys.AnyOn(UShortBitFieldClass.Flag.GetTemperature))
                {
                    MtELWrapper.WriteInfoToEventLog("GetTemperature send");
                    DspChannel.Query.GetTemperatureSensor();
                    SysCtrl.NiosQueryBit.SetOff(UShortBitFieldClass.Flag.GetTemperature);
                }
                if (querys.AnyOn(UShortBitFieldClass.Flag.GetReadyForTrigger))
                {
                    if (mobius2 != null)
                    {
                        MtELWrapper.WriteInfoToEventLog("GetReadyForTrigger send");
                        mobius2.GetReadyForTrigger();
                    }

                    SysCtrl.NiosQueryBit.SetOff(UShortBitFieldClass.Flag.GetReadyForTrigger);
                }
                localAction.SetOff(ActionBitField.Flag.GetNIOSQuery);
            }

            // Before the bit is cleared, a forced exit from a manual 10 or 100 MHz cal saves that
            // cal's manual DAC number to the DSP. Any other stop function aborts the active
            // flatness or linearity power cal unless AbortNotAllowed. No Stop command is sent to
            // the DSP in this block.
            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendStopFunction))
            {
                //start special handling to save dac values for the calibrations.
                switch (StopFunction)
                {
                    case DspConst.STOP_FUNCTION.FORCEOUTOF_10MHZCAL:
                        // The DAC number is read from the manual cal settings in Diagnostics at
                        // this moment, so the manual cal must already hold the value to keep when
                        // FORCEOUTOF_10MHZCAL is requested.
                        int ManualDacNum = (int)this.Diagnostics.HardwareCal.TenMHzCal.ManualCal.DacNumber;
                        DspChannel.Execute.Save10MHzDacNum(ManualDacNum);
                        break;
                    case DspConst.STOP_FUNCTION.FORCEOUTOF_100MHZCAL:
                        int ManualDacNum_100MHz = (int)this.Diagnostics.HardwareCal.HundredMHzCal.ManualCal.DacNumber;
                        DspChannel.Execute.Save100MHzDacNum(ManualDacNum_100MHz);
                        break;
                    default:
                        if (!AbortNotAllowed)
                        {
                            HandleAbortPowerCal();
                        }
                        break;
                }

                localAction.SetOff(ActionBitField.Flag.SendStopFunction);
                //External loop would handle stop function after setting of stopfunction
                if (!AbortNotAllowed)
                {
                    // Apart from STOPFREQ_CAL, which aborts the power cal, this switch only logs.
                    // With abort allowed, STOPFREQ_CAL reaches HandleAbortPowerCal twice: first
                    // from the default case of the switch above, then here. STOPTRIGGER_SELFTEST
                    // is logged as an error entry.
                    switch (StopFunction)
                    {
                        case DspConst.STOP_FUNCTION.STOP_IF_AUTO_CAL:
                            MtELWrapper.WriteInfoToEventLog("Send System StopFunction,IF cal aborted.");
                            break;
                        case DspConst.STOP_FUNCTION.STOPFREQ_CAL:
                            HandleAbortPowerCal();
                            break;
                        case DspConst.STOP_FUNCTION.STOPTRIGGER_SELFTEST:
                            MtELWrapper.WriteErrorToEventLog("Send Stop Trigger SelfTest.");
                            break;
                        case DspConst.STOP_FUNCTION.STOP_TSRC_LVLDAC_SWEEP:
                            MtELWrapper.WriteInfoToEventLog("Send abort ts src lvl dac sweep.");
                            break;
                        case DspConst.STOP_FUNCTION.STOP_10MHZCAL:
                            MtELWrapper.WriteInfoToEventLog("Send out of 10MHz manual cal state.");
                            break;
                        case DspConst.STOP_FUNCTION.FORCEOUTOF_10MHZCAL:
                            MtELWrapper.WriteInfoToEventLog("Send save 10MHz Dac Num.");
                            break;
                        default:
                            MtELWrapper.WriteInfoToEventLog("Send System StopFunction");
                            break;
                    }
                }
                //end special handling to save dac values for the calibrations.
            }

            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendInstrumentSetting))
            {
                localAction.SetOff(ActionBitField.Flag.SendInstrumentSetting);
            }

            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendSerialNumber))
            {
                DspChannel.Config.SendSerialNumber(SysCtrl.LastSendSerialNum);
                localAction.SetOff(ActionBitField.Flag.SendSerialNumber);
                MtELWrapper.WriteInfoToEventLog("Send SerialNumber.");
            }

            // Same 10 MHz reference mapping and WriteRefTuning call as the initialization pass.
            // Errors are logged and the bit is cleared in every case.
            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendTenMhzReference))
            {
                if (mobius2 != null)
                {
                    int conNum = 0;
                    switch (SysCtrl.TenMHzRefConnection)
                    {
                        case ObneTec.MTEnum.TenMHzReference.Internal:
                            conNum = 0;
                            break;
                        case ObneTec.MTEnum.TenMHzReference.ExternalIn:
                            {
                                conNum = 1;
                                break;
                            }
                        case ObneTec.MTEnum.TenMHzReference.ExternalOut:
                            {
                                conNum = 2;
                                break;
                            }
                    }
                    byte conByte = Convert.ToByte(conNum);

                    try
                    {
                        if (!mobius2.WriteRefTuning(conByte))
                        {
                            MtELWrapper.WriteErrorToEventLog("Error in call to WriteRefTuning.");
                        }
                    }
                    catch (Exception ex)
                    {
                        MtELWrapper.WriteErrorToEventLog(ex.Message + "PerformAction in the SystemActionVesuvius.cs");
                    }
                }
                localAction.SetOff(ActionBitField.Flag.SendTenMhzReference);
                MtELWrapper.WriteInfoToEventLog("Send TenMhzReference.");
            }

            // Unlike the initialization pass, this phase resends the system measurement config. In
            // that config, Clock_Reference carries the reference selection: the 100 MHz choice on
            // Fuji, the 10 MHz choice on RodeoZ. Nothing is sent when mobius2 is null, but the bit
            // is still cleared.
            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendHundredMhzReference))
            {
                if (mobius2 != null)
                {
                    int conNum = 0;
                    switch (SysCtrl.HundredMHzRefConnection)
                    {
                        case ObneTec.MTEnum.HundredMHzReference.Internal:
                            conNum = 0;
                            break;
                        case ObneTec.MTEnum.HundredMHzReference.ExternalIn:
                            {
                                conNum = 1;
                                break;
                            }
                        case ObneTec.MTEnum.HundredMHzReference.ExternalOut:
                            {
                                conNum = 2;
                                break;
                            }
                    }
                    byte conByte = Convert.ToByte(conNum);

                    try
                    {
                        DspChannel.Config.SystemMeasurement(GetSystemMeasConfig());
                    }
                    catch (Exception ex)
                    {
                        MtELWrapper.WriteErrorToEventLog(ex.Message + "PerformAction in the SystemActionVesuvius.cs file");
                    }
                }
                localAction.SetOff(ActionBitField.Flag.SendHundredMhzReference);
                MtELWrapper.WriteInfoToEventLog("Send HundredMhzReference.");
            }

            // Same firmware selection as the initialization pass: NIOS type sends the pathname,
            // every other type sends the update file list.
            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.UpdateFirmware))
            {
                if (SysCtrl.FirmwareType == ObneTec.MTEnum.FirmwareType.NIOS)
                {
                    DspChannel.Config.UpdateFirmware(SysCtrl.NiosFPGAFirmwarePathname, (uint)DspConst.FIRMWARE_TYPE.NIOSFIRMWARE);
                }
                else
                {
                    DspChannel.Config.UpdateFirmware(SysCtrl.FirmwareUpdateFiles, (uint)DspConst.FIRMWARE_TYPE.FPGAFIRMWARE);
                }

                localAction.SetOff(ActionBitField.Flag.UpdateFirmware);
                MtELWrapper.WriteInfoToEventLog("update firmware.");
            }

            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendLoadedHardwareCalConfig))
            {
                HardwareCal hardwareCal = (HardwareCal)this.Diagnostics.HardwareCal;
                // The reference, pretune, LO and ALC cals have loaded setups to send (the LO and ALC
                // cals the table of the band and port being loaded). Any other current cal name
                // clears the bit without a hardware call.
                switch (hardwareCal.CurrentLoadCal.CurrentCalName)
                {
                    case ObneTec.MTEnum.HardwareCalEnum.TenMHz:
                        DspChannel.Execute.LoadedTenMHzCal(((TenMHzCal)this.Diagnostics.HardwareCal.TenMHzCal).LoadedCalSetup);
                        break;
                    case ObneTec.MTEnum.HardwareCalEnum.HundredMHz:
                        DspChannel.Execute.LoadedHundredMHzCal(((HundredMHzCal)this.Diagnostics.HardwareCal.HundredMHzCal).LoadedCalSetup);
                        break;
                    case ObneTec.MTEnum.HardwareCalEnum.PretuneCal:
                        DspChannel.Execute.LoadedPretuneCal(((SourceCal)this.Diagnostics.HardwareCal.SourceCal).LoadedCalSetup);
                        break;
                    case ObneTec.MTEnum.HardwareCalEnum.LOCal:
                    case ObneTec.MTEnum.HardwareCalEnum.ModularBbLO:
                        // ActiveHardwareCal must be a LoCal here, or the cast throws. The band
                        // decides the table: LOW_BAND_FREQ sends LowLoadedCal, any other band
                        // HighLoadedCal. ModularBb modules are tagged MODULAR_BASEBAND, and all
                        // others MICROWAVE.
                        LoCal loCal = (LoCal)hardwareCal.ActiveHardwareCal;
                        DspChannel.Execute.LoadedLOCal(hardwareCal.CurrentLoadCal.FreqType == DspConst.FREQ_TYPE.LOW_BAND_FREQ ? loCal.LowLoadedCal : loCal.HighLoadedCal,
                            hardwareCal.CurrentLoadCal.FreqType, loCal.ModuleType == LOCalModuleType.ModularBb ? DspConst.LO_CAL_MODULE_TYPE.MODULAR_BASEBAND : DspConst.LO_CAL_MODULE_TYPE.MICROWAVE);
                        break;
                    case ObneTec.MTEnum.HardwareCalEnum.ALCStandard:
                    case ObneTec.MTEnum.HardwareCalEnum.ModularBBAlcCal:
                        // The ALC port is looked up by the loaded cal's port number. LOW_FREQ
                        // selects the low-band table and any other band the high-band one. The
                        // port, band and module type are sent along with the table.
                        AlcCal alcCal = (AlcCal)hardwareCal.ActiveHardwareCal;
                        AlcPort alcPort = (AlcPort)alcCal.AlcCalPorts[(PortNumberEnum)hardwareCal.CurrentLoadCal.Port];
                        DspChannel.Execute.LoadedAlcCal(hardwareCal.CurrentLoadCal.FreqType == DspConst.FREQ_TYPE.LOW_FREQ ? alcPort.LowBandLoadedCal : alcPort.HighBandLoadedCal,
                            hardwareCal.CurrentLoadCal.Port, hardwareCal.CurrentLoadCal.FreqType, alcCal.ModuleType);
                        break;
                    case ObneTec.MTEnum.HardwareCalEnum.ALCOffset:
                        DspChannel.Execute.LoadedAlcOffsetCal(((AlcCal)hardwareCal.ActiveHardwareCal).AlcOffsetLoadedCalSetup);
                        break;
                    default:
                        break;
                }
                localAction.SetOff(ActionBitField.Flag.SendLoadedHardwareCalConfig);
                MtELWrapper.WriteInfoToEventLog("Send Loaded Cal.");
            }

            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendActiveChanConfig))
            {
                DspChannel.Config.ActiveChannel(GetActiveChannelsConfig());
                localAction.SetOff(ActionBitField.Flag.SendActiveChanConfig);
                MtELWrapper.WriteInfoToEventLog("Send System Active Chan.");
            }

            // The flatness and linear coefficient bits are only cleared in this phase. No
            // coefficients are sent from here.
            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendFlatnessCalCoefficient))
            {
                localAction.SetOff(ActionBitField.Flag.SendFlatnessCalCoefficient);
            }

            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendLinearCalCoefficient))
            {
                localAction.SetOff(ActionBitField.Flag.SendLinearCalCoefficient);
            }

            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendSystemConfig))
            {
                try
                {
                    DspChannel.Config.SystemMeasurement(GetSystemMeasConfig());
                }
                catch (Exception ex)
                {
                    ManagedEventLog eventLog = ManagedEventLog.GetInstance();
                    eventLog.WriteErrorFromSource(ManagedEventLog.LogSources.MtObjectsSys,
                        ex.Message + ": PerformInitializationPhase in the SystemActionVesuvius.cs file");

                }
                localAction.SetOff(ActionBitField.Flag.SendSystemConfig);
                MtELWrapper.WriteInfoToEventLog("Send System Meas. Config");
            }

            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendHardwareConfig))
            {
                // GetHwConfig is built at send time, so it carries the attenuator and hold
                // settings current at this moment.
                DspChannel.Config.SystemHardware(GetHwConfig());
                localAction.SetOff(ActionBitField.Flag.SendHardwareConfig);
                MtELWrapper.WriteInfoToEventLog("Send System Hardware");
            }
            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.UpdateRcvrFreqList))
            {
                // Goes through the localAction field, which Execute passes by ref, so this is the
                // same bit field as the parameter.
                this.localAction.SetOff(ActionBitField.Flag.UpdateRcvrFreqList);
            }
            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendApplyHwCalConfig))
            {
                // Only logs here and leaves the bit set, so it returns to ActionFlag. The NIOS ALC
                // and LO reads for this bit are done by the initialization pass.
                MtELWrapper.WriteInfoToEventLog("Send Apply HwCal Config");
            }

            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendHoldSweep))
            {
                DspChannel.Execute.Hold(HoldFunction);
                localAction.SetOff(ActionBitField.Flag.SendHoldSweep);
                MtELWrapper.WriteInfoToEventLog("Send System Hold Sweep");
            }

            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendUnHoldSweep))
            {
                DspChannel.Execute.UnHold(UnHoldFunction);
                localAction.SetOff(ActionBitField.Flag.SendUnHoldSweep);
                MtELWrapper.WriteInfoToEventLog("Send system UnHoldSweep.");
            }

            if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendTriggerSweep))
            {
                DspChannel.Execute.Trigger();
                localAction.SetOff(ActionBitField.Flag.SendTriggerSweep);
                MtELWrapper.WriteInfoToEventLog("Send system TriggerSweep.");
            }

            // The ALC offset coefficient bit is cleared even while CommandPendingFlag is set.
            if (localAction.AnyOn(ActionBitField.Flag.SendAlcOffsetCoefficient))
            {
                localAction.SetOff(ActionBitField.Flag.SendAlcOffsetCoefficient);
            }
            // this needs SendStartSweep
            if (localAction.AnyOn(ActionBitField.Flag.SendStartFunction) ||
                localAction.AnyOn(ActionBitField.Flag.SendStartSweep) || sendStartSweepCmd)
            {
                bool startFunctionSent = false;

                // If CommandPendingFlag has been set again, the start function bit stays pending,
                // while a requested restart can still be sent below.
                if (!CommandPendingFlag && localAction.AnyOn(ActionBitField.Flag.SendStartFunction))
                {
                    ConfigureStartFunction(StartFunction.Function, StartFunction.HardwareCalType);
                    startFunctionSent = true;
                    localAction.SetOff(ActionBitField.Flag.SendStartFunction);
                }

                if (localAction.AnyOn(ActionBitField.Flag.SendStartSweep) || sendStartSweepCmd)
                {
                    // A start function sent in this pass takes the place of the standard restart,
                    // and no restart is sent during SysCtrl.InitializationPhase. SendStartSweep is
                    // cleared in every case, so a skipped restart is not retried later.
                    if (!SysCtrl.InitializationPhase && !startFunctionSent)
                    {
                        // The restart goes to the DSP channel of the active channel number, not to
                        // the cached dspChannel.
                        SysCtrl.HamClass.DspChannelCollection.GetChannel((int)SysCtrl.ChannelCollection.ActiveChannelNumber).Execute.Start(DspConst.START_FUNCTION.STANDARD);
                        localAction.SetOff(ActionBitField.Flag.SendStartSweep);
                        MtELWrapper.WriteInfoToEventLog("Send System Start");
                    }

                    sendStartSweepCmd = false;
                    localAction.SetOff(ActionBitField.Flag.SendStartSweep);
                }
            }
        }

        /// <summary>
        /// Builds the rear-panel limit output. The output is always enabled, and the pass/fail
        /// level follows the polarity. Negative gives 0 on pass and 1 on fail; Positive gives 1 on
        /// pass and 0 on fail. Any other polarity leaves LimitPassFail at its default value.
        /// </summary>
        private AC_ManagedDspTypes.DspConst.AUX_IO_CONFIG GetLimitResult()
        {
            bool result = SysCtrl.SystemLimitController.OverallLimitTestResult;
            ILimitResultRearPanelOutput config = SysCtrl.SystemLimitController.RearPanelOutput;
            DspConst.AUX_IO_CONFIG send = new DspConst.AUX_IO_CONFIG();

            send.LimitPassFailEnable = Convert.ToUInt16(true);

            switch (config.Polarity)
            {
                case OutputPolarityEnum.Negative:
                    // On success --- send low
                    send.LimitPassFail = Convert.ToUInt16(!result);
                    break;
                case OutputPolarityEnum.Positive:
                    // On success --- send high
                    send.LimitPassFail = Convert.ToUInt16(result);
                    break;
            }
            return send;
        }

        /// <summary>
        /// Copies each identity field of the system configuration into its own 128-element uint
        /// array, one element per source element, and leaves unused tail elements at 0. The model
        /// name is copied as character codes, so a model named "AB" gives 65, 66, 0 and so on.
        /// Every source must have at most 128 elements, or the copy throws
        /// IndexOutOfRangeException.
        /// </summary>
        private DspConst.INSTRUMENT_SETTINGS GetInstrumentSettingConfig()
        {
            DspConst.INSTRUMENT_SETTINGS tmp = new DspConst.INSTRUMENT_SETTINGS();
            tmp.Serial_num = new uint[128];

            ISystemConfiguration config = SysCtrl.Configuration;
            int count;
            for (count = 0; count < config.SerialNum.Length; count++)
            {
                tmp.Serial_num[count] = config.SerialNum[count];
            }
            tmp.System_Model = new uint[128];
            string model = config.ModelType.ToString();

            for (int i = 0; i < model.Length; i++)
            {
                tmp.System_Model[i] = model[i];
            }

            tmp.Inst_pswd = new uint[128];
            for (int i = 0; i < config.InstrumentSettingPassword.Length; i++)
            {
                tmp.Inst_pswd[i] = config.InstrumentSettingPassword[i];
            }

            tmp.Admin_pswd = new uint[128];
            for (int i = 0; i < config.AdminPassword.Length; i++)
            {
                tmp.Admin_pswd[i] = config.AdminPassword[i];
            }

            tmp.KeyOne = new uint[128];
            for (int i = 0; i < config.KeyOne.Length; i++)
            {
                tmp.KeyOne[i] = config.KeyOne[i];
            }

            tmp.KeyTwo = new uint[128];
            for (int i = 0; i < config.KeyTwo.Length; i++)
            {
                tmp.KeyTwo[i] = config.KeyTwo[i];
            }

            tmp.Scramble = new uint[128];
            for (int i = 0; i < config.Scramble.Length; i++)
            {
                tmp.Scramble[i] = config.Scramble[i];
            }

            tmp.Option_str = new uint[128];
            for (int i = 0; i < config.OptionStr.Length; i++)
            {
                tmp.Option_str[i] = config.OptionStr[i];
            }
            return tmp;
        }

        /// <summary>
        /// Fills a 16-element table but looks only at channel index 0. If that channel is
        /// displayed, entry 0 becomes CHANNEL1; otherwise the whole table stays 0. Entries 1 to 15
        /// are always 0.
        /// </summary>
        private DspConst.ACTIVE_CHANNEL_CONFIG GetActiveChannelsConfig()
        {
            DspConst.ACTIVE_CHANNEL_CONFIG tmp = new DspConst.ACTIVE_CHANNEL_CONFIG();
            tmp.ActiveChannel = new uint[16];
            for (int i = 0; i < 1; i++)
            {
                if (!SysCtrl.ChannelCollection[(ChannelEnum)i].IsDisplay)
                {
                    break;
                }
                tmp.ActiveChannel[i] = (uint)DspConst.ACTIVE_CHANNEL.CHANNEL1;
            }
            return tmp;
        }

        /// <summary>
        /// Builds the measurement config sent for SendSystemConfig in both phases and for the 100
        /// MHz reference in PerformAction. It holds frequency and power limits, level status,
        /// trigger mode, type, edge and delay, gain ranging, the IF bandwidth enhancer, the clock
        /// reference and, on Fuji, six backplane trigger assignments.
        /// </summary>
        private DspConst.SYSTEM_MEAS_CONFIG GetSystemMeasConfig()
        {
            DspConst.SYSTEM_MEAS_CONFIG tmp = new DspConst.SYSTEM_MEAS_CONFIG();
            tmp.LowRcvrFreq = SysCtrl.Configuration.LowRcvrFreqFudge;
            tmp.HighRcvrFreq = SysCtrl.Configuration.HighRcvrFreqFudge;
            tmp.LowSrcFreq = SysCtrl.Configuration.LowSrcFreqFudge;
            tmp.HighSrcFreq = SysCtrl.Configuration.HighSrcFreqFudge;
            tmp.LowSysPwr = SysCtrl.Configuration.MinSrcPower;
            tmp.HighSysPwr = SysCtrl.Configuration.MaxSrcPower;
            tmp.Lvl_Status_En = Convert.ToUInt32(this.Diagnostics.HardwareCal.ApplySetup.LevelStatusOn);
            uint conNum;

            // External and Manual modes convert their own trigger type, and Continuous fixes it.
            // In PointTrigger, PXIe and InternalBusPXIe modes TriggerType keeps the default value
            // of the new struct.
            switch (SysCtrl.Trigger.TriggerMode)
            {
                case TriggerMode.External:
                    tmp.TriggerMode = DspConst.TRIGGER_MODE.EXTERNAL;
                    tmp.TriggerType = GetDSPTriggerType(SysCtrl.Trigger.ExternalTriggerType);
                    break;
                case TriggerMode.Continuous:
                    tmp.TriggerMode = DspConst.TRIGGER_MODE.CONTINUOUS;
                    tmp.TriggerType = DspConst.TRIGGER_TYPE.NOTHING; // fixed at NOTHING.
                    break;
                case TriggerMode.Manual:
                    tmp.TriggerMode = DspConst.TRIGGER_MODE.MANUAL;
                    tmp.TriggerType = GetDSPTriggerType(SysCtrl.Trigger.ManualTriggerType);
                    break;
                case TriggerMode.PointTrigger:
                    tmp.TriggerMode = DspConst.TRIGGER_MODE.POINTTRIGGER;
                    break;
                case TriggerMode.PXIe:
                    tmp.TriggerMode = DspConst.TRIGGER_MODE.PXIE;
                    break;
                case TriggerMode.InternalBusPXIe:
                    tmp.TriggerMode = DspConst.TRIGGER_MODE.INTERNALBUSPXIE;
                    break;
            }
            tmp.PXIeLineSelection = (uint)SysCtrl.Trigger.BackplaneLineSelection;
            if (SysCtrl.Trigger.TriggerPostiveEdge)
            {
                tmp.Ext_Trig_Edge = DspConst.EXT_TRIG_EDGE_TYPE.POSITIVE;
            }
            else
            {
                tmp.Ext_Trig_Edge = DspConst.EXT_TRIG_EDGE_TYPE.NEGATIVE;
            }

            tmp.Trig_Delay = SysCtrl.Trigger.TriggerDelay;
            tmp.GainRangingEn = this.Diagnostics.TroubleShooting.SamplerBounceBit;
            if (SysCtrl.IsIFBWEnhancer)
            {
                tmp.IFBW_Enhance_En = (uint)1;
            }
            else
            {
                tmp.IFBW_Enhance_En = (uint)0;
            }

            // The clock reference uses the 100 MHz selection on Fuji and the 10 MHz selection on
            // RodeoZ. Both are coded Internal 0, ExternalIn 1, ExternalOut 2, and other models
            // send 0.
            conNum = 0;
            if (SysCtrl.NIVNAModel == NIVNAModel.Fuji)
            {
                switch (SysCtrl.HundredMHzRefConnection)
                {
                    case HundredMHzReference.Internal:
                        conNum = (uint)0;
                        break;
                    case HundredMHzReference.ExternalIn:
                        conNum = (uint)1;
                        break;
                    case HundredMHzReference.ExternalOut:
                        conNum = (uint)2;
                        break;
                    default:
                        break;
                }
            }
            else if (SysCtrl.NIVNAModel == NIVNAModel.RodeoZ)
            {
                switch (SysCtrl.TenMHzRefConnection)
                {
                    case TenMHzReference.Internal:
                        conNum = (uint)0;
                        break;
                    case TenMHzReference.ExternalIn:
                        conNum = (uint)1;
                        break;
                    case TenMHzReference.ExternalOut:
                        conNum = (uint)2;
                        break;
                    default:
                        break;
                }
            }
            tmp.Clock_Reference = conNum;

            if (SysCtrl.NIVNAModel == NIVNAModel.Fuji)
            {
                // Fuji only: the internal trigger source is 1 for PXIe and 0 for InternalBusPXIe,
                // and keeps its default value in any other mode.
                switch (SysCtrl.Trigger.TriggerMode)
                {
                    case TriggerMode.PXIe:
                        tmp.InternalTriggerSource = 1;
                        break;
                    case TriggerMode.InternalBusPXIe:
                        tmp.InternalTriggerSource = 0;
                        break;
                }

                // The six slots are filled in swapped pairs: slot 0 takes Trigger_1, slot 1
                // Trigger_0, slot 2 Trigger_3, slot 3 Trigger_2, slot 4 Trigger_5 and slot 5
                // Trigger_4. Each line and type is narrowed to a byte; the fallback values 9 and
                // 100 fit.
                tmp.Ext_Trigger = new AC_ManagedDspTypes.DspConst.EXT_TRIGGER_STRUCT[6];

                tmp.Ext_Trigger[0].ExtTrigLine = (byte)GetTriggerLine(SysCtrl.Trigger.TriggerAssignmentCollection[Triggers.Trigger_1].TriggerLine);
                tmp.Ext_Trigger[0].ExtTrigType = (byte)GetTriggerType(SysCtrl.Trigger.TriggerAssignmentCollection[Triggers.Trigger_1].TriggerLineType);

                tmp.Ext_Trigger[1].ExtTrigLine = (byte)GetTriggerLine(SysCtrl.Trigger.TriggerAssignmentCollection[Triggers.Trigger_0].TriggerLine);
                tmp.Ext_Trigger[1].ExtTrigType = (byte)GetTriggerType(SysCtrl.Trigger.TriggerAssignmentCollection[Triggers.Trigger_0].TriggerLineType);

                tmp.Ext_Trigger[2].ExtTrigLine = (byte)GetTriggerLine(SysCtrl.Trigger.TriggerAssignmentCollection[Triggers.Trigger_3].TriggerLine);
                tmp.Ext_Trigger[2].ExtTrigType = (byte)GetTriggerType(SysCtrl.Trigger.TriggerAssignmentCollection[Triggers.Trigger_3].TriggerLineType);

                tmp.Ext_Trigger[3].ExtTrigLine = (byte)GetTriggerLine(SysCtrl.Trigger.TriggerAssignmentCollection[Triggers.Trigger_2].TriggerLine);
                tmp.Ext_Trigger[3].ExtTrigType = (byte)GetTriggerType(SysCtrl.Trigger.TriggerAssignmentCollection[Triggers.Trigger_2].TriggerLineType);

                tmp.Ext_Trigger[4].ExtTrigLine = (byte)GetTriggerLine(SysCtrl.Trigger.TriggerAssignmentCollection[Triggers.Trigger_5].TriggerLine);
                tmp.Ext_Trigger[4].ExtTrigType = (byte)GetTriggerType(SysCtrl.Trigger.TriggerAssignmentCollection[Triggers.Trigger_5].TriggerLineType);

                tmp.Ext_Trigger[5].ExtTrigLine = (byte)GetTriggerLine(SysCtrl.Trigger.TriggerAssignmentCollection[Triggers.Trigger_4].TriggerLine);
                tmp.Ext_Trigger[5].ExtTrigType = (byte)GetTriggerType(SysCtrl.Trigger.TriggerAssignmentCollection[Triggers.Trigger_4].TriggerLineType);

            }
            return tmp;
        }

        /// <summary>
        /// Maps a PXI line role to the DSP external trigger type. Input maps to TAKESWEEP, and each
        /// output role maps to its own DSP value. Any other value returns 100.
        /// </summary>
        private int GetTriggerType(MTEnum.TriggerPXILineType pxilineType)
        {
            int pxilineNum = 100;
            switch (pxilineType)
            {
                case TriggerPXILineType.Input:
                    pxilineNum = (int)DspConst.EXT_TRIG_TYPE.TAKESWEEP;
                    break;
                case TriggerPXILineType.Output_SweepComplete:
                    pxilineNum = (int)DspConst.EXT_TRIG_TYPE.SWEEPCOMPLETE;
                    break;
                case TriggerPXILineType.Output_EndOfSeg:
                    pxilineNum = (int)DspConst.EXT_TRIG_TYPE.ENDOFSEGMENT;
                    break;
                case TriggerPXILineType.Output_PortSwapComplete:
                    pxilineNum = (int)DspConst.EXT_TRIG_TYPE.PORTSWAPCOMPLETE;
                    break;
                case TriggerPXILineType.Output_Busy:
                    pxilineNum = (int)DspConst.EXT_TRIG_TYPE.BUSYSENDING;
                    break;
            }
            return pxilineNum;
        }

        private int GetTriggerLine(MTEnum.BackPlaneTriggerLines triggerLine)
        {
            int triggerNumber = 9;
            switch (triggerLine)
            {
                case MTEnum.BackPlaneTriggerLines.BackPlaneTrigger0:
                    triggerNumber = (int)DspConst.EXTTRIG_PXI_LINE.PXI_TRIG_LINE0;
                    break;
                case MTEnum.BackPlaneTriggerLines.BackPlaneTrigger1:
                    triggerNumber = (int)DspConst.EXTTRIG_PXI_LINE.PXI_TRIG_LINE1;
                    break;
                case MTEnum.BackPlaneTriggerLines.BackPlaneTrigger2:
                    triggerNumber = (int)DspConst.EXTTRIG_PXI_LINE.PXI_TRIG_LINE2;
                    break;
                case MTEnum.BackPlaneTriggerLines.BackPlaneTrigger3:
                    triggerNumber = (int)DspConst.EXTTRIG_PXI_LINE.PXI_TRIG_LINE3;
                    break;
                case MTEnum.BackPlaneTriggerLines.BackPlaneTrigger4:
                    triggerNumber = (int)DspConst.EXTTRIG_PXI_LINE.PXI_TRIG_LINE4;
                    break;
                case MTEnum.BackPlaneTriggerLines.BackPlaneTrigger5:
                    triggerNumber = (int)DspConst.EXTTRIG_PXI_LINE.PXI_TRIG_LINE5;
                    break;
                case MTEnum.BackPlaneTriggerLines.BackPlaneTrigger6:
                    triggerNumber = (int)DspConst.EXTTRIG_PXI_LINE.PXI_TRIG_LINE6;
                    break;
                case MTEnum.BackPlaneTriggerLines.BackPlaneTrigger7:
                    triggerNumber = (int)DspConst.EXTTRIG_PXI_LINE.PXI_TRIG_LINE7;
                    break;
                case MTEnum.BackPlaneTriggerLines.PXIStar:
                    triggerNumber = (int)DspConst.EXTTRIG_PXI_LINE.PXI_TRIG_STAR;
                    break;
                case MTEnum.BackPlaneTriggerLines.PXIClock:
                case MTEnum.BackPlaneTriggerLines.PXITGate:
                    triggerNumber = (int)DspConst.EXTTRIG_PXI_LINE.PXI_TRIG_LINE9;
                    break;
            }
            return triggerNumber;
        }

        /// <summary>
        /// Unmatched values fall back to SWEEPONLY, the same result as SweepTrigger.
        /// </summary>
        private DspConst.TRIGGER_TYPE GetDSPTriggerType(ObneTec.MTEnum.TriggerType triggerType)
        {
            DspConst.TRIGGER_TYPE type = DspConst.TRIGGER_TYPE.SWEEPONLY;
            switch (triggerType)
            {
                case TriggerType.SweepAndPointTrigger:
                    type = DspConst.TRIGGER_TYPE.SWEEPANDOINT;
                    break;
                case TriggerType.SweepTrigger:
                    type = DspConst.TRIGGER_TYPE.SWEEPONLY;
                    break;
                case TriggerType.PointTrigger:
                    type = DspConst.TRIGGER_TYPE.POINTONLY;
                    break;
                case TriggerType.Smart:
                    type = DspConst.TRIGGER_TYPE.SMART;
                    break;
            }
            return type;
        }

        /// <summary>
        /// Sends power cal data in dsp input form
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        protected AC_ManagedDspTypes.DspConst.FLAT_PWR_CAL_CONFIG GetFlatPowerCalConfig(string filename)
        {
            // Loads the named cal file through the flat test port of the StartFunction channel and
            // port. It then copies what the load left in the control's TempFPCCalData: time stamp,
            // version, point count, offsets, frequencies and checksum. The port lookup sits
            // outside the try, so its errors reach the caller. A failure inside the try is logged,
            // and the partly filled struct is still returned.
            DspConst.FLAT_PWR_CAL_CONFIG tmp = new DspConst.FLAT_PWR_CAL_CONFIG();

            //Port from the flatPowerCal --FlatTestPort object
            IFlatTestPortCalibration flatPowerCal = ((IApplication)SysCtrl.ChannelCollection[(MTEnum.ChannelEnum)StartFunction.ChannelEnum].TransmisionReflection).LinearFrequencySweep.PortPowerCollection[(MTEnum.PortNumberEnum)StartFunction.Port].FlatTestPort;
            try
            {
                //Load data PowerCal file and set data into dsp
                ((FlatTestPortCalibration)flatPowerCal).loadSingleCalDataFileToDSP(filename);

                // The values are read from the control's temporary data after the load, not parsed
                // from the file here.
                IFPCCalData flatPowerCalData = ((FlatTestPortCalControl)this.Diagnostics.HardwareCal.FlatTestPortCalCtrl).TempFPCCalData;

                tmp.time_stamp.Year = flatPowerCalData.TimeStamp.Year;
                tmp.time_stamp.Month = flatPowerCalData.TimeStamp.Month;
                tmp.time_stamp.Date = flatPowerCalData.TimeStamp.Date;
                tmp.time_stamp.Hour = flatPowerCalData.TimeStamp.Hour;
                tmp.time_stamp.Minute = flatPowerCalData.TimeStamp.Minute;
                tmp.time_stamp.Second = flatPowerCalData.TimeStamp.Second;

                tmp.fpc_Ver = flatPowerCalData.Fpc_ver;
                tmp.dataPoint = flatPowerCalData.DataPoint;

                //Initialize the array 
                tmp.pwr_offset_tbl = new float[25002];
                // Both tables hold 25002 entries, so DataPoint must not exceed 25002, or the copy
                // throws inside the try.
                tmp.freq = new double[25002];

                for (int index = 0; index < flatPowerCalData.DataPoint; index++)
                {
                    tmp.pwr_offset_tbl[index] = flatPowerCalData.Pwr_offset_tbl[index];
                    tmp.freq[index] = flatPowerCalData.Freq[index];
                }

                tmp.Checksum = flatPowerCalData.CheckSum;
            }
            catch (Exception e)
            {
                //Send message to output Log
                MtELWrapper.WriteErrorToEventLog("Error in GetFlatPowerCalConfig : " + e.Message);
            }
            return tmp;
        }

        /// <summary>
        /// Sends power cal data in dsp input form
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        protected AC_ManagedDspTypes.DspConst.LINEAR_CAL_CONFIG GetLinearPowerCalConfig(string filename)
        {
            // Uses the same load-then-copy scheme as the flatness loader, for the linearity cal of
            // the StartFunction channel and port. The frequency and power point counts and the
            // start and stop power are copied alongside the table.
            DspConst.LINEAR_CAL_CONFIG tmp = new DspConst.LINEAR_CAL_CONFIG();

            //Port from the linearPowerCal --LinearPowerCalFreqPoint object
            ILinearPowerCalibration linearPowerCal = SysCtrl.ChannelCollection[(MTEnum.ChannelEnum)StartFunction.ChannelEnum].TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[(MTEnum.PortNumberEnum)StartFunction.Port].LinearPowerCal;
            try
            {
                //Load data PowerCal file and set data into dsp
                ((LinearPowerCal)linearPowerCal).loadSingleCalDataFileToDSP(filename);

                ILPCCalData linearPowerCalData = ((LinearPowerCalControl)this.Diagnostics.HardwareCal.LinearPowerCalCtrl).TempLPCCalData;

                tmp.time_stamp.Year = linearPowerCalData.TimeStamp.Year;
                tmp.time_stamp.Month = linearPowerCalData.TimeStamp.Month;
                tmp.time_stamp.Date = linearPowerCalData.TimeStamp.Date;
                tmp.time_stamp.Hour = linearPowerCalData.TimeStamp.Hour;
                tmp.time_stamp.Minute = linearPowerCalData.TimeStamp.Minute;
                tmp.time_stamp.Second = linearPowerCalData.TimeStamp.Second;

                tmp.lpc_Ver = linearPowerCalData.Lpc_ver;

                tmp.numFreqPts = (int)linearPowerCalData.NumFreqPts;
                tmp.power_Pts = (int)linearPowerCalData.PowerPoints;
                tmp.power_start = linearPowerCalData.StartPower;
                tmp.power_stop = linearPowerCalData.StopPower;

                // Sized from the DspConst maximums, so NumFreqPts times PowerPoints must fit in
                // max frequency points times max power points, and NumFreqPts must fit in max
                // frequency points.
                tmp.pwr_offset_tbl = new float[DspConst.GetMaxPwrSwpCalFreqPts() * DspConst.GetMaxPwrSwpCalPwrPts()];
                tmp.datafreq = new double[DspConst.GetMaxPwrSwpCalFreqPts()];

                for (int index = 0; index < linearPowerCalData.NumFreqPts; index++)
                {
                    tmp.datafreq[index] = linearPowerCalData.DataFreq[index];
                    // The same index is used on both tables: power index + PowerPoints × frequency
                    // index. With 3 power points, frequency 2 and power 1 go to entry 1 + 3 × 2 =
                    // 7.
                    for (int count = 0; count < linearPowerCalData.PowerPoints; count++)
                    {
                        // [Pwr][Freq] ordering is assumed
                        tmp.pwr_offset_tbl[count + linearPowerCalData.PowerPoints * index] = linearPowerCalData.Pwr_offset_tbl[(int)(count + linearPowerCalData.PowerPoints * index)];
                    }
                }
                
                tmp.Checksum = linearPowerCalData.CheckSum;
            }
            catch (Exception e)
            {
                //Send message to output Log
                MtELWrapper.WriteErrorToEventLog("Error in GetFlatPowerCalConfig : " + e.Message);
            }

            return tmp;
        }

        /// <summary>
        /// Only the ALC apply switch is set. All other fields keep their defaults.
        /// </summary>
        private DspConst.APPLY_HW_CAL_CONFIG GetApplyHwConfig()
        {
            DspConst.APPLY_HW_CAL_CONFIG tmp = new DspConst.APPLY_HW_CAL_CONFIG();

            if (this.Diagnostics.HardwareCal.ApplySetup.ApplyAlcCal)
            {
                tmp.Apply_ALC_Cal = (uint)DspConst.OFF_ON.ON;
            }
            else
            {
                tmp.Apply_ALC_Cal = (uint)DspConst.OFF_ON.OFF;
            }
            return tmp;
        }

        /// <summary>
        /// Packs the port attenuators as ref port 1, ref port 2, test port 1, test port 2, then
        /// copies the hold-state bias tee, RF, force-off switches and hold power.
        /// </summary>
        private DspConst.HW_CONFIG GetHwConfig()
        {
            DspConst.HW_CONFIG tmp = new DspConst.HW_CONFIG();

            tmp.atten = new uint[4];

            //Serialize the attenuation into an array: reference attenuators first, then test attenuators
            for (int i = 0; i < 2; i++)
            {
                for (int k = 0; k < 2; k++)
                {
                    //Reference
                    if (i == 0)
                    {
                        tmp.atten[k] = (uint)SysCtrl.SystemPortCollection[(PortNumberEnum)k].Attenuation.RefAttenuator;
                    }
                    else //Test
                    {
                        // For i = 1, the index i + k + 1 gives 2 for port 1 and 3 for port 2,
                        // placed after the reference entries 0 and 1.
                        tmp.atten[i + k + 1] = (uint)SysCtrl.SystemPortCollection[(PortNumberEnum)k].Attenuation.TestAttenuator;
                    }
                }
            }

            if (SysCtrl.HoldSetup.HoldCondition.BiasTee)
            {
                tmp.BiasTee = (uint)DspConst.OFF_ON.ON;
            }
            else
            {
                tmp.BiasTee = (uint)DspConst.OFF_ON.OFF;
            }

            // The force-off flags exist only on the concrete HoldCondition, so this cast throws if
            // HoldSetup holds another implementation.
            if (((HoldCondition)SysCtrl.HoldSetup.HoldCondition).ForceBiasTee)
            {
                tmp.Force_BiasTee_Off = (uint)DspConst.OFF_ON.ON;
            }
            else
            {
                tmp.Force_BiasTee_Off = (uint)DspConst.OFF_ON.OFF;
            }

            if (SysCtrl.HoldSetup.HoldCondition.RF)
            {
                tmp.RF = (uint)DspConst.OFF_ON.ON;
            }
            else
            {
                tmp.RF = (uint)DspConst.OFF_ON.OFF;
            }

            if (((HoldCondition)SysCtrl.HoldSetup.HoldCondition).ForceRFOff)
            {
                tmp.Force_RF_Off = (uint)DspConst.OFF_ON.ON;
            }
            else
            {
                tmp.Force_RF_Off = (uint)DspConst.OFF_ON.OFF;
            }

            tmp.Hold_Src1_Power = SysCtrl.HoldSetup.HoldCondition.HoldPower;
            return tmp;
        }

        /// <summary>
        /// Determine AdjustFreqs();
        /// currently can only input no parameters
        /// </summary>
        /// <exception cref="Exception"></exception>
        public void AdjustFreqs()
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// Determine the AdjustFreqs(double min, double max);
        /// cannot be currently used
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <exception cref="Exception"></exception>
        public void AdjustFreqs(double min, double max)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// Determine AdjustMinMaxFreqs(double min, double max)
        /// currently cannot be used.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <exception cref="Exception"></exception>
        public void AdjustMinMaxFreqs(double min, double max)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// Queue list of post processing
        /// </summary>
        /// <exception cref="Exception"></exception>
        public Queue<IIPostProcessingControl> ProcessingQueue
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        #endregion

        #region Constructor --- seralization Constructor


        #endregion --- seralization constructor
        /// <summary>
        /// Restores only the seven values that GetObjectData writes. A missing key or a wrong type
        /// is logged and rethrown. The DSP channel fields are refilled lazily by DspChannel and
        /// DspChannels. localAction, busyObject and mobius2 are not set by this constructor.
        /// </summary>
        private SystemAction(SerializationInfo info, StreamingContext context)
        {
            try
            {
                inputPendingFlag = info.GetBoolean("InputPendingFlag");
                commandPendingFlag = info.GetBoolean("CommandPendingFlag");
                actionBitField = (ActionBitField)info.GetValue("ActionBitField", typeof(ActionBitField));
                startFunction = (HwCalStartFunction)info.GetValue("StartFunction", typeof(HwCalStartFunction));
                stopFunction = (DspConst.STOP_FUNCTION)info.GetValue("StopFunction", typeof(DspConst.STOP_FUNCTION));
                holdFunction = (DspConst.HOLD_FUNCTION)info.GetValue("HoldFunction", typeof(DspConst.HOLD_FUNCTION));
                unHoldFunction = (DspConst.UNHOLD_FUNCTION)info.GetValue("UnHoldFunction", typeof(DspConst.UNHOLD_FUNCTION));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog(ex.Message);
                throw; // Re-throw so caller knows exception happened.
            }
        }
        #region Constructor
        public SystemAction(IIApplicationAccessPoint AppObjects, ISystemControl sysCtrl)
            :
            base(sysCtrl)
        {
            // ActionFlag and LocalAction start as separate empty bit fields. Execute moves bits
            // from the first to the second and back. The cached DSP channel is channel 1, and
            // mobius2 comes from the HamFactory data filter.
            ActionFlag = new ActionBitField(ActionBitField.Flag.Clear);
            StartFunction = new HwCalStartFunction();
            LocalAction = new ActionBitField(ActionBitField.Flag.Clear);
            busyObject = new ActionBusyObject();
            dspChannels = SysCtrl.HamClass.DspChannelCollection;
            dspChannel = dspChannels.GetChannel(1);
            mobius2 = SysCtrl.HamClass.HamFactory.GetDifClass().GetDataFilter();
        }

        public SystemAction(ISystemControl sysCtrl)
            :
            base(sysCtrl)
        {
            // Builds the same state as the other public constructor.
            ActionFlag = new ActionBitField(ActionBitField.Flag.Clear);
            StartFunction = new HwCalStartFunction();
            LocalAction = new ActionBitField(ActionBitField.Flag.Clear);
            busyObject = new ActionBusyObject();
            dspChannels = SysCtrl.HamClass.DspChannelCollection;
            dspChannel = dspChannels.GetChannel(1);
            mobius2 = SysCtrl.HamClass.HamFactory.GetDifClass().GetDataFilter();
        }
        #endregion

        /// <summary>
        /// Stores the hw cal configuration data.
        /// </summary>
        public HwCalStartFunction StartFunction
        {
            get
            {
                return startFunction;
            }
            set
            {
                startFunction = value;
            }
        }

        /// <summary>
        /// (From Rev C) Stores the stop setting
        /// </summary>
        public DspConst.STOP_FUNCTION StopFunction
        {
            get
            {
                return stopFunction;
            }
            set
            {
                stopFunction = value;
            }
        }

        /// <summary>
        /// (From Rev C) Hold setting
        /// </summary>
        public DspConst.HOLD_FUNCTION HoldFunction
        {
            get
            {
                return holdFunction;
            }
            set
            {
                holdFunction = value;
            }
        }

        /// <summary>
        /// (From Rev C) UnHold setting
        /// </summary>
        public DspConst.UNHOLD_FUNCTION UnHoldFunction
        {
            get
            {
                return unHoldFunction;
            }
            set
            {
                unHoldFunction = value;
            }
        }
        /// <summary>
        /// Aborts Automatic IF cal.
        /// </summary>
        /// <param name="dspChannel">Pass dspChannel as input parameter.</param>
        /// <returns>Returns the local action.</returns>
        private ActionBitField AbortIFCal(IDspChannel dspChannel)
        {
            // Aborts the IF cal, then takes any bits set in ActionFlag since Execute took its
            // snapshot. If a stop function is among them, it is sent on the given channel and
            // StopFunction is reset to STOP. The other bits are returned for Execute to apply to
            // localAction.
            this.Diagnostics.HardwareCal.IFCal.AbortCal();

            ActionBitField localAction = new ActionBitField(ActionFlag.GetAndClearField());

            if (localAction.AnyOn(ActionBitField.Flag.SendStopFunction))
            {
                dspChannel.Execute.Stop(StopFunction);
                localAction.SetOff(ActionBitField.Flag.SendStopFunction);
                StopFunction = DspConst.STOP_FUNCTION.STOP;
            }
            return localAction;
        }


        /// <summary>
        /// Runs one queued pass, and does work only when CommandPendingFlag is set. InPwrUpSelfTest
        /// selects the self-test phase; after that, sendInit chooses PerformAction over the
        /// one-time initialization pass. The busy flag and the Busy signal are held for the whole
        /// pass. The finally block releases them and returns leftover bits to ActionFlag, so a
        /// throwing phase does not lose requests.
        /// </summary>
        public void Execute()
        {
            MtELWrapper.WriteInfoToEventLog("Entering SystemAction.");

            // Bits taken here are handled in this pass. Bits set in ActionFlag after this point
            // wait for the next pass, unless AbortIFCal takes them early.
            LocalAction.SetMask(ActionFlag.GetAndClearField());

            try
            {
                //Busy is called in the begining because we want to take the flag off in our finally block
                // which always gets executed.  If we free the flag when busy flag if freed and an exception
                // happens it may never be cleared.  That would be bad.
                ((ActionBusyObject)BusyObject).IsBusy = true;

                BusyObject.Busy.Reset();

                if (CommandPendingFlag)
                {
                    // Cleared before any phase runs, which is what lets the phase methods'
                    // !CommandPendingFlag checks pass. A new Enqueue during the pass sets it
                    // again.
                    CommandPendingFlag = false;

                    if (InPwrUpSelfTest)
                    {
                        PerformPowerUpSelfTest(ref localAction);
                    }
                    else if (sendInit)
                    {
                        // During a user-triggered automatic IF cal, three cases are handled. A
                        // held STOP_IF_AUTO_CAL stop is sent at once. A pending AUTOIF_CAL start
                        // is left for PerformAction. Any other request aborts the IF cal first.
                        // PerformAction then runs in all three cases.
                        if (ISysCtrl.SystemState == SystemStateEnum.AutomaticIFCalInProgress && ((IFCal)this.Diagnostics.HardwareCal.IFCal).CalType == IFCalType.UserTrigger)
                        {
                            if (StopFunction == DspConst.STOP_FUNCTION.STOP_IF_AUTO_CAL && localAction.AnyOn(ActionBitField.Flag.SendStopFunction))
                            {
                                DspChannel.Execute.Stop(StopFunction);
                                localAction.SetOff(ActionBitField.Flag.SendStopFunction);
                                StopFunction = DspConst.STOP_FUNCTION.STOP;
                                MtELWrapper.WriteInfoToEventLog("Send System StopFunction,Auto IF cal aborted ****.");
                            }
                            else if (StartFunction.Function == DspConst.START_FUNCTION.AUTOIF_CAL && localAction.AnyOn(ActionBitField.Flag.SendStartFunction))
                            {
                                MtELWrapper.WriteInfoToEventLog("inside system start auto if cal function.");
                            }

                            else
                            {
                                ActionBitField tempLocalAction;
                                tempLocalAction = AbortIFCal(this.dspChannel);
                                localAction.SetMask(tempLocalAction.Mask);
                                MtELWrapper.WriteInfoToEventLog("Inside system final else- abort autoIF.");
                            }
                        }
                        PerformAction(ref localAction);
                    }
                    else
                    {
                        PerformActionInitializationPhase(ref localAction);
                    }

                }
            }
            finally
            {
                //Cleanup - does not need to be within any of the error condition checking above
                ActionFlag.SetMask(localAction.GetAndClearField());
                ((ActionBusyObject)BusyObject).IsBusy = false;

                // Signalled last, after the busy flag is cleared and the leftover bits are back in
                // ActionFlag, so a waiter woken here sees the final state.
                BusyObject.Busy.Set();
                MtELWrapper.WriteInfoToEventLog("Exiting SystemAction.");
            }
        }

        private void handleUpdateRcvrFreqListAction()
        {
            // Only RodeoZ and Fuji clear the bit here. For other models the caller clears it.
            if (SysCtrl.NIVNAModel == NIVNAModel.RodeoZ || SysCtrl.NIVNAModel == NIVNAModel.Fuji)
            {
                localAction.SetOff(ActionBitField.Flag.UpdateRcvrFreqList);
            }
        }

        /// <summary>
        /// Classifies the two internal sources of channel index 0 by their auto and active flags.
        /// Auto takes precedence: both auto gives Source1AndSource2Auto whatever is active, and one
        /// auto reports whether the other source is active. With neither auto, the result says
        /// which sources are active; for example, only source 2 active gives
        /// Source2ActiveWithout1stSourceActive. The ref argument is only written.
        /// </summary>
        private void getInternalSourceStatus(ref InternalSourceStatus internalSourceStatus)
        {
            bool source1Auto = false;
            bool source2Auto = false;
            bool source1Active = false;
            bool source2Active = false;

            source1Auto = SysCtrl.ChannelCollection[((ChannelEnum)0)].InternalSrcControl[IntSrcEnum.IS1].IsAuto;
            source2Auto = SysCtrl.ChannelCollection[((ChannelEnum)0)].InternalSrcControl[IntSrcEnum.IS2].IsAuto;
            source1Active = SysCtrl.ChannelCollection[((ChannelEnum)0)].InternalSrcControl[IntSrcEnum.IS1].IsActive;
            source2Active = SysCtrl.ChannelCollection[((ChannelEnum)0)].InternalSrcControl[IntSrcEnum.IS2].IsActive;

            if (source1Auto && source2Auto)
            {
                internalSourceStatus = InternalSourceStatus.Source1AndSource2Auto;
                return;
            }
            else if ((source1Auto == true) && (source2Auto == false))
            {
                if (source2Active == true)
                {
                    internalSourceStatus = InternalSourceStatus.Source1AutoWith2ndSourceActive;
                    return;
                }
                else
                {
                    internalSourceStatus = InternalSourceStatus.Source1AutoWithout2ndSourceActive;
                    return;
                }
            }
            else if ((source1Auto == false) && (source2Auto == true))
            {
                if (source1Active == true)
                {
                    internalSourceStatus = InternalSourceStatus.Source2AutoWith1stSourceActive;
                    return;
                }
                else
                {
                    internalSourceStatus = InternalSourceStatus.Source2AutoWithout1stSourceActive;
                    return;
                }
            }
            else if ((source1Auto == false) && (source2Auto == false))
            {
                if (source1Active == true)
                {
                    if (source2Active == true)
                    {
                        internalSourceStatus = InternalSourceStatus.Source1AndSource2AllActive;
                        return;
                    }
                    else
                    {
                        internalSourceStatus = InternalSourceStatus.Source1ActiveWithout2ndSourceActive;
                        return;
                    }
                }
                else
                {
                    if (source2Active == true)
                    {
                        internalSourceStatus = InternalSourceStatus.Source2ActiveWithout1stSourceActive;
                        return;
                    }
                    else
                    {
                        internalSourceStatus = InternalSourceStatus.Source1AndSource2AllInactive;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the multiplier, divisor and offset from the first multiple-source entry of the
        /// active application. Source 1 and source 2 terms come from the Src1 equation, and
        /// receiver terms from the IS1 entry of the RCVR equation. Multipliers are narrowed to
        /// float. With no multiple-source control, the new object is returned with no fields set.
        /// </summary>
        private MultipleSourceEquationData getMultipleSourceEquationData()
        {
            MultipleSourceEquationData tmpMultipleSourceEquationData;
            tmpMultipleSourceEquationData = new MultipleSourceEquationData();
            IMultipleSourceControl tmpMultipleSourceControl = (IMultipleSourceControl)SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.MultipleSource;
            if (tmpMultipleSourceControl != null)
            {
                tmpMultipleSourceEquationData.fSrc1Multiplier = (float)tmpMultipleSourceControl[0].MSEquations[(MSEqnSrc.Src1)][(MTEnum.SrcEnum.IS1)].Multiplier;
                tmpMultipleSourceEquationData.fSrc2Multiplier = (float)tmpMultipleSourceControl[0].MSEquations[(MSEqnSrc.Src1)][(MTEnum.SrcEnum.IS2)].Multiplier;
                tmpMultipleSourceEquationData.fReceiverMultiplier = (float)tmpMultipleSourceControl[0].MSEquations[(MSEqnSrc.RCVR)][(MTEnum.SrcEnum.IS1)].Multiplier;
                tmpMultipleSourceEquationData.fSrc1Divisor = tmpMultipleSourceControl[0].MSEquations[(MSEqnSrc.Src1)][(MTEnum.SrcEnum.IS1)].Divisor;
                tmpMultipleSourceEquationData.fSrc2Divisor = tmpMultipleSourceControl[0].MSEquations[(MSEqnSrc.Src1)][(MTEnum.SrcEnum.IS2)].Divisor;
                tmpMultipleSourceEquationData.fReceiverDivisor = tmpMultipleSourceControl[0].MSEquations[(MSEqnSrc.RCVR)][(MTEnum.SrcEnum.IS1)].Divisor;
                tmpMultipleSourceEquationData.fSrc1Offset = tmpMultipleSourceControl[0].MSEquations[(MSEqnSrc.Src1)][(MTEnum.SrcEnum.IS1)].Offset;
                tmpMultipleSourceEquationData.fSrc2Offset = tmpMultipleSourceControl[0].MSEquations[(MSEqnSrc.Src1)][(MTEnum.SrcEnum.IS2)].Offset;
                tmpMultipleSourceEquationData.fReceiverOffset = tmpMultipleSourceControl[0].MSEquations[(MSEqnSrc.RCVR)][(MTEnum.SrcEnum.IS1)].Offset;
            }
            return tmpMultipleSourceEquationData;
        }

        /// <summary>
        /// Configure the DSP for different operations.
        /// </summary>
        /// <param name="function">DSP_CONST.START_FUNCTION: START, FREQ_CAL, IF_CAL, POWER_CAL, etc.</param>
        /// <exception cref="Exception"></exception>
        private void ConfigureStartFunction(AC_ManagedDspTypes.DspConst.START_FUNCTION function, ObneTec.MTEnum.HardwareCalEnum hwdWareCalType)
        {
            // The path depends on CalInProgress. With a cal in progress, the method returns at
            // once during a frequency-list or power cal, and drops the request if ActionHelper
            // rejects the state. Otherwise it dispatches on the function, first clearing every
            // channel queue when the state is Incomplete. With no cal in progress, it starts
            // troubleshooting if that state is active, else a STANDARD sweep.
            SystemStateEnum systemState = SysCtrl.SystemState;
            if (this.Diagnostics.HardwareCal.CalInProgress)
            {
                if (systemState == SystemStateEnum.FrequencyListCalInProgress || systemState == SystemStateEnum.PowerCalInProgress)
                {
                    return;

                }

                if (ActionHelper.CheckIfValidHardwareCalState(systemState))
                {
                    if (systemState == SystemStateEnum.Incomplete)
                    {
                        //clear the queue to allow any error messages to be displayed for the front panel interface.
                        for (ChannelEnum i = ChannelEnum.Channel1; i < (ChannelEnum)IntMTConstants.MaxChannels; i++)
                        {
                            SysCtrl.HamClass.ClearChannelQueue(i);
                        }
                    }

                    DspConst.TIME_STAMP_STRUCT dspTimeStamp = new DspConst.TIME_STAMP_STRUCT();
                    ITimeStamp timeStamp = null;

                    switch (function)
                    {
                        case DspConst.START_FUNCTION.FLATTNESS_CAL:
                            timeStamp = ((HardwareCalStatus)SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.LinearFrequencySweep.PortPowerCollection.CurrentPort.FlatTestPort.CalInfo).DspTimeStamp;
                            dspTimeStamp = ActionHelper.GetTimeStamp(timeStamp);

                            //based on which flavor of power meter create the object
                            try
                            {
                                // m_powerMeter is fetched only while it is null, so one meter,
                                // from whichever manager created it first, is reused by later
                                // flatness, linearity, ALC and LO cals. Any failure is rethrown as
                                // a PowerMeterProblem VNASystemException that leaves this method.
                                if (m_sensorManager == null)
                                {
                                    m_sensorManager = new USBPowerSensorManager();
                                }
                                if (this.m_powerMeter == null)
                                {
                                    m_powerMeter = m_sensorManager.GetPowerMeterForCalibration();
                                }
                            }
                            catch (Exception)
                            {
                                throw new VNASystemException(ExceptionEnum.PowerMeterProblem, "Either the PowerMeter is not connected or there is a problem communicating with it", "Power Meter error");
                            }

                            // Nothing runs unless both the meter and m_powerCalFrequencySweep
                            // exist and are the concrete PowerCalFrequencySweep and DspExec types.
                            // Only PORT1 and PORT2 change the cal's port number; other values keep
                            // the previous one.
                            if (m_powerMeter != null && m_powerCalFrequencySweep != null)
                            {
                                switch (StartFunction.DSPPort)
                                {
                                    case DspConst.PORT_NUM_TYPE.PORT1:
                                        m_powerCalFrequencySweep.PortNumber = PortNumberEnum.Port1;
                                        break;
                                    case DspConst.PORT_NUM_TYPE.PORT2:
                                        m_powerCalFrequencySweep.PortNumber = PortNumberEnum.Port2;
                                        break;
                                }

                                if (m_powerCalFrequencySweep is PowerCalFrequencySweep && SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Execute is DspExec)
                                {
                                    VallaLio.Impl.Sweep.PowerCalFrequencySweep tmp = (VallaLio.Impl.Sweep.PowerCalFrequencySweep)m_powerCalFrequencySweep;
                                    DspExec exec = (DspExec)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Execute;
                                    // The cal talks to the Mobius layer of the DSP channel named
                                    // by StartFunction.DSPChannel.
                                    tmp.MobiusLayer = exec.MobiusLayer;

                                    InternalSourceStatus tmpInternalSourceStatus;

                                    tmpInternalSourceStatus = InternalSourceStatus.False;

                                    DspConst.SWEEP_TYPE sweepType;
                                    sweepType = ActionHelper.GetDSPSweepType(SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.SweepType);

                                    SegmentConfigInfo SegmentConfig = new SegmentConfigInfo();

                                    tmp.FrequencyList = SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearFrequencySweep.FrequencyList;

                                    int segStartIndex = 0;

                                    // The sweep type is reset and the segment list emptied first,
                                    // because m_powerCalFrequencySweep keeps these between runs.
                                    tmp.SweepType = SweepType.Uninitialized;
                                    tmp.SegmentedFrequencyPowerList.Clear();

                                    // Segmented sweeps add one entry per point, carrying the
                                    // segment's averaging, IF bandwidth, and port 1 and port 2
                                    // source power. segStartIndex is the running point count, so
                                    // segments of 3 and 2 points read FrequencyList[0..2] and then
                                    // [3..4]. FrequencyList must hold at least the total point
                                    // count.
                                    switch (sweepType)
                                    {
                                        case DspConst.SWEEP_TYPE.SEGMENTED_SWEEP_FREQ_BASED:
                                        case DspConst.SWEEP_TYPE.SEGMENTED_SWEEP_INDEX_BASED:
                                            List<IFrequencySweepSegment> segList;
                                            if (sweepType == DspConst.SWEEP_TYPE.SEGMENTED_SWEEP_FREQ_BASED)
                                            {
                                                segList = SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearSegmentedSweep.FreqBased.Segments;
                                            }
                                            else
                                            {
                                                segList = SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearSegmentedSweep.IndexBased.Segments;
                                            }
                                            for (int i = 0; i < segList.Count; i++)
                                            {
                                                for (int j = 0; j < segList[i].FreqNumPoints; j++)
                                                {
                                                    SegmentConfig.m_dFrequency = tmp.FrequencyList[j + segStartIndex];
                                                    SegmentConfig.m_numAverages = (uint)segList[i].AveragingFactor;
                                                    SegmentConfig.m_IFBW = (uint)ActionHelper.GetDSPIFBW((MTEnum.IFBWEnum)((FrequencySweepSegment)segList[i]).IFBWEnum);
                                                    SegmentConfig.m_fPort1SrcPower = segList[i].PowerCollections[(MTEnum.PortNumberEnum)0].SrcPower;
                                                    SegmentConfig.m_fPort2SrcPower = segList[i].PowerCollections[(MTEnum.PortNumberEnum)1].SrcPower;

                                                    tmp.SegmentedFrequencyPowerList.Add(SegmentConfig);
                                                }
                                                segStartIndex = tmp.SegmentedFrequencyPowerList.Count;
                                            }
                                            tmp.SweepType = SweepType.SegmentedCalibration;
                                            break;
                                        // Any sweep type other than the two segmented ones is
                                        // calibrated as non-segmented.
                                        default:
                                        case DspConst.SWEEP_TYPE.STANDARD_SWEEP:
                                            tmp.SweepType = SweepType.NonSegmentedCalibration;
                                            break;
                                    }


                                    // The target power comes from StartFunction, not from the port
                                    // settings.
                                    tmp.TargetPower = StartFunction.TargetPower;


                                    tmp.SourcePower = SysCtrl.ChannelCollection[SysCtrl.ChannelCollection.ActiveChannelNumber].TransmisionReflection.LinearFrequencySweep.PortPowerCollection[m_powerCalFrequencySweep.PortNumber].SourcePower;
                                    tmp.SourceAttenuation = (float)SysCtrl.ChannelCollection[SysCtrl.ChannelCollection.ActiveChannelNumber].TransmisionReflection.LinearFrequencySweep.PortPowerCollection[m_powerCalFrequencySweep.PortNumber].Attenuation.RefAttenuator;
                                    // NumberOfPoints is one less than the list length, so a
                                    // 201-point frequency list gives 200.
                                    tmp.NumberOfPoints = (uint)(tmp.FrequencyList.Length - 1);
                                    // Only a Krakatoa DspConfig supplies the ALC band list and,
                                    // for multiple-source applications, the internal source status
                                    // and equation data. With another config, those properties
                                    // keep the values from the previous run.
                                    if (SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Config is Mobius_USB_Interface_Krakatoa.DspConfig)
                                    {
                                        Mobius_USB_Interface_Krakatoa.DspConfig tmpConfig = (Mobius_USB_Interface_Krakatoa.DspConfig)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Config;
                                        tmp.ALCBandList = tmpConfig.AlcBandList;

                                        if (AppConfigType.Multiple == SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.AppConfigType)
                                        {
                                            this.getInternalSourceStatus(ref tmpInternalSourceStatus);
                                            tmp.InternalSourceStatus = tmpInternalSourceStatus;
                                            tmp.MultipleSourceEquationData = this.getMultipleSourceEquationData();
                                        }
                                        else
                                        {
                                            tmp.InternalSourceStatus = InternalSourceStatus.False;
                                        }
                                    }
                                    // On success, the new offsets are stored per port in the
                                    // Krakatoa config. The port's entry is removed, and a new
                                    // PowerCalFrequencySweep holding the copied offsets is added.
                                    // If the collection is empty and the second port was
                                    // calibrated, the same object is also added under key 0.
                                    if (tmp.Perform() == (int)DspConst.ERRORS.NOERROR)
                                    {
                                        //Begin: temp fix for DSPHang.
                                        if (SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Config is Mobius_USB_Interface_Krakatoa.DspConfig)
                                        {
                                            Mobius_USB_Interface_Krakatoa.DspConfig tmpConfig = (Mobius_USB_Interface_Krakatoa.DspConfig)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Config;
                                            // Port enum value 0 gives key 0, and any other port
                                            // gives key 1.
                                            int portNumber = m_powerCalFrequencySweep.PortNumber == (PortNumberEnum)0 ? 0 : 1;
                                            tmpConfig.FrequencySweepPowerCalCoeffients.Remove(portNumber);

                                            PowerCalFrequencySweep tmpPowerCalFrequencySweep = new PowerCalFrequencySweep();

                                            foreach (FREQ_POWER_POWEROFFSET tmpFreqPowerOffset in tmp.FrequencyPowerOffsetList)
                                            {
                                                tmpPowerCalFrequencySweep.FrequencyPowerOffsetList.Add(tmpFreqPowerOffset);
                                            }
                                            if (tmpConfig.FrequencySweepPowerCalCoeffients.Count == 0 && portNumber == 1)
                                            {
                                                tmpConfig.FrequencySweepPowerCalCoeffients.Add(0, tmpPowerCalFrequencySweep);
                                            }

                                            tmpConfig.FrequencySweepPowerCalCoeffients.Add(portNumber, tmpPowerCalFrequencySweep);
                                        }

                                        //End: Temp fix for DSP hang.
                                    }
                                }
                            }
                            MtELWrapper.WriteInfoToEventLog("Send StartFlatness cal");
                            break;
                        case DspConst.START_FUNCTION.LINEARITY_CAL:
                            // Follows the flatness scheme with m_powerCalPowerSweep. That object
                            // must be set before this case runs, because its port is assigned as
                            // soon as a meter exists.
                            timeStamp = ((HardwareCalStatus)SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection.CurrentPort.LinearPowerCal.CalInfo).DspTimeStamp;
                            List<float> targetPowerlist = new List<float>();
                            List<float> srcPowerlist = new List<float>();
                            dspTimeStamp = ActionHelper.GetTimeStamp(timeStamp);

                            //based on which flavor of power meter create the object
                            try
                            {
                                if (m_sensorManager == null)
                                {
                                    m_sensorManager = new USBPowerSensorManager();
                                }
                                if (this.m_powerMeter == null)
                                {
                                    m_powerMeter = m_sensorManager.GetPowerMeterForCalibration();
                                }
                            }
                            catch (Exception)
                            {
                                throw new VNASystemException(ExceptionEnum.PowerMeterProblem, "Either the PowerMeter is not connected or there is a problem communicating with it", "Power Meter error");
                            }

                            if (m_powerMeter != null)
                            {

                                switch (startFunction.DSPPort)
                                {
                                    case DspConst.PORT_NUM_TYPE.PORT1:
                                        m_powerCalPowerSweep.PortNumber = PortNumberEnum.Port1;
                                        break;
                                    case DspConst.PORT_NUM_TYPE.PORT2:
                                        m_powerCalPowerSweep.PortNumber = PortNumberEnum.Port2;
                                        break;
                                }

                                if (m_powerCalPowerSweep is PowerCalPowerSweep && SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Execute is DspExec)
                                {
                                    VallaLio.Impl.Sweep.PowerCalPowerSweep tmp = (VallaLio.Impl.Sweep.PowerCalPowerSweep)m_powerCalPowerSweep;
                                    DspExec exec = (DspExec)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Execute;
                                    tmp.MobiusLayer = exec.MobiusLayer;

                                    InternalSourceStatus tmpInternalSourceStatus;
                                    tmpInternalSourceStatus = InternalSourceStatus.False;

                                    tmp.TargetStartPower = (float)SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[(MTEnum.PortNumberEnum)m_powerCalPowerSweep.PortNumber].LinearPowerCal.TargetStartPower;
                                    tmp.TargetStopPower = (float)SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[(MTEnum.PortNumberEnum)m_powerCalPowerSweep.PortNumber].LinearPowerCal.TargetStopPower;

                                    // With single power on, start and stop both take
                                    // SinglePowerValue, so the source list is flat. Otherwise they
                                    // take the port's start and stop power.
                                    if (!SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection.CurrentPort.IsSinglePowerOn)
                                    {
                                        tmp.StartPower = (float)SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[(MTEnum.PortNumberEnum)m_powerCalPowerSweep.PortNumber].StartPower;
                                        tmp.StopPower = (float)SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[(MTEnum.PortNumberEnum)m_powerCalPowerSweep.PortNumber].StopPower;
                                    }
                                    else
                                    {
                                        tmp.StartPower = (float)SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[(MTEnum.PortNumberEnum)m_powerCalPowerSweep.PortNumber].SinglePowerValue;
                                        tmp.StopPower = (float)SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[(MTEnum.PortNumberEnum)m_powerCalPowerSweep.PortNumber].SinglePowerValue;
                                    }
                                    // The CW frequency is the power sweep's FrequencyUsed.
                                    tmp.CWFrequency = SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.FrequencyUsed;


                                    // NumberOfPowerPoints is one less than the port's power list
                                    // count. The target and source lists are generated with that
                                    // count and the same arguments false and -5, so the two lists
                                    // have matching lengths.
                                    tmp.NumberOfPowerPoints = SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[m_powerCalPowerSweep.PortNumber].PowerList.Count - 1;

                                    tmp.SourceAttenuation = SysCtrl.ChannelCollection[SysCtrl.ChannelCollection.ActiveChannelNumber].TransmisionReflection.LinearFrequencySweep.PortPowerCollection[m_powerCalPowerSweep.PortNumber].Attenuation.RefAttenuator;
                                    // NumberOfPoints is one less than the power sweep's frequency
                                    // list count.
                                    tmp.NumberOfPoints = (uint)(SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.FreqList.Count - 1);

                                    tmp.PowerOffset = SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[m_powerCalPowerSweep.PortNumber].PowerOffset;

                                    ActionHelper.GenerateNormalPowerList(tmp.NumberOfPowerPoints, tmp.TargetStartPower, tmp.TargetStopPower, false, -5,
                                                                                ref targetPowerlist);
                                    ActionHelper.GenerateNormalPowerList(tmp.NumberOfPowerPoints, tmp.StartPower, tmp.StopPower, false, -5,
                                                                                ref srcPowerlist);

                                    tmp.SrcPowerList = srcPowerlist;
                                    tmp.TargetPowerList = targetPowerlist;

                                    if (SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Config is Mobius_USB_Interface_Krakatoa.DspConfig)
                                    {
                                        Mobius_USB_Interface_Krakatoa.DspConfig tmpConfig = (Mobius_USB_Interface_Krakatoa.DspConfig)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Config;
                                        tmp.ALCBandList = tmpConfig.AlcBandList;
                                        if (AppConfigType.Multiple == SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.AppConfigType)
                                        {
                                            this.getInternalSourceStatus(ref tmpInternalSourceStatus);
                                            tmp.InternalSourceStatus = tmpInternalSourceStatus;
                                            tmp.MultipleSourceEquationData = this.getMultipleSourceEquationData();
                                        }
                                        else
                                        {
                                            tmp.InternalSourceStatus = InternalSourceStatus.False;
                                        }
                                    }

                                    // On success, the CW frequency offsets are stored per port in
                                    // PowerSweepPowerCalCoeffients, keyed as in the flatness case,
                                    // including the extra key 0 entry when only the second port is
                                    // being stored.
                                    if (tmp.Perform() == (int)DspConst.ERRORS.NOERROR)
                                    {
                                        // putting the cal coefficients to the Config to store these cal values
                                        if (SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Config is Mobius_USB_Interface_Krakatoa.DspConfig)
                                        {
                                            Mobius_USB_Interface_Krakatoa.DspConfig tmpConfig = (Mobius_USB_Interface_Krakatoa.DspConfig)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Config;
                                            int portNumber = m_powerCalPowerSweep.PortNumber == (PortNumberEnum)0 ? 0 : 1;
                                            tmpConfig.PowerSweepPowerCalCoeffients.Remove(portNumber);
                                            PowerCalPowerSweep tmpPowerCalPowerSweep = new PowerCalPowerSweep();

                                            foreach (FREQ_POWER_POWEROFFSET tmpCWFreqPowerOffset in tmp.CWFrequencyPowerOffsetList)
                                            {
                                                tmpPowerCalPowerSweep.CWFrequencyPowerOffsetList.Add(tmpCWFreqPowerOffset);
                                            }

                                            if (tmpConfig.PowerSweepPowerCalCoeffients.Count == 0 && portNumber == 1)
                                            {
                                                tmpConfig.PowerSweepPowerCalCoeffients.Add(0, tmpPowerCalPowerSweep);
                                            }
                                            tmpConfig.PowerSweepPowerCalCoeffients.Add(portNumber, tmpPowerCalPowerSweep);
                                        }
                                    }
                                }
                            }
                            MtELWrapper.WriteInfoToEventLog("Send StartLinear cal");
                            break;
                        case DspConst.START_FUNCTION.ALCOFFSET_CAL:
                            timeStamp = ((HardwareCalStatus)this.Diagnostics.HardwareCal.AlcCal.AlcOffsetCalInfo).DspTimeStamp;
                            dspTimeStamp = ActionHelper.GetTimeStamp(timeStamp);
                            // The ALC offset cal needs no power meter. It starts on DSP channel 0
                            // with the time stamp of the ALC offset cal status.
                            SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.StartHardwareCal(function, dspTimeStamp);
                            MtELWrapper.WriteInfoToEventLog("Send Alc Offset cal start.");
                            break;
                        case DspConst.START_FUNCTION.ALC_CAL:
                            try
                            {
                                // The ALC and LO cals fetch a meter through the GPIB manager, but
                                // only when no meter is held yet.
                                if (this.m_gpibSensorManager == null)
                                {
                                    m_gpibSensorManager = new GPIBPowerSensorManager();
                                }
                                if (this.m_powerMeter == null)
                                {
                                    m_powerMeter = m_gpibSensorManager.GetPowerMeterForCalibration();
                                }
                            }
                            catch (Exception)
                            {
                                throw new VNASystemException(ExceptionEnum.PowerMeterProblem, "Either the PowerMeter is not connected or there is a problem communicating with it", "Power Meter error");
                            }

                            if (m_powerMeter != null)
                            {
                                // A DSPPort other than PORT1 or PORT2 sets the port to
                                // NotSupported. On success, ALC data is then marked available and
                                // compiled for both ports.
                                switch (startFunction.DSPPort)
                                {
                                    case DspConst.PORT_NUM_TYPE.PORT1:
                                        m_alcCal.PortNumber = PortNumberEnum.Port1;
                                        break;
                                    case DspConst.PORT_NUM_TYPE.PORT2:
                                        m_alcCal.PortNumber = PortNumberEnum.Port2;
                                        break;
                                    default:
                                        m_alcCal.PortNumber = PortNumberEnum.NotSupported;
                                        break;
                                }

                                if (this.m_alcCal is ALCCalibration && SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Execute is DspExec)
                                {
                                    VallaLio.Impl.Sweep.ALCCalibration alcCal = (VallaLio.Impl.Sweep.ALCCalibration)this.m_alcCal;
                                    DspExec exec = (DspExec)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Execute;
                                    alcCal.MobiusLayer = exec.MobiusLayer;

                                    // The cal uses the start function's ALC channel, a fixed
                                    // serial string and the power meter address. Its three result
                                    // lists are emptied before Perform runs.
                                    alcCal.ALCCalChannel = this.startFunction.ALCChannel;
                                    alcCal.SerialNumber = "123455";
                                    alcCal.PowerMeterAddress = this.startFunction.PowerMeterAddress;

                                    if (alcCal.FrequencyPowerOffsetList != null)
                                    {
                                        alcCal.FrequencyPowerOffsetList.Clear();
                                    }

                                    if (alcCal.PowerDacList != null)
                                    {
                                        alcCal.PowerDacList.Clear();
                                    }

                                    if (alcCal.AlcBandList != null)
                                    {
                                        alcCal.AlcBandList.Clear();
                                    }

                                    // The port is read before the cal runs: the cal's completion may already start the
                                    // next step of an ALC sequence on another port.
                                    DspConst.PORT_NUM_TYPE alcPort = this.startFunction.DSPPort;
                                    if (this.m_alcCal.Perform() == (int)DspConst.ERRORS.NOERROR)
                                    {
                                        if (SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Config is Mobius_USB_Interface_Krakatoa.DspConfig)
                                        {
                                            Mobius_USB_Interface_Krakatoa.DspConfig tmpConfig = (Mobius_USB_Interface_Krakatoa.DspConfig)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Config;
                                            // The calibrated port's rows of the Krakatoa lists are
                                            // replaced; the other port keeps its ALC cal.
                                            tmpConfig.ALCCalPowerDacList.RemoveAll(p => p.port == (int)alcPort);
                                            tmpConfig.ALCCalFrequencyPowerOffsetList.RemoveAll(p => p.port == (int)alcPort);
                                            // The per-port power lists keep the other port's rows,
                                            // but the band list is shared and is fully replaced by
                                            // this run's bands.
                                            tmpConfig.AlcBandList.Clear();
                                            foreach (HardwareConfiguration.FREQ_POWER_POWEROFFSET tmpFreqPowerOffset in alcCal.FrequencyPowerOffsetList)
                                            {
                                                tmpConfig.ALCCalFrequencyPowerOffsetList.Add(tmpFreqPowerOffset);
                                            }
                                            foreach (HardwareConfiguration.POWER_DAC tmpPowerDac in alcCal.PowerDacList)
                                            {
                                                tmpConfig.ALCCalPowerDacList.Add(tmpPowerDac);
                                            }

                                            FREQ_BANDS tmpFreqBand = new FREQ_BANDS();

                                            for (int i = 0; i < alcCal.AlcBandList.Count; i++)
                                            {
                                                tmpFreqBand.Frequency = alcCal.AlcBandList[i].Frequency;
                                                tmpFreqBand.ALCMode = alcCal.AlcBandList[i].ALCMode;
                                                tmpFreqBand.AlcDacLimit = alcCal.AlcBandList[i].AlcDacLimit;
                                                tmpConfig.AlcBandList.Add(tmpFreqBand);
                                            }

                                            tmpConfig.AlcTimeTempInfo = alcCal.AlcTimeTempInfo;

                                            mobius2.SendALCCalVersionInfo(1000);

                                            // Version info and SetALCAvailable come before
                                            // CompileALCCalibrationInformation. Port index 0 is
                                            // used for PORT1 and 1 for PORT2.
                                            switch (alcPort)
                                            {
                                                case DspConst.PORT_NUM_TYPE.PORT1:
                                                    tmpConfig.SetALCAvailable(0, true);
                                                    tmpConfig.CompileALCCalibrationInformation(0);
                                                    break;
                                                case DspConst.PORT_NUM_TYPE.PORT2:
                                                    tmpConfig.SetALCAvailable(1, true);
                                                    tmpConfig.CompileALCCalibrationInformation(1);
                                                    break;
                                                default:
                                                    tmpConfig.SetALCAvailable(0, true);
                                                    tmpConfig.SetALCAvailable(1, true);
                                                    tmpConfig.CompileALCCalibrationInformation(0);
                                                    tmpConfig.CompileALCCalibrationInformation(1);
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }

                            MtELWrapper.WriteInfoToEventLog("Send Start alc cal state.");
                            break;
                        case DspConst.START_FUNCTION.LO_CAL:
                            try
                            {
                                if (this.m_gpibSensorManager == null)
                                {
                                    m_gpibSensorManager = new GPIBPowerSensorManager();
                                }
                                if (this.m_powerMeter == null)
                                {
                                    m_powerMeter = m_gpibSensorManager.GetPowerMeterForCalibration();
                                }
                            }
                            catch (Exception)
                            {
                                throw new VNASystemException(ExceptionEnum.PowerMeterProblem, "Either the PowerMeter is not connected or there is a problem communicating with it", "Power Meter error");
                            }

                            // The LO cal runs only when the meter exists and both the cal and the
                            // channel's Execute are the concrete types. A PowerMeterAddress of 0
                            // becomes 13 and is written back into startFunction, so later cals
                            // also see 13.
                            if ((m_powerMeter != null) && (m_loCal is LOCalibration) && (SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Execute is DspExec))
                            {
                                VallaLio.Impl.Sweep.LOCalibration tmpLoCal = (VallaLio.Impl.Sweep.LOCalibration)this.m_loCal;
                                DspExec exec = (DspExec)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Execute;
                                tmpLoCal.MobiusLayer = exec.MobiusLayer;

                                tmpLoCal.LOCalChannel = this.startFunction.ALCChannel;
                                tmpLoCal.SerialNumber = "123455";
                                if (this.startFunction.PowerMeterAddress == 0)
                                {
                                    this.startFunction.PowerMeterAddress = 13;
                                }
                                tmpLoCal.PowerMeterAddress = this.startFunction.PowerMeterAddress;

                                if (this.m_loCal.Perform() == (int)DspConst.ERRORS.NOERROR)
                                {
                                    if (SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Config is Mobius_USB_Interface_Krakatoa.DspConfig)
                                    {
                                        Mobius_USB_Interface_Krakatoa.DspConfig tmpConfig = (Mobius_USB_Interface_Krakatoa.DspConfig)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)StartFunction.DSPChannel).Config;
                                        // The LO table is not kept per port. It is cleared and
                                        // refilled with this run's frequency and DAC pairs, then
                                        // marked available, versioned and compiled.
                                        tmpConfig.LOFreqAndDACTable.Clear();
                                        foreach (HardwareConfiguration.FREQ_DAC tmpLOFreqAndDac in tmpLoCal.FrequencyDacList)
                                        {
                                            tmpConfig.LOFreqAndDACTable.Add(tmpLOFreqAndDac);
                                        }

                                        tmpConfig.LoTimeTempInfo = tmpLoCal.LoTimeTempInfo;

                                        tmpConfig.SetLOAvailable(true);

                                        mobius2.SendLOCalVersionInfo(1000);

                                        tmpConfig.CompileLOCalibrationInformation();
                                    }
                                }
                            }

                            break;
                        case DspConst.START_FUNCTION.AUTOIF_CAL:
                            ObneTec.IIFCalInterface ifCal = this.Diagnostics.HardwareCal.IFCal;
                            timeStamp = ((HardwareCalStatus)ifCal.CalInfo).DspTimeStamp;
                            dspTimeStamp = ActionHelper.GetTimeStamp(timeStamp);
                            // The plain hardware cals send StartHardwareCal on DSP channel 0, each
                            // with the time stamp from its own cal status.
                            SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.StartHardwareCal(function, dspTimeStamp);
                            MtELWrapper.WriteInfoToEventLog("Send start Automatic IF Cal.");
                            break;
                        case DspConst.START_FUNCTION.PRETUNE_CAL:
                            ObneTec.ISourceCal pretuneCal = SysCtrl.Diagnostics.HardwareCal.SourceCal;
                            timeStamp = ((HardwareCalStatus)pretuneCal.CalInfo).DspTimeStamp;
                            dspTimeStamp = ActionHelper.GetTimeStamp(timeStamp);
                            SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.StartHardwareCal(function, dspTimeStamp);
                            MtELWrapper.WriteInfoToEventLog("Send start Pretune Cal.");
                            break;
                        case DspConst.START_FUNCTION.USERTRG_IF_CAL:
                            ObneTec.IIFCalInterface tmpUserTriggerIFCal = this.Diagnostics.HardwareCal.IFCal;
                            timeStamp = ((HardwareCalStatus)tmpUserTriggerIFCal.CalInfo).DspTimeStamp;
                            dspTimeStamp = ActionHelper.GetTimeStamp(timeStamp);

                            if (SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute is DspExec)
                            {
                                DspExec dspExec = (DspExec)SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute;
                                //I had to add this bcz when eventhandler subscription was inside the property - setter
                                // then the user trig if cal's subscription would clash with cal progress bar's 
                                // subscription here.
                                dspExec.IFCalStatusEvent -= new EventHandler<OneParamEventArg<ObneTec.MTEnum.CalStatus>>(dspExec_IFCalStatusEvent);
                                dspExec.IFCalStatusEvent += new EventHandler<OneParamEventArg<ObneTec.MTEnum.CalStatus>>(dspExec_IFCalStatusEvent);
                            }

                            SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.StartHardwareCal(function, dspTimeStamp);
                            MtELWrapper.WriteInfoToEventLog("Send User trigger IF Cal.");
                            break;
                        case DspConst.START_FUNCTION.AUTO_IF_FILTER_CAL:
                            ObneTec.IIFCalInterface autoIFFilterCal = this.Diagnostics.HardwareCal.IFFilterCal;
                            timeStamp = ((HardwareCalStatus)autoIFFilterCal.CalInfo).DspTimeStamp;
                            dspTimeStamp = ActionHelper.GetTimeStamp(timeStamp);

                            // The IF filter cal uses the same status forwarding, so its progress
                            // also reaches IFCalStatusEvent subscribers.
                            if (SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute is DspExec)
                            {
                                DspExec dspExec = (DspExec)SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute;
                                //I had to add this bcz when eventhandler subscription was inside the property - setter
                                // then the user trig if cal's subscription would clash with cal progress bar's 
                                // subscription here.
                                dspExec.IFCalStatusEvent -= new EventHandler<OneParamEventArg<ObneTec.MTEnum.CalStatus>>(dspExec_IFCalStatusEvent);
                                dspExec.IFCalStatusEvent += new EventHandler<OneParamEventArg<ObneTec.MTEnum.CalStatus>>(dspExec_IFCalStatusEvent);
                            }

                            SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.StartHardwareCal(function, dspTimeStamp);
                            MtELWrapper.WriteInfoToEventLog("Send User trigger IF Cal.");
                            break;
                        case DspConst.START_FUNCTION.TENMHZ_CAL_AUTO:
                        case DspConst.START_FUNCTION.TENMHZ_CAL_MANUAL:
                            TenMHzCal tenCal = (TenMHzCal)this.Diagnostics.HardwareCal.TenMHzCal;
                            timeStamp = ((HardwareCalStatus)tenCal.CalInfo).DspTimeStamp;
                            dspTimeStamp = ActionHelper.GetTimeStamp(timeStamp);
                            // Manual or automatic is decided by the cal's ActiveCalType, not by
                            // which of the two start functions was requested. A manual start
                            // passes the stored DAC number, and its errors are logged, not thrown.
                            if (tenCal.ActiveCalType == MTEnum.TenMhzCalTypeEnum.Manual)
                            {
                                int manualDACNumber = (int)tenCal.ManualCal.DacNumber;

                                try
                                {
                                    SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.StartTenMHz(function, manualDACNumber, dspTimeStamp);
                                    MtELWrapper.WriteInfoToEventLog("Send Manual 10MHz Cal.");
                                }
                                catch (Exception e)
                                {
                                    MtELWrapper.WriteErrorToEventLog(e.Message + ": ConfigureStartFunction in the SystemAction.cs");
                                }
                            }
                            else
                            {
                                SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.StartHardwareCal(function, dspTimeStamp);
                                MtELWrapper.WriteInfoToEventLog("Send Auto 10MHz Cal.");
                            }
                            break;
                        case DspConst.START_FUNCTION.HUNDREDMHZ_CAL_AUTO:
                        case DspConst.START_FUNCTION.HUNDREDMHZ_CAL_MANUAL:
                            HundredMHzCal hundredCal = (HundredMHzCal)this.Diagnostics.HardwareCal.HundredMHzCal;
                            timeStamp = ((HardwareCalStatus)hundredCal.CalInfo).DspTimeStamp;
                            dspTimeStamp = ActionHelper.GetTimeStamp(timeStamp);
                            // The same choice for the 100 MHz cal, but an error in the manual
                            // start is not caught here.
                            if (hundredCal.ActiveCalType == MTEnum.HundredMhzCalTypeEnum.Manual)
                            {
                                int manualDACNumber = (int)hundredCal.ManualCal.DacNumber;
                                SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.StartHundredMHz(function, manualDACNumber, dspTimeStamp);
                                MtELWrapper.WriteInfoToEventLog("Send Manual 100MHz Cal.");
                            }
                            else
                            {
                                SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.StartHardwareCal(function, dspTimeStamp);
                                MtELWrapper.WriteInfoToEventLog("Send Auto 100MHz Cal.");
                            }
                            break;
                        case DspConst.START_FUNCTION.EXT_ANALOG_IN_CAL:
                            ObneTec.IAnalogInCal anCal = this.Diagnostics.HardwareCal.AnalogInCal;
                            timeStamp = ((HardwareCalStatus)anCal.CalInfo).DspTimeStamp;
                            dspTimeStamp = ActionHelper.GetTimeStamp(timeStamp);
                            SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.StartHardwareCal(function, dspTimeStamp);
                            MtELWrapper.WriteInfoToEventLog("Send Ext Analog In Cal.");
                            break;
                        case DspConst.START_FUNCTION.TRIGGER_SELFTEST:
                        case DspConst.START_FUNCTION.SELF_TEST:
                            // The self-test start passes the status and sub-status of the SelfTest
                            // GenericStart plus its time stamp. The troubleshooting start below
                            // sends its GenericStart without a time stamp.
                            SelfTest selfTest = (SelfTest)this.Diagnostics.SelfTest;
                            timeStamp = ((HardwareCalStatus)selfTest.CalInfo).DspTimeStamp;
                            dspTimeStamp = ActionHelper.GetTimeStamp(timeStamp);
                            GenericStart<DspConst.START_FUNCTION, DspConst.HARDWARE_MODULE_TYPE> selftest = selfTest.GenericStart;
                            SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.StartGeneric(selftest.Status, selftest.SubStatus, dspTimeStamp);
                            MtELWrapper.WriteInfoToEventLog("send Start self-test.");
                            break;
                        case DspConst.START_FUNCTION.TROUBLESHOOT:
                            GenericStart<DspConst.START_FUNCTION, DspConst.TBS_MODE> troubleShooting = ((TroubleShooting)SysCtrl.Diagnostics.TroubleShooting).GenericStart;
                            SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.StartGeneric(troubleShooting.Status, troubleShooting.SubStatus);
                            MtELWrapper.WriteInfoToEventLog("Send Start troubleshoot.");
                            break;
                        case DspConst.START_FUNCTION.SQM_POWER_CAL:
                            // The time stamp comes from the IS1 SQM power cal.
                            ObneTec.ISQMPowerCal powerCal = this.Diagnostics.HardwareCal.SQMPowerCals[IntSrcEnum.IS1];
                            timeStamp = ((HardwareCalStatus)powerCal.CalInfo).DspTimeStamp;
                            dspTimeStamp = ActionHelper.GetTimeStamp(timeStamp);
                            SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.StartHardwareCal(function, dspTimeStamp);
                            MtELWrapper.WriteInfoToEventLog("Send start sqm power Cal.");
                            break;
                        default:
                            // Any other function in a valid cal state is sent as a plain Start
                            // with that function.
                            SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.Start(function);
                            MtELWrapper.WriteInfoToEventLog("Send System Start.");
                            break;
                    }
                }
            }
            else
            {
                if (SysCtrl.IsInTroubleshootingState)
                {
                    GenericStart<DspConst.START_FUNCTION, DspConst.TBS_MODE> troubleShooting = ((TroubleShooting)this.Diagnostics.TroubleShooting).GenericStart;
                    SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.StartGeneric(troubleShooting.Status, troubleShooting.SubStatus);
                    MtELWrapper.WriteInfoToEventLog("Send Start Troubleshooting.");
                }
                else
                {
                    // Outside a calibration every start becomes STANDARD. For example, a
                    // PRETUNE_CAL request with no cal in progress starts a standard sweep.
                    if (function != DspConst.START_FUNCTION.STANDARD)
                    {
                        function = DspConst.START_FUNCTION.STANDARD;
                    }

                    SysCtrl.HamClass.DspChannelCollection.GetChannel(0).Execute.Start(function);
                    MtELWrapper.WriteInfoToEventLog("Send System Start.");
                }
            }
        }

        void dspExec_IFCalStatusEvent(object sender, OneParamEventArg<ObneTec.MTEnum.CalStatus> e)
        {
            // Forwards IF cal status from the DSP layer, with this object as the sender. With no
            // subscribers the status is dropped.
            if (this.IFCalStatusEventVar != null)
            {
                this.IFCalStatusEventVar(this, e);
            }
        }

        /// <summary>
        /// Aborts the power cal. used specially for power cal only.
        /// there are conditions specified below.
        /// </summary>
        private void HandleAbortPowerCal()
        {
            // Aborts whichever power cal the current StartFunction names: flatness aborts the
            // frequency-sweep cal, and linearity aborts the power-sweep cal. Any other function,
            // or a null cal object, does nothing.
            HwCalStartFunction tmp = this.StartFunction;

            if (tmp.Function == (AC_ManagedDspTypes.DspConst.START_FUNCTION.FLATTNESS_CAL))
            {
                if ((m_powerCalFrequencySweep != null))
                {
                    this.m_powerCalFrequencySweep.AbortCal();
                }
            }
            else if (tmp.Function == (AC_ManagedDspTypes.DspConst.START_FUNCTION.LINEARITY_CAL))
            {
                if ((m_powerCalPowerSweep != null))
                {
                    this.m_powerCalPowerSweep.AbortCal();
                }
            }
        }

        private void HandleAbortALCCal()
        {
            HwCalStartFunction tmp = this.StartFunction;

            // Acts only when the current start function is ALC_CAL, aborting m_alcCal.
            if (tmp.Function == (AC_ManagedDspTypes.DspConst.START_FUNCTION.ALC_CAL))
            {
                if ((m_powerCalFrequencySweep != null))
                {
                    this.m_alcCal.AbortCal();
                }
            }
        }

        private void HandleALCFetchDataOnStartup()
        {
            // Pulls the ALC cal information held by the NIOS into the active channel's Krakatoa
            // config. Other config types are left alone.
            if (SysCtrl.HamClass.DspChannelCollection.GetChannel((int)SysCtrl.ChannelCollection.ActiveChannelNumber).Config is Mobius_USB_Interface_Krakatoa.DspConfig)
            {
                Mobius_USB_Interface_Krakatoa.DspConfig tmpConfig = (Mobius_USB_Interface_Krakatoa.DspConfig)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)SysCtrl.ChannelCollection.ActiveChannelNumber).Config;
                tmpConfig.ReceiveALCCalibrationInformationFromNIOS();
            }
        }

        private void GetLORelatedListsOnStartup()
        {
            // Same as the ALC read, for the LO information held by the NIOS.
            if (SysCtrl.HamClass.DspChannelCollection.GetChannel((int)SysCtrl.ChannelCollection.ActiveChannelNumber).Config is Mobius_USB_Interface_Krakatoa.DspConfig)
            {
                Mobius_USB_Interface_Krakatoa.DspConfig tmpConfig = (Mobius_USB_Interface_Krakatoa.DspConfig)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)SysCtrl.ChannelCollection.ActiveChannelNumber).Config;
                tmpConfig.ReceiveLOInformationFromNIOS();
            }
        }

        public event EventHandler OnSettingChanges
        {
            // Synchronized accessors lock on this instance, so adding and removing handlers for
            // these events never overlap on the same object.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.OnSettingChangesEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.OnSettingChangesEvent -= value;
            }
        }

        public event EventHandler OnBeginCalState
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.OnBeginCalStateEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.OnBeginCalStateEvent -= value;
            }
        }

        public event EventHandler OnEndCalState
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.OnEndCalStateEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.OnEndCalStateEvent -= value;
            }
        }

        /// <summary>
        /// this event handler is currently only here for the calling of the
        /// strictly for calling the IFCalStatus event throuh the wrapper layer
        /// to the managed -> managed layer, which in turn raises the 
        /// event handler to the factory layer 
        /// </summary>
        public event EventHandler<OneParamEventArg<ObneTec.MTEnum.CalStatus>> IFCalStatusEvent
        {
            // Subscribers receive the status forwarded by dspExec_IFCalStatusEvent once a
            // user-trigger IF cal or an IF filter cal has been started.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                IFCalStatusEventVar += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                IFCalStatusEventVar -= value;
            }
        }


        #region IHAM Channel Components

        /// <summary>
        /// Interface to the system control
        /// </summary>
        public ObneTec.ISystemControl ISysCtrl
        {
            get
            {
                // Casts the base class's SysCtrl; this throws InvalidCastException if it is not an
                // ObneTec.ISystemControl.
                return (ObneTec.ISystemControl)SysCtrl;
            }
        }

        /// <summary>
        /// interface to the system config.
        /// </summary>
        public ObneTec.ISystemConfiguration ISysConfig
        {
            get
            {
                return (ObneTec.ISystemConfiguration)SysConfig;
            }
        }

        /// <summary>
        /// interface to the diagnostics.
        /// </summary>
        public ObneTec.IDiagnostics Diagnostics
        {
            get
            {
                return ((ObneTec.IDiagnostics)SysCtrl.Diagnostics);
            }
        }

        /// <summary>
        /// interface to the single Dsp channel.
        /// </summary>
        public IDspChannel DspChannel
        {
            get
            {
                // Filled lazily with channel 1 of the HAM channel collection, which covers
                // deserialized objects that did not run a public constructor.
                if (dspChannel == null)
                {
                    dspChannels = SysCtrl.HamClass.DspChannelCollection;
                    dspChannel = dspChannels.GetChannel(1);
                }

                return dspChannel;
            }
        }

        /// <summary>
        /// interface to the dsp channel.
        /// </summary>
        public IDspChannelCollection DspChannels
        {
            get
            {
                // Uses the same lazy fill as DspChannel and sets both fields together.
                if (dspChannels == null)
                {
                    dspChannels = SysCtrl.HamClass.DspChannelCollection;
                    dspChannel = dspChannels.GetChannel(1);
                }

                return dspChannels;
            }
        }
        #endregion all the interface to all the objects.

        /// <summary>
        /// Interface to the action flags
        /// </summary>
        public ActionBitField LocalAction
        {
            get
            {
                // Execute and the phases work on this same field by ref, so a value set through
                // the setter replaces the bit field they read and clear.
                return localAction;
            }
            internal set
            {
                localAction = value;
            }
        }

        #region --- local members        
        /// <summary>
        /// Local action private field.
        /// </summary>
        protected ActionBitField localAction;

        /// <summary>
        /// Stores the busy ob=ject of the action
        /// </summary>
        private IIActionBusyObject busyObject;
        /// <summary>
        /// By default the dsp channel for the system is 1
        /// then is the value for the dsp channel is changed then
        /// it changes the value there.
        /// </summary>
        private IDspChannelCollection dspChannels;
        /// <summary>
        /// by default the value for the DspChannel is 
        /// form1 which is 1.
        /// </summary>
        private IDspChannel dspChannel;
        #endregion member variables.


        #region Event Handlers
        /// <summary>
        /// Handles this call inside the system action
        /// this event handler in turn tells the opsstate listener
        /// to tell the interested parties that the setting has chnaged.
        /// </summary>
        public void SettingChanges()
        {

            // Raised synchronously on the caller's thread. The null check skips raising when
            // nobody has subscribed.
            if (this.OnSettingChangesEvent != null)
            {
                this.OnSettingChangesEvent(this, new EventArgs());
            }

        }
        #endregion Event Handlers

        public void SetBeginCalState()
        {
            if (this.OnBeginCalStateEvent != null)
            {
                this.OnBeginCalStateEvent(this, new EventArgs());
            }
        }

        public void SetEndCalState()
        {
            if (this.OnEndCalStateEvent != null)
            {
                this.OnEndCalStateEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Set the channel number for the class, maybe move this up to ChannelActionBase
        /// </summary>
        /// <value>Channel Number</value>
        public ObneTec.MTEnum.ChannelEnum ChannelNumber
        {
            get
            {
                // Always Form1, the same channel whose command queue Enqueue uses.
                return ObneTec.MTEnum.ChannelEnum.Form1;
            }
        }

        public ObneTec.MTEnum.ApplicationEnum AppName
        {
            get
            {
                return ObneTec.MTEnum.ApplicationEnum.System;
            }
        }


        public IIApplicationAccessPoint ChannelComponents
        {
            get
            {
                // System actions have no channel components, so reading this always throws.
                throw new Exception("Shouldn't call here since this is system.");
            }
        }

        public double MinFreq
        {
            get
            {
                // Maps to the source frequency limits of the system configuration. The setters
                // need the concrete SystemConfiguration and throw InvalidCastException otherwise.
                return this.ISysConfig.LowSrcFreq;
            }
            set
            {
                ((SystemConfiguration)this.ISysConfig).LowSrcFreq = value;
            }
        }
        public double MaxFreq
        {
            get
            {
                return this.ISysConfig.HighSrcFreq;
            }
            set
            {
                ((SystemConfiguration)this.ISysConfig).HighSrcFreq = value;
            }
        }

        Queue<IIPostProcessingControl> IIActionClass.ProcessingQueue
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        #region Constructor --- seralization Constructor

        #endregion --- seralization constructor
        /// <summary>
        /// Writes the seven values that the serialization constructor reads back, under the same
        /// keys. Any exception while adding is swallowed.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("InputPendingFlag", inputPendingFlag);
                info.AddValue("CommandPendingFlag", commandPendingFlag);
                info.AddValue("ActionBitField", actionBitField);
                info.AddValue("StartFunction", startFunction);
                info.AddValue("StopFunction", stopFunction);
                info.AddValue("HoldFunction", holdFunction);
                info.AddValue("UnHoldFunction", unHoldFunction);
            }
            catch (Exception)
            {
            }
        }

        public int Datapoints
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        public int DisplayDatapoints
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }


        public void ResetChannelInSyncWithDSP()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Adjust the datapoints for the displayed measured input signal
        /// </summary>
        /// <param name="maxPointsAllowed">suggested max number of points to display</param>
        public void AdjustMaxPoints(int maxPointsAllowed)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Access to the busy object, used to determine if the system is bsy (waiting on a command to complete)
        /// </summary>
        public IIActionBusyObject BusyObject
        {
            get
            {
                return busyObject;
            }
        }

        /// <summary>
        /// Tells the power cotrol to send a command to DSP to regenerate a portion of the sweep - ActiveCursor or Map interpolated
        /// </summary>
        public bool WaitForRegeneratePC
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        /// <summary>
        /// Tells the power cotrol to send a command to DSP to regenerate the entire pc sweep to the next lvl
        /// </summary>
        public bool RegenerateWholeSweep
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        public void ClearDataBuffers()
        {
            throw new Exception("The method or operation is not implemented.");
        }
        public void AdjustMinMaxFreqs(double min, double max, double setMin, double setMax)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        public void AdjustFreqs(double min, double max, double setMin, double setMax)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        
        /// <summary>
        /// Queues IIActionClass
        /// </summary>
        public void Enqueue()
        {
           // Queues this action on the Form1 DSP command queue, then sets CommandPendingFlag.
           // Without that flag, Execute does nothing.
           DspCommandQueue[ChannelEnum.Form1].Enqueue(this);
           CommandPendingFlag = true;
        }

        private ICommandQueue DspCommandQueue
        {
            get
            {
                // Fetched from the HAM class on every access rather than cached.
                return this.SysCtrl.HamClass.GetDspCommandQueue();
            }

        }
        #region --- properties

        /// <summary>
        /// This lets the dsp layer know if its from a non-vna call i.e. overnight test, or was a call from
        /// the vna. if it's false then its the non-vna call, else its a vna call.
        /// </summary>
        public bool InputPendingFlag
        {
            get
            {
                return inputPendingFlag;
            }
            set
            {
                inputPendingFlag = value;
            }
        }
        /// <summary>
        /// Sets the commandPending flag default to false.
        /// </summary>
        public bool CommandPendingFlag
        {
            get
            {
                return commandPendingFlag;
            }
            set 
            {
                commandPendingFlag = value;
            }
        }

        /// <summary>
        /// This is just the backing bit for processing.
        /// </summary>
        public ActionBitField ActionFlag
        {
            get
            {
                return actionBitField;
            }
            set
            {
                actionBitField = value;
            }
        }

        /// <summary>
        /// True when the current flatness or linearity power cal of the active channel may not be aborted.
        /// </summary>
        private bool AbortNotAllowed
        {
            get
            {
                // Looks only at the current port of the active channel. The casts to
                // FlatTestPortCalibration and LinearPowerCal throw if those objects are other
                // implementations.
                if (((FlatTestPortCalibration)((IApplication)SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection).LinearFrequencySweep.PortPowerCollection.CurrentPort.FlatTestPort).AbortNotAllowed || ((LinearPowerCal)SysCtrl.ChannelCollection.ActiveChannel.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection.CurrentPort.LinearPowerCal).AbortNotAllowed)
                {
                    return true;
                }

                return false;
            }
        }
        #endregion --- properties.
    }
}
