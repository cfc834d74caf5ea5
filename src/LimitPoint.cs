using System;
using ObneTec;

namespace VallaLio.Impl
{
    /// <summary>
    /// One data point covered by a limit segment; ValueY holds the measured value when it fails.
    /// </summary>
    [Serializable]
    internal class LimitPoint : ILimitPoint, ILimitFailPoint
    {
        private int index;
        private float valueY;

        /// <summary>Creates the point for a data point index.</summary>
        public LimitPoint(int index)
        {
            this.index = index;
        }

        /// <summary>Data point index.</summary>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>Measured value at the point.</summary>
        public float ValueY
        {
            get { return valueY; }
            set { valueY = value; }
        }
    }
}
