/*
 * Keeps the two LRX calibration subsets, CalA and CalB, and works out which ports they and the
 * three-port options use. It turns those choices into the CalPort value that it writes to the
 * parent's PortSelection. The Parent setter builds the subsets if none exist and hands the parent
 * to each row. The public setters check a requested port against the hardware layout: with an
 * external ports test set all four ports are available, and without one only ports 1 and 2. Each
 * setter then recomputes the outer port selection through GetCalPort. Its ISerializable members
 * save and restore the list, the three-port settings and the singleton setup, but not the parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Soap;
using VallaLio.Impl.PostProcessing.Calibration;
using ObneTec.PostProcessing.Calibration;
using ObneTec.MTEnum;
using ObneTec.VNAException;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// Custom serialization is used, so the parent link is not part of the saved state and must be
    /// set again through Parent after deserialization.
    /// </summary>
    [Serializable()]
    class LRXSubSetCollection: ILRXSubSetCollection, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Holds CalA at index 0 and CalB at index 1; the indexer, CalA, CalB and SetCalBIsUsed all
        /// rely on that order.
        /// </summary>
        private List<ILRXSubSet> coll;
        /// <summary>
        /// Source of the system configuration and the current calibration type; most members read
        /// through it, so it must be set before they are used.
        /// </summary>
        private IICommonRFCalParamAccess parent;

        /// <summary>
        /// Chooses between the throwaway-singleton and the double-LRL branches of GetCalPort when
        /// the calibration type is three-port.
        /// </summary>
        private LRXThreePortCalType threePortCalType;
        /// <summary>
        /// Second LRL pair for the double-LRL three-port case; GetCalPort combines it with CalA's
        /// pair to form the three-port set.
        /// </summary>
        private TransmissionPort threePortTwoLRLPort = TransmissionPort.PORTS_2_3;
        /// <summary>
        /// Holds the single-ended port and the thru location read by ThreePortSingleEndedPort and
        /// ThreePortSingletonThruPort.
        /// </summary>
        private ILRXSingletonSetup singleTonSetup;

        /// <summary>
        /// Reads straight from Parent, so it throws if no parent has been assigned yet.
        /// </summary>
        private CalType CurrentCalType
        {
            get
            {
                return Parent.CalType;
            }
        }

        /// <summary>
        /// The setter builds the subsets only when none exist. This covers a deserialized instance
        /// whose list failed to load, and an instance after CleanUpObjects. It then points every
        /// row at the new parent.
        /// </summary>
        internal IICommonRFCalParamAccess Parent 
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
                
                if (coll == null)
                {
                    // A plain two-port layout allows 2 ports, and an external ports test set
                    // raises this to 4.
                    int maxPorts = 2;
                    if (parent.SysConfig.IsExternalPortsTestSetOn) 
                    {
                        maxPorts = 4;
                    }
                    CreateCollections(maxPorts, parent);
                }

                // Re-checked because the list may already exist (constructor or deserialization),
                // in which case the rows still need the new parent.
                if (coll != null)
                {
                    foreach (ILRXSubSet row in coll)
                    {
                        ((LRXSubSet)row).SetParent(parent);
                    }
                }
            }
        }

        #region Constructor

        /// <summary>
        /// The maxCal argument is not read. The list is built here first, so the later Parent
        /// assignment finds the list present and only attaches the parent to the rows.
        /// </summary>
        public LRXSubSetCollection(int maxPorts, CalNum maxCal, IICommonRFCalParamAccess p)
        {
            CreateCollections(maxPorts, p);

            // Created before Parent is assigned so the singleton setup is present for any later
            // three-port lookups.
            singleTonSetup = new LRXSingletonSetup();

            Parent = p;
        }

        /// <summary>
        /// Always builds exactly two subsets in CalA, CalB order. The starting pairs depend on the
        /// hardware: 1-3 and 2-4 with the external test set, or 1-2 for both without it.
        /// </summary>
        private void CreateCollections(int maxPorts, IICommonRFCalParamAccess p)
        {
            coll = new List<ILRXSubSet>();

            // With the external set the two subsets start on complementary pairs that cover all
            // four ports, matching the pairing that SetCalAPort maintains.
            if (p.SysConfig.IsExternalPortsTestSetOn)
            {
                LRXSubSet calA = new LRXSubSet(maxPorts, p, CalNum.CALA
                    , TransmissionPort.PORTS_1_3, true);
                coll.Add(calA);

                ILRXSubSet calB = new LRXSubSet(maxPorts, p, CalNum.CALB
                    , TransmissionPort.PORTS_2_4, false);
                coll.Add(calB);
            }
            else
            {
                LRXSubSet calA = new LRXSubSet(maxPorts, p, CalNum.CALA
                    , TransmissionPort.PORTS_1_2, true);
                coll.Add(calA);

                ILRXSubSet calB = new LRXSubSet(maxPorts, p, CalNum.CALB
                    , TransmissionPort.PORTS_1_2, false);
                coll.Add(calB);
            }
        }

        #endregion Constructor

        #region Serialize Methods

        /// <summary>
        /// Entries are read in the order they were written. Any failure is swallowed, so the fields
        /// read after the failing entry keep their defaults.
        /// </summary>
        protected LRXSubSetCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                coll = (List<ILRXSubSet>)info.GetValue("List", typeof(List<ILRXSubSet>));
                threePortCalType = (LRXThreePortCalType)info.GetValue("ThreePortCalType", typeof(LRXThreePortCalType));
                threePortTwoLRLPort = (TransmissionPort)info.GetValue("ThreePortTwoLRLPort", typeof(TransmissionPort));
                singleTonSetup = (ILRXSingletonSetup)info.GetValue("SingletonSetup", typeof(ILRXSingletonSetup));
            }
            catch
            { }
            finally
            {
                // Runs even when reading failed. This guarantees a singleton setup exists, which
                // ThreePortSingletonThruPort and the ThreePortSingleEndedPort setter dereference.
                if (singleTonSetup == null)
                {
                    SingletonSetup = new LRXSingletonSetup();
                }
            }
        }

        /// <summary>
        /// Writes the four entries read back by the serialization constructor, under the same
        /// names; changing a name breaks loading of previously saved data.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                info.AddValue("List", coll);
                info.AddValue("ThreePortCalType", threePortCalType);
                info.AddValue("ThreePortTwoLRLPort", threePortTwoLRLPort);
                
                // The singleton setup is added in its own try so a failure there is swallowed
                // without touching the three entries already added.
                try
                {
                    info.AddValue("SingletonSetup", singleTonSetup);
                }
                catch 
                {}
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Releases the subsets and the singleton setup. Afterwards the indexer, Count and
        /// enumeration fail because the list is null, until a new Parent assignment rebuilds the
        /// subsets.
        /// </summary>
        internal void CleanUpObjects()
        {
            singleTonSetup = null;

            // Clears each row's calculated matches before the list itself is dropped; rows whose
            // matches are null are skipped.
            foreach (ILRXSubSet row in coll)
            {
                if (row.CalculatedMatches != null)
                {
                    row.CalculatedMatches.Clear();
                }
            }

            // The list is emptied before the reference is dropped, so anything else still holding
            // the same list instance also sees it empty.
            coll.Clear();
            coll = null;
        }

        #endregion Serialize Methods

        #region ILRXSubSetCollection Members

        /// <summary>
        /// Uses the CalNum value directly as a list index, so a key whose numeric value is not 0 or
        /// 1 throws an out-of-range exception.
        /// </summary>
        public ILRXSubSet this[CalNum key]
        {
            get
            {
                return coll[(int) key];
            }
            internal set
            {
                coll[(int)key] = value;
            }
        }

        /// <summary>
        /// Enumerates the live list in CalA, CalB order; changing the list through the indexer
        /// setter while enumerating invalidates the enumerator.
        /// </summary>
        public IEnumerator<ILRXSubSet> GetEnumerator()
        {
            return coll.GetEnumerator();
        }

        /// <summary>
        /// Two after construction, and it throws once CleanUpObjects has nulled the list.
        /// </summary>
        public int Count
        {
            get
            {
                return coll.Count;
            }
        }

        /// <summary>
        /// With the external test set, this marks CalB as used or unused and refreshes the outer
        /// port selection. Without the test set, enabling CalB is rejected and disabling it does
        /// nothing.
        /// </summary>
        public void SetCalBIsUsed(bool val)
        {
            try
            {
                // CalB can only take ports 3 and 4 when the external test set supplies them, so
                // the flag is only applied in that configuration.
                if (Parent.SysConfig.IsExternalPortsTestSetOn)
                {
                    ((LRXSubSet)coll[1]).IsUsed = val;
                    SetOuterPortSelection();
                }
                else if (val) 
                {
                    // Thrown inside the try, so it reaches the first catch below and is passed on
                    // to the caller rather than logged.
                    throw new VNAArgumentException(ExceptionEnum.INVALID_HW_CONFIGURATION,
                            "Not Allow with only two ports,need external test set.", "Not Allowed.");
                }
            }
            catch (VNAArgumentException limitException)
            {
                // Configuration errors go back to the caller; any other exception is only logged,
                // and the method then returns normally.
                throw limitException;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetCalBIsUsed.", ex);
            }
        }

        /// <summary>
        /// The cast throws if index 0 holds an ILRXSubSet that is not an LRXSubSet, for example one
        /// placed there through the internal indexer setter.
        /// </summary>
        private LRXSubSet CalA
        {
            get
            {
                return (LRXSubSet)coll[0];
            }
        }

        /// <summary>
        /// Same cast rule as CalA, applied to index 1.
        /// </summary>
        private LRXSubSet CalB
        {
            get
            {
                return (LRXSubSet)coll[1];
            }
        }

        /// <summary>
        /// Every setter that changes a port choice ends here, so the parent always receives the
        /// CalPort computed from the current state.
        /// </summary>
        internal void SetOuterPortSelection()
        {
            Parent.PortSelection = GetCalPort();
        }

        /// <summary>
        /// Brings the subsets back to pairs the hardware allows, without pushing the result to the
        /// parent. With the test set, CalA on 1-2 or 3-4 is moved to 1-3 with CalB on 2-4; without
        /// it, CalB is turned off and CalA forced to 1-2.
        /// </summary>
        internal void ValidateCalPort()
        {
            if (Parent.SysConfig.IsExternalPortsTestSetOn)
            {
                // Only these two CalA pairs are corrected; 1-3, 1-4, 2-3 and 2-4 are already valid
                // with the test set and are left as they are.
                if (CalA.PortSelection == TransmissionPort.PORTS_1_2 || CalA.PortSelection == TransmissionPort.PORTS_3_4)
                {
                    CalA.PortSelection = TransmissionPort.PORTS_1_3;
                    CalB.PortSelection = TransmissionPort.PORTS_2_4;
                }
            }
            else
            {
                // A two-port instrument has no ports for CalB, so it is disabled outright.
                CalB.IsUsed = false;
                CalA.PortSelection = TransmissionPort.PORTS_1_2;
            }
        }

        /// <summary>
        /// Computes the combined port set for the current calibration type. Without the test set it
        /// also forces CalA to 1-2 as a side effect. A three-port case that matches no branch keeps
        /// the starting value: 1-3 with the test set, 1-2 without.
        /// </summary>
        public CalPort GetCalPort()
        {
            CalPort port = CalPort.PORTS_1_3;
            // For example, without the test set a CalA left on 1-3 is reset here to 1-2. The
            // result then starts as PORTS_1_2 before the type-specific branches run.
            if (!Parent.SysConfig.IsExternalPortsTestSetOn)
            {
                port = CalPort.PORTS_1_2;
                if (CalA.PortSelection != TransmissionPort.PORTS_1_2)
                {
                    CalA.PortSelection = TransmissionPort.PORTS_1_2;
                }
            }

            // Three-port results come from joining CalA's pair with one more port, taken either
            // from the single-ended port or from the second LRL pair.
            if (CurrentCalType == CalType.RESPONSE_3PORT_LRX)
            {
                // Throwaway case: the single-ended port is added to CalA's pair. For example, CalA
                // 1-3 with the single-ended port on 4 gives PORTS_1_3_4. A single-ended port that
                // coincides with a CalA port matches no case, and the starting value is kept.
                if (threePortCalType == LRXThreePortCalType.THROWAWAY)
                {
                    switch (CalA.PortSelection)
                    {
                        case TransmissionPort.PORTS_1_2:
                            switch (ThreePortSingleEndedPort)
                            {
                                case PortNumberEnum.PortNum3:
                                    port = CalPort.PORTS_1_2_3;
                                    break;
                                case PortNumberEnum.PortNum4:
                                    port = CalPort.PORTS_1_2_4;
                                    break;
                            }
                            break;
                        case TransmissionPort.PORTS_1_3:
                            switch (ThreePortSingleEndedPort)
                            {
                                case PortNumberEnum.PortNum2:
                                    port = CalPort.PORTS_1_2_3;
                                    break;
                                case PortNumberEnum.PortNum4:
                                    port = CalPort.PORTS_1_3_4;
                                    break;
                            }
                            break;
                        case TransmissionPort.PORTS_1_4:
                            switch (ThreePortSingleEndedPort)
                            {
                                case PortNumberEnum.PortNum3:
                                    port = CalPort.PORTS_1_3_4;
                                    break;
                                case PortNumberEnum.PortNum2:
                                    port = CalPort.PORTS_1_2_4;
                                    break;
                            }
                            break;
                        case TransmissionPort.PORTS_2_3:
                            switch (ThreePortSingleEndedPort)
                            {
                                case PortNumberEnum.PortNum1:
                                    port = CalPort.PORTS_1_2_3;
                                    break;
                                case PortNumberEnum.PortNum4:
                                    port = CalPort.PORTS_2_3_4;
                                    break;
                            }
                            break;
                        case TransmissionPort.PORTS_2_4:
                            switch (ThreePortSingleEndedPort)
                            {
                                case PortNumberEnum.PortNum3:
                                    port = CalPort.PORTS_2_3_4;
                                    break;
                                case PortNumberEnum.PortNum1:
                                    port = CalPort.PORTS_1_2_4;
                                    break;
                            }
                            break;
                        case TransmissionPort.PORTS_3_4:
                            switch (ThreePortSingleEndedPort)
                            {
                                case PortNumberEnum.PortNum1:
                                    port = CalPort.PORTS_1_3_4;
                                    break;
                                case PortNumberEnum.PortNum2:
                                    port = CalPort.PORTS_2_3_4;
                                    break;
                            }
                            break;
                        default:
                            break;
                    }
                }
                else // Double LRL
                {
                    // The second LRL pair must share one port with CalA's pair. For example, CalA
                    // 2-4 with a second pair of 2-3 gives PORTS_2_3_4. CalA on 1-2 or 3-4 has no
                    // case here and keeps the starting value.
                    switch (CalA.PortSelection)
                    {
                        case TransmissionPort.PORTS_1_3:
                            switch (threePortTwoLRLPort)
                            {
                                case TransmissionPort.PORTS_1_4:
                                    port = CalPort.PORTS_1_3_4;
                                    break;
                                case TransmissionPort.PORTS_2_3:
                                    port = CalPort.PORTS_1_2_3;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case TransmissionPort.PORTS_1_4:
                            switch (threePortTwoLRLPort)
                            {
                                case TransmissionPort.PORTS_1_3:
                                    port = CalPort.PORTS_1_3_4;
                                    break;
                                case TransmissionPort.PORTS_2_4:
                                    port = CalPort.PORTS_1_2_4;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case TransmissionPort.PORTS_2_3:
                            switch (threePortTwoLRLPort)
                            {
                                case TransmissionPort.PORTS_1_3:
                                    port = CalPort.PORTS_1_2_3;
                                    break;
                                case TransmissionPort.PORTS_2_4:
                                    port = CalPort.PORTS_2_3_4;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case TransmissionPort.PORTS_2_4:
                            switch (threePortTwoLRLPort)
                            {
                                case TransmissionPort.PORTS_1_4:
                                    port = CalPort.PORTS_1_2_4;
                                    break;
                                case TransmissionPort.PORTS_2_3:
                                    port = CalPort.PORTS_2_3_4;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        default:
                            break;
                    }

                }
            }
            else if (CurrentCalType == CalType.RESPONSE_4PORT_LRX)
            {
                // A four-port calibration always spans every port, whatever the subsets hold.
                port = CalPort.PORTS_1_2_3_4;
            }
            else
            // Response or Isolation 2 port
            {
                // Two-port response or isolation: CalB in use with the test set means both
                // complementary pairs are measured, so all four ports are reported.
                if (CalB.IsUsed && Parent.SysConfig.IsExternalPortsTestSetOn)
                {
                    port = CalPort.PORTS_1_2_3_4;
                }
                else
                {
                    // Otherwise the result is CalA's pair mapped to the CalPort of the same name.
                    // For example, CalA 2-3 gives PORTS_2_3; a pair with no case keeps the
                    // starting value.
                    switch (CalA.PortSelection)
                    {
                        case TransmissionPort.PORTS_1_2:
                            port = CalPort.PORTS_1_2;
                            break;
                        case TransmissionPort.PORTS_1_3:
                            port = CalPort.PORTS_1_3;
                            break;
                        case TransmissionPort.PORTS_1_4:
                            port = CalPort.PORTS_1_4;
                            break;
                        case TransmissionPort.PORTS_2_3:
                            port = CalPort.PORTS_2_3;
                            break;
                        case TransmissionPort.PORTS_2_4:
                            port = CalPort.PORTS_2_4;
                            break;
                        case TransmissionPort.PORTS_3_4:
                            port = CalPort.PORTS_3_4;
                            break;
                    }
                }
            }
            return port;
        }

        /// <summary>
        /// Sets CalA's pair and derives CalB as the two remaining ports (for example 1-3 gives
        /// 2-4). It moves the single-ended port off CalA's ports and keeps the second LRL pair
        /// sharing one port with CalA. Both subsets are then assigned and the parent's selection
        /// refreshed.
        /// </summary>
        public void SetCalAPort(TransmissionPort port)
        {
            try
            {
                TransmissionPort calAPort = port;
                // With the test set, 1-2 and 3-4 are rejected because CalB would be their
                // complement, which these pairs do not support here. Without the test set the
                // stored CalA pair is forced to 1-2.
                if (Parent.SysConfig.IsExternalPortsTestSetOn)
                {
                    if (port == TransmissionPort.PORTS_1_2 || port == TransmissionPort.PORTS_3_4)
                    {
                        throw new VNAArgumentException(ExceptionEnum.INVALID_HW_CONFIGURATION,
                            "1-2,3-4 combos are not allowed.", "Not Allowed.");
                    }
                }
                else if (calAPort != TransmissionPort.PORTS_1_2)
                {
                    // Only the stored CalA pair is replaced; the switch below still uses the
                    // requested port. So on a two-port setup a request of 1-3 stores CalA 1-2 but
                    // CalB 2-4.
                    calAPort = TransmissionPort.PORTS_1_2;
                }

                // Starting value kept for 3-4, which has no case in the switch.
                TransmissionPort calBPort = TransmissionPort.PORTS_3_4;
                // Setting ThreePortSingleEndedPort here may already refresh the parent in
                // three-port mode; the final SetOuterPortSelection call repeats it once both
                // subsets hold their new pairs.
                switch (port)
                {
                    case TransmissionPort.PORTS_1_2:
                        calBPort = TransmissionPort.PORTS_3_4;
                        if (ThreePortSingleEndedPort == PortNumberEnum.PortNum1 ||
                            ThreePortSingleEndedPort == PortNumberEnum.PortNum2)
                        {
                            ThreePortSingleEndedPort = PortNumberEnum.PortNum3;
                        }
                        break;
                    case TransmissionPort.PORTS_1_3:
                        calBPort = TransmissionPort.PORTS_2_4;
                        if (ThreePortSingleEndedPort == PortNumberEnum.PortNum1 ||
                            ThreePortSingleEndedPort == PortNumberEnum.PortNum3)
                        {
                            ThreePortSingleEndedPort = PortNumberEnum.PortNum2;
                        }
                        // The field is written directly, so no refresh happens here. A pair that
                        // shares no port with 1-3, or one outside the allowed set, is replaced by
                        // 1-4, the first value validateCalBPortForTwoLRL accepts for 1-3.
                        if (threePortTwoLRLPort != TransmissionPort.PORTS_1_4 &&
                            threePortTwoLRLPort != TransmissionPort.PORTS_2_3)
                        {
                            threePortTwoLRLPort = TransmissionPort.PORTS_1_4;
                        }
                        break;
                    case TransmissionPort.PORTS_1_4:
                        calBPort = TransmissionPort.PORTS_2_3;
                        if (ThreePortSingleEndedPort == PortNumberEnum.PortNum1 ||
                            ThreePortSingleEndedPort == PortNumberEnum.PortNum4)
                        {
                            ThreePortSingleEndedPort = PortNumberEnum.PortNum3;
                        }
                        if (threePortTwoLRLPort != TransmissionPort.PORTS_1_3 &&
                            threePortTwoLRLPort != TransmissionPort.PORTS_2_4)
                        {
                            threePortTwoLRLPort = TransmissionPort.PORTS_1_3;
                        }
                        break;
                    case TransmissionPort.PORTS_2_4:
                        calBPort = TransmissionPort.PORTS_1_3;
                        if (ThreePortSingleEndedPort == PortNumberEnum.PortNum2 ||
                            ThreePortSingleEndedPort == PortNumberEnum.PortNum4)
                        {
                            ThreePortSingleEndedPort = PortNumberEnum.PortNum1;
                        }
                        if (threePortTwoLRLPort != TransmissionPort.PORTS_1_4 &&
                            threePortTwoLRLPort != TransmissionPort.PORTS_2_3)
                        {
                            threePortTwoLRLPort = TransmissionPort.PORTS_1_4;
                        }
                        break;
                    case TransmissionPort.PORTS_2_3:
                        calBPort = TransmissionPort.PORTS_1_4;
                        if (ThreePortSingleEndedPort == PortNumberEnum.PortNum2 ||
                            ThreePortSingleEndedPort == PortNumberEnum.PortNum3)
                        {
                            ThreePortSingleEndedPort = PortNumberEnum.PortNum1;
                        }
                        if (threePortTwoLRLPort != TransmissionPort.PORTS_1_3 &&
                            threePortTwoLRLPort != TransmissionPort.PORTS_2_4)
                        {
                            threePortTwoLRLPort = TransmissionPort.PORTS_1_3;
                        }
                        break;
                }
                // The subsets are updated only after the adjustments, so any refresh triggered
                // above still saw the old pairs; the call below corrects that.
                CalA.PortSelection = calAPort;
                CalB.PortSelection = calBPort;

                // Pushes the final CalPort to the parent now that CalA and CalB agree.
                SetOuterPortSelection();
            }
            catch (VNAArgumentException limitException)
            {
                throw limitException;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetCalAPort of LRXSubSetcollection.", ex);
            }
        }

        /// <summary>
        /// Goes through the property so the parent's selection is refreshed in three-port mode;
        /// non-configuration errors are logged, not thrown.
        /// </summary>
        public void SetThreePortCalType(LRXThreePortCalType type)
        {
            try
            {
                ThreePortCalType = type;
            }
            catch (VNAArgumentException limitException)
            {
                throw limitException;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetThreePortCaltype of LRXSubSetCollection.", ex);
            }
        }

        /// <summary>
        /// The single-ended port must differ from both of CalA's ports; for example, CalA 1-4
        /// rejects ports 1 and 4. CalA pairs 1-2 and 3-4 have no case here, so every port passes.
        /// </summary>
        private bool validateSingleEndedPort(PortNumberEnum port, TransmissionPort calA)
        {
            bool isValid = true;
            switch (calA)
            {
                case TransmissionPort.PORTS_1_3:
                    if (port == PortNumberEnum.PortNum1 || port == PortNumberEnum.PortNum3)
                    {
                        isValid = false;
                    }
                    break;
                case TransmissionPort.PORTS_1_4:
                    if (port == PortNumberEnum.PortNum1 || port == PortNumberEnum.PortNum4)
                    {
                        isValid = false;
                    }
                    break;
                case TransmissionPort.PORTS_2_3:
                    if (port == PortNumberEnum.PortNum2 || port == PortNumberEnum.PortNum3)
                    {
                        isValid = false;
                    }
                    break;
                case TransmissionPort.PORTS_2_4:
                    if (port == PortNumberEnum.PortNum2 || port == PortNumberEnum.PortNum4)
                    {
                        isValid = false;
                    }
                    break;
                default:
                    break;
            }

            return isValid;
        }
        /// <summary>
        /// The check runs against CalA's current pair, so CalA should be set first. A rejected port
        /// leaves the stored value unchanged.
        /// </summary>
        public void SetThreePortSingleEndedPort(PortNumberEnum port)
        {
            try
            {
                if (!validateSingleEndedPort(port, CalA.PortSelection))
                {
                    throw new VNAArgumentException(ExceptionEnum.INVALID_HW_CONFIGURATION,
                        "Invalid port selection.  All three ports must be unique.", "Not Allowed.");
                }
                ThreePortSingleEndedPort = port;
            }
            catch (VNAArgumentException limitException)
            {
                throw limitException;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetThreePortSingleEndedPort of LRXSubSetCollection.", ex);
            }
        }

        /// <summary>
        /// Accepts only the two second pairs that GetCalPort's double-LRL branch maps for CalA's
        /// pair. For example, CalA 1-4 accepts 1-3 or 2-4. CalA 1-2 or 3-4 accepts any pair.
        /// </summary>
        private bool validateCalBPortForTwoLRL(TransmissionPort port, TransmissionPort calA)
        {
            bool isValid = true;
            switch (calA)
            {
                case TransmissionPort.PORTS_1_3:
                    if (port != TransmissionPort.PORTS_1_4 && port != TransmissionPort.PORTS_2_3)
                    {
                        isValid = false;
                    }
                    break;
                case TransmissionPort.PORTS_1_4:
                    if (port != TransmissionPort.PORTS_1_3 && port != TransmissionPort.PORTS_2_4)
                    {
                        isValid = false;
                    }
                    break;
                case TransmissionPort.PORTS_2_3:
                    if (port != TransmissionPort.PORTS_1_3 && port != TransmissionPort.PORTS_2_4)
                    {
                        isValid = false;
                    }
                    break;
                case TransmissionPort.PORTS_2_4:
                    if (port != TransmissionPort.PORTS_1_4 && port != TransmissionPort.PORTS_2_3)
                    {
                        isValid = false;
                    }
                    break;
                default:
                    break;
            }
            return isValid;
        }

        /// <summary>
        /// Validates against CalA's current pair before storing, so a rejected port leaves the
        /// existing second LRL pair in place.
        /// </summary>
        public void SetCalBPortForThreePortTwoLRL(TransmissionPort port)
        {
            try
            {
                if (!validateCalBPortForTwoLRL(port, CalA.PortSelection))
                {
                    throw new VNAArgumentException(ExceptionEnum.INVALID_HW_CONFIGURATION,
                        "Invalid port selection.  Port not valid with current Cal A Port.", "Not Allowed.");
                }

                CalBPortForThreePortTwoLRL = port;
            }
            catch (VNAArgumentException limitException)
            {
                throw limitException;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetThreePortSingleEndedPort of LRXSubSetCollection.", ex);
            }
        }

        /// <summary>
        /// Changing the type refreshes the parent only while the calibration type is three-port;
        /// otherwise the value is stored for later use.
        /// </summary>
        public LRXThreePortCalType ThreePortCalType
        {
            get 
            {
                return threePortCalType;
            }
            internal set
            {
                threePortCalType = value;
                if (CurrentCalType == CalType.RESPONSE_3PORT_LRX)
                {
                    SetOuterPortSelection();
                }
            }
        }

        /// <summary>
        /// Stored in the singleton setup rather than on this class, so replacing SingletonSetup
        /// also changes this value.
        /// </summary>
        public PortNumberEnum ThreePortSingleEndedPort
        {
            get
            {
                if (SingletonSetup != null)
                {
                    return SingletonSetup.SingleTonPort;
                }
                // Returned only when the singleton setup is null, for example after
                // CleanUpObjects.
                return PortNumberEnum.PortNum2;
            }
            // Needs a non-null singleton setup. The three-port check keeps other calibration types
            // from having their outer selection changed.
            internal set
            {
                SingletonSetup.SingleTonPort = value;
                if (CurrentCalType == CalType.RESPONSE_3PORT_LRX)
                {
                    SetOuterPortSelection();
                }
            }
        }

        /// <summary>
        /// The internal setter skips validation; callers from outside go through
        /// SetCalBPortForThreePortTwoLRL, which checks the pair first.
        /// </summary>
        public TransmissionPort CalBPortForThreePortTwoLRL
        {
            get 
            {
                return threePortTwoLRLPort;
            }
            internal set
            {

                threePortTwoLRLPort = value;
                if (CurrentCalType == CalType.RESPONSE_3PORT_LRX)
                {
                    SetOuterPortSelection();
                }
            }
        }

        /// <summary>
        /// Chooses the thru connection for the singleton device. FIRST_DEVICE joins the lower CalA
        /// port to the single-ended port, and any other location joins the higher CalA port. For
        /// example, CalA 1-3 with the single-ended port on 2 gives 1-2 or 2-3.
        /// </summary>
        public TransmissionPort ThreePortSingletonThruPort
        {
            get
            {
                // Returned unchanged for CalA pairs 1-2 and 3-4, which have no case below.
                TransmissionPort thruPort = TransmissionPort.PORTS_1_2;
                switch (CalA.PortSelection)
                {
                    case TransmissionPort.PORTS_1_3:
                        // Only port 2 is tested; any other single-ended value is treated as port
                        // 4, the remaining free port for CalA 1-3.
                        if (ThreePortSingleEndedPort == PortNumberEnum.PortNum2)
                        {
                            // Every case below reads ThruLocation, so a null singleton setup
                            // throws once CalA is on 1-3, 1-4, 2-3 or 2-4.
                            if (SingletonSetup.ThruLocation == LRXSingletonThruLocation.FIRST_DEVICE)
                            {
                                thruPort = TransmissionPort.PORTS_1_2;
                            }
                            else
                            {
                                thruPort = TransmissionPort.PORTS_2_3;
                            }
                        }
                        else
                        {
                            if (SingletonSetup.ThruLocation == LRXSingletonThruLocation.FIRST_DEVICE)
                            {
                                thruPort = TransmissionPort.PORTS_1_4;
                            }
                            else
                            {
                                thruPort = TransmissionPort.PORTS_3_4;
                            }
                        }
                        break;

                    case TransmissionPort.PORTS_1_4:
                        if (ThreePortSingleEndedPort == PortNumberEnum.PortNum2)
                        {
                            if (SingletonSetup.ThruLocation == LRXSingletonThruLocation.FIRST_DEVICE)
                            {
                                thruPort = TransmissionPort.PORTS_1_2;
                            }
                            else
                            {
                                thruPort = TransmissionPort.PORTS_2_4;
                            }
                        }
                        else
                        {
                            if (SingletonSetup.ThruLocation == LRXSingletonThruLocation.FIRST_DEVICE)
                            {
                                thruPort = TransmissionPort.PORTS_1_3;
                            }
                            else
                            {
                                thruPort = TransmissionPort.PORTS_3_4;
                            }
                        }
                        break;
                    case TransmissionPort.PORTS_2_3:
                        if (ThreePortSingleEndedPort == PortNumberEnum.PortNum1)
                        {
                            if (SingletonSetup.ThruLocation == LRXSingletonThruLocation.FIRST_DEVICE)
                            {
                                thruPort = TransmissionPort.PORTS_1_2;
                            }
                            else
                            {
                                thruPort = TransmissionPort.PORTS_1_3;
                            }
                        }
                        else
                        {
                            if (SingletonSetup.ThruLocation == LRXSingletonThruLocation.FIRST_DEVICE)
                            {
                                thruPort = TransmissionPort.PORTS_2_4;
                            }
                            else
                            {
                                thruPort = TransmissionPort.PORTS_3_4;
                            }
                        }
                        break;
                    case TransmissionPort.PORTS_2_4:
                        if (ThreePortSingleEndedPort == PortNumberEnum.PortNum1)
                        {
                            if (SingletonSetup.ThruLocation == LRXSingletonThruLocation.FIRST_DEVICE)
                            {
                                thruPort = TransmissionPort.PORTS_1_2;
                            }
                            else
                            {
                                thruPort = TransmissionPort.PORTS_1_4;
                            }
                        }
                        else
                        {
                            if (SingletonSetup.ThruLocation == LRXSingletonThruLocation.FIRST_DEVICE)
                            {
                                thruPort = TransmissionPort.PORTS_2_3;
                            }
                            else
                            {
                                thruPort = TransmissionPort.PORTS_3_4;
                            }
                        }
                        break;
                }

                return thruPort;
            }
        }

        /// <summary>
        /// Assigning a new setup changes ThreePortSingleEndedPort and the thru port at once, but
        /// does not refresh the parent's port selection.
        /// </summary>
        public ILRXSingletonSetup SingletonSetup
        {
            get
            {
                return singleTonSetup;
            }
            internal set
            {
                singleTonSetup = value;
            }
        }

        #endregion ILRXSubSetCollection Members
    }
}
