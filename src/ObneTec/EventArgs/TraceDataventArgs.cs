using System;
using System.Collections.Generic;

namespace ObneTec
{
    /// <summary>
    /// Event data for new final trace data: the values and the range of points that changed.
    /// </summary>
    public class TraceDataventArgs : EventArgs
    {
        private readonly List<float> traceData;
        private readonly int start;
        private readonly int stop;

        /// <summary>
        /// Creates the event data for the points from start to stop.
        /// </summary>
        public TraceDataventArgs(List<float> traceData, int start, int stop)
        {
            this.traceData = traceData;
            this.start = start;
            this.stop = stop;
        }

        /// <summary>
        /// The trace values.
        /// </summary>
        public List<float> TraceData
        {
            get { return traceData; }
        }

        /// <summary>
        /// First point that changed.
        /// </summary>
        public int StartIndex
        {
            get { return start; }
        }

        /// <summary>
        /// Last point that changed.
        /// </summary>
        public int StopIndex
        {
            get { return stop; }
        }
    }
}
