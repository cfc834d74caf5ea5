/*
 * Keeps the marker state for one channel as a map from trace to marker collection, and keeps the
 * traces in step while coupling is on. The active trace, looked up through the controller's system
 * control on each call, is always the source. Coupling copies its active marker, marker on states,
 * data point values, discrete and statistic display settings or search range onto every other
 * trace in the map. Setting Couple, CoupleSearchRange or DisplayMarkerAndReadout raises a change
 * event that carries the new value, the channel number and the Standard application. Serialization
 * saves the flags and the trace map, but not the channel number or the controller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VallaLio.Impl.ActionClass;
using ObneTec;


namespace VallaLio.Impl
{
    /// <summary>
    /// Because the class is marked Serializable and implements ISerializable, the runtime uses
    /// GetObjectData and the protected constructor below rather than copying the fields one by one.
    /// </summary>
    [Serializable()]
    
    internal class ChanMarker : IChanMarker, IIChanMarker, ISerializable
    {
        #region Public Events

        // Connect to IChanMarker.CoupleMarkerChangeEvent
        public event EventHandler<ThreeParamEventArgs<Boolean>> CoupleMarkerChangeEvent;

        // Connect to IChanMarker.CoupleMarkerSearchRangeChangeEvent
        public event EventHandler<ThreeParamEventArgs<Boolean>> CoupleMarkerSearchRangeChangeEvent;

        // Connect to IChanMarker.DisplayMarkerAndReadoutChangeEvent
        public event EventHandler<ThreeParamEventArgs<Boolean>> DisplayMarkerAndReadoutChangeEvent;

        #endregion

        #region from ISerializable interface

        // GetObjectData
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names must match the ones read in the serialization constructor, including
            // the spelling DisplayMrkrAndReadout, which differs from the field name.
            info.AddValue("Couple", this.couple);
            info.AddValue("DisplayMrkrAndReadout", this.displayMrkAndReadout);
            info.AddValue("MarkersList", this.mrkList);
            try
            {
                // Any exception from adding this value is swallowed, so the other three values are
                // still written.
                info.AddValue("CoupleSearchRange", this.coupleSearchRange);
            }
            catch (Exception)
            {
            }

        }

        #endregion

        #region protected serialization constructor

        // Constructor
        protected ChanMarker(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // If a required entry is missing or has the wrong type, the exception leaves the
                // constructor through the rethrow below.
                this.couple = info.GetBoolean("Couple");
                this.displayMrkAndReadout = info.GetBoolean("DisplayMrkrAndReadout");
                this.mrkList = (Dictionary<MTEnum.TraceEnum, IMarkerCollection>)info.GetValue("MarkersList", typeof(Dictionary<MTEnum.TraceEnum, IMarkerCollection>));
                try
                {
                    // This entry is read on its own: if the stream has no CoupleSearchRange, the
                    // exception is ignored and the flag stays false.
                    this.coupleSearchRange = info.GetBoolean("CoupleSearchRange");
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region internal Properties
        /// <summary>
        /// Deserialization does not restore this value. It must be assigned before any member that
        /// reads the active trace, because those members cast it to MarkerController and go through
        /// its SysCtrl.
        /// </summary>
        internal IMarkerController MkrCtrller
        {
            get { return mkrCtrller; }
            set { mkrCtrller = value; }
        }
        #endregion

        #region Initialization and Termination

        // Constructor
        public ChanMarker(MTEnum.ChannelEnum chanNum, IMarkerController parent)
        {
            // The map starts empty, and other code adds trace collections through MrkList. Until
            // the active trace has an entry, any member that indexes the map by it throws
            // KeyNotFoundException.
            this.mkrCtrller = parent;
            this.chanNum = chanNum;
            this.mrkList = new Dictionary<MTEnum.TraceEnum, IMarkerCollection>();

        }   // ChanMarker()


        #endregion

        #region Private Data Members

        /// <summary>
        /// Defaults to true, the same value DefaultSetup restores.
        /// </summary>
        private Boolean displayMrkAndReadout = true;
        private MTEnum.ChannelEnum chanNum;
        private Boolean couple;
        private Boolean coupleSearchRange;
        private IDictionary<MTEnum.TraceEnum, IMarkerCollection> mrkList;
        /// <summary>
        /// Reads true only while UpdateAllMarker is walking the traces, and is exposed through
        /// InUpdateAllMarker.
        /// </summary>
        private Boolean inUpdateAllMarker;
        private IMarkerController mkrCtrller;
        #endregion

        #region Public Method and Property

        // DefaultSetup()
        public void DefaultSetup()
        {
            // Each collection is reset first. The three setters that follow each raise their
            // change event even if the value is unchanged, and because coupling is set to false
            // they copy nothing between traces.
            foreach (KeyValuePair<MTEnum.TraceEnum, IMarkerCollection> ent in this.MrkList)
            {
                MarkerCollection mrkColl = (MarkerCollection)ent.Value;
                mrkColl.DefaultSetup();
            }
            this.CoupleSearchRange = false;
            this.Couple = false;
            this.DisplayMarkerAndReadout = true;

        }   // DefaultSetup()

        /// <summary>
        /// Every event raised by this class reports the Standard application.
        /// </summary>
        private MTEnum.ApplicationEnum AppName
        {
            get { return MTEnum.ApplicationEnum.Standard; }
        }

        public IDictionary<MTEnum.TraceEnum, IMarkerCollection> MrkList
        {
            get { return mrkList; }
            set { mrkList = value; }
        }

        public Boolean Couple
        {
            get { return this.couple; }
            set
            {
                this.couple = value;
                // The field is stored before copying because UpdateAllCoupleMarkers does nothing
                // unless Couple already reads true. Turning coupling off leaves the traces as they
                // are, and the event fires in both cases.
                if (value)
                {
                    this.UpdateAllCoupleMarkers();
                    UpdateCoupleProperties();
                }
                if (this.CoupleMarkerChangeEvent != null)
                    this.CoupleMarkerChangeEvent(this, new ThreeParamEventArgs<Boolean>(this.couple, this.chanNum, this.AppName));
            }
        }

        public Boolean CoupleSearchRange
        {
            get { return this.coupleSearchRange; }
            set
            {
                this.coupleSearchRange = value;
                if (value)
                {
                    // Only turning the flag on copies the active trace's search range to the
                    // others.
                    UpdateCoupleSearchRangeProperties();
                }

                if (this.CoupleMarkerSearchRangeChangeEvent != null)
                    this.CoupleMarkerSearchRangeChangeEvent(this, new ThreeParamEventArgs<Boolean>(this.coupleSearchRange, this.chanNum, this.AppName));
            }
        }

        private IIActionClass ActionClass
        {
            get { return ((MarkerController)this.MkrCtrller).SysCtrl.ActionCollectionInstance[this.chanNum].ActiveAppActionObj; }
        }

        /// <summary>
        /// Read afresh on each call, so the source trace follows whichever trace the channel's
        /// active application currently marks as active.
        /// </summary>
        private MTEnum.TraceEnum GetActiveTraceNum()
        {
            return ((MarkerController)MkrCtrller).SysCtrl.ActionCollectionInstance[chanNum].ActiveAppActionObj.ChannelComponents.TraceCollection.ActiveTraceNum;
        }

        /// <summary>
        /// Acts only when the given trace is the active one and coupling is on, so a change on a
        /// non-active trace never spreads. For example, with one trace active, a call for any other
        /// trace does nothing.
        /// </summary>
        public void UpdateTraceCoupleProperties(MTEnum.TraceEnum traceNum)
        {
            if (traceNum == this.GetActiveTraceNum())
                if (Couple)
                    UpdateCoupleProperties();
        }

        public void UpdateTraceSearchRangeCoupleProperties(MTEnum.TraceEnum traceNum)
        {
            if (traceNum == this.GetActiveTraceNum())
                if (CoupleSearchRange)
                    UpdateCoupleSearchRangeProperties();
        }

        /// <summary>
        /// Copies the active trace's discrete mode and statistic display flag onto every other
        /// trace, skipping the active trace itself.
        /// </summary>
        private void UpdateCoupleProperties()
        {
            MTEnum.TraceEnum key = this.GetActiveTraceNum();
            MarkerCollection srcMrkColl = (MarkerCollection)this.MrkList[key];
            foreach (KeyValuePair<MTEnum.TraceEnum, IMarkerCollection> ent in this.MrkList)
            {
                if (ent.Key != key)
                {
                    ent.Value.IsDiscreteMode = srcMrkColl.IsDiscreteMode;
                    ent.Value.StatisticInfo.IsStatisticDisplay = srcMrkColl.StatisticInfo.IsStatisticDisplay;
                }
            }
        }

        private void UpdateCoupleSearchRangeProperties()
        {
            MTEnum.TraceEnum key = this.GetActiveTraceNum();
            MarkerCollection srcMrkColl = (MarkerCollection)this.MrkList[key];
            foreach (KeyValuePair<MTEnum.TraceEnum, IMarkerCollection> ent in this.MrkList)
            {
                if (ent.Key != key)
                {
                    // Each other trace's search range is overwritten from the active trace's range
                    // through SetSearchRange.
                    MarkerSearchRange msr = (MarkerSearchRange)ent.Value.SearchRange;
                    msr.SetSearchRange(srcMrkColl.SearchRange);
                }
            }
        }

        /// <summary>
        /// Gives every other trace the same active marker number as the active trace. Then, for
        /// each marker, it copies the on state and data point value from the active trace's marker
        /// with the same number.
        /// </summary>
        public void UpdateAllCoupleMarkers()
        {
            if (Couple)
            {
                MTEnum.TraceEnum oldKey = this.GetActiveTraceNum();
                MarkerCollection oldMrkColl = (MarkerCollection)this.MrkList[oldKey ];
                MTEnum.MarkerEnum prevActiveMrkerNum = oldMrkColl.ActiveMarkerNum;
                foreach (KeyValuePair<MTEnum.TraceEnum, IMarkerCollection> ent in this.MrkList)
                {
                    if (ent.Key != oldKey)
                    {
                        MarkerCollection mrkColl = (MarkerCollection)ent.Value;
                        // The active number is changed, and a single active marker enforced, only
                        // where the number differs, so traces already in step are left alone.
                        if (mrkColl.ActiveMarkerNum != prevActiveMrkerNum)
                        {
                            mrkColl.SetActiveMrkrNumLocally(prevActiveMrkerNum);
                            mrkColl.EnsureOneActiveMrker(prevActiveMrkerNum);
                        }

                        foreach (IMarker mrk in ((MarkerCollection)ent.Value).MarkersList)
                        {
                            // The marker number, cast to Int32, is used as a position in the
                            // active trace's MarkersList, so both lists must be ordered by marker
                            // number and be at least as long.
                            IMarker oldMark = oldMrkColl.MarkersList[(Int32)mrk.MarkerNum];
                            Marker newMark = (Marker)mrk;
                            newMark.IsOn = oldMark.IsOn;
                            newMark.MarkerDataPointValue = oldMark.MarkerDataPointValue;
                        }
                    }
                }
            }
        }

        #endregion
        #region Property
        public IMarkerCollection this[MTEnum.TraceEnum key]
        {
            get { return MrkList[key]; }
        }
        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Yields the collections in the dictionary's own order, not sorted by trace number.
        /// </summary>
        public IEnumerator<IMarkerCollection> GetEnumerator()
        {
            return this.MrkList.Values.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// set to true to have the readout on the selected row be displayed on graph.
        /// </summary>
        public Boolean DisplayMarkerAndReadout
        {
            get { return displayMrkAndReadout; }
            set
            {
                displayMrkAndReadout = value;
                if (DisplayMarkerAndReadoutChangeEvent != null)
                    DisplayMarkerAndReadoutChangeEvent(this, new ThreeParamEventArgs<Boolean>(this.displayMrkAndReadout, this.chanNum, this.AppName));
            }
        }

        #region IMarkerCollection Members

        public Boolean InUpdateAllMarker
        {
            get { return inUpdateAllMarker; }
        }

        public void UpdateAllMarker()
        {
            // InUpdateAllMarker reads true for the whole loop below and false again after it.
            this.inUpdateAllMarker = true;
            foreach (KeyValuePair<MTEnum.TraceEnum, IMarkerCollection> ent in this.MrkList)
            {
                // Every trace's search range index is recalculated, but marker indices are updated
                // only for traces with at least one marker on.
                MarkerSearchRange sr = (MarkerSearchRange)ent.Value.SearchRange;
                sr.UpdateSearchRangeIndex();
                if (ent.Value.IsAnyMarkerOn)
                {
                    foreach (Marker m in ((MarkerCollection)ent.Value).MarkersList)
                        m.UpdateMarkerIndex();
                }
            }

            this.inUpdateAllMarker = false;
        }

        #endregion

        #region Update collection for CoupleMarker per active markers
        /// <summary>
        /// Mirrors two markers of the active trace onto every other trace: the previously active
        /// one and the currently active one. MarkerEnum.FIRST is treated here as no marker, so a
        /// FIRST number skips that marker's copy.
        /// </summary>
        public void UpdateForCoupleMarkersPerActiveMarkers()
        {
            if (Couple)
            {
                MTEnum.TraceEnum oldKey = this.GetActiveTraceNum();
                MarkerCollection oldMrkColl = (MarkerCollection)this.MrkList[oldKey];
                IMarker remNewActiveMkr = null;
                if (oldMrkColl.ActiveMarker != null)
                {
                    remNewActiveMkr = oldMrkColl.ActiveMarker;
                }
                MTEnum.MarkerEnum prevActiveMrkerNum = oldMrkColl.ActiveMarkerNum;
                MTEnum.MarkerEnum prevActiveMrkerNumPrev = oldMrkColl.PrevActiveMarkerNum;
                IMarker remPrevActiveMkr = null;
                if (prevActiveMrkerNumPrev != MTEnum.MarkerEnum.FIRST)
                {
                    remPrevActiveMkr = oldMrkColl[prevActiveMrkerNumPrev];
                }
                foreach (KeyValuePair<MTEnum.TraceEnum, IMarkerCollection> ent in this.MrkList)
                {
                    if (ent.Key != oldKey)
                    {
                        MarkerCollection mrkColl = (MarkerCollection)ent.Value;
                        Marker updtPrevActiveMrker = null;
                        // Every other trace records the same previous active number, even when
                        // that number is FIRST.
                        if (mrkColl.PrevActiveMarkerNum != prevActiveMrkerNumPrev)
                        {
                            mrkColl.PrevActiveMarkerNum = prevActiveMrkerNumPrev;
                        }
                        if (prevActiveMrkerNumPrev != MTEnum.MarkerEnum.FIRST)
                        {
                            updtPrevActiveMrker = (Marker)mrkColl[prevActiveMrkerNumPrev];
                            // Copies the on and active states from the active trace's previously
                            // active marker.
                            updtPrevActiveMrker.IsOn = remPrevActiveMkr.IsOn;
                            updtPrevActiveMrker.IsActive = remPrevActiveMkr.IsActive;

                        }
                        if (prevActiveMrkerNum != MTEnum.MarkerEnum.FIRST)
                        {
                            Marker updActiveMkr = (Marker)mrkColl[prevActiveMrkerNum];
                            updActiveMkr.IsOn = remNewActiveMkr.IsOn;
                            updActiveMkr.IsActive = remNewActiveMkr.IsActive;
                            // When the copied marker is active, EnsureOneActiveMrker runs before
                            // the active number is set locally, and the data point value is copied
                            // last.
                            if (remNewActiveMkr.IsActive)
                            {
                                mrkColl.EnsureOneActiveMrker(prevActiveMrkerNum);
                            }

                            if (mrkColl.ActiveMarkerNum != prevActiveMrkerNum)
                            {
                                mrkColl.SetActiveMrkrNumLocally(prevActiveMrkerNum);
                            }

                            updActiveMkr.MarkerDataPointValue = remNewActiveMkr.MarkerDataPointValue;
                        }
                    }
                }
            }
        }
        #endregion

        #region IMarkerTable Members
        /// <summary>
        /// Resets each trace collection with DefaultSetup. Unlike this class's own DefaultSetup, it
        /// leaves the coupling and display flags untouched and raises no event.
        /// </summary>
        public void TurnOffAllMarkersInChannel()
        {
            foreach (KeyValuePair<MTEnum.TraceEnum, IMarkerCollection> ent in this.MrkList)
            {
                MarkerCollection mrkColl = (MarkerCollection)ent.Value;
                mrkColl.DefaultSetup();
            }
        }

        /// <summary>
        /// Copies the active trace's search range to all other traces whether or not
        /// CoupleSearchRange is on.
        /// </summary>
        public void ApplyActiveTraceSearchRangeToAllTraces()
        {
            UpdateCoupleSearchRangeProperties();
        }

        /// <summary>
        /// Each trace collection applies the same on or off value to its own markers.
        /// </summary>
        public void SetAllMarkerOnOrOff(Boolean on)
        {
            foreach (KeyValuePair<MTEnum.TraceEnum, IMarkerCollection> ent in this.MrkList)
            {
                MarkerCollection  mrkColl = (MarkerCollection)ent.Value;
                mrkColl.SetAllMarkerOnOrOff(on);
            }
        }
        #endregion
    }
}
