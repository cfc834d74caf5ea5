// Interfaces of ObneTec.PostProcessing.Calibration: SSLT.
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the SSLT cal.</summary>
    public interface ISSLTCal
    {
        /// <summary>Gets the wave guide params.</summary>
        ISSLTWaveGuideKit WaveGuideParams { get; }

        /// <summary>Gets or sets the ports connector.</summary>
        ISSLTCalPortCollection PortsConnector { get; set; }

        /// <summary>Gets or sets the port connectors.</summary>
        ISSLTCalPortCollection PortConnectors { get; set; }

        /// <summary>Gets or sets the wave guide kit id.</summary>
        CalKitConst.SSLTWaveGuideKitId WaveGuideKitId { get; set; }
    }

    /// <summary>Public contract of the SSLT cal port.</summary>
    public interface ISSLTCalPort
    {
        /// <summary>Gets or sets the connector.</summary>
        ISSLTConnector Connector { get; set; }

        /// <summary>Gets or sets the load selection.</summary>
        LoadSelection LoadSelection { get; set; }

        /// <summary>Check if load reqd in sliding load.</summary>
        bool CheckIfLoadReqdInSlidingLoad(double startFreq);

        /// <summary>Gets or sets the response type.</summary>
        ResponseCalType ResponseType { get; set; }
    }

    /// <summary>Public contract of the SSLT cal port collection.</summary>
    public interface ISSLTCalPortCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ISSLTCalPort this[object key] { get; set; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ISSLTCalPort> GetEnumerator();
    }

    /// <summary>Public contract of the SSLT coax ref model kit.</summary>
    public interface ISSLTCoaxRefModelKit : ICalKit
    {
        /// <summary>Gets or sets the female model.</summary>
        ISSLTRefModel FemaleModel { get; set; }

        /// <summary>Gets or sets the kit id.</summary>
        CalKitConst.SSLTConnectorId KitId { get; set; }

        /// <summary>Gets or sets the male model.</summary>
        ISSLTRefModel MaleModel { get; set; }

        /// <summary>Restore factory coef.</summary>
        void RestoreFactoryCoef();
    }

    /// <summary>Public contract of the SSLT coax ref model kit collection.</summary>
    public interface ISSLTCoaxRefModelKitCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ISSLTCoaxRefModelKit this[CalKitConst.SSLTCoaxialConnectorId key] { get; set; }
    }

    /// <summary>Public contract of the SSLT connector.</summary>
    public interface ISSLTConnector
    {
        /// <summary>Gets the connector info.</summary>
        ISSLTRefModel ConnectorInfo { get; }

        /// <summary>Gets or sets the connector sex.</summary>
        ConnectorSex ConnectorSex { get; set; }

        /// <summary>Gets or sets the connector type.</summary>
        CalKitConst.SSLTConnectorId ConnectorType { get; set; }
    }

    /// <summary>Public contract of the SSLT microstrip ref model kit.</summary>
    public interface ISSLTMicrostripRefModelKit : ICalKit
    {
        /// <summary>Gets or sets the model.</summary>
        ISSLTRefModel Model { get; set; }

        /// <summary>Gets or sets the kit id.</summary>
        CalKitConst.SSLTConnectorId KitId { get; set; }
    }

    /// <summary>Public contract of the SSLT microstrip ref model kit collection.</summary>
    public interface ISSLTMicrostripRefModelKitCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ISSLTMicrostripRefModelKit this[CalKitConst.SSLTMicrostripConnectorId key] { get; set; }

        /// <summary>Gets the kits.</summary>
        IDictionary<CalKitConst.SSLTMicrostripConnectorId, ISSLTMicrostripRefModelKit> Kits { get; }

        /// <summary>Gets the count.</summary>
        int Count { get; }
    }

    /// <summary>Public contract of the SSLT ref model: the SSST ref model's shorts with two loads.</summary>
    public interface ISSLTRefModel : ISSSTRefModel
    {
        /// <summary>Gets or sets the load model1.</summary>
        ILoadModel LoadModel1 { get; set; }

        /// <summary>Gets or sets the load model2.</summary>
        ILoadModel LoadModel2 { get; set; }

        /// <summary>Gets or sets the sliding load min freq.</summary>
        double SlidingLoadMinFreq { get; set; }
    }

    /// <summary>Public contract of the SSLT wave guide kit.</summary>
    public interface ISSLTWaveGuideKit : ICalKit
    {
        /// <summary>Gets or sets the cut off freq.</summary>
        double CutOffFreq { get; set; }

        /// <summary>Gets or sets the dieletric.</summary>
        double Dieletric { get; set; }

        /// <summary>Gets or sets the kit id.</summary>
        CalKitConst.SSLTWaveGuideKitId KitId { get; set; }

        /// <summary>Gets or sets the load model.</summary>
        ISimplifiedLoadModel LoadModel { get; set; }

        /// <summary>Gets or sets the short1 offset length.</summary>
        double Short1OffsetLength { get; set; }

        /// <summary>Gets or sets the short2 offset length.</summary>
        double Short2OffsetLength { get; set; }

        /// <summary>Gets or sets the sliding load min freq.</summary>
        double SlidingLoadMinFreq { get; set; }

        /// <summary>Restore factory coef.</summary>
        void RestoreFactoryCoef();
    }

    /// <summary>Public contract of the SSLT wave guide kit collection.</summary>
    public interface ISSLTWaveGuideKitCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ISSLTWaveGuideKit this[CalKitConst.SSLTWaveGuideKitId key] { set; get; }

        /// <summary>Gets the kits.</summary>
        IDictionary<CalKitConst.SSLTWaveGuideKitId, ISSLTWaveGuideKit> Kits { get; }

        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ISSLTWaveGuideKit> GetEnumerator();
    }
}
