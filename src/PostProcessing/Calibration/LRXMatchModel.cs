/*
 * Describes the match standard of an LRX device: a collection of load models sized by port count,
 * and the match type the calibration uses. It keeps a reference to the parent device collection so
 * that changing the match type tells the parent that configuration bits are needed. Serialization
 * stores only the match type and the load model collection.
 */
using ObneTec;
using ObneTec.PostProcessing.Calibration;
using ObneTec.VNAException;
using System;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable]
  internal class LRXMatchModel : ILRXMatchModel, ISerializable
  {
    private ILoadModelCollection loadModelCollection;
    private MTEnum.LRXMatchType matchUseForALRM;
    private MTEnum.ChannelEnum chanNum;
    private IILRXDeviceCollection parent;

    public LRXMatchModel(int maxPort, IILRXDeviceCollection p)
    {
      this.parent = p;
      // p must be non-null, because its ChanNum is read right after the load collection is
      // created.
      this.LoadModelCollection = (ILoadModelCollection) new LoadModelCollection(maxPort);
      this.chanNum = this.parent.ChanNum;
    }

    protected LRXMatchModel(SerializationInfo info, StreamingContext context)
    {
      try
      {
        this.matchUseForALRM = (MTEnum.LRXMatchType) info.GetValue("MatchUseForALRM", typeof (MTEnum.LRXMatchType));
        this.loadModelCollection = (ILoadModelCollection) info.GetValue("LoadModelCollection", typeof (ILoadModelCollection));
      }
      catch (Exception ex)
      {
        MtELWrapper.WriteErrorToEventLog("Error in Serialization of LRXMatchModel.", ex);
        throw;
      }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      try
      {
        info.AddValue("MatchUseForALRM", (object) this.matchUseForALRM);
        info.AddValue("LoadModelCollection", (object) this.loadModelCollection);
      }
      catch (Exception ex)
      {
        MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of LRXMatchModel.", ex);
        throw;
      }
    }

    public ILoadModelCollection LoadModelCollection
    {
      get
      {
        return this.loadModelCollection;
      }
      set
      {
        this.loadModelCollection = value;
      }
    }

    /// <summary>
    /// Another name for LoadModelCollection: both read and write the same field, so assigning
    /// through either one replaces the collection both return.
    /// </summary>
    public ILoadModelCollection Matches
    {
      get
      {
        return this.LoadModelCollection;
      }
      set
      {
        this.loadModelCollection = value;
      }
    }

    public MTEnum.LRXMatchType MatchUseInALRM
    {
      get
      {
        return this.matchUseForALRM;
      }
      set
      {
        // Assigning the current value returns early, so the parent is flagged only when the value
        // really changes.
        if (this.matchUseForALRM == value)
          return;
        this.matchUseForALRM = value;
        this.SetCalActions();
      }
    }

    private void SetCalActions()
    {
      this.parent.SetCalActions(CalActionBitField.ActionFlag.ConfigureBitsNeeded);
    }
  }
}
