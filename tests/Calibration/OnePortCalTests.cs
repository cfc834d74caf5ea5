/*
 * Runs one-port calibrations of channel 1 on a simulated instrument and checks that the corrected
 * trace matches the kit model. CalBench holds the caller's steps. Measure connects a standard to
 * the bench's port 1, starts its measurement and commits. It then blocks until the calibrator
 * reports table data and afterwards leaves the measurement state. CalibratePort1 and
 * RecallCorrectsTheShort build on it. Each test in OnePortCalTests commits and waits for a sweep
 * before the cal starts. It then puts a known termination on port 1 and compares Trace1's
 * corrected data with the model's reflection. In its finally block it restores the bench, the cal
 * and any changed sweep or kit, because the system fixture is shared across the "System"
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AC_Ham;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using ObneTec.VNAException;
using VallaLio.Impl;
using VallaLio.Impl.PostProcessing;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.Calibration
{
    /// <summary>
    /// The caller's steps of a calibration on the simulated bench.
    /// </summary>
    internal static class CalBench
    {
        /// <summary>Connects a standard at port 1, measures it and waits until the calibrator has taken the data and left the measurement state.</summary>
        internal static void Measure(IChannel channel, IRFCalibrator calibrator, PortTermination standard, Action<MTEnum.PortNumberEnum> measure)
        {
            // SimulatedBench.Port1 is static bench state, so the standard must be connected before
            // the measurement is requested.
            SimulatedBench.Port1 = standard;
            // Two gates: done opens on the table event that carries data, and ended opens when the
            // state then drops to false.
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            using (ManualResetEventSlim ended = new ManualResetEventSlim())
            {
                // A table event that only reports a cleared table is not the standard's data, so
                // it does not open the gate.
                EventHandler<ThreeParamEventArgs<CalMeasurementEventArgs>> handler = (sender, e) =>
                {
                    if (!e.ParamValue.IsTableCleared)
                    {
                        done.Set();
                    }
                };
                // The state flag drops before the calibrator has finished leaving the state; the event comes last.
                EventHandler stateHandler = (sender, e) =>
                {
                    // Checking done.IsSet first means a state-false event that arrives before the
                    // data cannot end the wait early.
                    if (done.IsSet && !((OneParamEventArg<bool>)e).Arg1)
                    {
                        ended.Set();
                    }
                };
                // The cal under way raises its measurement state on the calibrator's own params, which ObneTec does not hand
                // out (ExistingCal holds the finished cal's): reached through the internal class.
                calibrator.CalMeasureTableEvent += handler;
                ((RFCalibrator)calibrator).CommonRFAccess.RFCalMeasurementStateEvent += stateHandler;
                // The handlers are attached before measure is called, so events raised during the
                // call or the commit are not missed. The finally block detaches them even when an
                // assert fails, so later measurements never set these disposed events.
                try
                {
                    // The callback is always given port 1. MeasureOpen, MeasureShort and
                    // MeasureLoad take it, while a wrapper such as the thru one can ignore it.
                    measure(MTEnum.PortNumberEnum.Port1);
                    channel.CurrentApplication.Commit();
                    // Each wait has its own limit, 30 s for the data and 5 s more for the state to
                    // clear. A failure message names the standard.
                    Assert.True(done.Wait(TimeSpan.FromSeconds(30)), standard + " was not measured");
                    Assert.True(ended.Wait(TimeSpan.FromSeconds(5)), standard + " measurement did not end");
                }
                finally
                {
                    calibrator.CalMeasureTableEvent -= handler;
                    ((RFCalibrator)calibrator).CommonRFAccess.RFCalMeasurementStateEvent -= stateHandler;
                }
            }
        }

        /// <summary>Calibrates port 1 (one-port SOLT, ideal kit): measures open, short and load and completes the cal.</summary>
        internal static void CalibratePort1(IChannel channel, IRFCalibrator calibrator)
        {
            // FullPort1 is the type that needs open, short and load, and the one-port test checks
            // exactly that through CompleteNeededMeasurement.
            calibrator.CalMethod = MTEnum.CalMethod.SOLT;
            calibrator.PortSelection = MTEnum.CalPort.Port1;
            calibrator.CalType = MTEnum.CalType.FullPort1;
            // An ideal kit gives the models that the callers assert: short -1, open +1 and load 0.
            UseIdealKit(calibrator.SolxParams.PortConnectors[MTEnum.PortNumberEnum.Port1].Connector.ConnectorInfo);
            Measure(channel, calibrator, PortTermination.Open, calibrator.MeasureOpen);
            Measure(channel, calibrator, PortTermination.Short, calibrator.MeasureShort);
            Measure(channel, calibrator, PortTermination.Load, calibrator.MeasureLoad);
            // CalComplete and then Commit turn the cal on, and callers then expect CalStatus to be
            // true.
            calibrator.CalComplete = true;
            channel.CurrentApplication.Commit();
        }

        /// <summary>
        /// Calibrates port 1, saves, turns the cal off and recalls: the recalled cal is on and corrects the re-measured short
        /// to the kit's -1.
        /// </summary>
        internal static void RecallCorrectsTheShort(StartedSystem system, IRFCalibrator calibrator, Action save, Action recall)
        {
            // A setting change still pending (one updating the frequency list) would restart the cal at its first standard.
            system.Channel1.CurrentApplication.Commit();
            system.WaitForSweeps(1);
            CalibratePort1(system.Channel1, calibrator);
            save();
            // The cal is turned off before the recall, so a CalStatus of true afterwards can only
            // come from recall.
            calibrator.CalStatus = false;
            system.Channel1.CurrentApplication.Commit();
            system.WaitForSweeps();

            recall();

            Assert.True(calibrator.CalStatus, "cal not recalled");
            // With the ideal kit's short reconnected, the recalled cal should give -1 at every
            // point.
            SimulatedBench.Port1 = PortTermination.Short;
            IApplication app = system.Channel1.CurrentApplication;
            FloatComplex corrected = default(FloatComplex);
            // Read as the sweep ends: the next sweep's processing puts its raw data in the trace before correcting it.
            system.WaitForSweeps(2, () => corrected = ((Trace)app.TraceCollection[0]).InOutData[app.AppAccessPoint.FrequencySweep.NumPoints / 2]);
            // The third argument is the number of decimal places compared, so -0.9996 passes and
            // -0.998 fails.
            Assert.Equal(-1.0, corrected.Real, 3);
            Assert.Equal(0.0, corrected.Imag, 3);
        }

        /// <summary>Gives an offset-short kit's first shorts the bench's: a flush one, then the two on their air lines.</summary>
        internal static void UseBenchShorts(ISSSTRefModel kit, int count)
        {
            // Index 0 is a flush short and indexes 1 and 2 take the bench's air-line lengths.
            // Count therefore cannot exceed 3, and the kit needs at least count shorts.
            double[] lengths = { 0, SimulatedBench.OffsetShort1Length, SimulatedBench.OffsetShort2Length };
            for (int k = 0; k < count; k++)
            {
                kit.ShortsModel[k].Length = lengths[k];
                // The chained assignment zeroes all four inductance terms, so only the length
                // shapes each short.
                kit.ShortsModel[k].Inductance0 = kit.ShortsModel[k].Inductance1 = kit.ShortsModel[k].Inductance2 = kit.ShortsModel[k].Inductance3 = 0;
            }
        }

        /// <summary>Gives port 1's kit flush standards with no parasitics and a 50 ohm load.</summary>
        internal static void UseIdealKit(ISOLXRefModel kit)
        {
            // Chained assignments evaluate right to left, so every term ends at 0.
            kit.OpenModel.Length = kit.OpenModel.Capacitance0 = kit.OpenModel.Capacitance1 = kit.OpenModel.Capacitance2 = kit.OpenModel.Capacitance3 = 0;
            kit.ShortModel.Length = kit.ShortModel.Inductance0 = kit.ShortModel.Inductance1 = kit.ShortModel.Inductance2 = kit.ShortModel.Inductance3 = 0;
            // Both load models are set, so either one the cal uses is ideal.
            UseIdealLoads(kit.LoadModel1, kit.LoadModel2);
        }

        /// <summary>Gives loads 50 ohm with no parasitics.</summary>
        internal static void UseIdealLoads(params ILoadModel[] loads)
        {
            // Any number of loads may be passed, and an empty call changes nothing.
            foreach (ILoadModel load in loads)
            {
                load.Length = load.Capacitance = load.Capacitance1 = load.Capacitance2 = load.Capacitance3 = 0;
                load.Inductance0 = load.Inductance1 = load.Inductance2 = load.Inductance3 = 0;
                // 50 ohm matches the 50 ohm reference used in the tests' formulas, so the load
                // reflects 0.
                load.Resistance = 50;
            }
        }
    }

    /// <summary>
    /// One-port (open, short, load) calibration of channel 1 on the simulated instrument.
    /// </summary>
    [Collection("System")]
    public class OnePortCalTests
    {
        /// <summary>
        /// The system is injected by the xUnit collection fixture and lives across tests, which is
        /// why every test restores what it changes.
        /// </summary>
        private readonly VesuviusSystem system;

        public OnePortCalTests(VesuviusSystem system)
        {
            this.system = system;
        }

        /// <summary>
        /// Read fresh on each use rather than cached.
        /// </summary>
        private IRFCalibrator Calibrator
        {
            get { return system.Channel1.TransmisionReflection.RFCalibrator; }
        }

        /// <summary>Trace 1 of channel 1, which shows S11.</summary>
        private Trace Trace1
        {
            // The cast to Trace exposes InOutData, the corrected data, and Response.DataBuffer,
            // the raw data.
            get { return (Trace)system.Channel1.CurrentApplication.TraceCollection[0]; }
        }

        /// <summary>
        /// The cal is taken on the full span, then the span is narrowed and resampled at 37 points.
        /// Interpolation lets the cal correct frequencies it was not taken at. For example, a start
        /// of 0 and a stop of 3 GHz becomes 1 GHz to 2.4 GHz.
        /// </summary>
        [Fact]
        public void InterpolatedCalCorrectsASpanInsideTheCalibratedOne()
        {
            IRFCalibrator cal = Calibrator;
            ObneTec.Sweep.IFrequencySweep sweep = system.Channel1.TransmisionReflection.LinearFrequencySweep.Frequency;
            // Saved so that the finally block can put the sweep back.
            double start = sweep.StartFreq, stop = sweep.StopFreq;
            int points = sweep.NumPoints;
            try
            {
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps(1);
                CalBench.CalibratePort1(system.Channel1, cal);
                cal.Interpolation = true;
                sweep.ConfigureStartStopFreq(start + (stop - start) / 3, stop - (stop - start) / 5);
                sweep.NumPoints = 37;
                system.Channel1.CurrentApplication.Commit();
                SimulatedBench.Port1 = PortTermination.Short;
                system.WaitForSweeps();
                // The second wait gives a whole sweep after the short and the new span are in
                // place.
                system.WaitForSweeps();
                Assert.True(cal.CalStatus);
                List<FloatComplex> corrected = new List<FloatComplex>(Trace1.InOutData);
                Assert.Equal(37, corrected.Count);
                // Checks every fourth point: 0, 4, ... 36, which is ten points.
                for (int i = 0; i < 37; i += 4)
                {
                    Assert.Equal(-1.0, corrected[i].Real, 3);
                    Assert.Equal(0.0, corrected[i].Imag, 3);
                }
            }
            finally
            {
                SimulatedBench.Port1 = PortTermination.Device;
                cal.Interpolation = false;
                cal.CalStatus = false;
                sweep.NumPoints = points;
                sweep.ConfigureStartStopFreq(start, stop);
                system.Channel1.CurrentApplication.Commit();
            }
        }

        /// <summary>
        /// A kit is edited through the system's CalKitAccess, and the test checks that the port's
        /// connector, once set to SMA male, shows and uses the same edited model.
        /// </summary>
        [Fact]
        public void AKitEditedThroughCalKitAccessIsTheOneThePortsCalUses()
        {
            IRFCalibrator cal = Calibrator;
            ISOLXConnector connector = cal.SolxParams.PortConnectors[MTEnum.PortNumberEnum.Port1].Connector;
            CalKitConst.SOLXConnectorId previous = connector.ConnectorType;
            ISOLXRefModel kit = system.System.CalKitAccess.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.SMA].MaleModel;
            CalBench.UseIdealKit(kit);
            // The one non-ideal term is an open capacitance of 12.5 fF.
            kit.OpenModel.Capacitance0 = 12.5e-15;
            connector.ConnectorType = CalKitConst.SOLXConnectorId.SMA;
            connector.ConnectorSex = MTEnum.ConnectorSex.CONNECTOR_SEX_MALE;
            try
            {
                // Seen through the connector before any cal, this proves that ConnectorInfo shows
                // the edited kit.
                Assert.Equal(12.5e-15, connector.ConnectorInfo.OpenModel.Capacitance0);
                // The private CalibratePort1 leaves the kit alone, so the 12.5 fF open is the one
                // the cal uses.
                CalibratePort1(cal);
                SimulatedBench.Port1 = PortTermination.Open;
                system.WaitForSweeps();

                // The flush open reads as the kit's open: a 12.5 fF capacitor, (1 - jwCZ0) / (1 + jwCZ0).
                double[] f = system.Channel1.CurrentApplication.LinearFrequencySweep.FrequencyList;
                List<FloatComplex> corrected = new List<FloatComplex>(Trace1.InOutData);
                // Checks every 40th point.
                for (int i = 0; i < corrected.Count; i += 40)
                {
                    // Worked through at 1 GHz: x = j·2π·1e9·12.5e-15·50 ≈ j0.003927. Then (1 -
                    // x)/(1 + x) ≈ 0.99997 - j0.00785, a unit circle point just below +1.
                    System.Numerics.Complex x = new System.Numerics.Complex(0, 2 * Math.PI * f[i] * 12.5e-15 * 50);
                    System.Numerics.Complex open = (1 - x) / (1 + x);
                    Assert.Equal(open.Real, corrected[i].Real, 3);
                    Assert.Equal(open.Imaginary, corrected[i].Imag, 3);
                }
            }
            finally
            {
                SimulatedBench.Port1 = PortTermination.Device;
                connector.ConnectorType = previous;
                cal.CalStatus = false;
                system.Channel1.CurrentApplication.Commit();
            }
        }

        [Fact]
        public void AFemalePortsCalUsesTheKitsFemaleModel()
        {
            IRFCalibrator cal = Calibrator;
            ISOLXConnector connector = cal.SolxParams.PortConnectors[MTEnum.PortNumberEnum.Port1].Connector;
            CalKitConst.SOLXConnectorId previous = connector.ConnectorType;
            MTEnum.ConnectorSex previousSex = connector.ConnectorSex;
            ISOLXRefModel kit = system.System.CalKitAccess.SOLXCoaxKits[CalKitConst.SOLXCoaxialConnectorId.N].FemaleModel;
            CalBench.UseIdealKit(kit);
            // 60 ohm in both load models of the female N kit. The male model is left as it was.
            kit.LoadModel1.Resistance = kit.LoadModel2.Resistance = 60;
            connector.ConnectorType = CalKitConst.SOLXConnectorId.N;
            connector.ConnectorSex = MTEnum.ConnectorSex.FEMALE;
            try
            {
                CalibratePort1(cal);
                SimulatedBench.Port1 = PortTermination.Load;
                // The load is connected after the cal, so the corrected trace should show the
                // female model's value.
                system.WaitForSweeps();

                // The load reads as the female model's 60 ohm: (60 - 50) / (60 + 50).
                List<FloatComplex> corrected = new List<FloatComplex>(Trace1.InOutData);
                for (int i = 0; i < corrected.Count; i += 40)
                {
                    // (60 - 50) / (60 + 50) = 10/110 ≈ 0.0909, with no imaginary part.
                    Assert.Equal(10.0 / 110, corrected[i].Real, 3);
                    Assert.Equal(0.0, corrected[i].Imag, 3);
                }
            }
            finally
            {
                SimulatedBench.Port1 = PortTermination.Device;
                // The kit persists in the shared system, so its loads are set back to 50 ohm.
                CalBench.UseIdealLoads(kit.LoadModel1, kit.LoadModel2);
                connector.ConnectorType = previous;
                connector.ConnectorSex = previousSex;
                cal.CalStatus = false;
                system.Channel1.CurrentApplication.Commit();
            }
        }

        /// <summary>Runs a one-port SOLT cal of port 1 with the port's kit: open, short and load on the bench.</summary>
        private void CalibratePort1(IRFCalibrator cal)
        {
            // Unlike CalBench.CalibratePort1, this commits and waits first and keeps the
            // connector's kit as it is, so edited models take effect.
            system.Channel1.CurrentApplication.Commit();
            system.WaitForSweeps(1);
            cal.CalMethod = MTEnum.CalMethod.SOLT;
            cal.PortSelection = MTEnum.CalPort.Port1;
            cal.CalType = MTEnum.CalType.FullPort1;
            CalBench.Measure(system.Channel1, cal, PortTermination.Open, cal.MeasureOpen);
            CalBench.Measure(system.Channel1, cal, PortTermination.Short, cal.MeasureShort);
            CalBench.Measure(system.Channel1, cal, PortTermination.Load, cal.MeasureLoad);
            cal.CalComplete = true;
            system.Channel1.CurrentApplication.Commit();
        }

        [Fact]
        public void OnePortCalOfPort1CorrectsTheRawReflectionToTheKitModel()
        {
            IRFCalibrator cal = Calibrator;
            // A setting change still pending (one updating the frequency list) would restart the cal at its first standard.
            system.Channel1.CurrentApplication.Commit();
            // The cal starts only after a sweep on the committed settings.
            system.WaitForSweeps(1);
            cal.CalMethod = MTEnum.CalMethod.SOLT;
            cal.PortSelection = MTEnum.CalPort.Port1;
            cal.CalType = MTEnum.CalType.FullPort1;
            // Set after the cal type and before any measurement, so all three standards are
            // corrected against the ideal models.
            CalBench.UseIdealKit(cal.SolxParams.PortConnectors[MTEnum.PortNumberEnum.Port1].Connector.ConnectorInfo);
            try
            {
                CalBench.Measure(system.Channel1, cal, PortTermination.Open, cal.MeasureOpen);
                CalBench.Measure(system.Channel1, cal, PortTermination.Short, cal.MeasureShort);
                // After open and short, FullPort1 still needs the load.
                Assert.False(cal.CompleteNeededMeasurement);
                CalBench.Measure(system.Channel1, cal, PortTermination.Load, cal.MeasureLoad);
                Assert.True(cal.CompleteNeededMeasurement);
                cal.CalComplete = true;
                system.Channel1.CurrentApplication.Commit();
                Assert.True(cal.CalStatus);

                SimulatedBench.Port1 = PortTermination.Short;
                system.WaitForSweeps();
                // Raw and corrected data are copied from the same sweep, so each point pairs up.
                List<FloatComplex> raw = new List<FloatComplex>(Trace1.Response.DataBuffer);
                List<FloatComplex> corrected = new List<FloatComplex>(Trace1.InOutData);
                // Checks every 20th point.
                for (int i = 0; i < raw.Count; i += 20)
                {
                    // The raw short shows the port's directivity, match and tracking; corrected it is the kit's -1.
                    Assert.True(Math.Abs(raw[i].Real + 1) > 0.05, "raw short at point " + i + " is already -1");
                    Assert.Equal(-1.0, corrected[i].Real, 3);
                    Assert.Equal(0.0, corrected[i].Imag, 3);
                }

                // With the cal off and the short still connected, InOutData should equal the raw
                // buffer captured earlier.
                cal.CalStatus = false;
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();
                List<FloatComplex> uncorrected = new List<FloatComplex>(Trace1.InOutData);
                for (int i = 0; i < raw.Count; i += 20)
                {
                    // Four decimal places: the raw and uncorrected data are compared more tightly
                    // than the corrected data against the kit.
                    Assert.Equal(raw[i].Real, uncorrected[i].Real, 4);
                    Assert.Equal(raw[i].Imag, uncorrected[i].Imag, 4);
                }
            }
            finally
            {
                SimulatedBench.Port1 = PortTermination.Device;
                cal.CalStatus = false;
                system.Channel1.CurrentApplication.Commit();
            }
        }

        /// <summary>
        /// A one-port cal of port 1 taken on a segmented sweep (1-2 GHz 11 points, 3-4 GHz 5 points) keeps the channel on that sweep, holds
        /// the segment frequencies and corrects the short at each of them; a segment change is then refused while the cal is on.
        /// </summary>
        [Theory]
        [InlineData(MTEnum.SweepTypeEnum.FREQ_SEGMENTED)]
        [InlineData(MTEnum.SweepTypeEnum.INDEX_SEGMENTED)]
        public void OnePortCalTakenOnASegmentedSweepCorrectsTheSegmentPoints(MTEnum.SweepTypeEnum sweepType)
        {
            IRFCalibrator cal = Calibrator;
            IApplication app = system.Channel1.CurrentApplication;
            ObneTec.Sweep.ILinearSegmentedSweep segmented = system.Channel1.TransmisionReflection.LinearSegmentedSweep;
            // The sweep type chooses between the frequency-based and index-based segment lists,
            // and everything after works on the chosen one.
            bool freqBased = sweepType == MTEnum.SweepTypeEnum.FREQ_SEGMENTED;
            List<ObneTec.Sweep.IFrequencySweepSegment> segments = freqBased ? segmented.FreqBased.Segments : segmented.IndexBased.Segments;
            app.SweepType = sweepType;
            try
            {
                segments[0].StopFreq = 2e9;
                segments[0].StartFreq = 1e9;
                segments[0].NumPoints = 11;
                // AddSegment appends the second segment to the same list that segments refers to.
                ObneTec.Sweep.IFrequencySweepSegment second = freqBased ? segmented.FreqBased.AddSegment() : segmented.IndexBased.AddSegment();
                second.StopFreq = 4e9;
                second.StartFreq = 3e9;
                second.NumPoints = 5;
                app.Commit();
                system.WaitForSweeps();
                CalBench.CalibratePort1(system.Channel1, cal);
                SimulatedBench.Port1 = PortTermination.Short;
                List<FloatComplex> corrected = null;
                system.WaitForSweeps(2, () => corrected = new List<FloatComplex>(Trace1.InOutData));

                Assert.Equal(sweepType, app.SweepType);
                // Eleven points over 1 to 2 GHz step (2e9 - 1e9)/10 = 1e8. Five points over 3 to 4
                // GHz step 1e9/4 = 2.5e8. That is 16 frequencies in all.
                IEnumerable<double> expected = Enumerable.Range(0, 11).Select(i => 1e9 + i * 1e8).Concat(Enumerable.Range(0, 5).Select(i => 3e9 + i * 2.5e8));
                // Rounded to whole hertz so an exact sequence comparison can be used.
                Assert.Equal(expected, cal.CoefficientsCollection.FrequencyList.Select(f => Math.Round(f)));
                Assert.Equal(16, corrected.Count);
                Assert.All(corrected, s11 => Assert.Equal(-1.0, s11.Real, 3));
                // With the cal on, changing a segment's point count throws VNAArgumentException.
                // The next sweeps still give 16 points.
                Assert.Throws<VNAArgumentException>(() => segments[0].NumPoints = 21);
                system.WaitForSweeps(2, () => corrected = new List<FloatComplex>(Trace1.InOutData));
                Assert.Equal(16, corrected.Count);
            }
            finally
            {
                SimulatedBench.Port1 = PortTermination.Device;
                cal.CalStatus = false;
                // Going back to a linear sweep and clearing both segment lists leaves the fixture
                // as the other tests expect.
                app.SweepType = MTEnum.SweepTypeEnum.LinearFrequency;
                segmented.FreqBased.ClearAllSegments();
                segmented.IndexBased.ClearAllSegments();
                app.Commit();
            }
        }

        /// <summary>A one-port cal of port 1 taken on a linear power sweep (11 powers at 2 GHz) is applied and corrects the short.</summary>
        [Fact]
        public void OnePortCalTakenOnALinearPowerSweepIsApplied()
        {
            IRFCalibrator cal = Calibrator;
            IApplication app = system.Channel1.CurrentApplication;
            ObneTec.Sweep.ILinearPowerSweep power = system.Channel1.TransmisionReflection.LinearPowerSweep;
            // The power sweep's frequency and point count are saved for the finally block.
            double frequencyUsed = power.FrequencyUsed;
            int powerPoints = power.NumPoints;
            app.SweepType = MTEnum.SweepTypeEnum.POWER_LINEAR;
            try
            {
                // 11 powers at a fixed 2 GHz, so the corrected trace has 11 points.
                power.FrequencyUsed = 2e9;
                power.NumPoints = 11;
                app.Commit();
                system.WaitForSweeps();
                CalBench.CalibratePort1(system.Channel1, cal);
                Assert.True(cal.CalStatus, "cal not applied");
                SimulatedBench.Port1 = PortTermination.Short;
                List<FloatComplex> corrected = null;
                system.WaitForSweeps(2, () => corrected = new List<FloatComplex>(Trace1.InOutData));
                Assert.Equal(11, corrected.Count);
                Assert.All(corrected, s11 => Assert.Equal(-1.0, s11.Real, 3));
            }
            finally
            {
                SimulatedBench.Port1 = PortTermination.Device;
                cal.CalStatus = false;
                app.SweepType = MTEnum.SweepTypeEnum.LinearFrequency;
                power.FrequencyUsed = frequencyUsed;
                power.NumPoints = powerPoints;
                app.Commit();
            }
        }

        /// <summary>
        /// A reflection-response cal of port 1, in which the port's ResponseType chooses the
        /// standards.
        /// </summary>
        [Fact]
        public void ReflectionResponseCalOfPort1CorrectsTheStandardsThePortsResponseTypeNames()
        {
            IRFCalibrator cal = Calibrator;
            system.Channel1.CurrentApplication.Commit();
            system.WaitForSweeps(1);
            cal.CalMethod = MTEnum.CalMethod.SOLT;
            cal.PortSelection = MTEnum.CalPort.Port1;
            // RRSR is set before the response type below, which is the order that this test
            // checks.
            cal.CalType = MTEnum.CalType.RRSR;
            CalBench.UseIdealKit(cal.SolxParams.PortConnectors[MTEnum.PortNumberEnum.Port1].Connector.ConnectorInfo);
            try
            {
                // Set after the cal type, the port's response type still decides the standards: open and short.
                cal.SolxParams.PortConnectors[MTEnum.PortNumberEnum.Port1].ResponseType = MTEnum.ResponseCalType.Both;
                CalBench.Measure(system.Channel1, cal, PortTermination.Open, cal.MeasureOpen);
                // Open alone is not enough when the response type is Both; the short completes it.
                Assert.False(cal.CompleteNeededMeasurement);
                CalBench.Measure(system.Channel1, cal, PortTermination.Short, cal.MeasureShort);
                Assert.True(cal.CompleteNeededMeasurement);
                cal.CalComplete = true;
                system.Channel1.CurrentApplication.Commit();
                Assert.True(cal.CalStatus);

                foreach (PortTermination standard in new[] { PortTermination.Open, PortTermination.Short })
                {
                    SimulatedBench.Port1 = standard;
                    system.WaitForSweeps();
                    // The ideal kit's value: +1 for the open and -1 for the short, with no
                    // imaginary part.
                    double kit = standard == PortTermination.Open ? 1 : -1;
                    int last = Trace1.InOutData.Count - 1;
                    // The raw check uses the last point only.
                    FloatComplex raw = Trace1.Response.DataBuffer[last];
                    // The sum of the real and imaginary distances from the kit value must exceed
                    // 0.05, so the raw data visibly differs from the model.
                    Assert.True(Math.Abs(raw.Real - kit) + Math.Abs(raw.Imag) > 0.05, "raw " + standard + " is already the kit's");
                    // Every 20th point up to the last one must match the kit value to three
                    // decimal places.
                    for (int i = 0; i <= last; i += 20)
                    {
                        Assert.Equal(kit, Trace1.InOutData[i].Real, 3);
                        Assert.Equal(0.0, Trace1.InOutData[i].Imag, 3);
                    }
                }
            }
            finally
            {
                SimulatedBench.Port1 = PortTermination.Device;
                cal.CalStatus = false;
                system.Channel1.CurrentApplication.Commit();
            }
        }
    }
}
