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

        /// <summary>Raised on graph type event.</summary>
        event EventHandler<ThreeParamEventArgs<MTEnum.GraphTypeEnum>> GraphTypeEvent;

        /// <summary>Raised on response event.</summary>
        event EventHandler<ThreeParamEventArgs<MTEnum.ResponseEnum>> ResponseEvent;

        /// <summary>Raised on trace color change event.</summary>
        event EventHandler<ThreeParamEventArgs<System.Drawing.Color>> TraceColorChangeEvent;

        /// <summary>Raised on view trace mode change event.</summary>
        event EventHandler<ThreeParamEventArgs<MTEnum.ViewTraceEnum>> ViewTraceModeChangeEvent;

        /// <summary>Raised on memory trace available change event.</summary>
        event EventHandler<ThreeParamEventArgs<bool>> MemoryTraceAvailableChangeEvent;

        /// <summary>Raised on trace impedance change event.</summary>
        event EventHandler<ThreeParamEventArgs<float>> TraceImpedanceChangeEvent;

        /// <summary>Raised on trace math available change event.</summary>
        event EventHandler<ThreeParamEventArgs<bool>> TraceMathAvailableChangeEvent;

        /// <summary>Raised on update mixed mode port event.</summary>
        event EventHandler UpdateMixedModePortEvent;

        /// <summary>Raised on trace impedance reactive change event.</summary>
        event EventHandler<ThreeParamEventArgs<float>> TraceImpedanceReactiveChangeEvent;

        /// <summary>Gets or sets the data before ref plane.</summary>
        List<FloatComplex> DataBeforeRefPlane { get; set; }

        /// <summary>Gets the trace post processing data buffers.</summary>
        ITraceDataBuffs TracePostProcessingDataBuffers { get; }

        /// <summary>Gets the saved memory in out buf.</summary>
        List<FloatComplex> SavedMemoryInOutBuf { get; }

        /// <summary>Gets the saved memory raw buf.</summary>
        List<FloatComplex> SavedMemoryRawBuf { get; }

        /// <summary>Gets the current buff id.</summary>
        MTEnum.TraceBuffEnum CurrentBuffId { get; }

        /// <summary>Gets the final data buffers.</summary>
        List<IFinalData> FinalDataBuffers { get; }

        /// <summary>Gets the memory data buffers.</summary>
        List<IFinalData> MemoryDataBuffers { get; }

        /// <summary>Gets the gate data buffers.</summary>
        List<IFinalData> GateDataBuffers { get; }

        /// <summary>Gets the s11.</summary>
        IResponse S11 { get; }

        /// <summary>Gets the s22.</summary>
        IResponse S22 { get; }

        /// <summary>Gets the s12.</summary>
        IResponse S12 { get; }

        /// <summary>Gets the s21.</summary>
        IResponse S21 { get; }

        /// <summary>Gets the s13.</summary>
        IResponse S13 { get; }

        /// <summary>Gets the s23.</summary>
        IResponse S23 { get; }

        /// <summary>Gets the s31.</summary>
        IResponse S31 { get; }

        /// <summary>Gets the s32.</summary>
        IResponse S32 { get; }

        /// <summary>Gets the s33.</summary>
        IResponse S33 { get; }

        /// <summary>Gets the s14.</summary>
        IResponse S14 { get; }

        /// <summary>Gets the s24.</summary>
        IResponse S24 { get; }

        /// <summary>Gets the s34.</summary>
        IResponse S34 { get; }

        /// <summary>Gets the s41.</summary>
        IResponse S41 { get; }

        /// <summary>Gets the s42.</summary>
        IResponse S42 { get; }

        /// <summary>Gets the s43.</summary>
        IResponse S43 { get; }

        /// <summary>Gets the s44.</summary>
        IResponse S44 { get; }

        /// <summary>Gets the external analog2.</summary>
        IResponse ExternalAnalog2 { get; }

        /// <summary>Gets the mixed mode response.</summary>
        IResponse MixedModeResponse { get; }

        /// <summary>Gets or sets the color.</summary>
        System.Drawing.Color Color { get; set; }

        /// <summary>Gets or sets the response type.</summary>
        MTEnum.ResponseEnum ResponseType { get; set; }

        /// <summary>Gets or sets the response changed.</summary>
        bool ResponseChanged { get; set; }

        /// <summary>Processing pending s parameter changes.</summary>
        bool ProcessingPendingSParameterChanges();

        /// <summary>Set response internal.</summary>
        void SetResponseInternal();

        /// <summary>Gets the trace data usage.</summary>
        MTEnum.DataUsage TraceDataUsage { get; }

        /// <summary>Gets the display num points.</summary>
        int DisplayNumPoints { get; }

        /// <summary>Gets the memory data.</summary>
        IFinalData MemoryData { get; }

        /// <summary>Gets the gate data.</summary>
        IFinalData GateData { get; }

        /// <summary>Set trace data before mem math.</summary>
        void SetTraceDataBeforeMemMath(float[] dataIn);

        /// <summary>Set trace final data.</summary>
        void SetTraceFinalData(float[] dataIn);

        /// <summary>Gets the data before post processing.</summary>
        List<FloatComplex> DataBeforePostProcessing { get; }

        /// <summary>Save trace formatted data.</summary>
        void SaveTraceFormattedData(string fileName, bool tabflag, bool useMemoryData);

        /// <summary>Save trace un formatted data.</summary>
        void SaveTraceUnFormattedData(string fileName, bool tabflag, bool useMemoryTrace);

        /// <summary>Recall formatted data.</summary>
        void RecallFormattedData(string fileName, bool recallIntoMemory);

        /// <summary>Recall unformatted data.</summary>
        void RecallUnformattedData(string fileName, bool isIntoMemory);

        /// <summary>Store trace to memory.</summary>
        void StoreTraceToMemory();

        /// <summary>Stores the math-applied data to memory (DataMathMemory view, memory present).</summary>
        void StoreDataMemMathToMemory();

        /// <summary>Save trace formatted data.</summary>
        void SaveTraceFormattedData(string fileName, MTEnum.TXTformat txtformat, bool useMemoryData);

        /// <summary>Save trace un formatted data.</summary>
        void SaveTraceUnFormattedData(string fileName, MTEnum.TXTformat txtformat, bool useMemoryTrace);

        /// <summary>Gets the trace conversion.</summary>
        ObneTec.PostProcessing.ITraceConversion TraceConversion { get; }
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
        /// <summary>Copy from to.</summary>
        void CopyFromTo(TraceMemoryBuffEnum from, TraceMemoryBuffEnum to, int start, int stop);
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

        /// <summary>Autoscale.</summary>
        void Autoscale();

        /// <summary>Gets or sets the scale factors.</summary>
        IDictionary<GraphTypeEnum, IScaleFactor> ScaleFactors { get; set; }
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

        /// <summary>Set upper scale factors.</summary>
        void SetUpperScaleFactors(int refLine, float resol, float refVal);

        /// <summary>Set lower scale factors.</summary>
        void SetLowerScaleFactors(int refLine, float resol, float refVal);

        /// <summary>Set ref line without validating.</summary>
        void SetRefLineWithoutValidating(int refLine);

        /// <summary>Set lower ref line without validating.</summary>
        void SetLowerRefLineWithoutValidating(int refLine);

        /// <summary>Set resolution without validating.</summary>
        void SetResolutionWithoutValidating(float val);

        /// <summary>Set lower resolution without validating.</summary>
        void SetLowerResolutionWithoutValidating(float val);

        /// <summary>Set ref level without validating.</summary>
        void SetRefLevelWithoutValidating(float val);

        /// <summary>Set lower ref level without validating.</summary>
        void SetLowerRefLevelWithoutValidating(float val);
    }

    /// <summary>The trace response collection interface.</summary>
    public interface ITraceResponseCollection
    {
        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Gets the item.</summary>
        IResponse this[ResponseEnum key] { get; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<IResponse> GetEnumerator();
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
