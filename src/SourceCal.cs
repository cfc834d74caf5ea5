/*
 * Handles the pretune calibration coefficients for source and LO: it starts the cal on the
 * hardware, records the outcome, saves the coefficients to XML and loads them back. A save reads
 * the coefficients from DSP channel 1 into savedCal, or builds a blank set in simulation mode, and
 * writes a CalVersion, CheckSum, TimeStamp and Coefficients block. A load parses that block into
 * loadedCal and then passes this object to HardwareController.LoadCalFile. The load succeeds only
 * if the controller's CurrentLoadCal.Status is then COMPLETE. Saves and loads use separate fields,
 * so a save does not touch parsed coefficients.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Xml;

using ObneTec;
using ObneTec.Utilities;
using ObneTec.VNAException;


using AC_ManagedDspTypes;

namespace VallaLio.Impl
{
    class SourceCal : BaseHardwareCal, ISourceCal
    {
        #region MemberVariables
        /// <summary>
        /// Replaced with a fresh zeroed struct before each parse, so values from an earlier load
        /// never carry over.
        /// </summary>
        private DspConst.PRETUNE_CAL_COEFFICIENTS loadedCal;
        private DspConst.PRETUNE_CAL_COEFFICIENTS savedCal;
        #endregion

        #region ctor(s)
        
        public SourceCal(IIHardwareCalController ctrl) : base(ctrl)
        {

        }
        #endregion

        #region Perform
        /// <summary>
        /// CalCompleteAutoEvent is reset before the start request, so a signal left from an earlier
        /// run is not taken as this run's completion.
        /// </summary>
        public override void Perform()
        {
            try
            {
                CalCompleteAutoEvent.Reset();
                HardwareController.Perform(DspConst.START_FUNCTION.SOURCE_CAL, this, MTEnum.HardwareCalEnum.PretuneCal);
            }
            catch(VNASystemException e)
            {
                throw e;
            }
        }
        #endregion

        #region Internal Properties
        internal DspConst.PRETUNE_CAL_COEFFICIENTS SavedCalSetup { get { return savedCal; } set { savedCal = value; } }
        internal DspConst.PRETUNE_CAL_COEFFICIENTS LoadedCalSetup { get { return loadedCal; } set { loadedCal = value; } }
        #endregion

        #region SaveCal related
        /// <summary>
        /// The writer is closed in finally on every path once it has been created. A
        /// VNASystemException propagates to the caller; any other failure is logged and returned as
        /// false. The result of WriteContentFile is not checked.
        /// </summary>
        bool GenerateFileToSave(string pathName)
        {
            bool status = true;
            XmlTextWriter w = null;
                try
                {
                    w = XMLHelper.CreateXMLFile(pathName);

                    WriteContentFile(w);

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
                    {
                        w.Close();
                    }                    
                }
            return status;
            
        }

        /// <summary>
        /// The two end calls at the bottom close Coefficients and then the element around it, which
        /// GenerateHeader is relied on to have left open.
        /// </summary>
        internal bool WriteContentFile(XmlTextWriter w)
        {
            GenerateHeader("PretuneCal", w);
            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
            XMLHelper.WriteXMLElementInt("CheckSum", savedCal.Checksum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", savedCal.time_stamp, w);
            w.WriteStartElement("Coefficients");         
            string source = "";
            string lo="";
            for (int i = 0; i < 5; i++)
            {
                source += savedCal.PTC_src_coeffs[i] + ";";
                lo += savedCal.PTC_lo_coeffs[i] + ";";
                
            }
            source = source.Remove(source.Length - 1, 1);
            lo = lo.Remove(lo.Length - 1, 1);
            XMLHelper.WriteXMLElementString("Source", source, w);
            XMLHelper.WriteXMLElementString("LO", lo, w);
            w.WriteEndElement();
            w.WriteEndElement();
            return true;
        }

        /// <summary>
        /// All values are zero and both arrays have five entries; the write loop reads five by
        /// index, and the read loop fails on a sixth.
        /// </summary>
        DspConst.PRETUNE_CAL_COEFFICIENTS CreateNewPretuneCalStruct()
        {
            DspConst.PRETUNE_CAL_COEFFICIENTS info = new DspConst.PRETUNE_CAL_COEFFICIENTS();
            info.time_stamp = new DspConst.TIME_STAMP_STRUCT();
            info.PTC_lo_coeffs = new double[5];
            info.PTC_src_coeffs = new double[5];

            return info;
        }

        /// <summary>
        /// Does nothing in simulation mode; otherwise it replaces savedCal with a blank struct that
        /// GetPretuneCal fills by ref.
        /// </summary>
        protected override void GetCal()
        {
            if (SysCtrl.IsSimulationMode) return;
            var dspCollection = SysCtrl.HamClass.DspChannelCollection;
            var dspChannel = dspCollection.GetChannel(1);
            savedCal = CreateNewPretuneCalStruct();
            dspChannel.Query.GetPretuneCal(ref savedCal);

        }

        /// <summary>
        /// Outside simulation mode it throws INVALID_AREA_FOR_OPERATION when no cal exists. The
        /// finally block marks fileName read-only on every path, including that throw and a failed
        /// write.
        /// </summary>
        public override bool SaveCal(string fileName)
        {
            bool status = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    savedCal = CreateNewPretuneCalStruct();
                    this.AssignTimeStampToNow(ref savedCal.time_stamp);
                    savedCal.Checksum = 100;
                    status = GenerateFileToSave(fileName);
                }
                else
                {
                    if (!CalInfo.CalExist)
                    {
                        status = false;
                        throw new VNASystemException(ExceptionEnum.INVALID_AREA_FOR_OPERATION, "Cal does not exists.","No Calibration.");
                    }

                    GetCal();
                    status = GenerateFileToSave(fileName);
                }
            }
            catch (VNASystemException e)
            {
                status = false;
                throw e;
            }
            finally
            {                
                SetFileReadOnly(fileName);

            }
            return status;
        }

        /// <summary>
        /// Writes into a writer owned by the caller, which is neither ended nor closed here. Unlike
        /// the file overload, a missing cal outside simulation mode writes nothing and still
        /// returns true.
        /// </summary>
        public override bool SaveCal(XmlTextWriter w)
        {
            bool status = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    savedCal = CreateNewPretuneCalStruct();
                    this.AssignTimeStampToNow(ref savedCal.time_stamp);
                    savedCal.Checksum = 100;
                    status = WriteContentFile(w);
                }
                else if (CalInfo.CalExist)
                {
                    GetCal();
                    status = WriteContentFile(w);
                }
            }
            catch (VNASystemException e)
            {
                status = false;
                throw e;
            }
            return status;
        }
        #endregion

        #region LoadCal related
        /// <summary>
        /// The loop stops at the first EndElement that Read reaches. ReadElementContentAsString
        /// consumes the end tag of the element it reads, so those tags do not stop the loop. Fewer
        /// than five parts leave the remaining entries at zero. A sixth part, or a part that is not
        /// a number (an empty one included), throws, and that is logged and returned as false.
        /// </summary>
        bool ReadCoefficientElement(XmlTextReader r)
        {
            bool status = true;
            string s = "";
            bool endOfElement = false;

            try
            {
                while (!endOfElement)
                {
                    r.Read();
                    switch (r.NodeType)
                    {

                        case XmlNodeType.Element:
                            s = r.Name;
                            switch (s)
                            {
                                case "Source":
                                    string source = r.ReadElementContentAsString();
                                    string[] sparams = source.Split(';');
                                    for (int i=0; i < sparams.Length;i ++)
                                        loadedCal.PTC_src_coeffs[i] = Convert.ToDouble(sparams[i]);                                        
                                    break;
                                
                                case "LO":
                                    string lo = r.ReadElementContentAsString();
                                    string[] loparams = lo.Split(';');
                                    for (int i = 0; i < loparams.Length; i++)
                                        loadedCal.PTC_lo_coeffs[i] = Convert.ToDouble(loparams[i]);
                                    break;                                

                            }
                            break;
                        case XmlNodeType.EndElement:
                            endOfElement = true;
                            break;
                    }

                }
            }
            catch (Exception w)
            {
                status = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of SourceCal.cs", w);
            }
            return status;
        }

        /// <summary>
        /// Fills loadedCal from the cal element's children. Input that ends before an EndElement
        /// gives false. CalVersion is read only to move past it. A coefficient failure sets false,
        /// but the loop still runs on to the end tag.
        /// </summary>
        bool ReadCalDetail(XmlTextReader r)
        {
            bool status = true;
            string s = "";
            bool endOfElement = false;
            
            try
            {                
                while (!endOfElement)
                {
                    if (!r.Read())
                    {
                        status = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                    
                        case XmlNodeType.Element:
                            s = r.Name;
                            switch (s)
                            {
                                case "CalVersion":
                                    int calVersion = r.ReadElementContentAsInt();                                
                                    break;

                                case "CheckSum":
                                    loadedCal.Checksum = r.ReadElementContentAsInt();                                    
                                    break;

                                case "TimeStamp":
                                    ReadTimeElement(r, ref loadedCal.time_stamp);                                    
                                    break;

                                case "Coefficients":
                                    // A coefficient parse failure makes the load fail.
                                    if (!ReadCoefficientElement(r))
                                        status = false;
                                    break;   

                            }
                            break;
                        case XmlNodeType.EndElement:
                            endOfElement = true;
                            break;
                    }
                    
                }
            }
            catch (Exception e)
            {
                status = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of Source.cs", e);
            }
            return status;
        }

        /// <summary>
        /// Expects the caller to have positioned the reader at the cal element already. A
        /// VNASystemException goes to the caller; any other exception is logged and returns false.
        /// </summary>
        internal override bool LoadCal(XmlTextReader r)
        {
            bool status=true;


            try
            {
                loadedCal = this.CreateNewPretuneCalStruct();
                status = ReadCalDetail(r);


                if (status)
                {
                    // CurrentCalName is set before LoadCalFile, and Status is read only after that
                    // call returns; any status other than COMPLETE makes the load return false.
                    HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.PretuneCal;
                    HardwareController.LoadCalFile(this);
                    MTEnum.CalStatus s = HardwareController.CurrentLoadCal.Status;
                    LogLoadedCal(s);
                    if(s != MTEnum.CalStatus.COMPLETE)
                    {
                        status = false;
                    }

                }
            }
            catch(VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                status = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of SourceCal.cs", e);
            }

            return status;
        }

        /// <summary>
        /// Checks that the first HardwareCal element has CalType 'PretuneCal' before parsing. A
        /// different type throws INVALID_CAL_FILE_FOR_MT to the caller. If the element or the
        /// attribute is missing, type is null, so CompareTo throws and the general catch logs it
        /// and returns false.
        /// </summary>
        public override bool LoadCal(string pathName)
        {
            bool status = true;
            try
            {
                loadedCal = this.CreateNewPretuneCalStruct();
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    // With a null XmlResolver the reader does not resolve external resources, such
                    // as a DTD, that the file refers to.
                    r.XmlResolver = null;
                    r.ReadToFollowing("HardwareCal");
                    string type = r.GetAttribute("CalType");
                    if (type.CompareTo("PretuneCal") != 0)
                    {
                        status = false;
                        throw new VNASystemException(ExceptionEnum.INVALID_CAL_FILE_FOR_MT, "File not valid for this cal.", "Invalid File");

                    }
                    status = ReadCalDetail(r);                    

                    if (status)
                    {
                        HardwareController.CurrentLoadCal.CurrentCalName = MTEnum.HardwareCalEnum.PretuneCal;
                        HardwareController.LoadCalFile(this);
                        MTEnum.CalStatus s = HardwareController.CurrentLoadCal.Status;
                        LogLoadedCal(s);

                        if (s != MTEnum.CalStatus.COMPLETE)
                        {
                            status = false;
                        }
                    }
                }
            }
            catch (VNASystemException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                status = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of SourceCal.cs", e);
            }
            return status;   
        }

        /// <summary>
        /// Statuses other than COMPLETE or UNINITIALIZED leave the cal info unchanged. The struct's
        /// Date field is used as the day of month, and an out-of-range part makes the DateTime
        /// constructor throw, which both LoadCal methods log and return as false.
        /// </summary>
        private void LogLoadedCal(MTEnum.CalStatus status)
        {
            if (status == MTEnum.CalStatus.COMPLETE || status == MTEnum.CalStatus.UNINITIALIZED)
            {
                DspConst.TIME_STAMP_STRUCT s = loadedCal.time_stamp;        
                InternalCalInfo.TimeStamp = new DateTime((int)s.Year, (int)s.Month, (int)s.Date, (int)s.Hour, (int)s.Minute, (int)s.Second);
                InternalCalInfo.CalExist = true;
                MtELWrapper.WriteInfoToServiceLog("Pretune Cal Recalled.  Pretune cal done on " + CalInfo.TimeStamp.ToString());
            }
        }        
        #endregion

        #region LogStatus
        /// <summary>
        /// UNINITIALIZED is treated as the successful outcome: the time stamp is taken from the DSP
        /// and the cal is marked as existing. Every other status is logged as a failure with the
        /// current time.
        /// </summary>
        public override void LogStatus(MTEnum.CalStatus status)
        {
            InternalCalInfo.LastCalPerformStatus = status;
            if (status == MTEnum.CalStatus.UNINITIALIZED)
            {
                AssignTimeStampToDSPTimeStamp();                
                InternalCalInfo.CalExist = true;
                MtELWrapper.WriteInfoToServiceLog("Pretune Cal Completed on " + CalInfo.TimeStamp.ToString());
            }
            else
            {
                MtELWrapper.WriteInfoToServiceLog("Pretune Cal Fail.  Last Trigger On  " + DateTime.Now.ToString());
            }        
        }
        #endregion

    }
}
