using System;
using System.Threading;
using ObneTec;
using VallaLio.Impl;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// A hardware cal the caller starts through the diagnostics of the Krakatoa model: the automatic and the manual 100 MHz reference cal.
    /// </summary>
    public class KrakatoaHardwareCalTests : IClassFixture<KrakatoaSystem>
    {
        private readonly KrakatoaSystem system;

        public KrakatoaHardwareCalTests(KrakatoaSystem system)
        {
            this.system = system;
        }

        [Fact]
        public void AutoHundredMHzCalRunsOnTheInstrumentAndSweepingResumes()
        {
            IHardwareCal hardwareCal = system.System.Diagnostics.HardwareCal;
            IAutoSystemReferenceCal autoCal = hardwareCal.HundredMHzCal.AutoCal;

            autoCal.Perform();
            Assert.True(hardwareCal.CalInProgress);
            system.Channel1.CurrentApplication.Commit();

            Assert.True(autoCal.CalCompleteAutoEvent.WaitOne(TimeSpan.FromSeconds(10)), "100 MHz cal did not finish");
            // The status is logged just after the completion event is set.
            Assert.True(SpinWait.SpinUntil(() => autoCal.CalInfo.CalExist, TimeSpan.FromSeconds(5)));
            Assert.Equal(MTEnum.CalStatus.OK, autoCal.CalInfo.LastCalPerformStatus);
            Assert.Equal(100f, autoCal.PercentageComplete);
            Assert.False(hardwareCal.CalInProgress);
            Assert.Equal(MTEnum.SystemStateEnum.MEAS, system.System.SystemState);
            system.WaitForSweeps();
        }

        [Fact]
        public void ManualHundredMHzCalRunsAtTheEnteredDacAndSweepingResumes()
        {
            Manual100MHzCal manualCal = (Manual100MHzCal)system.System.Diagnostics.HardwareCal.HundredMHzCal.ManualCal;
            HardwareCalTests.RunManualCalAtEnteredDac(system, manualCal, manualCal.Perform, manualCal.QueryDACNum);
        }
    }
}
