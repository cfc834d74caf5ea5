/*
 * Wraps a 16-bit flag mask in a value type and groups arrays of such masks into an indexed list.
 * ResponseTableBitField sets, clears, toggles and tests bits given either as MTEnum.ParamDefEnum
 * values or raw ushort values. It also renders the mask as decimal, hex or binary text, logging
 * any caught formatting exception and returning an empty string instead.
 * ResponseTableBitFieldCollection holds a list of ResponseTableBitField arrays, hands them out by
 * integer position or by enumeration, and can zero every mask in every array at once. Because the
 * mask type is a struct, a change only sticks when it is made on the stored element itself rather
 * than on a copy.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;

using ObneTec;

namespace VallaLio.Impl
{
    [Serializable()]
    public struct ResponseTableBitField
    {
        /// <summary>
        /// The only state of the value; every operation reads or rewrites these 16 bits, and a
        /// default instance starts at 0.
        /// </summary>
        private ushort mask;

        public ushort Mask
        {
            get { return mask; }
            set { mask = value; }
        }

        public ResponseTableBitField(MTEnum.ParamDefEnum flg)
        {
            mask = (ushort)flg;
        }

        public ResponseTableBitField(ushort flg)
        {
            mask = flg;
        }

        public void ClearField()
        {
            // Goes through SetField, so clearing overwrites the whole mask with 0 rather than
            // applying a bitwise operation.
            SetField((MTEnum.ParamDefEnum)0);
        }

        public void FillField()
        {
            // 0xFFFF turns on all 16 bits; it is passed as the enum type only because SetField
            // takes that type, and SetField casts it back to ushort.
            SetField((MTEnum.ParamDefEnum)0xFFFF);
        }

        /// <summary>
        /// Set field mask to flag
        /// </summary>
        /// <param name="flg"></param>
        private void SetField(MTEnum.ParamDefEnum flg)
        {
            this.Mask = (ushort)flg;
        }

        /// <summary>
        /// Set On bits in flag to mask
        /// </summary>
        /// <param name="flg"></param>
        public void SetOn(MTEnum.ParamDefEnum flg)
        {
            // Bits already on stay on, e.g. mask 0x0005 with flag 0x0002 gives 0x0007.
            Mask = (ushort)(this.Mask | (ushort)flg);
        }

        /// <summary>
        /// Sets Off bits in mask to off if they are on in flag
        /// </summary>
        /// <param name="flg"></param>

        public void SetOff(MTEnum.ParamDefEnum flg)
        {
            // The complement is computed as an int, so the outer cast back to ushort is needed;
            // e.g. mask 0x0007 with flag 0x0002 gives 0x0005.
            Mask = (ushort)(this.Mask & ~((ushort)flg));
        }

        public void SetToggle(MTEnum.ParamDefEnum flg)
        {
            // XOR flips each bit set in flg, e.g. mask 0x0005 with flag 0x0003 gives 0x0006;
            // applying the same flag twice restores the original mask.
            Mask = (ushort)(Mask ^ (ushort)flg);
        }

        /// <summary>
        /// Returns true if any of the bits turned on in flag are on in mask
        /// </summary>
        /// <param name="flg"></param>
        /// <returns></returns>
        public bool AnyOn(MTEnum.ParamDefEnum flg)
        {
            return ((Mask & (ushort)flg) != 0);
        }

        public bool AnyOn(ushort flg)
        {
            // A flag of 0 always gives false, because no bit can overlap it.
            return ((Mask & flg) != 0);
        }

        public bool AllOn(ushort flg)
        {
            // A flag of 0 always gives true; e.g. with mask 0x0006, flag 0x0002 is true but 0x0003
            // is false, because bit 0 is off.
            return ((Mask & flg) == flg);
        }

        /// <summary>
        /// Returns true if all of the bits turned on in flag are also on in mask
        /// </summary>
        /// <param name="flg"></param>
        /// <returns></returns>
        public bool AllOn(MTEnum.ParamDefEnum flg)
        {
            return ((Mask & (ushort)flg) == (ushort)flg);
        }

        public bool IsEqual(MTEnum.ParamDefEnum flg)
        {
            // Exact match, unlike AllOn: any extra bit on in the mask makes this false.
            return (Mask == (ushort)flg);
        }

        public string ToStringDec()
        {
            string retStr = "";
            try
            {
                retStr = string.Format("{0}", Mask);
            }
            catch (ArgumentNullException e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringDec: {0}" + e.ToString());
            }
            catch (FormatException e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringDec: {0}" + e.ToString());
            }
            // If one of the caught exceptions occurred, retStr still holds its initial empty
            // value.
            return retStr;
        }

        public string ToStringHex()
        {
            string retStr = "";
            try
            {
                // The x8 specifier pads to eight lowercase hex digits even though a ushort needs
                // at most four, e.g. 255 gives "000000ff".
                retStr = string.Format("{0:x8}", Mask);
            }
            catch (ArgumentNullException e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringHex: {0}" + e.ToString());
            }
            catch (FormatException e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringHex: {0}" + e.ToString());
            }
            return retStr;
        }

        public string ToStringBin()
        {
            string retStr = "";
            try
            {
                // The ushort goes through the int overload, so there are no leading zeros and the
                // high bit prints as a positive pattern, e.g. 5 gives "101" and 0x8000 gives
                // "1000000000000000".
                retStr = Convert.ToString(Mask, 2);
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
            return retStr;
        }
    }

    [Serializable()]
    internal class ResponseTableBitFieldCollection
    {
        /// <summary>
        /// The list stores references to the arrays, so elements changed through an array returned
        /// by the indexer change the stored data.
        /// </summary>
        private List<ResponseTableBitField[]> bitList;

        public ResponseTableBitFieldCollection()
        {
            // The capacity only presizes storage; the list starts empty, so Count is 0 and the
            // indexer throws until arrays are added through BitList.
            BitList = new List<ResponseTableBitField[]>(2);
        }

        protected ResponseTableBitFieldCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Reads back the single entry that GetObjectData writes, so the key "BitList" must
                // stay identical in both places.
                bitList = (List<ResponseTableBitField[]>)info.GetValue("BitList", typeof(List<ResponseTableBitField[]>));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of ResponseTableBitField", ex);
                throw;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("BitList", bitList);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of ResponseTableBitField", ex);
                throw;
            }
        }

        internal List<ResponseTableBitField[]> BitList
        {
            get { return bitList; }
            set { bitList = value; }
        }

        public ResponseTableBitField[] this[object key]
        {
            // key must be a boxed int; unboxing any other type, such as a boxed long, throws
            // InvalidCastException, and an out-of-range index throws ArgumentOutOfRangeException.
            get { return BitList[(int)key]; }
            set { BitList[(int)key] = value; }
        }

        public IEnumerator<ResponseTableBitField[]> GetEnumerator()
        {
            // Lets foreach walk the arrays in list order; changing the list during that loop makes
            // the enumerator throw.
            return BitList.GetEnumerator();
        }

        public int Count
        {
            get { return BitList.Count; }
        }

        public void ClearAllFields()
        {
            foreach (ResponseTableBitField[] fields in BitList)
            {
                // An indexed loop is needed here because fields[i] names the stored struct itself,
                // so ClearField zeroes it; a foreach variable would be a read-only copy and the
                // change would be lost.
                for (int i = 0; i < fields.Length; i++)
                {
                    fields[i].ClearField();
                }
            }
        }
    }
}
