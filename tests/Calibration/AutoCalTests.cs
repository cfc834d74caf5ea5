using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using AC_Ham;
using AC_SerialIO;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.PostProcessing;
using VallaLio.Impl;
using VallaLio.Tests.SystemJobs;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.Calibration
{
    /// <summary>
    /// AutoCal of channel 1 on the simulated Krakatoa instrument, with the simulated AutoCal module at its ports.
    /// </summary>
    public class AutoCalTests : IClassFixture<KrakatoaSystem>
    {
        private readonly KrakatoaSystem system;

        public AutoCalTests(KrakatoaSystem system)
        {
            this.system = system;
        }

        [Fact]
        public void FullTwoPortAutoCalWithTheModuleCorrectsItsShortLoadAndThru()
        {
            Run(system, MTEnum.CalType.FullTwoPort, MTEnum.CalPort.port12, PortTermination.Short, PortTermination.Load, PortTermination.Thru);
        }

        [Fact]
        public void CharacterizationOfPort4IsKeptUnderPort4()
        {
            // The port of the module's standards is mapped by a private helper that reads no state.
            object[] args = { MTEnum.PortNumberEnum.PORT_4, null };
            typeof(VallaLio.Impl.PostProcessing.Calibration.RFCalAC).GetMethod("GetPortsABForCharacterization", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(VallaLio.Impl.PostProcessing.Calibration.RFCalAC)), args);
            Assert.Equal(MTEnum.CalPort.Port4, (MTEnum.CalPort)args[1]);
        }

        [Fact]
        public void SerialOfABinaryFileNotInstalledLeavesTheInstalledCharacterizationAlone()
        {
            Characterization installed = (Characterization)system.System.Characterization;
            string path = Path.Combine(Path.GetTempPath(), "Header-" + Guid.NewGuid() + ".acd");
            // A version 2 header: 3 points, module type 6, serial 255, 1 to 2 GHz in 0.5 GHz steps.
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write((ushort)2); writer.Write((ushort)3); writer.Write((ushort)6); writer.Write(255u);
                writer.Write(1e9); writer.Write(2e9); writer.Write(5e8);
            }
            string serial = installed.serialnum;
            int points = installed.numpoints;
            try
            {
                Assert.Equal("ff", installed.readSerialNum(path));
                Assert.Equal(serial, installed.serialnum);
                Assert.Equal(points, installed.numpoints);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Runs the AutoCal of the given type and ports over 1 to 2 GHz; the module's given standards, connected in turn, then read the
        /// -1 (short), 0 (load, measured by the first step) and 1 (thru) its characterization gives them.
        /// </summary>
        internal static void Run(StartedSystem system, MTEnum.CalType type, MTEnum.CalPort ports, params PortTermination[] standards)
        {
            IRFCalibrator cal = system.Channel1.TransmisionReflection.RFCalibrator;
            ObneTec.Sweep.IFrequencySweep frequency = system.Channel1.TransmisionReflection.LinearFrequencySweep.Frequency;
            double start = frequency.StartFreq, stop = frequency.StopFreq;
            int points = frequency.NumPoints;
            frequency.ConfigureStartStopFreq(1e9, 2e9);
            frequency.NumPoints = 11;
            system.Channel1.CurrentApplication.Commit();
            system.WaitForSweeps();
            List<MTEnum.ACEnum> reports = new List<MTEnum.ACEnum>();
            EventHandler<TwoParamEventArgs<MTEnum.ACEnum, int>> report = (sender, e) => { lock (reports) { reports.Add(e.Arg1); } };
            using (ManualResetEventSlim complete = new ManualResetEventSlim())
            {
                EventHandler<ThreeParamEventArgs<bool>> done = (sender, e) => complete.Set();
                cal.CalCompleteEvent += done;
                cal.ACParams.PercentCompleteChangeEvent += report;
                try
                {
                    // The module's characterization is installed as a user installs the file that comes with it.
                    SimulatedAutoCalModule.WriteCharacterization("SimulatedAutoCal.acd", 1e9, 2e9, 11);
                    Assert.True(system.System.Characterization.LoadCharacterizationFile("SimulatedAutoCal.acd"));
                    cal.CalMethod = MTEnum.CalMethod.AutoCal;
                    cal.PortSelection = ports;
                    cal.CalType = type;

                    Assert.True(cal.ACParams.BeginCalibration());
                    Assert.True(complete.Wait(TimeSpan.FromSeconds(60)), "AutoCal did not complete: " + string.Join(", ", reports));
                    Assert.True(cal.CalStatus);

                    foreach (PortTermination standard in standards)
                    {
                        SimulatedBench.Port1 = SimulatedBench.Port2 = standard;
                        IApplication app = system.Channel1.CurrentApplication;
                        // Traces 1 and 3 show S11 and S21; read as the sweep ends (the next sweep's processing puts its raw data in the trace first).
                        FloatComplex corrected = default(FloatComplex);
                        system.WaitForSweeps(2, () => corrected = ((Trace)app.TraceCollection[standard == PortTermination.Thru ? 2 : 0]).InOutData[5]);
                        Assert.Equal(standard == PortTermination.Short ? -1.0 : standard == PortTermination.Thru ? 1.0 : 0.0, corrected.Real, 3);
                        Assert.Equal(0.0, corrected.Imag, 3);
                    }
                }
                finally
                {
                    cal.CalCompleteEvent -= done;
                    cal.ACParams.PercentCompleteChangeEvent -= report;
                    File.Delete("SimulatedAutoCal.acd");
                    SimulatedBench.Port1 = SimulatedBench.Port2 = PortTermination.Device;
                    cal.CalStatus = false;
                    frequency.NumPoints = points;
                    frequency.ConfigureStartStopFreq(start, stop);
                    system.Channel1.CurrentApplication.Commit();
                }
            }
        }
    }

    /// <summary>
    /// One-port AutoCal of channel 1's port 1 on the simulated Vesuvius instrument (the module's single-port steps).
    /// </summary>
    [Collection("System")]
    public class VesuviusAutoCalTests
    {
        private readonly VesuviusSystem system;

        public VesuviusAutoCalTests(VesuviusSystem system)
        {
            this.system = system;
        }

        [Fact]
        public void OnePortAutoCalOfPort1WithTheModuleCorrectsItsShortAndLoad()
        {
            AutoCalTests.Run(system, MTEnum.CalType.FullPort1, MTEnum.CalPort.Port1, PortTermination.Short, PortTermination.Load);
        }
    }
}
