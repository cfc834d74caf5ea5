/*
 * Stores the settings of one SSLT waveguide calibration kit on top of WaveGuideKit: its id, the
 * second short's offset length, a simplified load model and a minimum sliding-load frequency. The
 * constructor sets the label, creates a default load model and fills the factory offsets and
 * cutoff frequency for the id through InitializeKit. RestoreFactoryCoef replays that same table
 * and resets the sliding-load frequency. Serialization writes the base values, then "KitId",
 * "Short2OffsetLength", "Load" and an optional "BreakPoint". InitializeFromClone copies the same
 * fields from another kit.
 */
using System;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;
using ObneTec.VNAException;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    internal class SSLTWaveGuideKit : WaveGuideKit, ISSLTWaveGuideKit
    {
        #region ISSLTWaveGuideKit Members

        private CalKitConst.SSLTWaveGuideKitId kitId;

        private double short2OffsetLength;
        private ISimplifiedLoadModel load;
        /// <summary>
        /// Minimum sliding-load frequency in Hz, judged by the 1.0E+12 / 1THz check in the setter.
        /// It defaults to 2.0E+09 and is saved under "BreakPoint".
        /// </summary>
        private double slidingLoadMinFreq = 2.0E+09;

        public SSLTWaveGuideKit(CalKitConst.SSLTWaveGuideKitId id, ICalKitAccessPoint kitAccess)
            : base(kitAccess)
        {
            // Uses the WaveGuideKitName table indexed by this enum's integer value, so the order
            // of the table must follow SSLTWaveGuideKitId.
            Label = CalKitConst.WaveGuideKitName[(int) id];
            kitId = id;

            load = new SimplifiedLoadModel(50, 0);
            // Runs after the base constructor, because it sets the base's Short1OffsetLength and
            // CutOffFreq as well as Short2OffsetLength.
            InitializeKit(id);

            slidingLoadMinFreq = 2.0E+09;
        }

        /// <summary>
        /// Goes through the setter, so the range check applies; RestoreFactoryCoef calls this.
        /// </summary>
        private void SetSlidingLoadMinFreq()
        {

            SlidingLoadMinFreq = 2.0e9;

        }

        protected SSLTWaveGuideKit(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                kitId =
                    (CalKitConst.SSLTWaveGuideKitId)
                    info.GetValue("KitId", typeof (CalKitConst.SSLTWaveGuideKitId));
                // Unlike "BreakPoint", this key is required: a missing entry throws and
                // deserialization fails.
                short2OffsetLength = info.GetDouble("Short2OffsetLength");
                load = (ISimplifiedLoadModel) info.GetValue("Load", typeof (ISimplifiedLoadModel));
                try
                {
                    // A missing "BreakPoint" is ignored, so the field keeps its 2.0E+09
                    // initializer and older data still loads.
                    slidingLoadMinFreq = info.GetDouble("BreakPoint");
                }
                catch (Exception)
                {
                }

            }
            catch (Exception e)
            {
                // Any other failure is logged and rethrown to the deserializer.
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SSLTWaveGuideKit.", e);
                throw e;
            }
        }


        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Base values first, then the SSLT entries, all in the same SerializationInfo.
                base.GetObjectData(info, context);
                info.AddValue("KitId", kitId);
                info.AddValue("Short2OffsetLength", short2OffsetLength);
                info.AddValue("Load", load);
                try
                {
                    info.AddValue("BreakPoint", slidingLoadMinFreq);
                }
                catch (Exception )
                {
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSLTWaveGuideKit.", e);
                throw e;
            }
        }

        ///<summary>
        /// Clones SSLTWaveGuideKit
        ///</summary>
        internal void InitializeFromClone(ISSLTWaveGuideKit clone)
        {
            // Order: base values, id, second short offset, then the load model is copied into the
            // existing object, then the frequency. The load cast throws if LoadModel was replaced
            // by another implementation, and fields copied before that step stay changed.
            try
            {
                base.InitializeFromClone((WaveGuideKit)clone);
                kitId = clone.KitId;
                short2OffsetLength = clone.Short2OffsetLength;
                ((SimplifiedLoadModel) load).InitializeFromClone(clone.LoadModel);
                // Written straight to the field, so the setter's range check is not applied.
                slidingLoadMinFreq = clone.SlidingLoadMinFreq;
            }
            catch (Exception e)
            {
                // Only logged; the caller is not told the copy stopped.
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SSLTWaveguideKit.", e);
            }
        }

        private void InitializeKit(CalKitConst.SSLTWaveGuideKitId id)
        {
            // Each listed id sets the two short offsets and the cutoff frequency. For example,
            // WM137_12_4 gives Short1OffsetLength 0.002654, CutOffFreq 4.83723e10 and
            // Short2OffsetLength 0.003963. Any other id changes nothing, so after construction
            // those values remain 0, and after RestoreFactoryCoef they keep their current values.
            switch (id)
            {
                case CalKitConst.SSLTWaveGuideKitId.WM137:
                    Short1OffsetLength = 0.002537;
                    CutOffFreq = 5.90143e10;
                    Short2OffsetLength = 0.003612;
                    break;
                case CalKitConst.SSLTWaveGuideKitId.WM137_12_4:
                    Short1OffsetLength = 0.002654;
                    CutOffFreq = 4.83723e10;
                    Short2OffsetLength = 0.003963;
                    break;
                case CalKitConst.SSLTWaveGuideKitId.WM137_8_2:
                    Short1OffsetLength = 0.002793;
                    CutOffFreq = 3.98766e10;
                    Short2OffsetLength = 0.004380;
                    break;
            }
        }

        #region ISSLTWaveGuideKit Members

        public CalKitConst.SSLTWaveGuideKitId KitId
        {
            get { return kitId; }
            set { kitId = value; }
        }

        public double Short2OffsetLength
        {
            get { return short2OffsetLength; }
            set { short2OffsetLength = value; }
        }

        public ISimplifiedLoadModel LoadModel
        {
            get { return load; }
            set { load = value; }
        }

        /// <summary>
        /// Resets only the values InitializeKit sets, plus the sliding-load frequency to 2.0e9. The
        /// load model, dielectric and label are left as they are.
        /// </summary>
        public void RestoreFactoryCoef()
        {
            InitializeKit(kitId);
            SetSlidingLoadMinFreq();
        }

        #endregion

        public double SlidingLoadMinFreq
        {
            get { return slidingLoadMinFreq; }
            set
            {
                try
                {
                    // Accepts 0 through 1.0E+12 inclusive. For example, 2.5e9 is stored, while -1
                    // throws VNAArgumentException and keeps the old value.
                    if (value < 0 || value > 1.0E+12)
                        throw new VNAArgumentException(ExceptionEnum.E_UNKNOWN_REASON_EXCEPTION,
                                                       "Out of range. Must be greater than 0 and less than 1THz.",
                                                       "GenRange.");
                    slidingLoadMinFreq = value;

                }
                catch (VNAArgumentException e)
                {
                    throw e;
                }
                catch (Exception ex)
                {
                    // Non-range exceptions are logged and swallowed, and the value stays
                    // unchanged.
                    MtELWrapper.WriteErrorToEventLog("Exception caught when setting slidingLoadMinFreq of SOLXWaveGuide.", ex);
                }
            }
        }

        #endregion
    }
}
