namespace VallaLio.Impl.PostProcessing
{
    using System.Collections.Generic;
    using VallaLio.Impl;
    using ObneTec;

    /// <summary>
    /// This class represents all the various trace related settings.
    /// </summary>
    class TraceColDisplaySetup : IITraceColDisplaySetup
    {
        /// <summary>
        /// Total number of traces.
        /// </summary>
        private int numberOfTrace;

        /// <summary>
        /// The layout type.
        /// </summary>
        private ObneTec.MTEnum.ChannelSubChannelLayoutEnum layout;

        /// <summary>
        /// Holds the traces.
        /// </summary>
        private List<IITraceDisplaySetup> traces;

        /// <summary>
        /// As name sugguest if the isolation is on, this variable
        /// is true.
        /// </summary>
        private bool isolationMeasured;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="maxTrace">total numbers of trace</param>
        public TraceColDisplaySetup(ObneTec.MTEnum.TraceEnum maxTrace)
        {
            // (int)maxTrace is only a capacity hint. The loop below sets the actual length.
            this.traces = new List<IITraceDisplaySetup>((int)maxTrace);

            // The loop runs from T1 through maxTrace inclusive, so one setup is created per trace
            // number in that range.
            for (ObneTec.MTEnum.TraceEnum i = ObneTec.MTEnum.TraceEnum.T1; 
                                                            i <= maxTrace; i++)
            {
                IITraceDisplaySetup traceDiSetup = new TraceDisplaySetup(i);

                this.traces.Add(traceDiSetup);
            }

        }

        #region IITraceColDisplaySetup Members
        
        /// <summary>
        /// Gets/Sets total number of trace.
        /// </summary>
        public int NumberOfTrace
        {
            get
            {
                // This value is stored on its own and is not tied to the length of Traces.
                return numberOfTrace;
            }
            set
            {
                this.numberOfTrace = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the layout of the traces.
        /// </summary>
        public ObneTec.MTEnum.ChannelSubChannelLayoutEnum TraceLayout
        {
            get
            {
                return this.layout;
            }
            set
            {
                this.layout = value;
            }
        }
        
        /// <summary>
        /// This function returns a trace display list.
        /// </summary>
        public List<IITraceDisplaySetup> Traces
        {
            get
            {
                return this.traces;
            }
            set
            {
                // Assigning replaces the whole list. The NumberOfTrace value is not updated with
                // it.
                this.traces = value;
            }
        }

        /// <summary>
        /// Sets or returns isolation setting information.
        /// </summary>
        public bool IsolationMeasured
        {
            get
            {
                return this.isolationMeasured;
            }
            set
            {
                this.isolationMeasured = value;
            }
        }
        #endregion
    }
}
