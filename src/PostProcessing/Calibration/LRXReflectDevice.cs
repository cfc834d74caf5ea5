/*
 * Describes one reflect standard of an LRX kit by its reflection type and an offset length. Both
 * values round-trip through custom serialization under fixed keys, and an error in either
 * direction is logged before it is rethrown.
 */
using ObneTec;
using ObneTec.PostProcessing.Calibration;
using System;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable]
  internal class LRXReflectDevice : ILRXReflectDevice, ISerializable
  {
    /// <summary>
    /// Not set by the constructor; it stays 0 until it is assigned or restored.
    /// </summary>
    private double offsetLength;
    private MTEnum.LRXReflectionType reflectType;

    public LRXReflectDevice(MTEnum.LRXReflectionType type)
    {
      // Sets the type through the property, which stores it with no checks or side effects.
      this.ReflectionType = type;
    }

    protected LRXReflectDevice(SerializationInfo info, StreamingContext context)
    {
      try
      {
        this.offsetLength = info.GetDouble("OffsetLength");
        this.reflectType = (MTEnum.LRXReflectionType) info.GetValue("ReflectType", typeof (MTEnum.LRXReflectionType));
      }
      catch (Exception ex)
      {
        MtELWrapper.WriteErrorToEventLog("Error in serialization of LRXReflectDevice.", ex);
        throw ex;
      }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      try
      {
        info.AddValue("OffsetLength", this.offsetLength);
        info.AddValue("ReflectType", (object) this.reflectType);
      }
      catch (Exception ex)
      {
        MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of LRXReflectDevice", ex);
        throw ex;
      }
    }

    public double OffsetLength
    {
      get
      {
        return this.offsetLength;
      }
      set
      {
        this.offsetLength = value;
      }
    }

    public MTEnum.LRXReflectionType ReflectionType
    {
      get
      {
        return this.reflectType;
      }
      set
      {
        this.reflectType = value;
      }
    }
  }
}
