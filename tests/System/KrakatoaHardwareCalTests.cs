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
            HardwareCalTests.RunAutoCal(system, system.System.Diagnostics.HardwareCal.HundredMHzCal.AutoCal, MTEnum.CalStatus.OK, () => { });
        }

        [Fact]
        public void ManualHundredMHzCalRunsAtTheEnteredDacAndSweepingResumes()
        {
            Manual100MHzCal manualCal = (Manual100MHzCal)system.System.Diagnostics.HardwareCal.HundredMHzCal.ManualCal;
            HardwareCalTests.RunManualCalAtEnteredDac(system, manualCal, manualCal.Perform, manualCal.QueryDACNum);
        }

        [Fact]
        public void HundredMHzCalSavedAfterARunLoadsBackAsTheLoadedCal()
        {
            HardwareCalTests.SavedCalLoadsBack(system, system.System.Diagnostics.HardwareCal.HundredMHzCal);
        }
    }
}
