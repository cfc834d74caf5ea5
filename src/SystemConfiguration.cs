using System;
using System.Xml;
using ObneTec;
using ObneTec.MTEnum;
using DriverWrapper_Vesuvius;
using Rendalor.Devices;
using Rendalor.Devices.Driver;

namespace VallaLio.Impl
{
    /// <summary>
    /// The instrument's configuration; the limits follow the model that SystemControl reports.
    /// </summary>
    [Serializable]
    internal class SystemConfiguration : ISystemConfiguration
    {
        #region Private Data
        [NonSerialized]
        private SystemControl sysCtrl;
        [field: NonSerialized]
        public event EventHandler SerialNumChangeEvent;
        [field: NonSerialized]
        public event EventHandler SystemPortConnectorChangeEvent;
        private string serialNum = IntMTConstants.DfltSerialString;
        private Model modelType;
        private SystemConnector portsConnector;
        private IAvailableOptions optionsAvailable;
        private IExtTestSetInfo extTestSetInfo;
        private bool isExternalPortsTestSetOn;
        private bool isExtPortTestAvailable;
        private string dspVersionNumber = string.Empty;
        private int maxNumPointAvailable;
        private float minSrcPower;
        private float maxSrcPower;
        private float dfltSrcPower;
        private double lowSrcFreq;
        private double highSrcFreq;
        private double lowSrcFreqFudge;
        private double highSrcFreqFudge;
        private string instrumentSettingPassword = string.Empty;
        private string adminPassword = string.Empty;
        private string keyOne = string.Empty;
        private string keyTwo = string.Empty;
        private string scramble = string.Empty;
        private string optionStr = string.Empty;
        private const int InternalPorts = 2;
        private const int ExtTestSetPorts = 4;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates the configuration of the instrument that sysCtrl controls.
        /// </summary>
        public SystemConfiguration(SystemControl sysCtrl)
        {
            this.sysCtrl = sysCtrl;
            optionsAvailable = new AvailableOptions(sysCtrl);
            extTestSetInfo = new ExtTestSetInfo(sysCtrl);
            SetValueBaseOnModelAndOptions();
        }
        #endregion

        #region Model dependent values
        /// <summary>
        /// Sets the frequency, power and point limits for the model.
        /// </summary>
        internal void SetValueBaseOnModelAndOptions()
        {
            NIVNAModel model = sysCtrl != null ? sysCtrl.NIVNAModel : NIVNAModel.None;
            if (model == NIVNAModel.Krakatoa)
            {
                modelType = Model.Krakatoa;
                lowSrcFreq = IntMTConstants.KrakatoaLowFreq;
                highSrcFreq = IntMTConstants.KrakatoaHighFreq;
                minSrcPower = IntMTConstants.KrakatoaMinSrcPower;
                maxSrcPower = IntMTConstants.KrakatoaMaxSrcPower;
                dfltSrcPower = IntMTConstants.KrakatoaDfltSrcPower;
                maxNumPointAvailable = IntMTConstants.MaxNumPointKrakatoa;
            }
            else
            {
                modelType = Model.Vesuvius;
                lowSrcFreq = IntMTConstants.VesuviusLowFreq;
                highSrcFreq = IntMTConstants.VesuviusHighFreq;
                minSrcPower = IntMTConstants.VesuviusMinSrcPower;
                maxSrcPower = IntMTConstants.VesuviusMaxSrcPower;
                dfltSrcPower = IntMTConstants.VesuviusDfltSrcPower;
                maxNumPointAvailable = IntMTConstants.MaxNumPointVesuvius;
            }
            lowSrcFreqFudge = lowSrcFreq - IntMTConstants.FudgeFreq;
            highSrcFreqFudge = highSrcFreq + IntMTConstants.FudgeFreq;
        }

        /// <summary>
        /// The lowest source frequency.
        /// </summary>
        internal double GetLowSrcFreq()
        {
            return lowSrcFreq;
        }

        /// <summary>
        /// The highest source frequency.
        /// </summary>
        internal double GetHighSrcFreq()
        {
            return highSrcFreq;
        }

        /// <summary>
        /// The lowest source frequency with the margin.
        /// </summary>
        internal double GetLowSrcFreqFudge()
        {
            return lowSrcFreqFudge;
        }

        /// <summary>
        /// The highest source frequency with the margin.
        /// </summary>
        internal double GetHighSrcFreqFudge()
        {
            return highSrcFreqFudge;
        }

        /// <summary>
        /// Reads the firmware revision of the signal processor board and keeps it as "major.depth.minor" + phase + release.
        /// </summary>
        internal string GetDSPVersionNumber()
        {
            uint firmwareRev;
            if (sysCtrl != null && !sysCtrl.IsSimulationMode && ReadFirmwareRevision(sysCtrl.HamClass.DeviceIdx, out firmwareRev))
            {
                string version = string.Empty;
                HelperFunctions.ConvertVesuviusVersion(ref version, firmwareRev, true);
                dspVersionNumber = version;
            }
            return dspVersionNumber;
        }

        /// <summary>
        /// Asks the board's driver for its device information; false when the query fails.
        /// </summary>
        private bool ReadFirmwareRevision(uint deviceId, out uint firmwareRev)
        {
            firmwareRev = 0;
            if (sysCtrl.NIVNAModel == NIVNAModel.Krakatoa)
            {
                DriverConstants.WD_Driver_Device_Info info;
                if (DriverWrapper_Krakatoa.KrakatoaDriverWrapper.WD_Driver_GetDeviceInfo(deviceId, out info) != DriverConstants.WD_Driver_RetType.WD_DRIVER_RET_SUCCESS)
                {
                    return false;
                }
                firmwareRev = info.dwFirmwareRev;
                return true;
            }
            VesuviusDriverWrapper.WD_Vesuvius_Device_Info vesuviusInfo;
            if (VesuviusDriverWrapper.WD_Vesuvius_GetDeviceInfo(deviceId, out vesuviusInfo) != WD_Vesuvius_RetType.WD_VESUVIUS_RET_SUCCESS)
            {
                return false;
            }
            firmwareRev = vesuviusInfo.dwFirmwareRev;
            return true;
        }

        /// <summary>
        /// Records whether the external test set answered and, when asked, switches it on or off to match.
        /// </summary>
        internal void SetIsExtPortTestAvailInternal(bool setExtAvail, bool isExtAvail)
        {
            isExtPortTestAvailable = isExtAvail;
            if (setExtAvail)
            {
                isExternalPortsTestSetOn = isExtAvail;
            }
        }

        /// <summary>
        /// Reads the serial number, model and keys from the instrument settings file (one element per value).
        /// </summary>
        internal void RecallInstrumentSettingFile(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            SerialNum = ReadSetting(root, "SerialNum", serialNum);
            instrumentSettingPassword = ReadSetting(root, "InstrumentSettingPassword", instrumentSettingPassword);
            adminPassword = ReadSetting(root, "AdminPassword", adminPassword);
            keyOne = ReadSetting(root, "KeyOne", keyOne);
            keyTwo = ReadSetting(root, "KeyTwo", keyTwo);
            scramble = ReadSetting(root, "Scramble", scramble);
            optionStr = ReadSetting(root, "OptionStr", optionStr);
            string model = ReadSetting(root, "ModelType", modelType.ToString());
            modelType = (Model)Enum.Parse(typeof(Model), model);
        }

        private static string ReadSetting(XmlElement root, string name, string current)
        {
            XmlNode node = root == null ? null : root.SelectSingleNode(name);
            return node == null ? current : node.InnerText;
        }
        #endregion

        #region ISystemConfiguration
        /// <summary>The serial number; setting it raises SerialNumChangeEvent.</summary>
        public string SerialNum
        {
            get { return serialNum; }
            set
            {
                serialNum = value;
                if (SerialNumChangeEvent != null)
                {
                    SerialNumChangeEvent(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>The model.</summary>
        public Model ModelType
        {
            get { return modelType; }
        }

        /// <summary>The instrument type.</summary>
        public InstrumentType InstrumentType
        {
            get { return IntMTConstants.InstrumentType; }
        }

        /// <summary>Whether the instrument is a 100K-point setup.</summary>
        public bool Is100KSetup
        {
            get { return IntMTConstants.Is100KSetup; }
        }

        /// <summary>The software version.</summary>
        public string VersionNumber
        {
            get { return IntMTConstants.SoftwareVersion; }
        }

        /// <summary>The oldest version whose setups can be recalled.</summary>
        public string LastBackwardCompatibleVersionNumber
        {
            get { return IntMTConstants.LastBackwardCompatibleVersion; }
        }

        /// <summary>The signal processor's version.</summary>
        public string DSPVersionNumber
        {
            get { return dspVersionNumber; }
            internal set { dspVersionNumber = value; }
        }

        /// <summary>The options installed.</summary>
        public IAvailableOptions OptionsAvailable
        {
            get { return optionsAvailable; }
        }

        /// <summary>The external test set.</summary>
        public IExtTestSetInfo ExtTestSetInfo
        {
            get { return extTestSetInfo; }
        }

        /// <summary>Whether the external ports test set is on.</summary>
        public bool IsExternalPortsTestSetOn
        {
            get { return isExternalPortsTestSetOn && isExtPortTestAvailable; }
        }

        /// <summary>The number of ports with the external test set.</summary>
        public int MaxPortsAvailableWithExtTestSetIntVal
        {
            get { return IsExternalPortsTestSetOn ? ExtTestSetPorts : InternalPorts; }
        }

        /// <summary>The port count with the external test set, as a port number bound.</summary>
        public PortNumberEnum MaxPortAvailableWithExtTestSet
        {
            get { return (PortNumberEnum)MaxPortsAvailableWithExtTestSetIntVal; }
        }

        /// <summary>The number of internal ports.</summary>
        public int MaxInternalPortIntVal
        {
            get { return InternalPorts; }
        }

        /// <summary>The internal port count, as a port number bound.</summary>
        public PortNumberEnum MaxInternalPort
        {
            get { return (PortNumberEnum)InternalPorts; }
        }

        /// <summary>The connector of the ports; setting it raises SystemPortConnectorChangeEvent.</summary>
        public SystemConnector PortsConnector
        {
            get { return portsConnector; }
            set
            {
                portsConnector = value;
                if (SystemPortConnectorChangeEvent != null)
                {
                    SystemPortConnectorChangeEvent(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>The most points a sweep can have.</summary>
        public int MaxNumPointAvailable
        {
            get { return maxNumPointAvailable; }
        }

        /// <summary>The largest attenuation step.</summary>
        public int MaxAttenuation
        {
            get { return (int)IntMTConstants.MaxAtten; }
        }

        /// <summary>The lowest source power.</summary>
        public float MinSrcPower
        {
            get { return minSrcPower; }
        }

        /// <summary>The highest source power.</summary>
        public float MaxSrcPower
        {
            get { return maxSrcPower; }
        }

        /// <summary>The default source power.</summary>
        public float DfltSrcPower
        {
            get { return dfltSrcPower; }
        }

        /// <summary>The lowest source frequency.</summary>
        public double LowSrcFreq
        {
            get { return lowSrcFreq; }
            set { lowSrcFreq = value; }
        }

        /// <summary>The highest source frequency.</summary>
        public double HighSrcFreq
        {
            get { return highSrcFreq; }
            set { highSrcFreq = value; }
        }

        /// <summary>The lowest source frequency with the margin.</summary>
        public double LowSrcFreqFudge
        {
            get { return lowSrcFreqFudge; }
        }

        /// <summary>The highest source frequency with the margin.</summary>
        public double HighSrcFreqFudge
        {
            get { return highSrcFreqFudge; }
        }

        /// <summary>The lowest receiver frequency (the source range).</summary>
        public double LowRcvrFreq
        {
            get { return lowSrcFreq; }
        }

        /// <summary>The highest receiver frequency (the source range).</summary>
        public double HighRcvrFreq
        {
            get { return highSrcFreq; }
        }

        /// <summary>The lowest receiver frequency with the margin.</summary>
        public double LowRcvrFreqFudge
        {
            get { return lowSrcFreqFudge; }
        }

        /// <summary>The highest receiver frequency with the margin.</summary>
        public double HighRcvrFreqFudge
        {
            get { return highSrcFreqFudge; }
        }

        /// <summary>The instrument settings password.</summary>
        public string InstrumentSettingPassword
        {
            get { return instrumentSettingPassword; }
        }

        /// <summary>The administrator password.</summary>
        public string AdminPassword
        {
            get { return adminPassword; }
        }

        /// <summary>The first option key.</summary>
        public string KeyOne
        {
            get { return keyOne; }
        }

        /// <summary>The second option key.</summary>
        public string KeyTwo
        {
            get { return keyTwo; }
        }

        /// <summary>The scramble string.</summary>
        public string Scramble
        {
            get { return scramble; }
        }

        /// <summary>The option string.</summary>
        public string OptionStr
        {
            get { return optionStr; }
        }
        #endregion
    }
}
