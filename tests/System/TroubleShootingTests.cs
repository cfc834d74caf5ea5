using System;
using System.Threading.Tasks;
using ObneTec;
using ObneTec.VNAException;
using VallaLio.Impl;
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

        /// <summary>A mode requested in a state that refuses troubleshooting is refused to the caller as well.</summary>
        [Fact]
        public void AModeRequestedInAStateThatRefusesEntryThrows()
        {
            ITroubleShooting ts = system.System.Diagnostics.TroubleShooting;
            SystemControl sys = (SystemControl)system.System;
            sys.SystemState = MTEnum.SystemStateEnum.Active;
            try
            {
                Assert.Throws<VNAArgumentException>(() => ts.SetTroubleshootingMode(MTEnum.TroubleShootingMode.Normal));
                Assert.False(ts.InTroubleShootingMode);
            }
            finally
            {
                sys.SystemState = MTEnum.SystemStateEnum.Normal;
            }
        }

        /// <summary>The frequency table's LO and RF sample-hold flags (control register bits 11 and 29) are set apart.</summary>
        [Fact]
        public void TheFreqTableKeepsTheLOAndRFSampleHoldFlagsApart()
        {
            ITSFreqTable table = new TSFreqTable();
            table.EnablePLLDAC_SH_LO = true;
            table.EnablePLLDAC_SH_RF = false;
            Assert.Equal(new[] { true, false }, new[] { table.EnablePLLDAC_SH_LO, table.EnablePLLDAC_SH_RF });
        }

        [Fact]
        public void ALatchWrittenInTroubleshootingReachesTheInstrument()
        {
            ITroubleShooting ts = system.System.Diagnostics.TroubleShooting;
            TSLatchControl latches = (TSLatchControl)ts.LatchControl;
            system.Channel1.CurrentApplication.IFBWVal = 1000.0;
            system.Channel1.CurrentApplication.Commit();
            ts.InTroubleShootingMode = true;
            try
            {
                latches.WriteLatch(MTEnum.WriteLatchAddressEnum.A_RF_FRONTEND_ATTEN1, 0x5A);
                system.Channel1.CurrentApplication.Commit();
                uint value = 0;
                // A read waits until the write has gone to the instrument; the simulated board loops the written value back.
                Assert.True(Task.Run(() => latches.ReadLatch(MTEnum.ReadLatchAddressEnum.A_RF_FRONTEND, ref value)).Wait(TimeSpan.FromSeconds(10)), "the latch write never went out");
                Assert.Equal(0x5Au, value);
            }
            finally
            {
                ts.InTroubleShootingMode = false;
            }
            system.Channel1.CurrentApplication.Commit();
            system.WaitForSweeps();
        }
    }
}
