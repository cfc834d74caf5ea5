/*
 * Holds one calibration method for each of two bands, both starting at CalMethod.NoCal; any caller
 * can read them, but only code in the same assembly can set them.
 */
using System;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    class LRXCalMethod : ILRXCalMethod
    {
        private CalMethod bnd1CalMethod = CalMethod.NoCal;
        private CalMethod bnd2CalMethod = CalMethod.NoCal;

        public CalMethod Bnd1CalMethod
        {
            get { return bnd1CalMethod; }
            internal set { bnd1CalMethod = value;}
        }

        public CalMethod Bnd2CalMethod
        {
            get {return bnd2CalMethod; }
            internal set { bnd2CalMethod = value; }
        }
    }
}
