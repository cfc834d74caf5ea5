/*
 * Keeps a 64-bit mask of on/off flags in one field. It offers whole-mask operations (clear, fill,
 * overwrite) and per-flag operations (set, clear, toggle, test). Debug helpers turn a bit number
 * into a flag and print the mask as decimal, hex or binary text. The Flag enum names single bits
 * and low-bit groups, but every operation also accepts unnamed values because it works on the raw
 * ulong. SetOn, SetOff and GetAndClearField lock on the instance, so each reads and writes the
 * mask in one step with respect to the others; the other members touch the mask directly.
 */
using System;


namespace VallaLio.Impl
{
	/// <summary>
	/// 
	/// Base Class for holding uLong ints as bitfields that can be set and unset using convenience methods.
	/// Can be used as a base class for many objects that need to keep track if any of their members are 
    /// set. 
	/// 
	/// </summary>
    [Serializable]
    class BitFieldClass
    {
        /// <summary>
        /// Each named bit is an int shift from 1, so BitZero is 1 and BitThirty is 1073741824. Bits
        /// 31 to 63 have no names but can still be set through FillField, the ulong overloads or
        /// DecimalToFlag.
        /// </summary>
        [Serializable]
        [Flags]
        public enum Flag : ulong
        {
            Clear                   = 0,
            BitZero                 = 1 << 0,
            BitOne                  = 1 << 1,
            BitTwo                  = 1 << 2,
            BitThree                = 1 << 3,
            BitFour                 = 1 << 4,
            BitFive                 = 1 << 5,
            BitSix                  = 1 << 6,
            BitSeven                = 1 << 7,
            BitEight                = 1 << 8,
            BitNine                 = 1 << 9,
            BitTen                  = 1 << 10,
            BitEleven               = 1 << 11,
            BitTwelve               = 1 << 12,
            BitThirteen             = 1 << 13,
            BitFourteen             = 1 << 14,
            BitFifteen              = 1 << 15,
            BitSixteen              = 1 << 16,
            BitSeventeen            = 1 << 17,
            BitEighteen             = 1 << 18,
            BitNineteen             = 1 << 19,
            BitTwenty               = 1 << 20,
            BitTwentyOne            = 1 << 21,
            BitTwentyTwo            = 1 << 22,
            BitTwentyThree          = 1 << 23,
            BitTwentyFour           = 1 << 24,
            BitTwentyFive           = 1 << 25,
            BitTwentySix            = 1 << 26,
            BitTwentySeven          = 1 << 27,
            BitTwentyEight          = 1 << 28,
            BitTwentyNine           = 1 << 29,
            BitThirty               = 1 << 30,


            /// <summary>
            /// Each group is the OR of BitZero up to the last bit listed: AllTwoBits covers bits 0
            /// to 2 and equals 7, and AllSevenBits covers bits 0 to 7 and equals 255.
            /// </summary>
            AllTwoBits              = BitZero | BitOne | BitTwo,
            AllThreeBits            = BitZero | BitOne | BitTwo | BitThree,
            AllFourBits             = BitZero | BitOne | BitTwo | BitThree | BitFour,
            AllFiveBits             = BitZero | BitOne | BitTwo | BitThree | BitFour | BitFive,
            AllSixBits              = BitZero | BitOne | BitTwo | BitThree | BitFour | BitFive | BitSix,
            AllSevenBits            = BitZero | BitOne | BitTwo | BitThree | BitFour | BitFive | BitSix | BitSeven,

        }

        #region Private Variables
        private ulong mask;
        #endregion

        #region Properties
        public ulong Mask
        {
            get { return mask; }
            set { mask = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Both constructors store the value as given, so new BitFieldClass(Flag.BitOne |
        /// Flag.BitThree) starts with mask 10.
        /// </summary>
        public BitFieldClass(Flag flg)
        {
            mask = (ulong)flg;
        }

        public BitFieldClass(ulong flg)
        {
            mask = flg;
        }
        #endregion

        #region Clearing

        public void ClearField()
        {
            SetField(Flag.Clear);
        }

        /// <summary>
        /// Returns the mask as it was and leaves it zero. This runs under the same lock as SetOn
        /// and SetOff, so a flag set concurrently by either of those is either in the returned
        /// value or still in the mask afterwards.
        /// </summary>
        public ulong GetAndClearField()
        {
            ulong ret;  // to save memory alloc and garbage

            lock (this)
            {
                ret = this.Mask;
                ClearField();
            }

            return ret;
        }
        #endregion

        #region Filling
        /// <summary>
        /// Casting ulong.MaxValue sets all 64 bits, including those with no enum name, so AnyOn()
        /// is true and AllOn(x) holds for any x.
        /// </summary>
        public void FillField()
        {
            SetField((Flag)ulong.MaxValue);
        }
        #endregion

        #region Set
        private void SetField(Flag flg)
        {
            this.Mask = (ulong)flg;
        }

        private void SetField(ulong flg)
        {
            this.Mask = flg;
        }
        #endregion

        #region Turning flags on or off
        /// <summary>
        /// OR adds the given bits and leaves the others; SetOn(BitZero) on mask 4 gives 5.
        /// </summary>
        public void SetOn(Flag flg)
        {
            lock (this)
            {
                this.Mask |= (ulong)flg;
            }
        }

        /// <summary>
        /// AND with the complement removes only the given bits; SetOff(BitTwo) on mask 5 gives 1.
        /// </summary>
        public void SetOff(Flag flg)
        {
            lock (this)
            {
                this.Mask &= ~(ulong)flg;
            }
        }

        /// <summary>
        /// XOR flips each given bit, so toggling 3 on mask 5 gives 6. This runs without taking the
        /// instance lock.
        /// </summary>
        public void SetToggle(Flag flg)
        {
            this.Mask = (ulong)this.Mask ^ (ulong)flg;
        }
        #endregion

        #region Compare only masked flags
        public bool AnyOn()
        {
            return (this.Mask != 0);
        }

        /// <summary>
        /// True when at least one of the given bits is set: with mask 5, AnyOn(3) is true while
        /// AllOn(3) is false because bit 1 is off. AnyOn(Clear) is always false.
        /// </summary>
        public bool AnyOn(Flag flg)
        {
            return ((this.Mask & (ulong)flg) != 0);
        }

        public bool AnyOn(ulong flg)
        {
            return ((this.Mask & flg) != 0);
        }

        /// <summary>
        /// True only when every given bit is set; AllOn(Clear) is always true, since masking with 0
        /// yields 0.
        /// </summary>
        public bool AllOn(Flag flg)
        {
            return ((this.Mask & (ulong)flg) == (ulong)flg);
        }

        public bool AllOn(ulong flg)
        {
            return ((this.Mask & flg) == flg);
        }
        #endregion

        #region Compare all flags
        /// <summary>
        /// Compares the whole mask, so extra set bits make this false even where AllOn would be
        /// true.
        /// </summary>
        public bool IsEqual(Flag flg)
        {
            return (this.Mask == (ulong)flg);
        }

        public bool IsEqual(ulong flg)
        {
            return (this.Mask == flg);
        }
        #endregion

        #region DEBUG		
        /// <summary>
        /// Maps a 1-based bit number to a single-bit flag: 1 gives BitZero, 3 gives BitTwo (4), and
        /// 64 gives the top bit. Zero and values 65 to 255 give Clear.
        /// </summary>
        static public Flag DecimalToFlag(decimal dec)
        {
            Flag flg = Flag.Clear;

            ulong mask = 0;
            try
            {
                // The explicit decimal-to-byte conversion drops any fraction, so 3.7 becomes 3. It
                // throws OverflowException for values below 0 or above 255; that exception is
                // logged and Clear is returned.
                byte bit_num = (byte)dec;
                if (bit_num > 0 && bit_num <= 64)
                {
                    unchecked
                    {
                        mask = (1UL << (bit_num - 1));
                    }
                }
                flg = (Flag)mask;
            }
            catch (OverflowException ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + ex.ToString());
            }
            return flg;
        }

		public string ToStringDec()
		{
			string result = "";

			try
			{
				result = string.Format("{0}", this.Mask);
			}
			catch(ArgumentNullException ex)
			{
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringDec: {0}" + ex.ToString());
			}
			catch(System.FormatException ex)
			{
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringDec: {0}" + ex.ToString());
			}
			return result;
		}

		public string ToStringHex()
		{
			string result = "";

			try
			{
				// The x8 format pads to at least eight lower-case hex digits, so 255 prints as
				// 000000ff; larger masks print with more digits.
				result = string.Format("{0:x8}", this.Mask);
			}
			catch(ArgumentNullException ex)
			{
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringHex: {0}" + ex.ToString());
			}
			catch(System.FormatException ex)
			{
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringHex: {0}" + ex.ToString());
			}
			return result;
		}

		/// <summary>
		/// Prints the mask in base 2 without leading zeros, so 5 prints as 101. The cast to long
		/// turns a mask with bit 63 set into a negative value, which Convert prints as its 64-digit
		/// two's complement form, the same bits as the mask.
		/// </summary>
		public string ToStringBin()
		{
			string result = "";

			try
			{
				// convert int (base 10) to base 2 as a string 
				result = Convert.ToString((long)this.Mask, 2);
			}
			catch(InvalidCastException ex)
			{
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + ex.ToString());
			}
			catch(OverflowException ex)
			{
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + ex.ToString());
			}
			catch(ArgumentNullException ex)
			{
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + ex.ToString());
			}
			catch(System.FormatException ex)
			{
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + ex.ToString());
			}
			return result;
		}
		#endregion
	}
}
