using ObneTec.MTEnum;

namespace ObneTec
{
    /// <summary>
    /// Event data for a changed marker setting.
    /// </summary>
    public class MarkerEventArgs<T> : ThreeParamEventArgs<T>
    {
        private MarkerEnum markerNum = MarkerEnum.InValid;
        private bool isActive;
        private IMarker marker;

        /// <summary>
        /// Creates the event data for a setting shared by the markers.
        /// </summary>
        public MarkerEventArgs(T paramValue)
            : base(paramValue)
        {
        }

        /// <summary>
        /// Creates the event data for a setting of one marker.
        /// </summary>
        public MarkerEventArgs(T paramValue, MarkerEnum markerNum)
            : base(paramValue)
        {
            this.markerNum = markerNum;
        }

        /// <summary>
        /// Creates the event data for a marker of a channel's application.
        /// </summary>
        public MarkerEventArgs(T paramValue, MarkerEnum markerNum, ChannelEnum chanNum, ApplicationEnum appName, IMarker marker)
            : base(paramValue, chanNum, appName)
        {
            this.markerNum = markerNum;
            this.marker = marker;
        }

        /// <summary>
        /// Creates the event data for a marker of a channel's application, with its active state.
        /// </summary>
        public MarkerEventArgs(T paramValue, MarkerEnum markerNum, bool isActive, ChannelEnum chanNum, ApplicationEnum appName, IMarker marker)
            : this(paramValue, markerNum, chanNum, appName, marker)
        {
            this.isActive = isActive;
        }

        /// <summary>
        /// The marker the setting belongs to.
        /// </summary>
        public MarkerEnum MarkerNum
        {
            get { return markerNum; }
        }

        /// <summary>
        /// Whether the marker is the active one.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
        }

        /// <summary>
        /// The marker itself.
        /// </summary>
        public IMarker Marker
        {
            get { return marker; }
        }
    }
}
