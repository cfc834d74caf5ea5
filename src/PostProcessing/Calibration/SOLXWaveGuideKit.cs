/*
 * Stores the settings of one SOLX waveguide calibration kit: its id, an open model, a simplified
 * load model and a minimum sliding-load frequency. These sit on top of the cutoff, dielectric and
 * first-short values held by WaveGuideKit. The public constructor builds defaults from an id, and
 * the serialization constructor rebuilds the same fields instead. GetObjectData writes the base
 * values first, then "KitId", "Open", "Load" and "BreakPoint". InitializeFromClone copies another
 * kit's values into this instance and updates the existing open and load objects in place rather
 * than replacing them.
 */
using System;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;
using ObneTec.VNAException;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    internal class SOLXWaveGuideKit : WaveGuideKit, ISOLXWaveGuideKit
    {
        /// <summary>
        /// Both constructors overwrite this initial id.
        /// </summary>
        private CalKitConst.SOLXWaveGuideKitId kitId = CalKitConst.SOLXWaveGuideKitId.WM137;

        private IOpenModel open;
        private ISimplifiedLoadModel load;

        /// <summary>
        /// Minimum sliding-load frequency in Hz, because the setter checks it against 1.0E+12 and
        /// names 1THz. It is saved under the key "BreakPoint" and defaults to 2.0E+09.
        /// </summary>
        private double slidingLoadMinFreq = 2.0E+09;

        public SOLXWaveGuideKit(CalKitConst.SOLXWaveGuideKitId id, ICalKitAccessPoint kitAccess)
            : base(kitAccess)
        {
            // The label is looked up by the id's integer value, so the order of WaveGuideKitName
            // must follow the enum, and an id past the end of the table throws.
            Label = CalKitConst.WaveGuideKitName[(int) id];
            kitId = id;

            // These concrete model types matter: InitializeFromClone casts both fields back to
            // SimplifiedLoadModel and OpenModel.
            load = new SimplifiedLoadModel(50, 0);
            open = new OpenModel(0, 0, 0, 0, 0);

            slidingLoadMinFreq = 2.0E+09;
        }

        /// <summary>
        /// Goes through the property setter, so the 0 to 1.0E+12 range check applies.
        /// </summary>
        private void SetSlidingLoadMinFreq()
        {

            SlidingLoadMinFreq = 2.0e9;

        }

        protected SOLXWaveGuideKit(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                // Key names and types must match those written in GetObjectData, or GetValue
                // throws.
                kitId =
                    (CalKitConst.SOLXWaveGuideKitId)
                    info.GetValue("KitId", typeof (CalKitConst.SOLXWaveGuideKitId));
                open = (IOpenModel) info.GetValue("Open", typeof (IOpenModel));
                load = (ISimplifiedLoadModel) info.GetValue("Load", typeof (ISimplifiedLoadModel));

                // A missing "BreakPoint" throws inside this inner try and is ignored, so the field
                // keeps its 2.0E+09 initializer and older data without the key still loads.
                try
                {
                    slidingLoadMinFreq = info.GetDouble("BreakPoint");
                }
                catch (Exception )
                {
                }
            }
            catch (Exception e)
            {
                // Any other read failure is logged and rethrown, so deserialization of the kit
                // fails.
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SOLXWaveGuideKit.", e);
                throw e;
            }
        }


        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Base values go first, so the WaveGuideKit and CalKit entries share this
                // SerializationInfo with the SOLX entries.
                base.GetObjectData(info, context);
                info.AddValue("KitId", kitId);
                info.AddValue("Open", open);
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
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SOLXWaveGuideKit.", e);
                throw e;
            }
        }

        ///<summary>
        /// Clones SOLXWaveGuideKit
        ///</summary>
        internal void InitializeFromClone(ISOLXWaveGuideKit clone)
        {
            // Order: base values, id, then the open and load models are copied into the existing
            // objects, then the frequency. If open or load was replaced through the properties by
            // another implementation, the cast throws InvalidCastException, and fields copied
            // before that step stay changed.
            try
            {
                base.InitializeFromClone((WaveGuideKit)clone);
                kitId = clone.KitId;
                ((OpenModel) open).InitializeFromClone(clone.OpenModel);
                ((SimplifiedLoadModel) load).InitializeFromClone(clone.LoadModel);
                // Copied straight into the field, so the setter's range check is not applied.
                slidingLoadMinFreq = clone.SlidingLoadMinFreq;
            }
            catch (Exception e)
            {
                // Failures are only logged, so the caller gets no sign that the copy stopped part
                // way.
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SolxWaveguideKit.", e);
            }
        }

        #region ISOLXWaveGuideKit Members

        public CalKitConst.SOLXWaveGuideKitId KitId
        {
            get { return kitId; }
            set { kitId = value; }
        }

        public ISimplifiedLoadModel LoadModel
        {
            get { return load; }
            // Replaces the reference without any check; a non-SimplifiedLoadModel here makes a
            // later InitializeFromClone fail at its cast.
            set { load = value; }
        }


        public IOpenModel OpenModel
        {
            get { return open; }
            set { open = value; }
        }

        public double SlidingLoadMinFreq
        {
            get { return slidingLoadMinFreq; }
            set
            {
                try
                {
                    // Accepts 0 through 1.0E+12 inclusive. For example, 2.5e9 is stored, while -1
                    // or 1.5e12 throws VNAArgumentException and leaves the old value.
                    if (value < 0 || value > 1.0E+12)
                        throw new VNAArgumentException(ExceptionEnum.E_UNKNOWN_REASON_EXCEPTION,
                                                       "Out of range. Must be greater than 0 and less than 1THz.",
                                                       "GenRange.");
                    slidingLoadMinFreq = value;

                }
                catch (VNAArgumentException e)
                {
                    // Range errors reach the caller.
                    throw e;
                }
                catch (Exception ex)
                {
                    // Any other exception is logged and swallowed, and the stored value stays
                    // unchanged.
                    MtELWrapper.WriteErrorToEventLog("Exception caught when setting slidingLoadMinFreq of SOLXWaveGuide.", ex);
                }
            }
        }
        #endregion
    }
}
