/*
 * Holds one calibration kit's label, serial number and model string, plus an in-use flag, and
 * carries them through binary serialization and cloning. The three strings move together in the
 * deserialization constructor, GetObjectData and InitializeFromClone, so a new string field has to
 * be added to all three to survive a round trip. InUse and the parent access point are not written
 * out.
 */
namespace VallaLio.Impl.PostProcessing.Calibration
{
    #region using clauses
 
    using System;
    using System.Runtime.Serialization;
    using ObneTec.PostProcessing.Calibration;
    using ObneTec;
    #endregion

    /// <summary>
    /// Lists ISerializable again although ConnectorObjects implements it explicitly, so the runtime
    /// maps ISerializable.GetObjectData to the public virtual method below and not to the empty
    /// base one.
    /// </summary>
    [Serializable]
    internal class CalKit : ConnectorObjects, ICalKit, ISerializable
    {

        #region overriden functions
   
        /// <summary>
        /// initialise a CalKit object
        /// </summary>
        /// <param name="kit"> parent kit access point</param>
        public CalKit(ICalKitAccessPoint kit) : base(kit)
        {
        }

        /// <summary>
        /// deserializatoin constructor
        /// </summary>
        /// <param name="info">added object </param>
        /// <param name="context">streaming context</param>
        protected CalKit(SerializationInfo info, StreamingContext context)
        {
            // Reads only the three strings GetObjectData writes, under the same keys. The implicit
            // parameterless base constructor leaves KitAccessPoint null, and the field initializer
            // leaves InUse false.
            try
            {
                this.label = info.GetString("Label");
                this.serialNumber = info.GetString("SerialNumber");
                this.modelStr = info.GetString("ModelStr");
                
            }
            catch (Exception e)
            {
                // A missing key is logged and rethrown, so deserialization fails instead of
                // producing a partly filled kit.
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of CalKit" , e);
                throw e;
            }
        }

        /// <summary>
        /// serialize function
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Derived kits can override this to add values; keys must match the deserialization
            // constructor.
            try
            {
                info.AddValue("Label", this.label);
                info.AddValue("SerialNumber", this.serialNumber);
                info.AddValue("ModelStr", this.modelStr);
                
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of CalKit", e);
                throw e;
            }
        }

        /// <summary>
        /// Copies label, then model, then serial from another kit.
        /// </summary>
        public virtual void InitializeFromClone(ICalKit clone)
        {
            try
            {
                this.label = clone.Label;
                this.modelStr = clone.ModelStr;
                this.serialNumber = clone.SerialNumber;
               

            }
            catch (Exception e)
            {
                // Failures are only logged, not rethrown, so the caller is not told and any
                // strings copied before the failure stay changed.
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of CalKit.", e);
            }
        }

        #endregion

        #region local variables

        /// <summary>
        /// Neither serialized nor cloned, so it is false after deserialization.
        /// </summary>
        private bool bInUse = false; 
        private string label = "";
        private string serialNumber = "XXXXXX";
        private string modelStr = "XXXXXX";

        #endregion
        
        /// <summary>
        /// connector label
        /// </summary>
        public string Label
        {
            get
            {
               return this.label; 
            }
            set
            {
                this.label = value;
            }
        }

        /// <summary>
        /// connector serial number
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return this.serialNumber;
            }
            set
            {
                this.serialNumber = value;
            }
        }

        /// <summary>
        /// connector Model number
        /// </summary>
        public string ModelStr
        {
            get
            {
                return this.modelStr;
            }
            set
            {
                this.modelStr = value;
            }
        }

        /// <summary>
        /// True if in use
        /// </summary>
        public bool InUse
        {

            get
            {
                return this.bInUse;
            }
            set
            {
                this.bInUse = value;
            }
            
        }
    
    }
}
