/*
 * Per-channel application access point. It bundles settable and read-only handles to sweep
 * settings, frequency lists, traces, calibration modules and tables, source, test set, averaging,
 * markers, limits, reference plane and embedding controls, together with the channel number they
 * belong to. Beyond these properties it declares two ForceCommit overloads, one of which takes a
 * channel, and three overloads that send a display message to the client.
 */
using System.Collections.Generic;
using ObneTec;
using ObneTec.Sweep;
using ObneTec.PostProcessing;
using VallaLio.Impl.PostProcessing.Calibration;
using CenterSpace.NMath.Core;
using Rendalor.Calibration;

namespace VallaLio.Impl
{
    internal interface IIApplicationAccessPoint
    {
        IFrequencySweep FrequencySweep { get; set; }
        ICwMode CwMode { get; set; }
        ILinearFrequencySweep LinearFrequencySweep { get; set; }
        ILinearPowerSweep LinearPowerSweep { get; set; }
        ILinearSegmentedSweep LinearSegmentedSweep { get; set; }
        ILogFrequencySweep LogFrequencySweep { get; set; }
        IPostProcessingParam PostProcessingParam { get; set; }
        /// <summary>
        /// FrequencyList and RcvrFrequencyList are separately settable lists of doubles, and
        /// FrequencyIndexes is a list of ints. The interface itself imposes no size relation
        /// between them.
        /// </summary>
        List<double> FrequencyList { get; set; }
        List<double> RcvrFrequencyList { get; set; }
        List<int> FrequencyIndexes { get; set; }
        ChannelData ChannelData { get; set; }
        ITraceCollection TraceCollection { get; set; }
        IICommonAppConfig ApplicationConfiguration { get; set; }
        IRcvrCalModule RcvrCalModule { get; set; }
        IPowerSweepPortPowerCollection PowerSweepPortPowerCollection { get; set; }
        ISparamDataCollection SparamData { get; set; }
        IRecipOrthoCollection RecipOrthoData { get; set; }
        IRFCalibrator TrCalibrator { get; set; }
        IImpedanceTransformation ImpedanceTransformation { get; set; }
        MTEnum.ChannelEnum ChanNum { get; set; }
        /// <summary>
        /// The four IRFCalCoefficientCollection tables are get-only here, so callers cannot replace
        /// the collections through this interface.
        /// </summary>
        IRFCalCoefficientCollection RFCalCoefficientsTable { get; }
        IRFCalCoefficientCollection FactoryRFCalCoefficientsTable { get; }
        /// <summary>
        /// Two-dimensional arrays of NMath natural cubic splines, one for magnitude and one for
        /// phase. Each can be replaced as a whole array.
        /// </summary>
        NaturalCubicSpline[,] FC_SMag { get; set; }
        NaturalCubicSpline[,] FC_SPhase { get; set; }
        IRFCalCoefficientCollection RFCalNonInterpolativeCoefficientsTable { get; }
        IRFCalCoefficientCollection RFCalInterpolativeCoefficientsTable { get; }
        IMultipleSourceControl MultipleSourceControl { get; set; }
        ITestSetControl TestSetControl { get; set; }
        IAveraging AveragingControl { get; set; }
        object ChannelSynObject { get; }
        IICommonRFCalParamAccess TRCommonRFCalAccess { get; }
        CalFactory CalFactory { get; }
        BaseCal BaseCalModule { get; }
        bool isBaseCalNull { get; }
        IChanMarker ChanMarkerControl { get; }
        IGainRanging GainRanging { get; set; }
        IChannelLimitController ChannelLimitController { get; set; }
        IExtAnalogOut ExtAnalogOut { get; set; }
        IReferencePlane ReferencePlane { get; set; }
        IEmbeddingDeembedding EmbeddingDeembedding { get; set; }
        INByN NByNApp { get; set; }
        ISystemControl SysControl { get; }

        void ForceCommit();
        void ForceCommit(MTEnum.ChannelEnum ch);
        /// <summary>
        /// This overload names the channel; the two below omit it, and the last adds a wait flag.
        /// </summary>
        void InformClientOfDisplayMessage(MTEnum.ChannelEnum chan, string msg, MTEnum.DisplayInfoType type);
        void InformClientOfDisplayMessage(string msg, MTEnum.DisplayInfoType type);
        void InformClientOfDisplayMessage(string msg, MTEnum.DisplayInfoType type, bool wait);
    }
}
