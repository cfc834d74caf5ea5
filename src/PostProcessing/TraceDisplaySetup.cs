namespace VallaLio.Impl.PostProcessing
{
    using System;
    using VallaLio.Impl;
    using ObneTec;

    /// <summary>
    /// This class keeps the track of the trace settings
    /// </summary>
    class TraceDisplaySetup : IITraceDisplaySetup
    {
        /// <summary>
        /// The trace number.
        /// </summary>
        private ObneTec.MTEnum.TraceEnum traceNum;

        /// <summary>
        /// Stores response.
        /// </summary>
        private ObneTec.IResponseSetting response;

        /// <summary>
        /// True if this trace is active.
        /// </summary>
        private bool isActive;

        /// <summary>
        /// True if this trace is supposed to be display.
        /// </summary>
        private bool isDisplay;

        /// <summary>
        /// Graph Type.
        /// </summary>
        private ObneTec.MTEnum.GraphTypeEnum graphType;

        /// <summary>
        /// A marker collection.
        /// </summary>
        private IIMakerColDisplaySetup displayMarkers;

        /// <summary>
        /// Constructor. Sets trace number.
        /// </summary>
        /// <param name="num">trace number</param>
        public TraceDisplaySetup(ObneTec.MTEnum.TraceEnum num)
        {
            // set the trace number
            this.traceNum = num;
            // initial the response
            this.response = new ResponseSetting();

            // initial the markers
            this.displayMarkers = new MarkerColDisplaySetup(
                                        MTEnum.MarkerEnum.M6);
        }

        #region IITraceDisplaySetup Members

        /// <summary>Accessor function to get the trace number</summary>
        public ObneTec.MTEnum.TraceEnum TraceNum
        {
            // The trace number is fixed at construction and has no setter.
            get
            {
                return this.traceNum;
            }
        }
        
        /// <summary>
        /// This function return a reference to the response.
        /// </summary>
        public ObneTec.IResponseSetting Response
        {
            get
            {
                // The reference is returned directly, so changes made by callers act on this
                // trace's live response settings.
                return this.response;
            }
            set
            {
                this.response = value;
            }
        }
        
        /// <summary>
        /// This function if this trace is active
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                // Active and displayed are independent flags. Nothing here keeps them consistent,
                // and both start as false.
                this.isActive = value;
            }
        }
        
        /// <summary>
        /// This function returns true if this trace should be displayed.
        /// </summary>
        public bool IsDisplay
        {
            get
            {
                return this.isDisplay;
            }
            set
            {
                this.isDisplay = value;
            }
        }

        /// <summary>
        /// This function returns the graph type.
        /// </summary>
        public ObneTec.MTEnum.GraphTypeEnum GraphType
        {
            get
            {
                // Starts at the enum's default value until a caller sets it.
                return this.graphType;
            }
            set
            {
                this.graphType = value;
            }
        }
        
        /// <summary>
        /// This function return a list of marker display setup
        /// </summary>
        public IIMakerColDisplaySetup DisplayMarkers
        {
            get
            {
                // The marker set built in the constructor covers markers 0 through M6 inclusive.
                // Assigning here replaces it in full.
                return this.displayMarkers;
            }
            set
            {
                this.displayMarkers = value;
            }
        }

        #endregion
    }
}
