/*
 * Extends IChannel with a settable display flag, the current application, and a read-only
 * horizontal sweep type.
 */
using ObneTec;

namespace VallaLio.Impl
{
    internal interface IIChannel : IChannel
    {
        bool IsDisplay { get; set;}
        IIApplicationBase CurrentApplicationInt { get; set; }
        MTEnum.SegSweepType HorizontalSweepType { get; }
    }
}
