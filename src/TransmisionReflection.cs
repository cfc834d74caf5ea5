/*
 * Implements the transmission/reflection application for one channel. It reports sweep-dependent
 * start and stop values, and it intercepts sweep-type changes to clear an incompatible calibration
 * and queue hardware action flags. It also rebuilds the post-processing chain, saves screen images
 * and S-parameter or mixed-mode files, and computes two-port mixed-mode terms from the buffered
 * S-parameter data. Each W-prefixed image saver first calls the native capture routine and then
 * the matching Save method, which reads the temporary bitmap under DefaultData\Temp. GetObjectData
 * and the private deserialization constructor must use the same key names.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using ObneTec;
using ObneTec.Sweep;
using ObneTec.PostProcessing;
using ObneTec.MTEnum;
using ObneTec.VNAException;
using VallaLio.Impl.PostProcessing;
using CenterSpace.NMath.Core;

namespace VallaLio.Impl
{
    /*
     * VallaLio Project: System uses two basic forms of Measurements: Transmission and Reflection.  This partial class 
     * will add Transmission and Reflection specific features as well as the appropriate IApplication functions and properties.
     */

    [System.Serializable]
    partial class TransmisionReflection : ApplicationBase, ITransmissionReflection
    {
        #region import
        /// <summary>
        /// Native StdCall entry point with one bool argument. The W-prefixed savers call it after a
        /// pause, just before the Save method reads DefaultData\Temp\image.bmp.
        /// </summary>
        [DllImport("cajabmp.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public extern static bool write_bitmap(bool table); //= save current window to a bitmap file
        #endregion

        /// <summary>
        /// Set on the first Dispose call so that later calls skip base.Dispose.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Holds the last exception caught by the image save methods; the exception is still
        /// rethrown to the caller.
        /// </summary>
        Exception exx;

        /// <summary>
        /// Serialized under "LinearSegmentedSweep". The deserializer and the SweepType setter both
        /// cast it to the concrete LinearSegSweep, so any object assigned here must be of that type
        /// or those casts throw.
        /// </summary>
        ILinearSegmentedSweep linearSegmentedSweep;
        ILogFrequencySweep logFrequencySweep;
        /// <summary>
        /// Can remain null after deserialization when its entry is absent or cannot be read.
        /// </summary>
        IEmbeddingDeembedding embeddingDeembedding;
        IImpedanceTransformation impedanceTransformation;
        ITrueBalancedDifferential trueBalancedDifferential;
        IRFCalibrator rfCalibrator;
        /// <summary>
        /// Indexed by SparamTableEnum in PerformM2PCalc; each entry's DataBuffer holds one complex
        /// value per sweep point.
        /// </summary>
        ISparamDataCollection sparamBuffer;
        private bool regenerateWholeSweep;
        private EventHandler<ThreeParamEventArgs<bool>> xm;

        /// <summary>
        /// Runs base.Dispose only once; the finally block makes the base call even if marking the
        /// flag were to fail.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                try
                {
                    disposed = true;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }
        
        /// <summary>
        /// Deserialization function.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        private TransmisionReflection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Any failure in the required entries is logged and rethrown, so construction fails
            // rather than leaving a half-restored object.
            try
            {
                impedanceTransformation = (IImpedanceTransformation)info.GetValue("ImpedanceTransformation", typeof(IImpedanceTransformation));
                // The stored value is cast to LinearSegSweep, so the stream must hold that
                // concrete type under this key.
                linearSegmentedSweep = (VallaLio.Impl.Sweep.LinearSegSweep)info.GetValue("LinearSegmentedSweep", typeof(VallaLio.Impl.Sweep.LinearSegSweep));
                // The embedding entry is read in its own try so that a stream without it still
                // deserializes, leaving embeddingDeembedding null.
                try
                {
                    embeddingDeembedding = (VallaLio.Impl.PostProcessing.EmbeddingDeembedding)info.GetValue("EmbeddingDeembedding", typeof(VallaLio.Impl.PostProcessing.EmbeddingDeembedding));
                }
                catch (Exception)
                {
                    //this may have been an older version and may not contain embdeembeddingData.  
                    //just ignore it.
                }
            }
            catch (Exception e)
            {
                // Logs before rethrowing so the failure is recorded even if the caller swallows
                // it.
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of TransmisionReflection.", e);

                throw e;
            }


        }

        
        /// <summary>
        /// Serialize data from TransmisionReflection class.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Base state is written first; the three keys added below must match the names the
                // deserialization constructor reads.
                base.GetObjectData(info, context);
                info.AddValue("ImpedanceTransformation", impedanceTransformation);
                info.AddValue("LinearSegmentedSweep", linearSegmentedSweep);
                // Wrapped separately so a failure storing this single entry does not abort the
                // rest of serialization.
                try
                {
                    info.AddValue("EmbeddingDeembedding", embeddingDeembedding);
                }
                catch (Exception)
                {
                }

            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of TransmisionReflection.", e);
                throw e;
            }
        }

      


        /// <summary>
        /// Passes the TransmissionReflection application kind to the base; the sweep, calibration
        /// and processing members are assigned through the internal setters.
        /// </summary>
        public TransmisionReflection(VallaLio.Impl.ActionClass.IIActionClass actionClass,  ChannelEnum chanNum)
            : base(ApplicationEnum.TransmissionReflection, actionClass, chanNum)
        {
            
        }


        /// <summary>
        /// Picks the start value from whichever sweep object matches SweepType. Frequency sweeps
        /// return a frequency, the power sweep returns a power, and the index sweep returns a
        /// segment index as a double.
        /// </summary>
        public override double StartRange
        {
            get
            {
                double toreturn=0;
                switch (this.SweepType)
                {
                    // Linear and log frequency sweeps both read the linear frequency sweep's start
                    // frequency.
                    case SweepTypeEnum.Linear_f:
                    case SweepTypeEnum.Log_f:
                        toreturn = this.LinearFrequencySweep.Frequency.StartFreq;
                        break;
                    case SweepTypeEnum.Segmented_f:
                        // In segmented frequency mode the displayed segment start is used only
                        // when the isSPGCA flag is set; otherwise the linear sweep's start
                        // frequency is returned.
                        if (SysCtrl.gpibData.isSPGCA)
                            toreturn = this.linearSegmentedSweep.FreqBased.DisplayStartFreq;
                        else
                            toreturn = this.LinearFrequencySweep.Frequency.StartFreq;
                        break;
                    case SweepTypeEnum.Power:
                        // Power sweeps report port 1's start power only, whatever power the other
                        // ports use.
                        toreturn = this.LinearPowerSweep.PowerSweepPortPowerCollection[PortNumberEnum.Port1].StartPower;
                        break;
                    case SweepTypeEnum.Segmented_RF_f:
                        toreturn = this.linearSegmentedSweep.FreqBased.DisplayStartFreq;
                        break;
                    case SweepTypeEnum.Segmented_RF_index:
                        toreturn = this.linearSegmentedSweep.IndexBased.DisplayStartIndex;
                        break;
                    default:
                        // Any sweep type not listed above throws a VNAArgumentException instead of
                        // returning a default of zero.
                        throw new VNAArgumentException(ExceptionEnum.NoException_CodeGuard, "Out of Range", "Invalid SweepType");
                }
                return toreturn;
            }
        }

        /// <summary>
        /// Mirrors StartRange case for case, reading stop values from the same sweep objects, so
        /// both properties always describe the same sweep.
        /// </summary>
        public override double StopRange
        {
            get
            {
                double toreturn=0;
                switch (this.SweepType)
                {
                    case SweepTypeEnum.Linear_f:
                    case SweepTypeEnum.Log_f:
                        toreturn = this.LinearFrequencySweep.Frequency.StopFreq;
                        break;
                    case SweepTypeEnum.Segmented_f:
                        if (SysCtrl.gpibData.isSPGCA)
                            toreturn = this.linearSegmentedSweep.FreqBased.DisplayStopFreq;
                        else
                            toreturn = this.LinearFrequencySweep.Frequency.StopFreq;
                        break;
                    case SweepTypeEnum.Power:
                        toreturn = this.LinearPowerSweep.PowerSweepPortPowerCollection[PortNumberEnum.Port1].StopPower;
                        break;
                    case SweepTypeEnum.Segmented_RF_f:
                        toreturn = this.linearSegmentedSweep.FreqBased.DisplayStopFreq;
                        break;
                    case SweepTypeEnum.Segmented_RF_index:
                        toreturn = this.linearSegmentedSweep.IndexBased.DisplayStopIndex;
                        break;
                    default:
                        throw new VNAArgumentException(ExceptionEnum.NoException_CodeGuard, "Out of Range", "Invalid SweepType");
                }
                return toreturn;
            }
        }
        //we overload the SweepType because we need to trap the sweep type to reset cal, and cal status.  
        public override SweepTypeEnum SweepType
        {
            get
            {
                return base.SweepType;
            }
            // Setting the current value again does nothing, so calibration status and action flags
            // change only on a real switch.
            set
            {
                if (base.SweepType != value)
                {
                    // A valid calibration is cleared only when the calibrator reports that the new
                    // sweep type cannot reuse the existing calibration's sweep type.
                    if (this.RFCalibrator.CalStatus)
                    {
                        if (!((RFCalibrator)this.RFCalibrator).IsCalInterchangable(value, this.RFCalibrator.ExistingCal.CalSweepType))
                            this.RFCalibrator.CalStatus = false;
                    }

                    // The segmented sweep object gets the new type first, and one batch of flags
                    // queues a new frequency list, segment configuration, stop/start of the sweep,
                    // and a cleared and reconfigured data buffer with reset averaging.
                    if (value == SweepTypeEnum.Segmented_RF_index || value == SweepTypeEnum.FREQ_SEGMENTED)
                    {
                        ((VallaLio.Impl.Sweep.LinearSegSweep)this.LinearSegmentedSweep).SweepType = value; //am I risking variable a lot?
                        this.AppActionClass.ActionFlag.SetOn(ActionClass.ActionBitField.Flag.UpdateFreqList | ActionClass.ActionBitField.Flag.SendFreqList
                        | ActionClass.ActionBitField.Flag.SendStopSweep | ActionClass.ActionBitField.Flag.SendStartSweep
                        | ActionClass.ActionBitField.Flag.SendSegSweepConfig | ActionClass.ActionBitField.Flag.SendFreqIndex
                        | ActionClass.ActionBitField.Flag.ClearDataBuffer | ActionClass.ActionBitField.Flag.ReconfigureDataBuffer
                        | ActionClass.ActionBitField.Flag.ResetAvgCount | ActionClass.ActionBitField.Flag.UpdateRcvrFreqList
                        );
                    }

                    // Segmented_f allows at most 401 points. For example, a channel at 801 points
                    // is cut to 401 and the title bar shows the channel number followed by the
                    // limit message.
                    if (value == SweepTypeEnum.Segmented_f && this.AppAccessPoint.FrequencySweep.NumPoints > 401)
                    {
                        this.AppAccessPoint.FrequencySweep.NumPoints = 401;
                        this.ChannelComponents.InformClientOfDisplayMessage(System.Convert.ToString(this.channelNumber, null) + ": maximum number of points allowed in this mode is 401.", DisplayInfoType.TitleBar_MessageFromProgram);
                    }

                    // Keeps the previous type so the segmented sweep can be put back if the base
                    // setter rejects the new one.
                    SweepTypeEnum sweepType = base.SweepType;
                    try
                    {
                        base.SweepType = value;
                    }
                    catch (Exception)
                    {
                        // Only the segmented-sweep type and the queued action flags are rolled
                        // back here; the calibration status and point-count changes made above
                        // stay as they are.
                        if (value == SweepTypeEnum.Segmented_RF_index || value == SweepTypeEnum.FREQ_SEGMENTED)
                        {
                            ((VallaLio.Impl.Sweep.LinearSegSweep)this.LinearSegmentedSweep).SweepType = sweepType; //am I risking variable a lot?
                            this.AppActionClass.ActionFlag.SetOff(ActionClass.ActionBitField.Flag.UpdateFreqList | ActionClass.ActionBitField.Flag.SendFreqList
                            | ActionClass.ActionBitField.Flag.SendStopSweep | ActionClass.ActionBitField.Flag.SendStartSweep
                            | ActionClass.ActionBitField.Flag.SendSegSweepConfig | ActionClass.ActionBitField.Flag.SendFreqIndex
                            | ActionClass.ActionBitField.Flag.ClearDataBuffer | ActionClass.ActionBitField.Flag.ReconfigureDataBuffer
                            | ActionClass.ActionBitField.Flag.ResetAvgCount | ActionClass.ActionBitField.Flag.UpdateRcvrFreqList
                            );

                          
                        }


                        // A bare throw keeps the original stack trace for the caller.
                        throw;

                    }

                    PostProcessing.SParameterProcessing averaging = (PostProcessing.SParameterProcessing)this.AppConfig.Averaging;

                }
            }
        }
        public  override ILinearFrequencySweep LinearFrequencySweep
        {
            get
            {
                return this.linearFrequencySweep;
            }
            set
            { this.linearFrequencySweep = value; }
        }

        public ILinearPowerSweep LinearPowerSweep
        {
            get { return this.linearPowerSweep; }
            internal set { this.linearPowerSweep = value; }
        }

        public ILogFrequencySweep LogFrequencySweep
        {
            get { return this.logFrequencySweep; }
            internal set { this.logFrequencySweep = value; }
        }

        public IEmbeddingDeembedding EmbeddingDeembedding
        {
            get { return this.embeddingDeembedding; }
            internal set { this.embeddingDeembedding = value; }
        }

        public ITrueBalancedDifferential TrueBalancedDifferentialMeasurement
        {
            get { return this.trueBalancedDifferential; }
            internal set { this.trueBalancedDifferential = value; }
        }

        public ILinearSegmentedSweep LinearSegmentedSweep
        {
            get { return this.linearSegmentedSweep; }
            internal set { this.linearSegmentedSweep = value; }
        }


        public IRFCalibrator RFCalibrator
        {
            get { return this.rfCalibrator; }
            internal set { this.rfCalibrator = value; }
        }   

        public void AutoScale()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public IImpedanceTransformation ImpedanceTransformation
        {
            get { return this.impedanceTransformation; }
            internal set { this.impedanceTransformation = value; }
        }

     
        /*
         * GenerateProcessingList is called whenever the type of n-port is changed by the user through
         * the client.  This function will generate the post processing list associated specifically with
         * X-Port processing.
         */
        internal override void GenerateProcessingList(PostProcessingTypeEnum type)
        {
            // The list is rebuilt only when the requested type differs from
            // PostProcessingPriority; otherwise the call leaves the current chain as it is.
            if (type != (this.PostProcessingPriority))
            {

                // Locking the list object keeps code that also locks it from seeing the list while
                // it is empty or partly refilled.
                lock (this.PostProcessingController.ProcessingList)
                {
                    // Order is the processing order: s-parameter processing, receiver calibration
                    // (Krakatoa only), RF calibration, reference plane, impedance transformation,
                    // then traces.
                    this.PostProcessingController.ProcessingList.Clear();
                    PostProcessingController.ProcessingList.Add(this.sparameterProcessing);
                    // The receiver calibration module is optional, so the chain has one fewer
                    // stage when it is null.
                    if (this.RcvrCalModule != null)
                    {
                        PostProcessingController.ProcessingList.Add((PostProcessing.IIPostProcessingControl)this.RcvrCalModule);
                    }
                    // The calibrator, reference plane and impedance transformation are cast to
                    // IIPostProcessingControl, so each object assigned to them must implement that
                    // interface.
                    PostProcessingController.ProcessingList.Add((PostProcessing.IIPostProcessingControl)this.RFCalibrator);
                    PostProcessingController.ProcessingList.Add((PostProcessing.IIPostProcessingControl)this.referencePlane);
                    PostProcessingController.ProcessingList.Add((PostProcessing.IIPostProcessingControl)this.impedanceTransformation);
                    PostProcessingController.ProcessingList.Add(this.tracesPostProcessing);
                }
            }

        }

        public ISparamDataCollection SparamBuffer
        {
            get { return sparamBuffer; }
            internal set { sparamBuffer = value; }
        }


        /// <summary>
        /// Forward sweep arrays (A1, B1, B2) go unchanged to the system control's HamClass along
        /// with the point count; the cast requires SysCtrl to be the concrete SystemControl.
        /// </summary>
        public void InputForwardData(float[] A1, float[] B1, float[] B2, int numPoints)
        {
             ((VallaLio.Impl.SystemControl)this.SysCtrl).HamClass.InputForwardData(A1, B1, B2, numPoints);
        }

        /// <summary>
        /// The reverse sweep uses A2 in place of A1 and otherwise follows the same path as
        /// InputForwardData.
        /// </summary>
        public void InputReverseData(float[] A2, float[] B1, float[] B2, int numPoints)
        {
             ((VallaLio.Impl.SystemControl)this.SysCtrl).HamClass.InputReverseData(A2, B1, B2, numPoints);
        }

        /// <summary>
        /// Pauses 1.5 seconds, captures the screen through the native call, then copies the
        /// temporary bitmap to fileName.
        /// </summary>
        public override void WSaveBMPFile(string fileName)
        {
            System.Threading.Thread.Sleep(1500);
            TransmisionReflection.write_bitmap(!SysCtrl.MarkerController.MarkerTable); //enum is opposite of actual MarkerTable bool.
            this.SaveBMPFile(fileName);
        }

        /// <summary>
        /// Same capture sequence as WSaveBMPFile, then converts the temporary bitmap to PNG.
        /// </summary>
        public override void WSavePNGFile(string fileName)
        {
            System.Threading.Thread.Sleep(1500);
            TransmisionReflection.write_bitmap(!SysCtrl.MarkerController.MarkerTable); //enum is opposite of actual MarkerTable bool.
            this.SavePNGFile(fileName);
        }


        /// <summary>
        /// Same capture sequence as WSaveBMPFile, then converts the temporary bitmap to JPEG.
        /// </summary>
        public override void WSaveJPGFile(string fileName)
        {
            System.Threading.Thread.Sleep(1500);
            TransmisionReflection.write_bitmap(!SysCtrl.MarkerController.MarkerTable); //enum is opposite of actual MarkerTable bool.
            this.SaveJPGFile(fileName);
        }


        public override void SaveBMPFile(string fileName)
        { // test by try/catch.  I should get an IO exception, so I rethrow it.
            // Every image saver reads the same temporary path, so one of them returns the last
            // bitmap written there, whether or not a fresh capture preceded it.
            String defaultFilePath = SysCtrl.SystemPath.DefaultData + "\\Temp\\image.bmp";
            try
            {
              // The true argument overwrites an existing file at fileName instead of failing.
              System.IO.File.Copy(defaultFilePath, fileName, true);
            }
            catch (Exception ex)
            {
                // Copy errors are recorded in exx, logged, and rethrown to the caller.
                this.exx = ex;
                MtELWrapper.WriteErrorToEventLog("Could not create file", ex);

                throw;
            }
        }


        public override void SavePNGFile(string fileName)
        { // test by try/catch.  I should get an IO exception, so I rethrow it.
            String defaultFilePath = SysCtrl.SystemPath.DefaultData + "\\Temp\\image.bmp";
            // The bitmap is loaded before the try block, so a missing or unreadable temporary file
            // throws straight to the caller without being logged.
            System.Drawing.Bitmap b = new System.Drawing.Bitmap(defaultFilePath);
            try
            {
                b.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
            }
            catch (Exception ex)
            {
                this.exx = ex;
                MtELWrapper.WriteErrorToEventLog("Could not create file", ex);

                throw;
            }
            finally
            {
                // Disposing the bitmap releases its hold on the temporary image so the next
                // capture can replace it.
                b.Dispose();
            }
        }

        public override void SaveJPGFile(string fileName)
        {// test by try/catch.  I should get an IO exception, so I rethrow it.
            String defaultFilePath = SysCtrl.SystemPath.DefaultData + "\\Temp\\image.bmp";
            // Same load-convert-dispose pattern as SavePNGFile, saving with the JPEG encoder
            // instead.
            System.Drawing.Bitmap b = new System.Drawing.Bitmap(defaultFilePath);
            try
            {
                b.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch (Exception ex)
            {
                this.exx = ex;
                MtELWrapper.WriteErrorToEventLog("Could not create file", ex);

                throw;
            }
            finally
            {
                b.Dispose();
            }
        }

        public override void SaveS2PFile(string fileName)
        {
            // FileMode.Create replaces any existing file, and FileShare.None keeps other handles
            // out while the file is written.
            System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);

            // Disposing the writer flushes it and closes fs, including when ProcessS2PFile throws.
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs))
            {
                
                ProcessS2PFile(sw, fileName);

            }
            fs.Close();
        }

        /// <summary>
        /// Private single-port variant, reached through SaveSXPFile; same create, write and close
        /// pattern as SaveS2PFile.
        /// </summary>
        private void SaveS1PFile(string fileName)
        {
            System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);

            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs))
            {

                ProcessS1PFile(sw, fileName);

            }
            fs.Close();
        }

        /// <summary>
        /// Three-port variant, reached only when SaveSXPFile finds the external test set on.
        /// </summary>
        private void SaveS3PFile(string fileName)
        {
            System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);

            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs))
            {

                ProcessS3PFile(sw, fileName);

            }
            fs.Close();
        }

        

        /// <summary>
        /// Four-port variant, also gated on the external test set in SaveSXPFile.
        /// </summary>
        private void SaveS4PFile(string fileName)
        {
            System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);

            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs))
            {

                ProcessS4PFile(sw, fileName);

            }
            fs.Close();
        }

        /// <summary>
        /// Dispatches on the port count. A type not matched by the switch writes no file and
        /// returns normally.
        /// </summary>
        public override void  SaveSXPFile(string fileName, ObneTec.MTEnum.SXPFileType type)
        {
            try
            {
                switch (type)
                {
                    case SXPFileType.SinglePort:
                        SaveS1PFile(fileName);
                        break;
                    case SXPFileType.TwoPort:
                        SaveS2PFile(fileName);
                        break;
                    case SXPFileType.ThreePort:
                        // Three- and four-port files need the external test set; without it a
                        // NotAvailable VNAArgumentException is thrown before any file is opened.
                        if (SysConfig.IsExternalPortsTestSetOn)
                            SaveS3PFile(fileName);
                        else
                            throw new VNAArgumentException(ExceptionEnum.NotAvailable, "Ext. Test Set need for this operation.", "Not Available.");
                        break;
                    case SXPFileType.FourPort:
                        if (SysConfig.IsExternalPortsTestSetOn)
                            SaveS4PFile(fileName);
                        else
                            throw new VNAArgumentException(ExceptionEnum.NotAvailable, "Ext. Test Set need for this operation.", "Not Available.");
                        break;
                }
            }
            catch (System.IO.IOException )
            {
                // IO failures from opening or writing the file reach the caller as a
                // VNAArgumentException with the IOException code.
                throw new VNAArgumentException(ExceptionEnum.IOException, "IO Exception.", "Bad Parameter.");
                
                
            }
            catch (VNAArgumentException argEx)
            {
                // VNAArgumentExceptions, including the NotAvailable error above, pass through
                // without being logged.
                throw argEx;
            }
            catch (Exception ex)
            {
                // Any other exception is logged before it is rethrown.
                MtELWrapper.WriteErrorToEventLog("Exception caught in SaveSXPFile.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Writes the two-port mixed-mode file through ProcessM2PFile; the file handling matches
        /// SaveS2PFile.
        /// </summary>
        public void  SaveM2PFile(string fileName)
        {
            System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);

            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs))
            {
                
                ProcessM2PFile(sw, fileName);
               
            }
            fs.Close();
          
        }

        /// <summary>
        /// Three-port mixed-mode counterpart of SaveM2PFile.
        /// </summary>
        public void SaveM3PFile(string fileName)
        {
            System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);

            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs))
            {

                ProcessM3PFile(sw, fileName);

            }
            fs.Close();

        }

        /// <summary>
        /// Four-port file with one differential pair, written through ProcessM4POneDiffFile.
        /// </summary>
        public void SaveM4PPFileOneDiff(string fileName)
        {
            System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);

            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs))
            {

                ProcessM4POneDiffFile(sw, fileName);

            }
            fs.Close();
        }

        /// <summary>
        /// Four-port file with two differential pairs, written through ProcessM4PTwoDiffFile.
        /// </summary>
        public void SaveM4PFileTwoDiff(string fileName)
        {
            System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);

            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs))
            {

                ProcessM4PTwoDiffFile(sw, fileName);

            }
            fs.Close();
        }

        /// <summary>
        /// Maps a single port to the buffer table entry for that port: Port1 to S34, Port2 to S21m,
        /// Port3 to S24, Port4 to S12m. Any other value falls back to S34, the same entry as Port1.
        /// </summary>
        private SparamTableEnum GetAppropSparamToUse(PortNumberEnum p)
        {
            SparamTableEnum toreturn = SparamTableEnum.S34;

            switch (p)
            {
                case PortNumberEnum.Port1: toreturn = SparamTableEnum.S34; break;
                case PortNumberEnum.Port2: toreturn = SparamTableEnum.S21m; break;
                case PortNumberEnum.Port3: toreturn = SparamTableEnum.S24; break;
                case PortNumberEnum.Port4: toreturn = SparamTableEnum.S12m; break;
            }
            return toreturn;
        }

        /// <summary>
        /// Converts the ordered port pair with ConvertTwoPortToTransmissionPort, then maps the
        /// result to a buffer table entry. A result outside the six listed cases falls back to S31,
        /// the same entry as S12.
        /// </summary>
        private SparamTableEnum GetAppropSparamToUse(PortNumberEnum x, PortNumberEnum y)
        {
            SparamTableEnum toreturn = SparamTableEnum.S31;
            TransmissionPort p = HelperFunctions.ConvertTwoPortToTransmissionPort(x, y);

            switch (p)
            {
                case TransmissionPort.S12: toreturn = SparamTableEnum.S31; break;
                case TransmissionPort.S13: toreturn = SparamTableEnum.S32; break;
                case TransmissionPort.S14: toreturn = SparamTableEnum.S41; break;
                case TransmissionPort.S23: toreturn = SparamTableEnum.S31m;break;
                case TransmissionPort.S24: toreturn = SparamTableEnum.S42; break;
                case TransmissionPort.S34: toreturn = SparamTableEnum.S43; break;
            }
            return toreturn;
        }

        /// <summary>
        /// One port s-data and opposing port d-data.
        /// </summary>
        /// <param name="myOutBuffer"></param>
        /// <param name="p1"></param>
        /// <param name="s"></param>
        /// <param name="s2"></param>
        /// <param name="type"></param>
        /// <param name="srtindex"></param>
        /// <param name="endindex"></param>
        private void PerformMixedModePairSingleton(List<FloatComplex> myOutBuffer, MixedModePortPairEnum p1, MixedModeSingleEndedPortEnum s, MixedModeSingleEndedPortEnum s2, MixedModeEnum type, Int32 srtindex, Int32 endindex)
        {
            // k is 1/√2, about 0.7071.
            double k = 1 / Math.Sqrt(2);
            FloatComplex halfData = new FloatComplex(.5, 0);
            FloatComplex twoBalaced = new FloatComplex(k, 0);

            // The ports start at defaults and are passed by ref so the helper calls can replace
            // them with the ports of the requested pair and singleton.
            PortNumberEnum sideOne = PortNumberEnum.Port1;
            PortNumberEnum sidetwo = PortNumberEnum.Port2;
            PortNumberEnum singleEnded = PortNumberEnum.Port3;
            PortNumberEnum secondEnded = PortNumberEnum.Port4;

            ObneTec.Utilities.HelperClass.GetIndividualPortPair(ref sideOne, ref sidetwo, p1);
            ObneTec.Utilities.HelperClass.GetSingletonPortPair(ref singleEnded, s);
            ObneTec.Utilities.HelperClass.GetSingletonPortPair(ref secondEnded, s);
        }

        

        /// <summary>
        /// Performs the M2P calculation.
        /// </summary>
        private void PerformM2PCalc(IDictionary<ObneTec.MTEnum.MixedModeEnum, List<CenterSpace.NMath.Core.FloatComplex>> list, Int32 start, Int32 end)
        {
            // Resolves Pair1 of the M2P setup into two physical ports, then fills the four
            // mixed-mode lists from four buffered complex traces for points start up to end - 1.
            MixedModePortPairEnum pair1 = MXPSetups.M2PSetup.Pair1;

            double k = 1 / Math.Sqrt(2);
            FloatComplex halfData = new FloatComplex(.5, 0);
            FloatComplex twoBalaced = new FloatComplex(k, 0);

            PortNumberEnum Port1 = PortNumberEnum.Port1;
            PortNumberEnum Port2 = PortNumberEnum.Port2;

            // Port1 and Port2 begin at defaults and are overwritten by reference with the two
            // ports that make up the configured pair.
            ObneTec.Utilities.HelperClass.GetIndividualPortPair(ref Port1, ref Port2, pair1);

            // p1 and p2 come from the single-port entries of the two ports, and p3 and p4 come
            // from the pair entries in each order.
            SparamTableEnum ignition = GetAppropSparamToUse(Port1);
            SparamTableEnum atfField = GetAppropSparamToUse(Port2);

            SparamTableEnum dd12 = GetAppropSparamToUse(Port1, Port2);
            SparamTableEnum dd21 = GetAppropSparamToUse(Port2, Port1);

            // The four buffers are indexed by point, so each must hold at least end entries.
            List<FloatComplex> p1 = this.SparamBuffer[ignition].DataBuffer;
            List<FloatComplex> p2 = this.SparamBuffer[atfField].DataBuffer;

            List<FloatComplex> p3 = this.SparamBuffer[dd12].DataBuffer;
            List<FloatComplex> p4 = this.SparamBuffer[dd21].DataBuffer;

            // Each list in the dictionary must already contain at least end elements, because the
            // loop assigns by index and never adds entries.
            for (int i = start; i < end; i++)
            {
                // For p1 = p2 = 1 and p3 = p4 = 0.2, SDD21 = 0.5·(1 − 0.2 − 0.2 + 1) = 0.8 and
                // SCC21 = 0.5·2.4 = 1.2, while SCD21 and SDC21 both come to 0. Symmetric inputs
                // therefore give no mode conversion.
                list[MixedModeEnum.SDD21][i] = halfData * (p1[i] - p3[i] - p4[i] + p2[i]);
                list[MixedModeEnum.SCC21][i] = halfData * (p1[i] + p3[i] + p4[i] + p2[i]);
                list[MixedModeEnum.SCD21][i] = halfData * (p1[i] + p3[i] - p4[i] - p2[i]);
                list[MixedModeEnum.SDC21][i] = halfData * (p1[i] - p3[i] + p4[i] - p2[i]);
            }
        }
    }
}
