/*
 * Drives channel 1 of the shared started system through averaging, hold, single sweep and manual
 * trigger, and sees each setting take effect by reading the first point of trace 1's response
 * buffer or by counting finished sweeps. Each step changes settings, commits them through the
 * application, then waits for sweeps or for a count. The finally blocks put the bench termination,
 * averaging, response, correction coefficient and trigger back, so the next test in the "System"
 * collection starts from the defaults.
 */
using System;
using System.Threading;
using AC_Ham;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.Sweep;
using VallaLio.Impl;
using VallaLio.Impl.PostProcessing;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.Sweep
{
    /// <summary>
    /// How channel 1 acquires: averaging of its sweeps, holding, single-sweeping, manual triggering and continuing the sweep.
    /// </summary>
    [Collection("System")]
    public class AcquisitionTests
    {
        private readonly VesuviusSystem system;

        public AcquisitionTests(VesuviusSystem system)
        {
            this.system = system;
        }

        private IApplication App
        {
            get { return system.Channel1.CurrentApplication; }
        }

        private FloatComplex S11
        {
            // Point 0 of trace 1's buffer, for whatever response the trace is set to.
            get { return ((Trace)App.TraceCollection[0]).Response.DataBuffer[0]; }
        }

        /// <summary>
        /// Magnitude of the complex difference: a = 1 + 0j and b = 0 + 1j are about 1.414 apart.
        /// </summary>
        private static double Distance(FloatComplex a, FloatComplex b)
        {
            FloatComplex d = a - b;
            return Math.Sqrt(d.Real * d.Real + d.Imag * d.Imag);
        }

        [Fact]
        public void AveragingCountsToTheFactorAndAveragesAChangedMeasurement()
        {
            IAveraging averaging = system.Channel1.TransmisionReflection.Averaging;
            try
            {
                averaging.AveragingFactor = 4;
                averaging.AveragingIsOn = true;
                App.Commit();
                // The restart and the second commit start the count from zero, so the wait below
                // sees it climb to the factor of 4.
                system.Channel1.RestartSweep();
                App.Commit();
                // SpinUntil polls for up to 10 seconds and returns false if the count never
                // reaches 4.
                Assert.True(SpinWait.SpinUntil(() => averaging.AveragingSweepCount == 4, 10000), "the averaging count did not reach the factor");
                FloatComplex device = S11;

                // A new termination enters the running mean sweep by sweep instead of replacing the data.
                SimulatedBench.Port1 = PortTermination.Open;
                system.WaitForSweeps();
                FloatComplex averaged = S11;
                // Once reached, the count stays at the factor.
                Assert.Equal(4, averaging.AveragingSweepCount);

                averaging.AveragingIsOn = false;
                App.Commit();
                system.WaitForSweeps();
                FloatComplex open = S11;
                // averaged has to differ from the open data, so it was not simply replaced, yet
                // lie nearer to it than the device data did.
                Assert.True(Distance(averaged, open) > 1e-4, "averaged data is the last sweep's data");
                Assert.True(Distance(averaged, open) < Distance(device, open), "averaged data did not move toward the new measurement");

                // The gain-compression correction coefficient scales S21 with averaging on as it does without.
                SimulatedBench.Port1 = PortTermination.Device;
                ITrace trace = App.TraceCollection[0];
                trace.SetResponse(MTEnum.ResponseEnum.S21);
                system.System.gpibData.coeffActive = new FloatComplex(2, 0);
                // A coefficient of 2 with the correction flag set is measured first with averaging
                // off, as the reference value.
                system.System.gpibData.gcCorrectionisOK = true;
                App.Commit();
                system.WaitForSweeps();
                FloatComplex corrected = trace.Response.DataBuffer[0];
                averaging.AveragingIsOn = true;
                App.Commit();
                system.Channel1.RestartSweep();
                App.Commit();
                Assert.True(SpinWait.SpinUntil(() => averaging.AveragingSweepCount == 4, 10000), "the averaging count did not reach the factor");
                system.WaitForSweeps();
                FloatComplex averagedS21 = trace.Response.DataBuffer[0];
                // The averaged S21 has to lie within 10 percent of |corrected| from it: dropping
                // the factor of 2 would leave it 50 percent away, and applying it twice 100
                // percent.
                Assert.True(Distance(averagedS21, corrected) < 0.1 * Distance(corrected, new FloatComplex(0, 0)),
                    "averaged S21 " + averagedS21 + ", unaveraged " + corrected);
            }
            finally
            {
                // The coefficient goes back to 1, the flag off, the response to S11 and the bench
                // to the device, even when an assertion failed.
                system.System.gpibData.gcCorrectionisOK = false;
                system.System.gpibData.coeffActive = new FloatComplex(1, 0);
                App.TraceCollection[0].SetResponse(MTEnum.ResponseEnum.S11);
                SimulatedBench.Port1 = PortTermination.Device;
                averaging.AveragingIsOn = false;
                averaging.AveragingFactor = 1;
                App.Commit();
                system.WaitForSweeps();
            }
        }

        [Fact]
        public void HoldSingleSweepAndManualTriggerReachTheInstrument()
        {
            // The system fixture is passed on as the StartedSystem the helper takes.
            HoldSingleSweepAndManualTrigger(system);
        }

        /// <summary>
        /// Holds channel 1 (no sweep), takes a single sweep (one), waits for a manual trigger (none) and triggers once (one),
        /// then lets it sweep on.
        /// </summary>
        internal static void HoldSingleSweepAndManualTrigger(StartedSystem system)
        {
            IApplication app = system.Channel1.CurrentApplication;
            IHold hold = system.Channel1.Hold;
            ITrigger trigger = system.System.Trigger;
            // Waiting first starts the steps below from a channel that is sweeping.
            system.WaitForSweeps();
            try
            {
                hold.HoldChannel();
                app.Commit();
                Thread.Sleep(500);
                // The pause keeps a sweep already under way when the hold was committed out of the
                // zero count.
                Assert.Equal(0, system.FinalSweepsIn(500));

                hold.SingleSweepHoldChannel();
                app.Commit();
                Assert.Equal(1, system.FinalSweepsIn(1000));

                hold.ContinueChannel();
                // Continuing the channel under manual trigger mode still must bring no sweep until
                // a trigger.
                trigger.TriggerMode = MTEnum.TriggerMode.MANUAL;
                app.Commit();
                Thread.Sleep(500);
                Assert.Equal(0, system.FinalSweepsIn(500));

                // One trigger must give exactly one finished sweep within a second.
                trigger.StartTrigger();
                app.Commit();
                Assert.Equal(1, system.FinalSweepsIn(1000));

                trigger.TriggerMode = MTEnum.TriggerMode.INTERNAL;
                app.Commit();
                // Internal triggering must let the channel sweep freely, more than once in a
                // second.
                Assert.True(system.FinalSweepsIn(1000) > 1, "the channel did not sweep on");
            }
            finally
            {
                // Restores internal triggering and continuous sweeping even when an assertion
                // above failed.
                trigger.TriggerMode = MTEnum.TriggerMode.INTERNAL;
                hold.ContinueChannel();
                app.Commit();
                system.WaitForSweeps();
            }
        }
    }
}
