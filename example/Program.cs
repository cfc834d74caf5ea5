/*
 * Runs one measurement end to end. It picks the instrument model from the first argument, starts
 * the system under a key and commits channel 1 so it sweeps. It then prints the channel 1 sweep
 * setup, waits up to 30 seconds for the end-of-sweep event and prints the first points of trace 1.
 * The same key shuts the factory down in finally, so shutdown runs on every exit path, including
 * the early return on timeout.
 */
using System;
using System.Threading;
using ObneTec;
using ObneTec.Sweep;
using VallaLio;
using MTEnum = ObneTec.MTEnum;

namespace Example
{
    /// <summary>
    /// Starts the library on the simulated instrument, lets channel 1 sweep, prints what came back
    /// and shuts down.
    /// </summary>
    internal static class Program
    {
        private const string Key = "Example";

        private static int Main(string[] args)
        {
            string model = args.Length > 0 ? args[0] : "Vesuvius";
            IObjectFactory factory = RootFactory.Instance.GetFactory("1.0");
            // Enum.Parse ignores case here, so "vesuvius" also works. A name that is not a
            // RENROTIXModel member throws ArgumentException before any system is started.
            factory.RENROTIXModel = (MTEnum.RENROTIXModel)Enum.Parse(typeof(MTEnum.RENROTIXModel), model, true);

            ISystemControl system = factory.GetSystemControl(Key);
            try
            {
                IChannel channel = system.ChannelCollection[(int)MTEnum.ChannelEnum.Channel1];
                // The handler is attached before StartSystem, so an end-of-sweep event raised
                // while the system starts still sets the wait handle.
                ManualResetEvent swept = new ManualResetEvent(false);
                channel.FinalDataEndOfSweepEvent += (sender, e) => swept.Set();
                system.StartSystem();
                // The caller ends the initialization phase and commits channel 1's setup: then the
                // state machine sends it to the instrument and the channel sweeps.
                system.InitializationPhase = false;
                channel.CurrentApplication.Commit();
                channel.WaitFullSweepAndInformListener();

                ITransmissionReflection tr = channel.TransmisionReflection;
                ILinearFrequencySweep sweep = tr.LinearFrequencySweep;
                Console.WriteLine("Model: {0}", factory.GetRENROTIXModel());
                Console.WriteLine("Channels: {0}, ports: {1}", system.ChannelCollection.Count, system.Configuration.MaxPortsAvailableWithExtTestSetIntVal);
                Console.WriteLine("Channel 1 sweep: {0} Hz to {1} Hz, {2} points", sweep.Frequency.StartFreq, sweep.Frequency.StopFreq, sweep.Frequency.NumPoints);

                // A timeout returns exit code 1, and finally still shuts the factory down.
                if (!swept.WaitOne(TimeSpan.FromSeconds(30)))
                {
                    Console.WriteLine("No sweep came back.");
                    return 1;
                }

                ITrace trace = tr.TraceCollection[(int)MTEnum.TraceEnum.Trace1];
                IFinalData data = trace.FinalData;
                Console.WriteLine("Trace 1 ({0}): {1} points", trace.GraphType, data.NumPoints);
                // Prints at most five points, or fewer when the trace has fewer.
                for (int i = 0; i < Math.Min(5, data.NumPoints); i++)
                {
                    Console.WriteLine("  point {0}: {1:F4} {2:F4}", i, data.RealValues[i], data.ImagValue[i]);
                }
                return 0;
            }
            finally
            {
                factory.Shutdown(Key);
            }
        }
    }
}
