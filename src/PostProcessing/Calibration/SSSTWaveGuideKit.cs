/*
 * Describes an SS-ST waveguide calibration kit: a WaveGuideKit with an SSSTWaveGuideKitId and two
 * offset lengths, Short2 and Short3. The constructor takes the Label from the name table by the
 * id's integer value and zeroes both lengths. Serialization adds the id and both lengths after the
 * base data. InitializeFromClone ignores a null source, copies the base state and then these three
 * fields, and only logs failures.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// This class defines SS-ST Cal waveguide kit.
    /// </summary>
    [Serializable()]
    class SSSTWaveGuideKit : WaveGuideKit, ISSSTWaveGuideKit
    {

        #region Field
        /// <summary>
        /// AN is an initial value that both constructors overwrite.
        /// </summary>
        private CalKitConst.SSSTWaveGuideKitId id = CalKitConst.SSSTWaveGuideKitId.AN;
        /// <summary>
        /// No range is enforced on either offset length, so any double, including a negative one or
        /// NaN, is stored as given.
        /// </summary>
        private double short2OffsetLength;
        private double short3OffsetLength;


        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public SSSTWaveGuideKit(CalKitConst.SSSTWaveGuideKitId id, ICalKitAccessPoint kitAccess)
            : base(kitAccess)
        {
            
            // The id's integer value indexes the name table, which must have an entry at that
            // position.
            this.Label = CalKitConst.WaveGuideKitName[(int)id];
            KitId = id;
            // Setting the lengths through the properties gives the same zero that doubles start
            // with.
            Short2OffsetLength = 0;
            Short3OffsetLength = 0;
           

        }
        #endregion

        #region ISerializable

        /// <summary>
        /// Initializes deserialized values into data members.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected SSSTWaveGuideKit(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                // These three names must match the ones GetObjectData writes; a missing one
                // throws, is logged, and is rethrown.
                id = (CalKitConst.SSSTWaveGuideKitId)info.GetValue("KitId", typeof(CalKitConst.SSSTWaveGuideKitId));
                short2OffsetLength = info.GetDouble("Short2OffsetLength");
                short3OffsetLength = info.GetDouble("Short3OffsetLength");
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SSSTWaveGuideKit.", ex);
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
                base.GetObjectData(info, context);
                info.AddValue("KitId", id);
                info.AddValue("Short2OffsetLength", short2OffsetLength);
                info.AddValue("Short3OffsetLength", short3OffsetLength);
            }
            catch (Exception ex)
            {

                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSSTWaveGuideKit.", ex);
                throw ex;
            }
        }
        #endregion

        /// <summary>
        /// This method non-memberwise clones all data members from the passed-in object ISSSTWaveguideKit.
        /// </summary>
        /// <param name="clone">ISSSTWaveguideKit to be cloned to</param>
        internal void InitializeFromClone(ISSSTWaveGuideKit clone)
        {
            // A null source returns at once and leaves this kit unchanged, so no error is logged.
            if (clone == null)
                return;

            try
            {
            
                // If the cast to WaveGuideKit fails, the id and both lengths keep their old
                // values, and the exception is only logged.
                base.InitializeFromClone((WaveGuideKit)clone);
                this.id = clone.KitId;
                short2OffsetLength = clone.Short2OffsetLength;
                short3OffsetLength = clone.Short3OffsetLength;

            }
            catch (Exception ex)
            {

                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SSLTWaveguideKit.", ex);

            }
        }

        #region Properties
        /// <summary>
        /// Gets and sets kit id
        /// </summary>
        public CalKitConst.SSSTWaveGuideKitId KitId
        {
            set { id = value; }
            get { return id; }
        }

        /// <summary>
        /// These are plain pass-throughs with no validation.
        /// </summary>
        public double Short2OffsetLength
        {
            set { short2OffsetLength = value; }
            get { return short2OffsetLength; }
        }

        public double Short3OffsetLength
        {
            set { short3OffsetLength = value; }
            get { return short3OffsetLength; }
        }
        #endregion
    }
}
