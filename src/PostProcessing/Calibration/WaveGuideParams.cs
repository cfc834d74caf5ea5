/*
 * Stores the two waveguide parameters, cutoff frequency and dielectric value, and notifies
 * subscribers whenever either one is set. Each setter stores the value, then raises its own event
 * with a one-value argument that carries the stored number. Both values round-trip through custom
 * serialization under fixed keys; event subscriptions are not written.
 */
using ObneTec;
using ObneTec.PostProcessing.Calibration;
using System;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable]
  internal class WaveGuideParams : IWaveguideModel, ISerializable
  {
    private double cutOffFreq;
    /// <summary>
    /// Starts at 1.0, while the cutoff frequency starts at 0.
    /// </summary>
    private double dielectric = 1.0;

    public event EventHandler CutOffFrequencyEvent;

    public event EventHandler DielectricEvent;

    internal WaveGuideParams()
    {
    }

    protected WaveGuideParams(SerializationInfo info, StreamingContext context)
    {
      try
      {
        this.cutOffFreq = info.GetDouble("CutOffFreq");
        // This key must stay exactly as written in GetObjectData, or reading it will throw.
        this.dielectric = info.GetDouble("Dieletric");
      }
      catch (Exception ex)
      {
        MtELWrapper.WriteErrorToEventLog("Error in Serialization of WaveGuideKit.", ex);
        throw ex;
      }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      try
      {
        info.AddValue("CutOffFreq", this.cutOffFreq);
        info.AddValue("Dieletric", this.dielectric);
      }
      catch (Exception ex)
      {
        MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of WaveGuideKit.", ex);
        throw ex;
      }
    }

    public double CutOffFrequency
    {
      get
      {
        return this.cutOffFreq;
      }
      set
      {
        try
        {
          this.cutOffFreq = value;
        }
        catch (Exception ex)
        {
          MtELWrapper.WriteErrorToEventLog("Exception caught in trying to set cutoffFrequency of waveguide.", ex);
        }
        finally
        {
          // Raised from finally, so subscribers are notified on every assignment, even when the
          // value has not changed.
          if (this.CutOffFrequencyEvent != null)
            this.CutOffFrequencyEvent((object) this, (EventArgs) new OneParamEventArg<double>(this.cutOffFreq));
        }
      }
    }

    public double Dielectric
    {
      get
      {
        return this.dielectric;
      }
      set
      {
        try
        {
          this.dielectric = value;
        }
        catch (Exception ex)
        {
          MtELWrapper.WriteErrorToEventLog("Exception caught in trying to set dielectric of waveguide.", ex);
        }
        finally
        {
          if (this.DielectricEvent != null)
            this.DielectricEvent((object) this, (EventArgs) new OneParamEventArg<double>(this.dielectric));
        }
      }
    }
  }
}
