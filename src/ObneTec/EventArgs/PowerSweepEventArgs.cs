using ObneTec.MTEnum;

namespace ObneTec
{
    /// <summary>
    /// Event data for the changed power range of a port's power sweep.
    /// </summary>
    public class PowerSweepEventArgs : PortRelatedParamEventArgs<float>
    {
        private float stopPower;
        private float effStartPower;
        private float effStopPower;
        private float stepSize;

        /// <summary>
        /// Creates the event data for a port of a channel's application.
        /// </summary>
        public PowerSweepEventArgs(PortNumberEnum portNumber, float startPower, float stopPower, float effStartPower,
            float effStopPower, float stepSize, ChannelEnum chanNum, ApplicationEnum appName)
            : base(startPower, chanNum, appName, portNumber)
        {
            this.stopPower = stopPower;
            this.effStartPower = effStartPower;
            this.effStopPower = effStopPower;
            this.stepSize = stepSize;
        }

        /// <summary>
        /// The start power.
        /// </summary>
        public float StartPower
        {
            get { return ParamValue; }
        }

        /// <summary>
        /// The stop power.
        /// </summary>
        public float StopPower
        {
            get { return stopPower; }
        }

        /// <summary>
        /// The start power in effect.
        /// </summary>
        public float EffStartPower
        {
            get { return effStartPower; }
        }

        /// <summary>
        /// The stop power in effect.
        /// </summary>
        public float EffStopPower
        {
            get { return effStopPower; }
        }

        /// <summary>
        /// The power step.
        /// </summary>
        public float StepSize
        {
            get { return stepSize; }
        }
    }
}
