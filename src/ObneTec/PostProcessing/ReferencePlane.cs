// Interfaces of ObneTec.PostProcessing: reference plane.
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing
{
    /// <summary>Public contract of the reference plane.</summary>
    public interface IReferencePlane
    {
    }

    /// <summary>Public contract of the reference port.</summary>
    public interface IReferencePort
    {
    }

    /// <summary>Public contract of the reference port collection.</summary>
    public interface IReferencePortCollection
    {
    }
}
