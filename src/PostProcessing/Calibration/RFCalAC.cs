/*
 * Holds the state and settings for an automatic calibration (AutoCal) run: averaging counts,
 * connector ids per port, saved sweep settings, port-selection queues and change events for the
 * GUI. Several properties read and write shared settings in CommonRFStructures and raise their
 * event only when the value really changes. ACSendEvent sends progress and status to subscribers,
 * and an AutoCal failure can revert the parent calibrator's method.
 * PopulateSelectedSinglePortCalPorts turns a CalPort selection into a first port plus a queue of
 * the remaining ports. Each later PopulateSinglePortCalPort call takes the next port from that
 * queue and applies its box orientation from the CalA configuration. Serialization saves only the
 * port connectors and the two connector id arrays on top of the base data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Threading;
using System.Runtime.CompilerServices;
using CenterSpace.NMath.Core;

using ObneTec;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;

using AC_SerialIO;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    internal partial class RFCalAC: RFCalBase, IACCal
    {
        /// <summary>
        /// Signal raised when the calibration percent complete has changed
        /// </summary>
        public event EventHandler<TwoParamEventArgs<ACEnum, int>> PercentCompleteChangeEvent;

        /// <summary>
        /// Starts unsignaled. An auto-reset event lets one waiting thread go for each Set and then
        /// returns to unsignaled. Callers reach it through ACCalCompleteAutoEvent, and internal
        /// code may swap the instance.
        /// </summary>
        AutoResetEvent accalCompleteEvent = new AutoResetEvent(false);

        /// <summary>
        /// Also starts unsignaled and, like accalCompleteEvent, lets one waiter go for each Set.
        /// </summary>
        AutoResetEvent acCharSweepDoneEvent = new AutoResetEvent(false);

        private IACCalPortCollection portConnectors;
        /// <summary>
        /// One entry per port, sized to maxPorts in the public constructor and saved under
        /// "CoaxConnector" during serialization.
        /// </summary>
        private CalKitConst.ACConnectorId[] coaxConnectorId;
        /// <summary>
        /// One entry per port like coaxConnectorId, saved under "MicrostripConnector".
        /// </summary>
        private CalKitConst.ACConnectorId[] microstripConnectorId;
        private CalKitConst.ACWaveGuideKitId waveGuideKitId = CalKitConst.ACWaveGuideKitId.WR62;

        private Characterization characterization;
        /// <summary>
        /// Fixed capacity of 128 entries. CleanUpObjects sets it to null.
        /// </summary>
        private ACDoSteps[] doCalSteps = new ACDoSteps[128];
        /// <summary>
        /// Fixed capacity of 128 entries, the same as doCalSteps. CleanUpObjects also sets it to
        /// null.
        /// </summary>
        private ACCharSteps[] doACSteps = new ACCharSteps[128];
        private int numbercalsteps;
        private int numberACsteps;
        private int currentcalstep;
        private int currentcharstep;

        private CalMethod calmethod = CalMethod.CMethod;
        private int percentComplete;

        private double saveStartFreq = 1e9;    // start frequency of the test A channel
        private double saveStopFreq = 2e9;    // stop frequency of the test A channel
        private double saveMinFreq = 1e9;
        private double saveMaxFreq = 2e9;
        private int saveNumPoints = 201;
        private double saveCWFreq = 1e9;
        private bool saveCWMode = true;
        private int saveCWPoints = 2;
        private IFBWEnum saveIFBW = IFBWEnum.FBW_1Khz;
        private bool saveIsCoupled = true;
        private float[] savedSourcePwr = new float[4];
        private float defaultEffectivePwr = -10f;
        private bool[] isSourcePwrSaved = new bool[4];

        private bool hasAssurance = false;
        private bool acstoredata = true;
        private ACType ACBoxType;

        private bool isSegSrcPwrSaved = false;
        private List<int> savedSegNums;
        private List<int> savedSegPortNums;
        private List<float> savedSegSrcPwrs;

        private bool abortCal;
        private bool abortCharac;

        /// <summary>
        /// Volatile, so another thread reading isACCalBusy sees the latest write without taking a
        /// lock.
        /// </summary>
        private volatile bool accalbusy;

        private List<FloatComplex> sparam;

        private FloatComplex[] sparam111 = new FloatComplex[3];
        private FloatComplex[] sparam122 = new FloatComplex[3];
        private FloatComplex[] sparam211 = new FloatComplex[3];
        private FloatComplex[] sparam222 = new FloatComplex[3];
        private FloatComplex[] sparam311 = new FloatComplex[3];
        private FloatComplex[] sparam322 = new FloatComplex[3];

        private bool doingadapterremoval;
        private bool isadapterremoval;

        /// <summary>
        /// The averaging defaults here are assigned again in the constructor with the same values.
        /// Both places must be changed together to keep them the same.
        /// </summary>
        private int switchavg = 4;
        private int reflectavg = 4;
        private int loadavg = 8;
        private int thruavg = 8;
        private int isoavg = 8;

        public event EventHandler ACBoxBackwardsEvent;
        public event EventHandler useAutoSenseEvent;
        public event EventHandler AdapterToLeftEvent;
        public event EventHandler useTrueThruEvent;
        public event EventHandler isAdapterRemovalEvent;
        public event EventHandler adapterLengthEvent;

        private bool doingcala;
        public bool doingorientation;
        public bool doingacorientation;
        private IRFCalCoefficientCollection calibA;
        private IRFCalCoefficientCollection calibB;
        private IRFCalCoefficientCollection calibC;
        private Exception exx;
        private ACEnum accalstatus;

        private int InStepCount;
        private int InStepTarget = 1;
        private int DefaultStepTarget = 0;

        private int switchtype = -1;
        private ACOrient testorientation;
        private byte badshake = 7;
        private int goodshake;
        private readonly int sleeptime = 350;
        private byte handshake;
        private bool performassurance;
        private bool isGpibControl;
        private bool doingcharacterization;

        /// <summary>
        /// Static, so one value is shared by every instance. The public constructor sets it to
        /// null, which clears it for all existing instances as well.
        /// </summary>
        private static AutoCalSerialPort serial;

        private bool saveACBoxBackwards = false;

        private IISegSweepSetup segSetup;
        private List<double> segSetupDiscreteFreqList;

        private bool calcommitted = false;

        private PortNumberEnum m_ePortA = PortNumberEnum.ePort0; //Default Port A
        private PortNumberEnum m_ePortB = PortNumberEnum.ePort1; //Default Port B
       

        /// <summary>
        /// Keeps ePort5 until PopulateSelectedSinglePortCalPorts assigns a real first port.
        /// ConvertToCalPort maps ePort5 to CalPort.One.
        /// </summary>
        private PortNumberEnum m_eSinglePortCalPort = PortNumberEnum.ePort5;
        /// <summary>
        /// Queue of the ports still to be calibrated after m_eSinglePortCalPort, in ascending
        /// order. PopulateSinglePortCalPort takes one entry from the front on each call.
        /// </summary>
        private List<PortNumberEnum> m_lstSelectedSingleCalPorts = new List<PortNumberEnum>();

        /// <summary>
        /// The FourPort default gives ePort0 as the first port and then queues ePort1, ePort2 and
        /// ePort3.
        /// </summary>
        private CalPort m_singlePortCalSelection = CalPort.FourPort;

        private Dictionary<PortNumberEnum, bool> m_dicSinglePortCalACBoxOrientation = new Dictionary<PortNumberEnum, bool>();

        private bool m_bUseCalB = false;

        /// <summary>
        /// Stays null until it is assigned elsewhere. PopulateSinglePortCalPort dereferences it, so
        /// it must be set before that method runs with ports queued.
        /// </summary>
        private ICalSteps m_ActiveCal = null;
        /// <summary>
        /// Chooses which entry of AutoCalConfigColl GetActiveACParams returns, and so which
        /// settings ACComPortName reads and writes.
        /// </summary>
        private CalXConfig m_eActiveCalConfig = CalXConfig.CalA;

        private CalMode m_eCalMode = ObneTec.MTEnum.CalMode.eACAssistedCalForSpecifiedPortsOnly;
        /// <summary>
        /// Active Transmission Port
        /// </summary>
        private TransmissionPort m_eActiveTransmissionPorts = TransmissionPort.S12S21;

        /// <summary>
        /// When both Port A and Port B are selected for Autocal
        /// </summary>
        private Dictionary<TransmissionPort, bool> m_dicTrueAdditionThruTransmissionPort = new Dictionary<TransmissionPort, bool>();

        #region "Private Members"
        /// <summary>
        /// Holds the state of RF Sweeper before starting Autocal
        /// </summary>
        private HoldFunctionEnum holdStateBeforeCal;

        private CCalStepsData m_CalStepsData = new CCalStepsData();
        private TransmissionPort m_eAddThruPortPair = TransmissionPort.S13S31;
        #endregion

        internal HoldFunctionEnum HoldStateBeforeCal
        {
            get { return holdStateBeforeCal; }
            set { holdStateBeforeCal = value; }
        }

        /// <summary>
        /// maxPorts sizes the connector arrays and the port collection. The measurement-completed
        /// table is sized separately from the configured maximum port count with an external test
        /// set, so the two sizes can differ. Every port starts with a 2.4 mm coax id and a
        /// microstrip id of ACU9G1.
        /// </summary>
        public RFCalAC(int maxPorts, IICommonRFCalParamAccess commonStruct)
            : base(commonStruct)
        {
            hasAssurance = false;
            abortCal = false;
            abortCharac = false;

            CommonRFStructures = commonStruct;
            calmethod = CalMethod.CMethod;

            ResponseCalType = ResponseCalType.SOLT;
            PortConnectors = new ACCalPortCollection(maxPorts, commonStruct);

            // This count comes from the system configuration, not from maxPorts.
            int numports = CommonRFStructures.ChannelComponents.SysControl.Configuration.MaxPortsAvailableWithExtTestSetIntVal;
            CreateMeasurementCompletedTable(numports);

            coaxConnectorId = new CalKitConst.ACConnectorId[maxPorts];
            microstripConnectorId = new CalKitConst.ACConnectorId[maxPorts];
            for (int i = 0; i < maxPorts; i++)
            {
                coaxConnectorId[i] = CalKitConst.ACConnectorId.K2_4mm;
                microstripConnectorId[i] = CalKitConst.ACConnectorId.ACU9G1;
            }
            calibA = null;
            calibB = null;
            calibC = null;
            doingadapterremoval = false;
            isadapterremoval = false;
            doingCalA = false;

            doingorientation = false;
            doingacorientation = false;

            switchavg = 4;        // default switch averaging
            reflectavg = 4;        // default reflect averaging
            loadavg = 8;        // default load averaging;
            thruavg = 8;        // default thru averaging;
            isoavg = 8;        // default isolation averaging;

            isGpibControl = false;
            doingcharacterization = false;

            InStepCount = 0;
            InStepTarget = 1;
            DefaultStepTarget = 0;

            testorientation = ACOrient.CALBOXFORWARD;
            goodshake = 0;
            switchtype = -1;
            badshake = 7;

            performassurance = false;
            // Clears the static serial port for every instance, not only this one.
            serial = null;

            saveACBoxBackwards = false;

            calcommitted = false;
        }

        /// <summary>
        /// Deserialization constructor. It reads the three values in order, and any exception is
        /// swallowed. If "CoaxConnector" is missing, for example, portConnectors is already set but
        /// both connector arrays stay null. All other fields keep their field-initializer values.
        /// </summary>
        protected RFCalAC(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                portConnectors = (IACCalPortCollection)info.GetValue("PortConnectors", typeof(IACCalPortCollection));
                coaxConnectorId = (CalKitConst.ACConnectorId[])info.GetValue("CoaxConnector", typeof(CalKitConst.ACConnectorId[]));
                microstripConnectorId = (CalKitConst.ACConnectorId[])info.GetValue("MicrostripConnector", typeof(CalKitConst.ACConnectorId[]));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Writes the base data first, then three keys whose names must match the ones read in the
        /// deserialization constructor. A failure while adding the local values is swallowed, but
        /// an exception from the base class is rethrown to the caller.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                try
                {
                    info.AddValue("PortConnectors", portConnectors);
                    info.AddValue("CoaxConnector", coaxConnectorId);
                    info.AddValue("MicrostripConnector", microstripConnectorId);
                }
                catch (Exception) { }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Releases references after the base cleanup. After this call, methods such as
        /// PopulateSelectedSinglePortCalPorts would throw because the lists and dictionaries are
        /// null. Any exception is logged to the event log and not rethrown.
        /// </summary>
        internal override void CleanUpObjects()
        {
            try
            {
                base.CleanUpObjects();

                doCalSteps = null;
                doACSteps = null;
                portConnectors = null;
                coaxConnectorId = null;
                microstripConnectorId = null;

                // Each collection is cleared before its reference is dropped, so any other holder
                // of the same instance also sees it empty.
                m_dicSinglePortCalACBoxOrientation.Clear();
                m_dicSinglePortCalACBoxOrientation = null;
                m_dicTrueAdditionThruTransmissionPort.Clear();
                m_dicTrueAdditionThruTransmissionPort = null;
                m_lstSelectedSingleCalPorts.Clear();
                m_lstSelectedSingleCalPorts = null;
                segSetupDiscreteFreqList = null;
                sparam = null;
                sparam111 = null;
                sparam122 = null;
            }
            catch (Exception err)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in CleanUp() of RFCalAC.cs.", err);
            }
        }

        internal bool AbortCalFlag
        {
            get { return abortCal; }
        }

        /// <summary>
        /// Anyone can read the handle, but only code in this assembly can replace it. Waiters
        /// holding the old instance are not signaled by the new one.
        /// </summary>
        public AutoResetEvent ACCalCompleteAutoEvent
        {
            get { return accalCompleteEvent; }
            internal set { accalCompleteEvent = value; }
        }

        public ACEnum ACCalStatus
        {
            get { return accalstatus; }
        }

        /// <summary>
        /// Returns the AutoCalParams interface based on the active Cal ParamType.  If one of the
        /// subcalparams is accessed, this method wont return the correct params
        /// </summary>
        /// <returns></returns>
        private IAutoCalParams GetActiveACParams()
        {
            IAutoCalParams activeACCal = null;
            try
            {
                IAutoCalConfigColl autoCalConfigs = this.ChannelComponents.TrCalibrator.AutoCalConfigColl;
                if (autoCalConfigs != null)
                {
                    activeACCal = autoCalConfigs[m_eActiveCalConfig];
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            return activeACCal;
        }

        /// <summary>
        /// Set/Get COM port for AutoCal box serial communication.
        /// </summary>
        public string ACComPortName
        {
            // Returns null if the lookup fails for any reason, including a null result from
            // GetActiveACParams, because the resulting exception is caught and logged.
            get
            {
                string acPortName = null;
                try
                {
                    acPortName = GetActiveACParams().ACComPortName;
                }
                catch (Exception err)
                {
                    MtELWrapper.WriteErrorToEventLog("Getting the COM port for AutoCal serial communication failed : ", err);
                }
                return acPortName;

            }
            set
            {
                try
                {
                    // A null or empty port name is ignored silently, and the current setting is
                    // kept.
                    if (value != null && value.Length > 0)
                    {
                        GetActiveACParams().ACComPortName = value;
                    }
                }
                catch (Exception err)
                {
                    MtELWrapper.WriteErrorToEventLog("Setting the COM port selection for AutoCal serial communication failed : ", err);
                }
            }
        }

        public int SwitchAveraging
        {
            get { return switchavg; }
            set { switchavg = value; }
        }

        public int ReflectionAveraging
        {
            get { return reflectavg; }
            set { reflectavg = value; }
        }

        public int LoadAveraging
        {
            get { return loadavg; }
            set { loadavg = value; }
        }

        public int ThruAveraging
        {
            get { return thruavg; }
            set { thruavg = value; }
        }

        public int IsolationAveraging
        {
            get { return isoavg; }
            set { isoavg = value; }
        }

        /// <summary>
        /// Stored in the shared CommonRFStructures. The event fires only on a real change and
        /// carries the new value, the channel number and the application name.
        /// </summary>
        public bool useTrueThru
        {
            get { return CommonRFStructures.useTrueThru; }
            set
            {
                if (CommonRFStructures.useTrueThru != value)
                {
                    CommonRFStructures.useTrueThru = value;

                    if (useTrueThruEvent != null)
                        useTrueThruEvent(this, new ThreeParamEventArgs<bool>(CommonRFStructures.useTrueThru, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }


        /// <summary>
        /// Auto sense eliminates the need to tell the VNA which port is listening to port 1
        /// </summary>
        public bool useAutoSense
        {
            // Unlike the sibling properties, the event is raised from the finally block. It fires
            // on every assignment, even when the value did not change or the assignment threw. A
            // VNAArgumentException is rethrown after that.
            get { return CommonRFStructures.useAutoSense; }
            set
            {
                try
                {
                    if (CommonRFStructures.useAutoSense != value)
                    {
                        CommonRFStructures.useAutoSense = value;
                    }
                }
                catch (ObneTec.VNAException.VNAArgumentException err)
                {
                    throw err;
                }
                finally
                {
                    if (useAutoSenseEvent != null)
                        useAutoSenseEvent(this, new ThreeParamEventArgs<bool>(CommonRFStructures.useAutoSense, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Adapter to left affects how the autocal box is controlled.
        /// This setting only applies to Waveguide cals.
        /// </summary>
        public bool AdapterToLeft
        {
            // The event fires only when the shared value changes. Setting the same value twice
            // raises it once.
            set
            {
                if (CommonRFStructures.AdapterToLeft != value)
                {
                    CommonRFStructures.AdapterToLeft = value;

                    if (AdapterToLeftEvent != null)
                        AdapterToLeftEvent(this, new ThreeParamEventArgs<bool>(CommonRFStructures.AdapterToLeft, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
            get
            {
                return CommonRFStructures.AdapterToLeft;
            }
        }

        /// <summary>
        /// PopulateSelectedSinglePortCalPorts and PopulateSinglePortCalPort also assign this
        /// property. Moving to a port with a different stored orientation therefore raises
        /// ACBoxBackwardsEvent.
        /// </summary>
        public bool ACBoxBackwards
        {
            set
            {
                if (CommonRFStructures.ACBoxBackwards != value)
                {
                    CommonRFStructures.ACBoxBackwards = value;

                    if (ACBoxBackwardsEvent != null)
                        ACBoxBackwardsEvent(this, new ThreeParamEventArgs<bool>(CommonRFStructures.ACBoxBackwards, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
            get
            {
                return CommonRFStructures.ACBoxBackwards;
            }
        }

        /// <summary>
        /// Uses exact double comparison, so any difference in the value, however small, raises the
        /// event.
        /// </summary>
        public double adapterLength
        {
            set
            {
                if (CommonRFStructures.adapterLength != value)
                {
                    CommonRFStructures.adapterLength = value;

                    if (adapterLengthEvent != null)
                        adapterLengthEvent(this, new ThreeParamEventArgs<double>(CommonRFStructures.adapterLength, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
            get
            {
                return CommonRFStructures.adapterLength;
            }
        }

        public bool doingAdapterRemoval
        {
            get { return doingadapterremoval; }
            set
            {
                if (doingadapterremoval != value)
                {
                    doingadapterremoval = value;
                }
            }
        }

        /// <summary>
        /// Switching to true also sets the calibrator's CalType to AdapterRemoval. Switching back
        /// to false leaves CalType unchanged.
        /// </summary>
        public bool isAdapterRemoval
        {
            get { return isadapterremoval; }
            set
            {
                if (isadapterremoval != value)
                {
                    isadapterremoval = value;
                    if (isAdapterRemoval == true)
                    {
                        // Requires TrCalibrator to be an RFCalibrator. Otherwise the 'as' cast
                        // gives null and the next line throws.
                        RFCalibrator calModule = this.ChannelComponents.TrCalibrator as RFCalibrator;
                        calModule.CalType = CalType.AdapterRemoval;
                    }
                    if (isAdapterRemovalEvent != null)
                        isAdapterRemovalEvent(this, new ThreeParamEventArgs<bool>(isadapterremoval, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        public bool doingCalA
        {
            get { return doingcala; }
            set { doingcala = value; }
        }

        public bool PerformAssurance
        {
            get { return performassurance; }
        }

        /// <summary>
        /// Sends a percentage event only when the value changes and only outside GPIB control.
        /// Setting 40 twice sends one event.
        /// </summary>
        private int PercentComplete
        {
            get { return percentComplete; }
            set
            {
                if (percentComplete != value)
                {
                    percentComplete = value;
                    if (!isGpibControl)
                    {
                        ACSendEvent(ACEnum.SIGCHG_CalStepPercentage, percentComplete);
                    }
                }
            }
        }

        public bool isACCalBusy
        {
            get { return accalbusy; }
        }

        public bool ACStoreData
        {
            get { return acstoredata; }
        }

        /// <summary>
        /// First, when IsInBadAutocalState accepts the flags outside a characterization run, the
        /// parent calibrator's method is reverted with SetCalMethodToPrev. After that, subscribers
        /// are notified unless control is over GPIB. The revert still happens under GPIB control.
        /// </summary>
        public void ACSendEvent(ACEnum flags, int percentage)
        {
            if (IsInBadAutocalState(flags) && !doingcharacterization)
            {
                // Requires CommonRFStructures.Parent to be an RFCalibrator, or the next call
                // throws.
                RFCalibrator calModule = this.CommonRFStructures.Parent as RFCalibrator;
                calModule.SetCalMethodToPrev();
            }

            if ((PercentCompleteChangeEvent != null) && (!isGpibControl))
                PercentCompleteChangeEvent(this, new TwoParamEventArgs<ACEnum, int>(flags, percentage));
        }

        /// <summary>
        /// Event to send a message from Autocal to the GUI
        /// </summary>
        public event EventHandler<TwoParamEventArgs<ACEnum, string>> MessageDisplayRequestToGUI;
        /// <summary>
        /// The message overload does no bad-state check and only forwards the text to the GUI when
        /// not under GPIB control.
        /// </summary>
        public void ACSendEvent(ACEnum flags, string strMessage)
        {

            if ((MessageDisplayRequestToGUI != null) && (!isGpibControl))
            {
                MessageDisplayRequestToGUI(this, new TwoParamEventArgs<ACEnum, string>(flags, strMessage));
            }
        }

        /// <summary>
        /// Returns the local calmethod field, not the base value. BaseCalMethod writes only the
        /// base value, so the two can differ.
        /// </summary>
        public override CalMethod CalMethod
        {
            get { return calmethod; }
        }

        public CalMethod BaseCalMethod
        {
            set { base.CalMethod = value; }
        }

        [SuppressMessage("Microsoft.Design", "CA1031", Justification = "This is a static call.")]
        public void ACWriteErrorMessage(string message)
        {
            MtELWrapper.WriteErrorToServiceLog(message);
        }

        /// <summary>
        /// Writes to the service log only when isGPIB is true. Otherwise the message is dropped.
        /// </summary>
        private void ACWriteGPIBMessage(bool isGPIB, string message)
        {
            if (isGPIB)
            {
                ACWriteErrorMessage(message);
            }
        }

        /// <summary>
        /// Select the Calport for the user to be selected..
        /// </summary>
        private void PopulateSelectedSinglePortCalPorts()
        {
            // Clearing first keeps repeated calls from adding ports on top of an earlier
            // selection.
            m_lstSelectedSingleCalPorts.Clear();
            switch (m_singlePortCalSelection)
            {
                case CalPort.One:
                    {
                        m_eSinglePortCalPort = PortNumberEnum.ePort0;
                    }
                    break;
                case CalPort.Two:
                    {
                        m_eSinglePortCalPort = PortNumberEnum.ePort1;
                    }
                    break;
                case CalPort.Three:
                    {
                        m_eSinglePortCalPort = PortNumberEnum.ePort2;
                    }
                    break;
                case CalPort.Four:
                    {
                        m_eSinglePortCalPort = PortNumberEnum.ePort3;
                    }
                    break;
                case CalPort.OneTwo:
                    {
                        m_eSinglePortCalPort = PortNumberEnum.ePort0;
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort1);
                    }
                    break;
                case CalPort.OneThree:
                    {
                        m_eSinglePortCalPort = PortNumberEnum.ePort0;
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort2);
                    }
                    break;
                case CalPort.OneFour:
                    {
                        m_eSinglePortCalPort = PortNumberEnum.ePort0;
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort3);
                    }
                    break;
                case CalPort.TwoThree:
                    {
                        m_eSinglePortCalPort = PortNumberEnum.ePort1;
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort2);
                    }
                    break;
                case CalPort.TwoFour:
                    {
                        m_eSinglePortCalPort = PortNumberEnum.ePort1;
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort3);
                    }
                    break;
                case CalPort.ThreeFour:
                    {
                        m_eSinglePortCalPort = PortNumberEnum.ePort2;
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort3);
                    }
                    break;
                case CalPort.OneTwoThree:
                    {
                        m_eSinglePortCalPort = PortNumberEnum.ePort0;
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort1);
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort2);
                    }
                    break;
                case CalPort.OneTwoFour:
                    {
                        m_eSinglePortCalPort = PortNumberEnum.ePort0;
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort1);
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort3);
                    }
                    break;
                case CalPort.OneThreeFour:
                    {
                        m_eSinglePortCalPort = PortNumberEnum.ePort0;
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort2);
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort3);
                    }
                    break;
                case CalPort.TwoThreeFour:
                    {
                        m_eSinglePortCalPort = PortNumberEnum.ePort1;
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort2);
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort3);
                    }
                    break;
                case CalPort.FourPort:
                    {
                        m_eSinglePortCalPort = PortNumberEnum.ePort0;
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort1);
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort2);
                        m_lstSelectedSingleCalPorts.Add(PortNumberEnum.ePort3);
                    }
                    break;

            }


            // The orientation always comes from the CalA configuration, whatever
            // m_eActiveCalConfig is.
            ACBoxBackwards = this.ChannelComponents.TrCalibrator.AutoCalConfigColl[CalXConfig.CalA].GetACBoxBackwards(ConvertToCalPort(m_eSinglePortCalPort));
        }

        /// <summary>
        /// Converts the PortNumberEnum enumeration to CalPort enumeration
        /// </summary>
        /// <param name="ePortNumEnum"></param>
        /// <returns></returns>
        private CalPort ConvertToCalPort(PortNumberEnum ePortNumEnum)
        {
            CalPort eCalPort = CalPort.One;
            switch (ePortNumEnum)
            {
                case PortNumberEnum.ePort0:
                    eCalPort = CalPort.One;
                    break;
                case PortNumberEnum.ePort1:
                    eCalPort = CalPort.Two;
                    break;
                case PortNumberEnum.ePort2:
                    eCalPort = CalPort.Three;
                    break;
                case PortNumberEnum.ePort3:
                    eCalPort = CalPort.Four;
                    break;
            }

            return eCalPort;
        }

        /// <summary>
        /// Get the Transmission Ports enabled for Autocal.
        /// S11S22
        /// S11S23
        /// S11S24
        /// S12S21
        /// S13S21
        /// S14S21
        /// S21S11
        /// S23S11
        /// S24S11
        /// S12S22
        /// S13S23
        /// S14S24
        /// s22S12
        /// S33S13
        /// S44S14
        /// </summary>
        public TransmissionPort ActiveTransmissionPort
        {
            get
            {
                return m_eActiveTransmissionPorts; ;
            }
        }

        /// <summary>
        /// Select the Calport for the user to be selected..
        /// Available ports are
        /// 1 - S11S22P
        /// 2 - S11S33p
        /// 3 - S11S44p
        /// 4 - S12S21p
        /// 5 - S13S31p
        /// 6 - S14S41p
        /// 
        /// -->Remove the selected ports once they are read
        /// </summary>
        private void PopulateSinglePortCalPort()
        {
            // Takes the next queued port. After OneThreeFour the queue holds ePort2 and ePort3:
            // the first call makes ePort2 current, the second makes ePort3 current, and a third
            // call finds the queue empty and leaves ePort3 as current.
            if (m_lstSelectedSingleCalPorts != null && m_lstSelectedSingleCalPorts.Count > 0)
            {
                m_eSinglePortCalPort = m_lstSelectedSingleCalPorts[0];

                // The new port's orientation is written both to the active cal's step data and to
                // the ACBoxBackwards property, and the property raises its event if the value
                // changed.
                m_ActiveCal.CalStepsData.ACBoxBackwards = this.ChannelComponents.TrCalibrator.AutoCalConfigColl[CalXConfig.CalA].GetACBoxBackwards(ConvertToCalPort(m_eSinglePortCalPort));
                ACBoxBackwards = this.ChannelComponents.TrCalibrator.AutoCalConfigColl[CalXConfig.CalA].GetACBoxBackwards(ConvertToCalPort(m_eSinglePortCalPort));


                // The queue is built from distinct ports, so removing by value takes away exactly
                // the entry just read from index 0.
                m_lstSelectedSingleCalPorts.Remove(m_eSinglePortCalPort);
            }
        }
    }
}
