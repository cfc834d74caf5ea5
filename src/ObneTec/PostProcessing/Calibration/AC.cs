// Interfaces of ObneTec.PostProcessing.Calibration: AC.
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the AC cal.</summary>
    public interface IACCal
    {
    }

    /// <summary>Public contract of the AC cal port.</summary>
    public interface IACCalPort
    {
    }

    /// <summary>Public contract of the AC cal port collection.</summary>
    public interface IACCalPortCollection
    {
    }

    /// <summary>Public contract of the AC coax ref model kit collection.</summary>
    public interface IACCoaxRefModelKitCollection
    {
    }

    /// <summary>Public contract of the AC connector.</summary>
    public interface IACConnector
    {
    }

    /// <summary>Public contract of the AC microstrip ref model kit collection.</summary>
    public interface IACMicrostripRefModelKitCollection
    {
    }

    /// <summary>Public contract of the AC ref model.</summary>
    public interface IACRefModel
    {
    }

    /// <summary>Public contract of the AC wave guide kit.</summary>
    public interface IACWaveGuideKit
    {
    }

    /// <summary>Public contract of the AC wave guide kit collection.</summary>
    public interface IACWaveGuideKitCollection
    {
    }
}
