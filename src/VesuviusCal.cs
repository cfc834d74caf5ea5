/*
 * Moves five kinds of hardware calibration (time base, K-factor, IF normalization, VCO and
 * flatness) between the device interface returned by Mobius2 and XML files, either one kind per
 * file or all five in one file. Saving fills a *SavedCal field from the device, or with an empty
 * struct in simulation mode. A WriteContentFile* method then serializes that field as a
 * HardwareCal element whose CalType attribute names the kind. Loading checks CalType, walks the
 * reader with a Read*Detail method into the matching *LoadedCal field, then pushes that field to
 * the device. Device access is bracketed by StopSweep and StartSweepIfNeeded(false).
 */
using System;
using System.Xml;
using System.IO;

using ObneTec;
using ObneTec.VNAException;

namespace VallaLio.Impl
{
    /// <summary>
    /// Relies on inherited members for GenerateHeader, ReadTimeElement, AssignTimeStampToNow,
    /// SetFileReadOnly, HardwareController and SysCtrl. The public methods take a path and handle a
    /// single file. The private overloads with the same names take an already open XmlTextWriter or
    /// XmlTextReader, so several calibration sections can share one document.
    /// </summary>
    class VesuviusCal : BaseHardwareCal, IMsVesuviusCal
    {
        #region Members

        /// <summary>
        /// Row stride of the flatness Pwr and Atten tables and the length of the Freq array. Each
        /// power level stores up to 20 target-power rows of 100 frequency slots, which is why
        /// CreateFlatnessCalStruct allocates 2000 entries. Power point 3 at frequency index 7 lives
        /// at 7 + 3 * 100 = 307, and both the writer and the reader use this formula.
        /// </summary>
        private const int MaxFlatPwrFreq = 100;

        /// <summary>
        /// Each calibration kind keeps two copies. The Loaded field is filled from a file and then
        /// handed to the device. The Saved field is filled from the device, or built empty in
        /// simulation mode, and then written to a file. No code here copies one into the other, so
        /// a loaded file reaches a later save only through what the device returns on its next
        /// read.
        /// </summary>
        Mobius_USB_Interface.KFactorGainStruct kfactorLoadedCal;
        Mobius_USB_Interface.KFactorGainStruct kFactorSavedCal;

        Mobius_USB_Interface.VCOCalStruct vcoLoadedCal;
        Mobius_USB_Interface.VCOCalStruct vcoSavedCal;

        Mobius_USB_Interface.FlatPwrCalStruct flatPwrLoadedCal;
        Mobius_USB_Interface.FlatPwrCalStruct flatPwrSavedCal;

        Mobius_USB_Interface.FACTORY_IF_NORM_CONFIG ifNormLoadedCal;
        Mobius_USB_Interface.FACTORY_IF_NORM_CONFIG ifNormSavedCal;

        /// <summary>
        /// Time base pair. The Saved copy also backs HardwareCalTimeStamp, and the dac value of
        /// either copy is mirrored into the diagnostics ManualCal.DacNumber after a device read or
        /// a file load.
        /// </summary>
        RalleRa.DspConst.HWC_10MHZ_CAL_COEFF timeBaseLoadedCal;
        RalleRa.DspConst.HWC_10MHZ_CAL_COEFF timeBaseSavedCal;

        /// <summary>
        /// Holds the value handed to SetFirstUseTimeStamp and returned by FirstUseTimeStampToSet;
        /// it stays null until that setter succeeds.
        /// </summary>
        ITimeStamp firstUseTimeStamp;
        #endregion

        #region Constructors

        /// <summary>
        /// Only forwards the controller to the base class. Every struct field keeps its default, so
        /// its arrays stay null until the matching Create* method runs; the save and load paths
        /// below call it before touching them.
        /// </summary>
        public VesuviusCal(IIHardwareCalController ctrl)
            : base(ctrl)
        { }

        #endregion

        #region Properties

        /// <summary>
        /// Resolves the device interface through the controller chain on every access instead of
        /// caching it. The result can be null. The callers below test it before use and treat null
        /// as no device, usually doing nothing and leaving their success flag true.
        /// </summary>
        Mobius_USB_Interface.IMobius Mobius2
        {
            get
            {
                return HardwareController.SysCtrl.HamClass.HamFactory.GetDifClass().GetDataFilter();
            }
        }

        #endregion

        #region ========== Private Methods ==========

        /// <summary>
        /// Pushes one already parsed Loaded struct to the device for the single-file Load methods.
        /// It marks this object as the active hardware cal, disables the front panel, stops the
        /// sweep, sends the data, calls StartSweepIfNeeded(false) and enables the panel again. Each
        /// device call has its own try, and failures are only written to the event log, so the
        /// calling Load method still reports success after a failed push. With no device it only
        /// toggles the front panel.
        /// </summary>
        private void ConnectToMobiusToLoad(MTEnum.HardwareCalEnum type)
        {
            HardwareController.ActiveHardwareCal = this;

            SysCtrl.DisableFrontPanel(true);
            if (Mobius2 != null)
            {
                Mobius2.StopSweep();

                switch (type)
                {
                    case MTEnum.HardwareCalEnum.VCO:
                        try
                        {
                            this.Mobius2.LoadVCOCalData(ref vcoLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoad()->LoadVCOCalData()");
                        }
                        break;

                    case MTEnum.HardwareCalEnum.KFactorCal:
                        try
                        {
                            // K-factor needs two device calls. The gain corrections are sent
                            // first, and AssignKFactorCalCoefficient runs afterwards in a separate
                            // try, so it still runs when sending the corrections fails.
                            this.Mobius2.LoadRefChannelIFGainCorrections(ref kfactorLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoad()->LoadRefChannelIFGainCorrections()");
                        }
                        try
                        {
                            this.Mobius2.AssignKFactorCalCoefficient();
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoad()->AssignKFactorCalCoefficient()");
                        }
                        break;

                    case MTEnum.HardwareCalEnum.IFNormalization:
                        try
                        {
                            this.Mobius2.LoadIFNormalizationData(ref this.ifNormLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoad()->LoadIFNormalizationData()");
                        }
                        break;

                    case MTEnum.HardwareCalEnum.FlatnessCal:
                        // Flatness is the only kind for which this path shows a wait message; it
                        // is shown before the transfer starts.
                        SysCtrl.InformClientOfDisplayMessage("Loading Flatness Cal, Please Wait....", MTEnum.DisplayInfoType.PreBuildCheck);
                        try
                        {
                            this.Mobius2.LoadFlatPowerCalData(ref this.flatPwrLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoad()->LoadFlatPowerCalData()");
                        }
                        break;

                    case MTEnum.HardwareCalEnum.TimeBase:
                        try
                        {
                            Mobius2.LoadTimeBaseCalConfig(timeBaseLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoad()->LoadTimeBaseCalConfig()");
                        }
                        break;
                }
                //Always end sweeping in Mobius excpet if it is allowed to sweep.
                Mobius2.StartSweepIfNeeded(false);
            }
            SysCtrl.DisableFrontPanel(false);
        }

        public bool SaveIFFilterCal(string pathName)
        {
            return false;
        }

        public bool LoadIFFilterCal(string pathName)
        {
            return false;
        }

        /// <summary>
        /// Variant used while reading an all-in-one file. Unlike ConnectToMobiusToLoad, it shows a
        /// wait message for every kind, does not stop or restart the sweep and does not enable the
        /// front panel again. LoadAllHardwareCal stops the sweep once beforehand, and its finally
        /// block enables the panel and restarts the sweep after all sections have been pushed.
        /// Errors are logged per call and never reach the caller.
        /// </summary>
        private void ConnectToMobiusToLoadAllHWCal(MTEnum.HardwareCalEnum type)
        {
            HardwareController.ActiveHardwareCal = this;

            SysCtrl.DisableFrontPanel(true);

            if (Mobius2 != null)
            {
                switch (type)
                {
                    case MTEnum.HardwareCalEnum.VCO:
                        SysCtrl.InformClientOfDisplayMessage("Loading VCO Cal, Please Wait....", MTEnum.DisplayInfoType.PreBuildCheck);
                        try
                        {
                            this.Mobius2.LoadVCOCalData(ref this.vcoLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoadAllHWCal()->LoadVCOCalData()");
                        }
                        break;

                    case MTEnum.HardwareCalEnum.KFactorCal:
                        SysCtrl.InformClientOfDisplayMessage("Loading KFactor Cal, Please Wait....", MTEnum.DisplayInfoType.PreBuildCheck);
                        try
                        {
                            this.Mobius2.LoadRefChannelIFGainCorrections(ref this.kfactorLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoadAllHWCal()->LoadRefChannelIFGainCorrections()");
                        }
                        try
                        {
                            this.Mobius2.AssignKFactorCalCoefficient();
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoadAllHWCal()->AssignKFactorCalCoefficient()");
                        }
                        break;

                    case MTEnum.HardwareCalEnum.IFNormalization:
                        SysCtrl.InformClientOfDisplayMessage("Loading IFNormalization Cal, Please Wait....", MTEnum.DisplayInfoType.PreBuildCheck);
                        try
                        {
                            this.Mobius2.LoadIFNormalizationData(ref this.ifNormLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoadAllHWCal()->LoadIFNormalizationData()");
                        }
                        break;

                    case MTEnum.HardwareCalEnum.FlatnessCal:
                        SysCtrl.InformClientOfDisplayMessage("Loading Flatness Cal, Please Wait....", MTEnum.DisplayInfoType.PreBuildCheck);
                        try
                        {
                            this.Mobius2.LoadFlatPowerCalData(ref this.flatPwrLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoadAllHWCal()->LoadFlatPowerCalData()");
                        }
                        break;

                    case MTEnum.HardwareCalEnum.TimeBase:
                        SysCtrl.InformClientOfDisplayMessage("Loading TimeBase Cal, Please Wait....", MTEnum.DisplayInfoType.PreBuildCheck);
                        try
                        {
                            this.Mobius2.LoadTimeBaseCalConfig(timeBaseLoadedCal);
                        }
                        catch (Exception ex)
                        {
                            MtELWrapper.WriteErrorToEventLog(ex.Message + ": ConnectToMobiusToLoadAllHWCal()->LoadTimeBaseCalConfig()");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Writes one calibration kind to its own file. The writer comes from
        /// XMLHelper.CreateXMLFile, the switch picks the WriteContentFile* method that reads the
        /// matching Saved field, and the document is then ended and flushed. A VNASystemException
        /// goes back to the caller; any other exception is logged and makes the result false. The
        /// finally block closes the writer on every path where it was created.
        /// </summary>
        private bool GenerateFileToSave(string pathName, MTEnum.HardwareCalEnum type)
        {
            bool didSucceed = true;
            XmlTextWriter w = null;
            try
            {
                w = XMLHelper.CreateXMLFile(pathName);

                // A type not listed in this switch writes no content, yet the document is still
                // ended and flushed.
                switch (type)
                {
                    case MTEnum.HardwareCalEnum.VCO:
                        WriteContentFileVCOCal(w);
                        break;

                    case MTEnum.HardwareCalEnum.KFactorCal:
                        WriteContentFileKFactorCal(w);
                        break;

                    case MTEnum.HardwareCalEnum.IFNormalization:
                        WriteContentFileIFNormalizationCal(w);
                        break;

                    case MTEnum.HardwareCalEnum.FlatnessCal:
                        WriteContentFileFlatnessCal(w);
                        break;

                    case MTEnum.HardwareCalEnum.TimeBase:
                        WriteContentFileTimeBaseCal(w);
                        break;
                }

                // WriteEndDocument closes any element still left open before the flush.
                w.WriteEndDocument();
                w.Flush();
            }
            catch (VNASystemException ex)
            {
                didSucceed = false;
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GenerateFileToSave of TenMhz In Cal.", ex);
                didSucceed = false;
            }
            finally
            {
                if (w != null)    //if anything happened to the file, close it
                    w.Close();
            }

            return didSucceed;
        }
        #endregion ========= End of Private Methods ==========

        #region VCO Cal
        /// <summary>
        /// Allocates all four tuning arrays with 7 entries. The source tuning uses all 7, while the
        /// LO tuning writer and reader use only the first 5. So LOVTFreq and LOVTDac entries 5 and
        /// 6 stay zero in a struct filled from a file.
        /// </summary>
        private Mobius_USB_Interface.VCOCalStruct CreateVCOCalStruct()
        {
            Mobius_USB_Interface.VCOCalStruct calStr = new Mobius_USB_Interface.VCOCalStruct();
            calStr.LOVTDac = new uint[7];
            calStr.LOVTFreq = new uint[7];
            calStr.SrcVTDac = new uint[7];
            calStr.SrcVTFreq = new uint[7];
            return calStr;
        }
        /// <summary>
        /// Fills vcoSavedCal from the device, first replacing it with a fresh struct whose arrays
        /// are allocated before the ref call. In simulation mode the empty struct is the result.
        /// The sweep is stopped here but not restarted: the public save restarts it, and the
        /// all-cal save restarts it once after writing every section. Device errors are logged and
        /// not rethrown, so the write that follows still runs.
        /// </summary>
        private void GetVCOCal()
        {
            if (HardwareController.SysCtrl.IsSimulationMode)
            {
                vcoSavedCal = CreateVCOCalStruct();
                return;
            }
            try
            {
                if (Mobius2 != null)
                {
                    Mobius2.StopSweep();
                    vcoSavedCal = CreateVCOCalStruct();
                    Mobius2.GetVCOCalData(ref vcoSavedCal);
                }

            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog(ex.Message + "GetVCOCal in VesuviusCal.cs");
            }
        }

        /// <summary>
        /// Emits CalVersion 1 and the temperature, then a SrcVoltageTuning element of 7 points and
        /// a LOVoltageTuning element of 5 points. Each point is a Point_i element whose text is the
        /// frequency and the DAC number joined by a semicolon, so frequency 2400000000 with DAC 812
        /// becomes "2400000000;812". The readers split on the semicolon in the same order. The last
        /// WriteEndElement closes the element GenerateHeader left open. vcoSavedCal's arrays must
        /// already be allocated.
        /// </summary>
        internal bool WriteContentFileVCOCal(XmlTextWriter w)
        {
            GenerateHeader("VCO", w);

            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
            w.WriteComment("Temperature in Celcius");
            XMLHelper.WriteXMLElementFloat("Temperature", vcoSavedCal.TemperatureSensor, w);

            w.WriteStartElement("SrcVoltageTuning");
            w.WriteComment("freq[hz];dacNum");
            int totalPoint = 7;
            for (int i = 0; i < totalPoint; i++)
            {
                string str = vcoSavedCal.SrcVTFreq[i].ToString() + ";" + vcoSavedCal.SrcVTDac[i].ToString();
                XMLHelper.WriteXMLElementString("Point_" + i.ToString(), str, w);
            }
            w.WriteEndElement();


            w.WriteStartElement("LOVoltageTuning");
            w.WriteComment("freq[hz];dacNum");
            totalPoint = 5;
            for (int i = 0; i < totalPoint; i++)
            {
                string str = vcoSavedCal.LOVTFreq[i].ToString() + ";" + vcoSavedCal.LOVTDac[i].ToString();
                XMLHelper.WriteXMLElementString("Point_" + i.ToString(), str, w);
            }
            w.WriteEndElement();
            w.WriteEndElement();

            return true;
        }

        /// <summary>
        /// Section writer for the all-in-one file. It takes the shared writer and neither restarts
        /// the sweep nor closes the file. Without simulation mode or a device it writes nothing and
        /// still returns true, and that section is then absent from the combined file.
        /// </summary>
        private bool SaveVCOCal(XmlTextWriter w)
        {
            bool retVal = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    this.vcoSavedCal = CreateVCOCalStruct();
                    retVal = WriteContentFileVCOCal(w);
                }
                else if (Mobius2 != null)
                {
                    GetVCOCal();
                    retVal = WriteContentFileVCOCal(w);
                }
            }
            catch (VNASystemException ex)
            {
                retVal = false;
                throw ex;
            }
            return retVal;
        }

        public bool SaveALCCal(string pathName)
        {
            bool retVal = true;
            return retVal;
        }

        public bool SaveLOCal(string pathName)
        {
            bool retVal = true;
            return retVal;
        }

        /// <summary>
        /// Saves the VCO calibration to its own file. With a device, the sweep is stopped,
        /// vcoSavedCal is refreshed and written, and then StartSweepIfNeeded(false) runs. The
        /// finally block calls SetFileReadOnly on the path whatever the outcome, and a
        /// VNASystemException still reaches the caller after that.
        /// </summary>
        public bool SaveVCOCal(string pathName)
        {
            bool retVal = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    this.vcoSavedCal = CreateVCOCalStruct();
                    retVal = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.VCO);
                }
                else if (Mobius2 != null)
                {
                    Mobius2.StopSweep();
                    GetVCOCal();
                    retVal = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.VCO);
                    Mobius2.StartSweepIfNeeded(false);
                }
            }
            catch (VNASystemException ex)
            {
                retVal = false;
                throw ex;
            }
            finally
            {
                this.SetFileReadOnly(pathName);
            }
            return retVal;
        }

        /// <summary>
        /// Reads the points of a SrcVoltageTuning element; the reader must be on that element's
        /// start tag. Each Point_ element's text is split at the semicolon into a frequency and a
        /// DAC number, filling slots in document order, and points beyond 7 are not stored. The
        /// first end tag reached stops the loop. Text that Convert.ToUInt32 rejects, or a point
        /// without a semicolon, raises an exception. That exception is logged, the method returns
        /// false, and the points stored before it are kept.
        /// </summary>
        private bool ReadVCOSrcVoltageTuningElement(XmlTextReader r)
        {
            bool didSucceed = true;
            string nodeName = "";
            bool loopQuit = false;
            int ctrVTDacNum = 0;
            try
            {
                while (!loopQuit)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                nodeName = r.Name;
                                if (nodeName.Contains("Point_") && ctrVTDacNum < 7)
                                {
                                    string element = r.ReadElementContentAsString();
                                    string[] str = element.Split(';');
                                    this.vcoLoadedCal.SrcVTFreq[ctrVTDacNum] = Convert.ToUInt32(str[0]);
                                    this.vcoLoadedCal.SrcVTDac[ctrVTDacNum] = Convert.ToUInt32(str[1]);
                                    ctrVTDacNum++;
                                }
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                loopQuit = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadVCOSrcVoltageTuningElement of VesuviusCal.cs", ex);
            }
            return didSucceed;
        }
        /// <summary>
        /// Same procedure for LOVoltageTuning, capped at 5 points to match the writer. Failures are
        /// handled as in the source reader: they are logged, false is returned, and the points
        /// already stored are kept.
        /// </summary>
        private bool ReadVCOLOVoltageTuningElement(XmlTextReader r)
        {
            bool didSucceed = true;
            string nodeName = "";
            bool loopQuit = false;
            int ctrVTDacNum = 0;
            try
            {
                while (!loopQuit)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                nodeName = r.Name;
                                if (nodeName.Contains("Point_") && ctrVTDacNum < 5)
                                {
                                    string element = r.ReadElementContentAsString();
                                    string[] str = element.Split(';');
                                    this.vcoLoadedCal.LOVTFreq[ctrVTDacNum] = Convert.ToUInt32(str[0]);
                                    this.vcoLoadedCal.LOVTDac[ctrVTDacNum] = Convert.ToUInt32(str[1]);
                                    ctrVTDacNum++;
                                }
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                loopQuit = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadVCOSrcVoltageTuningElement of VesuviusCal.cs", ex);
            }
            return didSucceed;
        }
        /// <summary>
        /// Walks the children of a VCO HardwareCal element, dispatching on each known child name.
        /// CalVersion is read and discarded. Temperature is cast to short, which truncates 23.8 to
        /// 23. The two tuning sections go to their own readers, which consume their own end tags,
        /// as do the ReadElementContentAs* calls. The first end tag reached at this level stops the
        /// loop. Running out of input returns false; the tuning readers' results are not checked.
        /// </summary>
        private bool ReadVCOCalDetail(XmlTextReader r)
        {
            bool didSucceed = true;
            string nodeName = "";
            bool loopQuit = false;
            try
            {
                while (!loopQuit)
                {
                    if (!r.Read())
                    {
                        didSucceed = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                nodeName = r.Name;
                                switch (nodeName)
                                {
                                    case "CalVersion":
                                        r.ReadElementContentAsInt();
                                        break;
                                    case "Temperature":
                                        vcoLoadedCal.TemperatureSensor = (short)r.ReadElementContentAsDecimal();
                                        break;
                                    case "SrcVoltageTuning":
                                        ReadVCOSrcVoltageTuningElement(r);
                                        break;
                                    case "LOVoltageTuning":
                                        ReadVCOLOVoltageTuningElement(r);
                                        break;
                                }
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                loopQuit = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of VCO cal", ex);
            }
            return didSucceed;
        }
        /// <summary>
        /// Section reader for the all-in-one file, called with the reader on the HardwareCal
        /// element. It starts from a fresh vcoLoadedCal so values from an earlier load do not carry
        /// over. Only after a successful parse does it record VCO as the current loaded cal and
        /// push the data through ConnectToMobiusToLoadAllHWCal. A failed parse returns false and
        /// nothing is sent.
        /// </summary>
        private bool LoadVCOCal(XmlTextReader r)
        {
            bool didSucceed = true;
            try
            {
                vcoLoadedCal = CreateVCOCalStruct();

                didSucceed = ReadVCOCalDetail(r);
                if (didSucceed)
                {
                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.VCO;
                    ConnectToMobiusToLoadAllHWCal(MTEnum.HardwareCalEnum.VCO);  //this will only load but not save the configuration
                    return didSucceed;
                }
            }
            catch (VNASystemException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in LoadVCOCal(XmlTextReader) of VesuviusCal.cs", ex);
            }
            return didSucceed;
        }
        public bool LoadALCCal(string pathName)
        {
            bool retVal = true;
            return retVal;
        }

        public bool LoadLOCal(string pathName)
        {
            bool retVal = true;
            return retVal;
        }

        /// <summary>
        /// Loads a single VCO file whose first HardwareCal element must have CalType "VCO".
        /// Otherwise a VNASystemException for an invalid file is thrown and passed on to the
        /// caller. When the file has no HardwareCal element, GetAttribute yields null and the
        /// comparison throws; that exception is logged and the method returns false. The using
        /// block disposes the reader on every path, including the early return.
        /// </summary>
        public bool LoadVCOCal(string pathName)
        {
            bool retVal = true;
            try
            {
                using (XmlTextReader reader = new XmlTextReader(pathName))
                {
                    vcoLoadedCal = CreateVCOCalStruct();

                    // ReadToFollowing leaves the reader on the HardwareCal start tag. From there
                    // GetAttribute can read CalType, and ReadVCOCalDetail begins walking the
                    // children.
                    reader.ReadToFollowing("HardwareCal");
                    string calType = reader.GetAttribute("CalType");
                    string expectCalType = "VCO";
                    if (calType.CompareTo(expectCalType) != 0)
                    {
                        retVal = false;
                        throw new VNASystemException(ExceptionEnum.InvalidFile, "File not valid for this cal.", "Invalid File");
                    }
                    retVal = ReadVCOCalDetail(reader);
                    if (retVal)
                    {
                        HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.VCO;
                        ConnectToMobiusToLoad(MTEnum.HardwareCalEnum.VCO);  //this will only load but not save the configuration
                        return retVal;
                    }
                }
            }
            catch (VNASystemException ex)
            {
                retVal = false;
                throw ex;
            }
            catch (Exception ex)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of TenMHzCal.cs", ex);
            }
            return retVal;
        }

        #endregion VCO Cal
        #region TimeBase Cal
        /// <summary>
        /// Builds a time base struct with a fresh time stamp; unlike the other kinds, there are no
        /// arrays to allocate.
        /// </summary>
        private RalleRa.DspConst.HWC_10MHZ_CAL_COEFF CreateTimeBaseCalStruct()
        {
            RalleRa.DspConst.HWC_10MHZ_CAL_COEFF tenMHzS;
            tenMHzS = new RalleRa.DspConst.HWC_10MHZ_CAL_COEFF();
            tenMHzS.time_stamp = new RalleRa.DspConst.TIME_STAMP_STRUCT();

            return tenMHzS;
        }

        /// <summary>
        /// Refreshes timeBaseSavedCal from the device and copies its dac into the diagnostics
        /// ManualCal.DacNumber. It does not stop the sweep itself; the public save stops it first.
        /// With no device, the previous timeBaseSavedCal is kept and its dac is still copied. In
        /// simulation mode the method returns before that copy. Device errors are logged, not
        /// thrown.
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
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex.Message + ": GetTimeBaseCalStruct in KrakatoaCal.cs");
                }
            }
            HardwareController.SysCtrl.Diagnostics.HardwareCal.TenMHzCal.ManualCal.DacNumber = timeBaseSavedCal.dac;

        }

        /// <summary>
        /// Emits CalVersion 1, CheckSum, TimeStamp, Temperature and DacNum, then closes the element
        /// GenerateHeader left open; ReadTimeBaseCalDetail matches these names.
        /// </summary>
        internal bool WriteContentFileTimeBaseCal(XmlTextWriter w)
        {
            GenerateHeader("TimeBaseCal", w);

            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
            XMLHelper.WriteXMLElementInt("CheckSum", timeBaseSavedCal.Checksum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", this.timeBaseSavedCal.time_stamp, w);
            w.WriteComment("Temperature in Celcius");
            XMLHelper.WriteXMLElementFloat("Temperature", this.timeBaseSavedCal.TemperatureSensor, w);
            XMLHelper.WriteXMLElementUInt("DacNum", this.timeBaseSavedCal.dac, w);

            w.WriteEndElement();

            return true;
        }

        /// <summary>
        /// All-cal section writer for the time base. In simulation mode it stamps the fresh struct
        /// with the current time and sets the checksum to the fixed value 100. With a device it
        /// refreshes from hardware first. Without either, nothing is written and true is returned.
        /// </summary>
        private bool SaveTimeBaseCal(XmlTextWriter w)
        {
            bool retVal = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    this.timeBaseSavedCal = CreateTimeBaseCalStruct();
                    AssignTimeStampToNow(ref this.timeBaseSavedCal.time_stamp);
                    this.timeBaseSavedCal.Checksum = 100;
                    retVal = WriteContentFileTimeBaseCal(w);
                }
                else if (Mobius2 != null)
                {
                    GetTimeBaseCalStruct();
                    retVal = WriteContentFileTimeBaseCal(w);
                }
            }
            catch (VNASystemException ex)
            {
                retVal = false;
                throw ex;
            }
            return retVal;
        }

        /// <summary>
        /// Single-file time base save. In simulation mode the file carries the current time and
        /// checksum 100 instead of device values; the finally block makes the file read-only on
        /// every path.
        /// </summary>
        public bool SaveTimeBaseCal(string pathName)
        {
            bool retVal = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    this.timeBaseSavedCal = CreateTimeBaseCalStruct();
                    AssignTimeStampToNow(ref this.timeBaseSavedCal.time_stamp);
                    this.timeBaseSavedCal.Checksum = 100;
                    retVal = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.TimeBase);
                }
                else if (Mobius2 != null)
                {
                    Mobius2.StopSweep();
                    GetTimeBaseCalStruct();
                    retVal = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.TimeBase);
                    Mobius2.StartSweepIfNeeded(false);
                }
            }
            catch (VNASystemException ex)
            {
                retVal = false;
                throw ex;
            }
            finally
            {
                SetFileReadOnly(pathName);
            }
            return retVal;
        }
        /// <summary>
        /// Parses the time base children by name into timeBaseLoadedCal. Temperature is kept as a
        /// float here, so 24.5 stays 24.5, while the other kinds cast it to short. DacNum is cast
        /// to ushort, CheckSum is read as an int, and TimeStamp goes to the inherited
        /// ReadTimeElement. Names not listed are not stored. The first end tag reached stops the
        /// loop, and running out of input returns false.
        /// </summary>
        private bool ReadTimeBaseCalDetail(XmlTextReader r)
        {
            bool didSucceed = true;
            string nodeName = "";
            bool loopQuit = false;
            try
            {
                while (!loopQuit)
                {
                    if (!r.Read())
                    {
                        didSucceed = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                nodeName = r.Name;
                                switch (nodeName)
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
                                        timeBaseLoadedCal.dac = (ushort)r.ReadElementContentAsInt();
                                        break;
                                    case "Temperature":
                                        timeBaseLoadedCal.TemperatureSensor = (float)r.ReadElementContentAsDecimal();
                                        break;
                                }
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                loopQuit = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadTimeBaseCalDetail of VesuviusCal.cs", ex);
            }
            return didSucceed;
        }
        /// <summary>
        /// All-cal section reader for the time base. After pushing the parsed struct it also copies
        /// the loaded dac to ManualCal.DacNumber, so diagnostics show the value from the file.
        /// </summary>
        private bool LoadTimeBaseCal(XmlTextReader r)
        {
            bool didSucceed = true;
            try
            {
                timeBaseLoadedCal = CreateTimeBaseCalStruct();

                didSucceed = ReadTimeBaseCalDetail(r);
                if (didSucceed)
                {
                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.TimeBase;
                    ConnectToMobiusToLoadAllHWCal(MTEnum.HardwareCalEnum.TimeBase);  //this will only load but not save the configuration
                    HardwareController.SysCtrl.Diagnostics.HardwareCal.TenMHzCal.ManualCal.DacNumber = timeBaseLoadedCal.dac;
                    return didSucceed;
                }
            }
            catch (VNASystemException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in LoadTimeBaseCal(XmlTextReader) of VesuviusCal.cs", ex);
            }
            return didSucceed;
        }
        /// <summary>
        /// Single-file time base load; CalType must be "TimeBaseCal". On success the struct goes to
        /// the device through ConnectToMobiusToLoad, and the loaded dac replaces
        /// ManualCal.DacNumber. A failed parse returns false and touches neither.
        /// </summary>
        public bool LoadTimeBaseCal(string pathName)
        {
            bool didSucceed = true;
            try
            {
                using (XmlTextReader reader = new XmlTextReader(pathName))
                {
                    timeBaseLoadedCal = CreateTimeBaseCalStruct();

                    reader.ReadToFollowing("HardwareCal");
                    string calType = reader.GetAttribute("CalType");
                    string expectCalType = "TimeBaseCal";
                    if (calType.CompareTo(expectCalType) != 0)
                    {
                        didSucceed = false;
                        throw new VNASystemException(ExceptionEnum.InvalidFile, "File not valid for this cal.", "Invalid File");
                    }
                    didSucceed = ReadTimeBaseCalDetail(reader);
                    if (didSucceed)
                    {
                        HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.TimeBase;
                        ConnectToMobiusToLoad(MTEnum.HardwareCalEnum.TimeBase);  //this will only load but not save the configuration
                        HardwareController.SysCtrl.Diagnostics.HardwareCal.TenMHzCal.ManualCal.DacNumber = timeBaseLoadedCal.dac;
                        return didSucceed;
                    }
                }
            }
            catch (VNASystemException ex)
            {
                didSucceed = false;
                throw ex;
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in LoadTimeBaseCal of VesuviusCal.cs", ex);
            }
            return didSucceed;
        }

        #endregion TimeBase Cal

        #region KFactorCal

        #region Properties

        #endregion

        /// <summary>
        /// The K-factor struct needs no arrays, so a default instance is all that is built.
        /// </summary>
        private Mobius_USB_Interface.KFactorGainStruct CreateKFactorStruct()
        {
            Mobius_USB_Interface.KFactorGainStruct calStr = new Mobius_USB_Interface.KFactorGainStruct();
            return calStr;
        }
        /// <summary>
        /// Refreshes kFactorSavedCal from the device after stopping the sweep. Failures are logged
        /// with only the exception message and are not rethrown.
        /// </summary>
        private void GetKFactorCal()
        {
            if (HardwareController.SysCtrl.IsSimulationMode)
            {
                this.kFactorSavedCal = CreateKFactorStruct();
                return;
            }
            if (Mobius2 != null)
            {
                Mobius2.StopSweep();
                this.kFactorSavedCal = CreateKFactorStruct();
                try
                {
                    Mobius2.GetRefChannelIFGainCorrections(ref this.kFactorSavedCal);

                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex.Message);
                }
            }

        }

        /// <summary>
        /// Emits CalVersion, CheckSum, TimeStamp and Temperature, then the complex correction for
        /// the 10, 20 and 30 dB IF gains in that order. ReadKFactorCalDetail expects each Gain_
        /// element to hold Real and Imag values and stops only after the 30 dB one, so Gain_30dB
        /// has to remain the last section written.
        /// </summary>
        internal bool WriteContentFileKFactorCal(XmlTextWriter w)
        {
            GenerateHeader("KFactor", w);

            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
            XMLHelper.WriteXMLElementInt("CheckSum", kFactorSavedCal.Checksum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", this.kFactorSavedCal.time_stamp, w);
            w.WriteComment("Temperature in Celcius");
            XMLHelper.WriteXMLElementFloat("Temperature", this.kFactorSavedCal.TemperatureSensor, w);

            XMLHelper.WriteComplexVal("Gain_10dB", kFactorSavedCal.cmplx_10dB_r, kFactorSavedCal.cmplx_10dB_i, w);
            XMLHelper.WriteComplexVal("Gain_20dB", kFactorSavedCal.cmplx_20dB_r, kFactorSavedCal.cmplx_20dB_i, w);
            XMLHelper.WriteComplexVal("Gain_30dB", kFactorSavedCal.cmplx_30dB_r, kFactorSavedCal.cmplx_30dB_i, w);

            w.WriteEndElement();

            return true;
        }

        /// <summary>
        /// All-cal section writer for K-factor. The inner try catches any exception from
        /// GetKFactorCal, including a VNASystemException. A failed device read therefore still
        /// produces a section from whatever kFactorSavedCal then holds.
        /// </summary>
        private bool SaveKFactorCal(XmlTextWriter w)
        {
            bool retVal = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    this.kFactorSavedCal = CreateKFactorStruct();
                    AssignTimeStampToNow(ref kFactorSavedCal.time_stamp);
                    this.kFactorSavedCal.Checksum = 100;
                    retVal = WriteContentFileKFactorCal(w);
                }
                else if (Mobius2 != null)
                {
                    try
                    {
                        GetKFactorCal();
                    }
               
                    catch (Exception ex)
                    {
                        MtELWrapper.WriteErrorToEventLog(ex.Message);
                    }
                    retVal = WriteContentFileKFactorCal(w);
                }
            }
            catch (VNASystemException ex)
            {
                retVal = false;
                throw ex;
            }
            return retVal;
        }

        /// <summary>
        /// Single-file K-factor save. As in the section writer, a failed device read is logged and
        /// the file is still written. A VNASystemException from writing the file reaches the caller
        /// after SetFileReadOnly has run.
        /// </summary>
        public bool SaveKFactorCal(string pathName)
        {
            bool retVal = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    this.kFactorSavedCal = CreateKFactorStruct();
                    AssignTimeStampToNow(ref kFactorSavedCal.time_stamp);
                    this.kFactorSavedCal.Checksum = 100;
                    retVal = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.KFactorCal);
                }
                else if (Mobius2 != null)
                {
                    Mobius2.StopSweep();
                    try
                    {
                        GetKFactorCal();
                    }
                    catch (Exception ex)
                    {
                        MtELWrapper.WriteErrorToEventLog(ex.Message);
                    }
                    retVal = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.KFactorCal);
                    Mobius2.StartSweepIfNeeded(false);
                }
            }
            catch (VNASystemException ex)
            {
                retVal = false;
                throw ex;
            }
            finally
            {
                SetFileReadOnly(pathName);
            }
            return retVal;
        }

        /// <summary>
        /// Parses a K-factor section using gainToRead as state: a Gain_ element only selects which
        /// pair the following Real and Imag elements fill. For example, Gain_20dB followed by Real
        /// 0.98 and Imag -0.01 sets cmplx_20dB_r to 0.98 and cmplx_20dB_i to -0.01. A Real or Imag
        /// element that comes before any Gain_ element is dropped, because gainToRead is still
        /// Unknown.
        /// </summary>
        private bool ReadKFactorCalDetail(XmlTextReader r)
        {
            bool didSucceed = true;
            string nodeName = "";
            bool loopQuit = false;
            Mobius_USB_Interface.NetIFGain gainToRead = Mobius_USB_Interface.NetIFGain.Unknown;
            try
            {
                while (!loopQuit)
                {
                    if (!r.Read())
                    {
                        didSucceed = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                nodeName = r.Name;
                                switch (nodeName)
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
                                        kfactorLoadedCal.TemperatureSensor = (short)r.ReadElementContentAsDecimal();
                                        break;
                                    case "Gain_10dB":
                                        gainToRead = Mobius_USB_Interface.NetIFGain.IF_10DB;
                                        break;
                                    case "Gain_20dB":
                                        gainToRead = Mobius_USB_Interface.NetIFGain.IF_20DB;
                                        break;
                                    case "Gain_30dB":
                                        gainToRead = Mobius_USB_Interface.NetIFGain.IF_30DB;
                                        break;
                                    case "Real":
                                        switch (gainToRead)
                                        {
                                            case Mobius_USB_Interface.NetIFGain.IF_10DB:
                                                kfactorLoadedCal.cmplx_10dB_r = r.ReadElementContentAsFloat();
                                                break;
                                            case Mobius_USB_Interface.NetIFGain.IF_20DB:
                                                kfactorLoadedCal.cmplx_20dB_r = r.ReadElementContentAsFloat();
                                                break;
                                            case Mobius_USB_Interface.NetIFGain.IF_30DB:
                                                kfactorLoadedCal.cmplx_30dB_r = r.ReadElementContentAsFloat();
                                                break;
                                        }
                                        break;
                                    case "Imag":
                                        switch (gainToRead)
                                        {
                                            case Mobius_USB_Interface.NetIFGain.IF_10DB:
                                                kfactorLoadedCal.cmplx_10dB_i = r.ReadElementContentAsFloat();
                                                break;
                                            case Mobius_USB_Interface.NetIFGain.IF_20DB:
                                                kfactorLoadedCal.cmplx_20dB_i = r.ReadElementContentAsFloat();
                                                break;
                                            case Mobius_USB_Interface.NetIFGain.IF_30DB:
                                                kfactorLoadedCal.cmplx_30dB_i = r.ReadElementContentAsFloat();
                                                break;
                                        }
                                        break;
                                }
                                break;
                            }
                        // End tags are ignored until the 30 dB gain has been selected, so the
                        // closing tags of the earlier Gain_ elements do not stop the loop. The
                        // first end tag after that stops it, and two more nodes are read before
                        // returning. A file without a Gain_30dB element runs to the end of input
                        // and returns false.
                        case XmlNodeType.EndElement:
                            {
                                if (gainToRead == Mobius_USB_Interface.NetIFGain.IF_30DB)
                                {
                                    loopQuit = true;
                                    r.Read();
                                    r.Read();
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of KFactor cal", ex);
            }
            return didSucceed;
        }

        /// <summary>
        /// All-cal K-factor section reader. Its push through ConnectToMobiusToLoadAllHWCal sends
        /// the corrections and then calls AssignKFactorCalCoefficient.
        /// </summary>
        private bool LoadKFactorCal(XmlTextReader r)
        {
            bool didSucceed = true;
            try
            {
                kfactorLoadedCal = CreateKFactorStruct();

                didSucceed = ReadKFactorCalDetail(r);
                if (didSucceed)
                {
                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.KFactorCal;
                    ConnectToMobiusToLoadAllHWCal(MTEnum.HardwareCalEnum.KFactorCal);  //this will only load but not save the configuration
                    return didSucceed;
                }
            }
            catch (VNASystemException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of SourceCal.cs", ex);
            }
            return didSucceed;
        }
        /// <summary>
        /// Single-file K-factor load. CalType must be "KFactor", the name
        /// WriteContentFileKFactorCal passes to GenerateHeader.
        /// </summary>
        public bool LoadKFactorCal(string pathName)
        {
            bool didSucceed = true;
            try
            {
                using (XmlTextReader reader = new XmlTextReader(pathName))
                {
                    kfactorLoadedCal = CreateKFactorStruct();

                    reader.ReadToFollowing("HardwareCal");
                    string calType = reader.GetAttribute("CalType");
                    string expectCalType = "KFactor";
                    if (calType.CompareTo(expectCalType) != 0)
                    {
                        didSucceed = false;
                        throw new VNASystemException(ExceptionEnum.InvalidFile, "File not valid for this cal.", "Invalid File");
                    }
                    didSucceed = ReadKFactorCalDetail(reader);
                    if (didSucceed)
                    {
                        HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.KFactorCal;
                        ConnectToMobiusToLoad(MTEnum.HardwareCalEnum.KFactorCal);  //this will only load but not save the configuration
                        return didSucceed;
                    }
                }
            }
            catch (VNASystemException ex)
            {
                didSucceed = false;
                throw ex;
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of TenMHzCal.cs", ex);
            }
            return didSucceed;
        }
        #endregion KFactorCal

        #region IFNormalizationCal
        #region Properties
        #endregion
        /// <summary>
        /// Allocates 699 frequency slots and 699 one-byte value slots, plus a fresh time stamp. How
        /// many slots are used is set by DataPoints, which comes from the device read or the
        /// TotalPoints element, not from the array length.
        /// </summary>
        private Mobius_USB_Interface.FACTORY_IF_NORM_CONFIG CreateIFNormalizationStruct()
        {
            Mobius_USB_Interface.FACTORY_IF_NORM_CONFIG calStr = new Mobius_USB_Interface.FACTORY_IF_NORM_CONFIG();
            calStr.time_stamp = new Mobius_USB_Interface.TIME_STAMP_STRUCT();
            calStr.CalVal = new Byte[699];
            calStr.Freq = new uint[699];
            return calStr;
        }

        /// <summary>
        /// Refreshes ifNormSavedCal from the device after stopping the sweep; errors are logged
        /// with the method name and not rethrown.
        /// </summary>
        private void GetIFNormalizationCal()
        {
            if (HardwareController.SysCtrl.IsSimulationMode)
            {
                this.ifNormSavedCal = CreateIFNormalizationStruct();
                return;
            }
            if (Mobius2 != null)
            {
                Mobius2.StopSweep();
                this.ifNormSavedCal = CreateIFNormalizationStruct();
                try
                {
                    Mobius2.GetIFNormalizationData(ref this.ifNormSavedCal);
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex.Message + ": GetIFNormalizationCal");
                }
            }
        }

        private void WriteIfNormCoeff(string ElementName, double freq, Byte val, XmlTextWriter w)
        {
            w.WriteStartElement(ElementName);
            XMLHelper.WriteXMLElementDouble("Freq", freq, w);
            XMLHelper.WriteXMLElementFloat("Val", val, w);
            w.WriteEndElement();
        }

        /// <summary>
        /// Emits CalVersion, CheckSum, TimeStamp, Temperature and TotalPoints, then a Coefficient
        /// element holding one Point_i entry "freq;value" per data point. With DataPoints 3 the
        /// entries are Point_0 to Point_2. TotalPoints is written before Coefficient because
        /// ReadIFNormCoeff uses the count already parsed as its limit. In the opposite order the
        /// count would still be 0 and no coefficient would be stored.
        /// </summary>
        internal bool WriteContentFileIFNormalizationCal(XmlTextWriter w)
        {
            GenerateHeader("IFNormalization", w);

            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
            XMLHelper.WriteXMLElementInt("CheckSum", this.ifNormSavedCal.Checksum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", this.ifNormSavedCal.time_stamp, w);
            w.WriteComment("Temperature in Celcius");
            XMLHelper.WriteXMLElementFloat("Temperature", this.ifNormSavedCal.TemperatureSensor, w);
            int totalPoints = (int)this.ifNormSavedCal.DataPoints;
            XMLHelper.WriteXMLElementInt("TotalPoints", totalPoints, w);

            w.WriteStartElement("Coefficient");
            w.WriteComment("freq[hz];Val");
            for (int i = 0; i < totalPoints; i++)
            {
                string str = this.ifNormSavedCal.Freq[i].ToString() + ";" + this.ifNormSavedCal.CalVal[i].ToString();
                XMLHelper.WriteXMLElementString("Point_" + i.ToString(), str, w);
            }
            w.WriteEndElement();
            w.WriteEndElement();
            return true;
        }
        /// <summary>
        /// Single-file IF normalization save. In simulation mode the fresh struct has DataPoints 0,
        /// so the file holds TotalPoints 0 and an empty Coefficient element next to the current
        /// time and checksum 100.
        /// </summary>
        public bool SaveIFNormalizationCal(string pathName)
        {
            bool didSucceed = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    this.ifNormSavedCal = CreateIFNormalizationStruct();
                    AssignTimeStampToNow(ref ifNormSavedCal.time_stamp);
                    ifNormSavedCal.Checksum = 100;
                    didSucceed = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.IFNormalization);
                }
                else if (Mobius2 != null)
                {
                    Mobius2.StopSweep();
                    GetIFNormalizationCal();
                    didSucceed = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.IFNormalization);
                    Mobius2.StartSweepIfNeeded(false);
                }
            }
            catch (VNASystemException ex)
            {
                didSucceed = false;
                throw ex;
            }
            finally
            {
                SetFileReadOnly(pathName);
            }
            return didSucceed;
        }

        /// <summary>
        /// All-cal section writer for IF normalization. It writes the same data as the single-file
        /// save, but into the shared writer and without restarting the sweep.
        /// </summary>
        private bool SaveIFNormalizationCal(XmlTextWriter w)
        {
            bool retVal = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    this.ifNormSavedCal = CreateIFNormalizationStruct();
                    AssignTimeStampToNow(ref ifNormSavedCal.time_stamp);
                    ifNormSavedCal.Checksum = 100;
                    retVal = WriteContentFileIFNormalizationCal(w);
                }
                else if (Mobius2 != null)
                {
                    GetIFNormalizationCal();
                    retVal = WriteContentFileIFNormalizationCal(w);
                }
            }
            catch (VNASystemException ex)
            {
                retVal = false;
                throw ex;
            }
            return retVal;
        }

        /// <summary>
        /// Reads the Point_ entries of a Coefficient element into ifNormLoadedCal and stops storing
        /// once DataPoints entries are filled, so TotalPoints must have been parsed first. The
        /// value half goes through Convert.ToByte, so "300" throws an OverflowException. That
        /// exception is logged, the method returns false, and earlier points are kept. The first
        /// end tag reached stops the loop.
        /// </summary>
        private bool ReadIFNormCoeff(XmlReader r)
        {
            bool didSucceed = true;

            string nodeName = "";
            bool loopQuit = false;
            int ctrFreq = 0;
            try
            {
                while (!loopQuit)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                nodeName = r.Name;
                                if (nodeName.Contains("Point_") && ctrFreq < this.ifNormLoadedCal.DataPoints)
                                {
                                    string element = r.ReadElementContentAsString();
                                    string[] str = element.Split(';');
                                    this.ifNormLoadedCal.Freq[ctrFreq] = Convert.ToUInt32(str[0]);
                                    this.ifNormLoadedCal.CalVal[ctrFreq] = Convert.ToByte(str[1]);
                                    ctrFreq++;
                                }
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                loopQuit = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadIFNormCoeff of VesuviusCal.cs", ex);
            }
            return didSucceed;
        }

        /// <summary>
        /// Parses an IF normalization section by child name. Temperature is truncated to short, and
        /// TotalPoints is cast to ushort into DataPoints before Coefficient is read. The
        /// coefficient reader's result is not checked; apart from a caught exception, only running
        /// out of input returns false.
        /// </summary>
        private bool ReadIFNormCalDetail(XmlTextReader r)
        {
            bool didSucceed = true;
            string nodeName = "";
            bool loopQuit = false;
            try
            {
                while (!loopQuit)
                {
                    if (!r.Read())
                    {
                        didSucceed = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                nodeName = r.Name;
                                switch (nodeName)
                                {
                                    case "CalVersion":
                                        r.ReadElementContentAsInt();
                                        break;
                                    case "CheckSum":
                                        this.ifNormLoadedCal.Checksum = r.ReadElementContentAsInt();
                                        break;
                                    case "TimeStamp":
                                        ReadTimeElement(r, ref this.ifNormLoadedCal.time_stamp);
                                        break;
                                    case "Temperature":
                                        ifNormLoadedCal.TemperatureSensor = (short)r.ReadElementContentAsDecimal();
                                        break;
                                    case "TotalPoints":
                                        ifNormLoadedCal.DataPoints = (ushort)r.ReadElementContentAsInt();
                                        break;
                                    case "Coefficient":
                                        ReadIFNormCoeff(r);
                                        break;
                                }
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                loopQuit = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of KFactor cal", ex);
            }
            return didSucceed;
        }

        /// <summary>
        /// All-cal IF normalization section reader. The fresh struct resets DataPoints to 0, so a
        /// section without TotalPoints stores no coefficients.
        /// </summary>
        private bool LoadIFNormalizationCal(XmlTextReader r)
        {
            bool didSucceed = true;
            try
            {
                ifNormLoadedCal = CreateIFNormalizationStruct();

                didSucceed = ReadIFNormCalDetail(r);
                if (didSucceed)
                {
                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.IFNormalization;
                    ConnectToMobiusToLoadAllHWCal(MTEnum.HardwareCalEnum.IFNormalization);  //this will only load but not save the configuration
                    return didSucceed;
                }
            }
            catch (VNASystemException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in LoadIFNormalizationCal(XmlTextReader) of VesuviusCal.cs", ex);
            }
            return didSucceed;
        }
        /// <summary>
        /// Single-file IF normalization load; CalType must be "IFNormalization". A successful parse
        /// is sent to the device through ConnectToMobiusToLoad, while a failed one returns false
        /// without any device call.
        /// </summary>
        public bool LoadIFNormalizationCal(string pathName)
        {
            bool didSucceed = true;
            try
            {
                using (XmlTextReader reader = new XmlTextReader(pathName))
                {
                    ifNormLoadedCal = CreateIFNormalizationStruct();

                    reader.ReadToFollowing("HardwareCal");
                    string calType = reader.GetAttribute("CalType");
                    string expectCalType = "IFNormalization";
                    if (calType.CompareTo(expectCalType) != 0)
                    {
                        didSucceed = false;
                        throw new VNASystemException(ExceptionEnum.InvalidFile, "File not valid for this cal.", "Invalid File");
                    }
                    didSucceed = ReadIFNormCalDetail(reader);
                    if (didSucceed)
                    {
                        HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.VCO;
                        ConnectToMobiusToLoad(MTEnum.HardwareCalEnum.IFNormalization);  //this will only load but not save the configuration
                        return didSucceed;
                    }
                }
            }
            catch (VNASystemException ex)
            {
                didSucceed = false;
                throw ex;
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of IFNormalization.cs", ex);
            }
            return didSucceed;
        }
        #endregion IFNormalizationCal

        #region FlatnessCal
        /// <summary>
        /// Allocates a fresh time stamp, 100 frequencies and three power levels. The levels are
        /// indexed 0 high, 1 low and 2 medium, as WriteFlatnessCalCoeff and
        /// ReadFlatnessCalCoefficients map them. Each level gets 20 target powers and 2000 power
        /// and attenuation slots, that is 20 rows of MaxFlatPwrFreq.
        /// </summary>
        private Mobius_USB_Interface.FlatPwrCalStruct CreateFlatnessCalStruct()
        {
            Mobius_USB_Interface.FlatPwrCalStruct calStr = new Mobius_USB_Interface.FlatPwrCalStruct();
            calStr.time_stamp = new Mobius_USB_Interface.TIME_STAMP_STRUCT();
            calStr.Freq = new UInt32[VesuviusCal.MaxFlatPwrFreq];
            calStr.PwrCal = new Mobius_USB_Interface.FlatPwrCal_Param[3];
            for (int i = 0; i < 3; i++)
            {
                calStr.PwrCal[i].TargetPwr = new Int16[20];
                calStr.PwrCal[i].Pwr = new Int16[2000];
                calStr.PwrCal[i].Atten = new ushort[2000];
            }
            return calStr;
        }
        /// <summary>
        /// Refreshes flatPwrSavedCal from the device after stopping the sweep; errors are logged
        /// and not rethrown.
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
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex.Message + ": GetFlatnessCal()");
                }

            }
        }

        /// <summary>
        /// Emits the common header values, then a Port1 element holding TotalFreqPts, a Frequency
        /// element of Freq_i values and a Coefficients element with one block per power level. The
        /// loop casts 0, 1 and 2 to PwrLvlType, and WriteFlatnessCalCoeff's switch decides which
        /// name and PwrCal slot each becomes.
        /// </summary>
        internal bool WriteContentFileFlatnessCal(XmlTextWriter w)
        {
            GenerateHeader("FlatnessCal", w);

            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
            XMLHelper.WriteXMLElementInt("CheckSum", this.flatPwrSavedCal.Checksum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", this.flatPwrSavedCal.time_stamp, w);
            w.WriteComment("Temperature in Celcius");
            XMLHelper.WriteXMLElementFloat("Temperature", this.flatPwrSavedCal.TemperatureSensor, w);

            w.WriteStartElement("Port1");

            int totalPoints = (int)this.flatPwrSavedCal.FreqPoints;
            XMLHelper.WriteXMLElementInt("TotalFreqPts", totalPoints, w);

            w.WriteStartElement("Frequency");

            for (int i = 0; i < totalPoints; i++)
            {
                XMLHelper.WriteXMLElementDouble("Freq_" + i.ToString(), this.flatPwrSavedCal.Freq[i], w);
            }
            w.WriteEndElement();

            w.WriteStartElement("Coefficients");
            for (int i = 0; i < 3; i++)
            {
                WriteFlatnessCalCoeff(w, totalPoints, (Mobius_USB_Interface.PwrLvlType)i);
            }
            w.WriteEndElement();

            // Closes Port1; the next call closes the element GenerateHeader opened.
            w.WriteEndElement();

            w.WriteEndElement();
            return true;
        }

        /// <summary>
        /// Writes one power level, whose name and PwrCal slot come from the switch; a value not
        /// listed falls back to HighPwrLevel and slot 0. For each power point j it writes a
        /// TargetPwr element with attributes Pwr, the target, and PwrPoint, which is j. Inside it
        /// comes one Index_i entry per frequency as "freq;power;atten", with power and atten taken
        /// from slot i + j * MaxFlatPwrFreq; for j 2 and i 5 that is slot 205.
        /// </summary>
        private void WriteFlatnessCalCoeff(XmlTextWriter w, int freqPts, Mobius_USB_Interface.PwrLvlType lvl)
        {
            string pwrLvlStr = "HighPwrLevel";
            int pwrOffset = 0;
            switch (lvl)
            {
                case Mobius_USB_Interface.PwrLvlType.High:
                    pwrLvlStr = "HighPwrLevel";
                    pwrOffset = 0;
                    break;
                case Mobius_USB_Interface.PwrLvlType.Low:
                    pwrLvlStr = "LowPwrLevel";
                    pwrOffset = 1;
                    break;
                case Mobius_USB_Interface.PwrLvlType.Medium:
                    pwrLvlStr = "MediumPwrLevel";
                    pwrOffset = 2;
                    break;
            }
            w.WriteStartElement(pwrLvlStr);
            // PwrPoints sets how many target-power rows are written; up to 20 rows fit the arrays
            // built by CreateFlatnessCalStruct.
            int totalPwr = (int)this.flatPwrSavedCal.PwrCal[pwrOffset].PwrPoints;
            XMLHelper.WriteXMLElementInt("TotalPwrPts", totalPwr, w);

            for (int j = 0; j < totalPwr; j++)
            {
                w.WriteStartElement("TargetPwr");
                w.WriteStartAttribute("Pwr"); w.WriteValue((int)this.flatPwrSavedCal.PwrCal[pwrOffset].TargetPwr[j]); w.WriteEndAttribute();
                w.WriteStartAttribute("PwrPoint"); w.WriteValue(j); w.WriteEndAttribute();

                w.WriteComment("Frequency(Hz);Pwr(dbm);Atten");
                for (int i = 0; i < freqPts; i++)
                {
                    string str = this.flatPwrSavedCal.Freq[i].ToString() + ";"
                        + this.flatPwrSavedCal.PwrCal[pwrOffset].Pwr[i + j * MaxFlatPwrFreq].ToString() + ";"
                        + this.flatPwrSavedCal.PwrCal[pwrOffset].Atten[i + j * MaxFlatPwrFreq];
                    XMLHelper.WriteXMLElementString("Index_" + i.ToString(), str, w);
                }
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }
        /// <summary>
        /// Single-file flatness save. In simulation mode FreqPoints and every PwrPoints stay 0, so
        /// the file holds empty Frequency and level blocks with TotalFreqPts and TotalPwrPts of 0.
        /// </summary>
        public bool SaveFlatnessPowerCal(string pathName)
        {
            bool didSucceed = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    this.flatPwrSavedCal = CreateFlatnessCalStruct();
                    AssignTimeStampToNow(ref flatPwrSavedCal.time_stamp);
                    flatPwrSavedCal.Checksum = 100;
                    didSucceed = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.FlatnessCal);
                }
                else if (Mobius2 != null)
                {
                    Mobius2.StopSweep();
                    GetFlatnessCal();
                    didSucceed = GenerateFileToSave(pathName, MTEnum.HardwareCalEnum.FlatnessCal);
                    Mobius2.StartSweepIfNeeded(false);
                }
            }
            catch (VNASystemException ex)
            {
                didSucceed = false;
                throw ex;
            }
            finally
            {
                SetFileReadOnly(pathName);
            }
            return didSucceed;
        }

        /// <summary>
        /// All-cal section writer for flatness, the last section GenerateFileToSaveAllHC writes.
        /// </summary>
        private bool SaveFlatnessPowerCal(XmlTextWriter w)
        {
            bool retVal = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    this.flatPwrSavedCal = CreateFlatnessCalStruct();
                    AssignTimeStampToNow(ref flatPwrSavedCal.time_stamp);
                    flatPwrSavedCal.Checksum = 100;
                    retVal = WriteContentFileFlatnessCal(w);
                }
                else if (Mobius2 != null)
                {
                    GetFlatnessCal();
                    retVal = WriteContentFileFlatnessCal(w);
                }
            }
            catch (VNASystemException ex)
            {
                retVal = false;
                throw ex;
            }
            return retVal;
        }

        /// <summary>
        /// Reads the Freq_ elements of the Frequency block until FreqPoints entries are filled, so
        /// TotalFreqPts must be parsed first, which the writer's order provides. Each value is read
        /// as a double and cast to uint, so 1234.9 becomes 1234. The first end tag reached stops
        /// the loop.
        /// </summary>
        private bool ReadFlatnessCalFrequency(XmlTextReader r)
        {
            bool didSucceed = true;

            string nodeName = "";
            bool loopQuit = false;
            int ctrFreq = 0;
            try
            {
                while (!loopQuit)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                nodeName = r.Name;
                                if (nodeName.Contains("Freq_") && ctrFreq < this.flatPwrLoadedCal.FreqPoints)
                                {
                                    this.flatPwrLoadedCal.Freq[ctrFreq] = (uint)r.ReadElementContentAsDouble();
                                    ctrFreq++;
                                }
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                loopQuit = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadIFNormCoeff of VesuviusCal.cs", ex);
            }
            return didSucceed;
        }

        /// <summary>
        /// Walks the level blocks inside Coefficients and hands each one to ReadFlatnessCalPwrLvl,
        /// which reads up to that block's end tag. The element name picks the PwrCal slot. The
        /// per-level results are not checked, and the first end tag this loop reaches stops it.
        /// </summary>
        private bool ReadFlatnessCalCoefficients(XmlTextReader r)
        {
            bool didSucceed = true;

            string nodeName = "";
            bool loopQuit = false;
            try
            {
                while (!loopQuit)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                // pwrOffset is reset for every element, so a name not listed maps
                                // to slot 0 rather than to the previous level's slot.
                                int pwrOffset = 0;
                                nodeName = r.Name;
                                switch (nodeName)
                                {
                                    case "HighPwrLevel":
                                        pwrOffset = 0;
                                        break;
                                    case "LowPwrLevel":
                                        pwrOffset = 1;
                                        break;
                                    case "MediumPwrLevel":
                                        pwrOffset = 2;
                                        break;
                                }
                                ReadFlatnessCalPwrLvl(r, pwrOffset);
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                loopQuit = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadIFNormCoeff of VesuviusCal.cs", ex);
            }
            return didSucceed;
        }

        /// <summary>
        /// Reads one power level block for PwrCal slot lvl. TotalPwrPts goes through
        /// Convert.ToByte, so counts above 255 throw. TargetPwr elements are taken in document
        /// order, not by their PwrPoint attribute. Each one stores its Pwr attribute as an Int16 at
        /// index pwrPt and has its Index_ entries read into row pwrPt. A 21st TargetPwr element
        /// overruns the 20-slot array; that exception is logged and the method returns false.
        /// </summary>
        private bool ReadFlatnessCalPwrLvl(XmlTextReader r, int lvl)
        {
            bool didSucceed = true;
            string nodeName = "";
            bool loopQuit = false;
            int pwrPt = 0;
            try
            {
                while (!loopQuit)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                nodeName = r.Name;
                                switch (nodeName)
                                {
                                    case "TotalPwrPts":
                                        flatPwrLoadedCal.PwrCal[lvl].PwrPoints = Convert.ToByte(r.ReadElementContentAsInt());
                                        break;
                                    case "TargetPwr":
                                        flatPwrLoadedCal.PwrCal[lvl].TargetPwr[pwrPt] = Convert.ToInt16(r.GetAttribute("Pwr"));
                                        ReadFlatnessCalCoefficient(r, lvl, pwrPt);
                                        pwrPt++;
                                        break;
                                }
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                loopQuit = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadIFNormCoeff of VesuviusCal.cs", ex);
            }
            return didSucceed;
        }

        /// <summary>
        /// Reads the Index_ entries of one TargetPwr element into row offset of level lvl, up to
        /// FreqPoints entries. Each entry "freq;power;atten" stores only its second and third
        /// fields, at ctr + offset * MaxFlatPwrFreq. So "1000000;-125;14" in row 1 at ctr 4 puts
        /// -125 into Pwr[104] and 14 into Atten[104]. The frequency field is not read back; Freq
        /// comes from the Frequency block. The first end tag reached stops the loop.
        /// </summary>
        private bool ReadFlatnessCalCoefficient(XmlTextReader r, int lvl, int offset)
        {
            bool didSucceed = true;

            string nodeName = "";
            bool loopQuit = false;
            int ctr = 0;
            int freqPts = this.flatPwrLoadedCal.FreqPoints;
            try
            {
                while (!loopQuit)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                nodeName = r.Name;
                                if (nodeName.Contains("Index_") && ctr < freqPts)
                                {
                                    string element = r.ReadElementContentAsString();
                                    string[] str = element.Split(';');
                                    this.flatPwrLoadedCal.PwrCal[lvl].Pwr[ctr + offset * MaxFlatPwrFreq] = Convert.ToInt16(str[1]);
                                    this.flatPwrLoadedCal.PwrCal[lvl].Atten[ctr + offset * MaxFlatPwrFreq] = Convert.ToUInt16(str[2]);
                                    ctr++;
                                }
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                loopQuit = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadIFNormCoeff of VesuviusCal.cs", ex);
            }
            return didSucceed;
        }

        /// <summary>
        /// Parses a flatness section by child name. Port1 has no case, so its start tag is passed
        /// over and its children are handled at this level. The results of ReadTimeElement,
        /// ReadFlatnessCalFrequency and ReadFlatnessCalCoefficients are assigned to didSucceed in
        /// turn, each replacing the last, so the value returned reflects the last of them parsed.
        /// Running out of input also gives false.
        /// </summary>
        private bool ReadFlatnessCalDetail(XmlTextReader r)
        {
            bool didSucceed = true;
            string nodeName = "";
            bool loopQuit = false;
            try
            {
                while (!loopQuit)
                {
                    if (!r.Read())
                    {
                        didSucceed = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                nodeName = r.Name;
                                switch (nodeName)
                                {
                                    case "CalVersion":
                                        r.ReadElementContentAsInt();
                                        break;
                                    case "CheckSum":
                                        flatPwrLoadedCal.Checksum = r.ReadElementContentAsInt();
                                        break;
                                    case "TimeStamp":
                                        didSucceed = ReadTimeElement(r, ref this.flatPwrLoadedCal.time_stamp);
                                        break;
                                    case "Temperature":
                                        flatPwrLoadedCal.TemperatureSensor = (short)r.ReadElementContentAsDecimal();
                                        break;
                                    case "TotalFreqPts":
                                        flatPwrLoadedCal.FreqPoints = (ushort)r.ReadElementContentAsInt();
                                        break;
                                    case "Frequency":
                                        didSucceed = ReadFlatnessCalFrequency(r);
                                        break;
                                    case "Coefficients":
                                        didSucceed = ReadFlatnessCalCoefficients(r);
                                        break;
                                }
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                loopQuit = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of KFactor cal", ex);
            }
            return didSucceed;
        }

        /// <summary>
        /// All-cal flatness section reader. It pushes through ConnectToMobiusToLoadAllHWCal, which
        /// shows the flatness wait message before the transfer.
        /// </summary>
        private bool LoadFlatnessPowerCal(XmlTextReader r)
        {
            bool didSucceed = true;
            try
            {
                flatPwrLoadedCal = CreateFlatnessCalStruct();

                didSucceed = ReadFlatnessCalDetail(r);
                if (didSucceed)
                {
                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.FlatnessCal;
                    ConnectToMobiusToLoadAllHWCal(MTEnum.HardwareCalEnum.FlatnessCal);  //this will only load but not save the configuration
                    return didSucceed;
                }
            }
            catch (VNASystemException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in LoadFlatnessPowerCal(XmlTextReader) of VesuviusCal.cs", ex);
            }
            return didSucceed;

        }
        /// <summary>
        /// Single-file flatness load; CalType must be "FlatnessCal". On success the struct is
        /// pushed through ConnectToMobiusToLoad, which shows its own wait message for this kind.
        /// </summary>
        public bool LoadFlatnessPowerCal(string pathName)
        {
            bool didSucceed = true;
            try
            {
                using (XmlTextReader reader = new XmlTextReader(pathName))
                {
                    flatPwrLoadedCal = CreateFlatnessCalStruct();

                    reader.ReadToFollowing("HardwareCal");
                    string calType = reader.GetAttribute("CalType");
                    string expectCalType = "FlatnessCal";
                    if (calType.CompareTo(expectCalType) != 0)
                    {
                        didSucceed = false;
                        throw new VNASystemException(ExceptionEnum.InvalidFile, "File not valid for this cal.", "Invalid File");
                    }
                    didSucceed = ReadFlatnessCalDetail(reader);
                    if (didSucceed)
                    {
                        HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.FlatnessCal;
                        ConnectToMobiusToLoad(MTEnum.HardwareCalEnum.FlatnessCal);  //this will only load but not save the configuration
                        return didSucceed;
                    }
                }
            }
            catch (VNASystemException ex)
            {
                didSucceed = false;
                throw ex;
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of flatness cal", ex);
            }
            return didSucceed;
        }
        #endregion FlatnessCal

        #region All Hardware Cal
        public override void Perform()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void LogStatus(MTEnum.CalStatus status)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Starts the combined document with a comment holding the save time, plus a note in
        /// simulation mode. It then opens an AllHardwareCal element carrying PC_Version and
        /// NIOS_FPGA_Version attributes and leaves it open. GenerateFileToSaveAllHC closes it after
        /// the five sections, and LoadAllHardwareCal looks for it by name.
        /// </summary>
        private bool GenerateHeaderForAllHC(XmlTextWriter w)
        {
            bool retVal = true;
            w.WriteComment("Cal saved on: " + DateTime.Now.ToString());
            if (SysCtrl.IsSimulationMode)
            {
                w.WriteComment("Is in simulation mode.");
            }
            w.WriteStartElement("AllHardwareCal");
            w.WriteStartAttribute("PC_Version"); w.WriteValue("2.0.0f1"); w.WriteEndAttribute();
            w.WriteStartAttribute("NIOS_FPGA_Version"); w.WriteValue(SysCtrl.Configuration.DSPVersionNumber); w.WriteEndAttribute();

            return retVal;
        }
        /// <summary>
        /// Writes all five sections into one file in a fixed order: time base, K-factor, IF
        /// normalization, VCO, flatness. The sweep is stopped here, none of the section writers
        /// restart it, and StartSweepIfNeeded(false) runs after the document is flushed. Error
        /// handling matches GenerateFileToSave: a VNASystemException is rethrown, anything else is
        /// logged and gives false, and the writer is closed in the finally block. The section
        /// writers' results are not checked.
        /// </summary>
        private bool GenerateFileToSaveAllHC(string pathName)
        {
            bool didSucceed = true;
            XmlTextWriter w = null;
            try
            {
                w = XMLHelper.CreateXMLFile(pathName);
                GenerateHeaderForAllHC(w);
                if (Mobius2 != null)
                {
                    Mobius2.StopSweep();
                }
                //Time Base Cal
                w.WriteComment("*********START TIME BASE CAL********");
                SaveTimeBaseCal(w);
                w.WriteComment("*********END TIME BASE CAL********");

                //KFactor Cal
                w.WriteComment("*********START KFACTOR Cal********");
                SaveKFactorCal(w);
                w.WriteComment("*********END KFACTOR Cal********");

                //IF Normalization Cal
                w.WriteComment("*********START IFNORMALIZATION CAL********");
                SaveIFNormalizationCal(w);
                w.WriteComment("*********END IFNORMALIZATION CAL********");

                //VCO Cal
                w.WriteComment("*********START VCO CAL********");
                SaveVCOCal(w);
                w.WriteComment("*********END VCO CAL********");

                //Frequency Response Cal
                w.WriteComment("*********START FLATNESS CAL********");
                SaveFlatnessPowerCal(w);
                w.WriteComment("*********END FLATNESS CAL********");


                // All done!
                w.WriteEndElement();
                w.WriteEndDocument();
                w.Flush();
                //Start sweeping in Mobius again.
                if (Mobius2 != null)
                {
                    Mobius2.StartSweepIfNeeded(false);
                }
            }
            catch (VNASystemException ex)
            {
                didSucceed = false;
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GenerateFileToSave of All Cal.", ex);
                didSucceed = false;
            }
            finally
            {
                if (w != null)    //if anything happened to the file, close it
                    w.Close();
            }

            return didSucceed;
        }
        /// <summary>
        /// Saves every calibration to fileName and makes that file read-only in the finally block,
        /// whatever the outcome.
        /// </summary>
        public bool SaveAllHardwareCal(string fileName)
        {
            bool didSucceed = true;

            try
            {
                didSucceed = GenerateFileToSaveAllHC(fileName);
            }
            catch (VNASystemException ex)
            {
                didSucceed = false;
                throw ex;
            }
            finally
            {
                this.SetFileReadOnly(fileName);
            }
            return didSucceed;
        }

        /// <summary>
        /// Walks the children of AllHardwareCal and hands each HardwareCal element to the private
        /// Load* overload named by its CalType. Sections are therefore parsed and pushed to the
        /// device in file order, each on its own. A CalType not listed is ignored, and the Load*
        /// results are not checked here. The first end tag this loop reaches stops it, and running
        /// out of input returns false.
        /// </summary>
        private bool ReadAllHwCalDetail(XmlTextReader r)
        {
            bool retVal = true;
            string nodeName = "";
            string loadAttribute = "";
            bool loopQuit = false;
            try
            {
                while (!loopQuit)
                {
                    if (!r.Read())
                    {
                        retVal = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                nodeName = r.Name;
                                if (nodeName == "HardwareCal")
                                {
                                    loadAttribute = r.GetAttribute("CalType");
                                    switch (loadAttribute)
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
                                        case "KFactor":
                                            LoadKFactorCal(r);
                                            break;
                                        case "VCO":
                                            LoadVCOCal(r);
                                            break;
                                    }
                                }
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                loopQuit = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadAllHwCalDetail of Vesuvius.cs", ex);
            }
            return retVal;
        }


        /// <summary>
        /// Loads the combined file. The front panel is disabled and the sweep stopped once up
        /// front. The finally block enables the panel again and calls StartSweepIfNeeded(false) on
        /// every path, including exceptions; ConnectToMobiusToLoadAllHWCal leaves both to this
        /// method. Without an AllHardwareCal element, ReadToFollowing stops at the end of input,
        /// the first Read in ReadAllHwCalDetail fails, and false is returned.
        /// </summary>
        public bool LoadAllHardwareCal(string pathName)
        {
            bool didSucceed = true;

            this.SysCtrl.DisableFrontPanel(true);
            this.SysCtrl.InformClientOfDisplayMessage("Loading All Hardware Cal, Please Wait....", MTEnum.DisplayInfoType.PreBuildCheck);

            //Always end sweeping in Mobius before loading calibration.
            if (Mobius2 != null)
            {
                Mobius2.StopSweep();
            }

            try
            {
                using (XmlTextReader reader = new XmlTextReader(pathName))
                {
                    // ReadToFollowing leaves the reader on the AllHardwareCal start tag, and
                    // ReadAllHwCalDetail reads its children from there.
                    reader.ReadToFollowing("AllHardwareCal");
                    didSucceed = ReadAllHwCalDetail(reader);
                    if (didSucceed)
                    {
                        return didSucceed;
                    }
                }
            }
            catch (VNASystemException ex)
            {
                didSucceed = false;
                throw ex;
            }
            catch (Exception ex)
            {
                didSucceed = false;
                MtELWrapper.WriteErrorToEventLog("Error in LoadAllHWCal of VesuviusCal.cs", ex);
            }
            finally
            {
                this.SysCtrl.DisableFrontPanel(false);
                if (Mobius2 != null)
                {
                    Mobius2.StartSweepIfNeeded(false);
                }
            }
            return didSucceed;
        }
        #endregion

        /// <summary>
        /// Built from timeBaseSavedCal, the copy last read from the device or made in simulation
        /// mode. It does not reflect a time base loaded from a file until a save or
        /// GetTimeBaseCalStruct refreshes the Saved copy, and before either runs it carries the
        /// struct's defaults.
        /// </summary>
        public ITimeStamp HardwareCalTimeStamp
        {
            get
            {
                return new TimeStamp(timeBaseSavedCal.time_stamp, timeBaseSavedCal.TemperatureSensor);
            }
        }

        /// <summary>
        /// Asks the device for its first-use time stamp on every read. With no device it falls back
        /// to the current time, so the value then changes from one read to the next.
        /// </summary>
        internal ITimeStamp FirstUseTimeStamp
        {
            get
            {
                if (Mobius2 != null)
                {
                    return new TimeStamp(Mobius2.FirstUseTimeStamp);
                }
                return new TimeStamp(DateTime.Now);
            }
        }

        /// <summary>
        /// Returns the value stored by SetFirstUseTimeStamp, or null if that never succeeded;
        /// unlike FirstUseTimeStamp, it does not query the device.
        /// </summary>
        internal ITimeStamp FirstUseTimeStampToSet
        {
            get
            {
                return firstUseTimeStamp;
            }
        }

        /// <summary>
        /// Stores a new TimeStamp built from tS rather than tS itself. An exception from that
        /// constructor is logged, and the previous value is kept.
        /// </summary>
        internal void SetFirstUseTimeStamp(ITimeStamp tS)
        {
            try
            {
                firstUseTimeStamp = new TimeStamp(tS);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in VesuviusCal when trying to SetFirstUseTimeStamp " + ex.Message);
            }
        }

        /// <summary>
        /// Starts the K-factor calibration on the device. The result is true in every case: a
        /// device error appears only in the event log, and without a device nothing happens.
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
                    MtELWrapper.WriteErrorToEventLog(ex.Message);
                }
            }
            return true;
        }
    }
}
