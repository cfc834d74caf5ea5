using System;
using System.Collections.Generic;
using System.Numerics;
using AC_Ham;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.PostProcessing;
using VallaLio.Impl;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.Calibration
{
    /// <summary>
    /// The transmission cals of Vesuvius (it measures S11 and S21): thru response and one-path two-port.
    /// </summary>
    [Collection("System")]
    public class ResponseCalTests
    {
        private readonly VesuviusSystem system;

        public ResponseCalTests(VesuviusSystem system)
        {
            this.system = system;
        }

        private IRFCalibrator Calibrator
        {
            get { return system.Channel1.TransmisionReflection.RFCalibrator; }
        }

        private IApplication App
        {
            get { return system.Channel1.CurrentApplication; }
        }

        /// <summary>Sets up a SOLT-method cal of the port 1 to 2 path with the given type.</summary>
        private IRFCalibrator StartCal(MTEnum.CalType type)
        {
            IRFCalibrator cal = Calibrator;
            // A setting change still pending (one updating the frequency list) would restart the cal at its first standard.
            App.Commit();
            system.WaitForSweeps(1);
            cal.CalMethod = MTEnum.CalMethod.SOLT;
            cal.PortSelection = MTEnum.CalPort.Port12;
            cal.CalType = type;
            return cal;
        }

        /// <summary>Measures the thru standard on the only path of the instrument.</summary>
        private void MeasureThru(IRFCalibrator cal, PortTermination standard)
        {
            CalBench.Measure(system.Channel1, cal, standard, p => cal.MeasureTransmission(MTEnum.TransmissionPort.Matrix));
        }

        /// <summary>Completes the cal, shows S11 and S21 with the device connected and returns trace 2's raw and corrected S21.</summary>
        private void CompleteAndMeasureDevice(IRFCalibrator cal, out List<FloatComplex> raw, out List<FloatComplex> corrected)
        {
            cal.CalComplete = true;
            App.Commit();
            Assert.True(cal.CalStatus);
            SimulatedBench.Port1 = PortTermination.Device;
            App.TraceCollection.NumberOfDisplayTrace = 2;
            ((Trace)App.TraceCollection[1]).SetResponse(MTEnum.ResponseEnum.S21);
            App.Commit();
            system.WaitForSweeps();
            Trace trace2 = (Trace)App.TraceCollection[1];
            raw = new List<FloatComplex>(trace2.Response.DataBuffer);
            corrected = new List<FloatComplex>(trace2.InOutData);
        }

        /// <summary>Gives the fixture back its one S11 trace, sweeping raw with the device connected.</summary>
        private void Restore(IRFCalibrator cal)
        {
            SimulatedBench.Port1 = PortTermination.Device;
            ((Trace)App.TraceCollection[1]).SetResponse(MTEnum.ResponseEnum.S11);
            App.TraceCollection.NumberOfDisplayTrace = 1;
            cal.CalStatus = false;
            App.Commit();
        }

        [Fact]
        public void ThruResponseCalNormalizesS21ToTheMeasuredThru()
        {
            IRFCalibrator cal = StartCal(MTEnum.CalType.Response);
            try
            {
                // The device itself serves as the thru standard, so afterwards it reads S21 = 1.
                MeasureThru(cal, PortTermination.Device);
                Assert.True(cal.CompleteNeededMeasurement);
                List<FloatComplex> raw, corrected;
                CompleteAndMeasureDevice(cal, out raw, out corrected);
                for (int i = 0; i < raw.Count; i += 20)
                {
                    Assert.True(Math.Abs(raw[i].Real - 1) > 0.4, "raw S21 at point " + i + " is already 1");
                    Assert.Equal(1.0, corrected[i].Real, 4);
                    Assert.Equal(0.0, corrected[i].Imag, 4);
                }
            }
            finally
            {
                Restore(cal);
            }
        }

        [Fact]
        public void OnePathTwoPortCalGivesTheDevicesTransmission()
        {
            IRFCalibrator cal = StartCal(MTEnum.CalType.SOLT);
            CalBench.UseIdealKit(cal.SolxParams.PortConnectors[MTEnum.PortNumberEnum.Port1].Connector.ConnectorInfo);
            try
            {
                CalBench.Measure(system.Channel1, cal, PortTermination.Open, cal.MeasureOpen);
                CalBench.Measure(system.Channel1, cal, PortTermination.Short, cal.MeasureShort);
                CalBench.Measure(system.Channel1, cal, PortTermination.Load, cal.MeasureLoad);
                Assert.False(cal.CompleteNeededMeasurement);
                MeasureThru(cal, PortTermination.Thru);
                Assert.True(cal.CompleteNeededMeasurement);
                List<FloatComplex> raw, corrected;
                CompleteAndMeasureDevice(cal, out raw, out corrected);
                double[] f = App.LinearFrequencySweep.FrequencyList;
                Func<int, Complex> device = i => Complex.FromPolarCoordinates(0.5, -2 * Math.PI * f[i] * 0.1 / 3e8 / 0.7);
                for (int i = 0; i < raw.Count; i += 20)
                {
                    // The 6 dB attenuator on its 10 cm line, freed of port 1's source match.
                    Assert.Equal(device(i).Real, corrected[i].Real, 4);
                    Assert.Equal(device(i).Imaginary, corrected[i].Imag, 4);
                }
                int last = raw.Count - 1;
                Assert.True(Complex.Abs(new Complex(raw[last].Real, raw[last].Imag) - device(last)) > 1e-3, "raw S21 shows no source match");
            }
            finally
            {
                Restore(cal);
            }
        }
    }
}
