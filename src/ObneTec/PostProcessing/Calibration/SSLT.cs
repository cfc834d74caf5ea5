// Interfaces of ObneTec.PostProcessing.Calibration: SSLT.
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the SSLT cal.</summary>
    public interface ISSLTCal
    {
    }

    /// <summary>Public contract of the SSLT cal port.</summary>
    public interface ISSLTCalPort
    {
    }

    /// <summary>Public contract of the SSLT cal port collection.</summary>
    public interface ISSLTCalPortCollection
    {
    }

    /// <summary>Public contract of the SSLT coax ref model kit.</summary>
    public interface ISSLTCoaxRefModelKit
    {
    }

    /// <summary>Public contract of the SSLT coax ref model kit collection.</summary>
    public interface ISSLTCoaxRefModelKitCollection
    {
    }

    /// <summary>Public contract of the SSLT connector.</summary>
    public interface ISSLTConnector
    {
    }

    /// <summary>Public contract of the SSLT microstrip ref model kit.</summary>
    public interface ISSLTMicrostripRefModelKit
    {
    }

    /// <summary>Public contract of the SSLT microstrip ref model kit collection.</summary>
    public interface ISSLTMicrostripRefModelKitCollection
    {
    }

    /// <summary>Public contract of the SSLT ref model.</summary>
    public interface ISSLTRefModel
    {
    }

    /// <summary>Public contract of the SSLT wave guide kit.</summary>
    public interface ISSLTWaveGuideKit
    {
    }

    /// <summary>Public contract of the SSLT wave guide kit collection.</summary>
    public interface ISSLTWaveGuideKitCollection
    {
    }
}
