/*
 * Saves, loads and runs the analog-input hardware calibration, moving one ANALOG_IN_CAL_CONFIG
 * between the DSP and an XML file. Saving fills savedCal, either from DSP channel 1 or, in
 * simulation mode, with a fresh struct stamped now and checksum 100. It then writes savedCal as
 * child elements after GenerateHeader. Loading parses the file into loadedCal, passes this object
 * to the hardware controller through LoadCalFile, and reads the outcome back from
 * CurrentLoadCal.Status. Perform starts the DSP routine, and its result later arrives through
 * LogStatus, which updates the shared calibration info.
 */
using System;
using System.IO;
using System.Xml;

using ObneTec;
using ObneTec.MTEnum;
using static AC_ManagedDspTypes.DspConst;
using AC_IntCommonInterfaces;
using ObneTec.VNAException;

namespace VallaLio.Impl
{
    internal class AnalogInCal : BaseHardwareCal, IAnalogInCal
    {
        #region Internal Fields
        /// <summary>
        /// Target of every load. It is recreated empty before each parse so values from an earlier
        /// file never carry over, and LogLoadedCal reads its time_stamp.
        /// </summary>
        private ANALOG_IN_CAL_CONFIG loadedCal;
        /// <summary>
        /// Source of every save; GetCal or the simulation defaults overwrite it just before it is
        /// written.
        /// </summary>
        private ANALOG_IN_CAL_CONFIG savedCal;
        #endregion

        #region Constructor
        public AnalogInCal(IIHardwareCalController ctrl)
            : base(ctrl)
        {
        }
        #endregion

        #region Internal Properties
        internal ANALOG_IN_CAL_CONFIG SavedCalSetup
        {
            get { return savedCal; }
            set { savedCal = value; }
        }
        internal ANALOG_IN_CAL_CONFIG LoadedCalSetup
        {
            get { return loadedCal; }
            set { loadedCal = value; }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// A VNASystemException is passed on to the caller, while any other exception is logged and
        /// reported as false. In both cases the finally block closes the writer.
        /// </summary>
        private bool GenerateFileToSave(string pathName)
        {
            bool ok = true;
            XmlTextWriter calFile = null;
            try
            {
                calFile = XMLHelper.CreateXMLFile(pathName);
                WriteContentFile(calFile);
                calFile.WriteEndDocument();
                calFile.Flush();
            }
            catch (VNASystemException vexp)
            {
                ok = false;
                throw vexp;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GenerateFileToSave of Analog In Cal.", ex);
                ok = false;
            }
            finally
            {
                if (calFile != null) calFile.Close();
            }
            return ok;
        }
        /// <summary>
        /// Writes the values from savedCal, so savedCal must be filled first; the element names
        /// must match the cases in ReadCalDetail. CalVersion is always 1 and is skipped on reading.
        /// The final WriteEndElement closes the element still open on the writer, which is expected
        /// to be the one GenerateHeader starts.
        /// </summary>
        internal bool WriteContentFile(XmlTextWriter w)
        {
            GenerateHeader("AnalogInCal", w);

            XMLHelper.WriteXMLElementInt("CalVersion", 1, w);
            XMLHelper.WriteXMLElementInt("CheckSum", savedCal.Checksum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", savedCal.time_stamp, w);
            XMLHelper.WriteXMLElementFloat("Slope", savedCal.slope, w);
            XMLHelper.WriteXMLElementFloat("Analog_In_ZeroVolt", savedCal.anlg_in_0v, w);

            w.WriteEndElement();
            return true;
        }
        /// <summary>
        /// Returns a zeroed config with time_stamp explicitly created, so it can be passed by ref
        /// to the DSP query or filled field by field while parsing.
        /// </summary>
        private ANALOG_IN_CAL_CONFIG CreateNewAnalogInCalStruct()
        {
            ANALOG_IN_CAL_CONFIG cfg = new ANALOG_IN_CAL_CONFIG();
            cfg.time_stamp = new TIME_STAMP_STRUCT();

            return cfg;
        }
        #endregion

        #region Internal overriding Methods
        /// <summary>
        /// In simulation mode this returns at once and leaves savedCal as it was, which is why the
        /// save paths build simulated values themselves.
        /// </summary>
        protected override void GetCal()
        {
            if (HardwareController.SysCtrl.IsSimulationMode)
                return;

            IDspChannelCollection c = SysCtrl.HamClass.DspChannelCollection;
            IDspChannel ch = c.GetChannel(1);
            savedCal = CreateNewAnalogInCalStruct();
            ch.Query.GetAnalogInCal(ref savedCal);
        }
        /// <summary>
        /// The caller owns the writer, so nothing is opened or closed here. When not simulating and
        /// no calibration exists, nothing is written and the result is still true.
        /// </summary>
        public override bool SaveCal(XmlTextWriter w)
        {
            bool ok = true;

            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    savedCal = CreateNewAnalogInCalStruct();
                    AssignTimeStampToNow(ref savedCal.time_stamp);
                    savedCal.Checksum = 100;
                    ok = WriteContentFile(w);
                }
                else if (CalInfo.CalExist)
                {
                    GetCal();
                    ok = WriteContentFile(w);
                }
            }
            catch (VNASystemException vexp)
            {
                ok = false;
                throw vexp;
            }
            return ok;
        }
        /// <summary>
        /// Unlike the writer overload, a missing calibration throws here. The finally block marks
        /// the file read-only even when saving failed or threw.
        /// </summary>
        public override bool SaveCal(string fileName)
        {
            bool ok = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    savedCal = CreateNewAnalogInCalStruct();
                    AssignTimeStampToNow(ref savedCal.time_stamp);
                    savedCal.Checksum = 100; 
                    ok = GenerateFileToSave(fileName);
                }
                else
                {
                    if (!CalInfo.CalExist)
                    {
                        ok = false;
                        throw new VNASystemException(ExceptionEnum.VNASEQ_FILE_ERROR, "Cal does not exists.", "No Calibration.");
                    }
                    GetCal();
                    ok = GenerateFileToSave(fileName);
                }
            }
            catch (VNASystemException vexp)
            {
                ok = false;
                throw vexp;
            }
            finally
            {
                SetFileReadOnly(fileName);
            }
            return ok;
        }
        /// <summary>
        /// Reads nodes until the first end-element the loop meets. ReadElementContentAs* consumes
        /// each value element's own closing tag, so that end-element is expected to close the
        /// enclosing element. Running out of input returns false. A parse or conversion error is
        /// logged and returns false, leaving loadedCal partly filled.
        /// </summary>
        private bool ReadCalDetail(XmlTextReader r)
        {
            bool ok = true;
            string s = "";
            bool finished = false;
            try
            {
                while (!finished)
                {
                    if (!r.Read())
                    {
                        ok = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            s = r.Name;
                            switch (s)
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
                                case "Slope":
                                    loadedCal.slope = r.ReadElementContentAsFloat();
                                    break;
                                case "Analog_In_ZeroVolt":
                                    loadedCal.anlg_in_0v = r.ReadElementContentAsFloat();
                                    break;
                            }//switch(s)
                            break;
                        // An element whose name is not listed above is not consumed, so its own
                        // closing tag also lands here and ends the loop.
                        case XmlNodeType.EndElement:
                            finished = true;
                            break;
                    }//switch(r.NodeType)
                }//while
            }
            catch (Exception ex)
            {
                ok = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AnalogInCal.cs", ex);
            }
            return ok;
        }
        /// <summary>
        /// Meant for a reader already inside the calibration section, so unlike the path overload
        /// it does not check CalType.
        /// </summary>
        internal override bool LoadCal(XmlTextReader r)
        {
            bool ok = true;
            try
            {
                loadedCal = CreateNewAnalogInCalStruct();
                ok = ReadCalDetail(r);
                if (ok)
                {
                    HardwareController.CurrentLoadCal.CurrentCalName = HardwareCalEnum.AnalogInCal;
                    HardwareController.LoadCalFile(this);
                    CalStatus status = HardwareController.CurrentLoadCal.Status;
                    // Only CALFileNotSaved counts as success here. LogLoadedCal is still called
                    // with any status but acts only on Success and CALFileNotSaved.
                    if (status != CalStatus.CALFileNotSaved) 
                    {
                         ok = false;
                    }
                    LogLoadedCal(status);
                    return ok;
                }
            }
            catch (VNASystemException vexp)
            {
                ok = false;
                throw vexp;
            }
            catch (Exception ex)
            {
                ok = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AnalogInCal.cs", ex);
            }

            return ok;
        }
        /// <summary>
        /// Finds the first HardwareCal element and rejects the file unless its CalType is
        /// AnalogInCal; the using block disposes the reader on every path.
        /// </summary>
        public override bool LoadCal(string pathName)
        {
            bool ok = true;
            string calType;
            XmlTextReader r;

            try
            {
                using (r = new XmlTextReader(pathName))
                {
                    // Stops the reader from resolving external DTDs or entities referenced by the
                    // file.
                    r.XmlResolver = null;
                    loadedCal = CreateNewAnalogInCalStruct();
                    r.ReadToFollowing("HardwareCal");
                    calType = r.GetAttribute("CalType");
                    // With no HardwareCal element or no CalType attribute, calType is null and
                    // this comparison throws; the general catch logs that and returns false.
                    if (calType.CompareTo("AnalogInCal") != 0)
                    {
                        ok = false;
                        throw new VNASystemException(ExceptionEnum.VNASEQ_FILE_ERROR, "File not valid for this cal.", "Invalid File");
                    }
                    ok = ReadCalDetail(r);
                    if (ok)
                    {
                        HardwareController.CurrentLoadCal.CurrentCalName = HardwareCalEnum.AnalogInCal;
                        HardwareController.LoadCalFile(this);
                        CalStatus status = HardwareController.CurrentLoadCal.Status;
                        if (status != CalStatus.CALFileNotSaved)
                        {
                            ok = false;
                        }
                        LogLoadedCal(status);
                        return ok;
                    }
                }
            }
            catch (VNASystemException vexp)
            {
                ok = false;
                throw vexp;
            }
            catch (Exception ex)
            {
                ok = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of AnalogInCal.cs", ex);
            }

            return ok;
        }
        private void LogLoadedCal(CalStatus status)
        {
            //to indicate the Cal is ok again
            if (status == CalStatus.Success || status == CalStatus.CALFileNotSaved)
            {
                TIME_STAMP_STRUCT tmp = loadedCal.time_stamp;
                // DateTime rejects out-of-range parts. A file without a TimeStamp element leaves
                // Month and Date at 0 and throws here; LoadCal catches that and returns false.
                InternalCalInfo.TimeStamp = new DateTime((int)tmp.Year, (int)tmp.Month, (int)tmp.Date, (int)tmp.Hour, (int)tmp.Minute, (int)tmp.Second);
                InternalCalInfo.CalExist = true;
                MtELWrapper.WriteInfoToServiceLog("Analog In Cal Recalled. Cal completed on " + CalInfo.TimeStamp.ToString());
            }
        }

        #endregion

        #region IHardwareCal Members
        /// <summary>
        /// Resetting the event first makes any waiter block until this run completes, instead of
        /// acting on a signal left by an earlier run.
        /// </summary>
        public override void Perform()
        {
            try
            {
                CalCompleteAutoEvent.Reset();
                HardwareController.Perform(START_FUNCTION.PEDESTAL_CALC, this, HardwareCalEnum.AnalogInCal);
            }
            catch (VNASystemException vexp)
            {
                throw vexp;
            }
        }
        /// <summary>
        /// Every outcome is recorded in LastCalPerformStatus. Only Success refreshes the timestamp
        /// from the DSP and sets CalExist; a failed run leaves the stored calibration time
        /// untouched.
        /// </summary>
        public override void LogStatus(CalStatus status)
        {
            InternalCalInfo.LastCalPerformStatus = status;
            if (status == CalStatus.Success)
            {
                AssignTimeStampToDSPTimeStamp();
                InternalCalInfo.CalExist = true;
                MtELWrapper.WriteInfoToServiceLog("Analog In Cal Completed on " + CalInfo.TimeStamp.ToString());
            }
            else
            {
                MtELWrapper.WriteInfoToServiceLog("Analog In Cal Fail.  Last Trigger On  " + DateTime.Now.ToString());
            }
        }
        #endregion
    }
}
