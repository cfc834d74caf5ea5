/*
 * Declares one search hit: min, max and peak values with their indices, and a transition type.
 */
namespace VallaLio.Impl
{
    internal interface IMarkerSearchItem
    {
        float MinVal { get; set; }

        float MaxVal { get; set; }

        float PeakVal { get; set; }

        int PeakIndex { get; set; }

        int MinIndex { get; set; }

        int MaxIndex { get; set; }

        ObneTec.MTEnum.TransitionEnum TransitionType { get; set; }
    }
}
