using ObneTec.MTEnum;

namespace ObneTec
{
    /// <summary>
    /// Event data for a changed setting of an external source in a channel.
    /// </summary>
    public class ExternalSrcEventArg<T> : ThreeParamEventArgs<T>
    {
        private ExtSrcEnum srcNum;

        /// <summary>
        /// Creates the event data for a source's setting.
        /// </summary>
        public ExternalSrcEventArg(T paramValue, ExtSrcEnum srcNum, ChannelEnum chanNum, ApplicationEnum appName)
            : base(paramValue, chanNum, appName)
        {
            this.srcNum = srcNum;
        }

        /// <summary>
        /// The source the setting belongs to.
        /// </summary>
        public ExtSrcEnum SrcNum
        {
            get { return srcNum; }
        }
    }
}
