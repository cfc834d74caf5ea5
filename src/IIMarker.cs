/*
 * Declares one marker as seen by its owning collection. Positions are doubles; upper, lower,
 * delta-reference, data-point and display-index values are floats. It also has on and active
 * flags, and search calls that return a bool.
 */
namespace VallaLio.Impl
{
    internal interface IIMarker
    {
        IIMarkerCollection Parent { get; }

        ObneTec.MTEnum.MarkerEnum MarkerNum { get; }

        /// <summary>
        /// Although named like a method, this is a read-only property and is read without
        /// parentheses.
        /// </summary>
        double GetMarkerPosition { get; }

        double MarkerPosition { get; }

        double DeltaMarkerPosition { get; }

        float UpperMarkerValue { get; }

        float DeltaRefUpperMarkerValue { get; }

        float LowerMarkerValue { get; }

        float DeltaRefLowerMarkerValue { get; }

        float MarkerDataPointValue { get; }

        float DeltaMarkerDataPointValue { get; }

        float MarkerDisplayIndexValue { get; }

        float DeltaMarkerDisplayIndexValue { get; }

        bool IsActive { get; }

        bool IsOn { get; }

        bool PerformSearch();

        void PerformBwNotchSearch(ObneTec.MTEnum.BandwidthType type);
        /// <summary>
        /// Both searches take a direction and int start and stop bounds.
        /// </summary>
        bool SearchTarget(ObneTec.MTEnum.MarkerSearchDirection direction, int start, int stop);
        bool SearchPeak(ObneTec.MTEnum.MarkerSearchDirection direction, int start, int stop);

        ObneTec.IMarkerSearch MarkerSearch { get; }
        ObneTec.ISystemControl SysCtrl { get; }
    }
}
