// Interfaces of ObneTec.PostProcessing.Calibration: SOLX.
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the SOLX cal port.</summary>
    public interface ISOLXCalPort
    {
        /// <summary>Gets or sets the connector.</summary>
        ISOLXConnector Connector { get; set; }

        /// <summary>Gets or sets the load selection.</summary>
        LoadSelection LoadSelection { get; set; }

        /// <summary>Check if load reqd in sliding load.</summary>
        bool CheckIfLoadReqdInSlidingLoad(double startFreq);

        /// <summary>Gets or sets the response type.</summary>
        ResponseCalType ResponseType { get; set; }
    }

    /// <summary>Public contract of the SOLX cal port collection.</summary>
    public interface ISOLXCalPortCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ISOLXCalPort this[PortNumberEnum key] { get; set; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ISOLXCalPort> GetEnumerator();
    }

    /// <summary>Public contract of the SOLX coax ref model kit.</summary>
    public interface ISOLXCoaxRefModelKit : ICalKit
    {
        /// <summary>Gets or sets the female model.</summary>
        ISOLXRefModel FemaleModel { get; set; }

        /// <summary>Gets or sets the kit id.</summary>
        CalKitConst.SOLXConnectorId KitId { get; set; }

        /// <summary>Gets or sets the male model.</summary>
        ISOLXRefModel MaleModel { get; set; }
    }

    /// <summary>Public contract of the SOLX coax ref model kit collection.</summary>
    public interface ISOLXCoaxRefModelKitCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ISOLXCoaxRefModelKit this[CalKitConst.SOLXCoaxialConnectorId key] { get; set; }

        /// <summary>Gets the kits.</summary>
        IDictionary<CalKitConst.SOLXCoaxialConnectorId, ISOLXCoaxRefModelKit> Kits { get; }

        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ISOLXCoaxRefModelKit> GetEnumerator();
    }

    /// <summary>Public contract of the SOLX connector.</summary>
    public interface ISOLXConnector
    {
        /// <summary>Gets the connector info.</summary>
        ISOLXRefModel ConnectorInfo { get; }

        /// <summary>Gets or sets the connector sex.</summary>
        ConnectorSex ConnectorSex { get; set; }

        /// <summary>Gets or sets the connector type.</summary>
        CalKitConst.SOLXConnectorId ConnectorType { get; set; }

        /// <summary>Gets or sets the serial num.</summary>
        string SerialNum { get; set; }
    }

    /// <summary>Public contract of the SOLX microstrip ref model kit.</summary>
    public interface ISOLXMicrostripRefModelKit : ICalKit
    {
        /// <summary>Gets or sets the kit id.</summary>
        CalKitConst.SOLXConnectorId KitId { get; set; }

        /// <summary>Gets or sets the model.</summary>
        ISOLXRefModel Model { get; set; }
    }

    /// <summary>Public contract of the SOLX microstrip ref model kit collection.</summary>
    public interface ISOLXMicrostripRefModelKitCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ISOLXMicrostripRefModelKit this[CalKitConst.SOLXMicrostripConnectorId key] { get; set; }
    }

    /// <summary>Public contract of the SOLX ref model.</summary>
    public interface ISOLXRefModel
    {
        /// <summary>Gets the label.</summary>
        string Label { get; }

        /// <summary>Gets or sets the load model1.</summary>
        ILoadModel LoadModel1 { get; set; }

        /// <summary>Gets or sets the load model2.</summary>
        ILoadModel LoadModel2 { get; set; }

        /// <summary>Gets or sets the open model.</summary>
        IOpenModel OpenModel { get; set; }

        /// <summary>Gets or sets the sex.</summary>
        ConnectorSex Sex { get; set; }

        /// <summary>Gets or sets the short angle.</summary>
        double ShortAngle { get; set; }

        /// <summary>Gets or sets the short model.</summary>
        IShortModel ShortModel { get; set; }

        /// <summary>Gets or sets the sliding load min freq.</summary>
        double SlidingLoadMinFreq { get; set; }
    }

    /// <summary>Public contract of the SOLX ref model collection.</summary>
    public interface ISOLXRefModelCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ISOLXRefModel this[object key] { get; set; }
    }

    /// <summary>Public contract of the SOLX wave guide kit.</summary>
    public interface ISOLXWaveGuideKit : ICalKit
    {
        /// <summary>Gets or sets the cut off freq.</summary>
        double CutOffFreq { get; set; }

        /// <summary>Gets or sets the dieletric.</summary>
        double Dieletric { get; set; }

        /// <summary>Gets or sets the kit id.</summary>
        CalKitConst.SOLXWaveGuideKitId KitId { get; set; }

        /// <summary>Gets or sets the load model.</summary>
        ISimplifiedLoadModel LoadModel { get; set; }

        /// <summary>Gets or sets the open model.</summary>
        IOpenModel OpenModel { get; set; }

        /// <summary>Gets or sets the short1 offset length.</summary>
        double Short1OffsetLength { get; set; }

        /// <summary>Gets or sets the sliding load min freq.</summary>
        double SlidingLoadMinFreq { get; set; }
    }

    /// <summary>Public contract of the SOLX wave guide kit collection.</summary>
    public interface ISOLXWaveGuideKitCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ISOLXWaveGuideKit this[CalKitConst.SOLXWaveGuideKitId key] { get; set; }
    }

    /// <summary>Public contract of the solx cal.</summary>
    public interface ISolxCal
    {
        /// <summary>Gets the thru models by transmission path.</summary>
        System.Collections.Generic.IDictionary<ObneTec.MTEnum.TransmissionPort, IThruRecipModel> TransmissionPorts { get; }

        /// <summary>Gets or sets the port connectors.</summary>
        ISOLXCalPortCollection PortConnectors { get; set; }

        /// <summary>Gets the wave guide params.</summary>
        ISOLXWaveGuideKit WaveGuideParams { get; }
    }
}
