using System;
using System.Threading;
using ObneTec;
using VallaLio;
using VallaLio.Impl.PostProcessing;
using Xunit;
using MTEnum = ObneTec.MTEnum;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VallaLio.Tests
{
    /// <summary>
    /// A system started the way its caller starts it, on a simulated instrument. The factory keeps one model for the systems
    /// it creates next, so the model it had before is given back when this system is shut down.
    /// </summary>
    public abstract class StartedSystem : IDisposable
    {
        private readonly string key;
        private readonly MTEnum.RENROTIXModel previousModel;

        protected StartedSystem(MTEnum.RENROTIXModel model, string key, Action<ISystemControl> atStart = null)
        {
            this.key = key;
            Factory = RootFactory.Instance.GetFactory("1.0");
            previousModel = Factory.GetRENROTIXModel();
            Factory.RENROTIXModel = model;
            System = Factory.GetSystemControl(key);
            System.StartSystem();
            // What the caller sets right after the start, before channel 1's first pass.
            atStart?.Invoke(System);
            System.InitializationPhase = false;
            Channel1.CurrentApplication.Commit();
            // The power-up self-test the start begins holds back every other system action until it is sent, and its final
            // result, which comes later, ends whatever hardware cal is active then.
            Assert.True(SpinWait.SpinUntil(() => !((VallaLio.Impl.ActionClass.SystemAction)((VallaLio.Impl.SystemControl)System).ActionClass).InPwrUpSelfTest
                && System.Diagnostics.SelfTest.PercentageComplete == 100f, TimeSpan.FromSeconds(30)), "power-up self-test did not finish");
        }

        public IObjectFactory Factory { get; private set; }

        public ISystemControl System { get; private set; }

        /// <summary>Channel 1, the channel the system sweeps from the start.</summary>
        public IChannel Channel1
        {
            get { return System.ChannelCollection[(int)MTEnum.ChannelEnum.Channel1]; }
        }

        /// <summary>Waits until channel 1 has finished the sweep that is under way and the next one; atEnd runs as the last one ends, before another is processed.</summary>
        public void WaitForSweeps(int count = 2, Action atEnd = null)
        {
            using (CountdownEvent swept = new CountdownEvent(1))
            {
                EventHandler<ThreeParamEventArgs<MTEnum.ChannelEnum>> handler = (sender, e) =>
                {
                    if (!swept.IsSet)
                    {
                        atEnd?.Invoke();
                        swept.Signal();
                    }
                };
                Channel1.FinalDataEndOfSweepEvent += handler;
                try
                {
                    Channel1.WaitFullSweepAndInformListener((count + 1) / 2);
                    Assert.True(swept.Wait(TimeSpan.FromSeconds(30)), "channel 1 did not sweep");
                }
                finally
                {
                    Channel1.FinalDataEndOfSweepEvent -= handler;
                }
            }
        }

        /// <summary>Counts channel 1's sweeps whose final data comes in during the given time.</summary>
        public int FinalSweepsIn(int milliseconds)
        {
            int count = 0;
            PostProcessingParam param = (PostProcessingParam)Channel1.CurrentApplication.AppAccessPoint.PostProcessingParam;
            EventHandler counter = (sender, e) => Interlocked.Increment(ref count);
            param.FinalDataEndSweepEvent += counter;
            Thread.Sleep(milliseconds);
            param.FinalDataEndSweepEvent -= counter;
            return count;
        }

        public void Dispose()
        {
            Factory.Shutdown(key);
            if (previousModel != MTEnum.RENROTIXModel.NotSupported)
            {
                Factory.RENROTIXModel = previousModel;
            }
        }
    }

    /// <summary>
    /// The system the tests of the "System" collection share, on the simulated Vesuvius instrument.
    /// </summary>
    public sealed class VesuviusSystem : StartedSystem
    {
        public VesuviusSystem()
            : base(MTEnum.RENROTIXModel.Vesuvius, "VallaLio.Tests.Vesuvius")
        {
        }
    }

    /// <summary>Test classes that share the started system.</summary>
    [CollectionDefinition("System")]
    public class SystemCollection : ICollectionFixture<VesuviusSystem>
    {
    }
}
