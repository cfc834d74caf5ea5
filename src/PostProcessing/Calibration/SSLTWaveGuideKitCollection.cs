/*
 * Keeps one SSLTWaveGuideKit for each SSLTWaveGuideKitId from AT_A09001 through AT_Z09001, in a
 * dictionary keyed by id. The public constructor builds the kits. Deserialization restores the
 * whole dictionary under "Kits" without rebuilding it. InitializeFromClone copies kit data from
 * another collection into the existing kit objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;




namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// This is a serializable Dictionary collection for the 11 SS-LT Waveguide kits. 
    /// </summary>
    /// 
    [Serializable()]
    class SSLTWaveGuideKitCollection : ISSLTWaveGuideKitCollection, ISerializable
    {
        /// <summary>
        /// Keys run from AT_A09001 to AT_Z09001, and each value is the kit created for that key.
        /// </summary>
        private Dictionary<CalKitConst.SSLTWaveGuideKitId, ISSLTWaveGuideKit> kits;

        //Constructors
        public SSLTWaveGuideKitCollection(ICalKitAccessPoint kitAccess)
        {
            // The dictionary is created first, because CreateKit adds to it through Kits.
            kits = new Dictionary<CalKitConst.SSLTWaveGuideKitId, ISSLTWaveGuideKit>();
            CreateKit(kitAccess);
        }

        #region ISerializable Members
        /// <summary>
        /// Initializes deserialized values into data members.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected SSLTWaveGuideKitCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The saved dictionary replaces construction, so CreateKit is skipped and the kits
                // are exactly those that were serialized.
                kits = (Dictionary<CalKitConst.SSLTWaveGuideKitId, ISSLTWaveGuideKit>)info.GetValue("Kits", typeof(Dictionary<CalKitConst.SSLTWaveGuideKitId, ISSLTWaveGuideKit>));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SSLTWaveGuideKitCollection.", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Gets all serializable objects.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("Kits", kits);

            }
            catch(Exception ex)
            {

                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSLTWaveGuideKitCollection.", ex);
                throw ex;
            }
        }
        #endregion

        

        /// <summary>
        /// This method initializes data members bases on the previous memberwise clone.
        /// </summary>
        /// <param name="clone">previous memberwise clone.</param>
       internal void InitializeFromClone(ISSLTWaveGuideKitCollection clone)
       {
           try
           {
               // The loop counts through the enum's underlying integers, so it visits every value
               // between the two ids. A key missing from either collection, or a failed cast, is
               // only logged, and the kits already copied keep their new data.
               for (CalKitConst.SSLTWaveGuideKitId key = CalKitConst.SSLTWaveGuideKitId.AT_A09001; key <= CalKitConst.SSLTWaveGuideKitId.AT_Z09001; key++)
               {
                   ((SSLTWaveGuideKit)kits[key]).InitializeFromClone(clone[key]);
               }
                   
           }
           catch (Exception ex)
           {

               MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SSLTWaveGuideKitCollection.", ex);

           }
       }
        /// <summary>
        /// This method creates 11 SS-LT waveguide kits
        /// </summary>
        private void CreateKit(ICalKitAccessPoint kitAccess)
        {


            // Incrementing the enum goes through every integer from AT_A09001 to AT_Z09001, so any
            // value in that span gets a kit, whether or not it is a named member.
            for (CalKitConst.SSLTWaveGuideKitId i = CalKitConst.SSLTWaveGuideKitId.AT_A09001; i <= CalKitConst.SSLTWaveGuideKitId.AT_Z09001; i++)
            {
                SSLTWaveGuideKit kit = new SSLTWaveGuideKit(i, kitAccess);
                Kits.Add(i, kit);

            }

           

        }

        #region ISSLTWaveGuideKitCollection Members
        public IDictionary<CalKitConst.SSLTWaveGuideKitId, ISSLTWaveGuideKit> Kits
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
        public ISSLTWaveGuideKit this[CalKitConst.SSLTWaveGuideKitId key]
        {
            // The setter accepts any ISSLTWaveGuideKit, but InitializeFromClone casts every entry
            // to SSLTWaveGuideKit. The getter throws for a missing key.
            set { Kits[key] = value; }
            get { return Kits[key]; }
        }

        public IEnumerator<ISSLTWaveGuideKit> GetEnumerator()
        {

            // Only the kits are enumerated, and their order follows the dictionary, which is not
            // guaranteed.
            return Kits.Values.GetEnumerator();

        }
        #endregion
    }
}
