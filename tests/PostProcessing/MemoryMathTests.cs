using System;
using System.Collections.Generic;
using CenterSpace.NMath.Core;
using ObneTec;
using VallaLio.Impl;
using VallaLio.Impl.PostProcessing;
using Xunit;
using MTEnum = ObneTec.MTEnum;

namespace VallaLio.Tests.PostProcessing
{
    /// <summary>Channel 1's trace 1 stored to memory, then shown as data-memory and data/memory.</summary>
    [Collection("System")]
    public class MemoryMathTests : IDisposable
    {
        private readonly VesuviusSystem system;

        public MemoryMathTests(VesuviusSystem system)
        {
            this.system = system;
        }

        private IApplication App
        {
            get { return system.Channel1.CurrentApplication; }
        }

        private Trace Trace1
        {
            get { return (Trace)App.TraceCollection[0]; }
        }

        private TraceMathOperation MemoryMath
        {
            get { return (TraceMathOperation)Trace1.TraceMath; }
        }

        private ObneTec.PostProcessing.IReferencePort Port1
        {
            get { return ((ReferencePlane)App.ReferencePlane).ReferencePortCollection[MTEnum.PortNumberEnum.PORT1]; }
        }

        private void Settle()
        {
            App.Commit();
            system.WaitForSweeps();
        }

        private static double Db(FloatComplex z)
        {
            return 20 * Math.Log10(Math.Sqrt(z.Real * z.Real + z.Imag * z.Imag));
        }

        public void Dispose()
        {
            Trace1.ViewTraceMode = MTEnum.ViewTraceEnum.Active;
            MemoryMath.DataMemOperationType = MTEnum.MathOperationEnum.DIV;
            Port1.Time = 0;
            App.Commit();
        }

        [Fact]
        public void MemoryMathUsesTheStoredSweep()
        {
            Settle();
            List<FloatComplex> stored = new List<FloatComplex>(Trace1.Response.DataBuffer);
            Trace1.StoreTraceToMemory();
            Settle();
            Assert.True(Trace1.MemoryTraceAvailable);

            // The reference plane turns the new data by 2*pi*f*2t against the stored sweep.
            const double time = 20e-12;
            Port1.Time = time;
            MemoryMath.DataMemOperationType = MTEnum.MathOperationEnum.SUB;
            Trace1.ViewTraceMode = MTEnum.ViewTraceEnum.DataMathMemory;
            Settle();
            double[] f = App.LinearFrequencySweep.FrequencyList;
            List<float> difference = new List<float>(Trace1.FinalData[MTEnum.FinalDataEnum.LogMag]);
            for (int i = 0; i < stored.Count; i += 40)
            {
                double half = Math.PI * f[i] * 2 * time;
                Assert.Equal(Db(stored[i]) + 20 * Math.Log10(2 * Math.Abs(Math.Sin(half))), difference[i], 2);
            }

            MemoryMath.DataMemOperationType = MTEnum.MathOperationEnum.DIV;
            Settle();
            List<float> ratio = new List<float>(Trace1.FinalData[MTEnum.FinalDataEnum.LogMag]);
            for (int i = 0; i < stored.Count; i += 40)
            {
                Assert.Equal(0, ratio[i], 3);
            }
        }
    }
}
