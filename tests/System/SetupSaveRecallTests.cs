using System.IO;
using ObneTec;
using ObneTec.Sweep;
using VNAException = ObneTec.VNAException;
using VallaLio.Impl;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// Saving a channel's setup to a file and recalling it.
    /// </summary>
    [Collection("System")]
    public class SetupSaveRecallTests
    {
        private readonly VesuviusSystem system;

        public SetupSaveRecallTests(VesuviusSystem system)
        {
            this.system = system;
        }

        private IFrequencySweep Sweep
        {
            get { return system.Channel1.CurrentApplication.AppAccessPoint.FrequencySweep; }
        }


        [Fact]
        public void RecallBringsBackTheSavedPointsAndTheChannelSweeps()
        {
            Channel channel = (Channel)system.Channel1;
            string file = Path.Combine(Path.GetTempPath(), "tsys-setup-recall.zip");
            int points = Sweep.NumPoints;
            // 1 kHz, as preset sets it: the 100 kHz a started channel has lies outside the
            // Vesuvius IF bandwidth range, and recall sets the saved bandwidth back through it.
            system.Channel1.CurrentApplication.IFBWVal = 1000.0;
            IMarker marker = system.Channel1.CurrentApplication.TraceCollection[0].MarkerCollection[MTEnum.MarkerEnum.Marker4];
            marker.IsOn = true;
            channel.SaveChannelSetup(file);
            try
            {
                marker.IsOn = false;
                Sweep.NumPoints = points + 10;
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();

                channel.RecallChannelSetup(file);

                Assert.Equal(points, Sweep.NumPoints);
                Assert.True(system.Channel1.CurrentApplication.TraceCollection[0].MarkerCollection[MTEnum.MarkerEnum.Marker4].IsOn, "marker 4 not recalled");
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();
            }
            finally
            {
                system.Channel1.CurrentApplication.TraceCollection[0].MarkerCollection[MTEnum.MarkerEnum.Marker4].IsOn = false;
                Sweep.NumPoints = points;
                system.Channel1.CurrentApplication.Commit();
                File.Delete(file);
            }
        }


        [Fact]
        public void BadNamesAreRefusedAndTheSetupStays()
        {
            Channel channel = (Channel)system.Channel1;
            int points = Sweep.NumPoints;
            VNAException.VNASystemException missing = Assert.Throws<VNAException.VNASystemException>(
                () => channel.RecallChannelSetup(Path.Combine(Path.GetTempPath(), "tsys-no-such-setup.zip")));
            Assert.Equal(VNAException.ExceptionEnum.VNA_InvalidFileName, missing.ErrorCode);
            Assert.Throws<VNAException.VNAArgumentException>(() => channel.SaveChannelSetup("  "));
            Assert.Equal(points, Sweep.NumPoints);
        }
    }
}
