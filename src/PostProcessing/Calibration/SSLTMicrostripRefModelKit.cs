/*
 * Represents a microstrip reference-model kit that holds a single reference model with no
 * connector sex, built from a connector id and the shared kit access point. Its label comes from
 * the id-indexed name table. Serialization stores the id and the model after the base CalKit data
 * and reads them back under the same names.
 */
#region Using Directives

using System;
using ObneTec;
using ObneTec.PostProcessing.Calibration;



#endregion

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable()]
  internal class SSLTMicrostripRefModelKit : CalKit, ISSLTMicrostripRefModelKit
  {
    #region Constructors

    /// <summary>
    /// The id is cast to an index into the name table, so it must lie inside that table's range.
    /// Unlike the coaxial kits, the model uses ConnectorSex.NONE.
    /// </summary>
    public SSLTMicrostripRefModelKit(CalKitConst.SSLTConnectorId id, ICalKitAccessPoint kitAccess)
      : base(kitAccess)
    {
      Label = CalKitConst.SSSLTKitName[(int)id];
      KitId = id;
      Model = new SSLTRefModel(id, MTEnum.ConnectorSex.NONE, kitAccess);
    }

    /// <summary>
    /// Restores the model and the id after the base constructor has read its part. A failure is
    /// logged to the event log and the same exception is thrown again.
    /// </summary>
    protected SSLTMicrostripRefModelKit(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
      : base(info, context)
    {
      try
      {
        model          = (ISSLTRefModel)info.GetValue("Model", typeof(ISSLTRefModel));
        kitId          = (CalKitConst.SSLTConnectorId)info.GetValue("KitId", typeof(CalKitConst.SSLTConnectorId));
      }
      catch (Exception Except)
      {
        MtELWrapper.WriteErrorToEventLog("Error in Serialization of SSLTMicrostripRefModelKit.",Except);
        throw Except;
      }
    }

    #endregion

    #region ISerializable Members

    /// <summary>
    /// Writes the base data first. The names KitId and Model must match the ones the
    /// deserialization constructor reads.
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
        MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSLTMicrostripRefModelKit.", Except);
        throw Except;
      }
    }

    #endregion

    #region ISSLTMicrostripRefModelKit Members

    // Property Model
    public ISSLTRefModel Model
    {
      get { return model; }
      set { model = value; }
    }

    // Property KitId
    public CalKitConst.SSLTConnectorId KitId
    {
      get { return kitId; }
      set { kitId = value; }
    }
    #endregion

    #region Fields

    ISSLTRefModel model;
    CalKitConst.SSLTConnectorId kitId;

    #endregion
  }
}
