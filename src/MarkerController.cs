/*
 * Creates and holds the ChanMarker of every channel, keyed by application, and acts as the
 * controller each ChanMarker calls back into for system control. The constructor fills only the
 * Standard application, with one ChanMarker per channel in channel order. ChanMrkList, the indexer
 * and enumeration all read that Standard list. The class also keeps a marker-table flag, which
 * raises a change event when set and is the only state serialization saves.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using System.Runtime.Serialization;

namespace VallaLio.Impl
{
    [Serializable()]
    
    internal class MarkerController : MTObjectsWithSystemControl, IMarkerController, IMarkerTable , ISerializable
    {
        #region from ISerializable interface

        // GetObjectData
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the marker-table flag is written. The per-application channel lists are not
            // saved, so after deserialization AppMrkrList stays null until it is assigned.
            info.AddValue("MarkerTable", this.markerTable);
        }

        #endregion

        #region protected serialization constructor

        // Constructor
        protected MarkerController(SerializationInfo info, StreamingContext context)
        {
            try
            {
                this.markerTable = info.GetBoolean("MarkerTable");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region Constructor

        public MarkerController(MTEnum.ChannelEnum maxChan, ISystemControl sysCtrl)
            : base(sysCtrl)
        {
            this.appMrkrList = new Dictionary<MTEnum.ApplicationEnum, List<IChanMarker>>();
            List<IChanMarker> chanMrkrList = new List<IChanMarker>((Int32)maxChan);

            // Channel i is added at list position i, which the indexer relies on. For example, a
            // maxChan whose numeric value is 4 gives channels 0 to 3 at positions 0 to 3.
            for (MTEnum.ChannelEnum i = (MTEnum.ChannelEnum)0; i < maxChan; ++i)
            {
                ChanMarker chanMrk = new ChanMarker(i, this);
                chanMrkrList.Add(chanMrk);
            }
            this.appMrkrList.Add(MTEnum.ApplicationEnum.Standard, chanMrkrList);            
        }

        #endregion

        #region Private Data Members

        private Boolean markerTable;
        private IDictionary<MTEnum.ApplicationEnum, List<IChanMarker>> appMrkrList;

        #endregion

        #region Properties

        public IDictionary<MTEnum.ApplicationEnum, List<IChanMarker>> AppMrkrList
        {
            get { return appMrkrList; }
            set { appMrkrList = value; }
        }

        #endregion

        #region Public Properties

        public List<IChanMarker> ChanMrkList
        {
            get { return appMrkrList[MTEnum.ApplicationEnum.Standard]; }
        }

        public Boolean MarkerTable
        {
            get { return markerTable; }
            set
            {
                // The event is raised on every assignment, including one that leaves the value
                // unchanged.
                markerTable = value;
                if (MarkerTableChangeEvent != null)
                    MarkerTableChangeEvent(this, new OneParamEventArg<Boolean>(this.markerTable));
            }
        }

        public IChanMarker this[MTEnum.ChannelEnum key]
        {
            // The channel's numeric value is used as the list index, so a channel at or beyond
            // maxChan throws ArgumentOutOfRangeException.
            get { return ChanMrkList[(Int32)key]; }
        }

        #endregion

        #region Public Methods

        public event System.EventHandler<OneParamEventArg<Boolean>> MarkerTableChangeEvent;

        // from IEnumerable
        public System.Collections.Generic.IEnumerator<IChanMarker> GetEnumerator()
        {
            return this.ChanMrkList.GetEnumerator();
        }
        #endregion

    }

    internal class ChanMarkerControl
    {
        private IDictionary<MTEnum.ApplicationEnum, IChanMarker> appMrkrList;

        public IDictionary<MTEnum.ApplicationEnum, IChanMarker> AppMrkrList
        {
            get { return appMrkrList; }
            set { appMrkrList = value; }
        }

        /// <summary>
        /// Wraps a single channel in an application map that holds only its Standard ChanMarker.
        /// </summary>
        public ChanMarkerControl(MTEnum.ChannelEnum chanNum, IMarkerController ctrl)
        {
            appMrkrList = new Dictionary<MTEnum.ApplicationEnum, IChanMarker>();

            IChanMarker chanMrk = new ChanMarker(chanNum, ctrl);
            appMrkrList.Add(MTEnum.ApplicationEnum.Standard, chanMrk);
        }
    }
}
