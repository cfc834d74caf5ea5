// Interfaces of ObneTec.PostProcessing.Calibration: auto cal.
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the ALRM calculated match.</summary>
    public interface IALRMCalculatedMatch
    {
    }

    /// <summary>Public contract of the auto cal config coll.</summary>
    public interface IAutoCalConfigColl
    {
        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Gets or sets the item at the given key.</summary>
        IAutoCalParams this[CalXConfig key] { get; set; }
    }

    /// <summary>Public contract of the auto cal params.</summary>
    public interface IAutoCalParams
    {
    }

    /// <summary>Public contract of the auto cal port orientation.</summary>
    public interface IAutoCalPortOrientation
    {
    }
}
