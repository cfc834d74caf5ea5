/*
 * Common application settings: traces, application name, and IF bandwidth as both an enum and a
 * number with its validator. It also holds averaging, the active sweep type and sweep time, the
 * data and display point counts, and three read-only sweep-mode flags.
 */
using VallaLio.Impl.Sweep;
using VallaLio.Impl.Validation;
using ObneTec;
using AC_ManagedDspTypes;

namespace VallaLio.Impl
{
    internal interface IICommonAppConfig
    {
        ITraceCollection TraceCollection { get; set; }
        MTEnum.ApplicationEnum AppName {get; set;}
        MTEnum.IFBWEnum IFBW { get; set; }
        double IFBWVal { get; set; }
        IFBWNumValidator IFBWValValidator { get; set; }
        IAveraging Averaging { get; set; }
        MTEnum.SweepTypeEnum ActiveSweepType { get; set; }
        ISweepTime SweepTime { get; set; }
        bool IsPowerSweepMode { get; }
        bool IsSegmentedSweepMode { get; }
        bool IsPowerSweepSweptFreq { get;}
        int DataPoints { get; set; }
        int DisplayDataPoints { get; set; }
    }
}
