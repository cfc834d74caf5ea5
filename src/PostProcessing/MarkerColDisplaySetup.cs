namespace VallaLio.Impl.PostProcessing
{
    using System.Collections.Generic;
    using VallaLio.Impl;
    using ObneTec;

    /// <summary>
    /// A class that keeps the track of the marker settings for a graph.
    /// </summary>
    class MarkerColDisplaySetup : IIMakerColDisplaySetup
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="maxMarkers">number of total marker</param>
        public MarkerColDisplaySetup(ObneTec.MTEnum.MarkerEnum maxMarkers)
        {
            this.markers = new List<IIMakerDisplaySetup>((int)maxMarkers);

            // The loop bound is inclusive from 0, so (int)maxMarkers + 1 entries are created. The
            // list index equals the marker enum value.
            for (int i = 0; i <= (int)maxMarkers; i++)
            {
                IIMakerDisplaySetup mrkDisSetup = new MarkDisplaySetup(
                                        (ObneTec.MTEnum.MarkerEnum)i);

                this.markers.Add(mrkDisSetup);

            }

        }

        #region IIMakerColDisplaySetup Members
        
        /// <summary>
        /// This function determines if any of the markers is on.
        /// </summary>
        public bool IsAnyMarkerOn
        {
            get
            {
                // This is a stored flag and is not computed from the markers' IsOn values, so
                // callers must keep it in step.
                return this.isAnyMarkerOn;
            }
            set
            {
                this.isAnyMarkerOn = value;
            }

        }

        /// <summary>
        /// This function return a list of markers'  display settings.
        /// </summary>
        public List<IIMakerDisplaySetup> Markers
        {
            get
            {
                return this.markers;
            }
            set
            {
                this.markers = value;
            }
        }
        #endregion

        /// <summary>
        /// True if any of the markers is on.
        /// </summary>
        private bool isAnyMarkerOn;

        /// <summary>
        /// Stores a list markers' display settings.
        /// </summary>
        private List<IIMakerDisplaySetup> markers;

    }
}
