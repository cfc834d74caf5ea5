/*
 * Holds two limit-segment collections for one trace. The upper set is tested against the real
 * values of the final data and the lower set against the imaginary values. Each add, insert or
 * recall renumbers the collection and maps segments onto the current data points through
 * AssignSegmentPoints, and ProcessLimit writes the outcome to each collection's IsTestPass.
 * Segments are kept either as an XML file through SaveLimit and RecallLimit or through binary
 * serialization. In the binary case the serialization constructor only stores the
 * SerializationInfo, and OnDeserialization rebuilds the collections from it later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ObneTec;

namespace VallaLio.Impl
{
    /// <summary>
    /// Limit controller of a trace with an upper graph and a lower (sub) graph, each with its own
    /// limit segments.
    /// </summary>
    [Serializable]
    internal class DualTraceLimitController : LimitControllerImp
    {
        #region Fields
        /// <summary>
        /// Upper and Lower cast these collections to LimitCollection. Anything assigned through the
        /// setters must therefore be a LimitCollection, or the add, delete and recall methods throw
        /// InvalidCastException.
        /// </summary>
        private ILimitCollection limitCollection = new LimitCollection();
        private ILimitCollection lowerTraceLimitCollection = new LimitCollection();
        /// <summary>
        /// Not stored by serialization, so after a restore it stays null until LowerHostTrace is
        /// set.
        /// </summary>
        [NonSerialized]
        private Trace lowerHostTrace;
        private bool isTesting;
        private bool isShowing = true;
        private MTEnum.TraceEnum traceNumber;
        private MTEnum.GraphTypeEnum graphType;
        /// <summary>
        /// Kept only between the serialization constructor and OnDeserialization, which reads it
        /// and then sets it back to null.
        /// </summary>
        private SerializationInfo dsInfo;
        #endregion

        #region Constructors
        /// <summary>Creates the controller of a trace; the trace holds both graphs.</summary>
        public DualTraceLimitController(Trace hostTrace, IIApplicationAccessPoint channelComponent)
            : base(hostTrace, channelComponent)
        {
            // Both graphs live on the same trace, so the lower host starts as the host trace
            // itself.
            lowerHostTrace = hostTrace;
            if (hostTrace != null)
            {
                // The graph type is copied once. A null trace leaves it at the enum's default.
                graphType = hostTrace.GraphType;
            }
        }

        /// <summary>Restores a stored controller; the segments are rebuilt in OnDeserialization.</summary>
        protected DualTraceLimitController(SerializationInfo info, StreamingContext context)
            : base(null, null)
        {
            // The host trace and channel component come in as null, and every field keeps its
            // default until OnDeserialization runs.
            dsInfo = info;
        }
        #endregion

        #region Properties
        /// <summary>The trace whose lower graph the lower limits are tested on.</summary>
        public Trace LowerHostTrace
        {
            get { return lowerHostTrace; }
            set { lowerHostTrace = value; }
        }

        public override ILimitCollection LimitCollection
        {
            get { return limitCollection; }
            set { limitCollection = value; }
        }

        public override ILimitCollection LowerTraceLimitCollection
        {
            get { return lowerTraceLimitCollection; }
            set { lowerTraceLimitCollection = value; }
        }

        public override int Count
        {
            get { return limitCollection.Count; }
        }

        public override bool IsTesting
        {
            get { return isTesting; }
        }

        public override bool IsShowing
        {
            get { return isShowing; }
        }

        public override MTEnum.TraceEnum TraceNumer
        {
            get { return traceNumber; }
            set { traceNumber = value; }
        }

        public override MTEnum.GraphTypeEnum GraphType
        {
            get { return graphType; }
            set { graphType = value; }
        }

        public override int ActiveLimitSegmentNum
        {
            get
            {
                // GetActiveSegment leaves index untouched when no segment is active, and -1 is
                // returned in that case.
                int index = -1;
                return GetActiveSegment(ref index) ? index : -1;
            }
            set { SetActiveSegment(value); }
        }
        #endregion

        #region Adding and deleting segments
        public override ILimitSegment AddLimitSegment(double x1, float y1, double x2, float y2, MTEnum.LimitTestType testType)
        {
            // The new segment is appended, numbered by its position and mapped onto the current
            // data points before listeners hear of it.
            LimitSegment segment = CreateSegment(x1, y1, x2, y2, testType);
            Upper.Add(segment);
            Renumber(Upper);
            AssignSegmentPoints(segment, GetDataPointAxisValues());
            FireLimitSegmentUpdatedEvent(segment);
            return segment;
        }

        public override ILimitSegment AddLimitSegment(double x1, float y1, double x2, float y2, float y1Sub, float y2Sub, MTEnum.LimitTestType testType)
        {
            // The lower segment takes the sub Y values and is added first. The upper segment is
            // then added through the other overload; it is the one returned, and its event is the
            // only one raised.
            LimitSegment lower = CreateSegment(x1, y1Sub, x2, y2Sub, testType);
            Lower.Add(lower);
            Renumber(Lower);
            AssignSegmentPoints(lower, GetDataPointAxisValues());
            return AddLimitSegment(x1, y1, x2, y2, testType);
        }

        public override ILimitSegment AddLimitSegment()
        {
            return AddLimitSegmentAt(limitCollection.Count);
        }

        public override ILimitSegment AddLimitSegmentAt(int segNum)
        {
            // Clamps the position into 0..Count. With 3 segments, 7 becomes 3 (an append) and -2
            // becomes 0.
            int index = Math.Max(0, Math.Min(segNum, limitCollection.Count));
            // Built before the insert, so that index - 1 still names the segment that will sit
            // just before it.
            LimitSegment segment = CreateDefaultSegment(index);
            Upper.Insert(index, segment);
            Renumber(Upper);
            AssignSegmentPoints(segment, GetDataPointAxisValues());
            FireLimitSegmentUpdateAllEvent(segment);
            return segment;
        }

        public override void AddLimitSegmentAt(int segNum, int numSeg)
        {
            // Each insert goes one place further along, so numSeg default segments end up side by
            // side starting at segNum.
            for (int i = 0; i < numSeg; i++)
            {
                AddLimitSegmentAt(segNum + i);
            }
        }

        public override void DeleteLimitSegment()
        {
            int index = -1;
            if (!GetActiveSegment(ref index))
            {
                // With no active segment the last one is deleted. On an empty collection this
                // gives -1, and the delete returns at once.
                index = limitCollection.Count - 1;
            }
            DeleteLimitSegmentAt(index);
        }

        public override void DeleteLimitSegmentAt(int segNum)
        {
            DeleteLimitSegmentAt(segNum, 1);
        }

        public override void DeleteLimitSegmentAt(int segNum, int numSeg)
        {
            if (segNum < 0)
            {
                return;
            }
            // Removing at the same index shifts the next segment into place. The loop stops at the
            // end, so with 4 segments, segNum 2 and numSeg 5 remove only two. Only the upper
            // collection is touched.
            for (int i = 0; i < numSeg && segNum < limitCollection.Count; i++)
            {
                Upper.RemoveAt(segNum);
            }
            Renumber(Upper);
            // Raised even when segNum is past the end and nothing was removed.
            FireLimitSegmentUpdateAllEvent(null);
        }

        public override void ClearAll()
        {
            Upper.Clear();
            Lower.Clear();
            FireLimitSegmentUpdateAllEvent(null);
        }
        #endregion

        #region Active segment
        protected override bool GetActiveSegment(ref int index)
        {
            // Only the first active segment counts.
            for (int i = 0; i < limitCollection.Count; i++)
            {
                if (limitCollection[i].IsActive)
                {
                    index = i;
                    return true;
                }
            }
            return false;
        }

        public override void SetActiveSegment(int index)
        {
            // Every segment is switched off except the one at index. An index out of range, such
            // as -1, leaves none active and raises no activation event.
            for (int i = 0; i < limitCollection.Count; i++)
            {
                ((LimitSegment)limitCollection[i]).SetActive(i == index);
            }
            if (index >= 0 && index < limitCollection.Count)
            {
                FireLimitSegmentActivedEvent(limitCollection[index]);
            }
        }

        public override void ReportSegmentActive(ILimitSegment seg)
        {
            // A segment not found by reference gives -1, which deactivates every segment.
            SetActiveSegment(IndexOf(limitCollection, seg));
        }
        #endregion

        #region Showing and testing
        public override void Show()
        {
            SetShowing(true);
        }

        public override void Hide()
        {
            SetShowing(false);
        }

        public override void TestOn()
        {
            SetTesting(true);
        }

        public override void TestOff()
        {
            // Both pass flags are reset before testing stops, so a fail left over from the last
            // test is not reported afterwards.
            limitCollection.IsTestPass = true;
            lowerTraceLimitCollection.IsTestPass = true;
            SetTesting(false);
        }

        private void SetShowing(bool value)
        {
            // Listeners hear only about an actual change.
            if (isShowing != value)
            {
                isShowing = value;
                FireLimitLineIsShowingChangedEvent(value);
            }
        }

        private void SetTesting(bool value)
        {
            if (isTesting == value)
            {
                return;
            }
            isTesting = value;
            FireLimitTestStateUpdateEvent(value);
            // The channel controller is told only when the channel component holds a
            // ChannelLimitController that has a system controller.
            ChannelLimitController channelLimit = ChannelComponent == null ? null : ChannelComponent.ChannelLimitController as ChannelLimitController;
            if (channelLimit != null && channelLimit.SystemLimitController != null)
            {
                channelLimit.ReportLimitTestStateChanged(this);
            }
        }
        #endregion

        #region Limit test
        public override void ProcessLimit()
        {
            ProcessLimit(((Trace)HostTrace).FinalData);
        }

        /// <summary>
        /// Tests the upper segments on the real (upper graph) values and the lower segments on the
        /// imaginary (lower graph) values.
        /// </summary>
        public override void ProcessLimit(IFinalData traceData)
        {
            // When testing is off or there is no data, both IsTestPass flags keep their previous
            // values.
            if (!isTesting || traceData == null)
            {
                return;
            }
            bool pass = true;
            foreach (ILimitSegment segment in limitCollection)
            {
                LimitSegment limit = (LimitSegment)segment;
                // Segments that are off, or not yet mapped onto data points (SegmentIndexes null),
                // are skipped and so count as passing.
                if (limit.IsOn && limit.SegmentIndexes != null && !limit.TestLimit(traceData))
                {
                    pass = false;
                }
            }
            limitCollection.IsTestPass = pass;

            bool lowerPass = true;
            foreach (ILimitSegment segment in lowerTraceLimitCollection)
            {
                LimitSegment limit = (LimitSegment)segment;
                if (limit.IsOn && limit.SegmentIndexes != null && !TestLowerGraph(limit, traceData))
                {
                    lowerPass = false;
                }
            }
            lowerTraceLimitCollection.IsTestPass = lowerPass;
        }

        /// <summary>
        /// Same test as LimitSegment.TestLimit, on the lower graph values.
        /// </summary>
        private static bool TestLowerGraph(LimitSegment segment, IFinalData data)
        {
            segment.FailedSegmentIndexes.Clear();
            segment.IsTestPass = true;
            // The limit line runs linearly from Y1 to Y2 across the mapped points. For Y1 0, Y2 -3
            // and four points the step is -1, which gives limits 0, -1, -2 and -3. A single point
            // gets step 0 and is tested against Y1.
            float step = segment.SegmentIndexes.Count > 1 ? (segment.Y2 - segment.Y1) / (segment.SegmentIndexes.Count - 1) : 0;
            float limit = segment.Y1;
            foreach (LimitPoint point in segment.SegmentIndexes)
            {
                float value = data.ImagValue[point.Index];
                // An Upper test fails above the line. Any other test type fails below it.
                bool fails = segment.TestType == MTEnum.LimitTestType.Upper ? value > limit : value < limit;
                if (fails)
                {
                    segment.IsTestPass = false;
                    // The failing value is written onto the point before it is collected, so
                    // failed points carry the measured value.
                    point.ValueY = value;
                    segment.FailedSegmentIndexes.Add(point);
                }
                limit += step;
            }
            return segment.IsTestPass;
        }

        public override void GetFailedLimitPoints(ref List<ILimitFailPoint> dataPoints)
        {
            CollectFailedPoints(limitCollection, ref dataPoints);
        }

        public override void GetLowerTraceFailedLimitPoints(ref List<ILimitFailPoint> dataPoints)
        {
            CollectFailedPoints(lowerTraceLimitCollection, ref dataPoints);
        }

        private static void CollectFailedPoints(ILimitCollection collection, ref List<ILimitFailPoint> dataPoints)
        {
            // A null list is created for the caller. An existing list is cleared and refilled, so
            // its earlier contents are lost.
            if (dataPoints == null)
            {
                dataPoints = new List<ILimitFailPoint>();
            }
            dataPoints.Clear();
            foreach (ILimitSegment segment in collection)
            {
                LimitSegment limit = (LimitSegment)segment;
                if (!limit.IsOn)
                {
                    continue;
                }
                // Each failed-point list is locked while it is copied. Every point must implement
                // ILimitFailPoint, or the cast throws.
                lock (limit.FailedSegmentIndexes)
                {
                    foreach (ILimitPoint point in limit.FailedSegmentIndexes)
                    {
                        dataPoints.Add((ILimitFailPoint)point);
                    }
                }
            }
        }
        #endregion

        #region Updates
        /// <summary>Maps every segment onto the data points again.</summary>
        public override void UpdateLimits()
        {
            // The axis values are fetched once and used for both collections.
            List<double> axis = GetDataPointAxisValues();
            foreach (ILimitSegment segment in limitCollection)
            {
                AssignSegmentPoints((LimitSegment)segment, axis);
            }
            foreach (ILimitSegment segment in lowerTraceLimitCollection)
            {
                AssignSegmentPoints((LimitSegment)segment, axis);
            }
            FireLimitSegmentUpdateAllEvent(null);
        }

        public override void InformLimitModeChange()
        {
            UpdateLimits();
        }

        public override void ReportLimitSegmentChanged(ILimitSegment seg)
        {
            // Only the changed segment is mapped again.
            AssignSegmentPoints((LimitSegment)seg, GetDataPointAxisValues());
            FireLimitSegmentUpdatedEvent(seg);
        }
        #endregion

        #region Files
        /// <summary>Writes the upper and lower segments to an XML file.</summary>
        public override void SaveLimit(string path)
        {
            LimitSegmentList list = new LimitSegmentList();
            // Items are numbered from 1 within each collection and flagged upper or lower, and
            // RecallLimit uses that flag to sort them back.
            AddItems(list, limitCollection, true);
            AddItems(list, lowerTraceLimitCollection, false);
            XmlSerializer serializer = new XmlSerializer(typeof(LimitSegmentList));
            // StreamWriter replaces any existing file at path.
            using (StreamWriter writer = new StreamWriter(path))
            {
                serializer.Serialize(writer, list);
            }
        }

        /// <summary>Replaces the segments with those of an XML file written by SaveLimit.</summary>
        public override void RecallLimit(string path)
        {
            LimitSegmentList list;
            XmlSerializer serializer = new XmlSerializer(typeof(LimitSegmentList));
            using (StreamReader reader = new StreamReader(path))
            {
                // The file is read before anything is cleared. A missing or unreadable file
                // therefore throws and leaves the current segments in place.
                list = (LimitSegmentList)serializer.Deserialize(reader);
            }
            Upper.Clear();
            Lower.Clear();
            foreach (LimitSegmentItem item in list.LimitSegement)
            {
                LimitSegment segment = CreateSegment(item.X1, item.Y1, item.X2, item.Y2, item.TestType);
                // CreateSegment does not set the radius, so it is copied here.
                segment.CircleRadius = item.CircleRadius;
                (item.IsUpperTrace ? Upper : Lower).Add(segment);
            }
            Renumber(Upper);
            Renumber(Lower);
            // Recalled segments are mapped onto the data points, and a single update-all event is
            // raised for both collections.
            UpdateLimits();
        }

        private static void AddItems(LimitSegmentList list, ILimitCollection collection, bool isUpperTrace)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                ILimitSegment s = collection[i];
                list.AddItem(new LimitSegmentItem(i + 1, isUpperTrace, s.TestType, s.X1, s.Y1, s.X2, s.Y2, s.CircleRadius));
            }
        }
        #endregion

        #region Serialization
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names must match the ones OnDeserialization reads.
            info.AddValue("UpperSegments", ToList(limitCollection));
            info.AddValue("LowerSegments", ToList(lowerTraceLimitCollection));
            info.AddValue("IsTesting", isTesting);
            info.AddValue("IsShowing", isShowing);
            info.AddValue("TraceNumber", traceNumber);
            info.AddValue("GraphType", graphType);
        }

        public override void OnDeserialization(object sender)
        {
            // Objects built with the public constructor, or already restored, have no stored info
            // and are left as they are.
            if (dsInfo == null)
            {
                return;
            }
            limitCollection = FromList((List<LimitSegment>)dsInfo.GetValue("UpperSegments", typeof(List<LimitSegment>)));
            lowerTraceLimitCollection = FromList((List<LimitSegment>)dsInfo.GetValue("LowerSegments", typeof(List<LimitSegment>)));
            isTesting = dsInfo.GetBoolean("IsTesting");
            isShowing = dsInfo.GetBoolean("IsShowing");
            traceNumber = (MTEnum.TraceEnum)dsInfo.GetValue("TraceNumber", typeof(MTEnum.TraceEnum));
            graphType = (MTEnum.GraphTypeEnum)dsInfo.GetValue("GraphType", typeof(MTEnum.GraphTypeEnum));
            dsInfo = null;
        }

        private static List<LimitSegment> ToList(ILimitCollection collection)
        {
            List<LimitSegment> list = new List<LimitSegment>(collection.Count);
            foreach (ILimitSegment segment in collection)
            {
                list.Add((LimitSegment)segment);
            }
            return list;
        }

        private LimitCollection FromList(List<LimitSegment> list)
        {
            LimitCollection collection = new LimitCollection();
            foreach (LimitSegment segment in list)
            {
                // The back-reference from each segment to its controller is set again here.
                segment.HostController = this;
                collection.Add(segment);
            }
            Renumber(collection);
            return collection;
        }
        #endregion

        #region Helpers
        private LimitCollection Upper
        {
            get { return (LimitCollection)limitCollection; }
        }

        private LimitCollection Lower
        {
            get { return (LimitCollection)lowerTraceLimitCollection; }
        }

        private LimitSegment CreateSegment(double x1, float y1, double x2, float y2, MTEnum.LimitTestType testType)
        {
            LimitSegment segment = new LimitSegment(this);
            segment.SetX1(x1);
            segment.SetY1(y1);
            segment.SetX2(x2);
            segment.SetY2(y2);
            segment.SetTestType(testType);
            return segment;
        }

        /// <summary>
        /// New segment that continues from the one before it, or spans the whole axis when it is the first.
        /// </summary>
        private LimitSegment CreateDefaultSegment(int index)
        {
            LimitSegment segment = new LimitSegment(this);
            if (index > 0)
            {
                // A segment added after others starts and ends where the previous one ends, so it
                // has zero width. After a segment ending at X2 5 and Y2 -10, the new one spans 5
                // to 5 at -10 with the same test type.
                ILimitSegment previous = limitCollection[index - 1];
                segment.SetX1(previous.X2);
                segment.SetX2(previous.X2);
                segment.SetY1(previous.Y2);
                segment.SetY2(previous.Y2);
                segment.SetTestType(previous.TestType);
            }
            else
            {
                // The first segment spans the first to the last axis value. An empty axis leaves
                // its coordinates at their defaults.
                List<double> axis = GetDataPointAxisValues();
                if (axis.Count > 0)
                {
                    segment.SetX1(axis[0]);
                    segment.SetX2(axis[axis.Count - 1]);
                }
            }
            return segment;
        }

        private static void Renumber(ILimitCollection collection)
        {
            // SegmentNumber is kept equal to the zero-based position in the collection, while
            // SaveLimit numbers items from 1.
            for (int i = 0; i < collection.Count; i++)
            {
                ((LimitSegment)collection[i]).SegmentNumber = i;
            }
        }

        private static int IndexOf(ILimitCollection collection, ILimitSegment seg)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                // Matches by reference, not by equal values.
                if (ReferenceEquals(collection[i], seg))
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion
    }
}
