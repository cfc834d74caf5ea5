using System;
using System.Collections.Generic;
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.Sweep;

namespace ObneTec
{
    /// <summary>The response interface.</summary>
    public interface IResponse
    {
        /// <summary>Gets or sets the data buffer.</summary>
        List<FloatComplex> DataBuffer { get; set; }

        /// <summary>Gets or sets the data interface.</summary>
        IRatioData DataInterface { get; set; }

        /// <summary>Gets or sets the denominator.</summary>
        ParamDefEnum Denominator { get; set; }

        /// <summary>Gets or sets the driving port.</summary>
        PortNumberEnum DrivingPort { get; set; }

        /// <summary>Gets or sets the label.</summary>
        string Label { get; set; }

        /// <summary>Gets or sets the numerator.</summary>
        ParamDefEnum Numerator { get; set; }

        /// <summary>Gets the param name.</summary>
        ResponseEnum ParamName { get; }

        /// <summary>Gets the averaging.</summary>
        IAveraging Averaging { get; }
    }

    /// <summary>The response setting interface.</summary>
    public interface IResponseSetting
    {
        /// <summary>Gets or sets the denominator.</summary>
        ParamDefEnum Denominator { get; set; }

        /// <summary>Gets or sets the driving port.</summary>
        PortNumberEnum DrivingPort { get; set; }

        /// <summary>Gets or sets the numerator.</summary>
        ParamDefEnum Numerator { get; set; }

        /// <summary>Gets the param name.</summary>
        ResponseEnum ParamName { get; }
    }

    /// <summary>The ratio data interface.</summary>
    public interface IRatioData
    {
        /// <summary>Gets or sets the data buffer.</summary>
        List<FloatComplex> DataBuffer { get; set; }

        /// <summary>Gets or sets the gain setting.</summary>
        List<ushort> GainSetting { get; set; }

        /// <summary>Gets or sets the num points.</summary>
        int NumPoints { get; set; }

        /// <summary>Gets or sets the start index.</summary>
        int StartIndex { get; set; }

        /// <summary>Gets or sets the stop index.</summary>
        int StopIndex { get; set; }
    }

    /// <summary>The sparam data collection interface.</summary>
    public interface ISparamDataCollection
    {
        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Gets or sets the num points.</summary>
        int NumPoints { get; set; }

        /// <summary>Gets or sets the item.</summary>
        IRatioData this[SparamTableEnum key] { get; set; }
    }

    /// <summary>The recip ortho collection interface.</summary>
    public interface IRecipOrthoCollection
    {
    }

    /// <summary>The mixed mode port setup interface.</summary>
    public interface IMixedModePortSetup
    {
        /// <summary>Gets or sets the pair1.</summary>
        MixedModePortPairEnum Pair1 { get; set; }

        /// <summary>Gets the port label.</summary>
        string PortLabel { get; }

        /// <summary>Gets the response type.</summary>
        MixedModeEnum ResponseType { get; }

        /// <summary>Gets the type.</summary>
        MixedModeType Type { get; }
    }

    /// <summary>The mixed mode one diff port setup interface.</summary>
    public interface IMixedModeOneDiffPortSetup : IMixedModePortSetup
    {
    }

    /// <summary>The mixed mode two diff pair port setup interface.</summary>
    public interface IMixedModeTwoDiffPairPortSetup : IMixedModePortSetup
    {
        /// <summary>Gets or sets the pair2.</summary>
        MixedModePortPairEnum Pair2 { get; set; }
    }

    /// <summary>The mixed mode one diff two singletons port setup interface.</summary>
    public interface IMixedModeOneDiffTwoSingletonsPortSetup : IMixedModePortSetup
    {
        /// <summary>Gets or sets the single ended port1.</summary>
        MixedModeSingleEndedPortEnum SingleEndedPort1 { get; set; }

        /// <summary>Gets or sets the single ended port2.</summary>
        MixedModeSingleEndedPortEnum SingleEndedPort2 { get; set; }
    }

    /// <summary>The mixed mode one diff one singletons port setup interface.</summary>
    public interface IMixedModeOneDiffOneSingletonsPortSetup : IMixedModePortSetup
    {
        /// <summary>Gets or sets the single ended port1.</summary>
        MixedModeSingleEndedPortEnum SingleEndedPort1 { get; set; }
    }

    /// <summary>The mixed mode port settings interface.</summary>
    public interface IMixedModePortSettings
    {
        /// <summary>Gets the one diff one singleton setup.</summary>
        IMixedModeOneDiffOneSingletonsPortSetup OneDiffOneSingletonSetup { get; }

        /// <summary>Gets the one diff two singletons setup.</summary>
        IMixedModeOneDiffTwoSingletonsPortSetup OneDiffTwoSingletonsSetup { get; }

        /// <summary>Gets the one differential setup.</summary>
        IMixedModeOneDiffPortSetup OneDifferentialSetup { get; }

        /// <summary>Gets the two differential setup.</summary>
        IMixedModeTwoDiffPairPortSetup TwoDifferentialSetup { get; }
    }

    /// <summary>The mixed mode response interface.</summary>
    public interface IMixedModeResponse
    {
        /// <summary>Gets the pair1.</summary>
        MixedModePortPairEnum Pair1 { get; }

        /// <summary>Gets the pair2.</summary>
        MixedModePortPairEnum Pair2 { get; }

        /// <summary>Gets or sets the response type.</summary>
        MixedModeEnum ResponseType { get; set; }

        /// <summary>Gets the single ended port1.</summary>
        MixedModeSingleEndedPortEnum SingleEndedPort1 { get; }

        /// <summary>Gets the single ended port2.</summary>
        MixedModeSingleEndedPortEnum SingleEndedPort2 { get; }

        /// <summary>Gets the type.</summary>
        MixedModeType Type { get; }
    }

    /// <summary>The view shared by the mixed-mode port setups.</summary>
    public interface IMXPSetup
    {
        /// <summary>Gets or sets the pair1.</summary>
        MixedModePortPairEnum Pair1 { get; set; }
    }

    /// <summary>The m2 p setup interface.</summary>
    public interface IM2PSetup : IMXPSetup
    {
    }

    /// <summary>The m3 p setup interface.</summary>
    public interface IM3PSetup : IMXPSetup
    {
        /// <summary>Gets or sets the single ended port1.</summary>
        MixedModeSingleEndedPortEnum SingleEndedPort1 { get; set; }
    }

    /// <summary>The m4 p one diff setup interface.</summary>
    public interface IM4POneDiffSetup : IMXPSetup
    {
        /// <summary>Gets or sets the single ended port1.</summary>
        MixedModeSingleEndedPortEnum SingleEndedPort1 { get; set; }

        /// <summary>Gets or sets the single ended port2.</summary>
        MixedModeSingleEndedPortEnum SingleEndedPort2 { get; set; }
    }

    /// <summary>The m4 p two diff setup interface.</summary>
    public interface IM4PTwoDiffSetup : IMXPSetup
    {
        /// <summary>Gets or sets the pair2.</summary>
        MixedModePortPairEnum Pair2 { get; set; }
    }

    /// <summary>The mxp setups interface.</summary>
    public interface IMXPSetups
    {
        /// <summary>Gets the m2 p setup.</summary>
        IM2PSetup M2PSetup { get; }

        /// <summary>Gets the m3 p setup.</summary>
        IM3PSetup M3PSetup { get; }

        /// <summary>Gets the m4 p one diff setup.</summary>
        IM4POneDiffSetup M4POneDiffSetup { get; }

        /// <summary>Gets the m4 p two diff setup.</summary>
        IM4PTwoDiffSetup M4PTwoDiffSetup { get; }
    }

    /// <summary>The sn p setups interface.</summary>
    public interface ISnPSetups
    {
        /// <summary>Gets or sets the s1 p port.</summary>
        S1PPortEnum S1PPort { get; set; }

        /// <summary>Gets or sets the s2 p port.</summary>
        S2PPortEnum S2PPort { get; set; }

        /// <summary>Gets or sets the s3 p port.</summary>
        S3PPortEnum S3PPort { get; set; }
    }

    /// <summary>The transmission reflection interface.</summary>
    public interface ITransmissionReflection : IApplication
    {
        /// <summary>Gets or sets the averaging.</summary>
        IAveraging Averaging { get; set; }

        /// <summary>Gets the embedding deembedding.</summary>
        IEmbeddingDeembedding EmbeddingDeembedding { get; }

        /// <summary>Gets or sets the group delay priority.</summary>
        GroupDelayOrderTypeEnum GroupDelayPriority { get; set; }

        /// <summary>Gets or sets the linear frequency sweep.</summary>
        ILinearFrequencySweep LinearFrequencySweep { get; set; }

        /// <summary>Gets the linear power sweep.</summary>
        ILinearPowerSweep LinearPowerSweep { get; }

        /// <summary>Gets the linear segmented sweep.</summary>
        ILinearSegmentedSweep LinearSegmentedSweep { get; }

        /// <summary>Gets the rf calibrator.</summary>
        IRFCalibrator RFCalibrator { get; }

        /// <summary>Gets or sets the test set.</summary>
        ITestSetControl TestSet { get; set; }

        /// <summary>Gets or sets the trace collection.</summary>
        ITraceCollection TraceCollection { get; set; }

        /// <summary>Gets the impedance transformation.</summary>
        IImpedanceTransformation ImpedanceTransformation { get; }
    }

    /// <summary>The true balanced differential interface.</summary>
    public interface ITrueBalancedDifferential
    {
    }
}
