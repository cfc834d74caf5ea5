using VallaLio.Impl;
using Xunit;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// The start: the firmware version read from the instrument.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void VesuviusVersionUnpacksFieldsAndPhaseLetter()
        {
            // Major 3, depth 2, minor 7, phase code 2 ('b'), release 300.
            uint packed = (3u << 24) | (2u << 20) | (7u << 16) | (2u << 14) | 300u;
            string version = null;

            HelperFunctions.ConvertVesuviusVersion(ref version, packed, true);

            Assert.Equal("3.2.7b300", version);
        }
    }
}
