/*
 * Checks that channel 1's first trace turns the unprocessed sweep in its response buffer into what
 * each format, smoothing, group delay, reference plane, memory math, autoscale and marker shows,
 * by recomputing each result here from that buffer. Every test goes through Settle, which commits
 * the application and waits for sweeps, before it reads the buffer or the formatted lists, so the
 * data read was made under the settings just set. The tests share one started system through the
 * "System" collection, so Dispose puts the trace settings they change back to their defaults for
 * the next test. Small helpers turn a complex point into decibels and degrees and fold a phase
 * difference back into ±180 degrees.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using CenterSpace.NMath.Core;
using ObneTec;
using VallaLio.Impl;
using VallaLio.Impl.PostProcessing;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.PostProcessing
{
    /// <summary>Post-processing of channel 1's trace 1, each job checked against what it computes from the unprocessed data.</summary>
    [Collection("System")]
    public class TracePostProcessingTests : IDisposable
    {
        /// <summary>
        /// The shared started system that the "System" collection hands to each test instance.
        /// </summary>
        private readonly VesuviusSystem system;

        public TracePostProcessingTests(VesuviusSystem system)
        {
            this.system = system;
        }

        private IApplication App
        {
            get { return system.Channel1.CurrentApplication; }
        }

        private Trace Trace1
        {
            // Index 0 of the collection is trace 1; the cast to the concrete Trace throws
            // InvalidCastException if the collection holds another ITrace.
            get { return (Trace)App.TraceCollection[0]; }
        }

        private void Settle()
        {
            // Commit hands the changed settings over, and only then are sweeps awaited, so the
            // buffers read afterwards were filled under those settings.
            App.Commit();
            system.WaitForSweeps();
        }

        private List<FloatComplex> Sweep()
        {
            Settle();
            // The new list copies the points, so the snapshot stays fixed while later sweeps
            // refill the buffer.
            return new List<FloatComplex>(Trace1.Response.DataBuffer);
        }

        private List<float> Formatted(MTEnum.FinalDataEnum part)
        {
            // FinalData is indexed by the part wanted; the copy keeps the values from changing
            // under later sweeps.
            return new List<float>(Trace1.FinalData[part]);
        }

        private ObneTec.PostProcessing.IImpedanceTransformation Transformation
        {
            get { return system.Channel1.TransmisionReflection.ImpedanceTransformation; }
        }

        private FloatComplex Show(MTEnum.GraphTypeEnum format, int point)
        {
            // Sets the format, settles and returns that point of the unprocessed buffer, which the
            // caller then compares with the formatted lists.
            Trace1.GraphType = format;
            return Sweep()[point];
        }

        private static double Db(FloatComplex z)
        {
            // Magnitude in decibels: for |z| = 0.5 this gives 20·log10(0.5) ≈ -6.02; a zero point
            // gives negative infinity.
            return 20 * Math.Log10(Math.Sqrt(z.Real * z.Real + z.Imag * z.Imag));
        }

        private static double Degrees(FloatComplex z)
        {
            // Atan2 puts the angle in -180..180 degrees, with its sign taken from the imaginary
            // part.
            return Math.Atan2(z.Imag, z.Real) * 180 / Math.PI;
        }

        private static double Wrap(double degrees)
        {
            // Folds an angle into -180..180: 350 gives 350 - 360·Round(0.97) = -10, while 170
            // stays 170, so angles 360 apart compare as equal.
            return degrees - 360 * Math.Round(degrees / 360);
        }

        /// <summary>
        /// xUnit makes a new instance per test and disposes it afterwards, so these defaults are
        /// back in place before every following test on the shared system.
        /// </summary>
        public void Dispose()
        {
            Trace1.Smoothing.IsOn = false;
            Trace1.GroupDelay.SmoothingAperturePercentage = 1;
            Trace1.ViewTraceMode = MTEnum.ViewTraceEnum.Active;
            ((TraceMathOperation)Trace1.TraceMath).DataMemOperationType = MTEnum.MathOperationEnum.DIV;
            Trace1.GraphType = MTEnum.GraphTypeEnum.DB;
            App.ReferencePlane.ReferencePortCollection[MTEnum.PortNumberEnum.PORT1].Time = 0;
            Transformation.ImpedancePorts[MTEnum.PortNumberEnum.P1].Resistive = 50;
            // Without this commit the restored settings would not reach the channel before the
            // next test sweeps.
            App.Commit();
        }

        [Fact]
        public void LogMagAndPhaseFormatTheMeasuredData()
        {
            List<FloatComplex> raw = Sweep();
            List<float> logMag = Formatted(MTEnum.FinalDataEnum.LogMag);
            // Only every 20th point is checked.
            for (int i = 0; i < raw.Count; i += 20)
            {
                Assert.Equal(Db(raw[i]), logMag[i], 3);
            }

            Trace1.GraphType = MTEnum.GraphTypeEnum.Phase;
            raw = Sweep();
            List<float> phase = Formatted(MTEnum.FinalDataEnum.Phase);
            for (int i = 0; i < raw.Count; i += 20)
            {
                // The wrapped difference is compared with 0, so a formatted phase of 179 and a
                // computed -181 still match.
                Assert.Equal(0, Wrap(phase[i] - Degrees(raw[i])), 2);
            }
        }

        [Fact]
        public void SmoothingAveragesOverTheAperture()
        {
            List<FloatComplex> raw = Sweep();
            Trace1.Smoothing.Percentage = 10;
            Trace1.Smoothing.IsOn = true;
            Settle();
            // SmoothingPoints is read only after Settle, once the 10 percent aperture has been
            // turned into a point count; 21 points give half = 10.
            int half = Trace1.Smoothing.SmoothingPoints / 2;
            Assert.True(half >= 1);
            List<float> logMag = Formatted(MTEnum.FinalDataEnum.LogMag);
            // The window mid - half .. mid + half has to lie inside the sweep, which holds while
            // the aperture is below the whole sweep.
            int mid = raw.Count / 2;
            FloatComplex sum = new FloatComplex(0, 0);
            for (int k = mid - half; k <= mid + half; k++)
            {
                sum += raw[k];
            }
            // The complex points are averaged first and then put into decibels, so the smoothing
            // is expected on the complex data, not on the dB values; with half = 10 that is a mean
            // of 21 points.
            Assert.Equal(Db(sum / (2 * half + 1)), logMag[mid], 3);
            // Proves the trace is not flat around mid, so the check above could not pass with
            // smoothing left off.
            Assert.NotEqual(Db(raw[mid]), logMag[mid], 3);
        }

        [Fact]
        public void GroupDelayIsThePhaseSlopeOverTheAperture()
        {
            List<FloatComplex> raw = Sweep();
            double[] f = App.LinearFrequencySweep.FrequencyList;
            Trace1.GraphType = MTEnum.GraphTypeEnum.GroupDelay;
            Trace1.GroupDelay.SmoothingAperturePercentage = 10;
            Settle();
            List<float> delay = Formatted(MTEnum.FinalDataEnum.YData);
            int mid = raw.Count / 2, half = Trace1.GroupDelay.GroupDelayPoints / 2;
            double turn = 0;
            for (int k = mid - half; k < mid + half; k++)
            {
                // Summing the wrapped step differences unwraps the phase across the aperture, so a
                // jump from 179 to -179 counts as +2 degrees and not -358.
                turn += Wrap(Degrees(raw[k + 1]) - Degrees(raw[k]));
            }
            // Slope in turns per hertz; group delay is minus that slope: a fall of 36 degrees over
            // 1 MHz gives slope -1e-7 and a delay of 100 ns.
            double slope = turn / 360 / (f[mid + half] - f[mid - half]);
            // The delay has to lie within 0.1 percent of -slope.
            Assert.True(Math.Abs(delay[mid] + slope) < 1e-3 * Math.Abs(slope), delay[mid] + " vs " + (-slope));
        }

        [Fact]
        public void ReferencePlaneRotatesThePhaseByTheLineLength()
        {
            Trace1.GraphType = MTEnum.GraphTypeEnum.Phase;
            List<FloatComplex> raw = Sweep();
            double[] f = App.LinearFrequencySweep.FrequencyList;
            // A 50 ps plane, counted out and back, turns the phase by 360·f·2·t degrees: 36
            // degrees at 1 GHz.
            const double time = 50e-12;
            App.ReferencePlane.ReferencePortCollection[MTEnum.PortNumberEnum.PORT1].Time = time;
            Settle();
            List<float> phase = Formatted(MTEnum.FinalDataEnum.Phase);
            for (int i = 0; i < raw.Count; i += 40)
            {
                // The shown phase is the raw phase plus that rotation, so a positive time advances
                // it; checked at every 40th point to one decimal place.
                Assert.Equal(0, Wrap(phase[i] - Degrees(raw[i]) - 360 * f[i] * 2 * time), 1);
            }
        }

        [Fact]
        public void AutomaticExtensionRemovesTheLinearPhase()
        {
            Trace1.GraphType = MTEnum.GraphTypeEnum.Phase;
            List<FloatComplex> raw = Sweep();
            ObneTec.PostProcessing.IReferencePort port1 = App.ReferencePlane.ReferencePortCollection[MTEnum.PortNumberEnum.PORT1];
            // AutoFunc is called on port 1 itself and then committed; its result is read back
            // below through Distance.
            port1.AutoFunc();
            Settle();
            List<float> phase = Formatted(MTEnum.FinalDataEnum.Phase);
            double before = 0, after = 0;
            for (int i = 1; i < raw.Count; i++)
            {
                // Both sums add wrapped point-to-point steps, giving the total unwrapped phase
                // change across the sweep before and after the extension.
                before += Wrap(Degrees(raw[i]) - Degrees(raw[i - 1]));
                after += Wrap(phase[i] - phase[i - 1]);
            }
            // A found extension of 1 mm or less counts as none.
            Assert.True(Math.Abs(port1.Distance) > 1e-3, port1.Distance + " m");
            // What is left of the linear phase has to be under 0.1 percent of the change before.
            Assert.True(Math.Abs(after) < 1e-3 * Math.Abs(before), after + " of " + before + " degrees left");
        }

        [Fact]
        public void ImpedanceTransformationStaysOffWithoutThePermission()
        {
            // Nothing in the library grants AllowToBeTurnOn, so a request to apply the transformation is refused.
            Transformation.ImpedancePorts[MTEnum.PortNumberEnum.P1].Resistive = 25;
            Transformation.IsApply = true;
            // The property reads back false right after being set to true.
            Assert.False(Transformation.IsApply);
        }

        [Fact]
        public void MemoryMathUsesTheStoredSweep()
        {
            Settle();
            List<FloatComplex> stored = new List<FloatComplex>(Trace1.Response.DataBuffer);
            // The copy and the store follow the same settle, so stored stands for what the memory
            // trace holds.
            Trace1.StoreTraceToMemory();
            Settle();
            Assert.True(Trace1.MemoryTraceAvailable);

            // The reference plane turns the new data by 2*pi*f*2t against the stored sweep.
            const double time = 20e-12;
            App.ReferencePlane.ReferencePortCollection[MTEnum.PortNumberEnum.PORT1].Time = time;
            ((TraceMathOperation)Trace1.TraceMath).DataMemOperationType = MTEnum.MathOperationEnum.SUB;
            // DataMathMemory makes LogMag show data minus memory, with the operation chosen just
            // above.
            Trace1.ViewTraceMode = MTEnum.ViewTraceEnum.DataMathMemory;
            Settle();
            double[] f = App.LinearFrequencySweep.FrequencyList;
            List<float> difference = new List<float>(Trace1.FinalData[MTEnum.FinalDataEnum.LogMag]);
            for (int i = 0; i < stored.Count; i += 40)
            {
                // With data D = M·e^(jθ) and θ = 2π·f·2t, |D - M| = |M|·2|sin(θ/2)|; half is θ/2.
                // At 1 GHz and 20 ps half ≈ 0.1257 and 2|sin| ≈ 0.2507, so the difference lies
                // about 12.02 dB under the stored point.
                double half = Math.PI * f[i] * 2 * time;
                Assert.Equal(Db(stored[i]) + 20 * Math.Log10(2 * Math.Abs(Math.Sin(half))), difference[i], 2);
            }

            ((TraceMathOperation)Trace1.TraceMath).DataMemOperationType = MTEnum.MathOperationEnum.DIV;
            Settle();
            List<float> ratio = new List<float>(Trace1.FinalData[MTEnum.FinalDataEnum.LogMag]);
            for (int i = 0; i < stored.Count; i += 40)
            {
                // D / M = e^(jθ) has magnitude 1, so the ratio is 0 dB at every checked point
                // whatever the frequency.
                Assert.Equal(0, ratio[i], 3);
            }

            // The ratio stored to memory (the turn of the reference plane) divides the data back to the sweep stored first.
            App.TraceCollection[0].StoreDataMemMathToMemory();
            Settle();
            List<float> unturned = new List<float>(Trace1.FinalData[MTEnum.FinalDataEnum.LogMag]);
            for (int i = 0; i < stored.Count; i += 40)
            {
                // Memory now holds e^(jθ), so data divided by it gives back M, checked against the
                // first stored sweep to two decimals.
                Assert.Equal(Db(stored[i]), unturned[i], 2);
            }
        }

        [Fact]
        public void OtherFormatsGiveTheTextbookValuesOfTheMeasuredPoint()
        {
            // mid is taken from the buffer before any format changes.
            int mid = Trace1.Response.DataBuffer.Count / 2;
            FloatComplex s = Show(MTEnum.GraphTypeEnum.lin_mag, mid);
            double mag = Math.Sqrt(s.Real * s.Real + s.Imag * s.Imag);
            Assert.Equal(mag, Formatted(MTEnum.FinalDataEnum.YData)[mid], 5);

            s = Show(MTEnum.GraphTypeEnum.swr, mid);
            // VSWR = (1 + |Γ|)/(1 - |Γ|): |Γ| = 0.2 gives 1.5; it grows without bound as |Γ| nears
            // 1.
            Assert.Equal((1 + mag) / (1 - mag), Formatted(MTEnum.FinalDataEnum.dataA)[mid], 4);

            s = Show(MTEnum.GraphTypeEnum.ReImag, mid);
            Assert.Equal(s.Real, Formatted(MTEnum.FinalDataEnum.dataA)[mid], 5);
            Assert.Equal(s.Imag, Formatted(MTEnum.FinalDataEnum.dataB)[mid], 5);

            s = Show(MTEnum.GraphTypeEnum.Zreal_one_path, mid);
            // This format shows the point's own real and imaginary parts, in the RealUpper and
            // ImagLower lists.
            Assert.Equal(s.Real, Formatted(MTEnum.FinalDataEnum.RealUpper)[mid], 5);
            Assert.Equal(s.Imag, Formatted(MTEnum.FinalDataEnum.ImagLower)[mid], 5);

            // Z = Z0 (1 + S) / (1 - S) with the trace's Z0 of 50 ohm, as resistance and reactance; the Smith chart reads out the same.
            s = Show(MTEnum.GraphTypeEnum.Resistance_one_path, mid);
            // Multiplying (1 + S)/(1 - S) by the conjugate of 1 - S gives (1 - |S|² + 2j·Im S)/d,
            // so R = 50(1 - |S|²)/d and X = 100·Im S/d; S = 0.2j gives d = 1.04, R ≈ 46.15 Ω and X
            // ≈ 19.23 Ω.
            double d = (1 - s.Real) * (1 - s.Real) + s.Imag * s.Imag;
            double r = 50 * (1 - mag * mag) / d;
            double x = 100 * s.Imag / d;
            Assert.Equal(r, Formatted(MTEnum.FinalDataEnum.YData)[mid], 3);
            Assert.Equal(x, Formatted(MTEnum.FinalDataEnum.YData1)[mid], 3);

            Show(MTEnum.GraphTypeEnum.PolarB, mid);
            // GetFinalData(false) gives the Smith chart's data, which must hold the same
            // resistance and reactance as the Resistance_one_path format.
            IFinalData smith = Trace1.GetFinalData(false);
            Assert.Equal(r, smith.RealValues[mid], 3);
            Assert.Equal(x, smith.ImagValue[mid], 3);
        }

        [Fact]
        public void FormatsSetUnderTheCallersNamesConvertTheMeasuredData()
        {
            ITrace trace = App.TraceCollection[0];
            int mid = trace.FinalData.NumPoints / 2;
            FloatComplex z = default(FloatComplex);
            float upper = 0, lower = 0;
            // What the trace shows is cleared as the format is set, so what it shows as the sweeps end is that format's
            // conversion of the data it converts (a format left unconverted kept the previous format's values).
            Action<MTEnum.GraphTypeEnum> show = format =>
            {
                trace.GraphType = format;
                trace.FinalData.RealValues[mid] = trace.FinalData.ImagValue[mid] = float.NaN;
                App.Commit();
                // z, upper and lower are set only in this callback, and the NaN written above
                // keeps a value left unconverted from passing.
                system.WaitForSweeps(2, () =>
                {
                    z = trace.InOutDataAfterMFGC[mid];
                    upper = trace.FinalData.RealValues[mid];
                    lower = trace.FinalData.ImagValue[mid];
                });
            };

            show(MTEnum.GraphTypeEnum.LinearMag);
            // The linear magnitude is kept to check the VSWR of the next format.
            float mag = upper;
            Assert.Equal(Math.Sqrt(z.Real * z.Real + z.Imag * z.Imag), mag, 5);
            show(MTEnum.GraphTypeEnum.VSWR);
            Assert.Equal((1 + mag) / (1 - mag), upper, 4);
            show(MTEnum.GraphTypeEnum.Real);
            Assert.Equal(z.Real, upper, 5);
            show(MTEnum.GraphTypeEnum.Imaginary);
            Assert.Equal(z.Imag, upper, 5);
            show(MTEnum.GraphTypeEnum.Smith);
            // Smith shows the processed point's real part in the upper list and its imaginary part
            // in the lower one.
            Assert.Equal(z.Real, upper, 5);
            Assert.Equal(z.Imag, lower, 5);
        }

        [Fact]
        public void AutoscaleFitsTheTraceIntoTheGraph()
        {
            // Single-part formats are kept in the real (upper) list, group delay scaled by its own worker; the second
            // part of a two-part format (ReImag's imaginary part) in the imaginary (lower) list, scaled on the lower axis.
            ITrace trace = App.TraceCollection[0];
            IScaling scale = trace.Scaling;
            Action<string, List<float>, float, int, float> fits = (part, shown, reference, line, resolution) =>
            {
                float bottom = reference - line * resolution;
                float top = bottom + system.Channel1.NumberOfDivision * resolution;
                Assert.True(bottom <= shown.Min() && shown.Max() <= top && shown.Max() - shown.Min() > 0.25f * (top - bottom),
                    part + ": " + shown.Min() + ".." + shown.Max() + " shown on " + bottom + ".." + top);
            };
            foreach (MTEnum.GraphTypeEnum format in new[] { MTEnum.GraphTypeEnum.Phase, MTEnum.GraphTypeEnum.GroupDelay, MTEnum.GraphTypeEnum.Imaginary, MTEnum.GraphTypeEnum.ReImag })
            {
                trace.GraphType = format;
                Settle();
                // The scale is saved before autoscaling so the finally block can put it back for
                // the next format and test.
                float resolution = scale.Resolution, reference = scale.ReferenceValue;
                float lowerResolution = scale.LowerResolution, lowerReference = scale.LowerReferenceValue;
                int line = scale.ReferenceLine, lowerLine = scale.LowerReferenceLine;
                try
                {
                    scale.Autoscale();
                    fits(format + " upper", trace.FinalData.RealValues, scale.ReferenceValue, scale.ReferenceLine, scale.Resolution);
                    // Only ReImag has a second part, so only it is checked on the lower axis.
                    if (format == MTEnum.GraphTypeEnum.ReImag)
                    {
                        fits(format + " lower", trace.FinalData.ImagValue, scale.LowerReferenceValue, scale.LowerReferenceLine, scale.LowerResolution);
                    }
                }
                finally
                {
                    scale.ReferenceLine = line;
                    scale.Resolution = resolution;
                    scale.ReferenceValue = reference;
                    scale.LowerReferenceLine = lowerLine;
                    scale.LowerResolution = lowerResolution;
                    scale.LowerReferenceValue = lowerReference;
                }
            }
        }

        [Fact]
        public void AutoscaleFitsTheTraceIntoTheGraphUnderACommaDecimalCulture()
        {
            // The reference is rounded through a number string; a caller in a culture writing 1,24 must get the same fit.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes the decimal separator as a comma.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The whole autoscale test runs again under this culture, and the finally block
                // puts the caller's culture back.
                AutoscaleFitsTheTraceIntoTheGraph();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MarkerReadsTheValueTheTraceShows()
        {
            ITrace trace = App.TraceCollection[0];
            IMarker marker = trace.MarkerCollection[MTEnum.MarkerEnum.Marker1];
            int mid = trace.FinalData.NumPoints / 2;
            // The marker's state is kept so the finally block can put it back.
            bool wasOn = marker.IsOn;
            marker.IsOn = true;
            marker.MarkerDataPointValue = mid;
            // Group delay is the real part of the processed point, the imaginary and real formats its parts.
            Dictionary<MTEnum.GraphTypeEnum, Func<FloatComplex, float>> formats = new Dictionary<MTEnum.GraphTypeEnum, Func<FloatComplex, float>>
            {
                { MTEnum.GraphTypeEnum.GroupDelay, z => z.Real },
                { MTEnum.GraphTypeEnum.Imaginary, z => z.Imag },
                { MTEnum.GraphTypeEnum.Real, z => z.Real }
            };
            try
            {
                foreach (KeyValuePair<MTEnum.GraphTypeEnum, Func<FloatComplex, float>> format in formats)
                {
                    trace.GraphType = format.Key;
                    App.Commit();
                    float value = 0, shown = 0, read = 0;
                    system.WaitForSweeps(2, () =>
                    {
                        value = format.Value(trace.InOutDataAfterMFGC[mid]);
                        shown = trace.FinalData.RealValues[mid];
                        read = marker.UpperMarkerValue;
                    });
                    // The tolerance is relative, so a value of exactly 0 has to be shown and read
                    // as exactly 0.
                    Assert.True(Math.Abs(shown - value) <= 1e-5 * Math.Abs(value) && Math.Abs(read - value) <= 1e-5 * Math.Abs(value),
                        format.Key + ": " + value + " shown as " + shown + ", marker reads " + read);
                }
            }
            finally
            {
                marker.IsOn = wasOn;
            }
        }
    }
}
