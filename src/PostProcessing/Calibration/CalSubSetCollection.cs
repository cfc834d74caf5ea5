/*
 * Keeps an ordered list of calibration subsets, one per calibration number. From them it derives
 * the overall calibration type and the port selection written to a parent parameter object.
 * SetCalSubSetType checks a requested port against the subset type, stores both on the indexed
 * subset and updates the main type. SetPortSelection reads the main type and the used subsets and
 * computes a combined port through the one-, two- or three-port helpers. Only the subset list is
 * serialized, so Parent must be set again after deserialization before any member that reads it.
 */
using System;
using System.Collections.Generic;
using ObneTec.PostProcessing.Calibration;
using ObneTec.MTEnum;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable]
  class CalSubSetCollection : ICalSubSetCollection, ISerializable
  {
    #region Implementation

    /// <summary>
    /// A subset's position in this list is its calibration number: the indexer and SetCalSubSetType
    /// cast a CalNum to int to reach it.
    /// </summary>
    private List<ICalSubSet> calSubSets = new List<ICalSubSet>();
    /// <summary>
    /// Starts as ctFullTwoPort. After deserialization it keeps this value, because only the list is
    /// stored.
    /// </summary>
    private CalType mainCalType = CalType.ctFullTwoPort;
    IICommonRFCalParamAccess parent;
    #endregion
    #region Provate properties.
    private CalType MainCalType
    {
        get { return mainCalType; }
        set { mainCalType = value; }
    }
    #endregion

    #region Internal properties
    internal IICommonRFCalParamAccess Parent
    {
        get { return parent; }
        set { parent = value; }
    } 

    #endregion

    #region Constructor
    public CalSubSetCollection(CalNum maxCal, IICommonRFCalParamAccess parent)
    {
      calSubSets = new List<ICalSubSet>();
      // Increments through every integer value from cal0 to maxCal inclusive, so it creates
      // (int)maxCal - (int)cal0 + 1 entries; for example, 0 to 3 gives four.
      for (CalNum i = CalNum.cal0; i <= maxCal; i++)
      {
        ICalSubSet tempCalSubSet = null;
        // Only the first subset starts in use, as a two-port calibration on ports 1 and 2; every
        // later one starts unused on ports 3 and 4.
        if (i == CalNum.cal0) // Default is two port
        {
          tempCalSubSet = new CalSubSet(true, CalTypeSubSet.cst2Port, CalPort.ptPort12);
        }
        else
        {
          tempCalSubSet = new CalSubSet(false, CalTypeSubSet.cst2Port, CalPort.ptPort34);
        }
        calSubSets.Add(tempCalSubSet);
      }
      this.parent = parent;
    }
    #endregion
    #region Serialization/Deserialization
    /// <summary>
    /// Restores only the subset list, so parent stays null and mainCalType keeps its field
    /// initializer.
    /// </summary>
    protected CalSubSetCollection(SerializationInfo info, StreamingContext context)
    {
      try
      {
        calSubSets = (List<ICalSubSet>)info.GetValue("List", typeof(List<ICalSubSet>));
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
        info.AddValue("List", calSubSets);
      }
      catch
      {
        throw;
      }
    }

    #endregion
    #region ICalSubSetCollection Members

    /// <summary>
    /// A key outside the list's range makes List throw ArgumentOutOfRangeException. The setter
    /// replaces the whole subset object rather than editing it.
    /// </summary>
    public ICalSubSet this[CalNum key]
    {
      get
      {
        return calSubSets[(int)key];
      }
      set
      {
        calSubSets[(int)key] = value;
      }
    }


    public IEnumerator<ICalSubSet> GetEnumerator()
    {
      return calSubSets.GetEnumerator();
    }

    public int Count
    {
      get
      {
        return calSubSets.Count;
      }
    }
    #endregion
    #region Private Methods

    /// <summary>
    /// Each of the three validators accepts only port combinations of its own size and returns
    /// false for anything else, such as all or ptPort1234.
    /// </summary>
    bool isValidOnePortSelection(CalPort p)
    {
      bool res = true;
      switch (p)
      {
        case CalPort.ptPort1:
        case CalPort.ptPort2:
        case CalPort.ptPort3:
        case CalPort.ptPort4: res = true;
          break;
        default: 
          res = false;
          break;
      }
      return res;
    }
    
    bool isValidTwoPortSelection(CalPort p)
    {
      bool res = true;
      switch (p)
      {
        case CalPort.ptPort12:
        case CalPort.ptPort13:
        case CalPort.ptPort14:
        case CalPort.ptPort23:
        case CalPort.ptPort24:
        case CalPort.ptPort34: res = true;
          break;
        default: res = false;
          break;
      }

      return res;
    }

    bool isValidThreePortSelection(CalPort p)
    {
      bool res = true;
      switch (p)
      {
        case CalPort.ptPort123:
        case CalPort.ptPort124:
        case CalPort.ptPort134:
        case CalPort.ptPort234: res = true;
          break;
        default: res = false;
          break;
      }
      return res;
    }

    /// <summary>
    /// Returns whether port suits type; when it does not, rewrites port to that type's default
    /// (ptPort1234, ptPort123, ptPort12 or ptPort1). For example, cst3Port with ptPort12 returns
    /// false and sets port to ptPort123. cst1Port is checked against two-port combinations, while
    /// cstLRC and cstIsolation take a single port. A type with no case here returns true and leaves
    /// port unchanged.
    /// </summary>
    bool IsValidPortAndCalType(ref CalPort port, CalTypeSubSet type)
    {
      bool res = true;
      switch (type)
      {
        case CalTypeSubSet.cst4Port:
          if (port != CalPort.ptPort1234)
          {
            res = false;
            port = CalPort.ptPort1234;
          }
          break;
        case CalTypeSubSet.cst3Port:
          res = isValidThreePortSelection(port);
          if (!res)
          {
            port = CalPort.ptPort123;
          }
          break;
        case CalTypeSubSet.cst2Port:
        case CalTypeSubSet.cst1Port:
        case CalTypeSubSet.cstTransmission:
          res = isValidTwoPortSelection(port);
          if (!res)
          {
            port = CalPort.ptPort12;
          }
          break;
        case CalTypeSubSet.cstIsolation:
        case CalTypeSubSet.cstLRC:
          res = isValidOnePortSelection(port);
          if (!res)
          {
            port = CalPort.ptPort1;
          }
          break;
      }
      return res;
    }

    /// <summary>
    /// Counts the subsets whose IsUsed is true, returning 0 for an empty list or when none are
    /// used.
    /// </summary>
    int GetNumSubSet()
    {
      int res = 0;
      foreach (ICalSubSet subset in calSubSets)
      {
        if (subset.IsUsed)
        {
          res++;
        }
      }
      return res;
    }

    /// <summary>
    /// Dereferences Parent, so it throws while Parent is null, for example right after
    /// deserialization.
    /// </summary>
    bool ExtTestSetPresent
    {
        get
        {
            return Parent.SysConfig.IsExternalPortsTestSetOn;
        }
    }

    /// <summary>
    /// Maps a subset type to the overall type, with cst1Port and cst2Port sharing ctOneOrTwoPort. A
    /// type without a case leaves the current value.
    /// </summary>
    void SetMainCalType(CalTypeSubSet type)
    {
      switch (type)
      {
        case CalTypeSubSet.cst1Port:
        case CalTypeSubSet.cst2Port:
          MainCalType = CalType.ctOneOrTwoPort;
          break;
        case CalTypeSubSet.cstLRC:
          MainCalType = CalType.ctLRC;
          break;
        case CalTypeSubSet.cstIsolation:
          mainCalType = CalType.ctIsolation;
          break;
        case CalTypeSubSet.cst4Port:
          MainCalType = CalType.ctFourPort;
          break;
        case CalTypeSubSet.cst3Port:
          MainCalType = CalType.ctThreePort;
          break;
        case CalTypeSubSet.cstTransmission:
          MainCalType = CalType.ctTransmission;
          break;

      }
    }

    /// <summary>
    /// Combines two single ports into their two-port value in either order; for example, (ptPort3,
    /// ptPort1) gives ptPort13. Equal ports, or any value that is not a single port, match no case
    /// and yield ptPort12.
    /// </summary>
    CalPort GetAppropriateTwoPort(CalPort x, CalPort y)
    {
      CalPort twoPort = CalPort.ptPort12;
      switch (x)
      {
        case CalPort.ptPort1:
          switch (y)
          {
            case CalPort.ptPort2: twoPort = CalPort.ptPort12;
              break;
            case CalPort.ptPort3: twoPort = CalPort.ptPort13;
              break;
            case CalPort.ptPort4: twoPort = CalPort.ptPort14;
              break;
          }
          break;
        case CalPort.ptPort2:
          switch (y)
          {
            case CalPort.ptPort1: twoPort = CalPort.ptPort12;
              break;
            case CalPort.ptPort3: twoPort = CalPort.ptPort23;
              break;
            case CalPort.ptPort4: twoPort = CalPort.ptPort24;
              break;
          }
          break;
        case CalPort.ptPort3:
          switch (y)
          {
            case CalPort.ptPort1: twoPort = CalPort.ptPort13;
              break;
            case CalPort.ptPort2: twoPort = CalPort.ptPort23;
              break;
            case CalPort.ptPort4: twoPort = CalPort.ptPort34;
              break;
          }
          break;
        case CalPort.ptPort4:
          switch (y)
          {
            case CalPort.ptPort1: twoPort = CalPort.ptPort14;
              break;
            case CalPort.ptPort2: twoPort = CalPort.ptPort24;
              break;
            case CalPort.ptPort3: twoPort = CalPort.ptPort34;
              break;
          }
          break;
      }
      return twoPort;
    }

    /// <summary>
    /// Pairs the first two ports through GetAppropriateTwoPort, then adds the third. For example,
    /// (ptPort4, ptPort2, ptPort3) gives ptPort24 and then ptPort234. A third port already in the
    /// pair, or an unmatched pair, leaves ptPort123.
    /// </summary>
    CalPort GetAppropriateThreePortCalPort(CalPort x, CalPort y, CalPort z)
    {
      CalPort threePort = CalPort.ptPort123;
      CalPort twoPort = this.GetAppropriateTwoPort(x, y);
      switch (twoPort)
      {
        case CalPort.ptPort12:
        {
          switch (z)
          {
            case CalPort.ptPort3: threePort = CalPort.ptPort123;
              break;
            case CalPort.ptPort4: threePort = CalPort.ptPort124;
              break;
          }
        }
          break;
        case CalPort.ptPort13:
        {
          switch (z)
          {
            case CalPort.ptPort2: threePort = CalPort.ptPort123;
              break;
            case CalPort.ptPort4: threePort = CalPort.ptPort134;
              break;
          }
        }
          break;
        case CalPort.ptPort14:
        {
          switch (z)
          {
            case CalPort.ptPort2: threePort = CalPort.ptPort124;
              break;
            case CalPort.ptPort3: threePort = CalPort.ptPort134;
              break;
          }
        }
          break;
        case CalPort.ptPort23:
        {
          switch (z)
          {
            case CalPort.ptPort1: threePort = CalPort.ptPort123;
              break;
            case CalPort.ptPort4: threePort = CalPort.ptPort234;
              break;
          }
        }
          break;
        case CalPort.ptPort24:
        {
          switch (z)
          {
            case CalPort.ptPort1: threePort = CalPort.ptPort124;
              break;
            case CalPort.ptPort3: threePort = CalPort.ptPort234;
              break;
          }
        }
          break;
        case CalPort.ptPort34:
        {
          switch (z)
          {
            case CalPort.ptPort1: threePort = CalPort.ptPort134;
              break;
            case CalPort.ptPort2: threePort = CalPort.ptPort234;
              break;
          }
        }
          break;
      }
      return threePort;
    }

    /// <summary>
    /// Scans for used cstLRC subsets and records each one's port at that subset's own list
    /// position. It then combines slots 0 to n-1 according to the count n: one slot is returned as
    /// is, two or three go through the combiners, and four gives ptPort1234. Zero, or more than
    /// four, keeps ptPort1.
    /// </summary>
    CalPort GetOnePortCalPort()
    {
      CalPort res = CalPort.ptPort1;
      List<bool> isOnePortUsed = new List<bool>();
      List<CalPort> onePorts = new List<CalPort>();
      for(int i = 0; i < 4; i++)
      {
        isOnePortUsed.Add(false);
        onePorts.Add(CalPort.all);
      }

      int counter = 0;
      int numSubset = 0;
      foreach(ICalSubSet subset in calSubSets)
      {
        if ((subset.IsUsed) && (subset.CalType == CalTypeSubSet.cstLRC))
        {
          isOnePortUsed[counter] = true;
          onePorts[counter] = subset.PortSelection;
          numSubset++;
        }
        counter++;
      }
      switch(numSubset)
      {
        case 1: res = onePorts[0];
          break;
        case 2: res = this.GetAppropriateTwoPort(onePorts[0], onePorts[1]);
          break;
        case 3: res = this.GetAppropriateThreePortCalPort(onePorts[0], onePorts[1], onePorts[2]);  
          break;
        case 4: res = CalPort.ptPort1234;
          break;
      }
      return res;
    }

    /// <summary>
    /// True only for the types that take a two-port combination: cst2Port, cst1Port and
    /// cstTransmission.
    /// </summary>
    bool isCalRequiredTwoPort(CalTypeSubSet type)
    {
      bool res = false;
      switch(type)
      {
        case CalTypeSubSet.cst2Port:
        case CalTypeSubSet.cst1Port:
        case CalTypeSubSet.cstTransmission:
          res = true;
          break;
        case CalTypeSubSet.cstIsolation:
        default:
          res = false;
          break;
      }
      return res;
    }

    /// <summary>
    /// Works like GetOnePortCalPort for two-port subsets. One match returns slot 0, two are passed
    /// to GetAppropriateTwoPort, and zero or three or more return ptPort12.
    /// </summary>
    CalPort GetTwoPortCalPort()
    {
      CalPort res = CalPort.ptPort12;
      List<bool> isUsed = new List<bool>();
      List<CalPort> twoPorts = new List<CalPort>();
      for (int i = 0; i < 4; i++)
      {
        isUsed.Add(false);
        twoPorts.Add(CalPort.all);
      }

      int counter = 0;
      int numSubset = 0;
      foreach (ICalSubSet subset in calSubSets)
      {
        if ((subset.IsUsed) && (isCalRequiredTwoPort(subset.CalType)))
        {
          isUsed[counter] = true;
          twoPorts[counter] = subset.PortSelection;
          numSubset++;
        }
        counter++;
      }
      switch (numSubset)
      {
        case 1: res = twoPorts[0];
          break;
        case 2: res = this.GetAppropriateTwoPort(twoPorts[0], twoPorts[1]);
          break;
      }
      return res;
    }

    /// <summary>
    /// Writes a combined port to Parent based on MainCalType, so Parent must be non-null.
    /// ctThreePort copies the first subset's port directly, and a type with no case leaves Parent's
    /// selection unchanged.
    /// </summary>
    void SetPortSelection()
    {
      switch (MainCalType)
      {
        case CalType.ctLRC:
        case CalType.ctLRC_R:
        case CalType.ctLRC_RX:
        case CalType.ctFourPortReflectOnly:
        case CalType.ctIsolation:
          Parent.PortSelection = GetOnePortCalPort();
          break;
        case CalType.ctOneOrTwoPort:
        case CalType.ctFullTwoPort:
        case CalType.ctFullTwoPort_R:
        case CalType.ctFullTwoPort_RX:
          Parent.PortSelection = GetTwoPortCalPort();
          break;
        case CalType.ctThreePort:
          Parent.PortSelection = calSubSets[0].PortSelection;
          break;
        case CalType.ctFourPort:
          Parent.PortSelection = CalPort.ptPort1234;
          break;
      }
    }
    #endregion

    #region ICalSubSetCollection Members


    /// <summary>
    /// Validates before touching the subset, so a rejected port and type pair throws
    /// VNAArgumentException and the subset keeps its old values. The port the validator rewrote is
    /// discarded. On success the main type follows this one subset's type, regardless of the other
    /// subsets.
    /// </summary>
    public void SetCalSubSetType(CalNum calNum, CalPort port, CalTypeSubSet type)
    {
      try
      {
        bool res = IsValidPortAndCalType(ref port, type);
        if (!res)
        {
          throw new ObneTec.VNAException.VNAArgumentException(
              ObneTec.VNAException.ExceptionEnum.VNAArgumentWrongPort, "Port is invalid base on caltype.", "Bad Parameter.");
        }
        // A calNum outside the list makes List throw; the general catch below rethrows it.
        calSubSets[(int)calNum].PortSelection = port;
        calSubSets[(int)calNum].CalType = type;

        SetMainCalType(type);
      }
        catch (ObneTec.VNAException.VNAArgumentException e1)
        {
            throw e1;
        }
        catch (Exception)
        {  
          throw;
       }
    }

    #endregion

   
  }
}
