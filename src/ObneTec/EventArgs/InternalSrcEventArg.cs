using ObneTec.MTEnum;

namespace ObneTec
{
    /// <summary>
    /// Event data for a changed setting of an internal source in a channel.
    /// </summary>
    public class InternalSrcEventArg<T> : ThreeParamEventArgs<T>
    {
        private IntSrcEnum srcNum;

        /// <summary>
        /// Creates the event data for a source's setting.
        /// </summary>
        public InternalSrcEventArg(T paramValue, IntSrcEnum srcNum, ChannelEnum chanNum, ApplicationEnum appName)
            : base(paramValue, chanNum, appName)
        {
            this.srcNum = srcNum;
        }

        /// <summary>
        /// The source the setting belongs to.
        /// </summary>
        public IntSrcEnum SrcNum
        {
            get { return srcNum; }
        }
    }
}
