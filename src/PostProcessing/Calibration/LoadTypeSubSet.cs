using System;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// Holds the load type for one calibration set; changing it flags the calibration as changed on
    /// the parent.
    /// </summary>
    [Serializable]
    internal class LoadTypeSubSet : ObneTec.PostProcessing.Calibration.ILoadTypeSubSet, ISerializable
    {
        //key to tell you whether calA or CalB
        private ObneTec.MTEnum.CalNum key;
        /// <summary>
        /// Not serialized; set again through SetParent after loading.
        /// </summary>
        private IICommonRFCalParamAccess commonStruct;

        //the load type - for S01 to get the correct values,value held here - the actual value 
        //doesn't vary with loads etc. only the type.
        private ObneTec.MTEnum.LoadType loadType;


        /// <summary>
        /// Constructor
        /// </summary>
        public LoadTypeSubSet(ObneTec.MTEnum.CalNum key, IICommonRFCalParamAccess c)
        {
            this.key = key;
            commonStruct = c;
        }
        protected LoadTypeSubSet(SerializationInfo info, StreamingContext context)
        {
            try
            {
                loadType = (ObneTec.MTEnum.LoadType)info.GetValue("LoadType",
                    typeof(ObneTec.MTEnum.LoadType));
                key = (ObneTec.MTEnum.CalNum)info.GetValue("Key",
                    typeof(ObneTec.MTEnum.CalNum));
            }
            catch
            {
                throw;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("LoadType", loadType);
                info.AddValue("Key", key);
            }
            catch
            {
                throw;
            }
        }

        internal void SetParent(IICommonRFCalParamAccess c)
        {
            commonStruct = c;
        }
        /// <summary>
        /// Copies values only; the parent link is left as it was.
        /// </summary>
        internal void InitializeFromClone(ObneTec.PostProcessing.Calibration.ILoadTypeSubSet clone)
        {
            loadType = clone.LoadType;
            key = clone.CalNum;
        }


        public ObneTec.MTEnum.CalNum CalNum { get { return key; } }
        public ObneTec.MTEnum.LoadType LoadType
        {
            get
            {
                return loadType;
            }

            set
            {
                loadType = value;
                // Without a parent, for example during loading, the change raises no notification. With one, the
                // calibrator sets the measurements the cal needs again (fixed or sliding loads).
                if (commonStruct != null)
                {
                    commonStruct.SetActionNeeded((ushort)CalActionBitField.ActionFlag.ConfigureBitsNeeded);
                }
            }
        }
    }
}
