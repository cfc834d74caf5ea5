/*
 * Runs a flat test port power calibration and stores its result as a frequency and power-offset
 * table in an XML file. PerformCal starts the flatness function on the hardware controller and
 * then subscribes to the sweep's events; each handler forwards to this object's own events and
 * detaches itself when its phase ends. After a run, queryDSPDataSaveToFile takes the offsets from
 * the sweep, writes them through saveSingleCalDataFile and copies the file into the serialization
 * path. loadSingleCalDataFileToDSP and loadDataForEffectivePower parse that layout back into the
 * TempFPCCalData object owned by FlatTestPortCalControl, so both write into the same shared
 * instance. The power meter methods pass through to HardwareCal when the controller is one, and
 * otherwise return their preset defaults.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using VallaLio.Impl.ActionClass;
using ObneTec;
using static AC_ManagedDspTypes.DspConst;
namespace VallaLio.Impl
{
    /// <summary>
    /// Serializable calibration that adds TargetPower to whatever the base class serializes;
    /// GetObjectData writes it and the private deserialization constructor reads it back under the
    /// same "TargetPower" key.
    /// </summary>
    [Serializable]
    class FlatTestPortCalibration : BasePowerMeterCal, IFlatTestPortCalibration, ISerializable
    {
        /// <summary>
        /// Holds the last list fetched by GetListOfAvailablePowerMeters. It is returned unchanged,
        /// and is empty until a fetch succeeds, whenever the controller is not a HardwareCal or the
        /// fetch throws.
        /// </summary>
        private List<string> listOfAvailablePowerMeters = new List<string>();

        public FlatTestPortCalibration(IIHardwareCalController ctrl, MTEnum.PortNumberEnum port, MTEnum.ChannelEnum channel)
            : base(ctrl, port, channel)
        {
            // The trailing backslash matters because queryDSPDataSaveToFile appends the file name
            // directly to setupdir.
            setupdir = sp.DependenciesFolderPath + @"\FlatPowerCal\";
            // Assigns the field rather than the property, so TargetPowerChange is not raised
            // during construction.
            targetPower = ctrl.SysCtrl.Configuration.DfltSrcPower;
            fileType = "FlatnessCal";
        }

        /// <summary>
        /// Parses a saved flatness file into the shared TempFPCCalData and updates InternalCalInfo
        /// from its TimeStamp element. The method does not contact the DSP itself; it only fills
        /// these objects.
        /// </summary>
        public override void loadSingleCalDataFileToDSP(string filename)
        {
            try
            {
                // This instance is owned by FlatTestPortCalControl, and loadDataForEffectivePower
                // writes into the same object, so a later call overwrites the fields set here.
                IFPCCalData tempCalData = ((FlatTestPortCalControl)SysCtrl.Diagnostics.HardwareCal.FlatTestPortCalCtrl).TempFPCCalData;
                bool endLoopFlag = false;
                System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(filename);
                // A null resolver keeps XmlTextReader from resolving external resources such as
                // DTDs referenced by the file.
                reader.XmlResolver = null;
                // Both lists are cleared because readContentAsStringList only appends; without
                // this, loading twice would double the table.
                tempCalData.Freq.Clear();
                tempCalData.Pwr_offset_tbl.Clear();
                // ReadElementContentAs… and readContentAsStringList consume the end tag of each
                // element they handle, so the first EndElement this loop sees is the end of an
                // element it did not read itself, normally the enclosing root.
                while (!endLoopFlag)
                {
                    // Reaching the end of the stream before any end tag means the file is
                    // truncated; the XmlException is rewrapped at the catch below.
                    if (!reader.Read())
                    {
                        throw new XmlException("Unexpected end of file.");
                    }

                    switch (reader.NodeType)
                    {
                        case System.Xml.XmlNodeType.Element: // The node is an element.

                            switch (reader.Name)
                            {
                                case "ChannelNum":
                                    // The file stores 1-based numbers because
                                    // saveSingleCalDataFile writes the value plus one; for
                                    // example, 2 in the file becomes 1 here. A 0 in the file gives
                                    // -1, which the unchecked cast turns into uint.MaxValue.
                                    tempCalData.ChannelNum = (uint)(reader.ReadElementContentAsInt() - 1);
                                    break;
                                case "PortNum":
                                    tempCalData.PortNum = (uint)(reader.ReadElementContentAsInt() - 1);
                                    break;
                                case "TargetPower":
                                    tempCalData.TargetPwr = reader.ReadElementContentAsFloat();
                                    break;
                                case "SourcePower":
                                    tempCalData.SourcePwr = reader.ReadElementContentAsFloat();
                                    break;
                                case "SourceAtten":
                                    tempCalData.SourceAtten = reader.ReadElementContentAsFloat();
                                    break;
                                case "TimeStamp":
                                    ITimeStamp timeStamp = new TimeStamp();
                                    // ReadTimeElement fills timeStamp through the ref parameter.
                                    // On success its fields build InternalCalInfo.TimeStamp, with
                                    // Date used as the day of month; out-of-range fields make the
                                    // DateTime constructor throw, and that exception is rewrapped
                                    // below.
                                    if (ReadTimeElement(reader, ref timeStamp))
                                    {
                                        tempCalData.TimeStamp = timeStamp;
                                        InternalCalInfo.TimeStamp = new System.DateTime((int)timeStamp.Year, (int)timeStamp.Month, (int)timeStamp.Date, (int)timeStamp.Hour, (int)timeStamp.Minute, (int)timeStamp.Second);
                                        InternalCalInfo.CalExist = true;
                                    }
                                    else
                                    {
                                        // A time stamp that cannot be read marks the calibration
                                        // as absent even though the other fields are still loaded.
                                        InternalCalInfo.CalExist = false;
                                    }
                                    break;
                                case "FPC_Version":
                                    tempCalData.Fpc_ver = (uint)reader.ReadElementContentAsInt();
                                    break;
                                case "DataPoint":
                                    tempCalData.DataPoint = (uint)reader.ReadElementContentAsInt();
                                    break;
                                case "PowerOffsetTable":
                                    // The helper reads the Index children and the table's own end
                                    // tag, so the outer loop does not stop at the table's close.
                                    readContentAsStringList(reader, tempCalData);
                                    break;
                                case "Checksum":
                                    tempCalData.CheckSum = reader.ReadElementContentAsInt();
                                    break;
                                default:
                                    // Nothing to do
                                    break;
                            }

                            break;
                        case System.Xml.XmlNodeType.EndElement: //Display the end of the element.
                            endLoopFlag = true;
                            break;
                    }
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                // Every failure becomes a plain Exception carrying only the original message with
                // the "Fail to read: " prefix, so callers cannot tell XML, format or range errors
                // apart by type.
                throw new Exception("Fail to read: " + ex.Message);
            }
        }

        /// <summary>
        /// Each read queries the hardware again and replaces the cached list. On VNASystemException
        /// the error is reported instead of thrown, and the previous list is returned.
        /// </summary>
        public List<string> GetListOfAvailablePowerMeters
        {
            get
            {
                if (HardwareController is HardwareCal)
                {
                    HardwareCal thisHC = (HardwareCal)HardwareController;

                    try
                    {
                        listOfAvailablePowerMeters = thisHC.GetListOfAvailablePowerMeters;
                    }
                    catch (VNAException.VNASystemException)
                    {
                        InformPowerMeterErrors(MTEnum.PowerMeterError.NoError, MTEnum.DisplayInfoType.Error);
                    }
                }
                return listOfAvailablePowerMeters;
            }
        }

        /// <summary>
        /// Queries the display string for a given sensor number; the out value starts as an empty
        /// string and stays empty when the controller is not a HardwareCal.
        /// </summary>
        public void GetPowerMeterDisplayString(int sensorNumber, out string powerMeterString)
        {
            powerMeterString = "";
            if (HardwareController is HardwareCal)
            {
                HardwareCal thisHC = (HardwareCal)HardwareController;

                try
                {
                    thisHC.GetPowerMeterDisplayString((IIHardwareCal)this, sensorNumber, out powerMeterString);
                }
                catch (VNAException.VNASystemException)
                {
                    InformPowerMeterErrors(MTEnum.PowerMeterError.NoError, MTEnum.DisplayInfoType.Error);
                }
            }
        }

        /// <summary>
        /// Same as the sensor overload but for the meter the controller associates with this
        /// calibration.
        /// </summary>
        public void GetPowerMeterDisplayString(out string powerMeterString)
        {
            powerMeterString = "";
            if (HardwareController is HardwareCal)
            {
                HardwareCal thisHC = (HardwareCal)HardwareController;

                try
                {
                    thisHC.GetPowerMeterDisplayString((IIHardwareCal)this, out powerMeterString);
                }
                catch (VNAException.VNASystemException)
                {
                    InformPowerMeterErrors(MTEnum.PowerMeterError.NoError, MTEnum.DisplayInfoType.Error);
                }
            }
        }

        /// <summary>
        /// Both outputs are preset to 0, which is what callers get when the controller is not a
        /// HardwareCal.
        /// </summary>
        public void GetPowerMeterIDAndComPort(out int powerMeterID, out int comPort)
        {
            powerMeterID = 0;
            comPort = 0;
            if (HardwareController is HardwareCal)
            {
                HardwareCal thisHC = (HardwareCal)HardwareController;

                try
                {
                    thisHC.GetPowerMeterIDAndComPort(this, out powerMeterID, out comPort);
                }
                catch (VNAException.VNASystemException)
                {
                    InformPowerMeterErrors(MTEnum.PowerMeterError.NoError, MTEnum.DisplayInfoType.Error);
                }
            }
        }

        /// <summary>
        /// comPort is preset to 0 before the controller fills it for the given sensor ID.
        /// </summary>
        public void GetPowerMeterComPort(int sensorID, out int comPort)
        {
            comPort = 0;
            if (HardwareController is HardwareCal)
            {
                HardwareCal thisHC = (HardwareCal)HardwareController;

                try
                {
                    thisHC.GetPowerMeterComPort(this, sensorID, out comPort);
                }
                catch (VNAException.VNASystemException)
                {
                    InformPowerMeterErrors(MTEnum.PowerMeterError.NoError, MTEnum.DisplayInfoType.Error);
                }
            }
        }

        /// <summary>
        /// Returns false both when the controller is not a HardwareCal and when the selection call
        /// throws VNASystemException.
        /// </summary>
        public Boolean SetPowerMeterUsingID(int sensorID)
        {
            Boolean success = false;

            if (HardwareController is HardwareCal)
            {
                HardwareCal thisHC = (HardwareCal)HardwareController;

                try
                {
                    success = thisHC.SetPowerMeterUsingID(this, sensorID);
                }
                catch (VNAException.VNASystemException)
                {
                    InformPowerMeterErrors(MTEnum.PowerMeterError.NoError, MTEnum.DisplayInfoType.Error);
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Follows the same pattern as SetPowerMeterUsingID, but selects the meter by COM port
        /// number.
        /// </summary>
        public Boolean SetPowerMeterUsingComPort(int comPort)
        {
            Boolean success = false;

            if (HardwareController is HardwareCal)
            {
                HardwareCal thisHC = (HardwareCal)HardwareController;
                
                try
                {
                    success = thisHC.SetPowerMeterUsingComPort(this, comPort);
                }
                catch (VNAException.VNASystemException)
                {
                    InformPowerMeterErrors(MTEnum.PowerMeterError.NoError, MTEnum.DisplayInfoType.Error);
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// numPowerMeters stays 0 when the controller is not a HardwareCal.
        /// </summary>
        public void EnumeratedPowerMeters(out int numPowerMeters)
        {
            numPowerMeters = 0;
            if (HardwareController is HardwareCal)
            {
                HardwareCal thisHC = (HardwareCal)HardwareController;

                try
                {
                    thisHC.EnumeratedPowerMeters(this, out numPowerMeters);
                }
                catch (VNAException.VNASystemException)
                {
                    InformPowerMeterErrors(MTEnum.PowerMeterError.NoError, MTEnum.DisplayInfoType.Error);
                }
            }
        }

        /// <summary>
        /// Returns false when the controller is not a HardwareCal or the connectivity check throws,
        /// so a false result alone does not say which of these happened.
        /// </summary>
        public Boolean CheckPowerMeterConnection()
        {
            Boolean connected = false;
            if (HardwareController is HardwareCal)
            {
                HardwareCal thisHC = (HardwareCal)HardwareController;

                try
                {
                    connected = thisHC.CheckPowerMeterConnectivity((IIHardwareCal)this);
                }
                catch (VNAException.VNASystemException)
                {
                    InformPowerMeterErrors(MTEnum.PowerMeterError.NoError, MTEnum.DisplayInfoType.Error);
                    connected = false;
                }
            }

            return connected;
        }

        /// <summary>
        /// Sensor-specific form of the connectivity check, with the same false-on-failure
        /// behaviour.
        /// </summary>
        public Boolean CheckPowerMeterConnection(int sensorID)
        {
            Boolean connected = false;
            if (HardwareController is HardwareCal)
            {
                HardwareCal thisHC = (HardwareCal)HardwareController;

                try
                {
                    connected = thisHC.CheckPowerMeterConnectivity((IIHardwareCal)this, sensorID);
                }
                catch (VNAException.VNASystemException)
                {
                    InformPowerMeterErrors(MTEnum.PowerMeterError.NoError, MTEnum.DisplayInfoType.Error);
                    connected = false;
                }
            }

            return connected;

        }
        /// <summary>
        /// Backing delegate for CalAbortCompleteEvent. It is raised both by the sweep's
        /// CalAbortEvent handler and by its CalAbortCompleteEvent handler, so subscribers can
        /// receive it twice for one abort.
        /// </summary>
        event EventHandler<OneParamEventArg<MTEnum.CalStatus>> abortCalibration;
        /// <summary>
        /// Sends an event when the an abort is initiated
        /// </summary>
        public override event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalAbortCompleteEvent
        {
            // Subscription changes are serialized on this instance; the handlers that raise the
            // delegate read the field without taking the lock.
            add
            {
                lock (this)
                {
                    abortCalibration += value;
                }
            }
            remove
            {
                lock (this)
                {
                    abortCalibration -= value;
                }
            }
        }

        /// <summary>
        /// Backing delegate for PercentageCompleteChangeEvent, fed by the sweep's
        /// CalPercentageChangeEvent.
        /// </summary>
        event EventHandler<OneParamEventArg<float>> rcvPercentageCompleteChange;
        /// <summary>
        /// Sends an event to batch command to update the progress state of each test
        /// </summary>
        public override event EventHandler<OneParamEventArg<float>> PercentageCompleteChangeEvent
        {
            add
            {
                lock (this)
                {
                    rcvPercentageCompleteChange += value;
                }
            }
            remove
            {
                lock (this)
                {
                    rcvPercentageCompleteChange -= value;
                }
            }
        }

        /// <summary>
        /// Backing delegate for CalStatusEvent, fed by the sweep's PowerCalStatusEvent.
        /// </summary>
        event EventHandler<OneParamEventArg<MTEnum.CalStatus>> calStatus;
        /// <summary>
        /// Sends an event to batch command when the power calibration is complete
        /// </summary>
        public override event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalStatusEvent
        {
            add
            {
                lock (this)
                {
                    calStatus += value;
                }
            }
            remove
            {
                lock (this)
                {
                    calStatus -= value;
                }
            }
        }

        /// <summary>
        /// Backing delegate for UserNotification, fed by the sweep's UserNotification until the
        /// status handler detaches it.
        /// </summary>
        event EventHandler<OneParamEventArg<MTEnum.UserNotificationMessage>> userNotification;
        /// <summary>
        /// Notification for the user
        /// </summary>
        public override event EventHandler<OneParamEventArg<MTEnum.UserNotificationMessage>> UserNotification
        {
            add
            {
                lock (this)
                {
                    userNotification += value;
                }
            }
            remove
            {
                lock (this)
                {
                    userNotification -= value;
                }
            }
        }

        /// <summary>
        /// Overwritten on every read of PortPower, so it only holds the result of the latest
        /// lookup.
        /// </summary>
        IPortPower portPower;
        private IPortPower PortPower
        {
            get
            {
                // This is resolved from the channel and port current at each use, so changes to
                // CurrentChannelPerform or CurrentPortPerform are followed.
                portPower = SysCtrl.ChannelCollection[(int)this.CurrentChannelPerform].CurrentApplication.LinearFrequencySweep.PortPowerCollection[CurrentPortPerform];
                return portPower;
            }
        }
        /// <summary>
        /// Pairs with checkIfRestoreCalOnNeeded. It turns flatness correction back on, both the
        /// DSP-side flag and the property, and commits the active channel only if the correction is
        /// off. needRestoreCalOn is cleared in either case. The casts require the port power object
        /// to be the concrete PortPower type.
        /// </summary>
        protected override void restoreCalOnStatus()
        {
            if (((PortPower)PortPower).IsFlatnessCal == false)
            {
                ((PortPower)PortPower).SetFlatnessCalExistFlag(true);//DCOM
                ((PortPower)PortPower).IsFlatnessCal = true;
                SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
            }
            needRestoreCalOn = false;
        }


        /// <summary>
        /// If flatness correction is on, it is turned off and committed for the channel being
        /// calibrated. needRestoreCalOn is then set so restoreCalOnStatus can turn it back on. When
        /// the correction is already off, the flag is left as it was.
        /// </summary>
        protected override void checkIfRestoreCalOnNeeded()
        {
            if (((PortPower)PortPower).IsFlatnessCal == true)
            {
                ((PortPower)PortPower).IsFlatnessCal = false;
                SysCtrl.ForceCommit(this.CurrentChannelPerform);
                needRestoreCalOn = true;
            }
        }



        /// <summary>Writes the offsets of the finished run to the setup file and copies it into the working directory</summary>
        protected override void queryDSPDataSaveToFile()
        {
            // Both folders are created before any write, because saveSingleCalDataFile opens the
            // file directly under setupdir.
            MakeSurePathExists(sp.DependenciesFolderPath);
            MakeSurePathExists(setupdir);

            // The name is the channel and port enum names followed by fileType, for example
            // "<channel>_<port>FlatnessCal.xml".
            String filename = this.CurrentChannelPerform.ToString() + "_" + this.CurrentPortPerform.ToString() + this.fileType + ".xml";
            String tempPath = setupdir + filename;
            // The direct cast requires ActionClass to be a SystemAction; the "as" cast yields null
            // if the sweep is not a PowerCalFrequencySweep, and in that case no new file is
            // written.
            Sweep.PowerCalFrequencySweep run = ((SystemAction)ActionClass).m_powerCalFrequencySweep as Sweep.PowerCalFrequencySweep;
            if (run != null)
            {
                List<Mobius_USB_Interface.HardwareConfiguration.FREQ_POWER_POWEROFFSET> offsets = run.FrequencyPowerOffsetList;
                FLAT_PWR_CAL_CONFIG flatPowerCal = new FLAT_PWR_CAL_CONFIG();
                flatPowerCal.time_stamp = ActionHelper.GetTimeStamp(InternalCalInfo.DspTimeStamp);
                // dataPoint, freq and pwr_offset_tbl all come from the same list, so the arrays
                // have equal length and index i pairs a frequency with its offset;
                // saveSingleCalDataFile loops over dataPoint.
                flatPowerCal.dataPoint = (uint)offsets.Count;
                flatPowerCal.freq = offsets.ConvertAll(offset => offset.frequency).ToArray();
                flatPowerCal.pwr_offset_tbl = offsets.ConvertAll(offset => offset.powerOffset).ToArray();
                saveSingleCalDataFile(tempPath, flatPowerCal);
            }

            // The copy runs whenever the setup file exists, so with no run available a file left
            // by an earlier calibration is still copied.
            if (File.Exists(tempPath) == true)
            {
                String toPath = SysCtrl.SystemPath.SerializationPath + filename;
                // The final argument lets the copy overwrite an existing file of the same name in
                // the serialization path.
                File.Copy(tempPath, toPath, true);
            }
        }

        /// <summary>
        /// Loads channel, port and target power into the start function, announces the source power
        /// cal, and runs the flatness function. The sweep handlers are attached only after Perform
        /// returns or is aborted, so they only receive sweep events raised after that point.
        /// </summary>
        protected override void PerformCal()
        {
            try
            {
                ActionClass.StartFunction.ChannelEnum = (int)CurrentChannelPerform;
                ActionClass.StartFunction.Port = (int)CurrentPortPerform;
                ActionClass.StartFunction.TargetPower = this.TargetPower;
                SysCtrl.FirePowerCalInitiatedEventIfNeeded(MTEnum.PowerCalType.Source);

                try
                {
                    this.HardwareController.Perform(START_FUNCTION.SF_CAL_FLATNESS, this, MTEnum.HardwareCalEnum.Flat_Test_Port);
                }
                catch (VNAException.VNASystemException E)
                {

                    // Any controller error leaves the calibrating state here. Errors other than an
                    // aborted function are passed on to the caller.
                    InPowerCalState = false;
                    // After an aborted function, execution continues, and the sweep handlers are
                    // still attached below.
                    if (E.ErrorCode != VNAException.ExceptionEnum.FunctionAborted)// 20
                        throw;
                }
                if (ActionClass is SystemAction)
                {
                    SystemAction m_systemAction = (SystemAction)ActionClass;
                    if (m_systemAction.m_powerCalFrequencySweep != null)
                    {

                        // Each handler detaches itself: abort and abort-complete right after
                        // forwarding, progress when it reaches 100, and status after forwarding,
                        // together with the notification handler.
                        m_systemAction.m_powerCalFrequencySweep.CalAbortEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(m_powerCalFrequencySweep_CalAbortEvent);
                        m_systemAction.m_powerCalFrequencySweep.CalPercentageChangeEvent += new EventHandler<OneParamEventArg<float>>(m_powerCalFrequencySweep_CalPercentageChangeEvent);
                        m_systemAction.m_powerCalFrequencySweep.PowerCalStatusEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(m_powerCalFrequencySweep_PowerCalStatusEvent);
                        m_systemAction.m_powerCalFrequencySweep.UserNotification += new EventHandler<OneParamEventArg<MTEnum.UserNotificationMessage>>(m_powerCalFrequencySweep_UserNotification);
                        m_systemAction.m_powerCalFrequencySweep.CalAbortCompleteEvent += new EventHandler<OneParamEventArg<MTEnum.CalStatus>>(m_powerCalFrequencySweep_CalAbortCompleteEvent);
                    }
                }
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        /// <summary>
        /// Forwards the abort-complete status and then unsubscribes. Unlike the other handlers, it
        /// casts ActionClass to SystemAction without checking the type first.
        /// </summary>
        void m_powerCalFrequencySweep_CalAbortCompleteEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            if (this.abortCalibration != null)
            {
                this.abortCalibration(this, e);
            }
            SystemAction m_systemAction = (SystemAction)ActionClass;
            if (m_systemAction.m_powerCalFrequencySweep != null)
            {
                m_systemAction.m_powerCalFrequencySweep.CalAbortCompleteEvent -= m_powerCalFrequencySweep_CalAbortCompleteEvent;
            }
        }

        void m_powerCalFrequencySweep_UserNotification(object sender, OneParamEventArg<MTEnum.UserNotificationMessage> e)
        {
            if (this.userNotification != null)
            {
                this.userNotification(this, e);
            }
        }

        /// <summary>
        /// InPowerCalState is cleared here only when CalStatusEvent has subscribers. After
        /// forwarding, this handler also detaches the user notification handler, ending forwarding
        /// of notifications for this run.
        /// </summary>
        void m_powerCalFrequencySweep_PowerCalStatusEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            if (this.calStatus != null)
            {
                InPowerCalState = false;
                this.calStatus(this, e);
            }
            if (ActionClass is SystemAction)
            {
                SystemAction m_systemAction = (SystemAction)ActionClass;
                if (m_systemAction.m_powerCalFrequencySweep != null)
                {
                    m_systemAction.m_powerCalFrequencySweep.PowerCalStatusEvent -= m_powerCalFrequencySweep_PowerCalStatusEvent;
                    m_systemAction.m_powerCalFrequencySweep.UserNotification -= m_powerCalFrequencySweep_UserNotification;
                }
            }
        }

        void m_powerCalFrequencySweep_CalPercentageChangeEvent(object sender, OneParamEventArg<float> e)
        {
            if (this.rcvPercentageCompleteChange != null)
                this.rcvPercentageCompleteChange(this, e);
            // Uses exact float equality: a report of 100 detaches the handler, while 99.9 followed
            // directly by a status event leaves it attached.
            if (e.Arg1 == 100)
            {
                if (ActionClass is SystemAction)
                {
                    SystemAction m_systemAction = (SystemAction)ActionClass;
                    if (m_systemAction.m_powerCalFrequencySweep != null)
                    {
                        m_systemAction.m_powerCalFrequencySweep.CalPercentageChangeEvent -= m_powerCalFrequencySweep_CalPercentageChangeEvent;
                    }
                }
            }
        }
        /// <summary>
        /// Leaves the calibrating state before forwarding, so subscribers to the abort event
        /// already see InPowerCalState false.
        /// </summary>
        void m_powerCalFrequencySweep_CalAbortEvent(object sender, OneParamEventArg<MTEnum.CalStatus> e)
        {
            InPowerCalState = false;

            if (this.abortCalibration != null)
            {
                this.abortCalibration(this, e);
            }
            if (ActionClass is SystemAction)
            {
                SystemAction m_systemAction = (SystemAction)ActionClass;
                if (m_systemAction.m_powerCalFrequencySweep != null)
                {
                    m_systemAction.m_powerCalFrequencySweep.CalAbortEvent -= m_powerCalFrequencySweep_CalAbortEvent;
                }
            }
        }

        /// <summary>
        /// The front panel is disabled while the DSP flatness coefficient flag is set and channel 1,
        /// the instrument's one channel, is committed. The commit is expected to set RecallSucceed, which is read right
        /// after. A start-sweep flag then resumes measurement.
        /// </summary>
        protected override bool processLoadCal(int portNum)
        {
            bool OK = false;
            ActionClass.StartFunction.ChannelEnum = (int)CurrentChannelPerform;
            // The port comes from the argument rather than CurrentPortPerform, while the channel
            // still comes from CurrentChannelPerform.
            ActionClass.StartFunction.Port = portNum;

            SysCtrl.DisableFrontPanel(true);
            SysCtrl.ActionCollectionInstance[MTEnum.ChannelEnum.Chan1].TrActionObj.ActionFlag.SetOn(ActionBitField.Flag.DSPSendFlatnessCalCoefficient);
            // Cleared before the commit so that any signal seen afterwards comes from this load
            // and not from an earlier one.
            LoadedCalCompleteEvent.Reset();
            SysCtrl.ForceCommit(MTEnum.ChannelEnum.Chan1);
            OK = ((FlatTestPortCalControl)SysCtrl.Diagnostics.HardwareCal.FlatTestPortCalCtrl).RecallSucceed;
            this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStartSweep);
            ActionClass.SettingChanges();
            SysCtrl.DisableFrontPanel(false);
            return OK;
        }




        /// <summary>
        /// Writes the layout that loadSingleCalDataFileToDSP parses: the header, 1-based channel
        /// and port, powers, attenuation, time stamp, version and point count, the offset table,
        /// and the checksum. On failure the writer is closed, and the error is rethrown with a
        /// "Fail to write: " prefix.
        /// </summary>
        private void saveSingleCalDataFile(String filename, FLAT_PWR_CAL_CONFIG flatPowerCal)
        {
            XmlTextWriter FileWriter = XMLHelper.CreateXMLFile(filename);

            try
            {
                // Create the XML File                
                // Creates the header for Power cals
                GenerateHeader("FlatPowerCal", FileWriter);

                // Stored 1-based; for example, a zero-based channel of 0 is written as 1, and the
                // readers subtract 1 again.
                XMLHelper.WriteXMLElementInt("ChannelNum", (int)(CurrentChannelPerform) + 1, FileWriter);
                XMLHelper.WriteXMLElementInt("PortNum", (int)(CurrentPortPerform) + 1, FileWriter);
                XMLHelper.WriteXMLElementFloat("TargetPower", TargetPower, FileWriter);
                // Source power and attenuation are read through the base class's channel and port
                // fields, not through CurrentChannelPerform and CurrentPortPerform.
                XMLHelper.WriteXMLElementFloat("SourcePower", ((IApplication)SysCtrl.ChannelCollection[channel].TransmisionReflection).LinearFrequencySweep.PortPowerCollection[port].SourcePower, FileWriter);
                XMLHelper.WriteXMLElementFloat("SourceAtten", ((IApplication)SysCtrl.ChannelCollection[channel].TransmisionReflection).LinearFrequencySweep.PortPowerCollection[port].Attenuation.RefAttenuator, FileWriter);
                XMLHelper.WriteTimeStampStruct("TimeStamp", flatPowerCal.time_stamp, FileWriter);
                XMLHelper.WriteXMLElementInt("FPC_Version", (int)flatPowerCal.fpc_Ver, FileWriter);
                XMLHelper.WriteXMLElementInt("DataPoint", (int)flatPowerCal.dataPoint, FileWriter);
                FileWriter.WriteComment("Frequency(Hz), PowerOffset(dB)");
                FileWriter.WriteStartElement("PowerOffsetTable");
                for (int i = 0; i < flatPowerCal.dataPoint; i++)
                {
                    // Entries are named Index0, Index1 and so on, and hold "frequency, offset" in
                    // invariant culture, for example "1000000000, -0.25". A culture that used a
                    // comma as the decimal separator would break the comma split when reading.
                    XMLHelper.WriteXMLElementString("Index" + i, Convert.ToString(flatPowerCal.freq[i], CultureInfo.InvariantCulture) + ", " + Convert.ToString(flatPowerCal.pwr_offset_tbl[i], CultureInfo.InvariantCulture), FileWriter);
                }
                FileWriter.WriteEndElement();
                XMLHelper.WriteXMLElementInt("Checksum", flatPowerCal.Checksum, FileWriter);
                // WriteEndDocument closes any elements still open, including those started by
                // GenerateHeader.
                FileWriter.WriteEndDocument();
                FileWriter.Close();
            }
            catch (Exception Ex)
            {
                FileWriter.Close();
                throw new Exception("Fail to write: " + Ex.Message);
            }
        }

        /// <summary>
        /// Must be called with the reader on the PowerOffsetTable start tag. It appends one
        /// frequency and one offset per element whose name contains "Index" and stops at the
        /// table's end tag. Any parse failure is rethrown with the original as inner exception, so
        /// the true return value is only seen on success.
        /// </summary>
        private bool readContentAsStringList(XmlReader r, IFPCCalData tempCalData)
        {
            bool flag = true;
            string xmlstring;


            string elementname = "";
            bool endloopflag = false;

            try
            {
                while (!endloopflag)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case System.Xml.XmlNodeType.Element: // The node is an element.

                            elementname = r.Name;
                            // The match uses Contains, so any element name that includes "Index"
                            // is parsed as a table row, and other names are skipped.
                            if (elementname.Contains("Index"))
                            {
                                xmlstring = r.ReadElementContentAsString();

                                char[] delimiters = new char[] { ',' };
                                // "1e9, -0.25" splits into "1e9" and " -0.25", which are trimmed
                                // before parsing. A row without a comma makes split[1] throw, and
                                // fields after a second comma are ignored.
                                String[] split = xmlstring.Split(delimiters);
                                tempCalData.Freq.Add(Convert.ToDouble(split[0].Trim(), CultureInfo.InvariantCulture));
                                // The offset is parsed as a double and narrowed to float to match
                                // the table's element type.
                                tempCalData.Pwr_offset_tbl.Add((float)(Convert.ToDouble(split[1].Trim(), CultureInfo.InvariantCulture)));
                            }
                            break;

                        case System.Xml.XmlNodeType.EndElement: //Display the end of the element.
                            endloopflag = true;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                flag = false;
                throw new Exception("Fail to read element <Freq, PowerOffset>", e);
            }
            return flag;
        }

        /// <summary>
        /// Reads only the header values (channel, port, target power, source power, attenuation)
        /// into the shared TempFPCCalData, leaving its lists and time stamp untouched. When
        /// CheckIfCalFileExist returns false, it returns the object unchanged.
        /// </summary>
        public IFPCCalData loadDataForEffectivePower()
        {
            IFPCCalData tempCalData = ((FlatTestPortCalControl)SysCtrl.Diagnostics.HardwareCal.FlatTestPortCalCtrl).TempFPCCalData;
            string filename = "";
            try
            {
                // CheckIfCalFileExist supplies the path through the ref parameter; filename is
                // only used when it returns true.
                if (CheckIfCalFileExist(ref filename))
                {
                    bool endLoopFlag = false;
                    System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(filename);
                    reader.XmlResolver = null;
                    while (!endLoopFlag)
                    {
                        if (!reader.Read())
                        {
                            throw new XmlException("Unexpected end of file.");
                        }

                        switch (reader.NodeType)
                        {
                            case System.Xml.XmlNodeType.Element: // The node is an element.
                                // Elements other than the five header fields are not consumed, so
                                // the loop ends at the first end tag inside or after them, and the
                                // rest of the file is not read.
                                switch (reader.Name)
                                {
                                    case "ChannelNum":
                                        tempCalData.ChannelNum = (uint)(reader.ReadElementContentAsInt() - 1);
                                        break;
                                    case "PortNum":
                                        tempCalData.PortNum = (uint)(reader.ReadElementContentAsInt() - 1);
                                        break;
                                    case "TargetPower":
                                        tempCalData.TargetPwr = reader.ReadElementContentAsFloat();
                                        break;
                                    case "SourcePower":
                                        tempCalData.SourcePwr = reader.ReadElementContentAsFloat();
                                        break;
                                    case "SourceAtten":
                                        tempCalData.SourceAtten = reader.ReadElementContentAsFloat();
                                        break;

                                }


                                break;
                            case System.Xml.XmlNodeType.EndElement: //Display the end of the element.
                                endLoopFlag = true;
                                break;
                        }
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Fail to read: " + ex.Message);
            }
            return tempCalData;

        }
        /// <summary>
        /// After the base logging, the status is recorded in InternalCalInfo. Success also copies
        /// the time stamp to the DSP time stamp and logs a completion entry; any other status logs
        /// a failure with the current local time.
        /// </summary>
        public override void LogStatus(MTEnum.CalStatus status)
        {
            base.LogStatus(status);
            InternalCalInfo.LastCalPerformStatus = status;

            if (status == MTEnum.CalStatus.Successful)
            {
                AssignTimeStampToDSPTimeStamp();
                InternalCalInfo.LastCalPerformStatus = MTEnum.CalStatus.Successful;
                MtELWrapper.WriteInfoToEventLog("Flat Power Cal for " + CurrentPortPerform.ToString() + " Completed on " + CalInfo.TimeStamp);
            }
            else
                MtELWrapper.WriteInfoToEventLog("Flat Power Cal for " + CurrentPortPerform.ToString() + " Fail.  Last Trigger On  " + DateTime.Now);

        }

        private event EventHandler<OneParamEventArg<float>> TargetPowerChange;
        /// <summary>
        /// Sends an event when target power changes
        /// </summary>
        public event EventHandler<OneParamEventArg<float>> TargetPowerChangeEvent
        {
            add
            {
                lock (this)
                {
                    TargetPowerChange += value;
                }
            }
            remove
            {
                lock (this)
                {
                    TargetPowerChange -= value;
                }
            }
        }

        float targetPower;
        /// <summary>
        /// The setter raises TargetPowerChange only when the value differs by exact float
        /// comparison; setting -10 while it is already -10 raises nothing.
        /// </summary>
        public float TargetPower
        {
            get
            {
                return targetPower;
            }
            set
            {
                if (targetPower != value)
                {
                    targetPower = value;
                    if (this.TargetPowerChange != null)
                    {
                        this.TargetPowerChange(this, new OneParamEventArg<float>(targetPower));
                    }
                }
            }
        }

        /// <summary>
        /// Restores TargetPower through the property after the base state. A missing entry throws,
        /// is logged and is rethrown, so deserialization fails rather than keeping a default.
        /// </summary>
        private FlatTestPortCalibration(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                TargetPower = info.GetSingle("TargetPower");
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of FlatPowerCalibration.", ex);
                throw;
            }
        }

        /// <summary>
        /// Adds TargetPower after the base data under the key the deserialization constructor
        /// expects; failures are logged here and not rethrown.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("TargetPower", TargetPower);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of FlatPowerCalibration.", ex);
            }
        }

        /// <summary>
        /// Copies the port, the channel and the target power. TargetPower goes through the
        /// property, so subscribers are notified when the clone's value differs.
        /// </summary>
        public void InitializeFromClone(IFlatTestPortCalibration clone)
        {
            CurrentPortPerform = clone.CurrentPortPerform;
            CurrentChannelPerform = clone.CurrentChannelPerform;
            TargetPower = clone.TargetPower;
        }

        /// <summary>
        /// The default target power is set through the property, so TargetPowerChange is raised if
        /// it differs from the current value.
        /// </summary>
        public override void SetToDefault()
        {
            base.SetToDefault();
            TargetPower = SysConfig.DfltSrcPower;
        }
    }
}
