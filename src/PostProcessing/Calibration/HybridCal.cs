/*
 * Builds a calibration covering more ports from one to four saved calibration files that each
 * cover fewer ports. InputHybridCalSetup and InputHybridCalSetupForTwoPortToFourPort record the
 * request and derive a HybridCalMethod from the resultant ports and the hybrid type.
 * InitialValidation then unzips each file into a numbered serialization folder, loads its
 * calibrator and checks that it exists, that its ports are compatible, and that the cal types and
 * port coverage fit. The matching Handle method finds which file supplies each target port or port
 * pair, records the sweep of the file with the fewest points, prepares the calibrator and loads
 * the chosen coefficients into the shared BaseCal. A Valid result sets CanMeasureThru. The file
 * paths, hybrid type, resultant ports, thru models and the 2-to-4 first pair are carried through
 * serialization and InitializeFromClone.
 */
namespace VallaLio.Impl.PostProcessing.Calibration
{
    using VallaLio.Impl.ActionClass;
    using ObneTec;
    using ObneTec.MTEnum;
    using ObneTec.PostProcessing;
    using ObneTec.PostProcessing.Calibration;
    using ObneTec.VNAException;
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Holds the hybrid calibration settings and the last accepted input sweep for one calibrator.
    /// State shared between calls includes commParam, which each Input call replaces; the four
    /// file-path slots; and the Last* sweep values that callers read after a successful setup.
    /// </summary>
    [Serializable]
    internal class HybridCal : ISerializable, IHybridCal
    {
        /// <summary>
        /// Number of file slots. The constructor and both Input methods keep filePath at exactly
        /// this many entries, so File1PathName to File4PathName and ResetAllFiles can index 0 to 3.
        /// </summary>
        private const int MaxFile = 4;
        /// <summary>
        /// Source of BaseCal, CalFactory, SysCtrl and SysConfig. The constructor sets it, and each
        /// Input call overwrites it with the calibrator's CommonRFAccess before any of those are
        /// read.
        /// </summary>
        protected IICommonRFCalParamAccess commParam;
        /// <summary>
        /// Hybrid type of the last request; only for ABCD does it change the method chosen by
        /// GetAppropriateHybridMethod.
        /// </summary>
        private HybridCalTypes calType;
        /// <summary>
        /// True after a setup that ended Valid; read and written through CanMeasureThru, whose
        /// setter also clears the stored frequency list.
        /// </summary>
        private bool canMeasureThru;
        /// <summary>
        /// One thru model per port pair, six entries in all, keyed by pair so that
        /// InitializeFromClone can copy settings pair by pair; serialized under TransmissionPorts.
        /// </summary>
        private IDictionary<TransmissionPort, IThruRecipModel> transmissionPorts;
        /// <summary>
        /// The constructor fills this with false for each of the six pairs. It is neither written
        /// by GetObjectData nor read by the serialization constructor, so on a deserialized
        /// instance it is null.
        /// </summary>
        private IDictionary<TransmissionPort, bool> isTransmissionPortsAvailable;
        /// <summary>
        /// Input file paths in slots 0 to 3. Unused slots hold a single space after construction or
        /// an Input call, and an empty string after ResetAllFiles.
        /// </summary>
        private List<string> filePath = new List<string>();
        /// <summary>
        /// Resultant port set of the last request; AB for a new instance.
        /// </summary>
        private HybridCalResultantCalPorts resultantCalPort = HybridCalResultantCalPorts.AB;
        /// <summary>
        /// Start frequency of the input file with the fewest calibration points. The Handle methods
        /// record it only after every required port or pair has been found.
        /// </summary>
        private double lastHybridInputStartFreq;
        /// <summary>
        /// Point count of that same fewest-points file.
        /// </summary>
        private int lastHybridInputNumPoints;
        /// <summary>
        /// Frequencies of the fewest-points file. CreateFreqList replaces this list, and
        /// CanMeasureThru set to false can make it null.
        /// </summary>
        private List<double> lastInputFreqList = new List<double>();
        private double lastHybridInputStopFreq;
        /// <summary>
        /// First pair of a two-port-to-four-port hybrid. Its complement supplies the other two
        /// ports: AB with CD, AC with BD, AD with BC.
        /// </summary>
        private TransmissionPort calAPortFor2To4 = TransmissionPort.PortAB;

        /// <summary>
        /// Pads filePath to four entries, then creates one thru model and one false availability
        /// flag for each of the six port pairs, all sharing the given parameter access.
        /// </summary>
        public HybridCal(IICommonRFCalParamAccess commonParam)
        {
            this.commParam = commonParam;
            // Four placeholder slots so that the File*PathName getters and ResetAllFiles can index
            // before any input has been set.
            for (int i = 0; i < 4; i++)
            {
                string item = " ";
                this.filePath.Add(item);
            }
            // Capacity 6 matches the six pairs added below. Adding the same pair twice would throw
            // ArgumentException.
            this.transmissionPorts = new Dictionary<TransmissionPort, IThruRecipModel>(6);
            this.isTransmissionPortsAvailable = new Dictionary<TransmissionPort, bool>(6);
            this.transmissionPorts.Add(TransmissionPort.PortAB, new ThruRecipModel(TransmissionPort.PortAB, this.commParam));
            this.transmissionPorts.Add(TransmissionPort.PortAC, new ThruRecipModel(TransmissionPort.PortAC, this.commParam));
            this.transmissionPorts.Add(TransmissionPort.PortAD, new ThruRecipModel(TransmissionPort.PortAD, this.commParam));
            this.transmissionPorts.Add(TransmissionPort.PortBC, new ThruRecipModel(TransmissionPort.PortBC, this.commParam));
            this.transmissionPorts.Add(TransmissionPort.PortBD, new ThruRecipModel(TransmissionPort.PortBD, this.commParam));
            this.transmissionPorts.Add(TransmissionPort.PortCD, new ThruRecipModel(TransmissionPort.PortCD, this.commParam));
            this.isTransmissionPortsAvailable.Add(TransmissionPort.PortAB, false);
            this.isTransmissionPortsAvailable.Add(TransmissionPort.PortAC, false);
            this.isTransmissionPortsAvailable.Add(TransmissionPort.PortAD, false);
            this.isTransmissionPortsAvailable.Add(TransmissionPort.PortBC, false);
            this.isTransmissionPortsAvailable.Add(TransmissionPort.PortBD, false);
            this.isTransmissionPortsAvailable.Add(TransmissionPort.PortCD, false);
        }

        /// <summary>
        /// Restores the five values that GetObjectData writes, using the same key strings. Any
        /// exception is swallowed. Values read before a failure are kept, and the rest keep their
        /// initializers (filePath an empty list, resultantCalPort AB, calAPortFor2To4 PortAB) or
        /// stay null. commParam is never set here and stays null.
        /// </summary>
        protected HybridCal(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Restored first. If this read fails, none of the later values are read and the
                // dictionary stays null.
                this.transmissionPorts = (IDictionary<TransmissionPort, IThruRecipModel>) info.GetValue("TransmissionPorts", typeof(IDictionary<TransmissionPort, IThruRecipModel>));
                this.calType = (HybridCalTypes) info.GetValue("CalType", typeof(HybridCalTypes));
                this.resultantCalPort = (HybridCalResultantCalPorts) info.GetValue("ResultantCalPort", typeof(HybridCalResultantCalPorts));
                // A stored list with fewer than four entries is taken as is, and the File*PathName
                // getters index into this list.
                this.filePath = (List<string>) info.GetValue("FilePath", typeof(List<string>));
                this.calAPortFor2To4 = (TransmissionPort) info.GetValue("CalA2To4Port", typeof(TransmissionPort));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Prepares the calibrator for a hybrid cal. Each Handle method calls this before
        /// BaseCal.LoadHybridCal, because that load needs BaseCal, and BaseCal is created here
        /// through CalFactory for the system's analyzer model when it is absent. The cast throws
        /// InvalidCastException for an IRFCalibrator that is not an RFCalibrator.
        /// </summary>
        private void CalMTToSetupcal(IRFCalibrator calibrator, CalPort p, CalMethod method, CalType calType, HybridCalMethod hybridCalMethod)
        {
            if (this.BaseCal == null)
            {
                // The new base cal is stored on the shared parameter object, so later calls and
                // other users of CommonRFStructures see the same instance.
                this.CommonRFStructures.BaseCal = this.CalFactory.orderCal(this.commParam.SysCtrl.NIVNAModel);
            }
            ((RFCalibrator) calibrator).SetUpForHybridCal(method, calType, p, hybridCalMethod);
        }

        /// <summary>
        /// True only when every loaded calibrator reports CalExist; an empty list gives true.
        /// Entries must not be null, and InitialValidation loads all of them before this runs.
        /// </summary>
        private bool CheckIfCalExist(List<RFCalibrator> calList)
        {
            for (int i = 0; i < calList.Count; i++)
            {
                if (!calList[i].CalExist)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Works in two passes. First, all files must have the expected type: one-port for the
        /// OnePortTo methods, two-port otherwise. If any file differs, the second pass still
        /// accepts the mix unless a file is four-port, or a one-port file is given for
        /// TwoPortsToFourPort. Example: OnePortToFourPort with [Oneportcal, Threeportcal] fails the
        /// first pass at index 1, then passes the second, so the result is true.
        /// </summary>
        private bool CheckIfValidCalType(HybridCalMethod type, List<RFCalibrator> calList)
        {
            CalType expectedType;
            bool isValid = true;
            switch (type)
            {
                case HybridCalMethod.OnePortToTwoPort:
                case HybridCalMethod.OnePortToThreePort:
                case HybridCalMethod.OnePortToFourPort:
                    expectedType = ObneTec.MTEnum.CalType.Oneportcal;
                    break;

                default:
                    expectedType = ObneTec.MTEnum.CalType.Twoportcal;
                    break;
            }
            for (int i = 0; i < calList.Count; i++)
            {
                // Stops at the first file whose type differs from the expected one; the looser
                // pass below then decides.
                if (calList[i].ExistingCal.CalType != expectedType)
                {
                    isValid = false;
                    break;
                }
            }
            // Two-port and three-port files match no case in this switch, so they keep isValid
            // true.
            if (!isValid)
            {
                isValid = true;
                for (int j = 0; (j < calList.Count) && isValid; j++)
                {
                    switch (calList[j].ExistingCal.CalType)
                    {
                        case ObneTec.MTEnum.CalType.Oneportcal:
                            // One-port data cannot supply the two-port pairs that
                            // TwoPortsToFourPort loads.
                            if (type == HybridCalMethod.TwoPortsToFourPort)
                            {
                                isValid = false;
                            }
                            break;

                        // A four-port file is rejected for every method.
                        case ObneTec.MTEnum.CalType.Fourportcal:
                            isValid = false;
                            break;
                    }
                }
            }
            return isValid;
        }

        /// <summary>
        /// Returns the first failing status in this order: a missing cal, then a bad type mix, then
        /// too few ports. The port count is checked only for a single file and a method other than
        /// TwoPortsToFourPort. With several files, coverage is decided later by the found flags in
        /// the Handle methods.
        /// </summary>
        private HybridCalInputStatus CheckIfValid(List<RFCalibrator> calList, HybridCalMethod method)
        {
            if (!this.CheckIfCalExist(calList))
            {
                return HybridCalInputStatus.NoCalExist;
            }
            if (!this.CheckIfValidCalType(method, calList))
            {
                return HybridCalInputStatus.InvalidCalDataOrTypes;
            }
            if (method != HybridCalMethod.TwoPortsToFourPort)
            {
                if (calList.Count == 1)
                {
                    int numCalNeeded = this.GetNumCalNeeded(method);
                    int numCalAvailable = 0;
                    // Counts the ports named by the file's PortSelection. A selection outside the
                    // listed cases leaves 0 available.
                    switch (calList[0].ExistingCal.PortSelection)
                    {
                        case CalPort.A:
                        case CalPort.B:
                        case CalPort.C:
                        case CalPort.D:
                            numCalAvailable = 1;
                            break;

                        case CalPort.AB:
                        case CalPort.AC:
                        case CalPort.AD:
                        case CalPort.BC:
                        case CalPort.BD:
                        case CalPort.CD:
                            numCalAvailable = 2;
                            break;

                        case CalPort.ABC:
                        case CalPort.ABD:
                        case CalPort.ACD:
                        case CalPort.BCD:
                            numCalAvailable = 3;
                            break;

                        case CalPort.ABCD:
                            numCalAvailable = 4;
                            break;
                    }
                    // Example: OnePortToThreePort with one file whose PortSelection is AB gives 2
                    // available against 3 needed, so NotEnoughCalLoaded. ABCD with
                    // OnePortToFourPort gives 4 against 4 and passes.
                    if (numCalAvailable < numCalNeeded)
                    {
                        return HybridCalInputStatus.NotEnoughCalLoaded;
                    }
                }
            }
            return HybridCalInputStatus.Valid;
        }

        /// <summary>
        /// Replaces LastHybridInputFreqList with a new list. ComputeNewListSize is called with
        /// calFreq.Count and fill value 0.0, then CopyList copies calFreq into it. The previous
        /// list object is not written here; only the reference held by this instance changes.
        /// </summary>
        private void CreateFreqList(List<double> calFreq)
        {
            this.LastHybridInputFreqList = new List<double>(calFreq.Count);
            HelperFunctions.ComputeNewListSize<double>(calFreq.Count, this.LastHybridInputFreqList, 0.0);
            ActionHelper.CopyList<double>(this.LastHybridInputFreqList, calFreq);
        }

        /// <summary>
        /// Writes the five persisted values; the keys must match those read by the serialization
        /// constructor. The Last* sweep values, canMeasureThru, commParam and the availability
        /// flags are not written. Exceptions are swallowed, leaving whatever was added before the
        /// failure.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("TransmissionPorts", this.transmissionPorts);
                info.AddValue("CalType", this.calType);
                info.AddValue("ResultantCalPort", this.resultantCalPort);
                info.AddValue("FilePath", this.filePath);
                info.AddValue("CalA2To4Port", this.calAPortFor2To4);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps the number of ports in the resultant set to a cal type: pairs to two-port, triples
        /// to three-port, ABCD to four-port. Any other value gets Twoportcal.
        /// </summary>
        private CalType GetAppropCalType(HybridCalResultantCalPorts p)
        {
            CalType calType = ObneTec.MTEnum.CalType.Twoportcal;
            switch (p)
            {
                case HybridCalResultantCalPorts.AB:
                case HybridCalResultantCalPorts.AC:
                case HybridCalResultantCalPorts.AD:
                case HybridCalResultantCalPorts.BC:
                case HybridCalResultantCalPorts.BD:
                case HybridCalResultantCalPorts.CD:
                    return ObneTec.MTEnum.CalType.Twoportcal;

                case HybridCalResultantCalPorts.ABC:
                case HybridCalResultantCalPorts.ABD:
                case HybridCalResultantCalPorts.ACD:
                case HybridCalResultantCalPorts.BCD:
                    return ObneTec.MTEnum.CalType.Threeportcal;

                case HybridCalResultantCalPorts.ABCD:
                    return ObneTec.MTEnum.CalType.Fourportcal;
            }
            return calType;
        }

        /// <summary>
        /// Number of ports a single file must cover for the method. CheckIfValid compares it with
        /// the port count from the file's PortSelection. An unlisted method gives 2.
        /// </summary>
        private int GetNumCalNeeded(HybridCalMethod method)
        {
            int num = 2;
            switch (method)
            {
                case HybridCalMethod.OnePortToTwoPort:
                    return 2;

                case HybridCalMethod.OnePortToThreePort:
                    return 3;

                case HybridCalMethod.OnePortToFourPort:
                    return 4;

                case HybridCalMethod.TwoPortsToFourPort:
                    return 2;
            }
            return num;
        }

        /// <summary>
        /// Picks the merge method from the resultant ports. Only ABCD depends on the type: Standard
        /// builds it from one-port cals, and any other type from two two-port cals. Example: ABD
        /// with any type gives OnePortToThreePort. Values outside the switch fall back to
        /// OnePortToTwoPort.
        /// </summary>
        private HybridCalMethod GetAppropriateHybridMethod(HybridCalResultantCalPorts p, HybridCalTypes type)
        {
            HybridCalMethod oneportToTwoPort = HybridCalMethod.OnePortToTwoPort;
            switch (p)
            {
                case HybridCalResultantCalPorts.AB:
                case HybridCalResultantCalPorts.AC:
                case HybridCalResultantCalPorts.AD:
                case HybridCalResultantCalPorts.BC:
                case HybridCalResultantCalPorts.BD:
                case HybridCalResultantCalPorts.CD:
                    return HybridCalMethod.OnePortToTwoPort;

                case HybridCalResultantCalPorts.ABC:
                case HybridCalResultantCalPorts.ABD:
                case HybridCalResultantCalPorts.ACD:
                case HybridCalResultantCalPorts.BCD:
                    return HybridCalMethod.OnePortToThreePort;

                case HybridCalResultantCalPorts.ABCD:
                    if (type != HybridCalTypes.Standard)
                    {
                        return HybridCalMethod.TwoPortsToFourPort;
                    }
                    return HybridCalMethod.OnePortToFourPort;
            }
            return oneportToTwoPort;
        }

        /// <summary>
        /// Builds a two-port cal from one or two one-port files. Each file must be one-port. For
        /// each of the two target ports, the index of the last file that used that port is kept,
        /// and coefficients are loaded per port from that file. Three or four files match no
        /// branch, leave both flags false and give NotEnoughCal.
        /// </summary>
        private HybridCalInputStatus HandleOnePortToTwoPort(IRFCalibrator calibrator, HybridCalResultantCalPorts calPort, List<string> files, List<RFCalibrator> calLists, List<IRFCalCoefficientCollection> coeffLists)
        {
            HybridCalInputStatus status = HybridCalInputStatus.Valid;
            // The outer try guards only the port conversion before the inner try. The inner catch
            // takes every exception, VNAArgumentException included, and returns UnKnown, so the
            // outer handlers see only conversion failures: VNAArgumentException is rethrown and
            // anything else becomes InvalidFileName.
            try
            {
                PortNumberEnum port1 = PortNumberEnum.Port1;
                PortNumberEnum port2 = PortNumberEnum.Port2;
                CalPort p = HelperFunctions.ConvertHybridCalResultantPortToCalPort(calPort);
                // Overwrites port1 and port2 with the two port numbers of the resultant pair,
                // replacing the Port1/Port2 defaults.
                HelperFunctions.GetPortEnumPairFromCalPort(ref port1, ref port2, p);
                bool foundPort1 = false;
                bool foundPort2 = false;
                int index1 = 0;
                int index2 = 0;
                int fewestPointsIndex = 0;
                try
                {
                    // With one file, both ports must be in it, and index1 and index2 stay 0.
                    if (coeffLists.Count == 1)
                    {
                        // Type is checked before coverage, so a non-one-port file returns
                        // DataDoesNotMatchResultantCal even if it names both ports.
                        if (calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal)
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 0;
                        }
                    }
                    else if (coeffLists.Count == 2)
                    {
                        // The files must share frequencies before their point counts are compared.
                        if (this.IsInvalidFreq(coeffLists[0], coeffLists[1]))
                        {
                            return HybridCalInputStatus.FreqInFilesNotSame;
                        }
                        // The file with fewer points becomes the sweep source, and a tie keeps
                        // file 0. Example: 401 and 201 points give fewestPointsIndex 1.
                        if (calLists[0].ExistingCal.CalPoints > calLists[1].ExistingCal.CalPoints)
                        {
                            fewestPointsIndex = 1;
                        }
                        // Defaults in case a port is found only in a later file; each flag that
                        // stays false ends in NotEnoughCal below.
                        index1 = 0;
                        index2 = 1;
                        if (calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal)
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 0;
                        }
                        if (calLists[1].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal)
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        // File 1 is checked after file 0, so a port present in both is taken from
                        // file 1.
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 1;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 1;
                        }
                    }
                    // Both ports must be covered by some file; otherwise nothing is recorded or
                    // set up.
                    if (!foundPort1 || !foundPort2)
                    {
                        return HybridCalInputStatus.NotEnoughCal;
                    }
                    // Sweep state and the frequency list come from the fewest-points file and are
                    // written only on this success path.
                    this.lastHybridInputNumPoints = calLists[fewestPointsIndex].ExistingCal.CalPoints;
                    this.lastHybridInputStartFreq = calLists[fewestPointsIndex].ExistingCal.StartFrequency;
                    this.lastHybridInputStopFreq = calLists[fewestPointsIndex].ExistingCal.StopFrequency;
                    this.CreateFreqList(coeffLists[fewestPointsIndex].FrequencyList);
                    // Setup has to come before LoadHybridCal, because the load reads BaseCal,
                    // which setup may have just created.
                    this.CalMTToSetupcal(calibrator, p, CalMethod.TwoPortsTwoStates, ObneTec.MTEnum.CalType.Twoportcal, HybridCalMethod.OnePortToTwoPort);
                    // Each port gets one-port error terms from the file chosen for it.
                    this.CommonRFStructures.BaseCal.LoadHybridCal(coeffLists[index1], ObneTec.MTEnum.CalType.Oneportcal, port1);
                    this.CommonRFStructures.BaseCal.LoadHybridCal(coeffLists[index2], ObneTec.MTEnum.CalType.Oneportcal, port2);
                }
                catch (Exception exception)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in calling HybridCal HandleOnePortToTwoPort", exception);
                    status = HybridCalInputStatus.UnKnown;
                }
            }
            catch (VNAArgumentException exception2)
            {
                throw exception2;
            }
            catch (Exception exception3)
            {
                MtELWrapper.WriteErrorToEventLog("Error in HybridCal.", exception3);
                status = HybridCalInputStatus.InvalidFileName;
            }
            return status;
        }

        /// <summary>
        /// Builds a three-port cal. The target ports come from the resultant triple; for example,
        /// ACD maps to Port1, Port3 and Port4. A single file must be one-port, while with two or
        /// three files each may be one- or two-port. Coverage, sweep choice and per-port loading
        /// follow HandleOnePortToTwoPort, and four files give NotEnoughCal.
        /// </summary>
        private HybridCalInputStatus HandleOnePortToThreePort(IRFCalibrator calibrator, HybridCalResultantCalPorts calPort, List<string> files, List<RFCalibrator> calLists, List<IRFCalCoefficientCollection> coeffLists)
        {
            PortNumberEnum port1;
            PortNumberEnum port2;
            PortNumberEnum port3;
            HybridCalInputStatus status = HybridCalInputStatus.Valid;
            try
            {
                CalPort p = HelperFunctions.ConvertHybridCalResultantPortToCalPort(calPort);
                port1 = PortNumberEnum.Port1;
                port2 = PortNumberEnum.Port2;
                port3 = PortNumberEnum.Port3;
                // Any value outside the four triples keeps Port1, Port2 and Port3.
                switch (calPort)
                {
                    case HybridCalResultantCalPorts.ABC:
                        port1 = PortNumberEnum.Port1;
                        port2 = PortNumberEnum.Port2;
                        port3 = PortNumberEnum.Port3;
                        break;

                    case HybridCalResultantCalPorts.ABD:
                        port1 = PortNumberEnum.Port1;
                        port2 = PortNumberEnum.Port2;
                        port3 = PortNumberEnum.Port4;
                        break;

                    case HybridCalResultantCalPorts.ACD:
                        port1 = PortNumberEnum.Port1;
                        port2 = PortNumberEnum.Port3;
                        port3 = PortNumberEnum.Port4;
                        break;

                    case HybridCalResultantCalPorts.BCD:
                        port1 = PortNumberEnum.Port2;
                        port2 = PortNumberEnum.Port3;
                        port3 = PortNumberEnum.Port4;
                        break;
                }
                bool foundPort1 = false;
                bool foundPort2 = false;
                bool foundPort3 = false;
                int index1 = 0;
                int index2 = 0;
                int index3 = 0;
                int fewestPointsIndex = 0;
                try
                {
                    if (coeffLists.Count == 1)
                    {
                        // A single file is always the sweep source.
                        fewestPointsIndex = 0;
                        if (calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal)
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 0;
                        }
                    }
                    else if (coeffLists.Count == 2)
                    {
                        if (this.IsInvalidFreq(coeffLists[0], coeffLists[1]))
                        {
                            return HybridCalInputStatus.FreqInFilesNotSame;
                        }
                        fewestPointsIndex = 0;
                        if (calLists[0].ExistingCal.CalPoints > calLists[1].ExistingCal.CalPoints)
                        {
                            fewestPointsIndex = 1;
                        }
                        // With several files, a two-port file is accepted because its ports can
                        // each supply one-port terms.
                        if ((calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal) && (calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal))
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 0;
                        }
                        if ((calLists[1].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal) && (calLists[1].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal))
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 1;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 1;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 1;
                        }
                    }
                    else if (coeffLists.Count == 3)
                    {
                        if (this.IsInvalidFreq(coeffLists[0], coeffLists[1], coeffLists[2]))
                        {
                            return HybridCalInputStatus.FreqInFilesNotSame;
                        }
                        fewestPointsIndex = 0;
                        // Chooses the file with the fewest points among three. Example: 401, 201,
                        // 301: file 0 exceeds file 1 and 201 < 301, so index 1. Example: 201, 401,
                        // 101: file 0 does not exceed file 1, then 101 < 201, so index 2. When
                        // files 1 and 2 tie below file 0, index 2 is chosen.
                        if (calLists[0].ExistingCal.CalPoints > calLists[1].ExistingCal.CalPoints)
                        {
                            if (calLists[1].ExistingCal.CalPoints < calLists[2].ExistingCal.CalPoints)
                            {
                                fewestPointsIndex = 1;
                            }
                            else
                            {
                                fewestPointsIndex = 2;
                            }
                        }
                        else if (calLists[2].ExistingCal.CalPoints < calLists[0].ExistingCal.CalPoints)
                        {
                            fewestPointsIndex = 2;
                        }
                        if ((calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal) && (calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal))
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 0;
                        }
                        if ((calLists[1].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal) && (calLists[1].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal))
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 1;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 1;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 1;
                        }
                        if ((calLists[2].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal) && (calLists[2].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal))
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[2].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 2;
                        }
                        if (calLists[2].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 2;
                        }
                        if (calLists[2].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 2;
                        }
                    }
                    // All three target ports must be covered by the loaded files.
                    if (!foundPort1 || !foundPort2 || !foundPort3)
                    {
                        return HybridCalInputStatus.NotEnoughCal;
                    }
                    this.lastHybridInputNumPoints = calLists[fewestPointsIndex].ExistingCal.CalPoints;
                    this.lastHybridInputStartFreq = calLists[fewestPointsIndex].ExistingCal.StartFrequency;
                    this.lastHybridInputStopFreq = calLists[fewestPointsIndex].ExistingCal.StopFrequency;
                    this.CreateFreqList(coeffLists[fewestPointsIndex].FrequencyList);
                    // Sets up a three-port cal on the resultant triple before the three per-port
                    // loads.
                    this.CalMTToSetupcal(calibrator, p, CalMethod.TwoPortsTwoStates, ObneTec.MTEnum.CalType.Threeportcal, HybridCalMethod.OnePortToThreePort);
                    this.CommonRFStructures.BaseCal.LoadHybridCal(coeffLists[index1], ObneTec.MTEnum.CalType.Oneportcal, port1);
                    this.CommonRFStructures.BaseCal.LoadHybridCal(coeffLists[index2], ObneTec.MTEnum.CalType.Oneportcal, port2);
                    this.CommonRFStructures.BaseCal.LoadHybridCal(coeffLists[index3], ObneTec.MTEnum.CalType.Oneportcal, port3);
                }
                catch (Exception exception)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in calling HybridCal HandleOnePortToTwoPort", exception);
                    status = HybridCalInputStatus.UnKnown;
                }
            }
            catch (VNAArgumentException exception2)
            {
                throw exception2;
            }
            catch (Exception exception3)
            {
                MtELWrapper.WriteErrorToEventLog("Error in HybridCal.", exception3);
                status = HybridCalInputStatus.InvalidFileName;
            }
            return status;
        }

        /// <summary>
        /// Builds a four-port cal on Port1 to Port4. A single file may be one- or two-port; with
        /// two to four files, each may be one-, two- or three-port. A four-port file returns
        /// DataDoesNotMatchResultantCal here. For every port, the last file that used it supplies
        /// one-port terms.
        /// </summary>
        private HybridCalInputStatus HandleOnePortToFourPort(IRFCalibrator calibrator, HybridCalResultantCalPorts calPort, List<string> files, List<RFCalibrator> calLists, List<IRFCalCoefficientCollection> coeffLists)
        {
            HybridCalInputStatus status = HybridCalInputStatus.Valid;
            try
            {
                CalPort p = HelperFunctions.ConvertHybridCalResultantPortToCalPort(calPort);
                PortNumberEnum port1 = PortNumberEnum.Port1;
                PortNumberEnum port2 = PortNumberEnum.Port2;
                PortNumberEnum port3 = PortNumberEnum.Port3;
                PortNumberEnum port4 = PortNumberEnum.Port4;
                bool foundPort1 = false;
                bool foundPort2 = false;
                bool foundPort3 = false;
                bool foundPort4 = false;
                int index1 = 0;
                int index2 = 0;
                int index3 = 0;
                int index4 = 0;
                int fewestPointsIndex = 0;
                try
                {
                    if (coeffLists.Count == 1)
                    {
                        // A single three-port file is refused here, although CheckIfValid would
                        // have let it through.
                        if ((calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal) && (calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal))
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port4])
                        {
                            foundPort4 = true;
                            index4 = 0;
                        }
                    }
                    else if (coeffLists.Count == 2)
                    {
                        if (this.IsInvalidFreq(coeffLists[0], coeffLists[1]))
                        {
                            return HybridCalInputStatus.FreqInFilesNotSame;
                        }
                        // Fewer points wins, and a tie keeps file 0.
                        if (calLists[0].ExistingCal.CalPoints > calLists[1].ExistingCal.CalPoints)
                        {
                            fewestPointsIndex = 1;
                        }
                        if ((calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal) && (calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal) && (calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Threeportcal))
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port4])
                        {
                            foundPort4 = true;
                            index4 = 0;
                        }
                        if ((calLists[1].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal) && (calLists[1].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal) && (calLists[1].ExistingCal.CalType != ObneTec.MTEnum.CalType.Threeportcal))
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 1;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 1;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 1;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port4])
                        {
                            foundPort4 = true;
                            index4 = 1;
                        }
                    }
                    else if (coeffLists.Count == 3)
                    {
                        if (this.IsInvalidFreq(coeffLists[0], coeffLists[1], coeffLists[2]))
                        {
                            return HybridCalInputStatus.FreqInFilesNotSame;
                        }
                        fewestPointsIndex = 0;
                        // Picks the smallest of three, with ties keeping the earlier file.
                        // Example: 401, 301, 201: file 0 exceeds file 1 and 301 > 201, so index 2.
                        // Example: 201, 301, 201: file 0 does not exceed file 2, so index 0.
                        if (calLists[0].ExistingCal.CalPoints > calLists[1].ExistingCal.CalPoints)
                        {
                            if (calLists[1].ExistingCal.CalPoints > calLists[2].ExistingCal.CalPoints)
                            {
                                fewestPointsIndex = 2;
                            }
                            else
                            {
                                fewestPointsIndex = 1;
                            }
                        }
                        else if (calLists[0].ExistingCal.CalPoints > calLists[2].ExistingCal.CalPoints)
                        {
                            fewestPointsIndex = 2;
                        }
                        if ((calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal) && (calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal) && (calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Threeportcal))
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port4])
                        {
                            foundPort4 = true;
                            index4 = 0;
                        }
                        if ((calLists[1].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal) && (calLists[1].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal) && (calLists[1].ExistingCal.CalType != ObneTec.MTEnum.CalType.Threeportcal))
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 1;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 1;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 1;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port4])
                        {
                            foundPort4 = true;
                            index4 = 1;
                        }
                        if ((calLists[2].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal) && (calLists[2].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal) && (calLists[2].ExistingCal.CalType != ObneTec.MTEnum.CalType.Threeportcal))
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[2].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 2;
                        }
                        if (calLists[2].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 2;
                        }
                        if (calLists[2].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 2;
                        }
                        if (calLists[2].ExistingCal.IsPortUsedInCal[port4])
                        {
                            foundPort4 = true;
                            index4 = 2;
                        }
                    }
                    else if (coeffLists.Count == 4)
                    {
                        if (this.IsInvalidFreq(coeffLists))
                        {
                            return HybridCalInputStatus.FreqInFilesNotSame;
                        }
                        fewestPointsIndex = 0;
                        // Walks down to the smallest of four, with ties keeping the earlier file.
                        // Example: 401, 201, 301, 101: file 0 exceeds file 1 (index 1); 201 does
                        // not exceed 301, but 201 exceeds 101, so index 3.
                        if (calLists[0].ExistingCal.CalPoints > calLists[1].ExistingCal.CalPoints)
                        {
                            fewestPointsIndex = 1;
                            if (calLists[1].ExistingCal.CalPoints > calLists[2].ExistingCal.CalPoints)
                            {
                                fewestPointsIndex = 2;
                                if (calLists[2].ExistingCal.CalPoints > calLists[3].ExistingCal.CalPoints)
                                {
                                    fewestPointsIndex = 3;
                                }
                            }
                            else if (calLists[1].ExistingCal.CalPoints > calLists[3].ExistingCal.CalPoints)
                            {
                                fewestPointsIndex = 3;
                            }
                        }
                        else
                        {
                            fewestPointsIndex = 0;
                            if (calLists[0].ExistingCal.CalPoints > calLists[2].ExistingCal.CalPoints)
                            {
                                fewestPointsIndex = 2;
                                if (calLists[2].ExistingCal.CalPoints > calLists[3].ExistingCal.CalPoints)
                                {
                                    fewestPointsIndex = 3;
                                }
                            }
                            else
                            {
                                fewestPointsIndex = 0;
                                if (calLists[0].ExistingCal.CalPoints > calLists[3].ExistingCal.CalPoints)
                                {
                                    fewestPointsIndex = 3;
                                }
                            }
                        }
                        if ((calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal) && (calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal) && (calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Threeportcal))
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 0;
                        }
                        if (calLists[0].ExistingCal.IsPortUsedInCal[port4])
                        {
                            foundPort4 = true;
                            index4 = 0;
                        }
                        if ((calLists[1].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal) && (calLists[1].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal) && (calLists[1].ExistingCal.CalType != ObneTec.MTEnum.CalType.Threeportcal))
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 1;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 1;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 1;
                        }
                        if (calLists[1].ExistingCal.IsPortUsedInCal[port4])
                        {
                            foundPort4 = true;
                            index4 = 1;
                        }
                        if ((calLists[2].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal) && (calLists[2].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal) && (calLists[2].ExistingCal.CalType != ObneTec.MTEnum.CalType.Threeportcal))
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[2].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 2;
                        }
                        if (calLists[2].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 2;
                        }
                        if (calLists[2].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 2;
                        }
                        if (calLists[2].ExistingCal.IsPortUsedInCal[port4])
                        {
                            foundPort4 = true;
                            index4 = 2;
                        }
                        if ((calLists[3].ExistingCal.CalType != ObneTec.MTEnum.CalType.Oneportcal) && (calLists[3].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal) && (calLists[3].ExistingCal.CalType != ObneTec.MTEnum.CalType.Threeportcal))
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[3].ExistingCal.IsPortUsedInCal[port1])
                        {
                            foundPort1 = true;
                            index1 = 3;
                        }
                        if (calLists[3].ExistingCal.IsPortUsedInCal[port2])
                        {
                            foundPort2 = true;
                            index2 = 3;
                        }
                        if (calLists[3].ExistingCal.IsPortUsedInCal[port3])
                        {
                            foundPort3 = true;
                            index3 = 3;
                        }
                        if (calLists[3].ExistingCal.IsPortUsedInCal[port4])
                        {
                            foundPort4 = true;
                            index4 = 3;
                        }
                    }
                    // All four ports must be covered before anything is recorded.
                    if ((!foundPort1 || !foundPort2) || (!foundPort3 || !foundPort4))
                    {
                        return HybridCalInputStatus.NotEnoughCal;
                    }
                    this.lastHybridInputNumPoints = calLists[fewestPointsIndex].ExistingCal.CalPoints;
                    this.lastHybridInputStartFreq = calLists[fewestPointsIndex].ExistingCal.StartFrequency;
                    this.lastHybridInputStopFreq = calLists[fewestPointsIndex].ExistingCal.StopFrequency;
                    this.CreateFreqList(coeffLists[fewestPointsIndex].FrequencyList);
                    // The setup uses resultant port p, which for this method comes from ABCD.
                    this.CalMTToSetupcal(calibrator, p, CalMethod.TwoPortsTwoStates, ObneTec.MTEnum.CalType.Fourportcal, HybridCalMethod.OnePortToFourPort);
                    this.CommonRFStructures.BaseCal.LoadHybridCal(coeffLists[index1], ObneTec.MTEnum.CalType.Oneportcal, port1);
                    this.CommonRFStructures.BaseCal.LoadHybridCal(coeffLists[index2], ObneTec.MTEnum.CalType.Oneportcal, port2);
                    this.CommonRFStructures.BaseCal.LoadHybridCal(coeffLists[index3], ObneTec.MTEnum.CalType.Oneportcal, port3);
                    this.CommonRFStructures.BaseCal.LoadHybridCal(coeffLists[index4], ObneTec.MTEnum.CalType.Oneportcal, port4);
                }
                catch (Exception exception)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in calling HybridCal HandleOnePortToTwoPort", exception);
                    status = HybridCalInputStatus.UnKnown;
                }
            }
            catch (VNAArgumentException exception2)
            {
                throw exception2;
            }
            catch (Exception exception3)
            {
                MtELWrapper.WriteErrorToEventLog("Error in HybridCal.", exception3);
                status = HybridCalInputStatus.InvalidFileName;
            }
            return status;
        }

        /// <summary>
        /// Builds a four-port cal from two two-port cals: one on calAPort and one on its
        /// complementary pair, for example AC with BD. A single file must hold both pairs in its
        /// two subsets. With two files, each may supply either pair, its Cal2 subset is checked
        /// only when used, and the later file wins when both match. More than two files leave both
        /// flags false and give NotEnoughCal.
        /// </summary>
        private HybridCalInputStatus HandleTwoPortsToFourPort(IRFCalibrator calibrator, TransmissionPort calPort, List<string> files, List<RFCalibrator> calLists, List<IRFCalCoefficientCollection> coeffLists, TransmissionPort calAPort)
        {
            HybridCalInputStatus status = HybridCalInputStatus.Valid;
            try
            {
                // p is the CalPort form of calAPort. The switch sets the complementary pair in
                // both enum forms: one is compared with the subset PortSelection and the other is
                // used when loading coefficients.
                CalPort p = HelperFunctions.ConvertTransmissionPortToCalPort(calAPort);
                CalPort otherCalPort = CalPort.CD;
                TransmissionPort otherPort = TransmissionPort.PortCD;
                switch (calAPort)
                {
                    case TransmissionPort.PortAB:
                        otherCalPort = CalPort.CD;
                        otherPort = TransmissionPort.PortCD;
                        break;

                    case TransmissionPort.PortAC:
                        otherCalPort = CalPort.BD;
                        otherPort = TransmissionPort.PortBD;
                        break;

                    case TransmissionPort.PortAD:
                        otherCalPort = CalPort.BC;
                        otherPort = TransmissionPort.PortBC;
                        break;

                    case TransmissionPort.PortBC:
                        otherCalPort = CalPort.AD;
                        otherPort = TransmissionPort.PortAD;
                        break;

                    case TransmissionPort.PortBD:
                        otherCalPort = CalPort.AC;
                        otherPort = TransmissionPort.PortAC;
                        break;

                    case TransmissionPort.PortCD:
                        otherCalPort = CalPort.AB;
                        otherPort = TransmissionPort.PortAB;
                        break;
                }
                bool foundCalA = false;
                bool foundCalB = false;
                int index1 = 0;
                int index2 = 0;
                int fewestPointsIndex = 0;
                try
                {
                    if (coeffLists.Count == 1)
                    {
                        // Only two-port files can supply pair coefficients for this method.
                        if (calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal)
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        // A single file must have its second subset in use; otherwise it cannot
                        // hold two pairs and NotEnoughCal is returned at once.
                        if (calLists[0].ExistingCal.TwoPortSubSets[CalNum.Cal2].IsUsed)
                        {
                            if (calLists[0].ExistingCal.TwoPortSubSets[CalNum.Cal1].PortSelection == calAPort)
                            {
                                foundCalA = true;
                                index1 = 0;
                            }
                            if (calLists[0].ExistingCal.TwoPortSubSets[CalNum.Cal1].PortSelection == otherPort)
                            {
                                foundCalB = true;
                                index2 = 0;
                            }
                            if (calLists[0].ExistingCal.TwoPortSubSets[CalNum.Cal2].PortSelection == calAPort)
                            {
                                foundCalA = true;
                                index1 = 0;
                            }
                            if (calLists[0].ExistingCal.TwoPortSubSets[CalNum.Cal2].PortSelection == otherPort)
                            {
                                foundCalB = true;
                                index2 = 0;
                            }
                        }
                        else
                        {
                            return HybridCalInputStatus.NotEnoughCal;
                        }
                    }
                    else if (coeffLists.Count == 2)
                    {
                        if (this.IsInvalidFreq(coeffLists[0], coeffLists[1]))
                        {
                            return HybridCalInputStatus.FreqInFilesNotSame;
                        }
                        if (calLists[0].ExistingCal.CalPoints > calLists[1].ExistingCal.CalPoints)
                        {
                            fewestPointsIndex = 1;
                        }
                        // File 0 must be two-port; the check runs after the sweep choice, so a
                        // rejected file never records state.
                        if (calLists[0].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal)
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[0].ExistingCal.TwoPortSubSets[CalNum.Cal2].IsUsed)
                        {
                            if (calLists[0].ExistingCal.TwoPortSubSets[CalNum.Cal1].PortSelection == calAPort)
                            {
                                foundCalA = true;
                                index1 = 0;
                            }
                            if (calLists[0].ExistingCal.TwoPortSubSets[CalNum.Cal1].PortSelection == otherPort)
                            {
                                foundCalB = true;
                                index2 = 0;
                            }
                            if (calLists[0].ExistingCal.TwoPortSubSets[CalNum.Cal2].PortSelection == calAPort)
                            {
                                foundCalA = true;
                                index1 = 0;
                            }
                            if (calLists[0].ExistingCal.TwoPortSubSets[CalNum.Cal2].PortSelection == otherPort)
                            {
                                foundCalB = true;
                                index2 = 0;
                            }
                        }
                        else
                        {
                            // With Cal2 unused, only the first subset is compared.
                            if (calLists[0].ExistingCal.TwoPortSubSets[CalNum.Cal1].PortSelection == calAPort)
                            {
                                foundCalA = true;
                                index1 = 0;
                            }
                            if (calLists[0].ExistingCal.TwoPortSubSets[CalNum.Cal1].PortSelection == otherPort)
                            {
                                foundCalB = true;
                                index2 = 0;
                            }
                        }
                        if (calLists[1].ExistingCal.CalType != ObneTec.MTEnum.CalType.Twoportcal)
                        {
                            return HybridCalInputStatus.DataDoesNotMatchResultantCal;
                        }
                        if (calLists[1].ExistingCal.TwoPortSubSets[CalNum.Cal2].IsUsed)
                        {
                            if (calLists[1].ExistingCal.TwoPortSubSets[CalNum.Cal1].PortSelection == calAPort)
                            {
                                foundCalA = true;
                                index1 = 1;
                            }
                            if (calLists[1].ExistingCal.TwoPortSubSets[CalNum.Cal1].PortSelection == otherPort)
                            {
                                foundCalB = true;
                                index2 = 1;
                            }
                            if (calLists[1].ExistingCal.TwoPortSubSets[CalNum.Cal2].PortSelection == calAPort)
                            {
                                foundCalA = true;
                                index1 = 1;
                            }
                            if (calLists[1].ExistingCal.TwoPortSubSets[CalNum.Cal2].PortSelection == otherPort)
                            {
                                foundCalB = true;
                                index2 = 1;
                            }
                        }
                        else
                        {
                            if (calLists[1].ExistingCal.TwoPortSubSets[CalNum.Cal1].PortSelection == calAPort)
                            {
                                foundCalA = true;
                                index1 = 1;
                            }
                            if (calLists[1].ExistingCal.TwoPortSubSets[CalNum.Cal1].PortSelection == otherPort)
                            {
                                foundCalB = true;
                                index2 = 1;
                            }
                        }
                    }
                    // Both calAPort's pair and its complement must be found.
                    if (!foundCalA || !foundCalB)
                    {
                        return HybridCalInputStatus.NotEnoughCal;
                    }
                    // The pair is recorded only once both pairs are found, so a failed input keeps
                    // the previous value.
                    this.calAPortFor2To4 = calAPort;
                    this.lastHybridInputNumPoints = calLists[fewestPointsIndex].ExistingCal.CalPoints;
                    this.lastHybridInputStartFreq = calLists[fewestPointsIndex].ExistingCal.StartFrequency;
                    this.lastHybridInputStopFreq = calLists[fewestPointsIndex].ExistingCal.StopFrequency;
                    this.CreateFreqList(coeffLists[fewestPointsIndex].FrequencyList);
                    // The setup always targets ABCD, whatever calAPort is.
                    this.CalMTToSetupcal(calibrator, CalPort.ABCD, CalMethod.TwoPortsTwoStates, ObneTec.MTEnum.CalType.Fourportcal, HybridCalMethod.TwoPortsToFourPort);
                    // Two-port terms are loaded at calAPort's pair and at its complement, each
                    // from the file that matched it.
                    this.CommonRFStructures.BaseCal.LoadHybridCal(coeffLists[index1], ObneTec.MTEnum.CalType.Twoportcal, p);
                    this.CommonRFStructures.BaseCal.LoadHybridCal(coeffLists[index2], ObneTec.MTEnum.CalType.Twoportcal, otherCalPort);
                }
                catch (Exception exception)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in calling HybridCal HandleTwoPortsToFourPort", exception);
                    status = HybridCalInputStatus.UnKnown;
                }
            }
            catch (VNAArgumentException exception2)
            {
                throw exception2;
            }
            catch (Exception exception3)
            {
                MtELWrapper.WriteErrorToEventLog("Error in HybridCal.", exception3);
                status = HybridCalInputStatus.InvalidFileName;
            }
            return status;
        }

        /// <summary>
        /// Copies the clone's settings into this instance. A null file path leaves its slot
        /// unchanged. Thru model properties are copied for each key of this instance's dictionary,
        /// so the clone's dictionary must hold those keys. A missing key throws, is logged, and
        /// leaves the values copied so far with calAPortFor2To4 unchanged. Last* sweep values and
        /// CanMeasureThru are not copied.
        /// </summary>
        internal void InitializeFromClone(IHybridCal clone)
        {
            try
            {
                this.calType = clone.CalType;
                // Writing by index needs at least four entries in this instance's filePath.
                if (clone.File1PathName != null)
                {
                    this.filePath[0] = clone.File1PathName;
                }
                if (clone.File2PathName != null)
                {
                    this.filePath[1] = clone.File2PathName;
                }
                if (clone.File3PathName != null)
                {
                    this.filePath[2] = clone.File3PathName;
                }
                if (clone.File4PathName != null)
                {
                    this.filePath[3] = clone.File4PathName;
                }
                this.resultantCalPort = clone.ResultantCalPort;
                if (clone.HybridCalTransmissionPorts != null)
                {
                    // Iterates this instance's keys and looks each one up in the clone, updating
                    // the existing models in place rather than replacing them.
                    foreach (KeyValuePair<TransmissionPort, IThruRecipModel> pair in this.HybridCalTransmissionPorts)
                    {
                        TransmissionPort key = pair.Key;
                        pair.Value.Impedance = clone.HybridCalTransmissionPorts[key].Impedance;
                        pair.Value.IsIncluded = clone.HybridCalTransmissionPorts[key].IsIncluded;
                        pair.Value.IsLoadS1P = clone.HybridCalTransmissionPorts[key].IsLoadS1P;
                        pair.Value.IsOldModel = clone.HybridCalTransmissionPorts[key].IsOldModel;
                        pair.Value.Label = clone.HybridCalTransmissionPorts[key].Label;
                        pair.Value.Length = clone.HybridCalTransmissionPorts[key].Length;
                        pair.Value.LineLoss = clone.HybridCalTransmissionPorts[key].LineLoss;
                        pair.Value.RefFrequency = clone.HybridCalTransmissionPorts[key].RefFrequency;
                    }
                }
                this.calAPortFor2To4 = clone.CalAPortFor2To4Port;
            }
            catch (Exception)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of HybridCal.");
            }
        }

        /// <summary>
        /// Resets the hybrid type, paths, resultant ports, sweep values and 2-to-4 first pair to
        /// their start values, with path slots set to empty strings instead of a space.
        /// canMeasureThru is written to the field, so the property setter does not run and
        /// LastHybridInputFreqList keeps its contents. Thru models are not reset.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                this.calType = HybridCalTypes.Standard;
                this.ResetAllFiles();
                this.resultantCalPort = HybridCalResultantCalPorts.AB;
                this.canMeasureThru = false;
                this.lastHybridInputStartFreq = 0.0;
                this.lastHybridInputNumPoints = 0;
                this.lastHybridInputStopFreq = 0.0;
                this.calAPortFor2To4 = TransmissionPort.PortAB;
            }
            catch (Exception)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of HybridCal.");
            }
        }

        /// <summary>
        /// True when the two coefficient sets' frequencies differ, as judged by RFCalibratorHelper;
        /// callers then return FreqInFilesNotSame.
        /// </summary>
        private bool IsInvalidFreq(IRFCalCoefficientCollection calA, IRFCalCoefficientCollection calB)
        {
            return RFCalibratorHelper.IsInvalidFreq(calA, calB);
        }

        /// <summary>
        /// Same check across three coefficient sets, used when three files are loaded.
        /// </summary>
        private bool IsInvalidFreq(IRFCalCoefficientCollection calA, IRFCalCoefficientCollection calB, IRFCalCoefficientCollection calC)
        {
            return RFCalibratorHelper.IsInvalidFreq(calA, calB, calC);
        }

        /// <summary>
        /// List form, used by HandleOnePortToFourPort when four files are loaded.
        /// </summary>
        private bool IsInvalidFreq(List<IRFCalCoefficientCollection> coeffs)
        {
            return RFCalibratorHelper.IsInvalidFreq(coeffs);
        }

        /// <summary>
        /// Entry point for every resultant port set. It records the request in ResultantCalPort,
        /// CalType and filePath before validation, so these reflect the last request even when it
        /// fails. numFiles outside 1 to 4 gives NotEnoughCalLoaded without touching them. For
        /// TwoPortsToFourPort the first pair is fixed to AB, so CD is its complement;
        /// InputHybridCalSetupForTwoPortToFourPort lets the caller choose the pair.
        /// </summary>
        internal HybridCalInputStatus InputHybridCalSetup(IRFCalibrator calibrator, HybridCalTypes calType, HybridCalResultantCalPorts calPort, int numFiles, string file1Path, string file2Path, string file3Path, string file4Path)
        {
            HybridCalInputStatus status = HybridCalInputStatus.Valid;
            // Replaces commParam before anything reads BaseCal or SysCtrl. The cast sits outside
            // the try, so a non-RFCalibrator throws InvalidCastException straight to the caller.
            this.CommonRFStructures = ((RFCalibrator) calibrator).CommonRFAccess;
            try
            {
                HybridCalMethod method = this.GetAppropriateHybridMethod(calPort, calType);
                // Method selection runs first, but a bad file count stops before any state is
                // stored.
                if ((numFiles < 1) || (numFiles > MaxFile))
                {
                    status = HybridCalInputStatus.NotEnoughCalLoaded;
                }
                if (status == HybridCalInputStatus.Valid)
                {
                    List<string> fileNames = new List<string>();
                    // Example: numFiles 2 keeps file1Path and file2Path and ignores the other two
                    // paths. numFiles 4 falls to the default branch.
                    switch (numFiles)
                    {
                        case 1:
                            fileNames.Add(file1Path);
                            break;

                        case 2:
                            fileNames.Add(file1Path);
                            fileNames.Add(file2Path);
                            break;

                        case 3:
                            fileNames.Add(file1Path);
                            fileNames.Add(file2Path);
                            fileNames.Add(file3Path);
                            break;

                        default:
                            fileNames.Add(file1Path);
                            fileNames.Add(file2Path);
                            fileNames.Add(file3Path);
                            fileNames.Add(file4Path);
                            break;
                    }
                    this.ResultantCalPort = calPort;
                    this.CalType = calType;
                    // The old slots are cleared before the new paths go in, so stale paths from a
                    // previous request cannot remain.
                    this.filePath.Clear();
                    foreach (string file in fileNames)
                    {
                        this.filePath.Add(file);
                    }
                    // Pads the unused slots with a space so filePath stays at four entries.
                    for (int i = this.filePath.Count; i < MaxFile; i++)
                    {
                        string item = " ";
                        this.filePath.Add(item);
                    }
                    List<RFCalibrator> calList = new List<RFCalibrator>();
                    List<IRFCalCoefficientCollection> coeffList = new List<IRFCalCoefficientCollection>();
                    // Placeholders so InitialValidation can assign by index; both lists hold
                    // exactly numFiles entries.
                    for (int j = 0; j < numFiles; j++)
                    {
                        calList.Add(null);
                        coeffList.Add(null);
                    }
                    // Unzips, loads and validates the files, filling calList and coeffList by file
                    // index.
                    status = this.InitialValidation(calPort, fileNames, ref calList, ref coeffList, method);
                    if (status == HybridCalInputStatus.Valid)
                    {
                        switch (method)
                        {
                            case HybridCalMethod.OnePortToTwoPort:
                                status = this.HandleOnePortToTwoPort(calibrator, calPort, fileNames, calList, coeffList);
                                break;

                            case HybridCalMethod.OnePortToThreePort:
                                status = this.HandleOnePortToThreePort(calibrator, calPort, fileNames, calList, coeffList);
                                break;

                            case HybridCalMethod.OnePortToFourPort:
                                status = this.HandleOnePortToFourPort(calibrator, calPort, fileNames, calList, coeffList);
                                break;

                            case HybridCalMethod.TwoPortsToFourPort:
                                status = this.HandleTwoPortsToFourPort(calibrator, TransmissionPort.PortAB, fileNames, calList, coeffList, TransmissionPort.PortAB);
                                break;
                        }
                    }
                }
            }
            catch (VNAArgumentException exception)
            {
                // VNAArgumentException goes to the caller; any other exception is logged and
                // reported as InvalidFileName.
                throw exception;
            }
            catch (Exception exception2)
            {
                MtELWrapper.WriteErrorToEventLog("Error in HybridCal.", exception2);
                status = HybridCalInputStatus.InvalidFileName;
            }
            finally
            {
                // Only a Valid result sets this flag, and this method does not clear it on
                // failure, so an earlier success stays visible.
                if (status == HybridCalInputStatus.Valid)
                {
                    this.CanMeasureThru = true;
                }
            }
            return status;
        }

        /// <summary>
        /// Variant where the caller picks calAPort and gives one or two files. method is still
        /// derived from calPort and calType and passed to CheckIfValid, so validation follows that
        /// method's rules, while the handler is always HandleTwoPortsToFourPort. Path recording,
        /// padding and the CanMeasureThru rule match InputHybridCalSetup.
        /// </summary>
        internal HybridCalInputStatus InputHybridCalSetupForTwoPortToFourPort(IRFCalibrator calibrator, HybridCalTypes calType, HybridCalResultantCalPorts calPort, int numFiles, TransmissionPort calAPort, string file1Path, string file2Path)
        {
            HybridCalInputStatus status = HybridCalInputStatus.Valid;
            this.CommonRFStructures = ((RFCalibrator) calibrator).CommonRFAccess;
            try
            {
                HybridCalMethod method = this.GetAppropriateHybridMethod(calPort, calType);
                // Only one or two files are accepted; any other count gives NotEnoughCalLoaded.
                if ((numFiles < 1) || (numFiles > 2))
                {
                    status = HybridCalInputStatus.NotEnoughCalLoaded;
                }
                if (status == HybridCalInputStatus.Valid)
                {
                    List<string> fileNames = new List<string>();
                    switch (numFiles)
                    {
                        case 1:
                            fileNames.Add(file1Path);
                            break;

                        default:
                            fileNames.Add(file1Path);
                            fileNames.Add(file2Path);
                            break;
                    }
                    this.ResultantCalPort = calPort;
                    this.CalType = calType;
                    this.filePath.Clear();
                    foreach (string file in fileNames)
                    {
                        this.filePath.Add(file);
                    }
                    for (int i = this.filePath.Count; i < MaxFile; i++)
                    {
                        string item = " ";
                        this.filePath.Add(item);
                    }
                    List<RFCalibrator> calList = new List<RFCalibrator>();
                    List<IRFCalCoefficientCollection> coeffList = new List<IRFCalCoefficientCollection>();
                    for (int j = 0; j < numFiles; j++)
                    {
                        calList.Add(null);
                        coeffList.Add(null);
                    }
                    status = this.InitialValidation(calPort, fileNames, ref calList, ref coeffList, method);
                    if (status == HybridCalInputStatus.Valid)
                    {
                        // calAPort is passed both as the pair argument and as the first pair that
                        // the handler records.
                        status = this.HandleTwoPortsToFourPort(calibrator, calAPort, fileNames, calList, coeffList, calAPort);
                    }
                }
            }
            catch (VNAArgumentException exception)
            {
                throw exception;
            }
            catch (Exception exception2)
            {
                MtELWrapper.WriteErrorToEventLog("Error in HybridCal.", exception2);
                status = HybridCalInputStatus.InvalidFileName;
            }
            finally
            {
                if (status == HybridCalInputStatus.Valid)
                {
                    this.CanMeasureThru = true;
                }
            }
            return status;
        }

        /// <summary>
        /// Checks and loads the input files in stages, each stage stopping at the first failure.
        /// All files must exist; each file is unzipped into its own folder; each calibrator is read
        /// from ChRFCalibrator.xml there and checked against the system port configuration; then
        /// CheckIfValid runs. coeffList is filled only when every stage passes.
        /// </summary>
        private HybridCalInputStatus InitialValidation(HybridCalResultantCalPorts calPort, List<string> fileNames, ref List<RFCalibrator> calList, ref List<IRFCalCoefficientCollection> coeffList, HybridCalMethod method)
        {
            HybridCalInputStatus status = HybridCalInputStatus.Valid;
            for (int i = 0; i < fileNames.Count; i++)
            {
                // All existence checks run before any unzipping, so a missing second file leaves
                // the folders untouched.
                if (!RFCalibratorHelper.CheckFileExist(fileNames[i]))
                {
                    return HybridCalInputStatus.InvalidFileName;
                }
            }
            List<string> list = new List<string>(fileNames.Count);
            // j starts at 1, so file k goes to folder File(k+1). For example, two files use File1
            // and File2, and every call reuses the same folders.
            for (int j = 1; j < (fileNames.Count + 1); j++)
            {
                string item = this.CommonRFStructures.SysCtrl.SystemPath.SerializationPath + "File" + j.ToString();
                list.Add(item);
            }
            try
            {
                for (int k = 0; k < fileNames.Count; k++)
                {
                    // Extraction failures other than VNAArgumentException propagate to the Input
                    // method, which maps them to InvalidFileName.
                    SerializerDeserializerFilesHandler.UnzipToPredefineFolder(fileNames[k], list[k]);
                }
            }
            catch (VNAArgumentException exception)
            {
                throw exception;
            }
            try
            {
                int index;
                for (index = 0; index < fileNames.Count; index++)
                {
                    // A rejected file leaves later calList entries null; the caller then stops on
                    // the IncompatibleFile status.
                    calList[index] = RFCalibratorHelper.GetRFCalibrator(list[index] + @"\ChRFCalibrator.xml");
                    if (RFCalibratorHelper.IsIncompatiblePortsInFile(calList[index], this.CommonRFStructures.SysConfig))
                    {
                        return HybridCalInputStatus.IncompatibleFile;
                    }
                }
                // Runs only after every file has loaded, so CheckIfCalExist never sees a null
                // entry.
                status = this.CheckIfValid(calList, method);
                if (status == HybridCalInputStatus.Valid)
                {
                    for (index = 0; index < calList.Count; index++)
                    {
                        // Coefficients come from each loaded calibrator in file order, matching
                        // the calList indices the Handle methods use.
                        coeffList[index] = calList[index].CoefficientsCollection;
                    }
                    return status;
                }
            }
            catch (VNAArgumentException exception2)
            {
                throw exception2;
            }
            return status;
        }

        /// <summary>
        /// True only when the size of the port set matches calType: a pair for two-port, a triple
        /// for three-port, ABCD for four-port. Any other cal type gives false.
        /// </summary>
        private bool ValidatePort(HybridCalResultantCalPorts port, CalType calType)
        {
            bool isValid = false;
            switch (calType)
            {
                case ObneTec.MTEnum.CalType.Twoportcal:
                    switch (port)
                    {
                        case HybridCalResultantCalPorts.AB:
                        case HybridCalResultantCalPorts.AC:
                        case HybridCalResultantCalPorts.AD:
                        case HybridCalResultantCalPorts.BC:
                        case HybridCalResultantCalPorts.BD:
                        case HybridCalResultantCalPorts.CD:
                            isValid = true;
                            break;

                        default:
                            isValid = false;
                            break;
                    }
                    break;

                case ObneTec.MTEnum.CalType.Threeportcal:
                    switch (port)
                    {
                        case HybridCalResultantCalPorts.ABC:
                        case HybridCalResultantCalPorts.ABD:
                        case HybridCalResultantCalPorts.ACD:
                        case HybridCalResultantCalPorts.BCD:
                            isValid = true;
                            break;

                        default:
                            isValid = false;
                            break;
                    }
                    break;

                case ObneTec.MTEnum.CalType.Fourportcal:
                    if (port == HybridCalResultantCalPorts.ABCD)
                    {
                        isValid = true;
                    }
                    break;
            }
            return isValid;
        }

        /// <summary>
        /// The Input methods set this true after a Valid setup.
        /// </summary>
        public bool CanMeasureThru
        {
            get
            {
                return this.canMeasureThru;
            }
            internal set
            {
                this.canMeasureThru = value;
                // Setting false drops the frequency list to null only when it has entries; an
                // empty list is kept, so readers must handle both null and empty.
                if (!this.canMeasureThru && (this.LastHybridInputFreqList != null) && (this.LastHybridInputFreqList.Count > 0))
                {
                    this.LastHybridInputFreqList = null;
                }
            }
        }

        /// <summary>
        /// HandleTwoPortsToFourPort derives the complementary pair from this value; serialized as
        /// CalA2To4Port.
        /// </summary>
        public TransmissionPort CalAPortFor2To4Port
        {
            get
            {
                return this.calAPortFor2To4;
            }
            internal set
            {
                this.calAPortFor2To4 = value;
            }
        }

        public HybridCalTypes CalType
        {
            get
            {
                return this.calType;
            }
            internal set
            {
                this.calType = value;
            }
        }

        /// <summary>
        /// Slot 0 of filePath; a single space or an empty string means no file.
        /// </summary>
        public string File1PathName
        {
            get
            {
                return this.filePath[0];
            }
        }

        public string File2PathName
        {
            get
            {
                return this.filePath[1];
            }
        }

        public string File3PathName
        {
            get
            {
                return this.filePath[2];
            }
        }

        public string File4PathName
        {
            get
            {
                return this.filePath[3];
            }
        }

        /// <summary>
        /// Returns the internal list itself, so a caller's changes alter this object's paths and
        /// the File*PathName values.
        /// </summary>
        public List<string> FilePaths
        {
            get
            {
                return this.filePath;
            }
        }

        /// <summary>
        /// Sets slots 0 to 3 to empty strings in place; needs at least MaxFile entries.
        /// </summary>
        public void ResetAllFiles()
        {
            for (int i = 0; i < MaxFile; i++)
            {
                this.filePath[i] = "";
            }
        }

        public IDictionary<TransmissionPort, IThruRecipModel> HybridCalTransmissionPorts
        {
            get
            {
                return this.transmissionPorts;
            }
            internal set
            {
                this.transmissionPorts = value;
            }
        }

        /// <summary>
        /// Shared base calibration reached through the current commParam; CalMTToSetupcal creates
        /// it when null.
        /// </summary>
        private Rendalor.Calibration.BaseCal BaseCal
        {
            get
            {
                return this.CommonRFStructures.BaseCal;
            }
        }

        private Rendalor.Calibration.CalFactory CalFactory
        {
            get
            {
                return this.CommonRFStructures.CalFactory;
            }
        }

        /// <summary>
        /// Alias of commParam; the Input methods assign the calibrator's access object through it.
        /// </summary>
        private IICommonRFCalParamAccess CommonRFStructures
        {
            get
            {
                return this.commParam;
            }
            set
            {
                this.commParam = value;
            }
        }

        internal double LastHybridInputStartFreq
        {
            get
            {
                return this.lastHybridInputStartFreq;
            }
            set
            {
                this.lastHybridInputStartFreq = value;
            }
        }

        /// <summary>
        /// Frequencies of the fewest-points input file. CreateFreqList replaces it on each
        /// successful match, and setting CanMeasureThru to false sets it to null.
        /// </summary>
        internal List<double> LastHybridInputFreqList
        {
            get
            {
                return this.lastInputFreqList;
            }
            set
            {
                this.lastInputFreqList = value;
            }
        }

        internal int LastHybridInputNumPoints
        {
            get
            {
                return this.lastHybridInputNumPoints;
            }
            set
            {
                this.lastHybridInputNumPoints = value;
            }
        }

        internal double LastHybridInputStopFreq
        {
            get
            {
                return this.lastHybridInputStopFreq;
            }
            set
            {
                this.lastHybridInputStopFreq = value;
            }
        }

        /// <summary>
        /// Serialized as ResultantCalPort; the Input methods set it from the request before
        /// validation.
        /// </summary>
        public HybridCalResultantCalPorts ResultantCalPort
        {
            get
            {
                return this.resultantCalPort;
            }
            internal set
            {
                this.resultantCalPort = value;
            }
        }

    }
}
