/*
 * Saves and recalls channel 1's port 1 RF cal, merges two band cals and round-trips an edited SOLX
 * kit through a kit file, all on the started simulated system. The tests share one system through
 * the xUnit "System" collection, so they run one at a time and see each other's leftovers. For
 * that reason every test puts back in a finally block what it changed: the bench termination, the
 * cal state, the sweep settings, the kit values and the temporary files. The calibration steps
 * themselves come from CalBench.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using VallaLio.Impl;
using MTEnum = ObneTec.MTEnum;
using AC_Ham;
using Xunit;

namespace VallaLio.Tests.Calibration
{
    /// <summary>
    /// Saving channel 1's RF calibration to a file and recalling it.
    /// </summary>
    [Collection("System")]
    public class CalFileTests
    {
        private readonly VesuviusSystem system;

        public CalFileTests(VesuviusSystem system)
        {
            this.system = system;
        }

        [Fact]
        public void RecallCalBringsBackTheSavedOnePortCal()
        {
            IRFCalibrator cal = system.Channel1.TransmisionReflection.RFCalibrator;
            string file = Path.Combine(Path.GetTempPath(), "tcal-file-recall.xml");
            system.Channel1.CurrentApplication.Commit();
            system.WaitForSweeps(1);
            try
            {
                // Save and recall are handed over as actions, so the shared routine checks this
                // file-based pair.
                CalBench.RecallCorrectsTheShort(system, cal, () => cal.SaveCal(file), () => cal.RecallCal(file));
            }
            finally
            {
                // These steps leave port 1 on the device with no cal, committed, for the next test
                // in the collection.
                SimulatedBench.Port1 = PortTermination.Device;
                cal.CalStatus = false;
                system.Channel1.CurrentApplication.Commit();
                File.Delete(file);
            }
        }

        [Fact]
        public void CalMergeJoinsTheBandsOfTwoCalsAndCorrectsThemBoth()
        {
            IChannel channel = system.Channel1;
            IRFCalibrator cal = channel.TransmisionReflection.RFCalibrator;
            ObneTec.Sweep.IFrequencySweep frequency = channel.TransmisionReflection.LinearFrequencySweep.Frequency;
            double start = frequency.StartFreq, stop = frequency.StopFreq;
            int points = frequency.NumPoints;
            double ifbw = channel.TransmisionReflection.IFBWVal;
            // The third file only gets plain text later, to stand for a file that is no cal
            // archive.
            string[] files = { Path.Combine(Path.GetTempPath(), "tcal-merge-low.zip"), Path.Combine(Path.GetTempPath(), "tcal-merge-high.zip"),
                Path.Combine(Path.GetTempPath(), "tcal-merge-text.zip") };
            try
            {
                // Gathers the low band's cal frequencies and then the high band's, in the order
                // the merged cal must list them.
                List<double> bands = new List<double>();
                // A port 1 cal of each band, saved with its setup.
                for (int k = 0; k < 2; k++)
                {
                    // A cal that is on keeps the sweep inside its band.
                    cal.CalStatus = false;
                    // The stop is set before the start so the start never passes the stop when the
                    // band moves up. Going from 1.0-1.2 GHz to 1.3-1.5 GHz, setting the start
                    // first would put 1.3 GHz above the 1.2 GHz stop.
                    frequency.StopFreq = 1.2e9 + k * 0.3e9;
                    frequency.StartFreq = 1e9 + k * 0.3e9;
                    // Five points a band, so the merge gives 10 points.
                    frequency.NumPoints = 5;
                    channel.CurrentApplication.Commit();
                    // One sweep on the new band must pass before the standards are measured.
                    system.WaitForSweeps(1);
                    CalBench.CalibratePort1(channel, cal);
                    channel.SaveChannelSetupAndCal(files[k]);
                    bands.AddRange(cal.CoefficientsCollection.FrequencyList);
                }
                cal.CalStatus = false;
                channel.CurrentApplication.Commit();
                // The second name is never created, so the merge reports that a file does not
                // exist.
                Assert.Equal(MTEnum.CalFilesErrorEnum.FILE_NONEXIST, cal.PerformCalMerge(files[0], files[0] + ".none"));
                // A first file that is no cal archive fails the merge, and the next merge is still taken.
                File.WriteAllText(files[2], "no cal archive");
                // Only the failure is checked here, not which error code it gives.
                Assert.NotEqual(MTEnum.CalFilesErrorEnum.NoError, cal.PerformCalMerge(files[2], files[1]));

                Assert.Equal(MTEnum.CalFilesErrorEnum.NoError, cal.PerformCalMerge(files[0], files[1]));

                Assert.True(cal.CalStatus, "merged cal not on");
                // The merged list is the low band's frequencies followed by the high band's.
                Assert.Equal(bands, cal.CoefficientsCollection.FrequencyList);
                // The merged sweep takes the first file's IF bandwidth, the one both cals were taken at.
                Assert.Equal(ifbw, channel.TransmisionReflection.LinearSegmentedSweep.FreqBased.Segments[0].SegmentIFBW);
                SimulatedBench.Port1 = PortTermination.Short;
                system.WaitForSweeps();
                List<FloatComplex> corrected = ((Trace)channel.CurrentApplication.TraceCollection[0]).InOutData;
                // The 10 points are the 5 of each band.
                Assert.Equal(10, corrected.Count);
                Assert.All(corrected, s11 => Assert.Equal(-1.0, s11.Real, 3));
            }
            finally
            {
                SimulatedBench.Port1 = PortTermination.Device;
                cal.CalStatus = false;
                // The merge leaves the channel on the segmented sweep read above, so the linear
                // type is put back before the saved span.
                channel.CurrentApplication.SweepType = MTEnum.SweepTypeEnum.LinearFrequency;
                frequency.NumPoints = points;
                frequency.StartFreq = start;
                frequency.StopFreq = stop;
                channel.CurrentApplication.Commit();
                // File.Delete does not throw for a file that is not there, so all three names can
                // be deleted whichever steps ran.
                Array.ForEach(files, File.Delete);
            }
        }

        [Fact]
        public void CalMergeSetsEachPortsPowerOfTheFirstFilesSegment()
        {
            IChannel channel = system.Channel1;
            IApplication app = channel.CurrentApplication;
            IRFCalibrator cal = channel.TransmisionReflection.RFCalibrator;
            ObneTec.Sweep.IFrequencySweep frequency = channel.TransmisionReflection.LinearFrequencySweep.Frequency;
            ObneTec.Sweep.ILinearSegmentedSweep segmented = channel.TransmisionReflection.LinearSegmentedSweep;
            double start = frequency.StartFreq, stop = frequency.StopFreq;
            int points = frequency.NumPoints;
            ObneTec.Sweep.ISegPortPowerCollection powers = segmented.FreqBased.Segments[0].PowerCollections;
            // Both ports' powers on the first segment are kept so the finally block can put them
            // back.
            float powerA = powers[MTEnum.PortNumberEnum.PortNumA].SrcPower, powerB = powers[MTEnum.PortNumberEnum.PortNumB].SrcPower;
            string[] files = { Path.Combine(Path.GetTempPath(), "tcal-merge-segment.zip"), Path.Combine(Path.GetTempPath(), "tcal-merge-lin.zip") };
            try
            {
                // The first cal is taken on a segment whose ports have powers of their own; the merge sets them again.
                cal.CalStatus = false;
                app.SweepType = MTEnum.SweepTypeEnum.FREQ_SEGMENTED;
                ObneTec.Sweep.IFrequencySweepSegment segment = segmented.FreqBased.Segments[0];
                segment.StopFreq = 1.2e9;
                segment.StartFreq = 1e9;
                segment.NumPoints = 5;
                // The two ports get different powers, so the check after the merge also shows that
                // each port got its own value.
                powers[MTEnum.PortNumberEnum.PortNumA].SrcPower = -12;
                powers[MTEnum.PortNumberEnum.PortNumB].SrcPower = -6;
                app.Commit();
                system.WaitForSweeps(1);
                CalBench.CalibratePort1(channel, cal);
                channel.SaveChannelSetupAndCal(files[0]);

                cal.CalStatus = false;
                // Both ports go back to one power before the second cal, so -12 and -6 after the
                // merge can only come from the first file's segment.
                powers[MTEnum.PortNumberEnum.PortNumA].SrcPower = powers[MTEnum.PortNumberEnum.PortNumB].SrcPower = powerA;
                app.SweepType = MTEnum.SweepTypeEnum.LinearFrequency;
                frequency.StopFreq = 1.5e9;
                frequency.StartFreq = 1.3e9;
                frequency.NumPoints = 5;
                app.Commit();
                system.WaitForSweeps(1);
                CalBench.CalibratePort1(channel, cal);
                channel.SaveChannelSetupAndCal(files[1]);
                // The cal is off before the merge, as in the band merge test.
                cal.CalStatus = false;
                app.Commit();

                Assert.Equal(MTEnum.CalFilesErrorEnum.NoError, cal.PerformCalMerge(files[0], files[1]));
                // Read again from the segmented sweep after the merge.
                ObneTec.Sweep.ISegPortPowerCollection merged = segmented.FreqBased.Segments[0].PowerCollections;
                Assert.Equal(-12f, merged[MTEnum.PortNumberEnum.PortNumA].SrcPower);
                Assert.Equal(-6f, merged[MTEnum.PortNumberEnum.PortNumB].SrcPower);
            }
            finally
            {
                cal.CalStatus = false;
                app.SweepType = MTEnum.SweepTypeEnum.LinearFrequency;
                powers[MTEnum.PortNumberEnum.PortNumA].SrcPower = powerA;
                powers[MTEnum.PortNumberEnum.PortNumB].SrcPower = powerB;
                // Both kinds of segment list are cleared, dropping the segment the test set up.
                segmented.FreqBased.ClearAllSegments();
                segmented.IndexBased.ClearAllSegments();
                frequency.NumPoints = points;
                frequency.StartFreq = start;
                frequency.StopFreq = stop;
                app.Commit();
                Array.ForEach(files, File.Delete);
            }
        }

        [Fact]
        public void SavedSOLXKitLoadsBackItsEditedValue()
        {
            ICalKitAccessPoint kits = system.System.CalKitAccess;
            ISOLXRefModel male = kits.SOLXCoaxKits[CalKitConst.SOLXConnectorId.N].MaleModel;
            double resistance = male.LoadModel1.Resistance;
            // The GUID keeps the kit file's name apart from any other run's.
            string path = Path.Combine(Path.GetTempPath(), "SOLXKit-" + Guid.NewGuid() + ".ccf");
            try
            {
                // A value unlike the kit's own, so finding it again proves the round trip.
                male.LoadModel1.Resistance = 51.5;
                kits.CalKitFileReaderWriter.WriteSOLXKitFileFromMT(CalKitConst.SOLXConnectorId.N, path);
                // The value in memory is put back before reading, so 51.5 after the read can only
                // come from the file.
                male.LoadModel1.Resistance = resistance;
                kits.CalKitFileReaderWriter.ReadXMLFileSOLXToUD(path, CalKitConst.SOLXConnectorId.N);
                // Read through the kit collection, not the held model, so the check holds whether
                // the read changes that model or puts in a new one.
                Assert.Equal(51.5, kits.SOLXCoaxKits[CalKitConst.SOLXConnectorId.N].MaleModel.LoadModel1.Resistance);
            }
            finally
            {
                male.LoadModel1.Resistance = resistance;
                File.Delete(path);
            }
        }
    }
}
