/*
 * Moves channel 1 away from its defaults (a 100 MHz to 1 GHz span, 51 points, a 100 Hz IF
 * bandwidth, phase format with unwrapping) and lets it sweep. It then presets the system and
 * checks that every changed setting is back at its default, including the IF bandwidth held by the
 * DSP channel. Last, it checks that the trace still formats new data by comparing sampled
 * log-magnitude points with the raw buffer. Changes reach the instrument only at Commit, and each
 * Commit is followed by a wait for sweeps, so the data read belongs to the setup after the preset.
 */
using System;
using System.Collections.Generic;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.Sweep;
using VallaLio.Impl;
using VallaLio.Impl.PostProcessing;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// Preset: the instrument goes back to its default setup and keeps sweeping.
    /// </summary>
    [Collection("System")]
    public class PresetTests
    {
        private readonly VesuviusSystem system;

        public PresetTests(VesuviusSystem system)
        {
            this.system = system;
        }

        [Fact]
        public void PresetRestoresTheDefaultSetupAndChannel1Sweeps()
        {
            IApplication app = system.Channel1.CurrentApplication;
            IFrequencySweep sweep = app.LinearFrequencySweep.Frequency;
            Trace trace = (Trace)app.TraceCollection[0];
            SystemConfiguration config = (SystemConfiguration)system.System.Configuration;
            sweep.StartFreq = 100e6;
            sweep.StopFreq = 1e9;
            sweep.NumPoints = 51;
            app.IFBWVal = 100.0;
            trace.GraphType = MTEnum.GraphTypeEnum.Phase;
            trace.Scaling.PhaseUnWrappingMode = true;
            app.Commit();
            system.WaitForSweeps();

            // Preset leaves the defaults the other tests start from (201 points, full span).
            system.System.Preset();
            app.Commit();
            system.WaitForSweeps();

            Assert.Equal(201, sweep.NumPoints);
            Assert.Equal(config.GetLowSrcFreq(), sweep.StartFreq);
            Assert.Equal(config.GetHighSrcFreq(), sweep.StopFreq);
            Assert.Equal(1000.0, app.IFBWVal);
            // The DSP channel stores the IF bandwidth as an unsigned integer, so 1000u shows the
            // default reached the hardware layer and not only the application property.
            Assert.Equal(1000u, ((AC_Ham.ChannelConfig)((SystemControl)system.System).HamClass.DspChannelCollection.GetChannel(0).Config).Measurement.IFBW);
            Assert.Equal(MTEnum.GraphTypeEnum.DB, trace.GraphType);
            Assert.False(trace.Scaling.PhaseUnWrappingMode, "phase unwrapping");
            // Trace 4, whose markers no test turns on: preset turns every marker off.
            Assert.False(app.TraceCollection[3].MarkerCollection.DeltaRefMarker.IsOn, "delta reference marker");
            Assert.Equal(MTEnum.LineType.Coax, ((RFCalibrator)system.Channel1.TransmisionReflection.RFCalibrator).LineType);
            // The trace's processing chain still formats each new sweep.
            List<FloatComplex> raw = new List<FloatComplex>(trace.Response.DataBuffer);
            List<float> logMag = new List<float>(trace.FinalData[MTEnum.FinalDataEnum.LogMag]);
            Assert.Equal(201, raw.Count);
            for (int i = 0; i < raw.Count; i += 50)
            {
                // Log magnitude is 10·log10(re²+im²). Stepping by 50 samples indices 0, 50, 100,
                // 150 and 200 of the 201 points, compared to three decimal places.
                Assert.Equal(10 * Math.Log10(raw[i].Real * raw[i].Real + raw[i].Imag * raw[i].Imag), logMag[i], 3);
            }
        }
    }
}
