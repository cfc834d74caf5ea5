/*
 * Holds the instrument's communication and option settings: a LAN address and TCP port, USB
 * identifiers, GPIB addresses for the instrument and attached devices, the set of enabled options,
 * and the identity and frequency range of an external multiport test set. Each class saves and
 * restores its state through named SerializationInfo keys, so the whole settings tree can be
 * persisted and rebuilt. The GPIB address setters clamp values into a range, persist the system
 * through SysCtrl.SerializeSystem, and then raise a change event carrying the stored value.
 * AvailableOptions turns a hardware bit mask into per-option flags and a comma-separated option
 * string. ExtTestSetInfo queries DSP channel 1 for the test set's ID strings and derives its
 * frequency limits and bias-tee flag from the returned name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;

using AC_IntCommonInterfaces;
using AC_ManagedDspTypes;
using ObneTec;

namespace VallaLio.Impl
{
    /// <summary>
    /// LAN settings made of a cached instrument IP string and a TCP port. The IP is looked up from
    /// the local host's DNS entry on every read, while the port is stored exactly as given with no
    /// range check. Both values are saved under the keys "IPAddress" and "Port".
    /// </summary>
    [Serializable]
    internal class NetworkConfiguruation : INetworkConfiguration, ISerializable
	{
        /// <summary>
        /// Raised by the TcpPort setter, with the port value after assignment as its argument.
        /// </summary>
        public event EventHandler<OneParamEventArg<int>> TCPPortChangedEvent;

        /// <summary>
        /// Raised by the InstrumentIP setter, with the cached iPAddress field as its argument.
        /// </summary>
        public event EventHandler<OneParamEventArg<string>> InstrumentIPChangedEvent;

        /// <summary>
        /// Cached address returned by InstrumentIP. It starts as a single space and keeps its last
        /// value when the DNS lookup fails or returns no addresses.
        /// </summary>
        private string iPAddress = " ";
        /// <summary>
        /// Default port, replaced by deserialization, by AssignDefaultFromCopy or by the TcpPort
        /// setter.
        /// </summary>
        private int port = 5001;

		internal NetworkConfiguruation()
		{
		}

        #region INetworkConfiguration

        public string InstrumentIP
        {
            get
            {
                try
                {
                    string hostname = Dns.GetHostName();
                    IPHostEntry host = Dns.GetHostEntry(hostname);

                    // Each pass overwrites the cache, so the result is the last entry of
                    // AddressList, whatever its address family. For example, with entries [an IPv6
                    // address, an IPv4 address] the IPv4 string is returned.
                    foreach (IPAddress ip in host.AddressList)
                    {
                        iPAddress = ip.ToString();
                    }
                }
                catch (Exception ex)
                {
                    // On a lookup failure the error is logged and the previously cached string is
                    // returned unchanged.
                    MtELWrapper.WriteErrorToEventLog("Exception caught in trying to set instrumentIP address.", ex);
                }
                return iPAddress;
            }
            set
            {
                try
                {
                    string hostname = Dns.GetHostName();
                    IPHostEntry host = Dns.GetHostEntry(hostname);
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in trying to set instrumentIP address.", ex);
                }
                finally
                {
                    // The notification sits in finally, so handlers are told even when the lookup
                    // throws. The handler list is copied to a local first, so a handler that
                    // unsubscribes between the null check and the call cannot cause a null
                    // invocation.
                    EventHandler<OneParamEventArg<string>> local = InstrumentIPChangedEvent;
                    if (local != null)
                    {
                        local(this, new OneParamEventArg<string>(iPAddress));
                    }
                }
            }
        }

        public int TcpPort
        {
            get
            {
                return port;
            }
            set
            {
                try
                {
                    port = value;
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in trying to set tcpPort.", ex);
                }
                finally
                {
                    // Runs in finally, so every assignment raises the event with the stored port,
                    // even when the new value equals the old one.
                    EventHandler<OneParamEventArg<int>> Local_TCPPortChangedEvent = TCPPortChangedEvent;
                    if(Local_TCPPortChangedEvent !=null)
                    {
                        Local_TCPPortChangedEvent(this,new OneParamEventArg<int>(port));
                    }
                }
            }
        }


        /// <summary>
        /// Copies the port and address from another configuration without raising either change
        /// event. When the source is a NetworkConfiguruation, reading its InstrumentIP runs a fresh
        /// DNS lookup, so the copied address is the local host's current last address rather than
        /// the source's stored field.
        /// </summary>
        public void AssignDefaultFromCopy(INetworkConfiguration config)
        {
            port = config.TcpPort;
            iPAddress = config.InstrumentIP;
        }

        #endregion

        #region Serialization
#region Serialization
        /// <summary>
        /// Deserialization constructor that reads the two keys written by GetObjectData. A missing
        /// key or a type mismatch is logged and rethrown, so the surrounding deserialization fails
        /// instead of returning a partly filled object.
        /// </summary>
        private NetworkConfiguruation(SerializationInfo info, StreamingContext context)
        {
            try
            {
                iPAddress = info.GetString("IPAddress");
                port = info.GetInt32("Port");
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of NetworkConfiguration.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Writes the cached fields directly, so saving never triggers a DNS lookup.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("IPAddress", this.iPAddress);
            info.AddValue("Port", this.port);
        }
        #endregion 
        #endregion
	}

    /// <summary>
    /// USB identity of the instrument. Product and Vendor return fixed strings. The serial number
    /// is kept in a field that is serialized under "SerialNum", but the SerialNum getter reads the
    /// shared system configuration instead of that field.
    /// </summary>
    [Serializable]
    internal class USBConfiguration : MTObjectsWithSystemControl, IUSBConfiguration, ISerializable
    {
        /// <summary>
        /// Written by the SerialNum setter, AssignDefaultFromCopy and deserialization, and
        /// persisted by GetObjectData; SerialNum reads do not return it.
        /// </summary>
        private string serialNum = "";

        public USBConfiguration(ISystemControl sysCtrl)
            : base(sysCtrl)
        {
        }

#region Serialization
        /// <summary>
        /// The base constructor restores the inherited state first; after that, a missing
        /// "SerialNum" key is logged and rethrown with its original stack.
        /// </summary>
        private USBConfiguration(SerializationInfo info, StreamingContext context)
            :base(info,context)
        {
            try
            {
                serialNum = info.GetString("SerialNum");
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of USBConfiguration.", ex);
                throw;
            }
        }

        /// <summary>
        /// Base data is added before "SerialNum". Exceptions from either step are caught and
        /// discarded.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("SerialNum", this.serialNum);
            }
            catch (Exception)
            {
            }
        }

#endregion

        #region IUSBConfiguration
        /// <summary>
        /// Copies only the serial number. When config is a USBConfiguration, config.SerialNum
        /// yields that object's system-configuration serial, not its stored field.
        /// </summary>
        public void AssignDefaultFromCopy(IUSBConfiguration config)
        {
            this.serialNum = config.SerialNum;
        }

        //This is the reference design for the VNA use USB. 
        public string Product //Product ID of the VNA    
        {
            get
            {
                return "FFD0";
            }
        }

        public string SerialNum //Serial number of the VNA
        {
            get
            {
                // Comes from SysConfig through the inherited system control, so instances that
                // share one system control report the same serial.
                return this.SysConfig.SerialNum;
            }
            set
            {
                this.serialNum = value;
            }
        }

        //This is the reference design for the VNA use USB. 
        public string Vendor //Vendor ID of the VNA 
        {
            get
            {
                return "0B5B";
            }
        }
        #endregion IUSBConfiguration
    }

    /// <summary>
    /// GPIB settings for the instrument's own bus addresses (system and dedicated), a power meter,
    /// a frequency counter, an external test set and the external sources held in ExtSources, plus
    /// the remote command language. Address setters clamp the value, persist the system and raise
    /// the matching event. Power meter, frequency counter and test-set changes also flag a DSP
    /// measurement reconfiguration through the system action class.
    /// </summary>
    [Serializable]
    internal class GPIBConfiguration : MTObjectsWithSystemControl, IGPIBConfiguration, ISerializable
    {
        /// <summary>
        /// Raised from the SystemGPIBAddress setter's finally block, with the stored (clamped or
        /// unchanged) address.
        /// </summary>
        public event EventHandler<OneParamEventArg<int>> SystemGPIBAddressChangeEvent;

        /// <summary>
        /// Raised by the internal DedicatedGPIBAddress setter after the system has been serialized.
        /// </summary>
        public event EventHandler<OneParamEventArg<int>> DedicatedGPIBAddressChangeEvent;

        /// <summary>
        /// Raised by the PowerMeterAddress setter after serialization and the system action.
        /// </summary>
        public event EventHandler<OneParamEventArg<int>> PowerMeterAddressChangeEvent;

        /// <summary>
        /// Raised by the FrequencyCounterAddress setter after serialization and the system action.
        /// </summary>
        public event EventHandler<OneParamEventArg<int>> FrequencyCounterAddressChangeEvent;

        /// <summary>
        /// Raised by the ExternalTestSetAddress setter after serialization and the system action.
        /// </summary>
        public event EventHandler<OneParamEventArg<int>> ExtTestSetAddressChangeEvent;

        /// <summary>
        /// Raised by the Language setter; no serialization happens before it.
        /// </summary>
        public event EventHandler<OneParamEventArg<MTEnum.RemoteLanguageSel>> RemoteLanguageSelectionChangeEvent;

        /// <summary>
        /// Slot indexes for the list built by getAddressList. ExternalSrc1..4 take 0 to 3,
        /// PowerMeter 4, FrequencyCounter 5 and ExtTestSet 6, which LastAddressType also marks as
        /// the final slot. That leaves SystemGPIB (7) and DedicatedGPIB (8) without a slot. The
        /// casts to and from MTEnum.ExtSrcEnum in getAddressList and SetExternalSrcAddress depend
        /// on the sources occupying 0 to 3.
        /// </summary>
        private enum AddressType 
	        { 
		        FirstAddressType = 0,
		        ExternalSrc1 = FirstAddressType, 
		        ExternalSrc2, 
		        ExternalSrc3, 
		        ExternalSrc4, 
		        EndExtSrc = ExternalSrc4,
		        PowerMeter, 
		        FrequencyCounter,
                ExtTestSet,
		        LastAddressType=ExtTestSet, 
		        SystemGPIB, 
		        DedicatedGPIB 
	        };

        /// <summary>
        /// External-source objects indexed by MTEnum.ExtSrcEnum. The constructor does not create
        /// them, so this is null until it is assigned or deserialized.
        /// </summary>
        internal ExternalSrcCollection ExtSources
        {
            get
            {
                return extSources;
            }

            set
            {
                extSources = value;
            }
        }

        /// <summary>
        /// These defaults are the same values DefaultSetup(true) restores: system 6, dedicated 0,
        /// power meter 13, counter 7 and test set 16.
        /// </summary>
        private int systemGPIBAddress = 6;
        private int dedicatedGPIBAddress = 0;

        private int powerMeterAddress = 13;
        private int frequencyCounterAddress = 7;
        private ExternalSrcCollection extSources;
        private int extTestSetAddress = 16;

        private MTEnum.RemoteLanguageSel language = MTEnum.RemoteLanguageSel.SCPI;

        internal GPIBConfiguration(ISystemControl sysCtrl)
            : base(sysCtrl)
        {
        }


        #region Serialization
        /// <summary>
        /// Restores the base state, then reads the keys in order. dedicatedGPIBAddress is not among
        /// them and keeps its default of 0. Any failure stops the reading at that point, so later
        /// fields keep their defaults. For example, a stream without "PowerMeterAddress" restores
        /// the sources, the system address and the counter address, but leaves the power meter at
        /// 13 and the language at SCPI.
        /// </summary>
        private GPIBConfiguration(SerializationInfo info, StreamingContext context)
            :base(info,context)
        {
            try
            {
                extSources = (ExternalSrcCollection)info.GetValue("ExtSources", typeof(ExternalSrcCollection));
                systemGPIBAddress = info.GetInt32("SystemGPIBAddress");
                frequencyCounterAddress = info.GetInt32("FrequencyCounterAddress");
                powerMeterAddress = info.GetInt32("PowerMeterAddress");
                language = (MTEnum.RemoteLanguageSel)info.GetValue("LanguageSelection", typeof(MTEnum.RemoteLanguageSel));
                
                // The nested try lets streams that lack "ExtTestSetAddress" load with the default
                // 16 while keeping every value read before it.
                try
                {
                    extTestSetAddress = info.GetInt32("ExtTestSetAddress");
                }
                catch(Exception)
                {
                }
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Key order mirrors the deserialization constructor, and the dedicated address is not
        /// written. Any exception is caught and discarded.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);

                info.AddValue("ExtSources", this.extSources);
                info.AddValue("SystemGPIBAddress", this.systemGPIBAddress);
                info.AddValue("FrequencyCounterAddress", this.frequencyCounterAddress);
                info.AddValue("PowerMeterAddress", this.powerMeterAddress);
                info.AddValue("LanguageSelection", this.language);
                try
                {
                    info.AddValue("ExtTestSetAddress", this.extTestSetAddress);
                }
                catch(Exception)
                {
                }
            }
            catch(Exception)
            {
            }
        }
        #endregion

        #region Configuration
        /// <summary>
        /// With defaultAll false nothing changes. With true, each value goes through its property
        /// setter, so it is clamped, the system is serialized five times (once per address setter),
        /// the system action runs three times, and six change events fire. ExtSources is left
        /// untouched.
        /// </summary>
        internal void DefaultSetup(bool defaultAll)
        {
            if (defaultAll == true)
            {
                PowerMeterAddress = 13;
                FrequencyCounterAddress = 7;
                DedicatedGPIBAddress = 0;
                Language = MTEnum.RemoteLanguageSel.SCPI;
                SystemGPIBAddress = 6;
                ExternalTestSetAddress = 16;
            }
        }

        #endregion 

        #region IGPIBConfiguration
        /// <summary>
        /// Not range-checked. The setter is internal and serializes before notifying, so handlers
        /// see a state that has already been saved.
        /// </summary>
        public int DedicatedGPIBAddress
        {
            get
            {
                return dedicatedGPIBAddress;
            }
            internal set
            {
                dedicatedGPIBAddress = value;
                this.SysCtrl.SerializeSystem();

                EventHandler<OneParamEventArg<int>> Local_DedicatedGPIBAddressChangeEvent = DedicatedGPIBAddressChangeEvent;
                if (Local_DedicatedGPIBAddressChangeEvent != null)
                {
                    Local_DedicatedGPIBAddressChangeEvent(this, new OneParamEventArg<int>(dedicatedGPIBAddress));
                }
            }
        }


        /// <summary>
        /// Clamps address into [min, max]: with 1..30, the value 35 becomes 30, 0 becomes 1 and 12
        /// passes unchanged. Because getAddressList reads every external source, ExtSources must be
        /// set before any validated setter runs.
        /// </summary>
        private int ValidateAddress(int address, int min, int max, AddressType type)
        {
            List<int> addressList = getAddressList();

            int newAdd = address;
            if (address < min)
                newAdd = min;
            if (address > max)
                newAdd = max;

            return newAdd;
        }

        private bool isAddressEqual(int address, int itemAddress)
        {
            bool isEqual = false;
            if (address == itemAddress)
                isEqual = true;

            return isEqual;
        }

        /// <summary>
        /// Builds seven entries, one per slot from FirstAddressType to LastAddressType. The four
        /// source slots come from ExtSources and the other three from fields. For example, sources
        /// at 1, 2, 3 and 4 with default fields give [1,2,3,4,13,7,16].
        /// </summary>
        private List<int> getAddressList()
        {
            List<int> addressList = new List<int>();
            AddressType i;
            for (i = AddressType.FirstAddressType; i <= AddressType.LastAddressType; i++)
                addressList.Add(0);

            for (i = AddressType.FirstAddressType; i <= AddressType.EndExtSrc; i++)
            {
                addressList[(int)i] = this.GetExternalSrcAddress((MTEnum.ExtSrcEnum)i);
            }

            addressList[(int)AddressType.FrequencyCounter] = this.frequencyCounterAddress;
            addressList[(int)AddressType.PowerMeter] = this.powerMeterAddress;
            addressList[(int)AddressType.ExtTestSet] = this.extTestSetAddress;

            return addressList;
        }

        /// <summary>
        /// Reports whether any slot other than the given type already holds address; it always
        /// returns false during SysCtrl.InitializationPhase. With [1,2,3,4,13,7,16], PowerMeter at
        /// 7 conflicts with the counter slot, while 13 does not, because its own slot is skipped.
        /// SystemGPIB has no slot, so all seven slots are compared.
        /// </summary>
        private bool CheckIfAddressConflict(AddressType type, int address, List<int> addressList)
        {
            bool isConflict = false;
            if (SysCtrl.InitializationPhase == true)
            {
                return false;
            }

            for (AddressType i = AddressType.FirstAddressType; i <= AddressType.LastAddressType; i++)
            {
                if ((i != type) && (address == addressList[(int)i]))
                {
                    isConflict = true;
                    break;
                }
            }

            return isConflict;
        }

        public int SystemGPIBAddress
        {
            get
            {
                return systemGPIBAddress;
            }
            set
            {
                try
                {
                    // The system address accepts 0 to 30, while the other validated addresses
                    // require at least 1.
                    systemGPIBAddress = ValidateAddress(value, 0, 30, AddressType.SystemGPIB);
                }
                catch (VNAException.VNASystemException ex)
                {
                    throw ex;
                }
                finally
                {
                    // In finally, so persistence and the event run even when validation throws; in
                    // that case the event carries the previous address.
                    this.SysCtrl.SerializeSystem();
                    EventHandler<OneParamEventArg<int>> Local_SystemGPIBAddressChangeEvent = SystemGPIBAddressChangeEvent;
                    if (Local_SystemGPIBAddressChangeEvent != null)
                    {
                        Local_SystemGPIBAddressChangeEvent(this, new OneParamEventArg<int>(systemGPIBAddress));
                    }
                }
            }
        }
        /// <summary>
        /// Clamps Address to 1..30 and stores it on that source's ExternalSrc object, then persists
        /// the system in finally. No change event is raised for sources.
        /// </summary>
        public void SetExternalSrcAddress(MTEnum.ExtSrcEnum SrcNumber, int Address)
        {
            try
            {
                ((ExternalSrc)this.ExtSources[SrcNumber]).Address = ValidateAddress(Address, 1, 30, (AddressType)SrcNumber);
            }
            catch (VNAException.VNASystemException ex)
            {
                throw ex;
            }
            finally
            {
                this.SysCtrl.SerializeSystem();
            }
        }

        /// <summary>
        /// Requires ExtSources to be set; getAddressList calls it for each of the four source
        /// slots.
        /// </summary>
        public int GetExternalSrcAddress(MTEnum.ExtSrcEnum SrcNumber)
        {
            return (int)this.ExtSources[SrcNumber].Address;
        }

        public int PowerMeterAddress
        {
            get
            {
                return powerMeterAddress;
            }
            set
            {
                try
                {
                    // The power meter range is 1..30; for example, 40 is stored as 30.
                    powerMeterAddress = ValidateAddress(value, 1, 30, AddressType.PowerMeter);
                }
                catch (VNAException.VNASystemException ex)
                {
                    throw ex;
                }
                finally
                {
                    this.SysCtrl.SerializeSystem();
                    // After saving, flags a DSP system measurement configuration change so the new
                    // address takes effect in measurements.
                    SetSystemAction();

                    EventHandler<OneParamEventArg<int>> Local_PowerMeterAddressChangeEvent = PowerMeterAddressChangeEvent;
                    if (Local_PowerMeterAddressChangeEvent != null)
                    {
                        Local_PowerMeterAddressChangeEvent(this, new OneParamEventArg<int>(powerMeterAddress));
                    }
                }
            }
        }

        public int FrequencyCounterAddress
        {
            get
            {
                return frequencyCounterAddress;
            }
            set
            {
                try
                {
                    // Same 1..30 clamp as the power meter, followed by the same persist, action
                    // and notify sequence.
                    frequencyCounterAddress = ValidateAddress(value, 1, 30, AddressType.FrequencyCounter);
                }
                catch (VNAException.VNASystemException ex)
                {
                    throw ex;
                }
                finally
                {
                    this.SysCtrl.SerializeSystem();
                    SetSystemAction();

                    EventHandler<OneParamEventArg<int>> Local_FrequencyCounterAddressChangeEvent = FrequencyCounterAddressChangeEvent;
                    if (Local_FrequencyCounterAddressChangeEvent != null)
                    {
                        Local_FrequencyCounterAddressChangeEvent(this, new OneParamEventArg<int>(frequencyCounterAddress));
                    }
                }
            }
        }

        /// <summary>
        /// Stored without validation or persistence; the event fires on every assignment, including
        /// repeats of the same value.
        /// </summary>
        public MTEnum.RemoteLanguageSel Language
        {
            get
            {
                return this.language;
            }
            set
            {
                this.language = value;

                EventHandler<OneParamEventArg<MTEnum.RemoteLanguageSel>> Local_RemoteLanguageSelectionChangeEvent = RemoteLanguageSelectionChangeEvent;
                if (Local_RemoteLanguageSelectionChangeEvent != null)
                {
                    Local_RemoteLanguageSelectionChangeEvent(this, new OneParamEventArg<MTEnum.RemoteLanguageSel>(language));
                }
            }
        }

        /// <summary>
        /// The system control's action object; when it is null, SetSystemAction does nothing.
        /// </summary>
        private ActionClass.IIActionClass SystemActionClass
        {
            get
            {
                return this.SysCtrl.ActionClass;
            }
        }

        /// <summary>
        /// The DSPSystemMeasConfig flag is turned on before SettingChanges is called, so it is
        /// already set when the settings change is processed.
        /// </summary>
        private void SetSystemAction()
        {
            if (SystemActionClass != null)
            {
                SystemActionClass.ActionFlag.SetOn(ActionClass.ActionBitField.Flag.DSPSystemMeasConfig);
                SystemActionClass.SettingChanges();
            }
        }

        public int ExternalTestSetAddress
        {
            get
            {
                return extTestSetAddress;
            }
            set
            {
                try
                {
                    // Clamped to 1..30; the default 16 passes unchanged.
                    extTestSetAddress = ValidateAddress(value, 1, 30, AddressType.ExtTestSet);
                }
                catch(VNAException.VNASystemException ex)
                {
                    throw ex;
                }
                finally
                {
                    this.SysCtrl.SerializeSystem();
                    SetSystemAction();

                    EventHandler<OneParamEventArg<int>> Local_ExtTestSetAddressChangeEvent = ExtTestSetAddressChangeEvent;
                    if (Local_ExtTestSetAddressChangeEvent != null)
                    {
                        Local_ExtTestSetAddressChangeEvent(this, new OneParamEventArg<int>(extTestSetAddress));
                    }
                }
            }
        }
        #endregion 
    }

    /// <summary>
    /// Enabled-option flags held in a dictionary keyed by every SystemOptionEnum value from
    /// FirstOptionEnum up to, but not including, MaxOptionEnum. Fixed properties read single
    /// entries. SetAvailableOptions refreshes the flags from a bit mask and rebuilds the cached
    /// option string that OptionsPresent returns.
    /// </summary>
    [Serializable]
    internal class AvailableOptions : MTObjectsWithSystemControl, IAvailableOptions, ISerializable
    {
        /// <summary>
        /// After construction there is one entry per option; reading a key that a replacement
        /// dictionary lacks fails in the indexer.
        /// </summary>
        private IDictionary<MTEnum.SystemOptionEnum, bool> availOptions;

        internal IDictionary<MTEnum.SystemOptionEnum, bool> AvailOptions
        {
            get
            {
                return availOptions;
            }

            set
            {
                availOptions = value;
            }
        }

        /// <summary>
        /// Every option starts false except ReceiverOffset_007 on the BBVNA901 model, which starts
        /// true. optionStr stays null until SetOptionStr runs.
        /// </summary>
        public AvailableOptions(ISystemControl sysCtrl)
            : base(sysCtrl)
        {
            this.availOptions = new Dictionary<MTEnum.SystemOptionEnum, bool>();

            for (MTEnum.SystemOptionEnum i = MTEnum.SystemOptionEnum.FirstOptionEnum; i < MTEnum.SystemOptionEnum.MaxOptionEnum; i++)
            {
                if ((i == MTEnum.SystemOptionEnum.ReceiverOffset_007) && (sysCtrl.NIVNAModel == MTEnum.NIVNAModel.BBVNA901))
                {
                    this.availOptions.Add(i, true);
                }
                else
                {
                    this.availOptions.Add(i, false);
                }
            }
        }
        #region Serialization
        /// <summary>
        /// If the "AvailableOptions" key cannot be read, the exception is discarded and
        /// availOptions stays null.
        /// </summary>
        private AvailableOptions(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                availOptions = (IDictionary<MTEnum.SystemOptionEnum, bool>)info.GetValue("AvailableOptions", typeof(IDictionary<MTEnum.SystemOptionEnum, bool>));
            }
            catch (Exception)
            {
            }
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("AvailableOptions", (IDictionary<MTEnum.SystemOptionEnum, bool>)availOptions);
            }
            catch (Exception)
            {
            }
        }
        #endregion 


        /// <summary>
        /// Returns the option's number as text, or "" for any enum value not listed here.
        /// </summary>
        private string GetAppropriateOptionNum(MTEnum.SystemOptionEnum type)
        {
            string optionNum = "";
            switch (type)
            {
                case MTEnum.SystemOptionEnum.RackMount_001: optionNum = "1"; break;

                case MTEnum.SystemOptionEnum.TimeDomain_002: optionNum = "2"; break;

                case MTEnum.SystemOptionEnum.AdditionalSata_004: optionNum = "4"; break;

                case MTEnum.SystemOptionEnum.ReceiverOffset_007: optionNum = "7"; break;

                case MTEnum.SystemOptionEnum.DirectAccessLoops_051: optionNum = "51"; break;

                case MTEnum.SystemOptionEnum.ActiveMeasurementSuite_061: optionNum = "61"; break;

                case MTEnum.SystemOptionEnum.ActiveMeasurementSuite_062: optionNum = "62"; break;

                case MTEnum.SystemOptionEnum.LowEndFrequencyExtenstion_070: optionNum = "70"; break;

                case MTEnum.SystemOptionEnum.ModularBB_080: optionNum = "80"; break;
            }
            return optionNum;
        }
        #region IAvailableOptions
        /// <summary>
        /// Adds the "SM6449" marker when gpibData.isSM6449 is set: "2,7" becomes "2,7,SM6449", and
        /// an empty string becomes "SM6449".
        /// </summary>
        public string OptionsPresent
        {
            get
            {
                string returnStr = optionStr;
                if (this.SysCtrl.gpibData.isSM6449)
                {
                    if (optionStr == "")
                    {
                        returnStr = "SM6449";
                    }
                    else
                    {
                        returnStr += ",SM6449";
                    }

                }
                return returnStr;
            }
        }

        /// <summary>
        /// Picks one connector by checking the bit values 512, 256 and 2048 in that order, so the
        /// first one on wins and HighPower is used when none is set. For example, with 256 and 2048
        /// both on, the result is LowConverter. The choice is written to
        /// SystemConfiguration.PortsConnector.
        /// </summary>
        internal void GetAvailableConnectors(BitFieldClass bit)
        {
            MTEnum.SystemConnector connector = MTEnum.SystemConnector.HighPower;
            if (bit.AnyOn(512ul) == true)
            {
                connector = MTEnum.SystemConnector.ReceiverOffset;
            }
            else if (bit.AnyOn(256ul) == true)
            {
                connector = MTEnum.SystemConnector.LowConverter;
            }
            else if (bit.AnyOn(2048ul) == true)
            {
                connector = MTEnum.SystemConnector.IF;
            }
            ((SystemConfiguration)this.SysCtrl.Configuration).PortsConnector = connector;
        }

        /// <summary>
        /// Clears every option except ReceiverOffset_007 on BBVNA901, then enables TimeDomain_002
        /// when bit value 2 of the mask is on; no other bit turns an option on here. Finally it
        /// rebuilds optionStr. For example, mask 2 on a BBVNA901 yields a string made of "2" and
        /// "7".
        /// </summary>
        internal void SetAvailableOptions(MTEnum.SystemOptionBitMask opts)
        {
            BitFieldClass tempBit = new BitFieldClass((ulong)opts);

            for (MTEnum.SystemOptionEnum i = MTEnum.SystemOptionEnum.FirstOptionEnum; i < MTEnum.SystemOptionEnum.MaxOptionEnum; i++)
            {
                // This entry keeps its current value, so the true set at construction survives
                // each refresh.
                if ((i == MTEnum.SystemOptionEnum.ReceiverOffset_007) && (this.SysCtrl.NIVNAModel == MTEnum.NIVNAModel.BBVNA901))
                {
                }
                else
                {
                    this.availOptions[i] = false;
                }
            }

            if (tempBit.AnyOn(2ul))
            {
                this.availOptions[MTEnum.SystemOptionEnum.TimeDomain_002] = true;
            }

            this.SetOptionStr();
        }

        /// <summary>
        /// Cached comma list returned by OptionsPresent; null until SetOptionStr first runs.
        /// </summary>
        private string optionStr;
        /// <summary>
        /// Appends each enabled option's number and a comma, then drops the final comma:
        /// TimeDomain_002 and ReceiverOffset_007 give "2,7," and then "2,7". With nothing enabled
        /// the result is "". Number order follows the dictionary's enumeration order.
        /// </summary>
        internal void SetOptionStr()
        {
            optionStr = "";
            foreach (KeyValuePair<MTEnum.SystemOptionEnum, bool> ele in this.availOptions)
            {
                if (ele.Value)
                {
                    optionStr = optionStr + GetAppropriateOptionNum(ele.Key) + ",";
                }
            }

            if (optionStr.EndsWith(","))
            {
                optionStr = optionStr.Remove(optionStr.Length - 1, 1);
            }
        }
        /// <summary>
        /// These getters have no setters; entries change only through SetAvailableOptions,
        /// deserialization or replacing AvailOptions.
        /// </summary>
        public bool RackMount_001
        {
            get { return this.availOptions[MTEnum.SystemOptionEnum.RackMount_001]; }
        }

        public bool TimeDomain_002
        {
            get { return this.availOptions[MTEnum.SystemOptionEnum.TimeDomain_002]; }
        }

        public bool AdditionalSata_004
        {
            get { return this.availOptions[MTEnum.SystemOptionEnum.AdditionalSata_004]; }
        }

        public bool ReceiverOffset_007
        {
            get { return this.availOptions[MTEnum.SystemOptionEnum.ReceiverOffset_007]; }
        }

        public bool DirectAccessLoops_051
        {
            get { return this.availOptions[MTEnum.SystemOptionEnum.DirectAccessLoops_051]; }
        }

        public bool ActiveMeasurementSuite_061
        {
            get { return this.availOptions[MTEnum.SystemOptionEnum.ActiveMeasurementSuite_061]; }
        }

        public bool ActiveMeasurementSuite_062
        {
            get { return this.availOptions[MTEnum.SystemOptionEnum.ActiveMeasurementSuite_062]; }
        }

        public bool LowEndFrequencyExtension_070
        {
            get { return this.availOptions[MTEnum.SystemOptionEnum.LowEndFrequencyExtenstion_070]; }
        }

        public bool ModularBB_080
        {
            get { return this.availOptions[MTEnum.SystemOptionEnum.ModularBB_080]; }
        }
        #endregion
    }

    /// <summary>
    /// Identity of an external multiport test set (name, revision and version strings), its
    /// frequency limits and bias-tee flag derived from the name, and the status and time of the
    /// last query. GetMPInfo fills these from DSP channel 1, or from placeholders in simulation,
    /// and then reports availability to SystemConfiguration. The protected serialization
    /// constructor only restores base state, so these fields start at their defaults after
    /// deserialization.
    /// </summary>
    [Serializable]
    internal class ExtTestSetInfo:MTObjectsWithSystemControl,IExtTestSetInfo
    {
        private string mpName = "";
        private string revId = "";
        private string verId = "";
        private double highFreq;
        private double lowFreq;
        private bool withBiasTee;

        /// <summary>
        /// Remains NotFoundStatus until GetMPInfo runs.
        /// </summary>
        private MTEnum.QueryStatus lastQueryStatus = MTEnum.QueryStatus.NotFoundStatus;
        /// <summary>
        /// Holds default(DateTime) until the first query.
        /// </summary>
        private DateTime queryTime = new DateTime();
        #region Constructor

        public ExtTestSetInfo(ISystemControl sysCtrl)
            : base(sysCtrl)
        {
        }

        protected ExtTestSetInfo(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion 

        #region Properties

        /// <summary>
        /// Assigning a name also resets LowFreq, HighFreq and BiasTeePresent through SetMinMaxFreq,
        /// so a name must be set before any manual limit override.
        /// </summary>
        public string MPName
        {
            get
            {
                return this.mpName;
            }
            set
            {
                this.mpName = value;
                this.SetMinMaxFreq(value);
            }
        }

        /// <summary>
        /// Uses an exact, case-sensitive match. Any other name, including "" and "XXXX", falls to
        /// the default of 10e6 to 70e9 with no bias tee. For example, "SM6159" gives 2.5e9 to 40e9
        /// with a bias tee, and "MN4694B" gives 70e3 to 40e9 without one.
        /// </summary>
        private void SetMinMaxFreq(string name)
        {
            switch (name)
            {
                case "SM6070":
                    this.LowFreq = 2.5e9;
                    this.HighFreq = 40e9;
                    this.BiasTeePresent = false;
                    break;
                case "SM6159":
                    this.LowFreq = 2.5e9;
                    this.HighFreq = 40e9;
                    this.BiasTeePresent = true;
                    break;
                case "SM6000":
                    this.LowFreq = 2.5e9;
                    this.HighFreq = 70e9;
                    this.BiasTeePresent = false;
                    break;
                case "SM6135":
                    this.LowFreq = 2.5e9;
                    this.HighFreq = 70e9;
                    this.BiasTeePresent = true;
                    break;
                case "MN4694A":
                    this.LowFreq = 10e6;
                    this.HighFreq = 40e9;
                    this.BiasTeePresent = false;
                    break;
                case "MN4697A":
                    this.LowFreq = 10e6;
                    this.HighFreq = 70e9;
                    this.BiasTeePresent = false;
                    break;
                case "MN4694B":
                    this.LowFreq = 70e3;
                    this.HighFreq = 40e9;
                    this.BiasTeePresent = false;
                    break;
                case "MN4697B":
                    this.LowFreq = 70e3;
                    this.HighFreq = 70e9;
                    this.BiasTeePresent = false;
                    break;
                default:
                    this.LowFreq = 10e6;
                    this.HighFreq = 70e9;
                    this.BiasTeePresent = false; break;
            }

            return;
        }

        public string RevId
        {
            get
            {
                return this.revId;
            }
            set
            {
                this.revId = value;
            }
        }

        public string VerId
        {
            get
            {
                return this.verId;
            }
            set
            {
                this.verId = value;
            }
        }
        #endregion 

        /// <summary>
        /// Sets all three strings directly and derives the limits from the name, with the same
        /// result as assigning MPName, RevId and VerId.
        /// </summary>
        internal void SetMPInfo(string name, string rev, string ver)
        {
            this.mpName = name;
            this.revId = rev;
            this.verId = ver;
            this.SetMinMaxFreq(name);
        }

        /// <summary>
        /// Queries the test set and records the outcome in LastQueryStatus and LastQueryTime. In
        /// every path, finally passes setExtAvail and the computed availability to
        /// SystemConfiguration. address is passed by reference to the DSP query, so the caller
        /// receives the value that query leaves in it.
        /// </summary>
        internal void GetMPInfo(bool setExtAvail, DspConst.MP_QUERY_TYPE type, ref int address)
        {
            string str = "";
            bool isExtAvail = false;
            try
            {
                // Simulation fills placeholder strings, reports the test set as available and sets
                // PotInvalidStatus; "XXXX" matches no model, so the limits take the default range.
                if (this.SysCtrl.IsSimulationMode == true)
                {
                    this.MPName = "XXXX";
                    this.RevId = "XXXX";
                    this.VerId = "XXXX";
                    isExtAvail = true;
                    this.LastQueryStatus = MTEnum.QueryStatus.PotInvalidStatus;
                    queryTime = DateTime.Now;
                }
                else
                {
                    // Taken before the hardware call, so it records when the query started, even
                    // if the call then fails or throws.
                    queryTime = DateTime.Now;

                    IDspChannelCollection chanCol = this.SysCtrl.HamClass.DspChannelCollection;
                    IDspChannel chan = chanCol.GetChannel(1);

                    // Each ID field is a 20-element array of character codes that the query fills
                    // in.
                    DspConst.MP_ID id = new DspConst.MP_ID();
                    id.MP_Name = new uint[20];
                    id.RevID = new uint[20];
                    id.VerID = new uint[20];
                    str = "";
                    DspConst.STATUS_TYPE status = chan.Query.GetMultiPortId(type, ref id, ref address);
                    // Only a successful read marks the test set available. The ID strings are
                    // decoded only for MP_QUERY_ID, so other query types leave the name, revision
                    // and limits unchanged.
                    if (status == DspConst.STATUS_TYPE.STATUS_MULTI_PORT_READ_SUCCESS)
                    {
                        this.LastQueryStatus = MTEnum.QueryStatus.OkStatus;
                        isExtAvail = true;
                        if (type == DspConst.MP_QUERY_TYPE.MP_QUERY_ID)
                        {
                            // Each array is read as a zero-terminated string of at most 20
                            // characters: codes for 'A', 'B', 0, ... give "AB", and 20 nonzero
                            // codes give 20 characters.
                            for (int i = 0; i < 20; i++)
                            {
                                char c = (char)id.MP_Name[i];
                                if (c == 0) break;
                                str += c;
                            }
                            // Assigning through MPName also recomputes the frequency limits and
                            // the bias-tee flag for the new name.
                            this.MPName = str;
                            str = "";
                            for (int i = 0; i < 20; i++)
                            {
                                char c = (char)id.RevID[i];
                                if (c == 0) break;
                                str += c;
                            }
                            this.RevId = str;
                            str = "";
                            for (int i = 0; i < 20; i++)
                            {
                                char c = (char)id.VerID[i];
                                if (c == 0) break;
                                str += c;
                            }
                            this.VerId = str;
                        }
                    }
                    else if (status == DspConst.STATUS_TYPE.STATUS_NO_MULTI_PORT_RESPONSE)
                    {
                        // No response means no test set was found. Any other non-success status is
                        // marked PotInvalidStatus instead.
                        isExtAvail = false;
                        this.LastQueryStatus = MTEnum.QueryStatus.NotFoundStatus;
                    }
                    else
                    {
                        isExtAvail = false;
                        this.LastQueryStatus = MTEnum.QueryStatus.PotInvalidStatus;
                    }
                }
            }
            catch (Exception ex)
            {
                // Status becomes NotFoundStatus, and the availability reported in finally is
                // whatever isExtAvail held when the exception occurred.
                LastQueryStatus = MTEnum.QueryStatus.NotFoundStatus;
                MtELWrapper.WriteErrorToEventLog("Exception cauto in GetMPInfo.", ex);
            }
            finally
            {
                ((SystemConfiguration)this.SysCtrl.Configuration).SetIsExtPortTestAvailInternal(setExtAvail, isExtAvail);

            }
        }

        /// <summary>
        /// The public setter can override the limit chosen by SetMinMaxFreq until the next name
        /// change resets it.
        /// </summary>
        public double HighFreq
        {
            get
            {
                return this.highFreq ;
            }
            set
            {
                this.highFreq = value;
            }
        }

        /// <summary>
        /// Overwritten, like HighFreq, whenever a name is assigned through MPName, SetMPInfo or a
        /// successful ID query.
        /// </summary>
        public double LowFreq
        {
            get
            {
                return this.lowFreq ;
            }
            set
            {
                this.lowFreq = value;
            }
        }

        /// <summary>
        /// Written by GetMPInfo on every path; the public setter also allows external updates.
        /// </summary>
        public MTEnum.QueryStatus LastQueryStatus
        {
            get
            {
                return this.lastQueryStatus;
            }
            set
            {
                this.lastQueryStatus = value;
            }
        }

        public DateTime LastQueryTime
        {
            get
            {
                return this.queryTime;
            }
            set
            {
                this.queryTime = value;
            }
        }

        /// <summary>
        /// The setter is internal, so code outside the assembly gets this flag only through
        /// SetMinMaxFreq.
        /// </summary>
        public bool BiasTeePresent
        {
            get
            {
                return this.withBiasTee;
            }
            internal set
            {
                this.withBiasTee = value;
            }
        }
    }
}
