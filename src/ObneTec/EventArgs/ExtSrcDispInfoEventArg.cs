using System;
using ObneTec.MTEnum;

namespace ObneTec
{
    /// <summary>
    /// Event data for a status message about an external source.
    /// </summary>
    public class ExtSrcDispInfoEventArg : EventArgs
    {
        private ExtSrcEnum srcNum;
        private ChannelEnum chanNum;
        private ExtSrcInfoEnum typeEnum;
        private double nextFreq;
        private DisplayInfoType infoType;

        /// <summary>
        /// Creates the event data for a message without a frequency.
        /// </summary>
        public ExtSrcDispInfoEventArg(ExtSrcEnum srcNum, ChannelEnum chanNum, ExtSrcInfoEnum typeEnum, DisplayInfoType infoType)
        {
            this.srcNum = srcNum;
            this.chanNum = chanNum;
            this.typeEnum = typeEnum;
            this.infoType = infoType;
        }

        /// <summary>
        /// Creates the event data for a message about the next frequency to program.
        /// </summary>
        public ExtSrcDispInfoEventArg(ExtSrcEnum srcNum, ChannelEnum chanNum, ExtSrcInfoEnum typeEnum, double nextFreq, DisplayInfoType infoType)
            : this(srcNum, chanNum, typeEnum, infoType)
        {
            this.nextFreq = nextFreq;
        }

        /// <summary>
        /// The external source.
        /// </summary>
        public ExtSrcEnum SrcNum
        {
            get { return srcNum; }
        }

        /// <summary>
        /// The channel.
        /// </summary>
        public ChannelEnum ChanNum
        {
            get { return chanNum; }
        }

        /// <summary>
        /// What happened.
        /// </summary>
        public ExtSrcInfoEnum TypeEnum
        {
            get { return typeEnum; }
        }

        /// <summary>
        /// The frequency the message is about.
        /// </summary>
        public double NextFreq
        {
            get { return nextFreq; }
        }

        /// <summary>
        /// How the message is displayed.
        /// </summary>
        public DisplayInfoType InfoType
        {
            get { return infoType; }
        }
    }
}
