using System;
using ObneTec.MTEnum;

namespace ObneTec
{
    /// <summary>
    /// Event data carrying a changed value with the channel and application it belongs to.
    /// </summary>
    public class ThreeParamEventArgs<T> : EventArgs
    {
        private T paramValue;
        private ChannelEnum chanNum;
        private ApplicationEnum appName;

        /// <summary>
        /// Creates the event data for a value that belongs to no channel.
        /// </summary>
        public ThreeParamEventArgs(T paramValue)
        {
            this.paramValue = paramValue;
        }

        /// <summary>
        /// Creates the event data for a value of a channel's application.
        /// </summary>
        public ThreeParamEventArgs(T paramValue, ChannelEnum chanNum, ApplicationEnum appName)
        {
            this.paramValue = paramValue;
            this.chanNum = chanNum;
            this.appName = appName;
        }

        /// <summary>
        /// The changed value.
        /// </summary>
        public T ParamValue
        {
            get { return paramValue; }
        }

        /// <summary>
        /// The channel the value belongs to.
        /// </summary>
        public ChannelEnum ChanNum
        {
            get { return chanNum; }
        }

        /// <summary>
        /// The application the value belongs to.
        /// </summary>
        public ApplicationEnum AppName
        {
            get { return appName; }
        }
    }

}
