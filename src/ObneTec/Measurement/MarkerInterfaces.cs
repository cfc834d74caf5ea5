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

        /// <summary>Update marker index.</summary>
        void UpdateMarkerIndex();

        /// <summary>Update marker.</summary>
        void UpdateMarker();

        /// <summary>Gets the sys ctrl.</summary>
        ISystemControl SysCtrl { get; }

        /// <summary>Gets the marker position.</summary>
        double GetMarkerPosition { get; }

        /// <summary>Gets or sets the delta marker position.</summary>
        double DeltaMarkerPosition { get; set; }

        /// <summary>Gets or sets the marker display info.</summary>
        IMarkerDisplayInfo MarkerDisplayInfo { get; set; }

        /// <summary>Gets the delta ref lower marker value.</summary>
        float DeltaRefLowerMarkerValue { get; }

        /// <summary>Gets the delta ref upper marker value.</summary>
        float DeltaRefUpperMarkerValue { get; }

        /// <summary>Marker to center.</summary>
        void MarkerToCenter();

        /// <summary>Marker to ref.</summary>
        void MarkerToRef();

        /// <summary>Marker to start.</summary>
        void MarkerToStart();

        /// <summary>Marker to stop.</summary>
        void MarkerToStop();

        /// <summary>Set ref value to marker val.</summary>
        void SetRefValueToMarkerVal();

        /// <summary>Set start to marker val.</summary>
        void SetStartToMarkerVal();

        /// <summary>Set stop to marker val.</summary>
        void SetStopToMarkerVal();

        /// <summary>Set center to marker val.</summary>
        void SetCenterToMarkerVal();

        /// <summary>Gets or sets the delta marker data point value.</summary>
        float DeltaMarkerDataPointValue { get; set; }

        /// <summary>Gets or sets the delta marker display index value.</summary>
        float DeltaMarkerDisplayIndexValue { get; set; }

        /// <summary>Gets the draw mkr.</summary>
        bool DrawMkr { get; }

        /// <summary>Search peak.</summary>
        bool SearchPeak(MTEnum.MarkerSearchDirection direction, int start, int stop);

        /// <summary>Search target.</summary>
        bool SearchTarget(MTEnum.MarkerSearchDirection direction, int start, int stop);

        /// <summary>Perform bw notch search.</summary>
        void PerformBwNotchSearch(MTEnum.BandwidthType type);

        /// <summary>Perform search.</summary>
        bool PerformSearch();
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

        /// <summary>Gets the multi peak.</summary>
        IMarkerMultiPeak MultiPeak { get; }

        /// <summary>Gets the multi target.</summary>
        IMarkerMultiTarget MultiTarget { get; }

        /// <summary>Gets or sets the marker type.</summary>
        MarkerTypeEnum MarkerType { get; set; }

        /// <summary>Gets or sets the apply bandwidth search.</summary>
        bool ApplyBandwidthSearch { get; set; }

        /// <summary>Gets or sets the apply notch search.</summary>
        bool ApplyNotchSearch { get; set; }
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
        /// <summary>Get enumerator.</summary>
        IEnumerator<IMarkerSearch> GetEnumerator();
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

        /// <summary>Search.</summary>
        void Search(MTEnum.MarkerPeakSearchType type);

        /// <summary>Gets the last search found.</summary>
        bool LastSearchFound { get; }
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

        /// <summary>Search.</summary>
        void Search(MTEnum.MarkerTargetSearchType type);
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

        /// <summary>Gets the last search found.</summary>
        bool LastSearchFound { get; }
    }

    /// <summary>The marker multi peak interface.</summary>
    public interface IMarkerMultiPeak : IMarkerPeakVariable
    {
        /// <summary>Search.</summary>
        void Search();

        /// <summary>Gets the last search found.</summary>
        bool LastSearchFound { get; }
    }

    /// <summary>The marker multi target interface.</summary>
    public interface IMarkerMultiTarget : IMarkerTargetVariable
    {
        /// <summary>Search.</summary>
        void Search();

        /// <summary>Gets the last search found.</summary>
        bool LastSearchFound { get; }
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
        /// <summary>Gets the marker readout string.</summary>
        string MarkerReadoutString { get; }

        /// <summary>Gets the table readout string.</summary>
        string TableReadoutString { get; }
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

        /// <summary>Gets the in update all marker.</summary>
        Boolean InUpdateAllMarker { get; }

        /// <summary>Update all marker.</summary>
        void UpdateAllMarker();

        /// <summary>Turn off all markers in channel.</summary>
        void TurnOffAllMarkersInChannel();

        /// <summary>Apply active trace search range to all traces.</summary>
        void ApplyActiveTraceSearchRangeToAllTraces();

        /// <summary>Set all marker on or off.</summary>
        void SetAllMarkerOnOrOff(Boolean on);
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

        /// <summary>Update statistic.</summary>
        void UpdateStatistic();

        /// <summary>Gets the lower mean value.</summary>
        float LowerMeanValue { get; }

        /// <summary>Gets the lower peak to peak value.</summary>
        float LowerPeakToPeakValue { get; }

        /// <summary>Gets the lower std deviation value.</summary>
        float LowerStdDeviationValue { get; }

        /// <summary>Gets the upper mean value.</summary>
        float UpperMeanValue { get; }

        /// <summary>Gets the upper peak to peak value.</summary>
        float UpperPeakToPeakValue { get; }

        /// <summary>Gets the upper std deviation value.</summary>
        float UpperStdDeviationValue { get; }

        /// <summary>Gets the statistic readout.</summary>
        IStatisticDisplayInfo StatisticReadout { get; }
    }

    /// <summary>The statistic display info interface.</summary>
    public interface IStatisticDisplayInfo
    {
        /// <summary>Gets the table readout.</summary>
        string TableReadout { get; }
    }
}
