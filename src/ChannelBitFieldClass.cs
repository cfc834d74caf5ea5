using System;
using ObneTec.MTEnum;

namespace VallaLio.Impl
{
    /// <summary>
    /// One bit per channel, set while the channel is in a given state (such as RF calibration).
    /// </summary>
    [Serializable]
    internal class ChannelBitFieldClass
    {
        /// <summary>
        /// The channel bits; a channel's bit is 1 shifted by its number.
        /// </summary>
        [Flags]
        [Serializable]
        public enum Flag : ulong
        {
            Clear = 0,
        }

        private ulong mask;

        /// <summary>
        /// Creates the set from flags.
        /// </summary>
        public ChannelBitFieldClass(Flag flg)
        {
            mask = (ulong)flg;
        }

        /// <summary>
        /// The bit of a channel.
        /// </summary>
        public Flag GetAssociatedFlag(ChannelEnum chanNum)
        {
            return (Flag)(1UL << (int)chanNum);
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
        /// True if any channel's bit is set.
        /// </summary>
        public bool AnyOn()
        {
            return mask != 0;
        }
    }
}
