/*
 * Moves calibration-kit coefficients between files and the kit store reached through
 * SysCtrl.CalKitAccess, in both directions. The XML read path first pulls the connType attribute
 * to pick a connector id, then hands the file to a per-family reader. Each per-family reader opens
 * its own XmlTextReader and walks named elements strictly forward through the update helpers. The
 * binary path scans a folder for KIT_INFO files and decodes each file's three-letter extension
 * into a kit, a connector sex and a standard type, stored in fields. loadBinaryDataToModel then
 * reads that file's fixed layout into the chosen model. The writers emit the same element layout,
 * and the read and write helpers all work through the LoadModel, ShortModel and OpenModel
 * properties, so each caller sets the relevant property just before calling a helper.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.CompilerServices;
using ObneTec;
using System.Windows.Forms;
using ObneTec.VNAException;
using ObneTec.PostProcessing.Calibration;
using ConnetorId = ObneTec.PostProcessing.Calibration.CalKitConst.ConnetorId;
using ModelEnum = ObneTec.PostProcessing.Calibration.CalKitConst.ModelEnum;

namespace VallaLio.Impl.PostProcessing.Calibration {
    /// <summary>
    /// Holds per-call state in fields: the connector id, sex and standard type decoded from a
    /// binary file name, the kit models selected for it, and the current load, short and open
    /// targets for the helpers. One instance is therefore not meant to process two files at the
    /// same time.
    /// </summary>
    internal class CalKitFileReaderWriter : MTObjectsWithSystemControl, ObneTec.PostProcessing.Calibration.ICalKitFileReaderWriter {
        /// <summary>
        /// Text of the XML comment that WriteSlidingLoadBreakPointFreq writes just before the
        /// breakpoint element.
        /// </summary>
        private const string BreakPointComment = "Sliding Load BreakPoint freq is in Hz";
        /// <summary>
        /// Element name shared by the breakpoint writer and reader; ReadSlidingLoadBreakPointFreq
        /// stops scanning as soon as it meets an element with this exact name.
        /// </summary>
        private const string BreakPoint = "SlidingLoadBreakPoint";

        /// <summary>
        /// Receives the exception caught in several methods just before they throw a replacement
        /// whose message holds only a short context string, so the original cause is kept here.
        /// </summary>
        private Exception exx;
        /// <summary>
        /// Current load target. The load, short and open fields act as working slots: the read and
        /// write helpers use whatever model the caller last assigned through the matching property.
        /// </summary>
        ILoadModel loadModel;
        IShortModel shortModel;
        IOpenModel openModel;
        /// <summary>
        /// Set by readBinaryFileExt from the file extension and consumed by loadBinaryDataToModel,
        /// so the two must run in that order for the same file.
        /// </summary>
        ISOLXCoaxRefModelKit solxModel;
        ISSSTCoaxRefModelKit ssstModel;

        /// <summary>
        /// Backing delegate for BinaryFileCountEvent; readAllBinaryFiles invokes it with the number
        /// of files loaded when the system is not under NI device control.
        /// </summary>
        private EventHandler<ObneTec.OneParamEventArg<int>> be;
        public event EventHandler<ObneTec.OneParamEventArg<int>> BinaryFileCountEvent {
            // Synchronized makes add and remove lock the instance, so two threads subscribing at
            // once cannot lose a handler in the read-modify-write of the delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { be += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { be -= value; }
        }


        // Constructor
        public CalKitFileReaderWriter(ISystemControl sysCtrl) : base(sysCtrl) {
        }

        // Properties
        MTEnum.ConnectorSex connectorSex = MTEnum.ConnectorSex.MALE;
        /// <summary>
        /// Sex of the standard currently being loaded; readBinaryFileExt sets it from the second
        /// extension letter, and loadBinaryDataToModel takes the male branch for anything that is
        /// not FEMALE.
        /// </summary>
        public MTEnum.ConnectorSex ConnectorSex {
            get { return connectorSex; }
            set { this.connectorSex = value; }
        }

        ModelEnum model = ModelEnum.SHORT;
        /// <summary>
        /// Standard type decoded from the third extension letter; it selects the branch in
        /// loadBinaryDataToModel and defaults to SHORT.
        /// </summary>
        public ModelEnum Model {
            get { return this.model; }
            set { this.model = value; }
        }

        /// <summary>
        /// Connector id of the last file handled, set by both the XML header read and the binary
        /// extension decode.
        /// </summary>
        private CalKitConst.ConnetorId connectorId;
        public CalKitConst.ConnetorId ConnectorId {
            get { return this.connectorId; }
            set { this.connectorId = value; }
        }

        private string connectorIdStr;
        /// <summary>
        /// Raw connType attribute text from the last XML header read, kept even when it matches no
        /// known connector.
        /// </summary>
        public string ConnectorIdStr {
            get { return this.connectorIdStr; }
            set { this.connectorIdStr = value; }
        }
        /// <summary>
        /// Assign this before calling updateLoadModel or writeLoadModel, since both read and write
        /// through it instead of taking the model as an argument.
        /// </summary>
        public ILoadModel LoadModel {
            get { return this.loadModel; }
            set { this.loadModel = value; }
        }

        public IShortModel ShortModel {
            get { return this.shortModel; }
            set { this.shortModel = value; }
        }

        public IOpenModel OpenModel {
            get { return this.openModel; }
            set { this.openModel = value; }
        }

        /// <summary>
        /// Opens the file twice: once to read only the header, then again from the start to load
        /// the data for the connector found there. Errors from either step reach the caller as
        /// VNAArgumentException.
        /// </summary>
        public void readSingleXMLFile(string filename) {
            try {
                //Find out the connector type
                this.ConnectorId = readXMLConnectorType(filename);

                // after readXMLConnectorType, we know what calkit we should read from the XML file
                loadXMLDataIntoKit(filename, this.ConnectorId);
            }
            catch (VNAArgumentException except) {
                throw except;
            }
        }

        // Read XML connector Type
        public CalKitConst.ConnetorId readXMLConnectorType(string filename) {
            // The reader is closed in finally, so the file is released whether the header parse
            // succeeds or not.
            XmlTextReader reader = new XmlTextReader(filename);
            // With no resolver, external DTDs or entities referenced by the file are not fetched.
            reader.XmlResolver = null;

            try {
                // Moves to the root CalKit element; if none exists the reader ends at EOF, and the
                // positional GetAttribute below throws, which surfaces as the InvalidCalKitHeader
                // error.
                reader.ReadToFollowing("CalKit");
                // Attributes are read by position, so connType must stay the third attribute; the
                // writers emit model, serialNum, connType in that order.
                this.ConnectorIdStr = reader.GetAttribute(2);
                switch (this.ConnectorIdStr) {
                    case "SMA":
                        this.ConnectorId = ConnetorId.SMA;
                        break;
                    case "GPC-3.5":
                        this.ConnectorId = ConnetorId.GPC3POINT5;
                        break;
                    case "2.4 mm":
                        this.ConnectorId = ConnetorId.TWOPOINTFOUR;
                        break; 
                    case "TNC":
                        this.ConnectorId = ConnetorId.TNC;
                        break;
                    case "7/16":
                        this.ConnectorId = ConnetorId.SEVEN_OVER_SIXTEEN;
                        break;
                    case "N-Conn(75)":
                        this.ConnectorId = CalKitConst.ConnetorId.N75;
                        break;
                    case "GPC-7":
                        this.ConnectorId = ConnetorId.GPC7;
                        break;
                    case "K-Conn":
                        this.ConnectorId = ConnetorId.K;
                        break;
                    case "N-Conn":
                        this.ConnectorId = ConnetorId.N;
                        break;
                    case "V-Conn":
                        this.ConnectorId = CalKitConst.ConnetorId.V;
                        break;
                    case "WR10":
                        this.ConnectorId = ConnetorId.WR90;
                        break;
                    case "WR12":
                        this.ConnectorId = ConnetorId.WR112;
                        break;
                    case "WR15":
                        this.ConnectorId = ConnetorId.WR137;
                        break;
                    case "W1-Conn":
                        this.ConnectorId = ConnetorId.W1;
                        break;
                    // Any unlisted text, including a missing attribute, becomes LIGHTNING.
                    // loadXMLDataIntoKit has no LIGHTNING case, so such a file then fails with
                    // "Connector Type Not Recognized."
                    default:
                        this.ConnectorId = ConnetorId.LIGHTNING;
                        break;
                }
            }
            catch (Exception ex) {
                this.exx = ex;
                throw new VNAArgumentException(ExceptionEnum.InvalidCalKitHeader, "Fail to read: connType", "Read Error");
            }
            finally {
                reader.Close();
            }

            // The id is both stored in the property and returned, and readSingleXMLFile relies on
            // the stored copy.
            return this.ConnectorId;
        }

        // Read XML Serial Numer
        public string readXMLSerialNumber(string filename) {
            string serialNum;
            XmlTextReader reader = new XmlTextReader(filename);
            reader.XmlResolver = null;

            try {
                reader.ReadToFollowing("CalKit");
                // serialNum is the second CalKit attribute, matching the writers' attribute order.
                serialNum = reader.GetAttribute(1);	
            }
            catch (Exception ex) {
                this.exx = ex;
                throw new VNAArgumentException(ExceptionEnum.InvalidCalKitHeader, "Fail to read: serialNum", "Read Error");
            }
            finally {
                reader.Close();
            }

            return serialNum;
        }


        // Load XML data Into MT calibrationKits
        public void loadXMLDataIntoKit(string filename, CalKitConst.ConnetorId connectorId) {
            // Chooses the reader family by connector id: the listed coaxial ids fill both sexes of
            // a SOLX kit, the three waveguide ids fill an SSLT waveguide kit, and W1 fills the
            // paired SOLX and SSST W1 kits.
            try {
                switch (connectorId) {
                    case CalKitConst.ConnetorId.TWOPOINTFOUR:
                    case CalKitConst.ConnetorId.GPC3POINT5:
                    case CalKitConst.ConnetorId.K:
                    case CalKitConst.ConnetorId.N:
                    case CalKitConst.ConnetorId.SMA:
                    case CalKitConst.ConnetorId.TNC:   
                    case CalKitConst.ConnetorId.V:                   
                    case CalKitConst.ConnetorId.SEVEN_OVER_SIXTEEN:
                    case CalKitConst.ConnetorId.GPC7:
                    case CalKitConst.ConnetorId.N75:
                        ReadXMLFileSOLXToUD(filename, decodeConnectorIdSOLX(connectorId));
                        break;
                    case CalKitConst.ConnetorId.WR90:
                    case CalKitConst.ConnetorId.WR112:
                    case CalKitConst.ConnetorId.WR137:
                        ReadXMLFileWaveguideSSLT(filename, decodeConnectorIdWaveguideSSLT(connectorId));
                        break;
                    case CalKitConst.ConnetorId.W1:
                        ReadXMLFileW1(filename);
                        break;
                    default:
                        throw new Exception("Connector Type Not Recognized.");
                }

                // The completion message is sent only after the selected reader returns, so a
                // failed read produces no message.
                SysCtrl.InformClientOfDisplayMessage("Install Completed", MTEnum.DisplayInfoType.MSG_TYPE_MSG);
            }
            catch (Exception ex) {
                // Every failure is rewrapped with the inner message appended, for example "Fail to
                // read: MaleDevices, BBLoad2" when the male section lacks its second load.
                throw new VNAArgumentException(ExceptionEnum.InvalidCalKitHeader, "Fail to read: " + ex.Message, "Read Error");
            }
        }

        // Load XML data into MT calibration kit -- Factory Install
        public void readSingleXMLFile(string filename,
                                      string kitLabel, 
                                      MTEnum.LineType lineType,
                                      MTEnum.CalMethod calMethod,
                                      CalKitConst.ConnetorId connectorId,
                                      bool bInUse) {
            // Factory-install variant: the caller supplies the line type, calibration method and
            // connector instead of having them read from the file. The kit label and in-use flag
            // are set only after the read succeeds, because an exception skips those assignments.
            try {
                switch (lineType) {
                    case MTEnum.LineType.COAXIAL:
                    case MTEnum.LineType.NON_DISPERSIVE:
                        {
                            switch (calMethod) {
                                case MTEnum.CalMethod.SOLT:
                                case MTEnum.CalMethod.SOLR:
                                    {
                                        CalKitConst.SOLXConnectorId SOLXId = decodeConnectorIdSOLX(connectorId);
                                        ReadXMLFileSOLXToUD(filename, SOLXId);

                                        // The label and in-use flag are assigned on the same SOLX
                                        // kit entry that ReadXMLFileSOLXToUD just filled, looked
                                        // up again by the decoded id.
                                        SysCtrl.CalKitAccess.SOLXCoaxKits[SOLXId].Label = kitLabel;
                                        SysCtrl.CalKitAccess.SOLXCoaxKits[SOLXId].InUse = bInUse;
                                    }
                                    break;
                                case MTEnum.CalMethod.SSLT:
                                    {
                                        CalKitConst.SSLTConnectorId SSLTId = decodeConnectorIdSSLT(connectorId);
                                        ReadXMLFileSSLTToUD(filename, SSLTId);

                                        SysCtrl.CalKitAccess.SSLTCoaxKits[SSLTId].Label = kitLabel;
                                        SysCtrl.CalKitAccess.SSLTCoaxKits[SSLTId].InUse = bInUse;
                                    }
                                    break;
                                case MTEnum.CalMethod.SSST:
                                    {
                                        CalKitConst.SSSTConnectorId SSSTId = decodeConnectorIdSSST(connectorId);
                                        ReadXMLFileSSSTToUD(filename, SSSTId);

                                        SysCtrl.CalKitAccess.SSSTCoaxKits[SSSTId].Label = kitLabel;
                                        SysCtrl.CalKitAccess.SSSTCoaxKits[SSSTId].InUse = bInUse;
                                    }
                                    break;
                                default:
                                    throw new Exception("CalMethod Not Supported");
                            } //switch calMethod
                        }//case COAXIAL
                        break;
                    case MTEnum.LineType.WAVEGUIDE:
                        {
                            switch (calMethod) {
                                case MTEnum.CalMethod.SSLT: {
                                        CalKitConst.SSLTWaveGuideKitId SSLTWaveguideId = decodeConnectorIdWaveguideSSLT(connectorId);
                                        ReadXMLFileWaveguideSSLT(filename, SSLTWaveguideId);
                                        SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].Label = kitLabel;
                                        SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].InUse = bInUse;
                                    }
                                    break;
                                default:
                                    throw new Exception("CalMethod Not Supported");
                            }//switch calMethod

                        }//case WAVEGUIDE
                        break;

                    default:
                        throw new Exception("LineType Not Supported");
                }//switch

                SysCtrl.InformClientOfDisplayMessage("Install Completed", MTEnum.DisplayInfoType.MSG_TYPE_MSG);

            }//try
            catch (Exception ex) {
                throw new VNAArgumentException(ExceptionEnum.InvalidCalKitHeader, "Fail to read: " + ex.Message, "Read Error");
            }
        }

        // ReadXMLFile for different types of KIT
        public void ReadXMLFileSOLXToUD(string filename, CalKitConst.SOLXConnectorId SOLXId) {
            // Reads the file once per sex, and each pass opens a fresh reader so the female pass
            // scans from the CalKit element again.
            ReadSOLXKitFileIntoMT(filename, SOLXId, MTEnum.ConnectorSex.MALE);
            // For GPC-7 a single pass is enough, because ReadSOLXKitFileIntoMT turns a GPC-7
            // header into NEUTRAL and reads the one "Devices" section into the male model.
            if (SOLXId != CalKitConst.SOLXConnectorId.GPC7) { // GPC-7 is a sexless kit, we only want to read in 1 file
                ReadSOLXKitFileIntoMT(filename, SOLXId, MTEnum.ConnectorSex.FEMALE);
            }
        }
        public void ReadXMLFileSSLTToUD(string filename, CalKitConst.SSLTConnectorId SSLTId) {
            ReadSSLTKitFileIntoMT(filename, SSLTId, MTEnum.ConnectorSex.MALE);
            ReadSSLTKitFileIntoMT(filename, SSLTId, MTEnum.ConnectorSex.FEMALE);
        }
        public void ReadXMLFileSSSTToUD(string filename, CalKitConst.SSSTConnectorId SSSTId) {
            ReadSSSTKitFileIntoMT(filename, SSSTId, MTEnum.ConnectorSex.MALE);
            ReadSSSTKitFileIntoMT(filename, SSSTId, MTEnum.ConnectorSex.FEMALE);
        }
        public void ReadXMLFileW1(string filename) {
            ReadW1KitFileIntoMT(filename, MTEnum.ConnectorSex.MALE);
            ReadW1KitFileIntoMT(filename, MTEnum.ConnectorSex.FEMALE);
        }
        public void ReadXMLFileWaveguideSSLT(string filename, CalKitConst.SSLTWaveGuideKitId SSLTWaveguideId) {
            ReadSSLTWaveguideFileIntoMT(filename, SSLTWaveguideId);
        }

        // Read from .CCF to calibratiuon module
        public void ReadSOLXKitFileIntoMT(string filename, CalKitConst.SOLXConnectorId SOLXId,
                                                        MTEnum.ConnectorSex connectorSex) {
            bool isW1Kit = false;
            bool isSMA = false;

            // Each call creates its own reader positioned on CalKit, so the section search that
            // follows starts from the top of the document.
            XmlTextReader reader = new XmlTextReader(filename);
            reader.XmlResolver = null;
            reader.ReadToFollowing("CalKit");
            // The connType text sets the parsing flags: W1 skips the second broadband load, and
            // SMA adds a trailing OffsetAngle element.
            if (reader.GetAttribute(2) == "W1-Conn") {
                isW1Kit = true;
            }
            else if (reader.GetAttribute(2) == "SMA") {
                isSMA = true;
            }
            else if (reader.GetAttribute(2) == "GPC-7") {
                // NEUTRAL overrides whatever sex the caller asked for, so the GPC-7 data always
                // lands in MaleModel under the "Devices" section.
                connectorSex = MTEnum.ConnectorSex.NEUTRAL;  // GPC-7 is a sexless kit
            }
            // The kit serial number is rewritten on every pass; both sexes read the same
            // attribute, so the value does not change.
            SysCtrl.CalKitAccess.SOLXCoaxKits[SOLXId].SerialNumber = reader.GetAttribute(1);
            if (connectorSex == MTEnum.ConnectorSex.FEMALE) {
                ISOLXRefModel solxModel = SysCtrl.CalKitAccess.SOLXCoaxKits[SOLXId].FemaleModel;
                updateISOLXModel(solxModel, "FemaleDevices", reader, isW1Kit, isSMA, filename);
            }
            else if (connectorSex == MTEnum.ConnectorSex.MALE) {
                ISOLXRefModel solxModel = SysCtrl.CalKitAccess.SOLXCoaxKits[SOLXId].MaleModel;
                updateISOLXModel(solxModel, "MaleDevices", reader, isW1Kit, isSMA, filename);
            }
            else {  // NEUTRAL
                ISOLXRefModel solxModel = SysCtrl.CalKitAccess.SOLXCoaxKits[SOLXId].MaleModel;
                updateISOLXModel(solxModel, "Devices", reader, isW1Kit, isSMA, filename);
            }
        }
        public void ReadSSLTKitFileIntoMT(string filename, CalKitConst.SSLTConnectorId SSLTId,
                                                        MTEnum.ConnectorSex connectorSex) {
            bool isW1Kit = false;

            XmlTextReader reader = new XmlTextReader(filename);
            reader.XmlResolver = null;
            reader.ReadToFollowing("CalKit");
            if (reader.GetAttribute(2) == "W1-Conn") {
                isW1Kit = true;
            }
            SysCtrl.CalKitAccess.SSLTCoaxKits[SSLTId].SerialNumber = reader.GetAttribute(1);
            // Any sex other than MALE, NEUTRAL included, is read from the FemaleDevices section
            // into the female model.
            if (connectorSex == MTEnum.ConnectorSex.MALE) {
                ISSLTRefModel ssltModel = SysCtrl.CalKitAccess.SSLTCoaxKits[SSLTId].MaleModel;
                updateISSLTModel(ssltModel, "MaleDevices", reader, isW1Kit, filename);
            }
            else {
                ISSLTRefModel ssltModel = SysCtrl.CalKitAccess.SSLTCoaxKits[SSLTId].FemaleModel;
                updateISSLTModel(ssltModel, "FemaleDevices", reader, isW1Kit, filename);
            }
        }
        public void ReadSSSTKitFileIntoMT(string filename, CalKitConst.SSSTConnectorId SSSTId,
                                                        MTEnum.ConnectorSex connectorSex) {
            XmlTextReader reader = new XmlTextReader(filename);
            reader.XmlResolver = null;
            reader.ReadToFollowing("CalKit");

            SysCtrl.CalKitAccess.SSSTCoaxKits[SSSTId].SerialNumber = reader.GetAttribute(1);
            if (connectorSex == MTEnum.ConnectorSex.MALE) {
                ISSSTRefModel ssstModel = SysCtrl.CalKitAccess.SSSTCoaxKits[SSSTId].MaleModel;
                updateISSSTModel(ssstModel, "MaleDevices", reader);
            }
            else {
                ISSSTRefModel ssstModel = SysCtrl.CalKitAccess.SSSTCoaxKits[SSSTId].FemaleModel;
                updateISSSTModel(ssstModel, "FemaleDevices", reader);
            }
        }
        public void ReadW1KitFileIntoMT(string filename, MTEnum.ConnectorSex connectorSex) {
            XmlTextReader reader = new XmlTextReader(filename);
            reader.XmlResolver = null;
            reader.ReadToFollowing("CalKit");

            // A W1 file carries both SOLX and SSST data, so the same header serial number is
            // written to both W1 kit entries.
            SysCtrl.CalKitAccess.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.W1].SerialNumber = reader.GetAttribute(1);
            SysCtrl.CalKitAccess.SSSTCoaxKits[CalKitConst.SSSTCoaxialConnectorId.W1].SerialNumber = reader.GetAttribute(1);

            if (connectorSex == MTEnum.ConnectorSex.MALE) {
                ISOLXRefModel solxModel = SysCtrl.CalKitAccess.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.W1].MaleModel;
                ISSSTRefModel ssstModel = SysCtrl.CalKitAccess.SSSTCoaxKits[CalKitConst.SSSTCoaxialConnectorId.W1].MaleModel;
                updateW1Model(solxModel, ssstModel, "MaleDevices", reader, filename);
            }
            else {
                ISOLXRefModel solxModel = SysCtrl.CalKitAccess.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.W1].FemaleModel;
                ISSSTRefModel ssstModel = SysCtrl.CalKitAccess.SSSTCoaxKits[CalKitConst.SSSTCoaxialConnectorId.W1].FemaleModel;
                updateW1Model(solxModel, ssstModel, "FemaleDevices", reader, filename);
            }
        }
        /// <summary>
        /// Fills one waveguide kit by seeking elements in a fixed forward order: CutOffFreq, then
        /// Load with Resistance and Inductance, then OffsetLength1 and OffsetLength2, the same
        /// order WriteSSLTWaveguideFileFromMT writes.
        /// </summary>
        public void ReadSSLTWaveguideFileIntoMT(string filename, CalKitConst.SSLTWaveGuideKitId SSLTWaveguideId) {
            XmlTextReader reader = new XmlTextReader(filename);
            reader.XmlResolver = null;
            // searchString always names the element currently sought, so the exception thrown on
            // failure names it; a missing Inductance gives the message "Inductance".
            string searchString = "CalKit";

            try {
                reader.ReadToFollowing(searchString);
                SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].SerialNumber = reader.GetAttribute(1);

                searchString = "CutOffFreq";
                // When ReadToFollowing finds no such element the reader sits at EOF and
                // ReadElementContentAsDouble throws, so a missing value fails the load instead of
                // leaving the old value in place.
                reader.ReadToFollowing(searchString);
                SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].CutOffFreq =
                    (double)reader.ReadElementContentAsDouble();

                searchString = "Load";
                reader.ReadToFollowing(searchString);
                searchString = "Resistance";
                reader.ReadToFollowing(searchString);
                SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].LoadModel.Resistance =
                    (double)(reader.ReadElementContentAsDouble());

                searchString = "Inductance";
                reader.ReadToFollowing(searchString);
                SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].LoadModel.Inductance =
                    (double)(reader.ReadElementContentAsDouble());

                searchString = "OffsetLength1";
                reader.ReadToFollowing(searchString);
                SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].Short1OffsetLength =
                    (double)(reader.ReadElementContentAsDouble());

                searchString = "OffsetLength2";
                reader.ReadToFollowing(searchString);
                SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].Short2OffsetLength =
                    (double)(reader.ReadElementContentAsDouble());

            }//try
            catch (Exception ex) { 
                this.exx = ex; 
                throw new Exception(searchString);
            }
        }

        // helper functions for readSingleXMLFile
        private void updateISOLXModel(ISOLXRefModel solxModel, string searchString, 
                                       XmlTextReader reader, bool isW1Kit, bool isSMA,
                                       string fileName) {
            try {
                // Positions the reader on the section start. The child searches that follow are
                // not limited to the section, so they rely on the elements appearing in exactly
                // the order the writer emits them.
                reader.ReadToFollowing(searchString);
                // The breakpoint is read through a separate reader opened on the same file, so
                // this reader's position is untouched; the model's current value is the fallback
                // when no breakpoint element is found.
                double breakPointVal = ReadSlidingLoadBreakPointFreq(fileName, solxModel.SlidingLoadMinFreq, searchString);
                solxModel.SlidingLoadMinFreq = breakPointVal;

                // The target must be assigned before updateLoadModel runs, because that helper
                // writes through the LoadModel property.
                this.LoadModel = solxModel.LoadModel1;
                updateLoadModel("BBLoad1", reader);
                // W1 sections contain one broadband load, so skipping this search keeps the Short
                // search from passing over the Short element.
                if (isW1Kit == false) { // no BBLoad2 for W1
                    this.LoadModel = solxModel.LoadModel2;
                    updateLoadModel("BBLoad2", reader);
                }
                this.ShortModel = solxModel.ShortModel;
                updateShortModel("Short", reader);
                this.OpenModel = solxModel.OpenModel;
                updateOpenModel("Open", reader);
                // Only SMA files carry OffsetAngle after the Open element, and the value goes to
                // the sex model's ShortAngle.
                if (isSMA) { // SMA Kit has shortAngle
                    reader.ReadToFollowing("OffsetAngle");
                    solxModel.ShortAngle = (double)(reader.ReadElementContentAsDouble());
                }
            }
            catch (Exception ex) {
                // The section name is prefixed to the inner message, which the update helpers set
                // to the name of the failed element, for example "FemaleDevices, Short".
                throw new Exception(searchString + ", " + ex.Message);
            }
        }
        private void updateISSLTModel(ISSLTRefModel ssltModel, string searchString,
                                        XmlTextReader reader, bool isW1Kit, string fileName) {
            try {
                // Same pattern as the SOLX helper, except that two offset shorts follow the loads
                // in place of one short and one open.
                reader.ReadToFollowing(searchString);
                double breakPointVal = ReadSlidingLoadBreakPointFreq(fileName, ssltModel.SlidingLoadMinFreq, searchString);
                ssltModel.SlidingLoadMinFreq = breakPointVal;

                this.LoadModel = ssltModel.LoadModel1;
                updateLoadModel("BBLoad1", reader);
                if (isW1Kit == false) { // no BBLoad2 for W1
                    this.LoadModel = ssltModel.LoadModel2;
                    updateLoadModel("BBLoad2", reader);
                }
                this.ShortModel = ssltModel.ShortsModel[0];
                updateShortModel("OffsetShort1", reader);
                this.ShortModel = ssltModel.ShortsModel[1];
                updateShortModel("OffsetShort2", reader);
            }
            catch (Exception ex) {
                throw new Exception(searchString + ", " + ex.Message);
            }
        }
        private void updateISSSTModel(ISSSTRefModel ssstModel, string searchString,
                                       XmlTextReader reader) {
            try {
                // SSST sections have no breakpoint or load, only three offset shorts, which fill
                // ShortsModel indices 0 to 2 in order.
                reader.ReadToFollowing(searchString);
                this.ShortModel = ssstModel.ShortsModel[0];
                updateShortModel("OffsetShort1", reader);
                this.ShortModel = ssstModel.ShortsModel[1];
                updateShortModel("OffsetShort2", reader);
                this.ShortModel = ssstModel.ShortsModel[2];
                updateShortModel("OffsetShort3", reader);
            }
            catch (Exception ex) {
                throw new Exception(searchString + ", " + ex.Message);
            }
        }
        private void updateW1Model(ISOLXRefModel solxModel, ISSSTRefModel ssstModel, string searchString,
                                    XmlTextReader reader, string fileName) {
            try {
                // W1 layout in reading order: breakpoint, one broadband load, Short, Open, then
                // three offset shorts. The first four go to the SOLX model and the offset shorts
                // to the SSST model, matching writeW1KitMorF.
                reader.ReadToFollowing(searchString);
                double breakPointVal = ReadSlidingLoadBreakPointFreq(fileName, solxModel.SlidingLoadMinFreq, searchString);
                solxModel.SlidingLoadMinFreq = breakPointVal;

                this.LoadModel = solxModel.LoadModel1;
                updateLoadModel("BBLoad1", reader);

                this.ShortModel = solxModel.ShortModel;
                updateShortModel("Short", reader);

                this.OpenModel = solxModel.OpenModel;
                updateOpenModel("Open", reader);

                this.ShortModel = ssstModel.ShortsModel[0];
                updateShortModel("OffsetShort1", reader);

                this.ShortModel = ssstModel.ShortsModel[1];
                updateShortModel("OffsetShort2", reader);

                this.ShortModel = ssstModel.ShortsModel[2];
                updateShortModel("OffsetShort3", reader);

            }
            catch (Exception ex) { 
                throw new Exception(searchString + ", " + ex.Message);
            }
        }
        /// <summary>
        /// Reads one load element's fields in the fixed order writeLoadModel uses. Each search
        /// continues from the previous one, so reordering either method breaks the pairing.
        /// </summary>
        private void updateLoadModel(string searchString, XmlTextReader reader) {
            try {
                reader.ReadToFollowing(searchString);
                // serialNum is the only attribute the writer puts on the element, so position 0
                // selects it.
                this.LoadModel.SerialNumber = reader.GetAttribute(0);

                // Load Parameter
                reader.ReadToFollowing("Resistance");
                this.LoadModel.Resistance = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("Impedance");
                this.LoadModel.LineImped = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("length0");
                this.LoadModel.Length = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("length1");
                this.LoadModel.Length1 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("length2");
                this.LoadModel.Length2 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("length3");
                this.LoadModel.Length3 = (double)(reader.ReadElementContentAsDouble());

                // C0 is stored in Capacitance rather than a Capacitance0 property, mirroring
                // writeLoadModel, which writes Capacitance under C0.
                reader.ReadToFollowing("C0");
                this.LoadModel.Capacitance = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("C1");
                this.LoadModel.Capacitance1 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("C2");
                this.LoadModel.Capacitance2 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("C3");
                this.LoadModel.Capacitance3 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("L0");
                this.LoadModel.Inductance0 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("L1");
                this.LoadModel.Inductance1 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("L2");
                this.LoadModel.Inductance2 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("L3");
                this.LoadModel.Inductance3 = (double)(reader.ReadElementContentAsDouble());
            }
            catch (Exception ex) { 
                this.exx = ex;
                // Only the element name travels in the new exception; the original error is kept
                // in exx.
                throw new Exception(searchString);
            }
        }
        private void updateOpenModel(string searchString, XmlTextReader reader) {
            try {
                // Like the short reader, searching from the named Open element first keeps C0 and
                // OffsetLength from matching values that belong to an earlier element.
                reader.ReadToFollowing(searchString);
                this.OpenModel.SerialNumber = reader.GetAttribute(0);

                reader.ReadToFollowing("C0");
                this.OpenModel.Capacitance0 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("C1");
                this.OpenModel.Capacitance1 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("C2");
                this.OpenModel.Capacitance2 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("C3");
                this.OpenModel.Capacitance3 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("OffsetLength");
                this.OpenModel.Length = (double)(reader.ReadElementContentAsDouble());
            }
            catch (Exception ex) { 
                this.exx = ex;
                throw new Exception(searchString);
            }
        }
        private void updateShortModel(string searchString, XmlTextReader reader) {
            try {
                // Positioning on the named short first matters because L0 to L3 also occur inside
                // the load elements; without it the load's inductances could be read as the
                // short's.
                reader.ReadToFollowing(searchString);
                this.ShortModel.SerialNumber = reader.GetAttribute(0);

                reader.ReadToFollowing("L0");
                this.ShortModel.Inductance0 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("L1");
                this.ShortModel.Inductance1 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("L2");
                this.ShortModel.Inductance2 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("L3");
                this.ShortModel.Inductance3 = (double)(reader.ReadElementContentAsDouble());

                reader.ReadToFollowing("OffsetLength");
                this.ShortModel.Length = (double)(reader.ReadElementContentAsDouble());
            }
            catch (Exception ex) { 
                this.exx = ex;
                throw new Exception(searchString);
            }
        }
        

        // Read Calibration Kit from .cal through Middle Tier
        public void readAllBinaryFiles(string filePath, CalKitConst.ConnetorId enumConnectorId) {
            // Scans only the top level of the folder, loads every file whose bare name starts with
            // KIT_INFO, and counts them. The count is reported in finally, so a failure still
            // reports how many files loaded before it.
            string[] allFiles = Directory.GetFiles(filePath);
            string[] singleWord;
            string[] wordFragment;
            int nFile = 0;

             try {
                 foreach (string file in allFiles) {
                    // The path is cut at backslashes and then colons to get the bare name;
                    // "C:\kits\KIT_INFO.KFS" gives "KIT_INFO.KFS".
                    singleWord = file.Split(@"\".ToCharArray());
                    wordFragment = singleWord[singleWord.Length - 1].Split(@":".ToCharArray());

                    string calString = wordFragment[wordFragment.Length - 1];
                    // The name must be longer than 8 characters, so a file named exactly
                    // "KIT_INFO" is skipped; "kit_info.kfs" passes because the prefix is
                    // upper-cased before the comparison.
                    if (calString.Length > 8) {
                        if (calString.Remove(8).ToUpper() == "KIT_INFO") {
                            readSingleBinaryFile(file, enumConnectorId);
                            nFile++;
                        }
                    }
                }
                // Advanced once per successful folder load, so the next folder's known-connector
                // kits are labelled "Lightning-CK2", then "Lightning-CK3", and so on. A failed
                // load leaves the index unchanged.
                LightningCKIndex++;
            }
            catch (Exception fileEx) {
                throw fileEx;
            }
            finally {
                // Under NI device control the count goes out as a display message; otherwise it
                // goes out through BinaryFileCountEvent, and only if a handler is attached.
                if (SysCtrl.IsNiDeviceCtrl) {
                    SysCtrl.InformClientOfDisplayMessage("Complete loaded " + nFile + " files.", MTEnum.DisplayInfoType.MSG_TYPE_MSG);
                }
                else {
                    if(be != null)
                        be(this, new ObneTec.OneParamEventArg<int>(nFile));
                }
            }
        }
        /// <summary>
        /// Numbering for the "Lightning-CK" labels that readBinaryFileExt assigns, starting at 1.
        /// </summary>
        private int LightningCKIndex = 1;

        /// <summary>
        /// The extension decode has to run first, because it sets the kit, sex and model fields
        /// that loadBinaryDataToModel reads. Only VNAArgumentException gets the file name added;
        /// other exception types, such as the plain Exception from readBinaryFileExt, pass through
        /// as they are.
        /// </summary>
        public void readSingleBinaryFile(string filename, CalKitConst.ConnetorId enumConnectorId) {
            string[] singleWord = filename.Split(@"\".ToCharArray());
            string[] wordFragment = singleWord[singleWord.Length - 1].Split(@":".ToCharArray());
            string currentFileName = wordFragment[wordFragment.Length - 1];

            try {
                //Find out the connector type
                this.readBinaryFileExt(filename, enumConnectorId);

                // after readBinaryFileExt, we know what calkit we should read from the binary file
                this.loadBinaryDataToModel(filename);


            }//try
            catch ( VNAArgumentException ex ) {
                exx = ex;
                throw new VNAArgumentException(ExceptionEnum.InvalidCalKitHeader, "Fail to read file=" + currentFileName + ": " + ex.Message, "Read Error");
            }
        }
        /// <summary>
        /// Dispatches on the model decoded from the extension and writes the binary values into the
        /// matching standard of the selected kit. A model with no case here leaves the kit
        /// untouched.
        /// </summary>
        public void loadBinaryDataToModel(string filename) {

            // The stream is opened only to learn the file length. Each loader opens the file again
            // itself, and this stream is closed in finally.
            FileStream fin = File.OpenRead(filename);
            long fileLen = fin.Length;

            bool isSMA = false;
            double shortAngle = 0;

            try {
                switch (this.model) {
                    case ModelEnum.OPEN:
                        //find out which open we should get

                        if (connectorSex == MTEnum.ConnectorSex.FEMALE) {
                            this.openModel = solxModel.FemaleModel.OpenModel;
                        }
                        else {
                            this.openModel = solxModel.MaleModel.OpenModel;
                        }

                        // call function to read in binary data foe open, and put it in this.openModel
                        loadBinaryOpen(filename, this.openModel);
                        break;

                    case ModelEnum.SHORT:
                        // Reference comparison: the short angle is kept only when the selected kit
                        // is the same object as SysCtrl.CalKitAccess.SMAKit.
                        if (solxModel == SysCtrl.CalKitAccess.SMAKit) {
                            isSMA = true;
                        }

                        // first find out which short we should get
                        if (connectorSex == MTEnum.ConnectorSex.FEMALE) {
                            this.shortModel = solxModel.FemaleModel.ShortModel;
                        }
                        else {
                            this.shortModel = solxModel.MaleModel.ShortModel;
                        }

                        // call function to read in binary data foe short, and put it in this.shortModel
                        if (fileLen == 56) {
                            // A 56-byte file is taken as the offset-short layout: two doubles (16
                            // bytes), eight single-byte characters (8) and four inductance doubles
                            // (32) add up to 56. Any other size uses the plain short layout.
                            shortAngle = this.loadBinaryOffsetShort(filename, this.shortModel);
                        }
                        else {
                            shortAngle = this.loadBinaryShort(filename, this.shortModel);
                        }
                        if (isSMA) {
                            if (connectorSex == MTEnum.ConnectorSex.FEMALE) {
                                solxModel.FemaleModel.ShortAngle = shortAngle;
                            }
                            else {
                                solxModel.MaleModel.ShortAngle = shortAngle;
                            }
                        }
                        break;
                    case ModelEnum.WAVEGUIDE:    // call function to read in binary data in to SSLT and Waveguide kit
                        loadBinaryWaveguide(filename);
                        break;
                    case ModelEnum.HPOFFSETSHORT1:
                    case ModelEnum.HPOFFSETSHORT2:
                    case ModelEnum.HPOFFSETSHORT3: {

                            int offsetShortIndex;
                            // HPOFFSETSHORT1, 2 and 3 select ShortsModel index 0, 1 and 2 of the
                            // SSST kit chosen from the extension.
                            if (model == ModelEnum.HPOFFSETSHORT1) {
                                offsetShortIndex = 0;
                            }
                            else if (model == ModelEnum.HPOFFSETSHORT2) {
                                offsetShortIndex = 1;
                            }
                            else {
                                offsetShortIndex = 2;
                            }

                            // As in the other branches, only FEMALE picks the female model; MALE
                            // and NEUTRAL both use the male model.
                            if (connectorSex == MTEnum.ConnectorSex.FEMALE) {
                                this.shortModel = ssstModel.FemaleModel.ShortsModel[offsetShortIndex];
                            }
                            else {
                                this.shortModel = ssstModel.MaleModel.ShortsModel[offsetShortIndex];
                            }
                            if (fileLen == 56) {
                                this.loadBinaryOffsetShort(filename, this.shortModel);
                            }
                            else {
                                this.loadBinaryShort(filename, this.shortModel);
                            }
                        }//case
                        break;
                }//switch
            }
            catch (Exception ex) {
                throw ex;
            }
            finally {
                fin.Close();
            }
        }
        /// <summary>
        /// The out value is set to K before the switch, so it is defined even when the method
        /// returns false; TNC, for example, returns false with K.
        /// </summary>
        public static bool ConvertConnectorIDToCoaxConnectorId(CalKitConst.ConnetorId enumConnectorId, ref CalKitConst.SOLXCoaxialConnectorId enumCoaxConnectorId) {
            bool result = true;

            // default is K
            enumCoaxConnectorId = CalKitConst.SOLXCoaxialConnectorId.K;

            switch (enumConnectorId) {
                case CalKitConst.ConnetorId.K:
                    enumCoaxConnectorId = CalKitConst.SOLXCoaxialConnectorId.K;
                    break;
                case CalKitConst.ConnetorId.GPC3POINT5:
                    enumCoaxConnectorId = CalKitConst.SOLXCoaxialConnectorId.GPC3POINT5;
                    break;
                case CalKitConst.ConnetorId.SMA:
                    enumCoaxConnectorId = CalKitConst.SOLXCoaxialConnectorId.SMA;
                    break;
                case CalKitConst.ConnetorId.N:
                    enumCoaxConnectorId = CalKitConst.SOLXCoaxialConnectorId.N;
                    break;
                case CalKitConst.ConnetorId.LIGHTNING:
                    enumCoaxConnectorId = CalKitConst.SOLXCoaxialConnectorId.LIGHTNING;
                    break;
                case CalKitConst.ConnetorId.LIGHTNING2:
                    enumCoaxConnectorId = CalKitConst.SOLXCoaxialConnectorId.LIGHTNING2;
                    break;
                case CalKitConst.ConnetorId.LIGHTNING3:
                    enumCoaxConnectorId = CalKitConst.SOLXCoaxialConnectorId.LIGHTNING3;
                    break;
                case CalKitConst.ConnetorId.LIGHTNING4:
                    enumCoaxConnectorId = CalKitConst.SOLXCoaxialConnectorId.LIGHTNING4;
                    break;
                case CalKitConst.ConnetorId.LIGHTNING5:
                    enumCoaxConnectorId = CalKitConst.SOLXCoaxialConnectorId.LIGHTNING5;
                    break;
                case CalKitConst.ConnetorId.LIGHTNING6:
                    enumCoaxConnectorId = CalKitConst.SOLXCoaxialConnectorId.LIGHTNING6;
                    break;
                case CalKitConst.ConnetorId.LIGHTNING7:
                    enumCoaxConnectorId = CalKitConst.SOLXCoaxialConnectorId.LIGHTNING7;
                    break;
                case CalKitConst.ConnetorId.LIGHTNING8:
                    enumCoaxConnectorId = CalKitConst.SOLXCoaxialConnectorId.LIGHTNING8;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }
        private string GetNameForLightningCalKit(CalKitConst.ConnetorId enumConnectorId) {
            string result = "";

            switch (connectorId) {
                case CalKitConst.ConnetorId.LIGHTNING:
                    result = "Lightning-CK1";
                    break;
                case CalKitConst.ConnetorId.LIGHTNING2:
                    result = "Lightning-CK2";
                    break;
                case CalKitConst.ConnetorId.LIGHTNING3:
                    result = "Lightning-CK3";
                    break;
                case CalKitConst.ConnetorId.LIGHTNING4:
                    result = "Lightning-CK4";
                    break;
                case CalKitConst.ConnetorId.LIGHTNING5:
                    result = "Lightning-CK5";
                    break;
                case CalKitConst.ConnetorId.LIGHTNING6:
                    result = "Lightning-CK6";
                    break;
                case CalKitConst.ConnetorId.LIGHTNING7:
                    result = "Lightning-CK7";
                    break;
                case CalKitConst.ConnetorId.LIGHTNING8:
                    result = "Lightning-CK8";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Decodes the text after the first dot of the file name, one letter at a time: the first
        /// letter selects the kit unless a connector id was passed, the second the sex and the
        /// third the standard type. "KIT_INFO.KFS" gives the K kit, MALE and SHORT.
        /// </summary>
        public void readBinaryFileExt(string filename, CalKitConst.ConnetorId enumConnectorId) {
            try {
                string[] singleWord = filename.Split(@"\".ToCharArray());
                string currentFileName = singleWord[singleWord.Length - 1];
                string[] tmp = new string[2];
                // Only tmp[1], the text after the first dot, is used; a name with no dot throws
                // IndexOutOfRangeException, which becomes "file extension not recognized".
                tmp = (currentFileName.ToUpper()).Split('.');
                char[] ext = new char[3];
                // At least three extension letters are needed, because ext[2] is indexed below; a
                // shorter extension fails the same way.
                ext = (tmp[1].ToUpper()).ToCharArray();

                CalKitConst.SOLXCoaxialConnectorId enumCoaxConnectorId = new CalKitConst.SOLXCoaxialConnectorId();

                // A known connector id takes precedence over the first extension letter. Ids that
                // ConvertConnectorIDToCoaxConnectorId does not list select the K entry, while the
                // label and in-use flag go to the entry named by decodeConnectorIdSOLX.
                if (enumConnectorId != CalKitConst.ConnetorId.UNKNOWN) {
                    ConvertConnectorIDToCoaxConnectorId(enumConnectorId, ref enumCoaxConnectorId);
                    this.solxModel = SysCtrl.CalKitAccess.SOLXCoaxKits[enumCoaxConnectorId];
                    this.ConnectorId = enumConnectorId;

                    CalKitConst.SOLXConnectorId SOLXId = decodeConnectorIdSOLX(ConnectorId);
                    // The label uses the folder counter, so every known-connector file loaded in
                    // the same readAllBinaryFiles call gets the same "Lightning-CK" number.
                    SysCtrl.CalKitAccess.SOLXCoaxKits[SOLXId].Label = "Lightning-CK" + LightningCKIndex;
                    SysCtrl.CalKitAccess.SOLXCoaxKits[SOLXId].InUse = true;
                }
                else {    // unknown connector, guess connector type from extesion
                    // The first letter picks the kit. Letters 'X', 'A', 'B' and 'C' pick the
                    // special SOLX or SSST entries and relabel them; any letter not listed throws.
                    switch (ext[0]) {
                        case 'S':
                            this.solxModel = SysCtrl.CalKitAccess.SMAKit;
                            this.ConnectorId = ConnetorId.SMA;
                            break;
                        case 'V':
                            this.solxModel = SysCtrl.CalKitAccess.VConnKit;
                            this.ConnectorId = ConnetorId.V;
                            break;
                        case '2':
                            this.solxModel = SysCtrl.CalKitAccess.TwoPointFourKit;
                            this.ConnectorId = ConnetorId.TWOPOINTFOUR;
                            break;
                        case '3':
                            this.solxModel = SysCtrl.CalKitAccess.GPC3P5Kit;
                            this.ConnectorId = ConnetorId.GPC3POINT5;
                            break;
                        case 'G':
                            this.solxModel = SysCtrl.CalKitAccess.GPC7Kit;
                            this.ConnectorId = ConnetorId.GPC7;
                            break;
                        case 'K':
                            this.solxModel = SysCtrl.CalKitAccess.KConnKit;
                            this.ConnectorId = ConnetorId.K;
                            break;
                        case 'N':
                            this.solxModel = SysCtrl.CalKitAccess.NConnKit;
                            this.ConnectorId = ConnetorId.N;
                            break;
                        case 'T':
                            this.solxModel = SysCtrl.CalKitAccess.TNCKit;
                            this.ConnectorId = ConnetorId.TNC;
                            break;
                        case 'W':
                            this.ConnectorId = ConnetorId.LIGHTNING;
                            break;
                        case '1':
                            this.solxModel = SysCtrl.CalKitAccess.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.W1];
                            this.ssstModel = SysCtrl.CalKitAccess.SSSTCoaxKits[CalKitConst.SSSTCoaxialConnectorId.W1];
                            this.ConnectorId = ConnetorId.W1;
                            break;
                        case '7':
                            this.solxModel = SysCtrl.CalKitAccess.SevenSixteenKit;
                            this.ConnectorId = ConnetorId.SEVEN_OVER_SIXTEEN;
                            break;

                        // The special letters also overwrite the selected kit's Label with a fixed
                        // text.
                        case 'X':
                            this.solxModel = SysCtrl.CalKitAccess.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.LIGHTNING];
                            this.ConnectorId = ConnetorId.LIGHTNING;
                            this.solxModel.Label = "Special X";
                            break;
                        case 'A':
                            this.ssstModel = SysCtrl.CalKitAccess.SSSTCoaxKits[CalKitConst.SSSTCoaxialConnectorId.LIGHTNING_M];
                            this.ConnectorId = ConnetorId.LIGHTNING;
                            this.ssstModel.Label = "Special a";
                            break;
                        case 'B':
                            this.ssstModel = SysCtrl.CalKitAccess.SSSTCoaxKits[CalKitConst.SSSTCoaxialConnectorId.LIGHTNING_2];
                            this.ConnectorId = ConnetorId.LIGHTNING;
                            this.ssstModel.Label = "Special b";
                            break;
                        case 'C':
                            this.ssstModel = SysCtrl.CalKitAccess.SSSTCoaxKits[CalKitConst.SSSTCoaxialConnectorId.LIGHTNING_3];
                            this.ConnectorId = ConnetorId.LIGHTNING;
                            this.ssstModel.Label = "Special c";
                            break;
                        default:
                            throw new Exception("ext bad");
                    }
                }


                // The second letter gives the sex with the mapping the code uses: 'F' sets MALE,
                // 'M' sets FEMALE, and 'A' or 'N' set NEUTRAL.
                switch (ext[1]) {
                    case 'F':
                        this.connectorSex = MTEnum.ConnectorSex.MALE;
                        break;
                    case 'M':
                        this.connectorSex = MTEnum.ConnectorSex.FEMALE;
                        break;
                    case 'A':
                    case 'N':
                        this.connectorSex = MTEnum.ConnectorSex.NEUTRAL;
                        break;
                    default:
                        throw new Exception("ext bad");
                }

                // The third letter gives the standard type: 'O' open, 'S' short, 'V' waveguide,
                // and '1' to '3' the HP offset shorts.
                switch (ext[2]) {
                    case 'O':
                        this.model = ModelEnum.OPEN;
                        break;
                    case 'S':
                        this.model = ModelEnum.SHORT;
                        break;
                    case 'V':
                        this.model = ModelEnum.WAVEGUIDE;
                        break;
                    case '1':
                        this.model = ModelEnum.HPOFFSETSHORT1;
                        break;
                    case '2':
                        this.model = ModelEnum.HPOFFSETSHORT2;
                        break;
                    case '3':
                        this.model = ModelEnum.HPOFFSETSHORT3;
                        break;
                    default:
                        throw new Exception("ext bad");
                }
            }
            catch (Exception ex) {
                // Every decode failure, whether a bad letter, a missing dot or a short extension,
                // ends up as the same message, with the cause kept in exx.
                this.exx = ex;
                throw new System.Exception("file extension not recognized");
            }
        }

        /// <summary>
        /// Binary open layout: five little-endian doubles (C0, C1, C2, C3, offset length, 40
        /// bytes), followed by up to eight characters of serial number.
        /// </summary>
        public void loadBinaryOpen(string filename, IOpenModel openModel) {
            double BinaryC0;
            double BinaryC1;
            double BinaryC2;
            double BinaryC3;
            double BinaryL;
            char[] BinaryModel = new char[8];
            int strModelLen = 8;
            string strModel = "";

            FileStream fin = File.OpenRead(filename);
            BinaryReader r = new BinaryReader(fin);

            try {
                // The doubles are read in file order into locals and copied into the model only
                // after the whole file parses, so a short file leaves the open model unchanged.
                BinaryC0 = r.ReadDouble();
                BinaryC1 = r.ReadDouble();
                BinaryC2 = r.ReadDouble();
                BinaryC3 = r.ReadDouble();
                BinaryL = r.ReadDouble();

                for (int i = 0; i < 8; i++) {
                    if (r.PeekChar() == 0) {
                        strModelLen = i;
                    }
                    else {
                        BinaryModel[i] = r.ReadChar();
                    }
                }

                openModel.Capacitance0 = BinaryC0;
                openModel.Capacitance1 = BinaryC1;
                openModel.Capacitance2 = BinaryC2;
                openModel.Capacitance3 = BinaryC3;
                openModel.Length = BinaryL;
                for (int i = 0; i < strModelLen - 1; i++) {
                    strModel = strModel + BinaryModel[i];
                }
                openModel.SerialNumber = strModel;
            }
            catch (Exception ex) {
                this.exx = ex;
                throw new System.Exception("Open");
            }
            finally {
                r.Close();
                fin.Close();
            }
        }
        /// <summary>
        /// Binary short layout: offset length, then short angle (two doubles), then the serial
        /// characters. The four inductances are set to zero because this layout carries none.
        /// </summary>
        public double loadBinaryShort(string filename, IShortModel shortModel) {
            double BinaryL;
            double shortAngle = 0;
            char[] BinaryModel = new char[8];
            int strModelLen = 8;
            string strModel = "";

            FileStream fin = File.OpenRead(filename);
            BinaryReader r = new BinaryReader(fin);

            try {
                BinaryL = r.ReadDouble();
                shortAngle = r.ReadDouble();
                for (int i = 0; i < 8; i++) {
                    if (r.PeekChar() == 0) {
                        strModelLen = i;
                    }
                    else {
                        BinaryModel[i] = r.ReadChar();
                    }
                }

                shortModel.Length = BinaryL;
                for (int i = 0; i < strModelLen - 1; i++) {
                    strModel = strModel + BinaryModel[i];
                }
                shortModel.SerialNumber = strModel;
                // Zeroing the inductances ensures no coefficients from an earlier load survive in
                // a short that now has only a length.
                shortModel.Inductance0 = 0;
                shortModel.Inductance1 = 0;
                shortModel.Inductance2 = 0;
                shortModel.Inductance3 = 0;
            }
            catch (Exception ex) {
                this.exx = ex;
                throw new System.Exception("Short");
            }
            finally {
                r.Close();
                fin.Close();
            }
            return shortAngle;
        }
        /// <summary>
        /// Offset-short layout, 56 bytes: length, angle, eight serial characters read
        /// unconditionally, then L0 to L3 as doubles. The angle is returned so the SHORT branch can
        /// store it for SMA kits.
        /// </summary>
        public double loadBinaryOffsetShort(string filename, IShortModel shortModel) {
            double BinaryL1;
            double BinaryL2;
            double BinaryL3;
            double BinaryL4;
            double BinaryLength;

            double offsetShortAngle = 0;

            char[] BinaryModel = new char[8];
            string strModel = "";

            FileStream fin = File.OpenRead(filename);
            BinaryReader r = new BinaryReader(fin);

            try {
                BinaryLength = r.ReadDouble();
                offsetShortAngle = r.ReadDouble();
                // All eight serial characters are consumed regardless of content, so the four
                // inductance doubles that follow always start at byte 24.
                for (int i = 0; i < 8; i++) {
                    r.PeekChar();
                    BinaryModel[i] = r.ReadChar();
                }

                BinaryL1 = r.ReadDouble();
                BinaryL2 = r.ReadDouble();
                BinaryL3 = r.ReadDouble();
                BinaryL4 = r.ReadDouble();

                shortModel.Inductance0 = BinaryL1;
                shortModel.Inductance1 = BinaryL2;
                shortModel.Inductance2 = BinaryL3;
                shortModel.Inductance3 = BinaryL4;

                shortModel.Length = BinaryLength;
                // The serial is built from at most the first seven characters and stops at the
                // first NUL; "AB12" followed by NULs gives "AB12".
                for (int i = 0; i < BinaryModel.Length - 1; i++) {
                    if (BinaryModel[i] == 0) {
                        break;
                    }
                    strModel = strModel + BinaryModel[i];
                }
                shortModel.SerialNumber = strModel;
            }
            catch (Exception ex) {
                this.exx = ex;
                throw new System.Exception("OffsetShort");
            }
            finally {
                r.Close();
                fin.Close();
            }
            return offsetShortAngle;
        }
        /// <summary>
        /// Writes into the fixed LIGHTNING waveguide kit, whatever the decoded connector. The
        /// layout is cut-off frequency, offset 1 and offset 2 as doubles, followed by the serial
        /// characters.
        /// </summary>
        public void loadBinaryWaveguide(string filename) {
            double BinaryCutoffFreq;
            double offset1;
            double offset2;
            char[] BinaryModel;
            int strModelLen;
            string strModel;

            FileStream fin = File.OpenRead(filename);
            BinaryReader r = new BinaryReader(fin);
            BinaryModel = new char[8];
            strModelLen = 8;
            strModel = "";

            // currentVar names the field being read, so a truncated file fails with a message such
            // as "offset2".
            string currentVar = "cutOffFreq";
            try {
                BinaryCutoffFreq = r.ReadDouble();
                currentVar = "offset1";
                offset1 = r.ReadDouble();
                currentVar = "offset2";
                offset2 = r.ReadDouble();
                currentVar = "serialNnum";
                for (int i = 0; i < 8; i++) {
                    if (r.PeekChar() == 0) {
                        strModelLen = i;
                    }
                    else {
                        BinaryModel[i] = r.ReadChar();
                    }
                }


                // The label "Installed" and the read values are assigned only after every read
                // succeeds.
                SysCtrl.CalKitAccess.SSLTWaveGuideKits[CalKitConst.SSLTWaveGuideKitId.LIGHTNING].Label = "Installed";
                SysCtrl.CalKitAccess.SSLTWaveGuideKits[CalKitConst.SSLTWaveGuideKitId.LIGHTNING].CutOffFreq = BinaryCutoffFreq;
                SysCtrl.CalKitAccess.SSLTWaveGuideKits[CalKitConst.SSLTWaveGuideKitId.LIGHTNING].Short1OffsetLength = offset1;
                SysCtrl.CalKitAccess.SSLTWaveGuideKits[CalKitConst.SSLTWaveGuideKitId.LIGHTNING].Short2OffsetLength = offset2;
                for (int i = 0; i < strModelLen - 1; i++) {
                    strModel = strModel + BinaryModel[i];
                }
                SysCtrl.CalKitAccess.SSLTWaveGuideKits[CalKitConst.SSLTWaveGuideKitId.LIGHTNING].SerialNumber = strModel;
            }
            catch (Exception ex) {
                this.exx = ex;
                throw new System.Exception(currentVar);
            }
            finally {
                r.Close();
                fin.Close();
                // These defaults are in finally, so dielectric 1.0, load inductance 0 and load
                // resistance 50 are set even when the file fails to parse.
                SysCtrl.CalKitAccess.SSLTWaveGuideKits[CalKitConst.SSLTWaveGuideKitId.LIGHTNING].Dieletric = 1.0;
                SysCtrl.CalKitAccess.SSLTWaveGuideKits[CalKitConst.SSLTWaveGuideKitId.LIGHTNING].LoadModel.Inductance = 0;
                SysCtrl.CalKitAccess.SSLTWaveGuideKits[CalKitConst.SSLTWaveGuideKitId.LIGHTNING].LoadModel.Resistance = 50;
            }
        }


        //----------------------------
        // Save KIT To XML File
        //-----------------------------------------------------------
        public void WriteKitToXMLFile(ObneTec.MTEnum.LineType lineType,
                                      ObneTec.MTEnum.CalMethod calMethod,
                                      CalKitConst.ConnetorId conectorId,
                                      string filename) {

            // W1 is checked before the line type because its file combines SOLX and SSST data. The
            // remaining dispatch mirrors the factory-install reader, and any failure becomes "Fail
            // to Write" with the cause in exx.
            try {
                if (conectorId == CalKitConst.ConnetorId.W1) {
                    WriteW1KitFileFromMT(filename);
                }
                else {
                    switch (lineType) {
                        case ObneTec.MTEnum.LineType.COAXIAL:
                        case ObneTec.MTEnum.LineType.NON_DISPERSIVE: {
                                switch (calMethod) {
                                    case ObneTec.MTEnum.CalMethod.SOLT:
                                    case ObneTec.MTEnum.CalMethod.SOLR:
                                        WriteSOLXKitFileFromMT(decodeConnectorIdSOLX(conectorId), filename);
                                        break;
                                    case ObneTec.MTEnum.CalMethod.SSLT:
                                        WriteSSLTKitFileFromMT(decodeConnectorIdSSLT(conectorId), filename);
                                        break;
                                    case ObneTec.MTEnum.CalMethod.SSST:
                                        WriteSSSTKitFileFromMT(decodeConnectorIdSSST(conectorId), filename);
                                        break;
                                    default:
                                        throw new Exception("CalMethod Not Supported");
                                }
                            }
                            break;
                        case ObneTec.MTEnum.LineType.WAVEGUIDE: {
                                switch (calMethod) {
                                    case ObneTec.MTEnum.CalMethod.SSLT:
                                        WriteSSLTWaveguideFileFromMT(decodeConnectorIdWaveguideSSLT(conectorId), filename);
                                        break;
                                    default:
                                        throw new Exception("CalMethod Not Supported");
                                }
                            }//case
                            break;
                        default:
                            throw new Exception("LineType Not Supported");
                    }//switch
                }
            }//try
            catch (Exception ex) {
                this.exx = ex;
                throw new System.Exception("Fail to Write");
            }
        }

        // Decode ConnectorId into Different Category
        public CalKitConst.SOLXConnectorId decodeConnectorIdSOLX(CalKitConst.ConnetorId connectorId) {
            switch (connectorId) {
                case CalKitConst.ConnetorId.GPC7:
                    return CalKitConst.SOLXConnectorId.GPC7;
                case CalKitConst.ConnetorId.GPC3POINT5:
                    return CalKitConst.SOLXConnectorId.GPC3POINT5;
                case CalKitConst.ConnetorId.K:
                    return CalKitConst.SOLXConnectorId.K;
                case CalKitConst.ConnetorId.N:
                    return CalKitConst.SOLXConnectorId.N;
                case CalKitConst.ConnetorId.N75:
                    return CalKitConst.SOLXConnectorId.N75;
                case CalKitConst.ConnetorId.SEVEN_OVER_SIXTEEN:
                    return CalKitConst.SOLXConnectorId.SEVEN_OVER_SIXTEEN;
                case CalKitConst.ConnetorId.SMA:
                    return CalKitConst.SOLXConnectorId.SMA;
                case CalKitConst.ConnetorId.TNC:
                    return CalKitConst.SOLXConnectorId.TNC;
                case CalKitConst.ConnetorId.TWOPOINTFOUR:
                    return CalKitConst.SOLXConnectorId.TWOPOINTFOUR;
                case CalKitConst.ConnetorId.V:
                    return CalKitConst.SOLXConnectorId.V;
                case CalKitConst.ConnetorId.W1:
                    return CalKitConst.SOLXConnectorId.W1;
                case CalKitConst.ConnetorId.LIGHTNING:
                    return CalKitConst.SOLXConnectorId.LIGHTNING;
                case CalKitConst.ConnetorId.LIGHTNING2:
                    return CalKitConst.SOLXConnectorId.LIGHTNING2;
                case CalKitConst.ConnetorId.LIGHTNING3:
                    return CalKitConst.SOLXConnectorId.LIGHTNING3;
                case CalKitConst.ConnetorId.LIGHTNING4:
                    return CalKitConst.SOLXConnectorId.LIGHTNING4;
                case CalKitConst.ConnetorId.LIGHTNING5:
                    return CalKitConst.SOLXConnectorId.LIGHTNING5;
                case CalKitConst.ConnetorId.LIGHTNING6:
                    return CalKitConst.SOLXConnectorId.LIGHTNING6;
                case CalKitConst.ConnetorId.LIGHTNING7:
                    return CalKitConst.SOLXConnectorId.LIGHTNING7;
                case CalKitConst.ConnetorId.LIGHTNING8:
                    return CalKitConst.SOLXConnectorId.LIGHTNING8;
				// Ids with no SOLX counterpart, such as the waveguide ids, quietly select the 2.4
				// mm kit.
				default:
					return CalKitConst.SOLXConnectorId.TWOPOINTFOUR;
            }
        }
        /// <summary>
        /// The base LIGHTNING id maps to LIGHTNING_M, and any id not listed maps to W1.
        /// </summary>
        public CalKitConst.SSLTConnectorId decodeConnectorIdSSLT(CalKitConst.ConnetorId connectorId) {
            switch (connectorId) {
                case CalKitConst.ConnetorId.W1:
                    return CalKitConst.SSLTConnectorId.W1;
                case CalKitConst.ConnetorId.LIGHTNING:
                    return CalKitConst.SSLTConnectorId.LIGHTNING_M;
                case CalKitConst.ConnetorId.LIGHTNING2:
                    return CalKitConst.SSLTConnectorId.LIGHTNING_2;
                case CalKitConst.ConnetorId.LIGHTNING3:
                    return CalKitConst.SSLTConnectorId.LIGHTNING_3;
                case CalKitConst.ConnetorId.LIGHTNING4:
                    return CalKitConst.SSLTConnectorId.LIGHTNING_4;
                case CalKitConst.ConnetorId.LIGHTNING5:
                    return CalKitConst.SSLTConnectorId.LIGHTNING_5;
                case CalKitConst.ConnetorId.LIGHTNING6:
                    return CalKitConst.SSLTConnectorId.LIGHTNING_6;
                case CalKitConst.ConnetorId.LIGHTNING7:
                    return CalKitConst.SSLTConnectorId.LIGHTNING_7;
                case CalKitConst.ConnetorId.LIGHTNING8:
                    return CalKitConst.SSLTConnectorId.LIGHTNING_8;
				default:
					return CalKitConst.SSLTConnectorId.W1;
            }
        }
        public CalKitConst.SSSTConnectorId decodeConnectorIdSSST(CalKitConst.ConnetorId connectorId) {
            switch (connectorId) {
                case CalKitConst.ConnetorId.W1:
                    return CalKitConst.SSSTConnectorId.W1;
                case CalKitConst.ConnetorId.LIGHTNING:
                    return CalKitConst.SSSTConnectorId.LIGHTNING_M;
                case CalKitConst.ConnetorId.LIGHTNING2:
                    return CalKitConst.SSSTConnectorId.LIGHTNING_2;
                case CalKitConst.ConnetorId.LIGHTNING3:
                    return CalKitConst.SSSTConnectorId.LIGHTNING_3;
                case CalKitConst.ConnetorId.LIGHTNING4:
                    return CalKitConst.SSSTConnectorId.LIGHTNING_4;
                case CalKitConst.ConnetorId.LIGHTNING5:
                    return CalKitConst.SSSTConnectorId.LIGHTNING_5;
                case CalKitConst.ConnetorId.LIGHTNING6:
                    return CalKitConst.SSSTConnectorId.LIGHTNING_6;
                case CalKitConst.ConnetorId.LIGHTNING7:
                    return CalKitConst.SSSTConnectorId.LIGHTNING_7;
                case CalKitConst.ConnetorId.LIGHTNING8:
                    return CalKitConst.SSSTConnectorId.LIGHTNING_8;
				default:
					return CalKitConst.SSSTConnectorId.W1;
            }
        }
        /// <summary>
        /// Any id not listed, coaxial ones included, selects the WR90 waveguide kit.
        /// </summary>
        public CalKitConst.SSLTWaveGuideKitId decodeConnectorIdWaveguideSSLT(CalKitConst.ConnetorId connectorId) {
            switch (connectorId) {
                case CalKitConst.ConnetorId.WR90:
                    return CalKitConst.SSLTWaveGuideKitId.WR90;
                case CalKitConst.ConnetorId.WR112:
                    return CalKitConst.SSLTWaveGuideKitId.WR112;
                case CalKitConst.ConnetorId.WR137:
                    return CalKitConst.SSLTWaveGuideKitId.WR137;

                case CalKitConst.ConnetorId.LIGHTNING:
                    return CalKitConst.SSLTWaveGuideKitId.LIGHTNING;

                case CalKitConst.ConnetorId.LIGHTNING2:
                    return CalKitConst.SSLTWaveGuideKitId.LIGHTNING2;
                case CalKitConst.ConnetorId.LIGHTNING3:
                    return CalKitConst.SSLTWaveGuideKitId.LIGHTNING3;
                case CalKitConst.ConnetorId.LIGHTNING4:
                    return CalKitConst.SSLTWaveGuideKitId.LIGHTNING4;
                case CalKitConst.ConnetorId.LIGHTNING5:
                    return CalKitConst.SSLTWaveGuideKitId.LIGHTNING5;
                case CalKitConst.ConnetorId.LIGHTNING6:
                    return CalKitConst.SSLTWaveGuideKitId.LIGHTNING6;
                case CalKitConst.ConnetorId.LIGHTNING7:
                    return CalKitConst.SSLTWaveGuideKitId.LIGHTNING7;
                case CalKitConst.ConnetorId.LIGHTNING8:
                    return CalKitConst.SSLTWaveGuideKitId.LIGHTNING8;
				default:
					return CalKitConst.SSLTWaveGuideKitId.WR90;
            }
        }

        // Write File to .CCF FORMAT
        public void WriteSOLXKitFileFromMT(CalKitConst.SOLXConnectorId SOLXId, string filename) {
            // Writes the header and then one section per sex: GPC-7 gets a single "Devices"
            // section from the male model, matching the reader's NEUTRAL path. SMA sections also
            // get OffsetAngle.
            ISOLXRefModel solxModel;
            bool isSMA;
            if (SOLXId == CalKitConst.SOLXConnectorId.SMA) {
                isSMA = true;
            }
            else {
                isSMA = false;
            }

            // A null encoding makes XmlTextWriter write UTF-8 without an encoding attribute in the
            // declaration.
            XmlTextWriter tw = new XmlTextWriter(filename, null);
            tw.Formatting = Formatting.Indented;
            tw.WriteStartDocument();
            tw.WriteComment("Calkit Coefficient File Name: (Model# + Serial#).CCF");
            tw.WriteComment("all values in standard units");
            tw.WriteStartElement("CalKit");
            // The attribute order model, serialNum, connType must be kept, because the readers
            // fetch serialNum and connType by position 1 and 2.
            tw.WriteAttributeString("model",
                SysCtrl.CalKitAccess.SOLXCoaxKits[SOLXId].ModelStr);
            tw.WriteAttributeString("serialNum",
                SysCtrl.CalKitAccess.SOLXCoaxKits[SOLXId].SerialNumber.ToString());
            // connType is written from the kit Label. readXMLConnectorType matches that text
            // against its fixed list, so reloading through readSingleXMLFile(filename) depends on
            // the label being one of those strings.
            tw.WriteAttributeString("connType",
                SysCtrl.CalKitAccess.SOLXCoaxKits[SOLXId].Label);

            if (SOLXId == CalKitConst.SOLXConnectorId.GPC7) {
                solxModel = SysCtrl.CalKitAccess.SOLXCoaxKits[SOLXId].MaleModel;
                writeSOLXKitMorF(solxModel, "Devices", tw, isSMA);
            }
            else {
                solxModel = SysCtrl.CalKitAccess.SOLXCoaxKits[SOLXId].MaleModel;
                writeSOLXKitMorF(solxModel, "MaleDevices", tw, isSMA);

                solxModel = SysCtrl.CalKitAccess.SOLXCoaxKits[SOLXId].FemaleModel;
                writeSOLXKitMorF(solxModel, "FemaleDevices", tw, isSMA);
            }

            tw.WriteEndElement();
            tw.Flush();
            tw.Close();
        }
        /// <summary>
        /// Writes both sex sections in the order MaleDevices, FemaleDevices, each with the
        /// breakpoint, two loads and two offset shorts.
        /// </summary>
        public void WriteSSLTKitFileFromMT(CalKitConst.SSLTConnectorId SSLTId, string filename) {
            ISSLTRefModel ssltModel;
            XmlTextWriter tw = new XmlTextWriter(filename, null);
            tw.Formatting = Formatting.Indented;
            tw.WriteStartDocument();
            tw.WriteComment("Calkit Coefficient File Name: (Model# + Serial#).CCF");
            tw.WriteComment("all values in standard units");
            tw.WriteStartElement("CalKit");
            tw.WriteAttributeString("model",
                                    SysCtrl.CalKitAccess.SSLTCoaxKits[SSLTId].ModelStr);
            tw.WriteAttributeString("serialNum",
                                    SysCtrl.CalKitAccess.SSLTCoaxKits[SSLTId].SerialNumber.ToString());
            tw.WriteAttributeString("connType",
                                    SysCtrl.CalKitAccess.SSLTCoaxKits[SSLTId].Label);

            //Write Female and Male Device
            ssltModel = SysCtrl.CalKitAccess.SSLTCoaxKits[SSLTId].MaleModel;
            writeSSLTKitMorF(ssltModel, "MaleDevices", tw);

            ssltModel = SysCtrl.CalKitAccess.SSLTCoaxKits[SSLTId].FemaleModel;
            writeSSLTKitMorF(ssltModel, "FemaleDevices", tw);

            tw.WriteEndElement();
            tw.Flush();
            tw.Close();
        }
        public void WriteSSSTKitFileFromMT(CalKitConst.SSSTConnectorId SSSTId, string filename) {
            ISSSTRefModel ssstModel;
            XmlTextWriter tw = new XmlTextWriter(filename, null);
            tw.Formatting = Formatting.Indented;
            tw.WriteStartDocument();
            tw.WriteComment("Calkit Coefficient File Name: (Model# + Serial#).CCF");
            tw.WriteComment("all values in standard units");
            tw.WriteStartElement("CalKit");
            tw.WriteAttributeString("model",
                                    SysCtrl.CalKitAccess.SSSTCoaxKits[SSSTId].ModelStr);
            tw.WriteAttributeString("serialNum",
                                    SysCtrl.CalKitAccess.SSSTCoaxKits[SSSTId].SerialNumber.ToString());
            tw.WriteAttributeString("connType",
                                    SysCtrl.CalKitAccess.SSSTCoaxKits[SSSTId].Label);
            //Write Female and Male Device
            ssstModel = SysCtrl.CalKitAccess.SSSTCoaxKits[SSSTId].MaleModel;
            writeSSSTKitMorF(ssstModel, "MaleDevices", tw);

            ssstModel = SysCtrl.CalKitAccess.SSSTCoaxKits[SSSTId].FemaleModel;
            writeSSSTKitMorF(ssstModel, "FemaleDevices", tw);

            tw.WriteEndElement();
            tw.Flush();
            tw.Close();
        }
        /// <summary>
        /// The header is taken from the SOLX W1 kit. Each sex section merges that sex's SOLX model
        /// with the SSST W1 model of the same sex.
        /// </summary>
        public void WriteW1KitFileFromMT(string filename) {
            ISOLXRefModel solxModel;
            ISSSTRefModel ssstModel;

            XmlTextWriter tw = new XmlTextWriter(filename, null);
            tw.Formatting = Formatting.Indented;
            tw.WriteStartDocument();
            tw.WriteComment("Calkit Coefficient File Name: (Model# + Serial#).CCF");
            tw.WriteComment("all values in standard units");
            tw.WriteStartElement("CalKit");
            tw.WriteAttributeString("model",
                                    SysCtrl.CalKitAccess.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.W1].ModelStr);
            tw.WriteAttributeString("serialNum",
                                    SysCtrl.CalKitAccess.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.W1].SerialNumber.ToString());
            tw.WriteAttributeString("connType",
                                    SysCtrl.CalKitAccess.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.W1].Label);

            //Male
            solxModel = SysCtrl.CalKitAccess.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.W1].MaleModel;
            ssstModel = SysCtrl.CalKitAccess.SSSTCoaxKits[CalKitConst.SSSTCoaxialConnectorId.W1].MaleModel;
            writeW1KitMorF(solxModel, ssstModel, "MaleDevices", tw);

            //Female
            solxModel = SysCtrl.CalKitAccess.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.W1].FemaleModel;
            ssstModel = SysCtrl.CalKitAccess.SSSTCoaxKits[CalKitConst.SSSTCoaxialConnectorId.W1].FemaleModel;
            writeW1KitMorF(solxModel, ssstModel, "FemaleDevices", tw);

            tw.WriteEndElement();
            tw.Flush();
            tw.Close();
        }
        /// <summary>
        /// Element order CutOffFreq, breakpoint, Load (Resistance, Inductance), OffsetLength1,
        /// OffsetLength2 is the order ReadSSLTWaveguideFileIntoMT searches, apart from the
        /// breakpoint, which that reader does not search for.
        /// </summary>
        public void WriteSSLTWaveguideFileFromMT(CalKitConst.SSLTWaveGuideKitId SSLTWaveguideId, string filename) {
            XmlTextWriter tw = new XmlTextWriter(filename, null);
            tw.Formatting = Formatting.Indented;
            tw.WriteStartDocument();
            tw.WriteComment("Calkit Coefficient File Name: (Model# + Serial#).CCF");
            tw.WriteComment("all values in standard units");
            tw.WriteStartElement("CalKit");
            tw.WriteAttributeString("model",
                                    SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].ModelStr);
            tw.WriteAttributeString("serialNum",
                                    SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].SerialNumber.ToString());
            tw.WriteAttributeString("connType",
                                    SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].Label);

            tw.WriteElementString("CutOffFreq", 
                            SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].CutOffFreq.ToString());

            WriteSlidingLoadBreakPointFreq(SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].SlidingLoadMinFreq, tw);

            tw.WriteStartElement("Load");
            tw.WriteElementString("Resistance", 
                                SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].LoadModel.Resistance.ToString());
            tw.WriteElementString("Inductance",
                                SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].LoadModel.Inductance.ToString());
            tw.WriteEndElement();

            tw.WriteElementString("OffsetLength1", 
                                SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].Short1OffsetLength.ToString());
            tw.WriteElementString("OffsetLength2",
                                SysCtrl.CalKitAccess.SSLTWaveGuideKits[SSLTWaveguideId].Short2OffsetLength.ToString());

            tw.WriteEndElement();
            tw.WriteEndDocument();
            tw.Flush();
            tw.Close();
        }

        // helper functions for WriteFile functions
        private void writeSOLXKitMorF(ISOLXRefModel solxModel, string elementName, XmlTextWriter tw, bool isSMA) {
            // Section layout: breakpoint, BBLoad1, BBLoad2, Short, Open, and OffsetAngle for SMA.
            // This is the order updateISOLXModel reads, except that it skips BBLoad2 for W1
            // headers.
            tw.WriteStartElement(elementName);

            WriteSlidingLoadBreakPointFreq(solxModel.SlidingLoadMinFreq, tw);

            this.LoadModel = solxModel.LoadModel1;
            writeLoadModel("BBLoad1", tw);
            this.LoadModel = solxModel.LoadModel2;
            writeLoadModel("BBLoad2", tw);

            this.ShortModel = solxModel.ShortModel;
            writeShortModel("Short", tw);
            this.OpenModel = solxModel.OpenModel;
            writeOpenModel("Open", tw);

            if (isSMA) {
                tw.WriteElementString("OffsetAngle", solxModel.ShortAngle.ToString());
            }
            tw.WriteEndElement();
        }
        private void writeSSLTKitMorF(ISSLTRefModel ssltModel, string elementName, XmlTextWriter tw) {
            tw.WriteStartElement(elementName);

            WriteSlidingLoadBreakPointFreq(ssltModel.SlidingLoadMinFreq, tw);

            this.LoadModel = ssltModel.LoadModel1;
            writeLoadModel("BBLoad1", tw);
            this.LoadModel = ssltModel.LoadModel2;
            writeLoadModel("BBLoad2", tw);
            this.ShortModel = ssltModel.ShortsModel[0];
            writeShortModel("OffsetShort1", tw);
            this.ShortModel = ssltModel.ShortsModel[1];
            writeShortModel("OffsetShort2", tw);
            tw.WriteEndElement();
        }
        private void writeSSSTKitMorF(ISSSTRefModel ssstModel, string elementName, XmlTextWriter tw) {
            tw.WriteStartElement(elementName);
            this.ShortModel = ssstModel.ShortsModel[0];
            writeShortModel("OffsetShort1", tw);
            this.ShortModel = ssstModel.ShortsModel[1];
            writeShortModel("OffsetShort2", tw);
            this.ShortModel = ssstModel.ShortsModel[2];
            writeShortModel("OffsetShort3", tw);
            tw.WriteEndElement();
        }

        // Using the following two functions for slidingLoadBreakPointFrequency cal and read
        private void WriteSlidingLoadBreakPointFreq(double val, XmlTextWriter tw) {
            try {
                tw.WriteComment(BreakPointComment); //write comment for element to follow
                XMLHelper.WriteXMLElementDouble(BreakPoint, val, tw);
            } catch (Exception ex) {
                MtELWrapper.WriteErrorToEventLog("Exception caught in WriteBreakPointFreq of CalKitFileReaderWriter.cs."
                    , ex);
            }
        }
        /// <summary>
        /// Uses its own reader so the caller's reader keeps its place. The incoming value is
        /// returned unchanged when the section is missing or contains no breakpoint element.
        /// </summary>
        private double ReadSlidingLoadBreakPointFreq(string fileName, double val, string searchString) {
            double retVal = val;
            using (XmlTextReader r = new XmlTextReader(fileName)) {
                r.XmlResolver = null;
                // Only the first element with this name is found, so for "MaleDevices" the male
                // section is scanned even though a FemaleDevices section follows.
                if (r.ReadToFollowing(searchString)) {
                    ReadSlidingLoadBreakPointFreq(r, ref retVal);
                }
                r.Close();
            }
            return retVal;
        }
        /// <summary>
        /// Scans forward from the section start and stops at the first SlidingLoadBreakPoint
        /// element or at the first end tag, whichever comes first.
        /// </summary>
        private void ReadSlidingLoadBreakPointFreq(XmlTextReader r, ref double val) {
            try {
                bool bLastAttr = false;
                string currentNode = "";
                // In a file without a breakpoint, the loop passes the BBLoad1 and Resistance start
                // tags, then stops at the Resistance end tag, leaving val unchanged.
                while (!bLastAttr) {
                    r.Read();
                    switch (r.NodeType) {
                        case XmlNodeType.Element: {//read single word element
                            currentNode = r.Name;
                            switch (currentNode) {
                                case BreakPoint: //SlidingLoadBreakPoint
                                    val = r.ReadElementContentAsDouble();
                                    bLastAttr = true;
                                    break;
                            }
                        }
                        break;
                        // Whitespace, comments and text nodes fall through the switch, so the
                        // comment the writer puts before the element does not stop the scan.
                        case XmlNodeType.EndElement:
                            bLastAttr = true;
                            break;
                    }//switch (r.NodeType)
                }//while
            } catch (Exception e) {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ReadSlidingLoadBreakPointFreq of CalKitFileReaderWriter.cs"
                    , e);
            }
        }


        /// <summary>
        /// Writes the W1 section in the order updateW1Model reads it: breakpoint, BBLoad1, Short,
        /// Open, then offset shorts 1 to 3 from the SSST model.
        /// </summary>
        private void writeW1KitMorF(ISOLXRefModel solxModel, ISSSTRefModel ssstModel, string elementName, XmlTextWriter tw) {
            tw.WriteStartElement(elementName);

            WriteSlidingLoadBreakPointFreq(solxModel.SlidingLoadMinFreq, tw);

            this.LoadModel = solxModel.LoadModel1;
            writeLoadModel("BBLoad1", tw);
            this.ShortModel = solxModel.ShortModel;
            writeShortModel("Short", tw);

            // ShortModel is switched to the first offset short here; writeOpenModel uses only
            // OpenModel, so the OffsetShort1 written afterwards holds ShortsModel[0].
            this.ShortModel = ssstModel.ShortsModel[0];
            this.OpenModel = solxModel.OpenModel;
            writeOpenModel("Open", tw);

            writeShortModel("OffsetShort1", tw);

            this.ShortModel = ssstModel.ShortsModel[1];
            writeShortModel("OffsetShort2", tw);

            this.ShortModel = ssstModel.ShortsModel[2];
            writeShortModel("OffsetShort3", tw);

            tw.WriteEndElement();
        }
        /// <summary>
        /// Writes the current LoadModel; the child order is the one updateLoadModel searches in.
        /// </summary>
        private void writeLoadModel(string elementName, XmlTextWriter tw) {
            tw.WriteStartElement(elementName);
            // serialNum is the only attribute, so updateLoadModel reads it back with
            // GetAttribute(0).
            tw.WriteAttributeString("serialNum", this.LoadModel.SerialNumber.ToString());

            // Load Parameter
            tw.WriteElementString("Resistance", this.LoadModel.Resistance.ToString());
            tw.WriteElementString("Impedance", this.LoadModel.LineImped.ToString());
            tw.WriteElementString("length0", this.LoadModel.Length.ToString());
            tw.WriteElementString("length1", this.LoadModel.Length1.ToString());
            tw.WriteElementString("length2", this.LoadModel.Length2.ToString());
            tw.WriteElementString("length3", this.LoadModel.Length3.ToString());
            // Capacitance is written under C0, and updateLoadModel reads C0 back into Capacitance.
            tw.WriteElementString("C0", this.LoadModel.Capacitance.ToString());
            tw.WriteElementString("C1", this.LoadModel.Capacitance1.ToString());
            tw.WriteElementString("C2", this.LoadModel.Capacitance2.ToString());
            tw.WriteElementString("C3", this.LoadModel.Capacitance3.ToString());
            tw.WriteElementString("L0", this.LoadModel.Inductance0.ToString());
            tw.WriteElementString("L1", this.LoadModel.Inductance1.ToString());
            tw.WriteElementString("L2", this.LoadModel.Inductance2.ToString());
            tw.WriteElementString("L3", this.LoadModel.Inductance3.ToString());
            tw.WriteEndElement();
        }
        /// <summary>
        /// Writes the current ShortModel as four inductances followed by OffsetLength, the order
        /// updateShortModel searches in.
        /// </summary>
        private void writeShortModel(string elementName, XmlTextWriter tw) {
            tw.WriteStartElement(elementName);
            tw.WriteAttributeString("serialNum", this.ShortModel.SerialNumber.ToString());

            tw.WriteElementString("L0", this.ShortModel.Inductance0.ToString());
            tw.WriteElementString("L1", this.ShortModel.Inductance1.ToString());
            tw.WriteElementString("L2", this.ShortModel.Inductance2.ToString());
            tw.WriteElementString("L3", this.ShortModel.Inductance3.ToString());

            tw.WriteElementString("OffsetLength", this.ShortModel.Length.ToString());
            tw.WriteEndElement();
        }
        /// <summary>
        /// Writes the current OpenModel as four capacitances followed by OffsetLength, the order
        /// updateOpenModel searches in.
        /// </summary>
        private void writeOpenModel(string elementName, XmlTextWriter tw) {
            tw.WriteStartElement(elementName);
            tw.WriteAttributeString("serialNum", this.OpenModel.SerialNumber.ToString());

            tw.WriteElementString("C0", this.OpenModel.Capacitance0.ToString());
            tw.WriteElementString("C1", this.OpenModel.Capacitance1.ToString());
            tw.WriteElementString("C2", this.OpenModel.Capacitance2.ToString());
            tw.WriteElementString("C3", this.OpenModel.Capacitance3.ToString());

            tw.WriteElementString("OffsetLength", this.OpenModel.Length.ToString());
            tw.WriteEndElement();
        }
    }
}
