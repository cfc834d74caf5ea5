/*
 * Holds one microstrip reference-model kit per id in a dictionary that the constructor fills with
 * every id from T1 to T3. The dictionary is the only state. Kits, Count, the indexer and the
 * enumerator all use it directly, so an entry replaced through the indexer is seen by every later
 * reader. Serialization saves the dictionary under "Kits" and restores only that.
 * InitializeFromClone copies another collection's kit values into the kits held here, so it needs
 * them to exist already.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using ObneTec;
using ObneTec.PostProcessing.Calibration;

#endregion

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable()]
  internal class SSSTMicrostripRefModelKitCollection : ISSSTMicrostripRefModelKitCollection, System.Runtime.Serialization.ISerializable
  {
    #region Constructors

    /// <summary>
    /// The field must be set before CreateKit, because CreateKit adds through the Kits property,
    /// which returns it.
    /// </summary>
    public SSSTMicrostripRefModelKitCollection(ICalKitAccessPoint kitAccess)
    {
      kits = new Dictionary<CalKitConst.SSSTMicrostripConnectorId, ISSSTMicrostripRefModelKit>();
      CreateKit(kitAccess);
    }

    /// <summary>
    /// Restores only the saved dictionary and does not call CreateKit, so the ids present are the
    /// ones that were saved. A failure is logged and the same exception is thrown again.
    /// </summary>
    protected SSSTMicrostripRefModelKitCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      try
      {
        kits = (Dictionary<CalKitConst.SSSTMicrostripConnectorId, ISSSTMicrostripRefModelKit>)info.GetValue("Kits", typeof(Dictionary<CalKitConst.SSSTMicrostripConnectorId, ISSSTMicrostripRefModelKit>));
      }
      catch (Exception Except)
      {
        MtELWrapper.WriteErrorToEventLog("Error in Serialization of SSSTMicrostripRefModelKitCollection.",Except);
        throw Except;
      }
    }

    #endregion

    #region ISerializable Members

    /// <summary>
    /// Explicit interface member, so it is reachable only through ISerializable. It writes the
    /// dictionary under the name the deserialization constructor reads.
    /// </summary>
    void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      try
      {
        info.AddValue("Kits", kits);
      }
      catch(Exception Except)
      {
        MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSSTMicrostripRefModelKitCollection.", Except);
        throw Except;
      }
    }

    #endregion
    #region Methods

    /// <summary>
    /// Steps through the integer values from T1 to T3 and has each held kit copy the values of the
    /// clone's kit with the same id. Exceptions are logged and swallowed, so the kits after a
    /// failing one keep their old values.
    /// </summary>
    internal void InitializeFromClone(ISSSTMicrostripRefModelKitCollection clone)
    {
      try
      {
        for (int i = (int)CalKitConst.SSSTConnectorId.T1; i <= (int)CalKitConst.SSSTConnectorId.T3; ++i)
        {
          ((SSSTMicrostripRefModelKit)kits[(CalKitConst.SSSTConnectorId)i]).InitializeFromClone(clone[(CalKitConst.SSSTConnectorId)i]);
        }
      }
      catch (Exception Except)
      {
        MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SSSTMicrostripRefModelKitCollection.", Except);
      }
    }

    /// <summary>
    /// Creates one kit for every integer value from T1 to T3 inclusive, all sharing the access
    /// point. Dictionary.Add throws on a repeated key.
    /// </summary>
    void CreateKit(ICalKitAccessPoint kitAccess)
    {
      for (CalKitConst.SSSTConnectorId i = CalKitConst.SSSTConnectorId.T1; i <= CalKitConst.SSSTConnectorId.T3; ++i)
      {
        SSSTMicrostripRefModelKit k = new SSSTMicrostripRefModelKit(i, kitAccess);
        Kits.Add(i, k);
      }
    }

    #endregion

    #region ISSSTMicrostripRefModelKitCollection Members

    public IDictionary<CalKitConst.SSSTMicrostripConnectorId, ISSSTMicrostripRefModelKit> Kits
    {
      get { return kits; }
    }
    
    
    // Dictionary interface
    public int Count
    {
      get { return Kits.Count; }
    }

    public ISSSTMicrostripRefModelKit this[CalKitConst.SSSTMicrostripConnectorId key]
    {
      get { return Kits[key]; }
      set { Kits[key] = value; }
    }

    /// <summary>
    /// Yields only the kit values, in the dictionary's order, not sorted by id.
    /// </summary>
    public IEnumerator<ISSSTMicrostripRefModelKit> GetEnumerator()
    {
      return Kits.Values.GetEnumerator();
    }
    #endregion

    #region Fields
    Dictionary<CalKitConst.SSSTMicrostripConnectorId, ISSSTMicrostripRefModelKit> kits;
    #endregion
  }
}
