/*
 * Models one limit-line segment: a test type, X and Y endpoints, an on flag and a run of
 * data-point indexes, tested against a limit that runs linearly from Y1 to Y2 across those points.
 * The setters for the on flag, test type and endpoints report each change to the host
 * LimitController, while the matching Set methods store the value without reporting. X values are
 * clamped by ValidateValue, using the controller's limit data type or else the channel's active
 * sweep type. TestLimit rebuilds FailedSegmentIndexes and IsTestPass on every call, and
 * GetObjectData and the protected constructor carry the endpoints, flags, test type and radius
 * through binary serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ObneTec;

namespace VallaLio.Impl
{
  [Serializable]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Reviewed")]

  internal class LimitSegment : ILimitSegment, ISerializable
  {
    #region CTOR, DTOR
    /// <summary>
    /// Chains to the parameterless constructor for the defaults first, then attaches the controller
    /// that the reporting setters, X accessors and index clamps call into.
    /// </summary>
    internal LimitSegment(LimitController hostController)
      : this()
    {
      this.hostController = hostController;
    }

    /// <summary>
    /// Defaults are X from 0 to 200, a flat limit of 9.8 at both ends, an upper test, radius 1 and
    /// switched on. No controller is set here, so HostController must be assigned before any
    /// reporting setter, X accessor or index setter is used.
    /// </summary>
    internal LimitSegment()
    {
      this._x1 = 0.0;
      this._x2 = 200.0;

      this._y1 = 9.8F;
      this._y2 = 9.8F;

      this.testType = MTEnum.LimitTestType.Upper;
      this.CircleRadius = 1.0F;

      this.isOn = true;
    }

    #endregion CTOR, DTOR

    #region Data Members
    private LimitController hostController;

    private bool isOn = false;
    private MTEnum.LimitTestType testType;
    private double _x1;
    private double _x2;

    private float _y1;
    private float _y2;

    private bool isActive = false;
    private int segmentNumber;

    /// <summary>
    /// Both bounds are clamped by their setters to 0..LastDataPointIndex; these initial values last
    /// until SegmentIndexes or the setters assign new ones.
    /// </summary>
    private long startIndex = 0;
    private long stopIndex = 200;
    private List<ILimitPoint> segmentIndexes;
    private float circleRadius = 1.0F;
    /// <summary>
    /// Capacity 201 is only a starting size; TestLimit raises it to the point count of the data
    /// being tested.
    /// </summary>
    private List<ILimitPoint> failedSegmentIndexes = new List<ILimitPoint>(201);
    private bool isTestPass = true;
    /// <summary>
    /// Guards a SegmentIndexes assignment together with the start and stop indexes derived from it;
    /// TestLimit locks the failed-point list instead.
    /// </summary>
    protected object accessLock = new object();

    #endregion Data Members

    #region Properties
    public bool IsTestPass
    {
      get { return isTestPass; }
      set { isTestPass = value; }
    }

    public List<ILimitPoint> FailedSegmentIndexes
    {
      get { return failedSegmentIndexes; }
      set { failedSegmentIndexes = value; }
    }

    public List<ILimitPoint> SegmentIndexes
    {
      get
      {
        return this.segmentIndexes;
      }

      set
      {
        lock (this.accessLock)
        {
          // Start and stop come from the first and last entries in list order, so the list must be
          // non-empty and ordered by index; an empty list makes the indexer throw. Both values
          // pass through the clamping setters.
          this.segmentIndexes = value;
          this.StartIndex = this.segmentIndexes[0].Index;
          this.StopIndex = this.segmentIndexes[this.segmentIndexes.Count - 1].Index;
        }
      }
    }

    /// <summary>
    /// Provides a way to get to the controller, so the segment can report changes
    /// beyond the scope of the segment.
    /// </summary>
    public LimitController HostController
    {
      get { return this.hostController; }
      set { this.hostController = value; }
    }

    public int SegmentNumber
    {
      get { return segmentNumber; }
      set { segmentNumber = value; }
    }

    public bool IsOn
    {
      get { return this.isOn; }

      set
      {
        this.isOn = value;
        // Each reporting setter stores the value first and then notifies the controller, so the
        // controller sees the updated segment.
        this.HostController.ReportLimitSegmentChanged(this);
      }
    }

    public MTEnum.LimitTestType TestType
    {
      get { return this.testType; }

      set
      {
        this.testType = value;
        this.HostController.ReportLimitSegmentChanged(this);
      }
    }

    public double X1
    {
      get
      {
        // Reading also clamps: the stored field is passed by reference, so a value outside the
        // range for the current data or sweep type is corrected in place on the next read.
        this.ValidateValue(ref this._x1);
        return this._x1;
      }

      set
      {
        this.ValidateValue(ref value);
        this._x1 = value;
        this.HostController.ReportLimitSegmentChanged(this);
      }
    }

    /// <summary>
    /// Stores the test type without calling ReportLimitSegmentChanged.
    /// </summary>
    public void SetTestType(MTEnum.LimitTestType value)
    {
      this.testType = value;
    }

    /// <summary>
    /// Applies the same clamping as the X1 setter but sends no change report; SetX2, SetY1 and
    /// SetY2 follow the same pattern.
    /// </summary>
    public void SetX1(double value)
    {
      this.ValidateValue(ref value);
      this._x1 = value;
    }

    public double X2
    {
      get
      {
        this.ValidateValue(ref this._x2);
        return this._x2;
      }

      set
      {
        this.ValidateValue(ref value);
        this._x2 = value;
        this.HostController.ReportLimitSegmentChanged(this);
      }
    }

    public void SetX2(double value)
    {
      this.ValidateValue(ref value);
      this._x2 = value;
    }

    public float Y1
    {
      get
      {
        return this._y1;
      }

      set
      {
        this._y1 = value;
        this.HostController.ReportLimitSegmentChanged(this);
      }
    }

    public void SetY1(float value)
    {
      this._y1 = value;
    }

    public float Y2
    {
      get
      {
        return this._y2;
      }

      set
      {
        this._y2 = value;
        this.HostController.ReportLimitSegmentChanged(this);
      }
    }

    public void SetY2(float value)
    {
      this._y2 = value;
    }

    public bool IsActive
    {
      get
      {
        return this.isActive;
      }

      set
      {
        this.isActive = value;
      }
    }

    public void SetActive(bool value)
    {
      this.isActive = value;
    }

    public float CircleRadius
    {
      get
      {
        return this.circleRadius;
      }

      set
      {
        this.circleRadius = value;
      }
    }

    /// <summary>
    /// With NumberOfDataPoint 201 this is 200. With no data points it is -1, so a positive index is
    /// then clamped to -1.
    /// </summary>
    protected int LastDataPointIndex
    {
      get
      {
        return this.HostController.NumberOfDataPoint - 1;
      }
    }

    protected int FirstDataPointIndex
    {
      get
      {
        return 0;
      }
    }    

    public long StartIndex
    {
      get
      {
        return this.startIndex;
      }

      set
      {
        // Clamps into [0, LastDataPointIndex]: with 201 points, -3 becomes 0, 150 stays 150 and
        // 500 becomes 200. Start and stop are clamped independently, so nothing here keeps
        // StartIndex at or below StopIndex.
        if (value <= 0)
        {
          this.startIndex = 0;
        }
        else
        {
          if (value > this.LastDataPointIndex)
          {
            this.startIndex = LastDataPointIndex;
          }
          else
          {
            this.startIndex = value;
          }
        }
      }
    }

    public long StopIndex
    {
      get
      {
        return this.stopIndex;
      }

      set
      {
        if (value <= 0)
        {
          this.stopIndex = 0;
        }
        else
        {
          if (value > this.LastDataPointIndex)
          {
            this.stopIndex = LastDataPointIndex;
          }
          else
          {
            this.stopIndex = value;
          }
        }
      }
    }

    /// <summary>
    /// Reads the driving port from the response of the controller's host trace; that response must
    /// implement IResponseSetting or the cast throws.
    /// </summary>
    protected MTEnum.PortNumberEnum GetParentTraceDrivingPort()
    {
      return ((IResponseSetting)hostController.HostTrace.Response).DrivingPort;
    }

    /// <summary>
    /// Selects the channel's power-sweep settings for that driving port.
    /// </summary>
    protected IPowerSweepPortPower GetAppropriatePowerSweepPort
    {
      get
      {
        return hostController.ChannelComponent.PowerSweepPortPowerCollection[GetParentTraceDrivingPort()];
      }
    }

    #endregion Properties

    #region Methods
    private void ValidateValue(ref double dValue)
    {
      // found records that the limit data type alone set the range; the sweep type is consulted
      // only when it did not.
      bool found = false;

      switch (((LimitControllerImp)HostController).LimitTestDataType)
      {
        // Time data is held within ±999.999, so 1500 becomes 999.999.
        case LimitController.LimitTestDataTypeEnum.Time:
          if (dValue < -999.999)
          {
            dValue = -999.999;
          }
          if (dValue > 999.999)
          {
            dValue = 999.999;
          }
          found = true;
          break;

        // Distance data is held within ±3e+11.
        case LimitController.LimitTestDataTypeEnum.Distance:
          if (dValue < -3e+11)
          {
            dValue = -3e+11;
          }
          if (dValue > 3e+11)
          {
            dValue = 3e+11;
          }
          found = true;
          break;
      }

      if (!found)
      {
        // now for other stuff
        switch (hostController.ChannelComponent.ApplicationConfiguration.ActiveSweepType)
        {
          // These sweep types clamp to [70000, 1e+12], so 5000 becomes 70000. Sweep types not
          // listed leave the value unchanged.
          case MTEnum.SweepTypeEnum.ST_LOGARITHMIC:
          case MTEnum.SweepTypeEnum.ST_LINEAR:
          case MTEnum.SweepTypeEnum.ST_SEGMENTED:
          case MTEnum.SweepTypeEnum.ST_SEGMENTED_MIXED:
          case MTEnum.SweepTypeEnum.ST_CUSTOMER:
            if (dValue > 1e+12)
            {
              dValue = 1e+12;
            }
            if (dValue < 70000.0)
            {
              dValue = 70000.0;
            }
            break;
          // Power sweeps clamp to the configured minimum and maximum source power, read from the
          // system configuration on each call.
          case MTEnum.SweepTypeEnum.ST_POWER:
            double m_MinSrcPower = (double)hostController.ChannelComponent.SysControl.Configuration.MinSrcPower;
            double m_MaxSrcPower = (double)hostController.ChannelComponent.SysControl.Configuration.MaxSrcPower;

            if (dValue < m_MinSrcPower)
            {
              dValue = m_MinSrcPower;
            }
            if (dValue > m_MaxSrcPower)
            {
              dValue = m_MaxSrcPower;
            }
            break;
        }
      }
    }
    #endregion Methods

    public bool TestLimit(IFinalData finalData)
    {
      // Resets the failure list and the pass flag under a lock on the list itself. Capacity is
      // grown first so that up to NumPoints failures fit without reallocating.
      lock (FailedSegmentIndexes)
      {
        if (FailedSegmentIndexes.Capacity < finalData.NumPoints)
        {
          FailedSegmentIndexes.Capacity = finalData.NumPoints;
        }
        FailedSegmentIndexes.Clear();
        this.IsTestPass = true;
      }

      // The limit rises linearly from Y1 at the first point to Y2 at the last. For example, Y1 = 0,
      // Y2 = 10 and 5 points give limits 0, 2.5, 5, 7.5, 10.
      float limitstep = SegmentIndexes.Count > 1 ? (Y2 - Y1)/(SegmentIndexes.Count - 1) : 0; //our step between points
      float limit = Y1; //start with limit 1
      // The foreach casts each element to LimitPoint, and each Index must be a valid position in
      // finalData.RealValues. A one-point list gets a step of 0, so that point is tested against
      // Y1 alone.
      foreach (LimitPoint point in SegmentIndexes)
      {
        float datapoint = finalData.RealValues[point.Index];
        switch (this.TestType)
        {
          // Upper fails only when the value is strictly above the limit, and Lower only when it is
          // strictly below; a value equal to the limit passes. Other test types test nothing but
          // still advance the limit.
          case (MTEnum.LimitTestType.Upper ):
          {
            if(datapoint > limit)
            {
              IsTestPass = false;
              // The failing point stores the measured value in ValueY; the same object sits in
              // SegmentIndexes, so the change shows there as well.
              point.ValueY = datapoint;
              FailedSegmentIndexes.Add(point);
            }
          }break;

          case (MTEnum.LimitTestType.Lower):
          {
            if(datapoint < limit)
            {
              IsTestPass = false;
              point.ValueY = datapoint;
              FailedSegmentIndexes.Add(point);
            }
          }break;
        }
        // The step is added after each point, so in a list of n points the last is tested against
        // Y1 + (n - 1) × step, which equals Y2 up to float rounding.
        limit += limitstep;    
      }
      return IsTestPass;
    }
    #region HATTest
    /// <summary>
    ///  Serialization part
    ///  Use serializable attribute in C#.
    ///  Implement the ISerializable interface.
    ///  Provide a custom constructor.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    protected LimitSegment(SerializationInfo info, StreamingContext context)
    {
      try
      {
        // Restores only what GetObjectData wrote. Field initializers supply start 0, stop 200 and
        // an empty failure list, while HostController and SegmentIndexes stay null until assigned,
        // so TestLimit needs SegmentIndexes set first.
        this._x1 = info.GetDouble("StartX");
        this._y1 = info.GetSingle("StartY");
        this._x2 = info.GetDouble("stopX");
        this._y2 = info.GetSingle("StopY");
        this.isActive = info.GetBoolean("IsActive");
        this.testType = (MTEnum.LimitTestType)info.GetValue("TestType", typeof(MTEnum.LimitTestType));
        this.isOn = info.GetBoolean("IsOn");
        this.circleRadius = info.GetSingle("CircleRadius");
      
      }
      catch 
      {
        throw; // rethrow exception
      }
    }

    /// <summary>
    /// Key names and types must match the deserializing constructor exactly, including the
    /// lower-case stopX. X values are written as stored, without the clamping the getters apply.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // Add the properties we want to serialize.
     info.AddValue("StartX", this._x1);
     info.AddValue("StartY", this._y1);
     double v = _x2;
     info.AddValue("stopX",v);
     info.AddValue("StopY", this._y2);
     info.AddValue("IsActive", this.isActive);
     info.AddValue("TestType", this.testType);
     info.AddValue("IsOn", this.isOn);
     info.AddValue("CircleRadius", this.circleRadius);
    }
   #endregion HATTest
  }
}
