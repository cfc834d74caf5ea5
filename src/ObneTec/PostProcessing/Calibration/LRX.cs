// Interfaces of ObneTec.PostProcessing.Calibration: LRX.
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the LRX cal.</summary>
    public interface ILRXCal
    {
    }

    /// <summary>Public contract of the LRX cal method.</summary>
    public interface ILRXCalMethod
    {
    }

    /// <summary>Public contract of the LRX cal method collection.</summary>
    public interface ILRXCalMethodCollection
    {
    }

    /// <summary>Public contract of the LRX device.</summary>
    public interface ILRXDevice
    {
    }

    /// <summary>Public contract of the LRX device collection.</summary>
    public interface ILRXDeviceCollection
    {
    }

    /// <summary>Public contract of the LRX line model.</summary>
    public interface ILRXLineModel
    {
    }

    /// <summary>Public contract of the LRX match model.</summary>
    public interface ILRXMatchModel
    {
    }

    /// <summary>Public contract of the LRX reflect device.</summary>
    public interface ILRXReflectDevice
    {
    }

    /// <summary>Public contract of the LRX reflect device collection.</summary>
    public interface ILRXReflectDeviceCollection
    {
    }

    /// <summary>Public contract of the LRX singleton setup.</summary>
    public interface ILRXSingletonSetup
    {
    }

    /// <summary>Public contract of the LRX sub set.</summary>
    public interface ILRXSubSet
    {
    }

    /// <summary>Public contract of the LRX sub set collection.</summary>
    public interface ILRXSubSetCollection
    {
    }

    /// <summary>Public contract of the LRX wave guide kit.</summary>
    public interface ILRXWaveGuideKit
    {
    }

    /// <summary>Public contract of the LRX wave guide kit collection.</summary>
    public interface ILRXWaveGuideKitCollection
    {
    }
}
