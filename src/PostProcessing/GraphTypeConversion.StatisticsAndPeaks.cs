/*
 * Computes trace statistics and finds marker peaks and valleys for one graph of a parent trace.
 * GetStatisticInfo and GetPeakIndex both choose live or memory data from the parent trace's view
 * mode. They then route the work by graph type: they fill the upper statistic, the lower one or
 * both, or they search the magnitude or phase list. The peak finders walk a float list one step at
 * a time and label each step with HelperFunctions.GetSlope. Each candidate turning point goes to
 * FindAppropriateLeftRightIndexForPeak, and a MarkerSearchItem is added to the caller's collection
 * when it reports a match. UpdateStatistic and PerformMarkerSearch recompute only at the end of a
 * sweep or when a marker lies inside the processed index range, and every method except
 * PerformMarkerSearch logs exceptions to the event log instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using ObneTec;

namespace VallaLio.Impl.PostProcessing
{
    internal partial class GraphTypeConversion : PostProcessingControlBase
    {
        #region Private Methods

        /// <summary>
        /// Gets the statistic information.
        /// </summary>
        /// <param name="upperStat">The upper stat.</param>
        /// <param name="lowerStat">The lower stat.</param>
        /// <param name="strtIndex">Start index.</param>
        /// <param name="stpIndex">Stop index.</param>
        public void GetStatisticInfo(ref IIStatStruct upperStat, ref IIStatStruct lowerStat, int strtIndex, int stpIndex)
        {
            // Exceptions are logged and swallowed, so the ref statistics may come back partly
            // filled: in the two-call cases, a failure in the lower call leaves the upper one
            // already updated.
            try
            {
                // Becomes true only when the trace is viewed from memory, and is passed unchanged
                // to every GetStatInfo call below.
                bool useMemory = false;
                // Callers may pass the indices in either order, and the swap makes strtIndex the
                // smaller one. Example: 500 and 100 become strtIndex 100 and stpIndex 500.
                if (stpIndex < strtIndex)
                {
                    int tmp = stpIndex;
                    stpIndex = strtIndex;
                    strtIndex = tmp;
                }

                // Only the stop index is clamped, to the last displayed point. Continuing the
                // example with DisplayDatapoints 201, stpIndex 500 becomes 200, so the range is
                // 100..200.
                if (stpIndex >= this.ActionClass.DisplayDatapoints)
                {
                    stpIndex = this.ActionClass.DisplayDatapoints - 1;
                }

                // The same view-mode test that GetPeakIndex uses to switch from FinalData to
                // MemoryData.
                if (ParentTrace.ViewTraceMode == MTEnum.ViewTraceEnum.FromMemory)
                {
                    useMemory = true;
                }

                // upperStat is always paired with the false flag and lowerStat with the true flag.
                // Graph types that are not listed run no GetStatInfo call, so both ref arguments
                // stay as the caller passed them.
                switch (GraphType)
                {
                    // Single-curve graph types compute only upperStat; lowerStat is not touched.
                    case MTEnum.GraphTypeEnum.Data_Mag:
                    case MTEnum.GraphTypeEnum.Data_RealsImags_Complex:
                    case MTEnum.GraphTypeEnum.Data_Magnitude_In_Degrees_Relative:
                    case MTEnum.GraphTypeEnum.Data_Magnitude_In_Degrees_Absolute:
                    case MTEnum.GraphTypeEnum.Data_RealsImags_Complex_Calibrated:
                    case MTEnum.GraphTypeEnum.Data_Impedance_in_DB:
                    case MTEnum.GraphTypeEnum.Data_ResponseRajSplitLogScale:
                    case MTEnum.GraphTypeEnum.Data_ResponseLinSplitLogScale:
                    case MTEnum.GraphTypeEnum.Data_ResponseLogSplitLog:
                    case MTEnum.GraphTypeEnum.Data_ResponseLogSplitLogScale:
                        GetStatInfo(ref upperStat, false, strtIndex, stpIndex, useMemory);
                        break;
                    // These graph types compute only lowerStat, with the true flag.
                    case MTEnum.GraphTypeEnum.Data_Phase:
                    case MTEnum.GraphTypeEnum.Data_Impedance_Smith:
                    case MTEnum.GraphTypeEnum.Data_ComplexSwrTS:
                    case MTEnum.GraphTypeEnum.Data_ProbePower:
                        GetStatInfo(ref lowerStat, true, strtIndex, stpIndex, useMemory);
                        break;
                    // Two-part graph types compute upper first, then lower, over the same index
                    // range and the same data source.
                    case MTEnum.GraphTypeEnum.FullSmith:
                    case MTEnum.GraphTypeEnum.SimplifiedSmith:
                    case MTEnum.GraphTypeEnum.Data_ComplexRLS:
                    case MTEnum.GraphTypeEnum.Data_Permittivity:
                    case MTEnum.GraphTypeEnum.Data_Profile_Impedance:
                    case MTEnum.GraphTypeEnum.Data_Profile_Triple:
                        GetStatInfo(ref upperStat, false, strtIndex, stpIndex, useMemory);
                        GetStatInfo(ref lowerStat, true, strtIndex, stpIndex, useMemory);
                        break;
                    // These groups run the same two-call sequence as the group above; the separate
                    // case labels give the same effect.
                    case MTEnum.GraphTypeEnum.Data_Profile_Mag:
                    case MTEnum.GraphTypeEnum.Data_Profile_VSWR:
                        GetStatInfo(ref upperStat, false, strtIndex, stpIndex, useMemory);
                        GetStatInfo(ref lowerStat, true, strtIndex, stpIndex, useMemory);
                        break;
                    case MTEnum.GraphTypeEnum.Data_Profile_PhaseRad:
                    case MTEnum.GraphTypeEnum.Data_Profile_PhaseDeg:
                        GetStatInfo(ref upperStat, false, strtIndex, stpIndex, useMemory);
                        GetStatInfo(ref lowerStat, true, strtIndex, stpIndex, useMemory);
                        break;
                    case MTEnum.GraphTypeEnum.Data_ResponseRajPP10:
                    case MTEnum.GraphTypeEnum.Data_ResponseRajPP:
                    case MTEnum.GraphTypeEnum.Data_ResponseREImPP:
                    case MTEnum.GraphTypeEnum.Data_ResponseREImSplit:
                        GetStatInfo(ref upperStat, false, strtIndex, stpIndex, useMemory);
                        GetStatInfo(ref lowerStat, true, strtIndex, stpIndex, useMemory);
                        break;
                    case MTEnum.GraphTypeEnum.Data_ResponseREImPP10:
                        GetStatInfo(ref upperStat, false, strtIndex, stpIndex, useMemory);
                        GetStatInfo(ref lowerStat, true, strtIndex, stpIndex, useMemory);
                        break;
                    case MTEnum.GraphTypeEnum.Data_ResponseLinSplit:
                        GetStatInfo(ref upperStat, false, strtIndex, stpIndex, useMemory);
                        GetStatInfo(ref lowerStat, true, strtIndex, stpIndex, useMemory);
                        break;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetStatisticInfo of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Update statistics of the traces
        /// </summary>
        private void UpdateStatistic()
        {
            // Any exception, including an InvalidCastException from the cast to Statistics, is
            // logged and ignored, so the displayed statistic simply keeps its previous values.
            try
            {
                // The statistic state lives on the parent trace's marker collection; this method
                // only decides whether to ask it to recompute.
                ObneTec.IStatistic statistics = ParentTrace.MarkerCollection.StatisticInfo;
                // No recomputation happens while the statistic is hidden.
                if (statistics.IsStatisticDisplay)
                {
                    bool potentialToUpdate = false;
                    // A full-sweep statistic is recomputed only when CheckIfEndSweep reports the
                    // end of the sweep, not on partial updates.
                    if (statistics.StatisticRange == ObneTec.MTEnum.StatisticRangeEnum.FullSweep)
                    {
                        if (CheckIfEndSweep())
                        {
                            potentialToUpdate = true;
                        }
                    }
                    else
                    {
                        // For a marker-bounded range, the higher of the delta reference marker's
                        // and the active marker's data point values decides. Example: reference
                        // 120 and active 80 give refIndex 120; with StartProcessIndex 100 and
                        // StopProcessIndex 150 the statistic updates, and the lower marker
                        // position is never tested.
                        float refIndex = 0;
                        if (ParentTrace.MarkerCollection.DeltaRefMarker.MarkerDataPointValue > ParentTrace.MarkerCollection.ActiveMarker.MarkerDataPointValue)
                        {
                            refIndex = ParentTrace.MarkerCollection.DeltaRefMarker.MarkerDataPointValue;
                        }
                        else
                        {
                            refIndex = ParentTrace.MarkerCollection.ActiveMarker.MarkerDataPointValue;
                        }

                        // Inclusive check against the index range this processing pass covers.
                        if (refIndex >= this.StartProcessIndex && refIndex <= this.StopProcessIndex)
                        {
                            potentialToUpdate = true;
                        }
                    }

                    // The cast requires the collection's StatisticInfo to be the concrete
                    // Statistics type.
                    if (potentialToUpdate)
                    {
                        ((Statistics)statistics).UpdateStatistic();
                    }
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in UpdateStatistic of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Calls the marker search function
        /// </summary>
        private void PerformMarkerSearch()
        {
            // Marker searches run only when CheckIfEndSweep reports the sweep end. Unlike the
            // other methods here, this one has no try/catch, so errors reach the caller.
            if (CheckIfEndSweep())
            {
                ((MarkerCollection)ParentTrace.MarkerCollection).PerformMarkerSearchIfNeeded();
            }
        }

        /// <summary>
        /// Gets the current index for peak.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="stop">The stop.</param>
        /// <param name="targetPeak">The target peak.</param>
        /// <param name="items">The items.</param>
        /// <param name="foundIt">if set to <c>true</c> [found it].</param>
        internal void GetPeakIndex(int start, int stop, ObneTec.IMarkerPeakVariable targetPeak, ref IMarkerSearchItemCollection items, ref bool foundIt)
        {
            // Errors are logged and swallowed, and foundIt and items keep whatever FindPeakIndex
            // had set before the failure.
            try
            {
                // Locking the current trace's InOutData for the whole search serializes this read
                // with any other code that locks the same object.
                lock (GetCurrentTrace().InOutData)
                {
                    // Live final data is the default; memory data is used when the trace is shown
                    // from memory, which matches the source GetStatisticInfo selects.
                    ObneTec.IFinalData varFinalData = FinalData;
                    if (ParentTrace.ViewTraceMode == MTEnum.ViewTraceEnum.FromMemory)
                    {
                        varFinalData = MemoryData;
                    }

                    // Both lists are fetched up front, but each graph type searches only one of
                    // them.
                    List<float> MagData = varFinalData[MTEnum.FinalDataEnum.MagnitudeData];
                    List<float> PhsData = varFinalData[MTEnum.FinalDataEnum.PhaseData];

                    // Phase-oriented graph types search PhsData, and every other listed type
                    // searches MagData. Types that are not listed run no search, so foundIt keeps
                    // its incoming value and items stays unchanged.
                    switch (GraphType)
                    {
                        case MTEnum.GraphTypeEnum.Data_Mag:
                        case MTEnum.GraphTypeEnum.Data_RealsImags_Complex:
                        case MTEnum.GraphTypeEnum.Data_Magnitude_In_Degrees_Relative:
                        case MTEnum.GraphTypeEnum.Data_Magnitude_In_Degrees_Absolute:
                        case MTEnum.GraphTypeEnum.Data_RealsImags_Complex_Calibrated:
                        case MTEnum.GraphTypeEnum.Data_Impedance_in_DB:
                        case MTEnum.GraphTypeEnum.Data_ResponseRajSplitLogScale:
                        case MTEnum.GraphTypeEnum.Data_ResponseLinSplitLogScale:
                        case MTEnum.GraphTypeEnum.Data_ResponseLogSplitLog:
                        case MTEnum.GraphTypeEnum.Data_ResponseLogSplitLogScale:
                        // LinearMag, VSWR and Real take part in peak search here but have no case
                        // in GetStatisticInfo.
                        case MTEnum.GraphTypeEnum.LinearMag:
                        case MTEnum.GraphTypeEnum.VSWR:
                        case MTEnum.GraphTypeEnum.Real:
                            FindPeakIndex(MagData, targetPeak, start, stop, ref items, ref foundIt);
                            break;
                        // Only these four graph types search the phase list.
                        case MTEnum.GraphTypeEnum.Data_Phase:
                        case MTEnum.GraphTypeEnum.Data_Impedance_Smith:
                        case MTEnum.GraphTypeEnum.Data_ComplexSwrTS:
                        case MTEnum.GraphTypeEnum.Data_ProbePower:
                            FindPeakIndex(PhsData, targetPeak, start, stop, ref items, ref foundIt);
                            break;
                        // Each remaining group searches MagData exactly as the first group does;
                        // the separate case labels do not change the result.
                        case MTEnum.GraphTypeEnum.FullSmith:
                        case MTEnum.GraphTypeEnum.SimplifiedSmith:
                        case MTEnum.GraphTypeEnum.Data_ComplexRLS:
                        case MTEnum.GraphTypeEnum.Data_Permittivity:
                        case MTEnum.GraphTypeEnum.Data_Profile_Impedance:
                        case MTEnum.GraphTypeEnum.Data_Profile_Triple:
                            FindPeakIndex(MagData, targetPeak, start, stop, ref items, ref foundIt);
                            break;
                        case MTEnum.GraphTypeEnum.Data_Profile_Mag:
                        case MTEnum.GraphTypeEnum.Data_Profile_VSWR:
                            FindPeakIndex(MagData, targetPeak, start, stop, ref items, ref foundIt);
                            break;
                        case MTEnum.GraphTypeEnum.Data_Profile_PhaseRad:
                        case MTEnum.GraphTypeEnum.Data_Profile_PhaseDeg:
                            FindPeakIndex(MagData, targetPeak, start, stop, ref items, ref foundIt);
                            break;
                        case MTEnum.GraphTypeEnum.Data_ResponseRajPP10:
                        case MTEnum.GraphTypeEnum.Data_ResponseRajPP:
                        case MTEnum.GraphTypeEnum.Data_ResponseREImPP:
                        case MTEnum.GraphTypeEnum.Data_ResponseREImSplit:
                            FindPeakIndex(MagData, targetPeak, start, stop, ref items, ref foundIt);
                            break;
                        case MTEnum.GraphTypeEnum.Data_ResponseREImPP10:
                            FindPeakIndex(MagData, targetPeak, start, stop, ref items, ref foundIt);
                            break;
                        case MTEnum.GraphTypeEnum.Data_ResponseLinSplit:
                            FindPeakIndex(MagData, targetPeak, start, stop, ref items, ref foundIt);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetMinMaxIndex of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Finds the first turning point that reaches Threshold and that
        /// FindAppropriateLeftRightIndexForPeak confirms with Excursion; the turning point can be a
        /// peak after a rise or a valley after a fall. MultipleSearch scans forward from start
        /// toward stop, RightSearch scans backward from start toward stop, and BestSearch delegates
        /// to the multi-peak positive-transition search. The forward scan reads data[count + 1] and
        /// the backward scan reads data[count - 1], so start and stop must leave a neighbour inside
        /// the list.
        /// </summary>
        private void FindPeakIndexForBothTransition(List<float> data, ref IMarkerSearchItemCollection items, ObneTec.IMarkerPeakVariable targetMkr, int start, int stop, ref bool targetFound)
        {
            try
            {
                // Set by FindAppropriateLeftRightIndexForPeak or by the delegated search, and
                // copied into targetFound at the end.
                bool bFound = false;
                float searchExcursion = targetMkr.Excursion;
                float searchThreshold = targetMkr.Threshold;
                int curIndex = 0;
                int nextIndex = 0;
                MTEnum.SlopeEnum curSlope = MTEnum.SlopeEnum.Up;
                MTEnum.SlopeEnum prevSlope = MTEnum.SlopeEnum.NotSet;
                int searchMinRange = 0;
                // The marker's last search type picks the scan direction; any other type runs no
                // scan and leaves bFound false.
                switch (targetMkr.LastSearchType)
                {
                    case MTEnum.MarkerPeakSearchType.MultipleSearch:
                        searchMinRange = start;
                        // prevSlope is seeded from the first step, so the first iteration
                        // recomputes that same step and never counts as a change of slope.
                        prevSlope = HelperFunctions.GetSlope(data[start], data[start + 1]);

                        // The loop ends at stop - 1, so data[count + 1] never reads past
                        // data[stop].
                        for (int count = start; count < stop; count += 1)
                        {
                            curSlope = HelperFunctions.GetSlope(data[count], data[count + 1]);
                            // Only a change of slope is examined. Once bFound is true, the break
                            // below ends the scan, so at most one item is added.
                            if ((!bFound) &&
                                (curSlope != prevSlope))
                            {
                                // If GetSlope returns any label other than Up or Down, that step
                                // is skipped and does not replace prevSlope. A rise, a non-Up/Down
                                // step, then a fall is therefore still judged against the rise.
                                if ((curSlope == MTEnum.SlopeEnum.Up) ||
                                    (curSlope == MTEnum.SlopeEnum.Down))
                                {
                                    // The turning point must be at or above Threshold, and the
                                    // start index itself is never reported.
                                    if ((data[count] >= searchThreshold) &&
                                        (count != start))
                                    {
                                        // The confirmation window runs from searchMinRange, which
                                        // equals start here, up to stop, and the search begins at
                                        // the candidate index.
                                        ISearchLeftRightProp searchLeftRightProperty = new SearchLeftRightProp();
                                        searchLeftRightProperty.MinRange = searchMinRange;
                                        searchLeftRightProperty.MaxRange = stop;
                                        searchLeftRightProperty.StartIndex = count;

                                        ISearchLeftRightResult searchLeftRightResult = new SearchLeftRightResult();
                                        // After a rise the candidate is a peak, and the data must
                                        // fall to data[count] - Excursion for a positive
                                        // transition. After a fall it is a valley, and SearchValue
                                        // is data[count] + Excursion for a negative transition.
                                        // Example: a peak of 5 with Excursion 1 gives SearchValue
                                        // 4.
                                        if (prevSlope == MTEnum.SlopeEnum.Up)
                                        {
                                            searchLeftRightProperty.SearchValue = data[count] - searchExcursion;
                                            FindAppropriateLeftRightIndexForPeak(data, searchLeftRightProperty, ref searchLeftRightResult, ref bFound, MTEnum.TransitionEnum.Positive);
                                        }
                                        else if (prevSlope == MTEnum.SlopeEnum.Down)
                                        {
                                            searchLeftRightProperty.SearchValue = data[count] + searchExcursion;
                                            FindAppropriateLeftRightIndexForPeak(data, searchLeftRightProperty, ref searchLeftRightResult, ref bFound, MTEnum.TransitionEnum.Negative);
                                        }
                                        // The item pairs the turning point with the next index and
                                        // records the turning point as the peak index and value.
                                        if (bFound == true)
                                        {
                                            curIndex = count;
                                            nextIndex = count + 1;

                                            IMarkerSearchItem searchItem = new MarkerSearchItem(curIndex, nextIndex, data[curIndex], data[nextIndex], targetMkr.Polarity);
                                            searchItem.PeakIndex = count;
                                            searchItem.PeakVal = data[count];
                                            items.SearchItems.Add(searchItem);
                                            break;
                                        }
                                    }
                                    // prevSlope is updated whether or not the candidate passed, so
                                    // the next change is measured against this slope.
                                    prevSlope = curSlope;
                                }
                            }
                        }
                        break;
                    case MTEnum.MarkerPeakSearchType.RightSearch:
                        searchMinRange = start;
                        // The backward scan compares each point with its left neighbour, and the
                        // loop runs from start down to stop + 1, so data[count - 1] never reads
                        // below data[stop].
                        prevSlope = HelperFunctions.GetSlope(data[start], data[start - 1]);
                        for (int count = start; count > stop; count -= 1)
                        {
                            curSlope = HelperFunctions.GetSlope(data[count], data[count - 1]);
                            if ((!bFound) &&
                                (curSlope != prevSlope))
                            {
                                if ((curSlope == MTEnum.SlopeEnum.Up) ||
                                    (curSlope == MTEnum.SlopeEnum.Down))
                                {
                                    if ((data[count] >= searchThreshold) &&
                                        (count != start))
                                    {
                                        ISearchLeftRightProp searchLeftRightProperty = new SearchLeftRightProp();
                                        // The window bounds are the reverse of the forward scan,
                                        // stop to start, so MinRange stays the lower index.
                                        searchLeftRightProperty.MinRange = stop;
                                        searchLeftRightProperty.MaxRange = searchMinRange;
                                        searchLeftRightProperty.StartIndex = count;

                                        ISearchLeftRightResult searchLeftRightResult = new SearchLeftRightResult();
                                        if (prevSlope == MTEnum.SlopeEnum.Up)
                                        {
                                            searchLeftRightProperty.SearchValue = data[count] - searchExcursion;
                                            FindAppropriateLeftRightIndexForPeak(data, searchLeftRightProperty, ref searchLeftRightResult, ref bFound, MTEnum.TransitionEnum.Positive);
                                        }
                                        else if (prevSlope == MTEnum.SlopeEnum.Down)
                                        {
                                            searchLeftRightProperty.SearchValue = data[count] + searchExcursion;
                                            FindAppropriateLeftRightIndexForPeak(data, searchLeftRightProperty, ref searchLeftRightResult, ref bFound, MTEnum.TransitionEnum.Negative);
                                        }
                                        if (bFound == true)
                                        {
                                            // As in the forward scan, the item pairs count with
                                            // count + 1. Because count is never start here, count
                                            // + 1 is at most start and stays in range.
                                            curIndex = count;
                                            nextIndex = count+1;

                                            IMarkerSearchItem searchItem = new MarkerSearchItem(curIndex, nextIndex, data[curIndex], data[nextIndex], targetMkr.Polarity);
                                            searchItem.PeakIndex = count;
                                            searchItem.PeakVal = data[count];
                                            items.SearchItems.Add(searchItem);
                                            break;
                                        }
                                    }
                                    prevSlope = curSlope;
                                }
                            }
                        }
                        break;
                    case MTEnum.MarkerPeakSearchType.BestSearch:
                        // BestSearch reports every qualifying peak rather than the first one.
                        // maxCount is stop - start, the number of steps in the range; for example,
                        // start 10 and stop 110 allow up to 100 items. The delegated call sets
                        // bFound through its targetFound argument.
                        FindMultiPeakIndexForPositiveTransition(data, ref items, targetMkr, start, stop, ref bFound, stop - start);
                        break;
                    default:
                        break;
                }

                // targetFound is assigned only here. A logged exception therefore leaves the
                // caller's value unchanged, while any items already added remain in the
                // collection.
                if (bFound == true)
                {
                    targetFound = true;
                }
                else
                {
                    targetFound = false;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in FindTargetIndexForPositiveTransition of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Collects up to maxCount peaks that reach Threshold and that
        /// FindAppropriateLeftRightIndexForPeak confirms with a fall of Excursion. BestSearch and
        /// MultipleSearch scan forward and RightSearch scans backward; any other search type adds
        /// nothing and reports targetFound false. After each confirmed peak, the scan resumes from
        /// the edge of the confirmation window and then skips to the next rising step.
        /// </summary>
        internal void FindMultiPeakIndexForPositiveTransition(List<float> data, ref IMarkerSearchItemCollection items, ObneTec.IMarkerPeakVariable targetMkr, int start, int stop, ref bool targetFound, int maxCount)
        {
            try
            {
                bool bFound = false;
                float searchExcursion = targetMkr.Excursion;
                float searchThreshold = targetMkr.Threshold;
                int curIndex = 0;
                int nextIndex = 0;
                MTEnum.SlopeEnum curSlope = MTEnum.SlopeEnum.Up;
                int searchMinRange = start;
                int count = 0;
                // Counts confirmed peaks; it caps the scan through maxCount and decides
                // targetFound.
                int numUpSpan = 0; 
                switch (targetMkr.LastSearchType)
                {
                    case MTEnum.MarkerPeakSearchType.BestSearch:
                    case MTEnum.MarkerPeakSearchType.MultipleSearch:
                        // Skips any leading run that is not rising: count stops at the first step
                        // labelled Up, or at stop if there is none.
                        for (count = start; count < stop; count++)
                        {
                            curSlope = HelperFunctions.GetSlope(data[count], data[count + 1]);
                            if (curSlope == MTEnum.SlopeEnum.Up)
                            {
                                break;
                            }
                        }

                        // This is the lower edge of every confirmation window. It is fixed at the
                        // first rise and does not move after each peak.
                        searchMinRange = count;
                        // Runs until stop or until maxCount peaks are found; with maxCount 1 it
                        // ends after the first confirmed peak.
                        for (count = count; (count < stop) && (numUpSpan < maxCount); count++)
                        {
                            curSlope = HelperFunctions.GetSlope(data[count], data[count + 1]);
                            // A candidate peak is an index whose step is Down while the scan
                            // stands on a rise. It must also be at or above Threshold and must not
                            // be start.
                            if ((curSlope == MTEnum.SlopeEnum.Down) && (data[count] >= searchThreshold) && (count != start))
                            {
                                ISearchLeftRightProp searchLeftRightProperty = new SearchLeftRightProp();
                                searchLeftRightProperty.MinRange = searchMinRange;
                                searchLeftRightProperty.MaxRange = stop;
                                searchLeftRightProperty.StartIndex = count;

                                // The data must fall to this level for the peak to count; for
                                // example, a top of 5 with Excursion 1 needs a fall to 4.
                                searchLeftRightProperty.SearchValue = data[count] - searchExcursion;

                                ISearchLeftRightResult searchLeftRightResult = new SearchLeftRightResult();
                                FindAppropriateLeftRightIndexForPeak(data, searchLeftRightProperty, ref searchLeftRightResult, ref bFound, MTEnum.TransitionEnum.Positive);
                                if (bFound == true)
                                {
                                    numUpSpan++;
                                    curIndex = count;
                                    nextIndex = count+1;

                                    IMarkerSearchItem searchItem = new MarkerSearchItem(curIndex, nextIndex, data[curIndex], data[nextIndex], targetMkr.Polarity);
                                    searchItem.PeakIndex = count;
                                    searchItem.PeakVal = data[count];
                                    items.SearchItems.Add(searchItem);
                                    // The scan resumes from the right edge the confirmation found.
                                    // The skip below and the loop increment then move past that
                                    // point.
                                    count = searchLeftRightResult.RightResult.MaxIndex;
                                }
                            }
                            // curSlope still holds the candidate's step, so after any step that is
                            // not Up the scan jumps to the next Up step, and the loop increment
                            // then moves one past it. Example: steps Up, Down, Down, Up at indices
                            // 3..6 with no confirmation at 4: the skip lands on 6, and the next
                            // index examined is 7.
                            if (curSlope != MTEnum.SlopeEnum.Up)
                            {
                                int hCount = count;
                                for(hCount = hCount; hCount < stop; hCount++)
                                {
                                    curSlope = HelperFunctions.GetSlope(data[hCount], data[hCount + 1]);
                                    if (curSlope == MTEnum.SlopeEnum.Up)
                                    {
                                        break;
                                    }
                                }
                                count = hCount;
                            }

                        }
                        break;
                    case MTEnum.MarkerPeakSearchType.RightSearch:
                        // The backward mirror compares each point with its left neighbour and
                        // stops at stop + 1.
                        for (count = start; count > stop; count--)
                        {
                            curSlope = HelperFunctions.GetSlope(data[count], data[count - 1]);
                            if (curSlope == MTEnum.SlopeEnum.Up)
                            {
                                break;
                            }
                        }

                        // This is the upper edge of every backward confirmation window.
                        searchMinRange = count;
                        for (count = count; (count > stop) && (numUpSpan < maxCount); count--)
                        {
                            curSlope = HelperFunctions.GetSlope(data[count], data[count - 1]);
                            if ((curSlope == MTEnum.SlopeEnum.Down) && (data[count] >= searchThreshold) && (count != start))
                            {
                                ISearchLeftRightProp searchLeftRightProperty = new SearchLeftRightProp();
                                // The window runs from stop to searchMinRange, so MinRange stays
                                // the lower index.
                                searchLeftRightProperty.MinRange = stop;
                                searchLeftRightProperty.MaxRange = searchMinRange;
                                searchLeftRightProperty.StartIndex = count;

                                searchLeftRightProperty.SearchValue = data[count] - searchExcursion;

                                ISearchLeftRightResult searchLeftRightResult = new SearchLeftRightResult();
                                FindAppropriateLeftRightIndexForPeak(data, searchLeftRightProperty, ref searchLeftRightResult, ref bFound, MTEnum.TransitionEnum.Positive);
                                if (bFound == true)
                                {
                                    numUpSpan++;
                                    curIndex = count;
                                    // count + 1 is the point to the right, which this backward
                                    // scan has already passed; count is below start, so the index
                                    // stays in range.
                                    nextIndex = count+1;

                                    IMarkerSearchItem searchItem = new MarkerSearchItem(curIndex, nextIndex, data[curIndex], data[nextIndex], targetMkr.Polarity);
                                    searchItem.PeakIndex = count;
                                    searchItem.PeakVal = data[count];
                                    items.SearchItems.Add(searchItem);
                                    // The scan resumes from the left edge the confirmation found
                                    // and continues downward.
                                    count = searchLeftRightResult.LeftResult.MinIndex;
                                }
                            }
                            // Same skip as in the forward branch, moving down to the next Up step.
                            if (curSlope != MTEnum.SlopeEnum.Up)
                            {
                                int hCount = count;
                                for (hCount = hCount; hCount > stop; hCount--)
                                {
                                    curSlope = HelperFunctions.GetSlope(data[hCount], data[hCount - 1]);
                                    if (curSlope == MTEnum.SlopeEnum.Up)
                                    {
                                        break;
                                    }
                                }
                                count = hCount;
                            }

                        }
                        break;
                }

                // targetFound follows the number of items added, not the last bFound value.
                if (numUpSpan > 0)
                {
                    targetFound = true;
                }
                else
                {
                    targetFound = false;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in FindMultiTargetIndexForPositiveTransition of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Single-peak form of the positive-transition search: only the first confirmed peak is
        /// added. MultipleSearch scans forward, RightSearch scans backward, and BestSearch
        /// delegates to FindMultiPeakIndexForPositiveTransition to collect every peak up to stop -
        /// start items.
        /// </summary>
        private void FindPeakIndexForPositiveTransition(List<float> data, ref IMarkerSearchItemCollection items, ObneTec.IMarkerPeakVariable targetMkr, int start, int stop, ref bool targetFound)
        {
            try
            {
                bool bFound = false;
                float searchExcursion = targetMkr.Excursion;
                float searchThreshold = targetMkr.Threshold;
                int curIndex = 0;
                int nextIndex = 0;
                MTEnum.SlopeEnum curSlope = MTEnum.SlopeEnum.Up;
                int searchMinRange = start;
                int count = start;
                switch (targetMkr.LastSearchType)
                {
                    case MTEnum.MarkerPeakSearchType.MultipleSearch:
                        // Skips to the first Up step, as the multi-peak search does;
                        // searchMinRange then fixes the lower bound of the window.
                        for (count = start; count < stop; count++)
                        {
                            curSlope = HelperFunctions.GetSlope(data[count], data[count + 1]);
                            if (curSlope == MTEnum.SlopeEnum.Up)
                            {
                                break;
                            }
                        }

                        searchMinRange = count;
                        for (count = count; count < stop; count++)
                        {
                            curSlope = HelperFunctions.GetSlope(data[count], data[count + 1]);
                            // The bFound guard and the break below stop the scan at the first
                            // confirmed peak.
                            if ((bFound == false) &&
                                (curSlope == MTEnum.SlopeEnum.Down) &&
                                (data[count] >= searchThreshold) &&
                                (count != start))
                            {
                                ISearchLeftRightProp searchLeftRightProperty = new SearchLeftRightProp();
                                searchLeftRightProperty.MinRange = searchMinRange;
                                searchLeftRightProperty.MaxRange = stop;
                                searchLeftRightProperty.StartIndex = count;

                                // Confirmation needs a fall of Excursion below the candidate's
                                // value.
                                searchLeftRightProperty.SearchValue = data[count] - searchExcursion;

                                ISearchLeftRightResult searchLeftRightResult = new SearchLeftRightResult();
                                FindAppropriateLeftRightIndexForPeak(data, searchLeftRightProperty, ref searchLeftRightResult, ref bFound, MTEnum.TransitionEnum.Positive);
                                if (bFound == true)
                                {
                                    curIndex = count;
                                    nextIndex = count+1;

                                    IMarkerSearchItem searchItem = new MarkerSearchItem(curIndex, nextIndex, data[curIndex], data[nextIndex], targetMkr.Polarity);
                                    searchItem.PeakIndex = count;
                                    searchItem.PeakVal = data[count];
                                    items.SearchItems.Add(searchItem);
                                    break;
                                }
                            }
                            // Unconfirmed candidates and falling or flat steps are skipped up to
                            // the next Up step, as in the multi-peak search.
                            if (curSlope != MTEnum.SlopeEnum.Up)
                            {
                                int hCount = count;
                                for(hCount = hCount; hCount < stop; hCount++)
                                {
                                    curSlope = HelperFunctions.GetSlope(data[hCount], data[hCount + 1]);
                                    if (curSlope == MTEnum.SlopeEnum.Up)
                                    {
                                        break;
                                    }
                                }
                                count = hCount;
                            }

                        }
                        break;
                    case MTEnum.MarkerPeakSearchType.RightSearch:
                        // The backward branch compares slopes with the left neighbour and uses a
                        // window from stop to searchMinRange.
                        for (count = start; count > stop; count--)
                        {
                            curSlope = HelperFunctions.GetSlope(data[count], data[count - 1]);
                            if (curSlope == MTEnum.SlopeEnum.Up)
                            {
                                break;
                            }
                        }

                        searchMinRange = count;
                        for (count = count; count > stop; count--)
                        {
                            curSlope = HelperFunctions.GetSlope(data[count], data[count - 1]);
                            if ((bFound == false) &&
                                (curSlope == MTEnum.SlopeEnum.Down) &&
                                (data[count] >= searchThreshold) &&
                                (count != start))
                            {
                                ISearchLeftRightProp searchLeftRightProperty = new SearchLeftRightProp();
                                searchLeftRightProperty.MinRange = stop;
                                searchLeftRightProperty.MaxRange = searchMinRange;
                                searchLeftRightProperty.StartIndex = count;

                                searchLeftRightProperty.SearchValue = data[count] - searchExcursion;

                                ISearchLeftRightResult searchLeftRightResult = new SearchLeftRightResult();
                                FindAppropriateLeftRightIndexForPeak(data, searchLeftRightProperty, ref searchLeftRightResult, ref bFound, MTEnum.TransitionEnum.Positive);
                                if (bFound == true)
                                {
                                    curIndex = count;
                                    // The item pairs count with count + 1, as every search here
                                    // does.
                                    nextIndex = count+1;

                                    IMarkerSearchItem searchItem = new MarkerSearchItem(curIndex, nextIndex, data[curIndex], data[nextIndex], targetMkr.Polarity);
                                    searchItem.PeakIndex = count;
                                    searchItem.PeakVal = data[count];
                                    items.SearchItems.Add(searchItem);
                                    break;
                                }
                            }
                            if (curSlope != MTEnum.SlopeEnum.Up)
                            {
                                int hCount = count;
                                for (hCount = hCount; hCount > stop; hCount--)
                                {
                                    curSlope = HelperFunctions.GetSlope(data[hCount], data[hCount - 1]);
                                    if (curSlope == MTEnum.SlopeEnum.Up)
                                    {
                                        break;
                                    }
                                }
                                count = hCount;
                            }

                        }
                        break;
                    case MTEnum.MarkerPeakSearchType.BestSearch:
                        // BestSearch returns all peaks, capped at stop - start items, and sets
                        // bFound through the ref argument.
                        FindMultiPeakIndexForPositiveTransition(data, ref items, targetMkr, start, stop, ref bFound, stop - start);
                        break;
                    default:
                        break;
                }

                // A logged exception skips this assignment and leaves targetFound as the caller
                // passed it.
                if (bFound == true)
                {
                    targetFound = true;
                }
                else
                {
                    targetFound = false;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in FindTargetIndexForPositiveTransition of GraphtypeConversion.cs", ex);
            }
        }

        /// <summary>
        /// Valley counterpart of FindMultiPeakIndexForPositiveTransition. It skips to the first
        /// Down step and treats an Up step after a descent as a valley. Each valley is confirmed by
        /// a rise to data[count] + Excursion with a negative transition, and up to maxCount valleys
        /// are added. The Threshold test is still data[count] &gt;= Threshold, so a valley below
        /// Threshold is not reported.
        /// </summary>
        internal void FindMultiPeakIndexForNegativeTransition(List<float> data, ref IMarkerSearchItemCollection items, ObneTec.IMarkerPeakVariable targetMkr, int start, int stop, ref bool targetFound, int maxCount)
        {
            try
            {
                bool bFound = false;
                float searchExcursion = targetMkr.Excursion;
                float searchThreshold = targetMkr.Threshold;
                int curIndex = 0;
                int nextIndex = 0;
                MTEnum.SlopeEnum curSlope = MTEnum.SlopeEnum.Down;
                int searchMinRange = start;
                int count = 0;
                int numDownSpan = 0;
                switch (targetMkr.LastSearchType)
                {
                    case ObneTec.MTEnum.MarkerPeakSearchType.BestSearch:
                    case ObneTec.MTEnum.MarkerPeakSearchType.MultipleSearch:
                        // Skips to the first falling step, or to stop if there is none.
                        for (count = start; count < stop; count++)
                        {
                            curSlope = HelperFunctions.GetSlope(data[count], data[count + 1]);
                            if (curSlope == MTEnum.SlopeEnum.Down)
                            {
                                break;
                            }
                        }

                        // This is the lower edge of every forward confirmation window; it does not
                        // move after each valley.
                        searchMinRange = count;
                        // Runs until stop or until maxCount valleys are found.
                        for (count = count; (count < stop) && (numDownSpan < maxCount); count++)
                        {
                            curSlope = HelperFunctions.GetSlope(data[count], data[count + 1]);
                            // A candidate valley is an index whose step is Up while the scan
                            // stands on a descent, at or above Threshold, and not start.
                            if ((curSlope == MTEnum.SlopeEnum.Up) && (data[count] >= searchThreshold) && (count != start))
                            {
                                ISearchLeftRightProp searchLeftRightProperty = new SearchLeftRightProp();
                                searchLeftRightProperty.MinRange = searchMinRange;
                                searchLeftRightProperty.MaxRange = stop;
                                searchLeftRightProperty.StartIndex = count;

                                // The data must rise back to this level; for example, a valley of
                                // 2 with Excursion 1 needs a rise to 3.
                                searchLeftRightProperty.SearchValue = data[count] + searchExcursion;

                                ISearchLeftRightResult searchLeftRightResult = new SearchLeftRightResult();
                                FindAppropriateLeftRightIndexForPeak(data, searchLeftRightProperty, ref searchLeftRightResult, ref bFound, MTEnum.TransitionEnum.Negative);
                                if (bFound == true)
                                {
                                    numDownSpan++;
                                    curIndex = count;
                                    nextIndex = count+1;

                                    IMarkerSearchItem searchItem = new MarkerSearchItem(curIndex, nextIndex, data[curIndex], data[nextIndex], targetMkr.Polarity);
                                    searchItem.PeakIndex = count;
                                    searchItem.PeakVal = data[count];
                                    items.SearchItems.Add(searchItem);
                                    // The scan resumes from the right edge of the confirmation
                                    // window.
                                    count = searchLeftRightResult.RightResult.MaxIndex;
                                }
                            }
                            // After any step that is not Down, the scan jumps to the next Down
                            // step, so rising and flat stretches are passed over.
                            if (curSlope != MTEnum.SlopeEnum.Down)
                            {
                                int hCount = count;
                                for (hCount = hCount; hCount < stop; hCount++)
                                {
                                    curSlope = HelperFunctions.GetSlope(data[hCount], data[hCount + 1]);
                                    if (curSlope == MTEnum.SlopeEnum.Down)
                                    {
                                        break;
                                    }
                                }
                                count = hCount;
                            }

                        }
                        break;
                    case ObneTec.MTEnum.MarkerPeakSearchType.RightSearch:
                        // The backward mirror compares slopes with the left neighbour and stops at
                        // stop + 1.
                        for (count = start; count > stop; count--)
                        {
                            curSlope = HelperFunctions.GetSlope(data[count], data[count - 1]);
                            if (curSlope == MTEnum.SlopeEnum.Down)
                            {
                                break;
                            }
                        }

                        searchMinRange = count;
                        for (count = count; (count > stop) && (numDownSpan < maxCount); count--)
                        {
                            curSlope = HelperFunctions.GetSlope(data[count], data[count - 1]);
                            if ((curSlope == MTEnum.SlopeEnum.Up) && (data[count] >= searchThreshold) && (count != start))
                            {
                                ISearchLeftRightProp searchLeftRightProperty = new SearchLeftRightProp();
                                // The window runs from stop to searchMinRange, with the lower
                                // index first.
                                searchLeftRightProperty.MinRange = stop;
                                searchLeftRightProperty.MaxRange = searchMinRange;
                                searchLeftRightProperty.StartIndex = count;

                                searchLeftRightProperty.SearchValue = data[count] + searchExcursion;

                                ISearchLeftRightResult searchLeftRightResult = new SearchLeftRightResult();
                                FindAppropriateLeftRightIndexForPeak(data, searchLeftRightProperty, ref searchLeftRightResult, ref bFound, MTEnum.TransitionEnum.Negative);
                                if (bFound == true)
                                {
                                    numDownSpan++;
                                    curIndex = count;
                                    nextIndex = count+1;

                                    IMarkerSearchItem searchItem = new MarkerSearchItem(curIndex, nextIndex, data[curIndex], data[nextIndex], targetMkr.Polarity);
                                    searchItem.PeakIndex = count;
                                    searchItem.PeakVal = data[count];
                                    items.SearchItems.Add(searchItem);
                                    // The scan resumes from the left edge of the window and
                                    // continues downward.
                                    count = searchLeftRightResult.LeftResult.MinIndex;
                                }
                            }
                            if (curSlope != MTEnum.SlopeEnum.Down)
                            {
                                int hCount = count;
                                for (hCount = hCount; hCount > stop; hCount--)
                                {
                                    curSlope = HelperFunctions.GetSlope(data[hCount], data[hCount - 1]);
                                    if (curSlope == MTEnum.SlopeEnum.Down)
                                    {
                                        break;
                                    }
                                }
                                count = hCount;
                            }

                        }
                        break;
                }

                // The result follows the number of valleys added; a logged exception leaves
                // targetFound unchanged.
                if (numDownSpan > 0)
                {
                    targetFound = true;
                }
                else
                {
                    targetFound = false;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in FindMultiTargetIndexForPositiveTransition of GraphtypeConversion.cs", ex);
            }
        }
        #endregion
    }
}
