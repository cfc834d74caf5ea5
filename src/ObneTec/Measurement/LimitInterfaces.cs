using System;
using System.Collections.Generic;
using System.Drawing;
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.Sweep;

namespace ObneTec
{
    /// <summary>The limit segment interface.</summary>
    public interface ILimitSegment
    {
        /// <summary>Gets or sets the circle radius.</summary>
        float CircleRadius { get; set; }

        /// <summary>Gets or sets the is active.</summary>
        bool IsActive { get; set; }

        /// <summary>Gets or sets the start index.</summary>
        long StartIndex { get; set; }

        /// <summary>Gets or sets the stop index.</summary>
        long StopIndex { get; set; }

        /// <summary>Gets or sets the test type.</summary>
        LimitTestType TestType { get; set; }

        /// <summary>Gets or sets the x1.</summary>
        double X1 { get; set; }

        /// <summary>Gets or sets the x2.</summary>
        double X2 { get; set; }

        /// <summary>Gets or sets the y1.</summary>
        float Y1 { get; set; }

        /// <summary>Gets or sets the y2.</summary>
        float Y2 { get; set; }
    }

    /// <summary>The limit controller interface.</summary>
    public interface ILimitController
    {
        /// <summary>Clear all.</summary>
        void ClearAll();

        /// <summary>Gets or sets the graph type.</summary>
        GraphTypeEnum GraphType { get; set; }

        /// <summary>Hide.</summary>
        void Hide();

        /// <summary>Gets or sets the host trace.</summary>
        ObneTec.ITrace HostTrace { get; set; }

        /// <summary>Inform limit mode change.</summary>
        void InformLimitModeChange();

        /// <summary>Gets the limit test data type enum.</summary>
        enum LimitTestDataTypeEnum {  }

        /// <summary>Process limit.</summary>
        void ProcessLimit();

        /// <summary>Process limit.</summary>
        void ProcessLimit(IFinalData traceData);

        /// <summary>Test off.</summary>
        void TestOff();

        /// <summary>Add limit segment.</summary>
        ILimitSegment AddLimitSegment(double x1, float y1, double x2, float y2, LimitTestType testType);

        /// <summary>Gets or sets the limit collection.</summary>
        ILimitCollection LimitCollection { get; set; }

        /// <summary>Test on.</summary>
        void TestOn();

        /// <summary>Get failed limit points.</summary>
        void GetFailedLimitPoints(ref List<ILimitFailPoint> dataPoints);

        /// <summary>Save limit.</summary>
        void SaveLimit(string path);

        /// <summary>Recall limit.</summary>
        void RecallLimit(string path);

        /// <summary>Delete limit segment at.</summary>
        void DeleteLimitSegmentAt(int segNum);
    }

    /// <summary>The channel limit controller interface.</summary>
    public interface IChannelLimitController
    {
        /// <summary>Get enumerator.</summary>
        IEnumerator<ObneTec.ILimitController> GetEnumerator();

        /// <summary>Gets or sets the limit controller list.</summary>
        List<ObneTec.ILimitController> LimitControllerList { get; set; }

        /// <summary>Update all limits.</summary>
        void UpdateAllLimits();
    }

    /// <summary>The system limit controller interface.</summary>
    public interface ISystemLimitController
    {
        /// <summary>Gets the channel limit controllers.</summary>
        List<IChannelLimitController> ChannelLimitControllers { get; }

        /// <summary>Hide fail sign.</summary>
        void HideFailSign();

        /// <summary>Gets or sets the limit line color.</summary>
        Color LimitLineColor { get; set; }

        /// <summary>Gets the overall limit test result.</summary>
        bool OverallLimitTestResult { get; }

        /// <summary>Gets the rear panel output.</summary>
        ILimitResultRearPanelOutput RearPanelOutput { get; }

        /// <summary>Gets the channels that failed the limit test.</summary>
        List<ChannelEnum> GetLimitTestFailedChannels();
    }

    /// <summary>The limit point interface.</summary>
    public interface ILimitPoint
    {
        /// <summary>Gets or sets the index.</summary>
        int Index { get; set; }
    }

    /// <summary>The limit fail point interface.</summary>
    public interface ILimitFailPoint
    {
        /// <summary>Gets the index.</summary>
        int Index { get; }
    }

    /// <summary>The limit result rear panel output interface.</summary>
    public interface ILimitResultRearPanelOutput
    {
        /// <summary>Gets or sets the is on.</summary>
        bool IsOn { get; set; }

        /// <summary>Gets or sets the polarity.</summary>
        OutputPolarityEnum Polarity { get; set; }

        /// <summary>Raised on rear panel output polarity changed.</summary>
        event EventHandler<TwoParamEventArgs<OutputPolarityEnum, object>> RearPanelOutputPolarityChanged;

        /// <summary>Set default.</summary>
        void SetDefault();
    }
}
