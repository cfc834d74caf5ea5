/*
 * Stores one calibration table per port, and each port holds a test and a reference
 * FactoryRcvrCal. Alongside the ports it keeps a shared frequency list, the highest attenuator
 * step kept for each receiver kind, and a calibration status. CopyList fills the table from
 * another collection and takes each receiver's power from the live sweep of the module's channel.
 * InitializeFromClone fills it the same way but reuses the power stored in the clone's Step0
 * entries. SerializeCoefficientTable stamps a fresh status with the current time and writes the
 * whole object graph to a file through BinarySerializer. The serialized form covers the ports,
 * frequencies, step limits and status but not the module link, which the start and stop
 * frequencies and the channel lookup need.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


namespace VallaLio.Impl 
{
    /// <summary>
    /// This interface contains per test port and ref port average LO_FOI and HI_FOI. 
    /// </summary>
    [Serializable()]
    class FactoryRcvrCalPortCollection : ObneTec.IFactoryRcvrCalPortCollection, System.Runtime.Serialization.ISerializable
    {
        #region Private Members
        /// <summary>
        /// Shared calibration frequency list; the constructor leaves it empty, and CopyList,
        /// InitializeFromClone or deserialization fill it.
        /// </summary>
        private List<double> freqList;
        private IList<ObneTec.IFactoryRcvrCalPort> rcvrCalPorts;
        private FactoryRcvrCalModule ctrller;
        /// <summary>
        /// Highest attenuator steps kept for the test and the reference receivers; CopyCoefficient
        /// builds each table from Step0 up to these values.
        /// </summary>
        private ObneTec.MTEnum.AttenuationSteps maxTestSteps;
        private ObneTec.MTEnum.AttenuationSteps maxRefSteps;
        private ObneTec.IHardwareCalStatus calInfo;
        #endregion

        #region Public Members

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        internal FactoryRcvrCalPortCollection(int maxPorts, FactoryRcvrCalModule ctrl)
        {
            ctrller = ctrl;
            rcvrCalPorts = new List<ObneTec.IFactoryRcvrCalPort>(maxPorts);
            // Runs maxPorts + 1 times, so maxPorts = 2 creates ports 0, 1 and 2. Each port's list
            // position equals its port number, which the port indexer relies on.
            for (int portNumber = 0; portNumber <= maxPorts; portNumber++)
            {
                ObneTec.IFactoryRcvrCalPort port = new FactoryRcvrCalPort((ObneTec.MTEnum.PortNumberEnum)portNumber, ctrl);
                rcvrCalPorts.Add(port);
            }
            freqList = new List<double>();
            // Starts with an empty status object so that InitializeFromClone has a
            // CalStatusWithoutDSPTimeStamp to copy into.
            calInfo = new VallaLio.Impl.PostProcessing.CalStatusWithoutDSPTimeStamp();
        }

        internal void CleanUp()
        {
            freqList = null;
            ctrller = null;
        }
        /// <summary>
        /// Initialize a new <see cref="instance"/> of FactoryRcvrCalPortCollection from <see cref="SerializationInfo"/>
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        private FactoryRcvrCalPortCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // A failure reading the ports, frequencies or step limits is logged and rethrown, so a
            // damaged stream aborts the load instead of producing a half-filled collection.
            try
            {
                rcvrCalPorts = (IList<ObneTec.IFactoryRcvrCalPort>)info.GetValue("CalPorts", typeof(IList<ObneTec.IFactoryRcvrCalPort>));
                freqList = (List<double>)info.GetValue("FreqList", typeof(List<double> ));
                
                maxTestSteps = (ObneTec.MTEnum.AttenuationSteps)info.GetValue("MaxTestSteps", typeof(ObneTec.MTEnum.AttenuationSteps));
                maxRefSteps = (ObneTec.MTEnum.AttenuationSteps)info.GetValue("MaxRefSteps", typeof(ObneTec.MTEnum.AttenuationSteps));

                // CalInfo is read in its own try, so a stream without a CalInfo entry still loads
                // and leaves calInfo null.
                try
                {
                    calInfo = (ObneTec.IHardwareCalStatus)info.GetValue("CalInfo", typeof(ObneTec.IHardwareCalStatus)) ;
                }
                catch (Exception)
                {
                }
            }
            catch (Exception exceptionObj)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of FactoryRcvrCalPortCollection.", exceptionObj);
                throw exceptionObj;
            }
        }
        /// <summary>
        /// Populates a serialization with all the data needed to recreate an instance of this instance of FactoryRcvrCalPortCollection
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Writes under the same keys the deserializing constructor reads. A failure writing
            // CalInfo is ignored, while any other failure is logged and rethrown.
            try
            {
                info.AddValue("CalPorts", rcvrCalPorts);
                info.AddValue("FreqList", freqList);
                info.AddValue("MaxTestSteps", maxTestSteps);
                info.AddValue("MaxRefSteps", maxRefSteps);
    
                try
                {
                    info.AddValue("CalInfo", calInfo);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception exceptionObj)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of FactoryRcvrCalPortCollection.", exceptionObj);
                throw exceptionObj;
            }
        }

        /// <summary>
        /// InitializeFromClone casts this value to CalStatusWithoutDSPTimeStamp, so assigning a
        /// status of another type through this setter makes that later cast throw.
        /// </summary>
        internal ObneTec.IHardwareCalStatus CalInfo
        {
            get
            {
                return this.calInfo;
            }
            set
            {
                calInfo = value;
            }
        }
        /// <summary>
        /// Serializes the coefficient table.
        /// </summary>
        internal void SerializeCoefficientTable(string fileName)
        {
            try
            {
                // Replaces any earlier status with a new one stamped with the local time of the
                // save, so each written file records when it was written.
                calInfo = new VallaLio.Impl.PostProcessing.CalStatusWithoutDSPTimeStamp();
                ((VallaLio.Impl.PostProcessing.CalStatusWithoutDSPTimeStamp)(calInfo)).SetTimeStamp(true, DateTime.Now);
                // Serializes this whole collection, including every port and coefficient table it
                // reaches, to the given file name.
                BinarySerializer<FactoryRcvrCalPortCollection> serializer = new BinarySerializer<FactoryRcvrCalPortCollection>(fileName);
                // Errors are logged and rethrown, so the caller is told of a failed save.
                serializer.ToStream(this);
            }
            catch (Exception excpObj)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of FactoryRcvrCalPortCollection", excpObj);
                throw;
            }
        }

        /// <summary>
        /// Gets the channel to use by this module.
        /// </summary>
        private ObneTec.IChannel ChannelToUse
        {
            // The module's channel; CopyList reads the sweep's port powers from it.
            get { return ctrller.ChannelToUse; }
        }
        #endregion

        #region Interface Functions
        /// <summary>
        /// Copy the frequency list and the coefficients from clone.
        /// </summary>
        /// <param name="clone"></param>
        internal void CopyList(ObneTec.IFactoryRcvrCalPortCollection clone, ObneTec.MTEnum.AttenuationSteps testSteps, ObneTec.MTEnum.AttenuationSteps refSteps)
        {
            // Sizes the frequency list to 1601 + 1 = 1602 values, matching the 1601-point
            // coefficient lists that CopyCoefficient builds, before copying the clone's
            // frequencies into it.
            HelperFunctions.ComputeNewListSize(1601 + 1, freqList, 0.0);
            VallaLio.Impl.ActionClass.ActionHelper.CopyList(freqList, clone.CalFreqList);



            // The limits are stored before the loop because each CopyCoefficient call below builds
            // its table up to them.
            this.maxRefSteps = refSteps;
            this.maxTestSteps = testSteps;
            float power = 0.0f;

            //Only for reference, Deep level clone.
            for (int port = 0; port < this.RcvrCalPorts.Count; port++)
            {   
                // Power is the effective power that the current linear sweep has for the
                // receiver's driving port. FactoryRcvrCal only ever gives drivingPort its initial
                // value Port1, so every receiver here reads Port1's power.
                power = ChannelToUse.CurrentApplication.LinearFrequencySweep.PortPowerCollection[this.RcvrCalPorts[port].RefRcvrCal.CalDrivingPort].EffectivePower; 
                FactoryRcvrCalCoeffCollection coll = (FactoryRcvrCalCoeffCollection)RcvrCalPorts[port].RefRcvrCal.CoefficientCollections;
                // The clone is indexed with the same port number, so it needs at least as many
                // ports as this collection and steps up to maxRefSteps.
                coll.CopyCoefficient(clone[(ObneTec.MTEnum.PortNumberEnum)port].RefRcvrCal.CoefficientCollections, this.maxRefSteps, power);

                power = ChannelToUse.CurrentApplication.LinearFrequencySweep.PortPowerCollection[this.RcvrCalPorts[port].TestRcvrCal.CalDrivingPort].EffectivePower; 
                coll = (FactoryRcvrCalCoeffCollection)RcvrCalPorts[port].TestRcvrCal.CoefficientCollections;
                coll.CopyCoefficient(clone[(ObneTec.MTEnum.PortNumberEnum)port].TestRcvrCal.CoefficientCollections, this.maxTestSteps, power);
            }
        }

        /// <summary>
        /// Copy values from clone.
        /// </summary>
        internal void InitializeFromClone(FactoryRcvrCalPortCollection clone)
        {
            // Sizes the frequency list to the clone's CalNumFreq, which is 1601, before copying
            // the clone's frequencies.
            HelperFunctions.ComputeNewListSize(clone.CalNumFreq, freqList, 0.0);
            VallaLio.Impl.ActionClass.ActionHelper.CopyList(freqList, clone.CalFreqList);

            // The step limits come from the clone's private fields, which are reachable here
            // because both objects share this class.
            this.maxRefSteps = clone.maxRefSteps;
            this.maxTestSteps = clone.maxTestSteps;


            float power = 0.0f;
            //Only for reference, Deep level clone.
            for (int port = 0; port < this.RcvrCalPorts.Count; port++)
            {
                //Get the effective power.
                ObneTec.IFactoryRcvrCal test = clone[(ObneTec.MTEnum.PortNumberEnum)(port)].TestRcvrCal;
                ObneTec.IFactoryRcvrCal refch = clone[(ObneTec.MTEnum.PortNumberEnum)(port)].RefRcvrCal;

                // Reuses the power stored in the clone's Step0 reference entry rather than reading
                // the live sweep, so the copy keeps the clone's power; the clone needs a Step0
                // entry.
                power = refch.CoefficientCollections[ObneTec.MTEnum.AttenuationSteps.Step0].CalEffPwrUsed;
                FactoryRcvrCalCoeffCollection coll = (FactoryRcvrCalCoeffCollection)RcvrCalPorts[port].RefRcvrCal.CoefficientCollections;
                coll.CopyCoefficient(clone[(ObneTec.MTEnum.PortNumberEnum)port].RefRcvrCal.CoefficientCollections, this.maxRefSteps, power);

                power = test.CoefficientCollections[ObneTec.MTEnum.AttenuationSteps.Step0].CalEffPwrUsed;
                coll = (FactoryRcvrCalCoeffCollection)RcvrCalPorts[port].TestRcvrCal.CoefficientCollections;
                coll.CopyCoefficient(clone[(ObneTec.MTEnum.PortNumberEnum)port].TestRcvrCal.CoefficientCollections, this.maxTestSteps, power);
            }


            // The status is copied only when the clone has one. The target must already hold a
            // CalStatusWithoutDSPTimeStamp, as the constructor provides.
            if (clone.CalInfo != null)
            {
                ((VallaLio.Impl.PostProcessing.CalStatusWithoutDSPTimeStamp)(this.CalInfo)).InitializeFromClone(clone.CalInfo); 
            }
        }

        /// <summary>
        /// Gets list of all receiver Cal ports.
        /// </summary>
        internal IList<ObneTec.IFactoryRcvrCalPort> RcvrCalPorts
        {
            get { return rcvrCalPorts; }
            set { rcvrCalPorts = value; }
        }

        /// <summary>
        /// This read only property to a specific Receiver Cal Port.
        /// </summary>
        public ObneTec.IFactoryRcvrCalPort this[ObneTec.MTEnum.PortNumberEnum key]
        {
            // Position in the list is the port number, as laid out by the constructor; the
            // internal setter swaps a whole port's cal.
            get { return rcvrCalPorts[((int)key)]; }
            internal set { rcvrCalPorts[((int)key)] = value; }
        }

        /// <summary>
        /// Creates an enumerator.
        /// </summary>
        /// <returns></returns>
        public IEnumerator< ObneTec.IFactoryRcvrCalPort> GetEnumerator()
        {
            // We have collection, use foreach over them.
            return rcvrCalPorts.GetEnumerator();
        }

        /// <summary>
        /// Total number of Ports
        /// </summary>
        public int Count
        {
            get { return rcvrCalPorts.Count; }
        }

        /// <summary>
        /// CalSoart frequency
        /// </summary>
        public double CalStartFreq
        {
            get 
            {
                // The start and stop frequencies are read live from the module's system
                // configuration and are not part of the serialized data.
                return ctrller.SysConfig.LowRcvrFreqFudge; 
            }
        }

        /// <summary>
        /// CalStop frequency
        /// </summary>
        public double CalStopFreq
        {
            get
            {
                return ctrller.SysConfig.HighRcvrFreqFudge; 
            }
        }

        /// <summary>
        /// List of cal frequencies
        /// </summary>
        public List<double> CalFreqList
        {
            // Returns the field itself, so changes made through it change this collection's
            // frequencies.
            get { return freqList; }
        }

        /// <summary>
        /// Total number of frequency points
        /// </summary>
        public int CalNumFreq
        {
            // Fixed at 1601, whatever the current length of freqList.
            get { return 1601; }
        }
        #endregion
    }
}
