using System;
using System.Threading;
using ObneTec;
using ObneTec.VNAException;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// A hardware cal the caller starts through the diagnostics: the automatic 10 MHz reference cal.
    /// </summary>
    [Collection("System")]
    public class HardwareCalTests
    {
        private readonly VesuviusSystem system;

        public HardwareCalTests(VesuviusSystem system)
        {
            this.system = system;
        }

        [Fact]
        public void AutoTenMHzCalRunsOnTheInstrumentAndSweepingResumes()
        {
            IHardwareCal hardwareCal = system.System.Diagnostics.HardwareCal;
            IAutoSystemReferenceCal autoCal = hardwareCal.TenMHzCal.AutoCal;

            autoCal.Perform();
            Assert.True(hardwareCal.CalInProgress);
            // A second cal is refused while this one runs.
            Assert.Throws<VNASystemException>(() => autoCal.Perform());
            system.Channel1.CurrentApplication.Commit();

            Assert.True(autoCal.CalCompleteAutoEvent.WaitOne(TimeSpan.FromSeconds(10)), "10 MHz cal did not finish");
            // The status is logged just after the completion event is set.
            Assert.True(SpinWait.SpinUntil(() => autoCal.CalInfo.CalExist, TimeSpan.FromSeconds(5)));
            Assert.Equal(MTEnum.CalStatus.DONE, autoCal.CalInfo.LastCalPerformStatus);
            Assert.Equal(100f, autoCal.PercentageComplete);
            Assert.False(hardwareCal.CalInProgress);
            Assert.Equal(MTEnum.SystemStateEnum.MEAS, system.System.SystemState);
            system.WaitForSweeps();
        }
    }
}
