/*
 * Checks that limit lines and segment tables of channel 1 come back unchanged after being saved to
 * a file and recalled. Each test instance gets its own temporary XML path, which Dispose deletes.
 * Both tests share the fixture's running system, so each one turns off and clears what it set up
 * in a finally block. The limit test builds a segment from the trace's current data, saves it,
 * overwrites the table, recalls it, and compares both the segment and the failed points. The sweep
 * test commits and waits for sweeps after each table change, so the swept frequencies always
 * reflect the current table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObneTec;
using ObneTec.Sweep;
using ObneTec.VNAException;
using VallaLio.Impl;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.Limits
{
    /// <summary>Limit lines and segment tables of channel 1 saved to a file and recalled.</summary>
    [Collection("System")]
    public class LimitFileTests : IDisposable
    {
        private readonly VesuviusSystem system;
        /// <summary>
        /// A GUID in the name keeps test instances from sharing a file, and File.Delete does not
        /// throw when a test never wrote it.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), "limitfile-" + Guid.NewGuid().ToString("N") + ".xml");

        public LimitFileTests(VesuviusSystem system)
        {
            this.system = system;
            // Waiting for sweeps here means the trace holds data from a finished sweep before any
            // test reads it.
            system.WaitForSweeps();
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        private ITransmissionReflection Tr
        {
            get { return system.Channel1.TransmisionReflection; }
        }

        private Trace Trace1
        {
            get { return (Trace)Tr.TraceCollection[MTEnum.TraceEnum.T1]; }
        }

        private List<double> PointFrequencies
        {
            get
            {
                IIApplicationAccessPoint access = Trace1.ActionClass.ChannelComponents;
                // Maps each of the first DisplayDatapoints frequency indexes to its entry in the
                // frequency list, giving the frequency of each displayed point in display order.
                return access.FrequencyIndexes.Take(Trace1.ActionClass.DisplayDatapoints).Select(i => access.FrequencyList[i]).ToList();
            }
        }

        /// <summary>Tests the trace data; returns the failed point indexes.</summary>
        private static List<int> Test(LimitController limits, IFinalData data, out bool pass)
        {
            limits.ProcessLimit(data);
            pass = limits.LimitCollection.IsTestPass;
            // GetFailedLimitPoints fills the list passed by reference, so it starts as null; the
            // indexes keep the controller's order, which the Assert.Equal comparisons depend on.
            List<ILimitFailPoint> failed = null;
            limits.GetFailedLimitPoints(ref failed);
            return failed.Select(p => ((LimitPoint)p).Index).ToList();
        }

        [Fact]
        public void RecalledLimitLineGivesTheSameSegmentAndResult()
        {
            LimitController limits = (LimitController)Trace1.LimitController;
            List<double> f = PointFrequencies;
            IFinalData data = Trace1.FinalData;
            List<float> v = data.RealValues.Take(f.Count).ToList();
            // Taking the median of the displayed values (for example, the third of five sorted
            // values) puts the ramp from level to level + 1 inside the data, so some points lie
            // above it.
            float level = v.OrderBy(x => x).ElementAt(v.Count / 2);
            limits.ClearAll();
            limits.AddLimitSegment(f[0], level, f[f.Count - 1], level + 1f, MTEnum.LimitTestType.Upper);
            limits.TestOn();
            try
            {
                bool pass;
                List<int> failed = Test(limits, data, out pass);
                limits.SaveLimit(path);
                limits.ClearAll();
                // Putting a different lower segment in the table before recalling lets the count
                // check show that recall replaces the table rather than adding to it.
                limits.AddLimitSegment(f[0], level - 100f, f[1], level - 100f, MTEnum.LimitTestType.Lower);

                limits.RecallLimit(path);

                Assert.Equal(1, limits.Count);
                ILimitSegment s = limits.LimitCollection[0];
                Assert.Equal(new object[] { f[0], level, f[f.Count - 1], level + 1f, MTEnum.LimitTestType.Upper },
                    new object[] { s.X1, s.Y1, s.X2, s.Y2, s.TestType });
                bool recalledPass;
                // Testing the same data object again must fail at exactly the point indexes found
                // before the save.
                Assert.Equal(failed, Test(limits, data, out recalledPass));
                Assert.False(recalledPass);
                Assert.NotEmpty(failed);
            }
            finally
            {
                limits.TestOff();
                limits.ClearAll();
            }
        }

        [Fact]
        public void RecalledSegmentTableSweepsTheSameSegments()
        {
            IFreqBasedSegmentedSweep segments = Tr.LinearSegmentedSweep.FreqBased;
            IApplication app = (IApplication)Tr;
            app.SweepType = MTEnum.SweepTypeEnum.FREQ_SEGMENTED;
            try
            {
                // The cleared table's segment stops at 10 GHz, above the channel's 6 GHz: saved under the index display mode, its
                // recall is refused and leaves the frequency display mode as it was.
                segments.ClearAllSegments();
                segments.IsFrequencyBasedDisplayMode = false;
                Assert.True(segments.SaveSegmentTable(path));
                segments.IsFrequencyBasedDisplayMode = true;
                SetSegment(segments.Segments[0], 1e9, 2e9, 11);
                SetSegment(segments.AddSegment(), 3e9, 4e9, 5);
                // The later check expects this CW-mode segment to be recalled with start at 3 GHz,
                // stop 10 Hz higher and a single point.
                segments.Segments[1].CwMode = true;
                app.Commit();
                system.WaitForSweeps();
                // These are the frequencies swept by the two-segment table, kept for comparison
                // with those swept after the recall.
                List<double> swept = PointFrequencies;
                // Recalling the file saved from the cleared table must throw; the save that
                // follows overwrites the same path with the two-segment table.
                Assert.Throws<VNAArgumentException>(() => segments.RecallSegmentTable(path));
                Assert.True(segments.IsFrequencyBasedDisplayMode);
                Assert.True(segments.SaveSegmentTable(path));
                // Clearing and committing before the recall makes the final comparisons depend
                // only on what the recall restores.
                segments.ClearAllSegments();
                app.Commit();
                system.WaitForSweeps();

                Assert.True(segments.RecallSegmentTable(path));
                app.Commit();
                system.WaitForSweeps();

                Assert.Equal(new[] { 1e9, 2e9, 11, 3e9, 3e9 + 10, 1 },
                    segments.Segments.SelectMany(s => new[] { s.StartFreq, s.StopFreq, s.NumPoints }));
                Assert.Equal(swept, PointFrequencies);
            }
            finally
            {
                // Restores frequency display mode, an empty table and a linear sweep, committed
                // and swept, so later tests in the collection start from a linear sweep.
                segments.IsFrequencyBasedDisplayMode = true;
                segments.ClearAllSegments();
                app.SweepType = MTEnum.SweepTypeEnum.LinearFrequency;
                app.Commit();
                system.WaitForSweeps();
            }
        }

        private static void SetSegment(IFrequencySweepSegment segment, double segStart, double segStop, int segPoints)
        {
            segment.StopFreq = segStop;
            segment.StartFreq = segStart;
            segment.NumPoints = segPoints;
        }
    }
}
