/*
 * Provides the search parts of a marker. Plain holders carry search settings and results:
 * left/right search properties, min/max results, transition items and their list. Three
 * serializable classes hold a marker's state. MarkerSearch keeps the search type and tracking
 * flag, MarkerSearchRange keeps start and stop both as point values along the sweep and as axis
 * positions, and MarkerTarget keeps the target value and transition. Their setters call
 * PerformSearch on the parent marker or ask the parent collection to recheck coupled ranges, then
 * raise change events. No parent is serialized, so after a restore the parent must be set before
 * any setter runs.
 */
using System;
using System.Collections.Generic;
using ObneTec;
namespace VallaLio.Impl
{
    /// <summary>
    /// Plain settings holder. No property checks or links its values, so MinRange above MaxRange,
    /// for example, is stored as given.
    /// </summary>
    class SearchLeftRightProp : ISearchLeftRightProp
    {
        private bool useThreshold;

        private float thresholdVal;

        private int minRange;

        private int maxRange;

        private float searchVal;

        private bool foundIt;

        private int startIndex;

        #region ISearchLeftRightProp Members

        public SearchLeftRightProp()
        {
        }

        /// <summary>
        /// Arguments go through the property setters unchanged. FoundIt is not set here and stays
        /// false until assigned.
        /// </summary>
        public SearchLeftRightProp(bool useThres, float thres, int min, int max, float searchVal, int startI)
        {
            UseThreshold = useThres;
            Threshold = thres;
            MinRange = min;
            MaxRange = max;
            SearchValue = searchVal;
            StartIndex = startI;
        }

        public int StartIndex
        {
            get
            {
                return startIndex;
            }
            set
            {
                startIndex = value;
            }
        }

        public bool UseThreshold
        {
            get
            {
                return useThreshold;
            }
            set
            {
                useThreshold = value;
            }
        }

        public float Threshold
        {
            get
            {
                return thresholdVal;
            }
            set
            {
                thresholdVal = value;
            }
        }

        public int MinRange
        {
            get
            {
                return minRange;
            }
            set
            {
                minRange = value;
            }
        }

        public int MaxRange
        {
            get
            {
                return maxRange;
            }
            set
            {
                maxRange = value;
            }
        }

        public float SearchValue
        {
            get
            {
                return searchVal;
            }
            set
            {
                searchVal = value;
            }
        }

        public bool FoundIt
        {
            get
            {
                return foundIt;
            }
            set
            {
                foundIt = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds a minimum and a maximum value with their indexes. The setters store values as given,
    /// without checking that MinVal is below MaxVal.
    /// </summary>
    class SearchResult : ISearchResult
    {
        #region ISearchResult Members
        private float minVal;
        private float maxVal;
        private int minIndex;
        private int maxIndex;
        public SearchResult()
        {
        }
        /// <summary>
        /// Arguments are taken as index then value, first for the minimum and then for the maximum.
        /// </summary>
        public SearchResult(int minI, float minVal, int maxI, float maxVal)
        {
            this.MinIndex = minI;
            this.MinVal = minVal;
            this.MaxIndex = maxI;
            this.MaxVal = maxVal;
        }

        public float MinVal
        {
            get
            {
                return minVal;
            }
            set
            {
                minVal = value;
            }
        }

        public float MaxVal
        {
            get
            {
                return maxVal;
            }
            set
            {
                maxVal = value;
            }
        }

        public int MinIndex
        {
            get
            {
                return minIndex;
            }
            set
            {
                minIndex = value;
            }
        }

        public int MaxIndex
        {
            get
            {
                return maxIndex;
            }
            set
            {
                maxIndex = value;
            }
        }
        #endregion
    }
    class SearchLeftRightResult : ISearchLeftRightResult
    {
        #region ISearchLeftRightResult Members
        private ISearchResult leftResult;
        private ISearchResult rightResult;

        /// <summary>
        /// The default constructor leaves both results null.
        /// </summary>
        public SearchLeftRightResult()
        {
        }

        public SearchLeftRightResult(ISearchResult left, ISearchResult right)
        {
            LeftResult = left;
            RightResult = right;
        }

        public ISearchResult LeftResult
        {
            get
            {
                return leftResult;
            }
            set
            {
                leftResult = value;
            }
        }
        public ISearchResult RightResult
        {
            get
            {
                return rightResult;
            }
            set
            {
                rightResult = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// SearchItems must not be set to null, since Count, the indexer and the enumerator all read it
    /// on every call.
    /// </summary>
    class MarkerSearchItemCollection : IMarkerSearchItemCollection
    {
        List<IMarkerSearchItem> searchItems;
        #region ISearchItems Members
        /// <summary>
        /// Starts with an empty list. The SearchItems setter replaces the whole list, and the
        /// indexer and enumerator then work on the new one.
        /// </summary>
        public MarkerSearchItemCollection()
        {
            SearchItems = new List<IMarkerSearchItem>();
        }
        public List<IMarkerSearchItem> SearchItems
        {
            get { return searchItems; }
            set { searchItems = value; }
        }

        public IMarkerSearchItem this[int key]
        {
            get
            {
                // A key outside the list throws ArgumentOutOfRangeException from List.
                return SearchItems[key];
            }
            set
            {
                SearchItems[key] = value;
            }
        }

        public IEnumerator<IMarkerSearchItem> GetEnumerator()
        {
            // Returns the list's own enumerator, so changing the list while enumerating throws
            // InvalidOperationException.
            return SearchItems.GetEnumerator();
        }

        public int Count
        {
            get { return SearchItems.Count; }
        }
        #endregion
    }

    class MarkerSearchItem : IMarkerSearchItem
    {
        private float minVal;
        private float maxVal;
        private int minIndex;
        private int maxIndex;
        private float peakVal;
        private int peakIndex;

        #region IMarkerSearchItem Members
        /// <summary>
        /// Everything starts at zero, with an undefined transition.
        /// </summary>
        public MarkerSearchItem(){
            minVal = 0f;
            maxVal = 0f;
            minIndex = 0;
            maxIndex = 0;
            peakVal = 0f;
            peakIndex = 0;
            TransitionType = MTEnum.TransitionEnum.tra_Undefined;
        }
        /// <summary>
        /// Unlike SearchResult, the two indexes come before the two values here. The peak value and
        /// index start at zero, and only their setters change them.
        /// </summary>
        public MarkerSearchItem(int minI, int maxI, float minV, float maxV, MTEnum.TransitionEnum type)
        {
            this.minVal = minV;
            this.maxVal = maxV;
            this.minIndex = minI;
            this.maxIndex = maxI;
            this.peakVal = 0f;
            this.peakIndex = 0;
            TransitionType = type;
        }
        public float MinVal
        {
            get
            {
                return minVal;
            }
            set
            {
                minVal = value;
            }
        }

        public float MaxVal
        {
            get
            {
                return maxVal;
            }
            set
            {
                maxVal = value;
            }
        }

        public int MinIndex
        {
            get
            {
                return minIndex;
            }
            set
            {
                minIndex = value;
            }
        }

        public int MaxIndex
        {
            get
            {
                return maxIndex;
            }
            set
            {
                maxIndex = value;
            }
        }

        MTEnum.TransitionEnum transition = MTEnum.TransitionEnum.tra_Undefined;
        public MTEnum.TransitionEnum TransitionType
        {
            get { return transition; }
            set { transition = value; }
        }

        public float PeakVal
        {
            get { return peakVal; }
            set { peakVal = value; }
        }

        public int PeakIndex
        {
            get { return peakIndex; }
            set { peakIndex = value; }
        }
        #endregion
    }

    class MarkerSearchCollection : IMarkerSearchCollection
    {
        List<IMarkerSearch> markersSearchList;



        List<IMarkerSearch> MarkersSearchList
        {
            get { return markersSearchList; }
            set { markersSearchList = value; }
        }
        #region IMarkerSearchCollection Members

        /// <summary>
        /// The enum value is used as the list position, so the list must hold one entry per marker
        /// in enum order.
        /// </summary>
        public IMarkerSearch this[MTEnum.MarkerEnum key]
        {
            get
            {
                return MarkersSearchList[(int)key];
            }
            set
            {
                MarkersSearchList[(int)key] = value;
            }
        }

        public IEnumerator<IMarkerSearch> GetEnumerator()
        {
            return MarkersSearchList.GetEnumerator();
        }

        #endregion
    }

	
    [Serializable]
    class MarkerSearch : IMarkerSearch, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Only tracking and the search type are written by GetObjectData. The parent marker is
        /// not.
        /// </summary>
        private bool tracking;
        private MTEnum.MarkerSearchType searchType;

        

        /// <summary>
        /// The serialization constructor leaves the parent null, so this setter is the only way to
        /// attach a marker to a restored MarkerSearch.
        /// </summary>
        internal IIMarker ParentMarker
        {
            get { return parentMarker; }
            set { parentMarker = value; }
        }
        private IIMarker parentMarker;
        /// <summary>
        /// Fields keep their defaults here (tracking off, search type at the enum's zero value)
        /// until DefaultSetup or InitializeFromClone runs.
        /// </summary>
        public MarkerSearch(IIMarker parent)
        {
            this.parentMarker = parent;
        }      
        #region ISerializable Members
        /// <summary>
        /// Missing "Tracking" or "SearchType" entries are ignored. The parent marker is not
        /// restored here and must be set before any setter is used.
        /// </summary>
        protected MarkerSearch(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    // Reading stops at the first missing key, so without "Tracking" the search
                    // type is not read either.
                    tracking = info.GetBoolean("Tracking");
                    searchType = (MTEnum.MarkerSearchType)info.GetValue("SearchType", typeof(MTEnum.MarkerSearchType));

                }
                catch (Exception)//info not found
                { }
            }
            catch (Exception except)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of MarkerSearch.", except);
            }
        }
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    // Writes the same two keys the serialization constructor reads.
                    info.AddValue("Tracking", tracking);
                    info.AddValue("SearchType", searchType);
                }
                catch (Exception)
                { }
            }
            catch (Exception except)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of MarkerSearch.cs", except);
            }
        }
        #endregion

        internal void InitializeFromClone(IMarkerSearch clone)
        {
            try
            {
                // Fields are copied directly, not through the setters, so no search runs and no
                // parent marker is needed.
                tracking = clone.Tracking;
                searchType = clone.SearchType;
            }
            catch (Exception excp)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of MarkerSearch.", excp);
            }
        }
        internal void DefaultSetup()
        {
            try
            {
                // The defaults are tracking off and search type lsearch, set without running a
                // search.
                tracking = false;
                searchType = MTEnum.MarkerSearchType.lsearch;
            }
            catch (Exception excp)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in DefaultSetup of MarkerSearch.", excp);
            }
        }

        #region IMarkerSearch Members

        /// <summary>
        /// The setter always runs a search on the parent marker, even when the value is unchanged.
        /// </summary>
        public MTEnum.MarkerSearchType SearchType
        {
            get
            {
                return searchType;
            }
            set
            {
                if (value != searchType)
                {
                    searchType = value;
                }
                //appears that even if the search type has not changed the marker may be off, so search anyway.
                ParentMarker.PerformSearch();
            }
        }

        /// <summary>
        /// A search runs only when the parent marker is on and tracking is enabled.
        /// </summary>
        public bool Tracking
        {
            get
            {
                return tracking;
            }
            set
            {
                // The new value is stored before the check. Turning tracking off therefore never
                // runs a search, and turning it on searches only when the marker is on.
                tracking = value;
                PerformSearchIfNeeded();
            }
        }
        #endregion

        public void PerformSearchIfNeeded()
        {
            // Both conditions are required. ParentMarker must be set, because its IsOn is read
            // first.
            if (ParentMarker.IsOn && Tracking)
            {
                ParentMarker.PerformSearch();
            }
        }
    }
    [Serializable]
    class MarkerSearchRange: IMarkerSearchRange, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Point values are positions in the sweep given as float indexes, and positions are the
        /// matching values on the marker's axis. The setters below keep both pairs in step.
        /// </summary>
        private bool applySearchRange;
        /// <summary>
        /// Positions are in axis units (frequency, time, DAC value or power). The position setters
        /// store the raw value, so a stored position can lie outside the axis range.
        /// </summary>
        private double startPosition;
        private double stopPosition;
        private float startPointValue;
        private float stopPointValue;

        /// <summary>
        /// Not serialized. Channel, trace, helper and point counts are all read through it, so it
        /// must be set before use.
        /// </summary>
        private IIMarkerCollection parent;
        /// <summary>
        /// Cached by AccessPoint on first use.
        /// </summary>
        private IIApplicationAccessPoint accessPoint;


        /// <summary>
        /// Raised with the apply flag, the channel and the application name.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<bool>> ApplySearchRangeChangeEvent;

        /// <summary>
        /// Raised with the end that changed (startDataValue or stopDataValue), the channel and the
        /// application name.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<MTEnum.MarkerSearchRangeEnum>> SearchRangeChangeEvent;

        #region constructors
        //Constructors
        internal MarkerSearchRange(IIMarkerCollection parent)
        {
            try
            {
                // Only the parent is set. All range fields stay zero and off until DefaultSetup or
                // InitializeFromClone runs.
                Parent = parent;
            }
            catch (Exception excp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SearchRange constructor of MarkerCollection.cs", excp);
            }
        }

        #endregion

        #region ISerializable Members
        /// <summary>
        /// A missing entry is swallowed by the inner catch. Fields read before the failure keep
        /// their values and the rest stay at their defaults.
        /// </summary>
        protected MarkerSearchRange(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The parent is not restored here. Parent must be set before any setter, AccessPoint
            // or ChanNum is used.
            try
            {
                try
                {
                    // Reads go in this order, so a missing "StopPosition" leaves the stop position
                    // and stop point value at zero while the apply flag and both start fields are
                    // restored.
                    applySearchRange = info.GetBoolean("ApplySearchRange");
                    startPosition = info.GetDouble("StartPosition");
                    startPointValue = info.GetSingle("StartPointValue");
                    stopPosition = info.GetDouble("StopPosition");
                    stopPointValue = info.GetSingle("StopPointValue");
                }
                catch (Exception)//info not found
                { }
            }
            catch (Exception except)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of SearchRange.", except);
            }
        }
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    // Written under the same five keys the serialization constructor reads.
                    info.AddValue("ApplySearchRange", applySearchRange);
                    info.AddValue("StartPosition", startPosition);
                    info.AddValue("StartPointValue", startPointValue);
                    info.AddValue("StopPosition", stopPosition);
                    info.AddValue("StopPointValue", stopPointValue);
                }
                catch (Exception)
                { }
            }
            catch (Exception except)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of SearchRange.cs", except);
            }
        }
        #endregion

        internal void InitializeFromClone(IMarkerSearchRange clone)
        {
            try
            {
                
                // All five fields, positions included, are copied as they are, with no event, no
                // coupling check and no position recalculation.
                applySearchRange = clone.ApplySearchRange;
                startPointValue = clone.StartDataPointValue;
                startPosition = clone.StartPosition;
                stopPointValue = clone.StopDataPointValue;
                stopPosition = clone.StopPosition;
            }
            catch (Exception excp)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of MarkerSearchRange.", excp);
            }
        }
        internal void DefaultSetup()
        {
            try
            {
                // Resets to no range applied and zero for both ends, without events.
                applySearchRange = false;
                startPointValue = 0f;
                startPosition = 0.0;
                stopPointValue = 0f;
                stopPosition = 0.0;
            }
            catch (Exception excp)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in DefaultSetup of MarkerSearchRange.", excp);
            }
        }
        /// <summary>
        /// Copies the point values from another range, then derives positions from them on this
        /// instance's own axis instead of copying the clone's positions. Only the apply-flag event
        /// is raised here, not SearchRangeChangeEvent.
        /// </summary>
        internal void SetSearchRange(IMarkerSearchRange clone)
        {
            startPointValue = clone.StartDataPointValue;
            stopPointValue = clone.StopDataPointValue;
            // Each position is looked up through GetAppropriatePosition, so a fractional point
            // value is interpolated between its neighbours.
            startPosition = GetAppropriatePosition(startPointValue);
            stopPosition = GetAppropriatePosition(stopPointValue);
            // The flag is assigned directly, so no coupling check runs, unlike in the
            // ApplySearchRange setter. The event carries the copied flag even when it did not
            // change.
            applySearchRange = clone.ApplySearchRange;
            if (this.ApplySearchRangeChangeEvent != null)
                ApplySearchRangeChangeEvent(this, new ThreeParamEventArgs<bool>(applySearchRange, ChanNum, AppName));

        }

        

        #region Properties

        public IIMarkerCollection Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// Resolved lazily on first use and then cached, so a later change in the active
        /// application object is not picked up.
        /// </summary>
        private IIApplicationAccessPoint AccessPoint
        {
            get
            {
                if (accessPoint == null)
                {

                    // SysCtrl must be a SystemControl or the cast throws. ChanNum picks the entry
                    // of ActionCollectionInstance.
                    accessPoint = ((SystemControl)Parent.ParentTrace.SysCtrl).ActionCollectionInstance[ChanNum].ActiveAppActionObj.ChannelComponents;

                }
                return accessPoint;
            }
        }

        #endregion

        #region IMarkerSearchRange Members
        internal MTEnum.ChannelEnum ChanNum
        {
            // Read from the parent on every call.
            get { return parent.ChanNum; }
        }

        internal MTEnum.TraceEnum TraceNum
        {
            get { return parent.TraceNum; }
        }

        MTEnum.ApplicationEnum AppName
        {
            // Always VNA.
            get { return MTEnum.ApplicationEnum.VNA; }//default
        }

        /// <summary>
        /// The coupling check runs only on an actual change, but the change event is always raised
        /// through finally.
        /// </summary>
        public bool ApplySearchRange
        {
            get
            {
                return applySearchRange;
            }
            set
            {
                try
                {
                    if (applySearchRange != value)
                    {
                        applySearchRange = value;
                        Parent.CheckForCoupleSearchRangeProperties();
                    }
                }
                catch (Exception excp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when trying to set ApplySearchRange.", excp);
                }
                    finally{
                    if (this.ApplySearchRangeChangeEvent != null)
                        ApplySearchRangeChangeEvent(this, new ThreeParamEventArgs<bool>(applySearchRange, ChanNum, AppName));
                    }
               
            }
        }


        /// <summary>
        /// The helper, and the IndexList taken from it, come from the parent collection on each
        /// access.
        /// </summary>
        private MarkerCollectionHelper HelperRoutine
        {
            get { return parent.Helper; }
        }

        private List<int> IndexList
        {
            get { return HelperRoutine.IndexList; }
        }
        /// <summary>
        /// Converts a point value (a possibly fractional index into the sweep) into a position on
        /// the axis the marker uses: frequency, time, DAC value or power. Returns 0.0 if anything
        /// throws, because the exception is logged and swallowed.
        /// </summary>
        private double GetAppropriatePosition(float pointValue)
        {
            double returnVal = 0.0;
            try
            {
                // Stays true for whole point values. The fractional branch clears it, so the
                // direct lookup below is skipped.
                bool pointValueIsTarget = true;
                // A fractional point value is interpolated linearly between its two neighbouring
                // points. For example, 3.25 with neighbours at 100 and 200 gives 100 + (200 - 100)
                // * 0.25 = 125.
                if (HelperRoutine.IsFractionalValue(pointValue))
                {
                    double rangeVal = 0;
                    double tempVal = 0.0;
                    pointValueIsTarget = false;//dont allow pointValue to be changed anymore.
                    double higherNeighbor = Math.Ceiling(pointValue);
                    double higherVal = 0.0;
                    double lowerVal = 0.0;
                    // The original point value is kept for the fraction, because the neighbour
                    // index below may be clamped.
                    double actPointValue = pointValue;
                    // The upper neighbour is clamped to the last point so the list lookups below
                    // stay in range. The lower neighbour is then always one below it.
                    int higherInt = (int)higherNeighbor;
                    // With 10 points a value of 9.5 has ceiling 10, which is moved to 9.
                    if (higherInt >= parent.TotalDataPoints)
                        higherInt = parent.TotalPointsMinus1;
                    List<double> list = HelperRoutine.GetAppropriateListRange();
                    rangeVal = list[list.Count - 1]; //get the last item
                    // Power markers read the effective power list of the power-sweep port, and DAC
                    // markers read the diagnostics DAC list. Each list is converted to doubles, so
                    // both branches below share the same interpolation.
                    if (Parent.MarkerType == MTEnum.MarkerTypeEnum.Power)
                        list = ((PowerSweepPortPower)HelperRoutine.GetAppropriatePowerSweepPort).EffPowerList.ConvertAll(HelperRoutine.FloatToDouble);
                    if (Parent.MarkerType == MTEnum.MarkerTypeEnum.Dac)
                        list = Parent.ParentTrace.SysCtrl.Diagnostics.TroubleShooting.DacListControl.DacList.ConvertAll(HelperRoutine.UintToDouble);
                    // DAC and power markers index their own list directly. Every other type maps
                    // the point through IndexList first.
                    if (Parent.MarkerType == MTEnum.MarkerTypeEnum.Dac || Parent.MarkerType == MTEnum.MarkerTypeEnum.Power)
                    {
                        // Point indexes go straight into the list here, and the last point's value
                        // becomes the cap.
                        higherVal = list[(int)higherInt];
                        lowerVal = list[(int)higherInt - 1];
                        rangeVal = list[parent.TotalPointsMinus1];

                    }
                    else
                    {
                        // IndexList maps each point to its place in the helper's list, and the
                        // neighbours and the cap are read through it.
                        higherVal = list[IndexList[(int)higherInt]];
                        lowerVal = list[IndexList[(int)higherInt - 1]];
                        rangeVal = list[IndexList[parent.TotalPointsMinus1]];
                    }
                    double frequencyDifferenceBetweenNeighbors = higherVal - lowerVal;
                    // For 9.5 with 10 points, the upper neighbour is clamped to 9, so the lower
                    // index is 8 and the fraction is 1.5. That places the result one and a half
                    // steps beyond point 8 before the cap is applied.
                    double indexInt = (int)higherInt - 1;
                    // This is the fractional distance from the lower neighbour. For 3.25 the upper
                    // neighbour is 4 and the lower index is 3, which gives 0.25.
                    tempVal = Math.Abs(actPointValue - indexInt);
                    returnVal = lowerVal + frequencyDifferenceBetweenNeighbors * tempVal;
                    // The interpolated value is capped at the value of the last point, so a
                    // fraction near the end can never pass the end of the range.
                    if (returnVal > rangeVal)
                    {
                        returnVal = rangeVal;
                    }
                }
                // Whole point values skip interpolation and are looked up directly. Each branch
                // first clamps the index to its own list.
                if (pointValueIsTarget)
                {
                    switch (parent.MarkerType)
                    {
                        case MTEnum.MarkerTypeEnum.RawMixValue:
                        case MTEnum.MarkerTypeEnum.Time:
                             List<double> timeList = Parent.ParentTrace.TimeDomain.RangeSetup.TimeList ;
                           
                             // With 10 indexes, 12 becomes 9 and -1 becomes 0 before either list
                             // is read.
                             if (pointValue > IndexList.Count - 1)
                                 pointValue = IndexList.Count - 1;
                             else if (pointValue < 0)
                                 pointValue = 0;
                             // When the time domain supplies a time list, time and raw-mix markers
                             // read from it. Otherwise they fall back to the frequency list like
                             // the default case.
                             if (timeList != null)
                             {
                                 // The time list is read by the point itself, without the
                                 // IndexList mapping.
                                 returnVal = timeList[(int)pointValue];
                                 break;
                             }
                          returnVal = AccessPoint.FrequencyList[IndexList[(int)pointValue]];  
                             break;
                        case MTEnum.MarkerTypeEnum.Dac:
                            // DAC markers read the diagnostics DAC list by point, clamped to its
                            // own length, with no IndexList mapping.
                            List<uint> dacList = Parent.ParentTrace.SysCtrl.Diagnostics.TroubleShooting.DacListControl.DacList;
                            if (pointValue > dacList.Count - 1)
                                pointValue = dacList.Count - 1;
                            else if (pointValue < 0)
                                pointValue = 0;
                            returnVal = Convert.ToDouble(dacList[(int)pointValue]);
                            break;
                       

                        case MTEnum.MarkerTypeEnum.Power:
                            // The port must be a PowerSweepPortPower or the cast throws, and the
                            // logged exception then leaves the result at 0.0.
                            List<float> effPowerList = ((PowerSweepPortPower)HelperRoutine.GetAppropriatePowerSweepPort).EffPowerList;
                            if (pointValue > effPowerList.Count - 1)
                                pointValue = effPowerList.Count - 1;
                            else if (pointValue < 0)
                                pointValue = 0;
                            returnVal = Convert.ToDouble(effPowerList[(int)pointValue]);
                            break;
                        default:
                             // All other marker types read the channel's frequency list through
                             // IndexList, which needs AccessPoint and so the SystemControl chain.
                             if (pointValue > IndexList.Count - 1)
                                 pointValue = IndexList.Count - 1;
                             else if (pointValue < 0)
                                 pointValue = 0;
                            returnVal = AccessPoint.FrequencyList[IndexList[(int)pointValue]];
                            break;

                    }
                }
            }
            catch (Exception excp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetAppropriateMarkerPosition of Marker.cs", excp);
            }
            return returnVal;
        }
        /// <summary>
        /// Stores a new start point value. The position is recomputed only when findPosition is
        /// true, so a caller that already knows the position can keep it. Nothing happens if the
        /// value is unchanged.
        /// </summary>
        void SetStartIndex(float index, bool findPosition)
        {
            try
            {
                if (startPointValue != index)
                {
                    startPointValue = index;
                    // GetAppropriatePosition returns 0.0 when its lookup fails, so a failed lookup
                    // leaves the start position at 0.
                    if (findPosition)
                        startPosition = GetAppropriatePosition(startPointValue);
                }
            }
            catch (Exception excp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SetStartIndex of MarkerSearch.cs", excp);
            }
        }

        /// <summary>
        /// Same as SetStartIndex, for the stop point.
        /// </summary>
        void SetStopIndex(float index, bool findPosition)
        {
            try
            {
                if (stopPointValue != index)
                {
                    stopPointValue = index;
                    if (findPosition)
                        stopPosition = GetAppropriatePosition(stopPointValue);
                }
            }
            catch (Exception excp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SetStartIndex of MarkerSearch.cs", excp);
            }
        }
        /// <summary>
        /// Every range change both raises SearchRangeChangeEvent and asks the parent collection to
        /// re-check coupled search ranges. The events and coupling depend on that order.
        /// </summary>
        private void InformSearchRangeChangeEvent(MTEnum.MarkerSearchRangeEnum enumToSend)
        {
            if (SearchRangeChangeEvent != null)
                SearchRangeChangeEvent(this, new ThreeParamEventArgs<MTEnum.MarkerSearchRangeEnum>(enumToSend, ChanNum, AppName));
            Parent.CheckForCoupleSearchRangeProperties();
        }
        public double StartPosition
        {
            get
            {
                return startPosition;
            }
            set
            {
                // Public setters pass true, so moving the start can push the stop.
                SetStartPosition(value, true);
                
            }
        }
        /// <summary>
        /// Sets the start from an axis position. The index is derived from the position clamped to
        /// the marker's min/max, but the unclamped value is what gets stored as startPosition.
        /// validateStop is false when called from the stop setter, which keeps the two setters from
        /// calling each other without end.
        /// </summary>
        void SetStartPosition(double value, bool validateStop)
        {
            try
            {
                // The index comes from the raw value, while the clamped position is used in the
                // index refinement below.
                int index = HelperRoutine.FindAppropriateIndex(value);
                double minPos = 0.0;
                double maxPos = 0.0;
                // Note the argument order: maximum first, then minimum.
                HelperRoutine.GetMaxMinMarkerPosition(ref maxPos, ref minPos);
                double posToUse = value;
                if (value < minPos)
                    posToUse = minPos;
                else if (value > maxPos)
                    posToUse = maxPos;
                // The helper combines the whole index and the clamped position into the float
                // point value stored for the start.
                float appIndex = HelperRoutine.GetAppropriateMarkerIndexForContinuousMode((float)index, posToUse);

                // The position is assigned right after this, so the point value is stored without
                // recomputing the position.
                SetStartIndex(appIndex,false);
                startPosition = value;
                // If start reaches or passes stop, stop is pushed 10 position units above start.
                // For example, start 500 with stop 400 moves stop to 510.
                if (validateStop && startPosition >= stopPosition)
                {
                    // The nested stop update raises its own stopDataValue event first, and this
                    // method's startDataValue event follows from finally.
                    SetStopPosition(startPosition + 10, false);
                }
            }
            catch (Exception excp)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught when trying to set StartPosition of MarkerSearchRange.", excp);
            }
                finally{
                // The change event fires even after a failed update, because it sits in finally.
                InformSearchRangeChangeEvent(MTEnum.MarkerSearchRangeEnum.startDataValue);
                }
        }
        public double StopPosition
        {
            get
            {
                return stopPosition;
            }
            set
            {
                // Public setters pass true, so moving the stop can pull the start.
                SetStopPosition(value, true);
                
            }
        }
        /// <summary>
        /// Mirror of SetStartPosition for the stop. Here the stop index does recompute the
        /// position, which is then overwritten by the raw value.
        /// </summary>
        void SetStopPosition(double value, bool validateStart)
        {
            try
            {
                // As in SetStartPosition, the index comes from the raw value and the clamped
                // position refines it.
                int index = HelperRoutine.FindAppropriateIndex(value);
                double minPos = 0.0;
                double maxPos = 0.0;
                HelperRoutine.GetMaxMinMarkerPosition(ref maxPos, ref minPos);
                double posToUse = value;
                if (value < minPos)
                    posToUse = minPos;
                else if (value > maxPos)
                    posToUse = maxPos;
                float appIndex = HelperRoutine.GetAppropriateMarkerIndexForContinuousMode((float)index, posToUse);
                SetStopIndex(appIndex,true);
                
                stopPosition = value;    
                // When start is already above 0, it is pulled 10 units below stop and floored at
                // 0. A start of 0 is never adjusted.
                if (validateStart && stopPosition <= startPosition && startPosition > 0)
                {
                    // For stop 100 with start 150, start moves to 90. For stop 5 with start 20,
                    // the result -5 is replaced by 0.
                    double adjPosition = stopPosition - 10.0;
                    if (adjPosition > 0.0)
                    {
                        SetStartPosition(adjPosition, false);
                    }
                    else
                        SetStartPosition(0.0, false);//particularly in time domain this was giving negative widow filters(not intended)
                }
            }
            catch (Exception excp)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught when trying to set StartPosition of MarkerSearchRange.", excp);
            }
            finally
            {
                // Raised after any startDataValue event from the nested start update above.
                InformSearchRangeChangeEvent(MTEnum.MarkerSearchRangeEnum.stopDataValue);
            }

        }
        public float StartDataPointValue
        {
            get
            {
                return startPointValue;
            }
            // Values are clamped to the range 0 to TotalPointsMinus1 before being stored. An
            // unchanged value still raises the change event through finally.
            set
            {
                try
                {
                    // This is an exact float comparison, and the clamp applies only to a changed
                    // value. With 10 points, 12.3 is stored as 9 and -1 as 0.
                    if (startPointValue != value)
                    {
                        if (value < 0)
                            value = 0;
                        else if (value >= parent.TotalPointsMinus1)
                            value = (float)parent.TotalPointsMinus1;
                        startPointValue = value;
                        // The position follows from the clamped point value and is interpolated
                        // when that value is fractional.
                        startPosition = GetAppropriatePosition(startPointValue);
                        // Keeps start from passing stop by moving the stop position 10 units
                        // beyond the new start.
                        if (startPointValue > stopPointValue)
                        {
                            // validateStart is false, so the stop update cannot move the start
                            // back. It raises its own stopDataValue event before this setter's
                            // startDataValue event.
                            SetStopPosition(startPosition + 10, false);
                        }
                    }
                }
                catch (Exception excp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when trying to set StartDataValue of MarkerSearchRange.", excp);
                }
                finally
                {
                    InformSearchRangeChangeEvent(MTEnum.MarkerSearchRangeEnum.startDataValue);
                }
               
            }
        }

        public float StopDataPointValue
        {
            get
            {
                return stopPointValue;
            }
            set
            {
                try
                {
                    if (stopPointValue != value)
                    {
                        // Clamped the same way as the start point value.
                        if (value < 0)
                            value = 0;
                        else if (value >= parent.TotalPointsMinus1)
                            value = (float)parent.TotalPointsMinus1;
                        stopPointValue = value;
                        stopPosition = GetAppropriatePosition(stopPointValue);
                        // Keeps stop from falling below start by moving the start position 10
                        // units below the new stop.
                        if (stopPointValue < startPointValue)
                        {
                            // validateStop is false, so the start update leaves the stop alone.
                            // Its startDataValue event comes before this setter's stopDataValue
                            // event.
                            SetStartPosition(stopPosition - 10, false);
                        }
                    }
                }
                catch (Exception excp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught when trying to set StopDataValue of MarkerSearchRange.", excp);
                }
                finally
                {
                    InformSearchRangeChangeEvent(MTEnum.MarkerSearchRangeEnum.stopDataValue);
                }
                
            }
        }
        internal void UpdateSearchRangeIndex()
        {
           
        }


        #endregion
    }
    [Serializable]
    class MarkerTarget : IMarkerTarget, IMarkerTargetVariable, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// The value a target search looks for. Changing it through TargetValue runs a search when
        /// the marker's search type is target.
        /// </summary>
        private float targetVal;
        /// <summary>
        /// Stored under the key "SearchType" and read back through LastSearchType, which can
        /// override it.
        /// </summary>
        MTEnum.MarkerTargetSearchType lastSearchType;
        /// <summary>
        /// Not serialized. It holds only the result of the last search.
        /// </summary>
        private bool lastSearchFound;
        /// <summary>
        /// Changing this through Transition runs a target search in the same way as TargetValue.
        /// </summary>
        private MTEnum.TransitionEnum transitionType = MTEnum.TransitionEnum.tra_Undefined;



        /// <summary>
        /// The serialization constructor does not set the parent, so this setter is the only way to
        /// attach a marker to a restored target.
        /// </summary>
        internal IIMarker ParentMarker
        {
            get { return parentMarker; }
            set { parentMarker = value; }
        }
        private IIMarker parentMarker;
        #region constructors
        //Constructors
        internal MarkerTarget(IIMarker parent)
        {
            // Fields stay at target 0, undefined transition and the search type enum's zero value
            // until DefaultSetup or InitializeFromClone runs.
            ParentMarker = parent;
        }

        #endregion

        #region ISerializable Members
        /// <summary>
        /// The stored search type is read under the key "SearchType". A missing key leaves the
        /// remaining fields at their defaults.
        /// </summary>
        protected MarkerTarget(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                     // Reads go in the order target, transition, search type, so a missing
                     // transition also leaves the search type at its default.
                     targetVal = info.GetSingle("TargetVal");
                     transitionType = (MTEnum.TransitionEnum)info.GetValue("TransitionType",typeof(MTEnum.TransitionEnum));
                     lastSearchType=(MTEnum.MarkerTargetSearchType)info.GetValue("SearchType",typeof(MTEnum.MarkerTargetSearchType));

                }
                catch (Exception)//info not found
                { }
            }
            catch (Exception except)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of SearchRange.", except);
            }
        }
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                try
                {
                    // Same three keys as the serialization constructor.
                    info.AddValue("TargetVal", targetVal);
                    info.AddValue("TransitionType", transitionType);
                    info.AddValue("SearchType", lastSearchType);
                }
                catch (Exception)
                { }
            }
            catch (Exception except)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of SearchRange.cs", except);
            }
        }
        #endregion

        internal void InitializeFromClone(IMarkerTarget clone)
        {
            try
            {
                // The clone must implement IMarkerTargetVariable. Otherwise the first cast throws,
                // the exception is logged and no field changes. LastSearchType is read through its
                // getter, so a clone whose marker is tracking copies peak.
                targetVal = ((IMarkerTargetVariable)clone).TargetValue;
                transitionType = ((IMarkerTargetVariable)clone).Transition;
                lastSearchType = ((IMarkerTargetVariable)clone).LastSearchType;
            }
            catch (Exception excp)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of MarkerTarget.", excp);
            }
        }
        internal void DefaultSetup()
        {
            try
            {
                // The defaults are target 0, undefined transition and peak, set without a search
                // or an event.
                targetVal = 0f;
                transitionType = MTEnum.TransitionEnum.tra_Undefined;
                lastSearchType = MTEnum.MarkerTargetSearchType.peak;
            }
            catch (Exception excp)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in DefaultSetup of MarkerTarget.", excp);
            }
        }

        #region IMarkerTarget Members
        /// <summary>
        /// Runs only when the marker's search type is target. Otherwise the type and the found flag
        /// are left untouched.
        /// </summary>
        public void Search(MTEnum.MarkerTargetSearchType type)
        {
            if (ParentMarker.MarkerSearch.SearchType == MTEnum.MarkerSearchType.target)
            {
                // The type is stored before the search runs, and LastSearchFound takes the
                // search's boolean result.
                LastSearchType = type;
                LastSearchFound=ParentMarker.PerformSearch();

            }
        }
        private void PerformSearchIfNeeded()
        {
            // Unlike MarkerSearch.PerformSearchIfNeeded, this checks only the search type, not
            // whether the marker is on or tracking.
            if (ParentMarker.MarkerSearch.SearchType == MTEnum.MarkerSearchType.target)
            {
               LastSearchFound= ParentMarker.PerformSearch();
            }
        }
        #endregion


        #region IMarkerTargetVariable Members

        public float TargetValue
        {
            get
            {
                return targetVal;
            }
            // The target-changed event always fires through finally, even when the search throws.
            set
            {
                try
                {
                    // The value is stored first, so it is kept even if the search throws.
                    targetVal = value;
                    PerformSearchIfNeeded();
                }
                catch (Exception excp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in MarkerTarget, TargetValue.", excp);
                }
                     finally
                     {
                         // The event carries this target and the parent marker's number.
                         // ParentMarker and its Parent must be set, because finally reads them
                         // even after a failure.
                         ParentMarker.Parent.FireMarkerTargetChangedEvent(new MarkerEventArgs<IMarkerTargetVariable>(this, ParentMarker.MarkerNum));
                }
            }
        }

        public MTEnum.TransitionEnum Transition
        {
            get
            {
                return transitionType;
            }
            set
            {
                try
                {
                    // Stored before the search, as in TargetValue, and the same event follows in
                    // finally.
                    transitionType = value;
                    PerformSearchIfNeeded();
                }
                catch (Exception excp)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in MarkerTarge, Transition.", excp);
                }finally{
                     ParentMarker.Parent.FireMarkerTargetChangedEvent(new MarkerEventArgs<IMarkerTargetVariable>(this, ParentMarker.MarkerNum));           
                }
               
            }
        }
        /// <summary>
        /// While tracking is on, this always reports peak, whatever type was stored last.
        /// </summary>
        public MTEnum.MarkerTargetSearchType LastSearchType
        {
            get
            {
                // Without a parent marker the stored type is returned as is.
                if (ParentMarker != null)
                {
                    // Tracking is read from the marker's MarkerSearch on each call, so the
                    // reported type changes when tracking is switched, without any setter here
                    // being called.
                    if (ParentMarker.MarkerSearch.Tracking)
                    {
                        return MTEnum.MarkerTargetSearchType.peak;
                    }
                    else
                        return lastSearchType;
                }
                return lastSearchType;
            }
            // The setter stores the type as given. Only the getter substitutes peak.
            internal set { lastSearchType = value; }
        }

        public bool LastSearchFound
        {
            get { return lastSearchFound; }
            internal set { lastSearchFound = value; }
        }

        #endregion
    }
}
