/*
 * Creates one SQMPowerCal per internal source, from SOURCE1 up to but not including maxSrc, all
 * sharing one hardware-cal controller, and offers them by source, by enumeration or by count.
 */
using System.Collections.Generic;
using ObneTec;
using AC_ManagedDspTypes;
using ObneTec.VNAException;

namespace VallaLio.Impl
{
    internal class SQMPowerCalCollection : ISQMPowerCalCollection
    {
        private List<ISQMPowerCal> sqmPowerCals;

        public List<ISQMPowerCal> SQMPowerCals
        {
            get { return sqmPowerCals; }
            set { sqmPowerCals = value; }
        }

        #region ISenSQMPowerCal members 

        /// <summary>
        /// List capacity is maxSrc's integer value and the loop stops before maxSrc, so maxSrc acts
        /// as a count of sources.
        /// </summary>
        public SQMPowerCalCollection(IIHardwareCalController ctrl, MTEnum.IntSrcEnum maxSrc)
        {
            SQMPowerCals = new List<ISQMPowerCal>((int)maxSrc);
            for (MTEnum.IntSrcEnum i = MTEnum.IntSrcEnum.SOURCE1; i < maxSrc; ++i)
            {
                SQMPowerCal sqmPowerCal = new SQMPowerCal(ctrl, i) ;
                SQMPowerCals.Add(sqmPowerCal);
            }
        }

        public int Count
        {
            get { return SQMPowerCals.Count; }
        }

        #endregion

        #region IEnumerable<ISenSQMPowerCal> Members

        public IEnumerator<ISQMPowerCal> GetEnumerator()
        {
            return SQMPowerCals.GetEnumerator();
        }
        #endregion

        public ISQMPowerCal this[MTEnum.IntSrcEnum key]
        {
            // The source's integer value is used as the list position, so a lookup matches
            // construction order only when SOURCE1 corresponds to position 0.
            get { return SQMPowerCals[(int)key]; }
        }
    }
}
