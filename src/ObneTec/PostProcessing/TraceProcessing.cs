// Interfaces of ObneTec.PostProcessing: trace processing.
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing
{
    /// <summary>Public contract of the gain compression.</summary>
    public interface IGainCompression
    {
        /// <summary>Gets or sets the gain compress ref enum.</summary>
        MTEnum.GainCompressionRef GainCompressRefEnum { get; set; }

        /// <summary>Gets or sets the gain compression pt.</summary>
        float GainCompressionPt { get; set; }

        /// <summary>Gets or sets the gain compression ref value.</summary>
        float GainCompressionRefValue { get; set; }

        /// <summary>Gets or sets the is GC indicator on.</summary>
        bool IsGCIndicatorOn { get; set; }

        /// <summary>Gets the lower indicators.</summary>
        IGCIndicatorCollection LowerIndicators { get; }

        /// <summary>Gets or sets the self normalize.</summary>
        bool SelfNormalize { get; set; }

        /// <summary>Gets the upper indicators.</summary>
        IGCIndicatorCollection UpperIndicators { get; }
    }

    /// <summary>Public contract of the group delay.</summary>
    public interface IGroupDelay
    {
        /// <summary>Gets the display start.</summary>
        int DisplayStart { get; }

        /// <summary>Gets the display stop.</summary>
        int DisplayStop { get; }

        /// <summary>Gets the group delay points.</summary>
        Int32 GroupDelayPoints { get; }

        /// <summary>Gets or sets the is on.</summary>
        bool IsOn { get; set; }

        /// <summary>Gets or sets the smoothing aperture percentage.</summary>
        float SmoothingAperturePercentage { get; set; }

        /// <summary>Gets the group delay buffer.</summary>
        List<FloatComplex> GroupDelayBuffer { get; }
    }

    /// <summary>Public contract of the intra trace op.</summary>
    public interface IIntraTraceOp
    {
        /// <summary>Gets or sets whether the intra-trace operation is on.</summary>
        bool IntraTraceIsOn { get; set; }

    }

    /// <summary>Public contract of the MFGC.</summary>
    public interface IMFGC
    {
        /// <summary>Gets the display start.</summary>
        int DisplayStart { get; }

        /// <summary>Gets the display stop.</summary>
        int DisplayStop { get; }

        /// <summary>Gets or sets the is on.</summary>
        bool IsOn { get; set; }

        /// <summary>Gets or sets the measurement param.</summary>
        ResponseEnum MeasurementParam { get; set; }
    }

    /// <summary>Public contract of the smoothing.</summary>
    public interface ISmoothing
    {
        /// <summary>Gets the display start.</summary>
        int DisplayStart { get; }

        /// <summary>Gets the display stop.</summary>
        int DisplayStop { get; }

        /// <summary>Gets or sets the is on.</summary>
        bool IsOn { get; set; }

        /// <summary>Gets or sets the percentage.</summary>
        float Percentage { get; set; }

        /// <summary>Gets the smoothing points.</summary>
        int SmoothingPoints { get; }
    }

    /// <summary>Public contract of the trace conversion.</summary>
    public interface ITraceConversion
    {
        /// <summary>Gets or sets the conversion mode.</summary>
        bool ConversionMode { get; set; }

        /// <summary>Gets or sets the conversion type.</summary>
        TraceConversionEnum ConversionType { get; set; }

        /// <summary>Gets or sets the is on.</summary>
        bool IsOn { get; set; }
    }
}
