/*
 * Keeps the markers for one trace of a channel, tracks which single marker is active, and raises
 * change events for marker settings. Setters and SetActiveMarker update local state first, then
 * ask the parent channel marker object to pass coupled settings to other traces, then raise the
 * matching event. PerformMarkerSearchIfNeeded moves tracking markers to min, max, target or peak
 * positions, optionally limited to a search range, and runs bandwidth and notch searches for the
 * active marker. State is saved through custom serialization or copied from another collection
 * with CloneCollection. ParentTrace must be set before anything that reaches system control
 * through it.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using ObneTec.VNAException;
using System.Runtime.Serialization;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Security.Permissions;
using ObneTec.MTEnum;



namespace VallaLio.Impl
{
    /// <summary>
    /// Marker state for a single trace. Markers are held in a list that is indexed by casting a
    /// MarkerEnum value to int, and the list is filled in enum order starting at Marker1.
    /// </summary>
    [Serializable]
    internal class MarkerCollection : IMarkerCollection, IIMarkerCollection, ISerializable
    {
        #region Marker Stuff

        /// <summary>
        /// Markers are split into two pages. Page 1 runs from Marker1 to Marker4. Page 2 runs from
        /// Marker5 to the marker just before DeltaRefMkr, so the delta reference marker is on
        /// neither page. SetActiveMarker searches the current page before it falls back to the
        /// other one.
        /// </summary>
        private const MarkerEnum LowMarkerNumPg1 = MarkerEnum.Marker1;
        private const MarkerEnum HighMarkerNumPg1 = MarkerEnum.Marker4;
        
        private const MarkerEnum LowMarkerNumPg2 = MarkerEnum.Marker5;
        private const MarkerEnum HighMarkerNumPg2 = MarkerEnum.DeltaRefMkr - 1;

        /// <summary>
        /// InValid means no marker is active. In that case ActiveMarker returns null, and
        /// ActiveBWParams and ActiveNotchParams fall back to the first marker in the list.
        /// </summary>
        private MarkerEnum activeMarkerNum = MarkerEnum.InValid;
        private List<IMarker> markersList;

        private ChannelEnum chanNum;
        private IIParentTrace parent;
        private bool isDiscreteMode = true;
        /// <summary>
        /// Set to the outgoing active number each time SetActiveMarker commits. It is used to bring
        /// back the earlier marker when the delta reference marker stops being the active one.
        /// </summary>
        private MarkerEnum prevActiveMarkerNum = MarkerEnum.InValid;
        /// <summary>
        /// Only SetAnyMarkerOn recomputes this from the markers. Otherwise it holds whatever value
        /// was last assigned through IsAnyMarkerOn.
        /// </summary>
        private bool isAnyMrkrOn;
        private System.Drawing.Color markerColor = System.Drawing.Color.White;
        IStatistic statisticInfo;
        MarkerTypeEnum markerType = MarkerTypeEnum.Auto;
        IIChanMarker parentChanMrkr;
        IMarkerSearchRange searchRange;
        bool applyBwSearch;
        bool applyNotchSearch;
        MarkerCollectionHelper helper;
        IMarkerMultiPeak multiPeak;
        IMarkerMultiTarget multiTarget;


        /// <summary>
        /// INTERNAL USE ONLY TO MAKE MARKER COMPARISON in MinMax Search a HELPER PROPERTY
        /// </summary>
        public MarkerCollectionHelper Helper
        {
            // Created by the public constructor. The serialization constructor does not create
            // one, so it stays null after deserialization until it is assigned.
            get { return helper; }            
            set { helper = value; }
        }

        /// <summary>
        /// The count comes from the parent trace's action class, so it is the number of displayed
        /// points. TotalPointsMinus1 is the last valid index; for example, 201 points give 200.
        /// </summary>
        public int TotalDataPoints
        {
            get { return ParentTrace.ActionClass.DisplayDatapoints; }
        }

        public int TotalPointsMinus1
        {
            get { return TotalDataPoints - 1; }
        }

        #region Events raised/handled by MarkerCollection
        /// <summary>
        /// Handlers run synchronously inside the call that changed the value. Property setters
        /// raise these events directly, while the Fire… methods wrap the call so that an exception
        /// from a handler is logged instead of propagating.
        /// </summary>
        public event EventHandler<MarkerEventArgs<MarkerEnum>> ActiveMarkerNumEvent;
        public event EventHandler<MarkerEventArgs<double>> MarkerPositionChangeEvent;
        public event EventHandler<ThreeParamEventArgs<bool>> IsAnyMarkerOnChangeEvent;
        public event EventHandler<ThreeParamEventArgs<MarkerTypeEnum>> MarkerTypeChangeEvent;
        public event EventHandler<ThreeParamEventArgs<bool>> IsDiscreteModeChangeEvent;
        public event EventHandler<ThreeParamEventArgs<bool>> IsStatisticDisplayChangeEvent;
        public event EventHandler<ThreeParamEventArgs<bool>> ApplyBandwidthSearchChangeEvent;
        public event EventHandler<ThreeParamEventArgs<bool>> ApplyNotchSearchChangeEvent;
        public event EventHandler<MarkerEventArgs<IMarkerPeakVariable>> MarkerPeakSetupChangeEvent;
        public event EventHandler<MarkerEventArgs<IMarkerTargetVariable>> MarkerTargetSetupChangeEvent;
        public event EventHandler<MarkerEventArgs<IMarkerPeakVariable>> MarkerMultiPeakSetupChangeEvent;
        public event EventHandler<MarkerEventArgs<IMarkerTargetVariable>> MarkerMultiTargetSetupChangeEvent;
        public event EventHandler<MarkerEventArgs<IBandwidthNotchParameters>> MarkerBandwidthSetupChangeEvent;
        public event EventHandler<MarkerEventArgs<IBandwidthNotchParameters>> MarkerNotchSetupChangeEvent;
        #endregion Events raised/handled by MarkerCollection


        //Marker Class Constructor
        public MarkerCollection(IIParentTrace parent, ChannelEnum chanNum, MarkerEnum maxMrkr, IIChanMarker ChanParentMrkr)
        {
            // ParentTrace must be assigned first, because SysCtrl, which Statistics uses below, is
            // read through it.
            ParentTrace = parent;
            ChanNum = chanNum;

            // Capacity is maxMrkr, and markers are added from Marker1 up to but not including
            // maxMrkr. List position n therefore holds the nth marker counting from Marker1.
            MarkersList = new List<IMarker>((int)maxMrkr);
            for (MarkerEnum i = MarkerEnum.Marker1; i < maxMrkr; ++i )
            {
                MarkersList.Add(new Marker(this, i));
            }

            StatisticInfo = new Statistics(this, SysCtrl.NIVNAModel);

            // This goes through the setter while ParentChanMrkr is still null. CoupleMrkr
            // therefore reads false and no coupled update is tried. The call also clears IsActive
            // on every marker.
            this.ActiveMarkerNum = MarkerEnum.InValid;

            this.ParentChanMrkr = ChanParentMrkr;

            // SearchRange, Helper, MultiPeak and MultiTarget each receive this collection as their
            // owner.
            SearchRange = new MarkerSearchRange(this);

            Helper = new MarkerCollectionHelper(this);

            MultiPeak = new MarkerMultiPeak(this);
            MultiTarget = new MarkerMultiTarget(this);

        }


        #region Serialization

        //Custom serializer
        private MarkerCollection(SerializationInfo info, StreamingContext context)
        {
            // parent, chanNum, helper and parentChanMrkr are not read from the stream, so this
            // constructor leaves them unset. CloneCollection attaches both parents. A failure in
            // the first group is logged, and the object is returned partly filled.
            try
            {
                markersList = (List<IMarker>)info.GetValue("MarkersList", typeof(List<IMarker>));
                activeMarkerNum = (MarkerEnum)info.GetValue("ActiveMarkerNum", typeof(MarkerEnum));
                isDiscreteMode = info.GetBoolean("IsDiscreteMode");
                statisticInfo = (IStatistic)info.GetValue("StatisticInfo", typeof(IStatistic));
                isAnyMrkrOn = info.GetBoolean("IsAnyMrkrOn");
                markerType = (MarkerTypeEnum)info.GetValue("MarkerType", typeof(MarkerTypeEnum));
                // These five values are read in their own try. A stream without them leaves both
                // search flags false and the multi-peak, multi-target and search range objects
                // null, while the values read above are kept.
                try
                {
                    applyNotchSearch = info.GetBoolean("ApplyNotchSearch");
                    applyBwSearch = info.GetBoolean("ApplyBWSearch");
                    multiPeak=(IMarkerMultiPeak)info.GetValue("MultiPeak",typeof(IMarkerMultiPeak));
                    multiTarget=(IMarkerMultiTarget)info.GetValue("MultiTarget",typeof(IMarkerMultiTarget));
                    searchRange = (IMarkerSearchRange)info.GetValue("SearchRange",typeof(IMarkerSearchRange));
                }
                catch (Exception)
                {
                    //Do Nothing
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of MarkerCollection.", ex);
            }
        }


        /// <summary>
        /// The keys written here must match the names the serialization constructor reads. The last
        /// five values sit in an inner try, so a failure while adding them is swallowed and the
        /// values already added stay in place.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("MarkersList", markersList);
                info.AddValue("ActiveMarkerNum", activeMarkerNum);
                info.AddValue("IsDiscreteMode", isDiscreteMode);
                info.AddValue("StatisticInfo", statisticInfo);
                info.AddValue("IsAnyMrkrOn", isAnyMrkrOn);
                info.AddValue("MarkerType", markerType);
                try
                {
                    info.AddValue("ApplyNotchSearch", applyNotchSearch);
                    info.AddValue("ApplyBWSearch", applyBwSearch);
                    info.AddValue("MultiPeak", multiPeak);
                    info.AddValue("MultiTarget", multiTarget);
                    info.AddValue("SearchRange", searchRange);
                }
                catch (Exception)
                {
                    //Do Nothing
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of MarkerCollection", ex);
            }
            
        }
        #endregion Serialization

        #region Properties
        /// <summary>
        /// Resolved through ParentTrace on every access, so it throws a NullReferenceException
        /// while no parent trace is set.
        /// </summary>
        private ISystemControl SysCtrl
        {
            get { return ParentTrace.SysCtrl; }
        }
        #endregion Properties

        #region Public Methods
        //Default setup
        internal void DefaultSetup()
        {
            // Each marker is reset first. The collection flags are then restored through their
            // setters, so the matching change events fire. Clearing IsAnyMarkerOn may already turn
            // off bandwidth and notch search when the delta reference marker is off; the explicit
            // assignments after it make sure both end up false either way.
            foreach (IMarker mrk in MarkersList)
            {
                ((Marker)mrk).DefaultMarker();
            }

            IsAnyMarkerOn = false;
            // This rounds marker positions only if discrete mode was off before the call. It
            // raises IsDiscreteModeChangeEvent in either case.
            IsDiscreteMode = true;
            // The MarkerType setter acts only when the type differs, so nothing fires if the type
            // is already Auto.
            MarkerType = MarkerTypeEnum.Auto;
            StatisticInfo.IsStatisticDisplay = false;
            ApplyNotchSearch = false;
            ApplyBandwidthSearch = false;
            ((MarkerMultiTarget)MultiTarget).DefaultSetup();
            ((MarkerMultiPeak)MultiPeak).DefaultSetup();
            ((MarkerSearchRange)SearchRange).DefaultSetup();
            
        }

        //Clone one marker collection to another marker collection
        internal void CloneCollection(MarkerCollection clone, IIChanMarker parent,IIParentTrace parentTrace)
        {
            // Both parents are reattached before copying. Markers are copied in pairs by list
            // position from Marker1 up to InValid, so both collections must hold at least that
            // many markers. Any exception is logged, and the copy stops at that point.
            try
            {
                parentChanMrkr = parent;
                this.parent = parentTrace;
                for (MarkerEnum i = MarkerEnum.Marker1; i < MarkerEnum.InValid; ++i)
                {
                    ((Marker)markersList[(int)i]).InitializeFromClone((Marker)clone.markersList[(int)i]);
                }

                // Fields are assigned directly rather than through setters. No change events fire
                // and no coupled updates run. prevActiveMarkerNum and markerColor keep this
                // object's own values.
                this.isDiscreteMode = clone.isDiscreteMode;
                this.isAnyMrkrOn = clone.isAnyMrkrOn;
                this.markerType = clone.markerType;

                StatisticInfo.IsStatisticDisplay = clone.StatisticInfo.IsStatisticDisplay;
                this.activeMarkerNum = clone.activeMarkerNum;
                this.applyNotchSearch = clone.applyNotchSearch;
                this.applyBwSearch = clone.applyBwSearch;
                ((MarkerMultiPeak)this.multiPeak).InitializeFromClone(clone.MultiPeak);
                ((MarkerMultiTarget)this.multiTarget).InitializeFromClone(clone.MultiTarget);
                ((MarkerSearchRange)this.searchRange).InitializeFromClone(clone.SearchRange);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of markerCollection.cs", ex);
            }
        }

        #endregion Public Methods
        #region Super IMarkerCollection Properties + KeyNotReady
        public IIChanMarker ParentChanMrkr
        {
            get { return parentChanMrkr; }
            set { parentChanMrkr = value; }
        }
        /// <summary>
        /// Coupling counts as off whenever no parent channel marker object is attached, as is the
        /// case during construction.
        /// </summary>
        public bool CoupleMrkr
        {
            get
            {
                if (ParentChanMrkr == null)
                    return false;
                return ParentChanMrkr.Couple;
            }
        }

        /// <summary>
        /// Same null rule as CoupleMrkr, applied to search range coupling.
        /// </summary>
        public bool CoupleSearchRange
        {
            get
            {
                if (ParentChanMrkr == null)
                    return false;
                return ParentChanMrkr.CoupleSearchRange;
            }
        }

        #region KeyNotReady
        public IIParentTrace ParentTrace
        {
            get { return parent; }
            set { parent = value; }
        }
        public ChannelEnum ChanNum
        {
            get { return chanNum; }
            set { chanNum = value; }
        }
        /// <summary>
        /// Read through ParentTrace. The coupling calls pass this number so the parent channel
        /// marker object knows which trace the change came from.
        /// </summary>
        public TraceEnum TraceNum
        {
            get { return ParentTrace.TraceNum; }
        }
        #endregion KeyNotReady
        #endregion Super IMarkerCollection Properties + KeyNotReady
        //IMarkerCollection Properties
        #region IMarkerCollection Properties
        public List<IMarker> MarkersList
        {
            get { return markersList; }
            set { markersList = value; }
        }

        /// <summary>
        /// The key is cast to int and used as a list index, so lookups rely on the list being
        /// filled in enum order from Marker1.
        /// </summary>
        public IMarker this[MarkerEnum key]
        {
            get { return MarkersList[(int)key]; }
            set { MarkersList[(int)key] = value; }
        }

        //Property to get application name. This is need to notify event parameter
        private ApplicationEnum AppName
        {
            get
            {
                // Always InValid, so every event this collection raises reports InValid as its
                // application.
                return ApplicationEnum.InValid;
            }
        }//AppName
        #endregion IMarkerCollection Properties
        //Super IMarkerCollection methods
        #region Super IMarkerCollection methods 
        public MarkerEnum PrevActiveMarkerNum
        {
            get { return prevActiveMarkerNum; }
            set { prevActiveMarkerNum = value; }
        }

        /// <summary>
        /// Setting a real marker number is refused with a VNAArgumentException unless that marker
        /// is on. InValid is always accepted, and SetActiveMarker then picks a replacement among
        /// the markers that are on. SetActiveMarker itself skips this check, so internal callers
        /// such as UpdateMarkerInfo can activate a marker that is off.
        /// </summary>
        public MarkerEnum ActiveMarkerNum
        {
            get { return activeMarkerNum; }
            set
            {
                try
                {
                    if (value != MarkerEnum.InValid)
                    {
                        if (!MarkersList[(int)value].IsOn)
                        {
                            throw new VNAArgumentException(ExceptionEnum.S11_CancelCalProhibited,
                                "Cannot make mrk active if it is not on.",
                                "Not allowed at this time.");
                        }
                    }
                    SetActiveMarker(value);
                }
                catch (VNAArgumentException ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Writes only the number. IsActive flags, coupling and events are left alone, so the
        /// markers' flags can disagree with activeMarkerNum until SetActiveMarker runs again.
        /// </summary>
        internal void SetActiveMrkrNumLocally(MarkerEnum num)
        {
            activeMarkerNum = num;
        }
        public System.Collections.Generic.IEnumerator<IMarker> GetEnumerator()
        {
            return MarkersList.GetEnumerator();
        }
        /// <summary>
        /// True for any number that is not above Marker4, which is page 1.
        /// </summary>
        private bool IsOnPage1(MarkerEnum num)
        {
            bool retVal = true;
            if (num > MarkerEnum.Marker4)
                retVal = false;
            return retVal;
        }
        /// <summary>
        /// Gives the page bounds for a marker. Marker1 to Marker4 map to Marker1..Marker4. Every
        /// other value, DeltaRefMkr included, maps to Marker5..HighMarkerNumPg2.
        /// </summary>
        private void GetLowHighMarker(MarkerEnum num,ref MarkerEnum low, ref MarkerEnum high)
        {
            MarkerEnum key = num;
            switch (key)
            {
                case MarkerEnum.Marker1:
                case MarkerEnum.Marker2:
                case MarkerEnum.Marker3:
                case MarkerEnum.Marker4:
                    low = MarkerEnum.Marker1;
                    high = MarkerEnum.Marker4;
                    break;
                default:
                    low = MarkerEnum.Marker5;
                    high = HighMarkerNumPg2;
                    break;
            }
        }
        /// <summary>
        /// A real marker number is used as given. InValid means drop the current active marker and
        /// choose a replacement among the markers that are on, in this order: the previous marker
        /// if the delta reference marker was active; later markers on the same page; earlier
        /// markers on that page; then the other page. For example, with Marker3 active, Marker4 off
        /// and Marker2 on, Marker2 becomes active. If nothing qualifies, the active number becomes
        /// InValid.
        /// </summary>
        public void SetActiveMarker(MarkerEnum markerNum)
        {
            MarkerEnum tempNum = this.ActiveMarkerNum;

            // Runs before the replacement search. With InValid it clears IsActive on every marker,
            // so the replacement that is chosen gets flagged again further below.
            EnsureOneActiveMrker(markerNum);

            if (markerNum == MarkerEnum.InValid)
            {
                if (ActiveMarkerNum != markerNum)
                {
                    MarkerEnum newActiveMarkerNum = markerNum;

                    // The page is taken from the marker being dropped, before activeMarkerNum
                    // changes.
                    bool isOnPage1 = IsOnPage1(ActiveMarkerNum);
                    //First try to see if the previous marker is valid
                    if (activeMarkerNum == MarkerEnum.DeltaRefMkr && prevActiveMarkerNum != MarkerEnum.InValid && MarkersList[(int)prevActiveMarkerNum].IsOn )
                    {
                        newActiveMarkerNum = prevActiveMarkerNum;
                    }
                    else if (isOnPage1)
                    {
                        if (activeMarkerNum < MarkerEnum.Marker4)
                        {
                            //Try to see if there is active marker at bigger index on this page                        
                            for (MarkerEnum i = activeMarkerNum + 1; i <= MarkerEnum.Marker4; ++i)
                            {
                                if (MarkersList[(int)i].IsOn)
                                {
                                    newActiveMarkerNum = i;
                                    break;
                                }
                            }
                        }
                        if (newActiveMarkerNum == MarkerEnum.InValid && activeMarkerNum > MarkerEnum.Marker1)
                        {
                            //Try to see if there is active marker at smaller index on this page                        
                            for (MarkerEnum i = activeMarkerNum - 1; i >= MarkerEnum.Marker1; --i)
                            {
                                if (MarkersList[(int)i].IsOn)
                                {
                                    newActiveMarkerNum = i;
                                    break;
                                }
                            }
                        }

                        if (newActiveMarkerNum == MarkerEnum.InValid)
                        {
                            // No other marker on page 1 is on. The first marker that is on in page
                            // 2, scanning upward from Marker5, is taken.
                            for (MarkerEnum i = MarkerEnum.Marker5; i <= HighMarkerNumPg2; ++i)
                            {
                                if (MarkersList[(int)i].IsOn)
                                {
                                    newActiveMarkerNum = i;
                                    break;
                                }
                            }

                        }
                    }
                    else
                    {
                        // Page 2 follows the same up-then-down search, bounded by Marker5 and
                        // HighMarkerNumPg2.
                        if (activeMarkerNum < HighMarkerNumPg2)
                        {
                            //Try to see if there is active marker at bigger index on this page                        
                            for (MarkerEnum i = activeMarkerNum+1; i <= HighMarkerNumPg2; ++i)
                            {
                                if (MarkersList[(int)i].IsOn)
                                {
                                    newActiveMarkerNum = i;
                                    break;
                                }
                            }
                        }
                        if (newActiveMarkerNum == MarkerEnum.InValid && activeMarkerNum > MarkerEnum.Marker5)
                        {
                            //Try to see if there is active marker at smaller index on this page                        
                            for (MarkerEnum i = activeMarkerNum -1; i >= MarkerEnum.Marker5; --i)
                            {
                                if (MarkersList[(int)i].IsOn)
                                {
                                    newActiveMarkerNum = i;
                                    break;
                                }
                            }
                        }
                        if (newActiveMarkerNum == MarkerEnum.InValid)
                        {
                            // The fallback to page 1 scans downward from Marker4, so the highest
                            // page 1 marker that is on wins; for example, Marker2 is chosen over
                            // Marker1.
                            for (MarkerEnum i = MarkerEnum.Marker4; i >= MarkerEnum.Marker1; --i)
                            {
                                if (MarkersList[(int)i].IsOn)
                                {
                                    newActiveMarkerNum = i;
                                    break;
                                }
                            }

                        }
                    }
                    tempNum = newActiveMarkerNum;
                }
            }
            else
            {
                tempNum = markerNum;
            }
            // Commit order: remember the outgoing number, flag the new marker active, update
            // coupled traces, then raise ActiveMarkerNumEvent, whose ActiveMarker argument already
            // points at the new marker.
            if (tempNum != MarkerEnum.InValid)
            {
                prevActiveMarkerNum = activeMarkerNum;
                activeMarkerNum = tempNum;
                ((Marker)MarkersList[(int)activeMarkerNum]).IsActive = true;

                //Check if we'll have to propogate the change
                //at least update it for the Couple marker case.
                HandleCoupleMarkerIfNeedTo(activeMarkerNum);
                if (ActiveMarkerNumEvent != null)
                {
                    ActiveMarkerNumEvent(
                        this,
                        new MarkerEventArgs<MarkerEnum>(activeMarkerNum, MarkerEnum.InValid, chanNum, AppName, ActiveMarker));
                }
            }
            else
            {
                // No marker qualifies. The active number becomes InValid and no event is raised,
                // but coupling is still handled, because HandleCoupleMarkerIfNeedTo treats an
                // InValid active number as always relevant.
                prevActiveMarkerNum = activeMarkerNum;
                activeMarkerNum = tempNum;
                HandleCoupleMarkerIfNeedTo(activeMarkerNum);
            }

        }

        internal void EnsureOneActiveMrker(MarkerEnum markerNum)
        {
            //First need to make sure only ONE Marker is Active (PORCH-70).
            //First we make sure that the incoming is Active...
            foreach (Marker mrk in MarkersList)
            {
                // When clearing, only markers whose flag is set are written to, so markers that
                // are already inactive are not touched.
                if (mrk.MarkerNum != markerNum)
                {
                    if (mrk.IsActive)
                        mrk.IsActive = false;
                    continue;
                }
                mrk.IsActive = true;
            }
        }
        /// <summary>
        /// Turning markers on affects only those numbered below Marker7, skips the delta reference
        /// marker, and does not choose an active marker. Turning markers off switches every marker
        /// off, the delta reference marker included, and clears every IsActive flag. It then sets
        /// ActiveMarkerNum to InValid, which finds no replacement, and calls the parent channel
        /// marker object, which must be attached at that point.
        /// </summary>
        public void SetAllMarkerOnOrOff(bool on)
        {
            if (on)
            {
                foreach (IMarker mrk in MarkersList)
                {
                    if (mrk.MarkerNum != MarkerEnum.DeltaRefMkr && mrk.MarkerNum<MarkerEnum.Marker7)
                    {
                        mrk.IsOn = on;   
                    }
                }
                IsAnyMarkerOn = true;
                return;
            }

            foreach (IMarker mrk in MarkersList)
            {
                mrk.IsOn = on;
                ((Marker)mrk).IsActive = false;
            }
            ActiveMarkerNum = MarkerEnum.InValid;
            IsAnyMarkerOn = false;
            ParentChanMrkr.UpdateAllCoupleMarkers();
        }

        public bool DisplayMarkerAndReadout
        {
            get { return ParentChanMrkr.DisplayMarkerAndReadout; }
        }

        public void UpdateMarkerInfo(MarkerEnum num, float position)
        {
            // The marker is made active before its position is written, so it is already active
            // when the position changes. SetActiveMarker is called directly, which skips the on
            // check in ActiveMarkerNum.
            Marker mark = (Marker)MarkersList[(int)num];
            if (!mark.IsActive)
            {
                SetActiveMarker(num);                
            }
            mark.MarkerDataPointValue = position;
        }
       
        public IMarker ActiveMarker
        {
            get { return ActiveMarkerNum == MarkerEnum.InValid ? null : MarkersList[(int)ActiveMarkerNum]; }
        }        
        /// <summary>
        /// Only coupling is updated here. A failure in the coupling update is logged rather than
        /// thrown.
        /// </summary>
        public void MarkerTurnOnOffChange(MarkerEnum mNum)
        {
            try
            {
                HandleCoupleMarkerIfNeedTo(mNum);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception when fireMarkerPositionChangeEvent", ex);
            }
        }
        /// <summary>
        /// The coupling update runs before the handlers are called. An exception from either one is
        /// logged and not rethrown.
        /// </summary>
        public void FireMarkerPositionChangedEvent(MarkerEventArgs<double> mrkEvent)
        {
            try
            {
                HandleCoupleMarkerIfNeedTo(mrkEvent.MarkerNum);

                if (MarkerPositionChangeEvent != null)
                    MarkerPositionChangeEvent(this, mrkEvent);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception when fireMarkerPositionChangeEvent", ex);
            }
        }

        /// <summary>
        /// This and the Fire methods below only forward the arguments they are given. They do not
        /// touch coupling, and any exception from a handler is logged.
        /// </summary>
        public void FireMarkerPeakChangedEvent(MarkerEventArgs<IMarkerPeakVariable> mrkPeak)
        {
            try
            {
                if (MarkerPeakSetupChangeEvent != null)
                    MarkerPeakSetupChangeEvent(this, mrkPeak);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception when FireMarkerPeakChangedEvent", ex);
            }
        }

        public void FireMarkerMultiTargetChangedEvent(MarkerEventArgs<IMarkerTargetVariable> mrkTarget)
        {
            try
            {
                if (MarkerMultiTargetSetupChangeEvent != null)
                    MarkerMultiTargetSetupChangeEvent(this, mrkTarget);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception when FireMarkerMultiTargetChangedEvent", ex);
            }
        }

        public void FireMarkerMultiPeakChangedEvent(MarkerEventArgs<IMarkerPeakVariable> mrkPeak)
        {
            try
            {
                if (MarkerMultiPeakSetupChangeEvent != null)
                    MarkerMultiPeakSetupChangeEvent(this, mrkPeak);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception when FireMarkerMultiPeakChangedEvent", ex);
            }

        }

        public void FireMarkerTargetChangedEvent(MarkerEventArgs<IMarkerTargetVariable> mrkTarget)
        {
            try
            {
                if (MarkerTargetSetupChangeEvent != null)
                    MarkerTargetSetupChangeEvent(this, mrkTarget);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception when FireMarkerTargetChangedEvent", ex);
            }

        }


        /// <summary>
        /// Coupling is driven only from the active trace, and only when the changed marker is the
        /// active one or no marker is active. Changes to any other marker stay local to this trace.
        /// </summary>
        private void HandleCoupleMarkerIfNeedTo(MarkerEnum mNum)
        {
            if (CoupleMrkr && ParentTrace.IsActive)
            {
                if (mNum == ActiveMarkerNum || ActiveMarkerNum == MarkerEnum.InValid)
                {
                    ParentChanMrkr.UpdateForCoupleMarkersPerActiveMarkers();
                }
            }
        }
        /// <summary>
        /// Runs only when search range coupling is on and this trace is active. It passes this
        /// trace's number to the parent channel marker object.
        /// </summary>
        private void HandleCoupleSearchRangeIfNeedTo()
        {
            if (CoupleSearchRange && ParentTrace.IsActive)
            {
                ParentChanMrkr.UpdateTraceSearchRangeCoupleProperties(TraceNum);
            }

        }

        public void CheckForCoupleSearchRangeProperties()
        {
            HandleCoupleSearchRangeIfNeedTo();
        }
        public void CheckForCoupleProperties(MarkerEnum mNum)
        {
            HandleCoupleMarkerIfNeedTo(mNum);
        }

        /// <summary>
        /// True whenever the delta reference marker is on, no matter what IsAnyMarkerOn says.
        /// </summary>
        public bool DeltaRefMode
        {
            get { return markersList[(int)MarkerEnum.DeltaRefMkr].IsOn; }
        }

        public IMarker DeltaRefMarker
        {
            get { return markersList[(int)MarkerEnum.DeltaRefMkr]; }
        }

        /// <summary>
        /// Recomputes the flag and always assigns it through the setter, so
        /// IsAnyMarkerOnChangeEvent fires even when the value has not changed.
        /// </summary>
        public void SetAnyMarkerOn()
        {
            bool isAnyMarkerOn = false;

            //loop through only marker 1 -11.  SPOT's special delta ref marker is excluded
            for (MarkerEnum i=MarkerEnum.Marker1;i< MarkerEnum.DeltaRefMkr;++i)
            {
                if (markersList[(int)i].IsOn)
                {
                    isAnyMarkerOn = true;
                    break;
                }
            }
            
            IsAnyMarkerOn = isAnyMarkerOn;
        }
        public bool IsAnyMarkerOn
        {
            get
            {
                return isAnyMrkrOn;
            }
            set
            {
                isAnyMrkrOn = value;
                // Clearing the flag while the delta reference marker is off also turns off
                // bandwidth and notch search. Each of those raises its own event before
                // IsAnyMarkerOnChangeEvent. IsAnyMarkerOnChangeEvent fires on every set, whether
                // or not the value changed.
                if (!value && !DeltaRefMarker.IsOn)
                {
                    if (ApplyBandwidthSearch)
                        ApplyBandwidthSearch = false;
                    if (ApplyNotchSearch)
                        ApplyNotchSearch = false;
                }
                if (IsAnyMarkerOnChangeEvent != null)
                {
                    IsAnyMarkerOnChangeEvent(this, new ThreeParamEventArgs<bool>(isAnyMrkrOn, ChanNum, AppName));
                }
            }
        }

        public IStatistic StatisticInfo
        {
            get { return statisticInfo; }
            set { statisticInfo = value; }
        }

        /// <summary>
        /// With the external ports test set on, Port1 and Port2 both map to Port1 and any other
        /// port maps to Port2; for example, Port3 gives Port2. Without the test set, the driving
        /// port is returned unchanged.
        /// </summary>
        private PortNumberEnum GetActiveTraceDrivingPort()
        {
            PortNumberEnum port = ((IResponseSetting)parent.Response).DrivingPort;
            if (SysCtrl.Configuration.IsExternalPortsTestSetOn)
            {
                if (port == PortNumberEnum.Port1 || port == PortNumberEnum.Port2)
                {
                    port = PortNumberEnum.Port1;
                }
                else
                {
                    port = PortNumberEnum.Port2;
                }
            }
            return port;
        }

        /// <summary>
        /// The time axis takes priority over everything else: distance in feet when the display
        /// unit type is ForDisplay, otherwise meters. Next, a DAC sweep in troubleshooting mode
        /// gives DacSweep. After that the channel's sweep type decides, and any sweep type not
        /// listed stays Auto.
        /// </summary>
        internal MarkerTypeEnum GetMarkerType()
        {
            if (ParentTrace.IsInTimeAxis)
            {
                if (ParentTrace.TimeDomain.DisplayUnitType == TDDisplayUnitEnum.ForDisplay)
                {
                    return MarkerTypeEnum.DistanceInFEET;
                }
                return MarkerTypeEnum.DistanceInMETERS;
            }
            MarkerTypeEnum markerType = MarkerTypeEnum.Auto;

            if (SysCtrl.Diagnostics.TroubleShooting.InTroubleShootingMode && SysCtrl.Diagnostics.TroubleShooting.IsDacSweep)
            {
                markerType = MarkerTypeEnum.DacSweep;
            }
            else
            {
                switch (SysCtrl.ChannelCollection[ChanNum].CurrentApplication.SweepType)
                {
                    case SweepTypeEnum.Frequency_Swept:
                    case SweepTypeEnum.DAC_Swept:
                    case SweepTypeEnum.Barely:
                        if (SysCtrl.ChannelCollection[ChanNum].CurrentApplication.LinearFrequencySweep.CwMode.IsCwOn)
                        {
                            markerType = MarkerTypeEnum.CW;
                        }
                        else
                        {
                            markerType = MarkerTypeEnum.Auto;
                        }
                        break;
                    case SweepTypeEnum.Horizontal_Segmented:
                        if (SysCtrl.ChannelCollection[ChanNum].HorizontalSweepType == SegSweepType.FrequencySweep)
                        {
                            markerType = MarkerTypeEnum.Segment;
                        }
                        else
                        {
                            markerType = MarkerTypeEnum.Auto;
                        }
                        break;
                    case SweepTypeEnum.Vertical_Segmented:
                        markerType = MarkerTypeEnum.Segment;
                        break;
                    // Power sweeps look up the power settings of the trace's driving port, mapped
                    // through GetActiveTraceDrivingPort. If single power is on, Power becomes
                    // PowerCW.
                    case SweepTypeEnum.Power:
                        markerType = MarkerTypeEnum.Power;
                        if (SysCtrl.ChannelCollection[ChanNum].TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[GetActiveTraceDrivingPort()].IsSinglePowerOn)
                        {
                            markerType = MarkerTypeEnum.PowerCW;
                        }
                        break;
                    default:                        
                        break;
                }
            }
            return markerType;
        }

        public void InformMarkerModeChange()
        {
             // The result is assigned through MarkerType, so markers are reindexed and the event
             // fires only when the type actually changed.
             MarkerType = GetMarkerType();
        }

        public MarkerTypeEnum MarkerType
        {
            get { return markerType; }
            set
            {
                if (markerType != value)
                {
                    markerType = value;
                    // Every marker's UpdateMarkerIndex runs before the event, so handlers see
                    // markers that have already been reindexed.
                    foreach (IMarker mrk in markersList)
                    {
                        ((Marker)mrk).UpdateMarkerIndex();
                    }

                    if (MarkerTypeChangeEvent != null)
                    {
                        MarkerTypeChangeEvent(this, new ThreeParamEventArgs<MarkerTypeEnum>(markerType, ChanNum, AppName));
                    }
                }
            }
        }

        public bool IsDiscreteMode
        {
            get { return isDiscreteMode; }
            set
            {
                // Rounding and coupling run only when the value really changes, but
                // IsDiscreteModeChangeEvent fires on every set.
                if (isDiscreteMode != value)
                {
                    isDiscreteMode = value;
                    if (value)
                    {
                        //If this is discrete point mode, then we have to make all markers 
                        //Overriden them to have their values set to discrete value.
                        foreach (IMarker mrk in MarkersList)
                        {
                            // AwayFromZero rounding turns 12.5 into 13 and 12.4 into 12.
                            // Math.Round's default to-even rounding would give 12 for 12.5.
                            mrk.MarkerDataPointValue = (float)Math.Round(mrk.MarkerDataPointValue, MidpointRounding.AwayFromZero);
                        }
                    }
                    //Tell other traces that this property changed for them.
                    //If Couple Trace Specific Props is turned off in the parent marker channel,
                    //then this will be ignored.
                    ParentChanMrkr.UpdateTraceCoupleProperties(TraceNum);

                }

                if (IsDiscreteModeChangeEvent != null)
                {

                    IsDiscreteModeChangeEvent(this, new ThreeParamEventArgs<bool>(isDiscreteMode, ChanNum, AppName));
                }

            }
        }


        /// <summary>
        /// The event carries the value of StatisticInfo.IsStatisticDisplay as it is at the moment
        /// of this call, after coupling has been updated.
        /// </summary>
        public void FireIsStatisticDisplayEvent()
        {
            //Tell other traces that this property changed for them.
            //If Couple Trace Specific Props is turned off in the parent marker channel,
            //then this will be ignored.
            ParentChanMrkr.UpdateTraceCoupleProperties(TraceNum);

            if (IsStatisticDisplayChangeEvent != null)
            {
                IsStatisticDisplayChangeEvent(this, new ThreeParamEventArgs<bool>(StatisticInfo.IsStatisticDisplay, ChanNum, AppName));
            }
        }

        public void UpdateStatisticInfoIfNeeded(MarkerEnum callerMrkNum)
        {
            //To update when Statistic range in ACTIVE AND STAISTIC_IN_MARKER_RANGE MODE
            if (StatisticInfo.IsStatisticDisplay && StatisticInfo.StatisticRange == StatisticRangeEnum.InMarkerRange)
            {
                // Statistics are recomputed only when the caller is the active marker or the delta
                // reference marker. Changes to any other marker are ignored.
                if (callerMrkNum == ActiveMarkerNum || callerMrkNum == MarkerEnum.DeltaRefMkr)
                {
                    ((Statistics)StatisticInfo).UpdateStatistic();
                }                    
            }
        }

        public void UpdateBwNotchInfoIfNeeded(MarkerEnum callerMrkNum, BandwidthType type)
        {
            // This uses the same caller check as the statistics update. The active marker's
            // readout is refreshed only when the matching search is applied. Any BandwidthType
            // other than Bandwidth is handled as notch.
            if (callerMrkNum == ActiveMarkerNum || callerMrkNum == MarkerEnum.DeltaRefMkr)
            {
                if (type == BandwidthType.Bandwidth)
                {
                    if (ApplyBandwidthSearch)
                        ((BandwidthNotchDisplayInfo)ActiveMarker.BandwidthParameters.BandwidthReadout).UpdateReadoutString();
                }
                else
                {
                    if (ApplyNotchSearch)
                        ((BandwidthNotchDisplayInfo)ActiveMarker.NotchParameters.BandwidthReadout).UpdateReadoutString();
                }
            }
        }

        /// <summary>
        /// A marker is searched only when it is on and tracking, and, with coupling on, only on the
        /// active trace. All min and max markers share one GetMinMaxIndex call per pass: the first
        /// one computes the indices and sets dataIsValid, and later ones reuse them. Target and
        /// peak searches work out their range separately for each marker. The active marker then
        /// also gets bandwidth and notch searches when they are enabled.
        /// </summary>
        public void PerformMarkerSearchIfNeeded()
        {
            bool dataIsValid=false,rangeInValid=false;
            int startIdx=0, stopIdx=0;
            bool applySearchRange=false;
            int maxIndex=0, minIndex=0;
            bool searchDone = false;
            foreach (IMarker mrk in MarkersList)
            {
                searchDone = false;

                if (mrk.IsOn && mrk.MarkerSearch.Tracking)
                {
                    //If couple turned on, make sure it's part of active trace
                    searchDone = true;
                }
               
                // With coupling on, markers on a trace that is not active are never searched.
                if (CoupleMrkr && !ParentTrace.IsActive)
                {
                    searchDone = false;
                }
               
                if (searchDone)
                {
                    switch (mrk.MarkerSearch.SearchType)
                    {
                        case MarkerSearchType.Minimum:
                        case MarkerSearchType.Maximum:
                            
                            // The range rule matches GetAppropriateStartStop. With 201 points the
                            // last index is 200. A range of 250..300 lies wholly beyond it and
                            // counts as invalid, while 10.7..50.2 is truncated to indices 10..50.
                            if (!rangeInValid && !dataIsValid)
                            {
                                startIdx = 0;
                                stopIdx = ParentTrace.InOutDataAfterMFGC.Count - 1;
                                if (SearchRange.ApplySearchRange)
                                {
                                    float startRange = SearchRange.StartDataPointValue;
                                    float stopRange = SearchRange.StopDataPointValue;
                                    if (startRange <= startIdx && stopRange <= startIdx)
                                    {                                        
                                        rangeInValid = true;
                                    }
                                    else if (startRange >= stopIdx && stopRange >= stopIdx)
                                    {
                                        rangeInValid = true;
                                    }
                                    else
                                    {
                                        startIdx = (int)startRange;
                                        stopIdx = (int)stopRange;
                                    }
                                }

                                
                                if (!rangeInValid)
                                {                                    
                                    ParentTrace.GraphTypeConversion.GetMinMaxIndex(
                                     ref maxIndex,
                                     ref minIndex,
                                     startIdx,
                                     stopIdx);
                                }
                                dataIsValid = true;
                            }                           

                            if (!rangeInValid)
                            {
                                if (mrk.MarkerSearch.SearchType == MarkerSearchType.Minimum)
                                {
                                    mrk.MarkerDataPointValue = (float)minIndex;
                                }
                                else
                                {
                                    mrk.MarkerDataPointValue = (float)maxIndex;
                                }
                            }
                            else
                            {
                                ((SystemControl)SysCtrl).InformClientOfDisplayMessage(
                                    "Min or Max search not found.", 
                                    DisplayInfoType.WrnMsgDisplayOnToolbar);
                                // An invalid range leaves the marker where it is and shows a
                                // toolbar warning, once for every min or max marker in the pass.
                                break;
                            }
                            break;
                        case MarkerSearchType.Target:
                            startIdx = 0;
                            stopIdx = 0;
                            // GetAppropriateStartStop returns true when the range cannot be used,
                            // so the search runs only when it returns false. The search result is
                            // stored as LastSearchFound.
                            bool targetRangeInValid =
                                GetAppropriateStartStop(out startIdx, out stopIdx);
                            if (!targetRangeInValid)
                            {
                                Marker mark = ((Marker)mrk);
                                ((MarkerTarget)mrk.MarkerTarget).LastSearchFound =
                                    mark.SearchTarget(
                                    HelperFunctions.GetAppropriateTargetDirection(((IMarkerTargetVariable)mrk.MarkerTarget).LastSearchType),
                                    startIdx,
                                    stopIdx);
                            }
                            break;
                        case MarkerSearchType.Peak:
                            startIdx = 0;
                            stopIdx = 0;
                            bool peakRangeInValid = GetAppropriateStartStop(out startIdx, out stopIdx);
                            if (!peakRangeInValid)
                            {
                                Marker mark = ((Marker)mrk);
                                ((MarkerPeak)mrk.MarkerPeak).LastSearchFound =
                                    mark.SearchPeak(HelperFunctions.GetAppropriatePeakDirection(((IMarkerPeakVariable)mrk.MarkerPeak).LastSearchType), startIdx, stopIdx);
                            }
                            break;
                    }
                }

                // Bandwidth and notch searches run for the active marker whether or not it tracks
                // or was searched above.
                if (mrk.IsActive)
                {
                    startIdx = 0;
                    stopIdx = 0;
                    bool activeRangeInValid = GetAppropriateStartStop(out startIdx, out stopIdx);
                    if (!activeRangeInValid)
                    {
                        if (ApplyBandwidthSearch)
                        {
                            ((Marker)mrk).SearchBandwidth(startIdx, stopIdx);   
                        }
                        if (ApplyNotchSearch)
                        {
                            ((Marker)mrk).SearchNotch(startIdx, stopIdx);    
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Returns true when a search range is applied but lies wholly at or below index 0, or
        /// wholly at or above the last index; callers then skip the search. Otherwise start and
        /// stop hold either the whole trace or the applied range, with each float truncated by the
        /// int cast.
        /// </summary>
        private bool GetAppropriateStartStop(out int start, out int stop)
        {
            bool valid = false;
            start = 0;
            stop = ParentTrace.InOutDataAfterMFGC.Count - 1;
            if (SearchRange.ApplySearchRange)
            {
                float startRange = SearchRange.StartDataPointValue;
                float stopRange = SearchRange.StopDataPointValue;
                if (startRange <= start && stopRange <= start)
                {
                    valid = true;
                }
                else if (startRange >= stop && stopRange >= stop)
                {
                    valid = true;
                }
                else
                {
                    start = (int)startRange;
                    stop = (int)stopRange;
                }
            }
            return valid;
        }


        public IMarkerSearchRange SearchRange
        {
            get { return searchRange; }
            set { searchRange = value; }
        }

        public bool ApplyBandwidthSearch
        {
            get
            {
                return applyBwSearch;
            }
            set
            {
                try
                {
                    // Turning the flag on while no marker is on switches on the first marker in
                    // the list. The change event is raised from finally, so it fires on every set,
                    // including when switching the marker on throws and the exception is logged.
                    applyBwSearch = value;
                    if (applyBwSearch && !IsAnyMarkerOn)
                    {
                        markersList[0].IsOn = true;
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting ApplyBandwidthSearch.", ex);
                }
                finally
                {
                    if (ApplyBandwidthSearchChangeEvent != null)
                    {
                        ApplyBandwidthSearchChangeEvent(this,
                            new ThreeParamEventArgs<bool>(applyBwSearch, chanNum, AppName));
                    }
                }
            }
        }

        public bool ApplyNotchSearch
        {
            get
            {
                return applyNotchSearch;
            }
            set
            {
                try
                {
                    // Follows the same rules as ApplyBandwidthSearch, applied to the notch search
                    // flag and its own event.
                    applyNotchSearch = value;
                    if (applyNotchSearch && !IsAnyMarkerOn)
                    {
                        markersList[0].IsOn = true;
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting ApplyNotchSearch.", ex);
                }
                finally
                {
                    if (ApplyNotchSearchChangeEvent != null)
                    {
                        ApplyNotchSearchChangeEvent(this,
                            new ThreeParamEventArgs<bool>(applyNotchSearch, chanNum, AppName));
                    }
                }
            }
        }

        public IMarkerMultiPeak MultiPeak
        {
            get { return multiPeak; }
            internal set { multiPeak = value; }
        }

        public IMarkerMultiTarget MultiTarget
        {
            get{return multiTarget;}
            internal set { multiTarget = value; }
        }

        public IBandwidthNotchParameters ActiveBWParams
        {
            get 
            {
                // When no marker is active, the first marker's parameters are returned instead of
                // null. ActiveNotchParams below follows the same rule.
                return ActiveMarkerNum != MarkerEnum.InValid ? markersList[(int)activeMarkerNum].BandwidthParameters : markersList[0].BandwidthParameters;
            }
        }

        public IBandwidthNotchParameters ActiveNotchParams
        {
            get 
            {
                return ActiveMarkerNum != MarkerEnum.InValid ? markersList[(int)activeMarkerNum].NotchParameters : markersList[0].NotchParameters;
            }
        }

        public void FireMarkerBandwidthNotchSetupChangedEvent(MarkerEventArgs<IBandwidthNotchParameters> mrkBW,BandwidthType type)
        {
            try
            {
                // Any BandwidthType other than Bandwidth is sent to MarkerNotchSetupChangeEvent.
                if (type == BandwidthType.Bandwidth)
                {
                    if (MarkerBandwidthSetupChangeEvent != null)
                        MarkerBandwidthSetupChangeEvent(this, mrkBW);
                }
                else
                {
                    if (MarkerNotchSetupChangeEvent != null)
                        MarkerNotchSetupChangeEvent(this, mrkBW);       
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception when FireMarkerBandwidthNotchSetupChangedEvent", ex);
            }
        }
        #endregion Super IMarkerCollection methods

        /// <summary>
        /// Not serialized and not copied by CloneCollection. It is White after either constructor
        /// until a caller assigns another color.
        /// </summary>
        public System.Drawing.Color MarkerColor
        {
            get
            {
                return markerColor;
            }
            set
            {
                markerColor = value;
            }
        }

        #endregion Marker Stuff
    }
}
