/*
 * Keeps one SSLTCoaxRefModelKit for each connector id from Coax_APC7_50OHM through
 * Coax_TypeSMA_2_4, held in a dictionary keyed by that id. The public constructor creates every
 * kit in that range, while the serialization constructor restores the dictionary from the single
 * "Kits" entry. InitializeFromClone walks the same range and copies each kit of the clone into the
 * matching kit already held. Count, the indexer and the enumerator all read the dictionary
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    internal class SSLTCoaxRefModelKitCollection: ISSLTCoaxRefModelKitCollection, ISerializable
    {
        /// <summary>
        /// The loops step the enum with ++, so every integer value from Coax_APC7_50OHM to
        /// Coax_TypeSMA_2_4 must be present as a key.
        /// </summary>
        private Dictionary<CalKitConst.SSLTCoaxialConnectorId, ISSLTCoaxRefModelKit> kits;

        public SSLTCoaxRefModelKitCollection(ICalKitAccessPoint kitAccess)
        {
            kits = new Dictionary<CalKitConst.SSLTCoaxialConnectorId, ISSLTCoaxRefModelKit>();
            CreateKit(kitAccess);
        }

        protected SSLTCoaxRefModelKitCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                kits =
                    (Dictionary<CalKitConst.SSLTCoaxialConnectorId, ISSLTCoaxRefModelKit>)
                        info.GetValue("Kits",
                                      typeof(Dictionary<CalKitConst.SSLTCoaxialConnectorId, ISSLTCoaxRefModelKit>));
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SSLTCoaxRefModelKitCollection.", e);
                // Logged and rethrown, so a failed read stops deserialization.
                throw e;
            }
        }

        /// <summary>
        /// Explicit interface implementation, so it can be called only through an ISerializable
        /// reference. The key "Kits" must match the constructor above.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("Kits", kits);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSLTCoaxRefModelKitCollection.", e);
                throw e;
            }
        }

        ///<summary>
        /// Clones SSLTCoaxRefModelKitCollection
        ///</summary>
        internal void InitializeFromClone(ISSLTCoaxRefModelKitCollection clone)
        {
            try
            {
                // A missing key or a kit that is not an SSLTCoaxRefModelKit throws and ends the
                // loop. Connectors before the failure stay copied and later ones keep their old
                // values.
                for (CalKitConst.SSLTCoaxialConnectorId item = CalKitConst.SSLTCoaxialConnectorId.Coax_APC7_50OHM;
                     item <= CalKitConst.SSLTCoaxialConnectorId.Coax_TypeSMA_2_4;
                     item++)
                {
                    ((SSLTCoaxRefModelKit)Kits[item]).InitializeFromClone(clone[item]);
                }
            }
            catch (Exception e)
            {
                // Only logged; the caller is not told the copy stopped.
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SSLTCoaxRefModelKitCollection.", e);
            }
        }

        private void CreateKit(ICalKitAccessPoint kitAccess)
        {
            // Creates one default kit per connector id in enum order.
            for (CalKitConst.SSLTCoaxialConnectorId id = CalKitConst.SSLTCoaxialConnectorId.Coax_APC7_50OHM;
                 id <= CalKitConst.SSLTCoaxialConnectorId.Coax_TypeSMA_2_4;
                 id++)
            {
                var kit = new SSLTCoaxRefModelKit(id, kitAccess);
                // Add throws on a duplicate key, so this must run only on the empty dictionary
                // made in the constructor.
                Kits.Add(id, kit);
            }
        }

        public IDictionary<CalKitConst.SSLTCoaxialConnectorId, ISSLTCoaxRefModelKit> Kits
        {
            get { return kits; }
        }

        public int Count
        {
            get { return Kits.Count; }
        }

        public ISSLTCoaxRefModelKit this[CalKitConst.SSLTCoaxialConnectorId key]
        {
            get { return Kits[key]; }
            // Setting a key adds or replaces its entry; a value that is not an SSLTCoaxRefModelKit
            // makes InitializeFromClone's cast fail for that connector.
            set { Kits[key] = value; }
        }
        #region IEnumerable<ISSLTCoaxRefModelKit> Members

        public IEnumerator<ISSLTCoaxRefModelKit> GetEnumerator()
        {
            // Yields the kits in the dictionary's own value order, with no sorting by id.
            return Kits.Values.GetEnumerator();
        }

        #endregion
    }
}
