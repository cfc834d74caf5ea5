/*
 * Declares mean, peak-to-peak and standard-deviation readings for upper and lower values, with
 * their range and owning marker collection, plus a settable three-value struct interface.
 */
namespace VallaLio.Impl
{
    internal interface IIStatistic
    {
        IIMarkerCollection Parent { get; }

        float UpperMeanValue { get; }
        float LowerMeanValue { get; }

        float UpperPeakToPeakValue { get; }
        float LowerPeakToPeakValue { get; }

        float UpperStdDeviationValue { get; }
        float LowerStdDeviationValue { get; }

        ObneTec.MTEnum.StatisticRangeEnum StatisticRange { get; }
    }

    internal interface IIStatStruct
    {
        float PeakToPeakVal { get; set; }

        float MeanVal { get; set; }

        float StdDevVal { get; set; }
    };
}
