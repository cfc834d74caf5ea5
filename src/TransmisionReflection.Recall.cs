/*
 * Recalls S1P to S4P files into the channel's S-parameter buffers, and holds the port-3 helpers
 * for four-port allocation and the whole-sweep regeneration flag. RecallSXPFile picks a
 * per-port-count method by file type, and S3P and S4P need the external test set. Each recall
 * method loads the file and builds an empty data object on the channel's displayed frequency list.
 * It spline-interpolates every parameter onto that grid through BaseCalModule.interpSpline, using
 * s2PInterp or sxPInterp. Then, under the post-processing lock, it writes each point into a
 * corrected buffer and into either an uncorrected or a raw buffer, chosen by calibration status,
 * before AssignInOutBuffer and a post-processing request. Other code that reads these buffers
 * should take the same SynchObject lock.
 */
using System;
using System.Runtime.CompilerServices;
using ObneTec;
using VallaLio.Impl.PostProcessing.Calibration;
using System.Collections.Generic;
using ObneTec.PostProcessing.Calibration;
using CenterSpace.NMath.Core;
using ObneTec.VNAException;
namespace VallaLio.Impl
{
    partial class TransmisionReflection: ApplicationBase, ITransmissionReflection
    {
        /// <summary>
        /// Loads a two-port file, resamples it onto the channel's displayed sweep and writes it
        /// into the S-parameter buffers. Any exception is logged here and then rethrown, so the
        /// caller sees that the recall failed.
        /// </summary>
        public override void RecallS2PFile(string fileName)
        {
            // Unlike the one-, three- and four-port methods, there is no
            // HelperFunctions.IsValidFile check here. A bad file is reported only through whatever
            // the MTS2PData constructor or a later step throws, and the catch below logs and
            // rethrows it.
            try
            {
                // Holds the file's parameters at the file's own frequency points; they are
                // resampled further down before anything reaches the buffers.
                IMTS2PData myS2P = new MTS2PData(fileName);
                MTEnum.ChannelEnum chanNum = ChannelComponents.ChanNum;
                MTEnum.ApplicationEnum appName = ChannelComponents.ApplicationConfiguration.AppName;
                List<int> FindexArray = ChannelComponents.FrequencyIndexes;
                List<double> freqListTotal = ChannelComponents.FrequencySweep.FreqListDisplay;
                // The loops below use this point count, not the length of freqList, as the bound
                // for both the interpolated lists and the channel buffers, so each of them must
                // hold at least NumPoints entries.
                int numOfFreq = (int)ChannelComponents.ChannelData.NumPoints;
                bool isCal = ChannelComponents.TrCalibrator.CalStatus;
                ISparamDataCollection SparamBuffer = ChannelComponents.SparamData;
                // The interpolation target gets its own copy of the displayed frequencies, so
                // whatever the target does with its list does not touch FreqListDisplay.
                List<double> freqList = new List<double>(freqListTotal.ToArray());
                MTS2PData interpS2P = new MTS2PData(freqList);
                // Resampling runs before the lock is taken, so the lock is held only while the
                // buffers are written and post-processing is queued.
                s2PInterp(myS2P, interpS2P);
                IPostProcessingParam postProcParam = ChannelComponents.PostProcessingParam;
                // The buffer writes, AssignInOutBuffer and the queue call all happen inside one
                // lock on the post-processing SynchObject, so code taking the same lock never sees
                // a partly written sweep.
                lock (postProcParam.SynchObject)
                {


                    // Calibration status is read again here rather than taken from isCal. True
                    // sends each value to the sc_portNUncorr buffers; false sends it to the raw
                    // sc_ref1, sc_thr1, sc_testPort1 and sc_testPort2 buffers. In both cases the
                    // same value also goes to the matching corrected buffer.
                    if (ChannelComponents.TrCalibrator.CalStatus)
                    {
                        for (int i = 0; i < numOfFreq; i++)
                        {
                            // A chained assignment evaluates interpS2P.S11[i] once, stores it in
                            // the right-hand buffer, then stores the same value in the left one.
                            // For a three-point sweep at 1, 2 and 3 GHz, i runs 0 to 2 and the 2
                            // GHz value lands at index 1 of both buffers.
                            SparamBuffer[MTEnum.SparamTableEnum.sc_port1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port1Uncorr].DataBuffer[i]
                                = interpS2P.S11[i];
                            SparamBuffer[MTEnum.SparamTableEnum.sc_port1ThrCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port2Uncorr].DataBuffer[i]
                                = interpS2P.S12[i];
                            SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr1Corr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port3Uncorr].DataBuffer[i]
                                = interpS2P.S21[i];
                            SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr2Corr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port4Uncorr].DataBuffer[i]
                                = interpS2P.S22[i];
                        }
                    }
                    else
                    {
                        // The uncalibrated branch keeps the same order S11, S12, S21, S22 and the
                        // same corrected targets as the calibrated branch; only the second buffer
                        // of each pair differs.
                        for (int i = 0; i < numOfFreq; i++)
                        {
                            SparamBuffer[MTEnum.SparamTableEnum.sc_port1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_ref1].DataBuffer[i]
                                = interpS2P.S11[i];
                            SparamBuffer[MTEnum.SparamTableEnum.sc_port1ThrCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_thr1].DataBuffer[i]
                                = interpS2P.S12[i];
                            SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr1Corr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testPort1].DataBuffer[i]
                                = interpS2P.S21[i];
                            SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr2Corr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testPort2].DataBuffer[i]
                                = interpS2P.S22[i];
                        }
                    }

                    // Runs only after every point has been written, so the in/out buffers and the
                    // queued post-processing both start from the recalled data.
                    AssignInOutBuffer(numOfFreq);
                    TracesPostProcessing.AddToProcessQueue(true);
                }
            }
            catch (Exception e)
            {
                // Any failure, including one from the file constructor or the interpolation, is
                // logged once here and then passed on to the caller.
                MtELWrapper.WriteErrorToEventLog("Exception caught in RecallS2PFile.", e);
                throw (e);
            }
        }

        /// <summary>
        /// Dispatches by file type. A type value that matches no case falls out of the switch and
        /// the method returns without doing anything.
        /// </summary>
        public override void RecallSXPFile(string fileName, ObneTec.MTEnum.SXPFileType type)
        {
            try
            {
                switch (type)
                {
                    case ObneTec.MTEnum.SXPFileType.S1P:
                        RecallS1PFile(fileName);
                        break;
                    case ObneTec.MTEnum.SXPFileType.S2P:
                        RecallS2PFile(fileName);
                        break;
                    case ObneTec.MTEnum.SXPFileType.S3P:
                        // The three-port and four-port paths are open only when SysConfig reports
                        // the external test set as on. Otherwise the call fails at once with an
                        // InvalidGivenValue argument exception, and no file is read.
                        if (SysConfig.IsExternalPortsTestSetOn)
                            RecallS3PFile(fileName);
                        else
                        {
                            throw new VNAArgumentException(ExceptionEnum.InvalidGivenValue, "Ext. Test Set need for this operation.", "Not Available.");
                        }
                        break;
                    case ObneTec.MTEnum.SXPFileType.S4P:
                        if (SysConfig.IsExternalPortsTestSetOn)
                            RecallS4PFile(fileName);
                        else
                        {
                            throw new VNAArgumentException(ExceptionEnum.InvalidGivenValue, "Ext. Test Set need for this operation.", "Not Available.");
                        }
                        break;
                }
            }
            catch (VNAArgumentException vnaex)
            {
                // Argument exceptions pass through without logging. These come from the test-set
                // checks above, from an invalid file, or from the one- and three-port methods,
                // which rethrow them unlogged.
                throw (vnaex);
            }
            catch (Exception e)
            {
                // Other exceptions are logged here. An S2P or S4P failure has already been logged
                // inside RecallS2PFile or RecallS4PFile, so it appears in the event log twice.
                MtELWrapper.WriteErrorToEventLog("Exception caught in RecallSXPFile.", e);
                throw (e);
            }
        }

        /// <summary>
        /// One-port recall checks the file first. An invalid file raises a VNAArgumentException,
        /// which is rethrown to the caller. Other exceptions, such as parse or interpolation
        /// errors, are logged and rethrown, so the caller sees that the recall failed.
        /// </summary>
        private void RecallS1PFile(string fileName)
        {
            try
            {
                // The file is checked before any parsing. A false result skips all buffer work and
                // goes to the FileIOerror exception at the end of the try block.
                if (HelperFunctions.IsValidFile(fileName))
                {
                    IS1PData myS1P = new MTS1PData(fileName);
                    MTEnum.ChannelEnum chanNum = ChannelComponents.ChanNum;
                    MTEnum.ApplicationEnum appName = ChannelComponents.ApplicationConfiguration.AppName;
                    List<int> FindexArray = ChannelComponents.FrequencyIndexes;
                    List<double> freqListTotal = ChannelComponents.FrequencySweep.FreqListDisplay;
                    int numOfFreq = (int)ChannelComponents.ChannelData.NumPoints;
                    bool isCal = ChannelComponents.TrCalibrator.CalStatus;
                    ISparamDataCollection SparamBuffer = ChannelComponents.SparamData;
                    List<double> freqList = new List<double>(freqListTotal.ToArray());
                    MTS1PData interpS1P = new MTS1PData(freqList);
                    // The generic overload is used through the IMTSXPData view, which interpolates
                    // every entry of the file's SparamData dictionary onto the target's frequency
                    // list.
                    sxPInterp((IMTSXPData)myS1P, (IMTSXPData)interpS1P);
                    IPostProcessingParam postProcParam = ChannelComponents.PostProcessingParam;
                    lock (postProcParam.SynchObject)
                    {


                        // With one port only S11 is written: to sc_port1RefCorr, and also to
                        // sc_port1Uncorr when calibrated or to the raw sc_ref1 buffer when not.
                        if (ChannelComponents.TrCalibrator.CalStatus)
                        {
                            for (int i = 0; i < numOfFreq; i++)
                            {
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port1Uncorr].DataBuffer[i]
                                    = interpS1P.S11[i];
                            }
                        }
                        else
                        {
                            for (int i = 0; i < numOfFreq; i++)
                            {
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_ref1].DataBuffer[i]
                                    = interpS1P.S11[i];
                            }
                        }

                        // As in the other recall methods, the in/out buffers are assigned and
                        // post-processing is queued only after the loop, while the lock is still
                        // held.
                        AssignInOutBuffer(numOfFreq);
                        TracesPostProcessing.AddToProcessQueue(true);
                    }
                }
                else
                {
                    // Invalid files end up here. The exception is caught by the
                    // VNAArgumentException clause just below and rethrown without being logged.
                    throw new VNAArgumentException(ExceptionEnum.FileIOerror, "Invalid file", "Invalid file");
                }
            }
            catch (VNAArgumentException vnaex)
            {
                throw (vnaex);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in RecallS2PFile.", e);
                throw (e);
            }
        }

        /// <summary>
        /// Three-port recall follows the same rules as one-port recall: invalid files are rethrown
        /// as VNAArgumentException and other exceptions are logged and rethrown. It is reached
        /// only when the external test set is on.
        /// </summary>
        private void RecallS3PFile(string fileName)
        {
            try
            {
                // The same validity gate as the one-port path. This method is reached only through
                // RecallSXPFile once the external test set is confirmed on.
                if (HelperFunctions.IsValidFile(fileName))
                {
                    IS3PData myS3P = new MTS3PData(fileName);
                    MTEnum.ChannelEnum chanNum = ChannelComponents.ChanNum;
                    MTEnum.ApplicationEnum appName = ChannelComponents.ApplicationConfiguration.AppName;
                    List<int> FindexArray = ChannelComponents.FrequencyIndexes;
                    List<double> freqListTotal = ChannelComponents.FrequencySweep.FreqListDisplay;
                    int numOfFreq = (int)ChannelComponents.ChannelData.NumPoints;
                    bool isCal = ChannelComponents.TrCalibrator.CalStatus;
                    ISparamDataCollection SparamBuffer = ChannelComponents.SparamData;
                    List<double> freqList = new List<double>(freqListTotal.ToArray());
                    MTS3PData interpS3P = new MTS3PData(freqList);
                    // A single call interpolates all of the three-port file's parameters, however
                    // many entries its SparamData holds, onto the displayed grid.
                    sxPInterp((IMTSXPData)myS3P, (IMTSXPData)interpS3P);
                    IPostProcessingParam postProcParam = ChannelComponents.PostProcessingParam;
                    lock (postProcParam.SynchObject)
                    {


                        // The calibrated branch writes the four two-port terms into the same
                        // corrected buffers the S2P path uses. It then writes the five port-3
                        // terms, S13, S31, S23, S32 and S33, into their own corrected and port-3
                        // buffers.
                        if (ChannelComponents.TrCalibrator.CalStatus)
                        {
                            for (int i = 0; i < numOfFreq; i++)
                            {
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port1Uncorr].DataBuffer[i]
                                    = interpS3P.S11[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1ThrCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port2Uncorr].DataBuffer[i]
                                    = interpS3P.S12[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr1Corr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port3Uncorr].DataBuffer[i]
                                    = interpS3P.S21[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr2Corr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port3Uncorr].DataBuffer[i]
                                    = interpS3P.S22[i];

                                // The port-3 cross terms go to a separate set of buffers, so a
                                // three-port recall fills more of the table than an S2P recall
                                // does.
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1RefPort3RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port1Port3RefCorr].DataBuffer[i]
                                    = interpS3P.S13[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port3ThrPort1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port3Port1RefCorr].DataBuffer[i]
                                    = interpS3P.S31[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port3ThrCorr].DataBuffer[i]
                                    = interpS3P.S23[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port3ThrPort2RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port3Port2Corr].DataBuffer[i]
                                    = interpS3P.S32[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr2RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port3Port3Corr].DataBuffer[i]
                                    = interpS3P.S33[i];
                            }
                        }
                        else
                        {
                            // When uncalibrated, the port-3 terms go to the raw sc_p3p1Ref and
                            // sc_testP3 buffers instead of the port-3 corrected ones.
                            for (int i = 0; i < numOfFreq; i++)
                            {
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_ref1].DataBuffer[i]
                                    = interpS3P.S11[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1ThrCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_thr1].DataBuffer[i]
                                    = interpS3P.S12[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr1Corr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testPort1].DataBuffer[i]
                                    = interpS3P.S21[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr2Corr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testPort1].DataBuffer[i]
                                    = interpS3P.S22[i];

                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1RefPort3RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_p3p1Ref1].DataBuffer[i]
                                    = interpS3P.S13[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port3ThrPort1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_p3p1Ref2].DataBuffer[i]
                                    = interpS3P.S31[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testP3_2].DataBuffer[i]
                                    = interpS3P.S23[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port3ThrPort2RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testP3_3].DataBuffer[i]
                                    = interpS3P.S32[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr2RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testP3_4].DataBuffer[i]
                                    = interpS3P.S33[i];
                            }
                        }
                        // Queued while the lock is still held, and only after both the two-port
                        // and the port-3 buffers are filled.
                        AssignInOutBuffer(numOfFreq);
                        TracesPostProcessing.AddToProcessQueue(true);
                    }
                }
                else
                {
                    // An invalid three-port file raises FileIOerror. The catch below rethrows it
                    // to RecallSXPFile without logging.
                    throw new VNAArgumentException(ExceptionEnum.FileIOerror, "Invalid file", "Invalid file");
                }
            }
            catch (VNAArgumentException vnaex)
            {
                throw (vnaex);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in RecallS2PFile.", e);
                throw (e);
            }
        }

        /// <summary>
        /// Follows the three-port layout and adds the seven port-4 terms, so all sixteen parameters
        /// are written per point. This method has no separate VNAArgumentException clause, so an
        /// invalid-file exception is logged here like any other failure and then rethrown.
        /// </summary>
        private void RecallS4PFile(string fileName)
        {
            try
            {
                if (HelperFunctions.IsValidFile(fileName))
                {
                    IS4PData myS4P = new MTS4PData(fileName);
                    MTEnum.ChannelEnum chanNum = ChannelComponents.ChanNum;
                    MTEnum.ApplicationEnum appName = ChannelComponents.ApplicationConfiguration.AppName;
                    List<int> FindexArray = ChannelComponents.FrequencyIndexes;
                    List<double> freqListTotal = ChannelComponents.FrequencySweep.FreqListDisplay;
                    int numOfFreq = (int)ChannelComponents.ChannelData.NumPoints;
                    bool isCal = ChannelComponents.TrCalibrator.CalStatus;
                    ISparamDataCollection SparamBuffer = ChannelComponents.SparamData;
                    List<double> freqList = new List<double>(freqListTotal.ToArray());
                    MTS4PData interpS4P = new MTS4PData(freqList);
                    // Resamples every entry of the four-port SparamData onto the displayed
                    // frequencies before the lock is taken.
                    sxPInterp((IMTSXPData)myS4P, (IMTSXPData)interpS4P);
                    IPostProcessingParam postProcParam = ChannelComponents.PostProcessingParam;
                    lock (postProcParam.SynchObject)
                    {


                        // Calibrated data goes to the sc_portN...Corr buffers, including the
                        // port-4 ones; uncalibrated data goes to the raw sc_p3p1, sc_p4p1,
                        // sc_testP3 and sc_testP4 buffers.
                        if (ChannelComponents.TrCalibrator.CalStatus)
                        {
                            for (int i = 0; i < numOfFreq; i++)
                            {
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port1Uncorr].DataBuffer[i]
                                    = interpS4P.S11[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1ThrCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port2Uncorr].DataBuffer[i]
                                    = interpS4P.S12[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr1Corr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port3Uncorr].DataBuffer[i]
                                    = interpS4P.S21[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr2Corr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port3Uncorr].DataBuffer[i]
                                    = interpS4P.S22[i];

                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1RefPort3RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port1Port3RefCorr].DataBuffer[i]
                                    = interpS4P.S13[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port3ThrPort1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port3Port1RefCorr].DataBuffer[i]
                                    = interpS4P.S31[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port3ThrCorr].DataBuffer[i]
                                    = interpS4P.S23[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port3ThrPort2RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port3Port2Corr].DataBuffer[i]
                                    = interpS4P.S32[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr2RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port3Port3Corr].DataBuffer[i]
                                    = interpS4P.S33[i];

                                // Port-4 terms: S14, S41, S24, S42, S34, S43 and S44 each get a
                                // corrected buffer plus a port-4 buffer.
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1RefPort4RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port1Port4RefCorr].DataBuffer[i]
                                    = interpS4P.S14[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port4ThrPort1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port4Port1Corr].DataBuffer[i]
                                    = interpS4P.S41[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2RefPort4RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port3Port2RefCorr].DataBuffer[i]
                                    = interpS4P.S24[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port3Thr2RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port4Port2Corr].DataBuffer[i]
                                    = interpS4P.S42[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port3RefPort4RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port3Port4Corr].DataBuffer[i]
                                    = interpS4P.S34[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port4ThrPort3RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port4Port3Corr].DataBuffer[i]
                                    = interpS4P.S43[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port3Thr3RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_port4Port4Corr].DataBuffer[i]
                                    = interpS4P.S44[i];
                            }
                        }
                        else
                        {
                            // The uncalibrated branch repeats the first nine assignments of the
                            // three-port uncalibrated loop, then adds the port-4 raw buffers.
                            for (int i = 0; i < numOfFreq; i++)
                            {
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_ref1].DataBuffer[i]
                                    = interpS4P.S11[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1ThrCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_thr1].DataBuffer[i]
                                    = interpS4P.S12[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr1Corr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testPort1].DataBuffer[i]
                                    = interpS4P.S21[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr2Corr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testPort1].DataBuffer[i]
                                    = interpS4P.S22[i];

                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1RefPort3RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_p3p1Ref1].DataBuffer[i]
                                    = interpS4P.S13[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port3ThrPort1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_p3p1Ref2].DataBuffer[i]
                                    = interpS4P.S31[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testP3_2].DataBuffer[i]
                                    = interpS4P.S23[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port3ThrPort2RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testP3_3].DataBuffer[i]
                                    = interpS4P.S32[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2Thr2RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testP3_4].DataBuffer[i]
                                    = interpS4P.S33[i];

                                // From here on each chained assignment is written on one line, but
                                // it works the same way: the interpolated value is stored in the
                                // raw buffer and in the corrected one.
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port1RefPort4RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_p4p1Ref1].DataBuffer[i] = interpS4P.S14[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port4ThrPort1RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_p4p1Ref2].DataBuffer[i] = interpS4P.S41[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port2RefPort4RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testP4_3].DataBuffer[i] = interpS4P.S24[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port3Thr2RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testP4_2].DataBuffer[i] = interpS4P.S42[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port3RefPort4RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testP4_4].DataBuffer[i] = interpS4P.S34[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port4ThrPort3RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testP4_1].DataBuffer[i] = interpS4P.S43[i];
                                SparamBuffer[MTEnum.SparamTableEnum.sc_port3Thr3RefCorr].DataBuffer[i] = SparamBuffer[MTEnum.SparamTableEnum.sc_testP4_5].DataBuffer[i] = interpS4P.S44[i];
                            }
                        }
                        AssignInOutBuffer(numOfFreq);
                        TracesPostProcessing.AddToProcessQueue(true);
                    }
                }
                else
                {
                    // Unlike the one- and three-port methods, this exception goes through the
                    // general catch below, so it is logged before it reaches the caller.
                    throw new VNAArgumentException(ExceptionEnum.FileIOerror, "Invalid file", "Invalid file");
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in RecallS4PFile.", e);
                throw (e);
            }
        }

        /// <summary>
        /// Interpolates the four two-port parameters one by one, each from the file's frequency
        /// list onto the target's list. The target's S11 to S22 lists must already exist, because
        /// interpSpline writes into them.
        /// </summary>
        private void s2PInterp(IMTS2PData mySXP, MTS2PData interpSXP)
        {
            ChannelComponents.BaseCalModule.interpSpline(mySXP.FreqList, interpSXP.FreqList, mySXP.S11, interpSXP.S11);
            ChannelComponents.BaseCalModule.interpSpline(mySXP.FreqList, interpSXP.FreqList, mySXP.S12, interpSXP.S12);
            ChannelComponents.BaseCalModule.interpSpline(mySXP.FreqList, interpSXP.FreqList, mySXP.S21, interpSXP.S21);
            ChannelComponents.BaseCalModule.interpSpline(mySXP.FreqList, interpSXP.FreqList, mySXP.S22, interpSXP.S22);
        }

        /// <summary>
        /// Forwards a single parameter list and its frequency lists to the calibration module's
        /// spline routine, with no extra checks.
        /// </summary>
        private void sxPInterp(List<double> freq, List<double> interpFreq, List<FloatComplex> data, List<FloatComplex> interpData)
        {
            ChannelComponents.BaseCalModule.interpSpline(freq, interpFreq, data, interpData);
        }

        /// <summary>
        /// Walks the source's SparamData entries and looks up the list under the same key on the
        /// target. The target must hold a list for every key the source has, and the number of
        /// spline calls equals the number of source entries.
        /// </summary>
        private void sxPInterp(IMTSXPData  mySXP, IMTSXPData interpSXP)
        {
            foreach (KeyValuePair<MTEnum.SparamSXPEnum, List<FloatComplex>> pair in mySXP.SparamData)
            {
                ChannelComponents.BaseCalModule.interpSpline(mySXP.FreqList, interpSXP.FreqList, pair.Value, interpSXP.SparamData[pair.Key]);
            }
        }

        #region Port 3
        /// <summary>
        /// Four-port storage is allocated only when the external test set is on; otherwise the
        /// method does nothing. The casts to SparamDataCollection, TraceCollection and FlexCal
        /// throw InvalidCastException if those members hold other implementations.
        /// </summary>
        internal override void Allocate4PortsParams()
        {
            if (SysConfig.IsExternalPortsTestSetOn)
            {
                ((SparamDataCollection)this.SparamBuffer).Allocate4PortParams();
                ((TraceCollection)this.TraceCollection).Allocate4PortParams();
                ((FlexCal)this.RFCalibrator.FlexibleCal).Allocate4PortParams();
            } 
        }

        /// <summary>
        /// Reads as true only when both the application-wide AppActionClass flag and this channel's
        /// own field are true. For example, setting the field to true while the global flag is
        /// false still reads back false.
        /// </summary>
        public bool RegenerateWholeSweep
        {
            get
            {
                return (AppActionClass.RegenerateWholeSweep && regenerateWholeSweep);
            }
            set
            {
                // The field is stored and subscribers are notified on every set, even when the
                // value does not change.
                this.regenerateWholeSweep = value;
                // A null delegate means no subscribers, so the event is skipped rather than
                // invoked.
                if ((xm != null))
                {
                    // Subscribers receive the value set, not the combined getter result, together
                    // with this channel's number and the transmission application tag.
                    xm(this, new ThreeParamEventArgs<bool>(value, channelNumber, MTEnum.ApplicationEnum.transmission));

                }
            }
        }

        /// <summary>
        /// Custom accessors keep the handlers in the xm delegate that the RegenerateWholeSweep
        /// setter invokes.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<bool>> RegenerateWholeSweepChangeEvent
        {
            // Synchronized on an instance accessor locks on this object, so adding and removing
            // handlers are serialized with each other. Raising the event in the setter does not
            // take that lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                xm += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                xm -= value;
            }
        }
        #endregion
    }
}
