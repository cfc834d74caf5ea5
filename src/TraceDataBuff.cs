/*
 * Holds a trace's complex data buffers in a dictionary keyed by buffer kind, and resizes and
 * copies them. For the SuperSpeed 2-port and 4-port models, the constructor creates one list per
 * kind from Raw through Actual, with Actual sharing Raw's list. For that reason SetNumPoint and
 * CopyFromTo skip Actual or return early rather than touch the same list twice. For other models
 * the dictionary starts empty. Sizing happens in two stages: SetNumPointBeforeMFGC for Raw and
 * Memory, then SetNumPointAfterMFGC for the corrected and Actual buffers, each resetting values to
 * one whenever the size changes. CopyFromTo copies between kinds under a lock on the target list.
 */
using System;
using System.Collections.Generic;
using CenterSpace.NMath.Core;
using System.Linq;
using System.Diagnostics;
using ObneTec;

namespace VallaLio.Impl
{
    internal class TraceDataBuff : IITraceDataBuff, ITraceDataBuffs
    {
        #region memeber variable
        /// <summary>
        /// Maps each buffer kind to its list; in SuperSpeed models the Raw and Actual keys point to
        /// one list object.
        /// </summary>
        private IDictionary<MTEnum.TraceDataBuffEnum, List<FloatComplex>> dataBuffs;

        internal IDictionary<MTEnum.TraceDataBuffEnum, List<FloatComplex>> DataBuffs
        {
            get { return dataBuffs; }
            set { dataBuffs = value; }
        }
        /// <summary>
        /// Selects the SuperSpeed handling in every method; the constructor replaces this default.
        /// </summary>
        private MTEnum.NIVNAModel m_NIVNAModel = MTEnum.NIVNAModel.ExternalHardware;
        #endregion

        internal TraceDataBuff(int points, MTEnum.NIVNAModel enumNIVNAModel)
        {
            dataBuffs = new Dictionary<MTEnum.TraceDataBuffEnum, List<FloatComplex>>();
            m_NIVNAModel = enumNIVNAModel;
            if (m_NIVNAModel == MTEnum.NIVNAModel.SuperSpeed2Port
                || m_NIVNAModel == MTEnum.NIVNAModel.SuperSpeed4Port)
            {
                // Walks the enum in declaration order from Raw to Actual inclusive; Raw comes
                // first, so its list already exists when Actual is added as an alias of it.
                for (MTEnum.TraceDataBuffEnum buff = MTEnum.TraceDataBuffEnum.Raw; buff <= MTEnum.TraceDataBuffEnum.Actual; buff++)
                {
                    if (buff == MTEnum.TraceDataBuffEnum.Actual)
                    {
                        //share the same buff
                        dataBuffs.Add(buff, dataBuffs[MTEnum.TraceDataBuffEnum.Raw]);

                    }
                    else
                    {
                        // Capacity is reserved but the list starts with zero entries; SetNumPoint
                        // later grows it to the wanted count.
                        List<FloatComplex> anEditTraceList = new List<FloatComplex>(points);

                        dataBuffs.Add(buff, anEditTraceList);
                    }
                }
            }

        }

        #region internal use methods
        /// <summary>
        /// Set number of points to one copy the first
        /// data point to all rest of data buff.
        /// </summary>
        internal void SetNumPointToOne()
        {
            FloatComplex aComplex;

            #region super speed case
            if (m_NIVNAModel == MTEnum.NIVNAModel.SuperSpeed2Port
                    || m_NIVNAModel == MTEnum.NIVNAModel.SuperSpeed4Port)
            {
                // Clears every list before Actual; Actual is the same object as Raw and is cleared
                // with it.
                for (MTEnum.TraceDataBuffEnum buff = MTEnum.TraceDataBuffEnum.Raw; buff < MTEnum.TraceDataBuffEnum.Actual; buff++)
                {
                    if (buff != MTEnum.TraceDataBuffEnum.Actual)
                    {
                        dataBuffs[buff].Clear();                        
                        dataBuffs[buff] = null;
                    }
                }

                // The dictionary is replaced, so a list fetched earlier through the indexer stays
                // the old, emptied list and is no longer held here.
                dataBuffs = null;
                dataBuffs = new Dictionary<MTEnum.TraceDataBuffEnum, List<FloatComplex>>();
                for (MTEnum.TraceDataBuffEnum buff = MTEnum.TraceDataBuffEnum.Raw; buff < MTEnum.TraceDataBuffEnum.Actual; buff++)
                {
                    List<FloatComplex> anEditTraceList = new List<FloatComplex>();

                    dataBuffs.Add(buff, anEditTraceList);

                    // Each new buffer holds exactly one value of 1.0.
                    aComplex = new FloatComplex(1.0f); // will remove temprily                
                    dataBuffs[buff].Add(aComplex);
                }

                //share the same buff
                dataBuffs.Add(MTEnum.TraceDataBuffEnum.Actual, dataBuffs[MTEnum.TraceDataBuffEnum.Raw]);
            }
            #endregion
        }

        /// <summary>
        /// Clears the given list in place, then stores a fresh list of point copies of 1.0 under
        /// item.Key; zero or a negative point gives an empty list. Any other key that shared the
        /// old list keeps that cleared old list.
        /// </summary>
        internal void ReducePoints(int point, KeyValuePair<MTEnum.TraceDataBuffEnum, List<FloatComplex>> item)
        {
            item.Value.Clear();
           
            dataBuffs[item.Key] = null;
            dataBuffs.Remove(item.Key);

            FloatComplex aComplex;
            List<FloatComplex> list = new List<FloatComplex>();
            aComplex = new FloatComplex(1.0f); // will remove temprily
            for (int i = 0; i < point; i++)
            {
                list.Add(aComplex);
            }

            dataBuffs.Add(item.Key, list);           
           
        }
        /// <summary>
        /// Resizes one list in place to points entries and sets every entry to one whenever the
        /// size changes; an equal size keeps the values. Example: going from 3 entries to 5
        /// overwrites the 3 with 1 and appends 2 more; going from 5 to 3 removes indexes 3 and 4
        /// and resets 0 to 2.
        /// </summary>
        internal void SetNumPoint(int points, KeyValuePair<MTEnum.TraceDataBuffEnum, List<FloatComplex>> item)
        {

            if (m_NIVNAModel == MTEnum.NIVNAModel.SuperSpeed2Port
                || m_NIVNAModel == MTEnum.NIVNAModel.SuperSpeed4Port)
            {
                // Actual is skipped because resizing Raw already resizes it.
                if (item.Key == MTEnum.TraceDataBuffEnum.Actual)
                {
                    //both share the same buuf
                    return;
                }
            }

            #region n > n0,adding value
            if (points > item.Value.Count)
            {
                // Locking the list object matches the lock CopyFromTo takes on its target, so a
                // resize and a copy into the same list do not interleave.
                lock (item.Value)
                {
                    int num;
                    num = points - item.Value.Count;
                    FloatComplex acomplex = new FloatComplex();

                    acomplex = 1.0f;
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        item.Value[i] = acomplex;
                    }
                    for (int i = 0; i < num; i++)
                    {
                        item.Value.Add(acomplex);
                    }
                }
                return;
            }
            #endregion

            #region n < n0, earsing rest of the value
            if (points < item.Value.Count)
            {
                lock (item.Value)
                {
                    int num;
                    int start;
                    num = item.Value.Count - points;
                    start = points;
                    item.Value.RemoveRange(start, num);

                    //reset value;                
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        item.Value[i] = IntMTConstants.OneComplex;
                    }

                    // Capacity is cut down to the count only when the helper approves.
                    if (HelperFunctions.CallTrimExcess(item.Value))
                    {
                        item.Value.TrimExcess();
                        item.Value.Capacity = item.Value.Count;
                    }
                }
                return;
            }
            #endregion

            //do nothing and return;
        }

        #endregion

        #region interface ITraceDataBuffInternal------------
        /// <summary>
        /// Set number of points to the same as hardware scanned points
        /// copy the first data point to all rest of data buff.
        /// </summary>
        /// <param name="Points">hardware points * mulitplier</param>
        public void SetNumPointBeforeMFGC(int Points)
        {
            // Resizes only the Raw and Memory entries and leaves other keys alone; in SuperSpeed
            // models Actual follows Raw's new size because they share a list.
            foreach (KeyValuePair<MTEnum.TraceDataBuffEnum, List<FloatComplex>> item in DataBuffs)
            {
                if (item.Key == MTEnum.TraceDataBuffEnum.Raw || item.Key == MTEnum.TraceDataBuffEnum.Memory)
                {
                    SetNumPoint(Points, item);
                }
            }
        }

        /// <summary>
        /// Set number of points to display
        /// </summary>
        /// <param name="Points">display points</param>
        public void SetNumPointAfterMFGC(int Points)
        {
            // Resizes Correctd, Corrected_Memory and Actual to the display count; in SuperSpeed
            // models SetNumPoint skips Actual, so it keeps Raw's size from SetNumPointBeforeMFGC.
            foreach (KeyValuePair<MTEnum.TraceDataBuffEnum, List<FloatComplex>> item in DataBuffs)
            {

                if (item.Key == MTEnum.TraceDataBuffEnum.Correctd ||
                    item.Key == MTEnum.TraceDataBuffEnum.Corrected_Memory ||
                    item.Key == MTEnum.TraceDataBuffEnum.Actual)
                {
                    SetNumPoint(Points, item);
                }

            }
        }
        #endregion --------------------------------------------------

        #region ITraceDataBuffs member functions and properties


        /// <summary>
        /// Counts dictionary entries, so the shared Raw/Actual list is counted twice.
        /// </summary>
        public int Count
        {
            get { return DataBuffs.Count; }
        }

        /// <summary>
        /// Looks up the list by kind; a kind not in the dictionary throws KeyNotFoundException.
        /// </summary>
        public List<FloatComplex> this[MTEnum.TraceDataBuffEnum key]
        {
            get { return DataBuffs[key]; }
        }

        /// <summary>
        /// Copies source entries start to stop into the same indexes of the target. stop is clamped
        /// to the target's last index. The source must still hold at least stop+1 entries, or
        /// GetRange throws; any exception is logged and rethrown. Example: with start 2, stop 10
        /// and a target of 6 entries, stop becomes 5 and entries 2 to 5 are copied.
        /// </summary>
        public void CopyFromTo(MTEnum.TraceDataBuffEnum from, MTEnum.TraceDataBuffEnum to, int start, int stop,
                                                                bool isSimulation)
        {
            // some special case need to taking cared
            if (m_NIVNAModel == MTEnum.NIVNAModel.SuperSpeed2Port
                || m_NIVNAModel == MTEnum.NIVNAModel.SuperSpeed4Port)
            {
                // Raw and Actual are one list in these models, so copying between them would
                // change nothing.
                if ((from == MTEnum.TraceDataBuffEnum.Raw)
                    && (to == MTEnum.TraceDataBuffEnum.Actual))
                {
                    // both share the same buff
                    return;
                }

                if ((from == MTEnum.TraceDataBuffEnum.Actual)
                    && (to == MTEnum.TraceDataBuffEnum.Raw))
                {
                    // both share the same buff
                    return;
                }
            }

            // open from file in SimulationMode, the from could be null.
            try
            {
                // In simulation an empty source ends the copy quietly instead of making GetRange
                // throw.
                if (isSimulation && (dataBuffs[from].Count <= 0))
                    return;

                // special case of this applications
                lock (dataBuffs[to])
                {
                    if (stop > ((dataBuffs[to]).Count - 1))
                    {
                        stop = (dataBuffs[to]).Count - 1;
                    }
                    // An empty target, or a negative stop from the caller, leaves nothing to
                    // write.
                    if (stop < 0)
                    {
                        return;
                    }
                    List<FloatComplex> acopySource = ((dataBuffs[from]).GetRange(start, stop - start + 1));
                    List<FloatComplex> acopyTarget;
                    bool isWork = dataBuffs.TryGetValue(to, out acopyTarget);
                    System.Diagnostics.Trace.Assert(isWork);

                    int j = start;
                    foreach (FloatComplex item in acopySource)
                    {
                        if (j > stop)
                        {
                            // do nothing, skip the copy
                        }
                        else
                        {
                            acopyTarget[j] = item;
                            j++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in CopyFromTo in TraceDataBuff.cs.", ex);
                throw ex;
            }

        }

        /// <summary>
        /// Copies the whole target length from the start of the source. The source needs at least
        /// as many entries as the target, or GetRange throws and the error is logged and rethrown.
        /// An empty target copies nothing.
        /// </summary>
        public void CopyFromTo(MTEnum.TraceDataBuffEnum from, MTEnum.TraceDataBuffEnum to)
        {
            // some special case need to taking cared
            if (m_NIVNAModel == MTEnum.NIVNAModel.SuperSpeed2Port
                || m_NIVNAModel == MTEnum.NIVNAModel.SuperSpeed4Port)
            {
                if ((from == MTEnum.TraceDataBuffEnum.Raw)
                    && (to == MTEnum.TraceDataBuffEnum.Actual))
                {
                    // both share the same buff
                    return;
                }

                if ((from == MTEnum.TraceDataBuffEnum.Actual)
                    && (to == MTEnum.TraceDataBuffEnum.Raw))
                {
                    // both share the same buff
                    return;
                }

            }



         
            try
            {
                // Only the target list is locked; the source is read without taking its lock.
                lock (dataBuffs[to])
                {
                    // guaranteed the dataBuffs[to] is having exactly point size with dataBuffs[from].
                    int stop = dataBuffs[to].Count - 1;
                    int start = 0;
                    List<FloatComplex> acopySource = ((dataBuffs[from]).GetRange(start, stop - start + 1));
                    

                    int j = start;
                    foreach (FloatComplex item in acopySource)
                    {
                        if (j > stop)
                        {
                            // do nothing, skip the copy
                        }
                        else
                        {
                            (dataBuffs[to])[j++] = item;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in CopyFromTo in TraceDataBuff.cs.", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Resizes one list while keeping its existing values. Growing appends zeros, unlike
        /// SetNumPoint, which writes ones; shrinking drops the tail. Example: going from 4 to 6
        /// appends two zeros, and going from 6 to 4 removes indexes 4 and 5. A negative newSize
        /// makes RemoveRange throw. No lock is taken, and in SuperSpeed models resizing Raw or
        /// Actual changes both.
        /// </summary>
        public void resizeDataBuff(MTEnum.TraceDataBuffEnum buffEnum, int newSize)
        {
            int c0 = dataBuffs[buffEnum].Count;
            if(c0 < newSize)
            {
                int addSize = newSize-c0;
                
                #region adding more zero additional buffs to existed list
                FloatComplex z = new FloatComplex(0.0f);
                for(int i=0;i<addSize;i++)
                {
                    dataBuffs[buffEnum].Add(z);
                }               
                #endregion
                
            }
            else
                if(c0>newSize)
                {
                    #region delete unused buff from the end
                    int delNum = c0-newSize;
                    dataBuffs[buffEnum].RemoveRange(newSize,delNum);                    
                    #endregion
                    
                }

        }
        #endregion
    }
}
