/*
 * Runs the instrument's hardware calibrations from start to finish and keeps their stored results.
 * Perform checks the system state and picks a start flag and a next state for the cal it is
 * handed. It makes that cal the active one and sets CalInProgress. Completion, percentage, abort
 * and power-meter error events from DisplayInfoUtil or from power-meter calibration objects then
 * report to the active cal, restart sweeping and return the system to MEAS. Most handlers use the
 * active cal without a null check, and CalInProgress suspends automatic IF cal until it is
 * cleared. Other members read cal time stamps from the DSP and save or load every existing cal as
 * one XML file.
 */
using System;

using ObneTec;
using ObneTec.VNAException;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.Sweep;
using AC_ManagedDspTypes;
using System.Xml;
using AC_IntCommonInterfaces;
using System.Windows.Forms;
using Mobius_USB_Interface;
using Mobius_USB_Interface_Krakatoa;
using System.IO;
using System.Collections.Generic;

namespace VallaLio.Impl
{
    /// <summary>
    /// Implements the public IHardwareCal surface and the internal controller interface. One
    /// instance holds every calibration object of the system. Apart from the two objects built in
    /// the constructor, each per-cal field stays null until it is assigned through the properties
    /// below.
    /// </summary>
    internal class HardwareCal : MTObjectsWithSystemControl, IHardwareCal, IIHardwareCalController
    {
        /// <summary>
        /// Static, so every HardwareCal instance shares it. DisplayInfoUtil_PowerMeterErrorEvent
        /// sets it on entry and clears it on exit. It returns at once while the flag is set, so a
        /// second power-meter error that arrives while the first is being handled is dropped.
        /// </summary>
        private static bool serviceingPowerMeterError = false;

        #region Constructor
        /// <summary>
        /// Subscribes ten DisplayInfoUtil events to the handlers below, so status, abort,
        /// percentage, power-meter error and self-test reports reach this object from the moment it
        /// is built.
        /// </summary>
        public HardwareCal(SystemControl sysControl)
            : base(sysControl)
        {
            SysCtrl.DisplayInfoUtil.CalAbortEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(DisplayInfoUtil_CalAbortEvent);
            SysCtrl.DisplayInfoUtil.CalPercentageChangeEvent += new EventHandler<OneParamEventArg<float>>(DisplayInfoUtil_CalPercentageChangeEvent);
            SysCtrl.DisplayInfoUtil.CalStatusChangedEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(DisplayInfoUtil_CalStatusChangedEvent);
            SysCtrl.DisplayInfoUtil.IFCalAbortEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(DisplayInfoUtil_IFCalAbortEvent);
            SysCtrl.DisplayInfoUtil.IFCalStatusChangedEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(DisplayInfoUtil_IFCalStatusChangedEvent);
            SysCtrl.DisplayInfoUtil.PowerMeterErrorEvent += new EventHandler<TwoParamEventArgs<ObneTec.MTEnum.PowerMeterError, ObneTec.MTEnum.DisplayInfoType>>(DisplayInfoUtil_PowerMeterErrorEvent);

            SysCtrl.DisplayInfoUtil.PwrUpSelfTestPercentageChangeEvent += new EventHandler<OneParamEventArg<float>>(DisplayInfoUtil_PwrUpSelfTestPercentageChangeEvent);
            SysCtrl.DisplayInfoUtil.FinalSelfTestStatusEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(DisplayInfoUtil_FinalSelfTestStatusEvent);
            SysCtrl.DisplayInfoUtil.SelfTestInfoEvent += new EventHandler<SelfTestEventArgs>(DisplayInfoUtil_SelfTestInfoEvent);
            SysCtrl.DisplayInfoUtil.HardwareCalStatusEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(DisplayInfoUtil_HardwareCalStatusEvent);
            // Written to the field rather than through CalInProgress, whose setter would reach
            // IFCal and ActiveHardwareCal, both still unassigned at this point.
            calInProgress = false;
            this.changeInPogress = false;

            // Only the setup applier and the loaded-cal record are created here; the calibration
            // objects come in later through the property setters.
            this.applyHardwareCalSetup = new ApplyHardwareCal(sysControl);
            currentLoadedCal = new CurrentLoadedCal();
        }



        #endregion Constructor

        #region private attibutes
        private IApplyHardwareCalSetup applyHardwareCalSetup = null;
        IICurrentLoadedCal currentLoadedCal = null;
        private ObneTec.ISourceCal sourceCal;
        private ObneTec.ILoCalCollection loCals;
        private ILoCal modularBBLOCal;
        private ISQMPowerCalCollection sqmPowerCals = null;
        private IFCal ifCalClass;
        private ObneTec.ISelfTest selfTest = null;
        private ITSAlcVerifyConfig alcVerifyConfig = null;
        private ObneTec.IAlcCal alcCal = null;
        private ObneTec.ILoCal loCal = null;
        private IAlcCal modularAlcCal = null;
        private ObneTec.IAnalogInCal analogInCal = null;
        private ObneTec.IMsVesuviusCal vesuviusCal = null;
        private ObneTec.IMsVesuviusCal krakatoaCal = null;
        private ObneTec.ISystemReferenceCal tenMHzCal = null;
        private ObneTec.ISystemReferenceCal hundredMHzCal = null;
        private IFlatTestPortCalControl flatTestPortCalCtrl = null;
        private ILinearPowerCalControl linearPowerCalCtrl = null;
        private bool calInProgress = false;
        /// <summary>
        /// True while a ten or hundred MHz mechanical-change cal runs. Perform refuses a second
        /// mechanical change while it is set, and DisplayInfoUtil_CalStatusChangedEvent clears it
        /// when that change reports.
        /// </summary>
        private bool changeInPogress = false;
        /// <summary>
        /// The cal being driven. Perform, LoadCalFile and every power-meter method below overwrite
        /// it. Most handlers use it without a null check, so it must be set before the first cal
        /// event arrives.
        /// </summary>
        private IIHardwareCal activeHardwareCal = null;
        /// <summary>
        /// Holds the automatic IF cal setting saved when CalInProgress turns true, so that setting
        /// can be restored when CalInProgress turns false.
        /// </summary>
        private bool enableIFCalFlag = false;
        /// <summary>
        /// Lets Perform accept a new cal while the system is already outside MEAS and not
        /// troubleshooting. It is reset to false whenever CalInProgress ends.
        /// </summary>
        private bool inMultipleCals;
        private ObneTec.IIFCalInterface ifCal = null;
        private ObneTec.IIFCalInterface ifFilterCal = null; 
        #endregion private attibutes
        /// <summary>
        /// Asks DSP channel 1 for the time stamp of the stored cal named by queryId and writes the
        /// answer into status. DATA_VALID sets CalExist and builds TimeStamp from the six struct
        /// fields. Any other response clears CalExist and leaves TimeStamp as it was. In simulation
        /// mode status is not touched at all. A time stamp with a field out of range, such as month
        /// 0, makes the DateTime constructor throw.
        /// </summary>
        internal void QueryCalStatus(DspConst.DIF_QUERY_ID queryId, HardwareCalStatus status)
        {
            if (SysCtrl.IsSimulationMode) return;

            IDspChannelCollection channels = SysCtrl.HamClass.DspChannelCollection;
            IDspChannel chan = channels.GetChannel(1);
            DspConst.TIME_STAMP_STRUCT TS = new DspConst.TIME_STAMP_STRUCT();
            uint response = (uint)DspConst.DSP_ERROR_CODE.NO_ERROR;
            response = chan.Query.GetCalStatus(ref TS, queryId);
            if (response == (uint)DspConst.QUERY_DATA_RESPONSE.DATA_VALID)
            {
                status.CalExist = true;
                status.TimeStamp = new DateTime((int)TS.Year, (int)TS.Month, (int)TS.Date, (int)TS.Hour, (int)TS.Minute, (int)TS.Second);
            }
            else
            {
                status.CalExist = false;
            }
        }

        /// <summary>
        /// Same query and result handling as the first overload, with the frequency band passed to
        /// the DSP so that high-band and low-band cals are dated separately.
        /// </summary>
        internal void QueryCalStatus(DspConst.DIF_QUERY_ID queryId, HardwareCalStatus status, DspConst.FREQ_TYPE freqType)
        {
            if (SysCtrl.IsSimulationMode) return;

            IDspChannelCollection channels = SysCtrl.HamClass.DspChannelCollection;
            IDspChannel chan = channels.GetChannel(1);
            DspConst.TIME_STAMP_STRUCT TS = new DspConst.TIME_STAMP_STRUCT();
            uint response = (uint)DspConst.DSP_ERROR_CODE.NO_ERROR;
            response = chan.Query.GetCalStatus(ref TS, queryId, freqType);
            if (response == (uint)DspConst.QUERY_DATA_RESPONSE.DATA_VALID)
            {
                status.CalExist = true;
                status.TimeStamp = new DateTime((int)TS.Year, (int)TS.Month, (int)TS.Date, (int)TS.Hour, (int)TS.Minute, (int)TS.Second);
            }
            else
            {
                status.CalExist = false;
            }
        }

        /// <summary>
        /// Adds a module number after the band. QueryAllCalStatus passes 0 for the main source and
        /// 1 for the modular baseband cals.
        /// </summary>
        internal void QueryCalStatus(DspConst.DIF_QUERY_ID queryId, HardwareCalStatus status, DspConst.FREQ_TYPE freqType, uint moduleType)
        {
            if (SysCtrl.IsSimulationMode) return;

            IDspChannelCollection channels = SysCtrl.HamClass.DspChannelCollection;
            IDspChannel chan = channels.GetChannel(1);
            DspConst.TIME_STAMP_STRUCT TS = new DspConst.TIME_STAMP_STRUCT();
            uint response = (uint)DspConst.DSP_ERROR_CODE.NO_ERROR;
            response = chan.Query.GetCalStatus(ref TS, queryId, freqType,moduleType);
            if (response == (uint)DspConst.QUERY_DATA_RESPONSE.DATA_VALID)
            {
                status.CalExist = true;
                status.TimeStamp = new DateTime((int)TS.Year, (int)TS.Month, (int)TS.Date, (int)TS.Hour, (int)TS.Minute, (int)TS.Second);
            }
            else
            {
                status.CalExist = false;
            }
        }

        /// <summary>
        /// Selects the stored cal by port and band.
        /// </summary>
        internal void QueryCalStatus(DspConst.DIF_QUERY_ID queryId, HardwareCalStatus status, MTEnum.PortNumberEnum port, DspConst.FREQ_TYPE freqType)
        {
            if (SysCtrl.IsSimulationMode) return;

            IDspChannelCollection channels = SysCtrl.HamClass.DspChannelCollection;
            IDspChannel chan = channels.GetChannel(1);
            DspConst.TIME_STAMP_STRUCT TS = new DspConst.TIME_STAMP_STRUCT();
            uint response = (uint)DspConst.DSP_ERROR_CODE.NO_ERROR;
            response = chan.Query.GetCalStatus(ref TS, queryId, port, freqType);
            if (response == (uint)DspConst.QUERY_DATA_RESPONSE.DATA_VALID)
            {
                status.CalExist = true;
                status.TimeStamp = new DateTime((int)TS.Year, (int)TS.Month, (int)TS.Date, (int)TS.Hour, (int)TS.Minute, (int)TS.Second);
            }
            else
            {
                status.CalExist = false;
            }
        }

        /// <summary>
        /// Port, band and module together. QueryAllCalStatus uses this form for every ALC target
        /// query, both main and modular.
        /// </summary>
        internal void QueryCalStatus(DspConst.DIF_QUERY_ID queryId, HardwareCalStatus status, MTEnum.PortNumberEnum port, DspConst.FREQ_TYPE freqType, uint module)
        {
            if (SysCtrl.IsSimulationMode) return;

            IDspChannelCollection channels = SysCtrl.HamClass.DspChannelCollection;
            IDspChannel chan = channels.GetChannel(1);
            DspConst.TIME_STAMP_STRUCT TS = new DspConst.TIME_STAMP_STRUCT();
            uint response = (uint)DspConst.DSP_ERROR_CODE.NO_ERROR;
            response = chan.Query.GetCalStatus(ref TS, queryId, port, freqType, module);
            if (response == (uint)DspConst.QUERY_DATA_RESPONSE.DATA_VALID)
            {
                status.CalExist = true;
                status.TimeStamp = new DateTime((int)TS.Year, (int)TS.Month, (int)TS.Date, (int)TS.Hour, (int)TS.Minute, (int)TS.Second);
            }
            else
            {
                status.CalExist = false;
            }
        }

        /// <summary>
        /// Refreshes the CalInfo of every cal object from the DSP, one query per stored table. A
        /// single try block covers all the queries. The first exception, for example from a cal
        /// field that was never assigned, is therefore logged and ends the refresh, and the
        /// remaining CalInfo objects keep their old values.
        /// </summary>
        internal void QueryAllCalStatus()
        {
            try
            {
                // The source, ALC and LO cal fields are used without null checks; analog-in is the
                // only main cal that is checked for absence.
                this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.IF_FLATNESS, (HardwareCalStatus)this.IfCalClass.CalInfo);
                this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.SSG, (HardwareCalStatus)this.sourceCal.CalInfo);
                if (this.analogInCal != null)
                    this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.ANALOG, (HardwareCalStatus)this.analogInCal.CalInfo);
                this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.ALC_OFFSET, (HardwareCalStatus)this.alcCal.AlcOffsetCalInfo);
                // Four ALC target queries: port 1 and port 2, each in high and low band, all for
                // module 0.
                this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.ALC_TARGET_OPEN_LOOP, (HardwareCalStatus)this.alcCal.AlcCalPorts[MTEnum.PortNumberEnum.PORT_PHYSICAL_1].HighBandCalInfo, MTEnum.PortNumberEnum.PORT_PHYSICAL_1, AC_ManagedDspTypes.DspConst.FREQ_TYPE.HIGH_BAND, 0);
                this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.ALC_TARGET_OPEN_LOOP, (HardwareCalStatus)this.alcCal.AlcCalPorts[MTEnum.PortNumberEnum.PORT_PHYSICAL_1].LowBandCalInfo, MTEnum.PortNumberEnum.PORT_PHYSICAL_1, AC_ManagedDspTypes.DspConst.FREQ_TYPE.LOW_BAND, 0);
                this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.ALC_TARGET_OPEN_LOOP, (HardwareCalStatus)this.alcCal.AlcCalPorts[MTEnum.PortNumberEnum.PORT_PHYSICAL_2].HighBandCalInfo, MTEnum.PortNumberEnum.PORT_PHYSICAL_2, AC_ManagedDspTypes.DspConst.FREQ_TYPE.HIGH_BAND, 0);
                this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.ALC_TARGET_OPEN_LOOP, (HardwareCalStatus)this.alcCal.AlcCalPorts[MTEnum.PortNumberEnum.PORT_PHYSICAL_2].LowBandCalInfo, MTEnum.PortNumberEnum.PORT_PHYSICAL_2, AC_ManagedDspTypes.DspConst.FREQ_TYPE.LOW_BAND, 0);
                // Only one reference cal is queried, by model, along with its DAC number: the
                // hundred MHz cal on RENROTIX_110 and Krakatoa, which build no ten MHz cal.
                if (SysCtrl.RENROTIXModel == MTEnum.RENROTIXModel.RENROTIX_110 || SysCtrl.RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.HUNDRED_MHZ, (HardwareCalStatus)this.HundredMHzCal.CalInfo);
                    ((HundredMHzCal)this.HundredMHzCal).QueryDACNum();
                }
                else
                {
                    this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.TEN_MHZ, (HardwareCalStatus)this.TenMHzCal.CalInfo);
                    ((TenMHzCal)this.TenMHzCal).QueryDACNum();
                }    
                // The LO flatness of internal source 1 is stored per band, so two queries with
                // module 0 fill the high-band and low-band CalInfo.
                this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.SSG_FLATNESS, (HardwareCalStatus)this.LoCals[MTEnum.IntSrcEnum.INT_SOURCE_1].HighBandCalInfo, AC_ManagedDspTypes.DspConst.FREQ_TYPE.HIGH_BAND, 0);
                this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.SSG_FLATNESS, (HardwareCalStatus)this.LoCals[MTEnum.IntSrcEnum.INT_SOURCE_1].LowBandCalInfo, AC_ManagedDspTypes.DspConst.FREQ_TYPE.LOW_BAND, 0);
                // The SQM and modular baseband cals are built only for modular baseband models.
                if (this.modularBBLOCal == null)
                    return;
                this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.PARAMETERIC_POWER, (HardwareCalStatus)this.SQMPowerCals[MTEnum.IntSrcEnum.INT_SOURCE_1].CalInfo);
                // The modular baseband LO is queried for high band only, as module 1. Its four ALC
                // target queries mirror the main ones but use module 1.
                this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.SSG_FLATNESS, (HardwareCalStatus)this.modularBBLOCal.HighBandCalInfo, AC_ManagedDspTypes.DspConst.FREQ_TYPE.HIGH_BAND,1);
                this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.ALC_TARGET_OPEN_LOOP, (HardwareCalStatus)this.ModularBBAlcCal.AlcCalPorts[MTEnum.PortNumberEnum.PORT_PHYSICAL_1].HighBandCalInfo, MTEnum.PortNumberEnum.PORT_PHYSICAL_1, AC_ManagedDspTypes.DspConst.FREQ_TYPE.HIGH_BAND, 1);
                this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.ALC_TARGET_OPEN_LOOP, (HardwareCalStatus)this.ModularBBAlcCal.AlcCalPorts[MTEnum.PortNumberEnum.PORT_PHYSICAL_1].LowBandCalInfo, MTEnum.PortNumberEnum.PORT_PHYSICAL_1, AC_ManagedDspTypes.DspConst.FREQ_TYPE.LOW_BAND, 1);
                this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.ALC_TARGET_OPEN_LOOP, (HardwareCalStatus)this.ModularBBAlcCal.AlcCalPorts[MTEnum.PortNumberEnum.PORT_PHYSICAL_2].HighBandCalInfo, MTEnum.PortNumberEnum.PORT_PHYSICAL_2, AC_ManagedDspTypes.DspConst.FREQ_TYPE.HIGH_BAND, 1);
                this.QueryCalStatus(AC_ManagedDspTypes.DspConst.DIF_QUERY_ID.ALC_TARGET_OPEN_LOOP, (HardwareCalStatus)this.ModularBBAlcCal.AlcCalPorts[MTEnum.PortNumberEnum.PORT_PHYSICAL_2].LowBandCalInfo, MTEnum.PortNumberEnum.PORT_PHYSICAL_2, AC_ManagedDspTypes.DspConst.FREQ_TYPE.LOW_BAND, 1);
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a caller sees no difference between a
                // partial refresh and a full one.
                MtELWrapper.WriteErrorToEventLog("Error in QueryAllCalStatus()", ex);
            }
        }

        /// <summary>
        /// Exposes the static guard. Setting it from outside also makes
        /// DisplayInfoUtil_PowerMeterErrorEvent ignore errors until it is cleared.
        /// </summary>
        public static bool ServiceingPowerMeterError
        {
            get { return serviceingPowerMeterError; }
            set { serviceingPowerMeterError = value; }
        }


        #region properties

        /// <summary>
        /// Set by callers that run several cals in a row; the CalInProgress setter clears it when a
        /// cal ends.
        /// </summary>
        public bool InMultipleCals
        {
            get { return inMultipleCals; }
            set { inMultipleCals = value; }
        }

        public bool EnableIFCalFlag
        {
            get { return enableIFCalFlag; }
            set { enableIFCalFlag = value; }
        }

        public IAlcCal AlcCal
        {
            get { return alcCal; }
            set { alcCal = value; }
        }

        public ILoCal LoCal
        {
            get { return loCal; }
            set { loCal = value; }
        }

        public IAlcCal ModularBBAlcCal
        {
            get { return modularAlcCal; }
            set { modularAlcCal = value; }
        }

        public IAnalogInCal AnalogInCal
        {
            get { return analogInCal; }
            set { analogInCal = value; }
        }

        public IMsVesuviusCal VesuviusCal
        {
            get { return vesuviusCal; }
            set { vesuviusCal = value; }
        }

        public IMsVesuviusCal KrakatoaCal
        {
            get { return krakatoaCal; }
            set { krakatoaCal = value; }
        }

        public ISystemReferenceCal TenMHzCal
        {
            get { return tenMHzCal; }
            set { tenMHzCal = value; }
        }

        public ISystemReferenceCal HundredMHzCal
        {
            get { return hundredMHzCal; }
            set { hundredMHzCal = value; }
        }

        /// <summary>
        /// The concrete IF cal class. Perform and the IF handlers read its CalType to tell an
        /// automatic IF cal from a user-started one.
        /// </summary>
        internal IFCal IfCalClass
        {
            get { return this.ifCalClass; }
            set { this.ifCalClass = value; }
        }

        public ObneTec.IIFCalInterface IFFilterCal
        {
            get { return ifFilterCal; }
            set { ifFilterCal = value; }
        }
        /// <summary>
        /// The CalInProgress setter reads and writes EnableAutomaticIFCal through this property on
        /// each change, so it must be assigned before the first cal starts.
        /// </summary>
        public ObneTec.IIFCalInterface IFCal
        {
            get { return ifCal; }
            internal set { ifCal = value; }
        }

        public IIHardwareCal ActiveHardwareCal
        {
            get { return this.activeHardwareCal; }
            set { this.activeHardwareCal = value; }
        }

        public ITSAlcVerifyConfig AlcVerifyConfig
        {
            get { return this.alcVerifyConfig; }
            set { this.alcVerifyConfig = value; }
        }

        public ISourceCal SourceCal
        {
            get { return this.sourceCal; }
            internal set { this.sourceCal = value; }
        }

        public ILoCalCollection LoCals
        {
            get { return this.loCals; }
            internal set { this.loCals = value; }
        }
        public ILoCal ModularBBLoCal
        {
            get { return this.modularBBLOCal; }
            internal set { this.modularBBLOCal = value; }
        }

        public ISQMPowerCalCollection SQMPowerCals
        {
            get { return sqmPowerCals; }
            internal set { sqmPowerCals = value; }
        }

        public ISelfTest SelfTest
        {
            get { return this.selfTest; }
            set { this.selfTest = value; }
        }
        public IFlatTestPortCalControl FlatTestPortCalCtrl
        {
            get { return this.flatTestPortCalCtrl; }
            set { this.flatTestPortCalCtrl = value; }
        }

        public ILinearPowerCalControl LinearPowerCalCtrl
        {
            get { return this.linearPowerCalCtrl; }
            set { this.linearPowerCalCtrl = value; }
        }
        #endregion properties
        #region private methods

        /// <summary>
        /// True unless the system is in TROUBLE_SHOOT. The state setters below use it, so a cal run
        /// from troubleshooting never moves the system out of that state.
        /// </summary>
        private bool NotInTroubleShootingState()
        {
            bool retVal = true;
            if (SysCtrl.SystemState == MTEnum.SystemStateEnum.TROUBLE_SHOOT)
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// True unless the system is in either the power-up or the user self-test state.
        /// </summary>
        private bool NotInSelfTestState()
        {
            bool retVal = true;
            if (SysCtrl.SystemState == MTEnum.SystemStateEnum.PWR_UP_SELF_TEST || SysCtrl.SystemState == MTEnum.SystemStateEnum.USER_SELF_TEST)
            {
                retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// Tells the active cal's action class that a cal begins; does nothing when no cal is
        /// active.
        /// </summary>
        private void SetBeginCalState()
        {
            if (this.ActiveHardwareCal != null)
                this.ActiveHardwareCal.ActionClass.SetBeginCalState();
        }
        /// <summary>
        /// Commits the current application of the active channel; handlers call it after they set
        /// action flags.
        /// </summary>
        private void Commit()
        {
            SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
        }
        private void SetEndCalState()
        {
            if (this.ActiveHardwareCal != null)
                this.ActiveHardwareCal.ActionClass.SetEndCalState();
        }

        /// <summary>
        /// Changes the system state, except while troubleshooting, when the request is ignored and
        /// TROUBLE_SHOOT is kept.
        /// </summary>
        private void SetStateChange(MTEnum.SystemStateEnum state)
        {
            if (NotInTroubleShootingState())
                SysCtrl.SystemState = state;
        }
        /// <summary>
        /// Returns to MEAS, unless troubleshooting, and clears CalInProgress. The CalInProgress
        /// setter calls this method itself, but it stores false first. The nested assignment
        /// therefore finds no change, and the two calls do not recurse.
        /// </summary>
        private void SetMeasureState()
        {
            if (NotInTroubleShootingState())
                SysCtrl.SystemState = MTEnum.SystemStateEnum.MEAS;
            this.CalInProgress = false;
        }

        #endregion private methods

        #region Perform
        /// <summary>
        /// Starts a hardware cal. It checks that the system state allows the cal, picks the start
        /// flag and next state by cal type and builds any power-meter calibration objects. It then
        /// writes the cal type and function into the action class's StartFunction and raises the
        /// flag. A refused request throws BadStateException.
        /// </summary>
        public void Perform(DspConst.START_FUNCTION function, IIHardwareCal activeHWCal, ObneTec.MTEnum.HardwareCalEnum calType)
        {
                try
                {
                    // The cal becomes the active one before any check, so even a refused request
                    // leaves ActiveHardwareCal pointing at it.
                    this.ActiveHardwareCal = activeHWCal;
                    activeHardwareCal.GenerateDSPTimeStamp();
                    bool status;
                    // An automatic IF cal in progress is aborted, and the new cal goes ahead with
                    // no further state check. A user-started IF cal falls through to the checks
                    // below.
                    if (SysCtrl.SystemState == MTEnum.SystemStateEnum.IF_ALIGNING && this.IfCalClass.CalType == MTEnum.IFCalType.AUTO)
                    {
                        this.IfCalClass.AbortCal();
                    }
                    else if (SysCtrl.SystemState != MTEnum.SystemStateEnum.MEAS)
                    {
                        // A status of true means the request is refused. Example: the system is in
                        // USER_CAL, InMultipleCals is false and an AlcCal is passed in. It is not
                        // a mechanical change and the system is not troubleshooting, so status
                        // becomes true and the exception is thrown.
                        status = false;
                        // A ten or hundred MHz mechanical-change cal is refused only when a change
                        // is already running; otherwise it marks the change as running, whatever
                        // the system state. The type tests read ActiveCalType through the
                        // TenMHzCal and HundredMHzCal properties, not through the active cal.
                        if ((this.ActiveHardwareCal is TenMHzCal && ((TenMHzCal)this.TenMHzCal).ActiveCalType == MTEnum.TenMhzCalTypeEnum.MECH_CHANGE) ||
                            (this.ActiveHardwareCal is HundredMHzCal && ((HundredMHzCal)this.HundredMHzCal).ActiveCalType == MTEnum.HundredMhzCalTypeEnum.MECH_CHANGE))
                        {
                            if (ChangeInProgress)
                                status = true;
                            this.ChangeInProgress = true;
                        }
                        else if (NotInTroubleShootingState())
                        {
                            // Outside MEAS and not troubleshooting, a cal is accepted only as part
                            // of a multiple-cal sequence.
                            if (!this.InMultipleCals)
                            {
                                status = true;
                            }
                        }
                        else
                        {
                            // While troubleshooting, the ALC verify control is the only cal that
                            // may start.
                            if (activeHardwareCal is TSAlcVerifyControl)
                            {
                                status = false;
                            }
                            else
                            {
                                status = true;
                            }
                        }

                        if (status)
                        {
                            MtELWrapper.WriteErrorToServiceLog("Cannot perform cal in current state");
                            throw new VNASystemException(ExceptionEnum.BadStateException,
                                                               "Cannot perform cal in current state",
                                                               "Bad state");
                        }
                    }

                    // Runs only after the checks, so a refused request does not put the action
                    // class into its cal state.
                    SetBeginCalState();
                    ActionBitField.Flag StartFlag = ActionBitField.Flag.SendStartFunction;

                    // IF and IF filter cals report completion through the SystemAction's
                    // IFCalStatusEvent, so that handler is subscribed here. Any earlier
                    // subscription is removed first, so the handler is held only once.
                    if (this.activeHardwareCal is IFCal)
                    {
                        if (this.ActiveHardwareCal.ActionClass is SystemAction)
                        {
                            SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;
                            sysAction.IFCalStatusEvent -= new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(sysAction_IFCalStatusEvent);
                            sysAction.IFCalStatusEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(sysAction_IFCalStatusEvent);
                        }
                        // The IF cal uses SendStartFunction and the IF_ALIGNING state; every other
                        // branch uses DSPStartFunction.
                        StartFlag = ActionBitField.Flag.SendStartFunction;
                        SetStateChange(MTEnum.SystemStateEnum.IF_ALIGNING);
                    }
                    else if (this.activeHardwareCal is IFFilterCal)
                    {
                        if (this.ActiveHardwareCal.ActionClass is SystemAction)
                        {
                            SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;
                            sysAction.IFCalStatusEvent -= new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(sysAction_IFCalStatusEvent);
                            sysAction.IFCalStatusEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(sysAction_IFCalStatusEvent);
                        }
                        // The IF filter cal shares the IF completion event but runs in USER_CAL,
                        // like the ordinary cals.
                        StartFlag = ActionBitField.Flag.DSPStartFunction;
                        SetStateChange(MTEnum.SystemStateEnum.USER_CAL);
                    }
                    else if (this.activeHardwareCal is SelfTest)
                    {
                        // The self-test kind picks the state. AbortCal accepts USER_SELF_TEST but
                        // not PWR_UP_SELF_TEST, so a power-up self test cannot be aborted through
                        // it.
                        if (this.SelfTest.SelfTestType == MTEnum.SelfTestType.POWER_UP)
                            SetStateChange(MTEnum.SystemStateEnum.PWR_UP_SELF_TEST);
                        else
                            SetStateChange(MTEnum.SystemStateEnum.USER_SELF_TEST);

                        StartFlag = ActionBitField.Flag.DSPStartFunction;
                    }
                    else
                    {
                        StartFlag = ActionBitField.Flag.DSPStartFunction;

                        // Linear and flat test port power, ALC and LO cals need their power-meter
                        // calibration objects before the start flag is sent. Other function values
                        // for a power cal create nothing. They are built before the cal state is
                        // entered, so a cal refused here (no power meter, or a model whose channel
                        // configuration holds no power cal tables) leaves the system measuring.
                        if (calType == MTEnum.HardwareCalEnum.LinearPowerCal || calType == MTEnum.HardwareCalEnum.Flat_Test_Port)
                        {
                            // Only the two VIPER power sweep functions create an object. AbortCal
                            // later expects the frequency-sweep object for a flat test port cal
                            // and the power-sweep object for a linear power cal.
                            switch (function)
                            {
                                case DspConst.START_FUNCTION.VIPER_FREQUENCY_POWER_SWEEP:
                                    this.CreatePowerCalObjectsForCal(DspConst.START_FUNCTION.VIPER_FREQUENCY_POWER_SWEEP);
                                    break;
                                case DspConst.START_FUNCTION.VIPER_POWER_SWEEP:
                                    this.CreatePowerCalObjectsForCal(DspConst.START_FUNCTION.VIPER_POWER_SWEEP);
                                    break;
                                default:
                                    break;
                            }
                        }
                        // ALC and LO cals use the GPIB meter path and pass a fixed sweep function
                        // of their own, whatever function the caller gave.
                        if (calType == MTEnum.HardwareCalEnum.AlcCal)
                        {
                            this.CreateALCCalObjectsForCal(DspConst.START_FUNCTION.VIPER_ALC_SWEEP);
                        }
                        if (calType == MTEnum.HardwareCalEnum.LOCal)
                        {
                            this.CreateLOCalObjectsForCal(DspConst.START_FUNCTION.VIPER_LO_SWEEP);
                        }
                        SetStateChange(MTEnum.SystemStateEnum.USER_CAL);
                    }

                    // Progress is reset on the active cal itself, through the PercentageComplete
                    // property.
                    this.PercentageComplete = 0f;
                    // The cal type and the function are both written to the active cal's
                    // StartFunction before the flag is raised.
                    this.ActiveHardwareCal.ActionClass.StartFunction.HardwareCalType = calType;
                    this.ActiveHardwareCal.ActionClass.StartFunction.Function = function;
                    // Set after the checks above, so a rejected request leaves CalInProgress unchanged,
                    // and before the flag, so the action class never takes the start for a sweep.
                    this.CalInProgress = true;
                    // Sets the flag on the active cal's action class and then calls
                    // SettingChanges.
                    this.SetActionFlag(StartFlag);

                }
                catch (VNASystemException ex)
                {
                    // Only VNASystemException is caught and rethrown; any other exception also
                    // leaves the method.
                    throw ex;
                }

        }

        /// <summary>
        /// Handles the end of an IF or IF filter cal reported by the SystemAction. It returns to
        /// MEAS and clears CalInProgress, which restores automatic IF cal and calls HandleCalEnded.
        /// For those two cal types it then reports 100 percent and the status, and raises
        /// SendStartFunction on SysCtrl.ActionClass rather than through SetActionFlag.
        /// </summary>
        void sysAction_IFCalStatusEvent(object sender, OneParamEventArg<ObneTec.MTEnum.CalStatus> e)
        {
            this.SetStateChange(ObneTec.MTEnum.SystemStateEnum.MEAS);
            this.CalInProgress = false;
            if (this.activeHardwareCal is IFCal || this.activeHardwareCal is IFFilterCal)
            {
                this.PercentageComplete = 100.0F;
                this.ActiveHardwareCal.SendCalStatus(e);
                SysCtrl.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStartFunction);
                SysCtrl.ActionClass.SettingChanges();
            }
        }
        #endregion Perform

        #region Check Power Meter Connectivity
        /// <summary>
        /// Finds the USB power meter for calibration and stores it on the active cal's
        /// SystemAction. The sensor manager is created on first use, and its change event is
        /// subscribed only then, so reusing the manager adds no handlers. Returns false when no
        /// meter is found. Also returns false without trying when the action class is not a
        /// SystemAction.
        /// </summary>
        public bool CheckPowerMeterConnectivity(IIHardwareCal activeHardwareCal)
        {
            bool validPowerMeter = false;
            this.ActiveHardwareCal = activeHardwareCal;
            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;
                try
                {
                    if (sysAction.m_sensorManager == null)
                    {
                        sysAction.m_sensorManager = new USBPowerSensorManager();
                        sysAction.m_sensorManager.PowerMeterChangedEvent +=
                            new EventHandler<OneParamEventArg<IPowerMeterControl>>(PowerMeter_PowerMeterChangeEvent);
                    }
                    sysAction.m_powerMeter = sysAction.m_sensorManager.GetPowerMeterForCalibration();
                    if (sysAction.m_powerMeter != null)
                    {
                        validPowerMeter = true;
                    }
                }
                catch (Exception)
                {
                    // On failure the manager and the meter are dropped, so the next call builds a
                    // new manager and subscribes again; the original exception is then rethrown.
                    sysAction.m_sensorManager = null;
                    sysAction.m_powerMeter = null;
                    throw;
                }
            }
            return validPowerMeter;

        }
        
        /// <summary>
        /// Same as the overload above, but asks for the meter with the given sensor ID.
        /// </summary>
        public bool CheckPowerMeterConnectivity(IIHardwareCal activeHardwareCal,int sensorID)
        {
            bool validPowerMeter = false;
            this.ActiveHardwareCal = activeHardwareCal;
            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;
                try
                {
                    if (sysAction.m_sensorManager == null)
                    {
                        sysAction.m_sensorManager = new USBPowerSensorManager();
                        sysAction.m_sensorManager.PowerMeterChangedEvent +=
                            new EventHandler<OneParamEventArg<IPowerMeterControl>>(PowerMeter_PowerMeterChangeEvent);
                    }
                    sysAction.m_powerMeter = sysAction.m_sensorManager.GetPowerMeterForCalibration(sensorID);
                    if (sysAction.m_powerMeter != null)
                    {
                        validPowerMeter = true;
                    }
                }
                catch (Exception)
                {
                    sysAction.m_sensorManager = null;
                    sysAction.m_powerMeter = null;
                    throw;
                }
            }
            return validPowerMeter;
        }

        /// <summary>
        /// Runs when the USB manager reports a different meter. The power-cal object was built
        /// around the old meter, so it is discarded for the next Create call to rebuild: the
        /// frequency-sweep object if there is one, otherwise the power-sweep object, never both in
        /// one event. Any failure becomes FailedToGetPowerMeterUSB, including an action class that
        /// is not a SystemAction.
        /// </summary>
        private void PowerMeter_PowerMeterChangeEvent(object sender, OneParamEventArg<IPowerMeterControl> e)
        {
            try
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;
                if (sysAction != null)
                {
                    if (sysAction.m_powerCalFrequencySweep is PowerCalFrequencySweep)
                    {
                        sysAction.m_powerCalFrequencySweep = null;
                    }
                    else if (sysAction.m_powerCalPowerSweep is PowerCalPowerSweep)
                    {
                        sysAction.m_powerCalPowerSweep = null;
                    }
                    sysAction.m_powerMeter = e.Arg1;
                }
            }
            catch (Exception)
            {
                throw new VNASystemException(ExceptionEnum.FailedToGetPowerMeterUSB, "Failed to set new power meter", "Power Meter error");
            }
        }

        /// <summary>
        /// Lists meters through the active cal's SystemAction without changing ActiveHardwareCal.
        /// It casts without an is check and has no catch, so a non-SystemAction action class or a
        /// failing manager raises the original exception.
        /// </summary>
        public List<string> GetListOfAvailablePowerMeters
        {
            get
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;
                if (sysAction.m_sensorManager == null)
                {
                    sysAction.m_sensorManager = new USBPowerSensorManager();
                    sysAction.m_sensorManager.PowerMeterChangedEvent +=
                        new EventHandler<OneParamEventArg<IPowerMeterControl>>(PowerMeter_PowerMeterChangeEvent);

                }
                return sysAction.m_sensorManager.GetListOfAvailaleMeters();
            }
        }

        /// <summary>
        /// Counts the USB power meters; numPowerMeters stays 0 when the action class is not a
        /// SystemAction. Failures are rethrown as FailedToGetPowerMeterUSB, and the manager is
        /// kept, unlike in CheckPowerMeterConnectivity.
        /// </summary>
        public void EnumeratedPowerMeters(IIHardwareCal activeHardwareCal,
            out int numPowerMeters)
        {
            this.ActiveHardwareCal = activeHardwareCal;
            numPowerMeters = 0;

            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;

                try
                {
                    if (sysAction.m_sensorManager == null)
                    {
                        sysAction.m_sensorManager = new USBPowerSensorManager();
                        sysAction.m_sensorManager.PowerMeterChangedEvent +=
                            new EventHandler<OneParamEventArg<IPowerMeterControl>>(PowerMeter_PowerMeterChangeEvent);

                    }
                    sysAction.m_sensorManager.GetEnumeratedPowerMeters(out numPowerMeters);
                }
                catch (Exception)
                {
                    throw new VNASystemException(ExceptionEnum.FailedToGetPowerMeterUSB,
                        "Either the PowerMeter is not connected or there is a problem communicating with it" +
                        Environment.NewLine + "Note: If power meter is not responding-->Disconnect USB cable, connect it and try again.",
                        "Power Meter error");
                }
            }
        }

        /// <summary>
        /// Gets the display text for one sensor number; an empty string is returned when the action
        /// class is not a SystemAction.
        /// </summary>
        public void GetPowerMeterDisplayString(IIHardwareCal activeHardwareCal,
                                                                            int sensorNumber,
                                                           out string  powerMeterString)
        {
            this.ActiveHardwareCal = activeHardwareCal;
            powerMeterString = "";
            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;

                try
                {
                    if (sysAction.m_sensorManager == null)
                    {
                        sysAction.m_sensorManager = new USBPowerSensorManager();
                        sysAction.m_sensorManager.PowerMeterChangedEvent +=
                            new EventHandler<OneParamEventArg<IPowerMeterControl>>(PowerMeter_PowerMeterChangeEvent);
                    }
                    sysAction.m_sensorManager.GetPowerMeterDisplayString(sensorNumber,out powerMeterString);
                }
                catch (Exception)
                {
                    throw new VNASystemException(ExceptionEnum.FailedToGetPowerMeterUSB,
                        "Either the PowerMeter is not connected or there is a problem communicating with it" +
                        Environment.NewLine + "Note: If power meter is not responding-->Disconnect USB cable, connect it and try again.",
                        "Power Meter error");
                }
            }
        }

        /// <summary>
        /// Same as above but without a sensor number, so the manager chooses the meter.
        /// </summary>
        public void GetPowerMeterDisplayString(IIHardwareCal activeHardwareCal,
                                                                            out string powerMeterString)
        {
            this.ActiveHardwareCal = activeHardwareCal;
            powerMeterString = "";
            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;

                try
                {
                    if (sysAction.m_sensorManager == null)
                    {
                        sysAction.m_sensorManager = new USBPowerSensorManager();
                        sysAction.m_sensorManager.PowerMeterChangedEvent +=
                            new EventHandler<OneParamEventArg<IPowerMeterControl>>(PowerMeter_PowerMeterChangeEvent);
                    }
                    sysAction.m_sensorManager.GetPowerMeterDisplayString(out powerMeterString);
                }
                catch (Exception)
                {
                    throw new VNASystemException(ExceptionEnum.FailedToGetPowerMeterUSB,
                        "Either the PowerMeter is not connected or there is a problem communicating with it" +
                        Environment.NewLine + "Note: If power meter is not responding-->Disconnect USB cable, connect it and try again.",
                        "Power Meter error");
                }
            }
        }

        /// <summary>
        /// Both outputs stay 0 when the action class is not a SystemAction.
        /// </summary>
        public void GetPowerMeterIDAndComPort(IIHardwareCal activeHardwareCal,
                                                            out int powerMeterId,out int comPort)
        {
            powerMeterId = 0;
            comPort = 0;
            this.ActiveHardwareCal = activeHardwareCal;
            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;

                try
                {
                    if (sysAction.m_sensorManager == null)
                    {
                        sysAction.m_sensorManager = new USBPowerSensorManager();
                        sysAction.m_sensorManager.PowerMeterChangedEvent +=
                            new EventHandler<OneParamEventArg<IPowerMeterControl>>(PowerMeter_PowerMeterChangeEvent);

                    }
                    sysAction.m_sensorManager.GetCurrentPowerMeterIDandComPort(out powerMeterId,out comPort);
                }
                catch (Exception)
                {
                    throw new VNASystemException(ExceptionEnum.FailedToGetPowerMeterUSB,
                        "Either the PowerMeter is not connected or there is a problem communicating with it" +
                        Environment.NewLine + "Note: If power meter is not responding-->Disconnect USB cable, connect it and try again.",
                        "Power Meter error");
                }
            }
            
        }

        /// <summary>
        /// Looks up the COM port of the given sensor; comPort stays 0 for a non-SystemAction action
        /// class.
        /// </summary>
        public void GetPowerMeterComPort(IIHardwareCal activeHardwareCal,
                                                            int sensorID,
                                                            out int comPort)
        {
            this.ActiveHardwareCal = activeHardwareCal;
            comPort = 0;
            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;

                try
                {
                    if (sysAction.m_sensorManager == null)
                    {
                        sysAction.m_sensorManager = new USBPowerSensorManager();
                        sysAction.m_sensorManager.PowerMeterChangedEvent +=
                            new EventHandler<OneParamEventArg<IPowerMeterControl>>(PowerMeter_PowerMeterChangeEvent);

                    }
                    sysAction.m_sensorManager.GetPowerMeterComPort(sensorID,out comPort);
                }
                catch (Exception)
                {
                    throw new VNASystemException(ExceptionEnum.FailedToGetPowerMeterUSB,
                        "Either the PowerMeter is not connected or there is a problem communicating with it" +
                        Environment.NewLine + "Note: If power meter is not responding-->Disconnect USB cable, connect it and try again.",
                        "Power Meter error");
                }
            }

        }

        /// <summary>
        /// Selects the calibration meter by ID and returns the manager's answer. Returns false
        /// without trying when the action class is not a SystemAction. Failures become
        /// FailedToGetPowerMeterUSB.
        /// </summary>
        public bool SetPowerMeterUsingID(IIHardwareCal activeHardwareCal,
                                                int sensorID)
        {
            bool powerMeterSet = false;
            this.ActiveHardwareCal = activeHardwareCal;
            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;

                try
                {
                    if (sysAction.m_sensorManager == null)
                    {
                        sysAction.m_sensorManager = new USBPowerSensorManager();
                        sysAction.m_sensorManager.PowerMeterChangedEvent +=
                            new EventHandler<OneParamEventArg<IPowerMeterControl>>(PowerMeter_PowerMeterChangeEvent);
                    }
                    powerMeterSet = sysAction.m_sensorManager.SetPowerMeterUsingMeterID(sensorID);
                }
                catch (Exception)
                {
                    throw new VNASystemException(ExceptionEnum.FailedToGetPowerMeterUSB,
                        "Either the PowerMeter is not connected or there is a problem communicating with it" +
                        Environment.NewLine + "Note: If power meter is not responding-->Disconnect USB cable, connect it and try again.",
                        "Power Meter error");
                }
            }
            return powerMeterSet;
        }

        /// <summary>
        /// Like SetPowerMeterUsingID, but chooses the meter by COM port.
        /// </summary>
        public bool SetPowerMeterUsingComPort(IIHardwareCal activeHardwareCal,
                                                            int comPort)
        {
            bool powerMeterSet = false;
            this.ActiveHardwareCal = activeHardwareCal;
            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;

                try
                {
                    if (sysAction.m_sensorManager == null)
                    {
                        sysAction.m_sensorManager = new USBPowerSensorManager();
                        sysAction.m_sensorManager.PowerMeterChangedEvent +=
                            new EventHandler<OneParamEventArg<IPowerMeterControl>>(PowerMeter_PowerMeterChangeEvent);
                    }
                    powerMeterSet = sysAction.m_sensorManager.SetPowerMeterUsingComPort(comPort);
                }
                catch (Exception)
                {
                    throw new VNASystemException(ExceptionEnum.FailedToGetPowerMeterUSB,
                        "Either the PowerMeter is not connected or there is a problem communicating with it" +
                        Environment.NewLine + "Note: If power meter is not responding-->Disconnect USB cable, connect it and try again.",
                        "Power Meter error");
                }
            }

            return powerMeterSet;
        
        }

        /// <summary>
        /// Gets the GPIB power meter for ALC and LO cals. The GPIB manager is created once per
        /// SystemAction. A meter is fetched only when m_powerMeter is empty, so any meter already
        /// stored there, USB or GPIB, is kept. On failure m_sensorManager and m_powerMeter are
        /// cleared, m_gpibSensorManager is left in place, and the error is rethrown as
        /// FailedToGetPowerMeterUSB.
        /// </summary>
        public void CheckGPIBPowerMeterConnectivity(IIHardwareCal activeHardwareCal)
        {
            this.ActiveHardwareCal = activeHardwareCal;
            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;
                try
                {
                    if(sysAction.m_gpibSensorManager == null)
                    {
                        sysAction.m_gpibSensorManager = new GPIBPowerSensorManager();
                    }
                    if (sysAction.m_powerMeter == null)
                    {
                        sysAction.m_powerMeter = sysAction.m_gpibSensorManager.GetPowerMeterForCalibration();
                    }
                }
                catch (Exception)
                {
                    sysAction.m_sensorManager = null;
                    sysAction.m_powerMeter = null;
                     throw new VNASystemException(ExceptionEnum.FailedToGetPowerMeterUSB,
                         "Either the PowerMeter is not connected or there is a problem communicating with it" +
                         Environment.NewLine + "Note: If power meter is not responding-->Disconnect USB cable, connect it and try again.",
                         "Power Meter error");
                }
            }
        }
        #endregion Check Power Meter Connectivity

        #region create Cal Objects for cals
        /// <summary>
        /// Builds the LO calibration object for a VIPER_LO_SWEEP. The time stamp comes from the
        /// flat test port CalInfo of the active channel's current port. The DSP config comes from
        /// the channel named in the system action class's StartFunction. When m_loCal is already
        /// set, nothing is built, and the existing object keeps its four subscriptions.
        /// </summary>
        private void CreateLOCalObjectsForCal(DspConst.START_FUNCTION startFunc)
        {
            ITimeStamp NVRAMTimeStamp = ((HardwareCalStatus)SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.LinearFrequencySweep.PortPowerCollection.CurrentPort.FlatTestPort.CalInfo).DspTimeStamp;
            DspConfig dspConfig = (DspConfig)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)SysCtrl.ActionClass.StartFunction.DSPChannel).Config;

            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;
                // A GPIB meter is fetched first, because the constructor below takes
                // sysAction.m_powerMeter.
                this.CheckGPIBPowerMeterConnectivity(this.ActiveHardwareCal);
                if (startFunc == DspConst.START_FUNCTION.VIPER_LO_SWEEP && sysAction.m_loCal == null)
                {
                    // The shared LO frequency and DAC table is emptied before the new object
                    // receives it.
                    dspConfig.LOFreqAndDACTable.Clear();

                    sysAction.m_loCal = new LOCalibration(sysAction.m_powerMeter, NVRAMTimeStamp,
                        ObneTec.MTEnum.PortNumberEnum.PORT_PHYSICAL_1, -5.0F,
                        30.0F, dspConfig.LOFreqAndDACTable, dspConfig.AlcBandList);
                    sysAction.m_loCal.PowerCalStatusEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(m_loCal_LOCalStatusEvent);
                    sysAction.m_loCal.CalPercentageChangeEvent += new EventHandler<OneParamEventArg<float>>(m_loCal_CalPercentageChangeEvent);
                    sysAction.m_loCal.ProcessCalDataEvent += new EventHandler<EventArgs>(m_loCal_ProcessCalDataEvent);
                    sysAction.m_loCal.CalAbortEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(m_loCal_CalAbortEvent);
                }
            }
        }
        /// <summary>
        /// Same pattern for a VIPER_ALC_SWEEP: a GPIB meter first, then one ALCCalibration, built
        /// only while m_alcCal is null. Its status, percentage, processing and abort events are
        /// wired to the handlers below.
        /// </summary>
        private void CreateALCCalObjectsForCal(DspConst.START_FUNCTION startFunc)
        {
            ITimeStamp NVRAMTimeStamp = ((HardwareCalStatus)SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.LinearFrequencySweep.PortPowerCollection.CurrentPort.FlatTestPort.CalInfo).DspTimeStamp;
            DspConfig dspConfig = (DspConfig)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)SysCtrl.ActionClass.StartFunction.DSPChannel).Config;

            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction =
                    (SystemAction)this.ActiveHardwareCal.ActionClass;
                this.CheckGPIBPowerMeterConnectivity(this.ActiveHardwareCal);
                if (startFunc == DspConst.START_FUNCTION.VIPER_ALC_SWEEP && sysAction.m_alcCal == null)
                {
                    sysAction.m_alcCal = new ALCCalibration(sysAction.m_powerMeter, NVRAMTimeStamp,
                        ObneTec.MTEnum.PortNumberEnum.PORT_PHYSICAL_1, -5.0F,
                        30.0F);
                    sysAction.m_alcCal.PowerCalStatusEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(m_alcCal_ALCCalStatusEvent);
                    sysAction.m_alcCal.CalPercentageChangeEvent += new EventHandler<OneParamEventArg<float>>(m_alcCal_CalPercentageChangeEvent);
                    sysAction.m_alcCal.ProcessCalDataEvent += new EventHandler<EventArgs>(m_alcCal_ProcessCalDataEvent);
                    sysAction.m_alcCal.CalAbortEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(m_alcCal_CalAbortEvent);
                }
            }

        }
        /// <summary>
        /// Builds the power-cal object that matches startFunc, using the USB meter.
        /// CheckPowerMeterConnectivity fills m_powerMeter; if no meter was found it stays null and
        /// no object is built. An existing object is kept as it is, which is why the power-meter
        /// change handler discards it first.
        /// </summary>
        private void CreatePowerCalObjectsForCal(DspConst.START_FUNCTION startFunc)
        {
            ITimeStamp NVRAMTimeStamp = ((HardwareCalStatus)SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.LinearFrequencySweep.PortPowerCollection.CurrentPort.FlatTestPort.CalInfo).DspTimeStamp;

            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;
                DspConfig dspConfig = (DspConfig)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)SysCtrl.ActionClass.StartFunction.DSPChannel).Config;
                this.CheckPowerMeterConnectivity(this.ActiveHardwareCal);
                if (startFunc == DspConst.START_FUNCTION.VIPER_FREQUENCY_POWER_SWEEP)
                {
                    if (sysAction.m_powerMeter != null && sysAction.m_powerCalFrequencySweep == null)
                    {
                        sysAction.m_powerCalFrequencySweep = new PowerCalFrequencySweep(sysAction.m_powerMeter, NVRAMTimeStamp,
                            ObneTec.MTEnum.PortNumberEnum.PORT_PHYSICAL_1, -5.0F,dspConfig.ALCCalPowerDacList,dspConfig.ALCCalFrequencyPowerOffsetList);
                        sysAction.m_powerCalFrequencySweep.PowerCalStatusEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(m_powerCalFrequencySweep_PowerCalStatusEvent);
                        sysAction.m_powerCalFrequencySweep.CalAbortEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(m_powerCalFrequencySweep_CalAbortEvent);
                    }
                }
                else if (startFunc == DspConst.START_FUNCTION.VIPER_POWER_SWEEP)
                {
                    if (sysAction.m_powerMeter != null && sysAction.m_powerCalPowerSweep == null)
                    {
                        sysAction.m_powerCalPowerSweep = new PowerCalPowerSweep(sysAction.m_powerMeter, NVRAMTimeStamp,
                            ObneTec.MTEnum.PortNumberEnum.PORT_PHYSICAL_1, -5.0F,
                            30.0F,dspConfig.ALCCalPowerDacList,dspConfig.ALCCalFrequencyPowerOffsetList);
                        sysAction.m_powerCalPowerSweep.PowerCalStatusEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(m_powerCalPowerSweep_PowerCalStatusEvent);
                        sysAction.m_powerCalPowerSweep.CalAbortEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(m_powerCalPowerSweep_CalAbortEvent);
                    }
                }
            }
        }
        #endregion create CalObjects for Cals

        #region UI Event Handlers

        /// <summary>
        /// An aborted linear power sweep returns to MEAS, which also clears CalInProgress, before
        /// the abort status is reported.
        /// </summary>
        void m_powerCalPowerSweep_CalAbortEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            this.SetMeasureState();
            this.ActiveHardwareCal.SetAbortCalStatus(e);
        }

        void m_alcCal_CalAbortEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            this.SetMeasureState();
            this.ActiveHardwareCal.SetAbortCalStatus(e);
        }

        void m_loCal_CalAbortEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            this.SetMeasureState();
            this.ActiveHardwareCal.SetAbortCalStatus(e);
        }

        /// <summary>
        /// Completion of a linear power sweep: report, return to MEAS, restart sweeping with
        /// SendStartSweep, then commit the active channel.
        /// </summary>
        private void m_powerCalPowerSweep_PowerCalStatusEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            this.ActiveHardwareCal.SetCalCompletStatus(e);
            this.SetMeasureState();
            this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
            SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
        }

        /// <summary>
        /// Passes the ALC object's processing and percentage reports to the active cal unchanged.
        /// </summary>
        void m_alcCal_ProcessCalDataEvent(object sender, EventArgs e)
        {
            this.ActiveHardwareCal.SendProccessCalStatus(e);
        }

        void m_alcCal_CalPercentageChangeEvent(object sender, OneParamEventArg<float> e)
        {
            this.ActiveHardwareCal.SendPercentageStatus(e);
        }

        void m_alcCal_PowerCalStatusEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            this.ActiveHardwareCal.SetCalCompletStatus(e);
            this.SetMeasureState();
            this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
            SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
        }

        void m_loCal_ProcessCalDataEvent(object sender, EventArgs e)
        {
            this.ActiveHardwareCal.SendProccessCalStatus(e);
        }

        void m_loCal_CalPercentageChangeEvent(object sender, OneParamEventArg<float> e)
        {
            this.ActiveHardwareCal.SendPercentageStatus(e);
        }

        void m_loCal_PowerCalStatusEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            this.ActiveHardwareCal.SetCalCompletStatus(e);
            this.SetMeasureState();
            this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
            SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
        }
        #endregion
     

        /// <summary>
        /// Same abort sequence for the flat test port frequency sweep.
        /// </summary>
        private void m_powerCalFrequencySweep_CalAbortEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            this.SetMeasureState();
            this.ActiveHardwareCal.SetAbortCalStatus(e);
        }

        /// <summary>
        /// Completion of a flat test port sweep. After the usual report, MEAS, sweep restart and
        /// commit, the USB manager and meter are dropped. The next power cal therefore enumerates
        /// meters again and subscribes a new change handler.
        /// </summary>
        private void m_powerCalFrequencySweep_PowerCalStatusEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            this.ActiveHardwareCal.SetCalCompletStatus(e);
            this.SetMeasureState();
            this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
            SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;
                if (sysAction.m_sensorManager != null)
                {
                    sysAction.m_sensorManager = null;
                }
                if (sysAction.m_powerMeter != null)
                {
                    sysAction.m_powerMeter = null;
                }         
            }
        }

        /// <summary>
        /// LO completion through the calibration object. Sweeping is restarted and committed first,
        /// then the GPIB manager and meter are released, and the result is reported last. The
        /// system state and CalInProgress are not changed here.
        /// </summary>
        private void m_loCal_LOCalStatusEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
            SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;

                if (sysAction.m_gpibSensorManager != null)
                {
                    sysAction.m_gpibSensorManager = null;
                }
                if (sysAction.m_powerMeter != null)
                {
                    sysAction.m_powerMeter = null;
                }
            }
            this.ActiveHardwareCal.SetCalCompletStatus(e);
        }

        /// <summary>
        /// ALC completion follows the same order as LO completion.
        /// </summary>
        private void m_alcCal_ALCCalStatusEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
            SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();

            if (this.ActiveHardwareCal.ActionClass is SystemAction)
            {
                SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;

                if (sysAction.m_gpibSensorManager != null)
                {
                    sysAction.m_gpibSensorManager = null;
                }
                if (sysAction.m_powerMeter != null)
                {
                    sysAction.m_powerMeter = null;
                }
            }
            this.ActiveHardwareCal.SetCalCompletStatus(e);
        }
        #region event handlers
        /// <summary>
        /// Handles a cal-finished report from DisplayInfoUtil. In the three cal states, the active
        /// cal type decides how much of the finish sequence runs. In IF_ALIGNING it closes an IF
        /// cal, and in any other state the report is ignored. Exceptions are logged, not rethrown.
        /// </summary>
        private void DisplayInfoUtil_CalStatusChangedEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            try
            {
                if (SysCtrl.SystemState == MTEnum.SystemStateEnum.USER_CAL ||
                    SysCtrl.SystemState == MTEnum.SystemStateEnum.TROUBLE_SHOOT ||
                    SysCtrl.SystemState == MTEnum.SystemStateEnum.ABORTING_CAL)
                {
                    this.SetEndCalState();
                    // The ALC verify control clears CalInProgress itself and resets
                    // troubleshooting mode through AlcVerifyConfig. It then force-commits the
                    // service channel instead of the active channel.
                    if (this.activeHardwareCal is TSAlcVerifyControl)
                    {
                        this.CalInProgress = false;
                        ((TSAlcVerifyControl)this.AlcVerifyConfig).SetToDefaultTSMode(true);                       
                        this.ActiveHardwareCal.SetCalCompletStatus(e);
                        SysCtrl.ForceCommit(MTEnum.ChannelEnum.ServiceChannel);                        
                    }
                    else if (this.activeHardwareCal is AlcCal)
                    {
                        // For an ALC cal only the status is reported; nothing else is done here.
                        this.ActiveHardwareCal.SetCalCompletStatus(e);
                    }
                    else if (this.ActiveHardwareCal is TenMHzCal && ((TenMHzCal)this.TenMHzCal).ActiveCalType == MTEnum.TenMhzCalTypeEnum.MECH_CHANGE)
                    {
                        // A mechanical change ends here. ChangeInProgress is cleared so that
                        // another change may start, and the status goes through SendCalStatus.
                        // CalInProgress is not cleared in this branch.
                        this.ChangeInProgress = false;
                        this.ActiveHardwareCal.SendCalStatus(e);
                    }
                    else if (this.activeHardwareCal is HundredMHzCal && ((HundredMHzCal)this.HundredMHzCal).ActiveCalType == MTEnum.HundredMhzCalTypeEnum.MECH_CHANGE)
                    {
                        this.ChangeInProgress = false;
                        this.ActiveHardwareCal.SendCalStatus(e);
                    }
                    else if (this.activeHardwareCal is FlatTestPortCalibration)
                    {
                        // Flat test port and linear power cals run the full finish: report, MEAS,
                        // sweep restart, commit.
                        this.ActiveHardwareCal.SetCalCompletStatus(e);
                        this.SetMeasureState();
                        this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
                        SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
                    }
                    else if (this.activeHardwareCal is LinearPowerCal)
                    {
                        this.ActiveHardwareCal.SetCalCompletStatus(e);
                        this.SetMeasureState();
                        this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
                        SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
                    }

                    else if (this.activeHardwareCal is LoCal)
                    {
                        // LO and SQM power cals restart sweeping and report, but they do not
                        // return to MEAS or clear CalInProgress here.
                        this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
                        this.ActiveHardwareCal.SetCalCompletStatus(e);
                        SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
                    }
                    else if(this.activeHardwareCal is SQMPowerCal)
                    {
                        this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
                        this.ActiveHardwareCal.SetCalCompletStatus(e);
                        SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
                    }
                    else
                    {
                        // For any other cal, the sweep restart, MEAS and commit come before the
                        // result is reported.
                        this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
                        this.SetMeasureState();
                        SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();

                        this.ActiveHardwareCal.SetCalCompletStatus(e);
                    }
                }
                else if (SysCtrl.SystemState == MTEnum.SystemStateEnum.IF_ALIGNING)
                {
                    // A user-started IF cal reports to the active cal, while an automatic one only
                    // logs the result. In both cases the system returns to MEAS and the next
                    // automatic IF interval is scheduled.
                    this.SetEndCalState();
                    if (this.IfCalClass.CalType == MTEnum.IFCalType.NON_AUTO)
                    { this.ActiveHardwareCal.SetCalCompletStatus(e); }
                    else
                    { this.IfCalClass.LogStatus(e.Arg1); }
                    this.SetMeasureState();
                    this.IfCalClass.SetNextInterval();
                    this.Commit();
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error Detected in DisplayInfoUtil_CalStatusChangedEvent.", ex);
            }
        }

     

        /// <summary>
        /// Handles an IF-cal report. Unlike the handler above, it does not check the system state.
        /// It ends the cal state and commits only when the channel action check returns true. It
        /// schedules the next IF interval unless an exception is logged first.
        /// </summary>
        void DisplayInfoUtil_IFCalStatusChangedEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            MtELWrapper.WriteInfoToEventLog("IFCalStatus received.");
            try
            {
                if (SysCtrl.AnyChannelActionAndLocalActionOn())
                {
                    this.SetEndCalState();
                    this.Commit();
                }
                if (this.IfCalClass.CalType == MTEnum.IFCalType.NON_AUTO)
                {
                    this.ActiveHardwareCal.SetCalCompletStatus(e);
                }
                else
                {
                    this.IfCalClass.SetAutoIFCalAbortEvent();
                    this.IfCalClass.LogStatus(e.Arg1);
                }
                this.SetMeasureState();
                this.IfCalClass.SetNextInterval();
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error Detected in DisplayInfoUtil_CalStatusChangedEvent.", ex);
            }
        }

        /// <summary>
        /// Aborts the active cal. A cal driven by a power-meter calibration object is aborted
        /// through that object and returns at once, with no state check; that object's abort event
        /// then runs the matching handler above. Any other cal needs a cal state and is stopped by
        /// raising SendStopFunction, with a stop function chosen by type.
        /// </summary>
        public void AbortCal()
        {
            try
            {

                // These casts need a SystemAction that holds the object built by Perform.
                if (this.ActiveHardwareCal is AlcCal)
                {
                    SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;
                    sysAction.m_alcCal.AbortCal();
                    return;
                }
                if (this.ActiveHardwareCal is LoCal)
                {
                    SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;
                    sysAction.m_loCal.AbortCal();
                    return;
                }
                if (this.ActiveHardwareCal is FlatTestPortCalibration)
                {
                    SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;
                    sysAction.m_powerCalFrequencySweep.AbortCal();
                    return;
                }
                if (this.ActiveHardwareCal is LinearPowerCal)
                {
                    SystemAction sysAction = (SystemAction)this.ActiveHardwareCal.ActionClass;
                    sysAction.m_powerCalPowerSweep.AbortCal();
                    return;
                }

                // Example: a ten MHz cal while the system is in MEAS throws "No Cal To Abort". The
                // same cal in TROUBLE_SHOOT passes, and SetStateChange keeps TROUBLE_SHOOT, so its
                // abort report lands in the TROUBLE_SHOOT branch of DisplayInfoUtil_CalAbortEvent.
                if (SysCtrl.SystemState != MTEnum.SystemStateEnum.USER_CAL &&
                    SysCtrl.SystemState != MTEnum.SystemStateEnum.IF_ALIGNING &&
                    SysCtrl.SystemState != MTEnum.SystemStateEnum.TROUBLE_SHOOT &&
                    SysCtrl.SystemState != MTEnum.SystemStateEnum.USER_SELF_TEST)
                {
                    MtELWrapper.WriteErrorToServiceLog("Not allow to abort if not in cal.");
                    throw new VNASystemException(ExceptionEnum.BadStateException, "No Cal To Abort", "Bad state");
                }
                // ABORTING_CAL is set first. An IF cal overwrites it with IFABORTING, which
                // DisplayInfoUtil_CalAbortEvent and DisplayInfoUtil_IFCalAbortEvent handle on
                // their own path.
                this.SetStateChange(MTEnum.SystemStateEnum.ABORTING_CAL);
                if (this.ActiveHardwareCal is IFCal)
                {
                    this.SetStateChange(MTEnum.SystemStateEnum.IFABORTING);
                    this.ActiveHardwareCal.ActionClass.StopFunction = DspConst.STOP_FUNCTION.STOP_IF_CAL;
                }
                else if (this.ActiveHardwareCal is SelfTest)
                {
                    this.ActiveHardwareCal.ActionClass.StopFunction = DspConst.STOP_FUNCTION.ABORT_SELF_TEST;
                }
                else
                {
                    this.ActiveHardwareCal.ActionClass.StopFunction = DspConst.STOP_FUNCTION.ABORT;
                }
                this.SetActionFlag(ActionBitField.Flag.SendStopFunction);

            }
            catch (VNASystemException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Finishes an abort reported by DisplayInfoUtil, by state and cal type. Afterwards
        /// CalInProgress is cleared in every state, except when the active cal is a ten or hundred
        /// MHz mechanical change, which stays in progress.
        /// </summary>
        private void DisplayInfoUtil_CalAbortEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            this.SetEndCalState();
            if (SysCtrl.SystemState == MTEnum.SystemStateEnum.ABORTING_CAL ||
                SysCtrl.SystemState == MTEnum.SystemStateEnum.TROUBLE_SHOOT)
            {
                // Here the ALC verify control returns to troubleshooting mode with false, where
                // the status handler passes true.
                if (this.activeHardwareCal is TSAlcVerifyControl)
                {
                    ((TSAlcVerifyControl)this.activeHardwareCal).SetToDefaultTSMode(false);
                    this.ActiveHardwareCal.SetAbortCalStatus(e);
                    SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
                }
                else if (this.activeHardwareCal is FlatTestPortCalibration || this.activeHardwareCal is LinearPowerCal)
                {
                    // Flat test port and linear power cals return to MEAS and report, but they do
                    // not restart sweeping here.
                    this.SetMeasureState();
                    this.ActiveHardwareCal.SetAbortCalStatus(e);
                }
                else
                {
                    // Other cals restart sweeping and commit before returning to MEAS and
                    // reporting.
                    this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
                    SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
                    this.SetMeasureState();
                    this.ActiveHardwareCal.SetAbortCalStatus(e);
                }
            }
            else if (SysCtrl.SystemState == MTEnum.SystemStateEnum.IFABORTING)
            {
                // An aborted IF cal finishes the same way, and an automatic one also has its timer
                // restarted.
                this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
                SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
                this.SetMeasureState();
                this.ActiveHardwareCal.SetAbortCalStatus(e);
                if (this.IfCalClass.CalType == MTEnum.IFCalType.AUTO)
                {
                    this.ifCalClass.SetAutoIFCalAbortEvent();
                    this.IfCalClass.StartTimer();
                }
            }
            if (!(this.ActiveHardwareCal is TenMHzCal && ((TenMHzCal)this.tenMHzCal).ActiveCalType == MTEnum.TenMhzCalTypeEnum.MECH_CHANGE) &&
                !(this.ActiveHardwareCal is HundredMHzCal && ((HundredMHzCal)this.hundredMHzCal).ActiveCalType == MTEnum.HundredMhzCalTypeEnum.MECH_CHANGE))
                this.CalInProgress = false;
        }

        /// <summary>
        /// Every flag goes to the active cal's action class, so a cal must be active.
        /// SettingChanges follows every SetOn.
        /// </summary>
        private void SetActionFlag(ActionBitField.Flag flag)
        {
            this.ActiveHardwareCal.ActionClass.ActionFlag.SetOn(flag);
            this.ActiveHardwareCal.ActionClass.SettingChanges();
        }
        #endregion event handlers
        #region Common to all functions
        
        /// <summary>
        /// Does nothing unless a cal is running. The service channel, which sends the abort, is
        /// committed after it.
        /// </summary>
        public void AbortCurrentHardwareCal()
        {
            if(this.CalInProgress)
            {
                // Calls the cal object's own AbortCal, not the AbortCal of this class.
                this.ActiveHardwareCal.AbortCal();
                SysCtrl.ForceCommit(MTEnum.ChannelEnum.ServiceChannel);
            }
        }

        /// <summary>
        /// Ends the active cal as failed with FAILED_POWER_METER_ERROR, whatever its state. It
        /// leaves the cal state, restarts sweeping, commits, reports and returns to MEAS.
        /// </summary>
        public void AbortCurrentCal()
        {
            this.SetEndCalState();
            this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
            SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();

            this.ActiveHardwareCal.SetCalCompletStatus(
                new OneParamEventArg<MTEnum.CalStatus>(MTEnum.CalStatus.FAILED_POWER_METER_ERROR));
            this.SetMeasureState();
        }

        /// <summary>
        /// Handles a power-meter error reported by DisplayInfoUtil. Power-meter cals are ended as
        /// failed, with both error values reported. The ALC verify control gets only the first
        /// value and returns to troubleshooting mode. For any other cal only the final steps run:
        /// CalInProgress is cleared and the service channel is committed.
        /// </summary>
        void DisplayInfoUtil_PowerMeterErrorEvent(object sender, TwoParamEventArgs<MTEnum.PowerMeterError, MTEnum.DisplayInfoType> e)
        {
            if (ServiceingPowerMeterError)
                return;

            // Set before any work, so a second error during this handling returns at the guard
            // above; it is cleared at the end.
            ServiceingPowerMeterError = true;

            if (this.ActiveHardwareCal is LoCal || this.ActiveHardwareCal is AlcCal ||
                this.ActiveHardwareCal is FlatTestPortCalibration || this.ActiveHardwareCal is LinearPowerCal ||
                this.ActiveHardwareCal is SQMPowerCal)
            {
                this.SetEndCalState();
                this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
                SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
                this.ActiveHardwareCal.InformPowerMeterErrors(e.Arg1,e.Arg2);
                this.ActiveHardwareCal.SetCalCompletStatus(new OneParamEventArg<MTEnum.CalStatus>(MTEnum.CalStatus.FAILED_POWER_METER_ERROR));
                this.SetMeasureState();
            }
            else if (this.ActiveHardwareCal is TSAlcVerifyControl)
            {
                this.SetEndCalState();
                TSAlcVerifyControl tmpActiveHWcal = (TSAlcVerifyControl)this.ActiveHardwareCal;
                tmpActiveHWcal.InformPowerMeterErrors(e.Arg1);
                tmpActiveHWcal.SetCalCompletStatus(new OneParamEventArg<MTEnum.CalStatus>(MTEnum.CalStatus.FAILED_POWER_METER_ERROR));
                tmpActiveHWcal.SetToDefaultTSMode(true);
            }
            this.CalInProgress = false;
            SysCtrl.ChannelCollection[MTEnum.ChannelEnum.ServiceChannel].CurrentApplication.Commit();

            ServiceingPowerMeterError = false;
        }


        /// <summary>
        /// Handles an IF cal abort. In IFABORTING the usual abort finish runs, and an automatic
        /// cal's timer restarts. The second test reads the state again. After the first branch has
        /// returned to MEAS, that test no longer holds, so it acts only on an automatic IF cal
        /// reported while in USER_CAL.
        /// </summary>
        void DisplayInfoUtil_IFCalAbortEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            MtELWrapper.WriteInfoToEventLog("IFCAL abort received.");
            if (SysCtrl.SystemState == MTEnum.SystemStateEnum.IFABORTING)
            {
                this.SetEndCalState();
                this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
                SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
                this.SetMeasureState();
                this.ActiveHardwareCal.SetAbortCalStatus(e);

                if (this.IfCalClass.CalType == MTEnum.IFCalType.AUTO)
                {
                    this.ifCalClass.SetAutoIFCalAbortEvent();
                    this.IfCalClass.StartTimer();
                }
            }
            if (SysCtrl.SystemState == MTEnum.SystemStateEnum.USER_CAL &&
                this.IfCalClass.CalType == MTEnum.IFCalType.AUTO)
            {
                this.ifCalClass.SetAutoIFCalAbortEvent();
                this.IfCalClass.StartTimer();
            }
        }

        /// <summary>
        /// Progress reports go straight to the active cal.
        /// </summary>
        void DisplayInfoUtil_CalPercentageChangeEvent(object sender, OneParamEventArg<float> e)
        {
            this.PercentageComplete = e.Arg1;
        }

        /// <summary>
        /// Delegates to the active cal, so a cal must be set.
        /// </summary>
        public float PercentageComplete
        {
            get
            {
                return this.ActiveHardwareCal.PercentageComplete;
            }
            set
            {
                this.ActiveHardwareCal.PercentageComplete = value;
            }
        }

        public bool ChangeInProgress
        {
            get { return this.changeInPogress; }
            set { this.changeInPogress = value; }
        }

        /// <summary>
        /// Channel of the running cal. Flat test port and linear power cals give the channel they
        /// were started on, and other cals give their action class's channel.
        /// LocalPortExtensionChannel is mapped to ServiceChannel.
        /// </summary>
        private MTEnum.ChannelEnum ChanNum
        {
            get
            {
                MTEnum.ChannelEnum retVal = 0;
                if (this.IsPowerCal())
                {
                    retVal = ((BasePowerMeterCal)this.ActiveHardwareCal).CurrentChannelPerform;
                }
                else
                {
                    retVal = this.ActiveHardwareCal.ActionClass.ChannelNumber;
                }
                if (retVal == MTEnum.ChannelEnum.LocalPortExtensionChannel)
                    retVal = MTEnum.ChannelEnum.ServiceChannel;
                return retVal;
            }
        }

        /// <summary>
        /// True only for flat test port and linear power cals; LO, ALC and SQM power cals are not
        /// counted.
        /// </summary>
        private bool IsPowerCal()
        {
            bool retVal = false;
            if (this.activeHardwareCal != null)
                if (this.activeHardwareCal is FlatTestPortCalibration ||
                  this.activeHardwareCal is LinearPowerCal)
                    retVal = true;
            return retVal;
        }

        private void SetChannelState(MTEnum.ChannelStateEnum state)
        {
        }

        /// <summary>
        /// Acts only when the value changes. Example: automatic IF cal is enabled. Setting true
        /// saves true in EnableIFCalFlag and turns automatic IF cal off. Setting true again does
        /// nothing, so false never replaces the saved value. Setting false turns it back on, calls
        /// HandleCalEnded and clears InMultipleCals.
        /// </summary>
        public bool CalInProgress
        {
            get { return this.calInProgress; }
            set
            {
                if (value != this.calInProgress)
                {
                    if (value == true)
                    {
                        this.EnableIFCalFlag = this.IFCal.EnableAutomaticIFCal;
                        this.IFCal.EnableAutomaticIFCal = false;
                        this.SetChannelState(MTEnum.ChannelStateEnum.CAL);
                    }
                    // Stored before the false branch runs, because SetMeasureState sets
                    // CalInProgress to false again and must find no change.
                    this.calInProgress = value;
                    if (value == false)
                    {
                        if (this.ActiveHardwareCal != null)
                        {
                            this.ActiveHardwareCal.HandleCalEnded();
                        }
                        this.IFCal.EnableAutomaticIFCal = this.EnableIFCalFlag;
                        this.InMultipleCals = false;
                        this.SetChannelState(MTEnum.ChannelStateEnum.MEAS);
                        this.SetMeasureState();
                    }
                }
            }
        }
        #endregion Common to all cals

        public IApplyHardwareCalSetup ApplySetup
        {
            get { return this.applyHardwareCalSetup; }
            internal set { this.applyHardwareCalSetup = value; }
        }

        public IICurrentLoadedCal CurrentLoadCal
        {
            get { return this.currentLoadedCal; }
            set { this.currentLoadedCal = value; }
        }

        /// <summary>
        /// Blocks until DisplayInfoUtil_HardwareCalStatusEvent sets LoadedCalCompleteEvent, for up
        /// to 10 s. The front panel stays disabled until the end.
        /// </summary>
        public void LoadCalFile(IIHardwareCal activeHWCal)
        {
            try
            {
                SysCtrl.DisableFrontPanel((bool)true);

                this.activeHardwareCal = activeHWCal;
                // The flag is set without SettingChanges, and the service channel is
                // force-committed after it.
                activeHardwareCal.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendLoadedHardwareCalConfig);
                // Reset before the commit, so a signal left over from an earlier load is not taken
                // as this load's answer; DisplayInfoUtil_HardwareCalStatusEvent sets it.
                activeHardwareCal.LoadedCalCompleteEvent.Reset();

                bool signaled = true;

                SysCtrl.ForceCommit(MTEnum.ChannelEnum.ServiceChannel);

                // Waits up to 10 s for the processor's answer; without one the load fails below.
                signaled = ActiveHardwareCal.LoadedCalCompleteEvent.WaitOne(10000);

                // On a timeout, sweeping is restarted, the service channel is committed and the
                // front panel is enabled again before DspNoResponseException is thrown.
                if (!signaled)
                {
                    MtELWrapper.WriteErrorToEventLog("Didn't get response from DSP.");
                    ActiveHardwareCal.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStartSweep);
                    SysCtrl.ForceCommit(MTEnum.ChannelEnum.ServiceChannel);
                    SysCtrl.DisableFrontPanel((bool)false);
                    throw new VNASystemException(ExceptionEnum.DspNoResponseException,
                        "Didn't Get Response from DSP.",
                        "Internal Error.");
                }
                if (signaled)
                {
                    // Manual ten or hundred MHz saves, ALC cals and LO cals return here, without
                    // the sweep restart and front-panel enable below. CurrentLoadCal.Status
                    // already holds the answer.
                    if (this.activeHardwareCal is TenMHzCal && ((TenMHzCal)this.tenMHzCal).SavingManualCal)
                        return;
                    if (this.activeHardwareCal is HundredMHzCal && ((HundredMHzCal)this.hundredMHzCal).SavingManualCal)
                        return;
                    if (this.activeHardwareCal is AlcCal)
                        return;

                    if (this.activeHardwareCal is LoCal)
                        return;

                    ActiveHardwareCal.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStartSweep);
                    SysCtrl.ForceCommit(MTEnum.ChannelEnum.ServiceChannel);
                    SysCtrl.DisableFrontPanel((bool)false);
                }
            }
            catch (VNASystemException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Replaces all attributes of an existing file with ReadOnly; a missing path is left alone,
        /// with no error.
        /// </summary>
        protected void SetFileReadOnly(string pathName)
        {
            if (File.Exists(pathName))
            {
                File.SetAttributes(pathName, FileAttributes.ReadOnly);
            }
        }

        /// <summary>
        /// Writes the save-time comment and opens the AllHardwareCal root with its two version
        /// attributes. The root stays open, and GenerateFileToSave closes it after the cal
        /// sections. Returns true in every case.
        /// </summary>
        private bool GenerateHeader(XmlTextWriter w)
        {
            bool retVal = true;
            // header
            w.WriteComment("Cal saved on: " + System.DateTime.Now.ToString());
            if (SysCtrl.IsSimulationMode)
                w.WriteComment("Is in simulation mode.");
            w.WriteStartElement("AllHardwareCal");

            w.WriteStartAttribute("PC_Version");
            w.WriteValue("2.0.0f1");
            w.WriteEndAttribute();

            w.WriteStartAttribute("DSP_Version");
            w.WriteValue(SysCtrl.Configuration.DSPVersionNumber);
            w.WriteEndAttribute();
            return retVal;
        }

        /// <summary>
        /// Writes every cal that has data into one XML file, each section between a pair of marker
        /// comments. The order is fixed: pretune, analog-in, one reference cal, LO, ALC, SQM power,
        /// modular LO, modular ALC. VNASystemException is passed on, and any other error is logged
        /// and gives false. The writer is closed in every case.
        /// </summary>
        private bool GenerateFileToSave(string pathName)
        {
            bool retVal = true;
            XmlTextWriter w = null;

            try
            {
                w = XMLHelper.CreateXMLFile(pathName);
                this.GenerateHeader(w);

                // The source cal is used without a null check. Analog-in, SQM and the two modular
                // cals are null-checked and skipped when absent.
                if (sourceCal.CalInfo.CalExist)
                {
                    w.WriteComment("*********START PRETUNE CAL********");
                    ((SourceCal)this.sourceCal).SaveCal(w);
                    w.WriteComment("*********END PRETUNE CAL********");
                }

                if (analogInCal != null && analogInCal.CalInfo.CalExist)
                {
                    w.WriteComment("*********START ANALOGIN CAL********");
                    ((AnalogInCal)this.analogInCal).SaveCal(w);
                    w.WriteComment("*********END ANALOGIN Cal********");
                }               

                // Only one reference cal is saved, chosen by model: the hundred MHz cal on
                // RENROTIX_110 and Krakatoa and the ten MHz cal on all others. QueryAllCalStatus
                // uses the same rule.
                if (SysCtrl.RENROTIXModel == MTEnum.RENROTIXModel.RENROTIX_110 || SysCtrl.RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    if (hundredMHzCal.CalInfo.CalExist)
                    {
                        w.WriteComment("*********START HUNDREDMHZ CAL********");
                        ((HundredMHzCal)this.hundredMHzCal).SaveCal(w);
                        w.WriteComment("*********END HUNDREDMHZ CAL********");
                    }
                }
                else
                {
                    if (tenMHzCal.CalInfo.CalExist)
                    {
                        w.WriteComment("*********START TENMHZ CAL********");
                        ((TenMHzCal)this.tenMHzCal).SaveCal(w);
                        w.WriteComment("*********END TENMHZ CAL********");
                    }
                }
                
                // Only internal source 1's LO cal is written, and only when some band of it has
                // data.
                if (this.loCals[MTEnum.IntSrcEnum.INT_SOURCE_1].AnyLOCalExistsForSource())
                {
                    w.WriteComment("*********START LO CAL********");
                    ((LoCal)this.loCals[MTEnum.IntSrcEnum.INT_SOURCE_1]).SaveCal(w);
                    w.WriteComment("*********END LO CAL********");
                }

                // The ALC section is written when the offset cal exists, whatever the target
                // tables hold.
                if (this.alcCal.AlcOffsetCalInfo.CalExist)
                {
                    w.WriteComment("*********START ALC CAL********");
                    ((AlcCal)this.AlcCal).SaveCal(w);
                    w.WriteComment("*********END ALC CAL********");
                }
                if (this.sqmPowerCals != null && this.sqmPowerCals[MTEnum.IntSrcEnum.INT_SOURCE_1].CalInfo.CalExist)
                {
                    w.WriteComment("*********START SQM Power CAL********");
                    ((SQMPowerCal)this.sqmPowerCals[MTEnum.IntSrcEnum.INT_SOURCE_1]).SaveCal(w);
                    w.WriteComment("*********END SQM POwer CAL********");
                }
                if (this.modularBBLOCal != null && this.modularBBLOCal.AnyLOCalExistsForSource())
                {
                    w.WriteComment("*********START Modular-BB LO CAL********");
                    ((LoCal)this.modularBBLOCal).SaveCal(w);
                    w.WriteComment("*********END Modular-BB LO CAL********");
                }

                if (this.modularAlcCal != null && this.modularAlcCal.AnyAlcCalExists())
                {
                    w.WriteComment("*********START Modular-BB ALC CAL********");
                    ((AlcCal)this.ModularBBAlcCal).SaveCal(w);
                    w.WriteComment("*********END Modular-BB ALC CAL********");
                }

                // Closes the root element opened in GenerateHeader.
                w.WriteEndElement();
                w.WriteEndDocument();
                w.Flush();

            }
            catch (VNASystemException vnaEx)
            {
                retVal = false;
                throw vnaEx;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GenerateFileToSave of All Cal.", ex);
                retVal = false;
            }
            finally
            {
                if (w != null)
                    w.Close();
            }
            return retVal;
        }

        protected void GetCal()
        {
            if (SysCtrl.IsSimulationMode)
            {
                // because no MTBitField to retrieve
            }


        }

        /// <summary>
        /// Returns the result of GenerateFileToSave, which is false when a non-VNA error was
        /// logged. The finally block marks the file read-only even after a failure, as long as a
        /// file exists at that path.
        /// </summary>
        public bool SaveAllHWCal(string fileName)
        {
            bool retVal = true;
            try
            {
                retVal = this.GenerateFileToSave(fileName);
            }
            catch (VNASystemException vnaEx)
            {
                retVal = false;
                throw vnaEx;
            }

            finally
            {
                SetFileReadOnly(fileName);
            }

            return retVal;
        }

        /// <summary>
        /// Reads the nodes under AllHardwareCal. Each HardwareCal element goes, by its CalType
        /// attribute, to the matching cal's LoadCal, which reads from the same reader. Other
        /// elements and unknown types are skipped. The loop returns true at the first EndElement it
        /// meets here, false at the end of input, and false after logging an exception.
        /// </summary>
        private bool ReadCalDetail(XmlTextReader r)
        {
            bool retVal = true ;
            string name = "";
            string calType = "";
            bool finish = false;

            try
            {
                while (!finish)
                {
                    if (!r.Read())
                    {
                        retVal = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            name = r.Name;
                            // Only the element name is compared here; reading the element's
                            // contents is left to the LoadCal call.
                            if (name.CompareTo("HardwareCal") == 0)
                            {
                                calType = r.GetAttribute("CalType");
                                switch (calType)
                                {
                                    case "PretuneCal":
                                        ((SourceCal)this.sourceCal).LoadCal(r);
                                        break;
                                    case "AnalogInCal":
                                        ((AnalogInCal)this.analogInCal).LoadCal(r);
                                        break;
                                    case "TenMHzCal":
                                        ((TenMHzCal)this.tenMHzCal).LoadCal(r);
                                        break;
                                    case "HundredMHzCal":
                                        ((HundredMHzCal)this.hundredMHzCal).LoadCal(r);
                                        break;
                                    case "LOCal":
                                        ((LoCal)this.LoCal).LoadCal(r);
                                        break;
                                    case "AlcCal":
                                        ((AlcCal)this.AlcCal).LoadCal(r);
                                        break;
                                    case "SQMPowerCal":
                                        ((SQMPowerCal)this.SQMPowerCals[MTEnum.IntSrcEnum.INT_SOURCE_1]).LoadCal(r);
                                        break;
                                    case "ModularBBLOCal":
                                        ((LoCal)this.modularBBLOCal).LoadCal(r);
                                        break;
                                    case "ModularBBAlcCal":
                                        ((AlcCal)this.ModularBBAlcCal).LoadCal(r);
                                        break;
                                }

                            }

                            break;
                        case XmlNodeType.EndElement:
                            finish = true;
                            break;
                    }
                }
            }
            catch(Exception ex)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of HardwareCal.cs", ex);
            }

            return retVal;
        }

        /// <summary>
        /// Loads a file written by SaveAllHWCal. A null XmlResolver stops the reader from resolving
        /// external resources such as DTDs. If the file has no AllHardwareCal element,
        /// ReadToFollowing leaves the reader at the end. The first Read in ReadCalDetail then fails
        /// and false is returned.
        /// </summary>
        public bool LoadAllHWCal(string pathName)
        {
            bool retVal = true;
            try
            {
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    r.XmlResolver = null;
                    r.ReadToFollowing("AllHardwareCal");
                    retVal = this.ReadCalDetail(r);
                    // Both paths return the same value; returning inside the using block disposes
                    // the reader first.
                    if (retVal)
                        return retVal;
                }
            }
            catch (VNASystemException vnaEx)
            {
                retVal = false;
                throw vnaEx;
            }
            catch (Exception ex)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in LoadAllHWCal of HardwareCal.cs", ex);
            }
            return retVal;
        }

        /// <summary>
        /// Answers LoadCalFile's request. The status is stored before the wait handle is set, so
        /// the waiting thread finds the new status once it wakes.
        /// </summary>
        void DisplayInfoUtil_HardwareCalStatusEvent(object sender, OneParamEventArg<ObneTec.MTEnum.CalStatus> e)
        {
            MtELWrapper.WriteInfoToEventLog("HardwareCalStatus received.");
            this.CurrentLoadCal.Status = e.Arg1;
            this.ActiveHardwareCal.LoadedCalCompleteEvent.Set();
        }

        /// <summary>
        /// Passes self-test details to the SelfTest object. If the forward fails, for example
        /// because the SelfTest property is not the SelfTest class, the error is logged and
        /// dropped.
        /// </summary>
        void DisplayInfoUtil_SelfTestInfoEvent(object sender, SelfTestEventArgs e)
        {
            try
            {
                ((SelfTest)this.SelfTest).InformSelfTestInfo(e);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Unable to notify the client of the power-on self test status. ", ex);
            }
        }
        /// <summary>
        /// End of a self test: sweep restart, report, MEAS and commit, then the final result goes
        /// to the SelfTest object.
        /// </summary>
        private void DisplayInfoUtil_FinalSelfTestStatusEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
            this.ActiveHardwareCal.SetCalCompletStatus(e);
            this.SetMeasureState();
            SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
            ((SelfTest)this.SelfTest).InformFinalTestResult(e.Arg1);
        }
        
        /// <summary>
        /// Power-up self-test progress goes to the SelfTest object directly, not through
        /// PercentageComplete.
        /// </summary>
        private void DisplayInfoUtil_PwrUpSelfTestPercentageChangeEvent(object sender, OneParamEventArg<float> e)
        {
            ((SelfTest)this.SelfTest).PercentageComplete = e.Arg1;
        }
    }
}
