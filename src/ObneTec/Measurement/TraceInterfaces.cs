using System;
using System.Collections.Generic;
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.Sweep;

namespace ObneTec
{
    /// <summary>The trace interface.</summary>
    public interface ITrace
    {
        /// <summary>Gets or sets the calculate td gate.</summary>
        bool CalculateTDGate { get; set; }

        /// <summary>Gets or sets the display annotation.</summary>
        bool DisplayAnnotation { get; set; }

        /// <summary>Gets the external analog1.</summary>
        IResponse ExternalAnalog1 { get; }

        /// <summary>Gets the final data.</summary>
        IFinalData FinalData { get; }

        /// <summary>Gets the gain compression.</summary>
        ObneTec.PostProcessing.IGainCompression GainCompression { get; }

        /// <summary>Gets the gate raw buf.</summary>
        List<FloatComplex> GateRawBuf { get; }

        /// <summary>Gets or sets the graph type.</summary>
        GraphTypeEnum GraphType { get; set; }

        /// <summary>Gets the group delay.</summary>
        ObneTec.PostProcessing.IGroupDelay GroupDelay { get; }

        /// <summary>Gets or sets the group delay order.</summary>
        GroupDelayOrderTypeEnum GroupDelayOrder { get; set; }

        /// <summary>Gets the has gate shown.</summary>
        bool HasGateShown { get; }

        /// <summary>Gets the in out data.</summary>
        List<FloatComplex> InOutData { get; }

        /// <summary>Gets the in out data after mfgc.</summary>
        List<FloatComplex> InOutDataAfterMFGC { get; }

        /// <summary>Gets the intra trace.</summary>
        ObneTec.PostProcessing.IIntraTraceOp IntraTrace { get; }

        /// <summary>Gets or sets the is active.</summary>
        bool IsActive { get; set; }

        /// <summary>Gets the is display.</summary>
        bool IsDisplay { get; }

        /// <summary>Gets the is in time axis.</summary>
        bool IsInTimeAxis { get; }

        /// <summary>Gets or sets the limit controller.</summary>
        ILimitController LimitController { get; set; }

        /// <summary>Gets the mfgc.</summary>
        ObneTec.PostProcessing.IMFGC MFGC { get; }

        /// <summary>Gets the marker collection.</summary>
        IMarkerCollection MarkerCollection { get; }

        /// <summary>Gets or sets the memory formatted recalled.</summary>
        bool MemoryFormattedRecalled { get; set; }

        /// <summary>Gets the memory in out buf.</summary>
        List<FloatComplex> MemoryInOutBuf { get; }

        /// <summary>Gets the memory raw buf.</summary>
        List<FloatComplex> MemoryRawBuf { get; }

        /// <summary>Gets the memory trace available.</summary>
        bool MemoryTraceAvailable { get; }

        /// <summary>Gets the mixed mode.</summary>
        IMixedModeResponse MixedMode { get; }

        /// <summary>Gets or sets the num points.</summary>
        int NumPoints { get; set; }

        /// <summary>Perform needed action for phase offset change.</summary>
        void PerformNeededActionForPhaseOffsetChange();

        /// <summary>Gets or sets the regenerate memory trace.</summary>
        bool RegenerateMemoryTrace { get; set; }

        /// <summary>Gets the response.</summary>
        IResponse Response { get; }

        /// <summary>Gets the response collection.</summary>
        ITraceResponseCollection ResponseCollection { get; }

        /// <summary>Gets the scaling.</summary>
        IScaling Scaling { get; }

        /// <summary>Set response.</summary>
        void SetResponse(ResponseEnum responseType);

        /// <summary>Gets the smoothing.</summary>
        ObneTec.PostProcessing.ISmoothing Smoothing { get; }

        /// <summary>Gets or sets the special grp delay and hold.</summary>
        bool SpecialGrpDelayAndHold { get; set; }

        /// <summary>Gets the sys ctrl.</summary>
        ISystemControl SysCtrl { get; }

        /// <summary>Gets the time domain.</summary>
        ObneTec.PostProcessing.ITimeDomain TimeDomain { get; }

        /// <summary>Gets the time domain is apply.</summary>
        bool TimeDomainIsApply { get; }

        /// <summary>Gets the time domain options available.</summary>
        bool TimeDomainOptionsAvailable { get; }

        /// <summary>Gets or sets the trace impedance.</summary>
        float TraceImpedance { get; set; }

        /// <summary>Gets or sets the trace impedance complex.</summary>
        FloatComplex TraceImpedanceComplex { get; set; }

        /// <summary>Gets or sets the trace impedance reactive term.</summary>
        float TraceImpedanceReactiveTerm { get; set; }

        /// <summary>Gets the trace math.</summary>
        ObneTec.PostProcessing.ITraceMathOperations TraceMath { get; }

        /// <summary>Gets or sets the trace name.</summary>
        string TraceName { get; set; }

        /// <summary>Gets the trace num.</summary>
        TraceEnum TraceNum { get; }

        /// <summary>Gets the user define.</summary>
        IResponse UserDefine { get; }

        /// <summary>Gets or sets the view trace mode.</summary>
        ViewTraceEnum ViewTraceMode { get; set; }
    }

    /// <summary>The trace collection interface.</summary>
    public interface ITraceCollection
    {
        /// <summary>Gets the item.</summary>
        ITrace this[object key] { get; }

        /// <summary>Gets the active trace.</summary>
        ITrace ActiveTrace { get; }

        /// <summary>Gets or sets the active trace num.</summary>
        TraceEnum ActiveTraceNum { get; set; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ITrace> GetEnumerator();

        /// <summary>Gets or sets the number of display trace.</summary>
        int NumberOfDisplayTrace { get; set; }

        /// <summary>Gets the pending action traces.</summary>
        Queue<ITrace> PendingActionTraces { get; }
    }

    /// <summary>The trace memory buffs interface.</summary>
    public interface ITraceMemoryBuffs
    {
    }

    /// <summary>The trace data buffs interface.</summary>
    public interface ITraceDataBuffs
    {
    }

    /// <summary>The scaling interface.</summary>
    public interface IScaling
    {
        /// <summary>Gets or sets the lower reference line.</summary>
        int LowerReferenceLine { get; set; }

        /// <summary>Gets or sets the lower reference value.</summary>
        float LowerReferenceValue { get; set; }

        /// <summary>Gets or sets the lower resolution.</summary>
        float LowerResolution { get; set; }

        /// <summary>Gets or sets the phase offset.</summary>
        float PhaseOffset { get; set; }

        /// <summary>Gets or sets the phase un wrapping mode.</summary>
        bool PhaseUnWrappingMode { get; set; }

        /// <summary>Gets or sets the reference line.</summary>
        int ReferenceLine { get; set; }

        /// <summary>Gets or sets the reference value.</summary>
        float ReferenceValue { get; set; }

        /// <summary>Gets or sets the resolution.</summary>
        float Resolution { get; set; }
    }

    /// <summary>The scale factor interface.</summary>
    public interface IScaleFactor
    {
        /// <summary>Gets or sets the lower reference line.</summary>
        int LowerReferenceLine { get; set; }

        /// <summary>Gets or sets the lower reference value.</summary>
        float LowerReferenceValue { get; set; }

        /// <summary>Gets or sets the lower resolution.</summary>
        float LowerResolution { get; set; }

        /// <summary>Gets or sets the reference line.</summary>
        int ReferenceLine { get; set; }

        /// <summary>Gets or sets the reference value.</summary>
        float ReferenceValue { get; set; }

        /// <summary>Gets or sets the resolution.</summary>
        float Resolution { get; set; }
    }

    /// <summary>The trace response collection interface.</summary>
    public interface ITraceResponseCollection
    {
        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Gets the item.</summary>
        IResponse this[ResponseEnum key] { get; }
    }

    /// <summary>The final data interface.</summary>
    public interface IFinalData
    {
        /// <summary>Raised on data ready.</summary>
        event EventHandler<TraceDataventArgs> DataReady;

        /// <summary>Gets the conjugate square.</summary>
        List<float> ConjugateSquare { get; }

        /// <summary>Gets the count.</summary>
        Int32 Count { get; }

        /// <summary>Gets the imag value.</summary>
        List<float> ImagValue { get; }

        /// <summary>Gets or sets the num points.</summary>
        int NumPoints { get; set; }

        /// <summary>Gets the real values.</summary>
        System.Collections.Generic.List<float> RealValues { get; }

        /// <summary>Gets or sets the start index.</summary>
        int StartIndex { get; set; }

        /// <summary>Gets or sets the stop index.</summary>
        int StopIndex { get; set; }

        /// <summary>Gets the item.</summary>
        List<float> this[FinalDataEnum key] { get; }
    }
}
