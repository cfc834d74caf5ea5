/*
 * Converts marker positions between data-point indexes and x-axis values for one trace's markers,
 * picking the value list by marker type: the time-domain time list, the DAC list, the driving
 * port's effective power list, or the channel's frequency list read through an index list. Channel
 * settings come through AccessPoint, taken from the channel's active action object, and the parent
 * collection supplies the trace, channel and marker type. Discrete lookups snap to the closest
 * point. The continuous methods interpolate linearly between neighbouring points, turning a
 * fractional index into an x value and back.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using VallaLio.Impl.ActionClass;
using ObneTec.VNAException;


namespace VallaLio.Impl
{
  internal class MarkerCollectionHelper 
  {
    private IIMarkerCollection parent;
    private IIApplicationAccessPoint accessPoint;


    public MarkerCollectionHelper(IIMarkerCollection parent)
    {
      this.Parent = parent;
    }

    #region Property

    internal IIMarkerCollection Parent
    {
      get { return this.parent; }
      set { this.parent = value; }
    }

    private MTEnum.ChannelEnum ChanNum
    {
      get { return this.Parent.ChanNum; }
    }

    internal IIApplicationAccessPoint AccessPoint
    {
      get
      {
        // Cached on first use; ActionClass, by contrast, is looked up again on every access.
        if (this.accessPoint == null)
        {
          this.accessPoint = this.ActionClass.ChannelComponents;
        }
        return this.accessPoint;
      }
    }

    internal ActionClass.IIActionClass ActionClass
    {
      get { return ((SystemControl)Parent.ParentTrace.SysCtrl).ActionCollectionInstance[ChanNum].ActiveAppActionObj; }
    }
 
    /// <summary>
    /// Tests for a fractional part: 3.0 gives ceiling 3 and delta 0, so false; 3.25 gives ceiling 4
    /// and delta 0.75, so true.
    /// </summary>
    internal bool IsFractionalValue(float index)
    {
      double ceil = Math.Ceiling(index);
      double delta = ceil - index;
      if (delta != 0)
        return true;
      return false;
    }

    #endregion Property

    #region Method

    internal MTEnum.PortNumberEnum GetParentTraceDrivingPort()
    {
      // With the external ports test set on, R1 and R2 both map to R1 and every other driving port
      // maps to R2. Otherwise the trace's driving port is used unchanged.
      if (SysCtrl.Configuration.IsExternalPortsTestSetOn)
      {
        MTEnum.PortNumberEnum drivingPort = ((IResponseSetting)Parent.ParentTrace.Response).DrivingPort;
        if (drivingPort == MTEnum.PortNumberEnum.R1 || drivingPort == MTEnum.PortNumberEnum.R2)
        {
          return MTEnum.PortNumberEnum.R1;
        }
        else
        {
          return MTEnum.PortNumberEnum.R2;
        }
      }

      else
      {
        return ((IResponseSetting)Parent.ParentTrace.Response).DrivingPort;
      }
    }

    internal double UintToDouble( uint value )
    {
      double result = System.Convert.ToDouble(value);
      return result;
    }

    internal double FloatToDouble( float value )
    {
      double result = System.Convert.ToDouble( value );
      return result;
    }

    internal IPowerSweepPortPower GetAppropriatePowerSweepPort
    {
      get
      {
        return this.AccessPoint.PowerSweepPortPowerCollection[GetParentTraceDrivingPort()];
      }
    }

    /// <summary>
    /// The frequency (or, for time markers, time) list the marker positions are taken from; null for any other model than the two listed.
    /// </summary>
    internal List<Double> GetAppropriateListRange() 
    {
      // Callers that index into the result need one of the two listed models, because any other
      // model leaves it null.
      List<Double> range = null;
      if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNA_2H || SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNA_5H)
      {
        range = this.AccessPoint.FrequencyList;

        switch(Parent.MarkerType)
        {
          case MTEnum.MarkerTypeEnum.MT_TIME:
          case MTEnum.MarkerTypeEnum.MT_TIMECW:
            {
              range = Parent.ParentTrace.TimeDomain.RangeSetup.TimeList;
            }
            break;

          default:
            {
              range = this.AccessPoint.FrequencyList;
            }
            break;
        }
      }
      return range;
    }

    internal List<Int32> IndexList
    {
      get
      {
        // Power markers take positions from the driving port's power index list; every other
        // marker type uses the channel's frequency indexes.
        List<Int32> result = this.AccessPoint.FrequencyIndexes;
        if (this.Parent.MarkerType == MTEnum.MarkerTypeEnum.MT_POWER)
        {
          result = this.GetAppropriatePowerSweepPort.PowerIndexList;
        }
        return result;
      }
    }    


    private ISystemControl SysCtrl
    {
      get
      {
        return this.AccessPoint.SysControl;
      }
    }
    #endregion Method

    #region Discrete Method

    internal int FindAppropriateIndex(double value)
    {
      int result = 0;

      switch( Parent.MarkerType )
      {
        case MTEnum.MarkerTypeEnum.MT_TIME: // Do not need any special processing for NIVNAs
        case MTEnum.MarkerTypeEnum.MT_TIMECW: // Do not need any special processing for NIVNAs
          // A missing time list is raised as an exception rather than giving index 0.
          List<Double> range = Parent.ParentTrace.TimeDomain.RangeSetup.TimeList;
          if (range!=null)
          {
            result = ActionHelper.FindClosestPositionalValue(value, range, 0);
          }
          else
          {
            throw new VNAArgumentException(ExceptionEnum.MarkerSetTooFarFromDatapoints,"No Time list Available.","Not Ready.");
          }
        break;

        case MTEnum.MarkerTypeEnum.MT_DAC: // Both VNAS and NIVNAs
          // DAC values are widened to double so that the same closest-position search serves every
          // list type.
          List<uint> dacList = SysCtrl.Diagnostics.TroubleShooting.DacListControl.DacList;
          List<Double> dacs = dacList.ConvertAll(this.UintToDouble);
          result = ActionHelper.FindClosestPositionalValue(value, dacs, 0);
        break;

        case MTEnum.MarkerTypeEnum.MT_POWER: // Both VNAs and NIVNAs
          List<float> effPowerList = ((PowerSweepPortPower)this.GetAppropriatePowerSweepPort).EffPowerList;
          List<double> effPowerDoubleList = effPowerList.ConvertAll(this.FloatToDouble);
          // The target is cast to float before the search, so it reaches the widened power values
          // at float precision.
          result = ActionHelper.FindClosestPositionalValue( (float)value, effPowerDoubleList, 0);
        break;

        default: // All VNA frequency responses
          // Frequency markers take two steps: the closest frequency value is found, taking CW mode
          // into account, and that result is then looked up in FrequencyIndexes to give the
          // position returned.
          result = ActionHelper.FindClosestValue(value, this.AccessPoint.CwMode.IsCwOn, false, this.AccessPoint.FrequencyList, this.AccessPoint.FrequencyIndexes);
          result = ActionHelper.FindClosestIndexValue(result, this.AccessPoint.FrequencyIndexes, 0);
        break;
      }
      return result;
    }

    #endregion
    #region Continuous Method

    /// <summary>
    /// Interpolates x at targetVal on the line through (lowerX, lowerY) and (upperX, upperY). For
    /// example lowerX 2, lowerY 10, upperX 3, upperY 20 and target 15 give 2 + 5 × 0.1 = 2.5. The
    /// result is capped at the last display point but has no lower bound.
    /// </summary>
    internal float GetAppropriateMarkerIndexForContinuousMode(float lowerX, float lowerY, float upperX, float upperY, float targetVal)
    {
      float xResult = 0;
      double interpolatedXValue = 0;
      
      interpolatedXValue = targetVal - lowerY;
      double xOverDelta = (upperX - lowerX) / (upperY - lowerY);
      xResult = (float)(lowerX + interpolatedXValue * xOverDelta);
      if (xResult >= Parent.ParentTrace.ActionClass.DisplayDatapoints)
      {
        xResult = Parent.ParentTrace.ActionClass.DisplayDatapoints - 1;
      }
      return xResult;
    }

    internal double GetAppropriateMarkerPosition(bool isDiscrete, ref float point)
    {
      double result = 0;
      try
      {
        // isNormal is cleared only on the interpolating path; a whole-number point, or any point
        // in discrete mode, goes to the lookup switch below.
        bool isNormal = true;
        if ((!isDiscrete)&&(IsFractionalValue(point)))
        {
          double rangeForMaxLimit = 0;
          double deltaOfDepPoint = 0;
          isNormal = false;
          double ceilPoint = Math.Ceiling(point);
          double upperPoint = 0;
          double lwerPoint = 0;
          double refPoint = point;
          int ceilPointInt = (int)ceilPoint;
          if (ceilPointInt >= Parent.ParentTrace.ActionClass.DisplayDatapoints)
          {
            ceilPointInt = Parent.ParentTrace.ActionClass.DisplayDatapoints - 1;
          }
          List<double> range = GetAppropriateListRange();
          
          rangeForMaxLimit = range[range.Count-1];
          if (Parent.MarkerType == MTEnum.MarkerTypeEnum.MT_POWER)
            range = ((PowerSweepPortPower)GetAppropriatePowerSweepPort).EffPowerList.ConvertAll(this.FloatToDouble);
          if (Parent.MarkerType == MTEnum.MarkerTypeEnum.MT_DAC)
            range = SysCtrl.Diagnostics.TroubleShooting.DacListControl.DacList.ConvertAll(this.UintToDouble);
          // DAC and power lists are read by position directly, while the other lists go through
          // IndexList; the cap at the last display point uses the same mapping.
          if (Parent.MarkerType == MTEnum.MarkerTypeEnum.MT_DAC || Parent.MarkerType == MTEnum.MarkerTypeEnum.MT_POWER)
          {
            upperPoint = (double)range[ceilPointInt];
            lwerPoint = (double)range[ceilPointInt - 1];
            rangeForMaxLimit = (double)range[Parent.ParentTrace.ActionClass.DisplayDatapoints - 1];
          }
          else
          {
            upperPoint = range[IndexList[ceilPointInt]];
            lwerPoint = range[IndexList[ceilPointInt - 1]];
            rangeForMaxLimit = range[IndexList[Parent.ParentTrace.ActionClass.DisplayDatapoints - 1]];
          }
          double differenceInUppAndLwer = upperPoint - lwerPoint;
          double ceilPointInt2 = (double)(ceilPointInt - 1);
          deltaOfDepPoint = Math.Abs(refPoint - ceilPointInt2);
          // For example point 4.25 between value 100 at position 4 and 200 at position 5 gives 100
          // + 100 × 0.25 = 125. The result is then capped at the value of the last display point.
          result = lwerPoint + differenceInUppAndLwer * deltaOfDepPoint;
          if (result > rangeForMaxLimit)
          {
            result = rangeForMaxLimit;
          }
        }
        if (isNormal)
        {
          // point is passed by reference, so the clamped position goes back to the caller;
          // (int)point truncates, so 4.7 reads position 4.
          switch (Parent.MarkerType)
          {
            case MTEnum.MarkerTypeEnum.MT_TIME:
            case MTEnum.MarkerTypeEnum.MT_TIMECW:
              {
                List<double> range = Parent.ParentTrace.TimeDomain.RangeSetup.TimeList;
                // Time markers are clamped against the length of IndexList rather than the time
                // list, and use the frequency list when no time list exists.
                if (point > this.IndexList.Count - 1)
                {
                  point = this.IndexList.Count - 1;
                }
                else if (point < 0)
                {
                  point = 0;
                }
                if (range != null)
                {
                  result = range[(int)point];
                }
                else
                {
                  result = this.AccessPoint.FrequencyList[this.IndexList[(int)point]];
                } // Use the comprehensive range
              }
              break;

            case MTEnum.MarkerTypeEnum.MT_DAC:
              {
                List<uint> dacList = SysCtrl.Diagnostics.TroubleShooting.DacListControl.DacList;
                if (point > dacList.Count - 1)
                {
                  point = dacList.Count - 1;
                }
                else if (point < 0)
                {
                  point = 0;
                }
                result = System.Convert.ToDouble(dacList[(int)point]);
              }
              break;

            case MTEnum.MarkerTypeEnum.MT_POWER:
              {
                // Power markers read the effective power list by position, without IndexList.
                List<float> range = ((PowerSweepPortPower)GetAppropriatePowerSweepPort).EffPowerList;
                if (point > range.Count - 1)
                {
                  point = range.Count - 1;
                }
                else if (point < 0)
                {
                  point = 0;
                }
                result = System.Convert.ToDouble(range[(int)point]);
              }
              break;

            default:
              {
                if (point > this.IndexList.Count - 1)
                {
                  point = this.IndexList.Count - 1;
                }
                else if (point < 0)
                {
                  point = 0;
                }
                result = this.AccessPoint.FrequencyList[this.IndexList[(int)point]];
              }
              break;
          }
        }
      }
      catch (Exception ex)
      {
        // Any exception is logged, and the method returns result as it stood: 0 if nothing was
        // assigned. point may already have been clamped by then.
        MtELWrapper.WriteErrorToEventLog("Error in GetAppropriateMarkerPosition of MarkerCollectionHelper.cs", ex);
      }
      return result;
    }

    internal float GetAppropriateMarkerIndexForContinuousMode(float closestIndex, double afreq)
    {
      // Works in the reverse direction from GetAppropriateMarkerPosition. From the truncated
      // closest index and the x value afreq, it finds the neighbouring pair of points that
      // brackets afreq and returns the lower index plus the fraction of the way to the upper one.
      float result = 0;
      try
      {
        double valueHigh;
        double valueLow;
        double upper = (double)closestIndex;
        double refFreq = 0;
        int tempClose = (int)closestIndex;
        int maxLen = Parent.ParentTrace.ActionClass.DisplayDatapoints - 1;
        if (tempClose >= Parent.ParentTrace.ActionClass.DisplayDatapoints)
        {
          tempClose = Parent.ParentTrace.ActionClass.DisplayDatapoints - 1;
        }
        List<double> range = null;
        switch (Parent.MarkerType)
        {
          case MTEnum.MarkerTypeEnum.MT_TIME:
          case MTEnum.MarkerTypeEnum.MT_TIMECW:
            range = Parent.ParentTrace.TimeDomain.RangeSetup.TimeList;
            break;

          case MTEnum.MarkerTypeEnum.MT_DAC:
            List<uint> dacList = SysCtrl.Diagnostics.TroubleShooting.DacListControl.DacList;
            range = dacList.ConvertAll(this.UintToDouble);
            break;

          case MTEnum.MarkerTypeEnum.MT_POWER:
            List<float> effPowerList = ((PowerSweepPortPower)this.GetAppropriatePowerSweepPort).EffPowerList;
            range = effPowerList.ConvertAll(this.FloatToDouble);;
            break;

          default:
            range = this.AccessPoint.FrequencyList; // For Frequency responses
            break;
        }

        // DAC values are read by position; every other type goes through IndexList, including time
        // markers, whose list is the time list.
        if (Parent.MarkerType == MTEnum.MarkerTypeEnum.MT_DAC)
        {
          refFreq = range[tempClose];
          if (afreq >= refFreq)
          {
            if (tempClose == maxLen)
            {
              valueHigh = range[tempClose];
            }
            else
            {
              valueHigh = range[tempClose + 1];
            }
            valueLow = range[tempClose];
            upper = tempClose;
          }
          else
          {
            valueHigh = range[tempClose];
            if (tempClose == 0)
            {
              valueLow = range[0];
              upper = 0;
            }
            else
            {
              valueLow = range[tempClose - 1];
              upper = tempClose - 1;
            }
          }
        }
        else
        {
          refFreq = range[this.IndexList[tempClose]];
          // At or above the closest point the bracket is [tempClose, tempClose + 1], and below it
          // the bracket is [tempClose - 1, tempClose]. At either end of the list both bounds are
          // the same point, and upper receives the index of the lower bound.
          if (afreq >= refFreq)
          {
            valueLow = refFreq;
            if (tempClose == maxLen)
            {
              valueHigh = range[this.IndexList[tempClose]];
            }
            else
            {
              valueHigh = range[this.IndexList[tempClose + 1]];
            }
            upper = tempClose;
          }
          else
          {
            valueHigh = refFreq;
            if (tempClose == 0)
            {
              valueLow = range[this.IndexList[0]];
              upper = 0;
            }
            else
            {
              valueLow = range[this.IndexList[tempClose - 1]];
              upper = tempClose - 1;
            }
          }
        }
        // *!* added checking for div by zero
        // This only occurs when two freq have same value as for a closed resonator.

        double refDenom = valueHigh - valueLow;
        // For example value 100 at index 4 and 200 at index 5, with closest index 4 and afreq 150,
        // give 4 + 0.5 = 4.5. A span of zero or less leaves the fraction at 0, so the result is
        // the lower index.
        double refFrac = 0;
        // *!*

        if (refDenom > 0)
        {
          refFrac = (afreq - valueLow) / (valueHigh - valueLow);

          // *!*
        }

        result = (float)(upper + refFrac);

        // added to overcome the case of the returned value being not being any more than dpts
        // this could occur due to some sort of resolution error. Caused the app to crash. 12-15-04
        if (result >= Parent.ParentTrace.ActionClass.DisplayDatapoints)
        {
          result = Parent.ParentTrace.ActionClass.DisplayDatapoints - 1;
        }
      }
      catch (Exception ex)
      {
        // Any exception is logged, and the method returns 0 unless result had already been set.
        MtELWrapper.WriteErrorToEventLog("Error in GetAppropriateMarkerIndexForContinuousMode of Marker.cs", ex);
      }
      return result;
    }
    #endregion Continuous Method
    /// <summary>
    /// Gives the x-axis values at the first and last display points for the marker type. DAC
    /// values are read from the DAC list by position directly.
    /// </summary>
    internal void GetMaxMinMarkerPosition(ref double max, ref double min)
    {
     // Requires a model for which GetAppropriateListRange returns a list, since null is not
     // checked here. max is assigned again in every branch below.
     List<double> range = GetAppropriateListRange();
     max = range[range.Count-1];
     if (Parent.MarkerType == MTEnum.MarkerTypeEnum.MT_DAC)
     {
       range = SysCtrl.Diagnostics.TroubleShooting.DacListControl.DacList.ConvertAll(this.UintToDouble);
       min = (double)range[0];
       max = (double)range[Parent.ParentTrace.ActionClass.DisplayDatapoints - 1];
     }
     else
     {
       if(parent.MarkerType == MTEnum.MarkerTypeEnum.MT_TIME || Parent.MarkerType == MTEnum.MarkerTypeEnum.MT_TIMECW)
       {
         // Time positions index the time list directly; frequency and power positions go through
         // IndexList into the list from GetAppropriateListRange.
         min = range[0];
         max = range[Parent.ParentTrace.ActionClass.DisplayDatapoints - 1];
       }
       else
       {
         min = range[IndexList[0]];
         max = range[IndexList[Parent.ParentTrace.ActionClass.DisplayDatapoints - 1]];
       }
     }
    }
  }
}
