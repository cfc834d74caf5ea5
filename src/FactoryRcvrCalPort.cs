using System;
using System.Runtime.Serialization;

namespace VallaLio.Impl
{
    /// <summary>
    /// This class contains the test and reference receiver cal of a port.
    /// </summary>
    [Serializable()]
    class FactoryRcvrCalPort : ObneTec.IFactoryRcvrCalPort, System.Runtime.Serialization.ISerializable
    {
        #region Private Members
        /// <summary>
        /// Holds the test and reference receiver cals for one port; both get the same port number
        /// and controller.
        /// </summary>
        private ObneTec.IFactoryRcvrCal test;
        private ObneTec.IFactoryRcvrCal refChan;
        private ObneTec.MTEnum.PortNumberEnum portNum;
        private FactoryRcvrCalModule ctrller;
        #endregion

        #region Constructor
        internal FactoryRcvrCalPort(ObneTec.MTEnum.PortNumberEnum port, FactoryRcvrCalModule controller)
        {
            // portNum and ctrller are not serialized, so a loaded port has neither.
            ctrller = controller;
            portNum = port;
            test = new FactoryRcvrCal(ObneTec.MTEnum.MeasChannelEnum.TestRcvr, port, controller);
            refChan = new FactoryRcvrCal(ObneTec.MTEnum.MeasChannelEnum.RefRcvr, port, controller);
        }

        internal void CleanUp()
        {
            ctrller = null;
        }

        /// <summary>
        /// Initialize a new <see cref="instance"/> of FactoryRcvrCalPort from <see cref="SerializationInfo"/>
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected FactoryRcvrCalPort(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    // On a read failure the remaining receiver stays null with nothing logged,
                    // since the inner catch is empty.
                    test = ((ObneTec.IFactoryRcvrCal)info.GetValue("Test", typeof(ObneTec.IFactoryRcvrCal)));
                    refChan = ((ObneTec.IFactoryRcvrCal)info.GetValue("Ref", typeof(ObneTec.IFactoryRcvrCal)));
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception exceptionObj)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of FactoryRcvrCalPort.", exceptionObj);
            }
        }
        /// <summary>
        /// Populates a serialization with all the data needed to recreate an instance of this instance of FactoryRcvrCalPort
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    // Both receivers are written under fixed names, which the deserializing
                    // constructor expects.
                    info.AddValue("Test", test);
                    info.AddValue("Ref", refChan);
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception exceptionObj)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of FactoryRcvrCalPort", exceptionObj);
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
        /// Gets the test receiver cal.
        /// </summary>
        public ObneTec.IFactoryRcvrCal TestRcvrCal
        {
            get { return test; }
        }

        /// <summary>
        /// Gets the reference receiver cal.
        /// </summary>
        public ObneTec.IFactoryRcvrCal RefRcvrCal
        {
            get { return refChan; }
        }
    }
}
