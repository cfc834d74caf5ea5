/*
 * Holds the per-port calibration setup for two kinds of calibration kit, SOLX and AC, along with
 * collections of SOLX reference models and short models. Every class here implements ISerializable
 * so it can be saved and restored. Each cal port owns a connector. The connector keeps only its
 * id, sex and line type, and looks up its reference model and serial number on demand from the kit
 * access point it was given. The collections are plain lists, indexed by turning an enum or a
 * boxed int into a list position. The common parameter struct and the kit access point are not
 * among the values any GetObjectData here writes; SOLXCalPortCollection.AssignCommonStruct
 * attaches both again after loading.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


using ObneTec.PostProcessing.Calibration;
using ObneTec.PostProcessing;
using ObneTec.MTEnum;
using ObneTec;



namespace VallaLio.Impl.PostProcessing.Calibration
{	/// <summary>
	/// This class provides the functionality to store all the parameters
	/// needed for Short Open Load Thru cal model.
	/// </summary>


    [Serializable]
    class SOLXRefModelCollection : ISOLXRefModelCollection, ISerializable
    {
        /// <summary>
        /// Reference models, one per list position. InitializeFromClone treats position i as the
        /// model for the SOLXCoaxialConnectorId whose numeric value is i.
        /// </summary>
        private List<ISOLXRefModel> modelList;

        public SOLXRefModelCollection()
        {
            // The capacity of 4 only reserves space. The list starts empty, so Count is 0 and
            // InitializeFromClone copies nothing until models are added through ModelList.
            modelList = new List<ISOLXRefModel>(4);
        }

        /// <summary>
        /// Deserialization constructor. It reads back the list that GetObjectData wrote under
        /// "ModelList", so the two key strings must stay identical. A failure is logged to the
        /// event log and rethrown, so the object is not created.
        /// </summary>
        protected SOLXRefModelCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                modelList = (List<ISOLXRefModel>)info.GetValue("ModelList", typeof(List<ISOLXRefModel>));

            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SOLXRefModelCollection.", e);
                throw;
            }
        }

        #region ISerializable Members

        /// <summary>
        /// Writes the whole list as one entry. The formatter then serializes each element, so every
        /// model type placed in the list must itself be serializable.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("ModelList", modelList);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SOLXRefModelCollection.", e);
                throw e;
            }
        }

        #endregion

        /// <summary>
        /// Copies settings from the clone into the models already held, position by position; it
        /// never adds or removes entries. The loop runs over this collection's Count, so the clone
        /// needs at least as many entries.
        /// </summary>
        internal void InitializeFromClone(ISOLXRefModelCollection clone)
        {
            try
            {
                // Each index i is handed to the clone as a boxed SOLXCoaxialConnectorId, so i = 2
                // reads the clone's entry for the id whose value is 2. Every element here must be
                // a concrete SOLXRefModel for the cast to succeed.
                for (int i = 0; i < Count; i++)
                {
                    ((SOLXRefModel)ModelList[i]).InitializeFromClone(clone[(CalKitConst.SOLXCoaxialConnectorId)i]);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown. Models copied before the failure keep
                // their new values, and later ones keep their old values.
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SolxRefModelCollection.", e);
            }

        }

        /// <summary>
        /// Exposes the backing list itself. Assigning a new list replaces it outright, and later
        /// indexing, Count and enumeration all use the new list.
        /// </summary>
        public List<ISOLXRefModel> ModelList
        {
            get { return modelList; }
            set { modelList = value; }
        }

        #region IAcRefModelCollection Members

        /// <summary>
        /// Indexer for the ISOLXRefModelCollection. 
        /// </summary>
        public ISOLXRefModel this[object key]
        {
            get
            {
                // The key is unboxed with (int), so it must be a boxed int or a boxed enum whose
                // underlying type is int. A boxed long or a string throws InvalidCastException,
                // and a value outside 0..Count-1 throws ArgumentOutOfRangeException.
                return ModelList[(int)key];
            }

            set
            {
                // Replaces the entry at an existing position and cannot append, so the key must be
                // below Count.
                ModelList[(int)key] = value;
            }
        }

        #endregion

        #region IEnumerable<ISOLXRefModel> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator<ISOLXRefModel> GetEnumerator()
        {
            // Enumerates the live list. Adding or removing items through ModelList during a
            // foreach makes the enumerator throw InvalidOperationException.
            return ModelList.GetEnumerator();
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Gets the number of elements contained in the SOLXRefModelCollection.
        /// </summary>
        public int Count
        {
            get { return ModelList.Count; }
        }

        #endregion
    }

    /// <summary>
    /// This class provides the functionality to store all the parameters
    /// needed for a connector port for SOLX kits.
    /// </summary>
    [Serializable]
    class Connector<cType, cInfo> : IConnector<cType, cInfo>
    {
        /// <summary>
        /// Generic holder of a connector's type, information and sex, with no lookup or checks.
        /// SOLXConnector and ACConnector differ: they resolve their information from a kit.
        /// </summary>
        private cInfo connectorInfo;
        private cType connectorType;
        private ConnectorSex sex;

        #region IConnector<cType,cInfo> Members

        public cInfo ConnectorInfo
        {
            get { return connectorInfo; }
            set { connectorInfo = value; }
        }

        public ConnectorSex ConnectorSex
        {
            get { return sex; }
            set { sex = value; }
        }

        public cType ConnectorType
        {
            get { return connectorType; }
            set { connectorType = value; }
        }

        #endregion
    }

    /// <summary>
    /// Represents the base class for a port used in calibration.
    /// </summary>
    [Serializable]
    abstract class CalPortBase : ICalPort, ISerializable
    {
        #region ICalPort Members

        /// <summary>
        /// This flag is the only base-class state that GetObjectData saves and the deserialization
        /// constructor restores.
        /// </summary>
        protected bool portUsedInCal;
        /// <summary>
        /// Shared calibration parameters passed in at construction. This field is not written by
        /// GetObjectData, so a deserialized port holds null here until CommonStruct is assigned.
        /// </summary>
        protected IICommonRFCalParamAccess commonStruct;

        internal IICommonRFCalParamAccess CommonStruct
        {
            get { return commonStruct; }
            set { commonStruct = value; }
        }

        public bool IsPortUsedInCal
        {
            get { return portUsedInCal; }
            set { portUsedInCal = value; }
        }

        /// <summary>
        /// Creates a CalPortBase object that contains the information needed to
        /// calibrate the port.
        /// </summary>
        /// <param name="cStruct"></param>
        public CalPortBase(IICommonRFCalParamAccess cStruct)
        {
            commonStruct = cStruct;        
        }

        /// <summary>
        /// The inner catch swallows a missing or unreadable "PortUsedInCal" entry, leaving
        /// portUsedInCal at false.
        /// </summary>
        protected CalPortBase(SerializationInfo info, StreamingContext context)
        {
            try
            {
                try
                {
                    portUsedInCal = info.GetBoolean("PortUsedInCal");
                }
                catch (Exception) 
                {  }
            }
            catch (Exception e)
            {
                throw e;
            }    
            
        }



        #endregion

        #region ISerializable Members

        /// <summary>
        /// Virtual so that derived ports call it first and then add their own entries to the same
        /// SerializationInfo. Errors while adding the flag are swallowed.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("PortUsedInCal", portUsedInCal);
            }
            catch (Exception)
            {
            }   
        }
        #endregion

    }

    /// <summary>
    /// Represents a port to be used when calibrating with a SOLX calibration kit.
    /// </summary>
    /// 
    [Serializable]
    class SOLXConnector : ConnectorObjects, ISOLXConnector, ISerializable
    {
        /// <summary>
        /// Defaults describe a male connector with line type LINE_TYPE_COAX_F50, so ConnectorInfo
        /// and SerialNum use the coax kits until ConnectorType is set.
        /// </summary>
        private CalKitConst.SOLXConnectorId connectorType = CalKitConst.SOLXConnectorId.ConnectorTypeCoaxN50;
        private ConnectorSex sex = ConnectorSex.CONNECTOR_SEX_MALE;
        private LineType type = LineType.LINE_TYPE_COAX_F50;


        /// <summary>
        /// Constructor. Creates a SOLXConnector object that contains default parmeters and
        /// sets default properties.
        /// </summary>
        /// <param name="kit"></param>
        public SOLXConnector(ICalKitAccessPoint kit) 
            : base(kit)
        {
        }
        /// <summary>
        /// Deserialization constructor. It restores id, sex and line type under the same keys that
        /// GetObjectData writes. It is not given a kit access point;
        /// SOLXCalPortCollection.AssignCommonStruct sets KitAccessPoint afterwards, and
        /// ConnectorInfo and SerialNum depend on it.
        /// </summary>
        protected SOLXConnector(SerializationInfo info, StreamingContext context)
        {
            try
            {
                connectorType = (CalKitConst.SOLXConnectorId)info.GetValue("ConnectorType", typeof(CalKitConst.SOLXConnectorId));
                sex = (ConnectorSex)info.GetValue("Sex", typeof(ConnectorSex));
                // The line type is restored straight into the field rather than through the
                // ConnectorType setter. This lets a saved LINE_TYPE_COAX_F75 survive the round
                // trip.
                type = (LineType)info.GetValue("LineType", typeof(LineType));      
                
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SOLXConnector.", e);
                throw;
            }
        }
        #region ISerializable Members

        /// <summary>
        /// Saves only these three values. The model and serial number are looked up again from
        /// KitAccessPoint after loading.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {    
            try
            {
                info.AddValue("ConnectorType", connectorType);
                info.AddValue("Sex", sex);
                info.AddValue("LineType", type);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SOLXConnector.", e);
                throw e;
            }
        }
        #endregion



        /// <summary>
        /// Returns the female model only when sex is CONNECTOR_SEX_FEMALE. Every other sex value
        /// gets the male model of the coax kit for this connector id.
        /// </summary>
        private ISOLXRefModel GetCoaxModel()
        {
            if (ConnectorSex == ConnectorSex.CONNECTOR_SEX_FEMALE)
                return (ISOLXRefModel)KitAccessPoint.SOLXCoaxKits[connectorType].FemaleModel;
            else
                return (ISOLXRefModel)KitAccessPoint.SOLXCoaxKits[connectorType].MaleModel;

        }

        /// <summary>
        /// The line type decides between the coax and microstrip kits in ConnectorInfo and
        /// SerialNum. It is private, so only the ConnectorType setter and deserialization change
        /// it.
        /// </summary>
        private LineType Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Returns the microstrip kit model.
        /// </summary>
        /// <returns></returns>
        private ISOLXRefModel GetMicrostripModel()
        {
            // A microstrip kit has a single model, so sex plays no part here.
            return (ISOLXRefModel)KitAccessPoint.SOLXMicrostripKits[connectorType].Model;
        }



        #region ISOLXConnector Members

        /// <summary>
        /// Gets the info of the connector. Based upon the connector type it returns either
        /// the coaxial or the microstrip kit.
        /// </summary>
        public ISOLXRefModel ConnectorInfo
        {
            get
            {
                // Both coax line types use the coax kit. Any other line type, microstrip included,
                // falls to the microstrip kit indexed by the same connector id.
                if (Type == LineType.LINE_TYPE_COAX_F50 || Type == LineType.LINE_TYPE_COAX_F75)
                    return (ISOLXRefModel)GetCoaxModel();

                else
                    return (ISOLXRefModel)GetMicrostripModel();
            }
        }

        /// <summary>
        /// Changing sex leaves the line type alone. It only affects which coax model ConnectorInfo
        /// returns.
        /// </summary>
        public ConnectorSex ConnectorSex
        {
            get { return sex; }
            set { sex = value; }
        }

        /// <summary>
        /// Sets or gets the connector type of the SOLX object. Sets the line type based upon 
        /// the connector type. During the setting of the connector type it sets it to the most 
        /// likely line type.
        /// </summary>
        public CalKitConst.SOLXConnectorId ConnectorType
        {
            get
            {
                return connectorType;
            }
            set
            {
                // Setting the id also resets the line type, based on the enum's numeric order. Ids
                // ordered before ConnectorTypeMicroN50 become LINE_TYPE_COAX_F50, and all others
                // become LINE_TYPE_MICROSTRIP. The setter never chooses LINE_TYPE_COAX_F75, so
                // assigning any id, even the current one, replaces a restored F75 with F50.
                connectorType = value;
                if (value < CalKitConst.SOLXConnectorId.ConnectorTypeMicroN50)
                    Type = LineType.LINE_TYPE_COAX_F50;

                else
                    Type = LineType.LINE_TYPE_MICROSTRIP;
            }
        }

        /// <summary>
        /// The serial number lives on the kit entry for the current connectorType, not on this
        /// connector. It is therefore not part of this connector's serialized data.
        /// </summary>
        private string GetCoaxSerialNum()
        {
            return KitAccessPoint.SOLXCoaxKits[connectorType].SerialNumber;
        }

        private string GetMicrostripSerialNum()
        {
            return KitAccessPoint.SOLXMicrostripKits[connectorType].SerialNumber;
        }

        private void SetCoaxSerialNum(string val)
        {
            // Writes into the kit entry reached through KitAccessPoint. Any later read of that
            // entry sees the new value.
            KitAccessPoint.SOLXCoaxKits[connectorType].SerialNumber = val;
        }

        private void SetMicrostripSerialNum(string val)
        {
            KitAccessPoint.SOLXMicrostripKits[connectorType].SerialNumber = val;
        }



        /// <summary>
        /// This read/write property represents the serial number of the selected 
        /// connector.  The value returned by this property is dependent upon whether the 
        /// LineType property is set for coaxial or microstrip.
        /// </summary>
        public string SerialNum
        {
            get
            {
                // Follows the same line-type rule as ConnectorInfo, so reads and writes always go
                // to the same kit family that the model comes from.
                if (Type == LineType.LINE_TYPE_COAX_F50 || Type == LineType.LINE_TYPE_COAX_F75)
                    return GetCoaxSerialNum();

                else
                    return GetMicrostripSerialNum();
            }
            set
            {
                if (Type == LineType.LINE_TYPE_COAX_F50 || Type == LineType.LINE_TYPE_COAX_F75)
                    SetCoaxSerialNum(value);

                else
                    SetMicrostripSerialNum(value);
            }
        }

        #endregion
    }



    /// <summary>
    /// Represents a port for use when calibrating with a SOLX calibration kit.
    /// </summary>
    [Serializable]
    class SOLXCalPort : CalPortBase, ISOLXCalPort, ISerializable
    {
        /// <summary>
        /// The connector owned by this port. The constructor creates it, and deserialization or the
        /// Connector setter replaces it.
        /// </summary>
        private ISOLXConnector connector;

        /// <summary>
        /// Has no initializer, so it stays at the enum's default value when the serialized data has
        /// no LoadType entry.
        /// </summary>
        private LoadType loadType;

        /// <summary>
        /// Defaults to a fixed load and a SOL response calibration until set.
        /// </summary>
        private LoadSelection loadSelection = LoadSelection.LoadTypeFixed;

        private ResponseCalType responseType = ResponseCalType.ResponseCalTypeSOL;


        public SOLXCalPort(IICommonRFCalParamAccess commonStruct)
            : base(commonStruct)
        {

            // Binds the new connector to the kit access point from commonStruct.SysCtrl, so
            // commonStruct and its SysCtrl must be non-null here.
            Connector = new SOLXConnector(commonStruct.SysCtrl.CalKitAccess);
        } // constructor

         /// <summary>
         /// Calls the base constructor first to restore IsPortUsedInCal. The connector, load
         /// selection and response type must be present: a failure reading them is logged and
         /// rethrown. LoadType is optional, and a missing entry is ignored. Fields are set
         /// directly, so the ResponseType setter's calibrator notification does not run while
         /// loading.
         /// </summary>
         protected SOLXCalPort(SerializationInfo info, StreamingContext context):
             base(info, context)
        {
            try
            {
                connector = (ISOLXConnector)info.GetValue("Connector", typeof(ISOLXConnector));      
                loadSelection = (LoadSelection)info.GetValue("LoadSelection", typeof(LoadSelection));      
                responseType = (ResponseCalType)info.GetValue("ResponseType", typeof(ResponseCalType)); 
                
                try
                {
                    loadType = (LoadType)info.GetValue("LoadType", typeof(LoadType));
                }
                catch (Exception)
                { }

            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SOLXCalPort Serialization of SOLXCalPort", e);
                throw;
            }
        }

         #region ISerializable Members

         /// <summary>
         /// Writes the base entries first, then this port's own entries, using the keys the
         /// deserialization constructor reads. Unlike the base method, failures here are logged and
         /// rethrown.
         /// </summary>
         public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);

                info.AddValue("Connector", connector);
                info.AddValue("LoadSelection", loadSelection);
                info.AddValue("ResponseType", responseType);

                try
                {
                    // LoadType has its own swallowing try, which matches how it is read back as
                    // optional.
                    info.AddValue("LoadType", loadType);
                }
                catch (Exception)
                { }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SOLXCalPort", e);
                throw;
            }
        }
#endregion



        #region ISOLXCalPort Members

        public LoadSelection LoadSelection
        {
            get { return loadSelection; }
            set { loadSelection = value; }
        }

        /// <summary>
        /// Returns the ISOLXConnector associated with this SOLXCalPort.
        /// </summary>
        public ISOLXConnector Connector
        {
            get
            {
                return  connector;
            }
            set
            {
                connector = value;
            }
        }

        /// <summary>
        /// Returns true when the sweep start is strictly below the connector model's
        /// SlidingLoadMinFreq. For example, with a minimum of 2000000, a start of 1000000 returns
        /// true and a start of 2000000 returns false. The model is looked up on every call, so the
        /// result follows the current connector type, sex and line type.
        /// </summary>
        public bool CheckIfLoadReqdInSlidingLoad(double startFreq)
        {
            if (startFreq < Connector.ConnectorInfo.SlidingLoadMinFreq)
                return true;
            else
                return false;


        }

        
        #endregion

        #region ICalPort Members

        internal IRFCalibrator Calibrator
        {
            // Reads Parent from the common struct at call time, so it follows any later
            // CommonStruct assignment.
            get { return this.commonStruct.Parent; }
        }


        #endregion

        public ResponseCalType ResponseType
        {
            get { return responseType; }
            set
            {
                // Each assignment marks the owning calibrator as must-verify, even when the value
                // is unchanged. This needs CommonStruct to be set and its Parent to be an
                // RFCalibrator; otherwise the access or the cast throws.
                responseType = value;

                //Set the RFCalibrator action to needs verification
                ((RFCalibrator)CommonStruct.Parent).SetActionNeeded(PortCalState.PortCalStateMustVerify);

            }
        }

        public LoadType LoadType
        {
            get { return loadType; }
            set { loadType = value;}
        }
    }

    /// <summary>
    /// Represents a collection of ISOLXCalPort items.
    /// </summary>
    [Serializable]
    class SOLXCalPortCollection : ISOLXCalPortCollection, ISerializable
    {

        /// <summary>
        /// Port list, indexed by the numeric value of PortNumberEnum.
        /// </summary>
        private List<ISOLXCalPort> calPortList;

        public SOLXCalPortCollection(int num, IICommonRFCalParamAccess commonStruct)
        {
            // Creates num ports that all share one commonStruct. num = 0 gives an empty
            // collection, and a negative num makes the List constructor throw
            // ArgumentOutOfRangeException.
            calPortList = new List<ISOLXCalPort>(num);
            for (int k = 0; k < num; k++)
            {
                SOLXCalPort calPort = new SOLXCalPort(commonStruct);
                calPortList.Add((ISOLXCalPort)calPort);
            } // for

        }
        protected SOLXCalPortCollection(SerializationInfo info, StreamingContext context)
        {

            try
            {
                // The ports come back without their common struct or kit access point;
                // AssignCommonStruct puts both back. A failure is logged and rethrown.
                calPortList = (List<ISOLXCalPort>)info.GetValue("CalPortList", typeof(List<ISOLXCalPort>));      
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of SOLXCalPortCollection.", e);
                throw e;
            }
        }
        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("CalPortList", calPortList);
            }
            catch (Exception e)
            {   
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SOLXCalPortCollection", e);
                throw e;
            }
        }
        #endregion
        
        /// <summary>
        /// Attaches the shared struct and kit access point again, typically after deserialization.
        /// Every element must be a concrete SOLXCalPort whose Connector is a ConnectorObjects, or
        /// the casts throw. A null list is skipped.
        /// </summary>
        public void AssignCommonStruct(IICommonRFCalParamAccess commonStruct)
        {
            if (calPortList != null)
            {
                foreach (ISOLXCalPort elem in calPortList)
                {
                    SOLXCalPort  item = (SOLXCalPort)elem;
                    // The connector's kit access point comes from the same struct's SysCtrl, which
                    // matches what the SOLXCalPort constructor passes to a new SOLXConnector.
                    item.CommonStruct = commonStruct;
                    ((ConnectorObjects)item.Connector).KitAccessPoint = commonStruct.SysCtrl.CalKitAccess;
                }
            }
        }
        /// <summary>
        /// Exposes the backing list itself, so replacing it changes what the indexer, Count and
        /// enumeration use.
        /// </summary>
        public List<ISOLXCalPort> CalPortList
        {
            get { return calPortList; }
            set { calPortList = value; }
        }



        #region ISOLXCalPortCollection Members

        public ISOLXCalPort this[PortNumberEnum key]
        {
            get
            {
                // The enum value is cast to a list position, so a port whose enum value is 1 reads
                // the second entry. Values outside 0..Count-1 throw ArgumentOutOfRangeException.
                return CalPortList[(int)key];
            }
            set
            {
                // Replaces an existing slot and cannot append.
                CalPortList[(int)key] = (ISOLXCalPort)value;
            }
        }

        #endregion

        #region IEnumerable<ISOLXCalPort> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator<ISOLXCalPort> GetEnumerator()
        {
            return CalPortList.GetEnumerator();
        }
        #endregion

        #region ICollection Members

        /// <summary>
        /// Gets the number of elements contained in the SOLXCalPortCollection.
        /// </summary>
        public int Count
        {
            get { return CalPortList.Count; }
        }


        #endregion
    }

    /// <summary>
    /// Represents a port to be used when calibrating with an Electronic Calibration kit.
    /// </summary>
    [Serializable]
    class ACConnector : ConnectorObjects, IACConnector, ISerializable
    {
        /// <summary>
        /// Defaults describe a male connector on a LINE_TYPE_COAX_F50 line, so lookups use the AC
        /// coax kits until ConnectorType is set.
        /// </summary>
        private CalKitConst.ACConnectorId connectorType = CalKitConst.ACConnectorId.ConnectorTypeCoaxN50;
        private ConnectorSex sex = ConnectorSex.CONNECTOR_SEX_MALE;
        private LineType type = LineType.LINE_TYPE_COAX_F50;


        /// <summary>
        /// Constructor. Creates a ACConnector object that contains default parmeters and
        /// sets default properties.
        /// </summary>
        /// <param name="kitAccess"></param>
        public ACConnector(ICalKitAccessPoint kitAccess)
        : base(kitAccess)
        {
        }

        /// <summary>
        /// Unlike SOLXConnector, failures here are swallowed. Fields read before the failure keep
        /// their loaded values, and the rest keep their initializer defaults. KitAccessPoint is not
        /// set by this constructor.
        /// </summary>
        protected ACConnector(SerializationInfo info, StreamingContext context)
        {
            try
            {
                connectorType = (CalKitConst.ACConnectorId)info.GetValue("ConnectorType", typeof(CalKitConst.ACConnectorId));
                sex = (ConnectorSex)info.GetValue("Sex", typeof(ConnectorSex));
                // Restored straight into the field, so a saved LINE_TYPE_COAX_F75 is kept instead
                // of being recomputed from the connector id.
                type = (LineType)info.GetValue("LineType", typeof(LineType));

            }
            catch (Exception)
            {
            }
        }

        #region ISerializable Members

        /// <summary>
        /// Errors while adding the entries are swallowed, so the SerializationInfo can end up
        /// holding only some of the three values.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("ConnectorType", connectorType);
                info.AddValue("Sex", sex);
                info.AddValue("LineType", type);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        private LineType Type
        {
            get { return type; }
            set { type = value; }
        }

        private IACRefModel GetCoaxModel()
        {
            // Returns the female model only when sex is CONNECTOR_SEX_FEMALE; all other sex values
            // get the male model from the AC coax kit.
            if (ConnectorSex == ConnectorSex.CONNECTOR_SEX_FEMALE)
                return (IACRefModel)KitAccessPoint.ACCoaxKits[connectorType].FemaleModel;
            else
                return (IACRefModel)KitAccessPoint.ACCoaxKits[connectorType].MaleModel;

        }

        /// <summary>
        /// Returns the microstrip kit model.
        /// </summary>
        /// <returns></returns>
        private IACRefModel GetMicrostripModel()
        {
            return (IACRefModel)KitAccessPoint.ACMicrostripKits[connectorType].Model;
        }

        #region IConnector Members

        /// <summary>
        /// Gets the info of the connector. Based upon the connector type it returns either
        /// the coaxial or the microstrip kit.
        /// </summary>
        public IACRefModel ConnectorInfo
        {
            get
            {
                // Both coax line types read the coax kit, and every other line type reads the
                // microstrip kit with the same connector id.
                if (Type == LineType.LINE_TYPE_COAX_F50 || Type == LineType.LINE_TYPE_COAX_F75)
                    return (IACRefModel)GetCoaxModel();
                else
                    return (IACRefModel)GetMicrostripModel();
            }
        }

        public ConnectorSex ConnectorSex
        {
            get { return sex; }
            set { sex = value; }
        }

        /// <summary>
        /// Sets or gets the connector type of the ACConnector object. Sets the line type based upon 
        /// the connector type. During the setting of the connector type it sets it to the most 
        /// likely line type.
        /// </summary>
        public CalKitConst.ACConnectorId ConnectorType
        {
            get
            {
                return connectorType;
            }
            set
            {
                // Uses the same numeric-order rule as SOLXConnector.ConnectorType, compared
                // against ACConnectorId.ConnectorTypeMicroN50, and likewise never chooses
                // LINE_TYPE_COAX_F75.
                connectorType = value;
                if (value < CalKitConst.ACConnectorId.ConnectorTypeMicroN50)
                    Type = LineType.LINE_TYPE_COAX_F50;
                else
                    Type = LineType.LINE_TYPE_MICROSTRIP;
            }
        }

        private string GetCoaxSerialNum()
        {
            return KitAccessPoint.ACCoaxKits[connectorType].SerialNumber;
        }
        private string GetMicrostripSerialNum()
        {
            return KitAccessPoint.ACMicrostripKits[connectorType].SerialNumber;
        }
        private void SetCoaxSerialNum(string val)
        {
            KitAccessPoint.ACCoaxKits[connectorType].SerialNumber = val;
        }
        private void SetMicrostripSerialNum(string val)
        {
            KitAccessPoint.ACMicrostripKits[connectorType].SerialNumber = val;
        }
        /// <summary>
        /// This read/write property represents the serial number of the selected 
        /// connector.  The value returned by this property is dependent upon whether the 
        /// LineType property is set for coaxial or microstrip.
        /// </summary>
        public string SerialNum
        {
            get
            {
                string returnVal = "0.0";
                // Chooses the AC kit family with the same line-type test as ConnectorInfo.
                if (Type == LineType.LINE_TYPE_COAX_F50 || Type == LineType.LINE_TYPE_COAX_F75)
                    returnVal = GetCoaxSerialNum();
                else
                    returnVal = GetMicrostripSerialNum();
                return returnVal;
            }
            set
            {
                // The value is stored on the AC kit entry, not on this connector, so it is not
                // among the values GetObjectData saves.
                if (Type == LineType.LINE_TYPE_COAX_F50 || Type == LineType.LINE_TYPE_COAX_F75)
                    SetCoaxSerialNum(value);
                else
                    SetMicrostripSerialNum(value);
            }
        }

        #endregion
    }

    /// <summary>
    /// Represents a port to be used when calibrating with an Electronic Calibration kit.
    /// </summary>
    [Serializable]
    class ACCalPort : CalPortBase, IACCalPort, ISerializable
    {
        private IACConnector connector;
        private LoadSelection loadSelection = LoadSelection.LoadTypeFixed;
        private ResponseCalType responseType = ResponseCalType.ResponseCalTypeSOL;


        public ACCalPort(IICommonRFCalParamAccess commonStruct)
            : base(commonStruct)
        {
            // Like SOLXCalPort, binds the new connector to commonStruct.SysCtrl.CalKitAccess, so
            // both must be non-null.
            Connector = new ACConnector(commonStruct.SysCtrl.CalKitAccess);
        } // constructor

        /// <summary>
        /// Restores the base flag, then the connector, load selection and response type. Any
        /// failure is swallowed and leaves the remaining fields at their defaults; the connector
        /// stays null if its entry cannot be read.
        /// </summary>
        protected ACCalPort(SerializationInfo info, StreamingContext context)
            :base(info,context)
        {
            try
            {
                connector = (IACConnector)info.GetValue("Connector", typeof(IACConnector));      
                loadSelection = (LoadSelection)info.GetValue("LoadSelection", typeof(LoadSelection));      
                responseType = (ResponseCalType)info.GetValue("ResponseType", typeof(ResponseCalType));      
                
            }
            catch (Exception)
            {
            }
        }
        #region ISerializable Members

        /// <summary>
        /// Writes the base entries first, then this port's own. Failures are swallowed instead of
        /// logged.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);

                info.AddValue("Connector", connector);
                info.AddValue("LoadSelection", loadSelection);
                info.AddValue("ResponseType", responseType);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region IACCalPort Members

        public LoadSelection LoadSelection
        {
            get { return loadSelection; }
            set { loadSelection = value; }
        }

        /// <summary>
        /// Returns the IACConnector associated with this ACCalPort.
        /// </summary>
        public IACConnector Connector
        {
            get
            {
                return  connector;
            }
            set
            {
                connector = value;
            }
        }

        public bool CheckIfLoadReqdInSlidingLoad(double startFreq)
        {
            // Uses the same strict comparison as the SOLX version, against the AC reference
            // model's SlidingLoadMinFreq.
            if (startFreq < Connector.ConnectorInfo.SlidingLoadMinFreq)
                return true;
            else
                return false;


        }
        #endregion

        public ResponseCalType ResponseType
        {
            get { return responseType; }
            // Unlike SOLXCalPort, this setter only stores the value and does not notify the
            // calibrator.
            set { responseType = value; }
        }
    }

    /// <summary>
    /// Represents a collection of IACCalPort items.
    /// </summary>
    [Serializable]
    class ACCalPortCollection : IACCalPortCollection, ISerializable
    {
        private List<IACCalPort> calPortList;

        public List<IACCalPort> CalPortList
        {
            get { return calPortList; }
            set { calPortList = value; }
        }

        /// <summary>
        /// Creates num ports sharing one commonStruct. A negative num makes the List constructor
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public ACCalPortCollection(int num, IICommonRFCalParamAccess commonStruct)
        {
            calPortList = new List<IACCalPort>(num);
            for (int k = 0; k < num; k++)
            {
                ACCalPort calPort = new ACCalPort(commonStruct);
                calPortList.Add((IACCalPort)calPort);
            } // for
        }
        protected ACCalPortCollection(SerializationInfo info, StreamingContext context)
        {

            try
            {
                // If reading fails, the exception is swallowed and calPortList keeps its default
                // null.
                calPortList = (List<IACCalPort>)info.GetValue("CalPortList", typeof(List<IACCalPort>));      
            }
            catch (Exception)
            {
            }
        }
        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Errors while adding the list are swallowed.
                info.AddValue("CalPortList", calPortList);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region IACCalPortCollection Members

        /// <summary>
        /// Indexer for the IACCalPortCollection. 
        /// </summary>
        public IACCalPort this[PortNumberEnum key]
        {
            get
            {
                // The PortNumberEnum value is cast to the list position; values outside 0..Count-1
                // throw ArgumentOutOfRangeException.
                return CalPortList[(int)key];
            }
            set
            {
                // Replaces an existing slot and cannot append.
                CalPortList[(int)key] = (IACCalPort)value;
            }
        }

        #endregion

        #region IEnumerable<IACCalPort> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator<IACCalPort> GetEnumerator()
        {
            return CalPortList.GetEnumerator();
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Gets the number of elements contained in the IACCalPortCollection .
        /// </summary>
        public int Count
        {
            get { return CalPortList.Count; }
        }

        #endregion
    }

    /// <summary>
    /// List of short models, one per port index, supporting copy from a clone and save and restore
    /// through ISerializable.
    /// </summary>
    [Serializable]
    class ShortModelCollection : IShortModelCollection, ISerializable
    {
        /// <summary>
        /// Position k holds the short model built for port index k when the counted constructor is
        /// used.
        /// </summary>
        private List<IShortModel> shortModelList;
        
        public ShortModelCollection()
        {
            // Goes through the property setter. The list starts empty, since the capacity of 2
            // only reserves space.
            ShortModelList = new List<IShortModel>(2);
        }

        /// <summary>
        /// Contructors calls ShortModel number of times depending upon the port specified.
        /// </summary>
        /// <param name="num">Number of ports. So for each we have 1 Short model</param>
        public ShortModelCollection(int num)
        {
            // Each model gets its list index as its constructor argument, so num = 2 yields
            // ShortModel(0) and ShortModel(1). A negative num throws ArgumentOutOfRangeException.
            shortModelList = new List<IShortModel>(num);
            for (int k = 0; k < num; k++)
            {
                ShortModel shortModel = new ShortModel(k);
                shortModelList.Add(shortModel);
            } // for

        }
		protected ShortModelCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Reads the list that GetObjectData wrote under "ShortModelList". A failure is
                // logged and rethrown.
                shortModelList = (List<IShortModel>)info.GetValue("ShortModelList", typeof(List<IShortModel>));      
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of ShortModelCollection", e);
                throw e;
            }
        }
        
        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The formatter serializes each short model in the list, so every element type
                // must be serializable.
                info.AddValue("ShortModelList", shortModelList);
            }
			catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of ShortModelCollection", e);
                throw e;
            }

        }
		#endregion


        /// <summary>
        /// Copies from the clone position by position, passing i as a boxed int key. It loops over
        /// this collection's count, so the clone needs at least as many entries. Every element must
        /// be a concrete ShortModel. Exceptions are logged and swallowed, which can leave earlier
        /// models copied and later ones unchanged.
        /// </summary>
        internal void InitializeFromClone(IShortModelCollection clone)
        {
            try
            {
                for (int i = 0; i < ShortModelList.Count; i++)
                {
                    ((ShortModel)shortModelList[i]).InitializeFromClone(clone[i]);
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of shortModelCollection.", e);
            }
        }



        /// <summary>
        /// Exposes the backing list itself. GetEnumerator and Count read the field directly, which
        /// is the same list.
        /// </summary>
        public List<IShortModel> ShortModelList
        {
            get { return shortModelList; }
            set
            {
                shortModelList = value;
            }
        }

        #region IShortModelCollection Members

        /// <summary>
        /// Indexer for the IShortModelCollection. 
        /// </summary>
        public IShortModel this[object key]
        {
            get
            {
                // The key must be a boxed int or a boxed int-based enum; other boxed types throw
                // InvalidCastException, and out-of-range values throw ArgumentOutOfRangeException.
                return ShortModelList[(int)key];
            }

            set
            {
                // Replaces an existing slot and cannot append.
                ShortModelList[(int)key] = value;
            }
        }

        #endregion

        #region IEnumerable<IShortModel> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator<IShortModel> GetEnumerator()
        {
            // Enumerates the live list, so adding or removing models during a foreach throws
            // InvalidOperationException.
            return shortModelList.GetEnumerator();
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Gets the number of elements contained in the ShortModelCollection.
        /// </summary>
        public int Count
        {
            get { return shortModelList.Count; }
        }

        #endregion
    }
}
