/*
 * Abstract base that carries a shared calibration parameter accessor for derived calibration
 * objects; its serialization hooks write and read nothing, so CommonStruct must be assigned again
 * after deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable]
  internal abstract class CalObject : ISerializable
  {
    private IICommonRFCalParamAccess commonStruct;

    internal IICommonRFCalParamAccess CommonStruct
    {
      get
      {
        return this.commonStruct;
      }
      set
      {
        this.commonStruct = value;
      }
    }

    internal CalObject()
    {
    }

    protected CalObject(SerializationInfo info, StreamingContext context)
    {
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
    }
  }
}
