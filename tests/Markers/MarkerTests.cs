/*
 * Tests for the markers, marker searches, statistics and readouts on trace T1 of channel 1, using
 * a system shared by the whole "System" collection. xUnit builds a new instance for each test, and
 * the constructor waits for sweeps and turns marker 1 on, so each test starts with data on the
 * trace and an active marker. The private helpers return the displayed frequencies and values,
 * interpolate between points, set a search range by frequency and switch the trace's format. Tests
 * that change the format, sweep type, marker type, search range or statistics display restore them
 * in finally blocks, because later tests see the same system. After a format or sweep change the
 * code always calls Commit and then WaitForSweeps before it reads data, so FinalData holds values
 * in the new setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ObneTec;
using ObneTec.Sweep;
using VallaLio.Impl;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.Markers
{
    /// <summary>Markers and statistics on channel 1's trace 1 of the started system.</summary>
    [Collection("System")]
    public class MarkerTests
    {
        /// <summary>
        /// The collection fixture. Settings changed through it carry over to later tests unless
        /// they are put back.
        /// </summary>
        private readonly VesuviusSystem system;
        private readonly Trace trace;

        /// <summary>
        /// Waiting for sweeps here means every test reads a trace that already holds data. Turning
        /// marker 1 on gives each test a known starting state even after an earlier test switched
        /// it off.
        /// </summary>
        public MarkerTests(VesuviusSystem system)
        {
            this.system = system;
            // Held as the concrete Trace type. Marker1, Values and Frequencies all read through
            // this field.
            trace = (Trace)system.Channel1.TransmisionReflection.TraceCollection[MTEnum.TraceEnum.T1];
            system.WaitForSweeps();
            Marker1.IsOn = true;
        }

        /// <summary>
        /// Maps each of the first DisplayDatapoints entries of FrequencyIndexes into FrequencyList,
        /// so element k is the frequency of displayed point k. The list is rebuilt on every read,
        /// which is why tests copy it into a local when they index it several times.
        /// </summary>
        private List<double> Frequencies
        {
            get
            {
                // Both the index list and the frequency list come from the same ChannelComponents
                // object, so they describe the same sweep.
                IIApplicationAccessPoint access = trace.ActionClass.ChannelComponents;
                return access.FrequencyIndexes.Take(trace.ActionClass.DisplayDatapoints).Select(i => access.FrequencyList[i]).ToList();
            }
        }

        private IMarker Marker1
        {
            // Looked up on each read rather than cached, so it always returns the collection's
            // current Marker1.
            get { return trace.MarkerCollection[MTEnum.MarkerEnum.Marker1]; }
        }

        /// <summary>The displayed points of the trace.</summary>
        private List<float> Values
        {
            // Only the displayed points are kept, so Max, Min and IndexOf in the tests range over
            // exactly the points a marker can reach.
            get { return trace.FinalData.RealValues.Take(trace.ActionClass.DisplayDatapoints).ToList(); }
        }

        /// <summary>The trace read at a fractional point, as a marker there reads it.</summary>
        private static float At(List<float> v, float point)
        {
            // Linear interpolation between the two neighbouring points. For point 60.25, i is 60
            // and the result is v[60] + 0.25 * (v[61] - v[60]). At the last index, i + 1 is
            // clamped to Count - 1, which returns v[i]. The cast truncates, so point is expected
            // to be non-negative.
            int i = (int)point;
            return v[i] + (point - i) * (v[Math.Min(i + 1, v.Count - 1)] - v[i]);
        }

        /// <summary>Limits the searches to points start..stop, set by their frequencies as a caller sets them.</summary>
        private void SearchBetween(int start, int stop)
        {
            // Positions are given as frequencies, so tests can then check that the range reports
            // the same start and stop as point numbers. Callers set ApplySearchRange back to false
            // in finally, so later tests search the full sweep again.
            IMarkerSearchRange range = trace.MarkerCollection.SearchRange;
            range.StartPosition = Frequencies[start];
            range.StopPosition = Frequencies[stop];
            range.ApplySearchRange = true;
        }

        /// <summary>Sets the trace's format and waits until the sweeps show it; returns the format it had.</summary>
        private MTEnum.GraphTypeEnum Show(MTEnum.GraphTypeEnum format)
        {
            // Commit applies the format to the channel, and WaitForSweeps lets FinalData be
            // refilled in that format. The old format is returned so the caller can pass it back
            // to Show in finally.
            MTEnum.GraphTypeEnum was = trace.GraphType;
            trace.GraphType = format;
            system.Channel1.CurrentApplication.Commit();
            system.WaitForSweeps();
            return was;
        }

        [Fact]
        public void MarkerAtPointFrequencyReadsThatPoint()
        {
            // Continuous mode lets the marker sit anywhere between points. At the exact frequency
            // of point 50 it must still read point 50 and that point's value.
            trace.MarkerCollection.IsDiscreteMode = false;
            Marker1.MarkerPosition = Frequencies[50];

            // MarkerDataPointValue is a fractional point number, compared here to 3 decimals.
            Assert.Equal(50f, Marker1.MarkerDataPointValue, 3);
            Assert.Equal(trace.FinalData.RealValues[50], Marker1.UpperMarkerValue, 3);
        }

        [Fact]
        public void MarkerBetweenPointsInterpolatesTheirValues()
        {
            trace.MarkerCollection.IsDiscreteMode = false;
            List<double> f = Frequencies;
            // A quarter of the way from point 60 to point 61, so the expected point is 60.25. The
            // expected value follows the same interpolation that At uses.
            Marker1.MarkerPosition = f[60] + 0.25 * (f[61] - f[60]);

            List<float> v = trace.FinalData.RealValues;
            Assert.Equal(60.25f, Marker1.MarkerDataPointValue, 3);
            Assert.Equal(v[60] + 0.25f * (v[61] - v[60]), Marker1.UpperMarkerValue, 3);
        }

        [Fact]
        public void MarkerOnAReImagTraceReadsBothParts()
        {
            // In ReImag the upper marker value is the real part and the lower value is the
            // imaginary part at the same point.
            MTEnum.GraphTypeEnum format = Show(MTEnum.GraphTypeEnum.ReImag);
            try
            {
                // Placing the marker by point number gives an exact point, so both parts are
                // compared to 5 decimals.
                Marker1.MarkerDataPointValue = 50;
                Assert.Equal(trace.FinalData.RealValues[50], Marker1.UpperMarkerValue, 5);
                Assert.Equal(trace.FinalData.ImagValue[50], Marker1.LowerMarkerValue, 5);
            }
            finally
            {
                Show(format);
            }
        }

        [Fact]
        public void MaxAndMinSearchFindTheExtremePoints()
        {
            // The expected indexes come from the displayed points only. IndexOf returns the first
            // of several equal extremes, so on a tie the search must also land on the leftmost
            // one.
            int count = trace.ActionClass.DisplayDatapoints;
            List<float> v = trace.FinalData.RealValues.Take(count).ToList();

            Marker1.MarkerSearch.SearchType = MTEnum.MarkerSearchType.Max;
            // PerformSearch is reached through the concrete Marker type. It returns true when the
            // search found a point.
            Assert.True(((Marker)Marker1).PerformSearch());
            Assert.Equal(v.IndexOf(v.Max()), (int)Marker1.MarkerDataPointValue);

            Marker1.MarkerSearch.SearchType = MTEnum.MarkerSearchType.Min;
            Assert.True(((Marker)Marker1).PerformSearch());
            Assert.Equal(v.IndexOf(v.Min()), (int)Marker1.MarkerDataPointValue);
        }

        [Fact]
        public void MarkerFunctionsThroughTheApiMoveTheMarkerToTheSweepEnds()
        {
            // Reaches marker 1 through the public collection path rather than the helper, so the
            // API calls are exercised on the same object.
            IMarker marker = system.Channel1.TransmisionReflection.TraceCollection[MTEnum.TraceEnum.T1].MarkerCollection[MTEnum.MarkerEnum.Marker1];
            ObneTec.Sweep.IFrequencySweep sweep = system.Channel1.CurrentApplication.LinearFrequencySweep.Frequency;
            List<double> f = Frequencies;

            // MarkerToStop must move to the last displayed point, index Count - 1. MarkerToStart
            // must move to index 0.
            marker.MarkerToStop();
            Assert.Equal(f.Count - 1, (int)marker.MarkerDataPointValue);
            marker.MarkerToCenter();
            // The expected point is the one whose frequency lies nearest the sweep's CenterFreq.
            // OrderBy is stable, so if two points are equally near, the earlier one is expected.
            Assert.Equal(f.IndexOf(f.OrderBy(x => System.Math.Abs(x - sweep.CenterFreq)).First()), (int)marker.MarkerDataPointValue);
            marker.MarkerToStart();
            Assert.Equal(0, (int)marker.MarkerDataPointValue);
        }

        [Fact]
        public void PowerMarkerToCenterGoesToTheMiddleOfThePowerSweep()
        {
            // The sweep type and marker type are saved first, so finally can restore them even if
            // the test fails part way.
            IApplication app = system.Channel1.CurrentApplication;
            ILinearPowerSweep power = system.Channel1.TransmisionReflection.LinearPowerSweep;
            IPowerSweepPortPower port = power.PowerSweepPortPowerCollection.CurrentPort;
            MTEnum.MarkerTypeEnum type = trace.MarkerCollection.MarkerType;
            MTEnum.SweepTypeEnum sweep = app.SweepType;
            app.SweepType = MTEnum.SweepTypeEnum.POWER_LINEAR;
            try
            {
                app.Commit();
                system.WaitForSweeps();
                // Power marker type makes marker positions power levels, so MarkerToCenter works
                // on the power list rather than on frequencies.
                trace.MarkerCollection.MarkerType = MTEnum.MarkerTypeEnum.Power;
                // The power at each sweep point, read through PowerIndexList. With first and last
                // powers of -20 and 0, middle is -10, and the expected index is the point whose
                // power lies nearest -10.
                List<float> p = Enumerable.Range(0, power.NumPoints).Select(i => port.PowerList[port.PowerIndexList[i]]).ToList();
                float middle = (p.First() + p.Last()) / 2;
                Assert.NotEqual(0f, p.First());

                Marker1.MarkerToCenter();
                Assert.Equal(p.IndexOf(p.OrderBy(x => Math.Abs(x - middle)).First()), (int)Marker1.MarkerDataPointValue);
            }
            finally
            {
                // Marker type goes back first, then the sweep type. Commit and a wait then leave
                // the channel sweeping frequency again for the next test.
                trace.MarkerCollection.MarkerType = type;
                app.SweepType = sweep;
                app.Commit();
                system.WaitForSweeps();
            }
        }

        [Fact]
        public void StatisticsOverTheSweepMatchTheTrace()
        {
            int count = trace.ActionClass.DisplayDatapoints;
            // IsStatisticDisplay is turned off in finally, so later tests start with the
            // statistics display off.
            Statistics stats = (Statistics)trace.MarkerCollection.StatisticInfo;
            stats.IsStatisticDisplay = true;
            try
            {
                List<float> v = trace.FinalData.RealValues.Take(count).ToList();
                stats.UpdateStatistic();

                double mean = v.Average();
                // Sample standard deviation, dividing by n - 1. For the values 1, 2 and 3 the mean
                // is 2, the sum of squares is 2, and the result is sqrt(2 / 2) = 1.
                double std = System.Math.Sqrt(v.Sum(x => (x - mean) * (x - mean)) / (v.Count - 1));
                // With no range set, the statistics must cover the full sweep, matching v, which
                // holds all displayed points.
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

        [Fact]
        public void SearchRangeSetByFrequenciesLimitsTheSearch()
        {
            // The values are read before the range is applied, so the expected maximum comes from
            // the same data the marker searches.
            List<float> v = Values;
            SearchBetween(20, 150);
            try
            {
                // The frequencies set by SearchBetween must map back to exactly points 20 and 150.
                Assert.Equal(20f, trace.MarkerCollection.SearchRange.StartDataPointValue);
                Assert.Equal(150f, trace.MarkerCollection.SearchRange.StopDataPointValue);
                // Setting the search type alone must move the marker. No explicit search call
                // follows.
                Marker1.MarkerSearch.SearchType = MTEnum.MarkerSearchType.Max;
                // Skip(20).Take(131) covers points 20 to 150 inclusive (150 - 20 + 1 = 131).
                Assert.Equal(v.IndexOf(v.Skip(20).Take(131).Max()), (int)Marker1.MarkerDataPointValue);
            }
            finally
            {
                trace.MarkerCollection.SearchRange.ApplySearchRange = false;
            }
        }

        [Fact]
        public void PeakSearchFindsTheTracesPeaksInTheRange()
        {
            List<float> v = Values;
            // The same inclusive span of points 20 to 150 that the search range is set to.
            List<float> inRange = v.Skip(20).Take(131).ToList();
            MarkerPeak peak = (MarkerPeak)Marker1.MarkerPeak;
            SearchBetween(20, 150);
            try
            {
                Marker1.MarkerSearch.SearchType = MTEnum.MarkerSearchType.Peak;
                // Threshold and excursion are chosen so the search can qualify points across the
                // range. With positive polarity a Peak search is expected to find the range's
                // maximum, and with negative polarity its minimum.
                peak.Threshold = -100f;
                peak.Excursion = 1f;
                peak.Polarity = MTEnum.TransitionEnum.Positive;
                peak.Search(MTEnum.MarkerPeakSearchType.Peak);
                Assert.True(peak.LastSearchFound);
                Assert.Equal(inRange.Max(), v[(int)Marker1.MarkerDataPointValue]);

                peak.Polarity = MTEnum.TransitionEnum.Negative;
                peak.Search(MTEnum.MarkerPeakSearchType.Peak);
                Assert.True(peak.LastSearchFound);
                Assert.Equal(inRange.Min(), v[(int)Marker1.MarkerDataPointValue]);

                // The next peak after the marker: the trace rises up to it and falls after it, with no peak between.
                peak.Polarity = MTEnum.TransitionEnum.Positive;
                // From point 60, the test checks that the found point lies to the right, that the
                // trace falls right after it, and that Range(61, found - 61) (i = 61 to found - 1)
                // never falls. For found = 65, it checks v[61] <= v[62] through v[64] <= v[65].
                Marker1.MarkerDataPointValue = 60;
                peak.Search(MTEnum.MarkerPeakSearchType.FIRST_NEXT_PEAK_AFTER);
                int found = (int)Marker1.MarkerDataPointValue;
                Assert.True(peak.LastSearchFound);
                Assert.True(found > 60 && v[found] > v[found + 1]);
                Assert.All(Enumerable.Range(61, found - 61), i => Assert.True(v[i] <= v[i + 1]));
            }
            finally
            {
                trace.MarkerCollection.SearchRange.ApplySearchRange = false;
            }
        }

        [Fact]
        public void PeakSearchLeftWithTheStartSettingsFindsThePeakBeforeTheMarker()
        {
            // Marker 3 keeps the peak settings the system starts with; only the threshold is set, below the trace.
            IMarker marker = trace.MarkerCollection[MTEnum.MarkerEnum.Marker3];
            // Marker 3 is switched off in finally, so later tests see only marker 1 on.
            marker.IsOn = true;
            try
            {
                List<float> v = Values;
                marker.MarkerSearch.SearchType = MTEnum.MarkerSearchType.Peak;
                marker.MarkerPeak.Threshold = -200f;
                marker.MarkerDataPointValue = 100;
                // The search starts left of point 100.
                marker.MarkerPeak.Search(MTEnum.MarkerPeakSearchType.FIRST_PREV_PEAK_BEFORE);

                // The nearest local maximum left of the marker.
                int peak = Enumerable.Range(1, 99).Reverse().First(i => v[i] > v[i - 1] && v[i] >= v[i + 1]);
                // The expected point comes from scanning i = 99 down to 1 for a strict rise from
                // the left with a plateau allowed on the right, so on a flat top the rightmost
                // point of the plateau is expected.
                Assert.True(marker.MarkerPeak.LastSearchFound);
                Assert.Equal(peak, (int)marker.MarkerDataPointValue);
            }
            finally
            {
                marker.IsOn = false;
            }
        }

        [Fact]
        public void DeltaReferenceMarkerTurnedOnWithNoActiveMarkerCanBeDeactivated()
        {
            // The concrete collection type exposes ActiveMarkerNum, which is used below to clear
            // the active marker.
            MarkerCollection markers = (MarkerCollection)trace.MarkerCollection;
            IMarker deltaRef = trace.MarkerCollection.DeltaRefMarker;
            // Marker 1 off, no active marker and the delta reference off: the precondition that no
            // marker is active, checked by the first assert.
            Marker1.IsOn = false;
            markers.ActiveMarkerNum = MTEnum.MarkerEnum.InValid;
            deltaRef.IsOn = false;
            try
            {
                Assert.Null(trace.MarkerCollection.ActiveMarker);
                // Turning the delta reference marker on must make it the active marker.
                deltaRef.IsOn = true;
                Assert.Same(deltaRef, trace.MarkerCollection.ActiveMarker);

                // No marker was active before it, and none other is on to take its place.
                markers.ActiveMarkerNum = MTEnum.MarkerEnum.InValid;
                Assert.Null(trace.MarkerCollection.ActiveMarker);
            }
            finally
            {
                // Marker 1 is switched back on, the state the constructor sets.
                deltaRef.IsOn = false;
                Marker1.IsOn = true;
            }
        }

        [Fact]
        public void TargetSearchFindsTheNextCrossing()
        {
            // Continuous mode lets the crossing fall between points.
            trace.MarkerCollection.IsDiscreteMode = false;
            List<float> v = Values;
            MarkerTarget target = (MarkerTarget)Marker1.MarkerTarget;
            Marker1.MarkerSearch.SearchType = MTEnum.MarkerSearchType.Target;
            Marker1.MarkerDataPointValue = 60;
            // The level is 0.5 above point 60, so the crossing cannot be at the start point
            // itself. Transition Both accepts a rising or a falling crossing.
            float level = v[60] + 0.5f;
            target.Transition = MTEnum.TransitionEnum.Both;
            target.TargetValue = level;
            target.Search(MTEnum.MarkerTargetSearchType.Positive);

            float point = Marker1.MarkerDataPointValue;
            Assert.True(target.LastSearchFound);
            // The found point must lie right of 60. The marker's own reading and At at that point
            // must both equal the level, so the marker interpolates the way At does.
            Assert.True(point > 60);
            Assert.Equal(level, Marker1.UpperMarkerValue, 2);
            Assert.Equal(level, At(v, point), 2);
        }

        [Fact]
        public void BandwidthAndNotchSearchFindTheThreeDbPoints()
        {
            trace.MarkerCollection.IsDiscreteMode = false;
            IMarkerCollection markers = trace.MarkerCollection;
            List<float> v = Values;
            // The Max search puts the marker on the top, and the bandwidth is measured from there.
            // The level is 3 below the value at top.
            Marker1.MarkerSearch.SearchType = MTEnum.MarkerSearchType.Max;
            int top = (int)Marker1.MarkerDataPointValue;
            float level = v[top] - 3f;
            try
            {
                // DefinedValue is set after bandwidth search is switched on, and the parameters
                // are read afterwards, so they hold the result for a depth of 3.
                markers.ApplyBandwidthSearch = true;
                Marker1.BandwidthParameters.DefinedValue = 3f;
                IBandwidthNotchParameters bw = Marker1.BandwidthParameters;
                Assert.True(bw.FoundVal);
                // The two cutoffs must bracket the top, and the interpolated trace at each must be
                // 3 below it.
                Assert.InRange(top, bw.LowerCutOffPositionPointValue, bw.HigherCutOffPositionPointValue);
                Assert.Equal(level, At(v, bw.LowerCutOffPositionPointValue), 2);
                Assert.Equal(level, At(v, bw.HigherCutOffPositionPointValue), 2);

                // The notch below the marker's level, searched leftward from the marker.
                markers.ApplyNotchSearch = true;
                Marker1.NotchParameters.DefinedValue = 3f;
                IBandwidthNotchParameters notch = Marker1.NotchParameters;
                Assert.True(notch.FoundVal);
                // The whole notch must lie left of the top.
                Assert.True(notch.HigherCutOffPositionPointValue < top);
                Assert.Equal(level, At(v, notch.LowerCutOffPositionPointValue), 2);
                Assert.Equal(level, At(v, notch.HigherCutOffPositionPointValue), 2);
                // Every point strictly inside the cutoffs must lie below the level. For cutoffs
                // 40.3 and 47.8, from is 41 and Take(7) covers points 41 to 47.
                int from = (int)notch.LowerCutOffPositionPointValue + 1;
                Assert.All(v.Skip(from).Take((int)notch.HigherCutOffPositionPointValue - from + 1), x => Assert.True(x < level));
            }
            finally
            {
                // Both searches are switched off, so later tests do not keep recomputing bandwidth
                // or notch.
                markers.ApplyBandwidthSearch = false;
                markers.ApplyNotchSearch = false;
            }
        }

        [Fact]
        public void SearchesOnLinearMagVswrAndRealTracesFindThePointsOfTheTrace()
        {
            trace.MarkerCollection.IsDiscreteMode = false;
            IMarkerCollection markers = trace.MarkerCollection;
            // The format is saved before the loop changes it and restored with Show in finally.
            MTEnum.GraphTypeEnum format = trace.GraphType;
            // Turned on anew, marker 1 is the active marker, the one whose bandwidth is shown.
            Marker1.IsOn = false;
            Marker1.IsOn = true;
            try
            {
                foreach (MTEnum.GraphTypeEnum shown in new[] { MTEnum.GraphTypeEnum.LinearMag, MTEnum.GraphTypeEnum.VSWR, MTEnum.GraphTypeEnum.Real })
                {
                    Show(shown);
                    List<float> v = Values;
                    // Each format gets fresh Values after Show, so the expected indexes follow
                    // that format's numbers.
                    Marker1.MarkerSearch.SearchType = MTEnum.MarkerSearchType.Min;
                    Assert.Equal(v.IndexOf(v.Min()), (int)Marker1.MarkerDataPointValue);

                    Marker1.MarkerSearch.SearchType = MTEnum.MarkerSearchType.Peak;
                    // The threshold lies 1 below the minimum, so every point clears it. The
                    // excursion is a tenth of the span, scaled to the format's units.
                    Marker1.MarkerPeak.Threshold = v.Min() - 1f;
                    Marker1.MarkerPeak.Excursion = (v.Max() - v.Min()) / 10f;
                    Marker1.MarkerPeak.Polarity = MTEnum.TransitionEnum.Positive;
                    Marker1.MarkerPeak.Search(MTEnum.MarkerPeakSearchType.Peak);
                    Assert.True(Marker1.MarkerPeak.LastSearchFound, shown + " peak");
                    Assert.Equal(v.IndexOf(v.Max()), (int)Marker1.MarkerDataPointValue);

                    // Bandwidth from the maximum down to halfway to the minimum.
                    Marker1.MarkerSearch.SearchType = MTEnum.MarkerSearchType.Max;
                    int top = (int)Marker1.MarkerDataPointValue;
                    Assert.Equal(v.IndexOf(v.Max()), top);
                    // Half the span puts both cutoffs between the maximum and the minimum. For
                    // values from 1 to 3 the depth is 1, and the cutoffs read 2.
                    float depth = (v.Max() - v.Min()) / 2f;
                    markers.ApplyBandwidthSearch = true;
                    Marker1.BandwidthParameters.DefinedValue = depth;
                    IBandwidthNotchParameters bw = Marker1.BandwidthParameters;
                    Assert.True(bw.FoundVal, shown + " bandwidth");
                    Assert.InRange(top, bw.LowerCutOffPositionPointValue, bw.HigherCutOffPositionPointValue);
                    Assert.Equal(v[top] - depth, At(v, bw.LowerCutOffPositionPointValue), 4);
                    Assert.Equal(v[top] - depth, At(v, bw.HigherCutOffPositionPointValue), 4);
                    // Cleared inside the loop, so the next format starts with bandwidth search
                    // off.
                    markers.ApplyBandwidthSearch = false;
                }
            }
            finally
            {
                markers.ApplyBandwidthSearch = false;
                Show(format);
            }
        }

        [Fact]
        public void TrackingMinFollowsTheMinimumEachSweep()
        {
            // Tracking is turned off in finally so it does not keep moving marker 1 in later
            // tests.
            Marker1.MarkerSearch.SearchType = MTEnum.MarkerSearchType.Min;
            Marker1.MarkerSearch.Tracking = true;
            try
            {
                // The marker is moved off the minimum on purpose. After the next sweeps, tracking
                // must have brought it back.
                Marker1.MarkerDataPointValue = 0;
                system.WaitForSweeps();
                // Read after the wait, so the expected minimum comes from the sweep the marker
                // tracked.
                List<float> v = Values;
                Assert.Equal(v.IndexOf(v.Min()), (int)Marker1.MarkerDataPointValue);
            }
            finally
            {
                Marker1.MarkerSearch.Tracking = false;
            }
        }

        [Fact]
        public void MarkerSetsTheStartAndTheReferenceValue()
        {
            IFrequencySweep sweep = system.Channel1.CurrentApplication.LinearFrequencySweep.Frequency;
            double start = sweep.StartFreq;
            // Start frequency and reference value are saved so finally can restore both.
            float reference = trace.Scaling.ReferenceValue;
            Marker1.MarkerDataPointValue = 10;
            try
            {
                ((Marker)Marker1).SetRefValueToMarkerVal();
                Assert.Equal(Marker1.UpperMarkerValue, trace.Scaling.ReferenceValue);

                // The marker's frequency is read before the start moves, and the new start must
                // equal it.
                double position = Marker1.MarkerPosition;
                ((Marker)Marker1).SetStartToMarkerVal();
                Assert.Equal(position, sweep.StartFreq);
            }
            finally
            {
                // Commit applies the restored start to the channel before the reference value is
                // set back.
                sweep.StartFreq = start;
                system.Channel1.CurrentApplication.Commit();
                trace.Scaling.ReferenceValue = reference;
            }
        }

        [Fact]
        public void TableRowAndStatisticsReadoutShowTheValues()
        {
            Marker1.MarkerDataPointValue = 30;
            IMarkerDisplayInfo info = Marker1.MarkerDisplayInfo;
            string upper = ((MarkerDisplayInfo)info).UpperReadoutString;
            // The first space-separated token of the upper readout must parse to the marker's
            // value. The table row must end with that readout.
            Assert.Equal(Marker1.UpperMarkerValue, double.Parse(upper.Split(' ')[0]), 3);
            Assert.EndsWith(upper, info.TableReadoutString);

            IStatistic stats = trace.MarkerCollection.StatisticInfo;
            stats.IsStatisticDisplay = true;
            try
            {
                stats.UpdateStatistic();
                string readout = stats.StatisticReadout.TableReadout;
                // Each regex takes the token between the label and " dB". If there is no match,
                // Groups[1] is empty and double.Parse throws, which fails the test.
                Assert.Equal(stats.UpperMeanValue, double.Parse(Regex.Match(readout, "Mean: (\\S+) dB").Groups[1].Value), 3);
                Assert.Equal(stats.UpperPeakToPeakValue, double.Parse(Regex.Match(readout, "P-P: (\\S+) dB").Groups[1].Value), 3);
            }
            finally
            {
                stats.IsStatisticDisplay = false;
            }
        }

        [Fact]
        public void TimeMarkerReadoutShowsItsDistanceInMetres()
        {
            MTEnum.MarkerTypeEnum type = trace.MarkerCollection.MarkerType;
            // Saved and restored in finally, so later tests get the marker type they started with.
            trace.MarkerCollection.MarkerType = MTEnum.MarkerTypeEnum.MarkerTypeTime;
            try
            {
                Marker1.MarkerDataPointValue = 30;
                ObneTec.PostProcessing.IReferencePlane plane = trace.ActionClass.ChannelComponents.ReferencePlane;
                // The readout is the marker's time, or its difference to the delta reference marker while that is on.
                double time = trace.MarkerCollection.DeltaRefMarker.IsOn ? Marker1.DeltaMarkerPosition : Marker1.GetMarkerPosition;
                // Distance is time times c over the square root of the dielectric value, with
                // 1.000649 used when there is no reference plane. For 10 ns and a dielectric value
                // of 1, this gives 10e-9 * 2.99792458e8 = 2.998 m.
                double metres = time * 2.99792458e8 / Math.Sqrt(plane != null ? plane.DielectricVal : 1.000649);
                string readout = ((MarkerDisplayInfo)Marker1.MarkerDisplayInfo).PositionReadout;
                Assert.EndsWith(" m", readout);
                // The readout is compared as a ratio to 6 decimals, so only the relative error of
                // its rounding counts.
                Assert.Equal(1.0, double.Parse(readout.Split(' ')[0]) / metres, 6);
            }
            finally
            {
                trace.MarkerCollection.MarkerType = type;
            }
        }

        [Fact]
        public void TableRowOfAPhaseOrRealTraceShowsTheMarkersValue()
        {
            // The format is saved so finally can restore it with Show.
            MTEnum.GraphTypeEnum format = trace.GraphType;
            try
            {
                foreach (MTEnum.GraphTypeEnum shown in new[] { MTEnum.GraphTypeEnum.Phase, MTEnum.GraphTypeEnum.Real })
                {
                    Show(shown);
                    Marker1.MarkerDataPointValue = 50;
                    IMarkerDisplayInfo info = Marker1.MarkerDisplayInfo;
                    string row = info.TableReadoutString;
                    // The value is the first token after the marker readout text in the row.
                    string value = row.Substring(row.IndexOf(info.MarkerReadoutString) + info.MarkerReadoutString.Length).Trim().Split(' ')[0];
                    // The row shows the marker's value, or its difference to the delta reference marker while that is on.
                    float shownValue = trace.MarkerCollection.DeltaRefMarker.IsOn ? Marker1.DeltaRefUpperMarkerValue : Marker1.UpperMarkerValue;
                    Assert.Equal(shownValue, double.Parse(value), 3);
                }
            }
            finally
            {
                Show(format);
            }
        }
    }
}
