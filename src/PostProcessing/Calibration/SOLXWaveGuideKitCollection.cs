/*
 * Keeps one SOLXWaveGuideKit for each id from WM137 through WR90, held in a dictionary keyed by
 * that id. The public constructor creates every kit in that range, while the serialization
 * constructor restores the whole dictionary from "Kits" instead. InitializeFromClone walks the
 * same id range and copies each kit of the clone into the matching kit already stored here. Count,
 * the indexer and the enumerator all read the dictionary directly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    internal class SOLXWaveGuideKitCollection: ISOLXWaveGuideKitCollection, ISerializable
    {
        /// <summary>
        /// The loops step the enum with ++, so every integer value from WM137 to WR90 must be
        /// present as a key.
        /// </summary>
        private Dictionary<CalKitConst.SOLXWaveGuideKitId, ISOLXWaveGuideKit> kits;

        public SOLXWaveGuideKitCollection(ICalKitAccessPoint kitAccess)
        {
            kits = new Dictionary<CalKitConst.SOLXWaveGuideKitId, ISOLXWaveGuideKit>();

            CreateKit(kitAccess);
        }

        protected SOLXWaveGuideKitCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                kits =
                    (Dictionary<CalKitConst.SOLXWaveGuideKitId, ISOLXWaveGuideKit>)
                        info.GetValue("Kits",
                                      typeof(Dictionary<CalKitConst.SOLXWaveGuideKitId, ISOLXWaveGuideKit>));
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SOLXWaveGuideKitCollection.", e);
                // Logged and rethrown, so the collection is not built from broken data.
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
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of GetObjectData.", e);
                throw e;
            }
        }

        #endregion

        ///<summary>
        /// Clones SOLXWaveGuideKitCollection
        ///</summary>
        internal void InitializeFromClone(ISOLXWaveGuideKitCollection clone)
        {
            try
            {
                // A missing key throws KeyNotFoundException, and a kit that is not a
                // SOLXWaveGuideKit throws InvalidCastException. Either one ends the loop, so ids
                // before the failure stay copied and later ones do not.
                for (CalKitConst.SOLXWaveGuideKitId item = CalKitConst.SOLXWaveGuideKitId.WM137;
                     item <= CalKitConst.SOLXWaveGuideKitId.WR90;
                     item++)
                {
                    ((SOLXWaveGuideKit)Kits[item]).InitializeFromClone(clone[item]);
                }
            }
            catch (Exception e)
            {
                // Only logged; the caller is not told the copy stopped.
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SolxCoaxRefModelKit.", e);
            }
        }

        private void CreateKit(ICalKitAccessPoint kitAccess)
        {
            for (CalKitConst.SOLXWaveGuideKitId id = CalKitConst.SOLXWaveGuideKitId.WM137;
                 id <= CalKitConst.SOLXWaveGuideKitId.WR90;
                 id++)
            {
                var kit = new SOLXWaveGuideKit(id, kitAccess);
                // Add throws on a duplicate key, so this works only on an empty dictionary, which
                // is why it runs once from the constructor.
                Kits.Add(id, kit);
            }
        }

        public IDictionary<CalKitConst.SOLXWaveGuideKitId, ISOLXWaveGuideKit> Kits
        {
            get { return kits; }
        }

        public int Count
        {
            get { return Kits.Count; }
        }

        public ISOLXWaveGuideKit this[CalKitConst.SOLXWaveGuideKitId key]
        {
            get { return Kits[key]; }
            // Setting a key adds or replaces its entry; a replacement that is not a
            // SOLXWaveGuideKit breaks the cast in InitializeFromClone.
            set { Kits[key] = value; }
        }
        #region IEnumerable<ISOLXWaveGuideKit> Members

        public IEnumerator<ISOLXWaveGuideKit> GetEnumerator()
        {
            // Yields the kits in the dictionary's own value order, with no sorting by id.
            return Kits.Values.GetEnumerator();
        }

        #endregion
    }
}
