using ObneTec.MTEnum;

namespace ObneTec
{
    /// <summary>
    /// Event data for a value that belongs to one port of a channel's application.
    /// </summary>
    public class PortRelatedParamEventArgs<T> : ThreeParamEventArgs<T>
    {
        private PortNumberEnum portNumber;

        /// <summary>
        /// Creates the event data for a port's value.
        /// </summary>
        public PortRelatedParamEventArgs(T paramValue, ChannelEnum chanNum, ApplicationEnum appName, PortNumberEnum portNumber)
            : base(paramValue, chanNum, appName)
        {
            this.portNumber = portNumber;
        }

        /// <summary>
        /// The port the value belongs to.
        /// </summary>
        public PortNumberEnum PortNumber
        {
            get { return portNumber; }
            set { portNumber = value; }
        }
    }
}
