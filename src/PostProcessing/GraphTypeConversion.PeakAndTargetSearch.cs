/*
 * Searches a float trace between two sample indices for marker positions. A target is a
 * neighbouring pair of samples that straddles a target value. A peak or valley is a turn in the
 * curve, and it counts only if the curve moves at least Excursion away from it on both sides
 * before turning back. GetTargetIndex picks the in-phase or quadrature list of the final or memory
 * data under a lock and passes it to FindTargetIndex. FindPeakIndex dispatches on the marker's
 * polarity, and the peak searches confirm each candidate through
 * FindAppropriateLeftRightIndexForPeak, which uses SlopeFound. Single searches stop at the first
 * hit, while the Multi variants keep scanning until maxCount items are added. Every method except
 * SlopeFound appends to the caller's items, then logs and swallows any exception.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using CenterSpace.NMath.Core;

namespace VallaLio.Impl.PostProcessing
{
    /// <summary>
    /// This class is a simple static collection of static methods to be used 
    /// by POST processing to determine if a particular GraphType is complex
    /// or real and to get the appropriate complex or real type of data.
    /// It's called GraphTypes because we so far have 
    /// 11 GraphTypes including SParameters, Absolute DB, Absolute Angle, Absolute Linear and
    /// also Phase Values. Each one of these can further be categorized into
    /// two based on whether the Graph type is derived from components (S21, S22, S11, S12)
    /// or from the ratios.
    /// Folowing Matrix shows the GraphTypes and how are they categorized into Complex or Real
    ///  Each cell is chr of type of data the GraphType should require
    ///  C -> Complex, R -> Real, N -> Not Required
    ///  rows are * indicate derived from ratio else derived from components directly
    ///                   |SParameter|AbsDB|AbsAngle|AbsLinear|Real|Imag|PhaseLin|PhaseMilliDegree|PhaseRad|PhaseDeg
    ///--------------------------------------------------------------------------------------------------------
    ///                   |         |     |       |        |     |     |       |               |       |
    /// Component Derived |Complex |Real |Real   |Real    |Real |Real |Real   |Real           |Real   |Real
    ///    ------------------------------------------------------------------------------------------------------
    /// Ratio Derived     |Complex* |Real*|Real*  |Real*   |Cmplx*|Cmplx*|Real*  |Real*          |Real*  |Real*
    /// 
    /// 
    /// </summary>
    internal partial class GraphTypeConversion : PostProcessingControlBase
    {
        /// <summary>
        /// Looks for a valley whose floor is at least Threshold and from which the trace climbs by
        /// at least Excursion on both sides before it falls again. The first valley that passes is
        /// added to items. FIND_ALL_PEAKS instead hands the whole range to
        /// FindMultiPeakIndexForNegativeTransition. Start and stop are sample indices, with stop
        /// above start for the forward search and below it for the backward one.
        /// </summary>
        private void FindPeakIndexForNegativeTransition(List<float>data,ref IMarkerSearchItemCollection items, IMarkerPeakVariable targetMkr,
                    int start,int stop, ref bool targetFound)
        {
            try
            {
                bool found = false;
                // Excursion is how far the trace must climb on each side of a candidate; Threshold
                // is the lowest value a candidate may have.
                float excur = targetMkr.Excursion;
                float threshold = targetMkr.Threshold;
                int index = 0;
                int strtIndex = 0;
                MTEnum.SlopeEnum lastSlope = MTEnum.SlopeEnum.DEC;
                int i = start;
                // Index where the first DEC pair was found; it becomes the left bound of the
                // excursion check going forward and the right bound going backward, so the check
                // never looks past the run leading into the candidate.
                int pkskSearchRange = 0;
                // LastSearchType picks the direction; a value other than the three handled cases
                // adds nothing and leaves found false, so targetFound comes back false.
                switch (targetMkr.LastSearchType)
                {
                    case MTEnum.MarkerPeakSearchType.FIRST_NEXT_PEAK_AFTER:
                        i = start;//index is left end point of the region where peak is expected to be found
                        // Skip forward to the first pair GetSlope calls DEC; if there is none, i
                        // ends at stop and the candidate loop below never runs.
                        for (; i < stop; ++i)
                        {//limit
                            lastSlope = HelperFunctions.GetSlope(data[i], data[i + 1]);
                            if (lastSlope == MTEnum.SlopeEnum.DEC)
                                break;
                        }
                        pkskSearchRange = i;
                        // A candidate is the first INC pair after a run of DEC pairs, and a
                        // candidate at start itself is never taken, so the pair beginning at start
                        // is never reported.
                        for (int k = i; k < stop; ++k)
                        {//limit
                            lastSlope = HelperFunctions.GetSlope(data[k], data[k + 1]);
                            if (!found && lastSlope == MTEnum.SlopeEnum.INC && data[k] >= threshold && k != start)
                            {
                                ISearchLeftRightProp prop = new SearchLeftRightProp();
                                prop.MinRange = pkskSearchRange;
                                prop.MaxRange = stop;
                                prop.StartIndex = k;
                                // With data[k] = 1 and Excursion 2 the search value is 3, so the
                                // curve must reach 3 on each side of k before turning down.
                                prop.SearchValue = data[k] + excur;
                                ISearchLeftRightResult result = new SearchLeftRightResult();
                                // Passing NEGATIVE makes any falling pair met on the way out fail
                                // the check, so only an unbroken climb on both sides qualifies.
                                FindAppropriateLeftRightIndexForPeak(data, prop, ref result, ref found, MTEnum.TransitionEnum.NEGATIVE);
                                if (found)
                                {
                                    // The item is built from the pair k and k + 1 and then given
                                    // the candidate sample as its peak index and value.
                                    index = k;
                                    strtIndex = k + 1;
                                    IMarkerSearchItem item = new MarkerSearchItem(index, strtIndex, data[index], data[strtIndex], targetMkr.Polarity);
                                    item.PeakIndex = k;
                                    item.PeakVal = data[k];
                                    items.SearchItems.Add(item);
                                    // Stopping at the first confirmed valley keeps this a
                                    // single-result search.
                                    break;
                                }
                            }
                            // After a rejected candidate, or any pair that is not DEC, jump ahead
                            // to the next DEC pair; the for statement then adds one, so scanning
                            // resumes just after it, inside the next descent.
                            if (lastSlope != MTEnum.SlopeEnum.DEC)
                            {
                                int j = k;
                                for (; j < stop; ++j)
                                {//limit
                                    lastSlope = HelperFunctions.GetSlope(data[j], data[j + 1]);
                                    if (lastSlope == MTEnum.SlopeEnum.DEC)
                                        break;
                                }
                                k = j;
                            }
                        }
                            break;
                        case MTEnum.MarkerPeakSearchType.FIRST_PREV_PEAK_BEFORE:
                        // Mirror of the forward search: pairs are read as data[i] and data[i - 1],
                        // so slopes are judged walking leftwards, and i goes no lower than stop +
                        // 1 because data[i - 1] is read.
                        i = start;//index is left end point of the region where peak is expected to be found
                        for (; i > stop; --i)
                        {//limit
                            lastSlope = HelperFunctions.GetSlope(data[i], data[i - 1]);
                            if (lastSlope == MTEnum.SlopeEnum.DEC)
                                break;
                        }
                        pkskSearchRange = i;
                        for (int k = i; k > stop; --k)
                        {//limit
                            lastSlope = HelperFunctions.GetSlope(data[k], data[k - 1]);
                            if (!found && lastSlope == MTEnum.SlopeEnum.INC && data[k] >= threshold && k != start)
                            {
                                ISearchLeftRightProp prop = new SearchLeftRightProp();
                                // The bounds swap roles here: the excursion check scans right up
                                // to pkskSearchRange and left down to stop.
                                prop.MinRange = stop;
                                prop.MaxRange = pkskSearchRange;
                                prop.StartIndex = k;
                                prop.SearchValue = data[k] + excur;
                                ISearchLeftRightResult result = new SearchLeftRightResult();
                                FindAppropriateLeftRightIndexForPeak(data, prop, ref result, ref found, MTEnum.TransitionEnum.NEGATIVE);
                                if (found)
                                {
                                    // The backward search still pairs k with k + 1, the sample to
                                    // its right, just as the forward search does.
                                    index = k;
                                    strtIndex = k + 1;
                                    IMarkerSearchItem item = new MarkerSearchItem(index, strtIndex, data[index], data[strtIndex], targetMkr.Polarity);
                                    item.PeakIndex = k;
                                    item.PeakVal = data[k];
                                    items.SearchItems.Add(item);
                                    break;
                                }
                            }
                            if (lastSlope != MTEnum.SlopeEnum.DEC)
                            {
                                int j = k;
                                for (; j > stop; --j)
                                {//limit
                                    lastSlope = HelperFunctions.GetSlope(data[j], data[j - 1]);
                                    if (lastSlope == MTEnum.SlopeEnum.DEC)
                                        break;
                                }
                                k = j;
                            }
                        }
                            break;
                        case MTEnum.MarkerPeakSearchType.FIND_ALL_PEAKS:
                            // maxCount is stop - start, the number of indices a forward scan
                            // visits; found comes back through the ref argument.
                            FindMultiPeakIndexForNegativeTransition(data, ref items, targetMkr, start, stop, ref found, stop-start);
                            break;
                }
                
                // targetFound is overwritten on every path that reaches here; an exception thrown
                // earlier skips this and leaves it as passed in.
                if (found)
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
                // Exceptions, including an index past either end of data, are logged and swallowed
                // rather than rethrown.
                MtELWrapper.WriteErrorToEventLog("Error in FindPeakIndexForNegativeTransition of GraphtypeConversion.cs", ex);
            }
        }
        /// <summary>
        /// Routes a peak search to the transition search that matches the marker's polarity.
        /// targetFound is only ever set to true here, so a caller that passes in true gets true
        /// back even when nothing is found. A polarity outside the three cases searches nothing.
        /// </summary>
        private void FindPeakIndex(List<float> data,IMarkerPeakVariable targetMkr,int start,int stop,ref IMarkerSearchItemCollection items,ref bool targetFound)
        {
            try
            {
                bool found = false;
                switch (targetMkr.Polarity)
                {
                    case MTEnum.TransitionEnum.BOTH:
                        FindPeakIndexForBothTransition(data, ref items, targetMkr, start, stop,ref found);
                        break;
                    case MTEnum.TransitionEnum.POSITIVE:
                        FindPeakIndexForPositiveTransition(data, ref items, targetMkr, start, stop,ref found);
                        break;
                    case MTEnum.TransitionEnum.NEGATIVE:
                        FindPeakIndexForNegativeTransition(data, ref items, targetMkr, start, stop, ref found);
                        break;
                }
                if (found)
                {
                    targetFound = true;
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in FindMinMax of GraphtypeConversion.cs", ex);
            }
        }
        /// <summary>
        /// Reports whether stepping from data1 to data2 moves in the given direction: POSITIVE
        /// needs a rise, NEGATIVE a fall and BOTH any change, so equal samples never count. For
        /// example, (2, 5, POSITIVE) gives true and (5, 2, POSITIVE) gives false, and any other
        /// TransitionEnum value gives false.
        /// </summary>
        private bool SlopeFound(float data1,float data2,MTEnum.TransitionEnum polarity)
        {
            bool found = false;
            MTEnum.TransitionEnum type = polarity;
            switch (type)
            {
                case MTEnum.TransitionEnum.POSITIVE:
                    if (data2 > data1)
                        found = true;
                    break;
                case MTEnum.TransitionEnum.NEGATIVE:
                    if (data1 > data2)
                        found = true;
                    break;
                case MTEnum.TransitionEnum.BOTH:
                    if (data2 > data1 || data1 > data2)
                        found = true;
                    break;
            }
            return found;
        }

        /// <summary>
        /// this method expects the data is monotonically increasing or decreasing
        /// and searches results in only one set with RightResult
        /// </summary>
        /// <param name="data"></param>
        /// <param name="prop"></param>
        /// <param name="result"></param>
        /// <param name="targetFound"></param>
        private void FindAppropriateLeftRightIndexForPeak(List<float> data, ISearchLeftRightProp prop,
            ref ISearchLeftRightResult result, ref bool targetFound, MTEnum.TransitionEnum transition)
        {
            // Confirms a candidate at StartIndex by walking right, then left, until a pair
            // contains SearchValue between its two samples, inclusive; a step in the transition
            // direction first on either side fails it. With NEGATIVE, data [6, 4, 1, 2, 5],
            // StartIndex 2, SearchValue 3, MinRange 0 and MaxRange 4: going right, (1, 2) neither
            // crosses nor falls and (2, 5) crosses, so RightResult gets indices 3 and 4. Going
            // left, (1, 4) crosses at once, so LeftResult gets indices 1 and 2 and targetFound
            // becomes true.
            try
            {
                bool bRightFound = false;
                bool bLeftFound = false;
                float val = prop.SearchValue;
                int start = prop.StartIndex;
                float strtVal = data[start];
                int stop = prop.MaxRange;
                int strtIndex = 0;
                int stopIndex = 0;
                int minIndex = prop.MinRange;
                // MinRange is clamped at 0 because the left walk reads data[j - 1] down to j =
                // minIndex + 1, which reaches data[minIndex].
                if (minIndex<0)
                {
                    minIndex = 0;
                }
                // The right walk reads data[i + 1] up to data[MaxRange], so MaxRange must be a
                // valid index; running out of range without a crossing leaves bRightFound false
                // and skips the left walk.
                for (int i = start; i < stop; ++i)
                {
                    if ((val <= data[i] && val >= data[i + 1]) ||
                        (val >= data[i] && val <= data[i + 1]))
                    {
                        stopIndex = i + 1;
                        strtIndex = i;
                        bRightFound = true;
                        ISearchResult resultRight = new SearchResult(strtIndex, data[strtIndex], stopIndex, data[stopIndex]);
                        result.RightResult = resultRight;
                        break;
                    }
                    // The crossing test runs first, so a pair that both contains the search value
                    // and moves in the transition direction counts as a crossing.
                    if (SlopeFound(data[i], data[i + 1], transition))
                    {
                        bRightFound = false;
                        break;
                    }

                }
                if (bRightFound)
                {
                    // The left walk only runs after a right crossing and stops above minIndex;
                    // reaching it without a crossing leaves bLeftFound false.
                    for (int j = start; j > minIndex; --j)
                    {
                        if ((val <= data[j] && val >= data[j - 1]) ||
                        (val >= data[j] && val <= data[j - 1]))
                        {
                            stopIndex = j;
                            strtIndex = j - 1;
                            bLeftFound = true;
                            ISearchResult resultLeft = new SearchResult(strtIndex, data[strtIndex],stopIndex,data[stopIndex]);
                            result.LeftResult = resultLeft;
                            break;
                        }
                        if (SlopeFound(data[j], data[j - 1], transition))
                        {
                            // A turn on the left clears bRightFound, so the outcome is false even
                            // though result.RightResult has already been filled in.
                            bRightFound = false;
                            break;
                        }

                    }
                }
                // Both sides must cross for success; result keeps whichever side objects were
                // assigned, whether or not the check passed.
                if (bRightFound && bLeftFound != false)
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
                MtELWrapper.WriteErrorToEventLog("Error in FindAppropriateLeftRightIndex of GraphtypeConversion.cs", ex);
            }
        }
        /// <summary>
        /// Runs a target search on the trace the view is showing: MemoryData in memory-trace mode,
        /// FinalData otherwise. GraphType picks whether the in-phase or the quadrature list is
        /// searched.
        /// </summary>
        internal void GetTargetIndex(int start,int stop,IMarkerTarget targetMarker,ref IMarkerSearchItemCollection items,ref bool foundIt)
        {
            try
            {
                // Holding the current trace's InOutData lock for the whole search runs it
                // exclusively with any other code that locks that same object.
                lock (GetCurrentTrace().InOutData)
                {
                    IFinalData data = this.FinalData;
                    if (ParentTrace.ViewTraceMode == MTEnum.ViewTraceEnum.MEMORY_TRACE)
                        data = this.MemoryData;
                    List<float> inphase = data[MTEnum.FinalDataEnum.INPHASE];
                    List<float> quad = data[MTEnum.FinalDataEnum.QUAD];
                    // Only IMAGINARY, QUAD, PHASE_qp and MinusDeltaAngle search the quadrature
                    // list; every other listed type searches the in-phase list. A GraphType not
                    // listed searches nothing and leaves foundIt as passed in.
                    switch (GraphType)
                    {
                        case MTEnum.GraphTypeEnum.S11S21S12S22:
                        case MTEnum.GraphTypeEnum.REAL:
                        case MTEnum.GraphTypeEnum.PHASE_LIN:
                        case MTEnum.GraphTypeEnum.PHASE_MILLIDEGREE:
                        case MTEnum.GraphTypeEnum.PHASE_RAD:
                        case MTEnum.GraphTypeEnum.PHASE_DEG:
                        case MTEnum.GraphTypeEnum.VmVnDBMag:
                        case MTEnum.GraphTypeEnum.ALPHA_Rp_RpMinus1:
                        case MTEnum.GraphTypeEnum.ALPHAplus1_Rp_RpMinus1:
                        case MTEnum.GraphTypeEnum.BETA_Rp_RpPlus1:
                            FindTargetIndex(inphase, targetMarker, start, stop,ref items, ref foundIt);
                            break;
                        case MTEnum.GraphTypeEnum.IMAGINARY:
                        case MTEnum.GraphTypeEnum.QUAD:
                        case MTEnum.GraphTypeEnum.PHASE_qp:
                        case MTEnum.GraphTypeEnum.MinusDeltaAngle:
                            FindTargetIndex(quad, targetMarker, start, stop, ref items, ref foundIt);
                            break;
                        case MTEnum.GraphTypeEnum.MAG_DB:
                        case MTEnum.GraphTypeEnum.VmVnABSMag:
                        case MTEnum.GraphTypeEnum.N_:
                        case MTEnum.GraphTypeEnum.NDB:
                        case MTEnum.GraphTypeEnum.Rp_RpPlus1:
                        case MTEnum.GraphTypeEnum.Rp_RpMinus1:
                            FindTargetIndex(inphase, targetMarker, start, stop, ref items, ref foundIt);
                            break;
                        case MTEnum.GraphTypeEnum.INPHASE__VOLT:
                        case MTEnum.GraphTypeEnum.POW_WATT_:
                            FindTargetIndex(inphase, targetMarker, start, stop, ref items, ref foundIt);
                            break;
                        case MTEnum.GraphTypeEnum.QUAD__VOLT:
                        case MTEnum.GraphTypeEnum.POW_DBM:
                            FindTargetIndex(inphase, targetMarker, start, stop, ref items, ref foundIt);
                            break;
                        case MTEnum.GraphTypeEnum.SMITH:
                        case MTEnum.GraphTypeEnum.SMITH2:
                        case MTEnum.GraphTypeEnum.POLAR:
                        case MTEnum.GraphTypeEnum.VmVnMAG_DEGREE:
                            FindTargetIndex(inphase, targetMarker, start, stop,ref items, ref foundIt);
                            break;
                        case MTEnum.GraphTypeEnum.POWMag:
                            FindTargetIndex(inphase, targetMarker, start, stop, ref items, ref foundIt);
                            break;
                        case MTEnum.GraphTypeEnum.VmVnDeltaAngle:
                            FindTargetIndex(inphase, targetMarker, start, stop, ref items, ref foundIt);
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetTargetIndex of GraphtypeConversion.cs", ex);
            }
        }
        /// <summary>
        /// Finds peak and valley points
        /// </summary>
        /// <param name="data"></param>
        /// <param name="items"></param>
        /// <param name="targetMkr"></param>
        /// <param name="start"></param>
        /// <param name="stop"></param>
        /// <param name="targetFound"></param>
        internal void FindMultiPeakIndexForBothTransition(List<float> data, ref IMarkerSearchItemCollection items, IMarkerPeakVariable targetMkr,
                    int start, int stop, ref bool targetFound, int maxCount)
        {
            // Collects up to maxCount peaks and valleys. The forward scan treats each index where
            // GetSlope changes to INC or DEC as a turn. A turn reached from INC is tested as a
            // peak, so the curve must fall by Excursion on both sides. Any other turn is tested as
            // a valley, so the curve must rise by Excursion. Slope values other than INC and DEC
            // are ignored and do not update prevSlope.
            try
            {
                bool found = false;
                float excur = targetMkr.Excursion;
                float threshold = targetMkr.Threshold;
                int index = 0;
                int strtIndex = 0;
                MTEnum.SlopeEnum lastSlope = MTEnum.SlopeEnum.INC;
                MTEnum.SlopeEnum prevSlope = MTEnum.SlopeEnum.BOTH;
                int i = start;
                int pkskSearchRange = 0;
                int count = 0;
                
                // FIND_ALL_PEAKS shares the forward scan with FIRST_NEXT_PEAK_AFTER; any other
                // search type adds nothing and sets targetFound false.
                switch (targetMkr.LastSearchType)
                {
                    case MTEnum.MarkerPeakSearchType.FIND_ALL_PEAKS:
                    case MTEnum.MarkerPeakSearchType.FIRST_NEXT_PEAK_AFTER:
                        // Forward turns are confirmed against the whole range, from start on the
                        // left to stop on the right.
                        pkskSearchRange = start;
                        // Seeding prevSlope from the first pair means the slope at start is not
                        // itself a change, and the test below also skips j == start.
                        prevSlope = HelperFunctions.GetSlope(data[start], data[start+1]);
                        for (int j = i; j < stop && count < maxCount; ++j)
                        {//limit
                            lastSlope = HelperFunctions.GetSlope(data[j], data[j + 1]);
                            if (lastSlope != prevSlope)
                            {
                                // Find for only peaks or valleys
                                if (lastSlope == MTEnum.SlopeEnum.INC || lastSlope==MTEnum.SlopeEnum.DEC)
                                {
                                    // Threshold is a lower bound for valleys as well as peaks.
                                    if (data[j] >= threshold && j != start)
                                    {
                                        ISearchLeftRightProp prop = new SearchLeftRightProp();
                                        prop.MinRange = pkskSearchRange;
                                        prop.MaxRange = stop;
                                        prop.StartIndex = j;
                                        ISearchLeftRightResult result = new SearchLeftRightResult();
                                        // We will start by decreasing the value
                                        if (prevSlope == MTEnum.SlopeEnum.INC)
                                        {
                                            // Peak case: data [1, 4, 2], a turn at index 1 and
                                            // Excursion 1 give a search value of 3, which (4, 2)
                                            // crosses on the right and (4, 1) on the left, so the
                                            // POSITIVE check accepts it.
                                            prop.SearchValue = data[j] - excur;
                                            FindAppropriateLeftRightIndexForPeak(data, prop, ref result, ref found,
                                                MTEnum.TransitionEnum.POSITIVE);
                                        }
                                        else
                                        {
                                            // Valley case: the curve must climb Excursion above
                                            // data[j] on both sides without falling first.
                                            prop.SearchValue = data[j] + excur;
                                            FindAppropriateLeftRightIndexForPeak(data, prop, ref result, ref found,
                                                MTEnum.TransitionEnum.NEGATIVE);
                                        }
                                        if (found)
                                        {
                                            ++count;
                                            index = j;
                                            strtIndex = j + 1;
                                            IMarkerSearchItem item = new MarkerSearchItem(index, strtIndex, data[index], data[strtIndex],
                                                targetMkr.Polarity);
                                            item.PeakIndex = j;
                                            item.PeakVal = data[j];
                                            items.SearchItems.Add(item);
                                            // The loop continues from one past the right result's
                                            // MaxIndex; prevSlope is still updated below from the
                                            // slope at the turn.
                                            j = result.RightResult.MaxIndex; //last index of right result
                                        }
                                    }
                                    prevSlope = lastSlope;
                                }
                            }
                        }
                        break;
                    case MTEnum.MarkerPeakSearchType.FIRST_PREV_PEAK_BEFORE:
                        // The backward branch walks left to the first INC pair and then tests only
                        // peaks: each DEC pair at or above Threshold, checked with the POSITIVE
                        // search between stop and pkskSearchRange.
                        i = start;//index is left end point of the region where peak is expected to be found
                        for (; i > stop; --i)
                        {//limit
                            lastSlope = HelperFunctions.GetSlope(data[i], data[i - 1]);
                            if (lastSlope == MTEnum.SlopeEnum.INC)
                                break;
                        }
                        pkskSearchRange = i;
                        for (int j = i; j > stop && count < maxCount; --j)
                        {//limit
                            lastSlope = HelperFunctions.GetSlope(data[j], data[j - 1]);
                            if (lastSlope == MTEnum.SlopeEnum.DEC &&
                                data[j] >= threshold && j != start)
                            {
                                ISearchLeftRightProp prop = new SearchLeftRightProp();
                                prop.MinRange = stop;
                                prop.MaxRange = pkskSearchRange;
                                prop.StartIndex = j;
                                prop.SearchValue = data[j] - excur;
                                ISearchLeftRightResult result = new SearchLeftRightResult();
                                FindAppropriateLeftRightIndexForPeak(data, prop, ref result, ref found, MTEnum.TransitionEnum.POSITIVE);
                                if (found)
                                {
                                    ++count;
                                    index = j;
                                    strtIndex = j + 1;
                                    IMarkerSearchItem item = new MarkerSearchItem(index, strtIndex, data[index], data[strtIndex],
                                        targetMkr.Polarity);
                                    item.PeakIndex = j;
                                    item.PeakVal = data[j];
                                    items.SearchItems.Add(item);
                                    // After a hit the scan jumps to the left result's MinIndex;
                                    // lastSlope is still DEC there, so the skip below runs from
                                    // that index.
                                    j = result.LeftResult.MinIndex;
                                }
                            }

                            // Jump over the run to the next INC pair before the for statement
                            // steps left again.
                            if (lastSlope != MTEnum.SlopeEnum.INC)
                            {
                                int k = j;
                                for (; k > stop; --k)
                                {//limit
                                    lastSlope = HelperFunctions.GetSlope(data[k], data[k - 1]);
                                    if (lastSlope == MTEnum.SlopeEnum.INC)
                                        break;
                                }
                                j = k;
                            }
                        }
                    
                        break;
                }

                // Success is judged by count, not by found, which only reflects the last excursion
                // check.
                if (count > 0)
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
                MtELWrapper.WriteErrorToEventLog("Error in FindMultiTargetIndexForPositiveTransition of GraphtypeConversion.cs",
                    ex);
            }
        }
        /// <summary>
        /// Records crossings of TargetValue in either direction, up to maxCount items, and follows
        /// the curve on from each crossing to note its turning point; FIRST_NEXT and BOTH scan
        /// forward, FIRST_PREV backward. Other search types add nothing and report not found.
        /// </summary>
        internal void FindMultiTargetIndexForBothTransition(List<float>data,ref IMarkerSearchItemCollection items, IMarkerTargetVariable targetMkr,int start,int stop, ref bool targetFound,int maxCount)
        {
            try
            {
                float value = targetMkr.TargetValue;
                int count = 0;
                bool peakfound = false;
                
                switch (targetMkr.LastSearchType)
                {
                    case MTEnum.MarkerTargetSearchType.FIRST_NEXT:
                    case MTEnum.MarkerTargetSearchType.BOTH:
                        for (int i = start; i < stop; ++i)
                        {
                            // An upward crossing is data[i] <= TargetValue <= data[i + 1]. A pair
                            // equal to the target at both ends also meets the downward test below,
                            // so it yields two items and uses two of maxCount.
                            if (count < maxCount && data[i] <= value && data[i + 1] >= value && i != start)
                            {
                                ++count;
                                IMarkerSearchItem item = new MarkerSearchItem();

 							    // MinIndex and MaxIndex name the pair's left and right samples,
 							    // not its smaller and larger values.
 							    item.MaxIndex = i+1;
                                item.MinIndex = i;
                                item.MaxVal = data[i+1];
                                item.MinVal = data[i];
                                item.TransitionType = MTEnum.TransitionEnum.POSITIVE;
                                float peakval = item.MaxVal;
                                int peakidx = item.MaxIndex;
                                // Example: TargetValue 3, data [1, 2, 4, 6, 5, 3], start 0, stop
                                // 5. The pair (2, 4) at i = 1 crosses. The walk starts at index 2,
                                // climbs through 4 and 6, and meets 5 at j = 4, so PeakVal is 6
                                // and PeakIndex is 3.
                                for (int j = item.MaxIndex; j < stop; ++j )
                                {
                                    //Check for a valid peak.
                                    if (data[j]< peakval)
                                    {
                                        peakfound = true;
                                        break;
                                    }
                                    peakval = data[j];
                                    peakidx = j;
                                }
                                if (peakfound)
                                {
                                    //Found a valid peak. Keep note.
                                    item.PeakVal = peakval;
                                    item.PeakIndex = peakidx;
                                }
                                items.SearchItems.Add(item);
                            }
                            // A downward crossing; its walk follows the curve down and stops at
                            // the first rise, so the recorded point is the lowest sample reached
                            // before it.
                            if (count < maxCount && data[i] >= value && data[i + 1] <= value && i != start)
                            {
                                ++count;
                                IMarkerSearchItem item = new MarkerSearchItem();


 							    item.MaxIndex = i+1;
                                item.MinIndex = i;
                                item.MaxVal = data[i + 1];
                                item.MinVal = data[i];
                                item.TransitionType = MTEnum.TransitionEnum.NEGATIVE;
                                float peakval = item.MaxVal;
                                int peakidx = item.MaxIndex;
                                for (int j = item.MaxIndex; j < stop; ++j)
                                {
                                    //Check for a valid peak.
                                    if (data[j] > peakval)
                                    {
                                        peakfound = true;
                                        break;
                                    }
                                    peakval = data[j];
                                    peakidx = j;
                                }
                                if (peakfound)
                                {
                                    //Found a valid peak. Keep note.
                                    item.PeakVal = peakval;
                                    item.PeakIndex = peakidx;
                                }
                                items.SearchItems.Add(item);
                            }
                        }
                        break;
                    case MTEnum.MarkerTargetSearchType.FIRST_PREV:
                        // Walks left from start down to stop inclusive. Each pair is (i - 1, i),
                        // so MinIndex is the left sample, and stop must be at least 1 because
                        // data[i - 1] is read.
                        for (int i = start; i >= stop; --i)
                        {
                            // For a rising crossing, MaxVal and MinVal are taken from the crossing
                            // pair, so peakval starts from the crossing point.
                            if (count < maxCount && data[i] >= value && data[i - 1] <= value && i != start)
                            {
                                ++count;
                                IMarkerSearchItem item = new MarkerSearchItem();

                                item.MaxIndex = i;
                                item.MinIndex = i - 1;
                                item.MaxVal = data[i];
                                item.MinVal = data[i - 1];
                                item.TransitionType = MTEnum.TransitionEnum.POSITIVE;
                                float peakval = item.MaxVal;
                                int peakidx = item.MaxIndex;
                                for (int j = item.MaxIndex; j > stop; --j)
                                {
                                    //Check for a valid peak.
                                    if (data[j] < peakval)
                                    {
                                        peakfound = true;
                                        break;
                                    }
                                    peakval = data[j];
                                    peakidx = j;
                                }
                                if (peakfound)
                                {
                                    //Found a valid peak. Keep note.
                                    item.PeakVal = peakval;
                                    item.PeakIndex = peakidx;
                                }
                                items.SearchItems.Add(item);
                            }
                            // Crossing where the right sample is at or below the target and the
                            // left one at or above it.
                            if (count < maxCount && data[i] <= value && data[i - 1] >= value && i != start)
                            {
                                ++count;
                                IMarkerSearchItem item = new MarkerSearchItem();


                                item.MaxIndex = i;
                                item.MinIndex = i - 1;
                                item.MaxVal = data[i];
                                item.MinVal = data[i - 1];
                                item.TransitionType = MTEnum.TransitionEnum.NEGATIVE;
                                float peakval = item.MaxVal;
                                int peakidx = item.MaxIndex;
                                for (int j = item.MaxIndex; j > stop; --j)
                                {
                                    //Check for a valid peak.
                                    if (data[j] < peakval)
                                    {
                                        peakfound = true;
                                        break;
                                    }
                                    peakval = data[j];
                                    peakidx = j;
                                }
                                if (peakfound)
                                {
                                    //Found a valid peak. Keep note.
                                    item.PeakVal = peakval;
                                    item.PeakIndex = peakidx;
                                }
                                items.SearchItems.Add(item);
                            }
                        }
                        break;
                }
                // targetFound follows count, so any item added in this call sets it true.
                if (count > 0)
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
        /// Finds the first crossing of TargetValue in either direction, forward for FIRST_NEXT and
        /// backward for FIRST_PREV, and adds one item built with the marker's Transition. BOTH
        /// collects every crossing through FindMultiTargetIndexForBothTransition.
        /// </summary>
        private void FindTargetIndexForBothTransition(List<float> data,ref IMarkerSearchItemCollection items, IMarkerTargetVariable targetMkr,int start,int stop, ref bool targetFound)
        {
            try
            {
                bool found = false;
                float value = targetMkr.TargetValue;
                int index = 0;
                int strtIndex = 0;
                switch (targetMkr.LastSearchType)
                {
                    case MTEnum.MarkerTargetSearchType.FIRST_NEXT:
                        for (int i = start; i < stop; ++i)
                        {
                            // The upward and downward tests build identical items, so which one
                            // matches only decides that the pair is found; the pair beginning at
                            // start is never reported.
                            if (!found && data[i] <= value && data[i + 1] >= value && i != start)
                            {
                                found = true;
                                index = i;
                                strtIndex = i + 1;
                                IMarkerSearchItem item = new MarkerSearchItem(index, strtIndex, data[index], data[strtIndex], targetMkr.Transition);
                                items.SearchItems.Add(item);
                                break;
                            }
                            if (!found && data[i] >= value && data[i + 1] <= value && i != start)
                            {
                                found = true;
                                index = i;
                                strtIndex = i + 1;
                                IMarkerSearchItem item = new MarkerSearchItem(index, strtIndex, data[index], data[strtIndex], targetMkr.Transition);
                                items.SearchItems.Add(item);
                                break;
                            }
                        }
                        break;
                    case MTEnum.MarkerTargetSearchType.FIRST_PREV:
                        for (int i = start; i >= stop; --i)
                        {
                            // Backward items still list the left sample (i - 1) first and the
                            // right sample second, the same order as forward items.
                            if (!found && data[i] >= value && data[i - 1] <= value && i != start)
                            {
                                found = true;
                                strtIndex = i;
                                index = i - 1;
                                IMarkerSearchItem item = new MarkerSearchItem(index, strtIndex, data[index], data[strtIndex], targetMkr.Transition);
                                items.SearchItems.Add(item);
                                break;
                            }
                            if (!found && data[i] <= value && data[i - 1] >= value && i != start)
                            {
                                found = true;
                                strtIndex = i;
                                index = i - 1;
                                IMarkerSearchItem item = new MarkerSearchItem(index, strtIndex, data[index], data[strtIndex], targetMkr.Transition);
                                items.SearchItems.Add(item);
                                break;
                            }
                        }
                        break;

                    case MTEnum.MarkerTargetSearchType.BOTH:
                        // stop - start caps the count; the multi search scans forward for BOTH, so
                        // a stop at or below start finds nothing.
                        FindMultiTargetIndexForBothTransition(data, ref items, targetMkr, start, stop, ref found, stop-start);
                        break;

                }
                if (found)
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
        /// The same scan as FindMultiTargetIndexForBothTransition, restricted to upward crossings.
        /// Each item is marked POSITIVE, and going forward its walk follows the rise until the
        /// first lower sample, so PeakVal is the highest point reached.
        /// </summary>
        internal void FindMultiTargetIndexForPositiveTransition(List<float>data,ref IMarkerSearchItemCollection items, IMarkerTargetVariable targetMkr,int start,int stop, ref bool targetFound,int maxCount)
        {
            try
            {
                float value = targetMkr.TargetValue;
                int count = 0;
                bool peakfound = false;

                switch (targetMkr.LastSearchType)
                {
                    case MTEnum.MarkerTargetSearchType.BOTH:
                    case MTEnum.MarkerTargetSearchType.FIRST_NEXT:
                        // Forward pairs read data[i + 1] up to data[stop], so stop must be below
                        // data.Count.
                        for (int i = start; i < stop; ++i)
                        {
                            if (count < maxCount && data[i] <= value && data[i + 1] >= value && i != start)
                            {
                                ++count;
                                IMarkerSearchItem item = new MarkerSearchItem();
                                item.MaxIndex = i + 1;
                                item.MinIndex = i;
                                item.MaxVal = data[i + 1];
                                item.MinVal = data[i];
                                item.TransitionType = MTEnum.TransitionEnum.POSITIVE;
                                float peakval = item.MaxVal;
                                int peakidx = item.MaxIndex;
                                for (int j = item.MaxIndex; j < stop; ++j)
                                {
                                    //Check for a valid peak.
                                    if (data[j] < peakval)
                                    {
                                        peakfound = true;
                                        break;
                                    }
                                    peakval = data[j];
                                    peakidx = j;
                                }
                                if (peakfound)
                                {
                                    //Found a valid peak. Keep note.
                                    item.PeakVal = peakval;
                                    item.PeakIndex = peakidx;
                                }
                                items.SearchItems.Add(item);
                            }
                        }
                        break;
                    case MTEnum.MarkerTargetSearchType.FIRST_PREV:
                        for (int i = start; i >= stop; --i)
                        {
                            // Going left, an upward crossing has data[i - 1] <= TargetValue <=
                            // data[i]; the walk then heads left from i while values do not fall.
                            if (count < maxCount && data[i] >= value && data[i - 1] <= value && i != start)
                            {
                                ++count;
                                IMarkerSearchItem item = new MarkerSearchItem();

                                item.MaxIndex = i;
                                item.MinIndex = i - 1;
                                item.MaxVal = data[i];
                                item.MinVal = data[i - 1];
                                item.TransitionType = MTEnum.TransitionEnum.POSITIVE;
                                float peakval = item.MaxVal;
                                int peakidx = item.MaxIndex;
                                for (int j = item.MaxIndex; j > stop; --j)
                                {
                                    //Check for a valid peak.
                                    if (data[j] < peakval)
                                    {
                                        peakfound = true;
                                        break;
                                    }
                                    peakval = data[j];
                                    peakidx = j;
                                }
                                if (peakfound)
                                {
                                    //Found a valid peak. Keep note.
                                    item.PeakVal = peakval;
                                    item.PeakIndex = peakidx;
                                }
                                items.SearchItems.Add(item);
                            }
                        }
                        break;
                }
                if (count > 0)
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
        /// Finds the first upward crossing of TargetValue after start (FIRST_NEXT) or before it
        /// (FIRST_PREV), or all of them for BOTH. For example, FIRST_NEXT with TargetValue 3, data
        /// [5, 1, 2, 4], start 0 and stop 3: i = 1 gives (1, 2), which does not cross, and i = 2
        /// gives (2, 4), so the item pairs indices 2 and 3.
        /// </summary>
        private void FindTargetIndexForPositiveTransition(List<float> data, ref IMarkerSearchItemCollection items, IMarkerTargetVariable targetMkr, int start, int stop, ref bool targetFound)
        {
            try
            {
                bool found = false;
                float value = targetMkr.TargetValue;
                int index = 0;
                int strtIndex = 0;
                switch (targetMkr.LastSearchType)
                {
                    case MTEnum.MarkerTargetSearchType.FIRST_NEXT:
                        for (int i = start; i < stop; ++i)
                        {
                            if (!found && data[i] <= value && data[i + 1] >= value && i != start)
                            {
                                found = true;
                                index = i;
                                strtIndex = i + 1;
                                IMarkerSearchItem item = new MarkerSearchItem(index, strtIndex, data[index], data[strtIndex], targetMkr.Transition);
                                items.SearchItems.Add(item);
                                break;
                            }
                        }
                        break;
                    case MTEnum.MarkerTargetSearchType.FIRST_PREV:
                        // data[i - 1] is read at i = stop, so stop must be at least 1 for the
                        // backward search.
                        for (int i = start; i >= stop; --i)
                        {
                            if (!found && data[i] >= value && data[i - 1] <= value && i != start)
                            {
                                found = true;
                                strtIndex = i;
                                index = i - 1;
                                IMarkerSearchItem item = new MarkerSearchItem(index, strtIndex, data[index], data[strtIndex], targetMkr.Transition);
                                items.SearchItems.Add(item);
                                break;
                            }
                        }
                        break;
                    case MTEnum.MarkerTargetSearchType.BOTH:
                        FindMultiTargetIndexForPositiveTransition(data, ref items, targetMkr, start, stop, ref found, stop - start);
                        break;
                }
                // targetFound is written on every normal exit; an exception leaves it as passed
                // in.
                if (found)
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
        /// The downward counterpart collects up to maxCount falling crossings and marks each one
        /// NEGATIVE. Going forward, it follows the fall until the first higher sample. Example:
        /// TargetValue 3, data [0, 5, 2, 1, 4, 6], start 0, stop 5. The pair (5, 2) at i = 1
        /// crosses, and the walk passes 2 and 1 and stops at 4, giving PeakVal 1 at index 3.
        /// </summary>
        internal void FindMultiTargetIndexForNegativeTransition(List<float> data, ref IMarkerSearchItemCollection items, IMarkerTargetVariable targetMkr, int start, int stop, ref bool targetFound, int maxCount)
        {
            try
            {
                float value = targetMkr.TargetValue;
                int count = 0;
                bool peakfound = false;

                switch (targetMkr.LastSearchType)
                {
                    case MTEnum.MarkerTargetSearchType.BOTH:
                    case MTEnum.MarkerTargetSearchType.FIRST_NEXT:
                        for (int i = start; i < stop; ++i)
                        {
                            if (count < maxCount && data[i] >= value && data[i + 1] <= value && i != start)
                            {
                                ++count;
                                IMarkerSearchItem item = new MarkerSearchItem();
                                item.MaxIndex = i + 1;
                                item.MinIndex = i;
                                item.MaxVal = data[i + 1];
                                item.MinVal = data[i];
                                item.TransitionType = MTEnum.TransitionEnum.NEGATIVE;
                                float peakval = item.MaxVal;
                                int peakidx = item.MaxIndex;
                                for (int j = item.MaxIndex; j < stop; ++j)
                                {
                                    //Check for a valid peak.
                                    if (data[j] > peakval)
                                    {
                                        peakfound = true;
                                        break;
                                    }
                                    peakval = data[j];
                                    peakidx = j;
                                }
                                if (peakfound)
                                {
                                    //Found a valid peak. Keep note.
                                    item.PeakVal = peakval;
                                    item.PeakIndex = peakidx;
                                }
                                items.SearchItems.Add(item);
                            }
                        }
                        break;
                    case MTEnum.MarkerTargetSearchType.FIRST_PREV:
                        for (int i = start; i >= stop; --i)
                        {
                            // Going left, a falling crossing has data[i] <= TargetValue <= data[i
                            // - 1], with the right sample at or below the target.
                            if (count < maxCount && data[i] <= value && data[i - 1] >= value && i != start)
                            {
                                ++count;
                                IMarkerSearchItem item = new MarkerSearchItem();

                                item.MaxIndex = i;
                                item.MinIndex = i - 1;
                                item.MaxVal = data[i];
                                item.MinVal = data[i - 1];
                                item.TransitionType = MTEnum.TransitionEnum.NEGATIVE;
                                float peakval = item.MaxVal;
                                int peakidx = item.MaxIndex;
                                for (int j = item.MaxIndex; j > stop; --j)
                                {
                                    //Check for a valid peak.
                                    if (data[j] < peakval)
                                    {
                                        peakfound = true;
                                        break;
                                    }
                                    peakval = data[j];
                                    peakidx = j;
                                }
                                if (peakfound)
                                {
                                    //Found a valid peak. Keep note.
                                    item.PeakVal = peakval;
                                    item.PeakIndex = peakidx;
                                }
                                items.SearchItems.Add(item);
                            }
                        }
                        break;
                }
                if (count > 0)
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
    }
}
