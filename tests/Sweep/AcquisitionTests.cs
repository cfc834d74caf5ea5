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
    /// How channel 1 acquires: averaging of its sweeps, and holding, single-sweeping and continuing the sweep.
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
            get { return ((Trace)App.TraceCollection[0]).Response.DataBuffer[0]; }
        }

        private static double Distance(FloatComplex a, FloatComplex b)
        {
            FloatComplex d = a - b;
            return Math.Sqrt(d.Real * d.Real + d.Imag * d.Imag);
        }

        /// <summary>Counts the channel sweeps whose final data comes in during the given time.</summary>
        private int FinalSweepsIn(int milliseconds)
        {
            int count = 0;
            PostProcessingParam param = (PostProcessingParam)App.AppAccessPoint.PostProcessingParam;
            EventHandler counter = (sender, e) => Interlocked.Increment(ref count);
            param.FinalDataEndSweepEvent += counter;
            Thread.Sleep(milliseconds);
            param.FinalDataEndSweepEvent -= counter;
            return count;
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
                system.Channel1.RestartSweep();
                App.Commit();
                Assert.True(SpinWait.SpinUntil(() => averaging.AveragingSweepCount == 4, 10000), "the averaging count did not reach the factor");
                FloatComplex device = S11;

                // A new termination enters the running mean sweep by sweep instead of replacing the data.
                SimulatedBench.Port1 = PortTermination.Open;
                system.WaitForSweeps();
                FloatComplex averaged = S11;
                Assert.Equal(4, averaging.AveragingSweepCount);

                averaging.AveragingIsOn = false;
                App.Commit();
                system.WaitForSweeps();
                FloatComplex open = S11;
                Assert.True(Distance(averaged, open) > 1e-4, "averaged data is the last sweep's data");
                Assert.True(Distance(averaged, open) < Distance(device, open), "averaged data did not move toward the new measurement");
            }
            finally
            {
                SimulatedBench.Port1 = PortTermination.Device;
                averaging.AveragingIsOn = false;
                averaging.AveragingFactor = 1;
                App.Commit();
                system.WaitForSweeps();
            }
        }

        [Fact]
        public void HoldStopsTheSweepSingleTakesOneAndContinueResumes()
        {
            IHold hold = system.Channel1.Hold;
            try
            {
                hold.HoldChannel();
                App.Commit();
                Thread.Sleep(500);
                Assert.Equal(0, FinalSweepsIn(500));

                hold.SingleSweepHoldChannel();
                App.Commit();
                Assert.Equal(1, FinalSweepsIn(1000));

                hold.ContinueChannel();
                App.Commit();
                Assert.True(FinalSweepsIn(1000) > 1, "the channel did not sweep on");
            }
            finally
            {
                hold.ContinueChannel();
                App.Commit();
                system.WaitForSweeps();
            }
        }

        [Fact]
        public void ManualTriggerWaitsAndEachTriggerTakesOneSweep()
        {
            ITrigger trigger = system.System.Trigger;
            try
            {
                trigger.TriggerMode = MTEnum.TriggerMode.MANUAL;
                App.Commit();
                Thread.Sleep(300);
                Assert.Equal(0, FinalSweepsIn(500));

                trigger.StartTrigger();
                App.Commit();
                Assert.Equal(1, FinalSweepsIn(1000));
            }
            finally
            {
                trigger.TriggerMode = MTEnum.TriggerMode.INTERNAL;
                App.Commit();
                system.WaitForSweeps();
            }
        }
    }
}
