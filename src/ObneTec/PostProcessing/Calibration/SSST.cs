// Interfaces of ObneTec.PostProcessing.Calibration: SSST.
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the SSST cal.</summary>
    public interface ISSSTCal
    {
        /// <summary>Gets the wave guide params.</summary>
        ISSSTWaveGuideKit WaveGuideParams { get; }

        /// <summary>Gets or sets the port connectors.</summary>
        ISSSTCalPortCollection PortConnectors { get; set; }
    }

    /// <summary>Public contract of the SSST cal port.</summary>
    public interface ISSSTCalPort
    {
        /// <summary>Gets or sets the connector.</summary>
        ISSSTConnector Connector { get; set; }

        /// <summary>Gets or sets the response type.</summary>
        MTEnum.ResponseCalType ResponseType { get; set; }
    }

    /// <summary>Public contract of the SSST cal port collection.</summary>
    public interface ISSSTCalPortCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ISSSTCalPort this[object key] { get; set; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ISSSTCalPort> GetEnumerator();
    }

    /// <summary>Public contract of the SSST coax ref model kit.</summary>
    public interface ISSSTCoaxRefModelKit : ICalKit
    {
        /// <summary>Gets or sets the female model.</summary>
        ISSSTRefModel FemaleModel { get; set; }

        /// <summary>Gets or sets the kit id.</summary>
        CalKitConst.SSSTConnectorId KitId { get; set; }

        /// <summary>Gets or sets the male model.</summary>
        ISSSTRefModel MaleModel { get; set; }

        /// <summary>Restore factory coef.</summary>
        void RestoreFactoryCoef();
    }

    /// <summary>Public contract of the SSST coax ref model kit collection.</summary>
    public interface ISSSTCoaxRefModelKitCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ISSSTCoaxRefModelKit this[CalKitConst.SSSTCoaxialConnectorId key] { get; set; }

        /// <summary>Gets the kits.</summary>
        IDictionary<CalKitConst.SSSTCoaxialConnectorId, ISSSTCoaxRefModelKit> Kits { get; }

        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ISSSTCoaxRefModelKit> GetEnumerator();
    }

    /// <summary>Public contract of the SSST connector.</summary>
    public interface ISSSTConnector
    {
        /// <summary>Gets the connector info.</summary>
        ISSSTRefModel ConnectorInfo { get; }

        /// <summary>Gets or sets the connector sex.</summary>
        MTEnum.ConnectorSex ConnectorSex { get; set; }

        /// <summary>Gets or sets the connector type.</summary>
        CalKitConst.SSSTConnectorId ConnectorType { get; set; }
    }

    /// <summary>Public contract of the SSST microstrip ref model kit.</summary>
    public interface ISSSTMicrostripRefModelKit : ICalKit
    {
        /// <summary>Gets or sets the model.</summary>
        ISSSTRefModel Model { get; set; }

        /// <summary>Gets or sets the kit id.</summary>
        CalKitConst.SSSTConnectorId KitId { get; set; }
    }

    /// <summary>Public contract of the SSST microstrip ref model kit collection.</summary>
    public interface ISSSTMicrostripRefModelKitCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ISSSTMicrostripRefModelKit this[CalKitConst.SSSTMicrostripConnectorId key] { get; set; }

        /// <summary>Gets the kits.</summary>
        IDictionary<CalKitConst.SSSTMicrostripConnectorId, ISSSTMicrostripRefModelKit> Kits { get; }

        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ISSSTMicrostripRefModelKit> GetEnumerator();
    }

    /// <summary>Public contract of the SSST ref model.</summary>
    public interface ISSSTRefModel
    {
        /// <summary>Gets the label.</summary>
        string Label { get; }

        /// <summary>Gets or sets the sex.</summary>
        MTEnum.ConnectorSex Sex { get; set; }

        /// <summary>Gets or sets the shorts model.</summary>
        IShortModelCollection ShortsModel { get; set; }
    }

    /// <summary>Public contract of the SSST wave guide kit.</summary>
    public interface ISSSTWaveGuideKit : ICalKit
    {
        /// <summary>Gets or sets the cut off freq.</summary>
        double CutOffFreq { get; set; }

        /// <summary>Gets or sets the dieletric.</summary>
        double Dieletric { get; set; }

        /// <summary>Gets or sets the kit id.</summary>
        CalKitConst.SSSTWaveGuideKitId KitId { set; get; }

        /// <summary>Gets or sets the short1 offset length.</summary>
        double Short1OffsetLength { get; set; }

        /// <summary>Gets or sets the short2 offset length.</summary>
        double Short2OffsetLength { set; get; }

        /// <summary>Gets or sets the short3 offset length.</summary>
        double Short3OffsetLength { set; get; }
    }

    /// <summary>Public contract of the SSST wave guide kit collection.</summary>
    public interface ISSSTWaveGuideKitCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ISSSTWaveGuideKit this[CalKitConst.SSSTWaveGuideKitId key] { set; get; }

        /// <summary>Gets the kits.</summary>
        IDictionary<CalKitConst.SSSTWaveGuideKitId, ISSSTWaveGuideKit> Kits { get; }

        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ISSSTWaveGuideKit> GetEnumerator();
    }
}
