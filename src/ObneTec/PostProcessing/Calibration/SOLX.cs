// Interfaces of ObneTec.PostProcessing.Calibration: SOLX.
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the SOLX cal port.</summary>
    public interface ISOLXCalPort
    {
    }

    /// <summary>Public contract of the SOLX cal port collection.</summary>
    public interface ISOLXCalPortCollection
    {
    }

    /// <summary>Public contract of the SOLX coax ref model kit.</summary>
    public interface ISOLXCoaxRefModelKit
    {
    }

    /// <summary>Public contract of the SOLX coax ref model kit collection.</summary>
    public interface ISOLXCoaxRefModelKitCollection
    {
    }

    /// <summary>Public contract of the SOLX connector.</summary>
    public interface ISOLXConnector
    {
    }

    /// <summary>Public contract of the SOLX microstrip ref model kit.</summary>
    public interface ISOLXMicrostripRefModelKit
    {
    }

    /// <summary>Public contract of the SOLX microstrip ref model kit collection.</summary>
    public interface ISOLXMicrostripRefModelKitCollection
    {
    }

    /// <summary>Public contract of the SOLX ref model.</summary>
    public interface ISOLXRefModel
    {
    }

    /// <summary>Public contract of the SOLX ref model collection.</summary>
    public interface ISOLXRefModelCollection
    {
    }

    /// <summary>Public contract of the SOLX wave guide kit.</summary>
    public interface ISOLXWaveGuideKit
    {
    }

    /// <summary>Public contract of the SOLX wave guide kit collection.</summary>
    public interface ISOLXWaveGuideKitCollection
    {
    }

    /// <summary>Public contract of the solx cal.</summary>
    public interface ISolxCal
    {
    }
}
