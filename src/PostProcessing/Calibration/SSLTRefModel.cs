/*
 * Reference model for one SSLT kit entry of a given id and sex. It holds a collection of offset
 * shorts, two load models, a serial number and the minimum frequency for the sliding load. The
 * constructor and RestoreFactoryCoef build the shorts and loads: X30_PF takes them from the W1 kit
 * model of the same sex, and every other id gets two zeroed shorts and two new loads. For X30_PF
 * the sliding-load minimum is read from and written to the W1 kit, not the local field. Label and
 * TestPortLabel take the id's label from the kit table and add a sex suffix.
 */
using System;
using System.Security.Permissions;
using System.Text;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;
using ObneTec.MTEnum;
using ObneTec.VNAException;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// Class contains information about reflection coef, delay, loss  
    /// for each frequency for a chosen x cal kit type and sex
    /// </summary>
    [Serializable]
    internal class SSLTRefModel : ConnectorObjects, ISSLTRefModel, ISerializable
    {
        IShortModelCollection shortsModel;
        ConnectorSex sex;
        CalKitConst.SSLTConnectorId id;
        ILoadModel loadModel1;
        ILoadModel loadModel2;
        string serialNumber = "XXXXXX";

        /// <summary>
        /// Puts the field back to the same default as its initializer, whatever the id; for X30_PF
        /// the getter ignores this field anyway.
        /// </summary>
        private void SetSlidingLoadMinFreq(CalKitConst.SSLTConnectorId id)
        {
            slidingLoadMinFreq = 2000000000;
        }
        /// <summary>
        /// The field initializer runs before the constructor body, so the call in the constructor
        /// assigns the same value again.
        /// </summary>
        double slidingLoadMinFreq = 2000000000;

        public SSLTRefModel(CalKitConst.SSLTConnectorId id, ConnectorSex s, ICalKitAccessPoint kitAccess)
            : base(kitAccess)
        {
            Sex = s;
            Id = id;
            SetSlidingLoadMinFreq(id);
            // Only Female builds the female model; any other sex value builds the male one.
            if (s == ConnectorSex.Female)
            {
                CreateFemaleModel(id);
            }
            else
            {
                CreateMaleModel(id);
            }
        }

         #region Serialization
        /// <summary>
        /// Deserialization Constructor
        /// </summary>
        protected SSLTRefModel(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The minimum frequency is stored under "BreakPoint". Everything is read inside
                // one try that discards errors, so a missing key leaves that field and every field
                // read after it at the default; for example, a missing "Serial" also leaves the
                // shorts, id and sex at their defaults.
                this.slidingLoadMinFreq = info.GetDouble("BreakPoint");                
                this.loadModel1 = (ILoadModel)info.GetValue("LoadModel1", typeof(ILoadModel));
                this.loadModel2 = (ILoadModel)info.GetValue("LoadModel2", typeof(ILoadModel));
                this.serialNumber = info.GetString("Serial");
                this.shortsModel = (IShortModelCollection)info.GetValue("ShortModels", typeof(IShortModelCollection));
                this.id = (CalKitConst.SSLTConnectorId)info.GetValue("Id", typeof(CalKitConst.SSLTConnectorId));
                this.sex = (ConnectorSex)info.GetValue("Sex", typeof(ConnectorSex));
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Local function for ISerializable
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the same keys in the same order as the reader; if an AddValue throws, the
            // error is discarded and the later keys are simply absent.
            try
            {
                info.AddValue("BreakPoint", this.slidingLoadMinFreq);                
                info.AddValue("LoadModel1", this.loadModel1);
                info.AddValue("LoadModel2", this.loadModel2);
                info.AddValue("Serial", this.serialNumber);
                info.AddValue("ShortModels", this.shortsModel);
                info.AddValue("Id", this.id);
                // The Sex property returns the sex field, so this is the same value that is read
                // back into the field.
                info.AddValue("Sex", this.Sex);
            }
            catch (Exception)
            {
            }
        }
        #endregion
        
        /// <summary>
        /// Copies the clone's loads and shorts into the existing objects instead of replacing them,
        /// and then takes its sex. The clone must also be an ISSSTRefModel, and the local objects
        /// must be a LoadModel and a ShortModelCollection. If a cast fails, the error is logged and
        /// the copies made before it stay in place.
        /// </summary>
        internal void InitializeFromClone(ISSLTRefModel clone)
        {
            try
            {
                ((LoadModel)loadModel1).InitializeFromClone(clone.LoadModel1);
                ((LoadModel)loadModel2).InitializeFromClone(clone.LoadModel2);
                ((ShortModelCollection)shortsModel).InitializeFromClone(((ISSSTRefModel)clone).ShortsModel);
                // Only the sex is taken from the clone; the id and serial number are left as they
                // are.
                sex = ((ISSSTRefModel)clone).Sex;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SOLXREFModel.", e);
            }
        }

        private void CreateFemaleModel(CalKitConst.SSLTConnectorId id)
        {
            switch (id)
            {
                // For X30_PF, the shorts and loads come from the W1 kit's female model instead of
                // being built here.
                case CalKitConst.SSLTConnectorId.X30_PF:
                    ShortsModel = KitAccessPoint.W1Kit.FemaleModel.OffsetShorts;
                    LoadModel1 = KitAccessPoint.W1Kit.FemaleModel.LoadModel1;
                    // Both load slots are assigned from the W1 model's LoadModel1.
                    LoadModel2 = KitAccessPoint.W1Kit.FemaleModel.LoadModel1;
                    break;

                default:
                    // Indexes 0 and 1 are written straight after construction, which relies on the
                    // constructor creating both entries.
                    ShortsModel = new ShortModelCollection(2);
                    ShortsModel[0].Inductance0 = 0.0;
                    ShortsModel[0].Inductance1 = 0.0;
                    ShortsModel[0].Inductance2 = 0.0;
                    ShortsModel[0].Inductance3 = 0.0;
                    ShortsModel[0].Length = 0;
                    ShortsModel[0].Color = CalKitColor.UNKNOWN;
                    ShortsModel[1].Inductance0 = 0.0;
                    ShortsModel[1].Inductance1 = 0.0;
                    ShortsModel[1].Inductance2 = 0.0;
                    ShortsModel[1].Inductance3 = 0.0;
                    ShortsModel[1].Length = 0;
                    ShortsModel[1].Color = CalKitColor.UNKNOWN;
                    LoadModel1 = new LoadModel();
                    LoadModel2 = new LoadModel();
                    break;
            }
        }

        /// <summary>
        /// Builds the model in the same way as CreateFemaleModel, but reads the W1 kit's male model
        /// for X30_PF.
        /// </summary>
        private void CreateMaleModel(CalKitConst.SSLTConnectorId id)
        {
            switch (id)
            {
                case CalKitConst.SSLTConnectorId.X30_PF:
                    ShortsModel = KitAccessPoint.W1Kit.MaleModel.OffsetShorts;
                    LoadModel1 = KitAccessPoint.W1Kit.MaleModel.LoadModel1;
                    LoadModel2 = KitAccessPoint.W1Kit.MaleModel.LoadModel1;
                    break;

                default:
                    ShortsModel = new ShortModelCollection(2);
                    ShortsModel[0].Inductance0 = 0.0;
                    ShortsModel[0].Inductance1 = 0.0;
                    ShortsModel[0].Inductance2 = 0.0;
                    ShortsModel[0].Inductance3 = 0.0;
                    ShortsModel[0].Length = 0;
                    ShortsModel[0].Color = CalKitColor.UNKNOWN;
                    ShortsModel[1].Inductance0 = 0.0;
                    ShortsModel[1].Inductance1 = 0.0;
                    ShortsModel[1].Inductance2 = 0.0;
                    ShortsModel[1].Inductance3 = 0.0;
                    ShortsModel[1].Length = 0;
                    ShortsModel[1].Color = CalKitColor.UNKNOWN;
                    LoadModel1 = new LoadModel();
                    LoadModel2 = new LoadModel();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds from the id and sex arguments rather than the stored Id and Sex, and does not
        /// update those fields or the serial number.
        /// </summary>
        public void RestoreFactoryCoef(CalKitConst.SSLTConnectorId id, ConnectorSex connectorSex)
        {
            if (connectorSex == ConnectorSex.Female)
            {
                CreateFemaleModel(id);
            }
            else
            {
                CreateMaleModel(id);
            }
            // This resets the local field only; for X30_PF the value stored in the W1 kit is left
            // unchanged.
            SetSlidingLoadMinFreq(id);
        }

        public ILoadModel LoadModel1
        {
            get { return loadModel1; }
            set { loadModel1 = value; }
        }

        public ILoadModel LoadModel2
        {
            get { return loadModel2; }
            set { loadModel2 = value; }
        }

        private string GetParentLabel()
        {
            string str = "";
            // Uses the same enum split as SSLTConnector: ids before SMA are found in the coax
            // table and the others in the microstrip table.
            if (Id < CalKitConst.SSLTConnectorId.SMA)
            {
                str = KitAccessPoint.SSLTCoaxKits[Id].Label;
            }
            else
            {
                str = KitAccessPoint.SSLTMicrostripKits[Id].Label;
            }
            return str;
        }

        /// <summary>
        /// Uses the opposite suffix to Label. For a female model with kit label L, Label gives L(F)
        /// and TestPortLabel gives L(M); any other sex value gets no suffix.
        /// </summary>
        public string TestPortLabel
        {
            get
            {
                if (Sex == ConnectorSex.Female)
                {
                    return GetParentLabel() + "(M)";
                }
                if (Sex == ConnectorSex.Male)
                {
                    return GetParentLabel() + "(F)";
                }
                return GetParentLabel();
            }
        }
        
        public string Label
        {
            get
            {
                if (Sex == ConnectorSex.Female)
                {
                    return GetParentLabel() + "(F)";
                }
                if (Sex == ConnectorSex.Male)
                {
                    return GetParentLabel() + "(M)";
                }
                return GetParentLabel();
            }
        }
        
        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }
        
        public ConnectorSex Sex
        {
            get { return sex; }
            set { sex = value; }
        }
        
        public CalKitConst.SSLTConnectorId Id
        {
            get { return id; }
            set { id = value; }
        }

        public IShortModelCollection ShortsModel
        {
            get { return shortsModel; }
            set { shortsModel = value; }
        }

        public double SlidingLoadMinFreq
        {
            get
            {
                double val = slidingLoadMinFreq;
                // For X30_PF the W1 kit's value for this sex is used and the local field is
                // ignored.
                if (id == CalKitConst.SSLTConnectorId.X30_PF)
                {
                    if (sex == ConnectorSex.Female)
                        val = KitAccessPoint.W1Kit.FemaleModel.SlidingLoadMinFreq;
                    else
                        val = KitAccessPoint.W1Kit.MaleModel.SlidingLoadMinFreq;
                }
                return val;
            }
            set
            {
                // Read through the getter, so for X30_PF this is the W1 kit's current value.
                double origValue = SlidingLoadMinFreq;
                try
                {
                    // The accepted range is 0 to 1e12 inclusive. An out-of-range value is first
                    // clamped and then rejected by the throw below.
                    if ((value < 0) || (value > 1e+12))
                    {
                        if (value < 0)
                        {
                            value = 0;
                        }
                        else
                        {
                            value = 1e+12;
                        }
                        // The finally block still runs while this exception propagates, so the
                        // clamped value is stored first. For example, setting -5 stores 0 (if that
                        // differs from the current value), and the caller then receives
                        // VNAArgumentException.
                        throw new VNAArgumentException(ExceptionEnum.ValueIsOutOfRange, "Out of range. Must be greater than 0 and less than 1THz.", "GenRange.");
                    }                    
                }
                catch (VNAArgumentException e) 
                {                    
                    throw e;
                }
                catch (Exception e)
                {
                    // Any other exception is only logged, and the finally block still stores the
                    // value.
                    MtELWrapper.WriteErrorToEventLog("Exception caught when setting slidingLoadMinFreq of SSLTRefModel.", e);
                }
                finally
                {
                    // Nothing is written when the value is unchanged. Otherwise X30_PF writes to
                    // the W1 kit's model of this sex, and every other id writes the local field.
                    if (value != origValue)
                    {
                        if (id == CalKitConst.SSLTConnectorId.X30_PF)
                        {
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
                            slidingLoadMinFreq = value;
                        }
                    }
                }
            }
        }
    }
}
