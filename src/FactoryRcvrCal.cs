using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VallaLio.Impl
{
    /// <summary>
    /// This class contains factory calibration coefficients for a given receiver.
    /// </summary>
    [Serializable()]
    class FactoryRcvrCal : ObneTec.IFactoryRcvrCal, System.Runtime.Serialization.ISerializable
    {
        #region Private Members
        /// <summary>
        /// One receiver (test or reference) on one port; the driving port starts as Port1 and no
        /// code here changes it.
        /// </summary>
        private ObneTec.MTEnum.MeasChannelEnum rcvrType;
        private ObneTec.MTEnum.PortNumberEnum drivingPort = ObneTec.MTEnum.PortNumberEnum.Port1;
        private ObneTec.MTEnum.PortNumberEnum rcvrPort;
        private bool isCalExist;
        private ObneTec.IFactoryRcvrCalCoeffCollection coeffCollection;
        private FactoryRcvrCalModule controller;
        
        #endregion

        #region Constructor
        internal FactoryRcvrCal(ObneTec.MTEnum.MeasChannelEnum rcvrType, ObneTec.MTEnum.PortNumberEnum rcvrPort, FactoryRcvrCalModule ctrl)
        {
            // The controller supplies the frequency limits and channel; CleanUp clears it, after
            // which those properties throw.
            controller = ctrl;
            this.rcvrType = rcvrType;
            this.rcvrPort = rcvrPort;
            // The collection starts with no table; the coefficient collection's
            // CreateCoefficientTable or CopyCoefficient must run before it is indexed.
            coeffCollection = new FactoryRcvrCalCoeffCollection(this);
        }

        internal void CleanUp()
        {
            controller = null;
        }

        /// <summary>
        /// Initialize a new <see cref="instance"/> of FactoryRcvrCal from <see cref="SerializationInfo"/>
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected FactoryRcvrCal(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    // Only the coefficients are stored, so after loading the receiver type and
                    // port take enum defaults, the driving port still starts as Port1, and the
                    // controller is null.
                    coeffCollection = ((ObneTec.IFactoryRcvrCalCoeffCollection)info.GetValue("CoeffCollection", typeof(ObneTec.IFactoryRcvrCalCoeffCollection)));
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception exceptionObj)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of FactoryRcvrCalCoeff.", exceptionObj);
            }
        }
        /// <summary>
        /// Populates a serialization with all the data needed to recreate an instance of this instance of FactoryRcvrCal
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    info.AddValue("CoeffCollection", coeffCollection);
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
        internal void InitializeFromClone(ObneTec.IFactoryRcvrCalCoeff clone)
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
        /// Type of the receiver(TestRcvr, RefRcvr.).
        /// </summary>
        public ObneTec.MTEnum.MeasChannelEnum ReceiverType
        {
            get { return rcvrType; }
        }
        /// <summary>
        /// Gets a value indecating whether the cal exist on the instrument.
        /// </summary>
        public bool IsCalExist
        {
            get { return isCalExist; }
        }

        /// <summary>
        /// Gets cal start frequency
        /// </summary>
        public double CalStartFreq
        {
            get 
            {
                // Read live from the system configuration rather than from the stored cal.
                return controller.SysConfig.LowRcvrFreqFudge; 
            }
        }

        /// <summary>
        /// Gets the cal stop frequency
        /// </summary>
        public double CalStopFreq
        {
            get
            {
                return controller.SysConfig.HighRcvrFreqFudge; 
            }
        }


        /// <summary>
        /// Gets the Cal NumFreq.
        /// </summary>
        public int CalNumFreq
        {
            // Fixed point count, the same as the collection's CalNumFreq and the 1601 used when
            // copying coefficients.
            get { return 1601; }
        }

        /// <summary>
        /// Gets the driving port for the sweep.
        /// </summary>
        public ObneTec.MTEnum.PortNumberEnum CalDrivingPort
        {
            get { return drivingPort; }
        }

        /// <summary>
        /// Gets the receiver port for the sweep.
        /// </summary>
        public ObneTec.MTEnum.PortNumberEnum CalReceiverPort
        {
            get { return rcvrPort; }
        }
        /// <summary>
        /// Gets List of Cal Frequencies
        /// </summary>
        public List<double> CalFreqList
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }
        /// <summary>
        /// Gets calibration Sweep
        /// </summary>
        public ObneTec.IFactoryRcvrCalCoeffCollection CoefficientCollections
        {
            get { return coeffCollection; }
        }

        internal ObneTec.IChannel ChannelToUse
        {
            // Always uses the first channel of the system controller.
            get { return this.controller.SysCtrl.ChannelCollection[0]; }
        }


        /// <summary>
        /// Gets the power which was used for the cal.
        /// </summary>
        public List<float> CalEffPwrUsed
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }
    }
}
