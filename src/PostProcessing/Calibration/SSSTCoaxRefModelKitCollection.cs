/*
 * Holds one coaxial reference-model kit per connector id in a dictionary that the constructor
 * fills with every id from W1 to D800. The dictionary is the only state. The Kits property, Count,
 * the indexer and the enumerator all read or write it directly. Serialization saves and restores
 * the whole dictionary under "Kits". InitializeFromClone copies the values of another collection's
 * kits into the kits already held here.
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
  internal class SSSTCoaxRefModelKitCollection : ISSSTCoaxRefModelKitCollection, System.Runtime.Serialization.ISerializable
  {
    #region Constructors

    /// <summary>
    /// The dictionary is created before CreateKit, because CreateKit adds through the Kits
    /// property, which returns this field.
    /// </summary>
    public SSSTCoaxRefModelKitCollection(ICalKitAccessPoint kitAccess)
    {
      kits = new Dictionary<CalKitConst.SSSTCoaxialConnectorId, ISSSTCoaxRefModelKit>();
      CreateKit(kitAccess);
    }

    /// <summary>
    /// Rebuilds the collection only from the saved dictionary, without calling CreateKit. A failure
    /// is logged and the same exception is thrown again.
    /// </summary>
    protected SSSTCoaxRefModelKitCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      try
      {
        kits = (Dictionary<CalKitConst.SSSTCoaxialConnectorId, ISSSTCoaxRefModelKit>)info.GetValue("Kits", typeof(Dictionary<CalKitConst.SSSTCoaxialConnectorId, ISSSTCoaxRefModelKit>));
      }
      catch (Exception Except)
      {
        MtELWrapper.WriteErrorToEventLog("Error in Serialization of SSSTCoaxRefModelKitCollection.",Except);
        throw Except;
      }
    }

    #endregion

    #region ISerializable Members

    /// <summary>
    /// Public rather than an explicit interface member, so callers can reach it directly. It stores
    /// the dictionary under "Kits", the name the deserialization constructor reads.
    /// </summary>
    public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      try
      {
        info.AddValue("Kits", kits);
      }
      catch (Exception Except)
      {
        MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SSSTCoaxRefModelKitCollection.", Except);
        throw Except;
      }
    }

    #endregion

    #region Methods


    /// <summary>
    /// Steps through the integer values from W1 to D800 and has each kit held here copy the values
    /// of the clone's kit with the same id. An exception is logged and swallowed, so the kits that
    /// come after it in the order are left unchanged.
    /// </summary>
    internal void InitializeFromClone(ISSSTCoaxRefModelKitCollection clone)
    {
      try
      {
        for (int i = (int)CalKitConst.SSSTConnectorId.W1; i <= (int)CalKitConst.SSSTConnectorId.D800; ++i)
        {
          ((SSSTCoaxRefModelKit)kits[(CalKitConst.SSSTConnectorId)i]).InitializeFromClone(clone[(CalKitConst.SSSTConnectorId)i]);
        }
      }
      catch(Exception Except)
      {
        MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SSSTCoaxRefModelKitCollection.", Except);
      }
    }

    /// <summary>
    /// The ++ on the enum steps through every integer between W1 and D800, so each value in that
    /// range gets its own kit. Dictionary.Add throws if a key is already present.
    /// </summary>
    void CreateKit(ICalKitAccessPoint kitAccess)
    {
      for (CalKitConst.SSSTConnectorId i = CalKitConst.SSSTConnectorId.W1; i <= CalKitConst.SSSTConnectorId.D800; ++i)
      {
        SSSTCoaxRefModelKit k = new SSSTCoaxRefModelKit(i, kitAccess);
        Kits.Add(i, k);
      }
    }

    #endregion

    #region ISSSTCoaxRefModelKitCollection Members

    public IDictionary<CalKitConst.SSSTCoaxialConnectorId, ISSSTCoaxRefModelKit> Kits
    {
      get { return kits; }
    }

    // Dictionary interface
    public int Count
    {
      get { return Kits.Count; }
    }

    public ISSSTCoaxRefModelKit this[CalKitConst.SSSTCoaxialConnectorId key]
    {
      get { return Kits[key]; }
      set { Kits[key] = value; }
    }

    /// <summary>
    /// Enumerates only the kit values, in the dictionary's order.
    /// </summary>
    public IEnumerator<ISSSTCoaxRefModelKit> GetEnumerator()
    {
      return Kits.Values.GetEnumerator();
    }
    #endregion

    #region Fields
    Dictionary<CalKitConst.SSSTCoaxialConnectorId, ISSSTCoaxRefModelKit> kits;
    #endregion
  }
}
