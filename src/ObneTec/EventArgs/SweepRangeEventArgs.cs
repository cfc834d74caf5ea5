using ObneTec.MTEnum;

namespace ObneTec
{
    /// <summary>
    /// Event data for a changed sweep range.
    /// </summary>
    public class SweepRangeEventArgs<T> : ThreeParamEventArgs<T>
    {
        private T stop;
        private T center;
        private T span;

        /// <summary>
        /// Creates the event data for a range that belongs to no channel.
        /// </summary>
        public SweepRangeEventArgs(T start, T stop, T center, T span)
            : base(start)
        {
            this.stop = stop;
            this.center = center;
            this.span = span;
        }

        /// <summary>
        /// Creates the event data for the range of a channel's application.
        /// </summary>
        public SweepRangeEventArgs(T start, T stop, T center, T span, ChannelEnum chanNum, ApplicationEnum appName)
            : base(start, chanNum, appName)
        {
            this.stop = stop;
            this.center = center;
            this.span = span;
        }

        /// <summary>
        /// The start of the range.
        /// </summary>
        public T Start
        {
            get { return ParamValue; }
        }

        /// <summary>
        /// The stop of the range.
        /// </summary>
        public T Stop
        {
            get { return stop; }
        }

        /// <summary>
        /// The center of the range.
        /// </summary>
        public T Center
        {
            get { return center; }
        }

        /// <summary>
        /// The span of the range.
        /// </summary>
        public T Span
        {
            get { return span; }
        }
    }
}
