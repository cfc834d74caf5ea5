namespace VallaLio.Impl.PostProcessing
{
    using VallaLio.Impl;
    using ObneTec;

    /// <summary>
    /// This class defines a marker display status.
    /// </summary>
    class MarkDisplaySetup : IIMakerDisplaySetup
    {
        /// <summary>
        /// The marker number.
        /// </summary>
        private ObneTec.MTEnum.MarkerEnum markerNum;

        /// <summary>
        /// Its position.
        /// </summary>
        private double markerPosition;

        /// <summary>
        /// True if this marker is on.
        /// </summary>
        private bool isOn;

        /// <summary>
        /// True if this marker is active.
        /// </summary>
        private bool isActive;

        /// <summary>
        /// Init with the marker number.
        /// </summary>
        /// <param name="mrkNum">marker number</param>
        public MarkDisplaySetup(ObneTec.MTEnum.MarkerEnum mrkNum)
        {
            // Position starts at 0, and the on and active flags start as false.
            this.markerNum = mrkNum;
        }

        #region IIMakerDisplaySetup Members
        
        /// <summary>
        /// This function return the marker number.
        /// </summary>
        public ObneTec.MTEnum.MarkerEnum MarkerNum
        {
            get
            {
                return this.markerNum;
            }
            set
            {
                // Changing the number does not move the entry inside its owning list, where
                // markers are stored by their number.
                this.markerNum = value;
            }
        }
        
        /// <summary>
        /// This function gets/sets marker position
        /// </summary>
        public double MarkerPosition
        {
            get
            {
                return this.markerPosition;
            }
            set
            {
                // The value is stored as given. No range is checked against the trace's frequency
                // span.
                this.markerPosition = value;
            }
        }
        
        /// <summary>
        /// This function sets or gets if the marker is on.
        /// </summary>
        public bool IsOn
        {
            get
            {
                return this.isOn;
            }
            set
            {
                this.isOn = value;
            }
        }
        
        /// <summary>
        /// This function sets or gets if the marker is active.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                this.isActive = value;
            }
        }
        #endregion
    }
}
