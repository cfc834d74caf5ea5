/*
 * Models one coaxial SOLX calibration kit, holding a female and a male reference model for its
 * connector id. For the ThruAdapter id, one sexless model object serves as both, so a change made
 * through FemaleModel also shows in MaleModel. RestoreFactoryCoef reloads both models' factory
 * data. For the W1 id, it also reaches through the access point to restore the W1 kit and the
 * ThruAdapter kits of the SSLT and SSST coax collections. The models and the id go through binary
 * serialization, and InitializeFromClone can copy them from another kit.
 */
using System;
using ObneTec.PostProcessing.Calibration;
using SOLXConnectorId = ObneTec.PostProcessing.Calibration.CalKitConst.SOLXConnectorId;
using SSLTCoaxialConnectorId = ObneTec.PostProcessing.Calibration.CalKitConst.SSLTCoaxialConnectorId;
using SSSTCoaxialConnectorId = ObneTec.PostProcessing.Calibration.CalKitConst.SSSTCoaxialConnectorId;
using ObneTec.MTEnum;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable()]
    class SOLXCoaxRefModelKit : CalKit, ISOLXCoaxRefModelKit
    {
        #region Private Fields

        private ISOLXRefModel femaleModel;
        private ISOLXRefModel maleModel;
        private SOLXConnectorId kitId;
        
        #endregion Private Fields

        #region Constructors

        public SOLXCoaxRefModelKit(SOLXConnectorId id, ICalKitAccessPoint kit)
            : base(kit)
        {
            this.KitId = id;
            this.Label = CalKitConst.SOLXKitName[(int)id];
            
            // The single model is built as Female and then set to ConnectorSex.None, and MaleModel
            // receives the same reference instead of a second object.
            if (id == SOLXConnectorId.ThruAdapter)
            {
                FemaleModel = new SOLXRefModel(id, ConnectorSex.Female, kit);
                ((SOLXRefModel)FemaleModel).Sex = ConnectorSex.None;
                MaleModel = FemaleModel;
            }
            else
            {
                FemaleModel = new SOLXRefModel(id, ConnectorSex.Female, kit);
                MaleModel = new SOLXRefModel(id, ConnectorSex.Male, kit);
            }
        }

        /// <summary>
        /// Reads back the two models and the id under the keys GetObjectData writes, after the base
        /// class has read its part; failures are logged and rethrown.
        /// </summary>
        private SOLXCoaxRefModelKit(SerializationInfo info, StreamingContext context) : base(info,context)
        {
            try
            {
                femaleModel = (ISOLXRefModel)info.GetValue("FemaleModel", typeof(ISOLXRefModel));
                maleModel = (ISOLXRefModel)info.GetValue("MaleModel", typeof(ISOLXRefModel));
                kitId = (SOLXConnectorId)info.GetValue("KitId", typeof(SOLXConnectorId));

            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SOLXCoaxRefModelKit", exp);
                throw exp;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("FemaleModel", femaleModel);
                info.AddValue("MaleModel", maleModel);
                info.AddValue("KitId", kitId);
            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SOLXCoaxRefModelKit", exp);
                throw exp;
            }

        }


        #endregion Constructors
        
        #region Other Methods

        /// <summary>
        /// Copies the base data first, then the id, then each model into this kit's own model
        /// objects. For ThruAdapter both calls reach the same object, which is filled first from
        /// the clone's female model and then from its male one. Any exception is logged and not
        /// rethrown, which leaves the steps before it applied.
        /// </summary>
        internal void InitializeFromClone(ISOLXCoaxRefModelKit clone)
        {
            try
            {
                base.InitializeFromClone((CalKit)clone);
                this.KitId = clone.KitId;
                ((SOLXRefModel)this.FemaleModel).InitializeFromClone(clone.FemaleModel);
                ((SOLXRefModel)this.MaleModel).InitializeFromClone(clone.MaleModel);
            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SOLXCoaxRefModelKit.", exp);
            }
        }

        #endregion Other Methods
       
        #region Public Properties

        public ISOLXRefModel FemaleModel
        {
            get { return this.femaleModel; }
            set { this.femaleModel = value; }
        }
        public SOLXConnectorId KitId
        {
            get { return this.kitId; }
            set { this.kitId = value; }
        }

        public ISOLXRefModel MaleModel
        {
            get { return this.maleModel; }
            set { this.maleModel = value; }
        }
        #endregion Public Properties

        #region ICalKit Members

        /// <summary>
        /// For W1, the W1 kit and the two ThruAdapter kits are restored before this kit's own
        /// models. The two ThruAdapter kits are reached through their RestoreFactoryCoefExclW1
        /// methods.
        /// </summary>
        public void RestoreFactoryCoef()
        {
            if (this.kitId == SOLXConnectorId.W1)
            {
                ((W1RefModelKit)this.KitAccessPoint.W1Kit).RestoreFactoryCoef();
                ((SSLTCoaxRefModelKit)this.KitAccessPoint.SSLTCoaxKits[SSLTCoaxialConnectorId.ThruAdapter]).RestoreFactoryCoefExclW1();
                ((SSSTCoaxRefModelKit)this.KitAccessPoint.SSSTCoaxKits[SSSTCoaxialConnectorId.ThruAdapter]).RestoreFactoryCoefExclW1();
            }
            RestoreFactoryCoefExclW1();
        }

        /// <summary>
        /// Restores only this kit's models, male first and then female, passing the kit id and each
        /// sex. For ThruAdapter, the one shared object receives both calls.
        /// </summary>
        internal void RestoreFactoryCoefExclW1()
        {

            ((SOLXRefModel)this.MaleModel).RestoreFactoryCoef(kitId, ConnectorSex.Male);
            ((SOLXRefModel)this.FemaleModel).RestoreFactoryCoef(kitId, ConnectorSex.Female);
        }
        #endregion
    }
}
