// Interfaces of ObneTec.PostProcessing.Calibration: auto cal.
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the ALRM calculated match.</summary>
    public interface IALRMCalculatedMatch
    {
        /// <summary>Gets the match models.</summary>
        ILoadModelCollection MatchModels { get; }

        /// <summary>Gets the band num.</summary>
        BandNum BandNum { get; }
    }

    /// <summary>Public contract of the auto cal config coll.</summary>
    public interface IAutoCalConfigColl
    {
        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Gets or sets the item at the given key.</summary>
        IAutoCalParams this[CalXConfig key] { get; set; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<IAutoCalParams> GetEnumerator();
    }

    /// <summary>Public contract of the auto cal params.</summary>
    public interface IAutoCalParams
    {
        /// <summary>Gets or sets the cal type.</summary>
        AutoCalType CalType { get; set; }

        /// <summary>Gets or sets the active transmission port.</summary>
        TransmissionPort ActiveTransmissionPort { get; set; }

        /// <summary>Gets or sets the true reciprocal setup.</summary>
        TrueReciprocal TrueReciprocalSetup { get; set; }

        /// <summary>Gets or sets the auto sense.</summary>
        bool AutoSense { get; set; }

        /// <summary>Gets or sets the is adapter removal mode.</summary>
        bool IsAdapterRemovalMode { get; set; }

        /// <summary>Gets or sets the cal port selection.</summary>
        CalPort CalPortSelection { get; set; }

        /// <summary>Gets or sets the cal used.</summary>
        bool CalUsed { get; set; }

        /// <summary>Gets or sets the port a.</summary>
        PortNumberEnum PortA { get; set; }

        /// <summary>Get AC box backwards.</summary>
        bool GetACBoxBackwards(CalPort eCalPort);

        /// <summary>Gets or sets the AC com port name.</summary>
        string ACComPortName { get; set; }
    }

    /// <summary>Public contract of the auto cal port orientation.</summary>
    public interface IAutoCalPortOrientation
    {
    }
}
