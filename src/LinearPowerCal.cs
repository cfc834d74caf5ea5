/*
 * Runs, saves and loads a linear power calibration for one channel and port, keeping each result
 * as an XML file in a setup folder and a copy in the serialization folder. PerformCal sets up the
 * start function and hands the run to the hardware controller, then attaches handlers to the
 * SystemAction's power-cal sweep that forward its abort, status and progress events as this
 * object's own. Each handler detaches itself. queryDSPDataSaveToFile turns the sweep's offsets
 * into a LINEAR_CAL_CONFIG and writes it with saveSingleCalDataFile, whose layout the two XML
 * readers parse back. LoadCal checks a file, installs its data in the DSP channel config's
 * coefficient table, and switches the linear cal off and back on around processLoadCal, which
 * forces a commit and reads whether the recall succeeded.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.IO;
using System.ComponentModel;

using ObneTec;
using ObneTec.VNAException;

using AC_ManagedDspTypes;
using DspConfig = Mobius_USB_Interface_Krakatoa.DspConfig;
using PowerCalPowerSweep = VallaLio.Impl.Sweep.PowerCalPowerSweep;

namespace VallaLio.Impl
{
    /// <summary>
    /// Binary-serializable through ISerializable. Beyond the base class state, only
    /// TargetStartPower is stored.
    /// </summary>
    [Serializable]
    internal class LinearPowerCal : BasePowerMeterCal, ILinearPowerCalibration, ISerializable
    {
        #region Data

        /// <summary>
        /// Power the user wants at the start of the sweep. TargetStopPower moves the port's stop
        /// power by the gap between this value and the port's source start power.
        /// </summary>
        private float targetStartPower;
        /// <summary>
        /// Refreshed by the PowerSweepPortPower getter. TargetStopPower reads this field directly,
        /// after the getter has already refreshed it in the same call.
        /// </summary>
        private IPowerSweepPortPower powerSweepPortPower;

        #endregion

        #region Events

        /// <summary>
        /// Raised with this object as sender, both when the sweep reports abort-complete and when
        /// it reports an abort.
        /// </summary>
        public override event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalAbortCompleteEvent;
        /// <summary>
        /// Raised with each progress value the sweep reports.
        /// </summary>
        public override event EventHandler<OneParamEventArg<float>> PercentageCompleteChangeEvent;
        /// <summary>
        /// Raised with the sweep's power-cal status.
        /// </summary>
        public override event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalStatusEvent;
        /// <summary>
        /// Raised with null event data whenever TargetStartPower actually changes value.
        /// </summary>
        public event EventHandler UpdateEffRangeIfNeededEvent;

        #endregion

        #region Private And Protected Methods/Propoerties

        /// <summary>
        /// Resolved on every access, so a later change to CurrentChannelPerform or
        /// CurrentPortPerform is picked up.
        /// </summary>
        IPowerSweepPortPower PowerSweepPortPower
        {
            get
            {
                // Channel is indexed by the enum's integer value and the port collection by the
                // enum itself. The lookup result also overwrites the cached field.
                powerSweepPortPower = SysCtrl.ChannelCollection[(int)CurrentChannelPerform].TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[(CurrentPortPerform)];
                return powerSweepPortPower;
            }
        }

        #endregion

        public LinearPowerCal(IIHardwareCalController ctrl, MTEnum.PortNumberEnum port, MTEnum.ChannelEnum channel, float dfltSrcPwr)
            : base(ctrl, port, channel)
        {
            // Every per-port cal file lives in this folder, named "<channel>_<port>LinearCal.xml"
            // from the enum names and fileType.
            this.setupdir = this.sp.DependenciesFolderPath + "\\LinearPowerCal\\";
            // Starts from the caller's default source power. SetToDefault later replaces it with
            // -20.
            this.targetStartPower = dfltSrcPwr;
            this.fileType = "LinearCal";
        }

        /// <summary>
        /// Parses a cal file written by saveSingleCalDataFile into the temp cal data of
        /// LinearPowerCalControl. Element values are read with ReadElementContentAs*, which also
        /// consume their end tags. An unlisted element is not consumed, so the next EndElement that
        /// Read reaches ends the loop. Any failure, including a premature end of file, is rethrown
        /// as a plain Exception whose message starts with "Fail to read: ".
        /// </summary>
        public override void loadSingleCalDataFileToDSP(string filename)
        {
            try
            {
                ILPCCalData tempLPCCalData = ((LinearPowerCalControl)SysCtrl.Diagnostics.HardwareCal.LinearPowerCalCtrl).TempLPCCalData; 
                bool InExit = false;
                XmlTextReader textReader = new XmlTextReader(filename);
                textReader.XmlResolver = null;
                // The shared temp table is cleared first because readContentAsStringList appends
                // rows. Without the clear, a second load would stack onto the first load's rows.
                // DataFreq is cleared with it for the same reason.
                tempLPCCalData.Pwr_offset_tbl.Clear(); 
                tempLPCCalData.DataFreq.Clear();
                while (!InExit)
                {
                    if (!textReader.Read())
                    {
                        // The file ended before any closing tag ended the loop.
                        throw new XmlException("Unexpected end of file.");
                    }
                    switch (textReader.NodeType)
                    {
                        case System.Xml.XmlNodeType.Element:
                            switch (textReader.Name)
                            {
                                case "ChannelNum":
                                    // The file stores 1-based numbers, as written at the +1 in
                                    // saveSingleCalDataFile; they are held 0-based here. For
                                    // example, a PortNum of 2 becomes 1.
                                    tempLPCCalData.ChannelNum = (uint)textReader.ReadElementContentAsInt() - 1;
                                    break;
                                case "PortNum":
                                    tempLPCCalData.PortNum = (uint)(textReader.ReadElementContentAsInt()) - 1;
                                    break;
                                case "TargetStartPower":
                                    tempLPCCalData.TargetStartPwr = textReader.ReadElementContentAsFloat();
                                    break;
                                case "TargetStopPower":
                                    tempLPCCalData.TargetStopPwr = textReader.ReadElementContentAsFloat();
                                    break;
                                case "NumFreqPts":
                                    tempLPCCalData.NumFreqPts = (uint)textReader.ReadElementContentAsInt();
                                    break;
                                case "PowerPoints":
                                    tempLPCCalData.PowerPoints = (uint)textReader.ReadElementContentAsInt();
                                    break;
                                case "StartPower":
                                    tempLPCCalData.StartPower = textReader.ReadElementContentAsFloat();
                                    break;
                                case "StopPower":
                                    tempLPCCalData.StopPower = textReader.ReadElementContentAsFloat();
                                    break;
                                case "SourceAtten":
                                    tempLPCCalData.SourceAtten = textReader.ReadElementContentAsFloat();
                                    break;
                                case "PowerOffset":
                                    tempLPCCalData.PowerOffset = textReader.ReadElementContentAsFloat();
                                    break;
                                case "TimeStamp":
                                    ITimeStamp ts = new TimeStamp();
                                    // A readable time stamp both fills the temp data and marks the
                                    // cal as existing with that date and time. An unreadable one
                                    // marks the cal as absent, but the rest of the file is still
                                    // parsed.
                                    if (ReadTimeElement(textReader, ref ts))
                                    {
                                        tempLPCCalData.TimeStamp = ts;
                                        InternalCalInfo.TimeStamp = new DateTime((int)ts.Year, (int)ts.Month, (int)ts.Date, (int)ts.Hour, (int)ts.Minute, (int)ts.Second);
                                        InternalCalInfo.CalExist = true;
                                    }
                                    else
                                    {
                                        InternalCalInfo.CalExist = false;
                                    }
                                    break;
                                case "LPC_Version":
                                    tempLPCCalData.Lpc_ver = (uint)textReader.ReadElementContentAsInt();
                                    break;
                                case "PowerOffsetTable":
                                    // One table per frequency. Each call appends that table's
                                    // frequency to DataFreq and its offsets to Pwr_offset_tbl,
                                    // which is why both lists are cleared above.
                                    readContentAsStringList(textReader, tempLPCCalData); 
                                    break;
                                case "Checksum":
                                    tempLPCCalData.CheckSum = textReader.ReadElementContentAsInt();
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case System.Xml.XmlNodeType.EndElement:
                            // The first end tag the loop itself reaches stops parsing. Elements
                            // after it are never read.
                            InExit = true;
                            break;
                        default:
                            break;
                    }
                }
                textReader.Close();
            }
            catch (Exception exception)
            {
                throw new Exception("Fail to read: " + exception.Message);
            }
        }

        /// <summary>
        /// Returns false without asking the hardware when the controller is not a HardwareCal. A
        /// VNASystemException from the check is reported in a yes/no message box and also gives
        /// false. Other exceptions propagate.
        /// </summary>
        public bool CheckPowerMeterConnection()
        {
            bool connection = false;
            if (HardwareController is HardwareCal)
            {
                HardwareCal cal = (HardwareCal)HardwareController;
                try
                {
                    connection = cal.CheckPowerMeterConnectivity(this);
                }
                catch (VNASystemException)
                {
                    this.InformPowerMeterErrors(MTEnum.PowerMeterError.ErrorCheckPM, MTEnum.DisplayInfoType.InMessageBoxWithYNButton);
                    connection = false;
                }
            }
            return connection;
        }
        /// <summary>
        /// Counterpart of checkIfRestoreCalOnNeeded. If the port's linear cal is off, it is
        /// switched on and the active channel's current application is committed. needRestoreCalOn
        /// is cleared whether or not anything changed.
        /// </summary>
        protected override void restoreCalOnStatus()
        {
            if (!PowerSweepPortPower.IsLinearCalOn)
            {
                //if the cal is off, set its linear cal exist to true then turn it on. 
                //after then, committ the state. 
                ((PowerSweepPortPower)PowerSweepPortPower).SetLinearCalExistFlag(true);
                PowerSweepPortPower.IsLinearCalOn = true;
                SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
            }

            this.needRestoreCalOn = false;
        }
        /// <summary>
        /// Switches the port's linear cal off and force-commits CurrentChannelPerform, recording in
        /// needRestoreCalOn that it must be switched back on. When the cal is already off, nothing
        /// is changed and the flag is left as it was.
        /// </summary>
        protected override void checkIfRestoreCalOnNeeded()
        {
            if (PowerSweepPortPower.IsLinearCalOn)
            {
                PowerSweepPortPower.IsLinearCalOn = false;
                SysCtrl.ForceCommit(CurrentChannelPerform);
                needRestoreCalOn = true;
            }
        }

        /// <summary>
        /// Writes the last sweep run's result to this channel and port's file, then copies that
        /// file into the serialization folder.
        /// </summary>
        protected override void queryDSPDataSaveToFile()
        {
            MakeSurePathExists(this.sp.DependenciesFolderPath);
            MakeSurePathExists(this.setupdir);
            // For example, "<channel>_<port>LinearCal.xml", built from the enum names.
            string fileName = this.CurrentChannelPerform.ToString() + "_" + this.CurrentPortPerform.ToString() + this.fileType + ".xml";
            string file = this.setupdir + fileName;
            // The hard cast throws if ActionClass is not a SystemAction. The as-cast gives null
            // when no sweep is held, and then no file is written here.
            PowerCalPowerSweep run = ((VallaLio.Impl.ActionClass.SystemAction)this.ActionClass).m_powerCalPowerSweep as PowerCalPowerSweep;
            if (run != null)
            {
                // The run's offsets at its one CW frequency, one per power step.
                DspConst.LINEAR_CAL_CONFIG linearPowerCal = new DspConst.LINEAR_CAL_CONFIG();
                linearPowerCal.time_stamp = VallaLio.Impl.ActionClass.ActionHelper.GetTimeStamp(this.InternalCalInfo.DspTimeStamp);
                linearPowerCal.numFreqPts = 1;
                // One table entry per power step. For example, 5 offsets become PowerPoints 5 and
                // PowerIndex0 to PowerIndex4.
                linearPowerCal.power_Pts = run.CWFrequencyPowerOffsetList.Count;
                linearPowerCal.power_start = run.StartPower;
                linearPowerCal.power_stop = run.StopPower;
                linearPowerCal.datafreq = new double[] { run.CWFrequency };
                // Keeps only the powerOffset value of each list entry, in list order.
                linearPowerCal.pwr_offset_tbl = run.CWFrequencyPowerOffsetList.ConvertAll(offset => offset.powerOffset).ToArray();
                saveSingleCalDataFile(file, linearPowerCal);
            }
            // Runs even when no run existed, so a file left by an earlier cal is copied again,
            // overwriting the serialization copy.
            if (File.Exists(file))
            {
                string temp = this.SysCtrl.SystemPath.SerializationPath + fileName;
                File.Copy(file, temp, true);
            }
        }

        /// <summary>
        /// Prepares the start function and runs the linear cal through the hardware controller. The
        /// sweep's events are subscribed only after Perform returns.
        /// </summary>
        protected override void PerformCal()
        {
            try
            {
                this.ActionClass.StartFunction.ChannelEnum = (int)this.CurrentChannelPerform;
                this.ActionClass.StartFunction.Port = (int)this.CurrentPortPerform;
                // The start function gets the offset between target and source start power. For
                // example, target -20 and source start -10 give TargetPower -10.
                this.ActionClass.StartFunction.TargetPower = this.TargetStartPower - PowerSweepPortPower.StartPower;

                SysCtrl.FirePowerCalInitiatedEventIfNeeded(MTEnum.PowerCalType.LinearTrigger);
                try
                {
                    HardwareController.Perform(DspConst.START_FUNCTION.PRF_LINEAR_CAL, this, MTEnum.HardwareCalEnum.LinearPowerCal);
                }
                catch (VNAException.VNASystemException e)
                {
                    // LPCNotCompleted is swallowed and only clears InPowerCalState. Any other
                    // VNASystemException is rethrown.
                    if (e.ErrorCode == VNAException.ExceptionEnum.LPCNotCompleted)
                    {//just eat this exception;the LPC should have been on.
                        this.InPowerCalState = false;

                    }
                    else
                    {
                        throw;
                    }
                }
                // Each handler attached here removes itself the first time it handles its event.
                // The progress handler is the exception: it removes itself only on a value of
                // exactly 100.
                if (this.ActionClass is VallaLio.Impl.ActionClass.SystemAction)
                {
                    VallaLio.Impl.ActionClass.SystemAction actionClass = (VallaLio.Impl.ActionClass.SystemAction)this.ActionClass;
                    if (null != actionClass.m_powerCalPowerSweep)
                    {
                        actionClass.m_powerCalPowerSweep.CalAbortEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(m_powerCalPowerSweep_CalAbortEvent);
                        actionClass.m_powerCalPowerSweep.CalPercentageChangeEvent += new EventHandler<OneParamEventArg<float>>(m_powerCalPowerSweep_CalPercentageChangeEvent);
                        actionClass.m_powerCalPowerSweep.PowerCalStatusEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(m_powerCalPowerSweep_PowerCalStatusEvent);
                        actionClass.m_powerCalPowerSweep.CalAbortCompleteEvent += m_powerCalPowerSweep_CalAbortCompleteEvent;
                    }
                }
            }

            catch (Exception e)
            {
                throw e;
            }

        }

        /// <summary>
        /// Forwards the sweep's abort-complete status with this object as sender, then unsubscribes
        /// this handler. The unchecked cast holds because the handler is attached only when
        /// ActionClass is a SystemAction.
        /// </summary>
        void m_powerCalPowerSweep_CalAbortCompleteEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            if (null != this.CalAbortCompleteEvent)
            {
                this.CalAbortCompleteEvent(this, e);
            }
            VallaLio.Impl.ActionClass.SystemAction actionClass = (VallaLio.Impl.ActionClass.SystemAction)this.ActionClass;
            // The detach checks m_powerCalPowerSweep and unsubscribes from it.
            if (null != actionClass.m_powerCalPowerSweep)
            {
                actionClass.m_powerCalPowerSweep.CalAbortCompleteEvent -= m_powerCalPowerSweep_CalAbortCompleteEvent;
            }

        }
        /// <summary>
        /// InPowerCalState is cleared only when CalStatusEvent has a subscriber. The handler then
        /// unsubscribes itself either way.
        /// </summary>
        void m_powerCalPowerSweep_PowerCalStatusEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            if (null != this.CalStatusEvent)
            {
                this.InPowerCalState = false;
                this.CalStatusEvent(this, e);

            }
            if (this.ActionClass is VallaLio.Impl.ActionClass.SystemAction)
            {
                VallaLio.Impl.ActionClass.SystemAction actionClass = (VallaLio.Impl.ActionClass.SystemAction)this.ActionClass;
                if (null != actionClass.m_powerCalPowerSweep)
                {
                    actionClass.m_powerCalPowerSweep.PowerCalStatusEvent -= m_powerCalPowerSweep_PowerCalStatusEvent;
                }
            }
        }

        /// <summary>
        /// Forwards every progress value. The handler stays attached until a value equal to 100.0
        /// arrives, so a run that stops short keeps it subscribed.
        /// </summary>
        private void m_powerCalPowerSweep_CalPercentageChangeEvent(object sender, OneParamEventArg<float> e)
        {
            if (null != this.PercentageCompleteChangeEvent)
            {
                this.PercentageCompleteChangeEvent(this, e);
            }
            if (e.Arg1 == 100.0 && this.ActionClass is VallaLio.Impl.ActionClass.SystemAction)
            {
                VallaLio.Impl.ActionClass.SystemAction actionClass = (VallaLio.Impl.ActionClass.SystemAction)this.ActionClass;
                if (null != actionClass.m_powerCalPowerSweep)
                {
                    actionClass.m_powerCalPowerSweep.CalPercentageChangeEvent -= m_powerCalPowerSweep_CalPercentageChangeEvent;
                }
            }
        }

        /// <summary>
        /// Ends the cal state and reports the abort through CalAbortCompleteEvent. Only this abort
        /// handler is detached, so the abort-complete handler can still raise the same event later.
        /// </summary>
        private void m_powerCalPowerSweep_CalAbortEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            this.InPowerCalState = false;
            if (null != this.CalAbortCompleteEvent)
            {
                this.CalAbortCompleteEvent(this, e);
            }

            if (this.ActionClass is VallaLio.Impl.ActionClass.SystemAction)
            {
                VallaLio.Impl.ActionClass.SystemAction actionClass = (VallaLio.Impl.ActionClass.SystemAction)this.ActionClass;
                if (null != actionClass.m_powerCalPowerSweep)
                {
                    actionClass.m_powerCalPowerSweep.CalAbortEvent -= m_powerCalPowerSweep_CalAbortEvent;
                }
            }


        }

        #region new implemented interface methods -- because they have slightly different functioning for IPowerSweep

        /// <summary>
        /// Copies the current channel and port's cal file to fileName, overwriting it. A missing
        /// cal file raises a FileNotFound VNAArgumentException. Otherwise the result is always
        /// true.
        /// </summary>
        public override bool SaveCal(string fileName)
        {
            bool returnValue = true;
            try
            {
                MakeSurePathExists(this.sp.DependenciesFolderPath);
                MakeSurePathExists(this.setupdir);
                // The linear cal file the cal wrote for the current channel and port is copied out.
                string oldLinearCalFileDirectory = this.setupdir + this.CurrentChannelPerform.ToString() + "_" + this.CurrentPortPerform.ToString() + this.fileType + ".xml";
                if (File.Exists(oldLinearCalFileDirectory))
                {
                    File.Copy(oldLinearCalFileDirectory, fileName, true);
                }
                else
                {
                    // The message names the channel and port that have no cal file.
                    throw new VNAArgumentException(ExceptionEnum.FileNotFound, "Cal does not exist for " + CurrentChannelPerform.ToString() + "_" + CurrentPortPerform.ToString(), "No Calibration"); 
                }
            }
            catch
                (Exception e)
            {
                throw e;
            }
            return returnValue;

        }
        /// <summary>
        /// Loads a cal file that may come from another port. The port and type are read from the
        /// file itself, and the old cal for that port is backed up first. The data is then
        /// installed in the DSP channel's coefficient table and copied to the setup and
        /// serialization folders. processLoadCal performs the recall, and the cal is switched back
        /// on only after it succeeds.
        /// </summary>
        public override bool LoadCal(string fileName)
        {
            bool returnValue = true;
            // The DSP config is looked up by the start function's DSP channel before any file is
            // read, so a failed lookup throws before the backup.
            DspConfig config = (DspConfig)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)(this.ActionClass.StartFunction.DSPChannel)).Config;

            try
            {

                int port = readPortNum(fileName);
                string calType = readCalType(fileName);
                this.backUpOldCal(this.CurrentChannelPerform, (MTEnum.PortNumberEnum)port);

                MakeSurePathExists(this.sp.DependenciesFolderPath);
                MakeSurePathExists(this.setupdir);
                PowerCalPowerSweep powertemp;

                string filetemp = "";


                // Only files whose cal type contains "LinearPowerCal" are accepted. Any other type
                // returns false after the backup, with nothing else changed.
                if (calType.Contains("LinearPowerCal"))
                {
                    powertemp = new PowerCalPowerSweep();
                    if (File.Exists(fileName))
                    {
                        // A false result from the sweep loader returns false before the cal state
                        // or the coefficient table is touched.
                        returnValue = powertemp.LoadPowerCalFrequencyOffsetData(fileName);
                    }
                    if (!returnValue)
                    {
                        return returnValue;
                    }
                    // The cal is switched off only once the file is read, so a refused file leaves it as it was.
                    this.checkIfRestoreCalOnNeeded();
                    // When the table is empty and the file is for port 1, the same sweep object is
                    // also stored under key 0. For example, an empty table and port 1 leave keys 0
                    // and 1 holding powertemp.
                    if(config.PowerSweepPowerCalCoeffients.Count == 0 && port == 1)
                    {
                        config.PowerSweepPowerCalCoeffients.Add(0, powertemp);
                    }
                    // Removing first lets Add replace an existing entry for the port instead of
                    // throwing on a duplicate key.
                    config.PowerSweepPowerCalCoeffients.Remove(port);
                    config.PowerSweepPowerCalCoeffients.Add(port, powertemp);

                    // The destination uses the file's port, not CurrentPortPerform.
                    filetemp = this.setupdir + this.CurrentChannelPerform.ToString() + "_" + ((MTEnum.PortNumberEnum)port).ToString() + this.fileType + ".xml";
                     //  avoid DSP receive ReadOnly file.
                     if (File.Exists(filetemp))
                     {
                         FileAttributes attributestemp = File.GetAttributes(filetemp);
                         if ((attributestemp & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                         {
                             // XOR clears the ReadOnly bit here because the check above ensures it
                             // is set.
                             attributestemp = attributestemp ^ FileAttributes.ReadOnly;
                             File.SetAttributes(filetemp, attributestemp);
                         }
                     }

                }
                else
                {
                    returnValue = false;
                    return returnValue;
                }
                // Skipped when loading the setup file itself. Otherwise the file is copied over
                // the destination and then rewritten in place, by truncating it and saving the
                // parsed document back.
                if (fileName != filetemp)
                {
                    File.Copy(fileName, filetemp, true);
                    this.isLoadCal = true;

                    XmlDocument m_XmlDoc = new XmlDocument();
                    m_XmlDoc.XmlResolver = null;

                    FileStream fs = new FileStream(filetemp,
                                                System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
                    m_XmlDoc.Load(fs);
                    fs.Seek(0, SeekOrigin.Begin);
                    fs.SetLength(0);
                    m_XmlDoc.Save(fs);
                    fs.Close();
                }
                // The result of the DSP recall decides the return value and whether the copy below
                // happens.
                returnValue = this.processLoadCal(port);

                if (returnValue && File.Exists(filetemp))
                {

                    string fileNametemp = this.CurrentChannelPerform.ToString() + "_" + ((MTEnum.PortNumberEnum)port).ToString() + this.fileType + ".xml";
                    string filetempt = this.SysCtrl.SystemPath.SerializationPath + fileNametemp;
                    // The serialization copy is made from the file that was loaded, not from the
                    // rewritten setup file.
                    File.Copy(fileName, filetempt, true);
                    // Switches the cal back on after the checkIfRestoreCalOnNeeded call above.
                    restoreCalOnStatus();
                }
            }
            catch (Exception ex)
            {
                returnValue = false;
                // Any failure is rethrown. The cal may stay switched off, and the coefficient
                // table may already hold the new entry.
                throw ex;
            }
            return returnValue;

        }
        /// <summary>
        /// Sends the loaded linear-cal coefficients by forcing a commit on Chan1, then restarts
        /// sweeping on this ActionClass, whatever RecallSucceed says.
        /// </summary>
        protected override bool processLoadCal(int portNum)
        {
            bool returnValue = false;
            this.ActionClass.StartFunction.ChannelEnum = (int)this.CurrentChannelPerform;
            this.ActionClass.StartFunction.Port = portNum;
            // The front panel stays disabled for the whole send and recall and is re-enabled
            // before return, also when an exception is thrown.
            this.SysCtrl.DisableFrontPanel(true);
            try
            {
            // The coefficient send is flagged on Chan1's action object and the commit below is
            // forced on Chan1. The result is read from RecallSucceed right after the commit, so it
            // relies on the commit finishing the recall synchronously.
            this.SysCtrl.ActionCollectionInstance[MTEnum.ChannelEnum.Chan1].TrActionObj.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSendLinearCalCoefficient);
            // Reset before the commit. The event is not waited on in this method.
            LoadedCalCompleteEvent.Reset();
            SysCtrl.ForceCommit(MTEnum.ChannelEnum.Chan1);

            returnValue = ((LinearPowerCalControl)SysCtrl.Diagnostics.HardwareCal.LinearPowerCalCtrl).RecallSucceed;
            // Start-sweep is requested and applied after the result is read, whether or not the
            // recall succeeded.
            this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.SendStartSweep);
            this.ActionClass.SettingChanges();
            }
            finally
            {
                this.SysCtrl.DisableFrontPanel(false);
            }
            return returnValue;
        }

        #endregion

        #region LinearPowerCal specific methods

        /// <summary>
        /// Writes the cal in the element order and names the two XML readers expect. Channel and
        /// port are stored 1-based. The port's attenuator and power offset come from the channel
        /// and port fields, while the numbering uses the Current*Perform properties.
        /// </summary>
        private void saveSingleCalDataFile(string filename, DspConst.LINEAR_CAL_CONFIG linearPowerCal)
        {
            XmlTextWriter xw = XMLHelper.CreateXMLFile(filename);
            // Looked up by the channel and port fields rather than CurrentChannelPerform and
            // CurrentPortPerform.
            IPowerSweepPortPower powerSweepPortPowerCollection = SysCtrl.ChannelCollection[channel].TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[port];

            try
            {
                GenerateHeader("LinearPowerCal", xw);
                xw.WriteComment("Note all units are in MKS.");

                XMLHelper.WriteXMLElementInt("ChannelNum", (int)CurrentChannelPerform + 1, xw);
                XMLHelper.WriteXMLElementInt("PortNum", (int)CurrentPortPerform + 1, xw);
                XMLHelper.WriteXMLElementFloat("TargetStartPower", TargetStartPower, xw);
                XMLHelper.WriteXMLElementFloat("TargetStopPower", TargetStopPower, xw);
                XMLHelper.WriteXMLElementInt("NumFreqPts", linearPowerCal.numFreqPts, xw);
                XMLHelper.WriteXMLElementInt("PowerPoints", linearPowerCal.power_Pts, xw);
                XMLHelper.WriteXMLElementFloat("StartPower", (float)linearPowerCal.power_start, xw);
                XMLHelper.WriteXMLElementFloat("StopPower", (float)linearPowerCal.power_stop, xw);
                // Written as an integer. The readers parse it with ReadElementContentAsFloat,
                // which accepts integer text.
                XMLHelper.WriteXMLElementInt("SourceAtten", powerSweepPortPowerCollection.Attenuation.RefAttenuator, xw);
                XMLHelper.WriteXMLElementFloat("PowerOffset", powerSweepPortPowerCollection.PowerOffset, xw);

                XMLHelper.WriteTimeStampStruct("TimeStamp", linearPowerCal.time_stamp, xw);
                XMLHelper.WriteXMLElementInt("LPC_Version", (int)linearPowerCal.lpc_Ver, xw);


                //Write the PowerOffset Table
                for (int i = 0; i < linearPowerCal.numFreqPts; i++)
                {
                    xw.WriteStartElement("PowerOffsetTable");
                    // Invariant culture gives '.' decimals, matching the InvariantCulture parse in
                    // readContentAsStringList.
                    xw.WriteAttributeString("Freq", linearPowerCal.datafreq[i].ToString(CultureInfo.InvariantCulture));
                    for (int j = 0; j < linearPowerCal.power_Pts; j++)
                    {
                        // Rows are 200 entries apart. For example, frequency index 1 and power
                        // index 3 read entry 203. With one frequency, the index equals j.
                        XMLHelper.WriteXMLElementString("PowerIndex" + j, linearPowerCal.pwr_offset_tbl[j + i * (200)].ToString(CultureInfo.InvariantCulture), xw);
                    }
                    xw.WriteEndElement();
                }
                XMLHelper.WriteXMLElementInt("Checksum", linearPowerCal.Checksum, xw);

                xw.WriteEndDocument();
                xw.Close();
            }
            catch (Exception e)
            {
                // The writer is closed before the error is rethrown with a message starting "Fail
                // to write: ".
                xw.Close();
                throw new Exception("Fail to write: " + e.Message);
            }
        }

        /// <summary>
        /// Reads one PowerOffsetTable element. Its first attribute, the Freq written by
        /// saveSingleCalDataFile, is appended to DataFreq, and each PowerIndex value is appended to
        /// Pwr_offset_tbl as a float. PowerIndex elements consume their own end tags, so the first
        /// EndElement that Read reaches is the table's closing tag. It returns true or throws,
        /// never false.
        /// </summary>
        private bool readContentAsStringList(XmlReader r, ILPCCalData tempCalData)
        {
            bool returnValue = true;
            string s = "";
            bool InExitTemp = false;
            // This parse sits outside the try, so a missing or bad Freq propagates without the
            // wrapping below.
            tempCalData.DataFreq.Add(Convert.ToDouble(r.GetAttribute(0), CultureInfo.InvariantCulture));
            try
            {
                while (!InExitTemp)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case System.Xml.XmlNodeType.Element:
                            s = r.Name;
                            if (s.Contains("PowerIndex"))
                            {
                                string Tempstring = r.ReadElementContentAsString();
                                // Surrounding whitespace is trimmed. The value is parsed as a
                                // double in invariant culture, then narrowed to float.
                                tempCalData.Pwr_offset_tbl.Add((float)(Convert.ToDouble(Tempstring.Trim(), CultureInfo.InvariantCulture)));
                            }
                            break;
                        case System.Xml.XmlNodeType.EndElement:
                            InExitTemp = true;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                returnValue = false;
                throw new Exception("Fail to read element <Freq, PowerOffset>", e);
            }
            return returnValue;
        }

        /// <summary>
        /// Reads only the header values, channel through PowerOffset, from the existing cal file
        /// into the temp cal data and returns it. TimeStamp and later elements are not consumed, so
        /// the loop ends at the first end tag reached after them. DataFreq and Pwr_offset_tbl keep
        /// whatever the last load left. A missing file, like any other failure, is rethrown as an
        /// Exception starting "Fail to read: ".
        /// </summary>
        public ILPCCalData loadDataForEffectivePower()
        {

            ILPCCalData tempCalData = ((LinearPowerCalControl)SysCtrl.Diagnostics.HardwareCal.LinearPowerCalCtrl).TempLPCCalData;
            string CalFile = "";
            try
            {
                if (this.CheckIfCalFileExist(ref CalFile))
                {
                    bool InExit = false;
                    XmlTextReader xTR = new XmlTextReader(CalFile);
                    xTR.XmlResolver = null;
                    while (!InExit)
                    {
                        if (!xTR.Read())
                        {
                            throw new XmlException("Unexpected end of file.");
                        }

                        switch (xTR.NodeType)
                        {
                            case System.Xml.XmlNodeType.Element:
                                switch (xTR.Name)
                                {
                                    case "ChannelNum":
                                        tempCalData.ChannelNum = (uint)xTR.ReadElementContentAsInt() - 1;
                                        break;
                                    case "PortNum":
                                        tempCalData.PortNum = (uint)(xTR.ReadElementContentAsInt()) - 1;
                                        break;
                                    case "TargetStartPower":
                                        tempCalData.TargetStartPwr = xTR.ReadElementContentAsFloat();
                                        break;
                                    case "TargetStopPower":
                                        tempCalData.TargetStopPwr = xTR.ReadElementContentAsFloat();
                                        break;
                                    case "NumFreqPts":
                                        tempCalData.NumFreqPts = (uint)xTR.ReadElementContentAsInt();
                                        break;
                                    case "PowerPoints":
                                        tempCalData.PowerPoints = (uint)xTR.ReadElementContentAsInt();
                                        break;
                                    case "StartPower":
                                        tempCalData.StartPower = xTR.ReadElementContentAsFloat();
                                        break;
                                    case "StopPower":
                                        tempCalData.StopPower = xTR.ReadElementContentAsFloat();
                                        break;
                                    case "SourceAtten":
                                        tempCalData.SourceAtten = xTR.ReadElementContentAsFloat();
                                        break;
                                    case "PowerOffset":
                                        tempCalData.PowerOffset = xTR.ReadElementContentAsFloat();
                                        break;
                                }
                                break;
                            case System.Xml.XmlNodeType.EndElement:
                                InExit = true;
                                break;
                        }
                    }
                    xTR.Close();
                }
                else
                {
                    throw new VNAArgumentException(ExceptionEnum.CalFileDoesnotExist, "Cal File Not Found", "NotAvailable");
                }
            }
            catch (Exception e)
            {
                throw new Exception("Fail to read: " + e.Message);
            }
            return tempCalData;
        }

        #region For PowerSweep Power Cal Status

        /// <summary>
        /// Records the status for CalInfo. On success, the DSP time stamp is refreshed and the
        /// completion time is logged from CalInfo. On any other status, the failure is logged with
        /// the current local time.
        /// </summary>
        public override void LogStatus(MTEnum.CalStatus status)
        {
            this.InternalCalInfo.LastCalPerformStatus = status;
            if (status == MTEnum.CalStatus.Success)
            {
                AssignTimeStampToDSPTimeStamp();
                this.InternalCalInfo.LastCalPerformStatus = MTEnum.CalStatus.Success;
                MtELWrapper.WriteInfoToEventLog(
                    "Linear Power Cal for " + CurrentPortPerform.ToString() + " Completed on " + CalInfo.TimeStamp.ToString());
            }
            else
            {
                MtELWrapper.WriteInfoToEventLog(
                    "Linear Power Cal for " + CurrentPortPerform.ToString() + " Fail.  Last Trigger On  " + System.DateTime.Now.ToString());
            }
        }
        #endregion
        #endregion

        #region Serialization

        private LinearPowerCal(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            try
            {
                // Goes through the setter, so the change events fire only if the stored value
                // differs from 0.
                TargetStartPower = info.GetSingle("TargetStartPower");
            }
            catch (Exception exception)
            {
                // Logged before the exception is rethrown, so deserialization of this object
                // fails.
                MtELWrapper.WriteErrorToEventLog("Error in serialization of LinearPowerCalibration.",
                                                 exception);
                throw;
            }
        }

        /// <summary>
        /// Errors here are logged and not rethrown, so serialization continues with whatever values
        /// were added before the failure.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("TargetStartPower", TargetStartPower);
            }
            catch (Exception exception)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of LinearPowerCalibration.",
                                                 exception);
            }
        }

        #endregion

        /// <summary>
        /// Copies port, channel and target start power. TargetStartPower goes through its setter,
        /// so a change raises its events.
        /// </summary>
        public void InitializeFromClone(ILinearPowerCalibration clone)
        {
            CurrentPortPerform = clone.CurrentPortPerform;
            CurrentChannelPerform = clone.CurrentChannelPerform;
            TargetStartPower = clone.TargetStartPower;
        }

        /// <summary>
        /// Raised by both setters: with the new source start power from SourceStartPower, and with
        /// the new target from TargetStartPower.
        /// </summary>
        public event EventHandler<OneParamEventArg<float>> TargetStartPowerChangeEvent;
        /// <summary>
        /// Reads and writes the current port's start power. The change event fires only when the
        /// value actually differs.
        /// </summary>
        public float SourceStartPower
        {
            get
            {
                return PowerSweepPortPower.StartPower;
            }
            set
            {
                if (this.PowerSweepPortPower.StartPower != value)
                {
                    this.PowerSweepPortPower.StartPower = value;
                    if (null != this.TargetStartPowerChangeEvent) this.TargetStartPowerChangeEvent(this, new OneParamEventArg<float>(this.PowerSweepPortPower.StartPower));
                }
            }
        }
        /// <summary>
        /// In single-power mode, the stop power reported is the start power.
        /// </summary>
        public float SourceStopPower
        {
            get
            {
                if (this.PowerSweepPortPower.IsSinglePowerOn)
                {
                    return this.PowerSweepPortPower.StartPower;
                }
                return this.PowerSweepPortPower.StopPower;
            }
        }
        /// <summary>
        /// The events fire only on a real change, after the field is updated.
        /// </summary>
        public float TargetStartPower
        {
            get { return this.targetStartPower; }
            set
            {
                if (this.targetStartPower != value)
                {
                    this.targetStartPower = value;
                    if (null != this.TargetStartPowerChangeEvent) this.TargetStartPowerChangeEvent(this, new OneParamEventArg<float>(this.targetStartPower));
                    if (null != this.UpdateEffRangeIfNeededEvent) this.UpdateEffRangeIfNeededEvent(this, null);
                }
            }
        }

        /// <summary>
        /// With a power sweep, the target window is the source window shifted by target start minus
        /// source start. For example, source -10 to 0 with target start -20 gives -10. In
        /// single-power mode, it equals TargetStartPower.
        /// </summary>
        public float TargetStopPower
        {
            get
            {
                if (this.PowerSweepPortPower.IsSinglePowerOn)
                {
                    return TargetStartPower;
                }
                return this.PowerSweepPortPower.StopPower + (TargetStartPower - this.powerSweepPortPower.StartPower);
            }
        }

        /// <summary>
        /// Resets the base state, then sets the target start power to -20 through the setter, which
        /// raises the change events if the value differs.
        /// </summary>
        public override void SetToDefault()
        {
            base.SetToDefault();
            this.TargetStartPower = -20;
        }
    }
}
