/*
 * Declares the marker collection for one channel and trace. It offers marker lookup by enum, the
 * active and delta-reference markers, coupling flags, a search range, and statistics and
 * bandwidth/notch state. Its Fire methods take typed MarkerEventArgs for position, peak, target,
 * multi-peak, multi-target and bandwidth/notch setup changes. Markers refer back to it through
 * IIMarker.Parent.
 */
using System.Collections.Generic;
using ObneTec;

namespace VallaLio.Impl
{
    internal interface IIMarkerCollection
    {
        MTEnum.ChannelEnum ChanNum { get; }

        MTEnum.TraceEnum TraceNum { get; }

        /// <summary>
        /// The active marker can be changed through this setter and also through SetActiveMarker,
        /// so either route is open to callers.
        /// </summary>
        MTEnum.MarkerEnum ActiveMarkerNum { get; set; }

        IIParentTrace ParentTrace { get; }

        bool CoupleMrkr { get; }

        bool CoupleSearchRange { get; }

        void SetActiveMarker(MTEnum.MarkerEnum markerNum);

        void SetAnyMarkerOn();

        void FireMarkerPositionChangedEvent(MarkerEventArgs<double> mrkEvent);
        void FireMarkerPeakChangedEvent(MarkerEventArgs<IMarkerPeakVariable> mrkPeak);
        void FireMarkerTargetChangedEvent(MarkerEventArgs<IMarkerTargetVariable> mrkTarget);

        void FireMarkerMultiPeakChangedEvent(MarkerEventArgs<IMarkerPeakVariable> mrkPeak);
        void FireMarkerMultiTargetChangedEvent(MarkerEventArgs<IMarkerTargetVariable> mrkTarget);
        void FireMarkerBandwidthNotchSetupChangedEvent(MarkerEventArgs<IBandwidthNotchParameters> mrkBW, MTEnum.BandwidthType type);

        bool DeltaRefMode { get; }

        ObneTec.IMarker DeltaRefMarker { get; }

        ObneTec.IMarker ActiveMarker { get; }

        MTEnum.MarkerTypeEnum MarkerType { get; }

        bool IsDiscreteMode { get; }

        void FireIsStatisticDisplayEvent();

        IIChanMarker ParentChanMrkr { get; }

        void MarkerTurnOnOffChange(MTEnum.MarkerEnum mNum);

        bool DisplayMarkerAndReadout { get; }

        IStatistic StatisticInfo { get; }

        /// <summary>
        /// Both update calls take the calling marker's number, as CheckForCoupleProperties does
        /// below; CheckForCoupleSearchRangeProperties takes none.
        /// </summary>
        void UpdateStatisticInfoIfNeeded(ObneTec.MTEnum.MarkerEnum callerMrkNum);
        void UpdateBwNotchInfoIfNeeded(ObneTec.MTEnum.MarkerEnum callerMrkNum, ObneTec.MTEnum.BandwidthType type);

        void CheckForCoupleProperties(ObneTec.MTEnum.MarkerEnum callerMrkNum);
        void CheckForCoupleSearchRangeProperties();

        IMarkerSearchRange SearchRange { get; set; }

        MarkerCollectionHelper Helper { get; }

        int TotalDataPoints { get; }
        int TotalPointsMinus1 { get; }

        bool ApplyBandwidthSearch { get; }
        bool ApplyNotchSearch { get; }

        /// <summary>
        /// The indexer is read-only, and with GetEnumerator below it lets callers look markers up
        /// by enum or loop over them with foreach without an IEnumerable implementation.
        /// </summary>
        ObneTec.IMarker this[MTEnum.MarkerEnum key] { get; }

        IEnumerator<ObneTec.IMarker> GetEnumerator();
    }
}
