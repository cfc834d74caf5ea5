using System;

namespace VallaLio.Impl.PostProcessing.Calibration
{
  /// <summary>
  /// This class encapsulates the use of an 8-byte (64-bit) bit field as a property to 
  /// other classes.  It supplies a plethora of methods for getting and setting its
  /// values, and a number of class level flags.
  /// </summary>
  [Serializable]
  internal class CalMeasurementBitField
  { /// <summary>
    /// Enumerates the states of the different conditions of a measurement point.
    /// </summary>
    [Flags]
    [Serializable]
    public enum Flag : ulong
    {
      /// <summary>
      /// Bit bucket isn't on.
      /// </summary>
      Clear = 0,
      /// <summary>
      /// Flag that indicates that the open standard was measured here.
      /// </summary>
      Open = 0x0000000000000001,
      /// <summary>
      /// Flag that indicates that the short standard (first type for multi-type kits) was measured here.
      /// </summary>
      Short1 = 0x0000000000000002,
      /// <summary>
      /// Flag that indicates that the short standard (second type for multi-type kits) was measured here.
      /// </summary>
      Short2 = 0x0000000000000004,
      /// <summary>
      /// Flag that indicates that the lower short standard (third type for multi-type kits) was measured here.
      /// </summary>
      Short3 = 0x0000000000000008,
      /// <summary>
      /// Flag that indicates that the load standard was measured here.
      /// </summary>
      Load = 0x0000000000000010,
      /// <summary>
      /// Flag that indicates that the lowest line of the sliding standard was measured here.
      /// </summary>
      SlidingL1 = 0x0000000000000020,
      /// <summary>
      /// Flag that indicates that the second lowest line of the sliding standard was measured here.
      /// </summary>
      SlidingL2 = 0x0000000000000040,
      /// <summary>
      /// Flag that indicates that the third lowest line of the sliding standard was measured here.
      /// </summary>
      SlidingL3 = 0x0000000000000080,
      /// <summary>
      /// Flag that indicates that the fourth lowest line of the sliding standard was measured here.
      /// </summary>
      SlidingL4 = 0x0000000000000100,
      /// <summary>
      /// Flag that indicates that the fifth lowest line of the sliding standard was measured here.
      /// </summary>
      SlidingL5 = 0x0000000000000200,
      /// <summary>
      /// Flag that indicates that the sixth lowest line of the sliding standard was measured here.
      /// </summary>
      SlidingL6 = 0x0000000000000400,
      /// <summary>
      /// Flag that indicates that the lowest device line was measured here.
      /// </summary>
      Device1Line = 0x0000000000001000,
      /// <summary>
      /// Flag that indicates that the second lowest device line was measured here.
      /// </summary>
      Device2Line = 0x0000000000002000,
      /// <summary>
      /// Flag that indicates that the third lowest device line was measured here.
      /// </summary>
      Device3Line = 0x0000000000004000,
      /// <summary>
      /// Flag that indicates that the fourth lowest device line was measured here.
      /// </summary>
      Device4Line = 0x0000000000008000,
      /// <summary>
      /// Flag that indicates that the lowest device match was measured here.
      /// </summary>
      Device1Match = 0x0000000000010000,
      /// <summary>
      /// Flag that indicates that the second lowest device match was measured here.
      /// </summary>
      Device2Match = 0x0000000000020000,
      /// <summary>
      /// Flag that indicates that the third lowest device match was measured here.
      /// </summary>
      Device3Match = 0x0000000000040000,
      /// <summary>
      /// Flag that indicates that the fourth lowest device match was measured here.
      /// </summary>
      Device4Match = 0x0000000000080000,

      /// <summary>
      /// Flag that indicates that some kind of open was measured at this point.
      /// </summary>
      OpenLike = 0x0000000001000000,
      /// <summary>
      /// Flag that indicates that some kind of short was measured at this point.
      /// </summary>
      ShortLike = 0x0000000002000000,
      /// <summary>
      /// Flag that indicates that the isolation was measured at this point.
      /// </summary>
      Isolation = 0x0000000004000000,

      ///<summary>
	  /// Flag that indicates all sliding load lines.
    /// </summary>
      AllSlidingLoad = Flag.SlidingL1 | Flag.SlidingL2 |
                       Flag.SlidingL3 | Flag.SlidingL4 | Flag.SlidingL5 |
                       Flag.SlidingL6,
      ///<summary>
	  /// Flag that indicates fixed load and fixed opens and shorts.
    /// </summary>
      SOLXFixLoad = Flag.Load | Flag.Open | Flag.Short1,
      ///<summary>
	  /// Flag that indicates sliding load lines without a fixed load.
    /// </summary>
      SOLXSliding = Flag.SlidingL1 | Flag.SlidingL2 | Flag.SlidingL3 |
                       Flag.SlidingL4 | Flag.SlidingL5 |  Flag.SlidingL6 | Flag.Open | Flag.Short1,
      ///<summary>
	  /// Flag that indicates sliding load lines with a fixed load.
    /// </summary>
      SOLXSlidingWLoad = SOLXSliding | Flag.Load,

      ///<summary>
	  /// Flag that indicates fixed load and two shorts.
    /// </summary>
      SSLTFixLoad = Flag.Load | Flag.Short1 | Flag.Short2,
      ///<summary>
	  /// Flag that indicates sliding load lines without a fixed load.
    /// </summary>
      SSLTSliding = Flag.SlidingL1 | Flag.SlidingL2 | Flag.SlidingL3 |
                       Flag.SlidingL4 | Flag.SlidingL5 |  Flag.SlidingL6 | Flag.Short1 | Flag.Short2,
      ///<summary>
	  /// Flag that indicates sliding load lines with a fixed load.
    /// </summary>
      SSLTSlidingWLoad = SSLTSliding | Flag.Load,

      ///<summary>
	  /// Flag that indicates three shorts (used for SIXT).
    /// </summary>
      SSST = Flag.Short1 | Flag.Short2 | Flag.Short3,


      // ****************Backwards Compatibility here only to allow dll's which have been changed to build but not linking in other areas ******
      ///<summary>
	  /// Flag that indicates that the port reference admittance can be derived from the open standard only - final value to be determined.
    /// </summary>
      LRXRefTypeUseOpenLike = OpenLike,
      ///<summary>
	  /// Flag that indicates that the port reference admittance can be derived from the short standard only - final value to be determined.
    /// </summary>
      LRXRefTypeUseShortLike = ShortLike,
      ///<summary>
	  /// Flag that indicates that the port reference admittance can be derived from the open and short standards - final value to be determined.
    /// </summary>
      LRXRefTypeUseBoth = OpenLike | ShortLike,

      ///<summary>
	  /// Flag that combines all of the device lines
    /// </summary>
      ALLDeviceLines = Device1Line | Device2Line | Device3Line | Device4Line,
      ///<summary>
	  /// Flag that combines all of the device matches
    /// </summary>
      ALLDeviceMatches = Device1Match | Device2Match | Device3Match | Device4Match,
      ///<summary>
	  /// Flag that combines all the device lines and matches
    /// </summary>
      AllLRXLineMatch = ALLDeviceLines | ALLDeviceMatches,


      /// <summary>
      /// Flag that indicates that the factory fix load standard was measured here
      /// </summary>
      SOLXFactoryFixLoadOpen = Flag.Open | Flag.Load,
      /// <summary>
      /// Flag that indicates that the factory fix load standard was measured here
      /// </summary>
      SOLXFactoryFixLoadShort = Flag.Short1 | Flag.Load,
      /// <summary>
      /// Flag that indicates that the factory fix load standard was measured here
      /// </summary>
      SOLXFactoryFixLoadOpenShort = Flag.Open | Flag.Short1 | Flag.Load
    }

    /// <summary>
    /// Mask of the bits that are on (range is Flag.Clear to unchecked((UInt64)~0)) =  (2^64-1)
    /// </summary>
    ulong mask;
    /// <summary>
    /// All state is this one 64-bit value, and every helper reads and writes it through this
    /// property. Any ulong is accepted, including bits that no named Flag uses.
    /// </summary>
    public ulong Mask
    {
      get {return mask;} 
      set {mask=value;}
    }
    /// <summary>
    /// Creates a new bitfield with only the specified bit on.
    /// </summary>
    /// <param name="flg">The Flag to set the initial flag to</param>
    public CalMeasurementBitField(CalMeasurementBitField.Flag flg)
    {
      // A composite Flag turns on every bit it holds. For example, SOLXFixLoad gives 0x10 | 0x01 |
      // 0x02 = 0x13.
      Mask = (ulong)flg;
    }
    /// <summary>
    /// Creates a new bitfield with only the specified bit on.
    /// </summary>
    /// <param name="flg">The Flag to set the initial flag to</param>
    public CalMeasurementBitField(ulong flg)
    {
      // The raw value is stored as given, with no check against the named flags.
      Mask = flg;
    }

    /// <summary>
    /// Clears the bit field (ie. sets all bits to flase)
    /// </summary>
    public void ClearField()
    {
      // Flag.Clear is 0, so every bit goes off, including bits with no named Flag.
      SetField(Flag.Clear);
    }
    /// <summary>
    /// Fills the bit field (ie. sets all bits to true)
    /// </summary>
    public void FillField()
    {
      // All 64 bits go on. After this, AllOn is true for any flag, and IsEqual is false for every
      // named flag.
      SetField(unchecked((Flag)(0xFFFFFFFFFFFFFFFF)));
    }
    ///<summary>
    /// Assigns <paramref name="flg"/> to the mask.
    /// </summary>  
    private void SetField(Flag flg)
    { 
      Mask = (ulong) flg;
    }
	  ///<summary>
    /// Assigns <paramref name="flg"/> to the mask.
    /// </summary>  
	  private void SetField(ulong flg)
    { 
      Mask = (ulong) flg;
    }

    /// <summary>
    /// Sets the given flag on (true).
    /// </summary>  
    public void SetOn(Flag flg)
    {
      // OR leaves other bits as they were, and bits that are already on stay on. For example, 0x01
      // with Load becomes 0x11.
      Mask |= (ulong) flg;
    }

    /// <summary>
    /// Sets the given flag off (false).
    /// </summary>  
    public void SetOff(Flag flg)
    {
      // AND with the complement clears only the bits in flg. A composite flag clears all of its
      // bits.
      Mask &= ~(ulong) flg;
    }

    /// <summary>
    /// Toggles the given flag (true <-> false).
    /// </summary>   
    public void SetToggle(Flag flg)
    {
      // Each bit of flg flips on its own. For example, 0x11 toggled with SOLXFixLoad (0x13) gives
      // 0x02, because Load and Open go off and Short1 comes on.
      Mask ^= (ulong) flg;
    }

	  /// <summary>
	  /// Answers whether any bit is on.
    /// </summary>
    /// <returns>true iff any bits flag of the bitfield are on.</returns>  
	  public bool AnyOn()
    { 
      return (Mask != (ulong) 0); // any bits "on"?
    }
    /// <summary>
    /// Answers whether any bit in the flag  is on.
    /// </summary>
    /// <returns>true iff any bits of flag are on.</returns>  
    public bool AnyOn(Flag flg)
    { 
      // Flag.Clear always gives false here, since Mask & 0 is 0.
      return ((Mask & (ulong) flg) != (ulong) 0); // any bits "on"?
    }
    /// <summary>
    /// Answers whether any bit in the flag  is on.
    /// </summary>
    /// <returns>true iff any bits of flag are on.</returns>  
    public bool AnyOn(ulong flg)
    { 
      return ((Mask & flg) != (ulong) 0); // any bits "on"?
    }

    /// <summary>
    /// Answers whether all bit in the flag are on.
    /// </summary>
    /// <returns>true iff all bits of flag are on.</returns>  
    public bool AllOn(Flag flg)
    { 
      // Flag.Clear always gives true here. For example, with Mask 0x03, AllOn(SOLXFixLoad) is
      // false but AnyOn(SOLXFixLoad) is true.
      return ((Mask & (ulong) flg) == (ulong) flg); // all bits "on"?
    }

    /// <summary>
    /// Answers whether all bit in the flag are on.
    /// </summary>
    /// <returns>true iff all bits of flag are on.</returns>  
    public bool AllOn(ulong flg)
    { 
      return ((Mask & flg) == (ulong) flg); // all bits "on"?
    }

    /// <summary>
    /// Tests whether all bits are as the given flag.
    /// </summary>
    /// <param name="flg">The flag to check</param>
    /// <returns>true iff all bits are as the given flag.</returns>
    public bool IsEqual(Flag flg)
    {
      // The match must be exact, so any extra bit that is on makes this false.
      return (Mask == (ulong) flg) ;
    }
    /// <summary>
    /// Tests whether all bits are as the given flag.
    /// </summary>
    /// <param name="flg">The flag to check</param>
    /// <returns>true iff all bits are as the given flag.</returns>
    public bool IsEqual(ulong flg)
    {
      return (Mask == (ulong) flg) ;
    }

    /// <summary>
    /// Maps a 1-based bit number to a single-bit Flag. Zero and numbers from 65 to 255 give
    /// Flag.Clear.
    /// </summary>
    public static Flag DecimalToFlag(decimal dec)
    {
      Flag flgOut=Flag.Clear;
      ulong lFlag=0;
      try
      {
        // The fractional part is dropped, so 5.9 gives 5. Values outside the byte range throw
        // OverflowException, which is logged, and Flag.Clear is returned.
        byte n=(byte)dec;
        if ((n>0)&&(n<=64))
        {//first flag is bit one, or bit zero of the ulong.
          // For example, 5 gives 1 << 4 = 0x10, which is Load. 64 gives bit 63, the top bit.
          lFlag=(ulong)1<<(n-1);
        }
        flgOut=(Flag)(lFlag);
      }
      catch (OverflowException e)
      {
        MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + e.ToString());
      }
      return flgOut;
    }

    public string ToStringDec()
    {
      // This empty string is returned if formatting fails.
      string sMask="";
      try
      {
        
        // Prints the full unsigned value, so Mask 0x13 prints as "19".
        sMask = string.Format("{0}", Mask);
      }
      catch (ArgumentNullException e)
      {
        MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringDec: {0}" + e.ToString());
      }
      catch (FormatException e)
      {
        MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringDec: {0}" + e.ToString());
      }
      return sMask;
    }

    public string ToStringHex()
    { 
      string sMask="";
      try
      {
        
        // "x8" pads to at least eight lowercase hex digits and never cuts digits off. For example,
        // 0x13 gives "00000013", and a bit above bit 31 gives more than eight digits.
        sMask = string.Format("{0:x8}", Mask);
      }
      catch (ArgumentNullException e)
      {
        MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringHex: {0}" + e.ToString());
      }
      catch (FormatException e)
      {
        MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringHex: {0}" + e.ToString());
      }
      return sMask;
    }

    public string ToStringBin()
    { 
      // This empty string is returned if conversion fails.
      string sMask="";
      try
      {
        // Convert.ToString with a base takes a long, so the bits are passed as a long. Leading
        // zeros are not printed, so 0x13 gives "10011". A mask with the top bit set prints all 64
        // digits. Under overflow checking, that cast throws OverflowException, which is caught,
        // and the result stays empty.
        sMask = Convert.ToString((long)Mask, 2);
      }
      catch (InvalidCastException e)
      {
        MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + e.ToString());
      }
      catch (OverflowException e)
      {
        MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + e.ToString());
      }
      catch (ArgumentNullException e)
      {
        MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + e.ToString());
      }
      catch (FormatException e)
      {
        MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + e.ToString());
      }
      return sMask;
    }

  } // CalMeasurementBit Field
} // VallaLio.Impl.PostProcessing.Calibration
