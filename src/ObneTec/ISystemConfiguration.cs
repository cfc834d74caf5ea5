using System;

namespace ObneTec
{
    /// <summary>
    /// The instrument's fixed configuration: model, ports, frequency and power limits, options and settings file values.
    /// </summary>
    public interface ISystemConfiguration
    {
        /// <summary>Raised when the serial number changes.</summary>
        event EventHandler SerialNumChangeEvent;
        /// <summary>Raised when the port connector changes.</summary>
        event EventHandler SystemPortConnectorChangeEvent;

        /// <summary>The serial number.</summary>
        string SerialNum { get; set; }
        /// <summary>The model.</summary>
        MTEnum.Model ModelType { get; }
        /// <summary>The instrument type.</summary>
        MTEnum.InstrumentType InstrumentType { get; }
        /// <summary>Whether the instrument is a 100K-point setup.</summary>
        bool Is100KSetup { get; }
        /// <summary>The software version.</summary>
        string VersionNumber { get; }
        /// <summary>The oldest version whose setups can be recalled.</summary>
        string LastBackwardCompatibleVersionNumber { get; }
        /// <summary>The signal processor's version.</summary>
        string DSPVersionNumber { get; }
        /// <summary>The options installed.</summary>
        IAvailableOptions OptionsAvailable { get; }
        /// <summary>The external test set.</summary>
        IExtTestSetInfo ExtTestSetInfo { get; }
        /// <summary>Whether the external ports test set is on.</summary>
        bool IsExternalPortsTestSetOn { get; }
        /// <summary>The number of ports with the external test set.</summary>
        int MaxPortsAvailableWithExtTestSetIntVal { get; }
        /// <summary>The port count with the external test set, as a port number bound.</summary>
        MTEnum.PortNumberEnum MaxPortAvailableWithExtTestSet { get; }
        /// <summary>The number of internal ports.</summary>
        int MaxInternalPortIntVal { get; }
        /// <summary>The internal port count, as a port number bound.</summary>
        MTEnum.PortNumberEnum MaxInternalPort { get; }
        /// <summary>The connector of the ports.</summary>
        MTEnum.SystemConnector PortsConnector { get; set; }
        /// <summary>The most points a sweep can have.</summary>
        int MaxNumPointAvailable { get; }
        /// <summary>The largest attenuation step.</summary>
        int MaxAttenuation { get; }
        /// <summary>The lowest source power.</summary>
        float MinSrcPower { get; }
        /// <summary>The highest source power.</summary>
        float MaxSrcPower { get; }
        /// <summary>The default source power.</summary>
        float DfltSrcPower { get; }
        /// <summary>The lowest source frequency.</summary>
        double LowSrcFreq { get; }
        /// <summary>The highest source frequency.</summary>
        double HighSrcFreq { get; }
        /// <summary>The lowest source frequency allowed with the margin.</summary>
        double LowSrcFreqFudge { get; }
        /// <summary>The highest source frequency allowed with the margin.</summary>
        double HighSrcFreqFudge { get; }
        /// <summary>The lowest receiver frequency.</summary>
        double LowRcvrFreq { get; }
        /// <summary>The highest receiver frequency.</summary>
        double HighRcvrFreq { get; }
        /// <summary>The lowest receiver frequency allowed with the margin.</summary>
        double LowRcvrFreqFudge { get; }
        /// <summary>The highest receiver frequency allowed with the margin.</summary>
        double HighRcvrFreqFudge { get; }
        /// <summary>The instrument settings password.</summary>
        string InstrumentSettingPassword { get; }
        /// <summary>The administrator password.</summary>
        string AdminPassword { get; }
        /// <summary>The first option key.</summary>
        string KeyOne { get; }
        /// <summary>The second option key.</summary>
        string KeyTwo { get; }
        /// <summary>The scramble string.</summary>
        string Scramble { get; }
        /// <summary>The option string.</summary>
        string OptionStr { get; }
    }
}
