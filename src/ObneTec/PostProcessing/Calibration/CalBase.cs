// Interfaces of ObneTec.PostProcessing.Calibration: cal base.
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the cal measurement.</summary>
    public interface ICalMeasurement
    {
        /// <summary>Gets or sets the is done.</summary>
        bool IsDone { get; set; }
    }

    /// <summary>Public contract of the cal measurement collection.</summary>
    public interface ICalMeasurementCollection
    {
        /// <summary>Gets the measurement.</summary>
        IDictionary<MTEnum.CalPort, ICalMeasurement> Measurement { get; }
    }

    /// <summary>Public contract of the cal port.</summary>
    public interface ICalPort
    {
        /// <summary>Gets or sets the is port used in cal.</summary>
        bool IsPortUsedInCal { get; set; }
    }

    /// <summary>Public contract of the cal port used.</summary>
    public interface ICalPortUsed
    {
        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Gets or sets the item at the given key.</summary>
        bool this[MTEnum.PortNumberEnum key] { get; set; }
    }

    /// <summary>Public contract of the common RF cal params.</summary>
    public interface ICommonRFCalParams
    {
        /// <summary>Raised when the cal's measurement state changes (a OneParamEventArg of bool: in a measurement).</summary>
        event EventHandler RFCalMeasurementStateEvent;

        /// <summary>Gets or sets the BB wave setup.</summary>
        ObneTec.IBBWaveCalSetup BBWaveSetup { get; set; }

        /// <summary>Gets or sets the cal method.</summary>
        ObneTec.MTEnum.CalMethod CalMethod { get; set; }

        /// <summary>Gets or sets the cal points.</summary>
        int CalPoints { get; set; }

        /// <summary>Gets or sets the cal sweep type.</summary>
        ObneTec.MTEnum.SweepTypeEnum CalSweepType { get; set; }

        /// <summary>Gets or sets the cal type.</summary>
        ObneTec.MTEnum.CalType CalType { get; set; }

        /// <summary>Gets or sets the cw frequency.</summary>
        double CwFrequency { get; set; }

        /// <summary>Gets or sets the cw mode.</summary>
        bool CwMode { get; set; }

        /// <summary>Gets or sets the is port used in cal.</summary>
        ObneTec.PostProcessing.Calibration.ICalPortUsed IsPortUsedInCal { get; set; }

        /// <summary>Gets or sets the line type.</summary>
        ObneTec.MTEnum.LineType LineType { get; set; }

        /// <summary>Gets or sets the multiple src setup.</summary>
        ObneTec.IMsCalSetup MultipleSrcSetup { get; set; }

        /// <summary>Gets or sets the port selection.</summary>
        ObneTec.MTEnum.CalPort PortSelection { get; set; }

        /// <summary>Gets or sets the power sweep setup.</summary>
        ObneTec.IRFPowerSweepPortPowerCollection PowerSweepSetup { get; set; }

        /// <summary>Gets or sets the rcvr config.</summary>
        ObneTec.MTEnum.AppConfigType RcvrConfig { get; set; }

        /// <summary>Gets or sets the ref impedance.</summary>
        double RefImpedance { get; set; }

        /// <summary>Gets or sets the start frequency.</summary>
        double StartFrequency { get; set; }

        /// <summary>Gets or sets the stop frequency.</summary>
        double StopFrequency { get; set; }

        /// <summary>Gets or sets the TFR cal sub sets.</summary>
        ObneTec.PostProcessing.Calibration.ITFRCalSubSetCollection TFRCalSubSets { get; set; }

        /// <summary>Gets or sets the temp cal points.</summary>
        int TempCalPoints { get; set; }

        /// <summary>Gets or sets the two port sub sets.</summary>
        ObneTec.PostProcessing.Calibration.ITwoPortCalSubSetCollection TwoPortSubSets { get; set; }

        /// <summary>Gets the wave guide params.</summary>
        ObneTec.PostProcessing.Calibration.IWaveguideModel WaveGuideParams { get; }
    }

    /// <summary>Public contract of the connector.</summary>
    public interface IConnector<cType, cInfo>
    {
        /// <summary>Gets the connector info.</summary>
        cInfo ConnectorInfo { get; }

        /// <summary>Gets or sets the connector sex.</summary>
        ConnectorSex ConnectorSex { get; set; }

        /// <summary>Gets or sets the connector type.</summary>
        cType ConnectorType { get; set; }
    }

    /// <summary>Public contract of the RF cal base.</summary>
    public interface IRFCalBase
    {
        /// <summary>Gets the cal method.</summary>
        CalMethod CalMethod { get; }

        /// <summary>Gets or sets the line type.</summary>
        LineType LineType { get; set; }

        /// <summary>Gets or sets the response cal type.</summary>
        ResponseCalType ResponseCalType { get; set; }

        /// <summary>Gets or sets the calibration type.</summary>
        CalType CalType { get; set; }

        /// <summary>Gets or sets the main calibration type.</summary>
        CalType MainCalType { get; set; }

        /// <summary>Gets or sets the calibration include isolation status.</summary>
        Boolean IncludeIsolation { get; set; }

        /// <summary>Rf cal init.</summary>
        void RFCalInit();

        /// <summary>Cal init.</summary>
        void CalInit();

        /// <summary>Gets or sets the current measurement.</summary>
        CalMeasurementType CurrentMeasurement { get; set; }
    }
}
