/*
 * Holds the reflection standards for a W1 connector of one sex: an open, a short, a set of three
 * offset shorts, one load, and the sliding-load minimum frequency. The constructor fixes the label
 * to "W1" and the frequency to 2 GHz, then fills the models from hard-coded female or male
 * coefficients; RestoreFactoryCoef rebuilds them the same way. The SOLX model for id X25 reads and
 * writes these models and the frequency through the shared W1 kit, so changes here are seen there
 * too. State is saved and restored through ISerializable, and the "BreakPoint" entry is optional
 * on read.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.Security.Permissions;
using ObneTec.PostProcessing.Calibration;
using ObneTec.MTEnum;
using ObneTec.VNAException;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// Serialized by hand, so the key names in GetObjectData and the deserialization constructor
    /// must stay in step.
    /// </summary>
    [Serializable]
    class W1RefModel : IW1RefModel, ISerializable 
    {
        /// <summary>
        /// Base label with no sex suffix; Label and TestPortLabel append one when they are read.
        /// </summary>
        private string label;

        /// <summary>
        /// Three offset shorts created by CreateFemaleModel or CreateMaleModel; it can only be
        /// replaced from inside this assembly.
        /// </summary>
        private IShortModelCollection offsetShorts;

        private IShortModel shortModel;
        private IOpenModel openModel;
        private ILoadModel loadModel1;

        private ConnectorSex sex;

        /// <summary>
        /// Starts at 2 GHz and is set to the same value again by the constructor and
        /// RestoreFactoryCoef.
        /// </summary>
        private double slidingLoadMinFreq = 2.0e9;

        //*************************************************************
        public W1RefModel(ConnectorSex s)
        {
            // Sex is stored before the models are built, although the Create methods do not read
            // it.
            sex = s;
            CreateLabel();
            // Goes through the setter; 2e9 is in range and equals the field's initial value, so
            // nothing is written and no exception is raised.
            SetSlidingLoadMinFreq();

            if (sex == ConnectorSex.Female)
            {
                CreateFemaleModel();
            }
            else
            {
                CreateMaleModel();
            }

 
        }

        // Used for deserialization
        protected W1RefModel(SerializationInfo info, StreamingContext context)
        {           
            // Any missing entry among the first six throws, is logged, and is rethrown, so
            // deserialization fails as a whole.
            try
            {
                label = info.GetString("Label");
                offsetShorts = (IShortModelCollection)info.GetValue("OffsetShorts", typeof(IShortModelCollection));
                openModel = (IOpenModel)info.GetValue("OpenModel", typeof(IOpenModel));
                shortModel = (IShortModel)info.GetValue("ShortModel", typeof(IShortModel));
                loadModel1 = (ILoadModel)info.GetValue("LoadModel", typeof(ILoadModel));
                sex = (ConnectorSex)info.GetValue("Sex", typeof(ConnectorSex));

                // "BreakPoint" is optional: when the key is absent, the field keeps its 2 GHz
                // initializer.
                try
                {
                    slidingLoadMinFreq = info.GetDouble("BreakPoint");
                }
                catch (Exception)
                { }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of W1RefModel.", e);
                throw;
            }
        }

        /// <summary>
        /// Serialize the W1RefModel
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the same keys the deserialization constructor reads, with the load stored
            // under "LoadModel".
            try
            {
                info.AddValue("Label", label);
                info.AddValue("OffsetShorts", offsetShorts);
                info.AddValue("OpenModel", openModel);
                info.AddValue("ShortModel", shortModel);
                info.AddValue("LoadModel", loadModel1);
                info.AddValue("Sex", sex);
                // Mirrors the optional read of "BreakPoint" in the deserialization constructor.
                try
                {
                    info.AddValue("BreakPoint", slidingLoadMinFreq);
                }
                catch (Exception)
                {
                    // some may not have this
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of W1RefModel.", e);
                throw e;
            }
        }

        //**************************************************************
        private void CreateLabel()
        {
            // Reset only here, at construction; a value set through Label is kept by
            // RestoreFactoryCoef.
            label = "W1";
        }

        private void SetSlidingLoadMinFreq()
        {
            // Uses the property setter; 2e9 is within the 0 to 1e12 range, so no exception is
            // possible.
            SlidingLoadMinFreq = 2.0e9;
        }

        //**************************************************************
        private void CreateFemaleModel()
        {
            // Replaces the open and short with new objects, so references taken earlier (such as
            // by the SOLX X25 model) keep the old ones.
            this.OpenModel = new OpenModel(9.63e-15, 3.7473e-25, -4.96e-36, 1.54e-47, .00151);
            this.ShortModel = new ShortModel(9.8e-13, 2.48e-24, -1.02e-33, 1.64e-44, .00202);
            // Three entries at lengths .00202, .00265 and .00318, the same lengths as in the male
            // table; the first matches the main short's length.
            OffsetShorts = new ShortModelCollection(3);
            OffsetShorts[0].Inductance0 = -4.193e-12;
            OffsetShorts[0].Inductance1 = 1.3085e-21;
            OffsetShorts[0].Inductance2 = -2.5137e-32;
            OffsetShorts[0].Inductance3 = 1.282e-43;
            OffsetShorts[0].Length = .00202;
            OffsetShorts[1].Inductance0 = 9.45e-13;
            OffsetShorts[1].Inductance1 = 5.4452e-22;
            OffsetShorts[1].Inductance2 = -1.232e-32;
            OffsetShorts[1].Inductance3 = 7.24e-44;
            OffsetShorts[1].Length = .00265;
            OffsetShorts[2].Inductance0 = 3.08e-12;
            OffsetShorts[2].Inductance1 = -1.0612e-22;
            OffsetShorts[2].Inductance2 = 3.5e-33;
            OffsetShorts[2].Inductance3 = -2.18e-44;
            OffsetShorts[2].Length = .00318;
            // A new load object replaces any previous one, including one already shared with a
            // SOLX model.
            LoadModel1 = new LoadModel();
        }

        private void CreateMaleModel()
        {
            // Any sex that is not Female, including a value that is neither sex, builds these male
            // coefficients.
            this.OpenModel = new OpenModel(4.43e-15, -1.109e-27, 1.465e-35, -1.768e-46, .00193);
            this.ShortModel = new ShortModel(9.8e-13, 2.48e-24, -1.05e-33, 1.64e-44, .00202);
            // Only the inductance coefficients differ from the female set; the three lengths are
            // the same.
            OffsetShorts = new ShortModelCollection(3);
            OffsetShorts[0].Inductance0 = 3.13e-12;
            OffsetShorts[0].Inductance1 = -9.7186e-22;
            OffsetShorts[0].Inductance2 = 2.501e-32;
            OffsetShorts[0].Inductance3 = -1.464e-43;
            OffsetShorts[0].Length = .00202;
            OffsetShorts[1].Inductance0 = -2.13e-12;
            OffsetShorts[1].Inductance1 = 1.1174e-21;
            OffsetShorts[1].Inductance2 = -2.0445e-32;
            OffsetShorts[1].Inductance3 = 9.68e-44;
            OffsetShorts[1].Length = .00265;
            OffsetShorts[2].Inductance0 = -1.8e-15;
            OffsetShorts[2].Inductance1 = -1.50246e-22;
            OffsetShorts[2].Inductance2 = 3.138e-33;
            OffsetShorts[2].Inductance3 = -1.07e-44;
            OffsetShorts[2].Length = .00318;
            LoadModel1 = new LoadModel();
        }

        /// <summary>
        /// Rebuilds all models and resets the frequency to 2 GHz without changing the stored Sex or
        /// label, so passing another sex leaves Label showing the old one.
        /// </summary>
        public void RestoreFactoryCoef(ConnectorSex connectorSex)
        {
            if (connectorSex == ConnectorSex.Female)
            {
                CreateFemaleModel();
            }
            else
            {
                CreateMaleModel();
            }
            SetSlidingLoadMinFreq();
        }

        public ConnectorSex Sex { get { return sex; } set { sex = value; } }

        /// <summary>
        /// (Read Only) TestPortLabel for the reflection model: Label(M/F) string, e.g.
        /// "W1(F)" or "W1(M)".
        /// </summary>
        public string TestPortLabel
        {
            get
            {
                // Shows the mating port's sex, the opposite of Label: a female W1 reads "W1(M)".
                if (Sex == ObneTec.MTEnum.ConnectorSex.Female)
                {
                    return label + "(M)";
                }
                else if (Sex == ObneTec.MTEnum.ConnectorSex.Male)
                {
                    return label + "(F)";
                }
                else
                {
                    return label;
                }
            }
        }

        /// <summary>
        /// (R/W) Label for the reflection model: Label(M/F) string, e.g. "W1(F),
        /// "W1(M)".
        /// </summary>
        public string Label
        {
            get
            {
                // The suffix is added on every read, so after setting Label to "W1(F)" on a female
                // model, reading it returns "W1(F)(F)".
                if (Sex == ObneTec.MTEnum.ConnectorSex.Female)
                {
                    return label + "(F)";
                }
                else if (Sex == ObneTec.MTEnum.ConnectorSex.Male)
                {
                    return label + "(M)";
                }
                else
                {
                    return label;
                }
            }
            // Stores the text as the base label; the getter still appends the sex suffix.
            set
            {
                label = value;
            }

        }

        /// <summary>
        /// (R/W) The wafer short reflection model.
        /// </summary>
        public IShortModel ShortModel { get { return shortModel; } set { shortModel = value; } }

        /// <summary>
        /// (R/W) The W1 open reflection model.
        /// </summary>
        public IOpenModel OpenModel { get { return openModel; } set { openModel = value; } }

        /// <summary>
        /// (R/W) The single sliding load mismatch model
        /// </summary>
        public ILoadModel LoadModel1 { get { return loadModel1; } set { loadModel1 = value; } }
        
        /// <summary>
        /// (R/W) The SlidingLoadMinFreq property for 1 port cal with a sliding load.
        /// The size of the domain for the load model increases with freq so (below 2 GHz)
        /// the time domain transform does not smear more error into the results.
        /// This set/get pair provides access to the frequency at which the full domain of the
        /// load will be used in the 1 port cal.
        /// 
        /// This checks for valid double set value. A Range exception is raised if the value is
        /// out of range.
        /// </summary>
        public double SlidingLoadMinFreq
        {
            get
            {
                return slidingLoadMinFreq;
            }

            set
            {
                // Kept before the range check so the finally block writes only when the value
                // actually changes.
                double oldValue = SlidingLoadMinFreq;
                try
                {
                    // check that it is within the required range and set it
                    if ((value < 0) || (value > 1.0e12))
                    {
                        // Clamps before throwing: 2e12 becomes 1e12, the exception is raised, and
                        // the finally block still stores 1e12 before it reaches the caller.
                        if (value < 0)
                        {
                            value = 0;
                        }
                        else
                        {
                            value = 1.0e12;
                        }
                        throw new VNAArgumentException(ExceptionEnum.GenRange,
                            "Out of range. Must be greater than 0 and less than 1THz.",
                            "GenRange.");
                    }
                }
                catch (VNAArgumentException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when setting slidingLoadMinFreq of W1RefModel.", e);
                }
                finally
                {
                    // Writes the clamped or valid value only if it differs; for example, setting
                    // 3e9 when the field holds 2e9 stores 3e9.
                    if (value != oldValue)
                    {
                        slidingLoadMinFreq = value;
                    }
                }
            }
        }

        /// <summary>
        /// Indexed 0 to 2 after construction; its getter is public, so callers can change the
        /// entries in place.
        /// </summary>
        public IShortModelCollection OffsetShorts
        {
            get
            {
                return offsetShorts;
            }

            // Internal so that only code in this assembly, such as the Create methods, can replace
            // the whole collection.
            internal set { offsetShorts = value; }
        }
    }
}
