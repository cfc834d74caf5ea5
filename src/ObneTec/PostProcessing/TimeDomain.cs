// Interfaces of ObneTec.PostProcessing: time domain.
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing
{
    /// <summary>Public contract of the time domain.</summary>
    public interface ITimeDomain
    {
    }

    /// <summary>Public contract of the time domain gate.</summary>
    public interface ITimeDomainGate
    {
    }

    /// <summary>Public contract of the time domain range.</summary>
    public interface ITimeDomainRange
    {
    }
}
