using System;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;
using ObneTec;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    #region SSSTRefModel
    /// <summary>
    /// Implementation of ISSSTRefModel
    /// </summary>
    [Serializable]
    internal class SSSTRefModel : ConnectorObjects, ISSSTRefModel, ISerializable
    {
        #region Contructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">Identification of the connector</param>
        /// <param name="s">Sex of the model</param>
        /// <param name="kitAccess">Access point for cal kits</param>
        public SSSTRefModel(CalKitConst.SSSTConnectorId id, MTEnum.ConnectorSex s, ICalKitAccessPoint kitAccess)
		{
			// KitAccessPoint must be set before the model is built, because the CoaxW1 branch
			// reads the W1 kit through it.
			KitAccessPoint = kitAccess;
            Sex = s;
            Id = id;
            //if sex is female connector then populate female offset shorts model
            if (s == MTEnum.ConnectorSex.Female)
            {
                // Female is the only sex tested here; any other value, male or not, gets the male
                // model.
                CreateFemaleModel(id);
            }
            //if male populate male offset shorts model
            else
            {
                CreateMaleModel(id);
            }
        }

        /// <summary>
        /// Constructor for serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected SSSTRefModel(SerializationInfo info, StreamingContext context)
        {
            // The inner catch swallows every read failure, so the outer catch never runs and its
            // log and rethrow are never reached. A stream missing any of the four entries gives a
            // partly restored object. Entries read after the failing one keep their defaults, and
            // shortsModel may stay null.
            try
            {
                try
                {
                    // KitAccessPoint is not stored, so it is null after deserialization until a
                    // caller assigns it. GetParentLabel, and so both label properties, would fail
                    // before that.
                    serialNumber = info.GetString("Serial");
                    shortsModel = (IShortModelCollection)info.GetValue("ShortModels", typeof(IShortModelCollection));
                    id = (CalKitConst.SSSTConnectorId)info.GetValue("Id", typeof(CalKitConst.SSSTConnectorId));
                    sex = (MTEnum.ConnectorSex)info.GetValue("Sex", typeof(MTEnum.ConnectorSex));
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of W1RefModel.", ex);

                throw;
            }
        }
        #endregion 

        #region Serialization
        /// <summary>
        /// Get the requested values from the file for serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The inner catch swallows every write failure, so a failed AddValue leaves later keys
            // unwritten. On reading back, those keys then fall into the silent catch of the
            // serialization constructor.
            try
            {
                try
                {
                    info.AddValue("Serial", serialNumber);
                    // The stored collection is the one the model holds. For CoaxW1 that can be the
                    // W1 kit's own OffsetShorts, which is then serialized as part of this model.
                    info.AddValue("ShortModels", shortsModel);
                    info.AddValue("Id", id);
                    info.AddValue("Sex", Sex);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of W1RefModel.", ex);
                throw ex;
            }
        }
        #endregion

        #region ISSSTRefModel Methods
        /// <summary>
        /// Copy values to clone
        /// </summary>
        /// <param name="clone">SSST model to clone</param>
        internal void InitializeFromClone(ISSSTRefModel clone)
        {
            // Only the short models and the sex are copied. Id, serial number and kit access stay
            // as they were on this instance. A failed cast or copy is logged and not rethrown, so
            // the caller cannot tell the copy was skipped.
            try
            {
                ((ShortModelCollection)shortsModel).InitializeFromClone(clone.ShortsModel);
                sex = clone.Sex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SOLXREFModel.", ex);
            }
        }

        /// <summary>
        /// Returns the label of the cal kit SSST model is associated with
        /// </summary>
        /// <returns>Label</returns>
        private string GetParentLabel()
        {
            // The split relies on enum order: every id below Microstrip12mm counts as coaxial. New
            // ids must be placed on the correct side of Microstrip12mm.
            string label = "";
            //if id is coax test port all coaxial have a label
            if (id < CalKitConst.SSSTConnectorId.Microstrip12mm)
            {
                // The label comes from the kit lookup, not from a stored value. It follows later
                // changes to the kit and needs a valid KitAccessPoint every time it is read.
                ICalKit ck = KitAccessPoint.SSSTCoaxKits[Id];
                label = ck.Label;
            }
            //if id is a microstrip test port
            else
            {
                ICalKit ck = KitAccessPoint.SSSTMicrostripKits[Id];
                label = ck.Label;
            }
            return label;
        }

        /// <summary>
        /// Label of test port
        /// </summary>
        public string TestPortLabel
        {
            // The test port takes the opposite gender from the model. A female model is shown as
            // "(M)" and a male one as "(F)". Label below keeps the model's own gender.
            get
            {
                //if female
                if (Sex == MTEnum.ConnectorSex.Female)
                {
                    return GetParentLabel() + "(M)";
                }
                //if male
                else if (Sex == MTEnum.ConnectorSex.Male)
                {
                    return GetParentLabel() + "(F)";
                }
                else
                {
                    // A sex that is neither female nor male gets the bare kit label with no gender
                    // suffix.
                    return GetParentLabel();
                }

            }
        }

        /// <summary>
        /// Label for connector (gender reversed from test port)
        /// </summary>
        public string Label
        {
            get
            {
                //if female
                if (Sex == MTEnum.ConnectorSex.Female)
                {
                    return GetParentLabel() + "(F)";
                }
                //if male
                else if (Sex == MTEnum.ConnectorSex.Male)
                {
                    return GetParentLabel() + "(M)";
                }
                else
                {
                    return GetParentLabel();
                }
            }
        }

        /// <summary>
        /// Identification of based model connector
        /// </summary>
        public CalKitConst.SSSTConnectorId Id
        {
            get { return id; }
            set { id = value; }
        } private CalKitConst.SSSTConnectorId id;

        /// <summary>
        /// Create the offset short model for the connector 
        /// </summary>
        private void CreateFemaleModel(CalKitConst.SSSTConnectorId id)
        {
            // Only CoaxW1 takes its shorts from a kit. Every other id gets three zeroed offset
            // shorts with no kit data.
            switch (id)
            {
                //if W1
                case CalKitConst.SSSTConnectorId.CoaxW1:
                    // The kit's collection is assigned without copying it. Edits made through
                    // ShortsModel then change the W1 kit's female model too.
                    ShortsModel = KitAccessPoint.W1Kit.FemaleModel.OffsetShorts;
                    break;

                default:
                    // Three entries are created. The indexes 0 to 2 below assume the collection is
                    // built with that count.
                    ShortsModel = new ShortModelCollection(3);
                    ShortsModel[0].Inductance0 = 0;
                    ShortsModel[0].Inductance1 = 0;
                    ShortsModel[0].Inductance2 = 0;
                    ShortsModel[0].Inductance3 = 0;
                    ShortsModel[0].Length = 0;
                    // Only the female default sets Color to Black. The male default leaves each
                    // entry's Color as constructed.
                    ShortsModel[0].Color = MTEnum.CalKitColor.Black;

                    ShortsModel[1].Inductance0 = 0;
                    ShortsModel[1].Inductance1 = 0;
                    ShortsModel[1].Inductance2 = 0;
                    ShortsModel[1].Inductance3 = 0;
                    ShortsModel[1].Length = 0;
                    ShortsModel[1].Color = MTEnum.CalKitColor.Black;

                    ShortsModel[2].Inductance0 = 0;
                    ShortsModel[2].Inductance1 = 0;
                    ShortsModel[2].Inductance2 = 0;
                    ShortsModel[2].Inductance3 = 0;
                    ShortsModel[2].Length = 0;
                    ShortsModel[2].Color = MTEnum.CalKitColor.Black;
                    break;
            }
        }

        /// <summary>
        /// Create the offset short model for the connector 
        /// </summary>
        /// <param name="id">Identification of the connector</param>
        private void CreateMaleModel(CalKitConst.SSSTConnectorId id)
        {
            switch (id)
            {
                //if W1
                case CalKitConst.SSSTConnectorId.CoaxW1:
                    // Shared reference as in the female case. Edits through ShortsModel also
                    // change the W1 kit's male model.
                    ShortsModel = KitAccessPoint.W1Kit.MaleModel.OffsetShorts;
                    break;

                default:
                    ShortsModel = new ShortModelCollection(3);
                    ShortsModel[0].Inductance0 = 0;
                    ShortsModel[0].Inductance1 = 0;
                    ShortsModel[0].Inductance2 = 0;
                    ShortsModel[0].Inductance3 = 0;
                    ShortsModel[0].Length = 0;

                    ShortsModel[1].Inductance0 = 0;
                    ShortsModel[1].Inductance1 = 0;
                    ShortsModel[1].Inductance2 = 0;
                    ShortsModel[1].Inductance3 = 0;
                    ShortsModel[1].Length = 0;

                    ShortsModel[2].Inductance0 = 0;
                    ShortsModel[2].Inductance1 = 0;
                    ShortsModel[2].Inductance2 = 0;
                    ShortsModel[2].Inductance3 = 0;
                    ShortsModel[2].Length = 0;
                    break;
            }
        }

        /// <summary>
        /// Restore factory coefficients
        /// </summary>
        public void RestoreFactoryCoef(CalKitConst.SSSTConnectorId id, MTEnum.ConnectorSex connectorSex)
        {
            //if female connector
            if (connectorSex == MTEnum.ConnectorSex.Female)
            {
                //Create female model
                CreateFemaleModel(id);
            }
            //if male connector
            else
            {
                //Create male model
                CreateMaleModel(id);
            }
        }


        /// <summary>
        /// Models associated with connector
        /// </summary>
        public IShortModelCollection ShortsModel
        {
            get { return shortsModel; }
            set { shortsModel = value; }
        } private IShortModelCollection shortsModel;

        /// <summary>
        /// Serial number of cal kit
        /// </summary>
        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        } private string serialNumber = "XXXXXX";

        /// <summary>
        /// Gender of model
        /// </summary>
        public MTEnum.ConnectorSex Sex
        {
            get { return sex; }
            set { sex = value; }
        }private MTEnum.ConnectorSex sex;
        #endregion
    }

    /// <summary>
    /// An SSST connector is defined by the Cal kit it resides in, the line type and the sex
    /// </summary>
    [Serializable]
    internal class SSSTConnector : ConnectorObjects, ISSSTConnector, ISerializable
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="kit">Cal kit the connector resides in</param>
        internal SSSTConnector(ICalKitAccessPoint kit) : base(kit) { }

        /// <summary>
        /// Constructor for serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected SSSTConnector(SerializationInfo info, StreamingContext context)
        {
            // Unlike the ref model, any read failure here is logged and rethrown, so a partly read
            // connector is never returned.
            try
            {
                // The raw field is set, not the ConnectorType setter. The line type comes from the
                // stream and is not recomputed from the id.
                connectorType = (CalKitConst.SSSTConnectorId)info.GetValue("ConnectorType", typeof(CalKitConst.SSSTConnectorId));
                sex = (MTEnum.ConnectorSex)info.GetValue("Sex", typeof(MTEnum.ConnectorSex));
                type = (MTEnum.LineType)info.GetValue("LineType", typeof(MTEnum.LineType));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SSSTConnector.", ex);
                throw;
            }
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Get the requested values from the file for serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("ConnectorType", connectorType);
                info.AddValue("Sex", sex);
                info.AddValue("LineType", type);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSSTConnector.", ex);
                throw ex;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Line type of connector
        /// </summary>
        MTEnum.LineType Type
        {
            get { return type; }
            set { type = value; }
        } MTEnum.LineType type = MTEnum.LineType.Coaxial;
        
        /// <summary>
        /// Determine what the spec of a coax model of given sex
        /// </summary>
        /// <returns>Connector information</returns>
        private ISSSTRefModel GetCoaxModel()
        {
            //if gender of connector is female
            if (ConnectorSex == MTEnum.ConnectorSex.Female)
            {
                // Only female is tested; any other sex returns the kit's male model.
                return KitAccessPoint.SSSTCoaxKits[connectorType].FemaleModel;
            }
            else
            {
                return KitAccessPoint.SSSTCoaxKits[connectorType].MaleModel;
            }
        }
        /// <summary>
        /// Determine what the spec of a microstrip model
        /// </summary>
        /// <returns>Connector information</returns>
        private ISSSTRefModel GetMicrostripModel()
        {
            // Microstrip kits hold one model with no gender, so ConnectorSex is ignored here.
            return KitAccessPoint.SSSTMicrostripKits[connectorType].Model;
        }

        /// <summary>
        /// Get model information for the connector
        /// </summary>
        public ISSSTRefModel ConnectorInfo
        {
            get
            {
                //if coaxial connector
                if (Type == MTEnum.LineType.Coaxial || Type == MTEnum.LineType.ThickFilmCoax)
                {
                    return GetCoaxModel();
                }
                //if microstrip connector
                else
                {
                    return GetMicrostripModel();
                }

            }
        }

        /// <summary>
        /// Gender of the connector
        /// </summary>
        public MTEnum.ConnectorSex ConnectorSex
        {
            get { return sex; }
            set { sex = value; }
        } private MTEnum.ConnectorSex sex = MTEnum.ConnectorSex.Female;

        /// <summary>
        /// Type of connector
        /// </summary>
        public CalKitConst.SSSTConnectorId ConnectorType
        {
            get { return connectorType; }
            set
            {
                // Setting the id also resets the line type, so set ConnectorType before anything
                // that reads Type. The split follows the same Microstrip12mm enum order as
                // GetParentLabel.
                connectorType = value;
                if (value < CalKitConst.SSSTConnectorId.Microstrip12mm)
                    type = MTEnum.LineType.Coaxial;
                else
                    type = MTEnum.LineType.Microstrip;
            }
            
        } private CalKitConst.SSSTConnectorId connectorType;

        /// <summary>
        /// Serial number of calkit
        /// </summary>
        /// <returns></returns>
        private string GetCoaxSerialNum()
        {
            return KitAccessPoint.SSSTCoaxKits[connectorType].SerialNumber;
        }
        private string GetMicrostripSerialNum()
        {
            return KitAccessPoint.SSSTMicrostripKits[connectorType].SerialNumber;
        }

        /// <summary>
        /// Serial number of cal kit
        /// </summary>
        /// <param name="val"></param>
        private void SetCoaxSerialNum(string val)
        {
            KitAccessPoint.SSSTCoaxKits[connectorType].SerialNumber = val;
        }

        private void SetMicrostripSerialNum(string val)
        {
            KitAccessPoint.SSSTMicrostripKits[connectorType].SerialNumber = val;
        }

        /// <summary>
        /// The serial number lives in the shared kit, not on the connector. Setting it changes the
        /// kit entry for this id and so affects every port that uses that kit.
        /// </summary>
        public string SerialNum
        {
            get
            {
                //if coaxial connector
                if (Type == MTEnum.LineType.Coaxial || Type == MTEnum.LineType.ThickFilmCoax)
                {
                    return GetCoaxSerialNum();
                }
                else
                {
                    return GetMicrostripSerialNum();
                }
            }
            set
            {
                //if coaxial connector
                if (Type == MTEnum.LineType.Coaxial || Type == MTEnum.LineType.ThickFilmCoax)
                {
                    SetCoaxSerialNum(value);
                }
                else
                {
                    SetMicrostripSerialNum(value);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Stores data associated with SSST calibration
    /// </summary>
    [Serializable]
    internal class SSSTCalPort : CalPortBase, ISSSTCalPort, ICalPort
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commonStruct">Common parameters of the cal port</param>
        public SSSTCalPort(IICommonRFCalParamAccess commonStruct) : base (commonStruct)
        {
            // The connector starts female and coaxial, with a default id, until it is configured.
            Connector = new SSSTConnector(commonStruct.SysCtrl.CalKitAccess);
        }

        /// <summary>
        /// Constructor for serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected SSSTCalPort(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            try
            {
                // A read failure is logged and swallowed, unlike the connector's. Fields after the
                // failing entry keep their defaults, and the port is returned anyway.
                connector = (ISSSTConnector)info.GetValue("Connector", typeof(ISSSTConnector));
                loadSelection = (MTEnum.LoadSelection)info.GetValue("LoadSelection", typeof(MTEnum.LoadSelection));
                responseType = (MTEnum.ResponseCalType)info.GetValue("ResponseType", typeof(MTEnum.ResponseCalType));
            }
            catch(Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SSSTXCalPort Serialization", ex);
            }
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Get the requested values from the file for serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The base data is written first, to match the base deserialization constructor
                // that runs before these reads.
                base.GetObjectData(info, context);
                info.AddValue("Connector", connector);
                info.AddValue("LoadSelection", loadSelection);
                info.AddValue("ResponseType", responseType);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSSTCalPort", ex);
                throw;
            }
        }
        #endregion

        #region ISSSTCalPort Implementation
        /// <summary>
        /// Load/thru of SSST selected
        /// </summary>
        public MTEnum.LoadSelection LoadSelection
        {
            get { return loadSelection; }
            set { loadSelection = value; }
        } private MTEnum.LoadSelection loadSelection = MTEnum.LoadSelection.Thru;

        /// <summary>
        /// Information on connector
        /// </summary>
        public ISSSTConnector Connector
        {
            get { return connector; }
            set { connector = value; }
        } ISSSTConnector connector;

        /// <summary>
        /// Calerator this port belongs to
        /// </summary>
        internal ObneTec.PostProcessing.IRFCalibrator Calibrator { get { return CommonStruct.Parent; } }

        public MTEnum.ResponseCalType ResponseType
        {
            get { return responseType; }
            set
            {
                // Every assignment flags that the cal kit selection must be revisited, even when
                // the value is unchanged. It casts Parent to RFCalibrator, so any other parent
                // type throws.
                responseType = value;
                ((RFCalibrator)CommonStruct.Parent).SetActionNeeded(PortCalState.PortCalStateMustVerify);
            }
        } private MTEnum.ResponseCalType responseType = MTEnum.ResponseCalType.Both;
        #endregion
    }
    #endregion
}
