/*
 * Holds every setting of one channel's RF calibration, such as method, type, port selection,
 * frequency range, thrus, sweep and source setups, together with the run-time state of a
 * calibration in progress. Setters cascade into each other. Setting CalMethod or CalType
 * reconciles the pair, recomputes MainCalType and then CalPortsUsed and MinThruNeeded, and those
 * setters revalidate PortSelection and the included thrus. Setting PortSelection remaps the
 * X/Y/Z/A ports, rebuilds CalLists and rechecks the thrus. During a calibration, SaveDisplaySetup
 * snapshots the channel's display, sweep, power and coefficients, and RecoverDisplaySetup and
 * RecoverCoefficientAfterAbort put them back, while ListenToStart and ListenForEnd count finished
 * sweeps until DoneDataCollection turns true. State is persisted through ISerializable, and
 * AssignSerializationObject re-attaches the run-time references that are not written.
 */
namespace VallaLio.Impl.PostProcessing.Calibration
{
    #region USE
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using VallaLio.Impl.ActionClass;

	using VallaLio.Impl.Sweep;

    using IntMTPP = ObneTec.PostProcessing;
    using IntErr = ObneTec.VNAException;
    using IntMTSw = ObneTec.Sweep;
    using IntMTP = ObneTec;
    using IntMTE = ObneTec.MTEnum;

    using Rendalor.Calibration;
    #endregion

    /// <summary>
    /// intended for serialization for saving state instruments
    /// </summary>
    [Serializable]
    internal class CommonRFCalParamAccess : IICommonRFCalParamAccess, IntMTPP.Calibration.ICommonRFCalParams, ISerializable
    {
        #region private fields

        /// <summary>
        /// indicates type of cal method selected
        /// </summary>
        private IntMTE.CalMethod calMethod = IntMTE.CalMethod.SOLT;
        /// <summary>
        /// indicates type of line selected
        /// </summary>
        private IntMTE.LineType lineType = IntMTE.LineType.LINE;
        /// <summary>
        /// indicates type of calibration selected
        /// </summary>
        private IntMTE.CalType calType = IntMTE.CalType.RespAdapter;
        /// <summary>
        /// indicates port selection for cal
        /// </summary>
        private IntMTE.CalPort portSelection;

        /// <summary>
        /// determines whether or not an isolation standard is included in the cal
        /// </summary>
        private bool includeIsolation = false;

        /// <summary>
        /// indiactes the starting frequency for calibration
        /// </summary>
        private double start;
        /// <summary>
        /// indicates the ending frequency for calibration
        /// </summary>
        private double stop;
        /// <summary>
        /// indicates number of points for calibration
        /// </summary>
        private int calPoints = 201;
        /// <summary>
        /// Companion point count that is serialized under its own key; the constructor sets it to
        /// 201 and AssignExistingCal copies the other instance's CalPoints into it, so it starts
        /// equal to calPoints in both paths.
        /// </summary>
        private int tempCalPoints = 201;

        /// <summary>
        /// indicates port being measured currently?
        /// </summary>
        private IntMTE.CalPort measuredPort = IntMTE.CalPort.COMP_CAL_PORT_12;

        /// <summary>
        /// indicates CW frequency used in cal
        /// </summary>
        private double cwFreq;

        /// <summary>
        /// indicates whether the cal is in CW mode or not
        /// </summary>
        private bool cwMode;

        /// <summary>
        /// indicates reference impedance used in measurement
        /// </summary>
        private double refImpedance = 50;

        /// <summary>
        /// Kind of standard being measured now; assigning None through CurrentMeasurement also
        /// resets SweepCount to zero, so the next measurement counts its sweeps from scratch.
        /// </summary>
        private IntMTE.CalMeasurementType currentMeasurement = IntMTE.CalMeasurementType.None;

        /// <summary>
        /// Stored and returned only through PrevNoACCalMethod; no other member of this class reads
        /// it.
        /// </summary>
        private IntMTE.CalMethod prevMethod = IntMTE.CalMethod.SOLT;

        /// <summary>
        /// the microstrip kit id used
        /// </summary>
        private IntMTPP.Calibration.CalKitConst.MicrostripKitId microstripKitId;
        /// <summary>
        /// calibration port used
        /// </summary>
        private IntMTE.PortNumberEnum calPortsUsed;
        /// <summary>
        /// number of ports used in calibration
        /// </summary>
        private int minThrusNeeded = 0;
        /// <summary>
        /// thru ports used in calibration
        /// </summary>
        private IDictionary<IntMTE.TransmissionPort, IntMTPP.Calibration.IThruRecipModel> transmissionPorts;
        /// <summary>
        /// additional thrus used for autocal thru option
        /// </summary>
        private IDictionary<IntMTE.TransmissionPort, bool> autocalAdditionalThrus;

        /// <summary>
        /// indicates whether the port adapter is reversed or not
        /// </summary>
        private bool boxbackwards = false;
        /// <summary>
        /// indicates whether to use true thru when available for autocal
        /// </summary>
        private bool usetruethru = false;
        /// <summary>
        /// indicates whether to use automatic calibration selector
        /// </summary>
        private bool useautosense = false;
        /// <summary>
        /// indicates whether the port extension or port adapter is used in cal
        /// </summary>
        private bool adaptertoleft;
        /// <summary>
        /// indicates the length of the port extension or length used in cal
        /// </summary>
        private double adapterlength = 0;

        /// <summary>
        /// X Port selection for autocal
        /// </summary>
        private IntMTE.PortNumberEnum portX;
        /// <summary>
        /// Y Port selection for autocal
        /// </summary>
        private IntMTE.PortNumberEnum portY;
        /// <summary>
        /// Z Port selection for autocal
        /// </summary>
        private IntMTE.PortNumberEnum portZ;
        /// <summary>
        /// A Port selection for autocal
        /// </summary>
        private IntMTE.PortNumberEnum portA;

        /// <summary>
        /// number of sweeps needed such as averaging
        /// </summary>
        private int sweepCountNeeded;
        /// <summary>
        /// number of sweeps done
        /// </summary>
        private int sweepCount;
        /// <summary>
        /// determines whether 2 measurments are being used in cal or not
        /// </summary>
        private bool inTwoMeasurementMode = false;
        /// <summary>
        /// Backing field of InRFCalMeasurementState; the property setter acts only when the value
        /// changes, so writing this field directly, as SetStageForSecondMeasurement does, skips the
        /// front panel, listening and hold-state side effects.
        /// </summary>
        private bool inRFCalMeasurementState = false;
        /// <summary>
        /// Backing field of InRFCalState; its setter mirrors each change into the system control's
        /// per-channel RF cal state bit and raises RFCalStateChangeEvent.
        /// </summary>
        private bool inRFCalState = false;
        /// <summary>
        /// indicates whether or not data collection is complete after sweeps
        /// </summary>
        private bool startDataCollection = false;
        /// <summary>
        /// listen or not to the start of a sweep
        /// </summary>
        private bool listenToStartEvent = false;
        /// <summary>
        /// listen or not to the end of a sweep
        /// </summary>
        private bool listenToEndSweepEvent = false;

        /// <summary>
        /// used in actions determining actions needed
        /// </summary>
        private IIRFCalibratorCalAction calActions;

        /// <summary>
        /// action class of this object for cal action and to grab app access points
        /// </summary>
        private IIActionClass actionClass = null;
        /// <summary>
        /// access point to grab apps, measurements, etc
        /// </summary>
        protected IIApplicationAccessPoint channelComponents = null;

        /// <summary>
        /// indciates whether or not cal has been initiated
        /// </summary>
        private bool calInitiated = false;
        /// <summary>
        /// indicates calibration factory to be used for cal action
        /// </summary>
        private CalFactory calFactory = null;
        /// <summary>
        /// indicates base calibration to be used for cal action
        /// </summary>
        private BaseCal baseCal = null;

        /// <summary>
        /// flag indicating whether to use NI device control 
        /// </summary>
        private bool niCtrl = false;

        /// <summary>
        /// indicates the hold state of the channel before rf cal
        /// </summary>
        private IntMTE.HoldFunctionEnum holdState;

        /// <summary>
        /// indicates the RF calibrator 
        /// </summary>
        private IntMTPP.IRFCalibrator parent;

        /// <summary>
        /// saved setup before cal starts
        /// </summary>
        private IITraceColDisplaySetup displaySetup;
        /// <summary>
        /// indicates whether the setup should be saved or not
        /// </summary>
        private bool setupAlreadySave = false;
        /// <summary>
        /// indicates status of cal factory prior to starting measurement
        /// </summary>
        private bool calStatusBeforeCal;
        /// <summary>
        /// copy of coefficient before the cal to be used if cal gets aborted
        /// </summary>
        private RFCalCoefficientCollection tempCoeff = null;

        /// <summary>
        /// cal sweep type: linear frequency sweep,
        /// linear power sweep or segmented sweep
        /// </summary>
        private IntMTE.SweepTypeEnum calSweepType = IntMTE.SweepTypeEnum.LinearFrequency;

        /// <summary>
        /// cal segment setting: index based or frequency based
        /// </summary>
        private IISegSweepSetup segSetup;

        /// <summary>
        /// multiple source setup indicator: is multiple source on or off
        /// </summary>
        private IntMTP.IMsCalSetup msSetup;

        /// <summary>
        /// Broadband setup; the serialization constructor reads its ApplyInCal flag to upgrade an
        /// older Standard or Unknown receiver configuration to Broadband.
        /// </summary>
        private IntMTP.IBBWaveCalSetup bbSetup = null;

        /// <summary>
        /// power sweep setup: port power, power trip values
        /// </summary>
        private IntMTP.IRFPowerSweepPortPowerCollection powerSweepSetup;

        /// <summary>
        /// Copied into DisplaySetup by SaveDisplaySetup and read back from there by
        /// SetIsolMeasuredOnAbort, so an aborted cal reports the isolation state from before it
        /// started.
        /// </summary>
        private bool isolationMeasured;

        /// <summary>
        /// Waveguide model; AssignExistingCal copies only its cut-off frequency and dielectric into
        /// the existing object instead of replacing it.
        /// </summary>
        private IntMTPP.Calibration.IWaveguideModel waveGuideParams;

        /// <summary>
        /// True from the moment SaveDisplaySetup moves a swept-power cal onto a temporary linear
        /// frequency sweep until RecoverDisplaySetup switches the channel back; AssignExistingCal
        /// reads it through InPowerSweepSweptFreq to record the cal sweep type as SweptPower.
        /// </summary>
        private bool isInPowerSweepSweptFreq;
        /// <summary>
        /// Whether the port powers were coupled before SaveDisplaySetup decoupled them, so
        /// RecoverDisplaySetup can couple them again.
        /// </summary>
        private bool savedIsCouple;

        /// <summary>
        /// port used in calibration collection: XYZA
        /// </summary>
        private IntMTPP.Calibration.ICalPortUsed isPortUsedInCal = null;

        /// <summary>
        /// Two-port subsets with CalA and CalB entries; their port pairs and subset types drive
        /// SetMainCalType, GenerateCalLists and the thru validation for the full one-, two- and
        /// three-port types.
        /// </summary>
        private IntMTPP.Calibration.ITwoPortCalSubSetCollection twoPortSubSets = null;
        /// <summary>
        /// Per-port-pair subsets used by the TRL and four-port response types; each used entry adds
        /// its pair to CalLists and, outside hybrid cal, to the included thrus.
        /// </summary>
        private IntMTPP.Calibration.ITFRCalSubSetCollection tfrSubSets = null;

        /// <summary>
        /// list to setup autocal and generate errors
        /// </summary>
        private IDictionary<IntMTE.CalPort, IntMTE.CalType> calLists = null;

        /// <summary>
        /// Cal type actually handed to the base cal and used by GenerateCalLists, derived from
        /// calType by SetMainCalType; it can differ from calType, e.g. RespAdapter becomes
        /// RespPortExtension on an NiVNA2003 with COMP_CAL_PORT_12 selected.
        /// </summary>
        private IntMTE.CalType mainCalType = IntMTE.CalType.RespAdapter;

        /// <summary>
        /// Load type subsets; LoadType reads and writes only the CalA entry.
        /// </summary>
        private IntMTPP.Calibration.ILoadTypeSubSetCollection loadTypes = null;

        /// <summary>
        /// 4 when the external ports test set is on at construction, otherwise 2; the
        /// AvailablePorts getter and GetObjectData both pull a stored 4 back to 2 once the test set
        /// reads as off.
        /// </summary>
        private int availablePorts = 2;

        /// <summary>
        /// Point count of the other instance that AssignExistingCal passes to the power sweep setup
        /// when copying a linear power cal.
        /// </summary>
        private int nonSinglePwrPoints = 0;

        /// <summary>
        /// number of points saved before the cal sweep
        /// </summary>
        private int savedNumPoints = 2;
        /// <summary>
        /// number of frequency points saved before the cal sweep in swept power mode
        /// </summary>
        private int savedDisplayNumPoints = 2;
        /// <summary>
        /// source power of each port saved before the cal sweep
        /// </summary>
        private float[] savedSourcePower = new float[4];

        /// <summary>
        /// Receiver configuration saved with the cal; the serialization constructor derives it from
        /// the multiple-source or broadband flags when a saved state holds Standard or Unknown.
        /// </summary>
        private IntMTE.AppConfigType rcvrConfig;

        /// <summary>
        /// Backing value of HighSensitivity; it is stored only for the NiVNA2002 model and the
        /// getter reports false for NiVNA2003.
        /// </summary>
        private bool highSensitivity;

        #endregion

        #region IntMTPP.Calibration.ICommonRFCalParams Members

        /// <summary>
        /// Raised by the InRFCalState setter only when the state really changes, with the new value
        /// in a OneParamEventArg.
        /// </summary>
        public event EventHandler RFCalStateChangeEvent;

        /// <summary>
        /// Raised by every set of InRFCalMeasurementState, even one that does not change the value,
        /// with the assigned value in a OneParamEventArg.
        /// </summary>
        public event EventHandler RFCalMeasurementStateEvent;

        #endregion

        #region constructors and serialization

        /// <summary>
        /// creates the cal parameters with the defaults of the connected instrument model
        /// </summary>
        /// <param name="appAccess">access point of the channel</param>
        public CommonRFCalParamAccess(IIApplicationAccessPoint appAccess)
        {
            // Assigned first because SysCtrl, SysConfig and every model check below are reached
            // through ChannelComponents.
            channelComponents = appAccess;
            // The port-used set has to exist before any PortSelection assignment, since
            // AssignCorrespondingXYZAPorts clears it and each PortX..PortA setter flags a port in
            // it.
            CalPortUsed portUsed = new CalPortUsed(IntMTE.PortNumberEnum.PORT_4);
            // The subset collections are created before the CalMethod and CalType setters run,
            // because AssignCalPortsUsed and SetMainCalType read them.
            twoPortSubSets = new TwoPortCalSubsetCollection(IntMTE.CalNum.CalBNum, this, SysCtrl.NIVNAModel);
            tfrSubSets = new TFRCalSubSetCollection(IntMTE.TransmissionPort.P34, this, SysCtrl.NIVNAModel);
            IsPortUsedInCal = portUsed;
            // Going through the property runs the reconciliation with the field default
            // RespAdapter; since calMethod already holds SOLT, no base cal is re-ordered and the
            // step ends in AssignCalPortsUsed, which sets CalPortsUsed to PORT_1 and MinThruNeeded
            // to 0.
            CalMethod = IntMTE.CalMethod.SOLT;
            LineType = IntMTE.LineType.LINE;
            CalInitiated = false;
            InRFCalMeasurementState = false;
            InRFCalState = false;
            DoneDataCollection = false;
            IncludeIsolation = false;
            CalPoints = 201;
            TempCalPoints = 201;

            // Model defaults: an NiVNA2002 starts as a port-1 RespAdapter cal from 1e7 to 6e9 with
            // a four-trace display setup, and an NiVNA2003 as a ports-1-2 RespFull1 cal from 50000
            // to 8.5e9 with a twelve-trace setup; other models keep the field initializers.
            if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2002)
            {
                // The CalType setter also recomputes MainCalType through SysConfig, so the system
                // configuration has to be reachable at construction.
                CalType = IntMTE.CalType.RespAdapter;
                StartFrequency = 1e7;
                StopFrequency = 6e9;
                cwFreq = 1e7;
                mainCalType = IntMTE.CalType.RespAdapter;
                // Written straight to the field here; the matching property assignment further
                // down is the one that builds the X/Y/Z/A ports and the cal list.
                portSelection = IntMTE.CalPort.COMP_CAL_PORT_1;
                displaySetup = new TraceColDisplaySetup(IntMTE.TraceEnum.Tr4);
            }
            else if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2003)
            {
                CalType = IntMTE.CalType.RespFull1;
                StartFrequency = 50000;
                StopFrequency = 8.5e9;
                cwFreq = 50000;
                mainCalType = IntMTE.CalType.RespFull1;
                portSelection = IntMTE.CalPort.COMP_CAL_PORT_12;
                displaySetup = new TraceColDisplaySetup(IntMTE.TraceEnum.Tr12);
            }

            CurrentMeasurement = IntMTE.CalMeasurementType.None;
            MicrostripKitId = IntMTPP.Calibration.CalKitConst.MicrostripKitId.AutoDetect;
            RefImpedance = 50;
            boxbackwards = false;
            usetruethru = false;
            // Autosense defaults on only when no external ports test set is present, matching the
            // useAutoSense setter, which refuses it with a test set on.
            if (SysCtrl.Configuration.IsExternalPortsTestSetOn)
            {
                useautosense = false;
            }
            else
            {
                useautosense = true;
            }
            adaptertoleft = true;
            adapterlength = 0;
            // Fresh setups for multiple source, broadband, waveguide and power sweep; the
            // serialization constructor replaces them with saved objects instead.
            msSetup = new MsCalSetup();
            bbSetup = new BBWaveCalSetup();
            isolationMeasured = false;
            waveGuideParams = new WaveGuideParams();
            powerSweepSetup = new RFPowerSweepPortPowerCollection(SysCtrl.NIVNAModel);
            // CalLists must exist before the PortSelection assignments below, because
            // GenerateCalLists returns at once while the dictionary is null.
            CalLists = new Dictionary<IntMTE.CalPort, IntMTE.CalType>();

            // Repeats the port choice through the property now that CalLists exists, so the
            // X/Y/Z/A ports, the port-used flags and the cal list are filled; on other models
            // PortSelection is never assigned through the setter and keeps its field default.
            if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2002)
            {
                PortSelection = IntMTE.CalPort.COMP_CAL_PORT_1;
            }
            else if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2003)
            {
                // mainCalType is set again before the PortSelection setter so that
                // GenerateCalLists builds the list for RespFull1.
                mainCalType = IntMTE.CalType.RespFull1;
                PortSelection = IntMTE.CalPort.COMP_CAL_PORT_12;
            }

            loadTypes = new LoadTypeSubSetCollection(IntMTE.CalNum.Cal3Num, this);
            // Port count follows the same test set check as the autosense default above.
            if (SysCtrl.Configuration.IsExternalPortsTestSetOn)
            {
                availablePorts = 4;
            }
            else
            {
                availablePorts = 2;
            }
            autocalAdditionalThrus = new Dictionary<IntMTE.TransmissionPort, bool>();
            // Goes through the property, which stores the value only on an NiVNA2002.
            HighSensitivity = false;
            rcvrConfig = IntMTE.AppConfigType.Standard;
        }

        /// <summary>
        /// restores the cal parameters from a saved state
        /// </summary>
        protected CommonRFCalParamAccess(SerializationInfo info, StreamingContext context)
        {
            // Field initializers still run for this constructor, so fields not read below keep
            // their declared defaults, and channelComponents stays null until
            // AssignSerializationObject supplies it.
            calMethod = (IntMTE.CalMethod)info.GetValue("CalMethod", typeof(IntMTE.CalMethod));
            // Autocal methods are never restored: a saved TrueThru or AC method is loaded as SOLT,
            // and the assignment goes to the field, so no cascade runs.
            if (isAutocal(calMethod))
            {
                calMethod = IntMTE.CalMethod.SOLT;
            }
            lineType = (IntMTE.LineType)info.GetValue("LineType", typeof(IntMTE.LineType));
            calType = (IntMTE.CalType)info.GetValue("CalType", typeof(IntMTE.CalType));
            includeIsolation = info.GetBoolean("IncludeIsolation");
            start = info.GetDouble("StartFreq");
            stop = info.GetDouble("StopFreq");
            calPoints = info.GetInt32("CalPoints");
            tempCalPoints = info.GetInt32("TempCalPoints");
            portSelection = (IntMTE.CalPort)info.GetValue("PortSelection", typeof(IntMTE.CalPort));
            measuredPort = (IntMTE.CalPort)info.GetValue("MeasuredPort", typeof(IntMTE.CalPort));
            microstripKitId = (IntMTPP.Calibration.CalKitConst.MicrostripKitId)info.GetValue("MicrostripKitId", typeof(IntMTPP.Calibration.CalKitConst.MicrostripKitId));
            calPortsUsed = (IntMTE.PortNumberEnum)info.GetValue("CalPortsUsed", typeof(IntMTE.PortNumberEnum));
            // transmissionPorts comes only from the saved state; the normal constructor leaves it
            // null.
            transmissionPorts = (IDictionary<IntMTE.TransmissionPort, IntMTPP.Calibration.IThruRecipModel>)info.GetValue("transmissionPorts", typeof(IDictionary<IntMTE.TransmissionPort, IntMTPP.Calibration.IThruRecipModel>));
            refImpedance = info.GetDouble("RefImpedance");
            boxbackwards = info.GetBoolean("Boxbackwards");
            usetruethru = info.GetBoolean("Usetruethru");
            useautosense = info.GetBoolean("Useautosense");
            adaptertoleft = info.GetBoolean("Adaptertoleft");
            adapterlength = info.GetDouble("Adapterlength");
            portX = (IntMTE.PortNumberEnum)info.GetValue("PortX", typeof(IntMTE.PortNumberEnum));
            portY = (IntMTE.PortNumberEnum)info.GetValue("PortY", typeof(IntMTE.PortNumberEnum));
            portZ = (IntMTE.PortNumberEnum)info.GetValue("PortZ", typeof(IntMTE.PortNumberEnum));
            portA = (IntMTE.PortNumberEnum)info.GetValue("PortA", typeof(IntMTE.PortNumberEnum));
            cwMode = info.GetBoolean("CwMode");
            cwFreq = info.GetDouble("CwFreq");
            calSweepType = (IntMTE.SweepTypeEnum)info.GetValue("SweepType", typeof(IntMTE.SweepTypeEnum));
            segSetup = (IISegSweepSetup)info.GetValue("SegSweepSetup", typeof(IISegSweepSetup));
            msSetup = (IntMTP.IMsCalSetup)info.GetValue("MsSetup", typeof(IntMTP.IMsCalSetup));
            isolationMeasured = info.GetBoolean("IsolationMeasured");
            waveGuideParams = (IntMTPP.Calibration.IWaveguideModel)info.GetValue("WaveGuideParams", typeof(IntMTPP.Calibration.IWaveguideModel));
            powerSweepSetup = (IntMTP.IRFPowerSweepPortPowerCollection)info.GetValue("PowerSweepSetup", typeof(IntMTP.IRFPowerSweepPortPowerCollection));

            //values added in later versions may be missing from older states
            try
            {
                // These keys share one try block, so the first missing key ends it and every later
                // value in the block keeps its field default (null, 0, 2 ports or RespAdapter)
                // until the null checks further down rebuild the collections.
                bbSetup = (IntMTP.IBBWaveCalSetup)info.GetValue("BBWaveSetup", typeof(IntMTP.IBBWaveCalSetup));
                isPortUsedInCal = (IntMTPP.Calibration.ICalPortUsed)info.GetValue("IsPortUsedInCal", typeof(IntMTPP.Calibration.ICalPortUsed));
                minThrusNeeded = info.GetInt32("MinThrus");
                twoPortSubSets = (IntMTPP.Calibration.ITwoPortCalSubSetCollection)info.GetValue("CalSubSets", typeof(IntMTPP.Calibration.ITwoPortCalSubSetCollection));
                tfrSubSets = (IntMTPP.Calibration.ITFRCalSubSetCollection)info.GetValue("TFRCalSubSets", typeof(IntMTPP.Calibration.ITFRCalSubSetCollection));
                calLists = (IDictionary<IntMTE.CalPort, IntMTE.CalType>)info.GetValue("CalLists", typeof(IDictionary<IntMTE.CalPort, IntMTE.CalType>));
                mainCalType = (IntMTE.CalType)info.GetValue("MainCalType", typeof(IntMTE.CalType));
                loadTypes = (IntMTPP.Calibration.ILoadTypeSubSetCollection)info.GetValue("LoadTypes", typeof(IntMTPP.Calibration.ILoadTypeSubSetCollection));
                availablePorts = info.GetInt32("NPorts");
                autocalAdditionalThrus = (IDictionary<IntMTE.TransmissionPort, bool>)info.GetValue("AutocalThrus", typeof(IDictionary<IntMTE.TransmissionPort, bool>));
            }
            catch (Exception)
            {
            }

            // A missing receiver configuration leaves rcvrConfig at its enum default; a saved
            // Standard or Unknown value becomes MultipleSource when the multiple-source setup
            // applies in cal, otherwise Broadband when the broadband setup does.
            try
            {
                rcvrConfig = (IntMTE.AppConfigType)info.GetValue("RcvrConfig", typeof(IntMTE.AppConfigType));
                if (rcvrConfig == IntMTE.AppConfigType.Standard || rcvrConfig == IntMTE.AppConfigType.Unknown)
                {
                    if (this.MultipleSrcSetup.MsApplyInCal)
                    {
                        rcvrConfig = IntMTE.AppConfigType.MultipleSource;
                    }
                    else if (BBWaveSetup.ApplyInCal)
                    {
                        rcvrConfig = IntMTE.AppConfigType.Broadband;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Rebuilds any collection that the saved state did not supply, so later code can index
            // them without null checks.
            try
            {
                if (loadTypes == null)
                {
                    loadTypes = new LoadTypeSubSetCollection(IntMTE.CalNum.Cal3Num, this);
                }
                if (twoPortSubSets == null)
                {
                    twoPortSubSets = new TwoPortCalSubsetCollection(IntMTE.CalNum.CalBNum, this, SysCtrl.NIVNAModel);
                }
                if (tfrSubSets == null)
                {
                    tfrSubSets = new TFRCalSubSetCollection(IntMTE.TransmissionPort.P34, this, SysCtrl.NIVNAModel);
                }
                if (isPortUsedInCal == null)
                {
                    CalPortUsed portUsed = new CalPortUsed(IntMTE.PortNumberEnum.PORT_4);
                    // Assigned through the property so the port-used set has the same four-port
                    // size the normal constructor creates.
                    IsPortUsedInCal = portUsed;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in deserialization of CommonRFCalParamAccess", ex);
            }

            // Set through the property: with no channel components yet, SysCtrl is null, so the
            // setter asks the root object factory for the model and keeps the value only on an
            // NiVNA2002.
            try
            {
                HighSensitivity = info.GetBoolean("HighSensitivity");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// stores the cal parameters for saving state
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The keys here must match those read by the serialization constructor; run-time
            // references such as the action class, cal factory, base cal, channel components,
            // parent and display setup are not written.
            info.AddValue("CalMethod", calMethod);
            info.AddValue("LineType", lineType);
            info.AddValue("CalType", calType);
            info.AddValue("IncludeIsolation", includeIsolation);
            info.AddValue("StartFreq", start);
            info.AddValue("StopFreq", stop);
            info.AddValue("CalPoints", calPoints);
            info.AddValue("TempCalPoints", tempCalPoints);
            info.AddValue("PortSelection", portSelection);
            info.AddValue("MeasuredPort", measuredPort);
            info.AddValue("MicrostripKitId", microstripKitId);
            info.AddValue("CalPortsUsed", calPortsUsed);
            info.AddValue("transmissionPorts", transmissionPorts);
            info.AddValue("RefImpedance", refImpedance);
            info.AddValue("Boxbackwards", boxbackwards);
            info.AddValue("Usetruethru", usetruethru);
            info.AddValue("Useautosense", useautosense);
            info.AddValue("Adaptertoleft", adaptertoleft);
            info.AddValue("Adapterlength", adapterlength);
            info.AddValue("PortX", portX);
            info.AddValue("PortY", portY);
            info.AddValue("PortZ", portZ);
            info.AddValue("PortA", portA);
            info.AddValue("CwMode", cwMode);
            info.AddValue("CwFreq", cwFreq);
            info.AddValue("SweepType", calSweepType);
            info.AddValue("SegSweepSetup", segSetup);
            info.AddValue("MsSetup", msSetup);
            info.AddValue("IsolationMeasured", isolationMeasured);
            info.AddValue("WaveGuideParams", waveGuideParams);
            info.AddValue("PowerSweepSetup", powerSweepSetup);

            // Later-added keys sit in their own try block so that a failure here does not lose the
            // core settings already added above.
            try
            {
                info.AddValue("BBWaveSetup", bbSetup);
                info.AddValue("IsPortUsedInCal", isPortUsedInCal);
                info.AddValue("CalSubSets", twoPortSubSets);
                info.AddValue("TFRCalSubSets", tfrSubSets);
                info.AddValue("MinThrus", minThrusNeeded);
                info.AddValue("CalLists", calLists);
                info.AddValue("MainCalType", mainCalType);
                info.AddValue("LoadTypes", loadTypes);
                // A stored 4-port count is pulled back to 2 when the test set is now off; this
                // changes the field itself as well as the written value.
                if (SysConfig != null && availablePorts == 4 && !SysConfig.IsExternalPortsTestSetOn)
                {
                    availablePorts = 2;
                }
                info.AddValue("NPorts", availablePorts);
                info.AddValue("AutocalThrus", autocalAdditionalThrus);
                info.AddValue("RcvrConfig", rcvrConfig);
                // Written through the property, which reports false on an NiVNA2003 whatever the
                // field holds.
                info.AddValue("HighSensitivity", HighSensitivity);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// takes over the runtime objects that are not serialized from another instance
        /// </summary>
        /// <param name="clone">instance holding the runtime objects</param>
        public void AssignSerializationObject(IICommonRFCalParamAccess clone)
        {
            // Copies the references that GetObjectData does not write, so a deserialized instance
            // can reach its action class, channel, calibrator, base cal and cal factory again.
            this.ActionClass = clone.ActionClass;
            CalFactory = clone.CalFactory;
            BaseCal = clone.BaseCal;
            CalActions = clone.CalActions;
            ChannelComponents = clone.ChannelComponents;
            Parent = clone.Parent;
        }

        /// <summary>
        /// releases the objects held by this instance
        /// </summary>
        internal void CleanUpObjects()
        {
            // All steps share one try block: if a Clear call meets a null collection, the
            // remaining steps are skipped and the exception is only logged.
            try
            {
                msSetup = null;
                bbSetup = null;
                segSetup = null;
                waveGuideParams = null;
                powerSweepSetup = null;
                transmissionPorts.Clear();
                transmissionPorts = null;
                // Goes through the DisplaySetup getter, which recreates the setup when the field
                // is already null.
                DisplaySetup.Traces.Clear();
                calLists.Clear();
                calLists = null;
                displaySetup = null;
                // Only cleared, not set to null; the AutocalAdditionalThrus getter recreates the
                // dictionary anyway if it is null.
                AutocalAdditionalThrus.Clear();
                twoPortSubSets = null;
                tfrSubSets = null;
                loadTypes = null;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in CleanUpObjects() of CommonRFCalParamAccess.", ex);
            }
        }

        #endregion

        #region IntMTPP.Calibration.ICommonRFCalParams Members

        /// <summary>
        /// True while a swept-power cal is running on the temporary linear frequency sweep set up
        /// by SaveDisplaySetup.
        /// </summary>
        public bool InPowerSweepSweptFreq
        {
            get { return isInPowerSweepSweptFreq; }
        }

        /// <summary>
        /// indicates whether the cal session is two measurements mode or not
        /// </summary>
        public bool InTwoMeasurementsMode
        {
            // Plain flag with no side effects; nothing in this class reads it besides this
            // property.
            get { return inTwoMeasurementMode; }
            set { inTwoMeasurementMode = value; }
        }

        #endregion

        #region IIICommonRFCalParamAccess Members

        /// <summary>
        /// update cal actions bitfield
        /// </summary>
        /// <param name="flags">cal ation flags to turn on</param>
	    public void SetCalActions(CalActionBitField.ActionFlag flags)
	    {
		    //turn on cal actions bit
		    calActions.CalActionNeeded.SetOn(flags);
		    //check for immediate cal Release
		    calActions.CheckNeededAction();
	    }

        #endregion

        #region IIICommonRFCalParamAccess Members

        /// <summary>
        /// gets or sets the rfcalibrator for this param access
        /// </summary>
        public IntMTPP.IRFCalibrator Parent
        {
            // Hybrid cal state and RecoverCoefficientAfterAbort reach the calibrator through this
            // reference; AssignExistingCal deliberately leaves it alone.
            get { return parent; }
            internal set { parent = value; }
        }

        /// <summary>
        /// indicates the hold state before rf cal
        /// </summary>
        public IntMTE.HoldFunctionEnum HoldStateBeforeMeasurement
        {
            // Hold mode that the InRFCalMeasurementState setter restores on leaving a measurement,
            // unless the method is autocal.
            get { return holdState; }
            set { holdState = value; }
        }

        /// <summary>
        /// gets or sets the calibration actions for this param access
        /// </summary>
        public IIRFCalibratorCalAction CalActions
        {
            // Must be set before SetCalActions is called, since that method dereferences it.
            get { return calActions; }
            set { calActions = value; }
        }

        /// <summary>
        /// gets the current cntrl access
        /// </summary>
        public IntMTP.ISystemControl SysCtrl
        {
            // Returns null when the channel components are missing or their lookup throws a
            // NullReferenceException, so callers such as HighSensitivity can branch on null.
            get
            {
                try
                {
                    if (ChannelComponents != null)
                    { return ChannelComponents.SysControl; }
                    else return null;
                }
                catch (System.NullReferenceException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// gets the system configuration access
        /// </summary>
        public IntMTP.ISystemConfiguration SysConfig
        {
            // Chains on SysCtrl, so it is null whenever the system control is unavailable.
            get
            {
                try
                {
                    if (SysCtrl != null) { return SysCtrl.Configuration; }
                    else return null;
                }
                catch (System.NullReferenceException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// setup during cal sweep before cal session starts
        /// </summary>
        public IITraceColDisplaySetup DisplaySetup
        {
            // Lazily recreated after CleanUpObjects nulls the field; the model check needs
            // SysCtrl, and on a model other than the two handled the result stays null.
            get
            {
                if (displaySetup == null)
                {
                    if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2002)
                    {
                        displaySetup = new TraceColDisplaySetup(IntMTE.TraceEnum.Tr4);
                    }
                    else if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2003)
                    {
                        displaySetup = new TraceColDisplaySetup(IntMTE.TraceEnum.Tr12);
                    }
                }
                return displaySetup;
            }
        }

        /// <summary>
        /// gets active channel
        /// </summary>
        private IntMTP.IChannel ThisChannel
        {
            // Indexes the live channel collection with ChanNum, so both the system control and the
            // action class must be set.
            get { return SysCtrl.ChannelCollection[ChanNum]; }
        }

        /// <summary>
        /// gets the transmission reflection application associated with cal
        /// </summary>
        private IntMTP.ITransmissionReflection ThisApp
        {
            // Transmission/reflection application of the active channel; the display save and
            // restore cast it to IApplication to reach the layout and traces.
            get { return ThisChannel.TransmisionReflection; }
        }

        /// <summary>
        /// stores status before the cal sequence start
        /// </summary>
        public bool SetupAlreadySave
        {
            // Set true only at the end of a successful SaveDisplaySetup and back to false by
            // RecoverDisplaySetup; it gates every restore step.
            get { return setupAlreadySave; }
            set { setupAlreadySave = value; }
        }

        /// <summary>
        /// Reads the channel's live sweep type rather than the saved CalSweepType, so the answer
        /// follows whatever the channel is doing now.
        /// </summary>
        public bool IsInSegSweep()
        {
            bool isIn = false;

            if (SysCtrl.ChannelCollection[ChanNum].CurrentApplication.SweepType == IntMTE.SweepTypeEnum.SegFrequency ||
                SysCtrl.ChannelCollection[ChanNum].CurrentApplication.SweepType == IntMTE.SweepTypeEnum.SegIndex)
            {
                isIn = true;
            }

            return isIn;
        }

        /// <summary>
        /// Anything other than SegFrequency reports IndexBased, including sweeps that are not
        /// segmented at all, so callers check IsInSegSweep first.
        /// </summary>
        public IntMTE.SegSweepType SegSweepType
        {
            get
            {
                IntMTE.SegSweepType seg = IntMTE.SegSweepType.IndexBased;

                if (SysCtrl.ChannelCollection[ChanNum].CurrentApplication.SweepType == IntMTE.SweepTypeEnum.SegFrequency)
                {
                    seg = IntMTE.SegSweepType.FreqBased;
                }

                return seg;
            }
        }

        /// <summary>
        /// Restores isolationMeasured from the copy SaveDisplaySetup put into DisplaySetup; without
        /// a saved setup nothing changes.
        /// </summary>
        public void SetIsolMeasuredOnAbort()
        {
            if (SetupAlreadySave)
            {
                IsolationMeasured = DisplaySetup.IsolationMeasured;
            }
        }

        /// <summary>
        /// restore saved screen setup incase sequence cancels mid way
        /// </summary>
        public void RecoverDisplaySetup(bool inAbort)
        {
            // Undoes SaveDisplaySetup: trace layout, per-trace responses and markers, segment
            // range and on/off states, swept-power mode and source powers, and on abort the point
            // counts; failures are logged, not thrown.
            try
            {
                // With nothing saved, the restore steps are skipped but the flag is still cleared
                // and the coefficient copy dropped below.
                if (SetupAlreadySave)
                {
                    ((IntMTP.IApplication)ThisApp).SubChannelLayout = DisplaySetup.TraceLayout;
                    ((IntMTP.IApplication)ThisApp).TraceCollection.NumberOfDisplayTrace = DisplaySetup.NumberOfTrace;

                    IntMTP.ITraceCollection tc = ((IntMTP.IApplication)ThisApp).TraceCollection;
                    IList<IITraceDisplaySetup> traces = DisplaySetup.Traces;

                    // Index of the last trace to restore: 11 (twelve traces) on an NiVNA2003 and 3
                    // (four traces) on an NiVNA2002, matching the Tr12 and Tr4 display setups
                    // created for those models.
                    int lastTrace = 11;
                    if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2003)
                    {
                        lastTrace = 11;
                    }
                    else if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2002)
                    {
                        lastTrace = 3;
                    }

                    // When several saved traces are marked active, the last one in index order
                    // ends up as the active trace.
                    for (int i = 0; i <= lastTrace; ++i)
                    {
                        if (traces[i].IsActive)
                        {
                            tc.ActiveTraceNum = (IntMTE.TraceEnum)i;
                        }

                        // The response is set by name first; a user-defined complex response also
                        // needs its numerator, denominator and driving port copied back.
                        tc[i].SetResponse(traces[i].Response.ParamName);
                        if (traces[i].Response.ParamName == IntMTE.ResponseEnum.UserDefinedComplex)
                        {
                            ((IntMTP.IResponseSetting)tc[i].Response).Numerator = traces[i].Response.Numerator;
                            ((IntMTP.IResponseSetting)tc[i].Response).Denominator = traces[i].Response.Denominator;
                            ((IntMTP.IResponseSetting)tc[i].Response).DrivingPort = traces[i].Response.DrivingPort;
                        }
                        // Markers are indexed 0 through 12, thirteen in all, and only positions of
                        // markers that were on are written back.
                        if (traces[i].DisplayMarkers.IsAnyMarkerOn)
                        {
                            for (int j = 0; j <= 12; ++j)
                            {
                                if (traces[i].DisplayMarkers.Markers[j].IsOn)
                                {
                                    tc[i].MarkerCollection[(IntMTE.MarkerEnum)j].MarkerPosition = traces[i].DisplayMarkers.Markers[j].MarkerPosition;
                                }
                            }

                            // M1 is the fallback when no saved marker was active; with several
                            // active, the last one found wins, and its position is then written
                            // once more.
                            IntMTE.MarkerEnum actMrk = IntMTE.MarkerEnum.M1;
                            for (int j = 0; j <= 12; ++j)
                            {
                                if (traces[i].DisplayMarkers.Markers[j].IsActive)
                                {
                                    actMrk = traces[i].DisplayMarkers.Markers[j].MarkerNum;
                                }
                            }
                            tc[i].MarkerCollection[actMrk].MarkerPosition = traces[i].DisplayMarkers.Markers[(int)actMrk].MarkerPosition;
                        }
                    }

                    //revert to segmented sweep is that's the previous setting
                    if (IsInSegSweep()) {
                        // Restores the segment on/off states and range from the segSetup captured
                        // when SaveDisplaySetup turned all segments on.
                        RecoverSegmentedSweep(SegSweepType, segSetup);
                    }

                    // Undoes the swept-power workaround: the channel goes back to SweptPower, the
                    // source powers saved for PORT_1 up to but not including PORT_3 are restored,
                    // and coupling is turned back on if it was on before.
                    if (isInPowerSweepSweptFreq)
                    {
                        ChannelComponents.ApplicationConfiguration.ActiveSweepType = IntMTE.SweepTypeEnum.SweptPower;
                        for (IntMTE.PortNumberEnum port = IntMTE.PortNumberEnum.PORT_1; port < IntMTE.PortNumberEnum.PORT_3; port++)
                        {
                            ChannelComponents.LinearFrequencySweep.PortPowerCollection[port].SourcePower = savedSourcePower[(int)port];
                        }
                        if (savedIsCouple)
                        {
                            ChannelComponents.LinearFrequencySweep.PortPowerCollection.CouplePwrItems = true;
                        }
                        isInPowerSweepSweptFreq = false;
                    }

                    // Only an abort restores the point counts; for SweptPower both the power-sweep
                    // count and the frequency count saved before the cal are written back.
                    if (inAbort)
                    {
                        switch (ChannelComponents.ApplicationConfiguration.ActiveSweepType)
                        {
                            case IntMTE.SweepTypeEnum.LinearFrequency:
                            case IntMTE.SweepTypeEnum.LinearLogFrequency:
                            case IntMTE.SweepTypeEnum.SegFrequency:
                            case IntMTE.SweepTypeEnum.SegIndex:
                                ChannelComponents.FrequencySweep.NumPoints = savedNumPoints;
                                break;
                            case IntMTE.SweepTypeEnum.LinearPower:
                                ChannelComponents.LinearPowerSweep.NumPoints = savedNumPoints;
                                break;
                            case IntMTE.SweepTypeEnum.SweptPower:
                                ChannelComponents.LinearPowerSweep.NumPoints = savedNumPoints;
                                ChannelComponents.FrequencySweep.NumPoints = savedDisplayNumPoints;
                                break;
                        }
                    }
                }
                // Runs whether or not a setup was saved, and because the coefficient copy is
                // dropped here, RecoverCoefficientAfterAbort has to run before this method to have
                // anything to restore.
                SetupAlreadySave = false;
                ClearTempCoeff();
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in RecoverDisplaySetup", ex);
            }
        }

        /// <summary>
        /// Writes only values that differ from the saved setup, then commits once; the loop assumes
        /// the saved segment list has at least as many entries as the live sweep has segments.
        /// </summary>
        public void RecoverSegmentedSweep(IntMTE.SegSweepType type, IISegSweepSetup segSetup)
        {
            if (type == IntMTE.SegSweepType.IndexBased)
            {
            	IntMTSw.IIndexBasedSegmentedSweep setSweep = ChannelComponents.LinearSegmentedSweep.IndexBased;

                for (int i = 0; i < ((IntMTSw.ISegmentedSweep)setSweep).NumSegments; ++i)
                {
                    if (segSetup.Segments[i].IsOn != ((IntMTSw.ISegmentedSweep)setSweep).Segments[i].IsOn)
                    {
                        ((IntMTSw.ISegmentedSweep)setSweep).Segments[i].IsOn = segSetup.Segments[i].IsOn;
                    }
                }

                if (setSweep.StopIndex != segSetup.StopIndex)
                {
                    setSweep.StopIndex = segSetup.StopIndex;
                }

                if (setSweep.StartIndex != segSetup.StartIndex)
                {
                    setSweep.StartIndex = segSetup.StartIndex;
                }
            }
            else
            {
				IntMTSw.IFreqBasedSegmentedSweep setSweep = ChannelComponents.LinearSegmentedSweep.FreqBased;
				
                for (int i = 0; i < ((IntMTSw.ISegmentedSweep)setSweep).NumSegments; ++i)
                {
                    if (segSetup.Segments[i].IsOn != ((IntMTSw.ISegmentedSweep)setSweep).Segments[i].IsOn)
                    {
                        ((IntMTSw.ISegmentedSweep)setSweep).Segments[i].IsOn = segSetup.Segments[i].IsOn;
                    }
                }

                if (setSweep.StopFreq != segSetup.StopFreq)
                {
                    setSweep.StopFreq = segSetup.StopFreq;
                }

                if (setSweep.StartFreq != segSetup.StartFreq)
                {
                    setSweep.StartFreq = segSetup.StartFreq;
                }
            }
            // One commit pushes all the segment, start and stop changes to the channel at the same
            // time.
            ChannelComponents.ForceCommit();
        }

        /// <summary>
        /// save original setup of the screen to recover mid way of cal sequence
        /// </summary>
        public void SaveDisplaySetup()
        {
            // Snapshot taken before a cal sequence so RecoverDisplaySetup can undo it; besides
            // saving, it also reshapes the channel for the cal: all segments on at full range,
            // swept power replaced by a linear frequency sweep, and the trigger checked for
            // internal mode.
            try
            {
                // Saves the point count of whichever sweep is active; SweptPower needs both the
                // power-sweep count and the frequency count.
                switch (ChannelComponents.ApplicationConfiguration.ActiveSweepType)
                {
                    case IntMTE.SweepTypeEnum.LinearFrequency:
                    case IntMTE.SweepTypeEnum.LinearLogFrequency:
                        savedNumPoints = ChannelComponents.FrequencySweep.NumPoints;
                        break;
                    case IntMTE.SweepTypeEnum.LinearPower:
                        savedNumPoints = ChannelComponents.LinearPowerSweep.NumPoints;
                        break;
                    case IntMTE.SweepTypeEnum.SweptPower:
                        savedNumPoints = ChannelComponents.LinearPowerSweep.NumPoints;
                        savedDisplayNumPoints = ChannelComponents.FrequencySweep.NumPoints;
                        break;
                    case IntMTE.SweepTypeEnum.SegFrequency:
                    case IntMTE.SweepTypeEnum.SegIndex:
                        savedNumPoints = ChannelComponents.FrequencySweep.NumPoints;
                        break;
                }

                // Kept in DisplaySetup so SetIsolMeasuredOnAbort can put the pre-cal value back.
                DisplaySetup.IsolationMeasured = isolationMeasured;

                DisplaySetup.TraceLayout = ((IntMTP.IApplication)ThisApp).SubChannelLayout;
                DisplaySetup.NumberOfTrace = ((IntMTP.IApplication)ThisApp).TraceCollection.NumberOfDisplayTrace;

                IntMTP.ITraceCollection tc = ((IntMTP.IApplication)ThisApp).TraceCollection;
                IList<IITraceDisplaySetup> traces = DisplaySetup.Traces;

                int lastTrace = 11;
                if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2003)
                {
                    lastTrace = 11;
                }
                else if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2002)
                {
                    lastTrace = 3;
                }

                // Copies the active and display state, response and, when any marker is on, all
                // thirteen markers of each trace up to lastTrace.
                for (int i = 0; i <= lastTrace; ++i)
                {
                    traces[i].IsActive = tc[i].IsActive;
                    traces[i].IsDisplay = tc[i].IsDisplay;
                    ((ResponseSetting)traces[i].Response).ParamName = ((IntMTP.IResponseSetting)tc[i].Response).ParamName;
                    traces[i].Response.Denominator = ((IntMTP.IResponseSetting)tc[i].Response).Denominator;
                    traces[i].Response.DrivingPort = ((IntMTP.IResponseSetting)tc[i].Response).DrivingPort;
                    traces[i].Response.Numerator = ((IntMTP.IResponseSetting)tc[i].Response).Numerator;
                    traces[i].DisplayMarkers.IsAnyMarkerOn = tc[i].MarkerCollection.IsAnyMarkerOn;
                    if (tc[i].MarkerCollection.IsAnyMarkerOn)
                    {
                        for (int j = 0; j <= 12; ++j)
                        {
                            traces[i].DisplayMarkers.Markers[j].IsActive = tc[i].MarkerCollection[(IntMTE.MarkerEnum)j].IsActive;
                            traces[i].DisplayMarkers.Markers[j].IsOn = tc[i].MarkerCollection[(IntMTE.MarkerEnum)j].IsOn;
                            traces[i].DisplayMarkers.Markers[j].MarkerPosition = tc[i].MarkerCollection[(IntMTE.MarkerEnum)j].MarkerPosition;
                        }
                    }
                }

                // The existing coefficients are copied only when a calibration already exists;
                // RecoverCoefficientAfterAbort copies them back and ClearTempCoeff drops the copy.
                if (Parent.CalExist)
                {
                    tempCoeff = new RFCalCoefficientCollection(ChanNum);

                    RFCalCoefficientCollection.CopyRFCalCollection(tempCoeff, ChannelComponents.TrCalibrator.CoefficientsCollection);
                }

                // The current segment range and on/off states go into segSetup first; afterwards
                // every defined segment is turned on and the range set to its maximum, so the cal
                // sweep spans all segments.
                if (IsInSegSweep())
                {
                    if (SegSweepType == IntMTE.SegSweepType.IndexBased)
                    {
                        segSetup = new SegSweepSetup(ChannelComponents.LinearSegmentedSweep.IndexBased.StartIndex, ChannelComponents.LinearSegmentedSweep.IndexBased.StopIndex, ((IntMTSw.ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.IndexBased).Segments, ChannelComponents);
                        ((IntMTSw.ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.IndexBased).TurnOnAllDefineSegments();
                        ((IntMTSw.ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.IndexBased).SetRangeToMax();
                    }
                    else
                    {
                        segSetup = new SegSweepSetup(ChannelComponents.LinearSegmentedSweep.FreqBased.StartFreq, ChannelComponents.LinearSegmentedSweep.FreqBased.StopFreq, ((IntMTSw.ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.FreqBased).Segments, ChannelComponents);
                        ((IntMTSw.ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.FreqBased).TurnOnAllDefineSegments();
                        ((IntMTSw.ISegmentedSweep)ChannelComponents.LinearSegmentedSweep.FreqBased).SetRangeToMax();
                    }
                    ChannelComponents.ForceCommit();
                }

                // For a swept-power cal the channel is switched to a linear frequency sweep, power
                // coupling is turned off, and ports from PORT_1 up to but not including PORT_3 get
                // the power sweep's start power, with their previous source powers saved for the
                // restore.
                if (CalSweepType == IntMTE.SweepTypeEnum.SweptPower)
                {
                    ChannelComponents.ApplicationConfiguration.ActiveSweepType = IntMTE.SweepTypeEnum.LinearFrequency;
                    savedIsCouple = ChannelComponents.LinearFrequencySweep.PortPowerCollection.CouplePwrItems;
                    if (savedIsCouple)
                    {
                        ChannelComponents.LinearFrequencySweep.PortPowerCollection.CouplePwrItems = false;
                    }
                    for (IntMTE.PortNumberEnum port = IntMTE.PortNumberEnum.PORT_1; port < IntMTE.PortNumberEnum.PORT_3; port++)
                    {
                        savedSourcePower[(int)port] = ChannelComponents.LinearFrequencySweep.PortPowerCollection[port].SourcePower;
                        ChannelComponents.LinearFrequencySweep.PortPowerCollection[port].SourcePower = ChannelComponents.LinearPowerSweep.PowerSweepPortPowerCollection[port].StartPower;
                    }
                    isInPowerSweepSweptFreq = true;
                    ChannelComponents.ForceCommit();
                }

                // The trigger check is called on the model-specific trigger type, so each model
                // needs its own cast.
                if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2002)
                {
                    ((Trigger)SysCtrl.Trigger).CheckIfNeedToSetToInternal(true);
                }
                else if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2003)
                {
                    ((TriggerEnhanced)SysCtrl.Trigger).CheckIfNeedToSetToInternal(true);
                }

                // Records which thrus are included in an autocal Tarr cal, so
                // AssignAutocalThrusIfNeedTo can reapply them later.
                SaveAutocalAdditionalThrus();

                // Set last, so a failure anywhere above leaves it false and RecoverDisplaySetup
                // skips the restore.
                SetupAlreadySave = true;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SaveDisplaySetup", ex);
            }
        }

        #endregion

        #region Cal factory/cal interaction

        /// <summary>
        /// clean up current base cal object
        /// </summary>
        private void cleanUpBaseCal()
        {
        }

        /// <summary>
        /// creates the proper base cal for the set parameters
        /// </summary>
        public void InitializeBaseCal()
        {
            // Requires CalFactory, set directly or through AssignSerializationObject; it is called
            // again by CalMethodChangedCheckIfNeedToInitializeCal whenever the method changes
            // during an initiated cal.
            if (baseCal != null)
            {
                cleanUpBaseCal();
            }
            //orders a calibration based on the calibration method / error model
            baseCal = CalFactory.orderCal(calMethod, MainCalType, SysCtrl.NIVNAModel);
            //NOTE: order cal ultimately can be delayed to later or earlier, but
            //this is standard set of calls done for all
            baseCal.ErrorModel = MainCalType;

            //check how the port selection is done
            baseCal.CalPort = PortSelection;

            //sets the reference impedance
            baseCal.RefImpedance = RefImpedance;
        }

        /// <summary>
        /// indicates whether factory rf cal in progress
        /// </summary>
        /// <returns>true or false</returns>
        private bool FactoryRFCalInProgress()
        {
            bool result = false;
            return result;
        }

        private bool ExtTestSetConnected
        {
            get
            {
                return SysConfig.IsExternalPortsTestSetOn;
            }
        }

        /// <summary>
        /// check port availability based on ext test set, jumper cable setup and set main cal type accordingly
        /// </summary>
        /// <param name="type">selected cal type</param>
        /// <param name="isExternalPortsTestSetOn">whether the external test set is on</param>
        public void SetMainCalType(IntMTE.CalType type, bool isExternalPortsTestSetOn)
        {
            // The helper first adapts the type to the test set state; with the test set on, its
            // result is used as it is, and without it the result is refined by model, port
            // selection and the subset types.
            IntMTE.CalType newMain = IntMTE.CalType.RespFull1;

            newMain = HelperFunctions.GetAppropriateCalTypeBaseOnExtTestSet(type, isExternalPortsTestSetOn);
            if (!isExternalPortsTestSetOn)
            {
                switch (newMain)
                {
                    case IntMTE.CalType.RespAdapter:
                        // On models other than NiVNA2003, RespAdapter is kept as it is; on
                        // NiVNA2003, ports 1-2 turn it into RespPortExtension and a single port 1
                        // or 2 keeps RespAdapter.
                        if (SysCtrl.NIVNAModel != IntMTE.NIVNAModel.NiVNA2003) { break; }
                        if (PortSelection == IntMTE.CalPort.COMP_CAL_PORT_12)
                        {
                            newMain = IntMTE.CalType.RespPortExtension;
                        }
                        else if (PortSelection == IntMTE.CalPort.COMP_CAL_PORT_1 || PortSelection == IntMTE.CalPort.COMP_CAL_PORT_2)
                        {
                            newMain = IntMTE.CalType.RespAdapter;
                        }
                        break;
                    case IntMTE.CalType.RespPortExtension:
                        if (SysCtrl.NIVNAModel != IntMTE.NIVNAModel.NiVNA2003) { break; }
                        newMain = IntMTE.CalType.RespPortExtension;
                        break;
                    case IntMTE.CalType.Trl2:
                    case IntMTE.CalType.Trl3:
                    case IntMTE.CalType.Trl4:
                        // The TRL variant follows the line type of the P12 TFR subset: microstrip
                        // gives Trl4, coax Trl2 and waveguide Trl3; any other line type keeps the
                        // helper's result.
                        switch (tfrSubSets[IntMTE.TransmissionPort.P12].CalType)
                        {
                            case IntMTE.TFRCalType.MicroStrip:
                                newMain = IntMTE.CalType.Trl4;
                                break;
                            case IntMTE.TFRCalType.Coax:
                                newMain = IntMTE.CalType.Trl2;
                                break;
                            case IntMTE.TFRCalType.Waveguide:
                                newMain = IntMTE.CalType.Trl3;
                                break;
                        }
                        break;
                    case IntMTE.CalType.RespFull1:
                    case IntMTE.CalType.RespFull2:
                    case IntMTE.CalType.RespFull3:
                        // The full response variant follows the CalA subset's type, e.g. a
                        // Full2Port subset yields RespFull2.
                        switch (twoPortSubSets[IntMTE.CalNum.CalANum].CalType)
                        {
                            case IntMTE.TwoPortCalType.Full1Port:
                                newMain = IntMTE.CalType.RespFull1;
                                break;
                            case IntMTE.TwoPortCalType.Full2Port:
                                newMain = IntMTE.CalType.RespFull2;
                                break;
                            case IntMTE.TwoPortCalType.Full3Port:
                                newMain = IntMTE.CalType.RespFull3;
                                break;
                        }
                        break;
                    case IntMTE.CalType.RespOpen:
                    case IntMTE.CalType.RespShort:
                        // A ports-1-2 selection turns either response into RespShort; any other
                        // selection gives RespOpen.
                        if (PortSelection == IntMTE.CalPort.COMP_CAL_PORT_12)
                        {
                            newMain = IntMTE.CalType.RespShort;
                        }
                        else
                        {
                            newMain = IntMTE.CalType.RespOpen;
                        }
                        break;
                }
            }
            MainCalType = newMain;
        }

        /// <summary>
        /// set cal method and check for appropriate cal type. Also check cal type to set to the appropriate cal method
        /// </summary>
        public IntMTE.CalMethod CalMethod
        {
            // The getter only substitutes SOLT when an action class exists and the in-progress
            // check passes; otherwise it returns the stored method.
            get
            {
                if (ActionClass != null && FactoryRFCalInProgress())
                {
                    return IntMTE.CalMethod.SOLT;
                }
                else
                {
                    return calMethod;
                }
            }
            // Order of steps: store the method and re-order the base cal if a cal is initiated,
            // reapply saved autocal thrus, coerce the cal type for LRX methods, restrict autocal
            // to its supported types, and finally recompute ports and thrus.
            set
            {
                if (calMethod != value)
                {
                    calMethod = value;
                    CalMethodChangedCheckIfNeedToInitializeCal();
                    AssignAutocalThrusIfNeedTo();
                }
                // Example: switching to TRM while calType is RespAdapter makes
                // CheckAppropriateCalType return RespFull1, and SetMainCalType then derives the
                // main type from it through SysConfig.
                IntMTE.CalType newType = CheckAppropriateCalType(calType, value);
                if (newType != calType)
                {
                    calType = newType;
                    SetMainCalType(newType, SysConfig.IsExternalPortsTestSetOn);
                }
                // An autocal method accepts only the listed types; any other type is replaced
                // through the CalType setter, which runs its own reconciliation and port
                // assignment before the final step here.
                if (isAutocal(calMethod))
                {
                    switch (CalType)
                    {
                        case IntMTE.CalType.RespFull1:
                        case IntMTE.CalType.RespFull2:
                        case IntMTE.CalType.RespFull3:
                        case IntMTE.CalType.RespAdapter:
                        case IntMTE.CalType.Tarr:
                        case IntMTE.CalType.Full2Port:
                        case IntMTE.CalType.AutoalignP4:
                        case IntMTE.CalType.Tarr2Port:
                        case IntMTE.CalType.FourPortResp:
                            break;
                        default:
                            CalType = IntMTE.CalType.RespFull1;
                            break;
                    }
                }
                // Recomputes CalPortsUsed and MinThruNeeded from the final type, which in turn
                // revalidates the port selection and the included thrus.
                AssignCalPortsUsed(calType);
            }
        }

        /// <summary>
        /// set line type. currently not fully implemented
        /// </summary>
        public IntMTE.LineType LineType
        {
            get
            {
                if (FactoryRFCalInProgress())
                {
                    return IntMTE.LineType.LINE;
                }
                else
                {
                    return lineType;
                }
            }
            set { lineType = value; }
        }

        /// <summary>
        /// assign port use per cal type
        /// </summary>
        /// <param name="type">calibration type</param>
        private void AssignCalPortsUsed(IntMTE.CalType type)
        {
            // Maps a cal type to the highest port it needs and the minimum number of thrus, then
            // stores them; setting CalPortsUsed revalidates PortSelection before MinThruNeeded
            // revalidates the thrus.
            IntMTE.PortNumberEnum port = CalPortsUsed;
            int numThru = 0;
            switch (type)
            {
                case IntMTE.CalType.RespAdapter:
                case IntMTE.CalType.RespOpen:
                case IntMTE.CalType.AutoalignP4:
                    port = IntMTE.PortNumberEnum.PORT_1;
                    numThru = 0;
                    break;
                case IntMTE.CalType.RespPortExtension:
                case IntMTE.CalType.RespShort:
                    port = IntMTE.PortNumberEnum.PORT_2;
                    numThru = 0;
                    break;
                case IntMTE.CalType.RespFull1:
                case IntMTE.CalType.RespFull2:
                case IntMTE.CalType.RespFull3:
                case IntMTE.CalType.Full2Port:
                    {
                        port = IntMTE.PortNumberEnum.PORT_2;
                        // LRX methods take their port selection from the calibrator's LRX subsets
                        // and leave the thru count at 0; the other full types need one thru and
                        // refresh the two-port subsets' outer port selection.
                        if (isLRXCal(calMethod))
                        {
                            PortSelection = ChannelComponents.TrCalibrator.LRXParams.LRXSubSetCollections.GetCalPort();
                        }
                        else
                        {
                            numThru = 1;
                            if (TwoPortSubSets != null)
                            {
                                ((TwoPortCalSubsetCollection)TwoPortSubSets).SetOuterPortSelection();
                            }
                        }
                    }
                    break;
                case IntMTE.CalType.Trl2:
                case IntMTE.CalType.Trl3:
                case IntMTE.CalType.Trl4:
                case IntMTE.CalType.FourPortResp:
                    port = IntMTE.PortNumberEnum.PORT_2;
                    numThru = 1;
                    if (TFRCalSubSets != null)
                    {
                        ((TFRCalSubSetCollection)TFRCalSubSets).SetOuterPortSelection();
                    }
                    break;
                case IntMTE.CalType.RespThru:
                case IntMTE.CalType.RespIsolation:
                    if (isLRXCal(calMethod))
                    {
                        PortSelection = ChannelComponents.TrCalibrator.LRXParams.LRXSubSetCollections.GetCalPort();
                        // Example: an LRX RespThru cal with three-port type PRC needs one thru,
                        // any other three-port type needs two, and a non-LRX RespThru needs two.
                        if (ChannelComponents.TrCalibrator.LRXParams.LRXSubSetCollections.ThreePortCalType == IntMTE.LRXThreePortCalType.PRC)
                        {
                            numThru = 1;
                        }
                        else
                        {
                            numThru = 2;
                        }
                    }
                    else { numThru = 2; }
                    port = IntMTE.PortNumberEnum.PORT_3;
                    break;
                case IntMTE.CalType.Tarr:
                    port = IntMTE.PortNumberEnum.PORT_4;
                    // Tarr, which needs PORT_4, needs one thru in hybrid cal, LRX or autocal and
                    // three otherwise; autocal also turns on the CalB subset so both port pairs
                    // are calibrated.
                    if (InHybridCal)
                    {
                        numThru = 1;
                    }
                    else if (isLRXCal(CalMethod))
                    {
                        PortSelection = ChannelComponents.TrCalibrator.LRXParams.LRXSubSetCollections.GetCalPort();
                        numThru = 1;
                    }
                    else if (isAutocal(CalMethod))
                    {
                        numThru = 1;
                        if (!TwoPortSubSets[IntMTE.CalNum.CalBNum].IsUsed)
                        {
                            TwoPortSubSets.SetCalBIsUsed(true);
                        }
                    }
                    else
                    {
                        numThru = 3;
                    }
                    break;
                // Any type not listed uses PORT_1 and leaves the thru count at 0.
                default:
                    port = IntMTE.PortNumberEnum.PORT_1;
                    break;
            }

            CalPortsUsed = port;
            MinThruNeeded = numThru;

        }

        /// <summary>
        /// assign default history port selection
        /// </summary>
        /// <param name="numPorts">number of ports enum</param>
        private void AssignDefaultPortSelection(IntMTE.PortNumberEnum numPorts)
        {
            // Maps the highest port needed to a contiguous selection starting at port 1: PORT_3
            // gives COMP_CAL_PORT_123; other values leave PortSelection unchanged. Going through
            // the PortSelection setter reruns the cal list and thru validation.
            switch (numPorts)
            {
                case IntMTE.PortNumberEnum.PORT_1:
                    PortSelection = IntMTE.CalPort.COMP_CAL_PORT_1;
                    break;
                case IntMTE.PortNumberEnum.PORT_2:
                    PortSelection = IntMTE.CalPort.COMP_CAL_PORT_12;
                    break;
                case IntMTE.PortNumberEnum.PORT_3:
                    PortSelection = IntMTE.CalPort.COMP_CAL_PORT_123;
                    break;
                case IntMTE.PortNumberEnum.PORT_4:
                    PortSelection = IntMTE.CalPort.COMP_CAL_PORT_1234;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// obtain the port selections for origin: port x, xy, xyz, xyza
        /// </summary>
        /// <returns>lists of port selections</returns>
        public List<int> GetPortLists()
        {
            // Always four entries in X, Y, Z, A order; unused positions hold the integer value of
            // PortNumberEnum.Invalid as assigned by AssignCorrespondingXYZAPorts.
            List<int> portLists = new List<int>(4);

            int xPort = (int)PortX;
            int yPort = (int)PortY;
            int zPort = (int)PortZ;
            int aPort = (int)PortA;

            portLists.Add(xPort);
            portLists.Add(yPort);
            portLists.Add(zPort);
            portLists.Add(aPort);

            return portLists;
        }

        /// <summary>
        /// Judged on MainCalType, not CalType, so the answer follows the refined type chosen by
        /// SetMainCalType.
        /// </summary>
        private bool IsTwoPortCalType()
        {
            bool inType = false;
            switch (MainCalType)
            {
                case IntMTE.CalType.RespFull1:
                case IntMTE.CalType.RespFull2:
                case IntMTE.CalType.RespFull3:
                case IntMTE.CalType.Full2Port:
                    inType = true;
                    break;
            }
            return inType;
        }

        /// <summary>
        /// Like IsTwoPortCalType, this is judged on MainCalType.
        /// </summary>
        private bool IsTFRCalType()
        {
            bool inType = false;
            switch (MainCalType)
            {
                case IntMTE.CalType.Trl2:
                case IntMTE.CalType.Trl3:
                case IntMTE.CalType.Trl4:
                case IntMTE.CalType.FourPortResp:
                    inType = true;
                    break;
            }
            return inType;
        }

        /// <summary>
        /// Works on the hybrid cal's thru list. For a two-port selection every other pair is turned
        /// off, and the 1-2 selection also turns P12 on; for a three-port selection only the pairs
        /// touching the missing port are turned off, so the rest keep the user's choice.
        /// </summary>
        private void ValidateAppropriateThruForHybridCal()
        {
            switch (PortSelection)
            {
                case IntMTE.CalPort.COMP_CAL_PORT_12:
                    {
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = true;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P13].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P14].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P23].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P24].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P34].IsIncluded = false;

                    }
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_13:
                    {
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P14].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P23].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P24].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P34].IsIncluded = false;
                    }
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_14:
                    {
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P13].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P23].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P24].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P34].IsIncluded = false;
                    }
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_23:
                    {
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P13].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P14].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P24].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P34].IsIncluded = false;
                    }
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_24:
                    {
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P13].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P14].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P23].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P34].IsIncluded = false;
                    }
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_34:
                    {
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P13].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P14].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P24].IsIncluded = false;
                        HybridCalTransmissionPorts[IntMTE.TransmissionPort.P23].IsIncluded = false;
                    }
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_123:
                    HybridCalTransmissionPorts[IntMTE.TransmissionPort.P14].IsIncluded = false;
                    HybridCalTransmissionPorts[IntMTE.TransmissionPort.P24].IsIncluded = false;
                    HybridCalTransmissionPorts[IntMTE.TransmissionPort.P34].IsIncluded = false;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_124:
                    HybridCalTransmissionPorts[IntMTE.TransmissionPort.P13].IsIncluded = false;
                    HybridCalTransmissionPorts[IntMTE.TransmissionPort.P23].IsIncluded = false;
                    HybridCalTransmissionPorts[IntMTE.TransmissionPort.P34].IsIncluded = false;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_134:
                    HybridCalTransmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = false;
                    HybridCalTransmissionPorts[IntMTE.TransmissionPort.P24].IsIncluded = false;
                    HybridCalTransmissionPorts[IntMTE.TransmissionPort.P23].IsIncluded = false;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_234:
                    HybridCalTransmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = false;
                    HybridCalTransmissionPorts[IntMTE.TransmissionPort.P14].IsIncluded = false;
                    HybridCalTransmissionPorts[IntMTE.TransmissionPort.P13].IsIncluded = false;
                    break;
            }
        }

        /// <summary>
        /// Chooses between the hybrid cal thru list, owned by the calibrator's hybrid cal, and this
        /// instance's own transmission ports.
        /// </summary>
        private void ValidateAppropriateThru()
        {
            if (InHybridCal)
            {
                ValidateAppropriateThruForHybridCal();
            }
            else
            {
                ValidateAppropriateThruForNonHybridCal();
            }

        }

        /// <summary>
        /// Rebuilds the included thrus from the subsets, then prunes pairs that involve ports
        /// outside PortSelection. Example: RespFull2 with CalA on P12 and CalB unused includes only
        /// P12.
        /// </summary>
        private void ValidateAppropriateThruForNonHybridCal()
        {
            if (IsTwoPortCalType())
            {
                foreach (KeyValuePair<IntMTE.TransmissionPort, IntMTPP.Calibration.IThruRecipModel> thru in transmissionPorts)
                {
                    thru.Value.IsIncluded = false;
                }

                IntMTE.TransmissionPort port = TwoPortSubSets[IntMTE.CalNum.CalANum].PortSelection;
                transmissionPorts[port].IsIncluded = true;

                if (TwoPortSubSets[IntMTE.CalNum.CalBNum].IsUsed)
                {
                    port = TwoPortSubSets[IntMTE.CalNum.CalBNum].PortSelection;
                    transmissionPorts[port].IsIncluded = true;
                }
            }
            else if (IsTFRCalType())
            {
                // For TRL and four-port response types, each used TFR subset includes its own port
                // pair.
                foreach (KeyValuePair<IntMTE.TransmissionPort, IntMTPP.Calibration.IThruRecipModel> thru in transmissionPorts)
                {
                    thru.Value.IsIncluded = false;
                }
                foreach (KeyValuePair<IntMTE.TransmissionPort, IntMTPP.Calibration.ITFRCalSubSet> subSet in TFRCalSubSets.Collection)
                {
                    if (subSet.Value.IsUsed)
                    {
                        transmissionPorts[subSet.Key].IsIncluded = true;
                    }
                }
            }
            // This switch runs for every cal type, including types that skipped both rebuilds
            // above.
            switch (PortSelection)
            {
                case IntMTE.CalPort.COMP_CAL_PORT_12:
                    transmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = true;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_123:
                    transmissionPorts[IntMTE.TransmissionPort.P14].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P24].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P34].IsIncluded = false;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_124:
                    transmissionPorts[IntMTE.TransmissionPort.P13].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P23].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P34].IsIncluded = false;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_13:
                    transmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P14].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P23].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P24].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P34].IsIncluded = false;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_134:
                    transmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P24].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P23].IsIncluded = false;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_14:
                    transmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P13].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P23].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P24].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P34].IsIncluded = false;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_234:
                    transmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P14].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P13].IsIncluded = false;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_23:
                    transmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P13].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P14].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P24].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P34].IsIncluded = false;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_24:
                    transmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P13].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P14].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P23].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P34].IsIncluded = false;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_34:
                    transmissionPorts[IntMTE.TransmissionPort.P12].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P13].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P14].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P24].IsIncluded = false;
                    transmissionPorts[IntMTE.TransmissionPort.P23].IsIncluded = false;
                    break;
                // With all four ports and a Tarr cal, autocal and LRX methods need their thrus to
                // join the CalA and CalB pairs, using the two-port subsets for autocal and the
                // calibrator's LRX subsets for LRX.
                case IntMTE.CalPort.COMP_CAL_PORT_1234:
                    if (CalType == IntMTE.CalType.Tarr)
                    {
                        if (isAutocal(CalMethod))
                        {
                            ValidateAppropriateThruForFourPortCal(twoPortSubSets[IntMTE.CalNum.CalANum].PortSelection,
                                                                  twoPortSubSets[IntMTE.CalNum.CalBNum].PortSelection);
                        }
                        else if (isLRXCal(CalMethod))
                        {
                            IntMTPP.Calibration.ILRXSubSetCollection subSets = Calibrator.LRXParams.LRXSubSetCollections;
                            ValidateAppropriateThruForFourPortCal(subSets[IntMTE.CalNum.CalANum].PortSelection,
                                                                  subSets[IntMTE.CalNum.CalBNum].PortSelection);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Combines each end of the CalA pair with each end of the CalB pair into four cross pairs.
        /// If none of them is included, the first, built from the first end of each pair, is turned
        /// on, and the CalA and CalB pairs themselves are then turned off.
        /// </summary>
        private void ValidateAppropriateThruForFourPortCal(IntMTE.TransmissionPort calAP, IntMTE.TransmissionPort calBP)
        {
            IntMTE.TransmissionPort port1;
            IntMTE.TransmissionPort port2;
            IntMTE.TransmissionPort port3;
            IntMTE.TransmissionPort port4;
            IntMTE.PortNumberEnum numA1 = IntMTE.PortNumberEnum.PORT_1, numA2 = IntMTE.PortNumberEnum.PORT_2, numB1 = IntMTE.PortNumberEnum.PORT_3, numB2 = IntMTE.PortNumberEnum.PORT_4;

            port1 = IntMTE.TransmissionPort.P13;
            port2 = IntMTE.TransmissionPort.P14;
            port3 = IntMTE.TransmissionPort.P23;
            port4 = IntMTE.TransmissionPort.P24;

            // The PORT_1 to PORT_4 defaults hold only if the helper leaves the refs untouched;
            // normally it overwrites them with the two ports of each pair.
            HelperFunctions.GetPortEnumPairFromTransmissionPort(ref numA1, ref numA2, calAP);
            HelperFunctions.GetPortEnumPairFromTransmissionPort(ref numB1, ref numB2, calBP);

            port1 = HelperFunctions.ConvertTwoPortToTransmissionPort(numA1, numB1);
            port2 = HelperFunctions.ConvertTwoPortToTransmissionPort(numA1, numB2);
            port3 = HelperFunctions.ConvertTwoPortToTransmissionPort(numA2, numB1);
            port4 = HelperFunctions.ConvertTwoPortToTransmissionPort(numA2, numB2);

            if (transmissionPorts[port1].IsIncluded || transmissionPorts[port2].IsIncluded || transmissionPorts[port3].IsIncluded || transmissionPorts[port4].IsIncluded)
            {
                //do nothing
            }
            else
            {
                transmissionPorts[port1].IsIncluded = true;
            }

            if (transmissionPorts[calAP].IsIncluded)
            {
                transmissionPorts[calAP].IsIncluded = false;
            }

            if (transmissionPorts[calBP].IsIncluded)
            {
                transmissionPorts[calBP].IsIncluded = false;
            }
        }

        /// <summary>
        /// Makes sure the selected thru list has at least MinThruNeeded entries included. A null
        /// list returns at once, e.g. in the normal constructor before any transmission ports
        /// exist.
        /// </summary>
        private void ValidateMinThruSelected()
        {
            int numOfThru = 0;
            IDictionary<IntMTE.TransmissionPort, IntMTPP.Calibration.IThruRecipModel> thruList = transmissionPorts;

            if (InHybridCal)
            {
                thruList = HybridCalTransmissionPorts;
            }

            if (thruList == null) { return; }
            ValidateAppropriateThru();

            foreach (KeyValuePair<IntMTE.TransmissionPort, IntMTPP.Calibration.IThruRecipModel> thru in thruList)
            {
                if (thru.Value.IsIncluded) { numOfThru++; }
            }
            // Example: COMP_CAL_PORT_1234 with MinThruNeeded 3 and one thru included turns on P12,
            // P13 and P14; this tops up to the defaults for the selection rather than counting to
            // the exact minimum.
            if (numOfThru < MinThruNeeded)
            {
                switch (PortSelection)
                {
                    case IntMTE.CalPort.COMP_CAL_PORT_12:
                        thruList[IntMTE.TransmissionPort.P12].IsIncluded = true;
                        break;
                    case IntMTE.CalPort.COMP_CAL_PORT_13:
                        thruList[IntMTE.TransmissionPort.P13].IsIncluded = true;
                        break;
                    case IntMTE.CalPort.COMP_CAL_PORT_14:
                        thruList[IntMTE.TransmissionPort.P14].IsIncluded = true;
                        break;
                    case IntMTE.CalPort.COMP_CAL_PORT_23:
                        thruList[IntMTE.TransmissionPort.P23].IsIncluded = true;
                        break;
                    case IntMTE.CalPort.COMP_CAL_PORT_24:
                        thruList[IntMTE.TransmissionPort.P24].IsIncluded = true;
                        break;
                    case IntMTE.CalPort.COMP_CAL_PORT_34:
                        thruList[IntMTE.TransmissionPort.P34].IsIncluded = true;
                        break;
                    case IntMTE.CalPort.COMP_CAL_PORT_123:
                        thruList[IntMTE.TransmissionPort.P12].IsIncluded = true;
                        thruList[IntMTE.TransmissionPort.P13].IsIncluded = true;
                        break;
                    case IntMTE.CalPort.COMP_CAL_PORT_124:
                        thruList[IntMTE.TransmissionPort.P12].IsIncluded = true;
                        thruList[IntMTE.TransmissionPort.P14].IsIncluded = true;
                        break;
                    case IntMTE.CalPort.COMP_CAL_PORT_134:
                        thruList[IntMTE.TransmissionPort.P13].IsIncluded = true;
                        thruList[IntMTE.TransmissionPort.P14].IsIncluded = true;
                        break;
                    case IntMTE.CalPort.COMP_CAL_PORT_234:
                        thruList[IntMTE.TransmissionPort.P23].IsIncluded = true;
                        thruList[IntMTE.TransmissionPort.P24].IsIncluded = true;
                        break;
                    case IntMTE.CalPort.COMP_CAL_PORT_1234:
                        thruList[IntMTE.TransmissionPort.P12].IsIncluded = true;
                        thruList[IntMTE.TransmissionPort.P13].IsIncluded = true;
                        thruList[IntMTE.TransmissionPort.P14].IsIncluded = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Replaces a port selection that no longer fits CalPortsUsed with the contiguous default
        /// from AssignDefaultPortSelection, which runs the whole PortSelection setter again.
        /// Example: COMP_CAL_PORT_2 with CalPortsUsed PORT_2 becomes COMP_CAL_PORT_12.
        /// </summary>
        private void ValidateCorrectPortSelection()
        {
            switch (PortSelection)
            {
                case IntMTE.CalPort.COMP_CAL_PORT_1:
                    if (IntMTE.PortNumberEnum.PORT_1 >= CalPortsUsed) { break; }
                    else { AssignDefaultPortSelection(CalPortsUsed); }
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_2:
                    if (IntMTE.PortNumberEnum.PORT_1 >= CalPortsUsed) { break; }
                    else { AssignDefaultPortSelection(CalPortsUsed); }
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_3:
                    if (IntMTE.PortNumberEnum.PORT_1 >= CalPortsUsed) { break; }
                    else { AssignDefaultPortSelection(CalPortsUsed); }
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_4:
                    if (IntMTE.PortNumberEnum.PORT_1 >= CalPortsUsed) { break; }
                    else { AssignDefaultPortSelection(CalPortsUsed); }
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_12:
                case IntMTE.CalPort.COMP_CAL_PORT_13:
                case IntMTE.CalPort.COMP_CAL_PORT_14:
                case IntMTE.CalPort.COMP_CAL_PORT_23:
                case IntMTE.CalPort.COMP_CAL_PORT_24:
                case IntMTE.CalPort.COMP_CAL_PORT_34:
                    // Two-port selections are kept on every model except NiVNA2002, which always
                    // falls back to the default for CalPortsUsed.
                    if (SysCtrl.NIVNAModel != IntMTE.NIVNAModel.NiVNA2002) { break; }
                    AssignDefaultPortSelection(CalPortsUsed);
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_123:
                case IntMTE.CalPort.COMP_CAL_PORT_124:
                case IntMTE.CalPort.COMP_CAL_PORT_134:
                case IntMTE.CalPort.COMP_CAL_PORT_234:
                {
                    // Two-port cal types never keep a three-port selection; other types keep it
                    // while CalPortsUsed is at most PORT_3.
                    if (IsTwoPortCalType())
                    {
                        AssignDefaultPortSelection(CalPortsUsed);
                        return;
                    }
                    if (IntMTE.PortNumberEnum.PORT_3 >= CalPortsUsed) { break; }
                    else { AssignDefaultPortSelection(CalPortsUsed); }
                    break;
                }
                case IntMTE.CalPort.COMP_CAL_PORT_1234:
                {
                    // RespThru always falls back to the default selection; other types keep all
                    // four ports unless CalPortsUsed is above PORT_4.
                    if (CalType == IntMTE.CalType.RespThru)
                    {
                        AssignDefaultPortSelection(CalPortsUsed);
                        return;
                    }
                    if (IntMTE.PortNumberEnum.PORT_4 < CalPortsUsed)
                    {
                        AssignDefaultPortSelection(CalPortsUsed);
                    }
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// get and set cal type
        /// </summary>
        public IntMTE.CalType CalType
        {
            get
            {
                return calType;
            }
            // AssignAutocalThrusIfNeedTo runs before the new value is stored, so it judges the old
            // type, and saved autocal thrus are only reapplied when the old type was Tarr.
            set
            {
                if (calType != value)
                {
                    AssignAutocalThrusIfNeedTo();
                }
                calType = value;
                // A full two-port cal corrects both directions of its pairs: the S-parameters
                // computed under the cal follow from this subset type.
                if (calType == IntMTE.CalType.FullTwoPort)
                {
                    foreach (IntMTPP.Calibration.ITwoPortCalSubSet subSet in TwoPortSubSets)
                    {
                        subSet.CalType = IntMTE.TwoPortCalType.Both;
                    }
                }
                // Reconciles the method with the new type: an LRX method paired with a type it
                // does not support falls back to SOLT, e.g. TRM with RespOpen becomes SOLT and the
                // base cal is re-ordered if a cal is initiated.
                IntMTE.CalMethod newMethod = calMethod;
                newMethod = CheckAppropriateCalMethod(calMethod, calType);
                // Needs SysConfig to be reachable, because the test set state picks the main type.
                SetMainCalType(calType, SysConfig.IsExternalPortsTestSetOn);

                if (newMethod != calMethod)
                {
                    calMethod = newMethod;
                    CalMethodChangedCheckIfNeedToInitializeCal();
                }
                // Ports and thrus are recomputed from the new type only outside hybrid cal.
                if (!InHybridCal && !InCalOptions)
                {
                    AssignCalPortsUsed(value);
                }
            }
        }

        /// <summary>
        /// Only a cal that is both in the RF cal state and already initiated gets a new base cal;
        /// otherwise the method change waits for the next initialization.
        /// </summary>
        private void CalMethodChangedCheckIfNeedToInitializeCal()
        {
            if (InRFCalState && CalInitiated)
            {
                InitializeBaseCal();
            }
        }

        /// <summary>
        /// gets or sets the channel components for this param access
        /// </summary>
        public IIApplicationAccessPoint ChannelComponents
        {
            get { return channelComponents; }
            set
            {
                // Plain assignment; AssignSerializationObject and AssignExistingCal use it to
                // attach the channel after construction or deserialization.
                channelComponents = value;
            }
        }

        /// <summary>
        /// includes isolation or not
        /// </summary>
        public bool IncludeIsolation
        {
            get { return includeIsolation; }
            set { includeIsolation = value; }
        }

        /// <summary>
        /// sets or gets cal start frequency
        /// </summary>
        public double StartFrequency
        {
            get { return start; }
            set { start = value; }
        }

        /// <summary>
        /// sets or gets cal end frequency
        /// </summary>
        public double StopFrequency
        {
            get { return stop; }
            set { stop = value; }
        }

        /// <summary>
        /// sets and gets cal points
        /// </summary>
        public int CalPoints
        {
            get { return calPoints; }
            set { calPoints = value; }
        }
        /// <summary>
        /// use the number of cal points and restore it when the cal finish or abort
        /// </summary>
        public int TempCalPoints
        {
            get { return tempCalPoints; }
            set { tempCalPoints = value; }
        }

        /// <summary>
        /// Casts the channel's calibrator to the concrete RFCalibrator to reach LRX parameters,
        /// autocal parameters and SetActionNeeded; it is null when no channel components are
        /// attached.
        /// </summary>
        private RFCalibrator Calibrator
        {
            get
            {
                if (ChannelComponents != null)
                {
                    return (RFCalibrator)ChannelComponents.TrCalibrator;
                }
                return null;
            }
        }

        /// <summary>
        /// port selection for the cal
        /// </summary>
        public IntMTE.CalPort PortSelection 
        {
            get { return portSelection; }
			set 
             {
                // The X/Y/Z/A mapping runs first and throws for an unsupported selection, so the
                // field is left unchanged on failure.
                AssignCorrespondingXYZAPorts(value);
                portSelection = value;
                // Cal list and thru validation both read the new portSelection, so they must
                // follow the assignment above.
                GenerateCalLists();
                ValidateMinThruSelected();
                if (portSelection == IntMTE.CalPort.COMP_CAL_PORT_1 
                    || portSelection == IntMTE.CalPort.COMP_CAL_PORT_2
                    || portSelection == IntMTE.CalPort.COMP_CAL_PORT_3
                    || portSelection == IntMTE.CalPort.COMP_CAL_PORT_4)
                {
                    // A single-port selection always forces RespAdapter as the main type, which
                    // the check just below then refines through SetMainCalType.
                    MainCalType = IntMTE.CalType.RespAdapter;
                }
                if (Calibrator != null)
                {
                    Calibrator.SetActionNeeded(4);
                }
                // For RespAdapter, SetMainCalType may, on an NiVNA2003 with ports 1-2 selected,
                // change it to RespPortExtension.
                if (MainCalType == IntMTE.CalType.RespAdapter) {
                    SetMainCalType(CalType, SysConfig.IsExternalPortsTestSetOn);
                }

                //BaseCal may be null if this is the first time we've been here
                if (baseCal != null)
                    baseCal.CalPort = portSelection;
                   
            }	//set
        }

        /// <summary>
        /// Forwards the action code to the calibrator; a missing calibrator is skipped and any
        /// exception is only logged.
        /// </summary>
        public void SetActionNeeded(ushort action)
        {
            try
            {
                if (Calibrator != null)
                {
                    Calibrator.SetActionNeeded(action);
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetActionNeeded of CommonRFParam.", ex);
            }
        }

        /// <summary>
        /// gets and sets base cal for cal action
        /// </summary>
        public BaseCal BaseCal
        {
            get { return baseCal; }
            set { baseCal = value; }
        }

        /// <summary>
        /// gets and sets cal factory for this cal action
        /// </summary>
        public CalFactory CalFactory
        {
            get { return calFactory; }
            set { calFactory = value; }
        }

        /// <summary>
        /// current cal measurement type
        /// </summary>
        public IntMTE.CalMeasurementType CurrentMeasurement
        {
            get { return currentMeasurement; }
            set 
            {
                // Returning to None resets SweepCount, so the next measurement counts its sweeps
                // from zero.
                currentMeasurement = value;
                if (value == IntMTE.CalMeasurementType.None)
                {
                    SweepCount = 0;
                }
            }
        }

        /// <summary>
        /// sets and gets action class
        /// </summary>
        public IIActionClass ActionClass
        {
            get { return actionClass; }
            set { actionClass = value; }
        }

        /// <summary>
        /// set parameters for the second measurement or done second measurement
        /// </summary>
        /// <param name="val">value indicating second measurement</param>
        public void SetStageForSecondMeasurement(bool val)
        {
            // Writes the field directly, bypassing the property's front panel, listening, hold
            // restore and event side effects, and clears DoneDataCollection so the second
            // measurement collects anew.
            inRFCalMeasurementState = val;
            DoneDataCollection = false;
        }
        /// <summary>
        /// sets the flag to use NI device control
        /// </summary>
        public void SetLocalNIControlFlag()
        {
            // Copies the system control's NI device control flag into a local field; this needs
            // SysCtrl to be reachable.
            niCtrl = SysCtrl.IsNiDeviceCtrl;
        }

        /// <summary>
        /// indicates whether rf cal measurement is still in progress, that is asking for second measurement
        /// </summary>
        public bool InRFCalMeasurementState
        {
            get { return inRFCalMeasurementState; }
            set
            {
                // Acts only on a change: entering clears DoneDataCollection, starts listening for
                // the sweep restart and locks the front panel; leaving also ends the current
                // measurement and unlocks the panel unless the instrument is in GPIB remote.
                if (value != inRFCalMeasurementState)
                {
                    inRFCalMeasurementState = value;
                    DoneDataCollection = false;
                    if (value)
                    {
                        ListenToStart = true;
                        SysCtrl.DisableFrontPanel(true);
                    }
                    else
                    {
                        CurrentMeasurement = IntMTE.CalMeasurementType.None;
                        if (!SysCtrl.GpibInRemote)
                        {
                            SysCtrl.DisableFrontPanel(false);
                        }

                        IntMTE.HoldFunctionEnum holdType = HoldStateBeforeMeasurement;
                        bool helper = false;
                        // For autocal methods helper becomes true, so the hold state is left
                        // untouched here; for other methods the pre-measurement hold mode is
                        // reapplied only when it differs from the channel's current one, and then
                        // committed.
                        if (isAutocal(CalMethod))
                        {
                            helper = true;
                            holdType = ((RFCalAC)Calibrator.ACParams).HoldStateBeforeCal;
                        }
                        if (!helper && holdType != SysCtrl.HoldSetup[ChanNum].Function)
                        {
                            switch (holdType)
                            {
                                case IntMTE.HoldFunctionEnum.HoldMeasure:
                                    SysCtrl.HoldSetup[ChanNum].HoldChannel();
                                    break;
                                case IntMTE.HoldFunctionEnum.ContContinue:
                                    SysCtrl.HoldSetup[ChanNum].ContinueChannel();
                                    break;
                                case IntMTE.HoldFunctionEnum.HoldSingleSweep:
                                    SysCtrl.HoldSetup[ChanNum].SingleSweepHoldChannel();
                                    break;
                            }
                            ChannelComponents.ForceCommit();
                        }
                    }
                }
                // The event fires after every assignment, even one that did not change the value.
                if (RFCalMeasurementStateEvent != null)
                {
                    RFCalMeasurementStateEvent(this, new IntMTP.OneParamEventArg<bool>(value));
                }
            }
        }

        public IntMTE.ChannelEnum ChanNum
        {
            get
            {
                // Requires ActionClass; a missing action class throws NullReferenceException here
                // and in every member that indexes by channel.
                return this.ActionClass.ChannelNumber;
            }
        }

        /// <summary>
        /// sets or gets whether currently in rf calibration
        /// </summary>
        public bool InRFCalState
        {
            get { return inRFCalState; }
            set
            {
                // Only a real change updates the system control's state bit and raises
                // RFCalStateChangeEvent, so repeated sets with the same value are quiet.
                if (inRFCalState != value)
                {
                    inRFCalState = value;
                    ((SystemControl)SysCtrl).SetRfCalStateBit(ChanNum, value);
                    if (RFCalStateChangeEvent != null)
                    {
                        RFCalStateChangeEvent(this, new IntMTP.OneParamEventArg<bool>(value));
                    }
                }
            }
        }

        /// <summary>
        /// indicates whether cal has been initiated or not
        /// </summary>
        public bool CalInitiated
        {
            get { return calInitiated; }
            set { calInitiated = value; }
        }

        /// <summary>
        /// trace collection of with subchannel taken into account
        /// </summary>
        public IntMTP.ITraceCollection TraceCollection
        {
            // Channel-level trace collection with sub-channels taken into account, unlike the
            // application's own collection used by the display save and restore.
            get { return ChannelComponents.TraceCollection; }// with sub
        }

        /// <summary>
        /// gets current microstrip setup
        /// </summary>
        public IntMTPP.Calibration.IMicroStripKit MicrostripParams
        {
            // Looks the kit up in the system's cal kit access by the current kit id, so it follows
            // any later change of MicrostripKitId.
            get { return SysCtrl.CalKitAccess.MicrostripKits[MicrostripKitId]; }
        }

        /// <summary>
        /// gets or sets the microstrip kit connector id
        /// </summary>
        public IntMTPP.Calibration.CalKitConst.MicrostripKitId MicrostripKitId
        {
            get { return microstripKitId; }
            set { microstripKitId = value; }
        }

        /// <summary>
        /// gets or sets port use after the cal
        /// </summary>
        public IntMTE.PortNumberEnum CalPortsUsed
        {
            get { return calPortsUsed; }
            set
            {
                // Each assignment revalidates PortSelection, which can change the selection and
                // rerun the PortSelection setter's whole cascade.
                calPortsUsed = value;
                ValidateCorrectPortSelection();

            }
        }

        /// <summary>
        /// get and set minimum thru needed for this calibration
        /// </summary>
        public int MinThruNeeded
        {
            get { return minThrusNeeded; }
            set
            {
                // Each assignment rechecks the included thrus and adds defaults when fewer than
                // this minimum are included.
                minThrusNeeded = value;
                ValidateMinThruSelected();
            }
        }

        /// <summary>
        /// gets or sets the calibration load type
        /// </summary>
        public IntMTE.LoadType LoadType
        {
            // The getter creates the load type collection when it is missing; the setter assumes
            // it already exists.
            get
            {
            	if (loadTypes == null)
                {
                    loadTypes = new LoadTypeSubSetCollection(IntMTE.CalNum.Cal3Num, this);
                }
                return loadTypes[IntMTE.CalNum.CalANum].LoadType;
            }
            set
            {
                loadTypes[IntMTE.CalNum.CalANum].LoadType = value;
            }
        }

        private bool InHybridCal
        {
            get
            {
                bool retVal = false;
                // Without a parent, the cal is treated as not hybrid.
                if (parent != null)
                {
                    retVal = ((RFCalibrator)parent).InHybridCal;
                }
                return retVal;
            }
        }
        private bool InCalOptions
        {
            get
            {
                bool retVal = false;
                return retVal;
            }
        }

        /// <summary>
        /// gets hybrid cal transmission port if its in hybrid cal
        /// </summary>
        private IDictionary<IntMTE.TransmissionPort, IntMTPP.Calibration.IThruRecipModel> HybridCalTransmissionPorts
        {
            get
            {
                // Null unless the parent exists and has a hybrid cal, and ValidateMinThruSelected
                // returns early on that null.
                if (parent != null)
                {
                    if (parent.HybridCal != null)
                    {
                        return parent.HybridCal.HybridCalTransmissionPorts;
                    }
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// gets and sets transmission port
        /// </summary>
        public IDictionary<IntMTE.TransmissionPort, IntMTPP.Calibration.IThruRecipModel> TransmissionPorts //dictionary
        {
            // In hybrid cal callers get the hybrid cal's dictionary, not this instance's, so edits
            // made through it land in the hybrid cal.
            get { if (InHybridCal) { return HybridCalTransmissionPorts; } return transmissionPorts; }
            set { transmissionPorts = value; }
        }

        /// <summary>
        /// gets and sets current measured port for cal sequence
        /// </summary>
        public IntMTE.CalPort CurrentMeasuredPort 
        {
            get { return measuredPort; }
            set { measuredPort = value; }
        }

        /// <summary>
        /// gets and sets the reference impedance used
        /// </summary>
        public double RefImpedance {
            get { return refImpedance; }	//get
            set { refImpedance = value; }	//set
        }

        /// <summary>
        /// returns whether to use true thru (if present) in autocal
        /// </summary>
        public bool useTrueThru
        {
            get { return usetruethru; }
            set { usetruethru = value; }
        }

        /// <summary>
        /// gets and sets whether to use autosense for calibration selector
        /// </summary>
        public bool useAutoSense
        {
            get { return useautosense; }	//get
            set
            {
                try
                {
                    // Autosense can never be turned on in a linear power sweep or with the
                    // external ports test set on: the flag is cleared and a VNAArgumentException
                    // is thrown. NiVNA2002 always stores false, and other models store the value
                    // as given.
                    if (value && ChannelComponents.ApplicationConfiguration.ActiveSweepType == IntMTE.SweepTypeEnum.LinearPower)
                    {
                        if (useautosense)
                        {
                            useautosense = false;
                        }
                        throw new ObneTec.VNAException.VNAArgumentException(IntErr.ExceptionEnum.OperationFailure, "Autosense not available in power sweep.", "Not Available");
                    }
                    else if (value && SysConfig.IsExternalPortsTestSetOn)
                    {
                        if (useautosense)
                        {
                            useautosense = false;
                        }
                        throw new ObneTec.VNAException.VNAArgumentException(IntErr.ExceptionEnum.OperationFailure, "Autosense not currently available in this release with multiport test set.", "Not Available");
                    }
                    else if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2002)
                    {
                        useautosense = false;
                    }
                    else
                    {
                        useautosense = value;
                    }
                }
                catch (ObneTec.VNAException.VNAArgumentException ex1)
                {
                    // Argument exceptions reach the caller; any other exception, e.g. from a
                    // missing channel, is only logged.
                    throw ex1;
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting autosense of IICommonRFCalParamAccess.", ex);
                }
            }
        }


        /// <summary>
        /// get and sets orientation of the box for autocal
        /// </summary>
		public bool AdapterToLeft
		{
            get { return adaptertoleft; }	//get
			set {  adaptertoleft = value; }	//set
		}

        /// <summary>
        /// gets and sets whether box is flipped or not for the cal setup
        /// </summary>
		public bool ACBoxBackwards 
		{
            get { return boxbackwards; }	//get
			set { boxbackwards = value; }	//set
		}

        /// <summary>
        /// gets adn sets length for port adapter
        /// </summary>
        public double adapterLength
        {
            get { return adapterlength; }	//get
            set { adapterlength = value; }	//set
        }

        /// <summary>
        /// use corresponding cal type and port to generate key and value for calLists
        /// </summary>
        /// <param name="type"></param>
        /// <param name="port"></param>
        public void GenerateCalLists(IntMTE.CalType type, IntMTE.CalPort port)
        {
            //clears list first and generate new list
            if (calLists == null) { return; }
            // Replaces the whole list with a single entry for the given port and type; nothing
            // happens while the list is null.
            calLists.Clear();

            CalLists.Add(port, type);
        }

        /// <summary>
        /// create calLists based on current port selection and cal type
        /// </summary>
        public void GenerateCalLists()
        {
            // Rebuilds the list from MainCalType, the used ports and the subsets; nothing happens
            // while the list is null, e.g. during construction before CalLists is created.
            if (calLists == null) return;
            calLists.Clear();

            IntMTPP.Calibration.ILRXSubSetCollection subSets;
            IntMTE.CalPort port;
            switch (MainCalType)
            {
                case IntMTE.CalType.Tarr:
                    CalLists.Add(IntMTE.CalPort.COMP_CAL_PORT_1234, IntMTE.CalType.Tarr);
                    break;
                case IntMTE.CalType.RespThru:
                    CalLists.Add(PortSelection, IntMTE.CalType.RespThru);
                    break;
                // Each port flagged as used gets its own one-port RespAdapter entry, e.g. a
                // COMP_CAL_PORT_12 selection yields entries for COMP_CAL_PORT_1 and
                // COMP_CAL_PORT_2.
                case IntMTE.CalType.RespAdapter:
                case IntMTE.CalType.RespPortExtension:
                case IntMTE.CalType.AutoalignP4:
                    if (IsPortUsedInCal[IntMTE.PortNumberEnum.PORT_1]) {
                        CalLists.Add(IntMTE.CalPort.COMP_CAL_PORT_1, IntMTE.CalType.RespAdapter);
                    }
                    if (IsPortUsedInCal[IntMTE.PortNumberEnum.PORT_2])
                    {
                        CalLists.Add(IntMTE.CalPort.COMP_CAL_PORT_2, IntMTE.CalType.RespAdapter);
                    }
                    if (IsPortUsedInCal[IntMTE.PortNumberEnum.PORT_3])
                    {
                        CalLists.Add(IntMTE.CalPort.COMP_CAL_PORT_3, IntMTE.CalType.RespAdapter);
                    }
                    if (IsPortUsedInCal[IntMTE.PortNumberEnum.PORT_4])
                    {
                        CalLists.Add(IntMTE.CalPort.COMP_CAL_PORT_4, IntMTE.CalType.RespAdapter);
                    }
                    break;
                // The open, short and Tarr2Port types all list each used port as RespOpen.
                case IntMTE.CalType.RespOpen:
                case IntMTE.CalType.RespShort:
                case IntMTE.CalType.Tarr2Port:
                    if (IsPortUsedInCal[IntMTE.PortNumberEnum.PORT_1])
                    {
                        CalLists.Add(IntMTE.CalPort.COMP_CAL_PORT_1, IntMTE.CalType.RespOpen);
                    }
                    if (IsPortUsedInCal[IntMTE.PortNumberEnum.PORT_2])
                    {
                        CalLists.Add(IntMTE.CalPort.COMP_CAL_PORT_2, IntMTE.CalType.RespOpen);
                    }
                    if (IsPortUsedInCal[IntMTE.PortNumberEnum.PORT_3])
                    {
                        CalLists.Add(IntMTE.CalPort.COMP_CAL_PORT_3, IntMTE.CalType.RespOpen);
                    }
                    if (IsPortUsedInCal[IntMTE.PortNumberEnum.PORT_4])
                    {
                        CalLists.Add(IntMTE.CalPort.COMP_CAL_PORT_4, IntMTE.CalType.RespOpen);
                    }
                    break;
                case IntMTE.CalType.RespFull1:
                case IntMTE.CalType.RespFull2:
                case IntMTE.CalType.RespFull3:
                case IntMTE.CalType.Full2Port:
                    // Hybrid cal lists the whole port selection once; LRX reads its pairs from the
                    // calibrator's LRX subsets; the other methods use CalA, plus CalB when used,
                    // with each subset's type converted to a cal type.
                    if (InHybridCal)
                    {
                        CalLists.Add(PortSelection, IntMTE.CalType.RespFull1);
                    }
                    else if (isLRXCal(calMethod))
                    {
                        subSets = Calibrator.LRXParams.LRXSubSetCollections;
                        port = HelperFunctions.ConvertTransmissionPortToCalPort(subSets[IntMTE.CalNum.CalANum].PortSelection);
                        CalLists.Add(port, IntMTE.CalType.RespFull1);
                        if (subSets[IntMTE.CalNum.CalBNum].IsUsed)
                        {
                            port = HelperFunctions.ConvertTransmissionPortToCalPort(subSets[IntMTE.CalNum.CalBNum].PortSelection);
                            CalLists.Add(port, IntMTE.CalType.RespFull1);
                        }
                    }
                    else
                    {
                        CalLists.Add(HelperFunctions.ConvertTransmissionPortToCalPort(TwoPortSubSets[IntMTE.CalNum.CalANum].PortSelection),
                                    HelperFunctions.ConvertTwoPortCalTypeToCalType(TwoPortSubSets[IntMTE.CalNum.CalANum].CalType));
                        if (TwoPortSubSets[IntMTE.CalNum.CalBNum].IsUsed)
                        {
                            CalLists.Add(HelperFunctions.ConvertTransmissionPortToCalPort(TwoPortSubSets[IntMTE.CalNum.CalBNum].PortSelection),
                                        HelperFunctions.ConvertTwoPortCalTypeToCalType(TwoPortSubSets[IntMTE.CalNum.CalBNum].CalType));
                        }
                    }
                    break;
                case IntMTE.CalType.Trl2:
                case IntMTE.CalType.Trl3:
                case IntMTE.CalType.Trl4:
                case IntMTE.CalType.FourPortResp:
                    // Each used TFR subset adds its port pair with its line type converted to a
                    // cal type.
                    foreach (KeyValuePair<IntMTE.TransmissionPort, IntMTPP.Calibration.ITFRCalSubSet> subSet in TFRCalSubSets.Collection)
                    {
                        if (subSet.Value.IsUsed)
                        {
                            CalLists.Add(HelperFunctions.ConvertTransmissionPortToCalPort(subSet.Key), 
                                        HelperFunctions.ConvertTFRCalTypeToCalType(subSet.Value.CalType));
                        }
                    }
                    break;
                // These types add no entries, so the list stays empty for them.
                case IntMTE.CalType.Thru:
                case IntMTE.CalType.TarrRespWithIsolation:
                case IntMTE.CalType.RespIsolation:
                case IntMTE.CalType.RespFull4:
                    break;
            }
        }
        /// <summary>
        /// assign corresponding xyza port selecitons based on given port
        /// </summary>
        /// <param name="port">port selection</param>
        private void AssignCorrespondingXYZAPorts(IntMTE.CalPort port)
        {
            ((CalPortUsed)IsPortUsedInCal).SetAllValues(false);

            // All port-used flags are cleared first, then each PortX..PortA setter flags its own
            // port; Invalid positions pass validatePort but are never flagged.
            switch (port)
            {
                case IntMTE.CalPort.COMP_CAL_PORT_1:
                    PortX = IntMTE.PortNumberEnum.PORT_1;
                    PortY = IntMTE.PortNumberEnum.Invalid;
                    PortZ = IntMTE.PortNumberEnum.Invalid;
                    PortA = IntMTE.PortNumberEnum.Invalid;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_2:
                    PortX = IntMTE.PortNumberEnum.PORT_2;
                    PortY = IntMTE.PortNumberEnum.Invalid;
                    PortZ = IntMTE.PortNumberEnum.Invalid;
                    PortA = IntMTE.PortNumberEnum.Invalid;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_3:
                    PortX = IntMTE.PortNumberEnum.PORT_3;
                    PortY = IntMTE.PortNumberEnum.Invalid;
                    PortZ = IntMTE.PortNumberEnum.Invalid;
                    PortA = IntMTE.PortNumberEnum.Invalid;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_4:
                    PortX = IntMTE.PortNumberEnum.PORT_4;
                    PortY = IntMTE.PortNumberEnum.Invalid;
                    PortZ = IntMTE.PortNumberEnum.Invalid;
                    PortA = IntMTE.PortNumberEnum.Invalid;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_12:
                    PortX = IntMTE.PortNumberEnum.PORT_1;
                    PortY = IntMTE.PortNumberEnum.PORT_2;
                    PortZ = IntMTE.PortNumberEnum.Invalid;
                    PortA = IntMTE.PortNumberEnum.Invalid;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_13:
                    PortX = IntMTE.PortNumberEnum.PORT_1;
                    PortY = IntMTE.PortNumberEnum.PORT_3;
                    PortZ = IntMTE.PortNumberEnum.Invalid;
                    PortA = IntMTE.PortNumberEnum.Invalid;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_14:
                    PortX = IntMTE.PortNumberEnum.PORT_1;
                    PortY = IntMTE.PortNumberEnum.PORT_4;
                    PortZ = IntMTE.PortNumberEnum.Invalid;
                    PortA = IntMTE.PortNumberEnum.Invalid;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_23:
                    PortX = IntMTE.PortNumberEnum.PORT_2;
                    PortY = IntMTE.PortNumberEnum.PORT_3;
                    PortZ = IntMTE.PortNumberEnum.Invalid;
                    PortA = IntMTE.PortNumberEnum.Invalid;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_24:
                    PortX = IntMTE.PortNumberEnum.PORT_2;
                    PortY = IntMTE.PortNumberEnum.PORT_4;
                    PortZ = IntMTE.PortNumberEnum.Invalid;
                    PortA = IntMTE.PortNumberEnum.Invalid;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_34:
                    PortX = IntMTE.PortNumberEnum.PORT_3;
                    PortY = IntMTE.PortNumberEnum.PORT_4;
                    PortZ = IntMTE.PortNumberEnum.Invalid;
                    PortA = IntMTE.PortNumberEnum.Invalid;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_123:
                    PortX = IntMTE.PortNumberEnum.PORT_1;
                    PortY = IntMTE.PortNumberEnum.PORT_2;
                    PortZ = IntMTE.PortNumberEnum.PORT_3;
                    PortA = IntMTE.PortNumberEnum.Invalid;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_124:
                    PortX = IntMTE.PortNumberEnum.PORT_1;
                    PortY = IntMTE.PortNumberEnum.PORT_2;
                    PortZ = IntMTE.PortNumberEnum.PORT_4;
                    PortA = IntMTE.PortNumberEnum.Invalid;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_134:
                    PortX = IntMTE.PortNumberEnum.PORT_1;
                    PortY = IntMTE.PortNumberEnum.PORT_3;
                    PortZ = IntMTE.PortNumberEnum.PORT_4;
                    PortA = IntMTE.PortNumberEnum.Invalid;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_234:
					PortX = IntMTE.PortNumberEnum.PORT_2;
					PortY = IntMTE.PortNumberEnum.PORT_3;
					PortZ = IntMTE.PortNumberEnum.PORT_4;
                    PortA = IntMTE.PortNumberEnum.Invalid;
                    break;
                case IntMTE.CalPort.COMP_CAL_PORT_1234:
                    PortX = IntMTE.PortNumberEnum.PORT_1;
                    PortY = IntMTE.PortNumberEnum.PORT_2;
                    PortZ = IntMTE.PortNumberEnum.PORT_3;
                    PortA = IntMTE.PortNumberEnum.PORT_4;
                    break;
                // An unlisted selection throws before the PortSelection setter stores it, but
                // after the port-used flags were cleared.
                default:
                    throw new ObneTec.VNAException.VNAArgumentException(IntErr.ExceptionEnum.OperationFailure, "Selected port not available", "Not Available");
            }
        }

        /// <summary>
        /// check if the selected port is within range of system configuration's port capability
        /// </summary>
        /// <param name="portSel">port to be validated</param>
        /// <returns>validation state</returns>
        private bool validatePort(IntMTE.PortNumberEnum portSel)
        {
            // PORT_E and Invalid always pass; any other port passes only when its integer value is
            // below the system's maximum port count with the external test set.
            bool valid = false;
            if (portSel == IntMTE.PortNumberEnum.PORT_E || portSel == IntMTE.PortNumberEnum.Invalid)
            {
                valid = true;
            }
            else if ((int)(portSel) < SysConfig.MaxPortsAvailableWithExtTestSetIntVal)
            {
                valid = true;
            }
            return valid;
        }

        /// <summary>
        /// port number for port X used in "XYZA port selection" window
        /// </summary>
        public IntMTE.PortNumberEnum PortX
        {
            get { return portX; }
            set
            {
                // An out-of-range port throws and leaves both portX and the used flags as they
                // were; a valid real port is also flagged in IsPortUsedInCal.
                if (validatePort(value))
                {
                    portX = value;
                    if (HelperFunctions.IsPortValid(value))
                    {
                        IsPortUsedInCal[value] = true;
                    }
                }
                else
                {
                    throw new ObneTec.VNAException.VNAArgumentException(IntErr.ExceptionEnum.OperationFailure, "Selected port not available", "Not Available");
                }
            }
        }
        /// <summary>
        /// port number for port Y used in "XYZA port selection" window
        /// </summary>
        public IntMTE.PortNumberEnum PortY
        {
            get { return portY; }
            set
            {
                // Same rule as PortX: out-of-range ports throw, valid real ports are flagged as
                // used.
                if (validatePort(value))
                {
                    portY = value;
                    if (HelperFunctions.IsPortValid(value))
                    {
                        IsPortUsedInCal[value] = true;
                    }
                }
                else
                {
                    throw new ObneTec.VNAException.VNAArgumentException(IntErr.ExceptionEnum.OperationFailure, "Selected port not available", "Not Available");
                }
            }
        }
        /// <summary>
        /// port number for port Z used in "XYZA port selection" window
        /// </summary>
        public IntMTE.PortNumberEnum PortZ
        {
            get { return portZ; }
            set
            {
                // Same rule as PortX: out-of-range ports throw, valid real ports are flagged as
                // used.
                if (validatePort(value))
                {
                    portZ = value;
                    if (HelperFunctions.IsPortValid(value))
                    {
                        IsPortUsedInCal[value] = true;
                    }
                }
                else
                {
                    throw new ObneTec.VNAException.VNAArgumentException(IntErr.ExceptionEnum.OperationFailure, "Selected port not available", "Not Available");
                }
            }
        }
        /// <summary>
        /// port number for port A used in "XYZA port selection" window
        /// </summary>
        public IntMTE.PortNumberEnum PortA
        {
            get { return portA; }
            set { 
                // Same rule as PortX: out-of-range ports throw, valid real ports are flagged as
                // used.
                if (validatePort(value))
                {
                    portA = value;
                    if (HelperFunctions.IsPortValid(value))
                    {
                        IsPortUsedInCal[value] = true;
                    }
                }
                else
                {
                    throw new ObneTec.VNAException.VNAArgumentException(IntErr.ExceptionEnum.OperationFailure, "Selected port not available", "Not Available");
                }
            }
        }

        /// <summary>
        /// converts cal port number typed portselection to port number typed port selection
        /// </summary>
        /// <param name="port">cal port</param>
        /// <returns>port number</returns>
        public IntMTE.PortNumberEnum ConvertToPortNumberEnum(IntMTE.CalPort port)
        {
            // A direct cast that reuses the CalPort's underlying value; no mapping table is
            // involved, unlike ConvertToCalPortEnum.
            return (IntMTE.PortNumberEnum)port;
        }

        /// <summary>
        /// converts port number port selection to cal port number port selection
        /// </summary>
        /// <param name="port">port number</param>
        /// <returns>cal port</returns>
        public IntMTE.CalPort ConvertToCalPortEnum(IntMTE.PortNumberEnum port)
        {
            // The reverse direction goes through the helper's mapping rather than a cast.
            return HelperFunctions.ConvertPortNumToCalPort(port);
        }

        /// <summary>
        /// get sweep count needed including averaging if on
        /// </summary>
        private int SweepCountNeededWithAveraging
        {
            get
            {
                // One sweep unless normal averaging is on, in which case every averaged sweep
                // counts: averaging factor 16 means 16 sweeps before collection is done.
                int sweepCountNeed = 1;

                IntMTP.IAveraging average = ChannelComponents.AveragingControl;
                if (average.AveragingIsOn && average.Type == IntMTE.AveragingTypeEnum.Normal)
                {
                    sweepCountNeed = average.AveragingFactor;
                }
                return sweepCountNeed;
            }
        }

        public int SweepCountNeededForMeasurement
        {
            get { return sweepCountNeeded; }
            set
            {
                // Clears DoneDataCollection on every assignment; the end-of-sweep handler compares
                // against the averaging-derived count, not this value.
                sweepCountNeeded = value;
                DoneDataCollection = false;
            }
        }

        public int SweepCount
        {
            get { return sweepCount; }
            set { sweepCount = value; }
        }

        public bool DoneDataCollection
        {
            // Set by the end-of-sweep handler once enough sweeps have arrived, and cleared when a
            // measurement state or the needed count changes.
            get { return startDataCollection; }
            set { startDataCollection = value; }
        }

        private IntMTP.IPostProcessingParam ProcessingParam
        {
            get { return ChannelComponents.PostProcessingParam; }
        }

        /// <summary>
        /// start listening to the event that trigger sweep for channel
        /// </summary>
        public bool ListenToStart
        {
            get { return listenToStartEvent; }
            set
            {
                // Subscribes only on a false-to-true change, after resetting the channel's sync
                // with the DSP, and unsubscribes only on true-to-false, so repeated sets never
                // double a handler; removing a new delegate works because delegates compare by
                // target and method.
                if (!value)
                {
                    if (listenToStartEvent)
                    {
                        ProcessingParam.SweepRestartEvent -= new EventHandler(ProcessingParam_SweepRestartEvent);
                    }
                }
                else
                {
                    if (!listenToStartEvent)
                    {
                        this.ActionClass.ResetChannelInSyncWithDSP();
                        ProcessingParam.SweepRestartEvent += new EventHandler(ProcessingParam_SweepRestartEvent);
                    }
                }
                listenToStartEvent = value;
            }
        }

        /// <summary>
        /// listens or not to the end of each sweep of the channel
        /// </summary>
        public bool ListenForEnd
        {
            get { return listenToEndSweepEvent; }
            set
            {
                // Same guarded subscribe and unsubscribe pattern as ListenToStart, applied to the
                // channel's end-of-sweep event.
                if (!value)
                {
                    if (listenToEndSweepEvent)
                    {
                        ProcessingParam.ChEndSweepEvent -= new EventHandler(ProcessingParam_ChEndSweepEvent);
                    }
                }
                else
                {
                    if (!listenToEndSweepEvent)
                    {
                        ProcessingParam.ChEndSweepEvent += new EventHandler(ProcessingParam_ChEndSweepEvent);
                    }
                }
                listenToEndSweepEvent = value;
            }
        }

        /// <summary>
        /// Once a sweep restarts, the class stops waiting for restarts and starts counting sweep
        /// ends, so a sweep already running when the measurement began is never counted.
        /// </summary>
        private void ProcessingParam_SweepRestartEvent(object sender, EventArgs e)
        {
            ListenToStart = false;
            ListenForEnd = true;
        }

        private void ProcessingParam_ChEndSweepEvent(object sender, EventArgs e)
        {
            // Example: with normal averaging at factor 4 and SweepCount starting at 0, the fourth
            // end-of-sweep sets DoneDataCollection and stops listening; CurrentMeasurement set to
            // None resets the count.
            sweepCount++;
            if (SweepCount >= SweepCountNeededWithAveraging)
            {
                DoneDataCollection = true;
                ListenForEnd = false;
            }
        }

        public IntMTE.CalMethod PrevNoACCalMethod
        {
            get { return prevMethod; }
            set { prevMethod = value; }
        }

        /// <summary>
        /// (maybe) indicates whether the cal is CW mode or not
        /// </summary>
        public bool CwMode
        {
            get { return cwMode; }	//get
            set { cwMode = value; }	//set
        }

        /// <summary>
        /// (maybe) indicates cw frequency used in cal
        /// </summary>
        public double CwFrequency
        {
            get { return cwFreq; }	//get
            set { cwFreq = value; }	//set
        }

        /// <summary>
        /// indicates status of cal factory prior to starting measurement
        /// </summary>
        public bool CalStatusBeforeCalStart
        {
            get { return calStatusBeforeCal; }
            set { calStatusBeforeCal = value; }
        }

        public bool isLRXCal(IntMTE.CalMethod method)
        {
            // UnknownThru, TRM and TunedSrc are treated as the LRX family; only these three take
            // their ports and thru counts from the calibrator's LRX subsets.
            if (method == IntMTE.CalMethod.UnknownThru || method == IntMTE.CalMethod.TRM || method == IntMTE.CalMethod.TunedSrc)
            {
                return true;
            }
            return false;
        }

        public bool isAutocal(IntMTE.CalMethod method)
        {
            // TrueThru and AC are the autocal methods; the serialization constructor also turns a
            // saved autocal method back into SOLT.
            if (method == IntMTE.CalMethod.TrueThru || method == IntMTE.CalMethod.AC)
            {
                return true;
            }
            return false;
        }

        private bool calTypeAllowInLRX(IntMTE.CalType type)
        {
            bool ret = false;

            // RespFull1, RespThru, Tarr and Full2Port are the only types kept together with an LRX
            // method.
            switch (type)
            {
                case IntMTE.CalType.RespFull1:
                case IntMTE.CalType.RespThru:
                case IntMTE.CalType.Tarr:
                case IntMTE.CalType.Full2Port:
                    ret = true;
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }

        private IntMTE.CalType CheckAppropriateCalType(IntMTE.CalType type, IntMTE.CalMethod method)
        {
            // Used when the method changes: a type an LRX method cannot use becomes RespFull1, and
            // non-LRX methods keep any type.
            IntMTE.CalType newType = type;
            if (!calTypeAllowInLRX(type) && isLRXCal(method))
            {
                newType = IntMTE.CalType.RespFull1;
            }
            return newType;
        }

        private bool IsCalTypeAppropriateForLRX(IntMTE.CalType type)
        {
            bool ret = false;
            // Accepts the same four types as calTypeAllowInLRX; it is used on the opposite path,
            // when the type changes and the method may have to fall back.
            switch (type)
            {
                case IntMTE.CalType.RespFull1:
                case IntMTE.CalType.RespThru:
                case IntMTE.CalType.Tarr:
                case IntMTE.CalType.Full2Port:
                    ret = true;
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }

        private void AssignAutocalThrusIfNeedTo()
        {
            // Only for an autocal Tarr cal with a saved set: saved pairs are included, and every
            // other included pair is turned off through a setter that skips reconfiguring bits.
            if (isAutocal(CalMethod) &&
                CalType == IntMTE.CalType.Tarr &&
                AutocalAdditionalThrus.Count > 0)
            {
                foreach (KeyValuePair<IntMTE.TransmissionPort, IntMTPP.Calibration.IThruRecipModel> thru in TransmissionPorts)
                {
                    if (AutocalAdditionalThrus.ContainsKey(thru.Key))
                    {
                        if (!thru.Value.IsIncluded)
                        {
                            thru.Value.IsIncluded = true;
                        }
                    }
                    else
                    {
                        if (thru.Value.IsIncluded)
                        {
                            ((ThruRecipModel)thru.Value).SetIsIncludeWithOutConfiguringBits(false);
                        }
                    }
                }
            }
        }

        private void SaveAutocalAdditionalThrus()
        {
            // Replaces the saved set with the pairs included now, only for an autocal Tarr cal; it
            // reads TransmissionPorts, so in hybrid cal the hybrid list is saved.
            if (isAutocal(calMethod) &&
                CalType == IntMTE.CalType.Tarr)
            {
                AutocalAdditionalThrus.Clear();
                foreach (KeyValuePair<IntMTE.TransmissionPort, IntMTPP.Calibration.IThruRecipModel> thru in TransmissionPorts)
                {
                    if (thru.Value.IsIncluded)
                    {
                        AutocalAdditionalThrus.Add(thru.Key, true);
                    }
                }
            }
        }

         private IntMTE.CalMethod CheckAppropriateCalMethod(IntMTE.CalMethod method, IntMTE.CalType type)
         {
             // Example: an LRX method such as UnknownThru with type RespOpen falls back to SOLT;
             // non-LRX methods are returned unchanged.
             IntMTE.CalMethod newMethod = method;
             if (isLRXCal(method) && !IsCalTypeAppropriateForLRX(type))
             {
                 newMethod = IntMTE.CalMethod.SOLT;
             }
             return newMethod;
         }

        /// <summary>
        /// assigns one instance of IICommonrfcalparamaccess to another (this)
        /// this is used to save the latest/existing calibration data
        /// </summary>
        /// <param name="param">new/existing cal setup</param>
         public void AssignExistingCal(IICommonRFCalParamAccess param)
        {
            // Copies another instance's settings into this one by writing fields directly, so none
            // of the property cascades run, except through SetMainCalType and HighSensitivity.
            try
            {
                calMethod = param.CalMethod;
                calType = param.CalType;

                // The channel is copied before SetMainCalType because that call and later property
                // reads reach the system control through ChannelComponents.
                ChannelComponents = param.ChannelComponents;

                SetMainCalType(calType, param.SysConfig.IsExternalPortsTestSetOn);
                calPoints = param.CalPoints;
                tempCalPoints = param.CalPoints;
                refImpedance = param.RefImpedance;
                lineType = param.LineType;
                start = param.StartFrequency;
                stop = param.StopFrequency;
                cwFreq = param.CwFrequency;
                cwMode = param.CwMode;
                portSelection = param.PortSelection;
                // A cal that was running on the temporary frequency sweep is recorded as
                // SweptPower, its real sweep type.
                if (param.InPowerSweepSweptFreq)
                {
                    calSweepType = IntMTE.SweepTypeEnum.SweptPower;
                }
                else
                {
                    calSweepType = param.CalSweepType;
                }
                // Segment setups are rebuilt from the other instance's range and segments instead
                // of sharing its object.
                if (CalSweepType == IntMTE.SweepTypeEnum.SegFrequency)
                {
                    segSetup = new SegSweepSetup(param.SegSetup.StartFreq, param.SegSetup.StopFreq, param.SegSetup.Segments, param.ChannelComponents);
                }
                else if (CalSweepType == IntMTE.SweepTypeEnum.SegIndex)
                {
                    segSetup = new SegSweepSetup(param.SegSetup.StartIndex, param.SegSetup.StopIndex, param.SegSetup.Segments, param.ChannelComponents);
                }
                else if (CalSweepType == IntMTE.SweepTypeEnum.POWER_LINEAR)
                {
                    ((RFPowerSweepPortPowerCollection)powerSweepSetup).AssignValues(param.ChannelComponents.LinearPowerSweep, param.ChannelComponents.FrequencyIndexes, param, param.NonSinglePwrPoints);
                }
                ((MsCalSetup)msSetup).AssignValues(param.MultipleSrcSetup.MsApplyInCal, param.MultipleSrcSetup.StartFreq, param.MultipleSrcSetup.StopFreq);

                isolationMeasured = param.IsolationMeasured;
                microstripKitId = param.MicrostripKitId;
                waveGuideParams.CutOffFrequency = param.WaveGuideParams.CutOffFrequency;
                waveGuideParams.Dielectric = param.WaveGuideParams.Dielectric;
                ((BBWaveCalSetup)bbSetup).AssignValues(param.BBWaveSetup.ApplyInCal, param.BBWaveSetup.StartFreq, param.BBWaveSetup.StopFreq, param.BBWaveSetup.BreakPointFreq, param.BBWaveSetup.BandType, param.BBWaveSetup.IsBB);
                //DO NOT assign parent to clone
                for (IntMTE.PortNumberEnum port = IntMTE.PortNumberEnum.PORT_1; port < (IntMTE.PortNumberEnum)param.IsPortUsedInCal.Count; port++)
                {
                    // Copies port-used flags from PORT_1 up to but not including the enum value
                    // that equals the other set's Count.
                    IsPortUsedInCal[port] = param.IsPortUsedInCal[port];
                }
                // The other instance's cal list replaces this one entry by entry; CalLists must
                // not be null here.
                CalLists.Clear();
                foreach (KeyValuePair<IntMTE.CalPort, IntMTE.CalType> pair in param.CalLists)
                {
                    CalLists.Add(pair.Key, pair.Value);
                }
                // Existing two-port, TFR and load type subsets are updated in place from the
                // matching entries, looked up by cal number or port pair.
                foreach (IntMTPP.Calibration.ITwoPortCalSubSet subSet in param.TwoPortSubSets)
                {
                    ((TwoPortCalSubSet)TwoPortSubSets[subSet.CalNum]).InitializeFromClone(subSet);
                }
                foreach (KeyValuePair<IntMTE.TransmissionPort, IntMTPP.Calibration.ITFRCalSubSet> subSet in param.TFRCalSubSets.Collection)
                {
                    ((TFRCalSubSet)tfrSubSets[subSet.Key]).InitializeFromClone(subSet.Value);
                }
                foreach (IntMTPP.Calibration.ILoadTypeSubSet subSet in param.LoadTypeCollection)
                {
                    ((LoadTypeSubSet)loadTypes[subSet.CalNum]).InitializeFromClone(subSet);
                }
                availablePorts = param.AvailablePorts;
                rcvrConfig = param.RcvrConfig;
                HighSensitivity = param.HighSensitivity;
            }
            catch (Exception ex)
            {
                // One try block covers the whole copy, so a failure leaves a mix of copied and old
                // settings and is only logged.
                MtELWrapper.WriteErrorToEventLog("Exception caught in AssignExistingCal of IICommonRFCalParamAccess.", ex);
            }
        }

         public void AssignSegSetup(IntMTE.SweepTypeEnum type, IISegSweepSetup setup)
         {
             // Any type other than SegFrequency is copied as an index-based setup.
             if (type == IntMTE.SweepTypeEnum.SegFrequency)
             {
                 segSetup = new SegSweepSetup(setup.StartFreq, setup.StopFreq, setup.Segments, ChannelComponents);
             }
             else
             {
                 segSetup = new SegSweepSetup(setup.StartIndex, setup.StopIndex, setup.Segments, ChannelComponents);
             }
         }

        /// <summary>
        /// recover temp coeff
        /// </summary>
         public void RecoverCoefficientAfterAbort()
         {
             // Copies the pre-cal coefficients back into the parent's collection and drops the
             // copy, so a second call does nothing; ClearTempCoeff or RecoverDisplaySetup running
             // first also leaves nothing to restore.
             if (tempCoeff != null)
             {
                 RFCalCoefficientCollection.CopyRFCalCollection(Parent.CoefficientsCollection, tempCoeff);
                 tempCoeff = null;
             }
         }

        /// <summary>
        /// gets and sets cal's sweep type while in calibration
        /// </summary>
         public IntMTE.SweepTypeEnum CalSweepType
         {
             get { return calSweepType; }
             set { calSweepType = value; }
         }

        /// <summary>
        /// gets and sets cal's segment setup while in calibration
        /// </summary>
         public IISegSweepSetup SegSetup
         {
             get { return segSetup; }
             set { segSetup = value; }
         }

        /// <summary>
        /// gets and sets multiple source set up status while in calibration
        /// </summary>
         public IntMTP.IMsCalSetup MultipleSrcSetup
         {
             get { return msSetup; }
             set { msSetup = value; }
         }

         public IntMTP.IBBWaveCalSetup BBWaveSetup
         {
             get { return bbSetup; }
             set { bbSetup = value; }
         }

        /// <summary>
        /// gets and sets power sweep setup while in calibration
        /// </summary>
         public IntMTP.IRFPowerSweepPortPowerCollection PowerSweepSetup
         {
                 get { return powerSweepSetup; }
                 set { powerSweepSetup = value; }
         }

         public bool IsolationMeasured
         {
             get { return isolationMeasured; }
             set { isolationMeasured = value; }
         }

         /// <summary>
         /// save waveguide parameters setting
         /// </summary>
        public IntMTPP.Calibration.IWaveguideModel WaveGuideParams
         {
             get { return waveGuideParams; }
             internal set { waveGuideParams = value; }
         }

        /// <summary>
        /// clear the temporary coeff collection
        /// </summary>
         public void ClearTempCoeff()
         {
             // Drops the coefficient copy made by SaveDisplaySetup; afterwards
             // RecoverCoefficientAfterAbort has nothing to restore.
             tempCoeff = null;
         }

         /// <summary>
         /// data member for IPorts used in calibration
         /// </summary>
         public IntMTPP.Calibration.ICalPortUsed IsPortUsedInCal
         {
             get { return isPortUsedInCal; }
             set { isPortUsedInCal = value; }
         }

         /// <summary>
         /// gets maximum number of error terms allowed to use: full 2 port, 12 - full 4 port, 40
         /// </summary>
         public IntMTE.ErrorTerms GetMaxErrorTermsNeeded()
        {
            // Twelve error terms without the external ports test set, forty with it on.
            IntMTE.ErrorTerms errTermAmt = IntMTE.ErrorTerms.E12T;
            if (SysConfig.IsExternalPortsTestSetOn)
            {
                errTermAmt = IntMTE.ErrorTerms.E40T;
            }
            return errTermAmt;
        }

        /// <summary>
        /// gets and sets two port cal subset
        /// </summary>
         public IntMTPP.Calibration.ITwoPortCalSubSetCollection TwoPortSubSets 
         {
             get { return twoPortSubSets; }
             set { twoPortSubSets = value; }
         }
         /// <summary>
         /// gets and sets TFR cal subset
         /// </summary>
         public IntMTPP.Calibration.ITFRCalSubSetCollection TFRCalSubSets 
         {
             get { return tfrSubSets; }
             set { tfrSubSets = value; }
         }

        /// <summary>
        /// gets and sets calibration list for autocal
        /// </summary>
         public IDictionary<IntMTE.CalPort, IntMTE.CalType> CalLists 
         {
             get { return calLists; }
             set { calLists = value; }
         }

         public IntMTE.CalType MainCalType
         {
             get { return mainCalType; }
             set { mainCalType = value; }
         }

         public IntMTPP.Calibration.ILoadTypeSubSetCollection LoadTypeCollection
         {
             get { return loadTypes; }
             internal set { loadTypes = value; }
         }

         public int AvailablePorts
         {
             get
             {
                 // Reading can change the field: a stored 4 becomes 2 once the test set reads as
                 // off, and with no system configuration the stored value is returned unchanged.
                 if (SysConfig != null)
                 {
                     if (availablePorts == 4 && !SysConfig.IsExternalPortsTestSetOn)
                     {
                         availablePorts = 2;
                     }
                 }
                 return availablePorts;
             }
             set { availablePorts = value; }
         }

         public IDictionary<IntMTE.TransmissionPort, bool> AutocalAdditionalThrus
         {
             get
             {
                 // Recreated when missing, e.g. when a saved state lacked the AutocalThrus key.
                 if (autocalAdditionalThrus == null)
                 {
                     autocalAdditionalThrus = new Dictionary<IntMTE.TransmissionPort, bool>();
                 }
                 return autocalAdditionalThrus;
             }
             set { autocalAdditionalThrus = value; }
         }

         public int NonSinglePwrPoints
         {
             // Plain value; AssignExistingCal reads it from the other instance when copying a
             // linear power cal.
             get { return nonSinglePwrPoints; }
             set { nonSinglePwrPoints = value; }
         }

        public IntMTE.AppConfigType RcvrConfig
        {
            // Plain value; the serialization constructor derives it from the multiple-source and
            // broadband setups for older states.
            get { return rcvrConfig; }
            set { rcvrConfig = value; }
        }

        public bool HighSensitivity
        {
            get
            {
                // With a system control, the stored value is returned only on an NiVNA2002;
                // NiVNA2003 and any other model report false.
                if (SysCtrl != null)
                {
                    if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2002)
                    {
                        return highSensitivity;
                    }
                    else if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2003)
                    {
                        return false;
                    }
                }
                else
                {
                    // Without channel components, e.g. during deserialization, the model is read
                    // from the root object factory instead.
                    IObjectFactory objectFactory = RootFactory.Instance.GetFactory(string.Empty);
                    IntMTE.NIVNAModel nivnaModel = (IntMTE.NIVNAModel)objectFactory.GetRENROTIXModel();
                    if (nivnaModel == IntMTE.NIVNAModel.NiVNA2002)
                    {
                        return highSensitivity;
                    }
                    else if (nivnaModel == IntMTE.NIVNAModel.NiVNA2003)
                    {
                        return false;
                    }
                }
                return false;
            }
            set
            {
                // With a system control the value is stored only on an NiVNA2002 and ignored
                // otherwise; through the factory path an NiVNA2003 forces the field to false.
                if (SysCtrl != null)
                {
                    if (SysCtrl.NIVNAModel == IntMTE.NIVNAModel.NiVNA2002)
                    {
                        highSensitivity = value;
                    }
                }
                else
                {
                    IObjectFactory objectFactory = RootFactory.Instance.GetFactory(string.Empty);
                    IntMTE.NIVNAModel nivnaModel = (IntMTE.NIVNAModel)objectFactory.GetRENROTIXModel();
                    if (nivnaModel == IntMTE.NIVNAModel.NiVNA2002)
                    {
                        highSensitivity = value;
                    }
                    else if (nivnaModel == IntMTE.NIVNAModel.NiVNA2003)
                    {
                        highSensitivity = false;
                    }
                }
            }
        }
        
    }
}
