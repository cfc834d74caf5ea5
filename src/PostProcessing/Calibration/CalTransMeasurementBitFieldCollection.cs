using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
  /// <summary>
  /// Collection class for CalTransMeasurementBitField.  Used for passing serialized data between
  /// sequence and compmodule.  Similar to ListOfStandardMethodType except Serializable.
  /// </summary>
  [Serializable()]
  internal class CalTransMeasurementBitFieldCollection
  {
    /// <summary>
    /// List of <see cref="CalTransMeasurementBitField"/>
    /// </summary>  
    private List<CalTransMeasurementBitField> bitList;

    /// <summary>
    /// Positions in the collection.
    /// </summary>
    public enum Index
    {
      Fwd = 0
    }

    public CalTransMeasurementBitFieldCollection()
    {
      // The list starts empty with capacity 2, so the indexer throws until items are added.
      BitList = new List<CalTransMeasurementBitField>(2);
    }

    public CalTransMeasurementBitFieldCollection(int num)
    {
      // A negative num makes the List constructor throw, and 0 gives an empty list.
      BitList = new List<CalTransMeasurementBitField>(num);
      for (int i = 0; i < num; i++)
      {
        // Each slot gets its own instance, so a later change to one slot leaves the others as they
        // were.
        CalTransMeasurementBitField cbf = new CalTransMeasurementBitField(CalTransMeasurementBitField.Flag.Clear);
        BitList.Add(cbf);
      }
    }

    /// <summary>
    /// Required to deserialize a class that implements the <see cref="ISerializable"/> interface.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    protected CalTransMeasurementBitFieldCollection(SerializationInfo info,
                                   StreamingContext context)
    {
      try
      {
        // The key "BitList" must match the one written in GetObjectData.
        this.bitList = (List<CalTransMeasurementBitField>)info.GetValue(
          "BitList", typeof(List<CalTransMeasurementBitField>));
      }
      catch (Exception e)
      {
        MtELWrapper.WriteErrorToEventLog("Error in serialization of CalTransMeasurementBitField", e);
        // The error is logged and then thrown again, so deserialization still fails for the
        // caller.
        throw e;
      }
    }

    /// <summary>
    /// Required to serialize a class that implements the <see cref="ISerializable"/> interface.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      try
      {
        info.AddValue("BitList", bitList);
      }
      catch (Exception e)
      {
        MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of CalTransMeasurementBitFieldCollection", e);
        throw e;
      }
    }

    /// <summary>
    /// Gets/sets the BitList property (<see cref="bitList"/>)
    /// </summary>  
    internal List<CalTransMeasurementBitField> BitList
    {
      get { return this.bitList; }
      set { bitList = value; }
    }
    ///<summary>
    /// standard C# "cast" operator.
    /// </summary>
    /// <param name="key">0 based index of the item to return.</param>
    /// <returns>The item at the given index.</returns>
    public CalTransMeasurementBitField this[object key]
    {
      get
      {
        // The key must be a boxed int, or unboxing throws InvalidCastException. An index outside
        // 0..Count-1 throws ArgumentOutOfRangeException.
        return BitList[(int)key];
      }
      set
      {
        BitList[(int)key] = (CalTransMeasurementBitField)value;
      }
    }

    /// <summary>
    /// C# required
    /// </summary>
    /// <returns></returns>
    public IEnumerator<CalTransMeasurementBitField> GetEnumerator()
    {
      // This lets foreach work on the collection. Changing the list during the loop throws
      // InvalidOperationException.
      return BitList.GetEnumerator();
    }

    /// <summary>
    /// Returns number of items in BitList.
    /// </summary>
    /// <returns>Number of items in the BitList</returns>
    public int Count { get { return BitList.Count; } }

    /// <summary>
    /// Set all the members to the same value
    /// </summary>
    /// <param name="f">CalTransMeasurementBitField.Flag to set</param>
    public void SetAllBits(CalTransMeasurementBitField.Flag f)
    {
      foreach (CalTransMeasurementBitField cbf in BitList)
      {
        // The whole Mask is assigned, so any bits an element held before are dropped.
        cbf.Mask = (ulong)f;
      }
    }

    /// <summary>
    /// Clears all members to 0
    /// </summary>
    public void ClearAllFields()
    {
      foreach (CalTransMeasurementBitField cbf in BitList)
      {
        cbf.ClearField();
      }
    }
  } // CalTransMeasurementBitFieldCollection
}
