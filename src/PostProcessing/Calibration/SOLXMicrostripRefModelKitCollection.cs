/*
 * Keeps one SOLXMicrostripRefModelKit per microstrip connector id. A kit is created for every
 * SOLXConnectorId from Thru351 through Flush351 and stored under the SOLXMicrostripConnectorId
 * with the same integer value. Callers reach the kits through the indexer or the Kits dictionary
 * itself. InitializeFromClone copies another collection's kits into the existing objects over the
 * same id range, and the whole dictionary is serialized under the Kits key.
 */
using System;
using System.Collections.Generic;
using ObneTec.PostProcessing.Calibration;
using SOLXConnectorId = ObneTec.PostProcessing.Calibration.CalKitConst.SOLXConnectorId;
using SOLXMicrostripConnectorId = ObneTec.PostProcessing.Calibration.CalKitConst.SOLXMicrostripConnectorId;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable()]
    class SOLXMicrostripRefModelKitCollection : ISOLXMicrostripRefModelKitCollection, ISerializable
    {
        #region Private fields

        private Dictionary<SOLXMicrostripConnectorId, ISOLXMicrostripRefModelKit> kits;
        #endregion Private fields

        #region Constructors

        public SOLXMicrostripRefModelKitCollection(ICalKitAccessPoint kitAccess)
        {
            kits = new Dictionary<SOLXMicrostripConnectorId, ISOLXMicrostripRefModelKit>();
            CreateKit(kitAccess);
        }

        protected SOLXMicrostripRefModelKitCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Reads back the dictionary written under the Kits key; a failure is logged and
                // rethrown.
                kits = (Dictionary<SOLXMicrostripConnectorId, ISOLXMicrostripRefModelKit>)info.GetValue("Kits", typeof(Dictionary<SOLXMicrostripConnectorId, ISOLXMicrostripRefModelKit>));
            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SOLXMicrostripRefModelKitCollection.", exp);
                throw exp;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("Kits", kits);
            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SOLXMicrostripRefModelKitCollection.", exp);
                throw exp;
            }
        }


        #endregion Constructors

        #region Other Methods

        /// <summary>
        /// Walks the same SOLXConnectorId range as CreateKit and casts each id to the microstrip
        /// key type, so the two enums must share those integer values. A missing key, or a stored
        /// kit that is not a SOLXMicrostripRefModelKit, throws. The error is logged and not
        /// rethrown, and the ids already visited stay copied.
        /// </summary>
        internal void InitializeFromClone(ISOLXMicrostripRefModelKitCollection clone)
        {
            try
            {
                for (SOLXConnectorId id = SOLXConnectorId.Thru351; id <= SOLXConnectorId.Flush351;++id )
                    ((SOLXMicrostripRefModelKit)this.kits[(SOLXMicrostripConnectorId)id]).InitializeFromClone(clone[(SOLXMicrostripConnectorId)id]);
            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SolxCoaxRefModelKit.", exp);
            }
        }


        #endregion Other Methods

        #region Private Methods

        /// <summary>
        /// Each kit gets the SOLXConnectorId as its own KitId and label index, while its dictionary
        /// key is the cast value. For example, if Thru351 has integer value n, its kit is stored
        /// under (SOLXMicrostripConnectorId)n, so lookups must use the microstrip member with that
        /// value.
        /// </summary>
        private void CreateKit(ICalKitAccessPoint kitAccess)
        {
            for (SOLXConnectorId id = SOLXConnectorId.Thru351; id <= SOLXConnectorId.Flush351; ++id)
            {
                SOLXMicrostripRefModelKit SOLXKit = new SOLXMicrostripRefModelKit(id, kitAccess);
                Kits.Add((SOLXMicrostripConnectorId)id, SOLXKit);
            }
        }
        #endregion Private Methods

        #region Public Properties

        public IDictionary<SOLXMicrostripConnectorId, ISOLXMicrostripRefModelKit> Kits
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
        /// The setter replaces the stored kit; InitializeFromClone later casts every entry in the
        /// range to SOLXMicrostripRefModelKit.
        /// </summary>
        public ISOLXMicrostripRefModelKit this[SOLXMicrostripConnectorId key]
        {
            get { return Kits[key]; }
            set { Kits[key] = value; }
        }
        #endregion Indexer


        public System.Collections.Generic.IEnumerator<ISOLXMicrostripRefModelKit> GetEnumerator()
        {
            return this.Kits.Values.GetEnumerator();
        }
    }
}
