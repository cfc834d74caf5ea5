/*
 * Builds and holds the short, open and load reference models for one SOLX connector, chosen by
 * connector id and sex, for use in calibration. The constructor and RestoreFactoryCoef both pick
 * CreateFemaleModel or CreateMaleModel, which fill the models from fixed coefficient tables, and
 * then call SetSlidingLoadMinFreq. For the W1 id (X25) the models and the sliding-load minimum
 * frequency are taken from the shared W1 kit through KitAccessPoint rather than stored here, so
 * changes made through this object reach that kit. State is saved through ISerializable under
 * fixed key names and can be copied from another model with InitializeFromClone.
 */
using System;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;
using static ObneTec.PostProcessing.Calibration.CalKitConst;
using ObneTec.VNAException;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// Serialized by hand through GetObjectData and the protected SerializationInfo constructor, so
    /// every new field needs a matching key in both places.
    /// </summary>
    [Serializable]
    class SOLXRefModel : ConnectorObjects, ISOLXRefModel, ISerializable
    {
        /// <summary>
        /// Selects the coefficient table and the label, and decides whether the sliding-load
        /// frequency is read and written locally or on the W1 kit.
        /// </summary>
        private SOLXConnectorId id;
        private IShortModel shortModel;
        private IOpenModel openModel;
        private ILoadModel loadModel1;
        private ILoadModel loadModel2;

        /// <summary>
        /// The connector's own sex; Label shows it as is, while TestPortLabel shows the opposite
        /// sex.
        /// </summary>
        private ConnectorSex sex;
        /// <summary>
        /// Stays 0 except for PC35, which sets 7e-15 in both sexes.
        /// </summary>
        private double shortAngle;

        /// <summary>
        /// Local store for the sliding-load minimum frequency; the property ignores it when id is
        /// X25.
        /// </summary>
        private double slidingLoadMinFreq = 2.0e9;

        //*************************************************************
        public SOLXRefModel(SOLXConnectorId id, ConnectorSex s, ICalKitAccessPoint kitAccess) :
            base(kitAccess)
        {
            // Any failure below is only logged, so the object can come out with some models still
            // null.
            try
            {
                Id = id;
                sex = s;

                // Any sex other than Female, including values that are neither Female nor Male,
                // takes the male table.
                if (sex == ConnectorSex.Female)
                {
                    CreateFemaleModel(id);
                }
                else
                {
                    CreateMaleModel(id);
                }

                // Runs after the models are built and goes through the property setter, so for X25
                // the frequency is written to the W1 kit model if it differs from that model's
                // current value.
                SetSlidingLoadMinFreq(id);
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so the caller receives the object even after a
                // failure.
                MtELWrapper.WriteErrorToEventLog("Exception caught in the SOLXRefModel constructor. " + e.Message);
            }
        }


        // Used for deserialization
        protected SOLXRefModel(SerializationInfo info, StreamingContext context)
        {
            try
            {
                try
                {
                    // The reads run in order, so the first missing key throws, the inner catch
                    // swallows it, and every later field keeps its default; for example, if
                    // "ShortAngle" is absent, the open, short, id and sex values are not restored.
                    slidingLoadMinFreq = info.GetDouble("BreakPoint");
                    loadModel1 = (ILoadModel)info.GetValue("LoadModel1", typeof(ILoadModel));
                    loadModel2 = (ILoadModel)info.GetValue("LoadModel2", typeof(ILoadModel));
                    shortAngle = info.GetDouble("ShortAngle");
                    openModel = (IOpenModel)info.GetValue("OpenModel", typeof(IOpenModel));
                    shortModel = (IShortModel)info.GetValue("ShortModel", typeof(IShortModel));
                    id = (SOLXConnectorId)info.GetValue("Id", typeof(SOLXConnectorId));
                    sex = (ConnectorSex)info.GetValue("Sex", typeof(ConnectorSex));
                }
                catch (Exception)
                { 
                    // these may not exist
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of W1RefModel.", e);
                throw;
            }
        }

        /// <summary>
        /// Serialize the SOLXRefModel
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                try
                {
                    // The key names must match the ones read by the deserialization constructor,
                    // including "BreakPoint" for the sliding-load frequency.
                    info.AddValue("BreakPoint", slidingLoadMinFreq);
                    info.AddValue("LoadModel1", loadModel1);
                    info.AddValue("LoadModel2", loadModel2);
                    info.AddValue("ShortAngle", shortAngle);
                    info.AddValue("OpenModel", openModel);
                    info.AddValue("ShortModel", shortModel);
                    info.AddValue("Id", id);
                    info.AddValue("Sex", sex);
                }
                catch (Exception)
                {
                    // may not exist
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SOLXREfModel.", e);
                throw e;
            }
        }

        /// <summary>
        /// Copies coefficients into the existing model objects instead of replacing the references,
        /// so anyone holding those objects sees the new values; Id and SlidingLoadMinFreq are not
        /// copied, and a model that is not the concrete class throws InvalidCastException, which is
        /// logged after the earlier steps have already been applied.
        /// </summary>
        internal void InitializeFromClone(ISOLXRefModel clone)
        {
            try
            {
                ((LoadModel)loadModel1).InitializeFromClone(clone.LoadModel1);
                ((LoadModel)loadModel2).InitializeFromClone(clone.LoadModel2);
                // The angle and sex are plain values, so they are assigned directly rather than
                // cloned.
                shortAngle = clone.ShortAngle;
                ((OpenModel)openModel).InitializeFromClone(clone.OpenModel);
                ((ShortModel)shortModel).InitializeFromClone(clone.ShortModel);
                sex = clone.Sex;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SOLXREFModel.", e);
            }
        }
  
        //**************************************************************
        private void SetSlidingLoadMinFreq(SOLXConnectorId id)
        {
            // set non sliding load cal kits to a default value
            if (id >= SOLXConnectorId.X1000F)
            {
                // Every microstrip id (X1000F and above) gets 2 GHz before the coax switch is
                // reached.
                SlidingLoadMinFreq = 2.0e9;
                return;
            }

            // Only APC7 and TYPEN differ from the 2 GHz default among coax ids; for example, TYPEN
            // sets 4.0e9 through the setter, which lies inside the allowed 0 to 1e12 range.
            switch (id)
            {
                case SOLXConnectorId.APC7:
                case SOLXConnectorId.TYPEN:
                    SlidingLoadMinFreq = 4.0e9;
                    break;

                default:
                    SlidingLoadMinFreq = 2.0e9;
                    break;
            }
        }

        private void CreateFemaleModel(SOLXConnectorId id)
        {
            // Reset first so that ids which do not set an angle, such as SMA, do not keep a value
            // from an earlier call made through RestoreFactoryCoef.
            ShortAngle = 0;
            switch (id)
            {
                case SOLXConnectorId.X200P:
                    this.OpenModel = new OpenModel(9.1e-14, -2.2e-25, 7.5e-35, 1.3e-45, 0);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0);
                    ShortAngle = 0;
                    break;
                case SOLXConnectorId.DBSEXED:
                    this.OpenModel = new OpenModel(2.4e-14, -4.25e-25, 1e-35, 6e-46, 0.005);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0.005);
                    ShortAngle = 0;
                    break;
                case SOLXConnectorId.MIL292F:
                    this.OpenModel = new OpenModel(0, 0, 0, 0, 0.01257);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0.0127);
                    ShortAngle = 0;
                    break;
                case SOLXConnectorId.MIL344F:
                    this.OpenModel = new OpenModel(0, 0, 0, 0, 0.00732);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0.00732);
                    ShortAngle = 0;
                    break;
                case SOLXConnectorId.X1000P:
                    this.OpenModel = new OpenModel(5.5e-14, 0, 0, 0, 0);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0);
                    break;
                case SOLXConnectorId.SMA:
                    this.OpenModel = new OpenModel(3.2e-14, 1e-25, -5e-35, 1e-43, 0.02);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0.02);
                    break;
                case SOLXConnectorId.PC35:

                    this.OpenModel = new OpenModel(2.3e-14, -5.5e-25, 1e-35, 7e-46, 0.005);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0.005);
                    ShortAngle = 0.000000000000007;
                    break;
                case SOLXConnectorId.PC275:
                    this.OpenModel = new OpenModel(7.9e-14, 0, 4e-35, 0, 0.01805);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0.005);
                    break;
                case SOLXConnectorId.TYPEN:
                    this.OpenModel = new OpenModel(2.9722e-17,1.6578e-28,-3.5385e-39,7.1e-50,0.0062511);
                    this.ShortModel = new ShortModel(2.1636e-12, -1.4635e-22, 4.0443e-33, -3.63e-47, 0.0067644);

                    break;
                case SOLXConnectorId.APC7:
                    this.OpenModel = new OpenModel(-1e-15, -2.75e-25, 6.25e-36, 0, 0.00475);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0.0051);
                    
                    break;

                // this is for W1
                case SOLXConnectorId.X25:
                    // Assigns the W1 kit's own model objects instead of new ones, so edits through
                    // this SOLX model change the W1 kit as well.
                    this.OpenModel = KitAccessPoint.W1Kit.FemaleModel.OpenModel;
                    this.ShortModel = KitAccessPoint.W1Kit.FemaleModel.ShortModel;
                    this.LoadModel1 = KitAccessPoint.W1Kit.FemaleModel.LoadModel1;
                    // LoadModel2 is given the W1 female LoadModel1 object, so both load slots
                    // refer to one instance.
                    this.LoadModel2 = KitAccessPoint.W1Kit.FemaleModel.LoadModel1;
                    break;
                default:
                    // Unlisted ids get all-zero models tagged CalKitColor.Unknown.
                    this.OpenModel = new OpenModel(0, 0, 0, 0, 0, CalKitColor.Unknown);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0, CalKitColor.Unknown);
                    break;
            }

            // if not W1 create load models
            if (this.id != SOLXConnectorId.X25)
            {
                // Tests the stored id field, not the argument, before this; in the constructor
                // they match because Id is set first, while in RestoreFactoryCoef the field
                // decides whether the loads are replaced.
                LoadModel1 = new LoadModel();
                LoadModel2 = new LoadModel();
            }
        }

        private void CreateMaleModel(SOLXConnectorId id)
        {
            ShortAngle = 0;
            switch (id)
            {
                case SOLXConnectorId.X200P:
                    this.OpenModel = new OpenModel(9.1e-14, -2.2e-25, 7.5e-35, 1.3e-45, 0);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0);
                    break;
                case SOLXConnectorId.DBSEXED:
                    this.OpenModel = new OpenModel(2.4e-14, -2.5e-25, 1e-35, 5e-46, 0.005);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0.005);
                    break;
                case SOLXConnectorId.MIL292F:
                    this.OpenModel = new OpenModel(0, 0, 0, 0, 0.0124);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0.0127);
                    break;
                case SOLXConnectorId.MIL344F:
                    this.OpenModel = new OpenModel(0, 0, 0, 0, 0.01783);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0.01783);
                    break;
                case SOLXConnectorId.X1000P:
                    this.OpenModel = new OpenModel(2.3e-14, 0, 0, 0, 0);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0);
                    break;
                case SOLXConnectorId.SMA:
                    this.OpenModel = new OpenModel(3.2e-14,1e-25, -5e-35, 1e-43, 0.02);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0.02);
                    break;

                case SOLXConnectorId.PC35:

                    this.OpenModel = new OpenModel(2.6e-14, -5.5e-25, 1e-35, 5e-46, 0.005);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0.005);
                    ShortAngle = 0.000000000000007;
                    break;
                case SOLXConnectorId.PC275:
                    this.OpenModel = new OpenModel(7.9e-14, 0, 4e-35, 0, 0.02527);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0.02527);
                    break;
                case SOLXConnectorId.TYPEN:
                    this.OpenModel = new OpenModel(2.9722e-17,1.6578e-28,-3.5385e-39,7.1e-50,0.0062511);
                    this.ShortModel = new ShortModel(2.1636e-12, -1.4635e-22, 4.0443e-33, -3.63e-47, 0.0067644);
                    break;
                case SOLXConnectorId.APC7:
                    this.OpenModel = new OpenModel(0, -2e-25, 5e-36, 0, 0.00475);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0.0051);
                    break;

                // this is for W1
                case SOLXConnectorId.X25:
                    this.OpenModel = KitAccessPoint.W1Kit.MaleModel.OpenModel;
                    this.ShortModel = KitAccessPoint.W1Kit.MaleModel.ShortModel;
                    this.LoadModel1 = KitAccessPoint.W1Kit.MaleModel.LoadModel1;
                    this.LoadModel2 = KitAccessPoint.W1Kit.MaleModel.LoadModel1;
                    break;
                    
                default:
                    this.OpenModel = new OpenModel(0, 0, 0, 0, 0, CalKitColor.Unknown);
                    this.ShortModel = new ShortModel(0, 0, 0, 0, 0, CalKitColor.Unknown);
                    break;
            }

            // if not W1 create load models
            if (id != SOLXConnectorId.X25)
            {
                // Unlike the female path, this check uses the argument id, so X25 keeps the W1
                // load objects assigned in the switch above.
                LoadModel1 = new LoadModel();
                LoadModel2 = new LoadModel();
            }
        }

        /// <summary>
        /// Rebuilds every model as fresh objects, or as the W1 kit's objects for X25, and resets
        /// the sliding-load frequency; the stored Id and Sex are not changed, so Label keeps
        /// showing the old sex if a different one is passed.
        /// </summary>
        public void RestoreFactoryCoef(SOLXConnectorId id, ConnectorSex connectorSex)
        {
            try
            {
                if (connectorSex == ConnectorSex.Female)
                {
                    CreateFemaleModel(id);
                }
                else
                {
                    CreateMaleModel(id);
                }
                // Called after the models are rebuilt; a range error here cannot happen because
                // the table values lie within 0 to 1e12.
                SetSlidingLoadMinFreq(id);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in the RestoreFactoryCoef method.  " + e.Message);
            }
        }

        public ConnectorSex Sex { get { return sex; } set { sex = value; } }
        public SOLXConnectorId Id { get { return id; } set { id = value; } }

        /// <summary>
        /// Reads the label of the parent kit entry for the current Id; it depends on KitAccessPoint
        /// holding an entry for that id in the matching collection.
        /// </summary>
        private string GetParentLabel()
        {
            string parentLabel = "";

            // Ids below X1000F are looked up among coax kits and all others among microstrip kits,
            // matching the split in SetSlidingLoadMinFreq.
            if (Id < SOLXConnectorId.X1000F)
            {
                parentLabel = KitAccessPoint.SOLXCoaxKits[Id].Label;
            }
            else
            {
                parentLabel = KitAccessPoint.SOLXMicrostripKits[Id].Label;
            }

            return parentLabel;
        }

        /// <summary>
        /// (Read Only) Label for the reflection model: Label(M/F) string, e.g. "Type-N(M)",
        /// "35P(M)" or "V33F(F)".
        /// </summary>
        public string TestPortLabel
        {
            get
            {
                // Gives the sex of the mating test port: a female connector yields the parent
                // label plus "(M)" and a male one yields "(F)".
                if (Sex == ObneTec.MTEnum.ConnectorSex.Female)
                {
                    return GetParentLabel() + "(M)";
                }
                else if (Sex == ObneTec.MTEnum.ConnectorSex.Male)
                {
                    return GetParentLabel() + "(F)";
                }
                else
                {
                    return GetParentLabel();
                }
            }
        }

        /// <summary>
        /// (SET not allowed) Label for the reflection model: Label(M/F) string, e.g.
        /// ""Type-N(F), "Type-N(M)", "35P(M)" or "V33F(F)".
        /// </summary>
        public string Label
        {
            // Gives the connector's own sex, e.g. a female Type-N yields "Type-N(F)"; any other
            // sex value gives the bare parent label.
            get
            {
                if (Sex == ObneTec.MTEnum.ConnectorSex.Female)
                {
                    return GetParentLabel() + "(F)";
                }
                else if (Sex == ObneTec.MTEnum.ConnectorSex.Male)
                {
                    return GetParentLabel() + "(M)";
                }
                else
                {
                    return GetParentLabel();
                }
            }
        }

        /// <summary>
        /// (R/W) The SolX short model for the selected cal kit / line type.
        /// </summary>
        public IShortModel ShortModel { get { return shortModel; } set { shortModel = value; } }

        /// <summary>
        /// (R/W) The SolX open model for the selected cal kit / line type.
        /// </summary>
        public IOpenModel OpenModel { get { return openModel; } set { openModel = value; } }

        /// <summary>
        /// (R/W) The single sliding load mismatch model
        /// </summary>
        public ILoadModel LoadModel1 { get { return loadModel1; } set { loadModel1 = value; } }

        /// <summary>
        /// (R/W) The another single sliding load mismatch model for TRL-LRL Cal
        /// </summary>
        public ILoadModel LoadModel2 { get { return loadModel2; } set { loadModel2 = value; } }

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
            // For X25, the value comes from the W1 kit model of the matching sex, and the local
            // field is ignored.
            get
            {
                // for W1 we retrieve the sliding load model from the W1 model not the SOLX model
                double freq = slidingLoadMinFreq;

                // if it is a W1 model type for both male and female
                if (id == SOLXConnectorId.X25)
                {
                    if (sex == ConnectorSex.Female)
                    {
                        freq = KitAccessPoint.W1Kit.FemaleModel.SlidingLoadMinFreq;
                    }
                    else
                    {
                        freq = KitAccessPoint.W1Kit.MaleModel.SlidingLoadMinFreq;
                    }
                }

                return freq;
            }

            set
            {
                    // Taken through the getter, so for X25 the comparison in the finally block is
                    // against the W1 kit's current value.
                    double oldValue = SlidingLoadMinFreq;
                    try
                    {
                        // check that it is within the required range and set it
                        if ((value < 0) || (value > 1.0e12))
                        {
                            // The value is clamped before the exception is thrown; for example,
                            // 5e12 becomes 1e12 and -1 becomes 0.
                            if (value < 0)
                            {
                                value = 0;
                            }
                            else
                            {
                                value = 1.0e12;
                            }
                            // Thrown from inside the try, so the finally block still runs after
                            // the rethrow and stores the clamped value before the caller sees the
                            // error.
                            throw new VNAArgumentException(ExceptionEnum.GenRange,
                                "Out of range. Must be greater than 0 and less than 1THz.",
                                "GenRange.");
                        }
                    }
                    catch (VNAArgumentException e)
                    {
                        // Rethrown so that the range error reaches the caller; the finally block
                        // runs first.
                        throw e;
                    }
                    catch (Exception e)
                    {
                        MtELWrapper.WriteErrorToEventLog("Exception caught when setting slidingLoadMinFreq of SolxRefModel.", e);
                    }
                    finally
                    {
                        // Writes only on change; for example, setting 2e9 while the current value
                        // is 2e9 leaves both stores untouched.
                        if (value != oldValue)
                        {
                            // check if W1
                            if (id == SOLXConnectorId.X25)
                            {
                                // For X25 the write goes to the W1 kit model of the matching sex,
                                // and any sex other than Female goes to the male model.
                                if (sex == ConnectorSex.Female)
                                {
                                    KitAccessPoint.W1Kit.FemaleModel.SlidingLoadMinFreq = value;
                                }
                                else
                                {
                                    KitAccessPoint.W1Kit.MaleModel.SlidingLoadMinFreq = value;
                                }
                            }
                            else
                            {
                                // Reached only for non-W1 ids, which are the only case in which
                                // the getter reads this field.
                                slidingLoadMinFreq = value;
                            }
                        }
                    }           
            }
        }

        /// <summary>
        /// (R/W) The shortAngle property for shorts that have an angle offset. Not all have
        /// this value. Always set it to 0.0 for all other shorts.
        /// </summary>
        public double ShortAngle
        {
            get
            {
                return shortAngle;
            }

            set
            {
                shortAngle = value;
            }
        }
    }
}
