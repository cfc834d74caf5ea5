using System.Collections.Generic;
using System.Linq;
using ObneTec;
using VallaLio.Impl;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.Markers
{
    /// <summary>Markers and statistics on channel 1's trace 1 of the started system.</summary>
    [Collection("System")]
    public class MarkerTests
    {
        private readonly VesuviusSystem system;
        private readonly Trace trace;

        public MarkerTests(VesuviusSystem system)
        {
            this.system = system;
            trace = (Trace)system.Channel1.TransmisionReflection.TraceCollection[MTEnum.TraceEnum.T1];
            system.WaitForSweeps();
        }

        private List<double> Frequencies
        {
            get
            {
                IIApplicationAccessPoint access = trace.ActionClass.ChannelComponents;
                return access.FrequencyIndexes.Take(trace.ActionClass.DisplayDatapoints).Select(i => access.FrequencyList[i]).ToList();
            }
        }

        private IMarker Marker1
        {
            get { return trace.MarkerCollection[MTEnum.MarkerEnum.Marker1]; }
        }

        [Fact]
        public void MarkerAtPointFrequencyReadsThatPoint()
        {
            trace.MarkerCollection.IsDiscreteMode = false;
            Marker1.MarkerPosition = Frequencies[50];

            Assert.Equal(50f, Marker1.MarkerDataPointValue, 3);
            Assert.Equal(trace.FinalData.RealValues[50], Marker1.UpperMarkerValue, 3);
        }

        [Fact]
        public void MarkerBetweenPointsInterpolatesTheirValues()
        {
            trace.MarkerCollection.IsDiscreteMode = false;
            List<double> f = Frequencies;
            Marker1.MarkerPosition = f[60] + 0.25 * (f[61] - f[60]);

            List<float> v = trace.FinalData.RealValues;
            Assert.Equal(60.25f, Marker1.MarkerDataPointValue, 3);
            Assert.Equal(v[60] + 0.25f * (v[61] - v[60]), Marker1.UpperMarkerValue, 3);
        }

        [Fact]
        public void MaxAndMinSearchFindTheExtremePoints()
        {
            int count = trace.ActionClass.DisplayDatapoints;
            List<float> v = trace.FinalData.RealValues.Take(count).ToList();

            Marker1.MarkerSearch.SearchType = MTEnum.MarkerSearchType.Max;
            Assert.True(((Marker)Marker1).PerformSearch());
            Assert.Equal(v.IndexOf(v.Max()), (int)Marker1.MarkerDataPointValue);

            Marker1.MarkerSearch.SearchType = MTEnum.MarkerSearchType.Min;
            Assert.True(((Marker)Marker1).PerformSearch());
            Assert.Equal(v.IndexOf(v.Min()), (int)Marker1.MarkerDataPointValue);
        }

        [Fact]
        public void MarkerFunctionsThroughTheApiMoveTheMarkerToTheSweepEnds()
        {
            IMarker marker = system.Channel1.TransmisionReflection.TraceCollection[MTEnum.TraceEnum.T1].MarkerCollection[MTEnum.MarkerEnum.Marker1];
            ObneTec.Sweep.IFrequencySweep sweep = system.Channel1.CurrentApplication.LinearFrequencySweep.Frequency;
            List<double> f = Frequencies;

            marker.MarkerToStop();
            Assert.Equal(f.Count - 1, (int)marker.MarkerDataPointValue);
            marker.MarkerToCenter();
            Assert.Equal(f.IndexOf(f.OrderBy(x => System.Math.Abs(x - sweep.CenterFreq)).First()), (int)marker.MarkerDataPointValue);
            marker.MarkerToStart();
            Assert.Equal(0, (int)marker.MarkerDataPointValue);
        }

        [Fact]
        public void StatisticsOverTheSweepMatchTheTrace()
        {
            int count = trace.ActionClass.DisplayDatapoints;
            Statistics stats = (Statistics)trace.MarkerCollection.StatisticInfo;
            stats.IsStatisticDisplay = true;
            try
            {
                List<float> v = trace.FinalData.RealValues.Take(count).ToList();
                stats.UpdateStatistic();

                double mean = v.Average();
                double std = System.Math.Sqrt(v.Sum(x => (x - mean) * (x - mean)) / (v.Count - 1));
                Assert.Equal(MTEnum.StatisticRangeEnum.FullSweep, stats.StatisticRange);
                Assert.Equal(mean, stats.UpperMeanValue, 2);
                Assert.Equal(v.Max() - v.Min(), stats.UpperPeakToPeakValue, 2);
                Assert.Equal(std, stats.UpperStdDeviationValue, 2);
            }
            finally
            {
                stats.IsStatisticDisplay = false;
            }
        }
    }
}
