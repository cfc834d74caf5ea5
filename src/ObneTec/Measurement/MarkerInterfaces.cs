using System;
using System.Collections.Generic;
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.Sweep;

namespace ObneTec
{
    /// <summary>The marker interface.</summary>
    public interface IMarker
    {
        /// <summary>Gets the bandwidth parameters.</summary>
        IBandwidthNotchParameters BandwidthParameters { get; }

        /// <summary>Gets the is active.</summary>
        bool IsActive { get; }

        /// <summary>Gets or sets the is on.</summary>
        bool IsOn { get; set; }

        /// <summary>Gets or sets the lower marker value.</summary>
        float LowerMarkerValue { get; set; }

        /// <summary>Gets or sets the marker data point value.</summary>
        float MarkerDataPointValue { get; set; }

        /// <summary>Gets or sets the marker display index value.</summary>
        float MarkerDisplayIndexValue { get; set; }

        /// <summary>Gets or sets the marker num.</summary>
        MarkerEnum MarkerNum { get; set; }

        /// <summary>Gets the marker peak.</summary>
        IMarkerPeak MarkerPeak { get; }

        /// <summary>Gets or sets the marker position.</summary>
        double MarkerPosition { get; set; }

        /// <summary>Gets the marker search.</summary>
        IMarkerSearch MarkerSearch { get; }

        /// <summary>Gets the marker target.</summary>
        IMarkerTarget MarkerTarget { get; }

        /// <summary>Gets the notch parameters.</summary>
        IBandwidthNotchParameters NotchParameters { get; }

        /// <summary>Gets or sets the upper marker value.</summary>
        float UpperMarkerValue { get; set; }
    }

    /// <summary>The marker collection interface.</summary>
    public interface IMarkerCollection
    {
        /// <summary>Gets the active marker.</summary>
        IMarker ActiveMarker { get; }

        /// <summary>Gets the delta ref marker.</summary>
        IMarker DeltaRefMarker { get; }

        /// <summary>Get enumerator.</summary>
        System.Collections.Generic.IEnumerator<IMarker> GetEnumerator();

        /// <summary>Gets or sets the is any marker on.</summary>
        bool IsAnyMarkerOn { get; set; }

        /// <summary>Gets or sets the is discrete mode.</summary>
        bool IsDiscreteMode { get; set; }

        /// <summary>Gets or sets the search range.</summary>
        IMarkerSearchRange SearchRange { get; set; }

        /// <summary>Gets or sets the statistic info.</summary>
        IStatistic StatisticInfo { get; set; }

        /// <summary>Gets or sets the item.</summary>
        IMarker this[MarkerEnum key] { get; set; }
    }

    /// <summary>The marker search interface.</summary>
    public interface IMarkerSearch
    {
        /// <summary>Gets or sets the search type.</summary>
        MarkerSearchType SearchType { get; set; }

        /// <summary>Gets or sets the tracking.</summary>
        bool Tracking { get; set; }
    }

    /// <summary>The marker search collection interface.</summary>
    public interface IMarkerSearchCollection
    {
    }

    /// <summary>The marker search range interface.</summary>
    public interface IMarkerSearchRange
    {
        /// <summary>Gets or sets the apply search range.</summary>
        bool ApplySearchRange { get; set; }

        /// <summary>Gets or sets the start data point value.</summary>
        float StartDataPointValue { get; set; }

        /// <summary>Gets or sets the start position.</summary>
        double StartPosition { get; set; }

        /// <summary>Gets or sets the stop data point value.</summary>
        float StopDataPointValue { get; set; }

        /// <summary>Gets or sets the stop position.</summary>
        double StopPosition { get; set; }
    }

    /// <summary>The marker peak interface.</summary>
    public interface IMarkerPeak : IMarkerPeakVariable
    {
        /// <summary>Gets the last search type.</summary>
        MarkerPeakSearchType LastSearchType { get; }

        /// <summary>Gets or sets the polarity.</summary>
        TransitionEnum Polarity { get; set; }
    }

    /// <summary>The marker peak variable interface.</summary>
    public interface IMarkerPeakVariable
    {
        /// <summary>Gets or sets the excursion.</summary>
        float Excursion { get; set; }

        /// <summary>Gets the last search type.</summary>
        MarkerPeakSearchType LastSearchType { get; }

        /// <summary>Gets or sets the polarity.</summary>
        TransitionEnum Polarity { get; set; }

        /// <summary>Gets or sets the threshold.</summary>
        float Threshold { get; set; }
    }

    /// <summary>The marker target interface.</summary>
    public interface IMarkerTarget : IMarkerTargetVariable
    {
        /// <summary>Gets the last search type.</summary>
        MarkerTargetSearchType LastSearchType { get; }

        /// <summary>Gets or sets the target value.</summary>
        float TargetValue { get; set; }
    }

    /// <summary>The marker target variable interface.</summary>
    public interface IMarkerTargetVariable
    {
        /// <summary>Gets the last search type.</summary>
        MarkerTargetSearchType LastSearchType { get; }

        /// <summary>Gets or sets the target value.</summary>
        float TargetValue { get; set; }

        /// <summary>Gets or sets the transition.</summary>
        TransitionEnum Transition { get; set; }
    }

    /// <summary>The marker multi peak interface.</summary>
    public interface IMarkerMultiPeak : IMarkerPeakVariable
    {
    }

    /// <summary>The marker multi target interface.</summary>
    public interface IMarkerMultiTarget : IMarkerTargetVariable
    {
    }

    /// <summary>The marker controller interface.</summary>
    public interface IMarkerController
    {
        /// <summary>Gets or sets the marker table.</summary>
        Boolean MarkerTable { get; set; }
    }

    /// <summary>The marker display info interface.</summary>
    public interface IMarkerDisplayInfo
    {
    }

    /// <summary>The marker table interface.</summary>
    public interface IMarkerTable
    {
        /// <summary>Gets the item.</summary>
        IChanMarker this[ChannelEnum key] { get; }
    }

    /// <summary>The chan marker interface.</summary>
    public interface IChanMarker
    {
        /// <summary>Gets or sets the couple.</summary>
        Boolean Couple { get; set; }

        /// <summary>Gets or sets the couple search range.</summary>
        Boolean CoupleSearchRange { get; set; }

        /// <summary>Gets or sets the display marker and readout.</summary>
        Boolean DisplayMarkerAndReadout { get; set; }
    }

    /// <summary>The bandwidth notch parameters interface.</summary>
    public interface IBandwidthNotchParameters
    {
        /// <summary>Gets the bandwidth.</summary>
        double Bandwidth { get; }

        /// <summary>Gets the bandwidth in data points.</summary>
        float BandwidthDataPointValue { get; }

        /// <summary>Gets the bandwidth readout.</summary>
        IBandwidthNotchParameterDisplayInfo BandwidthReadout { get; }

        /// <summary>Gets the center position in data points.</summary>
        float CenterDataPointValue { get; }

        /// <summary>Gets the center position.</summary>
        double CenterPosition { get; }

        /// <summary>Gets or sets the defined value.</summary>
        float DefinedValue { get; set; }

        /// <summary>Gets whether the last search found a value.</summary>
        bool FoundVal { get; }

        /// <summary>Gets the higher cut-off position.</summary>
        double HigherCutOffPosition { get; }

        /// <summary>Gets the higher cut-off position in data points.</summary>
        float HigherCutOffPositionPointValue { get; }

        /// <summary>Gets or sets the high shape factor.</summary>
        float HighShapeFactor { get; set; }

        /// <summary>Gets or sets the include shape factor in search.</summary>
        bool IncludeShapeFactorInSearch { get; set; }

        /// <summary>Gets the loss.</summary>
        float Loss { get; }

        /// <summary>Gets the lower cut-off position.</summary>
        double LowerCutOffPosition { get; }

        /// <summary>Gets the lower cut-off position in data points.</summary>
        float LowerCutOffPositionPointValue { get; }

        /// <summary>Gets or sets the low shape factor.</summary>
        float LowShapeFactor { get; set; }

        /// <summary>Gets the Q factor from the data point values.</summary>
        float PointQFactor { get; }

        /// <summary>Gets the Q factor.</summary>
        float QFactor { get; }

        /// <summary>Gets the shape factor result.</summary>
        double ShapeFactorResult { get; }
    }

    /// <summary>The bandwidth notch parameter display info interface.</summary>
    public interface IBandwidthNotchParameterDisplayInfo
    {
    }

    /// <summary>The statistic interface.</summary>
    public interface IStatistic
    {
        /// <summary>Gets or sets the is statistic display.</summary>
        Boolean IsStatisticDisplay { get; set; }

        /// <summary>Gets the statistic range.</summary>
        StatisticRangeEnum StatisticRange { get; }
    }

    /// <summary>The statistic display info interface.</summary>
    public interface IStatisticDisplayInfo
    {
    }
}
