/*
 * Tests two start-up pieces and the first sweeps. A packed firmware version word is unpacked into
 * a dotted string with a phase letter. The object factory hands back the same system control for a
 * device id when it is asked again in a later minute. The second class shares the "System"
 * collection fixture and checks trace 1's formatted data after the started system's first sweeps.
 */
using System;
using System.Linq;
using System.Threading;
using ObneTec;
using VallaLio.Impl;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.SystemJobs
{
    /// <summary>
    /// The start: the firmware version read from the instrument and the session a device id gets.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void VesuviusVersionUnpacksFieldsAndPhaseLetter()
        {
            // Major 3, depth 2, minor 7, phase code 2 ('b'), release 300.
            uint packed = (3u << 24) | (2u << 20) | (7u << 16) | (2u << 14) | 300u;
            string version = null;

            // The string starts as null and is passed by ref, so the helper's result comes back
            // through it.
            HelperFunctions.ConvertVesuviusVersion(ref version, packed, true);

            Assert.Equal("3.2.7b300", version);
        }

        [Fact]
        public void ADeviceIdGetsItsSessionAgainInALaterMinute()
        {
            IObjectFactory factory = RootFactory.Instance.GetFactory("1.0");
            MTEnum.RENROTIXModel previousModel = factory.GetRENROTIXModel();
            factory.RENROTIXModel = MTEnum.RENROTIXModel.Vesuvius;
            ISystemControl first = factory.GetSystemControl(0u);
            ISystemControl later = first;
            try
            {
                // Sleeping to the next whole minute puts the second call in a later minute than
                // the first; at second 45 it sleeps 15 s, and at second 0 a full 60 s.
                Thread.Sleep(TimeSpan.FromSeconds(60 - DateTime.Now.Second));
                later = factory.GetSystemControl(0u);
                Assert.Same(first, later);
            }
            finally
            {
                factory.Shutdown(first.Key);
                factory.Shutdown(later.Key);
                // The previous model is put back only when it was a supported one.
                if (previousModel != MTEnum.RENROTIXModel.NotSupported)
                {
                    factory.RENROTIXModel = previousModel;
                }
            }
        }
    }

    /// <summary>
    /// The first sweeps of the started system, from the instrument to trace 1's formatted data.
    /// </summary>
    [Collection("System")]
    public class FirstSweepTests
    {
        private readonly VesuviusSystem system;

        public FirstSweepTests(VesuviusSystem system)
        {
            this.system = system;
        }

        [Fact]
        public void Trace1HoldsOneFormattedPointPerSweepPointVaryingWithFrequency()
        {
            system.WaitForSweeps();

            ITransmissionReflection tr = system.Channel1.TransmisionReflection;
            int points = tr.LinearFrequencySweep.Frequency.NumPoints;
            IFinalData data = tr.TraceCollection[(int)MTEnum.TraceEnum.Trace1].FinalData;
            // Take keeps only the first NumPoints values, so any spare room in RealValues is left
            // out of the checks.
            float[] values = data.RealValues.Take(data.NumPoints).ToArray();

            Assert.Equal(points, data.NumPoints);
            Assert.DoesNotContain(values, v => float.IsNaN(v) || float.IsInfinity(v));
            // More than half the points must be distinct; with 201 points that is at least 101
            // distinct values.
            Assert.True(values.Distinct().Count() > points / 2, "trace 1 does not vary with frequency");
        }
    }
}
