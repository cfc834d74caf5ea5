/*
 * Keeps one receiver calibration port per port number. The ports are created in order, so each
 * port's list position equals its enum value. The indexer, enumeration and Count all read one
 * list, which is the only state serialized and can be replaced whole through RcvrCalPorts.
 */
namespace VallaLio.Impl.PostProcessing
{
    using ObneTec;
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [Serializable]
    internal class RcvrCalPortCollection : IRcvrCalPortCollection, ISerializable
    {
        private IList<IRcvrCalPort> rcvrCalPorts;
        private RcvrCalModule ctrller;
        private ObneTec.MTEnum.NIVNAModel m_NIVNAModel = ObneTec.MTEnum.NIVNAModel.IOC1Model3;

        /// <summary>
        /// Builds ports 0 to maxPorts-1, so maxPorts 3 gives ports cast from 0, 1 and 2. Zero gives
        /// an empty collection, and a negative value makes the List constructor throw.
        /// </summary>
        public RcvrCalPortCollection(int maxPorts, RcvrCalModule ctrl, ObneTec.MTEnum.NIVNAModel enumNIVNAModel)
        {
            this.ctrller = ctrl;
            this.m_NIVNAModel = enumNIVNAModel;
            this.rcvrCalPorts = new List<IRcvrCalPort>(maxPorts);
            for (int i = 0; i < maxPorts; i++)
            {
                IRcvrCalPort item = new RcvrCalPort((ObneTec.MTEnum.PortNumberEnum) i, ctrl, this.m_NIVNAModel);
                this.rcvrCalPorts.Add(item);
            }
        }

        private RcvrCalPortCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Only the list is restored, so ctrller is null and m_NIVNAModel keeps its
                // initializer value.
                this.rcvrCalPorts = (IList<IRcvrCalPort>) info.GetValue("CalPorts", typeof(IList<IRcvrCalPort>));
            }
            catch (Exception exception)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of RcvrCalPortCollection.", exception);
                throw exception;
            }
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("CalPorts", this.rcvrCalPorts);
            }
            catch (Exception exception)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of RcvrCalPortCollection.", exception);
                throw exception;
            }
        }

        /// <summary>
        /// A replacement list changes what the indexer, enumerator and Count see, and it need not
        /// keep position equal to port number.
        /// </summary>
        internal IList<IRcvrCalPort> RcvrCalPorts
        {
            get =>
                this.rcvrCalPorts;
            set =>
                this.rcvrCalPorts = value;
        }

        /// <summary>
        /// The key's numeric value is used as the list index. On the List built here, a key not
        /// below Count throws ArgumentOutOfRangeException.
        /// </summary>
        public IRcvrCalPort this[ObneTec.MTEnum.PortNumberEnum key]
        {
            get =>
                this.rcvrCalPorts[(int) key];
            internal set =>
                this.rcvrCalPorts[(int) key] = value;
        }

        public IEnumerator<IRcvrCalPort> GetEnumerator() =>
            this.rcvrCalPorts.GetEnumerator();

        public int Count =>
            this.rcvrCalPorts.Count;
    }
}
