/*
 * Internal marker control for a channel. It holds a per-trace dictionary of marker collections and
 * read-only coupling and display flags, and it declares update calls for all markers, for coupled
 * markers, and for a given trace's coupled properties or search range.
 */
using System.Collections.Generic;
using ObneTec;

namespace VallaLio.Impl
{
    internal interface IIChanMarker
    {
        void UpdateForCoupleMarkersPerActiveMarkers();
        IDictionary<MTEnum.TraceEnum, IMarkerCollection> MrkList { get; }
        bool InUpdateAllMarker { get;}
        void UpdateAllMarker();
        void UpdateAllCoupleMarkers();
        bool DisplayMarkerAndReadout { get; }
        bool Couple { get ; }
        bool CoupleSearchRange { get; }

        void UpdateTraceCoupleProperties(MTEnum.TraceEnum traceNum);
        void UpdateTraceSearchRangeCoupleProperties(MTEnum.TraceEnum traceNum);
    }
}
