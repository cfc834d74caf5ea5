/*
 * Turns display-info notifications from the DSP layer into typed events for clients. The
 * constructor subscribes one handler to each of ten notifications on SysCtrl.HamClass. Each
 * handler branches on the display ID (m_Id), the status (m_Status) and sometimes a sub-status,
 * then picks one public event to raise, using small switch helpers to turn DSP enums into client
 * enums. Some statuses raise no event and instead go to a log or to a text message through
 * SysCtrl.InformClientOfDisplayMessage. Apart from the events themselves, the class holds no
 * state; it reads only the model and configuration from SysCtrl, and two internal methods let
 * other code raise calibration status events directly.
 */
using System;
using VallaLio.Impl.HardwareAbstraction;
using VallaLio.Impl.ActionClass;

namespace VallaLio.Impl
{
    /// <summary>
    /// Takes the SystemControl passed to its constructor, and the handlers below read SysCtrl from
    /// it for the instrument model and the test-set configuration.
    /// </summary>
    internal class ParseDisplayInfo : MTObjectsWithSystemControl
    {
        /// <summary>
        /// Compared with e.m_SubStatus2 in the integer handler. On a match, a
        /// PC_RCVE_CAL_TYPE_START or PC_RCVE_CAL_TYPE_INFO message with sub-status GEN_INFO_INT
        /// goes to FlatPowerCalGoodNotWInfoEvent.
        /// </summary>
        private const uint RcvrFpcSubStatus2 = 25;
        /// <summary>
        /// The matching value for the source linear power calibration, checked only after
        /// RcvrFpcSubStatus2 fails to match. Any other sub-status2 value raises no event at all.
        /// </summary>
        private const uint SrcSlpcSubStatus2 = 27;

        /// <summary>
        /// Raised with the caller's status by SendCalStatusEvent, with SUCCESS for
        /// PC_RECEIVED_TRANSFER_CAL_DATA_MESSAGE under CH_OVERVIEW, and with FAILED for
        /// HW_CAL_FAILED under DIFFRACTION_INFO.
        /// </summary>
        public event EventHandler<ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>> CalStatusChangedEvent;
        /// <summary>
        /// Raised for FPC_FAILURE and DSP_RCVD_CAL_ABORT under CH_OVERVIEW. Its payload is
        /// CalStatus.SUCCESS in both cases, so subscribers learn of the abort from which event
        /// fired, not from the value it carries.
        /// </summary>
        public event EventHandler<ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>> CalAbortEvent;
        /// <summary>
        /// Raised only for IF_FAILURE under CH_OVERVIEW, again with a SUCCESS payload.
        /// </summary>
        public event EventHandler<ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>> IFCalAbortEvent;
        /// <summary>
        /// Two statuses raise this event: IF_FPC_FAILURE under CH_OVERVIEW sends SUCCESS, and
        /// IF_CAL_FAILURE under DIFFRACTION_INFO sends FAILED.
        /// </summary>
        public event EventHandler<ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>> IFCalStatusChangedEvent;
        /// <summary>
        /// Carries the float from a HW_CAL_IN_PROGRESS message unchanged. It is reached only
        /// through ParseHardwareCalPercentageInfo, after the CH_OVERVIEW float branch has ruled out
        /// every max-error status.
        /// </summary>
        public event EventHandler<ObneTec.OneParamEventArg<float>> CalPercentageChangeEvent;
        /// <summary>
        /// Passes the DSP's LOCK_ERROR_INFO struct through as it is, with no conversion to a client
        /// type.
        /// </summary>
        public event EventHandler<ObneTec.OneParamEventArg<AC_ManagedDspTypes.DspConst.LOCK_ERROR_INFO>> LockErrorChangeEvent;
        /// <summary>
        /// A reading timeout (HARDWARE_CAL) is sent as WARNING_INFO, while a fetch failure
        /// (DIFFRACTION_INFO) is sent as ERROR_INFO.
        /// </summary>
        public event EventHandler<ObneTec.TwoParamEventArgs<ObneTec.MTEnum.PowerMeterError, ObneTec.MTEnum.DisplayInfoType>> PowerMeterErrorEvent;
        /// <summary>
        /// Raised only for FREQ_COUNTER_FETCH_DATA_FAIL under DIFFRACTION_INFO, always as
        /// ERROR_INFO.
        /// </summary>
        public event EventHandler<ObneTec.TwoParamEventArgs<ObneTec.MTEnum.FreqCounterError, ObneTec.MTEnum.DisplayInfoType>> FreqCounterErrorEvent;
        /// <summary>
        /// Carries the overall result of the power-up self test, worked out in
        /// ParseDisplayInfo_DspFinalSelfTestInfo.
        /// </summary>
        public event EventHandler<ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>> FinalSelfTestStatusEvent;
        /// <summary>
        /// Raised with the float value of SELF_TEST_POWER_UP_PERCENTAGE messages that reach
        /// ParseHardwareCalPercentageInfo.
        /// </summary>
        public event EventHandler<ObneTec.OneParamEventArg<float>> PwrUpSelfTestPercentageChangeEvent;
        /// <summary>
        /// Raised for each individual self-test record, with the module type converted and the
        /// measured and limit values copied from the DSP struct.
        /// </summary>
        public event EventHandler<ObneTec.SelfTestEventArgs> SelfTestInfoEvent;
        public event EventHandler<ObneTec.AlcVerifyEventArgs> AlcVerifyInfoEvent;
        /// <summary>
        /// Carries the client-side ALC step after ConvertDSPAlcStepToMTAlcStep has mapped the
        /// integer step code.
        /// </summary>
        public event EventHandler<ObneTec.OneParamEventArg<ObneTec.MTEnum.ALCPartialType>> AlcStepEvent;
        /// <summary>
        /// This event, the next three and LPCCalMaxErrEvent each carry a float with
        /// DisplayInfoType.MAX_ERR_INFO. Each is raised only from a CH_OVERVIEW float message whose
        /// status is the matching CURRENT_MAXERR value.
        /// </summary>
        public event EventHandler<ObneTec.TwoParamEventArgs<float, ObneTec.MTEnum.DisplayInfoType>> AlcMaxErrEvent;
        public event EventHandler<ObneTec.TwoParamEventArgs<float, ObneTec.MTEnum.DisplayInfoType>> TenMHzCalMaxErrEvent;
        public event EventHandler<ObneTec.TwoParamEventArgs<float, ObneTec.MTEnum.DisplayInfoType>> HundredMHzCalMaxErrEvent;
        public event EventHandler<ObneTec.TwoParamEventArgs<float, ObneTec.MTEnum.DisplayInfoType>> FPCCalMaxErrEvent;
        /// <summary>
        /// Raised on an integer START_ALC_TUNING message. The integer is cast straight to
        /// ALCBandEnum, so the DSP band codes must share its numeric values, and it is always sent
        /// as ERROR_INFO.
        /// </summary>
        public event EventHandler<ObneTec.TwoParamEventArgs<ObneTec.MTEnum.ALCBandEnum, ObneTec.MTEnum.DisplayInfoType>> AlcPwrLvlBandErrEvent;
        /// <summary>
        /// Raised only for PLC_REDUNDANT_GOOD_POINTS under HARDWARE_CAL in the double handler, as
        /// WARNING_INFO, with the status included in the argument.
        /// </summary>
        public event EventHandler<ObneTec.DisplayInfoOneParamEventArgs<double>> UnsettledMeasurementFoundEvent;
        /// <summary>
        /// Raised only for ALC_WARNING under HARDWARE_CAL, always with ALC_CURVE_WARNING and
        /// WARNING_INFO.
        /// </summary>
        public event EventHandler<ObneTec.TwoParamEventArgs<ObneTec.MTEnum.ALCWarningInfo, ObneTec.MTEnum.DisplayInfoType>> AlcRelatedEvent;

        // event to let clients know that something happened with the receiver flat power calibration
        public event EventHandler<ObneTec.PortRelatedParamEventArgs<ObneTec.MTEnum.CalStatus>> FlatPowerCalGoodNotWInfoEvent;

        // event to let clients know that something happened with the source linear power calibration
        public event EventHandler<ObneTec.PortRelatedParamEventArgs<ObneTec.MTEnum.CalStatus>> LinearPowerCalGoodNotWInfoEvent;
        /// <summary>
        /// Carries the external-source number, channel, mapped info enum and display type, plus a
        /// double value when the DSP sent every sub-status.
        /// </summary>
        public event EventHandler<ObneTec.ExtSrcDispInfoEventArg> ExtSrcDisplayInfoEvent;

        /// <summary>
        /// Raised with HW_CAL_STARTED by SendHardwareCalStatusEvent, and with
        /// ADVANCED_RCVR_CAL_DONE or EXT_PHASE_CAL_DONE for the two external-hardware completion
        /// statuses under CH_OVERVIEW.
        /// </summary>
        public event EventHandler<ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>> HardwareCalStatusEvent;
        /// <summary>
        /// Shared by several double-valued statuses. The DSP status travels in the argument so
        /// subscribers can tell SCAN_RESULTS_RETURNED (UNSETTLED_MEASUREMENT_INFO) apart from the
        /// five tone-bandwidth errors (WARNING_INFO).
        /// </summary>
        public event EventHandler<ObneTec.DisplayInfoOneParamEventArgs<double>> DisplayInfoWithDoubleEvent;
        /// <summary>
        /// Raised for CURRENT_MAXERR_LPC, the last max-error status tested in the float handler.
        /// </summary>
        public event EventHandler<ObneTec.TwoParamEventArgs<float, ObneTec.MTEnum.DisplayInfoType>> LPCCalMaxErrEvent;

        /// <summary>
        /// Raised for TRIGGER_TOO_FAST under HARDWARE_CAL, always as WARNING_INFO.
        /// </summary>
        public event EventHandler<ObneTec.OneParamEventArg<ObneTec.MTEnum.DisplayInfoType>> TriggerTooFastEvent;
        /// <summary>
        /// Raised on START_10MHZ_REF_EXTERNAL for every model other than ROBIN. ROBIN reports
        /// through HundredMHzReferenceChangeEvent instead.
        /// </summary>
        public event EventHandler<ObneTec.OneParamEventArg<ObneTec.MTEnum.TenMHzReference>> TenMHzReferenceChangeEvent;
        /// <summary>
        /// Raised only when SysCtrl.NIVNAModel is ROBIN, for the same START_10MHZ_REF_EXTERNAL
        /// message.
        /// </summary>
        public event EventHandler<ObneTec.OneParamEventArg<ObneTec.MTEnum.HundredMHzReference>> HundredMHzReferenceChangeEvent;

        /// <summary>
        /// Raised for every sweep-time notification, with an argument built from the DSP struct
        /// when its sub-status is ALL_SUB_STATUS.
        /// </summary>
        public event EventHandler<ObneTec.SweepTimeDisplayInfoEventArg> SweepTimeInfoEvent;

        /// <summary>
        /// Wires the handlers to SysCtrl.HamClass. Events reach clients only after this constructor
        /// has run and clients have subscribed to the public events.
        /// </summary>
        public ParseDisplayInfo(SystemControl sysCtrl)
            : base(sysCtrl)
        {
            // An exception from any subscription is logged and swallowed. The instance is still
            // created, but holds only the subscriptions made before the failure.
            try
            {
                // Each HamClass notification carries one payload type, so each gets its own
                // handler. The same display ID can therefore arrive through several handlers, for
                // example HARDWARE_CAL as a double, an int or an object.
                sysCtrl.HamClass.DspInfoAsDouble += new EventHandler<DspDisplayInfoArgs<double>>(ParseDisplayInfo_DspInfoAsDouble);
                sysCtrl.HamClass.DspInfoAsFloat += new EventHandler<DspDisplayInfoArgs<float>>(ParseDisplayInfo_DspInfoAsFloat);
                sysCtrl.HamClass.DspInfoAsInteger += new EventHandler<DspDisplayInfoArgs<int>>(ParseDisplayInfo_DspInfoAsInteger);
                sysCtrl.HamClass.DspInfoAsObject += new EventHandler<DspDisplayInfoArgs<object>>(ParseDisplayInfo_DspInfoAsObject);
                sysCtrl.HamClass.DspLockErrorInfo += new EventHandler<DspDisplayInfoArgs<AC_ManagedDspTypes.DspConst.LOCK_ERROR_INFO>>(ParseDisplayInfo_DspLockErrorInfo);
                sysCtrl.HamClass.DspAlcVerifyFailInfo += new EventHandler<DspDisplayInfoArgs<AC_ManagedDspTypes.DspConst.ALC_VERIFY_FAIL_INFO>>(ParseDisplayInfo_DspAlcVerifyFailInfo);
                sysCtrl.HamClass.DspSelfTestInfo += new EventHandler<DspDisplayInfoArgs<AC_ManagedDspTypes.DspConst.SELFTEST_INFO>>(ParseDisplayInfo_DspSelfTestInfo);
                sysCtrl.HamClass.DspFinalSelfTestInfo += new EventHandler<DspDisplayInfoArgs<object>>(ParseDisplayInfo_DspFinalSelfTestInfo);
                sysCtrl.HamClass.DspExtSrcInfo += new EventHandler<DspDisplayInfoArgs<DspExtSrcDisplayInfo>>(ParseDisplayInfo_DspExtSrcInfo);
                sysCtrl.HamClass.DspSweepTimeInfo += new EventHandler<DspDisplayInfoArgs<DspSweepTimeInfo>>(ParseDisplayInfo_DspSweepTimeInfo);
            }
            catch (Exception e)
            {
                // Nothing is rethrown. The caller gets a working object that may react to fewer
                // DSP notifications.
                MtELWrapper.WriteErrorToEventLog("Problem with creating ParseDisplayInfo", e);
            }
        }


        /// <summary>
        /// Sweep-time info is converted only when the DSP struct reports ALL_SUB_STATUS. The
        /// coupled flag then comes from generalInfo.intVal[0] and the time from
        /// generalInfo.floatVal[0].
        /// </summary>
        private void ParseDisplayInfo_DspSweepTimeInfo(object sender, DspDisplayInfoArgs<DspSweepTimeInfo> e)
        {
            ObneTec.SweepTimeDisplayInfoEventArg argToSend = null;

            DspSweepTimeInfo dhi = e.m_Value;
            if (dhi.subStatus == AC_ManagedDspTypes.DspConst.SUB_STATUS_TYPE.ALL_SUB_STATUS)
            {
                bool coupledSweepRunning = false;
                // Only exactly 1 counts as a running coupled sweep. A value of 0, 2 or anything
                // else leaves coupledSweepRunning false.
                if (dhi.generalInfo.intVal[0] == 1)
                {
                    coupledSweepRunning = true;
                }

                // channelNum goes through int to ChannelEnum, so its numeric value carries over
                // unchanged; for example, 3 becomes the ChannelEnum member whose value is 3.
                argToSend = new ObneTec.SweepTimeDisplayInfoEventArg((ObneTec.MTEnum.ChannelEnum)(int)dhi.channelNum, coupledSweepRunning, dhi.generalInfo.floatVal[0]);
            }
             
            // Like every raise in this class, this is guarded by a null check, so a notification
            // with no subscribers is dropped silently.
            if (SweepTimeInfoEvent != null)
            {
                SweepTimeInfoEvent(this, argToSend);
            }
        }


        /// <summary>
        /// Maps eight external-source DSP statuses one-to-one onto ExtSrcInfoEnum. Any other status
        /// returns NONE, so callers get a value rather than an exception.
        /// </summary>
        private ObneTec.MTEnum.ExtSrcInfoEnum GetExtSrcInfoEnum(AC_ManagedDspTypes.DspConst.STATUS_TYPE status)
        {
            ObneTec.MTEnum.ExtSrcInfoEnum extSrcInfo = ObneTec.MTEnum.ExtSrcInfoEnum.NONE;
            switch (status)
            {
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.START_GETING_POINT_SCANS_EXT_SRC_DATA:
                    extSrcInfo = ObneTec.MTEnum.ExtSrcInfoEnum.START_GETTING_POINT_DATA;
                    break;
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.START_GETING_SEGMENT_SCANS_EXT_SRC_DATA:
                    extSrcInfo = ObneTec.MTEnum.ExtSrcInfoEnum.START_GETTING_SEGMENT_DATA;
                    break;
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.START_TRANSFER_EXT_SRC_SOURCE_POWER_LIN:
                    extSrcInfo = ObneTec.MTEnum.ExtSrcInfoEnum.START_TRANSFER_EXT_SRC_LINEARITY_DATA;
                    break;
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.TRANSFER_EXT_SRC_SOURCE_POWER_LIN_DONE:
                    extSrcInfo = ObneTec.MTEnum.ExtSrcInfoEnum.DONE_TRANSFER_EXT_SRC_LINEARITY_DATA;
                    break;
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.TRANSFER_EXT_SRC_POWER_AMP_ERROR_DONE:
                    extSrcInfo = ObneTec.MTEnum.ExtSrcInfoEnum.DONE_TRANSFER_EXT_SRC_AMPLITUDE_ERROR_DATA;
                    break;
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.EXT_SRC_MODE_SETTING_FAIL:
                    extSrcInfo = ObneTec.MTEnum.ExtSrcInfoEnum.EXT_SRC_MODE_SETTING_FAIL;
                    break;
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.EXT_SRC_SWEEP_MODE_DONE:
                    extSrcInfo = ObneTec.MTEnum.ExtSrcInfoEnum.EXT_SRC_SWEEP_MODE_DONE;
                    break;
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.EXT_SRC_PULSE_GEN_SET_UP_FAIL:
                    extSrcInfo = ObneTec.MTEnum.ExtSrcInfoEnum.PULSE_GEN_SET_UP_FAIL;
                    break;
            }

            return extSrcInfo;
        }

        /// <summary>
        /// Builds an ExtSrcDispInfoEventArg from the DSP notification. The display type comes from
        /// the notification's ID, the info kind from its status, and the source and channel from
        /// the struct.
        /// </summary>
        private void ParseDisplayInfo_DspExtSrcInfo(object sender, DspDisplayInfoArgs<DspExtSrcDisplayInfo> e)
        {
            ObneTec.MTEnum.DisplayInfoType info = ObneTec.MTEnum.DisplayInfoType.PHASE_LOCK_TYPE;

            ObneTec.MTEnum.ExtSrcInfoEnum extSrcInfo;

            // ActionHelper.GetMTDisplayInfo turns the DSP display ID into the client
            // DisplayInfoType that goes into the argument.
            info = ActionHelper.GetMTDisplayInfo(e.m_Id);

            // m_Status is cast to STATUS_TYPE before the lookup. A status outside the eight mapped
            // cases gives ExtSrcInfoEnum.NONE.
            extSrcInfo = GetExtSrcInfoEnum((AC_ManagedDspTypes.DspConst.STATUS_TYPE)e.m_Status);
            DspExtSrcDisplayInfo dhi = e.m_Value;

            ActionHelper.GetMTExtSrcEnum(e.m_Value.srcNum);

            ObneTec.ExtSrcDispInfoEventArg extSrcEventArg = null;
            // A double value is included only when all sub-statuses were sent, taken from
            // generalInfo.doubleVal[0]. Otherwise the constructor overload without a value is
            // used.
            if (dhi.subStatus == AC_ManagedDspTypes.DspConst.SUB_STATUS_TYPE.ALL_SUB_STATUS)
            {
                extSrcEventArg = new ObneTec.ExtSrcDispInfoEventArg(ActionHelper.GetMTExtSrcEnum(dhi.srcNum),
                                                                 (ObneTec.MTEnum.ChannelEnum)(int)dhi.channelNum,
                                                                 extSrcInfo,
                                                                 dhi.generalInfo.doubleVal[0],
                                                                 info);
            }
            else
            {
                extSrcEventArg = new ObneTec.ExtSrcDispInfoEventArg(ActionHelper.GetMTExtSrcEnum(dhi.srcNum),
                                                                (ObneTec.MTEnum.ChannelEnum)(int)dhi.channelNum,
                                                                extSrcInfo, info);
            }

            if (ExtSrcDisplayInfoEvent != null)
            {
                ExtSrcDisplayInfoEvent(this, extSrcEventArg);
            }
        }

        /// <summary>
        /// Maps four DSP ALC steps to client steps. An unlisted step keeps the initial FPG_CURVE,
        /// the same result as RECEIVER_OFFSET_STEP.
        /// </summary>
        private ObneTec.MTEnum.ALCPartialType ConvertDSPAlcStepToMTAlcStep(AC_ManagedDspTypes.DspConst.ALC_STEP_TYPE step)
        {
            ObneTec.MTEnum.ALCPartialType mtAlcStep = ObneTec.MTEnum.ALCPartialType.FPG_CURVE;

            switch (step)
            {
                case AC_ManagedDspTypes.DspConst.ALC_STEP_TYPE.RECEIVER_OFFSET_STEP:
                    mtAlcStep = ObneTec.MTEnum.ALCPartialType.FPG_CURVE;
                    break;
                case AC_ManagedDspTypes.DspConst.ALC_STEP_TYPE.VERIFY_ALC_RESULTS_STEP:
                    mtAlcStep = ObneTec.MTEnum.ALCPartialType.VERIFY_ALC_RESULTS;
                    break;
                case AC_ManagedDspTypes.DspConst.ALC_STEP_TYPE.STEP_PLC_GEN:
                    mtAlcStep = ObneTec.MTEnum.ALCPartialType.STEP_PLC_CURVE;
                    break;
                case AC_ManagedDspTypes.DspConst.ALC_STEP_TYPE.POWER_LEVEL_ACCURACY_STEP:
                    mtAlcStep = ObneTec.MTEnum.ALCPartialType.PWR_LVL_ACC;
                    break;
            }
            return mtAlcStep;
        }

        /// <summary>
        /// Maps the four known DSP hardware module types onto client module types. Every other
        /// value, through the default branch, becomes HardwareModuleTypeEnum.NONE.
        /// </summary>
        private ObneTec.MTEnum.HardwareModuleTypeEnum ConvertDSPModuleTypeToMTModuleType(AC_ManagedDspTypes.DspConst.HARDWARE_MODULE_TYPE type)
        {
            // initialized to something so that the compiler is happy
            ObneTec.MTEnum.HardwareModuleTypeEnum mtType = ObneTec.MTEnum.HardwareModuleTypeEnum.NONE;

            switch (type)
            {
                case AC_ManagedDspTypes.DspConst.HARDWARE_MODULE_TYPE.RECEIVER_MODULE:
                    mtType = ObneTec.MTEnum.HardwareModuleTypeEnum.RECEIVER;
                    break;
                case AC_ManagedDspTypes.DspConst.HARDWARE_MODULE_TYPE.FREQ_CONTROL_MODULE:
                    mtType = ObneTec.MTEnum.HardwareModuleTypeEnum.FREQUENCY_CONTROL;
                    break;
                case AC_ManagedDspTypes.DspConst.HARDWARE_MODULE_TYPE.SOURCE_MODULE:
                    mtType = ObneTec.MTEnum.HardwareModuleTypeEnum.SOURCE;
                    break;
                case AC_ManagedDspTypes.DspConst.HARDWARE_MODULE_TYPE.OVERALL_MODULE:
                    mtType = ObneTec.MTEnum.HardwareModuleTypeEnum.OVERALL_HARDWARE;
                    break;
                default:
                    mtType = ObneTec.MTEnum.HardwareModuleTypeEnum.NONE;
                    break;
            }
            return mtType;
        }

        /// <summary>
        /// Reports the power-up self-test outcome. DSP_SELFTEST_PASSED gives SUCCESS and
        /// DSP_SELFTEST_FAILED gives FAILED; any other status keeps the initial SUCCESS and is
        /// still raised.
        /// </summary>
        private void ParseDisplayInfo_DspFinalSelfTestInfo(object sender, DspDisplayInfoArgs<object> e)
        {
            ObneTec.MTEnum.CalStatus status = ObneTec.MTEnum.CalStatus.SUCCESS;

            switch (e.m_Status)
            {
                // DSP finial power up self test passed, no bad hardware detected
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.DSP_SELFTEST_PASSED:
                    status = ObneTec.MTEnum.CalStatus.SUCCESS;
                    break;

                // DSP finial power up self test failed, bad hardware detected
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.DSP_SELFTEST_FAILED:
                    status = ObneTec.MTEnum.CalStatus.FAILED;
                    break;
            }

            if (FinalSelfTestStatusEvent != null)
            {
                FinalSelfTestStatusEvent.Invoke(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>(status));
            }
        }

        /// <summary>
        /// Forwards one self-test record. Only DSP_SELFTEST_INFO_INDIVIDUAL marks it FAILED; any
        /// other status reports SUCCESS, while the test name, the four values and the high and low
        /// limits are copied unchanged.
        /// </summary>
        private void ParseDisplayInfo_DspSelfTestInfo(object sender, DspDisplayInfoArgs<AC_ManagedDspTypes.DspConst.SELFTEST_INFO> e)
        {
            AC_ManagedDspTypes.DspConst.SELFTEST_INFO dhi = e.m_Value;
            ObneTec.MTEnum.CalStatus calStatus = ObneTec.MTEnum.CalStatus.SUCCESS;

            if (e.m_Status == AC_ManagedDspTypes.DspConst.STATUS_TYPE.DSP_SELFTEST_INFO_INDIVIDUAL)
            {
                calStatus = ObneTec.MTEnum.CalStatus.FAILED;
            }

            if (SelfTestInfoEvent != null)
            {
                // The module type is the only field converted, through
                // ConvertDSPModuleTypeToMTModuleType. An unknown hw_type arrives at clients as
                // NONE.
                SelfTestInfoEvent.Invoke(this, new ObneTec.SelfTestEventArgs(ConvertDSPModuleTypeToMTModuleType(dhi.hw_type),
                    dhi.test_name, calStatus, dhi.selftest_val,
                    dhi.selftest_val2, dhi.selftest_val3, dhi.selftest_val4, dhi.max_high, dhi.max_low));
            }
        }

        /// <summary>
        /// Copies the measured power, expected power and verify frequency out of the DSP failure
        /// struct into the client argument, in that order.
        /// </summary>
        private void ParseDisplayInfo_DspAlcVerifyFailInfo(object sender, DspDisplayInfoArgs<AC_ManagedDspTypes.DspConst.ALC_VERIFY_FAIL_INFO> e)
        {
            if (AlcVerifyInfoEvent != null)
            {
                AlcVerifyInfoEvent.Invoke(this, new ObneTec.AlcVerifyEventArgs(e.m_Value.meas_pwr,
                    e.m_Value.expect_pwr, e.m_Value.verify_freq ));
            }
        }

        /// <summary>
        /// Wraps the lock-error struct in a one-parameter argument. Display ID and status are not
        /// looked at.
        /// </summary>
        private void ParseDisplayInfo_DspLockErrorInfo(object sender, DspDisplayInfoArgs<AC_ManagedDspTypes.DspConst.LOCK_ERROR_INFO> e)
        {
            if (LockErrorChangeEvent != null)
            {
                LockErrorChangeEvent.Invoke(this, new ObneTec.OneParamEventArg<AC_ManagedDspTypes.DspConst.LOCK_ERROR_INFO>(e.m_Value));
            }
        }

        /// <summary>
        /// Lets other code in the assembly push a calibration status to the same subscribers that
        /// receive the DSP-driven CalStatusChangedEvent values.
        /// </summary>
        internal void SendCalStatusEvent(ObneTec.MTEnum.CalStatus calStatus)
        {
            if (CalStatusChangedEvent != null)
            {
                CalStatusChangedEvent.Invoke(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>(calStatus));
            }
        }

        /// <summary>
        /// Shares HardwareCalStatusEvent with the two external-hardware completion statuses handled
        /// in ParseDisplayInfo_DspInfoAsObject.
        /// </summary>
        internal void SendHardwareCalStatusEvent(ObneTec.MTEnum.CalStatus calStatus)
        {
            if (HardwareCalStatusEvent != null)
            {
                // just send back started as there is only one event that is being returned
                HardwareCalStatusEvent.Invoke(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>(ObneTec.MTEnum.CalStatus.HW_CAL_STARTED));
            }
        }


        /// <summary>
        /// Handles notifications whose payload is an object. The payload itself is never read: the
        /// display ID picks a group, the status inside it picks the action, and every event raised
        /// here carries only fixed enum values.
        /// </summary>
        private void ParseDisplayInfo_DspInfoAsObject(object sender, DspDisplayInfoArgs<object> e)
        {
            AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID id = e.m_Id;
            switch (id)
            {
                case AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID.CH_OVERVIEW:
                    {
                        // Within CH_OVERVIEW only the status matters. Statuses not listed below
                        // fall out of the inner switch and do nothing.
                        AC_ManagedDspTypes.DspConst.STATUS_TYPE status = e.m_Status;
                        switch (status)
                        {
                            // confirm that the PC has received a message that calibration has started
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.PC_RECEIVED_TRANSFER_CAL_DATA_MESSAGE:
                                if (CalStatusChangedEvent != null)
                                {
                                    CalStatusChangedEvent.Invoke(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>(ObneTec.MTEnum.CalStatus.SUCCESS));
                                }
                                break;

                            // things to do in case calibration failed
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.FPC_FAILURE:
                            // Both statuses fall through to the same abort event, so subscribers
                            // cannot tell an FPC failure from a received abort.
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.DSP_RCVD_CAL_ABORT:
                                if (CalAbortEvent != null)
                                {
                                    CalAbortEvent.Invoke(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>(ObneTec.MTEnum.CalStatus.SUCCESS));
                                }
                                break;

                            // Defining a new event here that is only valid for I&F calibration.
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.IF_FAILURE:
                                if (IFCalAbortEvent != null)
                                {
                                    IFCalAbortEvent.Invoke(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>(ObneTec.MTEnum.CalStatus.SUCCESS));
                                }
                                break;

                            // this is a special case for IF
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.IF_FPC_FAILURE:
                                if (IFCalStatusChangedEvent != null)
                                {
                                    IFCalStatusChangedEvent.Invoke(this,
                                        new ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>(ObneTec.MTEnum.CalStatus.SUCCESS));
                                }
                                break;

                            // for external test hardware, receiver calibration done
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.EXT_SRC_RX_CAL_DONE:
                                // This status and EXT_SRC_FPC_DONE both use
                                // HardwareCalStatusEvent, told apart by the CalStatus value they
                                // send.
                                if (HardwareCalStatusEvent != null)
                                {
                                    HardwareCalStatusEvent(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>(ObneTec.MTEnum.CalStatus.ADVANCED_RCVR_CAL_DONE));
                                }
                                break;

                            // for extenral test hardware, phase cal done
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.EXT_SRC_FPC_DONE:
                                if (HardwareCalStatusEvent != null)
                                {
                                    HardwareCalStatusEvent(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>(ObneTec.MTEnum.CalStatus.EXT_PHASE_CAL_DONE));
                                }
                                break;
                        }
                        break;
                    }

                case AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID.HARDWARE_CAL:
                    {
                        // HARDWARE_CAL statuses raise warnings, write a log line or show a
                        // message. Other statuses in this group are ignored.
                        switch (e.m_Status)
                        {
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.POWER_METER_READING_TIMEOUT:
                                if (PowerMeterErrorEvent != null)
                                {
                                    // the power meter sent us an error event, pass it on to clients
                                    PowerMeterErrorEvent.Invoke(this, new ObneTec.TwoParamEventArgs<ObneTec.MTEnum.PowerMeterError, ObneTec.MTEnum.DisplayInfoType>(
                                        ObneTec.MTEnum.PowerMeterError.PM_READING_TIMEOUT, ObneTec.MTEnum.DisplayInfoType.WARNING_INFO));
                                }
                                break;

                            // when dsp tells us that there is a trigger issue, we let the clients know there is an issue
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.TRIGGER_TOO_FAST:
                                if (TriggerTooFastEvent != null)
                                {
                                    TriggerTooFastEvent.Invoke(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.DisplayInfoType>(ObneTec.MTEnum.DisplayInfoType.WARNING_INFO));
                                }
                                break;

                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.ALC_WARNING:
                                if (AlcRelatedEvent != null)
                                {
                                    AlcRelatedEvent.Invoke(this, new ObneTec.TwoParamEventArgs<ObneTec.MTEnum.ALCWarningInfo, ObneTec.MTEnum.DisplayInfoType>(
                                        ObneTec.MTEnum.ALCWarningInfo.ALC_CURVE_WARNING, ObneTec.MTEnum.DisplayInfoType.WARNING_INFO));
                                }
                                break;

                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.PC_SEND_START_SWEEP_CH17:
                                // Only logged to the event log, with no client event raised.
                                MtELWrapper.WriteErrorToEventLog("PC sends Start sweep Ch17 to DSP.");
                                break;

                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.SWITCH_TO_EXT_TEST_SET_FAIL:
                                // Reported to clients only when the external-ports test set is
                                // configured on; otherwise the failure is dropped. The integer
                                // handler treats the same status the same way.
                                if (SysCtrl.Configuration.IsExternalPortsTestSetOn)
                                {
                                    SysCtrl.InformClientOfDisplayMessage("Problem when setting switch for Ext. Test Port.", ObneTec.MTEnum.DisplayInfoType.WARNING_INFO);
                                }
                                break;
                        }
                        break;
                    }

                case AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID.DIFFRACTION_INFO:
                    {
                        // DIFFRACTION_INFO carries the error-level statuses, most of them sent as
                        // ERROR_INFO.
                        switch (e.m_Status)
                        {
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.HW_CAL_FAILED:
                                if (CalStatusChangedEvent != null)
                                {
                                    CalStatusChangedEvent.Invoke(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>(ObneTec.MTEnum.CalStatus.FAILED));
                                }
                                break;

                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.POWER_METER_FETCH_DATA_FAIL:
                                if (PowerMeterErrorEvent != null)
                                {
                                    // the power meter sent us an error event, pass it on to clients
                                    PowerMeterErrorEvent.Invoke(this, new ObneTec.TwoParamEventArgs<ObneTec.MTEnum.PowerMeterError, ObneTec.MTEnum.DisplayInfoType>(
                                        ObneTec.MTEnum.PowerMeterError.PM_FETCH_DATA_FAIL, ObneTec.MTEnum.DisplayInfoType.ERROR_INFO));
                                }
                                break;

                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.FREQ_COUNTER_FETCH_DATA_FAIL:
                                if (FreqCounterErrorEvent != null)
                                {
                                    // the frequency counter sent us an error event, pass it on to clients
                                    FreqCounterErrorEvent.Invoke(this, new ObneTec.TwoParamEventArgs<ObneTec.MTEnum.FreqCounterError, ObneTec.MTEnum.DisplayInfoType>
                                        (ObneTec.MTEnum.FreqCounterError.FC_FETCH_DATA_FAIL, ObneTec.MTEnum.DisplayInfoType.ERROR_INFO));
                                }
                                break;

                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.IF_CAL_FAILURE:
                                if (IFCalStatusChangedEvent != null)
                                {
                                    IFCalStatusChangedEvent.Invoke(this,
                                        new ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus>(ObneTec.MTEnum.CalStatus.FAILED));
                                }
                                break;

                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.FLASH_SEGMENT_OVERFLOW:
                                // Goes to the service log rather than the event log, and clients
                                // are not told.
                                MtELWrapper.WriteErrorToServiceLog("Flash memory segment overflow");
                                break;

                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.EXT_SRC_FAST_TRIGGER_NOT_LOCKED:
                                // These external-source and test-set failures reach clients as
                                // display text through SysCtrl.InformClientOfDisplayMessage, not
                                // as a typed event.
                                SysCtrl.InformClientOfDisplayMessage("Ext. Src Fast Trigger Mode Not Locked.", ObneTec.MTEnum.DisplayInfoType.ERROR_INFO);
                                break;

                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.EXT_SRC_FAST_TRIGGER_NO_RESPONSE:
                                SysCtrl.InformClientOfDisplayMessage("Ext. Src Fast Trigger Mode No Response Error.", ObneTec.MTEnum.DisplayInfoType.ERROR_INFO);
                                break;

                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.NO_RESPONSE_FROM_SWITCH_TO_EXT_TEST_SET:
                                // Unlike SWITCH_TO_EXT_TEST_SET_FAIL, this message is shown
                                // whether or not the external-ports test set is configured on.
                                SysCtrl.InformClientOfDisplayMessage("No response from external test set.", ObneTec.MTEnum.DisplayInfoType.ERROR_INFO);
                                break;
                        }
                        break;
                    }

                // Display IDs other than the three above, such as SCAN_DATA_OVERVIEW, are ignored
                // for object payloads.
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles integer payloads by switching on the status only; m_Id is never read. What the
        /// integer means depends on the status: a port number, a reference on/off flag, an ALC step
        /// code or an ALC band.
        /// </summary>
        private void ParseDisplayInfo_DspInfoAsInteger(object sender, DspDisplayInfoArgs<int> e)
        {
            AC_ManagedDspTypes.DspConst.STATUS_TYPE status = e.m_Status;
            switch (status)
            {
                // Marks a flat or linear power calibration as a warning on one port. For example,
                // sub-status2 25 with m_Value 2 raises FlatPowerCalGoodNotWInfoEvent with WARNING
                // and the PortNumberEnum member whose value is 2.
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.PC_RCVE_CAL_TYPE_START:
                    {
                        // Only the GEN_INFO_INT sub-status is acted on. Any other sub-status ends
                        // the case without raising anything.
                        if (e.m_SubStatus == AC_ManagedDspTypes.DspConst.SUB_STATUS_TYPE.GEN_INFO_INT)
                        {
                            if (e.m_SubStatus2 == RcvrFpcSubStatus2)
                            {
                                if (FlatPowerCalGoodNotWInfoEvent != null)
                                {
                                    // The application is always NETWORK_ANALYZER. The channel
                                    // comes from e.channelNum through int, and the port is m_Value
                                    // cast directly.
                                    FlatPowerCalGoodNotWInfoEvent(this, new ObneTec.PortRelatedParamEventArgs<ObneTec.MTEnum.CalStatus>(ObneTec.MTEnum.CalStatus.WARNING,
                                        (ObneTec.MTEnum.ChannelEnum)(int)e.channelNum, ObneTec.MTEnum.ApplicationEnum.NETWORK_ANALYZER, (ObneTec.MTEnum.PortNumberEnum)e.m_Value));
                                }
                            }
                            else if (e.m_SubStatus2 == SrcSlpcSubStatus2)
                            {
                                if (LinearPowerCalGoodNotWInfoEvent != null)
                                {
                                    LinearPowerCalGoodNotWInfoEvent(this, new ObneTec.PortRelatedParamEventArgs<ObneTec.MTEnum.CalStatus>(ObneTec.MTEnum.CalStatus.WARNING,
                                        (ObneTec.MTEnum.ChannelEnum)(int)e.channelNum, ObneTec.MTEnum.ApplicationEnum.NETWORK_ANALYZER, (ObneTec.MTEnum.PortNumberEnum)e.m_Value));
                                }
                            }
                        }
                        break;
                    }

                // The same routing as PC_RCVE_CAL_TYPE_START, but the status sent is
                // CAL_IN_PROGRESS_GOOD instead of WARNING.
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.PC_RCVE_CAL_TYPE_INFO:
                    {
                        if (e.m_SubStatus == AC_ManagedDspTypes.DspConst.SUB_STATUS_TYPE.GEN_INFO_INT)
                        {
                            if (e.m_SubStatus2 == RcvrFpcSubStatus2)
                            {
                                if (FlatPowerCalGoodNotWInfoEvent != null)
                                {
                                    FlatPowerCalGoodNotWInfoEvent(this, new ObneTec.PortRelatedParamEventArgs<ObneTec.MTEnum.CalStatus>(ObneTec.MTEnum.CalStatus.CAL_IN_PROGRESS_GOOD,
                                        (ObneTec.MTEnum.ChannelEnum)(int)e.channelNum, ObneTec.MTEnum.ApplicationEnum.NETWORK_ANALYZER, (ObneTec.MTEnum.PortNumberEnum)e.m_Value));
                                }
                            }
                            else if (e.m_SubStatus2 == SrcSlpcSubStatus2)
                            {
                                if (LinearPowerCalGoodNotWInfoEvent != null)
                                {
                                    LinearPowerCalGoodNotWInfoEvent(this, new ObneTec.PortRelatedParamEventArgs<ObneTec.MTEnum.CalStatus>(ObneTec.MTEnum.CalStatus.CAL_IN_PROGRESS_GOOD,
                                        (ObneTec.MTEnum.ChannelEnum)(int)e.channelNum, ObneTec.MTEnum.ApplicationEnum.NETWORK_ANALYZER, (ObneTec.MTEnum.PortNumberEnum)e.m_Value));
                                }
                            }
                        }
                        break;
                    }

                // Any nonzero value means the external reference is in use, so 1 and -1 both count
                // as external, and only 0 means internal. The model decides whether the 100 MHz or
                // the 10 MHz event carries it.
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.START_10MHZ_REF_EXTERNAL:
                    {
                        if (e.m_Value != 0)
                        {
                            // ROBIN reports this status as a 100 MHz reference change, even though
                            // the status name mentions 10 MHz.
                            if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.ROBIN)
                            {
                                if (HundredMHzReferenceChangeEvent != null)
                                {
                                    HundredMHzReferenceChangeEvent.Invoke(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.HundredMHzReference>(ObneTec.MTEnum.HundredMHzReference.EXTERNAL_USED));
                                }   
                            }
                            else
                            {
                                if (TenMHzReferenceChangeEvent != null)
                                {
                                    TenMHzReferenceChangeEvent.Invoke(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.TenMHzReference>(ObneTec.MTEnum.TenMHzReference.EXTERNAL_USED));
                                }   
                            }
                        }
                        // switched to internal
                        else
                        {
                            if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.ROBIN)
                            {
                                if (HundredMHzReferenceChangeEvent != null)
                                {
                                    HundredMHzReferenceChangeEvent.Invoke(this, 
                                        new ObneTec.OneParamEventArg<ObneTec.MTEnum.HundredMHzReference>(ObneTec.MTEnum.HundredMHzReference.INTERNAL_USED));
                                }   
                            }
                            else
                            {
                                if (TenMHzReferenceChangeEvent != null)
                                {
                                    TenMHzReferenceChangeEvent.Invoke(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.TenMHzReference>(ObneTec.MTEnum.TenMHzReference.INTERNAL_USED));
                                }   
                            }
                        }
                        break;
                    }
                
                // The same gate on IsExternalPortsTestSetOn as the HARDWARE_CAL case in the object
                // handler, because this status can arrive through either payload type.
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.SWITCH_TO_EXT_TEST_SET_FAIL:
                    if (SysCtrl.Configuration.IsExternalPortsTestSetOn)
                    {
                        SysCtrl.InformClientOfDisplayMessage("Problem when setting switch for Ext. Test Port.", ObneTec.MTEnum.DisplayInfoType.WARNING_INFO);
                    }
                    break;
                
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.START_ALC_STEP_SCAN_DONE:
                    if (AlcStepEvent != null)
                    {
                        // m_Value is cast to the DSP ALC_STEP_TYPE and then mapped. An unknown
                        // step code reaches clients as FPG_CURVE.
                        AlcStepEvent.Invoke(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.ALCPartialType>(ConvertDSPAlcStepToMTAlcStep((AC_ManagedDspTypes.DspConst.ALC_STEP_TYPE)e.m_Value)));
                    }
                    break;
                
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.START_ALC_TUNING:
                    if (AlcPwrLvlBandErrEvent != null)
                    {
                        // No conversion helper is used here. The DSP integer becomes an
                        // ALCBandEnum by a plain cast; for example, 1 becomes the band whose value
                        // is 1.
                        AlcPwrLvlBandErrEvent.Invoke(this, new ObneTec.TwoParamEventArgs<ObneTec.MTEnum.ALCBandEnum, ObneTec.MTEnum.DisplayInfoType>(
                            (ObneTec.MTEnum.ALCBandEnum)e.m_Value, ObneTec.MTEnum.DisplayInfoType.ERROR_INFO));
                    }
                    break;

                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.NO_RESPONSE_FROM_SWITCH_TO_EXT_TEST_SET:
                    SysCtrl.InformClientOfDisplayMessage("No response from external test set.", ObneTec.MTEnum.DisplayInfoType.ERROR_INFO);
                    break;

                default:
                    break;
            }
        }

        private void ParseHardwareCalStatusInfo(AC_ManagedDspTypes.DspConst.STATUS_TYPE status)
        {
        }

        /// <summary>
        /// Called only by the float handler, for CH_OVERVIEW statuses that are not max-error
        /// reports. Only the two percentage statuses raise events, and every other status is
        /// dropped.
        /// </summary>
        private void ParseHardwareCalPercentageInfo(DspDisplayInfoArgs<float> e)
        {
            switch (e.m_Status)
            {
                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.HW_CAL_IN_PROGRESS:
                    if (CalPercentageChangeEvent != null)
                    {
                        CalPercentageChangeEvent.Invoke(this, new ObneTec.OneParamEventArg<float>(e.m_Value));
                    }
                    break;

                case AC_ManagedDspTypes.DspConst.STATUS_TYPE.SELF_TEST_POWER_UP_PERCENTAGE:
                    if (PwrUpSelfTestPercentageChangeEvent != null)
                    {
                        PwrUpSelfTestPercentageChangeEvent.Invoke(this, new ObneTec.OneParamEventArg<float>(e.m_Value));
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles float payloads. Only CH_OVERVIEW is acted on; the other three known IDs are
        /// listed explicitly and ignored, as are unknown ones through the default branch.
        /// </summary>
        private void ParseDisplayInfo_DspInfoAsFloat(object sender, DspDisplayInfoArgs<float> e)
        {
            AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID id = e.m_Id;
            switch (id)
            {
                case AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID.SCAN_DATA_OVERVIEW:
                case AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID.DIFFRACTION_INFO:
                case AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID.HARDWARE_CAL:
                    break;

                case AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID.CH_OVERVIEW:
                    {
                        // The five max-error statuses are tested in turn, and only a status
                        // matching none of them is passed on as a possible percentage. Adding a
                        // new float status means deciding which side of this chain it belongs on.
                        if (e.m_Status == AC_ManagedDspTypes.DspConst.STATUS_TYPE.CURRENT_MAXERR_ALC_CURVE)
                        {
                            if (AlcMaxErrEvent != null)
                            {
                                AlcMaxErrEvent.Invoke(this, new ObneTec.TwoParamEventArgs<float, ObneTec.MTEnum.DisplayInfoType>(e.m_Value, ObneTec.MTEnum.DisplayInfoType.MAX_ERR_INFO));
                            }
                        }
                        else if (e.m_Status == AC_ManagedDspTypes.DspConst.STATUS_TYPE.CURRENT_MAXERR_TEN_MHZREF)
                        {
                            if (TenMHzCalMaxErrEvent != null)
                            {
                                TenMHzCalMaxErrEvent.Invoke(this, new ObneTec.TwoParamEventArgs<float, ObneTec.MTEnum.DisplayInfoType>(e.m_Value,
                                    ObneTec.MTEnum.DisplayInfoType.MAX_ERR_INFO));
                            }
                        }
                        else if (e.m_Status == AC_ManagedDspTypes.DspConst.STATUS_TYPE.CURRENT_MAXERR_HUNDRED_MHZREF)
                        {
                            if (HundredMHzCalMaxErrEvent != null)
                            {
                                HundredMHzCalMaxErrEvent.Invoke(this, new ObneTec.TwoParamEventArgs<float, ObneTec.MTEnum.DisplayInfoType>(e.m_Value,
                                    ObneTec.MTEnum.DisplayInfoType.MAX_ERR_INFO));
                            }
                        }
                        else if (e.m_Status == AC_ManagedDspTypes.DspConst.STATUS_TYPE.CURRENT_MAXERR_FPC)
                        {
                            if (FPCCalMaxErrEvent != null)
                            {
                                FPCCalMaxErrEvent.Invoke(this, new ObneTec.TwoParamEventArgs<float, ObneTec.MTEnum.DisplayInfoType>(e.m_Value, 
                                    ObneTec.MTEnum.DisplayInfoType.MAX_ERR_INFO));
                            }
                        }
                        else if (e.m_Status == AC_ManagedDspTypes.DspConst.STATUS_TYPE.CURRENT_MAXERR_LPC)
                        {
                            if (LPCCalMaxErrEvent != null)
                            {
                                LPCCalMaxErrEvent.Invoke(this, new ObneTec.TwoParamEventArgs<float, ObneTec.MTEnum.DisplayInfoType>(e.m_Value, 
                                    ObneTec.MTEnum.DisplayInfoType.MAX_ERR_INFO));
                            }
                        }
                        else
                        {
                            // For example, HW_CAL_IN_PROGRESS with value 42.5 ends here and raises
                            // CalPercentageChangeEvent with 42.5. An unknown status ends here too
                            // and is dropped.
                            ParseHardwareCalPercentageInfo(e);
                        }
                        break;
                    }

                default:
                    break;
            }
        }

        /// <summary>
        /// Handles double payloads. The display ID picks the group and the status picks the event,
        /// with the value and status forwarded together in a DisplayInfoOneParamEventArgs.
        /// </summary>
        private void ParseDisplayInfo_DspInfoAsDouble(object sender, DspDisplayInfoArgs<double> e)
        {
            AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID id = e.m_Id;

            switch (id)
            {
                case AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID.DIFFRACTION_INFO:
                    {
                        AC_ManagedDspTypes.DspConst.STATUS_TYPE status = e.m_Status;
                        // SCAN_RESULTS_RETURNED is the only status acted on under
                        // DIFFRACTION_INFO, and it is tagged UNSETTLED_MEASUREMENT_INFO.
                        if (status == AC_ManagedDspTypes.DspConst.STATUS_TYPE.SCAN_RESULTS_RETURNED)
                        {
                            if (DisplayInfoWithDoubleEvent != null)
                            {
                                DisplayInfoWithDoubleEvent.Invoke(this, new ObneTec.DisplayInfoOneParamEventArgs<double>(e.m_Value, 
                                    e.m_Status, ObneTec.MTEnum.DisplayInfoType.UNSETTLED_MEASUREMENT_INFO));
                            }
                        }
                    }
                    break;

                case AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID.HARDWARE_CAL:
                    {
                        switch (e.m_Status)
                        {
                            // The double value and status go to UnsettledMeasurementFoundEvent as
                            // WARNING_INFO, a separate event from DisplayInfoWithDoubleEvent.
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.PLC_REDUNDANT_GOOD_POINTS:
                                if (UnsettledMeasurementFoundEvent != null)
                                {
                                    UnsettledMeasurementFoundEvent.Invoke(this, new ObneTec.DisplayInfoOneParamEventArgs<double>(e.m_Value,
                                        e.m_Status, ObneTec.MTEnum.DisplayInfoType.WARNING_INFO));
                                }
                                break;

                            // These five tone-bandwidth errors share one event. Subscribers tell
                            // them apart by the status in the argument.
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.UPPER_RCVR_IF_FLATNESS_TONE_BANDWIDTH_ERROR:
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.UPPER_RCVR_FLATNESS_TONE_BANDWIDTH_ERROR:
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.LOWER_RCVR_FLATNESS_TONE_BANDWIDTH_ERROR:
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.LOWER_RCVR_IF_FLATNESS_TONE_BANDWIDTH_ERROR:
                            case AC_ManagedDspTypes.DspConst.STATUS_TYPE.SOURCE_FLATNESS_TONE_BANDWIDTH_ERROR:
                                if (DisplayInfoWithDoubleEvent != null)
                                {
                                    DisplayInfoWithDoubleEvent.Invoke(this, new ObneTec.DisplayInfoOneParamEventArgs<double>(e.m_Value,
                                        e.m_Status, ObneTec.MTEnum.DisplayInfoType.WARNING_INFO));
                                }
                                break;
                        }
                        break;
                    }

                // if DIF ID is set up to zero by somebody, return
                case AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID.SCAN_DATA_OVERVIEW:
                    break;
                // CH_OVERVIEW has no double-valued statuses handled here, so it is ignored, like
                // every ID not listed.
                case AC_ManagedDspTypes.DspConst.DIF_INFO_DISPLAY_ID.CH_OVERVIEW:
                    break;

                default:
                    break;
            }
        }
    }
}
