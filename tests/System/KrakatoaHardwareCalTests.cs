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

        [Fact]
        public void FactoryReceiverCalStoresTheMeasuredReceiverResponseAndMeasuringResumes()
        {
            FactoryRcvrCalModule rcvrCal = (FactoryRcvrCalModule)((SystemControl)system.System).FactoryCal.RcvrCalModule;
            system.WaitForSweeps();
            using (ManualResetEventSlim measured = new ManualResetEventSlim())
            {
                EventHandler<TwoParamEventArgs<string, bool>> onStep = (sender, e) =>
                {
                    if (e.Arg2)
                    {
                        measured.Set();
                    }
                };
                rcvrCal.StepChangeEvent += onStep;
                try
                {
                    rcvrCal.PerformCal();
                    Assert.True(rcvrCal.CalStarted);
                    // Each port's receivers are measured in turn; the caller ends the cal once the last step is reported.
                    Assert.True(measured.Wait(TimeSpan.FromSeconds(30)), "the receiver cal did not measure both ports");
                }
                finally
                {
                    rcvrCal.StepChangeEvent -= onStep;
                }
            }
            rcvrCal.SetCalComplete();
            Assert.True(rcvrCal.CalExist);
            Assert.Equal(MTEnum.SystemStateEnum.MEAS, system.System.SystemState);
            // Leaving the cal recalls the setup it saved on entry, with the channel held; the caller continues it.
            system.Channel1.Hold.ContinueChannel();
            system.Channel1.CurrentApplication.Commit();
            foreach (MTEnum.PortNumberEnum port in new[] { MTEnum.PortNumberEnum.Port1, MTEnum.PortNumberEnum.Port2 })
            {
                // The simulated receivers answer at each of the 1601 points measured, so no coefficient stays at the floor
                // the cal puts under a dead point.
                Assert.All(rcvrCal.Ports[port].TestRcvrCal.CoefficientCollections[MTEnum.AttenuationSteps.STEPS0].CalCoeffList.GetRange(0, 1601), c => Assert.True(c > 1e-6f));
            }
            system.WaitForSweeps();
        }
    }
}
