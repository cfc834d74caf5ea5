/*
 * Keeps one SSSTWaveGuideKit for each SSSTWaveGuideKitId from AT_A09003 through AT_Z09001, in a
 * dictionary keyed by id. The public constructor builds the kits. Serialization saves and restores
 * the whole dictionary under "Kits", so a restored collection skips kit creation.
 * InitializeFromClone updates each existing kit from the matching kit of another collection, so
 * outside references to these kit objects stay valid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// This is a serializable Dictionary collection for the 8 SS-ST Waveguide kits. 
    /// </summary>
    /// 
    [Serializable()]
    class SSSTWaveGuideKitCollection : ISSSTWaveGuideKitCollection, ISerializable
    {
        /// <summary>
        /// Keys run from AT_A09003 to AT_Z09001, one kit per key.
        /// </summary>
        private Dictionary<CalKitConst.SSSTWaveGuideKitId, ISSSTWaveGuideKit> kits;

        //Constructors
        public SSSTWaveGuideKitCollection(ICalKitAccessPoint kitAccess)
        {
            // The dictionary must exist before CreateKit, which adds to it through Kits.
            kits = new Dictionary<CalKitConst.SSSTWaveGuideKitId, ISSSTWaveGuideKit>();
            CreateKit(kitAccess);
        }

        /// <summary>
        /// Initializes deserialized values into data members.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected SSSTWaveGuideKitCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The saved dictionary is used as it is, and CreateKit is not called.
                kits = (Dictionary<CalKitConst.SSSTWaveGuideKitId, ISSSTWaveGuideKit>)info.GetValue("Kits", typeof(Dictionary<CalKitConst.SSSTWaveGuideKitId, ISSSTWaveGuideKit>));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SSSTWaveGuideKitCollection.", ex);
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
                // The dictionary is written as one value, so all its keys and kits must be
                // serializable.
                info.AddValue("Kits", kits);

            }
            catch (Exception ex)
            {

                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSSTWaveGuideKitCollection.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// This method initializes calibration collection object SSSTWaveGuideKitCollection with 
        /// a deep copy of the given one ISSSTWaveGuideKitCollection clone.
        /// </summary>
        /// <param name="clone">ISSSTWaveGuideKitCollection to be cloned.</param>
        internal void InitializeFromClone(ISSSTWaveGuideKitCollection clone)
        {
            try
            {
                // The loop visits every integer between the two ids. Because
                // SSSTWaveGuideKit.InitializeFromClone ignores a null source, a null entry in
                // clone leaves that kit unchanged. A missing key, however, raises an exception
                // here that is only logged.
                for (CalKitConst.SSSTWaveGuideKitId key = CalKitConst.SSSTWaveGuideKitId.AT_A09003; key <= CalKitConst.SSSTWaveGuideKitId.AT_Z09001; key++)
                {
                    ((SSSTWaveGuideKit)kits[key]).InitializeFromClone(clone[key]);
                }

            }
            catch (Exception ex)
            {

                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SSSTWaveGuideKitCollection.", ex);

            }
        }
        /// <summary>
        /// This method creates 8 SS-ST waveguide kits
        /// </summary>
        private void CreateKit(ICalKitAccessPoint kitAccess)
        {

           

            // Incrementing the enum covers every underlying integer from AT_A09003 to AT_Z09001,
            // and each one gets a new kit with zero offset lengths.
            for (CalKitConst.SSSTWaveGuideKitId i = CalKitConst.SSSTWaveGuideKitId.AT_A09003; i <= CalKitConst.SSSTWaveGuideKitId.AT_Z09001; i++)
            {
                SSSTWaveGuideKit kit = new SSSTWaveGuideKit(i, kitAccess);
                Kits.Add(i, kit);
                
            }


        }

        #region ISSSTWaveGuideKitCollection Members
        public IDictionary<CalKitConst.SSSTWaveGuideKitId, ISSSTWaveGuideKit> Kits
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
        public ISSSTWaveGuideKit this[CalKitConst.SSSTWaveGuideKitId key]
        {
            // The setter stores any ISSSTWaveGuideKit, but InitializeFromClone casts every entry
            // to SSSTWaveGuideKit. The getter throws KeyNotFoundException for an absent key.
            set { Kits[key] = value; }
            get { return Kits[key]; }
        }

        public IEnumerator<ISSSTWaveGuideKit> GetEnumerator()
        {

            // Only the kits are enumerated, in the dictionary's order, which is not guaranteed.
            return Kits.Values.GetEnumerator();

        }
        #endregion
    }
}
