using System;
using System.Collections;
using System.Collections.Generic;
using ObneTec;

namespace VallaLio.Impl
{
    /// <summary>
    /// Ordered list of the limit segments of one graph, with the result of the last test.
    /// </summary>
    [Serializable]
    internal class LimitCollection : ILimitCollection
    {
        private readonly List<ILimitSegment> segments = new List<ILimitSegment>();
        private bool isTestPass = true;

        /// <summary>Number of segments.</summary>
        public int Count
        {
            get { return segments.Count; }
        }

        /// <summary>Segment at the given position.</summary>
        public ILimitSegment this[int index]
        {
            get { return segments[index]; }
        }

        /// <summary>False when a segment failed the last limit test.</summary>
        public bool IsTestPass
        {
            get { return isTestPass; }
            set { isTestPass = value; }
        }

        /// <summary>Appends a segment.</summary>
        public void Add(ILimitSegment segment)
        {
            segments.Add(segment);
        }

        /// <summary>Inserts a segment at the given position.</summary>
        public void Insert(int index, ILimitSegment segment)
        {
            segments.Insert(index, segment);
        }

        /// <summary>Removes the segment at the given position.</summary>
        public void RemoveAt(int index)
        {
            segments.RemoveAt(index);
        }

        /// <summary>Removes all segments and resets the result to pass.</summary>
        public void Clear()
        {
            segments.Clear();
            isTestPass = true;
        }

        /// <summary>Enumerates the segments in order.</summary>
        public IEnumerator<ILimitSegment> GetEnumerator()
        {
            return segments.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
