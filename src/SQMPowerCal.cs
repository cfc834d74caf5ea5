/*
 * Runs, saves and restores one source's power calibration, using the power meter, the DSP channel
 * and the shared hardware-cal controller. Perform checks that a power meter is present and that
 * the model is supported, subscribes to display-info messages, and hands the start function to the
 * controller; the completion and abort callbacks log the result and drop that subscription. Saving
 * fills savedCal from the DSP, or with synthetic values in simulation, and writes it as XML with
 * one "freq;dacNum" point per used band. Loading parses XML into loadedCal and passes this
 * instance to the controller's LoadCalFile, whose status decides the result. Every load ends by
 * forcing a start-sweep commit, unless an exception was raised.
 */
using System;
using System.Xml;
using VallaLio.Impl.ActionClass;
using AC_ManagedDspTypes;
using static AC_ManagedDspTypes.DspConst;
using VallaLio.Impl;
using ObneTec;
using ObneTec.Utilities;
using ObneTec.VNAException;

namespace VallaLio.Impl
{
    /// <summary>
    /// One instance exists per internal source. Cal bookkeeping such as CalInfo, InternalCalInfo
    /// and CalCompleteAutoEvent is inherited from BaseHardwareCal, since this class does not
    /// declare it.
    /// </summary>
    internal class SQMPowerCal : BaseHardwareCal, ISQMPowerCal
    {
        /// <summary>
        /// Source this instance calibrates; here it appears only in service-log messages.
        /// </summary>
        MTEnum.IntSrcEnum srcNum;
        private MTEnum.PowerMeterChannel powerMeterChannel;

        /// <summary>
        /// Pairs the start function with the power-meter channel type. It is built once in the
        /// constructor and exposed through GenericStart, while Perform passes the start function to
        /// the controller directly.
        /// </summary>
        private GenericStart<START_FUNCTION, LO_CAL_POWER_METER_CHANNEL_TYPE> genericStart;

        /// <summary>
        /// Filled only by the load path, which replaces it with a fresh config before parsing so
        /// values from an earlier load never leak in.
        /// </summary>
        private SQM_CAL_CONFIG loadedCal;
        /// <summary>
        /// Filled by GetCal from the DSP, or with synthetic values by the simulation branches of
        /// SaveCal; WriteBandInfo writes whatever it holds.
        /// </summary>
        private SQM_CAL_CONFIG savedCal;
        /// <summary>
        /// True only after ReadInfo succeeded on the current loadedCal; both LoadCal overloads
        /// refuse to hand the config to the controller without it.
        /// </summary>
        private bool loadedCalRead;

        #region Event
        /// <summary>
        /// Static, so one flag is shared by every instance of this class in the process, not one
        /// per source.
        /// </summary>
        private static bool alreadyListening;
        public override event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalStatusEvent;
        public event EventHandler<TwoParamEventArgs<MTEnum.PowerMeterError, MTEnum.DisplayInfoType>> PowerMeterErrorEvent;
        public event EventHandler<DisplayInfoOneParamEventArgs<double>> SqmPowerCalDisplayInfoWithDoubleValueEvent;

        /// <summary>
        /// Adds or removes the display-info handler at most once each way, so repeated Perform
        /// calls do not stack handlers and repeated removals do nothing. Perform turns it on;
        /// LogStatus and SetAbortCalStatus turn it off.
        /// </summary>
        private void ListenToEvent(bool listen)
        {
            if (listen && !alreadyListening)
            {
                this.HardwareController.SysCtrl.DisplayInfoUtil.DisplayInfoWithDoubleEvent +=
                    new EventHandler<DisplayInfoOneParamEventArgs<double>>(DisplayInfoUtil_DisplayInfoWithDoubleEvent);
                alreadyListening = true;
            }
            else if (!listen && alreadyListening)
            {
                // Removing a freshly built delegate works because delegate equality compares
                // target and method, so this detaches the one added above.
                this.HardwareController.SysCtrl.DisplayInfoUtil.DisplayInfoWithDoubleEvent -=
                    new EventHandler<DisplayInfoOneParamEventArgs<double>>(DisplayInfoUtil_DisplayInfoWithDoubleEvent);
                alreadyListening = false;
            }
        }

        /// <summary>
        /// Maps a DSP status to an English message ending with the formatted value after a space.
        /// Any status not listed, including the two named before default, yields an empty string.
        /// </summary>
        private string GetMsgString(MTEnum.DspStatusType statusType, double arg1)
        {
            // The value is formatted with its unit by the shared conversion helper, with trailing
            // zeros trimmed.
            string yscaleUnit = UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(arg1, Terminator.TerminatorType.DiagnosticSDES);
            string dbYaxis = " " + yscaleUnit;
            string requestString = "";

            switch (statusType)
            {
                case MTEnum.DspStatusType.SENSQM_CAL_UNSETTLED_ERROR_ENUM:
                    requestString = "Measured Power is not proportional to the level DAC number at freq:" + dbYaxis;
                    break;
                case MTEnum.DspStatusType.SENSQM_CAL_VERIFICATION_ERROR_ENUM:
                    requestString = "ALC verification error is greater than the spec. at freq:" + dbYaxis;
                    break;
                case MTEnum.DspStatusType.SENSQM_CAL_MIN_POWER_EXCEED_ERROR_ENUM:
                    requestString = "Minimum power measurement is above the spec. at freq:" + dbYaxis;
                    break;
                case MTEnum.DspStatusType.SENSQM_CAL_MIN_DEFAULT_POWER_EXCEED_ERROR_ENUM:
                    requestString = "Minimum power measurement is above default power at freq: " + dbYaxis;
                    break;
                case MTEnum.DspStatusType.SENSQM_CAL_MAX_DEFAULT_POWER_EXCEED_ERROR_ENUM:
                    requestString = "Maximum power measurement is below default power at freq: " + dbYaxis;
                    break;
                case MTEnum.DspStatusType.PM_CAL_UNSETTLED_ERROR_ENUM:
                    requestString = "Measured power is unsettled at freq:" + dbYaxis;
                    break;
                case MTEnum.DspStatusType.PM_CAL_BAD_POWER_ERROR_ENUM:
                    requestString = "Power measurement out of range at freq:" + dbYaxis;
                    break;
                // These two fall through to the empty message; the handler still logs and forwards
                // it.
                case MTEnum.DspStatusType.SENSQM_CAL_APPROACHING_MAX_ERROR_ENUM:
                case MTEnum.DspStatusType.SENSQM_CAL_VARIATION_ERROR_ENUM:
                default:
                    break;
            }
            return requestString;
        }

        /// <summary>
        /// Every message goes to the service log, even an empty one, and the same args object is
        /// forwarded with Msg filled in and this instance as sender. Nothing is forwarded when no
        /// one subscribes.
        /// </summary>
        private void DisplayInfoUtil_DisplayInfoWithDoubleEvent(object sender, DisplayInfoOneParamEventArgs<double> e)
        {
            string requestString = "";

            requestString = GetMsgString(e.StatusType, e.Arg1);

            MtELWrapper.WriteInfoToServiceLog("SQM Power Cal Msg: " + requestString);

            if (SqmPowerCalDisplayInfoWithDoubleValueEvent != null)
            {
                // The incoming args object is reused rather than copied.
                e.Msg = requestString;
                SqmPowerCalDisplayInfoWithDoubleValueEvent(this, e);
            }
        }

        #endregion

        #region ISenSQMPowerCal Members

        internal SQM_CAL_CONFIG SavedCal
        {
            get
            {
                return savedCal;
            }

            set { savedCal = value; }
        }

        internal SQM_CAL_CONFIG LoadedCal
        {
            get { return loadedCal; }
            set { loadedCal = value; }
        }

        #endregion

        #region Cal Save

        /// <summary>
        /// Builds an empty config with 501-entry frequency and DAC arrays. Every reader and writer
        /// in this class indexes into those arrays and relies on that capacity. Each save or load
        /// replaces the previous config with a new one rather than clearing it.
        /// </summary>
        private SQM_CAL_CONFIG CreateSQMPowerCalCalStruct()
        {
            SQM_CAL_CONFIG temp = new SQM_CAL_CONFIG();            

            temp.time_stamp = new TIME_STAMP_STRUCT();
            temp.Dac_Num = new uint[501];
            temp.freq = new double[501];
            
            return temp;
        }

        /// <summary>
        /// In simulation this returns without touching savedCal, which is why the simulation
        /// branches of SaveCal build their own data. Otherwise it allocates a fresh config and lets
        /// the DSP query fill it by reference.
        /// </summary>
        protected override void GetCal()
        {
            if (HardwareController.SysCtrl.IsSimulationMode)
            {
                return;
            }

            savedCal = CreateSQMPowerCalCalStruct();
            
            this.GetDspChannel().Query.GetSQMPowerCal(ref savedCal);
        }

        /// <summary>
        /// Writes savedCal as child elements of whatever element is currently open. Coefficients
        /// holds one Point_i element per used band, with text such as "2500000000;130" for
        /// frequency 2500000000 and DAC number 130.
        /// </summary>
        private Boolean WriteBandInfo(XmlTextWriter w)
        {
            bool status = false;

            SQM_CAL_CONFIG cal;

            cal = this.savedCal;

            XMLHelper.WriteXMLElementUInt("CalVersion", cal.SQM_cal_Ver, w);

            XMLHelper.WriteXMLElementInt("CheckSum", cal.Checksum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", cal.time_stamp, w);

            XMLHelper.WriteXMLElementUInt("NumBandsUse", cal.Number_Of_Band_Use, w);
            w.WriteComment("freq;dacNum");
            w.WriteStartElement("Coefficients");
            
            // A count above the 501-entry capacity writes no points at all instead of indexing
            // past the arrays. For example, a count of 600 gives an empty Coefficients element
            // while NumBandsUse still records 600.
            uint max = cal.Number_Of_Band_Use;
            if (max > 501)
                max = 0;
            for (uint i = 0; i < max; ++i)
            {
                string tmpstr = cal.freq[i].ToString() + ";" + cal.Dac_Num[i].ToString();
                XMLHelper.WriteXMLElementString("Point_" + i.ToString(), tmpstr, w);
            }

            w.WriteEndElement();

            return status;
        }


        /// <summary>
        /// Writes a complete file: a header, the band data when a cal exists or in simulation, and
        /// then the close. A VNASystemException is rethrown. Any other exception is logged and
        /// turns into a false result. The finally closes the writer on every path, so the file
        /// handle is released even when the exception propagates.
        /// </summary>
        private Boolean GenerateFileToSave(string pathName, MTEnum.HardwareCalBand band)
        {
            Boolean status = true;
            XmlTextWriter w = null;
            try
            {
                w = XMLHelper.CreateXMLFile(pathName);

                this.GenerateHeader("SQMPowerCal", w);

                IHardwareCalStatus pCur = this.CalInfo;
                if (pCur.CalExist || HardwareController.SysCtrl.IsSimulationMode)
                {
                    WriteBandInfo(w);
                }

                // After WriteBandInfo has closed Coefficients, this closes the element opened by
                // GenerateHeader.
                w.WriteEndElement();
                w.WriteEndDocument();
                w.Flush();
            }
            catch (VNASystemException e)
            {
                status = false;
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SaveCal.", e);
                status = false;
            }
            finally
            {
                if (w != null)
                    w.Close();
            }
            return status;
        }

        /// <summary>
        /// Same flow as the overload above, but the body comes from WriteContentToFile, which
        /// SaveCal(string) uses.
        /// </summary>
        private bool GenerateFileToSave(string pathName)
        {
            Boolean status = true;
            XmlTextWriter w = null;
            try
            {
                w = XMLHelper.CreateXMLFile(pathName);

                this.WriteContentToFile(w);

                w.WriteEndDocument();
                w.Flush();
            }
            catch (VNASystemException e)
            {
                status = false;
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SaveCal.", e);
                status = false;
            }
            finally
            {
                if (w != null)
                    w.Close();
            }
            return status;

        }

        /// <summary>
        /// Shared by the file save and by SaveCal(XmlTextWriter), which writes into a caller's
        /// document. It closes only the element it opened through the header and leaves the
        /// document open, and it always reports true.
        /// </summary>
        internal bool WriteContentToFile(XmlTextWriter w)
        {
            GenerateHeader("SQMPowerCal", w);

            // In simulation the band data is written even without a performed cal, because
            // savedCal has been synthesized by the caller.
            if (HardwareController.SysCtrl.IsSimulationMode)
            {
                WriteBandInfo(w);
            }
            //if there's no cal performed, add the header only
            else if (this.CalInfo.CalExist)
            {
                WriteBandInfo(w);
            }
            w.WriteEndElement();

            return true;
        }

        /// <summary>
        /// True only for the three listed model types. Perform repeats the same test inline, so a
        /// change to the supported models has to be made in both places.
        /// </summary>
        public bool IsSQMPowerCalAllowed()
        {
            bool status = false;

            if (HardwareController.SysCtrl.Configuration.ModelType == MTEnum.Model._4647XB_2_PORT || 
                HardwareController.SysCtrl.Configuration.ModelType == MTEnum.Model._4647XC_2_PORT ||
                HardwareController.SysCtrl.Configuration.ModelType == MTEnum.Model._4647XB_1_PORT)   
            {
                    status = true;
            }
            return status;
        }    

        /// <summary>
        /// Order matters: the model check runs first, then savedCal is synthesized or refreshed
        /// from the DSP, then the file is written. The finally marks the file read-only on every
        /// path, including when the model check or the missing-cal check throws before anything is
        /// written.
        /// </summary>
        public override bool SaveCal(string fileName)
        {
            Boolean status = true;

            try
            {
                if (!IsSQMPowerCalAllowed())
                {
                    throw new VNASystemException(ExceptionEnum.eFeatureNotApplicable, "Sqm Power Cal only allowed in MS4647X model.",
                        "Not Allowed.");
                }
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    savedCal = CreateSQMPowerCalCalStruct();

                    // Synthetic data: the current time, a fixed checksum, DAC numbers 0 to 500 and
                    // frequencies left at their initial values. Number_Of_Band_Use is not set
                    // here, so how many points get written depends on the value the new config
                    // starts with.
                    this.AssignTimeStampToNow(ref savedCal.time_stamp);
                    savedCal.Checksum = 100;

                    for (int i = 0; i < 501; i++)
                    {
                        savedCal.Dac_Num[i] = (uint)i ;
                    }

                    status = GenerateFileToSave(fileName);
                }
                else
                {
                    // With no performed cal there is nothing on the DSP to read, so this throws
                    // before any file is created.
                    if (!this.CalInfo.CalExist)
                    {
                        status = false;//cannot save if no calibration performed
                        throw new VNASystemException(ExceptionEnum.eCalNotExist, "Cal does not exists.",
                            "No Calibration.");
                    }

                    if (this.CalInfo.CalExist)
                    {
                        // Refreshes savedCal from the hardware so the file reflects the DSP's
                        // current cal rather than the last one loaded.
                        this.GetCal();
                    }

                    status = GenerateFileToSave(fileName);
                }
            }
            catch (VNASystemException e)
            {
                throw e;
            }

            finally
            {
                this.SetFileReadOnly(fileName);
            }
            
            return status;
        }

        /// <summary>
        /// Writes into a caller-owned writer and neither creates nor closes it. Unlike the file
        /// overload it does not check the model. Outside simulation with no cal performed, only the
        /// header is written.
        /// </summary>
        public override bool SaveCal(XmlTextWriter w)
        {
            Boolean status = true;

            try
            {               

                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    savedCal = CreateSQMPowerCalCalStruct();

                    this.AssignTimeStampToNow(ref savedCal.time_stamp);
                    savedCal.Checksum = 100;

                    for (int i = 0; i < 501; i++)
                    {
                        savedCal.Dac_Num[i] = (uint)i ;
                    }
                    status = WriteContentToFile(w);
                }
                else
                {
                    if (this.CalInfo.CalExist)
                    {
                        this.GetCal();
                    }
                    status = WriteContentToFile(w);
                }
            }
            catch (VNASystemException e)
            {
                throw e;
            }

            
            return status;
        }
        #endregion

        #region Cal Load

        /// <summary>
        /// Reads from a reader the caller has already positioned; unlike the path overload it does
        /// not check the CalType attribute. When ReadCalDetail fails, the method returns false
        /// without forcing a sweep or clearing the front-panel disable. A non-VNA exception,
        /// including one from LogLoadedCal, is logged and skips the sweep and front-panel steps.
        /// </summary>
        internal override Boolean LoadCal(XmlTextReader r)
        {
            Boolean status = true;
            try
            {
                if (!IsSQMPowerCalAllowed())
                {
                    throw new VNASystemException(ExceptionEnum.eFeatureNotApplicable, "Sqm Power Cal only allowed in MS4647X model.",
                        "Not Allowed.");
                }
                this.loadedCal = CreateSQMPowerCalCalStruct();

                status = this.ReadCalDetail(r);
                if (status)
                {
                    // Preset to Fail so a status left over from an earlier load cannot pass for
                    // this one; only LoadCalFile can change it.
                    HardwareController.CurrentLoadCal.Status = MTEnum.CalStatus.Fail;
                    if (!this.loadedCalRead)
                        status = false;
                    else
                    {
                        MTEnum.CalStatus LoadCalStatus = MTEnum.CalStatus.Fail;

                        if (this.loadedCalRead)
                        {//set member variable for HardwareController to use
                            HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.SQMPowerCal;
                            HardwareController.LoadCalFile(this);
                            LoadCalStatus = HardwareController.CurrentLoadCal.Status;
                            if (LoadCalStatus == MTEnum.CalStatus.Success)
                            {
                                // Copies the loaded time stamp into CalInfo and marks the cal as
                                // existing.
                                this.LogLoadedCal(MTEnum.CalStatus.Pass);
                            }
                        }
                        if (LoadCalStatus != MTEnum.CalStatus.Success)
                            status = false;

                        // Runs whether or not the controller accepted the cal: it schedules a
                        // start sweep and commits it, then calls DisableFrontPanel(false).
                        ActionBitField.Flag flag;
                        flag = ActionBitField.Flag.SendStartSweep;
                        this.ActionClass.ActionFlag.SetOn(flag);
                        HardwareController.SysCtrl.ForceCommit(MTEnum.ChannelEnum.NA);

                        HardwareController.SysCtrl.DisableFrontPanel(false);
                    }
                    return status;
                }
            }
            catch (VNASystemException e)
            {
                status = false;
                throw e;
            }
            catch (Exception e)
            {
                status = false;
                MtELWrapper.WriteErrorToEventLog("Error in LoadCal of SQMPowerCal.cs", e);
            }

            return status;
        }
        /// <summary>
        /// Opens the file itself and checks that the first HardwareCal element has CalType
        /// "SQMPowerCal". After that it follows the same sequence as the reader overload. Nulling
        /// XmlResolver keeps the reader from resolving external resources referenced by the file.
        /// </summary>
        public override Boolean LoadCal(string pathName)
        {
            Boolean status = true;

            try
            {
                string strVal;

                XmlTextReader r = new XmlTextReader(pathName);
                r.XmlResolver = null;
                try
                {
                    this.loadedCal = CreateSQMPowerCalCalStruct();
                    // If no HardwareCal element exists, GetAttribute returns null and CompareTo
                    // throws a NullReferenceException, which the outer catch logs before returning
                    // false.
                    r.ReadToFollowing("HardwareCal");
                    strVal = r.GetAttribute("CalType");
                    if (strVal.CompareTo("SQMPowerCal") != 0)
                    {
                        status = false;
                        throw new VNASystemException(ExceptionEnum.eInvalidFile, "File not valid for this cal.",
                            "Invalid File");
                    }

                    // Parsing continues from the HardwareCal start tag, so ReadInfo sees that
                    // element's children.
                    status = this.ReadCalDetail(r);
                    if (status)
                    {
                        HardwareController.CurrentLoadCal.Status = MTEnum.CalStatus.Fail;
                        if (!this.loadedCalRead)
                            status = false;
                        else
                        {
                            MTEnum.CalStatus LoadCalStatus = MTEnum.CalStatus.Fail;

                            if (this.loadedCalRead)
                            {//set member variable for HardwareController to use
                                HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.SQMPowerCal;
                                HardwareController.LoadCalFile(this);
                                LoadCalStatus = HardwareController.CurrentLoadCal.Status;
                                if (LoadCalStatus == MTEnum.CalStatus.Success)
                                {
                                    this.LogLoadedCal(MTEnum.CalStatus.Pass);
                                }
                            }
                            if (LoadCalStatus != MTEnum.CalStatus.Success)
                                status = false;

                            ActionBitField.Flag flag;
                            flag = ActionBitField.Flag.SendStartSweep;
                            this.ActionClass.ActionFlag.SetOn(flag);
                            HardwareController.SysCtrl.ForceCommit(MTEnum.ChannelEnum.NA);

                            HardwareController.SysCtrl.DisableFrontPanel(false);
                        }
                        return status;
                    }
                }
                finally
                {
                    // The reader is closed even on the early return above and on any exception.
                    if (r != null)
                        r.Close();
                }
            }
            catch (VNASystemException e)
            {
                status = false;
                throw e;
            }
            catch (Exception e)
            {
                status = false;
                MtELWrapper.WriteErrorToEventLog("Error in LoadCal of SQMPowerCal.cs", e);
            }

            return status;
        }

        #region Read Element Methods
        /// <summary>
        /// Called with the reader on the Coefficients start tag, and reads until the first end tag
        /// it meets itself. Each Point_ text is split on ';' into frequency and DAC number and
        /// stored at the next sequential index, not at the number in the element name. Missing
        /// parts, non-numeric text or running past the array capacity throws; the exception is
        /// logged and the method returns false.
        /// </summary>
        private Boolean ReadCoefficientElement(XmlTextReader r, ref SQM_CAL_CONFIG info)
        {
            Boolean status = true;
            string element = "";
            Boolean fEnd = false;
            int index = 0;  //keep track of how many data we had read
            try
            {
                while (!fEnd || index > 501)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            element = r.Name;
                            if (element.Contains("Point_"))
                            {
                                // Consumes the whole point element including its end tag, so the
                                // loop's EndElement case only sees the enclosing Coefficients end.
                                string str = r.ReadElementContentAsString();
                                string[] arr = str.Split(';');
                                info.freq[index] = Convert.ToDouble(arr[0]);
                                info.Dac_Num[index] = Convert.ToUInt32(arr[1]);
                                index++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            fEnd = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                status = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCoefficientElement of SQMPowerCal.cs", e);
            }
            return status;
        }

        /// <summary>
        /// Same loop as ReadCoefficientElement, but each Point_ holds only an integer DAC number.
        /// WriteBandInfo emits only Coefficients; DacNum and Frequency sections are accepted when a
        /// file contains them.
        /// </summary>
        private Boolean ReadDacNumElement(XmlTextReader r, ref SQM_CAL_CONFIG info)
        {
            Boolean status = true;
            string element = "";
            Boolean fEnd = false;
            int index = 0;  //keep track of how many data we had read
            try
            {
                while (!fEnd || index > 501)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            element = r.Name;
                            if (element.Contains("Point_"))
                            {
                                info.Dac_Num[index] = (uint)r.ReadElementContentAsInt();
                                index++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            fEnd = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                status = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadDacNumElement of SQMPowerCal.cs", e);
            }
            return status;
        }
        /// <summary>
        /// Frequency counterpart of ReadDacNumElement, filling freq from each Point_ in order.
        /// </summary>
        private Boolean ReadFreqElement(XmlTextReader r, ref SQM_CAL_CONFIG info)
        {
            Boolean status = true;
            string element = "";
            Boolean fEnd = false;
            int index = 0;  //keep track of how many data we had read
            try
            {
                while (!fEnd || index > 501)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            element = r.Name;
                            if (element.Contains("Point_"))
                            {
                                info.freq[index] = r.ReadElementContentAsDouble();
                                index++;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            fEnd = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                status = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadDacNumElement of SQMPowerCal.cs", e);
            }
            return status;
        }

        /// <summary>
        /// Dispatches each child element by name and stops at the first end tag it reads itself,
        /// returning false if the document ends first. Because each result is combined with &amp;=,
        /// one failed section makes the result false while later sections are still read. An
        /// unrecognized element is not skipped as a whole: the loop steps into it, and its own end
        /// tag ends the loop.
        /// </summary>
        private Boolean ReadInfo(XmlTextReader r, ref SQM_CAL_CONFIG info)
        {
            Boolean status = true;
            string element = "";
            Boolean fEnd = false;
            try
            {
                while (!fEnd)
                {
                    if (!r.Read())
                    {
                        status = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            element = r.Name;
                            switch (element)
                            {
                                case "CalVersion":
                                    // ReadElementContentAsInt leaves the reader past the element's
                                    // end tag, so that end tag does not stop the loop.
                                    info.SQM_cal_Ver = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "CheckSum":
                                    info.Checksum = r.ReadElementContentAsInt();
                                    break;
                                case "TimeStamp":
                                    this.ReadTimeElement(r, ref info.time_stamp);
                                    break;
                                case "NumBandsUse":
                                    info.Number_Of_Band_Use = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Coefficients":
                                    status &= this.ReadCoefficientElement(r, ref info);
                                    break;
                                case "DacNum":
                                    status &= this.ReadDacNumElement(r, ref info);
                                    break;
                                case "Frequency":
                                    status &= this.ReadFreqElement(r, ref info);
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            fEnd = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                status = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadBandInfo of SQMPowerCal.cs", e);
            }
            return status;
        }

        #endregion

        /// <summary>
        /// loadedCalRead is set true only when ReadInfo reports success; a parse error inside it
        /// leaves it false.
        /// </summary>
        private Boolean ReadCalDetail(XmlTextReader r)
        {
            Boolean status = true;
            // Cleared first so a failing or throwing read never leaves the flag from an earlier
            // load.
            this.loadedCalRead = false;
            try
            {
                status = this.ReadInfo(r, ref this.loadedCal);
                
                this.loadedCalRead = status;

            }
            catch (Exception e)
            {
                status = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of SQMPowerCal.cs", e);
            }
            return status;
        }
        #endregion

        #region Constructor and Destructors

        /// <summary>
        /// Binds the instance to one source and prepares the start descriptor; no events are
        /// subscribed until Perform.
        /// </summary>
        public SQMPowerCal(IIHardwareCalController ctrl, MTEnum.IntSrcEnum src)
            : base(ctrl)
        {
            this.srcNum = src;
            genericStart = new GenericStart<START_FUNCTION, LO_CAL_POWER_METER_CHANNEL_TYPE>(START_FUNCTION.START_LO_CAL_SQM_POWER_METER_ENUM, LO_CAL_POWER_METER_CHANNEL_TYPE.LO_CAL_SQM_PM_CHAN);           
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the flag and then calls SettingChanges so the change is acted on; the load path
        /// uses ForceCommit instead.
        /// </summary>
        private void SetActionFlag(ActionBitField.Flag flag)
        {
            this.ActionClass.ActionFlag.SetOn(flag);
            this.ActionClass.SettingChanges();
        }

        public GenericStart<START_FUNCTION, LO_CAL_POWER_METER_CHANNEL_TYPE> GenericStart
        {
            get { return genericStart; }
            set { genericStart = value; }
        }

        public ObneTec.MTEnum.PowerMeterChannel PowerMeterChannel
        {
            get { return powerMeterChannel; }
        }

        /// <summary>
        /// Order matters: subscribers are told first, then CalInProgress is cleared and a sweep is
        /// scheduled, and LogStatus records the result and unsubscribes. Signalling
        /// CalCompleteAutoEvent last means a waiter wakes only after all this bookkeeping is done.
        /// </summary>
        public override void SetCalCompletStatus( OneParamEventArg<MTEnum.CalStatus> arg)
        {
            if (CalStatusEvent != null )
            {
                CalStatusEvent(this, arg);
            }

            this.HardwareController.CalInProgress = false;
            this.SetActionFlag(ActionBitField.Flag.SendStartSweep);
            this.LogStatus(arg.Arg1);
            this.CalCompleteAutoEvent.Set();
        }

        /// <summary>
        /// Acts only on Success or Pass. It builds a DateTime from the loaded time stamp fields,
        /// which throws when they are out of range (for example Month 0); the load's general catch
        /// then logs it and returns false.
        /// </summary>
        private void LogLoadedCal( MTEnum.CalStatus status)
        {
            HardwareCalStatus CurCal = this.InternalCalInfo;
            SQM_CAL_CONFIG InputCal = this.LoadedCal;

            if (status == MTEnum.CalStatus.Success || status == MTEnum.CalStatus.Pass)
            {
                CurCal = (HardwareCalStatus)this.CalInfo;

                InputCal = this.LoadedCal;
                CurCal.TimeStamp = new DateTime((int)InputCal.time_stamp.Year, (int)InputCal.time_stamp.Month,
                    (int)InputCal.time_stamp.Date, (int)InputCal.time_stamp.Hour, (int)InputCal.time_stamp.Minute,
                    (int)InputCal.time_stamp.Second);
                CurCal.CalExist = true;

                MtELWrapper.WriteInfoToServiceLog(("SQMPower Cal for " + srcNum.ToString() + " recalled. Cal completed on " + this.CalInfo.TimeStamp.ToString()));
            }
        }

        /// <summary>
        /// Records the last status on every call. Only Pass stamps the time from the DSP time stamp
        /// and marks the cal as existing; any other status is logged with the current time.
        /// Display-info relaying always stops here.
        /// </summary>
        public override void LogStatus( ObneTec.MTEnum.CalStatus status)
        {
            HardwareCalStatus CurCal = this.InternalCalInfo;
            CurCal.LastCalPerformStatus = status;

            if (status == MTEnum.CalStatus.Pass)
            {
                this.AssignTimeStampToDSPTimeStamp(CurCal);
                CurCal.CalExist = true;
                MtELWrapper.WriteInfoToServiceLog(("SQMPowerCal for " + srcNum.ToString() + " completed on " + CurCal.TimeStamp.ToString()));
            }
            else
            {
                MtELWrapper.WriteInfoToServiceLog(("SQMPowerCal for " + srcNum.ToString() + " fail.  Last Trigger On  " + DateTime.Now.ToString()));
            }

            //set the UNREGISTER for DisplayUtil so it won't keep getting the infoWithDoubleEvent
            ListenToEvent(false);
        }

        /// <summary>
        /// Uses the current local time.
        /// </summary>
        public override void GenerateDSPTimeStamp()
        {
            ((HardwareCalStatus)this.CalInfo).DspTimeStamp = new TimeStamp(DateTime.Now); 
        }


        #endregion

        /// <summary>
        /// After the base handles the abort, relaying stops so later display messages from the DSP
        /// are not forwarded for an aborted run.
        /// </summary>
        public override void  SetAbortCalStatus( ObneTec.OneParamEventArg<ObneTec.MTEnum.CalStatus> arg)
        {
            base.SetAbortCalStatus(arg);

            this.ListenToEvent(false);
        }

        /// <summary>
        /// Both checks run before anything changes state, so a failed check leaves no handler
        /// attached. The handler is attached before starting so messages sent during the cal are
        /// relayed. CalCompleteAutoEvent is reset before the start so a Set left from an earlier
        /// run cannot satisfy a new wait.
        /// </summary>
        public override void  Perform()
        {
            try
            {
                MTEnum.PowerMeterTypeEnum powerMeterType = HardwareController.SysCtrl.PowerMeterControl.GetPowerMeterType();
                if (powerMeterType == MTEnum.PowerMeterTypeEnum.NonPowerMeter)
                {
                    throw new VNASystemException(ExceptionEnum.eFeatureNotAvailable, "Power Meter not Available.",
                    "Not Available.");
                }
                if (HardwareController.SysCtrl.Configuration.ModelType != MTEnum.Model._4647XB_2_PORT &&
                    HardwareController.SysCtrl.Configuration.ModelType != MTEnum.Model._4647XC_2_PORT &&
                    HardwareController.SysCtrl.Configuration.ModelType != MTEnum.Model._4647XB_1_PORT)
                {
                    throw new VNASystemException(ExceptionEnum.eFeatureNotApplicable, "SQM Power cal only valid with MS4647X model.",
                    "Not Allowed.");
                }

                ListenToEvent(true);
                CalCompleteAutoEvent.Reset();
                this.HardwareController.Perform(START_FUNCTION.START_LO_CAL_SQM_POWER_METER_ENUM, this,
                    MTEnum.HardwareCalEnum.SQMPowerCal);
            }
            catch (VNAArgumentException e)
            {                
                throw e;
            }
            catch (VNASystemException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Relays a power-meter error with its display type to subscribers and does nothing when
        /// there are none.
        /// </summary>
        public override void InformPowerMeterErrors(MTEnum.PowerMeterError error, MTEnum.DisplayInfoType displayType)
        {
            if (PowerMeterErrorEvent != null)
            {
                PowerMeterErrorEvent(this, new TwoParamEventArgs<MTEnum.PowerMeterError, MTEnum.DisplayInfoType>(error, displayType));
            }
        }
    }
}
