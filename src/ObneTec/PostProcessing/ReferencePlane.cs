// Interfaces of ObneTec.PostProcessing: reference plane.
using CenterSpace.NMath.Core;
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
        /// <summary>Gets the dielectric val.</summary>
        double DielectricVal { get; }

        /// <summary>Gets or sets the line type.</summary>
        MTEnum.LineType LineType { get; set; }

        /// <summary>Gets or sets the reference port collection.</summary>
        IReferencePortCollection ReferencePortCollection { get; set; }
    }

    /// <summary>Public contract of the reference port.</summary>
    public interface IReferencePort
    {
        /// <summary>Gets or sets the distance.</summary>
        double Distance { get; set; }

        /// <summary>Gets or sets the loss.</summary>
        double Loss { get; set; }

        /// <summary>Gets or sets the phase offset.</summary>
        float PhaseOffset { get; set; }

        /// <summary>Gets or sets the time.</summary>
        double Time { get; set; }

        /// <summary>Auto func.</summary>
        void AutoFunc();
    }

    /// <summary>Public contract of the reference port collection.</summary>
    public interface IReferencePortCollection
    {
        /// <summary>Gets the reference port of a port.</summary>
        IReferencePort this[ObneTec.MTEnum.PortNumberEnum key] { get; }

        /// <summary>Enumerates the reference ports.</summary>
        System.Collections.Generic.IEnumerator<IReferencePort> GetEnumerator();

        /// <summary>Gets or sets the active reference port.</summary>
        MTEnum.PortNumberEnum ActiveReferencePort { get; set; }

        /// <summary>Gets the count.</summary>
        int Count { get; }
    }
}
