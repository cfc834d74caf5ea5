/*
 * Keeps one LRXWaveGuideKit for each LRXWaveGuideKitId from AT_A08003 through AT_A08003, that is,
 * a single kit, in a dictionary keyed by id. The public constructor builds the kits.
 * Deserialization restores the whole dictionary under "Kits" without rebuilding anything.
 * InitializeFromClone copies another collection's kit data into the existing kit objects instead
 * of replacing them. The Kits property, the indexer and the enumerator all expose that same
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// This is a serializable Dictionary collection for the LRX Waveguide kit. 
    /// </summary>
    /// 
    [Serializable()]
    class LRXWaveGuideKitCollection : ILRXWaveGuideKitCollection, ISerializable
    {
        private Dictionary<CalKitConst.LRXWaveGuideKitId, ILRXWaveGuideKit> kits;

        //Constructors
        public LRXWaveGuideKitCollection(ICalKitAccessPoint kitAccess)
        {
            // The dictionary must exist before CreateKit runs, because CreateKit adds to it
            // through the Kits property.
            kits = new Dictionary<CalKitConst.LRXWaveGuideKitId, ILRXWaveGuideKit>();
            CreateKit(kitAccess);
        }

        /// <summary>
        /// Initializes deserialized values into data members.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected LRXWaveGuideKitCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // CreateKit is not run on this path, so the collection holds exactly the kits that
                // were saved.
                kits = (Dictionary<CalKitConst.LRXWaveGuideKitId, ILRXWaveGuideKit>)info.GetValue("Kits", typeof(Dictionary<CalKitConst.LRXWaveGuideKitId, ILRXWaveGuideKit>));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of LRXWaveGuideKitCollection.", ex);
                throw ex;
            }
        }

        
        /// <summary>
        /// Gets all serializable objects.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
               
                // The dictionary is stored as a single value, so every key and kit in it must
                // itself be serializable.
                info.AddValue("Kits", kits);
                
            }
            catch (Exception ex)
            {

                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of LRXWaveGuideKitCollection.", ex);
                throw ex;
            }

               
        }

        /// <summary>
        /// This method initializes calibration collection object LRXWaveGuideKitCollection with 
        /// a deep copy of the given one ILRXWaveGuideKitCollection clone.
        /// </summary>
        /// <param name="clone">ILRXWaveGuideKitCollection to be cloned.</param>
        internal void InitializeFromClone(ILRXWaveGuideKitCollection clone)
        {
            try
            {
             

                // The start and end ids are the same, so the loop body runs once, for AT_A08003. A
                // key missing from either collection, or a kit that is not an LRXWaveGuideKit,
                // raises an exception that is only logged.
                for (CalKitConst.LRXWaveGuideKitId key = CalKitConst.LRXWaveGuideKitId.AT_A08003; key <= CalKitConst.LRXWaveGuideKitId.AT_A08003 ; key++)
                {
                    ((LRXWaveGuideKit)kits[key]).InitializeFromClone(clone[key]);
                }

            }
            catch (Exception ex)
            {

                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of LRXWaveGuideKitCollection.", ex);

            }
        }
        /// <summary>
        /// This method creates the LRX waveguide kit
        /// </summary>
        private void CreateKit(ICalKitAccessPoint kitAccess)
        {
            // This runs once, on an empty dictionary, so Add cannot meet a duplicate key. Each new
            // kit takes its label from the id.
            for (CalKitConst.LRXWaveGuideKitId i = CalKitConst.LRXWaveGuideKitId.AT_A08003; i <= CalKitConst.LRXWaveGuideKitId.AT_A08003 ; i++)
            {
                LRXWaveGuideKit kit = new LRXWaveGuideKit(i, kitAccess);
                Kits.Add(i, kit);

            }


        }

        #region ILRXWaveGuideKitCollection Members
        public IDictionary<CalKitConst.LRXWaveGuideKitId, ILRXWaveGuideKit> Kits
        {
            get { return kits; }
        }

        public int Count
        {
            get { return Kits.Count; }
        }

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public ILRXWaveGuideKit this[CalKitConst.LRXWaveGuideKitId key]
        {
            // The setter adds or replaces the entry for the key without checking its type, yet
            // InitializeFromClone later casts every entry to LRXWaveGuideKit. The getter throws
            // KeyNotFoundException for an absent key.
            set { Kits[key] = value; }
            get { return Kits[key]; }
        }

        public IEnumerator<ILRXWaveGuideKit> GetEnumerator()
        {

            // Only the kits are enumerated, not their ids, and Dictionary does not guarantee the
            // order of its values.
            return Kits.Values.GetEnumerator();

        }
        #endregion
    }
}
