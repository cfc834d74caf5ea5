using System;
using System.Collections.Generic;
using System.Linq;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.Sweep;
using ObneTec.VNAException;
using VallaLio.Impl;
using VallaLio.Impl.Sweep;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.Sweep
{
    /// <summary>
    /// Channel 1's sweeps: the settings, the list sent to the instrument and the points that come back.
    /// </summary>
    [Collection("System")]
    public class FrequencySweepTests : IDisposable
    {
        private readonly VesuviusSystem system;
        private readonly double start, stop;
        private readonly int points;

        public FrequencySweepTests(VesuviusSystem system)
        {
            this.system = system;
            start = Frequency.StartFreq;
            stop = Frequency.StopFreq;
            points = Frequency.NumPoints;
        }

        /// <summary>Puts channel 1 back on the linear sweep it had before the test.</summary>
        public void Dispose()
        {
            IApplication app = (IApplication)Tr;
            app.SweepType = MTEnum.SweepTypeEnum.LinearFrequency;
            Frequency.NumPoints = points;
            Frequency.ConfigureStartStopFreq(start, stop);
            app.Commit();
        }

        private ITransmissionReflection Tr
        {
            get { return system.Channel1.TransmisionReflection; }
        }

        private IFrequencySweep Frequency
        {
            get { return Tr.LinearFrequencySweep.Frequency; }
        }

        /// <summary>The stimulus frequency of each point, as sent to the instrument.</summary>
        private List<double> PointFrequencies
        {
            get
            {
                Trace trace = (Trace)Tr.TraceCollection[MTEnum.TraceEnum.T1];
                IIApplicationAccessPoint access = trace.ActionClass.ChannelComponents;
                return access.FrequencyIndexes.Take(trace.ActionClass.DisplayDatapoints).Select(i => access.FrequencyList[i]).ToList();
            }
        }

        private void Apply(double start, double stop, int points)
        {
            Frequency.StartFreq = start;
            Frequency.StopFreq = stop;
            Frequency.NumPoints = points;
            ((IApplication)Tr).Commit();
            system.WaitForSweeps();
        }


        [Fact]
        public void HarmonicSweepPutsEveryPointOnAMultipleOfStart()
        {
            Apply(1e9, 3.5e9, 51);

            ((VallaLio.Impl.Sweep.FrequencySweep)Frequency).CreateHarmonicSweep();
            ((IApplication)Tr).Commit();
            system.WaitForSweeps();

            Assert.Equal(3e9, Frequency.StopFreq);
            Assert.Equal(3, Frequency.NumPoints);
            Assert.Equal(new[] { 1e9, 2e9, 3e9, -1.0 }, Frequency.FrequencyList);
            Assert.True(Frequency.IsHarmonicSweep);
        }


        [Theory]
        [InlineData(2500.0, 3000.0, MTEnum.IFBWEnum.IFBW_THREE_KHZ)]
        [InlineData(1400.0, 1000.0, MTEnum.IFBWEnum.IFBW_ONE_KHZ)]
        [InlineData(12.0, 10.0, MTEnum.IFBWEnum.IFBW_TEN)]
        public void IfBandwidthSnapsToTheNearestStep(double requested, double expected, MTEnum.IFBWEnum expectedEnum)
        {
            IApplication app = (IApplication)Tr;
            app.IFBWVal = requested;

            Assert.Equal(expected, app.IFBWVal);
            Assert.Equal(expectedEnum, app.IFBW);
        }

        [Fact]
        public void LogSweepSpacesThePointsByEqualRatios()
        {
            ((IApplication)Tr).SweepType = MTEnum.SweepTypeEnum.LogFrequency;
            Apply(1e7, 1e9, 5);

            List<double> f = PointFrequencies;
            Assert.Equal(5, f.Count);
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(1.0, f[i] / (1e7 * Math.Pow(10, 0.5 * i)), 6);
            }
        }

        [Fact]
        public void SegmentedSweepRunsTheSegmentsOneAfterTheOther()
        {
            IFreqBasedSegmentedSweep segments = Tr.LinearSegmentedSweep.FreqBased;
            ((IApplication)Tr).SweepType = MTEnum.SweepTypeEnum.FREQ_SEGMENTED;
            try
            {
                SetSegment(segments.Segments[0], 1e9, 2e9, 11);
                SetSegment(((SegmentedSweepBase)segments).AddSegment(), 3e9, 4e9, 5);
                ((IApplication)Tr).Commit();
                system.WaitForSweeps();

                IEnumerable<double> first = Enumerable.Range(0, 11).Select(i => 1e9 + i * 1e8);
                IEnumerable<double> second = Enumerable.Range(0, 5).Select(i => 3e9 + i * 2.5e8);
                Assert.Equal(first.Concat(second), PointFrequencies);
            }
            finally
            {
                segments.ClearAllSegments();
            }
        }

        /// <summary>Segment 1's points (up, down), start, IF bandwidth and power changed while two segments sweep reach the list sent to the instrument, and the channel sweeps on.</summary>
        [Fact]
        public void SegmentChangedWhileTheSegmentedSweepRunsReachesTheInstrument()
        {
            IFreqBasedSegmentedSweep segments = Tr.LinearSegmentedSweep.FreqBased;
            ((IApplication)Tr).SweepType = MTEnum.SweepTypeEnum.FREQ_SEGMENTED;
            try
            {
                SetSegment(segments.Segments[0], 1e9, 2e9, 11);
                SetSegment(((SegmentedSweepBase)segments).AddSegment(), 3e9, 4e9, 5);
                ((IApplication)Tr).Commit();
                system.WaitForSweeps();

                IFrequencySweepSegment first = segments.Segments[0];
                foreach (Action change in new Action[] { () => first.NumPoints = 21, () => first.NumPoints = 6,
                    () => { SetSegment(first, 1.5e9, 2e9, 11); first.SegmentIFBW = 1000; first.PowerCollections[MTEnum.PortNumberEnum.Port1].SrcPower = -5; } })
                {
                    change();
                    ((IApplication)Tr).Commit();
                    system.WaitForSweeps();

                    double step = (2e9 - first.StartFreq) / (first.NumPoints - 1);
                    IEnumerable<double> expected = Enumerable.Range(0, first.NumPoints).Select(i => first.StartFreq + i * step)
                        .Concat(Enumerable.Range(0, 5).Select(i => 3e9 + i * 2.5e8));
                    Assert.Equal(expected.Select(f => Math.Round(f)), PointFrequencies.Select(f => Math.Round(f)));
                }
            }
            finally
            {
                segments.ClearAllSegments();
            }
        }

        /// <summary>A segment table changed while the segmented sweep runs is judged anew for a harmonic sweep (every point a multiple of the step).</summary>
        [Fact]
        public void SegmentChangedWhileTheSegmentedSweepRunsSetsTheHarmonicSweepAnew()
        {
            IFreqBasedSegmentedSweep segments = Tr.LinearSegmentedSweep.FreqBased;
            ((IApplication)Tr).SweepType = MTEnum.SweepTypeEnum.FREQ_SEGMENTED;
            try
            {
                foreach (double segStart in new[] { 1e8, 1.5e8 })
                {
                    SetSegment(segments.Segments[0], segStart, 1e9, 10);
                    ((IApplication)Tr).Commit();
                    system.WaitForSweeps();

                    Assert.Equal(segStart == 1e8, segments.IsHarmonicSweep);
                    Assert.Equal(segStart == 1e8, Frequency.IsHarmonicSweep);
                }
            }
            finally
            {
                segments.ClearAllSegments();
            }
        }

        private static void SetSegment(IFrequencySweepSegment segment, double segStart, double segStop, int segPoints)
        {
            segment.StopFreq = segStop;
            segment.StartFreq = segStart;
            segment.NumPoints = segPoints;
        }

        [Fact]
        public void PowerSweepStepsThePowerAtOneFrequency()
        {
            ILinearPowerSweep power = Tr.LinearPowerSweep;
            double frequencyUsed = power.FrequencyUsed;
            int powerPoints = power.NumPoints;
            ((IApplication)Tr).SweepType = MTEnum.SweepTypeEnum.POWER_LINEAR;
            try
            {
                power.FrequencyUsed = 2e9;
                power.NumPoints = 11;
                ((IApplication)Tr).Commit();
                system.WaitForSweeps();

                Assert.Equal(Enumerable.Repeat(2e9, 11), PointFrequencies);
                IPowerSweepPortPower port = power.PowerSweepPortPowerCollection.CurrentPort;
                float step = (port.StopPower - port.StartPower) / 10;
                for (int i = 0; i < 11; i++)
                {
                    Assert.Equal(port.StartPower + i * step, port.PowerList[port.PowerIndexList[i]], 2);
                }
            }
            finally
            {
                power.FrequencyUsed = frequencyUsed;
                power.NumPoints = powerPoints;
            }
        }

        [Fact]
        public void OutOfRangeSettingsStopAtTheModelLimitsAndEveryPointIsMeasured()
        {
            IApplication app = (IApplication)Tr;
            Assert.Throws<VNAArgumentException>(() => Frequency.NumPoints = 100001);
            Assert.Throws<VNAArgumentException>(() => app.IFBWVal = 1e6);
            Assert.Equal(3201, Frequency.NumPoints);
            Assert.Equal(30000, app.IFBWVal);

            app.Commit();
            system.WaitForSweeps();

            Trace trace = (Trace)Tr.TraceCollection[MTEnum.TraceEnum.T1];
            FloatComplex last = trace.Response.DataBuffer[3200];
            Assert.Equal(10 * Math.Log10(last.Real * last.Real + last.Imag * last.Imag), trace.FinalData[MTEnum.FinalDataEnum.LogMag][3200], 3);
        }
    }

    /// <summary>A power sweep set right after the start, before channel 1's first pass has built the power lists.</summary>
    public class PowerSweepFromTheStartTests
    {
        private sealed class PowerSweepSystem : StartedSystem
        {
            public PowerSweepSystem(MTEnum.RENROTIXModel model)
                : base(model, "VallaLio.Tests.PowerSweep", s => s.ChannelCollection[(int)MTEnum.ChannelEnum.Channel1].CurrentApplication.SweepType = MTEnum.SweepTypeEnum.POWER_LINEAR)
            {
            }
        }

        [Theory]
        [InlineData(MTEnum.RENROTIXModel.Vesuvius)]
        [InlineData(MTEnum.RENROTIXModel.Krakatoa)]
        public void APowerSweepSetBeforeTheFirstPassStepsThePower(MTEnum.RENROTIXModel model)
        {
            using (PowerSweepSystem system = new PowerSweepSystem(model))
            {
                Assert.Equal(MTEnum.SweepTypeEnum.POWER_LINEAR, system.Channel1.CurrentApplication.SweepType);
                system.WaitForSweeps();
                ILinearPowerSweep power = system.Channel1.TransmisionReflection.LinearPowerSweep;
                IPowerSweepPortPower port = power.PowerSweepPortPowerCollection.CurrentPort;
                float step = (port.StopPower - port.StartPower) / (power.NumPoints - 1);
                for (int i = 0; i < power.NumPoints; i++)
                {
                    Assert.Equal(port.StartPower + i * step, port.PowerList[port.PowerIndexList[i]], 2);
                }
            }
        }
    }
}
