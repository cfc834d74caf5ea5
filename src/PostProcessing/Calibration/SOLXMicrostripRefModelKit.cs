/*
 * Models one microstrip SOLX calibration kit, which holds a single reference model created with
 * ConnectorSex.None instead of a female and male pair. The constructor takes the label from
 * CalKitConst.SOLXKitName at the id's integer value. The id and the model go through binary
 * serialization under the KitId and Model keys. InitializeFromClone copies another kit into the
 * existing model object.
 */
using System;
using ObneTec;
using ObneTec.PostProcessing.Calibration;
using SOLXConnectorId = ObneTec.PostProcessing.Calibration.CalKitConst.SOLXConnectorId;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable()]
    class SOLXMicrostripRefModelKit : CalKit, ISOLXMicrostripRefModelKit
    {
        #region Private Fields

        private ISOLXRefModel model;
        private SOLXConnectorId kitId;
        
        #endregion Private Fields
        
        #region Constructors

        public SOLXMicrostripRefModelKit(SOLXConnectorId id, ICalKitAccessPoint kitAccess)
            : base(kitAccess)
        {
            this.KitId = id;
            this.Label = CalKitConst.SOLXKitName[(int)id];
            Model = new SOLXRefModel(id,MTEnum.ConnectorSex.None,kitAccess);
        }

        /// <summary>
        /// Reads the id and the model after the base class has read its data; a failure is logged
        /// and rethrown.
        /// </summary>
        protected SOLXMicrostripRefModelKit(SerializationInfo info, StreamingContext context)
            : base(info,context)
        {
            try
            {
                kitId = (SOLXConnectorId)info.GetValue("KitId", typeof(SOLXConnectorId));
                model = (ISOLXRefModel)info.GetValue("Model", typeof(ISOLXRefModel));

            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of SolxMicrostripRefModelKit.", exp);
                throw exp;
            }
        }

        /// <summary>
        /// Writes the base data first, then the id and the model under the keys the protected
        /// constructor reads.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("KitId", kitId);
                info.AddValue("Model", model);
            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SolxMicrostripRefModelKit.", exp);
                throw exp;
            }

        }


        #endregion Constructors

        #region Other Methods

        /// <summary>
        /// Copies the base data first, then the id, then the model into this kit's own model
        /// object, so references to that object stay valid. The stored model must be a SOLXRefModel
        /// for the cast. Any exception is logged and not rethrown, which leaves the earlier steps
        /// applied.
        /// </summary>
        internal void InitializeFromClone(ISOLXMicrostripRefModelKit clone)
        {
            try
            {
                base.InitializeFromClone((CalKit)clone);
                this.kitId = clone.KitId;
                ((SOLXRefModel)this.model).InitializeFromClone(clone.Model);
            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SOLXMicrostripRefModelKit.", exp);
            }
        }
        
        
        #endregion Other Methods

        #region Public Properties

        public ISOLXRefModel Model
        {
            get { return this.model; }
            set { this.model = value; }
        }
        public SOLXConnectorId KitId
        {
            get { return this.kitId; }
            set { this.kitId = value; }
        }
        #endregion Public Properties
    }
}
