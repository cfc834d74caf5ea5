using System;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// The transmission standards (thru and isolation per port pair) measured so far.
    /// </summary>
    [Serializable]
    internal class CalTransMeasurementBitField
    {
        /// <summary>
        /// One bit per transmission standard and port pair.
        /// </summary>
        [Flags]
        [Serializable]
        public enum Flag : ulong
        {
            Clear = 0,
            ThruRecip12 = 1UL << 0,
            ThruRecip13 = 1UL << 1,
            ThruRecip14 = 1UL << 2,
            ThruRecip23 = 1UL << 3,
            ThruRecip24 = 1UL << 4,
            ThruRecip34 = 1UL << 5,
            ThruOnly12 = 1UL << 6,
            ThruOnly13 = 1UL << 7,
            ThruOnly14 = 1UL << 8,
            ThruOnly23 = 1UL << 9,
            ThruOnly24 = 1UL << 10,
            ThruOnly34 = 1UL << 11,
            Isol12 = 1UL << 12,
            Isol13 = 1UL << 13,
            Isol14 = 1UL << 14,
            Isol23 = 1UL << 15,
            Isol24 = 1UL << 16,
            Isol34 = 1UL << 17,
            AllIsol = Isol12 | Isol13 | Isol14 | Isol23 | Isol24 | Isol34,
        }

        private ulong mask;

        /// <summary>
        /// Creates the set from flags.
        /// </summary>
        public CalTransMeasurementBitField(Flag flg)
        {
            mask = (ulong)flg;
        }

        /// <summary>
        /// The bits.
        /// </summary>
        public ulong Mask
        {
            get { return mask; }
            set { mask = value; }
        }

        /// <summary>
        /// Sets the bits of flg.
        /// </summary>
        public void SetOn(Flag flg)
        {
            lock (this)
            {
                mask |= (ulong)flg;
            }
        }

        /// <summary>
        /// Clears every bit.
        /// </summary>
        public void ClearField()
        {
            lock (this)
            {
                mask = 0;
            }
        }

        /// <summary>
        /// Clears the bits of flg.
        /// </summary>
        public void SetOff(Flag flg)
        {
            lock (this)
            {
                mask &= ~(ulong)flg;
            }
        }

        /// <summary>
        /// True if any bit is set.
        /// </summary>
        public bool AnyOn()
        {
            return mask != 0;
        }

        /// <summary>
        /// True if any bit of flg is set.
        /// </summary>
        public bool AnyOn(Flag flg)
        {
            return (mask & (ulong)flg) != 0;
        }

        /// <summary>
        /// True if any bit of bits is set.
        /// </summary>
        public bool AnyOn(ulong bits)
        {
            return (mask & bits) != 0;
        }

        /// <summary>
        /// True if every bit of flg is set.
        /// </summary>
        public bool AllOn(Flag flg)
        {
            return (mask & (ulong)flg) == (ulong)flg;
        }

        /// <summary>
        /// True if every bit of bits is set.
        /// </summary>
        public bool AllOn(ulong bits)
        {
            return (mask & bits) == bits;
        }
    }
}
