// Interfaces of ObneTec.PostProcessing.Calibration: cal models.
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the cal model.</summary>
    public interface ICalModel
    {
    }

    /// <summary>Public contract of the load model.</summary>
    public interface ILoadModel
    {
    }

    /// <summary>Public contract of the load model collection.</summary>
    public interface ILoadModelCollection
    {
    }

    /// <summary>Public contract of the micro strip kit.</summary>
    public interface IMicroStripKit
    {
    }

    /// <summary>Public contract of the microstrip kit collection.</summary>
    public interface IMicrostripKitCollection
    {
    }

    /// <summary>Public contract of the open model.</summary>
    public interface IOpenModel
    {
    }

    /// <summary>Public contract of the short model.</summary>
    public interface IShortModel
    {
    }

    /// <summary>Public contract of the short model collection.</summary>
    public interface IShortModelCollection
    {
    }

    /// <summary>Public contract of the simplified load model.</summary>
    public interface ISimplifiedLoadModel
    {
    }

    /// <summary>Public contract of the thru recip model.</summary>
    public interface IThruRecipModel
    {
    }

    /// <summary>Public contract of the W1 kit.</summary>
    public interface IW1Kit
    {
    }

    /// <summary>Public contract of the W1 ref model.</summary>
    public interface IW1RefModel
    {
    }

    /// <summary>Public contract of the waveguide model.</summary>
    public interface IWaveguideModel
    {
    }
}
