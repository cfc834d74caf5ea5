/*
 * Holds the female and male W1 reference models, which are created without the access point and
 * restored together by RestoreFactoryCoef. SOLXCoaxRefModelKit reaches this restore through the
 * access point's W1Kit when its own id is W1. Both models go through binary serialization under
 * the FemaleModel and MaleModel keys.
 */
using System;
using ObneTec;
using ObneTec.PostProcessing.Calibration;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable()]
    class W1RefModelKit : CalKit, IW1Kit
    {
        #region Private Fields

        private IW1RefModel femaleModel;
        private IW1RefModel maleModel;

        #endregion Private Fields

        #region Constructors
        
        public W1RefModelKit(ICalKitAccessPoint kit) : base(kit) 
        {
            this.FemaleModel = new W1RefModel(MTEnum.ConnectorSex.Female);
            this.MaleModel = new W1RefModel(MTEnum.ConnectorSex.Male);
        }

        #region ICalKit Members

        /// <summary>
        /// Restores the male model first and then the female one, each given its own sex. The two
        /// are separate objects, unlike the shared model of the coax ThruAdapter kit.
        /// </summary>
        public void RestoreFactoryCoef()
        {
            ((W1RefModel)this.MaleModel).RestoreFactoryCoef(MTEnum.ConnectorSex.Male);
            ((W1RefModel)this.FemaleModel).RestoreFactoryCoef(MTEnum.ConnectorSex.Female);
        }


        #endregion

        /// <summary>
        /// Being private, it is reached only through serialization. It reads both models after the
        /// base data and logs and rethrows any failure.
        /// </summary>
        private W1RefModelKit(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                femaleModel = (IW1RefModel)info.GetValue("FemaleModel", typeof(IW1RefModel));
                maleModel = (IW1RefModel)info.GetValue("MaleModel", typeof(IW1RefModel));

            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of W1RefModelKit", exp);
                throw exp;
            }
        }

        /// <summary>
        /// Writes the base data first, then both models under the keys the private constructor
        /// reads; a failure is logged and rethrown.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("FemaleModel", femaleModel);
                info.AddValue("MaleModel", maleModel);
            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of W1RefModelKit", exp);
                throw exp;
            }
        }


        #endregion Constructors

        #region Public Properties

        public IW1RefModel FemaleModel
        {
            get { return this.femaleModel; }
            set { this.femaleModel = value; }
        }

        public IW1RefModel MaleModel
        {
            get { return this.maleModel; }
            set { this.maleModel = value; }
        }
        #endregion Public Properties        
    }
}
