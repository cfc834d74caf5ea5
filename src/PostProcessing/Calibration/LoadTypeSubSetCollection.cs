/*
 * Holds one load-type entry per calibration set, from CalA up to a given maximum, in a list whose
 * positions follow each CalNum's integer value. It links every entry to a shared calibration
 * parameter object. When that parent is present, it decides which entry a port's load type comes
 * from: GetAppropriateLoadTypeGivenPort reads the parent's cal type and, for full two-port cals,
 * the parent's two-port port selection. Setting Parent pushes the same object into each entry so
 * that their LoadType setters can flag reconfiguration. After deserialization only the list comes
 * back, so Parent has to be assigned again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    internal class LoadTypeSubSetCollection : ObneTec.PostProcessing.Calibration.ILoadTypeSubSetCollection, ISerializable
    {
        /// <summary>
        /// Entries are LoadTypeSubSet instances; the Parent setter casts each one, so anything else
        /// stored through the internal indexers would make that cast throw.
        /// </summary>
        private List<ObneTec.PostProcessing.Calibration.ILoadTypeSubSet> coll;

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
                // A failed deserialization only logs and leaves the list null; this rebuilds CalA
                // through CalB with fresh default entries so indexing and Count work again.
                if (coll == null)
                    CreateCollection(ObneTec.MTEnum.CalNum.CalB, parent);
                if (coll != null)
                {
                    foreach (ObneTec.PostProcessing.Calibration.ILoadTypeSubSet t in coll)
                        ((LoadTypeSubSet)t).SetParent(parent);
                }
            }
        }
        public LoadTypeSubSetCollection(ObneTec.MTEnum.CalNum maxCal,
            IICommonRFCalParamAccess p)
        {
            CreateCollection(maxCal, p);
            Parent = p;

        }
        private void CreateCollection(ObneTec.MTEnum.CalNum maxCal,
            IICommonRFCalParamAccess p)
        {
            coll = new List<ObneTec.PostProcessing.Calibration.ILoadTypeSubSet>();

            // Each value from CalA through maxCal inclusive gets one entry in ascending order, so
            // an entry's list position equals its value minus CalA's value.
            for (ObneTec.MTEnum.CalNum i = ObneTec.MTEnum.CalNum.CalA; i <= maxCal; i++)
            {
                LoadTypeSubSet calSet = new LoadTypeSubSet(i, p);
                coll.Add(calSet);

            }
        }
        protected LoadTypeSubSetCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                coll = (List<ObneTec.PostProcessing.Calibration.ILoadTypeSubSet>)info.GetValue("List",
                    typeof(List<ObneTec.PostProcessing.Calibration.ILoadTypeSubSet>));

            }
            catch (Exception e)
            {
                // The error is logged rather than rethrown, leaving coll null until the Parent
                // setter rebuilds it.
                MtELWrapper.WriteErrorToEventLog("Exception caught in deserialization of LoadTypeSubSetcollection.", e);
            }
        }

        /// <summary>
        /// Only the list is written; the entries serialize through LoadTypeSubSet's own
        /// GetObjectData and come back without a parent.
        /// </summary>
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
        public ObneTec.PostProcessing.Calibration.ILoadTypeSubSet this[ObneTec.MTEnum.CalNum key]
        {
            get
            {
                // Casts the key to its integer value and uses it as a list position; a value past
                // the end of the list throws ArgumentOutOfRangeException.
                return coll[(int)key];
            }
            internal set
            {
                coll[(int)key] = value;
            }

        }
        public ObneTec.PostProcessing.Calibration.ILoadTypeSubSet this
            [ObneTec.MTEnum.PortNumberEnum key]
        {
            get
            {
                // Port numbers reuse the same list positions as calibration numbers, so a port
                // reads whichever entry sits at its integer value.
                return coll[(int)key];
            }
            internal set
            {
                coll[(int)key] = value;
            }

        }

        public IEnumerator<ObneTec.PostProcessing.Calibration.ILoadTypeSubSet> GetEnumerator()
        {
            return coll.GetEnumerator();
        }

        public int Count
        {
            get { return coll.Count; }
        }
        public ObneTec.MTEnum.LoadType GetAppropriateLoadTypeGivenPort(ObneTec.MTEnum.PortNumberEnum port)
        {
            // Without a parent the port's own entry is read here; otherwise the switch below picks
            // the set.
            ObneTec.MTEnum.LoadType loadtoreturn = Parent != null ? default(ObneTec.MTEnum.LoadType) : coll[(int)port].LoadType;
            ObneTec.MTEnum.PortNumberEnum pA = ObneTec.MTEnum.PortNumberEnum.PortA;
            ObneTec.MTEnum.PortNumberEnum pB = ObneTec.MTEnum.PortNumberEnum.PortB;
            if (Parent != null)
            {
                // FRCal and FullEightTerm take one load type from CalA for every port, the
                // two-port cases split ports between CalA and CalB, and any other cal type falls
                // back to the port's own entry.
                switch (Parent.CalType)
                {
                    case ObneTec.MTEnum.CalType.FRCal:
                    case ObneTec.MTEnum.CalType.FullEightTerm:
                        loadtoreturn = coll[(int)ObneTec.MTEnum.CalNum.CalA].LoadType;
                        break;
                    case ObneTec.MTEnum.CalType.FullTwoPort:
                    case ObneTec.MTEnum.CalType.FullTwoPortWithIsolation:
                        ObneTec.MTEnum.TransmissionPort tPort =
                        Parent.TwoPortSubSets[ObneTec.MTEnum.CalNum.CalA].PortSelection;
                        ObneTec.MTEnum.TransmissionPort tPort2 =
                        Parent.TwoPortSubSets[ObneTec.MTEnum.CalNum.CalB].PortSelection;

                        //get the port combination (TransmissionPort) and then 
                        //return the appropriate load type, 
                        HelperFunctions.GetPortEnumPairFromTransmissionPort(ref pA, ref pB, tPort);
                        // Ports in the pair that the helper derives from CalA's transmission port
                        // use CalA's load type; any port outside that pair reads CalB's entry.
                        if (port == pA || port == pB)
                            loadtoreturn = coll[(int)ObneTec.MTEnum.CalNum.CalA].LoadType;
                        else
                            loadtoreturn = coll[(int)ObneTec.MTEnum.CalNum.CalB].LoadType;
                        break;
                    default:
                        loadtoreturn = coll[(int)port].LoadType;
                        break;
                }
            }

            return loadtoreturn;
        }
    }
}
