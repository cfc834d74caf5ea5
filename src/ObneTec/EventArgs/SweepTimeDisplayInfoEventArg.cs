using System;
using ObneTec.MTEnum;

namespace ObneTec
{
    /// <summary>
    /// Event data for the sweep time the signal processor reports for a channel.
    /// </summary>
    public class SweepTimeDisplayInfoEventArg : EventArgs
    {
        private ChannelEnum chanNum;
        private bool updateForManualDisplay;
        private double sweepTimeVal;

        /// <summary>
        /// Creates the event data; a running coupled sweep also updates a manual sweep time.
        /// </summary>
        public SweepTimeDisplayInfoEventArg(ChannelEnum chanNum, bool updateForManualDisplay, double sweepTimeVal)
        {
            this.chanNum = chanNum;
            this.updateForManualDisplay = updateForManualDisplay;
            this.sweepTimeVal = sweepTimeVal;
        }

        /// <summary>
        /// The channel.
        /// </summary>
        public ChannelEnum ChanNum
        {
            get { return chanNum; }
        }

        /// <summary>
        /// Whether the value also replaces a manually set sweep time.
        /// </summary>
        public bool UpdateForManualDisplay
        {
            get { return updateForManualDisplay; }
        }

        /// <summary>
        /// The sweep time.
        /// </summary>
        public double SweepTimeVal
        {
            get { return sweepTimeVal; }
        }
    }
}
