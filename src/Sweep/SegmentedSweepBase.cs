/*
 * Keeps the ordered segments of one channel's segmented sweep and rebuilds from them the point
 * lists freqList, fullFreqIndex and freqIndex. Adds and recalls are limited to 50 segments, to the
 * channel's point budget and to its frequency limits. AddSegmentAt, DeleteSegmentAt and
 * ClearAllSegments() each run the calibration check, drop discrete mode, change Segments and then
 * call InformClientOfChange. That call regenerates the lists, sets action flags on the channel's
 * action object and raises the update events. Recall reads the file into a separate setup, checks
 * it and passes it to FinalizeRecallTable. Derived classes supply segment creation, per-segment
 * list filling, start/stop computation and the XML header and reading.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Collections;

using ObneTec;
using ObneTec.Sweep;
using ObneTec.PostProcessing;
using ObneTec.MTEnum;
using ObneTec.VNAException;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.Validation;

namespace VallaLio.Impl.Sweep
{
    /// <summary>
    /// This class represents the segmented sweep of the VNA system and holds the grunt work
    /// of manipulate and configuring the multi segment sweep type.
    /// </summary>
    internal abstract class SegmentedSweepBase : MTObjectsWithSystemControl, ISegmentedSweep, ISerializable, IDeserializationCallback
    {        
        /// <summary>
        /// RecallSegmentTable skips forward to the first element with this name and reads its
        /// SweepType and TotalSegments attributes from it. A file without this element cannot be
        /// recalled: the attribute read yields null and the recall ends with a logged error.
        /// </summary>
        protected const string SegmentTableRoot = "SegmentedSweepTable";

        protected int totalActiveNumPoints = 15;

        /// <summary>
        /// The following double data members define the start/stop frequencies for
        /// the multi-segment sweep.
        /// </summary>
        private double minFreq = 0.0;
        private double maxFreq = 0.0;

        /// <summary>
        /// Allows segment numbers 1 through 50, the same ceiling that AddSegment and
        /// RecallSegmentTable enforce. It is exposed through SegmentNumValidator, and its setter
        /// can replace it.
        /// </summary>
        private Validator<int> segmentNumValidator = new RangeValidator<int>(new ValidationSpec<int>(1, 50));
        /// <summary>
        /// Sweep order is list order, and after RenumberTheSegment the element at index i carries
        /// SegmentNum i + 1. DeleteSegmentAt and Clear call CreateInitialSeg when they empty the
        /// list. IsDiscrete and FirstSegmentInDiscrete read element 0 without checking the count.
        /// </summary>
        private List<IFrequencySweepSegment> segmentsList;   // List of FrequencySweepSegment


        /// <summary>
        /// The event delegates are marked NonSerialized, so subscriptions are not carried across
        /// serialization. A restored instance starts with no listeners until clients subscribe
        /// again.
        /// </summary>
        [NonSerialized()]
        private EventHandler<ThreeParamEventArgs<int>> totalNumPointsChanged;
        [NonSerialized()]
        private EventHandler<ThreeParamEventArgs<int>> totalDispPoints;
        [NonSerialized()]
        private EventHandler<ThreeParamEventArgs<IFrequencySweepSegment>> segmentUpdated;
        [NonSerialized()]
        private EventHandler updateRange;
        [NonSerialized()]
        private EventHandler updateList;
        [NonSerialized()]
        private EventHandler<ThreeParamEventArgs<bool>> isDiscreteChanged;
        
        /// <summary>
        /// Holds the frequency of every point of every segment, on or off, in segment order. The
        /// generators size it to TotalNumPoints + 1 and write the sentinel -1 into the last slot.
        /// </summary>
        protected List<double> freqList = new List<double>();
        /// <summary>
        /// Holds positions of only the points of segments that are on. It is sized to
        /// TotalActiveSegNumPoints + 1 with -1 in the last slot before
        /// RemoveUnneededItemFromFreqIndex trims it. Example: segments of 3 points (on) and 4
        /// points (off) give seven freqList entries plus -1 at index 7, but only three freqIndex
        /// entries plus -1 at index 3.
        /// </summary>
        protected List<int> freqIndex = new List<int>();
        /// <summary>
        /// Holds an index entry for every point of every segment, parallel to freqList and ending
        /// in the same -1 sentinel. The discrete path of GenerateSegFreqList copies a run of it
        /// into freqIndex.
        /// </summary>
        protected List<int> fullFreqIndex = new List<int>();

        // to be used by DSP
        protected ObneTec.MTEnum.ChannelEnum chanNum;
        /// <summary>
        /// Exposed as Start and Stop. GenerateDiscreteSegFreqList sets them from the first and last
        /// point, GenerateSegFreqList may raise stopFreq, and SetHarmonicSweep tests startFreq
        /// against the step size.
        /// </summary>
        protected double startFreq, stopFreq;
        /// <summary>
        /// These are saved and restored by serialization under the StartIndex and StopIndex keys.
        /// </summary>
        protected int startIndex, stopIndex;
        /// <summary>
        /// Holds the number of displayed points, set to freqIndex.Count - 1 after trimming so the
        /// trailing -1 sentinel is not counted. Writes go through TotalDisplayPoints so that
        /// listeners are told.
        /// </summary>
        private int totalPointsDisplay;
        /// <summary>
        /// Holds the point total over all segments, on or off. AddSegmentAt, DeleteSegmentAt and
        /// AdjustTotalPoints change it by deltas, and the non-discrete GenerateSegFreqList replaces
        /// it with the sum of FreqNumPoints.
        /// </summary>
        private int totalNumPoints;

        /// <summary>
        /// Set true by InformClientOfChange and SetRangeChangeAction and cleared by the
        /// non-discrete path of GenerateSegFreqList. List generation in this class runs whether or
        /// not it is set.
        /// </summary>
        protected bool needToGenerateFreqList = true;
        /// <summary>
        /// Starts true and is set true again whenever InformClientOfChange handles an
        /// UpdateFreqList change while segments exist. Outside code reads and writes it through
        /// NeedToSetRangeToMax.
        /// </summary>
        protected bool needToSetRangeToMax = true;
        /// <summary>
        /// Backing value for IsHarmonicSweep, whose setter copies each change onto the channel's
        /// FrequencySweep.
        /// </summary>
        private bool isHarmonicSweep;

        /// <summary>
        /// Consulted by CheckIfAllowWithCalAndThrowException before add, delete, clear and recall.
        /// A false result makes those operations throw FunctionCallNotAllowed.
        /// </summary>
        internal abstract bool CheckIFAllowDueToCal();
        
        /// <summary>
        /// Picks the point budget returned by MaxPointsAllow: true uses the channel's
        /// MaxPointsAllow, and false uses the calibration-ignoring limit of the concrete Channel.
        /// </summary>
        internal abstract bool CheckIfChannelInSameTypeSweepType();

        /// <summary>
        /// Both fill newSegment through the ref parameter, with assignNumPoints points, for
        /// zero-based position segNum. AddSegmentAt inserts the result into Segments itself and
        /// throws NoRangeError when they return false.
        /// </summary>
        protected abstract bool AddSegmentAtEnd(ref FrequencySweepSegment segment, int segNum, int assignNumPoints);
        protected abstract bool AddInBetweenSeg(ref FrequencySweepSegment segment, int segNum, int assignNumPoints);       



        /// <summary>
        /// Called by SaveSegmentTable right after the file is created and before the SegmentLists
        /// element is opened.
        /// </summary>
        protected abstract void GenerateHeader(XmlTextWriter w);
        /// <summary>
        /// Called by RecallSegmentTable once the root's SweepType and TotalSegments attributes have
        /// passed. It fills setup.Segments, which the caller then checks for count, points and
        /// range. ReadSegmentedList and ReadIndividualSegment are the reading helpers available to
        /// it.
        /// </summary>
        internal abstract bool ReadXMLFile(XmlTextReader r, IISegSweepSetup setup, ref SegSweepType displayType);
        /// <summary>
        /// Receives the recalled setup only after every limit check in RecallSegmentTable has
        /// passed. The base class does not touch the live Segments during recall before this call.
        /// </summary>
        protected abstract void FinalizeRecallTable(IISegSweepSetup segSetup);

        /// <summary>
        /// Together with IsInSegmentedSweep, this decides in InformClientOfChange whether the
        /// change flags reach the channel's action object.
        /// </summary>
        protected abstract bool IsAppropriateType();
        /// <summary>
        /// Called from the base constructor, from Clear, from DeleteSegmentAt when the list becomes
        /// empty, and from CreateInitialSegOnStartUp. The constructor call runs before any derived
        /// constructor body, so an implementation cannot rely on fields those bodies set.
        /// </summary>
        protected abstract void CreateInitialSeg(double min, double max, IIApplicationAccessPoint accessPt);

        /// <summary>
        /// Called once per segment by GenerateSegFreqList, with startPt equal to the sum of
        /// FreqNumPoints of the segments before it.
        /// </summary>
        internal abstract void CalcIndividualSegFreq(List<double> list, int startPt, IFrequencySweepSegment seg);
        /// <summary>
        /// Called by both list generators after the lists are filled and before
        /// RemoveUnneededItemFromFreqIndex. It is also called at the start of the discrete path of
        /// GenerateSegFreqList.
        /// </summary>
        internal abstract void ComputeNewStartStop();
        /// <summary>
        /// freqStartPt is the segment's offset into the full lists. startPt is its offset into
        /// displayIndex, which only advances over segments that are on.
        /// </summary>
        internal abstract void CalcIndividualSegIndex(List<int> index, List<int> displayIndex, 
            int freqStartPt, int startPt, IFrequencySweepSegment seg);
        /// <summary>
        /// Runs after the sentinels are written; the display point count is taken from
        /// freqIndex.Count - 1 right after it.
        /// </summary>
        protected abstract void RemoveUnneededItemFromFreqIndex();
        

        public abstract void SetRangeToMax();
        /// <summary>
        /// CheckSweepAllowWithMS calls this before its own point-budget check.
        /// </summary>
        public abstract bool CheckIfSweepIsValid(double start, double stop);
        #region SerializableCode

        /// <summary>
        /// We need a protected constructor, since ISerializable will ultimately
        /// call a protected constructor for SchemaBaseObj.
        /// </summary>
        protected SegmentedSweepBase(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads stop at the first failing key. The outer catch logs the error and leaves any
            // later fields at their initial values; for the three lists these are the empty lists
            // from the field initializers.
            try
            {                
                this.segmentsList = (List<IFrequencySweepSegment>)info.GetValue("SegmentsList", typeof(List<IFrequencySweepSegment>));
                this.startFreq = info.GetDouble("StartFreq");
                this.stopFreq = info.GetDouble("StopFreq");
                this.startIndex = info.GetInt32("StartIndex");
                this.stopIndex = info.GetInt32("StopIndex");

                // The inner block swallows its own failures, and GetInt32 and GetBoolean throw
                // when a name is absent. A stream without TotalDisplayPoints or IsListSaved
                // therefore still restores the segments and the range.
                try
                {
                    this.totalPointsDisplay = info.GetInt32("TotalDisplayPoints");
                    // GetObjectData writes true here only when the sweep was in discrete mode. In
                    // other modes GenerateSegFreqList can rebuild the lists from the segments.
                    bool isSaved = info.GetBoolean("IsListSaved");
                    if (isSaved)
                    {
                        this.freqIndex = (List<int>)info.GetValue("FreqIndexList", typeof(List<int>));
                        this.freqList = (List<double>)info.GetValue("FreqList", typeof(List<double>));
                        this.fullFreqIndex = (List<int>)info.GetValue("FullFreqIndexList", typeof(List<int>));
                    }
                }
                catch (Exception ee)
                {

                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of SegmentedSweepBase.", e);
            }
        }

        /// <summary>
        /// segmentsList is created before CreateInitialSeg runs, so Segments is non-null when the
        /// derived implementation is called. The base class receives the access point's system
        /// control.
        /// </summary>
        public SegmentedSweepBase(
            ObneTec.MTEnum.ChannelEnum chanNum, double min, double max, 
            IIApplicationAccessPoint accessPt)
            : base(accessPt.SysControl)
        {
            this.segmentsList = new List<IFrequencySweepSegment>();
            this.chanNum = chanNum;
            this.minFreq = min;
            this.maxFreq = max;
            CreateInitialSeg(min, max, accessPt);
        }

        /// <summary>
        /// Writes the same keys the serialization constructor reads. Failures are caught and
        /// dropped, including those from the base call.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("SegmentsList", this.segmentsList);

                info.AddValue("StartFreq", startFreq);
                info.AddValue("StopFreq", stopFreq);
                info.AddValue("StartIndex", startIndex);
                info.AddValue("StopIndex", stopIndex);
                try
                {
                    info.AddValue("TotalDisplayPoints", totalPointsDisplay);
                    // IsDiscrete reads Segments[0]. The point lists are stored only in discrete
                    // mode, where they come from a supplied list rather than from the segments.
                    if (IsDiscrete)
                    {
                        info.AddValue("FreqIndexList", freqIndex);
                        info.AddValue("FreqList", freqList);
                        info.AddValue("FullFreqIndexList", fullFreqIndex);
                        info.AddValue("IsListSaved", true);
                    }
                    else
                    {
                        info.AddValue("IsListSaved", false);
                    }
                }
                catch (Exception ee) { }
            }
            catch (Exception e) { }
        }        

        /// <summary>
        /// Empty: nothing is rebuilt once the object graph is complete. Lists that were not saved
        /// stay empty until the next generation.
        /// </summary>
        public void OnDeserialization(object sender)
        {
        }
        #endregion
        #region Frequncy Validation
        internal Validator<int> SegmentNumValidator
        {
            get { return this.segmentNumValidator; }
            set { this.segmentNumValidator = value; }
        }

        /// <summary>
        /// These properties return and replace the live list objects that the generators write
        /// into, not copies. A replaced list is resized through ActionHelper on the next
        /// generation.
        /// </summary>
        public List<double> FreqList
        {
            get { return freqList; }
            set { freqList = value; }
        }

        public List<int> FullFreqIndex
        {
            get { return fullFreqIndex; }
            set { fullFreqIndex = value; }
        }

        public List<int> FreqIndex
        {
            get { return freqIndex; }
            set { freqIndex = value; }
        }

        /// <summary>
        /// The getter returns the channel's MinFreqAllow, not the field the setter writes. A value
        /// set here is therefore not what a later get returns.
        /// </summary>
        internal double MinFreq 
        {
            get { return this.WorkingChan.MinFreqAllow; }
            set { this.minFreq = value; }
        }

        /// <summary>
        /// Like MinFreq, this reads the channel's MaxFreqAllow. ValidateMaxFreqReached measures its
        /// margin of 10 against this value.
        /// </summary>
        internal double MaxFreq
        {
            get { return this.WorkingChan.MaxFreqAllow; }
            set { this.maxFreq = value; }
        }
         #endregion

        #region Segmented Sweep Properties
        /// <summary>
        /// Null when there is no system control, during initialization, or when no channel actions
        /// exist yet. ChannelComponents and SetRangeChangeAction test for null and then do nothing.
        /// </summary>
        internal IIActionClass ActionClass
        {
            get
            {
                if (SysCtrl == null)
                {
                    return null;
                }
                if (SysCtrl.InitializationPhase || SysCtrl.ActionCollectionInstance.ChannelActionsList.Count == 0)
                {
                    return null;
                }
                return SysCtrl.ActionCollectionInstance[chanNum].TrActionObj;
            }
        }

        /// <summary>
        /// Null whenever ActionClass is null. During initialization, Clear, DeleteSegmentAt and
        /// CreateInitialSegOnStartUp therefore pass null to CreateInitialSeg, and
        /// IsInSegmentedSweep reports false.
        /// </summary>
        internal IIApplicationAccessPoint ChannelComponents
        {
            get
            {
                if (ActionClass == null)
                {
                    return null;
                }
                return ActionClass.ChannelComponents;
            }
        }

        /// <summary>
        /// Returns the live list. Outside code that inserts or removes through it bypasses the
        /// point total, renumbering and neighbour linking that AddSegmentAt and DeleteSegmentAt
        /// perform.
        /// </summary>
        public List<IFrequencySweepSegment> Segments { get { return this.segmentsList; } }

        /// <summary>
        /// Frequency-based by default. ReadIndividualSegment uses it to choose the segment class
        /// and whether to apply range checks. RecallSegmentTable compares the file's SweepType
        /// attribute with its name.
        /// </summary>
        public virtual SegSweepType SegmentedSweepType { get { return SegSweepType.FreqBasedSS; } }

        /// <summary>
        /// Indexes zero-based by casting key to int, so SegmentNum 1 is this[0]. A key of any other
        /// boxed type throws InvalidCastException.
        /// </summary>
        public IFrequencySweepSegment this[object key]
        {
            get { return Segments[(int)key]; }
            set { Segments[(int)key] = value; }
        }

        /// <summary>
        /// Casts SysConfig to the concrete SystemConfiguration, which supplies the source low and
        /// high frequencies for new initial segments.
        /// </summary>
        protected SystemConfiguration SysConfigObj
        {
            get { return (SystemConfiguration)SysConfig; }
        }
        #endregion
        #region Enumeration
        /// <summary>
        /// Replaces the whole table with one initial segment spanning the source's low to high
        /// frequency. It makes no calibration check and raises nothing; callers wrap it with the
        /// check and, in ClearAllSegments, with the notification.
        /// </summary>
        private void Clear()
        {
            Segments.Clear();
            CreateInitialSeg(SysConfigObj.GetLowSrcFreq(), SysConfigObj.GetHighSrcFreq(), ChannelComponents);
        }

        /// <summary>
        /// Enumerates the live list, so adding or deleting segments during a foreach over this
        /// sweep throws InvalidOperationException from List&lt;T&gt;.
        /// </summary>
        public IEnumerator<IFrequencySweepSegment> GetEnumerator()
        {
            return Segments.GetEnumerator();
        }
        #endregion

        #region Proeprties
        public double Start
        {
            get { return startFreq; }
        }

        public double Stop
        {
            get { return stopFreq; }
        }

        /// <summary>
        /// Returns the index of the first segment that is on, or Segments.Count when none is; for
        /// [off, on, on] it returns 1.
        /// </summary>
        protected int GetFirstActiveSeg()
        {
            int first;
            first = 0;
            for (; first < Segments.Count; first++)
            {
                if (Segments[first].IsOn) break;
            }
            return first;
        }

        /// <summary>
        /// Mirrors GetFirstActiveSeg from the end, returning -1 when no segment is on; for [on, on,
        /// off] it returns 1.
        /// </summary>
        protected int GetLastActiveSeg()
        {
            int last;
            last = Segments.Count - 1;
            for (; last >= 0; last--)
            {
                if (Segments[last].IsOn) break;
            }
            return last;
        }

        /// <summary>
        /// DeleteSegmentAt uses this count to refuse removing the last segment that is on.
        /// </summary>
        internal int NumActiveSegments()
        {
            int numOfActive = 0;
            for (int i = 0; i < Segments.Count; i++)
            {
                if (Segments[i].IsOn)
                {
                    numOfActive++;
                }
            }
            return numOfActive;
        }
        #endregion

        /// <summary>
        /// Looked up again from chanNum on every access, so it follows the channel collection as it
        /// currently stands.
        /// </summary>
        protected IChannel WorkingChan
        {
            get { return this.SysCtrl.ChannelCollection[this.chanNum]; }
        }

        /// <summary>
        /// The cast in the else branch requires the channel object to be the concrete Channel
        /// class, or it throws InvalidCastException.
        /// </summary>
        internal int MaxPointsAllow
        {
            get
            {
                if (CheckIfChannelInSameTypeSweepType())
                {
                    return this.WorkingChan.MaxPointsAllow;
                }
                else
                {
                    return ((Channel)(this.WorkingChan)).MaxPointsAllowIgnoringCal;
                }
            }
        }

        #region actions

        /// <summary>
        /// This function is to check max point allow.
        /// </summary>
        /// <returns>true if max point is reached</returns>
        private bool IsMaxPointReached()
        {
            // Equality counts as reached. With MaxPointsAllow 1001 and 1001 points in use,
            // AddSegmentAt refuses, while 1000 points still lets one more point in.
            if ((this.TotalNumPoints >= MaxPointsAllow))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// segNum is the zero-based insert position, and the segment before it must stop more than
        /// 10 below MaxFreq. Position 0 has no predecessor and is always accepted. With MaxFreq
        /// 6000 and the previous stop at 5995, the insert is refused.
        /// </summary>
        private bool ValidateMaxFreqReached(int segNum)
        {
            if (segNum != 0)
            {
                if (this.Segments[segNum - 1].StopFreq >= (MaxFreq - 10.0))
                {
                    return false;
                }
            }
            return true;
        }

        protected IRFCalibrator Calibrator
        {
            get { return ChannelComponents.TrCalibrator; }
        }

        /// <summary>
        /// Adds a new segment after the last segment.
        /// </summary>
        public IFrequencySweepSegment AddSegment()
        {
            // Appends by asking AddSegmentAt for position NumSegments + 1, and the 50-segment
            // check is an exact equality. VNAArgumentException passes to the caller, while any
            // other exception is logged and null is returned.
            IFrequencySweepSegment toReturn = null;
            try
            {
                if (NumSegments == 50)
                {
                    // Can Not EXCEED 50 segments
                    throw new VNAArgumentException(ExceptionEnum.FunctionCallNotAllowed, "Cannot Exceed 50 segments.", "Not Allowed.");
                }
                uint segNum = (uint)(NumSegments + 1);
                toReturn = AddSegmentAt(segNum);
                return toReturn;
            }
            catch (VNAArgumentException noGood)
            {
                throw noGood;
            }
            catch (System.Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in AddSegment()", e);
            }
            return toReturn;
        }

        internal void ThrowNotAllowWithCalException()
        { 
            // cannot perform operation in continual cal
            throw new VNAArgumentException(ExceptionEnum.FunctionCallNotAllowed, "Not Allow with Cal On.", "Not Allowed.");
        }

        /// <summary>
        /// Raises SegmentUpdatedEvent with null event args before testing calibration. Handlers
        /// must accept null args, and they see the event even when the operation is then refused.
        /// </summary>
        internal void CheckIfAllowWithCalAndThrowException()
        {
            if (segmentUpdated != null && (NumSegments != 0))
            {
                this.segmentUpdated(this, null);
            }
            if (!CheckIFAllowDueToCal())
            {
                ThrowNotAllowWithCalException();
            }
        }

        /// <summary>
        /// Takes a one-based segNum. With four segments, 3 inserts at index 2 and pushes the old
        /// third segment to fourth, while 5 appends. Checks run in this order: calibration,
        /// discrete mode off, range, point budget, frequency headroom; only then is the derived
        /// class asked to build the segment.
        /// </summary>
        public IFrequencySweepSegment AddSegmentAt(uint segNum)
        {
            FrequencySweepSegment newSegment = null;
            int numOfSegmentBefore = (int)segNum - 1;
            int parameterSegNum = 1;
            bool isAllow = true;
            // Accepts zero-based positions 0 to Count + 1; the tighter test against Count + 1
            // below rejects skipping past the end.
            Validator<int> addSegNumValidator = new RangeValidator<int>(new ValidationSpec<int>(0, (Segments.Count + 1)));
            try
            {
                // check if it's OK to add
                // not allowed if cal running is on
                this.CheckIfAllowWithCalAndThrowException();

                // adding segments
                SetIsDiscreteMode(false);
                // test to see if there is a too big or small a number
                // this may be needed if called from more than one thread.
                // everything comes in as a uint so cannot be negative
                addSegNumValidator.Validate(numOfSegmentBefore, ref parameterSegNum);
                // Validate was given parameterSegNum by ref, and every later step uses that value
                // as the insert position. With four segments, segNum 6 is refused here because it
                // would leave a gap.
                if (segNum > Segments.Count + 1)
                {
                    // Not allow for UI
                    throw new VNAArgumentException(ExceptionEnum.FunctionCallNotAllowed, "Cannot skip in between segments.", "Not Allowed.");
                }
                if (IsMaxPointReached())
                {
                    isAllow = false;
                }

                if (!isAllow)
                {
                    throw new VNAArgumentException(
                        ExceptionEnum.FunctionCallNotAllowed,
                        "Maximum number of allowable points reached.", "Segmented Sweep");
                }

                isAllow = ValidateMaxFreqReached(numOfSegmentBefore);
                if (!isAllow)
                {
                    throw new VNAArgumentException(
                        ExceptionEnum.FunctionCallNotAllowed,
                        "Adding new segment will exceed maximum frequency range", "Segmented Sweep");
                }

                // Each new segment gets two points by default, cut to what the budget leaves. With
                // MaxPointsAllow 1001 and 1000 points used, the segment gets 1. IsMaxPointReached
                // has already refused a full budget, so the result is at least 1.
                int assignNumPoints = 2;
                if ((this.TotalNumPoints + assignNumPoints) > this.MaxPointsAllow)
                {
                    assignNumPoints = this.MaxPointsAllow - this.TotalNumPoints;
                }

                // Position 0, or any position before the last existing segment, goes to
                // AddInBetweenSeg, and a position equal to NumSegments goes to AddSegmentAtEnd.
                // With four segments, positions 0 to 3 insert between and 4 appends. With no
                // segments, position 0 goes to AddInBetweenSeg.
                bool isAdded = false;
                //Inserting a segment
                if ((parameterSegNum == 0) || (parameterSegNum < NumSegments))
                {
                    isAdded = AddInBetweenSeg(ref newSegment, parameterSegNum, assignNumPoints);
                }
                else
                {
                    // Last segment
                    isAdded = AddSegmentAtEnd(ref newSegment, parameterSegNum, assignNumPoints);
                }

                if (isAdded)
                {
                    // The total is raised, and its event fired, before the insert. Both happen
                    // only after the derived class reported success, so a refused segment leaves
                    // the list and the total unchanged.
                    this.TotalNumPoints += assignNumPoints;
                    Segments.Insert(parameterSegNum, (IFrequencySweepSegment)newSegment);
                }
                else
                {
                    throw new VNAArgumentException(ExceptionEnum.NoRangeError, "Cannot add segment, does not fall within correct range.", "GenRange");
                }

                // Renumbers every segment so that SegmentNum again equals index + 1 after the
                // shift.
                RenumberTheSegment();

                // allList is true, so listeners get UpdateAllListEvent rather than a per-segment
                // event. The flags mark the frequency list for rebuilding and resending, stop and
                // start the sweep, and clear and reconfigure the data buffers.
                InformClientOfChange(newSegment, true,
                    ActionBitField.Flag.UpdateFreqList | ActionBitField.Flag.SendFreqList | ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep |
                    ActionBitField.Flag.SendSegSweepConfig | ActionBitField.Flag.SendFreqIndex | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer |
                ActionBitField.Flag.ResetAvgCount | ActionBitField.Flag.UpdateRcvrFreqList, true);

                return newSegment;
            }
            catch (VNAArgumentException noGood)
            {
                throw noGood;
            }
            catch (System.Exception nooo)
            {
                throw nooo;
            }
            
        }

        
        /// <summary>
        /// Renumber all the segment after add or deletion, so that it remain sync with postion in the list.
        /// </summary>
        protected void RenumberTheSegment()
        {
            // Numbers the segments from 1 in list order. Each element is cast to
            // FrequencySweepSegment, so the list must hold only that class or classes derived from
            // it.
            uint idx;
            idx = 1;
            foreach (IFrequencySweepSegment seg in Segments)
            {
                ((FrequencySweepSegment)seg).SegmentNum = idx;
                idx++;
            }
        }

        
        /// <summary>
        /// Sums FreqNumPoints over all segments, on or off. ComputeActiveSegNumPoints instead sums
        /// NumPoints of the segments that are on.
        /// </summary>
        private int GetTotalNumPoints(List<IFrequencySweepSegment> list)
        {
            int num = 0;
            foreach (IFrequencySweepSegment seg in list)
            {
                num += seg.FreqNumPoints;
            }
            return num;
        }

        /// <summary>
        /// With more than one segment, this removes the last one through DeleteSegmentAt. With a
        /// single segment, it runs the calibration check and replaces the table with a fresh
        /// initial segment through Clear.
        /// </summary>
        public void DeleteSegment()
        {
            try
            {
                if (NumSegments > 1)
                {
                    DeleteSegmentAt((uint)NumSegments);
                }
                else
                {
                    this.CheckIfAllowWithCalAndThrowException();

                    SetIsDiscreteMode(false);
                    Clear();
                }
               
            }
            catch (VNAArgumentException throwUp)
            {
                throw throwUp;
            }
        }

        
        /// <summary>
        /// Takes a one-based segNum. The last segment that is on cannot be removed, but an off
        /// segment can, even the only one left, after which a new initial segment is created.
        /// </summary>
        public void DeleteSegmentAt(uint segNum)
        {
            int parameterSegNum = 1;
            int removeSegNum = (int)segNum - 1;
            bool isSuccess = true;
            if (NumActiveSegments() == 1 && Segments[removeSegNum].IsOn)
            {
                throw new VNAArgumentException(ExceptionEnum.FunctionCallNotAllowed, "Must have one active segment", "Not Allowed.");
            }
            // Accepts zero-based indexes 0 to Count - 1.
            Validator<int> delSegNumValidator = new RangeValidator<int>(new ValidationSpec<int>(0, Segments.Count - 1));
            try
            {
                this.CheckIfAllowWithCalAndThrowException();

                SetIsDiscreteMode(false);
                //This is to check the segNum is in range, and return the good SegNum.
                //There was a prob of removeSegNum being -ve, but that's resolved now by using
                //parameter of parameterSegNum. This is to make sure the removeSegNum
                // is not calculated every time it calls the Delete_At functions.
                delSegNumValidator.Validate(removeSegNum, ref parameterSegNum);
            }
            catch (VNAArgumentException caught)
            {
                isSuccess = false;
                throw caught;
            }
            finally
            {
                // Runs after success and after a VNAArgumentException alike. The catch clears
                // isSuccess before rethrowing, so removal happens only after a passed check whose
                // validated index equals the requested one.
                if (removeSegNum == parameterSegNum)
                {
                    // Extract Params
                    if (isSuccess)
                    {
                        // The point total drops by the removed segment's NumPoints, read before
                        // the segment leaves the list.
                        this.TotalNumPoints -= Segments[removeSegNum].NumPoints;
                        FrequencySweepSegment removedSeg = (FrequencySweepSegment)Segments[removeSegNum];
                        // schonefeld and narita are the removed segment's neighbours, taken before
                        // RemoveAt so that they can be linked to each other.
                        FrequencySweepSegment schonefeld = removedSeg.PrevSegment;
                        FrequencySweepSegment narita = removedSeg.NextSegment;
                        Segments.RemoveAt(removeSegNum);
                        int count = Segments.Count;
                        // count is the size after removal. Removing index 0 clears the new first
                        // segment's PrevSegment, removing index count (the old last) clears the
                        // new last segment's NextSegment, and anything else links schonefeld and
                        // narita. With five segments, removing index 2 links old indexes 1 and 3,
                        // and removing index 4 takes the last-segment branch.
                        if (count > 0)
                        {
                            if (removeSegNum == 0)
                            {
                                FrequencySweepSegment first = (FrequencySweepSegment)Segments[0];
                                first.PrevSegment = null;
                            }
                            else
                                if (removeSegNum == count)
                                {
                                    int last = count - 1;
                                    FrequencySweepSegment lastSeg = (FrequencySweepSegment)Segments[last];
                                    lastSeg.NextSegment = null;
                                }
                                else
                                {
                                    schonefeld.NextSegment = narita;
                                    narita.PrevSegment = schonefeld;
                                }
                        }
                        else
                        {
                            // Reached only when the single remaining segment was off; the table is
                            // refilled so that it is not left empty.
                            CreateInitialSeg(
                                SysConfigObj.GetLowSrcFreq(),
                                SysConfigObj.GetHighSrcFreq(),
                                ChannelComponents);
                        }

                        // Renumbers after the shift so SegmentNum follows position before
                        // listeners are told.
                        RenumberTheSegment();


                        InformClientOfChange(null, true,
                                    ActionBitField.Flag.UpdateFreqList | ActionBitField.Flag.SendFreqList | ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep |
                                    ActionBitField.Flag.SendSegSweepConfig | ActionBitField.Flag.SendFreqIndex | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer |
                        ActionBitField.Flag.ResetAvgCount | ActionBitField.Flag.UpdateRcvrFreqList, true);

                    }
                }
            }
        }

        #endregion
        
        #region Properties
        public int NumSegments { get { return Segments.Count; } }
        /// <summary>
        /// Set only inside this class; each set raises TotalDisplayPointEvent with the channel
        /// number and ActionClass.AppName.
        /// </summary>
        public int TotalDisplayPoints 
        {
            get { return this.totalPointsDisplay; }
            internal set
            {
                this.totalPointsDisplay = value;
                if (this.totalDispPoints != null)
                {
                    this.totalDispPoints(this, new ThreeParamEventArgs<int>
                        (this.totalPointsDisplay, this.chanNum, ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// The setter has no range check; each set raises TotalNumPointEvent carrying
        /// ActionClass.ChannelNumber and AppName.
        /// </summary>
        public int TotalNumPoints
        {
            get { return this.totalNumPoints; }
            set
            {
                this.totalNumPoints = value;
                if (this.totalNumPointsChanged != null)
                {
                    this.totalNumPointsChanged(this, new ThreeParamEventArgs<int>(value, ActionClass.ChannelNumber, ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Recomputed from the segments on each read, so a loop that tests it walks all segments
        /// every time.
        /// </summary>
        public int TotalActiveSegNumPoints
        {
            get { return this.ComputeActiveSegNumPoints(); }
        }
        #endregion

        #region More actions
        /// <summary>
        /// This function will remove all segments and create an initial segment
        /// So that there is always at least one segment.
        /// </summary>
        public void ClearAllSegments()
        {
            try
            {
                // The calibration check comes first, then discrete mode is switched off while
                // segment 0 still exists. Only then is the table replaced and clients told with
                // the full flag set.
                this.CheckIfAllowWithCalAndThrowException();

                SetIsDiscreteMode(false);
                Clear();
                InformClientOfChange(null, true,
                    ActionBitField.Flag.UpdateFreqList | ActionBitField.Flag.SendFreqList | ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep |
                    ActionBitField.Flag.SendSegSweepConfig | ActionBitField.Flag.SendFreqIndex | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer |
                ActionBitField.Flag.ResetAvgCount | ActionBitField.Flag.UpdateRcvrFreqList, true);
            }
            catch (VNAArgumentException noGood)
            {
                throw noGood;
            }
        }

        /// <summary>
        /// Lets the caller skip the calibration check. Unlike ClearAllSegments() it does not reset
        /// discrete mode, so IsDiscrete afterwards reflects whatever CreateInitialSeg gave the new
        /// first segment.
        /// </summary>
        public void ClearAllSegments(bool check)
        {
            try
            {
                if (check)
                {
                    this.CheckIfAllowWithCalAndThrowException();
                }
                
                Clear();
                InformClientOfChange(null, true,
                    ActionBitField.Flag.UpdateFreqList | ActionBitField.Flag.SendFreqList | ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep |
                    ActionBitField.Flag.SendSegSweepConfig | ActionBitField.Flag.SendFreqIndex | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer |
                ActionBitField.Flag.ResetAvgCount | ActionBitField.Flag.UpdateRcvrFreqList, true);
            }
            catch (VNAArgumentException noGood)
            {
                throw noGood;
            }
        }

        #region Save/recall  
        /// <summary>
        /// Writes one Segment element with a Num attribute, plus child elements whose names
        /// ReadIndividualSegment matches. Exceptions are logged and true is still returned.
        /// </summary>
        protected virtual bool WriteIndividualSegment(XmlTextWriter w, IFrequencySweepSegment seg)
        {
            bool toReturn = true;
            try
            {

                w.WriteStartElement("Segment");

                w.WriteStartAttribute("Num");
                w.WriteValue(seg.SegmentNum);
                w.WriteEndAttribute();

                XMLHelper.WriteXMLElementBoolean("IsActive", seg.IsOn, w);
                XMLHelper.WriteXMLElementDouble("Start", seg.StartFreq, w);
                XMLHelper.WriteXMLElementDouble("Stop", seg.StopFreq, w);
                XMLHelper.WriteXMLElementInt("AveragingFactor", seg.AveragingFactor, w);
                XMLHelper.WriteXMLElementDouble("IFBW", seg.SegmentIFBW, w);
                XMLHelper.WriteXMLElementInt("FreqNumPoints", seg.FreqNumPoints, w);
                XMLHelper.WriteXMLElementInt("CwNumPoints", seg.CwNumPoints, w);
                XMLHelper.WriteXMLElementBoolean("IsInCw", seg.CwMode, w);
                XMLHelper.WriteXMLElementDouble("CwFreq", seg.CwFreq, w);
                XMLHelper.WriteXMLElementString("VariableSpanType", seg.VariableSpanType.ToString(), w);

                w.WriteComment("Power Level");
                // Power is written for each port from First through Second, as Port1SrcPwr and
                // Port2SrcPwr, the names ReadIndividualSegment reads.
                for (PortNumberEnum i = PortNumberEnum.First; i <= PortNumberEnum.Second; i++)
                {
                    XMLHelper.WriteXMLElementDouble("Port" + ((int)i + 1) + "SrcPwr", seg.PowerCollections[i].SrcPower , w);
                }
                w.WriteEndElement();
            }
            catch (Exception ee)
            {
                MtELWrapper.WriteErrorToEventLog("Error when parsing FreqTable", ee);
            }
            return toReturn;
        }

        /// <summary>
        /// Save Current Table to a File.
        /// </summary>
        public bool SaveSegmentTable(string pathName)
        {
            // Returns false after a logged error, but VNASystemException is rethrown instead. Once
            // the writer has been created, the finally block closes it on every path.
            bool toReturn = true;
            XmlTextWriter w = null;
            try
            {
                w = XMLHelper.CreateXMLFile(pathName);
                GenerateHeader(w);
                // Segments are written inside SegmentLists in list order. Recall takes their
                // numbers from this order, not from the Num attribute.
                w.WriteStartElement("SegmentLists");
                foreach (IFrequencySweepSegment seg in Segments)
                {
                    WriteIndividualSegment(w, seg);
                }
                w.WriteEndElement();
                w.WriteEndDocument();
                w.Flush();
            }
            catch ( VNAException.VNASystemException boom)
            {
                toReturn = false;
                throw boom;
            }
            catch (Exception oops)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SaveSegmentTable.", oops);
                toReturn = false;
            }
            finally
            {
                if (w != null)
                {
                    w.Close();
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Reads one Segment whose start tag is current and appends it to setup.Segments. The Num
        /// attribute is ignored: the new segment's number is one more than the count already read,
        /// so the third Segment in a file becomes 3.
        /// </summary>
        private bool ReadIndividualSegment(XmlTextReader r, IISegSweepSetup setup)
        {
            bool toReturn = true;
            string lastReadField = "";
            bool segmentRead = false;
            int startNumOfSeg = setup.Segments.Count;
            int currentSegNum = startNumOfSeg + 1;
            try
            {
                List<IFrequencySweepSegment> segments = setup.Segments;
                // Values missing from the file keep what the blank segment was built with,
                // including the system's default source power.
                IFrequencySweepSegment toSave = new BlankFrequencySweepSegment((uint)currentSegNum, 2,
                    SysConfig.DfltSrcPower, SysConfig.MinSrcPower, SysConfig.MaxSrcPower);
                IFrequencySweepSegment seg = null;
                // Each child is read with a ReadElementContentAs call, which also consumes the
                // child's end tag. The first EndElement the loop meets is therefore taken as the
                // end of the Segment, and unknown element names are passed over.
                while (!segmentRead)
                {
                    r.Read();
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                lastReadField = r.Name;
                                switch (lastReadField)
                                {
                                    case "IsActive":
                                        {
                                            toSave.IsOn = r.ReadElementContentAsBoolean();
                                            break;
                                        }
                                    case "Start":
                                        {
                                            toSave.StartFreq = r.ReadElementContentAsDouble();
                                            break;
                                        }
                                    case "Stop":
                                        {
                                            toSave.StopFreq = r.ReadElementContentAsDouble();
                                            break;
                                        }
                                    case "AveragingFactor":
                                        {
                                            toSave.AveragingFactor = r.ReadElementContentAsInt();
                                            break;
                                        }
                                    case "IFBW":
                                        {
                                            toSave.SegmentIFBW = r.ReadElementContentAsDouble();
                                            break;
                                        }
                                    case "FreqNumPoints":
                                        {
                                            ((BlankFrequencySweepSegment)toSave).FreqNumPoints = r.ReadElementContentAsInt();
                                            break;
                                        }
                                    case "CwNumPoints":
                                        {
                                            ((BlankFrequencySweepSegment)toSave).CwNumPoints = r.ReadElementContentAsInt();
                                            break;
                                        }
                                    case "IsInCw":
                                        {
                                            toSave.CwMode = r.ReadElementContentAsBoolean();
                                            break;
                                        }
                                    case "CwFreq":
                                        {
                                            toSave.CwFreq = r.ReadElementContentAsDouble();
                                            break;
                                        }
                                    case "Port1SrcPwr":
                                        {
                                            // Power is parsed as a float, and only the two port
                                            // names written by WriteIndividualSegment are
                                            // recognized.
                                            toSave.PowerCollections[PortNumberEnum.First].SrcPower = r.ReadElementContentAsFloat();
                                            break;
                                        }
                                    case "Port2SrcPwr":
                                        {
                                            toSave.PowerCollections[PortNumberEnum.Second].SrcPower = r.ReadElementContentAsFloat();
                                            break;
                                        }
                                    case "VariableSpanType":
                                        {
                                            string sweepType = r.ReadElementContentAsString();
                                            // Only the exact name of CwPointWidth selects that
                                            // span type; any other text becomes PointFreqSpan.
                                            if (sweepType.CompareTo(VariableSpanTypeEnum.CwPointWidth.ToString()) == 0)
                                            {
                                                toSave.VariableSpanType = VariableSpanTypeEnum.CwPointWidth;
                                            }
                                            else
                                            {
                                                // default is PointFreqSpan
                                                toSave.VariableSpanType = VariableSpanTypeEnum.PointFreqSpan;
                                            }
                                            break;
                                        }
                                    default:
                                        break;
                                }
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                segmentRead = true;
                                break;
                            }
                    }
                }
                // Only frequency-based tables get range checks. A segment whose start exceeds its
                // stop is refused, and any segment after the first must not stop below the
                // previous one. With a previous stop of 2000 and this stop of 1500, the recall
                // aborts.
                if (this.SegmentedSweepType == SegSweepType.FreqBasedSS)
                {
                    if (toSave.StartFreq > toSave.StopFreq)
                    {
                        toReturn = false;
                        throw new VNAArgumentException(ExceptionEnum.NoRangeError, "Freq Range of Segment " + currentSegNum.ToString() + " is invalid.", "GenRange");
                    }
                    else if (((currentSegNum - 1) > 0) && (toSave.StopFreq < segments[startNumOfSeg - 1].StopFreq))
                    {
                        throw new VNAArgumentException(ExceptionEnum.NoRangeError, "Frequency of " + currentSegNum.ToString() + " Overlapped the previous frequency.", "GenRange");
                    }
                    // The blank segment is turned into the class that matches this sweep type.
                    // Appending to setup.Segments leaves the live table alone.
                    seg = new FrequencyBaseSweepSegment((BlankFrequencySweepSegment)toSave, 2, SysConfig.MinSrcPower, SysConfig.MaxSrcPower, SysCtrl.NIVNAModel, ChannelComponents);                
                }
                else
                {
                    seg = new IndexBasedSweepSegment((BlankFrequencySweepSegment)toSave, 2, SysConfig.MinSrcPower, SysConfig.MaxSrcPower, SysCtrl.NIVNAModel, ChannelComponents);
                }
                segments.Add(seg);

            }
            catch (VNAArgumentException noRange)
            {
                // A VNAArgumentException is rethrown and aborts the recall. Other errors are
                // logged and the segment is dropped; ReadSegmentedList ignores the false result
                // and carries on.
                toReturn = false;
                throw noRange;
            }
            catch (Exception e)
            {
                toReturn = false;
                MtELWrapper.WriteErrorToEventLog("Error in readindividual segment.", e);
            }
            return toReturn;
        }


        /// <summary>
        /// Skips to SegmentLists and reads Segment children until an end tag at that level. It
        /// returns false if the document ends first, which also happens when SegmentLists is
        /// missing, because ReadToFollowing then leaves the reader at the end of the file.
        /// </summary>
        protected bool ReadSegmentedList(XmlTextReader r, IISegSweepSetup setup)
        {
            bool toReturn = true;

            r.ReadToFollowing("SegmentLists");
            bool doneReading = false;
            string lastReadField = "";
            while (!doneReading)
            {
                if (!r.Read())
                {
                    toReturn = false;
                    break;
                }
                switch (r.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            lastReadField = r.Name;
                            switch (lastReadField)
                            {
                                case "Segment":
                                    {
                                        ReadIndividualSegment(r, setup);
                                        break;
                                    }
                            }
                            break;
                        }
                    // ReadIndividualSegment consumes each Segment up to its end tag, so the first
                    // EndElement seen here closes SegmentLists.
                    case XmlNodeType.EndElement:
                        {
                            doneReading = true;
                            break;
                        }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Open up and read In a Freq table
        /// </summary>
        public virtual bool RecallSegmentTable(string pathName)        
        {
            bool toReturn = true;
            // The file is read into this separate setup. The live table changes only through
            // FinalizeRecallTable, after every check has passed.
            IISegSweepSetup setup = new SegSweepSetup(this.SegmentedSweepType);
            // may be able to dispose of setup here!
            bool isRightFile = true;
            string strSweepType;
            SegSweepType fileDisplay = SegSweepType.Error_No_Seg_Sweep;
            int expectedNumOfSeg;
           
            try
            {
                this.CheckIfAllowWithCalAndThrowException();
                using (XmlTextReader r = new XmlTextReader(pathName))
                {
                    // Setting XmlResolver to null stops the reader from resolving external
                    // resources such as DTDs.
                    r.XmlResolver = null;
                    // read everthing down to freqlistdatafile
                    r.ReadToFollowing(SegmentTableRoot);
                    // If the root or the attribute is missing, GetAttribute returns null and
                    // CompareTo throws NullReferenceException. The general catch logs it and the
                    // method returns false.
                    strSweepType = r.GetAttribute("SweepType");
                    if (strSweepType.CompareTo(this.SegmentedSweepType.ToString()) != 0)
                    {
                        isRightFile = false;
                        throw new VNAArgumentException(ExceptionEnum.FileFormatError, "File not valid for this sweep.", "Invalid File.");
                    }
                    // Convert.ToInt32 turns a missing attribute (null) into 0, so a file without
                    // TotalSegments is refused the same way as one declaring zero.
                    expectedNumOfSeg = Convert.ToInt32(r.GetAttribute("TotalSegments"));
                    if (expectedNumOfSeg == 0)
                    {
                        toReturn = false;
                        isRightFile = false;
                        throw new VNAArgumentException(ExceptionEnum.FileFormatError, "Number of segment cannot be 0.", "Invalid File.");
                    }
                                       
                    ReadXMLFile(r, setup, ref fileDisplay);
                    // The checks run in order. The table may hold at most 50 segments, and the
                    // total FreqNumPoints of all segments, on or off, must fit within
                    // MaxPointsAllow. The first start must not fall below, and the last stop must
                    // not exceed, the channel's limits. With MaxPointsAllow 1001, segments of 500,
                    // 400 and 200 points are refused even if one of them is off.
                    if (setup.Segments.Count > 50)
                    {
                        throw new VNAArgumentException(ExceptionEnum.FunctionCallNotAllowed, "Cannot exceed max of 50 segments.", "Not Allowed.");
                    }
                    if (GetTotalNumPoints(setup.Segments) > this.MaxPointsAllow)
                    {
                        throw new VNAArgumentException(ExceptionEnum.FunctionCallNotAllowed, "Cannot exceed max points allowed.", "Not Allowed.");
                    }
                    if (setup.Segments.Count > 0)
                    {
                        if (setup.Segments[0].StartFreq < this.WorkingChan.MinFreqAllow)
                        {
                            throw new VNAArgumentException(ExceptionEnum.FileFormatError, "Freq range in file is out of bound of current system range.", "Genrange error.");
                        }

                        if (setup.Segments[setup.Segments.Count - 1].StopFreq > this.WorkingChan.MaxFreqAllow)
                        {
                            throw new VNAArgumentException(ExceptionEnum.FileFormatError, "Freq range in file is out of bound of current system range.", "Genrange error.");
                        }
                    }
                    FinalizeRecallTable(setup);
                    // Sends the full flag set so that the lists are rebuilt from the recalled
                    // segments.
                    InformClientOfChange(null, true,
                        ActionBitField.Flag.UpdateFreqList | ActionBitField.Flag.SendFreqList | ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep |
                        ActionBitField.Flag.SendSegSweepConfig | ActionBitField.Flag.SendFreqIndex | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer |
                    ActionBitField.Flag.ResetAvgCount | ActionBitField.Flag.UpdateRcvrFreqList, true);
                }
            }
            catch (VNAArgumentException throwUp)
            {
                throw throwUp;
            }
            catch (Exception cantFindFile)
            {
                toReturn = false;
                MtELWrapper.WriteErrorToEventLog("Error in recalling Segmented Sweep.", cantFindFile);
            }
            return toReturn;
        }
        #endregion
        #region internals
        /// <summary>
        /// True for the frequency segmented sweep and for the flex sweep; false when channel
        /// components are not available.
        /// </summary>
        private bool IsInSegmentedSweep()
        {
            bool toReturn = false;
            if (ChannelComponents == null)
            {
                return false;
            }
            if (ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.FREQ_SEGMENTED ||
                ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.FlexSweep)
            {
                toReturn = true;
            }
            return toReturn;
        }

        /// <summary>
        /// The steps run in this order: range-reset flag, list regeneration and harmonic decision,
        /// hardware action flags, events. With informDSP false, regeneration and action flags are
        /// skipped, but NeedToSetRangeToMax is still set and the events are still raised.
        /// </summary>
        internal void InformClientOfChange(IFrequencySweepSegment segment, bool informDSP, ActionBitField.Flag flag, bool allList)
        {
            ActionBitField update = new ActionBitField(flag);
            if ( (NumSegments != 0) && (update.AnyOn(ActionBitField.Flag.UpdateFreqList)))
            {
                NeedToSetRangeToMax = true;
            }

            if (informDSP)
            {
                if (update.AnyOn(ActionBitField.Flag.UpdateFreqList))
                {
                    NeedToGenerateFreqList = true;
                    // Generation runs first because SetHarmonicSweep reads TotalNumPoints and
                    // startFreq, which the non-discrete path refreshes.
                    GenerateSegFreqList();
                    if (ChannelComponents != null && ChannelComponents.ApplicationConfiguration != null &&
                        ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.FREQ_SEGMENTED)
                    {
                        SetHarmonicSweep();
                    }
                }
                
                // Hardware actions are raised only when the channel is in a frequency-based segmented
                // or flex (index-based segmented) sweep and the subclass accepts the type.
                if (IsInSegmentedSweep() && IsAppropriateType())
                {
                    // IsInSegmentedSweep returned true only with a non-null ChannelComponents, and
                    // that in turn needs a non-null ActionClass at that moment.
                    ActionClass.ActionFlag.SetOn(flag);
                    ActionClass.SettingChanges();
                }
            }
            // allList chooses between UpdateAllListEvent with null args and SegmentUpdatedEvent
            // carrying the segment; neither fires on an empty table.
            if (allList)
            {
                // send the whole segment list up to the client
                if ((updateList != null) && (NumSegments != 0))
                {
                    updateList(this, null);
                }
            }
            else
            {
                if ((segmentUpdated != null) && (NumSegments != 0))
                {
                    segmentUpdated(this, new ThreeParamEventArgs<IFrequencySweepSegment>(segment, chanNum, ActionClass.AppName));
                }
            }

        }

        /// <summary>
        /// Sets IsHarmonicSweep true only when every condition holds. Every non-CW segment must
        /// have the same step, and each segment must start exactly one step after the previous one
        /// stops. startFreq must be a whole multiple of the step, and the first segment's start
        /// divided by the step must be below 10 or below 2% of the total points.
        /// </summary>
        public void SetHarmonicSweep()
        {
            double hStepSize = 0.0;
            if (IsAllStepSizeSame(ref hStepSize))
            {
                if (IfSegmentInterfaceOK(hStepSize))
                {
                    double startStopFreq = this.getSegStartFreq(this.Segments[0]);
                    double stepSize = hStepSize;
                    int totalNumPoints = TotalNumPoints;
                    // IEEERemainder returns 0 for an exact multiple and NaN for a step of 0, so a
                    // zero step always ends in false. With step 1 and both startFreq and the first
                    // start at 5, the remainder is 0 and the quotient 5 is below 10, so the sweep
                    // is harmonic. A first start of 1000 with 500 points gives a quotient of 1000,
                    // which is not below 10, so it is not.
                    double mod = System.Math.IEEERemainder(this.startFreq, stepSize);
                    if (mod == 0.0)
                    {
                        double quotient = (startStopFreq / stepSize);
                        // seems to be if segment is less than
                        // some percentage then use Stop band
                        // protection. ( <10, <2% of total).
                        if (quotient < 10 || quotient < (0.02 * totalNumPoints))
                        {
                            this.IsHarmonicSweep = true;
                        }
                        else
                        {
                            this.IsHarmonicSweep = false;
                        }
                    }
                    else
                    {
                        this.IsHarmonicSweep = false;
                    }
                }
                else
                {
                    this.IsHarmonicSweep = false;
                }
            }
            else
            {
                this.IsHarmonicSweep = false;
            }           
        }

        /// <summary>
        /// Takes the first non-CW segment's step as the reference and fails on any non-CW segment
        /// whose step differs; CW segments are skipped. A single segment fails only if it is CW,
        /// and an empty table fails. A table of only CW segments passes, with hStepSize left at 0.
        /// </summary>
        private bool IsAllStepSizeSame(ref double hStepSize)
        {
            bool ALLSame = true;
            if (Segments.Count == 1)
            {
                // If CW then we need to invalidate
                // since there aren't enough segments to
                // force a stop band protection.
                if (Segments[0].CwMode)
                {
                    ALLSame = false;
                }
                else
                {
                    hStepSize = Segments[0].StepSize;
                }
            }
            else if (Segments.Count > 1)
            {
                for (int i = 0; i < Segments.Count; i++)
                {
                    if (!Segments[i].CwMode)
                    {
                        hStepSize = Segments[i].StepSize;
                        break;
                    }
                }
                for (int i = 0; i < Segments.Count; i++)
                {
                    if ((!Segments[i].CwMode) && (Segments[i].StepSize != hStepSize))
                    {
                        ALLSame = false;
                        break;
                    }
                }                
            }
            else
            {
                ALLSame = false;
            }
            return ALLSame;
        }

        /// <summary>
        /// Checks with exact double equality that each segment's start equals the previous stop
        /// plus one step, where CW segments use CwFreq for both ends. A stop of 10 and a next start
        /// of 11 pass with step 1, while a shared point (start 10) fails. One segment passes; none
        /// fails.
        /// </summary>
        private bool IfSegmentInterfaceOK(double hStepSize)
        {
            bool OK = true;
            if (Segments.Count > 1)
            {
                for (int i = 1; i < Segments.Count; i++)
                {
                    if ((this.getSegStopFreq(Segments[i-1]) + hStepSize) != this.getSegStartFreq(Segments[i]))
                    {
                        OK = false;
                        break;
                    }
                }
            }
            else if (Segments.Count == 1)
            {
                OK = true;
            }
            else
            {
                OK = false;
            }
            return OK;
        }

        /// <summary>
        /// Here and in getSegStopFreq, a CW segment is represented by CwFreq at both ends.
        /// </summary>
        private double getSegStartFreq(IFrequencySweepSegment segment)
        {
            if (segment.CwMode)
            {
                return segment.CwFreq;
            }
            else
            {
                return segment.StartFreq;
            }
        }

        private double getSegStopFreq(IFrequencySweepSegment segment)
        {
            if (segment.CwMode)
            {
                return segment.CwFreq;
            }
            else
            {
                return segment.StopFreq;
            }
        }


        /// <summary>
        /// Applies a signed change to the total through the setter, so TotalNumPointEvent fires.
        /// </summary>
        internal void AdjustTotalPoints(int point)
        {
            this.TotalNumPoints += point;
        }

        /// <summary>
        /// Adds the initial segment without clearing the list first, unlike Clear.
        /// </summary>
        protected virtual void CreateInitialSegOnStartUp()
        {
            CreateInitialSeg(SysConfigObj.GetLowSrcFreq(),SysConfigObj.GetHighSrcFreq(), ChannelComponents);        
        }

        /// <summary>
        /// This is to compute the active num of points only.
        /// If it is seg mode, it need to ignore the inactive segment before 
        /// this.
        /// </summary>
        /// <returns>active num of freq points</returns>
        internal int ComputeActiveSegNumPoints()
        {
            // Sums NumPoints of every segment that is on, wherever it sits in the list: [on 10,
            // off 20, on 5] gives 15.
            int firstSegNumPt = 0;
            for (int i = 0; i < Segments.Count; i++ )
            {
                if (Segments[i].IsOn)
                {
                    firstSegNumPt += Segments[i].NumPoints;
                }
            }
            return firstSegNumPt;
        }

        
        /// <summary>
        /// Acts only in discrete mode with a non-empty frequency list. Each of this object's three
        /// lists is sized to the count of its counterpart and the index lists are reinitialized.
        /// Each pair is then handed to ActionHelper.CopyList.
        /// </summary>
        internal virtual void SetListOnBootup(List<int> freqIndex1, List<int> fullFreqIndex1, List<double> freqList1)
        {
            if (FirstSegmentInDiscrete && freqList1.Count > 0)
            {
                ActionHelper.ComputeNewFreqListSize(freqList1.Count, this.freqList);
                ActionHelper.ComputeNewFreqIndexListSize(freqIndex1.Count, true, freqIndex);
                ActionHelper.ReinitializeList(freqIndex);
                ActionHelper.ComputeNewFreqIndexListSize(fullFreqIndex1.Count, true, fullFreqIndex);
                ActionHelper.ReinitializeList(fullFreqIndex);
                ActionHelper.CopyList(freqIndex, freqIndex1);
                ActionHelper.CopyList(fullFreqIndex, fullFreqIndex1);
                ActionHelper.CopyList(freqList, freqList1);
            }
        }

        /// <summary>
        /// The discrete flag on segment 0 chooses between two paths. The discrete path keeps the
        /// stored lists and selects a new window of them, while the other path rebuilds all three
        /// lists from the segments.
        /// </summary>
        internal virtual void GenerateSegFreqList()
        {
            if (FirstSegmentInDiscrete)
            {
                // may be able to shortcut processing here
                // if this is called on bootup then avoid go
                if (!SysCtrl.InitializationPhase)
                {
                    // This is skipped during initialization. After the new start and stop are
                    // computed, the stored points found for them by FindClosestValue bound the
                    // window, and segment 0 gets the window's size: start point 3 and end point 7
                    // give 5 points.
                    ComputeNewStartStop();
                    int startPoint;
                    int endPoint;
                    startPoint = ActionHelper.FindClosestValue(startFreq, false, false, this.freqList, fullFreqIndex);
                    endPoint = ActionHelper.FindClosestValue(stopFreq, false, false, this.freqList, fullFreqIndex);
                    // When both ends land on one point and there are two points in total, the
                    // window is forced to the first two points.
                    if ((startPoint == endPoint) && (TotalNumPoints == 2))
                    {
                        // single segment case
                        startPoint = 0;
                        endPoint = 1;
                    }
                    int numPoints = endPoint - startPoint + 1;
                    ((FrequencySweepSegment)Segments[0]).SetFreqNumPoints(numPoints);

                    int fullFreqIdx = startPoint;
                    
                    
                    // freqIndex is sized from the active point count read after segment 0's count
                    // was set. It is then filled from fullFreqIndex starting at the window's first
                    // point.
                    ActionHelper.ComputeNewFreqIndexListSize(TotalActiveSegNumPoints + 1, true, this.freqIndex);


                    ActionHelper.ReinitializeList(freqIndex);
                    for (int i = 0; i < TotalActiveSegNumPoints; i ++)
                    {
                        this.freqIndex[i] = fullFreqIndex[fullFreqIdx];
                        fullFreqIdx++;
                    }

                    RemoveUnneededItemFromFreqIndex();

                    this.TotalDisplayPoints = freqIndex.Count - 1;

                    if (updateRange != null)
                    {
                        updateRange(this, null);
                    }
                }
            }
            else
            {
                if (NeedToGenerateFreqList)
                {
                    NeedToGenerateFreqList = false;
                }

                // The total is recomputed from FreqNumPoints of all segments, which fires
                // TotalNumPointEvent. The three lists are then sized one past their counts to hold
                // the -1 sentinel.
                TotalNumPoints = GetTotalNumPoints(this.Segments);
                int currentPoint = 0;
                int tot = 0;
                
                try
                {
                    currentPoint = 0;
                    tot = 0;

                    ActionHelper.ComputeNewFreqListSize(TotalNumPoints + 1, this.freqList);

                    ActionHelper.ComputeNewFreqIndexListSize(TotalActiveSegNumPoints + 1, true, this.freqIndex);
                    ActionHelper.ReinitializeList(freqIndex);

                    ActionHelper.ComputeNewFreqIndexListSize(TotalNumPoints + 1, true, this.fullFreqIndex);
                    ActionHelper.ReinitializeList(fullFreqIndex);

                    // currentPoint advances over every segment, so off segments still take slots
                    // in freqList and fullFreqIndex. tot advances only over segments that are on,
                    // so freqIndex holds active points only. Segments of 3 (on), 4 (off) and 2
                    // (on) start at full offsets 0, 3 and 7, and at active offsets 0, 3 and 3.
                    for (int i = 0; i < Segments.Count; i++)
                    {                        
                        CalcIndividualSegFreq(freqList, currentPoint, Segments[i]);
                        CalcIndividualSegIndex(fullFreqIndex, freqIndex, currentPoint, tot, Segments[i]);
                        currentPoint += Segments[i].FreqNumPoints;
                        //generate freqIndex
                        if (Segments[i].IsOn)
                            tot += Segments[i].NumPoints;
                    }
                    // Sentinels go into the last slot of each list before start and stop are
                    // computed and freqIndex is trimmed.
                    freqList[TotalNumPoints] = -1;
                    fullFreqIndex[TotalNumPoints] = -1;
                    freqIndex[TotalActiveSegNumPoints] = -1;

                    ComputeNewStartStop();
                    RemoveUnneededItemFromFreqIndex();

                    // With exactly two points in total, stopFreq is raised to the freqList entry
                    // at the trimmed freqIndex length minus one when that entry is higher.
                    if ((totalNumPoints == 2) && (stopFreq < freqList[freqIndex.Count - 1]))
                    {
                        stopFreq = freqList[freqIndex.Count - 1];
                    }

                    // The display count excludes the sentinel. UpdateRangeEvent fires only when
                    // generation gets this far; an exception goes to the catch below and is
                    // logged.
                    this.TotalDisplayPoints = freqIndex.Count - 1;

                    if (updateRange != null)
                    {
                        updateRange(this, null);
                    }
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in Generating Seg FreqList.", e);
                }
            }
            
        }

        /// <summary>
        /// Turn on all the defined segments for end user.
        /// </summary>
        public void TurnOnAllDefineSegments()
        {
            // Only flips IsOn; the point lists are not regenerated and no event is raised until
            // InformClientOfChange runs.
            foreach (IFrequencySweepSegment seg in this.segmentsList)
            {
                seg.IsOn = true;
            }
        }

        /// <summary>
        /// Turn off all the defined segments for end user, but first segment.
        /// </summary>
        public void TurnOffAllDefineSegmentsExceptFirst()
        {
            // Keyed on SegmentNum, so it depends on the numbering from RenumberTheSegment; like
            // TurnOnAllDefineSegments, it leaves the lists and events alone.
            foreach (IFrequencySweepSegment seg in this.segmentsList)
            {
                if (seg.SegmentNum == 1)
                {
                    seg.IsOn = true;
                }
                else
                {
                    seg.IsOn = false;
                }
            }
        }

        protected void SendUpdateRangeEvent()
        {
            if (updateRange != null)
            {
                updateRange(this, null);
            }
        }

        /// <summary>
        /// Does nothing while ActionClass is null. Otherwise it marks the list for regeneration,
        /// sets SegSweepFreqAction, resets the DSP sync state and finally calls SettingChanges.
        /// </summary>
        protected void SetRangeChangeAction()
        {
            if (ActionClass != null)
            {
                NeedToGenerateFreqList = true;
                ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SegSweepFreqAction);
                ActionClass.ResetChannelInSyncWithDSP();
                ActionClass.SettingChanges();
            }
        }

        #endregion

        #region Discrete Case
        /// <summary>
        /// This function is to keep track of discrestet mode is entered or not
        /// </summary>
        /// <param name="val">true to enter discrete mode else false</param>
        internal void SetIsDiscreteMode(bool val)
        {
            // Edits call this with false before changing the table. Any change through
            // AddSegmentAt, DeleteSegmentAt, DeleteSegment or ClearAllSegments() therefore leaves
            // discrete mode.
            this.FirstSegmentInDiscrete = val;
        }

        /// <summary>
        /// Discrete mode is stored on segment 0, so once the first segment is replaced or removed
        /// the reported mode is that of the new first segment. The setter casts segment 0 to
        /// FrequencySweepSegment and raises IsDiscreteChangedEvent even when the value does not
        /// change.
        /// </summary>
        private bool FirstSegmentInDiscrete
        {
            get { return this.Segments[0].IsDiscrete; }
            set 
            {
                ((FrequencySweepSegment)this.Segments[0]).IsDiscrete = value;
                if (isDiscreteChanged != null)
                {
                    isDiscreteChanged(this, 
                    new ThreeParamEventArgs<bool>(value, this.chanNum, ActionClass.AppName));
                }
           }         
        }

        /// <summary>
        /// Sizes the lists from the current TotalNumPoints, then copies each entry of newlist that
        /// is not -1 to the same position, using that position as its index in both index lists.
        /// With four points and newlist [1, 2, 3, 4, -1], freqList becomes 1 to 4 and both index
        /// lists become 0 to 3. Start and stop are first set to 1 and 4, before ComputeNewStartStop
        /// runs.
        /// </summary>
        internal void GenerateDiscreteSegFreqList(List<double> newlist)
        {
            try
            {
                ActionHelper.ComputeNewFreqListSize(TotalNumPoints + 1, this.freqList);

                ActionHelper.ComputeNewFreqIndexListSize(TotalActiveSegNumPoints + 1, true, this.freqIndex);
                ActionHelper.ReinitializeList(freqIndex);

                ActionHelper.ComputeNewFreqIndexListSize(TotalNumPoints + 1, true, this.fullFreqIndex);
                ActionHelper.ReinitializeList(fullFreqIndex);                

                for (int i = 0; i < newlist.Count; i++)
                {
                    if (newlist[i] != -1)
                    {
                        freqList[i] = newlist[i];
                        freqIndex[i] = i;
                        fullFreqIndex[i] = i;
                    }
                }
                freqList[TotalNumPoints] = -1;
                fullFreqIndex[TotalNumPoints] = -1;
                freqIndex[TotalActiveSegNumPoints] = -1;
                startFreq = freqList[0];
                stopFreq = freqList[TotalNumPoints - 1];
                ComputeNewStartStop();
                RemoveUnneededItemFromFreqIndex();
                this.TotalDisplayPoints = freqIndex.Count - 1;

                if (updateRange != null)
                {
                    updateRange(this, null);
                }

            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Generating Seg FreqList.", e);
            }
        }

        internal virtual void SetDiscreteFreqList(List<double> freqList)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Read from segment 0, so it needs a non-empty table; GetObjectData uses it to decide
        /// whether to store the point lists.
        /// </summary>
        public virtual bool IsDiscrete
        {
            get { return this.FirstSegmentInDiscrete; }
        }

        /// <summary>
        /// The budget test here is strict, unlike in AddSegmentAt: 1001 points against a limit of
        /// 1001 passes. Going over the budget shows an error on the channel display and returns
        /// false instead of throwing.
        /// </summary>
        public bool CheckSweepAllowWithMS(double msStart, double msStop)
        {
            bool toReturn = true;
            try
            {
                toReturn = CheckIfSweepIsValid(msStart, msStop);
                if ((toReturn) && (this.TotalNumPoints > this.MaxPointsAllow))
                {
                    toReturn = false;                    
                    this.ChannelComponents.InformClientOfDisplayMessage(chanNum, "Not Allowed. Max points of sweep is greater than that allow of sources.", DisplayInfoType.Error);
                }
            }
            catch (VNAArgumentException boom)
            {
                throw boom;
            }
            return toReturn;
        }
        #endregion
        #endregion
        #region Events
        /// <summary>
        /// Add and remove carry MethodImplOptions.Synchronized, which for an instance member locks
        /// on this object, so concurrent subscriptions are serialized. This event fires on every
        /// set of TotalNumPoints.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<int>> TotalNumPointEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                totalNumPointsChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                totalNumPointsChanged -= value;
            }
        }

        /// <summary>
        /// Fires on every set of TotalDisplayPoints, which both list generators perform near their
        /// end.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<int>> TotalDisplayPointEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                totalDispPoints += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                totalDispPoints -= value;
            }
        }

        /// <summary>
        /// Fires from CheckIfAllowWithCalAndThrowException with null args, and from
        /// InformClientOfChange with the changed segment when allList is false.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<IFrequencySweepSegment>> SegmentUpdatedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                segmentUpdated += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                segmentUpdated -= value;
            }
        }

        /// <summary>
        /// Fires after a list generation completes and through SendUpdateRangeEvent.
        /// </summary>
        public event EventHandler UpdateRangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                updateRange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                updateRange -= value;
            }
        }

        /// <summary>
        /// Fires from InformClientOfChange with null args when allList is true and the table is not
        /// empty.
        /// </summary>
        public event EventHandler UpdateAllListEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                updateList += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                updateList -= value;
            }
        }


        /// <summary>
        /// Fires on each write of the discrete flag of segment 0.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<bool>> IsDiscreteChangedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                isDiscreteChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                isDiscreteChanged -= value;
            }
        }


        #endregion

        #region ISegmentedSweep
        public bool NeedToSetRangeToMax
        {
            get
            {
                return needToSetRangeToMax;
            }
            set
            {
                needToSetRangeToMax = value;
            }
        }

        public bool NeedToGenerateFreqList
        {
            get { return needToGenerateFreqList; }
            set { needToGenerateFreqList = value; }
        }

        public virtual bool IsHarmonicSweep
        {
            get
            {
                return isHarmonicSweep;
            }
            set
            {
                // Only an actual change is pushed to the channel's FrequencySweep, so repeated
                // identical results from SetHarmonicSweep leave it untouched. InformClientOfChange
                // calls SetHarmonicSweep only when ChannelComponents is non-null.
                if (this.isHarmonicSweep != value)
                {
                    this.isHarmonicSweep = value;
                    // (aggregated channel components).  We can cast it to a FrequencySweep because we know it's
                    // been aggregated into this component already.
                    ((FrequencySweep)this.ChannelComponents.FrequencySweep).IsHarmonicSweep = this.isHarmonicSweep;
                }
            }
        }

        #endregion
    }
}
