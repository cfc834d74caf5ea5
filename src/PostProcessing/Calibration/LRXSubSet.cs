/*
 * Holds the per-port LRX calibration settings of one calibration entry: band count, break point
 * frequency, reference plane location, per-band reflection choices, the line and reflect device
 * collections, and per-band calculated match models. Setters that change calibration inputs mark
 * the shared cal actions with CalOnManualParams and ask them to recheck needed actions; they then
 * raise a change event that carries the new value, the channel number and the app name. Channel,
 * app name, cal actions and system config are all reached through a shared
 * IICommonRFCalParamAccess, so it must be set by a constructor or SetParent before most members
 * are used. Custom serialization writes only the scalar settings, the key and the device
 * collections, so the match dictionary and the shared access object must be rebuilt after loading.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ObneTec;
using VallaLio.Impl.ActionClass;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// The calculation method of each band is derived rather than stored: it follows from whether
    /// the Reflect_Q3 or Reflect_Q4 device is a Through, and from that band's reflection type
    /// choice.
    /// </summary>
    [Serializable]
    internal class LRXSubSet : ObneTec.PostProcessing.Calibration.ILRXSubSet, ISerializable
    {
        #region [Events]
        // The data declaration of the event...
        [field: NonSerialized]
        public event EventHandler BreakPointFreqChangedEvent;
        [field: NonSerialized]
        public event EventHandler NumBandChangedEvent;
        [field: NonSerialized]
        public event EventHandler ReflectPlaneLocationChangedEvent;
        [field: NonSerialized]
        public event EventHandler Bnd1ReflectionTypeToUseChangedEvent;
        [field: NonSerialized]
        public event EventHandler Bnd2ReflectionTypeToUseChangedEvent;
        #endregion

        #region [Private Fields]
        // These are serialized.
        ObneTec.MTEnum.TransmissionPort port = ObneTec.MTEnum.TransmissionPort.TPINVALID;
        /// <summary>
        /// Only NumALRMBands compares this with 2, so any value other than 2 leaves band 2 out of
        /// that count.
        /// </summary>
        short numBands = 1;
        double breakPointFrequency = 3e9;
        ObneTec.MTEnum.LRXRefPlaneLocation refPlaneLocation = ObneTec.MTEnum.LRXRefPlaneLocation.Connector;
        private ObneTec.MTEnum.CalNum key;
        private bool isUsed;
        /// <summary>
        /// GetObjectData does not write this, so after deserialization it is null until SetParent
        /// runs. ActionClass, CalActions, IsUsed and the event arguments all read through it.
        /// </summary>
        private IICommonRFCalParamAccess commonStruct;
        private ObneTec.MTEnum.LRXReflectionTypeUse bnd1ReflectionTypeToUse;
        private ObneTec.MTEnum.LRXReflectionTypeUse bnd2ReflectionTypeToUse;
        private ObneTec.PostProcessing.Calibration.ILRXDeviceCollection devices;
        private ObneTec.PostProcessing.Calibration.ILRXReflectDeviceCollection reflectComponent;
        /// <summary>
        /// Keyed by band and not serialized. It is filled by the second constructor or by
        /// CreateCalculatedMatches.
        /// </summary>
        private IDictionary<ObneTec.MTEnum.BandNum, ObneTec.PostProcessing.Calibration.IALRMCalculatedMatch> calculatedMatches;
        #endregion
        #region [Constructors]
        /// <summary>
        /// Stores identity, port, flag and parent only. Devices, reflect component and calculated
        /// matches stay null, so LRXDevice-based members such as Band1CalMethod need them assigned
        /// first.
        /// </summary>
        public LRXSubSet(ObneTec.MTEnum.CalNum key, ObneTec.MTEnum.TransmissionPort p, bool used, IICommonRFCalParamAccess c)
        {
            this.key = key;
            this.port = p;
            this.isUsed = used;
            this.commonStruct = c;
        }

        /// <summary>
        /// Builds the full object. The parent is stored first because ActionClass, which supplies
        /// the channel number for the device collection and for each match, reads through it.
        /// </summary>
        public LRXSubSet(int maxPorts, IICommonRFCalParamAccess c,  ObneTec.MTEnum.CalNum key, ObneTec.MTEnum.TransmissionPort p, bool used)
        {
            commonStruct = c;
            ReflectComponent = new LRXReflectDeviceCollection();
            this.devices = new LRXDeviceCollection(maxPorts, 4, this.ActionClass.ChannelNumber, c);

            this.calculatedMatches = new Dictionary<ObneTec.MTEnum.BandNum, ObneTec.PostProcessing.Calibration.IALRMCalculatedMatch>();
            // Adds one match per BandNum value from BAND_1 through BAND_2 inclusive, each sized by
            // maxPorts.
            for(ObneTec.MTEnum.BandNum bandId = ObneTec.MTEnum.BandNum.BAND_1; 
                bandId <= ObneTec.MTEnum.BandNum.BAND_2; 
                bandId++)
            {
                ObneTec.PostProcessing.Calibration.IALRMCalculatedMatch s = new ALRMCalculatedMatch(bandId, maxPorts, this.ActionClass.ChannelNumber);
                this.calculatedMatches.Add(bandId, s);
            }

            this.key = key;
            this.port = p;
            this.isUsed = used;

        }

        /// <summary>
        /// Rebuilds the match dictionary only when it is null or empty, for example after
        /// deserialization, which does not restore it; a non-empty dictionary is left untouched.
        /// Unlike the constructor, it passes a fixed 4 where the constructor passes maxPorts.
        /// Exceptions, such as a null parent when the channel number is read, are logged rather
        /// than thrown.
        /// </summary>
        internal void CreateCalculatedMatches()
        {
            try
            {
                if (this.calculatedMatches == null || this.calculatedMatches.Count == 0)
                {
                    this.calculatedMatches = new Dictionary<ObneTec.MTEnum.BandNum, ObneTec.PostProcessing.Calibration.IALRMCalculatedMatch>();
                    for (ObneTec.MTEnum.BandNum bandId = ObneTec.MTEnum.BandNum.BAND_1;
                        bandId <= ObneTec.MTEnum.BandNum.BAND_2;
                        bandId++)
                    {
                        ObneTec.PostProcessing.Calibration.IALRMCalculatedMatch s = new ALRMCalculatedMatch(bandId, 4, this.ActionClass.ChannelNumber);
                        this.calculatedMatches.Add(bandId, s);
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in CreateCalculatedMatches.", e);
            }
        }

        /// <summary>
        /// Does the same lazy creation as the overload without arguments, then copies the model
        /// values of clone into the existing match objects instead of replacing them. Other holders
        /// of those objects therefore see the copied values. A null or empty clone leaves the
        /// matches as created.
        /// </summary>
        internal void CreateCalculatedMatches(IDictionary<ObneTec.MTEnum.BandNum, ObneTec.PostProcessing.Calibration.IALRMCalculatedMatch> clone)
        {
            try
            {
                if (this.calculatedMatches == null || this.calculatedMatches.Count == 0)
                {
                    this.calculatedMatches = new Dictionary<ObneTec.MTEnum.BandNum, ObneTec.PostProcessing.Calibration.IALRMCalculatedMatch>();
                    for (ObneTec.MTEnum.BandNum bandId = ObneTec.MTEnum.BandNum.BAND_1;
                        bandId <= ObneTec.MTEnum.BandNum.BAND_2;
                        bandId++)
                    {
                        ObneTec.PostProcessing.Calibration.IALRMCalculatedMatch s = new ALRMCalculatedMatch(bandId, 4, this.ActionClass.ChannelNumber);
                        this.calculatedMatches.Add(bandId, s);
                    }
                }
                if (clone != null && clone.Count > 0)
                {
                    // Copying stops at the first exception, such as a band or port missing from
                    // clone, and that exception is logged. Bands and ports copied before it keep
                    // the new values, and later ones keep their old values.
                    for (ObneTec.MTEnum.BandNum bandId = ObneTec.MTEnum.BandNum.BAND_1;
                        bandId <= ObneTec.MTEnum.BandNum.BAND_2;
                        bandId++)
                    {
                        ObneTec.PostProcessing.Calibration.IALRMCalculatedMatch s0 = this.calculatedMatches[bandId];
                        // Covers each PortNumberEnum value from Port1 up to, but not including,
                        // Select.
                        for (ObneTec.MTEnum.PortNumberEnum p = ObneTec.MTEnum.PortNumberEnum.Port1;
                            p < ObneTec.MTEnum.PortNumberEnum.Select;
                            p++)
                        {
                            // Each model value is copied field by field. Color and Length are read
                            // and written through the ICalModel interface.
                            s0.MatchModels[p].Capacitance = clone[bandId].MatchModels[p].Capacitance;
                            s0.MatchModels[p].Capacitance1 = clone[bandId].MatchModels[p].Capacitance1;
                            s0.MatchModels[p].Capacitance2 = clone[bandId].MatchModels[p].Capacitance2;
                            s0.MatchModels[p].Capacitance3 = clone[bandId].MatchModels[p].Capacitance3;
                            ((ObneTec.PostProcessing.Calibration.ICalModel)s0.MatchModels[p]).Color = ((ObneTec.PostProcessing.Calibration.ICalModel)clone[bandId].MatchModels[p]).Color;
                            s0.MatchModels[p].Inductance0 = clone[bandId].MatchModels[p].Inductance0;
                            s0.MatchModels[p].Inductance1 = clone[bandId].MatchModels[p].Inductance1;
                            s0.MatchModels[p].Inductance2 = clone[bandId].MatchModels[p].Inductance2;
                            s0.MatchModels[p].Inductance3 = clone[bandId].MatchModels[p].Inductance3;
                            ((ObneTec.PostProcessing.Calibration.ICalModel)s0.MatchModels[p]).Length = ((ObneTec.PostProcessing.Calibration.ICalModel)clone[bandId].MatchModels[p]).Length;
                            s0.MatchModels[p].Length1 = clone[bandId].MatchModels[p].Length1;
                            s0.MatchModels[p].Length2 = clone[bandId].MatchModels[p].Length2;
                            s0.MatchModels[p].Length3 = clone[bandId].MatchModels[p].Length3;
                            s0.MatchModels[p].LineImped = clone[bandId].MatchModels[p].LineImped;
                            s0.MatchModels[p].Resistance = clone[bandId].MatchModels[p].Resistance;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in CreateCalculatedMatches.", e);
            }
        }

        /// <summary>
        /// Drops the device collections. After this LRXDevice is null, so Band1CalMethod,
        /// Band2CalMethod, NumALRMBands and the Both check in the reflection type setters fail on
        /// access until new collections are assigned.
        /// </summary>
        internal void CleanUpObjects()
        {
            try
            {
                devices = null;
                reflectComponent = null;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in CleanUp() of RFCalAC.cs.", e);
            }
        }
        #endregion
        #region [Serialization Constructor]
        /// <summary>
        /// Reads back the keys written by GetObjectData, and the key names in both places must
        /// match. commonStruct and calculatedMatches are not read, so SetParent and
        /// CreateCalculatedMatches are needed before members that depend on them are used. A
        /// missing entry throws out of this constructor.
        /// </summary>
        protected LRXSubSet(SerializationInfo info, StreamingContext context)
        {
            try
            {
                port = (ObneTec.MTEnum.TransmissionPort)info.GetValue("Port", typeof(ObneTec.MTEnum.TransmissionPort));
                isUsed = info.GetBoolean("IsUsed");
                numBands = info.GetInt16("NumBands");
                bnd1ReflectionTypeToUse = (ObneTec.MTEnum.LRXReflectionTypeUse)info.GetValue("Bnd1ReflectionType", typeof(ObneTec.MTEnum.LRXReflectionTypeUse));
                bnd2ReflectionTypeToUse = (ObneTec.MTEnum.LRXReflectionTypeUse)info.GetValue("Bnd2ReflectionType", typeof(ObneTec.MTEnum.LRXReflectionTypeUse));
                breakPointFrequency = info.GetDouble("BreakPointFreq");
                devices = (ObneTec.PostProcessing.Calibration.ILRXDeviceCollection)info.GetValue("Devices", typeof(ObneTec.PostProcessing.Calibration.ILRXDeviceCollection));

                reflectComponent = (ObneTec.PostProcessing.Calibration.ILRXReflectDeviceCollection)info.GetValue("ReflectComponent", typeof(ObneTec.PostProcessing.Calibration.ILRXReflectDeviceCollection));
                refPlaneLocation = (ObneTec.MTEnum.LRXRefPlaneLocation)info.GetValue("RefPlaneLocation", typeof(ObneTec.MTEnum.LRXRefPlaneLocation));
                key = (ObneTec.MTEnum.CalNum)info.GetValue("Key", typeof(ObneTec.MTEnum.CalNum));
            }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Writes the scalar settings, the device collections and the key. The events are
        /// NonSerialized, and the parent and match dictionary are not written. A field added here
        /// needs the matching read in the serialization constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {

                info.AddValue("Port", port);
                info.AddValue("IsUsed", isUsed);
                info.AddValue("NumBands", numBands);
                info.AddValue("Bnd1ReflectionType", bnd1ReflectionTypeToUse);
                info.AddValue("Bnd2ReflectionType", bnd2ReflectionTypeToUse);
                info.AddValue("BreakPointFreq", breakPointFrequency);
                info.AddValue("Devices", devices);
                info.AddValue("ReflectComponent", reflectComponent);
                info.AddValue("RefPlaneLocation", refPlaneLocation);
                info.AddValue("Key", key);
            }
            catch
            {
                throw;
            }
        }

        #region [Methods]
        /// <summary>
        /// Reattaches the shared parent, for example after deserialization, so that ActionClass,
        /// CalActions and IsUsed can work again.
        /// </summary>
        internal void SetParent(IICommonRFCalParamAccess c)
        {
            this.commonStruct = c;
        }

        /// <summary>
        /// Copies only the scalar settings by writing the fields directly, so no change event fires
        /// and no cal action is flagged. Devices, reflect component, key and matches are kept.
        /// SysConfig is read through the parent, so the parent must already be set.
        /// </summary>
        internal void InitializeFromClone(ObneTec.PostProcessing.Calibration.ILRXSubSet clone)
        {
            this.isUsed = clone.IsUsed;
            // The port is taken from clone only when the external ports test set is on; otherwise
            // it is forced to TP12.
            if (CommonRFStructures.SysConfig.IsExternalPortsTestSetOn)
                this.port = clone.PortSelection;
            else
                this.port = ObneTec.MTEnum.TransmissionPort.TP12;
            this.numBands = clone.NumBands;
            this.bnd1ReflectionTypeToUse = clone.Band1ReflectionTypeToUse;
            this.bnd2ReflectionTypeToUse = clone.Band2ReflectionTypeToUse;
            this.breakPointFrequency = clone.BreakPointFrequency;
            this.refPlaneLocation = clone.RefPlaneLocation;
        }
        #endregion

        #region [Properties]
        /// <summary>
        /// Throws a NullReferenceException while commonStruct is null.
        /// </summary>
        protected VallaLio.Impl.ActionClass.IIActionClass ActionClass
        {
            get { return this.commonStruct.ActionClass; }
            set { this.commonStruct.ActionClass = value; }
        }
        /// <summary>
        /// Current VNA's port/lineType on which this calibration applies.
        /// </summary>        
        public ObneTec.MTEnum.CalNum CalNum
        {
            get { return key; }
        }
        public ObneTec.MTEnum.TransmissionPort PortSelection
        {
            get { return port; }
            internal set { port = value; }
        }
        /// <summary>
        /// The checks run in order and the first match wins. An APP_LRX entry without the external
        /// ports test set always reads as unused, even when isUsed is true. Otherwise an LRX cal
        /// method with the ALRM_IMPROVED cal type always reads as used. Only then is the stored
        /// flag returned. The setter writes the flag but cannot override these two cases.
        /// </summary>
        public bool IsUsed
        {
            get
            {

                if ((this.CalNum == ObneTec.MTEnum.CalNum.APP_LRX) &&
                    !(CommonRFStructures.SysConfig.IsExternalPortsTestSetOn))
                    return false;

                if ((this.commonStruct.isLRXCal(this.commonStruct.CalMethod)) && (this.commonStruct.CalType == ObneTec.MTEnum.CalType.ALRM_IMPROVED))
                            return true;

                return isUsed;
            }
            internal set { isUsed = value; }
        }
        internal IIRFCalibratorCalAction CalActions
        {
            get
            {
                return this.commonStruct.CalActions;
            }
        }

        /// <summary>
        /// Only an actual change flags CalOnManualParams and rechecks needed actions, but the
        /// change event fires on every set. For example, setting 2 while numBands is already 2
        /// raises NumBandChangedEvent with 2 yet leaves the cal actions alone. No range check is
        /// done.
        /// </summary>
        public short NumBands
        {
            get { return numBands; }
            set
            {
                if (this.numBands != value)
                {
                    this.numBands = value;
                    this.CalActions.CalActionNeeded.SetOn(CalActionBitField.ActionFlag.CalOnManualParams);
                    this.CalActions.CheckNeededAction();
                }
                if (this.NumBandChangedEvent != null)
                {
                    // The event arguments carry the count as an int, then the channel number and
                    // the app name; reading those needs the parent set.
                    this.NumBandChangedEvent(this, new ObneTec.ThreeParamEventArgs<int>((int)this.numBands, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
                
            }
        }
        /// <summary>
        /// Unlike NumBands, every set only stores the value and raises the event. It does not flag
        /// a cal action, and the value is not validated.
        /// </summary>
        public double BreakPointFrequency
        {
            get { return breakPointFrequency; }
            set
            {
                breakPointFrequency = value;
                if (this.BreakPointFreqChangedEvent != null)
                {
                    this.BreakPointFreqChangedEvent(this, new ObneTec.ThreeParamEventArgs<double>(this.breakPointFrequency, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }
        public ObneTec.PostProcessing.Calibration.ILRXDeviceCollection LRXDevice
        {
            get { return devices; }
            internal set { devices = value; }
        }
        public ObneTec.PostProcessing.Calibration.ILRXReflectDeviceCollection ReflectComponent
        {
            get { return reflectComponent; }
            internal set { reflectComponent = value; }
        }
        /// <summary>
        /// Stores the value and raises the event on every set, without flagging a cal action.
        /// </summary>
        public ObneTec.MTEnum.LRXRefPlaneLocation RefPlaneLocation
        {
            get { return refPlaneLocation; }
            set
            {
                refPlaneLocation = value;
                if (this.ReflectPlaneLocationChangedEvent != null)
                {
                    this.ReflectPlaneLocationChangedEvent(this, new ObneTec.ThreeParamEventArgs<ObneTec.MTEnum.LRXRefPlaneLocation>(this.refPlaneLocation, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }
        /// <summary>
        /// Both is accepted only when the Reflect_Q3 device is a Through. Otherwise a
        /// VNAArgumentException is thrown before anything is stored, so the old value stays and no
        /// event fires. A real change flags CalOnManualParams and rechecks actions, and the event
        /// fires on every set that does not throw. Setting the current value skips the Both check.
        /// </summary>
        public ObneTec.MTEnum.LRXReflectionTypeUse Band1ReflectionTypeToUse
        {
            get { return bnd1ReflectionTypeToUse; }
            set
            {
                try
                {
                    if (this.bnd1ReflectionTypeToUse != value)
                    {
                        if (value == ObneTec.MTEnum.LRXReflectionTypeUse.Both && this.LRXDevice[ObneTec.MTEnum.LRXDevicesNum.Reflect_Q3].Type != ObneTec.MTEnum.LRXDeviceType.Through)
                           throw new ObneTec.VNAException.VNAArgumentException(ObneTec.VNAException.ExceptionEnum.InvalidOperation, "Not allowed to select both with current lineType.", "Not allowed.");
                        this.bnd1ReflectionTypeToUse = value;
                        this.CalActions.CalActionNeeded.SetOn(CalActionBitField.ActionFlag.CalOnManualParams);
                        this.CalActions.CheckNeededAction();
                    }
                    if (this.Bnd1ReflectionTypeToUseChangedEvent != null)
                    {
                        this.Bnd1ReflectionTypeToUseChangedEvent(this, new ObneTec.ThreeParamEventArgs<ObneTec.MTEnum.LRXReflectionTypeUse>(this.bnd1ReflectionTypeToUse, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }
                    
                }
                catch (ObneTec.VNAException.VNAArgumentException ae)
                {
                    throw ae;
                }
            }
        }
        /// <summary>
        /// Mirrors Band1ReflectionTypeToUse but checks the Reflect_Q4 device and stores the band 2
        /// choice.
        /// </summary>
        public ObneTec.MTEnum.LRXReflectionTypeUse Band2ReflectionTypeToUse
        {
            get { return bnd2ReflectionTypeToUse; }
            set
            {
                try
                {
                    if (this.bnd2ReflectionTypeToUse != value)
                    {
                        if (value == ObneTec.MTEnum.LRXReflectionTypeUse.Both && this.LRXDevice[ObneTec.MTEnum.LRXDevicesNum.Reflect_Q4].Type != ObneTec.MTEnum.LRXDeviceType.Through)
                            throw new ObneTec.VNAException.VNAArgumentException(ObneTec.VNAException.ExceptionEnum.InvalidOperation, "Not allowed to select both with current lineType.", "Not allowed.");
                        this.bnd2ReflectionTypeToUse = value;
                        this.CalActions.CalActionNeeded.SetOn(CalActionBitField.ActionFlag.CalOnManualParams);
                        this.CalActions.CheckNeededAction();
                    }
                    if (this.Bnd2ReflectionTypeToUseChangedEvent != null)
                    {
                        this.Bnd2ReflectionTypeToUseChangedEvent(this, new ObneTec.ThreeParamEventArgs<ObneTec.MTEnum.LRXReflectionTypeUse>(this.bnd2ReflectionTypeToUse, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                    }
                }
                catch (ObneTec.VNAException.VNAArgumentException ae)
                {
                    throw ae;
                }
            }
        }

        /// <summary>
        /// Returns the live dictionary itself, so changes made by callers to its entries affect
        /// this object.
        /// </summary>
        public IDictionary<ObneTec.MTEnum.BandNum, ObneTec.PostProcessing.Calibration.IALRMCalculatedMatch> CalculatedMatches
        {
            get { return calculatedMatches; }
            internal set { calculatedMatches = value; }
        }

        /// <summary>
        /// Private alias of commonStruct, used for the system configuration lookups in IsUsed and
        /// InitializeFromClone.
        /// </summary>
        IICommonRFCalParamAccess CommonRFStructures
        {
            get { return commonStruct; }
            set { commonStruct = value; }
        }

        /// <summary>
        /// Counts the bands whose derived method is LRMVarReflect. Band 2 counts only when numBands
        /// is exactly 2. Example: with both reflect devices Through and both choices Both, numBands
        /// 1 gives 1 and numBands 2 gives 2.
        /// </summary>
        public int NumALRMBands
        {
            get
            {
                int numALRM = 0;
                if (this.Band1CalMethod == ObneTec.MTEnum.CalMethod.LRMVarReflect)
                    numALRM++;
                if (this.numBands == 2 && this.Band2CalMethod == ObneTec.MTEnum.CalMethod.LRMVarReflect)
                    numALRM++;
                return numALRM;
            }
        }

        /// <summary>
        /// Derived from the Reflect_Q3 device and the band 1 choice. Through with Both gives
        /// LRMVarReflect, Through with any other choice gives LRMAllmanOpen, and any other device
        /// type gives LRMMultiline. Needs LRXDevice to be set.
        /// </summary>
        public ObneTec.MTEnum.CalMethod Band1CalMethod
        {
            get
            {
                ObneTec.MTEnum.CalMethod method = ObneTec.MTEnum.CalMethod.LRMMultiline;
                if (this.LRXDevice[ObneTec.MTEnum.LRXDevicesNum.Reflect_Q3].Type == ObneTec.MTEnum.LRXDeviceType.Through)
                {
                    if (this.Band1ReflectionTypeToUse == ObneTec.MTEnum.LRXReflectionTypeUse.Both)
                        method = ObneTec.MTEnum.CalMethod.LRMVarReflect;
                    else
                        method = ObneTec.MTEnum.CalMethod.LRMAllmanOpen;
                }
                else
                    method = ObneTec.MTEnum.CalMethod.LRMMultiline;
                return method;
            }
        }

        /// <summary>
        /// Same rule as Band1CalMethod, using the Reflect_Q4 device and the band 2 reflection
        /// choice.
        /// </summary>
        public ObneTec.MTEnum.CalMethod Band2CalMethod
        {
            get
            {
                ObneTec.MTEnum.CalMethod method = ObneTec.MTEnum.CalMethod.LRMMultiline;
                if (this.LRXDevice[ObneTec.MTEnum.LRXDevicesNum.Reflect_Q4].Type == ObneTec.MTEnum.LRXDeviceType.Through)
                {
                    if (this.Band2ReflectionTypeToUse == ObneTec.MTEnum.LRXReflectionTypeUse.Both)
                        method = ObneTec.MTEnum.CalMethod.LRMVarReflect;
                    else
                        method = ObneTec.MTEnum.CalMethod.LRMAllmanOpen;
                }
                else
                    method = ObneTec.MTEnum.CalMethod.LRMMultiline;
                return method;
            }
        }
        #endregion
    }
}
