/*
 * Holds one calibration subset's settings: whether it is in use, its subset calibration type and
 * the port selection it applies to. The three settings are written to and read back from a
 * SerializationInfo under fixed keys. CalSubSetCollection creates one of these per calibration
 * number and edits it through ICalSubSet.
 */
using System;
using ObneTec.PostProcessing.Calibration;
using ObneTec.MTEnum;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{ 
  [Serializable]
  class CalSubSet : ICalSubSet
  {

    /// <summary>
    /// Neither constructor assigns this and GetObjectData does not write it, so CalNum returns the
    /// enum's default value.
    /// </summary>
    CalNum calNum;
    CalPort portSelection;
    /// <summary>
    /// Both constructors overwrite this field, so the cstLRC initializer is not the value callers
    /// see.
    /// </summary>
    CalTypeSubSet calType = CalTypeSubSet.cstLRC;
    bool isUsed;

    public CalSubSet(bool isUsed, CalTypeSubSet type, CalPort port) 
    {
      this.isUsed = isUsed;
      calType = type;
      portSelection = port;
    }

    #region Serialization/Deserialization
    /// <summary>
    /// Reads the same three keys that GetObjectData writes. If a key is missing, the
    /// SerializationInfo getter throws and the exception propagates.
    /// </summary>
    protected CalSubSet(SerializationInfo info, StreamingContext context)
    {
      try
      {
        isUsed = info.GetBoolean("IsUsed");
        portSelection = (CalPort)info.GetValue("PortSelection", typeof(CalPort));
        calType = (CalTypeSubSet)info.GetValue("CalType", typeof(CalTypeSubSet));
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
        info.AddValue("IsUsed", isUsed);
        info.AddValue("PortSelection", portSelection);
        info.AddValue("CalType", calType);
      }
      catch
      {
        throw;
      }
    }
    #endregion
    #region ICalSubSet Members

    public CalNum CalNum
    {
      get { return calNum; }
    }

    public CalPort PortSelection
    {
      get
      {
        return portSelection;
      }
      set
      {
        portSelection = value;
      }
    }

    public CalTypeSubSet CalType
    {
      get
      {
        return calType;
      }
      set
      {
        calType = value;
      }
    }

    public bool CompleteNeededMeasurement
    {
      get { throw new Exception("The method or operation is not implemented."); }
    }

    public bool CheckIfReflectionMeasurementCompleteFor12Term()
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public bool CheckIfReflectiveMeasurementCompleteFor12TermLRX()
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public bool CheckIfHasAnyMeasurementDone()
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public bool IsUsed
    { 
      get { return isUsed; }
        // Only code in the same assembly can change the flag after construction.
        internal set { isUsed = value; }
    }

    #endregion
  }
}
