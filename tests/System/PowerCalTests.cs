using System;
using System.Collections.Generic;
using System.Threading;
using Mobius_USB_Interface;
using ObneTec;
using VallaLio.Impl;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.Sweep;
using Xunit;
using static Mobius_USB_Interface.HardwareConfiguration;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// The flat test port power cal the caller starts on the Krakatoa model, measured with the simulated USB power sensor.
    /// </summary>
    public class PowerCalTests : IClassFixture<KrakatoaSystem>
    {
        private readonly KrakatoaSystem system;

        public PowerCalTests(KrakatoaSystem system)
        {
            this.system = system;
        }

        [Fact]
        public void FlatTestPortCalStoresTheOffsetOfTheMeteredPowerFromTheTarget()
        {
            FlatTestPortCalibration cal = (FlatTestPortCalibration)system.Channel1.CurrentApplication.LinearFrequencySweep
                .PortPowerCollection[MTEnum.PortNumberEnum.Port1].FlatTestPort;
            system.WaitForSweeps();
            cal.Perform();
            system.Channel1.CurrentApplication.Commit();
            // The cal hands its status event on only to handlers it attaches after the start, so a fast run can end before
            // them: the logged result is what is awaited.
            Assert.True(SpinWait.SpinUntil(() => cal.CalInfo.LastCalPerformStatus == MTEnum.CalStatus.Complete, TimeSpan.FromSeconds(30)), "the flat power cal did not complete");
            Assert.True(cal.CalInfo.CalExist);
            Assert.True(SpinWait.SpinUntil(() => system.System.SystemState == MTEnum.SystemStateEnum.MEAS, TimeSpan.FromSeconds(5)));
            List<FREQ_POWER_POWEROFFSET> offsets = ((PowerCalFrequencySweep)((SystemAction)cal.ActionClass).m_powerCalFrequencySweep).FrequencyPowerOffsetList;
            double[] frequencies = system.Channel1.CurrentApplication.LinearFrequencySweep.FrequencyList;
            Assert.Equal(frequencies.Length - 1, offsets.Count);
            IPowerMeterControl meter = new USBPowerSensorManager().GetPowerMeterForCalibration();
            for (int i = 0; i < offsets.Count; i++)
            {
                Assert.Equal(frequencies[i], offsets[i].frequency);
                Assert.Equal(cal.TargetPower - meter.ReadPower(frequencies[i]), offsets[i].powerOffset, 4);
            }
            system.WaitForSweeps();
        }
    }
}
