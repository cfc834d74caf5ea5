/*
 * Exercises channel 1's transmission/reflection application against the shared instrument fixture.
 * Each test sets a sweep (linear, log, harmonic, segmented or power), commits it through
 * IApplication.Commit and waits with WaitForSweeps. It then compares the stimulus list or the
 * measured data with values computed in the test. The constructor records the linear sweep's
 * start, stop and point count, and Dispose puts them back, so tests in the "System" collection
 * leave one another the same channel. PointFrequencies reads the frequencies actually sent, in
 * sweep order, and PowerSweepFromTheStartTests builds its own system with the power sweep already
 * set at start-up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AC_Ham;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.Sweep;
using ObneTec.VNAException;
using VallaLio.Impl;
using VallaLio.Impl.Sweep;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.Sweep
{
    /// <summary>
    /// Channel 1's sweeps: the settings, the list sent to the instrument and the points that come back.
    /// </summary>
    [Collection("System")]
    public class FrequencySweepTests : IDisposable
    {
        /// <summary>
        /// Shared by every test in the collection and changed by them, so each test undoes what it
        /// sets, in its finally block or through Dispose.
        /// </summary>
        private readonly VesuviusSystem system;
        /// <summary>
        /// Read in the constructor, before the test body runs, so Dispose can put the linear sweep
        /// back after tests that call Apply or change the points.
        /// </summary>
        private readonly double start, stop;
        private readonly int points;

        /// <summary>
        /// xUnit builds one instance per test, so the restore values are read afresh before each
        /// test.
        /// </summary>
        public FrequencySweepTests(VesuviusSystem system)
        {
            this.system = system;
            start = Frequency.StartFreq;
            stop = Frequency.StopFreq;
            points = Frequency.NumPoints;
        }

        /// <summary>Puts channel 1 back on the linear sweep it had before the test.</summary>
        public void Dispose()
        {
            // The sweep type goes back first, then points, then start/stop, and Commit sends all
            // of it together; without the Commit the restored settings would stay on the object
            // only.
            IApplication app = (IApplication)Tr;
            app.SweepType = MTEnum.SweepTypeEnum.LinearFrequency;
            Frequency.NumPoints = points;
            Frequency.ConfigureStartStopFreq(start, stop);
            app.Commit();
        }

        /// <summary>
        /// Read through system.Channel1 on every access rather than cached, so each use goes to the
        /// channel's current transmission/reflection object.
        /// </summary>
        private ITransmissionReflection Tr
        {
            get { return system.Channel1.TransmisionReflection; }
        }

        private IFrequencySweep Frequency
        {
            get { return Tr.LinearFrequencySweep.Frequency; }
        }

        /// <summary>The stimulus frequency of each point, as sent to the instrument.</summary>
        private List<double> PointFrequencies
        {
            get
            {
                // Only trace T1 is read. Take keeps the first DisplayDatapoints indexes, and each
                // index is looked up in FrequencyList, so the result has one frequency per
                // displayed point in sweep order; in the power sweep test all 11 entries are 2
                // GHz.
                Trace trace = (Trace)Tr.TraceCollection[MTEnum.TraceEnum.T1];
                IIApplicationAccessPoint access = trace.ActionClass.ChannelComponents;
                return access.FrequencyIndexes.Take(trace.ActionClass.DisplayDatapoints).Select(i => access.FrequencyList[i]).ToList();
            }
        }

        /// <summary>
        /// Sets start, stop and points, then commits and waits, so callers read the results of a
        /// completed sweep on the new settings.
        /// </summary>
        private void Apply(double start, double stop, int points)
        {
            Frequency.StartFreq = start;
            Frequency.StopFreq = stop;
            Frequency.NumPoints = points;
            ((IApplication)Tr).Commit();
            system.WaitForSweeps();
        }


        [Fact]
        public void HarmonicSweepPutsEveryPointOnAMultipleOfStart()
        {
            // With 1 GHz to 3.5 GHz, a sweep on multiples of the start can only reach 3 GHz, so
            // the harmonic sweep should leave 3 points (1, 2 and 3 GHz) and the list the test
            // expects ends with -1.0 after them.
            Apply(1e9, 3.5e9, 51);

            ((VallaLio.Impl.Sweep.FrequencySweep)Frequency).CreateHarmonicSweep();
            ((IApplication)Tr).Commit();
            system.WaitForSweeps();

            Assert.Equal(3e9, Frequency.StopFreq);
            Assert.Equal(3, Frequency.NumPoints);
            Assert.Equal(new[] { 1e9, 2e9, 3e9, -1.0 }, Frequency.FrequencyList);
            Assert.True(Frequency.IsHarmonicSweep);
        }


        /// <summary>
        /// Each case gives a request and the value and enum it snaps to: 2500 Hz becomes 3 kHz,
        /// 1400 Hz becomes 1 kHz and 12 Hz becomes 10 Hz.
        /// </summary>
        [Theory]
        [InlineData(2500.0, 3000.0, MTEnum.IFBWEnum.IFBW_THREE_KHZ)]
        [InlineData(1400.0, 1000.0, MTEnum.IFBWEnum.IFBW_ONE_KHZ)]
        [InlineData(12.0, 10.0, MTEnum.IFBWEnum.IFBW_TEN)]
        public void IfBandwidthSnapsToTheNearestStep(double requested, double expected, MTEnum.IFBWEnum expectedEnum)
        {
            IApplication app = (IApplication)Tr;
            // No Commit is made; the snapped value is expected to read back straight after the
            // setter.
            app.IFBWVal = requested;

            Assert.Equal(expected, app.IFBWVal);
            Assert.Equal(expectedEnum, app.IFBW);
        }

        [Fact]
        public void LogSweepSpacesThePointsByEqualRatios()
        {
            ((IApplication)Tr).SweepType = MTEnum.SweepTypeEnum.LogFrequency;
            // The sweep type is set first, so Apply's Commit carries it. From 1e7 to 1e9 is two
            // decades over 4 intervals, so each point is 10^0.5 (about 3.162) times the last: 1e7,
            // 3.16e7, 1e8, 3.16e8, 1e9.
            Apply(1e7, 1e9, 5);

            List<double> f = PointFrequencies;
            Assert.Equal(5, f.Count);
            for (int i = 0; i < 5; i++)
            {
                // The ratio is compared with 1 to 6 decimal places, which tolerates floating-point
                // error in the gigahertz values.
                Assert.Equal(1.0, f[i] / (1e7 * Math.Pow(10, 0.5 * i)), 6);
            }
        }

        [Fact]
        public void SegmentedSweepRunsTheSegmentsOneAfterTheOther()
        {
            IFreqBasedSegmentedSweep segments = Tr.LinearSegmentedSweep.FreqBased;
            ((IApplication)Tr).SweepType = MTEnum.SweepTypeEnum.FREQ_SEGMENTED;
            try
            {
                // Segments[0] is filled in and AddSegment appends a second one. 1 to 2 GHz over 11
                // points gives 100 MHz steps, and 3 to 4 GHz over 5 points gives 250 MHz steps.
                SetSegment(segments.Segments[0], 1e9, 2e9, 11);
                SetSegment(segments.AddSegment(), 3e9, 4e9, 5);
                ((IApplication)Tr).Commit();
                system.WaitForSweeps();

                IEnumerable<double> first = Enumerable.Range(0, 11).Select(i => 1e9 + i * 1e8);
                IEnumerable<double> second = Enumerable.Range(0, 5).Select(i => 3e9 + i * 2.5e8);
                Assert.Equal(first.Concat(second), PointFrequencies);

                // Segment 1's points (up, down), its start alone (the stop stays), its IF bandwidth and power, then under
                // StartStepSizeSpan its points (the step stays, the stop moves) and its start alone (step and points stay, the stop
                // follows), changed while it sweeps, reach the instrument.
                IFrequencySweepSegment segment = segments.Segments[0];
                // stops[k] is the stop expected after changes[k]. The first four changes keep 2
                // GHz. StartStepSizeSpan then keeps the 100 MHz step (1.5 to 2 GHz over 6 points),
                // so 8 points end at 1.5 + 7 × 0.1 = 2.2 GHz. A start of 1.2 GHz, with step and
                // points kept, gives 1.9 GHz.
                double[] stops = { 2e9, 2e9, 2e9, 2e9, 2.2e9, 1.9e9 };
                Action[] changes = { () => segment.NumPoints = 21, () => segment.NumPoints = 6, () => segment.StartFreq = 1.5e9,
                    () => { segment.SegmentIFBW = 1000; segment.PowerCollections[MTEnum.PortNumberEnum.Port1].SrcPower = -5; },
                    () => { segment.VariableSpanType = MTEnum.VariableSpanTypeEnum.StartStepSizeSpan; segment.NumPoints = 8; },
                    () => segment.StartFreq = 1.2e9 };
                // The changes build on one another: each is committed and swept before it is
                // checked, and the next one starts from that state.
                for (int k = 0; k < changes.Length; k++)
                {
                    changes[k]();
                    ((IApplication)Tr).Commit();
                    system.WaitForSweeps();

                    // Precision 0 compares the stop to the nearest hertz.
                    Assert.Equal(stops[k], segment.StopFreq, 0);
                    // The expected step comes from the expected stop and the segment's current
                    // start and points; after 6 points on 1 to 2 GHz, for example, it is 1e9 / 5 =
                    // 200 MHz. The second segment stays unchanged throughout, and both sides are
                    // rounded to whole hertz.
                    double step = (stops[k] - segment.StartFreq) / (segment.NumPoints - 1);
                    Assert.Equal(Enumerable.Range(0, segment.NumPoints).Select(i => Math.Round(segment.StartFreq + i * step)).Concat(second),
                        PointFrequencies.Select(f => Math.Round(f)));
                }
            }
            finally
            {
                // Clears the table in finally, so the segments built here don't carry over into
                // later tests even if an assert fails.
                segments.ClearAllSegments();
            }
        }

        /// <summary>The index-based segmented sweep entered through ObneTec sends its segments one after the other, its table saved, cleared and
        /// recalled sends them again (a blank file name is refused), a segment changed while it runs reaches the instrument, the frequency-based
        /// sweep entered afterwards sends its own table again, and a channel setup saved and recalled brings both tables back as they were.</summary>
        [Fact]
        public void IndexBasedSegmentedSweepRunsTheSegmentsAndTakesAChange()
        {
            IIndexBasedSegmentedSweep segments = Tr.LinearSegmentedSweep.IndexBased;
            IApplication app = (IApplication)Tr;
            // A unique name in the temp folder; the segment table is saved as ".xml" and the
            // channel setup as ".zip".
            string file = Path.Combine(Path.GetTempPath(), "segments-" + Guid.NewGuid().ToString("N"));
            app.SweepType = MTEnum.SweepTypeEnum.INDEX_SEGMENTED;
            try
            {
                // Checks that the sweep type reads back before any Commit.
                Assert.Equal(MTEnum.SweepTypeEnum.INDEX_SEGMENTED, app.SweepType);
                SetSegment(segments.Segments[0], 1e9, 2e9, 11);
                SetSegment(segments.AddSegment(), 3e9, 4e9, 5);
                IEnumerable<double> second = Enumerable.Range(0, 5).Select(i => 3e9 + i * 2.5e8);

                app.Commit();
                system.WaitForSweeps();
                List<double> swept = PointFrequencies;
                Assert.Equal(Enumerable.Range(0, 11).Select(i => 1e9 + i * 1e8).Concat(second).Select(f => Math.Round(f)), swept.Select(f => Math.Round(f)));
                // The table is saved, cleared and committed, so a sweep runs without it before the
                // recall. The recalled sweep must then match the saved list exactly, not just
                // after rounding.
                Assert.True(segments.SaveSegmentTable(file + ".xml"));
                segments.ClearAllSegments();
                app.Commit();
                system.WaitForSweeps();
                Assert.True(segments.RecallSegmentTable(file + ".xml"));
                app.Commit();
                system.WaitForSweeps();
                Assert.Equal(new[] { 1e9, 2e9, 11, 3e9, 4e9, 5 }, segments.Segments.SelectMany(s => new[] { s.StartFreq, s.StopFreq, s.NumPoints }));
                Assert.Equal(swept, PointFrequencies);
                // An empty file name makes the recall return false, and the sweep that follows
                // must be unchanged.
                Assert.False(segments.RecallSegmentTable(""));
                system.WaitForSweeps();
                Assert.Equal(swept, PointFrequencies);
                // 11 points rebuilds the recalled table, while 21 points gives 1e9 / 20 = 50 MHz
                // steps, the step the StartStepSizeSpan check below relies on.
                foreach (int segPoints in new[] { 11, 21 })
                {
                    segments.Segments[0].NumPoints = segPoints;
                    app.Commit();
                    system.WaitForSweeps();

                    IEnumerable<double> first = Enumerable.Range(0, segPoints).Select(i => 1e9 + i * 1e9 / (segPoints - 1));
                    Assert.Equal(first.Concat(second).Select(f => Math.Round(f)), PointFrequencies.Select(f => Math.Round(f)));
                }

                // Under StartStepSizeSpan the recalled segment 1's start alone moves: step (50 MHz) and points stay, the stop follows;
                // segment 2 may start below segment 1's stop, as only index-based segments do.
                segments.Segments[0].VariableSpanType = MTEnum.VariableSpanTypeEnum.StartStepSizeSpan;
                // Segment 1 keeps 21 points at 50 MHz, so a start of 1.2 GHz ends at 1.2 + 20 ×
                // 0.05 = 2.2 GHz. Segment 2, running 2 to 4 GHz over 5 points, steps 500 MHz.
                segments.Segments[0].StartFreq = 1.2e9;
                segments.Segments[1].StartFreq = 2e9;
                app.Commit();
                system.WaitForSweeps();
                Assert.Equal(new[] { 2.2e9, 21.0 }, new[] { Math.Round(segments.Segments[0].StopFreq), segments.Segments[0].NumPoints });
                IEnumerable<double> indexList = Enumerable.Range(0, 21).Select(i => 1.2e9 + i * 5e7).Concat(Enumerable.Range(0, 5).Select(i => 2e9 + i * 5e8));
                Assert.Equal(indexList.Select(f => Math.Round(f)), PointFrequencies.Select(f => Math.Round(f)));

                // The frequency-based table is filled while the index-based sweep is active, with
                // the same segments used at first, and takes effect when the sweep type changes
                // below.
                SetSegment(Tr.LinearSegmentedSweep.FreqBased.Segments[0], 1e9, 2e9, 11);
                SetSegment(Tr.LinearSegmentedSweep.FreqBased.AddSegment(), 3e9, 4e9, 5);
                IEnumerable<double> freqList = Enumerable.Range(0, 11).Select(i => 1e9 + i * 1e8).Concat(second);
                app.SweepType = MTEnum.SweepTypeEnum.FREQ_SEGMENTED;
                app.Commit();
                system.WaitForSweeps();
                Assert.Equal(freqList, PointFrequencies.Select(f => Math.Round(f)));

                // A channel setup saved and recalled brings both tables back as they were.
                system.Channel1.SaveChannelSetup(file + ".zip");
                // Both tables are cleared, so only the recalled setup can bring them back.
                segments.ClearAllSegments();
                Tr.LinearSegmentedSweep.FreqBased.ClearAllSegments();
                system.Channel1.RecallChannelSetup(file + ".zip");
                app.Commit();
                system.WaitForSweeps();
                // The recalled setup comes back on the frequency-based sweep that was active when
                // it was saved.
                Assert.Equal(freqList, PointFrequencies.Select(f => Math.Round(f)));
                app.SweepType = MTEnum.SweepTypeEnum.INDEX_SEGMENTED;
                // Switching back shows the index table was recalled too. Segment 1 still gives the
                // first 21 points of indexList, and segment 2, running 1.5 to 4 GHz over 5 points,
                // steps 625 MHz.
                segments.Segments[1].StartFreq = 1.5e9;
                app.Commit();
                system.WaitForSweeps();
                Assert.Equal(indexList.Take(21).Concat(Enumerable.Range(0, 5).Select(i => 1.5e9 + i * 6.25e8)).Select(f => Math.Round(f)),
                    PointFrequencies.Select(f => Math.Round(f)));
            }
            finally
            {
                // Both tables are cleared and both files deleted whatever the outcome; File.Delete
                // does nothing when a file doesn't exist.
                segments.ClearAllSegments();
                Tr.LinearSegmentedSweep.FreqBased.ClearAllSegments();
                File.Delete(file + ".xml");
                File.Delete(file + ".zip");
            }
        }

        /// <summary>An application without a sweep range of its own (here harmonics) reports the index-based segmented sweep's display
        /// range as transmission/reflection does: its first index as start, its last as stop.</summary>
        [Fact]
        public void AnotherApplicationOnTheIndexBasedSegmentedSweepReportsItsFirstIndexAsStart()
        {
            // Cast to the concrete class for AppActionClass, ChannelNumber, ChannelComponents and
            // AppConfig, which the harmonic application is built from.
            TransmisionReflection tr = (TransmisionReflection)Tr;
            // Read before the HarmonicApp is created and assigned back inside the try, so the
            // channel components hold this gain ranging object while the ranges are compared.
            IGainRanging gainRanging = tr.ChannelComponents.GainRanging;
            IIndexBasedSegmentedSweep segments = Tr.LinearSegmentedSweep.IndexBased;
            ((IApplication)Tr).SweepType = MTEnum.SweepTypeEnum.INDEX_SEGMENTED;
            using (HarmonicApp harmonic = new HarmonicApp(tr.AppActionClass, tr.ChannelNumber))
            {
                try
                {
                    tr.ChannelComponents.GainRanging = gainRanging;
                    // The harmonic application takes transmission/reflection's configuration, so
                    // both see the same index-based segment.
                    harmonic.AppConfig = tr.AppConfig;
                    SetSegment(segments.Segments[0], 1e9, 2e9, 11);
                    ((IApplication)Tr).Commit();
                    system.WaitForSweeps();
                    Assert.Equal(new[] { tr.StartRange, tr.StopRange }, new[] { harmonic.StartRange, harmonic.StopRange });
                    // Rules out a match where both applications simply report the same start and
                    // stop.
                    Assert.NotEqual(harmonic.StartRange, harmonic.StopRange);
                }
                finally
                {
                    segments.ClearAllSegments();
                }
            }
        }

        /// <summary>A descending index-based segment takes a negative step as given: under StartStepSizeSpan the stop follows below the start.</summary>
        [Fact]
        public void IndexBasedSegmentTakesANegativeStepForADescendingSweep()
        {
            IIndexBasedSegmentedSweep segments = Tr.LinearSegmentedSweep.IndexBased;
            try
            {
                IFrequencySweepSegment segment = segments.Segments[0];
                // The segment runs 2 GHz down to 1 GHz over 11 points (-100 MHz steps). A step of
                // -50 MHz keeps the start and the 11 points, so the stop becomes 2e9 + 10 × -5e7 =
                // 1.5 GHz.
                SetSegment(segment, 2e9, 1e9, 11);
                segment.VariableSpanType = MTEnum.VariableSpanTypeEnum.StartStepSizeSpan;
                segment.StepSize = -5e7;
                Assert.Equal(new[] { -5e7, 1.5e9 }, new[] { segment.StepSize, Math.Round(segment.StopFreq) });
            }
            finally
            {
                segments.ClearAllSegments();
            }
        }

        /// <summary>A segmented sweep with averaging on (OnePointSmoothing) takes each sweep's S11 as measured, without the running mean of the linear sweep.</summary>
        [Fact]
        public void SegmentedSweepWithAveragingOnTakesEachSweepAsMeasured()
        {
            IFreqBasedSegmentedSweep segments = Tr.LinearSegmentedSweep.FreqBased;
            IAveraging averaging = Tr.Averaging;
            IApplication app = (IApplication)Tr;
            app.SweepType = MTEnum.SweepTypeEnum.FREQ_SEGMENTED;
            try
            {
                SetSegment(segments.Segments[0], 1e9, 2e9, 11);
                // Smoothing with factor 4 is turned on, and RestartSweep starts the count afresh;
                // the count must reach 4 within 10 seconds before the bench changes.
                averaging.Type = MTEnum.AveragingTypeEnum.OnePointSmoothing;
                averaging.AveragingFactor = 4;
                averaging.AveragingIsOn = true;
                app.Commit();
                system.Channel1.RestartSweep();
                app.Commit();
                Assert.True(SpinWait.SpinUntil(() => averaging.AveragingSweepCount == 4, 10000), "the averaging count did not reach the factor");

                // Switching the simulated port 1 termination to open changes S11. A running mean
                // would still mix earlier sweeps into the next result, while a sweep taken as
                // measured matches the unaveraged one.
                SimulatedBench.Port1 = PortTermination.Open;
                system.WaitForSweeps();
                // The first 11 values are the single segment's 11 points.
                List<FloatComplex> withAveraging = app.TraceCollection[0].Response.DataBuffer.Take(11).ToList();
                averaging.AveragingIsOn = false;
                app.Commit();
                system.WaitForSweeps();
                List<FloatComplex> open = app.TraceCollection[0].Response.DataBuffer.Take(11).ToList();
                for (int i = 0; i < 11; i++)
                {
                    // The sum of the absolute real and imaginary differences must stay below 1e-6
                    // at every point.
                    Assert.True(Math.Abs((withAveraging[i] - open[i]).Real) + Math.Abs((withAveraging[i] - open[i]).Imag) < 1e-6, "point " + i + " holds the running mean");
                }
            }
            finally
            {
                // Puts back the device termination, averaging off with factor 1 and an empty
                // table, then commits and sweeps, so later tests don't start on averaged or
                // open-port data.
                SimulatedBench.Port1 = PortTermination.Device;
                averaging.AveragingIsOn = false;
                averaging.AveragingFactor = 1;
                segments.ClearAllSegments();
                app.Commit();
                system.WaitForSweeps();
            }
        }

        /// <summary>A segment table changed while the segmented sweep runs is judged anew for a harmonic sweep (every point a multiple of the step).</summary>
        [Fact]
        public void SegmentChangedWhileTheSegmentedSweepRunsSetsTheHarmonicSweepAnew()
        {
            IFreqBasedSegmentedSweep segments = Tr.LinearSegmentedSweep.FreqBased;
            ((IApplication)Tr).SweepType = MTEnum.SweepTypeEnum.FREQ_SEGMENTED;
            try
            {
                // 100 MHz to 1 GHz over 10 points steps 100 MHz, so every point is a multiple of
                // the step. From 150 MHz the step is 850 MHz / 9 (about 94.4 MHz) and the start is
                // not a multiple of it, so the flag must turn off again.
                foreach (double segStart in new[] { 1e8, 1.5e8 })
                {
                    SetSegment(segments.Segments[0], segStart, 1e9, 10);
                    ((IApplication)Tr).Commit();
                    system.WaitForSweeps();

                    Assert.Equal(segStart == 1e8, segments.IsHarmonicSweep);
                    // The linear sweep's flag must follow the segmented sweep's flag after each
                    // change.
                    Assert.Equal(segStart == 1e8, Frequency.IsHarmonicSweep);
                }
            }
            finally
            {
                segments.ClearAllSegments();
            }
        }

        /// <summary>
        /// Sets stop, then start, then points on the segment object only; callers commit
        /// afterwards.
        /// </summary>
        private static void SetSegment(IFrequencySweepSegment segment, double segStart, double segStop, int segPoints)
        {
            segment.StopFreq = segStop;
            segment.StartFreq = segStart;
            segment.NumPoints = segPoints;
        }

        [Fact]
        public void PowerSweepStepsThePowerAtOneFrequency()
        {
            // Frequency and points are kept for the finally block; Dispose puts the sweep type
            // back.
            ILinearPowerSweep power = Tr.LinearPowerSweep;
            double frequencyUsed = power.FrequencyUsed;
            int powerPoints = power.NumPoints;
            ((IApplication)Tr).SweepType = MTEnum.SweepTypeEnum.POWER_LINEAR;
            try
            {
                power.FrequencyUsed = 2e9;
                power.NumPoints = 11;
                ((IApplication)Tr).Commit();
                system.WaitForSweeps();

                // Every point of the power sweep uses the one frequency set above.
                Assert.Equal(Enumerable.Repeat(2e9, 11), PointFrequencies);
                IPowerSweepPortPower port = power.PowerSweepPortPowerCollection.CurrentPort;
                // 11 points span 10 intervals. PowerIndexList maps each point to its entry in
                // PowerList, which is compared to two decimal places.
                float step = (port.StopPower - port.StartPower) / 10;
                for (int i = 0; i < 11; i++)
                {
                    Assert.Equal(port.StartPower + i * step, port.PowerList[port.PowerIndexList[i]], 2);
                }
            }
            finally
            {
                power.FrequencyUsed = frequencyUsed;
                power.NumPoints = powerPoints;
            }
        }

        /// <summary>Under StartStepSizeSpan a segment's points stop below the next segment: 2.15 GHz over 200 MHz steps holds 11 points, not 12.</summary>
        [Fact]
        public void ASegmentKeepingItsStepStopsBelowTheNextSegment()
        {
            // Segment 2 starts at 3.15 GHz. With 200 MHz steps from 1 GHz, segment 1's 11 points
            // end at 3 GHz, while 20 points would end at 1 + 19 × 0.2 = 4.8 GHz, past segment 2's
            // start.
            IFreqBasedSegmentedSweep segments = Tr.LinearSegmentedSweep.FreqBased;
            try
            {
                IFrequencySweepSegment segment = segments.Segments[0];
                SetSegment(segment, 1e9, 2e9, 11);
                SetSegment(segments.AddSegment(), 3.15e9, 4e9, 5);
                segment.VariableSpanType = MTEnum.VariableSpanTypeEnum.StartStepSizeSpan;
                segment.StepSize = 2e8;
                // The refused point count must leave both points (11) and stop (3 GHz) as they
                // were.
                Assert.Throws<VNAArgumentException>(() => segment.NumPoints = 20);
                Assert.Equal(new[] { 11, 3e9 }, new[] { segment.NumPoints, Math.Round(segment.StopFreq) });
            }
            finally
            {
                segments.ClearAllSegments();
            }
        }

        [Fact]
        public void OutOfRangeSettingsStopAtTheModelLimitsAndEveryPointIsMeasured()
        {
            IApplication app = (IApplication)Tr;
            // Both setters throw on values past the limits and leave the limit in place: 3201
            // points and a 30 kHz IF bandwidth.
            Assert.Throws<VNAArgumentException>(() => Frequency.NumPoints = 100001);
            Assert.Throws<VNAArgumentException>(() => app.IFBWVal = 1e6);
            Assert.Equal(3201, Frequency.NumPoints);
            Assert.Equal(30000, app.IFBWVal);

            app.Commit();
            system.WaitForSweeps();

            Trace trace = (Trace)Tr.TraceCollection[MTEnum.TraceEnum.T1];
            // Index 3200 is the last of the 3201 points.
            FloatComplex last = trace.Response.DataBuffer[3200];
            // Log magnitude is 10·log10(re² + im²) of the raw point, compared to three decimal
            // places.
            Assert.Equal(10 * Math.Log10(last.Real * last.Real + last.Imag * last.Imag), trace.FinalData[MTEnum.FinalDataEnum.LogMag][3200], 3);
        }

        [Fact]
        public void APassStillOnTheOldPointCountCountsEveryPointOfTheNewSweep()
        {
            IApplication app = (IApplication)Tr;
            IHold hold = system.Channel1.Hold;
            // Starts from 201 points on the recorded range.
            Apply(start, stop, 201);
            try
            {
                // The channel is held, so committing 101 points doesn't run a new sweep before Run
                // is called by hand.
                hold.HoldChannel();
                Frequency.NumPoints = 101;
                app.Commit();
                Thread.Sleep(500);
                // The instrument's trace still reports the 201 points of the sweep before the change.
                ChannelData data = ((Trace)Tr.TraceCollection[MTEnum.TraceEnum.T1]).ActionClass.ChannelComponents.ChannelData;
                // Sets the reference channel's trace indexes back to the 201-point span (0 to 200)
                // before Run.
                data.DspParams[data.RefChannel].TraceStartIndex = 0;
                data.DspParams[data.RefChannel].TraceStopIndex = 200;
                ((IIApplicationBase)app).Run();
                IPostProcessingParam param = app.AppAccessPoint.PostProcessingParam;
                // Post-processing must use the new 101 points (stop index 100), not the 201 the
                // trace indexes report.
                Assert.Equal(100, param.StopIndex);
                Assert.Equal(101, param.TotalNumPoints);
            }
            finally
            {
                // Releases the hold and sweeps once more, so later tests find the channel running.
                hold.ContinueChannel();
                app.Commit();
                system.WaitForSweeps();
            }
        }
    }

    /// <summary>A power sweep set right after the start, before channel 1's first pass has built the power lists.</summary>
    public class PowerSweepFromTheStartTests
    {
        /// <summary>
        /// Passes StartedSystem a setup that puts channel 1 on the power sweep at start-up. It has
        /// no "System" collection, since each test builds and disposes its own system.
        /// </summary>
        private sealed class PowerSweepSystem : StartedSystem
        {
            public PowerSweepSystem(MTEnum.RENROTIXModel model)
                : base(model, "VallaLio.Tests.PowerSweep", s => s.ChannelCollection[(int)MTEnum.ChannelEnum.Channel1].CurrentApplication.SweepType = MTEnum.SweepTypeEnum.POWER_LINEAR)
            {
            }
        }

        [Theory]
        [InlineData(MTEnum.RENROTIXModel.Vesuvius)]
        [InlineData(MTEnum.RENROTIXModel.Krakatoa)]
        public void APowerSweepSetBeforeTheFirstPassStepsThePower(MTEnum.RENROTIXModel model)
        {
            using (PowerSweepSystem system = new PowerSweepSystem(model))
            {
                Assert.Equal(MTEnum.SweepTypeEnum.POWER_LINEAR, system.Channel1.CurrentApplication.SweepType);
                system.WaitForSweeps();
                ILinearPowerSweep power = system.Channel1.TransmisionReflection.LinearPowerSweep;
                IPowerSweepPortPower port = power.PowerSweepPortPowerCollection.CurrentPort;
                // The step spans NumPoints - 1 intervals, as in the channel 1 power sweep test.
                float step = (port.StopPower - port.StartPower) / (power.NumPoints - 1);
                for (int i = 0; i < power.NumPoints; i++)
                {
                    Assert.Equal(port.StartPower + i * step, port.PowerList[port.PowerIndexList[i]], 2);
                }
            }
        }
    }
}
