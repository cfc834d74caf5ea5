/*
 * Extends IBandwidthNotchParameters with the owning marker and the bandwidth type, both read-only.
 */
using System;
using ObneTec;

namespace VallaLio.Impl
{
    internal interface IIBandwidthNotchParameters:IBandwidthNotchParameters
    {
        IIMarker ParentMkr { get; }
        MTEnum.BandwidthType Type { get; }
    }
}
