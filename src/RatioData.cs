/*
 * Holds one complex value per measurement point, plus a parallel list of gain values when the
 * model is NIVNA_1430B or NIVNA_14xB; for other models GainSetting stays null. NumPoints is the
 * single place that sizes both lists. Every change of point count resets all entries to DefaultVal
 * and all gains to 0, then sets StartIndex and StopIndex back to 0.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Utilities;
using NMath = CenterSpace.NMath.Core;

namespace VallaLio.Impl
{
    [Serializable]
    class RatioData : IRatioData
    {
        #region Private Variables
        /// <summary>
        /// Value written into every point whenever NumPoints changes the count; changing it later
        /// does not touch entries already stored.
        /// </summary>
        private NMath.FloatComplex dfltVal = IntMTConstants.OneComplex;
        private List<NMath.FloatComplex> data = null;
        private List<ushort> gainSetting = null;

        
        /// <summary>
        /// Fields.
        /// </summary>
        private int numPoints = 0;
        private int startIndex = 0;
        private int stopIndex = 0;
        private NIVNAModel  m_NIVNAModel = NIVNAModel.None;
        #endregion
    
        #region Properties
        public NMath.FloatComplex DefaultVal
        { 
            get { return dfltVal; }
            set { dfltVal = value; }
        }

        public List<NMath.FloatComplex> DataBuffer
        { 
            get { return data; }
            set { data = value; }
        }

        public List<ushort> GainSetting
        {
            get { return gainSetting; }
            set { gainSetting = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Same as the other constructor with 201 points.
        /// </summary>
        public RatioData(NIVNAModel enumNIVNAModel)
        {
            m_NIVNAModel = enumNIVNAModel;
            DataBuffer = new List<NMath.FloatComplex>(201);
            if (m_NIVNAModel==NIVNAModel.NIVNA_1430B
                || m_NIVNAModel==NIVNAModel.NIVNA_14xB)
            {
                GainSetting = new List<ushort>(201);
            }       
            NumPoints = 201;
        }

        /// <summary>
        /// The capacity is reserved first, and the NumPoints setter then appends the points, since
        /// the new lists are empty. A negative count makes the List constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public RatioData(int points, NIVNAModel enumNIVNAModel)
        {
            m_NIVNAModel = enumNIVNAModel;
            DataBuffer = new List<NMath.FloatComplex>(points);
            if (m_NIVNAModel == NIVNAModel.NIVNA_1430B
            || m_NIVNAModel == NIVNAModel.NIVNA_14xB)
            {
                GainSetting = new List<ushort>(points);
            }
            NumPoints = points;
        }
        #endregion

        #region Update
        public int NumPoints
        {
            get { return numPoints; }
            set
            {
                // Growing from 201 to 401 resets the 201 existing entries and appends 200 more, so
                // no earlier data survives a resize.
                if (value > DataBuffer.Count)
                {
                    int numPtsAdded = value - DataBuffer.Count;
                    for (int iter = 0; iter < DataBuffer.Count; iter++)
                    {
                        DataBuffer[iter] = DefaultVal;
                        if (m_NIVNAModel== NIVNAModel.NIVNA_1430B
                        || m_NIVNAModel==NIVNAModel.NIVNA_14xB)
                        {
                            GainSetting[iter] = 0;
                        }                      
                    }

                    for (int iter = 0; iter < numPtsAdded; iter++)
                    {
                        DataBuffer.Add(DefaultVal);
                        if (m_NIVNAModel==NIVNAModel.NIVNA_1430B
                        || m_NIVNAModel==NIVNAModel.NIVNA_14xB)
                        {
                            GainSetting.Add(0);
                        }
                    }
                }
                // Shrinking from 201 to 101 removes the 100 entries from index 101 onward, then
                // resets the 101 that remain. Capacity is cut to the new count only when
                // HelperFunctions.CallTrimExcess returns true.
                if (value < DataBuffer.Count)
                {
                    int numPtsRemoved = DataBuffer.Count - value;
                    int index = value;
                    DataBuffer.RemoveRange(index, numPtsRemoved);
                    if (m_NIVNAModel== NIVNAModel.NIVNA_1430B
                    || m_NIVNAModel==NIVNAModel.NIVNA_14xB)
                    {
                        GainSetting.RemoveRange(index, numPtsRemoved);
                    }

                    for (int iter = 0; iter < DataBuffer.Count; iter++)
                    {
                        DataBuffer[iter] = DefaultVal;
                        if (m_NIVNAModel== NIVNAModel.NIVNA_1430B
                        || m_NIVNAModel==NIVNAModel.NIVNA_14xB)
                        { 
                            GainSetting[iter] = 0;
                        }
                    }

                    if (HelperFunctions.CallTrimExcess(DataBuffer))
                    {
                        DataBuffer.TrimExcess();
                        DataBuffer.Capacity = DataBuffer.Count;
                    }
                }
                // Reached even when the count is unchanged; the stored values are then kept, but
                // the start and stop indexes still go back to 0.
                numPoints = value;
                startIndex = 0;
                StopIndex = 0;
            }
        }

        public int StartIndex
        {
            get { return startIndex; }
            set { startIndex = value; }
        }

        public int StopIndex
        {
            get { return stopIndex; }
            set { stopIndex = value; }
        }
        #endregion
    }
}
