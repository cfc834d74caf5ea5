/*
 * Runs a power-meter calibration for one channel and port and manages the XML file that holds its
 * result. Perform checks that the active sweep type suits the concrete subclass and that a power
 * meter answers. It then copies any existing cal file for the channel and port to a temp.xml
 * backup in setupdir, enters the power-cal state and hands over to the subclass's PerformCal. The
 * completion, abort and status-change handlers decide from the outcome whether to keep the new
 * file or copy the backup back and reload it; they then delete the backup and reapply the cal-on
 * state. LoadCal takes an external flatness cal file, installs its frequency offsets in the DSP
 * configuration, copies it under the channel-and-port name and lets the subclass apply it. Cal
 * file names follow setupdir + channel + "_" + port + fileType + ".xml", so backup, restore, save
 * and load all meet at the same file.
 */
namespace VallaLio.Impl
{
    using System;
    using System.Collections;                                        // For ArrayList class
    using System.Collections.Generic;                                //.NET 2.0 feature to obviate casting from object.
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.CompilerServices;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using System.Xml.Serialization.Advanced;
    using ObneTec;
    using ObneTec.VNAException;
    using Mobius_USB_Interface;
    using Mobius_USB_Interface_Krakatoa;
    using static Mobius_USB_Interface.HardwareConfiguration;
    using static VallaLio.Impl.ActionClass.ActionBitField;
    using VallaLio.Impl.Sweep;
    
    /// <summary>
    /// BasePowerMeterCalibration class to perform SMART cal
    /// </summary>
    [Serializable()]
    internal abstract class BasePowerMeterCal : BaseHardwareCal, ISerializable
    {
        /// <summary>
        /// Channel and port currently being calibrated; they pick the cal file name and are the
        /// values serialization stores.
        /// </summary>
        protected MTEnum.PortNumberEnum port;
        protected MTEnum.ChannelEnum channel;

        /// <summary>
        /// Set when LoadCal copies an external file into the setup folder; cleared when
        /// changeCalStatus handles a completion or an abort.
        /// </summary>
        protected bool isLoadCal = false;

        /// <summary>
        /// Read by SetAbortCalStatus when no backup could be restored, as one of the conditions for
        /// reapplying the cal-on state.
        /// </summary>
        protected bool needRestoreCalOn = false;

        /// <summary>
        /// System paths taken from the controller in the constructor; SaveCal and LoadCal make sure
        /// its DependenciesFolderPath exists.
        /// </summary>
        protected SystemPath sp = null;

        /// <summary>
        /// Folder prefix and name suffix used to build the cal and backup file names; both start
        /// empty and the serialization constructor resets them to empty.
        /// </summary>
        protected string setupdir = "";
        protected string fileType = "";

        List<Mobius_USB_Interface.HardwareConfiguration.FREQ_POWER_POWEROFFSET> m_FrequencyPowerOffsetList = new List<Mobius_USB_Interface.HardwareConfiguration.FREQ_POWER_POWEROFFSET>();
        #region Private members 

        /// <summary>
        /// True from the point Perform enters the cal until a completion or abort handler ends it;
        /// always changed through InPowerCalState so the front panel follows it.
        /// </summary>
        private bool inPowerCalState = false;
        /// <summary>
        /// Set while SetCalCompletStatus processes a result so that AbortCal skips the base abort
        /// during that window; cleared at its end, on a failure there, and by SetToDefault.
        /// </summary>
        private bool abortNotAllowed = false;

        /// <summary>
        /// NonSerialized on the backing field keeps subscribers out of the serialized state; raised
        /// at the start of SetCalCompletStatus.
        /// </summary>
        [field: NonSerialized()]
        private event EventHandler<EventArgs> processCalDataCompleteEvent;

        /// <summary>
        /// Raised by InformPowerMeterErrors, for example when the connectivity check in
        /// CheckPowerMeter fails with a system exception.
        /// </summary>
        [field: NonSerialized()]
        private event EventHandler<TwoParamEventArgs<MTEnum.PowerMeterError, MTEnum.DisplayInfoType>> powerMeterErrorEvent;

        #endregion

        #region Abstract method declarations 

        /// <summary>
        /// Restores CalOnStatus
        /// </summary>
        protected abstract void restoreCalOnStatus();

        /// <summary>
        /// Checks if need to restore CalOn
        /// </summary>
        protected abstract void checkIfRestoreCalOnNeeded();

        /// <summary>
        /// Called by SetCalCompletStatus for a completed cal only when the instrument model is
        /// na7k, before the cal is marked as existing.
        /// </summary>
        protected abstract void queryDSPDataSaveToFile();

        /// <summary>
        /// Performs SMART power cal (linear or leveled)
        /// </summary>
        protected abstract void PerformCal();


        /// <summary>
        /// Processes the cal XML file
        /// </summary>
        protected abstract bool processLoadCal(int portNum);

        /// <summary>
        /// Loads power cal coefs from file to DSP
        /// </summary>
        /// <param name="filename">power cal coef file name</param>
        public abstract void loadSingleCalDataFileToDSP(string filename);

        #endregion

        #region Private properties

        private SystemPath SysPath
        {
            get { return sp; }
            set { sp = value; }
        }
        #endregion

        #region Public/Protected/Internal Events and Delegates

        /// <summary>
        /// Exposes the completion event that SetCalCompletStatus raises before it processes the
        /// result.
        /// </summary>
        public virtual event EventHandler<EventArgs> ProcessCalDataEvent
        {
            // Synchronized locks the instance, so concurrent subscribe and unsubscribe calls
            // cannot lose a handler from the delegate chain.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.processCalDataCompleteEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.processCalDataCompleteEvent -= value; }
        }
            #endregion 

        #region Public/Internal Properties and Indexers 

        public bool IsLoadCal
        {
            get { return isLoadCal; }
            set { isLoadCal = value; }
        }

        #endregion 

        #region Constructors and Finalizers 

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ctrl">HardwareCalController</param>
        /// <param name="channel">Channel under test</param>
        /// <param name="port">Port number under test</param>
        public BasePowerMeterCal(IIHardwareCalController ctrl, MTEnum.PortNumberEnum port, MTEnum.ChannelEnum channel)
            : base(ctrl)               // Invoke base-class constructor logic 
        {
            this.port = port;
            this.channel = channel;
            // The controller's system path object is cast to SystemPath; the cast throws if it is
            // another type.
            this.sp = (SystemPath)ctrl.SysCtrl.SystemPath;
        }

        #endregion

        #region Public/Protected/Internal Methods 

        /// <summary>
        /// CurrentPortPerform
        /// </summary>
        public MTEnum.PortNumberEnum CurrentPortPerform
        {
            get { return this.port; }
            internal set { this.port = value; }
        }

        /// <summary>
        /// CurrentChannelPerform
        /// </summary>        
        public MTEnum.ChannelEnum CurrentChannelPerform
        {
            get { return this.channel; }
            internal set { this.channel = value; }
        }

        /// <summary>
        /// True only while SetCalCompletStatus is handling a result.
        /// </summary>
        public bool AbortNotAllowed
        {
            get { return this.abortNotAllowed; }
        }

        /// <summary>
        /// InPowerCalState at any given time
        /// </summary>
        public bool InPowerCalState
        {
            get { return this.inPowerCalState; }
            internal set
            {
                this.inPowerCalState = value;
                // Entering the cal disables the front panel and leaving it enables it again; under
                // NI-device control the client also gets a start or end message.
                if (value)
                {
                    SysCtrl.DisableFrontPanel(true);
                    if (SysCtrl.IsNiDeviceCtrl) SysCtrl.InformClientOfDisplayMessage("Power Cal Started", MTEnum.DisplayInfoType.Message);
                }
                else
                {
                    SysCtrl.DisableFrontPanel(false);
                    if (SysCtrl.IsNiDeviceCtrl) SysCtrl.InformClientOfDisplayMessage("Power Cal Ended", MTEnum.DisplayInfoType.Message);
                }
            }

        }

        /// <summary>
        /// change calstatus by CalComp and CalAbort 
        /// </summary>
        public void changeCalStatus(PortRelatedParamEventArgs<MTEnum.CalStatus> e)
        {
            // Abort: the backup, if any, is copied back and CalExist reports whether that
            // happened; with no temp.xml, for example, the cal is marked absent. The backup is
            // removed in both cases.
            if (e.ParamValue == MTEnum.CalStatus.CalAbort)//aborted
            {
                if (restoreOldCal(e.ChanNum, e.PortNumber))
                {
                    this.InternalCalInfo.CalExist = true;
                }
                else
                {
                    this.InternalCalInfo.CalExist = false;
                }
                deleteBackUp();
                this.isLoadCal = false;

            }
            else if (e.ParamValue == MTEnum.CalStatus.CalComp)//complete
            {
                // Completion keeps the freshly written file, so only the backup is dropped.
                this.InternalCalInfo.CalExist = true;
                deleteBackUp();
                this.isLoadCal = false;
            }

            // Any other status skips both branches and reaches only this check, which reapplies
            // cal-on whenever a cal is marked present.
            if (this.InternalCalInfo.CalExist)
            {
                restoreCalOnStatus();
            }
        }

        /// <summary>
        /// Performs SMART cal (linear or leveled)
        /// </summary>
        /// <returns></returns>
        public override void Perform()
        {
            try
            {
                // A subclass whose sweep type does not match gets an argument exception before any
                // state changes, so no backup is made and the front panel is not locked.
                if (!CheckIfMatchingMode())
                {
                    throw new VNAArgumentException(ExceptionEnum.BadArgument22, "Incorrect sweep mode for this cal", "Bad Parameter");
                }
                // Clearing the completion event first means a signal from an earlier run is not
                // taken as this run's completion.
                this.CalCompleteAutoEvent.Reset();
                this.CurrentPortPerform = port;
                this.CurrentChannelPerform = channel;
                
                // Without a reachable power meter the method returns quietly: no backup, no state
                // change, and no exception for the caller.
                if (CheckPowerMeter())
                {
                    // The cal-on state is recorded before the backup and before PerformCal alters
                    // anything, so the handlers can put it back later.
                    checkIfRestoreCalOnNeeded();
                    backUpOldCal(this.CurrentChannelPerform, this.CurrentPortPerform);
                    this.InPowerCalState = true;
                    try
                    {
                        PerformCal();
                    }
                    catch
                    {
                        // A failing PerformCal leaves the cal state so the front panel is enabled
                        // again; the backup file is not removed here.
                        this.InPowerCalState = false;
                        throw;
                    }
                }                
            }
            catch (VNAArgumentException ex)
            {
                
                throw ex;
            }
            catch (Exception ex)
            {
               throw ex;
            }          
        }

        /// <summary>
        /// Checks if the cal matches current mode.
        /// Ex: if hardware mode is Linear Frequency and cal is leveled
        /// or if hardware mode is leveled and cal is linear frequency
        /// </summary>
        /// <returns></returns>
        private bool CheckIfMatchingMode()
        {
            // Flat test-port cal needs a frequency-type sweep, so power and CW sweeps are refused,
            // while linear power cal needs exactly those two. For example, a Power_sweep with
            // FlatTestPortCalibration returns false and Perform throws; any other subclass gets
            // false.
            MTEnum.SweepTypeEnum sweepType = SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.SweepType;
            if (this is FlatTestPortCalibration)
            {
                switch (sweepType)
                {
                    case MTEnum.SweepTypeEnum.Power_sweep:
                    case MTEnum.SweepTypeEnum.CW_Point:
                        return false;
                    default:
                        return true;
                }
            }
            else if (this is LinearPowerCal)
            {
                if (sweepType == MTEnum.SweepTypeEnum.Power_sweep || sweepType == MTEnum.SweepTypeEnum.CW_Point)
                    return true;
                else
                    return false;
            }
            return false;
        }


        /// <summary>
        /// AbortCal the cal
        /// </summary>
        public override void AbortCal()
        {
            // While SetCalCompletStatus is handling a result the base abort is skipped, but
            // SetAbortCalStatus still runs and restores the backup.
            if (!this.abortNotAllowed)
            {
                base.AbortCal();
            }

            SetAbortCalStatus(new OneParamEventArg<MTEnum.CalStatus>(MTEnum.CalStatus.Abort));
        }

        /// <summary>
        /// Checks if there is power meter connectivity
        /// </summary>
        /// <returns></returns>
        private bool CheckPowerMeter()
        {
            bool connectedAndPoweredUp = false;
            // Connectivity can be checked only through a HardwareCal controller; any other
            // controller type yields false, which makes Perform skip the cal.
            if (HardwareController is HardwareCal)
            {
                HardwareCal hcal = (HardwareCal)HardwareController;
                try
                {
                    connectedAndPoweredUp = hcal.CheckPowerMeterConnectivity(this);
                }
                catch (VNASystemException)
                {
                    //power meter connection errors
                    InformPowerMeterErrors(MTEnum.PowerMeterError.PowerMeterCommError, MTEnum.DisplayInfoType.Warning);
                    // A system exception is reported through PowerMeterErrorEvent as a comm-error
                    // warning and treated as not connected; other exceptions propagate to Perform.
                    connectedAndPoweredUp = false;
                }
            }
            return connectedAndPoweredUp;
        }

        /// <summary>
        /// BackUpOldCal
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        protected bool backUpOldCal(MTEnum.ChannelEnum channel, MTEnum.PortNumberEnum port)
        {
            bool success = false;
            // The name is built from the channel and port fields as setupdir, channel, "_", port,
            // fileType, ".xml". The backup is always the single file setupdir + temp.xml, so a
            // second backup overwrites the first.
            string oldCalFileName = setupdir + this.channel.ToString() + "_" + this.port.ToString() + fileType + ".xml";
            string backUpCalFileName = setupdir + "temp.xml";
            try
            {
                // With no existing file nothing is copied and the call still reports success, so
                // the first cal on a port has no backup to restore.
                if (System.IO.File.Exists(oldCalFileName))
                {
                    System.IO.File.Copy(oldCalFileName, backUpCalFileName, true);
                }
                success = true;
            }
            catch (Exception ex)
            {
                success = false;
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// RestoreOldCal
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        private bool restoreOldCal(MTEnum.ChannelEnum channel, MTEnum.PortNumberEnum port)
        {
            bool success = false;
            string oldCalFileName = setupdir + this.channel.ToString() + "_" + this.port.ToString() + fileType + ".xml";
            string backUpCalFileName = setupdir + "temp.xml";
            try
            {
                // Returns true only when a backup exists and was copied over the current file; no
                // backup returns false, which the callers take as no cal to restore.
                if (System.IO.File.Exists(setupdir + "temp.xml"))
                {
                    System.IO.File.Copy(backUpCalFileName, oldCalFileName, true);
                    success = true;
                }
            }
            catch (Exception ex)
            {
                success = false;
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Deletes backedup file
        /// </summary>
        private void deleteBackUp()
        {
            // The guard makes a call with no backup do nothing; the restore paths call this after
            // copying the backup back.
            if (System.IO.File.Exists(setupdir + "temp.xml"))
            {
                System.IO.File.Delete(setupdir + "temp.xml");
            }
        }

        /// <summary>
        /// Create if required and check path existence
        /// </summary>
        /// <param name="path">The path</param>
        public bool MakeSurePathExists(string path)
        {
            bool exists = false;
            // An empty path returns false without touching the disk. A failed CreateDirectory is
            // swallowed, and the final Exists check decides the result.
            if (path != "")
            {
                exists = Directory.Exists(path);
                if (exists == false)
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        exists = Directory.Exists(path);
                    }
                }
            }
            return exists;
        }  

        /// <summary>
        /// BasePowerMeterCal.PowerMeterErrorEvent
        /// </summary>
        public event EventHandler<TwoParamEventArgs<MTEnum.PowerMeterError, MTEnum.DisplayInfoType>> PowerMeterErrorEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.powerMeterErrorEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.powerMeterErrorEvent -= value; }
        }

        /// <summary>
        /// SetCalCompleteStatus
        /// </summary>
        /// <param name="arg"></param>
        public override void SetCalCompletStatus(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            try
            {
                // Listeners are told first, before any file is restored or the cal state is left.
                if (this.processCalDataCompleteEvent != null)
                    this.processCalDataCompleteEvent(this, new EventArgs());

	            // From here until the end of this method, an abort request skips the base abort.
	            this.abortNotAllowed = true;

                // Complete: na7k instruments first dump DSP data to file; then the cal is marked
                // present and the new file is kept.
                if (arg.Arg1 == MTEnum.CalStatus.Complete)
                {                    
                    //DSP data must be saved to serialize as an xml, only if data is new
                    if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.na7k)
                    {
                        queryDSPDataSaveToFile();
                    }
                    this.InternalCalInfo.CalExist = true;
                }
                else if (arg.Arg1 == MTEnum.CalStatus.Idle)
                {
                    //restoreOldCal xml file exists
                    if (restoreOldCal(CurrentChannelPerform, CurrentPortPerform))
                    {
                        // LoadCal on the restored file calls backUpOldCal again and so recreates
                        // temp.xml; the deleteBackUp below runs after it and removes that copy.
                        this.InternalCalInfo.CalExist = true;
                        //load the restored cal xml
                        LoadCal(setupdir + channel.ToString() + "_" + port.ToString() + fileType + ".xml");
                    }
                    else
                    {
                        this.InternalCalInfo.CalExist = false;
                    }
                }

                // Reached once the branch above succeeds, whatever the status, so the backup is
                // removed after it has been used or discarded.
                deleteBackUp();

                if (this.InternalCalInfo.CalExist)
                {
                    restoreCalOnStatus();
                }
                
                // The base completion runs before the cal state ends, so the front panel stays
                // disabled until it returns.
                base.SetCalCompletStatus(arg);
                this.InPowerCalState = false;
	            this.abortNotAllowed = false;
            }

	        catch (Exception)
	        {
	            // Any exception above is caught and not rethrown: the flags are cleared and the
	            // front panel is enabled again, but the steps after the failure, including the
	            // base completion, do not run.
	            this.abortNotAllowed = false;
	            this.InPowerCalState = false;
	        }
        }

        /// <summary>
        /// SetCalAbortedStatus
        /// </summary>
        /// <param name="arg"></param>
        public override void SetAbortCalStatus(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            try
            {
                //in case the restore fails.
                this.InternalCalInfo.CalExist = false;
                //restore the old cal
                if (restoreOldCal(this.CurrentChannelPerform, this.CurrentPortPerform))
                {
                    //load the restored cal xml
                    LoadCal(setupdir + channel.ToString() + "_" + port.ToString() + fileType + ".xml");
                    // After reloading the restored file, the active application commits its
                    // settings.
                    SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
                    this.InternalCalInfo.CalExist = true;

                }
                else
                {
                    if (this.needRestoreCalOn && this.InternalCalInfo.CalExist)
                    {
                        this.restoreCalOnStatus();
                    }

                    // With nothing to restore, the DSP measurement configuration is flagged as
                    // changed so that the following SettingChanges and Commit reconfigure the
                    // channel.
                    SysCtrl.ActionCollectionInstance[CurrentChannelPerform].ActiveAppActionObj.ActionFlag.SetOn(Flag.DSPChannelMeasConfig);
                    SysCtrl.ActionCollectionInstance[CurrentChannelPerform].ActiveAppActionObj.SettingChanges();
                    SysCtrl.ChannelCollection.ActiveChannel.CurrentApplication.Commit();
                }
            }

            catch (Exception ex)
            {
                // Failures are only logged; the finally block still deletes the backup, completes
                // the base abort and leaves the cal state.
                MtELWrapper.WriteErrorToEventLog(ex.Message);
            }
            finally
            {
                deleteBackUp();

                base.SetAbortCalStatus(arg);
                this.InPowerCalState = false;
            }
        }

        /// <summary>
        /// BasePowerMeterCal.InformPowerMeterErrors
        /// </summary>
        /// <param name="error"></param>
        public override void InformPowerMeterErrors(MTEnum.PowerMeterError error, MTEnum.DisplayInfoType displayType)
        {
            // Raised only when a handler is subscribed; otherwise the error is dropped.
            if (this.powerMeterErrorEvent != null)
                this.powerMeterErrorEvent(this, new TwoParamEventArgs<MTEnum.PowerMeterError, MTEnum.DisplayInfoType>(error, displayType));
        }

        /// <summary>
        /// LogStatus at this juncture is a dummy.
        /// </summary>
        /// <param name="status"></param>
        public override void LogStatus(MTEnum.CalStatus status)
        {

        }


        /// <summary>
        /// Saves linear power cal
        /// </summary>
        /// <param name="fileName">cal xml file name</param>
        public override bool SaveCal(string fileName)
        {                                                                        
            // Returns true or throws. A missing source file for the current channel and port
            // becomes a FileDoesNotExist argument exception, and an existing target file is
            // overwritten.
            bool success = true;
            try
            {
                // verify path existence
                MakeSurePathExists(sp.DependenciesFolderPath);
                MakeSurePathExists(setupdir);

                // The flatness file the cal wrote for the current channel and port is copied out.
                string sourceFileName = setupdir + CurrentChannelPerform.ToString() + "_" + CurrentPortPerform.ToString() + fileType + ".xml";

                if (System.IO.File.Exists(sourceFileName))
                {
                    System.IO.File.Copy(sourceFileName, fileName, true);
                }
                else
                {
                    throw new VNAArgumentException(ExceptionEnum.FileDoesNotExist05, "Cal does not exist for " + this.CurrentChannelPerform.ToString() + "_" + this.CurrentPortPerform.ToString(), "No Calibration");
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

           return success;
        }

        /// <summary>
        /// Loads linear power cal from disk
        /// </summary>
        /// <param name="fileName">cal xml file name</param>
        public override bool LoadCal(string fileName)
        {
            bool success = true;
            // The DSP channel config is cast to the Krakatoa DspConfig, whose coefficient
            // collection receives the flat cal below.
            Mobius_USB_Interface_Krakatoa.DspConfig DspCfg = (Mobius_USB_Interface_Krakatoa.DspConfig)SysCtrl.HamClass.DspChannelCollection.GetChannel((int)ActionClass.StartFunction.DSPChannel).Config;

            try
            {
                // The port comes from the file, not from the current port; a file with PortNum 2,
                // for example, gives portNum 1. A backup is taken before anything is replaced.
                int portNum = readPortNum(fileName);
                string calType = readCalType(fileName);
                backUpOldCal(CurrentChannelPerform, (MTEnum.PortNumberEnum)portNum);

                //Create directories if they don't exist already
                MakeSurePathExists(sp.DependenciesFolderPath);
                MakeSurePathExists(setupdir);

                //Store in a persistent storage as XML.
                PowerCalFrequencySweep gs_pwrCalFreqSweep;
                string dstFileName = "";
                FileAttributes fa;

                // Only files whose HardwareCal CalType contains FlatPowerCal are handled, and any
                // other type returns false. A missing CalType attribute gives null, the Contains
                // call throws, and the catch rethrows.
                if (calType.Contains("FlatPowerCal"))
                {
                    gs_pwrCalFreqSweep = new PowerCalFrequencySweep();
                    if (System.IO.File.Exists(fileName))
                    {
                        // The offsets are parsed into a fresh sweep object; a false result returns
                        // before the DSP config is touched.
                        success = gs_pwrCalFreqSweep.LoadPowerCalFrequencyOffsetData(fileName);
                    }
                    if (!success)
                    {
                        return success;
                    }
                    // Must run before the load changes state, because restoreCalOnStatus later depends
                    // on what this records; a refused file leaves the cal as it was.
                    checkIfRestoreCalOnNeeded();

                    // On the first load, when the collection is empty and portNum is 1, the same
                    // object is also stored under key 0. For example, PortNum 2 in the file fills
                    // keys 0 and 1 with one shared object.
                    if (DspCfg.FrequencySweepPowerCalCoeffients.Count == 0 && portNum == 1)
                    {
                        DspCfg.FrequencySweepPowerCalCoeffients.Add(0, gs_pwrCalFreqSweep);
                    }

                    // Removing first lets the Add store the new object for this port whether or
                    // not an entry was already there.
                    DspCfg.FrequencySweepPowerCalCoeffients.Remove(portNum);
                    DspCfg.FrequencySweepPowerCalCoeffients.Add(portNum, gs_pwrCalFreqSweep);

                    dstFileName = setupdir + CurrentChannelPerform.ToString() + "_" + ((MTEnum.PortNumberEnum)portNum).ToString() + fileType + ".xml";

                    if (System.IO.File.Exists(dstFileName))
                    {
                        fa = System.IO.File.GetAttributes(dstFileName);

                        // XOR clears the flag because it is known to be set; ReadOnly|Archive, for
                        // example, becomes Archive, so the later copy can overwrite the file.
                        if ((fa & FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                        {
                            //strip the read-only bit from the the file attribute so we may write to it.
                            fa = fa ^ System.IO.FileAttributes.ReadOnly;
                            System.IO.File.SetAttributes(dstFileName, fa);
                        }
                    }
                }

                else
                {
                    success = false;
                    return success;

                }

                // When the source already is the destination the copy is skipped, since File.Copy
                // cannot copy a file onto itself.
                if (fileName != dstFileName)
                {
                    //preparing the file in a writable location for correction
                    System.IO.File.Copy(fileName, dstFileName, true);
                    this.isLoadCal = true;

                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.XmlResolver = null;

                    // Loading into XmlDocument and saving back through the same stream rewrites
                    // the copy in the document's own formatting; Seek and SetLength(0) drop the
                    // old bytes so a shorter output leaves no leftover tail.
                    System.IO.FileStream file = new System.IO.FileStream(dstFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                    xmlDoc.Load(file);
                    file.Seek(0, System.IO.SeekOrigin.Begin);
                    file.SetLength(0); //delete it's contents.
                    xmlDoc.Save(file);
                    file.Close();
                }

                // The subclass applies the cal. Only when it succeeds is the file also copied
                // under the same name into the serialization folder and the cal-on state
                // reapplied.
                success = processLoadCal(portNum);   // Calibrate with data in xmlDoc.

                // save the new file as a new calibration set.
                if (success && System.IO.File.Exists(dstFileName))
                {
                    string f = CurrentChannelPerform.ToString() + "_" + ((MTEnum.PortNumberEnum)portNum).ToString() + fileType + ".xml";
                    string dstFile = SysCtrl.SystemPath.SerializationPath + f;
                    System.IO.File.Copy(dstFileName, dstFile, true);

                    restoreCalOnStatus();
                }

            }

            catch (Exception ex)
            {
                success = false;
                throw ex;
            }

            return success;
        }

        /// <summary>
        /// read port number from cal file
        /// </summary>
        /// <param name="filename">file name</param>
        /// <returns>port number</returns>
        protected int readPortNum(string filename)
        {
            XmlTextReader reader = new XmlTextReader(filename);
            reader.XmlResolver = null;
            reader.ReadToFollowing("PortNum");
            // Only the first PortNum element in document order is read, and its value is reduced
            // by one; PortNum 3, for example, returns 2.
            int portNum = reader.ReadElementContentAsInt() - 1;
            reader.Close();
            return portNum;
        }

        /// <summary>
        /// read cal type from cal file
        /// </summary>
        /// <param name="filename">file name</param>
        /// <returns>cal type</returns>
        protected string readCalType(string filename)
        {
            XmlTextReader reader = new XmlTextReader(filename);
            reader.XmlResolver = null;
            // Reads the CalType attribute of the first HardwareCal element; the result is null
            // when the attribute is absent.
            reader.ReadToFollowing("HardwareCal");
            string calType = reader.GetAttribute("CalType");
            reader.Close();
            return calType;
        }

        /// <summary>
        /// Builds the cal file name for the current channel and port and checks whether it exists
        /// </summary>
        /// <param name="filename">receives the cal file name</param>
        protected bool CheckIfCalFileExist(ref string filename)
        {
            // The ref argument receives the name even when the file is missing, so callers get the
            // path either way.
            filename = setupdir + CurrentChannelPerform.ToString() + "_" + CurrentPortPerform.ToString() + fileType + ".xml";
            return System.IO.File.Exists(filename);
        }

        #endregion 

        #region Protected Constructors 

        /// <summary>
        /// This constructor is needed for serialization.
        /// </summary>
        protected BasePowerMeterCal(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The serialization constructor does not restore setupdir and fileType; they start
            // empty here, as the field initializers leave them.
            setupdir = "";
            fileType = "";
            m_FrequencyPowerOffsetList = new List<FREQ_POWER_POWEROFFSET>();

            try
            {
                // GetObjectData stores these as int, and GetInt16 reads them back through the
                // formatter's conversion. A missing entry is logged and rethrown, which fails
                // deserialization.
                this.CurrentChannelPerform = (MTEnum.ChannelEnum)info.GetInt16("LinearCalChannel");
                this.CurrentPortPerform = (MTEnum.PortNumberEnum)info.GetInt16("LinearCalPort");
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of LinearPowerCalibration.", e);
                throw;
            }

        }

        #endregion

        #region Public Methods 

        /// <summary>
        /// Method to handle serialization of the channel and port under test
        /// </summary>
        /// <param name="info">Class SerializationInfo</param>
        /// <param name="context">Class StreamingContext</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Failures are logged and swallowed, so serialization continues with whatever
                // entries were already added.
                base.GetObjectData(info, context);
                info.AddValue("LinearCalChannel", (int)this.CurrentChannelPerform);
                info.AddValue("LinearCalPort", (int)this.CurrentPortPerform);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of LinearPowerCalibration.", e);
            }
        }

        public virtual void InitializeFromClone()
        {
        }

        public virtual void SetToDefault()
        {
            // Clears only the abort guard; the cal state and the files are left as they are.
            this.abortNotAllowed = false;
        }
        #endregion
    }
}
