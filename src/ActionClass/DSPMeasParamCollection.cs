/*
 * Holds one measurement parameter per sweep number, all starting as CW. Entries are read and
 * written by the sweep number cast to a list position.
 */
using System;
using System.Collections.Generic;
using AC_ManagedDspTypes;

namespace VallaLio.Impl.ActionClass
{
    internal class DSPMeasParamCollection : IDSPMeasParamCollection
    {
        private List<DspConst.MEAS_PARAM> coll;
        private DspConst.SWEEP_NUM_TYPE index;

        #region Constructor

        public DSPMeasParamCollection(DspConst.SWEEP_NUM_TYPE maxSweep)
        {
            coll = new List<DspConst.MEAS_PARAM>();
            // The bound is inclusive, so maxSweep 3 gives four entries at positions 0 to 3.
            for (DspConst.SWEEP_NUM_TYPE i = 0; i <= maxSweep; i++)
            {
                coll.Add(DspConst.MEAS_PARAM.CW);
            }
        }

        #endregion

        #region Properties

        public int Count
        {
            get { return coll.Count; }
        }

        public DspConst.MEAS_PARAM this[DspConst.SWEEP_NUM_TYPE key]
        {
            get { return coll[(int)key]; }
            set { coll[(int) key] = value; }
        }

        public IEnumerator<DspConst.MEAS_PARAM> GetEnumerator()
        {
            return coll.GetEnumerator();
        }

        /// <summary>
        /// Held separately from the entries; setting it does not change which entry the indexer
        /// returns.
        /// </summary>
        public DspConst.SWEEP_NUM_TYPE Index
        {
            get { return index; }
            set { index = value; }
        }

        #endregion
    }
}
