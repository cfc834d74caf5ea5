/*
 * Base for waveguide kits that adds a cutoff frequency, a dielectric value and the first short's
 * offset length to CalKit. The serialization constructor and GetObjectData handle these under
 * "CutOffFreq", "Dieletric" and "Short1OffsetLength" after CalKit's own entries. Derived kits call
 * both members before adding their own keys. InitializeFromClone copies the three values and then
 * hands the rest of the copy to CalKit.
 */
using System;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;
using ObneTec.VNAException;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    internal class WaveGuideKit : CalKit
    {
        private double cutOffFreq;
        /// <summary>
        /// Starts at 1.0, and the Dieletric setter falls back to this same value on bad input.
        /// </summary>
        private double dielectric = 1.0;
        private double short1OffsetLength;

        public double CutOffFreq
        {
            get { return cutOffFreq; }
            set { cutOffFreq = value; }
        }

        public double Dieletric
        {
            get { return dielectric; }
            set
            {
                try
                {
                    // Zero or a negative value first resets the dielectric to 1.0 and then throws.
                    // For example, after setting 2.2 and then -1, the property reads 1.0 and the
                    // caller gets VNAArgumentException.
                    if (value <= 0)
                    {
                        dielectric = 1.0;
                        throw new VNAArgumentException(ExceptionEnum.E_UNKNOWN_REASON_EXCEPTION, "Out of range.",
                                                       "Out of range."
                            );
                    }
                    dielectric = value;
                }
                catch (VNAArgumentException e)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Unlike Dieletric, neither this setter nor CutOffFreq checks its value.
        /// </summary>
        public double Short1OffsetLength
        {
            get { return short1OffsetLength; }
            set { short1OffsetLength = value; }
        }

        public WaveGuideKit(ICalKitAccessPoint kitAccess) : base(kitAccess)
        {
        }

        protected WaveGuideKit(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            try
            {
                cutOffFreq = info.GetDouble("CutOffFreq");
                // The key spelling "Dieletric" must stay the same here and in GetObjectData, or
                // saved data no longer loads.
                dielectric = info.GetDouble("Dieletric");
                // All three keys are required; any missing one throws, which is logged and
                // rethrown.
                short1OffsetLength = info.GetDouble("Short1OffsetLength");
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of WaveGuideKit.", e);
                throw e;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("CutOffFreq", cutOffFreq);
                info.AddValue("Dieletric", dielectric);
                info.AddValue("Short1OffsetLength", short1OffsetLength);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of WaveGuideKit.", e);
                throw e;
            }
        }

        ///<summary>
        /// Clones WaveGuideKit 
        ///</summary>
        public void InitializeFromClone(WaveGuideKit clone)
        {
            try
            {
                // Reads the clone's private fields directly, so the Dieletric range check is
                // skipped. A null clone throws, which is caught and logged below.
                cutOffFreq = clone.cutOffFreq;
                dielectric = clone.dielectric;
                short1OffsetLength = clone.short1OffsetLength;
                // CalKit's state is copied after the waveguide values.
                base.InitializeFromClone(clone);
            }
            catch (Exception e)
            {
                // Only logged, so derived kits carry on with their own copying after a failure
                // here.
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of WaveGuideKit.", e);
            }
        }
    }
}
