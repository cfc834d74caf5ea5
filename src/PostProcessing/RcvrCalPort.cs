/*
 * Holds one port's receiver calibration pair: a test-channel and a reference-channel calibration,
 * both built for the same port, controller and instrument model. The pair and the port number are
 * read-only and pass through custom serialization.
 */
namespace VallaLio.Impl.PostProcessing
{
    using ObneTec;
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    internal class RcvrCalPort : IRcvrCalPort, ISerializable
    {
        private IRcvrCal test;
        private IRcvrCal refChan;
        private ObneTec.MTEnum.PortNumberEnum portNum;
        private RcvrCalModule ctrller;
        /// <summary>
        /// This field is not serialized, so after deserialization the field initializer leaves it
        /// at IOC1Model3, not the value the public constructor received.
        /// </summary>
        private ObneTec.MTEnum.NIVNAModel m_NIVNAModel = ObneTec.MTEnum.NIVNAModel.IOC1Model3;

        public RcvrCalPort(ObneTec.MTEnum.PortNumberEnum port, RcvrCalModule controller, ObneTec.MTEnum.NIVNAModel enumNIVNAModel)
        {
            this.ctrller = controller;
            this.m_NIVNAModel = enumNIVNAModel;
            this.portNum = port;
            // The model is cast to the other enum by its numeric value, so the two enums' values
            // must stay aligned.
            this.test = new RcvrCal(ObneTec.MTEnum.MeasChannelEnum.Test, port, controller, (ObneTec.MTEnum.RENROTIXModel)this.m_NIVNAModel);
            this.refChan = new RcvrCal(ObneTec.MTEnum.MeasChannelEnum.Reference, port, controller, (ObneTec.MTEnum.RENROTIXModel)this.m_NIVNAModel);
        }

        /// <summary>
        /// Restores only the two channel calibrations and the port number, so ctrller stays null.
        /// Any read failure is logged and rethrown, which aborts deserialization.
        /// </summary>
        private RcvrCalPort(SerializationInfo info, StreamingContext context)
        {
            try
            {
                this.test = (IRcvrCal) info.GetValue("TestChannel", typeof(IRcvrCal));
                this.refChan = (IRcvrCal) info.GetValue("RefChannel", typeof(IRcvrCal));
                this.portNum = (ObneTec.MTEnum.PortNumberEnum) info.GetValue("PortNum", typeof(ObneTec.MTEnum.PortNumberEnum));
            }
            catch (Exception exception)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of RcvrCalPort.", exception);
                throw exception;
            }
        }

        /// <summary>
        /// The key names must match the ones the deserialization constructor reads.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("TestChannel", this.test);
                info.AddValue("RefChannel", this.refChan);
                info.AddValue("PortNum", this.portNum);
            }
            catch (Exception exception)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of RcvrCalPort.", exception);
                throw exception;
            }
        }

        public IRcvrCal TestRcvrCal =>
            this.test;

        public IRcvrCal RefRcvrCal =>
            this.refChan;

        internal ObneTec.MTEnum.PortNumberEnum PortNum =>
            this.portNum;
    }
}
