/*
 * Runs, saves and restores the LO power calibration of a source, kept separately for a low band
 * and a high band. Perform(band) asks the hardware controller to start a pass, and
 * SetCalCompletStatus, called when the hardware finishes, logs the result and, for a both-bands
 * request, chains the high pass after a completed low pass. Saving reads each band's data from the
 * DSP with GetCal into the saved structs and serializes them as XML band elements under a header
 * whose cal type names the module type. Loading parses band elements into the loaded structs
 * through a chain of readers, then calls the controller's LoadCalFile once per parsed band, low
 * band first. CurrentCalBandPerform is shared state that decides which band's status object
 * LogStatus and GenerateDSPTimeStamp update.
 */
using System;
using System.Xml;
using static AC_ManagedDspTypes.DspConst;
using VallaLio.Impl.ActionClass;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;

namespace VallaLio.Impl
{
    /// <summary>
    /// LO Cal performer class.
    /// </summary>
    internal class LoCal : BaseHardwareCal, ILoCal
    {
        /// <summary>
        /// Capacity of the freq and Dac_Num arrays in every struct built by CreateLoCalCalStruct.
        /// The simulation fill loops write all 200 slots, and the XML readers index into arrays of
        /// this length, so a file with more than 200 points makes a reader throw and report
        /// failure.
        /// </summary>
        private const int MaxLoCalPoints = 200;

        /// <summary>
        /// Only appears in service log messages. The two-argument constructor sets it to
        /// IntSrcEnum.None.
        /// </summary>
        private IntSrcEnum srcNum;
        /// <summary>
        /// Band requested by the last Perform(band) call. It starts as BothBands, and the
        /// modular-baseband branches of both constructors narrow it to HighBand.
        /// SetCalCompletStatus checks it to decide whether a high pass must follow the low pass.
        /// </summary>
        private HardwareCalBand hdwCalBand = HardwareCalBand.BothBands;
        /// <summary>
        /// Band of the pass now running, or of the band now being loaded. LogStatus and
        /// GenerateDSPTimeStamp pick the low-band or high-band status object by this value.
        /// </summary>
        private HardwareCalBand currentCalBandPerform;
        /// <summary>
        /// Status of the low band. The high band's status is the base class CalInfo, reached
        /// through HighBandCalInfo. With the two-argument constructor and a modular-baseband module
        /// this field stays null, which is why several readers test it for null.
        /// </summary>
        private IHardwareCalStatus lowBandCalInfo;

        public override event EventHandler<OneParamEventArg<CalStatus>> CalStatusEvent;
        public event EventHandler<OneParamEventArg<HardwareCalBand>> CurrentCalBandPerformChangeEvent;
        public event EventHandler<TwoParamEventArgs<PowerMeterError, DisplayInfoType>> PowerMeterErrorEvent;
        public override event EventHandler<EventArgs> ProcessCalDataEvent;

        /// <summary>
        /// Default channels are A for the high band and B for the low band. Perform(band)
        /// overwrites the channel with A for a single-band request. A BothBands request keeps the
        /// stored channels, so by default its low pass uses B.
        /// </summary>
        private PowerMeterChannel highBandPowerMeterChannel = PowerMeterChannel.A;
        private PowerMeterChannel lowBandPowerMeterChannel = PowerMeterChannel.B;
        private LOCalModuleType moduleType;
        internal LOCalModuleType ModuleType
        {
            get { return moduleType; }
            set { moduleType = value; }
        }

        /// <summary>
        /// The saved structs hold data read from the DSP by GetCal, or synthetic data in
        /// simulation, and WriteBandInfo serializes them. The loaded structs are filled from XML by
        /// ReadCalDetail and read by LogLoadedCal for the band's time stamp.
        /// </summary>
        private LO_CAL_STRUCT highSavedCal;
        private LO_CAL_STRUCT highLoadedCal;
        private LO_CAL_STRUCT lowSavedCal;
        private LO_CAL_STRUCT lowLoadedCal;

        /// <summary>
        /// Plain accessors for the four structs. WriteBandInfo reads the saved data through these
        /// properties, while GetCal and the simulation code write the fields directly.
        /// </summary>
        internal LO_CAL_STRUCT HighSavedCal
        {
            get { return highSavedCal; }
            set { highSavedCal = value; }
        }
        internal LO_CAL_STRUCT HighLoadedCal
        {
            get { return highLoadedCal; }
            set { highLoadedCal = value; }
        }
        internal LO_CAL_STRUCT LowSavedCal
        {
            get { return lowSavedCal; }
            set { lowSavedCal = value; }
        }
        internal LO_CAL_STRUCT LowLoadedCal
        {
            get { return lowLoadedCal; }
            set { lowLoadedCal = value; }
        }


        /// <summary>
        /// Create a LO_CAL_STRUCT structure
        /// </summary>
        private LO_CAL_STRUCT CreateLoCalCalStruct()
        {
            // Allocates both point arrays at full capacity. The DSP query and the XML readers
            // write into these arrays by index, so every read must start from a struct built here.
            LO_CAL_STRUCT calInfo = new LO_CAL_STRUCT();
            calInfo.time_stamp = new TIME_STAMP_STRUCT();
            calInfo.Dac_Num = new uint[MaxLoCalPoints];
            calInfo.freq = new double[MaxLoCalPoints];
            return calInfo;
        }

        /// <summary>
        /// Get the cal data for current cal.
        /// </summary>
        /// <param name="type">Band to read from the hardware.</param>
        protected override void GetCal(FREQ_TYPE type)
        {
            // In simulation no DSP is queried, and the saved structs keep whatever they held
            // before. The SaveCal overloads build synthetic structs themselves before writing.
            if (HardwareController.SysCtrl.IsSimulationMode)
            {
                return;
            }

            // Maps the module type to the DSP enum passed to the query. Any module type other than
            // ModularBb is queried as MICROWAVE.
            LO_CAL_MODULE_TYPE loCalModuleType = LO_CAL_MODULE_TYPE.MICROWAVE;
            if (ModuleType == LOCalModuleType.ModularBb)
            {
                loCalModuleType = LO_CAL_MODULE_TYPE.MODULAR_BASEBAND;
            }


            // The band chooses which saved struct receives the data. Each band gets a freshly
            // allocated struct before the query fills it by reference.
            if (type == FREQ_TYPE.LOW_BAND_FREQ)
            {
                lowSavedCal = CreateLoCalCalStruct();
                GetDspChannel().Query.GetLOPowerCal(ref lowSavedCal, type, loCalModuleType);
            }
            else
            {
                highSavedCal = CreateLoCalCalStruct();
                GetDspChannel().Query.GetLOPowerCal(ref highSavedCal, type, loCalModuleType);
            }
        }

        /// <summary>
        /// Write to the file 
        /// </summary>
        private bool WriteBandInfo(XmlTextWriter w, FREQ_TYPE band)
        {
            // Writes one band element, named LowBand or HighBand. It holds CalVersion, CheckSum,
            // TimeStamp and DacPts, then a Coefficients element with one Point_<index> child per
            // point in the form "freq;dacNum". For example, point 0 with frequency 2500000000 and
            // DAC number 1200 becomes Point_0 with text 2500000000;1200. Any other band value is
            // written as HighBand.
            bool functionCompleted = false;
            
            LO_CAL_STRUCT cal = HighSavedCal;
            if (band == FREQ_TYPE.LOW_BAND_FREQ)
            {
                cal = LowSavedCal;
                w.WriteStartElement("LowBand");
            }
            else
            {
                w.WriteStartElement("HighBand");
            }
            
            XMLHelper.WriteXMLElementUInt("CalVersion", cal.Lo_Ver, w);
            XMLHelper.WriteXMLElementInt("CheckSum", cal.Checksum, w);
            XMLHelper.WriteTimeStampStruct("TimeStamp", cal.time_stamp, w);
            XMLHelper.WriteXMLElementUInt("DacPts", cal.DacPts, w);
            w.WriteComment("freq;dacNum");
            w.WriteStartElement("Coefficients");
            // Only the first DacPts slots are written. DacPts must not exceed MaxLoCalPoints,
            // because the arrays have that length.
            for (int index = 0; index < cal.DacPts; index++)
            {
                string temp = cal.freq[index].ToString() + ";" + cal.Dac_Num[index].ToString();
                XMLHelper.WriteXMLElementString("Point_" + index.ToString(), temp, w);
            }
            // The first end element closes Coefficients, and the second closes the band element.
            // The band element is therefore complete before the caller writes the next band.
            w.WriteEndElement();
            w.WriteEndElement();

            return functionCompleted;
        }

        /// <summary>
        /// Writes a file with a "LoCal" header that holds only the band passed in. A band other
        /// than LowBand is looked up in CalInfo and written as HighBand.
        /// </summary>
        private bool GenerateFileToSave(string pathName, HardwareCalBand band)
        {
            bool functionCompleted = true;
            XmlTextWriter w = null;


            try
            {
                w = XMLHelper.CreateXMLFile(pathName);

                // Starts the document. The WriteEndElement after the band block closes the element
                // this header leaves open, because each band element closes itself.
                GenerateHeader("LoCal", w);

                IHardwareCalStatus calInfo = CalInfo;
                if (band == HardwareCalBand.LowBand)
                {
                    calInfo = LowBandCalInfo;
                }

                // Outside simulation the band element is written only when that band's cal exists.
                // Otherwise the file holds just the header.
                if (calInfo.CalExist || HardwareController.SysCtrl.IsSimulationMode)
                {
                    if (band == HardwareCalBand.HighBand)
                    {
                        WriteBandInfo(w, FREQ_TYPE.HIGH_BAND_FREQ);
                    }
                    else
                    {
                        WriteBandInfo(w, FREQ_TYPE.LOW_BAND_FREQ);
                    }
                }
                w.WriteEndElement();
                w.WriteEndDocument();
                w.Flush();
            }
            catch (VNASystemException e)
            {
                functionCompleted = false;
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SaveCal.", e);
                functionCompleted = false;
            }
            finally
            {
                // Closes the writer on every path, including the rethrow, so the file handle is
                // released.
                if (w != null)
                {
                    w.Close();
                }
            }

            return functionCompleted;
        }


        /// <summary>
        /// Writes the full multi-band content produced by WriteContentToFile to a new file. It uses
        /// the same error handling as the single-band overload.
        /// </summary>
        private bool GenerateFileToSave(string pathName)
        {
            bool functionCompleted = true;
            XmlTextWriter w = null;


            try
            {
                w = XMLHelper.CreateXMLFile(pathName);

                WriteContentToFile(w);

                w.WriteEndDocument();
                w.Flush();
            }
            catch (VNASystemException e)
            {
                functionCompleted = false;
                throw e;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SaveCal.", e);
                functionCompleted = false;
            }
            finally
            {
                if (w != null)
                {
                    w.Close();
                }
            }

            return functionCompleted;
        }

        /// <summary>
        /// Writes the header and every band that has data into a writer the caller supplies. The
        /// CalType written here is the same string LoadCal(string) compares against, so a file
        /// saved by a modular-baseband instance is rejected by a microwave instance, and the
        /// reverse. The high band is always written before the low band, but ReadCalDetail accepts
        /// either order.
        /// </summary>
        internal bool WriteContentToFile(XmlTextWriter w)
        {
            string calType = "LOCal";
            if (moduleType == LOCalModuleType.ModularBb)
            {
                calType = "ModularBBLOCal";
            }

            GenerateHeader(calType, w);
            // Simulation writes both bands unconditionally, using the synthetic structs that the
            // SaveCal overloads built.
            if (HardwareController.SysCtrl.IsSimulationMode)
            {
                WriteBandInfo(w, FREQ_TYPE.HIGH_BAND_FREQ);
                WriteBandInfo(w, FREQ_TYPE.LOW_BAND_FREQ);
            }
            else
            {
                if (CalInfo.CalExist)
                {
                    WriteBandInfo(w, FREQ_TYPE.HIGH_BAND_FREQ);
                }

                // The null test covers a modular-baseband instance built with the two-argument
                // constructor, which has no low-band status object.
                if (LowBandCalInfo != null && LowBandCalInfo.CalExist)
                {
                    WriteBandInfo(w, FREQ_TYPE.LOW_BAND_FREQ);
                }
            }
            // Closes the element opened by GenerateHeader. The method returns true whether any
            // band was written or not.
            w.WriteEndElement();
            return true;
        }
        /// <summary>
        /// Save the last LO cal
        /// </summary>
        /// <param name="fileName">File to write.</param>
        /// <param name="band">Band whose cal must exist.</param>
        public bool SaveCal(string fileName, HardwareCalBand band)
        {
            bool functionCompleted = true;
            try
            {
                // This check runs before the simulation test, so BothBands is rejected in
                // simulation as well.
                if (band == HardwareCalBand.BothBands)
                {
                    functionCompleted = false;
                    throw new VNAArgumentException(ExceptionEnum.BadParameter, "Invalid parameter.", "Bad Parameter.");
                }

                if (!HardwareController.SysCtrl.IsSimulationMode)
                {
                    IHardwareCalStatus calInfo = CalInfo;
                    if (band == HardwareCalBand.LowBand)
                    {
                        calInfo = LowBandCalInfo;
                    }

                    // Throws NoCalibration when the requested band has no cal, before anything is
                    // read from the DSP.
                    if (!calInfo.CalExist)
                    {
                        functionCompleted = false;
                        throw new VNASystemException(ExceptionEnum.NoCalibration, "Cal does not exists.", "No Calibration.");
                    }

                    // Refreshes the requested band's saved struct from the DSP so the file holds
                    // the hardware's current values.
                    if (band == HardwareCalBand.LowBand)
                    {
                        GetCal(FREQ_TYPE.LOW_BAND_FREQ);
                    }
                    else
                    {
                        GetCal(FREQ_TYPE.HIGH_BAND_FREQ);
                    }

                    // This overload checks one band only, yet it writes through
                    // WriteContentToFile, which includes every band whose cal exists, so any other
                    // existing band is read back as well.
                    if (band == HardwareCalBand.LowBand && CalInfo.CalExist)
                    {
                        GetCal(FREQ_TYPE.HIGH_BAND_FREQ);
                    }
                    else if (band == HardwareCalBand.HighBand && LowBandCalInfo != null && LowBandCalInfo.CalExist)
                    {
                        GetCal(FREQ_TYPE.LOW_BAND_FREQ);
                    }
                    // Writes the file through the whole-content writer, not the single-band
                    // GenerateFileToSave overload.
                    functionCompleted = GenerateFileToSave(fileName);
                }
            }
            catch (VNASystemException e)
            {
                functionCompleted = false;
                throw e;
            }
            finally
            {
                // Runs on every exit, including after an exception, so the file path is always
                // marked read-only.
                SetFileReadOnly(fileName);
            }
            return functionCompleted;

        }

        /// <summary>
        /// Save the last LO cal
        /// </summary>
        /// <param name="w">Writer to write the cal to.</param>
        public override bool SaveCal(XmlTextWriter w)
        {
            bool functionCompleted = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    // Synthetic simulation data uses a current time stamp, checksum 100 and DAC
                    // numbers equal to the point index. The same data is built for both bands. The
                    // frequencies are not set here.
                    highSavedCal = CreateLoCalCalStruct();                    
                    AssignTimeStampToNow(ref highSavedCal.time_stamp);                    
                    highSavedCal.Checksum = 100;
                    for (int index = 0; index < MaxLoCalPoints; index++)
                    {
                        highSavedCal.Dac_Num[index] = (uint)index;
                    }
                    
                    lowSavedCal = CreateLoCalCalStruct();
                    AssignTimeStampToNow(ref lowSavedCal.time_stamp);
                    lowSavedCal.Checksum = 100;
                    for (int index = 0; index < MaxLoCalPoints; index++)
                    {
                        lowSavedCal.Dac_Num[index] = (uint)index;
                    }
                    functionCompleted = WriteContentToFile(w);
                }
                else
                {
                    if (HighBandCalInfo.CalExist)
                    {
                        GetCal(FREQ_TYPE.HIGH_BAND_FREQ);                       
                    }
                    
                    if (LowBandCalInfo != null && LowBandCalInfo.CalExist)
                    {
                        GetCal(FREQ_TYPE.LOW_BAND_FREQ);
                    }
                    functionCompleted = WriteContentToFile(w);
                }
                
            }
            catch (VNASystemException e)
            {                
                // Only VNASystemException is caught and rethrown. Other exceptions propagate
                // unchanged because they are not caught.
                throw e;
            }                    

            return functionCompleted;
        }

      /// <summary>
        /// Save the last LO cal
        /// </summary>
        /// <param name="fileName">File to write.</param>
        public override bool SaveCal(string fileName)
        {
            bool functionCompleted = true;
            try
            {
                if (HardwareController.SysCtrl.IsSimulationMode)
                {
                    highSavedCal = CreateLoCalCalStruct();                    
                    AssignTimeStampToNow(ref highSavedCal.time_stamp);                    
                    highSavedCal.Checksum = 100;
                    for (int index = 0; index < MaxLoCalPoints; index++)
                    {
                        highSavedCal.Dac_Num[index] = (uint)index;
                    }
                    
                    lowSavedCal = CreateLoCalCalStruct();
                    AssignTimeStampToNow(ref lowSavedCal.time_stamp);
                    lowSavedCal.Checksum = 100;
                    for (int index = 0; index < MaxLoCalPoints; index++)
                    {
                        lowSavedCal.Dac_Num[index] = (uint)index;
                    }
                    // In simulation both synthetic bands are written, because WriteContentToFile
                    // ignores CalExist in that mode.
                    functionCompleted = GenerateFileToSave(fileName);
                }
                else
                {

                    // A modular-baseband instance may have no low-band status object, so only the
                    // high band is read.
                    if (this.ModuleType == LOCalModuleType.ModularBb)
                    {
                        // HighBandCalInfo returns CalInfo, so both sides of this test read the
                        // same status object, and the throw happens exactly when the high band has
                        // no cal.
                        if (!HighBandCalInfo.CalExist && !CalInfo.CalExist)
                        {
                            functionCompleted = false;
                            throw new VNASystemException(ExceptionEnum.NoCalibration, "Cal does not exists.", "No Calibration.");
                        }
                        if (HighBandCalInfo.CalExist)
                        {
                            GetCal(FREQ_TYPE.HIGH_BAND_FREQ);
                        }
                        functionCompleted = GenerateFileToSave(fileName);

                    }
                    else
                    {

                        // A microwave instance throws only when neither band has a cal, and
                        // otherwise reads each band that does.
                        if (!LowBandCalInfo.CalExist && !CalInfo.CalExist)
                        {
                            functionCompleted = false;
                            throw new VNASystemException(ExceptionEnum.NoCalibration, "Cal does not exists.", "No Calibration.");
                        }
                        if (HighBandCalInfo.CalExist)
                        {
                            GetCal(FREQ_TYPE.HIGH_BAND_FREQ);
                        }
                        if (LowBandCalInfo.CalExist)
                        {
                            GetCal(FREQ_TYPE.LOW_BAND_FREQ);
                        }
                        functionCompleted = GenerateFileToSave(fileName);
                    }


                   
                }
            }
            catch (VNASystemException e)
            {                
                throw e;
            }
            catch (Exception e)
            {
                // Every exception is rethrown unchanged. The finally block still marks the file
                // read-only first.
                throw e;
            }
            finally
            {
                SetFileReadOnly(fileName);
            }

            return functionCompleted;
        }

        /// <summary>
        /// Load the LO cal.
        /// </summary>
        /// <param name="r">Reader positioned on the cal content.</param>
        internal override bool LoadCal(XmlTextReader r)
        {
            bool functionCompleted = true;

            try
            {
                // New loaded structs ensure that a band missing from the file is not confused with
                // data from an earlier load.
                HighLoadedCal = CreateLoCalCalStruct();
                LowLoadedCal = CreateLoCalCalStruct();
                functionCompleted = ReadCalDetail(r);
                if (functionCompleted)
                {
                    // Seeds the status before the low-band load. It is not reset before the
                    // high-band load, so the high band's status is whatever LoadCalFile leaves.
                    HardwareController.CurrentLoadCal.Status = CalStatus.ProcessCalData;
                    if (lowLoadedCalRead || highLoadedCalRead)
                    {
                        CalStatus statusLow = CalStatus.ProcessCalData; ;
                        if (lowLoadedCalRead)
                        {
                            CurrentCalBandPerform = HardwareCalBand.LowBand;
                            if (moduleType == LOCalModuleType.Microwave)
                            {
                                HardwareController.CurrentLoadCal.CurrentCalName = HardwareCalEnum.LOCal;
                            }
                            else
                            {
                                HardwareController.CurrentLoadCal.CurrentCalName = HardwareCalEnum.ModularBbLO;
                            }


                            HardwareController.CurrentLoadCal.FreqType = FREQ_TYPE.LOW_BAND_FREQ;
                            HardwareController.LoadCalFile(this);
                            statusLow = HardwareController.CurrentLoadCal.Status;
                            // In this method only an OutOfBoundsWarning status leads to
                            // LogLoadedCal, which is passed Completed so that the band's time
                            // stamp and CalExist are recorded. For any other status this method
                            // does not call LogLoadedCal.
                            if (statusLow == CalStatus.OutOfBoundsWarning)
                            {
                                LogLoadedCal(HardwareCalBand.LowBand, CalStatus.Completed);
                            }
                        }

                        CalStatus statusHigh = CalStatus.ProcessCalData;

                        if (highLoadedCalRead)
                        {

                            CurrentCalBandPerform = HardwareCalBand.HighBand;
                            if (moduleType == LOCalModuleType.Microwave)
                            {
                                HardwareController.CurrentLoadCal.CurrentCalName = HardwareCalEnum.LOCal;
                            }
                            else
                            {
                                HardwareController.CurrentLoadCal.CurrentCalName = HardwareCalEnum.ModularBbLO;
                            }
                            HardwareController.CurrentLoadCal.FreqType = FREQ_TYPE.HIGH_BAND_FREQ;
                            HardwareController.LoadCalFile(this);
                            statusHigh = HardwareController.CurrentLoadCal.Status;
                            if (statusHigh == CalStatus.OutOfBoundsWarning)
                            {
                                LogLoadedCal(HardwareCalBand.HighBand, CalStatus.Completed);
                            }
                        }

                        // The result stays true only when at least one band ended with
                        // OutOfBoundsWarning. For example, a file with only a low band whose load
                        // ends Completed gives statusLow Completed and statusHigh ProcessCalData,
                        // so the method returns false.
                        if (statusHigh != CalStatus.OutOfBoundsWarning && statusLow != CalStatus.OutOfBoundsWarning)
                        {
                            functionCompleted = false;
                        }
                        // Runs only when at least one band was parsed. It requests a sweep
                        // restart, forces a commit on channel one and re-enables the front panel.
                        ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStartSweep);
                        HardwareController.SysCtrl.ForceCommit(ChannelEnum.One);                        
                        HardwareController.SysCtrl.DisableFrontPanel(false);
                    }
                    else
                    {
                        functionCompleted = false;
                    }
                }
            }
            catch (VNASystemException e)
            {
                functionCompleted = false;
                throw e;
            }
            catch (Exception e)
            {
                functionCompleted = false;
                MtELWrapper.WriteErrorToEventLog("Error in LoadCal of LoCal.cs", e);
            }

            return functionCompleted;
        }

        /// <summary>
        /// Opens a cal file, checks its CalType against this instance's module type, and then
        /// follows the same load steps as the reader overload.
        /// </summary>
        public override bool LoadCal(string pathName)
        {
            bool functionCompleted = true;
            try
            {
                string readValue;
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    // A null resolver stops the reader from fetching external resources referenced
                    // by the file.
                    r.XmlResolver = null;
                    HighLoadedCal = CreateLoCalCalStruct();
                    LowLoadedCal = CreateLoCalCalStruct();

                    // If no HardwareCal element exists, GetAttribute returns null and the
                    // CompareTo call below throws. The general catch then logs the error and the
                    // method returns false.
                    r.ReadToFollowing("HardwareCal");
                    readValue = r.GetAttribute("CalType");
                    string calType = "LOCal";
                    if (moduleType == LOCalModuleType.ModularBb)
                    {
                        calType = "ModularBBLOCal";
                    }
                    // Any mismatch, including a file saved by the other module type, throws
                    // WrongCalType to the caller.
                    if (readValue.CompareTo(calType) != 0)
                    {
                        functionCompleted = false;
                        throw new VNASystemException(ExceptionEnum.WrongCalType, "File not valid for this cal.",
                        "Invalid File");
                    }

                    // Parsing resumes from the HardwareCal element, so ReadCalDetail sees the band
                    // elements as its children.
                    functionCompleted = ReadCalDetail(r);
                    if (functionCompleted)
                    {
                        HardwareController.CurrentLoadCal.Status = CalStatus.ProcessCalData;
                        if (lowLoadedCalRead || highLoadedCalRead)
                        {
                            CalStatus statusLow = CalStatus.ProcessCalData; ;
                            if (lowLoadedCalRead)
                            {
                                CurrentCalBandPerform = HardwareCalBand.LowBand;
                                if (moduleType == LOCalModuleType.Microwave)
                                {
                                    HardwareController.CurrentLoadCal.CurrentCalName = HardwareCalEnum.LOCal;
                                }
                                else
                                {
                                    HardwareController.CurrentLoadCal.CurrentCalName = HardwareCalEnum.ModularBbLO;
                                }
                                HardwareController.CurrentLoadCal.FreqType = FREQ_TYPE.LOW_BAND_FREQ;
                                HardwareController.LoadCalFile(this);
                                statusLow = HardwareController.CurrentLoadCal.Status;
                                if (statusLow == CalStatus.OutOfBoundsWarning)
                                {
                                    LogLoadedCal(HardwareCalBand.LowBand, CalStatus.Completed);
                                }
                            }

                            CalStatus statusHigh = CalStatus.ProcessCalData;

                            if (highLoadedCalRead)
                            {

                                CurrentCalBandPerform = HardwareCalBand.HighBand;
                                if (moduleType == LOCalModuleType.Microwave)
                                {
                                    HardwareController.CurrentLoadCal.CurrentCalName = HardwareCalEnum.LOCal;
                                }
                                else
                                {
                                    HardwareController.CurrentLoadCal.CurrentCalName = HardwareCalEnum.ModularBbLO;
                                }
                                HardwareController.CurrentLoadCal.FreqType = FREQ_TYPE.HIGH_BAND_FREQ;
                                HardwareController.LoadCalFile(this);
                                statusHigh = HardwareController.CurrentLoadCal.Status;
                                if (statusHigh == CalStatus.OutOfBoundsWarning)
                                {
                                    LogLoadedCal(HardwareCalBand.HighBand, CalStatus.Completed);
                                }
                            }

                            if (statusHigh != CalStatus.OutOfBoundsWarning && statusLow != CalStatus.OutOfBoundsWarning)
                            {
                                functionCompleted = false;
                            }
                            ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStartSweep);
                            HardwareController.SysCtrl.ForceCommit(ChannelEnum.One);                            
                            HardwareController.SysCtrl.DisableFrontPanel(false);
                        }
                        else
                        {
                            functionCompleted = false;
                        }
                    }
                }
            }
            catch (VNASystemException e)
            {
                functionCompleted = false;
                throw e;
            }
            catch (Exception e)
            {
                functionCompleted = false;
                MtELWrapper.WriteErrorToEventLog("Error in LoadCal of LoCal.cs", e);
            }
            return functionCompleted;
        }

        
        /// <summary>
        /// This method read the Coefficients element
        /// </summary>
        private bool ReadCoefficientElement(XmlTextReader r, ref LO_CAL_STRUCT info)
        {
            bool functionCompleted = true;

            string readValue = "";
            bool done = false;
            
            int dacIndex = 0;
            try
            {
                while (!done || dacIndex > MaxLoCalPoints)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                readValue = r.Name;
                                if(readValue.Contains("Point_"))
                                {
                                    // The text splits at ";" into a frequency and a DAC number.
                                    // For example, "2500000000;1200" gives freq 2.5e9 and Dac_Num
                                    // 1200.
                                    string temp = r.ReadElementContentAsString();
                                    string[] vals = temp.Split(';');
                                    info.freq[dacIndex] = Convert.ToDouble(vals[0]);
                                    info.Dac_Num[dacIndex] = Convert.ToUInt32(vals[1]);
                                    dacIndex++;
                                }
                            }
                            break;
                        case XmlNodeType.EndElement:
                            {
                                done = true;
                            }
                            break;
 
                    }
                }
            }
            catch (Exception e)
            {
                functionCompleted = false;                
                MtELWrapper.WriteErrorToEventLog("Error in ReadCoefficientElement of LoCal.cs", e);
            }

            return functionCompleted;
        }



        /// <summary>
        /// This method read the DacNum element
        /// </summary>
        private bool ReadDacNumElement(XmlTextReader r, ref LO_CAL_STRUCT info)
        {
            bool functionCompleted = true;

            string readValue = "";
            bool done = false;            
            int dacIndex = 0;
            try
            {
                while (!done || dacIndex > MaxLoCalPoints)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                readValue = r.Name;
                                if (readValue.Contains("Point_"))
                                {
                                    info.Dac_Num[dacIndex] = (uint)r.ReadElementContentAsInt();
                                    dacIndex++;
                                }

                            }
                            break;
                        case XmlNodeType.EndElement:
                            {
                                done = true;
                            }
                            break;

                    }
                }
            }
            catch (Exception e)
            {
                functionCompleted = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadDacNumElement of LoCal.cs", e);
            }
            return functionCompleted;
        }

        /// <summary>
        /// This method read the frequency element
        /// </summary>
        private bool ReadFreqElement(XmlTextReader r, ref LO_CAL_STRUCT info)
        {
            bool functionCompleted = true;

            string readValue = "";
            bool done = false;
            int dacIndex = 0;
            try
            {
                while (!done || dacIndex > MaxLoCalPoints)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                readValue = r.Name;
                                if (readValue.Contains("Point_"))
                                {
                                    info.freq[dacIndex] = (double)r.ReadElementContentAsDouble();
                                    dacIndex++;
                                }

                            }
                            break;
                        case XmlNodeType.EndElement:
                            {
                                done = true;
                            }
                            break;

                    }
                }
            }
            catch (Exception e)
            {
                functionCompleted = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadDacNumElement of LoCal.cs", e);
            }

            return functionCompleted;
        }


        /// <summary>
        /// This method read the band info
        /// </summary>
        private bool ReadBandInfo(XmlTextReader r, ref LO_CAL_STRUCT info)
        {
            bool functionCompleted = true;

            string readValue = "";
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
                                readValue = r.Name;
                                switch (readValue)
                                {
                                    case "CalVersion":
                                        {
                                            // CalVersion and DacPts are read as int and cast to
                                            // uint, so negative text wraps around instead of
                                            // failing.
                                            info.Lo_Ver = (uint)r.ReadElementContentAsInt();
                                        }
                                        break;
                                    case "CheckSum":
                                        {
                                            info.Checksum = r.ReadElementContentAsInt();
                                        }
                                        break;
                                    case "TimeStamp":
                                        {
                                            // The time stamp is read into the struct's own
                                            // time_stamp field by reference.
                                            ReadTimeElement(r, ref info.time_stamp);
                                        }
                                        break;
                                    case "DacPts":
                                        {
                                            info.DacPts = (uint)r.ReadElementContentAsInt();                                            
                                        }
                                        break;
                                    case "Coefficients":
                                        {
                                            // A band without points is written as an empty element, which has no end tag of its own.
                                            if (!r.IsEmptyElement)
                                                functionCompleted &= ReadCoefficientElement(r, ref info);
                                        }
                                        break;
                                    case "DacNum":
                                        {
                                            // DacNum and Frequency are separate point lists that
                                            // fill the same arrays as Coefficients. If a band
                                            // holds both layouts, the one read later overwrites
                                            // the arrays.
                                            functionCompleted &= ReadDacNumElement(r, ref info);
                                        }
                                        break;
                                    case "Frequency":
                                        {
                                            functionCompleted &= ReadFreqElement(r, ref info);
                                        }
                                        break;

                                }
                            }
                            break;
                        case XmlNodeType.EndElement:
                            {                                
                                done = true;
                            }
                            break;

                    }
                }
            }
            catch (Exception e)
            {
                functionCompleted = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadBandInfo of LoCal.cs", e);
            }


            return functionCompleted;
        }

        /// <summary>
        /// Flags telling LoadCal which bands parsed successfully. ReadCalDetail clears both flags
        /// before each parse, so results from an earlier load are not carried over.
        /// </summary>
        private bool highLoadedCalRead = false;
        private bool lowLoadedCalRead = false;
        /// <summary>
        /// This method read the calibration detail
        /// </summary>
        private bool ReadCalDetail(XmlTextReader r)
        {
            bool functionCompleted = true;

            string readValue = "";
            bool done = false;
            this.highLoadedCalRead = false;
            this.lowLoadedCalRead = false;
            try
            {
                while (!done)
                {
                    if (!r.Read())
                    {
                        functionCompleted = false;
                        break;
                    }
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                readValue = r.Name;
                                switch (readValue)
                                {
                                    case "LowBand":
                                        {
                                            // A band that fails to parse leaves its flag false, so
                                            // LoadCal skips loading it, and the overall result
                                            // becomes false.
                                            this.lowLoadedCalRead = ReadBandInfo(r, ref lowLoadedCal);
                                            functionCompleted &= this.lowLoadedCalRead;
                                        }
                                        break;
                                    case "HighBand":
                                        {
                                            this.highLoadedCalRead = ReadBandInfo(r, ref highLoadedCal);
                                            functionCompleted &= this.highLoadedCalRead;
                                        }
                                        break;
                                }
                            }
                            break;
                        case XmlNodeType.EndElement:
                            {
                                
                                done = true;
                            }
                            break;

                    }
                }
            }
            catch (Exception e)
            {
                functionCompleted = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadCalDetail of LoCal.cs", e);
            }

            return functionCompleted;
        }

        


        /// <summary>
        /// Constructor.        
        /// </summary>        
        public LoCal(IIHardwareCalController ctrl, IntSrcEnum src, LOCalModuleType moduleType) : base(ctrl)
        {
            this.srcNum = src;
            ModuleType = moduleType;
            
            if(moduleType== LOCalModuleType.Microwave)
            {
                this.GenericStart = new GenericStartThreeParam<START_FUNCTION, LO_CAL_POWER_METER_CHANNEL_TYPE, LO_CAL_MODULE_TYPE>(START_FUNCTION.LO_CAL, LO_CAL_POWER_METER_CHANNEL_TYPE.AReline, LO_CAL_MODULE_TYPE.MICROWAVE);
            }
            else
            {
                this.GenericStart = new GenericStartThreeParam<START_FUNCTION, LO_CAL_POWER_METER_CHANNEL_TYPE, LO_CAL_MODULE_TYPE>(START_FUNCTION.LO_CAL, LO_CAL_POWER_METER_CHANNEL_TYPE.AReline_MODULAR_BASEBAND, LO_CAL_MODULE_TYPE.MODULAR_BASEBAND);            
                this.lowBandCalInfo = null;
                this.hdwCalBand = HardwareCalBand.HighBand;
                this.currentCalBandPerform = HardwareCalBand.HighBand;
            }
            this.lowBandCalInfo = new HardwareCalStatus();
                        
        }


        /// <summary>
        /// Constructor.         
        /// </summary>        
        public LoCal(IIHardwareCalController ctrl, LOCalModuleType moduleType)
            : base(ctrl)
        {
            ModuleType = moduleType;
            this.srcNum = IntSrcEnum.None;
            if (moduleType == LOCalModuleType.Microwave)
            {
                this.GenericStart = new GenericStartThreeParam<START_FUNCTION, LO_CAL_POWER_METER_CHANNEL_TYPE, LO_CAL_MODULE_TYPE>(START_FUNCTION.LO_CAL, LO_CAL_POWER_METER_CHANNEL_TYPE.AReline, LO_CAL_MODULE_TYPE.MICROWAVE);
                this.lowBandCalInfo = new HardwareCalStatus();
            }
            else
            {
                this.GenericStart = new GenericStartThreeParam<START_FUNCTION, LO_CAL_POWER_METER_CHANNEL_TYPE, LO_CAL_MODULE_TYPE>(START_FUNCTION.LO_CAL, LO_CAL_POWER_METER_CHANNEL_TYPE.AReline_MODULAR_BASEBAND, LO_CAL_MODULE_TYPE.MODULAR_BASEBAND);
                this.lowBandCalInfo = null;
                this.hdwCalBand = HardwareCalBand.HighBand;
                this.currentCalBandPerform = HardwareCalBand.HighBand;
            }
        }

        #region Private Methods

        /// <summary>
        /// Set the action flag based on the ActionBitField.Flag
        /// </summary>
        /// <param name="flag">Action flag to set</param>
        private void SetActionFlag(ActionBitField.Flag flag)
        {
            ActionClass.ActionFlag.SetOn(flag);
            ActionClass.SettingChanges();
        }

        #endregion

        #region ILoCal Members

        /// <summary>
        /// Start parameters handed to the controller. Its SubStatus is rewritten before every pass
        /// with the power-meter channel type for that band.
        /// </summary>
        public GenericStartThreeParam<START_FUNCTION, LO_CAL_POWER_METER_CHANNEL_TYPE, LO_CAL_MODULE_TYPE> GenericStart { get; set; }

        public HardwareCalBand CalBandPerform
        {
            get
            {
                return hdwCalBand;
            }
            
            internal set 
            {
                this.hdwCalBand = value;
            }
        }

        /// <summary>
        /// The setter raises CurrentCalBandPerformChangeEvent on every assignment, even when the
        /// value does not change.
        /// </summary>
        public HardwareCalBand CurrentCalBandPerform
        {
            get { return currentCalBandPerform; }
            internal set 
            { 
                this.currentCalBandPerform = value;
                if (this.CurrentCalBandPerformChangeEvent != null)
                {
                    this.CurrentCalBandPerformChangeEvent(this, new OneParamEventArg<HardwareCalBand>(currentCalBandPerform));
                }
            }
        }

        public PowerMeterChannel HighBandPowerMeterChannel
        {
            get { return this.highBandPowerMeterChannel; }
            set { this.highBandPowerMeterChannel = value; }
        }

        public PowerMeterChannel LowBandPowerMeterChannel
        {
            get { return this.lowBandPowerMeterChannel; }
            set { this.lowBandPowerMeterChannel = value; }
        }

        public override void Perform()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// A microwave instance reports true when either band has a cal. A modular-baseband
        /// instance checks only InternalCalInfo and never touches lowBandCalInfo.
        /// </summary>
        public bool AnyLOCalExistsForSource()
        {
            bool calExists = false;
            if (ModuleType == LOCalModuleType.Microwave)
            {
                if (InternalCalInfo.CalExist || lowBandCalInfo.CalExist)
                {
                    calExists = true;
                }
            }
            else
            {
                if (InternalCalInfo.CalExist)
                {
                    calExists = true;
                }
            }

            return calExists;
            

        }

        /// <summary>
        /// This method is called when the hardware is done performing the LO cal.
        /// </summary>
        /// <param name="arg">CalStatus containing information about status of the cal being performed.</param>
        public override void SetCalCompletStatus(OneParamEventArg<CalStatus> arg)
        {
            if (this.CalStatusEvent != null)
            {
                this.CalStatusEvent(this, arg);
            }

            if (arg.Arg1 == CalStatus.Completed && CalBandPerform == HardwareCalBand.BothBands && CurrentCalBandPerform == HardwareCalBand.LowBand)
            {
                // Marks the controller as running several cals in a row. CalInProgress is left set
                // between the two passes.
                HardwareController.InMultipleCals = true;
                
                SetActionFlag(ActionBitField.Flag.SendStartSweep);
                // Logs the result before switching bands, because LogStatus picks the status
                // object by CurrentCalBandPerform, which still says LowBand here.
                LogStatus(arg.Arg1);

                this.CurrentCalBandPerform = HardwareCalBand.HighBand;
                // The high pass uses the stored HighBandPowerMeterChannel, A by default, rather
                // than the low pass's channel.
                this.GenericStart.SubStatus = ActionHelper.GetDSPLOCalPowerMeterChannelType(this.HighBandPowerMeterChannel, LowHighCalBand.HighCalBand);
                if (moduleType == LOCalModuleType.Microwave)
                {
                    HardwareController.Perform(START_FUNCTION.LO_CAL, this, HardwareCalEnum.LOCal);
                }
                else
                {
                    HardwareController.Perform(START_FUNCTION.LO_CAL, this, HardwareCalEnum.ModularBbLO);
                }
            }
            else
            {
                // Reached on any failure and on the final pass, so CalInProgress is cleared and
                // waiters are released even when the low pass of a BothBands cal fails and the
                // high pass never starts. The status is logged first: clearing CalInProgress
                // already releases the waiters (HandleCalEnded).
                LogStatus(arg.Arg1);
                HardwareController.CalInProgress = false;
                SetActionFlag(ActionBitField.Flag.SendStartSweep);
                // Perform(band) reset this event before the first pass. Setting it only in this
                // branch means a waiter is released once, after the last pass or the first
                // failure.
                this.CalCompleteAutoEvent.Set();
            }
        }

        /// <summary>
        /// Records a band restored from a file. It copies the loaded struct's DSP time stamp into
        /// the band's status object as a DateTime and sets CalExist. The Date field is used as the
        /// day of the month. Out-of-range fields, such as month 0, make the DateTime constructor
        /// throw; in LoadCal that exception is caught, logged and returned as false. Statuses other
        /// than Completed and OutOfBoundsWarning are ignored.
        /// </summary>
        private void LogLoadedCal(HardwareCalBand bandType, CalStatus status)
        {
            HardwareCalStatus calInfo = this.InternalCalInfo;
            LO_CAL_STRUCT calStruct = HighLoadedCal;
            
            if (status == CalStatus.Completed || status == CalStatus.OutOfBoundsWarning)
            {
                if (bandType == HardwareCalBand.LowBand)
                {
                    calStruct = LowLoadedCal;
                    calInfo = (HardwareCalStatus)this.lowBandCalInfo;
                    TIME_STAMP_STRUCT dspStamp = calStruct.time_stamp;
                    calInfo.TimeStamp = new DateTime((int)dspStamp.Year, (int)dspStamp.Month, (int)dspStamp.Date, (int)dspStamp.Hour, (int)dspStamp.Minute, (int)dspStamp.Second);
                    
                    calInfo.CalExist = true;
                    MtELWrapper.WriteInfoToServiceLog("LO Cal for " + srcNum.ToString() + "LowBand recalled. Cal completed on " + this.LowBandCalInfo.TimeStamp.ToString());
                }
                else
                {
                    calInfo = (HardwareCalStatus)this.HighBandCalInfo;
                    calStruct = HighLoadedCal;
                    TIME_STAMP_STRUCT dspStamp = calStruct.time_stamp;
                    calInfo.TimeStamp = new DateTime((int)dspStamp.Year, (int)dspStamp.Month, (int)dspStamp.Date, (int)dspStamp.Hour, (int)dspStamp.Minute, (int)dspStamp.Second);
                    
                    calInfo.CalExist = true;
                    MtELWrapper.WriteInfoToServiceLog("LO Cal for " + srcNum.ToString() + "HighBand recalled. Cal completed on " + this.HighBandCalInfo.TimeStamp.ToString());
                }
            }
        }


        /// <summary>
        /// Records the result of the pass named by CurrentCalBandPerform. LastCalPerformStatus is
        /// always updated. Only Completed also sets the time stamp from the DSP stamp and sets
        /// CalExist. Any other status writes a failure line stamped with the current time.
        /// </summary>
        public override void LogStatus(CalStatus status)
        {
            HardwareCalStatus calInfo = this.InternalCalInfo;
           
            string highLow = " HighBand ";
            if(CurrentCalBandPerform == ObneTec.MTEnum.HardwareCalBand.LowBand)
            {
                
                calInfo = (HardwareCalStatus)this.lowBandCalInfo;
                highLow = " LowBand ";
            }
            calInfo.LastCalPerformStatus = status;
            if (status == CalStatus.Completed)
            {
                this.AssignTimeStampToDSPTimeStamp(calInfo);
                calInfo.CalExist = true;
                MtELWrapper.WriteInfoToServiceLog("LO Cal for " + srcNum.ToString() + highLow + "completed on " + calInfo.TimeStamp.ToString());
            }
            else
            {
                MtELWrapper.WriteInfoToServiceLog("LO Cal for " + srcNum.ToString() + highLow + "fail.  Last Trigger On  " + DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Stamps DspTimeStamp with the current time on the status object of the band now being
        /// performed. Any band other than HighBand, including BothBands, stamps the low-band status
        /// object.
        /// </summary>
        public override void GenerateDSPTimeStamp()
        {
            if (this.CurrentCalBandPerform == HardwareCalBand.HighBand)
            {
                ((HardwareCalStatus)this.CalInfo).DspTimeStamp = new TimeStamp(DateTime.Now);
            }
            else
            {
                ((HardwareCalStatus)this.lowBandCalInfo).DspTimeStamp = new TimeStamp(DateTime.Now);
            }

        }

        /// <summary>
        /// Starts an LO cal pass for the requested band. A modular-baseband instance accepts only
        /// HighBand and throws NoPermission otherwise. For a single band, the band's channel is
        /// forced to A. BothBands starts with the low pass on the stored low-band channel and
        /// relies on SetCalCompletStatus to run the high pass afterwards.
        /// </summary>
        public void Perform(HardwareCalBand band)
        {
            try
            {
                if (this.ModuleType == LOCalModuleType.ModularBb && band != HardwareCalBand.HighBand)
                {
                    throw new VNASystemException(ExceptionEnum.NoPermission, "Modular-BB LO cal can only be done for High Band.", "Not Allowed.");
                }

                this.CalBandPerform = band;
                switch (band)
                {
                    case HardwareCalBand.HighBand:
                        this.CurrentCalBandPerform = HardwareCalBand.HighBand;
                        this.HighBandPowerMeterChannel = PowerMeterChannel.A;
                        GenericStart.SubStatus = ActionHelper.GetDSPLOCalPowerMeterChannelType(this.HighBandPowerMeterChannel, LowHighCalBand.HighCalBand);

                        break;
                    case HardwareCalBand.LowBand:
                        this.CurrentCalBandPerform = HardwareCalBand.LowBand;
                        this.LowBandPowerMeterChannel = PowerMeterChannel.A;
                        GenericStart.SubStatus = ActionHelper.GetDSPLOCalPowerMeterChannelType(this.LowBandPowerMeterChannel, LowHighCalBand.LowCalBand);
                        break;
                    case HardwareCalBand.BothBands:
                        this.CurrentCalBandPerform = HardwareCalBand.LowBand;
                        GenericStart.SubStatus = ActionHelper.GetDSPLOCalPowerMeterChannelType(this.LowBandPowerMeterChannel, LowHighCalBand.LowCalBand);

                        break;                    
                }

                // The completion event is reset before the hardware starts, so a Set left over
                // from an earlier cal cannot release a waiter early.
                this.CalCompleteAutoEvent.Reset();
                if (moduleType == LOCalModuleType.ModularBb)
                {
                    HardwareController.Perform(START_FUNCTION.LO_CAL, this, HardwareCalEnum.ModularBbLO);
                }
                else
                {
                    HardwareController.Perform(START_FUNCTION.LO_CAL, this, HardwareCalEnum.LOCal);
                }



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
        /// This API is used to communicate any powermeter errors to the applet.
        /// </summary>
        /// <param name="error">PowerMeterError type.</param>
        /// <param name="displayType">How the error is to be displayed.</param>
        public override void InformPowerMeterErrors(PowerMeterError error, DisplayInfoType displayType)
        {
            if (PowerMeterErrorEvent != null)
            {
                PowerMeterErrorEvent(this, new TwoParamEventArgs<PowerMeterError, DisplayInfoType>(error, displayType));
            }
            
        }

        /// <summary>
        /// Current Low Band Cal
        /// </summary>
        public IHardwareCalStatus LowBandCalInfo
        {
            get
            { 
                return lowBandCalInfo;
            }
            
            internal set 
            { 
                this.lowBandCalInfo = value;
            }
        }

        /// <summary>
        /// Current High Band Cal
        /// </summary>
        public IHardwareCalStatus HighBandCalInfo
        {
            get
            {
                return this.CalInfo;
            }

            internal set
            {
                this.CalInfo = value;
            }
        }

        #endregion
    }
}
