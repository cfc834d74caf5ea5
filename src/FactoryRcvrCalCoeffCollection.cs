/*
 * Holds one receiver calibration's coefficient entries, one FactoryRcvrCalCoeff per attenuator
 * step, in a list where each entry's position is what the step indexer looks up. The list is
 * created only by CreateCoefficientTable or by deserialization. CopyCoefficient calls
 * CreateCoefficientTable before copying another collection's lists step by step. Until the list
 * exists, Count, the indexer and the enumerator have nothing to read. Parent links back to the
 * owning FactoryRcvrCal and supplies the receiver port and the channel. Parent is set by the
 * normal constructor and is not part of the serialized data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VallaLio.Impl
{
    [Serializable()]
    class FactoryRcvrCalCoeffCollection : ObneTec.IFactoryRcvrCalCoeffCollection, System.Runtime.Serialization.ISerializable
    {
        #region Private Members
        /// <summary>
        /// Owning receiver cal and the source for RcvrPort and ChannelToUse; CleanUp sets it to
        /// null.
        /// </summary>
        private FactoryRcvrCal parent;
        /// <summary>
        /// Typed as the interface, but every entry that CreateCoefficientTable adds is a
        /// FactoryRcvrCalCoeff.
        /// </summary>
        private List<ObneTec.IFactoryRcvrCalCoeff> coeffList;

        #endregion
        #region Public Members

        /// <summary>
        /// The receiver cal.
        /// </summary>
        internal FactoryRcvrCal Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        #endregion
        #region Constructor
        internal FactoryRcvrCalCoeffCollection(FactoryRcvrCal parent)
        {
            Parent = parent;
        }

        internal void CleanUp()
        {
            parent = null;
            coeffList = null;
        }

        /// <summary>
        /// Initialize a new <see cref="instance"/> of FactoryRcvrCalCoeffCollection from <see cref="SerializationInfo"/>
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected FactoryRcvrCalCoeffCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    // If reading CoeffList throws, the inner catch absorbs the exception, so
                    // coeffList stays null and nothing is logged.
                    coeffList = ((List<ObneTec.IFactoryRcvrCalCoeff>)(info.GetValue("CoeffList", typeof(List<ObneTec.IFactoryRcvrCalCoeff>))));
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception exceptionObj)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of FactoryRcvrCalCoeffCollection.", exceptionObj);
            }
        }
        /// <summary>
        /// Populates a serialization with all the data needed to recreate an instance of this instance of FactoryRcvrCalCoeffCollection
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    // Only the coefficient list is written; the parent link is left out, so a
                    // deserialized collection starts with Parent null.
                    info.AddValue("CoeffList", coeffList);
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception exceptionObj)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of FactoryRcvrCalCoeffCollection", exceptionObj);
            }
        }

        #endregion

        #region Interface Functions
        
        /// <summary>
        /// Initialize this instance from clone.
        /// </summary>
        /// <param name="clone"></param>
        internal void InitializeFromClone(ObneTec.IFactoryRcvrCalCoeffCollection clone)
        {
        }

        /// <summary>
        /// Default Settings
        /// </summary>
        internal void DefaultSetup()
        {
        }
        #endregion

        /// <summary>
        /// This property returns the collection of Factory calibration coeff.
        /// </summary>
        public ObneTec.IFactoryRcvrCalCoeff this[ObneTec.MTEnum.AttenuationSteps key]
        {
            // Uses the step's integer value as a list index. CreateCoefficientTable adds one entry
            // per step in ascending order from Step0, and that order is what ties an index to a
            // step. A step beyond the last entry makes the List indexer throw.
            get { return ((ObneTec.IFactoryRcvrCalCoeff)(coeffList[(int)key])); }
        }


        public IEnumerator<ObneTec.IFactoryRcvrCalCoeff> GetEnumerator()
        {
            return coeffList.GetEnumerator();
        }

        public int Count
        {
            get { return coeffList.Count; }
        }

        #region PrivateMethods
        private ObneTec.MTEnum.PortNumberEnum RcvrPort
        {
            get
            {
                // Falls back to the enum's default value when no parent is set, as on a
                // deserialized instance.
                if (this.Parent != null)
                    return Parent.CalReceiverPort;

                return default(ObneTec.MTEnum.PortNumberEnum);
            }
        }

       
        internal void CreateCoefficientTable( ObneTec.MTEnum.AttenuationSteps maxSteps, int numPoints, float dfltPwr)
        {
            // Replaces any existing list, so earlier coefficients are dropped. With maxSteps =
            // Step2 the loop adds three entries, Step0, Step1 and Step2, in that order; a maxSteps
            // below Step0 leaves the list empty.
            coeffList = new List<ObneTec.IFactoryRcvrCalCoeff>();

            //Create a collection of coefficient's for each step.
            for (ObneTec.MTEnum.AttenuationSteps stp = ObneTec.MTEnum.AttenuationSteps.Step0; stp <= maxSteps; stp = (ObneTec.MTEnum.AttenuationSteps)((int)stp+1))
            {
                // SetupCoeffList stores dfltPwr as the power used and asks
                // HelperFunctions.ComputeNewListSize for numPoints + 1 entries filled with 0.0f,
                // so 1601 points give 1602 entries.
                ObneTec.IFactoryRcvrCalCoeff coeff =  new FactoryRcvrCalCoeff(stp);
                ((FactoryRcvrCalCoeff)(coeff)).SetupCoeffList(numPoints, dfltPwr);
                
                coeffList.Add(coeff);
            }
        }

        /// <summary>
        /// The table is rebuilt for 1601 points on every call, whatever its earlier size. coll must
        /// have entries for every step up to maxSteps, or its indexer fails inside the loop.
        /// </summary>
        internal void CopyCoefficient(ObneTec.IFactoryRcvrCalCoeffCollection coll, ObneTec.MTEnum.AttenuationSteps maxSteps, float dfltPwr)
        {
            //Compute a new list based on the maximum steps.
            //Ref drivingport, and test driving port will have differentpower.
            CreateCoefficientTable(maxSteps, 1601, dfltPwr);

            //Now copy the cooefficient into the list. 
            for (ObneTec.MTEnum.AttenuationSteps stp = ObneTec.MTEnum.AttenuationSteps.Step0; stp <= maxSteps; stp = (ObneTec.MTEnum.AttenuationSteps)((int)stp + 1))
            {
                VallaLio.Impl.ActionClass.ActionHelper.CopyList(this[stp].CalCoeffList, coll[stp].CalCoeffList);
            }
        }
        #endregion
        #region IFactoryRcvrCalCoeffCollection Members


        public ObneTec.IChannel ChannelToUse
        {
            // Forwards through Parent, which returns channel 0 of the system controller's channel
            // collection, so Parent must be set.
            get { return this.Parent.ChannelToUse; }
        }

        #endregion
    }
}
