/*
 * Stores the settings of one two-port calibration set, CalA or CalB: the transmission port pair,
 * the two-port cal type, the load type and whether the set is used. It holds a reference to the
 * shared calibration parameter object and reaches system control and configuration through it.
 * Setting CalType through that object flags the change. For the NIVNA_1002 model's CalA with the
 * external ports test set off, it also updates the main cal type. Serialization stores the five
 * value fields by name but not the parent, which SetParent restores afterwards.
 */
using System;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    internal class TwoPortCalSubSet : ObneTec.PostProcessing.Calibration.ITwoPortCalSubSet, ISerializable
    {
        //key to tell you whether calA or CalB
        private ObneTec.MTEnum.CalNum key;
        //using external test sets - calB can be used.
        private bool isUsed;
        //this data is shared between both cal sets - need to know the commonStruct to check whether
        //external test sets are used, need to set the cal type on commontype and actionNeeded.
        private IICommonRFCalParamAccess commonStruct;

        //the portselection for the particular calset
        private ObneTec.MTEnum.TransmissionPort port = ObneTec.MTEnum.TransmissionPort.Port12;
        //response, response with isolation, SOLT..this type.
        private ObneTec.MTEnum.TwoPortCalType calType = ObneTec.MTEnum.TwoPortCalType.TransmissionNormalization;
        //the load type - for S01 to get the correct values,value held here - the actual value 
        //doesn't vary with loads etc. only the type.
        private ObneTec.MTEnum.LoadType loadType;


        /// <summary>
        /// Set from the constructor argument and used there to choose the cal type override.
        /// </summary>
        private ObneTec.MTEnum.NIVNAModel m_NIVNAModel = ObneTec.MTEnum.NIVNAModel.Unknown;

        /// <summary>
        /// Constructor
        /// </summary>
        public TwoPortCalSubSet(ObneTec.MTEnum.CalNum key, ObneTec.MTEnum.TransmissionPort p,
            ObneTec.MTEnum.TwoPortCalType type, bool used, IICommonRFCalParamAccess c, ObneTec.MTEnum.NIVNAModel enumNIVNAModel)
        {
            this.key = key;
            port = p;
            calType = type;
            isUsed = used;
            commonStruct = c;
            m_NIVNAModel = enumNIVNAModel;
            // The model overrides the type argument: NIVNA_1002T4P forces ThruNormalization and
            // NIVNA_1002 forces TransmissionNormalization, while any other model keeps the type
            // passed in.
            if (m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.NIVNA_1002T4P)
                calType = ObneTec.MTEnum.TwoPortCalType.ThruNormalization;
            else if (m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.NIVNA_1002)
                calType = ObneTec.MTEnum.TwoPortCalType.TransmissionNormalization;
        }

        protected TwoPortCalSubSet(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Keys must match those written in GetObjectData; a key that is not present makes
                // GetValue throw SerializationException, which is rethrown.
                port = (ObneTec.MTEnum.TransmissionPort)info.GetValue("Port", typeof(ObneTec.MTEnum.TransmissionPort));
                calType = (ObneTec.MTEnum.TwoPortCalType)info.GetValue("CalType", typeof(ObneTec.MTEnum.TwoPortCalType));
                isUsed = info.GetBoolean("IsUsed");
                loadType = (ObneTec.MTEnum.LoadType)info.GetValue("LoadType", typeof(ObneTec.MTEnum.LoadType));
                key = (ObneTec.MTEnum.CalNum)info.GetValue("Key", typeof(ObneTec.MTEnum.CalNum));
                if (m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.NIVNA_1002T4P)
                    calType = ObneTec.MTEnum.TwoPortCalType.ThruNormalization;
                else if (m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.NIVNA_1002)
                    calType = ObneTec.MTEnum.TwoPortCalType.TransmissionNormalization;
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
                // Parent and model are not written, so a loaded instance has no parent until
                // SetParent is called.
                info.AddValue("Port", port);
                info.AddValue("CalType", calType);
                info.AddValue("IsUsed", isUsed);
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
        /// Copies every serialized value field from another subset but leaves parent and model
        /// untouched; because clone.IsUsed goes through its getter, a used CalB clone copies false
        /// while its external ports test set is off.
        /// </summary>
        internal void InitializeFromClone(ObneTec.PostProcessing.Calibration.ITwoPortCalSubSet clone)
        {
            isUsed = clone.IsUsed;
            port = clone.PortSelection;
            calType = clone.CalType;
            loadType = clone.LoadType;
            key = clone.CalNum;
        }

        public ObneTec.MTEnum.CalNum CalNum { get { return key; } }
        /// <summary>
        /// Changing the port pair raises no action flag; the collection's SetCalAPort recomputes
        /// the outer port selection itself after setting it.
        /// </summary>
        public ObneTec.MTEnum.TransmissionPort PortSelection
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
            }
        }
        public ObneTec.MTEnum.TwoPortCalType CalType
        {
            get
            {
                return calType;
            }
            set
            {
                calType = value;
                // Without a parent only the field changes, so setup and loading can assign the
                // type with no side effects.
                if (commonStruct != null)
                {
                    // Uses the model reported by system control, not the one stored in
                    // m_NIVNAModel.
                    if ((SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.NIVNA_1002)
                        && 
                        CalNum == ObneTec.MTEnum.CalNum.CalA)
                    {
                        //Internal 4 port calb does not exist - rather like 
                        //old scpi command maintaining two cal types - one for cala and one for calb
                        if (!SysConfig.IsExternalPortsTestSetOn)
                            commonStruct.SetMainCalType(HelperFunctions.ConvertTwoPortCalTypeToCalType(calType), false);
                    }
                    // Flagged on every assignment while a parent exists, even when the value did
                    // not change.
                    commonStruct.SetActionNeeded((int)ObneTec.MTEnum.ActionNeededBits.CalChanged);
                }

            }
        }
        /// <summary>
        /// Reads through commonStruct, so it needs a parent; the IsUsed getter reaches it for a
        /// CalB flagged as used.
        /// </summary>
        private ObneTec.ISystemControl SysCtrl
        {
            get
            {
                return commonStruct.ChannelComponents.SysControl;

            }
        }
        private ObneTec.ISystemConfiguration SysConfig
        {
            get
            {
                return SysCtrl.Configuration;

            }
        }
        public bool IsUsed
        {
            get
            {
                // A used CalB counts only while the external ports test set is on, and a null
                // configuration returns the stored flag. The flag itself is kept, so turning the
                // test set on later makes it count again.
                if (CalNum == ObneTec.MTEnum.CalNum.CalB && isUsed)
                {
                    if (SysConfig != null && (!SysConfig.IsExternalPortsTestSetOn))
                        return false;
                    else return isUsed;
                }
                else return isUsed;
            }
            internal set
            {
                isUsed = value;
            }
        }
        /// <summary>
        /// Unlike CalType, setting the load type raises no action flag.
        /// </summary>
        public ObneTec.MTEnum.LoadType LoadType
        {
            get
            {
                return loadType;
            }
            set
            {
                loadType = value;
            }
        }

    }
}
