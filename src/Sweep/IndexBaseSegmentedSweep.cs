/*
 * Implements a segmented sweep whose visible range is chosen by point indices rather than by
 * frequencies. Segments form a doubly linked chain; each segment's frequencies are filled into a
 * shared list by stepping from its start toward its stop, and each point's position is written
 * into the index and display-index lists. StartIndex and StopIndex clamp requested values to the
 * bounds of the first and last segment, raise change events and trigger a range-change action.
 * RemoveUnneededItemFromFreqIndex then trims the index list to that range. Segment tables are
 * written to and read from XML, and a recall clones the segments, rebuilds the frequency list and
 * then sets stop before start.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Runtime.CompilerServices;

using ObneTec.VNAException;
using ObneTec.MTEnum;

namespace VallaLio.Impl.Sweep
{
    [Serializable]
    internal class IndexBaseSegmentedSweep: 
        SegmentedSweepBase, 
        ObneTec.Sweep.IIndexBasedSegmentedSweep
    {
        /// <summary>
        /// Backing delegate for StartIndexChangedEvent. The StartIndex setter raises it, and so
        /// does RemoveUnneededItemFromFreqIndex when it pulls the start down.
        /// </summary>
        private EventHandler<ObneTec.ThreeParamEventArgs<int>> StartIndexChanged;
        /// <summary>
        /// Backing delegate for StopIndexChangedEvent. The StopIndex setter raises it, and so does
        /// RemoveUnneededItemFromFreqIndex when it pushes the stop up.
        /// </summary>
        private EventHandler<ObneTec.ThreeParamEventArgs<int>> StopIndexChanged;

        public IndexBaseSegmentedSweep(ChannelEnum chanNum, double min, double max, IIApplicationAccessPoint accessPt)
            : base(chanNum, min, max, accessPt)
        {
        }

        protected IndexBaseSegmentedSweep(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // A failure in the base serialization is logged and not rethrown, so the caller
                // gets whatever values were added before the failure.
                base.GetObjectData(info, context);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of IndexBaseSegmentedSweep.cs", ex);
            }
        }

        #region event Members

        public event EventHandler<ObneTec.ThreeParamEventArgs<int>> StartIndexChangedEvent
        {
            // Synchronized accessors lock on this instance, so concurrent subscribe and
            // unsubscribe calls cannot lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.StartIndexChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.StartIndexChanged -= value;
            }
        }

        public event EventHandler<ObneTec.ThreeParamEventArgs<int>> StopIndexChangedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.StopIndexChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.StopIndexChanged -= value;
            }
        }

        #endregion

        public override ObneTec.MTEnum.SegSweepType SegmentedSweepType
        {
            get { return ObneTec.MTEnum.SegSweepType.IndexBasedSegSweep; }
        }

        protected override bool AddSegmentAtEnd(ref FrequencySweepSegment segment, int segNum, int assignNumPoints)
        {
            bool success = true;
            // Reads the segment at position segNum - 1, so segNum must be at least 1 and the list
            // must already hold segNum segments.
            FrequencySweepSegment lastSeg = (FrequencySweepSegment)Segments[segNum - 1];

            // The new segment is numbered segNum + 1 and placed just above the previous stop. For
            // example, a last stop of 1e9 gives a segment from 1e9 + 10 to 1e9 + 20.
            segment = new IndexBasedSweepSegment(this, (uint)(segNum + 1), 
                lastSeg.StopFreq + 10, lastSeg.StopFreq + 20, 
                assignNumPoints, 2,
                lastSeg, this.SysCtrl.NIVNAModel, this.ChannelComponents);

            // Appends the segment to the tail of the linked chain, so the old last segment now
            // points forward to it.
            segment.PrevSegment = lastSeg;
            lastSeg.NextSegment = segment;
            segment.NextSegment = null;

            double tempDb = lastSeg.StopFreq + 10;
            segment.StopFreq = tempDb + 10;
            segment.StartFreq = tempDb;

            return success;
        }

        protected override bool AddInBetweenSeg(ref FrequencySweepSegment segment, int segNum, int assignNumPoints)
        {
            bool success = false;
            segment = new IndexBasedSweepSegment(this, (uint)(segNum + 1), this.SysCtrl.NIVNAModel, this.ChannelComponents);
            FrequencySweepSegment prevSeg = (FrequencySweepSegment)Segments[segNum - 1];
            FrequencySweepSegment nextSeg = (FrequencySweepSegment)Segments[segNum];

            // The inserted segment takes the number segNum and sits between Segments[segNum - 1]
            // and Segments[segNum], so segNum must satisfy 1 <= segNum < Segments.Count.
            segment = new IndexBasedSweepSegment(this, (uint)segNum, prevSeg.StopFreq + 10, 
                prevSeg.StopFreq + 20, assignNumPoints, 2,
                prevSeg, this.SysCtrl.NIVNAModel, this.ChannelComponents);

            segment.PrevSegment = prevSeg;
            segment.NextSegment = nextSeg;

            // Both neighbours are relinked so that forward and backward walks both pass through
            // the new segment.
            prevSeg.NextSegment = segment;
            nextSeg.PrevSegment = segment;

            success = true;
            return success;
        }

        protected override void RemoveUnneededItemFromFreqIndex()
        {
            // The final entry of freqIndex is left out of the searches, and it is rewritten to -1
            // once trimming is done.
            int lastInd = freqIndex.Count - 2;
            int start = startIndex;
            int stop = stopIndex;
            int sliceNum = 0;
            // If the stop lies below the first kept index, it is raised to that index. Otherwise,
            // if the start lies above the last kept index, it is lowered to that index.
            // Subscribers are told about either change.
            if (stop < freqIndex[0])
            {
                stop = stopIndex = freqIndex[0];
                if (StopIndexChanged != null)
                {
                    StopIndexChanged(this, new ObneTec.ThreeParamEventArgs<int>(stop));
                }
            }
            else if( start > freqIndex[lastInd])
            {
                start = startIndex = freqIndex[lastInd];
                if (StartIndexChanged != null)
                {
                    StartIndexChanged(this, new ObneTec.ThreeParamEventArgs<int>(startIndex));
                }
            }
            // Example: freqIndex [0,1,2,3,4,-1] with start 1 and stop 3. The stop search finds 3
            // at i = 3, which gives a slice of 1, and removing index 4 leaves [0,1,2,3,-1]. The
            // start search then finds 1 at i = 1, and removing index 0 leaves [1,2,3,-1].
            if (stop < freqIndex[lastInd])
            {
                for (int i = lastInd; i >= 0; i--)
                {
                    if (freqIndex[i] == stop)
                    {
                        sliceNum = lastInd - i;
                        break;
                    }
                }
            }
            if (sliceNum > 0)
            {
                freqIndex.RemoveRange(lastInd - sliceNum + 1, sliceNum);
            }

            sliceNum = 0;
            if (start > freqIndex[0])
            {
                for (int i = 0; i <= lastInd; i++)
                {
                    if (freqIndex[i] == start)
                    {
                        sliceNum = i;
                        break;
                    }
                }
            }
            if (sliceNum > 0)
            {
                freqIndex.RemoveRange(0, sliceNum);
            }
            freqIndex[(freqIndex.Count - 1)] = -1;

        }

        protected override void CreateInitialSeg(double min, double max, IIApplicationAccessPoint accessPt)
        {
            FrequencySweepSegment newSeg;
            // VNA1010 and VNA1020 keep the requested max. Other models give the first segment a
            // fixed stop of 1e10. In both cases the segment starts with 15 points.
            if(this.SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.VNA1010 ||
                this.SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.VNA1020)
            {
                newSeg = new IndexBasedSweepSegment(this, 1, min, max, 15, 2, SysCtrl.NIVNAModel, accessPt);
            }
            else
            {
                newSeg = new IndexBasedSweepSegment(this, 1, min, 10000000000.0d, 15, 2, SysCtrl.NIVNAModel, accessPt);
            }
            Segments.Add(newSeg); // add the default segment
            TotalNumPoints = Segments[0].NumPoints;
            // The fields are set directly first, so that the setters called below clamp against a
            // valid start and stop.
            startIndex = 0;
            stopIndex = TotalNumPoints - 1;
            startFreq = newSeg.StartFreq;
            stopFreq = newSeg.StopFreq;
            NeedToGenerateFreqList = true;
            this.GenerateSegFreqList();
            // Start is set before stop. The StartIndex setter caps its value at the current
            // stopIndex, which was set to TotalNumPoints - 1 just above.
            StartIndex = FreqIndex[0];
            StopIndex = FreqIndex[TotalNumPoints - 1];
        }


        internal override void CalcIndividualSegIndex(List<int> index, List<int> displayIndex, int freqStartPt, int startPt, 
            ObneTec.Sweep.IFrequencySweepSegment seg)
        {           
            // Fills the positions from freqStartPt up to freqStartPt + NumPoints with their own
            // position. When the segment is on, it also copies those positions into displayIndex
            // starting at startPt. Example: freqStartPt 10, NumPoints 3, startPt 4 gives
            // index[10..12] = 10..12 and displayIndex[4..6] = 10..12.
            int start = freqStartPt;
            int stop = seg.NumPoints + freqStartPt;
            int dispStart = startPt;
            int dispStop = startPt + seg.NumPoints;
            int j = 0;

            start = freqStartPt;
            j = dispStart;
            while (start < stop)
            {
                index[start] = start;
                if (seg.IsOn && j < dispStop)
                {
                    displayIndex[j] = start;
                }
                start++;
                j++;
            }


        }

        internal override void CalcIndividualSegFreq(List<double> list, int startPt, ObneTec.Sweep.IFrequencySweepSegment seg)
        {
            // stepsize can either be a user defined fixed value or a 
            // fixed value that is forced by the change in a different parameter.
            // Trusting the segment object to know what the stepsize should be for 
            // either case
            double max = ((FrequencySweepSegment)seg).ActualStartFreq;
            double min = ((FrequencySweepSegment)seg).ActualStopFreq;
            // The point count comes from NonCwNumPoints, or from CwNumPoints when the segment is
            // in CW mode.
            int count = ((FrequencySweepSegment)seg).NonCwNumPoints;

            if (seg.CwMode)
            {
                count = seg.CwNumPoints;
            }

            // Stepping starts at seg.StartFreq. The value held in max is used only to choose the
            // stepping direction.
            double freqPt = seg.StartFreq;

            int stop = count + startPt;
            int start = startPt;

            if (seg.CwMode)
            {
                // In CW mode, every point of the segment gets the single CW frequency.
                for (int i = startPt; i < stop; i++)
                {
                    list[i] = seg.CwFreq;
                    
                }
                return;
            }

            // When start equals stop, there is nothing to step, so every point repeats the start
            // frequency.
            if (seg.StartFreq == seg.StopFreq)
            {
                for (int i = startPt; i < stop; i++)
                {
                    list[i] = seg.StartFreq;
                }
                return;
            }

            double stepSize = ((FrequencySweepSegment)seg).ActualStepSize;

            // Handles a stop above the start with a non-negative step. The value grows by stepSize
            // until it reaches min, and then holds there. Example: start 1e6, ActualStopFreq 2e6,
            // step 0.5e6, 3 points gives 1e6, 1.5e6, 2e6.
            if (min > max && stepSize >= 0)
            {
                start = startPt;
                while (start < stop)
                {
                    list[start] = freqPt;

                    if (freqPt >= min)
                    {
                        freqPt = min;
                    }
                    else
                    {
                        freqPt += stepSize;
                    }
                    start++;
                }
                list[stop - 1] = min;  // last index always set to stopFreq
            }
            else
            {
                // Handles the other case: the value keeps adding stepSize until it is at or below
                // min, and then holds at min.
                start = startPt;
                while (start < stop)
                {
                    list[start] = freqPt;

                    if (freqPt <= min)
                    {
                        freqPt = min;
                    }
                    else
                    {
                        freqPt += stepSize;
                    }
                    start++;
                }
                list[stop - 1] = min;  // last index always set to stopFreq
            }

        }


        internal override void ComputeNewStartStop()
        {
            int firstPossible = StartIndexOfFirstSeg;
            int lastPossible = StopIndexOfLastSeg;

            // if things have changed so that points over the range
            if (NeedToSetRangeToMax)
            {
                startIndex = firstPossible;
                stopIndex = lastPossible;
                NeedToSetRangeToMax = false;
            }

            // An out-of-range start below the bounds takes the first possible index. An
            // out-of-range start above the bounds takes the entry at totalActiveNumPoints - 1 of
            // fullFreqIndex.
            if (startIndex < firstPossible)
            {
                startIndex = firstPossible;
            }
            else if (startIndex > lastPossible)
            {
                startIndex = fullFreqIndex[totalActiveNumPoints - 1];
            }

            // An out-of-range stop below the bounds takes fullFreqIndex[1]. An out-of-range stop
            // above the bounds takes the last possible index.
            if (stopIndex < firstPossible)
            {
                stopIndex = fullFreqIndex[1];
            }
            else if (stopIndex > lastPossible)
            {
                stopIndex = lastPossible;
            }

        }


        public int StartIndex
        {
            get { return this.startIndex; }
            set
            {
                try
                {
                    int lastPossible = StopIndexOfLastSeg;
                    int firstPossible = StartIndexOfFirstSeg;

                    // The comparison with the current stop comes first, so a start beyond the stop
                    // is capped at the stop. Example: stop 100, upper bound 200, value 150 gives a
                    // start of 100.
                    if (value > stopIndex)
                    {
                        startIndex = stopIndex;
                    }
                    else if (value > lastPossible)
                    {
                        startIndex = lastPossible;
                    }
                    else if (value < firstPossible)
                    {
                        startIndex = firstPossible;
                    }
                    else
                    {
                        startIndex = value;
                    }

                }
                catch (ObneTec.VNAException.VNAArgumentException vaEx)
                {
                    // Argument errors are rethrown. Any other error is only logged, and the
                    // finally block still runs.
                    throw vaEx;
                }
                catch (System.Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in setting startIndex in segmented sweep.", ex);
                }
                finally
                {
                    // This runs in finally, so subscribers and the range-change action are
                    // notified even when the assignment failed or threw.
                    if (StartIndexChanged != null)
                    {
                        StartIndexChanged(this, new ObneTec.ThreeParamEventArgs<int>(startIndex));
                    }
                    this.SetRangeChangeAction();
                }
            }
        }

        public int StopIndex
        {
            get { return this.stopIndex; }
            set
            {
                try
                {
                    int lastPossible = StopIndexOfLastSeg;
                    int firstPossible = StartIndexOfFirstSeg;

                    // The comparison with the current start comes first, so a stop below the start
                    // is raised to the start before the segment bounds are checked.
                    if (value < startIndex)
                    {
                        stopIndex = startIndex;
                    }
                    else if (value > lastPossible)
                    {
                        stopIndex = lastPossible;
                    }
                    else if (value < firstPossible)
                    {
                        stopIndex = firstPossible;
                    }
                    else
                    {
                        stopIndex = value;
                    }


                }
                catch (ObneTec.VNAException.VNAArgumentException vaEx)
                {
                    throw vaEx;
                }
                catch (System.Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in setting StopIndex.", ex);
                }
                finally
                {
                    // This runs in finally, so the event and SetRangeChangeAction fire on every
                    // set, including a set that throws.
                    if (StopIndexChanged != null)
                    {
                        StopIndexChanged(this, new ObneTec.ThreeParamEventArgs<int>(stopIndex));
                    }
                    this.SetRangeChangeAction();
                }
            }
        } // end property StopIndex

        public int StartIndexOfFirstSeg
        {
            // The bounds come from the segments themselves, so there must be at least one segment.
            get { return ((FrequencySweepSegment)this.Segments[0]).StartIndex; }
        }

        public int StartIndexOfFirstActiveSeg
        {
            get { return ((FrequencySweepSegment)this.Segments[GetFirstActiveSeg()]).StartIndex; }
        }

        public int StopIndexOfLastSeg
        {
            get { return ((FrequencySweepSegment)this.Segments[NumSegments - 1]).StopIndex; }
        }

        public int StopIndexOfLastActiveSeg
        {
            get { return ((FrequencySweepSegment)this.Segments[GetLastActiveSeg()]).StopIndex; }
        }

        protected override void GenerateHeader(XmlTextWriter w)
        {
            // Writes the table root and a Display element that records the index range and the
            // displayed point count. Neither element is closed here.
            w.WriteStartElement(SegmentTableRoot);
            w.WriteStartAttribute("SweepType");
            w.WriteValue(SegmentedSweepType.ToString());
            w.WriteEndAttribute();
            w.WriteStartAttribute("TotalSegments");
            w.WriteValue(NumSegments);
            w.WriteEndAttribute();
            w.WriteComment("Note all units are in MKS.");
            w.WriteComment("Point is read-Only and is base on the range");
            w.WriteStartElement("Display");
            w.WriteStartAttribute("StartRange");
            w.WriteValue(this.StartIndex);
            w.WriteEndAttribute();
            w.WriteStartAttribute("StopRange");
            w.WriteValue(this.StopIndex);
            w.WriteEndAttribute();
            w.WriteStartAttribute("Points");
            w.WriteValue(TotalDisplayPoints);
            w.WriteEndAttribute();
        }


        internal override bool ReadXMLFile(XmlTextReader r, IISegSweepSetup setup, ref ObneTec.MTEnum.SegSweepType displayType)
        {
            bool success = true;
            try
            {
                r.ReadToFollowing("Display");

                setup.StartFreq = Convert.ToDouble(r.GetAttribute("StartRange"));
                setup.StopFreq = Convert.ToDouble(r.GetAttribute("StopRange"));

                if (setup.StartFreq > setup.StopFreq)
                {
                    // A reversed range is rejected with an argument exception. That exception is
                    // rethrown, while other failures are logged and return false.
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.OutOfRange, "StartFreq range must be smaller than StopFreq Range.", "GenRange.");
                }
                displayType = ObneTec.MTEnum.SegSweepType.IndexBasedSegSweep;
                ReadSegmentedList(r, setup);
            }
            catch (ObneTec.VNAException.VNAArgumentException vaEx)
            {
                success = false;
                throw vaEx;
            }
            catch (Exception ex)
            {
                success = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadXMLFile of FrequencyBaseSegmentedSweep.", ex);
            }
            return success;
        }


        protected override void FinalizeRecallTable(IISegSweepSetup segSetup)
        {
            // The old segments are removed so that the cloned recall list fully replaces them.
            Segments.Clear();
            int numpoints = 0;
            // The segments are cloned with the instrument model from SysCtrl.RENROTIXModel.
            HelperFunctions.CloneSegmentList(segSetup.Segments, this.Segments, this.SegmentedSweepType, ref numpoints, this,
                this.SysCtrl.RENROTIXModel, this.ChannelComponents); // SegmentedSweepBase is a little more functional than interface
            // The point count produced by the clone drives the frequency list, which is rebuilt
            // before the index setters run and raise their events.
            this.TotalNumPoints = numpoints;
            NeedToGenerateFreqList = true;
            GenerateSegFreqList();

            // Stop is set before start so that the start clamp compares against the recalled stop
            // rather than the old one. The old start is first dropped to the first index so that
            // the stop clamp does not compare against it.
            startIndex = StartIndexOfFirstSeg;
            StopIndex = segSetup.StopIndex;
            StartIndex = segSetup.StartIndex;
        }

        // doesn't change fixed or requested step size
        // just expands the number of points/index to the desired
        // startFreq and stopfreq
        public override void SetRangeToMax()
        {
            // Each setter is called only when its index differs from the full-range bound, which
            // avoids redundant change events and range actions.
            if (startIndex != fullFreqIndex[0])
            {
                StartIndex = fullFreqIndex[0];
            }
            if (stopIndex != fullFreqIndex[this.TotalNumPoints - 1])
            {
                StopIndex = fullFreqIndex[this.TotalNumPoints - 1];
            }

        }

        public int DisplayStartIndex
        {
            // These read the trimmed freqIndex, so they reflect the range that remains after
            // RemoveUnneededItemFromFreqIndex.
            get { return this.freqIndex[0]; }
        }

        public int DisplayStopIndex
        {
            get { return this.freqIndex[TotalDisplayPoints - 1]; }
        }

        internal override bool CheckIFAllowDueToCal()
        {
            bool allow = true;
            // Changes are refused only when a calibration is active and that calibration was made
            // for an index-based segmented sweep.
            if (Calibrator.CalStatus &&
                Calibrator.ExistingCal.CalSweepType == ObneTec.MTEnum.SweepTypeEnum.IndexBaseSegmented)
            {
                allow = false;
            }

            return allow;
        }
        internal override bool CheckIfChannelInSameTypeSweepType()
        {
            bool noChange = false;
            if (this.ChannelComponents.ApplicationConfiguration.ActiveSweepType ==
                ObneTec.MTEnum.SweepTypeEnum.IndexBaseSegmented)
            {
                noChange = true;
            }

            return noChange;
        }

        public override bool CheckIfSweepIsValid(double msStart, double msStop)
        {
            bool success = true;

            try
            {
                // When any frequency lies outside the band from msStart to msStop, the client is
                // shown a temporary error and an argument exception is thrown. Otherwise the
                // method returns true.
                success = HelperFunctions.CheckInRange(FreqList, msStart, msStop);
                if (!success)
                {
                    ChannelComponents.InformClientOfDisplayMessage(chanNum, "Freq range of linear segmented sweep is outside of band equation, not allowed at this time.",
                        ObneTec.MTEnum.DisplayInfoType.TempErrorDisplay);
                    throw new VNAArgumentException(ExceptionEnum.OutOfRange, "Freq range of segmented sweep is outside range of band equation.", "Genrange error.");
                }
            }
            catch (VNAArgumentException vaEx)
            {
                throw vaEx;
            }

            return success;
        }

        protected override bool IsAppropriateType()
        {
            bool isIt = false;
            if (this.ChannelComponents.ApplicationConfiguration.ActiveSweepType ==
            ObneTec.MTEnum.SweepTypeEnum.IndexBaseSegmented)
            {
                isIt = true;
            }

            return isIt;
        }

        internal void GetMaxMinFreqInList(ref double max, ref double min)
        {
            // Both results are seeded with the first entry, and later entries equal to -1 are
            // skipped. Example: [5,-1,3] gives max 5 and min 3. If the first entry is itself -1,
            // min stays -1.
            max = freqList[0];
            min = freqList[0];
            foreach(double val in freqList)
            {
                if(val != -1)
                {
                    if(val > max)
                    {
                        max = val;
                    }
                    if(val < min)
                    {
                        min = val;
                    }
                }
            }

        }

    }
}
