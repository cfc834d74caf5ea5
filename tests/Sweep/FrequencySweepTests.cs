using System.Linq;
using ObneTec;
using ObneTec.Sweep;
using ObneTec.VNAException;
using VallaLio.Impl;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.Sweep
{
    /// <summary>
    /// Channel 1's frequency sweep: the settings, the list sent to the instrument and the points that come back.
    /// </summary>
    [Collection("System")]
    public class FrequencySweepTests
    {
        private readonly VesuviusSystem system;

        public FrequencySweepTests(VesuviusSystem system)
        {
            this.system = system;
        }

        private ITransmissionReflection Tr
        {
            get { return system.Channel1.TransmisionReflection; }
        }

        private IFrequencySweep Frequency
        {
            get { return Tr.LinearFrequencySweep.Frequency; }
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

    }
}
