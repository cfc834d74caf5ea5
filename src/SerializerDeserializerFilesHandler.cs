/*
 * Recalls saved instrument setups by reading serialized channel, system control, RF and receiver
 * calibration, marker and limit files, and copies their state onto the live system and channel
 * objects. DeserializeAllChannelSetup and DeserializeSingleChannel are the two entry flows. Each
 * one unpacks an archive, checks the recalled version against fixed current and last-compatible
 * version strings through IsValidVersion, and then restores parts in a fixed order: RF calibration
 * before the channel, and the channel before markers and limits. Most steps log a failure, keep
 * going, and rethrow the last saved error at the end. Both flows finish by re-linking every trace
 * to its dual-trace limit controller.
 */
using ObneTec;
using ObneTec.MTEnum;
using System;
using System.Collections.Generic;
using System.IO;
using ObneTec.VNAException;

namespace VallaLio.Impl
{
    /// <summary>
    /// Holds only static members and no state of its own. Every method works on the objects and
    /// file names passed in, or on files found by BinarySerializer under names built from channel
    /// numbers, so callers can mix the methods freely.
    /// </summary>
    class SerializerDeserializerFilesHandler
    {
        public static bool TruncateVersionNum(string version, ref int major, ref int middle, ref int minor)
        {
            bool success = true;

            // Splitting on '.' gives one more part than there are dots, so a three-part version
            // must contain exactly two dots.
            string[] broken = version.Split('.');
            if (broken.Length < 3 || broken.Length > 3)
            {
                success = false;
                return success;
            }

            bool valid = false;
            bool valid2 = false;
            bool valid3 = false;

            // The per-part flags written by GetDigitFromString are kept in locals only, so the
            // returned value depends only on the part count.
            major = HelperFunctions.GetDigitFromString(broken[0], ref valid);
            middle = HelperFunctions.GetDigitFromString(broken[1], ref valid2);
            minor = HelperFunctions.GetDigitFromString(broken[2], ref valid3);

            return true;
        }

        /// <summary>
        /// Orders two different phase letters and reports whether the current phase ranks above the
        /// recalled one. Following the branches gives the order 'd' &lt; 'a' &lt; 'b' &lt; 'f'. For
        /// example, current 'f' with recalled 'b' reaches the 'f' branch and returns true, while
        /// current 'a' with recalled 'b' returns false. IsValidVersion calls this only when the two
        /// phases differ.
        /// </summary>
        public static bool IsCurrentPhaseGreaterThanRecalledPhase(IVersionBreakDown current, IVersionBreakDown recalled)
        {
            // A recalled 'f' is ranked highest, so no current phase counts as newer than it. A
            // current 'd' also ranks below both 'a' and 'b'.
            if ((current.Phase == 'd' && (recalled.Phase == 'a' || recalled.Phase == 'b')) || recalled.Phase == 'f')
            {
                return false;
            }

            if (current.Phase == 'a')
            {
                if (recalled.Phase == 'b' || recalled.Phase == 'f')
                {
                    return false;
                }
            }

            if (current.Phase == 'b' && recalled.Phase == 'f')
            {
                return false;
            }

            // Any recalled phase other than 'f' is older than a current 'f'. That includes letters
            // outside the four used here.
            if (current.Phase == 'f' && recalled.Phase != 'f')
            {
                return true;
            }

            if (current.Phase == 'a' && recalled.Phase == 'd')
            {
                return true;
            }

            // A recalled 'd' ranks lowest, so any current phase that reaches this test counts as
            // newer.
            if ((current.Phase == 'b' && recalled.Phase == 'a') || recalled.Phase == 'd')
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Decides whether a recalled setup version may be loaded into the current software. It
        /// returns true when the recalled version is not newer. Major is compared first, then
        /// Minor, then the phase letter, and ReleaseNum is used only when the phases match. Only
        /// when Major, Minor and phase are all equal does the check go on to instrument type, the
        /// last-compatible version and the setup mode. The ref flag is written only on that final
        /// path, so an early true leaves it as the caller set it. Callers start it at false.
        /// </summary>
        public static bool IsValidVersion(IVersionBreakDown current, IVersionBreakDown recalled, IVersionBreakDown lastCompatible, ref bool incompatiableMode)
        {
            // Example: recalled Major 3 with current Major 2 returns false here, while recalled
            // Major 1 returns true at once. Nothing after this point is checked in either case.
            if (recalled.Major > current.Major)
            {
                return false;
            }
            else if (recalled.Major < current.Major)
            {
                return true;
            }

            if (recalled.Minor > current.Minor)
            {
                return false;
            }
            else if (recalled.Minor < current.Minor)
            {
                return true;
            }

            //Phase and Release
            if (current.Phase == recalled.Phase)
            {
                // When the phases are equal, a recalled release above the current one is rejected.
                // An equal or lower release falls through to the remaining checks.
                if (current.ReleaseNum < recalled.ReleaseNum)
                {
                    return false;
                }
            }
            else
            {
                // When the phases differ, the phase order alone decides, and both outcomes return
                // before the instrument and last-compatible checks.
                if (IsCurrentPhaseGreaterThanRecalledPhase(current, recalled))
                {
                    return true;
                }

                return false;
            }

            if (recalled.InstrumentType != current.InstrumentType)
            {
                return false;
            }

            //Check last compatble
            if (lastCompatible.Major > recalled.Major)
            {
                return false;
            }
            else if (lastCompatible.Major < recalled.Major)
            {
                return true;
            }

            if (lastCompatible.Minor > recalled.Minor)
            {
                return false;
            }
            else if (lastCompatible.Minor < recalled.Minor)
            {
                return true;
            }

            if (recalled.ReleaseNum > recalled.ReleaseNum)
            {
                return false;
            }
            if (recalled.InstrumentType != current.InstrumentType)
            {
                return false;
            }

            // A 100K setup flag that differs between the recalled and current versions does not
            // make the version invalid. It sets incompatiableMode instead, and each caller turns
            // that flag into its own exception.
            if (recalled.Is100KSetup != current.Is100KSetup)
            {
                incompatiableMode = true;
            }
            else
            {
                incompatiableMode = false;
            }

            return true;
        }

        /// <summary>
        /// Recalls the stored system control through the configuration manager and copies it onto
        /// the live system control after three checks, in this order: port count, instrument type,
        /// version. Each failed check throws VNASystemException with InCompatibleVersion. numPorts
        /// is passed on unchanged to InitializeFromClone.
        /// </summary>
        public static void DeserializeSystem(int numPorts, SystemConfigurationManager sysCon, ObneTec.ISystemControl sysCtrl)
        {
            // The cast assumes RecallSystemControl returns the concrete SystemControl type. Its
            // VersionNum and Configuration supply the recalled version breakdown.
            SystemControl sysConRecalled = (SystemControl)sysCon.RecallSystemControl();

            IVersionBreakDown current = new VersionBreakDown();
            IVersionBreakDown recalled = new VersionBreakDown();
            IVersionBreakDown lastCompatible = new VersionBreakDown();

            HelperFunctions.TruncateVersionNum(sysConRecalled.VersionNum, sysConRecalled.Configuration.Is100KSetup, recalled, sysConRecalled.Configuration.InstrumentType);
            HelperFunctions.TruncateVersionNum("2.0.0f1", IntMTConstants.Is100KSetup, current, ObneTec.MTEnum.InstrumentType.AC7050);
            HelperFunctions.TruncateVersionNum("1.0.0", IntMTConstants.Is100KSetup, lastCompatible, ObneTec.MTEnum.InstrumentType.AC7050);

            bool incompatiableMode = false;
            // The current port count is 2, or 4 when the external ports test set is on. This gives
            // the same 2-or-4 rule that DeserializeRFCalibrator uses for calibrations.
            uint uiNumPorts = 2;

            if (sysCtrl.Configuration.IsExternalPortsTestSetOn)
            {
                uiNumPorts = 4;
            }

            // Only a mismatch on a 2-port instrument is rejected. A recalled 2-port setup on a
            // 4-port instrument passes this check, while a recalled 4-port setup on a 2-port
            // instrument throws.
            if (sysConRecalled.NumPorts != uiNumPorts && uiNumPorts == 2)
            {
                VNAException.VNASystemException newEx = new VNAException.VNASystemException(VNAException.ExceptionEnum.InCompatibleVersion, "Version recalled is not compatible,number of available ports in version does not match current instrument ports." +
                    "  Attempting to load multiport setup into non-multiport setup instrument.", "Incompatible version.");
                throw newEx;
            }
            else if (sysConRecalled.InstrumentType != ObneTec.MTEnum.InstrumentType.AC7050)
            {
                VNAException.VNASystemException newEx = new VNAException.VNASystemException(VNAException.ExceptionEnum.InCompatibleVersion, "Version recalled is not compatible." +
                    "  Attempting to load setup from a different instrument type.", "Incompatible version.");
                throw newEx;
            }
            else if (IsValidVersion(current, recalled, lastCompatible, ref incompatiableMode))
            {
                // A valid version can still be refused when IsValidVersion reported that the 100K
                // setup flags differ.
                if (incompatiableMode == true)
                {
                    VNAException.VNASystemException newEx = new VNAException.VNASystemException(VNAException.ExceptionEnum.InCompatibleVersion, "Version recalled is not compatible,version recalled has different Max. Num of Points Allowed than that supported by this version.", "Incompatible version.");
                    throw newEx;
                }

                ((SystemControl)sysCtrl).InitializeFromClone(sysConRecalled, numPorts);
            }
            else
            {
                VNAException.VNASystemException newEx = new VNAException.VNASystemException(VNAException.ExceptionEnum.InCompatibleVersion, "Version recalled is not compatible,version recalled is newer than that supported by this version.", "Incompatible version.");
                throw newEx;
            }
        }

        public static void DeserializeChannelLimits(IChannelCollection channelColl, IChannelCollection refChannelCollection)
        {
        }

        /// <summary>
        /// Registers a channel's limit controller with the system limit controller, using the
        /// channel number as the list index. An empty slot at that index is filled through Add, and
        /// an occupied slot is overwritten. The back-reference from the channel controller to the
        /// system controller is then set, so each side can reach the other.
        /// </summary>
        private static void ConnectSingleChannelLimitController(Channel channel, ObneTec.ISystemControl sysCtrl)
        {
            ChannelLimitController channelLimitController = (ChannelLimitController)(channel.CurrentApplication as ApplicationBase).ChannelLimitController;
            int tempIdx = (int)channel.ChannelNumber;
            if (sysCtrl.SystemLimitController.ChannelLimitControllers[tempIdx] == null)
            {
                sysCtrl.SystemLimitController.ChannelLimitControllers.Add((IChannelLimitController)channelLimitController);
            }
            else
            {
                sysCtrl.SystemLimitController.ChannelLimitControllers[tempIdx] = (IChannelLimitController)channelLimitController;
            }

            channelLimitController.SystemLimitController = sysCtrl.SystemLimitController as SystemLimitController;
        }

        /// <summary>
        /// Reads "&lt;channel number&gt;Limit" and, when that file exists, installs the stored
        /// channel limit controller on the channel's application and its channel components. Trace
        /// i of the trace collection then takes entry i of LimitControllerList, so that list needs
        /// at least as many entries as there are traces. Each trace's controller is then linked
        /// back to its component, host trace and lower host trace. When the file is missing, the
        /// channel keeps its current limit controllers.
        /// </summary>
        private static void DeSerializeSingleChannelLimit(IChannel targetChannel)
        {
            string fileName = targetChannel.ChannelNumber.ToString() + "Limit";

            BinarySerializer<ChannelLimitController> bsChannelLimitController = new BinarySerializer<ChannelLimitController>(fileName);
            if (bsChannelLimitController.IsFileExit())
            {
                ChannelLimitController refChannelLimitController = (ChannelLimitController)bsChannelLimitController.FromStream();

                ((ApplicationBase)targetChannel.CurrentApplication).ChannelLimitController = refChannelLimitController;
                ((ApplicationBase)targetChannel.CurrentApplication).ChannelComponents.ChannelLimitController = refChannelLimitController;
                ITraceCollection traceColl = ((ApplicationBase)targetChannel.CurrentApplication).TraceCollection;
                int i = 0;
                foreach (ITrace refTrace in traceColl)
                {
                    refTrace.LimitController = refChannelLimitController.LimitControllerList[i];
                    ((LimitController)refTrace.LimitController).ChannelComponent = ((ApplicationBase)targetChannel.CurrentApplication).ChannelComponents;
                    refTrace.LimitController.HostTrace = refTrace;
                    // Each per-trace controller must be a DualTraceLimitController, or this cast
                    // throws. The lower host trace is set to the same trace as the host.
                    DualTraceLimitController dtrlc = (DualTraceLimitController)refTrace.LimitController;
                    dtrlc.LowerHostTrace = (Trace)refTrace;
                    // The system control is reached through the channel's application access
                    // point, and the channel's controller is registered once for every trace in
                    // the loop. Repeated calls land on the same slot and overwrite it.
                    ObneTec.ISystemControl sysCtrl = ((IIApplicationAccessPoint)((IApplication)((Channel)targetChannel).TransmisionReflection).AppAccessPoint).SysControl;
                    ConnectSingleChannelLimitController((Channel)targetChannel, sysCtrl);
                    i++;
                }
            }
        }

        public static void DeserializeChannelsRcvrCal(IChannelCollection channelColl, IChannelCollection refChannelCollection)
        {
        }

        /// <summary>
        /// Reads a receiver calibration module from the serializer's default location and copies it
        /// onto rc. The overload below reads from an explicit path instead.
        /// </summary>
        public static void DeserializeChannelRcvrCal(BinarySerializer<VallaLio.Impl.PostProcessing.RcvrCalModule> bs, VallaLio.Impl.PostProcessing.RcvrCalModule rc)
        {
            VallaLio.Impl.PostProcessing.RcvrCalModule calModule = bs.FromStream();
            DeserializeRcvrCal(rc, calModule);
        }

        public static void DeserializeChannelRcvrCal(BinarySerializer<VallaLio.Impl.PostProcessing.RcvrCalModule> bs, VallaLio.Impl.PostProcessing.RcvrCalModule rc, string pathName)
        {
            VallaLio.Impl.PostProcessing.RcvrCalModule calModule = bs.FromStream(pathName);
            DeserializeRcvrCal(rc, calModule);
        }

        /// <summary>
        /// Copies a recalled receiver calibration onto the live module. Any failure is written to
        /// the event log and then rethrown, so callers still see it.
        /// </summary>
        private static void DeserializeRcvrCal(VallaLio.Impl.PostProcessing.RcvrCalModule rc, VallaLio.Impl.PostProcessing.RcvrCalModule refRc)
        {
            try
            {
                rc.InitializeFromClone(refRc);
            }
            catch (System.Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in deserialization rf calibration.", e);
                throw e;
            }
        }

        /// <summary>
        /// Restores the RF calibrator of every channel before the channels themselves are restored.
        /// Recalled channels are paired by position with target channels, starting from key
        /// AC_EMPTY. A serializer is added to calSerializerList for every channel whether or not
        /// its file exists. This keeps one entry per channel in walk order, which the lookup by
        /// channel number in DeserializeAllChannelSetup depends on. The first failure is logged and
        /// rethrown, and the channels after it are not processed.
        /// </summary>
        public static void DeserializeChannelsRFCalibrator(IChannelCollection channelColl, IChannelCollection refChannelCollection, bool includeCoeff, List<BinarySerializer<VallaLio.Impl.PostProcessing.RFCalibrator>> calSerializerList, ObneTec.ISystemControl sysCtrl)
        {
            try
            {
                MTEnum.ChannelEnum numKey = MTEnum.ChannelEnum.AC_EMPTY;
                foreach (IChannel refChannel in refChannelCollection)
                {
                    // The post-increment means the first recalled channel goes to
                    // channelColl[AC_EMPTY], the second to the next key, and so on.
                    IChannel targetChannel = channelColl[numKey++];

                    string relativeName = targetChannel.ChannelNumber.ToString() + "RFCalibrator";
                    VallaLio.Impl.PostProcessing.RFCalibrator rf = (VallaLio.Impl.PostProcessing.RFCalibrator)targetChannel.TransmisionReflection.RFCalibrator;
                    BinarySerializer<VallaLio.Impl.PostProcessing.RFCalibrator> bs = new BinarySerializer<VallaLio.Impl.PostProcessing.RFCalibrator>(relativeName);

                    calSerializerList.Add(bs);

                    // A channel whose "<n>RFCalibrator" file is missing keeps its current
                    // calibrator, but its serializer stays in the list.
                    if (bs.IsFileExit())
                    {
                        DeserializeChannelRFCalibrator(bs, rf, includeCoeff, sysCtrl);
                    }
                }
            }
            catch (System.Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in deserialization all channels rf calibration.", e);
                throw e;
            }
        }

        /// <summary>
        /// Applies an already loaded calibrator to rf through DeserializeRFCalibrator. For a
        /// recalled calibration whose sweep type is LINEAR_POWER, it also copies the linear power
        /// sweep of the stored channel (index ChanNum in the configuration file's channel
        /// collection) into the calibrator's components and then refreshes the corrected status.
        /// The power sweep is therefore taken from the saved file, not from the live channel.
        /// </summary>
        public static void DeserializeChannelRFCalibrator(VallaLio.Impl.PostProcessing.RFCalibrator refRf, VallaLio.Impl.PostProcessing.RFCalibrator rf, bool includeCoeff, ObneTec.ISystemControl sysCtrl)
        {
            try
            {
                DeserializeRFCalibrator(rf, refRf, includeCoeff, sysCtrl);

                if (rf.CalExist && rf.ExistingCal.CalSweepType == ObneTec.MTEnum.SweepTypeEnum.LINEAR_POWER)
                {
                    // GetRecallCollection reads every channel back from the configuration file
                    // each time it is called. It returns null when that file does not exist.
                    IChannelCollection ch = GetRecallCollection();
                    IChannel targetChannel = ch[(int)rf.ChanNum];
                    ((VallaLio.Impl.Sweep.LinearPowerSweep)rf.ChannelComponents.LinearPowerSweep).InitializeFromClone(targetChannel.TransmisionReflection.LinearPowerSweep);
                    rf.SetCalCorrectedStatus();
                }
            }
            catch (VNAArgumentOutOfRangeException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same as the overload above, but first reads the calibrator from the serializer's default
        /// location.
        /// </summary>
        public static void DeserializeChannelRFCalibrator(BinarySerializer<VallaLio.Impl.PostProcessing.RFCalibrator> bs, VallaLio.Impl.PostProcessing.RFCalibrator rf, bool includeCoeff, ObneTec.ISystemControl sysCtrl)
        {
            try
            {
                VallaLio.Impl.PostProcessing.RFCalibrator calRefrf = bs.FromStream();
                DeserializeRFCalibrator(rf, calRefrf, includeCoeff, sysCtrl);

                if (rf.CalExist && rf.ExistingCal.CalSweepType == ObneTec.MTEnum.SweepTypeEnum.LINEAR_POWER)
                {
                    IChannelCollection ch = GetRecallCollection();
                    IChannel targetChannel = ch[(int)rf.ChanNum];
                    ((VallaLio.Impl.Sweep.LinearPowerSweep)rf.ChannelComponents.LinearPowerSweep).InitializeFromClone(targetChannel.TransmisionReflection.LinearPowerSweep);
                    rf.SetCalCorrectedStatus();
                }
            }
            catch (VNAArgumentOutOfRangeException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Reads the calibrator from an explicit path and applies it. Unlike the other two
        /// overloads, it does not copy the linear power sweep state.
        /// </summary>
        public static void DeserializeChannelRFCalibrator(BinarySerializer<VallaLio.Impl.PostProcessing.RFCalibrator> bs, VallaLio.Impl.PostProcessing.RFCalibrator rf, string pathName, bool includeCoeff, ObneTec.ISystemControl sysCtrl)
        {
            try
            {
                VallaLio.Impl.PostProcessing.RFCalibrator calRefrf = bs.FromStream(pathName);
                DeserializeRFCalibrator(rf, calRefrf, includeCoeff, sysCtrl);
            }
            catch (VNAArgumentOutOfRangeException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Copies a recalled RF calibrator (refRf) onto the live one (rf). It first rejects a
        /// recalled calibration with more points than the configuration allows, or with a port
        /// count that does not match the instrument. Next it lets the recalled object take over
        /// rf's serialization data, rebuilds the parameter objects, and copies the coefficients
        /// only when includeCoeff is true. Last, it reapplies the cal setup. Out-of-range errors
        /// are rethrown without another log entry; all other errors are logged first.
        /// </summary>
        private static void DeserializeRFCalibrator(VallaLio.Impl.PostProcessing.RFCalibrator rf, VallaLio.Impl.PostProcessing.RFCalibrator refRf, bool includeCoeff, ObneTec.ISystemControl sysCtrl)
        {
            try
            {
                ObneTec.ISystemConfiguration config = sysCtrl.Configuration;

                // A null coefficient collection passes this check. Example: 20001 stored points
                // against a maximum of 16001 throws RECALL_NUM_POINTS_EXCEED_MAX.
                if (refRf.CoefficientsCollection != null && refRf.CoefficientsCollection.NumPoints > config.MaxNumPointAvailable)
                {
                    MtELWrapper.WriteErrorToEventLog("NumPoints exceed max. allow when trying to recall calibration.");
                    throw new VNAArgumentOutOfRangeException(VNAException.ExceptionEnum.RECALL_NUM_POINTS_EXCEED_MAX, "NumPoints in cal exceed maximum allowed.", "Genrange");
                }

                bool isNumPortsBiggerThanCurrentCap = false;
                int availablePorts = 2;
                if (config.IsExternalPortsTestSetOn)
                {
                    availablePorts = 4;
                }

                // Example: a calibration saved with 4 available ports, recalled while the external
                // test set is off (2 ports), reaches this branch. In preset state the setup is
                // still restored without coefficients, and the flag later clears CalExist,
                // ExistingCal and CalStatus. Outside preset state the recall throws.
                if(refRf.CommonRFAccess.AvailablePorts != availablePorts)
                {
                    isNumPortsBiggerThanCurrentCap = true;
                    MtELWrapper.WriteErrorToEventLog("AvailablePorts not equal to system available ports when trying to recall calibration.");
                    if (((SystemControl)sysCtrl).IsInPresetState)
                    {
                        includeCoeff = false;
                    }
                    else
                    {
                        throw new VNAArgumentOutOfRangeException(VNAException.ExceptionEnum.RECALL_NUM_POINTS_EXCEED_MAX, "Available ports in cal not equal to current available ports.", "Genrange");
                    }
                    
                }

                // Runs before CleanUpObjects and the parameter swaps below, so it works while rf
                // still holds its own objects.
                refRf.AssignSerializationObject(rf);

                try
                {
                    if (sysCtrl.NIVNAModel == NIVNAModel.AC7050)
                    {
                        // Reads the live calibrator's calculated matches, so rf.LRXParams must be
                        // set here. An empty or missing dictionary makes the recalled LRX subset A
                        // build fresh matches. An existing one is used to build the matches and is
                        // then shared with the recalled LRX parameters.
                        IDictionary<ObneTec.MTEnum.BandNum, ObneTec.PostProcessing.Calibration.IALRMCalculatedMatch> tempDict = rf.LRXParams.CalculatedMatches;
                        if ((tempDict == null || tempDict.Count == 0) && refRf.LRXParams != null)
                        {
                            (refRf.LRXParams.LRXSubSetCollections[ObneTec.MTEnum.CalNum.A] as VallaLio.Impl.PostProcessing.Calibration.LRXSubSet).CreateCalculatedMatches();
                        }
                        else if (refRf.LRXParams != null)
                        {
                            (refRf.LRXParams.LRXSubSetCollections[ObneTec.MTEnum.CalNum.A] as VallaLio.Impl.PostProcessing.Calibration.LRXSubSet).CreateCalculatedMatches(tempDict);
                            (refRf.LRXParams as VallaLio.Impl.PostProcessing.Calibration.RFCalLRX).CalculatedMatches = tempDict;
                        }  
                    }
                    // From here on, rf's common access and SOLX and AC parameters are replaced by
                    // the recalled instances themselves, not by copies.
                    rf.CleanUpObjects();

                    rf.CommonRFAccess = refRf.CommonRFAccess;
                    rf.SolxParams = refRf.SolxParams;
                    rf.ACParams = refRf.ACParams;
                    // CleanUpObjects dropped the flexible cal and the file holds none, so the channel
                    // gets a new one on the recalled common access, as ObjectFactory gives it.
                    rf.FlexibleCal = new VallaLio.Impl.PostProcessing.Calibration.FlexCal(rf.CommonRFAccess);

                    // The LRX parameters and manual adapter removal are replaced only when the
                    // recalled ones exist. After an LRX swap, the port check runs on the
                    // collection that rf now owns.
                    if (sysCtrl.NIVNAModel == NIVNAModel.AC7050)
                    {
                        if (refRf.LRXParams != null)
                        {
                            rf.LRXParams = refRf.LRXParams;
                            (rf.LRXParams.LRXSubSetCollections as VallaLio.Impl.PostProcessing.Calibration.LRXSubSetCollection).ValidateCalPort();
                        }

                        if (refRf.ManualAdapterRemoval != null)
                        {
                            rf.ManualAdapterRemoval = refRf.ManualAdapterRemoval;
                        }
                    }
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in assigning rf calibration parameters.", e);
                    // A bare throw here keeps the original stack trace for the outer handler,
                    // which logs the error again.
                    throw;
                }

                if (includeCoeff)
                {
                    rf.CalExist = refRf.CalExist;
                    rf.CoefficientsCollection = null; //Clear due to old memory reference issue
                    rf.CoefficientsCollection = refRf.CoefficientsCollection;
                    rf.ExistingCal = null; //Clear
                    rf.ExistingCal = refRf.ExistingCal;
                }
                else
                {
                    // Without coefficients, the live calibration is kept as it was, except after a
                    // port-count mismatch in preset state, when it is marked as not existing and
                    // not applied.
                    if (isNumPortsBiggerThanCurrentCap)
                    {
                        rf.CalExist = false;
                        rf.ExistingCal = null;
                        rf.CalStatus = false;
                    }
                }

                // Runs whether or not coefficients were copied. includeCoeff is passed on so the
                // callee can tell the two cases apart.
                rf.AssignSerializationParam(refRf, includeCoeff);

                // RecallCalSetup(true) is used on this path. The channel-level recalls later call
                // it with false once the channel itself has been restored.
                if (rf.CalExist)
                {
                    rf.RecallCalSetup(true);
                }
            }
            catch (VNAArgumentOutOfRangeException e)
            {
                throw e;
            }
            catch (System.Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in deserialization rf calibration.", e);
                throw e;
            }
        }

        /// <summary>
        /// Restores markers for every channel from "&lt;n&gt;Marker" files, pairing recalled and
        /// target channels by position as DeserializeChannelsRFCalibrator does. For each channel it
        /// copies the readout display setting, clones each trace's marker list, and then copies the
        /// coupling settings. All errors are logged and swallowed. A failure therefore stops the
        /// remaining channels, and the caller's catch around this call never sees it.
        /// </summary>
        public static void DeserializeChannelMarkers(IChannelCollection channelColl, IChannelCollection refChannelCollection, ObneTec.ISystemControl sysCtrl)
        {
            try
            {
                MTEnum.ChannelEnum numKey = MTEnum.ChannelEnum.AC_EMPTY;
                foreach (IChannel refChannel in refChannelCollection)
                {
                    IChannel targetChannel = channelColl[numKey++];

                    string markerFileName = targetChannel.ChannelNumber.ToString() + "Marker";
                    BinarySerializer<ChanMarker> bsChanMarker = null;
                    ChanMarker refChanMarker = null;

                    bsChanMarker = new BinarySerializer<ChanMarker>(markerFileName);

                    if (bsChanMarker.IsFileExit())
                    {
                        refChanMarker = bsChanMarker.FromStream();

                        targetChannel.CurrentApplication.Markers.DisplayMarkerAndReadout = refChanMarker.DisplayMarkerAndReadout;
                        ITraceCollection traceCollection = ((ApplicationBase)targetChannel.CurrentApplication).TraceCollection;
                        // The upper trace key is 10 by default, 11 for NIVNAModel.AC7050 and 3 for
                        // NIVNAModel.AC7700. The loop below runs from AC_EMPTY up to and including
                        // that key, so the stored MrkList and the live trace collection must both
                        // hold every key in that range.
                        int maxTrace = 10;
                        if (sysCtrl.NIVNAModel == NIVNAModel.AC7050)
                        {
                            maxTrace = 11;
                        }
                        else if (sysCtrl.NIVNAModel == NIVNAModel.AC7700)
                        {
                            maxTrace = 3;
                        }
                        for (MTEnum.TraceEnum traceEnumKey = MTEnum.TraceEnum.AC_EMPTY; traceEnumKey <= (MTEnum.TraceEnum)maxTrace; traceEnumKey++)
                        {
                            ((Impl.MarkerCollection)traceCollection[traceEnumKey].MarkerCollection).CloneCollection((Impl.MarkerCollection)refChanMarker.MrkList[traceEnumKey], (IIChanMarker)targetChannel.CurrentApplication.Markers, (IIParentTrace)traceCollection[traceEnumKey]);
                        }

                        targetChannel.CurrentApplication.Markers.Couple = refChanMarker.Couple;
                        targetChannel.CurrentApplication.Markers.CoupleSearchRange = refChanMarker.CoupleSearchRange;                       
                    }
                }
            }
            catch (System.Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in deserializing markers.", e);
            }
        }

        /// <summary>
        /// Loads all channels saved in the system configuration file. It returns null, and does not
        /// throw, when no configuration file exists. Errors while reading are rethrown.
        /// </summary>
        public static IChannelCollection GetRecallCollection()
        {
            SystemConfigurationManager sysConfigMgr = new SystemConfigurationManager();
            ObneTec.IChannelCollection refChannelCollection = null;

            try
            {
                if (!sysConfigMgr.IsConfigurationFileExist())
                {
                    return null;
                }

                refChannelCollection = sysConfigMgr.RecallAllChannels();
            }
            catch (Exception e)
            {
                throw e;
            }


            return refChannelCollection;
        }

        /// <summary>
        /// Copies every part of a recalled channel onto a live one, in a fixed order: the channel
        /// itself, averaging, IF bandwidth, sweep time, segmented sweeps, application type and
        /// sweep type, display traces, traces, port powers, reference plane, power sweep, hold,
        /// gain ranging, embedding, and SnP setups. Most sections log their error, store it in
        /// exSave and let later sections run. The last stored error is thrown at the end. Gain
        /// ranging and embedding errors are thrown at once and skip the rest. The limit restore at
        /// the end runs only when nothing escaped.
        /// </summary>
        public static void DeserializeChannel(IChannel refChannel, IChannel targetChannel)
        {
            ObneTec.ISystemControl sysControl = null;

            try
            {
                Exception exSave = null;

                try
                {
                    // sysControl is needed later for the model and configuration lookups. It is
                    // read inside this try, so if that read fails the later sections that use it
                    // also fail.
                    sysControl = ((IIApplicationAccessPoint)((IApplication)targetChannel.TransmisionReflection).AppAccessPoint).SysControl;
                    
                    ((Channel)targetChannel).InitializeFromClone(refChannel);
                }
                catch (System.Exception eee)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in deserialization of targetChannel.", eee);
                    exSave = eee;               
                }

                try
                {
                    //Averaging
                    ((VallaLio.Impl.PostProcessing.SParameterProcessing)((IApplication)targetChannel.TransmisionReflection).Averaging).InitializeFromClone(((IApplication)refChannel.TransmisionReflection).Averaging);
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in deserialization of averaging.", e);
                    exSave = e;
                }

                ((IApplication)targetChannel.TransmisionReflection).IFBW = ((IApplication)refChannel.TransmisionReflection).IFBW;
                ((IApplication)targetChannel.TransmisionReflection).IFBWVal = ((IApplication)refChannel.TransmisionReflection).IFBWVal;
                
                try
                {
                    //Sweep time
                    ((Impl.SweepTime)targetChannel.SweepTime).InitializeFromClone(((IApplication)refChannel.TransmisionReflection).SweepTime);
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in deserialization of sweep time item.", e);
                    exSave = e;
                }
                

              // Rebuilds both segmented sweeps (frequency-based and index-based) on the target. In
              // each, the recalled segments are cloned while the actual point total is counted,
              // the totals and display points are set, and the frequency list is marked for
              // regeneration before it is generated.
              try
               {
                   
                    //Segmented Sweep init

                    ObneTec.Sweep.ILinearSegmentedSweep newSegSweep = targetChannel.TransmisionReflection.LinearSegmentedSweep;
                    targetChannel.TransmisionReflection.LinearSegmentedSweep.DisplayIFBWSelection = refChannel.TransmisionReflection.LinearSegmentedSweep.DisplayIFBWSelection;
                    targetChannel.TransmisionReflection.LinearSegmentedSweep.DisplayPowerSelection = refChannel.TransmisionReflection.LinearSegmentedSweep.DisplayPowerSelection;
                    targetChannel.TransmisionReflection.LinearSegmentedSweep.DisplayAveragingSelection = refChannel.TransmisionReflection.LinearSegmentedSweep.DisplayAveragingSelection;

                    //Segmented Sweep Freq Based Init, Set Status
                    //Generate Segments

                    ObneTec.Sweep.IFreqBasedSegmentedSweep newSegFreq = refChannel.TransmisionReflection.LinearSegmentedSweep.FreqBased;
                    ObneTec.Sweep.IFreqBasedSegmentedSweep targetSegFreq = newSegSweep.FreqBased;
                    int actualTotalNumPoints = 0;

                    // actualTotalNumPoints is passed by ref, and the count it holds afterwards
                    // becomes the target's TotalNumPoints.
                    HelperFunctions.CloneSegmentList(newSegFreq.Segments, targetSegFreq.Segments, MTEnum.SegSweepType.FreqBased, ref actualTotalNumPoints, (VallaLio.Impl.Sweep.SegmentedSweepBase)targetSegFreq, (MTEnum.RENROTIXModel)sysControl.NIVNAModel, (IIApplicationAccessPoint)((IApplication)targetChannel.TransmisionReflection).AppAccessPoint);


                    ((VallaLio.Impl.Sweep.FrequencyBaseSegmentedSweep)targetSegFreq).TotalNumPoints = actualTotalNumPoints;
                    ((VallaLio.Impl.Sweep.FrequencyBaseSegmentedSweep)targetSegFreq).TotalDisplayPoints = newSegFreq.TotalDisplayPoints;
                    ((VallaLio.Impl.Sweep.FrequencyBaseSegmentedSweep)targetSegFreq).IsFrequencyBasedDisplayMode = newSegFreq.IsFrequencyBasedDisplayMode;

                    ((VallaLio.Impl.Sweep.FrequencyBaseSegmentedSweep)targetSegFreq).NeedToGenerateFreqList = true;

                    // The recalled frequency index tables and list are loaded first with
                    // SetListOnBootup, so GenerateSegFreqList starts from the saved tables.
                    VallaLio.Impl.Sweep.FrequencyBaseSegmentedSweep tempFreq = (VallaLio.Impl.Sweep.FrequencyBaseSegmentedSweep)newSegFreq;

                    ((VallaLio.Impl.Sweep.LinearSegSweep)newSegSweep).SetListOnBootup(MTEnum.SegSweepType.FreqBased, tempFreq.FreqIndex, tempFreq.FullFreqIndex, tempFreq.FreqList);
                    ((VallaLio.Impl.Sweep.LinearSegSweep)newSegSweep).GenerateSegFreqList(MTEnum.SegSweepType.FreqBased);

                    ((VallaLio.Impl.Sweep.FrequencyBaseSegmentedSweep)targetSegFreq).StopFreq = newSegFreq.StopFreq;
                    ((VallaLio.Impl.Sweep.FrequencyBaseSegmentedSweep)targetSegFreq).StartFreq = newSegFreq.StartFreq;
                    ((VallaLio.Impl.Sweep.FrequencyBaseSegmentedSweep)targetSegFreq).SetHarmonicSweep();

                    //Segmented Sweep Index-Based Init

                    ObneTec.Sweep.IIndexBasedSegmentedSweep newSegInd = refChannel.TransmisionReflection.LinearSegmentedSweep.IndexBased;
                    ObneTec.Sweep.IIndexBasedSegmentedSweep targetSegInd = newSegSweep.IndexBased;
                    // The index-based count starts again from zero, not from the frequency-based
                    // total.
                    actualTotalNumPoints = 0;
                    

                    HelperFunctions.CloneSegmentList(newSegInd.Segments, targetSegInd.Segments, MTEnum.SegSweepType.IndexBased, ref actualTotalNumPoints, (VallaLio.Impl.Sweep.SegmentedSweepBase)targetSegInd, (MTEnum.RENROTIXModel)sysControl.NIVNAModel, (IIApplicationAccessPoint)((IApplication)targetChannel.TransmisionReflection).AppAccessPoint);

                    ((VallaLio.Impl.Sweep.IndexBaseSegmentedSweep)targetSegInd).TotalNumPoints = actualTotalNumPoints;
                    ((VallaLio.Impl.Sweep.IndexBaseSegmentedSweep)targetSegInd).TotalDisplayPoints = newSegInd.TotalDisplayPoints;
                    ((VallaLio.Impl.Sweep.IndexBaseSegmentedSweep)targetSegInd).NeedToGenerateFreqList = true;
                    ((VallaLio.Impl.Sweep.LinearSegSweep)newSegSweep).GenerateSegFreqList(MTEnum.SegSweepType.IndexBased);

                    VallaLio.Impl.Sweep.IndexBaseSegmentedSweep indSeg = (VallaLio.Impl.Sweep.IndexBaseSegmentedSweep)newSegInd;
                    
                    ((VallaLio.Impl.Sweep.IndexBaseSegmentedSweep)targetSegInd).StopIndex = newSegInd.StopIndex;
                    ((VallaLio.Impl.Sweep.IndexBaseSegmentedSweep)targetSegInd).StartIndex = newSegInd.StartIndex;
               }
               catch (Exception e)
               {
                   MtELWrapper.WriteErrorToEventLog("Error in deserialization segmented sweep.", e);
                   exSave = e;
               }

 
                // For S_SLICE or S_XVERSUS_Y sweeps with an S_IMD application, the application
                // type must be set before the sweep type. For every other case it is set later,
                // after the port powers, and exactly one of the two calls runs.
                if (needSetApplicationBeforeSweepType(refChannel.TransmisionReflection.SweepType, refChannel.CurrentApplication.AppConfigType))
                {
                    // if refChanenl.Sweep is S-Slice, set the app type first
                    //1. set the channelapp type if refChannel.appconfigtype != targetChannel.appconfigtype
                    setApplicationType(refChannel, targetChannel, ref exSave, sysControl.Configuration);
                }

                // A VNAArgumentException while setting the sweep type or sub-channel layout is
                // only logged and not saved, so it never causes the final rethrow. Other exception
                // types are saved.
                try
                {
                    //Set Sweep Type
                    targetChannel.TransmisionReflection.SweepType = refChannel.TransmisionReflection.SweepType;
                    targetChannel.CurrentApplication.SubChannelLayout = refChannel.CurrentApplication.SubChannelLayout;
                }
                catch (VNAException.VNAArgumentException ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting sweep type of deserializeChannel.", ex);
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in deserialization.", e);
                    exSave = e;
                }

                try
                {
                    //Set Display Trace, Sweep Type and App Type-related Items
                    targetChannel.CurrentApplication.NumberOfDisplayTrace = refChannel.CurrentApplication.NumberOfDisplayTrace;
                }
                catch (VNAException.VNAArgumentException ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting number of display traces of deserializeChannel.", ex);
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in deserialization .", e);
                    exSave = e;
                }
                

                try
                {
                    //Traces
                    ITraceCollection refTraceCol = refChannel.CurrentApplication.TraceCollection;
                    MTEnum.TraceEnum traceKey = MTEnum.TraceEnum.AC_EMPTY;
                    ITraceCollection targetTraceCol = targetChannel.CurrentApplication.TraceCollection;

                    // The active trace number is set before the traces are cloned. The traces are
                    // then paired by position, starting from key AC_EMPTY in the target
                    // collection.
                    targetTraceCol.ActiveTraceNum = refTraceCol.ActiveTraceNum;

                    foreach (ITrace refTrace in refTraceCol)
                    {
                        ITrace tarTrace = targetTraceCol[traceKey++];

                        ((Trace)tarTrace).InitializeFromClone(refTrace);

                    }                   
                }
                catch (VNAException.VNAArgumentException ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting trace related items of deserializeChannel.", ex);
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in deserialization .", e);
                    exSave = e;
                }

                {
                    //Port Powers
                    try
                    {
                        IPortPowerCollection refPPCollection = refChannel.CurrentApplication.LinearFrequencySweep.PortPowerCollection;
                        IPortPowerCollection targetPPCollection = targetChannel.CurrentApplication.LinearFrequencySweep.PortPowerCollection;
                        ((PortPowerCollection)targetPPCollection).InitializeFromClone(refPPCollection);
                        
                    }
                    catch (VNAException.VNAArgumentException ex)
                    {
                        MtELWrapper.WriteErrorToEventLog("Exception caught in setting power related items of deserializeChannel.", ex);
                    }
                    catch (Exception e)
                    {
                        MtELWrapper.WriteErrorToEventLog("Error in deserialization .", e);
                        exSave = e;
                    }
                    


                    // This is the complement of the earlier needSetApplicationBeforeSweepType
                    // check, so for most sweep and application pairs the application type and
                    // frequency range are applied here.
                    if (!needSetApplicationBeforeSweepType(refChannel.TransmisionReflection.SweepType, refChannel.CurrentApplication.AppConfigType)){
                        setApplicationType(refChannel, targetChannel, ref exSave, sysControl.Configuration);
                    }
                    

                    {
                        {
                            try
                            {
                                //Reference Plane
                                VallaLio.Impl.PostProcessing.ReferencePlane refRefPlane = (VallaLio.Impl.PostProcessing.ReferencePlane)refChannel.CurrentApplication.ReferencePlane;
                                VallaLio.Impl.PostProcessing.ReferencePlane targetRefPlane = (VallaLio.Impl.PostProcessing.ReferencePlane)targetChannel.CurrentApplication.ReferencePlane;
                                targetRefPlane.Initialize(refRefPlane);
                            }
                            catch (Exception e)
                            {
                                MtELWrapper.WriteErrorToEventLog("Error in deserialization reference plane.", e);
                                exSave = e;
                            }

                            // Errors in the linear power sweep are logged but not saved in exSave,
                            // so they never fail the channel recall.
                            try
                            {
                                //Linear Power Sweep
                                ((VallaLio.Impl.Sweep.LinearPowerSweep)targetChannel.TransmisionReflection.LinearPowerSweep).InitializeFromClone(refChannel.TransmisionReflection.LinearPowerSweep);

                            }
                            catch (Exception e)
                            {
                                MtELWrapper.WriteErrorToEventLog("Error in deserialization linear power sweep related items.", e);
                            }

                            if (sysControl.NIVNAModel == NIVNAModel.AC7050)
                            {
                                try
                                {
                                    //Linear Power Sweep
                                    ((VallaLio.Impl.Sweep.LinearPowerSweep)targetChannel.TransmisionReflection.LinearPowerSweep).InitializeFromClone(refChannel.TransmisionReflection.LinearPowerSweep);

                                }
                                catch (Exception e)
                                {
                                    MtELWrapper.WriteErrorToEventLog("Error in deserialization linear power sweep related items.", e);
                                }
                            }


                            {
                                try
                                {
                                    //Hold
                                    ((VallaLio.Impl.Sweep.Hold)targetChannel.Hold).InitializeFromClone(refChannel.Hold);
                                }
                                catch (Exception e)
                                {
                                    MtELWrapper.WriteErrorToEventLog("Error in deserialization hold.", e);
                                    exSave = e;
                                }

                                // Unlike the sections around it, a gain ranging error is thrown at
                                // once. This skips embedding, SnP setups and the final exSave
                                // check, and the outer catch logs it again.
                                try
                                {
                                    ((Impl.GainRanging)targetChannel.CurrentApplication.GainRanging).InitializeFromClone(refChannel.CurrentApplication.GainRanging);
                                }
                                catch (Exception ex)
                                {
                                    MtELWrapper.WriteErrorToEventLog("Error in Deserialize GainRanging", ex);
                                    throw ex;
                                }

                                try
                                {
                                    // The embedding and de-embedding state is cloned only when the
                                    // target channel has that object. Any failure is thrown at
                                    // once.
                                    if (targetChannel.TransmisionReflection.EmbeddingDeembedding != null)
                                    {
                                        ((VallaLio.Impl.PostProcessing.EmbeddingDeembedding)targetChannel.TransmisionReflection.EmbeddingDeembedding).InitializeFromClone(refChannel.TransmisionReflection.EmbeddingDeembedding);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MtELWrapper.WriteErrorToEventLog("Error in Deserialize EmbeddingDeembedding", ex);
                                    throw ex;
                                }

                                {
                                    try
                                    {
                                        SnPSetups refSnPSetups = (SnPSetups)refChannel.CurrentApplication.SnPSetups;
                                        SnPSetups targetSnPSetups = (SnPSetups)targetChannel.CurrentApplication.SnPSetups;
                                        if (refSnPSetups != null && targetSnPSetups != null)
                                        {
                                            targetSnPSetups.InitializeFromClone(refSnPSetups);
                                        }
                                    }
                                    catch (System.Exception e)
                                    {
                                        MtELWrapper.WriteErrorToEventLog("Error in deserialization SnPSetups.", e);
                                        exSave = e;
                                    }

                                    // Only the last stored error is thrown; errors stored earlier
                                    // in this method are overwritten and appear only in the event
                                    // log.
                                    if (exSave != null)
                                    {
                                        throw exSave;
                                    }
                                }
                            }
                            
                        }
                    }
                }
           }
           catch (System.Exception e)
           {
                // The channel number is added to the log entry, and the error is rethrown, which
                // also skips DeSerializeSingleChannelLimit.
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization channel: " + targetChannel.ChannelNumber.ToString() + " ", e);
                throw e;
           }

            DeSerializeSingleChannelLimit(targetChannel);
        }

        /// <summary>
        /// Applies the recalled application type and its dependent settings to the target. When
        /// ReceiverOffset_007 is available, it first clones multiple-source control and internal
        /// source settings when both sides have them, and the test set when the recalled
        /// application is S_MIXER. It then sets AppConfigType and finishes with
        /// AssignFrequencyRange. Each step's error is logged and stored in the caller's exSave
        /// through the ref parameter, and the next step still runs.
        /// </summary>
        private static void setApplicationType(IChannel refChannel, IChannel targetChannel, ref Exception exSave, ObneTec.ISystemConfiguration sysConfig)
        {
            try
            {
                if (sysConfig.OptionsAvailable.ReceiverOffset_007)
                {
                    ObneTec.IMultipleSourceControl refMulSrc = refChannel.CurrentApplication.MultipleSource;
                    ObneTec.IMultipleSourceControl targetMulSrc = targetChannel.CurrentApplication.MultipleSource;
                    // A null interface value casts to null, so the null test after the casts still
                    // skips the clone when either side has no multiple-source control.
                    MultipleSourceControl mulSrcCtrl = (MultipleSourceControl) refMulSrc;
                    MultipleSourceControl tarmulSrcCtrl = (MultipleSourceControl) targetMulSrc;
                    if (mulSrcCtrl != null && tarmulSrcCtrl != null)
                    {
                        tarmulSrcCtrl.InitializeFromClone(mulSrcCtrl);
                    }
                    
                    ObneTec.IInternalSrcChanConfigCollection refIntSrc = refChannel.InternalSrcControl;
                    ObneTec.IInternalSrcChanConfigCollection tarIntSrc = targetChannel.InternalSrcControl;
                    InternalSrcChanConfigCollection refIntSortedSrc = (InternalSrcChanConfigCollection)refIntSrc;
                    InternalSrcChanConfigCollection tarIntSortedSrc = (InternalSrcChanConfigCollection)tarIntSrc;

                    if (refIntSrc != null && tarIntSrc != null)
                    {
                        tarIntSortedSrc.InitializeFromClone(refIntSortedSrc);
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in deserializing multiple src.", e);
                exSave = e;
            }

            try
            {
                if (sysConfig.OptionsAvailable.ReceiverOffset_007)
                {
                    if (refChannel.CurrentApplication.AppConfigType == ObneTec.MTEnum.AppConfigType.S_MIXER)
                    {
                        TestSetControl refTestSet = (TestSetControl)refChannel.CurrentApplication.TestSet;
                        TestSetControl tarTestSet = (TestSetControl)targetChannel.CurrentApplication.TestSet;
                        tarTestSet.InitializeFromClone(refTestSet);
                    }
                    
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in deserializing test set.", e);
                exSave = e;
            }

            try
            {
                targetChannel.CurrentApplication.AppConfigType = refChannel.CurrentApplication.AppConfigType;
            }
            catch (System.Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in setting appconfig type", e);
                exSave = e;
            }

            // The frequency range is assigned after AppConfigType, so the target's MinFreqAllow
            // and MaxFreqAllow are the limits of the new application.
            exSave = AssignFrequencyRange(refChannel, targetChannel, exSave);
        }

        /// <summary>
        /// Returns true only when the sweep type is S_SLICE or S_XVERSUS_Y and the application is
        /// S_IMD. For example, S_SLICE with S_PARAMS returns false.
        /// </summary>
        private static bool needSetApplicationBeforeSweepType(MTEnum.SweepTypeEnum sweepType, MTEnum.AppConfigType appType)
        {
            if (sweepType == MTEnum.SweepTypeEnum.S_SLICE || sweepType == MTEnum.SweepTypeEnum.S_XVERSUS_Y)
            {
                if (appType == MTEnum.AppConfigType.S_IMD)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies start and stop frequency, point count and CW settings from the recalled channel.
        /// It first clamps the range into the target's allowed limits and keeps stop above start.
        /// It returns exSave unchanged, or the new error if this step fails.
        /// </summary>
        private static Exception AssignFrequencyRange(IChannel refChannel, IChannel targetChannel, Exception exSave)
        {
            try
            {
                double tempStartFreq = refChannel.TransmisionReflection.LinearFrequencySweep.Frequency.StartFreq;
                double tempStopFreq = refChannel.TransmisionReflection.LinearFrequencySweep.Frequency.StopFreq;

                // Example with limits 10 to 100: recalled 5 to 8 gives start 10, then stop 8 is
                // below start, so stop becomes 20. Recalled 150 to 200 keeps start 150, then stop
                // becomes 100, so start becomes 90. Both pairs end inside the limits with a gap of
                // 10 when a clamp forced one.
                if (tempStartFreq < targetChannel.MinFreqAllow)
                {
                    tempStartFreq = targetChannel.MinFreqAllow;
                    if (tempStopFreq < tempStartFreq)
                    {
                        tempStopFreq = tempStartFreq + 10;
                    }
                }

                if (tempStopFreq > targetChannel.MaxFreqAllow)
                {
                    tempStopFreq = targetChannel.MaxFreqAllow;
                    if (tempStartFreq > tempStopFreq)
                    {
                        tempStartFreq = tempStopFreq - 10;
                    }
                }

                
                targetChannel.TransmisionReflection.LinearFrequencySweep.Frequency.ConfigureStartStopFreq(tempStartFreq, tempStopFreq);
                targetChannel.TransmisionReflection.LinearFrequencySweep.Frequency.NumPoints = refChannel.TransmisionReflection.LinearFrequencySweep.Frequency.NumPoints;

                //CW Mode
                targetChannel.TransmisionReflection.LinearFrequencySweep.CwMode.IsCwOn = refChannel.TransmisionReflection.LinearFrequencySweep.CwMode.IsCwOn;

                double cwFreq = refChannel.TransmisionReflection.LinearFrequencySweep.CwMode.CwFrequency;

                // The recalled CW frequency is applied only when it lies strictly inside the
                // allowed limits. A value equal to a limit, or outside the limits, leaves the
                // target's CW frequency as it was, and an error while setting it is ignored.
                if (cwFreq < targetChannel.MaxFreqAllow && cwFreq > targetChannel.MinFreqAllow)
                {
                    try
                    {
                        targetChannel.TransmisionReflection.LinearFrequencySweep.CwMode.CwFrequency = refChannel.TransmisionReflection.LinearFrequencySweep.CwMode.CwFrequency;
                    }
                    catch (Exception)
                    {
                    }
                    
                }
                targetChannel.TransmisionReflection.LinearFrequencySweep.CwMode.NumPoints = refChannel.TransmisionReflection.LinearFrequencySweep.CwMode.NumPoints;
                
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in deserializing frequency related items.", e);
                exSave = e;
            }

            return exSave;
        }

        /// <summary>
        /// Recalls one channel without calibration coefficients (includeCoeff false). The catch
        /// rethrows only VNASystemException, but any other exception also propagates since it is
        /// not caught here.
        /// </summary>
        public static void DeserializeSingleChannelFrontPanelSetup(string workingPath, string entireFilePath, ObneTec.IChannel channel, ObneTec.ISystemControl sysCtrl)
        {
            try
            {
                DeserializeSingleChannel(workingPath, entireFilePath, channel, false, sysCtrl);
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Recalls one channel together with its calibration coefficients (includeCoeff true).
        /// </summary>
        public static void DeserializeSingleChannelFrontPanelAndCalSetup(string workingPath, string entireFilePath, ObneTec.IChannel channel, ObneTec.ISystemControl sysCtrl)
        {
            try
            {
                DeserializeSingleChannel(workingPath, entireFilePath, channel, true, sysCtrl);
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Deletes every file in workingPath whose full path, in upper case, contains "CH1_PORT".
        /// This covers power calibration files whose names hold that text, whichever channel is
        /// being recalled. Subfolders are not searched.
        /// </summary>
        public static void DeletePowerCalFilesFromSerializationFolder(string workingPath)
        {
            string[] allfiles = System.IO.Directory.GetFiles(workingPath);
            foreach (string filename in allfiles)
            {
                if (filename.ToUpper().Contains("CH1_PORT"))
                {
                    System.IO.File.Delete(filename); 
                }
            }
        }

        /// <summary>
        /// Reads the channel saved at path and checks its version. ch is assigned before any check,
        /// so the caller gets the recalled channel even when this returns false. The method throws
        /// for a different instrument type and otherwise returns the IsValidVersion result, with
        /// the 100K mismatch passed back through incompatiableMode.
        /// </summary>
        private static bool ValidateChannelVersion(ObneTec.MTEnum.ChannelEnum chanNum, string path, string currentVersion, ref bool incompatiableMode, out Channel ch)
        {
            bool retVal = false;
            // The serializer is named after the channel enum, but FromStream is given the explicit
            // path, so the archive's "Ch.xml" is read whatever the channel number is.
            BinarySerializer<VallaLio.Impl.Channel> tempBsChannelObj = new BinarySerializer<VallaLio.Impl.Channel>(chanNum.ToString());
            ch = tempBsChannelObj.FromStream(path);

            IVersionBreakDown current = new VersionBreakDown();
            IVersionBreakDown recalled = new VersionBreakDown();
            IVersionBreakDown lastCompatible = new VersionBreakDown();

            HelperFunctions.TruncateVersionNum(ch.VersionNum, ch.Is100KSetup, recalled, ch.InstrumentType);
            HelperFunctions.TruncateVersionNum("2.0.0f1", IntMTConstants.Is100KSetup, current, ObneTec.MTEnum.InstrumentType.AC7050);
            HelperFunctions.TruncateVersionNum("1.0.0", IntMTConstants.Is100KSetup, lastCompatible, ObneTec.MTEnum.InstrumentType.AC7050);

            if (ch.InstrumentType != ObneTec.MTEnum.InstrumentType.AC7050)
            {
                retVal = false;
                VNAException.VNASystemException newEx = new VNAException.VNASystemException(VNAException.ExceptionEnum.InCompatibleVersion, "Version recalled is not compatible." +
                    "  Attempting to load setup from a different instrument type.", "Incompatible version.");
                throw newEx;
            }
            else if (IsValidVersion(current, recalled, lastCompatible, ref incompatiableMode))
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Recalls one channel from a setup archive. It unpacks the archive into the temp folder,
        /// validates the stored channel's version, and copies the stored files into workingPath
        /// under this channel's number. On NIVNAModel.AC7050 with coefficients, it also installs
        /// power calibration files. It then restores the system control, the RF calibrator, the
        /// channel, the receiver calibration and the markers. The finally block always re-links the
        /// trace limit controllers and clears the temp folder.
        /// </summary>
        private static void DeserializeSingleChannel(string workingPath, string entireFilePath, ObneTec.IChannel channel, bool includeCoeff, ObneTec.ISystemControl sysCtrl)
        {
            string tempZipPath = VallaLio.IntMTConstants.TempZipFiles;
            Channel refChannel = null;

            try
            {                                
                if (System.IO.File.Exists(entireFilePath))
                {
                    // Clearing first keeps files from an earlier archive from being mistaken for
                    // parts of this one.
                    DeleteAllFilesInDirectory(tempZipPath);
                    ZipWrap.UnzipFiles(entireFilePath, tempZipPath);

                    // These two lists run in parallel: entry i of the temp list (with the fixed
                    // "Ch" prefix used inside the archive) is copied to entry i of the original
                    // list (with this channel's number as prefix). Every Add to one list is
                    // matched by an Add to the other, in the same order and under the same model
                    // conditions.
                    List<string> lsTempZipFilesFullPath = new List<string>();
                    List<string> lsOrigFilesFullPath = new List<string>();

                    string relativeName = ((ObneTec.IChannel)channel).ChannelNumber.ToString();
                    lsOrigFilesFullPath.Add(workingPath + relativeName + ".xml");
                    lsOrigFilesFullPath.Add(workingPath + relativeName + "Marker.xml");

                    if (sysCtrl.NIVNAModel == NIVNAModel.AC7050)
                    {
                        lsOrigFilesFullPath.Add(workingPath + relativeName + "RCVRCal.xml");
                    }
                    lsOrigFilesFullPath.Add(workingPath + relativeName + "RFCalibrator.xml");
                    lsOrigFilesFullPath.Add(workingPath + relativeName + "Limit.xml");

                    lsTempZipFilesFullPath.Add(tempZipPath + "\\Ch.xml");
                    lsTempZipFilesFullPath.Add(tempZipPath + "\\ChMarker.xml");

                    if (sysCtrl.NIVNAModel == NIVNAModel.AC7050)
                    {
                        lsTempZipFilesFullPath.Add(tempZipPath + "\\ChRCVRCal.xml");
                    }
                    lsTempZipFilesFullPath.Add(tempZipPath + "\\ChRFCalibrator.xml");
                    lsTempZipFilesFullPath.Add(tempZipPath + "\\ChLimit.xml");

                    string qDataAddReducedRelativePath = workingPath + relativeName + "QData.xml";
                    SystemPath sysPath = (SystemPath)sysCtrl.SystemPath;
                    string linearPowerCalParentPath = sysPath.DependenciesFolderPath + "\\" + "LinearPowerCal";
                    string flatPowerParentFolder = sysPath.DependenciesFolderPath + "\\" + "FlatPowerCal";
                    bool flatnessExist = false;
                    bool linearExist = false;
                    ObneTec.IFlatTestPortCalControl flatPowerCalCtrl = sysCtrl.Diagnostics.HardwareCal.FlatTestPortCalCtrl;
                    ObneTec.ILinearPowerCalControl linearPowerCalCtrl = sysCtrl.Diagnostics.HardwareCal.LinearPowerCalCtrl;

                    bool isQDataExist = false;
                    // QData is copied only if the archive holds it. isQDataExist records whether
                    // it did, so a stale QData file in workingPath can be removed after the copy.
                    if (sysCtrl.NIVNAModel == NIVNAModel.AC7050 || sysCtrl.NIVNAModel == NIVNAModel.AC7700)
                    {
                        if (System.IO.File.Exists(tempZipPath + "\\ChQData.xml"))
                        {
                            lsOrigFilesFullPath.Add(qDataAddReducedRelativePath);
                            lsTempZipFilesFullPath.Add(tempZipPath + "\\ChQData.xml");
                            isQDataExist = true;
                        }
                    }

                    if (sysCtrl.NIVNAModel == NIVNAModel.AC7050)
                    {
                        if (includeCoeff)
                        {

                            // Covers the first two port enum values only. For each port, flatness
                            // and linear power cal files are queued when present, and
                            // flatnessExist and linearExist record whether any were found.
                            for (int i = 0; i < 2; i++)
                            {
                                string relativePowerCalPath = "_" + System.Convert.ToString((ObneTec.MTEnum.PortNumberEnum)i) + "FlatnessCal.xml";
                                string targetRelativePowerCalPath = relativeName + relativePowerCalPath;

                                //1.1db flatness
                                if (System.IO.File.Exists(tempZipPath + "\\Ch" + relativePowerCalPath))
                                {
                                    lsOrigFilesFullPath.Add(workingPath + targetRelativePowerCalPath);
                                    lsTempZipFilesFullPath.Add(tempZipPath + "\\Ch" + relativePowerCalPath);
                                    flatnessExist = true;
                                }

                                //Linear Cal
                                string relativePortLinearPath = "_" + System.Convert.ToString((ObneTec.MTEnum.PortNumberEnum)i) + "LinearCal.xml";
                                string targetRelativePortLinearPath = relativeName + relativePortLinearPath;
                                if (System.IO.File.Exists(tempZipPath + "\\Ch" + relativePortLinearPath))
                                {
                                    lsOrigFilesFullPath.Add(workingPath + targetRelativePortLinearPath);
                                    lsTempZipFilesFullPath.Add(tempZipPath + "\\Ch" + relativePortLinearPath);
                                    linearExist = true;
                                }
                            }
                        }
                    }

                    string recalledChannelFullPath = tempZipPath + "\\Ch.xml";

                    bool incompatiableMode = false;
                    try
                    {
                        //No need to validate system control in preset mode (power up included)
                        if (ValidateChannelVersion(channel.ChannelNumber, recalledChannelFullPath, "2.0.0f1", ref incompatiableMode, out refChannel))
                        {
                            if (incompatiableMode == true)
                            {
                                VNAException.VNASystemException newEx = new VNAException.VNASystemException(VNAException.ExceptionEnum.InCompatibleVersion, "Version recalled is not compatible,version recalled has different Max. Num of Points Allowed than that supported by this version.", "Incompatible version.");
                                throw newEx;
                            }

                            // Old power cal files are removed before the copy, so files that are
                            // missing from this archive do not survive from an earlier recall.
                            DeletePowerCalFilesFromSerializationFolder(workingPath);

                            for (int i = 0; i < lsTempZipFilesFullPath.Count; i++)
                            {
                                CopyFile(lsTempZipFilesFullPath[i], lsOrigFilesFullPath[i]);
                            }

                            // When the archive had no QData, a QData file left in workingPath for
                            // this channel is deleted, so it will not be loaded with this setup.
                            if (sysCtrl.NIVNAModel == NIVNAModel.AC7050 || sysCtrl.NIVNAModel == NIVNAModel.AC7700)
                            {
                                if (!isQDataExist)
                                {
                                    if (System.IO.File.Exists(qDataAddReducedRelativePath) == true)
                                    {
                                        System.IO.File.Delete(qDataAddReducedRelativePath);
                                    }
                                }
                            }


                            if (sysCtrl.NIVNAModel == NIVNAModel.AC7050)
                            {
                                if (includeCoeff)
                                {
                                    if (flatnessExist)
                                    {
                                        // The dependency folders are created before the copies
                                        // below, and the DSP send flag is raised only for the
                                        // kinds of power cal file found in the archive.
                                        MakeSurePathExists(sysPath.DependenciesFolderPath);
                                        MakeSurePathExists(flatPowerParentFolder);

                                        ((Impl.TransmisionReflection)channel.CurrentApplication).AppActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSendAllFlatnessCalCoefficient);
                                    }

                                    if (linearExist)
                                    {
                                        MakeSurePathExists(sysPath.DependenciesFolderPath);
                                        MakeSurePathExists(linearPowerCalParentPath);

                                        ((Impl.TransmisionReflection)channel.CurrentApplication).AppActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSendAllLinearCalCoefficient);
                                    }

                                    ((SystemControl)sysCtrl).ResetPowerCal(channel.ChannelNumber);
                                    
                                    // For both ports, the sent flags are cleared so the
                                    // coefficients are sent again. Each power cal file present in
                                    // workingPath is copied to its dependency folder, and the
                                    // matching port power is marked as having that calibration.
                                    // UpdateDspConfigVariables runs once, after both ports.
                                    for (int j = 0; j < 2; j++)
                                    {
                                        ((FlatTestPortCalControl)flatPowerCalCtrl).IsAlreadySent[(int)channel.ChannelNumber, j] = false;
                                        ((LinearPowerCalControl)linearPowerCalCtrl).IsAlreadySent[(int)channel.ChannelNumber, j] = false;
                                        string relativePowerCalPath = "_" + System.Convert.ToString((ObneTec.MTEnum.PortNumberEnum)j) + "FlatnessCal.xml";
                                        string targetRelativePowerCalPath = relativeName + relativePowerCalPath;

                                        if (System.IO.File.Exists(workingPath + targetRelativePowerCalPath))
                                        {
                                            CopyFile(workingPath + targetRelativePowerCalPath, flatPowerParentFolder + "\\" + targetRelativePowerCalPath);
                                            ((PortPower)channel.CurrentApplication.AppAccessPoint.LinearFrequencySweep.PortPowerCollection[(ObneTec.MTEnum.PortNumberEnum)j]).SetFlatnessCalExistFlag(true);
                                        }

                                        //Linear Cal Power
                                        string relativePortLinearPath = "_" + System.Convert.ToString((ObneTec.MTEnum.PortNumberEnum)j) + "LinearCal.xml";
                                        string targetRelativePortLinearPath = relativeName + relativePortLinearPath;
                                        if (System.IO.File.Exists(workingPath + targetRelativePortLinearPath))
                                        {
                                            CopyFile(workingPath + targetRelativePortLinearPath, linearPowerCalParentPath + "\\" + targetRelativePortLinearPath);
                                            ((PowerSweepPortPower)channel.CurrentApplication.AppAccessPoint.LinearPowerSweep.PowerSweepPortPowerCollection[(ObneTec.MTEnum.PortNumberEnum)j]).SetLinearCalExistFlag(true);
                                        }
                                    }

                                    ((SystemControl)sysCtrl).UpdateDspConfigVariables();
                                }
                            }
                        }
                        else
                        {
                            VNAException.VNASystemException newEx = new VNAException.VNASystemException(VNAException.ExceptionEnum.InCompatibleVersion, "Version recalled is not compatible,version recalled is newer than that supported by this version.", "Incompatible version.");
                            throw newEx;
                        }
                    }
                    catch (VNAException.VNASystemException ex)
                    {
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                else
                {
                    // A missing archive path ends the recall here, before any file or object has
                    // been changed.
                    VNAException.VNASystemException newEx = new VNAException.VNASystemException(VNAException.ExceptionEnum.FILE_NOT_VALID, "File not valid or not exist.", "Invalid File Path.");
                    throw newEx;                    
                }

                SystemControl temporarySysCtrl;
                try
                {
                    // A system control stored with the channel is applied to the live one with a
                    // fixed port count of 2. An error here is logged only, and the channel recall
                    // continues.
                    temporarySysCtrl = refChannel.SysCtrl;
                    if (temporarySysCtrl != null)
                    {
                        //Recall2Ports should never happen as SystemControl file in a setup will not signal "2" ports because setup is being saved from instrument
                        ((SystemControl)sysCtrl).InitializeFromClone(temporarySysCtrl, 2);
                    }
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in System deserialization.", e);
                }

                string relativeName2 = channel.ChannelNumber.ToString() + "RFCalibrator";
                VallaLio.Impl.PostProcessing.RFCalibrator rf = (VallaLio.Impl.PostProcessing.RFCalibrator)channel.TransmisionReflection.RFCalibrator;
                BinarySerializer<VallaLio.Impl.PostProcessing.RFCalibrator> bs = new BinarySerializer<VallaLio.Impl.PostProcessing.RFCalibrator>(relativeName2);
                // The calibrator is read before the RF step and kept as refRf, because the same
                // object is passed again to AssignSerializationParam after the channel has been
                // restored.
                VallaLio.Impl.PostProcessing.RFCalibrator refRf = bs.FromStream();

                // Correction is turned off before the calibrator is replaced, so the old
                // calibration is not left applied to the new setup.
                if (channel.TransmisionReflection.RFCalibrator.CalStatus)
                {
                    channel.TransmisionReflection.RFCalibrator.CalStatus = false;
                }

                //Cal should succeed even channel deserialization not success
                try
                {                                        
                    if (bs.IsFileExit())
                    {
                        DeserializeChannelRFCalibrator(refRf, rf, includeCoeff, sysCtrl);                        
                    }
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in deserialization of RFCalibrator.", e);
                }

                // The channel is restored after the calibrator. The recalled serialization
                // parameters are then applied again, and the cal setup is recalled with false. CW
                // on/off and CW frequency are then forced back to the recalled values in case the
                // cal recall changed them. Only a SYSTEM_NUM_PORTS_CHANGE_ERROR escapes this
                // block; other errors are logged.
                try
                {
                    //Channel
                    DeserializeChannel(refChannel, channel);

                    

                    if (bs != null)
                    {
                        rf.AssignSerializationParam(refRf, includeCoeff);
                        if (rf.CalExist)
                        {
                            rf.RecallCalSetup(false);

                            // Each CW property is written only when it differs, to avoid an extra
                            // set of a value that is already equal.
                            if (((IApplication)refChannel.TransmisionReflection).LinearFrequencySweep.CwMode.IsCwOn != ((IApplication)channel.TransmisionReflection).LinearFrequencySweep.CwMode.IsCwOn)
                            {
                                ((IApplication)channel.TransmisionReflection).LinearFrequencySweep.CwMode.IsCwOn = ((IApplication)refChannel.TransmisionReflection).LinearFrequencySweep.CwMode.IsCwOn;
                            }

                            if (((IApplication)refChannel.TransmisionReflection).LinearFrequencySweep.CwMode.CwFrequency != ((IApplication)channel.TransmisionReflection).LinearFrequencySweep.CwMode.CwFrequency)
                            {
                                ((IApplication)channel.TransmisionReflection).LinearFrequencySweep.CwMode.CwFrequency = ((IApplication)refChannel.TransmisionReflection).LinearFrequencySweep.CwMode.CwFrequency;                              
                            }
                        }
                    }
                }
                catch (VNAException.VNASystemException ex)
                {
                    if (ex.ErrorCode == VNAException.ExceptionEnum.SYSTEM_NUM_PORTS_CHANGE_ERROR)
                    {
                        throw ex;
                    }
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in deserialization of channel.", e);
                }
                

                //RCVR Cal
                if (sysCtrl.NIVNAModel == NIVNAModel.AC7050)
                {
                    try
                    {
                        string relativeName4 = channel.ChannelNumber.ToString() + "RCVRCal";
                        VallaLio.Impl.PostProcessing.RcvrCalModule rc = (VallaLio.Impl.PostProcessing.RcvrCalModule)channel.TransmisionReflection.RcvrCalModule;
                        BinarySerializer<VallaLio.Impl.PostProcessing.RcvrCalModule> bs4 = new BinarySerializer<VallaLio.Impl.PostProcessing.RcvrCalModule>(relativeName4);
                        if (bs4.IsFileExit())
                        {
                            DeserializeChannelRcvrCal(bs4, rc);
                        }
                    }
                    catch (Exception e)
                    {
                        MtELWrapper.WriteErrorToEventLog("Error in deserialization of Rcvr Cal.", e);
                    }
                }

                //Markers
                try
                {
                    string markerFileName = channel.ChannelNumber.ToString() + "Marker";
                    BinarySerializer<ChanMarker> bsChanMarker = new BinarySerializer<ChanMarker>(markerFileName);
                    if (bsChanMarker.IsFileExit())
                    {
                        ChanMarker refChanMarker = bsChanMarker.FromStream();

                        channel.CurrentApplication.Markers.DisplayMarkerAndReadout = refChanMarker.DisplayMarkerAndReadout;
                        ITraceCollection traceCollection = ((ApplicationBase)channel.CurrentApplication).TraceCollection;
                        // Here the upper trace key starts at 11 for every model except
                        // NIVNAModel.AC7700, which uses 3. The loop includes that key, as in
                        // DeserializeChannelMarkers.
                        int maxTrace = 11;
                        if (sysCtrl.NIVNAModel == NIVNAModel.AC7050)
                        {
                            maxTrace = 11;
                        }
                        else if (sysCtrl.NIVNAModel == NIVNAModel.AC7700)
                        {
                            maxTrace = 3;
                        }

                        for (MTEnum.TraceEnum traceEnumKey = MTEnum.TraceEnum.AC_EMPTY; traceEnumKey <= (MTEnum.TraceEnum)maxTrace; traceEnumKey++)
                        {
                            ((Impl.MarkerCollection)traceCollection[traceEnumKey].MarkerCollection).CloneCollection((Impl.MarkerCollection)refChanMarker.MrkList[traceEnumKey], (IIChanMarker)channel.CurrentApplication.Markers, (IIParentTrace)traceCollection[traceEnumKey]);
                        }

                        channel.CurrentApplication.Markers.Couple = refChanMarker.Couple;
                    }
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in deserialization of Channel Markers.", e);
                }
            }
            catch (VNAException.VNASystemException e)
            {
                
               // VNASystemException errors, such as version or file errors, reach the caller
               // without a new log entry. Other errors are logged and rethrown.
               throw e;
                
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in deserialization DeserializeSingleChannel.", e);
                throw e;
            }
            finally
            {
                // Runs even after a failed recall. Each trace is set as both host and lower host
                // of its dual-trace limit controller and the limits are updated, so the limits
                // stay linked to the channel's current traces.
                TraceCollection targetTraceColl = (TraceCollection)channel.CurrentApplication.TraceCollection;
                foreach (Trace targetTrace in targetTraceColl)
                {
                    DualTraceLimitController targetDualTraceLC = (DualTraceLimitController)targetTrace.LimitController;
                    bool isDualTrace = IsDualTraceMode(targetTrace);
                    targetDualTraceLC.LowerHostTrace = targetTrace;
                    targetDualTraceLC.HostTrace = targetTrace;

                    targetDualTraceLC.UpdateLimits();
                }

                // Clears the unpacked archive so the next recall starts from an empty temp folder.
                DeleteAllFilesInDirectory(tempZipPath);
                
            }
        }

        /// <summary>
        /// Restores one channel from a serialized file and then deletes the file. If
        /// DeserializeChannel throws, the file is kept.
        /// </summary>
        public static void DeserializeChannelFile(string fileName, IChannel channel)
        {
            BinarySerializer<Channel> bsChannel = new BinarySerializer<Channel>(fileName);
            Channel refChannel = bsChannel.FromStream();
            DeserializeChannel(refChannel, channel);
            DeleteFile(fileName);
        }

        /// <summary>
        /// Only the channel layout is taken from the stored collection, and the file is deleted
        /// afterwards. Channel contents are not touched.
        /// </summary>
        public static void DeserializeChannelCollectionFile(string fileName, IChannelCollection ch)
        {
            BinarySerializer<ChannelCollection> bsChannelCollection = new BinarySerializer<ChannelCollection>(fileName);
            ChannelCollection refChannelCollection = bsChannelCollection.FromStream();
            ch.ChannelLayout = refChannelCollection.ChannelLayout;
            DeleteFile(fileName);
        }

        /// <summary>
        /// Overwrites any existing destination file. A missing source is logged, not thrown, so
        /// callers that copy lists of optional files keep going.
        /// </summary>
        public static void CopyFile(string srcfileNameFullPath, string toFileNameFullPath)
        {
            if (System.IO.File.Exists(srcfileNameFullPath))
            {
                System.IO.File.Copy(srcfileNameFullPath, toFileNameFullPath, true);
            }
            else
            {
                MtELWrapper.WriteErrorToEventLog("Issue occurs when trying to CopyFile in FilesHandler.cs");                
            }
            
        }

        public static void DeleteFile(string fileNameFullPath)
        {
            if (System.IO.File.Exists(fileNameFullPath) == true)
            {
                System.IO.File.Delete(fileNameFullPath);
            }
        }

        /// <summary>
        /// Deletes the files directly inside filePath, without subfolders, and clears the read-only
        /// attribute first, since File.Delete refuses read-only files. The first error is logged
        /// and stops the loop, so later files can remain.
        /// </summary>
        public static void DeleteAllFilesInDirectory(string filePath)
        {
            try
            {
                if (System.IO.Directory.Exists(filePath))
                {
                    foreach (string file in System.IO.Directory.GetFiles(filePath))
                    {
                        System.IO.FileAttributes attrs = System.IO.File.GetAttributes(file);
                        if((attrs & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                        {
                            System.IO.File.SetAttributes(file, System.IO.FileAttributes.Normal);
                        }
                        System.IO.File.Delete(file);
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception occured in DeleteAllFilesInDirectory.", e);
            }
        }

        /// <summary>
        /// Returns whether the folder exists afterwards. An empty string returns false without any
        /// check. A failed creation is swallowed, and the existence check in finally decides the
        /// result. A null path fails that check and also returns false.
        /// </summary>
        public static bool MakeSurePathExists(string path)
        {
            bool ret = false;
            if (path != "")
            {
                ret = System.IO.Directory.Exists(path);
                if (ret == false)
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }
                    catch 
                    {
                    }
                    finally
                    {
                        ret = System.IO.Directory.Exists(path);
                    }
                    
                }
            }

            return ret;
        }

        /// <summary>
        /// Same as the other overload, but deletes only files whose full path contains
        /// withSubString, using a case-sensitive match.
        /// </summary>
        public static void DeleteAllFilesInDirectory(string filePath, string withSubString)
        {
            try
            {
                if (System.IO.Directory.Exists(filePath))
                {
                    foreach (string file in System.IO.Directory.GetFiles(filePath))
                    {
                        if (file.Contains(withSubString))
                        {
                            System.IO.FileAttributes attrs = System.IO.File.GetAttributes(file);
                            if ((attrs & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                            {
                                System.IO.File.SetAttributes(file, System.IO.FileAttributes.Normal);
                            }
                            System.IO.File.Delete(file);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception occured in DeleteAllFilesInDirectory.", e);
            }
        }

        /// <summary>
        /// Recalls all channels with calibration coefficients. isPowerUp makes an incompatible
        /// system control file trigger a reset instead of a failure.
        /// </summary>
        public static void DeserializeAllChannelsFrontPanelAndCalSetup(string workingPath, string entireFilePath, bool isPowerUp, ObneTec.ISystemControl sysCtrl)
        {
            DeserializeAllChannelSetup(workingPath, entireFilePath, isPowerUp, true, sysCtrl);
        }

        public static void DeserializeAllChannelsFrontPanelSetup(string workingPath, string entireFilePath, bool isPowerUp, ObneTec.ISystemControl sysCtrl)
        {
            DeserializeAllChannelSetup(workingPath, entireFilePath, isPowerUp, false, sysCtrl);
        }

        /// <summary>
        /// Returns null when the file does not exist. Otherwise it returns whatever the serializer
        /// reads from that path.
        /// </summary>
        public static FactoryRcvrCalPortCollection GetFactoryRcvrCalPortCollection(string pathName)
        {
            if (CheckFileExist(pathName))
            {
                FactoryRcvrCalPortCollection f = null;

                BinarySerializer<FactoryRcvrCalPortCollection> bsFRCPC = new BinarySerializer<FactoryRcvrCalPortCollection>(pathName);
                f = bsFRCPC.FromStream(pathName);

                return f;
            }

            return null;
        }

        /// <summary>
        /// Returns null for a missing file, like GetFactoryRcvrCalPortCollection.
        /// </summary>
        public static VallaLio.Impl.PostProcessing.Calibration.RFCalCoefficientCollection GetRFCalCoefficient(string pathName)
        {
            if (CheckFileExist(pathName))
            {
                VallaLio.Impl.PostProcessing.Calibration.RFCalCoefficientCollection c = null;

                BinarySerializer<VallaLio.Impl.PostProcessing.Calibration.RFCalCoefficientCollection> bsCoeff = new BinarySerializer<VallaLio.Impl.PostProcessing.Calibration.RFCalCoefficientCollection>(pathName);
                c = bsCoeff.FromStream(pathName);
                return c;
            }

            return null;
        }

        /// <summary>
        /// Does not check that the file exists first, so a missing path is left to
        /// BinarySerializer.FromStream.
        /// </summary>
        public static VallaLio.Impl.PostProcessing.RFCalibrator GetRFCalibrator(string pathName)
        {
            VallaLio.Impl.PostProcessing.RFCalibrator r = null;

            BinarySerializer<VallaLio.Impl.PostProcessing.RFCalibrator> bsRFCal = new BinarySerializer<VallaLio.Impl.PostProcessing.RFCalibrator>(pathName);
            r = bsRFCal.FromStream(pathName);
            return r;
        }

        public static Channel GetChannel(string pathName)
        {
            Channel c = null;

            BinarySerializer<Channel> bsChannel = new BinarySerializer<Channel>(pathName);
            c = bsChannel.FromStream(pathName);
            
            return c;
        }

        public static bool CheckFileExist(string pathName)
        {
            if (System.IO.File.Exists(pathName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing when the source archive is missing, so callers get no sign that nothing was
        /// unpacked.
        /// </summary>
        public static void UnzipToPredefineFolder(string srcFile, string dstFile)
        {
            if (System.IO.File.Exists(srcFile))
            {
                ZipWrap.UnzipFiles(srcFile, dstFile);
            }
        }

        /// <summary>
        /// Recalls the whole setup. It unpacks the archive into workingPath and checks or saves the
        /// system control. If there is no configuration or a reset is needed, it presets and
        /// re-serializes the defaults. Otherwise it restores the channels from the configuration in
        /// this order: freq limits, RF cal, receiver cal, channels, limits, markers, active
        /// channel. Errors from these steps are kept in exSave, and the last one is thrown at the
        /// end. The finally block re-links every channel's trace limit controllers.
        /// </summary>
        private static void DeserializeAllChannelSetup(string workingPath, string entireFilePath, bool isPowerUp, bool includeCoeff, ObneTec.ISystemControl sysCtrl)
        {
            // With no archive at entireFilePath, the recall uses whatever files are already in
            // workingPath.
            if (System.IO.File.Exists(entireFilePath))
            {
                ZipWrap.UnzipFiles(entireFilePath, workingPath);
            }

            bool needReset = false;
            SystemControl temporarySystemControl;

            temporarySystemControl = (SystemControl)sysCtrl;
            VallaLio.Impl.ActionClass.SystemAction sysAction = (VallaLio.Impl.ActionClass.SystemAction)temporarySystemControl.ActionClass;

            SystemConfigurationManager sysConfigMgr = new SystemConfigurationManager();
            ObneTec.IChannelCollection sysCtrlChannelCollection = sysCtrl.ChannelCollection;

            ObneTec.IChannelCollection refChannelCollection;
            List<BinarySerializer<VallaLio.Impl.PostProcessing.RFCalibrator>> calSerializerList = null;
            Exception exSave = null;
            

            try
            {
                sysCtrlChannelCollection = sysCtrl.ChannelCollection;
                // If no SystemControl file exists, the live system control is saved first, so
                // later steps can rely on that file existing.
                if (!sysConfigMgr.IsSystemConfigFileExist("SystemControl"))
                {
                    sysConfigMgr.SaveSystemControl(sysCtrl);
                }
                else
                {
                    try
                    {
                        //2.0.0 checks should only be for Channel alone.  System Control is bypassed if it is mismatch.
                        //1. release number must be smaller than current release number
                        DeserializeSystem(2, sysConfigMgr, sysCtrl);
                    }
                    catch (VNAException.VNASystemException e)
                    {
                        // During power-up, an incompatible system control file leads to a preset
                        // and re-save below. At any other time the error is thrown.
                        if (e.ErrorCode == VNAException.ExceptionEnum.InCompatibleVersion && isPowerUp == true)
                        {
                            needReset = true;
                        }
                        else
                        {
                            throw e;
                        }
                    }
                }

                if (isPowerUp)
                {
                    // During power-up, the self-test flag is the inverse of the DutAut hold
                    // condition.
                    if (sysCtrl.HoldSetup.HoldCondition.DutAut == false)
                    {
                        sysAction.InPwrUpSelfTest = true;
                    }
                    else
                    {
                        sysAction.InPwrUpSelfTest = false;
                    }
                }

                // This branch rebuilds the saved state from a preset: system control, all
                // channels, and, on NIVNAModel.AC7050, each channel's receiver calibration. It
                // then zips the serialization folder into the last-setup file and copies it to
                // both the default and preset setup paths. The zip and copies run only when
                // workingPath exists.
                if (!sysConfigMgr.IsConfigurationFileExist() || needReset == true)
                {
                    sysCtrl.Preset();
                    //Dangerous. Will overlap a good setup with bad setup.
                    SystemConfigurationManager.SerializeSystemControl("", temporarySystemControl);
                    ((SystemControl)sysCtrl).StateController.SerializeAllChannels("");
                    if (sysCtrl.NIVNAModel == NIVNAModel.AC7050)
                    {
                        foreach (IChannel channel in sysCtrlChannelCollection)
                        {
                            ((VallaLio.Impl.PostProcessing.RcvrCalModule)((IApplication)channel.TransmisionReflection).RcvrCalModule).SerializeRcvrCal();
                        }
                    }
                    if (System.IO.Directory.Exists(workingPath))
                    {
                        string lastSetupFilePath = VallaLio.IntMTConstants.LastSetupFilePath;
                        ZipWrap.ZipFiles(sysCtrl.SystemPath.SerializationPath, lastSetupFilePath);
                        CopyFile(lastSetupFilePath, VallaLio.IntMTConstants.DefaultSetupFilePath);
                        CopyFile(IntMTConstants.DefaultSetupFilePath, IntMTConstants.PresetSetupFilePath);                        
                    }
                }
                else
                {
                    try
                    {
                        refChannelCollection = sysConfigMgr.RecallAllChannels();

                        // The layout is applied before any channel is restored, so the live
                        // collection has the saved arrangement when channels are paired by
                        // position below.
                        sysCtrlChannelCollection.ChannelLayout = refChannelCollection.ChannelLayout;
                        MTEnum.ChannelEnum chanNumKey = refChannelCollection.ActiveChannelNumber;
                        IChannel temp = refChannelCollection[chanNumKey];

                        foreach (IChannel refChannel in sysCtrlChannelCollection)
                        {
                            // In preset state with an S_PARAMETER or USER preset, every live
                            // channel is forced to S_PARAMS with a LINEAR_FREQUENCY sweep before
                            // the recalled settings are applied.
                            if (((SystemControl)sysCtrl).IsInPresetState)
                            {
                                if (sysCtrl.PresetSetting.Type == MTEnum.PresetSetupEnum.S_PARAMETER || sysCtrl.PresetSetting.Type == MTEnum.PresetSetupEnum.USER)
                                {
                                    if (refChannel.CurrentApplication.AppConfigType != MTEnum.AppConfigType.S_PARAMS)
                                    {
                                        refChannel.CurrentApplication.AppConfigType = MTEnum.AppConfigType.S_PARAMS;
                                    }

                                    if (refChannel.CurrentApplication.SweepType != MTEnum.SweepTypeEnum.LINEAR_FREQUENCY)
                                    {
                                        refChannel.CurrentApplication.SweepType = MTEnum.SweepTypeEnum.LINEAR_FREQUENCY;
                                    }
                                }
                            }


                        }

                        try
                        {
                            //If channel port power exceeds system power range, 
                            //recall will fail because Port Power constructor will throw exception               
                            foreach (VallaLio.Impl.ActionClass.ChannelActions chanAction in ((SystemControl)sysCtrl).ActionCollectionInstance.ChannelActionsList)
                            {
                                try
                                {
                                    //Adjust channel to orig settings before reset to correct params info when test set is preset first.
                                    if (((SystemControl)sysCtrl).IsInPresetState)
                                    {
                                        if (sysCtrl.PresetSetting.Type == MTEnum.PresetSetupEnum.S_PARAMETER || ((SystemControl)sysCtrl).PresetSetting.Type == MTEnum.PresetSetupEnum.USER)
                                        {
                                            chanAction.ActiveAppActionObj.AdjustFreqs(((SystemConfiguration)((SystemControl)sysCtrl).Configuration).GetLowSrcFreq(), ((SystemConfiguration)((SystemControl)sysCtrl).Configuration).GetHighSrcFreq(), ((SystemConfiguration)((SystemControl)sysCtrl).Configuration).GetLowSrcFreqFudge(), ((SystemConfiguration)((SystemControl)sysCtrl).Configuration).GetHighSrcFreqFudge());
                                        }
                                        else
                                        {
                                            chanAction.ActiveAppActionObj.AdjustMinMaxFreqs(((SystemConfiguration)((SystemControl)sysCtrl).Configuration).GetLowSrcFreq(), ((SystemConfiguration)((SystemControl)sysCtrl).Configuration).GetHighSrcFreq(), ((SystemConfiguration)((SystemControl)sysCtrl).Configuration).GetLowSrcFreqFudge(), ((SystemConfiguration)((SystemControl)sysCtrl).Configuration).GetHighSrcFreqFudge());
                                        }
                                    }
                                    else
                                    {
                                        chanAction.ActiveAppActionObj.AdjustMinMaxFreqs(((SystemConfiguration)((SystemControl)sysCtrl).Configuration).GetLowSrcFreq(), ((SystemConfiguration)((SystemControl)sysCtrl).Configuration).GetHighSrcFreq(), ((SystemConfiguration)((SystemControl)sysCtrl).Configuration).GetLowSrcFreqFudge(), ((SystemConfiguration)((SystemControl)sysCtrl).Configuration).GetHighSrcFreqFudge());
                                    }
                                }
                                catch (Exception e)
                                {
                                    MtELWrapper.WriteErrorToEventLog("Exception caught when adustint Freq of DeserializeAllChannelSetup.", e);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            MtELWrapper.WriteErrorToEventLog("Exception caught in DeserializeAllchannelSetup.", e);
                        }
                        

                        //Process all Rf cal first and save the bs at each channel.
                        //Then process deserialize channel
                        {
                            try
                            {
                                calSerializerList = new List<BinarySerializer<VallaLio.Impl.PostProcessing.RFCalibrator>>();
                                // Each channel's RF serializer is collected into calSerializerList
                                // here, so the channel loop below can read the same calibrator
                                // file again once the channel has been restored.
                                DeserializeChannelsRFCalibrator(sysCtrlChannelCollection, refChannelCollection, includeCoeff, calSerializerList, sysCtrl);
                            }
                            catch (Exception e)
                            {
                                MtELWrapper.WriteErrorToEventLog("Error in deserialization of RFCalibrator.", e);
                                exSave = e;
                            }
                        }

                        //Rcvr Cal
                        try
                        {
                            DeserializeChannelsRcvrCal(sysCtrlChannelCollection, refChannelCollection);
                        }
                        catch (Exception e)
                        {
                            MtELWrapper.WriteErrorToEventLog("Error in deserialization of Rcvr Cal.", e);
                            exSave = e;
                        }


                        //Channels
                        try
                        {
                            MTEnum.ChannelEnum numKey3 = MTEnum.ChannelEnum.AC_EMPTY;
                            // Pairs recalled and target channels by position from AC_EMPTY. A
                            // failure in one channel stops the loop for the remaining channels and
                            // is stored in exSave.
                            foreach (IChannel refChannel in refChannelCollection)
                            {
                                IChannel targetChannel = sysCtrlChannelCollection[numKey3++];
                                DeserializeChannel(refChannel, targetChannel);
                                
                                if (targetChannel.TransmisionReflection.RFCalibrator.CalExist)
                                {
                                    BinarySerializer<VallaLio.Impl.PostProcessing.RFCalibrator> bs = null;
                                    if (calSerializerList != null)
                                    {
                                        // The list is indexed by the channel number, which matches
                                        // the walk order in which DeserializeChannelsRFCalibrator
                                        // added the serializers.
                                        bs = calSerializerList[(int)targetChannel.ChannelNumber];
                                    }
                                    if (bs != null)
                                    {
                                        
                                        VallaLio.Impl.PostProcessing.RFCalibrator targetRf = (VallaLio.Impl.PostProcessing.RFCalibrator)targetChannel.TransmisionReflection.RFCalibrator;
                                        VallaLio.Impl.PostProcessing.RFCalibrator refRf = bs.FromStream();

                                        // Here the serialization parameters are always applied
                                        // with coefficients included, whatever includeCoeff was,
                                        // and the cal setup is then recalled with false.
                                        targetRf.AssignSerializationParam(refRf, true);
                                        if (targetRf.CalExist)
                                        {
                                            targetRf.RecallCalSetup(false);
                                        }
                                    }
                                    else
                                    {
                                        // Without a serializer, the existing calibration's point
                                        // count becomes the sweep's last point count. It goes to
                                        // the power sweep for a LINEAR_POWER channel and to the
                                        // frequency sweep otherwise.
                                        if (targetChannel.CurrentApplication.SweepType == SweepTypeEnum.LINEAR_POWER)
                                        {

                                            ((Sweep.LinearPowerSweep)targetChannel.TransmisionReflection.LinearPowerSweep).LastNumPoints = targetChannel.TransmisionReflection.RFCalibrator.ExistingCal.CalPoints;
                                        }
                                        else
                                        {
                                            ((Sweep.FrequencySweep)((IApplication)targetChannel.TransmisionReflection).LinearFrequencySweep.Frequency).LastFrequencyNumPoints = targetChannel.TransmisionReflection.RFCalibrator.ExistingCal.CalPoints;                                            
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            MtELWrapper.WriteErrorToEventLog("Error in deserializing channels.", e);
                            exSave = e;
                        }

                        try
                        {
                            DeserializeChannelLimits(sysCtrlChannelCollection, refChannelCollection);
                        }
                        catch (Exception e)
                        {
                            MtELWrapper.WriteErrorToEventLog("Error in deserialization of channel limit.", e);
                            exSave = e;
                        }
                        

                        //Marker
                        try
                        {
                            DeserializeChannelMarkers(sysCtrlChannelCollection, refChannelCollection, sysCtrl);
                        }
                        catch (Exception e)
                        {
                            MtELWrapper.WriteErrorToEventLog("Error in deserialization of Channel Markers.", e);
                            exSave = e;
                        }

                        // The active channel is set after all channels are restored and before any
                        // stored error is thrown, so it is applied even when a step failed.
                        sysCtrlChannelCollection.ActiveChannelNumber = refChannelCollection.ActiveChannelNumber;

                        if (exSave != null)
                        {
                            throw exSave;
                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }
            }
            catch (VNAException.VNASystemException e)
            {
                // Only InCompatibleVersion errors reach the caller. Any other VNASystemException
                // is swallowed here.
                if (e.ErrorCode == VNAException.ExceptionEnum.InCompatibleVersion)
                {                    
                    throw e;                    
                }
                
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs on every exit. For each channel it sets every trace as host and lower host
                // of its dual-trace limit controller, then updates all of that channel's limits
                // once.
                ChannelCollection sysCtrlChannelCollection2 = (ChannelCollection)sysCtrl.ChannelCollection;
                TraceCollection targetTraceColl;
                foreach (Channel ch in sysCtrlChannelCollection2)
                {
                    targetTraceColl = (TraceCollection)ch.CurrentApplication.TraceCollection;
                    foreach (Trace targetTrace in targetTraceColl)
                    {
                        DualTraceLimitController targetDualTraceLC = (DualTraceLimitController)targetTrace.LimitController;
                        bool isDualTrace = IsDualTraceMode(targetTrace);
                        targetDualTraceLC.LowerHostTrace = targetTrace;
                        targetDualTraceLC.HostTrace = targetTrace;
                    }

                    ((ApplicationBase)ch.CurrentApplication).ChannelComponents.ChannelLimitController.UpdateAllLimits();                    
                }
            }

            
        }

        /// <summary>
        /// Returns true for the POLAR_LINEAR, SMITH_CHART_LINEAR and DUAL_MIN_MAX graph types, and
        /// false for every other graph type.
        /// </summary>
        private static bool IsDualTraceMode(Trace trace)
        {
            bool ret = false;
            switch (trace.GraphType)
            {
                case ObneTec.MTEnum.GraphTypeEnum.POLAR_LINEAR:
                case ObneTec.MTEnum.GraphTypeEnum.SMITH_CHART_LINEAR:
                case ObneTec.MTEnum.GraphTypeEnum.DUAL_MIN_MAX:               
                    ret = true;
                    break;
            }
            return ret;
        }
    }
}
