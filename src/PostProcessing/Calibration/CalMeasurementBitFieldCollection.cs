using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
  /// <summary>
  /// Collection class for CalMeasurementBitField.  Used for passing serialized data between
  /// sequence and compmodule.  Similar to ListOfStandardMethodType except Serializable.
  /// </summary>
   [Serializable()]
  internal class CalMeasurementBitFieldCollection
  {
    /// <summary>
	  /// List of <see cref="CalMeasurementBitField"/>
    /// </summary>  
    private List<CalMeasurementBitField> bitList;

    /// <summary>
    /// Positions in the collection: one bit field per port, the forward side first.
    /// </summary>
    public enum Index
    {
      FwdRef = 0,
      RevRef = 1,
      FwdIso = 2,
      RevIso = 3,
      Open = FwdRef
    }

    /// <summary>
    /// The list starts empty with capacity 2. Count is 0, and the indexer throws until items are
    /// added.
    /// </summary>
    public CalMeasurementBitFieldCollection()
    {
      BitList = new List<CalMeasurementBitField>(2);
    }

    /// <summary>
    /// Each slot gets its own cleared instance, so changing one slot never changes another. A num
    /// of 0 gives an empty list, and a negative num makes the List constructor throw.
    /// </summary>
    public CalMeasurementBitFieldCollection(int num)
    {
      BitList = new List<CalMeasurementBitField>(num);
      for (int i= 0 ; i<num; i++)
      {
        CalMeasurementBitField cbf = new CalMeasurementBitField(CalMeasurementBitField.Flag.Clear);
        BitList.Add(cbf);
      }
    }

    /// <summary>
    /// Required to deserialize a class that implements the <see cref="ISerializable"/> interface.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    protected CalMeasurementBitFieldCollection(SerializationInfo info,
                                   StreamingContext context)
    {
      try 
      {
        // The key "BitList" must match the one written in GetObjectData, or reading fails.
        this.bitList = (List<CalMeasurementBitField>)info.GetValue(
          "BitList", typeof(List<CalMeasurementBitField>));
      }
      catch (Exception e)
      {
        MtELWrapper.WriteErrorToEventLog("Error in serialization of CalMeasurementBitField", e);
        // The error is logged and then thrown again, so the caller still sees the failure.
        throw e;
      }
    }

    /// <summary>
    /// Required to serialize a class that implements the <see cref="ISerializable"/> interface.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    public void GetObjectData(SerializationInfo info,StreamingContext context)
    {
      try 
      {
        info.AddValue("BitList", bitList);
      }
      catch (Exception e)
      {
        MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of CalMeasurementBitFieldCollection", e);
        throw e;
      }
    }

    /// <summary>
    /// Gets/sets the BitList property (<see cref="bitList"/>)
    /// </summary>  
    internal List<CalMeasurementBitField> BitList
    {
      get { return this.bitList; }
      set { bitList = value; }
    }
    ///<summary>
    /// standard C# "cast" operator.
    /// </summary>
    /// <param name="key">0 based index of the item to return.</param>
    /// <returns>The item at the given index.</returns>
    public CalMeasurementBitField this[object key]
    {
      get
      {
        // The key must be a boxed int. A long or any other type throws InvalidCastException, and
        // an index outside 0..Count-1 throws ArgumentOutOfRangeException.
        return BitList[(int)key];
      }
      set
      {
        BitList[(int)key] = (CalMeasurementBitField)value;
      }
    }

    /// <summary>
    /// C# required
    /// </summary>
    /// <returns></returns>
    public IEnumerator<CalMeasurementBitField> GetEnumerator()
    {
      // This lets foreach work on the collection. Adding or removing items during the loop throws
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
    /// <param name="f">CalMeasurementBitField.Flag to set</param>
    public void SetAllBits(CalMeasurementBitField.Flag f)
    {
      foreach (CalMeasurementBitField cbf in BitList)
      {
        // Each element's previous bits are replaced, not merged. The elements stay separate
        // instances that share only the value.
        cbf.Mask=(ulong)f;
      }
    }

    /// <summary>
    /// Clears all members to 0
    /// </summary>
    public void ClearAllFields()
    {
      foreach (CalMeasurementBitField cbf in BitList)
      {
        cbf.ClearField();
      }
    }
  } // CalMeasurementBitFieldCollection
}
