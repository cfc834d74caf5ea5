/*
 * Runs network extraction on calibration data and stages the results as .s2p or .s4p files for
 * later saving. The untyped overload and types A, B, C and E unzip two saved calibration archives,
 * then load and validate them through PerformInitialExtractionSetup before passing their
 * coefficient collections to BaseCal. Types D, F and G use the channel's active calibration and
 * the live S-parameter buffers instead. Each successful run writes fixed-named files into the temp
 * folder, records its type in lastTypePerformed and sets fileExist. The Save methods copy those
 * temp files to caller paths and throw while fileExist is false, so an extraction must run before
 * any save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

using ObneTec.PostProcessing.Calibration;
using ObneTec.PostProcessing;
using ObneTec.MTEnum;
using ObneTec.VNAException;
using ObneTec;
using CenterSpace.NMath.Core;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// Keeps extraction state across calls: the type last performed, whether temp output exists,
    /// the selected port pair, and the placeholder save paths. Serialization goes through the
    /// protected ISerializable constructor and GetObjectData below, which handle base-class data
    /// and reset the last type.
    /// </summary>
    [Serializable]
    class NetworkExtraction : CalOptions, INetworkExtraction, ISerializable
    {
        #region Variables
        /// <summary>
        /// Set to check if files has been generated from successful extraction
        /// </summary>
        bool fileExist;
        /// <summary>
        /// Used for type D that allows user to zero out the match term.
        /// </summary>
        bool zeroMatch;
        /// <summary>
        /// Current Portx
        /// </summary>
        PortNumberEnum portX;
        /// <summary>
        /// Private implementation of IDictionary<Portnumber, double>, to store length in meters to be used in Extraction
        /// </summary>
        IDictionary<PortNumberEnum, double> lengths = new Dictionary<PortNumberEnum, double>();

        /// <summary>
        /// Holds one entry per .s2p output, starting as two copies of the placeholder text "Save
        /// File As". S2PPaths returns this same list, and SaveS2PFiles(List&lt;string&gt;) reads it
        /// by position: 0 for the PX file, 1 for PY, and 2 and 3 for PW and PZ.
        /// </summary>
        List<string> s2pFilePath = new List<string>();
        /// <summary>
        /// Holds the same two placeholder entries for type G's .s4p outputs.
        /// SaveS4PFiles(List&lt;string&gt;) reads indexes 0 and 1.
        /// </summary>
        List<string> s4pFilePath = new List<string>();
        /// <summary>
        /// Fix variable used to store Current Cal Type. Since there no way of Knowing previous cal type, have these two variable
        /// to store and update next cycle.
        /// </summary>
        CalType lastCalType = CalType.ONE_PORT_S22;
        /// <summary>
        /// Starts at NONE and is reset to NONE on deserialization and in GetObjectData. Each
        /// Perform method sets it only after its BaseCal call returns without throwing.
        /// SaveS2PFiles(List&lt;string&gt;), GetFileTypeNeeded and GetNumFilesNeeded all decide
        /// which temp files apply from this value.
        /// </summary>
        NtwkExtractionType lastTypePerformed = NtwkExtractionType.NONE;
        /// <summary>
        /// Keep trace of current PortY
        /// </summary>
        PortNumberEnum portY = PortNumberEnum.PORT2;
        #endregion
        #region Constructor

        /// <summary>
        /// Both public constructors seed the same defaults and differ only in which base
        /// constructor runs.
        /// </summary>
        public NetworkExtraction()
            : base()
        {
            // The loop runs twice. Each pass adds one placeholder to each path list and a 0.0
            // length for the port value cast from the loop index, so the values cast from 0 and 1
            // get entries. Dictionary.Add throws on a duplicate key, so this seeding must run only
            // once per instance.
            for (int i = 0; i < 2; i++)
            {
                
                string nameNotSet = "Save File As";
                s2pFilePath.Add(nameNotSet); 
                s4pFilePath.Add("Save File As");
                lengths.Add((PortNumberEnum)i, 0.0);
            }
        }
        /// <summary>
        /// Performs the same seeding as the parameterless constructor; only the base constructor
        /// call differs, receiving commonParam.
        /// </summary>
        public NetworkExtraction(IICommonRFCalParamAccess commonParam)
            : base(commonParam)
        {
            for (int i = 0; i < 2; i++)
            {
                string nameNotSet = "Save File As";
                s2pFilePath.Add(nameNotSet); 
                s4pFilePath.Add("Save File As");
                lengths.Add((PortNumberEnum)i, 0.0);
            }
        }
        #endregion
        #region S ISerializable
        /// <summary>
        /// Restores base-class data through the base constructor, then forces lastTypePerformed to
        /// NONE, so a restored object has nothing to save until a new extraction runs. The
        /// constructor loop does not run here. The path lists and the lengths dictionary therefore
        /// keep only their field initializers: both lists start empty and the dictionary has no
        /// keys, so reading the lists by position throws until entries are added.
        /// </summary>
        protected NetworkExtraction(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                lastTypePerformed = NtwkExtractionType.NONE;
            }
            catch (Exception ex)
            {
                // Logs the error to the event log and rethrows it, so the serializer still sees
                // the failure.
                MtELWrapper.WriteErrorToEventLog("Error in serialization of Network Extraction.", ex);
                throw;
            }

        }
        /// <summary>
        /// Only base.GetObjectData writes into info; none of this class's fields are added. The
        /// method then appends two more placeholders to each path list on this live instance and
        /// sets lastTypePerformed to NONE. After it runs, SaveS2PFiles(List&lt;string&gt;)
        /// therefore falls to its default case and returns SAVE_FILE_NOT_SET.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                for (int i = 0; i < 2; i++)
                {

                    string nameNotSet = "Save File As";
                    s2pFilePath.Add(nameNotSet);
                    s4pFilePath.Add("Save File As");
                }
                lastTypePerformed = NtwkExtractionType.NONE;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of Network Extraction", ex);
                throw;
            }
        }

        #endregion
        #region Properties
        /// <summary>
        /// Types D, F and G set this from their zeroMatch argument just before their BaseCal call.
        /// The setter is internal, so code outside the assembly can only read it.
        /// </summary>
        public bool ZeroMatchTerms
        {
            get { return zeroMatch; }
            internal set { zeroMatch = value; }
        }

        /// <summary>
        /// PerformTypeGExtraction rewrites this by splitting the chosen transmission port into
        /// portX and portY.
        /// </summary>
        public PortNumberEnum PortX
        {
            get { return portX; }
            internal set { portX = value; }
        }
        /// <summary>
        /// Starts as PORT2 and is rewritten together with PortX by type G.
        /// </summary>
        public PortNumberEnum PortY
        {
            get { return portY; }
            internal set { portY = value; }
        }
        /// <summary>
        /// Holds the type of the last extraction whose BaseCal call returned without throwing. It
        /// decides which temp files the list-based save copies.
        /// </summary>
        public NtwkExtractionType LastTypePerform
        {
            get { return lastTypePerformed; }
            internal set { lastTypePerformed = value; }
        }
        /// <summary>
        /// Try to get the transmission port based on PortX and PortY. If fail to get a valid transmission port, return NONE.
        /// </summary>
        public TransmissionPort SelectedPort 
        {
            // Recomputed on every read from the current portX and portY. After type G it reflects
            // the port pair that extraction used; if the helper finds no valid pair, it yields
            // NONE.
            get { return HelperFunctions.ConvertTwoPortToTransmissionPort(portX, portY); }
        }
        /// <summary>
        /// Accessor for IDictionary<PortNumberEnum, double> length
        /// </summary>
        public IDictionary<PortNumberEnum, double> ElectricalLength
        {
            // Returns the dictionary object itself, so callers edit the stored lengths directly.
            // The extraction methods in this class take lengths as arguments and do not read this
            // dictionary.
            get { return lengths; }
        }
        /// <summary>
        /// Inner file input 
        /// </summary>
        public string InnerFilePathName
        {
            // Backed by the base-class field firstFilePathName. PerformInitialExtractionSetup
            // stores the inner archive path here after unzipping and before its existence checks,
            // so the path is kept even when setup then fails.
            get { return firstFilePathName; }
            internal set { firstFilePathName = value;}
        }
        /// <summary>
        /// Outer file input
        /// </summary>
        public string OuterFilePathName
        {
            // Backed by the base-class field secondFilePathName and set at the same point as
            // InnerFilePathName.
            get { return secondFilePathName; }
            internal set { secondFilePathName = value; }
        }

        public List<string> S2PPaths
        {
            // Returns the live list. Editing its entries changes what SaveS2PFiles(List<string>)
            // copies to when it is passed this list.
            get { return s2pFilePath; }
        }

        public List<string> S4PPaths
        {
            get { return s4pFilePath; }
        }
        /// <summary>
        /// Sets the flag if the extraction successfully generated a file and store in temporary directory.
        /// This is set to check before before saving.
        /// </summary>
        public bool FileExist
        {
            // Can only be read outside the assembly. It is cleared at the start of setup and of
            // every saving overload, set true only after an extraction's temp files are written,
            // and every Save method throws VNAArgumentException while it is false.
            get { return fileExist; }
            internal set { fileExist = value; }
        }

        public CalType LastCalType
        {
            // Holds ONE_PORT_S22 until an internal caller sets it; no extraction method in this
            // class writes it.
            get { return lastCalType; }
            internal set { lastCalType = value; }
        }
        #endregion
        #region Helper
        /// <summary>
        /// Helper function to check if cal exist in both cals.
        /// </summary>
        /// <param name="calA">Inner file</param>
        /// <param name="calB">Outer file</param>
        bool CheckIfCalExist(RFCalibrator calA, RFCalibrator calB)
        {
            // Both calibrators must report an existing cal. If either one is missing, CheckIfValid
            // returns CAL_NOT_EXIST before any type rule is checked.
            if (!calA.CalExist || !calB.CalExist)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps an extraction type to the single cal type that both archives must carry. Types A, C
        /// and D need ONE_PORT_S22, B needs TRANS, and E, F and G need FOUR_PORT. NONE or any other
        /// value keeps the initial ONE_PORT_S22.
        /// </summary>
        CalType GetValidCalType(NtwkExtractionType type)
        {
            CalType cal = CalType.ONE_PORT_S22;
            switch (type)
            {
                case NtwkExtractionType.TYPE_A:
                    {
                        cal = CalType.ONE_PORT_S22;
                        break;
                    }
                case NtwkExtractionType.TYPE_B:
                    {
                        cal = CalType.TRANS;
                        break;
                    }
                case NtwkExtractionType.TYPE_C:
                    {
                        cal = CalType.ONE_PORT_S22;
                        break;
                    }
                case NtwkExtractionType.TYPE_D:
                    {
                        cal = CalType.ONE_PORT_S22;
                        break;
                    }
                case NtwkExtractionType.TYPE_E:
                case NtwkExtractionType.TYPE_F:
                case NtwkExtractionType.TYPE_G:
                    {
                        cal = CalType.FOUR_PORT;
                        break;
                    }
                default:
                    break;
            }
            return cal;
        }
        /// <summary>
        /// Runs its checks in a fixed order, and the first failure decides the status: missing cal
        /// first, then the type rules. Type B has its own rule. Every other type needs both cals to
        /// share one cal type that equals GetValidCalType(type). Example for TYPE_E: both FOUR_PORT
        /// proceeds; calA FOUR_PORT with calB TRANS gives FILES_ORDERING_WRONG; both TRANS gives
        /// CAL_NOT_CORRECT.
        /// </summary>
        NtwkExtractionStatus CheckIfValid(RFCalibrator calA, RFCalibrator calB, NtwkExtractionType type)
        {
            
            
            if(!CheckIfCalExist(calA, calB))
            {
                return NtwkExtractionStatus.CAL_NOT_EXIST;
            }
            // For type B the two cals may differ. calB, which PerformInitialExtractionSetup loads
            // from the inner archive, must be TRANS. calA may be TRANS, ONE_PORT_S22,
            // PARTIAL_4_PORT or FOUR_PORT. Example: calA FOUR_PORT with calB TRANS proceeds, while
            // calB ONE_PORT_S22 gives CAL_NOT_CORRECT whatever calA is.
            if (type == NtwkExtractionType.TYPE_B)
            {
                //For type B, file cal is trans.
                if (calB.ExistingCal.CalType != CalType.TRANS)
                {
                    return NtwkExtractionStatus.CAL_NOT_CORRECT;
                }
                if (calA.ExistingCal.CalType != CalType.TRANS &&
                    calA.ExistingCal.CalType != CalType.ONE_PORT_S22 &&
                    calA.ExistingCal.CalType != CalType.PARTIAL_4_PORT &&
                    calA.ExistingCal.CalType != CalType.FOUR_PORT)
                {
                    return NtwkExtractionStatus.CAL_NOT_CORRECT;
                }
            }
            else
            {
                //First check if both files used to calculate the extraction has the same cal type
                if (calB.ExistingCal.CalType != calA.ExistingCal.CalType)
                {
                    // A type mismatch is reported as wrong file ordering before the required type
                    // is checked at all.
                    return NtwkExtractionStatus.FILES_ORDERING_WRONG;
                }
                // Both types are equal at this point, so comparing calA with the required type
                // already decides the outcome.
                CalType calTypeRequired = GetValidCalType(type);
                if (calA.ExistingCal.CalType != calTypeRequired)
                {
                    return NtwkExtractionStatus.CAL_NOT_CORRECT;
                }
                if (calB.ExistingCal.CalType != calTypeRequired)
                {
                    return NtwkExtractionStatus.CAL_NOT_CORRECT;
                }
            }
            return NtwkExtractionStatus.CAL_VALID_PROCEED;
        }
        bool IsInvalidFreq(IRFCalCoefficientCollection calA, IRFCalCoefficientCollection calB)
        {
            // Delegates to RFCalibratorHelper. The extraction methods treat a true result as a
            // frequency mismatch: most report it and carry on, while type E stops.
            return RFCalibratorHelper.IsInvalidFreq(calA, calB);
        }
        /// <summary>
        /// Runs the shared first stage of the file-based extractions. It unzips both archives,
        /// confirms that the archives and the extracted calibrator XML files exist, loads the two
        /// calibrators and validates them for the requested type. Results come back through the ref
        /// parameters: calB is loaded from the inner archive and calA from the outer one. It
        /// returns CAL_VALID_PROCEED or the first failing status. Exceptions other than
        /// VNAArgumentException are not caught here and reach the caller's handler.
        /// </summary>
        NtwkExtractionStatus PerformInitialExtractionSetup(string innerFile, string outerFile, NtwkExtractionType type, ref RFCalibrator calA, ref RFCalibrator calB)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            // Each archive is unpacked into its own fixed folder, and its calibrator is then
            // expected at ChRFCalibrator.xml inside that folder.
            const string innerFolderName = "File1";
            const string outerFolderName = "File2"; 
            // Cleared before anything can fail, so saving stays blocked unless this run reaches
            // its file writes.
            fileExist = false;
            // Paths are joined by plain string concatenation. For example, a SerializationPath of
            // C:\Ser\ gives C:\Ser\File1\ChRFCalibrator.xml; without a trailing separator the
            // folder name would merge into the last path segment.
            string serInnerFilePath = SysCtrl.SystemPath.SerializationPath + innerFolderName;
            string serOuterFilePath = SysCtrl.SystemPath.SerializationPath + outerFolderName;
            string innerFilePath = serInnerFilePath + @"\ChRFCalibrator.xml";
            string outerFilePath = serOuterFilePath + @"\ChRFCalibrator.xml";
            try
            {
                // Unzipping comes before the existence checks below. A missing or unreadable
                // archive therefore surfaces first as whatever the unzip helper throws, and only
                // VNAArgumentException is caught and rethrown here.
                SerializerDeserializerFilesHandler.UnzipToPredefineFolder(innerFile, serInnerFilePath);
                SerializerDeserializerFilesHandler.UnzipToPredefineFolder(outerFile, serOuterFilePath);
            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            try
            {
                // Records the caller's paths before validation and clears the ref outputs, so an
                // early FAILED return leaves calA and calB null.
                InnerFilePathName = innerFile;
                OuterFilePathName = outerFile;
                calA = null;
                calB = null;

                // A missing source archive or extracted XML file returns FAILED, with nothing to
                // say which file was missing.
                if (!CheckFileExist(innerFile))
                {
                    return NtwkExtractionStatus.FAILED;
                }
                if (!CheckFileExist(outerFile))
                {
                    return NtwkExtractionStatus.FAILED;
                }
                if (!CheckFileExist(innerFilePath))
                {
                    return NtwkExtractionStatus.FAILED;
                }
                if (!CheckFileExist(outerFilePath))
                {
                    return NtwkExtractionStatus.FAILED;
                }
                // The inner archive becomes calB and the outer archive becomes calA. CheckIfValid
                // and the BaseCal calls rely on this pairing, for instance type B's rule that calB
                // be TRANS.
                calB = GetRFCalibrator(innerFilePath);
                calA = GetRFCalibrator(outerFilePath);
                ret = CheckIfValid(calA, calB, type);
                if (ret == NtwkExtractionStatus.CAL_VALID_PROCEED)
                {
                    IRFCalCoefficientCollection calCollA = calA.CoefficientsCollection;
                    IRFCalCoefficientCollection calCollB = calB.CoefficientsCollection;
                }
                else
                {
                    return ret;
                }
            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            return ret;
        }
        #endregion

        #region NetwXtrFuncs
        /// <summary>
        /// Runs a generic two-file extraction. Both cals are validated under the TYPE_C rule, so
        /// both must be ONE_PORT_S22. BaseCal.NetworkExtraction then fills the X and Y outputs,
        /// which are written as PX and PY .s2p files in the temp folder. TYPE_C is recorded as the
        /// last type, so the list-based save copies two files.
        /// </summary>
        public NtwkExtractionStatus PerformNtwkExtraction(string innerFile, string outerFile)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            try
            {
                RFCalibrator calA = null; 
                RFCalibrator calB = null;
                ret = PerformInitialExtractionSetup(innerFile, outerFile, NtwkExtractionType.TYPE_C, ref calA, ref calB);
                IRFCalCoefficientCollection calCollA = calA.CoefficientsCollection;
                IRFCalCoefficientCollection calCollB = calB.CoefficientsCollection;
                
                if (ret == NtwkExtractionStatus.CAL_VALID_PROCEED)
                {
                    // The shared frequency grid comes from the collection with more points, and
                    // falls back to calB's list on a tie. Example: calA with 401 points and calB
                    // with 201 gives calA's 401-point list; 201 and 201 gives calB's list.
                    List<double> freqList = calCollB.FrequencyList;
                    if (calCollA.NumPoints > calCollB.NumPoints) //file with less points will be used and extract from
                        freqList = calCollA.FrequencyList;
                    // A mismatch only changes the status; extraction and file writes still run.
                    // Because the status is then FREQ_NOT_MATCH, the saving overload returns it
                    // without saving, although fileExist ends up true and the files can still be
                    // saved by a separate call.
                    if (IsInvalidFreq(calCollA, calCollB))
                    {
                        ret = NtwkExtractionStatus.FREQ_NOT_MATCH;
                        //Even though frequency is different, allow user to still run. Just shift and interpolate
                    }
                    // BaseCal is created from SysCtrl.NIVNAModel only when it is not yet set.
                    if (BaseCal == null)
                    {
                        BaseCal = CalFactory.orderCal(SysCtrl.NIVNAModel);
                    }

                    // Both outputs start as empty containers on the chosen grid; BaseCal fills
                    // them in place before they are written.
                    IMTS2PData XFile = new MTS2PData(freqList);
                    IMTS2PData YFile = new MTS2PData(freqList);
                    try
                    {
                        CommonRFStructures.BaseCal.NetworkExtraction(calCollA, calCollB, XFile, YFile);
                        // Writes to fixed names in TempPath, which are the names the Save methods
                        // later look up through CopyFile.
                        XFile.writes2pfile(1, SysCtrl.SystemPath.TempPath + @"ntwkExtractPX.s2p");
                        YFile.writes2pfile(1, SysCtrl.SystemPath.TempPath + @"ntwkExtractPY.s2p");
                        fileExist = true;   //Set flag so it allows user to save.
                        // Recorded only after both writes succeed. If BaseCal or a write throws,
                        // the old type and fileExist stay as they were, and the call returns
                        // NTWK_EXTRACT_FAILED.
                        lastTypePerformed = NtwkExtractionType.TYPE_C;
                    }
                    catch (Exception ex)
                    {
                        MtELWrapper.WriteErrorToEventLog("Error in calling BaseCal.NetworkExtraction", ex);
                        ret = NtwkExtractionStatus.NTWK_EXTRACT_FAILED;                        
                    }
                }
            }
            catch (VNAArgumentException vaex)
            {
                // VNAArgumentException passes through to the caller. Any other failure, including
                // one thrown during setup, is logged and mapped to FAILED.
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in CalMerge.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;
        }
        /// <summary>
        /// Runs the extraction and then saves. It clears fileExist, runs the extraction, and copies
        /// the two temp files only when the extraction returned CAL_VALID_PROCEED. Any other
        /// status, including FREQ_NOT_MATCH, is returned unchanged and nothing is saved.
        /// </summary>
        public NtwkExtractionStatus PerformNtwkExtraction(string innerFile, string outerFile, string pXS2PFilePath, string pYS2PFilePath)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            fileExist = false;
            try
            {
                ret = PerformNtwkExtraction(innerFile, outerFile);
                if (ret != NtwkExtractionStatus.CAL_VALID_PROCEED)
                {
                    return ret;
                }
                ret = SaveS2PFiles(pXS2PFilePath, pYS2PFilePath);
            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in NetworkExtraction.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;
        }
        /// <summary>
        /// Builds the source path as TempPath + name + extension, for example TempPath +
        /// "ntwkExtractPX" + ".s2p", and hands the copy to the file helper. Copy errors are not
        /// caught here.
        /// </summary>
        void CopyFile(string existingFileName, string fileToSavePath, string extension)
        {
            string filePath = SysCtrl.SystemPath.TempPath;
            string existingFilePath = filePath + existingFileName + extension;
            SerializerDeserializerFilesHandler.CopyFile(existingFilePath, fileToSavePath);
        }
        /// <summary>
        /// Copies the PX and PY temp .s2p files to two destinations. If no extraction output exists
        /// it throws VNAArgumentException. A null or empty path then returns SAVE_FILE_NOT_SET
        /// before any copy, and CAL_VALID_PROCEED is returned only after both copies finish.
        /// </summary>
        public NtwkExtractionStatus SaveS2PFiles(string portXFilePath, string portYFilePath)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.SAVE_FILE_FAILED;
            try
            {
                if (!fileExist)
                {
                    throw new VNAArgumentException(ExceptionEnum.VariableUnavailable, "No file exists to save.", "Not Available");
                }

                // Both paths are checked before copying, so one bad path means neither file is
                // copied.
                if (portXFilePath == null || portYFilePath == null
                    || portXFilePath.CompareTo("") == 0 || portYFilePath.CompareTo("") == 0)
                {
                    ret = NtwkExtractionStatus.SAVE_FILE_NOT_SET;
                    return ret;
                }

                CopyFile("ntwkExtractPX", portXFilePath, ".s2p");
                CopyFile("ntwkExtractPY", portYFilePath, ".s2p");
                ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            }
            catch (VNAArgumentException vaex)
            {
                ret = NtwkExtractionStatus.NTWK_EXTRACT_FAILED;
                throw vaex;
            }
            return ret;
        }
        /// <summary>
        /// Chooses how many paths to use from the last extraction type: one for A and B, two for C
        /// and D, four for E and F. The list must hold at least that many entries. The S2PPaths
        /// list starts with two entries, so types E and F need two more added. TYPE_G and NONE
        /// return SAVE_FILE_NOT_SET; type G's .s4p outputs are saved through SaveS4PFiles.
        /// </summary>
        public NtwkExtractionStatus SaveS2PFiles(List<string> S2PPaths)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.SAVE_FILE_FAILED;
            switch (LastTypePerform)
            {
                case NtwkExtractionType.TYPE_A:
                case NtwkExtractionType.TYPE_B:
                    {
                        ret = SaveS2PFile(S2PPaths[0]);
                        break;
                    }
                case NtwkExtractionType.TYPE_C:
                case NtwkExtractionType.TYPE_D:
                    {
                        ret = SaveS2PFiles(S2PPaths[0], S2PPaths[1]);
                        break;
                    }
                case NtwkExtractionType.TYPE_E:
                case NtwkExtractionType.TYPE_F:
                    {
                        ret = SaveS2PFiles(S2PPaths[0], S2PPaths[1], S2PPaths[2], S2PPaths[3]);
                        break;
                    }
                default:
                    ret = NtwkExtractionStatus.SAVE_FILE_NOT_SET;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Saves the single output of types A and B. It copies only ntwkExtractPX.s2p, after the
        /// same fileExist and path checks as the two-path form.
        /// </summary>
        public NtwkExtractionStatus SaveS2PFile(string portXFilePath)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.SAVE_FILE_FAILED;
            try
            {
                if (!fileExist)
                {
                    throw new VNAArgumentException(ExceptionEnum.VariableUnavailable, "No file exists to save.", "Not Available");
                }

                if (portXFilePath == null || portXFilePath.CompareTo("") == 0)
                {
                    ret = NtwkExtractionStatus.SAVE_FILE_NOT_SET;
                    return ret;
                }

                CopyFile("ntwkExtractPX", portXFilePath, ".s2p");
                ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            }
            catch (VNAArgumentException vaex)
            {
                ret = NtwkExtractionStatus.NTWK_EXTRACT_FAILED;
                throw vaex;
            }
            return ret;
        }

        /// <summary>
        /// Saves the four outputs of types E and F, copying PX, PY, PW and PZ to the four
        /// destinations in that order. All four paths are checked before the first copy, and
        /// fileExist is checked before the paths.
        /// </summary>
        public NtwkExtractionStatus SaveS2PFiles(string portXFilePath, string portYFilePath, string portWFilePath, string portZFilePath)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.SAVE_FILE_FAILED;
            try
            {
                if (!fileExist)
                {
                    throw new VNAArgumentException(ExceptionEnum.VariableUnavailable, "No file exists to save.", "Not Available");
                }

                if (portXFilePath == null || portYFilePath == null || portWFilePath == null || portZFilePath == null
                    || portXFilePath.CompareTo("") == 0 || portYFilePath.CompareTo("") == 0 
                    || portWFilePath.CompareTo("") == 0 || portZFilePath.CompareTo("") == 0)
                {
                    ret = NtwkExtractionStatus.SAVE_FILE_NOT_SET;
                    return ret;
                }

                // The third destination receives ntwkExtractPW.s2p, which the E and F methods
                // write from their pZFile. The fourth receives ntwkExtractPZ.s2p, which they write
                // from pWFile.
                CopyFile("ntwkExtractPX", portXFilePath, ".s2p");
                CopyFile("ntwkExtractPY", portYFilePath, ".s2p");
                CopyFile("ntwkExtractPW", portWFilePath, ".s2p");
                CopyFile("ntwkExtractPZ", portZFilePath, ".s2p");

            }
            catch (VNAArgumentException vaex)
            {
                ret = NtwkExtractionStatus.NTWK_EXTRACT_FAILED;
                throw vaex;
            }
            return ret;
        }
        /// <summary>
        /// Saves type G's PX and PY temp .s4p files after the same fileExist and path checks as the
        /// .s2p forms.
        /// </summary>
        public NtwkExtractionStatus SaveS4PFiles(string portXFilePath, string portYFilePath)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.SAVE_FILE_FAILED;
            try
            {
                if (!fileExist)
                {
                    throw new VNAArgumentException(ExceptionEnum.VariableUnavailable, "No file exists to save.", "Not Available");
                }

                if (portXFilePath == null || portYFilePath == null
                    || portXFilePath.CompareTo("") == 0 || portYFilePath.CompareTo("") == 0)
                {
                    ret = NtwkExtractionStatus.SAVE_FILE_NOT_SET;
                    return ret;
                }

                CopyFile("ntwkExtractPX", portXFilePath, ".s4p");
                CopyFile("ntwkExtractPY", portYFilePath, ".s4p");

            }
            catch (VNAArgumentException vaex)
            {
                ret = NtwkExtractionStatus.NTWK_EXTRACT_FAILED;
                throw vaex;
            }
            return ret;
        }

        /// <summary>
        /// Uses entries 0 and 1 of the list; the S4PPaths list holds exactly these two after
        /// construction.
        /// </summary>
        public NtwkExtractionStatus SaveS4PFiles(List<string> S4PPaths)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.SAVE_FILE_FAILED;
            ret = SaveS4PFiles(S4PPaths[0], S4PPaths[1]);
            return ret;
        }
        #region GetNeededFileType
        /// <summary>
        /// Returns S4P only when the last type is TYPE_G. Every other value, including NONE, gives
        /// S2P.
        /// </summary>
        NtwkExtractionFileType GetFileTypeNeeded()
        {
            NtwkExtractionFileType returnType = NtwkExtractionFileType.S2P;
            if (LastTypePerform == NtwkExtractionType.TYPE_G)
                returnType = NtwkExtractionFileType.S4P;
            else
                returnType = NtwkExtractionFileType.S2P;
            return returnType;
        }

        /// <summary>
        /// Gives the number of temp files each type writes, matching the Perform methods: one for A
        /// and B, two for C and D, four for E and F, and two .s4p files for G. NONE or any other
        /// value gives 0.
        /// </summary>
        public int GetNumFileGeneratedBaseOnType(NtwkExtractionType type)
        {
            int ret = 0;
            switch (type)
            {
                case NtwkExtractionType.TYPE_A:
                case NtwkExtractionType.TYPE_B:
                    {
                        ret = 1;
                        break;
                    }
                case NtwkExtractionType.TYPE_C:
                case NtwkExtractionType.TYPE_D:
                    {
                        ret = 2;
                        break;
                    }
                case NtwkExtractionType.TYPE_E:
                case NtwkExtractionType.TYPE_F:
                    {
                        ret = 4;
                        break;
                    }
                case NtwkExtractionType.TYPE_G:
                    {
                        ret = 2;
                        break;
                    }
                default:
                    ret = 0;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Gives the same count for the type last performed, so it is 0 before any extraction and
        /// after deserialization.
        /// </summary>
        int GetNumFilesNeeded()
        {
            return GetNumFileGeneratedBaseOnType(LastTypePerform);
        }
        #endregion

        #region TYPE A
        /// <summary>
        /// Perform Network Extraction - Type A
        /// </summary>
        /// <param name="innerFile">file saved from calibration performed P1 with DUT reflect and unconnected ports. Through cal and the same port from outer cal is need here. for example: cch=performed for P1. innerFile is cch for either P1-P2, P1-P3 or P1-P4</param>
        /// <param name="outerFile">file from calibration performed for P1 only</param>
        /// <param name="calAPort"> different from innerFile and outerFile port.</param>
        /// <param name="calBPort">same port from outerfile.</param>
        public NtwkExtractionStatus PerformTypeAExtraction(string innerFile, string outerFile, PortNumberEnum calAPort, PortNumberEnum calBPort, double length)
        {
            // Runs the two-file type A extraction. It rejects equal ports, validates both
            // archives, checks the port pair against both cals, and writes one output,
            // ntwkExtractPX.s2p.
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            try
            {
                // Equal ports cannot form a pair, so this returns INPUT_PORT_INVALID before any
                // archive is unpacked.
                if (calAPort == calBPort)
                {
                    ret = NtwkExtractionStatus.INPUT_PORT_INVALID;
                }
                if (ret != NtwkExtractionStatus.CAL_VALID_PROCEED)
                {
                    return ret;
                }
                RFCalibrator calA = null;
                RFCalibrator calB = null;
                IRFCalCoefficientCollection calCollA = null;
                IRFCalCoefficientCollection calCollB = null;
                // Setup validates under the TYPE_C rule rather than TYPE_A. GetValidCalType gives
                // ONE_PORT_S22 for both, so both cals must be ONE_PORT_S22 either way.
                ret = PerformInitialExtractionSetup(innerFile, outerFile, NtwkExtractionType.TYPE_C, ref calA, ref calB);
                TransmissionPort selectedPort = TransmissionPort.NONE;
                // The two ports are combined into a transmission port and checked against both
                // cals. A rejection overwrites whatever status setup returned with
                // INPUT_PORT_INVALID, which skips the extraction below.
                if(!RFCalibratorHelper.ValidateSelectedPort(calA, calB, HelperFunctions.ConvertTwoPortToTransmissionPort(calAPort, calBPort), ref selectedPort))
                {
                    ret = NtwkExtractionStatus.INPUT_PORT_INVALID;
                }
                calCollA = calA.CoefficientsCollection;
                calCollB = calB.CoefficientsCollection;

                if (ret == NtwkExtractionStatus.CAL_VALID_PROCEED)
                {
                    //First make sure these CalCollection have same frequency point.
                    List<double> freqList = calCollB.FrequencyList;
                    // Uses the same grid rule as the untyped extraction: the collection with more
                    // points wins, and calB wins on a tie.
                    if (calCollA.NumPoints > calCollB.NumPoints) //file with less points will be used and extract from
                        freqList = calCollA.FrequencyList;
                    // A mismatch sets FREQ_NOT_MATCH, but the extraction still runs and writes its
                    // file. The saving overload then returns that status without saving.
                    if (IsInvalidFreq(calCollA, calCollB))
                    {
                        ret = NtwkExtractionStatus.FREQ_NOT_MATCH;
                        //Even though frequency is different, allow user to still run. Just shift and interpolate.
                    }
                    if (BaseCal == null)
                    {
                        BaseCal = CalFactory.orderCal(SysCtrl.NIVNAModel);
                    }
                    IMTS2PData XFile = new MTS2PData(freqList);
                    IMTS2PData YFile = new MTS2PData(freqList);
                    try
                    {
                        // BaseCal fills XFile in place from both collections, the length and the
                        // two ports. Type A produces only the PX file, so a PY file from an
                        // earlier run is left in the temp folder as it was.
                        BaseCal.NetworkExtraction_TypeA(calCollA, calCollB, XFile, length, calAPort, calBPort);
                        lastTypePerformed = NtwkExtractionType.TYPE_A;
                        XFile.writes2pfile(1, SysCtrl.SystemPath.TempPath + @"ntwkExtractPX.s2p");
                        fileExist = true;   //Set flag so it allows user to save.
                    }
                    catch (Exception ex)
                    {
                        MtELWrapper.WriteErrorToEventLog("Error in calling BaseCal.NetworkExtraction", ex);
                        ret = NtwkExtractionStatus.NTWK_EXTRACT_FAILED;
                    }
                }
            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in CalMerge.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;

            
        }
        #endregion

        #region TYPE B
        /// <summary>
        /// Runs type B. calB, from the inner archive, must be TRANS, and calA, from the outer
        /// archive, may be any of the four types accepted in CheckIfValid. A single port is
        /// validated against both cals, and one PX .s2p file is written.
        /// </summary>
        public NtwkExtractionStatus PerformTypeBExtraction(string innerFile, string outerFile, PortNumberEnum selectedPort, double length)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            try
            {
                RFCalibrator calA = null;
                RFCalibrator calB = null;
                IRFCalCoefficientCollection calCollA = null;
                IRFCalCoefficientCollection calCollB = null;
                ret = PerformInitialExtractionSetup(innerFile, outerFile, NtwkExtractionType.TYPE_B, ref calA, ref calB);
                
                // ValidateSelectedPort may rewrite temp with the port order it finds in the cals,
                // while selectedPort keeps the caller's value for the comparison below.
                PortNumberEnum temp = selectedPort;
                if(!RFCalibratorHelper.ValidateSelectedPort(calA, calB, selectedPort, ref temp))
                {
                    ret = NtwkExtractionStatus.INPUT_PORT_INVALID;
                }
                calCollA = calA.CoefficientsCollection;
                calCollB = calB.CoefficientsCollection;
                if (ret == NtwkExtractionStatus.CAL_VALID_PROCEED)
                {
                    //First make sure these CalCollection have same frequency point.
                    List<double> freqList = calCollB.FrequencyList;
                    if (calCollA.NumPoints > calCollB.NumPoints) //file with less points will be used and extract from
                        freqList = calCollA.FrequencyList;
                    if (IsInvalidFreq(calCollA, calCollB))
                    {
                        ret = NtwkExtractionStatus.FREQ_NOT_MATCH;
                        //Even though frequency is different, allow user to still run. Just shift and interpolate.
                    }
                    if (BaseCal == null)
                    {
                        BaseCal = CalFactory.orderCal(SysCtrl.NIVNAModel);
                    }
                    IMTS2PData XFile = new MTS2PData(freqList);
                    try
                    {
                        //If selectedPort is not the same as returned in order, the order is wrong and the calTemp file is used for asigning crosstalk
                        //since Base.Cal expect order to be the same 
                        PortNumberEnum portOrder = selectedPort;
                        // Either branch leaves portOrder equal to temp. When the two differ,
                        // portOrder is assigned temp; when they match, selectedPort already equals
                        // temp. So if the helper rewrote temp to another port, BaseCal receives
                        // that port.
                        if (selectedPort != temp)
                        {
                            portOrder = temp;
                        }
                        BaseCal.NetworkExtraction_TypeB(calCollA, calCollB, XFile, length, portOrder);
                        lastTypePerformed = NtwkExtractionType.TYPE_B;
                        XFile.writes2pfile(1, SysCtrl.SystemPath.TempPath + @"ntwkExtractPX.s2p");
                        fileExist = true;   //Set flag so it allows user to save.
                    }
                    catch (Exception ex)
                    {
                        MtELWrapper.WriteErrorToEventLog("Error in calling BaseCal.NetworkExtraction", ex);
                        ret = NtwkExtractionStatus.NTWK_EXTRACT_FAILED;
                    }
                }
            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in CalMerge.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;
        }
        #endregion

        #region TYPE C
        /// <summary>
        /// Runs type C. Both archives are validated as ONE_PORT_S22, the transmission port is
        /// resolved against the cals and split into two port numbers, and BaseCal's X and Y outputs
        /// are written as PX and PY .s2p files.
        /// </summary>
        public NtwkExtractionStatus PerformTypeCExtraction(string innerFile, string outerFile, TransmissionPort selectedPort)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            try
            {
                RFCalibrator calA = null;
                RFCalibrator calB = null;
                IRFCalCoefficientCollection calCollA = null;
                IRFCalCoefficientCollection calCollB = null;

                ret = PerformInitialExtractionSetup(innerFile, outerFile, NtwkExtractionType.TYPE_C, ref calA, ref calB);
                // temp starts as the caller's port and may be rewritten by the helper to the pair
                // that matches the loaded cals.
                TransmissionPort temp = selectedPort;
                if (!RFCalibratorHelper.ValidateSelectedPort(calA, calB, selectedPort, ref temp))
                {
                    //selected port invalid.
                    ret = NtwkExtractionStatus.INPUT_PORT_INVALID;
                }
                calCollA = calA.CoefficientsCollection;
                calCollB = calB.CoefficientsCollection;
                if (ret == NtwkExtractionStatus.CAL_VALID_PROCEED)
                {
                    //First make sure these CalCollection have same frequency point.
                    List<double> freqList = calCollB.FrequencyList;
                    if (calCollA.NumPoints > calCollB.NumPoints) //file with less points will be used and extract from
                    {
                        freqList = calCollA.FrequencyList;
                    }
                    if (IsInvalidFreq(calCollA, calCollB))
                    {
                        ret = NtwkExtractionStatus.FREQ_NOT_MATCH; // Extranction continues if frequency doesn't match. Shift and interpolate inside AMD Library
                    }
                    if (BaseCal == null)
                    {
                        BaseCal = CalFactory.orderCal(SysCtrl.NIVNAModel);
                    }

                    IMTS2PData XFile = new MTS2PData(freqList);
                    IMTS2PData YFile = new MTS2PData(freqList);
                    
                    try
                    {
                        PortNumberEnum aPort = PortNumberEnum.PORT1;
                        PortNumberEnum bPort = PortNumberEnum.PORT2;
                        // As in type B, both branches leave tempPort equal to temp.
                        TransmissionPort tempPort = selectedPort;
                        //the value for temp is only changed if the selected cal is CalLow. 
                        //Therefore using temp anyway, either the original port (Calfull) or the portx and porty combo matching that transmissionport.
                        if (selectedPort != temp)
                        {
                            tempPort = temp;
                        }
                        // aPort and bPort start as PORT1 and PORT2, and the helper replaces them
                        // with the pair for tempPort before BaseCal uses them.
                        HelperFunctions.GetPortEnumPairFromTransmissionPort(ref aPort, ref bPort, tempPort);
                        
                        BaseCal.NetworkExtraction_TypeC(calCollA, calCollB, XFile, YFile, aPort, bPort);
                        lastTypePerformed = NtwkExtractionType.TYPE_C;
                        XFile.writes2pfile(1, SysCtrl.SystemPath.TempPath + @"ntwkExtractPX.s2p");
                        YFile.writes2pfile(1, SysCtrl.SystemPath.TempPath + @"ntwkExtractPY.s2p");
                        fileExist = true;   //Set flag so it allows user to save.
                    }
                    catch (Exception ex)
                    {
                        MtELWrapper.WriteErrorToEventLog("Error in calling BaseCal.NetworkExtraction", ex);
                        ret = NtwkExtractionStatus.NTWK_EXTRACT_FAILED;
                    }
                }
            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in CalMerge.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;
        }
        #endregion

        #region TYPE D
        /// <summary>
        /// Runs type D from the channel's active calibration and the current S-parameter data
        /// rather than from archives. The active calibrator must exist, report a good status, be
        /// ONE_PORT_S22, PARTIAL_4_PORT or FOUR_PORT, and accept the selected port. BaseCal derives
        /// YFile and ZFile from the measured XFile, and these become the PX and PY outputs.
        /// </summary>
        public NtwkExtractionStatus PerformTypeDExtraction(bool zeroMatch, double length, TransmissionPort selectedPort)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            
            try
            {
                
                RFCalibrator calA = null;
                // CalExist and CalStatus must both be true. If either is false, this returns
                // SELECTED_CAL_NOT_EXIST without changing any state, including fileExist.
                if (!commParam.ChannelComponents.TrCalibrator.CalExist || !commParam.ChannelComponents.TrCalibrator.CalStatus)
                {
                    return NtwkExtractionStatus.SELECTED_CAL_NOT_EXIST;
                }
                calA = (RFCalibrator)commParam.ChannelComponents.TrCalibrator;
                if (!(calA.ExistingCal.CalType == CalType.ONE_PORT_S22 || calA.ExistingCal.CalType == CalType.PARTIAL_4_PORT || calA.ExistingCal.CalType == CalType.FOUR_PORT))
                {
                    return NtwkExtractionStatus.CAL_NOT_CORRECT;
                }
                TransmissionPort port = TransmissionPort.PORT12;
                // If the active calibration cannot serve the selected port, this returns
                // INPUT_PORT_INVALID before any data is read.
                if (!RFCalibratorHelper.ValidateSelectedPort(calA, selectedPort, ref port))
                {
                    return NtwkExtractionStatus.INPUT_PORT_INVALID;
                }
                IRFCalCoefficientCollection calCollA = calA.CoefficientsCollection;
                // The calibration supplies only its frequency list here; the data itself comes
                // from the live S-parameter buffers.
                List<double> freqList = calCollA.FrequencyList;
                int numChan = (int)CommonRFStructures.ChanNum;
                 
                // XFile is filled from the current measured traces for the selected pair, renamed
                // into two-port positions by ConstructS2PFile. YFile and ZFile start empty for
                // BaseCal to fill. A port with no S2P match is treated as PORT12.
                IMTS2PData XFile = ConstructS2PFile(ConvertTransmissionToS2PPort(selectedPort), freqList);
                IMTS2PData YFile = new MTS2PData(freqList);
                IMTS2PData ZFile = new MTS2PData(freqList);
                if (BaseCal == null)
                {
                    BaseCal = CalFactory.orderCal(SysCtrl.NIVNAModel);
                }
                try
                {
                    // The flag is stored before the BaseCal call, and length is the only number
                    // BaseCal receives here.
                    ZeroMatchTerms = zeroMatch;
                    CommonRFStructures.BaseCal.NetworkExtraction_TypeD(XFile, YFile, ZFile, length);
                    lastTypePerformed = NtwkExtractionType.TYPE_D;
                    // YFile is written as PX and ZFile as PY, so the two-path save puts YFile at
                    // the first path and ZFile at the second.
                    YFile.writes2pfile(1, SysCtrl.SystemPath.TempPath + @"ntwkExtractPX.s2p");
                    ZFile.writes2pfile(1, SysCtrl.SystemPath.TempPath + @"ntwkExtractPY.s2p");
                    fileExist = true;   //Set flag so it allows user to save.
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in calling BaseCal.NetworkExtraction", ex);
                    ret = NtwkExtractionStatus.NTWK_EXTRACT_FAILED;
                }
                
            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Ntwkextraction typeD.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;
        }

        /// <summary>
        /// Maps each TransmissionPort to the S2PPortEnum of the same name. Any other value, such as
        /// PORT35 or NONE, falls back to PORT12.
        /// </summary>
        private S2PPortEnum ConvertTransmissionToS2PPort(TransmissionPort p)
        {
            S2PPortEnum ret = S2PPortEnum.PORT12;
            switch (p)
            {
                case TransmissionPort.PORT12:
                    ret = S2PPortEnum.PORT12;
                    break;
                case TransmissionPort.PORT13:
                    ret = S2PPortEnum.PORT13;
                    break;
                case TransmissionPort.PORT14:
                    ret = S2PPortEnum.PORT14;
                    break;
                case TransmissionPort.PORT23:
                    ret = S2PPortEnum.PORT23;
                    break;
                case TransmissionPort.PORT24:
                    ret = S2PPortEnum.PORT24;
                    break;
                case TransmissionPort.PORT34:
                    ret = S2PPortEnum.PORT34;
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// This is a one-to-one translation between the two enum families, except that S11, S21,
        /// S12 and S22 are the post-processed tables of the S11, S21, S12 and S22 traces (the
        /// two-port layout). An unmatched value defaults to S12.
        /// </summary>
        private SparamTableEnum GetAppropriatePostProcessParam(SparamSXPEnum val)
        {
            SparamTableEnum returnVal = SparamTableEnum.S12;
            switch(val)
            {
                case SparamSXPEnum.S11:
                    returnVal = SparamTableEnum.Table_8;
                    break;
                case SparamSXPEnum.S12:
                    returnVal = SparamTableEnum.Table_9;
                    break;
                case SparamSXPEnum.S13:
                    returnVal = SparamTableEnum.S13;
                    break;
                case SparamSXPEnum.S14:
                    returnVal = SparamTableEnum.S14;
                    break;

                case SparamSXPEnum.S21:
                    returnVal = SparamTableEnum.Table_10;
                    break;
                case SparamSXPEnum.S22:
                    returnVal = SparamTableEnum.Table_11;
                    break;
                case SparamSXPEnum.S23:
                    returnVal = SparamTableEnum.S23;
                    break;
                case SparamSXPEnum.S24:
                    returnVal = SparamTableEnum.S24;
                    break;

                case SparamSXPEnum.S31:
                    returnVal = SparamTableEnum.S31;
                    break;
                case SparamSXPEnum.S32:
                    returnVal = SparamTableEnum.S32;
                    break;
                case SparamSXPEnum.S33:
                    returnVal = SparamTableEnum.S33;
                    break;
                case SparamSXPEnum.S34:
                    returnVal = SparamTableEnum.S34;
                    break;

                case SparamSXPEnum.S41:
                    returnVal = SparamTableEnum.S41;
                    break;
                case SparamSXPEnum.S42:
                    returnVal = SparamTableEnum.S42;
                    break;
                case SparamSXPEnum.S43:
                    returnVal = SparamTableEnum.S43;
                    break;
                case SparamSXPEnum.S44:
                    returnVal = SparamTableEnum.S44;
                    break;

            }
            return returnVal;
        }

        /// <summary>
        /// Builds a two-port data object from the live S-parameter buffers. The order map lists the
        /// four full-matrix terms for the port pair; each term is read from its post-processed
        /// table and stored under its two-port name. Example for PORT24 with the external test set
        /// on: S22, S42, S24 and S44 are read and stored as S11, S21, S12 and S22.
        /// </summary>
        private IMTS2PData ConstructS2PFile(S2PPortEnum port, List<double> freqList)
        {
            IDictionary<int, SparamSXPEnum> order = new Dictionary<int, SparamSXPEnum>();
            IDictionary<SparamSXPEnum, List<FloatComplex>> sparams = new Dictionary<SparamSXPEnum, List<FloatComplex>>();

            // Without the external ports test set only ports 1 and 2 are used. The port is forced
            // to PORT12 below, so the renaming leaves each name unchanged.
            if (SysConfig.IsExternalPortsTestSetOn)
            {
                switch (port)
                {
                    case S2PPortEnum.PORT12:
                        {
                            order.Add(0, SparamSXPEnum.S11);
                            order.Add(1, SparamSXPEnum.S21);
                            order.Add(2, SparamSXPEnum.S12);
                            order.Add(3, SparamSXPEnum.S22);
                            break;
                        }
                    case S2PPortEnum.PORT13:
                        {
                            order.Add(0, SparamSXPEnum.S11);
                            order.Add(1, SparamSXPEnum.S31);
                            order.Add(2, SparamSXPEnum.S13);
                            order.Add(3, SparamSXPEnum.S33);
                            break;
                        }
                    case S2PPortEnum.PORT14: 
                        {
                            order.Add(0, SparamSXPEnum.S11);   
                            order.Add(1, SparamSXPEnum.S41);    
                            order.Add(2, SparamSXPEnum.S14);    
                            order.Add(3, SparamSXPEnum.S44);    
                            break;
                        }
                    case S2PPortEnum.PORT23:
                        {
                            order.Add(0, SparamSXPEnum.S22);   
                            order.Add(1, SparamSXPEnum.S32);    
                            order.Add(2, SparamSXPEnum.S23);    
                            order.Add(3, SparamSXPEnum.S33);    
                            break;
                        }
                    case S2PPortEnum.PORT24:
                        {
                            order.Add(0, SparamSXPEnum.S22);   
                            order.Add(1, SparamSXPEnum.S42);    
                            order.Add(2, SparamSXPEnum.S24);    
                            order.Add(3, SparamSXPEnum.S44);    
                            break;
                        }
                    case S2PPortEnum.PORT34:
                        {
                            order.Add(0, SparamSXPEnum.S33);   
                            order.Add(1, SparamSXPEnum.S43);    
                            order.Add(2, SparamSXPEnum.S34);    
                            order.Add(3, SparamSXPEnum.S44);    
                            break;
                        }
                    // A port not listed here leaves the order map empty, which gives a data object
                    // with no S-parameters.
                    default:
                        break;
                }
            }
            else
            {
                port = S2PPortEnum.PORT12;
                order.Add(0, SparamSXPEnum.S11);
                order.Add(1, SparamSXPEnum.S21);
                order.Add(2, SparamSXPEnum.S12);
                order.Add(3, SparamSXPEnum.S22);
            }

            ISparamDataCollection data = CommonRFStructures.ChannelComponents.SparamData;
            foreach (KeyValuePair<int, SparamSXPEnum> o in order)
            {
                // Keys must be distinct. Each listed case maps its four terms to four different
                // two-port names, so Add never meets a duplicate key.
                sparams.Add(GetAppropriateCorrespS2PTerms(o.Value, port), data[GetAppropriatePostProcessParam(o.Value)].DataBuffer);
            }
            IMTS2PData returnVal = new MTS2PData(sparams, freqList);
            return returnVal;
        }

        /// <summary>
        /// Builds the four-port counterpart of ConstructS2PFile. It reads all sixteen terms from
        /// their post-processed tables and stores them under their own names, with no renaming.
        /// Types F and G use it as their measured input.
        /// </summary>
        private IS4PData ConstructS4PFile(List<double> freqList)
        {
            IDictionary<int, SparamSXPEnum> order = new Dictionary<int, SparamSXPEnum>();
            IDictionary<SparamSXPEnum, List<FloatComplex>> sparams = new Dictionary<SparamSXPEnum, List<FloatComplex>>();
           
            order.Add(0, SparamSXPEnum.S11);
            order.Add(1, SparamSXPEnum.S12); 
            order.Add(2, SparamSXPEnum.S13);    
            order.Add(3, SparamSXPEnum.S14);     
            order.Add(4, SparamSXPEnum.S21);     
            order.Add(5, SparamSXPEnum.S22);     
            order.Add(6, SparamSXPEnum.S23);     
            order.Add(7, SparamSXPEnum.S24);     
            order.Add(8, SparamSXPEnum.S31);     
            order.Add(9, SparamSXPEnum.S32);     
            order.Add(10, SparamSXPEnum.S33);     
            order.Add(11, SparamSXPEnum.S34);     
            order.Add(12, SparamSXPEnum.S41);     
            order.Add(13, SparamSXPEnum.S42);     
            order.Add(14, SparamSXPEnum.S43);     
            order.Add(15, SparamSXPEnum.S44);     
            

            ISparamDataCollection data = CommonRFStructures.ChannelComponents.SparamData;
            foreach (KeyValuePair<int, SparamSXPEnum> o in order)
            {
                sparams.Add(o.Value, data[GetAppropriatePostProcessParam(o.Value)].DataBuffer);
            }
            IS4PData returnVal = new MTS4PData(sparams, freqList);
            return (returnVal);

        }

        /// <summary>
        /// Renames a full-matrix term to its position within the chosen pair: the lower port
        /// becomes 1 and the higher becomes 2. Example for PORT34: S33 becomes S11, S43 becomes
        /// S21, S34 becomes S12 and S44 becomes S22. A term outside the pair, or an unknown pair,
        /// returns S11.
        /// </summary>
        private SparamSXPEnum GetAppropriateCorrespS2PTerms(SparamSXPEnum s, S2PPortEnum p)
        {
            SparamSXPEnum retVal = SparamSXPEnum.S11;
            switch(p)
            {
                case S2PPortEnum.PORT12:
                    {
                        switch(s)
                        {
                            case SparamSXPEnum.S11:
                                {
                                    retVal = SparamSXPEnum.S11;
                                    break;
                                }
                            case SparamSXPEnum.S21:
                                {
                                    retVal = SparamSXPEnum.S21;
                                    break;
                                }
                            case SparamSXPEnum.S12:
                                {
                                    retVal = SparamSXPEnum.S12;
                                    break;
                                }
                            case SparamSXPEnum.S22:
                                {
                                    retVal = SparamSXPEnum.S22;
                                    break;
                                }
                        }
                        break;
                    }
                case S2PPortEnum.PORT13:
                    {
                        switch (s)
                        {
                            case SparamSXPEnum.S31:
                                {
                                    retVal = SparamSXPEnum.S21;
                                    break;
                                }
                            case SparamSXPEnum.S13:
                                {
                                    retVal = SparamSXPEnum.S12;
                                    break;
                                }
                            case SparamSXPEnum.S11:
                                {
                                    retVal = SparamSXPEnum.S11;
                                    break;
                                }
                            case SparamSXPEnum.S33:
                                {
                                    retVal = SparamSXPEnum.S22;
                                    break;
                                }
                        }
                        break;
                    }
                case S2PPortEnum.PORT14:
                    {
                        switch (s)
                        {
                            case SparamSXPEnum.S11:
                                {
                                    retVal = SparamSXPEnum.S11;
                                    break;
                                }
                            case SparamSXPEnum.S41:
                                {
                                    retVal = SparamSXPEnum.S21;
                                    break;
                                }
                            case SparamSXPEnum.S14:
                                {
                                    retVal = SparamSXPEnum.S12;
                                    break;
                                }
                            case SparamSXPEnum.S44:
                                {
                                    retVal = SparamSXPEnum.S22;
                                    break;
                                }
                        }
                        break;
                    }
                case S2PPortEnum.PORT23:
                    {
                        switch (s)
                        {
                            case SparamSXPEnum.S22:
                                {
                                    retVal = SparamSXPEnum.S11;
                                    break;
                                }
                            case SparamSXPEnum.S32:
                                {
                                    retVal = SparamSXPEnum.S21;
                                    break;
                                }
                            case SparamSXPEnum.S23:
                                {
                                    retVal = SparamSXPEnum.S12;
                                    break;
                                }
                            case SparamSXPEnum.S33:
                                {
                                    retVal = SparamSXPEnum.S22;
                                    break;
                                }
                        }
                        break;
                    }
                case S2PPortEnum.PORT24:
                    {
                        switch (s)
                        {
                            case SparamSXPEnum.S22:
                                {
                                    retVal = SparamSXPEnum.S11;
                                    break;
                                }
                            case SparamSXPEnum.S42:
                                {
                                    retVal = SparamSXPEnum.S21;
                                    break;
                                }
                            case SparamSXPEnum.S24:
                                {
                                    retVal = SparamSXPEnum.S12;
                                    break;
                                }
                            case SparamSXPEnum.S44:
                                {
                                    retVal = SparamSXPEnum.S22;
                                    break;
                                }
                        }
                        break;
                    }
                case S2PPortEnum.PORT34:
                    {
                        switch (s)
                        {
                            case SparamSXPEnum.S33:
                                {
                                    retVal = SparamSXPEnum.S11;
                                    break;
                                }
                            case SparamSXPEnum.S43:
                                {
                                    retVal = SparamSXPEnum.S21;
                                    break;
                                }
                            case SparamSXPEnum.S34:
                                {
                                    retVal = SparamSXPEnum.S12;
                                    break;
                                }
                            case SparamSXPEnum.S44:
                                {
                                    retVal = SparamSXPEnum.S22;
                                    break;
                                }
                        }
                        break;
                    }
            }
            return retVal;
        }
        #endregion

        #region TYPE E
        /// <summary>
        /// Runs type E, where both archives must be FOUR_PORT. Unlike the other file-based types, a
        /// frequency mismatch ends the call with FREQ_NOT_MATCH before BaseCal runs, so no files
        /// are written. BaseCal receives four lengths and fills four two-port outputs.
        /// </summary>
        public NtwkExtractionStatus PerformTypeEExtraction(string innerFile, string outerFile, 
            double length1, double length2, double lenght3, double lenght4)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            try
            {
                RFCalibrator calA = null;
                RFCalibrator calB = null;
                IRFCalCoefficientCollection calCollA = null;
                IRFCalCoefficientCollection calCollB = null;

                ret = PerformInitialExtractionSetup(innerFile, outerFile, NtwkExtractionType.TYPE_E, ref calA, ref calB);
                calCollA = calA.CoefficientsCollection;
                calCollB = calB.CoefficientsCollection;
                if (ret == NtwkExtractionStatus.CAL_VALID_PROCEED)
                {
                    //First make sure these CalCollection have same frequency point.
                    List<double> freqList = calCollB.FrequencyList;
                    // Uses the same grid rule as the other file-based types: more points wins, and
                    // calB wins on a tie.
                    if (calCollA.NumPoints > calCollB.NumPoints) //file with less points will be used and extract from
                    {
                        freqList = calCollA.FrequencyList;
                    }

                    // Returns early with fileExist still false from setup, so nothing from this
                    // call can be saved.
                    if (IsInvalidFreq(calCollA, calCollB))
                    {
                        return NtwkExtractionStatus.FREQ_NOT_MATCH;
                    }
                    if (BaseCal == null)
                    {
                        BaseCal = CalFactory.orderCal(SysCtrl.NIVNAModel);
                    }
                    IMTS2PData pXFile = new MTS2PData(freqList);
                    IMTS2PData pYFile = new MTS2PData(freqList);
                    IMTS2PData pZFile = new MTS2PData(freqList);
                    IMTS2PData pWFile = new MTS2PData(freqList);
                    try
                    {
                        CommonRFStructures.BaseCal.NetworkExtraction_TypeE(calCollA, calCollB, pXFile, pYFile, pZFile, pWFile, 
                            length1, length2, lenght3, lenght4);
                        lastTypePerformed = NtwkExtractionType.TYPE_E;
                        pXFile.writes2pfile(1, SysCtrl.SystemPath.TempPath + @"ntwkExtractPX.s2p");
                        pYFile.writes2pfile(1, SysCtrl.SystemPath.TempPath + @"ntwkExtractPY.s2p");
                        // pZFile is written under the PW name and pWFile under the PZ name. The
                        // four-path save copies PW to its third path and PZ to its fourth, so
                        // pZFile lands at the third destination.
                        pZFile.writes2pfile(1, SysCtrl.SystemPath.TempPath + @"ntwkExtractPW.s2p");
                        pWFile.writes2pfile(1, SysCtrl.SystemPath.TempPath + @"ntwkExtractPZ.s2p");
                        fileExist = true;   //Set flag so it allows user to save.
                    }
                    catch (Exception ex)
                    {
                        MtELWrapper.WriteErrorToEventLog("Error in calling BaseCal.NetworkExtraction", ex);
                        ret = NtwkExtractionStatus.NTWK_EXTRACT_FAILED;
                    }
                }
            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in CalMerge.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;
        }

        
        #endregion
        /// <summary>
        /// Runs type F. It needs an active FOUR_PORT calibration with a good status, feeds the
        /// sixteen-term measured data and two lengths to BaseCal, and writes four two-port outputs
        /// with the same names and W/Z placement as type E.
        /// </summary>
        public NtwkExtractionStatus PerformTypeFExtraction(bool zeroMatch, double length1, double length2)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            try
            {
                RFCalibrator calA = null;
                if (!commParam.ChannelComponents.TrCalibrator.CalExist || !commParam.ChannelComponents.TrCalibrator.CalStatus)
                {
                    return NtwkExtractionStatus.SELECTED_CAL_NOT_EXIST;
                }
                calA = (RFCalibrator)commParam.ChannelComponents.TrCalibrator;
                // Accepts only FOUR_PORT, whereas type D also accepts ONE_PORT_S22 and
                // PARTIAL_4_PORT.
                if (calA.ExistingCal.CalType != CalType.FOUR_PORT)
                {
                    return NtwkExtractionStatus.CAL_NOT_CORRECT;
                }
                IRFCalCoefficientCollection calCollA = calA.CoefficientsCollection;
                List<double> freqList = calCollA.FrequencyList;
                int numChan = (int)CommonRFStructures.ChanNum;

                IS4PData XFile = ConstructS4PFile(freqList);
                IMTS2PData pXFile = new MTS2PData(freqList);
                IMTS2PData pYFile = new MTS2PData(freqList);
                IMTS2PData pZFile = new MTS2PData(freqList);
                IMTS2PData pWFile = new MTS2PData(freqList);
                if (BaseCal == null)
                {
                    BaseCal = CalFactory.orderCal(SysCtrl.NIVNAModel);
                }
                try
                {
                    ZeroMatchTerms = zeroMatch;
                    CommonRFStructures.BaseCal.NetworkExtraction_TypeF(XFile, pXFile, pYFile, pZFile, pWFile, length1, length2);
                    lastTypePerformed = NtwkExtractionType.TYPE_F;
                    pXFile.writes2pfile(1, CommonRFStructures.SysCtrl.SystemPath.TempPath + @"ntwkExtractPX.s2p");
                    pYFile.writes2pfile(1, CommonRFStructures.SysCtrl.SystemPath.TempPath + @"ntwkExtractPY.s2p");
                    // As in type E, pZFile goes to the PW file and pWFile to the PZ file.
                    pZFile.writes2pfile(1, CommonRFStructures.SysCtrl.SystemPath.TempPath + @"ntwkExtractPW.s2p");
                    pWFile.writes2pfile(1, CommonRFStructures.SysCtrl.SystemPath.TempPath + @"ntwkExtractPZ.s2p");
                    fileExist = true;   //Set flag so it allows user to save.
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in calling BaseCal.NetworkExtraction", ex);
                    ret = NtwkExtractionStatus.NTWK_EXTRACT_FAILED;
                }

            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Ntwkextraction typeD.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;
        }
        #region TYPE G

        /// <summary>
        /// Rejects the pairs PORT23, PORT24, PORT34 and PORT35. Every other TransmissionPort value
        /// passes, including PORT12, PORT13, PORT14 and NONE.
        /// </summary>
        private bool ValidateTypeGPortSelection(TransmissionPort p)
        {
            bool ret = true;
            switch(p)
            {
                case TransmissionPort.PORT23:
                case TransmissionPort.PORT24:
                case TransmissionPort.PORT34:
                case TransmissionPort.PORT35:
                    ret = false;
                    break;
                default:
                    ret = true;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Runs type G. It needs an active FOUR_PORT calibration with a good status and an accepted
        /// port. The port is split into portX and portY, and BaseCal produces two four-port outputs
        /// from the sixteen-term measured data, written as PX and PY .s4p files.
        /// </summary>
        public NtwkExtractionStatus PerformTypeGExtraction(bool zeroMatch, double length, TransmissionPort port)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            try
            {
                RFCalibrator calA = null;
                if (!commParam.ChannelComponents.TrCalibrator.CalExist || !commParam.ChannelComponents.TrCalibrator.CalStatus)
                {
                    return NtwkExtractionStatus.SELECTED_CAL_NOT_EXIST;
                }
                calA = (RFCalibrator)commParam.ChannelComponents.TrCalibrator;
                if (calA.ExistingCal.CalType != CalType.FOUR_PORT)
                {
                    return NtwkExtractionStatus.CAL_NOT_CORRECT;
                }
                if (!ValidateTypeGPortSelection(port))
                {
                    return NtwkExtractionStatus.INPUT_PORT_INVALID;
                }
                IRFCalCoefficientCollection calCollA = calA.CoefficientsCollection;
                List<double> freqList = calCollA.FrequencyList;
                int numChan = (int)CommonRFStructures.ChanNum;

                IS4PData XFile = ConstructS4PFile(freqList);
                IS4PData pXFile = new MTS4PData(freqList);
                IS4PData pYFile = new MTS4PData(freqList);
                // Writes directly into the portX and portY fields, so PortX, PortY and
                // SelectedPort show this pair afterwards, even if BaseCal then fails.
                HelperFunctions.GetPortEnumPairFromTransmissionPort(ref portX, ref portY, port);
                if (BaseCal == null)
                {
                    BaseCal = CalFactory.orderCal(SysCtrl.NIVNAModel);
                }
                

                try
                {
                    ZeroMatchTerms = zeroMatch;
                    CommonRFStructures.BaseCal.NetworkExtraction_TypeG(XFile, pXFile, pYFile);
                    lastTypePerformed = NtwkExtractionType.TYPE_G;
                    // Four-port outputs are written with WriteFile and the .s4p extension. Saving
                    // them needs SaveS4PFiles, because the .s2p save methods look for .s2p names.
                    pXFile.WriteFile(1, SysCtrl.SystemPath.TempPath + @"ntwkExtractPX.s4p");
                    pYFile.WriteFile(1, SysCtrl.SystemPath.TempPath + @"ntwkExtractPY.s4p");
                    
                    fileExist = true;   //Set flag so it allows user to save.
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in calling BaseCal.NetworkExtraction", ex);
                    ret = NtwkExtractionStatus.NTWK_EXTRACT_FAILED;
                }

            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Ntwkextraction typeD.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;
        }

        #endregion

        /// <summary>
        /// Runs type A and then saves. It clears fileExist, extracts, and copies the single PX file
        /// only when the extraction returned CAL_VALID_PROCEED.
        /// </summary>
        public NtwkExtractionStatus PerformTypeAExtraction(string innerFile, string outerFile, PortNumberEnum calAPort, PortNumberEnum calBPort, double length, string pXS2PFilePath)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            fileExist = false;
            try
            {
                ret = PerformTypeAExtraction(innerFile, outerFile, calAPort, calBPort, length);
                if (ret != NtwkExtractionStatus.CAL_VALID_PROCEED)
                {
                    return ret;
                }
                ret = SaveS2PFile(pXS2PFilePath);
            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in NetworkExtraction Type A.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;
        }

        /// <summary>
        /// Follows the same extract-then-save pattern for type B, saving one file.
        /// </summary>
        public NtwkExtractionStatus PerformTypeBExtraction(string innerFile, string outerFile, PortNumberEnum port1, double length, string pXS2PFilePath)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            fileExist = false;
            try
            {
                ret = PerformTypeBExtraction(innerFile, outerFile, port1, length);
                if (ret != NtwkExtractionStatus.CAL_VALID_PROCEED)
                {
                    return ret;
                }
                ret = SaveS2PFile(pXS2PFilePath);
            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in NetworkExtraction Type B.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;
        }
        
        /// <summary>
        /// Runs type C and saves to two paths. FREQ_NOT_MATCH or any other status besides
        /// CAL_VALID_PROCEED returns before saving.
        /// </summary>
        public NtwkExtractionStatus PerformTypeCExtraction(string innerFile, string outerFile, TransmissionPort selectedPort, string pXS2PFilePath, string pYS2PFilePath)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            fileExist = false;
            try
            {
                ret = PerformTypeCExtraction(innerFile, outerFile, selectedPort);
                if (ret != NtwkExtractionStatus.CAL_VALID_PROCEED)
                {
                    return ret;
                }
                ret = SaveS2PFiles(pXS2PFilePath, pYS2PFilePath);
            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in NetworkExtraction Type C.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;
        }
        
        /// <summary>
        /// Runs type D and saves to two paths. Type D does not go through setup, so it never clears
        /// fileExist itself; clearing it here means that if type D fails, a later direct save
        /// throws instead of copying files left by an earlier run.
        /// </summary>
        public NtwkExtractionStatus PerformTypeDExtraction(bool zeroMatch, double length, TransmissionPort selectedPort, string s2pFile1, string s2pFile2)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            fileExist = false;
            try
            {
                ret = PerformTypeDExtraction(zeroMatch, length, selectedPort);
                if (ret != NtwkExtractionStatus.CAL_VALID_PROCEED)
                {
                    return ret;
                }
                ret = SaveS2PFiles(s2pFile1, s2pFile2);
            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in NetworkExtraction Type D.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;
        }
        
        /// <summary>
        /// Runs type E and saves to four paths. A frequency mismatch returns FREQ_NOT_MATCH here
        /// without saving.
        /// </summary>
        public NtwkExtractionStatus PerformTypeEExtraction(string innerFile, string outerFile, 
            double length1, double length2, double lenght3, double lenght4, 
            string s2pFile1, string s2pFile2, string s2pFile3, string s2pFile4)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            fileExist = false;
            try
            {
                ret = PerformTypeEExtraction(innerFile, outerFile, length1, length2, lenght3, lenght4);
                if (ret != NtwkExtractionStatus.CAL_VALID_PROCEED)
                {
                    return ret;
                }
                ret = SaveS2PFiles(s2pFile1, s2pFile2, s2pFile3, s2pFile4);
            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in NetworkExtraction.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;
        }
        /// <summary>
        /// Runs type F and saves to four paths in PX, PY, PW, PZ order.
        /// </summary>
        public NtwkExtractionStatus PerformTypeFExtraction(bool zeroMatch, double length1, double length2, string s2pFile1, string s2pFile2, string s2pFile3, string s2pFile4)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            fileExist = false;
            try
            {
                ret = PerformTypeFExtraction(zeroMatch, length1, length2);
                if (ret != NtwkExtractionStatus.CAL_VALID_PROCEED)
                {
                    return ret;
                }
                ret = SaveS2PFiles(s2pFile1, s2pFile2, s2pFile3, s2pFile4);
            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in NetworkExtraction type F.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;
        }

        
        /// <summary>
        /// Runs type G and saves its two .s4p outputs through SaveS4PFiles.
        /// </summary>
        public NtwkExtractionStatus PerformTypeGExtraction(bool zeroMatch, double length, TransmissionPort portSelected, string s4pFile1, string s4pFile2)
        {
            NtwkExtractionStatus ret = NtwkExtractionStatus.CAL_VALID_PROCEED;
            fileExist = false;
            try
            {
                ret = PerformTypeGExtraction(zeroMatch, length, portSelected);
                if (ret != NtwkExtractionStatus.CAL_VALID_PROCEED)
                {
                    return ret;
                }
                ret = SaveS4PFiles(s4pFile1, s4pFile2);
            }
            catch (VNAArgumentException vaex)
            {
                throw vaex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in NetworkExtraction Type G.", ex);
                ret = NtwkExtractionStatus.FAILED;
            }
            return ret;
        }
      
        #endregion

    }

}
