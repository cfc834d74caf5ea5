// Interfaces of ObneTec.PostProcessing: trace processing.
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
    }

    /// <summary>Public contract of the group delay.</summary>
    public interface IGroupDelay
    {
    }

    /// <summary>Public contract of the intra trace op.</summary>
    public interface IIntraTraceOp
    {
    }

    /// <summary>Public contract of the MFGC.</summary>
    public interface IMFGC
    {
    }

    /// <summary>Public contract of the smoothing.</summary>
    public interface ISmoothing
    {
    }

    /// <summary>Public contract of the trace conversion.</summary>
    public interface ITraceConversion
    {
    }
}
