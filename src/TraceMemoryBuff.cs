using System;
using System.Collections.Generic;
using ObneTec;
using ObneTec.MTEnum;
using System.Collections;
using CenterSpace.NMath.Core;

namespace VallaLio.Impl
{
    internal class TraceMemoryBuff : IIMemoryDataBuff, ITraceMemoryBuffs
    {

        IDictionary<TraceMemoryBuffEnum, List<FloatComplex>> dataBuffs;

        /// <summary>
        /// Dictionary containing the memory data buffers.
        /// </summary>
        public IDictionary<TraceMemoryBuffEnum, List<FloatComplex>> DataBuffs
        {
            get
            {
                return dataBuffs;
            }
            set
            {
                dataBuffs = value;
            }
        }
            
        /// <summary>
        /// Capacity is reserved but the lists start empty, so indexing them fails until SetNumPoint
        /// fills them.
        /// </summary>
        public TraceMemoryBuff(int points)
        {
            dataBuffs = new Dictionary<TraceMemoryBuffEnum, List<FloatComplex>>();
            {
                for (TraceMemoryBuffEnum i = TraceMemoryBuffEnum.memoryBuffMin;
                    i <= TraceMemoryBuffEnum.memoryBuffMax; i++)
                {
                    List<FloatComplex> tempData = 
                        new List<FloatComplex>(points);
                    dataBuffs.Add(i, tempData);
                }
            }
        }

        /// <summary>
        /// For setting the number of point per sweep to zero when NA is in loopback mode.
        /// It can complete sweep with zero points.
        /// </summary>
        internal void SetNumPointToZero()
        {
            //start at memoryBuffMin instead of lowerBound for readability
            //the count will always be 2 based on the enum, but if we later
            //add more enum values, this would cause a bug
            for (TraceMemoryBuffEnum iterator = TraceMemoryBuffEnum.memoryBuffMin;
                iterator <= TraceMemoryBuffEnum.memoryBuffMax; iterator++)
            {
                // Keeps the dictionary entries and list objects, so references already held to the
                // lists stay valid.
                dataBuffs[iterator].Clear();
            }
        }

        /// <summary>
        /// Set number of points of the preallocated buffers.  This will MERGE allocated data, if
        /// needed.  New values are set to 1.
        /// NOTE:  This is a DESTRUCTIVE method and any points already allocated will be LOST if the
        /// resize causes the buffer to be reallocated.
        /// </summary>
        /// <param name="points">Number of points</param>
        public void SetNumPoint(int points)
        {
            //loop through all values.
            foreach (KeyValuePair<TraceMemoryBuffEnum, List<FloatComplex>> member in this.DataBuffs)
            {
                //if we are going to increase the value...
                if (points > member.Value.Count)
                {
                    // Locks each list separately; a reader that locks a different list gets no
                    // protection from this lock.
                    lock (member.Value)
                    {
                        //the number of point to add...
                        int buffToAdd = points - member.Value.Count;
                        // Growing resets every existing sample to 1 as well as the new ones, so
                        // old memory data is always lost.
                        FloatComplex tempComplex = new FloatComplex(1.0F);
                        //cycle through key value.
                        for (int i = 0; i < member.Value.Count; i++)
                        {
                            //simply set it to 1.0
                            member.Value[i] = tempComplex;
                        }
                        for (int i = 0; i < buffToAdd; i++)
                        {
                            member.Value.Add(tempComplex);
                        }
                    }
                }

                //if we are going to decrease them...
                if (points < member.Value.Count)
                {
                    lock (member.Value)
                    {
                        //cycle through the buffer = how many we need to remove
                        int buffRemovePoints = member.Value.Count - points;
                        int index = points;
                        // Shrinking keeps the first points entries, then overwrites them with 1 as
                        // well. Only an unchanged size keeps the data.
                        member.Value.RemoveRange(index, buffRemovePoints);
                        for (int i = 0; i < member.Value.Count; i++)
                        {
                            member.Value[i] = IntMTConstants.OneComplex;
                        }
                        //check if we need to trim the extra memory
                        if (HelperFunctions.CallTrimExcess(member.Value))
                        {
                            // Capacity is set directly as well, so the list is trimmed even where
                            // TrimExcess is unavailable.
                            member.Value.TrimExcess();
                            //CF might not include the TrimExcess method, it will include the
                            //capacity method however
                            member.Value.Capacity = member.Value.Count;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Function to return how many enum values there are for the memory buffers.
        /// </summary>
        public int Count
        {
            get
            {
                return this.DataBuffs.Count;
            }
        }

        /// <summary>
        /// Property to access each memory trace values
        /// </summary>
        public List<FloatComplex> this[TraceMemoryBuffEnum key]
        {
            get
            {
                return DataBuffs[key];
            }
            internal set
            {
                DataBuffs[key] = value;
            }
        }

        #region ITraceMemoryBuffs Members

        public void CopyFromTo(TraceMemoryBuffEnum from, TraceMemoryBuffEnum to, int start, int stop)
        {
            // Only the destination list is locked; the source can change during the copy.
            lock (dataBuffs[to])
            {
                //fix any start and/or stop issues
                //something is wrong if memory buff is 0 but isa
                //trace is 801, this will fix the problem where isa trace
                // is 801 and memory is 101 (old 3.2x memory), we don't want to
                //reallocate memory on the fly because we are at the memory trace level. We'd cause
                // potential sizing issues for the scanner package
                if (stop > dataBuffs[to].Count - 1)
                    stop = dataBuffs[to].Count - 1;
                // Only stop is clamped to the destination. A negative start, or a source shorter
                // than stop, throws ArgumentOutOfRangeException.
                for (int iterator = start; iterator <= stop; iterator++)
                dataBuffs[to][iterator] = dataBuffs[from][iterator];
            }
        }

        public void CopyFromTo(TraceMemoryBuffEnum from, TraceMemoryBuffEnum to)
        {
            lock (dataBuffs[to])
            {
                int start = 0;

                // Copies the destination's length. A source that is shorter throws, and the extra
                // points of a longer source are ignored.
                for (int iterator = start; iterator <= dataBuffs[to].Count - 1; iterator++)
                    dataBuffs[to][iterator] = dataBuffs[from][iterator];
            }
        }
        #endregion
    }
}
