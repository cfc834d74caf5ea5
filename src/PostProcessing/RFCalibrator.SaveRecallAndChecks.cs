/*
 * Saves and recalls a channel's RF calibration through serialized files, builds a new calibration
 * from two stored cal archives by manual adapter removal or cal merge, and answers progress
 * queries about which calibration measurements are done. RecallCal and SaveCal go through
 * SerializerDeserializerFilesHandler. Adapter removal and merge unzip both inputs into fixed
 * "File1" and "File2" folders under the serialization path and pass the extracted XML paths to the
 * ManualAdapterRemoval or CalMerge helper. They then copy the first file's cal parameters into
 * ExistingCal with AssignExistingCal, recall the base cal, commit the application and delete both
 * folders. The progress checks compare per-port "complete" bit fields against "needed" bit fields.
 */
namespace VallaLio.Impl.PostProcessing {
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using ObneTec;
    using ObneTec.VNAException;
    using ObneTec.MTEnum;
    using ObneTec.Sweep;
    using ObneTec.PostProcessing;
    using VallaLio.Impl.PostProcessing.Calibration;

    internal partial class RFCalibrator : PostProcessingControlBase, IRFCalibrator, IIPostProcessingControl,
        IIRFCalibratorCalAction, ISerializable, IDisposable {

        #region IRFCalibrator Members
        /// <summary>
        /// Recalls the calibration from the given file. The file containing the cal is an XML file.
        /// PLEASE NOTE THAT DO NOT modify anything of the XML file. 
        /// Any change could potentially result in unforeseen behavior or error.
        /// </summary>
        /// <param name="pathName">Caution must be taken to ensure that the name of the filePath contains no prohibited characters,
        /// such as <, >, /, \, | or ?.</param>
        /// <exception cref="VNAArgumentException">the file given by pathName does not exist.</exception>
        public void RecallCal(string pathName) {
            // Only VNAArgumentOutOfRangeException and VNAArgumentException pass straight through.
            // Any other exception is logged, shown to the client as an error message and rethrown.
            try {
                // The lock covers only the file check, the deserialization and the hybrid reset.
                // The action flag, the commit and the embedding save run after it is released.
                lock (this) {
                    if (File.Exists(pathName)) {
                        // Correction is switched off before the calibrator is overwritten from the
                        // file. This method does not set CalStatus back to true itself.
                        if (CalStatus) {
                            CalStatus = false;
                        }
                        // inRecallCalSetup is raised for the whole deserialization. It is cleared
                        // both in the generic catch and in the finally, so it never outlives the
                        // call.
                        inRecallCalSetup = true;
                        // The serializer is bound to the given path, and the deserialize call
                        // fills this same instance in place rather than returning a new
                        // calibrator.
                        BinarySerializer<RFCalibrator> bs = new BinarySerializer<RFCalibrator>(pathName);
                        SerializerDeserializerFilesHandler.DeserializeChannelRFCalibrator(
                            bs, this, pathName, true, SysCtrl);

                        // A recalled cal leaves hybrid cal mode. When a hybrid cal object exists,
                        // its CanMeasureThru is also reset through a cast to the concrete
                        // HybridCal class.
                        if (inHybridCal) {
                            inHybridCal = false;

                            if (hybridCal != null) {
                                (HybridCal as HybridCal).CanMeasureThru = false;
                            }
                        }
                    } else {
                        // A missing file raises this exception, which the matching catch below
                        // rethrows without logging or a display message.
                        throw new VNAArgumentException(ExceptionEnum.ReadFileError, "File does not exist.", "Invalid file");
                    }
                }

                // The LocalPassThru flag is set before the commit so it is on while the recalled
                // setup is committed.
                ActionClass.ActionFlag.SetOn(Impl.ActionClass.ActionBitField.Flag.LocalPassThru);
                // Commit persists the channel's current application with the recalled calibration.
                SysCtrl.ChannelCollection[ChanNum].CurrentApplication.Commit();
                //Save network for port map change
                if (ChannelComponents.EmbeddingDeembedding != null) {
                    // This runs only when an embedding/de-embedding component is attached to the
                    // channel; otherwise the step is skipped.
                    ChannelComponents.EmbeddingDeembedding.SaveNewCal();
                }
            }
            catch (VNAArgumentOutOfRangeException vaexof) {
                // Rethrown unchanged, so the logging and display message of the generic catch do
                // not apply to these argument errors.
                throw vaexof;
            }
            catch (VNAArgumentException vaex) {
                throw vaex;
            }
            catch (Exception ex) {
                // The flag is cleared here before logging, and again in the finally.
                inRecallCalSetup = false;
                // Errors other than VNA argument exceptions are logged and then also reported to
                // the client as a display message.
                MtELWrapper.WriteErrorToEventLog("Error in RecallCal", ex);
                ChannelComponents.InformClientOfDisplayMessage("Error in Recalling Cal.", DisplayInfoType.Error);
                throw ex;
            }
            finally {
                // The finally runs on success and on every exception. CheckAllowThruUpdateEvent is
                // raised with true, the channel number and the application name, whether or not
                // the recall worked.
                inRecallCalSetup = false;
                if (CheckAllowThruUpdateEvent != null) {
                    CheckAllowThruUpdateEvent(this, new ThreeParamEventArgs<bool>(true, ChanNum, AppName));
                }
            }
        }

        /// <summary>
        /// This method saves the calibration. It copies the channel RFCalibrator.xml file into a user defined out file.
        /// </summary>
        /// <param name="fileName">the target path the cal is to save into</param>
        public void SaveCal(string fileName) {
            try {
                // The source path is built from the XML folder constant, the channel number and
                // "RFCalibrator.xml". For channel 2 this is XmlfilePath + "2RFCalibrator.xml".
                string XmlfilePath = IntMTConstants.XMLfilePath;
                // SaveCal writes the channel's serialized file afresh and copies it, so the saved
                // cal is the one the channel holds now.
                SerializeRFCal();
                string sourcePath = XmlfilePath + ChanNum + "RFCalibrator.xml";
                // The copy overwrites nothing in the channel's own file; only the target path
                // receives the data.
                SerializerDeserializerFilesHandler.CopyFile(sourcePath, fileName);
            }
            catch (Exception ex) {
                // A failure in either serializing or copying is logged and rethrown to the caller.
                MtELWrapper.WriteErrorToEventLog("Error in SaveCal", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Check at any give to see if thru update is allowed (no need to do a new full cal session)
        /// </summary>
        /// <returns></returns>
        public bool AllowThruUpdate() {
            // True only when all of these hold: a cal exists, ExistingCal is set, the cal was
            // taken with the channel's current sweep type, and RequireThruRecip reports that its
            // cal type needs a thru/reciprocal step. A cal stored with one sweep type gives false
            // once the channel moves to another sweep type.
            return (CalExist && ExistingCal != null && ExistingCal.CalSweepType == ChannelSweepType && 
                RFCalibratorHelper.RequireThruRecip(ExistingCal.CalType));
        }
        #endregion

        #region IPostProcessingControl Members
        /// <summary>
        /// This property returns an instance of IManualAdapterRemoval class. See further description in IManualAdapterRemoval.
        /// </summary>
        public IManualAdapterRemoval ManualAdapterRemoval {
            get {
                // Returns the stored helper as is; it may be null if none was assigned.
                return manualAdapterRemoval;
            }
            internal set {
                // Only this assembly can replace the helper. PerformManualAdapterRemoval casts
                // this field to the concrete ManualAdapterRemoval class and reads its
                // SelectedPort.
                manualAdapterRemoval = value;
            }
        }

        /// <summary>
        /// This property returns an instance of ICalMerge class. See further description in ICalMerge.
        /// </summary>
        public ICalMerge CalMerge {
            get {
                return calMerge;
            }
            internal set {
                // PerformCalMerge reaches this field through an as-cast to Calibration.CalMerge to
                // call Perform.
                calMerge = value;
            }
        }

        /// <summary>
        /// This property returns an instance of INetworkExtraction class. See further description in INetworkExtraction.
        /// </summary>
        public INetworkExtraction NtwkExtraction {
            get {
                return ntwkExtraction;
            }
            internal set {
                ntwkExtraction = value;
            }
        }

        /// <summary>
        /// This property returns an instance of IFlexCal class. See further description in IFlexCal.
        /// </summary>
        public IFlexCal FlexibleCal {
            get {
                return flexCal;
            }
            internal set {
                flexCal = value;
            }
        }

        /// <summary>
        /// This property returns an instance of IHybridCal class. See further description in IHybridCal.
        /// </summary>
        public IHybridCal HybridCal {
            get {
                return hybridCal;
            }
            internal set {
                // RecallCal casts this property to the concrete HybridCal class to reset
                // CanMeasureThru.
                hybridCal = value;
            }
        }

        /// <summary>
        /// Assign from given rf cal
        /// </summary>
        private void AssignExistingCal(RFCalibrator cal, bool assignFreqList) {
            ((ExistingCal as IICommonRFCalParamAccess)).CalMethod = cal.ExistingCal.CalMethod;
            ((ExistingCal as IICommonRFCalParamAccess)).CalType = cal.ExistingCal.CalType;
            ((ExistingCal as IICommonRFCalParamAccess)).CalPoints = cal.ExistingCal.CalPoints;
            ((ExistingCal as IICommonRFCalParamAccess)).RefImpedance = cal.ExistingCal.RefImpedance;
            ((ExistingCal as IICommonRFCalParamAccess)).LineType = cal.ExistingCal.LineType;
            ((ExistingCal as IICommonRFCalParamAccess)).StartFrequency = cal.ExistingCal.StartFrequency;
            ((ExistingCal as IICommonRFCalParamAccess)).StopFrequency = cal.ExistingCal.StopFrequency;
            ((ExistingCal as IICommonRFCalParamAccess)).CwFrequency = cal.ExistingCal.CwFrequency;
            ((ExistingCal as IICommonRFCalParamAccess)).CwMode = cal.ExistingCal.CwMode;
            ((ExistingCal as IICommonRFCalParamAccess)).CalSweepType = cal.ExistingCal.CalSweepType;
            ((ExistingCal as IICommonRFCalParamAccess)).RcvrConfig = cal.ExistingCal.RcvrConfig;
            // The fields above are written through the IICommonRFCalParamAccess cast. The
            // waveguide cut-off and dielectric are set on the WaveGuideParams object directly.
            // Every value is taken from the source calibrator's ExistingCal.
            ExistingCal.WaveGuideParams.CutOffFrequency = cal.ExistingCal.WaveGuideParams.CutOffFrequency;
            ExistingCal.WaveGuideParams.Dielectric = cal.ExistingCal.WaveGuideParams.Dielectric;
            // Adapter removal passes true so the coefficient collection rebuilds its frequency
            // list from the source's point count and list. Merge passes false because it copies a
            // merged collection in afterwards.
            if (assignFreqList) {
                List<double> freqList = null;

                freqList = cal.CoefficientsCollection.FrequencyList;
                ((CoefficientsCollection as RFCalCoefficientCollection)).CreateFreqList(
                    cal.ExistingCal.CalPoints, freqList);
            }
        }

        /// <summary>
        /// Get an instance of RFCalibrator from filepath.
        /// </summary>
        private RFCalibrator GetRFCalibrator(string pathName) {
            // Deserializes a separate RFCalibrator from an extracted XML file. It is used only to
            // read the first input's cal parameters in adapter removal and merge.
            return SerializerDeserializerFilesHandler.GetRFCalibrator(pathName);
        }
        #endregion

        #region IIPostProcessingControl Members
        /// <summary>
        /// once it performs adapter removal, generate cal will be false
        /// </summary>
        internal IManualAdapterRemovalMsg PerformManualAdapterRemoval(string adapterPortXPathName,
            string adaptorPortYPathName, double electricalLength, bool withSelectedPort, TransmissionPort selectedPort) {
            // retResult stays null until the state check or the helper sets it. The outer catch
            // uses that to decide whether to replace it.
            IManualAdapterRemovalMsg retResult = null;
            // The fixed folder names mean every call unpacks into, and finally deletes, the same
            // two directories.
            string filedirPortX = SysCtrl.SystemPath.SerializationPath + "File1"; 
            string filedirPortY = SysCtrl.SystemPath.SerializationPath + "File2";
            // Each archive is expected to hold ChRFCalibrator.xml at its top level; these paths
            // are what the helper and GetRFCalibrator read.
            string XmlRFCalFileFilePathX = filedirPortX + @"\ChRFCalibrator.xml";
            string XmlRFCalFileFilePathY = filedirPortY + @"\ChRFCalibrator.xml";

            try {
                // inCalOptions marks the channel as busy with a cal option until the finally
                // clears it.
                inCalOptions = true;

                // In the RF cal state the call is refused with a WrongState result and a warning.
                // The thrown exception is caught by the outer catch, so the result is returned
                // rather than thrown.
                if (InRFCalState) {
                    retResult = new ManualAdapterRemovalMsg(PortNumberEnum.Unused, CalFilesErrorEnum.WrongState);
                    ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Not allow at to do cal merge at this point, currently already in RF state.", DisplayInfoType.Warning);
                    throw new VNAArgumentException(ExceptionEnum.InvalidOperation, "Not allow at this point, currently already in RF state.", "Not Allowed.");
                }
                // For Net_Ana_3.2 new calibrator base cal
                if (BaseCal == null) {
                    // A base cal is created when none exists yet.
                    commonRFCalAcces.InitializeBaseCal();
                }
                else if (BaseCal.calMethod != CalMethod) {
                    // When the base cal's method differs from the current one, the current method
                    // is forced to MethodThru before the base cal is rebuilt.
                    if (CalMethod != CalMethod.MethodThru) {
                        // Force to new 
                        CalMethod = CalMethod.MethodThru;
                    }
                    commonRFCalAcces.InitializeBaseCal();
                }

                try {
                    // Port X's archive is unpacked first and then port Y's. A failure in either
                    // one skips the removal and reaches the outer catch.
                    SerializerDeserializerFilesHandler.UnzipToPredefineFolder(adapterPortXPathName, filedirPortX);
                    SerializerDeserializerFilesHandler.UnzipToPredefineFolder(adaptorPortYPathName, filedirPortY);

                   
                    // withSelectedPort picks the helper overload that takes a selected port. The
                    // three-argument public overload passes false and TransmissionPort.Unused.
                    if (withSelectedPort) {
                        retResult = ((ManualAdapterRemoval)manualAdapterRemoval).PerformAdapterRemoval(adapterPortXPathName, adaptorPortYPathName,
                            XmlRFCalFileFilePathX, XmlRFCalFileFilePathY, electricalLength, selectedPort);
                    }
                    else {
                        retResult = ((ManualAdapterRemoval)manualAdapterRemoval).PerformAdapterRemoval(adapterPortXPathName, adaptorPortYPathName,
                            XmlRFCalFileFilePathX, XmlRFCalFileFilePathY, electricalLength);
                    }

                }
                catch (VNAArgumentException vaex) {
                    // The rethrown VNAArgumentException is caught by the outer catch below, logged
                    // and turned into a result, so this method never lets it escape.
                    throw vaex;
                }

                // A failure before retResult is assigned, or while the removed cal is applied,
                // is caught and logged below and reported as FILE_NOT_FOUND on PORT_A.
                if (retResult.ErrorCode == CalFilesErrorEnum.NoError) {
                    // On success the channel becomes a twelve-term cal, whatever cal type it had
                    // before.
                    CalType = CalType.eTwelveTerm;

                    // Cal parameters come from port X's extracted calibrator. Start, stop, points
                    // and sweep type therefore follow the first file, and the frequency list is
                    // rebuilt because true is passed.
                    RFCalibrator rfCal = GetRFCalibrator(XmlRFCalFileFilePathX);
                    // CalExist and CalStatus are set before the cal lists and base cal are
                    // prepared, so those steps see an existing, active cal.
                    CalExist = true;
                    CalStatus = true;
                    AssignExistingCal(rfCal, true);
                    // Cal lists are generated for twelve-term using the helper's SelectedPort,
                    // converted from a transmission port to a cal port.
                    commonRFCalAcces.GenerateCalLists(CalType.eTwelveTerm, HelperFunctions.ConvertTransmissionPortToCalPort(manualAdapterRemoval.SelectedPort));
                    // The base cal is recalled before the commit so the saved application includes
                    // it.
                    RecallBaseCal();

                    // Save all.
                    SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.Commit();
                }
            }
            catch (Exception ex) {
                // e.g.File name wrong
                MtELWrapper.WriteErrorToEventLog("Error in PerformManualAdapterRemoval", ex);
                // A result that already carries an error code is kept. For example, the WrongState
                // result from the RF-state check passes this test unchanged, so the caller sees
                // WrongState rather than FILE_NOT_FOUND.
                if (retResult == null || retResult.ErrorCode == CalFilesErrorEnum.NoError) {
                    retResult = new ManualAdapterRemovalMsg(PortNumberEnum.PORT_A, CalFilesErrorEnum.FILE_NOT_FOUND);
                }
            }
            finally {
                // Both extracted folders are deleted recursively on every path. Directory.Exists
                // guards the cases where nothing was unpacked.
                if (Directory.Exists(filedirPortX)) {
                    Directory.Delete(filedirPortX, true);
                }
                if (Directory.Exists(filedirPortY)) {
                    Directory.Delete(filedirPortY, true);
                }
                // Cleared last, after cleanup, on success and on failure alike.
                inCalOptions = false;
            }
            return retResult;
        }

        /// <summary>
        /// Internal use only, support method for script file to do manual adapter removal
        /// </summary>
        /// <param name="adapterOnPortXPathName"></param>
        /// <param name="adaptorOnPortYPathName"></param>
        /// <param name="electricalLength"></param>
        /// <param name="portSelected"></param>
        /// <returns></returns>
        public IManualAdapterRemovalMsg PerformManualAdapterRemoval(string adapterOnPortXPathName,
            string adaptorOnPortYPathName, double electricalLength, TransmissionPort portSelected) {

            // This public overload always uses the selected-port path of the internal method.
            return PerformManualAdapterRemoval(adapterOnPortXPathName, adaptorOnPortYPathName, electricalLength, true, portSelected);
        }

        /// <summary>
        /// Internal use only, support method for script file to do manual adapter removal
        /// </summary>
        /// <param name="adapterPortXPathName"></param>
        /// <param name="adaptorPortYPathName"></param>
        /// <param name="electricalLength"></param>
        /// <returns></returns>
        public IManualAdapterRemovalMsg PerformManualAdapterRemoval(string adapterPortXPathName,
            string adaptorPortYPathName, double electricalLength) {

            // This public overload runs the removal without a selected port.
            return PerformManualAdapterRemoval(adapterPortXPathName, adaptorPortYPathName, electricalLength,
                false, TransmissionPort.Unused);
        }

        /// <summary>
        /// Returns to the previous calibration method when the current calibration method is an IF auto cal.
        /// </summary>
        public void AssignPrevCalMethodIfNeedTo() {
            // Only an IF auto cal method is replaced by the previous method; any other method
            // stays as it is.
            if (CheckIFAutocal(CalMethod)) {
                SetCalMethodToPrev();
            }
        }

        /// <summary>
        /// Sets the correct settings to the current port 0 channel from the sessions channel (chan).
        /// </summary>
        /// <param name="chan"></param>
        private void SetChannelSetup(IChannel chan) {
            // The IFBW is compared against the averaging control's value, but it is written
            // through the system channel collection. It is written only when the two differ.
            if (ChannelComponents.AveragingControl.IFBWVal != chan.TransmisionReflection.IFBWVal) {
                SysCtrl.ChannelCollection[ChanNum].TransmisionReflection.IFBWVal = chan.TransmisionReflection.IFBWVal;
            }
            // Averaging factor, on state and type are copied from the session channel every time,
            // without comparison.
            IAveraging avg = ChannelComponents.AveragingControl;
            IAveraging sesAvg = chan.TransmisionReflection.Averaging;
            avg.AveragingFactor = sesAvg.AveragingFactor;
            avg.AveragingIsOn = sesAvg.AveragingIsOn;
            avg.Type = sesAvg.Type;
            // Each port of this channel takes source power and slope from the session channel's
            // port with the same PortNum. The session channel must therefore hold every port
            // number this channel has.
            foreach (IPortPower port in ChannelComponents.LinearFrequencySweep.PortPowerCollection) {
                port.SourcePower = chan.TransmisionReflection.LinearFrequencySweep.PortPowerCollection[port.PortNum].SourcePower;
                port.Slope = chan.TransmisionReflection.LinearFrequencySweep.PortPowerCollection[port.PortNum].Slope;
            }
            // The power coupling setting is copied after the per-port values.
            ChannelComponents.LinearFrequencySweep.PortPowerCollection.CouplePwrItems =
                chan.TransmisionReflection.LinearFrequencySweep.PortPowerCollection.CouplePwrItems;
        }

        /// <summary>
        /// Copies IFBW, averaging factor and port A/B source power from a stored channel into the
        /// first frequency-based segment of this channel. The source of each value is chosen by the
        /// stored channel's sweep type.
        /// </summary>
        private void SetChannelSetupForSegSweep(IChannel chan) {
            try {
                IFreqBasedSegmentedSweep fbss = ChannelComponents.LinearSegmentedSweep.FreqBased;
                // These defaults stay at zero only if a case below does not overwrite them. Every
                // case sets all four values, except that the default case can leave aveFactor at
                // 0.
                int aveFactor = 0;
                float srcPwrPort1 = 0f;
                float srcPwrPort2 = 0f;
                double ifbw = 0;
                switch (chan.CurrentApplication.SweepType) {
                    case SweepTypeEnum.Segmented: {
                        // For a frequency-based segmented sweep the values are taken from its
                        // first segment only.
                        aveFactor = chan.TransmisionReflection.LinearSegmentedSweep.FreqBased[0].AveragingFactor;
                        srcPwrPort1 = chan.TransmisionReflection.LinearSegmentedSweep.FreqBased[0].PowerCollections[PortNumberEnum.PortNumA].SrcPower;
                        srcPwrPort2 = chan.TransmisionReflection.LinearSegmentedSweep.FreqBased[0].PowerCollections[PortNumberEnum.PortNumB].SrcPower;
                        ifbw = chan.TransmisionReflection.LinearSegmentedSweep.FreqBased[0].SegmentIFBW;
                        break;
                    }
                    case SweepTypeEnum.SegmentedIndexBased: {
                        // For an index-based segmented sweep the values are likewise taken from
                        // its first segment only.
                        aveFactor = chan.TransmisionReflection.LinearSegmentedSweep.IndexBased[0].AveragingFactor;
                        srcPwrPort1 = chan.TransmisionReflection.LinearSegmentedSweep.IndexBased[0].PowerCollections[PortNumberEnum.PortNumA].SrcPower;
                        srcPwrPort2 = chan.TransmisionReflection.LinearSegmentedSweep.IndexBased[0].PowerCollections[PortNumberEnum.PortNumB].SrcPower;
                        ifbw = chan.TransmisionReflection.LinearSegmentedSweep.IndexBased[0].SegmentIFBW;
                        break;
                    }
                    default: {
                        // Other sweep types copy the averaging factor only when averaging is on
                        // and of sweep type. With averaging off, or of another type, the segment
                        // gets factor 0.
                        if (chan.TransmisionReflection.Averaging.AveragingIsOn &&
                            chan.TransmisionReflection.Averaging.Type == AveragingTypeEnum.Sweep) {
                            aveFactor = chan.TransmisionReflection.Averaging.AveragingFactor;
                        }
                        else {
                            aveFactor = 0;
                        }
                        ifbw = chan.TransmisionReflection.IFBWVal;
                        // Power and iterative sweeps supply each port's power-sweep start power.
                        // All remaining types supply the frequency sweep's source power.
                        if (chan.CurrentApplication.SweepType == SweepTypeEnum.Power ||
                            chan.CurrentApplication.SweepType == SweepTypeEnum.Iterative) {
                            srcPwrPort1 = chan.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[PortNumberEnum.PortNumA].StartPower;
                            srcPwrPort2 = chan.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[PortNumberEnum.PortNumB].StartPower;
                        }
                        else {
                            srcPwrPort1 = chan.TransmisionReflection.LinearFrequencySweep.PortPowerCollection[PortNumberEnum.PortNumA].SourcePower;
                            srcPwrPort2 = chan.TransmisionReflection.LinearFrequencySweep.PortPowerCollection[PortNumberEnum.PortNumB].SourcePower;
                        }
                        break;
                    }
                }
                // Only segment 0 is written; any further segments keep their settings.
                fbss[0].SegmentIFBW = ifbw;
                fbss[0].AveragingFactor = aveFactor;
                fbss[0].PowerCollections[PortNumberEnum.PortNumA].SrcPower = srcPwrPort1;
                fbss[0].PowerCollections[PortNumberEnum.PortNumB].SrcPower = srcPwrPort2;
            }
            catch (Exception ex) {
                // Exceptions are logged and not rethrown. The caller continues, and segment 0 may
                // be left partly or not at all updated.
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetchannelSetupForSegSweep.", ex);
            }
        }

        /// <summary>
        /// Merges two stored cal archives into one segmented-sweep cal. Missing files and merge
        /// failures are returned as error codes, while VNAArgumentExceptions are collected into
        /// excepMsg and rethrown from the finally as a single VNAArgumentException.
        /// </summary>
        public CalFilesErrorEnum PerformCalMerge(string firstFilePathName, string secondFilePathName) {
            // A non-empty excepMsg at the end makes the finally throw instead of returning
            // retResult.
            string excepMsg = string.Empty;
            CalFilesErrorEnum retResult = CalFilesErrorEnum.NoError;
            string filedirPortX = SysCtrl.SystemPath.SerializationPath  + "File1";
            string filedirPortY = SysCtrl.SystemPath.SerializationPath  + "File2";
            string XmlRFCalFileFilePathX = filedirPortX + @"\ChRFCalibrator.xml";
            string XmlRFCalFileFilePathY = filedirPortY + @"\ChRFCalibrator.xml";

            try {
                // inCalOptions stays set for the whole merge. The finally clears it on both the
                // throwing and the returning path.
                inCalOptions = true;
                // In the RF cal state retResult is set to WrongState, but the thrown exception
                // reaches the outer catch, which stores its message. The finally then throws, so
                // WrongState is never returned.
                if (InRFCalState) {
                    retResult = CalFilesErrorEnum.WrongState;
                    ChannelComponents.InformClientOfDisplayMessage(ChanNum, "Not allow at to do cal merge at this point, currently already in RF state.", DisplayInfoType.Warning);
                    throw new VNAArgumentException(ExceptionEnum.InvalidOperation, "Not allow at this point, currently already in RF state.", "Not Allowed.");
                }
                // For Net_Ana_3.2 new calibrator base cal
                if (BaseCal == null) {
                    // Unlike adapter removal, the merge does not force CalMethod to MethodThru; it
                    // only rebuilds the base cal.
                    CommonRFAccess.InitializeBaseCal();
                }
                else if (BaseCal.calMethod != CalMethod) {
                    CommonRFAccess.InitializeBaseCal();
                }
                // A fresh coefficient collection receives the merged data through the ref
                // parameter of Perform.
                IRFCalCoefficientCollection calCollection = new RFCalCoefficientCollection(ChanNum);
                CalType mergedCalType = CalType.eTwelveTerm;
                // The previous correction state is kept so it can be restored if the merge fails.
                bool oldCalStatus = CalStatus;
                // InRFCalState is raised for the merge itself.
                InRFCalState = true;

                try {
                    // Both file checks always run. When both files are missing, the second
                    // assignment wins and FILE_NONEXIST is returned.
                    if (!SerializerDeserializerFilesHandler.CheckFileExist(firstFilePathName)) {
                        retResult = CalFilesErrorEnum.MergeFirstFileNotExist;
                    }
                    if (!SerializerDeserializerFilesHandler.CheckFileExist(secondFilePathName)) {
                        retResult = CalFilesErrorEnum.FILE_NONEXIST;
                    }
                    if (retResult == CalFilesErrorEnum.NoError) {
                        try {
                            // The archives are unpacked into fixed folders only after both files
                            // were found to exist.
                            SerializerDeserializerFilesHandler.UnzipToPredefineFolder(firstFilePathName, filedirPortX);
                            SerializerDeserializerFilesHandler.UnzipToPredefineFolder(secondFilePathName, filedirPortY);
                            // Perform fills calCollection and mergedCalType and returns the error
                            // code that decides the branch below.
                            retResult = (calMerge as Calibration.CalMerge).Perform(firstFilePathName, secondFilePathName,
                                XmlRFCalFileFilePathX, XmlRFCalFileFilePathY, ref calCollection, ref mergedCalType);
                        } catch (VNAArgumentException vaex) {
                            // A VNAArgumentException from unpacking or merging is reported as
                            // MergeFirstFileNotExist. Its message is also stored, so the finally
                            // throws in this case.
                            retResult = CalFilesErrorEnum.MergeFirstFileNotExist;
                            excepMsg = vaex.Message;
                        }
                    }
             
                    // InRFCalState is set back to false before the result is examined, so the
                    // channel leaves the RF cal state on both the success and the failure path;
                    // the catch-all below does the same when an exception escapes first.
                    InRFCalState = false;
                    if (retResult == CalFilesErrorEnum.NoError) {
                        // The cal type is the one chosen by the merge, not fixed at twelve-term as
                        // in adapter removal.
                        CalType = mergedCalType;
                        CalExist = true;

                        // Parameters come from the first file's calibrator. The frequency list is
                        // not rebuilt here because the merged collection replaces it below.
                        RFCalibrator rfCal = GetRFCalibrator(XmlRFCalFileFilePathX);
                        AssignExistingCal(rfCal, false);

                        // Save new setup (old setup is all saved in commit previously due to the false that was passed to select data apply method).
                        ChannelComponents.ForceCommit(ChanNum);

                        // Assign new data
                        (ExistingCal as IICommonRFCalParamAccess).CalPoints = calCollection.NumPoints;
                        (ExistingCal as IICommonRFCalParamAccess).StartFrequency = calCollection.FrequencyList[0];
                        (ExistingCal as IICommonRFCalParamAccess).StopFrequency = calCollection.FrequencyList[calCollection.NumPoints - 1];
                        (ExistingCal as IICommonRFCalParamAccess).CwFrequency = calCollection.FrequencyList[0];
                        (ExistingCal as IICommonRFCalParamAccess).CwMode = false;
                        (ExistingCal as IICommonRFCalParamAccess).CalSweepType = SweepTypeEnum.Segmented;
                        // ExistingCal takes its point count and first and last frequencies from
                        // the merged list before the coefficients are copied; for 401 points the
                        // stop is FrequencyList[400]. An empty merged list would make these
                        // indexes throw, which the catch-all turns into MergeFirstFileNotExist.
                        RFCalCoefficientCollection.CopyRFCalCollection(CoefficientsCollection, calCollection);

                        // Channel settings are read from the Ch.xml extracted from the first
                        // archive.
                        ObneTec.IChannel chan = SerializerDeserializerFilesHandler.GetChannel(
                            filedirPortX + @"\Ch.xml");
                        // Segment 0 takes the stored channel's IFBW, averaging and power before
                        // the segment setup is built from the segmented sweep's start, stop and
                        // segments.
                        SetChannelSetupForSegSweep(chan);
                        IISegSweepSetup segSetup = new SegSweepSetup(ChannelComponents.LinearSegmentedSweep.FreqBased.StartFreq,
                            ChannelComponents.LinearSegmentedSweep.FreqBased.StopFreq, ChannelComponents.LinearSegmentedSweep.FreqBased.Segments,
                            ChannelComponents);
                        ((ExistingCal as CommonRFCalParamAccess)).AssignSegSetup(SweepTypeEnum.Segmented, segSetup); // for merge cal, it is more resonable to hard code the sweeptype
                        // The base cal is recalled, then the cal is switched on and the
                        // application committed.
                        RecallBaseCal();
                        CalStatus = true;

                        // Save all.
                        SysCtrl.ChannelCollection[ChannelComponents.ChanNum].CurrentApplication.Commit();
                    }
                    else {
                        // On a failed merge the correction state is put back to what it was before
                        // the merge started.
                        if (CalStatus != oldCalStatus) {
                            CalStatus = oldCalStatus;
                        }
                    }
                }
                catch (VNAArgumentException vaex) {
                    // A VNAArgumentException raised while applying the merged cal is not logged
                    // here; its message makes the finally throw.
                    excepMsg = vaex.Message;
                }
                catch (Exception ex) {
                    // Any other exception clears the RF cal state, reports MergeFirstFileNotExist
                    // and is logged. The result is then returned, not thrown.
                    InRFCalState = false;
                    retResult = CalFilesErrorEnum.MergeFirstFileNotExist;
                    MtELWrapper.WriteErrorToEventLog("Error in PerformManualAdapterRemoval", ex);
                }
            }
            catch (VNAArgumentException vaex) {
                // This catch handles the RF-state refusal raised before the inner try.
                excepMsg = vaex.Message;
            }
            finally {
                // Both extracted folders are deleted before any rethrow, so they do not remain
                // after a failure.
                if (Directory.Exists(filedirPortX)) {
                    Directory.Delete(filedirPortX, true);
                }
                if (Directory.Exists(filedirPortY)) {
                    Directory.Delete(filedirPortY, true);
                }
                if (excepMsg != string.Empty) {
                    // The flag must be cleared before the throw, because the throw leaves the
                    // finally and the assignment after it would not run.
                    inCalOptions = false;
                    throw new VNAArgumentException(ExceptionEnum.InvalidOperation, excepMsg, "Not Allowed");
                }
                inCalOptions = false;
            }
            return retResult;
        }
        #endregion

        #region CalibrationProgress
        /// <summary>
        /// Indicates the if isolation has been measured.
        /// </summary>
        public bool IsolationMeasured {
            get {
                return commonRFCalAcces.IsolationMeasured;
            }
            internal set {
                // The value is stored in the common cal access object, and the change event is
                // raised on every set, even when the value is unchanged.
                commonRFCalAcces.IsolationMeasured = value;
                if (IsolationMeasuredChangeEvent != null) {
                    IsolationMeasuredChangeEvent(this, new ThreeParamEventArgs<bool>(value, ChanNum, AppName));
                }
            }
        }

        /// <summary>
        /// Checks whether all needed reflection measurements of the given port are done.
        /// </summary>
        public bool CheckIfReflectionMeasurementCompletePerPort(PortNumberEnum port) {
            // The port enum value is used directly as the index into the per-port bit field
            // arrays.
            int portIndex = (int)port;
            bool isComplete = false;
            // The port counts as complete only when every bit of its needed mask is on in its
            // complete field. Extra completed bits do not matter.
            if (measurementCompleteBitField[portIndex].AllOn(measurementNeededBitField[portIndex].Mask)) {
                isComplete = true;
            }
            return isComplete;
        }

        /// <summary>
        /// Checks whether all needed transmission measurements are done.
        /// </summary>
        public bool CheckIfTransmissionMeasurementComplete() {
            bool isComplete = false;
            // Transmission progress is kept in element 0 of the transmission bit field arrays
            // only.
            if (transMeasurementCompleteBitField[0].AllOn(transMeasurementNeededBitField[0].Mask)) {
                isComplete = true;
            }
            return isComplete;
        }

        /// <summary>
        /// Checks whether the thru/reciprocal measurement of the given cal port is done.
        /// </summary>
        public bool CheckIfTransmissionMeasurementComplete(CalPort port) {
            bool isComplete = false;
            // Any one of the thru/reciprocal bits that DetermineThruRecipBitToSet gives for the
            // cal port is enough.
            if (transMeasurementCompleteBitField[0].AnyOn(DetermineThruRecipBitToSet(port))) {
                isComplete = true;
            }
            return isComplete;
        }

        /// <summary>
        /// Checks whether any isolation measurement is done.
        /// </summary>
        public bool CheckIfAnyIsolMeasurementComplete() {
            bool isComplete = false;
            // Any single isolation bit being on counts as complete.
            if (transMeasurementCompleteBitField[0].AnyOn(CalTransMeasurementBitField.Flag.AllIsol)) {
                isComplete = true;
            }
            return isComplete;
        }

        /// <summary>
        /// Checks whether the reflection measurements of both ports are done for a 2 port calibration.
        /// </summary>
        /// <exception cref="VNAArgumentException">the current cal type is not a 2 port calibration.</exception>
        public bool CheckIfReflectionMeasurementCompleteFor12Term() {
            bool isComplete = false;
            // Only twelve-term (2 port) cals are accepted; any other cal type throws.
            if (CalType != CalType.eTwelveTerm) {
                throw new VNAArgumentException(ExceptionEnum.NotSupported, "This method is only available for 2 port calibration.", "Not Available.");
            }
            // New bit fields are built from the needed masks of every port up to the maximum port
            // count, but only ports at index 0 and 1 are compared.
            int maxPorts = SysConfig.MaxPortsAvailableWithExtTestSetIntVal;
            CalMeasurementBitField[] neededBits = new CalMeasurementBitField[maxPorts];
            for (int portIndex = 0; portIndex < maxPorts; portIndex++) {
                neededBits[portIndex] = new CalMeasurementBitField(measurementNeededBitField[portIndex].Mask);
            }
            if (measurementCompleteBitField[0].AllOn(neededBits[0].Mask) &&
                measurementCompleteBitField[1].AllOn(neededBits[1].Mask)) {
                isComplete = true;
            }
            return isComplete;
        }

        /// <summary>
        /// Checks whether the reflective measurements (line match excluded) of the port pair are done for an LRX calibration.
        /// </summary>
        /// <exception cref="VNAArgumentException">the current calibration is not an LRX calibration.</exception>
        public bool CheckIfReflectiveMeasurementCompleteForLRX(TransmissionPort port) {
            bool isComplete = false;
            if (!isLRXCal()) {
                throw new VNAArgumentException(ExceptionEnum.NotSupported, "This method is only available for LRX calibration.", "Not Available.");
            }
            // The defaults are replaced by the pair that the helper derives from the transmission
            // port.
            PortNumberEnum firstPort = PortNumberEnum.PortNumA;
            PortNumberEnum secondPort = PortNumberEnum.PortNumB;
            HelperFunctions.GetPortEnumPairFromTransmissionPort(ref firstPort, ref secondPort, port);
            CalMeasurementBitField[] neededBits = new CalMeasurementBitField[SysConfig.MaxPortsAvailableWithExtTestSetIntVal];
            neededBits[0] = new CalMeasurementBitField(measurementNeededBitField[(int)firstPort].Mask);
            neededBits[1] = new CalMeasurementBitField(measurementNeededBitField[(int)secondPort].Mask);
            // The line match bits are cleared on the new bit fields, so only the reflective steps
            // of both ports decide the result.
            neededBits[0].SetOff(CalMeasurementBitField.Flag.AllLRXLineMatch);
            neededBits[1].SetOff(CalMeasurementBitField.Flag.AllLRXLineMatch);
            if (measurementCompleteBitField[(int)firstPort].AllOn(neededBits[0].Mask) &&
                measurementCompleteBitField[(int)secondPort].AllOn(neededBits[1].Mask)) {
                isComplete = true;
            }
            return isComplete;
        }

        /// <summary>
        /// Checks whether the line match measurements of the port pair are done for an LRX calibration.
        /// </summary>
        /// <exception cref="VNAArgumentException">the current calibration is not an LRX calibration.</exception>
        public bool CheckIfLineMatchMeasurementCompleteForLRX(TransmissionPort port) {
            bool isComplete = false;
            if (!isLRXCal()) {
                throw new VNAArgumentException(ExceptionEnum.NotSupported, "This method is only available for LRX calibration.", "Not Available.");
            }
            PortNumberEnum firstPort = PortNumberEnum.PortNumA;
            PortNumberEnum secondPort = PortNumberEnum.PortNumB;
            HelperFunctions.GetPortEnumPairFromTransmissionPort(ref firstPort, ref secondPort, port);
            CalMeasurementBitField[] neededBits = new CalMeasurementBitField[SysConfig.MaxPortsAvailableWithExtTestSetIntVal];
            neededBits[0] = new CalMeasurementBitField(measurementNeededBitField[(int)firstPort].Mask);
            neededBits[1] = new CalMeasurementBitField(measurementNeededBitField[(int)secondPort].Mask);
            // The LRXRefTypeUseBoth bit is cleared instead of the line match bits. Otherwise the
            // check matches the reflective LRX check above.
            neededBits[0].SetOff(CalMeasurementBitField.Flag.LRXRefTypeUseBoth);
            neededBits[1].SetOff(CalMeasurementBitField.Flag.LRXRefTypeUseBoth);
            if (measurementCompleteBitField[(int)firstPort].AllOn(neededBits[0].Mask) &&
                measurementCompleteBitField[(int)secondPort].AllOn(neededBits[1].Mask)) {
                isComplete = true;
            }
            return isComplete;
        }
        #endregion Cal Progress
    }
}
