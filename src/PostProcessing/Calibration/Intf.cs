/*
 * Declares the step numbering and contracts of an RF calibration flow, with no implementation.
 * ICalSteps fills an array of ACDoSteps from its ICalStepsData, whose Step is a plain int read
 * against either ACDoSteps or ACCharSteps. IIRFCalBase declares the per-standard measurement calls
 * and reaches shared state through CommonRFStructures, an IICommonRFCalParamAccess that carries
 * the sweep range, ports, cal type and method, display setup and the IIRFCalibratorCalAction
 * handler. IILRXDeviceCollection groups the LRX devices of one channel with the same flag-setting
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObneTec;
using ObneTec.MTEnum;
using VallaLio.Impl.ActionClass;
using Rendalor;
using Rendalor.Calibration;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using CalKitConst = ObneTec.PostProcessing.Calibration.CalKitConst;
namespace VallaLio.Impl.PostProcessing.Calibration
{
    #region StepMachine
    /// <summary>
    /// Values run implicitly from doNoStep = 0 to TooMany = 27, then continue explicitly from
    /// doContextSwitch = 28 to continueAdapterRemovalCal = 40 with no gaps, so every value from 0
    /// to 40 has exactly one name in this enum.
    /// </summary>
    public enum ACDoSteps
    {
        doNoStep,
        doL1PortA,
        doL1PortB,
        doOPortA,
        doOPortB,
        doSPortA,
        doSPortB,
        doTxx,
        doL2PortA,
        doL2PortB,
        doL3PortA,
        doL3PortB,
        doT2xx,
        doT3xx,
        doT4xx,
        doPreTThru,
        doTrueThru,
        doAssurance,
        doPreOrient,
        doOrient2,
        doOrient3,
        doOrient4,
        doOrientRest,
        doPostOrient,
        doAfterFirstCal,
        doACModConnectionChange,
        DoneCalSteps,
        TooMany,
        /// <summary>
        /// Values 28 to 35 match the ACCharSteps members from ACContextSwitch to
        /// ACACModConnChangeSinglePort one for one, so these steps keep the same number in both
        /// enums.
        /// </summary>
        doContextSwitch = 28,
        doL1SinglePortCal = 29,
        doL2SinglePortCal = 30,
        doL3SinglePortCal = 31,
        doOpenSinglePortCal = 32,
        doShortSinglePortCal = 33,
        doSetupSinglePortCalPort = 34,
        doACModConnChangeSinglePort = 35,
        doAdditionalThrus = 36,
        /// <summary>
        /// NotInUse is 37 here but 36 in ACCharSteps, and 36 is the value this enum gives
        /// doAdditionalThrus.
        /// </summary>
        NotInUse = 37,
        doIsolation = 38,
        doPreIsolation = 39,
        continueAdapterRemovalCal = 40,
    };

    /// <summary>
    /// AcNoStep to AcT4xx share values 0 to 14 with doNoStep to doT4xx; from 15 the lists part, so
    /// AcPreOrient is 15 while 15 is doPreTThru in ACDoSteps, which matters when ICalStepsData.Step
    /// holds a bare int, and the implicit run ends at AcTooMany = 22.
    /// </summary>
    public enum ACCharSteps
    {
        AcNoStep,
        AcL1PortA,
        AcL1PortB,
        AcOPortA,
        AcOPortB,
        AcSPortA,
        AcSPortB,
        AcTxx,
        AcL2PortA,
        AcL2PortB,
        AcL3PortA,
        AcL3PortB,
        AcT2xx,
        AcT3xx,
        AcT4xx,
        AcPreOrient,
        AcOrient2,
        AcOrient3,
        AcOrient4,
        AcPostOrient,
        ACModConnectionChange,
        DoneAcSteps,
        AcTooMany,
        /// <summary>
        /// Values 23 to 27 and 37 to 39 have no name in this enum; casting such an int to
        /// ACCharSteps still succeeds but yields an unnamed value.
        /// </summary>
        ACContextSwitch = 28,
        ACL1SinglePortCal = 29,
        ACL2SinglePortCal = 30,
        ACL3SinglePortCal = 31,
        ACOpenSinglePortCal = 32,
        ACShortSinglePortCal = 33,
        ACSetupSinglePortCalPort = 34,
        ACACModConnChangeSinglePort = 35,
        NotInUse = 36,
        continueAdapterRemovalCal = 40,

    };

    /// <summary>
    /// Parameterless, void-returning callback type, visible only within this assembly.
    /// </summary>
    internal delegate void ACDelegate();



    /// <summary>
    /// Implicit values are RealImag = 0, MagPhase = 1 and LogMagPhase = 2, so a ConvMode field left
    /// at its default is RealImag.
    /// </summary>
    public enum ConvMode
    {
        RealImag,
        MagPhase,
        LogMagPhase
    };

    public interface ICalSteps
        {
            ICalStepsData CalStepsData { get; set; }
            /// <summary>
            /// The array is passed by ref, so an implementation may replace the caller's array as
            /// well as fill it; the meaning of the returned int is set by each implementation.
            /// </summary>
            int PrepareSteps(ref ACDoSteps[] stepsArray);
        };

        public interface ICalStepsData
        {
            CalType CalType { get; set; }
            CalMode CalMode { get; set; }

            CalMethod CalMethod { get; set; }

            bool AutoSense { get; set; }
            bool UseTrueThru { get; set; }
            bool AdapterRemoval { get; set; }
            /// <summary>
            /// This Step is either from ACDoSteps or ACCharsteps.
            /// </summary>
            int Step { get; set; }
            ACType ACType { get; set; }
            CalPort PortSelection { get; set; }
            bool ACBoxBackwards { get; set; }
            bool UseCalB { get; set; }
        }
        #endregion

        /// <summary>
        /// Shared calibration state that IIRFCalBase reads and writes through CommonRFStructures;
        /// it also raises RFCalStateChangeEvent and RFCalMeasurementStateEvent as plain
        /// EventHandler events.
        /// </summary>
        interface IICommonRFCalParamAccess
        {
            event EventHandler RFCalStateChangeEvent;
            event EventHandler RFCalMeasurementStateEvent;
            CalMethod CalMethod { get; set; }
            CalMethod PrevNoACCalMethod { get; set; }
            LineType LineType { get; set; }
            CalType CalType {get;set;}
            /// <summary>
            /// MainCalType can be set directly and also through SetMainCalType, which additionally
            /// takes whether an external ports test set is on.
            /// </summary>
            CalType MainCalType { get; set; }
            bool IncludeIsolation { get; set; }
            bool IsolationMeasured { get; set; }
            double StartFrequency { get; set; }
            double StopFrequency { get; set; }
            int CalPoints { get; set; }
            int TempCalPoints { get; set; }
            int NonSinglePwrPoints { get; set; }
            CalPort PortSelection { get; set; }
            CalPort CurrentMeasuredPort { get; set; }
            CalMeasurementType CurrentMeasurement { get; set; }
            IIActionClass ActionClass { get; set; }
            bool InRFCalMeasurementState { get; set; }
            bool InRFCalState { get; set; }
            bool InPowerSweepSweptFreq { get; }
            IIApplicationAccessPoint ChannelComponents { get; set; }
            bool CalInitiated { get; set; }
            BaseCal BaseCal { get; set; }
            CalFactory CalFactory { get; set; }
            ITraceCollection TraceCollection { get; }
            CalKitConst.MicrostripKitId MicrostripKitId { get; set; }
            IMicroStripKit MicrostripParams { get; }
            PortNumberEnum CalPortsUsed { get; }
            LoadType LoadType { get; set; }
            ILoadTypeSubSetCollection LoadTypeCollection { get; }
            /// <summary>
            /// TransmissionPorts maps each TransmissionPort to a thru model and
            /// AutocalAdditionalThrus maps the same key type to a flag; IIRFCalBase exposes
            /// TransmissionPorts read-only.
            /// </summary>
            IDictionary<TransmissionPort, IThruRecipModel> TransmissionPorts { get; set; }
            IDictionary<TransmissionPort, bool> AutocalAdditionalThrus { get; set; }
            double RefImpedance { get; set; }
            PortNumberEnum PortX { get; set; }
            PortNumberEnum PortY { get; set; }
            PortNumberEnum PortZ { get; set; }
            PortNumberEnum PortA { get; set; }
            /// <summary>
            /// Paired conversions between the CalPort and PortNumberEnum port types; PortX, PortY,
            /// PortZ and PortA already hold PortNumberEnum values.
            /// </summary>
            PortNumberEnum ConvertToPortNumberEnum(CalPort port);
            CalPort ConvertToCalPortEnum(PortNumberEnum port);
            int SweepCount { get; set; }
            bool DoneDataCollection { get; set; }
            /// <summary>
            /// The handler for the action map of the RF Cal Measurement Stepss
            /// </summary>
            IIRFCalibratorCalAction CalActions { get; set; }
            /// <summary>
            /// Does autocal measurement use trueThru or shortThru
            /// </summary>
            bool useTrueThru { get; set; }
            bool useAutoSense { get; set; }
            /// <summary>
            /// Flag indicating if adapter is more towards to PortX
            /// </summary>
            bool AdapterToLeft { get; set; }
            /// <summary>
            /// Flag indicating if the AC is mirrored horizontally or not
            /// </summary>
            bool ACBoxBackwards { get; set; }
            /// <summary>
            /// Length of adapter
            /// </summary>
            double adapterLength { get; set; }
            /// <summary>
            /// Channel Id for this caloibrator
            /// </summary>
            ChannelEnum ChanNum { get; }
            /// <summary>
            /// When entering into a measurement state, state is held.  When exiting set measurement state, this defines
            /// which state to be in.  The reason the define here is to maintain consistency keeping track of the previous hold state.
            /// More caution is required, but also user intent is captured.
            /// </summary>
            HoldFunctionEnum HoldStateBeforeMeasurement { get; set; }
            IRFCalibrator Parent { get; }
            //Display Setup
            IITraceColDisplaySetup DisplaySetup { get; }
            void SaveDisplaySetup();
            void RecoverDisplaySetup(bool inAbort);
            void SetIsolMeasuredOnAbort();
            void RecoverSegmentedSweep(SegSweepType type, IISegSweepSetup setup);
            bool SetupAlreadySave { get; set; }
            bool CwMode { get; set; }
            double CwFrequency { get; set; }

            bool CalStatusBeforeCalStart { get; set; }
            void InitializeBaseCal();
            void AssignExistingCal(IICommonRFCalParamAccess param);
            void RecoverCoefficientAfterAbort();
            SweepTypeEnum CalSweepType { get; set; }
            IMsCalSetup MultipleSrcSetup { get; set; }
            IBBWaveCalSetup BBWaveSetup { get; set; }
            IISegSweepSetup SegSetup { get; set; }
            IRFPowerSweepPortPowerCollection PowerSweepSetup { get; set; }
            IWaveguideModel WaveGuideParams { get; }
            /// <summary>
            /// InTwoMeasurementsMode, SetStageForSecondMeasurement and
            /// IIRFCalBase.PerformTwoMeasurements2ndStage are the members declared around a
            /// two-stage measurement; what the bool passed to SetStageForSecondMeasurement selects
            /// is defined by the implementation.
            /// </summary>
            bool InTwoMeasurementsMode { get; set; }
            void SetStageForSecondMeasurement(bool val);
            void SetLocalNIControlFlag();
            void ClearTempCoeff();
            bool IsInSegSweep();
            SegSweepType SegSweepType { get; }
            #region New Multiport Cal Collections
            ICalPortUsed IsPortUsedInCal { get; set; }
            ITwoPortCalSubSetCollection TwoPortSubSets { get; set; }
            ITFRCalSubSetCollection TFRCalSubSets { get; set; }
            List<int> GetPortLists();
            ErrorTerms GetMaxErrorTermsNeeded();
            IDictionary<CalPort, CalType> CalLists { get; set; }
            /// <summary>
            /// Takes a raw 16-bit value, while SetCalActions further down takes a typed
            /// CalActionBitField.ActionFlag; both are declared for setting calibration actions.
            /// </summary>
            void SetActionNeeded(UInt16 action);
            bool isLRXCal(CalMethod method);
            int AvailablePorts { get; set; }
            /// <summary>
            /// One overload takes a CalType and a CalPort and the other takes none; CalLists holds
            /// the resulting mapping from each CalPort to its CalType.
            /// </summary>
            void GenerateCalLists(CalType type, CalPort port);
            void GenerateCalLists();
            ISystemControl SysCtrl { get; }
            ISystemConfiguration SysConfig { get; }
            void SetCalActions(CalActionBitField.ActionFlag flags);
            bool HighSensitivity { get; set; }
            AppConfigType RcvrConfig { get; set; }
            void SetMainCalType(CalType type, bool isExternalPortsTestSetOn);
            #endregion
        };

        /// <summary>
        /// Holds the ILRXDevice list of one channel; its SetCalActions has the same signature as
        /// the one on IICommonRFCalParamAccess.
        /// </summary>
        interface IILRXDeviceCollection
        {
            ChannelEnum ChanNum { get; }
            List<ILRXDevice> LrxDevices { get; set; }
            void SetCalActions(CalActionBitField.ActionFlag flag);
        }

        /// <summary>
        /// Reflection-type calls such as loads, opens, shorts, offset shorts, sliding loads and
        /// matches take a single PortNumberEnum, while transmission, isolation and line calls take
        /// a TransmissionPort.
        /// </summary>
        interface IIRFCalBase
        {
            IICommonRFCalParamAccess CommonRFStructures { get; set; }
            CalMethod CalMethod { get; }
            LineType LineType { get; set; }
            CalType CalType {get;set;}
            bool IncludeIsolation { get; set; }
            /// <summary>
            /// Get-only here; IICommonRFCalParamAccess holds the settable CalPoints and
            /// TempCalPoints.
            /// </summary>
            int CalNumPoints { get; }
            LoadType LoadType {get;set;}
            double ReferenceImpedance {get;set;}
            SweepTypeEnum SweepType { get; set; }
            IMicroStripKit MicrostripParams { get; }
            /// <summary>
            /// Keyed by CalMeasurementType with one ICalMeasurementCollection per kind;
            /// ClearMeasurementCompletedTable is the declared call for emptying it.
            /// </summary>
            IDictionary<CalMeasurementType, ICalMeasurementCollection> MeasurementsCompleted { get; set; }
            void SetupThruCalKit(BaseCal cal, CalPort calPort, TransmissionPort tPort);
            void SetupCalKit(BaseCal cal);
            #region Measurement Functions
            //  L1 Measurements
            void MeasureLoad(PortNumberEnum port);
            void MeasureLoad2(PortNumberEnum port);
            void MeasureLoad3(PortNumberEnum port);

            // Txx Measurements
            void MeasureTransmission( TransmissionPort port);
            void MeasureTransmission2( TransmissionPort port);
            void MeasureTransmission3( TransmissionPort port);
            void MeasureTransmission4( TransmissionPort port);

            // Assurances
            void MeasureOpen(PortNumberEnum port);
            void MeasureShort(PortNumberEnum port);
            void MeasureIsolation( TransmissionPort port);
            void MeasureOffsetShort1(PortNumberEnum port);
            void MeasureOffsetShort2(PortNumberEnum port);
            void MeasureOffsetShort3(PortNumberEnum port);

            void MeasureSlidingLoad1(PortNumberEnum port);
            void MeasureSlidingLoad2(PortNumberEnum port);
            void MeasureSlidingLoad3(PortNumberEnum port);
            void MeasureSlidingLoad4(PortNumberEnum port);
            void MeasureSlidingLoad5(PortNumberEnum port);
            void MeasureSlidingLoad6(PortNumberEnum port);


            // Orientation
            void MeasureDevice1Line( TransmissionPort port);
            void MeasureDevice2Line( TransmissionPort port);
            void MeasureDevice3Line( TransmissionPort port);
            void MeasureDevice4Line( TransmissionPort port);
            void MeasureDevice1Match(PortNumberEnum port);
            void MeasureDevice2Match(PortNumberEnum port);
            void MeasureDevice3Match(PortNumberEnum port);
            void MeasureDevice4Match(PortNumberEnum port);
            #endregion
            void setnumberoftraces4();
            void CalInit();
            void ClearMeasurementCompletedTable();
            void UpdateConnectors();
            CalType CheckAppropriateCalType();
            /// <summary>
            /// Read-only view; IICommonRFCalParamAccess.TransmissionPorts is the settable
            /// dictionary of the same type.
            /// </summary>
            IDictionary<TransmissionPort, IThruRecipModel> TransmissionPorts { get; }
            void PerformTwoMeasurements2ndStage();
            void CheckAndSetThruCalKitForThruUpdate(BaseCal cal);
        }
}
