// Interfaces of ObneTec.PostProcessing.Calibration: AC.
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the AC cal.</summary>
    public interface IACCal
    {
        /// <summary>Gets or sets the use auto sense.</summary>
        bool useAutoSense { get; set; }

        /// <summary>Gets or sets the port connectors.</summary>
        IACCalPortCollection PortConnectors { get; set; }

        /// <summary>Gets the wave guide params.</summary>
        IACWaveGuideKit WaveGuideParams { get; }

        /// <summary>Gets or sets the wave guide kit id.</summary>
        CalKitConst.ACWaveGuideKitId WaveGuideKitId { get; set; }

        /// <summary>Gets the characterization.</summary>
        ObneTec.Utilities.ICharacterization Characterization { get; }

        /// <summary>Starts the AutoCal: checks the attached module against its characterization and runs the cal steps.</summary>
        bool BeginCalibration();

        /// <summary>Raised when the cal's percent complete changes.</summary>
        event EventHandler<TwoParamEventArgs<ACEnum, int>> PercentCompleteChangeEvent;
    }

    /// <summary>Public contract of the AC cal port.</summary>
    public interface IACCalPort
    {
        /// <summary>Gets or sets the connector.</summary>
        IACConnector Connector { get; set; }

        /// <summary>Gets or sets the load selection.</summary>
        LoadSelection LoadSelection { get; set; }

        /// <summary>Check if load reqd in sliding load.</summary>
        bool CheckIfLoadReqdInSlidingLoad(double startFreq);
    }

    /// <summary>Public contract of the AC cal port collection.</summary>
    public interface IACCalPortCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        IACCalPort this[PortNumberEnum key] { get; set; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<IACCalPort> GetEnumerator();
    }

    /// <summary>Public contract of the AC coax ref model kit.</summary>
    public interface IACCoaxRefModelKit : ICalKit
    {
        /// <summary>Gets or sets the female model.</summary>
        IACRefModel FemaleModel { get; set; }

        /// <summary>Gets or sets the male model.</summary>
        IACRefModel MaleModel { get; set; }
    }

    /// <summary>Public contract of the AC coax ref model kit collection.</summary>
    public interface IACCoaxRefModelKitCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        IACCoaxRefModelKit this[CalKitConst.ACConnectorId key] { get; set; }
    }

    /// <summary>Public contract of the AC connector.</summary>
    public interface IACConnector
    {
        /// <summary>Gets the connector info.</summary>
        IACRefModel ConnectorInfo { get; }

        /// <summary>Gets or sets the connector sex.</summary>
        ConnectorSex ConnectorSex { get; set; }

        /// <summary>Gets or sets the connector type.</summary>
        CalKitConst.ACConnectorId ConnectorType { get; set; }

        /// <summary>Gets or sets the serial num.</summary>
        string SerialNum { get; set; }
    }

    /// <summary>Public contract of the AC microstrip ref model kit.</summary>
    public interface IACMicrostripRefModelKit : ICalKit
    {
        /// <summary>Gets or sets the model.</summary>
        IACRefModel Model { get; set; }
    }

    /// <summary>Public contract of the AC microstrip ref model kit collection.</summary>
    public interface IACMicrostripRefModelKitCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        IACMicrostripRefModelKit this[CalKitConst.ACConnectorId key] { get; set; }
    }

    /// <summary>Public contract of the AC ref model.</summary>
    public interface IACRefModel
    {
        /// <summary>Gets the lowest frequency the sliding load covers.</summary>
        double SlidingLoadMinFreq { get; }
    }

    /// <summary>Public contract of the AC wave guide kit.</summary>
    public interface IACWaveGuideKit
    {
    }

    /// <summary>Public contract of the AC wave guide kit collection.</summary>
    public interface IACWaveGuideKitCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        IACWaveGuideKit this[CalKitConst.ACWaveGuideKitId key] { get; set; }
    }
}
