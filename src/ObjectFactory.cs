/*
 * Builds and caches, per session key, the object graph that drives one instrument of the model
 * chosen through RENROTIXModel. A GetSystemControl overload returns the cached SystemControl when
 * its key is already in sessionList. Otherwise CreateObjectFactory reads configuration, checks
 * firmware compatibility, opens the hardware abstraction, builds the system-wide objects and then
 * every channel with its transmission/reflection application, sweeps, traces, calibration and
 * post-processing chains, and finally the state controller and scheduler, storing all of it as one
 * ISessionObj. Most builders branch on the model field, both for validator ranges and for which
 * objects exist, so the model must be set before the first session is created. Creation order
 * matters throughout, because later builders read properties that earlier ones assigned, and
 * Shutdown stops a session, detaches its hardware layer and removes its entry.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.Validation;
using VallaLio.Impl.HardwareAbstraction;
using VallaLio.Impl.Sweep;
using ObneTec;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using ObneTec.Sweep;
using VallaLio.Impl.StateMachine;
using Rendalor.Calibration;
using Rendalor.Devices;
using Rendalor.Devices.Driver;
using VallaLio.Impl.PostProcessing;
using VallaLio.Impl.PostProcessing.Calibration;
using DriverWrapper_Vesuvius;


namespace VallaLio.Impl
{
    /// <summary>
    /// Serializable marks the type for runtime serialization. Both constructors are protected, so
    /// outside code goes through the static Instance, and the internal virtual Create methods let a
    /// subclass change what any single step builds.
    /// </summary>
    [Serializable()]
    public class ObjectFactory : IObjectFactory
    {
        
        /// <summary>
        /// Internal access to the session dictionary. The setter replaces the whole dictionary, so
        /// sessions held only in the old one can no longer be found by GetSystemControl or
        /// Shutdown.
        /// </summary>
        internal IDictionary<string, ISessionObj> SessionList
        {
            get { return sessionList; }
            set { sessionList = value; }
        }
        #region Attributes
        /// <summary>
        /// Shared factory created when the type is initialized; sessions from every
        /// GetSystemControl call made on it live in its one sessionList.
        /// </summary>
        public static readonly ObjectFactory Instance = new ObjectFactory();
        
        /// <summary>
        /// Passed to the SystemControl constructor in CreateObjectFactory. For the two supported
        /// models it first goes by ref through HelperFunctions.ReadHamConfig, so a value set
        /// through UseFakeMeasData beforehand can be replaced there.
        /// </summary>
        private bool m_UseFakeMeasData = false;
        /// <summary>
        /// Handled like m_UseFakeMeasData: passed by ref to ReadHamConfig during creation, then
        /// handed to the SystemControl constructor.
        /// </summary>
        private bool m_BypassPhaseLckCheck = false;
        /// <summary>
        /// Maps session keys to sessions. Keys are either the caller's string or "DeviceId_"
        /// followed by the device id; entries are added near the end of CreateObjectFactory and
        /// removed by Shutdown.
        /// </summary>
        IDictionary<string, ISessionObj> sessionList = new Dictionary<string, ISessionObj>();
        /// <summary>
        /// Instance copy of the model, tested by the non-static builders. It starts as
        /// NotSupported, which matches none of the Vesuvius or Krakatoa branches.
        /// </summary>
        MTEnum.RENROTIXModel m_RENROTIXModel = MTEnum.RENROTIXModel.NotSupported;
        /// <summary>
        /// Static copy of the model, needed because ValidateOldestCompatibleVersion and
        /// CreateRFCalibrator are static and cannot read the instance field. Being static, one
        /// value is shared by every instance of the type, including subclasses.
        /// </summary>
        static MTEnum.RENROTIXModel gRENROTIXModelInternal = MTEnum.RENROTIXModel.NotSupported;

        /// <summary>
        /// Backing field for SysCtrl, which CreateTraces and CreateTrTraces read to get the model
        /// for Scaling and RatioData. CreateObjectFactory works with a local variable of the same
        /// name instead of this field.
        /// </summary>
        private SystemControl sysCtrl ;
        private SystemControl SysCtrl
        {
            get { return sysCtrl; }
            set { sysCtrl = value; }
        }

        /// <summary>
        /// Write-only. The setter writes the instance and static copies together, so the static
        /// builders see the same model as the instance ones.
        /// </summary>
        public MTEnum.RENROTIXModel RENROTIXModel
        {
            set
            {
                m_RENROTIXModel = value;
                gRENROTIXModelInternal = value;
            }
        }

        public bool UseFakeMeasData
        {
            get { return m_UseFakeMeasData; }
            set { m_UseFakeMeasData = value; }
        }

        public bool BypassPhaseLckCheck
        {
            get { return m_BypassPhaseLckCheck; }
            set { m_BypassPhaseLckCheck = value; }
        }

        /// <summary>
        /// Copies the static model into the instance field before returning it, so after this call
        /// both copies agree even if the static value was set through another instance.
        /// </summary>
        public MTEnum.RENROTIXModel GetRENROTIXModel()
        {
            m_RENROTIXModel = gRENROTIXModelInternal;
            return m_RENROTIXModel;
        }
        #endregion

        #region Construction
        /// <summary>
        /// Neither constructor does any work; every field takes its initializer value, and the
        /// model stays NotSupported until RENROTIXModel is set.
        /// </summary>
        protected ObjectFactory(int deviceId)
        {}
        protected ObjectFactory()
        {}
        #endregion

        #region PublicMethods
        /// <summary>
        /// Creates ObjectFactory. 
        /// Instantiates the encapsulated device hierarchy and peripheral classes.
        /// </summary>     
        private bool CreateObjectFactory(string key, UInt32 deviceId)
        {
            // The value returned to GetSystemControl, which reads SessionList[key] as soon as this
            // method returns true. Failures leave this method through exceptions.
            bool status = true;
            // Holds one ChannelData per channel value from 0 up to but not including Channel_2;
            // the constructor argument is only an initial capacity. The same dictionary instance
            // is later stored on the session and handed to CreateChannelCollection.
            Dictionary<MTEnum.ChannelEnum, ChannelData> RawChannelDataCollection = new Dictionary<MTEnum.ChannelEnum, ChannelData>(Convert.ToInt32(MTEnum.ChannelEnum.Channel_2));
            SystemControl sysCtrl = null;
            IHardwareAbstraction hardwareAbstraction = null;
            SystemScheduler sysScheduler = null;
            // Passed as it is into SessionObj; Shutdown later calls ReleaseMutex on the session.
            Mutex deviceMutex = null;
            #region Hardware setup and creation

            // Only these two models read the configuration and run the firmware check; for any
            // other model this block is skipped and creation goes straight on to the hardware
            // layer.
            if ((m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius) || (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa))
            {
                try
                {
                    bool isHardwareSimulated;
                    // Returns whether the hardware is simulated; when it is,
                    // ValidateOldestCompatibleVersion skips every driver query.
                    isHardwareSimulated = HelperFunctions.ReadHamConfig(m_RENROTIXModel);
                    // Fills the two flags by ref before they reach the SystemControl constructor
                    // further down.
                    HelperFunctions.ReadHamConfig(ref m_UseFakeMeasData, ref m_BypassPhaseLckCheck);
                    // Runs before any hardware object is made, so a device whose firmware fails
                    // the check is unregistered and the exception stops creation before the DSP
                    // board is initialized.
                    ValidateOldestCompatibleVersion(deviceId, isHardwareSimulated);
                }
                catch (Exception e)
                {
                    // The exception reaches the caller before anything is added to sessionList, so
                    // a later call with the same key starts creation again from the beginning.
                    throw e;
                }
            }
            #endregion

            #region RawData handling and API setup

            if (status == true)
            {
                try
                {
                    // The hardware layer is picked by model and opened for deviceId;
                    // GetSystemControl(string) passes 0 as the device id.
                    if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                    {
                        hardwareAbstraction = new HardwareAbstractionClassVesuvius(deviceId);
                    }
                    else if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                    {
                        hardwareAbstraction = new HardwareAbstractionClassKrakatoa(deviceId);
                    }

                    // The DSP board is initialized before SystemControl exists; the DSP version
                    // query on the configuration comes only after SystemControl wraps this layer.
                    hardwareAbstraction.InitDspBoard();
                    // Casting the model to NIVNAModel keeps its underlying number, so the two
                    // enums must give Vesuvius and Krakatoa the same values. The two flags are
                    // whatever ReadHamConfig left in them above.
                    sysCtrl = new SystemControl(hardwareAbstraction, (MTEnum.NIVNAModel)m_RENROTIXModel, m_UseFakeMeasData, m_BypassPhaseLckCheck);
                    // Back-link from the hardware layer to its control; Shutdown clears it again
                    // with SetSysControl(null).
                    hardwareAbstraction.SetSysControl(sysCtrl);

                    ((SystemConfiguration)sysCtrl.Configuration).GetDSPVersionNumber();
                    // Builds actions, sources, ports, triggers, diagnostics, marker and limit
                    // controllers, with 2 system ports. It must come before channel creation:
                    // CreateChannel reads HoldSetup, the trace builders index MarkerController,
                    // CreateChannelLimit registers with SystemLimitController, and the sweep
                    // builders read Diagnostics.HardwareCal.
                    CreateSystemControlObjects(2, sysCtrl);
                    // Logged only once every system-wide object has been attached to the control.
                    MtELWrapper.WriteInfoToEventLog("System Control Created.");

                    // Read after SystemControl exists because the configuration belongs to it;
                    // this port count sizes every ChannelData created in the loop.
                    int numPorts = sysCtrl.Configuration.MaxPortsAvailableWithExtTestSetIntVal;
                    // Walks channel values from 0 up to but not including Channel_2, the same
                    // range CreateChannelCollection uses.
                    for (MTEnum.ChannelEnum channelNum = (MTEnum.ChannelEnum)0; channelNum < MTEnum.ChannelEnum.Channel_2; ++channelNum)
                    {
                        // 201 is the same count CreateLinearFrequencySweepObject sets as the
                        // default number of points and the size passed to every RatioData in the
                        // trace builders.
                        ChannelData channelData = new ChannelData(201, numPorts);
                        // Keys come from the loop counter, so no duplicate reaches Add, which
                        // would throw on one.
                        RawChannelDataCollection.Add(channelNum, channelData);
                    }
                }
                catch (Exception e)
                {
                    // Logged and rethrown; no session entry exists yet, so nothing needs to be
                    // removed.
                    MtELWrapper.WriteErrorToEventLog("Error while creating channelData", e);
                    throw e;
                }
                #endregion

                // Needs RawChannelDataCollection filled first, because
                // CreateTRPostProcessingObjects looks up each channel's ChannelData by channel
                // number while building the collection.
                sysCtrl.ChannelCollection = CreateChannelCollection(sysCtrl, RawChannelDataCollection);

                // Raises the system-initialization flag on the SystemAction made by
                // CreateSystemControlObjects, only after every channel has been built and
                // attached.
                sysCtrl.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SystemInitializationAction);

                #region Session setup and state machine.
                try
                {
                    // The state controller receives the SystemControl now and the channel
                    // collection two statements on; both the hardware layer and the control keep a
                    // reference to it.
                    StateController state = new StateController(sysCtrl);
                    hardwareAbstraction.SetStateController(state);
                    state.Channels = sysCtrl.ChannelCollection;
                    sysCtrl.StateController = state;

                    // The scheduler drives the state controller; Shutdown reaches it again through
                    // SysScheduler.StateController to test IsSystemStart.
                    sysScheduler = new SystemScheduler(state);

                    // The control carries its own session key, so whoever holds a SystemControl
                    // can name its session to Shutdown.
                    sysCtrl.Key = key;
                    try
                    {
                        // Bundles the control, hardware layer, scheduler and mutex, the four
                        // things Shutdown acts on when it tears the session down.
                        ISessionObj sessionObj = new SessionObj(sysCtrl, hardwareAbstraction, sysScheduler, deviceMutex);
                        // The same dictionary whose entries CreateTRPostProcessingObjects placed
                        // on each channel access point, so the session and the channels share one
                        // ChannelData object per channel.
                        sessionObj.RawChannelDataCollection = RawChannelDataCollection;

                        // Registers the session so GetSystemControl can read SessionList[key]
                        // right after this method returns.
                        sessionList.Add(key, sessionObj);
                    }
                    catch (Exception)
                    {
                    }

                    // State Machine initialization
                    sysScheduler.Init();

                    // Attached only after Init; starting the scheduler is a separate step done
                    // through StartSystem.
                    sysCtrl.SysScheduler = sysScheduler;
                }
                catch (Exception eState)
                {
                    // Logs, then rethrows the same exception with its stack trace intact.
                    MtELWrapper.WriteErrorToEventLog("Exception in ObjectFactory while creating StateController ", eState);
                    throw;
                }
                #endregion
            }
            return status;
        }

        /// <summary>
        /// Compares the device's firmware against host-side version literals and refuses an
        /// incompatible pair. With isSimulation true the method returns at once without touching
        /// any driver.
        /// </summary>
        private static void ValidateOldestCompatibleVersion(UInt32 deviceId, bool isSimulation)
        {
            // Both stay 0 unless the device query succeeds; on failure the method returns before
            // either is used.
            UInt32 firmwareRev = 0;
            UInt32 oldestCompatibleFwRev = 0;

            if (isSimulation == false)
            {
                // Reads the static model, not the instance field, because this method is static.
                // RENROTIXModel's setter keeps both in step.
                if (gRENROTIXModelInternal == MTEnum.RENROTIXModel.Vesuvius)
                {
                    VesuviusDriverWrapper.WD_Vesuvius_Device_Info pDevInfo = new VesuviusDriverWrapper.WD_Vesuvius_Device_Info();
                    // Asks the Vesuvius driver wrapper for the device information of this id; the
                    // structure comes back through the out parameter.
                    WD_Vesuvius_RetType eRet = VesuviusDriverWrapper.WD_Vesuvius_GetDeviceInfo(deviceId, out pDevInfo);

                    if (eRet == WD_Vesuvius_RetType.WD_VESUVIUS_RET_SUCCESS)
                    {
                        firmwareRev = pDevInfo.dwFirmwareRev;
                        oldestCompatibleFwRev = pDevInfo.dwOldestCompatibleFwRev;
                    }
                    else
                    {
                        // A failed device query ends the check without an exception, so
                        // CreateObjectFactory carries on without a version comparison.
                        return;
                    }
                }
                else if (gRENROTIXModelInternal == MTEnum.RENROTIXModel.Krakatoa)
                {
                    DriverConstants.WD_Driver_Device_Info pDevInfo = new DriverConstants.WD_Driver_Device_Info();
                    // Same query through the Krakatoa driver wrapper, with its own structure type
                    // and return codes.
                    DriverConstants.WD_Driver_RetType eRet = DriverWrapper_Krakatoa.KrakatoaDriverWrapper.WD_Driver_GetDeviceInfo(deviceId, out pDevInfo);

                    if (eRet == DriverConstants.WD_Driver_RetType.WD_DRIVER_RET_SUCCESS)
                    {
                        firmwareRev = pDevInfo.dwFirmwareRev;
                        oldestCompatibleFwRev = pDevInfo.dwOldestCompatibleFwRev;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // Any other static model value stops creation with ProductNotSupported before
                    // any version is read.
                    throw new VNAException.VNASystemException(VNAException.ExceptionEnum.ProductNotSupported, "Unidentified RENROTIX product", "ProductName");
                }

                string oldestCompatibleFwVersionStr = string.Empty;
                // Turns the packed oldest-compatible revision into its text form so it can be
                // compared with the literal below.
                HelperFunctions.ConvertVesuviusVersion(ref oldestCompatibleFwVersionStr, oldestCompatibleFwRev, true);

                // A device whose oldest compatible firmware reads exactly "1.0.0f0" passes without
                // further checks. CompareTo returns 0 only for equal text, so any other string,
                // for example "1.0.0f1", goes on to the four-way comparison.
                if (oldestCompatibleFwVersionStr.CompareTo("1.0.0f0") != 0)
                {
                    string curFwVersionStr = string.Empty;
                    HelperFunctions.ConvertVesuviusVersion(ref curFwVersionStr, firmwareRev, true);

                    // Four parsed versions: the device's current and oldest compatible firmware,
                    // plus two host-side literals chosen by model below.
                    IVersionBreakDown curFirmwareVersion = new VersionBreakDown();
                    IVersionBreakDown minDriverVersion = new VersionBreakDown();
                    IVersionBreakDown curDriverVersion = new VersionBreakDown();
                    IVersionBreakDown resDriverVersion = new VersionBreakDown();

                    // Parses the device's oldest compatible firmware into minDriverVersion and its
                    // current firmware into curFirmwareVersion, both with the same instrument type
                    // and flag.
                    HelperFunctions.TruncateVesuviusVersionNum(oldestCompatibleFwVersionStr, false, minDriverVersion, MTEnum.InstrumentType.PXIVNA);
                    HelperFunctions.TruncateVesuviusVersionNum(curFwVersionStr, false, curFirmwareVersion, MTEnum.InstrumentType.PXIVNA);

                    // Host-side literals per model: Vesuvius uses "1.0.0f0" for resDriverVersion
                    // and "1.1.0f0" for curDriverVersion; Krakatoa uses "1.0.0f1" and "1.0.0f0".
                    if (gRENROTIXModelInternal == MTEnum.RENROTIXModel.Vesuvius)
                    {
                        HelperFunctions.TruncateVesuviusVersionNum("1.0.0f0", false, resDriverVersion, MTEnum.InstrumentType.PXIVNA);
                        HelperFunctions.TruncateVesuviusVersionNum("1.1.0f0", false, curDriverVersion, MTEnum.InstrumentType.PXIVNA);
                    }
                    else if (gRENROTIXModelInternal == MTEnum.RENROTIXModel.Krakatoa)
                    {
                        HelperFunctions.TruncateVesuviusVersionNum("1.0.0f1", false, resDriverVersion, MTEnum.InstrumentType.PXIVNA);
                        HelperFunctions.TruncateVesuviusVersionNum("1.0.0f0", false, curDriverVersion, MTEnum.InstrumentType.PXIVNA);
                    }
                    else
                    {
                        throw new VNAException.VNASystemException(VNAException.ExceptionEnum.ProductNotSupported, "Unidentified RENROTIX product", "ProductName");
                    }

                    // All four versions go to IsValidVesuviusVersion for both models. On false,
                    // the device is unregistered through its own model's driver wrapper before the
                    // DriverNotSupported exception is thrown.
                    if (HelperFunctions.IsValidVesuviusVersion(curDriverVersion, curFirmwareVersion, resDriverVersion, minDriverVersion) == false)
                    {
                        if (gRENROTIXModelInternal == MTEnum.RENROTIXModel.Vesuvius)
                        {
                            VesuviusDriverWrapper.WD_Vesuvius_UnRegisterDevice(deviceId);
                            // The message quotes the same literal this model uses for
                            // resDriverVersion; the Krakatoa message below quotes its own.
                            throw new VNAException.VNASystemException(VNAException.ExceptionEnum.DriverNotSupported, "PC version not compatible with Firmware version." + Environment.NewLine + "LastFirmware version that is compatible with this PC version is 1.0.0f0." + Environment.NewLine + "Please upgrade PC version or Firmware version. " , "Incompatible version");
                        }
                        else if (gRENROTIXModelInternal == MTEnum.RENROTIXModel.Krakatoa)
                        {
                            DriverWrapper_Krakatoa.KrakatoaDriverWrapper.WD_Driver_UnRegisterDevice(deviceId);
                            throw new VNAException.VNASystemException(VNAException.ExceptionEnum.DriverNotSupported, "PC version not compatible with Firmware version." + Environment.NewLine + "LastFirmware version that is compatible with this PC version is 1.0.0f1." + Environment.NewLine + "Please upgrade PC version or Firmware version. ", "Incompatible version");
                        }
                        else
                        {
                            throw new VNAException.VNASystemException(VNAException.ExceptionEnum.ProductNotSupported, "Unidentified RENROTIX product", "ProductName");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the collection, then for each channel its access points, actions and
        /// post-processing objects, then the collection's validators and defaults. Both validators
        /// are assigned before ChannelLayout and ActiveChannelNumber receive their defaults at the
        /// end.
        /// </summary>
        private IChannelCollection CreateChannelCollection(ISystemControl sysCtrl, Dictionary<MTEnum.ChannelEnum, ChannelData> RawChannelDataCollection)
        {
            // Starts from a collection sized by Channel_2; the loop below fills each of its
            // entries.
            IChannelCollection channels = GetChannels("", sysCtrl);
            try
            {
                // Gather every channel's actions and processing objects; both are handed to the
                // SystemControl once the loop ends.
                ActionsCollection actionsCollection = new ActionsCollection();
                ChannelPostProcessingCollection PostProcessingCollection = new ChannelPostProcessingCollection();
                for (MTEnum.ChannelEnum channelNum = (MTEnum.ChannelEnum)0; channelNum < MTEnum.ChannelEnum.Channel_2; ++channelNum)
                {
                    // Holds the channel's access points; its transmission/reflection access point
                    // can be set only after CreateChannel has built the application, two
                    // statements further on.
                    ChannelAccessPoints accessPoints = new ChannelAccessPoints(channelNum, sysCtrl);
                    ChannelActions actions = new ChannelActions(channelNum, sysCtrl);
                    ChannelPostProcessing processing = new ChannelPostProcessing(channelNum);
                    // Added before CreateChannel because CreateTransmissionReflectionObject looks
                    // up chPostProcessingCollection[chanNum] and fills its TrProcessingObjects.
                    // The list starts empty and the loop starts at 0, so each entry's position
                    // equals its channel's underlying value.
                    PostProcessingCollection.ChannelProcessingList.Add(processing);
                    // Each entry of the collection is cast to Channel, so the collection must hold
                    // that concrete type.
                    CreateChannel(channelNum, actions, (Channel)channels[channelNum], RawChannelDataCollection, PostProcessingCollection);
                    // Sets the trace collection's display count to 1; this is a different property
                    // from the application's NumberOfDisplayTrace, which
                    // CreateTransmissionReflectionObject sets to 4 or 12.
                    channels[channelNum].TransmisionReflection.TraceCollection.NumberOfDisplayTrace = 1;
                    accessPoints.TrAccessPointObj = (IIApplicationAccessPoint)((IApplication)channels[channelNum].TransmisionReflection).AppAccessPoint;
                    // Appended in channel order, so list position again matches the channel's
                    // underlying value.
                    actionsCollection.ChannelActionsList.Add(actions);
                }

                ((SystemControl)sysCtrl).ActionCollectionInstance = actionsCollection;

                ((SystemControl)sysCtrl).PostProcessingCollection = PostProcessingCollection;
                
                //Validators for ChannelCollection
                ActionBitField.Flag DSPChannelActionFlag = ActionBitField.Flag.DSPActiveChannelConfig;

                ((ChannelCollection)channels).ActiveChannelNumberValidator = 
                    new RangeValidator<MTEnum.ChannelEnum>(new ValidationSpec<MTEnum.ChannelEnum>(MTEnum.ChannelEnum.Channel_1, MTEnum.ChannelEnum.Channel_2));
                ((ChannelCollection)channels).ChannelLayoutValidator = 
                    new SystemRangeValidator<MTEnum.ChannelSubChannelLayoutEnum>(new ValidationSpec<MTEnum.ChannelSubChannelLayoutEnum>(MTEnum.ChannelSubChannelLayoutEnum.Overlay1, MTEnum.ChannelSubChannelLayoutEnum.LayoutMax, DSPChannelActionFlag));

                // Defaults set after the validators exist: layout Overlay1 and active channel
                // Channel_1.
                channels.ChannelLayout = MTEnum.ChannelSubChannelLayoutEnum.Overlay1;
                channels.ActiveChannelNumber = MTEnum.ChannelEnum.Channel_1;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in CreateChannelCollection of ObjectFactory ", ex);
                throw;
            }

            return channels;
        }

        /// <summary>
        /// Builds a ChannelCollection given (int)Channel_2 as its size and bound to the control;
        /// CreateChannelCollection then fills each entry.
        /// </summary>
        private IChannelCollection GetChannels(string version, ISystemControl sysCtrl)
        {
            IChannelCollection channels = new ChannelCollection((int)MTEnum.ChannelEnum.Channel_2, sysCtrl);
            return channels;
        }

		/// <summary>
        /// Method called by the client to get the System Control.
        /// </summary>
        public ISystemControl GetSystemControl(string key)
        {
            // A key already in the dictionary returns its existing control without any device
            // check; otherwise a new session is created with device id 0.
            if (SessionList.ContainsKey(key))
            {
                return SessionList[key].SystemControl;
            }
            else if (CreateObjectFactory(key, 0))
            {
                return SessionList[key].SystemControl;
            }
            else
                throw new VNAException.VNASystemException(VNAException.ExceptionEnum.KeyAlreadyInUse, "Key already in use.", "Device In Use.");
        }
        /// <summary>
        /// The key is built from the device id alone, so every call for the same device returns
        /// its session until it is shut down with that session's Key.
        /// </summary>
        public ISystemControl GetSystemControl(UInt32 deviceId)
        {
            // For device 3 the key is "DeviceId_3". A session created through the string overload
            // with that same text is also returned here.
            string key = "DeviceId_" + deviceId.ToString();

            if (SessionList.ContainsKey(key))
            {
                return SessionList[key].SystemControl;
            }
            else if (CreateObjectFactory(key, deviceId))
            {
                return SessionList[key].SystemControl;
            }
            else
                throw new VNAException.VNASystemException(VNAException.ExceptionEnum.KeyAlreadyInUse, "Key already in use.", "Device In Use.");
        }
        /// <summary>
        /// The caller chooses the key; if it is already present, its control is returned even when
        /// that session was created for a different device id.
        /// </summary>
        public ISystemControl GetSystemControl(UInt32 deviceId, string key)
        {
            if (SessionList.ContainsKey(key))
            {
                return SessionList[key].SystemControl;
            }
            else if (CreateObjectFactory(key, deviceId))
            {
                return SessionList[key].SystemControl;
            }
            else
                throw new VNAException.VNASystemException(VNAException.ExceptionEnum.KeyAlreadyInUse, "Key already in use.", "Device In Use.");
        }
        #endregion

        #region InternalMethods

        /// <summary>
        /// Builds one channel: its transmission/reflection application with actions, limits, hold,
        /// an application map, its polar chart setup, and on Krakatoa two internal source configurations. The
        /// initialization flag differs by model, so Krakatoa gets its own channel initialization
        /// action.
        /// </summary>
        internal virtual void CreateChannel(MTEnum.ChannelEnum chanNum, ChannelActions actions, Channel channel, Dictionary<MTEnum.ChannelEnum, ChannelData> RawChannelDataCollection, ChannelPostProcessingCollection chPostProcessing)
        {
            try
            {
                channel.ChannelNumber = chanNum;
                // Number of divisions must stay within 4 to 30.
                channel.NumberOfDivisionValidator = new RangeValidator<UInt16>(new ValidationSpec<UInt16>(4, 30));

                // Access point for this channel's transmission/reflection application; its
                // SysControl supplies the hold setup further down.
                ChannelAccessPoint chanAccessPoint = new ChannelAccessPoint(chanNum, MTEnum.ApplicationEnum.TransmissionReflection, actions.SysCtrl);
                ISystemControl sysCtrl = chanAccessPoint.SysControl;
                
                #region Transmission/Reflection
                TransmissionReflectionAction trActions = new TransmissionReflectionAction(chanAccessPoint, chanNum, MTEnum.ApplicationEnum.TransmissionReflection);
                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    trActions.ActionFlag.SetOn(ActionBitField.Flag.ChannelInitializationActionKrakatoa);
                }
                else
                {
                    trActions.ActionFlag.SetOn(ActionBitField.Flag.ChannelInitializationAction);
                }

                // Registered both as the dedicated TrActionObj and under TransmissionReflection in
                // the action map, so either lookup reaches the same object.
                actions.TrActionObj = trActions;
                actions.ActionsObj.Add(MTEnum.ApplicationEnum.TransmissionReflection, trActions);
                // Must come before the limit controller, because CreateChannelLimit reads this
                // application's TraceCollection.
                channel.TransmisionReflection = CreateTransmissionReflectionObject(chanNum, trActions, RawChannelDataCollection, chPostProcessing);

                //Limit
                ChannelLimitController limit = CreateChannelLimit(channel, chanAccessPoint);
                ((TransmisionReflection)channel.TransmisionReflection).ChannelLimitController = limit;
                // The same limit controller is set on the application and on the access point.
                chanAccessPoint.ChannelLimitController = limit;

                // Indexes the hold setup built in CreateSystemControlObjects by channel, so that
                // method must have run first.
                channel.Hold = sysCtrl.HoldSetup[chanNum];
                #endregion

                // The same object becomes the current application through both the public and the
                // internal interface.
                channel.CurrentApplication = channel.TransmisionReflection;

                channel.CurrentApplicationInt = (IIApplicationBase)channel.TransmisionReflection;

                IDictionary<MTEnum.ApplicationEnum, IApplication> appObjects = new Dictionary<MTEnum.ApplicationEnum, IApplication>();

                appObjects.Add(MTEnum.ApplicationEnum.TransmissionReflection, channel.TransmisionReflection);

                // A map with one entry, keyed by TransmissionReflection.
                channel.ApplicationObjects = appObjects;

                // The polar conversions read the chart type and angles from here.
                channel.PolarSetup = new PolarSetup(chanNum);

                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    // The loop starts at Src1 and adds configurations while the underlying value
                    // stays below 2, matching the size passed to the collection.
                    InternalSrcChanConfigCollection intSrcChanConfigs = new InternalSrcChanConfigCollection(chanNum, 2, trActions);
                    for (MTEnum.IntSrcEnum srcNum = MTEnum.IntSrcEnum.Src1; (int)srcNum < 2; ++srcNum)
                    {
                        InternalSrcChanConfig intSrcChanConfig = new InternalSrcChanConfig(srcNum, intSrcChanConfigs);
                        intSrcChanConfigs.Sources.Add(intSrcChanConfig);
                    }
                    channel.InternalSrcControl = intSrcChanConfigs;
                }
                else
                {
                    // Sized by NumberOfExtSrc, with one configuration for each ExtSrcEnum value
                    // from Ext1A up to but not including NumberOfExtSrc.
                    ExternalSrcChanConfigCollection extSrcChanConfigs = new ExternalSrcChanConfigCollection(chanNum, (int)MTEnum.ExtSrcEnum.NumberOfExtSrc, trActions);
                    for (MTEnum.ExtSrcEnum srcNum = MTEnum.ExtSrcEnum.Ext1A; srcNum < MTEnum.ExtSrcEnum.NumberOfExtSrc; ++srcNum)
                    {
                        extSrcChanConfigs.Sources.Add(new ExternalSrcChanConfig(srcNum, extSrcChanConfigs));
                    }
                    channel.ExternalSrcControl = extSrcChanConfigs;
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, Create Channel", e);
                throw;
            }
        }

        /// <summary>
        /// Builds the channel's limit controller over the application's trace collection, adds it
        /// to the system controller's list and links it back to that controller. The as cast leaves
        /// the back-link null if the system controller is not a SystemLimitController.
        /// </summary>
        private static ChannelLimitController CreateChannelLimit(Channel channel, ChannelAccessPoint channelAccessPoint)
        {
            ChannelLimitController limitController = new BasicChannelLimitController((TraceCollection)((TransmisionReflection)channel.TransmisionReflection).TraceCollection);
            channelAccessPoint.SysControl.SystemLimitController.ChannelLimitControllers.Add(limitController);
            limitController.SystemLimitController = channelAccessPoint.SysControl.SystemLimitController as SystemLimitController;
            return limitController;
        }

        /// <summary>
        /// Same construction and registration as the two-argument overload.
        /// </summary>
        private static ChannelLimitController CreateChannelLimit(Channel channel, ChannelAccessPoint channelAccessPoint, string fileStreamPath)
        {
            ChannelLimitController limitController = new BasicChannelLimitController((TraceCollection)((TransmisionReflection)channel.TransmisionReflection).TraceCollection);
            channelAccessPoint.SysControl.SystemLimitController.ChannelLimitControllers.Add(limitController);
            limitController.SystemLimitController = channelAccessPoint.SysControl.SystemLimitController as SystemLimitController;
            return limitController;
        }

        /// <summary>
        /// Creates a non-segmented linear sweep, so its validators bind to this action class's own
        /// ChannelComponents, and stores it on the application.
        /// </summary>
        internal virtual void CreateLinearFreqObject(MTEnum.ChannelEnum chanNum, IIApplicationBase app, IIApplicationAccessPoint appObj, MTEnum.ApplicationEnum appName)
        { 
            try
            {
                ILinearFrequencySweep linFreqSweep = CreateLinearFrequencySweepObject(chanNum, appName, false, app.AppActionClass);
                FrequencySweep freqSweep = (FrequencySweep)linFreqSweep.Frequency;
                app.LinearFrequencySweep = linFreqSweep;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateLinearFreqObject", e);
                throw;
            }
        }

        /// <summary>
        /// The power sweep is stored on the application and also on its action class's
        /// ChannelComponents.
        /// </summary>
        internal virtual void CreateTrLinearPowerObject(MTEnum.ChannelEnum chanNum, TransmisionReflection trApp)
        {
            try
            {
                ILinearPowerSweep powerSweep = CreateLinearPowerSweepObject(chanNum, MTEnum.ApplicationEnum.TransmissionReflection, trApp.AppActionClass);
                trApp.LinearPowerSweep = powerSweep;
                trApp.AppActionClass.ChannelComponents.LinearPowerSweep = trApp.LinearPowerSweep;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateTrLinearPowerObject", e);
                throw;
            }
        }

        /// <summary>
        /// The segmented sweep spans the configuration's source frequency range and is stored on
        /// both the application and the access point.
        /// </summary>
        internal virtual void CreateTRSegmentedSweepObject(MTEnum.ChannelEnum chanNum, TransmisionReflection trApp, IIApplicationAccessPoint appObj)
        {
            try
            {
                trApp.LinearSegmentedSweep = CreateLinearSegSweepObject(chanNum, appObj, trApp.AppActionClass);
                appObj.LinearSegmentedSweep = trApp.LinearSegmentedSweep;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateTRSegmentedSweepObject", e);
                throw;
            }
        }

        /// <summary>
        /// The log sweep is stored on both the application and the access point.
        /// </summary>
        internal virtual void CreateTRLogSweepObject(MTEnum.ChannelEnum chanNum, TransmisionReflection trApp, IIApplicationAccessPoint appObj)
        {
            try
            {
                trApp.LogFrequencySweep = CreateLogFrequencySweepObject(chanNum, appObj, trApp.AppActionClass);
                appObj.LogFrequencySweep = trApp.LogFrequencySweep;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateTRSegmentedSweepObject", e);
                throw;
            }
        }

        /// <summary>
        /// Order: the linear frequency sweep first, which also sets FrequencySweep and CwMode on
        /// the access point, then the power, segmented and log sweeps.
        /// </summary>
        internal virtual void CreateTRSweepObject(MTEnum.ChannelEnum chanNum, TransmisionReflection trApp, IIApplicationAccessPoint appObj)
        {
            try
            {
                CreateLinearFreqObject(chanNum, trApp, appObj, MTEnum.ApplicationEnum.TransmissionReflection);
                appObj.LinearFrequencySweep = trApp.LinearFrequencySweep;
                CreateTrLinearPowerObject(chanNum, trApp);
                CreateTRSegmentedSweepObject(chanNum, trApp, appObj);
                CreateTRLogSweepObject(chanNum, trApp, appObj);
                appObj.LogFrequencySweep = trApp.LogFrequencySweep;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateTRSweepObject Channel", e);
                throw;
            }
        }

        /// <summary>
        /// Wires per-channel post-processing for transmission/reflection: raw channel data, the
        /// reference plane with 4 ports, the impedance transformation, a receiver cal module and
        /// de-embedding on Krakatoa only, the RF calibrator, S-parameter averaging, and finally the
        /// post-processing controller.
        /// The controller must be built last, because it reads all of these properties.
        /// </summary>
        internal virtual void CreateTRPostProcessingObjects(MTEnum.ChannelEnum chanNum, TransmisionReflection trApp, IIApplicationAccessPoint appObj, Dictionary<MTEnum.ChannelEnum, ChannelData> RawChannelDataCollection)
        {
            try
            {
                // The control is taken from the access point rather than passed in.
                ISystemControl sysCtrl = appObj.SysControl;

                // Looks up this channel's raw data; the dictionary indexer throws
                // KeyNotFoundException if CreateObjectFactory added no entry for the channel.
                appObj.ChannelData = RawChannelDataCollection[chanNum];

                // The application's trace collection must already exist;
                // CreateTransmissionReflectionObject builds the traces before calling this method.
                appObj.TraceCollection = trApp.TraceCollection;
                PostProcessingParam postProcessingParam = new PostProcessingParam(chanNum, sysCtrl);
                appObj.PostProcessingParam = postProcessingParam;

                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    trApp.EmbeddingDeembedding = new EmbeddingDeembedding(trApp.AppActionClass);
                    ((EmbeddingDeembedding)trApp.EmbeddingDeembedding).ChannelComponents = appObj;
                    appObj.EmbeddingDeembedding = trApp.EmbeddingDeembedding;
                }

                ReferencePlane refPlane = new ReferencePlane(trApp.AppActionClass);
                trApp.ReferencePlane = refPlane;
                ((ReferencePlane)trApp.ReferencePlane).ChannelComponents = appObj;
                // Exactly four reference ports, PortNumberEnum values 0 to 3, whatever the
                // configured port count; the harmonic builder uses the configuration's count
                // instead.
                ReferencePortCollection refPortCollection = new ReferencePortCollection();
                refPortCollection.ReferencePorts = new List<IReferencePort>();
                for (int portNum = 0; portNum < 4; ++portNum)
                {
                    ReferencePort refport = new ReferencePort((MTEnum.PortNumberEnum)portNum, refPlane);
                    refPortCollection.ReferencePorts.Add(refport);
                }
                ((ReferencePlane)trApp.ReferencePlane).ReferencePortCollection = refPortCollection;
                appObj.ReferencePlane = refPlane;

                // Sized by the configuration's available port count, unlike the fixed four
                // reference ports above.
                ImpedanceTransformation impedanceTransformation = new ImpedanceTransformation(trApp.AppActionClass, sysCtrl.Configuration.MaxPortsAvailableWithExtTestSetIntVal);
                impedanceTransformation.ChannelComponents = appObj;
                trApp.ImpedanceTransformation = impedanceTransformation;
                appObj.ImpedanceTransformation = impedanceTransformation;

                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    RcvrCalModule rcvrCalMod = new RcvrCalModule(trApp.AppActionClass);
                    rcvrCalMod.ChannelComponents = appObj;
                    // The receiver cal ports are sized by the same port count and given the model
                    // through the NIVNAModel cast.
                    RcvrCalPortCollection rcvrCalPortCollection = new RcvrCalPortCollection(sysCtrl.Configuration.MaxPortsAvailableWithExtTestSetIntVal, rcvrCalMod, (MTEnum.NIVNAModel)m_RENROTIXModel);
                    trApp.RcvrCalModule = rcvrCalMod;
                    rcvrCalMod.RcvrCalCoeffPorts = rcvrCalPortCollection;
                    appObj.RcvrCalModule = trApp.RcvrCalModule;
                }

                // Built here because the calibrator reads trApp.TraceCollection, so it must follow
                // trace creation.
                RFCalibrator rfCalibrator = CreateRFCalibrator(trApp, appObj);
                trApp.RFCalibrator = rfCalibrator;
                appObj.TrCalibrator = trApp.RFCalibrator;

                SParameterProcessing sParams = new SParameterProcessing(trApp.AppActionClass);
                
                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    // Averaging factor 1 to 4096 on both models; only the flags raised on a change
                    // differ, Krakatoa listing SendMeasurementConfig and Vesuvius SendMeasConfig.
                    sParams.AveragingFactorValidator = new RangeValidator<int>(new ValidationSpec<int>(1, 4096, ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep
                        | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.SendGenChannelConfig | ActionBitField.Flag.SendMeasurementConfig));
                }
                else if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                {
                    sParams.AveragingFactorValidator = new RangeValidator<int>(new ValidationSpec<int>(1, 4096, ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep
                        | ActionBitField.Flag.SendMeasConfig | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.SendGenChannelConfig));

                }
                // Binds the validator to this channel's access point.
                sParams.AveragingFactorValidator.ChannelObjects = appObj;

                sParams.ChannelComponents = appObj;

                trApp.SparameterProcessing = sParams;

                trApp.TracesPostProcessing = new TracesPostProcessing(trApp.AppActionClass);
                trApp.TracesPostProcessing.ChannelComponents = appObj;

                trApp.PostProcessingController = CreateTrController(chanNum, MTEnum.PostProcessingTypeEnum.POSTPROCESSING_SWEEP, trApp, sysCtrl);
                trApp.PostProcessingPriority = MTEnum.PostProcessingTypeEnum.POSTPROCESSING_SWEEP;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateTRPostProcessingObjects", e);
                throw;
            }
        }

        /// <summary>
        /// Builds the RF calibrator. One thru/reciprocal model is made per port pair from 12 to 34
        /// (six pairs for four ports), along with SOLX, AC, SSLT and SSST parameters for four ports, cal
        /// merge, hybrid cal and network extraction. Krakatoa
        /// also gets LRX parameters and adapter removal. Plain and interpolated coefficient sets
        /// are kept separately per channel.
        /// </summary>
        private static RFCalibrator CreateRFCalibrator(TransmisionReflection trApp, IIApplicationAccessPoint appObj)
        {
            
            try
            {
                RFCalibrator rfCalibrator = new RFCalibrator(trApp.AppActionClass);
                // One shared parameter-access object: its Parent and CalActions are both this
                // calibrator, and every thru/reciprocal model and parameter set below is built on
                // it.
                CommonRFCalParamAccess commonRFAccess = new CommonRFCalParamAccess(appObj);
                commonRFAccess.Parent = rfCalibrator;
                commonRFAccess.CalActions = rfCalibrator;
                // The cal factory is built over the same access point, cast to
                // IChannelAccessPoint.
                commonRFAccess.CalFactory = new Rendalor.Calibration.CalFactory((IChannelAccessPoint)appObj);
                commonRFAccess.ActionClass = trApp.AppActionClass;

                // The capacity of 1 is only a starting size; the dictionary grows as the port
                // pairs are added.
                Dictionary<MTEnum.TransmissionPort, IThruRecipModel> thru_recip_models = new Dictionary<MTEnum.TransmissionPort, IThruRecipModel>(1);

                ThruRecipModel recip = new ThruRecipModel(MTEnum.TransmissionPort.TransPort_12, commonRFAccess);
                thru_recip_models.Add(MTEnum.TransmissionPort.TransPort_12, recip);

                recip = new ThruRecipModel(MTEnum.TransmissionPort.TransPort_13, commonRFAccess);
                thru_recip_models.Add(MTEnum.TransmissionPort.TransPort_13, recip);

                recip = new ThruRecipModel(MTEnum.TransmissionPort.TransPort_14, commonRFAccess);
                thru_recip_models.Add(MTEnum.TransmissionPort.TransPort_14, recip);

                recip = new ThruRecipModel(MTEnum.TransmissionPort.TransPort_23, commonRFAccess);
                thru_recip_models.Add(MTEnum.TransmissionPort.TransPort_23, recip);

                recip = new ThruRecipModel(MTEnum.TransmissionPort.TransPort_24, commonRFAccess);
                thru_recip_models.Add(MTEnum.TransmissionPort.TransPort_24, recip);

                recip = new ThruRecipModel(MTEnum.TransmissionPort.TransPort_34, commonRFAccess);
                thru_recip_models.Add(MTEnum.TransmissionPort.TransPort_34, recip);

                commonRFAccess.TransmissionPorts = thru_recip_models;

                rfCalibrator.CommonRFAccess = commonRFAccess;

                // The calibrator is tied to the same access point its parameter objects use.
                rfCalibrator.ChannelComponents = appObj;

                rfCalibrator.TraceCollection = trApp.TraceCollection;
                
                RFCalSolX solxParams = new RFCalSolX(4, commonRFAccess);
                rfCalibrator.SolxParams = solxParams;

                RFCalAC acParams = new RFCalAC(4, commonRFAccess);
                rfCalibrator.ACParams = acParams;

                rfCalibrator.SSLTParams = new RFCalSSLT(4, commonRFAccess);
                rfCalibrator.SSSTParams = new RFCalSSST(4, commonRFAccess);
                rfCalibrator.CalMerge = new CalMerge(commonRFAccess);
                rfCalibrator.HybridCal = new HybridCal(commonRFAccess);
                rfCalibrator.NtwkExtraction = new NetworkExtraction(commonRFAccess);

                rfCalibrator.FlexibleCal = new FlexCal(commonRFAccess);

                if (gRENROTIXModelInternal == MTEnum.RENROTIXModel.Krakatoa)
                {
                    RFCalLRX lrxParams = new RFCalLRX(4, commonRFAccess);
                    rfCalibrator.LRXParams = lrxParams;

                    ManualAdapterRemoval manualAdapterRemoval = new ManualAdapterRemoval(commonRFAccess);
                    rfCalibrator.ManualAdapterRemoval = manualAdapterRemoval;
                }

                if (gRENROTIXModelInternal == MTEnum.RENROTIXModel.Krakatoa)
                {
                    RFCalLRX lrxParams = new RFCalLRX(4, commonRFAccess);
                    lrxParams.CommonRFStructures = commonRFAccess;
                    rfCalibrator.LRXParams = lrxParams;
                }

                RFCalCoefficientCollection coeffCollection = new RFCalCoefficientCollection(trApp.ChannelNumber);
                rfCalibrator.CoefficientsCollection = coeffCollection;

                RFCalCoefficientCollection interpCoefficientCollection = new RFCalCoefficientCollection(trApp.ChannelNumber);
                rfCalibrator.InterpolativeCoefficientCollection = interpCoefficientCollection;
                return rfCalibrator;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateRFCalibrator", e);
                throw;
            }
        }

        /// <summary>
        /// Builds an external analog output for the channel and action class, passing maxPort
        /// through to ExtAnalogOut.
        /// </summary>
        internal virtual IExtAnalogOut CreateAnalogOutObject(int maxPort, IIActionClass actionClass, MTEnum.ChannelEnum chanNum)
        {
            try
            {
                IExtAnalogOut analogOut = new ExtAnalogOut(chanNum, actionClass, maxPort);

                return analogOut;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateExtAnalogOutObject", e);
                throw;
            }
        }

        internal virtual ITransmissionReflection CreateTransmissionReflectionObject(MTEnum.ChannelEnum chanNum, IIActionClass actionClass, Dictionary<MTEnum.ChannelEnum, ChannelData> RawChannelDataCollection, ChannelPostProcessingCollection chPostProcessingCollection)
        {
            try
            {
                TransmisionReflection transRefObj = new TransmisionReflection(actionClass, chanNum);

                // The action class receives its AppConfiguration through a cast, so it must derive
                // from ApplicationActionBase.
                AppConfig appConfig = new AppConfig(transRefObj);
                ((ApplicationActionBase)actionClass).AppConfiguration = appConfig;

                // Most objects built below are attached both to the application and to this access
                // point.
                IIApplicationAccessPoint channelAccessPoint = actionClass.ChannelComponents;
                // Exposes the application's GainRanging through the access point.
                channelAccessPoint.GainRanging = transRefObj.GainRanging;

                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                {
                    // Vesuvius: IFBW enum from IFBW_10 to IFBW_30000 and numeric value from 10 to
                    // 30000.
                    appConfig.IFBWValidator = new RangeValidator<MTEnum.IFBWEnum>(new ValidationSpec<MTEnum.IFBWEnum>(MTEnum.IFBWEnum.IFBW_10, MTEnum.IFBWEnum.IFBW_30000, ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep
                        | ActionBitField.Flag.SendMeasConfig | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.SendGenChannelConfig | ActionBitField.Flag.SendMeasurementConfig));

                    appConfig.IFBWValValidator = new IFBWNumValidator(new ValidationSpec<double>(10, 30000, ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep
                        | ActionBitField.Flag.SendMeasConfig | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ResetAvgCount | ActionBitField.Flag.SendGenChannelConfig | ActionBitField.Flag.SendMeasurementConfig));

                    appConfig.IFBWValValidator.NIVNAModel = MTEnum.NIVNAModel.Vesuvius;
                }
                else if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    // Krakatoa: enum from IFBW_1 to IFBW_500000, while the numeric validator runs
                    // from 10 to 500000.
                    appConfig.IFBWValidator = new RangeValidator<MTEnum.IFBWEnum>(new ValidationSpec<MTEnum.IFBWEnum>(MTEnum.IFBWEnum.IFBW_1, MTEnum.IFBWEnum.IFBW_500000, ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep
                        | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.SendGenChannelConfig | ActionBitField.Flag.SendMeasurementConfig));

                    appConfig.IFBWValValidator = new IFBWNumValidator(new ValidationSpec<double>(10, 500000, ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep
                        | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ResetAvgCount | ActionBitField.Flag.SendGenChannelConfig | ActionBitField.Flag.SendMeasurementConfig));

                    appConfig.IFBWValValidator.NIVNAModel = MTEnum.NIVNAModel.Krakatoa;
                }

                // Both validators are bound to the access point after the model branch.
                appConfig.IFBWValidator.ChannelObjects = channelAccessPoint;

                appConfig.IFBWValValidator.ChannelObjects = channelAccessPoint;

                transRefObj.AppConfig = appConfig;
                channelAccessPoint.ApplicationConfiguration = transRefObj.AppConfig;

                // Builds the linear frequency, linear power, segmented and log sweeps for this
                // application and its access point.
                CreateTRSweepObject(chanNum, transRefObj, channelAccessPoint);

                SweepTime sweepTimeObj = new SweepTime();
                sweepTimeObj.ActionClass = transRefObj.AppActionClass;

                // The cast to NIVNAModel keeps the underlying number of the model.
                sweepTimeObj.NIVNAModel = (MTEnum.NIVNAModel)m_RENROTIXModel;

                appConfig.SweepTime = sweepTimeObj;

                // The same SweepTime instance is shared by the configuration and the application.
                transRefObj.SweepTime = sweepTimeObj;

                // Created before the traces because CreateTrTracesForVesuvius binds every
                // S-parameter to tables of appObj.SparamData.
                SparamDataCollection dataCollection = new SparamDataCollection(actionClass.ChannelComponents.SysControl);
                transRefObj.SparamBuffer = dataCollection;
                channelAccessPoint.SparamData = dataCollection;

                channelAccessPoint.RecipOrthoData = new RecipOrthoCollection();

                TraceCollection tracesCollection = null;
                if ((m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius) || (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa))
                {
                    // Both supported models use this builder; the model is tested inside it for
                    // the trace count and for the extra S-parameters and blocks.
                    tracesCollection = CreateTrTracesForVesuvius(chanNum, MTEnum.ApplicationEnum.TransmissionReflection, channelAccessPoint, transRefObj.AppActionClass);
                }
                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                {
                    // Vesuvius: 1 to 4 traces, active trace Trace_1 to Trace_4 and 4 display
                    // traces; the Krakatoa branch allows 12 of each.
                    tracesCollection.NumberOfTraceValidator = new RangeValidator<int>(new ValidationSpec<int>(1, 4, ActionBitField.Flag.DSPChannelMeasTranslationConfig));
                    tracesCollection.ActiveTraceNumValidator = new RangeValidator<MTEnum.TraceEnum>(new ValidationSpec<MTEnum.TraceEnum>(MTEnum.TraceEnum.Trace_1, MTEnum.TraceEnum.Trace_4));
                    transRefObj.TraceCollection = tracesCollection;
                    tracesCollection.ActionClass = actionClass;
                    transRefObj.NumberOfDisplayTrace = 4;
                }
                else if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    tracesCollection.NumberOfTraceValidator = new RangeValidator<int>(new ValidationSpec<int>(1, 12, ActionBitField.Flag.DSPChannelMeasTranslationConfig));
                    tracesCollection.ActiveTraceNumValidator = new RangeValidator<MTEnum.TraceEnum>(new ValidationSpec<MTEnum.TraceEnum>(MTEnum.TraceEnum.Trace_1, MTEnum.TraceEnum.Trace_12));
                    transRefObj.TraceCollection = tracesCollection;
                    tracesCollection.ActionClass = actionClass;
                    transRefObj.NumberOfDisplayTrace = 12;
                }

                // Needs TraceCollection set just above, and sets SparameterProcessing,
                // RFCalibrator, ReferencePlane and RcvrCalModule that the following statements
                // read.
                CreateTRPostProcessingObjects(chanNum, transRefObj, channelAccessPoint, RawChannelDataCollection);

                // Averaging is the SParameterProcessing object itself, shared by the application,
                // its configuration and the access point.
                transRefObj.Averaging = transRefObj.SparameterProcessing;
                appConfig.Averaging = transRefObj.Averaging;
                channelAccessPoint.AveragingControl = transRefObj.Averaging;

                if ((m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius) || (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa))
                {
                    // Fills the channel's entry in the post-processing collection; that entry was
                    // added in CreateChannelCollection before CreateChannel ran.
                    chPostProcessingCollection[chanNum].TrProcessingObjects.Averaging = (IIPostProcessingControl)transRefObj.Averaging;
                    chPostProcessingCollection[chanNum].TrProcessingObjects.RFCal = (IIPostProcessingControl)transRefObj.RFCalibrator;
                    chPostProcessingCollection[chanNum].TrProcessingObjects.SParameter = transRefObj.SparameterProcessing;
                    chPostProcessingCollection[chanNum].TrProcessingObjects.ReferencePlane = (IIPostProcessingControl)transRefObj.ReferencePlane;
                    if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                    {
                        chPostProcessingCollection[chanNum].TrProcessingObjects.UsrRcvrCal = (IIPostProcessingControl)transRefObj.RcvrCalModule;
                    }
                }

                // The configuration points at the same trace collection as the application.
                appConfig.TraceCollection = transRefObj.TraceCollection;

                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    // Krakatoa: a multiple-source control with band numbers Band0 to Band49, and a
                    // test-set control, each set on the access point and on the application.
                    MultipleSourceControl multipleSourceControl = new MultipleSourceControl(chanNum, actionClass);
                    multipleSourceControl.ActionClass = actionClass;
                    multipleSourceControl.BandNumValidator = new RangeValidator<int>(new ValidationSpec<int>((int)MTEnum.BandNum.Band0, (int)MTEnum.BandNum.Band49));
                    channelAccessPoint.MultipleSourceControl = multipleSourceControl;
                    transRefObj.MultipleSource = multipleSourceControl;

                    TestSetControl testSetControl = new TestSetControl(chanNum, actionClass);
                    channelAccessPoint.TestSetControl = testSetControl;
                    transRefObj.TestSet = testSetControl;
                }
                return transRefObj;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateTransmissionReflectionObject", e);
                throw;
            }
        }

        internal virtual IHarmonic CreateHarmonicObject(MTEnum.ChannelEnum chanNum, IIActionClass actionClass)
        {
            try
            {
                // Harmonic application built from config, a linear sweep, sweep time, generic
                // traces, reference plane, S-parameter processing and a controller.
                HarmonicApp harmonicObj = new HarmonicApp(actionClass, chanNum);

                IIApplicationAccessPoint channelComponent = actionClass.ChannelComponents;
                ISystemConfiguration sysCfg = channelComponent.SysControl.Configuration;

                AppConfig appConfig = new AppConfig(harmonicObj);
                ((ApplicationActionBase)actionClass).AppConfiguration = appConfig;

                // Sets the channel number on the shared access point.
                channelComponent.ChanNum = chanNum;

                harmonicObj.AppConfig = appConfig;
                channelComponent.ApplicationConfiguration = harmonicObj.AppConfig;

                CreateLinearFreqObject(chanNum, harmonicObj, channelComponent, MTEnum.ApplicationEnum.Harmonic);

                SweepTime sweepTimeObj = new SweepTime();
                sweepTimeObj.ActionClass = harmonicObj.AppActionClass;

                harmonicObj.AppConfig.SweepTime = sweepTimeObj;

                harmonicObj.SweepTime = sweepTimeObj;
                
                // Generic trace builder; its count validator below is 1 to 12 on Krakatoa and 1 to
                // 4 on Vesuvius.
                TraceCollection tracesCollection = CreateTraces(chanNum, MTEnum.ApplicationEnum.Harmonic, channelComponent, harmonicObj.AppActionClass);

                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    tracesCollection.NumberOfTraceValidator = new RangeValidator<int>(new ValidationSpec<int>(1, 12));
                }
                else if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                {
                    tracesCollection.NumberOfTraceValidator = new RangeValidator<int>(new ValidationSpec<int>(1, 4));
                }
                
                harmonicObj.TraceCollection = tracesCollection;

                PostProcessingParam postProcessingParam = new PostProcessingParam(chanNum, channelComponent.SysControl);
                channelComponent.PostProcessingParam = postProcessingParam;

                    //REFERENCE PLANE
                    ReferencePlane refPlane = new ReferencePlane(harmonicObj.AppActionClass);
                    harmonicObj.ReferencePlane = refPlane;
                    ((ReferencePlane)harmonicObj.ReferencePlane).ChannelComponents = channelComponent;
                    ReferencePortCollection refPortCollection = new ReferencePortCollection();
                    refPortCollection.ReferencePorts = new List<IReferencePort>();
                    // One reference port for each port in the configuration's available count,
                    // starting at underlying value 0.
                    for (int portNum = 0; portNum < sysCfg.MaxPortsAvailableWithExtTestSetIntVal; ++portNum)
                    {
                        ReferencePort refport = new ReferencePort((MTEnum.PortNumberEnum)portNum, refPlane);
                        refPortCollection.ReferencePorts.Add(refport);
                    }
                    ((ReferencePlane)harmonicObj.ReferencePlane).ReferencePortCollection = refPortCollection;

                SParameterProcessing sParams = new SParameterProcessing(harmonicObj.AppActionClass);
                sParams.ChannelComponents = channelComponent;
                harmonicObj.SparameterProcessing = sParams;
                // The same SParameterProcessing instance serves as Averaging for the application
                // and its configuration.
                harmonicObj.Averaging = sParams;
                appConfig.Averaging = sParams;
                harmonicObj.SparameterProcessing.TraceCollection = harmonicObj.TraceCollection;

                harmonicObj.TracesPostProcessing = new TracesPostProcessing(harmonicObj.AppActionClass);
                harmonicObj.TracesPostProcessing.ChannelComponents = channelComponent;

                harmonicObj.TracesPostProcessing.ChannelComponents = channelComponent;
                harmonicObj.TracesPostProcessing.TraceCollection = harmonicObj.TraceCollection;
                harmonicObj.PostProcessingController = CreateHarmonicController(chanNum, MTEnum.PostProcessingTypeEnum.POSTPROCESSING_SWEEP, harmonicObj, sysCtrl);
                harmonicObj.PostProcessingPriority = MTEnum.PostProcessingTypeEnum.POSTPROCESSING_SWEEP;

                harmonicObj.ChannelComponents = channelComponent;
                return harmonicObj;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateHarmonicObject", e);
                throw;
            }
        }

        internal virtual IThirdOrderModulation CreateIMDObject(MTEnum.ChannelEnum chanNum, IIActionClass actionClass)
        {
            try
            {
                // Only creates the IMD application and sets its channel number.
                IMDApp imdObj = new IMDApp(actionClass, chanNum);
                
                imdObj.ChannelNumber = chanNum;

                return imdObj;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateIMDObject", e);
                throw;
            }
        }

        /// <summary>
        /// Builds the channel-level chain in execution order: S-parameter processing, receiver cal
        /// on Krakatoa only, RF calibration, reference plane, impedance transformation, trace
        /// post-processing. Receiver cal therefore runs before RF calibration. The order parameter is
        /// not used.
        /// </summary>
        internal virtual IPostProcessingController CreateTrController(MTEnum.ChannelEnum chanNum, MTEnum.PostProcessingTypeEnum order, TransmisionReflection app, ISystemControl sysCtrl)
        {
            try
            {
                PostProcessingController trController = new PostProcessingController(chanNum, sysCtrl);

                List<IIPostProcessingControl> processingList = new List<IIPostProcessingControl>();
                processingList.Clear();
                processingList.Add(app.SparameterProcessing);
                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    processingList.Add((IIPostProcessingControl)app.RcvrCalModule);
                }
                processingList.Add((IIPostProcessingControl)app.RFCalibrator);
                processingList.Add((IIPostProcessingControl)app.ReferencePlane);
                processingList.Add((IIPostProcessingControl)app.ImpedanceTransformation);
                processingList.Add(app.TracesPostProcessing);

                // Unlike CreateTraceController, this method sets no NextProcessingBlock links; the
                // controller receives only the ordered list.
                trController.ProcessingList = processingList;

                return trController;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateTrController", e);
                throw;
            }
        }

        /// <summary>
        /// Controller for the harmonic application: S-parameter processing, averaging, reference
        /// plane and trace post-processing, in that order.
        /// </summary>
        internal virtual IPostProcessingController CreateHarmonicController(MTEnum.ChannelEnum chanNum, MTEnum.PostProcessingTypeEnum order, HarmonicApp app, ISystemControl sysCtrl)
        {
            try
            {
                PostProcessingController trController = new PostProcessingController(chanNum, sysCtrl);

                List<IIPostProcessingControl> processingList = new List<IIPostProcessingControl>();
                processingList.Clear();
                
                processingList.Add(app.SparameterProcessing);
                processingList.Add((IIPostProcessingControl)app.Averaging);
                processingList.Add((IIPostProcessingControl)app.ReferencePlane);
                processingList.Add(app.TracesPostProcessing);

                trController.ProcessingList = processingList;

                return trController;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateHarmonicController", e);
                throw;
            }
        }

        /// <summary>
        /// Same four-stage list as the harmonic controller, read from the IMD application.
        /// </summary>
        internal virtual IPostProcessingController CreateIMDController(MTEnum.ChannelEnum chanNum, MTEnum.PostProcessingTypeEnum order, IMDApp app, ISystemControl sysCtrl)
        {
            try
            {
                PostProcessingController trController = new PostProcessingController(chanNum, sysCtrl);
                
                List<IIPostProcessingControl> processingList = new List<IIPostProcessingControl>();
                processingList.Clear();
                
                processingList.Add(app.SparameterProcessing);
                processingList.Add((IIPostProcessingControl)app.Averaging);
                processingList.Add((IIPostProcessingControl)app.ReferencePlane);
                processingList.Add(app.TracesPostProcessing);

                trController.ProcessingList = processingList;

                return trController;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateIMDController", e);
                throw;
            }
        }

        internal virtual TraceCollection CreateTraces(MTEnum.ChannelEnum chanNum, MTEnum.ApplicationEnum app, IIApplicationAccessPoint appObj, IIActionClass actionClass)
        {
            try
            {
                ISystemControl sysCtrl = (ISystemControl)appObj.SysControl;

                TraceCollection tracesCollection = null;
                // 12 traces on Krakatoa, 4 on Vesuvius, each sized for the model read through the
                // control.
                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    tracesCollection = new TraceCollection(12, (MTEnum.NIVNAModel)sysCtrl.RENROTIXModel);
                }
                else if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                {
                    tracesCollection = new TraceCollection(4, (MTEnum.NIVNAModel)sysCtrl.RENROTIXModel);
                }

                tracesCollection.ChanNum = chanNum;
                tracesCollection.AppName = app;

                // The four S-parameters are built once, and the same instances go into every
                // trace's response collection, so all traces of the channel share them. No data
                // tables are bound here, unlike CreateTrTraces.
                SParameter s11 = new SParameter(chanNum, MTEnum.ParamDefEnum.Dsrc1, MTEnum.ParamDefEnum.Rcv1, MTEnum.PortNumberEnum.Port_1, MTEnum.ResponseEnum.S11, "S11", appObj);
                s11.ActionClass = actionClass;

                SParameter s21 = new SParameter(chanNum, MTEnum.ParamDefEnum.Dsrc2, MTEnum.ParamDefEnum.Rcv1, MTEnum.PortNumberEnum.Port_1, MTEnum.ResponseEnum.S21, "S21", appObj);
                s21.ActionClass = actionClass;

                SParameter s12 = new SParameter(chanNum, MTEnum.ParamDefEnum.Dsrc1, MTEnum.ParamDefEnum.Rcv2, MTEnum.PortNumberEnum.Port_2, MTEnum.ResponseEnum.S12, "S12", appObj);
                s12.ActionClass = actionClass;

                SParameter s22 = new SParameter(chanNum, MTEnum.ParamDefEnum.Dsrc2, MTEnum.ParamDefEnum.Rcv2, MTEnum.PortNumberEnum.Port_2, MTEnum.ResponseEnum.S22, "S22", appObj);
                s22.ActionClass = actionClass;

                foreach (Trace trace in tracesCollection)
                {
                    trace.ActionClass = actionClass;

                    Smoothing smoothing = new Smoothing(actionClass, trace);
                    smoothing.ChannelComponents = appObj;
                    // Smoothing percentage 0 to 100; the group delay percentage below allows 0 to
                    // 20.
                    smoothing.PercentageValidator = new RangeValidator<float>(new ValidationSpec<float>(0, 100));
                    trace.Smoothing = smoothing;

                    GroupDelay grpDelay = new GroupDelay(actionClass, trace);
                    grpDelay.ChannelComponents = appObj;
                    grpDelay.PercentageValidator = new RangeValidator<float>(new ValidationSpec<float>(0, 20));
                    trace.GroupDelay = grpDelay;

                    GetDataBeforeMemMath dataBeforeMemMathBlock = new GetDataBeforeMemMath(trace);
                    dataBeforeMemMathBlock.ChannelComponents = appObj;
                    trace.DataBeforeTraceMathBlock = dataBeforeMemMathBlock;

                    // The start block heads the chain CreateTraceController builds for
                    // transmission/reflection traces.
                    StartTracePostProcessingBlock startTracePostProcessingBlock = new StartTracePostProcessingBlock(trace);
                    startTracePostProcessingBlock.ChannelComponents = appObj;
                    trace.TracePostProcessingStartBlock = startTracePostProcessingBlock;

                    TraceMathOperation mathOperation = new TraceMathOperation(trace);
                    mathOperation.ChannelComponents = appObj;
                    trace.MathOperation = mathOperation;
                    
                    trace.MarkerCollection = new MarkerCollection(trace, chanNum, MTEnum.MarkerEnum.Max, (IIChanMarker)((IMarkerTable)sysCtrl.MarkerController)[chanNum]);

                    GraphTypeConversion graphTypeConv = new GraphTypeConversion(trace);
                    graphTypeConv.ChannelComponents = appObj;
                    trace.GraphTypeConversion = graphTypeConv;

                    // Each trace gets its own dual limit controller.
                    LimitController limitController = CreateLimitController(trace, appObj);
                    trace.LimitController = limitController;

                    // Reads the model through SysCtrl rather than the instance field.
                    Scaling scaling = new Scaling(trace, (MTEnum.NIVNAModel)SysCtrl.RENROTIXModel);

                    Dictionary<MTEnum.GraphTypeEnum, IScaleFactor> scaleFactors = new Dictionary<MTEnum.GraphTypeEnum, IScaleFactor>();

                    // One ScaleFactor per graph type, from underlying value 0 up to NumGraphTypes,
                    // each with its own validators.
                    for (MTEnum.GraphTypeEnum graphType = 0; graphType < MTEnum.GraphTypeEnum.NumGraphTypes; ++graphType)
                    {
                        ScaleFactor scaleFactor = new ScaleFactor(graphType);

                        switch ((int)graphType)
                        {
                            // Log magnitude, log magnitude with phase and both Smith charts allow
                            // resolution 0.001 to 1000; group delay allows 1e-13 to 1e9; every
                            // other type 1e-5 to 1e6.
                            case (int)MTEnum.GraphTypeEnum.LogMagnitude:
                            case (int)MTEnum.GraphTypeEnum.LogMagnitudePhase:
                            case (int)MTEnum.GraphTypeEnum.Smith:
                            case (int)MTEnum.GraphTypeEnum.AdmitanceSmith:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(0.001f, 1000f));
                                break;

                            case (int)MTEnum.GraphTypeEnum.Group_Delay:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(1e-13f, 1e9f));
                                break;
                                
                            default:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(1e-5f, 1e6f));
                                break;
                        }

                        scaleFactor.RefLineValidator =
                            new RangeValidator<int>(new ValidationSpec<int>(0, 30));

                        switch ((int)graphType)
                        {
                            // Relative power and relative compression point take reference values
                            // 1e-8 to 999.99; every other type allows -999.99 to 999.99.
                            case (int)MTEnum.GraphTypeEnum.Relative_Power:
                            case (int)MTEnum.GraphTypeEnum.Relative_CompressionPoint:
                                scaleFactor.RefValueValidator =
                                        new RangeValidator<float>(new ValidationSpec<float>(1e-8f, 999.99f));
                                break;
                            default:
                                scaleFactor.RefValueValidator =
                                         new RangeValidator<float>(new ValidationSpec<float>(-999.99f, 999.99f));

                                break;
                        }

                        // The lower-scale validators here are the same for every graph type.
                        scaleFactor.LowerResolutionValidator =
                            new RangeValidator<float>(new ValidationSpec<float>(1e-5f, 1e6f));
                        scaleFactor.LowerRefLineValidator =
                               new RangeValidator<int>(new ValidationSpec<int>(0, 30));
                        scaleFactor.LowerRefValueValidator =
                                new RangeValidator<float>(new ValidationSpec<float>(-999.99f, 999.99f));

                        scaleFactors.Add(graphType, scaleFactor);
                    }

                    // Defaults are applied after the table is full, so every key looked up exists:
                    // phase resolution 45 on both scales, linear magnitude and VSWR 1, relative
                    // types reference value 5, group delay 1e-6.
                    scaleFactors[MTEnum.GraphTypeEnum.Phase].Resolution = 45;
                    scaleFactors[MTEnum.GraphTypeEnum.Phase].LowerResolution = 45;
                    scaleFactors[MTEnum.GraphTypeEnum.LinearMagnitude].Resolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.inv_LinearMagnitude].Resolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.LinearMagnitude].LowerResolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.inv_LinearMagnitude].LowerResolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.VSWR].Resolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.VSWR].LowerResolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.LogMagnitudePhase].LowerResolution = 45;
                    scaleFactors[MTEnum.GraphTypeEnum.LinearMagnitudePhase].LowerResolution = 45;
                    scaleFactors[MTEnum.GraphTypeEnum.Relative_Power].ReferenceValue = 5;
                    scaleFactors[MTEnum.GraphTypeEnum.Relative_CompressionPoint].ReferenceValue = 5;
                    scaleFactors[MTEnum.GraphTypeEnum.Group_Delay].Resolution = 1e-6f;
                    scaleFactors[MTEnum.GraphTypeEnum.Group_Delay].LowerResolution = 1e-6f;
                    scaling.ScaleFactors = scaleFactors;

                    scaling.PhaseOffsetValidator =
                            new RangeValidator<float>(new ValidationSpec<float>(-360f, 360f));

                    scaling.ActionClass = actionClass;
                    trace.Scaling = scaling;

                    TraceResponseCollection responseCollection = new TraceResponseCollection();

                    // Each trace gets its own user-defined response and two DC-input responses,
                    // each with a 201-point RatioData.
                    UserDefined userDefinedData = new UserDefined(chanNum, appObj);
                    userDefinedData.ActionClass = actionClass;
                    userDefinedData.DataInterface = new RatioData(201, (MTEnum.NIVNAModel)SysCtrl.RENROTIXModel);

                    ExternalAnalogIn dcInput1 = new ExternalAnalogIn(chanNum, MTEnum.ParamDefEnum.Mark1, MTEnum.ResponseEnum.DC1, "DC1", appObj);
                    dcInput1.ActionClass = actionClass;
                    dcInput1.DataInterface = new RatioData(201, (MTEnum.NIVNAModel)SysCtrl.RENROTIXModel);

                    ExternalAnalogIn dcInput2 = new ExternalAnalogIn(chanNum, MTEnum.ParamDefEnum.Mark2, MTEnum.ResponseEnum.DC2, "DC2", appObj);
                    dcInput2.ActionClass = actionClass;
                    dcInput2.DataInterface = new RatioData(201, (MTEnum.NIVNAModel)SysCtrl.RENROTIXModel);

                    responseCollection.Responses.Add(MTEnum.ResponseEnum.Data, userDefinedData);
                    responseCollection.Responses.Add(MTEnum.ResponseEnum.DC1, dcInput1);
                    responseCollection.Responses.Add(MTEnum.ResponseEnum.DC2, dcInput2);

                    responseCollection.Responses.Add(MTEnum.ResponseEnum.S11, s11);
                    responseCollection.Responses.Add(MTEnum.ResponseEnum.S12, s12);
                    responseCollection.Responses.Add(MTEnum.ResponseEnum.S21, s21);
                    responseCollection.Responses.Add(MTEnum.ResponseEnum.S22, s22);

                    trace.ResponseCollection = responseCollection;

                    // S11 is selected after the response collection is attached.
                    trace.SetResponse(MTEnum.ResponseEnum.S11);
                    trace.MarkerCollection = new MarkerCollection(trace, chanNum, MTEnum.MarkerEnum.Max, (IIChanMarker)((IMarkerTable)sysCtrl.MarkerController)[chanNum]);
                    ((ChanMarker)((IMarkerTable)sysCtrl.MarkerController)[chanNum]).MrkList.Add(trace.TraceNum, trace.MarkerCollection);
                    // The trace controller is built last because it reads the blocks assigned to
                    // the trace above.
                    trace.TracePostProcessingController = CreateTraceController(chanNum, app, trace, sysCtrl);
                }

                return tracesCollection;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateTraces", e);
                throw;
            }
        }

        /// <summary>
        /// Dual-trace limit controller with separate, empty upper and lower limit collections.
        /// </summary>
        private static LimitController CreateLimitController(Trace hostTrace, IIApplicationAccessPoint channelComponent)
        {
            LimitController limitController = new DualTraceLimitController(hostTrace, channelComponent);
            limitController.LimitCollection = new LimitCollection();
            limitController.LowerTraceLimitCollection = new LimitCollection();
            return limitController;
        }

        internal virtual TraceCollection CreateTrTraces(MTEnum.ChannelEnum chanNum, MTEnum.ApplicationEnum app, IIApplicationAccessPoint appObj, IIActionClass actionClass)
        {
            try
            {
                ISystemControl sysCtrl = (ISystemControl)appObj.SysControl;

                TraceCollection tracesCollection = null;

                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    tracesCollection = new TraceCollection(12, (MTEnum.NIVNAModel)sysCtrl.RENROTIXModel);
                }
                else if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                {
                    tracesCollection = new TraceCollection(4, (MTEnum.NIVNAModel)sysCtrl.RENROTIXModel);
                }


                tracesCollection.ChanNum = chanNum;
                tracesCollection.AppName = app;

                // The table collection set on the access point by
                // CreateTransmissionReflectionObject.
                ISparamDataCollection dataCollection = appObj.SparamData;

                SParameter s11 = new SParameter(chanNum, MTEnum.ParamDefEnum.Dsrc1, MTEnum.ParamDefEnum.Rcv1, MTEnum.PortNumberEnum.Port_1, MTEnum.ResponseEnum.S11, "S11", appObj);
                s11.ActionClass = actionClass;
                // Tables come in three groups of four: raw 0 to 3, corrected 4 to 7,
                // post-processed 8 to 11. S11 uses 0/4/8, S12 1/5/9, S21 2/6/10 and S22 3/7/11, so
                // each later stage is the raw index plus 4 or plus 8.
                s11.RawDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_0];
                s11.CorrectedDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_4];
                s11.PostProcessDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_8];


                SParameter s21 = new SParameter(chanNum, MTEnum.ParamDefEnum.Dsrc2, MTEnum.ParamDefEnum.Rcv1, MTEnum.PortNumberEnum.Port_1, MTEnum.ResponseEnum.S21, "S21", appObj);
                s21.ActionClass = actionClass;
                s21.RawDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_2];
                s21.CorrectedDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_6];
                s21.PostProcessDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_10];

                SParameter s12 = new SParameter(chanNum, MTEnum.ParamDefEnum.Dsrc1, MTEnum.ParamDefEnum.Rcv2, MTEnum.PortNumberEnum.Port_2, MTEnum.ResponseEnum.S12, "S12", appObj);
                s12.ActionClass = actionClass;
                s12.RawDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_1];
                s12.CorrectedDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_5];
                s12.PostProcessDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_9];


                SParameter s22 = new SParameter(chanNum, MTEnum.ParamDefEnum.Dsrc2, MTEnum.ParamDefEnum.Rcv2, MTEnum.PortNumberEnum.Port_2, MTEnum.ResponseEnum.S22, "S22", appObj);
                s22.ActionClass = actionClass;
                s22.RawDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_3];
                s22.CorrectedDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_7];
                s22.PostProcessDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_11];

                foreach (Trace trace in tracesCollection)
                {
                    trace.ActionClass = actionClass;

                    Smoothing smoothing = new Smoothing(actionClass, trace);
                    smoothing.ChannelComponents = appObj;
                    smoothing.PercentageValidator = new RangeValidator<float>(new ValidationSpec<float>(0, 100));
                    trace.Smoothing = smoothing;

                    GroupDelay grpDelay = new GroupDelay(actionClass, trace);
                    grpDelay.ChannelComponents = appObj;
                    grpDelay.PercentageValidator = new RangeValidator<float>(new ValidationSpec<float>(0, 20));
                    trace.GroupDelay = grpDelay;

                    GetDataBeforeMemMath dataBeforeMemMathBlock = new GetDataBeforeMemMath(trace);
                    dataBeforeMemMathBlock.ChannelComponents = appObj;
                    trace.DataBeforeTraceMathBlock = dataBeforeMemMathBlock;

                    StartTracePostProcessingBlock startTracePostProcessingBlock = new StartTracePostProcessingBlock(trace);
                    startTracePostProcessingBlock.ChannelComponents = appObj;
                    trace.TracePostProcessingStartBlock = startTracePostProcessingBlock;

                    TraceMathOperation mathOperation = new TraceMathOperation(trace);
                    mathOperation.ChannelComponents = appObj;
                    // The math block works on the trace's own memory buffer.
                    mathOperation.MemoryInOutBuf = trace.MemoryInOutBuf;
                    trace.MathOperation = mathOperation;

                    // Conversion, gain compression and MFGC blocks are built for every trace here;
                    // CreateTrTracesForVesuvius builds them on Krakatoa only.
                    TraceConversion conversionBlock = new TraceConversion(trace.TraceNum, actionClass, trace);
                    conversionBlock.ChannelComponents = appObj;
                    trace.TraceConversion = conversionBlock;
                    GainCompression gainCompPP = new GainCompression(trace, chanNum, actionClass);
                    gainCompPP.ChannelComponents = appObj;
                    trace.GainCompression = gainCompPP;
                    MFGC mfgcBlock = new MFGC(actionClass, trace);
                    mfgcBlock.ChannelComponents = appObj;
                    trace.MFGC = mfgcBlock;

                    TimeDomain timeDomainId = new TimeDomain(trace);
                    timeDomainId.ChannelComponents = appObj;
                    TimeDomainGate gatePP = new TimeDomainGate(timeDomainId);
                    gatePP.StartValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999));
                    gatePP.StopValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999));
                    gatePP.CenterValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999));
                    gatePP.SpanValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999));
                    // Read in the order the validators are listed (start, stop, center, span), the
                    // gate defaults agree: (1e-9 + 2e-9) / 2 = 1.5e-9 and 2e-9 - 1e-9 = 1e-9.
                    gatePP.InitDefaultVal(1e-9, 2e-9, 1.5e-9, 1e-9);
                    TimeDomainRange activeRangePP = new TimeDomainRange(timeDomainId);
                    // Range changes raise UpdateTimeList; gate changes carry no flag.
                    activeRangePP.StartValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999, ActionBitField.Flag.UpdateTimeList));
                    activeRangePP.StopValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999, ActionBitField.Flag.UpdateTimeList));
                    activeRangePP.CenterValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999, ActionBitField.Flag.UpdateTimeList));
                    activeRangePP.SpanValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999, ActionBitField.Flag.UpdateTimeList));
                    // The range defaults agree the same way: (-1e-9 + 4e-9) / 2 = 1.5e-9 and 4e-9
                    // - (-1e-9) = 5e-9.
                    activeRangePP.InitDefaultVal(-1e-9, 4e-9, 1.5e-9, 5e-9);
                    timeDomainId.GateSetup = gatePP;
                    timeDomainId.RangeSetup = activeRangePP;
                    trace.TimeDomain = timeDomainId;

                    GraphTypeConversion graphTypeConv = new GraphTypeConversion(trace);
                    graphTypeConv.ChannelComponents = appObj;
                    trace.GraphTypeConversion = graphTypeConv;

                    LimitController limitController = CreateLimitController(trace, appObj);
                    trace.LimitController = limitController;

                    Scaling scaling = new Scaling(trace, (MTEnum.NIVNAModel)SysCtrl.RENROTIXModel);

                    Dictionary<MTEnum.GraphTypeEnum, IScaleFactor> scaleFactors = new Dictionary<MTEnum.GraphTypeEnum, IScaleFactor>();

                    for (MTEnum.GraphTypeEnum graphType = 0; graphType < MTEnum.GraphTypeEnum.NumGraphTypes; ++graphType)
                    {
                        ScaleFactor scaleFactor = new ScaleFactor(graphType);

                        // Unlike CreateTraces, each case sets both scales' resolution limits; for
                        // example phase and linear magnitude with phase allow 0.01 to 1e6 on the
                        // lower scale, and the relative types 2e-9 to 1e6 on both.
                        switch ((int)graphType)
                        {
                            case (int)MTEnum.GraphTypeEnum.LogMagnitude:
                            case (int)MTEnum.GraphTypeEnum.Smith:
                            case (int)MTEnum.GraphTypeEnum.AdmitanceSmith:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(0.001f, 1000f));
                                scaleFactor.LowerResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(1e-5f, 1000f));
                                break;
                            case (int)MTEnum.GraphTypeEnum.LogMagnitudePhase:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(0.001f, 1000f));
                                scaleFactor.LowerResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(0.01f, 1e6f));
                                break;
                            case (int)MTEnum.GraphTypeEnum.Phase:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(0.01f, 1e6f));
                                scaleFactor.LowerResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(0.01f, 1e6f));
                                break;
                            case (int)MTEnum.GraphTypeEnum.LinearMagnitudePhase:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(1e-5f, 1e6f));
                                scaleFactor.LowerResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(0.01f, 1e6f));
                                break;
                            case (int)MTEnum.GraphTypeEnum.Relative_Power:
                            case (int)MTEnum.GraphTypeEnum.Relative_CompressionPoint:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(2e-9f, 1e6f));
                                scaleFactor.LowerResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(2e-9f, 1e6f));
                                break;
                            case (int)MTEnum.GraphTypeEnum.Group_Delay:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(1e-13f, 1e9f));
                                scaleFactor.LowerResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(1e-13f, 1e9f));
                                break;
                            default:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(1e-5f, 1e6f));
                                scaleFactor.LowerResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(1e-5f, 1e6f));
                                break;
                        }

                        switch ((int)graphType)
                        {
                            case (int)MTEnum.GraphTypeEnum.Relative_Power:
                            case (int)MTEnum.GraphTypeEnum.Relative_CompressionPoint:
                                scaleFactor.RefValueValidator =
                                        new RangeValidator<float>(new ValidationSpec<float>(1e-8f, 999.99f));
                                break;
                            default:
                                scaleFactor.RefValueValidator =
                                         new RangeValidator<float>(new ValidationSpec<float>(-999.99f, 999.99f));

                                break;
                        }
                        scaleFactor.RefLineValidator =
                            new RangeValidator<int>(new ValidationSpec<int>(0, 30));


                        scaleFactor.LowerRefLineValidator =
                               new RangeValidator<int>(new ValidationSpec<int>(0, 30));
                        scaleFactor.LowerRefValueValidator =
                                new RangeValidator<float>(new ValidationSpec<float>(-999.99f, 999.99f));


                        scaleFactors.Add(graphType, scaleFactor);
                    }
                    // The same defaults as CreateTraces, applied once every graph type has an
                    // entry.
                    scaleFactors[MTEnum.GraphTypeEnum.Phase].Resolution = 45;
                    scaleFactors[MTEnum.GraphTypeEnum.Phase].LowerResolution = 45;
                    scaleFactors[MTEnum.GraphTypeEnum.LinearMagnitudePhase].LowerResolution = 45;
                    scaleFactors[MTEnum.GraphTypeEnum.LogMagnitudePhase].LowerResolution = 45;
                    scaleFactors[MTEnum.GraphTypeEnum.LinearMagnitude].Resolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.inv_LinearMagnitude].Resolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.LinearMagnitude].LowerResolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.inv_LinearMagnitude].LowerResolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.VSWR].Resolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.VSWR].LowerResolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.Relative_Power].ReferenceValue = 5;
                    scaleFactors[MTEnum.GraphTypeEnum.Relative_CompressionPoint].ReferenceValue = 5;
                    scaleFactors[MTEnum.GraphTypeEnum.Group_Delay].Resolution = 1e-6f;
                    scaleFactors[MTEnum.GraphTypeEnum.Group_Delay].LowerResolution = 1e-6f;
                    scaling.ScaleFactors = scaleFactors;

                    scaling.PhaseOffsetValidator =
                            new RangeValidator<float>(new ValidationSpec<float>(-360f, 360f));

                    scaling.ActionClass = actionClass;
                    trace.Scaling = scaling;
                
                    TraceResponseCollection responseCollection = new TraceResponseCollection();

                    UserDefined userDefinedData = new UserDefined(chanNum, appObj);
                    userDefinedData.ActionClass = actionClass;
                    userDefinedData.DataInterface = new RatioData(201, (MTEnum.NIVNAModel)SysCtrl.RENROTIXModel);

                    ExternalAnalogIn dcInput1 = new ExternalAnalogIn(chanNum, MTEnum.ParamDefEnum.Mark1, MTEnum.ResponseEnum.DC1, "DC1", appObj);
                    dcInput1.ActionClass = actionClass;
                    dcInput1.DataInterface = new RatioData(201, (MTEnum.NIVNAModel)SysCtrl.RENROTIXModel);

                    ExternalAnalogIn dcInput2 = new ExternalAnalogIn(chanNum, MTEnum.ParamDefEnum.Mark2, MTEnum.ResponseEnum.DC2, "DC2", appObj);
                    dcInput2.ActionClass = actionClass;
                    dcInput2.DataInterface = new RatioData(201, (MTEnum.NIVNAModel)SysCtrl.RENROTIXModel);

                    // Adds a mixed-mode response bound to this trace, which the generic builder
                    // does not create.
                    MixedModeResponse mixedModeData = new MixedModeResponse(chanNum, trace, appObj);
                    mixedModeData.ActionClass = actionClass;

                    responseCollection.Responses.Add(MTEnum.ResponseEnum.S11, s11);
                    responseCollection.Responses.Add(MTEnum.ResponseEnum.S12, s12);
                    responseCollection.Responses.Add(MTEnum.ResponseEnum.S21, s21);
                    responseCollection.Responses.Add(MTEnum.ResponseEnum.S22, s22);
                    responseCollection.Responses.Add(MTEnum.ResponseEnum.Data, userDefinedData);
                    responseCollection.Responses.Add(MTEnum.ResponseEnum.DC1, dcInput1);
                    responseCollection.Responses.Add(MTEnum.ResponseEnum.DC2, dcInput2);
                    responseCollection.Responses.Add(MTEnum.ResponseEnum.Mixed_Mode, mixedModeData);
                    trace.ResponseCollection = responseCollection;

                    trace.SetResponse(MTEnum.ResponseEnum.S11);
                    trace.MarkerCollection = new MarkerCollection(trace, chanNum, MTEnum.MarkerEnum.Max, (IIChanMarker)((IMarkerTable)sysCtrl.MarkerController)[chanNum]);
                    ((ChanMarker)((IMarkerTable)sysCtrl.MarkerController)[chanNum]).MrkList.Add(trace.TraceNum, trace.MarkerCollection);
                    trace.TracePostProcessingController = CreateTraceController(chanNum, app, trace, sysCtrl);
                }

                return tracesCollection;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateTrTraces", e);
                throw;
            }
        }

        /// <summary>
        /// Used for both supported models; the model decides the trace count, whether S12 and S22
        /// exist, and whether the conversion blocks are built.
        /// </summary>
        internal virtual TraceCollection CreateTrTracesForVesuvius(MTEnum.ChannelEnum chanNum, MTEnum.ApplicationEnum app, IIApplicationAccessPoint appObj, IIActionClass actionClass)
        {
            try
            {
                ISystemControl sysCtrl = (ISystemControl)appObj.SysControl;

                TraceCollection tracesCollection = null;

                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    tracesCollection = new TraceCollection(12, (MTEnum.NIVNAModel)sysCtrl.RENROTIXModel);
                }
                else if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                {
                    tracesCollection = new TraceCollection(4, (MTEnum.NIVNAModel)sysCtrl.RENROTIXModel);
                }
                
                tracesCollection.ChanNum = chanNum;
                tracesCollection.AppName = app;

                ISparamDataCollection dataCollection = appObj.SparamData;

                SParameter s11 = new SParameter(chanNum, MTEnum.ParamDefEnum.Dsrc1, MTEnum.ParamDefEnum.Rcv1, MTEnum.PortNumberEnum.Port_1, MTEnum.ResponseEnum.S11, "S11", appObj);
                s11.ActionClass = actionClass;
                s11.RawDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_0];
                s11.CorrectedDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_4];
                s11.PostProcessDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_8];
                
                SParameter s21 = new SParameter(chanNum, MTEnum.ParamDefEnum.Dsrc2, MTEnum.ParamDefEnum.Rcv1, MTEnum.PortNumberEnum.Port_1, MTEnum.ResponseEnum.S21, "S21", appObj);
                s21.ActionClass = actionClass;
                s21.RawDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_2];
                s21.CorrectedDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_6];
                s21.PostProcessDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_10];
                
                // S12 and S22 stay null on Vesuvius and are added to the responses only on
                // Krakatoa, so a Vesuvius trace offers S11, S21 and Data.
                SParameter s12 = null;
                SParameter s22 = null;

                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    s12 = new SParameter(chanNum, MTEnum.ParamDefEnum.Dsrc1, MTEnum.ParamDefEnum.Rcv2, MTEnum.PortNumberEnum.Port_2, MTEnum.ResponseEnum.S12, "S12", appObj);
                    // Only these two S-parameters are given ChannelComponents after construction.
                    s12.ChannelComponents = appObj;
                    s12.ActionClass = actionClass;
                    s12.RawDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_1];
                    s12.CorrectedDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_5];
                    s12.PostProcessDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_9];
                    
                    
                    s22 = new SParameter(chanNum, MTEnum.ParamDefEnum.Dsrc2, MTEnum.ParamDefEnum.Rcv2, MTEnum.PortNumberEnum.Port_2, MTEnum.ResponseEnum.S22, "S22", appObj);
                    s22.ChannelComponents = appObj;
                    s22.ActionClass = actionClass;
                    s22.RawDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_3];
                    s22.CorrectedDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_7];
                    s22.PostProcessDataInterface = dataCollection[MTEnum.SparamTableEnum.Table_11];
                }

                foreach (Trace trace in tracesCollection)
                {
                    trace.ActionClass = actionClass;

                    Smoothing smoothing = new Smoothing(actionClass, trace);
                    smoothing.ChannelComponents = appObj;
                    smoothing.PercentageValidator = new RangeValidator<float>(new ValidationSpec<float>(0, 100));
                    trace.Smoothing = smoothing;

                    GroupDelay grpDelay = new GroupDelay(actionClass, trace);
                    grpDelay.ChannelComponents = appObj;
                    grpDelay.PercentageValidator = new RangeValidator<float>(new ValidationSpec<float>(0, 20));
                    trace.GroupDelay = grpDelay;

                    GetDataBeforeMemMath dataBeforeMemMathBlock = new GetDataBeforeMemMath(trace);
                    dataBeforeMemMathBlock.ChannelComponents = appObj;
                    trace.DataBeforeTraceMathBlock = dataBeforeMemMathBlock;

                    StartTracePostProcessingBlock startTracePostProcessingBlock = new StartTracePostProcessingBlock(trace);
                    startTracePostProcessingBlock.ChannelComponents = appObj;
                    trace.TracePostProcessingStartBlock = startTracePostProcessingBlock;

                    TraceMathOperation mathOperation = new TraceMathOperation(trace);
                    mathOperation.ChannelComponents = appObj;
                    mathOperation.MemoryInOutBuf = trace.MemoryInOutBuf;
                    trace.MathOperation = mathOperation;

                    // Krakatoa only; these blocks appear in the Krakatoa branch of
                    // CreateTraceController and not in the Vesuvius one.
                    if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                    {
                        TraceConversion conversionBlock = new TraceConversion(trace.TraceNum, actionClass, trace);
                        conversionBlock.ChannelComponents = appObj;
                        trace.TraceConversion = conversionBlock;
                        GainCompression gainCompPP = new GainCompression(trace, chanNum, actionClass);
                        gainCompPP.ChannelComponents = appObj;
                        trace.GainCompression = gainCompPP;
                        MFGC mfgcBlock = new MFGC(actionClass, trace);
                        mfgcBlock.ChannelComponents = appObj;
                        trace.MFGC = mfgcBlock;
                    }

                    // Same time-domain gate and range setup and defaults as CreateTrTraces.
                    TimeDomain timeDomainId = new TimeDomain(trace);
                    timeDomainId.ChannelComponents = appObj;
                    TimeDomainGate gatePP = new TimeDomainGate(timeDomainId);
                    gatePP.StartValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999));
                    gatePP.StopValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999));
                    gatePP.CenterValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999));
                    gatePP.SpanValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999));
                    gatePP.InitDefaultVal(1e-9, 2e-9, 1.5e-9, 1e-9);
                    TimeDomainRange activeRangePP = new TimeDomainRange(timeDomainId);
                    activeRangePP.StartValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999, ActionBitField.Flag.UpdateTimeList));
                    activeRangePP.StopValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999, ActionBitField.Flag.UpdateTimeList));
                    activeRangePP.CenterValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999, ActionBitField.Flag.UpdateTimeList));
                    activeRangePP.SpanValidator = new RangeValidator<double>(new ValidationSpec<double>(-999.999, 999.999, ActionBitField.Flag.UpdateTimeList));
                    activeRangePP.InitDefaultVal(-1e-9, 4e-9, 1.5e-9, 5e-9);
                    timeDomainId.GateSetup = gatePP;
                    timeDomainId.RangeSetup = activeRangePP;
                    trace.TimeDomain = timeDomainId;

                    GraphTypeConversion graphTypeConv = new GraphTypeConversion(trace);
                    graphTypeConv.ChannelComponents = appObj;
                    trace.GraphTypeConversion = graphTypeConv;

                    LimitController limitController = CreateLimitController(trace, appObj);
                    trace.LimitController = limitController;

                    // Reads the model from the instance field rather than through SysCtrl.
                    Scaling scaling = new Scaling(trace, (MTEnum.NIVNAModel)m_RENROTIXModel);

                    Dictionary<MTEnum.GraphTypeEnum, IScaleFactor> scaleFactors = new Dictionary<MTEnum.GraphTypeEnum, IScaleFactor>();

                    for (MTEnum.GraphTypeEnum graphType = 0; graphType < MTEnum.GraphTypeEnum.NumGraphTypes; ++graphType)
                    {
                        ScaleFactor scaleFactor = new ScaleFactor(graphType);

                        // Same per-type validator table as CreateTrTraces.
                        switch ((int)graphType)
                        {
                            case (int)MTEnum.GraphTypeEnum.LogMagnitude:
                            case (int)MTEnum.GraphTypeEnum.Smith:
                            case (int)MTEnum.GraphTypeEnum.AdmitanceSmith:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(0.001f, 1000f));
                                scaleFactor.LowerResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(1e-5f, 1000f));
                                break;
                            case (int)MTEnum.GraphTypeEnum.LogMagnitudePhase:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(0.001f, 1000f));
                                scaleFactor.LowerResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(0.01f, 1e6f));
                                break;
                            case (int)MTEnum.GraphTypeEnum.Phase:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(0.01f, 1e6f));
                                scaleFactor.LowerResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(0.01f, 1e6f));
                                break;
                            case (int)MTEnum.GraphTypeEnum.LinearMagnitudePhase:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(1e-5f, 1e6f));
                                scaleFactor.LowerResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(0.01f, 1e6f));
                                break;
                            case (int)MTEnum.GraphTypeEnum.Relative_Power:
                            case (int)MTEnum.GraphTypeEnum.Relative_CompressionPoint:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(2e-9f, 1e6f));
                                scaleFactor.LowerResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(2e-9f, 1e6f));
                                break;
                            case (int)MTEnum.GraphTypeEnum.Group_Delay:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(1e-13f, 1e9f));
                                scaleFactor.LowerResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(1e-13f, 1e9f));
                                break;
                            default:
                                scaleFactor.ResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(1e-5f, 1e6f));
                                scaleFactor.LowerResolutionValidator =
                                    new RangeValidator<float>(new ValidationSpec<float>(1e-5f, 1e6f));
                                break;
                        }

                        switch ((int)graphType)
                        {
                            case (int)MTEnum.GraphTypeEnum.Relative_Power:
                            case (int)MTEnum.GraphTypeEnum.Relative_CompressionPoint:
                                scaleFactor.RefValueValidator =
                                        new RangeValidator<float>(new ValidationSpec<float>(1e-8f, 999.99f));
                                break;
                            default:
                                scaleFactor.RefValueValidator =
                                         new RangeValidator<float>(new ValidationSpec<float>(-999.99f, 999.99f));

                                break;
                        }
                        scaleFactor.RefLineValidator =
                            new RangeValidator<int>(new ValidationSpec<int>(0, 30));


                        scaleFactor.LowerRefLineValidator =
                               new RangeValidator<int>(new ValidationSpec<int>(0, 30));
                        scaleFactor.LowerRefValueValidator =
                                new RangeValidator<float>(new ValidationSpec<float>(-999.99f, 999.99f));


                        scaleFactors.Add(graphType, scaleFactor);
                    }

                    scaleFactors[MTEnum.GraphTypeEnum.Phase].Resolution = 45;
                    scaleFactors[MTEnum.GraphTypeEnum.Phase].LowerResolution = 45;
                    scaleFactors[MTEnum.GraphTypeEnum.LinearMagnitudePhase].LowerResolution = 45;
                    scaleFactors[MTEnum.GraphTypeEnum.LogMagnitudePhase].LowerResolution = 45;
                    scaleFactors[MTEnum.GraphTypeEnum.LinearMagnitude].Resolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.inv_LinearMagnitude].Resolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.LinearMagnitude].LowerResolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.inv_LinearMagnitude].LowerResolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.VSWR].Resolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.VSWR].LowerResolution = 1;
                    scaleFactors[MTEnum.GraphTypeEnum.Relative_Power].ReferenceValue = 5;
                    scaleFactors[MTEnum.GraphTypeEnum.Relative_CompressionPoint].ReferenceValue = 5;
                    scaleFactors[MTEnum.GraphTypeEnum.Group_Delay].Resolution = 1e-6f;
                    scaleFactors[MTEnum.GraphTypeEnum.Group_Delay].LowerResolution = 1e-6f;
                    scaling.ScaleFactors = scaleFactors;

                    scaling.PhaseOffsetValidator =
                            new RangeValidator<float>(new ValidationSpec<float>(-360f, 360f));

                    scaling.ActionClass = actionClass;
                    trace.Scaling = scaling;

                    TraceResponseCollection responseCollection = new TraceResponseCollection();

                    UserDefined userDefinedData = new UserDefined(chanNum, appObj);
                    userDefinedData.ActionClass = actionClass;
                    // Only the user-defined response is created per trace here; no DC-input or
                    // mixed-mode responses.
                    userDefinedData.DataInterface = new RatioData(201, (MTEnum.NIVNAModel)m_RENROTIXModel);
                    responseCollection.Responses.Add(MTEnum.ResponseEnum.S11, s11);
                    responseCollection.Responses.Add(MTEnum.ResponseEnum.S21, s21);
                    
                    
                    if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                    {
                        responseCollection.Responses.Add(MTEnum.ResponseEnum.S12, s12);
                        responseCollection.Responses.Add(MTEnum.ResponseEnum.S22, s22);
                    }
                    responseCollection.Responses.Add(MTEnum.ResponseEnum.Data, userDefinedData);

                    trace.ResponseCollection = responseCollection;

                    trace.SetResponse(MTEnum.ResponseEnum.S11);
                    trace.MarkerCollection = new MarkerCollection(trace, chanNum, MTEnum.MarkerEnum.Max, (IIChanMarker)((IMarkerTable)sysCtrl.MarkerController)[chanNum]);
                    ((ChanMarker)((IMarkerTable)sysCtrl.MarkerController)[chanNum]).MrkList.Add(trace.TraceNum, trace.MarkerCollection);
                    trace.TracePostProcessingController = CreateTraceController(chanNum, app, trace, sysCtrl);
                }

                return tracesCollection;
            }
            catch (Exception e)
            {
                    MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateTrTraces", e);
                    throw;
            }
        }

        internal virtual PostProcessingController CreateTraceController(MTEnum.ChannelEnum chanNum, MTEnum.ApplicationEnum app, Trace trace, ISystemControl sysCtrl)
        {
            try
            {
                PostProcessingController traceControl = new PostProcessingController(chanNum, sysCtrl);
                List<IIPostProcessingControl> processingList = new List<IIPostProcessingControl>();

                switch (app)
                {
                    // Vesuvius chain: start block, time domain, smoothing, data before math, math,
                    // group delay, graph type conversion. Krakatoa inserts conversion after time
                    // domain, MFGC after smoothing and gain compression before graph type
                    // conversion.
                    case MTEnum.ApplicationEnum.TransmissionReflection: {
                        if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                        {
                            processingList.Add(trace.TracePostProcessingStartBlock);
                            processingList.Add(trace.TimeDomain as IIPostProcessingControl);
                            processingList.Add(trace.Smoothing as IIPostProcessingControl);
                            processingList.Add(trace.DataBeforeTraceMathBlock);
                            processingList.Add(trace.TraceMath as IIPostProcessingControl);
                            processingList.Add(trace.GroupDelay as IIPostProcessingControl);
                            processingList.Add(trace.GraphTypeConversion);
                        }
                        else if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                        {
                            processingList.Add(trace.TracePostProcessingStartBlock);
                            processingList.Add(trace.TimeDomain as IIPostProcessingControl);
                            processingList.Add(trace.TraceConversion as IIPostProcessingControl);
                            processingList.Add(trace.Smoothing as IIPostProcessingControl);
                            processingList.Add(trace.MFGC as IIPostProcessingControl);
                            processingList.Add(trace.DataBeforeTraceMathBlock);
                            processingList.Add(trace.TraceMath as IIPostProcessingControl);
                            processingList.Add(trace.GroupDelay as IIPostProcessingControl);
                            processingList.Add(trace.GainCompression as IIPostProcessingControl);
                            processingList.Add(trace.GraphTypeConversion);
                        }
                        break;
                        }
                    // These three applications share one four-stage chain.
                    case MTEnum.ApplicationEnum.Harmonic:
                    case MTEnum.ApplicationEnum.InternalSCR:
                    case MTEnum.ApplicationEnum.ExternalSCR:
                        processingList.Add(trace.Smoothing as IIPostProcessingControl);
                        processingList.Add(trace.TraceMath as IIPostProcessingControl);
                        processingList.Add(trace.GainCompression as IIPostProcessingControl);
                        processingList.Add(trace.GraphTypeConversion);
                        break;
                }

                // Set Post Processing Links
                int j = 0;
                // Links each block to the next. For the seven Vesuvius blocks j runs 0 to 5,
                // linking 0 to 1 through 5 to 6; the loop leaves j at 6, and that last block gets
                // null below.
                for (; j < processingList.Count - 1; j++)
                {
                    processingList[j].NextProcessingBlock = processingList[j + 1];
                }

                // An application value outside the switch leaves the list empty, so j stays 0 and
                // this index throws ArgumentOutOfRangeException, which the catch logs and
                // rethrows.
                processingList[j].NextProcessingBlock = null;

                traceControl.ProcessingList = processingList;

                return traceControl;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateTraceController", e);
                throw;
            }
        }

        internal virtual ILinearFrequencySweep CreateLinearFrequencySweepObject(MTEnum.ChannelEnum chanNum, MTEnum.ApplicationEnum appName, bool isSegmented, IIActionClass actionClass)
        {
            try
            {
                IIApplicationAccessPoint channelComponent = actionClass.ChannelComponents;

                LinearFrequencySweep linearFreqSweep = new LinearFrequencySweep();
                SystemControl sysCntrl = (SystemControl)actionClass.ChannelComponents.SysControl;
                // One FrequencySweep serves as both CwMode and Frequency, spanning the
                // configuration's low and high source frequencies.
                FrequencySweep cwFreqSweep = new FrequencySweep(((SystemConfiguration)sysCntrl.Configuration).GetLowSrcFreq(), ((SystemConfiguration)sysCntrl.Configuration).GetHighSrcFreq());
                linearFreqSweep.CwMode = cwFreqSweep;
                linearFreqSweep.Frequency = cwFreqSweep;

                IIApplicationAccessPoint app;
                // A segmented sweep gets a fresh access point for the channel and application, and
                // the validators below bind to it; otherwise they bind to the action class's own
                // ChannelComponents.
                if (isSegmented == true)
                {
                    app = new ChannelAccessPoint(chanNum, appName, channelComponent.SysControl);
                }
                else
                {
                    app = channelComponent;
                }

                app.FrequencySweep = linearFreqSweep.Frequency;

                app.CwMode = linearFreqSweep.CwMode;

                int numPtsMax;

                // Both model branches use this same flag; the Krakatoa branch assigns it again
                // with the same value.
                ActionBitField.Flag frequencyActionFlag = (ActionBitField.Flag.SegSweepFreqAction);

                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                {
                    // Vesuvius: up to 3201 points, start, stop, CW and offset 1e7 to 6e9, center
                    // slightly inside that range, span 20 to 5.99e9.
                    numPtsMax = 3201;
                    cwFreqSweep.StartFrequencyValidator = new StartFrequencyValidator(new FreqValidationSpec(1e7, 6e9, frequencyActionFlag));
                    cwFreqSweep.StartFrequencyValidator.ChannelObjects = app;
                    cwFreqSweep.StopFrequencyValidator = new StopFrequencyValidator(new FreqValidationSpec(1e7, 6e9, frequencyActionFlag));
                    cwFreqSweep.StopFrequencyValidator.ChannelObjects = app;
                    cwFreqSweep.CenterFrequencyValidator = new CenterFrequencyValidator(new FreqValidationSpec(1.000001e7, 5.99999999e9, frequencyActionFlag));
                    cwFreqSweep.CenterFrequencyValidator.ChannelObjects = app;
                    cwFreqSweep.SpanFrequencyValidator = new SpanFrequencyValidator(new FreqValidationSpec(20, 5.99e9, frequencyActionFlag));
                    cwFreqSweep.SpanFrequencyValidator.ChannelObjects = app;
                    cwFreqSweep.OffsetValidator = new RangeValidator<double>(new ValidationSpec<double>(1e7, 6e9));
                    cwFreqSweep.OffsetValidator.ChannelObjects = app;
                    cwFreqSweep.CwFrequencyValidator = new CwFrequencyValidator(new FreqValidationSpec(1e7, 6e9, ActionBitField.Flag.SegSweepFreqAction));
                    cwFreqSweep.CwFrequencyValidator.ChannelObjects = app;
                    cwFreqSweep.CwNumPointsValidator = new RangeValidator<int>(new ValidationSpec<int>(1, numPtsMax, ActionBitField.Flag.UpdateFreqList | ActionBitField.Flag.SendFreqList | ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendFreqIndex | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer | ActionBitField.Flag.ResetAvgCount | ActionBitField.Flag.UpdateRcvrFreqList | ActionBitField.Flag.SendGenChannelConfig));
                    cwFreqSweep.CwNumPointsValidator.ChannelObjects = app;
                }
                else if(m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    frequencyActionFlag = ActionBitField.Flag.SegSweepFreqAction;
                    // Krakatoa: up to 20001 points, start, stop, CW and offset 50000 to 8.5e9; CW
                    // frequency and point-count changes raise a longer flag set including
                    // SendDataPointAttributes and SendMeasurementConfig.
                    numPtsMax = 20001;

                    cwFreqSweep.StartFrequencyValidator = new StartFrequencyValidator(new FreqValidationSpec(50000, 8.5e9, frequencyActionFlag));
                    cwFreqSweep.StartFrequencyValidator.ChannelObjects = app;
                    cwFreqSweep.StopFrequencyValidator = new StopFrequencyValidator(new FreqValidationSpec(50000, 8.5e9, frequencyActionFlag));
                    cwFreqSweep.StopFrequencyValidator.ChannelObjects = app;
                    cwFreqSweep.CenterFrequencyValidator = new CenterFrequencyValidator(new FreqValidationSpec(50010, 8.49999999e9, frequencyActionFlag));
                    cwFreqSweep.CenterFrequencyValidator.ChannelObjects = app;
                    cwFreqSweep.SpanFrequencyValidator = new SpanFrequencyValidator(new FreqValidationSpec(20, 8.49995e9, frequencyActionFlag));
                    cwFreqSweep.SpanFrequencyValidator.ChannelObjects = app;
                    cwFreqSweep.OffsetValidator = new RangeValidator<double>(new ValidationSpec<double>(50000, 8.5e9));
                    cwFreqSweep.OffsetValidator.ChannelObjects = app;
                    cwFreqSweep.CwFrequencyValidator = new CwFrequencyValidator(new FreqValidationSpec(50000, 8.5e9, ActionBitField.Flag.UpdateFreqList | ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendFreqIndex | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer | ActionBitField.Flag.SendDataPointAttributes | ActionBitField.Flag.ResetAvgCount | ActionBitField.Flag.UpdateRcvrFreqList | ActionBitField.Flag.SendMeasurementConfig));
                    cwFreqSweep.CwFrequencyValidator.ChannelObjects = app;
                    cwFreqSweep.CwNumPointsValidator = new RangeValidator<int>(new ValidationSpec<int>(1, numPtsMax, ActionBitField.Flag.UpdateFreqList | ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendFreqIndex | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer | ActionBitField.Flag.SendDataPointAttributes | ActionBitField.Flag.ResetAvgCount | ActionBitField.Flag.UpdateRcvrFreqList | ActionBitField.Flag.SendMeasurementConfig));
                    cwFreqSweep.CwNumPointsValidator.ChannelObjects = app;
                }
                else
                {
                    // Any other model: up to 25000 points, frequencies 70000 to 7e10.
                    numPtsMax = 25000;
                    cwFreqSweep.StartFrequencyValidator = new StartFrequencyValidator(new FreqValidationSpec(70000, 7e10, frequencyActionFlag));
                    cwFreqSweep.StartFrequencyValidator.ChannelObjects = app;
                    cwFreqSweep.StopFrequencyValidator = new StopFrequencyValidator(new FreqValidationSpec(70000, 7e10, frequencyActionFlag));
                    cwFreqSweep.StopFrequencyValidator.ChannelObjects = app;
                    cwFreqSweep.CenterFrequencyValidator = new CenterFrequencyValidator(new FreqValidationSpec(70010, 6.999999999e10, frequencyActionFlag));
                    cwFreqSweep.CenterFrequencyValidator.ChannelObjects = app;
                    cwFreqSweep.SpanFrequencyValidator = new SpanFrequencyValidator(new FreqValidationSpec(20, 6.999993e10, frequencyActionFlag));
                    cwFreqSweep.SpanFrequencyValidator.ChannelObjects = app;
                    cwFreqSweep.OffsetValidator = new RangeValidator<double>(new ValidationSpec<double>(70000, 7e10));
                    cwFreqSweep.OffsetValidator.ChannelObjects = app;
                    cwFreqSweep.CwFrequencyValidator = new CwFrequencyValidator(new FreqValidationSpec(70000, 7e10, ActionBitField.Flag.SegSweepFreqAction));
                    cwFreqSweep.CwFrequencyValidator.ChannelObjects = app;
                    cwFreqSweep.CwNumPointsValidator = new RangeValidator<int>(new ValidationSpec<int>(1, numPtsMax, ActionBitField.Flag.UpdateFreqList | ActionBitField.Flag.SendFreqList | ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendFreqIndex | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer | ActionBitField.Flag.ResetAvgCount | ActionBitField.Flag.UpdateRcvrFreqList | ActionBitField.Flag.SendGenChannelConfig));
                    cwFreqSweep.CwNumPointsValidator.ChannelObjects = app;
                }
                // A swept point count needs at least 2, while CW mode accepts 1; both share the
                // model's numPtsMax.
                cwFreqSweep.FrequencyNumPointsValidator = new RangeValidator<int>(new ValidationSpec<int>(2, numPtsMax, (frequencyActionFlag) | ActionBitField.Flag.DSPFreqIndexConfig | ActionBitField.Flag.DSPGenChannelConfig));
                cwFreqSweep.FrequencyNumPointsValidator.ChannelObjects = app;
                cwFreqSweep.ActionClass = actionClass;

                // One PortPower per internal port, each with a flat test-port calibration taken
                // from Diagnostics.HardwareCal, which CreateSystemControlObjects must already have
                // built.
                PortPowerCollection portPowerСollection = new PortPowerCollection(channelComponent);
                List<IPortPower> portPowers = new List<IPortPower>(sysCntrl.Configuration.MaxInternalPortIntVal);
                for (int i = 0; i < sysCntrl.Configuration.MaxInternalPortIntVal; ++i)
                {
                    PortPower portPower = new PortPower((MTEnum.PortNumberEnum)i, portPowerСollection);
                    portPower.FlatTestPort = new FlatTestPortCalibration((IIHardwareCalController)sysCntrl.Diagnostics.HardwareCal, (MTEnum.PortNumberEnum)i, chanNum);
                    portPower.ActionClass = actionClass;
                    portPowers.Add(portPower);
                }

                // Current port runs from Port_1 up to the configuration's MaxInternalPort.
                portPowerСollection.CurrentPortNumberValidator = new RangeValidator<MTEnum.PortNumberEnum>(new ValidationSpec<MTEnum.PortNumberEnum>(MTEnum.PortNumberEnum.Port_1, sysCntrl.Configuration.MaxInternalPort));

                portPowerСollection.CurrentPortNum = MTEnum.PortNumberEnum.Port_1;

                portPowerСollection.PortPowers = portPowers;

                linearFreqSweep.PortPowerCollection = portPowerСollection;

                // Defaults applied last, after the validators are attached: configuration low and
                // high source frequency with 201 points.
                linearFreqSweep.Frequency.StartFreq = ((SystemConfiguration)sysCntrl.Configuration).GetLowSrcFreq();
                linearFreqSweep.Frequency.StopFreq = ((SystemConfiguration)sysCntrl.Configuration).GetHighSrcFreq();
                linearFreqSweep.Frequency.NumPoints = 201;

                return linearFreqSweep;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateLinearFrequencySweepObject", e);
                throw;
            }
        }

        internal virtual ILinearFrequencySweep CreateLinearSegFrequencySweepObject(MTEnum.ChannelEnum chanNum, IIApplicationAccessPoint appObj, MTEnum.ApplicationEnum appName, IIActionClass actionClass, Validator<uint> pointValidator)
        {
            // Returns a new LinearFrequencySweep with no further setup.
            LinearFrequencySweep LinFreqSweep = new LinearFrequencySweep();

            return LinFreqSweep;
        }

        internal virtual ILinearPowerSweep CreateLinearPowerSweepObject(MTEnum.ChannelEnum chanNum, MTEnum.ApplicationEnum appName, IIActionClass actionClass)
        {
            try
            {
                LinearPowerSweep linearPowerSweep = new LinearPowerSweep();
                linearPowerSweep.ActionClass = actionClass;
                // Flags raised when a power list value changes; the Vesuvius and Krakatoa point
                // validators add DSPGenChannelConfig, and Krakatoa also SendDataPointAttributes.
                ActionBitField.Flag PowerListActionFlag = ActionBitField.Flag.UpdateFreqList | ActionBitField.Flag.UpdatePowerList | ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendPowerList | ActionBitField.Flag.SendPowerIndex | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer | ActionBitField.Flag.UpdateRcvrFreqList | ActionBitField.Flag.SendMeasurementConfig;

                IIApplicationAccessPoint channelComponent = actionClass.ChannelComponents;
                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                {
                    linearPowerSweep.FrequencyUsedValidator = new CwFrequencyValidator(new FreqValidationSpec(1e7, 6e9, ActionBitField.Flag.UpdateFreqList | ActionBitField.Flag.SendFreqList | ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendFreqIndex | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer | ActionBitField.Flag.UpdateRcvrFreqList));
                    // The default frequency equals the lower limit of the model's validator: 1e7,
                    // 50000 or 70000.
                    linearPowerSweep.FrequencyUsed = 1e7;
                    // Point limits match the frequency sweep's: 3201, 20001 or 25000 by model.
                    linearPowerSweep.NumPointsValidator = new RangeValidator<int>(new ValidationSpec<int>(1, 3201, PowerListActionFlag | ActionBitField.Flag.DSPGenChannelConfig));
                }
                else if(m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    linearPowerSweep.FrequencyUsedValidator = new CwFrequencyValidator(new FreqValidationSpec(50000, 8.5e9,ActionBitField.Flag.UpdateFreqList|ActionBitField.Flag.SendFreqList|ActionBitField.Flag.SendStopSweep|ActionBitField.Flag.SendStartSweep|ActionBitField.Flag.SendPowerList|ActionBitField.Flag.SendFreqIndex|ActionBitField.Flag.ClearDataBuffer|ActionBitField.Flag.ReconfigureDataBuffer|ActionBitField.Flag.UpdateRcvrFreqList));
                    linearPowerSweep.FrequencyUsed = 50000;
                    linearPowerSweep.NumPointsValidator = new RangeValidator<int>(new ValidationSpec<int>(1, 20001, PowerListActionFlag | ActionBitField.Flag.DSPGenChannelConfig | ActionBitField.Flag.SendDataPointAttributes));
                }
                else
                {
                    linearPowerSweep.FrequencyUsedValidator = new CwFrequencyValidator(new FreqValidationSpec(70000, 7e10, ActionBitField.Flag.UpdateFreqList | ActionBitField.Flag.SendFreqList | ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendFreqIndex | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer | ActionBitField.Flag.UpdateRcvrFreqList));
                    linearPowerSweep.FrequencyUsed = 70000;
                    linearPowerSweep.NumPointsValidator = new RangeValidator<int>(new ValidationSpec<int>(1, 25000, PowerListActionFlag | ActionBitField.Flag.DSPGenChannelConfig));
                }

                linearPowerSweep.NumPointsValidator.ChannelObjects = channelComponent;
                ISystemControl sysCntrl = actionClass.ChannelComponents.SysControl;
                PowerSweepPortPowerCollection powerSweepPortPowerCol = new PowerSweepPortPowerCollection(channelComponent);
                List<IPowerSweepPortPower> powerSweepPortPowers = new List<IPowerSweepPortPower>(sysCntrl.Configuration.MaxInternalPortIntVal);
                for (int i = 0; i < sysCntrl.Configuration.MaxInternalPortIntVal; ++i)
                {
                    PowerSweepPortPower powerSweepPortPower = new PowerSweepPortPower((MTEnum.PortNumberEnum)i, powerSweepPortPowerCol);
                    powerSweepPortPower.ActionClass = actionClass;

                    if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                    {
                        // Vesuvius power limits are -30 to 5 for start, stop, step and single
                        // power; every other model gets -30 to 30.
                        powerSweepPortPower.StartPowerValidator = new StartPowerValidator(new ValidationSpec<float>(-30f, 5f, PowerListActionFlag), (MTEnum.PortNumberEnum)i);
                        powerSweepPortPower.StopPowerValidator = new StopPowerValidator(new ValidationSpec<float>(-30f, 5f, PowerListActionFlag), (MTEnum.PortNumberEnum)i);
                        powerSweepPortPower.StepSizeValidator = new StepSizePowerValidator(new ValidationSpec<float>(-30f, 5f, PowerListActionFlag), (MTEnum.PortNumberEnum)i);
                        powerSweepPortPower.SinglePowerValidator = new SinglePowerValidator(new ValidationSpec<float>(-30f, 5f, PowerListActionFlag), (MTEnum.PortNumberEnum)i);
                    }
                    else if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                    {
                        powerSweepPortPower.StartPowerValidator = new StartPowerValidator(new ValidationSpec<float>(-30f, 30f, PowerListActionFlag), (MTEnum.PortNumberEnum)i);
                        powerSweepPortPower.StopPowerValidator = new StopPowerValidator(new ValidationSpec<float>(-30f, 30f, PowerListActionFlag), (MTEnum.PortNumberEnum)i);
                        powerSweepPortPower.StepSizeValidator = new StepSizePowerValidator(new ValidationSpec<float>(-30f, 30f, PowerListActionFlag), (MTEnum.PortNumberEnum)i);
                        powerSweepPortPower.SinglePowerValidator = new SinglePowerValidator(new ValidationSpec<float>(-30f, 30f, PowerListActionFlag), (MTEnum.PortNumberEnum)i);
                    }
                    else
                    {
                        powerSweepPortPower.StartPowerValidator = new StartPowerValidator(new ValidationSpec<float>(-30f, 30f, PowerListActionFlag), (MTEnum.PortNumberEnum)i);
                        powerSweepPortPower.StopPowerValidator = new StopPowerValidator(new ValidationSpec<float>(-30f, 30f, PowerListActionFlag), (MTEnum.PortNumberEnum)i);
                        powerSweepPortPower.StepSizeValidator = new StepSizePowerValidator(new ValidationSpec<float>(-30f, 30f, PowerListActionFlag), (MTEnum.PortNumberEnum)i);
                        powerSweepPortPower.SinglePowerValidator = new SinglePowerValidator(new ValidationSpec<float>(-30f, 30f, PowerListActionFlag), (MTEnum.PortNumberEnum)i);
                    }

                    // Power offset -100 to 100 on every model.
                    powerSweepPortPower.PowerOffsetValidator = new PowerOffsetPowerValidator(new ValidationSpec<float>(-100f, 100f, ActionBitField.Flag.DSPChannelMeasConfig), (MTEnum.PortNumberEnum)i);

                    // Each port gets a linear power calibration from the shared hardware cal,
                    // given the configuration's minimum source power.
                    powerSweepPortPower.LinearPowerCal = new LinearPowerCal((IIHardwareCalController)sysCntrl.Diagnostics.HardwareCal, (MTEnum.PortNumberEnum)i, chanNum, sysCntrl.Configuration.MinSrcPower);

                    powerSweepPortPowers.Add(powerSweepPortPower);
                }

                powerSweepPortPowerCol.PortPowers = powerSweepPortPowers;

                channelComponent.PowerSweepPortPowerCollection = powerSweepPortPowerCol;

                // Second pass once the ports exist: SetRange with the model's lower and upper
                // power, 1 and 0, then the start, stop, step and offset validators are bound to
                // the access point.
                for (int i = 0; i < sysCntrl.Configuration.MaxInternalPortIntVal; ++i)
                {
                    if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                    {
                        ((PowerSweepPortPower)powerSweepPortPowers[i]).SetRange(-30f, 5f, 1f, 0f);
                    }
                    else if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                    {
                        ((PowerSweepPortPower)powerSweepPortPowers[i]).SetRange(-30f, 30f, 1f, 0f);
                    }
                    else
                    {
                        ((PowerSweepPortPower)powerSweepPortPowers[i]).SetRange(-30f, 30f, 1f, 0f);
                    }
                    ((PowerSweepPortPower)powerSweepPortPowers[i]).StartPowerValidator.ChannelObjects = channelComponent;
                    ((PowerSweepPortPower)powerSweepPortPowers[i]).StopPowerValidator.ChannelObjects = channelComponent;
                    ((PowerSweepPortPower)powerSweepPortPowers[i]).StepSizeValidator.ChannelObjects = channelComponent;
                    ((PowerSweepPortPower)powerSweepPortPowers[i]).PowerOffsetValidator.ChannelObjects = channelComponent;
                }

                linearPowerSweep.PowerSweepPortPowerCollection = powerSweepPortPowerCol;
                // Truncated count of 1-unit steps between the configured maximum and minimum
                // source power; for example, 5 and -30 give (5 - (-30)) / 1 = 35.
                linearPowerSweep.NumPoints = (int)((sysCntrl.Configuration.MaxSrcPower - sysCntrl.Configuration.MinSrcPower) / 1f);

                return linearPowerSweep;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateLinearPowerSweepObject", e);
                throw;
            }
        }

        internal virtual ILinearSegmentedSweep CreateLinearSegSweepObject(MTEnum.ChannelEnum chanNum, IIApplicationAccessPoint appObj, IIActionClass actionClass)
        {
            try
            {
                SystemConfiguration sysCfg = (SystemConfiguration)appObj.SysControl.Configuration;
                // Segmented sweep bounded by the configuration's low and high source frequencies.
                LinearSegSweep chanSegSweep = new LinearSegSweep(chanNum, sysCfg.GetLowSrcFreq(), sysCfg.GetHighSrcFreq(), actionClass, appObj);

                return chanSegSweep;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateLinearSegSweepObject", e);
                throw;
            }
        }

        internal virtual ILogFrequencySweep CreateLogFrequencySweepObject(MTEnum.ChannelEnum chanNum, IIApplicationAccessPoint appObj, IIActionClass actionClass)
        {
            try
            {
                // Log sweep tied to the channel, action class and access point.
                LogFrequencySweep chanLogSweep = new LogFrequencySweep(chanNum);
                chanLogSweep.ActionClass = actionClass;
                chanLogSweep.ChannelComponents = appObj;

                return chanLogSweep;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateLinearSegSweepObject", e);
                throw;
            }
        }

        internal virtual void CreateSystemControlObjects(int numPorts, SystemControl sysCtrl)
        {
            try
            {
                // SystemAction is set first; CreateObjectFactory later raises its initialization
                // flag.
                SystemAction sysAction = new SystemAction(sysCtrl);
                sysCtrl.ActionClass = sysAction;

                SystemColorConfig sysColorCfg = new SystemColorConfig(sysCtrl);
                sysCtrl.ColorConfig = sysColorCfg;

                // Network and USB setup objects are created for every model.
                sysCtrl.NetworkSetup = new NetworkConfiguruation();
                sysCtrl.USBSetup = new USBConfiguration(sysCtrl);

                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    InternalSrcCollection intSrcCol = new InternalSrcCollection(sysCtrl);
                    // Krakatoa: two internal sources, Src1 and Src2, built with 4 and 5 as second
                    // argument; each gets its own power configuration.
                    List<IInternalSrc> intSrcs = new List<IInternalSrc>(2);
                    InternalSrc intSrc = new InternalSrc(MTEnum.IntSrcEnum.Src1, 4, intSrcCol);
                    intSrcs.Add(intSrc);
                    intSrc = new InternalSrc(MTEnum.IntSrcEnum.Src2, 5, intSrcCol);
                    intSrcs.Add(intSrc);
                    foreach (InternalSrc isrc in intSrcs)
                    {
                        isrc.SrcPowerConfig = new InternalSrcPower(isrc.SrcNum, intSrcCol);
                    }
                    intSrcCol.Sources = intSrcs;
                    sysCtrl.InternalSrcs = intSrcCol;
                }

                // The external sources at their default bus addresses, on the model whose channels control them (Vesuvius).
                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                {
                    ExternalSrcCollection extSrcCol = new ExternalSrcCollection(sysCtrl);
                    // Indexed by (int)src in the loop, so ExtSrcEnum values from SrcA up to
                    // NumberOfExtSrc must stay within the four slots 0 to 3.
                    int[] extSrcAddresses = { IntMTConstants.DfltExtSrc1Address, IntMTConstants.DfltExtSrc2Address, IntMTConstants.DfltExtSrc3Address, IntMTConstants.DfltExtSrc4Address };
                    extSrcCol.Sources = new List<IExternalSrc>(IntMTConstants.MaxExtSrcs);
                    for (MTEnum.ExtSrcEnum src = MTEnum.ExtSrcEnum.SrcA; src < MTEnum.ExtSrcEnum.NumberOfExtSrc; src++)
                    {
                        ExternalSrc extSrc = new ExternalSrc(src, extSrcAddresses[(int)src], extSrcCol);
                        extSrc.SrcPowerConfig = new ExternalSrcPower(src, extSrcCol);
                        extSrcCol.Sources.Add(extSrc);
                    }
                    sysCtrl.ExternalSrcs = extSrcCol;
                }

                // Hold setup that CreateChannel later indexes by channel.
                HoldConfiguration holdSetup = new HoldConfiguration(1, sysCtrl);
                holdSetup.HoldCondition = new HoldCondition(sysCtrl);
                sysCtrl.HoldSetup = holdSetup;

                SystemPortCollection sysPorts = new SystemPortCollection();
                sysPorts.SystemPorts = new List<ISystemPort>();

                sysCtrl.DisplayInfoUtil = new ParseDisplayInfo(sysCtrl);

                // numPorts is 2 from CreateObjectFactory, giving ports with underlying values 0
                // and 1, each with an attenuator.
                for (MTEnum.PortNumberEnum port = 0; port < (MTEnum.PortNumberEnum)numPorts; ++port)
                {

                    SystemPort newSysPort = new SystemPort(port);

                    Attenuation newAttn = new Attenuation(port, sysCtrl);

                    // Attenuation 0 to 70; a change raises SendHardwareConfig.
                    newAttn.AttenuatorValidator = new AttenuatorValidator(new ValidationSpec<int>(0, 70, ActionBitField.Flag.SendHardwareConfig));
                    newSysPort.Attenuation = newAttn;

                    sysPorts.SystemPorts.Add(newSysPort);
                }

                // Vesuvius gets the basic trigger and Krakatoa the enhanced one; for any other
                // model this method leaves Trigger unassigned.
                if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                {
                    sysCtrl.Trigger = new Trigger(sysCtrl);
                }
                else if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                {
                    sysCtrl.Trigger = new TriggerEnhanced(sysCtrl);
                }
                sysCtrl.SystemPortCollection = sysPorts;

                CalKitAccessPoint calSettings = new CalKitAccessPoint(sysCtrl);

                Diagnostics diagObj = new Diagnostics();

                // One hardware cal object shared by every calibration below and by self-test and
                // troubleshooting.
                HardwareCal diagnosticHwCalObj = new HardwareCal(sysCtrl);

                #region MAIN GAIN
                // Both supported models take this branch; only the model-specific cal and
                // reference objects differ inside it.
                if ((m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius) || (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa))
                {
                    if (m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)
                    {
                        VesuviusCal vesuviusCal = new VesuviusCal(diagnosticHwCalObj);
                        diagnosticHwCalObj.VesuviusCal = vesuviusCal;
                        TenMHzCal hardwareRef10MHzCal = new TenMHzCal(diagnosticHwCalObj);
                        diagnosticHwCalObj.TenMHzCal = hardwareRef10MHzCal;
                    }
                    else if (m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa)
                    {
                        KrakatoaCal krakatoaCal = new KrakatoaCal(diagnosticHwCalObj);
                        diagnosticHwCalObj.KrakatoaCal = krakatoaCal;
                        HundredMHzCal hardwareRef10MHzCal = new HundredMHzCal(diagnosticHwCalObj);
                        diagnosticHwCalObj.HundredMHzCal = hardwareRef10MHzCal;
                    }

                    SourceCal srcCalClass = new SourceCal(diagnosticHwCalObj);
                    diagnosticHwCalObj.SourceCal = srcCalClass;

                    LoCalCollection srcLoCalClass = new LoCalCollection(diagnosticHwCalObj, MTEnum.IntSrcEnum.Src2);
                    diagnosticHwCalObj.LoCals = srcLoCalClass;

                    AlcCal alcCalClass = new AlcCal(diagnosticHwCalObj, MTEnum.PortNumberEnum.Port_2, MTEnum.ModuleType.ExternalModule);
                    FlatTestPortCalControl flatTestPortCalCtrlClass = new FlatTestPortCalControl(sysCtrl);
                    LinearPowerCalControl linPowerCalCtrlClass = new LinearPowerCalControl(sysCtrl);

                    diagnosticHwCalObj.AlcCal = alcCalClass;
                    diagnosticHwCalObj.LoCal = new LoCal((IIHardwareCalController)diagnosticHwCalObj, MTEnum.LOCalModuleType.ExternalModule);
                    diagnosticHwCalObj.FlatTestPortCalCtrl = flatTestPortCalCtrlClass;
                    diagnosticHwCalObj.LinearPowerCalCtrl = linPowerCalCtrlClass;
                    // One IFCal instance is set under both IfCalClass and IFCal, each time in main
                    // IF mode; the filter cal is a separate object in IFFilter mode.
                    IFCal ifCalClass = new IFCal(diagnosticHwCalObj);
                    diagnosticHwCalObj.IfCalClass = ifCalClass;
                    diagnosticHwCalObj.IfCalClass.CalMode = MTEnum.IFCalMode.MainIF;
                    diagnosticHwCalObj.IFCal = ifCalClass;
                    diagnosticHwCalObj.IFCal.CalMode = MTEnum.IFCalMode.MainIF;
                    IFFilterCal ifFilterCalClass = new IFFilterCal(diagnosticHwCalObj);
                    diagnosticHwCalObj.IFFilterCal = ifFilterCalClass;
                    diagnosticHwCalObj.IFFilterCal.CalMode = MTEnum.IFCalMode.IFFilter;
                }
                #endregion

                #region MODULAR BASEBAND
                else
                {
                    // Any other model: source, LO, SQM power, IF, ALC, reference and analog-input
                    // cals, with no IF filter cal.
                    SourceCal srcCalClass = new SourceCal(diagnosticHwCalObj);
                    diagnosticHwCalObj.SourceCal = srcCalClass;

                    LoCalCollection intLoCalClass = new LoCalCollection(diagnosticHwCalObj, MTEnum.IntSrcEnum.Src2);
                    diagnosticHwCalObj.LoCals = intLoCalClass;

                    LoCal externalLoCalClass = new LoCal((IIHardwareCalController)diagnosticHwCalObj, MTEnum.LOCalModuleType.ModularBaseband);
                    diagnosticHwCalObj.ModularBBLoCal = externalLoCalClass;

                    SQMPowerCalCollection sqmPowerCalClass = new SQMPowerCalCollection(diagnosticHwCalObj, MTEnum.IntSrcEnum.Src2);
                    diagnosticHwCalObj.SQMPowerCals = sqmPowerCalClass;

                    IFCal ifCalClass = new IFCal(diagnosticHwCalObj);
                    diagnosticHwCalObj.IfCalClass = ifCalClass;
                    diagnosticHwCalObj.IFCal = ifCalClass;

                    AlcCal alcCalClass = new AlcCal(diagnosticHwCalObj, MTEnum.PortNumberEnum.Port_2, MTEnum.ModuleType.ExternalModule);
                    diagnosticHwCalObj.ModularBBAlcCal = new AlcCal(diagnosticHwCalObj, MTEnum.PortNumberEnum.Port_2, MTEnum.ModuleType.ModularBaseband);

                    TenMHzCal hardwareRef10MHzCal = new TenMHzCal(diagnosticHwCalObj);

                    AnalogInCal analogInCalClass = new AnalogInCal(diagnosticHwCalObj);

                    FlatTestPortCalControl flatTestPortCalCtrlClass = new FlatTestPortCalControl(sysCtrl);
                    LinearPowerCalControl linPowerCalCtrlClass = new LinearPowerCalControl(sysCtrl);

                    diagnosticHwCalObj.AlcCal = alcCalClass;
                    diagnosticHwCalObj.TenMHzCal = hardwareRef10MHzCal;
                    diagnosticHwCalObj.AnalogInCal = analogInCalClass;
                    diagnosticHwCalObj.FlatTestPortCalCtrl = flatTestPortCalCtrlClass;
                    diagnosticHwCalObj.LinearPowerCalCtrl = linPowerCalCtrlClass;
                }
                #endregion
                TroubleShooting diagnosticTroubleShootingObj = new TroubleShooting(sysCtrl);

                // Troubleshooting and hardware cal end up sharing the same ALC verify control.
                diagnosticTroubleShootingObj.AlcVerifyControl = new TSAlcVerifyControl(diagnosticHwCalObj, diagnosticTroubleShootingObj);

                diagObj.TroubleShooting = diagnosticTroubleShootingObj;
                diagnosticHwCalObj.AlcVerifyConfig = diagnosticTroubleShootingObj.AlcVerifyControl;

                // The same SelfTest instance sits in diagnostics and in hardware cal.
                SelfTest diagnosticSelfTestObj = new SelfTest(diagnosticHwCalObj);
                diagObj.SelfTest = diagnosticSelfTestObj;
                diagnosticHwCalObj.SelfTest = diagnosticSelfTestObj;

                diagObj.HardwareCal = diagnosticHwCalObj;

                // Attached now, before any channel exists, because the sweep builders read
                // Diagnostics.HardwareCal.
                sysCtrl.Diagnostics = diagObj;

                SystemConfigurationManager sysConfigurationManager = new SystemConfigurationManager();

                // Marker controller sized by Channel_2; the trace builders index it by channel and
                // cast its entries to ChanMarker.
                sysCtrl.MarkerController = new MarkerController(MTEnum.ChannelEnum.Channel_2, sysCtrl);
                // The system limit controller to which CreateChannelLimit adds each channel's
                // controller.
                sysCtrl.SystemLimitController = new BasicSystemLimitController(sysCtrl);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception in Object Factory, CreateSystemControl", e);
                throw;
            }
        }

        internal void StartSystem(SystemScheduler sysScheduler)
        {
                // CreateObjectFactory calls only Init on the scheduler; starting it is this
                // separate step.
                sysScheduler.Start();
        }

        public void DeserializeSetup(ISystemControl sysCtrl)
        {
            // For the two supported models this calls Preset on the given control; for any other
            // model it does nothing.
            if ((m_RENROTIXModel == MTEnum.RENROTIXModel.Vesuvius)||(m_RENROTIXModel == MTEnum.RENROTIXModel.Krakatoa))
            {
                sysCtrl.Preset();
            }

        }
        /// <summary>
        /// Tears down a session. Its scheduler, if started, is stopped first, so no commit still queued starts the
        /// instrument again. Event listeners and the raw-data queue are detached before the
        /// hardware layer loses its SystemControl link, so no event arrives with a null control.
        /// The mutex is released before the entry is removed. An unknown key does nothing except
        /// collect garbage.
        /// </summary>
        public void Shutdown(string key)
        {

            if (sessionList.ContainsKey(key))
            {
                if (sessionList[key].SysScheduler.StateController.IsSystemStart)
                {
                    sessionList[key].SysScheduler.Stop();
                }
                sessionList[key].HamClass.ClearRawDataQueueAndDetachEventListeners();
                sessionList[key].HamClass.SetSysControl(null);
                sessionList[key].ReleaseMutex();
                sessionList[key] = null;
                sessionList.Remove(key);

            }
            // Runs on every call, so Shutdown blocks until pending finalizers finish and then
            // sleeps 10 ms.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Thread.Sleep(10);
        }
        #endregion
    }
}
