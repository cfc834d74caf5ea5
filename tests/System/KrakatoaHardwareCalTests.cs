/*
 * Tests the hardware cals and receiver cals of one shared started system. The reference cal tests
 * reuse the static helpers in HardwareCalTests. The other tests drive the receiver, ALC, LO and
 * ALC offset cals through the system's own modules, then read the results from the DSP
 * configuration and from saved files. Most tests follow the same order: perform, commit so the cal
 * reaches the instrument, then wait with an event or a bounded SpinUntil. Settings changed on the
 * shared fixture (point counts, sweep type, bench terminations, culture) are put back in finally
 * blocks, and most tests end by waiting for sweeps so the next test starts from a measuring
 * system. KrakatoaShutdownTests builds and disposes its own system instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Mobius_USB_Interface;
using ObneTec;
using VallaLio.Impl;
using VallaLio.Impl.ActionClass;
using Xunit;
using static Mobius_USB_Interface.HardwareConfiguration;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// A hardware cal the caller starts through the diagnostics of the Krakatoa model: the automatic and the manual 100 MHz reference cal.
    /// </summary>
    public class KrakatoaHardwareCalTests : IClassFixture<KrakatoaSystem>
    {
        /// <summary>
        /// One fixture instance serves every test in this class, so a setting a test changes stays
        /// changed for later tests unless that test restores it.
        /// </summary>
        private readonly KrakatoaSystem system;

        /// <summary>
        /// xUnit passes in the fixture it created for this class; the constructor only stores it.
        /// </summary>
        public KrakatoaHardwareCalTests(KrakatoaSystem system)
        {
            this.system = system;
        }

        [Fact]
        public void AutoHundredMHzCalRunsOnTheInstrumentAndSweepingResumes()
        {
            // This cal logs OK where the 10 MHz cal logs DONE. The empty check means no second
            // Perform is tried while it runs.
            HardwareCalTests.RunAutoCal(system, system.System.Diagnostics.HardwareCal.HundredMHzCal.AutoCal, MTEnum.CalStatus.OK, () => { });
        }

        [Fact]
        public void ManualHundredMHzCalRunsAtTheEnteredDacAndSweepingResumes()
        {
            // The concrete type supplies the Perform and QueryDACNum delegates that the shared
            // helper calls.
            Manual100MHzCal manualCal = (Manual100MHzCal)system.System.Diagnostics.HardwareCal.HundredMHzCal.ManualCal;
            // The helper sets DAC 1500, runs the cal, expects the instrument to report 1500, and
            // restores the previous DAC number in its finally block.
            HardwareCalTests.RunManualCalAtEnteredDac(system, manualCal, manualCal.Perform, manualCal.QueryDACNum);
        }

        [Fact]
        public void HundredMHzCalSavedAfterARunLoadsBackAsTheLoadedCal()
        {
            // The helper writes the queried DAC plus 1234 into the saved file. For example, a
            // queried 2000 is written as 3234, and 3234 must be what the instrument reports after
            // the load.
            HardwareCalTests.SavedCalLoadsBack(system, system.System.Diagnostics.HardwareCal.HundredMHzCal);
        }

        [Fact]
        public void FactoryReceiverCalStoresTheMeasuredReceiverResponseAndMeasuringResumes()
        {
            // This is the factory receiver cal reached through FactoryCal, not the channel's
            // RcvrCalModule that the later tests use.
            IFactoryRcvrCalModule rcvrCal = system.System.FactoryCal.RcvrCalModule;
            // The cal starts from a system that has completed a sweep.
            system.WaitForSweeps();
            using (ManualResetEventSlim measured = new ManualResetEventSlim())
            {
                // The handler sets the event only for a step whose bool argument is true. Steps
                // reported with false leave the wait running.
                EventHandler<TwoParamEventArgs<string, bool>> onStep = (sender, e) =>
                {
                    if (e.Arg2)
                    {
                        measured.Set();
                    }
                };
                // Subscribing before PerformCal means a step reported at once cannot be missed.
                // Removing the handler in finally keeps it off the shared fixture.
                rcvrCal.StepChangeEvent += onStep;
                try
                {
                    // CalStarted is read right after PerformCal, before any commit or wait.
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
            // The test ends the cal itself; CalExist must hold as soon as SetCalComplete returns.
            rcvrCal.SetCalComplete();
            Assert.True(rcvrCal.CalExist);
            Assert.Equal(MTEnum.SystemStateEnum.MEAS, system.System.SystemState);
            // Leaving the cal recalls the setup it saved on entry, with the channel held; the caller continues it.
            system.Channel1.Hold.ContinueChannel();
            // The commit sends the continued channel, so the sweeps awaited at the end can run.
            system.Channel1.CurrentApplication.Commit();
            // Both ports are checked over the first 1601 coefficients of the zero-attenuation
            // step.
            foreach (MTEnum.PortNumberEnum port in new[] { MTEnum.PortNumberEnum.Port1, MTEnum.PortNumberEnum.Port2 })
            {
                // The simulated receivers answer at each of the 1601 points measured, so no coefficient stays at the floor
                // the cal puts under a dead point.
                Assert.All(rcvrCal.Ports[port].TestRcvrCal.CoefficientCollections[MTEnum.AttenuationSteps.STEPS0].CalCoeffList.GetRange(0, 1601), c => Assert.True(c > 1e-6f));
            }
            // Sweeping must resume after the cal, or this wait fails.
            system.WaitForSweeps();
        }

        [Fact]
        public void ReceiverCalRunIsSavedAndLoadedBack()
        {
            // This is the channel's receiver cal module. All the tests below use it.
            IRcvrCalModule rcvrCal = system.Channel1.CurrentApplication.RcvrCalModule;
            // This is port 2's test receiver cal, the one the run below fills when port 1 drives.
            IRcvrCal test2 = rcvrCal.RcvrCalCoeffPorts[MTEnum.PortNumberEnum.Port2].TestRcvrCal;
            // The edited copy gets its own suffix. Both files are removed in finally.
            string path = Path.Combine(Path.GetTempPath(), "RcvrCal-" + Guid.NewGuid() + ".xml"), edited = path + ".edited.xml";
            ObneTec.Sweep.IFrequencySweep frequency = system.Channel1.TransmisionReflection.LinearFrequencySweep.Frequency;
            // The user's point count is kept so the finally block can put it back.
            int points = frequency.NumPoints;
            // Few points keep the files short.
            frequency.NumPoints = 11;
            // The commit and a completed sweep make sure the 11-point setup is in force before the
            // cal starts.
            system.Channel1.CurrentApplication.Commit();
            system.WaitForSweeps();
            try
            {
                // The arguments are the test receiver of port 2, driven from port 1.
                rcvrCal.PerformRcvrCal(MTEnum.MeasChannelEnum.Test, MTEnum.PortNumberEnum.Port2, MTEnum.PortNumberEnum.Port1);
                system.Channel1.CurrentApplication.Commit();
                // Both conditions must hold: the module has left its cal state and port 2's test
                // cal exists.
                Assert.True(SpinWait.SpinUntil(() => !rcvrCal.InRcvrCalState && test2.IsCalExist, TimeSpan.FromSeconds(30)), "the receiver cal did not finish");
                // IsCalExist turns true before the cal's end sorts its lists and commits the setup it restores; a sweep after it has both done.
                system.WaitForSweeps();
                // The cal holds one frequency per sweep point, here 11.
                Assert.Equal(11, test2.CalNumFreq);
                // The device's attenuator between the ports (0.5, off by its small mismatch) is what the test receiver of port 2 sees over
                // port 1's reference; the cal takes port 1's level (its effective power as an amplitude) out of it.
                List<float> measured = test2.CalCoeffList.GetRange(0, test2.CalNumFreq);
                // The effective power in dB becomes an amplitude as 10^(P/20). For example, -6 dB
                // gives about 0.501, so a coefficient near 0.998 times it lands at about 0.5.
                double drive = Math.Pow(10, system.Channel1.TransmisionReflection.LinearFrequencySweep.PortPowerCollection[MTEnum.PortNumberEnum.Port1].EffectivePower / 20);
                // Every point must sit within 0.01 of the 0.5 the attenuator gives.
                Assert.All(measured, c => Assert.InRange(c * drive, 0.49, 0.51));
                // The saved file is the starting point for the edited copy below.
                Assert.True(rcvrCal.SaveCal(path));
                // Point 0 of port 2's test data is rewritten with its own frequency and 0.5 as its
                // coefficient, so a successful load shows in that point alone.
                FactoryCalFiles.Edit(path, edited, "//RcvrPort_2/Test/CalData/Point_0", test2.CalFreqList[0] + ";0.5;0");
                // The edited file is loaded over the module's current data.
                Assert.True(rcvrCal.LoadCal(edited));
                // The loaded value replaces the measured one at point 0.
                Assert.Equal(0.5f, test2.CalCoeffList[0]);
                // The file holds each coefficient to the digits the text of a float shows.
                for (int i = 1; i < measured.Count; i++)
                {
                    // The other points keep the measured values to within 1e-6 after the trip
                    // through the file.
                    Assert.InRange(test2.CalCoeffList[i], measured[i] - 1e-6f, measured[i] + 1e-6f);
                }
            }
            finally
            {
                // The files, the point count and a commit are restored even when an assertion
                // above fails.
                FactoryCalFiles.Delete(path, edited);
                frequency.NumPoints = points;
                system.Channel1.CurrentApplication.Commit();
            }
            // The sweeping channel sweeps on after the cal.
            system.WaitForSweeps();
        }

        [Fact]
        public void ReceiverCalOfEachTestReceiverIsItsRatioOverTheDrivingPortsReference()
        {
            // This test checks each port's test receiver cal against the two bench terminations.
            IRcvrCalModule rcvrCal = system.Channel1.CurrentApplication.RcvrCalModule;
            ObneTec.Sweep.ILinearFrequencySweep sweep = system.Channel1.TransmisionReflection.LinearFrequencySweep;
            int points = sweep.Frequency.NumPoints;
            // Eleven points keep each of the four cal runs short. The user's count is restored in
            // finally.
            sweep.Frequency.NumPoints = 11;
            system.Channel1.CurrentApplication.Commit();
            system.WaitForSweeps();
            try
            {
                // The device's attenuator hands each test receiver half the driving port's wave (0.5, off by its small mismatch), the thru all of it.
                foreach (Tuple<AC_Ham.PortTermination, double> bench in new[] { Tuple.Create(AC_Ham.PortTermination.Device, 0.5), Tuple.Create(AC_Ham.PortTermination.Thru, 1.0) })
                {
                    // The termination on port 1 changes between passes. The expected ratio is 0.5
                    // for the device and 1.0 for the thru.
                    AC_Ham.SimulatedBench.Port1 = bench.Item1;
                    foreach (MTEnum.PortNumberEnum port in new[] { MTEnum.PortNumberEnum.Port1, MTEnum.PortNumberEnum.Port2 })
                    {
                        IRcvrCal test = rcvrCal.RcvrCalCoeffPorts[port].TestRcvrCal;
                        // The driving port is always the other of the two ports.
                        MTEnum.PortNumberEnum source = port == MTEnum.PortNumberEnum.Port1 ? MTEnum.PortNumberEnum.Port2 : MTEnum.PortNumberEnum.Port1;
                        // Each run calibrates one test receiver against the chosen driving port.
                        rcvrCal.PerformRcvrCal(MTEnum.MeasChannelEnum.Test, port, source);
                        system.Channel1.CurrentApplication.Commit();
                        // Each run must finish before the next one is requested.
                        Assert.True(SpinWait.SpinUntil(() => !rcvrCal.InRcvrCalState && test.IsCalExist, TimeSpan.FromSeconds(30)), "the receiver cal did not finish");
                        // The cal takes the driving port's level (its effective power as an amplitude) out of the ratio.
                        double drive = Math.Pow(10, sweep.PortPowerCollection[source].EffectivePower / 20);
                        // For example, with the thru, coefficient times drive must fall between
                        // 0.99 and 1.01 at all 11 points.
                        Assert.All(test.CalCoeffList.GetRange(0, 11), c => Assert.InRange(c * drive, bench.Item2 - 0.01, bench.Item2 + 0.01));
                    }
                }
            }
            finally
            {
                // Device is put back because the other tests' expected ratios assume it.
                AC_Ham.SimulatedBench.Port1 = AC_Ham.PortTermination.Device;
                sweep.Frequency.NumPoints = points;
                system.Channel1.CurrentApplication.Commit();
            }
            system.WaitForSweeps();
        }

        [Fact]
        public void ReceiverCalOnAPowerSweepFinishesWithOnePointAtItsFrequency()
        {
            IRcvrCalModule rcvrCal = system.Channel1.CurrentApplication.RcvrCalModule;
            IRcvrCal test2 = rcvrCal.RcvrCalCoeffPorts[MTEnum.PortNumberEnum.Port2].TestRcvrCal;
            IApplication app = system.Channel1.CurrentApplication;
            ObneTec.Sweep.ILinearPowerSweep power = system.Channel1.TransmisionReflection.LinearPowerSweep;
            ObneTec.Sweep.IFrequencySweep frequency = system.Channel1.TransmisionReflection.LinearFrequencySweep.Frequency;
            // Both point counts are kept for the finally block.
            int points = frequency.NumPoints, powerPoints = power.NumPoints;
            // The cal counts one sweep per display point of the frequency sweep: few points keep it short.
            frequency.NumPoints = 11;
            // The channel switches to a linear power sweep. The finally block sets the sweep type
            // back to linear frequency.
            app.SweepType = MTEnum.SweepTypeEnum.POWER_LINEAR;
            power.NumPoints = 11;
            // These are port 1's power sweep settings; the cal changes them while it runs.
            IPowerSweepPortPower port1 = power.PowerSweepPortPowerCollection[MTEnum.PortNumberEnum.Port1];
            // Port 1's original start power is kept for the finally block.
            float start1 = port1.StartPower;
            // The commit and a completed sweep make sure the power sweep setup is in force before
            // the cal.
            app.Commit();
            system.WaitForSweeps();
            try
            {
                // Port 1 sweeps from another start than port 2 (uncoupled); the module's last selection drove port 2.
                system.Channel1.TransmisionReflection.LinearFrequencySweep.PortPowerCollection.CouplePwrItems = false;
                // Port 1 starts 3 dB above port 2. For example, a port 2 start of -10 gives port 1
                // a start of -7, so a swapped restore would show.
                port1.StartPower = power.PowerSweepPortPowerCollection[MTEnum.PortNumberEnum.Port2].StartPower + 3;
                // This is the start power the cal must put back on port 1.
                float userStart = port1.StartPower;
                ((VallaLio.Impl.PostProcessing.RcvrCalModule)rcvrCal).DrivingPortSelected = MTEnum.PortNumberEnum.Port2;
                ((VallaLio.Impl.PostProcessing.RcvrCalModule)rcvrCal).ReceiverPortSelected = MTEnum.PortNumberEnum.Port1;
                // The request asks for receiver port 2 driven from port 1, the reverse of the
                // module selection set just above.
                rcvrCal.PerformRcvrCal(MTEnum.MeasChannelEnum.Test, MTEnum.PortNumberEnum.Port2, MTEnum.PortNumberEnum.Port1);
                app.Commit();
                // Only the end of the cal state is awaited here; the cal's result is checked
                // below.
                Assert.True(SpinWait.SpinUntil(() => !rcvrCal.InRcvrCalState, TimeSpan.FromSeconds(30)), "the receiver cal did not finish");
                // On a power sweep the cal holds a single frequency point.
                Assert.Equal(1, test2.CalNumFreq);
                // That single point is the frequency the power sweep runs at.
                Assert.Equal(power.FrequencyUsed, test2.CalFreqList[0]);
                // The cal puts back the driving port's own start power and single-power flag.
                Assert.Equal(userStart, port1.StartPower);
                // The single-power flag is off again after the cal.
                Assert.False(port1.IsSinglePowerOn);
            }
            finally
            {
                // Coupling, start power, sweep type and both point counts are restored, then sent
                // with one commit.
                system.Channel1.TransmisionReflection.LinearFrequencySweep.PortPowerCollection.CouplePwrItems = true;
                port1.StartPower = start1;
                app.SweepType = MTEnum.SweepTypeEnum.LinearFrequency;
                frequency.NumPoints = points;
                power.NumPoints = powerPoints;
                app.Commit();
            }
            system.WaitForSweeps();
        }

        [Fact]
        public void ReceiverCalRequestedWhileOneRunsIsRefusedAndLeavesTheRunningCalAwaited()
        {
            // The concrete module exposes CalCompleteAutoEvent, which the check below reads.
            VallaLio.Impl.PostProcessing.RcvrCalModule rcvrCal = (VallaLio.Impl.PostProcessing.RcvrCalModule)system.Channel1.CurrentApplication.RcvrCalModule;
            ObneTec.Sweep.IFrequencySweep frequency = system.Channel1.TransmisionReflection.LinearFrequencySweep.Frequency;
            int points = frequency.NumPoints;
            frequency.NumPoints = 11;
            system.Channel1.CurrentApplication.Commit();
            system.WaitForSweeps();
            try
            {
                // The first cal is requested without a commit, so it is still pending when the
                // second request arrives.
                rcvrCal.PerformRcvrCal(MTEnum.MeasChannelEnum.Test, MTEnum.PortNumberEnum.Port2, MTEnum.PortNumberEnum.Port1);
                // The second request has its ports swapped. It must fail with an ArgumentException
                // or a derived type.
                Assert.ThrowsAny<ArgumentException>(() => rcvrCal.PerformRcvrCal(MTEnum.MeasChannelEnum.Test, MTEnum.PortNumberEnum.Port1, MTEnum.PortNumberEnum.Port2));
                // The cal's end leaves the cal state before it sets the event: the event set while the state holds is the refusal's.
                bool released = rcvrCal.CalCompleteAutoEvent.WaitOne(0);
                // The check fails only when the event was set while the cal state still held. A
                // set event after the state has cleared belongs to the cal's normal end.
                Assert.False(released && rcvrCal.InRcvrCalState, "the refused request released the running cal's waiters");
                // This commit lets the first cal run to its end.
                system.Channel1.CurrentApplication.Commit();
                Assert.True(SpinWait.SpinUntil(() => !rcvrCal.InRcvrCalState, TimeSpan.FromSeconds(30)), "the receiver cal did not finish");
            }
            finally
            {
                // The point count is restored even if the refusal checks fail.
                frequency.NumPoints = points;
                system.Channel1.CurrentApplication.Commit();
            }
            system.WaitForSweeps();
        }

        [Fact]
        public void ReceiverCalOnAPortTheInstrumentLacksFailsAndPutsBackTheSetup()
        {
            // The test checks that a refused cal leaves trace 1's response, the status message
            // suppression and the cal state as they were.
            IRcvrCalModule rcvrCal = system.Channel1.CurrentApplication.RcvrCalModule;
            ITrace trace1 = system.Channel1.CurrentApplication.TraceCollection[MTEnum.TraceEnum.Trace1];
            // Trace 1's response is kept so the finally block can put it back.
            MTEnum.ResponseEnum response = trace1.Response.ParamName;
            // The checks start from a system that has completed a sweep.
            system.WaitForSweeps();
            // The two-port instrument has no port 3: neither as the driving port nor as the receiver (found as the cal runs).
            try
            {
                // A port 3 driver is refused, with trace 1's response unchanged and status
                // messages no longer suppressed.
                Assert.ThrowsAny<ArgumentException>(() => rcvrCal.PerformRcvrCal(MTEnum.MeasChannelEnum.Test, MTEnum.PortNumberEnum.Port2, MTEnum.PortNumberEnum.Port3));
                Assert.Equal(response, trace1.Response.ParamName);
                Assert.False(system.System.SuppressStatusMessage, "status messages stayed suppressed");
                // A port 3 receiver is refused too. By the existing comment above, this failure is
                // found only once the cal runs.
                Assert.ThrowsAny<ArgumentException>(() => rcvrCal.PerformRcvrCal(MTEnum.MeasChannelEnum.Test, MTEnum.PortNumberEnum.Port3, MTEnum.PortNumberEnum.Port1));
                Assert.False(system.System.SuppressStatusMessage, "status messages stayed suppressed");
                // The module must not be left in its cal state after either refusal.
                Assert.False(rcvrCal.InRcvrCalState);
            }
            finally
            {
                // The missing receiver port also fails the save of the setup, so the cal's trace is set back here.
                trace1.SetResponse(response);
                // The commit sends the restored response.
                system.Channel1.CurrentApplication.Commit();
            }
            system.WaitForSweeps();
        }

        [Fact]
        public void ReceiverCalLoadOfABlankOrMissingFileFails()
        {
            IRcvrCalModule rcvrCal = system.Channel1.CurrentApplication.RcvrCalModule;
            // An empty path fails to load.
            Assert.False(rcvrCal.LoadCal(""));
            // A fresh GUID name points to a file that does not exist, which must also fail.
            Assert.False(rcvrCal.LoadCal(Path.Combine(Path.GetTempPath(), "RcvrCal-" + Guid.NewGuid() + ".xml")));
        }

        [Fact]
        public void ReceiverCalLoadOfAMissingOrMalformedFileLeavesTheFrontPanelEnabled()
        {
            IRcvrCalModule rcvrCal = system.Channel1.CurrentApplication.RcvrCalModule;
            // The path is not created yet, so the first load is of a missing file.
            string path = Path.Combine(Path.GetTempPath(), "RcvrCal-" + Guid.NewGuid() + ".xml");
            try
            {
                Assert.False(rcvrCal.LoadCal(path));
                Assert.False(system.System.FrontPanelLockedOut, "the front panel stayed locked after a missing file");
                // The file then exists but holds plain text that is not a cal.
                File.WriteAllText(path, "no cal");
                Assert.False(rcvrCal.LoadCal(path));
                Assert.False(system.System.FrontPanelLockedOut, "the front panel stayed locked after a malformed file");
            }
            finally
            {
                // The deletion runs whether or not the loads above fail.
                FactoryCalFiles.Delete(path);
            }
        }

        /// <summary>
        /// Runs the ALC cal of a port's high band (port 1's by default, or as perform starts it) with the GPIB power meter; the instrument's
        /// configuration holds what it measured.
        /// </summary>
        internal static Mobius_USB_Interface_Krakatoa.DspConfig RunAlcCal(StartedSystem system, MTEnum.PortNumberEnum port = MTEnum.PortNumberEnum.Port1,
            Action<IAlcCal> perform = null)
        {
            // The concrete AlcCal exposes ActionClass, whose start function names the DSP channel
            // used below.
            AlcCal alcCal = (AlcCal)system.System.Diagnostics.HardwareCal.AlcCal;
            // This reads the configuration of the DSP channel the cal's start function runs on.
            // The tests read the instrument's ALC tables from it.
            var config = (Mobius_USB_Interface_Krakatoa.DspConfig)((SystemControl)system.System).HamClass.DspChannelCollection
                .GetChannel((int)((SystemAction)alcCal.ActionClass).StartFunction.DSPChannel).Config;
            // The cal starts from a system that has completed a sweep.
            system.WaitForSweeps();
            // The port's table entries and its available flag are cleared first, so the wait below
            // succeeds only on data this run hands over.
            config.ALCCalPowerDacList.RemoveAll(p => p.port == (int)port);
            config.SetALCAvailable((int)port, false);
            // A given perform replaces the default one-port high-band power cal.
            if (perform != null)
            {
                perform(alcCal);
            }
            else
            {
                // The default cal calibrates power on the high band of the given port, reading
                // power meter channel 1.
                alcCal.PerformOnePortLowOrHighBand(MTEnum.ALCPartialType.CalibratePower, port, MTEnum.LowHighCalBand.High,
                    MTEnum.PowerMeterChannel.Channel1, 13);
            }
            // The commit sends the request to the instrument.
            system.Channel1.CurrentApplication.Commit();
            // Both must hold: the high band cal info exists and the instrument reports the ALC cal
            // as available.
            Assert.True(SpinWait.SpinUntil(() => alcCal.AlcCalPorts[port].HighBandCalInfo.CalExist
                && AlcAvailable(config, (int)port), TimeSpan.FromSeconds(30)), "the ALC cal did not complete");
            // The system returns to measuring only after the cal has ended.
            Assert.True(SpinWait.SpinUntil(() => system.System.SystemState == MTEnum.SystemStateEnum.MEAS, TimeSpan.FromSeconds(5)));
            // The returned configuration lets callers read the tables the cal left.
            return config;
        }

        /// <summary>Whether the instrument holds an ALC cal of a port (set once the cal's tables are handed to it).</summary>
        private static bool AlcAvailable(Mobius_USB_Interface_Krakatoa.DspConfig config, int port = 0)
        {
            // GetALCAvailable fills the flag through its ref argument. It keeps false if the call
            // sets nothing.
            bool available = false;
            config.GetALCAvailable(port, ref available);
            return available;
        }

        [Fact]
        public void AlcCalStoresThePowerMeteredAtEachDacStep()
        {
            // RunAlcCal is called with its defaults: port 1, high band.
            var config = RunAlcCal(system);
            // The simulated meter is read once. The check below expects every step to have stored
            // this same reading.
            float metered = new GPIBPowerSensorManager().GetPowerMeterForCalibration().ReadPower(0);
            // The cal stores 36 DAC steps.
            Assert.Equal(36, config.ALCCalPowerDacList.Count);
            for (int i = 0; i < config.ALCCalPowerDacList.Count; i++)
            {
                // Step i is stored at DAC i, so the DACs run from 0 to 35.
                Assert.Equal(i, config.ALCCalPowerDacList[i].dac);
                Assert.Equal(metered, config.ALCCalPowerDacList[i].power);
                // The offset is -5 + i minus the metered power. For example, at i = 10 with -3
                // metered, the offset is -5 + 10 + 3 = 8, compared to four decimals.
                Assert.Equal(-5 + i - metered, config.ALCCalFrequencyPowerOffsetList[i].powerOffset, 4);
            }
            system.WaitForSweeps();
        }

        [Fact]
        public void TwoPortFullBandAlcCalRunsEveryStepAndCalsBothBandsOfBothPorts()
        {
            // Setting the start one second back gives the time stamp comparisons below a margin of
            // one second.
            DateTime start = DateTime.Now.AddSeconds(-1);
            // The given perform replaces the default one-port cal. The wait inside RunAlcCal still
            // checks port 1's high band only.
            var config = RunAlcCal(system, MTEnum.PortNumberEnum.Port1, alcCal => alcCal.PerformBothPortsFullBandWithFullRangePowerMeter(
                MTEnum.ALCPartialType.CalibratePower, MTEnum.PortNumberEnum.Port1, MTEnum.PortNumberEnum.Port2, MTEnum.LowHighCalBand.High, 13));
            IAlcCalPortCollection ports = system.System.Diagnostics.HardwareCal.AlcCal.AlcCalPorts;
            // Each port's low and high band stamps must be from this run, and each port must be
            // available.
            foreach (MTEnum.PortNumberEnum port in new[] { MTEnum.PortNumberEnum.Port1, MTEnum.PortNumberEnum.Port2 })
            {
                Assert.True(ports[port].LowBandCalInfo.TimeStamp >= start, port + " low band not calibrated");
                Assert.True(ports[port].HighBandCalInfo.TimeStamp >= start, port + " high band not calibrated");
                Assert.True(AlcAvailable(config, (int)port), port + " not available");
            }
            // Port 2's tables go again, so the tests of port 1 alone find port 1's only.
            config.ALCCalPowerDacList.RemoveAll(p => p.port == 1);
            config.ALCCalFrequencyPowerOffsetList.RemoveAll(p => p.port == 1);
            system.WaitForSweeps();
        }

        [Fact]
        public void LoCalStoresThePowerMeteredAtEachAlcBand()
        {
            // The ALC cal runs first, so the instrument holds port 1's ALC tables when the LO cal
            // runs.
            var config = RunAlcCal(system);
            // The concrete LoCal exposes the completion event and the cal info used below.
            LoCal loCal = (LoCal)system.System.Diagnostics.HardwareCal.LoCals[MTEnum.IntSrcEnum.INT_SOURCE_1];
            // The table is emptied so a nonzero count shows this run wrote it.
            config.LOFreqAndDACTable.Clear();
            // Only the high band is calibrated here.
            loCal.Perform(MTEnum.HardwareCalBand.HighBand);
            system.Channel1.CurrentApplication.Commit();
            // The completion event is set before the status is logged, so the wait below covers
            // the logging.
            Assert.True(loCal.CalCompleteAutoEvent.WaitOne(TimeSpan.FromSeconds(30)), "the LO cal did not finish");
            // The message shows the logged status if the high band never counts as existing.
            Assert.True(SpinWait.SpinUntil(() => loCal.HighBandCalInfo.CalExist && config.LOFreqAndDACTable.Count > 0, TimeSpan.FromSeconds(5)),
                "LO cal logged " + loCal.HighBandCalInfo.LastCalPerformStatus);
            float metered = new GPIBPowerSensorManager().GetPowerMeterForCalibration().ReadPower(0);
            // The table holds one entry per ALC band.
            Assert.Equal(config.AlcBandList.Count, config.LOFreqAndDACTable.Count);
            for (int i = 0; i < config.AlcBandList.Count; i++)
            {
                // Each entry's DAC is its band's maximum ALC DAC limit.
                Assert.Equal(config.AlcBandList[i].AlcDacLimit.Max, config.LOFreqAndDACTable[i].Dac);
                // Each entry's power is the single metered reading.
                Assert.Equal(metered, config.LOFreqAndDACTable[i].Power);
            }
            // The file checks below start only once the system is measuring again.
            Assert.True(SpinWait.SpinUntil(() => system.System.SystemState == MTEnum.SystemStateEnum.MEAS, TimeSpan.FromSeconds(5)));
            // The cal saved to a file loads back: the load waits for the instrument's answer to the band it hands on.
            string path = Path.Combine(Path.GetTempPath(), "LoCal-" + Guid.NewGuid() + ".xml"), edited = path + ".xml";
            try
            {
                // SaveCal and LoadCal are called through the ILoCal interface.
                Assert.True(((ILoCal)loCal).SaveCal(path));
                // Changing the high band's year marks the file, so the loaded time stamp shows the
                // load took the file's value.
                FactoryCalFiles.Edit(path, edited, "//HighBand/TimeStamp/Year", "2025");
                // The load runs on a pool task because it waits for the instrument. The bounded
                // wait turns a hang into a failure.
                Task<bool> load = Task.Run(() => ((ILoCal)loCal).LoadCal(edited));
                Assert.True(load.Wait(TimeSpan.FromSeconds(10)), "the instrument did not answer the loaded cal");
                Assert.True(load.Result, "the loaded LO cal was reported as failed");
                // The loaded cal's year must match the edited file.
                Assert.Equal(2025, loCal.HighBandCalInfo.TimeStamp.Year);
            }
            finally
            {
                FactoryCalFiles.Delete(path, edited);
            }
            system.WaitForSweeps();
        }

        [Fact]
        public void LoCalOfBothBandsRunsTheLowBandThenTheHighBand()
        {
            // This test reads the cal only through the ILoCal interface, apart from the completion
            // event below.
            ILoCal loCal = system.System.Diagnostics.HardwareCal.LoCals[MTEnum.IntSrcEnum.INT_SOURCE_1];
            system.WaitForSweeps();
            // The cal's time stamps hold whole seconds.
            DateTime started = DateTime.Now.AddTicks(-(DateTime.Now.Ticks % TimeSpan.TicksPerSecond));
            // The cal's waiters are released as the system measures again: the high band is logged by then.
            bool? loggedAtMeas = null;
            // The handler records its finding only at the first switch to MEAS after it is
            // attached. Later switches leave the result unchanged.
            EventHandler<OneParamEventArg<MTEnum.SystemStateEnum>> onState = (sender, e) =>
            {
                if (e.Arg1 == MTEnum.SystemStateEnum.MEAS && loggedAtMeas == null)
                {
                    // The high band counts as logged when its status is Completed and its stamp is
                    // not earlier than the start.
                    loggedAtMeas = loCal.HighBandCalInfo.LastCalPerformStatus == MTEnum.CalStatus.Completed && loCal.HighBandCalInfo.TimeStamp >= started;
                }
            };
            ((SystemControl)system.System).SystemStateChangeEvent += onState;
            // One request covers both bands; the high band is expected to run last.
            loCal.Perform(MTEnum.HardwareCalBand.BothBands);
            system.Channel1.CurrentApplication.Commit();
            // The completion event is read through the concrete LoCal.
            Assert.True(((LoCal)loCal).CalCompleteAutoEvent.WaitOne(TimeSpan.FromSeconds(10)), "the high band did not run");
            // The handler may still be pending after the event, so the test waits for it to record
            // a result.
            Assert.True(SpinWait.SpinUntil(() => loggedAtMeas != null, TimeSpan.FromSeconds(5)));
            ((SystemControl)system.System).SystemStateChangeEvent -= onState;
            // False here means the system measured again before the high band was logged.
            Assert.True(loggedAtMeas, "the system measured again before the high band was logged");
            // Both bands must be Completed with stamps from this run.
            foreach (IHardwareCalStatus band in new[] { loCal.LowBandCalInfo, loCal.HighBandCalInfo })
            {
                Assert.Equal(MTEnum.CalStatus.Completed, band.LastCalPerformStatus);
                Assert.True(band.TimeStamp >= started);
            }
            // The test waits until the system is measuring before the final sweep wait.
            Assert.True(SpinWait.SpinUntil(() => system.System.SystemState == MTEnum.SystemStateEnum.MEAS, TimeSpan.FromSeconds(5)));
            system.WaitForSweeps();
        }

        [Fact]
        public void AlcCalSavedToAFileLoadsBackIntoTheInstrument()
        {
            // RunAlcCal is called with its defaults: port 1, high band.
            var config = RunAlcCal(system);
            // Saving and loading the ALC file go through this cal object.
            IMsVesuviusCal cal = system.System.Diagnostics.HardwareCal.KrakatoaCal;
            // This copy of the table is what each load must reproduce.
            List<POWER_DAC> measured = new List<POWER_DAC>(config.ALCCalPowerDacList);
            string path = Path.Combine(Path.GetTempPath(), "AlcCal-" + Guid.NewGuid() + ".xml");
            // The thread culture is kept so the finally block can restore it.
            System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // The first save and load run under the thread's original culture.
                Assert.True(cal.SaveALCCal(path));
                // The table is emptied so a correct table after the load must come from the file.
                config.ALCCalPowerDacList.Clear();
                // Only port 1 was calibrated: the file holds port 1 alone.
                Assert.True(cal.LoadALCCal(path));
                // The lists are compared element by element against the copy taken before the
                // save.
                Assert.Equal(measured, config.ALCCalPowerDacList);
                // With its default port argument, AlcAvailable checks port 0.
                Assert.True(AlcAvailable(config));

                // Saved and loaded under a locale that writes decimals with a comma, the table comes back the same.
                FactoryCalFiles.Delete(path);
                // From here on, saving and parsing run under a culture that uses a decimal comma.
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                Assert.True(cal.SaveALCCal(path));
                config.ALCCalPowerDacList.Clear();
                Assert.True(cal.LoadALCCal(path));
                Assert.Equal(measured, config.ALCCalPowerDacList);
            }
            finally
            {
                // The culture is restored even when a comparison fails.
                Thread.CurrentThread.CurrentCulture = culture;
                FactoryCalFiles.Delete(path);
            }
            system.WaitForSweeps();
        }

        [Fact]
        public void AlcCalFileHoldsTheTableTheInstrumentMeasured()
        {
            // The cal is used through the IAlcCal interface here.
            IAlcCal alcCal = system.System.Diagnostics.HardwareCal.AlcCal;
            system.WaitForSweeps();
            // The ALC cal's file is saved over an ALC offset cal.
            alcCal.PerformOnePortLowOrHighBand(MTEnum.ALCPartialType.AlcOffSetDetectorCalOnly, MTEnum.PortNumberEnum.Port1, MTEnum.LowHighCalBand.High,
                MTEnum.PowerMeterChannel.Channel1, 13);
            // The commit sends the offset cal request to the instrument.
            system.Channel1.CurrentApplication.Commit();
            // Both must hold: the offset cal exists and the system is measuring.
            Assert.True(SpinWait.SpinUntil(() => alcCal.AlcOffsetCalInfo.CalExist && system.System.SystemState == MTEnum.SystemStateEnum.MEAS,
                TimeSpan.FromSeconds(30)), "the ALC offset cal did not complete");
            // Only the entries with port value 0 are kept for comparison with the file.
            List<POWER_DAC> measured = RunAlcCal(system).ALCCalPowerDacList.FindAll(p => p.port == 0);
            string path = Path.Combine(Path.GetTempPath(), "AlcCalFile-" + Guid.NewGuid() + ".xml");
            try
            {
                // The cal file is saved through the IAlcCal interface.
                Assert.True(alcCal.SaveCal(path));
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                // This selects the PowerCal element of the first entry under port 1's
                // high-frequency AlcCalData.
                XmlNode powerCal = doc.SelectSingleNode("//P1_AlcCal/HIGH_FREQ/AlcCalData/*[1]/PowerCal");
                // The point count in the file equals the number of measured entries.
                Assert.Equal(measured.Count.ToString(), powerCal["PwrCalDataPoints"].InnerText);
                for (int i = 0; i < measured.Count; i++)
                {
                    // Each Point_i holds the entry's DAC and power joined by a semicolon.
                    Assert.Equal(measured[i].dac + ";" + measured[i].power, powerCal["Point_" + i].InnerText);
                }
            }
            finally
            {
                FactoryCalFiles.Delete(path);
            }
            system.WaitForSweeps();
        }

        [Fact]
        public void AlcCalLoadOfABlankOrMissingFileFails()
        {
            // The ALC cal rejects an empty path the same way the receiver cal does.
            IAlcCal alcCal = system.System.Diagnostics.HardwareCal.AlcCal;
            Assert.False(alcCal.LoadCal(""));
            // A fresh GUID name points to a missing file, which must also fail.
            Assert.False(alcCal.LoadCal(Path.Combine(Path.GetTempPath(), "AlcCal-" + Guid.NewGuid() + ".xml")));
        }

        [Fact]
        public void AlcOffsetCalSavesTheDacAndVoltageTheInstrumentMeasuredAtEachPort()
        {
            // The concrete AlcCal exposes SaveAlcOffsetCal, LoadAlcOffsetCal and the saved setup.
            AlcCal alcCal = (AlcCal)system.System.Diagnostics.HardwareCal.AlcCal;
            system.WaitForSweeps();
            // Port 2 is shorted so its measured DAC differs from port 1's. Device is restored in
            // finally.
            AC_Ham.SimulatedBench.Port2 = AC_Ham.PortTermination.Short;
            // The edited copy gets its own name. Both files are removed in finally.
            string path = Path.Combine(Path.GetTempPath(), "AlcOffsetCal-" + Guid.NewGuid() + ".xml"), edited = path + ".xml";
            try
            {
                // This runs the offset cal only, with no power calibration.
                alcCal.PerformOnePortLowOrHighBand(MTEnum.ALCPartialType.AlcOffSetDetectorCalOnly, MTEnum.PortNumberEnum.Port1, MTEnum.LowHighCalBand.High,
                    MTEnum.PowerMeterChannel.Channel1, 13);
                system.Channel1.CurrentApplication.Commit();
                // The offset cal must exist before the save.
                Assert.True(SpinWait.SpinUntil(() => alcCal.AlcOffsetCalInfo.CalExist, TimeSpan.FromSeconds(30)), "the ALC offset cal did not complete");
                // This save writes the file edited and loaded below.
                Assert.True(alcCal.SaveAlcOffsetCal(path));
                // The struct is filled through the ref argument of the DSP channel 0 query.
                AC_ManagedDspTypes.DspConst.ALC_OFFSET_CAL_COEFF measured = new AC_ManagedDspTypes.DspConst.ALC_OFFSET_CAL_COEFF();
                ((SystemControl)system.System).HamClass.DspChannelCollection.GetChannel(0).Query.GetAlcOffsetCal(ref measured);
                // The port with a short sees another load than the device's port: its source is leveled at another DAC.
                Assert.NotEqual(measured.dac[0], measured.dac[1]);
                // The saved setup's DACs must match what the instrument reports.
                Assert.Equal(measured.dac, alcCal.AlcOffsetSavedCalSetup.dac);
                // The saved setup's voltages must match what the instrument reports.
                Assert.Equal(measured.voltage, alcCal.AlcOffsetSavedCalSetup.voltage);
                // The file must carry port 2's DAC under a Port_2 element.
                Assert.Contains("<Port_2>" + measured.dac[1] + "</Port_2>", File.ReadAllText(path));
                // The saved cal, port 2's DAC edited, loads back into the instrument.
                FactoryCalFiles.Edit(path, edited, "//AlcOffset/Dac/Port_2", (measured.dac[1] + 1).ToString());
                // The load waits for the instrument, so it runs on a task with a bounded wait.
                Task<bool> load = Task.Run(() => alcCal.LoadAlcOffsetCal(edited));
                Assert.True(load.Wait(TimeSpan.FromSeconds(10)), "the instrument did not answer the loaded cal");
                // The load must report success.
                Assert.True(load.Result, "the loaded ALC offset cal was reported as failed");
                AC_ManagedDspTypes.DspConst.ALC_OFFSET_CAL_COEFF loaded = new AC_ManagedDspTypes.DspConst.ALC_OFFSET_CAL_COEFF();
                ((SystemControl)system.System).HamClass.DspChannelCollection.GetChannel(0).Query.GetAlcOffsetCal(ref loaded);
                // The instrument must hold the edited DAC, one above the measured value.
                Assert.Equal(measured.dac[1] + 1, loaded.dac[1]);
            }
            finally
            {
                // Device is restored on port 2 even when a check fails.
                AC_Ham.SimulatedBench.Port2 = AC_Ham.PortTermination.Device;
                FactoryCalFiles.Delete(path, edited);
            }
            // The test waits until the system is measuring before the final sweep wait.
            Assert.True(SpinWait.SpinUntil(() => system.System.SystemState == MTEnum.SystemStateEnum.MEAS, TimeSpan.FromSeconds(5)));
            system.WaitForSweeps();
        }
    }

    /// <summary>
    /// A Krakatoa system shut down by its caller, as right after a receiver cal whose restore of the caller's setup is still queued.
    /// </summary>
    public class KrakatoaShutdownTests
    {
        [Fact]
        public void ShutdownEndsTheStateMachineThatStartsTheInstrument()
        {
            // This test creates its own system and disposes it, apart from the shared fixture.
            KrakatoaSystem system = new KrakatoaSystem();
            // The scheduler thread is captured before Dispose, so it can still be checked
            // afterwards.
            Thread scheduler = ((SystemControl)system.System).SysScheduler.BackgroundThread;
            // A second session, never started, shuts down without touching the first.
            system.Factory.GetSystemControl("VallaLio.Tests.Krakatoa.Unstarted");
            // The unstarted session is shut down by name; the started system must keep sweeping
            // afterwards.
            system.Factory.Shutdown("VallaLio.Tests.Krakatoa.Unstarted");
            // The first system must still sweep after the second session's shutdown.
            system.WaitForSweeps();
            // Dispose must also end the scheduler thread, which the bounded wait below checks.
            system.Dispose();
            // A state machine left running sends what is still queued after the instrument's cleanup and starts it again.
            Assert.True(SpinWait.SpinUntil(() => !scheduler.IsAlive, TimeSpan.FromSeconds(5)), "the state machine still runs");
        }
    }
}
