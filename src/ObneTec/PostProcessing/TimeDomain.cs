// Interfaces of ObneTec.PostProcessing: time domain.
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing
{
    /// <summary>Public contract of the time domain.</summary>
    public interface ITimeDomain
    {
        /// <summary>Gets or sets the display unit type.</summary>
        MTEnum.TDDisplayUnitEnum DisplayUnitType { get; set; }

        /// <summary>Gets or sets the domain type.</summary>
        MTEnum.TDModeEnum DomainType { get; set; }

        /// <summary>Gets or sets the gate setup.</summary>
        ITimeDomainGate GateSetup { get; set; }

        /// <summary>Gets the has gate shown.</summary>
        bool HasGateShown { get; }

        /// <summary>Gets or sets the is apply.</summary>
        bool IsApply { get; set; }

        /// <summary>Gets the is in time axis.</summary>
        bool IsInTimeAxis { get; }

        /// <summary>Gets or sets the perform TD.</summary>
        bool PerformTD { get; set; }

        /// <summary>Gets or sets the range setup.</summary>
        ITimeDomainRange RangeSetup { get; set; }

        /// <summary>Gets the raw gate data.</summary>
        List<FloatComplex> RawGateData { get; }

        /// <summary>Gets or sets the time zoom impulses.</summary>
        int TimeZoomImpulses { get; set; }

        /// <summary>Gets or sets the time zoom mode.</summary>
        bool TimeZoomMode { get; set; }

        /// <summary>Gets or sets the trip definition.</summary>
        MTEnum.TDTripDefinitionEnum TripDefinition { get; set; }
    }

    /// <summary>Public contract of the time domain gate.</summary>
    public interface ITimeDomainGate
    {
        /// <summary>Gets or sets the function.</summary>
        ObneTec.MTEnum.TDGateFunctionEnum Function { get; set; }

        /// <summary>Gets or sets the notch.</summary>
        bool Notch { get; set; }

        /// <summary>Raised on range changed event.</summary>
        event EventHandler<ObneTec.SweepRangeEventArgs<double>> RangeChangedEvent;

        /// <summary>Gets or sets the shape.</summary>
        ObneTec.MTEnum.TDGateShapeEnum Shape { get; set; }

        /// <summary>Gets or sets the start.</summary>
        double Start { get; set; }

        /// <summary>Gets or sets the stop.</summary>
        double Stop { get; set; }
    }

    /// <summary>Public contract of the time domain range.</summary>
    public interface ITimeDomainRange
    {
        /// <summary>Gets or sets the center.</summary>
        double Center { get; set; }

        /// <summary>Gets or sets the DC term.</summary>
        TDDCTerm DCTerm { get; set; }

        /// <summary>Gets or sets the distance list.</summary>
        List<double> DistanceList { get; set; }

        /// <summary>Gets or sets the dolph cheby shev gamma.</summary>
        double DolphChebyShevGamma { get; set; }

        /// <summary>Gets or sets the extrapolation method.</summary>
        TDExtrapolationMethodType ExtrapolationMethod { get; set; }

        /// <summary>Gets or sets the is phase impulse.</summary>
        bool IsPhaseImpulse { get; set; }

        /// <summary>Gets or sets the kaiser bessel beta.</summary>
        double KaiserBesselBeta { get; set; }

        /// <summary>Gets or sets the other value.</summary>
        double OtherValue { get; set; }

        /// <summary>Raised on range changed event.</summary>
        event EventHandler<ObneTec.SweepRangeEventArgs<double>> RangeChangedEvent;

        /// <summary>Gets or sets the reflection coefficient.</summary>
        double ReflectionCoefficient { get; set; }

        /// <summary>Gets or sets the response.</summary>
        TDResponseEnum Response { get; set; }

        /// <summary>Gets or sets the shape.</summary>
        TDWindowShapeEnum Shape { get; set; }

        /// <summary>Gets or sets the start.</summary>
        double Start { get; set; }

        /// <summary>Gets or sets the stop.</summary>
        double Stop { get; set; }

        /// <summary>Gets or sets the time list.</summary>
        List<double> TimeList { get; set; }
    }
}
