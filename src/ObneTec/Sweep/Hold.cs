// Interfaces of ObneTec.Sweep: hold.
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using System;
using System.Collections.Generic;

namespace ObneTec.Sweep
{
    /// <summary>Public contract of the hold.</summary>
    public interface IHold
    {
    }

    /// <summary>Public contract of the hold condition.</summary>
    public interface IHoldCondition
    {
    }

    /// <summary>Public contract of the hold configuration.</summary>
    public interface IHoldConfiguration
    {
    }
}
