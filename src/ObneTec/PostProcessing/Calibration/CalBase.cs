// Interfaces of ObneTec.PostProcessing.Calibration: cal base.
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the cal measurement.</summary>
    public interface ICalMeasurement
    {
    }

    /// <summary>Public contract of the cal measurement collection.</summary>
    public interface ICalMeasurementCollection
    {
    }

    /// <summary>Public contract of the cal port.</summary>
    public interface ICalPort
    {
    }

    /// <summary>Public contract of the cal port used.</summary>
    public interface ICalPortUsed
    {
    }

    /// <summary>Public contract of the common RF cal params.</summary>
    public interface ICommonRFCalParams
    {
    }

    /// <summary>Public contract of the connector.</summary>
    public interface IConnector<cType, cInfo>
    {
    }

    /// <summary>Public contract of the RF cal base.</summary>
    public interface IRFCalBase
    {
    }
}
