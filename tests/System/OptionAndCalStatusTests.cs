/*
 * Checks that an option key can be refused for its length, or accepted without enabling its
 * option, and that in both cases the option stays off in the last-read flag and in the
 * configuration.
 */
using ObneTec;
using Xunit;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// The time-domain option key check.
    /// </summary>
    [Collection("System")]
    public class OptionAndCalStatusTests
    {
        private readonly ISystemControl control;

        public OptionAndCalStatusTests(VesuviusSystem system)
        {
            control = system.System;
        }

        [Fact]
        public void RefusedKeyLeavesTimeDomainOff()
        {
            Assert.False(control.SetTDOptionKey("too short"));
            Assert.True(control.SetTDOptionKey("0123456789ABCDEF"));
            Assert.False(control.GetLastReadTDOptionEnabled());
            Assert.False(control.Configuration.OptionsAvailable.TimeDomain_002);
        }
    }
}
