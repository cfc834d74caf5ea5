/*
 * Saves channel 1's setup to a zip file in the temp folder, alone or with its calibration, changes
 * the live state, recalls the file and checks that the saved values return. Every test puts back
 * what it changed and deletes its file in finally, so later tests in the collection start from the
 * same state. The setup-and-cal tests cover a one-port calibration, run through the calibration
 * helper, and the model values of the 2.4 mm female SSLT kit. The last test checks the errors
 * raised for a missing file and a blank name.
 */
using System.IO;
using AC_Ham;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.PostProcessing.Calibration;
using ObneTec.Sweep;
using VNAException = ObneTec.VNAException;
using VallaLio.Impl;
using VallaLio.Impl.PostProcessing;
using VallaLio.Tests.Calibration;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// Saving a channel's setup to a file and recalling it.
    /// </summary>
    [Collection("System")]
    public class SetupSaveRecallTests
    {
        private readonly VesuviusSystem system;

        public SetupSaveRecallTests(VesuviusSystem system)
        {
            this.system = system;
        }

        /// <summary>
        /// The sweep is looked up afresh on every use and not cached, so each read follows the
        /// sweep held by the current application after a recall.
        /// </summary>
        private IFrequencySweep Sweep
        {
            get { return system.Channel1.CurrentApplication.AppAccessPoint.FrequencySweep; }
        }


        [Fact]
        public void RecallBringsBackTheSavedPointsAndTheChannelSweeps()
        {
            IChannel channel = system.Channel1;
            string file = Path.Combine(Path.GetTempPath(), "tsys-setup-recall.zip");
            int points = Sweep.NumPoints;
            IMarker marker = system.Channel1.CurrentApplication.TraceCollection[0].MarkerCollection[MTEnum.MarkerEnum.Marker4];
            // Marker 4 is turned on before the save so the file holds a non-default state. It is
            // turned off again before the recall, so the assert tells a real restore from a
            // leftover value.
            marker.IsOn = true;
            channel.SaveChannelSetup(file);
            try
            {
                marker.IsOn = false;
                // Ten extra points make the change visible; a recall that did nothing would leave
                // points + 10.
                Sweep.NumPoints = points + 10;
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();

                channel.RecallChannelSetup(file);

                Assert.Equal(points, Sweep.NumPoints);
                Assert.True(system.Channel1.CurrentApplication.TraceCollection[0].MarkerCollection[MTEnum.MarkerEnum.Marker4].IsOn, "marker 4 not recalled");
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();
            }
            finally
            {
                system.Channel1.CurrentApplication.TraceCollection[0].MarkerCollection[MTEnum.MarkerEnum.Marker4].IsOn = false;
                Sweep.NumPoints = points;
                system.Channel1.CurrentApplication.Commit();
                File.Delete(file);
            }
        }


        [Fact]
        public void RecallOfSetupAndCalBringsBackTheOnePortCal()
        {
            IChannel channel = system.Channel1;
            RFCalibrator cal = (RFCalibrator)system.Channel1.TransmisionReflection.RFCalibrator;
            string file = Path.Combine(Path.GetTempPath(), "tsys-setup-cal-recall.zip");
            try
            {
                // The save and the recall are passed in as delegates. The recall delegate commits,
                // so the recalled setup is applied before the helper checks that the short is
                // corrected.
                CalBench.RecallCorrectsTheShort(system, cal, () => channel.SaveChannelSetupAndCal(file), () =>
                {
                    channel.RecallChannelSetupAndCal(file);
                    system.Channel1.CurrentApplication.Commit();
                });
            }
            finally
            {
                // Returns simulated port 1 to the device termination and turns correction off, so
                // later tests measure uncorrected device data.
                SimulatedBench.Port1 = PortTermination.Device;
                cal.CalStatus = false;
                system.Channel1.CurrentApplication.Commit();
                File.Delete(file);
            }
        }


        [Fact]
        public void RecallOfSetupAndCalBringsBackTheSsltKit()
        {
            IChannel channel = system.Channel1;
            ISSLTRefModel model = system.System.CalKitAccess.SSLTCoaxKits[CalKitConst.SSLTCoaxialConnectorId._2pt4_mm].FemaleModel;
            string file = Path.Combine(Path.GetTempPath(), "tsys-setup-kit-recall.zip");
            double resistance = model.LoadModel1.Resistance;
            double inductance = model.ShortsModel[0].Inductance0;
            // The save comes before the model values change, so the file holds the originals.
            channel.SaveChannelSetupAndCal(file);
            try
            {
                model.LoadModel1.Resistance = resistance + 1;
                // Shifts of one ohm and one picohenry; the asserts compare exact doubles with no
                // tolerance, so the recall must restore both values bit for bit.
                model.ShortsModel[0].Inductance0 = inductance + 1e-12;

                channel.RecallChannelSetupAndCal(file);

                Assert.Equal(resistance, model.LoadModel1.Resistance);
                Assert.Equal(inductance, model.ShortsModel[0].Inductance0);
            }
            finally
            {
                model.LoadModel1.Resistance = resistance;
                model.ShortsModel[0].Inductance0 = inductance;
                system.Channel1.CurrentApplication.Commit();
                File.Delete(file);
            }
        }


        [Fact]
        public void BadNamesAreRefusedAndTheSetupStays()
        {
            IChannel channel = system.Channel1;
            int points = Sweep.NumPoints;
            VNAException.VNASystemException missing = Assert.Throws<VNAException.VNASystemException>(
                () => channel.RecallChannelSetup(Path.Combine(Path.GetTempPath(), "tsys-no-such-setup.zip")));
            // A missing file is reported as a system exception carrying the invalid-file-name
            // code, while a blank save name is an argument exception. The point-count check shows
            // that neither call changed the setup.
            Assert.Equal(VNAException.ExceptionEnum.VNA_InvalidFileName, missing.ErrorCode);
            Assert.Throws<VNAException.VNAArgumentException>(() => channel.SaveChannelSetup("  "));
            Assert.Equal(points, Sweep.NumPoints);
        }
    }
}
