using ObneTec;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// Troubleshooting mode: entering it saves the setup and sets up the troubleshooting display, a troubleshooting
    /// setting goes to the instrument, and leaving it restores the saved setup.
    /// </summary>
    [Collection("System")]
    public class TroubleShootingTests
    {
        private readonly VesuviusSystem system;

        public TroubleShootingTests(VesuviusSystem system)
        {
            this.system = system;
        }

        [Fact]
        public void EnterChangeTheSamplerBitAndExitRestoresTheSetup()
        {
            ITroubleShooting ts = system.System.Diagnostics.TroubleShooting;
            IApplication app = system.Channel1.CurrentApplication;
            // 1 kHz, as preset sets it: the 100 kHz a started channel has lies outside the
            // Vesuvius IF bandwidth range, and the exit recalls the saved bandwidth through it.
            app.IFBWVal = 1000.0;
            int traces = app.TraceCollection.NumberOfDisplayTrace;
            app.Commit();

            ts.InTroubleShootingMode = true;
            try
            {
                Assert.Equal(MTEnum.SystemStateEnum.Troubleshooting, system.System.SystemState);
                Assert.Equal(4, app.TraceCollection.NumberOfDisplayTrace);
                ts.SamplerBounceBit = 1;
                app.Commit();
                system.WaitForSweeps();
            }
            finally
            {
                ts.InTroubleShootingMode = false;
            }

            Assert.Equal(MTEnum.SystemStateEnum.Normal, system.System.SystemState);
            Assert.Equal(0u, ts.SamplerBounceBit);
            Assert.Equal(traces, app.TraceCollection.NumberOfDisplayTrace);
            app.Commit();
            system.WaitForSweeps();
        }
    }
}
