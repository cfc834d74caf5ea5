/*
 * Holds the settings for one port pair of a TFR calibration: which pair, the calibration type, and
 * whether the pair is in use. The instrument model given to the constructor can override the
 * requested type. Changing CalType afterwards raises an action-needed flag on the shared
 * calibration parameter object when one is attached. Serialization keeps only the pair, the type
 * and the used flag, so the shared object must be attached again through SetParent.
 */
using ObneTec;
using ObneTec.PostProcessing.Calibration;
using System;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable]
  internal class TFRCalSubSet : ITFRCalSubSet, ISerializable
  {
    private bool isUsed;
    private IICommonRFCalParamAccess commonStruct;
    private MTEnum.TransmissionPort key = MTEnum.TransmissionPort.PortOneToPortTwo;
    private MTEnum.TFRCalType calType = MTEnum.TFRCalType.SolT;
    private MTEnum.NIVNAModel m_NIVNAModel = MTEnum.NIVNAModel.Unknown;

    public TFRCalSubSet(MTEnum.TransmissionPort key, MTEnum.TFRCalType type, bool used, IICommonRFCalParamAccess c, MTEnum.NIVNAModel enumNIVNAModel)
    {
      this.key = key;
      this.calType = type;
      this.isUsed = used;
      this.commonStruct = c;
      this.m_NIVNAModel = enumNIVNAModel;
      // The model overrides the type argument: FiftyDdotSeven forces Response, ThirtySevenDdotSix
      // forces SolT, and any other model keeps the given type. For example, passing SolT with
      // FiftyDdotSeven stores Response.
      if (this.m_NIVNAModel == MTEnum.NIVNAModel.FiftyDdotSeven)
        this.calType = MTEnum.TFRCalType.Response;
      else if (this.m_NIVNAModel == MTEnum.NIVNAModel.ThirtySevenDdotSix)
        this.calType = MTEnum.TFRCalType.SolT;
    }

    protected TFRCalSubSet(SerializationInfo info, StreamingContext context)
    {
      try
      {
        this.key = (MTEnum.TransmissionPort) info.GetValue("Key", typeof (MTEnum.TransmissionPort));
        this.calType = (MTEnum.TFRCalType) info.GetValue("CalType", typeof (MTEnum.TFRCalType));
        this.isUsed = info.GetBoolean("IsUsed");
        if (this.m_NIVNAModel == MTEnum.NIVNAModel.FiftyDdotSeven)
        {
          this.calType = MTEnum.TFRCalType.Response;
        }
        else
        {
          if (this.m_NIVNAModel != MTEnum.NIVNAModel.ThirtySevenDdotSix)
            return;
          this.calType = MTEnum.TFRCalType.SolT;
        }
      }
      catch
      {
        throw;
      }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      try
      {
        info.AddValue("Key", (object) this.key);
        info.AddValue("CalType", (object) this.calType);
        info.AddValue("IsUsed", this.isUsed);
      }
      catch
      {
        throw;
      }
    }

    internal void SetParent(IICommonRFCalParamAccess c)
    {
      this.commonStruct = c;
    }

    /// <summary>
    /// Copies the three values straight into the fields, so unlike the CalType setter it raises no
    /// action-needed flag; the parent link and the model stay as they were.
    /// </summary>
    internal void InitializeFromClone(ITFRCalSubSet clone)
    {
      this.isUsed = clone.IsUsed;
      this.key = clone.Key;
      this.calType = clone.CalType;
    }

    public MTEnum.TFRCalType CalType
    {
      get
      {
        return this.calType;
      }
      set
      {
        this.calType = value;
        // With no common object attached, the new type is stored without raising any flag.
        if (this.commonStruct == null)
          return;
        this.commonStruct.SetActionNeeded(4);
      }
    }

    public bool IsUsed
    {
      get
      {
        return this.isUsed;
      }
      internal set
      {
        this.isUsed = value;
      }
    }

    public MTEnum.TransmissionPort Key
    {
      get
      {
        return this.key;
      }
    }
  }
}
