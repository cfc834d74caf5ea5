/*
 * Declares what a trace exposes to post-processing and markers. It has data and memory buffers,
 * and NMath complex lists for in/out, after-MFGC, memory and gate data. It also has final, memory
 * and gate results, impedance settings, scaling, response, graph type, markers and limit control,
 * and the time-domain, smoothing, group-delay, gain-compression and MFGC processing objects. It
 * links back to the action object and system control, and sets trace or memory data from separate
 * float lists.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using VallaLio.Impl.PostProcessing;

namespace VallaLio.Impl
{
    internal interface IIParentTrace
    {
        MTEnum.TraceEnum TraceNum { get; }

        bool IsActive { get; set; }

        bool IsDisplay { get; }

        bool RegenerateMemoryTrace { get; set; }

        TraceDataBuff TraceBuffers { get; }

        TraceMemoryBuff MemoryBuffers { get; }

        List<CenterSpace.NMath.Core.FloatComplex> InOutData { get; }

        List<CenterSpace.NMath.Core.FloatComplex> InOutDataAfterMFGC { get; }

        List<CenterSpace.NMath.Core.FloatComplex> MemoryRawBuf { get; }

        List<CenterSpace.NMath.Core.FloatComplex> MemoryInOutBuf { get; }

        List<CenterSpace.NMath.Core.FloatComplex> GateRawBuf { get; }

        /// <summary>
        /// Impedance is given both as two floats and as one complex value, and all three are
        /// settable, so the interface alone does not keep them in step.
        /// </summary>
        float TraceImpedance { get; set; }
        float TraceImpedanceReactiveTerm { get; set; }
        CenterSpace.NMath.Core.FloatComplex TraceImpedanceComplex { get; set; }

        ActionClass.IIActionClass ActionClass { get; }

        /// <summary>
        /// Each kind of result comes both as a list here and as a single FinalData, MemoryData or
        /// GateData value below.
        /// </summary>
        List<ObneTec.IFinalData> FinalDataBuffers { get; }
        List<ObneTec.IFinalData> MemoryDataBuffers { get; }
        List<ObneTec.IFinalData> GateDataBuffers { get; }

        ObneTec.IScaling Scaling { get; }

        ObneTec.IResponse Response { get; }

        ObneTec.IFinalData FinalData { get; }
        ObneTec.IFinalData MemoryData { get; }
        ObneTec.IFinalData GateData { get; }

        MTEnum.GraphTypeEnum GraphType { get; set; }

        ObneTec.IMarkerCollection MarkerCollection { get; }

        VallaLio.Impl.PostProcessing.GraphTypeConversion GraphTypeConversion { get; }

        MTEnum.ViewTraceEnum ViewTraceMode { get; }

        ObneTec.PostProcessing.ITimeDomain TimeDomain { get; }

        ObneTec.PostProcessing.ISmoothing Smoothing { get; }

        ObneTec.PostProcessing.IGroupDelay GroupDelay { get; }

        ObneTec.PostProcessing.IGainCompression GainCompression { get; }

        ObneTec.PostProcessing.IMFGC MFGC { get; }

        MTEnum.GroupDelayOrderTypeEnum GroupDelayOrder { get; }

        bool TimeDomainIsApply { get; }

        bool IsInTimeAxis { get; }

        bool HasGateShown { get; }

        MTEnum.DataUsage TraceDataUsage { get; }

        ObneTec.ILimitController LimitController { get; }

        bool CalculateTDGate { get; set; }

        /// <summary>
        /// NumPoints and DisplayNumPoints are separate counts, so code that sizes buffers must pick
        /// the one that matches its data.
        /// </summary>
        int NumPoints { get; }

        int DisplayNumPoints { get; }

        bool TraceMathSaveWithMemoryTrace { get; set; }

        StartTracePostProcessingBlock TracePostProcessingStartBlock { get; }

        /// <summary>
        /// Takes the same group-delay order enum that GroupDelayOrder exposes above.
        /// </summary>
        void SetTraceProcessingList(MTEnum.GroupDelayOrderTypeEnum groupDelayOrder);

        void PerformNeededActionForPhaseOffsetChange();

        /// <summary>
        /// This method will set Memory BUffer
        /// </summary>
        void SetMemoryFinalData(List<float> upper, List<float> lower, int numPoints, MTEnum.DataUsage usage);

        /// <summary>
        /// This method will set the Real and Imaginary buffer of the Trace
        /// </summary>
        void SetTraceData(List<float> realBuff, List<float> imagBuff, int numPonts);

        bool MemoryFormattedRecalled { get; }

        void FireUpdateMixedModePortEvent();

        ObneTec.ISystemControl SysCtrl { get; }

        bool SpecialGrpDelayAndHold { get; set; }
    }
}
