/*
 * Contract for an application running on a channel. It declares Run, three commit variants, and
 * access to averaging, traces, source and test-set controls, sweep type and time, the read-only
 * start and stop range, data points and markers. InformListenerXAxisChangeEvent is its only
 * notification call.
 */
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.Sweep;
using ObneTec;
using ObneTec.Sweep;
using ObneTec.PostProcessing;
using AC_ManagedDspTypes;

namespace VallaLio.Impl
{
    internal interface IIApplicationBase
    {
        IAveraging Averaging { get; set; }

        void Run();
        void Commit();
        void CommitImmediately();
        void CommitWithoutChecking();
        
        ITraceCollection TraceCollection { get; set; }
        IMultipleSourceControl MultipleSource { get; set; }
        ITestSetControl TestSet { get; set; }
        IReferencePlane ReferencePlane { get; set; }

        int NumberOfDisplayTrace { get; set; }
        IRcvrCalModule RcvrCalModule { get; }
        MTEnum.SweepTypeEnum SweepType { get; set; }
        ISweepTime SweepTime { get; set; }
        /// <summary>
        /// StartRange and StopRange are get-only here, so they can change only through the
        /// implementing class.
        /// </summary>
        double StartRange { get; }
        double StopRange { get; }
        IIActionClass AppActionClass { get; }
        ILinearFrequencySweep LinearFrequencySweep { get; set; }
        IChannelAccessPoint AppAccessPoint { get; }
        IGainRanging GainRanging { get; }
        void InformListenerXAxisChangeEvent();
        IChanMarker Markers { get; }
        bool PhaseInversionApplied { get; }
        int DataPoints { get; set; }
        INByN NByNApp { get; set; }
    }
}
