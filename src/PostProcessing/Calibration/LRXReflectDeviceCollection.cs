/*
 * Holds the two reflect standards of an LRX kit: an open-like device and a short-like device. The
 * public constructor creates both with their matching reflection types. Deserialization instead
 * restores the two objects stored under the OpenLike and ShortLike keys. The properties let
 * callers replace either device, with no check that the new device's type matches its slot.
 */
using ObneTec;
using ObneTec.PostProcessing.Calibration;
using System;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable]
  internal class LRXReflectDeviceCollection : ILRXReflectDeviceCollection, ISerializable
  {
    private ILRXReflectDevice openLike;
    private ILRXReflectDevice shortLike;

    public LRXReflectDeviceCollection()
    {
      this.OpenLike = (ILRXReflectDevice) new LRXReflectDevice(MTEnum.LRXReflectionType.Open);
      this.ShortLike = (ILRXReflectDevice) new LRXReflectDevice(MTEnum.LRXReflectionType.Short);
    }

    protected LRXReflectDeviceCollection(SerializationInfo info, StreamingContext context)
    {
      try
      {
        // Restores the device objects themselves; each is rebuilt through its own serialization
        // constructor.
        this.openLike = (ILRXReflectDevice) info.GetValue("OpenLike", typeof (ILRXReflectDevice));
        this.shortLike = (ILRXReflectDevice) info.GetValue("ShortLike", typeof (ILRXReflectDevice));
      }
      catch (Exception ex)
      {
        MtELWrapper.WriteErrorToEventLog("Error in serialization of LRXReflectDeviceCollection.", ex);
        throw ex;
      }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      try
      {
        info.AddValue("OpenLike", (object) this.openLike);
        info.AddValue("ShortLike", (object) this.shortLike);
      }
      catch (Exception ex)
      {
        MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of LRXReflectDeviceCollection", ex);
        throw ex;
      }
    }

    public ILRXReflectDevice OpenLike
    {
      get
      {
        return this.openLike;
      }
      set
      {
        this.openLike = value;
      }
    }

    public ILRXReflectDevice ShortLike
    {
      get
      {
        return this.shortLike;
      }
      set
      {
        this.shortLike = value;
      }
    }
  }
}
