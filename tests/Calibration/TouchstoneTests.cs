/*
 * Checks two-port Touchstone data in both directions. First, a frequency list and four S-parameter
 * lists are written by MTS2PData in each ConvMode format and parsed back. Second, a hand-written
 * MHz/dB file is parsed into hertz and linear complex values. Third, files saved from channel 1 of
 * the simulated Vesuvius are compared with the traces they came from. Every test instance gets its
 * own temporary path, which Dispose deletes. Culture cases swap the thread culture around the read
 * or save and restore it in a finally block. AssertClose compares real and imaginary parts within
 * 1e-5, and the saved-file tests reuse it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using AC_Ham;
using CenterSpace.NMath.Core;
using ObneTec;
using VallaLio.Impl.PostProcessing.Calibration;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.Calibration
{
    /// <summary>
    /// Two-port Touchstone files as the calibration writes and reads them (network extraction, kit and adapter files).
    /// </summary>
    public sealed class TouchstoneTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so a fresh GUID here gives every test its own
        /// file and no two runs share one.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), "s2p-" + Guid.NewGuid().ToString("N") + ".s2p");

        public void Dispose()
        {
            // File.Delete does not throw when the file is absent, so a test that failed before
            // writing still disposes cleanly.
            File.Delete(path);
        }

        [Theory]
        [InlineData(ConvMode.RealImag)]
        [InlineData(ConvMode.MagPhase)]
        [InlineData(ConvMode.LogMagPhase)]
        public void WrittenFileReadsBackTheSameFourParameters(ConvMode mode)
        {
            // Three points cover a low and a high frequency. The values include zero real parts
            // and a magnitude as small as 0.002, so the MagPhase and LogMagPhase round trips must
            // keep phase and small magnitudes to within 1e-5.
            List<double> f = new List<double> { 1e6, 2.5e9, 6e9 };
            List<FloatComplex> s11 = new List<FloatComplex> { new FloatComplex(0.1, -0.2), new FloatComplex(-0.3, 0.05), new FloatComplex(0, 0.002) };
            List<FloatComplex> s12 = new List<FloatComplex> { new FloatComplex(0.5, 0), new FloatComplex(0, -0.45), new FloatComplex(-0.4, -0.1) };
            List<FloatComplex> s21 = new List<FloatComplex> { new FloatComplex(0.25, 0.25), new FloatComplex(-0.2, 0.3), new FloatComplex(0.01, 0.6) };
            List<FloatComplex> s22 = new List<FloatComplex> { new FloatComplex(-0.05, 0.02), new FloatComplex(0.7, -0.7), new FloatComplex(0.3, 0.3) };

            // The enum value is passed as the int format code that writes2pfile takes. The
            // path-taking constructor then parses the same file.
            new MTS2PData(f, s11, s12, s21, s22).writes2pfile((int)mode, path);
            MTS2PData read = new MTS2PData(path);

            Assert.Equal(3, read.NumPoints);
            for (int i = 0; i < f.Count; i++)
            {
                // Precision 0 rounds both values to whole hertz, so each frequency only has to
                // survive formatting to the same integer.
                Assert.Equal(f[i], read.FreqList[i], 0);
                AssertClose(s11[i], read.S11[i]);
                AssertClose(s12[i], read.S12[i]);
                AssertClose(s21[i], read.S21[i]);
                AssertClose(s22[i], read.S22[i]);
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("de-DE")]
        public void MegahertzDecibelFileIsReadInHertzAndLinearUnits(string culture)
        {
            // The option line declares MHz frequencies, dB magnitudes with degree angles and a 50
            // ohm reference. The pairs come in Touchstone order S11, S21, S12, S22. Traced: 100
            // MHz is 1e8 Hz; -6.0206 dB at 90 degrees is 0.5 at 90, i.e. (0, 0.5); -20 dB at 0 is
            // 0.1; -40 dB at 180 is -0.01; 0 dB at -90 is (0, -1).
            File.WriteAllText(path, "! two lines\n#  MHZ  S  DB  R 50\n100 -6.0206 90 -20 0 -40 180 0 -90\n");

            // The file's dot decimals read the same under a culture whose decimal separator is a comma.
            CultureInfo was = Thread.CurrentThread.CurrentCulture;
            // An empty name leaves the thread's current culture in place, so the first case runs
            // under the test host's own culture.
            if (culture.Length > 0)
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            }
            MTS2PData read;
            try
            {
                read = new MTS2PData(path);
            }
            finally
            {
                // Restoring in finally keeps a failed read from leaving de-DE on the thread for
                // whatever runs next.
                Thread.CurrentThread.CurrentCulture = was;
            }

            Assert.Equal(1, read.NumPoints);
            // Three decimals on 1e8 pin the MHz-to-hertz scaling exactly.
            Assert.Equal(1e8, read.FreqList[0], 3);
            AssertClose(new FloatComplex(0, 0.5), read.S11[0]);
            AssertClose(new FloatComplex(0.1, 0), read.S21[0]);
            // S12 is the file's third pair, not its second, so these two asserts together check
            // that the reader keeps Touchstone's S21-before-S12 order.
            AssertClose(new FloatComplex(-0.01, 0), read.S12[0]);
            AssertClose(new FloatComplex(0, -1), read.S22[0]);
        }

        /// <summary>
        /// The tolerance is absolute and applies to each part separately. The message prints both
        /// values because Assert.True alone reports none.
        /// </summary>
        internal static void AssertClose(FloatComplex expected, FloatComplex actual)
        {
            Assert.True(Math.Abs(expected.Real - actual.Real) < 1e-5 && Math.Abs(expected.Imag - actual.Imag) < 1e-5, "expected " + expected.Real + "," + expected.Imag + " got " + actual.Real + "," + actual.Imag);
        }
    }

    /// <summary>
    /// The Touchstone two-port file the system saves of channel 1 on the simulated Vesuvius, read back by the library's reader.
    /// </summary>
    [Collection("System")]
    public sealed class SavedTouchstoneTests : IDisposable
    {
        /// <summary>
        /// Injected from the "System" collection, so other tests in that collection share this
        /// instance, and Dispose undoes the trace layout changed here.
        /// </summary>
        private readonly VesuviusSystem system;
        private readonly string path = Path.Combine(Path.GetTempPath(), "saved-" + Guid.NewGuid().ToString("N") + ".s2p");

        public SavedTouchstoneTests(VesuviusSystem system)
        {
            this.system = system;
        }

        /// <summary>
        /// Deletes the file, sets the display back to one trace, sets trace index 1's response to
        /// S11 and commits.
        /// </summary>
        public void Dispose()
        {
            File.Delete(path);
            ITraceCollection traces = system.Channel1.CurrentApplication.TraceCollection;
            traces.NumberOfDisplayTrace = 1;
            traces[1].SetResponse(MTEnum.ResponseEnum.S11);
            system.Channel1.CurrentApplication.Commit();
        }

        [Theory]
        [InlineData("")]
        [InlineData("de-DE")]
        public void SavedFileHoldsTheParametersInTouchstoneOrder(string culture)
        {
            // The first test shows two traces, S11 and S21, so the saved file can be compared with
            // both.
            IApplication app = system.Channel1.CurrentApplication;
            ITraceCollection traces = app.TraceCollection;
            // Traces 1 and 2 show S11 and S21; Vesuvius does not measure S12, so the file's S21 and S12 differ.
            traces.NumberOfDisplayTrace = 2;
            traces[0].SetResponse(MTEnum.ResponseEnum.S11);
            traces[1].SetResponse(MTEnum.ResponseEnum.S21);
            app.Commit();
            // The commit restarts sweeping. Waiting twice means the traces hold data swept with
            // the new responses before the save.
            system.WaitForSweeps();
            system.WaitForSweeps();
            List<FloatComplex> s11, s21;
            // A locale with a decimal comma writes the same file.
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            // Unlike the first class, the empty name is passed on here, and CultureInfo with an
            // empty name is the invariant culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                // Holding the post-processing lock keeps a sweep from rewriting the traces between
                // the save and the copies, so the lists hold exactly the values the file got.
                lock (app.AppAccessPoint.PostProcessingParam.SynchObject)
                {
                    app.SaveSXPFile(path, MTEnum.SXPFileType.S2P);
                    // The copies snapshot the data so that later sweeps cannot change what is
                    // compared.
                    s11 = new List<FloatComplex>(traces[0].InOutData);
                    s21 = new List<FloatComplex>(traces[1].InOutData);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }

            // The reader takes the pairs in Touchstone's order S11, S21, S12, S22.
            MTS2PData read = new MTS2PData(path);
            // The file must have as many points as the trace the copies came from.
            Assert.Equal(s21.Count, read.NumPoints);
            for (int i = 0; i < read.NumPoints; i++)
            {
                TouchstoneTests.AssertClose(s11[i], read.S11[i]);
                TouchstoneTests.AssertClose(s21[i], read.S21[i]);
            }
            // Three decimals on the first point's real part are enough to show that the file's S12
            // is not a copy of its S21.
            Assert.NotEqual(read.S21[0].Real, read.S12[0].Real, 3);
        }

        [Fact]
        public void RecalledOnePortFileIsShownByTheHeldTraceAfterTheBenchChanged()
        {
            IApplication app = system.Channel1.CurrentApplication;
            ITrace trace = app.TraceCollection[0];
            system.WaitForSweeps();
            List<FloatComplex> saved;
            lock (app.AppAccessPoint.PostProcessingParam.SynchObject)
            {
                // The one-port file and the snapshot are taken under the same lock, as in the
                // first test, so they hold the same sweep.
                app.SaveSXPFile(path, MTEnum.SXPFileType.S1P);
                saved = new List<FloatComplex>(trace.InOutData);
            }
            // With a short on port 1, live sweeps measure something else, so only the recall can
            // bring the saved values back.
            SimulatedBench.Port1 = PortTermination.Short;
            try
            {
                system.WaitForSweeps();
                // Holding the channel stops new sweeps from overwriting what the recall puts into
                // the trace.
                system.Channel1.Hold.HoldChannel();
                app.Commit();
                Thread.Sleep(500);
                app.RecallSXPFile(path, MTEnum.SXPFileType.S1P);
                app.Commit();
                // The held trace shows the file's S11 again, the short's -1.6 dB gone.
                float savedDb = (float)(20 * Math.Log10(Math.Sqrt(saved[1].Real * saved[1].Real + saved[1].Imag * saved[1].Imag)));
                // SpinUntil polls for up to 10 seconds because the recalled data reaches FinalData
                // only after the commit is processed.
                Assert.True(SpinWait.SpinUntil(() => Math.Abs(trace.FinalData[MTEnum.FinalDataEnum.LogMag][1] - savedDb) < 1e-3, TimeSpan.FromSeconds(10)), "the trace kept the short");
                for (int i = 0; i < saved.Count; i++)
                {
                    TouchstoneTests.AssertClose(saved[i], trace.InOutData[i]);
                }
            }
            finally
            {
                // The finally block restores the device termination and resumes sweeping, so the
                // fixture is left live for the next test.
                SimulatedBench.Port1 = PortTermination.Device;
                system.Channel1.Hold.ContinueChannel();
                app.Commit();
            }
        }
    }
}
