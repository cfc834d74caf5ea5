using System;
using System.Threading;
using ObneTec;
using VallaLio;
using Xunit;
using MTEnum = ObneTec.MTEnum;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VallaLio.Tests
{
    /// <summary>
    /// A system started the way its caller starts it, on the simulated Vesuvius instrument.
    /// </summary>
    public sealed class VesuviusSystem : IDisposable
    {
        private const string Key = "VallaLio.Tests.Vesuvius";

        public VesuviusSystem()
        {
            Factory = RootFactory.Instance.GetFactory("1.0");
            Factory.RENROTIXModel = MTEnum.RENROTIXModel.Vesuvius;
            System = Factory.GetSystemControl(Key);
            System.StartSystem();
            System.InitializationPhase = false;
            Channel1.CurrentApplication.Commit();
            // The power-up self-test the start begins holds back every other system action until it ends.
            Assert.True(SpinWait.SpinUntil(() => !((VallaLio.Impl.ActionClass.SystemAction)((VallaLio.Impl.SystemControl)System).ActionClass).InPwrUpSelfTest, TimeSpan.FromSeconds(30)), "power-up self-test did not finish");
        }

        public IObjectFactory Factory { get; private set; }

        public ISystemControl System { get; private set; }

        /// <summary>Channel 1, the channel the system sweeps from the start.</summary>
        public IChannel Channel1
        {
            get { return System.ChannelCollection[(int)MTEnum.ChannelEnum.Channel1]; }
        }

        /// <summary>Waits until channel 1 has finished the sweep that is under way and the next one.</summary>
        public void WaitForSweeps(int count = 2)
        {
            using (CountdownEvent swept = new CountdownEvent(1))
            {
                EventHandler<ThreeParamEventArgs<MTEnum.ChannelEnum>> handler = (sender, e) =>
                {
                    if (!swept.IsSet)
                    {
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

        public void Dispose()
        {
            Factory.Shutdown(Key);
        }
    }

    /// <summary>Test classes that share the started system.</summary>
    [CollectionDefinition("System")]
    public class SystemCollection : ICollectionFixture<VesuviusSystem>
    {
    }
}
