/*
 * Keeps one used/unused flag per port, from port One up to the given maximum, in a list indexed by
 * the port enum's integer value, and saves that list whole under one serialization key.
 */
using ObneTec;
using ObneTec.PostProcessing.Calibration;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable]
  internal class CalPortUsed : ICalPortUsed
  {
    private List<bool> coll;

    public CalPortUsed(MTEnum.PortNumberEnum maxPort)
    {
      this.coll = new List<bool>();
      // Adds one false entry per port, so Count equals the number of ports in the inclusive range
      // One..maxPort.
      for (MTEnum.PortNumberEnum index = MTEnum.PortNumberEnum.One; (int) index <= (int) maxPort; ++index)
        this.coll.Add(false);
    }

    protected CalPortUsed(SerializationInfo info, StreamingContext context)
    {
      try
      {
        // This key must match the one written in GetObjectData.
        this.coll = (List<bool>) info.GetValue("List", typeof (List<bool>));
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
        info.AddValue("List", (object) this.coll);
      }
      catch
      {
        throw;
      }
    }

    public bool this[MTEnum.PortNumberEnum key]
    {
      get
      {
        // The enum's integer value is used directly as the list index; a value at or beyond Count
        // throws ArgumentOutOfRangeException.
        return this.coll[(int) key];
      }
      set
      {
        this.coll[(int) key] = value;
      }
    }

    public IEnumerator<bool> GetEnumerator()
    {
      return this.coll.GetEnumerator();
    }

    public int Count
    {
      get
      {
        return this.coll.Count;
      }
    }

    /// <summary>
    /// Overwrites every flag and leaves Count unchanged.
    /// </summary>
    internal void SetAllValues(bool val)
    {
      for (int index = 0; index < this.Count; ++index)
        this.coll[index] = val;
    }
  }
}
