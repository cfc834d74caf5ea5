/*
 * Represents a coaxial reference-model kit that pairs a female and a male reference model for one
 * connector id, both created from that id and the shared access point. Construction takes the
 * label from a name table indexed by the id. Serialization adds the id and both models after the
 * base CalKit data. RestoreFactoryCoef resets both models. For the _2pt4_mm id it first also
 * resets the W1 kit and the linked SSST W1 and SOLX K2_4mm kits, which it reaches through
 * KitAccessPoint.
 */
#region Using Directives

using System;
using ObneTec;
using ObneTec.PostProcessing.Calibration;

#endregion

namespace VallaLio.Impl.PostProcessing.Calibration
{

  [Serializable()]
  internal class SSLTCoaxRefModelKit : CalKit, ISSLTCoaxRefModelKit
  {
    #region Constructors

    /// <summary>
    /// The label is read by using the numeric value of the id as an index into the name table, so
    /// the id must fall inside that table. Both models get the same id and access point and differ
    /// only in connector sex.
    /// </summary>
    internal SSLTCoaxRefModelKit(CalKitConst.SSLTConnectorId id, ICalKitAccessPoint kitAccess)
      : base(kitAccess)
    {
      KitAccessPoint = kitAccess;
      Label = CalKitConst.SSSLTKitName[(int)id];
      KitId = id;
      FemaleModel = new SSLTRefModel(id, MTEnum.ConnectorSex.FEMALE, kitAccess);
      MaleModel = new SSLTRefModel(id, MTEnum.ConnectorSex.MALE, kitAccess);
    }

    /// <summary>
    /// Restores both models and the id by name after the base data has been read. A missing or
    /// mistyped entry is logged and the same exception is thrown again.
    /// </summary>
    protected SSLTCoaxRefModelKit(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
      : base(info, context)
    {
      try
      {
        femaleModel    = (ISSLTRefModel)info.GetValue("FemaleModel",  typeof(ISSLTRefModel));
        maleModel      = (ISSLTRefModel)info.GetValue("MaleModel",    typeof(ISSLTRefModel));
        kitId          = (CalKitConst.SSLTConnectorId)info.GetValue("KitId", typeof(CalKitConst.SSLTConnectorId));
      }
      catch (Exception Except)
      {
        MtELWrapper.WriteErrorToEventLog("Error in Serialization of SSLTCoaxRefModelKit.",Except);
        throw Except;
      }
    }

    #endregion

    #region ISerializable Members

    /// <summary>
    /// Writes the base data first, then the id and the two models, under the names that the
    /// deserialization constructor reads back.
    /// </summary>
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      try
      {
        base.GetObjectData(info,context);
        info.AddValue("KitId", kitId);
        info.AddValue("FemaleModel", femaleModel);
        info.AddValue("MaleModel", maleModel);
      }
      catch (Exception Except)
      {
        MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSLTCoaxRefModelKit.", Except);
        throw Except;
      }
    }

    #endregion

#region Public Methods

    /// <summary>
    /// Copies into this kit's existing objects instead of replacing them: the base values first,
    /// then the id, then each model from its counterpart in the clone. The casts need the clone and
    /// its models to be the concrete types built here. Errors are logged and not thrown again, so a
    /// failure can leave the kit partly updated.
    /// </summary>
    internal void InitializeFromClone(ISSLTCoaxRefModelKit clone)
    {
      try
      {
        base.InitializeFromClone((CalKit)clone);
        kitId = clone.KitId;
        ((SSLTRefModel)FemaleModel).InitializeFromClone(clone.FemaleModel);
        ((SSLTRefModel)MaleModel).InitializeFromClone(clone.MaleModel);
      }
      catch (Exception Except)
      {
        MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SSLTCoaxRefModelKit.", Except);
      }
    }

    #endregion

    #region ISSLTCoaxRefModelKit Members

    // Property FemaleModel
    public ISSLTRefModel FemaleModel
    {
      get { return femaleModel; }
      set { femaleModel = value; }
    }

    // Property MaleModel
    public ISSLTRefModel MaleModel
    {
      get { return maleModel; }
      set { maleModel = value; }
    }

    public CalKitConst.SSLTConnectorId KitId
    {
      get { return kitId; }
      set { kitId = value; }
    }

    // Restore all factory coefs.
    public void RestoreFactoryCoef()
    {
      // For _2pt4_mm, the W1 kit and the SSST W1 and SOLX K2_4mm kits are reset too. Each of them
      // goes through its ExclW1 variant, so none of them starts the linked reset again.
      if (this.kitId == CalKitConst.SSLTConnectorId._2pt4_mm)
      {
        ((W1RefModelKit)KitAccessPoint.W1Kit).RestoreFactoryCoef();
        ((SSSTCoaxRefModelKit)KitAccessPoint.SSSTCoaxKits[CalKitConst.SSSTCoaxialConnectorId.W1]).RestoreFactoryCoefExclW1();
        ((SOLXCoaxRefModelKit)KitAccessPoint.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.K2_4mm]).RestoreFactoryCoefExclW1();
      }
      // This kit's own models are reset last, the male model and then the female model, each for
      // this kit's id.
      RestoreFactoryCoefExclW1();
    }
    
    // Restore all factory coefs, excluding W1
    internal void RestoreFactoryCoefExclW1()
    {
      ((SSLTRefModel)MaleModel).RestoreFactoryCoef(kitId, MTEnum.ConnectorSex.MALE);
      ((SSLTRefModel)FemaleModel).RestoreFactoryCoef(kitId, MTEnum.ConnectorSex.FEMALE);
    }
    #endregion

    #region Fields

    /// <summary>
    /// Backing fields set by the constructors and by InitializeFromClone. kitId also decides
    /// whether RestoreFactoryCoef resets the linked kits.
    /// </summary>
    ISSLTRefModel femaleModel;
    ISSLTRefModel maleModel;
    CalKitConst.SSLTConnectorId kitId;
    
    #endregion

  }
}
