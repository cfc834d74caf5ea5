/*
 * Keeps one transmission-frequency-response subset for each of the six port pairs of a four-port
 * setup, keyed by TransmissionPort, and shares one calibration parameter object across them. Pairs
 * are marked used through SetPortUsedInCal or the helpers built on it. Each of these ends in
 * SetOuterPortSelection, which turns the set of used pairs into a single CalPort value and writes
 * it to the parent. The default cal type for new subsets depends on the instrument model passed
 * in. Only the dictionary is serialized, so the parent has to be reassigned after loading.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    internal class TFRCalSubSetCollection : ObneTec.PostProcessing.Calibration.ITFRCalSubSetCollection, ISerializable
    {
        /// <summary>
        /// The constructor fills this with the six pair keys; the indexer reads and writes through
        /// it, and Collection hands out this same dictionary.
        /// </summary>
        private IDictionary<ObneTec.MTEnum.TransmissionPort, ObneTec.PostProcessing.Calibration.ITFRCalSubSet> coll;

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
                // Pushes the parent into every subset so that their own setters can reach the
                // shared calibration state; each value must be a TFRCalSubSet for the cast.
                foreach (KeyValuePair<ObneTec.MTEnum.TransmissionPort, ObneTec.PostProcessing.Calibration.ITFRCalSubSet> kp in coll)
                    ((TFRCalSubSet)kp.Value).SetParent(parent);
            }
        }
        private ObneTec.MTEnum.NIVNAModel m_NIVNAModel = ObneTec.MTEnum.NIVNAModel.Unknown;

        public TFRCalSubSetCollection(ObneTec.MTEnum.TransmissionPort maxCal, IICommonRFCalParamAccess p, ObneTec.MTEnum.NIVNAModel enumNIVNAModel)
        {
            coll = new Dictionary<ObneTec.MTEnum.TransmissionPort, 
                ObneTec.PostProcessing.Calibration.ITFRCalSubSet>();
            // The NIVNA_1002T4P model starts every subset as Normalization, while NIVNA_1002 and
            // any other model leave Unknown.
            ObneTec.MTEnum.TFRCalType defaultCalType = ObneTec.MTEnum.TFRCalType.Unknown;
            m_NIVNAModel = enumNIVNAModel;
            if (m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.NIVNA_1002T4P)
                defaultCalType = ObneTec.MTEnum.TFRCalType.Normalization;
            else if (m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.NIVNA_1002)
                defaultCalType = ObneTec.MTEnum.TFRCalType.Unknown;

            // Only Port12 starts out used; the other five pairs stay unused until one of the
            // SetPort methods marks them.
            coll.Add(ObneTec.MTEnum.TransmissionPort.Port12, new TFRCalSubSet(ObneTec.MTEnum.TransmissionPort.Port12, defaultCalType, true, p, m_NIVNAModel));
            coll.Add(ObneTec.MTEnum.TransmissionPort.Port13, new TFRCalSubSet(ObneTec.MTEnum.TransmissionPort.Port13,defaultCalType, false, p, m_NIVNAModel));
            coll.Add(ObneTec.MTEnum.TransmissionPort.Port14, new TFRCalSubSet(ObneTec.MTEnum.TransmissionPort.Port14,defaultCalType, false, p, m_NIVNAModel));
            coll.Add(ObneTec.MTEnum.TransmissionPort.Port23, new TFRCalSubSet(ObneTec.MTEnum.TransmissionPort.Port23, defaultCalType, false, p, m_NIVNAModel));
            coll.Add(ObneTec.MTEnum.TransmissionPort.Port24, new TFRCalSubSet(ObneTec.MTEnum.TransmissionPort.Port24,defaultCalType, false, p, m_NIVNAModel));
            coll.Add(ObneTec.MTEnum.TransmissionPort.Port34, new TFRCalSubSet(ObneTec.MTEnum.TransmissionPort.Port34, defaultCalType, false, p, m_NIVNAModel));
            // Assigned after all six entries exist, because the setter walks the dictionary to
            // hand the parent to each subset.
            Parent = p;
        }
        protected TFRCalSubSetCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                coll = (IDictionary<ObneTec.MTEnum.TransmissionPort, 
                    ObneTec.PostProcessing.Calibration.ITFRCalSubSet>)info.GetValue("List",
                    typeof(IDictionary<ObneTec.MTEnum.TransmissionPort, 
                    ObneTec.PostProcessing.Calibration.ITFRCalSubSet>));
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
        /// <summary>
        /// Collects which physical ports appear in any used pair, counts them, and picks the
        /// CalPort naming exactly that set. For example, Port13 and Port24 used together give ports
        /// 1 to 4 and Port1234, while Port12 and Port23 give ports 1, 2 and 3 and Port123.
        /// </summary>
        internal void SetOuterPortSelection()
        {
            bool p1used = false;
            bool p2used = false;
            bool p3used = false;
            bool p4used = false;

            // Stays Port12 when no pair is used, since total is then 0 and no case matches; a
            // total of 1 cannot occur because every pair marks two ports.
            ObneTec.MTEnum.CalPort selection = ObneTec.MTEnum.CalPort.Port12;

            if (this[ObneTec.MTEnum.TransmissionPort.Port12].IsUsed)
            {
                p1used = true;
                p2used = true;
            }
            if (this[ObneTec.MTEnum.TransmissionPort.Port13].IsUsed)
            {
                p1used = true;
                p3used = true;
            }
            if (this[ObneTec.MTEnum.TransmissionPort.Port14].IsUsed)
            {
                p1used = true;
                p4used = true;
            }
            if (this[ObneTec.MTEnum.TransmissionPort.Port23].IsUsed)
            {
                p2used = true;
                p3used = true;
            }
            if (this[ObneTec.MTEnum.TransmissionPort.Port24].IsUsed)
            {
                p2used = true;
                p4used = true;
            }
            if (this[ObneTec.MTEnum.TransmissionPort.Port34].IsUsed)
            {
                p3used = true;
                p4used = true;
            }
            int total = 0;
            if (p1used)
                total++;
            if (p2used)
                total++;
            if (p3used)
                total++;
            if (p4used)
                total++;

            switch (total)
            {
                // With only two ports in use, every used pair names the same two ports, so the
                // nested checks pick that pair in ascending order.
                case 2:
                    if (p1used)
                    {
                        if (p2used)
                            selection = ObneTec.MTEnum.CalPort.Port12;
                        else if (p3used)
                            selection = ObneTec.MTEnum.CalPort.Port13;
                        else if (p4used)
                            selection = ObneTec.MTEnum.CalPort.Port14;
                    }
                    else if (p2used)
                    {
                        if (p3used)
                            selection = ObneTec.MTEnum.CalPort.Port23;
                        else if (p4used)
                            selection = ObneTec.MTEnum.CalPort.Port24;
                    }
                    else if (p3used)
                        selection = ObneTec.MTEnum.CalPort.Port34;
                    break;

                // With three ports in use exactly one is left out; the first three tests cover a
                // free port 4, 3 or 2, so the final branch is the set without port 1.
                case 3:
                    if (p1used && p2used && p3used)
                        selection = ObneTec.MTEnum.CalPort.Port123;
                    else if (p1used && p2used && p4used)
                        selection = ObneTec.MTEnum.CalPort.Port124;
                    else if (p1used && p3used && p4used)
                        selection = ObneTec.MTEnum.CalPort.Port134;
                    else
                        selection = ObneTec.MTEnum.CalPort.Port234;
                    break;
                case 4:
                    selection = ObneTec.MTEnum.CalPort.Port1234;
                    break;
            }
            // Needs Parent set; a null parent throws here, which the SetPortToBeUsedInCal family
            // logs and swallows but SetPortUsedInCal passes to its caller.
            Parent.PortSelection = selection;



        }
        //the indexer for the key functionality
        public ObneTec.PostProcessing.Calibration.ITFRCalSubSet this[ObneTec.MTEnum.TransmissionPort key]
        {
            get
            {
                // A key that is not in the dictionary throws KeyNotFoundException.
                return coll[key];
            }
            internal set
            {
                coll[key] = value;
            }

        }

        public int Count
        {
            get { return coll.Count; }
        }

        //set the port in the particular TFR subset to used or not
        public void SetPortUsedInCal(ObneTec.MTEnum.TransmissionPort t, bool val)
        {
            ((TFRCalSubSet)this[t]).IsUsed = val;
            // Recomputed after every change, so the parent's port selection follows each flag set
            // through this method.
            SetOuterPortSelection();

        }
        /// <summary>
        /// Returns the live dictionary, not a copy, so callers see and can alter the same entries
        /// the indexer uses.
        /// </summary>
        public IDictionary<ObneTec.MTEnum.TransmissionPort, ObneTec.PostProcessing.Calibration.ITFRCalSubSet> Collection
        {
            get { return coll; }
        }
        public void SetPortToBeUsedInCal(ObneTec.MTEnum.TransmissionPort t)
        {
            try
            {
                // Exceptions, such as an absent key or a null parent, are logged and not rethrown.
                SetPortUsedInCal(t, true);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetPortToBeUsedInCal.", e);
            }
        }

        public void SetAllPortToBeUsedInCal()
        {
            try
            {
                // Sets the flags directly and recomputes the port selection once at the end
                // instead of after each pair; with all six pairs used the result is Port1234.
                foreach (KeyValuePair<ObneTec.MTEnum.TransmissionPort, ObneTec.PostProcessing.Calibration.ITFRCalSubSet> kp in coll)
                    ((TFRCalSubSet)kp.Value).IsUsed = true;
                SetOuterPortSelection();
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetAllPortToBeUsedInCal.", e);
            }
        }
        public void SetPortToUseAndCalType(ObneTec.MTEnum.TransmissionPort t, ObneTec.MTEnum.TFRCalType c)
        {
            try
            {
                // The cal type is set before the port is marked used, so if the key is absent
                // nothing changes and the error is only logged.
                coll[t].CalType = c;
                SetPortUsedInCal(t, true);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetPortToUseAndCalType.", e);
            }

        }

    }
}
