/*
 * Abstract base for limit controllers: subclasses supply segment storage, limit testing, show and
 * hide, save and recall, and serialization through the abstract members declared here. The base
 * itself provides five change events, each with a protected Fire method for subclasses to call. It
 * also holds the limit line colour and a creation timestamp, and converts positions between time
 * and distance on the host trace.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

using ObneTec;
using ObneTec.Utilities;

namespace VallaLio.Impl
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1036:OverrideMethodsOnComparableTypes")]
    abstract class LimitController : ILimitController, ISerializable, IDeserializationCallback
    {
        /// <summary>
        /// Defaults to the local time at which the controller object was constructed, through the
        /// createTime initializer; the public setter can replace it.
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                return createTime;
            }

            set
            {
                createTime = value;
            }
        }

        abstract public int ActiveLimitSegmentNum { get; set; }
        abstract public ObneTec.ILimitSegment AddLimitSegment(double x1, float y1, double x2, float y2, ObneTec.MTEnum.LimitTestType testType);
        abstract public ObneTec.ILimitSegment AddLimitSegment();
        abstract public void AddLimitSegmentAt(int segNum, int numSeg);
        abstract public ObneTec.ILimitSegment AddLimitSegmentAt(int segNum);
        abstract public void ClearAll();
        abstract public int Count { get; }
        abstract public void DeleteLimitSegment();
        abstract public void DeleteLimitSegmentAt(int segNum, int numSeg);
        abstract public void DeleteLimitSegmentAt(int segNum);
        abstract protected bool GetActiveSegment(ref int index);
        abstract public void GetFailedLimitPoints(ref List<ObneTec.ILimitFailPoint> dataPoints);
        abstract public void GetObjectData(SerializationInfo info, StreamingContext context);
        abstract public ObneTec.MTEnum.GraphTypeEnum GraphType { get; set; }
        abstract public void Hide();
        abstract public ObneTec.ITrace HostTrace { get; set; }
        abstract public void InformLimitModeChange();
        abstract public bool IsShowing { get; }
        abstract public bool IsTesting { get; }
        abstract public ILimitCollection LimitCollection { get; set; }
        abstract public int NumberOfDataPoint { get; }
        abstract public void OnDeserialization(object sender);
        abstract public void ProcessLimit();
        abstract public void ProcessLimit(IFinalData traceData);
        abstract public void RecallLimit(string path);
        abstract public void ReportLimitSegmentChanged(ObneTec.ILimitSegment seg);
        abstract public void ReportSegmentActive(ObneTec.ILimitSegment seg);
        abstract public void SaveLimit(string path);
        abstract public void SetActiveSegment(int index);
        abstract public void Show();
        abstract public void TestOff();
        abstract public void TestOn();
        abstract public ObneTec.MTEnum.TraceEnum TraceNumer { get; set; }
        abstract public void UpdateLimits();
        abstract public IIApplicationAccessPoint ChannelComponent { get; set; }
        abstract public ObneTec.ILimitCollection LowerTraceLimitCollection { get; set; }
        abstract public ILimitSegment AddLimitSegment(double x1, float y1, double x2, float y2, float y1Sub, float y2Sub, ObneTec.MTEnum.LimitTestType testType);
        abstract public void GetLowerTraceFailedLimitPoints(ref List<ObneTec.ILimitFailPoint> dataPoints);
        abstract public bool IsDistanceAxis { get; }

        /// <summary>
        /// Chooses the axis used by LimitHelper.GetLimitLines: Power, Time and Distance each have
        /// their own axis list, and every other value, including Frequency, CwMode and Dac, uses
        /// the channel's frequency list.
        /// </summary>
        public enum LimitTestDataTypeEnum
        {
            Frequency,
            Power,
            Time,
            Distance,
            CwMode,
            Dac
        }

        // Event handler functions
        #region LimitActive
        public virtual event EventHandler<ThreeParamEventArgs<ILimitSegment>> LimitSegmentActived;
        /// <summary>
        /// Each Fire method raises its event only when a handler is attached, so calling it with no
        /// subscribers does nothing; the segment travels wrapped in ThreeParamEventArgs.
        /// </summary>
        protected void FireLimitSegmentActivedEvent(ILimitSegment seg)
        {
            if (LimitSegmentActived != null)
            {
                LimitSegmentActived(this, new ThreeParamEventArgs<ILimitSegment>(seg));
            }
        }
        #endregion

        #region LimitsSegmentUpdate
        public event EventHandler<ThreeParamEventArgs<ILimitSegment>> LimitSegmentUpdated;
        protected void FireLimitSegmentUpdatedEvent(ILimitSegment seg)
        {
            if (LimitSegmentUpdated != null)
            {
                LimitSegmentUpdated(this, new ThreeParamEventArgs<ILimitSegment>(seg));
            }
        }
        #endregion 

        #region LimitsSegmentUpdateAll
        public event EventHandler<ThreeParamEventArgs<ILimitSegment>> LimitSegmentUpdateAllEvent;
        protected void FireLimitSegmentUpdateAllEvent(ILimitSegment seg)
        {
            if (LimitSegmentUpdateAllEvent != null)
            {
                LimitSegmentUpdateAllEvent(this, new ThreeParamEventArgs<ILimitSegment>(seg));
            }
        }
        #endregion 
        #region LimitTestState

        public event EventHandler<TwoParamEventArgs<bool, object>> LimitTestStateChanged;
        protected void FireLimitTestStateUpdateEvent(bool state)
        {
            if (LimitTestStateChanged != null)
            {
                // Only the bool state carries information; the second argument is a new empty
                // object on every call.
                LimitTestStateChanged(this, new TwoParamEventArgs<bool, object>(state, new object()));
            }
        }
        #endregion

        #region LimitLineIsShowing

        public event EventHandler<OneParamEventArg<bool>> LimitLineIsShowingChanged;
        protected void FireLimitLineIsShowingChangedEvent(bool val)
        {
            if (LimitLineIsShowingChanged != null)
            {
                LimitLineIsShowingChanged(this, new OneParamEventArg<bool>(val));
            }
        }
        #endregion

        /// <summary>
        /// Limit lines are red until LimitLineColor is set.
        /// </summary>
        private Color limitColor = Color.Red;
        public Color LimitLineColor
        {
            get { return limitColor; }
            set { limitColor = value; }
        }
        private DateTime createTime = DateTime.Now;

        /// <summary>
        /// HostTrace must be a Trace, because the as cast yields null otherwise and the property
        /// access then throws NullReferenceException. The dielectric value of the channel's
        /// reference plane is used when a plane is set; otherwise the fixed fallback value is
        /// returned.
        /// </summary>
        private double GetDielectric()
        {
            if ((HostTrace as Trace).ActionClass.ChannelComponents.ReferencePlane != null)
                return (HostTrace as Trace).ActionClass.ChannelComponents.ReferencePlane.DielectricVal;
            return 1.000649;
        }

        /// <summary>
        /// Treats position as a time and returns the matching distance from UnitConversion using
        /// the current dielectric value; GetAppropriateTimePosition does the reverse. Both read the
        /// dielectric on every call, so a change to the reference plane affects the next
        /// conversion.
        /// </summary>
        public double GetAppropriateDistancePosition(double position)
        {
            double dielectricConstant = GetDielectric();
            return UnitConversion.ConvertTimeToDistanceMKS(position, dielectricConstant);
        }

        public double GetAppropriateTimePosition(double position)
        {
            double dielectricConstant = GetDielectric();
            return UnitConversion.ConvertDistanceToTimeMKS(position, dielectricConstant);
        }
    }
}
