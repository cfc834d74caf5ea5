/*
 * Describes an LRX waveguide calibration kit as a WaveGuideKit tagged with an LRXWaveGuideKitId.
 * The constructor takes its Label from CalKitConst.WaveGuideKitName, indexed by the id's integer
 * value. Serialization writes the base data first and then adds the id under "KitId".
 * InitializeFromClone copies the base state first and then the id, and it logs failures rather
 * than throwing them.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// This class defines LRX Cal waveguide kit.
    /// </summary>
    [Serializable()]
    class LRXWaveGuideKit : WaveGuideKit, ILRXWaveGuideKit
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LRXWaveGuideKit(CalKitConst.LRXWaveGuideKitId id, ICalKitAccessPoint kitAccess)
            : base(kitAccess)
        {
            // The enum's integer value is used as an array index, so the name table needs an entry
            // at that position; an id past its end throws here.
            this.Label = CalKitConst.WaveGuideKitName[(int)id];
            KitId = id;

        }
        #region ISerializable

        /// <summary>
        /// Initializes deserialized values into data members.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected LRXWaveGuideKit(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                // The base constructor has already restored the base fields by this point, so only
                // the id is read here.
                id = (CalKitConst.LRXWaveGuideKitId)info.GetValue("KitId", typeof(CalKitConst.LRXWaveGuideKitId));
                
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of LRXWaveGuideKit.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Gets all serializable objects.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The base data is written first, and "KitId" must match the name read by the
                // deserialization constructor.
                base.GetObjectData(info, context);
                info.AddValue("KitId", id);
                
            }
            catch (Exception ex)
            {

                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of LRXWaveGuideKit.", ex);
                throw ex;
            }
        }
        #endregion

        #region Field
        /// <summary>
        /// AN is only an initial value; both constructors overwrite it.
        /// </summary>
        private CalKitConst.LRXWaveGuideKitId id = CalKitConst.LRXWaveGuideKitId.AN;
        #endregion

        /// <summary>
        /// This method non-memberwise clones all data members from the passed-in object ILRXWaveGuideKit.
        /// </summary>
        /// <param name="clone">ILRXWaveGuideKit to be cloned to</param>
        internal void InitializeFromClone(ILRXWaveGuideKit clone)
        {
            try
            {
                // If clone is not a WaveGuideKit, the cast fails and the id is not copied. A null
                // clone fails at clone.KitId at the latest. The catch only logs in both cases, so
                // the caller never sees the error and this kit may be left partly updated.
                base.InitializeFromClone((WaveGuideKit)clone);

                this.id = clone.KitId;

            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception occurs in InitializeFromClone of ILRXWaveGuideKit.", ex);

            }
        }
      

        #region Properties
        /// <summary>
        /// Gets and sets kit id
        /// </summary>
        public CalKitConst.LRXWaveGuideKitId KitId
        {
            set { id = value; }
            get { return id; }
        }


        #endregion


    }
}
