using System.IO;
using AC_Ham;
using VallaLio.Impl.PostProcessing;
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
            RFCalibrator cal = (RFCalibrator)system.Channel1.TransmisionReflection.RFCalibrator;
            string file = Path.Combine(Path.GetTempPath(), "tcal-file-recall.xml");
            system.Channel1.CurrentApplication.Commit();
            system.WaitForSweeps(1);
            try
            {
                CalBench.RecallCorrectsTheShort(system, cal, () => cal.SaveCal(file), () => cal.RecallCal(file));
            }
            finally
            {
                SimulatedBench.Port1 = PortTermination.Device;
                cal.CalStatus = false;
                system.Channel1.CurrentApplication.Commit();
                File.Delete(file);
            }
        }
    }
}
