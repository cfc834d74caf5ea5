using System;

namespace ObneTec.Utilities
{
    /// <summary>
    /// A 16-bit set of flags, used for the queries pending to the NIOS processor and the Vesuvius lock errors.
    /// </summary>
    [Serializable]
    public class UShortBitFieldClass
    {
        /// <summary>
        /// The bits; the NIOS query names share the bits of their numbers.
        /// </summary>
        [Flags]
        [Serializable]
        public enum Flag : ushort
        {
            Clear = 0,
            Bit0 = 1 << 0,
            Bit1 = 1 << 1,
            Bit2 = 1 << 2,
            Bit3 = 1 << 3,
            GetTemperature = Bit0,
            TemperatureRead = Bit0,
            GetReadyForTrigger = Bit1,
            ReadyForTrigger = Bit1,
            TDOptionSetKey = Bit3,
        }

        private ushort mask;

        /// <summary>
        /// Creates the set from a mask.
        /// </summary>
        public UShortBitFieldClass(ushort mask)
        {
            this.mask = mask;
        }

        /// <summary>
        /// The bits.
        /// </summary>
        public ushort Mask
        {
            get { return mask; }
            set { mask = value; }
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
        /// Sets the bits of flg.
        /// </summary>
        public void SetOn(Flag flg)
        {
            lock (this)
            {
                mask |= (ushort)flg;
            }
        }

        /// <summary>
        /// Clears the bits of flg.
        /// </summary>
        public void SetOff(Flag flg)
        {
            lock (this)
            {
                mask &= (ushort)~(ushort)flg;
            }
        }

        /// <summary>
        /// True if any bit of flg is set.
        /// </summary>
        public bool AnyOn(Flag flg)
        {
            return (mask & (ushort)flg) != 0;
        }
    }
}
