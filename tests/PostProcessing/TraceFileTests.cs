/*
 * Tests that save channel 1's traces to a temporary file, as an XML data file or a text export,
 * then read the file back and compare it with the trace's data or recall it into memory. Each
 * instance gets its own file path. Dispose deletes the file and resets trace 1 to S11, LogMag and
 * the active view, then commits, leaving the shared system in a known state. SavedPoints parses
 * the XML data file. ExportTraces puts several traces on S11 in chosen formats, saves under the
 * post-processing lock and parses the text rows. The export checks derive each format's value from
 * the raw S11 point: log and linear magnitude, phase, VSWR, impedance and admittance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CenterSpace.NMath.Core;
using ObneTec;
using VallaLio.Impl;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.PostProcessing
{
    /// <summary>Channel 1's trace 1 saved to a data file and recalled from it into memory.</summary>
    [Collection("System")]
    public class TraceFileTests : IDisposable
    {
        /// <summary>
        /// The collection fixture shared with the other tests.
        /// </summary>
        private readonly VesuviusSystem system;

        /// <summary>
        /// "N" formats the Guid as 32 hex digits with no hyphens, so parallel or repeated runs
        /// never share a file. The file is not created here.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "TraceFileTests-" + Guid.NewGuid().ToString("N") + ".xml");

        public TraceFileTests(VesuviusSystem system)
        {
            this.system = system;
        }

        private IApplication App
        {
            // Read on each use, so it always returns the channel's current application.
            get { return system.Channel1.CurrentApplication; }
        }

        private Trace Trace1
        {
            get { return (Trace)App.TraceCollection[0]; }
        }

        /// <summary>The ';'-separated fields of each saved point: stimulus in GHz, then the values.</summary>
        private List<string[]> SavedPoints()
        {
            // Each child of Values holds one point as ';'-separated text. Both the NumPoints
            // attribute and the element count must equal the trace's point count.
            XElement dataFile = XDocument.Load(file).Root;
            List<string[]> points = dataFile.Element("Values").Elements().Select(e => e.Value.Split(';')).ToList();
            Assert.Equal(Trace1.NumPoints.ToString(), (string)dataFile.Attribute("NumPoints"));
            Assert.Equal(Trace1.NumPoints, points.Count);
            return points;
        }

        /// <summary>
        /// Runs after each test. File.Delete does not throw when the file was never written.
        /// </summary>
        public void Dispose()
        {
            File.Delete(file);
            App.TraceCollection[0].SetResponse(MTEnum.ResponseEnum.S11);
            Trace1.GraphType = MTEnum.GraphTypeEnum.LogMag;
            Trace1.ViewTraceMode = MTEnum.ViewTraceEnum.Active;
            App.Commit();
        }

        [Theory]
        [InlineData(MTEnum.GraphTypeEnum.LogMag)]
        [InlineData(MTEnum.GraphTypeEnum.Phase)]
        public void FormattedDataRecallsIntoMemory(MTEnum.GraphTypeEnum format)
        {
            ITrace trace = App.TraceCollection[0];
            trace.GraphType = format;
            // An IF bandwidth of 1000 is what makes the header read 1KHZ below.
            App.IFBWVal = 1000;
            App.Commit();
            system.WaitForSweeps();
            // The shown values are copied before the save, so the comparison uses the data of the
            // same sweep.
            List<float> shown = new List<float>(Trace1.FinalData[MTEnum.FinalDataEnum.RealEnum]);
            Trace1.SaveTraceFormattedData(file, MTEnum.TXTformat.TXT_IS_tsv_FORMAT, false);
            List<string[]> points = SavedPoints();
            // The first field is the stimulus in GHz, so the frequency in Hz is divided by 1e9.
            Assert.Equal(App.LinearFrequencySweep.FrequencyList[1] / 1e9, double.Parse(points[1][0]), 6);
            string header = File.ReadAllText(file);
            Assert.Contains("<!--TR.MEASUREMENT-->", header);
            Assert.Contains("<!--IF.BANDWIDTH: 1KHZ-->", header);
            Assert.Contains("<!--PARAMETER:S11-->", header);

            // After the recall, the memory values must equal the saved text exactly, while the
            // saved text need only be within 1e-4 of the shown data.
            Trace1.RecallFormattedData(file, true);
            Assert.True(Trace1.MemoryTraceAvailable);
            for (int i = 0; i < points.Count; i++)
            {
                float saved = float.Parse(points[i][1]);
                Assert.Equal((double)shown[i], saved, 1e-4);
                Assert.Equal(saved, Trace1.MemoryData.RealValues[i]);
            }
        }

        /// <summary>
        /// Shows S11 on a trace in each format given, saves the text export with save (under the processing lock, with
        /// S11 and each trace's shown values at that moment, upper as real and lower as imaginary part) and gives back
        /// the rows after the '!' header and the column names, split at separator: each point's number, then each
        /// trace's frequency and values.
        /// </summary>
        private List<string[]> ExportTraces(MTEnum.GraphTypeEnum[] formats, Action save, char separator, out List<FloatComplex> s11, out List<FloatComplex>[] shown)
        {
            ITraceCollection traces = App.TraceCollection;
            // More displayed traces make traces[k] valid for each format given.
            traces.NumberOfDisplayTrace = formats.Length;
            try
            {
                for (int k = 0; k < formats.Length; k++)
                {
                    traces[k].SetResponse(MTEnum.ResponseEnum.S11);
                    traces[k].GraphType = formats[k];
                }
                App.Commit();
                system.WaitForSweeps();
                system.WaitForSweeps();
                // The save and both copies run under the same lock, so the file and s11 and shown
                // come from the same data.
                lock (App.AppAccessPoint.PostProcessingParam.SynchObject)
                {
                    save();
                    s11 = new List<FloatComplex>(traces[0].InOutData);
                    // The upper value of each point becomes the real part and the lower value the
                    // imaginary part. Zip stops at the shorter list.
                    shown = Enumerable.Range(0, formats.Length).Select(k => traces[k].FinalData.RealValues.Zip(traces[k].FinalData.ImagValue, (re, im) => new FloatComplex(re, im)).ToList()).ToArray();
                }
            }
            finally
            {
                // Back to one displayed trace, with traces 1 and up on LogMag. Trace 0 is reset by
                // Dispose.
                traces.NumberOfDisplayTrace = 1;
                for (int k = 1; k < formats.Length; k++)
                {
                    traces[k].GraphType = MTEnum.GraphTypeEnum.LogMag;
                }
            }
            // Empty lines and '!' header lines are dropped, and Skip(1) drops the column-name
            // line.
            return File.ReadAllLines(file).Where(l => l.Length > 0 && l[0] != '!').Skip(1).Select(l => l.Split(separator)).ToList();
        }

        [Theory]
        [InlineData(MTEnum.TXTformat.CSV, ',')]
        [InlineData(MTEnum.TXTformat.TAB, '\t')]
        public void TextExportHoldsEachTracesValuesAtEachFrequency(MTEnum.TXTformat format, char separator)
        {
            // Columns: 0 is the point number, then each trace's frequency and value, so LogMag is
            // at 2, Phase at 4, LinearMag at 6 and ReImag's real and imaginary parts at 8 and 9,
            // ten in all. Column 7 is the fourth trace's frequency. For z = 0.3 + 0.4i the
            // magnitude is 0.5, the log magnitude is -6.021 dB and the phase is 53.13 degrees.
            MTEnum.GraphTypeEnum[] formats = { MTEnum.GraphTypeEnum.LogMag, MTEnum.GraphTypeEnum.Phase, MTEnum.GraphTypeEnum.LinearMag, MTEnum.GraphTypeEnum.ReImag };
            List<FloatComplex> s11;
            List<FloatComplex>[] shown;
            List<string[]> rows = ExportTraces(formats, () => App.SaveTXTFile(file, format), separator, out s11, out shown);
            Assert.Equal(s11.Count, rows.Count);
            for (int i = 0; i < rows.Count; i++)
            {
                FloatComplex z = s11[i];
                double magnitude = Math.Sqrt(z.Real * z.Real + z.Imag * z.Imag);
                Assert.Equal(10, rows[i].Length);
                Assert.Equal(App.LinearFrequencySweep.FrequencyList[i] / 1e9, double.Parse(rows[i][7]), 1e-9);
                Assert.Equal(20 * Math.Log10(magnitude), double.Parse(rows[i][2]), 1e-3);
                Assert.Equal(Math.Atan2(z.Imag, z.Real) * 180 / Math.PI, double.Parse(rows[i][4]), 1e-3);
                Assert.Equal(magnitude, double.Parse(rows[i][6]), 1e-6);
                Assert.Equal(z.Real, double.Parse(rows[i][8]), 1e-6);
                Assert.Equal(z.Imag, double.Parse(rows[i][9]), 1e-6);
            }
        }

        [Fact]
        public void TextExportHoldsTheOtherFormatsAndTheIFBandwidth()
        {
            MTEnum.GraphTypeEnum[] formats = { MTEnum.GraphTypeEnum.VSWR, MTEnum.GraphTypeEnum.Imaginary, MTEnum.GraphTypeEnum.GroupDelay, MTEnum.GraphTypeEnum.Smith };
            double ifbw = App.IFBWVal;
            // The IF bandwidth is restored and committed in finally.
            App.IFBWVal = 3000;
            try
            {
                List<FloatComplex> s11;
                List<FloatComplex>[] shown;
                List<string[]> rows = ExportTraces(formats, () => App.SaveTXTFile(file, false), ',', out s11, out shown);
                string[] lines = File.ReadAllLines(file);
                // The whole header line must read exactly this, matching 3000 Hz.
                Assert.Contains("!IF.BANDWIDTH: 3KHZ", lines);
                Assert.DoesNotContain(lines, l => l.Contains("NO.DISPLAY.TYPE"));
                Assert.Equal(s11.Count, rows.Count);
                for (int i = 0; i < rows.Count; i++)
                {
                    FloatComplex z = s11[i];
                    double magnitude = Math.Sqrt(z.Real * z.Real + z.Imag * z.Imag);
                    double d = (1 - z.Real) * (1 - z.Real) + z.Imag * z.Imag;
                    Assert.Equal(10, rows[i].Length);
                    Assert.Equal(App.LinearFrequencySweep.FrequencyList[i] / 1e9, double.Parse(rows[i][7]), 1e-9);
                    // VSWR is (1 + |S|) / (1 - |S|), so |S| = 0.5 gives 3.
                    Assert.Equal((1 + magnitude) / (1 - magnitude), double.Parse(rows[i][2]), 1e-4);
                    Assert.Equal(z.Imag, double.Parse(rows[i][4]), 1e-6);
                    // Group delay has no single-point formula here, so it is compared with the
                    // shown value, with a tolerance of 1e-5 relative to it.
                    Assert.Equal(shown[2][i].Real, double.Parse(rows[i][6]), Math.Abs(shown[2][i].Real) * 1e-5);
                    // The Smith chart as resistance and reactance, Z = Z0 (1 + S) / (1 - S) with the trace's Z0 of 50 ohm.
                    Assert.Equal(50 * (1 - magnitude * magnitude) / d, double.Parse(rows[i][8]), 1e-3);
                    // For S = 0.3 + 0.4i, d = 0.49 + 0.16 = 0.65, R = 50 * 0.75 / 0.65 = 57.69 and
                    // X = 100 * 0.4 / 0.65 = 61.54.
                    Assert.Equal(100 * z.Imag / d, double.Parse(rows[i][9]), 1e-3);
                }

                // Linear and log magnitude each with phase, and the admittance and impedance Smith charts, as tab-separated text.
                formats = new[] { MTEnum.GraphTypeEnum.LinearMagPhase, MTEnum.GraphTypeEnum.DBPhase, MTEnum.GraphTypeEnum.SmithY, MTEnum.GraphTypeEnum.SmithZ };
                rows = ExportTraces(formats, () => App.SaveTXTFile(file, true), '\t', out s11, out shown);
                Assert.Equal(s11.Count, rows.Count);
                for (int i = 0; i < rows.Count; i++)
                {
                    FloatComplex z = s11[i];
                    double magnitude = Math.Sqrt(z.Real * z.Real + z.Imag * z.Imag);
                    double phase = Math.Atan2(z.Imag, z.Real) * 180 / Math.PI;
                    double d = (1 - z.Real) * (1 - z.Real) + z.Imag * z.Imag;
                    double r = 50 * (1 - magnitude * magnitude) / d, x = 100 * z.Imag / d;
                    // Thirteen columns: the number, then freq, mag and phase; freq, dB and phase;
                    // freq, G and B; freq, R and X.
                    Assert.Equal(13, rows[i].Length);
                    Assert.Equal(magnitude, double.Parse(rows[i][2]), 1e-6);
                    Assert.Equal(phase, double.Parse(rows[i][3]), 1e-3);
                    Assert.Equal(20 * Math.Log10(magnitude), double.Parse(rows[i][5]), 1e-3);
                    Assert.Equal(phase, double.Parse(rows[i][6]), 1e-3);
                    // What the traces show is what they export.
                    Assert.Equal(shown[0][i].Real, double.Parse(rows[i][2]), 1e-6);
                    Assert.Equal(shown[1][i].Real, double.Parse(rows[i][5]), 1e-3);
                    Assert.Equal(shown[1][i].Imag, double.Parse(rows[i][6]), 1e-3);
                    // Conductance and susceptance, Y = 1 / Z, then resistance and reactance.
                    Assert.Equal(r / (r * r + x * x), double.Parse(rows[i][8]), 1e-6);
                    // With r = 57.69 and x = 61.54, r squared plus x squared is about 7115, so G
                    // is about 0.008108 and B about -0.008649.
                    Assert.Equal(-x / (r * r + x * x), double.Parse(rows[i][9]), 1e-6);
                    Assert.Equal(r, double.Parse(rows[i][11]), 1e-3);
                    Assert.Equal(x, double.Parse(rows[i][12]), 1e-3);
                }
            }
            finally
            {
                App.IFBWVal = ifbw;
                App.Commit();
            }
        }

        [Fact]
        public void LinearAndLogPolarTracesTheirMarkersAndTextExportHoldMagnitudeAndPhase()
        {
            IPolarSetup polar = system.Channel1.PolarSetup;
            IMarker[] markers = { App.TraceCollection[0].MarkerCollection[MTEnum.MarkerEnum.Marker1], App.TraceCollection[1].MarkerCollection[MTEnum.MarkerEnum.Marker1] };
            // In Polar_Deg the phase comes from the data, so it can be checked against atan2 of
            // S11.
            polar.ChartType = MTEnum.PolarChartMode.Polar_Deg;
            try
            {
                MTEnum.GraphTypeEnum[] formats = { MTEnum.GraphTypeEnum.lin_polar_lin, MTEnum.GraphTypeEnum.POLAR_LOG_PHASE };
                float[,] read = new float[2, 2];
                List<FloatComplex> s11;
                List<FloatComplex>[] shown;
                List<string[]> rows = ExportTraces(formats, () =>
                {
                    // The markers are read inside the save callback, so under the same lock and on
                    // the same data as the file.
                    App.SaveTXTFile(file, true);
                    for (int k = 0; k < 2; k++)
                    {
                        markers[k].IsOn = true;
                        markers[k].MarkerDataPointValue = 10;
                        read[k, 0] = markers[k].UpperMarkerValue;
                        read[k, 1] = markers[k].LowerMarkerValue;
                    }
                }, '\t', out s11, out shown);
                Assert.Contains(File.ReadAllLines(file), l => l.StartsWith("!GRAPH:") && l.Contains("POLAR.LIN.PHASE") && l.Contains("POLAR.LOG.PHASE"));
                Assert.Equal(s11.Count, rows.Count);
                for (int i = 0; i < rows.Count; i++)
                {
                    FloatComplex z = s11[i];
                    double magnitude = Math.Sqrt(z.Real * z.Real + z.Imag * z.Imag);
                    double phase = Math.Atan2(z.Imag, z.Real) * 180 / Math.PI;
                    double[] wanted = { magnitude, phase, 20 * Math.Log10(magnitude), phase };
                    Assert.Equal(7, rows[i].Length);
                    for (int k = 0; k < 4; k++)
                    {
                        // Index 2 + k + k / 2 maps k = 0, 1, 2, 3 to columns 2, 3, 5, 6, skipping
                        // the second trace's frequency at column 4. Even k is the magnitude (real
                        // part of shown) and odd k the phase (imaginary part).
                        Assert.Equal(wanted[k], double.Parse(rows[i][2 + k + k / 2]), 1e-3);
                        Assert.Equal(wanted[k], k % 2 == 0 ? shown[k / 2][i].Real : shown[k / 2][i].Imag, 1e-3);
                        // Both markers were placed at point 10, so only that row is compared with
                        // their readings.
                        if (i == 10)
                        {
                            Assert.Equal(wanted[k], read[k / 2, k % 2], 1e-3);
                        }
                    }
                }

                // In the other chart modes the angles spread evenly from the start angle to the stop angle.
                polar.ChartType = MTEnum.PolarChartMode.DataPoints;
                polar.StartAngle = -90;
                polar.StopAngle = 90;
                rows = ExportTraces(formats, () => App.SaveTXTFile(file, true), '\t', out s11, out shown);
                for (int i = 0; i < rows.Count; i++)
                {
                    // For 201 rows, row 100 gives -90 + 180 * 100 / 200 = 0 degrees.
                    Assert.Equal(-90 + 180.0 * i / (rows.Count - 1), double.Parse(rows[i][3]), 1e-3);
                    Assert.Equal(-90 + 180.0 * i / (rows.Count - 1), shown[1][i].Imag, 1e-3);
                }
            }
            finally
            {
                // Back to DataPoints with 0 to 360 degrees, and the second trace's marker off.
                polar.ChartType = MTEnum.PolarChartMode.DataPoints;
                polar.StartAngle = 0;
                polar.StopAngle = 360;
                markers[1].IsOn = false;
            }
        }

        [Fact]
        public void SavingIntoAFolderThatDoesNotExistThrows()
        {
            // A fresh Guid names a folder that is never created. ThrowsAny also accepts subclasses
            // of IOException such as DirectoryNotFoundException.
            string missing = Path.Combine(Path.GetTempPath(), "TraceFileTests-" + Guid.NewGuid().ToString("N"), "trace.xml");
            ITrace trace = App.TraceCollection[0];
            Assert.ThrowsAny<IOException>(() => trace.SaveTraceFormattedData(missing, MTEnum.TXTformat.TXT_IS_tsv_FORMAT, false));
            Assert.ThrowsAny<IOException>(() => trace.SaveTraceUnFormattedData(missing, false, false));
        }

        [Fact]
        public void RecallingAFileThatDoesNotExistThrows()
        {
            ITrace trace = App.TraceCollection[0];
            // This instance's file has not been written in this test, so both recalls must fail
            // with an IOException or a subclass.
            Assert.ThrowsAny<IOException>(() => trace.RecallFormattedData(file, true));
            Assert.ThrowsAny<IOException>(() => trace.RecallUnformattedData(file, true));
        }

        [Fact]
        public void UnformattedDataRecallsIntoMemory()
        {
            // The user-defined response with numerator B2 is what the header reports as B2/A1
            // PORT1. Dispose sets S11 back.
            App.TraceCollection[0].UserDefine.Numerator = MTEnum.ParamDefEnum.B2;
            App.TraceCollection[0].SetResponse(MTEnum.ResponseEnum.UserDefine);
            App.Commit();
            system.WaitForSweeps();
            // The raw complex data is copied before saving, and its real and imaginary parts are
            // columns 1 and 2 of each saved point.
            List<FloatComplex> measured = new List<FloatComplex>(Trace1.Response.DataBuffer);
            Trace1.SaveTraceUnFormattedData(file, MTEnum.TXTformat.TXT_IS_csv_FORMAT, false);
            List<string[]> points = SavedPoints();
            Assert.Contains("<!--PARAMETER:B2/A1 PORT1-->", File.ReadAllText(file));

            Trace1.RecallUnformattedData(file, true);
            Assert.True(Trace1.MemoryTraceAvailable);
            for (int i = 0; i < points.Count; i++)
            {
                FloatComplex saved = new FloatComplex(float.Parse(points[i][1]), float.Parse(points[i][2]));
                Assert.Equal((double)measured[i].Real, saved.Real, 1e-6);
                Assert.Equal((double)measured[i].Imag, saved.Imag, 1e-6);
                // Recall must place the saved values in the raw memory buffer exactly.
                Assert.Equal(saved, Trace1.MemoryRawBuf[i]);
            }
            App.SaveTXTFile(file, MTEnum.TXTformat.TAB);
            Assert.Contains("B2/A1", File.ReadAllLines(file).First(line => line.StartsWith("!PARAMETER:")));
            // With no denominator, the parameter line must read B2/1.
            App.TraceCollection[0].UserDefine.Denominator = MTEnum.ParamDefEnum.Nothing;
            App.Commit();
            system.WaitForSweeps();
            App.SaveTXTFile(file, MTEnum.TXTformat.TAB);
            // The denominator is set back after the file is written, and the assert reads the file
            // saved before that.
            App.TraceCollection[0].UserDefine.Denominator = MTEnum.ParamDefEnum.A1;
            Assert.Contains("B2/1", File.ReadAllLines(file).First(line => line.StartsWith("!PARAMETER:")));
        }
    }
}
