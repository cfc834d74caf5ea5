using System.IO;
using AC_Ham;
using CenterSpace.NMath.Core;
using ObneTec;
using VallaLio.Impl;
using VallaLio.Impl.PostProcessing;
using Xunit;
using MTEnum = ObneTec.MTEnum;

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
                CalBench.CalibratePort1(system.Channel1, cal);
                cal.SaveCal(file);
                cal.CalStatus = false;
                system.Channel1.CurrentApplication.Commit();
                system.WaitForSweeps();

                cal.RecallCal(file);

                Assert.True(cal.CalStatus, "cal not recalled");
                SimulatedBench.Port1 = PortTermination.Short;
                system.WaitForSweeps();
                FloatComplex corrected = ((Trace)system.Channel1.CurrentApplication.TraceCollection[0]).InOutData[system.Channel1.CurrentApplication.AppAccessPoint.FrequencySweep.NumPoints / 2];
                Assert.Equal(-1.0, corrected.Real, 3);
                Assert.Equal(0.0, corrected.Imag, 3);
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
