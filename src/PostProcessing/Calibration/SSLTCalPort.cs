/*
 * Per-port settings for an SSLT calibration: the connector, the load selection, the load type and
 * the response calibration type, on top of CalPortBase and its shared parameter object. The
 * constructor creates a connector bound to the kit access point reached through that object's
 * SysCtrl. After deserialization, the owning collection's AssignCommonStruct sets the port's
 * parameter object and the connector's kit access point again. Setting ResponseType also notifies
 * the parent calibrator. CheckIfLoadReqdInSlidingLoad compares a start frequency with the minimum
 * sliding-load frequency of the connector's reference model.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;
using ObneTec.MTEnum;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// This class contains information about what cal kit and what cal kit model is
    /// being used for the current port for a given SX SSLT cal kit class
    /// this class contains the implementation for response 1port, 2port and slidingload calibration
    /// which are the only available doubptcalibrations available for SX SSLT calibration
    /// </summary>
    [Serializable]
    internal class SSLTCalPort : CalPortBase, ISSLTCalPort
    {
        ISSLTConnector connector;
        LoadType loadType;
        /// <summary>
        /// These defaults apply only to newly built ports; the deserialization constructor
        /// overwrites both.
        /// </summary>
        LoadSelection loadSelection = LoadSelection.Medium;
        ResponseCalType responseType = ResponseCalType.THRU;

        /// <summary>
        /// Constructor
        /// </summary>
        public SSLTCalPort(IICommonRFCalParamAccess commonStruct) : base (commonStruct)
        {
            this.Connector = new SSLTConnector(commonStruct.SysCtrl.CalKitAccess);
        }
        
        #region Serialization
        /// <summary>
        /// Deserialization constructor
        /// </summary>
        protected SSLTCalPort(SerializationInfo info, StreamingContext context) : base (info, context)
        {
            // Base fields are restored by the base constructor before this body runs, which
            // matches the write order in GetObjectData.
            try
            {
                this.connector = (ISSLTConnector)info.GetValue("Connector", typeof(ISSLTConnector));
                this.loadSelection = (LoadSelection)info.GetValue("LoadSelection", typeof(LoadSelection));
                this.responseType = (ResponseCalType)info.GetValue("ResponseType", typeof(ResponseCalType));

                // LoadType has its own try block, so data saved without the "LoadType" key still
                // loads and loadType keeps its default value.
                try
                {
                    this.loadType = (LoadType)info.GetValue("LoadType", typeof(LoadType));
                }
                catch (Exception) { }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SSLTXCalPort Serialization", e);
                throw;
            }
        }

        /// <summary>
        /// Local function for ISerializable
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Base data is written first, and the fields of this class follow under their own
                // keys.
                base.GetObjectData(info, context);
                info.AddValue("Connector", this.connector);
                info.AddValue("LoadSelection", this.loadSelection);
                info.AddValue("ResponseType", this.responseType);

                // Guarded separately, just like the read side, so a failure here does not stop the
                // rest of the object from being saved.
                try
                {
                    info.AddValue("LoadType", this.loadType);
                }
                catch (Exception) { }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSLTCalPort", e);
                throw;
            }
        }
        #endregion
        
        #region ISSLTCalPort Implementation
        public LoadSelection LoadSelection
        {
            get { return loadSelection; }
            set { loadSelection = value; }
        }
        
        public ISSLTConnector Connector
        {
            get { return connector; }
            set { connector = value; }
        }
        #endregion
        
        /// <summary>
        /// Returns true only when the start frequency is below the connector model's sliding-load
        /// minimum. For example, with a minimum of 2e9, a start of 1.5e9 gives true and a start of
        /// exactly 2e9 gives false.
        /// </summary>
        public bool CheckIfLoadReqdInSlidingLoad(double startFreq)
        {
            if (startFreq < Connector.ConnectorInfo.SlidingLoadMinFreq)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        internal ObneTec.PostProcessing.IRFCalibrator Calibrator
        {
            // Reads the parent through the shared parameter object, which must be set.
            get { return this.commonStruct.Parent; }
        }

        public ResponseCalType ResponseType
        {
            get { return responseType; }
            set 
            {
                // The value is stored before the parent is notified; the parent must actually be
                // an RFCalibrator, or the cast throws InvalidCastException after the new value has
                // already taken effect.
                this.responseType = value;
                ((RFCalibrator)CommonStruct.Parent).SetActionNeeded(4);
            }
        }

        public LoadType LoadType
        {
            get { return loadType; }
            set { loadType = value; }
        }
    }
}
