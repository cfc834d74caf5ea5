/*
 * Log sweep view of a channel. It reports SweepType Log but takes its start, stop, frequency list,
 * CW mode, frequency settings and port powers from the channel's linear frequency sweep, which it
 * reaches through ChannelComponents. The constructor sets only the channel number, so
 * ChannelComponents must be assigned before any forwarding getter is read.
 */
using System;


namespace VallaLio.Impl.Sweep
{
    [Serializable]
    internal class LogFrequencySweep : ObneTec.Sweep.ILogFrequencySweep
    {
        private IIApplicationAccessPoint channelComponents;
        private VallaLio.Impl.ActionClass.IIActionClass actionClass;
        private ObneTec.MTEnum.ChannelEnum  chanNum;
        public LogFrequencySweep(ObneTec.MTEnum.ChannelEnum chanNum)
        {
            this.chanNum = chanNum;
        }

        /// <summary>
        /// Fetched on every access rather than cached, so it follows whichever linear sweep the
        /// access point holds at that moment.
        /// </summary>
        internal ObneTec.Sweep.ILinearFrequencySweep LinearFrequencySweep
        {
            get {return ChannelComponents.LinearFrequencySweep;}
        }

        internal VallaLio.Impl.ActionClass.IIActionClass ActionClass
        {
            get { return actionClass; }
            set { actionClass = value; }
        }
        internal IIApplicationAccessPoint ChannelComponents
        {
            get { return channelComponents; }
            set { channelComponents = value; }
        }

        public ObneTec.Sweep.IFrequencySweep Frequency
        {
            get
            {
                return LinearFrequencySweep.Frequency;
            }
        }

        public ObneTec.Sweep.ICwMode CwMode
        {
            get
            {
                return LinearFrequencySweep.CwMode;
            }
        }

        /// <summary>
        /// The only member not taken from the linear sweep; it always reports Log.
        /// </summary>
        public ObneTec.MTEnum.SweepTypeEnum SweepType
        {
            get
            {
                return ObneTec.MTEnum.SweepTypeEnum.Log;
            }
        }

        public double Start
        {
            get
            {
                return LinearFrequencySweep.Start;
            }
        }

        public double Stop
        {
            get
            {
                return LinearFrequencySweep.Stop;
            }
        }
        
        public double[] FrequencyList 
        { 
            get { return (LinearFrequencySweep).FrequencyList; } 
        }

        public ObneTec.IPortPowerCollection PortPowerCollection
        {
            get
            {
                return LinearFrequencySweep.PortPowerCollection;
            }
        }

    }
}
