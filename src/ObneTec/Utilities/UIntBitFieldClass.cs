using System;

namespace ObneTec.Utilities
{
    /// <summary>
    /// A 32-bit set of flags, used for the Krakatoa lock errors.
    /// </summary>
    [Serializable]
    public class UIntBitFieldClass
    {
        private uint mask;

        /// <summary>
        /// Creates the set from a mask.
        /// </summary>
        public UIntBitFieldClass(uint mask)
        {
            this.mask = mask;
        }

        /// <summary>
        /// The bits.
        /// </summary>
        public uint Mask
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
    }
}
