/*
 * Checks channel 1's traces and its external source control on the shared system. One test shows a
 * second trace on S21 and compares the two responses at the last point. The other activates an
 * external source only after the simulated bench provides one. Dispose puts trace 2 back on S11,
 * drops to one shown trace and commits.
 */
using System;
using ObneTec;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// Channel 1's traces: a second trace shown and set to S21 holds the transmission while trace 1 keeps S11.
    /// </summary>
    [Collection("System")]
    public class ChannelTests : IDisposable
    {
        private readonly VesuviusSystem system;

        public ChannelTests(VesuviusSystem system)
        {
            this.system = system;
        }

        private IApplication App
        {
            get { return system.Channel1.CurrentApplication; }
        }

        /// <summary>Puts channel 1 back on one trace measuring S11.</summary>
        public void Dispose()
        {
            App.TraceCollection[MTEnum.TraceEnum.Trace2].SetResponse(MTEnum.ResponseEnum.S11);
            App.TraceCollection.NumberOfDisplayTrace = 1;
            App.Commit();
        }

        [Fact]
        public void ASecondTraceOnS21HoldsItsOwnResponse()
        {
            ITraceCollection traces = App.TraceCollection;
            traces.NumberOfDisplayTrace = 2;
            traces[MTEnum.TraceEnum.Trace2].SetResponse(MTEnum.ResponseEnum.S21);
            // The count and response changes reach the instrument at Commit; the wait lets a sweep
            // with both traces finish before the data are read.
            App.Commit();
            system.WaitForSweeps();

            ITrace trace1 = traces[MTEnum.TraceEnum.Trace1], trace2 = traces[MTEnum.TraceEnum.Trace2];
            Assert.Equal(MTEnum.ResponseEnum.S11, trace1.Response.ParamName);
            Assert.Equal(MTEnum.ResponseEnum.S21, trace2.Response.ParamName);
            // The simulated device passes half the wave from port 1 to port 2 (6 dB) and reflects little.
            int last = trace2.NumPoints - 1;
            // Half the wave through is 20 log10(0.5) ≈ −6.02 dB, inside the −6.2 to −5.8 band.
            Assert.InRange(trace2.FinalData[MTEnum.FinalDataEnum.LogMag][last], -6.2f, -5.8f);
            Assert.True(trace1.FinalData[MTEnum.FinalDataEnum.LogMag][last] < -20f);
        }

        [Fact]
        public void AnExternalSourceOnTheBusIsUsedWithItsOwnRangeAndAMissingOneIsRefused()
        {
            IExternalSrcChanConfig control = system.Channel1.ExternalSrcControl[MTEnum.ExtSrcEnum.Ext1A];
            try
            {
                Assert.Same(system.System.ExternalSrcs[MTEnum.ExtSrcEnum.Ext1A], control.SrcInfo);
                // With no source in the bench's first slot, activation throws and the source stays
                // off.
                Assert.Throws<ObneTec.VNAException.VNAArgumentException>(() => control.IsActive = true);
                Assert.False(control.SrcIsOn);

                // Once activation succeeds, SrcInfo reports the bench source's own ranges: 20001
                // points, a 2e10 high frequency and a −40 low power.
                AC_Ham.SimulatedBench.ExternalSources[0] = new AC_Ham.BenchSource { Model = "SG-20", LowFreq = 1e5, HighFreq = 2e10, LowPower = -40, HighPower = 15, MaxPoints = 20001 };
                control.IsActive = true;
                Assert.True(control.IsActive);
                Assert.True(control.SrcIsOn);
                Assert.Equal(20001, control.SrcInfo.MaxPtsAllowForSrc);
                Assert.Equal(2e10, control.SrcInfo.HighFreq);
                Assert.Equal(-40f, control.SrcInfo.LowPwr);
            }
            finally
            {
                // Deactivates and then empties the bench slot, so a later run again starts with no
                // external source.
                control.IsActive = false;
                AC_Ham.SimulatedBench.ExternalSources[0] = null;
            }
        }
    }
}
