/*
 * Moves the instrument's hardware calibrations (ALC, LO, VCO, time base, KFactor, IF
 * normalization, IF filter and flatness) between the module reached through Mobius2 and XML files,
 * either one calibration per file or several inside a single AllHardwareCal file. Saving fetches a
 * calibration from the module into a SavedCal field, or takes the ALC and LO tables straight from
 * the DSP channel's DspConfig, and then GenerateFileToSave or GenerateFileToSaveAllHC writes it
 * through the matching WriteContentFile method. Loading checks the CalType attribute of the
 * HardwareCal element, lets a Read...Detail method fill a LoadedCal field or DspConfig, and then
 * hands the result to the module through ConnectToMobiusToLoad, ConnectToMobiusToLoadAllHWCal or a
 * DspConfig compile call. The public single-file methods stop the sweep around their work and
 * restart it. For combined files the outer method stops the sweep once, and the private overloads
 * that take an XmlTextWriter or XmlTextReader do not restart it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Mobius_USB_Interface;
using Mobius_USB_Interface_Krakatoa;
using NetfinityDac = System.UInt32;
using ObneTec;
using System.Windows.Forms;

using IAcDs = AC_ManagedDspTypes;

using System.Xml;
using VallaLio;
using VallaLio.Impl;
using AC_ManagedDspTypes;

namespace VallaLio.Impl
{
    /// <summary>
    /// Hardware calibration handler that also implements IMsVesuviusCal. GenerateHeader,
    /// ReadTimeElement, AssignTimeStampToNow, SetFileReadOnly, SysCtrl and HardwareController are
    /// not declared here and come from BaseHardwareCal or further up its chain. Every calibration
    /// type follows the same pattern: a Create method allocates a struct with its arrays, a Get
    /// method fills it from the module, a WriteContentFile method serializes it, and a
    /// Read...Detail method parses it back.
    /// </summary>
    internal class KrakatoaCal:BaseHardwareCal,IMsVesuviusCal
    {
        #region Private Members

        private List<HardwareConfiguration.FREQ_DAC> LOCalFreqDacList = new List<HardwareConfiguration.FREQ_DAC>();
        /// <summary>
        /// Per-port ALC power/DAC rows that GetAndSeparateALCCalInfoPerPort copies out of
        /// DspConfig.ALCCalPowerDacList. Rows whose port is 0 go into the Port1 list and rows with
        /// any other port value go into the Port2 list. WriteContentFileALCCal reads these lists in
        /// their stored order.
        /// </summary>
        private List<HardwareConfiguration.POWER_DAC> ALCCalPowerDacListPort1 = new List<HardwareConfiguration.POWER_DAC>();
        private List<HardwareConfiguration.POWER_DAC> ALCCalPowerDacListPort2 = new List<HardwareConfiguration.POWER_DAC>();
        /// <summary>
        /// Per-port ALC frequency and power-offset rows, split from
        /// DspConfig.ALCCalFrequencyPowerOffsetList by the same rule as the power/DAC lists.
        /// WriteContentFileALCCal emits a port's whole section, including its power/DAC table, only
        /// when that port's offset list is not empty.
        /// </summary>
        private List<HardwareConfiguration.FREQ_POWER_POWEROFFSET> ALCFreqPowerOffsetListPort1 = new List<HardwareConfiguration.FREQ_POWER_POWEROFFSET>();
        private List<HardwareConfiguration.FREQ_POWER_POWEROFFSET> ALCFreqPowerOffsetListPort2 = new List<HardwareConfiguration.FREQ_POWER_POWEROFFSET>();
        /// <summary>
        /// Scratch band that readBandContent fills element by element and then appends to
        /// DspConfig.AlcBandList. It is a field and is never reset between bands, so a value
        /// missing from one Band element keeps whatever the previous band set.
        /// </summary>
        private HardwareConfiguration.FREQ_BANDS AlcBand = new HardwareConfiguration.FREQ_BANDS();
        /// <summary>
        /// Stride of the flattened flatness tables: the length of Freq and the size of one
        /// target-power block inside Pwr and Atten. With 20 target-power slots this gives the
        /// 2000-entry Pwr and Atten arrays that CreateFlatnessCalStruct allocates.
        /// </summary>
        private const int MaxFlatPwrFreq = 100;

        #endregion


        /// <summary>
        /// Each calibration type keeps a pair of buffers. The LoadedCal buffer is filled from a
        /// file and then passed to the module. The SavedCal buffer is filled from the module and
        /// then written to a file.
        /// </summary>
        private KFactorGainStruct kfactorLoadedCal = new KFactorGainStruct();
        private KFactorGainStruct kFactorSavedCal = new KFactorGainStruct();

        #region Private VCO Cal Members

        /// <summary>
        /// These two fields start with their default value, so CreateVCOCalStruct must be assigned
        /// to them before any code indexes the four tuning arrays.
        /// </summary>
        private VCOCalStruct vcoLoadedCal;
        private VCOCalStruct vcoSavedCal;

        #endregion

        #region Private ALC Cal Members

        private ALCCalStruct alcLoadedCal = new ALCCalStruct();

        /// <summary>
        /// The ALC and LO loaded structs are passed to the module by the ALC and LO cases of the
        /// two ConnectToMobius methods. The ALC and LO file readers write into DspConfig instead of
        /// these fields.
        /// </summary>
        private LOCalStruct_46Pts loLoadedCal = new LOCalStruct_46Pts();
        private FlatPwrCalStruct flatPwrLoadedCal = new FlatPwrCalStruct();
        private FlatPwrCalStruct flatPwrSavedCal = new FlatPwrCalStruct();

        /// <summary>
        /// IF normalization buffers. A struct from CreateIFNormalizationStruct has 699-entry Freq
        /// and CalVal arrays, which bounds DataPoints for both writing and reading.
        /// </summary>
        private FACTORY_IF_NORM_CONFIG ifNormLoadedCal = new FACTORY_IF_NORM_CONFIG();
        private FACTORY_IF_NORM_CONFIG ifNormSavedCal = new FACTORY_IF_NORM_CONFIG();
        /// <summary>
        /// IF filter buffers. Fine_BW_Code holds four channel codes, in the order A1, B1, B2, A2.
        /// </summary>
        private IF_FILTER_CAL_CONFIG ifFilterSavedCal = new IF_FILTER_CAL_CONFIG();
        private IF_FILTER_CAL_CONFIG ifFilterLoadedCal = new IF_FILTER_CAL_CONFIG();

        #endregion

        /// <summary>
        /// Time-base buffers. The SavedCal buffer also backs HardwareCalTimeStamp, so that property
        /// reflects the most recent time-base Get or simulated save.
        /// </summary>
        private IAcDs.DspConst.HWC_100MHZ_CAL_COEFF timeBaseLoadedCal = new IAcDs.DspConst.HWC_100MHZ_CAL_COEFF();
        private IAcDs.DspConst.HWC_100MHZ_CAL_COEFF timeBaseSavedCal = new IAcDs.DspConst.HWC_100MHZ_CAL_COEFF();

        

        /// <summary>
        /// First-use time stamp stored by SetFirstUseTimeStamp. It is null until that method
        /// succeeds.
        /// </summary>
        private ITimeStamp firstUseTimeStamp;

        /// <summary>
        /// Port chosen by the most recent PortNumber element that ReadALCCalDetail read. Index 0
        /// maps to PortOne and any other index maps to PortTwo.
        /// </summary>
        private MTEnum.PortNumberEnum m_PortNumber;

        /// <summary>
        /// The controller goes to BaseHardwareCal. No further state is set up here, and every
        /// calibration buffer is created by the field initializers above or on demand.
        /// </summary>
        public KrakatoaCal(IIHardwareCalController ctrl) : base(ctrl)
        {
        }

        #region Public Members

        /// <summary>
        /// Plain accessor for the port field that ReadALCCalDetail also sets while it parses an ALC
        /// file.
        /// </summary>
        public MTEnum.PortNumberEnum PortNumber
        {
            get { return m_PortNumber; }
            set { m_PortNumber = value; }
        }

        #endregion

        /// <summary>
        /// Resolved anew through the controller's HAM factory chain on every access, so repeated
        /// uses within one method walk that chain each time. A null result means no module
        /// interface is available, and several callers test for null before using it.
        /// </summary>
        private IMobius Mobius2
        {
            get
            {

                return HardwareController.SysCtrl.HamClass.HamFactory.GetDifClass().GetDataFilter();

            }
        }

        /// <summary>
        /// Pushes one LoadedCal buffer to the module outside the combined load. It marks this
        /// object as the active hardware cal, disables the front panel, stops the sweep, sends the
        /// buffer selected by type, restarts the sweep, and re-enables the panel. When Mobius2 is
        /// null, only the panel is toggled and the active cal is set.
        /// </summary>
        private void ConnectToMobiusToLoad(MTEnum.HardwareCalEnum type)
        {
            HardwareController.ActiveHardwareCal = this;
            SysCtrl.DisableFrontPanel(true);
            if (Mobius2 != null)
            {

                // The sweep is stopped before any calibration data reaches the module and
                // restarted after the switch. StartSweepIfNeeded(false) lets the module decide
                // whether a sweep resumes.
                Mobius2.StopSweep();
                switch(type)
                {
                    case MTEnum.HardwareCalEnum.LO:
                        // Failures from the module are written to the event log and not rethrown,
                        // so the caller's return value does not reflect whether the module
                        // accepted the data.
                        try
                        {
                            Mobius2.LoadLOCalData(ref loLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoad()->LoadLOCalData()");
                        }
                        break;
                    case MTEnum.HardwareCalEnum.ALC:
                        try
                        {
                            Mobius2.LoadALCCalData(ref alcLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoad()->LoadALCCalData()");
                        }
                        break;
                    case MTEnum.HardwareCalEnum.VCO:
                        try
                        {
                            Mobius2.LoadVCOCalData(ref vcoLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoad()->LoadVCOCalData()");
                        }
                        break;

                    case MTEnum.HardwareCalEnum.KFactor:
                        try
                        {
                            // The two KFactor steps sit in separate try blocks, so
                            // AssignKFactorCalCoefficient runs even when loading the gain
                            // corrections failed.
                            Mobius2.LoadRefChannelIFGainCorrections(ref kfactorLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoad()->LoadRefChannelIFGainCorrections()");
                        }
                        try
                        {
                            Mobius2.AssignKFactorCalCoefficient();
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoad()->AssignKFactorCalCoefficient()");
                        }
                        break;

                    case MTEnum.HardwareCalEnum.IFNormalization:
                        try
                        {
                            Mobius2.LoadIFNormalizationData(ref ifNormLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoad()->LoadIFNormalizationData()");
                        }
                        break;
                    case MTEnum.HardwareCalEnum.IFFilterCal:
                        try
                        {
                            // The IF filter buffer goes to the module through
                            // SendIFFilterCalInformation, passed by ref like the other structs.
                            Mobius2.SendIFFilterCalInformation(ref ifFilterLoadedCal);

                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoad()->LoadIFNormalizationData()");
                        }
                        break;
                    case MTEnum.HardwareCalEnum.Flatness:
                        // Among the cases in this method, only flatness posts a wait message. The
                        // combined-load variant below posts a message for every type.
                        SysCtrl.InformClientOfDisplayMessage("Loading Flatness Cal, Please Wait....", MTEnum.DisplayInfoType.Warning);
                        try
                        {

                            Mobius2.LoadFlatPowerCalData(ref flatPwrLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoad()->LoadFlatPowerCalData()");
                        }
                        break;
                    case MTEnum.HardwareCalEnum.HundredMHz:
                        try
                        {
                            Mobius2.LoadTimeBaseCalConfig(timeBaseLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoad()->LoadTimeBaseCalConfig()");
                        }
                        break;
                    // An unrecognised type sends nothing, but the sweep is still stopped and
                    // restarted and the panel toggled.
                    default:
                        break;
                        

                }
                Mobius2.StartSweepIfNeeded(false);
            }
            SysCtrl.DisableFrontPanel(false);
        }

        /// <summary>
        /// Combined-load counterpart of ConnectToMobiusToLoad. It posts a wait message per type and
        /// pushes the buffer, but it does not stop or restart the sweep and it leaves the front
        /// panel disabled. LoadAllHardwareCal stops the sweep before reading and restores both the
        /// panel and the sweep in its finally block.
        /// </summary>
        private void ConnectToMobiusToLoadAllHWCal(MTEnum.HardwareCalEnum type)
        {
            HardwareController.ActiveHardwareCal = this;
            SysCtrl.DisableFrontPanel(true);
            if (Mobius2 != null)
            {
                switch (type)
                {
                    case MTEnum.HardwareCalEnum.LO:
                        SysCtrl.InformClientOfDisplayMessage("Loading LO Cal, Please Wait....", MTEnum.DisplayInfoType.Warning);
                        try
                        {
                            Mobius2.LoadLOCalData(ref loLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoadAllHWCal()->LoadLOCalData()");
                        }
                        break;
                    case MTEnum.HardwareCalEnum.ALC:
                        SysCtrl.InformClientOfDisplayMessage("Loading ALC Cal, Please Wait....", MTEnum.DisplayInfoType.Warning);
                        try
                        {
                            Mobius2.LoadALCCalData(ref alcLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoadAllHWCal()->LoadALCCalData()");
                        }
                        break;
                    case MTEnum.HardwareCalEnum.VCO:
                        SysCtrl.InformClientOfDisplayMessage("Loading VCO Cal, Please Wait....", MTEnum.DisplayInfoType.Warning);
                        try
                        {
                            Mobius2.LoadVCOCalData(ref vcoLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoadAllHWCal()->LoadVCOCalData()");
                        }
                        break;
                    case MTEnum.HardwareCalEnum.KFactor:
                        SysCtrl.InformClientOfDisplayMessage("Loading KFactor Cal, Please Wait....", MTEnum.DisplayInfoType.Warning);
                        try
                        {
                            Mobius2.LoadRefChannelIFGainCorrections(ref kfactorLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoadAllHWCal()->LoadRefChannelIFGainCorrections()");
                        }
                        try
                        {
                            // Like the single-file path, coefficient assignment follows the gain
                            // load in its own try, so it still runs if the load threw.
                            Mobius2.AssignKFactorCalCoefficient();
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message);
                        }

                        break;
                    case MTEnum.HardwareCalEnum.IFNormalization:
                        SysCtrl.InformClientOfDisplayMessage("Loading IFNormalization Cal, Please Wait....", MTEnum.DisplayInfoType.Warning);
                        try
                        {
                            Mobius2.LoadIFNormalizationData(ref ifNormLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoadAllHWCal()->LoadIFNormalizationData()");
                        }
                        break;
                    case MTEnum.HardwareCalEnum.IFFilterCal:
                        SysCtrl.InformClientOfDisplayMessage("Loading IFFilter Cal, Please Wait....", MTEnum.DisplayInfoType.Warning);
                        try
                        {
                            Mobius2.SendIFFilterCalInformation(ref ifFilterLoadedCal);

                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoadAllHWCal()->LoadIFNormalizationData()");
                        }
                        break;
                    case MTEnum.HardwareCalEnum.Flatness:
                        SysCtrl.InformClientOfDisplayMessage("Loading Flatness Cal, Please Wait....", MTEnum.DisplayInfoType.Warning);
                        try
                        {

                            Mobius2.LoadFlatPowerCalData(ref flatPwrLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoadAllHWCal()->LoadFlatPowerCalData()");
                        }
                        break;

                    case MTEnum.HardwareCalEnum.HundredMHz:
                        SysCtrl.InformClientOfDisplayMessage("Loading TimeBase Cal, Please Wait....", MTEnum.DisplayInfoType.Warning);
                        try
                        {
                            Mobius2.LoadTimeBaseCalConfig(timeBaseLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoadAllHWCal()->LoadTimeBaseCalConfig()");
                        }
                        break;
                    default:
                        break;

                }

            }
        }

        #region Save/Load Cal File depending on Hundred Mhz Cal Type


        /// <summary>
        /// Creates the XML file at pathName, lets the WriteContentFile method for the type write
        /// one HardwareCal section, and finishes the document. It returns false for ordinary
        /// failures and rethrows VNASystemException.
        /// </summary>
        private bool GenerateFileToSave(string pathName, MTEnum.HardwareCalEnum type)
        {
            bool ret = true;
            XmlTextWriter w = null;
            try
            {
                // XMLHelper.CreateXMLFile supplies the writer. Each WriteContentFile method starts
                // its section with GenerateHeader and closes that element with its last
                // WriteEndElement.
                w = XMLHelper.CreateXMLFile(pathName);
                switch (type)
                {
                    case MTEnum.HardwareCalEnum.LO:
                        WriteContentFileLOCal(w);
                        break;
                    case MTEnum.HardwareCalEnum.ALC:
                        WriteContentFileALCCal(w);
                        break;
                    case MTEnum.HardwareCalEnum.VCO:
                        WriteContentFileVCOCal(w);
                        break;
                    case MTEnum.HardwareCalEnum.KFactor:
                        WriteContentFileKFactorCal(w);
                        break;
                    case MTEnum.HardwareCalEnum.IFNormalization:
                        WriteContentFileIFNormalizationCal(w);
                        break;
                    case MTEnum.HardwareCalEnum.Flatness:
                        WriteContentFileFlatnessCal(w);
                        break;
                    case MTEnum.HardwareCalEnum.HundredMHz:
                        WriteContentFileTimeBaseCal(w);
                        break;
                    case MTEnum.HardwareCalEnum.IFFilterCal:
                        WriteContentFileIFFilterCal(w);
                        break;
                    // An unknown type writes nothing between file creation and WriteEndDocument.
                    default:
                        break;
                }

                // WriteEndDocument closes any element still open on the writer, and Flush pushes
                // buffered output to the file before the writer is closed.
                w.WriteEndDocument();
                w.Flush();
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            catch (System.Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GenerateFileToSave of HundredMhz In Cal.", ex);
                ret = false;
            }
            finally
            {
                // The writer is closed in every case. It may already have been closed by a
                // WriteContentFile catch block before its exception reached this method.
                if (w != null)
                {
                    w.Close();
                }
            }

            return (ret);
        }

        /// <summary>
        /// Rebuilds the four per-port ALC lists from DspConfig and returns true on success. Both
        /// lists in DspConfig must be non-empty. Otherwise the method returns false and leaves all
        /// four per-port lists empty, because they are cleared first.
        /// </summary>
        internal bool GetAndSeparateALCCalInfoPerPort(Mobius_USB_Interface_Krakatoa.DspConfig dspConfig)
        {
            bool SUCCESS = true;
            int cnt = 0;

            ALCFreqPowerOffsetListPort1.Clear();
            ALCFreqPowerOffsetListPort2.Clear();

            ALCCalPowerDacListPort1.Clear();
            ALCCalPowerDacListPort2.Clear();

            try
            {


                if (dspConfig.ALCCalPowerDacList.Count == 0 || dspConfig.ALCCalFrequencyPowerOffsetList.Count == 0)
                    return false;

                // The index is advanced inside the Add call, so each pass copies exactly one row.
                // Rows keep their relative order within each port, which the band-ordered writer
                // depends on.
                while (cnt < dspConfig.ALCCalFrequencyPowerOffsetList.Count)//port Index 
                {
                    // Stored port indexes are zero-based, and port 0 is port one. For example, a
                    // row read from a file line ending in ", 2" has port 1 and goes to the Port2
                    // list.
                    if (dspConfig.ALCCalFrequencyPowerOffsetList[cnt].port == 0)
                    {
                        ALCFreqPowerOffsetListPort1.Add(dspConfig.ALCCalFrequencyPowerOffsetList[cnt++]);
                        

                    }
                    else
                    {
                        ALCFreqPowerOffsetListPort2.Add(dspConfig.ALCCalFrequencyPowerOffsetList[cnt++]);
                        
                    }
                }

                //Reset
                cnt = 0;
                while (cnt < dspConfig.ALCCalPowerDacList.Count)
                {
                    if (dspConfig.ALCCalPowerDacList[cnt].port == 0)
                    {
                        ALCCalPowerDacListPort1.Add(dspConfig.ALCCalPowerDacList[cnt++]);
                        
                    }
                    else
                    {
                        ALCCalPowerDacListPort2.Add(dspConfig.ALCCalPowerDacList[cnt++]);
                        
                    }
                }

                



            }

            catch (Exception ex)
            {
                SUCCESS = false;
            }

            return SUCCESS;
        }


        /// <summary>
        /// Writes the ALC section from the DSP channel's DspConfig: the version, then for each
        /// populated port its temperature, time stamp, frequency/offset table and power/DAC table,
        /// then the band configuration. When GetAndSeparateALCCalInfoPerPort returns false, nothing
        /// at all is written, not even the header, and the method still returns true.
        /// </summary>
        internal bool WriteContentFileALCCal(XmlTextWriter tw)
        {
            bool ret = true;
            int cnt = 0;
            // The ALC data lives in the configuration of the channel named by
            // ActionClass.StartFunction.DSPChannel. The cast assumes that channel's Config is a
            // Krakatoa DspConfig.
            Mobius_USB_Interface_Krakatoa.DspConfig dspConfig = (Mobius_USB_Interface_Krakatoa.DspConfig)(SysCtrl.HamClass.DspChannelCollection.GetChannel((int)ActionClass.StartFunction.DSPChannel).Config);
            
            try
            {
                if (GetAndSeparateALCCalInfoPerPort(dspConfig))
                {
                    GenerateHeader("ALC", tw);
                    XMLHelper.WriteXMLElementUInt("ALCCalVersion", dspConfig.ALCCalVersion, tw);
                    //
                    // Port 1
                    //
                    #region WriteData
                    if (ALCFreqPowerOffsetListPort1.Count != 0)
                    {
                        // Ports are written one-based. ReadALCCalDetail subtracts 1 to get back
                        // the index used for AlcTimeTempInfo and the availability flags.
                        XMLHelper.WriteXMLElementInt("PortNumber", 1, tw);
                        tw.WriteComment("Temperature in Celcius");
                        // AlcTimeTempInfo[0] holds port one's temperature and time; port two's
                        // block below uses AlcTimeTempInfo[1].
                        XMLHelper.WriteXMLElementFloat("Temperature", (float)dspConfig.AlcTimeTempInfo[0].TemperatureSensor, tw);
                        XMLHelper.WriteTimeStampStruct("TimeStamp", dspConfig.AlcTimeTempInfo[0].TimeStamp, tw);
                        //
                        // Freq, PowerOffset
                        //
                        tw.WriteComment("Frequency(Hz), PowerOffset(dB), BandNumber, PortNumber");
                        tw.WriteStartElement("FrequencyAndPowerOffsetTable");

                        // The cursor cnt is shared across all bands, so the list must be sorted by
                        // band ascending. For each band i, the loop writes BandNumber i and then
                        // consumes rows while their band equals i. Rows with bands 0, 0, 1 give
                        // BandNumber 0, Index0, Index1, BandNumber 1, Index2. A row that is out of
                        // order is never reached.
                        for (int i = 0; i < dspConfig.AlcBandList.Count; i++)
                        {
                            XMLHelper.WriteXMLElementInt("BandNumber", i, tw);

                            for (; cnt < ALCFreqPowerOffsetListPort1.Count && ALCFreqPowerOffsetListPort1[cnt].band == i; cnt++)
                            {
                                // Each row is written as "frequency, powerOffset, band, port" with
                                // invariant-culture numbers, for example "2000000000, -1.5, 0, 1".
                                // readContentAsStringList splits the text on commas in the same
                                // order.
                                XMLHelper.WriteXMLElementString("Index" + cnt, Convert.ToString(ALCFreqPowerOffsetListPort1[cnt].frequency, CultureInfo.InvariantCulture) + ", " + Convert.ToString(ALCFreqPowerOffsetListPort1[cnt].powerOffset, CultureInfo.InvariantCulture) + ", " + i + ", 1", tw);
                            }
                        }
                        tw.WriteEndElement();
                        //
                        // Power, Dac
                        //
                        tw.WriteComment("Power(dBm), Dac, BandNumber, PortNumber");
                        tw.WriteStartElement("PowerAndDacTable");
                        // The cursor is reset for the power/DAC table because it walks a different
                        // list from the start.
                        cnt = 0;
                        for (int i = 0; i < dspConfig.AlcBandList.Count; i++)
                        {
                            XMLHelper.WriteXMLElementInt("BandNumber", i, tw);

                            for (; cnt < ALCCalPowerDacListPort1.Count && ALCCalPowerDacListPort1[cnt].band == i; cnt++)
                            {
                                // Power rows use the same layout, but the DAC is written in
                                // uppercase hexadecimal, so 255 becomes "FF". The reader parses it
                                // back with AllowHexSpecifier.
                                XMLHelper.WriteXMLElementString("Index" + cnt, Convert.ToString(ALCCalPowerDacListPort1[cnt].power, CultureInfo.InvariantCulture) + ", " + ALCCalPowerDacListPort1[cnt].dac.ToString("X") + ", " + i + ", 1", tw);
                            }
                        }
                        tw.WriteEndElement();        

                    }
                    // Port two's tables start from the first element of its own lists.
                    cnt = 0;
                    if (ALCFreqPowerOffsetListPort2.Count != 0)
                    {
                        XMLHelper.WriteXMLElementInt("PortNumber", 2, tw);
                        tw.WriteComment("Temperature in Celcius");
                        XMLHelper.WriteXMLElementFloat("Temperature", (float)dspConfig.AlcTimeTempInfo[1].TemperatureSensor, tw);
                        XMLHelper.WriteTimeStampStruct("TimeStamp", dspConfig.AlcTimeTempInfo[1].TimeStamp, tw);
                        //
                        // Freq, PowerOffset
                        //
                        tw.WriteComment("Frequency(Hz), PowerOffset(dB), BandNumber, PortNumber");
                        tw.WriteStartElement("FrequencyAndPowerOffsetTable");

                        for (int i = 0; i < dspConfig.AlcBandList.Count; i++)
                        {
                            XMLHelper.WriteXMLElementInt("BandNumber", i, tw);

                            for (; cnt < ALCFreqPowerOffsetListPort2.Count && ALCFreqPowerOffsetListPort2[cnt].band == i; cnt++)
                            {
                                XMLHelper.WriteXMLElementString("Index" + cnt, Convert.ToString(ALCFreqPowerOffsetListPort2[cnt].frequency, CultureInfo.InvariantCulture) + ", " + Convert.ToString(ALCFreqPowerOffsetListPort2[cnt].powerOffset, CultureInfo.InvariantCulture) + ", " + i + ", 2", tw);
                            }
                        }
                        tw.WriteEndElement();
                        //
                        // Power, Dac
                        //
                        tw.WriteComment("Power(dBm), Dac, BandNumber, PortNumber");
                        tw.WriteStartElement("PowerAndDacTable");
                        cnt = 0;
                        for (int i = 0; i < dspConfig.AlcBandList.Count; i++)
                        {
                            XMLHelper.WriteXMLElementInt("BandNumber", i, tw);

                            for (; cnt < ALCCalPowerDacListPort2.Count && ALCCalPowerDacListPort2[cnt].band == i; cnt++)
                            {
                                XMLHelper.WriteXMLElementString("Index" + cnt, Convert.ToString(ALCCalPowerDacListPort2[cnt].power, CultureInfo.InvariantCulture) + ", " + ALCCalPowerDacListPort2[cnt].dac.ToString("X") + ", " + i + ", 2", tw);
                            }
                        }
                        tw.WriteEndElement();

                        
                    }

                    #endregion

                    tw.WriteComment("Band configuration");
                    tw.WriteStartElement("Bands");


                    // NumOfBands tells ReadBandsConfiguration how many Band elements to read, so
                    // it must equal the number of Band elements written below.
                    XMLHelper.WriteXMLElementInt("NumOfBands", dspConfig.AlcBandList.Count, tw);

                    for (int bandNum = 0; bandNum < dspConfig.AlcBandList.Count; bandNum++)
                    {
                        tw.WriteStartElement("Band" + bandNum);

                        // DAC limits are hex text, matching the Int32.Parse with AllowHexSpecifier
                        // in readBandContent.
                        XMLHelper.WriteXMLElementString("DACMax", dspConfig.AlcBandList[bandNum].AlcDacLimit.Max.ToString("X"), tw);
                        XMLHelper.WriteXMLElementString("DACMin", dspConfig.AlcBandList[bandNum].AlcDacLimit.Min.ToString("X"), tw);

                        // Only CLOSED_LOOP is written as "ClosedLoop". Any other mode is written
                        // as "FixedGain", and the reader maps "FixedGain" back to FIXED_GAIN_MODE
                        // and everything else to CLOSED_LOOP.
                        if (dspConfig.AlcBandList[bandNum].ALCMode == HardwareConfiguration.AlcMode.CLOSED_LOOP)
                        {
                            XMLHelper.WriteXMLElementString("ALCMode", "ClosedLoop", tw);
                        }
                        else
                        {
                            XMLHelper.WriteXMLElementString("ALCMode", "FixedGain", tw);
                        }

                        // Band ends are stored in Hz and written in MHz. For example, 6000000000
                        // Hz is written as 6000, and readBandContent multiplies by 1000000 to
                        // restore it.
                        double bandEnd = dspConfig.AlcBandList[bandNum].Frequency / 1000000.0;
                        XMLHelper.WriteXMLElementDouble("BandEnd", bandEnd, tw);

                        tw.WriteEndElement();
                    }

                    // The first end tag closes Bands. The second closes the HardwareCal element
                    // that GenerateHeader opened.
                    tw.WriteEndElement();
                    tw.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                // The writer is closed here before a plain Exception carrying the message is
                // thrown. A VNASystemException raised inside is converted to that plain type, so
                // GenerateFileToSave logs it instead of rethrowing it.
                ret = false;
                tw.Close();
                throw new Exception("Fail to write: " + ex.Message);
            }
            return (ret);
        }

        /// <summary>
        /// Combined-save step for ALC. It writes the section when in simulation or when a module is
        /// present, and otherwise writes nothing and returns true. GenerateFileToSaveAllHC has
        /// already stopped the sweep.
        /// </summary>
        private bool SaveALCCal(XmlTextWriter w)
        {
            bool ret = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    ret = WriteContentFileALCCal(w);
                }
                else
                {
                    if (Mobius2 != null)
                    {
                        ret = WriteContentFileALCCal(w);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }

            return ret;
        }

        /// <summary>
        /// Saves the ALC cal to its own file. On hardware, the sweep is stopped around
        /// GenerateFileToSave. Without a module and outside simulation, no file is generated and
        /// true is returned.
        /// </summary>
        public bool SaveALCCal(string pathName)
        {
            bool ret = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.ALC);
                }
                else
                {
                    if (Mobius2 != null)
                    {
                        Mobius2.StopSweep();
                        ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.ALC);
                        Mobius2.StartSweepIfNeeded(false);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            finally
            {
                // SetFileReadOnly runs from finally, so it is attempted whether the save
                // succeeded, failed or threw.
                SetFileReadOnly(pathName);
            }
            return (ret);
        }

        #endregion


        #region ALC Cal Load

        //"use only in iq mode to read ALC cal", freq, powerOfset, DAC, returns success or failure
        //for each band frequency

        protected bool readContentAsStringList(XmlReader r,bool a_FreqPowerOffsetTable, Mobius_USB_Interface_Krakatoa.DspConfig dspConfig)
        {
            // Reads one ALC table (a FrequencyAndPowerOffsetTable or a PowerAndDacTable) and
            // appends its rows to DspConfig. The flag selects which table is being read. Reading
            // ends at the first end tag not consumed by an element read, which is the table's own
            // closing tag. A parse failure is rethrown wrapped with the original as its inner
            // exception.
            bool SUCCESS = true;
            string currElement = string.Empty;
            string CurrElementText = string.Empty;
            string[] result = null;
            bool done = false;

            HardwareConfiguration.FREQ_POWER_POWEROFFSET freqPwrOffset = new HardwareConfiguration.FREQ_POWER_POWEROFFSET();
            HardwareConfiguration.POWER_DAC pwrDac = new HardwareConfiguration.POWER_DAC();
            try
            {

                while (!done)
                {
                    r.Read();

                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            currElement = r.Name;
                            // Only Index elements carry rows. BandNumber elements are read as
                            // integers and discarded, because each row repeats its band in its
                            // third field.
                            if (currElement.Contains("Index"))
                            {
                                CurrElementText = r.ReadElementContentAsString();
                                result = CurrElementText.Split(',');

                                if (a_FreqPowerOffsetTable)
                                {
                                    // For example, "2000000000, -1.5, 0, 1" gives frequency 2e9,
                                    // offset -1.5, band 0 and port 0. The first two fields are
                                    // parsed with the invariant culture to match the writer.
                                    freqPwrOffset.frequency = Convert.ToDouble(result[0].Trim(), CultureInfo.InvariantCulture);
                                    freqPwrOffset.powerOffset = (float)Convert.ToDouble(result[1].Trim(), CultureInfo.InvariantCulture);
                                    freqPwrOffset.band = (int)Convert.ToDouble(result[2].Trim());
                                    // Subtracting 1 turns the file's one-based port into the
                                    // zero-based index that GetAndSeparateALCCalInfoPerPort tests
                                    // against 0.
                                    freqPwrOffset.port = ((int)Convert.ToDouble(result[3].Trim()))-1;
                                    dspConfig.ALCCalFrequencyPowerOffsetList.Add(freqPwrOffset);
                                }
                                else
                                {
                                    pwrDac.power = (float)Convert.ToDouble(result[0].Trim(), CultureInfo.InvariantCulture);
                                    // The DAC field is hexadecimal text without a prefix, so "FF"
                                    // parses to 255.
                                    pwrDac.dac = Int32.Parse(result[1].Trim(), System.Globalization.NumberStyles.AllowHexSpecifier);
                                    pwrDac.band = (int)Convert.ToDouble(result[2].Trim());
                                    pwrDac.port = ((int)Convert.ToDouble(result[3].Trim()))-1;
                                    dspConfig.ALCCalPowerDacList.Add(pwrDac);
                                }
                            }
                            else
                            {
                                r.ReadElementContentAsInt();

                            }
                            break;
                        case XmlNodeType.XmlDeclaration:
                            break;
                        // ReadElementContentAsString and ReadElementContentAsInt consume each
                        // child's end tag. The end tag seen here therefore belongs to the table
                        // itself.
                        case XmlNodeType.EndElement:
                            done = true;
                            break;

                    }
                        
                    
                }
                
            }
            catch (Exception ex)
            {
                SUCCESS = false;
                throw new Exception("Fail to read element <Freq, PowerOffset>", ex);
            }
            return SUCCESS;
        }

        /// <summary>
        /// Reads the two ALC tables that follow a port's TimeStamp. It returns after the
        /// PowerAndDacTable or at the first stray end tag. The result is whichever table reader ran
        /// last.
        /// </summary>
        protected bool readPortContent(XmlReader r, Mobius_USB_Interface_Krakatoa.DspConfig dspConfig)
        {
            bool SUCCESS = true;

            bool done = false;

            while (!done)
            {
                r.Read();
                XmlNodeType nType = r.NodeType;
                switch (nType)
                {
                    case XmlNodeType.Element:
                        switch (r.Name)
                        {
                            case "FrequencyAndPowerOffsetTable":  //freqncyPwrOffsetStruct
                                SUCCESS=readContentAsStringList(r, true, dspConfig);
                                break;
                            case "PowerAndDacTable"://hwAlcPower
                                SUCCESS=readContentAsStringList(r, false, dspConfig);
                                // The power/DAC table is the last part of a port block, so reading
                                // it ends this method and returns control to ReadALCCalDetail for
                                // the next PortNumber or the Bands element.
                                done = true;
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        done=true;
                        break;
                }
            }
            return SUCCESS;
        }

        /// <summary>
        /// Replaces DspConfig.AlcBandList with the bands in the file. After NumOfBands is read,
        /// exactly that many Band elements are handed to readBandContent, and the loop then stops
        /// at the Bands end tag. It always returns true; failures surface as exceptions.
        /// </summary>
        private bool ReadBandsConfiguration(XmlTextReader r, Mobius_USB_Interface_Krakatoa.DspConfig dspConfig)
        {
            bool done = false;
            dspConfig.AlcBandList.Clear();

            while (!done)
            {
                r.Read();
                XmlNodeType nType = r.NodeType;
                switch (nType)
                {
                    case XmlNodeType.Element:
                        switch (r.Name)
                        {
                            case "NumOfBands":
                                int numBands = r.ReadElementContentAsInt();
                                // The count from the file drives the loop. Fewer Band elements
                                // than announced make the extra readBandContent calls consume the
                                // following end tags instead.
                                for (int i = 0; i < numBands; i++)
                                {
                                    readBandContent(r, dspConfig);
                                }
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        done = true;
                        break;
                }
            }

            return true;
        
        }

        /// <summary>
        /// Reads the children of one Band element into the shared AlcBand field and appends it to
        /// DspConfig.AlcBandList when the Band end tag is reached. The element names inside a band
        /// can come in any order.
        /// </summary>
        private void readBandContent(XmlTextReader r, Mobius_USB_Interface_Krakatoa.DspConfig dspConfig)
        {
            bool done = false;
            string currElementText = string.Empty;
            while (!done)
            {
                r.Read();
                XmlNodeType nType = r.NodeType;
                switch (nType)
                {
                    case XmlNodeType.Element:
                        switch (r.Name)
                        {
                            case "DACMax":
                                currElementText = r.ReadElementContentAsString();
                                // DAC limits are parsed as hex, matching the ToString("X") used by
                                // the writer.
                                AlcBand.AlcDacLimit.Max = Int32.Parse(currElementText, System.Globalization.NumberStyles.AllowHexSpecifier);
                                break;

                            case "DACMin":
                                currElementText = r.ReadElementContentAsString();
                                AlcBand.AlcDacLimit.Min = Int32.Parse(currElementText, System.Globalization.NumberStyles.AllowHexSpecifier);
                                break;

                            case "ALCMode":
                                string ALCMODE = r.ReadElementContentAsString();
                                // Only the exact text "FixedGain" selects fixed-gain mode. Any
                                // other text, including an empty value, gives CLOSED_LOOP.
                                if (ALCMODE.CompareTo("FixedGain") == 0)
                                {
                                    AlcBand.ALCMode = HardwareConfiguration.AlcMode.FIXED_GAIN_MODE;
                                }
                                else
                                {
                                    AlcBand.ALCMode = HardwareConfiguration.AlcMode.CLOSED_LOOP;
                                }
                                break;
                            
                            case "BandEnd":
                                // The file holds MHz. For example, 6000 becomes 6000000000 Hz, the
                                // unit WriteContentFileALCCal divides back out.
                                AlcBand.Frequency = r.ReadElementContentAsDouble() * 1000000;
                                break; 
                        }
                        break;
                    case XmlNodeType.EndElement:
                        done = true;
                        break;
                    
                }
            }
            // The band is appended whatever children were present. Missing fields keep the values
            // left in AlcBand by the previous band.
            dspConfig.AlcBandList.Add(AlcBand);
        }

        /// <summary>
        /// This reads an ALC cal body into DspConfig. Both ALC tables are cleared first, so the file
        /// fully replaces them. On failure the current port is marked unavailable.
        /// </summary>
        private bool ReadALCCalDetail(XmlTextReader r, Mobius_USB_Interface_Krakatoa.DspConfig dspConfig, ref bool writetoFlash)
        {
            bool done = false;
            bool SUCCESS = true;
            int portChannelIndex = 0;

            dspConfig.ALCCalPowerDacList.Clear();
            dspConfig.ALCCalFrequencyPowerOffsetList.Clear();


            try
            {
               
                // The loop runs until the first end tag at this level, which is the HardwareCal
                // end tag once all children are consumed. If the stream ends first, the read fails
                // and false is returned.
                while (!done)
                {
                    if (!r.Read())
                    {
                        SUCCESS = false;
                        break;
                    }
                    XmlNodeType nType = r.NodeType;
                    switch (nType)
                    {
                        case XmlNodeType.Element:
                            {
                                switch (r.Name)
                                {
                                    case "ALCCalVersion":
                                        dspConfig.ALCCalVersion = (UInt32)r.ReadElementContentAsLong();
                                        // Only version 1000 sets writetoFlash. Callers use that
                                        // flag to decide whether the data is compiled into the
                                        // module.
                                        writetoFlash = (dspConfig.ALCCalVersion == 1000) ? true : false;
                                        break;

                                    case "Temperature":
                                        {
                                             // Temperature and TimeStamp are stored at
                                             // portChannelIndex. Each port's PortNumber element
                                             // must therefore come before them, or they land on
                                             // port index 0.
                                             dspConfig.AlcTimeTempInfo[portChannelIndex].TemperatureSensor = r.ReadElementContentAsFloat();
                                        }
                                        break;

                                    case "TimeStamp":
                                        ReadTimeElement(r, ref dspConfig.AlcTimeTempInfo[portChannelIndex].TimeStamp);
                                        // Reading the TimeStamp is followed directly by reading
                                        // that port's two tables, so the tables must come right
                                        // after the TimeStamp in each port block.
                                        readPortContent(r, dspConfig);
                                        
                                        break;

                                    case "PortNumber":
                                        // The one-based port in the file becomes a zero-based
                                        // index, and that port is marked available straight away.
                                        portChannelIndex = r.ReadElementContentAsInt() -1;
                                        dspConfig.SetALCAvailable(portChannelIndex, true);
                                        m_PortNumber = (portChannelIndex == 0 ? MTEnum.PortNumberEnum.PortOne : MTEnum.PortNumberEnum.PortTwo);
                                        break;

                                    case "Bands":
                                        ReadBandsConfiguration(r, dspConfig);
                                        break;

                                }
                                break;
                            }
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The port being read when the failure happened is marked unavailable, and the
                // error is rethrown as a plain Exception carrying only the message.
                dspConfig.SetALCAvailable(portChannelIndex, false);
                SUCCESS = false;
                throw new Exception("Fail to read: " + ex.Message);
            }
            return SUCCESS;

        }

        /// <summary>
        /// Combined-load path for an ALC section that the caller's reader is already positioned on.
        /// It parses into DspConfig, refreshes the per-port lists, and compiles each available port
        /// into the module when the version flag allows. Unlike the string overload, it shows no
        /// message box for other versions.
        /// </summary>
        private bool LoadALCCal(XmlTextReader r)
        {
            bool ret = true;
            bool writeToFlash = false;
            Mobius_USB_Interface_Krakatoa.DspConfig dspConfig = (Mobius_USB_Interface_Krakatoa.DspConfig)(SysCtrl.HamClass.DspChannelCollection.GetChannel((int)ActionClass.StartFunction.DSPChannel).Config);
            
            try
            {
                ret = ReadALCCalDetail(r, dspConfig, ref writeToFlash);

                if (ret)
                {
                    //save this out the fact that we succesfully read the ALC.
                    GetAndSeparateALCCalInfoPerPort(dspConfig);
                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.ALC;
                    // Each port read is written to the instrument, as LoadALCCal(string) does.
                    for (int port = 0; port < 2; port++)
                    {
                        bool available = false;
                        dspConfig.GetALCAvailable(port, ref available);
                        // A port is sent only when it appeared in the section and the version was
                        // 1000. The version info is sent once per compiled port.
                        if (available && writeToFlash)
                        {
                            Mobius2.SendALCCalVersionInfo(1000);
                            dspConfig.CompileALCCalibrationInformation(port);
                        }
                    }
                }

                return (ret);
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }
            catch (System.Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in LoadALCCal(XmlTextReader) of KrakatoaCal.cs", ex);
            }

            return (ret);

        }

        public bool LoadALCCal(string pathName)
        {
            bool ret = true;
            bool writeToFlash = false;
            // Both ports are marked unavailable before reading, so a port with no PortNumber block
            // in the file stays unavailable afterwards.
            Mobius_USB_Interface_Krakatoa.DspConfig dspConfig = (Mobius_USB_Interface_Krakatoa.DspConfig)(SysCtrl.HamClass.DspChannelCollection.GetChannel((int)ActionClass.StartFunction.DSPChannel).Config);
            
            //invalidate info
            dspConfig.SetALCAvailable(0, false);
            dspConfig.SetALCAvailable(1, false);            

            try
            {
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    // Clearing XmlResolver stops the reader from fetching external DTDs or
                    // entities that the file may reference.
                    r.XmlResolver = null;

                    // The reader is moved to the HardwareCal element so its CalType attribute can
                    // be checked. Reading the body then continues from there.
                    r.ReadToFollowing("HardwareCal");

                    //check if the contents of the file match the name
                    string calName = r.GetAttribute("CalType");
                    // A file without a HardwareCal element gives a null calName. The resulting
                    // exception is caught by the general handler below, and the method returns
                    // false.
                    if (calName.CompareTo(MTEnum.HardwareCalEnum.ALC.ToString()) != 0)
                    {
                        ret = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.InvalidDiskFileType, "File not valid for this cal.", "Invalid File");
                    }

                    // On success, DspConfig holds the file's tables and bands, and the ports
                    // present in the file are marked available.
                    ret = ReadALCCalDetail(r, dspConfig, ref writeToFlash);


                    if (ret)
                    {
                        bool available = false;
                        dspConfig.GetALCAvailable(0, ref available);
                        // Each port is compiled into the module only when it appeared in the file
                        // and the file version is 1000. A file of another version is not kept,
                        // and the user is told so.
                        if (available && writeToFlash)
                        {
                            //write out flash
                            Mobius2.SendALCCalVersionInfo(1000);
                            dspConfig.CompileALCCalibrationInformation(0);
                        }
                        else if (!writeToFlash)
                        {
                            // This branch is evaluated for port 0 and again for port 1. A file of
                            // another version therefore shows this message twice.
                            System.Windows.Forms.MessageBox.Show("The recalled ALC Cal version is different from the most current version of the ALC Calibration. Calibration will not be persisted in the module");
                        }

                        dspConfig.GetALCAvailable(1, ref available);
                        if (available && writeToFlash)
                        {
                            //write out flash
                            Mobius2.SendALCCalVersionInfo(1000);
                            dspConfig.CompileALCCalibrationInformation(1);
                        }
                        else if (!writeToFlash)
                        {
                            System.Windows.Forms.MessageBox.Show("The recalled ALC Cal version is different from the most current version of the ALC Calibration. Calibration will not be persisted in the module");
                        }
                    }

                    return (ret);
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            catch (System.Exception ex)
            {
                // Failures other than VNASystemException return false without being logged.
                ret = false;
                
            }

            return (ret);
        }
        #endregion

        
        #region LO Cal
        /// <summary>
        /// Writes the LO section from DspConfig: the version, the temperature, the time stamp, and
        /// a LOCalTable with one Index row per LOFreqAndDACTable entry. Any failure closes the
        /// writer and is rethrown as a plain Exception.
        /// </summary>
        internal bool WriteContentFileLOCal(XmlTextWriter tw)
        {
            bool ret = true;
            Mobius_USB_Interface_Krakatoa.DspConfig dspConfig = (Mobius_USB_Interface_Krakatoa.DspConfig)(SysCtrl.HamClass.DspChannelCollection.GetChannel((int)ActionClass.StartFunction.DSPChannel).Config);

            try
            {
                GenerateHeader("LO", tw);
                XMLHelper.WriteXMLElementUInt("LOCalVersion", dspConfig.LOCalVersion, tw);
                tw.WriteComment("Temperature in Celcius");
                XMLHelper.WriteXMLElementFloat("Temperature", (float)dspConfig.LoTimeTempInfo.TemperatureSensor, tw);
                XMLHelper.WriteTimeStampStruct("TimeStamp", dspConfig.LoTimeTempInfo.TimeStamp, tw);
                //
                // Freq, Dac
                //

                tw.WriteStartElement("LOCalTable");

                for (int cnt = 0; cnt < dspConfig.LOFreqAndDACTable.Count; cnt++)
                {
                    // Rows are "MHz, DAC in hex, power". For example, 2500000000 Hz, DAC 419 and
                    // power -3.5 give "2500, 1A3, -3.5". The reader multiplies the first field by
                    // 1000000 again.
                    XMLHelper.WriteXMLElementString("Index" + cnt, Convert.ToString(dspConfig.LOFreqAndDACTable[cnt].Frequency / 1000000.0, CultureInfo.InvariantCulture) + ", " + dspConfig.LOFreqAndDACTable[cnt].Dac.ToString("X") + ", " + Convert.ToString(dspConfig.LOFreqAndDACTable[cnt].Power, CultureInfo.InvariantCulture), tw);
                }

                tw.WriteEndElement();
                // The first end tag closes LOCalTable. The second closes the HardwareCal element
                // opened by GenerateHeader.
                tw.WriteEndElement();




            }
            catch (System.Exception ex)
            {
                ret = false;
                tw.Close();
                throw new Exception("Fail to write: " + ex.Message);
            }
            return (ret);
        }

        /// <summary>
        /// Combined-save step for LO. Like SaveALCCal(XmlTextWriter), it writes only in simulation
        /// or with a module present, and returns true otherwise.
        /// </summary>
        private bool SaveLOCal(XmlTextWriter w)
        {
            bool ret = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    ret = WriteContentFileLOCal(w);
                }
                else
                {
                    if (Mobius2 != null)
                    {
                        ret = WriteContentFileLOCal(w);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }

            return ret;
        }


        /// <summary>
        /// Saves the LO cal to its own file, stopping the sweep around the write on hardware. The
        /// file is set read-only from finally.
        /// </summary>
        public bool SaveLOCal(string pathName)
        {
            bool ret = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.LO);
                }
                else
                {
                    if (Mobius2 != null)
                    {
                        Mobius2.StopSweep();
                        ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.LO);
                        Mobius2.StartSweepIfNeeded(false);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            finally
            {
                SetFileReadOnly(pathName);
            }
            return (ret);
        }
        #endregion

        #region "Read LO and ALC"
        /// <summary>
        /// Appends the Index rows of a LOCalTable to DspConfig.LOFreqAndDACTable and stops at the
        /// table's end tag. Elements without Index in their name are not read as content, so the
        /// table must hold only Index rows; the end tag of any other child would stop the loop
        /// early.
        /// </summary>
        protected bool readContentAsStringList(XmlReader r, Mobius_USB_Interface_Krakatoa.DspConfig dspConfig)
        {
            bool SUCCESS = true;
            string currElement = string.Empty;
            string CurrElementText = string.Empty;
            string[] result = null;
            bool done = false;

            HardwareConfiguration.FREQ_DAC freqDac= new HardwareConfiguration.FREQ_DAC();

            try
            {

                while (!done)
                {
                    r.Read();

                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            currElement = r.Name;
                            if (currElement.Contains("Index"))
                            {
                                CurrElementText = r.ReadElementContentAsString();
                                result = CurrElementText.Split(',');
                                // The first field is MHz and is scaled to Hz, so "2500" becomes
                                // 2500000000. The DAC field is hex, so "1A3" becomes 419.
                                freqDac.Frequency = Convert.ToDouble(result[0].Trim(), CultureInfo.InvariantCulture) * 1000000;
                                freqDac.Dac = Int32.Parse(result[1].Trim(), System.Globalization.NumberStyles.AllowHexSpecifier);
                                freqDac.Power = (float) Convert.ToDouble(result[2].Trim(), CultureInfo.InvariantCulture);
                                dspConfig.LOFreqAndDACTable.Add(freqDac);
                            }
                            break;
                        case XmlNodeType.XmlDeclaration:
                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;

                    }


                }

            }
            catch (Exception ex)
            {
                SUCCESS = false;
                throw new Exception("Fail to read element <Freq, DAC>", ex);
            }
            return SUCCESS;
        }

        /// <summary>
        /// This reads an LO cal body.
        /// </summary>
        private bool ReadLOCalDetail(XmlTextReader r, Mobius_USB_Interface_Krakatoa.DspConfig dspConfig, ref bool writetoFlash)
        {
            bool done = false;
            bool SUCCESS = true;

            int portChannelIndex = 0;
            // The table is emptied first, so the file's rows replace the current LO table instead
            // of extending it.
            dspConfig.LOFreqAndDACTable.Clear();

            try
            {

                while (!done)
                {
                    if (!r.Read())
                    {
                        SUCCESS = false;
                        break;
                    }
                    XmlNodeType nType = r.NodeType;
                    switch (nType)
                    {
                        case XmlNodeType.Element:
                            switch (r.Name)
                            {
                                case "LOCalVersion":
                                    dspConfig.LOCalVersion = (UInt32)r.ReadElementContentAsLong();
                                    // As with ALC, only version 1000 sets writetoFlash.
                                    writetoFlash = (dspConfig.LOCalVersion == 1000) ? true : false;
                                    break;

                                case "Temperature":
                                    dspConfig.LoTimeTempInfo.TemperatureSensor = r.ReadElementContentAsFloat();
                                    break;

                                case "TimeStamp":
                                    ReadTimeElement(r, ref dspConfig.LoTimeTempInfo.TimeStamp);
                                    break;

                                case "LOCalTable":
                                    // A table without points is written as an empty element, which has no end tag of its own.
                                    if (!r.IsEmptyElement)
                                        readContentAsStringList(r, dspConfig);
                                    break;

                            }
                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                dspConfig.SetALCAvailable(portChannelIndex, false);
                SUCCESS = false;
                throw new Exception("Fail to read: " + ex.Message);
            }
            return SUCCESS;
        }

        /// <summary>
        /// Combined-load path for an LO section. After a successful read, LO is marked available,
        /// version 1000 is sent, and DspConfig compiles the table into the module.
        /// </summary>
        private bool LoadLOCal(XmlTextReader r)
        {
            bool ret = true;
            bool writeToFlash = false;
            Mobius_USB_Interface_Krakatoa.DspConfig dspConfig = (Mobius_USB_Interface_Krakatoa.DspConfig)(SysCtrl.HamClass.DspChannelCollection.GetChannel((int)ActionClass.StartFunction.DSPChannel).Config);

            try
            {
                ret = ReadLOCalDetail(r, dspConfig, ref writeToFlash);

                if (ret)
                {
                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.ALC;
                    // The table read is written to the instrument, as LoadLOCal(string) does.
                    dspConfig.SetLOAvailable(true);
                    Mobius2.SendLOCalVersionInfo(1000);
                    dspConfig.CompileLOCalibrationInformation();
                }

                return (ret);
            }

            catch (VNAException.VNASystemException e)
            {
                throw e;
            }
            catch (System.Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in LoadLOCal(XmlTextReader) of KrakatoaCal.cs", ex);
            }

            return (ret);
        }

       /// <summary>
       /// Function iterates through an XML document look for the XMLTags in the LO Cal file
       /// </summary>
       /// <param name="pathName"></param>
       /// <returns></returns>
        public bool LoadLOCal(string pathName)
        {
            // Loads an LO file. LO is marked unavailable first, the CalType is checked against
            // "LO", the body is parsed, and on success the table is compiled into the module. A
            // VNASystemException is rethrown, and other failures return false.
            bool ret = true;
            bool writeToFlash = false;
            Mobius_USB_Interface_Krakatoa.DspConfig dspConfig = (Mobius_USB_Interface_Krakatoa.DspConfig)(SysCtrl.HamClass.DspChannelCollection.GetChannel((int)ActionClass.StartFunction.DSPChannel).Config);

            //invalidate info
            dspConfig.SetLOAvailable(false);

            try
            {
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    r.XmlResolver = null;

                    r.ReadToFollowing("HardwareCal");

                    //check if the contents of the file match the name
                    string calName = r.GetAttribute("CalType");
                    // A missing HardwareCal element leaves calName null, and that failure ends in
                    // the general catch with false.
                    if (calName.CompareTo(MTEnum.HardwareCalEnum.LO.ToString()) != 0)
                    {
                        ret = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.InvalidDiskFileType, "File not valid for this cal.", "Invalid File");
                    }

                    ret = ReadLOCalDetail(r, dspConfig, ref writeToFlash);


                    if (ret)
                    {
                        dspConfig.SetLOAvailable(true);
                        Mobius2.SendLOCalVersionInfo(1000);
                        dspConfig.CompileLOCalibrationInformation();
                    }

                    return (ret);
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            catch (System.Exception ex)
            {
                ret = false;

            }

            return (ret);
        }
        #endregion

        #region VSource Cal

        /// <summary>
        /// Allocates the four seven-entry tuning arrays the VCO readers and writer index. Both the
        /// saved and the loaded buffers must come from here before use.
        /// </summary>
        private VCOCalStruct CreateVCOCalStruct()
        {
            VCOCalStruct tsStruct = new VCOCalStruct();
            tsStruct.LOVTDac = new NetfinityDac[7];
            tsStruct.LOVTFreq = new uint[7];
            tsStruct.SrcVTDac = new NetfinityDac[7];
            tsStruct.SrcVTFreq = new uint[7];

            return tsStruct;
        }

        /// <summary>
        /// Fills vcoSavedCal from the module after stopping the sweep, without restarting it. The
        /// caller restarts the sweep. In simulation, an empty struct is used instead. A failed
        /// module read is logged and leaves the empty struct, and with no module the previous
        /// buffer is kept.
        /// </summary>
        private void GetVCOCal()
        {
            if (HardwareController.SysCtrl.IsSimulationMode)
            {
                vcoSavedCal = CreateVCOCalStruct();
                return;
            }

            if (Mobius2 != null)
            {

                Mobius2.StopSweep();
                vcoSavedCal = CreateVCOCalStruct();

                try
                {
                    Mobius2.GetVCOCalData(ref vcoSavedCal);

                }
                catch (System.Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex.Message + "GetVCOCal in KrakatoaCal.cs");
                }
            }
        }

        /// <summary>
        /// function writes the VCO Cal contents to file
        /// 
        /// </summary>
        /// <param name="w"></param>
        /// <returns></returns>
        internal bool WriteContentFileVCOCal(XmlTextWriter w)
        {
            // Writes the VCO section: a fixed CalVersion of 1, the temperature, and two tuning
            // tables of "freq;dac" rows in decimal. The final end tag closes the header element.
            GenerateHeader("VCO", w);
            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
            w.WriteComment("Temperature in Celcius");
            XMLHelper.WriteXMLElementFloat("Temperature", vcoSavedCal.TemperatureSensor, w);



            w.WriteStartElement("SrcVoltageTuning");
            w.WriteComment("freq[hz];dacNum");
            
            // All seven source tuning points are written.
            int numPts = 7;
            for (int pointIndex = 0; pointIndex < numPts; pointIndex++)
            {
                string line = vcoSavedCal.SrcVTFreq[pointIndex].ToString() + ";" + vcoSavedCal.SrcVTDac[pointIndex].ToString();
                XMLHelper.WriteXMLElementString("Point_" + pointIndex.ToString(), line, w);
            }

            w.WriteEndElement();

            w.WriteStartElement("LOVoltageTuning");
            w.WriteComment("freq[hz];dacNum");
            
            // Only the first five of the seven LO tuning entries are written, and
            // ReadVCOLOVoltageTuningElement reads back at most five.
            numPts = 5;
            for (int pointIndex = 0; pointIndex < numPts; pointIndex++)
            {
                string line = vcoSavedCal.LOVTFreq[pointIndex].ToString() + ";" + vcoSavedCal.LOVTDac[pointIndex].ToString();
                XMLHelper.WriteXMLElementString("Point_" + pointIndex.ToString(), line, w);
            }

            
            w.WriteEndElement();
            
             w.WriteEndElement();
                       

            return (true);

        }

        /// <summary>
        /// Combined-save step for VCO. In simulation it writes an empty struct; with a module it
        /// fetches first. It returns true in all cases that do not throw.
        /// </summary>
        private bool SaveVCOCal(XmlTextWriter w)
        {
             try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    vcoSavedCal = CreateVCOCalStruct();
                    WriteContentFileVCOCal(w);
                }
                else
                {
                    if (Mobius2 != null)
                    {
                        GetVCOCal();
                        WriteContentFileVCOCal(w);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }

            return (true);
        }



        /// <summary>
        /// Saves the VCO cal to its own file. On hardware, the sweep is stopped, the cal fetched,
        /// the file written and the sweep restarted. The file is set read-only from finally.
        /// </summary>
        public bool SaveVCOCal(string pathName)
        {
            bool ret = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    vcoSavedCal = CreateVCOCalStruct();
                    ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.VCO);
                }
                else
                {
                    if (Mobius2 != null)
                    {
                        Mobius2.StopSweep();
                        GetVCOCal();
                        ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.VCO);
                        Mobius2.StartSweepIfNeeded(false);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            finally
            {
                SetFileReadOnly(pathName);
            }
            return (ret);
        }


        /// <summary>
        /// Fills the source tuning arrays from Point_ rows. Points are placed by their order in the
        /// file, not by the number in their name, and only the first seven are stored. A parse
        /// failure is logged and returns false.
        /// </summary>
        private bool ReadVCOSrcVoltageTuningElement(XmlTextReader r)
        {
            bool ret = true;

            string currElement = "";
            bool done = false;
            int pointIndex = 0;

            try
            {

                while (!done)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            currElement = r.Name;

                            if (currElement.Contains("Point_") && pointIndex < 7)
                            {
                                string text = r.ReadElementContentAsString();
                                string[] loCalPoint = text.Split(';');
                                // Each row is "freq;dac" in decimal. For example,
                                // "1500000000;2048" sets frequency 1500000000 and DAC 2048 at the
                                // current index. Negative or non-numeric text throws and ends the
                                // read.
                                vcoLoadedCal.SrcVTFreq[pointIndex] = Convert.ToUInt32(loCalPoint[0]);
                                vcoLoadedCal.SrcVTDac[pointIndex] = Convert.ToUInt32(loCalPoint[1]);
                                pointIndex++;
                            }


                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;

                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadVCOSrcVoltageTuningElement of KrakatoaCal.cs", ex);
            }

            return ret;
        }

        /// <summary>
        /// LO counterpart of the source reader, limited to five points to match what
        /// WriteContentFileVCOCal writes.
        /// </summary>
        private bool ReadVCOLOVoltageTuningElement(XmlTextReader r)
        {
            bool ret = true;

            string currElement = "";
            bool done = false;
            int pointIndex = 0;

            try
            {

                while (!done)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            currElement = r.Name;

                            if (currElement.Contains("Point_") && pointIndex < 5)
                            {
                                string text = r.ReadElementContentAsString();
                                string[] loCalPoint = text.Split(';');
                                vcoLoadedCal.LOVTFreq[pointIndex] = Convert.ToUInt32(loCalPoint[0]);
                                vcoLoadedCal.LOVTDac[pointIndex] = Convert.ToUInt32(loCalPoint[1]);
                                pointIndex++;
                            }


                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;

                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadVCOSrcVoltageTuningElement of KrakatoaCal.cs", ex);
            }

            return ret;
        }

        /// <summary>
        /// Walks the VCO section until its end tag. The version is read and ignored, and the
        /// sub-readers' results are not checked here.
        /// </summary>
        private bool ReadVCOCalDetail(XmlTextReader r)
        {
            bool ret = true;

            string currElement = "";
            bool done = false;

            try
            {
                while (!done)
                {
                    if (!r.Read())
                    {
                        ret = false;
                        break;
                    }
                    XmlNodeType nType = r.NodeType;
                    switch (nType)
                    {
                        case XmlNodeType.Element:
                            currElement = r.Name;
                            switch (currElement)
                            {
                                case "CalVersion":
                                    r.ReadElementContentAsInt();
                                    break;
                                case "Temperature":
                                    // The decimal is cast to Int16, which truncates toward zero,
                                    // so 25.7 is stored as 25.
                                    vcoLoadedCal.TemperatureSensor = (Int16)r.ReadElementContentAsDecimal();
                                    break;
                                case "SrcVoltageTuning":
                                    ReadVCOSrcVoltageTuningElement(r);
                                    break;
                                case "LOVoltageTuning":
                                    ReadVCOLOVoltageTuningElement(r);
                                    break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of VCO cal", ex);
            }

            return (ret);


        }

        /// <summary>
        /// Function that reads the VCO cal and loads it into the hardware
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        private bool LoadVCOCal(XmlTextReader r)
        {
            // Combined-load path: a fresh struct, a parse, and on success a push through
            // ConnectToMobiusToLoadAllHWCal, leaving sweep control to LoadAllHardwareCal.
            bool ret = true;

            try
            {
                vcoLoadedCal = CreateVCOCalStruct();
                ret = ReadVCOCalDetail(r);

                if (ret)
                {
                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.VCO;
                    ConnectToMobiusToLoadAllHWCal(MTEnum.HardwareCalEnum.VCO);
                    return (ret);
                }
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }

            catch (System.Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in LoadVCOCal(XmlTextReader) of KrakatoaCal.cs", ex);
            }

            return (ret);
        }

        /// <summary>
        /// Loads a VCO file: checks the CalType against "VCO", parses into a fresh struct, and on
        /// success pushes it with sweep stop and restart through ConnectToMobiusToLoad.
        /// </summary>
        public bool LoadVCOCal(string pathName)
        {
            bool ret = true;

            try
            {
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    r.XmlResolver = null;
                    vcoLoadedCal = CreateVCOCalStruct();

                    r.ReadToFollowing("HardwareCal");
                    //check if the contents of the file match the name
                    string calName = r.GetAttribute("CalType");
                    if (calName.CompareTo(MTEnum.HardwareCalEnum.VCO.ToString()) != 0)
                    {
                        ret = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.InvalidDiskFileType, "File not valid for this cal.", "Invalid File");
                    }



                    ret = ReadVCOCalDetail(r);

                    if (ret)
                    {
                        HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.VCO;
                        ConnectToMobiusToLoad(MTEnum.HardwareCalEnum.VCO);
                        return (ret);
                    }
                }

            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }

            catch (System.Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of HundredMHzCal.cs", ex);
            }

            return (ret);
        }
        #endregion

        #region Time Base Cal

        /// <summary>
        /// Allocates a time-base struct with a fresh time-stamp struct for the readers and writers
        /// to fill.
        /// </summary>
        private IAcDs.DspConst.HWC_100MHZ_CAL_COEFF CreateTimeBaseCalStruct()
        {
            IAcDs.DspConst.HWC_100MHZ_CAL_COEFF tsStruct;
            tsStruct = new IAcDs.DspConst.HWC_100MHZ_CAL_COEFF();
            tsStruct.time_stamp = new IAcDs.DspConst.TIME_STAMP_STRUCT();
            return tsStruct;
        }

        /// <summary>
        /// Fills timeBaseSavedCal from the module. On hardware, the fetched DAC is then copied to
        /// the diagnostics manual-cal DacNumber. In simulation, the method returns with an empty
        /// struct before that copy.
        /// </summary>
        internal void GetTimeBaseCalStruct()
        {
            if (HardwareController.SysCtrl.IsSimulationMode)
            {
                timeBaseSavedCal = CreateTimeBaseCalStruct();
                return;
            }

            if (Mobius2 != null)
            {
                timeBaseSavedCal = CreateTimeBaseCalStruct();

                try
                {
                    Mobius2.GetTimeBaseCalConfig(ref timeBaseSavedCal);
                }
                catch (System.Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex.Message + ": GetTimeBaseCalStruct in KrakatoaCal.cs");
                }
            }
            // This also runs when Mobius2 is null, copying the DAC from whatever time-base struct
            // was saved before.
            HardwareController.SysCtrl.Diagnostics.HardwareCal.HundredMHzCal.ManualCal.DacNumber = timeBaseSavedCal.dac;


        }

        /// <summary>
        /// function writes the Hundred Mhz Cal contents to file
        /// HardwareCal.stHwTimeBaseCal_t
        /// </summary>
        /// <param name="w"></param>
        /// <returns></returns>
        internal bool WriteContentFileTimeBaseCal(XmlTextWriter w)
        {
           // Writes the time-base section: a fixed CalVersion of 1, the checksum, the time stamp,
           // the temperature and the DAC number, then closes the header element.
           GenerateHeader("TimeBaseCal", w);
           XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
           XMLHelper.WriteXMLElementInt("CheckSum", timeBaseSavedCal.Checksum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", timeBaseSavedCal.time_stamp, w);
            w.WriteComment("Temperature in Celcius");
            // The stored temperature is divided by 100 for the file, so a stored 2534 is written
            // as 25.34.
            XMLHelper.WriteXMLElementFloat("Temperature", (float)timeBaseSavedCal.TemperatureSensor / 100, w);
            XMLHelper.WriteXMLElementUInt("DacNum", timeBaseSavedCal.dac, w);

            w.WriteEndElement();
            return (true);

        }

        /// <summary>
        /// Combined-save step for the time base. In simulation, it stamps the current time and a
        /// checksum of 100 onto an empty struct. On hardware, it fetches from the module first.
        /// </summary>
        private bool SaveTimeBaseCal(XmlTextWriter w)
        {
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    timeBaseSavedCal = CreateTimeBaseCalStruct();
                    AssignTimeStampToNow(ref timeBaseSavedCal.time_stamp);
                    timeBaseSavedCal.Checksum = 100;
                    WriteContentFileTimeBaseCal(w);
                }
                else
                {
                    if (Mobius2 != null)
                    {
                        GetTimeBaseCalStruct();
                        WriteContentFileTimeBaseCal(w);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }

            return (true);
        }

        public bool SaveTimeBaseCal(string pathName)
        {
            bool ret = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    timeBaseSavedCal = CreateTimeBaseCalStruct();
                    AssignTimeStampToNow(ref timeBaseSavedCal.time_stamp);
                    timeBaseSavedCal.Checksum = 100;
                    ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.HundredMHz);
                }
                else
                {
                    if (Mobius2 != null)
                    {
                        Mobius2.StopSweep();                        
                        GetTimeBaseCalStruct();
                        ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.HundredMHz);
                        Mobius2.StartSweepIfNeeded(false);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            finally
            {
                SetFileReadOnly(pathName);
            }
            return (ret);
        }

        /// <summary>
        /// Walks the time-base section into timeBaseLoadedCal until its end tag. The version is
        /// read and discarded, and the other elements may come in any order.
        /// </summary>
        private bool ReadTimeBaseCalDetail(XmlTextReader r)
        {
            bool ret = true;

            string currElement = "";
            bool done = false;

            try
            {
                while (!done)
                {
                    if (!r.Read())
                    {
                        ret = false;
                        break;
                    }
                    XmlNodeType nType = r.NodeType;
                    switch (nType)
                    {
                        case XmlNodeType.Element:
                            currElement = r.Name;
                            switch (currElement)
                            {
                                case "CalVersion":
                                    r.ReadElementContentAsInt();
                                    break;
                                case "CheckSum":
                                    timeBaseLoadedCal.Checksum = r.ReadElementContentAsInt();
                                    break;
                                case "TimeStamp":
                                    ReadTimeElement(r, ref timeBaseLoadedCal.time_stamp);
                                    break;
                                case "DacNum":
                                    // The explicit cast to UInt16 runs unchecked, so a value above
                                    // 65535 wraps instead of failing.
                                    timeBaseLoadedCal.dac = (UInt16)r.ReadElementContentAsInt();
                                    break;
                                case "Temperature":
                                    timeBaseLoadedCal.TemperatureSensor = (float)r.ReadElementContentAsDecimal();
                                    break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadTimeBaseCalDetail of KrakatoaCal.cs", ex);
            }

            return (ret);


        }

        /// <summary>
        /// Combined-load path for the time base. After the push, the loaded DAC is mirrored into
        /// the diagnostics manual-cal DacNumber, as in the single-file path.
        /// </summary>
        private bool LoadTimeBaseCal(XmlTextReader r)
        {
            bool ret = true;

            try
            {
                timeBaseLoadedCal = CreateTimeBaseCalStruct();
                ret = ReadTimeBaseCalDetail(r);

                if (ret)
                {
                    
                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.HundredMHz;

                    ConnectToMobiusToLoadAllHWCal(MTEnum.HardwareCalEnum.HundredMHz);
                    
                    HardwareController.SysCtrl.Diagnostics.HardwareCal.HundredMHzCal.ManualCal.DacNumber = timeBaseLoadedCal.dac;
                    return (ret);
                }
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }
            catch (System.Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in LoadTimeBaseCal(XmlTextReader) of KrakatoaCal.cs", ex);
            }
            return (ret);
        }

        /// <summary>
        /// Loads a time-base file. The CalType is compared with the literal "TimeBaseCal", the name
        /// GenerateHeader writes, rather than the HundredMHz enum name.
        /// </summary>
        public bool LoadTimeBaseCal(string pathName)
        {
            bool ret = true;

            try
            {
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    r.XmlResolver = null;
                    timeBaseLoadedCal = CreateTimeBaseCalStruct();

                    r.ReadToFollowing("HardwareCal");
                    //check if the contents of the file match the name
                    string calName = r.GetAttribute("CalType");
                    if (calName.CompareTo("TimeBaseCal") != 0)
                    {
                        ret = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.InvalidDiskFileType, "File not valid for this cal.", "Invalid File");
                    }



                    ret = ReadTimeBaseCalDetail(r);

                    if (ret)
                    {
                        HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.HundredMHz;
                        ConnectToMobiusToLoad( MTEnum.HardwareCalEnum.HundredMHz);
                        HardwareController.SysCtrl.Diagnostics.HardwareCal.HundredMHzCal.ManualCal.DacNumber = timeBaseLoadedCal.dac;
                        return (ret);
                    }
                }
                

            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }

            catch (System.Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in LoadTimeBaseCal of KrakatoaCal.cs", ex);
            }

            return (ret);
        }
        #endregion



        #region KFactor Cal Save/Load
        /// <summary>
        /// Returns a default KFactor struct. No arrays need allocating for this type.
        /// </summary>
        private KFactorGainStruct CreateKFactorStruct()
        {
            KFactorGainStruct ifStruct = new KFactorGainStruct();
 
            return ifStruct;
        }

        /// <summary>
        /// Fills kFactorSavedCal from the module's reference-channel IF gain corrections after
        /// stopping the sweep. Failures are logged and leave the empty struct.
        /// </summary>
        private void GetKFactorCal()
        {
            if (HardwareController.SysCtrl.IsSimulationMode)
            {
                kFactorSavedCal = CreateKFactorStruct();
                return;
            }

            if (Mobius2 != null)
            {
                Mobius2.StopSweep();
                kFactorSavedCal = CreateKFactorStruct();

                try
                {
                    Mobius2.GetRefChannelIFGainCorrections(ref kFactorSavedCal);

                }
                catch (System.Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex.Message);
                }
                

            }
        }

        /// <summary>
        /// function writes the Kfactor Cal contents to file
        /// 
        /// CalVersion, Checksum, timestamp,
        /// temp, real10db ,imag 10db ,fraction par , etc
        /// </summary>
        /// <param name="w"></param>
        /// <returns></returns>
        internal bool WriteContentFileKFactorCal(XmlTextWriter w)
        {
            // Writes the KFactor section: the version, checksum, time stamp, temperature and three
            // complex gains. The reader relies on WriteComplexVal producing Real and Imag children
            // inside each Gain_ element.
            GenerateHeader("KFactor", w);

            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
            XMLHelper.WriteXMLElementInt("CheckSum", kFactorSavedCal.Checksum, w);            
            XMLHelper.WriteTimeStampStruct("TimeStamp", kFactorSavedCal.time_stamp, w);
            w.WriteComment("Temperature in Celcius");
            XMLHelper.WriteXMLElementFloat("Temperature", kFactorSavedCal.TemperatureSensor, w);
            // The order 10 dB, 20 dB, 30 dB matters, because ReadKFactorCalDetail stops reading
            // after the end tag that follows Gain_30dB.
            XMLHelper.WriteComplexVal("Gain_10dB", kFactorSavedCal.cmplx_10dB_r, kFactorSavedCal.cmplx_10dB_i, w);
            XMLHelper.WriteComplexVal("Gain_20dB", kFactorSavedCal.cmplx_20dB_r, kFactorSavedCal.cmplx_20dB_i, w);
            XMLHelper.WriteComplexVal("Gain_30dB", kFactorSavedCal.cmplx_30dB_r, kFactorSavedCal.cmplx_30dB_i, w);


            //
            // close off struct
            //
            w.WriteEndElement();
            return (true);

        }

        /// <summary>
        /// Combined-save step for KFactor. The extra try around GetKFactorCal logs a fetch failure
        /// and still writes whatever the saved struct holds.
        /// </summary>
        private bool SaveKFactorCal(XmlTextWriter w)
        {
 
             try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    kFactorSavedCal = CreateKFactorStruct();
                    AssignTimeStampToNow(ref kFactorSavedCal.time_stamp);
                    kFactorSavedCal.Checksum = 100;
                    WriteContentFileKFactorCal(w);
                }
                else
                {
                    if (Mobius2 != null)
                    {
                        try
                        {
                            GetKFactorCal();
                        }
                        catch (System.Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message);
                        }                        
                        WriteContentFileKFactorCal(w);
                    }

                   
                }
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }

            return (true);
        }



        /// <summary>
        /// Saves KFactor to its own file. A failed fetch is logged and the file is still written
        /// from the current saved struct.
        /// </summary>
        public bool SaveKFactorCal(string pathName)
        {
            bool ret = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    kFactorSavedCal = CreateKFactorStruct();
                    AssignTimeStampToNow(ref kFactorSavedCal.time_stamp);
                    kFactorSavedCal.Checksum = 100;
                    ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.KFactor);
                }
                else
                {
                    if (Mobius2 != null)
                    {
                        Mobius2.StopSweep();
                        try
                        {
                            GetKFactorCal();
                        }
                        catch (System.Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message);
                        }
                        ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.KFactor);
                        Mobius2.StartSweepIfNeeded(false);
                    }
                } 
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            finally
            {
                SetFileReadOnly(pathName);
            }
            return (ret);
        }

        /// <summary>
        /// Parses a KFactor section into kfactorLoadedCal. Each Gain_ element sets which gain the
        /// following Real and Imag values belong to. Unlike the other readers, this loop does not
        /// stop at the first end tag, because the Gain_10dB and Gain_20dB end tags come before the
        /// data is complete.
        /// </summary>
        private bool ReadKFactorCalDetail(XmlTextReader r)
        {
            bool ret = true;

            string currElement = "";
            bool done = false;
            // Before any Gain_ element is seen, gainVal matches none of the cases, so stray Real
            // or Imag elements are not stored.
            NetIFGain gainVal=NetIFGain.ONE_TO_ONE;

            try
            {
                while (!done)
                {
                    if (!r.Read())
                    {
                        ret = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            currElement = r.Name;

                            switch (currElement)
                            {
                                case "CalVersion":
                                    r.ReadElementContentAsInt();
                                    break;

                                case "CheckSum":
                                    kfactorLoadedCal.Checksum = r.ReadElementContentAsInt();
                                    break;

                                case "TimeStamp":
                                    ReadTimeElement(r, ref kfactorLoadedCal.time_stamp);
                                    break;

                                case "Temperature":
                                    kfactorLoadedCal.TemperatureSensor = (Int16)r.ReadElementContentAsDecimal();
                                    break;

                                case "Gain_10dB":
                                    // Only the current gain is recorded here. The element's
                                    // children are read on later passes of the loop.
                                    gainVal = NetIFGain.TEN_TO_ONE;
                                    break;
                                case "Gain_20dB":
                                    gainVal = NetIFGain.TWENTY_TO_ONE;
                                    break;
                                case "Gain_30dB":
                                    gainVal = NetIFGain.THIRTY_TO_ONE;
                                    break;


                                // Real and Imag are routed by gainVal. For example, a Real read
                                // after Gain_20dB goes to cmplx_20dB_r.
                                case "Real":
                                    switch (gainVal)
                                    {
                                        case NetIFGain.TEN_TO_ONE:
                                            kfactorLoadedCal.cmplx_10dB_r = r.ReadElementContentAsFloat();
                                            break;

                                        case NetIFGain.TWENTY_TO_ONE:
                                            kfactorLoadedCal.cmplx_20dB_r = r.ReadElementContentAsFloat();
                                            break;

                                        case NetIFGain.THIRTY_TO_ONE:
                                            kfactorLoadedCal.cmplx_30dB_r = r.ReadElementContentAsFloat();
                                            break;
                                    }
                                    break;

                                case "Imag":
                                    switch (gainVal)
                                    {
                                        case NetIFGain.TEN_TO_ONE:
                                            kfactorLoadedCal.cmplx_10dB_i = r.ReadElementContentAsFloat();
                                            break;

                                        case NetIFGain.TWENTY_TO_ONE:
                                            kfactorLoadedCal.cmplx_20dB_i = r.ReadElementContentAsFloat();
                                            break;

                                        case NetIFGain.THIRTY_TO_ONE:
                                            kfactorLoadedCal.cmplx_30dB_i = r.ReadElementContentAsFloat();
                                            break;

                                    }
                                    break;
                            }



                            break;
                        case XmlNodeType.EndElement:
                            // The first end tag seen after Gain_30dB has started ends the loop.
                            // Real and Imag consume their own end tags, so that end tag is the one
                            // closing Gain_30dB.
                            if (gainVal == NetIFGain.THIRTY_TO_ONE)
                            {
                                done = true;
                                // Two more nodes after that end tag are consumed before control
                                // returns to the caller.
                                r.Read();
                                r.Read();
                            }
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of KFactor cal", ex);
            }

            return (ret);


        }

        /// <summary>
        /// Function that reads the KFactor cal and loads it into the hardware
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        private bool LoadKFactorCal(XmlTextReader r)
        {
            // Combined-load path for KFactor: a fresh struct, a parse, then a push through
            // ConnectToMobiusToLoadAllHWCal. That push also runs AssignKFactorCalCoefficient.
            bool ret = true;

            try
            {
                kfactorLoadedCal = CreateKFactorStruct();
                ret = ReadKFactorCalDetail(r);

                if (ret)
                {
                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.KFactor;
                    ConnectToMobiusToLoadAllHWCal(MTEnum.HardwareCalEnum.KFactor);
                    return (ret);
                }
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }

            catch (System.Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of SourceCal.cs", ex);
            }

            return (ret);
        }

        /// <summary>
        /// Loads a KFactor file after checking that its CalType is "KFactor", then pushes it
        /// through ConnectToMobiusToLoad.
        /// </summary>
        public bool LoadKFactorCal(string pathName)
        {
            bool ret = true;

            try
            {
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    r.XmlResolver = null;
                    kfactorLoadedCal = CreateKFactorStruct();

                    r.ReadToFollowing("HardwareCal");
                    //check if the contents of the file match the name
                    string calName = r.GetAttribute("CalType");
                    if (calName.CompareTo(MTEnum.HardwareCalEnum.KFactor.ToString()) != 0)
                    {
                        ret = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.InvalidDiskFileType, "File not valid for this cal.", "Invalid File");
                    }



                    ret = ReadKFactorCalDetail(r);


                    //
                    // *** we Don't create a factory struct _PORT_CAL_FACTORY_CONFIG_,
                    // and then store it into the persistent file.  On next boot up, 
                    //  we will re-load KFATOR cal (stored in a different file).
                    //
                    if (ret)
                    {
                        HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.KFactor;
                        ConnectToMobiusToLoad(MTEnum.HardwareCalEnum.KFactor);
                        return (ret);
                    }
                }

            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }

            catch (System.Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of HundredMHzCal.cs", ex);
            }

            return (ret);
        }

        #endregion


        #region IF Normalization Save/Load

        /// <summary>
        /// Allocates the 699-entry Freq and CalVal arrays. DataPoints must stay within that size
        /// for both the writer and ReadIFNormCoeff.
        /// </summary>
        private FACTORY_IF_NORM_CONFIG CreateIFNormalizationStruct()
        {
            FACTORY_IF_NORM_CONFIG ifStruct;
            ifStruct = new FACTORY_IF_NORM_CONFIG();
            ifStruct.time_stamp = new TIME_STAMP_STRUCT();
            ifStruct.CalVal = new byte[699];
            ifStruct.Freq = new uint[699];

            return ifStruct;
        }

        /// <summary>
        /// Fills ifNormSavedCal from the module after stopping the sweep. Failures are logged and
        /// leave the empty struct.
        /// </summary>
        private void GetIFNormalizationCal()
        {
            if (HardwareController.SysCtrl.IsSimulationMode)
            {
                ifNormSavedCal = CreateIFNormalizationStruct();
                return;
            }

            if (Mobius2 != null)
            {
                Mobius2.StopSweep();
                ifNormSavedCal = CreateIFNormalizationStruct();
                try
                {
                    Mobius2.GetIFNormalizationData(ref ifNormSavedCal);
                }
                catch (System.Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex.Message + ": GetIFNormalizationCal");
                }
            }
        }



        private void WriteIfNormCoeff(string ElementName, double freq, byte val, XmlTextWriter w)
        {
            w.WriteStartElement(ElementName);
            XMLHelper.WriteXMLElementDouble("Freq", freq, w);
            XMLHelper.WriteXMLElementFloat("Val", val, w);
            w.WriteEndElement();
        }

        /// <summary>
        /// function writes the IF Normalization Cal contents to file
        /// </summary>
        /// <param name="w"></param>
        /// <returns></returns>
        internal bool WriteContentFileIFNormalizationCal(XmlTextWriter w)
        {
            // Writes the IF normalization section: the version, checksum, time stamp, temperature,
            // TotalPoints, and a Coefficient element of "freq;val" Point_ rows.
            GenerateHeader("IFNormalization", w);


            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
            XMLHelper.WriteXMLElementInt("CheckSum", ifNormSavedCal.Checksum, w);
           
            XMLHelper.WriteTimeStampStruct("TimeStamp", ifNormSavedCal.time_stamp, w);
            
            w.WriteComment("Temperature in Celcius");
            XMLHelper.WriteXMLElementFloat("Temperature", ifNormSavedCal.TemperatureSensor, w);

            // DataPoints comes from the module and drives the loop below, so it must not exceed
            // the 699 entries allocated by CreateIFNormalizationStruct.
            Int32 ifNormPoints = ifNormSavedCal.DataPoints;

            XMLHelper.WriteXMLElementInt("TotalPoints", ifNormPoints, w);

            w.WriteStartElement("Coefficient");
            w.WriteComment("freq[hz];Val");
            //
            // Freq, Val
            //
            for (int cnt = 0; cnt < ifNormPoints; cnt++)
            {
                string line = ifNormSavedCal.Freq[cnt].ToString() + ";" + ifNormSavedCal.CalVal[cnt].ToString();
                XMLHelper.WriteXMLElementString("Point_" + cnt.ToString(), line, w);
            }
            w.WriteEndElement();

            //
            // end IF norm
            //
            w.WriteEndElement();

            return (true);

        }

        /// <summary>
        /// Combined-load path for the IF filter: a fresh struct, a parse, then a push through
        /// ConnectToMobiusToLoadAllHWCal.
        /// </summary>
        private bool LoadIFFilterCal(XmlTextReader r)
        {
            bool ret = true;

            try
            {
                ifFilterLoadedCal = CreateIFFilterCalStruct();
                ret = ReadIFFilterCalDetail(r);
                if (ret)
                {
                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.IFFilterCal;
                    ConnectToMobiusToLoadAllHWCal(MTEnum.HardwareCalEnum.IFFilterCal);
                    return (ret);
                }
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }
            catch (System.Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in LoadIFFilterCal(XmlTextReader) of KrakatoaCal.cs", ex);
            }

            return (ret);

        }


        /// <summary>
        /// Loads an IF filter file, checking its CalType against the literal "IFFilterCal" before
        /// parsing and pushing it.
        /// </summary>
        public bool LoadIFFilterCal(string pathName)
        {
            bool ret = true;

            try
            {
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    r.XmlResolver = null;
                    ifFilterLoadedCal = CreateIFFilterCalStruct();

                    r.ReadToFollowing("HardwareCal");
                    //check if the contents of the file match the name
                    string calName = r.GetAttribute("CalType");
                    if (calName.CompareTo("IFFilterCal") != 0)
                    {
                        ret = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.InvalidDiskFileType, "File not valid for this cal.", "Invalid File");
                    }



                    ret = ReadIFFilterCalDetail(r);

                    if (ret)
                    {
                        HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.IFFilterCal;
                        ConnectToMobiusToLoad(MTEnum.HardwareCalEnum.IFFilterCal);
                        return (ret);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }


            catch (System.Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in LoadIFFIlterCal of KrakatoaCal", ex);
            }

            return (ret);
        }


        
        public bool SaveIFFilterCal(string pathName)
        {
            bool ret = true;
                // Saves the IF filter cal to its own file. A VNASystemException is caught here and
                // not passed on, and this method does not call SetFileReadOnly.
                try
                {
                    if (HardwareController.SysCtrl.IsSimulationMode)
                    {
                        ifFilterSavedCal = CreateIFFilterCalStruct();
                        AssignTimeStampToNow(ref ifFilterSavedCal.time_stamp);
                        ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.IFFilterCal);
                    }
                    else
                    {
                        if (Mobius2 != null)
                        {
                            Mobius2.StopSweep();
                            GetIFFilterCalibrationData();
                            ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.IFFilterCal);
                            Mobius2.StartSweepIfNeeded(false);
                        }
                    }

                }
                catch (VNAException.VNASystemException)
                {

                }
            
            return (ret);

        }
        /// <summary>
        /// Combined-save step for the IF filter. In simulation, it stamps the current time onto an
        /// empty struct; on hardware, it fetches from the module first.
        /// </summary>
        private bool SaveIFFilterCal(XmlTextWriter w)
        {
            bool ret = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    ifFilterSavedCal = CreateIFFilterCalStruct();
                    AssignTimeStampToNow(ref ifFilterSavedCal.time_stamp);
                    ret = WriteContentFileIFFilterCal(w);
                }
                else
                {
                    if (Mobius2 != null)
                    {
                        GetIFFilterCalibrationData();
                        ret = WriteContentFileIFFilterCal(w);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }

            return (ret);
        }
        /// <summary>
        /// Allocates the four-entry Fine_BW_Code array and zeroes the scalar fields that the writer
        /// emits.
        /// </summary>
        private IF_FILTER_CAL_CONFIG CreateIFFilterCalStruct()
        {
            IF_FILTER_CAL_CONFIG ifStruct = new IF_FILTER_CAL_CONFIG();
            ifStruct.time_stamp = new TIME_STAMP_STRUCT();
            ifStruct.Fine_BW_Code = new byte[4];
            ifStruct.TemperatureSensor = 0;
            ifStruct.Reserved1 = 0;
            ifStruct.Checksum = 0;
            return ifStruct;

        }

        /// <summary>
        /// Fills ifFilterSavedCal from the module after stopping the sweep. Failures are logged and
        /// leave the empty struct.
        /// </summary>
        private void GetIFFilterCalibrationData()
        {
            if (HardwareController.SysCtrl.IsSimulationMode)
            {
                ifFilterSavedCal = CreateIFFilterCalStruct();
                return;
            }

            if (Mobius2 != null)
            {
                Mobius2.StopSweep();
                ifFilterSavedCal = CreateIFFilterCalStruct();
                try
                {
                    Mobius2.ReadIFFilterCalData(ref ifFilterSavedCal);
                }
                catch (System.Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex.Message + ": GetIFFilterCalibrationData");
                }
            }
        }
        internal bool WriteContentFileIFFilterCal(XmlTextWriter w)
        {
            // The channel names map array positions 0 to 3 to A1, B1, B2 and A2.
            // ReadIFFilterCalDetail uses the same mapping, so A2 is stored at index 3 and B2 at
            // index 2.
            string ch = "A1";
            GenerateHeader("IFFilterCal", w);
            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", ifFilterSavedCal.time_stamp, w);
            for (int channel = 0; channel <= 3; channel++)
            {
                switch (channel)
                {
                    case 0: ch = "A1";
                        break;
                    case 1: ch = "B1";
                        break;
                    case 2: ch = "B2";
                        break;
                    case 3: ch = "A2";
                        break;
                    default:
                        break;
                }
                XMLHelper.WriteXMLElementInt(ch, Convert.ToInt16(ifFilterSavedCal.Fine_BW_Code[channel]), w);
            }
            w.WriteComment("Temperature in Celcius");
            // The stored temperature is in hundredths, so 2534 is written as 25.34.
            XMLHelper.WriteXMLElementFloat("Temperature", ifFilterSavedCal.TemperatureSensor / 100.0f, w);
            XMLHelper.WriteXMLElementInt("Reserved", ifFilterSavedCal.Reserved1, w);
            XMLHelper.WriteXMLElementInt("CheckSum", ifFilterSavedCal.Checksum, w);
            
            w.WriteEndElement();

            return (true);

        }

        /// <summary>
        /// Parses an IF filter section into ifFilterLoadedCal. Elements may come in any order, and
        /// the loop ends at the section's end tag.
        /// </summary>
        private bool ReadIFFilterCalDetail(XmlTextReader r)
        {
            bool ret = true;

            string currElement = "";
            bool done = false;
            try
            {
                while (!done)
                {
                    if (!r.Read())
                    {
                        ret = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            currElement = r.Name;

                            switch (currElement)
                            {
                                case "CalVersion":
                                    r.ReadElementContentAsInt();
                                    break;

                                case "TimeStamp":
                                    ReadTimeElement(r, ref ifFilterLoadedCal.time_stamp);
                                    break;

                                case "A1":
                                    ifFilterLoadedCal.Fine_BW_Code[0] = Convert.ToByte(r.ReadElementContentAsInt());
                                    break;
                                case "B1":
                                    ifFilterLoadedCal.Fine_BW_Code[1] = Convert.ToByte(r.ReadElementContentAsInt());
                                    break;
                                case "A2":
                                    // A2 maps to index 3 and B2 to index 2, mirroring the write
                                    // order. Convert.ToByte throws for values outside 0 to 255,
                                    // and the catch below logs that and returns false.
                                    ifFilterLoadedCal.Fine_BW_Code[3] = Convert.ToByte(r.ReadElementContentAsInt());
                                    break;
                                case "B2":
                                    ifFilterLoadedCal.Fine_BW_Code[2] = Convert.ToByte(r.ReadElementContentAsInt());
                                    break;
                                case "Temperature":
                                    // The float is cast to Int16 before scaling, so the fraction
                                    // is dropped. For example, 25.34 becomes 25 and then 2500.
                                    ifFilterLoadedCal.TemperatureSensor = (Int16) r.ReadElementContentAsFloat();
                                    ifFilterLoadedCal.TemperatureSensor = (Int16)(ifFilterLoadedCal.TemperatureSensor * 100);
                                    break;
                                case "Reserved":
                                    ifFilterLoadedCal.Reserved1 = Convert.ToInt16(r.ReadElementContentAsInt());
                                    break;
                                case "CheckSum":
                                    ifFilterLoadedCal.Checksum = r.ReadElementContentAsInt();
                                    break;
                            }



                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of KFactor cal", ex);
            }

            return (ret);


        }
        public bool SaveIFNormalizationCal(string pathName)
        {
            bool ret = true;
            try
            {

                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    ifNormSavedCal = CreateIFNormalizationStruct();
                    AssignTimeStampToNow(ref ifNormSavedCal.time_stamp);
                    ifNormSavedCal.Checksum = 100;
                    ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.IFNormalization);
                }
                else
                {
                    if (Mobius2 != null)
                    {
                        Mobius2.StopSweep();
                        GetIFNormalizationCal();
                        ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.IFNormalization);
                        Mobius2.StartSweepIfNeeded(false);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            finally
            {
                SetFileReadOnly(pathName);
            }
             return (ret);
        }
        /// <summary>
        /// Combined-save step for IF normalization. It takes the same two paths as the public
        /// overload but does not touch the sweep.
        /// </summary>
        private bool SaveIFNormalizationCal(XmlTextWriter w)
        {
            bool ret = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    ifNormSavedCal = CreateIFNormalizationStruct();
                    AssignTimeStampToNow(ref ifNormSavedCal.time_stamp);
                    ifNormSavedCal.Checksum = 100;
                    ret = WriteContentFileIFNormalizationCal(w);
                }
                else
                {
                    if (Mobius2 != null)
                    {
                        GetIFNormalizationCal();
                        ret = WriteContentFileIFNormalizationCal(w);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }

            return (ret);
        }
        /// <summary>
        /// Function that reads the IF normalization coefficients ("Point_" elements)
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        private bool ReadIFNormCoeff(XmlReader r)
        {
            bool ret = true;

            string currElement = "";
            bool done = false;
            int pointIndex = 0;

            try
            {

                while (!done)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            currElement = r.Name;

                            // Points are capped by DataPoints, so TotalPoints must be read before
                            // Coefficient. If Coefficient comes first, DataPoints is still 0 and
                            // no point is stored.
                            if (currElement.Contains("Point_") && pointIndex < ifNormLoadedCal.DataPoints)
                            {
                                string text = r.ReadElementContentAsString();
                                string[] ifNormCoeff = text.Split(';');
                                ifNormLoadedCal.Freq[pointIndex] = Convert.ToUInt32(ifNormCoeff[0]);
                                // The value must fit a byte. For example, "120000000;37" stores
                                // 37, while 300 throws; the exception is logged and false is
                                // returned.
                                ifNormLoadedCal.CalVal[pointIndex] = Convert.ToByte(ifNormCoeff[1]);
                                pointIndex++;
                            }


                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;

                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadIFNormCoeff of KrakatoaCal.cs", ex);
            }

            return ret;
        }

        /// <summary>
        /// Walks the IF normalization section into ifNormLoadedCal until its end tag. Temperature
        /// is truncated to Int16 like in the KFactor and VCO readers.
        /// </summary>
        private bool ReadIFNormCalDetail(XmlTextReader r)
        {
            bool ret = true;

            string currElement = "";
            bool done = false;

            try
            {
                while (!done)
                {
                    if (!r.Read())
                    {
                        ret = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            currElement = r.Name;

                            switch (currElement)
                            {
                                case "CalVersion":
                                    r.ReadElementContentAsInt();
                                    break;

                                case "CheckSum":
                                    ifNormLoadedCal.Checksum = r.ReadElementContentAsInt();
                                    break;

                                case "TimeStamp":
                                    ReadTimeElement(r, ref ifNormLoadedCal.time_stamp);
                                    break;

                                case "Temperature":
                                    ifNormLoadedCal.TemperatureSensor = (Int16)r.ReadElementContentAsDecimal();
                                    break;

                                case "TotalPoints":
                                    ifNormLoadedCal.DataPoints = (UInt16)r.ReadElementContentAsInt();
                                    break;

                                case "Coefficient":
                                    ReadIFNormCoeff(r);
                                    break;
                            }



                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of KFactor cal", ex);
            }

            return (ret);


        }

        /// <summary>
        /// Function that reads the IF normalization cal and loads it into the hardware
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        private bool LoadIFNormalizationCal(XmlTextReader r)
        {
            // Combined-load path for IF normalization: a fresh struct, a parse, then a push
            // through ConnectToMobiusToLoadAllHWCal.
            bool ret = true;

            try
            {
                ifNormLoadedCal = CreateIFNormalizationStruct();
                ret = ReadIFNormCalDetail(r);

                if (ret)
                {
                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.IFNormalization;
                    ConnectToMobiusToLoadAllHWCal(MTEnum.HardwareCalEnum.IFNormalization);

                    return (ret);
                }
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }
            catch (System.Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in LoadIFNormalizationCal(XmlTextReader) of KrakatoaCal.cs", ex);
            }

            return (ret);
        }

        /// <summary>
        /// Loads an IF normalization file, checking that its CalType is the literal
        /// "IFNormalization", then pushes it with a sweep stop and restart.
        /// </summary>
        public bool LoadIFNormalizationCal(string pathName)
        {
            bool ret = true;
            try
            {
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    r.XmlResolver = null;
                    ifNormLoadedCal = CreateIFNormalizationStruct();

                    r.ReadToFollowing("HardwareCal");
                    //check if the contents of the file match the name
                    string calName = r.GetAttribute("CalType");
                    if (calName.CompareTo("IFNormalization") != 0)
                    {
                        ret = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.InvalidDiskFileType, "File not valid for this cal.", "Invalid File");
                    }



                    ret = ReadIFNormCalDetail(r);

                    if (ret)
                    {
                        HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.VCO;
                        ConnectToMobiusToLoad(MTEnum.HardwareCalEnum.IFNormalization);
                        return (ret);
                    }
                }

            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }


            catch (System.Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of IFNormalization.cs", ex);
            }

            return (ret);
        }
        #endregion


        #region Flatness Cal Save/Load
        private FlatPwrCalStruct CreateFlatnessCalStruct()
        {
            FlatPwrCalStruct ifStruct;
            ifStruct = new FlatPwrCalStruct();
            ifStruct.time_stamp = new TIME_STAMP_STRUCT();
            ifStruct.Freq = new uint[MaxFlatPwrFreq];
            // Three power levels, each with 20 target-power slots and 2000 Pwr and Atten entries.
            // That is 20 blocks of MaxFlatPwrFreq frequencies.
            ifStruct.PwrCal = new FlatPwrCal_Param[3];

            for (int k = 0; k < 3; k++)
            {
                ifStruct.PwrCal[k].TargetPwr = new short[20];
                ifStruct.PwrCal[k].Pwr = new short[2000];
                ifStruct.PwrCal[k].Atten = new ushort[2000];
            }
            return ifStruct;
        }
        
        /// <summary>
        /// Fills flatPwrSavedCal from the module after stopping the sweep. Failures are logged and
        /// leave the empty struct.
        /// </summary>
        private void GetFlatnessCal()
        {
            if (HardwareController.SysCtrl.IsSimulationMode)
            {
                flatPwrSavedCal = CreateFlatnessCalStruct();
                return;
            }

            if (Mobius2 != null)
            {
                Mobius2.StopSweep();
                flatPwrSavedCal = CreateFlatnessCalStruct();

                try
                {
                    Mobius2.GetFlatPowerCalData(ref flatPwrSavedCal);

                }
                catch (System.Exception ex)
                {                    
                    MtELWrapper.WriteErrorToEventLog(ex.Message + ": GetFlatnessCal()");
                }

            }
        }

        /// <summary>
        /// function writes the Flatness Cal contents to file
        /// 
        /// </summary>
        /// <param name="w"></param>
        /// <returns></returns>
        internal bool WriteContentFileFlatnessCal(XmlTextWriter w)
        {
            // Writes the flatness section: the header fields, then a Port1 element holding
            // TotalFreqPts, the Frequency list, and a Coefficients element with one child per
            // power level.
            GenerateHeader("FlatnessCal", w);

            
            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
            XMLHelper.WriteXMLElementInt("CheckSum", flatPwrSavedCal.Checksum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", flatPwrSavedCal.time_stamp, w);
            w.WriteComment("Temperature in Celcius");
            XMLHelper.WriteXMLElementFloat("Temperature", (float)flatPwrSavedCal.TemperatureSensor, w);
          

            //
            // write out port 1
            //
            w.WriteStartElement("Port1");
            // FreqPoints bounds every per-frequency loop here. It must not exceed MaxFlatPwrFreq,
            // or the Freq indexing overruns its array and the block offsets overlap.
            Int32 freqPts = flatPwrSavedCal.FreqPoints;
            XMLHelper.WriteXMLElementInt("TotalFreqPts", freqPts, w);

            w.WriteStartElement("Frequency");

            for (int cnt = 0; cnt < freqPts; cnt++)
            {
                XMLHelper.WriteXMLElementDouble("Freq_" + cnt.ToString(), flatPwrSavedCal.Freq[cnt], w);
            }
            w.WriteEndElement();

            w.WriteStartElement("Coefficients");
            // The levels are enumerated from PWR_LEVEL_HIGH up to, but not including,
            // PWR_LEVEL_NUM, so every level the enum lists before that marker gets a section.
            for (Mobius_USB_Interface.PwrLvlType pwrLvl = Mobius_USB_Interface.PwrLvlType.PWR_LEVEL_HIGH; pwrLvl < Mobius_USB_Interface.PwrLvlType.PWR_LEVEL_NUM; pwrLvl++)
            {
                WriteFlatnessCalCoeff(w, freqPts, pwrLvl);
            }
            // These three end tags close Coefficients, Port1 and the HardwareCal element, in that
            // order.
            w.WriteEndElement();
            w.WriteEndElement();
            w.WriteEndElement();

            return (true);

        }

        /// <summary>
        /// Writes one power level: its TotalPwrPts count, then one TargetPwr element per target
        /// point with Pwr and PwrPoint attributes and an Index_ row per frequency. The level's
        /// array index is the enum value, so the reader can map the element name back to the same
        /// slot.
        /// </summary>
        private void WriteFlatnessCalCoeff(XmlTextWriter w, int freqPts,PwrLvlType lvl)
        {
            string currLvl = "HighPwrLevel"; 
            int indx = 0;

            switch(lvl)
            {
                case PwrLvlType.PWR_LEVEL_HIGH:
                    currLvl = "HighPwrLevel"; indx = (int)PwrLvlType.PWR_LEVEL_HIGH;
                    break;
                case PwrLvlType.PWR_LEVEL_LOW:
                    currLvl = "LowPwrLevel"; indx = (int)PwrLvlType.PWR_LEVEL_LOW;
                    break;
                case PwrLvlType.PWR_LEVEL_MID:
                    currLvl = "MediumPwrLevel"; indx = (int)PwrLvlType.PWR_LEVEL_MID;
                    break;

            }

            w.WriteStartElement(currLvl);
            Int32 targetPwrPoints = flatPwrSavedCal.PwrCal[indx].PwrPoints;
            
           
            XMLHelper.WriteXMLElementInt("TotalPwrPts", targetPwrPoints, w);



            for (int targetPwrCnt = 0; targetPwrCnt < targetPwrPoints; targetPwrCnt++)
            {
                // The reader takes the target power from the Pwr attribute and relies on element
                // order for the slot; PwrPoint is not read back.
                w.WriteStartElement("TargetPwr");
                w.WriteStartAttribute("Pwr");
                w.WriteValue(flatPwrSavedCal.PwrCal[indx].TargetPwr[targetPwrCnt]);
                w.WriteEndAttribute();
                w.WriteStartAttribute("PwrPoint");
                w.WriteValue(targetPwrCnt);
                w.WriteEndAttribute();
                w.WriteComment("Frequency(Hz);Pwr(dbm);Atten");
                for (int cnt = 0; cnt < freqPts; cnt++)
                {
                    // Each row is "freq;pwr;atten". For target point 2 and frequency index 5, the
                    // block offset is 5 + 2 * 100 = 205 in both Pwr and Atten.
                    string line = flatPwrSavedCal.Freq[cnt].ToString() + ";" + flatPwrSavedCal.PwrCal[indx].Pwr[cnt + (targetPwrCnt * MaxFlatPwrFreq)].ToString() + ";" + flatPwrSavedCal.PwrCal[indx].Atten[cnt + (targetPwrCnt * MaxFlatPwrFreq)].ToString();
                    XMLHelper.WriteXMLElementString("Index_" + cnt.ToString(), line, w);
                }
                w.WriteEndElement();

            }
            w.WriteEndElement();

        }

        public bool SaveFlatnessPowerCal(string pathName)
        {
            bool ret = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    flatPwrSavedCal = CreateFlatnessCalStruct();
                    AssignTimeStampToNow(ref flatPwrSavedCal.time_stamp);
                    flatPwrSavedCal.Checksum = 100;
                    ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.Flatness);
                }
                else
                {
                    if (Mobius2 != null)
                    {
                        Mobius2.StopSweep();
                        GetFlatnessCal();
                        ret = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.Flatness);
                        Mobius2.StartSweepIfNeeded(false);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            finally
            {
                SetFileReadOnly(pathName);
            }
            return (ret);
        }

        /// <summary>
        /// Combined-save step for flatness. In simulation, it assigns MaxFlatPwrFreq as the
        /// checksum, the same value 100 that the public overload assigns.
        /// </summary>
        private bool SaveFlatnessPowerCal(XmlTextWriter w)
        {
            bool ret = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    flatPwrSavedCal = CreateFlatnessCalStruct();
                    AssignTimeStampToNow(ref flatPwrSavedCal.time_stamp);
                    flatPwrSavedCal.Checksum = MaxFlatPwrFreq;
                    ret = WriteContentFileFlatnessCal(w);
                }
                else
                {
                    if (Mobius2 != null)
                    {
                        GetFlatnessCal();
                        ret = WriteContentFileFlatnessCal(w);
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }

            return (ret);
        }

        /// <summary>
        /// Reads Freq_ elements into flatPwrLoadedCal.Freq in file order, up to FreqPoints, and
        /// stops at the Frequency end tag.
        /// </summary>
        private bool ReadFlatnessCalFrequency(XmlTextReader r)
        {
            bool ret = true;

            string currElement = "";
            bool done = false;
            int pointIndex = 0;
            try
            {
                while (!done)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            currElement = r.Name;
                            //
                            // read the values of the frequencies. 
                            if (currElement.Contains("Freq_") && pointIndex < flatPwrLoadedCal.FreqPoints)
                            {
                                // The double is cast to uint, so any fractional part is dropped.
                                flatPwrLoadedCal.Freq[pointIndex] = (uint) r.ReadElementContentAsDouble();
                                pointIndex++;
                            }

                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;

                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadIFNormCoeff of KrakatoaCal.cs", ex);
            }

            return ret;
        }

        /// <summary>
        /// Reads the Coefficients element. For each child element, it picks the level slot from the
        /// element name and lets ReadFlatnessCalPwrLvl consume that level. It stops at the
        /// Coefficients end tag.
        /// </summary>
        private bool ReadFlatnessCalCoefficients(XmlTextReader r)
        {
            bool ret = true;

            string currElement = "";
            bool done = false;
            
            try
            {
                while (!done)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                // A child with an unrecognised name falls back to slot 0 and is
                                // still read as a power level.
                                int indx = 0;
                                currElement = r.Name;

                                switch (currElement)
                                {
                                    case "HighPwrLevel":
                                        indx = (int)PwrLvlType.PWR_LEVEL_HIGH;
                                        break;

                                    case "LowPwrLevel":
                                        indx = (int)PwrLvlType.PWR_LEVEL_LOW;
                                        break;

                                    case "MediumPwrLevel":
                                        indx = (int)PwrLvlType.PWR_LEVEL_MID;
                                        break;
                                }

                                ReadFlatnessCalPwrLvl(r, indx);
                            break;
                            }
                        case XmlNodeType.EndElement:
                            done = true;
 
                            break;

                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadIFNormCoeff of KrakatoaCal.cs", ex);
            }

            return ret;
        }

        /// <summary>
        /// Reads one power level: TotalPwrPts, then each TargetPwr block in order, until the
        /// level's end tag. pwrPtIdx counts TargetPwr elements, and that count selects the block
        /// offset.
        /// </summary>
        private bool ReadFlatnessCalPwrLvl(XmlTextReader r,int lvl)
        {
            bool ret = true;

            string currElement = "";
            bool done = false;
            int pwrPtIdx = 0;
            try
            {
                while (!done)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                currElement = r.Name;

                                switch (currElement)
                                {
                                    case "TotalPwrPts":
                                        // The point count must fit a byte. A larger value throws,
                                        // and the catch below logs it and returns false.
                                        flatPwrLoadedCal.PwrCal[lvl].PwrPoints = Convert.ToByte(r.ReadElementContentAsInt());
                                        break;
                                    case "TargetPwr":
                                         // Slots are numbered by order, so more than 20 TargetPwr
                                         // elements run past the TargetPwr array. That exception
                                         // is also caught and logged.
                                         flatPwrLoadedCal.PwrCal[lvl].TargetPwr[pwrPtIdx] = Convert.ToInt16(r.GetAttribute("Pwr"));
                                        ReadFlatnessCalCoefficient(r, lvl,pwrPtIdx);
                                        pwrPtIdx++;
                                        break;
                                }
                                break;
                            }
                        case XmlNodeType.EndElement:
                            done = true;

                            break;

                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadIFNormCoeff of KrakatoaCal.cs", ex);
            }

            return ret;
        }

        /// <summary>
        /// Fills one target-power block from its Index_ rows, up to FreqPoints, and stops at the
        /// TargetPwr end tag. The comment node the writer placed inside TargetPwr matches no case
        /// and is passed over.
        /// </summary>
        private bool ReadFlatnessCalCoefficient(XmlTextReader r, int lvl, int offset)
        {
            bool ret = true;

            string currElement = "";
            bool done = false;
            int pointIndex = 0;
            int freqPoints = flatPwrLoadedCal.FreqPoints;
            try
            {
                while (!done)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            currElement = r.Name;

                            if (currElement.Contains("Index_") && pointIndex < freqPoints)
                            {
                                string text = r.ReadElementContentAsString();
                                string[] ifNormCoeff = text.Split(';');
                               
                                // The first field, the frequency, is not used; frequencies come
                                // from the Frequency element. For offset 2, row index 5 stores
                                // "…;-1200;37" at position 205 as Pwr -1200 and Atten 37.
                                flatPwrLoadedCal.PwrCal[lvl].Pwr[pointIndex + (offset * MaxFlatPwrFreq)] = Convert.ToInt16(ifNormCoeff[1]);
                                flatPwrLoadedCal.PwrCal[lvl].Atten[pointIndex + (offset * MaxFlatPwrFreq)] = Convert.ToUInt16(ifNormCoeff[2]);
                                pointIndex++;
                            }


                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;

                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadIFNormCoeff of KrakatoaCal.cs", ex);
            }

            return ret;
        }

        /// <summary>
        /// Walks the flatness section. Port1 is not named in the switch, so the reader simply steps
        /// into it and handles its children in this same loop. The first end tag reached here stops
        /// the loop.
        /// </summary>
        private bool ReadFlatnessCalDetail(XmlTextReader r)
        {
            bool ret = true;

            string currElement = "";
            bool done = false;
            
            try
            {
                while (!done)
                {
                    if (!r.Read())
                    {
                        ret = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            currElement = r.Name;

                            switch (currElement)
                            {
                                case "CalVersion":
                                    r.ReadElementContentAsInt();
                                    break;

                                case "CheckSum":
                                    flatPwrLoadedCal.Checksum = r.ReadElementContentAsInt();
                                    break;

                                case "TimeStamp":
                                    ret = ReadTimeElement(r, ref flatPwrLoadedCal.time_stamp);
                                    break;

                                case "Temperature":
                                    flatPwrLoadedCal.TemperatureSensor = (Int16)r.ReadElementContentAsDecimal();
                                    break;

                                case "TotalFreqPts":
                                    // TotalFreqPts must come before Frequency and Coefficients,
                                    // because both readers cap their points by FreqPoints.
                                    flatPwrLoadedCal.FreqPoints = (UInt16)r.ReadElementContentAsInt();
                                    break;

                                case "Frequency":
                                    ret = ReadFlatnessCalFrequency(r);
                                    break;

                                case "Coefficients":
                                    ret = ReadFlatnessCalCoefficients(r);
                                    break;
                            }



                            break;
                        case XmlNodeType.EndElement:
                            done = true;
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of KFactor cal", ex);
            }

            return (ret);


        }

        /// <summary>
        /// Function that reads the flatness power cal and loads it into the hardware
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        private bool LoadFlatnessPowerCal(XmlTextReader r)
        {
            // Combined-load path for flatness: a fresh struct with all arrays, a parse, then a
            // push through ConnectToMobiusToLoadAllHWCal.
            bool ret = true;

            try
            {
                flatPwrLoadedCal = CreateFlatnessCalStruct();
                ret = ReadFlatnessCalDetail(r);

                if (ret)
                {
                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.Flatness;
                    ConnectToMobiusToLoadAllHWCal(MTEnum.HardwareCalEnum.Flatness);
                    return (ret);
                }
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }
            catch (System.Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in LoadFlatnessPowerCal(XmlTextReader) of KrakatoaCal.cs", ex);
            }

            return (ret);
        }

        /// <summary>
        /// Loads a flatness file, checking that its CalType is the literal "FlatnessCal", the name
        /// the writer uses, rather than the Flatness enum name.
        /// </summary>
        public bool LoadFlatnessPowerCal(string pathName)
        {
            bool ret = true;

            try
            {
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    r.XmlResolver = null;
                    flatPwrLoadedCal = CreateFlatnessCalStruct();

                    r.ReadToFollowing("HardwareCal");
                    //check if the contents of the file match the name
                    string calName = r.GetAttribute("CalType");
                    if (calName.CompareTo("FlatnessCal") != 0)
                    {
                        ret = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.InvalidDiskFileType, "File not valid for this cal.", "Invalid File");
                    }

                    ret = ReadFlatnessCalDetail(r);
                    if (ret)
                    {
                        HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.Flatness;
                        ConnectToMobiusToLoad(MTEnum.HardwareCalEnum.Flatness);
                        return (ret);
                    }
                }

            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            catch (System.Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of flatness cal", ex);
            }

            return (ret);
        }
        #endregion


        public override void Perform()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void LogStatus(MTEnum.CalStatus status)
        {
            throw new Exception("The method or operation is not implemented.");
        }


        #region Save/Load All Hardware Cal

        /// <summary>
        /// Starts a combined file with a save-time comment, a simulation note when it applies, and
        /// the AllHardwareCal element with PC_Version and NIOS_FPGA_Version attributes. That
        /// element is left open for GenerateFileToSaveAllHC to close.
        /// </summary>
        private bool GenerateHeaderForAllHC(XmlTextWriter w)
        {
            bool ret = true;

            w.WriteComment("Cal saved on: " + DateTime.Now.ToString());
            if (SysCtrl.IsSimulationMode)
            {
                w.WriteComment("Is in simulation mode.");
            }

           
                w.WriteStartElement("AllHardwareCal");
                w.WriteStartAttribute("PC_Version");
                w.WriteValue("2.0.0f1"); 
                w.WriteEndAttribute();

                w.WriteStartAttribute("NIOS_FPGA_Version");
                w.WriteValue(SysCtrl.Configuration.DSPVersionNumber);
                w.WriteEndAttribute();

            
            return ret;
        }

        /// <summary>
        /// Writes a combined file in a fixed order: IF filter, time base, LO and ALC, each as its
        /// own HardwareCal section between marker comments. The sweep is stopped once up front, and
        /// the private save overloads do not restart it.
        /// </summary>
        private bool GenerateFileToSaveAllHC(string pathName)
        {
            bool ret = true;
            XmlTextWriter w = null;
            try
            {
                w = XMLHelper.CreateXMLFile(pathName);
                GenerateHeaderForAllHC(w);
                if (Mobius2 != null)
                {
                    Mobius2.StopSweep();
                }
                w.WriteComment("*********START IF FILTER CAL********");
                // The return values of the four section saves are not checked. A section that
                // writes nothing still gets its marker comments.
                SaveIFFilterCal(w);
                w.WriteComment("*********END IF FILTER CAL********");
                
                w.WriteComment("*********START TIME BASE CAL********");
                SaveTimeBaseCal(w);
                w.WriteComment("*********END TIME BASE CAL********");

                w.WriteComment("*********START LO CAL********");
                SaveLOCal(w);
                w.WriteComment("*********END LO CAL********");
                w.WriteComment("*********START ALC CAL********");
                SaveALCCal(w);
                w.WriteComment("*********END ALC CAL********");
                // Closes AllHardwareCal before the document is finished.
                w.WriteEndElement();

                //
                // finish document
                //

                w.WriteEndDocument();
                w.Flush();
                //
                // set sweep mode back on
                //
                if (Mobius2 != null)
                {
                    Mobius2.StartSweepIfNeeded(false);
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            catch (System.Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GenerateFileToSave of All Cal.", ex);
                ret = false;
            }
            finally
            {
                if (w != null)
                {
                    w.Close();
                }
            }

            return (ret);
        }

       /// <summary>
        /// Function saves the data out from structures into a file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool SaveAllHardwareCal(string fileName)
        {
            // Public entry for the combined save. It returns GenerateFileToSaveAllHC's result and
            // attempts SetFileReadOnly from finally in every case.
            bool ret = true;
            try
            {
                ret = GenerateFileToSaveAllHC(fileName);
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            finally
            {
                SetFileReadOnly(fileName);
            }
            return (ret);

        }

        /// <summary>
        /// This walks the children of AllHardwareCal and loads each known cal type in file order.
        /// </summary>
        private bool ReadAllHwCalDetail(XmlTextReader r)
        {
            // Each HardwareCal child is dispatched by its CalType to the matching private Load
            // method, which consumes the rest of that section with the same reader. Results of the
            // individual loads are ignored; their failures are logged inside them.
            bool ret = true;

            string currElement = "";
            string calElement = "";
            bool done = false;

            try
            {
                while (!done)
                {
                    if (!r.Read())
                    {
                        ret = false;
                        break;
                    }
                    XmlNodeType nType = r.NodeType;
                    switch (nType)
                    {
                        case XmlNodeType.Element:
                            currElement = r.Name;
                            // Only HardwareCal elements are acted on. Comments and other nodes
                            // between sections are passed over.
                            if (currElement == "HardwareCal")
                            {
                                calElement = r.GetAttribute("CalType");
                                switch (calElement)
                                {
                                    case "TimeBaseCal":
                                        LoadTimeBaseCal(r);
                                        break;
                                    case "FlatnessCal":
                                        LoadFlatnessPowerCal(r);
                                        break;
                                    case "IFNormalization":
                                        LoadIFNormalizationCal(r);
                                        break;
                                    case "IFFilterCal":
                                        LoadIFFilterCal(r);
                                        break;
                                    case "KFactor":
                                        LoadKFactorCal(r);
                                        break;
                                    case "VCO":
                                        LoadVCOCal(r);
                                        break;
                                    case "LO":
                                        LoadLOCal(r);
                                        break;
                                    case "ALC":
                                        LoadALCCal(r);
                                        break;
                                }
                            }

                            break;
                        case XmlNodeType.EndElement:                            
                            // The first end tag this loop sees itself is taken as the end of
                            // AllHardwareCal. Each section reader must therefore consume its own
                            // HardwareCal end tag, or that tag would end the combined load early.
                            done = true;
                            break;


                    }
                }

            }
            catch (Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAllHwCalDetail of Krakatoa.cs", ex);
            }

            return (ret);


        }

        /// <summary>
        /// Function iterates through an XML document look for the XMLTags in the all HW calblock
        /// </summary>
        /// <param name="pathName"></param>
        /// <returns></returns>
        public bool LoadAllHardwareCal(string pathName)
        {
            // Loads a combined file. The front panel is disabled, a wait message posted and the
            // sweep stopped before reading. The finally block re-enables the panel and restarts
            // the sweep on every exit path, including the early return on success.
            bool ret = true;

            SysCtrl.DisableFrontPanel(true);
            SysCtrl.InformClientOfDisplayMessage("Loading All Hardware Cal, Please Wait....", MTEnum.DisplayInfoType.Warning);
            if (Mobius2 != null)
            {
                Mobius2.StopSweep();
            }
            try
            {
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    r.XmlResolver = null;
                    // The reader is positioned on AllHardwareCal so that ReadAllHwCalDetail starts
                    // with its first child.
                    r.ReadToFollowing("AllHardwareCal");
                    ret = ReadAllHwCalDetail(r);
                    if (ret)
                    {
                        return ret;
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                ret = false;
                throw e;
            }
            catch (System.Exception ex)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in LoadAllHWCal of KrakatoaCal.cs", ex);
            }
            finally
            {
                SysCtrl.DisableFrontPanel(false);
                if (Mobius2 != null)
                {
                    Mobius2.StartSweepIfNeeded(false);
                }
            }

            return (ret);
        }
        #endregion

        #region Time Stamps

        /// <summary>
        /// Builds a new time stamp from the saved time-base struct and its temperature on each
        /// access. It reflects the last time-base fetch or simulated save, and a default struct
        /// before either.
        /// </summary>
        public ITimeStamp HardwareCalTimeStamp
        {
            get
            {
                return new TimeStamp( timeBaseSavedCal.time_stamp ,timeBaseSavedCal.TemperatureSensor);
            }

        }

        /// <summary>
        /// Asks the module for its first-use time stamp when a module is present, and otherwise
        /// returns the current time.
        /// </summary>
        internal ITimeStamp FirstUseTimeStamp
        {
            get
            {
                if (Mobius2 != null)
                {
                    return new TimeStamp(Mobius2.FirstUseTimeStamp);
                }
                else
                {
                    return new TimeStamp(DateTime.Now);
                }
            }
        }

        /// <summary>
        /// Returns the copy stored by SetFirstUseTimeStamp, or null if none has been stored.
        /// </summary>
        internal ITimeStamp FirstUseTimeStampToSet
        {
            get { return firstUseTimeStamp; }
        }

        /// <summary>
        /// Stores a copy of the given stamp. If the copy cannot be made, the error is logged and
        /// the previous value is kept.
        /// </summary>
        internal void SetFirstUseTimeStamp(ITimeStamp tS)
        {
            try
            {
                firstUseTimeStamp = new TimeStamp(tS);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in KrakatoaCal when trying to SetFirstUseTimeStamp " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Asks the module to run the KFactor calibration when a module is present. Failures are
        /// logged, and the method returns true whatever happened.
        /// </summary>
        public bool PerformKfactorCal()
        {
            if (Mobius2 != null)
            {
               try
               {
                    Mobius2.PerformKFactorCal();
               }
               catch (Exception ex)
               {
                   MtELWrapper.WriteErrorToEventLog(ex.Message + ": PerformKfactorCal");
               }
            }
            return true;
        }


    }

}
