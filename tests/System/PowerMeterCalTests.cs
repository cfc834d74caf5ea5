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
    /// The linear power cal the caller starts on the Krakatoa model in power sweep mode, measured with the simulated USB power sensor.
    /// </summary>
    public class PowerMeterCalTests : IClassFixture<KrakatoaSystem>
    {
        private readonly KrakatoaSystem system;

        public PowerMeterCalTests(KrakatoaSystem system)
        {
            this.system = system;
        }

        [Fact]
        public void LinearPowerCalStoresTheOffsetOfEachPowerStepFromItsTarget()
        {
            IApplication app = system.Channel1.CurrentApplication;
            IPowerSweepPortPower port = system.Channel1.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[MTEnum.PortNumberEnum.Port1];
            LinearPowerCal cal = (LinearPowerCal)port.LinearPowerCal;
            MTEnum.SweepTypeEnum sweepType = app.SweepType;
            float start = port.StartPower, stop = port.StopPower, target = cal.TargetStartPower;
            bool calOn = port.IsLinearCalOn;
            // The steps stay within what the cal accepts from the meter (-5 dBm to 30 dBm).
            app.SweepType = MTEnum.SweepTypeEnum.Power_sweep;
            port.StartPower = 0;
            port.StopPower = 20;
            cal.TargetStartPower = -3;
            app.Commit();
            system.WaitForSweeps();
            try
            {
                Assert.Equal(MTEnum.SweepTypeEnum.Power_sweep, system.System.ChannelCollection.ActiveChannel.CurrentApplication.SweepType);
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
                        app.Commit();
                        Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "the linear power cal did not finish");
                    }
                    finally
                    {
                        cal.CalStatusEvent -= onStatus;
                    }
                    Assert.Equal(MTEnum.CalStatus.Complete, status);
                }

                Assert.True(cal.CalInfo.CalExist);
                PowerCalPowerSweep sweep = (PowerCalPowerSweep)((SystemAction)cal.ActionClass).m_powerCalPowerSweep;
                List<FREQ_POWER_POWEROFFSET> offsets = sweep.CWFrequencyPowerOffsetList;
                Assert.Equal(port.PowerList.Count - 1, offsets.Count);
                IPowerMeterControl meter = new USBPowerSensorManager().GetPowerMeterForCalibration();
                for (int i = 0; i < offsets.Count; i++)
                {
                    Assert.Equal(-3 + 20f * i / (port.PowerList.Count - 2), sweep.TargetPowerList[i], 3);
                    Assert.Equal(sweep.TargetPowerList[i] - meter.ReadPower(sweep.CWFrequency), offsets[i].powerOffset, 4);
                }
            }
            finally
            {
                cal.TargetStartPower = target;
                port.StartPower = start;
                port.StopPower = stop;
                port.IsLinearCalOn = calOn;
                app.SweepType = sweepType;
                app.Commit();
            }
            system.WaitForSweeps();
        }
    }
}
