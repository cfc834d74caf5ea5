// Interfaces of ObneTec.PostProcessing.Calibration: cal kit.
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the cal kit.</summary>
    public interface ICalKit
    {
        /// <summary>Gets or sets whether the kit is in use.</summary>
        bool InUse { get; set; }

        /// <summary>Gets or sets the label.</summary>
        string Label { get; set; }

        /// <summary>Gets or sets the model str.</summary>
        string ModelStr { get; set; }

        /// <summary>Gets or sets the serial number.</summary>
        string SerialNumber { get; set; }
    }

    /// <summary>Public contract of the cal kit access point.</summary>
    public interface ICalKitAccessPoint
    {
        /// <summary>Gets the AC coax kits.</summary>
        IACCoaxRefModelKitCollection ACCoaxKits { get; }

        /// <summary>Gets the AC microstrip kits.</summary>
        IACMicrostripRefModelKitCollection ACMicrostripKits { get; }

        /// <summary>Gets the AC wave guide kits.</summary>
        IACWaveGuideKitCollection ACWaveGuideKits { get; }

        /// <summary>Gets the GPC3 P5 kit.</summary>
        ISOLXCoaxRefModelKit GPC3P5Kit { get; }

        /// <summary>Gets the GPC7 kit.</summary>
        ISOLXCoaxRefModelKit GPC7Kit { get; }

        /// <summary>Gets the k conn kit.</summary>
        ISOLXCoaxRefModelKit KConnKit { get; }

        /// <summary>Gets the LRX wave guide kits.</summary>
        ILRXWaveGuideKitCollection LRXWaveGuideKits { get; }

        /// <summary>Gets the microstrip kits.</summary>
        IMicrostripKitCollection MicrostripKits { get; }

        /// <summary>Gets the n conn kit.</summary>
        ISOLXCoaxRefModelKit NConnKit { get; }

        /// <summary>Gets the SMA kit.</summary>
        ISOLXCoaxRefModelKit SMAKit { get; }

        /// <summary>Gets the SOLX coax kits.</summary>
        ISOLXCoaxRefModelKitCollection SOLXCoaxKits { get; }

        /// <summary>Gets the SOLX microstrip kits.</summary>
        ISOLXMicrostripRefModelKitCollection SOLXMicrostripKits { get; }

        /// <summary>Gets the SOLX wave guide kits.</summary>
        ISOLXWaveGuideKitCollection SOLXWaveGuideKits { get; }

        /// <summary>Gets the SSLT coax kits.</summary>
        ISSLTCoaxRefModelKitCollection SSLTCoaxKits { get; }

        /// <summary>Gets the SSLT microstrip kits.</summary>
        ISSLTMicrostripRefModelKitCollection SSLTMicrostripKits { get; }

        /// <summary>Gets the SSLT wave guide kits.</summary>
        ISSLTWaveGuideKitCollection SSLTWaveGuideKits { get; }

        /// <summary>Gets the SSST coax kits.</summary>
        ISSSTCoaxRefModelKitCollection SSSTCoaxKits { get; }

        /// <summary>Gets the SSST microstrip kits.</summary>
        ISSSTMicrostripRefModelKitCollection SSSTMicrostripKits { get; }

        /// <summary>Gets the SSST wave guide kits.</summary>
        ISSSTWaveGuideKitCollection SSSTWaveGuideKits { get; }

        /// <summary>Gets the seven sixteen kit.</summary>
        ISOLXCoaxRefModelKit SevenSixteenKit { get; }

        /// <summary>Gets the TNC kit.</summary>
        ISOLXCoaxRefModelKit TNCKit { get; }

        /// <summary>Gets the two point four kit.</summary>
        ISOLXCoaxRefModelKit TwoPointFourKit { get; }

        /// <summary>Gets the v conn kit.</summary>
        ISOLXCoaxRefModelKit VConnKit { get; }

        /// <summary>Gets the W1 kit.</summary>
        IW1Kit W1Kit { get; }

        /// <summary>Gets the mil kit10.</summary>
        IMicroStripKit MilKit10 { get; }

        /// <summary>Gets the mil kit15.</summary>
        IMicroStripKit MilKit15 { get; }

        /// <summary>Gets the mil kit25.</summary>
        IMicroStripKit MilKit25 { get; }

        /// <summary>Gets the n conn75 kit.</summary>
        ISOLXCoaxRefModelKit NConn75Kit { get; }

        /// <summary>Gets the cal kit file reader writer.</summary>
        ICalKitFileReaderWriter CalKitFileReaderWriter { get; }
    }

    /// <summary>Public contract of the cal kit file reader writer.</summary>
    public interface ICalKitFileReaderWriter
    {
        /// <summary>Writes a SOLX kit's coefficients to a CCF file.</summary>
        void WriteSOLXKitFileFromMT(CalKitConst.SOLXConnectorId SOLXId, string filename);

        /// <summary>Writes an SSLT kit's coefficients to a CCF file.</summary>
        void WriteSSLTKitFileFromMT(CalKitConst.SSLTConnectorId SSLTId, string filename);

        /// <summary>Writes an SSST kit's coefficients to a CCF file.</summary>
        void WriteSSSTKitFileFromMT(CalKitConst.SSSTConnectorId SSSTId, string filename);

        /// <summary>Reads a SOLX kit's CCF file into the kit, both sexes.</summary>
        void ReadXMLFileSOLXToUD(string filename, CalKitConst.SOLXConnectorId SOLXId);

        /// <summary>Reads an SSLT kit's CCF file into the kit, both sexes.</summary>
        void ReadXMLFileSSLTToUD(string filename, CalKitConst.SSLTConnectorId SSLTId);

        /// <summary>Reads an SSST kit's CCF file into the kit, both sexes.</summary>
        void ReadXMLFileSSSTToUD(string filename, CalKitConst.SSSTConnectorId SSSTId);
    }
}
