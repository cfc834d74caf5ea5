/*
 * Runs the 10 MHz reference (time-base) hardware calibration. It owns one manual and one automatic
 * front end, and ActiveCalType, set in Perform, decides which of them receives completion, abort
 * and status calls. Cal data lives in two coefficient structs. savedCal is read from the hardware
 * data filter by GetCal and written as XML by the SaveCal overloads. loadedCal is filled from XML
 * by the LoadCal overloads and handed to the controller's LoadCalFile, whose resulting status
 * decides whether cal info is updated. The XML CalType name depends on the model: one- and
 * two-port models use "TimeBaseCal", others "TenMHzCal", and loading a file checks it.
 */
using System;
using System.Xml;
using static AC_ManagedDspTypes.DspConst;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;
using Mobius_USB_Interface;

namespace VallaLio.Impl
{
    internal class TenMHzCal : BaseHardwareCal, ISystemReferenceCal
    {
        private IManualSystemReferenceCal manualCal;
        private IAutoSystemReferenceCal autoCal;
        private TenMhzCalTypeEnum activeCalType;
        /// <summary>
        /// Filled by the LoadCal overloads and by QueryDACNum; LogLoadedCal reads its time stamp,
        /// DAC and temperature.
        /// </summary>
        private HWC_10MHZ_CAL_COEFF loadedCal;
        /// <summary>
        /// Filled by GetCal or by the simulation branches of SaveCal; WriteContentFile writes from
        /// it.
        /// </summary>
        private HWC_10MHZ_CAL_COEFF savedCal;
        /// <summary>
        /// Only QueryDACNum updates this field. The DacNumber property goes to the manual cal and
        /// does not use it.
        /// </summary>
        private uint dacNum = 0x80U;
        /// <summary>
        /// Set while a manual cal is handed to the controller. A load that finds it set re-enables
        /// the front panel and clears it.
        /// </summary>
        private bool savingManualCal;
        private IMobius mobius2;

        internal bool SavingManualCal
        {
            get { return savingManualCal; }
            set { savingManualCal = value; }
        }

        internal uint DacNumber
        {
            get { return ManualCal.DacNumber; }
            set { ManualCal.DacNumber = value; }
        }

        internal TenMhzCalTypeEnum ActiveCalType { get { return activeCalType; } set { activeCalType = value; } }

        public TenMHzCal(IIHardwareCalController ctrl)
            : base(ctrl)
        {
            manualCal = new Manual10MHzCal(this);
            autoCal = new Auto10MHzCal(this);
            // The data filter may be null. GetCal and the one- and two-port branch of
            // SaveCal(string) check it before use.
            mobius2 = HardwareController.SysCtrl.HamClass.HamFactory.GetDifClass().GetDataFilter();
        }

        #region ISystemReferenceCal Members

        public IManualSystemReferenceCal ManualCal
        { get { return manualCal; } }

        public IAutoSystemReferenceCal AutoCal { get { return autoCal; } }

        #endregion

        #region Hardware Cal Override
        /// <summary>
        /// Auto runs use the base completion handling and manual runs use the manual class's. The
        /// casts rely on the concrete types created in the constructor.
        /// </summary>
        public override void SetCalCompletStatus(OneParamEventArg<CalStatus> arg)
        {
            if (activeCalType == TenMhzCalTypeEnum.Auto)
            {
                base.SetCalCompletStatus(arg);
            }
            else
            {
                ((Manual10MHzCal)manualCal).SetCalCompletStatus(arg);
            }
        }

        public override void SetAbortCalStatus(OneParamEventArg<CalStatus> arg)
        {
            if (ActiveCalType == TenMhzCalTypeEnum.Auto)
            {
                ((Auto10MHzCal)AutoCal).SetAbortCalStatus(arg);
            }
            else
            {
                ((Manual10MHzCal)ManualCal).SetAbortCalStatus(arg);
            }
            // The in-progress flag is cleared after either route.
            HardwareController.CalInProgress = false;
        }

        public override float PercentageComplete
        {
            get
            {
                return percentageComplete;
            }
            set
            {
                // Only a changed value is stored and reported, so setting 50 twice raises a single
                // progress event.
                if (percentageComplete != value)
                {
                    percentageComplete = value;
                    ((Auto10MHzCal)AutoCal).InformPercentageComplete(percentageComplete);
                }
            }
        }

        // not implemented
        public override void Perform()
        {
            // Only the overload taking a start function and a cal type runs a calibration.
            throw new Exception("The method or operation is not implemented.");
        }

        public void Perform(START_FUNCTION function, TenMhzCalTypeEnum type)
        {
            try
            {
                // The type is stored before the controller runs so that status callbacks during
                // the run reach the right front end. The completion event is reset so waiters
                // block until this run signals it.
                ActiveCalType = type;
                CalCompleteAutoEvent.Reset();
                HardwareController.Perform(function, this, HardwareCalEnum.TenMhz);
            }
            catch (VNASystemException e)
            {
                throw e;
            }
        }

        public override void SendCalStatus(OneParamEventArg<CalStatus> arg)
        {
            if (ActiveCalType == TenMhzCalTypeEnum.Manual)
                ((Manual10MHzCal)manualCal).SendCalStatus(arg);
            else
                ((Auto10MHzCal)autoCal).SendCalStatus(arg);
        }

        public override void LogStatus(CalStatus status)
        {
            // Every outcome is recorded. DONE also stamps the time, marks the cal as existing and
            // logs that stamp; any other status logs a failure with the current time.
            InternalCalInfo.LastCalPerformStatus = status;
            if (status == CalStatus.DONE)
            {
                AssignTimeStampToDSPTimeStamp();
                InternalCalInfo.CalExist = true;
                MtELWrapper.WriteInfoToServiceLog("10MHz Cal Completed on " + CalInfo.TimeStamp.ToString());

            }
            else
            {
                MtELWrapper.WriteInfoToServiceLog("10MHz Cal Fail.  Last Trigger On  " + System.DateTime.Now.ToString());
            }
        }

        #endregion

        #region properties
        internal HWC_10MHZ_CAL_COEFF SavedCalSetup { get { return savedCal; } set { savedCal = value; } }

        internal HWC_10MHZ_CAL_COEFF LoadedCalSetup { get { return loadedCal; } set { loadedCal = value; } }
        #endregion

        #region Generate File To save

        // Overall the Save Function, the boolean returned represent
        // the success of the save.
        private bool GenerateFileToSave(string pathName)
        {
            bool val = true; // return value signifying success
            XmlTextWriter w = null;
            // A VNASystemException propagates, while any other exception is logged and makes the
            // method return false. The writer is closed on every path once it was created.
            try
            {
                w = XMLHelper.CreateXMLFile(pathName);
                WriteContentFile(w);
                //close the xml
                w.WriteEndDocument();
                w.Flush();
            }
            catch (VNASystemException e)
            {
                val = false;
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GenerateFileToSave of TenMhz In Cal.", e);
                val = false;
            }
            finally
            {
                if (w != null)
                {
                    w.Close();
                }
            }

            return val;
        }

        /// <summary>
        /// Writes the model's CalType header and savedCal's values, then ends the element opened
        /// for the header. The caller must fill savedCal first. It always returns true, and a
        /// failed write surfaces as an exception.
        /// </summary>
        internal bool WriteContentFile(XmlTextWriter w)
        {
            // The CalType LoadCal expects on this model.
            String calType = "TenMHzCal";
            // LoadCal(string) computes this same name and rejects a file whose CalType differs.
            if ((SysCtrl.NIVNAModel == NIVNAModel.ONEPORT) ||
                (SysCtrl.NIVNAModel == NIVNAModel.TWOPORT))
                calType = "TimeBaseCal";
            GenerateHeader(calType, w);

            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);//start with 1.

            // The checksum is cast to int for the XML element.
            XMLHelper.WriteXMLElementInt("CheckSum", (int)savedCal.Checksum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", savedCal.time_stamp, w);
            w.WriteComment("Temperature in Celcius");
            XMLHelper.WriteXMLElementFloat("Temperature", savedCal.TemperatureSensor, w);
            XMLHelper.WriteXMLElementUInt("DacNum", savedCal.dac, w);

            w.WriteEndElement();            //<HardwareCal>;

            return true;
        }

        /// <summary>
        /// Returns an empty struct with its own new time-stamp struct, ready to be filled field by
        /// field.
        /// </summary>
        private HWC_10MHZ_CAL_COEFF CreateTenMHzCalStruct()
        {
            HWC_10MHZ_CAL_COEFF calStruct = new HWC_10MHZ_CAL_COEFF();
            calStruct.time_stamp = new AC_ManagedDspTypes.DspConst.TIME_STAMP_STRUCT();
            return calStruct;
        }

        #endregion

        /// <summary>
        /// Simulation mode gets a blank struct. Otherwise, if the data filter exists, a blank
        /// struct is filled from it. A read error is logged, leaving blank or partly filled values.
        /// With no data filter, savedCal keeps whatever it held before.
        /// </summary>
        protected override void GetCal()
        {
            if (HardwareController.SysCtrl.IsSimulationMode)
            {
                savedCal = CreateTenMHzCalStruct();
                return;
            }
            if (mobius2 != null)
            {
                savedCal = CreateTenMHzCalStruct();
                try
                {
                    mobius2.GetTimeBaseCalConfig(ref savedCal);
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog(e.Message + ": GetCal in TenMHzCal.cs");
                }
            }

        }

        /// <summary>
        /// Copies the checksum, the six time-stamp fields and the DAC value field by field into the
        /// struct passed by reference.
        /// </summary>
        private void copyTenMHzCalStruct(ref HWC_10MHZ_CAL_COEFF to, HWC_10MHZ_CAL_COEFF from)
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

        #region Saving Files for ISystemReferenceCal
        // used for saving cal in  an archive
        public override bool SaveCal(XmlTextWriter w)
        {
            bool val = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    savedCal = CreateTenMHzCalStruct();
                    AssignTimeStampToNow(ref savedCal.time_stamp);
                    savedCal.Checksum = 100;
                    val = WriteContentFile(w);
                }
                else
                {
                    if (CalInfo.CalExist)
                    {
                        GetCal();
                        val = WriteContentFile(w);
                    }
                }
            }
            catch (VNASystemException e)
            {
                val = false;
                throw e;
            }

            return val;
        }

        // Save cal to file.  
        public override bool SaveCal(string fileName)
        {
            bool val = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    savedCal = CreateTenMHzCalStruct();
                    AssignTimeStampToNow(ref savedCal.time_stamp);
                    savedCal.Checksum = 100;
                    val = GenerateFileToSave(fileName);
                }
                else
                {
                    if ((SysCtrl.NIVNAModel == NIVNAModel.ONEPORT) ||
                        (SysCtrl.NIVNAModel == NIVNAModel.TWOPORT))
                    {
                        if (mobius2 != null)
                        {
                            mobius2.StopSweep();
                            GetCal();
                            val = GenerateFileToSave(fileName);
                            mobius2.StartSweepIfNeeded(false);                          
                        }
                    }
                    else
                    {
                        if (!(CalInfo.CalExist))
                        {
                            val = false;
                            throw new VNASystemException(ExceptionEnum.INVALID_PARAMETER,
                                "Cal does not exists.", "No Calibration.");
                        }
                        GetCal();
                        val = GenerateFileToSave(fileName);
                    }
                }
            }
            catch (VNASystemException e)
            {
                val = false;
                throw e;
            }
            finally
            {
                SetFileReadOnly(fileName);
            }

            return val;
        }

        #endregion

        #region load cal

        /// <summary>
        /// Reads node by node, copying recognized element values into loadedCal; CalVersion is read
        /// and dropped, and other element names are ignored. The loop stops at the first EndElement
        /// that Read reaches. It returns false if the input ends first or any read throws, in which
        /// case the error is logged.
        /// </summary>
        private bool ReadCalDetail(XmlTextReader r)
        {
            bool val = true;
            string nodeName = "";
            bool done = false;
            try
            {
                while (!done)
                {
                    if (!r.Read())
                    {
                        val = false;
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
                                        loadedCal.Checksum = r.ReadElementContentAsInt();
                                        break;
                                    case "TimeStamp":
                                        ReadTimeElement(r, ref loadedCal.time_stamp);
                                        break;
                                    case "DacNum":
                                        // The cast to ushort keeps only the low 16 bits, so 65536
                                        // would become 0.
                                        loadedCal.dac = (ushort)r.ReadElementContentAsInt();
                                        break;
                                    case "Temperature":
                                        // Parsed as decimal and narrowed to float.
                                        loadedCal.TemperatureSensor = (float)r.ReadElementContentAsDecimal();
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
            catch (Exception e)
            {
                val = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of TenMHzCal.cs", e);
            }

            return val;
        }

        // used when loading ArchiveCal
        internal override bool LoadCal(XmlTextReader r)
        {
            bool val = true;
            try
            {
                loadedCal = CreateTenMHzCalStruct();
                val = ReadCalDetail(r);
                if (val)
                {
                    //send information across to DSP
                    HardwareController.CurrentLoadCal.CurrentCalName = HardwareCalEnum.TenMhz;
                    HardwareController.LoadCalFile(this);
                    // A pending manual save finishes here: the front panel is re-enabled and the
                    // flag is cleared.
                    if (SavingManualCal)
                    {
                        HardwareController.SysCtrl.DisableFrontPanel(false);
                        SavingManualCal = false;
                    }
                    CalStatus stat = HardwareController.CurrentLoadCal.Status;
                    // DONE and WARNING count as success here; any other status makes the method
                    // return false.
                    if (stat != CalStatus.WARNING && stat != CalStatus.DONE) val = false;
                    LogLoadedCal(stat);
                }
            }
            catch (VNASystemException e)
            {
                val = false;
                throw e;
            }
            catch (Exception e)
            {
                val = false;
                MtELWrapper.WriteErrorToEventLog("Error in LoadCal of TenMHzCal.cs", e);
            }

            return val;
        }

        // Load an cal from file containing tenMhz cal
        public override bool LoadCal(String pathName)
        {
            bool val = true;
            try
            {
                //create xml file based on path name
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    // With no resolver, external DTDs and entities are not fetched while reading.
                    r.XmlResolver = null;
                    loadedCal = CreateTenMHzCalStruct();

                    r.ReadToFollowing("HardwareCal");//look for the HardwareCal element

                    // If no HardwareCal element exists, GetAttribute returns null and the
                    // CompareTo below throws; the general catch turns that into a logged false.
                    string x = r.GetAttribute("CalType");

                    String calType = "TenMHzCal";
                    if ((SysCtrl.NIVNAModel == NIVNAModel.ONEPORT) ||
                        (SysCtrl.NIVNAModel == NIVNAModel.TWOPORT))
                        calType = "TimeBaseCal";
                    if (x.CompareTo(calType) != 0) //check if cal type is TenMhz
                    {
                        val = false;
                        throw new VNASystemException(ExceptionEnum.INVALID_CALTYPE,
                            "File not valid for this cal.", "Invalid File");
                    } //it is tenmhz cal

                    val = ReadCalDetail(r);
                    if (val)
                    {
                        //send information across to DSP
                        HardwareController.CurrentLoadCal.CurrentCalName = HardwareCalEnum.TenMhz;
                        HardwareController.LoadCalFile(this);
                        if (SavingManualCal)
                        {
                            HardwareController.SysCtrl.DisableFrontPanel(false);
                            SavingManualCal = false;
                        }
                        CalStatus stat = HardwareController.CurrentLoadCal.Status;
                        if (stat != CalStatus.WARNING && stat != CalStatus.DONE) val = false;
                        LogLoadedCal(stat);
                    }
                }//using
            }
            catch (VNASystemException e)
            {
                val = false;
                throw e;
            }
            catch (Exception e)
            {
                val = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of TenMHzCal.cs", e);
            }

            return val;
        }

        /// <summary>
        /// Only DONE or WARNING update cal info. The time stamp is rebuilt from the loaded fields,
        /// with Date as the day of month, and an out-of-range field makes the DateTime constructor
        /// throw. One- and two-port models also push the loaded DAC value to the manual cal and
        /// store the loaded temperature.
        /// </summary>
        private void LogLoadedCal(CalStatus status)
        {
            if (status == CalStatus.DONE || status == CalStatus.WARNING)
            {
                AC_ManagedDspTypes.DspConst.TIME_STAMP_STRUCT ts = loadedCal.time_stamp;
                InternalCalInfo.TimeStamp = new DateTime((int)ts.Year, (int)ts.Month, (int)ts.Date, (int)ts.Hour, (int)ts.Minute, (int)ts.Second);
                InternalCalInfo.CalExist = true;
                if ((SysCtrl.NIVNAModel == NIVNAModel.ONEPORT) ||
                   (SysCtrl.NIVNAModel == NIVNAModel.TWOPORT))
                {
                    DacNumber = loadedCal.dac;
                    InternalCalInfo.TemperatureInCelcuis = loadedCal.TemperatureSensor;
                    MtELWrapper.WriteInfoToServiceLog("Time Base Cal Recalled. Cal completed on " + CalInfo.TimeStamp.ToString());
                }
                else
                {
                    MtELWrapper.WriteInfoToServiceLog("TenMHzCal In Cal Recalled. Cal completed on " + CalInfo.TimeStamp.ToString());
                }
            }
        }

        #endregion

        /// <summary>
        /// Reads the hardware cal into savedCal, copies it into a fresh loadedCal, caches the DAC
        /// value in dacNum and returns it. If GetCal had no data filter to read from, the earlier
        /// savedCal contents are used.
        /// </summary>
        public uint QueryDACNum()
        {
            try
            {
                GetCal();
                loadedCal = CreateTenMHzCalStruct();
                copyTenMHzCalStruct(ref loadedCal, savedCal);
                dacNum = savedCal.dac;
                return savedCal.dac;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Hands this cal to the controller's LoadCalFile with SavingManualCal set for the
        /// duration. Afterwards it re-enables the front panel and records the resulting status
        /// through LogLoadedCal, which updates cal info only for DONE or WARNING.
        /// </summary>
        internal void SendLoadedCalToDspToSaveManualCal()
        {
            SavingManualCal = true;
            HardwareController.CurrentLoadCal.CurrentCalName = HardwareCalEnum.TenMhz;
            HardwareController.LoadCalFile(this);
            HardwareController.SysCtrl.DisableFrontPanel(false);
            CalStatus stat = HardwareController.CurrentLoadCal.Status;
            LogLoadedCal(stat);
            SavingManualCal = false;
        }

    }
}
