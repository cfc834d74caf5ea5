/*
 * Keeps one RatioData buffer per S-parameter in a list whose position equals the SparamTableEnum
 * value, starting at S11. Constructors create buffers from S11 to S44, or to stopE, with 201
 * points or the given count. Allocate4PortParams appends S55 to S88 when the external ports test
 * set is on. Setting NumPoints resizes every buffer up to S44, or up to S88 with the test set on,
 * which resets their data as RatioData does on any size change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

using ObneTec.MTEnum;
using ObneTec;
using NMath = CenterSpace.NMath.Core;

namespace VallaLio.Impl
{
    // This is a collection of RatioData
    [Serializable]
    class SparamDataCollection : MTObjectsWithSystemControl, ISparamDataCollection
    {
        #region Private Declarations
        private List<IRatioData> sparamBuffer;
        private int numPoints;
        #endregion

        #region Constructors
        /// <summary>
        /// The numPoints field stays 0 here even though each buffer holds 201 points, so a later
        /// NumPoints of 201 counts as a change and resizes them all.
        /// </summary>
        internal SparamDataCollection(ISystemControl sysCtrl)
            : base(sysCtrl)
        {
            SparamBuffer = new List<IRatioData>();
            for (SparamTableEnum iter = SparamTableEnum.S11; iter <= SparamTableEnum.S44; iter++)
            {
                RatioData newData = new RatioData(201, sysCtrl.NIVNAModel);
                SparamBuffer.Add(newData);
            }
        }

        /// <summary>
        /// With a subrange, such as startE=S21, buffers from S11 are still created so the list index
        /// equals the enum value, as the indexer and NumPoints assume the list starts at S11.
        /// </summary>
        internal SparamDataCollection(SparamTableEnum startE, SparamTableEnum stopE, ISystemControl sysCtrl)
            : base(sysCtrl)
        {
            SparamBuffer = new List<IRatioData>();
            for (SparamTableEnum iter = SparamTableEnum.S11; iter <= stopE; iter++)
            {
                RatioData newData = new RatioData(201, sysCtrl.NIVNAModel);
                SparamBuffer.Add(newData);
            }
        }

        internal SparamDataCollection(int num, ISystemControl sysCtrl): base(sysCtrl)
        {
            SparamBuffer = new List<IRatioData>();
            for (SparamTableEnum iter = SparamTableEnum.S11; iter <= SparamTableEnum.S44; iter++)
            {
                RatioData newData = new RatioData(num, sysCtrl.NIVNAModel);
                SparamBuffer.Add(newData);
            }
        }

        /// <summary>
        /// Each buffer gets num points, while the numPoints field still stays 0.
        /// </summary>
        internal SparamDataCollection(SparamTableEnum startE, SparamTableEnum stopE, int num, ISystemControl sysCtrl)
            : base(sysCtrl)
        {
            SparamBuffer = new List<IRatioData>();
            for (SparamTableEnum iter = SparamTableEnum.S11; iter <= stopE; iter++)
            {
                RatioData newData = new RatioData(num, sysCtrl.NIVNAModel);
                SparamBuffer.Add(newData);
            }
        }

        #endregion

        #region Update
        internal void Allocate4PortParams()
        {
            // Appends only while the external ports test set is on and the list holds 12 or fewer
            // buffers. New buffers take the current numPoints, which is 0 if NumPoints was never
            // set.
            if (SysCtrl.Configuration.IsExternalPortsTestSetOn == true && sparamBuffer.Count <= 12)
            {
                for (SparamTableEnum iter = SparamTableEnum.S55; iter <= SparamTableEnum.S88; iter++)
                {
                    RatioData newData = new RatioData(numPoints, SysCtrl.NIVNAModel);
                    SparamBuffer.Add(newData);
                }
            }
        }

        #region Serialization
        public List<IRatioData> SparamBuffer
        {
            get { return sparamBuffer; }
            set { sparamBuffer = value; }
        }
        #endregion

        #region ICollection<RatioData>
        public int Count
        {
            get { return SparamBuffer.Count; }
        }

        // We keep our own count because the user can deal with any N exted complex numbers.
        // This is our numPoints.
        public int NumPoints
        {
            get { return numPoints; }
            set
            {
                // Assigning the current value does nothing, so the buffers are not reset.
                if (numPoints != value)
                {
                    numPoints = value;
                    SparamTableEnum lastParam = SparamTableEnum.S44;
                    // The loop indexes by enum value up to S44 or S88, so with the test set on the
                    // list must already hold the S55 to S88 buffers added by Allocate4PortParams.
                    if (SysCtrl.Configuration.IsExternalPortsTestSetOn == true)
                    {
                        lastParam = SparamTableEnum.S88;
                    }
                    for (SparamTableEnum iter = SparamTableEnum.S11; iter <= lastParam; iter++)
                    {
                        // Each buffer is locked while it is resized, so code that locks the same
                        // RatioData does not run during the resize.
                        lock (SparamBuffer[(int)iter])
                        {
                            SparamBuffer[(int)iter].NumPoints = value;
                        }
                    }
                }
            }
        }
        #endregion

        #region IList<RatioData>
        /// <summary>
        /// Setting a slot replaces the buffer object without adjusting its point count to
        /// NumPoints.
        /// </summary>
        public IRatioData this[SparamTableEnum key]
        {
            get { return SparamBuffer[(int)key]; }
            set { SparamBuffer[(int)key] = value; }
        }
        #endregion
        #endregion
    }
}
