/*
 * Holds the settings for three kinds of marker search on a trace: a multi-target search, a
 * single-marker peak search and a multi-peak search, each serializable as a few scalar fields. The
 * two multi classes belong to a marker collection. Changing one of their settings stores it,
 * reruns the search over the displayed points or the collection's search range, moves one
 * collection marker per found item, and then fires the collection's change event. The peak class
 * belongs to one marker and hands its search back to that marker, but only when that marker's
 * search type is Normal. Most members log errors to the event log instead of throwing, so a failed
 * search leaves LastSearchFound at its previous value.
 */
using System;
using System.Collections.Generic;
using ObneTec;

namespace VallaLio.Impl
{
    #region MARK MULTI-TARGET DEFINITION

    /// <summary>
    /// Finds every point where the trace data reaches TargetValue with the chosen transition, and
    /// moves markers onto those points. Marker i of the parent collection takes found item i.
    /// </summary>
    [Serializable()]
    internal class MarkerMultiTarget : IMarkerMultiTarget, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Only this field and transitionType are serialized. The parent, the cached access point
        /// and the last result are lost and must be rebuilt after deserialization.
        /// </summary>
        private float targetVal;
        private IIMarkerCollection parent;
        /// <summary>
        /// Filled lazily by AccessPoint on first use and then kept, even if the channel's active
        /// action object changes later.
        /// </summary>
        private IIApplicationAccessPoint accessPoint;
        private MTEnum.TransitionEnum transitionType = MTEnum.TransitionEnum.BothTransitions;
        /// <summary>
        /// Set only by PerformSearch. It keeps its old value when a search throws, because the
        /// assignment is skipped.
        /// </summary>
        private bool lastSearchFound;

        /// <summary>
        /// Only stores the collection. It runs no search and fires no event, so the target and
        /// transition keep their field defaults (0 and BothTransitions) until set.
        /// </summary>
        internal MarkerMultiTarget(IIMarkerCollection parent)
        {
            try
            {
                this.Parent = parent;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in MarkerMultiTarget constructor of MarkerCollection.cs", ex);
            }
        }
        #region Serialization code
        /// <summary>
        /// Field initializers run before this body, so transitionType starts as BothTransitions. If
        /// reading TargetVal throws, the silent inner catch skips the transition read too, leaving
        /// 0 and BothTransitions. Parent stays null, so it must be assigned before Search or either
        /// setter is used.
        /// </summary>
        protected MarkerMultiTarget(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    this.targetVal = info.GetSingle("TargetVal");
                    this.transitionType = (MTEnum.TransitionEnum)info.GetValue("TransitionType", typeof(MTEnum.TransitionEnum));
                }
                catch (Exception)
                {
                }
            }

            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of MarkerMultiTarget.", ex);
            }
        }

        /// <summary>
        /// Writes the same two keys the deserialization constructor reads, so the key names must
        /// stay in step between the two.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    info.AddValue("TargetVal", this.targetVal);
                    info.AddValue("TransitionType", this.transitionType);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {

                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of MarkerMultiTarget", ex);
            }
        }
        #endregion
        /// <summary>
        /// Copies the settings through the IMarkerTargetVariable interface without searching or
        /// firing an event. A clone of another type fails the cast, which is logged and leaves the
        /// fields unchanged.
        /// </summary>
        internal void InitializeFromClone(IMarkerMultiTarget clone)
        {
            try
            {
                this.targetVal = ((IMarkerTargetVariable)clone).TargetValue;
                this.transitionType = ((IMarkerTargetVariable)clone).Transition;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of MarkerMultiTarget.", ex);
            }
        }

        /// <summary>
        /// Resets the settings directly, bypassing the setters, so no search runs and listeners are
        /// not told.
        /// </summary>
        internal void DefaultSetup()
        {
            try
            {
                this.targetVal = 0f;
                this.transitionType = MTEnum.TransitionEnum.BothTransitions;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in DefaultSetup of MarkerMultiTarget.", ex);
            }
        }

        public IIMarkerCollection Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// Looked up again on every use through the concrete SystemControl type, keyed by this
        /// collection's channel. The result follows whichever action object is active at that
        /// moment.
        /// </summary>
        private VallaLio.Impl.ActionClass.IIActionClass ActionClass
        {
            get { return ((SystemControl)this.SysCtrl).ActionCollectionInstance[this.ChanNum].ActiveAppActionObj; }
        }

        /// <summary>
        /// Needed only to show the not-found message. The first lookup is cached for the life of
        /// this object.
        /// </summary>
        private IIApplicationAccessPoint AccessPoint
        {
            get
            {
                if (accessPoint == null)
                {
                    accessPoint = this.ActionClass.ChannelComponents;
                }
                return accessPoint;
            }
        }

        internal MTEnum.ChannelEnum ChanNum
        {
            get { return this.parent.ChanNum; }
        }

        internal MTEnum.TraceEnum TraceNum
        {
            get { return this.parent.TraceNum; }
        }

        private MTEnum.ApplicationEnum AppName
        {
            get { return MTEnum.ApplicationEnum.ChannelParameter; }
        }

        /// <summary>
        /// Positions marker number index on found item index. The item supplies the extreme values
        /// around the crossing and their data point indices.
        /// </summary>
        private void SetAppropriateIndexForTargetSearch(int index, IMarkerSearchItemCollection items)
        {
            int numOptimisticIndex = 0;
            int minOptimisticIndex = 0;
            float numOptimisgticRangeData = 0f;
            float minOptimisticRangeData = 0f;
            IMarker IMarkerObj = this.Parent[(MTEnum.MarkerEnum)index];

            #region NEW CODE
            numOptimisgticRangeData = items.SearchItems[index].MaxVal; 
            minOptimisticRangeData = items.SearchItems[index].MinVal;
            minOptimisticIndex = items.SearchItems[index].MinIndex;
            numOptimisticIndex = items.SearchItems[index].MaxIndex;
            #endregion

            // In discrete mode the marker snaps to whichever extreme is closer to the target. For
            // example, MaxVal 5 at index 40 and MinVal -2 at index 55 with target 1 give distances
            // 4 and 3, so index 55 wins. An exact tie also goes to the MinIndex side.
            if (this.Parent.IsDiscreteMode)
            {
                float lDeltaX = Math.Abs(numOptimisgticRangeData - this.TargetValue);
                float rDeltaX = Math.Abs(minOptimisticRangeData - this.TargetValue);
                if (lDeltaX < rDeltaX)
                {
                    IMarkerObj.MarkerDataPointValue = numOptimisticIndex;
                }
                else
                {
                    IMarkerObj.MarkerDataPointValue = minOptimisticIndex;
                }
            }
            else
            {
                // In continuous mode the collection's helper chooses the index from both extremes
                // and the target. That choice is not made here.
                IMarkerObj.MarkerDataPointValue = Parent.Helper.GetAppropriateMarkerIndexForContinuousMode(minOptimisticIndex, minOptimisticRangeData, numOptimisticIndex, numOptimisgticRangeData, TargetValue);
            }

            // A found marker is always switched on. Markers beyond the found count are left as
            // they were.
            if (!IMarkerObj.IsOn)
            {
                IMarkerObj.IsOn = true;
            }
        }

        private ObneTec.ISystemControl SysCtrl
        {
            get { return this.Parent.ParentTrace.SysCtrl; }
        }

        /// <summary>
        /// Returns true only when the finder reported success and produced at least one item. Every
        /// false outcome also sends an information message to the client naming the trace.
        /// </summary>
        private bool SearchTarget(int start, int stop)
        {
            bool searchFound = false;
            int actualStart = start;
            int actualStop = stop;
            IMarkerSearchItemCollection mSIC = new MarkerSearchItemCollection();
            // An empty range (start equal to stop) skips the finder, so searchFound stays false
            // and the not-found path runs.
            if (actualStart != actualStop)
            {
                // The graph type conversion chooses the data buffer. The same buffer, this object
                // and the range go to the finder, which fills mSIC and sets searchFound through
                // its ref parameters.
                List<float> buff = this.Parent.ParentTrace.GraphTypeConversion.GetAppropriateDataBufferToUse();

                #region MODIFIED CODE
                // A transition value outside the three cases runs no finder and ends in the
                // not-found message.
                switch (this.transitionType)
                {
                    case MTEnum.TransitionEnum.Positive:
                        Parent.ParentTrace.GraphTypeConversion.FindMultiTargetIndexForPositiveTransition(buff, ref mSIC, this, actualStart, actualStop, ref searchFound, 12);
                        break;
                    case MTEnum.TransitionEnum.Negative:
                        Parent.ParentTrace.GraphTypeConversion.FindMultiTargetIndexForNegativeTransition(buff, ref mSIC, this, actualStart, actualStop, ref searchFound, 12);
                        break;
                    case MTEnum.TransitionEnum.BothTransitions:
                        Parent.ParentTrace.GraphTypeConversion.FindMultiTargetIndexForBothTransition(buff, ref mSIC, this, actualStart, actualStop, ref searchFound, 12);
                        break;
                    default:
                        break;
                }
                #endregion
            }
            if (searchFound)
            {
                if (mSIC.Count > 0)
                {
                    // Item i goes to marker (MarkerEnum)i, so the collection must hold a marker
                    // for every index the finder returns.
                    for (int i = 0; i < mSIC.Count; i++)
                    {
                        this.SetAppropriateIndexForTargetSearch(i, mSIC);
                    }
                }
                else
                {
                    // A finder that reports success but returns no items is treated as not found.
                    searchFound = false;
                    AccessPoint.InformClientOfDisplayMessage("Multi Peak Value not found for " + TraceNum.ToString() + ".", MTEnum.DisplayInfoType.InformationMessage);
                }
            }
            else
            {
                searchFound = false;
                AccessPoint.InformClientOfDisplayMessage("Multi Peak Value not found for " + TraceNum.ToString() + ".", MTEnum.DisplayInfoType.InformationMessage);
            }

            return searchFound;
        }

        /// <summary>
        /// Searches the whole display, from point 0 to DisplayDatapoints - 1, unless the
        /// collection's search range is applied.
        /// </summary>
        private void PerformSearch()
        {
            try
            {
                int trackStart = 0;
                int trackStop = this.ActionClass.DisplayDatapoints - 1;
                if (Parent.SearchRange.ApplySearchRange)
                {
                    // The casts drop any fractional part of the range bounds toward zero.
                    trackStart = (int)Parent.SearchRange.StartDataPointValue;
                    trackStop = (int)Parent.SearchRange.StopDataPointValue;
                }

                // If anything above throws, this assignment is skipped and the error is only
                // logged.
                this.LastSearchFound = this.SearchTarget(trackStart, trackStop);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformSearch of Marker.cs", ex);
            }

        }

        #region IMarkerMultiTarget Members

        public void Search()
        {
            PerformSearch();
        }

        /// <summary>
        /// Setting the value always reruns the search, even when the value is unchanged.
        /// </summary>
        public float TargetValue
        {
            get
            {
                return targetVal;
            }
            set
            {
                try
                {
                    targetVal = value;
                    PerformSearch();
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in MarkerMultiTarget, targetValue.", ex);
                }
                finally
                {
                    // Fires after the search from the finally block, so listeners are told even
                    // when the search failed. Parent must not be null here.
                    this.Parent.FireMarkerMultiTargetChangedEvent(new MarkerEventArgs<IMarkerTargetVariable>(this));
                }
            }
        }

        /// <summary>
        /// Works like TargetValue. Choosing a new transition reruns the search and then notifies
        /// the collection.
        /// </summary>
        public MTEnum.TransitionEnum Transition
        {
            get { return transitionType; }
            set
            {
                try
                {
                    transitionType = value;
                    PerformSearch();
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in MarkerMultiTarget, transitionType.", ex);
                }
                finally
                {
                    this.Parent.FireMarkerMultiTargetChangedEvent(new MarkerEventArgs<IMarkerTargetVariable>(this));
                }
            }

        }

        /// <summary>
        /// Fixed, because this class runs only one kind of search.
        /// </summary>
        public MTEnum.MarkerTargetSearchType LastSearchType
        {
            get { return MTEnum.MarkerTargetSearchType.MultiTarget; }
        }

        public bool LastSearchFound
        {
            get { return lastSearchFound; }
            internal set { lastSearchFound = value; }
        }

        #endregion
    }

    #endregion

    #region MARKER PEAK DEFINITION

    /// <summary>
    /// Peak settings owned by one marker. The marker itself runs the search, which presumably reads
    /// these values back through the IMarkerPeak interface.
    /// </summary>
    [Serializable()]
    internal class MarkerPeak : IMarkerPeak, System.Runtime.Serialization.ISerializable
    {
        private float excursion;
        private float threshold;
        /// <summary>
        /// The deserialization constructor relies on this initializer when the Polarity entry
        /// cannot be read.
        /// </summary>
        private MTEnum.TransitionEnum polarity = MTEnum.TransitionEnum.Positive;
        private IIMarker parentMarker;
        /// <summary>
        /// Recorded by Search(type) and restored by serialization. The getter hides it while the
        /// marker is tracking.
        /// </summary>
        private MTEnum.MarkerPeakSearchType lastSearchType;
        private bool lastSearchFound;

        internal IIMarker ParentMarker
        {
            get { return parentMarker; }
            set { parentMarker = value; }
        }

        /// <summary>
        /// Unlike the multi classes, this constructor has no try block. A null parent is accepted,
        /// and only the LastSearchType getter allows for it.
        /// </summary>
        internal MarkerPeak(IIMarker parent)
        {
            this.ParentMarker = parent;
        }

        #region Serialization

        /// <summary>
        /// Reads the four keys in order. The first read that throws stops the rest, which keep
        /// their defaults, and that failure is not logged. ParentMarker stays null until assigned.
        /// </summary>
        protected MarkerPeak(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    this.excursion = info.GetSingle("Excursion");
                    this.threshold = info.GetSingle("Threshold");
                    this.polarity = (MTEnum.TransitionEnum)info.GetValue("Polarity", typeof(MTEnum.TransitionEnum));
                    this.lastSearchType = (ObneTec.MTEnum.MarkerPeakSearchType)info.GetValue("LastSearchType", typeof(ObneTec.MTEnum.MarkerPeakSearchType));
                }
                catch (Exception)
                {
                }
            }

            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of MarkerPeak.", ex);
            }
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    info.AddValue("Excursion", this.excursion);
                    info.AddValue("Threshold", this.threshold);
                    info.AddValue("Polarity", this.polarity);
                    info.AddValue("LastSearchType", this.lastSearchType);
                }
                catch (Exception)
                {
                }
            }

            catch (Exception ex)
            {

                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of MarkerPeak", ex);
            }
        }

        #endregion

        /// <summary>
        /// Copies all four settings, including the last search type, through IMarkerPeakVariable,
        /// with no search and no event.
        /// </summary>
        internal void InitializeFromClone(IMarkerPeak clone)
        {
            try
            {
                this.excursion = ((IMarkerPeakVariable)clone).Excursion;
                this.threshold = ((IMarkerPeakVariable)clone).Threshold;
                this.polarity = ((IMarkerPeakVariable)clone).Polarity;
                lastSearchType = ((IMarkerPeakVariable)clone).LastSearchType;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of MarkerPeak.", ex);
            }
        }

        /// <summary>
        /// Restores the defaults (zero excursion and threshold, Positive polarity, Peak) without
        /// searching or notifying.
        /// </summary>
        internal void DefaultSetup()
        {
            try
            {
                this.excursion = 0f;
                this.threshold = 0f;
                this.polarity = MTEnum.TransitionEnum.Positive;
                lastSearchType = MTEnum.MarkerPeakSearchType.Peak;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in DefaultSetup of MarkerPeak.", ex);
            }
        }

        #region IMarkerPeak Members

        /// <summary>
        /// Outside Normal search mode the call does nothing: the requested type is not even
        /// recorded, and LastSearchFound keeps its old value.
        /// </summary>
        public void Search(MTEnum.MarkerPeakSearchType type)
        {
            if (ParentMarker.MarkerSearch.SearchType == MTEnum.MarkerSearchType.Normal)
            {
                LastSearchType = type;
                // The type is stored before the search, so the parent marker's search can see the
                // requested kind.
                LastSearchFound = ParentMarker.PerformSearch();
            }
        }

        /// <summary>
        /// Shared by the setters so that a settings change reruns the search only in Normal mode.
        /// In other modes the new value is just stored.
        /// </summary>
        private void PerformSearchIfNeeded()
        {
            if (ParentMarker.MarkerSearch.SearchType == MTEnum.MarkerSearchType.Normal)
            {
                LastSearchFound = ParentMarker.PerformSearch();
            }
        }

        public float Excursion
        {
            get
            {
                return excursion;
            }
            // Exceptions from the parent marker's search are logged, not thrown. Even so,
            // ParentMarker and its Parent must be set, because the finally block uses them outside
            // the try.
            set
            {
                try
                {
                    excursion = value;
                    PerformSearchIfNeeded();
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in MarkerPeak, Excursion.", ex);
                }
                finally
                {
                    // Passes the owning marker's number so collection listeners can tell which
                    // marker's peak settings changed.
                    ParentMarker.Parent.FireMarkerPeakChangedEvent(new MarkerEventArgs<IMarkerPeakVariable>(this, ParentMarker.MarkerNum));
                }
            }
        }

        public MTEnum.TransitionEnum Polarity
        {
            get
            {
                return polarity;
            }
            set
            {
                try
                {
                    polarity = value;
                    PerformSearchIfNeeded();
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in MarkerPeak, Polarity.", ex);
                }
                finally
                {
                    ParentMarker.Parent.FireMarkerPeakChangedEvent(new MarkerEventArgs<IMarkerPeakVariable>(this, ParentMarker.MarkerNum));
                }
            }
        }

        /// <summary>
        /// While the parent marker is tracking, this always reports Peak, whatever was stored. For
        /// example, after Search with another type followed by enabling tracking, the getter
        /// returns Peak and the stored value is kept for later.
        /// </summary>
        public MTEnum.MarkerPeakSearchType LastSearchType
        {
            get
            {
                if (ParentMarker != null)
                {
                    if (ParentMarker.MarkerSearch.Tracking)
                        return MTEnum.MarkerPeakSearchType.Peak;
                    else
                        return lastSearchType;
                }
                else
                    return lastSearchType;
            }
            internal set { lastSearchType = value; }
        }

        /// <summary>
        /// Works like Excursion: store the value, search only in Normal mode, then notify with this
        /// marker's number.
        /// </summary>
        public float Threshold
        {
            get
            {
                return threshold;
            }
            set
            {
                try
                {
                    threshold = value;
                    PerformSearchIfNeeded();
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in MarkerPeak, Threshold.", ex);
                }
                finally
                {
                    ParentMarker.Parent.FireMarkerPeakChangedEvent(new MarkerEventArgs<IMarkerPeakVariable>(this, ParentMarker.MarkerNum));
                }
            }
        }
        public bool LastSearchFound
        {
            get { return lastSearchFound; }
            internal set { lastSearchFound = value; }
        }

        #endregion
    }

    #endregion

    #region MARK MULTI-PEAK DEFINITION

    /// <summary>
    /// Finds several peaks of the chosen polarity in the trace data and moves marker i of the
    /// parent collection onto found peak i. It mirrors MarkerMultiTarget, but each marker goes
    /// straight to the item's PeakIndex.
    /// </summary>
    [Serializable()]
    internal class MarkerMultiPeak : IMarkerMultiPeak, System.Runtime.Serialization.ISerializable
    {
        private float excursion;
        private float threshold;
        /// <summary>
        /// Has no initializer, so a freshly constructed object holds the enum's default value until
        /// DefaultSetup, InitializeFromClone, deserialization or the setter assigns it.
        /// </summary>
        private MTEnum.TransitionEnum polarity;
        private IIMarkerCollection parent;
        private IIApplicationAccessPoint accessPoint;
        private bool lastSearchFound;

        internal MarkerMultiPeak(IIMarkerCollection parent)
        {
            try
            {
                this.Parent = parent;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in MarkerMultiPeak constructor of MarkerCollection.cs", ex);
            }
        }

        #region Serialization code
        /// <summary>
        /// If reading an entry throws, the remaining entries are skipped silently. Polarity then
        /// keeps the enum default, not Positive.
        /// </summary>
        protected MarkerMultiPeak(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    this.excursion = info.GetSingle("Excursion");
                    this.threshold = info.GetSingle("Threshold");
                    this.polarity = (MTEnum.TransitionEnum)info.GetValue("Polarity", typeof(MTEnum.TransitionEnum));
                }
                catch (Exception)
                {
                }
            }

            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of MarkerMultiPeak.", ex);
            }
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    info.AddValue("Excursion", this.excursion);
                    info.AddValue("Threshold", this.threshold);
                    info.AddValue("Polarity", this.polarity);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {

                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of MarkerMultiPeak", ex);
            }
        }
        #endregion

        /// <summary>
        /// The clone is read through IMarkerPeakVariable. Only excursion, threshold and polarity
        /// are copied, with no search and no event.
        /// </summary>
        internal void InitializeFromClone(IMarkerMultiPeak clone)
        {
            try
            {
                this.excursion = ((IMarkerPeakVariable)clone).Excursion;
                this.threshold = ((IMarkerPeakVariable)clone).Threshold;
                this.polarity = ((IMarkerPeakVariable)clone).Polarity;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of MarkerMultiPeak.", ex);
            }
        }
        /// <summary>
        /// Gives polarity an explicit Positive value, which the constructor alone does not.
        /// </summary>
        internal void DefaultSetup()
        {
            try
            {
                this.excursion = 0f;
                this.threshold = 0f;
                this.polarity = MTEnum.TransitionEnum.Positive;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in DefaultSetup of MarkerMultiPeak.", ex);
            }
        }

        public IIMarkerCollection Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// Used only for the not-found message. It is cached after the first lookup, like in
        /// MarkerMultiTarget.
        /// </summary>
        private IIApplicationAccessPoint AccessPoint
        {
            get
            {
                if (accessPoint == null)
                {
                    accessPoint = this.ActionClass.ChannelComponents;
                }
                return accessPoint;
            }
        }

        internal MTEnum.ChannelEnum ChanNum
        {
            get { return this.parent.ChanNum; }
        }

        internal MTEnum.TraceEnum TraceNum
        {
            get { return this.parent.TraceNum; }
        }

        private MTEnum.ApplicationEnum AppName
        {
            get { return MTEnum.ApplicationEnum.ChannelParameter; }
        }


        private VallaLio.Impl.ActionClass.IIActionClass ActionClass
        {
            get { return ((SystemControl)this.SysCtrl).ActionCollectionInstance[this.ChanNum].ActiveAppActionObj; }
        }

        /// <summary>
        /// Unlike the target search, no discrete or continuous choice is made here: the item's
        /// PeakIndex is used as it is, and the marker is switched on.
        /// </summary>
        private void SetAppropriateIndexForPeakSearch(int index, IMarkerSearchItemCollection items)
        {
            IMarker IMarkerObj = this.Parent[(MTEnum.MarkerEnum)index];
            IMarkerObj.MarkerDataPointValue = items.SearchItems[index].PeakIndex;

            if (!IMarkerObj.IsOn)
            {
                IMarkerObj.IsOn = true;
            }
        }

        private ObneTec.ISystemControl SysCtrl
        {
            get { return this.Parent.ParentTrace.SysCtrl; }
        }

        /// <summary>
        /// Same flow as SearchTarget. An empty range, an unmatched polarity, a failed finder or an
        /// empty result all return false and send the same information message.
        /// </summary>
        private bool SearchPeak(int start, int stop)
        {
            bool searchFound = false;
            int actualStart = start;
            int actualStop = stop;
            IMarkerSearchItemCollection mSIC = new MarkerSearchItemCollection();
            if (actualStart != actualStop)
            {
                List<float> buff = this.Parent.ParentTrace.GraphTypeConversion.GetAppropriateDataBufferToUse();

                #region MODIFIED CODE
                // The polarity chooses the finder. The finder receives this object, so its
                // excursion and threshold settings travel with the call.
                switch (this.polarity)
                {
                    case MTEnum.TransitionEnum.Positive:
                        Parent.ParentTrace.GraphTypeConversion.FindMultiPeakIndexForPositiveTransition(buff, ref mSIC, this, actualStart, actualStop, ref searchFound, 12);
                        break;
                    case MTEnum.TransitionEnum.Negative:
                        Parent.ParentTrace.GraphTypeConversion.FindMultiPeakIndexForNegativeTransition(buff, ref mSIC, this, actualStart, actualStop, ref searchFound, 12);
                        break;
                    case MTEnum.TransitionEnum.BothTransitions:
                        Parent.ParentTrace.GraphTypeConversion.FindMultiPeakIndexForBothTransition(buff, ref mSIC, this, actualStart, actualStop, ref searchFound, 12);
                        break;
                    default:
                        break;
                }

                #endregion
            }
            if (searchFound)
            {
                if (mSIC.Count > 0)
                {
                    for (int i = 0; i < mSIC.Count; i++)
                    {
                        this.SetAppropriateIndexForPeakSearch(i, mSIC);
                    }
                }
                else
                {
                    searchFound = false;
                    AccessPoint.InformClientOfDisplayMessage("Multi Peak Value not found for " + TraceNum.ToString() + ".", MTEnum.DisplayInfoType.InformationMessage);
                }
            }
            else
            {
                searchFound = false;
                AccessPoint.InformClientOfDisplayMessage("Multi Peak Value not found for " + TraceNum.ToString() + ".", MTEnum.DisplayInfoType.InformationMessage);
            }

            return searchFound;
        }

        /// <summary>
        /// The range rule is the same as in MarkerMultiTarget: the full display unless the
        /// collection's search range is applied, with the bounds truncated to int.
        /// </summary>
        private void PerformSearch()
        {
            try
            {
                int trackStart = 0;
                int trackStop = this.ActionClass.DisplayDatapoints - 1;
                if (Parent.SearchRange.ApplySearchRange)
                {
                    trackStart = (int)Parent.SearchRange.StartDataPointValue;
                    trackStop = (int)Parent.SearchRange.StopDataPointValue;
                }

                this.LastSearchFound = this.SearchPeak(trackStart, trackStop);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformSearch of Marker.cs", ex);
            }


        }

        #region IMarkerMultiPeak Members

        public void Search()
        {
            PerformSearch();
        }

        /// <summary>
        /// Every setter reruns the search unconditionally. This class has no Normal-mode check,
        /// unlike MarkerPeak.
        /// </summary>
        public float Excursion
        {
            get
            {
                return excursion;
            }
            set
            {
                try
                {
                    excursion = value;
                    PerformSearch();
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in MarkerMultiPeak, Excursion.", ex);
                }
                finally
                {
                    // Raised in finally, so listeners hear of every set, including when the search
                    // failed and was logged.
                    this.Parent.FireMarkerMultiPeakChangedEvent(new MarkerEventArgs<IMarkerPeakVariable>(this));
                }
            }
        }

        public MTEnum.TransitionEnum Polarity
        {
            get
            {
                return polarity;
            }
            set
            {
                try
                {
                    polarity = value;
                    PerformSearch();
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in MarkerMultiPeak, Polarity.", ex);
                }
                finally
                {
                    this.Parent.FireMarkerMultiPeakChangedEvent(new MarkerEventArgs<IMarkerPeakVariable>(this));
                }
            }
        }

        /// <summary>
        /// Fixed at Peak. It has no setter and no stored field.
        /// </summary>
        public MTEnum.MarkerPeakSearchType LastSearchType
        {
            get { return MTEnum.MarkerPeakSearchType.Peak; }
        }

        public float Threshold
        {
            get
            {
                return threshold;
            }
            set
            {
                try
                {
                    threshold = value;
                    PerformSearch();
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in MarkerMultiPeak, Threshold.", ex);
                }
                finally
                {
                    this.Parent.FireMarkerMultiPeakChangedEvent(new MarkerEventArgs<IMarkerPeakVariable>(this));
                }
            }
        }
        /// <summary>
        /// Written only by PerformSearch, and unchanged when that search throws.
        /// </summary>
        public bool LastSearchFound
        {
            get { return lastSearchFound; }
            internal set { lastSearchFound = value; }
        }

        #endregion
    }

    #endregion
}
