/*
 * Keeps one MicrostripKit per MicrostripKitId in a dictionary, filled for ids 0 through 10 at
 * construction, with every kit sharing the same access point. Callers read or replace kits through
 * the indexer or the Kits dictionary itself, and InitializeFromClone copies another collection's
 * kits into the existing objects one id at a time. The whole dictionary is serialized as a single
 * value.
 */
using System;
using System.Collections.Generic;
using ObneTec.PostProcessing.Calibration;
using MicrostripKitId = ObneTec.PostProcessing.Calibration.CalKitConst.MicrostripKitId;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable()]
    class MicrostripKitCollection : IMicrostripKitCollection, ISerializable
    {
        #region Private fields

        /// <summary>
        /// Number of ids that the create and clone loops visit, starting from id 0.
        /// CalKitConst.MicrostripKitName needs an entry at each of these indices, because every new
        /// kit reads its label from it.
        /// </summary>
        private const int MicrostripKitCount = 11;

        private Dictionary<MicrostripKitId, IMicroStripKit> kits;
        
        #endregion Private fields


        #region Constructors

        public MicrostripKitCollection(ICalKitAccessPoint kitAccess)
        {
            kits = new Dictionary<MicrostripKitId, IMicroStripKit>();
            CreateKit(kitAccess);
        }

        /// <summary>
        /// Reads back the dictionary that GetObjectData stores under the MicroStripKit key; a
        /// failure is logged and rethrown.
        /// </summary>
        protected MicrostripKitCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                kits = (Dictionary<MicrostripKitId, IMicroStripKit>)info.GetValue("MicroStripKit", typeof(Dictionary<MicrostripKitId, IMicroStripKit>));
            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of MicrostripKitCollection", exp);
                throw exp;
            }
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("MicroStripKit", kits);
            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of MicrostripKitCollection", exp);
                throw exp;
            }

        }

        #endregion Constructors
        
        #region Other Methods

        /// <summary>
        /// Copies into the existing kit objects instead of replacing them, so references held
        /// elsewhere stay valid. Each stored entry must be a MicrostripKit and the clone must have
        /// all 11 ids. Otherwise the cast or lookup throws, the error is logged and not rethrown,
        /// and the ids before the failing one stay copied.
        /// </summary>
        internal void InitializeFromClone(IMicrostripKitCollection clone)
        {
            try
            {
                for (MicrostripKitId id = 0; (int)id < MicrostripKitCount; ++id)
                    ((MicrostripKit)this.kits[id]).InitializeFromClone(clone[id]);
            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Exception occurs in InitializeFromClone of MicrostripKitCollection.", exp);
            }
        }


        #endregion Other Methods

        #region Private Methods

        private void CreateKit(ICalKitAccessPoint kitAccess)
        {
            for (MicrostripKitId id = 0; (int)id < MicrostripKitCount; ++id)
            {
                MicrostripKit microstripKit = new MicrostripKit(id, kitAccess);
                Kits.Add(id, microstripKit);
            }
        }
        #endregion Private Methods

        #region Public Properties

        public IDictionary<MicrostripKitId, IMicroStripKit> Kits
        {
            get { return kits; }
        }

	    public int Count
	    {
		    get { return Kits.Count;}
	    }

	    #endregion Public Properties	

        #region Indexer

        /// <summary>
        /// The setter replaces the entry outright; InitializeFromClone later casts every entry to
        /// MicrostripKit.
        /// </summary>
        public IMicroStripKit this[MicrostripKitId key]
        {
            get { return Kits[key]; }
            set { Kits[key] = value; }
        }
        #endregion Indexer


        /// <summary>
        /// Enumerates the dictionary's values, whose order is not tied to the id order.
        /// </summary>
        public System.Collections.Generic.IEnumerator<IMicroStripKit> GetEnumerator()
        {
            return this.Kits.Values.GetEnumerator();
        }
    }
}
