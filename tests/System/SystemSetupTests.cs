/*
 * Checks the system's own records and setups on the shared Vesuvius fixture: the turn-on times and
 * seconds counter, a first-use stamp read back, a TCP port change and its event, the USB serial
 * number, firmware update results, the 10 MHz reference choice and two action flags. Settings
 * meant for the instrument are sent at a channel Commit, and results that arrive later are polled
 * with SpinUntil or a timed task. Tests that change a setting restore it in finally.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ObneTec;
using VallaLio.Impl;
using VallaLio.Impl.ActionClass;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// The system's own records and setups: its turn-on time, the instrument's first-use stamp, the network and USB setups.
    /// </summary>
    [Collection("System")]
    public class SystemSetupTests
    {
        private readonly VesuviusSystem system;

        public SystemSetupTests(VesuviusSystem system)
        {
            this.system = system;
        }

        private ISystemControl Control
        {
            get { return system.System; }
        }

        [Fact]
        public void TurnOnTimeIsTheStartAndTheSecondsOnCount()
        {
            // The initial turn-on time must fall within the second before the last turn-on time.
            Assert.InRange(Control.InitialTurnonTime, Control.LastTurnonTime.AddSeconds(-1), Control.LastTurnonTime);
            ulong elapsed = Control.ElapsedSeconds;
            Assert.True(SpinWait.SpinUntil(() => Control.ElapsedSeconds > elapsed, TimeSpan.FromSeconds(5)), "seconds on do not count");
            // The upper bound is the whole seconds since the last turn-on, truncated by the cast,
            // so 12.8 s allows up to 12.
            Assert.InRange(Control.ElapsedSeconds, 1ul, (ulong)(DateTime.Now - Control.LastTurnonTime).TotalSeconds);
        }

        [Fact]
        public void FirstUseStampReadsBackTheStampSet()
        {
            // The stamp object comes from the concrete system control; only the fields set below
            // are given values.
            ITimeStamp stamp = ((SystemControl)system.System).GetTimeStampStruct();
            stamp.Year = 2024;
            stamp.Month = 5;
            stamp.Date = 17;
            stamp.Hour = 9;
            stamp.Minute = 30;
            Control.SetFirstUseTimeStamp(stamp);
            system.Channel1.CurrentApplication.Commit();
            // The stamp reaches the instrument at the commit, so its year is polled until it reads
            // back.
            Assert.True(SpinWait.SpinUntil(() => Control.FirstUseTimeStamp.Year == 2024, TimeSpan.FromSeconds(10)), "first-use stamp not kept");
            ITimeStamp read = Control.FirstUseTimeStamp;
            // Second is never set, so it is expected to read 0.
            Assert.Equal(new uint[] { 5, 17, 9, 30, 0 }, new[] { read.Month, read.Date, read.Hour, read.Minute, read.Second });
        }

        [Fact]
        public void NetworkSetupAnnouncesItsPortAndUsbSetupCarriesTheSerialNumber()
        {
            // The cast to the concrete type is needed to subscribe to its port change event.
            NetworkConfiguruation network = (NetworkConfiguruation)Control.NetworkSetup;
            int port = network.TcpPort;
            int announced = 0;
            network.TCPPortChangedEvent += (sender, e) => announced = e.Arg1;
            try
            {
                network.TcpPort = port + 1;
                Assert.Equal(port + 1, network.TcpPort);
                // The event must carry the new port in Arg1, not just change the property.
                Assert.Equal(port + 1, announced);
            }
            finally
            {
                network.TcpPort = port;
            }
            Assert.Equal(Control.Configuration.SerialNum, Control.USBSetup.SerialNum);
        }

        [Fact]
        public void FirmwareUpdatePassesWithItsFileAndFailsWhenTheFileIsGoneBeforeTheInstrumentTakesIt()
        {
            // GetTempFileName creates an empty file, so the first pass has a file that exists.
            string file = Path.GetTempFileName();
            try
            {
                // First pass: the file is kept and the update must pass. Second pass: the file is
                // deleted after the request but before the commit, and the update must fail.
                foreach (bool gone in new[] { false, true })
                {
                    Control.UpdateFirmware(file, MTEnum.FirmwareType.NIOS);
                    if (gone)
                    {
                        File.Delete(file);
                    }
                    // The update is sent to the instrument at the commit; the status is read once the instrument has answered.
                    system.Channel1.CurrentApplication.Commit();
                    // Run on a task so that a status call which blocks can be given up after 10 s.
                    Task<MTEnum.UpdateFirmwareStatus> status = Task.Run(() => Control.GetLastUpdateFirmwareStatus());
                    Assert.True(status.Wait(TimeSpan.FromSeconds(10)), "firmware update not answered");
                    Assert.Equal(gone ? MTEnum.UpdateFirmwareStatus.Failed : MTEnum.UpdateFirmwareStatus.Passed, status.Result);
                }
            }
            finally
            {
                // File.Delete does not throw for a missing file, so this also works after the
                // second pass has deleted it.
                File.Delete(file);
            }
        }

        [Fact]
        public void TenMHzReferenceChoiceIsSentToTheInstrument()
        {
            ISystemReferenceCal tenMHzCal = Control.Diagnostics.HardwareCal.TenMHzCal;
            MTEnum.TenMHzReference previous = Control.TenMHzRefConnection;
            try
            {
                Control.SetTenMHzReference(MTEnum.TenMHzReference.External);
                Assert.Equal(MTEnum.TenMHzReference.External, Control.TenMHzRefConnection);
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();
                // The simulated instrument tunes its time base to the reference code it is sent (External: 1, in the DAC's upper
                // bits); its automatic 10 MHz cal keeps the DAC it runs at.
                HardwareCalTests.RunAutoCal(system, tenMHzCal.AutoCal, MTEnum.CalStatus.DONE, () => { });
                // Code 1 in the DAC's upper bits reads back as 1 shifted left by 4, which is 16.
                Assert.Equal(1u << 4, tenMHzCal.ManualCal.QueryDACNum());
            }
            finally
            {
                Control.SetTenMHzReference(previous);
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();
            }
        }

        [Fact]
        public void HundredMHzReferenceActionDoesNotReadAsTheSourceVcoTuningAction()
        {
            // Krakatoa's channel start sets the 100 MHz reference action; the channel's action reads the tuning bit first.
            Assert.False(new ActionBitField(ActionBitField.Flag.DSPSetHundredMHzReference).AnyOn(ActionBitField.Flag.SendTBSInitSrcVCOTunning));
            Assert.False(new ActionBitField(ActionBitField.Flag.DSPSendTBSSrcVCOTunning).AnyOn(ActionBitField.Flag.SendHundredMhzReference));
        }
    }
}
