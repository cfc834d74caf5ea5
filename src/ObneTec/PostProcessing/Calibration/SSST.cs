// Interfaces of ObneTec.PostProcessing.Calibration: SSST.
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the SSST cal.</summary>
    public interface ISSSTCal
    {
    }

    /// <summary>Public contract of the SSST cal port.</summary>
    public interface ISSSTCalPort
    {
    }

    /// <summary>Public contract of the SSST cal port collection.</summary>
    public interface ISSSTCalPortCollection
    {
    }

    /// <summary>Public contract of the SSST coax ref model kit.</summary>
    public interface ISSSTCoaxRefModelKit
    {
    }

    /// <summary>Public contract of the SSST coax ref model kit collection.</summary>
    public interface ISSSTCoaxRefModelKitCollection
    {
    }

    /// <summary>Public contract of the SSST connector.</summary>
    public interface ISSSTConnector
    {
    }

    /// <summary>Public contract of the SSST microstrip ref model kit.</summary>
    public interface ISSSTMicrostripRefModelKit
    {
    }

    /// <summary>Public contract of the SSST microstrip ref model kit collection.</summary>
    public interface ISSSTMicrostripRefModelKitCollection
    {
    }

    /// <summary>Public contract of the SSST ref model.</summary>
    public interface ISSSTRefModel
    {
    }

    /// <summary>Public contract of the SSST wave guide kit.</summary>
    public interface ISSSTWaveGuideKit
    {
    }

    /// <summary>Public contract of the SSST wave guide kit collection.</summary>
    public interface ISSSTWaveGuideKitCollection
    {
    }
}
