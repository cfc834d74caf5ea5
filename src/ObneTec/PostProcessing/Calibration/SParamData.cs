// Interfaces of ObneTec.PostProcessing.Calibration: s param data.
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the MTS2 p data.</summary>
    public interface IMTS2PData
    {
        /// <summary>Gets the freq list.</summary>
        List<double> FreqList { get; }

        /// <summary>Gets or sets the num points.</summary>
        int NumPoints { get; set; }

        /// <summary>Gets the S11.</summary>
        List<FloatComplex> S11 { get; }

        /// <summary>Gets the S12.</summary>
        List<FloatComplex> S12 { get; }

        /// <summary>Gets the S21.</summary>
        List<FloatComplex> S21 { get; }

        /// <summary>Gets the S22.</summary>
        List<FloatComplex> S22 { get; }

        /// <summary>Writes2pfile.</summary>
        void writes2pfile(int convmode, string filename);
    }

    /// <summary>Public contract of the MTSXP data.</summary>
    public interface IMTSXPData
    {
        /// <summary>Gets the freq list.</summary>
        List<double> FreqList { get; }

        /// <summary>Gets the S11.</summary>
        List<FloatComplex> S11 { get; }

        /// <summary>Gets the S12.</summary>
        List<FloatComplex> S12 { get; }

        /// <summary>Gets the S21.</summary>
        List<FloatComplex> S21 { get; }

        /// <summary>Gets the S22.</summary>
        List<FloatComplex> S22 { get; }

        /// <summary>Gets the sparam data.</summary>
        IDictionary<SparamSXPEnum, List<FloatComplex>> SparamData { get; }

        /// <summary>Writes the data to a Touchstone file in the given conversion mode.</summary>
        void WriteFile(int convmode, string filename);
    }

    /// <summary>Public contract of the S4 p data.</summary>
    public interface IS4PData : IMTSXPData
    {
        /// <summary>Empties every S-parameter list and the frequency list.</summary>
        void CleanAndClear();

    }

    /// <summary>Public contract of the S1 p data.</summary>
    public interface IS1PData : IMTSXPData
    {
    }

    /// <summary>Public contract of the S3 p data.</summary>
    public interface IS3PData : IMTSXPData
    {
    }
}
