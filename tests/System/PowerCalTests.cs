using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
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
    /// The flat test port power cal and the linear power cal (power sweep mode) the caller starts on the Krakatoa model,
    /// measured with the simulated USB power sensor.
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
            IFlatTestPortCalibration cal = system.Channel1.CurrentApplication.LinearFrequencySweep.PortPowerCollection[MTEnum.PortNumberEnum.Port1].FlatTestPort;
            system.WaitForSweeps();
            cal.Perform();
            system.Channel1.CurrentApplication.Commit();
            // The cal hands its status event on only to handlers it attaches after the start, so a fast run can end before
            // them: the logged result is what is awaited.
            Assert.True(SpinWait.SpinUntil(() => cal.CalInfo.LastCalPerformStatus == MTEnum.CalStatus.Complete, TimeSpan.FromSeconds(30)), "the flat power cal did not complete");
            Assert.True(cal.CalInfo.CalExist);
            Assert.True(SpinWait.SpinUntil(() => system.System.SystemState == MTEnum.SystemStateEnum.MEAS, TimeSpan.FromSeconds(5)));
            List<FREQ_POWER_POWEROFFSET> offsets = ((PowerCalFrequencySweep)((SystemAction)((FlatTestPortCalibration)cal).ActionClass).m_powerCalFrequencySweep).FrequencyPowerOffsetList;
            double[] frequencies = system.Channel1.CurrentApplication.LinearFrequencySweep.FrequencyList;
            Assert.Equal(frequencies.Length - 1, offsets.Count);
            IPowerMeterControl meter = new USBPowerSensorManager().GetPowerMeterForCalibration();
            for (int i = 0; i < offsets.Count; i++)
            {
                Assert.Equal(frequencies[i], offsets[i].frequency);
                Assert.Equal(cal.TargetPower - meter.ReadPower(frequencies[i]), offsets[i].powerOffset, 4);
            }
            // The run's time stamp is logged; the cal saved to a file holds the offsets.
            Assert.NotEqual(DateTime.MinValue, cal.CalInfo.TimeStamp);
            string path = Path.Combine(Path.GetTempPath(), "FlatCal-" + Guid.NewGuid() + ".xml");
            try
            {
                Assert.True(cal.SaveCal(path));
                PowerCalFrequencySweep saved = new PowerCalFrequencySweep();
                Assert.True(saved.LoadPowerCalFrequencyOffsetData(path));
                Assert.Equal(offsets.Count, saved.FrequencyPowerOffsetList.Count);
                for (int i = 0; i < offsets.Count; i++)
                {
                    Assert.Equal(offsets[i].powerOffset, saved.FrequencyPowerOffsetList[i].powerOffset, 4);
                }
                // The cal loads its own file back: the instrument's channel gets the saved offsets.
                Assert.True(cal.LoadCal(path));
                PowerCalFrequencySweep loaded = (PowerCalFrequencySweep)Config(cal).FrequencySweepPowerCalCoeffients[0];
                Assert.Equal(saved.FrequencyPowerOffsetList.ConvertAll(o => o.powerOffset), loaded.FrequencyPowerOffsetList.ConvertAll(o => o.powerOffset));
                // A loaded file is the channel's current cal: the cal saved after it holds the loaded offsets, not the run's.
                FactoryCalFiles.LoadEditedAndReadBack(system, cal.SaveCal, cal.LoadCal, "//PowerOffsetTable/Index0", frequencies[0] + ", 7.5");
                // A file of the other cal type is refused and leaves the loaded cal on.
                FactoryCalFiles.Edit(path, path, "//HardwareCal/@CalType", "LinearPowerCal");
                Assert.False(cal.LoadCal(path));
                Assert.True(system.Channel1.CurrentApplication.LinearFrequencySweep.PortPowerCollection[MTEnum.PortNumberEnum.Port1].IsFlatnessCal);
            }
            finally
            {
                File.Delete(path);
            }
            system.WaitForSweeps();
        }

        [Fact]
        public void LinearPowerCalStoresTheOffsetOfEachPowerStepFromItsTarget()
        {
            IApplication app = system.Channel1.CurrentApplication;
            IPowerSweepPortPower port = system.Channel1.TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[MTEnum.PortNumberEnum.Port1];
            ILinearPowerCalibration cal = port.LinearPowerCal;
            MTEnum.SweepTypeEnum sweepType = app.SweepType;
            float start = port.StartPower, stop = port.StopPower, target = cal.TargetStartPower;
            bool calOn = port.IsLinearCalOn;
            string path = Path.Combine(Path.GetTempPath(), "LinearCal-" + Guid.NewGuid() + ".xml");
            // The steps stay within what the cal accepts from the meter (-5 dBm to 30 dBm).
            app.SweepType = MTEnum.SweepTypeEnum.Power_sweep;
            port.StartPower = 0;
            port.StopPower = 20;
            cal.TargetStartPower = -3;
            app.Commit();
            system.WaitForSweeps();
            try
            {
                cal.Perform();
                app.Commit();
                Assert.True(SpinWait.SpinUntil(() => cal.CalInfo.LastCalPerformStatus == MTEnum.CalStatus.Complete, TimeSpan.FromSeconds(30)), "the linear power cal did not complete");
                Assert.True(cal.CalInfo.CalExist);
                PowerCalPowerSweep sweep = (PowerCalPowerSweep)((SystemAction)((LinearPowerCal)cal).ActionClass).m_powerCalPowerSweep;
                List<FREQ_POWER_POWEROFFSET> offsets = sweep.CWFrequencyPowerOffsetList;
                Assert.Equal(port.PowerList.Count - 1, offsets.Count);
                IPowerMeterControl meter = new USBPowerSensorManager().GetPowerMeterForCalibration();
                // The cal saved to a file holds the offset of each step; the run's time stamp is logged.
                Assert.True(cal.SaveCal(path));
                XmlDocument saved = new XmlDocument();
                saved.Load(path);
                XmlNodeList savedOffsets = saved.SelectNodes("//PowerOffsetTable/*");
                Assert.Equal(offsets.Count, savedOffsets.Count);
                for (int i = 0; i < offsets.Count; i++)
                {
                    Assert.Equal(-3 + 20f * i / (port.PowerList.Count - 2), sweep.TargetPowerList[i], 3);
                    Assert.Equal(sweep.TargetPowerList[i] - meter.ReadPower(sweep.CWFrequency), offsets[i].powerOffset, 4);
                    Assert.Equal(sweep.TargetPowerList[i] - meter.ReadPower(sweep.CWFrequency), float.Parse(savedOffsets[i].InnerText), 3);
                }
                Assert.NotEqual(DateTime.MinValue, cal.CalInfo.TimeStamp);
                // The cal loads its own file back: the instrument's channel gets the saved offsets.
                Assert.True(cal.LoadCal(path));
                PowerCalPowerSweep loaded = (PowerCalPowerSweep)Config(cal).PowerSweepPowerCalCoeffients[0];
                Assert.Equal(offsets.ConvertAll(o => o.powerOffset.ToString()), loaded.CWFrequencyPowerOffsetList.ConvertAll(o => o.powerOffset.ToString()));
                // A loaded file is the channel's current cal: the cal saved after it holds the loaded offsets, not the run's.
                FactoryCalFiles.LoadEditedAndReadBack(system, cal.SaveCal, cal.LoadCal, "//PowerOffsetTable/PowerIndex0", "7.5");
                // A file of the other cal type is refused and leaves the loaded cal on.
                FactoryCalFiles.Edit(path, path, "//HardwareCal/@CalType", "FlatPowerCal");
                Assert.False(cal.LoadCal(path));
                Assert.True(port.IsLinearCalOn);
            }
            finally
            {
                File.Delete(path);
                cal.TargetStartPower = target;
                port.StartPower = start;
                port.StopPower = stop;
                port.IsLinearCalOn = calOn;
                app.SweepType = sweepType;
                app.Commit();
            }
            system.WaitForSweeps();
        }

        /// <summary>The configuration of the instrument's channel a power cal runs on.</summary>
        private Mobius_USB_Interface_Krakatoa.DspConfig Config(object cal)
        {
            return (Mobius_USB_Interface_Krakatoa.DspConfig)((SystemControl)system.System).HamClass.DspChannelCollection
                .GetChannel((int)((SystemAction)((BaseHardwareCal)cal).ActionClass).StartFunction.DSPChannel).Config;
        }
    }
}
