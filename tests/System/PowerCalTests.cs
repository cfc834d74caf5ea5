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
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                MTEnum.CalStatus status = MTEnum.CalStatus.Idle;
                EventHandler<OneParamEventArg<MTEnum.CalStatus>> onStatus = (sender, e) =>
                {
                    status = e.Arg1;
                    done.Set();
                };
                cal.CalStatusEvent += onStatus;
                try
                {
                    cal.Perform();
                    system.Channel1.CurrentApplication.Commit();
                    Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "the flat power cal did not finish");
                }
                finally
                {
                    cal.CalStatusEvent -= onStatus;
                }
                Assert.Equal(MTEnum.CalStatus.Complete, status);
            }

            Assert.True(cal.CalInfo.CalExist);
            Assert.Equal(MTEnum.SystemStateEnum.MEAS, system.System.SystemState);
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
