/*
 * Concrete channel limit controller that adds no behavior of its own. Its trace-collection
 * constructor rejects null and then assigns the collection, which makes the base class rebuild its
 * per-trace limit controller list. Serialization is passed straight to the base class.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using ObneTec;

namespace VallaLio.Impl
{
    [Serializable()]
    internal class BasicChannelLimitController : ChannelLimitController, ISerializable
    {

        #region Serialization and Deserialization

        internal BasicChannelLimitController()
        {
        }

        internal BasicChannelLimitController(TraceCollection traceCollection)
        {
            // A null collection is rejected here because the base TraceCollection setter
            // enumerates the collection as soon as it is assigned.
            if (traceCollection == null)
            {
                throw new Exception("Null ITraceCollection object input ");
            }

            this.TraceCollection = traceCollection;
        }



        internal BasicChannelLimitController(Channel channel, ChannelAccessPoint channelAccessPoint, string fileStreamPath)
        {

        }



        protected BasicChannelLimitController(SerializationInfo info, StreamingContext context)
            : base (info,context)
        {
        }

        public new void GetObjectData(SerializationInfo info, StreamingContext context)
        {       
                // The base class writes the limit controller list under the key LimitControllers.
                base.GetObjectData(info, context);
          
        }

        #endregion

    }
}
