/*
 * Checks the limit test of channel 1's trace 1 against the trace's own current data. Each test
 * reads the displayed frequencies and values and picks limit levels from them: the median, one
 * above the maximum, or values offset from two chosen points. It then either runs the test once
 * through TestUpper or lets the system's sweeps run it. Limits are cleared and the test is turned
 * off in finally blocks, because the fixture's system is shared across the collection.
 */
using System.Collections.Generic;
using System.Linq;
using ObneTec;
using VallaLio.Impl;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.Limits
{
    /// <summary>Limit lines on channel 1's trace 1 of the started system.</summary>
    [Collection("System")]
    public class LimitTests
    {
        private readonly VesuviusSystem system;
        private readonly Trace trace;
        private readonly LimitController limits;

        public LimitTests(VesuviusSystem system)
        {
            this.system = system;
            trace = (Trace)system.Channel1.TransmisionReflection.TraceCollection[MTEnum.TraceEnum.T1];
            limits = (LimitController)trace.LimitController;
            // Waiting first ensures the trace holds data from a finished sweep before any test
            // reads it.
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

        /// <summary>Tests one upper segment on the trace data; returns the failed point indexes.</summary>
        private List<int> TestUpper(double x1, float y1, double x2, float y2, out bool pass, out List<float> data)
        {
            limits.ClearAll();
            limits.AddLimitSegment(x1, y1, x2, y2, MTEnum.LimitTestType.Upper);
            limits.TestOn();
            try
            {
                // The values are copied here so that callers can compute their expected failures
                // from the same data that was tested.
                data = trace.FinalData.RealValues.ToList();
                limits.ProcessLimit(trace.FinalData);
                pass = limits.LimitCollection.IsTestPass;
                List<ILimitFailPoint> failed = null;
                limits.GetFailedLimitPoints(ref failed);
                return failed.Select(p => ((LimitPoint)p).Index).ToList();
            }
            finally
            {
                // Turning the test off and clearing leaves no limit on the shared trace for the
                // next test.
                limits.TestOff();
                limits.ClearAll();
            }
        }

        [Fact]
        public void SegmentThatTheDataCrossesFailsAtTheCrossingPoints()
        {
            List<double> f = Frequencies;
            List<float> v = trace.FinalData.RealValues.Take(f.Count).ToList();
            // The median puts the flat limit inside the data, so some points lie above it.
            float level = v.OrderBy(x => x).ElementAt(v.Count / 2);

            bool pass;
            List<float> data;
            List<int> failed = TestUpper(f[0], level, f[f.Count - 1], level, out pass, out data);

            // A point fails only when its value is strictly above the upper limit; a value equal
            // to the level passes.
            List<int> expected = Enumerable.Range(0, f.Count).Where(i => data[i] > level).ToList();
            Assert.False(pass);
            Assert.NotEmpty(expected);
            Assert.Equal(expected, failed);
        }

        [Fact]
        public void ChannelWhoseTraceFailsItsLimitIsListedAsFailed()
        {
            ILimitController limit = system.Channel1.TransmisionReflection.TraceCollection[MTEnum.TraceEnum.T1].LimitController;
            List<double> f = Frequencies;
            // A level one above the maximum puts every displayed point below the lower limit, so
            // every point fails.
            float level = trace.FinalData.RealValues.Take(f.Count).Max() + 1f;
            limit.ClearAll();
            limit.AddLimitSegment(f[0], level, f[f.Count - 1], level, MTEnum.LimitTestType.Lower);
            limit.TestOn();
            try
            {
                // The limit test of each pass gathers the channels whose traces fail; the trace lies below the lower limit.
                system.WaitForSweeps();
                // Assert.Single also fails if any other channel is listed alongside channel 1.
                Assert.Equal(MTEnum.ChannelEnum.Channel1, Assert.Single(system.System.SystemLimitController.GetLimitTestFailedChannels()));
            }
            finally
            {
                limit.TestOff();
                limit.ClearAll();
            }
        }

        [Fact]
        public void SegmentAboveTheDataPasses()
        {
            List<double> f = Frequencies;
            // With a flat upper limit above the maximum, no point lies above it, so the failed
            // list is empty and the test passes.
            float level = trace.FinalData.RealValues.Take(f.Count).Max() + 1f;

            bool pass;
            List<float> data;
            Assert.Empty(TestUpper(f[0], level, f[f.Count - 1], level, out pass, out data));
            Assert.True(pass);
        }

        [Fact]
        public void LimitRampsFromY1AtTheFirstPointToY2AtTheLast()
        {
            List<double> f = Frequencies;
            int first = 20, last = 40;
            // Indexes 20 and 40 require the trace to have at least 41 points.
            List<float> v = trace.FinalData.RealValues;
            // Setting y1 0.5 above the value at point 20 and y2 0.5 below the value at point 40
            // makes the first point pass and the last fail, as asserted below.
            float y1 = v[first] + 0.5f;
            float y2 = v[last] - 0.5f;

            bool pass;
            List<float> data;
            List<int> failed = TestUpper(f[first], y1, f[last], y2, out pass, out data);

            // The expected limit is linear in point index: with y1 = -10 and y2 = -20, the step is
            // -0.5 and point 30's limit is -15.
            float step = (y2 - y1) / (last - first);
            List<int> expected = Enumerable.Range(first, last - first + 1).Where(i => data[i] > y1 + (i - first) * step).ToList();
            Assert.Contains(last, expected);
            Assert.DoesNotContain(first, expected);
            Assert.Equal(expected, failed);
        }
    }
}
