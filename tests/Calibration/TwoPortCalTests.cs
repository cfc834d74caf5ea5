/*
 * Tests two-port calibrations of channel 1 on the shared simulated instrument, and the tools built
 * on them: adapter removal, hybrid cal, network extraction and flexible cal. Most tests go through
 * Calibrate, which sets an 11-point sweep from 1 to 2 GHz, selects the method, ports and type, and
 * lets the caller's delegate set up the kit. It then puts each standard on the static
 * SimulatedBench, runs the matching step through CalBench.Measure, measures the thru, shows the
 * four S-parameters and completes the cal. AssertTheDeviceIsCorrected then connects the bench's
 * device and compares the corrected traces with its known S-parameters. ReadTheFourTraces copies
 * those traces under the post-processing lock. Because the fixture and the bench are shared, the
 * constructor records the sweep before each test and Dispose puts the sweep, the bench and the cal
 * flags back after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using AC_Ham;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using VallaLio.Impl;
using VallaLio.Impl.PostProcessing.Calibration;
using VallaLio.Tests.SystemJobs;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.Calibration
{
    /// <summary>
    /// Full two-port (SOLT) calibration of channel 1 on the simulated Krakatoa instrument, which measures both directions.
    /// </summary>
    public class TwoPortCalTests : IClassFixture<KrakatoaSystem>, IDisposable
    {
        /// <summary>
        /// One KrakatoaSystem is shared by every test in the class (IClassFixture), so any setting
        /// a test leaves on it carries over to the next test unless Dispose or a finally block
        /// restores it.
        /// </summary>
        private readonly KrakatoaSystem system;
        /// <summary>
        /// The sweep's range as the fixture had it before this test; Dispose writes it back,
        /// because Calibrate replaces it with 1 to 2 GHz.
        /// </summary>
        private readonly double start, stop;
        /// <summary>
        /// The point count before this test; Dispose restores it, because Calibrate sets 11 points.
        /// </summary>
        private readonly int points;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test body and
        /// captures the sweep as the previous test's Dispose left it.
        /// </summary>
        public TwoPortCalTests(KrakatoaSystem system)
        {
            this.system = system;
            start = Frequency.StartFreq;
            stop = Frequency.StopFreq;
            points = Frequency.NumPoints;
        }

        /// <summary>
        /// Resolved afresh on each read, so it always reaches channel 1's linear frequency sweep
        /// through the current transmission/reflection setup.
        /// </summary>
        private ObneTec.Sweep.IFrequencySweep Frequency
        {
            get { return system.Channel1.TransmisionReflection.LinearFrequencySweep.Frequency; }
        }

        /// <summary>Gives the fixture back the device, the sweep it had, its cal off, its thru not reciprocal and its LRX second device a line.</summary>
        public void Dispose()
        {
            // SimulatedBench is set through its type, so its terminations are static state shared
            // by all tests; both ports go back to the device, which is also what
            // AssertTheDeviceIsCorrected connects.
            SimulatedBench.Port1 = SimulatedBench.Port2 = PortTermination.Device;
            // Turns the correction off so the next test starts uncorrected, whatever cal this test
            // completed.
            system.Channel1.TransmisionReflection.RFCalibrator.CalStatus = false;
            system.Channel1.TransmisionReflection.RFCalibrator.LoadType = MTEnum.LoadType.Fixed;
            // SOLR's test turns the reciprocal thru on for pair 1-2, and the later SOLT tests must
            // not inherit that setting.
            system.Channel1.TransmisionReflection.RFCalibrator.SolxParams.TransmissionPorts[MTEnum.TransmissionPort.twelve].UseReciprocal = false;
            // LRM's test makes LRX device 2 a match, and LRL's test relies on it being a line
            // again.
            system.Channel1.TransmisionReflection.RFCalibrator.LRXParams.LRXSubSetCollections[MTEnum.CalNum.CalNumA].LRXDevice[MTEnum.LRXDevicesNum.LRXDevice2].Type = MTEnum.LRXDeviceType.Line;
            Frequency.NumPoints = points;
            Frequency.ConfigureStartStopFreq(start, stop);
            // The restored sweep and cal settings only reach the channel's measurement once the
            // application is committed, as every change in these tests is.
            system.Channel1.CurrentApplication.Commit();
        }

        [Fact]
        public void FullTwoPortCalCorrectsTheDeviceToItsAttenuatorOnALine()
        {
            // Open, short and load on both ports with ideal kits, then the thru; each step lines
            // up by position with the bench termination that follows it.
            CalibrateAndMeasureTheDevice(MTEnum.CalMethod.SOLT, UseIdealKits, cal => new Action<MTEnum.PortNumberEnum>[] { cal.MeasureOpen, cal.MeasureShort, cal.MeasureLoad },
                PortTermination.Open, PortTermination.Short, PortTermination.Load);
        }

        [Fact]
        public void FullTwoPortCalWithTheIsolationStepCorrectsTheDevice()
        {
            // The fourth step ignores the port it is given and measures isolation of pair 1-2.
            // Calibrate still calls it twice, the second time for port 2, both times with loads on
            // the bench.
            CalibrateAndMeasureTheDevice(MTEnum.CalMethod.SOLT, UseIdealKits, cal => new Action<MTEnum.PortNumberEnum>[] { cal.MeasureOpen, cal.MeasureShort, cal.MeasureLoad,
                port => cal.MeasureIsolation(MTEnum.TransmissionPort.twelve) }, PortTermination.Open, PortTermination.Short, PortTermination.Load, PortTermination.Load);
        }

        [Fact]
        public void FullTwoPortCalWithSlidingLoadsCorrectsTheDevice()
        {
            // Nine steps and nine terminations, because Calibrate indexes steps(cal)[k] by the
            // position of each standard: the fixed load and then six sliding-load positions, all
            // measured on the bench's load.
            CalibrateAndMeasureTheDevice(MTEnum.CalMethod.SOLT, cal =>
                {
                    UseIdealKits(cal);
                    // The load type is switched after the ideal kits are applied; Dispose sets it
                    // back to Fixed.
                    cal.LoadType = MTEnum.LoadType.SlidingLoad;
                },
                cal => new Action<MTEnum.PortNumberEnum>[] { cal.MeasureOpen, cal.MeasureShort, cal.MeasureLoad, cal.MeasureSlidingLoad1, cal.MeasureSlidingLoad2,
                    cal.MeasureSlidingLoad3, cal.MeasureSlidingLoad4, cal.MeasureSlidingLoad5, cal.MeasureSlidingLoad6 },
                PortTermination.Open, PortTermination.Short, PortTermination.Load, PortTermination.Load, PortTermination.Load, PortTermination.Load,
                PortTermination.Load, PortTermination.Load, PortTermination.Load);
        }

        [Fact]
        public void FullTwoPortCalReadsThePortKitsLoadAndOpen()
        {
            // Calibrates against a kit that states 60 ohm loads and a 12.5 fF open on both ports,
            // while the bench's standards stay as they are.
            Calibrate(MTEnum.CalMethod.SOLT, cal =>
            {
                UseIdealKits(cal);
                foreach (MTEnum.PortNumberEnum port in new[] { MTEnum.PortNumberEnum.Port1, MTEnum.PortNumberEnum.Port2 })
                {
                    ISOLXRefModel kit = cal.SolxParams.PortConnectors[port].Connector.ConnectorInfo;
                    // With Z0 = 50 ohm, the corrected load then reads (60 - 50) / (60 + 50) =
                    // 10/110, about 0.0909 real, which the expected value below uses.
                    kit.LoadModel1.Resistance = kit.LoadModel2.Resistance = 60;
                    // At 1 GHz this gives jwCZ0 = j * 2pi * 1e9 * 12.5e-15 * 50, about 0.00393j,
                    // so the open reads magnitude 1 at about -0.0079 rad.
                    kit.OpenModel.Capacitance0 = 12.5e-15;
                }
            }, cal => new Action<MTEnum.PortNumberEnum>[] { cal.MeasureOpen, cal.MeasureShort, cal.MeasureLoad },
                PortTermination.Open, PortTermination.Short, PortTermination.Load);
            // Only S11 and S22 shown: the correction still takes the S21 and S12 it needs.
            IApplication app = system.Channel1.CurrentApplication;
            // Calibrate left S11 on trace 1, so cutting the display to two traces and setting
            // trace 2 to S22 leaves only the two reflections on show.
            app.TraceCollection.NumberOfDisplayTrace = 2;
            app.TraceCollection[1].SetResponse(MTEnum.ResponseEnum.S22);
            app.Commit();
            // The bench's load and flush open read (S11 and S22, traces 1 and 2) as the kit's: 60 ohm, (60 - 50) / (60 + 50),
            // and a 12.5 fF capacitor, (1 - jwCZ0) / (1 + jwCZ0).
            foreach (PortTermination standard in new[] { PortTermination.Load, PortTermination.Open })
            {
                SimulatedBench.Port1 = SimulatedBench.Port2 = standard;
                // All four traces are read, but only the first two, the ones displayed, are
                // checked.
                List<FloatComplex>[] s = ReadTheFourTraces();
                // Point i is at 1e9 + i * 1e8 Hz, the 11 points from 1 to 2 GHz that Calibrate
                // configured.
                for (int i = 0; i < 11; i++)
                {
                    Complex x = new Complex(0, 2 * Math.PI * (1e9 + i * 1e8) * 12.5e-15 * 50);
                    // The flush open's expected value is (1 - x) / (1 + x), where x is the
                    // imaginary jwCZ0 at that point.
                    Complex e = standard == PortTermination.Load ? new Complex(10.0 / 110, 0) : (1 - x) / (1 + x);
                    foreach (int k in new[] { 0, 1 })
                    {
                        // The tolerance 2e-3 is an absolute difference on each of the real and
                        // imaginary parts.
                        Assert.Equal(e.Real, s[k][i].Real, 2e-3);
                        Assert.Equal(e.Imaginary, s[k][i].Imag, 2e-3);
                    }
                }
            }
            // Then only S21 and S12 (traces 1 and 2): the correction takes the thru's S22, not the open's last shown.
            app.TraceCollection[0].SetResponse(MTEnum.ResponseEnum.S21);
            // Now both displayed traces are transmissions, so corrected S21 and S12 need
            // reflection terms that are not on show.
            app.TraceCollection[1].SetResponse(MTEnum.ResponseEnum.S12);
            app.Commit();
            // The thru is put on both ports before reading.
            SimulatedBench.Port1 = SimulatedBench.Port2 = PortTermination.Thru;
            List<FloatComplex>[] t = ReadTheFourTraces();
            for (int i = 0; i < 11; i++)
            {
                foreach (int k in new[] { 0, 1 })
                {
                    // A corrected ideal thru transmits 1 + 0j in both directions at every point.
                    Assert.Equal(1, t[k][i].Real, 2e-3);
                    Assert.Equal(0, t[k][i].Imag, 2e-3);
                }
            }
        }

        [Fact]
        public void SSSTCalCorrectsTheDevice()
        {
            // SSST calibrates with three shorts. Each port's SSST kit takes the bench's shorts
            // with count 3, and the steps measure the bench's short and its first two offset
            // shorts in that order.
            CalibrateAndMeasureTheDevice(MTEnum.CalMethod.SSST, cal =>
            {
                foreach (MTEnum.PortNumberEnum port in new[] { MTEnum.PortNumberEnum.Port1, MTEnum.PortNumberEnum.Port2 })
                {
                    CalBench.UseBenchShorts(cal.SSSTParams.PortConnectors[port].Connector.ConnectorInfo, 3);
                }
            }, cal => new Action<MTEnum.PortNumberEnum>[] { cal.MeasureOffsetShort1, cal.MeasureOffsetShort2, cal.MeasureOffsetShort3 },
                PortTermination.Short, PortTermination.OffsetShort1, PortTermination.OffsetShort2);
        }

        [Fact]
        public void SSLTCalCorrectsTheDevice()
        {
            // SSLT calibrates with two shorts and a load. Each port's kit takes two bench shorts
            // and ideal loads for both load models.
            CalibrateAndMeasureTheDevice(MTEnum.CalMethod.SSLT, cal =>
            {
                foreach (MTEnum.PortNumberEnum port in new[] { MTEnum.PortNumberEnum.Port1, MTEnum.PortNumberEnum.Port2 })
                {
                    ISSLTRefModel kit = cal.SSLTParams.PortConnectors[port].Connector.ConnectorInfo;
                    CalBench.UseBenchShorts(kit, 2);
                    CalBench.UseIdealLoads(kit.LoadModel1, kit.LoadModel2);
                }
            }, cal => new Action<MTEnum.PortNumberEnum>[] { cal.MeasureOffsetShort1, cal.MeasureOffsetShort2, cal.MeasureLoad },
                PortTermination.Short, PortTermination.OffsetShort1, PortTermination.Load);
        }

        [Fact]
        public void SOLRCalWithAReciprocalThruCorrectsTheDevice()
        {
            // SOLR uses the same ideal SOLT kits with the reciprocal thru switched on for pair
            // 1-2; Dispose switches it off.
            CalibrateAndMeasureTheDevice(MTEnum.CalMethod.SOLR, cal =>
            {
                UseIdealKits(cal);
                cal.SolxParams.TransmissionPorts[MTEnum.TransmissionPort.twelve].UseReciprocal = true;
            }, cal => new Action<MTEnum.PortNumberEnum>[] { cal.MeasureOpen, cal.MeasureShort, cal.MeasureLoad },
                PortTermination.Open, PortTermination.Short, PortTermination.Load);
        }

        [Fact]
        public void LRLCalCorrectsTheDevice()
        {
            // LRL's reflect is set to open/short, so the steps are only open and short. Calibrate
            // adds the thru as device 1 and the line as device 2 for this method.
            CalibrateAndMeasureTheDevice(MTEnum.CalMethod.LRL,
                cal => cal.LRXParams.LRXSubSetCollections[MTEnum.CalNum.CalNumA].Band1ReflectionTypeToUse = MTEnum.LRXReflectionTypeUse.OpenShort,
                cal => new Action<MTEnum.PortNumberEnum>[] { cal.MeasureOpen, cal.MeasureShort }, PortTermination.Open, PortTermination.Short);
        }

        [Fact]
        public void LRMCalCorrectsTheDevice()
        {
            // LRM takes the same reflect setting, makes LRX device 2 a match and measures it on
            // the bench's load; Dispose makes device 2 a line again.
            CalibrateAndMeasureTheDevice(MTEnum.CalMethod.LRM, cal =>
            {
                cal.LRXParams.LRXSubSetCollections[MTEnum.CalNum.CalNumA].Band1ReflectionTypeToUse = MTEnum.LRXReflectionTypeUse.OpenShort;
                cal.LRXParams.LRXSubSetCollections[MTEnum.CalNum.CalNumA].LRXDevice[MTEnum.LRXDevicesNum.LRXDevice2].Type = MTEnum.LRXDeviceType.Match;
            }, cal => new Action<MTEnum.PortNumberEnum>[] { cal.MeasureOpen, cal.MeasureShort, cal.MeasureDevice2Match },
                PortTermination.Open, PortTermination.Short, PortTermination.Load);
        }

        [Fact]
        public void SecondALRMStageSendsCalAsMatchesToItsPorts()
        {
            // The cast to RFCalLRX reaches CalKitDataInForTwoStageALRM, which these two tests
            // drive directly without measuring anything.
            RFCalLRX lrx = (RFCalLRX)system.Channel1.TransmisionReflection.RFCalibrator.LRXParams;
            // Only Cal A's band-one match length for Port2_2ndParam is set, so the value read back
            // below can only have come from here.
            lrx.LRXSubSetCollections[MTEnum.CalNum.Cal_A].CalculatedMatches[MTEnum.BandNum.One].MatchModels[MTEnum.PortNumberEnum.Port2_2ndParam].Length = 0.02;
            // The kit data is written into a separate cal object made by the factory for the VNAS
            // model, and then read back from it.
            Rendalor.Calibration.BaseCal cal = new Rendalor.Calibration.CalFactory(null).orderCal(MTEnum.NIVNAModel.VNAS);
            lrx.CalKitDataInForTwoStageALRM(cal);
            // The third argument asks for agreement to 9 decimal places.
            Assert.Equal(0.02, cal.getLengthZALRM(MTEnum.CalPort.port2, MTEnum.BandNum.One), 9);
        }

        [Fact]
        public void SecondALRMStageOfTheThreePortTwoLRLLayoutSendsCalBsPortItsOwnMatches()
        {
            RFCalLRX lrx = (RFCalLRX)system.Channel1.TransmisionReflection.RFCalibrator.LRXParams;
            LRXSubSetCollection sets = (LRXSubSetCollection)lrx.LRXSubSetCollections;
            // The cal type and the three-port layout are saved here so the finally block can put
            // them back on the shared fixture, even when the assertion fails.
            MTEnum.CalType calType = lrx.CalType;
            MTEnum.LRXThreePortCalType layout = sets.ThreePortCalType;
            try
            {
                lrx.CalType = MTEnum.CalType.FourPortCalTypeThreePort;
                sets.ThreePortCalType = MTEnum.LRXThreePortCalType.ThreePortTwoLRL;
                // Cal A gets 0.02 and Cal B gets 0.01, so port 3's value shows which set it was
                // taken from.
                sets[MTEnum.CalNum.Cal_A].CalculatedMatches[MTEnum.BandNum.One].MatchModels[MTEnum.PortNumberEnum.Port2_2ndParam].Length = 0.02;
                sets[MTEnum.CalNum.Cal_B].CalculatedMatches[MTEnum.BandNum.One].MatchModels[MTEnum.PortNumberEnum.Port2_2ndParam].Length = 0.01;
                Rendalor.Calibration.BaseCal cal = new Rendalor.Calibration.CalFactory(null).orderCal(MTEnum.NIVNAModel.VNAS);
                lrx.CalKitDataInForTwoStageALRM(cal);
                // Cal B's pair is CalBPortForThreePortTwoLRL, 2-3 by default, whose port 3 is its second port.
                Assert.Equal(0.01, cal.getLengthZALRM(MTEnum.CalPort.port3, MTEnum.BandNum.One), 9);
            }
            finally
            {
                sets.ThreePortCalType = layout;
                lrx.CalType = calType;
            }
        }

        [Fact]
        public void FlexibleCalCorrectsOnlyTheResponsesWhoseTermsAreOn()
        {
            // A plain SOLT full two-port cal is completed first, so the flexible cal has four
            // terms to choose from.
            Calibrate(MTEnum.CalMethod.SOLT, UseIdealKits, cal => new Action<MTEnum.PortNumberEnum>[] { cal.MeasureOpen, cal.MeasureShort, cal.MeasureLoad },
                PortTermination.Open, PortTermination.Short, PortTermination.Load);
            // Flexible cal is the only state this test changes beyond Calibrate; the finally block
            // switches it off again.
            ObneTec.PostProcessing.IFlexCal flex = system.Channel1.TransmisionReflection.RFCalibrator.FlexibleCal;
            // The cal's commit is carried out first: a second commit right after it clears the sweep counts while the first
            // sweep it restarted is still being processed, which leaves every end of sweep after port 1's half.
            system.WaitForSweeps();
            try
            {
                // The selection takes the full two-port cal's four terms; S22's is then switched off. Each of these stops
                // the sweep until the commit that sends the new measurement setup, so the commit comes last.
                flex.FlexCalIsOn = true;
                flex.ApplySelection();
                flex.TermsApplied[MTEnum.ResponseEnum.Trans2Match] = false;
                system.Channel1.CurrentApplication.Commit();
                // Index 3 is S22, whose term is now off: AssertTheDeviceIsCorrected checks that
                // this trace stays more than 0.025 away from the device's value, while the other
                // three must match.
                AssertTheDeviceIsCorrected(3);
                // Applying the selection again takes all four terms back, S22's included, so after
                // the commit every trace is corrected.
                flex.ApplySelection();
                system.Channel1.CurrentApplication.Commit();
                AssertTheDeviceIsCorrected();
            }
            finally
            {
                // Runs even if an assertion fails, so later tests do not start with flexible cal
                // on.
                flex.FlexCalIsOn = false;
            }
        }

        [Fact]
        public void AdapterRemovalJoinsTwoFullCalsIntoOneThatCorrectsTheDevice()
        {
            IRFCalibrator cal = system.Channel1.TransmisionReflection.RFCalibrator;
            // Temp files for the two saved cals. The finally block deletes them, and File.Delete
            // does not throw for a file that was never written.
            string[] files = { Path.Combine(Path.GetTempPath(), "tcal-adapter-x.zip"), Path.Combine(Path.GetTempPath(), "tcal-adapter-y.zip") };
            try
            {
                foreach (string file in files)
                {
                    // Both files hold identical ideal SOLT full two-port cals, each saved together
                    // with the channel setup.
                    Calibrate(MTEnum.CalMethod.SOLT, UseIdealKits, cal2 => new Action<MTEnum.PortNumberEnum>[] { cal2.MeasureOpen, cal2.MeasureShort, cal2.MeasureLoad },
                        PortTermination.Open, PortTermination.Short, PortTermination.Load);
                    system.Channel1.SaveChannelSetupAndCal(file);
                }
                // The channel's own cal is then one whose kit misstates the loads: the right one must come from the removal.
                Calibrate(MTEnum.CalMethod.SOLT, cal2 =>
                {
                    UseIdealKits(cal2);
                    cal2.SolxParams.PortConnectors[MTEnum.PortNumberEnum.Port1].Connector.ConnectorInfo.LoadModel1.Resistance = 60;
                    // Both load models of port 1 claim 60 ohm, so this cal alone would not return
                    // the device's values, and the final check depends on the removal's cal
                    // replacing it.
                    cal2.SolxParams.PortConnectors[MTEnum.PortNumberEnum.Port1].Connector.ConnectorInfo.LoadModel2.Resistance = 60;
                }, cal2 => new Action<MTEnum.PortNumberEnum>[] { cal2.MeasureOpen, cal2.MeasureShort, cal2.MeasureLoad },
                    PortTermination.Open, PortTermination.Short, PortTermination.Load);
                // The correction is turned off before the removal, so the CalStatus check
                // afterwards shows that the removal itself turned a cal on.
                cal.CalStatus = false;
                system.Channel1.CurrentApplication.Commit();

                // The removal joins the two saved cals for transmission pair 1-2; the test expects
                // NoError and then a corrected device.
                Assert.Equal(MTEnum.CalFilesErrorEnum.NoError, cal.PerformManualAdapterRemoval(files[0], files[1], 0, MTEnum.TransmissionPort.twelve).ErrorCode);

                Assert.True(cal.CalStatus, "cal off");
                AssertTheDeviceIsCorrected();
            }
            finally
            {
                Array.ForEach(files, File.Delete);
            }
        }

        [Fact]
        public void AdapterRemovalWithoutAPortTakesTheFilesPort()
        {
            IRFCalibrator cal = system.Channel1.TransmisionReflection.RFCalibrator;
            string[] files = { Path.Combine(Path.GetTempPath(), "tcal-noport-x.zip"), Path.Combine(Path.GetTempPath(), "tcal-noport-y.zip") };
            try
            {
                Calibrate(MTEnum.CalMethod.SOLT, UseIdealKits, cal2 => new Action<MTEnum.PortNumberEnum>[] { cal2.MeasureOpen, cal2.MeasureShort, cal2.MeasureLoad },
                    PortTermination.Open, PortTermination.Short, PortTermination.Load);
                system.Channel1.SaveChannelSetupAndCal(files[0]);
                // The second input is a byte copy of the first, so both files hold the same cal
                // and setup; the overwrite flag lets an old copy be replaced.
                File.Copy(files[0], files[1], true);

                // Uses the overload without a transmission port, so the port comes from the files
                // themselves.
                Assert.Equal(MTEnum.CalFilesErrorEnum.NoError, cal.PerformManualAdapterRemoval(files[0], files[1], 0).ErrorCode);
            }
            finally
            {
                Array.ForEach(files, File.Delete);
            }
        }

        [Fact]
        public void AdapterRemovalOfAFileThatIsNoZipReportsFileNotFound()
        {
            string file = Path.Combine(Path.GetTempPath(), "tcal-notzip.zip");
            // Plain text under a .zip name: this is the input the removal is expected to answer
            // with FILE_NOT_FOUND.
            File.WriteAllText(file, "no cal");
            try
            {
                IManualAdapterRemovalMsg result = system.Channel1.TransmisionReflection.RFCalibrator.PerformManualAdapterRemoval(file, file, 0);
                // A null result makes result?.ErrorCode null, which does not equal FILE_NOT_FOUND,
                // so a missing message fails the assertion.
                Assert.Equal(MTEnum.CalFilesErrorEnum.FILE_NOT_FOUND, result?.ErrorCode);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void HybridCalJoinsTheOnePortCalsOfBothPortsAndAThruIntoAFullCalThatCorrectsTheDevice()
        {
            IRFCalibrator cal = system.Channel1.TransmisionReflection.RFCalibrator;
            // The third path is reused for both exports in named; each export is read right after
            // it is written.
            string[] files = { Path.Combine(Path.GetTempPath(), "tcal-hybrid-1.zip"), Path.Combine(Path.GetTempPath(), "tcal-hybrid-2.zip"), Path.Combine(Path.GetTempPath(), "tcal-hybrid.txt") };
            PortTermination[] standards = { PortTermination.Open, PortTermination.Short, PortTermination.Load };
            // The channel text export and trace 1's data file name the cal that is on.
            Action<string> named = label =>
            {
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();
                system.Channel1.CurrentApplication.SaveTXTFile(files[2], MTEnum.TXTformat.TAB);
                Assert.Contains("!RF.CORRECTION: " + label, File.ReadAllLines(files[2]));
                system.Channel1.CurrentApplication.TraceCollection[0].SaveTraceFormattedData(files[2], MTEnum.TXTformat.TXT_IS_tsv_FORMAT, false);
                Assert.Contains("<!--" + label + "-->", File.ReadAllText(files[2]));
            };
            // This test does not go through Calibrate, so it sets the same 11 points from 1 to 2
            // GHz itself.
            Frequency.ConfigureStartStopFreq(1e9, 2e9);
            Frequency.NumPoints = 11;
            try
            {
                // A one-port cal of each port, saved with its setup; port 2's starts while port 1's is on.
                for (int k = 0; k < 2; k++)
                {
                    MTEnum.PortNumberEnum port = k == 0 ? MTEnum.PortNumberEnum.Port1 : MTEnum.PortNumberEnum.Port2;
                    // The commit and wait before each one-port cal let the sweep settle, as at the
                    // start of Calibrate.
                    system.Channel1.CurrentApplication.Commit();
                    system.WaitForSweeps();
                    cal.CalMethod = MTEnum.CalMethod.SOLT;
                    cal.PortSelection = k == 0 ? MTEnum.CalPort.Port1 : MTEnum.CalPort.Port2;
                    // Both passes use the FullPort1 type; the port comes only from PortSelection,
                    // which is Port1 or Port2.
                    cal.CalType = MTEnum.CalType.FullPort1;
                    UseIdealKits(cal);
                    Action<MTEnum.PortNumberEnum>[] steps = { cal.MeasureOpen, cal.MeasureShort, cal.MeasureLoad };
                    for (int s = 0; s < 3; s++)
                    {
                        // Port 2's termination is set on the bench, and the same standard is also
                        // passed to CalBench.Measure.
                        SimulatedBench.Port2 = standards[s];
                        // The step ignores the port CalBench gives it and always measures the port
                        // chosen by k.
                        CalBench.Measure(system.Channel1, cal, standards[s], p => steps[s](port));
                    }
                    // Completing the one-port cal turns it on, so port 2's one-port cal is taken
                    // while port 1's is in effect.
                    cal.CalComplete = true;
                    system.Channel1.SaveChannelSetupAndCal(files[k]);
                }
                // After both one-port cals, the label of the cal on is REFLECTION.ONLY.
                named("REFLECTION.ONLY");
                cal.CalStatus = false;
                system.Channel1.CurrentApplication.Commit();

                // Combines the two saved one-port cals into a standard hybrid cal of ports A and
                // B; the two trailing inputs are null.
                Assert.Equal(MTEnum.HybridCalInputStatus.Valid, cal.InputHybridCalSetup(MTEnum.HybridCalTypes.Standard, MTEnum.HybridCalResultantCalPorts.AB, 2, files[0], files[1], null, null));
                // The hybrid cal's only measurement is the thru on pair 1-2.
                CalBench.Measure(system.Channel1, cal, PortTermination.Thru, p => cal.MeasureHybridCalTransmission(MTEnum.TransmissionPort.twelve));
                // The four traces are set to S11, S12, S21 and S22 before completion, as in
                // Calibrate, because AssertTheDeviceIsCorrected reads them in that order.
                ShowTheFourSParameters();
                cal.CalComplete = true;

                // The joined cal is a full two-port cal, and the label becomes 12.TERM.CAL.
                Assert.Equal(MTEnum.CalType.FullTwoPort, cal.ExistingCal.CalType);
                Assert.True(cal.CalStatus, "cal off");
                AssertTheDeviceIsCorrected();
                named("12.TERM.CAL");
            }
            finally
            {
                Array.ForEach(files, File.Delete);
            }
        }

        [Fact]
        public void NetworkExtractionFindsTheAirLineBetweenTwoCalsReferencePlanes()
        {
            IRFCalibrator cal = system.Channel1.TransmisionReflection.RFCalibrator;
            // Five temp paths: the inner and outer cal files, the two per-port networks, and the
            // Type A network.
            string[] files = Array.ConvertAll(new[] { "inner.zip", "outer.zip", "x.s2p", "y.s2p", "a.s2p" }, name => Path.Combine(Path.GetTempPath(), "tnet-" + name));
            try
            {
                // The inner cal's plane is the far end of the first offset short's air line: that short is flush there, the
                // second is offset by the rest of its line (the extraction reads the ports' reflection terms only).
                Calibrate(MTEnum.CalMethod.SSLT, cal2 =>
                {
                    foreach (MTEnum.PortNumberEnum port in new[] { MTEnum.PortNumberEnum.Port1, MTEnum.PortNumberEnum.Port2 })
                    {
                        ISSLTRefModel kit = cal2.SSLTParams.PortConnectors[port].Connector.ConnectorInfo;
                        CalBench.UseBenchShorts(kit, 2);
                        // The second short's kit length is its offset beyond the first short, so
                        // lengths are counted from the inner plane.
                        kit.ShortsModel[1].Length = SimulatedBench.OffsetShort2Length - SimulatedBench.OffsetShort1Length;
                        CalBench.UseIdealLoads(kit.LoadModel1, kit.LoadModel2);
                    }
                }, cal2 => new Action<MTEnum.PortNumberEnum>[] { cal2.MeasureOffsetShort1, cal2.MeasureOffsetShort2, cal2.MeasureLoad },
                    PortTermination.OffsetShort1, PortTermination.OffsetShort2, PortTermination.Load);
                // The inner cal is saved; the outer SOLT cal at the ports' own plane follows it.
                system.Channel1.SaveChannelSetupAndCal(files[0]);
                Calibrate(MTEnum.CalMethod.SOLT, UseIdealKits, cal2 => new Action<MTEnum.PortNumberEnum>[] { cal2.MeasureOpen, cal2.MeasureShort, cal2.MeasureLoad },
                    PortTermination.Open, PortTermination.Short, PortTermination.Load);
                system.Channel1.SaveChannelSetupAndCal(files[1]);

                // The extraction compares the two saved cals and writes the network at each port
                // as an s2p file.
                Assert.Equal(MTEnum.NtwkExtractionStatus.CAL_VALID_PROCEED,
                    cal.NtwkExtraction.PerformNtwkExtraction(files[0], files[1], files[2], files[3]));
                // Type A: the network at port 2 alone, of the line's electrical length.
                Assert.Equal(MTEnum.NtwkExtractionStatus.CAL_VALID_PROCEED, cal.NtwkExtraction.PerformTypeAExtraction(files[0], files[1],
                    MTEnum.PortNumberEnum.Port1, MTEnum.PortNumberEnum.Port2, SimulatedBench.OffsetShort1Length, files[4]));

                // Each port's network is the air line: matched, passing exp(-jwl/c).
                foreach (string file in new[] { files[2], files[3], files[4] })
                {
                    // Every s2p file should have the 11 points of the sweep the cals used.
                    MTS2PData s = new MTS2PData(file);
                    Assert.Equal(11, s.NumPoints);
                    for (int i = 0; i < 11; i++)
                    {
                        // A matched air line of length L passes exp(-j 2pi f L / c), with c in
                        // m/s; each file's own frequency list is used.
                        Complex t = Complex.Exp(new Complex(0, -2 * Math.PI * s.FreqList[i] * SimulatedBench.OffsetShort1Length / 299792458.0));
                        Complex[] expected = { 0, t, t, 0 };
                        FloatComplex[] read = { s.S11[i], s.S21[i], s.S12[i], s.S22[i] };
                        for (int k = 0; k < 4; k++)
                        {
                            // Here the third argument is a precision in decimal places, not an
                            // absolute tolerance.
                            Assert.Equal(expected[k].Real, read[k].Real, 3);
                            Assert.Equal(expected[k].Imaginary, read[k].Imag, 3);
                        }
                    }
                }
            }
            finally
            {
                Array.ForEach(files, File.Delete);
            }
        }

        [Fact]
        public void TypeDExtractionSplitsTheMatchedLineIntoItsHalves()
        {
            IRFCalibrator cal = system.Channel1.TransmisionReflection.RFCalibrator;
            string[] files = Array.ConvertAll(new[] { "d1.s2p", "d2.s2p" }, name => Path.Combine(Path.GetTempPath(), "tnet-" + name));
            try
            {
                Calibrate(MTEnum.CalMethod.SOLT, UseIdealKits, cal2 => new Action<MTEnum.PortNumberEnum>[] { cal2.MeasureOpen, cal2.MeasureShort, cal2.MeasureLoad },
                    PortTermination.Open, PortTermination.Short, PortTermination.Load);
                // A line on port 1 after the SOLT cal; the extraction works on the channel's
                // current measurement.
                SimulatedBench.Port1 = PortTermination.Line;
                // Two waits let the measurement take in the new termination before the extraction
                // reads it.
                system.WaitForSweeps();
                system.WaitForSweeps();
                // The extraction is run under the post-processing lock, as ReadTheFourTraces reads
                // traces, so it falls between two passes of the processing.
                lock (system.Channel1.CurrentApplication.AppAccessPoint.PostProcessingParam.SynchObject)
                {
                    // Splits pair 1-2's measurement at half the line's length into two s2p files.
                    Assert.Equal(MTEnum.NtwkExtractionStatus.CAL_VALID_PROCEED, cal.NtwkExtraction.PerformTypeDExtraction(false, SimulatedBench.LineLength / 2,
                        MTEnum.TransmissionPort.twelve, files[0], files[1]));
                }
                // Each half is matched and passes the root of the line's S21: exp(-jwl/2c).
                foreach (string file in files)
                {
                    MTS2PData s = new MTS2PData(file);
                    Assert.Equal(11, s.NumPoints);
                    for (int i = 0; i < 11; i++)
                    {
                        // Each half passes exp(-j pi f L / c), half the phase of the whole line,
                        // and reflects 0.
                        Complex t = Complex.Exp(new Complex(0, -Math.PI * s.FreqList[i] * SimulatedBench.LineLength / 299792458.0));
                        Complex[] expected = { 0, t, t, 0 };
                        FloatComplex[] read = { s.S11[i], s.S21[i], s.S12[i], s.S22[i] };
                        for (int k = 0; k < 4; k++)
                        {
                            Assert.Equal(expected[k].Real, read[k].Real, 2e-3);
                            Assert.Equal(expected[k].Imaginary, read[k].Imag, 2e-3);
                        }
                    }
                }
            }
            finally
            {
                Array.ForEach(files, File.Delete);
            }
        }

        /// <summary>
        /// Gives both ports' SOLX kits CalBench's ideal values. SOLT, SOLR and the hybrid cal use
        /// it.
        /// </summary>
        private static void UseIdealKits(IRFCalibrator cal)
        {
            CalBench.UseIdealKit(cal.SolxParams.PortConnectors[MTEnum.PortNumberEnum.Port1].Connector.ConnectorInfo);
            CalBench.UseIdealKit(cal.SolxParams.PortConnectors[MTEnum.PortNumberEnum.Port2].Connector.ConnectorInfo);
        }

        /// <summary>Calibrates ports 1 and 2 with the method (see <see cref="Calibrate"/>); the corrected device reads its own S-parameters.</summary>
        private void CalibrateAndMeasureTheDevice(MTEnum.CalMethod method, Action<IRFCalibrator> kit, Func<IRFCalibrator, Action<MTEnum.PortNumberEnum>[]> steps, params PortTermination[] standards)
        {
            // Passes all its arguments on to Calibrate, which asserts that the cal ended up on.
            Calibrate(method, kit, steps, standards);
            AssertTheDeviceIsCorrected();
        }

        /// <summary>
        /// Calibrates ports 1 and 2 with the method on 11 points from 1 to 2 GHz: the kit is set, each reflection standard is
        /// measured at both ports, then the thru.
        /// </summary>
        private void Calibrate(MTEnum.CalMethod method, Action<IRFCalibrator> kit, Func<IRFCalibrator, Action<MTEnum.PortNumberEnum>[]> steps, params PortTermination[] standards)
        {
            // The steps and flags are set on channel 1's calibrator, the one the tests later read
            // from.
            IRFCalibrator cal = system.Channel1.TransmisionReflection.RFCalibrator;
            // Few points keep the cal short.
            Frequency.ConfigureStartStopFreq(1e9, 2e9);
            Frequency.NumPoints = 11;
            // The new sweep is committed and its sweeps are waited for before the cal setup
            // starts.
            system.Channel1.CurrentApplication.Commit();
            system.WaitForSweeps();
            // Method, ports and type are set before the kit delegate runs, so the delegate sees
            // the cal as configured.
            cal.CalMethod = method;
            cal.PortSelection = MTEnum.CalPort.port12;
            cal.CalType = MTEnum.CalType.FullTwoPort;
            kit(cal);
            // The same standard on both ports, measured at each.
            for (int k = 0; k < standards.Length; k++)
            {
                // steps(cal) is rebuilt for each standard and indexed by k, so it must have at
                // least as many steps as there are standards, or the index throws.
                Action<MTEnum.PortNumberEnum> measure = steps(cal)[k];
                // Port 2's termination is set here, and the standard is also passed to
                // CalBench.Measure for each call.
                SimulatedBench.Port2 = standards[k];
                CalBench.Measure(system.Channel1, cal, standards[k], measure);
                // The second call forces port 2, whatever port CalBench passes, so every standard
                // is measured at both ports.
                CalBench.Measure(system.Channel1, cal, standards[k], port => measure(MTEnum.PortNumberEnum.Port2));
            }
            // After the reflection standards the cal must still be waiting for the thru.
            Assert.False(cal.CompleteNeededMeasurement);
            // LRL's thru and line are its first and second device (LRM's second is its match).
            CalBench.Measure(system.Channel1, cal, PortTermination.Thru, port => (method == MTEnum.CalMethod.LRL || method == MTEnum.CalMethod.LRM ? (Action<MTEnum.TransmissionPort>)cal.MeasureDevice1Line : cal.MeasureTransmission)(MTEnum.TransmissionPort.twelve));
            // Only LRL has a second transmission device, the line.
            if (method == MTEnum.CalMethod.LRL)
            {
                Assert.False(cal.CompleteNeededMeasurement);
                CalBench.Measure(system.Channel1, cal, PortTermination.Line, port => cal.MeasureDevice2Line(MTEnum.TransmissionPort.twelve));
                // The S21 the line step measured (its third trace) is the line's, not the thru's before it.
                List<FloatComplex> s21 = system.Channel1.CurrentApplication.TraceCollection[2].Response.DataBuffer;
                for (int i = 0; i < 11; i++)
                {
                    // The line is matched and lossless, so S21 has magnitude 1 and phase -2 pi f L
                    // / c at each point.
                    Complex line = Complex.FromPolarCoordinates(1, -2 * Math.PI * (1e9 + i * 1e8) * SimulatedBench.LineLength / 299792458.0);
                    Assert.Equal(line.Real, s21[i].Real, 2e-3);
                    Assert.Equal(line.Imaginary, s21[i].Imag, 2e-3);
                }
            }
            // Every needed measurement is now in, so CompleteNeededMeasurement must be true.
            Assert.True(cal.CompleteNeededMeasurement, "cal incomplete");
            ShowTheFourSParameters();
            // Completing the cal and committing it turns the correction on; the CalStatus
            // assertion checks that.
            cal.CalComplete = true;
            system.Channel1.CurrentApplication.Commit();
            Assert.True(cal.CalStatus, "cal off");
        }

        /// <summary>The caller's display after a step whose second stage left two ratio traces: S11, S12, S21 and S22.</summary>
        private void ShowTheFourSParameters()
        {
            // The order S11, S12, S21, S22 is the one AssertTheDeviceIsCorrected and
            // ReadTheFourTraces index by.
            IApplication app = system.Channel1.CurrentApplication;
            app.TraceCollection.NumberOfDisplayTrace = 4;
            MTEnum.ResponseEnum[] s = { MTEnum.ResponseEnum.S11, MTEnum.ResponseEnum.S12, MTEnum.ResponseEnum.S21, MTEnum.ResponseEnum.S22 };
            for (int k = 0; k < 4; k++)
            {
                ((Trace)app.TraceCollection[k]).SetResponse(s[k]);
            }
            // Commit and wait so the traces carry the new responses before the cal is completed.
            app.Commit();
            system.WaitForSweeps();
        }

        /// <summary>
        /// Connects the device, a 6 dB attenuator on a 10 cm line (velocity 0.7 c) whose ports reflect 0.05 sqrt(f / 10 GHz)
        /// turned by the line twice, and checks that the corrected S-parameters of the 11 points from 1 to 2 GHz are its own
        /// (the trace given as raw, left uncorrected, is off them by its port's errors).
        /// </summary>
        private void AssertTheDeviceIsCorrected(int raw = -1)
        {
            // Both bench ports carry the device, which Dispose also leaves connected.
            SimulatedBench.Port1 = SimulatedBench.Port2 = PortTermination.Device;
            List<FloatComplex>[] s = ReadTheFourTraces();
            for (int i = 0; i < 11; i++)
            {
                // At 1 GHz, phase = -2pi * 1e9 * 0.1 / 3e8 / 0.7, about -2.992 rad, the phase of
                // the 10 cm line at 0.7 c.
                double f = 1e9 + i * 1e8, phase = -2 * Math.PI * f * 0.1 / 3e8 / 0.7;
                // Reflection has magnitude 0.05 sqrt(f / 10 GHz): about 0.0158 at 1 GHz and 0.0224
                // at 2 GHz, at twice the line phase. Transmission has magnitude 0.5 at the line
                // phase.
                Complex[] expected = { Complex.FromPolarCoordinates(0.05 * Math.Sqrt(f / 1e10), 2 * phase), Complex.FromPolarCoordinates(0.5, phase) };
                // Traces 1 to 4 show S11, S12, S21 and S22.
                for (int k = 0; k < 4; k++)
                {
                    // Indices 0 and 3 are S11 and S22; indices 1 and 2 are S12 and S21.
                    Complex e = k == 0 || k == 3 ? expected[0] : expected[1];
                    if (k == raw)
                    {
                        // The trace given as raw must sit more than 0.025 from the device's value
                        // at every point.
                        Assert.True(Complex.Abs(e - new Complex(s[k][i].Real, s[k][i].Imag)) > 0.025, "raw trace corrected");
                        continue;
                    }
                    // The corrected traces must match within 2e-3 on each part.
                    Assert.Equal(e.Real, s[k][i].Real, 2e-3);
                    Assert.Equal(e.Imaginary, s[k][i].Imag, 2e-3);
                }
            }
        }

        /// <summary>Reads the four traces (S11, S12, S21, S22) of sweeps that end on port 2's direction.</summary>
        private List<FloatComplex>[] ReadTheFourTraces()
        {
            // Once the sweeps that follow the cal's commit have settled, each end of sweep comes after the sweep's second
            // direction, the one port 2 drives.
            system.WaitForSweeps();
            // Holds the end-of-sweep event, the driving port and the lock object used below.
            IPostProcessingParam param = system.Channel1.CurrentApplication.AppAccessPoint.PostProcessingParam;
            List<MTEnum.PortNumberEnum> ends = new List<MTEnum.PortNumberEnum>();
            // Records which port was driving at each end of sweep, so the test can check where the
            // sweeps ended.
            EventHandler end = (sender, e) => ends.Add(param.CurrentDrivingPort);
            param.FinalDataEndSweepEvent += end;
            // Two waits with the handler attached collect the ends of at least the sweeps that run
            // in that time; the handler is removed before the check.
            system.WaitForSweeps();
            system.WaitForSweeps();
            param.FinalDataEndSweepEvent -= end;
            List<FloatComplex>[] s = new List<FloatComplex>[4];
            // Read between two passes of the processing: each pass writes the raw values into the traces before the calibrator corrects them.
            lock (param.SynchObject)
            {
                // Every recorded end must have come on port 2's direction, after the sweep's
                // second half.
                Assert.All(ends, port => Assert.Equal(MTEnum.PortNumberEnum.Port2, port));
                for (int k = 0; k < 4; k++)
                {
                    // Copies each trace's data into a new list so later passes of the processing
                    // cannot change the values returned.
                    s[k] = new List<FloatComplex>(((Trace)system.Channel1.CurrentApplication.TraceCollection[k]).InOutData);
                }
            }
            // Index k holds trace k + 1: S11, S12, S21 and S22 as ShowTheFourSParameters set them.
            return s;
        }
    }
}
