// Interfaces of ObneTec.PostProcessing.Calibration: s param data.
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the MTS2 p data.</summary>
    public interface IMTS2PData
    {
    }

    /// <summary>Public contract of the MTSXP data.</summary>
    public interface IMTSXPData
    {
    }

    /// <summary>Public contract of the S4 p data.</summary>
    public interface IS4PData
    {
    }
}
