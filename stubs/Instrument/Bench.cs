// Stand-in for the bench in front of the simulated instrument: what the user has connected at its test ports.
namespace AC_Ham
{
    /// <summary>What is connected at a test port of the simulated instrument.</summary>
    public enum PortTermination
    {
        /// <summary>The two-port device under test.</summary>
        Device,
        /// <summary>A flush open (reflection 1).</summary>
        Open,
        /// <summary>A flush short (reflection -1).</summary>
        Short,
        /// <summary>A matched load (reflection 0).</summary>
        Load,
        /// <summary>A flush thru joining port 1 to port 2 (reflection 0, transmission 1); set at port 1, it is what both ports see.</summary>
        Thru
    }

    /// <summary>Terminations connected at the simulated instrument's ports.</summary>
    public static class SimulatedBench
    {
        /// <summary>Termination at port 1.</summary>
        public static PortTermination Port1 { get; set; }

        /// <summary>Termination at port 2.</summary>
        public static PortTermination Port2 { get; set; }
    }
}
