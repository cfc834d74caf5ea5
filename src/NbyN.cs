/*
 * Runs a three-device calibration solve. It holds settings for three device pairs, three devices
 * and one IF path, and checks that the pair S2P files exist and agree. It then passes those files
 * and each device's length to an application from RFApplicationFactory and writes the solved
 * result to an S2P file. Each child setting object gets this instance in its constructor and uses
 * the internal Inform methods to raise the update events. The children can be reset to defaults,
 * copied from another INByN, or serialized under three named entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using ObneTec;
using VallaLio.Impl.ActionClass;
using ObneTec.MTEnum;
using VallaLio.Impl.PostProcessing.Calibration;
using Rendalor.Calibration;
using ObneTec.PostProcessing.Calibration;
namespace VallaLio.Impl
{
    [Serializable]
    class NByN : INByN, ISerializable
    {
        /// <summary>
        /// Holds one entry per pair value from Pair12 through Pair23, filled in the constructor;
        /// each entry's PathName is the S2P file loaded for that pair.
        /// </summary>
        Dictionary<NbyNDevicePairsEnum, INByNDevicePairs> devicePairs;
        Dictionary<NbyNDeviceEnum, INByNDevice> device;
        INByNIFPath iFPaths;
        IIActionClass actionClass;

        /// <summary>
        /// These fields hold data loaded or created by the latest SolveDevice call, and the
        /// validation methods read them, so those methods only make sense after SolveDevice has
        /// loaded the files.
        /// </summary>
        IMTS2PData dev12;
        IMTS2PData dev13;
        IMTS2PData dev23;
        IMTS2PData iFdeembed;
        /// <summary>
        /// Result container built on pair 1-2's frequency list; the solver is handed it, and it is
        /// then written to the caller's path.
        /// </summary>
        IMTS2PData outputFile;

        private RFApplicationFactory factory;

        /// <summary>
        /// The factory is created on first read when none was assigned; the setter lets a different
        /// factory be supplied before SolveDevice orders its application.
        /// </summary>
        public RFApplicationFactory Factory
        {
            get
            {
                if (factory == null)
                {
                    factory = new RFApplicationFactory();
                }
                return factory;
            }
            set { factory = value; }
        }

        /// <summary>
        /// Raised by the Inform methods below when a child setting changes, so a client can refresh
        /// that pair, device or IF path.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<NbyNDevicePairsEnum>> UpdateDevicePairsEvent;
        public event EventHandler<ThreeParamEventArgs<NbyNDeviceEnum>> UpdateDeviceEvent;
        public event EventHandler UpdateIFPathsEvent;

        /// <summary>
        /// Builds one child per enum value and gives each a reference back to this object, which
        /// the children use to raise the update events.
        /// </summary>
        public NByN(IIActionClass actionClass)
        {
            this.actionClass = actionClass;
            this.iFPaths = new NByNIFPath(this);

            devicePairs = new Dictionary<NbyNDevicePairsEnum, INByNDevicePairs>();
            // Steps the enum by integer increment, so every value from Pair12 to Pair23 inclusive
            // gets an entry; the device loop below fills Device1 through Device3 the same way.
            for (NbyNDevicePairsEnum iPairNum = NbyNDevicePairsEnum.Pair12; iPairNum <= NbyNDevicePairsEnum.Pair23; iPairNum++)
            {
                INByNDevicePairs newDevicePair = new NByNDevicePairs(iPairNum, this);
                devicePairs.Add(iPairNum, newDevicePair);
            }

            device = new Dictionary<NbyNDeviceEnum, INByNDevice>();
            for (NbyNDeviceEnum iDeviceNum = NbyNDeviceEnum.Device1; iDeviceNum <= NbyNDeviceEnum.Device3; iDeviceNum++)
            {
                INByNDevice newDevice = new NByNDevice(iDeviceNum, this);
                device.Add(iDeviceNum, newDevice);
            }            
        }

        /// <summary>
        /// Restores only the three entries written by GetObjectData, so actionClass stays null. A
        /// read failure is logged and not rethrown, and any entry not yet read stays null.
        /// </summary>
        protected NByN(SerializationInfo info, StreamingContext context)
        {
            try
            {
                devicePairs = (Dictionary<NbyNDevicePairsEnum, INByNDevicePairs>)info.GetValue("DevicePairs", typeof(Dictionary<NbyNDevicePairsEnum, INByNDevicePairs>));
                iFPaths = (INByNIFPath)info.GetValue("IFPaths", typeof(INByNIFPath));
                device = (Dictionary<NbyNDeviceEnum, INByNDevice>)info.GetValue("Devices", typeof(Dictionary<NbyNDeviceEnum, INByNDevice>));
            }
            catch (Exception excp)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of NByN.cs", excp);
            }
        }

        /// <summary>
        /// Writes the three setting collections under the keys that the deserialization constructor
        /// reads back; a failure is logged and swallowed.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("DevicePairs", devicePairs);
                info.AddValue("Devices", device);
                info.AddValue("IFPaths", iFPaths);
            }
            catch (Exception excp)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of NByN.cs", excp);
            }
        }

        /// <summary>
        /// Copies state from another INByN into the existing children, matched by enum key, so the
        /// same child instances and their parent link are kept. The clone must hold every key
        /// present here, or the dictionary lookup throws.
        /// </summary>
        internal void InitializeFromClone(INByN clone)
        {
            try
            {
                ((NByNIFPath)iFPaths).InitializeFromClone(clone.IFPath);

                foreach (KeyValuePair<NbyNDevicePairsEnum, INByNDevicePairs> devPair in devicePairs)
                {
                    ((NByNDevicePairs)devPair.Value).InitializeFromClone(clone.DevicePairs[devPair.Key]);
                }

                foreach (KeyValuePair<NbyNDeviceEnum, INByNDevice> dev in device)
                {
                    ((NByNDevice)dev.Value).InitializeFromClone(clone.Devices[dev.Key]);
                }
            }
            catch (Exception excp)
            {
                // The error is logged and then rethrown, so the caller still sees the failure.
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of NByNDevicePairs.cs.", excp);
                throw excp;
            }            
        }

        /// <summary>
        /// Resets every pair, then every device, then the IF path to their own defaults; any
        /// exception is logged and rethrown.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                foreach (KeyValuePair<NbyNDevicePairsEnum, INByNDevicePairs> devPair in devicePairs)
                {
                    ((NByNDevicePairs)devPair.Value).SetToDefault();
                }

                foreach (KeyValuePair<NbyNDeviceEnum, INByNDevice> dev in device)
                {
                    ((NByNDevice)dev.Value).SetToDefault();
                }

                ((NByNIFPath)iFPaths).SetToDefault();
            }
            catch (Exception excp)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of NByNDevicePairs.cs.", excp);
                throw excp;
            }
        }

        #region Property
        /// <summary>
        /// Resolved through actionClass on each read, so the events below need actionClass to be
        /// set.
        /// </summary>
        private IIApplicationAccessPoint ChannelComponents { get { return actionClass.ChannelComponents; } }
        #endregion Property

        #region INByN Members

        public IDictionary<NbyNDevicePairsEnum, INByNDevicePairs> DevicePairs
        {
            get { return devicePairs; }
        }

        public IDictionary<NbyNDeviceEnum, INByNDevice> Devices
        {
            get { return device; }
        }

        public INByNIFPath IFPath
        {
            get { return iFPaths; }
        }

        #endregion

        /// <summary>
        /// Informs the client that it needs to update the device pair items.
        /// </summary>
        /// <param name="pairType"></param>
        internal void InformClientToUpdateDevicePairs(NbyNDevicePairsEnum pairType)
        {
            // The event data carries the pair, the channel number and the application name;
            // nothing is raised when no handler is attached.
            if (UpdateDevicePairsEvent != null)
            {
                UpdateDevicePairsEvent.Invoke(this, new ThreeParamEventArgs<NbyNDevicePairsEnum>(pairType, ChannelComponents.ChanNum, ChannelComponents.ApplicationConfiguration.AppName));
            }
        }

        /// <summary>
        /// Informs the client that it needs to update the device items.
        /// </summary>
        /// <param name="pairType"></param>
        internal void InformClientToUpdateDevices(NbyNDeviceEnum pairType)
        {
            if (UpdateDeviceEvent != null)
            {
                UpdateDeviceEvent.Invoke(this, new ThreeParamEventArgs<NbyNDeviceEnum>(pairType, ChannelComponents.ChanNum, ChannelComponents.ApplicationConfiguration.AppName));
            }
        }

        internal void InformClientToUpdateIFPathItems()
        {
            if (UpdateIFPathsEvent != null)
            {
                // Raised with null event data, so handlers get no pair, channel or application
                // name.
                UpdateIFPathsEvent.Invoke(this, null);
            }
        }

        /// <summary>
        /// Check to see that all files are good.
        /// </summary>
        /// <param name="badPair"></param>
        /// <returns></returns>
        private bool ValidateAllFileExists(ref NbyNDevicePairsEnum badPair)
        {
            // Returns false at the first pair whose PathName does not exist and reports that pair
            // through badPair. If every pair file exists but IF de-embedding is on and its file is
            // missing, it returns false with badPair left at NONE.
            bool fileExist = true;

            // default to NONE
            badPair = NbyNDevicePairsEnum.NONE;

            foreach (KeyValuePair<NbyNDevicePairsEnum, INByNDevicePairs> pair in devicePairs)
            {
                if (File.Exists(pair.Value.PathName) == false) // check S2P files
                {
                    fileExist = false;
                    badPair = pair.Key; // for CR274844
                    break;
                }
            }

            // check the IF path file
            if (fileExist == true)
            {
                if (IFPath.IsIFPathDeembed == true)
                {
                    if (File.Exists(IFPath.IFPathDeembedPathName) == false)
                    {
                        fileExist = false;
                        badPair = NbyNDevicePairsEnum.NONE; // for CR274844
                    }
                }
            }
            return fileExist;
        }

        /// <summary>
        /// The three pair files must share one point count. With de-embedding on, an IF file whose
        /// count differs from pair 1-2 and exceeds one passes only if its first and last
        /// frequencies are equal; a one-point IF file passes as is.
        /// </summary>
        private bool ValidateNumPoints()
        {
            bool numPointsSame = true;
            if (dev12.NumPoints != dev13.NumPoints  || dev12.NumPoints != dev23.NumPoints)
            {
                numPointsSame = false;
            }

            if( ( numPointsSame == true)  &&  IFPath.IsIFPathDeembed)
            {
                if (dev12.NumPoints != iFdeembed.NumPoints  && iFdeembed.NumPoints > 1)
                {
                    // see if it is a Cal sweep; not interpolated
                    // check if the are same structure
                    int maxPoints = iFdeembed.NumPoints - 1;
                    // For example, a five-point IF file running from 1e9 to 2e9 gives maxPoints 4
                    // and unequal end values, so this check fails.
                    double startFreq = iFdeembed.FreqList[0];
                    double endFreq = iFdeembed.FreqList[maxPoints];
                    if (startFreq != endFreq)
                    {
                        // array of freq don't containt same values
                        numPointsSame = false;
                    }
                }
            }
            return numPointsSame;
        }

        /// <summary>
        /// Returns true when the files differ, which is the opposite sense from the other
        /// validators. It indexes all three lists up to pair 1-2's count, so it must run only after
        /// ValidateNumPoints has confirmed that the counts match.
        /// </summary>
        private bool ValidateFreq()
        {
            bool differentFreq = false;

            List<double> freq12 = dev12.FreqList;
            List<double> freq13 = dev13.FreqList;
            List<double> freq23 = dev23.FreqList;
            for (int i = 0; i < dev12.NumPoints; i++)
            {
                if (freq12[i] != freq13[i] || freq12[i] != freq23[i])
                {
                    differentFreq = true;
                    break;
                }
            }
            return differentFreq;
        }

        // 5/10/2011 added to support DUT order change
        internal AppDevice GetAppDeviceFromDeviceEnum(NbyNDeviceEnum deviceNum)
        {
            AppDevice appDeviceValue;

            // Maps the device enum onto the solver's device parameter; any value outside Device1
            // to Device3 falls back to Device1.
            switch (deviceNum)
            {
                case NbyNDeviceEnum.Device1:
                    appDeviceValue = AppDevice.Device1;
                    break;

                case NbyNDeviceEnum.Device2:
                    appDeviceValue = AppDevice.Device2;
                    break;

                case NbyNDeviceEnum.Device3:
                    appDeviceValue = AppDevice.Device3;
                    break;

                default:
                    appDeviceValue = AppDevice.Device1;
                    break;
            }

            return appDeviceValue;
        }

        /// <summary>
        /// The checks run in order, and the first failure sets the status. A missing file gives
        /// FailedAllDevicesNotFound and a load exception gives FAIL. A measurement-thru request
        /// without de-embedding gives NoIfPathInitialized. Unequal point counts give FAILPOINTS and
        /// differing frequencies give FAILFREQ. Only when every check passes is the solver
        /// configured, run and its output written, returning PASS.
        /// </summary>
        public NByNStatus SolveDevice(NbyNDeviceEnum deviceNum, string s2pPath)
        {
            NByNStatus appSolveDeviceStatus = NByNStatus.PASS;
            bool returnStatus = true;

            NbyNDevicePairsEnum badPair = NbyNDevicePairsEnum.NONE; // set it to NONE
            // check the files status
            returnStatus = ValidateAllFileExists(ref badPair);

            if (returnStatus == true)
            {
                // Each call re-reads the files from disk and replaces the data held in the fields
                // from any earlier call.
                try
                {
                    // load the data files
                    // at this time we have the two or three s2p files
                    dev12 = new VallaLio.Impl.PostProcessing.Calibration.MTS2PData(devicePairs[NbyNDevicePairsEnum.Pair12].PathName);
                    dev13 = new VallaLio.Impl.PostProcessing.Calibration.MTS2PData(devicePairs[NbyNDevicePairsEnum.Pair13].PathName);
                    dev23 = new VallaLio.Impl.PostProcessing.Calibration.MTS2PData(devicePairs[NbyNDevicePairsEnum.Pair23].PathName);

                    
                    // The IF file is loaded only when de-embedding is on; otherwise iFdeembed may
                    // still hold earlier data, and the later steps read it only under the same
                    // condition.
                    if (IFPath.IsIFPathDeembed == true)
                    {
                        iFdeembed = new VallaLio.Impl.PostProcessing.Calibration.MTS2PData(IFPath.IFPathDeembedPathName);
                    }
                }
                catch (Exception excp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception in loading S2P files in nxn.", excp);
                    returnStatus = false;
                    appSolveDeviceStatus = NByNStatus.FAIL;
                    return appSolveDeviceStatus;
                }

                // A measurement-thru request is rejected unless IF de-embedding is on.
                if(deviceNum == NbyNDeviceEnum.Get_MeasurementThru)
                {
                    if (IFPath.IsIFPathDeembed != true)
                    {
                        returnStatus = false;
                    }
                }

                if (returnStatus == false)
                {
                    appSolveDeviceStatus = NByNStatus.NoIfPathInitialized;
                    return appSolveDeviceStatus;
                }

                returnStatus = ValidateNumPoints();
                if (returnStatus == false)
                {
                    appSolveDeviceStatus = NByNStatus.FAILPOINTS;
                    return appSolveDeviceStatus;
                }

                bool differentFreq = ValidateFreq();
                if (differentFreq == true)
                {
                    returnStatus = false;
                }

                if( returnStatus == false)
                {
                    appSolveDeviceStatus = NByNStatus.FAILFREQ;
                    return appSolveDeviceStatus;
                }

                // The output takes pair 1-2's frequency list, which the checks above have shown
                // matches the other pairs.
                MTS2PData outData = new VallaLio.Impl.PostProcessing.Calibration.MTS2PData(dev12.FreqList);
                outputFile = outData;

                // The application is sized by pair 1-2's point count; the three pair files go in
                // as Off parameters, and each device's Length follows.
                RFApplication app = this.Factory.orderApplication(AppType.NbyN, dev12.NumPoints);
                app.SetParameter(ApplicationParam.Off, AppDevice.Pair12, dev12);
                app.SetParameter(ApplicationParam.Off, AppDevice.Pair13, dev13);
                app.SetParameter(ApplicationParam.Off, AppDevice.Pair23, dev23);

                app.SetParameter(ApplicationParam.Length, AppDevice.Device1, Devices[NbyNDeviceEnum.Device1].Length);
                app.SetParameter(ApplicationParam.Length, AppDevice.Device2, Devices[NbyNDeviceEnum.Device2].Length);
                app.SetParameter(ApplicationParam.Length, AppDevice.Device3, Devices[NbyNDeviceEnum.Device3].Length);
			
                if (IFPath.IsIFPathDeembed == true)
                {
                    app.SetParameter(ApplicationParam.On, AppDevice.ECALFIXTURE, iFdeembed);			    
                }

                // The output goes to the fixture device as MeasurementThru, or else to the
                // requested device mapped through GetAppDeviceFromDeviceEnum.
                if(deviceNum == NbyNDeviceEnum.Get_MeasurementThru)
                {
                    app.SetParameter(ApplicationParam.MeasurementThru, AppDevice.ECALFIXTURE, outputFile);
                }
                else
                {
                    app.SetParameter(ApplicationParam.Output, GetAppDeviceFromDeviceEnum(deviceNum), outputFile);
                }

                app.SetParameter(ApplicationParam.Direction, IFPath.IFPathDirection);

                app.DoIt();
                // Writes the result to the caller's path; an exception here or in DoIt is not
                // caught and reaches the caller.
                outputFile.writes2pfile(1, s2pPath);

            }
            else
            {
                // Reached when any pair file, or the enabled IF file, is missing.
                appSolveDeviceStatus = NByNStatus.FailedAllDevicesNotFound;
                return appSolveDeviceStatus;
            }
            return appSolveDeviceStatus;
        }        
    }
}
