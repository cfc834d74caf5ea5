/*
 * Waits for the power-up self-test started with the system to finish. It then runs a triggered
 * self-test of every module, collecting each per-module status event, and finally runs one with
 * the receiver switched off in the module table. Self-tests reach the instrument only at the next
 * Commit, and each wait on SelfTestCompleteEvent has a timeout so a lost completion fails the test
 * instead of hanging it. The results are checked both as events and as the stored
 * SelfTestsResults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ObneTec;
using VallaLio.Impl;
using VallaLio.Impl.ActionClass;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// The power-up self-test the start runs, then a user-triggered self-test run through the diagnostics.
    /// </summary>
    [Collection("System")]
    public class SelfTestTests
    {
        private readonly VesuviusSystem system;

        public SelfTestTests(VesuviusSystem system)
        {
            this.system = system;
        }

        [Fact]
        public void PowerUpTestEndsAtStartThenUserTestReportsEachModuleAndPasses()
        {
            ISelfTest selfTest = system.System.Diagnostics.SelfTest;
            // Waits up to ten seconds for the power-up run; the flag checked next shows the action
            // layer has left power-up mode before a user test is started.
            Assert.True(selfTest.SelfTestCompleteEvent.WaitOne(TimeSpan.FromSeconds(10)), "power-up self-test did not finish");
            Assert.False(((SystemAction)((SystemControl)system.System).ActionClass).InPwrUpSelfTest);

            List<SelfTestEventArgs> results = new List<SelfTestEventArgs>();
            // The handler and the test thread can touch the list at the same time, so every add
            // and every read locks it.
            EventHandler<SelfTestEventArgs> handler = (sender, e) =>
            {
                lock (results)
                {
                    results.Add(e);
                }
            };
            Func<MTEnum.HardwareModuleTypeEnum, bool> reported = module =>
            {
                lock (results)
                {
                    return results.Any(r => r.ModuleType == module);
                }
            };
            selfTest.IndividualTestStatusEvent += handler;
            try
            {
                selfTest.PerformAllMod();
                system.Channel1.CurrentApplication.Commit();
                // The complete event can arrive before the module events, so the module reports
                // are polled for up to five more seconds after it.
                Assert.True(selfTest.SelfTestCompleteEvent.WaitOne(TimeSpan.FromSeconds(20)), "self-test did not finish");
                // The module results come through the display-info queue, the final result through the USB layer.
                Assert.True(SpinWait.SpinUntil(() => reported(MTEnum.HardwareModuleTypeEnum.SOURCE) && reported(MTEnum.HardwareModuleTypeEnum.RECEIVER), TimeSpan.FromSeconds(5)));
            }
            finally
            {
                // The handler is removed in finally, so a failed wait does not leave it attached
                // to the shared self-test object for later tests.
                selfTest.IndividualTestStatusEvent -= handler;
            }
            Assert.Equal(MTEnum.CalStatus.Pass, selfTest.TestResult);
            Assert.Equal(MTEnum.CalStatus.Pass, ((SelfTestConfig)selfTest.SelfTestsResults).OverallPass);
            Assert.Equal(MTEnum.SelfTestType.Triggered, selfTest.SelfTestType);
            lock (results)
            {
                // Each reported value must lie within its own minimum and maximum, both limits
                // inclusive.
                Assert.All(results, r => Assert.InRange(r.TstValue, r.MinimumValueTestedAgainst, r.MaximumValueTestedAgainst));
            }
            system.WaitForSweeps();
        }

        [Fact]
        public void ATestWithTheReceiverOffRecordsTheOtherModulesOnly()
        {
            ISelfTest selfTest = system.System.Diagnostics.SelfTest;
            // Switching the receiver entry off leaves it out of this run; finally switches it back
            // on so later tests see the full table.
            selfTest.HardwareModuleTable[MTEnum.HardwareModuleTypeEnum.Receiver] = false;
            try
            {
                selfTest.Perform(MTEnum.SelfTestType.Triggered);
                system.Channel1.CurrentApplication.Commit();
                Assert.True(selfTest.SelfTestCompleteEvent.WaitOne(TimeSpan.FromSeconds(20)), "self-test did not finish");
            }
            finally
            {
                selfTest.HardwareModuleTable[MTEnum.HardwareModuleTypeEnum.Receiver] = true;
            }
            // Reads the stored results rather than events. A source entry with no receiver entry
            // shows the module table was obeyed.
            List<SelfTestEventArgs> recorded = selfTest.SelfTestsResults.SelfTests.Values.ToList();
            Assert.Contains(recorded, r => r.ModuleType == MTEnum.HardwareModuleTypeEnum.SOURCE);
            Assert.DoesNotContain(recorded, r => r.ModuleType == MTEnum.HardwareModuleTypeEnum.RECEIVER);
            Assert.All(recorded, r => Assert.Equal(MTEnum.CalStatus.Pass, r.TestResult));
            system.WaitForSweeps();
        }
    }
}
