/*
 * Holds the two two-port calibration sets, CalA at list position 0 and CalB at position 1, and
 * derives the parent's overall CalPort selection from them. CalA defaults to ports 1 and 2 and is
 * used; CalB defaults to ports 3 and 4 and takes part only when the external ports test set is on.
 * SetCalAPort gives CalB the two ports CalA does not use. Both it and SetCalBIsUsed finish by
 * calling SetOuterPortSelection, which writes Port1234, a two-port CalPort or nothing, depending
 * on the parent's cal type and method. Reassigning Parent hands the shared calibration object to
 * both sets.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    internal class TwoPortCalSubsetCollection : ObneTec.PostProcessing.Calibration.ITwoPortCalSubSetCollection
    {
        /// <summary>
        /// The indexer and the CalA and CalB properties use the CalNum integer value as the list
        /// position, which relies on CalA and CalB matching positions 0 and 1 as the constructor
        /// adds them.
        /// </summary>
        private List<ObneTec.PostProcessing.Calibration.ITwoPortCalSubSet> coll;

        private IICommonRFCalParamAccess parent;
        internal IICommonRFCalParamAccess Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
                // Each entry must be a TwoPortCalSubSet for this cast.
                foreach (ObneTec.PostProcessing.Calibration.ITwoPortCalSubSet tp in coll)
                    ((TwoPortCalSubSet)tp).SetParent(parent);
            }
        }
        private ObneTec.MTEnum.NIVNAModel m_NIVNAModel = ObneTec.MTEnum.NIVNAModel.Unknown;

        public TwoPortCalSubsetCollection(
            ObneTec.MTEnum.CalNum maxCal,
            IICommonRFCalParamAccess p, ObneTec.MTEnum.NIVNAModel enumNIVNAModel)
        {

            //create and add the different sub sets
            coll = new List<ObneTec.PostProcessing.Calibration.ITwoPortCalSubSet>();

            // Mirrors the override inside TwoPortCalSubSet, so both entries end up with the same
            // model-driven type.
            ObneTec.MTEnum.TwoPortCalType defaultCalType = ObneTec.MTEnum.TwoPortCalType.TransmissionNormalization;
            m_NIVNAModel = enumNIVNAModel;
            if (m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.NIVNA_1002T4P)
                defaultCalType = ObneTec.MTEnum.TwoPortCalType.ThruNormalization;
            else if (m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.NIVNA_1002)
                defaultCalType = ObneTec.MTEnum.TwoPortCalType.TransmissionNormalization;

            // CalA starts on Port12 and used; CalB starts on Port34, the complementary pair, and
            // unused.
            TwoPortCalSubSet calSet = new TwoPortCalSubSet(ObneTec.MTEnum.CalNum.CalA, ObneTec.MTEnum.TransmissionPort.Port12,
                defaultCalType, true, p, m_NIVNAModel);
            coll.Add(calSet);

            TwoPortCalSubSet calSet1 = new TwoPortCalSubSet(ObneTec.MTEnum.CalNum.CalB, ObneTec.MTEnum.TransmissionPort.Port34,
                defaultCalType, false, p, m_NIVNAModel);
            coll.Add(calSet1);

            // Set after both entries exist, because the setter loops over the list.
            Parent = p;

        }
        protected TwoPortCalSubsetCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                coll = (List<ObneTec.PostProcessing.Calibration.ITwoPortCalSubSet>)info.GetValue("List",
                    typeof(List<ObneTec.PostProcessing.Calibration.ITwoPortCalSubSet>));

            }
            catch
            {
                throw;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("List", coll);
            }
            catch
            {
                throw;
            }
        }
        //for the indexer
        public ObneTec.PostProcessing.Calibration.ITwoPortCalSubSet this[ObneTec.MTEnum.CalNum key]
        {
            get
            {
                return coll[(int)key];
            }
            internal set
            {
                coll[(int)key] = value;
            }

        }

        public IEnumerator<ObneTec.PostProcessing.Calibration.ITwoPortCalSubSet> GetEnumerator()
        {
            return coll.GetEnumerator();
        }

        public int Count
        {
            get { return coll.Count; }
        }
        /// <summary>
        /// MainCal is done on port 1 and 2, 
        /// This is used to enable that calibration to be used for the second pair of ports 
        /// using external test sets
        /// </summary>
        public void SetCalBIsUsed(bool val)
        {
            try
            {

                // Needs Parent set; with the external ports test set off, true throws a
                // VNAArgumentException to the caller while false changes nothing.
                if (Parent.SysConfig.IsExternalPortsTestSetOn)
                {
                    ((TwoPortCalSubSet)coll[(int)ObneTec.MTEnum.CalNum.CalB])
                        .IsUsed = val;
                    SetOuterPortSelection();
                }
                else if (val) throw new ObneTec.VNAException.VNAArgumentException(
                    ObneTec.VNAException.ExceptionEnum.InvalidParameterOrArgument,
                    "Not Allow with only two ports,need external test set.", "Not Allowed.");
            }
            catch (ObneTec.VNAException.VNAArgumentException ex)
            {
                // Argument errors go back to the caller; any other exception, such as a null
                // parent, is only logged.
                throw ex;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetCalBIsUsed.", e);

            }

        }
        private TwoPortCalSubSet CalA
        {
            get { return (TwoPortCalSubSet)coll[(int)ObneTec.MTEnum.CalNum.CalA]; }
        }
        private TwoPortCalSubSet CalB
        {
            get { return (TwoPortCalSubSet)coll[(int)ObneTec.MTEnum.CalNum.CalB]; }
        }
        /// <summary>
        /// Both mechanical single-connector methods count as auto cal; every other method does not.
        /// </summary>
        private bool isAutoCal()
        {
            bool autocaltype = false;
            switch (Parent.CalMethod)
            {
                case ObneTec.MTEnum.CalMethod.MechanicalSingleConnector:
                case ObneTec.MTEnum.CalMethod.MechanicalSingleConnector_24Term:
                    autocaltype = true;
                    break;
                default:
                    autocaltype = false;
                    break;
            }
            return autocaltype;
        }
        internal void SetOuterPortSelection()
        {

            // For cal types other than FullTwoPort that are not auto cal, the parent's port
            // selection is left untouched.
            if (Parent.CalType == ObneTec.MTEnum.CalType.FullTwoPort
                || isAutoCal())
            {
                // Both sets in use cover all four ports.
                if ((CalB.IsUsed) && (Parent.SysConfig.IsExternalPortsTestSetOn))
                    Parent.PortSelection = ObneTec.MTEnum.CalPort.Port1234;
                else
                {

                    ObneTec.MTEnum.CalPort combination = ObneTec.MTEnum.CalPort.Port12;
                    // Reached here only for auto cal, since FullEightTerm is not FullTwoPort; an
                    // eight-term auto cal always covers all four ports.
                    if (isAutoCal() && (Parent.CalType == ObneTec.MTEnum.CalType.FullEightTerm))
                    {
                        combination = ObneTec.MTEnum.CalPort.Port1234;
                    }
                    else
                    {
                        // Maps CalA's TransmissionPort to the CalPort of the same name; for
                        // example, CalA on Port13 with CalB unused writes Port13. Any other value
                        // keeps Port12.
                        switch (CalA.PortSelection)
                        {
                            case ObneTec.MTEnum.TransmissionPort.Port12:
                                combination = ObneTec.MTEnum.CalPort.Port12;
                                break;
                            case ObneTec.MTEnum.TransmissionPort.Port13:
                                combination = ObneTec.MTEnum.CalPort.Port13;
                                break;
                            case ObneTec.MTEnum.TransmissionPort.Port14:
                                combination = ObneTec.MTEnum.CalPort.Port14;
                                break;
                            case ObneTec.MTEnum.TransmissionPort.Port23:
                                combination = ObneTec.MTEnum.CalPort.Port23;
                                break;
                            case ObneTec.MTEnum.TransmissionPort.Port24:
                                combination = ObneTec.MTEnum.CalPort.Port24;
                                break;
                            case ObneTec.MTEnum.TransmissionPort.Port34:
                                combination = ObneTec.MTEnum.CalPort.Port34;
                                break;

                        }
                    }
                    Parent.PortSelection = combination;
                }

            }
        }
        /// <summary>
        /// Set cal up normally - cal A port can be used if 2 port cal
        /// if 1 port is used CalA is set - 34&amp;23 etc.
        /// </summary>
        public void SetCalAPort(ObneTec.MTEnum.TransmissionPort port)
        {

            ObneTec.MTEnum.TransmissionPort calAPort = port;
            ObneTec.MTEnum.TransmissionPort calBPort = ObneTec.MTEnum.TransmissionPort.Port34;
            // CalB gets the two ports CalA leaves free, so each port appears in exactly one set;
            // for example, Port14 gives CalB Port23. A value outside the six pairs keeps CalB on
            // Port34.
            switch (port)
            {
                case ObneTec.MTEnum.TransmissionPort.Port12:
                    calBPort = ObneTec.MTEnum.TransmissionPort.Port34;
                    break;
                case ObneTec.MTEnum.TransmissionPort.Port13:
                    calBPort = ObneTec.MTEnum.TransmissionPort.Port24;
                    break;
                case ObneTec.MTEnum.TransmissionPort.Port14:
                    calBPort = ObneTec.MTEnum.TransmissionPort.Port23;
                    break;
                case ObneTec.MTEnum.TransmissionPort.Port24:
                    calBPort = ObneTec.MTEnum.TransmissionPort.Port13;
                    break;
                case ObneTec.MTEnum.TransmissionPort.Port34:
                    calBPort = ObneTec.MTEnum.TransmissionPort.Port12;
                    break;
                case ObneTec.MTEnum.TransmissionPort.Port23:
                    calBPort = ObneTec.MTEnum.TransmissionPort.Port14;
                    break;

            }
            CalA.PortSelection = calAPort;
            CalB.PortSelection = calBPort;
            // Recomputed after both pairs change, so the parent's selection matches the new CalA
            // pair.
            SetOuterPortSelection();
        }
    }
}
