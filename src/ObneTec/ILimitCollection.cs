using System.Collections.Generic;

namespace ObneTec
{
    /// <summary>
    /// The limit segments of one graph of a trace and their test result.
    /// </summary>
    public interface ILimitCollection : IEnumerable<ILimitSegment>
    {
        /// <summary>Number of segments.</summary>
        int Count { get; }

        /// <summary>Segment at the given position.</summary>
        ILimitSegment this[int index] { get; }

        /// <summary>False when a segment failed the last limit test.</summary>
        bool IsTestPass { get; set; }
    }
}
