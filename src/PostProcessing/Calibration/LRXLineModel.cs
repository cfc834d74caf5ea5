/*
 * Holds the description of an LRX line standard: its length, loss and reference frequency, plus
 * the channel it belongs to. The three numbers start at 0 and round-trip through custom
 * serialization. The channel number is set only by the public constructor and is not written.
 */
using ObneTec;
using ObneTec.PostProcessing.Calibration;
using System;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable]
  internal class LRXLineModel : ILRXLineModel, ISerializable
  {
    private double length;
    private double lineLoss;
    private double refFreq;
    /// <summary>
    /// Assigned from the parent collection's channel when an LRX device builds its line model.
    /// </summary>
    private MTEnum.ChannelEnum chanNum;

    public LRXLineModel(MTEnum.ChannelEnum chanNum)
    {
      this.chanNum = chanNum;
    }

    /// <summary>
    /// Keys read here must match the ones GetObjectData writes; a missing key throws, and the error
    /// is logged and rethrown.
    /// </summary>
    protected LRXLineModel(SerializationInfo info, StreamingContext context)
    {
      try
      {
        this.length = info.GetDouble("Length");
        this.lineLoss = info.GetDouble("LineLoss");
        this.refFreq = info.GetDouble("RefFreq");
      }
      catch (Exception ex)
      {
        MtELWrapper.WriteErrorToEventLog("Error in Serialization of LRXLineModel.", ex);
        throw;
      }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      try
      {
        info.AddValue("Length", this.length);
        info.AddValue("LineLoss", this.lineLoss);
        info.AddValue("RefFreq", this.refFreq);
      }
      catch (Exception ex)
      {
        MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of LRXLineModel.", ex);
        throw;
      }
    }

    public double Length
    {
      get
      {
        return this.length;
      }
      set
      {
        this.length = value;
      }
    }

    public double LineLoss
    {
      get
      {
        return this.lineLoss;
      }
      set
      {
        this.lineLoss = value;
      }
    }

    public double RefFrequency
    {
      get
      {
        return this.refFreq;
      }
      set
      {
        this.refFreq = value;
      }
    }
  }
}
