/*
 * Represents a coaxial reference-model kit that pairs a female and a male reference model for one
 * connector id, both built from that id and the shared access point. The label comes from the
 * id-indexed name table. Serialization adds both models and the id after the base CalKit data.
 * InitializeFromClone copies the values of another kit into the existing objects.
 * RestoreFactoryCoef resets both models. When the id is W1, it first also resets the W1 kit and
 * the linked SSLT _2pt4_mm and SOLX K2_4mm kits through KitAccessPoint.
 */
#region Using Directives

using System;
using ObneTec;
using ObneTec.PostProcessing.Calibration;



#endregion

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable()]
  internal class SSSTCoaxRefModelKit : CalKit, ISSSTCoaxRefModelKit
  {
    #region Constructors

    /// <summary>
    /// The numeric value of the id indexes the name table, so the id must be inside that table. The
    /// two models differ only in connector sex.
    /// </summary>
    public SSSTCoaxRefModelKit(CalKitConst.SSSTConnectorId id, ICalKitAccessPoint kitAccess)
      : base(kitAccess)
    {
      Label = CalKitConst.SSSLTKitName[(int)id];
      KitId = id;
      FemaleModel = new SSSTRefModel(id, MTEnum.ConnectorSex.FEMALE, kitAccess);
      MaleModel = new SSSTRefModel(id, MTEnum.ConnectorSex.MALE, kitAccess);
    }

    /// <summary>
    /// This constructor is private, so only the serialization machinery can reach it. It restores
    /// both models and the id, and on failure logs the error and throws the same exception again.
    /// </summary>
    private SSSTCoaxRefModelKit(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
      : base (info, context)
    {
      try
      {
        femaleModel    = (ISSSTRefModel)info.GetValue("FemaleModel",  typeof(ISSSTRefModel));
        maleModel      = (ISSSTRefModel)info.GetValue("MaleModel",    typeof(ISSSTRefModel));
        kitId          = (CalKitConst.SSSTConnectorId)info.GetValue("KitId", typeof(CalKitConst.SSSTConnectorId));
      }
      catch (Exception Except)
      {
        MtELWrapper.WriteErrorToEventLog("Error in Serialization of SSSTCoaxRefModelKit.",Except);
        throw Except;
      }
    }

    #endregion

    #region ISerializable Members

    /// <summary>
    /// Writes the base data first, then the two models and the id, under the names that the
    /// deserialization constructor reads.
    /// </summary>
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      try
      {
        base.GetObjectData(info,context);
        info.AddValue("FemaleModel", femaleModel);
        info.AddValue("MaleModel", maleModel);
        info.AddValue("KitId", kitId);
      }
      catch (Exception Except)
      {
        MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSSTCoaxRefModelKit.", Except);
        throw Except;
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Copies the base values, the id and each model's values from the clone into this kit's
    /// existing objects. The casts need concrete SSST types. Errors are logged and swallowed, so a
    /// failure can leave this kit partly updated.
    /// </summary>
    internal void InitializeFromClone(ISSSTCoaxRefModelKit clone)
    {
      try
      {
        base.InitializeFromClone((CalKit)clone);
        kitId = clone.KitId;
        ((SSSTRefModel)FemaleModel).InitializeFromClone(clone.FemaleModel);
        ((SSSTRefModel)MaleModel).InitializeFromClone(clone.MaleModel);
      }
      catch (Exception Except)
      {
        MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SSSTCoaxRefModelKit.", Except);
      }
    }

    #endregion

    #region ISSSTCoaxRefModelKit Members

    // Property FemaleModel
    public ISSSTRefModel FemaleModel
    {
      get { return femaleModel; }
      set { femaleModel = value; }
    }

    // Property KitId
    public CalKitConst.SSSTConnectorId KitId
    {
      get { return kitId; }
      set { kitId = value; }
    }

    // Property MaleModel
    public ISSSTRefModel MaleModel
    {
      get { return maleModel; }
      set { maleModel = value; }
    }

    // Restore all factory coefs.
    public void RestoreFactoryCoef()
    {
      // For W1, the W1 kit is reset, and the SSLT _2pt4_mm and SOLX K2_4mm kits are reset through
      // their ExclW1 variants, so that none of them starts this linked reset again.
      if (this.kitId == CalKitConst.SSSTConnectorId.W1)
      {
        ((W1RefModelKit)KitAccessPoint.W1Kit).RestoreFactoryCoef();
        ((SSLTCoaxRefModelKit)KitAccessPoint.SSLTCoaxKits[CalKitConst.SSLTCoaxialConnectorId._2pt4_mm]).RestoreFactoryCoefExclW1();
        ((SOLXCoaxRefModelKit)KitAccessPoint.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.K2_4mm]).RestoreFactoryCoefExclW1();
      }
      // This kit's own models are always reset last, whatever the id is.
      RestoreFactoryCoefExclW1();
    }
    
    // Restore all factory coefs, excluding W1
    internal void RestoreFactoryCoefExclW1()
    {
      ((SSSTRefModel)MaleModel).RestoreFactoryCoef(kitId, MTEnum.ConnectorSex.MALE);
      ((SSSTRefModel)FemaleModel).RestoreFactoryCoef(kitId, MTEnum.ConnectorSex.FEMALE);
    }
    #endregion

    #region Fields

    /// <summary>
    /// Backing fields set by the constructors and by InitializeFromClone. kitId picks which factory
    /// coefficients are restored and whether the linked kits are reset.
    /// </summary>
    ISSSTRefModel femaleModel;
    ISSSTRefModel maleModel;
    CalKitConst.SSSTConnectorId kitId;

    #endregion
  }
}
