/*
 * Records which SSLT kit entry and which sex one port's connector uses, and resolves the matching
 * reference model and serial number through the kit access point. Setting ConnectorType also sets
 * the line type: ids below SMA count as coax and the others as microstrip. ConnectorInfo and
 * SerialNum follow the line type to the coax or microstrip kit table, and for coax the sex then
 * picks the female or male model. Serialization stores the id, the sex and the line type but not
 * the kit access point, which the owner has to assign again.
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
    /// being used for the current port for a given SSLT cal kit.
    /// </summary>
    [Serializable]
    internal class SSLTConnector : ConnectorObjects, ISSLTConnector
    {
        CalKitConst.SSLTConnectorId connectorType;
        /// <summary>
        /// A new connector starts as female coax, so lookups use the coax table until ConnectorType
        /// is set.
        /// </summary>
        ConnectorSex sex = ConnectorSex.Female;
        LineType type = LineType.MaleCoax;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="kit"></param>
        internal SSLTConnector(ICalKitAccessPoint kit) : base(kit)
        {            
        }
        
        #region Serialization
        /// <summary>
        /// Deserialization Constructor
        /// </summary>
        protected SSLTConnector(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The saved line type is restored directly rather than derived again from the id.
                this.connectorType = (CalKitConst.SSLTConnectorId)info.GetValue("ConnectorType", typeof(CalKitConst.SSLTConnectorId));
                this.sex = (ConnectorSex)info.GetValue("Sex", typeof(ConnectorSex));
                this.type = (LineType)info.GetValue("LineType", typeof(LineType));
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SSLTConnector.", e);
                throw;
            }
        }

        /// <summary>
        /// Local function for ISerializable
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The kit access point is not written, so after a round trip lookups depend on
                // KitAccessPoint being set again.
                info.AddValue("ConnectorType", this.connectorType);
                info.AddValue("Sex", this.sex);
                info.AddValue("LineType", this.type);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSLTConnector.", e);
                throw e;
            }
        }
        #endregion

        /// <summary>
        /// Private; it is the line type behind the coax/microstrip choice in ConnectorInfo and
        /// SerialNum.
        /// </summary>
        private LineType Type
        {
            get { return type; }
            set { type = value; }
        }

        private ISSLTRefModel GetCoaxModel()
        {
            // Only Female selects the female model; any other sex value falls through to the male
            // model.
            if (ConnectorSex == ConnectorSex.Female)
            {
                return KitAccessPoint.SSLTCoaxKits[connectorType].FemaleModel;
            }
            else
            {
                return KitAccessPoint.SSLTCoaxKits[connectorType].MaleModel;
            }
        }

        private ISSLTRefModel GetMicrostripModel()
        {
            // Microstrip kit entries have a single Model, so the sex plays no part here.
            return KitAccessPoint.SSLTMicrostripKits[connectorType].Model;
        }

        public ISSLTRefModel ConnectorInfo
        {
            get
            {
                // FemaleCoax is also treated as coax, although the ConnectorType setter itself
                // only assigns MaleCoax or Microstrip.
                if(Type == LineType.MaleCoax || Type == LineType.FemaleCoax)
                    return GetCoaxModel();
                else
                    return GetMicrostripModel();
            }
        }

        public ConnectorSex ConnectorSex
        {
            get { return sex; }
            set { sex = value; }
        }

        public CalKitConst.SSLTConnectorId ConnectorType
        {
            get { return connectorType; }
            
            set 
            {
                connectorType = value;
                // Depends on the enum order: ids before SMA are coax, and SMA and every id after
                // it are microstrip. SSLTRefModel.GetParentLabel uses the same split.
                if (value < CalKitConst.SSLTConnectorId.SMA)
                {
                    type = LineType.MaleCoax;
                }
                else
                {
                    // Writing through the property has the same effect as writing the field in the
                    // coax branch.
                    Type = LineType.Microstrip;
                }
            }
        }

        private string GetCoaxSerialNum()
        {
            return KitAccessPoint.SSLTCoaxKits[connectorType].SerialNumber;
        }
        
        private string GetMicrostripSerialNum()
        {
            return KitAccessPoint.SSLTMicrostripKits[connectorType].SerialNumber;
        }

        private void SetCoaxSerialNum(string val)
        {
            // The serial number is stored on the shared kit entry, so changing it affects every
            // connector that uses the same id.
            KitAccessPoint.SSLTCoaxKits[connectorType].SerialNumber = val;
        }
        
        private void SetMicrostripSerialNum(string val)
        {
            KitAccessPoint.SSLTMicrostripKits[connectorType].SerialNumber = val;
        }

        /// <summary>
        /// Reads and writes the kit table's serial number, chosen by line type, rather than a field
        /// of this connector.
        /// </summary>
        public string SerialNum
        {
            get
            {
                if (Type == LineType.MaleCoax || Type == LineType.FemaleCoax)
                    return GetCoaxSerialNum();
                else
                    return GetMicrostripSerialNum();

            }
            set
            {
                if (Type == LineType.MaleCoax || Type == LineType.FemaleCoax)
                    SetCoaxSerialNum(value);
                else
                    SetMicrostripSerialNum(value);
            }
        }
    }
}
