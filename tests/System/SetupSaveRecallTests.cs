using System.IO;
using ObneTec;
using ObneTec.Sweep;
using VNAException = ObneTec.VNAException;
using VallaLio.Impl;
using Xunit;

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
