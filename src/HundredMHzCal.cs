/*
 * Coordinates the 100 MHz reference calibration (a time-base cal on Mauritius and Madagascar
 * models). It starts the cal through the hardware controller and routes status, completion and
 * abort notices to the auto or manual front end according to ActiveCalType. It also saves and
 * recalls the coefficients as XML. savedCal holds coefficients read from hardware, or synthesized
 * in simulation, and is what gets written to files. loadedCal holds coefficients parsed from a
 * file or copied from savedCal, exposed as LoadedCalSetup, before LoadCalFile(this) is called. On
 * Mauritius and Madagascar models, the mobius2 data filter reads the coefficients and stops and
 * restarts sweeping.
 */
using System;
using System.Xml;
using RalleRa;
using ObneTec;
using mtError = ObneTec.VNAException;

namespace VallaLio.Impl
{
    /// <summary>
    /// internal use only.  Cal 100M.
    /// </summary>
    internal class HundredMHzCal : BaseHardwareCal, ISystemReferenceCal
    {
        IManualSystemReferenceCal manualCal = null;
        IAutoSystemReferenceCal autoCal = null;
        /// <summary>
        /// Defaults to Auto; decides which front end receives status, completion and abort
        /// callbacks.
        /// </summary>
        ObneTec.MTEnum.HundredMhzCalTypeEnum activeCalType = MTEnum.HundredMhzCalTypeEnum.Auto;
        DspConst.HWC_100MHZ_CAL_COEFF loadedCal;
        DspConst.HWC_100MHZ_CAL_COEFF savedCal;
        /// <summary>
        /// Refreshed by QueryDACNum from the hardware coefficients.
        /// </summary>
        uint dacNum = 128;
        /// <summary>
        /// True while a manual cal is being pushed to the hardware. A load that finds it set
        /// re-enables the front panel and clears it.
        /// </summary>
        bool savingManualCal = false;
        internal bool SavingManualCal
        {
            get { return savingManualCal; }
            set { savingManualCal = value; }
        }
        internal uint DacNumber
        {
            // The DAC value lives on the manual front end, not in this class's dacNum field.
            get { return ManualCal.DacNumber; }
            set { ManualCal.DacNumber = value; }
        }
        internal MTEnum.HundredMhzCalTypeEnum ActiveCalType
        {
            set { activeCalType = value; }
            get { return activeCalType; }
        }
        Mobius_USB_Interface.IMobius mobius2;
        public HundredMHzCal(IIHardwareCalController ctrl)
            : base(ctrl)
        {
            manualCal = new Manual100MHzCal(this);
            autoCal = new Auto100MHzCal(this);
            // Checked for null before each use. When it is null, GetCal leaves savedCal unchanged,
            // and the Mauritius/Madagascar save writes nothing and returns true.
            mobius2 = HardwareController.SysCtrl.HamClass.HamFactory.GetDifClass().GetDataFilter();
        }

        public IManualSystemReferenceCal ManualCal
        {
            get { return manualCal; }
        }

        /// <summary>
        /// IAutoSystemReferenceCal Interface
        /// </summary>
        public IAutoSystemReferenceCal AutoCal
        {
            get { return autoCal; }
        }

        public override void SetCalCompletStatus(OneParamEventArg<ObneTec.MTEnum.CalStatus> arg)
        {
            // Auto completion goes to the base class handler. Manual completion goes to the manual
            // front end, which clears the controller's in-progress flags.
            if (activeCalType == ObneTec.MTEnum.HundredMhzCalTypeEnum.Auto)
            {
                base.SetCalCompletStatus(arg);
            }
            else
            {
                ((Manual100MHzCal)manualCal).SetCalCompletStatus(arg);
            }
        }

        public override void SetAbortCalStatus(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            if (ActiveCalType == MTEnum.HundredMhzCalTypeEnum.Auto)
            {
                ((Auto100MHzCal)AutoCal).SetAbortCalStatus(arg);
            }
            else
            {
                ((Manual100MHzCal)ManualCal).SetAbortCalStatus(arg);
            }
            // Cleared after the front end has been told, whichever cal type is active.
            HardwareController.CalInProgress = false;
        }

        public override float PercentageComplete
        {
            get { return percentageComplete; }
            set
            {
                // Equal values are skipped so listeners are not re-notified. Progress is always
                // reported through the auto front end, even during a manual cal.
                if (percentageComplete != value)
                {
                    percentageComplete = value;
                    ((Auto100MHzCal)AutoCal).InformPercentageComplete(percentageComplete);
                }
            }
        }

        public override void Perform()
        {
            // Callers use the two-argument overload, which carries the start function and the cal
            // type.
            throw new Exception("The method or operation is not implemented.");
        }

        public void Perform(DspConst.START_FUNCTION function, MTEnum.HundredMhzCalTypeEnum type)
        {
            try
            {
                // The type is set and the completion event reset before the controller starts.
                // Callbacks during the run then reach the right front end, and a waiter cannot see
                // a signal left over from an earlier cal.
                ActiveCalType = type;
                CalCompleteAutoEvent.Reset();
                HardwareController.Perform(function, this, MTEnum.HardwareCalEnum.HundredMHz);

            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }
        }

        public override void SendCalStatus(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            // The test here is for Manual, so any other type routes to the auto front end.
            if (ActiveCalType == MTEnum.HundredMhzCalTypeEnum.Manual)
            {
                ((Manual100MHzCal)manualCal).SendCalStatus(arg);
            }
            else
            {
                ((Auto100MHzCal)autoCal).SendCalStatus(arg);
            }
        }
        #region Save and recall
        /// <summary>
        /// Log our last cal attempt regardless of success or not.
        /// This will also update CalInfo, only if the cal is successfully.
        /// </summary>
        public override void LogStatus(MTEnum.CalStatus status)
        {
            // The attempt status is recorded for every outcome; the timestamp and CalExist change
            // only on OK.
            InternalCalInfo.LastCalPerformStatus = status;

            if (status == MTEnum.CalStatus.OK)
            {
                
                AssignTimeStampToDSPTimeStamp();

                // The non-simulation SaveCal(XmlTextWriter) writes, and the other-model
                // SaveCal(string) saves, only once this is true.
                InternalCalInfo.CalExist = true;                
                MtELWrapper.WriteInfoToServiceLog("100MHz Cal Completed on " + CalInfo.TimeStamp.ToString());
            }
            else
            {
                // A failed attempt has no cal timestamp, so the current clock time is logged
                // instead.
                MtELWrapper.WriteInfoToServiceLog("100MHz Cal Fail.  Last Trigger On  " + DateTime.Now.ToString());
            }
        }

        internal DspConst.HWC_100MHZ_CAL_COEFF SavedCalSetup
        {
            set { savedCal = value; }
            get { return savedCal; }
        }


        internal DspConst.HWC_100MHZ_CAL_COEFF LoadedCalSetup
        {
            set { loadedCal = value; }
            get { return loadedCal; }
        }

        /// <summary>
        /// Returns false after logging a general error but rethrows VNASystemException. The writer
        /// is closed in finally on every path.
        /// </summary>
        bool GenerateFileToSave(string pathName)
        {
            bool status = true;
            XmlTextWriter w = null;
            try
            {
                // WriteContentFile writes the HardwareCal content; WriteEndDocument then closes
                // any elements still open.
                w = XMLHelper.CreateXMLFile(pathName);
                WriteContentFile(w);
                w.WriteEndDocument();
                w.Flush();
            }
            catch (VNAException.VNASystemException e)
            {
                status = false;
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GenerateFileToSave of HundredMhz In Cal.", e);
                status = false;
            }
            finally
            {
                if (w != null)
                    w.Close();
            }
            return status;
        }

        internal bool WriteContentFile(XmlTextWriter w)
        {
            // The CalType LoadCal expects on this model.
            string calType = "HundredMHzCal";
            // Mauritius and Madagascar files carry the CalType TimeBaseCal. LoadCal(string) checks
            // against the same pair, so a file loads only on the model family that produced it.
            if (SysCtrl.RENROTIXModel == MTEnum.RENROTIXModel.Mauritius || SysCtrl.RENROTIXModel == MTEnum.RENROTIXModel.Madagascar)
                calType = "TimeBaseCal";
            GenerateHeader(calType, w);
            // The elements are written as CalVersion, CheckSum, TimeStamp, Temperature and DacNum.
            // ReadCalDetail matches them by name, so reading does not depend on this order.
            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
            XMLHelper.WriteXMLElementInt("CheckSum", savedCal.Checksum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", savedCal.time_stamp, w);
            w.WriteComment("Temperature in Celcius");
            XMLHelper.WriteXMLElementFloat("Temperature", savedCal.TemperatureSensor, w);
            XMLHelper.WriteXMLElementUInt("DacNum", savedCal.dac, w);
            w.WriteEndElement();

            return true;
        }


        /// <summary>
        /// Loads, queries and saves start from a fresh default struct, so any field not filled from
        /// file or hardware keeps its default value.
        /// </summary>
        DspConst.HWC_100MHZ_CAL_COEFF CreateHundredMHzCalStruct()
        {
            DspConst.HWC_100MHZ_CAL_COEFF temp = new DspConst.HWC_100MHZ_CAL_COEFF();
            temp.time_stamp = new DspConst.TIME_STAMP_STRUCT();
            return temp;
        }

        protected override void GetCal()
        {
            // Simulation skips the hardware and leaves savedCal at its default values.
            if (HardwareController.SysCtrl.IsSimulationMode)
            {
                savedCal = CreateHundredMHzCalStruct();
                return;
            }

            
            if (mobius2 != null)
            {
                // A fresh struct is created before the read. If GetTimeBaseCalConfig throws, the
                // error is logged, savedCal keeps whatever the call left in it, and no exception
                // reaches the caller.
                savedCal = CreateHundredMHzCalStruct();
                try
                {
                    mobius2.GetTimeBaseCalConfig(ref savedCal);
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog(e.Message + ": GetCal in HundredMHzCal.cs");
                }
            }
        }

        /// <summary>
        /// Copies the checksum, timestamp and DAC value but not the temperature, so the loadedCal
        /// built by QueryDACNum keeps a default temperature.
        /// </summary>
        void copyHundredMHzCalStruct(ref DspConst.HWC_100MHZ_CAL_COEFF to, DspConst.HWC_100MHZ_CAL_COEFF from)
        {
            to.Checksum = from.Checksum;
            to.time_stamp.Date = from.time_stamp.Date;
            to.time_stamp.Hour = from.time_stamp.Hour;
            to.time_stamp.Minute = from.time_stamp.Minute;
            to.time_stamp.Month = from.time_stamp.Month;
            to.time_stamp.Second = from.time_stamp.Second;
            to.time_stamp.Year = from.time_stamp.Year;
            to.dac = from.dac;
        }

        /// <summary>
        /// Writes into a writer the caller supplies and owns. Outside simulation, if no cal exists,
        /// nothing is written and the method returns true.
        /// </summary>
        public override bool SaveCal(XmlTextWriter w)
        {
            bool status = true;

            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    savedCal = CreateHundredMHzCalStruct();
                    // Simulation writes a synthetic record stamped with the current time.
                    AssignTimeStampToNow(ref savedCal.time_stamp);
                    savedCal.Checksum = 100;
                    status = WriteContentFile(w);
                }
                else if (CalInfo.CalExist)
                {
                    GetCal();
                    status = WriteContentFile(w);
                }

            }
            catch (VNAException.VNASystemException e)
            {
                status = false;
                throw e;
            }

            return status;
        }

        public override bool SaveCal(string fileName)
        {
            bool status = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    savedCal = CreateHundredMHzCalStruct();
                    AssignTimeStampToNow(ref savedCal.time_stamp);
                    savedCal.Checksum = 100;
                    status = GenerateFileToSave(fileName);
                }
                else if (SysCtrl.RENROTIXModel == MTEnum.RENROTIXModel.Mauritius  ||  SysCtrl.RENROTIXModel == MTEnum.RENROTIXModel.Madagascar)  //for New Mobius
                {
                    // Sweeping is stopped while the hardware is read and the file is written, then
                    // restarted if needed.
                    if (mobius2 != null)
                    {
                        mobius2.StopSweep();
                        GetCal();
                        status = GenerateFileToSave(fileName);
                        mobius2.StartSweepIfNeeded(false);
                    }
                }
                else
                {
                    // Other models refuse to save without an existing cal and throw NoCalibration;
                    // the finally block still runs.
                    if (!CalInfo.CalExist)
                    {   
                        status = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.NoCalibration, "Cal does not exists.", "No Calibration.");                        
                    }
                    GetCal();
                    status = GenerateFileToSave(fileName);

                }
            }
            catch (VNAException.VNASystemException mtException)
            {
                status = false;
                throw mtException;
            }
            finally
            {
                // Runs on every exit path, including the rethrown system exception.
                SetFileReadOnly(fileName);
            }
            return status;
        }

        /// <summary>
        /// Reads forward from the reader's current position, filling loadedCal by element name and
        /// ignoring unknown elements, until the first EndElement node. The ReadElementContentAs
        /// calls consume their own end tags, so the EndElement that stops the loop belongs to the
        /// enclosing element. Returns false if the stream ends first, or if a read throws (the
        /// error is logged).
        /// </summary>
        bool ReadCalDetail(XmlTextReader r)
        {
            bool status = true;
            string tag = "";
            bool stop = false;
            try
            {
                while (!stop)
                {
                    if (!r.Read())
                    {
                        status = false;
                        break;
                    }
                    XmlNodeType nType = r.NodeType;
                    switch (nType)
                    {
                        case XmlNodeType.Element:
                            {
                                tag = r.Name;
                                switch (tag)
                                {
                                    case "CalVersion":
                                        // Read only to move past it; the version value is not
                                        // checked.
                                        r.ReadElementContentAsInt();
                                        break;
                                    case "CheckSum":
                                        {
                                            loadedCal.Checksum = r.ReadElementContentAsInt();

                                            break;
                                        }

                                    case "TimeStamp":
                                        {
                                            ReadTimeElement(r, ref loadedCal.time_stamp);
                                            break;
                                        }
                                    case "DacNum":
                                        // Narrowed to ushort without a range check in the default
                                        // unchecked context, so 65536 becomes 0.
                                        loadedCal.dac = (ushort)r.ReadElementContentAsInt();
                                        break;
                                    case "Temperature":
                                        // Parsed as decimal, then narrowed to float.
                                        loadedCal.TemperatureSensor = (float)r.ReadElementContentAsDecimal();
                                        break;
                                }
                                
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                stop = true;
                                break;
                            }
                    }//end of switch

                }
            }
            catch (Exception e)
            {
                status = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of HundredMHzCal.cs", e);
            }
            return status;
        }

        /// <summary>
        /// Reads from a reader that the caller has already positioned. Unlike the path overload,
        /// this one does not check the CalType attribute.
        /// </summary>
        internal override bool LoadCal(XmlTextReader r)
        {
            bool status = true;
            try
            {
                loadedCal = CreateHundredMHzCalStruct();

                status = ReadCalDetail(r);
                if (status)
                {
                    HardwareController.CurrentLoadCal.CurrentCalName = ObneTec.MTEnum.HardwareCalEnum.HundredMHz;
                    // Hands this object to the controller, which works from the parsed
                    // coefficients. The outcome is then read from CurrentLoadCal.Status.
                    HardwareController.LoadCalFile(this);
                    if(SavingManualCal)
                    {
                        HardwareController.SysCtrl.DisableFrontPanel(false);
                        SavingManualCal = false;
                    }
                    ObneTec.MTEnum.CalStatus tempStatus = HardwareController.CurrentLoadCal.Status;
                    // Only OK and BoardMisMatched keep status true; every other status returns
                    // false.
                    if (tempStatus != ObneTec.MTEnum.CalStatus.OK && tempStatus != ObneTec.MTEnum.CalStatus.BoardMisMatched)
                    {
                        status = false; //indicate failure of 100MHz recalled cal.
                    }
                    // Called even when status becomes false. LogLoadedCal itself acts only on OK
                    // and BoardMisMatched.
                    LogLoadedCal(tempStatus);
                }
            }
            catch (VNAException.VNASystemException mtException)
            {
                status = false;
                throw mtException;
            }
            catch (Exception e)
            {
                status = false;
                MtELWrapper.WriteErrorToEventLog("Error in LoadCal of HundredMHzCal.cs", e);
            }
            return status;
        }

        public override bool LoadCal(string pathName)
        {
            bool status = true;
            string attrString;
            try
            {
                XmlTextReader r = new XmlTextReader(pathName);
                try
                {
                    // Turns off resolution of external resources while the file is parsed.
                    r.XmlResolver = null;
                    loadedCal = CreateHundredMHzCalStruct();
                    // Skips to the first HardwareCal element, whose CalType must equal this
                    // model's type or InvalidCalFile is thrown. If the element or attribute is
                    // missing, attrString is null; the exception that follows is logged and false
                    // is returned.
                    r.ReadToFollowing("HardwareCal");
                    attrString = r.GetAttribute("CalType");

                    string type = "HundredMHzCal";
                    if (SysCtrl.RENROTIXModel == MTEnum.RENROTIXModel.Mauritius  || SysCtrl.RENROTIXModel == MTEnum.RENROTIXModel.Madagascar)  //for New Mobius
                    {
                        type = "TimeBaseCal";
                    }
                    if (attrString.CompareTo(type) != 0)
                    {
                        status = false;
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.InvalidCalFile, "File not valid for this cal.", "Invalid File");
                    }
                       
                    status = ReadCalDetail(r);
                    if (status)
                    {
                        HardwareController.CurrentLoadCal.CurrentCalName = ObneTec.MTEnum.HardwareCalEnum.HundredMHz;
                        HardwareController.LoadCalFile(this);
                        if (SavingManualCal)
                        {
                            HardwareController.SysCtrl.DisableFrontPanel(false);
                            SavingManualCal = false;
                        }
                        ObneTec.MTEnum.CalStatus tempStatus = HardwareController.CurrentLoadCal.Status;
                        if (tempStatus != ObneTec.MTEnum.CalStatus.OK && tempStatus != ObneTec.MTEnum.CalStatus.BoardMisMatched)
                        {
                            status = false; //indicate failure of 100MHz recalled cal.
                        }
                        LogLoadedCal(tempStatus);
                    }
                }
                finally
                {
                    // The reader is closed on every path, including the InvalidCalFile throw.
                    if (r != null)
                        r.Close();
                }

            }
            catch (VNAException.VNASystemException mtException)
            {
                status = false;
                throw mtException;
            }
            catch (Exception e)
            {
                status = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of HundredMHzCal.cs", e);
            }
            return status;
        }

        private void LogLoadedCal(MTEnum.CalStatus status)
        {
            // Only OK and BoardMisMatched update the cal info. The timestamp fields map to year,
            // month, day of month, hour, minute and second in the DateTime constructor.
            if (status == MTEnum.CalStatus.BoardMisMatched || status == MTEnum.CalStatus.OK)
            {
                DspConst.TIME_STAMP_STRUCT ts = loadedCal.time_stamp;
                this.InternalCalInfo.TimeStamp = new DateTime((int)(ts.Year), (int)(ts.Month), (int)(ts.Date), (int)(ts.Hour), (int)(ts.Minute), (int)(ts.Second));
                InternalCalInfo.CalExist = true;
                //for new mobius
                if (SysCtrl.RENROTIXModel == MTEnum.RENROTIXModel.Mauritius || SysCtrl.RENROTIXModel == MTEnum.RENROTIXModel.Madagascar)
                {
                    // On these models the recalled DAC value goes to the manual front end and the
                    // temperature goes into the cal info.
                    DacNumber = loadedCal.dac;
                    this.InternalCalInfo.TemperatureInCelcuis = loadedCal.TemperatureSensor;
                    MtELWrapper.WriteInfoToServiceLog("Time Base Cal Recalled. Cal completed on " + CalInfo.TimeStamp.ToString());
                }
                else
                {
                    MtELWrapper.WriteInfoToServiceLog("HundredMHzCal In Cal Recalled. Cal completed on " + CalInfo.TimeStamp.ToString());
                }                
            }            
        }
        #endregion
        /// <summary>
        /// Reads the coefficients from hardware, mirrors them into loadedCal without the
        /// temperature, caches the DAC in dacNum and returns it. In simulation the result is 0,
        /// because GetCal leaves savedCal at default values.
        /// </summary>
        public uint QueryDACNum()
        {
            try
            {
                GetCal();
                loadedCal = CreateHundredMHzCalStruct();
                copyHundredMHzCalStruct(ref loadedCal, savedCal);
                dacNum = savedCal.dac;
                return savedCal.dac;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Pushes the current loadedCal to the controller as a manual save. SavingManualCal is true
        /// during LoadCalFile and cleared at the end. Unlike LoadCal, this path re-enables the
        /// front panel whatever status results.
        /// </summary>
        internal void SendLoadedCalToDspToSaveManualCal()
        {
            SavingManualCal = true;
            HardwareController.CurrentLoadCal.CurrentCalName = ObneTec.MTEnum.HardwareCalEnum.HundredMHz;
            HardwareController.LoadCalFile(this);
            HardwareController.SysCtrl.DisableFrontPanel(false);
            ObneTec.MTEnum.CalStatus tempStatus = HardwareController.CurrentLoadCal.Status;
            LogLoadedCal(tempStatus);
            SavingManualCal = false;
        }
    }
}
