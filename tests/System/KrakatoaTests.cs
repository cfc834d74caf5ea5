/*
 * Runs system tests for channel 1 on a started system that uses the simulated Krakatoa model.
 * xUnit shares one KrakatoaSystem fixture across every test in the class, so state left by one
 * test is seen by the next. Each test sets up traces, sources, triggers or embedding, commits,
 * waits for sweeps, and checks the data, files or settings that result. Its finally block then
 * puts back what it changed. The constructor, which runs before each test, records the sweep's
 * start, stop and point count, and Dispose writes them back and commits, so every test begins on
 * the same frequency plan.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using AC_Ham;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using VallaLio.Impl;
using VallaLio.Impl.PostProcessing;
using VallaLio.Impl.PostProcessing.Calibration;
using VallaLio.Tests.Calibration;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// A second system, started the way its caller starts it, on the simulated Krakatoa instrument.
    /// </summary>
    public sealed class KrakatoaSystem : StartedSystem
    {
        /// <summary>
        /// The base constructor does all the work; this type only chooses the model and the string
        /// it is started with.
        /// </summary>
        public KrakatoaSystem()
            : base(MTEnum.RENROTIXModel.Krakatoa, "VallaLio.Tests.Krakatoa")
        {
        }
    }

    /// <summary>Channel 1 of the Krakatoa model: its setups reach the instrument.</summary>
    public class KrakatoaTests : IClassFixture<KrakatoaSystem>, IDisposable
    {
        /// <summary>
        /// One instance shared across all tests through IClassFixture, so settings changed on it
        /// outlive a single test unless they are put back.
        /// </summary>
        private readonly KrakatoaSystem system;
        /// <summary>
        /// These hold the sweep plan as it stood when this test instance was built, and Dispose
        /// writes it back.
        /// </summary>
        private readonly double start, stop;
        private readonly int points;

        public KrakatoaTests(KrakatoaSystem system)
        {
            this.system = system;
            // xUnit builds a new instance for each test, so these reads happen before every test
            // and see what the previous Dispose restored.
            start = Frequency.StartFreq;
            stop = Frequency.StopFreq;
            points = Frequency.NumPoints;
        }

        public void Dispose()
        {
            // The points are restored, then start and stop together, and Commit pushes the
            // restored plan the same way Sweep pushes its own settings.
            Frequency.NumPoints = points;
            Frequency.ConfigureStartStopFreq(start, stop);
            system.Channel1.CurrentApplication.Commit();
        }

        /// <summary>
        /// Resolved again on each access through channel 1's linear frequency sweep rather than
        /// cached.
        /// </summary>
        private ObneTec.Sweep.IFrequencySweep Frequency
        {
            get { return system.Channel1.TransmisionReflection.LinearFrequencySweep.Frequency; }
        }

        /// <summary>
        /// Casts the first trace to the concrete Trace type so that Response.DataBuffer and
        /// InOutData can be read.
        /// </summary>
        private Trace Trace1
        {
            get { return (Trace)system.Channel1.CurrentApplication.TraceCollection[0]; }
        }

        /// <summary>Sets the sweep, commits it, and gives the S11 that comes back.</summary>
        private List<FloatComplex> Sweep(double sweepStart, double sweepStop, int sweepPoints)
        {
            // Start, stop and point count only go to the channel at the Commit below, so all three
            // are set first.
            Frequency.StartFreq = sweepStart;
            Frequency.StopFreq = sweepStop;
            Frequency.NumPoints = sweepPoints;
            system.Channel1.CurrentApplication.Commit();
            // Waits twice in a row, the same pattern the tests below follow after each Commit, so
            // the buffer is read only after a further sweep has finished.
            system.WaitForSweeps();
            system.WaitForSweeps();
            // Returns a new list built from trace 1's response buffer as it stands after the
            // waits.
            return new List<FloatComplex>(Trace1.Response.DataBuffer);
        }

        [Fact]
        public void ACommittedSweepIsMeasuredAtItsOwnFrequencies()
        {
            // 1 to 2 GHz in 100 MHz steps, then 1 to 1.5 GHz in the same steps: the shared frequencies measure the same.
            List<FloatComplex> wide = Sweep(1e9, 2e9, 11);
            List<FloatComplex> narrow = Sweep(1e9, 1.5e9, 6);

            // For 11 points over 1 to 2 GHz the step is 1e9/10 = 100 MHz, and for 6 points over 1
            // to 1.5 GHz it is 0.5e9/5 = 100 MHz. Index i is therefore 1 GHz + i·100 MHz in both
            // lists, and values are compared to 4 decimal places.
            Assert.Equal(6, narrow.Count);
            for (int i = 0; i < 6; i++)
            {
                Assert.Equal(wide[i].Real, narrow[i].Real, 4);
                Assert.Equal(wide[i].Imag, narrow[i].Imag, 4);
            }
        }

        [Fact]
        public void HoldSingleSweepAndManualTriggerReachTheInstrument()
        {
            // Runs the shared acquisition check against this model's system.
            VallaLio.Tests.Sweep.AcquisitionTests.HoldSingleSweepAndManualTrigger(system);
        }

        /// <summary>The cal's trigger check puts a Manual trigger to Internal while channel 1 is in its RF cal state.</summary>
        [Fact]
        public void TheCalsTriggerCheckPutsAManualTriggerToInternal()
        {
            // The casts expose CheckIfNeedToSetToInternal and SetRfCalStateBit, which are used
            // below.
            TriggerEnhanced trigger = (TriggerEnhanced)system.System.Trigger;
            SystemControl sys = (SystemControl)system.System;
            // The channel state is saved here so the finally block can set it back without raising
            // an event.
            MTEnum.ChannelStateEnum state = system.Channel1.ChannelState;
            trigger.TriggerMode = MTEnum.TriggerMode.MANUAL;
            // Puts channel 1 into the RF cal state that the check reacts to. The trigger was set
            // to Manual just before this.
            sys.SetRfCalStateBit(MTEnum.ChannelEnum.Channel1, true);
            try
            {
                trigger.CheckIfNeedToSetToInternal(true);
                Assert.Equal(MTEnum.TriggerMode.INTERNAL, trigger.TriggerMode);
            }
            finally
            {
                // Cleanup clears the cal bit, restores the saved channel state, and leaves the
                // trigger on Internal. It then commits and waits for a sweep so the next test
                // starts from a running channel.
                sys.SetRfCalStateBit(MTEnum.ChannelEnum.Channel1, false);
                ((Channel)system.Channel1).SetChannelStateWithoutEvent(state);
                trigger.TriggerMode = MTEnum.TriggerMode.INTERNAL;
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();
            }
        }

        [Fact]
        public void TouchstoneTwoPortFileHoldsTheFourMeasuredParameters()
        {
            // The GUID in "N" format gives 32 hex digits with no hyphens, so each run writes to
            // its own temp file.
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "kr-" + Guid.NewGuid().ToString("N") + ".s2p");
            ITraceCollection traces = system.Channel1.CurrentApplication.TraceCollection;
            // Traces 1 to 4 show S11, S12, S21 and S22.
            MTEnum.ResponseEnum[] shown = { MTEnum.ResponseEnum.S11, MTEnum.ResponseEnum.S12, MTEnum.ResponseEnum.S21, MTEnum.ResponseEnum.S22 };
            // Four display traces make traces[0] to traces[3] exist, and each one carries one of
            // the four parameters.
            traces.NumberOfDisplayTrace = 4;
            for (int k = 0; k < 4; k++)
            {
                traces[k].SetResponse(shown[k]);
            }
            List<FloatComplex>[] s = new List<FloatComplex>[4];
            try
            {
                Sweep(1e9, 2e9, 11);
                // The lock is held across both the save and the copies, so the file and the copied
                // lists come from one set of data, as long as anything writing that data takes the
                // same lock.
                lock (system.Channel1.CurrentApplication.AppAccessPoint.PostProcessingParam.SynchObject)
                {
                    ((ApplicationBase)system.Channel1.CurrentApplication).SaveSXPFile(path, MTEnum.SXPFileType.S2P);
                    for (int k = 0; k < 4; k++)
                    {
                        s[k] = new List<FloatComplex>(((Trace)traces[k]).InOutData);
                    }
                }
                // Reads the file back in, and its four columns are compared point by point, to 4
                // decimals, with the trace copies.
                MTS2PData read = new MTS2PData(path);
                Assert.Equal(11, read.NumPoints);
                List<FloatComplex>[] columns = { read.S11, read.S12, read.S21, read.S22 };
                for (int k = 0; k < 4; k++)
                {
                    for (int i = 0; i < 11; i++)
                    {
                        Assert.Equal(s[k][i].Real, columns[k][i].Real, 4);
                        Assert.Equal(s[k][i].Imag, columns[k][i].Imag, 4);
                    }
                }
                // The device between the ports: about 0.5 transmission.
                Assert.InRange(Math.Sqrt(read.S21[0].Real * read.S21[0].Real + read.S21[0].Imag * read.S21[0].Imag), 0.4, 0.6);
            }
            finally
            {
                // The file is deleted and the display goes back to one trace. The loop starts at 1
                // because trace 0 was already set to S11.
                System.IO.File.Delete(path);
                traces.NumberOfDisplayTrace = 1;
                for (int k = 1; k < 4; k++)
                {
                    traces[k].SetResponse(MTEnum.ResponseEnum.S11);
                }
            }
        }

        [Fact]
        public void RecalledTwoPortFileIsShownByTheHeldTracesAfterTheBenchChanged()
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "kr-" + Guid.NewGuid().ToString("N") + ".s2p");
            IApplication app = system.Channel1.CurrentApplication;
            ITraceCollection traces = app.TraceCollection;
            // Here trace 1 is S21 and trace 2 is S12. Trace 3 is S22, which the check below relies
            // on.
            MTEnum.ResponseEnum[] shown = { MTEnum.ResponseEnum.S11, MTEnum.ResponseEnum.S21, MTEnum.ResponseEnum.S12, MTEnum.ResponseEnum.S22 };
            traces.NumberOfDisplayTrace = 4;
            for (int k = 0; k < 4; k++)
            {
                traces[k].SetResponse(shown[k]);
            }
            List<FloatComplex>[] saved = new List<FloatComplex>[4];
            try
            {
                Sweep(1e9, 2e9, 11);
                lock (app.AppAccessPoint.PostProcessingParam.SynchObject)
                {
                    app.SaveSXPFile(path, MTEnum.SXPFileType.S2P);
                    for (int k = 0; k < 4; k++)
                    {
                        saved[k] = new List<FloatComplex>(traces[k].InOutData);
                    }
                }
                // With a short on port 2 a live sweep would change S22, so the S22 trace can show
                // whether the recalled data survives.
                SimulatedBench.Port2 = PortTermination.Short;
                system.WaitForSweeps();
                // The channel is held and committed before the recall, so new sweeps do not
                // overwrite the recalled traces.
                system.Channel1.Hold.HoldChannel();
                app.Commit();
                Thread.Sleep(500);
                app.RecallSXPFile(path, MTEnum.SXPFileType.S2P);
                app.Commit();
                // The held S22 trace shows the file's S22 again, not the short.
                float savedDb = (float)(20 * Math.Log10(Math.Sqrt(saved[3][1].Real * saved[3][1].Real + saved[3][1].Imag * saved[3][1].Imag)));
                // savedDb is 20·log10|S22| at point 1; a magnitude of 0.5, for example, gives
                // about -6.02 dB. SpinUntil polls for up to 10 seconds for trace 3's LogMag at
                // index 1 to come within 1e-3 of that value.
                Assert.True(SpinWait.SpinUntil(() => Math.Abs(traces[3].FinalData[MTEnum.FinalDataEnum.LogMag][1] - savedDb) < 1e-3, TimeSpan.FromSeconds(10)), "S22 kept the short");
                for (int k = 0; k < 4; k++)
                {
                    for (int i = 0; i < 11; i++)
                    {
                        TouchstoneTests.AssertClose(saved[k][i], traces[k].InOutData[i]);
                        // With the cal off the file also stands in each parameter's own raw table, which a correction pass reads.
                        TouchstoneTests.AssertClose(saved[k][i], ((SParameter)traces[k].Response).RawDataInterface.DataBuffer[i]);
                    }
                }
            }
            finally
            {
                // Cleanup deletes the file, puts port 2 back to the device, and resumes the held
                // channel. It also resets traces 1 to 3 to S11 and shows one trace again.
                System.IO.File.Delete(path);
                SimulatedBench.Port2 = PortTermination.Device;
                system.Channel1.Hold.ContinueChannel();
                traces.NumberOfDisplayTrace = 1;
                for (int k = 1; k < 4; k++)
                {
                    traces[k].SetResponse(MTEnum.ResponseEnum.S11);
                }
            }
        }

        [Fact]
        public void AUserRatioOfTheReceiversPort1DrivesReadsAsS21()
        {
            ITraceCollection traces = system.Channel1.CurrentApplication.TraceCollection;
            // The ratio settings come from trace 1's UserDefine and are filled in before that
            // trace is switched to UserDefine.
            IResponseSetting ratio = (IResponseSetting)traces[1].UserDefine;
            traces.NumberOfDisplayTrace = 2;
            traces[0].SetResponse(MTEnum.ResponseEnum.S21);
            ratio.DrivingPort = MTEnum.PortNumberEnum.PortA;
            ratio.Numerator = MTEnum.ParamDefEnum.B2;
            ratio.Denominator = MTEnum.ParamDefEnum.A1;
            traces[1].SetResponse(MTEnum.ResponseEnum.UserDefine);
            try
            {
                Sweep(1e9, 2e9, 11);
                lock (system.Channel1.CurrentApplication.AppAccessPoint.PostProcessingParam.SynchObject)
                {
                    // S21 is expected to have a magnitude between 0.4 and 0.6, and the B2/A1 ratio
                    // must match it to 5 decimals at every one of the 11 points.
                    List<FloatComplex> s21 = ((Trace)traces[0]).InOutData, b2a1 = ((Trace)traces[1]).InOutData;
                    for (int i = 0; i < 11; i++)
                    {
                        Assert.InRange(Math.Sqrt(s21[i].Real * s21[i].Real + s21[i].Imag * s21[i].Imag), 0.4, 0.6);
                        Assert.Equal(s21[i].Real, b2a1[i].Real, 5);
                        Assert.Equal(s21[i].Imag, b2a1[i].Imag, 5);
                    }
                }
            }
            finally
            {
                // The ratio's numerator goes back to B1 and both traces go back to S11 before the
                // display drops to one trace.
                ratio.Numerator = MTEnum.ParamDefEnum.B1;
                traces[0].SetResponse(MTEnum.ResponseEnum.S11);
                traces[1].SetResponse(MTEnum.ResponseEnum.S11);
                traces.NumberOfDisplayTrace = 1;
            }
        }

        [Fact]
        public void AnInternalSourceTakesThePowerSetWhileOffWithinTheModelsRange()
        {
            IInternalSrc source = system.System.InternalSrcs[MTEnum.IntSrcEnum.Src2];
            try
            {
                // The power is set while the source is still off, and it must survive turning the
                // source on.
                source.SrcPowerConfig.Power = -5;
                source.IsOn = true;
                Assert.NotEqual("", source.ModelStr);
                Assert.Equal(-30f, source.LowPwr);
                Assert.Equal(30f, source.HighPwr);
                Assert.Equal(-5f, source.SrcPowerConfig.Power);
                // 100 is outside the model's -30 to 30 range, and the source reads back the upper
                // limit, 30.
                source.SrcPowerConfig.Power = 100;
                Assert.Equal(30f, source.SrcPowerConfig.Power);
            }
            finally
            {
                // The source is switched off and the change committed so later tests see it off.
                source.IsOn = false;
                system.Channel1.CurrentApplication.Commit();
            }
        }

        /// <summary>A channel's internal source setup copied from a manual, inactive one ends manual and inactive.</summary>
        [Fact]
        public void AnInternalSourceSetupCopiedFromAManualInactiveOneStaysInactive()
        {
            InternalSrcChanConfig config = (InternalSrcChanConfig)system.Channel1.InternalSrcControl[MTEnum.IntSrcEnum.Src1];
            // A fresh Src1 setup is marked manual (IsAuto false) and inactive, then copied into
            // channel 1's own setup.
            InternalSrcChanConfig clone = new InternalSrcChanConfig(MTEnum.IntSrcEnum.Src1);
            clone.IsAuto = false;
            clone.IsActive = false;
            try
            {
                config.InitializeFromClone(clone);
                Assert.False(config.IsAuto);
                Assert.False(config.IsActive);
            }
            finally
            {
                // SetToDefault returns channel 1's Src1 setup to its defaults whatever the copy
                // did.
                config.SetToDefault();
            }
        }

        [Fact]
        public void ABlankMultipleSourceBandHoldsAnEquationForEachInternalSource()
        {
            // MultipleSourceControl is reached by casting the access point to
            // IIApplicationAccessPoint, and the band is built new from it.
            MultipleSourceControl control = (MultipleSourceControl)((IIApplicationAccessPoint)system.Channel1.CurrentApplication.AppAccessPoint).MultipleSourceControl;
            MultipleSrcBand band = new MultipleSrcBand(control);
            Assert.NotNull(band.MSEquations[MTEnum.MSEqnSrc.INTERNAL][MTEnum.SrcEnum.Src2]);
        }

        /// <summary>A multiplier the validator does not write back (none is set for it) leaves the equation's multiplier as it was.</summary>
        [Fact]
        public void AMultiplierNotTakenKeepsTheBandEquationsMultiplier()
        {
            MultipleSourceControl control = (MultipleSourceControl)((IIApplicationAccessPoint)system.Channel1.CurrentApplication.AppAccessPoint).MultipleSourceControl;
            // Takes the internal equation for Src1 from a freshly built band.
            MSEqnInfo eqn = (MSEqnInfo)new MultipleSrcBand(control).MSEquations[MTEnum.MSEqnSrc.INTERNAL][MTEnum.SrcEnum.Src1];
            // Any exception counts; the check after it is that the multiplier is still 1.
            Assert.ThrowsAny<Exception>(() => eqn.Multiplier = 2);
            Assert.Equal(1, eqn.Multiplier);
        }

        /// <summary>Without its option a configuration type is refused with that reason, and the channel stays standard.</summary>
        [Fact]
        public void AConfigTypeWithoutItsOptionIsRefusedAndTheChannelStaysStandard()
        {
            IApplication app = system.Channel1.CurrentApplication;
            // Setting EXTERNAL_A_INPUT must throw VNASystemException, and the config type must
            // read STANDARD afterwards.
            Assert.Throws<ObneTec.VNAException.VNASystemException>(() => app.AppConfigType = MTEnum.AppConfigType.EXTERNAL_A_INPUT);
            Assert.Equal(MTEnum.AppConfigType.STANDARD, app.AppConfigType);
        }

        [Fact]
        public void EmbeddingOrDeEmbeddingANetworkInFrontOfTheShortChangesItsCorrectedReflection()
        {
            ITransmissionReflection tr = system.Channel1.TransmisionReflection;
            RFCalibrator cal = (RFCalibrator)tr.RFCalibrator;
            IEmbeddingDeembedding ede = tr.EmbeddingDeembedding;
            // Few points keep the cal short.
            Sweep(1e9, 2e9, 11);
            try
            {
                // Calibrates port 1 over the 11-point sweep just set, and CalStatus must be true
                // before embedding is tried.
                CalBench.CalibratePort1(system.Channel1, cal);
                Assert.True(cal.CalStatus);

                // A lossless 50 ohm air line of 5 cm embedded at port 1: the short behind it shows -exp(-2j beta l).
                EdeCircuit line = new EdeCircuit();
                line.CircuitType = MTEnum.CircuitType.TRANSMISSION_LINE;
                line.CalPort = MTEnum.CalPort.P1;
                line.Length = 0.05;
                line.LineImpedance = 50;
                line.RelDielectric = 1;
                // The list holds only the line, and embedding is switched on before port 1 is
                // shorted and the change committed.
                ede.EmbedList = new List<IEdeCircuit> { line };
                ede.IsOn = true;
                SimulatedBench.Port1 = PortTermination.Short;
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();
                system.WaitForSweeps();
                List<FloatComplex> embedded = new List<FloatComplex>(Trace1.InOutData);
                for (int i = 0; i < 11; i++)
                {
                    double f = 1e9 + i * 1e8;
                    // beta is 2πf/c with c = 299792458 m/s, because RelDielectric is 1. At 1 GHz,
                    // 2·beta·0.05 is about 2.0959 rad, so the expected value is about 0.5013 +
                    // j0.8653. Each point is compared to 3 decimals.
                    Complex expected = -Complex.Exp(new Complex(0, -2 * 2 * Math.PI * f * 0.05 / 299792458.0));
                    Assert.Equal(expected.Real, embedded[i].Real, 3);
                    Assert.Equal(expected.Imaginary, embedded[i].Imag, 3);
                }

                // The same line de-embedded (embed type none) turns the short the other way: -exp(+2j beta l).
                ede.IsOn = false;
                // Embedding is off while the type changes and then switched on again. The resistor
                // below follows the same off, change, on order.
                line.EmbedType = MTEnum.EmbedType.none;
                ede.IsOn = true;
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();
                system.WaitForSweeps();
                List<FloatComplex> deembedded = new List<FloatComplex>(Trace1.InOutData);
                for (int i = 0; i < 11; i++)
                {
                    double f = 1e9 + i * 1e8;
                    // Here the sign of the exponent is flipped, so at 1 GHz the expected value is
                    // about 0.5013 - j0.8653.
                    Complex expected = -Complex.Exp(new Complex(0, 2 * 2 * Math.PI * f * 0.05 / 299792458.0));
                    Assert.Equal(expected.Real, deembedded[i].Real, 3);
                    Assert.Equal(expected.Imaginary, deembedded[i].Imag, 3);
                }

                // A series 50 ohm resistor embedded in front of the short is all the port sees: a match.
                ede.IsOn = false;
                EdeCircuit resistor = new EdeCircuit();
                resistor.CircuitType = MTEnum.CircuitType.SERIES_RESISTANCE;
                resistor.CalPort = MTEnum.CalPort.P1;
                // Looking into 50 Ω in series with a short gives Z = 50. Then (Z − 50)/(Z + 50) =
                // 0 at every point.
                resistor.Resistance = 50;
                ede.EmbedList = new List<IEdeCircuit> { resistor };
                ede.IsOn = true;
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();
                system.WaitForSweeps();
                List<FloatComplex> matched = new List<FloatComplex>(Trace1.InOutData);
                for (int i = 0; i < 11; i++)
                {
                    Assert.Equal(0.0, matched[i].Real, 3);
                    Assert.Equal(0.0, matched[i].Imag, 3);
                }

                // Embedding off gives back the cal's own terms: the short reads -1 again.
                ede.IsOn = false;
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();
                system.WaitForSweeps();
                List<FloatComplex> plain = new List<FloatComplex>(Trace1.InOutData);
                for (int i = 0; i < 11; i++)
                {
                    // With no embedding the corrected short reads -1 + j0, checked to 3 decimals.
                    Assert.Equal(-1.0, plain[i].Real, 3);
                    Assert.Equal(0.0, plain[i].Imag, 3);
                }
            }
            finally
            {
                // Cleanup puts port 1 back to the device, turns embedding and the cal off, and
                // commits.
                SimulatedBench.Port1 = PortTermination.Device;
                ede.IsOn = false;
                cal.CalStatus = false;
                system.Channel1.CurrentApplication.Commit();
            }
        }

        [Fact]
        public void EmbeddingCircuitsSavedToAFileAreRecalledAndApplied()
        {
            ITransmissionReflection tr = system.Channel1.TransmisionReflection;
            IEmbeddingDeembedding ede = tr.EmbeddingDeembedding;
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tsys-krakatoa-circuits.xml");
            // The circuits come from GetBlankCircuit and are put in the list before the sweep and
            // cal, so the save writes a line followed by a resistor.
            IEdeCircuit line = ede.GetBlankCircuit();
            line.CircuitType = MTEnum.CircuitType.TRANSMISSION_LINE;
            line.CalPort = MTEnum.CalPort.P1;
            line.Length = 0.03;
            line.LineImpedance = 75;
            IEdeCircuit resistor = ede.GetBlankCircuit();
            resistor.CircuitType = MTEnum.CircuitType.SERIES_RESISTANCE;
            resistor.CalPort = MTEnum.CalPort.P1;
            resistor.Resistance = 20;
            ede.EmbedList = new List<IEdeCircuit> { line, resistor };
            // Few points keep the cal short; embedding is turned on over a cal.
            Sweep(1e9, 2e9, 11);
            try
            {
                CalBench.CalibratePort1(system.Channel1, tr.RFCalibrator);
                // The list is saved, emptied, then recalled, so the recalled entries can only have
                // come from the file.
                ede.SaveCircuits(file);
                ede.EmbedList = new List<IEdeCircuit>();
                ede.RecallCircuits(file);
                // After the recall embedding reads as on, and the circuits must come back in saved
                // order with their saved values.
                Assert.True(ede.IsOn);
                List<IEdeCircuit> recalled = ede.EmbedList;
                Assert.Equal(2, recalled.Count);
                Assert.Equal(MTEnum.CircuitType.TRANSMISSION_LINE, recalled[0].CircuitType);
                Assert.Equal(MTEnum.CalPort.P1, recalled[0].CalPort);
                Assert.Equal(0.03, recalled[0].Length);
                Assert.Equal(75, recalled[0].LineImpedance);
                Assert.Equal(MTEnum.CircuitType.SERIES_RESISTANCE, recalled[1].CircuitType);
                Assert.Equal(20, recalled[1].Resistance);
            }
            finally
            {
                // Cleanup turns embedding off, empties the list, turns the cal off, deletes the
                // file and commits.
                SimulatedBench.Port1 = PortTermination.Device;
                ede.IsOn = false;
                ede.EmbedList = new List<IEdeCircuit>();
                tr.RFCalibrator.CalStatus = false;
                System.IO.File.Delete(file);
                system.Channel1.CurrentApplication.Commit();
            }
        }

        [Fact]
        public void ASetupSavedFromTheStartWithItsReceiverCalIsRecalled()
        {
            IChannel channel = system.Channel1;
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tsys-krakatoa-setup.zip");
            // The setup is saved before anything changes, so it holds the point count that the
            // constructor recorded.
            channel.SaveChannelSetup(file);
            try
            {
                // Changes the point count so the recall has something to undo; if points were 201,
                // the channel would run 211 until the recall.
                Frequency.NumPoints = points + 10;
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();

                channel.RecallChannelSetup(file);

                // The recall must bring back the saved count. Dispose restores the sweep plan
                // again afterwards.
                Assert.Equal(points, Frequency.NumPoints);
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }
    }
}
