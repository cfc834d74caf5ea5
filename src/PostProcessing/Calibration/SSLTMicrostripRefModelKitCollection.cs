/*
 * Keeps one SSLTMicrostripRefModelKit for each microstrip id from Microstrip_FullD_10X10_50OHM
 * through Microstrip_ForwardNoCal_40X40_50OHM, held in a dictionary keyed by that id. The public
 * constructor creates every kit in that range. The serialization constructor instead restores the
 * whole dictionary from the "Kits" entry written by GetObjectData. InitializeFromClone walks the
 * same range and copies each kit of the clone into the matching kit already held. Count, the
 * indexer and the enumerator all read the dictionary directly.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    internal class SSLTMicrostripRefModelKitCollection : ISSLTMicrostripRefModelKitCollection, ISerializable
    {
        /// <summary>
        /// The loops step the enum with ++, so every integer value between the first and last
        /// microstrip id must be present as a key.
        /// </summary>
        private Dictionary<CalKitConst.SSLTMicrostripConnectorId, ISSLTMicrostripRefModelKit> kits;

        public SSLTMicrostripRefModelKitCollection(ICalKitAccessPoint kitAccess)
        {
            kits = new Dictionary<CalKitConst.SSLTMicrostripConnectorId, ISSLTMicrostripRefModelKit>();

            CreateKit(kitAccess);
        }

        protected SSLTMicrostripRefModelKitCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The cast must name the same dictionary type that GetObjectData stored; a
                // different type throws and is rethrown below.
                kits =
                    (Dictionary<CalKitConst.SSLTMicrostripConnectorId, ISSLTMicrostripRefModelKit>)
                        info.GetValue("Kits",
                                      typeof(Dictionary<CalKitConst.SSLTMicrostripConnectorId, ISSLTMicrostripRefModelKit>));
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SSLTMicrostripRefModelKitCollection.", e);
                // Logged and rethrown, so a failed read stops deserialization.
                throw e;
            }
        }

        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The key "Kits" must match the one read by the serialization constructor.
                info.AddValue("Kits", kits);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSLTMicrostripRefModelKitCollection.", e);
                throw e;
            }
        }

        #endregion

        ///<summary>
        /// Clones SSLTMicrostripRefModelKitCollection
        ///</summary>
        internal void InitializeFromClone(ISSLTMicrostripRefModelKitCollection clone)
        {
            try
            {
                // A missing key or a kit that is not an SSLTMicrostripRefModelKit throws and ends
                // the loop. Ids before the failure stay copied and later ones keep their old
                // values.
                for (CalKitConst.SSLTMicrostripConnectorId item = CalKitConst.SSLTMicrostripConnectorId.Microstrip_FullD_10X10_50OHM;
                     item <= CalKitConst.SSLTMicrostripConnectorId.Microstrip_ForwardNoCal_40X40_50OHM;
                     item++)
                {
                    ((SSLTMicrostripRefModelKit)Kits[item]).InitializeFromClone(clone[item]);
                }
            }
            catch (Exception e)
            {
                // Only logged; the caller is not told the copy stopped part way.
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SSLTMicrostripRefModelKitCollection.", e);
            }
        }

        private void CreateKit(ICalKitAccessPoint kitAccess)
        {
            // Creates one default kit per microstrip id in enum order, each sharing the same
            // kitAccess.
            for (CalKitConst.SSLTMicrostripConnectorId id = CalKitConst.SSLTMicrostripConnectorId.Microstrip_FullD_10X10_50OHM;
                 id <= CalKitConst.SSLTMicrostripConnectorId.Microstrip_ForwardNoCal_40X40_50OHM;
                 id++)
            {
                var kit = new SSLTMicrostripRefModelKit(id, kitAccess);
                // Add throws on a duplicate key, so this must run only once on the empty
                // dictionary made in the constructor.
                Kits.Add(id, kit);
            }
        }

        #region ISSLTMicrostripRefModelKitCollection Members

        public IDictionary<CalKitConst.SSLTMicrostripConnectorId, ISSLTMicrostripRefModelKit> Kits
        {
            get { return kits; }
        }

        #endregion

        #region ISSLTMicrostripRefModelKitCollection Members


        public int Count
        {
            get { return Kits.Count; }
        }

        public ISSLTMicrostripRefModelKit this[CalKitConst.SSLTMicrostripConnectorId key]
        {
            get { return Kits[key]; }
            // Setting a key adds or replaces its entry; a value that is not an
            // SSLTMicrostripRefModelKit breaks the cast in InitializeFromClone.
            set { Kits[key] = value; }
        }
        #endregion

        #region IEnumerable<ISSLTMicrostripRefModelKit> Members

        public IEnumerator<ISSLTMicrostripRefModelKit> GetEnumerator()
        {
            // Yields the kits in the dictionary's own value order, with no sorting by id.
            return Kits.Values.GetEnumerator();
        }

        #endregion
    }
}
