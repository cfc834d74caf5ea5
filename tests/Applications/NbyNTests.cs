/*
 * Tests the N-by-N solve on three synthetic matched two-ports. Device d has transmission
 * Gains[d]·e^(-j2πf·Lengths[d]/c) and no reflection. Each pair's cascade is written as a
 * Touchstone file, the three files and the device lengths are loaded into an NByN app, and the
 * solve must return each device's own transmission. Inputs that do not fit together must give the
 * matching failure status and write nothing. xUnit makes one instance per test, so each test gets
 * its own temporary folder from the constructor, and Dispose deletes it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;
using ObneTec.MTEnum;
using VallaLio.Impl;
using VallaLio.Impl.PostProcessing.Calibration;
using Xunit;

namespace VallaLio.Tests.Applications
{
    /// <summary>
    /// The N-by-N solve: three matched two-ports measured in pairs give back each device.
    /// </summary>
    public sealed class NbyNTests : IDisposable
    {
        private const double SpeedOfLight = 299792458.0;
        private static readonly double[] Frequencies = { 1e9, 2e9, 3e9 };
        private static readonly double[] Gains = { 0.9, 0.7, 0.5 };
        private static readonly double[] Lengths = { 0.05, 0.12, 0.2 };
        /// <summary>
        /// The GUID in "N" form (32 hex digits, no hyphens) keeps the folders of tests running side
        /// by side apart.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "nbyn-" + Guid.NewGuid().ToString("N"));

        public NbyNTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static Complex Transmission(int device, double frequency)
        {
            // Phase is a one-way delay of Lengths[device]/c. For example, device 0 at 1 GHz:
            // -2π·1e9·0.05/299792458 ≈ -1.048 rad at magnitude 0.9.
            return Complex.FromPolarCoordinates(Gains[device], -2 * Math.PI * frequency * Lengths[device] / SpeedOfLight);
        }

        /// <summary>Writes the cascade of two matched devices as a real/imaginary Touchstone file.</summary>
        private string WritePair(string name, int first, int second, double[] frequencies)
        {
            // The option line declares frequencies in Hz, S-parameters, real/imaginary pairs and a
            // 50 ohm reference.
            StringBuilder text = new StringBuilder("! pair\n# HZ S RI R 50\n");
            foreach (double f in frequencies)
            {
                // Matched two-ports in cascade multiply their transmissions. For example, pair 1-2
                // has magnitude 0.9·0.7 = 0.63.
                Complex t = Transmission(first, f) * Transmission(second, f);
                // Two-port rows run frequency, S11, S21, S12, S22. The zero S11 and S22 make the
                // devices matched, and the same t in S21 and S12 makes them reciprocal. The
                // invariant culture keeps '.' as the decimal sign.
                text.AppendFormat(CultureInfo.InvariantCulture, "{0} 0 0 {1} {2} {1} {2} 0 0\n", f, t.Real, t.Imaginary);
            }
            string path = Path.Combine(folder, name + ".s2p");
            File.WriteAllText(path, text.ToString());
            return path;
        }

        /// <summary>
        /// Only pair 1-3 takes the caller's frequencies, so one file can be made to disagree with
        /// the other two.
        /// </summary>
        private NByN CreateApp(double[] frequencies13)
        {
            NByN app = new NByN(null);
            ((NByNDevicePairs)app.DevicePairs[NbyNDevicePairsEnum.Pair12]).PathName = WritePair("p12", 0, 1, Frequencies);
            ((NByNDevicePairs)app.DevicePairs[NbyNDevicePairsEnum.Pair13]).PathName = WritePair("p13", 0, 2, frequencies13);
            ((NByNDevicePairs)app.DevicePairs[NbyNDevicePairsEnum.Pair23]).PathName = WritePair("p23", 1, 2, Frequencies);
            // Each device gets the same length its transmission was built with. The cast relies on
            // Device1 to Device3 being 0 to 2.
            for (int d = 0; d < 3; d++)
            {
                ((NByNDevice)app.Devices[(NbyNDeviceEnum)d]).Length = Lengths[d];
            }
            return app;
        }

        [Theory]
        [InlineData(NbyNDeviceEnum.Device1)]
        [InlineData(NbyNDeviceEnum.Device3)]
        public void SolveDeviceWritesTheDeviceTransmission(NbyNDeviceEnum device)
        {
            NByN app = CreateApp(Frequencies);
            string output = Path.Combine(folder, "out.s2p");

            Assert.Equal(NByNStatus.PASS, app.SolveDevice(device, output));

            MTS2PData solved = new MTS2PData(output);
            Assert.Equal(Frequencies, solved.FreqList.ToArray());
            for (int i = 0; i < Frequencies.Length; i++)
            {
                // The same enum-to-index cast as in CreateApp picks the device's gain and length.
                Complex expected = Transmission((int)device, Frequencies[i]);
                // Checked to 4 decimal places. S12 is compared with the same expected value, since
                // the written devices are reciprocal.
                Assert.Equal(expected.Real, solved.S21[i].Real, 4);
                Assert.Equal(expected.Imaginary, solved.S21[i].Imag, 4);
                Assert.Equal(expected.Real, solved.S12[i].Real, 4);
            }
        }

        [Fact]
        public void SolveDeviceRefusesInconsistentInputs()
        {
            string output = Path.Combine(folder, "out.s2p");

            NByN missing = CreateApp(Frequencies);
            ((NByNDevicePairs)missing.DevicePairs[NbyNDevicePairsEnum.Pair23]).PathName = Path.Combine(folder, "none.s2p");
            Assert.Equal(NByNStatus.FailedAllDevicesNotFound, missing.SolveDevice(NbyNDeviceEnum.Device1, output));

            // Pair 1-3 has 2 points against the others' 3.
            Assert.Equal(NByNStatus.FAILPOINTS, CreateApp(new[] { 1e9, 2e9 }).SolveDevice(NbyNDeviceEnum.Device1, output));
            // Same count as the other pairs, but the middle frequency (2.5 GHz against 2 GHz) does
            // not match.
            Assert.Equal(NByNStatus.FAILFREQ, CreateApp(new[] { 1e9, 2.5e9, 3e9 }).SolveDevice(NbyNDeviceEnum.Device1, output));
            Assert.Equal(NByNStatus.NoIfPathInitialized, CreateApp(Frequencies).SolveDevice(NbyNDeviceEnum.Get_MeasurementThru, output));
            // None of the refused solves may have written the output file.
            Assert.False(File.Exists(output));
        }
    }
}
