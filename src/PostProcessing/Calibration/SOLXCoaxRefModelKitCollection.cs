/*
 * Holds one reference-model kit per connector id in a dictionary, which the constructor fills with
 * K1 through K11, all built against the same kit access point. The dictionary is the only state.
 * Kits, Count, the indexer and the enumerator all work on it directly, so an entry replaced
 * through the indexer is what every later caller sees. Serialization writes and reads the whole
 * dictionary under the single name "Kits". InitializeFromClone copies values from another
 * collection into the kits already held here, so the collection must be built first.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using ObneTec;
using ObneTec.PostProcessing.Calibration;

#endregion

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable()]
    internal class SOLXCoaxRefModelKitCollection : ISOLXCoaxRefModelKitCollection, System.Runtime.Serialization.ISerializable
    {
        #region Constructors

        /// <summary>
        /// The dictionary must exist before CreateKit runs, because CreateKit adds through the Kits
        /// property, which returns this same dictionary.
        /// </summary>
        public SOLXCoaxRefModelKitCollection(ICalKitAccessPoint kitAccess)
        {
            kits = new Dictionary<CalKitConst.SOLXCoaxialConnectorId, ISOLXCoaxRefModelKit>();
            CreateKit(kitAccess);
        }

        /// <summary>
        /// Deserialization constructor: it restores the dictionary saved under "Kits" and does not
        /// call CreateKit, so the kit set is exactly what was saved. On failure it logs the error
        /// to the event log and throws the same exception again.
        /// </summary>
        protected SOLXCoaxRefModelKitCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                kits = (Dictionary<CalKitConst.SOLXCoaxialConnectorId, ISOLXCoaxRefModelKit>)info.GetValue("Kits", typeof(Dictionary<CalKitConst.SOLXCoaxialConnectorId, ISOLXCoaxRefModelKit>));
            }
            catch (Exception Except)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SOLXCoaxRefModelKitCollection.", Except);

                throw Except;
            }
        }

        #endregion

        #region ISerializable Members

        void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                info.AddValue("Kits", kits);
            }
            catch (Exception Except)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SOLXCoaxRefModelKitCollection.", Except);

                throw Except;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Walks the connector ids upward from K1 and passes each of the clone's kits to the
        /// matching kit held here, which copies the values into itself instead of being replaced.
        /// Any exception is logged and swallowed, so the kits handled before the failure stay
        /// updated and the rest keep their old values.
        /// </summary>
        internal void InitializeFromClone(ISOLXCoaxRefModelKitCollection clone)
        {
            try
            {
                for (int i = (int)CalKitConst.SOLXConnectorId.K1; i <= Enum.GetValues(typeof(CalKitConst.SOLXConnectorId)).Length; ++i)
                {
                    ((SOLXCoaxRefModelKit)kits[(CalKitConst.SOLXConnectorId)i]).InitializeFromClone(clone[(CalKitConst.SOLXConnectorId)i]);
                }
            }
            catch (Exception Except)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SolxCoaxRefModelKit.", Except);
            }
        }

        /// <summary>
        /// Creates one kit for each id from K1 to K11 inclusive, all sharing the given access
        /// point. Dictionary.Add rejects a key that is already present, so a second call on the
        /// same dictionary throws.
        /// </summary>
        void CreateKit(ICalKitAccessPoint kitAccess)
        {
            for (CalKitConst.SOLXConnectorId i = CalKitConst.SOLXConnectorId.K1; i <= CalKitConst.SOLXConnectorId.K11; ++i)
            {
                SOLXCoaxRefModelKit k = new SOLXCoaxRefModelKit(i, kitAccess);
                Kits.Add(i, k);
            }
        }

        #endregion

        #region ISOLXCoaxRefModelKitCollection Members

        public IDictionary<CalKitConst.SOLXCoaxialConnectorId, ISOLXCoaxRefModelKit> Kits
        {
            get { return kits; }
        }

        // Dictionary interface
        public int Count
        {
            get { return Kits.Count; }
        }

        public ISOLXCoaxRefModelKit this[CalKitConst.SOLXCoaxialConnectorId key]
        {
            get { return Kits[key]; }
            set { Kits[key] = value; }
        }

        /// <summary>
        /// Yields only the kit values, in the dictionary's own order, not sorted by connector id.
        /// </summary>
        public IEnumerator<ISOLXCoaxRefModelKit> GetEnumerator()
        {
            return Kits.Values.GetEnumerator();
        }
        #endregion

        #region Fields
        Dictionary<CalKitConst.SOLXCoaxialConnectorId, ISOLXCoaxRefModelKit> kits;
        #endregion
    }
}
