/*
 * Represents a microstrip reference-model kit that holds one reference model with no connector
 * sex, created from a connector id and the shared kit access point. The label comes from the
 * id-indexed name table. Serialization stores the id and the model after the base CalKit data, and
 * the private constructor reads them back under the same names.
 */
#region Using Directives

using System;
using ObneTec;
using ObneTec.PostProcessing.Calibration;

#endregion

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable()]
  internal class SSSTMicrostripRefModelKit : CalKit, ISSSTMicrostripRefModelKit
  {
    #region Constructors

    /// <summary>
    /// The numeric value of the id indexes the name table, so an id outside the table's range fails
    /// here. The model uses ConnectorSex.NONE.
    /// </summary>
    public SSSTMicrostripRefModelKit(CalKitConst.SSSTConnectorId id, ICalKitAccessPoint kit)
      : base(kit)
    {
      Label = CalKitConst.SSSLTKitName[(int)id];
      KitId = id;
      Model = new SSSTRefModel(id, MTEnum.ConnectorSex.NONE, kit);
    }

    /// <summary>
    /// This constructor is private, so only serialization reaches it. It restores the model and the
    /// id after the base data, and logs and throws the same exception again on failure.
    /// </summary>
    private SSSTMicrostripRefModelKit(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
      : base(info, context)
    {
      try
      {
        model          = (ISSSTRefModel)info.GetValue("Model", typeof(ISSSTRefModel));
        kitId          = (CalKitConst.SSSTConnectorId)info.GetValue("KitId", typeof(CalKitConst.SSSTConnectorId));
      }
      catch (Exception Except)
      {
        MtELWrapper.WriteErrorToEventLog("Error in Serialization of SSSTMicrostripRefModelKit.",Except);
        throw Except;
      }
    }

    #endregion

    #region ISerializable Members

    /// <summary>
    /// Writes the base data first. KitId and Model must keep the names the private constructor
    /// reads.
    /// </summary>
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      try
      {
        base.GetObjectData(info,context);
        info.AddValue("KitId", kitId);
        info.AddValue("Model", model);
      }
      catch (Exception Except)
      {
        MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSSTMicrostripRefModelKit.", Except);
        throw Except;
      }
    }

    #endregion

    #region ISSSTMicrostripRefModelKit Members

    // Property Model
    public ISSSTRefModel Model
    {
      get { return model; }
      set { model = value; }
    }

    // Property KitId
    public CalKitConst.SSSTConnectorId KitId
    {
      get { return kitId; }
      set { kitId = value; }
    }
    #endregion

    #region Fields

    ISSSTRefModel model;
    CalKitConst.SSSTConnectorId kitId;

    #endregion
  }
}
