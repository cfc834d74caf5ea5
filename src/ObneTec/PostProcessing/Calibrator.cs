// Interfaces of ObneTec.PostProcessing: calibrator.
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing
{
    /// <summary>Public contract of the cal merge.</summary>
    public interface ICalMerge
    {
    }

    /// <summary>Public contract of the flex cal.</summary>
    public interface IFlexCal
    {
    }

    /// <summary>Public contract of the hybrid cal.</summary>
    public interface IHybridCal
    {
    }

    /// <summary>Public contract of the manual adapter removal.</summary>
    public interface IManualAdapterRemoval
    {
    }

    /// <summary>Public contract of the manual adapter removal msg.</summary>
    public interface IManualAdapterRemovalMsg
    {
    }

    /// <summary>Public contract of the network extraction.</summary>
    public interface INetworkExtraction
    {
    }

    /// <summary>Public contract of the post processing.</summary>
    public interface IPostProcessing
    {
    }

    /// <summary>Public contract of the RF calibrator.</summary>
    public interface IRFCalibrator
    {
    }

    /// <summary>Public contract of the trace math operations.</summary>
    public interface ITraceMathOperations
    {
    }
}
